/*
 * Keeps a cluster resource online while the primary storage controller answers, and when it
 * doesn't, forces a takeover on the partner side and waits until the LUNs return. Every controller
 * call goes through an IMetroClusterModel that Initialize builds from the Primary Controller
 * property. SetProperties drops that model so the next Initialize rebuilds it. Online, Terminate,
 * LooksAlive and IsAlive use _model directly, so Initialize must have succeeded before any of them
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValriVik.ClusterResource.MetroCluster
{
	public class MetroClusterResource : Resource
	{
		private StorageController[] _controllers = new StorageController[2];
		private IMetroClusterModelFactory _modelFactory;							
		private IMetroClusterModel _model;						

		private object _controllerLock = new object();
		private object _initLock = new object();
		/// <summary>
		/// Cleared by each Online; IsAlive sets it once preferred owners have been applied for the
		/// current site.
		/// </summary>
		private bool _ownersSet;

		private enum ControllerRole
		{
			Primary,
			Secondary
		};

		public MetroClusterResource(string name, IResourceHostService host, IMetroClusterModelFactory modelFactory)
			: base(name, host)
		{
			_modelFactory = modelFactory;
		}

		public string PrimaryControllerName
		{
			get { return PropertyValue(MetroClusterResourceType.PrimaryControllerKey); }
			set { SetPropertyValue(MetroClusterResourceType.PrimaryControllerKey, value); }
		}

		public bool RestartFailedCsvs
		{
			// The false fallback here, and the true fallback for SetPreferredOwners, match the
			// defaults MetroClusterResourceType seeds for these keys.
			get { return BooleanPropertyValue(MetroClusterResourceType.RestartFailedCsvsKey, false); }
			set { SetPropertyValue(MetroClusterResourceType.RestartFailedCsvsKey, value); }
		}

		public bool SetPreferredOwners
		{
			get { return BooleanPropertyValue(MetroClusterResourceType.SetPreferredOwnersKey, true); }
			set { SetPropertyValue(MetroClusterResourceType.SetPreferredOwnersKey, value); }
		}

		public override void Open()
		{
			HostService.Log(ResourceLogLevel.Debug, "MetroClusterResource.Open()");
			Terminating = false;
		}

		public override void Close()
		{
			Terminating = false;
		}

        public override ResourceState Online()
        {
            HostService.Log(ResourceLogLevel.Debug, "MetroClusterResource.Online()");

			// Both Terminating flags are cleared, so one left set by an earlier Terminate does not
			// carry into this attempt.
			_model.Terminating = false;
			
			Terminating = false;

			_ownersSet = false;

			// If the primary controller is still up, no takeover is needed; a failed check goes on
			// to the failover path.
			try
			{
				if(_model.IsPrimaryControllerAlive())
				{
					return ResourceState.Online;
				}
			}
			catch(Exception ex)
			{
				HostService.Warning("Error checking status of primary controller {0}", GetLogMessage(ex));
			}

			// A throw here ends the attempt before any takeover is tried.
			try
			{
				//don't return the result, but check in case this throws an exception
				_model.IsDisaster();
			}
			catch(Exception ex)
			{
				HostService.Error("Resource Failed! Could not get secondary cluster state: {0}", GetLogMessage(ex));
				return ResourceState.Failed;
			}
	
			// With an RPO of 5 minutes, a ClusterUpTimestamp 7 minutes old gives 7 > 5 and Failed;
			// a lag of exactly 5 minutes still passes, because the test is strict.
			var lag = Environment.Instance.Now() - _model.ClusterUpTimestamp;

            if (lag.TotalMinutes > _model.MetroClusterRpoMinutes)
			{
                HostService.Warning("Unable to perform automatic failover because last replication lag ({0}) exceeds RPO requirement ({1} minutes).", lag, _model.MetroClusterRpoMinutes);			
				return ResourceState.Failed;
			}

			// The EMS warning is sent before the takeover is forced; its failure never blocks it.
			try
			{
				_model.SendCfodEmsWarning();
			}
			catch (Exception ex)
			{
				HostService.Warning("Error sending EMS warning :{0}", GetLogMessage(ex));
			}

			try
			{				
				_model.ForceTakeover();				
			}
			catch (Exception ex)
			{	
				//Not all non-disaster reasons are safe-switchover reasons so ignore the error
				//In the case of a disaster we rely on the disaster state in the wait loop
				HostService.Warning("Error forcing takeover :{0}", GetLogMessage(ex));
			}

			//takeover is complete when we get our LUNs back
			try
			{
				// A throw from either wait is fatal, unlike the EMS and force-takeover errors
				// above, which are only logged.
				_model.WaitForTakeover();
				_model.WaitForLuns();
			}

			catch (Exception ex)
			{
				HostService.Error("Resource Failed! Could not determine primary controller status: {0}",
					GetLogMessage(ex));
				return ResourceState.Failed;
			}

			// Runs only after the LUNs are back; it sits outside any try, so an exception here
			// propagates out of Online instead of returning Failed.
			if (RestartFailedCsvs)
				_model.RestartFailedCsvs();

            

			return ResourceState.Online;
		}

		public override void Offline()
		{
			HostService.Log(ResourceLogLevel.Debug, "MetroClusterResource.Offline()");
		}

		public override void Terminate()
		{
			Terminating = true;
			_model.Terminating = true;
		}

		/// <summary>
		/// Checks the primary only. An ApplicationException logs its message as a warning, any
		/// other exception logs full details as an error, and both give false.
		/// </summary>
		public override bool LooksAlive()
		{
			try
			{
				return _model.IsPrimaryControllerAlive();
			}
			catch (ApplicationException ex)
			{
				HostService.Warning(ex.Message);
			}
			catch (Exception ex)
			{
				HostService.Error("Unable to get controller {0} status: {1}",
					PrimaryControllerName,
					ex.ToString());
			}

			return false;
		}

		/// <summary>
		/// Alive while the primary answers; otherwise alive unless IsDisaster reports a disaster,
		/// so a primary that is down outside a disaster does not fail the resource. An exception
		/// from the disaster check gives false.
		/// </summary>
		public override bool IsAlive()
		{
			try
			{
				if (_model.IsPrimaryControllerAlive())
				{
					if (SetPreferredOwners && !_ownersSet)
					{
						// Storing the result means a false return leaves _ownersSet clear, and the
						// next IsAlive tries again.
						_ownersSet = SetPreferredOwnersForCurrentSite();
					}

					return true;
				}
			}
			catch (Exception ex)
			{
				HostService.Warning("Error checking status of primary controller {0}", ex);
			}

			try
			{
				return !_model.IsDisaster();
			}
			catch (Exception ex)
			{
				HostService.Warning("Error checking disaster status {0}", ex);
				return false;
			}
		}

        #region property validation
       
        public override bool ValidateProperties(IList<ResourceProperty> properties)
        {
            return true;
        }

		/// <summary>
		/// ValidateProperties accepts every list, so the copy always runs; Disconnect then makes
		/// the next Initialize rebuild the model from the new values.
		/// </summary>
		public override void SetProperties(IList<ResourceProperty> properties)
		{
            if (!ValidateProperties(properties))
                throw new InvalidOperationException("Cluster resource properties cannot be set because they are missing/invalid.");

			foreach (ResourceProperty property in properties)
                Properties[property.Name] = property.Clone();

			Disconnect();
		}
        #endregion 

		/// <summary>
		/// Clears the controller slots and _model, so Initialize rebuilds the model from the new
		/// properties.
		/// </summary>
		private void Disconnect()
		{
			for (int i = 0; i < _controllers.Length; i++)
			{
				_controllers[i] = null;
			}
			_model = null;
		}

		public override bool Initialize()
		{
			// Unlocked check for the common path; the repeat inside the lock stops two concurrent
			// callers from both building a model.
			if (_model != null)
			{
				return true;
			}

			lock (_initLock)
			{
				if (_model != null)
				{
					return true;
				}

				try
				{
					_model = _modelFactory.BuildModel(PrimaryControllerName,
						HostService);
				}
				catch (Exception ex)
				{
					// _model stays null after a failed build, so the next Initialize retries.
					HostService.Error(
						"Unable to initialize SnapMirrorResource {0}, error: {1}",
						Name, GetLogMessage(ex));
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// ApplicationException and its subclasses log just their message; other exceptions log
		/// ToString, which includes the type and stack trace.
		/// </summary>
		private static string GetLogMessage(Exception ex)
		{
			//only show message from application errors
			if (typeof(ApplicationException).IsAssignableFrom(ex.GetType()))
			{
				return ex.Message;
			}
			else
			{
				return ex.ToString();
			}
		}
	}
}
