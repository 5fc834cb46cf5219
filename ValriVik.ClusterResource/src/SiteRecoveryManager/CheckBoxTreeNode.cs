/*
 * A tree node with Enabled and Locked flags; setting either repaints the owning TreeView, and
 * setting Locked also sets Checked to the same value.
 */
using System.Windows.Forms;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    public class CheckBoxTreeNode : TreeNode
    {
        private bool _locked;
        private bool _enabled = true;

        public CheckBoxTreeNode() : base() { }

        public CheckBoxTreeNode(string text) : base(text) { }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                Invalidate();
            }
        }

        public bool Locked
        {
            get { return _locked; }
            set
            {
                Checked = value;
                _locked = value;
                Invalidate();
            }
        }

        void Invalidate()
        {
            // A node not yet added to a tree has no TreeView, so there is nothing to repaint.
            if (TreeView != null) { TreeView.Invalidate(); }
        }
    }
}
