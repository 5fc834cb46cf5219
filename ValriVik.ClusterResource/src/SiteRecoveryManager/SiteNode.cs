/*
 * Represents one named site as a node in the management console tree, with a result-pane list
 * view, Refresh and Delete verbs, and paste or drag-and-drop of controllers and nodes onto it.
 * Both delete and paste fetch the configuration from the owning snap-in and name this site by its
 * DisplayName, so the display name must match the site's name in that configuration. A null
 * configuration makes either action do nothing.
 */
using System.Windows.Forms;
using ValriVik.ClusterResource.Config;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using System.Text;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    public class SiteNode : ScopeNode
    {
        /// <summary>
        /// Created once and shared by every site node; it keeps scope nodes out of the result pane
        /// and allows only one selected item at a time.
        /// </summary>
        private static readonly MmcListViewDescription _siteViewDescription = new MmcListViewDescription
        {
            DisplayName = "All Objects",
            ViewType = typeof(SiteListView),
            Options = MmcListViewOptions.ExcludeScopeNodes | MmcListViewOptions.SingleSelect
        };

        public SiteNode(string name) : base(true)
        {
            DisplayName = name;
            // These indexes point into the snap-in's image lists, which LoadImages fills in a
            // fixed order.
            ImageIndex = (int)NodeIcons.ReplicationSite;
            SelectedImageIndex = (int)NodeIcons.ReplicationSite;
            ViewDescriptions.Add(_siteViewDescription);
            ViewDescriptions.DefaultIndex = 0;
            EnabledStandardVerbs = StandardVerbs.Refresh | StandardVerbs.Delete;
            DefaultDragAndDropVerb = DragAndDropVerb.Move;
            // Only these two format ids can be pasted here, and OnPaste reads exactly these two.
            SetAllowedClipboardFormatIdsForPaste(new[] { "OcsrController", "OcsrNode" });
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);
        }

        protected override void OnDelete(SyncStatus status)
        {
            var messageBoxParameters = new MessageBoxParameters
            {
                Caption = "Confirm Delete",
                Text = $"Are you sure you want to delete site {DisplayName}?",
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Asterisk
            };
            // Any answer but Yes, including closing the dialog, leaves both the configuration and
            // the tree unchanged.
            if (SnapIn.Console.ShowDialog(messageBoxParameters) != DialogResult.Yes)
            {
                return;
            }
            var config = ((SiteRecoveryManagerSnapIn)SnapIn).GetConfig();
            if (config == null)
            {
                return;
            }
            // The configuration is changed before the node leaves the tree, so a throw here keeps
            // the node visible.
            config.DeleteSite(DisplayName);
            Parent.Children.Remove(this);
        }

        /// <summary>
        /// The controller format is tried first, so when both formats carry data only the
        /// controller is moved; true reports that one move happened.
        /// </summary>
        protected override bool OnPaste(SharedData data, DragAndDropVerb pasteType, SyncStatus status)
        {
            var config = ((SiteRecoveryManagerSnapIn)SnapIn).GetConfig();
            if (config == null)
            {
                return false;
            }

            // Adding the item requests data in that format; GetData gives null when the source
            // supplied none.
            data.Add(new SharedDataItem("OcsrController"));
            var dataBytes = data.GetItem("OcsrController").GetData();
            if (dataBytes != null)
            {
                // Names are decoded as UTF-16, so the source must encode them the same way.
                string controllerName = Encoding.Unicode.GetString(dataBytes);
                config.MoveControllerToSite(controllerName, DisplayName);
                return true;
            }

            dataBytes = null;
            data.Add(new SharedDataItem("OcsrNode"));
            dataBytes = data.GetItem("OcsrNode").GetData();
            if (dataBytes != null)
            {
                string nodeName = Encoding.Unicode.GetString(dataBytes);
                config.MoveNodeToSite(nodeName, DisplayName);
                return true;
            }

            // Neither format carried data, so nothing moved.
            return false;
        }
    }
}
