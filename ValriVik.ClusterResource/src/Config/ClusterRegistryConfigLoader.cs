using System;
using System.Linq;
using ValriVik.HostUtilities.ClusApi;
using System.Threading;

namespace ValriVik.ClusterResource.Config
{
    /// <summary>
    /// Loader for the configuration stored in the cluster registry
    /// </summary>
    public class ClusterRegistryConfigLoader : IConfigLoader
    {
        /// <summary>
        /// Loads the configuration from the cluster registry
        /// </summary>
        public OcsrConfig LoadConfig()
        {
            // try to open the OCSR cluster registry key
            IConfigNode ocsrNode = OpenOcsrNode();
            // A null node means the key was absent. Other registry errors propagate from
            // OpenChildNode.
            if (ocsrNode == null) 
            {
                // The key could not be opened. Sleep for a few seconds and then
                // try to create it (or open it, if it exists by then).
                Thread.Sleep(TimeSpan.FromSeconds(10));
                // After the wait this either creates the key or opens one that another node made
                // during the delay, so a key written at the same moment is not lost.
                ocsrNode = CreateOcsrNode();

                // A null here would be unusual, since CreateOrOpenChildNode returns a node or
                // throws.
                if (ocsrNode == null) {
                    throw new System.ApplicationException("Unable to open or create OCSR configuration");
                }
            }

            // parse the OCSR configuration
            return new OcsrConfig(ocsrNode);
        }

        /// <summary>
        /// Opens the OCSR node
        /// </summary>
        private static IConfigNode OpenOcsrNode()
        {
            // open the cluster and registry
            Cluster cluster = Cluster.Open();
            // Opening the cluster is repeated for each call, so the open path and the create path
            // each get their own cluster and root key.
            if (cluster == null) 
            {
                throw new ApplicationException("The cluster is not started or configured");
            }
            ClusterRegistryKey rootKey = cluster.OpenRegistryKey();
            ClusterRegistryNode rootNode = new ClusterRegistryNode(rootKey);

            // OpenChildNode returns null only when the key is not found.
            return rootNode.OpenChildNode(OcsrConfig.OCSR_KEYNAME);
        }

        /// <summary>
        /// Creates or Opens the OCSR node
        /// </summary>
        private static IConfigNode CreateOcsrNode()
        {
            // open the cluster and registry
            Cluster cluster = Cluster.Open();
            if (cluster == null) 
            {
                throw new ApplicationException("The cluster is not started or configured");
            }
            ClusterRegistryKey rootKey = cluster.OpenRegistryKey();
            ClusterRegistryNode rootNode = new ClusterRegistryNode(rootKey);

            return rootNode.CreateOrOpenChildNode(OcsrConfig.OCSR_KEYNAME);
        }
    }
}
