// Stands in for the MMC 3.0 managed API (Microsoft.ManagementConsole): the snap-in, its settings,
// installer, image lists, status objects and enums, as the snap-in uses them.
using System;
using System.Collections.ObjectModel;
using System.Drawing;

namespace Microsoft.ManagementConsole
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SnapInSettingsAttribute : Attribute
    {
        public SnapInSettingsAttribute(string guid) => Guid = new Guid(guid);

        public Guid Guid { get; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }

    /// <summary>Registration of the snap-in with mmc.exe; nothing to register here.</summary>
    public class SnapInInstaller : System.Configuration.Install.Installer { }

    public abstract class SnapIn
    {
        private ScopeNode _rootNode;

        /// <summary>Root of the scope tree; setting it attaches the tree to this snap-in.</summary>
        public ScopeNode RootNode
        {
            get { return _rootNode; }
            set
            {
                _rootNode = value;
                value.OwnerSnapIn = this;
            }
        }

        public SnapInImageList SmallImages { get; } = new SnapInImageList();
        public SnapInImageList LargeImages { get; } = new SnapInImageList();
        public bool IsModified { get; set; }
        public Advanced.Console Console { get; } = new Advanced.Console();
    }

    /// <summary>Images in insertion order; the index is what nodes and actions give as ImageIndex.</summary>
    public class SnapInImageList : Collection<Image>
    {
        public void Add(Icon icon) => Add(icon.ToBitmap());
    }

    public class AsyncStatus { internal AsyncStatus() { } }
    public class SyncStatus { internal SyncStatus() { } }

    [Flags]
    public enum StandardVerbs { None = 0, Delete = 1, Export = 2, Paste = 4, Properties = 8, Refresh = 16 }

    public enum DragAndDropVerb { None, Move }

    [Flags]
    public enum MmcListViewOptions { None = 0, NoSortHeaders = 1, NodeSelectionOnly = 2, ExcludeScopeNodes = 4, SingleSelect = 8 }

    public enum MmcListViewMode { Report, Icon }

    public enum MessageViewIcon { None, Warning }
}
