namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    partial class SnapMirrorDestinationStep
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.NewVolumeNameBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.AggrCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.ControllerCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // NewVolumeNameBox
            // 
            this.NewVolumeNameBox.BackColor = System.Drawing.SystemColors.Window;
            this.NewVolumeNameBox.Location = new System.Drawing.Point(39, 78);
            this.NewVolumeNameBox.Name = "NewVolumeNameBox";
            this.NewVolumeNameBox.Size = new System.Drawing.Size(225, 20);
            this.NewVolumeNameBox.TabIndex = 9;
            this.NewVolumeNameBox.TextChanged += new System.EventHandler(this.NewVolumeNameBox_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(18, 61);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(197, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "Enter a name for the destination volume:";
            // 
            // AggrCombo
            // 
            this.AggrCombo.BackColor = System.Drawing.SystemColors.Window;
            this.AggrCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AggrCombo.FormattingEnabled = true;
            this.AggrCombo.Location = new System.Drawing.Point(39, 120);
            this.AggrCombo.Margin = new System.Windows.Forms.Padding(6);
            this.AggrCombo.Name = "AggrCombo";
            this.AggrCombo.Size = new System.Drawing.Size(225, 21);
            this.AggrCombo.TabIndex = 10;
            this.AggrCombo.SelectedIndexChanged += new System.EventHandler(this.AggrCombo_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(18, 101);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(199, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "Select an aggregate for the new volume:";
            // 
            // ControllerCombo
            // 
            this.ControllerCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ControllerCombo.FormattingEnabled = true;
            this.ControllerCombo.Location = new System.Drawing.Point(39, 34);
            this.ControllerCombo.Margin = new System.Windows.Forms.Padding(6);
            this.ControllerCombo.Name = "ControllerCombo";
            this.ControllerCombo.Size = new System.Drawing.Size(225, 21);
            this.ControllerCombo.TabIndex = 1;
            this.ControllerCombo.SelectedIndexChanged += new System.EventHandler(this.ControllerCombo_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(187, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Select a destination storage controller:";
            // 
            // SnapMirrorDestinationStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.NewVolumeNameBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.AggrCombo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.ControllerCombo);
            this.Controls.Add(this.label1);
            this.Name = "SnapMirrorDestinationStep";
            this.Padding = new System.Windows.Forms.Padding(15);
            this.Size = new System.Drawing.Size(373, 228);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox ControllerCombo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox NewVolumeNameBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox AggrCombo;
        private System.Windows.Forms.Label label3;
    }
}
