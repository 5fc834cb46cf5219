namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    partial class ClusterGroupStep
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
            this.AppGroupBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(167, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Select a cluster application group:";
            // 
            // AppGroupBox
            // 
            this.AppGroupBox.FormattingEnabled = true;
            this.AppGroupBox.Location = new System.Drawing.Point(21, 32);
            this.AppGroupBox.Name = "AppGroupBox";
            this.AppGroupBox.Size = new System.Drawing.Size(343, 108);
            this.AppGroupBox.TabIndex = 1;
            this.AppGroupBox.SelectedIndexChanged += new System.EventHandler(this.AppGroupBox_SelectedIndexChanged);
            // 
            // ClusterGroupStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.AppGroupBox);
            this.Controls.Add(this.label1);
            this.Name = "SelectClusterGroupStep";
            this.Padding = new System.Windows.Forms.Padding(15);
            this.Size = new System.Drawing.Size(505, 259);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox AppGroupBox;
    }
}
