// Stand-in for the Windows failover cluster API (clusapi): the cluster, its nodes and groups live in
// the state file that ClusterState reads and writes. Resource-type control calls cannot reach a
// resource DLL from here; they are only recorded in the state file's log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static ValriVik.HostUtilities.ClusApi.ClusterState;

namespace ValriVik.HostUtilities.ClusApi
{
    /// <summary>clusapi.h values; 4 bytes, as RESOURCE_STATUS marshals it.</summary>
    public enum CLUSTER_RESOURCE_STATE
    {
        ClusterResourceStateUnknown = -1, ClusterResourceInherited = 0, ClusterResourceInitializing = 1,
        ClusterResourceOnline = 2, ClusterResourceOffline = 3, ClusterResourceFailed = 4,
        ClusterResourcePending = 128, ClusterResourceOnlinePending = 129, ClusterResourceOfflinePending = 130
    }

    public enum CLUSCTL_RESOURCE_CODES : uint { }

    public enum CLUSCTL_RESOURCE_TYPE_CODES : uint { }

    public enum CLUSTER_PROPERTY_FORMAT { CLUSPROP_FORMAT_DWORD = 2, CLUSPROP_FORMAT_SZ = 3 }

    public enum CLUSTER_PROPERTY_TYPE { CLUSPROP_TYPE_LIST_VALUE = 1 }

    public static class ClusterInvoke
    {
        /// <summary>No cluster registry handles exist in the stand-in; nothing to close.</summary>
        public static int ClusterRegCloseKey(IntPtr hKey)
        {
            return 0;
        }
    }

    public class Cluster
    {
        private Cluster() { }

        /// <summary>The local cluster, or null when no cluster is running (no state file).</summary>
        public static Cluster Open()
        {
            return Exists ? new Cluster() : null;
        }

        public string GetClusterName()
        {
            return Use(root => NameOf(root));
        }

        /// <summary>The root key of the cluster database.</summary>
        public ClusterRegistryKey OpenRegistryKey()
        {
            return new ClusterRegistryKey(new string[0]);
        }

        public IEnumerable<string> GetNodeNames()
        {
            return Use(root => root.Elements("Node").Select(NameOf).ToList());
        }

        public ClusterNode GetNode(string name)
        {
            return Use(root => Find(root, "Node", name) is XElement e ? new ClusterNode(NameOf(e)) : null);
        }

        public IEnumerable<Group> GetGroups()
        {
            return Use(root => root.Elements("Group").Select(e => new Group(NameOf(e))).ToList());
        }

        public Group GetGroup(string name)
        {
            return Use(root => Find(root, "Group", name) is XElement e ? new Group(NameOf(e)) : null);
        }

        public IEnumerable<string> GetResourceNames()
        {
            return Use(root => root.Elements("Resource").Select(NameOf).ToList());
        }

        public IEnumerable<Resource> GetResources()
        {
            return Use(root => root.Elements("Resource").Select(e => new Resource(e)).ToList());
        }

        public Resource GetResource(string name)
        {
            return Use(root => Find(root, "Resource", name) is XElement e ? new Resource(e) : null);
        }

        /// <summary>Stand-in: records the call (type, node, code) in the state file's log.</summary>
        public void InvokeResourceTypeControlCode(string resourceTypeName, string nodeName, uint controlCode, byte[] inBuffer, byte[] outBuffer)
        {
            Use(root => AddLog(root, "Control", new XAttribute("Type", resourceTypeName), new XAttribute("Node", nodeName),
                new XAttribute("Code", "0x" + controlCode.ToString("X8"))));
        }
    }

    public class ClusterNode
    {
        internal ClusterNode(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Group
    {
        internal Group(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsCoreGroup()
        {
            return Use(root => (bool?)Get(root, "Group", Name, 5013).Attribute("Core") == true);
        }

        /// <summary>Brings the group and all its resources online.</summary>
        public void Online()
        {
            Use(root =>
            {
                Get(root, "Group", Name, 5013).SetAttributeValue("State", "Online");
                foreach (XElement res in root.Elements("Resource").Where(r => Same((string)r.Attribute("Group"), Name)))
                    res.SetAttributeValue("State", "Online");
            });
        }

        /// <summary>Creates an offline resource in this group; every node is a possible owner.</summary>
        public Resource CreateResource(string name, string resourceTypeName)
        {
            return Use(root =>
            {
                XElement group = Get(root, "Group", Name, 5013);
                if (Find(root, "Resource", name) != null)
                    throw new ApplicationException("Resource '" + name + "' already exists", new System.ComponentModel.Win32Exception(5010));
                XElement res = new XElement("Resource", new XAttribute("Name", name), new XAttribute("Type", resourceTypeName),
                    new XAttribute("Group", Name), new XAttribute("State", "Offline"), new XAttribute("Owner", (string)group.Attribute("Owner") ?? ""),
                    root.Elements("Node").Select(n => new XElement("PossibleOwner", NameOf(n))));
                root.Add(res);
                return new Resource(res);
            });
        }

        public void SetPreferredNodes(IEnumerable<ClusterNode> nodes)
        {
            List<string> names = nodes.Select(n => n.Name).ToList();
            Use(root =>
            {
                XElement group = Get(root, "Group", Name, 5013);
                group.Elements("PreferredNode").Remove();
                group.Add(names.Select(n => new XElement("PreferredNode", n)));
            });
        }
    }
}
