/*
 * Presents a configured storage controller as a PowerShell output object, turning the stored user
 * name and clear-text password into a PSCredential.
 */
using System;
using System.Management.Automation;
using System.Security;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Cmdlets
{
    public class OcsrController
    {
        public OcsrController() { }

        internal OcsrController(Controller controllerConfig)
        {
            this.Name = controllerConfig.Name;
            this.Partner = controllerConfig.Partner;
            this.ManagementAddress = controllerConfig.ManagementAddress;
            this.ManagementProtocol = controllerConfig.Protocol;
            // A controller without a user name gets no credential, so Credential stays null.
            if (!String.IsNullOrEmpty(controllerConfig.User))
            {
                this.Credential = new PSCredential(controllerConfig.User, getSecureString(controllerConfig.Password));
            }
        }

        public string Name { get; set; }
        public string ManagementAddress { get; set; }
        public ManagementProtocol ManagementProtocol { get; set; }
        public string Partner { get; set; }
        public PSCredential Credential { get; set; }
      
        /// <summary>
        /// Copies the characters into a SecureString and makes it read-only; a null password yields
        /// an empty SecureString.
        /// </summary>
        static SecureString getSecureString(string passClear) {
            SecureString secureString = new SecureString();
            foreach (char c in passClear ?? "")
            {
                secureString.AppendChar(c);
            }
            secureString.MakeReadOnly();
            return secureString;
        }
    }

}
