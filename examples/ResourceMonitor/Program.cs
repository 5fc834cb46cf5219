/*
 * Runs a series of steps against one named cluster resource. It builds a ResourceMonitor for the
 * first argument, then maps each later argument onto one monitor call and prints the result. With
 * no later arguments it runs a default sequence from open to close. The exit code is 0 when every
 * step ran, 1 when Open fails, and 2 for a usage error or an unknown step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValriVik.ClusterResource.Examples
{
    /// <summary>
    /// ResourceMonitor "resource name" [step ...]
    /// Steps: open online looksalive isalive offline terminate close rescan set:Name=Value
    /// (default: open online looksalive isalive offline close).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: ResourceMonitor <resource name> [open|online|looksalive|isalive|offline|terminate|close|rescan|set:Name=Value ...]");
                return 2;
            }
            // The constructor throws when no cluster is running or the resource is missing, and
            // nothing here catches that.
            var monitor = new ResourceMonitor(args[0]);
            IEnumerable<string> steps = args.Length > 1 ? args.Skip(1) : new[] { "open", "online", "looksalive", "isalive", "offline", "close" };
            foreach (string step in steps)
            {
                Console.WriteLine("> " + step);
                // Only the part before the first colon picks the case, and it is lowercased, so
                // "Open" and "set:Path=x" both match; "open:" also counts as open.
                switch (step.Split(':')[0].ToLower())
                {
                    case "open":
                        if (!monitor.Open())
                        {
                            return 1;
                        }
                        break;
                    case "online":
                        Console.WriteLine(monitor.Online());
                        break;
                    case "looksalive":
                        Console.WriteLine(monitor.LooksAlive());
                        break;
                    case "isalive":
                        Console.WriteLine(monitor.IsAlive());
                        break;
                    case "offline":
                        Console.WriteLine(monitor.Offline());
                        break;
                    case "terminate":
                        monitor.Terminate();
                        break;
                    case "close":
                        monitor.Close();
                        break;
                    case "rescan":
                        // This acts on the resource type rather than the opened resource, so it
                        // needs no earlier open step.
                        Console.WriteLine(monitor.ResourceTypeControl(SnapMirror.SnapMirrorResourceType.CLUSCTL_RESOURCE_TYPE_SNAPMIRROR_VDS_RESCAN));
                        break;
                    case "set":
                        // Substring(4) drops the "set:" prefix, and the split stops at the first
                        // equals sign, so "set:A=b=c" sets A to "b=c".
                        string[] pair = step.Substring(4).Split(new[] { '=' }, 2);
                        Console.WriteLine(monitor.SetPrivateProperties(new Dictionary<string, string> { { pair[0], pair[1] } }));
                        break;
                    default:
                        Console.Error.WriteLine("unknown step " + step);
                        return 2;
                }
            }
            return 0;
        }
    }
}
