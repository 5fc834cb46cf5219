using System.Net;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Tests
{
    /// <summary>
    /// Drives the stand-in storage controllers that .ci/test starts, and puts the two seeded
    /// controllers into the stand-in cluster's configuration.
    /// </summary>
    public static class Controllers
    {
        public const string Password = "Passw0rd!";

        public static void Reset()
        {
            Post("reset");
        }

        public static void Power(string controller, bool on)
        {
            Post("power/" + controller + (on ? "/on" : "/off"));
        }

        /// <summary>
        /// What the stand-in holds for a controller, as JSON.
        /// </summary>
        public static string State(string controller)
        {
            using (var client = new WebClient())
            {
                return client.DownloadString("http://127.0.0.1:8099/state/" + controller);
            }
        }

        /// <summary>
        /// The named controller, asked as root over HTTPS.
        /// </summary>
        public static StorageController Connect(string address)
        {
            return new StorageController(address, "root", Password, ManagementProtocol.HTTPS);
        }

        /// <summary>
        /// filer-a in site A with this machine, filer-b in site B with node-b; HA partners.
        /// </summary>
        public static OcsrConfig Configure()
        {
            OcsrConfig config = new ClusterRegistryConfigLoader().LoadConfig();
            Add(config, "filer-a", "127.0.0.2", "filer-b", "A", System.Environment.MachineName);
            Add(config, "filer-b", "127.0.0.3", "filer-a", "B", "node-b");
            return config;
        }

        private static void Add(OcsrConfig config, string name, string address, string partner, string site, string node)
        {
            Controller controller = config.CreateController(name);
            controller.ManagementAddress = address;
            controller.Partner = partner;
            controller.User = "ocsr";
            controller.Password = Password;
            config.CreateSite(site);
            config.MoveControllerToSite(name, site);
            config.MoveNodeToSite(node, site);
        }

        private static void Post(string path)
        {
            using (var client = new WebClient())
            {
                client.UploadString("http://127.0.0.1:8099/" + path, string.Empty);
            }
        }
    }
}
