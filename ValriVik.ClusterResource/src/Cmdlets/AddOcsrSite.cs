/*
 * Creates a site named Name in the loaded configuration and writes an OcsrSite that wraps the
 * created entry, once per pipeline record.
 */
using System.Management.Automation;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet("Add", "OcsrSite")]
    [OutputType(typeof(OcsrSite))]

    public class AddOcsrSite : System.Management.Automation.Cmdlet
    {
        #region Unit test support

        internal static IConfigLoader _configLoader = new ClusterRegistryConfigLoader();

        #endregion
        #region Parameters
        [Parameter(Position = 0, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true, Mandatory = true)]
        public string Name { get; set; }
        #endregion
        #region Cmdlet Override

        protected override void ProcessRecord()
        {
            OcsrConfig config = _configLoader.LoadConfig();
            Site site = config.CreateSite(Name);
            // The output wraps the entry returned by CreateSite rather than the Name parameter, so
            // it shows what the configuration recorded.
            WriteObject(new OcsrSite(site));

        }
        #endregion
    }

}
