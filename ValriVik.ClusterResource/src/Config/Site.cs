using System;
using System.Collections.Generic;
using System.Linq;

namespace ValriVik.ClusterResource.Config
{
    /// <summary>
    /// This class represents a site in cluster configuration
    /// </summary>
    public class Site
    {
        private const string NODES_KEY = "nodes";
        private const string CONTROLLERS_KEY = "controllers";

        private IConfigNode _configNode;
        private IList<string> _nodes;
        private IList<string> _controllers;

        public Site(string name, IConfigNode siteNode)
        {
            _configNode = siteNode;
            _nodes = new List<string>();
            _controllers = new List<string>();

            Name = name;
            foreach (KeyValuePair<string, string> kvp in _configNode.GetValues())
            {
                switch (kvp.Key.Trim().ToLower())
                {
                    case NODES_KEY:
                        // The stored value is a comma-separated list. For example, "n1, ,n2,"
                        // gives ["n1","n2"].
                        _nodes = ToList(kvp.Value);
                        break;
                    case CONTROLLERS_KEY:
                        _controllers = ToList(kvp.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the name of the site.
        /// </summary>
        public string Name { get; private set; }

        private List<string> ToList(string stringVal)
        {
            string[] arr = stringVal.Split(',');
            // Entries are trimmed before the empty check, so one made only of spaces is dropped.
            var nonEmpty = arr.Select(val => val.Trim()).Where(val => !string.IsNullOrEmpty(val));
            return new List<string>(nonEmpty);
        }

        /// <summary>
        /// Gets the list of nodes in this site
        /// </summary>
        public IList<string> Nodes
        {
            get
            {
                return _nodes;
            }
        }

        /// <summary>
        /// Gets the list of controllers in this site
        /// </summary>
        public IList<string> Controllers
        {
            get
            {
                return _controllers;
            }
        }

        /// <summary>
        /// Returns true if the given node is in this site
        /// </summary>
        public bool ContainsNode(string node)
        {
            return _nodes.Any(n => n.ToLower() == node.ToLower());
        }

        /// <summary>
        /// Returns true if the given controller is in this site
        /// </summary>
        public bool ContainsController(string controller)
        {
            return _controllers.Any(c => c.ToLower() == controller.ToLower());
        }

        /// <summary>
        /// Adds a node to the list of nodes
        /// </summary>
        public void AddNode(string node)
        {
            AddItem(_nodes, NODES_KEY, node);
        }

        /// <summary>
        /// Removes a node from the list of nodes
        /// </summary>
        public void RemoveNode(string node)
        {
            RemoveItem(_nodes, NODES_KEY, node);
        }

        /// <summary>
        /// Adds a controller to the list of controllers
        /// </summary>
        public void AddController(string controller)
        {
            AddItem(_controllers, CONTROLLERS_KEY, controller);
        }

        /// <summary>
        /// Removes a controller from the list of controllers
        /// </summary>
        public void RemoveController(string controller)
        {
            RemoveItem(_controllers, CONTROLLERS_KEY, controller);
        }

        private void RemoveItem(IList<string> values, string key, string item)
        {
            // Matching ignores case. The stored casing is the one that gets removed and restored.
            string old = values.FirstOrDefault(v => v.ToLower() == item.ToLower());
            if (old == null)
            {
                return;
            }

            values.Remove(old);

            // The whole list is rewritten as one comma-joined value.
            string value = string.Join(",", values.ToArray());
            try
            {
                _configNode.SetValue(key, value);
            }
            catch
            {
                // If the registry write fails, the list is restored so memory matches what is
                // stored. The item goes back at the end, so its original position is not kept.
                values.Add(old);
                throw;
            }
        }

        private void AddItem(IList<string> values, string key, string item)
        {
            // Duplicates, ignoring case, are a silent no-op.
            if (values.Any(v => v.ToLower() == item.ToLower()))
            {
                return;
            }

            values.Add(item);

            string value = string.Join(",", values.ToArray());
            try
            {
                _configNode.SetValue(key, value);
            }
            catch
            {
                values.Remove(item);
                throw;
            }
        }
    }
}
