/*
 * Connects the cluster resource monitor's native ResApi calls to a managed IResourceType and its
 * resources. The static Startup gets a harness for the named type and keeps it alive in a
 * process-wide dictionary. The instance Startup then checks the version range and builds, once, an
 * unmanaged function table whose entries point at delegates held in fields. Each later call
 * arrives with the resource id that Open returned; the harness turns it back into a ResourceEntry
 * and forwards to the IResource. Exceptions are caught and mapped to status codes, and the Online
 * workers and Terminate coordinate through the entry's ShouldTerminate flag and a table of worker
 * threads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource
{
    /// <summary>
    /// Hands one resource type to the cluster's resource monitor: fills the ResApi function table and
    /// turns each call through it into a call on the type's resources.
    /// </summary>
    public unsafe class ResourceHarness
    {
        /// <summary>
        /// Win32 status codes returned through the function table; the entry points catch
        /// exceptions and answer with one of these.
        /// </summary>
        private const uint ERROR_SUCCESS = 0;
        private const uint ERROR_INVALID_FUNCTION = 1;
        private const uint ERROR_INVALID_DATA = 13;
        private const uint ERROR_MOD_NOT_FOUND = 126;
        private const uint ERROR_IO_PENDING = 997;
        private const uint ERROR_REVISION_MISMATCH = 1306;
        /// <summary>
        /// The only ResApi version offered. Startup refuses whenever it falls outside the monitor's
        /// min to max range.
        /// </summary>
        private const uint CLRES_VERSION_V1_00 = 0x100;

        /// <summary>
        /// Resource control codes and property list syntax values, as clusapi.h defines them.
        /// </summary>
        private const uint CLUSCTL_RESOURCE_VALIDATE_PRIVATE_PROPERTIES = 0x01000089;
        private const uint CLUSCTL_RESOURCE_SET_PRIVATE_PROPERTIES = 0x01400086;
        private const uint CLUSPROP_SYNTAX_ENDMARK = 0;
        private const uint CLUSPROP_SYNTAX_NAME = 0x00040003;
        private const uint CLUSPROP_SYNTAX_LIST_VALUE_DWORD = 0x00010002;

        /// <summary>
        /// The monitor's callbacks, which ResourceHostService reaches through ResourceMonitorCallbacks.
        /// </summary>
        internal static ResApi.PSET_RESOURCE_STATUS_ROUTINE SetResourceStatusRoutine;
        /// <summary>
        /// Static, so every harness constructor overwrites both. All resource types in the process
        /// share the routines given last.
        /// </summary>
        internal static ResApi.PLOG_EVENT_ROUTINE LogEventRoutine;

        /// <summary>
        /// Harnesses handed out by Startup live as long as the process, and with them the delegates
        /// behind the function table.
        /// </summary>
        private static readonly Dictionary<string, ResourceHarness> _harnesses = new Dictionary<string, ResourceHarness>(StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// The delegates live in fields so that the function pointers made from them in Startup
        /// stay valid; a collected delegate would leave a dangling pointer in the table.
        /// </summary>
        private readonly ResApi.POPEN_ROUTINE _open;
        private readonly ResApi.PCLOSE_ROUTINE _close;
        private readonly ResApi.PONLINE_ROUTINE _online;
        private readonly ResApi.POFFLINE_ROUTINE _offline;
        private readonly ResApi.PTERMINATE_ROUTINE _terminate;
        private readonly ResApi.PLOOKS_ALIVE_ROUTINE _looksAlive;
        private readonly ResApi.PIS_ALIVE_ROUTINE _isAlive;
        private readonly ResApi.PRESOURCE_CONTROL_ROUTINE _resourceControl;
        private readonly ResApi.PRESOURCE_TYPE_CONTROL_ROUTINE _resourceTypeControl;
        /// <summary>
        /// Online worker threads by resource handle, so that Terminate can find and join the one
        /// for its resource. Access is locked because Online adds entries and Terminate removes
        /// them.
        /// </summary>
        private readonly Dictionary<IntPtr, Thread> _onlineWorkers = new Dictionary<IntPtr, Thread>();

        public ResourceHarness(IResourceType type, ResApi.PSET_RESOURCE_STATUS_ROUTINE setResourceStatus, ResApi.PLOG_EVENT_ROUTINE logEvent)
        {
            ResourceType = type;
            SetResourceStatusRoutine = setResourceStatus;
            LogEventRoutine = logEvent;
            // Method group conversions create each delegate once per harness; Startup marshals
            // these same instances.
            _open = Open;
            _close = Close;
            _online = Online;
            _offline = Offline;
            _terminate = Terminate;
            _looksAlive = LooksAlive;
            _isAlive = IsAlive;
            _resourceControl = ResourceControl;
            _resourceTypeControl = ResourceTypeControl;
        }

        public IResourceType ResourceType { get; private set; }

        public IntPtr FunctionTable { get; private set; }

        /// <summary>
        /// The managed half of the DLL's Startup export.
        /// </summary>
        public static uint Startup(string resourceType, uint minVersionSupported, uint maxVersionSupported, IntPtr setResourceStatus, IntPtr logEvent, IntPtr* functionTable)
        {
            // The harness comes from ResourceStore with the monitor's raw callback pointers. It is
            // stored in _harnesses before the table is built, so it stays reachable for as long as
            // the table is used.
            ResourceHarness harness = ResourceStore.Instance.GetResourceHarness(resourceType, setResourceStatus, logEvent);
            lock (_harnesses)
            {
                // Type names compare ignoring case, so a repeat Startup for the same type in any
                // case overwrites the entry.
                _harnesses[resourceType] = harness;
            }
            return harness.Startup(minVersionSupported, maxVersionSupported, functionTable);
        }

        public uint Startup(uint minVersionSupported, uint maxVersionSupported, IntPtr* functionTable)
        {
            // With no type to serve, this fails with ERROR_MOD_NOT_FOUND and leaves *functionTable
            // unwritten.
            if (ResourceType == null)
            {
                return ERROR_MOD_NOT_FOUND;
            }
            // For example, a monitor range of 0x100 to 0x100 passes. A minimum of 0x200 fails,
            // because 0x100 < 0x200.
            if (CLRES_VERSION_V1_00 < minVersionSupported || CLRES_VERSION_V1_00 > maxVersionSupported)
            {
                return ERROR_REVISION_MISMATCH;
            }
            // The table is built only on the first successful call; later calls hand back the same
            // pointer.
            if (FunctionTable == IntPtr.Zero)
            {
                var table = new ResApi.CLRES_FUNCTION_TABLE();
                table.Init();
                table.Open = Marshal.GetFunctionPointerForDelegate(_open);
                table.Close = Marshal.GetFunctionPointerForDelegate(_close);
                table.Online = Marshal.GetFunctionPointerForDelegate(_online);
                table.Offline = Marshal.GetFunctionPointerForDelegate(_offline);
                table.Terminate = Marshal.GetFunctionPointerForDelegate(_terminate);
                table.LooksAlive = Marshal.GetFunctionPointerForDelegate(_looksAlive);
                table.IsAlive = Marshal.GetFunctionPointerForDelegate(_isAlive);
                table.ResourceControl = Marshal.GetFunctionPointerForDelegate(_resourceControl);
                table.ResourceTypeControl = Marshal.GetFunctionPointerForDelegate(_resourceTypeControl);
                // sizeof on the struct needs this class's unsafe context. StructureToPtr gets
                // fDeleteOld false because the freshly allocated block holds no earlier structure
                // to release.
                FunctionTable = Marshal.AllocHGlobal(sizeof(ResApi.CLRES_FUNCTION_TABLE));
                Marshal.StructureToPtr(table, FunctionTable, false);
            }
            *functionTable = FunctionTable;
            return ERROR_SUCCESS;
        }

        private ResApi.ResourceEntryStruct* Open(string resourceName, IntPtr resourceKey, IntPtr resourceHandle)
        {
            try
            {
                // Each resource gets its own ResourceHostService, bound to the monitor's handle,
                // the resource name and the type name; the resource logs and reports status
                // through it.
                IResource resource = ResourceType.Create(resourceName, new ResourceHostService((void*)resourceHandle, resourceName, ResourceType.Name));
                // The resource starts with the private properties the cluster holds for it.
                var clusterResource = Cluster.Open().GetResource(resourceName);
                foreach (ClusterProperty property in clusterResource.GetPrivateProperties())
                {
                    // Every value is stored as text via Convert.ToString. Names key the Properties
                    // map, so a repeated name keeps its last value.
                    resource.Properties[property.Name] = new ResourceProperty { Name = property.Name, Value = Convert.ToString(property.Value) };
                }
                resource.Open();
                // The entry ties the handle to the resource. Its UnmanagedEntry pointer becomes
                // the id the monitor passes to every later call, until Close disposes it.
                return new ResApi.ResourceEntry(resourceHandle, resource).UnmanagedEntry;
            }
            catch (Exception ex)
            {
                ResourceHostService.Log((void*)resourceHandle, ResourceLogLevel.Error, "Unable to open resource {0}: {1}", resourceName, ex.Message);
                // Null tells the monitor that Open failed. The error goes out through the static
                // Log, which needs only the raw handle.
                return null;
            }
        }

        private void Close(ResApi.ResourceEntryStruct* resourceId)
        {
            // The resource's Close runs before Dispose, because disposing ends the entry that the
            // id points at.
            ResApi.ResourceEntry entry = resourceId->ToResourceEntry();
            entry.Resource.Close();
            entry.Dispose();
        }

        /// <summary>
        /// Brings the resource online on a worker, which reports the outcome through the monitor's
        /// SetResourceStatus; the monitor hears ERROR_IO_PENDING at once.
        /// </summary>
        private uint Online(ResApi.ResourceEntryStruct* resourceId, IntPtr eventHandle)
        {
            ResApi.ResourceEntry entry = resourceId->ToResourceEntry();
            IResource resource = entry.Resource;
            // Cleared so that a Terminate from an earlier attempt doesn't silence this attempt's
            // report.
            entry.ShouldTerminate = false;
            var worker = new Thread(() =>
            {
                // Starts as Failed, so a false Initialize or an exception is reported as failure.
                ResourceState state = ResourceState.Failed;
                try
                {
                    if (resource.Initialize())
                    {
                        state = resource.Online();
                    }
                }
                catch (Exception ex)
                {
                    resource.HostService.Error("Online failed: {0}", ex.Message);
                }
                // After Terminate, the worker's late result is dropped, so a terminated resource
                // isn't reported with it afterwards.
                if (!entry.ShouldTerminate)
                {
                    resource.HostService.SetResourceStatus(state);
                }
            });
            // A background thread, so a hung Online doesn't keep the process alive.
            worker.IsBackground = true;
            lock (_onlineWorkers)
            {
                // A second Online for the same handle replaces the stored thread; Terminate joins
                // only the latest one.
                _onlineWorkers[entry.ResourceHandle] = worker;
            }
            worker.Start();
            return ERROR_IO_PENDING;
        }

        private uint Offline(ResApi.ResourceEntryStruct* resourceId)
        {
            IResource resource = resourceId->ToResourceEntry().Resource;
            try
            {
                resource.Offline();
                return ERROR_SUCCESS;
            }
            catch (Exception ex)
            {
                resource.HostService.Error("Offline failed: {0}", ex.Message);
                return ERROR_INVALID_FUNCTION;
            }
        }

        /// <summary>
        /// Stops the resource at once, and waits a while for an Online worker to give up.
        /// </summary>
        private void Terminate(ResApi.ResourceEntryStruct* resourceId)
        {
            ResApi.ResourceEntry entry = resourceId->ToResourceEntry();
            // Set first, so a worker that finishes during Terminate skips its status report.
            entry.ShouldTerminate = true;
            try
            {
                entry.Resource.Terminate();
            }
            catch (Exception ex)
            {
                entry.Resource.HostService.Error("Terminate failed: {0}", ex.Message);
            }
            Thread worker;
            lock (_onlineWorkers)
            {
                // Removing the entry means a later Terminate finds no worker and returns without
                // waiting.
                _onlineWorkers.TryGetValue(entry.ResourceHandle, out worker);
                _onlineWorkers.Remove(entry.ResourceHandle);
            }
            if (worker != null)
            {
                // Waits at most 30 seconds. A worker still running after that keeps going in the
                // background, with its report blocked by ShouldTerminate.
                worker.Join(TimeSpan.FromSeconds(30));
            }
        }

        private bool LooksAlive(ResApi.ResourceEntryStruct* resourceId)
        {
            return Alive(resourceId->ToResourceEntry().Resource, resource => resource.LooksAlive());
        }

        private bool IsAlive(ResApi.ResourceEntryStruct* resourceId)
        {
            return Alive(resourceId->ToResourceEntry().Resource, resource => resource.IsAlive());
        }

        private static bool Alive(IResource resource, Func<IResource, bool> check)
        {
            try
            {
                // Initialize runs before every check. A false Initialize or any exception counts
                // as not alive, so a faulting check reads as a failed resource instead of reaching
                // the monitor.
                return resource.Initialize() && check(resource);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Validates and sets private properties; every other code gets the monitor's default
        /// processing.
        /// </summary>
        private uint ResourceControl(ResApi.ResourceEntryStruct* resourceId, CLUSCTL_RESOURCE_CODES controlCode, IntPtr inBuffer, uint inBufferSize, IntPtr outBuffer, uint outBufferSize, out uint bytesReturned)
        {
            bytesReturned = 0;
            IResource resource = resourceId->ToResourceEntry().Resource;
            // Only the validate and set private properties codes are handled here.
            if ((uint)controlCode != CLUSCTL_RESOURCE_VALIDATE_PRIVATE_PROPERTIES && (uint)controlCode != CLUSCTL_RESOURCE_SET_PRIVATE_PROPERTIES)
            {
                return ERROR_INVALID_FUNCTION;
            }
            try
            {
                IList<ResourceProperty> properties = ReadPropertyList(inBuffer, inBufferSize);
                // Set runs the same validation first, so properties that fail it are never
                // written.
                if (!resource.ValidateProperties(properties))
                {
                    return ERROR_INVALID_DATA;
                }
                if ((uint)controlCode == CLUSCTL_RESOURCE_SET_PRIVATE_PROPERTIES)
                {
                    // Properties go to the cluster one at a time and then to the live resource. A
                    // failure partway leaves the earlier ones written and returns
                    // ERROR_INVALID_DATA.
                    var clusterResource = Cluster.Open().GetResource(resource.Name);
                    foreach (ResourceProperty property in properties)
                    {
                        clusterResource.SetPrivateProperty(property.Name, property.Value);
                    }
                    resource.SetProperties(properties);
                }
                return ERROR_SUCCESS;
            }
            catch (Exception ex)
            {
                resource.HostService.Error("Unable to handle control code {0:X}: {1}", (uint)controlCode, ex.Message);
                return ERROR_INVALID_DATA;
            }
        }

        private uint ResourceTypeControl(string resourceTypeName, CLUSCTL_RESOURCE_TYPE_CODES controlCode, IntPtr inBuffer, uint inBufferSize, IntPtr outBuffer, uint outBufferSize, out uint bytesReturned)
        {
            // Type-wide codes go straight to the resource type, which fills bytesReturned itself.
            return ResourceType.ResourceTypeControl((uint)controlCode, inBuffer, inBufferSize, outBuffer, outBufferSize, out bytesReturned);
        }

        /// <summary>
        /// Reads a cluster property list: a count, then per property a name entry, value entries
        /// and an end mark; each entry is a syntax, a length and data padded to four bytes.
        /// </summary>
        internal static IList<ResourceProperty> ReadPropertyList(IntPtr buffer, uint size)
        {
            var properties = new List<ResourceProperty>();
            // Reading starts after the leading 4-byte property count.
            int offset = 4;
            for (int count = Marshal.ReadInt32(buffer); count > 0; count--)
            {
                var property = new ResourceProperty();
                uint syntax;
                while ((syntax = (uint)Marshal.ReadInt32(buffer, offset)) != CLUSPROP_SYNTAX_ENDMARK)
                {
                    int length = Marshal.ReadInt32(buffer, offset + 4);
                    // offset + 8 + length is the end of this entry's data. For example, offset 4
                    // and length 10 need a size of at least 22.
                    if (offset + 8 + length > size)
                    {
                        throw new ArgumentException("The property list is truncated");
                    }
                    IntPtr data = new IntPtr(buffer.ToInt64() + offset + 8);
                    if (syntax == CLUSPROP_SYNTAX_NAME)
                    {
                        property.Name = Marshal.PtrToStringUni(data);
                    }
                    else
                    {
                        // A DWORD is read as unsigned and written as decimal text; any other
                        // syntax is read as a null-terminated UTF-16 string. A later value entry
                        // replaces an earlier one.
                        property.Value = syntax == CLUSPROP_SYNTAX_LIST_VALUE_DWORD ? ((uint)Marshal.ReadInt32(data)).ToString() : Marshal.PtrToStringUni(data);
                    }
                    // Skips the 8-byte header plus the data rounded up to four bytes. Length 10
                    // gives 8 + 12 = 20, and length 12 also gives 20.
                    offset += 8 + ((length + 3) & ~3);
                }
                // Steps past the 4-byte end mark to the next property's first entry.
                offset += 4;
                properties.Add(property);
            }
            return properties;
        }
    }
}
