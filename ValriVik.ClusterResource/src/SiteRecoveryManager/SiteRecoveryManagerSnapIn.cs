/*
 * Entry point of the console snap-in. The constructor creates the event log, fills the image
 * lists, then sets the root node, so node icons can refer to images already loaded. Reading the
 * configuration is passed on to the root node. The ReSelect event lets code call DoReSelect to
 * tell listeners which scope node should be selected again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ValriVik.ClusterResource.Config;
using Microsoft.ManagementConsole;
using Microsoft.Win32;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    [SnapInSettings("{582545D1-8A95-4503-A054-BB7EA020FCEF}", DisplayName = "OnCommand Site Recovery Manager", Description = "Site Recovery Management & Configuration")]
    public class SiteRecoveryManagerSnapIn : SnapIn
    {
        private const string EVENT_SOURCE = "Site Recovery Manager";

        /// <summary>
        /// Starting with an empty delegate means raising the event never needs a null check, even
        /// with no subscribers.
        /// </summary>
        public event Action<ScopeNode> ReSelect = delegate { };
        public OcsrEventLog Log { get; private set; }

        public SiteRecoveryManagerSnapIn()
        {
            Log = new OcsrEventLog(EVENT_SOURCE);
            LoadImages();
            RootNode = new OcsrScopeNode();
            RootNode.ActionsPaneHelpItems.Clear();
            IsModified = false;
        }

        /// <summary>
        /// Small and large images are added in pairs, so each index means the same picture in both
        /// lists: 0 is the application icon, then computer, domain, filer and mirror relationship.
        /// </summary>
        private void LoadImages()
        {
            Icon appIcon = GetAppIcon();
            if (appIcon != null)
            {
                SmallImages.Add(appIcon);
                LargeImages.Add(appIcon);
            }
            else
            {
                SmallImages.Add(AssemblyResources.appIcon);
                LargeImages.Add(AssemblyResources.appIconLarge);
            }
            SmallImages.Add(AssemblyResources.Computer);
            LargeImages.Add(AssemblyResources.ComputerLarge);
            SmallImages.Add(AssemblyResources.Domain);
            LargeImages.Add(AssemblyResources.DomainLarge);
            SmallImages.Add(AssemblyResources.Filer);
            LargeImages.Add(AssemblyResources.FilerLarge);
            SmallImages.Add(AssemblyResources.relationshipMirror);
            LargeImages.Add(AssemblyResources.relationshipMirrorLarge);
        }

        /// <summary>
        /// Gives null when the registry key or install location is missing or when anything throws;
        /// the caller then uses the embedded icons.
        /// </summary>
        private static Icon GetAppIcon()
        {
            Icon icon = null;
            try
            {
                using var key = Registry.LocalMachine.OpenSubKey(@"Software\OnCommand\SiteRecovery");
                if (key == null)
                {
                    return null;
                }
                var installFolder = key.GetValue("InstallLocation", null) as string;
                if (String.IsNullOrEmpty(installFolder))
                {
                    return icon;
                }
                var iconPath = Path.Combine(installFolder, "app.ico");
                // A single icon fills both the small and the large slot in LoadImages.
                icon = Icon.ExtractAssociatedIcon(iconPath);
            }
            catch
            { }  // it all works still without it...
            return icon;
        }

        public OcsrConfig GetConfig()
        {
            // The cast depends on the constructor having set RootNode to an OcsrScopeNode.
            return ((OcsrScopeNode)RootNode).GetConfig();
        }

        internal void DoReSelect(OcsrScopeNode node)
        {
            ReSelect(node);
        }
    }
}
