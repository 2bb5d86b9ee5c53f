namespace FenvaRen
{
    partial class WorkFlowGroup
    {
        private System.ComponentModel.IContainer components = null;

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
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxGroupName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxLogon = new System.Windows.Forms.TextBox();
            this.buttonSelectUser = new System.Windows.Forms.Button();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonApplyDelete = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonPermissions = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 7);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Group Name:";
            // 
            // textBoxGroupName
            // 
            this.helpProvider1.SetHelpString(this.textBoxGroupName, "This field contains the Job Group name.");
            this.textBoxGroupName.Location = new System.Drawing.Point(77, 7);
            this.textBoxGroupName.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.textBoxGroupName.Name = "textBoxGroupName";
            this.textBoxGroupName.ReadOnly = true;
            this.helpProvider1.SetShowHelp(this.textBoxGroupName, true);
            this.textBoxGroupName.Size = new System.Drawing.Size(229, 20);
            this.textBoxGroupName.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(82, 36);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Run as User:";
            // 
            // textBoxLogon
            // 
            this.helpProvider1.SetHelpString(this.textBoxLogon, "This is the Windows User jobs will run as if they are a member of this Job Group");
            this.textBoxLogon.Location = new System.Drawing.Point(154, 34);
            this.textBoxLogon.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.textBoxLogon.Name = "textBoxLogon";
            this.textBoxLogon.ReadOnly = true;
            this.helpProvider1.SetShowHelp(this.textBoxLogon, true);
            this.textBoxLogon.Size = new System.Drawing.Size(152, 20);
            this.textBoxLogon.TabIndex = 4;
            // 
            // buttonSelectUser
            // 
            this.buttonSelectUser.BackgroundImage = global::FenvaRen.Properties.Resources.BrowseUsers;
            this.buttonSelectUser.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.helpProvider1.SetHelpString(this.buttonSelectUser, "Use this button to select/change the Windows User these jobs run as.");
            this.buttonSelectUser.Location = new System.Drawing.Point(315, 29);
            this.buttonSelectUser.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.buttonSelectUser.Name = "buttonSelectUser";
            this.helpProvider1.SetShowHelp(this.buttonSelectUser, true);
            this.buttonSelectUser.Size = new System.Drawing.Size(28, 27);
            this.buttonSelectUser.TabIndex = 5;
            this.buttonSelectUser.UseVisualStyleBackColor = true;
            this.buttonSelectUser.Click += new System.EventHandler(this.buttonSelectUser_Click);
            // 
            // textBoxPassword
            // 
            this.helpProvider1.SetHelpString(this.textBoxPassword, "This is the Windows User jobs will run as if they are a member of this Job Group");
            this.textBoxPassword.Location = new System.Drawing.Point(154, 55);
            this.textBoxPassword.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.textBoxPassword.Name = "textBoxPassword";
            this.helpProvider1.SetShowHelp(this.textBoxPassword, true);
            this.textBoxPassword.Size = new System.Drawing.Size(152, 20);
            this.textBoxPassword.TabIndex = 7;
            this.textBoxPassword.UseSystemPasswordChar = true;
            this.textBoxPassword.TextChanged += new System.EventHandler(this.textBoxPassword_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(82, 57);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Password:";
            // 
            // buttonApplyDelete
            // 
            this.buttonApplyDelete.Location = new System.Drawing.Point(6, 57);
            this.buttonApplyDelete.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.buttonApplyDelete.Name = "buttonApplyDelete";
            this.buttonApplyDelete.Size = new System.Drawing.Size(50, 20);
            this.buttonApplyDelete.TabIndex = 8;
            this.buttonApplyDelete.Text = "Delete";
            this.buttonApplyDelete.UseVisualStyleBackColor = true;
            this.buttonApplyDelete.Click += new System.EventHandler(this.buttonApplyDelete_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Enabled = false;
            this.buttonCancel.Location = new System.Drawing.Point(6, 82);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(50, 20);
            this.buttonCancel.TabIndex = 9;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Visible = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonPermissions
            // 
            this.buttonPermissions.Location = new System.Drawing.Point(6, 33);
            this.buttonPermissions.Margin = new System.Windows.Forms.Padding(2);
            this.buttonPermissions.Name = "buttonPermissions";
            this.buttonPermissions.Size = new System.Drawing.Size(50, 20);
            this.buttonPermissions.TabIndex = 10;
            this.buttonPermissions.Text = "Permissions";
            this.buttonPermissions.UseVisualStyleBackColor = true;
            this.buttonPermissions.Click += new System.EventHandler(this.buttonPermissions_Click);
            // 
            // WorkFlowGroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonPermissions);
            this.Controls.Add(this.textBoxLogon);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonApplyDelete);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.buttonSelectUser);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxGroupName);
            this.Controls.Add(this.label1);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "WorkFlowGroup";
            this.Size = new System.Drawing.Size(352, 113);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxGroupName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxLogon;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.Button buttonSelectUser;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonApplyDelete;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonPermissions;
    }
}
