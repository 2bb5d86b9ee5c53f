namespace RoboServerConsole
{
    partial class VirtualFolders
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
            this.tabControlVirtualFolders = new System.Windows.Forms.TabControl();
            this.tabPageVirtualFolders = new System.Windows.Forms.TabPage();
            this.labelUser = new System.Windows.Forms.Label();
            this.comboBoxUsers = new System.Windows.Forms.ComboBox();
            this.virtualFoldersCtrl1 = new RoboServerConsole.VirtualFoldersCtrl();
            this.buttonVirtualFoldersOK = new System.Windows.Forms.Button();
            this.buttonVirtualFoldersCancel = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControlVirtualFolders.SuspendLayout();
            this.tabPageVirtualFolders.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlVirtualFolders
            // 
            this.tabControlVirtualFolders.Controls.Add(this.tabPageVirtualFolders);
            this.tabControlVirtualFolders.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlVirtualFolders.Location = new System.Drawing.Point(0, 0);
            this.tabControlVirtualFolders.Name = "tabControlVirtualFolders";
            this.tabControlVirtualFolders.SelectedIndex = 0;
            this.tabControlVirtualFolders.Size = new System.Drawing.Size(400, 425);
            this.tabControlVirtualFolders.TabIndex = 0;
            // 
            // tabPageVirtualFolders
            // 
            this.tabPageVirtualFolders.Controls.Add(this.labelUser);
            this.tabPageVirtualFolders.Controls.Add(this.comboBoxUsers);
            this.tabPageVirtualFolders.Controls.Add(this.virtualFoldersCtrl1);
            this.tabPageVirtualFolders.Controls.Add(this.buttonVirtualFoldersOK);
            this.tabPageVirtualFolders.Controls.Add(this.buttonVirtualFoldersCancel);
            this.tabPageVirtualFolders.Location = new System.Drawing.Point(4, 22);
            this.tabPageVirtualFolders.Name = "tabPageVirtualFolders";
            this.tabPageVirtualFolders.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageVirtualFolders.Size = new System.Drawing.Size(392, 399);
            this.tabPageVirtualFolders.TabIndex = 0;
            this.tabPageVirtualFolders.Text = "Virtual Folders";
            this.tabPageVirtualFolders.UseVisualStyleBackColor = true;
            this.tabPageVirtualFolders.Validating += new System.ComponentModel.CancelEventHandler(this.tabPageVirtualFolders_Validating);
            // 
            // labelUser
            // 
            this.labelUser.AutoSize = true;
            this.labelUser.Location = new System.Drawing.Point(6, 12);
            this.labelUser.Name = "labelUser";
            this.labelUser.TabIndex = 0;
            this.labelUser.Text = "User:";
            // 
            // comboBoxUsers
            // 
            this.comboBoxUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxUsers.FormattingEnabled = true;
            this.comboBoxUsers.Location = new System.Drawing.Point(45, 8);
            this.comboBoxUsers.Name = "comboBoxUsers";
            this.comboBoxUsers.Size = new System.Drawing.Size(338, 21);
            this.comboBoxUsers.Sorted = true;
            this.comboBoxUsers.TabIndex = 1;
            this.comboBoxUsers.SelectedIndexChanged += new System.EventHandler(this.comboBoxUsers_SelectedIndexChanged);
            // 
            // virtualFoldersCtrl1
            // 
            this.virtualFoldersCtrl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.virtualFoldersCtrl1.Location = new System.Drawing.Point(6, 36);
            this.virtualFoldersCtrl1.Margin = new System.Windows.Forms.Padding(2);
            this.virtualFoldersCtrl1.Name = "virtualFoldersCtrl1";
            this.virtualFoldersCtrl1.Size = new System.Drawing.Size(380, 322);
            this.virtualFoldersCtrl1.TabIndex = 2;
            // 
            // buttonVirtualFoldersOK
            // 
            this.buttonVirtualFoldersOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonVirtualFoldersOK.Location = new System.Drawing.Point(17, 366);
            this.buttonVirtualFoldersOK.Name = "buttonVirtualFoldersOK";
            this.buttonVirtualFoldersOK.Size = new System.Drawing.Size(90, 27);
            this.buttonVirtualFoldersOK.TabIndex = 3;
            this.buttonVirtualFoldersOK.Text = "Apply";
            this.buttonVirtualFoldersOK.UseVisualStyleBackColor = true;
            this.toolTip1.SetToolTip(this.buttonVirtualFoldersOK, "Save settings to server.");
            this.buttonVirtualFoldersOK.Click += new System.EventHandler(this.buttonVirtualFoldersOK_Click);
            // 
            // buttonVirtualFoldersCancel
            // 
            this.buttonVirtualFoldersCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonVirtualFoldersCancel.Location = new System.Drawing.Point(280, 366);
            this.buttonVirtualFoldersCancel.Name = "buttonVirtualFoldersCancel";
            this.buttonVirtualFoldersCancel.Size = new System.Drawing.Size(90, 27);
            this.buttonVirtualFoldersCancel.TabIndex = 4;
            this.buttonVirtualFoldersCancel.Text = "Cancel";
            this.buttonVirtualFoldersCancel.UseVisualStyleBackColor = true;
            this.toolTip1.SetToolTip(this.buttonVirtualFoldersCancel, "Reload saved settings, new unsaved changes will be lost.");
            this.buttonVirtualFoldersCancel.Click += new System.EventHandler(this.buttonVirtualFoldersCancel_Click);
            // 
            // toolTip1
            // 
            // 
            // VirtualFolders
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "VirtualFolders";
            this.Size = new System.Drawing.Size(400, 425);
            this.Controls.Add(this.tabControlVirtualFolders);
            this.tabControlVirtualFolders.ResumeLayout(false);
            this.tabPageVirtualFolders.ResumeLayout(false);
            this.tabPageVirtualFolders.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TabControl tabControlVirtualFolders;
        private System.Windows.Forms.TabPage tabPageVirtualFolders;
        private System.Windows.Forms.Label labelUser;
        private System.Windows.Forms.ComboBox comboBoxUsers;
        private RoboServerConsole.VirtualFoldersCtrl virtualFoldersCtrl1;
        private System.Windows.Forms.Button buttonVirtualFoldersOK;
        private System.Windows.Forms.Button buttonVirtualFoldersCancel;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
