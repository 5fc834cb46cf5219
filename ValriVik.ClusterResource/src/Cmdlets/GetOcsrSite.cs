/*
 * Lists the configured sites whose names match any of the given wildcard patterns, ignoring case,
 * and writes one OcsrSite wrapping each match. When no names are given, every site is listed.
 */
using System.Linq;
using System.Management.Automation;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet("Get", "OcsrSite")]
    [OutputType(typeof(OcsrSite))]

    public class GetOcsrSite : System.Management.Automation.Cmdlet
    {
        #region Unit test support

        internal static IConfigLoader _configLoader = new ClusterRegistryConfigLoader();

        #endregion
        #region Parameters

        [Alias("Name")]
        [Parameter(Position = 0, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true, Mandatory = false)]
        public string[] Names { get; set; }

        #endregion

        #region Cmdlet override support

        protected override void ProcessRecord()
        {
            OcsrConfig config = _configLoader.LoadConfig();

            // A null or empty list becomes the single pattern "*", which matches every site name.
            if (Names == null || Names.Length == 0)
            {
                Names = new[] { "*" };
            }

            var patterns = from n in Names select new System.Management.Automation.WildcardPattern(n, WildcardOptions.IgnoreCase);


            // A site is kept if any pattern matches, so a site matched by several patterns is
            // still written once.
            var ocsrSites = from s
                                  in config.Sites
                                  where patterns.Any(p => p.IsMatch(s.Name))
                                  select new OcsrSite(s);


            // Passing true writes each site as its own pipeline object.
            WriteObject(ocsrSites, true);
        }

        #endregion 
    }

}
