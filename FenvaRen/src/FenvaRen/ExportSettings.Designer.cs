namespace FenvaRen
{
    partial class ExportSettings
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
            this.labelFileName = new System.Windows.Forms.Label();
            this.textBoxFileName = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.groupBoxSource = new System.Windows.Forms.GroupBox();
            this.radioButtonSourceLM = new System.Windows.Forms.RadioButton();
            this.radioButtonSourceCU = new System.Windows.Forms.RadioButton();
            this.groupBoxContent = new System.Windows.Forms.GroupBox();
            this.checkBoxSettings = new System.Windows.Forms.CheckBox();
            this.checkBoxPGPKeys = new System.Windows.Forms.CheckBox();
            this.checkBoxScheduler = new System.Windows.Forms.CheckBox();
            this.checkBoxFiles = new System.Windows.Forms.CheckBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.buttonExport = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.groupBoxSource.SuspendLayout();
            this.groupBoxContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelFileName
            // 
            this.labelFileName.AutoSize = true;
            this.labelFileName.Location = new System.Drawing.Point(12, 15);
            this.labelFileName.Name = "labelFileName";
            this.labelFileName.Size = new System.Drawing.Size(55, 13);
            this.labelFileName.TabIndex = 0;
            this.labelFileName.Text = "Export to:";
            // 
            // textBoxFileName
            // 
            this.textBoxFileName.Location = new System.Drawing.Point(73, 12);
            this.textBoxFileName.Name = "textBoxFileName";
            this.textBoxFileName.Size = new System.Drawing.Size(272, 20);
            this.textBoxFileName.TabIndex = 1;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(351, 10);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "Browse...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // groupBoxSource
            // 
            this.groupBoxSource.Controls.Add(this.radioButtonSourceLM);
            this.groupBoxSource.Controls.Add(this.radioButtonSourceCU);
            this.groupBoxSource.Location = new System.Drawing.Point(12, 42);
            this.groupBoxSource.Name = "groupBoxSource";
            this.groupBoxSource.Size = new System.Drawing.Size(200, 70);
            this.groupBoxSource.TabIndex = 3;
            this.groupBoxSource.TabStop = false;
            this.groupBoxSource.Text = "Export Settings Of";
            // 
            // radioButtonSourceLM
            // 
            this.radioButtonSourceLM.AutoSize = true;
            this.radioButtonSourceLM.Location = new System.Drawing.Point(7, 20);
            this.radioButtonSourceLM.Name = "radioButtonSourceLM";
            this.radioButtonSourceLM.Size = new System.Drawing.Size(66, 17);
            this.radioButtonSourceLM.TabIndex = 0;
            this.radioButtonSourceLM.Text = "All Users";
            this.radioButtonSourceLM.UseVisualStyleBackColor = true;
            // 
            // radioButtonSourceCU
            // 
            this.radioButtonSourceCU.AutoSize = true;
            this.radioButtonSourceCU.Location = new System.Drawing.Point(7, 43);
            this.radioButtonSourceCU.Name = "radioButtonSourceCU";
            this.radioButtonSourceCU.Size = new System.Drawing.Size(84, 17);
            this.radioButtonSourceCU.TabIndex = 1;
            this.radioButtonSourceCU.Text = "Current User";
            this.radioButtonSourceCU.UseVisualStyleBackColor = true;
            // 
            // groupBoxContent
            // 
            this.groupBoxContent.Controls.Add(this.checkBoxSettings);
            this.groupBoxContent.Controls.Add(this.checkBoxPGPKeys);
            this.groupBoxContent.Controls.Add(this.checkBoxScheduler);
            this.groupBoxContent.Controls.Add(this.checkBoxFiles);
            this.groupBoxContent.Location = new System.Drawing.Point(226, 42);
            this.groupBoxContent.Name = "groupBoxContent";
            this.groupBoxContent.Size = new System.Drawing.Size(200, 116);
            this.groupBoxContent.TabIndex = 4;
            this.groupBoxContent.TabStop = false;
            this.groupBoxContent.Text = "Include";
            // 
            // checkBoxSettings
            // 
            this.checkBoxSettings.AutoSize = true;
            this.checkBoxSettings.Checked = true;
            this.checkBoxSettings.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSettings.Location = new System.Drawing.Point(7, 20);
            this.checkBoxSettings.Name = "checkBoxSettings";
            this.checkBoxSettings.Size = new System.Drawing.Size(64, 17);
            this.checkBoxSettings.TabIndex = 0;
            this.checkBoxSettings.Text = "Settings";
            this.checkBoxSettings.UseVisualStyleBackColor = true;
            // 
            // checkBoxPGPKeys
            // 
            this.checkBoxPGPKeys.AutoSize = true;
            this.checkBoxPGPKeys.Checked = true;
            this.checkBoxPGPKeys.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxPGPKeys.Location = new System.Drawing.Point(7, 43);
            this.checkBoxPGPKeys.Name = "checkBoxPGPKeys";
            this.checkBoxPGPKeys.Size = new System.Drawing.Size(74, 17);
            this.checkBoxPGPKeys.TabIndex = 1;
            this.checkBoxPGPKeys.Text = "PGP Keys";
            this.checkBoxPGPKeys.UseVisualStyleBackColor = true;
            // 
            // checkBoxScheduler
            // 
            this.checkBoxScheduler.AutoSize = true;
            this.checkBoxScheduler.Checked = true;
            this.checkBoxScheduler.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxScheduler.Location = new System.Drawing.Point(7, 66);
            this.checkBoxScheduler.Name = "checkBoxScheduler";
            this.checkBoxScheduler.Size = new System.Drawing.Size(108, 17);
            this.checkBoxScheduler.TabIndex = 2;
            this.checkBoxScheduler.Text = "Scheduled Jobs";
            this.checkBoxScheduler.UseVisualStyleBackColor = true;
            // 
            // checkBoxFiles
            // 
            this.checkBoxFiles.AutoSize = true;
            this.checkBoxFiles.Checked = true;
            this.checkBoxFiles.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFiles.Location = new System.Drawing.Point(7, 89);
            this.checkBoxFiles.Name = "checkBoxFiles";
            this.checkBoxFiles.Size = new System.Drawing.Size(76, 17);
            this.checkBoxFiles.TabIndex = 3;
            this.checkBoxFiles.Text = "Other Files";
            this.checkBoxFiles.UseVisualStyleBackColor = true;
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new System.Drawing.Point(12, 122);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(136, 13);
            this.labelPassword.TabIndex = 5;
            this.labelPassword.Text = "Password to Encrypt Settings";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(12, 138);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(200, 20);
            this.textBoxPassword.TabIndex = 6;
            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // buttonExport
            // 
            this.buttonExport.Location = new System.Drawing.Point(270, 170);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(75, 23);
            this.buttonExport.TabIndex = 7;
            this.buttonExport.Text = "Export";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(351, 170);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "rsz";
            this.saveFileDialog.Filter = "Robo Settings Archive(*.rsz)|*.rsz|Zip File(*.zip)|*.zip|All Files(*.*)|*.*";
            this.saveFileDialog.Title = "Export Settings";
            // 
            // ExportSettings
            // 
            this.AcceptButton = this.buttonExport;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(438, 205);
            this.Controls.Add(this.labelFileName);
            this.Controls.Add(this.textBoxFileName);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.groupBoxSource);
            this.Controls.Add(this.groupBoxContent);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.buttonExport);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export Settings";
            this.groupBoxSource.ResumeLayout(false);
            this.groupBoxSource.PerformLayout();
            this.groupBoxContent.ResumeLayout(false);
            this.groupBoxContent.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelFileName;
        private System.Windows.Forms.TextBox textBoxFileName;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.GroupBox groupBoxSource;
        private System.Windows.Forms.RadioButton radioButtonSourceLM;
        private System.Windows.Forms.RadioButton radioButtonSourceCU;
        private System.Windows.Forms.GroupBox groupBoxContent;
        private System.Windows.Forms.CheckBox checkBoxSettings;
        private System.Windows.Forms.CheckBox checkBoxPGPKeys;
        private System.Windows.Forms.CheckBox checkBoxScheduler;
        private System.Windows.Forms.CheckBox checkBoxFiles;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Button buttonExport;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
    }
}
