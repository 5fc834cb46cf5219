using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    partial class WizardForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel TopPanel;
        private System.Windows.Forms.Label StepTitleLabel;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel BottomPanel;
        private System.Windows.Forms.Button PreviousButton;
        private System.Windows.Forms.Button NextButton;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.Panel StepControlPanel;
        private System.Windows.Forms.Panel LeftPanel;
        private System.Windows.Forms.Label CompletedStepLabelTemplate;
        private System.Windows.Forms.Label CurrentStepLabelTemplate;
        private System.Windows.Forms.Label LeftSeparator;
        private System.Windows.Forms.Label TopSeparator;
        private System.Windows.Forms.Label BottomSeparator;
        private System.Windows.Forms.FlowLayoutPanel SequencePanel;
        private System.Windows.Forms.Label NotStartedStepLabel;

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
            this.TopPanel = new System.Windows.Forms.Panel();
            this.TopSeparator = new System.Windows.Forms.Label();
            this.StepTitleLabel = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.BottomPanel = new System.Windows.Forms.Panel();
            this.BottomSeparator = new System.Windows.Forms.Label();
            this.PreviousButton = new System.Windows.Forms.Button();
            this.NextButton = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.StepControlPanel = new System.Windows.Forms.Panel();
            this.LeftPanel = new System.Windows.Forms.Panel();
			this.SequencePanel = new System.Windows.Forms.FlowLayoutPanel();
			this.CompletedStepLabelTemplate = new System.Windows.Forms.Label();
			this.CurrentStepLabelTemplate = new System.Windows.Forms.Label();
			this.NotStartedStepLabel = new System.Windows.Forms.Label();
			this.LeftSeparator = new System.Windows.Forms.Label();
            this.TopPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.BottomPanel.SuspendLayout();
            this.LeftPanel.SuspendLayout();
            this.SequencePanel.SuspendLayout();
            this.SuspendLayout();
            //
            // TopPanel
            //
            this.TopPanel.BackColor = System.Drawing.Color.White;
            this.TopPanel.Controls.Add(this.TopSeparator);
            this.TopPanel.Controls.Add(this.StepTitleLabel);
            this.TopPanel.Controls.Add(this.pictureBox1);
            this.TopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.TopPanel.Location = new System.Drawing.Point(0, 0);
            this.TopPanel.Name = "TopPanel";
            this.TopPanel.Size = new System.Drawing.Size(661, 45);
            this.TopPanel.TabIndex = 0;
            //
            // TopSeparator
            //
            this.TopSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.TopSeparator.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.TopSeparator.Location = new System.Drawing.Point(0, 43);
            this.TopSeparator.Name = "TopSeparator";
            this.TopSeparator.Size = new System.Drawing.Size(661, 2);
            this.TopSeparator.TabIndex = 2;
            //
            // StepTitleLabel
            //
            this.StepTitleLabel.AutoSize = true;
            this.StepTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StepTitleLabel.Location = new System.Drawing.Point(51, 10);
            this.StepTitleLabel.Name = "StepTitleLabel";
            this.StepTitleLabel.Size = new System.Drawing.Size(86, 20);
            this.StepTitleLabel.TabIndex = 1;
            this.StepTitleLabel.Text = "Step Title";
            //
            // pictureBox1
            //
            this.pictureBox1.Image = global::ValriVik.ClusterResource.SiteRecoveryManager.AssemblyResources.relationshipMirrorLarge;
            this.pictureBox1.Location = new System.Drawing.Point(12, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(33, 35);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            //
            // BottomPanel
            //
            this.BottomPanel.BackColor = System.Drawing.SystemColors.Control;
            this.BottomPanel.Controls.Add(this.BottomSeparator);
            this.BottomPanel.Controls.Add(this.PreviousButton);
            this.BottomPanel.Controls.Add(this.NextButton);
            this.BottomPanel.Controls.Add(this.CancelBtn);
            this.BottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BottomPanel.Location = new System.Drawing.Point(200, 339);
            this.BottomPanel.Name = "BottomPanel";
            this.BottomPanel.Size = new System.Drawing.Size(461, 47);
            this.BottomPanel.TabIndex = 2;
            //
            // BottomSeparator
            //
            this.BottomSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.BottomSeparator.Dock = System.Windows.Forms.DockStyle.Top;
            this.BottomSeparator.Location = new System.Drawing.Point(0, 0);
            this.BottomSeparator.Name = "BottomSeparator";
            this.BottomSeparator.Size = new System.Drawing.Size(461, 2);
            this.BottomSeparator.TabIndex = 3;
            //
            // PreviousButton
            //
            this.PreviousButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PreviousButton.Location = new System.Drawing.Point(188, 12);
            this.PreviousButton.Name = "PreviousButton";
            this.PreviousButton.Size = new System.Drawing.Size(75, 23);
            this.PreviousButton.TabIndex = 1;
            this.PreviousButton.Text = "< &Previous";
            this.PreviousButton.UseVisualStyleBackColor = true;
            this.PreviousButton.Click += new System.EventHandler(this.PreviousButton_Click);
            //
            // NextButton
            //
            this.NextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.NextButton.Location = new System.Drawing.Point(269, 12);
            this.NextButton.Name = "NextButton";
            this.NextButton.Size = new System.Drawing.Size(75, 23);
            this.NextButton.TabIndex = 2;
            this.NextButton.Text = "&Next >";
            this.NextButton.UseVisualStyleBackColor = true;
            this.NextButton.Click += new System.EventHandler(this.NextButton_Click);
            //
            // CancelBtn
            //
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(374, 12);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(75, 23);
            this.CancelBtn.TabIndex = 3;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.UseVisualStyleBackColor = true;
            //
            // StepControlPanel
            //
            this.StepControlPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.StepControlPanel.Location = new System.Drawing.Point(200, 45);
            this.StepControlPanel.Name = "StepControlPanel";
            this.StepControlPanel.Size = new System.Drawing.Size(461, 341);
            this.StepControlPanel.TabIndex = 4;
            //
            // LeftPanel
            //
            this.LeftPanel.Controls.Add(this.SequencePanel);
            this.LeftPanel.Controls.Add(this.LeftSeparator);
            this.LeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.LeftPanel.Location = new System.Drawing.Point(0, 45);
            this.LeftPanel.Name = "LeftPanel";
            this.LeftPanel.Size = new System.Drawing.Size(200, 341);
            this.LeftPanel.TabIndex = 6;
            //
            // SequencePanel
            //
            this.SequencePanel.AutoSize = true;
            this.SequencePanel.Controls.Add(this.CompletedStepLabelTemplate);
            this.SequencePanel.Controls.Add(this.CurrentStepLabelTemplate);
            this.SequencePanel.Controls.Add(this.NotStartedStepLabel);
            this.SequencePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SequencePanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.SequencePanel.Location = new System.Drawing.Point(0, 0);
            this.SequencePanel.Name = "SequencePanel";
            this.SequencePanel.Padding = new System.Windows.Forms.Padding(15);
            this.SequencePanel.Size = new System.Drawing.Size(198, 341);
            this.SequencePanel.TabIndex = 6;
            this.SequencePanel.WrapContents = false;
            //
            // CompletedStepLabelTemplate
            //
            this.CompletedStepLabelTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            this.CompletedStepLabelTemplate.Location = new System.Drawing.Point(18, 18);
            this.CompletedStepLabelTemplate.Margin = new System.Windows.Forms.Padding(3);
            this.CompletedStepLabelTemplate.Name = "CompletedStepLabelTemplate";
            this.CompletedStepLabelTemplate.Size = new System.Drawing.Size(160, 23);
            this.CompletedStepLabelTemplate.TabIndex = 0;
            this.CompletedStepLabelTemplate.Text = "Completed Step";
            this.CompletedStepLabelTemplate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // CurrentStepLabelTemplate
            //
            this.CurrentStepLabelTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            this.CurrentStepLabelTemplate.BackColor = System.Drawing.SystemColors.MenuHighlight;
            this.CurrentStepLabelTemplate.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.CurrentStepLabelTemplate.Location = new System.Drawing.Point(18, 47);
            this.CurrentStepLabelTemplate.Margin = new System.Windows.Forms.Padding(3);
            this.CurrentStepLabelTemplate.Name = "CurrentStepLabelTemplate";
            this.CurrentStepLabelTemplate.Size = new System.Drawing.Size(160, 23);
            this.CurrentStepLabelTemplate.TabIndex = 3;
            this.CurrentStepLabelTemplate.Text = "Current Step";
            this.CurrentStepLabelTemplate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // NotStartedStepLabel
            //
            this.NotStartedStepLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            this.NotStartedStepLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this.NotStartedStepLabel.Location = new System.Drawing.Point(18, 76);
            this.NotStartedStepLabel.Margin = new System.Windows.Forms.Padding(3);
            this.NotStartedStepLabel.MaximumSize = new System.Drawing.Size(400, 23);
            this.NotStartedStepLabel.Name = "NotStartedStepLabel";
            this.NotStartedStepLabel.Size = new System.Drawing.Size(160, 23);
            this.NotStartedStepLabel.TabIndex = 4;
            this.NotStartedStepLabel.Text = "Not Started Step";
            this.NotStartedStepLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LeftSeparator
            //
            this.LeftSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.LeftSeparator.Dock = System.Windows.Forms.DockStyle.Right;
            this.LeftSeparator.Location = new System.Drawing.Point(198, 0);
            this.LeftSeparator.Name = "LeftSeparator";
            this.LeftSeparator.Size = new System.Drawing.Size(2, 341);
            this.LeftSeparator.TabIndex = 0;
            //
            // WizardForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(661, 386);
            this.Controls.Add(this.BottomPanel);
            this.Controls.Add(this.StepControlPanel);
            this.Controls.Add(this.LeftPanel);
            this.Controls.Add(this.TopPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Cluster Mirror Wizard";
            this.Load += new System.EventHandler(this.WizardForm_Load);
            this.TopPanel.ResumeLayout(false);
            this.TopPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.BottomPanel.ResumeLayout(false);
            this.LeftPanel.ResumeLayout(false);
            this.LeftPanel.PerformLayout();
            this.SequencePanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
