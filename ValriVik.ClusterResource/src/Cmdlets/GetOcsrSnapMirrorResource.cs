/*
 * Reads the resources of type "SnapMirror Resource" straight from the cluster, not from the stored
 * configuration. The resources can be narrowed by case-insensitive wildcard names. One
 * OcsrSnapMirrorResource is written per remaining resource, built from its name and its private
 * properties. Extra positional arguments are gathered into Names as well.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using ValriVik.ClusterResource.Config;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet("Get", "OcsrSnapMirrorResource")]
    [OutputType(typeof(OcsrSnapMirrorResource))]

    public class GetOcsrSnapMirrorResource : System.Management.Automation.Cmdlet
    {
        #region Unit test support

        internal static IConfigLoader _configLoader = new ClusterRegistryConfigLoader();

        #endregion
        #region Parameters

        [Alias("Name")]
        [Parameter(
            Position = 0,
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true,
            ValueFromRemainingArguments = true,
            HelpMessage = "The name of one or more SnapMirror Resources to get.  Wildcards are permitted."
            )]
        public string[] Names { get; set; }

        public string SnapMirrorPath1;
        public string SnapMirrorPath2;
        public int RpoMinutes;
        public string SnapMirrorSchedule;

        #endregion
        #region Cmdlet override

        protected override void ProcessRecord()
        {
            Cluster cluster;
            // A new cluster handle is opened for each pipeline record.
            cluster = ValriVik.HostUtilities.ClusApi.Cluster.Open();
            // The type name must match exactly; resources of any other type, such as MetroCluster
            // ones, are excluded.
            var resources = from r in cluster.GetResources()
                            where r.TypeName == "SnapMirror Resource"
                            select r;
            var resourceList = resources.ToList();

            // Only null skips filtering. An empty array leaves no patterns, so every resource is
            // dropped.
            if (Names != null)
            {
                var wildCards = (from n in Names select new WildcardPattern(n, WildcardOptions.IgnoreCase)).ToList();
                resourceList = (from r in resourceList
                                where wildCards.Any(wc => wc.IsMatch(r.Name))
                                select r).ToList();
            }

            // The private property set of each resource is read lazily, when WriteObject
            // enumerates the result.
            IEnumerable<OcsrSnapMirrorResource> result = from r in resourceList
                            select new OcsrSnapMirrorResource(r.Name, r.GetPrivateProperties());

            WriteObject(result, true);
        }

        #endregion
    }

}
