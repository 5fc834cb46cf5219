using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetApp.Ontapi.Filer.Cf;
using ValriVik.ClusterResource.Config;
using ValriVik.ClusterResource.Examples;
using ValriVik.ClusterResource.SnapMirror;
using ValriVik.HostUtilities.ClusApi;
using Xunit;

namespace ValriVik.ClusterResource.Tests
{
    /// <summary>
    /// Both resource types, driven through the function table as the resource monitor example does.
    /// </summary>
    public class ResourceMonitorTests
    {
        private const string MetroCluster = "MetroCluster Resource 1";
        private const string SnapMirror = "SnapMirror Resource 1";

        [Fact]
        public void MetroClusterComesOnlineWithoutTakeoverWhilePrimaryIsUp()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                Controllers.Configure();
                var monitor = new ResourceMonitor(MetroCluster);
                Assert.True(monitor.Open());
                // Online returns the state it reached, and the cluster records the same state, as
                // the reads below show. The cf state stays CONNECTED, so no takeover happened.
                Assert.Equal(CLUSTER_RESOURCE_STATE.ClusterResourceOnline, monitor.Online());
                Assert.True(monitor.LooksAlive());
                Assert.Equal("CONNECTED", CfState());
                Assert.Equal(CLUSTER_RESOURCE_STATE.ClusterResourceOnline, Cluster.Open().GetResource(MetroCluster).GetStatus().State);
                monitor.Offline();
                Assert.Equal(CLUSTER_RESOURCE_STATE.ClusterResourceOffline, Cluster.Open().GetResource(MetroCluster).GetStatus().State);

                // A new primary is followed: with filer-a off, filer-b is up and nothing is taken over.
                Assert.Equal(0u, monitor.SetPrivateProperties(new Dictionary<string, string> { { "Primary Controller", "filer-b" } }));
                // With filer-b now the primary, losing filer-a must not trigger a takeover.
                Controllers.Power("filer-a", false);
                Assert.Equal(CLUSTER_RESOURCE_STATE.ClusterResourceOnline, monitor.Online());
                Assert.NotEqual("TAKEOVER", CfState());
                monitor.Close();
            }
        }

        [Fact]
        public void MetroClusterForcesTakeoverWhenThePrimaryIsLost()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                Controllers.Configure();
                // filer-a is off before Online, so Online forces a takeover: cf shows TAKEOVER,
                // and LUNs are still listed through 127.0.0.2.
                Controllers.Power("filer-a", false);
                var monitor = new ResourceMonitor(MetroCluster);
                monitor.Open();
                Assert.Equal(CLUSTER_RESOURCE_STATE.ClusterResourceOnline, monitor.Online());
                Assert.Equal("TAKEOVER", CfState());
                Assert.NotEmpty(Controllers.Connect("127.0.0.2").Lun.GetLuns());
                Assert.True(monitor.IsAlive());
                monitor.Close();
            }
        }

        [Fact]
        public void MetroClusterRefusesTakeoverUntilTheClusterWasSeenUpWithinTheRpo()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                OcsrConfig config = Controllers.Configure();
                // Worked case: the RPO is 15 minutes and filer-a was last seen with its cluster up
                // 60 minutes ago, so a loss now exceeds the RPO. Online refuses the takeover,
                // returns Failed, leaves cf in ERROR and writes the RPO line to Output.
                config.MetroClusterRpoMinutes = 15;
                config.GetController("filer-a").ClusterUpTimestamp = DateTime.Now.AddHours(-1);
                var monitor = new ResourceMonitor(MetroCluster);
                monitor.Open();
                Controllers.Power("filer-a", false);
                Assert.Equal(CLUSTER_RESOURCE_STATE.ClusterResourceFailed, monitor.Online());
                Assert.Equal("ERROR", CfState());
                Assert.Contains(monitor.Output, line => line.Contains("exceeds RPO requirement (15 minutes)"));

                // Calling LooksAlive while filer-a is back up lets the next loss pass the RPO
                // check, as the Online that follows succeeds.
                Controllers.Power("filer-a", true);
                Assert.True(monitor.LooksAlive());
                Controllers.Power("filer-a", false);
                Assert.Equal(CLUSTER_RESOURCE_STATE.ClusterResourceOnline, monitor.Online());
                monitor.Close();
            }
        }

        [Fact]
        public void SnapMirrorFailsOverToTheMirrorSiteAndResyncsTheOldSource()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                OcsrConfig config = Controllers.Configure();
                // Swapping the sites puts this host on site B, the mirror side, so Online breaks
                // off the relationship from filer-a:smvol to filer-b:smvol_mirror and still
                // returns Online.
                config.MoveNodeToSite(System.Environment.MachineName, "B");
                config.MoveNodeToSite("node-b", "A");
                var monitor = new ResourceMonitor(SnapMirror);
                monitor.Open();
                Assert.Equal(CLUSTER_RESOURCE_STATE.ClusterResourceOnline, monitor.Online());
                Assert.Equal("broken-off", Relationship("filer-a:smvol", "filer-b:smvol_mirror"));
                Assert.True(monitor.LooksAlive());

                // IsAlive resyncs in the reverse direction, making filer-b:smvol_mirror the source
                // of a snapmirrored relationship to filer-a:smvol.
                Assert.True(monitor.IsAlive());
                Assert.Equal("snapmirrored", Relationship("filer-b:smvol_mirror", "filer-a:smvol"));
                monitor.Close();
            }
        }

        [Fact]
        public void SnapMirrorStaysOfflineWhereItsVolumeIsNeitherWritableNorMirrored()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                Controllers.Configure();
                // A source path to a volume that does not exist leaves nothing writable or
                // mirrored here. Online therefore fails, LooksAlive reports false, and the cluster
                // records Failed.
                Cluster.Open().GetResource(SnapMirror).SetPrivateProperty("StoragePath1", "filer-a:nothere");
                var monitor = new ResourceMonitor(SnapMirror);
                monitor.Open();
                Assert.Equal(CLUSTER_RESOURCE_STATE.ClusterResourceFailed, monitor.Online());
                Assert.False(monitor.LooksAlive());
                Assert.Equal(CLUSTER_RESOURCE_STATE.ClusterResourceFailed, Cluster.Open().GetResource(SnapMirror).GetStatus().State);
            }
        }

        [Fact]
        public void ResourceControlSetsPrivatePropertiesAndTypeControlRescansDisks()
        {
            using (var state = new ClusterState())
            {
                Controllers.Configure();
                var monitor = new ResourceMonitor(SnapMirror);
                monitor.Open();
                // Values go in as strings and are read back as strings.
                Assert.Equal(0u, monitor.SetPrivateProperties(new Dictionary<string, string> { { "RPOMinutes", "30" } }));
                Assert.Contains(Cluster.Open().GetResource(SnapMirror).GetPrivateProperties(), p => p.Name == "RPOMinutes" && (string)p.Value == "30");

                // The rescan code returns 0 and leaves a Rescan element in the state file. An
                // unhandled code returns 1.
                Assert.Equal(0u, monitor.ResourceTypeControl(SnapMirrorResourceType.CLUSCTL_RESOURCE_TYPE_SNAPMIRROR_VDS_RESCAN));
                Assert.Contains("<Rescan", File.ReadAllText(state.Path));
                Assert.Equal(1u, monitor.ResourceTypeControl(0x02200008));
                monitor.Close();
            }
        }

        [Fact]
        public void StartupRefusesATypeThatIsNotOurs()
        {
            using (new ClusterState())
            {
                // The type check happens in the constructor, before any Open.
                var ex = Assert.Throws<ApplicationException>(() => new ResourceMonitor("Cluster Disk 1"));
                Assert.Contains("failed with 126", ex.Message);
            }
        }

        [Fact]
        public void UsageReportGoesToTheControllersOnceAWeek()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                Controllers.Configure();
                // One SQL Server resource is added to SM Group so the report has one SQL instance
                // to count.
                Cluster.Open().GetGroup("SM Group").CreateResource("SQL Server", "SQL Server");
                new UsageReporter().GenerateReport();
                // The second report runs within the same week, so it must not reach the
                // controllers again.
                new UsageReporter().GenerateReport();
                OcsrConfig config = new ClusterRegistryConfigLoader().LoadConfig();
                Assert.Contains("McRes:1,SmRes:1", config.UsageData);
                Assert.Contains("SqlInsts:1,SqlLuns:1", config.UsageData);
                // Splitting the controller's state on ClusNodes:2 and skipping the first piece
                // leaves one piece per occurrence. One report sent gives two pieces, which is one
                // after Skip and passes Single; a second send would fail it.
                Assert.Single(Controllers.State("filer-a").Split(new[] { "ClusNodes:2" }, StringSplitOptions.None).Skip(1));
            }
        }

        private static string CfState()
        {
            return Controllers.Connect("127.0.0.3").Invoke(new CfStatus()).State;
        }

        private static string Relationship(string source, string destination)
        {
            var status = Controllers.Connect("127.0.0.3").SnapMirror.GetStatusForRelationship(source, destination);
            // Null when the controller has no such relationship.
            return status == null ? null : status.State;
        }
    }
}
