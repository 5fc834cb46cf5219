/*
 * Updates the stored settings of one configured controller. Only supplied parameters replace
 * stored values, and the updated controller is returned as an OcsrController. The configuration is
 * loaded fresh for each piped name.
 */
using System.Management.Automation;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet(VerbsCommon.Set, "OcsrController", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(OcsrController))]
    public class SetOcsrController : Cmdlet
    {
        internal static IConfigLoader _configLoader = new ClusterRegistryConfigLoader();

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
        public string Name { get; set; }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true)]
        public string ManagementAddress { get; set; }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true)]
        [Credential]
        public PSCredential Credential { get; set; }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true)]
        public ManagementProtocol? ManagementProtocol { get; set; }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true)]
        public string Partner { get; set; }

        protected override void ProcessRecord()
        {
            OcsrConfig config = _configLoader.LoadConfig();
            Controller controller = config.GetController(Name);
            // An unknown controller is reported as a non-terminating error, and nothing is written
            // to the output.
            if (controller == null)
            {
                WriteError(new ErrorRecord(
                    new ItemNotFoundException("Controller " + Name + " does not exist"),
                    "ControllerNotFound",
                    ErrorCategory.InvalidOperation,
                    Name));
                return;
            }

            // Null or empty strings count as not supplied, so this cmdlet cannot set an address or
            // partner to empty.
            if (!string.IsNullOrEmpty(ManagementAddress)) controller.ManagementAddress = ManagementAddress;
            if (!string.IsNullOrEmpty(Partner)) controller.Partner = Partner;
            // A missing protocol keeps the stored one, too.
            if (ManagementProtocol.HasValue) controller.Protocol = ManagementProtocol.Value;
            if (Credential != null)
            {
                // The PSCredential is split into a user name and a clear-text password, the form
                // the controller configuration holds and OcsrController turns back into a
                // credential.
                var networkCredential = Credential.GetNetworkCredential();
                controller.User = networkCredential.UserName;
                controller.Password = networkCredential.Password;
            }

            // The output is built from the edited controller object, so it shows the merged old
            // and new values.
            WriteObject(new OcsrController(controller));
        }
    }
}
