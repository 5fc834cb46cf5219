using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace ValriVik.ClusterResource.Wmi
{
    /// <summary>
    /// Base class for all objects mapping to a WMI type
    /// Provides default methods for getting an instance from WMI/CIM.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class WmiWrapper<T> where T : WmiWrapper<T>, new()
    {
        /// <summary>
        /// The namespace string of the WMI/CIM class this object maps to.
        /// </summary>
        public abstract string WmiClassNamespace
        {
            get;
        }

        /// <summary>
        /// One instance per closed type serves ClassName and ClassNamespace, so every wrapper needs
        /// a public parameterless constructor with no side effects.
        /// </summary>
        static T _staticInstance = new T();

        /// <summary>
        /// The name of the wmi class (not including namespace)
        /// </summary>
        public virtual string WmiClassName
        {
            // Defaults to the wrapper's own type name, so a wrapper class must be named exactly
            // like its WMI class unless this is overridden.
            get { return GetType().Name; }
        }

        /// <summary>
        /// Do any additional initialization with the wrapped object
        /// (Such as setting additional public properties)
        /// </summary>
        protected abstract void initialize();
        
        /// <summary>
        /// Set to the wrapped WMI class.
        /// </summary>
        public ManagementObject WrappedObject;

        protected WmiWrapper()
        {
        }

        /// <summary>
        /// Get the instance from its wrapped WMI object.
        /// </summary>
        /// <param name="wmiObject"></param>
        /// <returns></returns>
        public static T GetInstance(ManagementObject wmiObject)
        {
            // A null object gives null, not an empty wrapper.
            if (wmiObject == null)
                return default(T);
            T wrapperObject = new T();
            // WrappedObject must be set before initialize(), which reads properties from it.
            wrapperObject.WrappedObject = wmiObject;
            
            // do ponential further member initialization
            wrapperObject.initialize();
            
            // Default behavior that most wrappers want
            wrapperObject.WmiPath = wmiObject.Path.Path;
            wrapperObject.WmiRelPath = wmiObject.Path.RelativePath;
            return wrapperObject;
        }

        /// <summary>
        /// Get the instance from the first object in a collection.
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        public static T GetFirstInstance(ManagementObjectCollection collection)
        {
            // Returns on the first item; an empty collection gives null.
            foreach (ManagementBaseObject item in collection)
            {
                return GetInstance((ManagementObject)item);
            }
            return default(T);

        }

        /// <summary>
        /// Create an enumerable list from a ManagementObjectCollection (which is not enumerable by default)
        /// </summary>
        /// <param name="managementObjectCollection"></param>
        /// <returns></returns>
        public static IEnumerable<T> GetEnumerable(ManagementObjectCollection managementObjectCollection)
        {
            // Lazy: instances are wrapped only as the caller enumerates, and a null collection
            // yields an empty sequence.
            if (managementObjectCollection != null)
                foreach (ManagementBaseObject mbObj in managementObjectCollection)
                    yield return GetInstance((ManagementObject)mbObj);
        }

        /// <summary>
        /// The name of the class this wmi class wraps (such as "Win32_Account")/
        /// </summary>
        public static string ClassName
        {
            get { return _staticInstance.WmiClassName; }
        }

        /// <summary>
        /// The namespace of the class this wmi class wraps.  
        /// </summary>
        public static string ClassNamespace
        {
            get { return _staticInstance.WmiClassNamespace; }
        }

        /// <summary>
        /// Note sure about this...  It may not be correct for different machines connected via an external management scope.
        /// </summary>
        public static string ClassPath
        {
            // Always names the local machine ("\\\\."), e.g.
            // \\.\root\MSCluster:MSCluster_Resource.
            get { return string.Format("\\\\.\\{0}:{1}", ClassNamespace, ClassName); }
        }

        /// <summary>
        /// Get the full WMI path (in the form: \\machine:root\namespace:Class.key1=value)
        /// This is not normally used for setting WMI object paths in a remote context.
        /// This is set in the GetInstance() method, so any class that overrides that must
        /// make sure to set this (if the property exists)
        /// </summary>
        public string WmiPath
            { get; set; }

        /// <summary>
        /// The WMI relative path of this class.  In most cases this won't be useful for setting
        /// object paths remotely, but is for local management contexts.
        /// </summary>
        public string WmiRelPath
            { get; set; }

    }
}
