/*
 * Message view that, while shown, follows the snap-in's ReSelect event by selecting the scope node
 * the event passes.
 */
using System;
using System.Management;
using Microsoft.ManagementConsole;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    public class NotLoadedView : MessageView
    {
        protected override void OnShow()
        {
            ((SiteRecoveryManagerSnapIn)this.SnapIn).ReSelect += new Action<ScopeNode>(this.SnapIn_ReSelect);
            base.OnShow();
        }
        

        /// <summary>
        /// Delegates for the same method and instance compare equal, so this removes the handler
        /// added in OnShow.
        /// </summary>
        protected override void OnHide()
        {
            ((SiteRecoveryManagerSnapIn)this.SnapIn).ReSelect -= new Action<ScopeNode>(this.SnapIn_ReSelect);
        }

        private void SnapIn_ReSelect(ScopeNode node)
        {
            base.SelectScopeNode(node);
        }
        
    }
}
