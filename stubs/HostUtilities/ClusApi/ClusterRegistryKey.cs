// Stand-in for the cluster database (cluster registry): keys with subkeys and string values,
// kept under the Registry element of the cluster state file. A key object is a path from the root.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static ValriVik.HostUtilities.ClusApi.ClusterState;

namespace ValriVik.HostUtilities.ClusApi
{
    public class ClusterRegistryValue
    {
        internal ClusterRegistryValue(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }

    public class ClusterRegistryKey
    {
        private readonly string[] _path;

        internal ClusterRegistryKey(string[] path)
        {
            _path = path;
        }

        private string[] Child(string name)
        {
            return _path.Concat(new[] { name }).ToArray();
        }

        /// <summary>Missing keys throw an exception whose InnerException is a Win32Exception with code 2.</summary>
        private static XElement Resolve(XElement root, string[] path)
        {
            XElement key = root.Element("Registry");
            foreach (string name in path)
                key = Get(key, "Key", name, 2);
            return key;
        }

        public ClusterRegistryKey OpenKey(string name)
        {
            Use(root => Resolve(root, Child(name)));
            return new ClusterRegistryKey(Child(name));
        }

        public ClusterRegistryKey CreateOrOpenKey(string name)
        {
            Use(root => FindOrAdd(Resolve(root, _path), "Key", name));
            return new ClusterRegistryKey(Child(name));
        }

        public void DeleteSubKey(string name)
        {
            Use(root => Resolve(root, Child(name)).Remove());
        }

        public IEnumerable<string> GetSubKeyNames()
        {
            return Use(root => Resolve(root, _path).Elements("Key").Select(NameOf).ToList());
        }

        public IEnumerable<ClusterRegistryValue> GetValues()
        {
            return Use(root => Resolve(root, _path).Elements("Value").Select(v => new ClusterRegistryValue(NameOf(v), v.Value)).ToList());
        }

        public void SetValue(string name, string value)
        {
            Use(root => FindOrAdd(Resolve(root, _path), "Value", name).Value = value ?? "");
        }
    }
}
