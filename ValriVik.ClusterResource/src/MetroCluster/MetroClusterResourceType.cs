/*
 * Describes the MetroCluster resource type to the host: its name, UI, default properties and a
 * factory for new resources. Create gives each MetroClusterResource its own Clone() of every
 * default property, along with the one model factory this type instance holds.
 */
using System;
using System.Collections.Generic;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.MetroCluster
{
	public class MetroClusterResourceType : IResourceType
	{
		public const string PrimaryControllerKey = "Primary Controller";
		public const string RestartFailedCsvsKey = "Restart Failed CSVs";
		public const string TypeName = "MetroCluster Resource";
		public const string SetPreferredOwnersKey = "SetPreferredOwners";

		private MetroClusterModelFactory _modelFactory;				
		
		public MetroClusterResourceType()
		{
            this.Properties = new List<ResourceProperty>();

			// These defaults match the fallbacks MetroClusterResource passes for the two Boolean
			// keys; the primary controller starts empty and must be set before a model can be
			// built from it.
			Properties.Add(new ResourceProperty { Name = MetroClusterResourceType.PrimaryControllerKey, Value = ""});
			Properties.Add(new ResourceProperty { Name = MetroClusterResourceType.RestartFailedCsvsKey, Value = "false"});
			Properties.Add(new ResourceProperty { Name = MetroClusterResourceType.SetPreferredOwnersKey, Value = "true" });

			_modelFactory = new MetroClusterModelFactory(new ClusterRegistryConfigLoader(), new StorageControllerFactory());
		}
		
		#region IResourceType Members

		public string Name
		{
			get { return TypeName; }
		}

        public IList<ResourceProperty> Properties { get; set; }


		public IResource Create(string name, IResourceHostService host)
		{			

			MetroClusterResource res = new MetroClusterResource(name, host, _modelFactory);

			foreach (ResourceProperty property in Properties)
				res.Properties[property.Name] = property.Clone();

			return res;
		}

		public ResourceUI GetUI()
		{
			return new MetroClusterResourceUI();
		}

		public string GetUITitle()
		{
			return "MetroCluster";
		}

		#endregion

		/// <summary>
		/// Handles no control codes: every call returns 1 and reports zero bytes written.
		/// </summary>
		public uint ResourceTypeControl(uint ControlCode, IntPtr inBuffer, uint inBufferSize, IntPtr outBuffer, uint outBufferSize, out uint bytesReturned)
		{
			bytesReturned = 0;
			return 1;
		}
	}
}
