/*
 * Acts as the root scope node: it builds the tree from the cluster configuration as a "Mirror
 * Resources" child plus one SiteNode per configured site, and it offers a "New Site" action.
 * GetConfig caches the loaded config for under ten seconds. When loading throws, GetConfig
 * replaces this node's views with a warning message view and returns null, and Refresh then stops
 * with an empty tree. Refresh runs from the constructor and from the MMC Refresh verb, and it
 * restores the list view if the warning view had replaced it. AddSite asks for a name, creates the
 * site, drops the cache and rebuilds.
 */
namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    using System;
    using System.CodeDom.Compiler;
    using System.Configuration.Install;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics.CodeAnalysis;

    using ValriVik.ClusterResource.Config;
    using Microsoft.ManagementConsole;

    /// <summary>
    /// Represents the root scope node of the MMC.
    /// </summary>
    public class OcsrScopeNode : ScopeNode
    {
        /// <summary>
        /// Kept in a field so Refresh can put the list view back after the warning view has
        /// replaced it.
        /// </summary>
        MmcListViewDescription globalSiteViewDescription;
        /// <summary>
        /// ViewDescriptions.Contains on this instance is how Refresh tells that the previous load
        /// failed.
        /// </summary>
        MessageViewDescription notLoadedDescription;

        ClusterRegistryConfigLoader _loader;
        /// <summary>
        /// _config is the cached config, and _configTimestamp records when it was loaded. GetConfig
        /// relies on both.
        /// </summary>
        OcsrConfig _config;
        DateTime _configTimestamp;

        /// <summary>
        /// Initializes a new instance of the <see cref="OcsrScopeNode"/> class.
        /// </summary>
        public OcsrScopeNode()
        {
            this.globalSiteViewDescription = new MmcListViewDescription
            {
                DisplayName = "All Objects",
                ViewType = typeof(GlobalSiteListView),
                Options = MmcListViewOptions.NoSortHeaders | MmcListViewOptions.NodeSelectionOnly,
            };
            this.notLoadedDescription = new MessageViewDescription
            {
                ViewType = typeof(NotLoadedView),
                IconId = MessageViewIcon.Warning,
                BodyText = "OnCommand Site Recovery cannot be loaded while the cluster service is stopped." +
                    "\r\nRestart the cluster and click Refresh.",
                Title = "Unable to load OCSR",
                DisplayName = "Unable to load OCSR",
            };

            this._loader = new ClusterRegistryConfigLoader();
            this.DisplayName = "OnCommand Site Recovery Manager";
            this.EnabledStandardVerbs = StandardVerbs.Export | StandardVerbs.Refresh | StandardVerbs.Properties;            
            this.ImageIndex = 0;
            this.ViewDescriptions.Add(this.globalSiteViewDescription);
            this.ViewDescriptions.DefaultIndex = 0;
            // A null _config already forces the first load. MinValue also makes any age check
            // fail.
            _configTimestamp = DateTime.MinValue;
            // Runs straight away, so a failed first load leaves the node showing only the warning
            // view.
            this.Refresh();
        }

        void Refresh()
        {
            // clear the child nodes
            this.Children.Clear();
            // Both collections are cleared before the rebuild so entries are not duplicated. On a
            // failed load they stay empty.
            this.ActionsPaneItems.Clear();

            OcsrConfig config = this.GetConfig();
            if (config == null)
            {
                return;
            }

            // if we were previously unloaded, resurrect our views and tell the MMC to reselect us.
            if (this.ViewDescriptions.Contains(this.notLoadedDescription))
            {
                // The list must be cleared before the list view is re-added, otherwise the warning
                // view would stay beside it. DoReSelect then makes the console show the restored
                // view.
                this.ViewDescriptions.Clear();
                this.ViewDescriptions.Add(this.globalSiteViewDescription);
                this.ViewDescriptions.DefaultIndex = 0;
                ((SiteRecoveryManagerSnapIn)this.SnapIn).DoReSelect(this);
            }

            // The Tag string is the key that OnAction switches on, so the two strings must match.
            var newSite = new global::Microsoft.ManagementConsole.Action { DisplayName = "New Site", ToolTipText = "Define a new site", Tag = "New Site" };
            this.ActionsPaneItems.Add(newSite);            


            ScopeNode mirrorNode = new ScopeNode(true) { DisplayName = "Mirror Resources", ImageIndex = 4, SelectedImageIndex = 4 };
            var resourceViewDescription = new MmcListViewDescription
                {
                    DisplayName = "Mirror Resources",
                    ViewType = typeof(ResourceView),
                    Options = MmcListViewOptions.NoSortHeaders | MmcListViewOptions.NodeSelectionOnly,
                };            
            mirrorNode.ViewDescriptions.Add(resourceViewDescription);
            this.Children.Add(mirrorNode);

            // iterate over all sites and create their nodes
            foreach (var site in config.Sites)
            {
                // One child is added per entry in config.Sites, in the order they are enumerated,
                // after the mirror node.
                var siteNode = new SiteNode(site.Name);
                this.Children.Add(siteNode);                
            }
     
        }

        /// <summary>
        /// Called when the list in the right hand pane needs to be repopulated.
        /// </summary>
        /// <param name="status">The status of the refresh.</param>
        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);
            this.Refresh();
        }

        protected override void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
            propertyPageCollection.Add(new MetroClusterPropertiesPage(this));
            propertyPageCollection.Add(new AboutPage(this));

        }

        protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            // Only the "New Site" tag is handled. Any other tag falls through and does nothing.
            switch ((string)action.Tag)
            {
                case "New Site":
                    this.AddSite();
                    break;
            }
        }

        void AddSite()
        {
            // The config is loaded fresh here with a new loader instead of through GetConfig's
            // cache.
            var config = new ClusterRegistryConfigLoader().LoadConfig();
            var dialog = new NamePromptDialog();
            var dr = this.SnapIn.Console.ShowDialog(dialog);
            // Any result other than OK, such as Cancel, returns with no site created and no
            // refresh.
            if (dr != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            config.CreateSite(dialog.SelectedName);
            // The cached config predates the new site, so it is dropped before the tree is rebuilt.
            _config = null;
            this.Refresh();
        }


        public OcsrConfig GetConfig()
        {
            if (_config != null)
            {
                // If the config was loaded at time t, a call at t+9.5s returns the cache. A call
                // at t+10s gets TotalSeconds of 10, which is not below 10, so the config is
                // reloaded.
                if ((DateTime.Now - _configTimestamp).TotalSeconds < 10)
                    return _config;
            }

            try
            {
                _config = _loader.LoadConfig();
                // The timestamp is set only after a successful load. If LoadConfig throws, the old
                // _config and timestamp stay, so the next call tries again.
                _configTimestamp = DateTime.Now;
                return _config;
            }

            // if we can't load the config because the cluster isn't up, or some other reason,
            // set a notification message in the result pane.
            catch(Exception ex)
            {
                this.Children.Clear();                
                this.ActionsPaneItems.Clear();                
                this.ViewDescriptions.Clear();
                this.ViewDescriptions.Add(this.notLoadedDescription);
                // The node is emptied and its only view becomes the warning message. The ?. calls
                // skip reselect and logging while SnapIn is null.
                this.ViewDescriptions.DefaultIndex = 0;
                ((SiteRecoveryManagerSnapIn)this.SnapIn)?.DoReSelect(this);                
                ((SiteRecoveryManagerSnapIn)this.SnapIn)?.Log.Warning("Error loading OCSR Data\r\n\r\n" + ex.ToString());
                // Null tells Refresh to stop building the tree.
                return null;
            }
        }
    }
}
