// Replacement for the storage-controller client library, written from the callers: SnapMirror requests
// and results. Locations are "controller:volume".
using System;

namespace NetApp.Ontapi.Filer.Snapmirror73
{
    /// <summary>
    /// Carries only some of the fields of the ONTAPI snapmirror-status-info record. The transfer
    /// status (idle, transferring and so on) that the real record reports is not available here.
    /// </summary>
    public class SnapmirrorStatusInfo
    {
        public string SourceLocation { get; set; }
        public string DestinationLocation { get; set; }
        /// <summary>uninitialized, snapmirrored, quiesced or broken-off.</summary>
        public string State { get; set; }
        public TimeSpan? LagTimeTS { get; set; }
        /// <summary>Bytes sent so far by the running transfer.</summary>
        public long? TransferProgress { get; set; }
        public string CurrentTransferError { get; set; }
    }

    public class SnapmirrorGetStatus : NaApi<SnapmirrorGetStatusResult>
    {
        /// <summary>Source or destination location; null means all relationships.</summary>
        public string Location { get; set; }
    }

    public class SnapmirrorGetStatusResult : OntapiResultBase
    {
        public SnapmirrorStatusInfo[] SnapmirrorStatus { get; set; }
    }

    public class SnapmirrorInitialize : NaApi<SnapmirrorInitializeResult>
    {
        public string SourceLocation { get; set; }
        public string DestinationLocation { get; set; }
    }

    public class SnapmirrorInitializeResult : OntapiResultBase
    {
    }

    public class SnapmirrorUpdate : NaApi<SnapmirrorUpdateResult>
    {
        public string SourceLocation { get; set; }
        public string DestinationLocation { get; set; }
    }

    public class SnapmirrorUpdateResult : OntapiResultBase
    {
    }

    public class SnapmirrorResync : NaApi<SnapmirrorResyncResult>
    {
        public string SourceLocation { get; set; }
        public string DestinationLocation { get; set; }
    }

    public class SnapmirrorResyncResult : OntapiResultBase
    {
    }

    public class SnapmirrorRelease : NaApi<SnapmirrorReleaseResult>
    {
        public string SourceLocation { get; set; }
        public string DestinationLocation { get; set; }
    }

    public class SnapmirrorReleaseResult : OntapiResultBase
    {
    }

    public class SnapmirrorQuiesce : NaApi<SnapmirrorQuiesceResult>
    {
        public string DestinationLocation { get; set; }
    }

    public class SnapmirrorQuiesceResult : OntapiResultBase
    {
    }

    public class SnapmirrorResume : NaApi<SnapmirrorResumeResult>
    {
        public string DestinationLocation { get; set; }
    }

    public class SnapmirrorResumeResult : OntapiResultBase
    {
    }

    public class SnapmirrorBreak : NaApi<SnapmirrorBreakResult>
    {
        public string DestinationLocation { get; set; }
    }

    public class SnapmirrorBreakResult : OntapiResultBase
    {
    }

    public class SnapmirrorSetSchedule : NaApi<SnapmirrorSetScheduleResult>
    {
        public string SourceLocation { get; set; }
        public string DestinationLocation { get; set; }
        public string Minutes { get; set; }
        public string Hours { get; set; }
        public string DaysOfWeek { get; set; }
        public string DaysOfMonth { get; set; }
        /// <summary>KB per second.</summary>
        public long? MaxTransferRate { get; set; }
    }

    public class SnapmirrorSetScheduleResult : OntapiResultBase
    {
    }

    public class SnapmirrorSetSyncSchedule : NaApi<SnapmirrorSetSyncScheduleResult>
    {
        public string SourceLocation { get; set; }
        public string DestinationLocation { get; set; }
        /// <summary>full_sync or semi_sync.</summary>
        public string SyncMode { get; set; }
        public long? VisibilityFrequency { get; set; }
    }

    public class SnapmirrorSetSyncScheduleResult : OntapiResultBase
    {
    }

    public class SnapmirrorDeleteSchedule : NaApi<SnapmirrorDeleteScheduleResult>
    {
        public string DestinationLocation { get; set; }
    }

    public class SnapmirrorDeleteScheduleResult : OntapiResultBase
    {
    }

    public class SnapmirrorDeleteSyncSchedule : NaApi<SnapmirrorDeleteSyncScheduleResult>
    {
        public string DestinationLocation { get; set; }
    }

    public class SnapmirrorDeleteSyncScheduleResult : OntapiResultBase
    {
    }
}
