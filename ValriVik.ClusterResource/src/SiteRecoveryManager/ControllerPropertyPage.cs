/*
 * Hosts a ControllerPropertiesControl on an MMC property page and keeps it in step with the
 * selected result node. The page fills the control from that node on initialize and on cancel, and
 * writes it back on Apply or OK once a validation check passes. Cancelling on a ControllerNode
 * whose name starts with "New Controller" marks that node for deletion and then deselects and
 * reselects it.
 */
using System.Windows.Forms;
using Microsoft.ManagementConsole;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    public class ControllerPropertyPage : PropertyPage
    {
        private ControllerPropertiesControl _controllerPropertiesControl;

        public ControllerPropertyPage(string siteName)
        {
            this.Title = "Controller Properties";
            _controllerPropertiesControl = new ControllerPropertiesControl(this);
            this.Control = _controllerPropertiesControl;
            this.SiteName = siteName;

        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _controllerPropertiesControl.RefreshData((ResultNode)this.ParentSheet.SelectionObject);
        }

        protected override bool OnApply()
        {
            // && short-circuits, so UpdateData runs only when CanApplyChanges(false) returns true.
            // A false result keeps the sheet open. Apply passes false and OK passes true.
            return _controllerPropertiesControl.CanApplyChanges(false) && _controllerPropertiesControl.UpdateData((ResultNode)this.ParentSheet.SelectionObject);
        }

        protected override bool OnOK()
        {
            // When nothing on the page has changed, OK closes the sheet without validating or
            // writing anything.
            if (!Dirty)
            {
                return true;
            }
            return _controllerPropertiesControl.CanApplyChanges(true) && _controllerPropertiesControl.UpdateData((ResultNode)this.ParentSheet.SelectionObject);
        }

        protected override bool QueryCancel()
        {
            return true;
        }        

        protected override void OnCancel()
        {
            // Reloading from the node throws away any edits the user made in the control.
            _controllerPropertiesControl.RefreshData((ResultNode)this.ParentSheet.SelectionObject);
            ControllerNode node = this.ParentSheet.SelectionObject as ControllerNode;
            // A null node, meaning the selection is not a ControllerNode, skips this block.
            if(node != null && node.DisplayName.StartsWith("New Controller"))
            {  
                node.CurrentAction = ControllerNodeAction.Delete;
                node.SendSelectionRequest(false);
                node.SendSelectionRequest(true);                             
            }            
        }

        protected override void OnDestroy()
        {
            
        }

        public string SiteName
        {
            get;
            set;
        }        
    }
}
