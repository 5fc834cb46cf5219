/*
 * Deletes a named controller from the configuration after a ShouldProcess confirmation, reloading
 * the configuration for each piped name.
 */
using System.Management.Automation;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet(VerbsCommon.Remove, "OcsrController", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class RemoveOcsrController : Cmdlet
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
            // An unknown name is a non-terminating error, so the remaining piped names are still
            // processed.
            if (config.GetController(Name) == null)
            {
                WriteError(new ErrorRecord(
                    new ItemNotFoundException("Controller " + Name + " does not exist"),
                    "ControllerNotFound",
                    ErrorCategory.InvalidOperation,
                    Name));
                return;
            }

            if (ShouldProcess(string.Format("Removing controller {0}", Name),
                              string.Format("Are you sure you want to remove controller {0}", Name),
                              "Remove Controller"))
            {
                config.DeleteController(Name);
            }
        }
    }
}
