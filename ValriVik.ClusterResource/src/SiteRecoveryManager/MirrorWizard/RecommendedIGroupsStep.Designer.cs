namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    partial class RecommendedIGroupsStep
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.DestinationLabel = new System.Windows.Forms.Label();
            this.DestinationIGroupTree = new ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard.CheckBoxTreeView();
            this.SourceIGroupTree = new ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard.CheckBoxTreeView();
            this.SourceLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // DestinationLabel
            // 
            this.DestinationLabel.AutoSize = true;
            this.DestinationLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DestinationLabel.Location = new System.Drawing.Point(233, 41);
            this.DestinationLabel.Name = "DestinationLabel";
            this.DestinationLabel.Size = new System.Drawing.Size(44, 13);
            this.DestinationLabel.TabIndex = 0;
            this.DestinationLabel.Text = "Site 2:";
            // 
            // DestinationIGroupTree
            // 
            this.DestinationIGroupTree.CheckBoxes = true;
            this.DestinationIGroupTree.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
            this.DestinationIGroupTree.Location = new System.Drawing.Point(233, 57);
            this.DestinationIGroupTree.Name = "DestinationIGroupTree";
            this.DestinationIGroupTree.ShowNodeToolTips = true;
            this.DestinationIGroupTree.ShowRootLines = false;
            this.DestinationIGroupTree.Size = new System.Drawing.Size(209, 215);
            this.DestinationIGroupTree.TabIndex = 2;
            this.DestinationIGroupTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.IGroupTree_AfterCheck);
            // 
            // SourceIGroupTree
            // 
            this.SourceIGroupTree.CheckBoxes = true;
            this.SourceIGroupTree.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
            this.SourceIGroupTree.Location = new System.Drawing.Point(18, 57);
            this.SourceIGroupTree.Name = "SourceIGroupTree";
            this.SourceIGroupTree.ShowNodeToolTips = true;
            this.SourceIGroupTree.ShowRootLines = false;
            this.SourceIGroupTree.Size = new System.Drawing.Size(204, 215);
            this.SourceIGroupTree.TabIndex = 1;
            this.SourceIGroupTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.IGroupTree_AfterCheck);
            // 
            // SourceLabel
            // 
            this.SourceLabel.AutoSize = true;
            this.SourceLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SourceLabel.Location = new System.Drawing.Point(18, 41);
            this.SourceLabel.Name = "SourceLabel";
            this.SourceLabel.Size = new System.Drawing.Size(44, 13);
            this.SourceLabel.TabIndex = 2;
            this.SourceLabel.Text = "Site 1:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(256, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Select one igroup for every cluster node at each site:";
            // 
            // RecommendedIGroupsStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.SourceIGroupTree);
            this.Controls.Add(this.SourceLabel);
            this.Controls.Add(this.DestinationIGroupTree);
            this.Controls.Add(this.DestinationLabel);
            this.Name = "RecommendedIGroupsStep";
            this.Padding = new System.Windows.Forms.Padding(15);
            this.Size = new System.Drawing.Size(460, 290);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label DestinationLabel;
        private ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard.CheckBoxTreeView DestinationIGroupTree;
        private CheckBoxTreeView SourceIGroupTree;
        private System.Windows.Forms.Label SourceLabel;
        private System.Windows.Forms.Label label1;
    }
}
