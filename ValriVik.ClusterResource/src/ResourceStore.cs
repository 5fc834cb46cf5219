/*
 * Keeps a registry of cluster resource types keyed by name, created lazily and shared across the
 * process, and filled with the MetroCluster and SnapMirror types when constructed. Callers look a
 * type up by name and then use the type itself, ask it for its UI, or wrap it in a
 * ResourceHarness. For the harness, native status and logging function pointers are turned into
 * delegates.
 */
using System;
using System.Collections.Generic;
using ValriVik.ClusterResource.MetroCluster;
using ValriVik.ClusterResource.SnapMirror;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace ValriVik.ClusterResource {
    public class ResourceStore {

	Dictionary<String, IResourceType> _types;

	private static ResourceStore _Instance = null;

	public ResourceStore () {

	    // Lookups ignore case under the current culture, so names that differ only in case reach
	    // the same entry.
	    _types = new Dictionary<string, IResourceType>(StringComparer.CurrentCultureIgnoreCase);

	    addType(new MetroClusterResourceType());
	    addType(new SnapMirrorResourceType());
	}

	private static object _initLock = new object();
	public static ResourceStore Instance {
	    get { 
		if (_Instance == null) {
		    Trace.WriteLine("ResourceStore not yet initialized");
		    // The null check is repeated under the lock so that threads racing past the first
		    // check build only one store. A constructor failure is traced and rethrown, which
		    // leaves the instance null so a later call tries again.
		    lock(_initLock) {
			if(_Instance == null) {
			    try {
				_Instance = new ResourceStore();
			    } catch (Exception e) {
				Trace.WriteLine("Error Initializing ResourceStore:\r\n" + e.ToString());
				throw;
			    }
			}
		    }
		}
		return _Instance;
	    }

	    set { _Instance = value; }
	}

	public IResourceType GetResourceType(string ResourceTypeName) {
	    Trace.WriteLine(String.Format("ResourceStore Startup: {0}", ResourceTypeName));
	    // Whitespace around the name is ignored, a null name throws from Trim, and an unknown name
	    // yields null.
	    if (_types.ContainsKey(ResourceTypeName.Trim())) {
		return _types[ResourceTypeName.Trim()];
	    }
	    Trace.WriteLine("Unable to find resource type " + ResourceTypeName);
	    return null;
	}

	public ResourceHarness GetResourceHarness(string ResourceTypeName, IntPtr setStatusRoutine, IntPtr logRoutine) {
	    Trace.WriteLine("Getting Resource : " + ResourceTypeName);
	    IResourceType type = GetResourceType(ResourceTypeName);
	    ResApi.PSET_RESOURCE_STATUS_ROUTINE pSetResourceStatus = (ResApi.PSET_RESOURCE_STATUS_ROUTINE)Marshal.GetDelegateForFunctionPointer(setStatusRoutine, typeof(ResApi.PSET_RESOURCE_STATUS_ROUTINE));
	    ResApi.PLOG_EVENT_ROUTINE pLogEvent = (ResApi.PLOG_EVENT_ROUTINE)Marshal.GetDelegateForFunctionPointer(logRoutine, typeof(ResApi.PLOG_EVENT_ROUTINE));
	    Trace.WriteLine("Created log & status delegates");
	    return new ResourceHarness(type, pSetResourceStatus, pLogEvent);
	}

	public IEnumerable<string> GetResourceTypeNames() {
	    return _types.Keys;
	}

	private void addType(IResourceType type) {
	    // A later type with the same Name replaces an earlier one.
	    _types[type.Name] = type;
	}

	internal ResourceUI GetResourceUI(string ResourceTypeName) {
	    return GetResourceType(ResourceTypeName).GetUI();
	}
    }
}
