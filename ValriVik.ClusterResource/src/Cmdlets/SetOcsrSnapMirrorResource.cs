/*
 * Changes the private properties of a SnapMirror cluster resource: the two storage paths, the
 * schedule, the RPO minutes and the preferred-owners flag. It opens the cluster and rejects a
 * missing resource or one whose type is not exactly "SnapMirror Resource". It then edits only the
 * properties whose parameters were supplied, writes the list back after ShouldProcess, and outputs
 * an OcsrSnapMirrorResource parsed from the edited list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using ValriVik.ClusterResource.Config;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet(VerbsCommon.Set, "OcsrSnapMirrorResource", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(OcsrSnapMirrorResource))]
    public class SetOcsrSnapMirrorResource : Cmdlet
    {
        internal static IConfigLoader _configLoader = new ClusterRegistryConfigLoader();

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true, HelpMessage = "The name of a SnapMirror Resource to update.")]
        [Alias("ResourceName")]
        public string Name { get; set; }

        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, HelpMessage = "First SnapMirror Location (<controller>:<volume>).")]
        public string SnapMirrorLocation1 { get; set; }

        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Second SnapMirror Location (<controller>:<volume>).")]
        public string SnapMirrorLocation2 { get; set; }

        [Parameter(Mandatory = false, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, HelpMessage = "SnapMirror update schedule (<minutes> <hours> <days of week> <days of month> [kbps=<max transfer rate>])")]
        public string SnapMirrorSchedule { get; set; }

        [Parameter(Mandatory = false, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Automatic Failover RPO limit in minutes")]
        public int? RpoMinutes { get; set; }

        [Parameter(Mandatory = false, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Set the application groups preferred owners list to keep the application close to active storage.")]
        public bool? SetPreferredOwners;


        protected override void ProcessRecord()
        {
            var cluster = Cluster.Open();
            var resource = cluster.GetResource(this.Name);
            if (resource == null)
            {
                throw new InvalidOperationException("No resource named " + this.Name + " was found");
            }
            if (resource.TypeName != "SnapMirror Resource")
            {
                throw new InvalidOperationException("Resource " + this.Name + " is not a SnapMirror resource");
            }

            IList<ClusterProperty> properties = resource.GetPrivateProperties();
            // Null or empty strings leave the stored paths and schedule unchanged; the schedule
            // text is stored as typed, with no parsing here.
            if (!string.IsNullOrEmpty(SnapMirrorLocation1)) SetProperty(properties, "StoragePath1", SnapMirrorLocation1);
            if (!string.IsNullOrEmpty(SnapMirrorLocation2)) SetProperty(properties, "StoragePath2", SnapMirrorLocation2);
            if (!string.IsNullOrEmpty(SnapMirrorSchedule)) SetProperty(properties, "Schedule", SnapMirrorSchedule);
            // For example, 15 becomes "15", which Convert.ToInt32 in the output object reads back
            // as 15.
            if (RpoMinutes!=null) SetProperty(properties, "RPOMinutes", RpoMinutes.ToString());
            // Stored as "True" or "False", which the output object reads back through its
            // first-letter rule.
            if (SetPreferredOwners.HasValue) SetProperty(properties, "SetPreferredOwners", SetPreferredOwners.ToString());

            if (ShouldProcess(string.Format("Setting properties for SnapMirror Resource {0}", Name),
                              string.Format("Are you sure you want to update resource {0}", Name),
                              "Update SnapMirror Resource"))
            {
                // The whole list, including unchanged properties, is passed back in one call.
                resource.SetPrivateProperties(properties);
            }

            // Reflects the edited list even under -WhatIf; a property value that fails to parse
            // there is left at its default instead of failing the command.
            WriteObject(new OcsrSnapMirrorResource(resource.Name, properties));
        }

        /// <summary>
        /// Case-insensitive lookup: an existing property keeps its name and gets the new string
        /// value, and a missing one is appended as a string-format list-value property.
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
