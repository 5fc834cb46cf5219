/*
 * Validates a SnapMirror setup made of two locations and a schedule, writing each message from the
 * shared validator as a separate output string. The three values are passed directly in the
 * default FullySpecified set. Otherwise they are read from the private properties of an existing
 * cluster resource whose type is "SnapMirror Resource". Both paths end in the private Validate
 * helper, so the validator is called the same way either way.
 */
using System.Collections.Generic;
using System.Management.Automation;
using System;

using ValriVik.HostUtilities.ClusApi;
using ValriVik.ClusterResource.SnapMirror;

namespace ValriVik.ClusterResource.Cmdlets
{
    /// <summary>
    /// With FullySpecified as the default, a call that binds only Name by position or pipeline
    /// selects ByName, since Name exists only in that set.
    /// </summary>
    [Cmdlet(VerbsDiagnostic.Test, "OcsrSnapMirrorResource", DefaultParameterSetName = "FullySpecified")]
    [OutputType(typeof(string))]
    public class TestOcsrSnapMirrorResource : Cmdlet
    {
        /// <summary>
        /// Specifies the name of the resource to test.
        /// </summary>
        [Parameter(Position = 0, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true, Mandatory = true, ParameterSetName = "ByName", HelpMessage = "The name of a SnapMirror Resource to test.")]
        [Alias("ResourceName")]
        public string Name { get; set; }

        /// <summary>
        /// Specifies the first SnapMirror Path.
        /// </summary>
        [Parameter(ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, Mandatory = true, ParameterSetName = "FullySpecified", HelpMessage = "First SnapMirror Location (<controller>:<volume>).")]
        public string SnapMirrorLocation1 { get; set; }

        /// <summary>
        /// Specifies the second SnapMirror Path.
        /// </summary>
        [Parameter(ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, Mandatory = true, ParameterSetName = "FullySpecified", HelpMessage = "Second SnapMirror Location (<controller>:<volume>).")]
        public string SnapMirrorLocation2 { get; set; }

        /// <summary>
        /// Specifies the SnapMirror Schedule.
        /// </summary>
        [Parameter(ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, Mandatory = true, ParameterSetName = "FullySpecified", HelpMessage = "SnapMirror update schedule (<minutes> <hours> <days of week> <days of month> [kbps=<max transfer rate>])")]
        public string SnapMirrorSchedule { get; set; }

        /// <summary>
        /// Static, so one validator instance serves every invocation in the process.
        /// </summary>
        internal static SnapMirrorValidator _validator = new SnapMirrorValidator();

        protected override void ProcessRecord()
        {
            // SnapMirrorLocation1 is mandatory in FullySpecified, so an empty value means ByName.
            // A missing resource, or one of another type, throws before validation.
            if (string.IsNullOrEmpty(SnapMirrorLocation1)) {
                Cluster oCluster = Cluster.Open();
                var oResource = oCluster.GetResource(Name);
                if (oResource == null)
                {
                    throw new InvalidOperationException("No resource named " + Name + " was found");
                }
                if (oResource.TypeName != "SnapMirror Resource")
                {
                    throw new InvalidOperationException("Resource " + Name + " is not a SnapMirror resource");
                }
                IList<ClusterProperty> clusterProps = oResource.GetPrivateProperties();
                // The resource's two locations and schedule are passed on for this call only; the
                // cmdlet's own properties stay unset.
                OcsrSnapMirrorResource snapmirror = new OcsrSnapMirrorResource(Name, clusterProps);
                Validate(snapmirror.SnapMirrorLocation1, snapmirror.SnapMirrorLocation2, snapmirror.SnapMirrorSchedule);
            } else {
                Validate(SnapMirrorLocation1, SnapMirrorLocation2, SnapMirrorSchedule);
            }
        }

        /// <summary>
        /// The fourth validator argument is fixed at false on both paths. WriteObject with true
        /// enumerates the list, so each message is written separately and an empty list writes
        /// nothing.
        /// </summary>
        private void Validate(string SnapMirrorPath1, string SnapMirrorPath2, string SnapMirrorSchedule)
        {
            IList<string> results = _validator.Validate(SnapMirrorPath1, SnapMirrorPath2, SnapMirrorSchedule, false);
            WriteObject(results, true);
        }
    }
}
