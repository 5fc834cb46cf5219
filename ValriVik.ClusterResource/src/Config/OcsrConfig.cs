using System;
using System.Collections.Generic;
using System.Linq;

namespace ValriVik.ClusterResource.Config
{
    /// <summary>
    /// This class represents the contents of the OCSR registry tree.  The object provides
    /// methods for retrieving and updating the contents of the configuration.
    /// </summary>
    public class OcsrConfig
    {
        // top-level node
        internal const string OCSR_KEYNAME = "ocsr";

        // sub-level nodes
        private const string CONTROLLERS_KEYNAME = "controllers";
        private const string SITES_KEYNAME = "sites";

        // top-level config values
        private const string METROCLUSTER_RPO_KEY = "metroclusterrpo";
        private const string USAGE_TIMESTAMP_KEY = "lastusagereport";
        private const string USAGE_DATA_KEY = "usagedata";

        private IConfigNode _ocsrNode;
        private IConfigNode _controllersNode;
        private IConfigNode _sitesNode;

        private IList<Controller> _controllers = new List<Controller>();
        private IList<Site> _sites = new List<Site>();

        private string _usageData;
        private int _metroClusterRpoMinutes = int.MaxValue;
        private DateTime _usageReportTimestamp = DateTime.MinValue;

        /// <summary>
        /// Constructs an OcsrConfig object from a root IConfigNode.
        /// </summary>
        public OcsrConfig(IConfigNode ocsrNode)
        {
            _ocsrNode = ocsrNode;
            // Both subtrees are created when they are absent, so even a config that was just
            // created always has them.
            _controllersNode = _ocsrNode.CreateOrOpenChildNode(CONTROLLERS_KEYNAME);
            _sitesNode = _ocsrNode.CreateOrOpenChildNode(SITES_KEYNAME);

            foreach (string key in _controllersNode.GetChildNodeNames())
            {
                // Controllers are loaded eagerly. Later edits through this object keep the list
                // and the registry in step, but changes made by others are not seen.
                _controllers.Add(new Controller(key, _controllersNode.OpenChildNode(key)));
            }

            foreach (string key in _sitesNode.GetChildNodeNames())
            {
                _sites.Add(new Site(key, _sitesNode.OpenChildNode(key)));
            }

            foreach (KeyValuePair<string, string> kvp in _ocsrNode.GetValues())
            {
                switch (kvp.Key.Trim().ToLower())
                {
                    case METROCLUSTER_RPO_KEY:
                        // A missing or invalid RPO leaves int.MaxValue. Callers read that as
                        // having no limit on the interval.
                        if (!int.TryParse(kvp.Value.ToString(), out _metroClusterRpoMinutes))
                        {
                            _metroClusterRpoMinutes = int.MaxValue;
                        }
                        break;

                    case USAGE_TIMESTAMP_KEY:
                        if (!DateTime.TryParse(kvp.Value, out _usageReportTimestamp))
                        {
                            _usageReportTimestamp = DateTime.MinValue;
                        }
                        break;

                    case USAGE_DATA_KEY:
                        _usageData = kvp.Value.ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// Gets data about the controllers in this configuration
        /// </summary>
        public IEnumerable<Controller> Controllers
        {
            get
            {
                return _controllers;
            }
        }

        /// <summary>
        /// Gets data about the sites in this configuration
        /// </summary>
        public IEnumerable<Site> Sites
        {
            get
            {
                return _sites;
            }
        }

        /// <summary>
        /// Gets or sets the maximum interval that the cluster can be up and still
        /// be considered to be in a single metrocluster site
        /// </summary>
        public int MetroClusterRpoMinutes
        {
            get
            {
                return _metroClusterRpoMinutes;
            }
            set
            {
                _ocsrNode.SetValue(METROCLUSTER_RPO_KEY, value.ToString());
                _metroClusterRpoMinutes = value;
            }
        }

        /// <summary>
        /// Gets or sets the timestamp at which the cluster usage report was last updated
        /// </summary>
        public DateTime UsageReportTimestamp
        {
            get
            {
                return _usageReportTimestamp;
            }
            set
            {
                _ocsrNode.SetValue(USAGE_TIMESTAMP_KEY, value.ToString("G"));
                _usageReportTimestamp = value;
            }
        }

        /// <summary>
        /// Gets or sets the cluster usage report data.
        /// </summary>
        public string UsageData
        {
            get
            {
                return _usageData;
            }
            set
            {
                _ocsrNode.SetValue(USAGE_DATA_KEY, value);
                _usageData = value;
            }
        }

        /// <summary>
        /// Creates a new site.
        /// </summary>
        public Site CreateSite(string name)
        {
            // The name is trimmed before both the duplicate check and storage, as for controllers.
            name = name.Trim();
            foreach (Site site in _sites)
            {
                // Duplicates are checked without regard to case. For example, " A " is rejected if
                // "a" exists.
                if (site.Name.ToLower() == name.ToLower())
                {
                    throw new ApplicationException("Cannot add site " + name + ", because it already exists");
                }
            }
            IConfigNode siteNode = _sitesNode.CreateOrOpenChildNode(name);
            Site returnVal = new Site(name, siteNode);
            _sites.Add(returnVal);
            return returnVal;
        }

        /// <summary>
        /// Creates a new controller with the given name.
        /// </summary>
        public Controller CreateController(string name)
        {
            // The name is trimmed before both the duplicate check and storage, so " c1" and "C1"
            // count as the same controller.
            name = name.Trim();
            if (_controllers.Any(c => c.Name.ToLower() == name.ToLower()))
            {
                throw new ApplicationException("Cannot add controller " + name + ", because it already exists");
            }
            IConfigNode controllerNode = _controllersNode.CreateOrOpenChildNode(name);
            Controller returnVal = new Controller(name, controllerNode);
            _controllers.Add(returnVal);
            return returnVal;
        }

        /// <summary>
        /// Deletes a controller with the given name and removes it from its site
        /// </summary>
        public void DeleteController(string name)
        {
            // Site membership is removed first, even when no controller record exists, so a
            // dangling entry in a site list is still cleaned up.
            Site site = GetSiteForController(name);
            if (site != null)
            {
                site.RemoveController(name);
            }

            Controller controller = GetController(name);
            if (controller == null)
            {
                return;
            }

            // The stored casing of the name is used to delete the key, not the casing the caller
            // passed.
            _controllersNode.DeleteChildNode(controller.Name);
            _controllers.Remove(controller);
        }

        /// <summary>
        /// Deletes a site with the given name
        /// </summary>
        public void DeleteSite(string name)
        {
            Site site = GetSite(name);
            if (site == null)
            {
                return;
            }

            _sitesNode.DeleteChildNode(site.Name);
            _sites.Remove(site);
        }

        /// <summary>
        /// Returns the Site object that contains the given node
        /// </summary>
        public Site GetSiteForNode(string node) 
        {
            foreach (Site site in _sites) 
            {
                if (site.ContainsNode(node)) 
                {
                    return site;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the Site object that contains the given controller
        /// </summary>
        public Site GetSiteForController(string controller) 
        {
            foreach (Site site in _sites) 
            {
                if (site.ContainsController(controller))
                {
                    return site;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the Controller object with the given name
        /// </summary>
        public Controller GetController(string controller)
        {
            foreach (Controller cont in Controllers)
            {
                if (cont.Name.ToLower() == controller.ToLower())
                {
                    return cont;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the Site object with the given name
        /// </summary>
        public Site GetSite(string site)
        {
            foreach (Site currSite in Sites)
            {
                if (currSite.Name.ToLower() == site.ToLower())
                {
                    return currSite;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the given controller to the given site
        /// </summary>
        public void MoveControllerToSite(string controller, string site)
        {
            Site oldSite = GetSiteForController(controller);
            Site newSite = GetSite(site);
            if (newSite == null)
            {
                throw new ApplicationException("Site " + site + " could not be found");
            }
            // Reference equality is enough here because each site is loaded once. It also covers
            // the case where both are null, but newSite was already checked above.
            if (oldSite == newSite)
            {
                return;
            }

            // The controller is added before it is removed from the old site. If the removal
            // fails, it is left in both sites rather than in none.
            newSite.AddController(controller);
            if (oldSite != null)
            {
                oldSite.RemoveController(controller);
            }
        }

        /// <summary>
        /// Moves the given node to the given site
        /// </summary>
        public void MoveNodeToSite(string node, string site)
        {
            Site oldSite = GetSiteForNode(node);
            Site newSite = GetSite(site);
            if (newSite == null)
            {
                throw new ApplicationException("Site " + site + " could not be found");
            }
            if (oldSite == newSite)
            {
                return;
            }

            // The same order is used for nodes: add first, then remove from the old site.
            newSite.AddNode(node);
            if (oldSite != null)
            {
                oldSite.RemoveNode(node);
            }
        }
    }
}
