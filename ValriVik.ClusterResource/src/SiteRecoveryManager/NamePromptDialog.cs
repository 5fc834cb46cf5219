/*
 * A fixed-size dialog with one text box plus OK and Cancel buttons. The buttons' DialogResult
 * values close it, and AcceptButton and CancelButton map Enter and Escape to them. OK is enabled
 * by the trimmed text, so a name made only of spaces can't be confirmed.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    /// <summary>
    /// Asks for a name; OK stays disabled while the name is blank.
    /// </summary>
    public class NamePromptDialog : Form
    {
        private readonly TextBox _name = new TextBox { Location = new Point(12, 12), Width = 260 };

        public NamePromptDialog()
        {
            // OK starts disabled because the box starts empty and TextChanged hasn't fired yet.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(116, 44), Enabled = false };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(197, 44) };
            _name.TextChanged += (sender, e) => ok.Enabled = SelectedName.Length > 0;
            Text = "Name";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(284, 79);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { _name, ok, cancel });
        }

        /// <summary>
        /// The name entered, without surrounding spaces.
        /// </summary>
        public string SelectedName => _name.Text.Trim();
    }
}
