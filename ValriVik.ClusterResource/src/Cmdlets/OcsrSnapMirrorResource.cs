/*
 * Builds a PowerShell view of a SnapMirror cluster resource from its private cluster properties,
 * reading the two storage paths, RPO, schedule and preferred-owners flag by exact property name.
 */
using System;
using System.Collections.Generic;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource.Cmdlets
{
    public class OcsrSnapMirrorResource
    {
        public string ResourceName;
        public string SnapMirrorLocation1;
        public string SnapMirrorLocation2;
        public int RpoMinutes;
        public string SnapMirrorSchedule;
        public bool SetPreferredOwners = true; 
        
        public OcsrSnapMirrorResource() { }

        internal OcsrSnapMirrorResource(string name, IList<ClusterProperty> properties) : this()
        {
            ResourceName = name;
            foreach (ClusterProperty prop in properties)
            {
                // A property that fails to convert is skipped without error. For example,
                // RPOMinutes "abc" makes Convert.ToInt32 throw, RpoMinutes stays 0, and the
                // remaining properties still load.
                try
                {
                    LoadValueFromProperty(prop);
                }
                catch
                {
                }
            }
        }

        private void LoadValueFromProperty(ClusterProperty prop)
        {
            string value = prop.Value.ToString();
            switch (prop.Name)
            {
                case "StoragePath1":
                    this.SnapMirrorLocation1 = value;
                    break;
                case "StoragePath2":
                    this.SnapMirrorLocation2 = value;
                    break;
                case "RPOMinutes":
                    this.RpoMinutes = Convert.ToInt32(value);
                    break;
                case "Schedule":
                    this.SnapMirrorSchedule = value;
                    break;
                case "SetPreferredOwners":
                    SetPreferredOwners = GetBoolValue(prop);
                    break;
            }
        }
        /// <summary>
        /// Same first-letter rule as the MetroCluster view: a value starting with "t" or "y" in any
        /// case reads as true, and anything else that is not empty reads as false.
        /// </summary>
        private bool GetBoolValue(ClusterProperty prop, bool defaultValue = false)
        {
            var value = prop.Value.ToString().ToLower();
            if (string.IsNullOrEmpty(value)) return defaultValue;
            return value.StartsWith("t") || value.StartsWith("y");
        }
    }
}
