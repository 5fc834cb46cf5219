// Stands in for WMI's System.Management: the types and members the callers use. Queries are answered by
// WmiProvider from the cluster stand-in (ValriVik.HostUtilities.ClusApi) and its state file.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    /// <summary>A WMI namespace, e.g. "root\MSCluster" or "\\node\root\WMI"; "." or no server is this machine.</summary>
    public class ManagementScope
    {
        public ManagementScope(string path)
        {
            Namespace = path ?? "";
            if (Namespace.StartsWith(@"\\"))
            {
                int end = Namespace.IndexOf('\\', 2);
                Server = end < 0 ? Namespace.Substring(2) : Namespace.Substring(2, end - 2);
                Namespace = end < 0 ? "" : Namespace.Substring(end + 1);
            }
            if (string.IsNullOrEmpty(Server) || Server == ".")
                Server = Environment.MachineName;
        }

        internal string Server { get; }
        internal string Namespace { get; }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        internal string QueryString { get; }
    }

    public class EnumerationOptions
    {
        public bool ReturnImmediately { get; set; } = true;
        public int BlockSize { get; set; } = 1;
    }

    public class ManagementObjectSearcher
    {
        private readonly ManagementScope _scope;
        private readonly ObjectQuery _query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            _scope = scope;
            _query = query;
        }

        /// <summary>Has no effect: Get always runs the whole query before it returns.</summary>
        public EnumerationOptions Options { get; } = new EnumerationOptions();

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(WmiProvider.Query(_scope, _query.QueryString));
        }
    }

    /// <summary>
    /// The collection here only implements IEnumerable, while System.Management's
    /// ManagementObjectCollection also implements ICollection (with Count) and IDisposable.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementBaseObject> _items;

        internal ManagementObjectCollection(List<ManagementBaseObject> items)
        {
            _items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    /// <summary>An instance or embedded object; property names are case-insensitive.</summary>
    public class ManagementBaseObject
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject() { }

        /// <summary>Reading a property the object does not have throws "Not found"; setting one adds it.</summary>
        public object this[string propertyName]
        {
            get
            {
                if (!Properties.TryGetValue(propertyName, out object value))
                    throw new ManagementException("Not found");
                return value;
            }
            set { Properties[propertyName] = value; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        private readonly Action<ManagementObject> _put;

        internal ManagementObject(ManagementPath path, Action<ManagementObject> put)
        {
            Path = path;
            _put = put;
        }

        public ManagementPath Path { get; }

        public ManagementPath Put()
        {
            if (_put == null)
                throw new ManagementException("Provider is not capable of the attempted operation");
            _put(this);
            return Path;
        }
    }

    public class ManagementPath
    {
        internal ManagementPath(ManagementScope scope, string className, string key, string value)
        {
            RelativePath = className + "." + key + "=\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            Path = @"\\" + scope.Server + @"\" + scope.Namespace + ":" + RelativePath;
        }

        public string Path { get; }

        public string RelativePath { get; }
    }
}
