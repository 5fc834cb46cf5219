using System;
using System.Collections.Generic;

namespace ValriVik.ClusterResource.Config
{
    public interface IConfigLoader
    {
        /// <summary>
        /// Load valriVik cluster resource configuration from a persistent storage
        /// </summary>
        OcsrConfig LoadConfig();
    }

    /// <summary>
    /// Represents a collection key- value pairs organized in a hierarchical structure.
    /// </summary>
    public interface IConfigNode
    {
        /// <summary>
        /// Unlike OpenChildNode, this creates the child node when it does not already exist.
        /// </summary>
        IConfigNode CreateOrOpenChildNode(String name);
        IConfigNode OpenChildNode(String name);

        IEnumerable<KeyValuePair<String, String>> GetValues();
        IEnumerable<String> GetChildNodeNames();

        void SetValue(String name, String value);
        void DeleteChildNode(String name);
    }

    /// <summary>
    /// Describes various management protocols for contacting storage systems.
    /// </summary>
    public enum ManagementProtocol
    {
        /// <summary>
        /// Numeric values are explicit, so stored settings keep their meaning if members are
        /// reordered.
        /// </summary>
        HTTP = 0,
        HTTPS = 1,
        
        //Indicates the resource type should use its default setting.
        Auto = 16,
    }

    public enum SnapMirrorScheduleType
    {
        Async,
        Sync,
        SemiSync
    }
}
