/*
 * Deletes a named site from the configuration after a ShouldProcess confirmation, reloading the
 * configuration for each piped name.
 */
using System.Management.Automation;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet(VerbsCommon.Remove, "OcsrSite", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class RemoveOcsrSite : Cmdlet
    {
        /// <summary>
        /// Static and internal, so one loader serves every invocation.
        /// </summary>
        internal static IConfigLoader _configLoader = new ClusterRegistryConfigLoader();
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
        public string Name { get; set; }
        protected override void ProcessRecord()
        {
            OcsrConfig config = _configLoader.LoadConfig();
            // An unknown site is a non-terminating error, so the remaining piped names are still
            // processed.
            if (config.GetSite(Name) == null)
            {
                WriteError(new ErrorRecord(
                    new ItemNotFoundException("Site " + Name + " does not exist"),
                    "SiteNotFound",
                    ErrorCategory.InvalidOperation,
                    Name));
                return;
            }

            if (ShouldProcess(string.Format("Removing site {0}", Name),
                              string.Format("Are you sure you want to remove site {0}", Name),
                              "Remove Site"))
            {
                config.DeleteSite(Name);
            }
        }
    }
}
