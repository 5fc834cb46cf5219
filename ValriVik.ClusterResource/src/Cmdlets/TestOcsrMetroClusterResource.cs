/*
 * Runs the shared MetroCluster validator against a primary controller name and writes each
 * returned message as its own output string. The name is either passed directly or read from the
 * private properties of an existing cluster resource, whose type must be "MetroCluster Resource".
 */
using System.Collections.Generic;
using System.Management.Automation;
using System;

using ValriVik.HostUtilities.ClusApi;
using ValriVik.ClusterResource.MetroCluster;

namespace ValriVik.ClusterResource.Cmdlets
{
    /// <summary>
    /// ByName is the default set. PrimaryControllerName, a public field rather than a property,
    /// belongs only to FullySpecified.
    /// </summary>
    [Cmdlet(VerbsDiagnostic.Test, "OcsrMetroClusterResource", DefaultParameterSetName = "ByName")]
    public class TestOcsrMetroClusterResource : Cmdlet
    {
        /// <summary>
        /// Specifies the name of the primary MetroCluster controller.
        /// </summary>
        [Parameter(ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, Mandatory = true, ParameterSetName = "FullySpecified", HelpMessage = "Primary MetroCluster controller name.")]
        public string PrimaryControllerName;

        /// <summary>
        /// Specifies the name of the resource to test.
        /// </summary>
        [Alias("ResourceName")]
        [Parameter(Position = 0, ValueFromPipeline = true, ValueFromPipelineByPropertyName = false, Mandatory = true, ParameterSetName = "ByName", HelpMessage = "The name of a MetroCluster Resource to test.")]
        [Parameter(Position = 0, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true, Mandatory = true, ParameterSetName = "FullySpecified", HelpMessage = "The name of a MetroCluster Resource to test.")]
        public string Name { get; set; }

        /// <summary>
        /// Static, so one validator instance serves every invocation in the process.
        /// </summary>
        internal static MetroClusterValidator _validator = new MetroClusterValidator();

        protected override void ProcessRecord()
        {
            // An empty controller name selects the lookup path. A missing resource, or one of
            // another type, stops with an exception before any validation runs.
            if (string.IsNullOrEmpty(PrimaryControllerName)) {
                Cluster cluster = Cluster.Open();
                var res = cluster.GetResource(Name);
                if (res == null)
                {
                    throw new InvalidOperationException("No resource named " + Name + " was found");
                }
                if (res.TypeName != "MetroCluster Resource")
                {
                    throw new InvalidOperationException("Resource " + Name + " is not a MetroCluster resource");
                }
                IList<ClusterProperty> clusterProps = res.GetPrivateProperties();
                // The resource's private properties are handed to OcsrMetroClusterResource, and
                // its PrimaryControllerName is the value that gets validated.
                OcsrMetroClusterResource MetroClusterResource = new OcsrMetroClusterResource(Name, clusterProps);
                IList<string> results = _validator.Validate(MetroClusterResource.PrimaryControllerName);
                // The true argument enumerates the list, so each message reaches the pipeline
                // separately and an empty list writes nothing.
                WriteObject(results, true);
            } else {
                // Name is not consulted on this path.
                IList<string> results = _validator.Validate(PrimaryControllerName);
                WriteObject(results, true);
            }
        }
    }
}
