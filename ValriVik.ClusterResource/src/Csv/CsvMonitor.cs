/*
 * Finds the discovered storage disks that are cluster disk resources hosting a cluster shared
 * volume. It looks up each one's cluster resource, brings it online when it is in the failed
 * state, and logs each restart through the host service.
 */
using System.Linq;
using ValriVik.HostUtilities.ClusApi;
using ValriVik.HostUtilities.DiskDiscovery;

namespace ValriVik.ClusterResource.Csv
{
    /// <summary>
    /// Brings the cluster shared volumes on storage-controller LUNs back online when they have
    /// failed, e.g. after a MetroCluster takeover.
    /// </summary>
    public class CsvMonitor
    {
        private IResourceHostService _host;

        public CsvMonitor(IResourceHostService host)
        {
            _host = host;
        }

        public void RestartAllFailedCsvs()
        {
            Cluster cluster = Cluster.Open();
            var csvDisks = new DiskService().GetNetAppDiskInfo().OfType<ClusterDiskResource>().Where(d => d.HostVolumeIsCsv);
            foreach (ClusterDiskResource disk in csvDisks)
            {
                var resource = cluster.GetResource(disk.ClusterResource);
                // A resource the cluster no longer returns is skipped. Only the failed state
                // triggers Online, so offline or pending volumes are left alone.
                if (resource != null && resource.GetStatus().State == CLUSTER_RESOURCE_STATE.ClusterResourceFailed)
                {
                    _host.Info("Restarting failed cluster shared volume {0}", disk.ClusterResource);
                    resource.Online();
                }
            }
        }
    }
}
