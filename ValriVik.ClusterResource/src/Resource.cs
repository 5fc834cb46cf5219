using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValriVik.ClusterResource.Config;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource
{
	/// <summary>
	/// Provides a base implementation of the expected events
	/// for a cluster resource.
	/// </summary>
	public abstract class Resource: IResource
	{
		/// <summary>
		/// Name of the resource
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The host service for logging and other services 
		/// to be implemented by the resource host.
		/// </summary>
		public IResourceHostService HostService { get; set; }

		/// <summary>
		/// Dictionary of resource properties.
		/// </summary>
		public IDictionary<string, ResourceProperty> Properties { get; private set; }

		// Shared instance of a crypto for encrypting and decrypting
		private ResourceCrypto crypto = new ResourceCrypto();

		/// <summary>
		/// Used to indicate that the resource is being terminated.
		/// </summary>
		protected internal bool Terminating;

		/// <summary>
		/// Constructor for a Resource with a specified name and host service callback
		/// </summary>
		/// <param name="name">Name of the resource</param>
		/// <param name="host">Resource host's callback service</param>
		public Resource(string name, IResourceHostService host) {
			this.Name = name;
			this.HostService = host;
			// Property names are matched without regard to case using the current culture, so
			// "Foo" and "foo" are the same key.
			this.Properties = new Dictionary<string, ResourceProperty>(StringComparer.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// Implementation of the Open event for this resource.
		/// </summary>
		public abstract void Open();
		/// <summary>
		/// Implementation of the Close event for this resource.
		/// </summary>
		public abstract void Close();
		/// <summary>
		/// Implementation of the Online event for this resource.
		/// </summary>
		public abstract ResourceState Online();
		/// <summary>
		/// Implementation of the Offline event for this resource.
		/// </summary>
		public abstract void Offline();
		/// <summary>
		/// Implementation of the Terminate event for this resource.
		/// </summary>
		public abstract void Terminate();
		/// <summary>
		/// Implementation of the LooksAlive event for this resource.
		/// </summary>
		public abstract bool LooksAlive();
		/// <summary>
		/// Implementation of the IsAlive event for this resource.
		/// </summary>
		public abstract bool IsAlive();

		/// <summary>
		/// Validates that a set of properties are valid for this resource.
		/// </summary>
		/// <param name="properties">List of properties to validate.</param>
		public abstract bool ValidateProperties(IList<ResourceProperty> properties);

		/// <summary>
		/// Sets a list of properties for this resource from the windows cluster UI.
		/// </summary>
		/// <param name="properties">List of properties to set.</param>
		public abstract void SetProperties(IList<ResourceProperty> properties);

		/// <summary>
		/// Initializes the resource from its settings in the Windows Registry.
		/// </summary>
		public abstract bool Initialize();

		/// <summary>
		/// Get the value of a resource property.
		/// </summary>
		/// <param name="name">Name of the resource property to get the value of.</param>
		/// <returns>The value of the requested property if found, otherwise an empty string.</returns>
		public string PropertyValue(string name) {
			if (!this.Properties.ContainsKey(name)) {
				return string.Empty;
			}
			return this.Properties[name].Value;
		}

		/// <summary>
		/// Sets a resource property value.
		/// </summary>
		/// <param name="name">Name of the resource property to set the value of.</param>
		/// <param name="value">Value to set the property to.</param>
		public void SetPropertyValue(string name, string value) {
			// Always replaces the entry with a new object instead of updating the existing one.
			this.Properties[name] = new ResourceProperty { Name = name, Value = value };
		}

		/// <summary>
		/// Sets a resource property value to a secure (encrypted) value.
		/// </summary>
		/// <param name="name">Name of the resource property to set the value of.</param>
		/// <param name="value">Value to set the property to.</param>
		public void SetSecurePropertyValue(string name, string value) {
			this.SetPropertyValue(name, crypto.ToSecureText(value));
		}

		/// <summary>
		/// Gets the Boolean representation of a resource property value.
		/// </summary>
		/// <param name="name">Name of the resource property.</param>
		/// <param name="defaultValue">Default value to use if property value is empty.</param>
		/// <returns>True if the property represents a 'true' value</returns>
		public bool BooleanPropertyValue(string name, bool defaultValue=false) {
			string valueStr = this.PropertyValue(name);
			if (string.IsNullOrEmpty(valueStr)) {
				return defaultValue;
			}
			valueStr = valueStr.ToLower();
			// Only the first letter counts: "true", "yes" and "t" give true, and "no", "false" or
			// "0" give false.
			return valueStr.StartsWith("t") || valueStr.StartsWith("y");
		}

		/// <summary>
		/// Sets a resource property from a boolean value.
		/// </summary>
		/// <param name="name">Name of the resource property.</param>
		/// <param name="value">Value to set for the property.</param>
		public void SetPropertyValue(string name, bool value) {
			// bool.ToString writes "True" or "False", which the prefix check above reads back
			// correctly.
			this.SetPropertyValue(name, value.ToString());
		}

		/// <summary>
		/// Gets the clear text value of a secured (encrypted) resource property.
		/// </summary>
		/// <param name="name">Name of the resource property to get the value of.</param>
		/// <returns>The decrypted value of the resource property, or the stored value if it is empty.</returns>
		protected string SecurePropertyValue(string name) {
			string value = PropertyValue(name);
			if (!string.IsNullOrEmpty(value)) {
				return crypto.ToClearText(value);
			}
			// An empty value comes back unchanged, without being decrypted.
			return value;
		}

		/// <summary>
		/// Sets the preferred owners of this resource's group to the nodes
		/// of the site that the current node belongs to.
		/// </summary>
		internal virtual bool SetPreferredOwnersForCurrentSite() {
			OcsrConfig config;
			ValriVik.HostUtilities.ClusApi.Resource resource;
			string nodeName;
			Site nodeSite;
			string groupName;
			Group resourceGroup;

			try {
				Cluster cluster = Cluster.Open();
				ClusterRegistryConfigLoader reader = new ClusterRegistryConfigLoader();
				config = reader.LoadConfig();
				resource = cluster.GetResource(this.Name);
				if (resource == null) {
					HostService.Error("Unable to find resource {0}", Name);
					return false;
				}
				// The DNS host name must match a node name in the site config for a site to be
				// found.
				nodeName = System.Net.Dns.GetHostName();
				nodeSite = config.GetSiteForNode(nodeName);
				if (nodeSite == null) {
					HostService.Warning("Unable to determine current site for host {0}", nodeName);
					return false;
				}
				groupName = resource.GetStatus().GroupName;
				resourceGroup = cluster.GetGroup(groupName);
				if (resourceGroup == null) {
					HostService.Error("Unable to determine group for resource {0}", this.Name);
					return false;
				}
				HostService.Info("Setting preferred owner nodes for group {0} to {1}", new object[] { groupName, String.Join(",", nodeSite.Nodes.ToArray()) });
				// Every node in the site becomes a preferred owner, in the order the site lists
				// them.
				var ownerNodes = nodeSite.Nodes.Select(n => cluster.GetNode(n)).ToList();
				resourceGroup.SetPreferredNodes(ownerNodes);
				return true;
			} catch (Exception ex) {
				HostService.Error("Unexpected error setting preferred owner nodes: {0}", ex.ToString());
				return false;
			}
		}
	}
}
