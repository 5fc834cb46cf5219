using System;
using System.Collections.Generic;
using ValriVik.ClusterResource.Config;
using ValriVik.HostUtilities.ClusApi;
using NetApp.Ontapi.Filer.System801;
using NetApp.Ontapi.Filer.Useradmin;
using NetApp.Ontapi.Filer.Vfiler73;
using NetApp.Ontapi.Filer.Lun73;
using NetApp.Ontapi.Filer.Snapmirror73;
using NetApp.Ontapi.Filer.Volume801;

namespace ValriVik.ClusterResource
{
    public interface IEnvironment
    {
        /// <summary>
        /// Clock, sleep, host and disk rescan go through this interface so callers can substitute
        /// them.
        /// </summary>
        DateTime Now();
        string GetHostName();
        Cluster GetCluster();
        void ThreadSleep(int milliseconds);
        void RescanDisks();
    }

    /// <summary>
    /// Provides a wrapper around some of the cluster resource logging.
    /// </summary>
    public interface ILog
    {
        void Log(ResourceLogLevel level, string eventFormat, params object[] Args);
        void Debug(string eventFormat, params object[] Args);
        void Error(string eventFormat, params object[] Args);
        void Warning(string eventFormat, params object[] Args);
        void Info(string eventFormat, params object[] Args);
    }

    /// <summary>
    /// The interface for cluster resource
    /// </summary>
    public interface IResource
    {
        string Name { get; set; }
        IDictionary<string, ResourceProperty> Properties { get; }
        IResourceHostService HostService { get; set; }
        string PropertyValue(string key);
        void Open();
        void Close();
        /// <summary>
        /// Returns the state reached, which may be pending rather than online.
        /// </summary>
        ResourceState Online();
        void Offline();
        void Terminate();
        /// <summary>
        /// Follows the cluster resource model of a cheap LooksAlive check and a fuller IsAlive
        /// check.
        /// </summary>
        bool LooksAlive();
        bool IsAlive();
        bool ValidateProperties(IList<ResourceProperty> properties);
        void SetProperties(IList<ResourceProperty> properties);

        /// <summary>
        /// To be implemented by the resource, this is called from the constructor. Allows us to manage its initialization
        /// outside of the constructor.
        /// </summary>
        /// <returns>True if the resource was initialized successfully, false otherwise</returns>
        bool Initialize();
    }

    /// <summary>
    /// Provides resource access to a minimal interface to the cluster host itself.
    /// Currently this just allows the resource to set the startup checkpoint.
    /// </summary>
    public interface IResourceHostService : ILog
    {
        /// <summary>
        /// Tell the cluster service the status of the resource's startup.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="checkPoint"></param>
        /// <returns></returns>
        ResourceExitState SetResourceStatus(ResourceState state, int checkPoint = 0);
    }

    /// <summary>
    /// Describes the resource type (beyond its actual binary implementation)
    /// and can create new resources.
    /// </summary>
    public interface IResourceType
    {
        string Name { get; }
        IResource Create(string name, IResourceHostService host);
        IList<ResourceProperty> Properties {get;set;}
        ResourceUI GetUI();
        string GetUITitle();
        /// <summary>
        /// Receives raw buffers from the cluster service; bytesReturned must report how much of
        /// outBuffer was written.
        /// </summary>
        uint ResourceTypeControl(uint ControlCode,
            IntPtr inBuffer,
            uint inBufferSize,
            IntPtr outBuffer,
            uint outBufferSize,
            out uint bytesReturned);
    }

    public interface ILunApi
    {
        /// <summary>
        /// Returns the LUN ID assigned in the initiator group.
        /// </summary>
        long Map(string lunPath, string iGroup);
        IList<LunInfo> GetLuns();
        IList<LunInfo> GetLunsByVolume(string volume);
        IList<InitiatorGroupInfo> GetMappedIgroups(string path);
    }

    public interface ISnapMirrorApi
    {
        /// <summary>
        /// Initialize snapmirror relationship.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        void Initialize(string source, string destination);

        /// <summary>
        /// Set snapmirror sync schedule for the relationship.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        void SetSyncSchedule(string source, string destination);

        /// <summary>
        /// Set snapmirror semi-sync schedule for the relationship.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        void SetSemiSyncSchedule(string source, string destination);

        /// <summary>
        /// Set snapmirror schedule for the relationship.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="schedule"></param>
        void SetSchedule(string source, string destination, SnapMirrorSchedule schedule);

        /// <summary>
        /// Returns snapmirror relationship status for all relationships where the input is a destination or a source.
        /// </summary>
        /// <returns></returns>
        IList<SnapmirrorStatusInfo> GetStatus(string location = null);

        /// <summary>
        /// Returns snapmirror relationship status for the specified destination
        /// </summary>
        /// <param name="destination"></param>
        /// <returns></returns>
        SnapmirrorStatusInfo GetStatusForDestination(string destination);

        /// <summary>
        /// Returns snapmirror relationship for the two locations, ordering doesn't matter.
        /// </summary>
        /// <param name="location1"></param>
        /// <param name="location2"></param>
        /// <returns></returns>
        SnapmirrorStatusInfo GetStatusForRelationship(string location1, string location2);
    }

    public interface ISnapshotApi
    {
        /// <summary>
        /// Percentage of the volume held back for snapshots.
        /// </summary>
        void SetSnapShotReserve(string volumeName, long percentage);
    }

    public interface ISystemApi
    {
        SystemInfo GetSystemInfo();
        ProductVersion GetVersion();
    }

    public interface IUseradminApi
    {
        IList<UseradminUserInfo> GetUsers();
        UseradminUserInfo GetUser(string username);
        /// <summary>
        /// Returns the requested capabilities the user lacks; an empty list means all are held.
        /// </summary>
        IList<string> CheckUserCapabilities(string username, IList<string> requestedCapabilities);
        IList<string> GetUserCapabilities(string username);
    }

    public interface IVFilerApi
    {
        /// <summary>
        /// Returns null when the vFiler does not exist.
        /// </summary>
        VfilerInfo GetVFiler(string name);
        /// <summary>
        /// The volume may be given as a bare name or as "/vol/name".
        /// </summary>
        void AddStorage(string vfilerName, string volume);
    }

    public interface IVolumeApi
    {
        /// <summary>
        /// Returns null when the volume does not exist.
        /// </summary>
        VolumeInfo GetVolume(string volName);
        void CreateFlexVolume(string name, string aggrName, long size, string spaceReserve);
        void Restrict(string volName);
        /// <summary>
        /// Size in bytes.
        /// </summary>
        long GetVolumeSize(string volName);
        IList<VolumeInfo> GetVolumes();
    }
}
