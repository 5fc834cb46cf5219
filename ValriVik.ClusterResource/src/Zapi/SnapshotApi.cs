using NetApp.Ontapi;
using NetApp.Ontapi.Filer.Snapshot73;

namespace ValriVik.ClusterResource.Zapi
{
    /// <summary>
    /// The ONTAPI API for snapshot (NOT to be confused with VSS snapshot, which is unrelated to this stuff)
    /// </summary>
    public class SnapshotApi : ISnapshotApi
    {
        IStorageController _controller;

        public SnapshotApi(IStorageController controller)
        {
            _controller = controller;
        }

        public void SetSnapShotReserve(string volumeName, long percentage)
        {
            // Percentage is passed through unchanged; no range check is made here.
            var request = new SnapshotSetReserve()
            {
                Volume = volumeName,
                Percentage = percentage,
            };

            // The result is not used; a failure surfaces only as an exception from Invoke.
            _controller.Invoke<SnapshotSetReserveResult>(request);
        }
    }
}
