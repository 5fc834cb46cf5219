namespace ValriVik.ClusterResource
{
    /// <summary>
    /// What happened when a resource exits.
    /// </summary>
    public enum ResourceExitState
    {
        ResourceExitStateContinue,
        ResourceExitStateTerminate
    }

    /// <summary>
    /// List of resource logging levels.
    /// </summary>
    public enum ResourceLogLevel
    {
        /// <summary>
        /// Members are ordered from least to most severe.
        /// </summary>
        Debug,
        Information,
        Warning,
        Error,
        Severe
    }

    /// <summary>
    /// List of possible resource states.
    /// </summary>
    public enum ResourceState
    {
        /// <summary>
        /// Pending states have the 128 bit set: OnlinePending is 129 and OfflinePending is 130.
        /// </summary>
        Unknown = -1,
        Inherited = 0,
        Initializing = 1,
        Online = 2,
        Offline = 3,
        Failed = 4,
        /// <summary>
        /// Values 0 to 4 and 128 to 130 are fixed numbers, so keep them unchanged.
        /// </summary>
        Pending = 128,
        OnlinePending = 129,
        OfflinePending = 130
    }
}
