/*
 * Exception for refusing an automatic failover because of replication lag. The two-argument
 * constructor reports the measured lag against the RPO in minutes. The one-argument form covers
 * lag that is unknown or too high.
 */
using System;
namespace ValriVik.ClusterResource.SnapMirror
{
    public class RpoExceededException : ApplicationException
    {
        public RpoExceededException(int rpoMinutes, TimeSpan lag)
            : base(string.Format("Unable to perform automatic failover because last replication lag ({0}) exceeds RPO requirement ({1} minutes).", lag, rpoMinutes))
        { }

        public RpoExceededException(int rpoMinutes)
            : base(string.Format("Unable to perform automatic failover because replication lag cannot be determined or exceeds RPO requirement ({0} minutes).", rpoMinutes))
        { }
    }
}
