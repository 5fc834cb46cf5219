/*
 * Lists every storage controller and every cluster node across all sites, each tagged with its
 * site, and reuses the site list view's selection, delete and property handling. Initialization
 * runs the base setup and then removes the New Controller action the base adds, so controllers
 * cannot be created from this global view. Refresh replaces the base per-site listing and is
 * called by the base OnShow, so its column setup and listing run each time the view is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using System.Linq;
using System.Management.Automation;
using ValriVik.ClusterResource.Config;
using ValriVik.HostUtilities.ClusApi;
using ValriVik.ClusterResource;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    public class GlobalSiteListView : SiteListView
    {
        public GlobalSiteListView() : base() { }

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            //remove "new controller" action
            var newControllerAction =
                ActionsPaneItems.OfType<Microsoft.ManagementConsole.Action>().Where(act => STR_NewController == act.Tag as string).FirstOrDefault();
            
            // The action is found by its Tag, which is the same constant the base uses when adding
            // it.
            if (newControllerAction != null)
            {
                ActionsPaneItems.Remove(newControllerAction);  
            }
        }       

        protected override void OnShow()
        {
            SiteRecoveryManagerSnapIn smi = SnapIn as SiteRecoveryManagerSnapIn;
            smi.ReSelect += new Action<ScopeNode>(SiteListView_ReSelect);
            base.OnShow();
        }

        protected override void OnHide()
        {
            SiteRecoveryManagerSnapIn smi = SnapIn as SiteRecoveryManagerSnapIn;
            smi.ReSelect -= new Action<ScopeNode>(SiteListView_ReSelect);            
        }

        private void SiteListView_ReSelect(ScopeNode node)
        {
            SelectScopeNode(node);
        }

        protected override void Refresh()
        {
            this.ResultNodes.Clear();
            // The base adds Name and Type, so a third column holds the site; the count check keeps
            // repeated refreshes from adding it again.
            if (Columns.Count < 3) { Columns.Add(new MmcListViewColumn("Site", 150)); }

            OcsrConfig config = ((SiteRecoveryManagerSnapIn)SnapIn).GetConfig();
            if (config == null) { return; }

            var cluster = Cluster.Open();

            foreach (var controller in config.Controllers)            
            {
                var site = config.GetSiteForController(controller.Name);
                string siteName = site != null ? site.Name : "Unknown";
                AddController(controller.Name, siteName);
            }

            foreach (var clusterNode in cluster.GetNodeNames())
            {
                var site = config.GetSiteForNode(clusterNode);
                string siteName = site != null ? site.Name : "Unknown";
                AddClusterNode(clusterNode, siteName);
            }
        }
    }
}
