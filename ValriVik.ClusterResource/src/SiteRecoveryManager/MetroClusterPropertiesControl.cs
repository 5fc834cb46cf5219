/*
 * Property page content for the metro cluster failover threshold: a slider from 0 to 1440 minutes
 * (one day) with a label that describes the chosen policy. RefreshData loads the configured value
 * into the slider, and UpdateData reads it back into a freshly loaded configuration. Both clear
 * the page's Dirty flag, which the slider's Scroll handler sets.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;

using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    public class MetroClusterPropertiesControl : System.Windows.Forms.UserControl
    {
        private const int ONE_DAY = 24 * 60;

        private MetroClusterPropertiesPage scopePropertyPage;

        private System.ComponentModel.IContainer components;

        public MetroClusterPropertiesControl(MetroClusterPropertiesPage parentPropertyPage)
        {
            InitializeComponent();

            scopePropertyPage = parentPropertyPage;
        }

        public void RefreshData(OcsrScopeNode scopeNode)
        {
            OcsrConfig config = new ClusterRegistryConfigLoader().LoadConfig();

            int rpoMinutes = config.MetroClusterRpoMinutes;
            // Clamps the stored value into the slider's 0..1440 range, because assigning an
            // out-of-range Value to a TrackBar throws.
            if (rpoMinutes > ONE_DAY)
            {
                rpoMinutes = ONE_DAY;
            }
            else if (rpoMinutes < 0)
            {
                rpoMinutes = 0;
            }

            RpoTrackBar.Value = rpoMinutes;
            // Called directly to update the label; it also sets Dirty, which is why Dirty is
            // cleared only afterwards.
            RpoTrackBar_Scroll(RpoTrackBar, null);

            scopePropertyPage.Dirty = false;
        }

        public void UpdateData(OcsrScopeNode scopeNode)
        {
            int rpoMinutes = RpoTrackBar.Value;

            // The slider's top position means a full day or more, and it is stored as
            // int.MaxValue.
            if (rpoMinutes >= ONE_DAY)
            {
                rpoMinutes = int.MaxValue;
            }

            OcsrConfig config = new ClusterRegistryConfigLoader().LoadConfig();
            config.MetroClusterRpoMinutes = rpoMinutes;
            
            scopePropertyPage.Dirty = false;
        }

        public bool CanApplyChanges()
        {
            return true;
        }

        private void RpoTrackBar_Scroll(object sender, EventArgs e)
        {
            scopePropertyPage.Dirty = true;

            // Example: 3 shows Never, 1440 shows Always, and 90 shows the 90-minute message.
            if (RpoTrackBar.Value < 5)
            {
                RpoLabel.Text = "Never";
            }
            else if (RpoTrackBar.Value >= ONE_DAY)
            {
                RpoLabel.Text = "Always";
            }
            else
            {
                RpoLabel.Text = "Only if mirror is less than " + RpoTrackBar.Value + " minutes old.";
            }
        }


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
            this.label4 = new System.Windows.Forms.Label();
            this.RpoTrackBar = new System.Windows.Forms.TrackBar();
            this.RpoLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.RpoTrackBar)).BeginInit();
            this.SuspendLayout();            
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 13);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(97, 13);
            this.label4.TabIndex = 16;
            this.label4.Text = "Automatic Failover:";
            // 
            // RpoTrackBar
            // 
            this.RpoTrackBar.LargeChange = 60;
            this.RpoTrackBar.Location = new System.Drawing.Point(16, 29);
            this.RpoTrackBar.Maximum = ONE_DAY;
            this.RpoTrackBar.Name = "RpoTrackBar";
            this.RpoTrackBar.Size = new System.Drawing.Size(321, 42);
            this.RpoTrackBar.SmallChange = 5;
            this.RpoTrackBar.TabIndex = 15;
            this.RpoTrackBar.TickFrequency = 30;
            this.RpoTrackBar.Scroll += new System.EventHandler(this.RpoTrackBar_Scroll);
            // 
            // RpoLabel
            // 
            this.RpoLabel.Anchor = System.Windows.Forms.AnchorStyles.Top
            | System.Windows.Forms.AnchorStyles.Left
            | System.Windows.Forms.AnchorStyles.Right;
            this.RpoLabel.Location = new System.Drawing.Point(52, 13);
            this.RpoLabel.Name = "RpoLabel";
            this.RpoLabel.Size = new System.Drawing.Size(285, 13);
            this.RpoLabel.TabIndex = 17;
            this.RpoLabel.Text = "Only when mirror is less than 5 minutes old.";
            this.RpoLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // MetroClusterPropertiesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.RpoTrackBar);
            this.Controls.Add(this.RpoLabel);
            this.Name = "MetroClusterPropertiesControl";
            this.Size = new System.Drawing.Size(342, 148);
            ((System.ComponentModel.ISupportInitialize)(this.RpoTrackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private Label label4;
        private TrackBar RpoTrackBar;
        private Label RpoLabel;
    }
}
