// Stands in for the MMC 3.0 managed API (Microsoft.ManagementConsole): actions, scope and result
// nodes, and the shared data a paste hands over, as the snap-in uses them.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.ManagementConsole
{
    public sealed class Action
    {
        public Action() { }

        public Action(string displayName, string description, int imageIndex, object tag)
        {
            DisplayName = displayName;
            ToolTipText = description;
            ImageIndex = imageIndex;
            Tag = tag;
        }

        public string DisplayName { get; set; }
        public string ToolTipText { get; set; }
        public int ImageIndex { get; } = -1;
        public object Tag { get; set; }
    }

    public sealed class SyncAction { internal SyncAction() { } }

    public class ActionsPaneItemCollection : Collection<Action> { }

    public abstract class Node
    {
        public string DisplayName { get; set; }
        public List<string> SubItemDisplayNames { get; } = new List<string>();
        public int ImageIndex { get; set; }
        public StandardVerbs EnabledStandardVerbs { get; set; }
        public ActionsPaneItemCollection ActionsPaneItems { get; } = new ActionsPaneItemCollection();
        public ActionsPaneItemCollection ActionsPaneHelpItems { get; } = new ActionsPaneItemCollection();
    }

    public class ScopeNode : Node
    {
        internal SnapIn OwnerSnapIn;
        internal string[] PasteFormats = new string[0];

        public ScopeNode() : this(false) { }

        public ScopeNode(bool hideExpandIcon)
        {
            HideExpandIcon = hideExpandIcon;
            Children = new ScopeNodeCollection(this);
        }

        public bool HideExpandIcon { get; }
        public ScopeNodeCollection Children { get; }
        public ScopeNode Parent { get; internal set; }
        public ViewDescriptionCollection ViewDescriptions { get; } = new ViewDescriptionCollection();
        public int SelectedImageIndex { get; set; }
        public DragAndDropVerb DefaultDragAndDropVerb { get; set; }
        /// <summary>The snap-in whose RootNode this node is or is under; null before that.</summary>
        public SnapIn SnapIn => OwnerSnapIn ?? Parent?.SnapIn;

        public void SetAllowedClipboardFormatIdsForPaste(string[] formatIds) => PasteFormats = formatIds;

        protected internal virtual void OnRefresh(AsyncStatus status) { }
        protected internal virtual void OnAddPropertyPages(PropertyPageCollection propertyPageCollection) { }
        protected internal virtual void OnAction(Action action, AsyncStatus status) { }
        protected internal virtual void OnDelete(SyncStatus status) { }
        protected internal virtual bool OnPaste(SharedData data, DragAndDropVerb pasteType, SyncStatus status) => false;
    }

    public class ScopeNodeCollection : Collection<ScopeNode>
    {
        private readonly ScopeNode _owner;

        internal ScopeNodeCollection(ScopeNode owner) => _owner = owner;

        protected override void InsertItem(int index, ScopeNode item)
        {
            item.Parent = _owner;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var node in this)
            {
                node.Parent = null;
            }
            base.ClearItems();
        }
    }

    public class ResultNode : Node
    {
        internal MmcListView View;

        /// <summary>Selects (alone) or deselects this row in its list view, which then gets OnSelectionChanged.</summary>
        public void SendSelectionRequest(bool select)
            => View?.SetSelection(select ? new Node[] { this } : View.SelectedNodes.Where(n => n != this).ToArray());
    }

    public class ResultNodeCollection : Collection<ResultNode>
    {
        private readonly MmcListView _owner;

        internal ResultNodeCollection(MmcListView owner) => _owner = owner;

        protected override void InsertItem(int index, ResultNode item)
        {
            item.View = _owner;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].View = null;
            base.RemoveItem(index);
            _owner.DropFromSelection();
        }

        protected override void ClearItems()
        {
            foreach (var node in this)
            {
                node.View = null;
            }
            base.ClearItems();
            _owner.DropFromSelection();
        }
    }

    /// <summary>What a paste target reads: each added item gets the source's data of its format, or null.</summary>
    public class SharedData
    {
        private readonly WritableSharedData _source;
        private readonly List<SharedDataItem> _items = new List<SharedDataItem>();

        internal SharedData(WritableSharedData source) => _source = source;

        public void Add(SharedDataItem item)
        {
            item.Data = _source.Find(item.FormatId)?.Data;
            _items.Add(item);
        }

        public SharedDataItem GetItem(string formatId) => _items.FindLast(i => i.FormatId == formatId);
    }

    public class SharedDataItem
    {
        internal readonly string FormatId;
        internal byte[] Data;

        public SharedDataItem(string formatId) => FormatId = formatId;

        public byte[] GetData() => Data;
    }

    /// <summary>What a selection publishes for paste and drag and drop.</summary>
    public class WritableSharedData
    {
        internal readonly List<WritableSharedDataItem> Items = new List<WritableSharedDataItem>();

        public void Add(WritableSharedDataItem item) => Items.Add(item);

        internal WritableSharedDataItem Find(string formatId) => Items.FindLast(i => i.FormatId == formatId);
    }

    public class WritableSharedDataItem
    {
        internal readonly string FormatId;
        internal byte[] Data;

        /// <summary>
        /// requiresCallback is ignored, so only bytes given to SetData ever reach a paste; in MMC a
        /// true value makes the console ask the snap-in for the data when it is needed.
        /// </summary>
        public WritableSharedDataItem(string formatId, bool requiresCallback) => FormatId = formatId;

        public void SetData(byte[] data) => Data = data;
    }
}
