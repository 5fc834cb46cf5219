/*
 * Hosts a WinForms control for a cluster resource's settings: a primary controller picked from a
 * drop-down list and two check boxes. On Load it reads the registry-backed config, fills the list
 * with controllers whose partner is another configured controller, and restores any values found
 * in Properties. Each edit is re-raised as this control's TextChanged. Validating keeps focus here
 * until a controller is chosen and the validator returns no errors. SaveValues writes all three
 * settings back as strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Management.Automation;
using System.Windows.Forms;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.MetroCluster
{
    public class MetroClusterResourceUI : ResourceUI
    {
        /// <summary>
        /// Validate takes the chosen controller name and returns a list of error messages; an empty
        /// list lets validation pass.
        /// </summary>
        MetroClusterValidator _validator = new MetroClusterValidator();
        /// <summary>
        /// Number of controls currently showing an ErrorProvider message, changed only by setError
        /// and unsetError.
        /// </summary>
        private int _errorCount;

        private IContainer components;
        private ErrorProvider errorProvider;
        private Label label1;
        private ComboBox PrimaryControllerBox;
        private CheckBox RestartCsvsBox;
        private CheckBox SetPreferredOwnersBox;

        public MetroClusterResourceUI()
        {
            InitializeComponent();
        }

        private void ValriVikResourceUI_Load(object sender, EventArgs e)
        {
            var loader = new ClusterRegistryConfigLoader();
            var config = loader.LoadConfig();

            // list all the controllers that have partners configured in the ocsr config, for the
            // partner name might contain a configurable domain.
            var ctrlNames =
                config.Controllers.Where(c => !String.IsNullOrEmpty(c.Partner) && c.Name != c.Partner && config.GetController(c.Partner) != null)
                      .Select(c => c.Name).ToArray();

            // Cleared before refilling so a repeated Load does not list controllers twice.
            PrimaryControllerBox.Items.Clear();
            PrimaryControllerBox.Items.AddRange(ctrlNames);
                                                
            // Applied only when a value was saved; otherwise the box stays empty, and Validating
            // will refuse it.
            if (Properties.ContainsKey("Primary Controller"))
                PrimaryControllerBox.Text = Properties["Primary Controller"].Value;

            SetCheckBox(RestartCsvsBox, "Restart Failed CSVs", false);
            // The default here is true, matching the designer's initial Checked state for this
            // box.
            SetCheckBox(SetPreferredOwnersBox, "SetPreferredOwners", true);

            return;
        }

        public override void SaveValues()
        {
            SetProperty("Primary Controller", PrimaryControllerBox.Text);
            // bool.ToString stores "True" or "False".
            SetProperty("Restart Failed CSVs", RestartCsvsBox.Checked.ToString());
            SetProperty("SetPreferredOwners", SetPreferredOwnersBox.Checked.ToString());
        }

        private NetApp.Ontapi.Filer.NaController CreateController(String hostname, String user, String pass)
        {
            // Only builds the client object with credentials and HTTPS port 443; no connection is
            // opened here.
            var controller = new NetApp.Ontapi.Filer.NaController(hostname);

            controller.Credentials = new NetApp.Ontapi.OntapiCredential(user, pass);
            controller.Port = 443;

            return controller;
        }

        // Helper utility function that resets the error on a control if an error 
        // had formerly been set on it.  It will set the _errorCount accordingly.
        private void unsetError(Control errorControl)
        {
            if (!string.IsNullOrEmpty(errorProvider.GetError(errorControl)))
            {
                this._errorCount--;
                errorProvider.SetError(errorControl, "");
            }
        }

        // Helper utility function that sets an error on a control if an error
        // had not formerly been set on it.  It will set the _errorCount accordingly.
        private void setError(Control errorControl, string errorText)
        {
            if (string.IsNullOrEmpty(errorProvider.GetError(errorControl)))
            {
                this._errorCount++;
            }
            // The message is replaced even when the count does not change, so a second call on the
            // same control updates the text without counting twice.
            errorProvider.SetError(errorControl, errorText);
        }

        private void MetroClusterResourceUI_Validating(object sender, CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(PrimaryControllerBox.Text))
            {
                MessageBox.Show("Please select a MetroCluster controller");
                e.Cancel = true;
                return;
            }

            // Messages are joined one per line with a leading tab; for errors "a" and "b" the text
            // is "\ta\r\n\tb\r\n".
            IList<string> errors = _validator.Validate(PrimaryControllerBox.Text);
            var errorString = "";
            foreach (var error in errors)
                errorString += "\t" + error + "\r\n";

            if (errorString.Length > 0)
            {
                MessageBox.Show("Please correct the following errors:\r\n\r\n" + errorString);
                // Cancelling keeps focus on this control until the errors are resolved.
                e.Cancel = true;
            }
        }

        private void PrimaryControllerBox_TextChanged(object sender, EventArgs e)
        {
            // Forwards the edit as this control's TextChanged so code listening on the control
            // sees selection and check box changes too.
            OnTextChanged(new EventArgs());
        }

        private void RestartCsvsBox_CheckedChanged(object sender, EventArgs e)
        {
            OnTextChanged(new EventArgs());
        }

        private void SetPreferredOwnersBox_CheckedChanged(object sender, EventArgs e)
        {
            OnTextChanged(new EventArgs());
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the ErrorProvider, so disposing it also releases that provider.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires Load and Validating; those handlers run only because of these
        /// subscriptions.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.errorProvider = new ErrorProvider(this.components);
            this.label1 = new Label();
            this.PrimaryControllerBox = new ComboBox();
            this.RestartCsvsBox = new CheckBox();
            this.SetPreferredOwnersBox = new CheckBox();
            ((ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(14, 16);
            this.label1.Name = "label1";
            this.label1.Size = new Size(91, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Primary Controller:";
            // 
            // PrimaryControllerBox
            // 
            this.PrimaryControllerBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.PrimaryControllerBox.FormattingEnabled = true;
            this.PrimaryControllerBox.Location = new Point(138, 13);
            this.PrimaryControllerBox.Name = "PrimaryControllerBox";
            this.PrimaryControllerBox.Size = new Size(182, 21);
            this.PrimaryControllerBox.TabIndex = 3;
            this.PrimaryControllerBox.TextChanged += new EventHandler(this.PrimaryControllerBox_TextChanged);
            // 
            // RestartCsvsBox
            // 
            this.RestartCsvsBox.CheckAlign = ContentAlignment.MiddleRight;
            this.RestartCsvsBox.Location = new Point(11, 42);
            this.RestartCsvsBox.Name = "RestartCsvsBox";
            this.RestartCsvsBox.Size = new Size(140, 24);
            this.RestartCsvsBox.TabIndex = 4;
            this.RestartCsvsBox.Text = "Restart Failed CSVs:";
            this.RestartCsvsBox.UseVisualStyleBackColor = true;
            this.RestartCsvsBox.CheckedChanged += new EventHandler(this.RestartCsvsBox_CheckedChanged);
            // 
            // SetPreferredOwnersBox
            // 
            this.SetPreferredOwnersBox.CheckAlign = ContentAlignment.MiddleRight;
            this.SetPreferredOwnersBox.Checked = true;
            this.SetPreferredOwnersBox.CheckState = CheckState.Checked;
            this.SetPreferredOwnersBox.Location = new Point(11, 72);
            this.SetPreferredOwnersBox.Name = "SetPreferredOwnersBox";
            this.SetPreferredOwnersBox.Size = new Size(140, 32);
            this.SetPreferredOwnersBox.TabIndex = 5;
            this.SetPreferredOwnersBox.Text = "Set Group Preferred Owners:";
            this.SetPreferredOwnersBox.UseVisualStyleBackColor = true;
            this.SetPreferredOwnersBox.CheckedChanged += new EventHandler(this.SetPreferredOwnersBox_CheckedChanged);
            // 
            // MetroClusterResourceUI
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.SetPreferredOwnersBox);
            this.Controls.Add(this.RestartCsvsBox);
            this.Controls.Add(this.PrimaryControllerBox);
            this.Controls.Add(this.label1);
            this.Name = "MetroClusterResourceUI";
            this.Size = new Size(356, 235);
            this.Load += new EventHandler(this.ValriVikResourceUI_Load);
            this.Validating += new CancelEventHandler(this.MetroClusterResourceUI_Validating);
            ((ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
