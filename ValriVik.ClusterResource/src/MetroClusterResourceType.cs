/*
 * Describes the resource type: its name, the eight property keys and their defaults, and a factory
 * that gives each new MetroClusterResource its own copy of those defaults. GetUI and GetUITitle
 * supply the property page shown for the resource.
 */
using System.Collections.Generic;

namespace ValriVik.ClusterResource
{
    using System.Windows.Forms;
    using System.Management;

    public class MetroClusterResourceType : IResourceType
    {
        // Property IDs
        public const string PrimaryControllerKey = "Primary Controller";
        /// <summary>
        /// These strings are the names the properties are stored under. The cmdlets repeat the same
        /// text as literals, so changing one here breaks those lookups and loses values already
        /// stored under the old name.
        /// </summary>
        public const string PrimaryUserKey = "Primary Controller Username";
        public const string PrimaryPasswordKey = "Primary Controller Password";
        public const string PrimaryRequireSSLKey = "Primary Controller Require SSL";
        public const string SecondaryControllerKey = "Secondary Controller";
        public const string SecondaryUserKey = "Secondary Controller Username";
        public const string SecondaryPasswordKey = "Secondary Controller Password";
        public const string SecondaryRequireSSLKey = "Secondary Controller Require SSL";

        /// <summary>
        /// Must match the type string that GetClusterResources filters on, or the cmdlets find no
        /// resources.
        /// </summary>
        public const string TypeName = "MetroCluster Resource";

        public string Name
        {
            get
            {
                return MetroClusterResourceType.TypeName;
            }
        }

        /// <summary>
        /// Settable list; Create copies whatever the list holds at the time it is called.
        /// </summary>
        public System.Collections.Generic.IList<ResourceProperty> Properties { get; set; }

        /// <summary>
        /// Passwords default to "", which MetroClusterResource reads back without decrypting. Both
        /// SSL flags default to "false", which parses to false.
        /// </summary>
        public MetroClusterResourceType()
        {
            this.Properties = new List<ResourceProperty>();
            this.Properties.Add(new ResourceProperty { Name = PrimaryControllerKey, Value = "" });
            this.Properties.Add(new ResourceProperty { Name = PrimaryUserKey, Value = "" });
            this.Properties.Add(new ResourceProperty { Name = PrimaryPasswordKey, Value = "" });
            this.Properties.Add(new ResourceProperty { Name = PrimaryRequireSSLKey, Value = "false" });
            this.Properties.Add(new ResourceProperty { Name = SecondaryControllerKey, Value = "" });
            this.Properties.Add(new ResourceProperty { Name = SecondaryUserKey, Value = "" });
            this.Properties.Add(new ResourceProperty { Name = SecondaryPasswordKey, Value = "" });
            this.Properties.Add(new ResourceProperty { Name = SecondaryRequireSSLKey, Value = "false" });
        }


        /// <summary>
        /// Each property is cloned, so later changes on one resource do not alter the type's
        /// defaults or any other resource created from them.
        /// </summary>
        public IResource Create(string name, IResourceHostService host)
        {
            MetroClusterResource resource = new MetroClusterResource(name, host);

            // Clone the properties to the resource
            foreach (var property in this.Properties)
            {
                resource.Properties[property.Name] = property.Clone();
            }

            return resource;
        }

        public ResourceUI GetUI()
        {
            return new MetroClusterResourceUI();
        }

        public string GetUITitle()
        {
            return "Controllers";
        }

    }

}
