/*
 * Copies a configured site's name, host node list and controller list into arrays for PowerShell
 * output.
 */
using System.Linq;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Cmdlets
{
    public class OcsrSite
    {
        public OcsrSite() { }

        internal OcsrSite(Site siteConfig)
        {
            this.Name = siteConfig.Name;
            this.HostNodes = siteConfig.Nodes.ToArray();
            this.Controllers = siteConfig.Controllers.ToArray();
        }

        public string Name { get; set; }
        public string[] HostNodes { get; set; }
        public string[] Controllers { get; set; }
    }
}
