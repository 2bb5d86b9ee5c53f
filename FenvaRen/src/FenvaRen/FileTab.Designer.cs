namespace FenvaRen
{
    partial class FileTab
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileTab));
            this.FTPClientView_button = new System.Windows.Forms.Button();
            this.FTPClientView_textBox = new System.Windows.Forms.TextBox();
            this.ScriptEditor_button = new System.Windows.Forms.Button();
            this.ScriptEditor_textBox = new System.Windows.Forms.TextBox();
            this.WorkingDir_button = new System.Windows.Forms.Button();
            this.WorkingDir_textBox = new System.Windows.Forms.TextBox();
            this.RunOnStart_checkBox = new System.Windows.Forms.CheckBox();
            this.RunMinimized_checkBox = new System.Windows.Forms.CheckBox();
            this.SuppressSplash_checkBox = new System.Windows.Forms.CheckBox();
            this.CreateStart_checkBox = new System.Windows.Forms.CheckBox();
            this.CreateDesktop_checkBox = new System.Windows.Forms.CheckBox();
            this.ScriptFile_button = new System.Windows.Forms.Button();
            this.ScriptFile_textBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.RoboHelp = new System.Windows.Forms.HelpProvider();
            this.checkBoxUseLMForCU = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonImport = new System.Windows.Forms.Button();
            this.buttonExport = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // FTPClientView_button
            // 
            this.FTPClientView_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.RoboHelp.SetHelpKeyword(this.FTPClientView_button, "Cfg_Servers_File_Viewer.htm");
            this.RoboHelp.SetHelpNavigator(this.FTPClientView_button, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.FTPClientView_button, resources.GetString("FTPClientView_button.HelpString"));
            this.FTPClientView_button.Image = ((System.Drawing.Image)(resources.GetObject("FTPClientView_button.Image")));
            this.FTPClientView_button.Location = new System.Drawing.Point(335, 177);
            this.FTPClientView_button.Name = "FTPClientView_button";
            this.RoboHelp.SetShowHelp(this.FTPClientView_button, true);
            this.FTPClientView_button.Size = new System.Drawing.Size(24, 23);
            this.FTPClientView_button.TabIndex = 54;
            this.FTPClientView_button.Click += new System.EventHandler(this.FTPClientViewBrowse_Click);
            // 
            // FTPClientView_textBox
            // 
            this.FTPClientView_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.RoboHelp.SetHelpKeyword(this.FTPClientView_textBox, "Cfg_Servers_File_Viewer.htm");
            this.RoboHelp.SetHelpNavigator(this.FTPClientView_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.FTPClientView_textBox, resources.GetString("FTPClientView_textBox.HelpString"));
            this.FTPClientView_textBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.FTPClientView_textBox.Location = new System.Drawing.Point(17, 180);
            this.FTPClientView_textBox.Name = "FTPClientView_textBox";
            this.RoboHelp.SetShowHelp(this.FTPClientView_textBox, true);
            this.FTPClientView_textBox.Size = new System.Drawing.Size(310, 20);
            this.FTPClientView_textBox.TabIndex = 53;
            // 
            // ScriptEditor_button
            // 
            this.ScriptEditor_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.RoboHelp.SetHelpKeyword(this.ScriptEditor_button, "Cfg_File_Editor.htm");
            this.RoboHelp.SetHelpNavigator(this.ScriptEditor_button, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.ScriptEditor_button, resources.GetString("ScriptEditor_button.HelpString"));
            this.ScriptEditor_button.Image = ((System.Drawing.Image)(resources.GetObject("ScriptEditor_button.Image")));
            this.ScriptEditor_button.Location = new System.Drawing.Point(335, 139);
            this.ScriptEditor_button.Name = "ScriptEditor_button";
            this.RoboHelp.SetShowHelp(this.ScriptEditor_button, true);
            this.ScriptEditor_button.Size = new System.Drawing.Size(24, 23);
            this.ScriptEditor_button.TabIndex = 51;
            this.ScriptEditor_button.Click += new System.EventHandler(this.ScriptFileEditorBrowse_Click);
            // 
            // ScriptEditor_textBox
            // 
            this.ScriptEditor_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.RoboHelp.SetHelpKeyword(this.ScriptEditor_textBox, "Cfg_File_Editor.htm");
            this.RoboHelp.SetHelpNavigator(this.ScriptEditor_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.ScriptEditor_textBox, resources.GetString("ScriptEditor_textBox.HelpString"));
            this.ScriptEditor_textBox.Location = new System.Drawing.Point(17, 142);
            this.ScriptEditor_textBox.Name = "ScriptEditor_textBox";
            this.RoboHelp.SetShowHelp(this.ScriptEditor_textBox, true);
            this.ScriptEditor_textBox.Size = new System.Drawing.Size(310, 20);
            this.ScriptEditor_textBox.TabIndex = 50;
            // 
            // WorkingDir_button
            // 
            this.WorkingDir_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.RoboHelp.SetHelpKeyword(this.WorkingDir_button, "Cfg_File_Working_Dir.htm");
            this.RoboHelp.SetHelpNavigator(this.WorkingDir_button, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.WorkingDir_button, resources.GetString("WorkingDir_button.HelpString"));
            this.WorkingDir_button.Image = ((System.Drawing.Image)(resources.GetObject("WorkingDir_button.Image")));
            this.WorkingDir_button.Location = new System.Drawing.Point(335, 101);
            this.WorkingDir_button.Name = "WorkingDir_button";
            this.RoboHelp.SetShowHelp(this.WorkingDir_button, true);
            this.WorkingDir_button.Size = new System.Drawing.Size(24, 23);
            this.WorkingDir_button.TabIndex = 48;
            this.WorkingDir_button.Click += new System.EventHandler(this.WorkingDirBrowse_Click);
            // 
            // WorkingDir_textBox
            // 
            this.WorkingDir_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.RoboHelp.SetHelpKeyword(this.WorkingDir_textBox, "Cfg_File_Working_Dir.htm");
            this.RoboHelp.SetHelpNavigator(this.WorkingDir_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.WorkingDir_textBox, resources.GetString("WorkingDir_textBox.HelpString"));
            this.WorkingDir_textBox.Location = new System.Drawing.Point(17, 105);
            this.WorkingDir_textBox.Name = "WorkingDir_textBox";
            this.RoboHelp.SetShowHelp(this.WorkingDir_textBox, true);
            this.WorkingDir_textBox.Size = new System.Drawing.Size(310, 20);
            this.WorkingDir_textBox.TabIndex = 47;
            // 
            // RunOnStart_checkBox
            // 
            this.RunOnStart_checkBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.RoboHelp.SetHelpKeyword(this.RunOnStart_checkBox, "Cfg_File_Launch_RoboFTP.htm");
            this.RoboHelp.SetHelpNavigator(this.RunOnStart_checkBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.RunOnStart_checkBox, "File: Launch Robo-FTP  - Check this box if you'd like to launch Robo-FTP to run the previously selected script file when the configurator exits.");
            this.RunOnStart_checkBox.Location = new System.Drawing.Point(25, 338);
            this.RunOnStart_checkBox.Name = "RunOnStart_checkBox";
            this.RoboHelp.SetShowHelp(this.RunOnStart_checkBox, true);
            this.RunOnStart_checkBox.Size = new System.Drawing.Size(288, 23);
            this.RunOnStart_checkBox.TabIndex = 45;
            this.RunOnStart_checkBox.Text = "Run this script file on start";
            // 
            // RunMinimized_checkBox
            // 
            this.RunMinimized_checkBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.RunMinimized_checkBox.Enabled = false;
            this.RoboHelp.SetHelpKeyword(this.RunMinimized_checkBox, "Cfg_File_Run_Minimized.htm");
            this.RoboHelp.SetHelpNavigator(this.RunMinimized_checkBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.RunMinimized_checkBox, "File: Run Minimized - Check this box if you’d like Robo-FTP to run minimized (or as an icon) when launched from either or both of the shortcuts the configurator creates.");
            this.RunMinimized_checkBox.Location = new System.Drawing.Point(49, 315);
            this.RunMinimized_checkBox.Name = "RunMinimized_checkBox";
            this.RoboHelp.SetShowHelp(this.RunMinimized_checkBox, true);
            this.RunMinimized_checkBox.Size = new System.Drawing.Size(264, 23);
            this.RunMinimized_checkBox.TabIndex = 44;
            this.RunMinimized_checkBox.Text = "Run minimized from shortcut(s)";
            // 
            // SuppressSplash_checkBox
            // 
            this.SuppressSplash_checkBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.SuppressSplash_checkBox.Enabled = false;
            this.RoboHelp.SetHelpKeyword(this.SuppressSplash_checkBox, "Cfg_File_Suppress_Splash_Screen_.htm");
            this.RoboHelp.SetHelpNavigator(this.SuppressSplash_checkBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.SuppressSplash_checkBox, "File: Suppress Splash Screen - Check this box if you’d like to suppress the display of the Robo-FTP splash screen in either or both of the shortcuts the configurator creates.");
            this.SuppressSplash_checkBox.Location = new System.Drawing.Point(49, 291);
            this.SuppressSplash_checkBox.Name = "SuppressSplash_checkBox";
            this.RoboHelp.SetShowHelp(this.SuppressSplash_checkBox, true);
            this.SuppressSplash_checkBox.Size = new System.Drawing.Size(264, 23);
            this.SuppressSplash_checkBox.TabIndex = 43;
            this.SuppressSplash_checkBox.Text = "Suppress splash screen from shortcut(s)";
            // 
            // CreateStart_checkBox
            // 
            this.CreateStart_checkBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.RoboHelp.SetHelpKeyword(this.CreateStart_checkBox, "Cfg_File_Create_Start_Menu_Shortcut.htm");
            this.RoboHelp.SetHelpNavigator(this.CreateStart_checkBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.CreateStart_checkBox, "File: Create Start Menu Shortcut - Check this box if you’d like the configurator to create a Start menu shortcut that launches Robo-FTP to run the script file previously selected.");
            this.CreateStart_checkBox.Location = new System.Drawing.Point(25, 268);
            this.CreateStart_checkBox.Name = "CreateStart_checkBox";
            this.RoboHelp.SetShowHelp(this.CreateStart_checkBox, true);
            this.CreateStart_checkBox.Size = new System.Drawing.Size(288, 23);
            this.CreateStart_checkBox.TabIndex = 42;
            this.CreateStart_checkBox.Text = "Create Start menu shortcut to run this script";
            this.CreateStart_checkBox.CheckedChanged += new System.EventHandler(this.Create_checkBox_CheckedChanged);
            // 
            // CreateDesktop_checkBox
            // 
            this.CreateDesktop_checkBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.RoboHelp.SetHelpKeyword(this.CreateDesktop_checkBox, "Cfg_File_Create_Desktop_Shortcut.htm");
            this.RoboHelp.SetHelpNavigator(this.CreateDesktop_checkBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.CreateDesktop_checkBox, "File: Create Desktop Shortcut – Check this box if you’d like the configurator to create a desktop shortcut icon that launches Robo-FTP to run the script file previously selected. ");
            this.CreateDesktop_checkBox.Location = new System.Drawing.Point(25, 244);
            this.CreateDesktop_checkBox.Name = "CreateDesktop_checkBox";
            this.RoboHelp.SetShowHelp(this.CreateDesktop_checkBox, true);
            this.CreateDesktop_checkBox.Size = new System.Drawing.Size(288, 23);
            this.CreateDesktop_checkBox.TabIndex = 41;
            this.CreateDesktop_checkBox.Text = "Create desktop shortcut to run this script";
            this.CreateDesktop_checkBox.CheckedChanged += new System.EventHandler(this.Create_checkBox_CheckedChanged);
            // 
            // ScriptFile_button
            // 
            this.ScriptFile_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.RoboHelp.SetHelpKeyword(this.ScriptFile_button, "Cfg_File_Default_Script_File.htm");
            this.RoboHelp.SetHelpNavigator(this.ScriptFile_button, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.ScriptFile_button, resources.GetString("ScriptFile_button.HelpString"));
            this.ScriptFile_button.Image = ((System.Drawing.Image)(resources.GetObject("ScriptFile_button.Image")));
            this.ScriptFile_button.Location = new System.Drawing.Point(335, 211);
            this.ScriptFile_button.Name = "ScriptFile_button";
            this.RoboHelp.SetShowHelp(this.ScriptFile_button, true);
            this.ScriptFile_button.Size = new System.Drawing.Size(24, 23);
            this.ScriptFile_button.TabIndex = 40;
            this.ScriptFile_button.Click += new System.EventHandler(this.ScriptFileBrowse_Click);
            // 
            // ScriptFile_textBox
            // 
            this.ScriptFile_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.RoboHelp.SetHelpKeyword(this.ScriptFile_textBox, "Cfg_File_Default_Script_File.htm");
            this.RoboHelp.SetHelpNavigator(this.ScriptFile_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.ScriptFile_textBox, resources.GetString("ScriptFile_textBox.HelpString"));
            this.ScriptFile_textBox.Location = new System.Drawing.Point(17, 214);
            this.ScriptFile_textBox.Name = "ScriptFile_textBox";
            this.RoboHelp.SetShowHelp(this.ScriptFile_textBox, true);
            this.ScriptFile_textBox.Size = new System.Drawing.Size(310, 20);
            this.ScriptFile_textBox.TabIndex = 39;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 198);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 13);
            this.label1.TabIndex = 55;
            this.label1.Text = "Script File:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 89);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(95, 13);
            this.label2.TabIndex = 56;
            this.label2.Text = "Working Directory:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 127);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(86, 13);
            this.label3.TabIndex = 57;
            this.label3.Text = "Script File Editor:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 164);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(113, 13);
            this.label4.TabIndex = 58;
            this.label4.Text = "FTP Client File Viewer:";
            // 
            // RoboHelp
            // 
            this.RoboHelp.HelpNamespace = "";
            // 
            // checkBoxUseLMForCU
            // 
            this.checkBoxUseLMForCU.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxUseLMForCU.Enabled = false;
            this.RoboHelp.SetHelpKeyword(this.checkBoxUseLMForCU, "Cfg_File_Create_Desktop_Shortcut.htm");
            this.RoboHelp.SetHelpNavigator(this.checkBoxUseLMForCU, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.checkBoxUseLMForCU, "Allows administrators to export password settings for user accounts");
            this.checkBoxUseLMForCU.Location = new System.Drawing.Point(18, 45);
            this.checkBoxUseLMForCU.Name = "checkBoxUseLMForCU";
            this.RoboHelp.SetShowHelp(this.checkBoxUseLMForCU, true);
            this.checkBoxUseLMForCU.Size = new System.Drawing.Size(311, 23);
            this.checkBoxUseLMForCU.TabIndex = 59;
            this.checkBoxUseLMForCU.Text = "Use Administrator decryptable password storage for users";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.buttonImport);
            this.groupBox1.Controls.Add(this.buttonExport);
            this.groupBox1.Controls.Add(this.checkBoxUseLMForCU);
            this.groupBox1.Location = new System.Drawing.Point(17, 14);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBox1.Size = new System.Drawing.Size(339, 73);
            this.groupBox1.TabIndex = 60;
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
            this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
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
            // FileTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.FTPClientView_button);
            this.Controls.Add(this.FTPClientView_textBox);
            this.Controls.Add(this.ScriptEditor_button);
            this.Controls.Add(this.ScriptEditor_textBox);
            this.Controls.Add(this.WorkingDir_button);
            this.Controls.Add(this.WorkingDir_textBox);
            this.Controls.Add(this.RunOnStart_checkBox);
            this.Controls.Add(this.RunMinimized_checkBox);
            this.Controls.Add(this.SuppressSplash_checkBox);
            this.Controls.Add(this.CreateStart_checkBox);
            this.Controls.Add(this.CreateDesktop_checkBox);
            this.Controls.Add(this.ScriptFile_button);
            this.Controls.Add(this.ScriptFile_textBox);
            this.Name = "FileTab";
            this.Size = new System.Drawing.Size(375, 364);
            this.Validating += new System.ComponentModel.CancelEventHandler(this.FileTab_Validating);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button FTPClientView_button;
        private System.Windows.Forms.Button ScriptEditor_button;
        private System.Windows.Forms.Button WorkingDir_button;
        private System.Windows.Forms.Button ScriptFile_button;
        private System.Windows.Forms.TextBox ScriptFile_textBox;
        private System.Windows.Forms.TextBox WorkingDir_textBox;
        private System.Windows.Forms.TextBox ScriptEditor_textBox;
        private System.Windows.Forms.TextBox FTPClientView_textBox;
        private System.Windows.Forms.CheckBox CreateDesktop_checkBox;
        private System.Windows.Forms.CheckBox CreateStart_checkBox;
        private System.Windows.Forms.CheckBox RunMinimized_checkBox;
        private System.Windows.Forms.CheckBox SuppressSplash_checkBox;
        private System.Windows.Forms.CheckBox RunOnStart_checkBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        public System.Windows.Forms.HelpProvider RoboHelp;
        private System.Windows.Forms.CheckBox checkBoxUseLMForCU;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonImport;
        private System.Windows.Forms.Button buttonExport;
    }
}
