/*
 * Declares the model of one SnapMirror relationship between a local and a remote storage path. It
 * holds the controllers on each side, the local controller's partner, the schedule, the RPO in
 * minutes and a termination flag. Its methods report volume and mirror status and carry out break
 * and resync steps. The factory builds a model from plain strings.
 */
using System;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.SnapMirror
{
    #region Model
    public interface ISnapMirrorModel
    {
        ValriVik.ClusterResource.Config.StoragePath LocalPath { get; set; }
        ValriVik.ClusterResource.Config.StoragePath RemotePath { get; set; }
        IStorageController LocalController { get; set; }
        IStorageController RemoteController { get; set; }
        IStorageController LocalPartnerController { get; set; }
        SnapMirrorSchedule Schedule { get; set; }
        int RpoMinutes { get; set; }
        Boolean ShouldTerminate { get; set; }

        /// <summary>
        /// Reports the status as an enum value and returns any explanatory text through the out
        /// parameter. The enum has values for an unreachable host and for an unknown error, so
        /// callers can branch on the result.
        /// </summary>
        VolumeStatus GetVolumeStatus(out String ErrorMessage);
        VolumeStatus GetVolumeStatusWithPartner(out String ErrorMessage);
        void Break();
        void ResyncAsSource();
        void PrepareForBreak();
        MirrorStatus GetRemoteMirrorStatus();
        MirrorStatus RefreshRemoteMirrorStatus();
        void ResumeRemoteTransfers();
    }

    public interface ISnapMirrorModelFactory
    {
        /// <summary>
        /// The paths and schedule arrive as strings, while the model exposes StoragePath and
        /// SnapMirrorSchedule, so building the model is where text becomes typed values.
        /// </summary>
        ISnapMirrorModel BuildModel(
            String path1,
            String path2,
            String schedule,
            int rpo,
            String localNode);
    }
    #endregion

    #region Model support types
    public enum MirrorStatus
    {
        Unknown, HostNotAvailable, BrokenOff, Mirrored, Quiesced
    }

    public enum PartnerStatus
    {
        NotAvailable,
        Normal,
        TakeoverOrGivebackInProgress
    }

    /// <summary>
    /// TakeoverOrGivebackInProgess lets a volume check report a partner takeover, which matches the
    /// third PartnerStatus value.
    /// </summary>
    public enum VolumeStatus
    {
        HostNotAvailable,
        VolumeNotFound,
        VolumeNotOnline,
        VolumeOnlineSnapMirrored,
        VolumeOnlineReadOnly,
        VolumeOnlineWritable,
        TakeoverOrGivebackInProgess,
        UnknownError
    }
    #endregion
}
