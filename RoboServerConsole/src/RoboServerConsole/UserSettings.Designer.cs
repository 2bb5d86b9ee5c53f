namespace RoboServerConsole
{
    partial class UserSettings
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
            this.components = new System.ComponentModel.Container();
            this.tabControlUser = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.labelUserName = new System.Windows.Forms.Label();
            this.textBoxUserName = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.labelVerify = new System.Windows.Forms.Label();
            this.textBoxVerify = new System.Windows.Forms.TextBox();
            this.labelAuth = new System.Windows.Forms.Label();
            this.comboBoxAuth = new System.Windows.Forms.ComboBox();
            this.labelDomain = new System.Windows.Forms.Label();
            this.textBoxDomain = new System.Windows.Forms.TextBox();
            this.labelHome = new System.Windows.Forms.Label();
            this.textBoxHome = new System.Windows.Forms.TextBox();
            this.buttonBrowseHome = new System.Windows.Forms.Button();
            this.labelServers = new System.Windows.Forms.Label();
            this.checkBoxFTP = new System.Windows.Forms.CheckBox();
            this.checkBoxSFTP = new System.Windows.Forms.CheckBox();
            this.checkBoxExpires = new System.Windows.Forms.CheckBox();
            this.dateTimePickerExpires = new System.Windows.Forms.DateTimePicker();
            this.checkBoxLockedOut = new System.Windows.Forms.CheckBox();
            this.labelMaxTransferRate = new System.Windows.Forms.Label();
            this.numericUpDownMaxTransferRate = new System.Windows.Forms.NumericUpDown();
            this.buttonPublicKeys = new System.Windows.Forms.Button();
            this.labelPublicKeys = new System.Windows.Forms.Label();
            this.tabPageVirtualFolders = new System.Windows.Forms.TabPage();
            this.virtualFoldersCtrl1 = new RoboServerConsole.VirtualFoldersCtrl();
            this.tabPageEventScripts = new System.Windows.Forms.TabPage();
            this.serverEventScripts1 = new RoboServerConsole.ServerEventScripts();
            this.tabPageShares = new System.Windows.Forms.TabPage();
            this.listViewShares = new System.Windows.Forms.ListView();
            this.buttonNewShare = new System.Windows.Forms.Button();
            this.buttonEditShare = new System.Windows.Forms.Button();
            this.buttonRemoveShare = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.columnHeaderSharePath = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderShareExpires = new System.Windows.Forms.ColumnHeader();
            this.folderBrowserDialogHome = new System.Windows.Forms.FolderBrowserDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxTransferRate)).BeginInit();
            this.tabControlUser.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.tabPageVirtualFolders.SuspendLayout();
            this.tabPageEventScripts.SuspendLayout();
            this.tabPageShares.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlUser
            // 
            this.tabControlUser.Controls.Add(this.tabPageGeneral);
            this.tabControlUser.Controls.Add(this.tabPageVirtualFolders);
            this.tabControlUser.Controls.Add(this.tabPageEventScripts);
            this.tabControlUser.Controls.Add(this.tabPageShares);
            this.tabControlUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlUser.Location = new System.Drawing.Point(8, 8);
            this.tabControlUser.Name = "tabControlUser";
            this.tabControlUser.SelectedIndex = 0;
            this.tabControlUser.Size = new System.Drawing.Size(404, 390);
            this.tabControlUser.TabIndex = 0;
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.labelUserName);
            this.tabPageGeneral.Controls.Add(this.textBoxUserName);
            this.tabPageGeneral.Controls.Add(this.labelPassword);
            this.tabPageGeneral.Controls.Add(this.textBoxPassword);
            this.tabPageGeneral.Controls.Add(this.labelVerify);
            this.tabPageGeneral.Controls.Add(this.textBoxVerify);
            this.tabPageGeneral.Controls.Add(this.labelAuth);
            this.tabPageGeneral.Controls.Add(this.comboBoxAuth);
            this.tabPageGeneral.Controls.Add(this.labelDomain);
            this.tabPageGeneral.Controls.Add(this.textBoxDomain);
            this.tabPageGeneral.Controls.Add(this.labelHome);
            this.tabPageGeneral.Controls.Add(this.textBoxHome);
            this.tabPageGeneral.Controls.Add(this.buttonBrowseHome);
            this.tabPageGeneral.Controls.Add(this.labelServers);
            this.tabPageGeneral.Controls.Add(this.checkBoxFTP);
            this.tabPageGeneral.Controls.Add(this.checkBoxSFTP);
            this.tabPageGeneral.Controls.Add(this.checkBoxExpires);
            this.tabPageGeneral.Controls.Add(this.dateTimePickerExpires);
            this.tabPageGeneral.Controls.Add(this.checkBoxLockedOut);
            this.tabPageGeneral.Controls.Add(this.labelMaxTransferRate);
            this.tabPageGeneral.Controls.Add(this.numericUpDownMaxTransferRate);
            this.tabPageGeneral.Controls.Add(this.buttonPublicKeys);
            this.tabPageGeneral.Controls.Add(this.labelPublicKeys);
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGeneral.Size = new System.Drawing.Size(396, 364);
            this.tabPageGeneral.TabIndex = 0;
            this.tabPageGeneral.Text = "General";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
            // 
            // labelUserName
            // 
            this.labelUserName.AutoSize = true;
            this.labelUserName.Location = new System.Drawing.Point(8, 15);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.TabIndex = 0;
            this.labelUserName.Text = "User Name:";
            // 
            // textBoxUserName
            // 
            this.textBoxUserName.Location = new System.Drawing.Point(136, 12);
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.Size = new System.Drawing.Size(250, 20);
            this.textBoxUserName.TabIndex = 1;
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new System.Drawing.Point(8, 41);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.TabIndex = 2;
            this.labelPassword.Text = "Password:";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(136, 38);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(250, 20);
            this.textBoxPassword.TabIndex = 3;
            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // labelVerify
            // 
            this.labelVerify.AutoSize = true;
            this.labelVerify.Location = new System.Drawing.Point(8, 67);
            this.labelVerify.Name = "labelVerify";
            this.labelVerify.TabIndex = 4;
            this.labelVerify.Text = "Verify Password:";
            // 
            // textBoxVerify
            // 
            this.textBoxVerify.Location = new System.Drawing.Point(136, 64);
            this.textBoxVerify.Name = "textBoxVerify";
            this.textBoxVerify.Size = new System.Drawing.Size(250, 20);
            this.textBoxVerify.TabIndex = 5;
            this.textBoxVerify.UseSystemPasswordChar = true;
            // 
            // labelAuth
            // 
            this.labelAuth.AutoSize = true;
            this.labelAuth.Location = new System.Drawing.Point(8, 93);
            this.labelAuth.Name = "labelAuth";
            this.labelAuth.TabIndex = 6;
            this.labelAuth.Text = "Authentication:";
            // 
            // comboBoxAuth
            // 
            this.comboBoxAuth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAuth.FormattingEnabled = true;
            this.comboBoxAuth.Location = new System.Drawing.Point(136, 90);
            this.comboBoxAuth.Name = "comboBoxAuth";
            this.comboBoxAuth.Size = new System.Drawing.Size(250, 21);
            this.comboBoxAuth.TabIndex = 7;
            this.comboBoxAuth.Items.AddRange(new object[] {
            "Password",
            "Windows account (NTLM)",
            "Windows group (NTLM)",
            "Key or certificate only",
            "Anonymous"});
            this.comboBoxAuth.SelectedIndexChanged += new System.EventHandler(this.comboBoxAuth_SelectedIndexChanged);
            // 
            // labelDomain
            // 
            this.labelDomain.AutoSize = true;
            this.labelDomain.Location = new System.Drawing.Point(8, 119);
            this.labelDomain.Name = "labelDomain";
            this.labelDomain.TabIndex = 8;
            this.labelDomain.Text = "Domain:";
            // 
            // textBoxDomain
            // 
            this.textBoxDomain.Enabled = false;
            this.textBoxDomain.Location = new System.Drawing.Point(136, 116);
            this.textBoxDomain.Name = "textBoxDomain";
            this.textBoxDomain.Size = new System.Drawing.Size(250, 20);
            this.textBoxDomain.TabIndex = 9;
            // 
            // labelHome
            // 
            this.labelHome.AutoSize = true;
            this.labelHome.Location = new System.Drawing.Point(8, 145);
            this.labelHome.Name = "labelHome";
            this.labelHome.TabIndex = 10;
            this.labelHome.Text = "Home Folder:";
            // 
            // textBoxHome
            // 
            this.textBoxHome.Location = new System.Drawing.Point(136, 142);
            this.textBoxHome.Name = "textBoxHome";
            this.textBoxHome.Size = new System.Drawing.Size(218, 20);
            this.textBoxHome.TabIndex = 11;
            // 
            // buttonBrowseHome
            // 
            this.buttonBrowseHome.Image = global::RoboServerConsole.Properties.Resources.openfolderHS;
            this.buttonBrowseHome.Location = new System.Drawing.Point(360, 138);
            this.buttonBrowseHome.Name = "buttonBrowseHome";
            this.buttonBrowseHome.Size = new System.Drawing.Size(26, 26);
            this.buttonBrowseHome.TabIndex = 12;
            this.buttonBrowseHome.UseVisualStyleBackColor = true;
            this.buttonBrowseHome.Click += new System.EventHandler(this.buttonBrowseHome_Click);
            // 
            // labelServers
            // 
            this.labelServers.AutoSize = true;
            this.labelServers.Location = new System.Drawing.Point(8, 172);
            this.labelServers.Name = "labelServers";
            this.labelServers.TabIndex = 13;
            this.labelServers.Text = "Servers:";
            // 
            // checkBoxFTP
            // 
            this.checkBoxFTP.AutoSize = true;
            this.checkBoxFTP.Location = new System.Drawing.Point(136, 171);
            this.checkBoxFTP.Name = "checkBoxFTP";
            this.checkBoxFTP.TabIndex = 14;
            this.checkBoxFTP.Text = "FTP / FTPS / HTTP(S)";
            this.checkBoxFTP.UseVisualStyleBackColor = true;
            // 
            // checkBoxSFTP
            // 
            this.checkBoxSFTP.AutoSize = true;
            this.checkBoxSFTP.Location = new System.Drawing.Point(290, 171);
            this.checkBoxSFTP.Name = "checkBoxSFTP";
            this.checkBoxSFTP.TabIndex = 15;
            this.checkBoxSFTP.Text = "SFTP";
            this.checkBoxSFTP.UseVisualStyleBackColor = true;
            // 
            // checkBoxExpires
            // 
            this.checkBoxExpires.AutoSize = true;
            this.checkBoxExpires.Location = new System.Drawing.Point(11, 198);
            this.checkBoxExpires.Name = "checkBoxExpires";
            this.checkBoxExpires.TabIndex = 16;
            this.checkBoxExpires.Text = "Account expires:";
            this.checkBoxExpires.UseVisualStyleBackColor = true;
            this.checkBoxExpires.CheckedChanged += new System.EventHandler(this.checkBoxExpires_CheckedChanged);
            // 
            // dateTimePickerExpires
            // 
            this.dateTimePickerExpires.Enabled = false;
            this.dateTimePickerExpires.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerExpires.Location = new System.Drawing.Point(136, 195);
            this.dateTimePickerExpires.Name = "dateTimePickerExpires";
            this.dateTimePickerExpires.Size = new System.Drawing.Size(150, 20);
            this.dateTimePickerExpires.TabIndex = 17;
            // 
            // checkBoxLockedOut
            // 
            this.checkBoxLockedOut.AutoSize = true;
            this.checkBoxLockedOut.Location = new System.Drawing.Point(11, 224);
            this.checkBoxLockedOut.Name = "checkBoxLockedOut";
            this.checkBoxLockedOut.TabIndex = 18;
            this.checkBoxLockedOut.Text = "Locked out";
            this.checkBoxLockedOut.UseVisualStyleBackColor = true;
            // 
            // labelMaxTransferRate
            // 
            this.labelMaxTransferRate.AutoSize = true;
            this.labelMaxTransferRate.Location = new System.Drawing.Point(8, 252);
            this.labelMaxTransferRate.Name = "labelMaxTransferRate";
            this.labelMaxTransferRate.TabIndex = 19;
            this.labelMaxTransferRate.Text = "Maximum transfer rate (KB/s, 0 = no limit):";
            // 
            // numericUpDownMaxTransferRate
            // 
            this.numericUpDownMaxTransferRate.Location = new System.Drawing.Point(290, 250);
            this.numericUpDownMaxTransferRate.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.numericUpDownMaxTransferRate.Name = "numericUpDownMaxTransferRate";
            this.numericUpDownMaxTransferRate.Size = new System.Drawing.Size(96, 20);
            this.numericUpDownMaxTransferRate.TabIndex = 20;
            // 
            // buttonPublicKeys
            // 
            this.buttonPublicKeys.Location = new System.Drawing.Point(11, 280);
            this.buttonPublicKeys.Name = "buttonPublicKeys";
            this.buttonPublicKeys.Size = new System.Drawing.Size(120, 27);
            this.buttonPublicKeys.TabIndex = 21;
            this.buttonPublicKeys.Text = "SSH Public Keys...";
            this.buttonPublicKeys.UseVisualStyleBackColor = true;
            this.buttonPublicKeys.Click += new System.EventHandler(this.buttonPublicKeys_Click);
            // 
            // labelPublicKeys
            // 
            this.labelPublicKeys.AutoSize = true;
            this.labelPublicKeys.Location = new System.Drawing.Point(137, 287);
            this.labelPublicKeys.Name = "labelPublicKeys";
            this.labelPublicKeys.TabIndex = 22;
            this.labelPublicKeys.Text = "0 public key(s)";
            // 
            // tabPageVirtualFolders
            // 
            this.tabPageVirtualFolders.Controls.Add(this.virtualFoldersCtrl1);
            this.tabPageVirtualFolders.Location = new System.Drawing.Point(4, 22);
            this.tabPageVirtualFolders.Name = "tabPageVirtualFolders";
            this.tabPageVirtualFolders.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageVirtualFolders.Size = new System.Drawing.Size(396, 364);
            this.tabPageVirtualFolders.TabIndex = 1;
            this.tabPageVirtualFolders.Text = "Virtual Folders";
            this.tabPageVirtualFolders.UseVisualStyleBackColor = true;
            // 
            // virtualFoldersCtrl1
            // 
            this.virtualFoldersCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.virtualFoldersCtrl1.Location = new System.Drawing.Point(3, 3);
            this.virtualFoldersCtrl1.Margin = new System.Windows.Forms.Padding(2);
            this.virtualFoldersCtrl1.Name = "virtualFoldersCtrl1";
            this.virtualFoldersCtrl1.Size = new System.Drawing.Size(390, 358);
            this.virtualFoldersCtrl1.TabIndex = 0;
            // 
            // tabPageEventScripts
            // 
            this.tabPageEventScripts.Controls.Add(this.serverEventScripts1);
            this.tabPageEventScripts.Location = new System.Drawing.Point(4, 22);
            this.tabPageEventScripts.Name = "tabPageEventScripts";
            this.tabPageEventScripts.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageEventScripts.Size = new System.Drawing.Size(396, 364);
            this.tabPageEventScripts.TabIndex = 2;
            this.tabPageEventScripts.Text = "Event Scripts";
            this.tabPageEventScripts.UseVisualStyleBackColor = true;
            // 
            // serverEventScripts1
            // 
            this.serverEventScripts1.Location = new System.Drawing.Point(6, 6);
            this.serverEventScripts1.Name = "serverEventScripts1";
            this.serverEventScripts1.Size = new System.Drawing.Size(314, 102);
            this.serverEventScripts1.TabIndex = 0;
            // 
            // tabPageShares
            // 
            this.tabPageShares.Controls.Add(this.listViewShares);
            this.tabPageShares.Controls.Add(this.buttonNewShare);
            this.tabPageShares.Controls.Add(this.buttonEditShare);
            this.tabPageShares.Controls.Add(this.buttonRemoveShare);
            this.tabPageShares.Location = new System.Drawing.Point(4, 22);
            this.tabPageShares.Name = "tabPageShares";
            this.tabPageShares.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageShares.Size = new System.Drawing.Size(396, 364);
            this.tabPageShares.TabIndex = 3;
            this.tabPageShares.Text = "Shares";
            this.tabPageShares.UseVisualStyleBackColor = true;
            // 
            // listViewShares
            // 
            this.listViewShares.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewShares.FullRowSelect = true;
            this.listViewShares.HideSelection = false;
            this.listViewShares.Location = new System.Drawing.Point(6, 6);
            this.listViewShares.MultiSelect = false;
            this.listViewShares.Name = "listViewShares";
            this.listViewShares.Size = new System.Drawing.Size(384, 318);
            this.listViewShares.TabIndex = 0;
            this.listViewShares.UseCompatibleStateImageBehavior = false;
            this.listViewShares.View = System.Windows.Forms.View.Details;
            this.listViewShares.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderSharePath,
            this.columnHeaderShareExpires});
            this.listViewShares.SelectedIndexChanged += new System.EventHandler(this.listViewShares_SelectedIndexChanged);
            // 
            // buttonNewShare
            // 
            this.buttonNewShare.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonNewShare.Location = new System.Drawing.Point(6, 331);
            this.buttonNewShare.Name = "buttonNewShare";
            this.buttonNewShare.Size = new System.Drawing.Size(90, 27);
            this.buttonNewShare.TabIndex = 1;
            this.buttonNewShare.Text = "New";
            this.buttonNewShare.UseVisualStyleBackColor = true;
            this.buttonNewShare.Click += new System.EventHandler(this.buttonNewShare_Click);
            // 
            // buttonEditShare
            // 
            this.buttonEditShare.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonEditShare.Enabled = false;
            this.buttonEditShare.Location = new System.Drawing.Point(102, 331);
            this.buttonEditShare.Name = "buttonEditShare";
            this.buttonEditShare.Size = new System.Drawing.Size(90, 27);
            this.buttonEditShare.TabIndex = 2;
            this.buttonEditShare.Text = "Edit";
            this.buttonEditShare.UseVisualStyleBackColor = true;
            this.buttonEditShare.Click += new System.EventHandler(this.buttonEditShare_Click);
            // 
            // buttonRemoveShare
            // 
            this.buttonRemoveShare.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRemoveShare.Enabled = false;
            this.buttonRemoveShare.Location = new System.Drawing.Point(300, 331);
            this.buttonRemoveShare.Name = "buttonRemoveShare";
            this.buttonRemoveShare.Size = new System.Drawing.Size(90, 27);
            this.buttonRemoveShare.TabIndex = 3;
            this.buttonRemoveShare.Text = "Remove";
            this.buttonRemoveShare.UseVisualStyleBackColor = true;
            this.buttonRemoveShare.Click += new System.EventHandler(this.buttonRemoveShare_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonOK.Location = new System.Drawing.Point(12, 404);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(90, 27);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(318, 404);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(90, 27);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // columnHeaderSharePath
            // 
            this.columnHeaderSharePath.Text = "Shared Subdirectory";
            this.columnHeaderSharePath.Width = 260;
            // 
            // columnHeaderShareExpires
            // 
            this.columnHeaderShareExpires.Text = "Expires";
            this.columnHeaderShareExpires.Width = 100;
            // 
            // folderBrowserDialogHome
            // 
            this.folderBrowserDialogHome.Description = "Select the home folder:";
            // 
            // toolTip1
            // 
            // 
            // UserSettings
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(420, 440);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserSettings";
            this.ShowInTaskbar = false;
            this.Text = "New User";
            this.Controls.Add(this.tabControlUser);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Load += new System.EventHandler(this.UserSettings_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxTransferRate)).EndInit();
            this.tabControlUser.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageGeneral.PerformLayout();
            this.tabPageVirtualFolders.ResumeLayout(false);
            this.tabPageVirtualFolders.PerformLayout();
            this.tabPageEventScripts.ResumeLayout(false);
            this.tabPageEventScripts.PerformLayout();
            this.tabPageShares.ResumeLayout(false);
            this.tabPageShares.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TabControl tabControlUser;
        private System.Windows.Forms.TabPage tabPageGeneral;
        private System.Windows.Forms.Label labelUserName;
        private System.Windows.Forms.TextBox textBoxUserName;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Label labelVerify;
        private System.Windows.Forms.TextBox textBoxVerify;
        private System.Windows.Forms.Label labelAuth;
        private System.Windows.Forms.ComboBox comboBoxAuth;
        private System.Windows.Forms.Label labelDomain;
        private System.Windows.Forms.TextBox textBoxDomain;
        private System.Windows.Forms.Label labelHome;
        private System.Windows.Forms.TextBox textBoxHome;
        private System.Windows.Forms.Button buttonBrowseHome;
        private System.Windows.Forms.Label labelServers;
        private System.Windows.Forms.CheckBox checkBoxFTP;
        private System.Windows.Forms.CheckBox checkBoxSFTP;
        private System.Windows.Forms.CheckBox checkBoxExpires;
        private System.Windows.Forms.DateTimePicker dateTimePickerExpires;
        private System.Windows.Forms.CheckBox checkBoxLockedOut;
        private System.Windows.Forms.Label labelMaxTransferRate;
        private System.Windows.Forms.NumericUpDown numericUpDownMaxTransferRate;
        private System.Windows.Forms.Button buttonPublicKeys;
        private System.Windows.Forms.Label labelPublicKeys;
        private System.Windows.Forms.TabPage tabPageVirtualFolders;
        private RoboServerConsole.VirtualFoldersCtrl virtualFoldersCtrl1;
        private System.Windows.Forms.TabPage tabPageEventScripts;
        private RoboServerConsole.ServerEventScripts serverEventScripts1;
        private System.Windows.Forms.TabPage tabPageShares;
        private System.Windows.Forms.ListView listViewShares;
        private System.Windows.Forms.Button buttonNewShare;
        private System.Windows.Forms.Button buttonEditShare;
        private System.Windows.Forms.Button buttonRemoveShare;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.ColumnHeader columnHeaderSharePath;
        private System.Windows.Forms.ColumnHeader columnHeaderShareExpires;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogHome;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
