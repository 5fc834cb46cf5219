// Replacement for the storage-controller client library, written from the callers: requests and results
// for volumes, aggregates, LUNs, igroups and snapshot reserve.

namespace NetApp.Ontapi.Filer.Volume
{
    /// <summary>
    /// Has no Name here, although the ONTAPI volume-info record carries the volume's name along
    /// with these fields.
    /// </summary>
    public class VolumeInfo
    {
        public string ContainingAggregate { get; set; }
        public string Type { get; set; }
        public string State { get; set; }
        public string RaidStatus { get; set; }
    }

    public class VolumeGetRootName : NaApi<VolumeGetRootNameResult>
    {
    }

    public class VolumeGetRootNameResult : OntapiResultBase
    {
        public string Volume { get; set; }
    }

    public class VolumeListInfo : NaApi<VolumeListInfoResult>
    {
        public string Volume { get; set; }
    }

    public class VolumeListInfoResult : OntapiResultBase
    {
        public VolumeInfo[] Volumes { get; set; }
    }
}

namespace NetApp.Ontapi.Filer.Volume801
{
    public class VolumeInfo
    {
        public string Name { get; set; }
        public string State { get; set; }
        public string SpaceReserve { get; set; }
        public long? SnapshotPercentReserved { get; set; }
    }

    public class VolumeListInfo : NaApi<VolumeListInfoResult>
    {
        public string Volume { get; set; }
    }

    public class VolumeListInfoResult : OntapiResultBase
    {
        public VolumeInfo[] Volumes { get; set; }
    }

    public class VolumeCreate : NaApi<VolumeCreateResult>
    {
        public string Volume { get; set; }
        public string ContainingAggrName { get; set; }
        /// <summary>Size in bytes, as decimal text.</summary>
        public string Size { get; set; }
        public string SpaceReserve { get; set; }
    }

    public class VolumeCreateResult : OntapiResultBase
    {
    }

    public class VolumeRestrict : NaApi<VolumeRestrictResult>
    {
        public string Name { get; set; }
    }

    public class VolumeRestrictResult : OntapiResultBase
    {
    }

    public class VolumeSize : NaApi<VolumeSizeResult>
    {
        public string Volume { get; set; }
    }

    public class VolumeSizeResult : OntapiResultBase
    {
        /// <summary>Size with a unit letter, e.g. "1048576k".</summary>
        public string VolumeSize { get; set; }
    }
}

namespace NetApp.Ontapi.Filer.Aggr73
{
    public class AggrInfo
    {
        public string Name { get; set; }
        public string MirrorStatus { get; set; }
    }

    public class AggrListInfo : NaApi<AggrListInfoResult>
    {
        public string Aggregate { get; set; }
    }

    public class AggrListInfoResult : OntapiResultBase
    {
        public AggrInfo[] Aggregates { get; set; }
    }
}

namespace NetApp.Ontapi.Filer.Lun
{
    public class InitiatorGroupInfo
    {
        public string InitiatorGroupName { get; set; }
        public string InitiatorGroupType { get; set; }
        public InitiatorInfo[] Initiators { get; set; }
    }

    public class InitiatorInfo
    {
        public string InitiatorName { get; set; }
    }
}

namespace NetApp.Ontapi.Filer.Lun73
{
    public class LunInfo
    {
        public string Path { get; set; }
        public bool? Mapped { get; set; }
    }

    public class InitiatorGroupInfo
    {
        public string InitiatorGroupName { get; set; }
    }

    /// <summary>
    /// Takes no input here, unlike the ONTAPI lun-list-info call, which can be narrowed to one path
    /// or volume; every LUN is always listed.
    /// </summary>
    public class LunListInfo : NaApi<LunListInfoResult>
    {
    }

    public class LunListInfoResult : OntapiResultBase
    {
        public LunInfo[] Luns { get; set; }
        public bool? AreVolsOnlining { get; set; }
    }

    public class LunMap : NaApi<LunMapResult>
    {
        public string Path { get; set; }
        public string InitiatorGroup { get; set; }
    }

    public class LunMapResult : OntapiResultBase
    {
        public long? LunIdAssigned { get; set; }
    }

    public class LunMapListInfo : NaApi<LunMapListInfoResult>
    {
        public string Path { get; set; }
    }

    public class LunMapListInfoResult : OntapiResultBase
    {
        public InitiatorGroupInfo[] InitiatorGroups { get; set; }
    }
}

namespace NetApp.Ontapi.Filer.Igroup
{
    /// <summary>
    /// Takes no input here, unlike the ONTAPI igroup-list-info call, which can be narrowed to one
    /// initiator group by name.
    /// </summary>
    public class IgroupListInfo : NaApi<IgroupListInfoResult>
    {
    }

    public class IgroupListInfoResult : OntapiResultBase
    {
        public Lun.InitiatorGroupInfo[] InitiatorGroups { get; set; }
    }
}

namespace NetApp.Ontapi.Filer.Snapshot73
{
    public class SnapshotSetReserve : NaApi<SnapshotSetReserveResult>
    {
        public string Volume { get; set; }
        public long? Percentage { get; set; }
    }

    public class SnapshotSetReserveResult : OntapiResultBase
    {
    }
}
