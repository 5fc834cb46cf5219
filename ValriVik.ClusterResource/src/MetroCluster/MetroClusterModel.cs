using System;
using System.Linq;
using NetApp.Ontapi.Filer.Cf;
using NetApp.Ontapi.Filer.Lun73;
using NetApp.Ontapi.Filer.Volume;
using NetApp.Ontapi.Filer.Aggr73;
using ValriVik.ClusterResource.Config;
using ValriVik.ClusterResource.Csv;
using ValriVik.ClusterResource;

namespace ValriVik.ClusterResource.MetroCluster {
	/// <summary>
	/// Implements the Model behavior for the Cluster Resource
	///
	/// All the business logic and interaction with the storage controllers are done in this class.
	/// </summary>
	public class MetroClusterModel : IMetroClusterModel {

		public IStorageController PrimaryController { get; set; }
		public string PrimaryControllerName { get; set; }
		public IStorageController SecondaryController { get; set; }
		public string SecondaryControllerName { get; set; }
		public IResourceHostService HostService { get; set; }
		public IConfigLoader ConfigLoader { get; set; }
		public bool Terminating { get; set; }
		public DateTime ClusterUpTimestamp { get; set; }
		public int MetroClusterRpoMinutes { get; set; }

		/// <summary>
		/// Determine if the primary controller in the model is alive by checking that it answers a cluster status request.
		/// When the interconnect is up and failover is enabled, the current time is recorded.
		/// </summary>
		/// <returns></returns>
		public bool IsPrimaryControllerAlive() {
			CfStatusResult status;
			try {
				// Check if cluster interconnection is up
				status = this.PrimaryController.Invoke<CfStatusResult>(new CfStatus());
				// The primary counts as alive whenever the status call returns, whatever state it
				// reports; only a failed call means it is down.
				if (status.IsInterconnectUp == true) {
					// The timestamp is written only while both the interconnect is up and failover
					// is enabled, so it marks the last time the pair was known healthy.
					if (status.IsEnabled == true) {
						// Cluster is up and healthy; record timestamp
						this.RecordClusterUpTimestamp();
					}
				}
				// Controller is reachable
				return true;
			} catch (NetApp.Ontapi.NaException) {
				// Primary controller is down or not reachable
				return false;
			}
		}

		/// <summary>
		/// Record the current time in the configuration registry to support a future RPO verification
		/// in the case of a MetroCluster failover event.
		/// </summary>
		private void RecordClusterUpTimestamp() {
			// Any failure here is logged as a warning and swallowed, so a config problem never
			// makes a reachable controller look dead.
			try {
				OcsrConfig config = this.ConfigLoader.LoadConfig();
				Controller controller = config.GetController(this.PrimaryControllerName);
				// The setter writes the config back; the model keeps the same time for Online's RPO
				// check.
				controller.ClusterUpTimestamp = Environment.Instance.Now();
				this.ClusterUpTimestamp = controller.ClusterUpTimestamp;
			} catch (Exception ex) {
				HostService.Warning("Unable to record timestamp for RPO verification\r\n" + ex.ToString());
			}
		}

		/// <summary>
		/// Returns false if the partner controller's interconnect is up, or its cf state
		/// does not indicate a disaster.
		/// <para/>
		/// Otherwise returns true if the secondary root aggregate mirror is degraded.
		/// </summary>
		/// <returns></returns>
		public bool IsDisaster() {
			CfStatusResult status = null;
			try {
				// Check if partner controller is up.
				status = this.SecondaryController.Invoke<CfStatusResult>(new CfStatus());
			} catch (NetApp.Ontapi.NaException ex) {
				// An unreachable partner raises an error instead of returning true, so a disaster
				// is never declared without a status reply.
				throw new ApplicationException("Failed to get disaster status: " + ex.Message, ex);
			} 

			// An interconnect that is up always rules out a disaster, whatever the cf state says.
			if (status.IsInterconnectUp == true) {
				// The partner controller is up.
				return false;
			}

			// Check cf status for disaster indicators
			string state = status.State.ToUpperInvariant();
			// Only the ERROR and WAITING states can lead on to a disaster; every other state
			// returns false before the mirror check.
			if (state != "ERROR" && state != "WAITING") {
				// cf status is not in expected state for a disaster, job done here
				return false;
			}

			// check the status of the syncmirrors
			return this.IsSecondaryRootDegraded();
		}

		/// <summary>
		/// Determines if the root aggregate is degraded on the secondary
		/// </summary>
		internal virtual bool IsSecondaryRootDegraded() {
			AggrInfo aggrInfo = GetRootAggr(this.SecondaryController);
			// A missing root aggregate throws rather than returning false, so the caller cannot
			// read it as "no disaster".
			if (aggrInfo == null) {
				throw new ApplicationException("Unable to determine root aggregate");
			}
			return IsAggrMirrorDegraded(aggrInfo);
		}

		/// <summary>
		/// Gets the root aggregate for the controller.
		/// </summary>
		internal virtual AggrInfo GetRootAggr(IStorageController controller) {
			var rootVolumeResult = controller.Invoke<VolumeGetRootNameResult>(new VolumeGetRootName());
			string volume = rootVolumeResult.Volume;
			if (string.IsNullOrEmpty(volume)) {
				this.HostService.Log(ResourceLogLevel.Error, "Unable to determine root volume");
				throw new ApplicationException("Unable to determine root volume");
			}

			// Retrieve the volume info to determine the containing aggregate
			var volResult = controller.Invoke<VolumeListInfoResult>(new VolumeListInfo { Volume = volume });
			VolumeInfo[] volInfoList = volResult.Volumes;
			// Zero or several matches are both treated as failure; exactly one volume record is
			// required.
			if (volInfoList.Length != 1) {
				this.HostService.Log(ResourceLogLevel.Error, "Unable to retrieve info for root volume '{0}'", new object[] { volume });
				throw new ApplicationException(string.Format("Unable to retrieve info for root volume '{0}'", volume));
			}

			// the `ContainingAggregate' property is only populated for flexvols
			var aggregate = volInfoList[0].ContainingAggregate;
			if (String.IsNullOrEmpty(aggregate)) {
				// A traditional volume has no containing aggregate, so its own name is used as the
				// aggregate name in the lookup below.
				if (volInfoList[0].Type.ToUpper() == "TRAD") {
					// Root aggregate without a flexvol; volume is root aggregate
					aggregate = volume;
				} else {
					this.HostService.Log(ResourceLogLevel.Error, "Unable to determine parent aggregate for root volume '{0}'", new object[] { volume });
					throw new ApplicationException(string.Format("Unable to determine parent aggregate for root volume '{0}'", volume));
				}
			}

			// Retrieve aggregate information for the root volume
			var aggStatusResult = controller.Invoke<AggrListInfoResult>(new AggrListInfo { Aggregate = aggregate });
			AggrInfo[] aggList = aggStatusResult.Aggregates;
			// As with the volume, exactly one aggregate record must come back.
			if (aggList.Length != 1) {
				this.HostService.Log(ResourceLogLevel.Error, "Unable to retrieve root aggregate '{0}' from root volume '{1}'", new object[] { aggregate, volume });
				throw new ApplicationException(string.Format("Unable to retrieve root aggregate '{0}' from root volume '{1}'", aggregate, volume));
			}
			this.HostService.Log(ResourceLogLevel.Information, "Discovered root aggregate '{0}'({1}) and root volume '{2}'", new object[] { aggregate, aggList[0].MirrorStatus, volume });
			return aggList[0];
		}
		
		/// <summary>
		/// Returns true if syncmirror for aggregate is either 'mirror degraded', or
		/// 'mirror resynchronizing', otherwise returns false.
		/// </summary>
		/// <param name="aggrInfo"></param>
		internal virtual bool IsAggrMirrorDegraded(AggrInfo aggrInfo) {
			var mirrorStatus = aggrInfo.MirrorStatus;
			HostService.Log(ResourceLogLevel.Information, "Aggregate '{0}' mirror status is '{1}'", new object[] { aggrInfo.Name, mirrorStatus });
			// Resynchronizing counts as degraded too, so a mirror still catching up also lets the
			// disaster path go ahead.
			return mirrorStatus.Equals("mirror degraded", StringComparison.InvariantCultureIgnoreCase)
				|| mirrorStatus.Equals("mirror resynchronizing", StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Sends an EMS warning to the secondary controller, stating that
		/// a CFOD is in progress
		/// </summary>
		public void SendCfodEmsWarning() {
			this.SecondaryController.Ems.SendEmsWarning("MetroCluster Failover", "Initiating failover on disaster from windows cluster because partner is down and mirrors are degraded.", 100);
		}

		public void ForceTakeover() {
			// Disaster mode is set so the partner takes over even though the primary site cannot
			// be reached.
			SecondaryController.Invoke<CfForceTakeoverResult>(new CfForceTakeover { Disaster = true });
		}

		/// <summary>
		/// Wait until the takeover process is complete
		/// </summary>
		public void WaitForTakeover() {
			string failoverStatus;
			// Sleeping before the first poll gives the takeover request time to change the cf
			// state.
			do {
				Environment.Instance.ThreadSleep(1000);
				var cfResult = SecondaryController.Invoke<CfStatusResult>(new CfStatus());
				failoverStatus = cfResult.State.ToUpper();
			} while (!this.Terminating && (failoverStatus == "TAKEOVER SCHEDULED" || failoverStatus == "TAKEOVER STARTED" || failoverStatus == "WAITING" || failoverStatus == "GIVEBACK STARTED" ));
		}

		/// <summary>
		/// Wait until LUNs are online
		/// </summary>
		public void WaitForLuns() {
			bool onlining = true;
			int count = 0;
			try {
				// Polling goes on while volumes are still onlining or no LUNs are listed yet, so
				// an empty list never counts as done.
				while ((onlining || count == 0) && !this.Terminating) {
					var result = this.PrimaryController.Invoke<LunListInfoResult>(new LunListInfo());
					// A missing onlining flag is read as finished.
					onlining = result.AreVolsOnlining ?? false;
					count = result.Luns.Length;
					Environment.Instance.ThreadSleep(1000);
				}
				// An extra pause once the LUNs appear, before the caller carries on.
				Environment.Instance.ThreadSleep(2000);
			} catch (Exception ex) {
				this.HostService.Log(ResourceLogLevel.Error, "Error waiting for LUN online {0}", ex);
				// The error is logged and then rethrown so the caller still sees it.
				throw;
			}
		}

		/// <summary>
		/// Restarts any CSVs that are in a failed state after the MetroCluster event.
		/// </summary>
		public void RestartFailedCsvs() {
			var csvMonitor = new CsvMonitor(this.HostService);
			csvMonitor.RestartAllFailedCsvs();
		}
	}
}
