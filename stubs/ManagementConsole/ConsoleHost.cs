// Stands in for the MMC 3.0 managed API (Microsoft.ManagementConsole): the part mmc.exe plays. A host
// program calls these to raise the snap-in's overrides; the stand-in itself shows nothing.
using System;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// The console's entry points. A host drives a snap-in like this:
    /// 1. <c>new MySnapIn()</c>: its constructor sets RootNode (attaching the tree) and fills the image
    ///    lists. Read the tree from RootNode and Children (DisplayName, ImageIndex, verbs, actions);
    ///    re-read it after every call below, the snap-in changes it freely.
    /// 2. <see cref="ShowView"/> for the selected scope node. An MmcListView has Columns and ResultNodes
    ///    (SubItemDisplayNames); a MessageView's title and text are in its ViewDescription. Views may
    ///    select another scope node themselves, announced by <see cref="ViewShown"/>.
    /// 3. <see cref="SelectResults"/> when rows are picked; SelectionData then holds their verbs and actions.
    /// 4. DoAction / DoSelectionAction for actions; Refresh, Delete, Paste for standard verbs.
    /// 5. CreatePropertySheet (and <see cref="PropertySheetRequested"/> for sheets the snap-in opens);
    ///    show each page's Control, then <see cref="Apply"/>, <see cref="Ok"/> or <see cref="Cancel"/>.
    /// Console.ShowDialog shows forms and message boxes modally unless <see cref="ShowDialogHandler"/> answers.
    /// </summary>
    public static class ConsoleHost
    {
        /// <summary>Raised when a view has been shown, including views a snap-in selects itself.</summary>
        public static event Action<View> ViewShown;

        /// <summary>Raised with a ready sheet when the snap-in calls SelectionData.ShowPropertySheet.</summary>
        public static event Action<PropertySheet> PropertySheetRequested;

        /// <summary>When set, answers Console.ShowDialog (given the Form or MessageBoxParameters) instead of showing.</summary>
        public static Func<object, DialogResult> ShowDialogHandler { get; set; }

        /// <summary>Makes the node's default view current (OnInitialize, OnShow) after hiding the old one (OnHide).</summary>
        /// <returns>The current view (another one if the new view selected a different scope node).</returns>
        public static View ShowView(ScopeNode node)
        {
            var console = node.SnapIn.Console;
            var old = console.CurrentView;
            var description = node.ViewDescriptions[node.ViewDescriptions.DefaultIndex];
            var view = (View)Activator.CreateInstance(description.ViewType);
            view.SnapIn = node.SnapIn;
            view.ScopeNode = node;
            view.ViewDescription = description;
            console.CurrentView = view;
            old?.OnHide();
            view.OnInitialize(new AsyncStatus());
            if (console.CurrentView == view)
            {
                view.OnShow();
            }
            if (console.CurrentView == view)
            {
                ViewShown?.Invoke(view);
            }
            return console.CurrentView;
        }

        /// <summary>Makes these rows the view's selection and raises OnSelectionChanged.</summary>
        public static void SelectResults(MmcListView view, params ResultNode[] nodes) => view.SetSelection(nodes);

        // Actions (DoSelectionAction: one of SelectionData.ActionsPaneItems) and standard verbs; the View
        // overloads of Refresh and Delete are the verbs of the view's selection.
        public static void DoAction(ScopeNode node, Action action) => node.OnAction(action, new AsyncStatus());
        public static void DoAction(View view, Action action) => view.OnAction(action, new AsyncStatus());
        public static void DoSelectionAction(View view, Action action) => view.OnSelectionAction(action, new AsyncStatus());
        public static void Refresh(ScopeNode node) => node.OnRefresh(new AsyncStatus());
        public static void Refresh(View view) => view.OnRefresh(new AsyncStatus());
        public static void Delete(ScopeNode node) => node.OnDelete(new SyncStatus());
        public static void Delete(View view) => view.OnDelete(new SyncStatus());

        /// <summary>
        /// Moves the source view's selection onto the target (cut and paste, drag and drop): if the target
        /// accepts one of the selection's formats, OnPaste (Move), and after a successful paste the
        /// source's OnCut. Returns whether the paste succeeded.
        /// </summary>
        public static bool Paste(ScopeNode target, View source)
        {
            var data = source.SelectionData.SharedData;
            if (data == null || !data.Items.Exists(i => Array.IndexOf(target.PasteFormats, i.FormatId) >= 0)
                || !target.OnPaste(new SharedData(data), DragAndDropVerb.Move, new SyncStatus()))
            {
                return false;
            }
            source.OnCut(source.SelectionData.SelectionObject, new AsyncStatus());
            return true;
        }

        /// <summary>The scope node's sheet: OnAddPropertyPages, then each page's OnInitialize.</summary>
        public static PropertySheet CreatePropertySheet(ScopeNode node)
            => CreateSheet(node.DisplayName, node, node.OnAddPropertyPages);

        /// <summary>The sheet of the view's selection (SelectionData.SelectionObject).</summary>
        public static PropertySheet CreatePropertySheet(View view)
            => CreateSheet((view.SelectionData.SelectionObject as Node)?.DisplayName, view.SelectionData.SelectionObject, view.OnAddPropertyPages);

        /// <summary>OnApply on each page; false when one refuses.</summary>
        public static bool Apply(PropertySheet sheet) => sheet.Pages.All(p => p.OnApply());

        /// <summary>OnOK on each page; when all agree, OnDestroy and true (close the sheet).</summary>
        public static bool Ok(PropertySheet sheet) => sheet.Pages.All(p => p.OnOK()) && Destroy(sheet);

        /// <summary>QueryCancel on each page; when all agree, OnCancel, OnDestroy and true (close the sheet).</summary>
        public static bool Cancel(PropertySheet sheet)
        {
            if (!sheet.Pages.All(p => p.QueryCancel()))
            {
                return false;
            }
            foreach (var page in sheet.Pages)
            {
                page.OnCancel();
            }
            return Destroy(sheet);
        }

        internal static void RequestPropertySheet(View view, string title)
            => PropertySheetRequested?.Invoke(CreateSheet(title, view.SelectionData.SelectionObject, view.OnAddPropertyPages));

        private static PropertySheet CreateSheet(string title, object selection, Action<PropertyPageCollection> addPages)
        {
            var pages = new PropertyPageCollection();
            addPages(pages);
            var sheet = new PropertySheet(title, selection, pages);
            foreach (var page in pages)
            {
                page.ParentSheet = sheet;
                page.OnInitialize();
            }
            return sheet;
        }

        private static bool Destroy(PropertySheet sheet)
        {
            foreach (var page in sheet.Pages)
            {
                page.OnDestroy();
            }
            return true;
        }
    }
}
