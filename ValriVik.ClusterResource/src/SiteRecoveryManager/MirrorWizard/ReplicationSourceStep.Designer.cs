namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    partial class ReplicationSourceStep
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
            this.label1 = new System.Windows.Forms.Label();
            this.ControllerCombo = new System.Windows.Forms.ComboBox();
            this.VolumeCombo = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(168, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Select a source storage controller:";
            // 
            // ControllerCombo
            // 
            this.ControllerCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ControllerCombo.FormattingEnabled = true;
            this.ControllerCombo.Location = new System.Drawing.Point(38, 34);
            this.ControllerCombo.Margin = new System.Windows.Forms.Padding(6);
            this.ControllerCombo.Name = "ControllerCombo";
            this.ControllerCombo.Size = new System.Drawing.Size(225, 21);
            this.ControllerCombo.TabIndex = 1;
            this.ControllerCombo.SelectedIndexChanged += new System.EventHandler(this.ControllerCombo_SelectedIndexChanged);
            // 
            // VolumeCombo
            // 
            this.VolumeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.VolumeCombo.Enabled = false;
            this.VolumeCombo.FormattingEnabled = true;
            this.VolumeCombo.Location = new System.Drawing.Point(38, 86);
            this.VolumeCombo.Margin = new System.Windows.Forms.Padding(6);
            this.VolumeCombo.Name = "VolumeCombo";
            this.VolumeCombo.Size = new System.Drawing.Size(225, 21);
            this.VolumeCombo.TabIndex = 3;
            this.VolumeCombo.SelectedIndexChanged += new System.EventHandler(this.VolumeCombo_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(18, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(130, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Select the source volume:";
            // 
            // ReplicationSourceStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.VolumeCombo);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ControllerCombo);
            this.Controls.Add(this.label1);
            this.Name = "ReplicationSourceStep";
            this.Padding = new System.Windows.Forms.Padding(15);
            this.Size = new System.Drawing.Size(385, 193);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox ControllerCombo;
        private System.Windows.Forms.ComboBox VolumeCombo;
        private System.Windows.Forms.Label label2;
    }
}
