namespace ValriVik.ClusterResource.SnapMirror
{
    partial class SnapMirrorResourceUI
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
            this.components = new System.ComponentModel.Container();
            ValriVik.ClusterResource.Config.SnapMirrorSchedule snapMirrorSchedule1 = new ValriVik.ClusterResource.Config.SnapMirrorSchedule();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.RpoTrackBar = new System.Windows.Forms.TrackBar();
            this.label4 = new System.Windows.Forms.Label();
            this.RpoLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.Path2Box = new System.Windows.Forms.TextBox();
            this.Path1Box = new System.Windows.Forms.TextBox();
            this.ScheduleChooser = new ValriVik.ClusterResource.SnapMirror.SnapMirrorScheduleControl();
            this.SetPreferredOwnersBox = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RpoTrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 94);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(93, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Update Schedule:";
            // 
            // RpoTrackBar
            // 
            this.RpoTrackBar.LargeChange = 60;
            this.RpoTrackBar.Location = new System.Drawing.Point(136, 212);
            this.RpoTrackBar.Maximum = SnapMirrorResourceUI.ONE_DAY;
            this.RpoTrackBar.Name = "RpoTrackBar";
            this.RpoTrackBar.Size = new System.Drawing.Size(203, 42);
            this.RpoTrackBar.SmallChange = 5;
            this.RpoTrackBar.TabIndex = 4;
            this.RpoTrackBar.TickFrequency = 30;
            this.RpoTrackBar.Scroll += new System.EventHandler(this.RpoTrackBar_Scroll);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 196);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(97, 13);
            this.label4.TabIndex = 13;
            this.label4.Text = "Automatic Failover:";
            // 
            // RpoLabel
            // 
            this.RpoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.RpoLabel.Location = new System.Drawing.Point(92, 196);
            this.RpoLabel.Name = "RpoLabel";
            this.RpoLabel.Size = new System.Drawing.Size(247, 13);
            this.RpoLabel.TabIndex = 14;
            this.RpoLabel.Text = "Only when mirror is less than 5 minutes old.";
            this.RpoLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(110, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "SnapMirror Locations:";
            // 
            // Path2Box
            // 
            this.Path2Box.Location = new System.Drawing.Point(145, 41);
            this.Path2Box.MaxLength = 80;
            this.Path2Box.Name = "Path2Box";
            this.Path2Box.Size = new System.Drawing.Size(194, 20);
            this.Path2Box.TabIndex = 2;
            this.toolTip1.SetToolTip(this.Path2Box, "<controller>:<volume>");
            this.Path2Box.TextChanged += new System.EventHandler(this.InputChanged);
            this.Path2Box.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateRequiredField);
            // 
            // Path1Box
            // 
            this.Path1Box.Location = new System.Drawing.Point(145, 15);
            this.Path1Box.MaxLength = 80;
            this.Path1Box.Name = "Path1Box";
            this.Path1Box.Size = new System.Drawing.Size(194, 20);
            this.Path1Box.TabIndex = 1;
            this.toolTip1.SetToolTip(this.Path1Box, "<controller>:<volume>");
            this.Path1Box.TextChanged += new System.EventHandler(this.InputChanged);
            this.Path1Box.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateRequiredField);
            // 
            // ScheduleChooser
            // 
            this.ScheduleChooser.EnableSyncMode = true;
            this.ScheduleChooser.Location = new System.Drawing.Point(145, 94);
            this.ScheduleChooser.Name = "ScheduleChooser";
            this.ScheduleChooser.Size = new System.Drawing.Size(194, 81);
            this.ScheduleChooser.StringValue = "- - - -";
            this.ScheduleChooser.TabIndex = 3;
            snapMirrorSchedule1.DaysOfMonth = "-";
            snapMirrorSchedule1.DaysOfWeek = "-";
            snapMirrorSchedule1.Hours = "-";
            snapMirrorSchedule1.MaxTransferRate = null;
            snapMirrorSchedule1.Minutes = "-";
            snapMirrorSchedule1.ScheduleType = ValriVik.ClusterResource.Config.SnapMirrorScheduleType.Async;
            this.ScheduleChooser.Value = snapMirrorSchedule1;
            this.ScheduleChooser.ScheduleChanged += new System.EventHandler(this.ScheduleChooser_ScheduleChanged);
            // 
            // SetPreferredOwnersBox
            // 
            this.SetPreferredOwnersBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.SetPreferredOwnersBox.Checked = true;
            this.SetPreferredOwnersBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.SetPreferredOwnersBox.Location = new System.Drawing.Point(11, 266);
            this.SetPreferredOwnersBox.Name = "SetPreferredOwnersBox";
            this.SetPreferredOwnersBox.Size = new System.Drawing.Size(140, 32);
            this.SetPreferredOwnersBox.TabIndex = 5;
            this.SetPreferredOwnersBox.Text = "Set Group Preferred Owners:";
            this.SetPreferredOwnersBox.UseVisualStyleBackColor = true;
            this.SetPreferredOwnersBox.CheckedChanged += new System.EventHandler(this.SetPreferredOwnersBox_CheckedChanged);
            // 
            // SnapMirrorResourceUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.SetPreferredOwnersBox);
            this.Controls.Add(this.Path2Box);
            this.Controls.Add(this.ScheduleChooser);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.RpoTrackBar);
            this.Controls.Add(this.Path1Box);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.RpoLabel);
            this.Name = "SnapMirrorResourceUI";
            this.Size = new System.Drawing.Size(356, 315);
            this.Load += new System.EventHandler(this.ValriVikResourceUI_Load);
            this.Validating += new System.ComponentModel.CancelEventHandler(this.SnapMirrorResourceUI_Validating);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RpoTrackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ResourceCrypto crypto = new ResourceCrypto();

        private const int ONE_DAY = 1440;

        private int _errorCount = 0;

        private SnapMirrorValidator _validator = new SnapMirrorValidator();

        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label RpoLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TrackBar RpoTrackBar;
        private System.Windows.Forms.TextBox Path1Box;
        private System.Windows.Forms.TextBox Path2Box;
        private System.Windows.Forms.Label label1;
        private SnapMirrorScheduleControl ScheduleChooser;
        private System.Windows.Forms.CheckBox SetPreferredOwnersBox;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
