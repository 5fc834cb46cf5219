namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    partial class ProgressStep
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
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.StatusBox = new System.Windows.Forms.RichTextBox();
			this.ReplicationWorker = new System.ComponentModel.BackgroundWorker();
			this.StatusLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// progressBar1
			// 
			this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar1.BackColor = System.Drawing.SystemColors.Window;
			this.progressBar1.Location = new System.Drawing.Point(18, 171);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(431, 23);
			this.progressBar1.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(18, 154);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(51, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "Progress:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(19, 19);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(77, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Current Status:";
			// 
			// StatusBox
			// 
			this.StatusBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.StatusBox.BackColor = System.Drawing.SystemColors.Window;
			this.StatusBox.Location = new System.Drawing.Point(18, 35);
			this.StatusBox.Name = "StatusBox";
			this.StatusBox.ReadOnly = true;
			this.StatusBox.Size = new System.Drawing.Size(431, 116);
			this.StatusBox.TabIndex = 0;
			this.StatusBox.Text = "";
			// 
			// ReplicationWorker
			// 
			this.ReplicationWorker.WorkerReportsProgress = true;
			this.ReplicationWorker.WorkerSupportsCancellation = true;
			this.ReplicationWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.ReplicationWorker_DoWork);
			this.ReplicationWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.ReplicationWorker_ProgressChanged);
			this.ReplicationWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.ReplicationWorker_RunWorkerCompleted);
			// 
			// StatusLabel
			// 
			this.StatusLabel.AutoSize = true;
			this.StatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.StatusLabel.Location = new System.Drawing.Point(102, 19);
			this.StatusLabel.Name = "StatusLabel";
			this.StatusLabel.Size = new System.Drawing.Size(61, 13);
			this.StatusLabel.TabIndex = 4;
			this.StatusLabel.Text = "Not Started";
			// 
			// ProgressStep
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.StatusLabel);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.StatusBox);
			this.Name = "ProgressStep";
			this.Padding = new System.Windows.Forms.Padding(15);
			this.Size = new System.Drawing.Size(467, 231);
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RichTextBox StatusBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.ComponentModel.BackgroundWorker ReplicationWorker;
        private System.Windows.Forms.Label StatusLabel;
    }
}
