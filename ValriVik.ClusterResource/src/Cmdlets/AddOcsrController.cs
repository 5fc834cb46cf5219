/*
 * Registers a new controller in the loaded configuration and writes an OcsrController describing
 * what was set, once per pipeline record. The configuration entry is created under Name first.
 * Each optional value that was supplied is then copied both onto that entry and onto the output
 * object, so the two carry the same settings. The credential is split: the output object keeps the
 * PSCredential, while the configuration entry receives the plain user name and password.
 */
using System.Management.Automation;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet("Add", "OcsrController")]
    [OutputType(typeof(OcsrController))]

    public class AddOcsrController : System.Management.Automation.Cmdlet
    {
        #region Unit test support

        /// <summary>
        /// Static and assignable within the assembly, so one replacement loader is used by every
        /// instance of this cmdlet.
        /// </summary>
        internal static IConfigLoader _configLoader = new ClusterRegistryConfigLoader();

        #endregion

        #region Parameters

        [Parameter(Position = 0, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true, Mandatory = true)]
        public string Name { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ManagementAddress { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Credential]
        public PSCredential Credential { set; get; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public ManagementProtocol ManagementProtocol { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Partner { get; set; }

        #endregion
        #region Cmdlet override support

        protected override void ProcessRecord()
        {
            OcsrConfig config = _configLoader.LoadConfig();
            Controller controller = config.CreateController(Name);
            // The output object is built separately from the configuration entry, so it holds only
            // the values this cmdlet sets.
            OcsrController ocsrController = new OcsrController { Name = Name };

            // A null or empty address leaves the new entry's address as CreateController set it,
            // instead of writing an empty string.
            if (!string.IsNullOrEmpty(ManagementAddress))
            {
                controller.ManagementAddress = ManagementAddress;
                ocsrController.ManagementAddress = ManagementAddress;
            }

            if (!string.IsNullOrEmpty(Partner))
            {
                controller.Partner = Partner;
                ocsrController.Partner = Partner;
            }

            // Copied unconditionally; when the parameter is omitted this is the enum's default
            // value.
            controller.Protocol = ManagementProtocol;
            ocsrController.ManagementProtocol = ManagementProtocol;

            if (Credential != null)
            {
                // GetNetworkCredential exposes the password as plain text, which is the form the
                // configuration entry stores.
                var credential = Credential.GetNetworkCredential();
                ocsrController.Credential = Credential;
                controller.User = credential.UserName;
                controller.Password = credential.Password;
            }
            WriteObject(ocsrController);
        }

        #endregion
    }

}
