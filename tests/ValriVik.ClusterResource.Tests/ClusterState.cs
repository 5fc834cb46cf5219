using System;
using System.IO;
using Xunit;

// The tests share one stand-in cluster file setting and one set of stand-in controllers.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValriVik.ClusterResource.Tests
{
    /// <summary>
    /// Gives a test its own copy of the stand-in cluster, installed from the seed in stubs/.
    /// </summary>
    public sealed class ClusterState : IDisposable
    {
        private static readonly string Root = FindRoot();

        public ClusterState()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ocsr-test-" + Guid.NewGuid().ToString("N") + ".xml");
            string seed = File.ReadAllText(System.IO.Path.Combine(Root, "stubs", "cluster-seed.xml"));
            File.WriteAllText(Path, seed.Replace("@HOST@", System.Environment.MachineName));
            System.Environment.SetEnvironmentVariable("OCSR_CLUSTER_STATE", Path);
        }

        public string Path { get; private set; }

        public void Dispose()
        {
            File.Delete(Path);
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(System.IO.Path.Combine(dir, "ValriVik.ClusterResource.slnx")))
            {
                dir = System.IO.Path.GetDirectoryName(dir);
            }
            return dir;
        }
    }
}
