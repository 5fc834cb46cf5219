/*
 * Drives one SnapMirror relationship through ONTAP API calls, as seen from the local site:
 * LocalPath on LocalController is the destination volume, and RemotePath on RemoteController is
 * the other end. Callers judge the local volume with GetVolumeStatus or
 * GetVolumeStatusWithPartner, then call PrepareForBreak, which updates the mirror or enforces the
 * RPO and then quiesces, and then Break. ResyncAsSource later reverses the direction so the remote
 * volume mirrors the local one, and applies the configured schedule. RefreshRemoteMirrorStatus
 * caches the remote relationship's state in LastRemoteMirrorStatus, and ShouldTerminate is the
 * flag that ends the quiesce poll.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using ValriVik.ClusterResource.Config;
using NetApp.Ontapi;
using NetApp.Ontapi.ErrnoException;
using NetApp.Ontapi.Filer.Cf;
using NetApp.Ontapi.Filer.Net733;
using NetApp.Ontapi.Filer.Snapmirror73;
using NetApp.Ontapi.Filer.Volume;

namespace ValriVik.ClusterResource.SnapMirror
{
    public class SnapMirrorModel : ISnapMirrorModel
    {
        public StoragePath LocalPath { get; set; }
        public StoragePath RemotePath { get; set; }

        public IStorageController LocalController { get; set; }
        public IStorageController RemoteController { get; set; }
        public IStorageController LocalPartnerController { get; set; }

        public SnapMirrorSchedule Schedule { get; set; }

        /// <summary>
        /// Largest lag, in minutes, that CheckRpo accepts when the update before a break could not
        /// run; with 15, a lag of 20 minutes aborts the break.
        /// </summary>
        public int RpoMinutes { get; set; }

        /// <summary>
        /// Read on each pass of the polling loop in PrepareForBreak; setting it ends that loop even
        /// when the mirror is not yet quiesced, and PrepareForBreak then returns normally.
        /// </summary>
        public bool ShouldTerminate { get; set; }

        /// <summary>
        /// Written by RefreshRemoteMirrorStatus; once it holds Mirrored, GetRemoteMirrorStatus
        /// stops querying the remote controller.
        /// </summary>
        public MirrorStatus LastRemoteMirrorStatus { get; set; }

        /// <summary>
        /// Lists LocalPath.Volume on the local controller and classifies the first volume returned.
        /// The checks run in order, so a RaidStatus holding both "snapmirrored" and "read-only"
        /// yields VolumeOnlineSnapMirrored.
        /// </summary>
        public virtual VolumeStatus GetVolumeStatus(out string StatusMessage)
        {
            try
            {
                var request = new VolumeListInfo {Volume = LocalPath.Volume};
                var result = LocalController.Invoke<VolumeListInfoResult>(request);

                if (result.Volumes.Length == 0)
                {
                    StatusMessage = string.Format("Volume {0} not found or available", LocalPath.VolumePath);
                    return VolumeStatus.VolumeNotFound;
                }

                var volume = result.Volumes[0];

                if (volume.State != "online")
                {
                    StatusMessage = string.Format("Volume {0} is not online", LocalPath.VolumePath);
                    return VolumeStatus.VolumeNotOnline;
                }

                // Contains is a substring test on the RAID status text, so other flags in the same
                // string do not prevent a match.
                if (volume.RaidStatus.Contains("snapmirrored"))
                {
                    StatusMessage = string.Format("Volume {0} is an active snapmirror target", LocalPath.VolumePath);
                    return VolumeStatus.VolumeOnlineSnapMirrored;
                }

                if (volume.RaidStatus.Contains("read-only"))
                {
                    StatusMessage = string.Format("Volume {0} is read-only", LocalPath.VolumePath);
                    return VolumeStatus.VolumeOnlineReadOnly;
                }

                StatusMessage = string.Format("Volume {0} is online and writable", LocalPath.VolumePath);
                return VolumeStatus.VolumeOnlineWritable;
            }
            catch (NaConnectionException e)
            {
                StatusMessage = e.Message;
                return VolumeStatus.HostNotAvailable;
            }
            catch (NaAuthException e)
            {
                StatusMessage = e.Message;
                return VolumeStatus.HostNotAvailable;
            }
            catch (NaErrnoException e)
            {
                // This errno gets the same result and message as an empty volume list; any other
                // errno becomes UnknownError.
                if (e.errno == 13040)
                {
                    StatusMessage = string.Format("Volume {0} not found or available", LocalPath.VolumePath);
                    return VolumeStatus.VolumeNotFound;
                }
                StatusMessage = string.Format("An unexpected error occured checking volume state: {0}", e.Message);
                return VolumeStatus.UnknownError;
            }
            catch (Exception e)
            {
                StatusMessage = string.Format("An unexpected error occured checking volume state: {0}", e.Message);
                return VolumeStatus.UnknownError;
            }
        }

        /// <summary>
        /// The partner is consulted only when the volume is writable. A takeover or giveback in
        /// progress overrides the writable result. When the partner is Normal, the volume is
        /// queried again, and that second result and message are returned. When the partner is
        /// NotAvailable, the first writable result stands.
        /// </summary>
        public VolumeStatus GetVolumeStatusWithPartner(out string statusMessage)
        {
            var volumeStatus = GetVolumeStatus(out statusMessage);

            if (volumeStatus != VolumeStatus.VolumeOnlineWritable) return volumeStatus;

            var partnerStatus = GetPartnerStatus();

            if (partnerStatus == PartnerStatus.TakeoverOrGivebackInProgress)
            {
                statusMessage = "Partner takeover or giveback is in progress";
                return VolumeStatus.TakeoverOrGivebackInProgess;
            }

            // Clear message and re-check status if needed
            if (partnerStatus == PartnerStatus.Normal)
            {
                statusMessage = null;
                return GetVolumeStatus(out statusMessage);
            }

            // Volume is writable
            return volumeStatus;
        }
 
        public void PrepareForBreak()
        {
            // Perform an update, but if that fails, good assume we can still try the quiesce
            var updated = UpdateLocalMirror();
            // The update did not happen when the ping failed or ESNAPMIRRORERROR was raised;
            // CheckRpo then throws RpoExceededException if the lag is too large, which aborts
            // before the quiesce.
            if (!updated)
            {
                CheckRpo();
            }

            try
            {
                // EMS notice failures are swallowed so that a failed notification never stops the
                // break.
                LocalController.Ems.SendEmsNotice("SnapMirror Break", "Preparing to break SnapMirror relationship to " + LocalPath.FullPath, 200);
            }
            catch { }

            var quiesce = new SnapmirrorQuiesce {DestinationLocation = LocalPath.FullPath};
            LocalController.Invoke<SnapmirrorQuiesceResult>(quiesce);
            var quiesced = false;

            var request = new SnapmirrorGetStatus {Location = LocalPath.FullPath};

            // Polls once a second. Any state other than "snapmirrored" counts as quiesced. The
            // destination is matched case-insensitively, and a missing entry throws
            // ApplicationException. Errors from Invoke propagate.
            while (!quiesced && !ShouldTerminate)
            {
                var response = LocalController.Invoke<SnapmirrorGetStatusResult>(request);
                var status = response.SnapmirrorStatus.FirstOrDefault(item => item.DestinationLocation.ToLower() == LocalPath.FullPath.ToLower());
                if (status == null)
                {
                    throw new ApplicationException("Snapmirror status is not available");
                }
                quiesced = status.State != "snapmirrored";
                Environment.Instance.ThreadSleep(1000);
            }
        }

        /// <summary>
        /// Throws when the relationship or its lag is missing. Example: with RpoMinutes 30, a lag
        /// of 45 minutes throws with that lag, and a lag of 10 minutes returns quietly.
        /// </summary>
        private void CheckRpo()
        {
            var request = new SnapmirrorGetStatus { Location = LocalPath.FullPath };
            var response = LocalController.Invoke<SnapmirrorGetStatusResult>(request);
            var status = response.SnapmirrorStatus.FirstOrDefault(item => item.DestinationLocation.ToLower() == LocalPath.FullPath.ToLower());
            if (status == null || !status.LagTimeTS.HasValue)
            {
                throw new RpoExceededException(RpoMinutes);
            }
            if (status.LagTimeTS.Value.TotalMinutes > RpoMinutes)
            {
                throw new RpoExceededException(RpoMinutes, status.LagTimeTS.Value);
            }
        }

        /// <summary>
        /// Pulls RemotePath into LocalPath. It returns true only when the ping succeeds and the
        /// update call raises no ESNAPMIRRORERROR; other exceptions propagate to PrepareForBreak.
        /// </summary>
        private bool UpdateLocalMirror()
        {
            if (!IsLocalMirrorUpdateable())
            {
                return false;
            }
            var update = new SnapmirrorUpdate {DestinationLocation = LocalPath.FullPath, SourceLocation = RemotePath.FullPath};
            try
            {
                LocalController.Invoke<SnapmirrorUpdateResult>(update);
                return true;
            }
            catch (ESNAPMIRRORERROR)
            {
                return false;
            }
        }

        /// <summary>
        /// The local controller pings RemotePath.Controller with up to 5 retries. Any
        /// NaErrnoException counts as unreachable, and other exceptions propagate.
        /// </summary>
        private bool IsLocalMirrorUpdateable()
        {
            // Check if remote controller is available with ping
            var request = new NetPing { HostNameOrIpAddress = RemotePath.Controller, RetryCount = 5 };
            try
            {
                LocalController.Invoke<NetPingResult>(request);
                return true;
            }
            catch (NaErrnoException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reverses the relationship: the resync runs on the remote controller, with the remote
        /// volume as destination and the local volume as source. The steps are then to release the
        /// old relationship, delete the local schedule, and install the new schedule on the remote
        /// controller. A resync failure throws and skips every later step. With no Schedule, the
        /// method returns after the old schedule is removed, leaving no schedule.
        /// </summary>
        public void ResyncAsSource()
        {
            try
            {
                RemoteController.Ems.SendEmsNotice("SnapMirror Resync", string.Format("Resyncing {0} to {1}", RemotePath.FullPath, LocalPath.FullPath), 202);
            }
            catch { }

            // First perform resync to return to the state when we broked the mirror
            var resync = new SnapmirrorResync {DestinationLocation = RemotePath.FullPath, SourceLocation = LocalPath.FullPath};
            RemoteController.Invoke<SnapmirrorResyncResult>(resync);
            // Release a potential old mirror
            ReleaseOldSource();

            // Remove the old schedule
            RemoveOldSchedule();

            // Set the schedule
            if (Schedule == null) return;
            if (Schedule.ScheduleType == SnapMirrorScheduleType.Async)
            {
                var setSchedule = GetAsyncScheduleApi();
                RemoteController.Invoke<SnapmirrorSetScheduleResult>(setSchedule);
            }
            else if (Schedule.ScheduleType == SnapMirrorScheduleType.SemiSync)
            {
                RemoteController.SnapMirror.SetSemiSyncSchedule(LocalPath.FullPath, RemotePath.FullPath);
            }
            else if (Schedule.ScheduleType == SnapMirrorScheduleType.Sync)
            {
                RemoteController.SnapMirror.SetSyncSchedule(LocalPath.FullPath, RemotePath.FullPath);
            }
        }

        /// <summary>
        /// Copies only the non-empty schedule fields, so unset ones stay at the API defaults. A
        /// positive MaxTransferRate is divided by 1024; for example, 2097152 becomes 2048.
        /// </summary>
        private SnapmirrorSetSchedule GetAsyncScheduleApi()
        {
            var api = new SnapmirrorSetSchedule
            {
                DestinationLocation = RemotePath.FullPath,
                SourceLocation = LocalPath.FullPath
            };

            if (!string.IsNullOrEmpty(Schedule.Minutes)) api.Minutes = Schedule.Minutes;
            if (!string.IsNullOrEmpty(Schedule.Hours)) api.Hours = Schedule.Hours;
            if (!string.IsNullOrEmpty(Schedule.DaysOfWeek)) api.DaysOfWeek = Schedule.DaysOfWeek;
            if (!string.IsNullOrEmpty(Schedule.DaysOfMonth)) api.DaysOfMonth = Schedule.DaysOfMonth;
            if (Schedule.MaxTransferRate != null && Schedule.MaxTransferRate > 0)
            {
                // ONTAP API takes values in KBytes
                api.MaxTransferRate = Schedule.MaxTransferRate / 1024; // ONTAP requires KByte/s
            }

            return api;
        }

        /// <summary>
        /// Issued on the remote controller, the source of the relationship in which LocalPath was
        /// the destination; the release may fail, and any error is ignored.
        /// </summary>
        private void ReleaseOldSource()
        {
            try
            {
                var release = new SnapmirrorRelease {DestinationLocation = LocalPath.FullPath, SourceLocation = RemotePath.FullPath};
                RemoteController.Invoke<SnapmirrorReleaseResult>(release);
            }
            catch (Exception)
            {
                // Do nothing, this might fail and that's OK
            }
        }

        /// <summary>
        /// Breaks on the local controller, then deletes the local schedule with the call that
        /// matches its type: Sync and SemiSync use the sync delete, and every other type uses the
        /// regular one. A failed break propagates, while a failed delete is ignored.
        /// </summary>
        public void Break()
        {
            try
            {
                LocalController.Ems.SendEmsNotice("SnapMirror Break", "Breaking SnapMirror relationship to " + LocalPath.FullPath, 201);
            }
            catch { }

            var request = new SnapmirrorBreak {DestinationLocation = LocalPath.FullPath};
            LocalController.Invoke<SnapmirrorBreakResult>(request);

            if (Schedule == null) return;

            try
            {
                if (Schedule.ScheduleType == SnapMirrorScheduleType.SemiSync ||
                    Schedule.ScheduleType == SnapMirrorScheduleType.Sync)
                {
                    var deleteSchedule = new SnapmirrorDeleteSyncSchedule { DestinationLocation = LocalPath.FullPath };
                    LocalController.Invoke<SnapmirrorDeleteSyncScheduleResult>(deleteSchedule);
                }
                else
                {
                    var deleteSchedule = new SnapmirrorDeleteSchedule { DestinationLocation = LocalPath.FullPath };
                    LocalController.Invoke<SnapmirrorDeleteScheduleResult>(deleteSchedule);
                }
                
            }
            catch (Exception)
            {
                // Doesn't matter if this fails
            }
        }

        /// <summary>
        /// Any cached value other than Mirrored, including HostNotAvailable, triggers a fresh
        /// query.
        /// </summary>
        public MirrorStatus GetRemoteMirrorStatus()
        {
            // We only want to know when our mirror is synced for the first time
            if (LastRemoteMirrorStatus == MirrorStatus.Mirrored)
            {
                return LastRemoteMirrorStatus;
            }
            else
            {
                return RefreshRemoteMirrorStatus();
            }
        }

        /// <summary>
        /// Looks up the entry whose destination equals RemotePath.FullPath, case-sensitively.
        /// Socket and connection failures cache HostNotAvailable, and other exceptions propagate
        /// without changing the cache.
        /// </summary>
        public MirrorStatus RefreshRemoteMirrorStatus()
        {
            var request = new SnapmirrorGetStatus {Location = RemotePath.FullPath};
            SnapmirrorStatusInfo status = null;

            try
            {
                var snapMirrorStatus = RemoteController.Invoke<SnapmirrorGetStatusResult>(request).SnapmirrorStatus;
                status = snapMirrorStatus.FirstOrDefault(item => item.DestinationLocation == RemotePath.FullPath);
            }
            catch (SocketException)
            {
                LastRemoteMirrorStatus = MirrorStatus.HostNotAvailable;
                return LastRemoteMirrorStatus;
            }
            catch (NaConnectionException)
            {
                LastRemoteMirrorStatus = MirrorStatus.HostNotAvailable;
                return LastRemoteMirrorStatus;
            }

            // A missing entry becomes an empty state string, which falls through to Unknown.
            var state = (status == null) ? "" : status.State;

            switch (state)
            {
                case "snapmirrored":
                    LastRemoteMirrorStatus = MirrorStatus.Mirrored;
                    break;
                case "broken-off":
                    LastRemoteMirrorStatus = MirrorStatus.BrokenOff;
                    break;
                case "quiesced":
                    LastRemoteMirrorStatus = MirrorStatus.Quiesced;
                    break;
                default:
                    LastRemoteMirrorStatus = MirrorStatus.Unknown;
                    break;
            }

            return LastRemoteMirrorStatus;
        }

        /// <summary>
        /// Resumes the relationship whose destination is RemotePath on the remote controller;
        /// errors propagate.
        /// </summary>
        public void ResumeRemoteTransfers()
        {
            var request = new SnapmirrorResume { DestinationLocation = RemotePath.FullPath };
            RemoteController.Invoke<SnapmirrorResumeResult>(request);
        }

        /// <summary>
        /// Maps the local partner's cf state, ignoring case. Any exception gives NotAvailable,
        /// including the one raised when the factory left LocalPartnerController null.
        /// </summary>
        public virtual PartnerStatus GetPartnerStatus()
        {
            PartnerStatus partnerStatus;

            try
            {
                var request = new CfStatus();
                var result = LocalPartnerController.Invoke<CfStatusResult>(request);

                switch (result.State.ToUpper())
                {
                    case "CONNECTED":
                        partnerStatus = PartnerStatus.Normal;
                        break;
                    case "TAKEOVER SCHEDULED":
                    case "TAKEOVER STARTED":
                    case "TAKEOVER":
                        partnerStatus = PartnerStatus.TakeoverOrGivebackInProgress;
                        break;
                    default:
                        partnerStatus = PartnerStatus.NotAvailable;
                        break;
                }
            }
            catch (Exception)
            {
                partnerStatus = PartnerStatus.NotAvailable;
            }

            return partnerStatus;
        }

        /// <summary>
        /// Tries the async schedule delete first, and falls back to the sync delete only if that
        /// throws; errors from both are ignored.
        /// </summary>
        internal virtual void RemoveOldSchedule()
        {
            try
            {
                LocalController.Invoke<SnapmirrorDeleteScheduleResult>(new SnapmirrorDeleteSchedule{DestinationLocation = LocalPath.FullPath});
            }
            catch (Exception)
            {
                try
                {
                    LocalController.Invoke<SnapmirrorDeleteSyncScheduleResult>(new SnapmirrorDeleteSyncSchedule{DestinationLocation = LocalPath.FullPath});
                }
                catch (Exception)
                {
                    // Do Nothing
                }
            }
        }
    }
}
