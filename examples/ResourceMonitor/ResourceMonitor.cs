/*
 * Drives a resource DLL the way the cluster's resource monitor would. The constructor finds the
 * named resource, calls ResourceHarness.Startup with two callbacks and copies out the function
 * table it returns; each public method then turns one table entry into a delegate and calls it.
 * Open must run first, because the other per-resource routines get the id it returns. Every state,
 * whether set here or reported back through SetResourceStatus, passes through Report, which stores
 * it, writes it into the cluster resource and logs it. Online blocks on an event that the callback
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using ValriVik.ClusterResource;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource.Examples
{
    /// <summary>
    /// Plays the cluster's resource monitor for one resource of the stand-in cluster: calls the
    /// resource DLL's Startup, then each routine of the function table it hands back, prints the log
    /// lines and the states the resource reports, and writes those states into the cluster.
    /// </summary>
    public unsafe class ResourceMonitor
    {
        private const uint ERROR_IO_PENDING = 997;
        private const uint CLUSCTL_RESOURCE_SET_PRIVATE_PROPERTIES = 0x01400086;

        /// <summary>
        /// These delegates are kept in fields so they stay reachable while native code holds the
        /// function pointers made from them; if a delegate were collected, its pointer would
        /// dangle.
        /// </summary>
        private readonly ResApi.PSET_RESOURCE_STATUS_ROUTINE _setResourceStatus;
        private readonly ResApi.PLOG_EVENT_ROUTINE _logEvent;
        private readonly ResApi.CLRES_FUNCTION_TABLE _table;
        private readonly HostUtilities.ClusApi.Resource _resource;
        /// <summary>
        /// SetResourceStatus sets this after each report, and Online waits on it; because it resets
        /// automatically, a report that arrives before the wait still releases the wait once.
        /// </summary>
        private readonly AutoResetEvent _reported = new AutoResetEvent(false);
        /// <summary>
        /// Null until Open succeeds and null again after Close; the routines receive it unchanged.
        /// </summary>
        private ResApi.ResourceEntryStruct* _resourceId;
        private CLUSTER_RESOURCE_STATE _state;

        public ResourceMonitor(string resourceName)
        {
            Cluster cluster = Cluster.Open();
            if (cluster == null)
            {
                throw new ApplicationException("No cluster is running: OCSR_CLUSTER_STATE names no state file");
            }
            _resource = cluster.GetResource(resourceName);
            if (_resource == null)
            {
                throw new ApplicationException("No resource named " + resourceName);
            }
            _setResourceStatus = SetResourceStatus;
            _logEvent = LogEvent;
            IntPtr table;
            // Startup writes the address of its function table into table; any non-zero status
            // aborts construction.
            uint status = ResourceHarness.Startup(_resource.TypeName, 0x100, 0x100,
                Marshal.GetFunctionPointerForDelegate(_setResourceStatus), Marshal.GetFunctionPointerForDelegate(_logEvent), &table);
            if (status != 0)
            {
                throw new ApplicationException(string.Format("Startup of resource type {0} failed with {1}", _resource.TypeName, status));
            }
            _table = (ResApi.CLRES_FUNCTION_TABLE)Marshal.PtrToStructure(table, typeof(ResApi.CLRES_FUNCTION_TABLE));
        }

        /// <summary>
        /// Every line the resource logged, and every state it reported.
        /// </summary>
        public List<string> Output { get; } = new List<string>();

        public bool Open()
        {
            _resourceId = Routine<ResApi.POPEN_ROUTINE>(_table.Open)(_resource.Name, IntPtr.Zero, new IntPtr(1));
            return _resourceId != null;
        }

        /// <summary>
        /// Online returns at once with ERROR_IO_PENDING; the outcome arrives through SetResourceStatus.
        /// </summary>
        public CLUSTER_RESOURCE_STATE Online()
        {
            // Reporting pending first makes the wait condition below true and puts the cluster
            // resource into a pending state before the routine runs.
            _state = CLUSTER_RESOURCE_STATE.ClusterResourceOnlinePending;
            Report(_state);
            if (Routine<ResApi.PONLINE_ROUTINE>(_table.Online)(_resourceId, IntPtr.Zero) == ERROR_IO_PENDING)
            {
                // The pending states are those at or above ClusterResourcePending. The loop waits
                // until a callback reports some other state, or until five minutes pass with no
                // report. For example, a callback that reports Online sets _state and the event,
                // the condition fails, and Online is returned. After a timeout the last state,
                // possibly still pending, is returned. Any return code other than ERROR_IO_PENDING
                // skips the wait and is discarded.
                while (_state >= CLUSTER_RESOURCE_STATE.ClusterResourcePending && _reported.WaitOne(TimeSpan.FromMinutes(5)))
                {
                }
            }
            return _state;
        }

        public bool LooksAlive()
        {
            return Alive(Routine<ResApi.PLOOKS_ALIVE_ROUTINE>(_table.LooksAlive)(_resourceId));
        }

        public bool IsAlive()
        {
            return Alive(Routine<ResApi.PIS_ALIVE_ROUTINE>(_table.IsAlive)(_resourceId));
        }

        public uint Offline()
        {
            // Offline is reported whatever status the routine returns; the status only goes back
            // to the caller.
            uint status = Routine<ResApi.POFFLINE_ROUTINE>(_table.Offline)(_resourceId);
            Report(CLUSTER_RESOURCE_STATE.ClusterResourceOffline);
            return status;
        }

        public void Terminate()
        {
            Routine<ResApi.PTERMINATE_ROUTINE>(_table.Terminate)(_resourceId);
            Report(CLUSTER_RESOURCE_STATE.ClusterResourceOffline);
        }

        public void Close()
        {
            Routine<ResApi.PCLOSE_ROUTINE>(_table.Close)(_resourceId);
            _resourceId = null;
        }

        /// <summary>
        /// Sets private properties the way the cluster does: a property list through ResourceControl.
        /// </summary>
        public uint SetPrivateProperties(IDictionary<string, string> properties)
        {
            byte[] list = PropertyList(properties);
            fixed (byte* buffer = list)
            {
                uint bytesReturned;
                return Routine<ResApi.PRESOURCE_CONTROL_ROUTINE>(_table.ResourceControl)(_resourceId, (CLUSCTL_RESOURCE_CODES)CLUSCTL_RESOURCE_SET_PRIVATE_PROPERTIES,
                    (IntPtr)buffer, (uint)list.Length, IntPtr.Zero, 0, out bytesReturned);
            }
        }

        public uint ResourceTypeControl(uint controlCode)
        {
            uint bytesReturned;
            // This passes the type name, not a resource id, so it works before Open and after
            // Close.
            return Routine<ResApi.PRESOURCE_TYPE_CONTROL_ROUTINE>(_table.ResourceTypeControl)(_resource.TypeName, (CLUSCTL_RESOURCE_TYPE_CODES)controlCode,
                IntPtr.Zero, 0, IntPtr.Zero, 0, out bytesReturned);
        }

        private bool Alive(bool alive)
        {
            if (!alive)
            {
                Report(CLUSTER_RESOURCE_STATE.ClusterResourceFailed);
            }
            return alive;
        }

        private uint SetResourceStatus(IntPtr resourceHandle, ResApi.RESOURCE_STATUS* status)
        {
            // Report sets _state before the event is signalled, so the Online loop sees the new
            // state as soon as it wakes. Continue is always returned.
            Report(status->ResourceState);
            _reported.Set();
            return (uint)ResourceExitState.ResourceExitStateContinue;
        }

        private void LogEvent(IntPtr resourceHandle, ResApi.LOG_LEVEL logLevel, string formatString, params object[] formatArgs)
        {
            // Only the level and the raw format string are written; formatArgs and the handle are
            // not used.
            Write(logLevel + ": " + formatString);
        }

        private void Report(CLUSTER_RESOURCE_STATE state)
        {
            _state = state;
            _resource.SetState(state);
            Write("state: " + state);
        }

        private void Write(string line)
        {
            // Callbacks can call Write from other threads, so additions to Output take a lock.
            lock (Output)
            {
                Output.Add(line);
            }
            Console.WriteLine(line);
        }

        private static T Routine<T>(IntPtr routine)
        {
            // The cast goes through object because T has no delegate constraint.
            return (T)(object)Marshal.GetDelegateForFunctionPointer(routine, typeof(T));
        }

        /// <summary>
        /// A count, then per property its name, its value as a string and an end mark; each entry
        /// a syntax, a length and data padded to four bytes.
        /// </summary>
        private static byte[] PropertyList(IDictionary<string, string> properties)
        {
            var list = new List<byte>(BitConverter.GetBytes(properties.Count));
            foreach (KeyValuePair<string, string> property in properties)
            {
                Entry(list, 0x00040003, property.Key);
                Entry(list, 0x00010003, property.Value);
                list.AddRange(BitConverter.GetBytes(0));
            }
            return list.ToArray();
        }

        private static void Entry(List<byte> list, uint syntax, string text)
        {
            // The text gets a terminating null and is encoded as UTF-16; the length field counts
            // those bytes but not the padding. For example, "Path" becomes 5 characters, which is
            // 10 bytes, a length of 10 and (4 - 10 % 4) % 4 = 2 padding bytes, 20 bytes in all.
            // The outer % 4 keeps data that is already 8 bytes long from getting 4 more.
            byte[] data = Encoding.Unicode.GetBytes(text + "\0");
            list.AddRange(BitConverter.GetBytes(syntax));
            list.AddRange(BitConverter.GetBytes(data.Length));
            list.AddRange(data);
            list.AddRange(new byte[(4 - data.Length % 4) % 4]);
        }
    }
}
