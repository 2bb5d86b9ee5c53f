/*
 * Loads an SSH private key with the passphrase kept by the config manager and shows its algorithm,
 * MD5 fingerprint and size in a modal form whose passphrase box the user can edit. Spawn drives
 * the whole flow. Each time the form closes with OK and a changed passphrase, Spawn reloads the
 * key with the typed text and saves that text through the config manager on success. Otherwise it
 * opens a fresh form carrying an error message. The form's own handlers only track whether the
 * passphrase box was edited and whether typing may be shown unmasked.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace FenvaRen
{
    public class SSHKeysProperties : Form
    {
        /// <summary>
        /// Set by any change to the passphrase box and cleared by Cancel; Spawn reads it after the
        /// dialog closes to decide whether to try a reload.
        /// </summary>
        private bool passwordChanged;
        /// <summary>
        /// Copied from the constructor's permission flag; when false, the show-passphrase box
        /// cannot unmask the text.
        /// </summary>
        private bool bShowPassword;

        /// <summary>
        /// Returns after a successful reload, an OK with no passphrase edit, or a close without OK;
        /// after each failed reload it opens a new form rather than reusing the old one.
        /// </summary>
        public static void Spawn(string filename, IWin32Window owner, Common.Logging.ILog logger, IConfigManager SSHRegistry)
        {
            string[] Algo ={ "RSA", "DSS", "ECDSA" };

            // Only the bare file name, not the full path, is used as the key under which the
            // passphrase is read and written.
            string realFilename = SSHRegistry.GetLoadFilePath("SSH Keys", filename);
            filename = Path.GetFileName(realFilename);

            SBSSHKeyStorage.TElSSHKey sshKey = new SBSSHKeyStorage.TElSSHKey();
            
            string password = "";
            bool bPasswordAccessAllowed = false;            
            
            password = SSHRegistry.ReadPassword("", filename, out bPasswordAccessAllowed);

            int res = sshKey.LoadPrivateKey(realFilename, password);

            if ((res == 0) &&
                SSHKeyManagement.IsSSHKeyValid(sshKey, realFilename, password, SSHRegistry))
            {
                logger.DebugFormat("Successfully loaded key from {0}", realFilename);

                // The 128-bit digest arrives as four 32-bit parts A to D; each becomes 4 bytes in
                // the machine's byte order, placed at offsets 0, 4, 8 and 12.
                byte[] MD5 = new byte[16];
                SBTypes.TMessageDigest128 FP = sshKey.FingerprintMD5;
                Buffer.BlockCopy(BitConverter.GetBytes(FP.A), 0, MD5, 0, 4);
                Buffer.BlockCopy(BitConverter.GetBytes(FP.B), 0, MD5, 4, 4);
                Buffer.BlockCopy(BitConverter.GetBytes(FP.C), 0, MD5, 8, 4);
                Buffer.BlockCopy(BitConverter.GetBytes(FP.D), 0, MD5, 12, 4);
                
                // Sixteen bytes become 16 hex pairs joined by colons, e.g. 0A-1B-... turns into
                // 0A:1B:..., 47 characters in all.
                string FingerPrint = BitConverter.ToString(MD5).Replace("-", ":");
                // Index 0, 1 or 2 maps to RSA, DSS or ECDSA; 3 or more shows Unknown.
                string AlgoString = sshKey.Algorithm < Algo.Length ? Algo[sshKey.Algorithm] : "Unknown";
                string BitString = sshKey.Bits + " bits";

                res = -1;
                SSHKeysProperties sshProp = new SSHKeysProperties(AlgoString, FingerPrint, BitString, password, bPasswordAccessAllowed);

                // ShowDialog returns Cancel when the form is closed without OK, which ends the
                // loop and Spawn.
                while (sshProp.ShowDialog(owner) == DialogResult.OK)
                {
                    // OK without an edit counts as accepting the current passphrase, so nothing is
                    // reloaded or saved.
                    if (!sshProp.PasswordChanged) return;

                    res = sshKey.LoadPrivateKey(realFilename, sshProp.Password);

                    if ((res == 0) &&
                        SSHKeyManagement.IsSSHKeyValid(sshKey, realFilename, sshProp.Password, SSHRegistry))
                    {
                        logger.DebugFormat("Successfully loaded key from {0} with new password", realFilename);
                        // The passphrase is stored only after the key both loads and passes
                        // validation with it.
                        SSHRegistry.WritePassword("", filename, sshProp.Password);
                        return;
                    }
                    else
                    {
                        // The retry form shows the error code in place of the key details and is
                        // pre-filled with the stored passphrase, not the one just typed.
                        sshProp = new SSHKeysProperties("", "Could not load key", "With provided password!(" + res + ")", password, bPasswordAccessAllowed);
                        logger.ErrorFormat("Failed to load key from {0} with new password({1}", realFilename, res);
                    }
                }
            }
            else
            {
                logger.ErrorFormat("Failed to load key from {0}", realFilename, res);
                // Same retry form as after a failed reload; here the loop condition also ends on
                // OK without an edit.
                SSHKeysProperties sshProp = new SSHKeysProperties("", "", "Could not load key!(" + res + ")", password, bPasswordAccessAllowed);                

                while (sshProp.ShowDialog(owner) == DialogResult.OK && sshProp.PasswordChanged)
                {
                    res = sshKey.LoadPrivateKey(realFilename, sshProp.Password);

                    if ((res == 0) &&
                        SSHKeyManagement.IsSSHKeyValid(sshKey, realFilename, sshProp.Password, SSHRegistry))
                    {
                        logger.DebugFormat("Successfully loaded key from {0} with new password", realFilename);
                        SSHRegistry.WritePassword("", filename, sshProp.Password);
                        return;
                    }
                    else
                    {
                        sshProp = new SSHKeysProperties("", "Could not load key", "With provided password!(" + res + ")", password, bPasswordAccessAllowed);                        
                        logger.ErrorFormat("Failed to load key from {0} with new password({1}", realFilename, res);
                    }
                }
            }
        }

        public bool PasswordChanged
        {
            get
            {
                return passwordChanged;
            }
        }

        /// <summary>
        /// Reads the box live, so it returns whatever text the box holds when called, which Spawn
        /// does after the dialog closes.
        /// </summary>
        public string Password
        {
            get
            {
                return password_textbox.Text;
            }
        }

        public SSHKeysProperties(string algo, string fingerprints, string bits, string password, bool bAllowTyping)
        {
            InitializeComponent();
            password_textbox.PasswordChar = '*';
            KeyAlgorithm_Text.Text = "Algorithm: " + algo;
            fingerPrints_text.Text = "FingerPrint: " + fingerprints;
            KeySize_Text.Text = "Bits: " + bits;
            // The TextChanged handler is already wired by InitializeComponent, so a non-empty
            // password here raises it and leaves PasswordChanged true before the user types
            // anything.
            password_textbox.Text = password;
            bShowPassword = bAllowTyping;
        }

        private void SSHKeysProperties_Load(object sender, EventArgs e)
        {

        }

        private void ShowTyping_Checkbox_CheckedChanged(object sender, EventArgs e)
        {
            if (ShowTyping_Checkbox.Checked)
            {
                // On refusal the checkbox stays checked while the text stays masked.
                if (!bShowPassword)
                {
                    MessageBox.Show("You do not have permission to view password", "Permission Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                password_textbox.ClearUndo();
                // A PasswordChar of '\0' turns masking off.
                password_textbox.PasswordChar = '\0';
            }
            else
            {
                password_textbox.PasswordChar = '*';
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form is what makes ShowDialog return this value to
            // Spawn.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Clearing the flag keeps a later read of PasswordChanged from reporting an edit the
            // user discarded.
            passwordChanged = false;
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void password_textbox_TextChanged(object sender, EventArgs e)
        {
            passwordChanged = true;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.fingerPrints_text = new System.Windows.Forms.Label();
            this.KeyAlgorithm_Text = new System.Windows.Forms.Label();
            this.KeySize_Text = new System.Windows.Forms.Label();
            this.password_textbox = new System.Windows.Forms.TextBox();
            this.ShowTyping_Checkbox = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // fingerPrints_text
            // 
            this.fingerPrints_text.AutoSize = true;
            this.fingerPrints_text.Location = new System.Drawing.Point(26, 27);
            this.fingerPrints_text.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.fingerPrints_text.Name = "fingerPrints_text";
            this.fingerPrints_text.Size = new System.Drawing.Size(35, 13);
            this.fingerPrints_text.TabIndex = 0;
            this.fingerPrints_text.Text = "label1";
            // 
            // KeyAlgorithm_Text
            // 
            this.KeyAlgorithm_Text.AutoSize = true;
            this.KeyAlgorithm_Text.Location = new System.Drawing.Point(26, 60);
            this.KeyAlgorithm_Text.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.KeyAlgorithm_Text.Name = "KeyAlgorithm_Text";
            this.KeyAlgorithm_Text.Size = new System.Drawing.Size(35, 13);
            this.KeyAlgorithm_Text.TabIndex = 1;
            this.KeyAlgorithm_Text.Text = "label2";
            // 
            // KeySize_Text
            // 
            this.KeySize_Text.AutoSize = true;
            this.KeySize_Text.Location = new System.Drawing.Point(26, 96);
            this.KeySize_Text.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.KeySize_Text.Name = "KeySize_Text";
            this.KeySize_Text.Size = new System.Drawing.Size(35, 13);
            this.KeySize_Text.TabIndex = 2;
            this.KeySize_Text.Text = "label3";
            // 
            // password_textbox
            // 
            this.password_textbox.Location = new System.Drawing.Point(94, 129);
            this.password_textbox.Margin = new System.Windows.Forms.Padding(2);
            this.password_textbox.Name = "password_textbox";
            this.password_textbox.Size = new System.Drawing.Size(126, 20);
            this.password_textbox.TabIndex = 8;
            this.password_textbox.TextChanged += new System.EventHandler(this.password_textbox_TextChanged);
            // 
            // ShowTyping_Checkbox
            // 
            this.ShowTyping_Checkbox.AutoSize = true;
            this.ShowTyping_Checkbox.Location = new System.Drawing.Point(244, 130);
            this.ShowTyping_Checkbox.Margin = new System.Windows.Forms.Padding(2);
            this.ShowTyping_Checkbox.Name = "ShowTyping_Checkbox";
            this.ShowTyping_Checkbox.Size = new System.Drawing.Size(111, 17);
            this.ShowTyping_Checkbox.TabIndex = 7;
            this.ShowTyping_Checkbox.Text = "Show Passphrase";
            this.ShowTyping_Checkbox.UseVisualStyleBackColor = true;
            this.ShowTyping_Checkbox.CheckedChanged += new System.EventHandler(this.ShowTyping_Checkbox_CheckedChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(25, 130);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Passphrase:";
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(46, 161);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 9;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(244, 161);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 10;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // SSHKeysProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(370, 196);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.password_textbox);
            this.Controls.Add(this.ShowTyping_Checkbox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.KeySize_Text);
            this.Controls.Add(this.KeyAlgorithm_Text);
            this.Controls.Add(this.fingerPrints_text);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "SSHKeysProperties";
            this.Text = "SSH Keys Properties";
            this.Load += new System.EventHandler(this.SSHKeysProperties_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label fingerPrints_text;
        private System.Windows.Forms.Label KeyAlgorithm_Text;
        private System.Windows.Forms.Label KeySize_Text;
        private System.Windows.Forms.TextBox password_textbox;
        private System.Windows.Forms.CheckBox ShowTyping_Checkbox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        #endregion
    }
}
