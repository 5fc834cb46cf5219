// Stand-in for the Virtual Disk Service: a rescan is only recorded (node, time) in the cluster
// state file's log; with no state file it does nothing.
using System;
using System.Xml.Linq;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.HostUtilities.Vds
{
    public class VdsService
    {
        private VdsService() { }

        public static VdsService GetVdsService()
        {
            return new VdsService();
        }

        public void StartRescan()
        {
            if (ClusterState.Exists)
                ClusterState.Use(root => ClusterState.AddLog(root, "Rescan", new XAttribute("Node", Environment.MachineName)));
        }
    }
}
