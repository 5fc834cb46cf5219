using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    /// <summary>
    /// A cluster node's initiators: its iSCSI node name and its FC port names.
    /// </summary>
    public class HbaInfo
    {
        public string Node { get; set; }
        public string IscsiIqn { get; set; }
        /// <summary>
        /// WWPNs written as igroup initiators are: lower-case hex pairs joined by colons.
        /// </summary>
        public IEnumerable<string> PortNameStrings { get; set; }
    }

    /// <summary>
    /// Asks a host's WMI (root\WMI) for its iSCSI initiator name and FC HBA port names.
    /// </summary>
    public class InitiatorLookupProvider
    {
        public HbaInfo LookupInitiatorsForHost(string hostName)
        {
            var scope = new ManagementScope(@"\\" + hostName + @"\root\WMI");
            return new HbaInfo
            {
                Node = hostName,
                IscsiIqn = Query(scope, "MSiSCSIInitiator_MethodClass").Select(o => (string)o["iSCSINodeName"]).FirstOrDefault(),
                PortNameStrings = Query(scope, "MSFC_FibrePortHBAAttributes")
                    .Select(o => string.Join(":", ((byte[])((ManagementBaseObject)o["Attributes"])["PortWWN"]).Select(b => b.ToString("x2")))).ToList()
            };
        }

        private static IEnumerable<ManagementBaseObject> Query(ManagementScope scope, string className)
        {
            return new ManagementObjectSearcher(scope, new ObjectQuery("SELECT * FROM " + className)).Get().Cast<ManagementBaseObject>();
        }
    }
}
