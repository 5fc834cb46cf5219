/*
 * Loads the configuration and assigns the given number of minutes to its MetroCluster RPO setting,
 * with no confirmation prompt and no output.
 */
using System.Management.Automation;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet(VerbsCommon.Set, "OcsrMetroClusterRpo")]
    public class SetOcsrMetroClusterRpo : Cmdlet
    {
        internal static IConfigLoader _configLoader = new ClusterRegistryConfigLoader();

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
        public int RpoMinutes { get; set; }

        protected override void ProcessRecord()
        {
            OcsrConfig config = _configLoader.LoadConfig();
            // The value is passed through as given; no range check is made here.
            config.MetroClusterRpoMinutes = RpoMinutes;
        }
    }
}
