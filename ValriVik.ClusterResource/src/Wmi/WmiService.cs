using System;
using System.Collections.Generic;
using System.Management;

namespace ValriVik.ClusterResource.Wmi
{
    /// <summary>
    /// Interface to WMI, employs WmiWrapper classes for certain WMI classes
    /// </summary>
    class WmiService
    {
        /// <summary>
        /// Query WMI/CIM
        /// </summary>
        /// <param name="query"></param>
        /// <param name="scope"></param>
        /// <returns></returns>
        private static ManagementObjectCollection QueryCollection(string query, ManagementScope scope)
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, new ObjectQuery(query));

            // ReturnImmediately false makes Get wait for the full result set before returning.
            searcher.Options.ReturnImmediately = false;
            searcher.Options.BlockSize = 1000;
            return searcher.Get();
        }

        /// <summary>
        /// Escape a value for use inside a quoted WQL string literal.
        /// </summary>
        private static string EscapeWql(string value)
        {
            if (value == null)
                return null;
            // Backslashes are doubled first; escaping quotes first would have their added
            // backslashes doubled again.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Local cluster namespace; every query in this class runs against this machine.
        /// </summary>
        private static ManagementScope _clusterScope = new ManagementScope("root\\MSCluster");

        /// <summary>
        /// Get an enumerable for all resources of a given type
        /// </summary>
        /// <param name="resourceType"></param>
        /// <returns></returns>
        public IEnumerable<MSCluster_Resource> GetResourcesByType(string resourceType)
        {
            // The type is escaped so a quote in it cannot end the WQL string.
            ManagementObjectCollection results = QueryCollection("SELECT * FROM MSCluster_Resource WHERE Type='" + EscapeWql(resourceType) + "'", _clusterScope);
            return MSCluster_Resource.GetEnumerable(results);
        }

        public MSCluster_Resource GetResourceByName(string name)
        {
            ManagementObjectCollection results = QueryCollection("SELECT * FROM MSCluster_Resource WHERE Name='" + EscapeWql(name) + "'", _clusterScope);
            // Names are expected to be unique; only the first match is returned, or null.
            return MSCluster_Resource.GetFirstInstance(results);
        }
    }
}
