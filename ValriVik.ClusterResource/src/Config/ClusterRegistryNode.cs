/*
 * Exposes a cluster registry key through IConfigNode, so configuration classes can read and write
 * values and manage child keys without using the registry API directly. Opening a missing child
 * yields null, or a newly created key when creation is asked for.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource.Config
{
    /// <summary>
    /// ConfigNode that is backed by the cluster registry
    /// </summary>
    public class ClusterRegistryNode : IConfigNode
    {
        /// <summary>
        /// Win32 code for a missing key. It is looked for on the InnerException of what OpenKey
        /// throws, not on the exception itself.
        /// </summary>
        private const int ERROR_FILE_NOT_FOUND = 2;

        private ClusterRegistryKey _regKey;

        public ClusterRegistryNode(ClusterRegistryKey regKey)
        {
            _regKey = regKey;
        }

        public IConfigNode CreateOrOpenChildNode(string name)
        {
            // Opening first and creating only on the not-found code reuses an existing key. Every
            // other failure is rethrown by the bare throw, which keeps its stack trace.
            try
            {
                ClusterRegistryKey node = _regKey.OpenKey(name);
                return new ClusterRegistryNode(node);
            }
            catch (Exception ex)
            {
                System.ComponentModel.Win32Exception win32Exception = ex.InnerException as System.ComponentModel.Win32Exception;
                if (win32Exception == null || win32Exception.NativeErrorCode != ERROR_FILE_NOT_FOUND)
                {
                    throw;
                }
            }
            return new ClusterRegistryNode(_regKey.CreateOrOpenKey(name));
        }

        public IEnumerable<KeyValuePair<string, string>> GetValues()
        {
            // Built lazily by Select, so the registry is read when the result is enumerated. Null
            // values become empty strings and all others go through ToString.
            return _regKey.GetValues().Select(val => new KeyValuePair<string,string>(val.Name, val.Value != null ? val.Value.ToString() : string.Empty));
        }

        public void SetValue(string name, string value)
        {
            _regKey.SetValue(name, value);
        }

        public void DeleteChildNode(string name)
        {
            _regKey.DeleteSubKey(name);
        }

        public IEnumerable<string> GetChildNodeNames()
        {
            return _regKey.GetSubKeyNames();
        }

        public IConfigNode OpenChildNode(string name)
        {
            try
            {
                ClusterRegistryKey node = _regKey.OpenKey(name);
                return new ClusterRegistryNode(node);
            }
            catch (Exception ex)
            {
                System.ComponentModel.Win32Exception win32Exception = ex.InnerException as System.ComponentModel.Win32Exception;
                if (win32Exception == null || win32Exception.NativeErrorCode != ERROR_FILE_NOT_FOUND)
                {
                    throw;
                }
            }
            // Null tells the caller the child does not exist; ClusterRegistryConfigLoader checks
            // for it and then falls back to creating the node.
            return null;
        }
    }
}
