/*
 * Runs a cluster resource over a SnapMirror relationship between two storage paths. Coming online
 * breaks the mirror so the local destination becomes writable, and health checks then resync the
 * remote side as the new mirror target. All storage work goes through an ISnapMirrorModel that
 * Initialize builds lazily from the path, schedule and RPO properties plus the lowercased local
 * host name. Offline and SetProperties drop the model so the next Initialize picks up changed
 * properties. Online and the health checks use _smModel without a null check, while Terminate
 * tolerates the null model those calls leave behind.
 */
using ValriVik.ClusterResource.Config;
using NetApp.Ontapi;
using System;
using System.Collections.Generic;

namespace ValriVik.ClusterResource.SnapMirror
{
    public class SnapMirrorResource : Resource
    {
        private ISnapMirrorModelFactory _modelFactory;
        private ISnapMirrorModel _smModel;
        /// <summary>
        /// Cleared by each Online and set once SetPreferredOwnersForCurrentSite succeeds in
        /// IsAlive, so owners are applied once per online cycle.
        /// </summary>
        private bool _ownersSet;
        private object _initLock = new object();

        public SnapMirrorResource(string name, IResourceHostService host, ISnapMirrorModelFactory modelFactory)
            : base(name, host)
        {
            _modelFactory = modelFactory;
        }

        public string StoragePath1
        {
            get { return PropertyValue(SnapMirrorResourceType.Path1Key); }
            set { SetPropertyValue(SnapMirrorResourceType.Path1Key, value); }
        }

        public string StoragePath2
        {
            get { return PropertyValue(SnapMirrorResourceType.Path2Key); }
            set { SetPropertyValue(SnapMirrorResourceType.Path2Key, value); }
        }

        public string Schedule
        {
            get { return PropertyValue(SnapMirrorResourceType.ScheduleKey); }
            set { SetPropertyValue(SnapMirrorResourceType.ScheduleKey, value); }
        }

        public int RpoMinutes
        {
            // Any value that doesn't parse as an integer, including the unset default, yields
            // Int32.MaxValue; "30" gives 30.
            get 
            {
                string minutes = PropertyValue(SnapMirrorResourceType.RpoKey);
                int rpo;
                if (Int32.TryParse(minutes, out rpo))
                    return rpo;
                else
                    return Int32.MaxValue;
            }
            set { SetPropertyValue(SnapMirrorResourceType.RpoKey, value.ToString()); }
        }

        public bool SetPreferredOwners
        {
            get { return BooleanPropertyValue(SnapMirrorResourceType.SetPreferredOwnersKey, true); }
            set { SetPropertyValue(SnapMirrorResourceType.SetPreferredOwnersKey, value); }
        }

        public override void Open()
        {
            HostService.Log(ResourceLogLevel.Debug, "SnapMirrorResource.Open()");
            Terminating = false;
        }

        public override void Close()
        {
            Terminating = true;
        }

        public override ResourceState Online()
        {
            HostService.Log(ResourceLogLevel.Debug, "SnapMirrorResource.Online()");
            Terminating = false;
            _ownersSet = false;

            string errorMessage = null;
            // Three outcomes: an already writable volume comes online with nothing to break, a
            // still SnapMirrored one leads to the break below, and any other status fails with the
            // model's error text.
            VolumeStatus status = _smModel.GetVolumeStatus(out errorMessage);

            if (status == VolumeStatus.VolumeOnlineWritable)
            {
                HostService.Info("SnapMirror destination is online, starting resource");
                return ResourceState.Online;
            }
            else if (status != VolumeStatus.VolumeOnlineSnapMirrored)
            {
                HostService.Error("SnapMirror resource cannot start: {0}", errorMessage);
                return ResourceState.Failed;
            }

            HostService.Warning("Initiating SnapMirror Break: {0}", errorMessage);
            try
            {
                _smModel.PrepareForBreak();
            }
            catch (RpoExceededException ex)
            {
                //if we lag more than the configured RPO, we must fault, since we cannot push host writes to
                //the legacy mirror dest. We cannot guarantee proper simple DR semantics.
                HostService.Warning(ex.Message);
                return ResourceState.Failed;
            }
            catch (Exception ex)
            {
                //If an error occurs updating the mirror, we can still turn over safely
                HostService.Warning("An error occurred updating SnapMirror target: {0}", ex.ToString());
            }

            // Terminate can set Terminating while PrepareForBreak runs; checking here stops the
            // break from starting after termination was requested.
            if (Terminating)
                return ResourceState.Failed;

            try
            {
                _smModel.Break();
            }
            catch(Exception ex)
            {
                HostService.Error("Unable to break SnapMirror destination: {0}", ex.ToString());
                return ResourceState.Failed;
            }

            return ResourceState.Online;
        }

        public override void Offline()
        {
            HostService.Log(ResourceLogLevel.Debug, "SnapMirrorResource.Offline()");

            //remove objects, filers here to allow changes on restart
            Disconnect();
        }

        public override void Terminate()
        {
            Terminating = true;

            if (_smModel != null)
                _smModel.ShouldTerminate = true;
        }

        /// <summary>
        /// Looks only at the local volume status and passes only VolumeOnlineWritable; any
        /// exception also gives false.
        /// </summary>
        public override bool LooksAlive()
        {
            try
            {
                string errorMessage = null;
                VolumeStatus status = _smModel.GetVolumeStatus(out errorMessage);
                if (status != VolumeStatus.VolumeOnlineWritable)
                {
                    HostService.Warning("LooksAlive Check Failed: {0}", errorMessage);
                    return false;
                }
                else
                {
                    HostService.Debug("LooksAlive Check Succeeded: {0}", errorMessage);
                }


            }
            catch (Exception ex)
            {
                HostService.Error("LooksAlive Check Failed with unexpected error: {0}", ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the status with partner: a takeover or giveback in progress and UnknownError both
        /// count as alive, so those states never fail the resource. Any other status short of
        /// writable fails it, and so does an exception.
        /// </summary>
        public override bool IsAlive()
        {
            string errorMessage = null;
            try
            {
                VolumeStatus status = _smModel.GetVolumeStatusWithPartner(out errorMessage);

                if (status == VolumeStatus.TakeoverOrGivebackInProgess)
                {
                    HostService.Info("Waiting for takeover operation");
                    return true;
                }
                else if (status == VolumeStatus.UnknownError)
                {
                    HostService.Info("Unable to determine controller status: " + errorMessage);
                    return true;
                }
                else if (status != VolumeStatus.VolumeOnlineWritable)
                {
                    HostService.Warning("IsAlive Check Failed: {0}", errorMessage);
                    return false;
                }
            }
            catch (Exception ex)
            {
                HostService.Error("IsAlive Check Failed with unexpected error: {0}", ex.ToString());
                return false;
            }

            HostService.Debug("IsAlive Check Succeeded: {0}", errorMessage);
            // Reached only once the volume is writable. ResyncMirror catches its own errors, so a
            // failed resync never changes IsAlive's result.
            ResyncMirror();

            if (SetPreferredOwners && !_ownersSet)
            {
                _ownersSet = SetPreferredOwnersForCurrentSite();
            }

            return true;
        }

        /// <summary>
        /// Brings the remote copy back into the mirror: BrokenOff or Unknown triggers
        /// ResyncAsSource, Quiesced resumes transfers, and any other status is left alone.
        /// Connection errors log a warning with details at debug level; other errors log at info.
        /// </summary>
        private void ResyncMirror()
        {
            try
            {
                MirrorStatus mirrorStatus = _smModel.GetRemoteMirrorStatus();
                if (mirrorStatus == MirrorStatus.BrokenOff || mirrorStatus == MirrorStatus.Unknown)
                {
                    HostService.Info("Resyncing mirror destination {0}", _smModel.RemotePath.FullPath);
                    _smModel.ResyncAsSource();
                }
                else if (mirrorStatus == MirrorStatus.Quiesced)
                {
                    HostService.Info("Resuming transfers to mirror destination {0}", _smModel.RemotePath.FullPath);
                    _smModel.ResumeRemoteTransfers();
                }
            }
            catch (NaConnectionException ex)
            {
                HostService.Warning("Mirror destination " + _smModel.RemotePath + " is not available");
                HostService.Debug(ex.ToString());
            }
            catch (Exception ex)
            {
                HostService.Info("Mirror resync failed with unexpected error: {0}", ex.ToString());
            }
        }

        public override bool ValidateProperties(IList<ResourceProperty> properties)
        {
            return true;
        }

        /// <summary>
        /// Properties are replaced by clones and the model is dropped, so the next Initialize
        /// builds one from the new paths, schedule and RPO.
        /// </summary>
        public override void SetProperties(IList<ResourceProperty> properties)
        {
            if (!ValidateProperties(properties))
                throw new InvalidOperationException("Cluster resource properties cannot be set because they are missing/invalid.");

            foreach (ResourceProperty property in properties)
                Properties[property.Name] = property.Clone();

            Disconnect();
        }

        internal void Disconnect()
        {
            _smModel = null;
        }

        public override bool Initialize()
        {
            // Double-checked: the unlocked test skips the lock once a model exists, and the test
            // inside keeps concurrent callers from building two.
            if (_smModel != null)
            {
                return true;
            }

            lock (_initLock)
            {
                if (_smModel != null)
                {
                    return true;
                }

                string thisServerName = Environment.Instance.GetHostName().ToLower();

                return InitModel(thisServerName);
            }
        }

        /// <summary>
        /// On any exception the model stays null and the error is logged, with the message only for
        /// ApplicationException and full details otherwise. The host is then told the resource is
        /// Offline before false is returned.
        /// </summary>
        private bool InitModel(string localNode)
        {
            try
            {
                _smModel = _modelFactory.BuildModel(StoragePath1, StoragePath2, Schedule, RpoMinutes, localNode);
                return true;
            }
            catch (ApplicationException ex)
            {
                HostService.Log(ResourceLogLevel.Error, "Unable to initalize SnapMirror Resource: {0}", ex.Message);
                HostService.SetResourceStatus(ResourceState.Offline, 0);
                return false;
            }
            catch (Exception ex)
            {
                HostService.Log(ResourceLogLevel.Error, "Unable to initalize SnapMirror Resource: {0}", ex.ToString());
                HostService.SetResourceStatus(ResourceState.Offline, 0);
                return false;
            }            
        }
    }
}
