/*
 * Checks that both controllers of a MetroCluster resource accept the stored hostname, credentials
 * and SSL setting, and writes one result per resource. The parameters come either from a piped
 * MetroClusterParameters object or, by name, from GetMetroClusterResource's helpers.
 * ControllerValidator checks each controller, and any error text is recorded against that
 * controller. The output is a PSObject wrapping the overall bool, with every ValidationResults
 * field attached as a note property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Management;
using System.Management.Automation;
using ValriVik.ClusterResource.Wmi;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet(VerbsDiagnostic.Test, "MetroClusterResource"), OutputType(typeof(bool))]
    public class TestMetroClusterResource : Cmdlet
    {
        /// <summary>
        /// Converts implicitly to bool for C# callers. PowerShell ignores the operator, so the
        /// cmdlet writes the bool with these fields attached as note properties.
        /// </summary>
        public class ValidationResults
        {
            public string ResourceName;
            public bool Successful;
            public string PrimaryControllerErrors;
            public string SecondaryControllerErrors;
            public static implicit operator bool(ValidationResults vr) { return vr.Successful; }
        }

        /// <summary>
        /// Belongs to the ObjectInput parameter set, while ResourceName belongs to NamedResource,
        /// so a call binds one or the other. GetMCParameters uses InputObject whenever it is set.
        /// </summary>
        [Parameter(Position = 0, ValueFromPipeline = true, ParameterSetName = "ObjectInput")]
        public MetroClusterParameters InputObject;

        [Parameter(Position = 0, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, Mandatory = true, ParameterSetName = "NamedResource"), Alias(new string[] { "Name" })]
        public string ResourceName { get; set; }

        protected override void ProcessRecord()
        {
            var param = this.GetMCParameters();

            // Successful starts true and either controller's error clears it. The secondary is
            // checked even after the primary fails, so both error texts can be reported.
            ValidationResults results = new ValidationResults
            {
                ResourceName = param.ResourceName,
                Successful = true,
            };

            // Validate primary controller
            var validator = new ControllerValidator(new StorageControllerFactory());
            // PrimaryCredential is null when no username is stored; empty credentials then fail
            // the validation.
            NetworkCredential pUserPass = param.PrimaryCredential?.GetNetworkCredential() ?? new NetworkCredential();
            // A null or empty string means the controller passed; any other text is stored
            // unchanged as the error detail.
            string errors = validator.ValidateControllerInfo(param.PrimaryHostname, pUserPass.UserName, pUserPass.Password, param.PrimaryRequireSSL);
            if (!string.IsNullOrEmpty(errors))
            {
                results.PrimaryControllerErrors = errors;
                results.Successful = false;
            }

            // Validate secondary controller
            NetworkCredential sUserPass = param.SecondaryCredential?.GetNetworkCredential() ?? new NetworkCredential();
            errors = validator.ValidateControllerInfo(param.SecondaryHostname, sUserPass.UserName, sUserPass.Password, param.SecondaryRequireSSL);
            if (!string.IsNullOrEmpty(errors))
            {
                results.SecondaryControllerErrors = errors;
                results.Successful = false;
            }

            // Wrapping the bool lets a script test the result directly, while the note properties
            // carry the detail. GetFields returns the four public instance fields, so each one
            // becomes a note property.
            PSObject output = new PSObject(results.Successful);
            foreach (var field in typeof(ValidationResults).GetFields())
            {
                output.Properties.Add(new PSNoteProperty(field.Name, field.GetValue(results)));
            }
            this.WriteObject(output);
        }

        private MetroClusterParameters GetMCParameters()
        {
            var param = this.InputObject;
            if (param == null)
            {
                var getter = new GetMetroClusterResource();
                // The lookup ignores case. If several resources match, only the first is
                // validated.
                IEnumerable<MSCluster_Resource> results = getter.GetClusterResources(new string[] { this.ResourceName });
                // If no resource of the MetroCluster type has this name, an exception is thrown
                // instead of writing a false result.
                if (results.Count() == 0)
                {
                    throw new InvalidOperationException("Resource '" + this.ResourceName + "' was not found or is not a MetroCluster resource");
                }
                param = getter.GetMCParameters(results.First());
            }
            return param;
        }
    }

}
