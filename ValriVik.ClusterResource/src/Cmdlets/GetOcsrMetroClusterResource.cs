/*
 * Reads the resources of type "MetroCluster Resource" straight from the cluster, not from the
 * stored configuration. The resources can be narrowed by case-insensitive wildcard names. One
 * OcsrMetroClusterResource is written per remaining resource, built from its name and its private
 * properties. The configuration loader field is not used by ProcessRecord.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using ValriVik.ClusterResource.Config;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet("Get", "OcsrMetroClusterResource")]
    [OutputType(typeof(OcsrMetroClusterResource))]

    public class GetOcsrMetroClusterResource : System.Management.Automation.Cmdlet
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
            HelpMessage = "The name of one or more MetroCluster Resources to get.  Wildcards are permitted."
            )]
        public string[] Names { get; set; }
        #endregion
        #region Cmdlet override

        protected override void ProcessRecord()
        {
            Cluster cluster;
            // A new cluster handle is opened for each pipeline record.
            cluster = ValriVik.HostUtilities.ClusApi.Cluster.Open();
            // The type name must match exactly, including case and spacing.
            var resources = from r in cluster.GetResources()
                            where r.TypeName == "MetroCluster Resource"
                            select r;
            // Materialized once, so the optional filter and the projection below work over a fixed
            // list.
            var resourceList = resources.ToList();

            // Only null skips filtering. An empty array produces no patterns, so Any is false for
            // every resource and nothing is written.
            if (Names != null)
            {
                var wildCards = (from n in Names select new WildcardPattern(n, WildcardOptions.IgnoreCase)).ToList();
                resourceList = (from r in resourceList
                                where wildCards.Any(wc => wc.IsMatch(r.Name))
                                select r).ToList();
            }

            // Private properties are read for each resource when WriteObject enumerates this
            // sequence.
            IEnumerable<OcsrMetroClusterResource> result = from r in resourceList
                select new OcsrMetroClusterResource(r.Name, r.GetPrivateProperties());

            WriteObject(result, true);
        }

        #endregion
    }

}
