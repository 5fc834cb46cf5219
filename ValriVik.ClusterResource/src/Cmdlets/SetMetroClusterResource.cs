/*
 * Updates the private properties of an existing cluster resource, using either a piped
 * MetroClusterParameters object or named parameters. ProcessRecord runs once per input record. It
 * copies any piped object's values into the named-parameter properties, looks the resource up
 * through WmiService, and writes only the values that were supplied. It then calls SaveProperties
 * once at the end. Passwords are passed through ResourceCrypto.ToSecureText before they are
 * stored, while usernames are stored as given.
 */
using System.Management.Automation;
using System.Net;
using ValriVik.ClusterResource.Wmi;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet(VerbsCommon.Set, "MetroClusterResource")]
    public class SetMetroClusterResource: PSCmdlet
    {
        #region Parameters

        /// <summary>
        /// Binds a whole object from the pipeline. When it is set, ProcessRecord overwrites every
        /// named property with its values, so both parameter sets share one code path.
        /// </summary>
        [Parameter(
            Position=0,ValueFromPipeline=true,
            ParameterSetName="ObjectInput")]
        public MetroClusterParameters InputObject;

        /// <summary>
        /// This is mandatory only in the NamedParameters set, so for object input the empty check
        /// in ProcessRecord is what enforces a name.
        /// </summary>
        [Parameter(
            Position=0,ValueFromPipelineByPropertyName=true,ValueFromPipeline=false,
            Mandatory=true,ParameterSetName="NamedParameters")]
        [Alias("Name")]
        public string ResourceName { get; set; }

        [Parameter(
            ValueFromPipelineByPropertyName=true,ValueFromPipeline=false,
            ParameterSetName="NamedParameters")]
        public string PrimaryHostname { get; set; }

        [Parameter(
            ValueFromPipelineByPropertyName=true,ValueFromPipeline=false,
            ParameterSetName="NamedParameters")] 
        [Credential()]
        public PSCredential PrimaryCredential { get; set; }

        [Parameter(
            ValueFromPipelineByPropertyName=true,ValueFromPipeline=false,
            ParameterSetName="NamedParameters")]
        public SwitchParameter PrimaryRequireSSL { get; set; }

        [Parameter(
            ValueFromPipelineByPropertyName=true,ValueFromPipeline=false,
            ParameterSetName="NamedParameters")]
        public string SecondaryHostname { get; set; }

        [Parameter(
            ValueFromPipelineByPropertyName=true,ValueFromPipeline=false,
            ParameterSetName="NamedParameters")]
        [Credential()]
        public PSCredential SecondaryCredential { get; set; }

        [Parameter(
            ValueFromPipelineByPropertyName=true,ValueFromPipeline=false,
            ParameterSetName="NamedParameters")]
        public SwitchParameter SecondaryRequireSSL { get; set; }
        #endregion
        private ResourceCrypto crypto = new ResourceCrypto();
        private WmiService _wmi = new WmiService();
        protected override void ProcessRecord()
        {
            // The switches are copied from the object too, which is why both SSL flags are always
            // written for piped input further down.
            if (InputObject != null)
            {
                ResourceName = InputObject.ResourceName;
                PrimaryHostname = InputObject.PrimaryHostname;
                PrimaryCredential = InputObject.PrimaryCredential;
                PrimaryRequireSSL = InputObject.PrimaryRequireSSL;
                SecondaryHostname = InputObject.SecondaryHostname;
                SecondaryCredential = InputObject.SecondaryCredential;
                SecondaryRequireSSL = InputObject.SecondaryRequireSSL;
            }
            // Checked after the copy, so a piped object with a null or empty ResourceName is
            // rejected here as well.
            if (string.IsNullOrEmpty(ResourceName))
            {
                throw new System.InvalidOperationException("ResourceName property cannot be null");
            }

            MSCluster_Resource resource = null;
            // Any exception from the lookup is swallowed, so a failed query and an unknown
            // resource both surface as the same not-found error below.
            try
            {
                resource = _wmi.GetResourceByName(ResourceName);
            }
            catch
            {
            }
            if (resource == null)
            {
                throw new System.InvalidOperationException("Resource " + ResourceName + " was not found or is not a MetroCluster Resource");
            }
            // A null or empty hostname leaves the stored controller unchanged, so this cmdlet
            // cannot clear the value.
            if (!string.IsNullOrEmpty(PrimaryHostname))
            {
                resource.SetPrivateProperty("Primary Controller", PrimaryHostname);
            }
            // A credential always replaces both the username and the encrypted password together;
            // no credential leaves both untouched.
            if (PrimaryCredential != null)
            {
                System.Net.NetworkCredential cred = PrimaryCredential.GetNetworkCredential();
                string encryptedPassword = crypto.ToSecureText(cred.Password);
                resource.SetPrivateProperty("Primary Controller Username", cred.UserName);
                resource.SetPrivateProperty("Primary Controller Password", encryptedPassword);
            }
            // Written from piped input or a given switch; omitting the switch keeps the stored flag.
            if (InputObject != null || MyInvocation.BoundParameters.ContainsKey("PrimaryRequireSSL"))
            {
                resource.SetPrivateProperty("Primary Controller Require SSL", PrimaryRequireSSL.ToString());
            }
            
            // Same rule as the primary hostname: null or empty keeps the stored value.
            if (!string.IsNullOrEmpty(SecondaryHostname))
            {
                resource.SetPrivateProperty("Secondary Controller", SecondaryHostname);
            }
            if (SecondaryCredential != null)
            {
                System.Net.NetworkCredential cred = SecondaryCredential.GetNetworkCredential();
                string encryptedPassword = crypto.ToSecureText(cred.Password);
                resource.SetPrivateProperty("Secondary Controller Username", cred.UserName);
                resource.SetPrivateProperty("Secondary Controller Password", encryptedPassword);
            }
            // Same as the primary flag: an absent switch keeps the stored value.
            if (InputObject != null || MyInvocation.BoundParameters.ContainsKey("SecondaryRequireSSL"))
            {
                resource.SetPrivateProperty("Secondary Controller Require SSL", SecondaryRequireSSL.ToString());
            }
            // Nothing set above is committed until this call, so an exception from an earlier
            // SetPrivateProperty skips the save entirely.
            resource.SaveProperties();
        }
    }
}
