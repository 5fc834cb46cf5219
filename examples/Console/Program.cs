// Plays the console (mmc.exe) for the Site Recovery Manager snap-in on the MMC stand-in: the scope tree,
// the selected node's view, its actions and verbs, and property sheets. Drag a list row onto a site to move it.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using ValriVik.ClusterResource.SiteRecoveryManager;
using View = Microsoft.ManagementConsole.View;

namespace ValriVik.ClusterResource.ConsoleExample
{
    public class ConsoleWindow : Form
    {
        private readonly SnapIn _snapIn;
        /// <summary>
        /// AllowDrop lets list rows be dropped on tree nodes.
        /// </summary>
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Left, Width = 240, HideSelection = false, AllowDrop = true };
        /// <summary>
        /// MultiSelect is off, so at most one result node is passed to SelectResults.
        /// </summary>
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true, MultiSelect = false };
        private readonly Label _message = new Label { Dock = DockStyle.Fill, Padding = new Padding(12) };
        private readonly FlowLayoutPanel _actions = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 180, FlowDirection = FlowDirection.TopDown };
        /// <summary>
        /// The current view. ConsoleHost can replace it through ViewShown as well as through the
        /// return value of ShowView.
        /// </summary>
        private View _view;
        /// <summary>
        /// The tree item for the view's scope node, recorded while the tree is rebuilt.
        /// </summary>
        private TreeNode _selected;
        /// <summary>
        /// True while Render rebuilds the controls, so the selection events those changes fire
        /// don't call back into ConsoleHost.
        /// </summary>
        private bool _rendering;

        public ConsoleWindow(SnapIn snapIn)
        {
            _snapIn = snapIn;
            Text = "Console - " + snapIn.RootNode.DisplayName;
            Size = new Size(1000, 480);
            Controls.AddRange(new Control[] { _list, _message, _actions, _tree });
            // A tree click shows the clicked node's view; selections made by Render itself are
            // ignored.
            _tree.AfterSelect += (sender, e) => { if (!_rendering) Run(() => _view = ConsoleHost.ShowView((ScopeNode)e.Node.Tag)); };
            _list.SelectedIndexChanged += (sender, e) =>
            {
                // The list is visible only for a list view, so the current view is cast to one
                // here.
                if (!_rendering) Run(() => ConsoleHost.SelectResults((MmcListView)_view, _list.SelectedItems.Cast<ListViewItem>().Select(i => (ResultNode)i.Tag).ToArray()));
            };
            _list.ItemDrag += (sender, e) => _list.DoDragDrop(e.Item, DragDropEffects.Move);
            // Only scope nodes whose default drag and drop verb is Move accept a drop; everywhere
            // else the cursor shows no effect.
            _tree.DragOver += (sender, e) => e.Effect = DropTarget(e) != null ? DragDropEffects.Move : DragDropEffects.None;
            // Paste gets only the target node and the current view; the dragged item itself isn't
            // passed on.
            _tree.DragDrop += (sender, e) => Run(() => ConsoleHost.Paste(DropTarget(e), _view));
            // Subscribed before the first ShowView, so a view shown from an action or a sheet also
            // becomes current.
            ConsoleHost.ViewShown += view => _view = view;
            ConsoleHost.PropertySheetRequested += ShowSheet;
            Run(() => _view = ConsoleHost.ShowView(snapIn.RootNode));
        }

        /// <summary>Selects the scope node with this name, as a click in the tree would.</summary>
        private void ShowNode(string displayName)
        {
            // First throws when no node has the name, and Run shows that as an error box.
            Run(() => _view = ConsoleHost.ShowView(Flatten(_snapIn.RootNode).First(n => n.DisplayName == displayName)));
        }

        /// <summary>
        /// Depth-first list of the node and all its descendants, each parent before its children.
        /// </summary>
        private static ScopeNode[] Flatten(ScopeNode node) => new[] { node }.Concat(node.Children.SelectMany(Flatten)).ToArray();

        private ScopeNode DropTarget(DragEventArgs e)
        {
            // Drag events give screen coordinates, so the point is converted to the tree's client
            // space before hit-testing. An empty spot gives null.
            var node = _tree.GetNodeAt(_tree.PointToClient(new Point(e.X, e.Y)))?.Tag as ScopeNode;
            return node?.DefaultDragAndDropVerb == DragAndDropVerb.Move ? node : null;
        }

        private void Run(System.Action call)
        {
            try
            {
                call();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Render runs whether or not the call threw, so the window always shows the snap-in's
            // state after an action.
            Render();
        }

        /// <summary>Shows the tree, view and actions as the snap-in has them now.</summary>
        private void Render()
        {
            _rendering = true;
            // A view whose scope node has left the tree gives way to the root's.
            if (_view == null || !Flatten(_snapIn.RootNode).Contains(_view.ScopeNode))
            {
                _view = ConsoleHost.ShowView(_snapIn.RootNode);
            }
            // The tree is rebuilt from scratch. TreeItem records which new item belongs to the
            // view's node, and selecting it happens while _rendering blocks AfterSelect.
            _tree.Nodes.Clear();
            _tree.Nodes.Add(TreeItem(_snapIn.RootNode));
            _tree.ExpandAll();
            _tree.SelectedNode = _selected;

            var list = _view as MmcListView;
            _list.Visible = list != null;
            _message.Visible = list == null;
            // Columns and rows are rebuilt as well; each row copies the list view's selection, so
            // the highlight matches ConsoleHost's.
            _list.Items.Clear();
            _list.Columns.Clear();
            if (list != null)
            {
                foreach (var column in list.Columns)
                {
                    _list.Columns.Add(column.Title, column.Width);
                }
                foreach (var row in list.ResultNodes)
                {
                    // Cells are the display name followed by the sub-item names; the Tag keeps the
                    // ResultNode for the selection callback.
                    _list.Items.Add(new ListViewItem(new[] { row.DisplayName }.Concat(row.SubItemDisplayNames).ToArray()) { Tag = row, Selected = list.SelectedNodes.Contains(row) });
                }
            }
            else
            {
                // Any view that isn't a list view is treated as a message view, whose description
                // supplies the title and body.
                var description = (MessageViewDescription)_view.ViewDescription;
                _message.Text = description.Title + "\r\n\r\n" + description.BodyText;
            }

            _actions.Controls.Clear();
            // Locals, so each button's lambda keeps this render's view and node rather than
            // whatever _view holds when the button is clicked.
            var view = _view;
            var node = view.ScopeNode;
            AddHeader(node.DisplayName);
            foreach (var action in node.ActionsPaneItems)
            {
                AddButton(action.DisplayName, () => ConsoleHost.DoAction(node, action));
            }
            foreach (var action in view.ActionsPaneItems)
            {
                AddButton(action.DisplayName, () => ConsoleHost.DoAction(view, action));
            }
            AddVerbs(node.EnabledStandardVerbs, () => ConsoleHost.Refresh(node), () => ConsoleHost.Delete(node), () => ShowSheet(ConsoleHost.CreatePropertySheet(node)));
            // Selection actions and verbs appear only while a row is selected, under the first
            // selected row's name.
            if (list != null && list.SelectedNodes.Count > 0)
            {
                AddHeader(list.SelectedNodes[0].DisplayName);
                foreach (var action in list.SelectionData.ActionsPaneItems)
                {
                    AddButton(action.DisplayName, () => ConsoleHost.DoSelectionAction(view, action));
                }
                AddVerbs(list.SelectionData.EnabledStandardVerbs, () => ConsoleHost.Refresh(view), () => ConsoleHost.Delete(view), () => ShowSheet(ConsoleHost.CreatePropertySheet(view)));
            }
            _rendering = false;
        }

        private TreeNode TreeItem(ScopeNode node)
        {
            var item = new TreeNode(node.DisplayName, node.Children.Select(TreeItem).ToArray()) { Tag = node };
            // Reads _view, which Render has already made sure exists.
            if (node == _view.ScopeNode)
            {
                _selected = item;
            }
            return item;
        }

        private void AddHeader(string text)
        {
            // A maximum width of 170 with height 0 wraps long headers to the button width without
            // limiting their height.
            _actions.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(170, 0), Font = new Font(Font, FontStyle.Bold) });
        }

        private void AddButton(string text, System.Action call)
        {
            var button = new Button { Text = text, Width = 170 };
            // Clicks go through Run, so errors show in a box and the window re-renders afterwards.
            button.Click += (sender, e) => Run(call);
            _actions.Controls.Add(button);
        }

        private void AddVerbs(StandardVerbs verbs, System.Action refresh, System.Action delete, System.Action properties)
        {
            // Each standard verb flag that is set adds its button, in the order Refresh, Delete,
            // Properties.
            if ((verbs & StandardVerbs.Refresh) != 0) AddButton("Refresh", refresh);
            if ((verbs & StandardVerbs.Delete) != 0) AddButton("Delete", delete);
            if ((verbs & StandardVerbs.Properties) != 0) AddButton("Properties", properties);
        }

        /// <summary>A tab a page; OK and Apply go to the pages, closing the window is Cancel.</summary>
        private void ShowSheet(PropertySheet sheet)
        {
            using (var form = new Form { Text = sheet.Title + " Properties", ClientSize = new Size(380, 350), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                var tabs = new TabControl { Location = Point.Empty, Size = new Size(380, 310) };
                foreach (var page in sheet.Pages)
                {
                    var tab = new TabPage(page.Title);
                    // Each page's own control fills its tab.
                    page.Control.Dock = DockStyle.Fill;
                    tab.Controls.Add(page.Control);
                    tabs.TabPages.Add(tab);
                }
                // Records that the sheet already finished through OK or Cancel, so FormClosing
                // doesn't ask ConsoleHost again.
                bool done = false;
                var ok = new Button { Text = "OK", Location = new Point(130, 318) };
                var cancel = new Button { Text = "Cancel", Location = new Point(212, 318) };
                var apply = new Button { Text = "Apply", Location = new Point(294, 318) };
                // The assignment sets done from ConsoleHost.Ok. The form closes only on success,
                // so a failing page keeps the sheet open.
                ok.Click += (sender, e) => { if (done = ConsoleHost.Ok(sheet)) form.Close(); };
                cancel.Click += (sender, e) => form.Close();
                apply.Click += (sender, e) => ConsoleHost.Apply(sheet);
                // Any close that isn't already done asks ConsoleHost.Cancel, and a false answer
                // cancels the close. The Cancel button takes this same path because it just calls
                // Close.
                form.FormClosing += (sender, e) => e.Cancel = !done && !(done = ConsoleHost.Cancel(sheet));
                form.Controls.AddRange(new Control[] { tabs, ok, cancel, apply });
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Options: --screenshot file.png [scope node]: shows the node (default the root), saves the window as a PNG and exits.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            var window = new ConsoleWindow(new SiteRecoveryManagerSnapIn());
            // Screenshot mode needs the file name after the flag; with the flag alone the window
            // opens normally.
            if (args.Length > 1 && args[0] == "--screenshot")
            {
                window.Shown += (sender, e) =>
                {
                    if (args.Length > 2) window.ShowNode(args[2]);
                    // DoEvents lets the window paint the newly shown node before the screen is
                    // copied.
                    Application.DoEvents();
                    using (var bitmap = new Bitmap(window.ClientSize.Width, window.ClientSize.Height))
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        // Copies the screen pixels under the client area, so anything covering the
                        // window is captured too.
                        graphics.CopyFromScreen(window.PointToScreen(Point.Empty), Point.Empty, window.ClientSize);
                        bitmap.Save(args[1], ImageFormat.Png);
                    }
                    window.Close();
                };
            }
            Application.Run(window);
        }
    }
}
