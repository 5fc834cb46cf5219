using System;
using System.Collections.Generic;
using Microsoft.ManagementConsole;
using ValriVik.HostUtilities.ClusApi;
using ValriVik.ClusterResource;
using ValriVik.ClusterResource.SiteRecoveryManager;
using ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard;
using System.Linq;
using ValriVik.ClusterResource.Config;
using Action = Microsoft.ManagementConsole.Action;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    /// <summary>
    /// Lists the cluster's resources of type "SnapMirror Resource", with type, state, group and
    /// owner node as sub-items.
    /// </summary>
    public class ResourceView : MmcListView
    {
        private SiteRecoveryManagerSnapIn SnapIn
        {
            get
            {
                return (SiteRecoveryManagerSnapIn)base.SnapIn;
            }
        }

        public ResourceView()
        {
        }

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);
        
            // The first MmcListViewColumn added to any IResultsPane is 
            // the primary column which contains the name of the result and  
            // the small icon associated with the result. The name of the 
            // result is provided by the DisplayName property of the object.
                        
            // By default the primary column is 100 pixels wide. This example resizes 
            // the primary column to be more reasonable for the the data it will 
            // contain.
            base.Columns[0].Title = "Name";
            base.Columns[0].SetWidth(200);
            
            // Add the rest of the MmcListViewColumn columns that are displayed 
            // in the ResultsPane view.
            base.Columns.Add(new MmcListViewColumn("Type", 150));
            base.Columns.Add(new MmcListViewColumn("Status", 150));
            base.Columns.Add(new MmcListViewColumn("Cluster Group", 150));
            base.Columns.Add(new MmcListViewColumn("Owner Node", 150));

            // Set the view mode to a preconfigured list view.
            base.Mode = MmcListViewMode.Icon;
            
            // The list is filled before the actions are added. Refresh leaves it empty when there
            // is no config or the cluster cannot be opened.
            this.Refresh();
            Action action = new Action("Mirror Wizard", "Mirror a new or existing cluster group",
                4, "mirrorwiz");
            ActionsPaneItems.Add(action);
            action = new Action("Refresh", "Refresh", -1, "refresh");
            ActionsPaneItems.Add(action);
        }

      

        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);
            Refresh();
        }

        protected override void OnAction(Action action, AsyncStatus status)
        {
            // Tags must match the strings given when the actions are created in OnInitialize. Any
            // other tag is ignored.
            switch ((String)action.Tag)
            {
             	case "mirrorwiz":
                    ShowMirrorWiz();
                    break;
                case "refresh":
                    Refresh();
                    break;
                default:
                    break;
            }
        }

        protected override void OnShow()
        {
            this.SnapIn.ReSelect += new Action<ScopeNode>(this.SnapIn_ReSelect);
            base.OnShow();
        }

        /// <summary>
        /// Removing a new delegate works because delegates with the same target and method compare
        /// equal.
        /// </summary>
        protected override void OnHide()
        {
            this.SnapIn.ReSelect -= new Action<ScopeNode>(this.SnapIn_ReSelect);
        }

        private void SnapIn_ReSelect(ScopeNode node)
        {
            base.SelectScopeNode(node);
        }


        private void ShowMirrorWiz()
        {
            WizardForm wiz = new WizardForm(new BeforeYouBeginStep(this.SnapIn.Log));
            SnapIn.Console.ShowDialog(wiz);
            // Reloads after the dialog returns, so changes the wizard made appear in the list.
            Refresh();
        }

        private void Refresh()
        {
            // Clearing first means every early return leaves an empty list rather than stale rows.
            this.ResultNodes.Clear();
            OcsrConfig config = SnapIn.GetConfig();
            if (config == null)
                return;
            Cluster clust;
            try
            {
                clust = Cluster.Open();
                if (clust == null)
                    return;
            }
            catch (Exception)
            {
                // Failures to open the cluster are swallowed, and the view simply stays empty.
                return;
            }

            // An exact, case-sensitive string match on the type name.
            var resources = from res in clust.GetResources()
                                  where res.TypeName == "SnapMirror Resource"
                                  select res;

            foreach (var resource in resources)
            {
                ResultNode resultNode = new ResultNode { DisplayName = resource.Name };
                // The sub-item order must follow the columns added in OnInitialize: Type, Status,
                // Cluster Group, Owner Node.
                resultNode.SubItemDisplayNames.Add(resource.TypeName);
                var status = resource.GetStatus();
                resultNode.SubItemDisplayNames.Add(status.State.ToString());
                resultNode.SubItemDisplayNames.Add(status.GroupName);
                resultNode.SubItemDisplayNames.Add(status.NodeName);
               

                resultNode.ImageIndex = 4;
                ResultNodes.Add(resultNode);
            }
        }
    }
}
