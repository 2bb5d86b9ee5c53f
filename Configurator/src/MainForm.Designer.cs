namespace Configurator
{
    partial class MainForm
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNodeLogging = new System.Windows.Forms.TreeNode("Logging", 5, 5);
            System.Windows.Forms.TreeNode treeNodeManageSites = new System.Windows.Forms.TreeNode("Manage Sites", 6, 6);
            System.Windows.Forms.TreeNode treeNodePGP = new System.Windows.Forms.TreeNode("Configure PGP", 7, 7);
            System.Windows.Forms.TreeNode treeNodeSSL = new System.Windows.Forms.TreeNode("Configure SSL", 1, 1);
            System.Windows.Forms.TreeNode treeNodeSSH = new System.Windows.Forms.TreeNode("Configure SSH", 2, 2);
            System.Windows.Forms.TreeNode treeNodeEmail = new System.Windows.Forms.TreeNode("Outbound Email (SMTP)");
            System.Windows.Forms.TreeNode treeNodeConnection = new System.Windows.Forms.TreeNode("Connection", 3, 3);
            System.Windows.Forms.TreeNode treeNodeLicense = new System.Windows.Forms.TreeNode("License Managment");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonDefault = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.panelMainForm = new System.Windows.Forms.Panel();
            this.treeViewMainForm = new System.Windows.Forms.TreeView();
            this.imageListMainForm = new System.Windows.Forms.ImageList(this.components);
            this.RoboHelp = new System.Windows.Forms.HelpProvider();
            this.Shown += new System.EventHandler(this.FormShownHandler);
            this.SuspendLayout();
            // 
            // buttonHelp
            // 
            this.buttonHelp.Location = new System.Drawing.Point(461, 403);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(92, 27);
            this.buttonHelp.TabIndex = 51;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonDefault
            // 
            this.buttonDefault.Location = new System.Drawing.Point(363, 403);
            this.buttonDefault.Name = "buttonDefault";
            this.buttonDefault.Size = new System.Drawing.Size(92, 27);
            this.buttonDefault.TabIndex = 50;
            this.buttonDefault.Text = "Default";
            this.buttonDefault.Click += new System.EventHandler(this.buttonDefault_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(265, 403);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(92, 27);
            this.buttonCancel.TabIndex = 49;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(169, 403);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(90, 27);
            this.buttonOK.TabIndex = 48;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // panelMainForm
            // 
            this.panelMainForm.BackColor = System.Drawing.SystemColors.Control;
            this.panelMainForm.Location = new System.Drawing.Point(169, 5);
            this.panelMainForm.Name = "panelMainForm";
            this.panelMainForm.Size = new System.Drawing.Size(384, 392);
            this.panelMainForm.TabIndex = 47;
            // 
            // treeViewMainForm
            // 
            this.treeViewMainForm.HideSelection = false;
            this.treeViewMainForm.ImageIndex = 0;
            this.treeViewMainForm.ImageList = this.imageListMainForm;
            this.treeViewMainForm.Location = new System.Drawing.Point(3, 5);
            this.treeViewMainForm.Name = "treeViewMainForm";
            treeNodeLogging.ImageIndex = 5;
            treeNodeLogging.Name = "";
            treeNodeLogging.SelectedImageIndex = 5;
            treeNodeLogging.Text = "Logging";
            treeNodeManageSites.ImageIndex = 6;
            treeNodeManageSites.Name = "";
            treeNodeManageSites.SelectedImageIndex = 6;
            treeNodeManageSites.Text = "Manage Sites";
            treeNodePGP.ImageIndex = 7;
            treeNodePGP.Name = "";
            treeNodePGP.SelectedImageIndex = 7;
            treeNodePGP.Text = "Configure PGP";
            treeNodeSSL.ImageIndex = 1;
            treeNodeSSL.Name = "";
            treeNodeSSL.SelectedImageIndex = 1;
            treeNodeSSL.Text = "Configure SSL";
            treeNodeSSH.ImageIndex = 2;
            treeNodeSSH.Name = "";
            treeNodeSSH.SelectedImageIndex = 2;
            treeNodeSSH.Text = "Configure SSH";
            treeNodeEmail.ImageIndex = 9;
            treeNodeEmail.Name = "NodeEmail";
            treeNodeEmail.Text = "Outbound Email (SMTP)";
            treeNodeConnection.ImageIndex = 3;
            treeNodeConnection.Name = "";
            treeNodeConnection.SelectedImageIndex = 3;
            treeNodeConnection.Text = "Connection";
            treeNodeLicense.ImageIndex = 8;
            treeNodeLicense.Name = "NodeLicense";
            treeNodeLicense.Text = "License Managment";
            this.treeViewMainForm.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNodeLogging,
            treeNodeManageSites,
            treeNodePGP,
            treeNodeSSL,
            treeNodeSSH,
            treeNodeEmail,
            treeNodeConnection,
            treeNodeLicense});
            this.treeViewMainForm.Scrollable = false;
            this.treeViewMainForm.SelectedImageIndex = 0;
            this.treeViewMainForm.Size = new System.Drawing.Size(160, 425);
            this.treeViewMainForm.TabIndex = 46;
            this.treeViewMainForm.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewMainForm_AfterSelect);
            // 
            // imageListMainForm
            // 
            this.imageListMainForm.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMainForm.ImageStream")));
            this.imageListMainForm.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListMainForm.Images.SetKeyName(0, "");
            this.imageListMainForm.Images.SetKeyName(1, "");
            this.imageListMainForm.Images.SetKeyName(2, "");
            this.imageListMainForm.Images.SetKeyName(3, "");
            this.imageListMainForm.Images.SetKeyName(4, "");
            this.imageListMainForm.Images.SetKeyName(5, "");
            this.imageListMainForm.Images.SetKeyName(6, "");
            this.imageListMainForm.Images.SetKeyName(7, "");
            this.imageListMainForm.Images.SetKeyName(8, "key.bmp");
            this.imageListMainForm.Images.SetKeyName(9, "mail.bmp");
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(568, 442);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonDefault);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.panelMainForm);
            this.Controls.Add(this.treeViewMainForm);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.Text = "Robo-FTP Server Configurator";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Button buttonDefault;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Panel panelMainForm;
        private System.Windows.Forms.TreeView treeViewMainForm;
        private System.Windows.Forms.HelpProvider RoboHelp;
        private System.Windows.Forms.ImageList imageListMainForm;
    }
}
