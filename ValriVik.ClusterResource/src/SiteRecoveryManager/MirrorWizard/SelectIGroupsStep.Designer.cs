namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    partial class SelectIGroupsStep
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
            this.IGroupsList = new System.Windows.Forms.CheckedListBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(134, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Select destination IGroups:";
            // 
            // IGroupsList
            // 
            this.IGroupsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.IGroupsList.FormattingEnabled = true;
            this.IGroupsList.Location = new System.Drawing.Point(22, 36);
            this.IGroupsList.Name = "IGroupsList";
            this.IGroupsList.Size = new System.Drawing.Size(349, 124);
            this.IGroupsList.TabIndex = 1;
            this.IGroupsList.SelectedIndexChanged += new System.EventHandler(this.IGroupsList_SelectedIndexChanged);
            // 
            // SelectIGroupsStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.IGroupsList);
            this.Controls.Add(this.label1);
            this.Name = "SelectIGroupsStep";
            this.Padding = new System.Windows.Forms.Padding(15);
            this.Size = new System.Drawing.Size(389, 207);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckedListBox IGroupsList;
    }
}
