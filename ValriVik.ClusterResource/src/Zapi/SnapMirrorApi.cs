/*
 * Sends SnapMirror requests to the storage controller given at construction: starting a
 * relationship, setting its transfer schedule, and reading relationship status. SetSchedule routes
 * to the sync, semi-sync or field-based schedule request by schedule type. The status lookups both
 * start from GetStatus and then filter its list locally by location.
 */
using System.Linq;
using NetApp.Ontapi;
using NetApp.Ontapi.Filer.Snapmirror73;
using System.Collections.Generic;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Zapi
{
    /// <summary>
    /// The ONTAPI API for snapmirror.
    /// <see cref="ISnapMirrorApi"/>
    /// </summary>
    public class SnapMirrorApi : ISnapMirrorApi
    {
        IStorageController _controller;

        public SnapMirrorApi(IStorageController controller)
        {
            _controller = controller;
        }
        public void Initialize(string source, string destination)
        {
            var initializeRequest = new SnapmirrorInitialize()
            {
                 DestinationLocation = destination,
                 SourceLocation = source,
            };

            _controller.Invoke<SnapmirrorInitializeResult>(initializeRequest);
        }

        public void SetSyncSchedule(string source, string destination)
        {
            // The sync and semi-sync setters build the same request and differ only in SyncMode;
            // both pass a VisibilityFrequency of 180.
            var syncRequest = new SnapmirrorSetSyncSchedule()
            {
                DestinationLocation = destination,
                SourceLocation = source,
                SyncMode = "full_sync",
                VisibilityFrequency = 180,
            };
            _controller.Invoke<SnapmirrorSetSyncScheduleResult>(syncRequest);
        }

        public void SetSemiSyncSchedule(string source, string destination)
        {
            var syncRequest = new SnapmirrorSetSyncSchedule()
            {
                DestinationLocation = destination,
                SourceLocation = source,
                SyncMode = "semi_sync",
                VisibilityFrequency = 180,
            };
            _controller.Invoke<SnapmirrorSetSyncScheduleResult>(syncRequest);
        }

        public void SetSchedule(string source, string destination, SnapMirrorSchedule schedule)
        {
            // Sync and semi-sync types return early, so the schedule's day, hour, minute and rate
            // fields are ignored for them.
            if (schedule.ScheduleType == SnapMirrorScheduleType.Sync)
            {
                SetSyncSchedule(source, destination);
                return;
            }

            if (schedule.ScheduleType == SnapMirrorScheduleType.SemiSync)
            {
                SetSemiSyncSchedule(source, destination);
                return;
            }

            var scheduleRequest = new SnapmirrorSetSchedule()
            {
                DestinationLocation = destination,
                SourceLocation = source,
            };
          
            // Only non-empty fields are copied, so a null or empty string leaves that field unset
            // on the request instead of sending an empty value.
            if (!string.IsNullOrEmpty(schedule.DaysOfMonth))
                scheduleRequest.DaysOfMonth = schedule.DaysOfMonth;

            if (!string.IsNullOrEmpty(schedule.DaysOfWeek))
                scheduleRequest.DaysOfWeek = schedule.DaysOfWeek;

            if (!string.IsNullOrEmpty(schedule.Hours))
                scheduleRequest.Hours = schedule.Hours;

            if (!string.IsNullOrEmpty(schedule.Minutes))
                scheduleRequest.Minutes = schedule.Minutes;

            // The rate is divided by KB (1024) before sending, so 10240 becomes 10. A null, zero
            // or negative rate leaves the request's rate unset.
            if ((schedule.MaxTransferRate != null) && (schedule.MaxTransferRate > 0))
                scheduleRequest.MaxTransferRate = schedule.MaxTransferRate / ZapiExtensions.KB;

            _controller.Invoke<SnapmirrorSetScheduleResult>(scheduleRequest);
       }

        public IList<SnapmirrorStatusInfo> GetStatus(string location = null)
        {
            var request = new SnapmirrorGetStatus();

            // A null or empty location sends the request with no Location, so the controller is
            // not asked to narrow the result to one location.
            if (!string.IsNullOrEmpty(location))
                request.Location = location;

            var result = _controller.Invoke<SnapmirrorGetStatusResult>(request);

            return result.SnapmirrorStatus;
        }

        public SnapmirrorStatusInfo GetStatusForDestination(string destination)
        {
            // Querying by the destination can also return relationships where it is the source.
            // The list is therefore filtered to the first entry whose DestinationLocation matches
            // exactly, giving null when none does.
            var statusResult = GetStatus(destination);

            if (statusResult == null)
                return null;

            return statusResult.Where(s => s.DestinationLocation == destination).FirstOrDefault();
        }

        public SnapmirrorStatusInfo GetStatusForRelationship(string location1, string location2)
        {
            // The query by location1 covers relationships where it is either source or
            // destination. Accepting location2 on either side then lets the two arguments come in
            // any order.
            var status = GetStatus(location1);
            if (status == null)
                return null;
            return status.Where(s => s.DestinationLocation == location2 || s.SourceLocation == location2).FirstOrDefault();
        }
    }
}
