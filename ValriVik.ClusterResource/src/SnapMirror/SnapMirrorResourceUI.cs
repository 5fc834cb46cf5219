/*
 * Edits a SnapMirror resource's settings: two storage locations, an update schedule, an
 * automatic-failover age limit in minutes and a preferred-owners flag. On load, the Properties
 * dictionary fills the controls. Each control change raises TextChanged. SaveValues writes the
 * values back under the same keys. Before the page can be left, the control's Validating handler
 * checks the required boxes and then runs the SnapMirrorValidator over the paths and schedule.
 */
namespace ValriVik.ClusterResource.SnapMirror
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// If your custom resource has configurable parameters, the MMC calls into
    /// this custom control so you can manage those parameters.
    /// </summary>
    public partial class SnapMirrorResourceUI : ResourceUI
    {

        public SnapMirrorResourceUI()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Read the GroupResource's info and populate the GUI.
        /// </summary>
        private void ValriVikResourceUI_Load(object sender, EventArgs e)
        {
            // The count starts from zero each time the page loads, so only errors set while the
            // page is open are counted.
            this._errorCount = 0;

            SetTextBox(this.Path1Box, "StoragePath1");
            SetTextBox(this.Path2Box, "StoragePath2");

            if (Properties.ContainsKey("Schedule"))
            {
                ScheduleChooser.StringValue = Properties["Schedule"].Value;
            }          

            int currentRPO = ONE_DAY;
            // A missing key keeps the ONE_DAY default, which the track bar shows as "Always".
            if (Properties.ContainsKey("RPOMinutes"))
            {
                string minString = Properties["RPOMinutes"].Value;
                // TryParse leaves 0 in currentRPO when it fails, so the value must be reset here;
                // otherwise bad text would read as "Never". For example, "abc" becomes 1440.
                if (!Int32.TryParse(minString, out currentRPO))
                {
                    currentRPO = ONE_DAY;
                }

                // The value is clamped to the track bar's 0..1440 range before it is assigned. For
                // example, "2000" becomes 1440, "-3" becomes 0, and a stored int.MaxValue comes
                // back as 1440.
                if (currentRPO > ONE_DAY)
                {
                    currentRPO = ONE_DAY;
                }
                else if (currentRPO < 0)
                {
                    currentRPO = 0;
                }
            }
            RpoTrackBar.Value = currentRPO;
            // Setting Value in code does not raise Scroll, so the handler is called directly to
            // bring RpoLabel up to date.
            RpoTrackBar_Scroll(RpoTrackBar, null);

            SetCheckBox(SetPreferredOwnersBox, "SetPreferredOwners", true);
        }

        /// <summary>
        /// Write the resource's parameters because we're leaving the page.
        /// Save the GUI contents into a GroupResource's Property Dictionary
        /// </summary>
        public override void SaveValues()
        {
            SetProperty("StoragePath1", Path1Box.Text);
            SetProperty("StoragePath2", Path2Box.Text);
            SetProperty("Schedule", ScheduleChooser.StringValue);

            int currentRPO = RpoTrackBar.Value;
            // The top of the slider means "Always", so it is stored as int.MaxValue rather than
            // 1440; loading turns it back into 1440.
            if (currentRPO >= ONE_DAY)
            {
                currentRPO = int.MaxValue;
            }

            SetProperty("RPOMinutes", currentRPO.ToString());

            SetProperty("SetPreferredOwners", SetPreferredOwnersBox.Checked.ToString());
        }


        private void ValidateHostname(object sender, CancelEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            string hostname = tb.Text;
            UriHostNameType type = Uri.CheckHostName(hostname);
            if (type == UriHostNameType.Unknown || type == UriHostNameType.Basic)
            {
                setError(tb, "Enter a Valid Hostname or IP Address");
                e.Cancel = true;
            }
            else
            {
                unsetError(tb);
            }
        }

        private void ValidateRequiredField(Object sender, CancelEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            if (String.IsNullOrEmpty(tb.Text))
            {
                setError(tb, "Enter a Value");
                e.Cancel = true;
            }
            else
            {
                unsetError(tb);
            }
        }

        #region Validation
        private void SnapMirrorResourceUI_Validating(object sender, CancelEventArgs e)
        {
            string error_message = "";
            try
            {
                // ValidateChildren raises each child's Validating event, so empty path boxes are
                // flagged by ValidateRequiredField. The validator only runs once every child has
                // passed.
                if (!this.ValidateChildren())
                {
                    error_message += "\tOne or more values are missing or incorrect.\r\n";
                }
                else
                {
                    var errors = this._validator.Validate(Path1Box.Text, Path2Box.Text, ScheduleChooser.StringValue, false);
                    foreach (string error in errors)
                    {
                        error_message += "\t" + error + "\r\n";
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels, so the page cannot be left with values that were
                // never checked.
                MessageBox.Show("An unexpected error occured: " + ex.Message, "Errors Validating Controller Configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
                return;
            }
            if (error_message.Length > 0)
            {
                MessageBox.Show("Please correct the following errors:\r\n\r\n" + error_message);
                e.Cancel = true;
            }
        }

        #endregion

        #region Methods to Facilitate Errors

        /// <summary>
        /// The count drops only when the control actually had an error, so clearing twice cannot
        /// make it negative.
        /// </summary>
        private void unsetError(Control errorControl)
        {
            if (!string.IsNullOrEmpty(errorProvider.GetError(errorControl)))
            {
                _errorCount--;
                errorProvider.SetError(errorControl, "");
            }
        }

        private void setError(Control errorControl, string errorText)
        {
            // The count rises only on a control's first error, so changing its text leaves it
            // counted once.
            if (string.IsNullOrEmpty(errorProvider.GetError(errorControl)))
            {
                _errorCount++;
            }
            errorProvider.SetError(errorControl, errorText);
        }

        #endregion Methods to Facilitate Errors

        private void RpoTrackBar_Scroll(object sender, EventArgs e)
        {
            // For example, values 0 through 4 show "Never", 1440 shows "Always", and 30 shows
            // "Only if mirror is less than 30 minutes old."
            if (RpoTrackBar.Value < 5)
            {
                RpoLabel.Text = "Never";
            }
            else if (RpoTrackBar.Value >= ONE_DAY)
            {
                RpoLabel.Text = "Always";
            }
            else
            {
                RpoLabel.Text = "Only if mirror is less than " + RpoTrackBar.Value + " minutes old.";
            }
            // Trigger the TextChanged event so a new parameter is included.
            OnTextChanged(new EventArgs());
        }

        private void InputChanged(object sender, EventArgs e)
        {
            OnTextChanged(new EventArgs());
        }

        private void ScheduleChooser_ScheduleChanged(object sender, EventArgs e)
        {
            OnTextChanged(new EventArgs());
        }

        private void SetPreferredOwnersBox_CheckedChanged(object sender, EventArgs e)
        {
            OnTextChanged(new EventArgs());
        }


    }
}
