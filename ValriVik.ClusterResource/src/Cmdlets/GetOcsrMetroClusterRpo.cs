/*
 * Writes the MetroCluster RPO in minutes, as held in the loaded configuration, as one integer per
 * pipeline record. It takes no parameters.
 */
using System;
using System.Management.Automation;
using ValriVik.ClusterResource.Config;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet("Get", "OcsrMetroClusterRpo")]
    [OutputType(typeof(Int32))]

    public class GetOcsrMetroClusterRpo  : System.Management.Automation.Cmdlet
    {
        #region Unit test support

        internal static IConfigLoader _configLoader = new ClusterRegistryConfigLoader();

        #endregion
        #region Cmdlet override

        protected override void ProcessRecord()
        {
            OcsrConfig config = _configLoader.LoadConfig();
            // The value is passed on as stored, with no range check or conversion.
            WriteObject(config.MetroClusterRpoMinutes);
        }

        #endregion
    }

}
