// Stand-in for a failover-cluster resource (clusapi): state, group, owner, private properties,
// dependencies and possible owners are read from and written to the cluster state file. Online and
// Offline set the state directly; the resource monitor is played elsewhere.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using static ValriVik.HostUtilities.ClusApi.ClusterState;

namespace ValriVik.HostUtilities.ClusApi
{
    public class ClusterProperty
    {
        public string Name { get; set; }
        /// <summary>A DWORD comes back as a boxed uint, an SZ as a string.</summary>
        public object Value { get; set; }
        public CLUSTER_PROPERTY_FORMAT PropertyFormat { get; set; }
        public CLUSTER_PROPERTY_TYPE PropertyType { get; set; }
    }

    public class Resource
    {
        public class Status
        {
            internal Status(CLUSTER_RESOURCE_STATE state, string groupName, string nodeName)
            {
                State = state;
                GroupName = groupName;
                NodeName = nodeName;
            }

            public CLUSTER_RESOURCE_STATE State { get; }
            public string GroupName { get; }
            public string NodeName { get; }
        }

        internal Resource(XElement e)
        {
            Name = NameOf(e);
            TypeName = (string)e.Attribute("Type");
        }

        public string Name { get; }
        public string TypeName { get; }

        private T Read<T>(Func<XElement, XElement, T> action)
        {
            return Use(root => action(root, Get(root, "Resource", Name, 5007)));
        }

        private void Edit(Action<XElement> action)
        {
            Use(root => action(Get(root, "Resource", Name, 5007)));
        }

        public Status GetStatus()
        {
            return Read((root, e) => new Status(
                (CLUSTER_RESOURCE_STATE)Enum.Parse(typeof(CLUSTER_RESOURCE_STATE), "ClusterResource" + (string)e.Attribute("State")),
                (string)e.Attribute("Group"), (string)e.Attribute("Owner")));
        }

        public void Online()
        {
            Edit(e => e.SetAttributeValue("State", "Online"));
        }

        public void Offline()
        {
            Edit(e => e.SetAttributeValue("State", "Offline"));
        }

        /// <summary>The state the resource monitor reports; the resource-monitor example writes it here.</summary>
        public void SetState(CLUSTER_RESOURCE_STATE state)
        {
            Edit(e => e.SetAttributeValue("State", state.ToString().Substring("ClusterResource".Length)));
        }

        /// <summary>Removes the resource and every dependency on it.</summary>
        public void Delete()
        {
            Use(root =>
            {
                // Removes the resource whatever its State is, online included; the Windows cluster
                // API's DeleteClusterResource needs the resource offline first and fails
                // otherwise.
                Get(root, "Resource", Name, 5007).Remove();
                root.Elements("Resource").Elements("DependsOn").Where(d => Same(d.Value, Name)).Remove();
            });
        }

        public void MoveResourceToGroup(Group group)
        {
            Use(root =>
            {
                Get(root, "Group", group.Name, 5013);
                Get(root, "Resource", Name, 5007).SetAttributeValue("Group", group.Name);
            });
        }

        public void AddResourceThisDependsOn(Resource provider)
        {
            // Adds the provider's name with no check that the provider exists or sits in this
            // resource's group, whereas AddClusterResourceDependency in the Windows cluster API
            // refuses a provider from another group.
            Edit(e => AddName(e, "DependsOn", provider.Name));
        }

        public IEnumerable<Resource> GetResourcesThisDependsOn()
        {
            return Read((root, e) => e.Elements("DependsOn").Select(d => Find(root, "Resource", d.Value))
                .Where(r => r != null).Select(r => new Resource(r)).ToList());
        }

        public IEnumerable<Resource> GetResourcesThatDependOnThis()
        {
            return Read((root, e) => root.Elements("Resource").Where(r => r.Elements("DependsOn").Any(d => Same(d.Value, Name)))
                .Select(r => new Resource(r)).ToList());
        }

        /// <summary>Names of the possible owner nodes.</summary>
        public IEnumerable<string> GetOwnerNodes()
        {
            return Read((root, e) => e.Elements("PossibleOwner").Select(o => o.Value).ToList());
        }

        public void AddOwnerNode(ClusterNode node)
        {
            Edit(e => AddName(e, "PossibleOwner", node.Name));
        }

        private static void AddName(XElement e, string tag, string name)
        {
            if (!e.Elements(tag).Any(x => Same(x.Value, name)))
                e.Add(new XElement(tag, name));
        }

        /// <summary>A fresh, growable copy of the private properties.</summary>
        public IList<ClusterProperty> GetPrivateProperties()
        {
            return Read((root, e) => e.Elements("Property").Select(p =>
            {
                var format = (CLUSTER_PROPERTY_FORMAT)Enum.Parse(typeof(CLUSTER_PROPERTY_FORMAT), (string)p.Attribute("Format"));
                return new ClusterProperty
                {
                    Name = NameOf(p),
                    PropertyFormat = format,
                    PropertyType = (CLUSTER_PROPERTY_TYPE)Enum.Parse(typeof(CLUSTER_PROPERTY_TYPE), (string)p.Attribute("Type")),
                    Value = format == CLUSTER_PROPERTY_FORMAT.CLUSPROP_FORMAT_DWORD ? (object)uint.Parse(p.Value, CultureInfo.InvariantCulture) : p.Value
                };
            }).ToList());
        }

        /// <summary>Sets the given properties; the others keep their values.</summary>
        public void SetPrivateProperties(IList<ClusterProperty> properties)
        {
            Edit(e =>
            {
                foreach (ClusterProperty p in properties)
                    Put(e, p.Name, p.Value, p.PropertyFormat, p.PropertyType);
            });
        }

        /// <summary>A uint is stored as a DWORD, anything else as an SZ.</summary>
        public void SetPrivateProperty(string name, object value)
        {
            Edit(e => Put(e, name, value, CLUSTER_PROPERTY_FORMAT.CLUSPROP_FORMAT_SZ, CLUSTER_PROPERTY_TYPE.CLUSPROP_TYPE_LIST_VALUE));
        }

        private static void Put(XElement e, string name, object value, CLUSTER_PROPERTY_FORMAT format, CLUSTER_PROPERTY_TYPE type)
        {
            if (value is uint)
                format = CLUSTER_PROPERTY_FORMAT.CLUSPROP_FORMAT_DWORD;
            else if (format != CLUSTER_PROPERTY_FORMAT.CLUSPROP_FORMAT_DWORD)
                format = CLUSTER_PROPERTY_FORMAT.CLUSPROP_FORMAT_SZ;
            XElement p = FindOrAdd(e, "Property", name);
            p.SetAttributeValue("Format", format.ToString());
            p.SetAttributeValue("Type", type == 0 ? CLUSTER_PROPERTY_TYPE.CLUSPROP_TYPE_LIST_VALUE.ToString() : type.ToString());
            p.Value = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
        }
    }
}
