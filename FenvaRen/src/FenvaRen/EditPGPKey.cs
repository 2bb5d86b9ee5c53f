/*
 * Lets the user edit the stored settings of one PGP secret key: whether it is the default key and
 * whether its passphrase is kept. The constructor reads the default key ID and any saved
 * passphrase from the IConfigManager and fills the controls from them. The OK handler checks that
 * the two entries match and then writes or clears the default-key ID. It then either tests the
 * passphrase against the secret key and stores it under the key ID and every subkey ID, or clears
 * the stored settings through ManagePGPKeys.ClearSecretKeySettings. The checkbox and text handlers
 * toggle which controls are enabled and masked, and bAllowShowPassword decides whether unmasking
 * is allowed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Resources;

using SBUtils;
using SBPGPKeys;
using SBCustomCertStorage;
using SBConstants;
using SBCryptoProv;
using SBStrUtils;
using FenvaRen;

namespace FenvaRen
{
    public class EditPGPKey : System.Windows.Forms.Form
    {
        /// <summary>
        /// Secret key taken from the public key given to the constructor; OK uses it to test the
        /// passphrase and to list the subkeys whose IDs also receive the passphrase.
        /// </summary>
        private SBPGPKeys.TElPGPSecretKey SecKey;

        private IConfigManager m_Registry;
        private String strProgramTitle;
        /// <summary>
        /// Text form of the key ID from PGPKeyManagement.ConvertKeyID; it is compared with the
        /// stored default-key value and names the password entry.
        /// </summary>
        private String strSelectedKeyID;

        /// <summary>
        /// Gates the Show Passphrase checkbox. ReadPassword sets it when a passphrase is stored,
        /// and the constructor forces it true when none is.
        /// </summary>
        private Boolean bAllowShowPassword;
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.HelpProvider RoboHelp;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox SavePassphrase_checkBox;
        private System.Windows.Forms.CheckBox ShowTyping_checkBox;
        private System.Windows.Forms.TextBox Verification_textBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox Passphrase_textBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button Cancel_button;
        private System.Windows.Forms.Button OK_button;
        private System.Windows.Forms.CheckBox DefaultKey_checkBox;
        private System.Windows.Forms.GroupBox groupBox2;

        public EditPGPKey(IConfigManager registry
                            , String ProgramTitle
                            , SBPGPKeys.TElPGPPublicKey publicKey)
        {
            // Ensure Hash support is added
            SBCryptoProvBuiltInEx.TElBuiltInExtendedCryptoProvider.SetAsDefault();

            InitializeComponent();

            m_Registry = registry;
            strProgramTitle = ProgramTitle;
            // The file name is appended without a separator, so InstallDir must already end with
            // one for the help path to resolve.
            RoboHelp.HelpNamespace = m_Registry.InstallDir + @"Robo-FTP.chm";

            strSelectedKeyID = PGPKeyManagement.ConvertKeyID(publicKey.KeyID());
    
            SecKey = publicKey.SecretKey;

            // The box is checked only when the stored default ID equals this key's ID; an unset
            // value leaves it unchecked.
            if (m_Registry.Read<String>("",ConfigKeyNames.KEY_DEFAULT_GPG_KEYRING_ID) == strSelectedKeyID)
            {
                DefaultKey_checkBox.Checked = true;
            }

            bAllowShowPassword = false;

            // An empty result means no passphrase is stored for this key ID.
            String strPassPhrase = registry.ReadPassword("", strSelectedKeyID, out bAllowShowPassword);
            // Both boxes get the stored text so the match check in OK passes unchanged. Setting
            // Checked fires SavePassphrase_checkBox_CheckedChanged, which enables the boxes.
            if (strPassPhrase.Length > 0)
            {
                Passphrase_textBox.Text = strPassPhrase;
                Verification_textBox.Text = strPassPhrase;
                SavePassphrase_checkBox.Checked = true;
            }
            else
            {
                bAllowShowPassword = true;
            }

            // Enabled whatever the stored state is, because the designer starts it disabled and
            // the Save handler does not re-enable it once the boxes hold text.
            this.ShowTyping_checkBox.Enabled = true;
        }

        private void Cancel_button_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void OK_button_Click(object sender, System.EventArgs e)
        {
            // A mismatch returns before any setting is written and leaves the dialog open.
            if (Passphrase_textBox.Text != Verification_textBox.Text)
            {
                MessageBoxEx.Show(this, "Key passphrase and verification don't match. ",
                                                    strProgramTitle,
                                                    MessageBoxButtons.OK, 
                                                    MessageBoxIcon.Error );
                return;
            }

            // Deal with removing/adding the default key flag here:
            if (DefaultKey_checkBox.Checked == true)
            {
                // Writing this ID replaces whichever key was the default before.
                m_Registry.Write<String>("", ConfigKeyNames.KEY_DEFAULT_GPG_KEYRING_ID, strSelectedKeyID);
            }
            else
            {
                // Clears the setting only if this key was the default, so another key's default
                // survives unchecking here.
                if (strSelectedKeyID == (String)m_Registry.Read<String>("", ConfigKeyNames.KEY_DEFAULT_GPG_KEYRING_ID))
                {
                    m_Registry.Write<String>("", ConfigKeyNames.KEY_DEFAULT_GPG_KEYRING_ID, "");
                }
            }

            // Deal with the passphrase here:
            if (SavePassphrase_checkBox.Checked == true)
            {
                try
                {
                    // An invalid passphrase returns with the dialog open, but the default-key
                    // change above has already been written.
                    SecKey.Passphrase = Passphrase_textBox.Text.ToString();
                    if (SecKey.PassphraseValid() == false)
                    {
                        MessageBox.Show(this, "Invalid passphrase specified.",
                                                strProgramTitle,
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Error);
                        return;
                    }
                }
                catch (SBCryptoProv.EElCryptoProviderManagerError ex)
                {
                    // After either catch, execution falls through and the passphrase is still
                    // stored under the key and subkey IDs.
                    string Message = String.Format("Cannot check passphrase validty\r\n{0}\r\nIDEA Enabled: {1}",
                                                        ex.Message,
                                                        SBIDEA.__Global.IdeaEnabled);
                    MessageBox.Show(Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ex)
                {
                    string Message = String.Format("Cannot check passphrase validty\r\n{0}",
                                                        ex.Message);
                    MessageBox.Show(Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error );
                }
                
                // Store the passphrase
                m_Registry.WritePassword("", strSelectedKeyID, Passphrase_textBox.Text);

                // The same passphrase is used for all CPK bundles, so write them out as well:
                for (int i = 0; i < SecKey.SubkeyCount; i++)
                {
                    // Retrieve the ID of the specified CPK bundle and store that ID and the passphrase
                    // "associated" with the secret key 
                    String strSubKeyID = PGPKeyManagement.ConvertKeyID(SecKey[i].KeyID());
                    // With SubkeyCount 0 only the primary key's entry is written.
                    m_Registry.WritePassword("", strSubKeyID, Passphrase_textBox.Text);
                }
            }
            else
            {
                // Don't save the passphrase -- remove any previously defined settings.  If there
                // no other user that can make changes to the key, we can assume success.  Therefore,
                // we only need to check if a user other than the current user can make the change.
                if (ManagePGPKeys.ClearSecretKeySettings(m_Registry
                                                           , strProgramTitle
                                                           , SecKey)
                                                            == false)
                {
                    // The warning does not stop the dialog; it still closes below.
                    MessageBox.Show(this,
                    "This key has settings defined at system wide, consider running configurator with the -w option to administer them.",
                    strProgramTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                }
            }

            this.Close();
        }

        /// <summary>
        /// The passphrase controls follow this checkbox. Show Passphrase is re-enabled here only
        /// when both boxes are empty. Unchecking disables the controls but neither clears their
        /// text nor restores masking.
        /// </summary>
        private void SavePassphrase_checkBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if (SavePassphrase_checkBox.Checked == true)
            {
                if (Passphrase_textBox.Text == "" && Verification_textBox.Text == "")
                {
                    this.ShowTyping_checkBox.Enabled = true;
                }
                this.Passphrase_textBox.Enabled = true;
                this.label3.Enabled = true;
                this.Verification_textBox.Enabled = true;
                this.label4.Enabled = true;
            }
            else
            {
                this.ShowTyping_checkBox.Enabled = false;
                this.Passphrase_textBox.Enabled = false;
                this.label3.Enabled = false;
                this.Verification_textBox.Enabled = false;
                this.label4.Enabled = false;
            }
        }

        /// <summary>
        /// With permission denied, the checkbox stays checked while the text stays masked.
        /// Unchecking always restores the '*' mask.
        /// </summary>
        private void ShowTyping_checkBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if (ShowTyping_checkBox.Checked == true)
            {
                if (bAllowShowPassword == false)
                {
                    MessageBox.Show("You do not have permission to view password", 
                                        "Permission Error", 
                                        MessageBoxButtons.OK, 
                                        MessageBoxIcon.Error );
                }
                else
                {
                    this.Passphrase_textBox.ClearUndo();
                    this.Verification_textBox.ClearUndo();
                    // A PasswordChar of zero shows the text in plain form.
                    this.Passphrase_textBox.PasswordChar= (char) 0;
                    this.Verification_textBox.PasswordChar= (char) 0;
                }
            }
            else
            {
                this.Passphrase_textBox.PasswordChar= '*';
                this.Verification_textBox.PasswordChar= '*';
            }
        }

        /// <summary>
        /// Only ever enables Show Passphrase, once both boxes are empty; bAllowShowPassword is
        /// unchanged, so the permission check still applies.
        /// </summary>
        private void Passphrase_textBox_TextChanged(object sender, System.EventArgs e)
        {
            if(this.Passphrase_textBox.Text == "" &&
                this.Verification_textBox.Text == "")
            {
                this.ShowTyping_checkBox.Enabled = true;
            }
        }

        /// <summary>
        /// Same rule as the passphrase box, so clearing the boxes in either order enables Show
        /// Passphrase.
        /// </summary>
        private void Verification_textBox_TextChanged(object sender, System.EventArgs e)
        {
            if(this.Passphrase_textBox.Text == "" &&
                this.Verification_textBox.Text == "")
            {
                this.ShowTyping_checkBox.Enabled = true;
            }
        }

        /// <summary>
        /// Releases the designer container when present, then lets the base form release its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Show Passphrase and both text boxes start disabled. Cancel carries
        /// DialogResult Cancel, while OK has none and closes only through OK_button_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditPGPKey));
            this.RoboHelp = new System.Windows.Forms.HelpProvider();
            this.SavePassphrase_checkBox = new System.Windows.Forms.CheckBox();
            this.ShowTyping_checkBox = new System.Windows.Forms.CheckBox();
            this.Verification_textBox = new System.Windows.Forms.TextBox();
            this.Passphrase_textBox = new System.Windows.Forms.TextBox();
            this.DefaultKey_checkBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.Cancel_button = new System.Windows.Forms.Button();
            this.OK_button = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // RoboHelp
            // 
            this.RoboHelp.HelpNamespace = "";
            // 
            // SavePassphrase_checkBox
            // 
            this.SavePassphrase_checkBox.AutoSize = true;
            this.RoboHelp.SetHelpNavigator(this.SavePassphrase_checkBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.SavePassphrase_checkBox, resources.GetString("SavePassphrase_checkBox.HelpString"));
            this.SavePassphrase_checkBox.Location = new System.Drawing.Point(16, 19);
            this.SavePassphrase_checkBox.Name = "SavePassphrase_checkBox";
            this.RoboHelp.SetShowHelp(this.SavePassphrase_checkBox, true);
            this.SavePassphrase_checkBox.Size = new System.Drawing.Size(109, 17);
            this.SavePassphrase_checkBox.TabIndex = 3;
            this.SavePassphrase_checkBox.Text = "Save Passphrase";
            this.SavePassphrase_checkBox.UseVisualStyleBackColor = true;
            this.SavePassphrase_checkBox.CheckedChanged += new System.EventHandler(this.SavePassphrase_checkBox_CheckedChanged);
            // 
            // ShowTyping_checkBox
            // 
            this.ShowTyping_checkBox.AutoSize = true;
            this.ShowTyping_checkBox.Enabled = false;
            this.RoboHelp.SetHelpKeyword(this.ShowTyping_checkBox, "Cfg_PGP_Select_Key_Show_Typing.htm");
            this.RoboHelp.SetHelpNavigator(this.ShowTyping_checkBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.ShowTyping_checkBox, "Select Keyring: Show Typing - This control permits you to specify if you wish to " +
                    "see the passphrase, and the verification of the passphrase, in clear text as you" +
                    " type them in. ");
            this.ShowTyping_checkBox.Location = new System.Drawing.Point(181, 45);
            this.ShowTyping_checkBox.Name = "ShowTyping_checkBox";
            this.RoboHelp.SetShowHelp(this.ShowTyping_checkBox, true);
            this.ShowTyping_checkBox.Size = new System.Drawing.Size(111, 17);
            this.ShowTyping_checkBox.TabIndex = 4;
            this.ShowTyping_checkBox.Text = "Show Passphrase";
            this.ShowTyping_checkBox.UseVisualStyleBackColor = true;
            this.ShowTyping_checkBox.CheckedChanged += new System.EventHandler(this.ShowTyping_checkBox_CheckedChanged);
            // 
            // Verification_textBox
            // 
            this.Verification_textBox.Enabled = false;
            this.RoboHelp.SetHelpNavigator(this.Verification_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.Verification_textBox, "Select Keyring: Key Passphrase Verification - This control permits you to verify" +
                    " the passphrase just entered in the previous control. They must be typed identi" +
                    "cally.");
            this.Verification_textBox.Location = new System.Drawing.Point(16, 113);
            this.Verification_textBox.Name = "Verification_textBox";
            this.Verification_textBox.PasswordChar = '*';
            this.RoboHelp.SetShowHelp(this.Verification_textBox, true);
            this.Verification_textBox.Size = new System.Drawing.Size(274, 20);
            this.Verification_textBox.TabIndex = 6;
            this.Verification_textBox.TextChanged += new System.EventHandler(this.Verification_textBox_TextChanged);
            // 
            // Passphrase_textBox
            // 
            this.Passphrase_textBox.Enabled = false;
            this.RoboHelp.SetHelpKeyword(this.Passphrase_textBox, "Cfg_PGP_Select_Key_Save_Passphrase.htm");
            this.RoboHelp.SetHelpNavigator(this.Passphrase_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.Passphrase_textBox, resources.GetString("Passphrase_textBox.HelpString"));
            this.Passphrase_textBox.Location = new System.Drawing.Point(16, 65);
            this.Passphrase_textBox.Name = "Passphrase_textBox";
            this.Passphrase_textBox.PasswordChar = '*';
            this.RoboHelp.SetShowHelp(this.Passphrase_textBox, true);
            this.Passphrase_textBox.Size = new System.Drawing.Size(274, 20);
            this.Passphrase_textBox.TabIndex = 5;
            this.Passphrase_textBox.TextChanged += new System.EventHandler(this.Passphrase_textBox_TextChanged);
            // 
            // DefaultKey_checkBox
            // 
            this.DefaultKey_checkBox.AutoSize = true;
            this.RoboHelp.SetHelpString(this.DefaultKey_checkBox, "Used when no key specified in script.");
            this.DefaultKey_checkBox.Location = new System.Drawing.Point(16, 19);
            this.DefaultKey_checkBox.Name = "DefaultKey_checkBox";
            this.RoboHelp.SetShowHelp(this.DefaultKey_checkBox, true);
            this.DefaultKey_checkBox.Size = new System.Drawing.Size(111, 17);
            this.DefaultKey_checkBox.TabIndex = 74;
            this.DefaultKey_checkBox.Text = "Set as default key";
            this.DefaultKey_checkBox.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.SavePassphrase_checkBox);
            this.groupBox1.Controls.Add(this.ShowTyping_checkBox);
            this.groupBox1.Controls.Add(this.Verification_textBox);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.Passphrase_textBox);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(18, 64);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(312, 154);
            this.groupBox1.TabIndex = 73;
            this.groupBox1.TabStop = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 97);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(141, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Key Passphrase Verification:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 49);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(86, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Key Passphrase:";
            // 
            // Cancel_button
            // 
            this.Cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel_button.Location = new System.Drawing.Point(208, 230);
            this.Cancel_button.Name = "Cancel_button";
            this.Cancel_button.Size = new System.Drawing.Size(100, 27);
            this.Cancel_button.TabIndex = 72;
            this.Cancel_button.Text = "Cancel";
            this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
            // 
            // OK_button
            // 
            this.OK_button.Location = new System.Drawing.Point(34, 230);
            this.OK_button.Name = "OK_button";
            this.OK_button.Size = new System.Drawing.Size(100, 27);
            this.OK_button.TabIndex = 71;
            this.OK_button.Text = "OK";
            this.OK_button.Click += new System.EventHandler(this.OK_button_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.DefaultKey_checkBox);
            this.groupBox2.Location = new System.Drawing.Point(18, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(311, 54);
            this.groupBox2.TabIndex = 75;
            this.groupBox2.TabStop = false;
            // 
            // EditPGPKey
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(344, 271);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.Cancel_button);
            this.Controls.Add(this.OK_button);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditPGPKey";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Edit Key";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
