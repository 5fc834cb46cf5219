/*
 * Defines the contract for a connection to one storage controller: its host, user, protocol and
 * timeout settings, a generic Invoke that runs an Ontapi request object and returns that request's
 * typed result, and typed sub-APIs reached through properties.
 */
using System;
using System.Windows.Forms;
using System.Management.Automation;

using ValriVik.ClusterResource.Config;
using ValriVik.ClusterResource.Zapi;

using NetApp.Ontapi;

namespace ValriVik.ClusterResource
{
    /// <summary>
    /// Common interface for all resource types.     
    /// </summary>
    public interface IStorageController
    {
        void Open();
        /// <summary>
        /// PreferredProtocol is the requested setting and may be Auto (16), meaning the default.
        /// The read-only CurrentProtocol reports the protocol actually in use.
        /// </summary>
        ManagementProtocol PreferredProtocol { get; set; }        
        ManagementProtocol CurrentProtocol { get; }
        String HostName { get; set; }
        String UserName { get; }
        TimeSpan Timeout { get; set; }

        T Invoke<T>(NaApi<T> api);

        string GetOption(string optionName);
        ConnectionType GetConnectionType();

        IAggregateApi Aggregate { get; }
        Zapi.IVolumeApi Volume { get; }
        Zapi.ISnapshotApi Snapshot { get; }
        Zapi.ISnapMirrorApi SnapMirror { get; }
        Zapi.ILunApi Lun { get; }
        IIGroupApi IGroup { get; }
        Zapi.ISystemApi System { get; }
        Zapi.IUseradminApi Useradmin { get; }
        ILicenseApi License { get;  }
        IEmsApi Ems { get; }
        VFilerApi VFiler { get; }
    }
}
