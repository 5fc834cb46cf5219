/*
 * Changes the private properties of a MetroCluster cluster resource. It opens the cluster and
 * checks that the named resource exists and has the MetroCluster type. It then edits only the
 * properties whose parameters were given, writes the list back after ShouldProcess, and outputs an
 * OcsrMetroClusterResource parsed from the edited list. A failed lookup is a terminating error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using ValriVik.ClusterResource.Config;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet(VerbsCommon.Set, "OcsrMetroClusterResource", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(OcsrMetroClusterResource))]
    public class SetOcsrMetroClusterResource : Cmdlet
    {
        internal static IConfigLoader _configLoader = new ClusterRegistryConfigLoader();

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true, HelpMessage = "The name of a MetroCluster Resource to update.")]
        [Alias("ResourceName")]
        public string Name { get; set; }

        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Primary MetroCluster controller name.")]
        public string PrimaryControllerName;

        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Restart CSVs after a MetroCluster takeover on disaster.")]
        public bool? RestartFailedCsvs;

        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Set the application groups preferred owners list to keep the application close to active storage.")]
        public bool? SetPreferredOwners;


        protected override void ProcessRecord()
        {
            var cluster = Cluster.Open();
            var resource = cluster.GetResource(this.Name);
            if (resource == null)
            {
                throw new InvalidOperationException("No resource named " + this.Name + " was found");
            }
            // The type name must match exactly; any other resource type is rejected before its
            // properties are read.
            if (resource.TypeName != "MetroCluster Resource")
            {
                throw new InvalidOperationException("Resource " + this.Name + " is not a MetroCluster resource");
            }

            IList<ClusterProperty> properties = resource.GetPrivateProperties();
            if (!string.IsNullOrEmpty(PrimaryControllerName)) SetProperty(properties, "Primary Controller", PrimaryControllerName);
            // A bool? with a value prints as "True" or "False", which the output object reads back
            // through its first-letter rule.
            if (RestartFailedCsvs.HasValue) SetProperty(properties, "Restart Failed CSVs", RestartFailedCsvs.ToString());
            if (SetPreferredOwners.HasValue) SetProperty(properties, "SetPreferredOwners", SetPreferredOwners.ToString());
            
            if (ShouldProcess(string.Format("Setting properties for MetroCluster Resource {0}", Name),
                              string.Format("Are you sure you want to update resource {0}", Name),
                              "Update MetroCluster Resource"))
            {
                resource.SetPrivateProperties(properties);
            }
            
            // Built from the edited list whether or not ShouldProcess allowed the write, so under
            // -WhatIf it shows the values that would have been set.
            WriteObject(new OcsrMetroClusterResource(resource.Name, properties));
        }

        /// <summary>
        /// Finds an existing property by case-insensitive name and overwrites its value; otherwise
        /// it appends a new string-format property. For example, an existing "restart failed csvs"
        /// property is updated in place and keeps its own spelling.
        /// </summary>
        private static void SetProperty(IList<ClusterProperty> props, string name, string value)
        {
            var prop = props.FirstOrDefault(p => p.Name.ToLower() == name.ToLower());
            if (prop == null)
            {
                prop = new ClusterProperty()
                    {
                        Name = name,
                        PropertyFormat = CLUSTER_PROPERTY_FORMAT.CLUSPROP_FORMAT_SZ,
                        PropertyType = CLUSTER_PROPERTY_TYPE.CLUSPROP_TYPE_LIST_VALUE,
                        Value = value
                    };
                props.Add(prop);
            }
            else
            {
                prop.Value = value;
            }
        }
    }
}
