/*
 * Checks that a storage controller can be reached with its management settings, and that any HA
 * partner named for it exists in the stored configuration. It writes one string for each problem
 * found. Settings come from the cluster-stored configuration, looked up by name, or from the
 * caller's parameters when a credential is given. Both paths end in one call to the shared
 * validator, and the partner check then reuses the same loaded configuration.
 */
using System;
using System.Management.Automation;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Cmdlets
{
    /// <summary>
    /// TestOcsrController tests connectivity to a controller and checks that its HA partner is configured
    /// </summary>
    [Cmdlet(VerbsDiagnostic.Test, "OcsrController", DefaultParameterSetName = "ByName")]
    [OutputType(typeof(string))]
    public class TestOcsrController : Cmdlet
    {
        /// <summary>
        /// Specifies the name of the Controller to test.
        /// </summary>
        [Parameter(Position = 0, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true, ParameterSetName = "FullySpecified", Mandatory = true)]
        [Parameter(Position = 0, ValueFromPipeline = true, ValueFromPipelineByPropertyName = false, ParameterSetName = "ByName", Mandatory = true)]
        public string Name { get; set; }

        /// <summary>
        /// Specifies the management address at which to reach the controller.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true, Mandatory = true, ParameterSetName = "FullySpecified")]
        public string ManagementAddress { get; set; }

        /// <summary>
        /// Specifies the credentials of the Controller.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true, Mandatory = true, ParameterSetName = "FullySpecified")]
        public PSCredential Credential { get; set; }

        /// <summary>
        /// Specifies the Controller's management protocol.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true, Mandatory = true, ParameterSetName = "FullySpecified")]
        public ManagementProtocol ManagementProtocol { get; set; }

        /// <summary>
        /// Specifies the controller's partner name.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true, Mandatory = false, ParameterSetName = "FullySpecified")]
        public string Partner { get; set; }

        /// <summary>
        /// Static, so one loader and one validator are shared by every instance of this cmdlet in
        /// the process.
        /// </summary>
        internal static IConfigLoader _configLoader = new ClusterRegistryConfigLoader();
        internal static ControllerValidator _validator = new ControllerValidator(new StorageControllerFactory());

        protected override void ProcessRecord()
        {
            string userName = "";
            string password = "";
            // Loaded on every record, even when all settings are passed in, because the partner
            // check below needs the stored controller list.
            OcsrConfig config = _configLoader.LoadConfig();

            // Credential is mandatory in the FullySpecified set, so null here means the ByName
            // set. All other settings then come from the stored entry, which GetController matches
            // case-insensitively, and an unknown name stops with an exception.
            if (Credential == null)
            {
                Controller controller = config.GetController(Name);

                if (controller == null)
                {
                    throw new InvalidOperationException(string.Format("No controller named {0} is defined", Name));
                }

                // The stored values overwrite the cmdlet's own parameter properties, so the
                // validation and partner check below read the same fields on both paths.
                ManagementAddress = controller.ManagementAddress;
                userName = controller.User;
                password = controller.Password;
                ManagementProtocol = controller.Protocol;
                Partner = controller.Partner;
            }
            else
            {
                System.Net.NetworkCredential Creds = Credential.GetNetworkCredential();
                userName = Creds.UserName;
                password = Creds.Password;
            }

            // A null or empty result means no problem was found; any other text is written as it
            // is.
            string result = _validator.ValidateControllerInfo(ManagementAddress, userName, password, ManagementProtocol);
            if (!String.IsNullOrEmpty(result))
            {
                WriteObject(result);
            }
            // Name itself is skipped by a case-sensitive comparison, while the lookup ignores
            // case. For example, Name "ctl1" with Partner "CTL1" reaches the lookup, which finds
            // "ctl1" and writes nothing.
            if (!String.IsNullOrEmpty(Partner) && Partner != Name && config.GetController(Partner) == null)
            {
                WriteObject(String.Format("Partner controller {0} is not configured", Partner));
            }
        }
    }
}
