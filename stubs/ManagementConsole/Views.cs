// Stands in for the MMC 3.0 managed API (Microsoft.ManagementConsole): view descriptions, the views
// the host makes from them (list and message views) and the selection data of a view.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.ManagementConsole
{
    public abstract class ViewDescription
    {
        public string DisplayName { get; set; }
        /// <summary>The View subclass the host instantiates (public parameterless constructor).</summary>
        public Type ViewType { get; set; }
    }

    public class MmcListViewDescription : ViewDescription
    {
        public MmcListViewOptions Options { get; set; }
    }

    public class MessageViewDescription : ViewDescription
    {
        public MessageViewIcon IconId { get; set; }
        public string BodyText { get; set; }
        public string Title { get; set; }
    }

    public class ViewDescriptionCollection : Collection<ViewDescription>
    {
        public int DefaultIndex { get; set; }
    }

    public abstract class View
    {
        protected View() => SelectionData = new SelectionData(this);

        public SnapIn SnapIn { get; internal set; }
        public ScopeNode ScopeNode { get; internal set; }
        /// <summary>The description this view was made from (a message view's title and text are there).</summary>
        public ViewDescription ViewDescription { get; internal set; }
        public ActionsPaneItemCollection ActionsPaneItems { get; } = new ActionsPaneItemCollection();
        public SelectionData SelectionData { get; }

        /// <summary>Selects the scope node at once: ConsoleHost.ShowView.</summary>
        public void SelectScopeNode(ScopeNode node) => ConsoleHost.ShowView(node);

        protected internal virtual void OnInitialize(AsyncStatus status) { }
        protected internal virtual void OnShow() { }
        protected internal virtual void OnHide() { }
        protected internal virtual void OnAction(Action action, AsyncStatus status) { }
        protected internal virtual void OnSelectionAction(Action action, AsyncStatus status) { }
        protected internal virtual void OnModeAction(Action action, AsyncStatus status) { }
        protected internal virtual void OnSyncSelectionAction(SyncAction action, SyncStatus status) { }
        protected internal virtual void OnCut(object selectionObject, AsyncStatus status) { }
        protected internal virtual void OnDelete(SyncStatus status) { }
        protected internal virtual void OnRefresh(AsyncStatus status) { }
        protected internal virtual void OnAddPropertyPages(PropertyPageCollection propertyPageCollection) { }
    }

    public class MessageView : View { }

    public class MmcListView : View
    {
        private readonly List<Node> _selected = new List<Node>();

        public MmcListView()
        {
            ResultNodes = new ResultNodeCollection(this);
            Columns.Add(new MmcListViewColumn("", 100));
        }

        public MmcListViewColumnCollection Columns { get; } = new MmcListViewColumnCollection();
        public MmcListViewMode Mode { get; set; }
        public ResultNodeCollection ResultNodes { get; }
        public ReadOnlyCollection<Node> SelectedNodes => _selected.AsReadOnly();

        protected internal virtual void OnSelectionChanged(SyncStatus status) { }

        internal void SetSelection(IEnumerable<Node> nodes)
        {
            _selected.Clear();
            _selected.AddRange(nodes);
            OnSelectionChanged(new SyncStatus());
        }

        /// <summary>Rows removed from the list leave the selection, and the view hears of it.</summary>
        internal void DropFromSelection()
        {
            if (_selected.RemoveAll(n => ((ResultNode)n).View != this) > 0)
            {
                OnSelectionChanged(new SyncStatus());
            }
        }
    }

    public class MmcListViewColumn
    {
        public MmcListViewColumn(string title, int width)
        {
            Title = title;
            Width = width;
        }

        public string Title { get; set; }
        public int Width { get; private set; }

        public void SetWidth(int width) => Width = width;
    }

    public class MmcListViewColumnCollection : Collection<MmcListViewColumn> { }

    /// <summary>What a view says about its current selection: object, verbs, actions, shared data.</summary>
    public class SelectionData
    {
        private readonly View _view;
        internal WritableSharedData SharedData;

        internal SelectionData(View view) => _view = view;

        public object SelectionObject { get; private set; }
        public StandardVerbs EnabledStandardVerbs { get; set; }
        public ActionsPaneItemCollection ActionsPaneItems { get; } = new ActionsPaneItemCollection();
        public ActionsPaneItemCollection ActionsPaneHelpItems { get; } = new ActionsPaneItemCollection();
        public DragAndDropVerb DefaultDragAndDropVerb { get; set; }

        public void Clear()
        {
            SelectionObject = null;
            SharedData = null;
            EnabledStandardVerbs = StandardVerbs.None;
            DefaultDragAndDropVerb = DragAndDropVerb.None;
        }

        /// <summary>
        /// Only the selection object and the shared data are kept. multiSelection and
        /// uniqueNodeTypes are dropped here, while MMC uses them to describe a multiple selection
        /// to the console.
        /// </summary>
        public void Update(object selectionObject, bool multiSelection, Guid[] uniqueNodeTypes, WritableSharedData sharedData)
        {
            SelectionObject = selectionObject;
            SharedData = sharedData;
        }

        /// <summary>Builds the selection's property sheet for ConsoleHost.PropertySheetRequested.</summary>
        public void ShowPropertySheet(string title) => ConsoleHost.RequestPropertySheet(_view, title);
    }
}
