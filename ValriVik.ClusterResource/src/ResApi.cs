/*
 * Declares the native boundary for a cluster resource written in managed code: P/Invoke imports
 * for property handling in ResUtils.DLL plus kernel32's SetLastError, enums and callback delegate
 * signatures, and the structures passed across the boundary. ResourceEntry allocates an unmanaged
 * ResourceEntryStruct in its own buffer and stores a GCHandle to itself inside it. Native code
 * that holds only the struct pointer can then be mapped back to the managed object through
 * ToResourceEntry. CLRES_FUNCTION_TABLE carries function pointers that start out null after Init.
 * Disposing a ResourceEntry frees the handle, clears the struct pointer and closes the parameters
 * key.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource
{
    /// <summary>
    /// Contains delegate and entry point types for Native Unmanaged Call to PowerShell Cmdlet Methods   
    /// </summary>
    public static class ResApi
    {
        #region Imported resutils.dll and kernel32.dll functions

        /// <summary>
        /// Sets the calling thread's Win32 last-error value, which a native caller reads back with
        /// GetLastError.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern void SetLastError(uint errorCode);

        /// <summary>
        /// Fills pOutPropertyList from the property table's values under the key; if the buffer is
        /// too small, cbRequired reports the size needed, so callers can size a buffer and retry.
        /// </summary>
        [DllImport("ResUtils.DLL", SetLastError = true)]
        public static extern unsafe uint ResUtilGetAllProperties(IntPtr hkeyClusterKey, RESUTIL_PROPERTY_ITEM* pPropertyTable, IntPtr pOutPropertyList, uint cbOutPropertyListSize, out uint cbBytesReturned, out uint cbRequired);

        /// <summary>
        /// Reads every private property under the key into a property list, using the same sizing
        /// pattern through pcbRequired.
        /// </summary>
        [DllImport("ResUtils.DLL", SetLastError = true)]
        public static extern uint ResUtilGetPrivateProperties(IntPtr hkeyClusterKey, [Out]IntPtr pOutPropertyList, uint cbOutPropertyListSize, out uint pcbBytesReturned, out uint pcbRequired);

        /// <summary>
        /// Writes the names from the property table as a multi-string, with pcbRequired giving the
        /// size when the buffer is short.
        /// </summary>
        [DllImport("ResUtils.DLL", SetLastError = true)]
        public static extern unsafe uint ResUtilEnumProperties(RESUTIL_PROPERTY_ITEM* pPropertyTable, IntPtr pszOutProperties, uint cbOutPropertiesSize, out uint pcbBytesReturned, out uint pcbRequired);
        
        /// <summary>
        /// Lists the names of the private properties stored under the key, sized the same way.
        /// </summary>
        [DllImport("ResUtils.DLL", SetLastError = true)]
        public static extern uint ResUtilEnumPrivateProperties(IntPtr hkeyClusterKey, IntPtr pszOutProperties, uint cbOutPropertiesSize, out uint pcbBytesReturned, out uint pcbRequired);

        /// <summary>
        /// Writes each value in the input property list into the key.
        /// </summary>
        [DllImport("ResUtils.DLL", SetLastError = true)]
        public static extern uint ResUtilSetPrivatePropertyList(IntPtr hkeyClusterKey, IntPtr pInPropertyList, uint cbInPropertyListSize);

        #endregion

        #region Enums


        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public enum _RESOURCE_EXIT_STATE
        {
            /// <summary>
            /// Values are 0, 1 and 2 by declaration order and must keep that order to match the
            /// native numbering.
            /// </summary>
            ResourceExitStateContinue,
            ResourceExitStateTerminate,
            ResourceExitStateMax
        }
        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public enum LOG_LEVEL
        {
            /// <summary>
            /// Numbered 0 to 3 in declaration order; reordering would change the level a native
            /// caller receives.
            /// </summary>
            LOG_INFORMATION,
            LOG_WARNING,
            LOG_ERROR,
            LOG_SEVERE
        }
        
        #endregion

        #region Delegate types

        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public unsafe delegate ResourceEntryStruct* POPEN_ROUTINE(
            [MarshalAs(UnmanagedType.LPWStr)] string ResourceName,
            IntPtr ResourceHKey,
            IntPtr ResourceHandle);

        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public unsafe delegate void PCLOSE_ROUTINE(ResourceEntryStruct* Resource);

        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public unsafe delegate uint PONLINE_ROUTINE(ResourceEntryStruct* Resource, IntPtr EventHandle);
        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public unsafe delegate uint POFFLINE_ROUTINE(ResourceEntryStruct* Resource);
        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public unsafe delegate void PTERMINATE_ROUTINE(ResourceEntryStruct* Resource);
        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public unsafe delegate bool PLOOKS_ALIVE_ROUTINE(ResourceEntryStruct* Resource);
        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public unsafe delegate bool PIS_ALIVE_ROUTINE(ResourceEntryStruct* Resource);

        /// <summary>
        /// Taken from clusterres.idl
        /// Fourth parameter added to take params array of arguments.
        /// </summary>
        public delegate void PLOG_EVENT_ROUTINE(
            IntPtr ResourceHandle,
            LOG_LEVEL LogLevel,
            [MarshalAs(UnmanagedType.LPWStr)] string FormatString,
            params object[] formatArgs);
        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public unsafe delegate uint PRESOURCE_CONTROL_ROUTINE(
            ResourceEntryStruct* Resource,
            CLUSCTL_RESOURCE_CODES ControlCode,
            IntPtr InBuffer,
            uint InBufferSize,
            IntPtr OutBuffer,
            uint OutBufferSize,
            out uint BytesReturned);
        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public delegate uint PRESOURCE_TYPE_CONTROL_ROUTINE(
            [MarshalAs(UnmanagedType.LPWStr)] string ResourceTypeName,
            CLUSCTL_RESOURCE_TYPE_CODES ControlCode,
            IntPtr InBuffer,
            uint InBufferSize,
            IntPtr OutBuffer,
            uint OutBufferSize,
            out uint BytesReturned);

        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public struct RESOURCE_STATUS
        {
            /// <summary>
            /// Field order and types define the sequential layout that native code reads through a
            /// RESOURCE_STATUS pointer.
            /// </summary>
            public CLUSTER_RESOURCE_STATE ResourceState;
            public UInt32 CheckPoint;
            public UInt32 WaitHint;
            public IntPtr EventHandle;
        };
        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public unsafe delegate uint PSET_RESOURCE_STATUS_ROUTINE(IntPtr ResourceHandle, RESOURCE_STATUS* ResourceStatus);

        /// <summary>
        /// Managed state for one resource, paired with a native-visible ResourceEntryStruct that
        /// lives inside this object's own buffer.
        /// </summary>
        public class ResourceEntry : ValriVik.HostUtilities.SafeBuffer
        {
            /// <summary>
            /// The base allocates exactly sizeof(ResourceEntryStruct) bytes, which is two pointers,
            /// for example 16 bytes in a 64-bit process.
            /// </summary>
            public unsafe ResourceEntry(IntPtr resHandle, IResource resource)
                : base((uint)(sizeof(ResourceEntryStruct)))
            {
                this.UnmanagedEntry = (ResourceEntryStruct*)(void*)Buffer;
                // ResourceId holds the struct's own address, so the id equals the pointer handed
                // to native code.
                this.UnmanagedEntry->ResourceId = Buffer;

                // A normal GCHandle keeps this object alive while native code holds only the raw
                // struct pointer; without it the collector could reclaim the entry.
                _handle = GCHandle.Alloc(this);
                // Stored as an IntPtr so ToResourceEntry can recover this object from the struct
                // alone.
                this.UnmanagedEntry->ResourceGCHandle = GCHandle.ToIntPtr(_handle);

                ResourceHandle = resHandle;
                Resource = resource;
            }

            public unsafe ResourceEntryStruct* UnmanagedEntry { get; set; }

            public IntPtr ResourceHandle { get; set; }
            public IResource Resource { get; set; }
            /// <summary>
            /// A cluster registry key that DisposeManaged closes when it is non-zero.
            /// </summary>
            public IntPtr HKeyParams;
            public bool ShouldTerminate;
            private GCHandle _handle;

            /// <summary>
            /// Steps run in order inside one try; an exception in any step skips the rest and is
            /// only traced, not rethrown.
            /// </summary>
            protected override unsafe void DisposeManaged()
            {
                try
                {
                    base.DisposeManaged();

                    // The IsAllocated check stops a repeated dispose from freeing the handle
                    // twice.
                    if (_handle.IsAllocated)
                        _handle.Free();

                    // Clearing the pointer keeps later reads of UnmanagedEntry from returning the
                    // old buffer address.
                    this.UnmanagedEntry = null;

                    if (HKeyParams != IntPtr.Zero)
                        ClusterInvoke.ClusterRegCloseKey(HKeyParams);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Error disposing resource entry: " + e.ToString());
                }
            }
        }

        #endregion

        #region Callblack Structures

        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public struct ResourceEntryStruct
        {
            /// <summary>
            /// Native-visible layout of two pointer-sized fields, matching the size allocated by
            /// ResourceEntry.
            /// </summary>
            public IntPtr ResourceId;
            public IntPtr ResourceGCHandle;

            /// <summary>
            /// Converts the stored handle back to its target and casts it; once DisposeManaged has
            /// freed the handle, this call is no longer valid.
            /// </summary>
            public ResourceEntry ToResourceEntry()
            {
                return (ResourceEntry)GCHandle.FromIntPtr(ResourceGCHandle).Target;
            }
        }

        /// <summary>
        /// Taken from clusterres.idl
        /// </summary>
        public struct CLRES_FUNCTION_TABLE
        {
            /// <summary>
            /// Primary Callback entry point Methods 
            /// </summary>
            public UInt32 TableSize;
            /// <summary>
            /// TableSize and Version form the header ahead of the eleven entry pointers that
            /// follow.
            /// </summary>
            public UInt32 Version;
            public IntPtr Open;
            public IntPtr Close;
            public IntPtr Online;
            public IntPtr Offline;
            public IntPtr Terminate;
            public IntPtr LooksAlive;
            public IntPtr IsAlive;
            public IntPtr Arbitrate;
            public IntPtr Release;

            /// <summary>
            /// Private/Common Callback entry point Methods 
            /// </summary>
            public IntPtr ResourceControl;
            public IntPtr ResourceTypeControl;

            public void Init()
            {
                unsafe
                {
                    // Counts the eleven pointer fields from Open through ResourceTypeControl, for
                    // example 11 × 8 = 88 bytes in a 64-bit process, leaving out the two UInt32
                    // header fields.
                    this.TableSize = (UInt32)(sizeof(IntPtr) * 11);
                    this.Version = 0x100;
                    // Every entry starts as a null pointer, so any callback the caller does not
                    // set stays null.
                    this.Open = IntPtr.Zero;
                    this.Close = IntPtr.Zero;
                    this.Online = IntPtr.Zero;
                    this.Offline = IntPtr.Zero;
                    this.Terminate = IntPtr.Zero;
                    this.LooksAlive = IntPtr.Zero;
                    this.IsAlive = IntPtr.Zero;
                    this.Arbitrate = IntPtr.Zero;
                    this.Release = IntPtr.Zero;
                    this.ResourceControl = IntPtr.Zero;
                    this.ResourceTypeControl = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Taken from resapi.h
        /// </summary>
        public struct RESUTIL_PROPERTY_ITEM
        {
            /// <summary>
            /// Layout follows field order. Name and KeyName are string pointers, data fills a
            /// pointer-sized slot, and Offset gives the property's byte position within the
            /// caller's parameter block.
            /// </summary>
            public IntPtr Name;
            public IntPtr KeyName;
            public UInt32 Format;
            public IntPtr data;            
            public UInt32 Minimum;
            public UInt32 Maximum;
            public UInt32 Flags;
            public UInt32 Offset;
        }

        #endregion
    }
}
