namespace RoboServerConsole
{
    partial class CreateFolderShare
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateFolderShare));
            this.textBoxSharedFolderPath = new System.Windows.Forms.TextBox();
            this.checkBoxPost = new System.Windows.Forms.CheckBox();
            this.checkBoxDelFile = new System.Windows.Forms.CheckBox();
            this.checkBoxDelDir = new System.Windows.Forms.CheckBox();
            this.checkBoxMakeDir = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxRename = new System.Windows.Forms.CheckBox();
            this.checkBoxUpload = new System.Windows.Forms.CheckBox();
            this.checkBoxList = new System.Windows.Forms.CheckBox();
            this.checkBoxDownload = new System.Windows.Forms.CheckBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonCreate = new System.Windows.Forms.Button();
            this.dateTimePickerExpiration = new System.Windows.Forms.DateTimePicker();
            this.checkBoxExpires = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBoxSharedFolderPath
            // 
            this.textBoxSharedFolderPath.Location = new System.Drawing.Point(19, 39);
            this.textBoxSharedFolderPath.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.textBoxSharedFolderPath.Name = "textBoxSharedFolderPath";
            this.textBoxSharedFolderPath.Size = new System.Drawing.Size(468, 31);
            this.textBoxSharedFolderPath.TabIndex = 3;
            this.textBoxSharedFolderPath.TextChanged += new System.EventHandler(this.textBoxSharedFolderPath_TextChanged);
            // 
            // checkBoxPost
            // 
            this.checkBoxPost.AutoSize = true;
            this.checkBoxPost.Checked = true;
            this.checkBoxPost.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxPost.Location = new System.Drawing.Point(596, 119);
            this.checkBoxPost.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.checkBoxPost.Name = "checkBoxPost";
            this.checkBoxPost.Size = new System.Drawing.Size(87, 29);
            this.checkBoxPost.TabIndex = 94;
            this.checkBoxPost.Text = "Post";
            this.checkBoxPost.UseVisualStyleBackColor = true;
            // 
            // checkBoxDelFile
            // 
            this.checkBoxDelFile.AutoSize = true;
            this.checkBoxDelFile.Checked = true;
            this.checkBoxDelFile.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDelFile.Location = new System.Drawing.Point(443, 117);
            this.checkBoxDelFile.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.checkBoxDelFile.Name = "checkBoxDelFile";
            this.checkBoxDelFile.Size = new System.Drawing.Size(147, 29);
            this.checkBoxDelFile.TabIndex = 93;
            this.checkBoxDelFile.Text = "Delete File";
            this.checkBoxDelFile.UseVisualStyleBackColor = true;
            // 
            // checkBoxDelDir
            // 
            this.checkBoxDelDir.AutoSize = true;
            this.checkBoxDelDir.Checked = true;
            this.checkBoxDelDir.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDelDir.Location = new System.Drawing.Point(299, 119);
            this.checkBoxDelDir.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.checkBoxDelDir.Name = "checkBoxDelDir";
            this.checkBoxDelDir.Size = new System.Drawing.Size(139, 29);
            this.checkBoxDelDir.TabIndex = 92;
            this.checkBoxDelDir.Text = "Delete Dir";
            this.checkBoxDelDir.UseVisualStyleBackColor = true;
            // 
            // checkBoxMakeDir
            // 
            this.checkBoxMakeDir.AutoSize = true;
            this.checkBoxMakeDir.Checked = true;
            this.checkBoxMakeDir.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMakeDir.Location = new System.Drawing.Point(299, 86);
            this.checkBoxMakeDir.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.checkBoxMakeDir.Name = "checkBoxMakeDir";
            this.checkBoxMakeDir.Size = new System.Drawing.Size(130, 29);
            this.checkBoxMakeDir.TabIndex = 91;
            this.checkBoxMakeDir.Text = "Make Dir";
            this.checkBoxMakeDir.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 86);
            this.label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(135, 25);
            this.label1.TabIndex = 90;
            this.label1.Text = "Permissions:";
            // 
            // checkBoxRename
            // 
            this.checkBoxRename.AutoSize = true;
            this.checkBoxRename.Checked = true;
            this.checkBoxRename.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxRename.Location = new System.Drawing.Point(443, 86);
            this.checkBoxRename.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.checkBoxRename.Name = "checkBoxRename";
            this.checkBoxRename.Size = new System.Drawing.Size(124, 29);
            this.checkBoxRename.TabIndex = 89;
            this.checkBoxRename.Text = "Rename";
            this.checkBoxRename.UseVisualStyleBackColor = true;
            // 
            // checkBoxUpload
            // 
            this.checkBoxUpload.AutoSize = true;
            this.checkBoxUpload.Checked = true;
            this.checkBoxUpload.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxUpload.Location = new System.Drawing.Point(152, 82);
            this.checkBoxUpload.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.checkBoxUpload.Name = "checkBoxUpload";
            this.checkBoxUpload.Size = new System.Drawing.Size(112, 29);
            this.checkBoxUpload.TabIndex = 87;
            this.checkBoxUpload.Text = "Upload";
            this.checkBoxUpload.UseVisualStyleBackColor = true;
            // 
            // checkBoxList
            // 
            this.checkBoxList.AutoSize = true;
            this.checkBoxList.Checked = true;
            this.checkBoxList.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxList.Location = new System.Drawing.Point(596, 89);
            this.checkBoxList.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.checkBoxList.Name = "checkBoxList";
            this.checkBoxList.Size = new System.Drawing.Size(78, 29);
            this.checkBoxList.TabIndex = 88;
            this.checkBoxList.Text = "List";
            this.checkBoxList.UseVisualStyleBackColor = true;
            // 
            // checkBoxDownload
            // 
            this.checkBoxDownload.AutoSize = true;
            this.checkBoxDownload.Checked = true;
            this.checkBoxDownload.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDownload.Location = new System.Drawing.Point(152, 117);
            this.checkBoxDownload.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.checkBoxDownload.Name = "checkBoxDownload";
            this.checkBoxDownload.Size = new System.Drawing.Size(139, 29);
            this.checkBoxDownload.TabIndex = 86;
            this.checkBoxDownload.Text = "Download";
            this.checkBoxDownload.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(443, 164);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(180, 52);
            this.buttonCancel.TabIndex = 85;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonCreate
            // 
            this.buttonCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCreate.Enabled = false;
            this.buttonCreate.Location = new System.Drawing.Point(68, 164);
            this.buttonCreate.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.Size = new System.Drawing.Size(180, 52);
            this.buttonCreate.TabIndex = 84;
            this.buttonCreate.Text = "Submit";
            this.buttonCreate.UseVisualStyleBackColor = true;
            this.buttonCreate.Click += new System.EventHandler(this.buttonCreate_Click);
            // 
            // dateTimePickerExpiration
            // 
            this.dateTimePickerExpiration.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dateTimePickerExpiration.Enabled = false;
            this.dateTimePickerExpiration.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerExpiration.Location = new System.Drawing.Point(495, 39);
            this.dateTimePickerExpiration.Name = "dateTimePickerExpiration";
            this.dateTimePickerExpiration.Size = new System.Drawing.Size(179, 31);
            this.dateTimePickerExpiration.TabIndex = 96;
            this.dateTimePickerExpiration.Value = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
            this.dateTimePickerExpiration.Visible = false;
            // 
            // checkBoxExpires
            // 
            this.checkBoxExpires.AutoSize = true;
            this.checkBoxExpires.Location = new System.Drawing.Point(495, 4);
            this.checkBoxExpires.Name = "checkBoxExpires";
            this.checkBoxExpires.Size = new System.Drawing.Size(116, 29);
            this.checkBoxExpires.TabIndex = 97;
            this.checkBoxExpires.Text = "Expires";
            this.checkBoxExpires.UseVisualStyleBackColor = true;
            this.checkBoxExpires.CheckedChanged += new System.EventHandler(this.checkBoxExpires_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 5);
            this.label2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(214, 25);
            this.label2.TabIndex = 98;
            this.label2.Text = "Shared Subdirectory:";
            // 
            // CreateFolderShare
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(692, 243);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.checkBoxExpires);
            this.Controls.Add(this.dateTimePickerExpiration);
            this.Controls.Add(this.checkBoxPost);
            this.Controls.Add(this.checkBoxDelFile);
            this.Controls.Add(this.checkBoxDelDir);
            this.Controls.Add(this.checkBoxMakeDir);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBoxRename);
            this.Controls.Add(this.checkBoxUpload);
            this.Controls.Add(this.checkBoxList);
            this.Controls.Add(this.checkBoxDownload);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonCreate);
            this.Controls.Add(this.textBoxSharedFolderPath);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "CreateFolderShare";
            this.Text = "Share User Folder";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox textBoxSharedFolderPath;
        private System.Windows.Forms.CheckBox checkBoxPost;
        private System.Windows.Forms.CheckBox checkBoxDelFile;
        private System.Windows.Forms.CheckBox checkBoxDelDir;
        private System.Windows.Forms.CheckBox checkBoxMakeDir;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBoxRename;
        private System.Windows.Forms.CheckBox checkBoxUpload;
        private System.Windows.Forms.CheckBox checkBoxList;
        private System.Windows.Forms.CheckBox checkBoxDownload;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonCreate;
        private System.Windows.Forms.DateTimePicker dateTimePickerExpiration;
        private System.Windows.Forms.CheckBox checkBoxExpires;
        private System.Windows.Forms.Label label2;
    }
}
