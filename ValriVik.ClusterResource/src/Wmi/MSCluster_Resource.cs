using System;
using System.Management;

namespace ValriVik.ClusterResource.Wmi
{
    /// <summary>
    /// wrapper class for the Win32 MSCluster_Resource
    /// </summary>
    public class MSCluster_Resource : WmiWrapper<MSCluster_Resource>
    {
        protected override void initialize()
        {
            // Casts assume these properties are strings and an embedded object; a differently
            // typed value throws InvalidCastException.
            Name = (string)WrappedObject["Name"];
            Type = (string)WrappedObject["Type"];
            PrivateProperties = (ManagementBaseObject)WrappedObject["PrivateProperties"];
        }

        /// <summary>
        /// The name of the cluster resource
        /// </summary>
        public string Name
            { get; set; }

        /// <summary>
        /// The type of the resource.
        /// </summary>
        public string Type
            { get; set; }

        /// <summary>
        /// This is an embedded property that contains a list of the "private" properties of the
        /// underlying resource (which are essentially the DbusProps in the resource type XML)
        /// </summary>
        ManagementBaseObject PrivateProperties
            { get; set; }

        public override string WmiClassNamespace
        {
            // Must match the scope WmiService queries in.
            get { return "root\\MSCluster"; }
        }

        /// <summary>
        /// Reads from the copy taken in initialize(); later changes on the cluster are not seen.
        /// </summary>
        public object GetPrivateProperty(string key)
        {
            string wmiKey = EncodeKey(key);
            return PrivateProperties[wmiKey];
        }

        public void SetPrivateProperty(string key, object value)
        {
            string wmiKey = EncodeKey(key);
            // Changes stay local until SaveProperties writes them back.
            PrivateProperties[wmiKey] = value;
        }

        private static string EncodeKey(string key)
        {
            // Spaces are written as the literal text "0x20" in property names, e.g. "Volume Name"
            // becomes "Volume0x20Name".
            return key.Replace(" ", "0x20");
        }

        /// <summary>
        /// Save the underlying private properties.
        /// </summary>
        public void SaveProperties()
        {
            // The embedded object is assigned back before Put so the edited private properties are
            // written with the resource.
            WrappedObject["PrivateProperties"] = PrivateProperties;
            WrappedObject.Put();
        }
    }
}
