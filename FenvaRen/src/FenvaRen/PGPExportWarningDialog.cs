/*
 * Shows the stored passphrase of a PGP key in a read-only, masked box, with a checkbox that
 * unmasks it. The constructor reads the passphrase from the config manager under the key's
 * converted ID, together with a flag saying whether it may be shown. When no passphrase is stored,
 * showing is allowed, since there is nothing to reveal.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace FenvaRen
{
    public class PGPExportWarningDialog : Form
    {
        string DecryptedPassword;
        /// <summary>
        /// Set by ReadPassword, and forced to true when the passphrase is empty; checked before
        /// unmasking.
        /// </summary>
        bool bAllowShowPassword;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox ShowTyping_checkBox;
        private System.Windows.Forms.TextBox Passphrase_textBox;
        private System.Windows.Forms.Label label3;

        public PGPExportWarningDialog(IConfigManager registry, SBPGPKeys.TElPGPPublicKey publicKey)
        {
            SBCryptoProvBuiltInEx.TElBuiltInExtendedCryptoProvider.SetAsDefault();
            InitializeComponent();

            string publicKeyID = PGPKeyManagement.ConvertKeyID(publicKey.KeyID());
            var privateKey = publicKey.SecretKey;

            // The empty first argument and the key ID together select the stored entry; the out
            // flag decides whether Show Passphrase may unmask it.
            DecryptedPassword = registry.ReadPassword("", publicKeyID, out bAllowShowPassword);
            if (DecryptedPassword.Length > 0)
            {
                Passphrase_textBox.Text = DecryptedPassword;
            }
            else
            {
                bAllowShowPassword = true;
            }
            // The checkbox starts disabled in the designer and is enabled only once the passphrase
            // lookup has finished.
            ShowTyping_checkBox.Enabled = true;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ShowTyping_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (ShowTyping_checkBox.Checked)
            {
                // When showing is not allowed, an error is shown and the mask is left in place.
                if (!bAllowShowPassword)
                {
                    MessageBox.Show("You do not have permission to view password", "Permission Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }

                // Clears the undo buffer before the mask is removed; '\0' makes the text box show
                // plain characters.
                Passphrase_textBox.ClearUndo();
                Passphrase_textBox.PasswordChar = '\0';
            }
            else
                Passphrase_textBox.PasswordChar = '*';
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PGPExportWarningDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.OkButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.ShowTyping_checkBox = new System.Windows.Forms.CheckBox();
            this.Passphrase_textBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.MaximumSize = new System.Drawing.Size(360, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(358, 136);
            this.label1.TabIndex = 1;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // OkButton
            // 
            this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.OkButton.Location = new System.Drawing.Point(130, 300);
            this.OkButton.Margin = new System.Windows.Forms.Padding(4);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(133, 33);
            this.OkButton.TabIndex = 2;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 240);
            this.label2.MaximumSize = new System.Drawing.Size(360, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(360, 51);
            this.label2.TabIndex = 3;
            this.label2.Text = "This passphrase can also by accessed by selecting the corresponding private PGP key from the Configurator, clicking \"Edit\", and then \"Show Passphrase\".";
            // 
            // ShowTyping_checkBox
            // 
            this.ShowTyping_checkBox.AutoSize = true;
            this.ShowTyping_checkBox.Enabled = false;
            this.ShowTyping_checkBox.Location = new System.Drawing.Point(236, 170);
            this.ShowTyping_checkBox.Margin = new System.Windows.Forms.Padding(4);
            this.ShowTyping_checkBox.Name = "ShowTyping_checkBox";
            this.ShowTyping_checkBox.Size = new System.Drawing.Size(143, 21);
            this.ShowTyping_checkBox.TabIndex = 9;
            this.ShowTyping_checkBox.Text = "Show Passphrase";
            this.ShowTyping_checkBox.UseVisualStyleBackColor = true;
            this.ShowTyping_checkBox.CheckedChanged += new System.EventHandler(this.ShowTyping_checkBox_CheckedChanged);
            // 
            // Passphrase_textBox
            // 
            this.Passphrase_textBox.BackColor = System.Drawing.SystemColors.Window;
            this.Passphrase_textBox.Location = new System.Drawing.Point(16, 195);
            this.Passphrase_textBox.Margin = new System.Windows.Forms.Padding(4);
            this.Passphrase_textBox.Name = "Passphrase_textBox";
            this.Passphrase_textBox.PasswordChar = '*';
            this.Passphrase_textBox.ReadOnly = true;
            this.Passphrase_textBox.Size = new System.Drawing.Size(364, 22);
            this.Passphrase_textBox.TabIndex = 10;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 175);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(115, 17);
            this.label3.TabIndex = 7;
            this.label3.Text = "Key Passphrase:";
            // 
            // PGPExportWarningDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(393, 346);
            this.Controls.Add(this.ShowTyping_checkBox);
            this.Controls.Add(this.Passphrase_textBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.label1);
            this.Name = "PGPExportWarningDialog";
            this.Text = "PGP Passphrase";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
