/*
 * Lists cluster resources of type "MetroCluster Resource" through WMI and turns each one's private
 * properties into a MetroClusterParameters object. That object holds the hostname, credential and
 * SSL flag for both controllers. ProcessRecord filters the resources by the optional names and
 * passes each match to GetMCParameters. GetMCParameters reads every value through
 * getStringProperty, which turns a ManagementException into null; getBool and getCredential build
 * typed values on top of it. A stored password is decrypted by ResourceCrypto and wrapped in a
 * read-only SecureString. TestMetroClusterResource calls GetClusterResources and GetMCParameters
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management;
using ValriVik.ClusterResource.Wmi;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet(VerbsCommon.Get, "MetroClusterResource"), OutputType(typeof(MetroClusterParameters))]
    public class GetMetroClusterResource : Cmdlet
    {
        /// <summary>
        /// Names can be bound directly or taken from a piped object's ResourceName or Name
        /// property; ProcessRecord runs once for each pipeline record.
        /// </summary>
        [Parameter(Position = 0, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true), Alias(new string[] { "Name" })]
        public string[] ResourceName { get; set; }

        private ResourceCrypto crypto = new ResourceCrypto();
        private WmiService _wmi = new WmiService();

        protected override void ProcessRecord()
        {
            // With no ResourceName given, names is null and every MetroCluster resource is listed.
            IEnumerable<MSCluster_Resource> results = this.GetClusterResources(this.ResourceName);
            foreach (var resource in results)
            {
                this.WriteObject(this.GetMCParameters(resource));
            }
        }

        internal IEnumerable<MSCluster_Resource> GetClusterResources(string[] names)
        {
            // Both sides are upper-cased, so "sql-mc" matches a resource named "SQL-MC". When
            // names is null, upperNames is null too, but the filter never reads it because the
            // null check short-circuits first.
            IEnumerable<string> upperNames = names?.Select(name => name.ToUpper());
            IEnumerable<MSCluster_Resource> resources = _wmi.GetResourcesByType("MetroCluster Resource");
            // Where is deferred, so the name filter runs only as the caller enumerates the result.
            return resources.Where(res => names == null || upperNames.Contains(res.Name.ToUpper()));
        }

        internal MetroClusterParameters GetMCParameters(MSCluster_Resource resource)
        {
            return new MetroClusterParameters
            {
                ResourceName = resource.Name,
                PrimaryHostname = this.getStringProperty(resource, "Primary Controller"),
                PrimaryCredential = this.getCredential(resource, "Primary Controller Username", "Primary Controller Password"),
                PrimaryRequireSSL = this.getBool(resource, "Primary Controller Require SSL"),

                SecondaryHostname = this.getStringProperty(resource, "Secondary Controller"),
                SecondaryCredential = this.getCredential(resource, "Secondary Controller Username", "Secondary Controller Password"),
                SecondaryRequireSSL = this.getBool(resource, "Secondary Controller Require SSL"),
            };
        }

        /// <summary>
        /// A missing property, or text that bool.TryParse rejects such as "yes" or "1", gives
        /// false. "True" and "false" parse in any letter case.
        /// </summary>
        private bool getBool(MSCluster_Resource res, string key)
        {
            string value = this.getStringProperty(res, key);
            bool result = false;
            if (value != null)
            {
                bool.TryParse(value, out result);
            }
            return result;
        }

        /// <summary>
        /// Returns null whenever no username is stored, even if a password is stored, so callers
        /// must handle a null credential. An empty stored password becomes an empty SecureString
        /// and the decryptor is not called.
        /// </summary>
        private PSCredential getCredential(MSCluster_Resource res, string userKey, string passwordKey)
        {
            string user = this.getStringProperty(res, userKey) ?? "";
            string encryptedPass = this.getStringProperty(res, passwordKey) ?? "";
            if (user == "")
                return null;

            string passClear = encryptedPass != "" ? this.crypto.ToClearText(encryptedPass) : "";
            return new PSCredential(user, GetSecureString(passClear));

        }

        /// <summary>
        /// Copies the text one char at a time into a SecureString and seals it read-only before
        /// PSCredential receives it. Null input gives an empty string.
        /// </summary>
        private static System.Security.SecureString GetSecureString(string passClear)
        {
            var secureString = new System.Security.SecureString();
            string clearText = passClear ?? "";
            for (int i = 0; i < clearText.Length; i++)
            {
                secureString.AppendChar(clearText[i]);
            }
            secureString.MakeReadOnly();
            return secureString;
        }

        private string getStringProperty(MSCluster_Resource res, string propertyKey)
        {
            // The cast assumes every private property is stored as a string; a different type
            // throws InvalidCastException. A property the resource does not hold reads as null.
            try
            {
                return (string)res.GetPrivateProperty(propertyKey);
            }
            catch (ManagementException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Data carrier written to the pipeline by Get-MetroClusterResource and accepted as InputObject
    /// by Test-MetroClusterResource. A null credential means no username was stored.
    /// </summary>
    public class MetroClusterParameters
    {
        public string ResourceName { get; set; }

        public string PrimaryHostname { get; set; }

        public PSCredential PrimaryCredential { get; set; }

        public bool PrimaryRequireSSL { get; set; }

        public string SecondaryHostname { get; set; }

        public PSCredential SecondaryCredential { get; set; }

        public bool SecondaryRequireSSL { get; set; }
    }
}
