/*
 * Checks a primary controller's MetroCluster setup against the cluster registry configuration and
 * returns readable error messages instead of throwing. The primary is validated through the
 * controller validator, and then the partner named in its entry is resolved and validated the same
 * way. An empty list means every check passed.
 */
using System;
using System.Collections.Generic;
using ValriVik.ClusterResource.Config;
using ValriVik.ClusterResource.SnapMirror;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource.MetroCluster {
	/// <summary>
	/// Validates configuration settings for a MetroCluster
	/// </summary>
	public class MetroClusterValidator {
		private StorageControllerFactory _controllerFactory;
		private ClusterRegistryConfigLoader _configLoader;
		private MetroClusterControllerValidator _validator;

		public MetroClusterValidator() {
			_controllerFactory = new StorageControllerFactory();
			_configLoader = new ClusterRegistryConfigLoader();
			_validator = new MetroClusterControllerValidator(_controllerFactory);
		}

		/// <summary>
		/// Validates the configuration of the partner controllers under a given primary controller name
		/// </summary>
		public IList<string> Validate(string PrimaryControllerName) {
			var errors = new List<string>();

			OcsrConfig config = _configLoader.LoadConfig();
			Controller primaryControllerConfig = config.GetController(PrimaryControllerName);
			if (primaryControllerConfig == null) {
				errors.Add(SnapMirrorValidator.ControllerNotDefined(PrimaryControllerName));
				// Nothing else can be checked without the primary's configuration, so this one
				// error is returned.
				return errors;
			}
			IStorageController primaryController = _controllerFactory.CreateController(primaryControllerConfig);
			// A null or empty message from the controller validator counts as a pass.
			string primaryMessage = _validator.ValidateController(primaryController);
			if (!String.IsNullOrEmpty(primaryMessage)) {
				errors.Add(primaryMessage);
			}

			// From here, any partner problem ends validation, so the returned list holds at most
			// the primary's message and this one.
			if (String.IsNullOrEmpty(primaryControllerConfig.Partner)) {
				errors.Add(PartnerNotSpecified());
				return errors;
			}
			// Both names are lowercased, so a partner "CtrlA" on controller "ctrla" is rejected as
			// self-partnering.
			if (primaryControllerConfig.Partner.ToLower() == primaryControllerConfig.Name.ToLower()) {
				errors.Add(SelfPartner(primaryControllerConfig));
				return errors;
			}

			Controller partnerConfig = config.GetController(primaryControllerConfig.Partner);
			if (partnerConfig == null) {
				errors.Add(SnapMirrorValidator.ControllerNotDefined(primaryControllerConfig.Partner));
				return errors;
			}

			// The partner is validated only after the name checks above succeed, so it is never
			// the primary itself.
			var partnerController = _controllerFactory.CreateController(partnerConfig);

			string partnerMessage = _validator.ValidateController(partnerController);
			if (!String.IsNullOrEmpty(partnerMessage)) {
				errors.Add(partnerMessage);
			}

			return errors;
		}

		private static string SelfPartner(Controller controllerConfig) {
			return String.Format("Controller {0} cannot have itself assigned as the partner",
				controllerConfig.Name);
		}

		private static string PartnerNotSpecified() {
			return String.Format("MetroCluster partner controller is not specified");
		}
	}
}
