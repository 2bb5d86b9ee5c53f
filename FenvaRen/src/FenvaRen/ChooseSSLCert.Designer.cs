namespace FenvaRen
{
    partial class ChooseSSLCert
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.CertFile_textBox = new System.Windows.Forms.TextBox();
            this.CertFile_button = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.KeyFile_textBox = new System.Windows.Forms.TextBox();
            this.KeyFile_button = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.ShowTyping_checkBox = new System.Windows.Forms.CheckBox();
            this.Password_textBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.Verification_textBox = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.Authentication_radioButton = new System.Windows.Forms.RadioButton();
            this.Encryption_radioButton = new System.Windows.Forms.RadioButton();
            this.OK_button = new System.Windows.Forms.Button();
            this.Cancel_button = new System.Windows.Forms.Button();
            this.openFileDialogCert = new System.Windows.Forms.OpenFileDialog();
            this.openFileDialogKey = new System.Windows.Forms.OpenFileDialog();
            this.RoboHelp = new System.Windows.Forms.HelpProvider();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(85, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Certificate File:";
            // 
            // CertFile_textBox
            // 
            this.RoboHelp.SetHelpKeyword(this.CertFile_textBox, "Cfg_Configure_SSL_Configuration_.htm");
            this.RoboHelp.SetHelpNavigator(this.CertFile_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.CertFile_textBox, "The certificate file to import: PEM, DER, PFX/PKCS#12 or SPC.");
            this.CertFile_textBox.Location = new System.Drawing.Point(15, 31);
            this.CertFile_textBox.Name = "CertFile_textBox";
            this.RoboHelp.SetShowHelp(this.CertFile_textBox, true);
            this.CertFile_textBox.Size = new System.Drawing.Size(282, 20);
            this.CertFile_textBox.TabIndex = 1;
            // 
            // CertFile_button
            // 
            this.CertFile_button.Location = new System.Drawing.Point(303, 29);
            this.CertFile_button.Name = "CertFile_button";
            this.CertFile_button.Size = new System.Drawing.Size(24, 23);
            this.CertFile_button.TabIndex = 2;
            this.CertFile_button.Text = "...";
            this.CertFile_button.UseVisualStyleBackColor = true;
            this.CertFile_button.Click += new System.EventHandler(this.CertFile_button_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(248, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Private Key File (if not in the certificate file):";
            // 
            // KeyFile_textBox
            // 
            this.RoboHelp.SetHelpKeyword(this.KeyFile_textBox, "Cfg_Configure_SSL_Configuration_.htm");
            this.RoboHelp.SetHelpNavigator(this.KeyFile_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.KeyFile_textBox, "The private key file, when the certificate file holds none. Left empty, a .key file of the same name beside the certificate is used.");
            this.KeyFile_textBox.Location = new System.Drawing.Point(15, 76);
            this.KeyFile_textBox.Name = "KeyFile_textBox";
            this.RoboHelp.SetShowHelp(this.KeyFile_textBox, true);
            this.KeyFile_textBox.Size = new System.Drawing.Size(282, 20);
            this.KeyFile_textBox.TabIndex = 4;
            // 
            // KeyFile_button
            // 
            this.KeyFile_button.Location = new System.Drawing.Point(303, 74);
            this.KeyFile_button.Name = "KeyFile_button";
            this.KeyFile_button.Size = new System.Drawing.Size(24, 23);
            this.KeyFile_button.TabIndex = 5;
            this.KeyFile_button.Text = "...";
            this.KeyFile_button.UseVisualStyleBackColor = true;
            this.KeyFile_button.Click += new System.EventHandler(this.KeyFile_button_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.ShowTyping_checkBox);
            this.groupBox1.Controls.Add(this.Password_textBox);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.Verification_textBox);
            this.groupBox1.Location = new System.Drawing.Point(15, 106);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(312, 160);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(15, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(277, 39);
            this.label5.TabIndex = 0;
            this.label5.Text = "Enter the password that protects the certificate or its private key file (if any).  The password will be encoded and saved with the certificate.";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 62);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Password:";
            // 
            // ShowTyping_checkBox
            // 
            this.ShowTyping_checkBox.AutoSize = true;
            this.RoboHelp.SetHelpKeyword(this.ShowTyping_checkBox, "Cfg_Configure_SSL_Configuration_.htm");
            this.RoboHelp.SetHelpNavigator(this.ShowTyping_checkBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.ShowTyping_checkBox, "Show the password and its verification in clear text as you type them.");
            this.ShowTyping_checkBox.Location = new System.Drawing.Point(183, 61);
            this.ShowTyping_checkBox.Name = "ShowTyping_checkBox";
            this.RoboHelp.SetShowHelp(this.ShowTyping_checkBox, true);
            this.ShowTyping_checkBox.Size = new System.Drawing.Size(88, 17);
            this.ShowTyping_checkBox.TabIndex = 4;
            this.ShowTyping_checkBox.Text = "Show Typing";
            this.ShowTyping_checkBox.UseVisualStyleBackColor = true;
            this.ShowTyping_checkBox.CheckedChanged += new System.EventHandler(this.ShowTyping_checkBox_CheckedChanged);
            // 
            // Password_textBox
            // 
            this.Password_textBox.Location = new System.Drawing.Point(18, 80);
            this.Password_textBox.Name = "Password_textBox";
            this.Password_textBox.PasswordChar = '*';
            this.Password_textBox.Size = new System.Drawing.Size(274, 20);
            this.Password_textBox.TabIndex = 2;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 110);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(113, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Password Verification:";
            // 
            // Verification_textBox
            // 
            this.Verification_textBox.Location = new System.Drawing.Point(18, 127);
            this.Verification_textBox.Name = "Verification_textBox";
            this.Verification_textBox.PasswordChar = '*';
            this.Verification_textBox.Size = new System.Drawing.Size(274, 20);
            this.Verification_textBox.TabIndex = 3;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.Authentication_radioButton);
            this.groupBox2.Controls.Add(this.Encryption_radioButton);
            this.groupBox2.Location = new System.Drawing.Point(15, 272);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(312, 70);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "This certificate is for:";
            // 
            // Authentication_radioButton
            // 
            this.Authentication_radioButton.AutoSize = true;
            this.Authentication_radioButton.Checked = true;
            this.Authentication_radioButton.Location = new System.Drawing.Point(18, 19);
            this.Authentication_radioButton.Name = "Authentication_radioButton";
            this.Authentication_radioButton.Size = new System.Drawing.Size(250, 17);
            this.Authentication_radioButton.TabIndex = 0;
            this.Authentication_radioButton.TabStop = true;
            this.Authentication_radioButton.Text = "authentication (certificate with its private key)";
            this.Authentication_radioButton.UseVisualStyleBackColor = true;
            // 
            // Encryption_radioButton
            // 
            this.Encryption_radioButton.AutoSize = true;
            this.Encryption_radioButton.Location = new System.Drawing.Point(18, 42);
            this.Encryption_radioButton.Name = "Encryption_radioButton";
            this.Encryption_radioButton.Size = new System.Drawing.Size(170, 17);
            this.Encryption_radioButton.TabIndex = 1;
            this.Encryption_radioButton.Text = "encryption (certificate only)";
            this.Encryption_radioButton.UseVisualStyleBackColor = true;
            // 
            // OK_button
            // 
            this.OK_button.Location = new System.Drawing.Point(33, 354);
            this.OK_button.Name = "OK_button";
            this.OK_button.Size = new System.Drawing.Size(100, 27);
            this.OK_button.TabIndex = 8;
            this.OK_button.Text = "OK";
            this.OK_button.Click += new System.EventHandler(this.OK_button_Click);
            // 
            // Cancel_button
            // 
            this.Cancel_button.Location = new System.Drawing.Point(207, 354);
            this.Cancel_button.Name = "Cancel_button";
            this.Cancel_button.Size = new System.Drawing.Size(100, 27);
            this.Cancel_button.TabIndex = 9;
            this.Cancel_button.Text = "Close";
            this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
            // 
            // openFileDialogCert
            // 
            this.openFileDialogCert.Filter = "Certificate Store(*.cert;*.cer;*.crt;*.pem;*.pfx;*.p12)|*.cert;*.cer;*.crt;*.pem;*.pfx;*.p12|All files (*.*)|*.*";
            this.openFileDialogCert.RestoreDirectory = true;
            this.openFileDialogCert.Title = "Locate Certificate File";
            // 
            // openFileDialogKey
            // 
            this.openFileDialogKey.Filter = "Private Key(*.key;*.pem;*.pvk)|*.key;*.pem;*.pvk|All files (*.*)|*.*";
            this.openFileDialogKey.RestoreDirectory = true;
            this.openFileDialogKey.Title = "Locate Private Key File";
            // 
            // RoboHelp
            // 
            this.RoboHelp.HelpNamespace = "";
            // 
            // ChooseSSLCert
            // 
            this.AcceptButton = this.OK_button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(341, 393);
            this.Controls.Add(this.Cancel_button);
            this.Controls.Add(this.OK_button);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.KeyFile_button);
            this.Controls.Add(this.KeyFile_textBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.CertFile_button);
            this.Controls.Add(this.CertFile_textBox);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChooseSSLCert";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Import SSL Certificate";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox CertFile_textBox;
        private System.Windows.Forms.Button CertFile_button;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox KeyFile_textBox;
        private System.Windows.Forms.Button KeyFile_button;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox ShowTyping_checkBox;
        private System.Windows.Forms.TextBox Password_textBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox Verification_textBox;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton Authentication_radioButton;
        private System.Windows.Forms.RadioButton Encryption_radioButton;
        private System.Windows.Forms.Button OK_button;
        private System.Windows.Forms.Button Cancel_button;
        private System.Windows.Forms.OpenFileDialog openFileDialogCert;
        private System.Windows.Forms.OpenFileDialog openFileDialogKey;
        public System.Windows.Forms.HelpProvider RoboHelp;
    }
}
