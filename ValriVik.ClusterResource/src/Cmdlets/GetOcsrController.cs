/*
 * Lists the configured controllers whose names match any of the given wildcard patterns, ignoring
 * case, and writes one OcsrController for each match. When no names are given, every controller is
 * listed.
 */
using System.Linq;
using System.Management.Automation;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet("Get", "OcsrController")]
    [OutputType(typeof(OcsrController))]

    public class GetOcsrController : System.Management.Automation.Cmdlet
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

            // A null or empty list becomes the single pattern "*", which matches every name.
            if (Names == null || Names.Length == 0)
            {
                Names = new[] { "*" };
            }

            var patterns = from n in Names select new System.Management.Automation.WildcardPattern(n, WildcardOptions.IgnoreCase);

            // A controller is kept if at least one pattern matches, so overlapping patterns such
            // as "ctl*" and "*1" still yield "ctl1" only once.
            var ocsrControllers = from c 
                                  in config.Controllers
                                  where patterns.Any(p => p.IsMatch(c.Name))
                                  select new OcsrController(c);

            // Passing true enumerates the sequence, so each controller is a separate pipeline
            // object and not one array.
            WriteObject(ocsrControllers, true);
        }

        #endregion

    }

}
