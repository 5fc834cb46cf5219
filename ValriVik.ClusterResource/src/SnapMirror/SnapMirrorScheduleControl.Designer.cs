namespace ValriVik.ClusterResource.SnapMirror
{
    partial class SnapMirrorScheduleControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ScheduleChooser = new System.Windows.Forms.ComboBox();
            this.ScheduleStringBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.MaxTransferRateBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // ScheduleChooser
            // 
            this.ScheduleChooser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ScheduleChooser.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ScheduleChooser.FormattingEnabled = true;
            this.ScheduleChooser.Location = new System.Drawing.Point(0, 0);
            this.ScheduleChooser.Name = "ScheduleChooser";
            this.ScheduleChooser.Size = new System.Drawing.Size(225, 21);
            this.ScheduleChooser.TabIndex = 0;
            this.ScheduleChooser.SelectedIndexChanged += new System.EventHandler(this.ScheduleChooser_SelectedIndexChanged);
            // 
            // ScheduleStringBox
            // 
            this.ScheduleStringBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ScheduleStringBox.Location = new System.Drawing.Point(0, 28);
            this.ScheduleStringBox.Name = "ScheduleStringBox";
            this.ScheduleStringBox.Size = new System.Drawing.Size(225, 20);
            this.ScheduleStringBox.TabIndex = 1;
            this.ScheduleStringBox.TextChanged += new System.EventHandler(this.ScheduleStringBox_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 57);
            this.label1.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Max Transfer (kbps):";
            // 
            // MaxTransferRateBox
            // 
            this.MaxTransferRateBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MaxTransferRateBox.Location = new System.Drawing.Point(113, 54);
            this.MaxTransferRateBox.MaxLength = 8;
            this.MaxTransferRateBox.Name = "MaxTransferRateBox";
            this.MaxTransferRateBox.Size = new System.Drawing.Size(112, 20);
            this.MaxTransferRateBox.TabIndex = 3;
            this.MaxTransferRateBox.TextChanged += new System.EventHandler(this.MaxTransferRateBox_TextChanged);
            this.MaxTransferRateBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MaxTransferRateBox_KeyPress);
            // 
            // SnapMirrorScheduleControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.MaxTransferRateBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ScheduleStringBox);
            this.Controls.Add(this.ScheduleChooser);
            this.Name = "SnapMirrorScheduleControl";
            this.Size = new System.Drawing.Size(228, 81);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox ScheduleChooser;
        private System.Windows.Forms.TextBox ScheduleStringBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox MaxTransferRateBox;

    }
}
