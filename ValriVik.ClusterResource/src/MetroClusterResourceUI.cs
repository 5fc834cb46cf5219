/*
 * Provides a WinForms settings control that loads and saves connection settings for a primary and
 * a secondary storage controller through the inherited Properties dictionary. On Load, each text
 * box and check box is filled from its property key, with passwords passed through
 * ResourceCrypto.ToClearText. SaveValues writes the same keys back, encrypting passwords with
 * ToSecureText. Per-field Validating handlers flag bad hostnames and empty usernames on the
 * ErrorProvider. The control's own Validating handler reruns those checks and then asks
 * ControllerValidator to verify each controller, cancelling validation if anything fails.
 */
using System;
using System.ComponentModel;
using System.Security.Authentication;
using System.Windows.Forms;

namespace ValriVik.ClusterResource
{
    public partial class MetroClusterResourceUI : ResourceUI 
    {
        /// <summary>
        /// Counts controls currently showing an error. setError and unsetError change it only when
        /// a control's error state actually flips, so repeated calls on the same control leave it
        /// unchanged.
        /// </summary>
        private int _errorCount = 0;
        /// <summary>
        /// Decrypts stored passwords on load and encrypts them on save.
        /// </summary>
        private ResourceCrypto crypto = new ResourceCrypto();

        #region Windows Designer Generated Code

        public MetroClusterResourceUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These keys must match the ones written in SaveValues exactly, or the values will not
        /// round-trip. A missing key leaves the control at its designer default, which is empty or
        /// unchecked.
        /// </summary>
        private void ValriVikResourceUI_Load(object sender, EventArgs e)
        {
            _errorCount = 0;
            SetTextBox(PrimaryHostnameBox, "Primary Controller");
            SetTextBox(PrimaryUsernameBox, "Primary Controller Username");
            SetSecureText(PrimaryPasswordBox, "Primary Controller Password");
            SetCheckBox(PrimaryRequireSSLCheck, "Primary Controller Require SSL");

            SetTextBox(SecondaryHostnameBox, "Secondary Controller");
            SetTextBox(SecondaryUsernameBox, "Secondary Controller Username");
            SetSecureText(SecondaryPasswordBox, "Secondary Controller Password");
            SetCheckBox(SecondaryRequireSSLCheck, "Secondary Controller Require SSL");
        }

        #endregion

        /// <summary>
        /// Passwords are encrypted even when blank. Check states are stored through bool.ToString
        /// as "True" or "False", which SetCheckBox reads back with Boolean.Parse.
        /// </summary>
        public override void SaveValues()
        {
            SetProperty("Primary Controller", PrimaryHostnameBox.Text);
            SetProperty("Primary Controller Username", PrimaryUsernameBox.Text);
            SetSecureProperty("Primary Controller Password", PrimaryPasswordBox.Text);
            SetProperty("Primary Controller Require SSL", 
                        PrimaryRequireSSLCheck.Checked.ToString());

            SetProperty("Secondary Controller", SecondaryHostnameBox.Text);
            SetProperty("Secondary Controller Username", SecondaryUsernameBox.Text);
            SetSecureProperty("Secondary Controller Password", SecondaryPasswordBox.Text);
            SetProperty("Secondary Controller Require SSL",
                        SecondaryRequireSSLCheck.Checked.ToString());
        }

        private void SetTextBox(TextBox box, string key)
        {
            // A missing key leaves the box's current text unchanged.
            if (Properties.ContainsKey(key))
            {
                box.Text = Properties[key].Value;
            }
        }

        private void SetSecureText(TextBox box, string key)
        {
            // A missing or empty stored value is not decrypted and leaves the box unchanged.
            if (Properties.ContainsKey(key) && !string.IsNullOrEmpty(Properties[key].Value))
            {
                box.Text = crypto.ToClearText(Properties[key].Value);
            }
        }

        private void SetCheckBox(CheckBox box, string key)
        {
            if (!Properties.ContainsKey(key))
                return;
            bool check = false;
            // A present but empty value unchecks the box. Any string other than a boolean literal
            // makes Boolean.Parse throw FormatException.
            if (!string.IsNullOrEmpty(Properties[key].Value))
                check = Boolean.Parse(Properties[key].Value);
            box.Checked = check;
        }

        private void SetSecureProperty(string key, string value)
        {
            SetProperty(key, crypto.ToSecureText(value));
        }

        private void SetProperty(string key, string value)
        {
            // An existing ResourceProperty is updated in place rather than replaced, so any other
            // data it carries is kept.
            if (!Properties.ContainsKey(key))
            {
                Properties[key] = new ResourceProperty() {Name = key, Value = value};
            }
            else
            {
                Properties[key].Value = value;
            }
        }

        private void ValidateHostname(object sender, CancelEventArgs e)
        {
            var hostBox = (TextBox) sender;

            UriHostNameType type = Uri.CheckHostName(hostBox.Text);
            if (type == UriHostNameType.Unknown || type == UriHostNameType.Basic)
            {
                setError(hostBox, "Enter a Valid Hostname or IP Address");
                // Cancelling keeps focus in the invalid box.
                e.Cancel = true;
            }
            else
            {
                unsetError(hostBox);
            }
        }

        private void ValidateRequiredField(object sender, CancelEventArgs e)
        {
            var requiredField = (TextBox) sender;

            if (string.IsNullOrEmpty(requiredField.Text))
            {
                setError(requiredField, "Enter a Value");
                e.Cancel = true;
            }
            else
            {
                unsetError(requiredField);
            }
        }

        private void MetroClusterResourceUI_Validating(object sender, CancelEventArgs e)
        {
            string errors = "";

            try
            {
                // ValidateChildren raises Validating on every child, so the field handlers run
                // again here. The controllers are only contacted when every field passes.
                if (!ValidateChildren())
                {
                    errors += "\tOne or more values are missing or incorrect.\r\n";
                }
                else
                {
                    // Both controllers are checked so that errors for each can be reported
                    // together. A non-empty return string means that controller failed.
                    var validator = new ControllerValidator(new StorageControllerFactory());
                    string primaryError = validator.ValidateControllerInfo(PrimaryHostnameBox.Text,
                                                                           PrimaryUsernameBox.Text,
                                                                           PrimaryPasswordBox.Text,
                                                                           PrimaryRequireSSLCheck.Checked);
                    if (!string.IsNullOrEmpty(primaryError))
                        errors += "\t" + primaryError + "\r\n";

                    string secondaryError = validator.ValidateControllerInfo(SecondaryHostnameBox.Text,
                                                                             SecondaryUsernameBox.Text,
                                                                             SecondaryPasswordBox.Text,
                                                                             SecondaryRequireSSLCheck.Checked);
                    if (!string.IsNullOrEmpty(secondaryError))
                        errors += "\t" + secondaryError + "\r\n";
                }
            }
            catch (Exception ex)
            {
                // An exception from either check discards any errors collected so far and cancels
                // validation.
                MessageBox.Show("An unexpected error occured: " + ex.Message, "Errors Validating Controller Configuration", 
                          MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                e.Cancel = true;
                return;
            }

            // Each error was appended as its own tab-indented line, so they are listed one per
            // line.
            if (errors.Length > 0)
            {
                MessageBox.Show("Please correct the following errors:\r\n\r\n" + errors);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Builds a controller client with the given credentials and a fixed port of 443; no SSL
        /// setting is passed in.
        /// </summary>
        private NetApp.Ontapi.Filer.NaController CreateController(string hostname, string user, string pass)
        {
            var filer = new NetApp.Ontapi.Filer.NaController(hostname);
            filer.Credentials = new System.Net.NetworkCredential(user, pass);
            filer.Port = 443;
            return filer;
        }

        private void unsetError(Control errorControl)
        {
            // Decrement only if the control actually had error text, keeping _errorCount in step
            // with the visible errors.
            if (!string.IsNullOrEmpty(errorProvider.GetError(errorControl)))
            {
                _errorCount--;
                errorProvider.SetError(errorControl, "");
            }
        }

        private void setError(Control errorControl, string errorText)
        {
            // Count a control only on its first error, so changing its message does not inflate
            // the count.
            if (string.IsNullOrEmpty(errorProvider.GetError(errorControl)))
            {
                _errorCount++;
            }

            errorProvider.SetError(errorControl, errorText);
        }
    }
}
