/*
 * Wraps the system clock, host name lookup, cluster opening, thread sleeps and disk rescans behind
 * one swappable IEnvironment reached through Instance.
 */
namespace ValriVik.ClusterResource
{
    using System;
    using System.Net;
    using System.Threading;
    using ValriVik.HostUtilities.ClusApi;
    using ValriVik.HostUtilities.Vds;

    public class Environment : IEnvironment
    {
        private static IEnvironment _instance;

        private Environment()
        {
        }

        /// <summary>
        /// The first read creates a default Environment. Any assigned IEnvironment replaces it, and
        /// assigning null makes the next read create a fresh one.
        /// </summary>
        public static IEnvironment Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Environment();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public DateTime Now()
        {
            return DateTime.Now;
        }

        public string GetHostName()
        {
            return Dns.GetHostName();
        }

        public Cluster GetCluster()
        {
            return Cluster.Open();
        }

        public void ThreadSleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        public void RescanDisks()
        {
            VdsService vdsService = VdsService.GetVdsService();
            vdsService.StartRescan();
            // Blocks the caller for 5 × 1000 = 5000 ms after StartRescan returns, using this
            // class's own ThreadSleep.
            this.ThreadSleep(5 * 1000);
        }
    }
}
