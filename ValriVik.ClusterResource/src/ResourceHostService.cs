using System;
using System.Diagnostics;
using ValriVik.ClusterResource;

unsafe class ResourceHostService : IResourceHostService
{
    /// <summary>
    /// Initialize the internal event log
    /// </summary>
    /// <param name="hResourceHandleIn">Handle to resource</param>
    public ResourceHostService(void* hResourceHandleIn, string resName, string resTypeName)
    {
        string singleLogName = null;

        _hResourceHandle = hResourceHandleIn;
        _ResourceName = resName;
        _ResourceTypeName = resTypeName;

        try
        {
            // An event source can be registered to only one log; if the resource type name is
            // already a source under another log, it is removed so it can be recreated under the
            // site-recovery log.
            singleLogName = EventLog.LogNameFromSourceName(resTypeName, ".");
            if (!String.IsNullOrEmpty(singleLogName) && singleLogName != CLUSTER_LOG_NAME)
            {
                EventLog.DeleteEventSource(resTypeName);
            }

            // Runs after the delete so a source just removed, or never registered, is created
            // under CLUSTER_LOG_NAME.
            if (!EventLog.SourceExists(resTypeName))
            {
                EventLog.CreateEventSource(resTypeName, CLUSTER_LOG_NAME);
            }

            _EventLog = new EventLog(CLUSTER_LOG_NAME, ".", resTypeName);
        }

        catch (Exception ex)
        {
            Trace.WriteLine("Unable to create event source: " + CLUSTER_LOG_NAME + " - " + resTypeName);
            Trace.WriteLine("Exception " + ex.ToString());
        }
    }

    /// <summary>
    /// Central log function for all logging within the host and managed
    /// resource.  Using clr build in logging methods should be avoided.
    /// </summary>
    /// <param name="hResourceHandleIn">Handle to resource</param>
    /// <param name="level">Logging Level</param>
    /// <param name="logFormat">Logging format</param>
    /// <param name="args">Logging arguments</param>
    public static void Log(void* hResourceHandleIn, ResourceLogLevel level, string logFormat, params object[] args)
    {
        // Throws FormatException when the placeholders in logFormat exceed the supplied args.
        string outputString = String.Format(logFormat, args);
        Trace.WriteLine(outputString);
        // The same text goes to the trace output and the cluster log for this resource handle.
        ResourceMonitorCallbacks.WriteToClusterLog(hResourceHandleIn, level, outputString);       
    }

    public void Log(ResourceLogLevel level, string eventFormat, params object[] Args)
    {
        Log(_hResourceHandle, level, eventFormat, Args);
    }

    public void Debug(string eventFormat, params object[] Args)
    {
        Log(ResourceLogLevel.Debug, eventFormat, Args);
    }

    public void Info(string eventFormat, params object[] Args)
    {
        Log(ResourceLogLevel.Information, eventFormat, Args);
    }

    public void Warning(string eventFormat, params object[] Args)
    {
        Log(ResourceLogLevel.Warning, eventFormat, Args);
    }

    public void Error(string eventFormat, params object[] Args)
    {
        Log(ResourceLogLevel.Error, eventFormat, Args);
    }

    /// <summary>
    /// Reports the resource's state to the cluster; the values of ResourceState are the cluster's own.
    /// </summary>
    public ResourceExitState SetResourceStatus(ResourceState state, int checkPoint = 0)
    {
        ResApi.RESOURCE_STATUS status = new ResApi.RESOURCE_STATUS();
        status.ResourceState = (ValriVik.HostUtilities.ClusApi.CLUSTER_RESOURCE_STATE)state;
        status.CheckPoint = (uint)checkPoint;
        return (ResourceExitState)ResourceMonitorCallbacks.SetResourceStatus(_hResourceHandle, &status);
    }

    void* _hResourceHandle;
    string _ResourceName;
    string _ResourceTypeName;
    EventLog _EventLog;
    static string CLUSTER_LOG_NAME = "OnCommand Site Recovery";
}
