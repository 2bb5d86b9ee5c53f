namespace FenvaRen
{
    partial class CreateSSLCert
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.SelfSigned_radioButton = new System.Windows.Forms.RadioButton();
            this.Request_radioButton = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.CommonName_textBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.Organization_textBox = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.Unit_textBox = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.City_textBox = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.State_textBox = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.Country_textBox = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.Email_textBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.KeySize_comboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.Years_numericUpDown = new System.Windows.Forms.NumericUpDown();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.ShowTyping_checkBox = new System.Windows.Forms.CheckBox();
            this.Password_textBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.Verification_textBox = new System.Windows.Forms.TextBox();
            this.OK_button = new System.Windows.Forms.Button();
            this.Cancel_button = new System.Windows.Forms.Button();
            this.RoboHelp = new System.Windows.Forms.HelpProvider();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Years_numericUpDown)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.SelfSigned_radioButton);
            this.groupBox1.Controls.Add(this.Request_radioButton);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(336, 70);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Create";
            // 
            // SelfSigned_radioButton
            // 
            this.SelfSigned_radioButton.AutoSize = true;
            this.SelfSigned_radioButton.Checked = true;
            this.RoboHelp.SetHelpKeyword(this.SelfSigned_radioButton, "Cfg_Configure_SSL_Configuration_.htm");
            this.RoboHelp.SetHelpNavigator(this.SelfSigned_radioButton, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.SelfSigned_radioButton, "A certificate signed with its own key, ready for use at once; clients will not trust it unless told to.");
            this.SelfSigned_radioButton.Location = new System.Drawing.Point(15, 19);
            this.SelfSigned_radioButton.Name = "SelfSigned_radioButton";
            this.RoboHelp.SetShowHelp(this.SelfSigned_radioButton, true);
            this.SelfSigned_radioButton.Size = new System.Drawing.Size(150, 17);
            this.SelfSigned_radioButton.TabIndex = 0;
            this.SelfSigned_radioButton.TabStop = true;
            this.SelfSigned_radioButton.Text = "a self-signed certificate";
            this.SelfSigned_radioButton.UseVisualStyleBackColor = true;
            this.SelfSigned_radioButton.CheckedChanged += new System.EventHandler(this.SelfSigned_radioButton_CheckedChanged);
            // 
            // Request_radioButton
            // 
            this.Request_radioButton.AutoSize = true;
            this.RoboHelp.SetHelpKeyword(this.Request_radioButton, "Cfg_Configure_SSL_Configuration_.htm");
            this.RoboHelp.SetHelpNavigator(this.Request_radioButton, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.Request_radioButton, "A signing request to send to a certificate authority, with its private key; import the signed certificate when it comes back.");
            this.Request_radioButton.Location = new System.Drawing.Point(15, 42);
            this.Request_radioButton.Name = "Request_radioButton";
            this.RoboHelp.SetShowHelp(this.Request_radioButton, true);
            this.Request_radioButton.Size = new System.Drawing.Size(290, 17);
            this.Request_radioButton.TabIndex = 1;
            this.Request_radioButton.Text = "a certificate signing request for a certificate authority";
            this.Request_radioButton.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.CommonName_textBox);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.Organization_textBox);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.Unit_textBox);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.City_textBox);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.State_textBox);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.Country_textBox);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.Email_textBox);
            this.groupBox2.Location = new System.Drawing.Point(12, 88);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(336, 210);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Subject";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(15, 25);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(72, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Common Name:";
            // 
            // CommonName_textBox
            // 
            this.RoboHelp.SetHelpKeyword(this.CommonName_textBox, "Cfg_Configure_SSL_Configuration_.htm");
            this.RoboHelp.SetHelpNavigator(this.CommonName_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.CommonName_textBox, "The host name clients connect to, e.g. ftp.example.com; a leading * makes a wildcard certificate.");
            this.CommonName_textBox.Location = new System.Drawing.Point(130, 22);
            this.CommonName_textBox.Name = "CommonName_textBox";
            this.RoboHelp.SetShowHelp(this.CommonName_textBox, true);
            this.CommonName_textBox.Size = new System.Drawing.Size(190, 20);
            this.CommonName_textBox.TabIndex = 1;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(15, 51);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(78, 13);
            this.label7.TabIndex = 2;
            this.label7.Text = "Organization:";
            // 
            // Organization_textBox
            // 
            this.Organization_textBox.Location = new System.Drawing.Point(130, 48);
            this.Organization_textBox.Name = "Organization_textBox";
            this.Organization_textBox.Size = new System.Drawing.Size(190, 20);
            this.Organization_textBox.TabIndex = 3;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(15, 77);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(120, 13);
            this.label8.TabIndex = 4;
            this.label8.Text = "Organizational Unit:";
            // 
            // Unit_textBox
            // 
            this.Unit_textBox.Location = new System.Drawing.Point(130, 74);
            this.Unit_textBox.Name = "Unit_textBox";
            this.Unit_textBox.Size = new System.Drawing.Size(190, 20);
            this.Unit_textBox.TabIndex = 5;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(15, 103);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(30, 13);
            this.label9.TabIndex = 6;
            this.label9.Text = "City:";
            // 
            // City_textBox
            // 
            this.City_textBox.Location = new System.Drawing.Point(130, 100);
            this.City_textBox.Name = "City_textBox";
            this.City_textBox.Size = new System.Drawing.Size(190, 20);
            this.City_textBox.TabIndex = 7;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(15, 129);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(108, 13);
            this.label10.TabIndex = 8;
            this.label10.Text = "State or Province:";
            // 
            // State_textBox
            // 
            this.State_textBox.Location = new System.Drawing.Point(130, 126);
            this.State_textBox.Name = "State_textBox";
            this.State_textBox.Size = new System.Drawing.Size(190, 20);
            this.State_textBox.TabIndex = 9;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(15, 155);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(120, 13);
            this.label11.TabIndex = 10;
            this.label11.Text = "Country (2 letters):";
            // 
            // Country_textBox
            // 
            this.Country_textBox.Location = new System.Drawing.Point(130, 152);
            this.Country_textBox.Name = "Country_textBox";
            this.Country_textBox.MaxLength = 2;
            this.Country_textBox.Size = new System.Drawing.Size(190, 20);
            this.Country_textBox.TabIndex = 11;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(15, 181);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(42, 13);
            this.label12.TabIndex = 12;
            this.label12.Text = "E-mail:";
            // 
            // Email_textBox
            // 
            this.Email_textBox.Location = new System.Drawing.Point(130, 178);
            this.Email_textBox.Name = "Email_textBox";
            this.Email_textBox.Size = new System.Drawing.Size(190, 20);
            this.Email_textBox.TabIndex = 13;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(27, 311);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(84, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Key size (bits):";
            // 
            // KeySize_comboBox
            // 
            this.KeySize_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.KeySize_comboBox.Items.AddRange(new object[] {
            "1024",
            "2048",
            "4096"});
            this.KeySize_comboBox.Location = new System.Drawing.Point(142, 308);
            this.KeySize_comboBox.Name = "KeySize_comboBox";
            this.KeySize_comboBox.Size = new System.Drawing.Size(80, 21);
            this.KeySize_comboBox.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(27, 339);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Valid for (years):";
            // 
            // Years_numericUpDown
            // 
            this.Years_numericUpDown.Location = new System.Drawing.Point(142, 336);
            this.Years_numericUpDown.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.Years_numericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.Years_numericUpDown.Name = "Years_numericUpDown";
            this.Years_numericUpDown.Size = new System.Drawing.Size(80, 20);
            this.Years_numericUpDown.TabIndex = 5;
            this.Years_numericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.ShowTyping_checkBox);
            this.groupBox3.Controls.Add(this.Password_textBox);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.Verification_textBox);
            this.groupBox3.Location = new System.Drawing.Point(12, 364);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(336, 115);
            this.groupBox3.TabIndex = 6;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Private key";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 20);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Password:";
            // 
            // ShowTyping_checkBox
            // 
            this.ShowTyping_checkBox.AutoSize = true;
            this.ShowTyping_checkBox.Location = new System.Drawing.Point(220, 19);
            this.ShowTyping_checkBox.Name = "ShowTyping_checkBox";
            this.ShowTyping_checkBox.Size = new System.Drawing.Size(88, 17);
            this.ShowTyping_checkBox.TabIndex = 4;
            this.ShowTyping_checkBox.Text = "Show Typing";
            this.ShowTyping_checkBox.UseVisualStyleBackColor = true;
            this.ShowTyping_checkBox.CheckedChanged += new System.EventHandler(this.ShowTyping_checkBox_CheckedChanged);
            // 
            // Password_textBox
            // 
            this.RoboHelp.SetHelpKeyword(this.Password_textBox, "Cfg_Configure_SSL_Configuration_.htm");
            this.RoboHelp.SetHelpNavigator(this.Password_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.Password_textBox, "The password that protects the private key. It is encoded and saved with the certificate.");
            this.Password_textBox.Location = new System.Drawing.Point(18, 37);
            this.Password_textBox.Name = "Password_textBox";
            this.Password_textBox.PasswordChar = '*';
            this.RoboHelp.SetShowHelp(this.Password_textBox, true);
            this.Password_textBox.Size = new System.Drawing.Size(300, 20);
            this.Password_textBox.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 64);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(113, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Password Verification:";
            // 
            // Verification_textBox
            // 
            this.Verification_textBox.Location = new System.Drawing.Point(18, 81);
            this.Verification_textBox.Name = "Verification_textBox";
            this.Verification_textBox.PasswordChar = '*';
            this.Verification_textBox.Size = new System.Drawing.Size(300, 20);
            this.Verification_textBox.TabIndex = 3;
            // 
            // OK_button
            // 
            this.OK_button.Location = new System.Drawing.Point(45, 490);
            this.OK_button.Name = "OK_button";
            this.OK_button.Size = new System.Drawing.Size(100, 27);
            this.OK_button.TabIndex = 7;
            this.OK_button.Text = "Create";
            this.OK_button.Click += new System.EventHandler(this.OK_button_Click);
            // 
            // Cancel_button
            // 
            this.Cancel_button.Location = new System.Drawing.Point(215, 490);
            this.Cancel_button.Name = "Cancel_button";
            this.Cancel_button.Size = new System.Drawing.Size(100, 27);
            this.Cancel_button.TabIndex = 8;
            this.Cancel_button.Text = "Close";
            this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
            // 
            // RoboHelp
            // 
            this.RoboHelp.HelpNamespace = "";
            // 
            // CreateSSLCert
            // 
            this.AcceptButton = this.OK_button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 529);
            this.Controls.Add(this.Cancel_button);
            this.Controls.Add(this.OK_button);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.Years_numericUpDown);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.KeySize_comboBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateSSLCert";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Create SSL Certificate";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Years_numericUpDown)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton SelfSigned_radioButton;
        private System.Windows.Forms.RadioButton Request_radioButton;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox CommonName_textBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox Organization_textBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox Unit_textBox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox City_textBox;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox State_textBox;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox Country_textBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox Email_textBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox KeySize_comboBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown Years_numericUpDown;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox ShowTyping_checkBox;
        private System.Windows.Forms.TextBox Password_textBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox Verification_textBox;
        private System.Windows.Forms.Button OK_button;
        private System.Windows.Forms.Button Cancel_button;
        public System.Windows.Forms.HelpProvider RoboHelp;
    }
}
