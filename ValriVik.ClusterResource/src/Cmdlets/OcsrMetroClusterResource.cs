/*
 * Builds a PowerShell view of a MetroCluster cluster resource from its private cluster properties,
 * matching property names exactly and ignoring any it does not know.
 */
using System.Collections.Generic;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource.Cmdlets
{
    public class OcsrMetroClusterResource
    {
        public string ResourceName;
        public string PrimaryControllerName;
        public bool RestartFailedCsvs;
        /// <summary>
        /// Stays true when the SetPreferredOwners property is absent; a property that is present
        /// but empty reads as false.
        /// </summary>
        public bool SetPreferredOwners = true; 

        public OcsrMetroClusterResource() { }

        internal OcsrMetroClusterResource(string name, IList<ClusterProperty> properties)
            : this()
        {
            ResourceName = name;
            foreach (ClusterProperty prop in properties)
            {
                switch (prop.Name)
                {
                    case "Primary Controller":
                        PrimaryControllerName = prop.Value.ToString();
                        break;
                    case "Restart Failed CSVs":
                        RestartFailedCsvs = GetBoolValue(prop);
                        break;
                    case "SetPreferredOwners":
                        SetPreferredOwners = GetBoolValue(prop);
                        break;
                }
            }
        }


        /// <summary>
        /// Only the first letter after lower-casing counts: "True" and "yes" give true, while
        /// "False", "0" and "1" give false.
        /// </summary>
        private bool GetBoolValue(ClusterProperty prop, bool defaultValue=false)
        {
            var value = prop.Value.ToString().ToLower();
            if (string.IsNullOrEmpty(value)) return defaultValue;
            return value.StartsWith("t") || value.StartsWith("y");
        }
    }
}
