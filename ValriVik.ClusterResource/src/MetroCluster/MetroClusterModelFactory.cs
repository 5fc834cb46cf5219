/*
 * Builds a MetroClusterModel for a named primary controller by loading the configuration, looking
 * up the HA partner named in the primary's entry, and creating a storage controller for each
 * through the injected factory. Each lookup failure raises ApplicationException before any
 * controller is created.
 */
using System;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.MetroCluster {
	/// <summary>
	/// Constructs an instance of the MetroCluster Model.
	/// </summary>
	public class MetroClusterModelFactory : IMetroClusterModelFactory {
		private IConfigLoader _configLoader;
		private StorageControllerFactory _controllerFactory;

		public MetroClusterModelFactory(IConfigLoader configLoader, StorageControllerFactory controllerFactory) {
			_configLoader = configLoader;
			_controllerFactory = controllerFactory;
		}

		/// <summary>
		/// Builds a IMetroClusterModel instance.
		/// </summary>
		public IMetroClusterModel BuildModel(string primaryControllerName, IResourceHostService hostService) {
			OcsrConfig config = _configLoader.LoadConfig();
			Controller primaryControllerConfig = config.GetController(primaryControllerName);
			// An undefined primary stops the build here, because its Partner field is the only
			// route to the secondary.
			if (primaryControllerConfig == null) {
				throw new ApplicationException("Controller \"" + primaryControllerName + "\" not defined.");
			}

			if (String.IsNullOrEmpty(primaryControllerConfig.Partner)) {
				throw new ApplicationException("Controller \"" + primaryControllerName + "\" has no HA partner defined.");
			}
			// A non-empty partner name can still point at a controller with no entry of its own,
			// so it is looked up and checked as well.
			Controller failoverPartnerConfig = config.GetController(primaryControllerConfig.Partner);
			if (failoverPartnerConfig == null) {
				throw new ApplicationException("Controller \"" + primaryControllerConfig.Partner + "\" not defined.");
			}

			// The model also gets the primary's stored cluster-up timestamp and the configured RPO
			// minutes, and it shares this config loader so it can write later timestamps back.
			return new MetroClusterModel {
				PrimaryController = this._controllerFactory.CreateController(primaryControllerConfig),
				PrimaryControllerName = primaryControllerConfig.Name,
				ClusterUpTimestamp = primaryControllerConfig.ClusterUpTimestamp,
				SecondaryController = this._controllerFactory.CreateController(failoverPartnerConfig),
				SecondaryControllerName = failoverPartnerConfig.Name,
				HostService = hostService,
				ConfigLoader = _configLoader,
				MetroClusterRpoMinutes = config.MetroClusterRpoMinutes,
			};
		}

	}
}
