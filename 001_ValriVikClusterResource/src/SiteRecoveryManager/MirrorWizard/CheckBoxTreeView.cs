using System.Windows.Forms;

namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    /// <summary>
    /// Tree of CheckBoxTreeNode igroups with their hosts as child rows. The user can check only
    /// enabled, unlocked igroups; code can set any node's Checked.
    /// </summary>
    public class CheckBoxTreeView : TreeView
    {
        protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
        {
            var node = e.Node as CheckBoxTreeNode;
            e.Cancel = e.Action != TreeViewAction.Unknown && (node == null || !node.Enabled || node.Locked);
            base.OnBeforeCheck(e);
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawNode(e);
        }

        protected override void WndProc(ref Message m)
        {
            // A double click toggles the check box natively, past OnBeforeCheck.
            if (m.Msg != (int)TreeViewInterop.WM_LBUTTONDBLCLCK)
            {
                base.WndProc(ref m);
            }
        }
    }
}
