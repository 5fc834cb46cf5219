/*
 * Hosts MetroClusterPropertiesControl on a property page for the root scope node. The control is
 * loaded from the node when the page initializes, and Apply writes it back only after the
 * control's own check passes. OK closes without applying when nothing was edited; otherwise it
 * closes only if Apply succeeds.
 */
using Microsoft.ManagementConsole;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    /// <summary>
    /// The root node's page for the MetroCluster failover limit (RPO minutes).
    /// </summary>
    public class MetroClusterPropertiesPage : PropertyPage
    {
        private readonly OcsrScopeNode _scopeNode;
        private readonly MetroClusterPropertiesControl _control;

        public MetroClusterPropertiesPage(OcsrScopeNode scopeNode)
        {
            _scopeNode = scopeNode;
            Title = "MetroCluster";
            _control = new MetroClusterPropertiesControl(this);
            Control = _control;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _control.RefreshData(_scopeNode);
        }

        protected override bool OnApply()
        {
            if (!_control.CanApplyChanges())
            {
                return false;
            }
            _control.UpdateData(_scopeNode);
            return true;
        }

        protected override bool OnOK()
        {
            return !Dirty || OnApply();
        }
    }
}
