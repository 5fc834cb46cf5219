namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    partial class BeforeYouBeginStep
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
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(15, 15);
            this.label1.Margin = new System.Windows.Forms.Padding(15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(371, 114);
            this.label1.TabIndex = 0;
            this.label1.Text = "This wizard will guide you through the process of protecting a Windows Failover Cluster application group with ValriVik replication technology.\r\n";
            // 
            // BeforeYouBeginStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Name = "MirrorWizardBeforeYouBegin";
            this.Size = new System.Drawing.Size(401, 176);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label label1;
    }
}
