namespace RoboServerConsole {
    partial class SSHPublicKeys {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView listViewSSHPublicKey;
        private System.Windows.Forms.Button buttonImport;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.OpenFileDialog openFileDialogImportSSHPublicKey;
        private System.Windows.Forms.Button buttonPaste;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.RadioButton radioButtonEither;
        private System.Windows.Forms.RadioButton radioButtonBoth;
        private System.Windows.Forms.ColumnHeader columnHeaderKeys;

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.listViewSSHPublicKey = new System.Windows.Forms.ListView();
            this.columnHeaderKeys = new System.Windows.Forms.ColumnHeader();
            this.buttonImport = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.openFileDialogImportSSHPublicKey = new System.Windows.Forms.OpenFileDialog();
            this.buttonPaste = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.radioButtonEither = new System.Windows.Forms.RadioButton();
            this.radioButtonBoth = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // listViewSSHPublicKey
            // 
            this.listViewSSHPublicKey.Alignment = System.Windows.Forms.ListViewAlignment.Left;
            this.listViewSSHPublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewSSHPublicKey.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderKeys});
            this.listViewSSHPublicKey.FullRowSelect = true;
            this.listViewSSHPublicKey.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewSSHPublicKey.Location = new System.Drawing.Point(12, 12);
            this.listViewSSHPublicKey.MultiSelect = false;
            this.listViewSSHPublicKey.Name = "listViewSSHPublicKey";
            this.listViewSSHPublicKey.ShowItemToolTips = true;
            this.listViewSSHPublicKey.Size = new System.Drawing.Size(407, 244);
            this.listViewSSHPublicKey.TabIndex = 0;
            this.listViewSSHPublicKey.UseCompatibleStateImageBehavior = false;
            this.listViewSSHPublicKey.View = System.Windows.Forms.View.Details;
            this.listViewSSHPublicKey.SelectedIndexChanged += new System.EventHandler(this.listViewSSHPublicKey_SelectedIndexChanged);
            this.listViewSSHPublicKey.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewSSHPublicKey_KeyDown);
            // 
            // columnHeaderKeys
            // 
            this.columnHeaderKeys.Text = "SSH Public Keys";
            this.columnHeaderKeys.Width = 300;
            // 
            // buttonImport
            // 
            this.buttonImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonImport.Location = new System.Drawing.Point(12, 281);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new System.Drawing.Size(57, 27);
            this.buttonImport.TabIndex = 1;
            this.buttonImport.Text = "Import";
            this.toolTip1.SetToolTip(this.buttonImport, "Import public SSH key from a file");
            this.buttonImport.UseVisualStyleBackColor = true;
            this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRemove.Location = new System.Drawing.Point(139, 281);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(57, 27);
            this.buttonRemove.TabIndex = 2;
            this.buttonRemove.Text = "Remove";
            this.toolTip1.SetToolTip(this.buttonRemove, "Remove the selected public SSH key from the list");
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(232, 281);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(90, 27);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.toolTip1.SetToolTip(this.buttonOK, "Close this form and save any changes");
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(328, 281);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(90, 27);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.toolTip1.SetToolTip(this.buttonCancel, "Close this form without saving changes");
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // openFileDialogImportSSHPublicKey
            // 
            this.openFileDialogImportSSHPublicKey.Filter = "All files (*.*)|*.*|RSA Key Files (*.rsa)|*.rsa|DSA Key Files (*.dsa)|*.dsa|OpenSSH Key Files (*.openssh)|*.openssh";
            this.openFileDialogImportSSHPublicKey.Title = "Select SSH Public Key File";
            // 
            // buttonPaste
            // 
            this.buttonPaste.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonPaste.Location = new System.Drawing.Point(76, 281);
            this.buttonPaste.Name = "buttonPaste";
            this.buttonPaste.Size = new System.Drawing.Size(57, 27);
            this.buttonPaste.TabIndex = 5;
            this.buttonPaste.Text = "Paste";
            this.toolTip1.SetToolTip(this.buttonPaste, "Paste copied SSH key from the Windows clipboard");
            this.buttonPaste.UseVisualStyleBackColor = true;
            this.buttonPaste.Click += new System.EventHandler(this.buttonPaste_Click);
            // 
            // radioButtonEither
            // 
            this.radioButtonEither.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioButtonEither.AutoSize = true;
            this.radioButtonEither.Checked = true;
            this.radioButtonEither.Enabled = false;
            this.radioButtonEither.Location = new System.Drawing.Point(12, 261);
            this.radioButtonEither.Margin = new System.Windows.Forms.Padding(2);
            this.radioButtonEither.Name = "radioButtonEither";
            this.radioButtonEither.Size = new System.Drawing.Size(194, 17);
            this.radioButtonEither.TabIndex = 6;
            this.radioButtonEither.TabStop = true;
            this.radioButtonEither.Text = "Require either key/cert or password";
            this.radioButtonEither.UseVisualStyleBackColor = true;
            this.radioButtonEither.Visible = false;
            this.radioButtonEither.CheckedChanged += new System.EventHandler(this.radioButtonEither_CheckedChanged);
            // 
            // radioButtonBoth
            // 
            this.radioButtonBoth.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButtonBoth.AutoSize = true;
            this.radioButtonBoth.Enabled = false;
            this.radioButtonBoth.Location = new System.Drawing.Point(220, 261);
            this.radioButtonBoth.Margin = new System.Windows.Forms.Padding(2);
            this.radioButtonBoth.Name = "radioButtonBoth";
            this.radioButtonBoth.Size = new System.Drawing.Size(198, 17);
            this.radioButtonBoth.TabIndex = 7;
            this.radioButtonBoth.Text = "Require both key/cert and password";
            this.radioButtonBoth.UseVisualStyleBackColor = true;
            this.radioButtonBoth.Visible = false;
            this.radioButtonBoth.CheckedChanged += new System.EventHandler(this.radioButtonBoth_CheckedChanged);
            // 
            // SSHPublicKeys
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(432, 327);
            this.Controls.Add(this.radioButtonBoth);
            this.Controls.Add(this.radioButtonEither);
            this.Controls.Add(this.buttonPaste);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonImport);
            this.Controls.Add(this.listViewSSHPublicKey);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SSHPublicKeys";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "SSH Public Keys";
            this.Load += new System.EventHandler(this.SSHPublicKeys_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
