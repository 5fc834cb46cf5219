/*
 * MMC result view for one site, identified by the scope node's display name, listing that site's
 * storage controllers and cluster nodes from the snap-in's configuration. Refresh rebuilds the
 * list from scratch and runs on show, on the Refresh action, after a cut and after each delete.
 * Creating a controller adds its result node marked with the Create action and requests selection;
 * OnSelectionChanged then sees the mark and opens its property sheet. Selecting a node also
 * publishes its name as shared data for drag-and-drop and paste.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using System.Linq;
using System.Management.Automation;
using ValriVik.ClusterResource.Config;
using ValriVik.HostUtilities.ClusApi;
using ValriVik.ClusterResource;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    public class SiteListView : MmcListView
    {
        /// <summary>
        /// Used as both the action's display text and its Tag, and as the base of generated
        /// controller names.
        /// </summary>
        public const string STR_NewController = "New Controller";

        public SiteListView() : base() { }

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            //Setup the columns.
            Columns[0].Title = "Name";
            Columns[0].SetWidth(200);

            Columns.Add(new MmcListViewColumn("Type", 150));
            this.Mode = MmcListViewMode.Icon;

            // Before any selection, only the Refresh verb is enabled.
            this.SelectionData.EnabledStandardVerbs
                = StandardVerbs.Refresh;

            this.SelectionData.ActionsPaneHelpItems.Clear();

            //Default Actions
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Refresh", "refresh", -1, "Refresh"));            
            // Tags drive OnAction, and a derived view can find and remove this action by its Tag.
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action(STR_NewController, "Define a Storage Controller", -1, STR_NewController));            
        }

        protected override void OnShow()
        {
            // Populates the list before subscribing to the snap-in's ReSelect event.
            Refresh();

            SiteRecoveryManagerSnapIn smi = SnapIn as SiteRecoveryManagerSnapIn;
            smi.ReSelect += new Action<ScopeNode>(SiteListView_ReSelect);
        }

        protected override void OnHide()
        {
            SiteRecoveryManagerSnapIn smi = SnapIn as SiteRecoveryManagerSnapIn;
            // Removing a new delegate works because delegates compare equal when they wrap the
            // same method on the same instance.
            smi.ReSelect -= new Action<ScopeNode>(SiteListView_ReSelect);
        }

        private void SiteListView_ReSelect(ScopeNode node)
        {
            SelectScopeNode(node);
        }

        protected override void OnSelectionChanged(SyncStatus status)
        {
            this.SelectionData.ActionsPaneHelpItems.Clear();
            int selectedCount = this.SelectedNodes.Count;

            // With nothing selected, the selection data and its actions are cleared, so stale
            // verbs from the previous node disappear.
            if (selectedCount == 0)
            {
                this.SelectionData.Clear();
                this.SelectionData.ActionsPaneItems.Clear();
                return;
            }

            // Only the first selected node is used, both for the shared data and for the
            // controller check.
            this.SelectionData.Update(this.SelectedNodes[0], false, null, GetShareData());
            this.SelectionData.DefaultDragAndDropVerb = DragAndDropVerb.Move;

            this.SelectionData.ActionsPaneItems.Clear();


            var controller = this.SelectedNodes[0] as ControllerNode;
            if (controller != null)
            {
                // Controllers allow Properties, Delete and Paste; other nodes, such as cluster
                // nodes, allow only Paste.
                this.SelectionData.EnabledStandardVerbs = StandardVerbs.Properties | StandardVerbs.Delete | StandardVerbs.Paste;
                DoControllerSelectionAction(controller);
            }
            else
            {
                this.SelectionData.EnabledStandardVerbs = StandardVerbs.Paste;
            }
        }

        /// <summary>
        /// Runs the pending one-shot action set on a new node. The finally resets it to None, so
        /// later selections of the same node do not reopen the sheet or delete again, even if the
        /// action throws.
        /// </summary>
        private void DoControllerSelectionAction(ControllerNode controller)
        {
            try
            {
                if (controller.CurrentAction == ControllerNodeAction.Create)
                {
                    this.SelectionData.ShowPropertySheet("Controller Properties");
                }
                else if (controller.CurrentAction == ControllerNodeAction.Delete)
                {
                    DeleteNode(controller);
                }
            }
            finally
            {
                controller.CurrentAction = ControllerNodeAction.None;
            }
        }


        private WritableSharedData GetShareData()
        {
            var sharedData = new WritableSharedData();
            WritableSharedDataItem item;
            // The first sub-item is the type label, for example ClusterNode as set by
            // AddClusterNode, and it chooses the shared data format name.
            if (SelectedNodes[0].SubItemDisplayNames[0] == "Controller")
            {
                item = new WritableSharedDataItem("OcsrController", false);
            }
            else if (SelectedNodes[0].SubItemDisplayNames[0] == "ClusterNode")
            {
                item = new WritableSharedDataItem("OcsrNode", false);
            }
            else
            {
                item = new WritableSharedDataItem("Unknown", false);
            }
            // The payload is the node's display name encoded as UTF-16.
            item.SetData(Encoding.Unicode.GetBytes(SelectedNodes[0].DisplayName));
            sharedData.Add(item);
            return sharedData;
        }

        protected override void OnSelectionAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            switch (action.Tag as string)
            {
                case "Refresh":
                    Refresh();
                    return;
                case "Properties":
                    this.SelectionData.ShowPropertySheet("Controller Properties");
                    return;
            }
        }

        protected override void OnCut(object selectionObject, AsyncStatus status)
        {
            // Rebuilds from the configuration instead of removing the cut node directly.
            Refresh();            
        }

        protected override void OnDelete(SyncStatus status)
        {
            if (SelectedNodes.Count == 0) { return; }

            var node = SelectedNodes[0];

            // Only controllers can be deleted, and only after a Yes in the console's confirmation
            // dialog; cluster nodes are ignored.
            if (node.SubItemDisplayNames[0] == "Controller")
            {
                MessageBoxParameters parms = new MessageBoxParameters();
                parms.Caption = "Confirm Delete";
                parms.Text = "Are you sure you want to delete controller " + node.DisplayName + "?";
                parms.Buttons = MessageBoxButtons.YesNo;
                parms.Icon = MessageBoxIcon.Asterisk;
                if (this.SnapIn.Console.ShowDialog(parms) != DialogResult.Yes) { return; }

                DeleteNode(node);
            }
        }


        /// <summary>
        /// Deletes from the configuration by display name, then rebuilds the list rather than
        /// removing the node in place.
        /// </summary>
        private void DeleteNode(Microsoft.ManagementConsole.Node node)
        {
            OcsrConfig config = ((SiteRecoveryManagerSnapIn)SnapIn).GetConfig();
            if (config == null) { return; }

            config.DeleteController(node.DisplayName);            
            Refresh();
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            MessageBox.Show("The method or operation is not implemented.");
        }

        protected override void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
            // The property page is constructed with the site's scope node name, not with the
            // selected node.
            if (SelectedNodes.Count == 0) { throw new Exception("there should be at least one selection"); }

            propertyPageCollection.Add(new ControllerPropertyPage(this.ScopeNode.DisplayName));

            base.OnAddPropertyPages(propertyPageCollection);
        }

        protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            switch (action.Tag as string)
            {
                case "Refresh":
                    Refresh();
                    return;
                case STR_NewController:
                    CreateController();
                    return;
            }
        }

        protected override void OnModeAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            base.OnModeAction(action, status);
        }
        
        protected override void OnSyncSelectionAction(SyncAction action, SyncStatus status)
        {
            base.OnSyncSelectionAction(action, status);
        }

        protected virtual void Refresh()
        {
            this.ResultNodes.Clear();

            OcsrConfig config = ((SiteRecoveryManagerSnapIn)SnapIn).GetConfig();
            if (config == null) { return; }

            // If the site no longer exists in the configuration, this view's scope node is removed
            // from its parent instead of listing anything.
            var thisSite = config.GetSite(this.ScopeNode.DisplayName);
            if (thisSite == null)
            {
                this.ScopeNode.Parent.Children.Remove(this.ScopeNode);
                return;
            }

            foreach (var controller in thisSite.Controllers)
            {
                AddController(controller, thisSite.Name);
            }

            foreach (var clusterNode in thisSite.Nodes)
            {
                AddClusterNode(clusterNode, thisSite.Name);
            }
        }

        protected ControllerNode AddController(string name, string site)
        {
            var controllerNode = new ControllerNode(name, site);
            this.ResultNodes.Add(controllerNode);
            return controllerNode;
        }

        protected ResultNode AddClusterNode(string name, string site)
        {
            var clusterNode = new ResultNode();
            clusterNode.DisplayName = name;
            // The first sub-item fills the Type column and is what GetShareData and OnDelete test;
            // the second fills the third column, which only the global view adds.
            clusterNode.SubItemDisplayNames.Add("ClusterNode");
            clusterNode.SubItemDisplayNames.Add(site);
            clusterNode.ImageIndex = 1;

            this.ResultNodes.Add(clusterNode);
            return clusterNode;
        }


        private void CreateController()
        {
            OcsrConfig config = ((SiteRecoveryManagerSnapIn)SnapIn).GetConfig();
            if (config == null) { return; }

            // Names are lower-cased so the free-name check ignores case.
            var controllerNames = new List<string>(
                    from c in config.Controllers
                    select c.Name.ToLower());

            string newName = STR_NewController;

            // Tries New Controller 2 through 9 and keeps the first unused name; for example, with
            // new controller 2 taken it picks New Controller 3. If all eight are taken, newName
            // ends up null and creation stops.
            for (int i = 2; i < 10; i++)
            {
                newName = STR_NewController + " " + i;
                if (!controllerNames.Contains(newName.ToLower()))
                {
                    break;
                }
                else
                {
                    newName = null;
                }
            }

            if (String.IsNullOrEmpty(newName))
            {
                MessageBox.Show("One or more existing controllers must be configured before continuing",
                    "Unable to Create New Controller", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            Controller controller = null;
            try
            {
                controller = config.CreateController(newName);
                config.MoveControllerToSite(controller.Name, this.ScopeNode.DisplayName);
            }
            catch (System.ApplicationException appEx)
            {
                MessageBox.Show(appEx.Message, "Unable to Create New Controller", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            ControllerNode newNode = AddController(controller.Name, this.ScopeNode.DisplayName);
            // Marking Create before requesting selection lets OnSelectionChanged open the property
            // sheet for the new controller.
            newNode.CurrentAction = ControllerNodeAction.Create;
            newNode.SendSelectionRequest(true);
        }
    }
}
