using System;
using System.Collections.Generic;
using System.Linq;
using NetApp.Ontapi;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource
{
    /// <summary>
    /// Checks that a storage controller answers with the given credentials, that its user holds the
    /// API capabilities a resource type calls, and that the controller has the licences it needs.
    /// </summary>
    public class ControllerValidator
    {
        /// <summary>
        /// The calls made through every controller, whatever the resource type.
        /// </summary>
        private static readonly string[] BasicCapabilities =
        {
            "system-get-version",
            "system-get-info",
            "useradmin-user-list",
            "license-list-info",
            "ems-autosupport-log"
        };

        protected readonly StorageControllerFactory Factory;

        public ControllerValidator(StorageControllerFactory factory)
        {
            Factory = factory;
        }

        public virtual string ValidateControllerInfo(string host, string user, string password, ManagementProtocol protocol)
        {
            return ValidateController(Factory.CreateController(host, user, password, protocol));
        }

        /// <summary>
        /// Without SSL required the controller is tried over HTTPS first, then over HTTP.
        /// </summary>
        public virtual string ValidateControllerInfo(string host, string user, string password, bool requireSsl)
        {
            return ValidateControllerInfo(host, user, password, requireSsl ? ManagementProtocol.HTTPS : ManagementProtocol.Auto);
        }

        /// <summary>
        /// Returns null when the controller passes, otherwise one message that says what is wrong.
        /// </summary>
        public string ValidateController(IStorageController controller)
        {
            try
            {
                controller.System.GetVersion();

                var requested = BasicCapabilities.Concat(AdvancedCapabilities).Select(cap => "api-" + cap).ToList();
                var missingCapabilities = controller.Useradmin.CheckUserCapabilities(controller.UserName, requested);
                if (missingCapabilities.Count > 0)
                {
                    return String.Format("User {0} on controller {1} lacks the capabilities {2}",
                        controller.UserName, controller.HostName, String.Join(", ", missingCapabilities));
                }

                var missingLicenses = ValidateLicenses(controller);
                if (missingLicenses.Count > 0)
                {
                    return String.Format("Controller {0} is missing the licenses {1}",
                        controller.HostName, String.Join(", ", missingLicenses));
                }

                return DoAdvancedValidation(controller);
            }
            catch (NaAuthException)
            {
                return String.Format("The user name or password for controller {0} is not valid", controller.HostName);
            }
            catch (NaException ex)
            {
                return String.Format("Controller {0} could not be validated: {1}", controller.HostName, ex.Message);
            }
        }

        protected virtual IList<string> AdvancedCapabilities
        {
            get { return new string[0]; }
        }

        /// <summary>
        /// Returns the licences that the controller lacks.
        /// </summary>
        protected virtual IList<string> ValidateLicenses(IStorageController controller)
        {
            return new string[0];
        }

        internal virtual string DoAdvancedValidation(IStorageController controller)
        {
            return null;
        }
    }
}
