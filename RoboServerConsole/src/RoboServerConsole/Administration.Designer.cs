namespace RoboServerConsole {
    partial class Administration {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Administration));
            this.tabControlAdministration = new System.Windows.Forms.TabControl();
            this.tabPageServiceManagement = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonImport = new System.Windows.Forms.Button();
            this.buttonExport = new System.Windows.Forms.Button();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.labelVerify = new System.Windows.Forms.Label();
            this.textBoxVerify = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.labelUsername = new System.Windows.Forms.Label();
            this.textBoxUsername = new System.Windows.Forms.TextBox();
            this.comboBoxLogin = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxStatus = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxStartup = new System.Windows.Forms.ComboBox();
            this.buttonRestart = new System.Windows.Forms.Button();
            this.buttonInstall = new System.Windows.Forms.Button();
            this.buttonStop = new System.Windows.Forms.Button();
            this.buttonStart = new System.Windows.Forms.Button();
            this.ConfigSyncPage = new System.Windows.Forms.TabPage();
            this.buttonPushChanges = new System.Windows.Forms.Button();
            this.slaveIdTextbox = new System.Windows.Forms.TextBox();
            this.slaveListLabel = new System.Windows.Forms.Label();
            this.slaveListHowtoLabel = new System.Windows.Forms.TextBox();
            this.slaveListTextbox = new System.Windows.Forms.TextBox();
            this.slaveIdLabel = new System.Windows.Forms.Label();
            this.syncBehaviorSlaveRB = new System.Windows.Forms.RadioButton();
            this.syncBehaviorMasterRB = new System.Windows.Forms.RadioButton();
            this.syncBehaviorDisabledRB = new System.Windows.Forms.RadioButton();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.openFileDialogImport = new System.Windows.Forms.OpenFileDialog();
            this.tabControlAdministration.SuspendLayout();
            this.tabPageServiceManagement.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.ConfigSyncPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlAdministration
            // 
            this.tabControlAdministration.Controls.Add(this.tabPageServiceManagement);
            this.tabControlAdministration.Controls.Add(this.ConfigSyncPage);
            this.tabControlAdministration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlAdministration.Location = new System.Drawing.Point(0, 0);
            this.tabControlAdministration.Name = "tabControlAdministration";
            this.tabControlAdministration.SelectedIndex = 0;
            this.tabControlAdministration.Size = new System.Drawing.Size(410, 440);
            this.tabControlAdministration.TabIndex = 53;
            this.tabControlAdministration.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.tabControlAdministration_PreviewKeyDown);
            // 
            // tabPageServiceManagement
            // 
            this.tabPageServiceManagement.Controls.Add(this.groupBox1);
            this.tabPageServiceManagement.Controls.Add(this.textBoxPassword);
            this.tabPageServiceManagement.Controls.Add(this.labelVerify);
            this.tabPageServiceManagement.Controls.Add(this.textBoxVerify);
            this.tabPageServiceManagement.Controls.Add(this.labelPassword);
            this.tabPageServiceManagement.Controls.Add(this.buttonBrowse);
            this.tabPageServiceManagement.Controls.Add(this.labelUsername);
            this.tabPageServiceManagement.Controls.Add(this.textBoxUsername);
            this.tabPageServiceManagement.Controls.Add(this.comboBoxLogin);
            this.tabPageServiceManagement.Controls.Add(this.label5);
            this.tabPageServiceManagement.Controls.Add(this.label4);
            this.tabPageServiceManagement.Controls.Add(this.label3);
            this.tabPageServiceManagement.Controls.Add(this.textBoxStatus);
            this.tabPageServiceManagement.Controls.Add(this.label2);
            this.tabPageServiceManagement.Controls.Add(this.comboBoxStartup);
            this.tabPageServiceManagement.Controls.Add(this.buttonRestart);
            this.tabPageServiceManagement.Controls.Add(this.buttonInstall);
            this.tabPageServiceManagement.Controls.Add(this.buttonStop);
            this.tabPageServiceManagement.Controls.Add(this.buttonStart);
            this.tabPageServiceManagement.Location = new System.Drawing.Point(4, 22);
            this.tabPageServiceManagement.Name = "tabPageServiceManagement";
            this.tabPageServiceManagement.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.tabPageServiceManagement.Size = new System.Drawing.Size(402, 414);
            this.tabPageServiceManagement.TabIndex = 1;
            this.tabPageServiceManagement.Text = "Service Management";
            this.tabPageServiceManagement.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.buttonImport);
            this.groupBox1.Controls.Add(this.buttonExport);
            this.groupBox1.Location = new System.Drawing.Point(27, 5);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBox1.Size = new System.Drawing.Size(339, 48);
            this.groupBox1.TabIndex = 61;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Settings Backups";
            // 
            // buttonImport
            // 
            this.buttonImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonImport.Location = new System.Drawing.Point(211, 16);
            this.buttonImport.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new System.Drawing.Size(91, 23);
            this.buttonImport.TabIndex = 61;
            this.buttonImport.Text = "Import Settings";
            this.buttonImport.UseVisualStyleBackColor = true;
            this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click_1);
            // 
            // buttonExport
            // 
            this.buttonExport.Location = new System.Drawing.Point(25, 16);
            this.buttonExport.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(91, 23);
            this.buttonExport.TabIndex = 60;
            this.buttonExport.Text = "Export Settings";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxPassword.Location = new System.Drawing.Point(126, 255);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(158, 20);
            this.textBoxPassword.TabIndex = 8;
            this.toolTip1.SetToolTip(this.textBoxPassword, "Password for the account specified above");
            this.textBoxPassword.UseSystemPasswordChar = true;
            this.textBoxPassword.TextChanged += new System.EventHandler(this.textBoxPassword_TextChanged);
            // 
            // labelVerify
            // 
            this.labelVerify.AutoSize = true;
            this.labelVerify.Location = new System.Drawing.Point(115, 278);
            this.labelVerify.Name = "labelVerify";
            this.labelVerify.Size = new System.Drawing.Size(33, 13);
            this.labelVerify.TabIndex = 18;
            this.labelVerify.Text = "Verify";
            // 
            // textBoxVerify
            // 
            this.textBoxVerify.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxVerify.Location = new System.Drawing.Point(126, 294);
            this.textBoxVerify.Name = "textBoxVerify";
            this.textBoxVerify.Size = new System.Drawing.Size(158, 20);
            this.textBoxVerify.TabIndex = 9;
            this.toolTip1.SetToolTip(this.textBoxVerify, "Same password again, for verification");
            this.textBoxVerify.UseSystemPasswordChar = true;
            this.textBoxVerify.TextChanged += new System.EventHandler(this.textBoxVerify_TextChanged);
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new System.Drawing.Point(115, 239);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(53, 13);
            this.labelPassword.TabIndex = 16;
            this.labelPassword.Text = "Password";
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowse.Location = new System.Drawing.Point(290, 214);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowse.TabIndex = 7;
            this.buttonBrowse.Text = "Browse";
            this.toolTip1.SetToolTip(this.buttonBrowse, "Search for an account to use");
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // labelUsername
            // 
            this.labelUsername.AutoSize = true;
            this.labelUsername.Location = new System.Drawing.Point(115, 200);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.Size = new System.Drawing.Size(96, 13);
            this.labelUsername.TabIndex = 13;
            this.labelUsername.Text = "Domain\\Username";
            // 
            // textBoxUsername
            // 
            this.textBoxUsername.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxUsername.Location = new System.Drawing.Point(126, 216);
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Size = new System.Drawing.Size(158, 20);
            this.textBoxUsername.TabIndex = 6;
            this.toolTip1.SetToolTip(this.textBoxUsername, "Use the period character \".\" to indicate a local account instead of a AD domain account. Example: for local administrator use \".\\administrator\"");
            this.textBoxUsername.TextChanged += new System.EventHandler(this.textBoxUsername_TextChanged);
            // 
            // comboBoxLogin
            // 
            this.comboBoxLogin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxLogin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLogin.FormattingEnabled = true;
            this.comboBoxLogin.Items.AddRange(new object[] {
            "LocalSystem",
            "NetworkService",
            "Windows User"});
            this.comboBoxLogin.Location = new System.Drawing.Point(126, 176);
            this.comboBoxLogin.Name = "comboBoxLogin";
            this.comboBoxLogin.Size = new System.Drawing.Size(158, 21);
            this.comboBoxLogin.TabIndex = 5;
            this.toolTip1.SetToolTip(this.comboBoxLogin, "The Windows account used to execute Robo-FTP Server.  Default is the built-in NetworkService account");
            this.comboBoxLogin.SelectedIndexChanged += new System.EventHandler(this.comboBoxLogin_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(115, 160);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(33, 13);
            this.label5.TabIndex = 10;
            this.label5.Text = "Login";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(115, 120);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(68, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "Startup Type";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(25, 60);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(92, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Requested Action";
            // 
            // textBoxStatus
            // 
            this.textBoxStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxStatus.Location = new System.Drawing.Point(203, 57);
            this.textBoxStatus.Name = "textBoxStatus";
            this.textBoxStatus.ReadOnly = true;
            this.textBoxStatus.Size = new System.Drawing.Size(118, 20);
            this.textBoxStatus.TabIndex = 7;
            this.textBoxStatus.TabStop = false;
            this.toolTip1.SetToolTip(this.textBoxStatus, "Current state of the Robo-FTP Server Windows service");
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(123, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(74, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Current Status";
            // 
            // comboBoxStartup
            // 
            this.comboBoxStartup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxStartup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStartup.FormattingEnabled = true;
            this.comboBoxStartup.Items.AddRange(new object[] {
            "Automatic",
            "Manual"});
            this.comboBoxStartup.Location = new System.Drawing.Point(126, 136);
            this.comboBoxStartup.Name = "comboBoxStartup";
            this.comboBoxStartup.Size = new System.Drawing.Size(158, 21);
            this.comboBoxStartup.TabIndex = 4;
            this.toolTip1.SetToolTip(this.comboBoxStartup, "Should Robo-FTP Server be started automatically when Windows restarts?");
            // 
            // buttonRestart
            // 
            this.buttonRestart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRestart.Location = new System.Drawing.Point(189, 85);
            this.buttonRestart.Name = "buttonRestart";
            this.buttonRestart.Size = new System.Drawing.Size(75, 23);
            this.buttonRestart.TabIndex = 2;
            this.buttonRestart.Text = "Restart";
            this.toolTip1.SetToolTip(this.buttonRestart, "Restart Robo-FTP Server running as a Windows Service");
            this.buttonRestart.UseVisualStyleBackColor = true;
            this.buttonRestart.Click += new System.EventHandler(this.buttonRestart_Click);
            // 
            // buttonInstall
            // 
            this.buttonInstall.Location = new System.Drawing.Point(25, 134);
            this.buttonInstall.Name = "buttonInstall";
            this.buttonInstall.Size = new System.Drawing.Size(75, 23);
            this.buttonInstall.TabIndex = 3;
            this.buttonInstall.Text = "Install";
            this.toolTip1.SetToolTip(this.buttonInstall, "Request that Windows run (or not run) Robo-FTP Server as a service");
            this.buttonInstall.UseVisualStyleBackColor = true;
            this.buttonInstall.Click += new System.EventHandler(this.buttonInstall_Click);
            // 
            // buttonStop
            // 
            this.buttonStop.Location = new System.Drawing.Point(25, 85);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(75, 23);
            this.buttonStop.TabIndex = 0;
            this.buttonStop.Text = "Stop";
            this.toolTip1.SetToolTip(this.buttonStop, "Stop Robo-FTP Server running as a Windows Service");
            this.buttonStop.UseVisualStyleBackColor = true;
            this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // buttonStart
            // 
            this.buttonStart.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.buttonStart.Location = new System.Drawing.Point(108, 85);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Size = new System.Drawing.Size(75, 23);
            this.buttonStart.TabIndex = 1;
            this.buttonStart.Text = "Start";
            this.toolTip1.SetToolTip(this.buttonStart, "Start Robo-FTP Server running as a Windows Service");
            this.buttonStart.UseVisualStyleBackColor = true;
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // ConfigSyncPage
            // 
            this.ConfigSyncPage.Controls.Add(this.buttonPushChanges);
            this.ConfigSyncPage.Controls.Add(this.slaveIdTextbox);
            this.ConfigSyncPage.Controls.Add(this.slaveListLabel);
            this.ConfigSyncPage.Controls.Add(this.slaveListHowtoLabel);
            this.ConfigSyncPage.Controls.Add(this.slaveListTextbox);
            this.ConfigSyncPage.Controls.Add(this.slaveIdLabel);
            this.ConfigSyncPage.Controls.Add(this.syncBehaviorSlaveRB);
            this.ConfigSyncPage.Controls.Add(this.syncBehaviorMasterRB);
            this.ConfigSyncPage.Controls.Add(this.syncBehaviorDisabledRB);
            this.ConfigSyncPage.Location = new System.Drawing.Point(4, 22);
            this.ConfigSyncPage.Name = "ConfigSyncPage";
            this.ConfigSyncPage.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.ConfigSyncPage.Size = new System.Drawing.Size(402, 414);
            this.ConfigSyncPage.TabIndex = 2;
            this.ConfigSyncPage.Text = "ConfigSync";
            this.ConfigSyncPage.UseVisualStyleBackColor = true;
            // 
            // buttonPushChanges
            // 
            this.buttonPushChanges.Location = new System.Drawing.Point(284, 36);
            this.buttonPushChanges.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.buttonPushChanges.Name = "buttonPushChanges";
            this.buttonPushChanges.Size = new System.Drawing.Size(81, 23);
            this.buttonPushChanges.TabIndex = 18;
            this.buttonPushChanges.Text = "Push Changes";
            this.buttonPushChanges.UseVisualStyleBackColor = true;
            this.buttonPushChanges.Click += new System.EventHandler(this.buttonPushChanges_Click);
            // 
            // slaveIdTextbox
            // 
            this.slaveIdTextbox.Location = new System.Drawing.Point(10, 93);
            this.slaveIdTextbox.Name = "slaveIdTextbox";
            this.slaveIdTextbox.ReadOnly = true;
            this.slaveIdTextbox.Size = new System.Drawing.Size(386, 20);
            this.slaveIdTextbox.TabIndex = 17;
            // 
            // slaveListLabel
            // 
            this.slaveListLabel.AutoSize = true;
            this.slaveListLabel.Location = new System.Drawing.Point(7, 77);
            this.slaveListLabel.Name = "slaveListLabel";
            this.slaveListLabel.Size = new System.Drawing.Size(53, 13);
            this.slaveListLabel.TabIndex = 16;
            this.slaveListLabel.Text = "Slave List";
            // 
            // slaveListHowtoLabel
            // 
            this.slaveListHowtoLabel.Enabled = false;
            this.slaveListHowtoLabel.Location = new System.Drawing.Point(9, 282);
            this.slaveListHowtoLabel.Multiline = true;
            this.slaveListHowtoLabel.Name = "slaveListHowtoLabel";
            this.slaveListHowtoLabel.ReadOnly = true;
            this.slaveListHowtoLabel.Size = new System.Drawing.Size(386, 119);
            this.slaveListHowtoLabel.TabIndex = 15;
            this.slaveListHowtoLabel.Text = resources.GetString("slaveListHowtoLabel.Text");
            // 
            // slaveListTextbox
            // 
            this.slaveListTextbox.Location = new System.Drawing.Point(9, 95);
            this.slaveListTextbox.Multiline = true;
            this.slaveListTextbox.Name = "slaveListTextbox";
            this.slaveListTextbox.Size = new System.Drawing.Size(387, 181);
            this.slaveListTextbox.TabIndex = 14;
            this.slaveListTextbox.TextChanged += new System.EventHandler(this.slaveListTextbox_TextChanged);
            // 
            // slaveIdLabel
            // 
            this.slaveIdLabel.AutoSize = true;
            this.slaveIdLabel.Location = new System.Drawing.Point(6, 79);
            this.slaveIdLabel.Name = "slaveIdLabel";
            this.slaveIdLabel.Size = new System.Drawing.Size(48, 13);
            this.slaveIdLabel.TabIndex = 13;
            this.slaveIdLabel.Text = "Slave ID";
            // 
            // syncBehaviorSlaveRB
            // 
            this.syncBehaviorSlaveRB.AutoCheck = false;
            this.syncBehaviorSlaveRB.AutoSize = true;
            this.syncBehaviorSlaveRB.Location = new System.Drawing.Point(9, 59);
            this.syncBehaviorSlaveRB.Name = "syncBehaviorSlaveRB";
            this.syncBehaviorSlaveRB.Size = new System.Drawing.Size(187, 17);
            this.syncBehaviorSlaveRB.TabIndex = 12;
            this.syncBehaviorSlaveRB.TabStop = true;
            this.syncBehaviorSlaveRB.Text = "Act as slave for configuration sync";
            this.syncBehaviorSlaveRB.UseVisualStyleBackColor = true;
            this.syncBehaviorSlaveRB.Click += new System.EventHandler(this.syncBehaviorSlaveRB_Click);
            // 
            // syncBehaviorMasterRB
            // 
            this.syncBehaviorMasterRB.AutoCheck = false;
            this.syncBehaviorMasterRB.AutoSize = true;
            this.syncBehaviorMasterRB.Location = new System.Drawing.Point(9, 36);
            this.syncBehaviorMasterRB.Name = "syncBehaviorMasterRB";
            this.syncBehaviorMasterRB.Size = new System.Drawing.Size(193, 17);
            this.syncBehaviorMasterRB.TabIndex = 11;
            this.syncBehaviorMasterRB.TabStop = true;
            this.syncBehaviorMasterRB.Text = "Act as master for configuration sync";
            this.syncBehaviorMasterRB.UseVisualStyleBackColor = true;
            this.syncBehaviorMasterRB.Click += new System.EventHandler(this.syncBehaviorMasterRB_Click);
            // 
            // syncBehaviorDisabledRB
            // 
            this.syncBehaviorDisabledRB.AutoCheck = false;
            this.syncBehaviorDisabledRB.AutoSize = true;
            this.syncBehaviorDisabledRB.Location = new System.Drawing.Point(9, 13);
            this.syncBehaviorDisabledRB.Name = "syncBehaviorDisabledRB";
            this.syncBehaviorDisabledRB.Size = new System.Drawing.Size(149, 17);
            this.syncBehaviorDisabledRB.TabIndex = 10;
            this.syncBehaviorDisabledRB.TabStop = true;
            this.syncBehaviorDisabledRB.Text = "Disable configuration sync";
            this.syncBehaviorDisabledRB.UseVisualStyleBackColor = true;
            this.syncBehaviorDisabledRB.Click += new System.EventHandler(this.syncBehaviorDisabledRB_Click);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // openFileDialogImport
            // 
            this.openFileDialogImport.FileName = "settings.sar";
            // 
            // Administration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControlAdministration);
            this.Name = "Administration";
            this.Size = new System.Drawing.Size(410, 440);
            this.Load += new System.EventHandler(this.Administration_Load);
            this.tabControlAdministration.ResumeLayout(false);
            this.tabPageServiceManagement.ResumeLayout(false);
            this.tabPageServiceManagement.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ConfigSyncPage.ResumeLayout(false);
            this.ConfigSyncPage.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControlAdministration;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.TabPage tabPageServiceManagement;
        private System.Windows.Forms.Button buttonRestart;
        private System.Windows.Forms.Button buttonInstall;
        private System.Windows.Forms.Button buttonStop;
        private System.Windows.Forms.Button buttonStart;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxStatus;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBoxStartup;
        private System.Windows.Forms.Label labelUsername;
        private System.Windows.Forms.TextBox textBoxUsername;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBoxLogin;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.Label labelVerify;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.TextBox textBoxVerify;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.OpenFileDialog openFileDialogImport;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonImport;
        private System.Windows.Forms.Button buttonExport;
        private System.Windows.Forms.TabPage ConfigSyncPage;
        private System.Windows.Forms.TextBox slaveListHowtoLabel;
        private System.Windows.Forms.TextBox slaveListTextbox;
        private System.Windows.Forms.Label slaveIdLabel;
        private System.Windows.Forms.RadioButton syncBehaviorSlaveRB;
        private System.Windows.Forms.RadioButton syncBehaviorMasterRB;
        private System.Windows.Forms.RadioButton syncBehaviorDisabledRB;
        private System.Windows.Forms.TextBox slaveIdTextbox;
        private System.Windows.Forms.Label slaveListLabel;
        private System.Windows.Forms.Button buttonPushChanges;
    }
}
