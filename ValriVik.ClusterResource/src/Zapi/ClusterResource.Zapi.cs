/*
 * Declares one typed interface per filer area: aggregates, EMS events, initiator groups, licenses,
 * LUNs, SnapMirror, snapshots, system, user administration, vFilers and volumes. Most methods
 * return the Ontapi library's own info types directly, such as AggrInfo, VolumeInfo and
 * SnapmirrorStatusInfo. IStorageController exposes these interfaces as properties. EmsLogLevel
 * runs from 0 to 7 in syslog severity order.
 */
using System;
using System.Collections.Generic;

using ValriVik.ClusterResource.Config;

using NetApp.Ontapi;
using NetApp.Ontapi.Filer;
using NetApp.Ontapi.Filer.Volume801;
using NetApp.Ontapi.Filer.Aggr73;
using NetApp.Ontapi.Filer.Useradmin;
using NetApp.Ontapi.Filer.System801;
using NetApp.Ontapi.Filer.Snapmirror73;
using NetApp.Ontapi.Filer.Vfiler73;

namespace ValriVik.ClusterResource.Zapi
{
    #region API interfaces
    public interface IAggregateApi
    {
        IList<AggrInfo> GetAggregates();
    }

    public interface IEmsApi
    {
        /// <summary>
        /// The four fixed-level senders map to the EmsLogLevel values Error, Warning, Notice and
        /// Info. SendEmsMessage takes the level as a parameter instead.
        /// </summary>
        void SendEmsError(
            string category,
            string description,
            int EventId);

        void SendEmsWarning(
            string category,
            string description,
            int EventId);

        void SendEmsNotice(
            string category,
            string description,
            int EventId);

        void SendEmsInfo(
            string category,
            string description,
            int EventId);

        void SendEmsMessage(
            string category,
            string description,
            int EventId, 
            EmsLogLevel LogLevel);
    }

    public interface IIGroupApi
    {
        /// <summary>
        /// This returns InitiatorGroupInfo from the Filer.Lun namespace. ILunApi.GetMappedIgroups
        /// returns the Lun73 type of the same name, and the two are not interchangeable.
        /// </summary>
        IList<NetApp.Ontapi.Filer.Lun.InitiatorGroupInfo> GetIGroups();
    }

    public interface ILicenseApi
    {
        /// <summary>
        /// Retrieve the licenses on the controller.
        /// </summary>
        IList<String> GetActiveLicenses();
    }

    public interface ILunApi
    {
        long Map(String lunPath, String iGroup);
        IList<NetApp.Ontapi.Filer.Lun73.LunInfo> GetLuns();
        IList<NetApp.Ontapi.Filer.Lun73.LunInfo> GetLunsByVolume(String volume);
        IList<NetApp.Ontapi.Filer.Lun73.InitiatorGroupInfo> GetMappedIgroups(String path);
    }

    public interface ISnapMirrorApi
    {
        void Initialize(String source, String destination);

        /// <summary>
        /// Sync and semi-sync schedules need only the two endpoints, while the asynchronous case
        /// takes a SnapMirrorSchedule. This mirrors the Async, Sync and SemiSync values of
        /// SnapMirrorScheduleType.
        /// </summary>
        void SetSyncSchedule(String source, String destination);
        void SetSemiSyncSchedule(String source, String destination);
        void SetSchedule(String source, String destination, SnapMirrorSchedule schedule);

        SnapmirrorStatusInfo GetStatusForDestination(String destination);
        /// <summary>
        /// The default of null lets callers omit the location. The interface leaves to the
        /// implementation what a null location selects.
        /// </summary>
        IList<SnapmirrorStatusInfo> GetStatus(String location = null);
        SnapmirrorStatusInfo GetStatusForRelationship(String location1, String location2);
    }

    public interface ISnapshotApi
    {
        void SetSnapShotReserve(String volumeName, long percentage);
    }

    public interface ISystemApi
    {
        SystemInfo GetSystemInfo();
        ProductVersion GetVersion();
    }

    public interface IUseradminApi
    {
        IList<UseradminUserInfo> GetUsers();
        UseradminUserInfo GetUser(String username);
        IList<String> CheckUserCapabilities(String username, IList<String> requestedCapabilities);
        IList<String> GetUserCapabilities(String username);
    }

    public interface IVFilerApi
    {
        VfilerInfo GetVFiler(string name);
        void AddStorage(string vfilerName, string volume);
    }

    public interface IVolumeApi
    {
        void CreateFlexVolume(
            String name,
            String aggrName,
            long size,
            String spaceReserve);

        VolumeInfo GetVolume(String volName);
        void Restrict(String volName);
        long GetVolumeSize(String volName);
        IList<VolumeInfo> GetVolumes();
    }
    #endregion

    /// <summary>
    /// Lower numbers are more severe: Emergency is 0 and Debug is 7. Comparisons such as "level at
    /// most Warning" therefore select Warning and anything worse.
    /// </summary>
    public enum EmsLogLevel
    {
        Emergency = 0,
        Alert = 1,
        Critical = 2,
        Error = 3,
        Warning = 4,
        Notice = 5,
        Info = 6,
        Debug = 7
    }
}
