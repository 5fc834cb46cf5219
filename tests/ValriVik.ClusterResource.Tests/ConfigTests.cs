/*
 * Deletes the state file that ClusterState set up, then checks that LoadConfig throws an
 * ApplicationException whose message says the cluster is not started.
 */
using System;
using ValriVik.ClusterResource.Config;
using Xunit;

namespace ValriVik.ClusterResource.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void LoadConfigWithoutRunningClusterFails()
        {
            using (var state = new ClusterState())
            {
                System.IO.File.Delete(state.Path);
                var ex = Assert.Throws<ApplicationException>(() => new ClusterRegistryConfigLoader().LoadConfig());
                Assert.Contains("not started", ex.Message);
            }
        }
    }
}
