// Stand-in for the Windows failover cluster's database: the whole cluster state is one XML file
// whose path the environment variable OCSR_CLUSTER_STATE gives, shared by every process.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace ValriVik.HostUtilities.ClusApi
{
    internal static class ClusterState
    {
        private static string FilePath => Environment.GetEnvironmentVariable("OCSR_CLUSTER_STATE");

        internal static bool Exists => !string.IsNullOrEmpty(FilePath) && File.Exists(FilePath);

        /// <summary>
        /// Loads the state file under an exclusive lock (a lock file next to it), runs the action on
        /// the root element and writes the file back when the action changed it.
        /// </summary>
        internal static T Use<T>(Func<XElement, T> action)
        {
            if (!Exists)
                throw new InvalidOperationException("The cluster is not running (OCSR_CLUSTER_STATE names no file)");
            string path = FilePath;
            string lockPath = path + ".lock";
            FileStream lockFile = null;
            while (lockFile == null)
            {
                try
                {
                    lockFile = new FileStream(lockPath, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose);
                }
                catch (IOException)
                {
                    // A lock older than 10 s was left by a process that died.
                    DateTime written = File.GetLastWriteTimeUtc(lockPath);
                    if (written.Year > 1601 && written < DateTime.UtcNow.AddSeconds(-10))
                        File.Delete(lockPath);
                    Thread.Sleep(10);
                }
            }
            using (lockFile)
            {
                XDocument doc = XDocument.Load(path);
                bool changed = false;
                doc.Changed += (s, e) => changed = true;
                T result = action(doc.Root);
                if (changed)
                    doc.Save(path);
                return result;
            }
        }

        internal static void Use(Action<XElement> action)
        {
            Use<object>(root => { action(root); return null; });
        }

        internal static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        internal static string NameOf(XElement e)
        {
            return (string)e.Attribute("Name");
        }

        /// <summary>
        /// The child element with this tag whose Name attribute matches (case-insensitive, as in the cluster).
        /// </summary>
        internal static XElement Find(XElement parent, string tag, string name)
        {
            return parent.Elements(tag).FirstOrDefault(e => Same(NameOf(e), name));
        }

        internal static XElement FindOrAdd(XElement parent, string tag, string name)
        {
            XElement e = Find(parent, tag, name);
            if (e == null)
                parent.Add(e = new XElement(tag, new XAttribute("Name", name)));
            return e;
        }

        internal static XElement Get(XElement parent, string tag, string name, int win32Code)
        {
            XElement e = Find(parent, tag, name);
            if (e == null)
                throw new ApplicationException(tag + " '" + name + "' was not found", new Win32Exception(win32Code));
            return e;
        }

        /// <summary>
        /// Log of resource-type control calls and disk rescans (element Log).
        /// </summary>
        internal static void AddLog(XElement root, string tag, params object[] attributes)
        {
            XElement log = root.Element("Log");
            if (log == null)
                root.Add(log = new XElement("Log"));
            log.Add(new XElement(tag, attributes, new XAttribute("Time", DateTime.Now.ToString("o"))));
        }
    }
}
