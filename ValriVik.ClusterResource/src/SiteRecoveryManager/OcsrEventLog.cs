using System;
using System.Diagnostics;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    /// <summary>
    /// Writes the snap-in's messages to the application event log under the given source. A
    /// message without arguments is written as it is (callers pass exception text), and logging
    /// never throws.
    /// </summary>
    public class OcsrEventLog : ILog
    {
        private readonly string _eventSource;

        public OcsrEventLog(string eventSource)
        {
            _eventSource = eventSource;
        }

        public void Log(ResourceLogLevel level, string eventFormat, params object[] args)
        {
            try
            {
                string message = args == null || args.Length == 0 ? eventFormat : String.Format(eventFormat, args);
                Trace.WriteLine(_eventSource + ": " + message);
                EventLog.WriteEntry(_eventSource, message, level >= ResourceLogLevel.Error ? EventLogEntryType.Error
                    : level == ResourceLogLevel.Warning ? EventLogEntryType.Warning : EventLogEntryType.Information);
            }
            catch (Exception)
            {
                // The event log may be missing or closed to this user; the console goes on without it.
            }
        }

        public void Debug(string eventFormat, params object[] args)
        {
            Log(ResourceLogLevel.Debug, eventFormat, args);
        }

        public void Error(string eventFormat, params object[] args)
        {
            Log(ResourceLogLevel.Error, eventFormat, args);
        }

        public void Warning(string eventFormat, params object[] args)
        {
            Log(ResourceLogLevel.Warning, eventFormat, args);
        }

        public void Info(string eventFormat, params object[] args)
        {
            Log(ResourceLogLevel.Information, eventFormat, args);
        }
    }
}
