// Replacement for the storage-controller client library, written from the callers: requests and results
// for HA (cf) status and takeover, EMS log, options, ping, users, system, vFilers and licences.

namespace NetApp.Ontapi.Filer.Options
{
    public class OptionsGet : NaApi<OptionsGetResult>
    {
        public string Name { get; set; }
    }

    public class OptionsGetResult : OntapiResultBase
    {
        public string Value { get; set; }
    }
}

namespace NetApp.Ontapi.Filer.Cf
{
    public class CfStatus : NaApi<CfStatusResult>
    {
    }

    public class CfStatusResult : OntapiResultBase
    {
        /// <summary>CONNECTED, TAKEOVER SCHEDULED, TAKEOVER STARTED, TAKEOVER, WAITING, GIVEBACK STARTED or ERROR.</summary>
        public string State { get; set; }
        public bool? IsInterconnectUp { get; set; }
        public bool? IsEnabled { get; set; }
    }

    public class CfForceTakeover : NaApi<CfForceTakeoverResult>
    {
        public bool? Disaster { get; set; }
    }

    public class CfForceTakeoverResult : OntapiResultBase
    {
    }
}

namespace NetApp.Ontapi.Filer.Ems
{
    public class EmsAutosupportLog : NaApi<EmsAutosupportLogResult>
    {
        public string AppVersion { get; set; }
        public bool? AutoSupport { get; set; }
        public string Category { get; set; }
        public string ComputerName { get; set; }
        public string EventDescription { get; set; }
        public long? EventId { get; set; }
        public string EventSource { get; set; }
        /// <summary>0 (emergency) to 7 (debug).</summary>
        public long? LogLevel { get; set; }
    }

    public class EmsAutosupportLogResult : OntapiResultBase
    {
    }
}

namespace NetApp.Ontapi.Filer.Net733
{
    public class NetPing : NaApi<NetPingResult>
    {
        public string HostNameOrIpAddress { get; set; }
        public long? RetryCount { get; set; }
    }

    public class NetPingResult : OntapiResultBase
    {
    }
}

namespace NetApp.Ontapi.Filer.Useradmin
{
    public class UseradminUserList : NaApi<UseradminUserListResult>
    {
        /// <summary>Null means all users.</summary>
        public string UserName { get; set; }
        public bool? Verbose { get; set; }
    }

    public class UseradminUserListResult : OntapiResultBase
    {
        public UseradminUserInfo[] UseradminUsers { get; set; }
    }

    public class UseradminUserInfo
    {
        public UseradminCapabilityInfo[] AllowedCapabilities { get; set; }
    }

    public class UseradminCapabilityInfo
    {
        /// <summary>A capability name; a trailing "*" covers every name with that prefix.</summary>
        public string Name { get; set; }
    }
}

namespace NetApp.Ontapi.Filer.System801
{
    public class SystemGetInfo : NaApi<SystemGetInfoResult>
    {
    }

    public class SystemGetInfoResult : OntapiResultBase
    {
        public SystemInfo SystemInfo { get; set; }
    }

    /// <summary>
    /// Holds only the partner's name here. The ONTAPI system-info record also gives this
    /// controller's own name, ID and model.
    /// </summary>
    public class SystemInfo
    {
        public string PartnerSystemName { get; set; }
    }

    public class SystemGetVersion : NaApi<SystemGetVersionResult>
    {
    }

    public class SystemGetVersionResult : OntapiResultBase
    {
        public string Version { get; set; }
    }
}

namespace NetApp.Ontapi.Filer.Vfiler73
{
    public class VfilerListInfo : NaApi<VfilerListInfoResult>
    {
        public string Vfiler { get; set; }
    }

    public class VfilerListInfoResult : OntapiResultBase
    {
        public VfilerInfo[] Vfilers { get; set; }
    }

    /// <summary>
    /// Carries no fields here, while the ONTAPI vfiler-info record gives each vFiler's name among
    /// other details; callers can only count the entries.
    /// </summary>
    public class VfilerInfo
    {
    }

    public class VfilerAddStorage : NaApi<VfilerAddStorageResult>
    {
        /// <summary>"/vol/name".</summary>
        public string StoragePath { get; set; }
        public string Vfiler { get; set; }
    }

    public class VfilerAddStorageResult : OntapiResultBase
    {
    }
}

namespace NetApp.Ontapi.Filer.License
{
    public class LicenseListInfo : NaApi<LicenseListInfoResult>
    {
    }

    public class LicenseListInfoResult : OntapiResultBase
    {
        public LicenseInfo[] Licenses { get; set; }
    }

    public class LicenseInfo
    {
        public string Service { get; set; }
        public bool? IsLicensed { get; set; }
    }
}
