// Stands in for the WMI providers behind WMI's System.Management: MSCluster_Resource (root\MSCluster) from the
// cluster stand-in, and the host initiator classes (root\WMI) from the nodes in the cluster state file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using ValriVik.HostUtilities.ClusApi;

namespace System.Management
{
    internal static class WmiProvider
    {
        /// <summary>
        /// Only SELECT * with at most one Property='value' test matches. WQL also allows property
        /// lists, double-quoted strings, other operators and AND or OR, which this stub rejects as
        /// Invalid query.
        /// </summary>
        private static readonly Regex Wql = new Regex(@"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*'((?:[^'\\]|\\.)*)')?\s*$",
            RegexOptions.IgnoreCase);

        /// <summary>Answers "SELECT * FROM Class [WHERE Property='value']".</summary>
        internal static List<ManagementBaseObject> Query(ManagementScope scope, string wql)
        {
            Match m = Wql.Match(wql ?? "");
            if (!m.Success)
                throw new ManagementException("Invalid query");
            string cls = m.Groups[1].Value, where = m.Groups[2].Value, value = Regex.Replace(m.Groups[3].Value, @"\\(.)", "$1");
            // The cluster is opened before the namespace is checked, so root\WMI queries also fail
            // with Invalid namespace when there is no cluster state, though WMI's root\WMI classes
            // do not depend on a cluster.
            Cluster cluster = Cluster.Open() ?? throw new ManagementException("Invalid namespace");
            if (Same(scope.Namespace, @"root\MSCluster") && Same(cls, "MSCluster_Resource"))
            {
                if (where != "" && !Same(where, "Name") && !Same(where, "Type"))
                    throw new ManagementException("Invalid query");
                return cluster.GetResources()
                    .Where(r => where == "" || Same(Same(where, "Name") ? r.Name : r.TypeName, value))
                    .Select(r => Resource(scope, r)).ToList<ManagementBaseObject>();
            }
            if (!Same(scope.Namespace, @"root\WMI"))
                throw new ManagementException("Invalid namespace");
            // A WHERE clause on the root\WMI classes is always rejected here, where WMI would
            // filter the instances.
            if (where != "")
                throw new ManagementException("Invalid query");
            XElement node = Node(scope.Server);
            var result = new List<ManagementBaseObject>();
            if (Same(cls, "MSiSCSIInitiator_MethodClass"))
            {
                foreach (XElement iqn in node.Elements("IscsiIqn"))
                    result.Add(Instance(scope, cls, "iSCSI_" + result.Count, "iSCSINodeName", iqn.Value.Trim()));
            }
            else if (Same(cls, "MSFC_FibrePortHBAAttributes"))
            {
                foreach (XElement wwpn in node.Elements("FcPortWwpn"))
                {
                    var attributes = new ManagementBaseObject();
                    attributes["PortWWN"] = wwpn.Value.Trim().Split(':').Select(h => Convert.ToByte(h, 16)).ToArray();
                    result.Add(Instance(scope, cls, "FC_" + result.Count, "Attributes", attributes));
                }
            }
            else
                throw new ManagementException("Invalid class");
            return result;
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Name, Type and PrivateProperties (spaces in names written as "0x20"); Put writes the private properties back.</summary>
        private static ManagementObject Resource(ManagementScope scope, ValriVik.HostUtilities.ClusApi.Resource r)
        {
            var properties = new ManagementBaseObject();
            foreach (ClusterProperty p in r.GetPrivateProperties())
                properties[p.Name.Replace(" ", "0x20")] = p.Value;
            string name = r.Name;
            var o = new ManagementObject(new ManagementPath(scope, "MSCluster_Resource", "Name", name), mo => Put(name, mo));
            o["Name"] = name;
            o["Type"] = r.TypeName;
            o["PrivateProperties"] = properties;
            return o;
        }

        /// <summary>A uint stays a DWORD; anything else is written as its string (SZ).</summary>
        private static void Put(string name, ManagementObject o)
        {
            var properties = (ManagementBaseObject)o["PrivateProperties"];
            ValriVik.HostUtilities.ClusApi.Resource r = Cluster.Open()?.GetResource(name) ?? throw new ManagementException("Not found");
            r.SetPrivateProperties(properties.Properties.Select(p => new ClusterProperty
            {
                Name = p.Key.Replace("0x20", " "),
                Value = p.Value,
                PropertyFormat = p.Value is uint ? CLUSTER_PROPERTY_FORMAT.CLUSPROP_FORMAT_DWORD : CLUSTER_PROPERTY_FORMAT.CLUSPROP_FORMAT_SZ,
                PropertyType = CLUSTER_PROPERTY_TYPE.CLUSPROP_TYPE_LIST_VALUE
            }).ToList());
        }

        private static ManagementObject Instance(ManagementScope scope, string cls, string instanceName, string property, object value)
        {
            var o = new ManagementObject(new ManagementPath(scope, cls, "InstanceName", instanceName), null);
            o["InstanceName"] = instanceName;
            o[property] = value;
            return o;
        }

        /// <summary>The node the scope's server names; another host is unreachable, as over DCOM.</summary>
        private static XElement Node(string server)
        {
            // ClusterState's lock is internal; nodes never change at run time, so a read retried over a write will do.
            string path = Environment.GetEnvironmentVariable("OCSR_CLUSTER_STATE");
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return XDocument.Load(path).Root.Elements("Node").FirstOrDefault(n => Same((string)n.Attribute("Name"), server))
                        ?? throw new COMException("The RPC server is unavailable. (Exception from HRESULT: 0x800706BA)", unchecked((int)0x800706BA));
                }
                catch (Exception e) when ((e is IOException || e is XmlException) && attempt < 20)
                {
                    Thread.Sleep(25);
                }
            }
        }
    }
}
