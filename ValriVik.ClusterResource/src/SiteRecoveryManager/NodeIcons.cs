namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    /// <summary>
    /// Indexes into the snap-in's image lists, in the order SiteRecoveryManagerSnapIn adds them.
    /// </summary>
    public enum NodeIcons
    {
        ReplicationSite = 2
    }
}
