using System.Collections.Generic;

namespace ValriVik.ClusterResource.MetroCluster {
	/// <summary>
	/// Checks that a controller has the API calls that a MetroCluster failover makes.
	/// </summary>
	public class MetroClusterControllerValidator : ControllerValidator {
		public MetroClusterControllerValidator(StorageControllerFactory factory)
			: base(factory) {
		}

		protected override IList<string> AdvancedCapabilities {
			get {
				return new[] {
					"cf-status",
					"cf-force-takeover",
					"volume-get-root-name",
					"volume-list-info",
					"aggr-list-info",
					"lun-list-info"
				};
			}
		}
	}
}
