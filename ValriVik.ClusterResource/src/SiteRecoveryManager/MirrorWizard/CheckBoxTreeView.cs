using System.Drawing;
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

        /// <summary>
        /// Owner drawn (OwnerDrawAll): only igroup rows get a check box, greyed when disabled or
        /// locked; the rows of a disabled igroup are written in grey.
        /// </summary>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            var igroup = e.Node as CheckBoxTreeNode ?? e.Node.Parent as CheckBoxTreeNode;
            Rectangle label = e.Node.Bounds;
            if (e.Node is CheckBoxTreeNode)
            {
                ControlPaint.DrawCheckBox(e.Graphics, label.Left - 16, label.Top + (label.Height - 13) / 2, 13, 13,
                    (e.Node.Checked ? ButtonState.Checked : ButtonState.Normal) | (igroup.Enabled && !igroup.Locked ? ButtonState.Normal : ButtonState.Inactive));
            }
            TextRenderer.DrawText(e.Graphics, e.Node.Text, Font, label, igroup == null || igroup.Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.VerticalCenter);
            base.OnDrawNode(e);
        }

        protected override void WndProc(ref Message m)
        {
            // A double click toggles the check box natively, past OnBeforeCheck.
            if (m.Msg != (int)TreeViewInterop.WM_LBUTTONDBLCLK)
            {
                base.WndProc(ref m);
            }
        }
    }
}
