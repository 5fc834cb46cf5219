using System;
using ValriVik.ClusterResource;

/// <summary>
/// The native side of the resource DLL: hands log lines and status reports to the callbacks the
/// resource monitor gave at Startup.
/// </summary>
unsafe static class ResourceMonitorCallbacks
{
    public static void WriteToClusterLog(void* hResourceHandle, ResourceLogLevel level, string message)
    {
        ResApi.PLOG_EVENT_ROUTINE logEvent = ResourceHarness.LogEventRoutine;
        if (logEvent != null)
        {
            // The cluster log has no debug level, so debug lines go in as information.
            ResApi.LOG_LEVEL logLevel = level <= ResourceLogLevel.Information ? ResApi.LOG_LEVEL.LOG_INFORMATION : (ResApi.LOG_LEVEL)(level - 1);
            logEvent((IntPtr)hResourceHandle, logLevel, message);
        }
    }

    public static uint SetResourceStatus(void* hResourceHandle, ResApi.RESOURCE_STATUS* status)
    {
        ResApi.PSET_RESOURCE_STATUS_ROUTINE setResourceStatus = ResourceHarness.SetResourceStatusRoutine;
        return setResourceStatus == null ? 0 : setResourceStatus((IntPtr)hResourceHandle, status);
    }
}
