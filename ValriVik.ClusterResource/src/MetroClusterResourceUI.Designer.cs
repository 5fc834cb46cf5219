using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValriVik.ClusterResource
{
    partial class MetroClusterResourceUI
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;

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
            components = new Container();
            groupBox2 = new GroupBox();
            SecondaryHostnameBox = new TextBox();
            SecondaryUsernameBox = new TextBox();
            SecondaryPasswordBox = new TextBox();
            SecondaryRequireSSLCheck = new CheckBox();
            label4 = new Label();
            label5 = new Label();
            label6 = new Label();
            groupBox1 = new GroupBox();
            PrimaryHostnameBox = new TextBox();
            PrimaryUsernameBox = new TextBox();
            PrimaryPasswordBox = new TextBox();
            PrimaryRequireSSLCheck = new CheckBox();
            label1 = new Label();
            label3 = new Label();
            label2 = new Label();
            errorProvider = new ErrorProvider(components);
            groupBox2.SuspendLayout();
            groupBox1.SuspendLayout();
            ((ISupportInitialize)(errorProvider)).BeginInit();
            SuspendLayout();
            // 
            // groupBox2
            // 
            groupBox2.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            groupBox2.Controls.Add(SecondaryHostnameBox);
            groupBox2.Controls.Add(SecondaryUsernameBox);
            groupBox2.Controls.Add(SecondaryPasswordBox);
            groupBox2.Controls.Add(SecondaryRequireSSLCheck);
            groupBox2.Controls.Add(label4);
            groupBox2.Controls.Add(label5);
            groupBox2.Controls.Add(label6);
            groupBox2.Location = new Point(3, 134);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(350, 133);
            groupBox2.TabIndex = 3;
            groupBox2.TabStop = false;
            groupBox2.Text = "Secondary Controller";
            // 
            // SecondaryHostnameBox
            // 
            SecondaryHostnameBox.Location = new Point(88, 19);
            SecondaryHostnameBox.MaxLength = 60;
            SecondaryHostnameBox.Name = "SecondaryHostnameBox";
            SecondaryHostnameBox.Size = new Size(201, 20);
            SecondaryHostnameBox.TabIndex = 5;
            SecondaryHostnameBox.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateHostname);
            // 
            // SecondaryUsernameBox
            // 
            SecondaryUsernameBox.Location = new Point(88, 45);
            SecondaryUsernameBox.MaxLength = 30;
            SecondaryUsernameBox.Name = "SecondaryUsernameBox";
            SecondaryUsernameBox.Size = new Size(120, 20);
            SecondaryUsernameBox.TabIndex = 6;
            SecondaryUsernameBox.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateRequiredField);
            // 
            // SecondaryPasswordBox
            // 
            SecondaryPasswordBox.Location = new Point(88, 71);
            SecondaryPasswordBox.MaxLength = 30;
            SecondaryPasswordBox.Name = "SecondaryPasswordBox";
            SecondaryPasswordBox.PasswordChar = '*';
            SecondaryPasswordBox.Size = new Size(120, 20);
            SecondaryPasswordBox.TabIndex = 7;
            // 
            // SecondaryRequireSSLCheck
            // 
            SecondaryRequireSSLCheck.AutoSize = true;
            SecondaryRequireSSLCheck.Location = new Point(88, 97);
            SecondaryRequireSSLCheck.Name = "SecondaryRequireSSLCheck";
            SecondaryRequireSSLCheck.Size = new Size(86, 17);
            SecondaryRequireSSLCheck.TabIndex = 8;
            SecondaryRequireSSLCheck.Text = "Require SSL";
            SecondaryRequireSSLCheck.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(7, 22);
            label4.Name = "label4";
            label4.Size = new Size(58, 13);
            label4.TabIndex = 0;
            label4.Text = "Hostname:";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(7, 74);
            label5.Name = "label5";
            label5.Size = new Size(56, 13);
            label5.TabIndex = 4;
            label5.Text = "Password:";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(7, 48);
            label6.Name = "label6";
            label6.Size = new Size(58, 13);
            label6.TabIndex = 2;
            label6.Text = "Username:";
            // 
            // groupBox1
            // 
            groupBox1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            groupBox1.Controls.Add(PrimaryHostnameBox);
            groupBox1.Controls.Add(PrimaryUsernameBox);
            groupBox1.Controls.Add(PrimaryPasswordBox);
            groupBox1.Controls.Add(PrimaryRequireSSLCheck);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(label2);
            groupBox1.Location = new Point(3, 3);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(350, 125);
            groupBox1.TabIndex = 2;
            groupBox1.TabStop = false;
            groupBox1.Text = "Primary Controller";
            // 
            // PrimaryHostnameBox
            // 
            PrimaryHostnameBox.Location = new Point(88, 19);
            PrimaryHostnameBox.MaxLength = 60;
            PrimaryHostnameBox.Name = "PrimaryHostnameBox";
            PrimaryHostnameBox.Size = new Size(201, 20);
            PrimaryHostnameBox.TabIndex = 1;
            PrimaryHostnameBox.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateHostname);
            // 
            // PrimaryUsernameBox
            // 
            PrimaryUsernameBox.Location = new Point(88, 45);
            PrimaryUsernameBox.MaxLength = 30;
            PrimaryUsernameBox.Name = "PrimaryUsernameBox";
            PrimaryUsernameBox.Size = new Size(120, 20);
            PrimaryUsernameBox.TabIndex = 2;
            PrimaryUsernameBox.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateRequiredField);
            // 
            // PrimaryPasswordBox
            // 
            PrimaryPasswordBox.Location = new Point(88, 71);
            PrimaryPasswordBox.MaxLength = 30;
            PrimaryPasswordBox.Name = "PrimaryPasswordBox";
            PrimaryPasswordBox.PasswordChar = '*';
            PrimaryPasswordBox.Size = new Size(120, 20);
            PrimaryPasswordBox.TabIndex = 3;
            // 
            // PrimaryRequireSSLCheck
            // 
            PrimaryRequireSSLCheck.AutoSize = true;
            PrimaryRequireSSLCheck.Location = new Point(88, 99);
            PrimaryRequireSSLCheck.Name = "PrimaryRequireSSLCheck";
            PrimaryRequireSSLCheck.Size = new Size(86, 17);
            PrimaryRequireSSLCheck.TabIndex = 4;
            PrimaryRequireSSLCheck.Text = "Require SSL";
            PrimaryRequireSSLCheck.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(7, 22);
            label1.Name = "label1";
            label1.Size = new Size(58, 13);
            label1.TabIndex = 0;
            label1.Text = "Hostname:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(7, 74);
            label3.Name = "label3";
            label3.Size = new Size(56, 13);
            label3.TabIndex = 4;
            label3.Text = "Password:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(7, 48);
            label2.Name = "label2";
            label2.Size = new Size(58, 13);
            label2.TabIndex = 2;
            label2.Text = "Username:";
            // 
            // errorProvider
            // 
            errorProvider.ContainerControl = this;
            // 
            // MetroClusterResourceUI
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(groupBox1);
            Controls.Add(groupBox2);
            Name = "MetroClusterResourceUI";
            Size = new Size(356, 275);
            Load += new System.EventHandler(this.ValriVikResourceUI_Load);
            Validating += new CancelEventHandler(MetroClusterResourceUI_Validating);
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((ISupportInitialize)(errorProvider)).EndInit();
            ResumeLayout(false);
        }

        private GroupBox groupBox2;
        private CheckBox SecondaryRequireSSLCheck;
        private TextBox SecondaryHostnameBox;
        private Label label4;
        private TextBox SecondaryPasswordBox;
        private Label label5;
        private TextBox SecondaryUsernameBox;
        private Label label6;
        private GroupBox groupBox1;
        private CheckBox PrimaryRequireSSLCheck;
        private TextBox PrimaryHostnameBox;
        private Label label1;
        private TextBox PrimaryPasswordBox;
        private Label label3;
        private TextBox PrimaryUsernameBox;
        private Label label2;
        private ErrorProvider errorProvider;

        #endregion
    }
}
