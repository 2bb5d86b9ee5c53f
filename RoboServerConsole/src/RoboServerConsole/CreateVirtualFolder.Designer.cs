namespace RoboServerConsole
{
    partial class CreateVirtualFolder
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
            this.labelVirtualPath = new System.Windows.Forms.Label();
            this.textBoxVirtualPath = new System.Windows.Forms.TextBox();
            this.labelPhysicalPath = new System.Windows.Forms.Label();
            this.textBoxPhysicalPath = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.groupBoxPermissions = new System.Windows.Forms.GroupBox();
            this.checkBoxList = new System.Windows.Forms.CheckBox();
            this.checkBoxDownload = new System.Windows.Forms.CheckBox();
            this.checkBoxUpload = new System.Windows.Forms.CheckBox();
            this.checkBoxRename = new System.Windows.Forms.CheckBox();
            this.checkBoxDelFile = new System.Windows.Forms.CheckBox();
            this.checkBoxDelDir = new System.Windows.Forms.CheckBox();
            this.checkBoxMakeDir = new System.Windows.Forms.CheckBox();
            this.checkBoxPost = new System.Windows.Forms.CheckBox();
            this.checkBoxShare = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.folderBrowserDialogPhysicalPath = new System.Windows.Forms.FolderBrowserDialog();
            this.groupBoxPermissions.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelVirtualPath
            // 
            this.labelVirtualPath.AutoSize = true;
            this.labelVirtualPath.Location = new System.Drawing.Point(12, 9);
            this.labelVirtualPath.Name = "labelVirtualPath";
            this.labelVirtualPath.TabIndex = 0;
            this.labelVirtualPath.Text = "Virtual Path (e.g. \\data\\in):";
            // 
            // textBoxVirtualPath
            // 
            this.textBoxVirtualPath.Location = new System.Drawing.Point(12, 25);
            this.textBoxVirtualPath.Name = "textBoxVirtualPath";
            this.textBoxVirtualPath.Size = new System.Drawing.Size(376, 20);
            this.textBoxVirtualPath.TabIndex = 1;
            this.textBoxVirtualPath.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // labelPhysicalPath
            // 
            this.labelPhysicalPath.AutoSize = true;
            this.labelPhysicalPath.Location = new System.Drawing.Point(12, 52);
            this.labelPhysicalPath.Name = "labelPhysicalPath";
            this.labelPhysicalPath.TabIndex = 2;
            this.labelPhysicalPath.Text = "Physical Path:";
            // 
            // textBoxPhysicalPath
            // 
            this.textBoxPhysicalPath.Location = new System.Drawing.Point(12, 68);
            this.textBoxPhysicalPath.Name = "textBoxPhysicalPath";
            this.textBoxPhysicalPath.Size = new System.Drawing.Size(344, 20);
            this.textBoxPhysicalPath.TabIndex = 3;
            this.textBoxPhysicalPath.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Image = global::RoboServerConsole.Properties.Resources.openfolderHS;
            this.buttonBrowse.Location = new System.Drawing.Point(362, 64);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(26, 26);
            this.buttonBrowse.TabIndex = 4;
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // groupBoxPermissions
            // 
            this.groupBoxPermissions.Controls.Add(this.checkBoxList);
            this.groupBoxPermissions.Controls.Add(this.checkBoxDownload);
            this.groupBoxPermissions.Controls.Add(this.checkBoxUpload);
            this.groupBoxPermissions.Controls.Add(this.checkBoxRename);
            this.groupBoxPermissions.Controls.Add(this.checkBoxDelFile);
            this.groupBoxPermissions.Controls.Add(this.checkBoxDelDir);
            this.groupBoxPermissions.Controls.Add(this.checkBoxMakeDir);
            this.groupBoxPermissions.Controls.Add(this.checkBoxPost);
            this.groupBoxPermissions.Controls.Add(this.checkBoxShare);
            this.groupBoxPermissions.Location = new System.Drawing.Point(12, 98);
            this.groupBoxPermissions.Name = "groupBoxPermissions";
            this.groupBoxPermissions.Size = new System.Drawing.Size(376, 94);
            this.groupBoxPermissions.TabIndex = 5;
            this.groupBoxPermissions.Text = "Permissions";
            // 
            // checkBoxList
            // 
            this.checkBoxList.AutoSize = true;
            this.checkBoxList.Location = new System.Drawing.Point(10, 20);
            this.checkBoxList.Name = "checkBoxList";
            this.checkBoxList.TabIndex = 0;
            this.checkBoxList.Text = "List";
            this.checkBoxList.UseVisualStyleBackColor = true;
            // 
            // checkBoxDownload
            // 
            this.checkBoxDownload.AutoSize = true;
            this.checkBoxDownload.Location = new System.Drawing.Point(100, 20);
            this.checkBoxDownload.Name = "checkBoxDownload";
            this.checkBoxDownload.TabIndex = 1;
            this.checkBoxDownload.Text = "Download";
            this.checkBoxDownload.UseVisualStyleBackColor = true;
            // 
            // checkBoxUpload
            // 
            this.checkBoxUpload.AutoSize = true;
            this.checkBoxUpload.Location = new System.Drawing.Point(190, 20);
            this.checkBoxUpload.Name = "checkBoxUpload";
            this.checkBoxUpload.TabIndex = 2;
            this.checkBoxUpload.Text = "Upload";
            this.checkBoxUpload.UseVisualStyleBackColor = true;
            // 
            // checkBoxRename
            // 
            this.checkBoxRename.AutoSize = true;
            this.checkBoxRename.Location = new System.Drawing.Point(280, 20);
            this.checkBoxRename.Name = "checkBoxRename";
            this.checkBoxRename.TabIndex = 3;
            this.checkBoxRename.Text = "Rename";
            this.checkBoxRename.UseVisualStyleBackColor = true;
            // 
            // checkBoxDelFile
            // 
            this.checkBoxDelFile.AutoSize = true;
            this.checkBoxDelFile.Location = new System.Drawing.Point(10, 44);
            this.checkBoxDelFile.Name = "checkBoxDelFile";
            this.checkBoxDelFile.TabIndex = 4;
            this.checkBoxDelFile.Text = "Delete File";
            this.checkBoxDelFile.UseVisualStyleBackColor = true;
            // 
            // checkBoxDelDir
            // 
            this.checkBoxDelDir.AutoSize = true;
            this.checkBoxDelDir.Location = new System.Drawing.Point(100, 44);
            this.checkBoxDelDir.Name = "checkBoxDelDir";
            this.checkBoxDelDir.TabIndex = 5;
            this.checkBoxDelDir.Text = "Delete Dir";
            this.checkBoxDelDir.UseVisualStyleBackColor = true;
            // 
            // checkBoxMakeDir
            // 
            this.checkBoxMakeDir.AutoSize = true;
            this.checkBoxMakeDir.Location = new System.Drawing.Point(190, 44);
            this.checkBoxMakeDir.Name = "checkBoxMakeDir";
            this.checkBoxMakeDir.TabIndex = 6;
            this.checkBoxMakeDir.Text = "Make Dir";
            this.checkBoxMakeDir.UseVisualStyleBackColor = true;
            // 
            // checkBoxPost
            // 
            this.checkBoxPost.AutoSize = true;
            this.checkBoxPost.Location = new System.Drawing.Point(280, 44);
            this.checkBoxPost.Name = "checkBoxPost";
            this.checkBoxPost.TabIndex = 7;
            this.checkBoxPost.Text = "Post";
            this.checkBoxPost.UseVisualStyleBackColor = true;
            // 
            // checkBoxShare
            // 
            this.checkBoxShare.AutoSize = true;
            this.checkBoxShare.Location = new System.Drawing.Point(10, 68);
            this.checkBoxShare.Name = "checkBoxShare";
            this.checkBoxShare.TabIndex = 8;
            this.checkBoxShare.Text = "Share";
            this.checkBoxShare.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonOK.Location = new System.Drawing.Point(12, 202);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(90, 27);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "Create";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(298, 202);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(90, 27);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // folderBrowserDialogPhysicalPath
            // 
            this.folderBrowserDialogPhysicalPath.Description = "Select the physical folder:";
            // 
            // CreateVirtualFolder
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(400, 241);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateVirtualFolder";
            this.ShowInTaskbar = false;
            this.Text = "Create New Virtual Path";
            this.Controls.Add(this.labelVirtualPath);
            this.Controls.Add(this.textBoxVirtualPath);
            this.Controls.Add(this.labelPhysicalPath);
            this.Controls.Add(this.textBoxPhysicalPath);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.groupBoxPermissions);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.groupBoxPermissions.ResumeLayout(false);
            this.groupBoxPermissions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelVirtualPath;
        private System.Windows.Forms.TextBox textBoxVirtualPath;
        private System.Windows.Forms.Label labelPhysicalPath;
        private System.Windows.Forms.TextBox textBoxPhysicalPath;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.GroupBox groupBoxPermissions;
        private System.Windows.Forms.CheckBox checkBoxList;
        private System.Windows.Forms.CheckBox checkBoxDownload;
        private System.Windows.Forms.CheckBox checkBoxUpload;
        private System.Windows.Forms.CheckBox checkBoxRename;
        private System.Windows.Forms.CheckBox checkBoxDelFile;
        private System.Windows.Forms.CheckBox checkBoxDelDir;
        private System.Windows.Forms.CheckBox checkBoxMakeDir;
        private System.Windows.Forms.CheckBox checkBoxPost;
        private System.Windows.Forms.CheckBox checkBoxShare;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogPhysicalPath;
    }
}
