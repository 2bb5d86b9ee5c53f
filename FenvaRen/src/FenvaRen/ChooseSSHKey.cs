/*
 * Dialog for choosing a private SSH key file and its passphrase, importing the key into the "SSH
 * Keys" configuration branch and exposing the resulting key ID. OK runs LoadKey, which checks the
 * inputs, then calls SSHKeyManagement.ImportKey; an empty ID counts as failure. DialogResult
 * starts as Cancel, so only a successful OK reports OK. Copy Public Key runs the same import, then
 * loads the file into the shared key field and puts its key string on the clipboard.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SBSSHKeyStorage;
using SBUtils;
using SBX509;

namespace FenvaRen
{
	public class ChooseSSHKey : Form
	{
		string strProgramTitle;
		/// <summary>
		/// Stays empty until an import succeeds; read KeyID only after the dialog returns OK.
		/// </summary>
		string strKeyID="";
		bool bAllowShowPassword=true;

		/// <summary>
		/// Reused by buttonPublicKey_Click, which reloads it on every click.
		/// </summary>
		TElSSHKey key=new TElSSHKey();
		IConfigManager m_SSHRegistry;

		#region Designer Section

		private System.ComponentModel.IContainer components;
		private Button OK_button;
		private Button Cancel_button;
		private GroupBox groupBox1;
		private Label label1;
		private TextBox SSHKeyFile_textBox;
		private Label label2;
		private Button SSHKeyFile_button;
		private CheckBox ShowTyping_checkBox;
		private TextBox Verification_textBox;
		private Label label4;
		private TextBox Passphrase_textBox;
		private Label label3;
		private OpenFileDialog openFileDialog1;
		public HelpProvider RoboHelp;
        private Button buttonPublicKey;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseSSHKey));
			this.OK_button = new System.Windows.Forms.Button();
			this.Cancel_button = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.buttonPublicKey = new System.Windows.Forms.Button();
			this.ShowTyping_checkBox = new System.Windows.Forms.CheckBox();
			this.Verification_textBox = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.Passphrase_textBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.SSHKeyFile_textBox = new System.Windows.Forms.TextBox();
			this.SSHKeyFile_button = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.RoboHelp = new System.Windows.Forms.HelpProvider();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// OK_button
			// 
			this.OK_button.Location = new System.Drawing.Point(33, 288);
			this.OK_button.Name = "OK_button";
			this.OK_button.Size = new System.Drawing.Size(100, 27);
			this.OK_button.TabIndex = 62;
			this.OK_button.Text = "OK";
			this.OK_button.Click += new System.EventHandler(this.OK_button_Click);
			// 
			// Cancel_button
			// 
			this.Cancel_button.Location = new System.Drawing.Point(207, 288);
			this.Cancel_button.Name = "Cancel_button";
			this.Cancel_button.Size = new System.Drawing.Size(100, 27);
			this.Cancel_button.TabIndex = 63;
			this.Cancel_button.Text = "Close";
			this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.buttonPublicKey);
			this.groupBox1.Controls.Add(this.ShowTyping_checkBox);
			this.groupBox1.Controls.Add(this.Verification_textBox);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.Passphrase_textBox);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Location = new System.Drawing.Point(15, 61);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(312, 217);
			this.groupBox1.TabIndex = 64;
			this.groupBox1.TabStop = false;
			// 
			// buttonPublicKey
			// 
			this.buttonPublicKey.Location = new System.Drawing.Point(179, 183);
			this.buttonPublicKey.Name = "buttonPublicKey";
			this.buttonPublicKey.Size = new System.Drawing.Size(113, 27);
			this.buttonPublicKey.TabIndex = 64;
			this.buttonPublicKey.Text = "Copy Public Key";
			this.buttonPublicKey.Click += new System.EventHandler(this.buttonPublicKey_Click);
			// 
			// ShowTyping_checkBox
			// 
			this.ShowTyping_checkBox.AutoSize = true;
			this.ShowTyping_checkBox.Enabled = false;
			this.RoboHelp.SetHelpKeyword(this.ShowTyping_checkBox, "Cfg_Configure_SSH_Configuration_.htm");
			this.RoboHelp.SetHelpNavigator(this.ShowTyping_checkBox, System.Windows.Forms.HelpNavigator.Topic);
			this.RoboHelp.SetHelpString(this.ShowTyping_checkBox, "Choose Key: Show Typing - This control permits you to specify if you wish to see the passphrase, and the verification of the passphrase, in clear text as you type them in. ");
			this.ShowTyping_checkBox.Location = new System.Drawing.Point(183, 89);
			this.ShowTyping_checkBox.Name = "ShowTyping_checkBox";
			this.RoboHelp.SetShowHelp(this.ShowTyping_checkBox, true);
			this.ShowTyping_checkBox.Size = new System.Drawing.Size(88, 17);
			this.ShowTyping_checkBox.TabIndex = 5;
			this.ShowTyping_checkBox.Text = "Show Typing";
			this.ShowTyping_checkBox.UseVisualStyleBackColor = true;
			this.ShowTyping_checkBox.CheckedChanged += new System.EventHandler(this.ShowTyping_checkBox_CheckedChanged);
			// 
			// Verification_textBox
			// 
			this.RoboHelp.SetHelpKeyword(this.Verification_textBox, "Cfg_Configure_SSH_Configuration_.htm");
			this.RoboHelp.SetHelpNavigator(this.Verification_textBox, System.Windows.Forms.HelpNavigator.Topic);
			this.RoboHelp.SetHelpString(this.Verification_textBox, "Re-type the passphrase.");
			this.Verification_textBox.Location = new System.Drawing.Point(18, 157);
			this.Verification_textBox.Name = "Verification_textBox";
			this.Verification_textBox.PasswordChar = '*';
			this.RoboHelp.SetShowHelp(this.Verification_textBox, true);
			this.Verification_textBox.Size = new System.Drawing.Size(274, 20);
			this.Verification_textBox.TabIndex = 4;
			this.Verification_textBox.TextChanged += new System.EventHandler(this.Verification_textBox_TextChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(15, 141);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(141, 13);
			this.label4.TabIndex = 3;
			this.label4.Text = "Key Passphrase Verification:";
			// 
			// Passphrase_textBox
			// 
			this.RoboHelp.SetHelpKeyword(this.Passphrase_textBox, "Cfg_Configure_SSH_Configuration_.htm");
			this.RoboHelp.SetHelpNavigator(this.Passphrase_textBox, System.Windows.Forms.HelpNavigator.Topic);
			this.RoboHelp.SetHelpString(this.Passphrase_textBox, "If a passphrase was specified when the key was created you must type it here to be able to use the key. ");
			this.Passphrase_textBox.Location = new System.Drawing.Point(18, 109);
			this.Passphrase_textBox.Name = "Passphrase_textBox";
			this.Passphrase_textBox.PasswordChar = '*';
			this.RoboHelp.SetShowHelp(this.Passphrase_textBox, true);
			this.Passphrase_textBox.Size = new System.Drawing.Size(274, 20);
			this.Passphrase_textBox.TabIndex = 2;
			this.Passphrase_textBox.TextChanged += new System.EventHandler(this.Passphrase_textBox_TextChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(15, 93);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(86, 13);
			this.label3.TabIndex = 1;
			this.label3.Text = "Key Passphrase:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(15, 16);
			this.label2.MaximumSize = new System.Drawing.Size(280, 100);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(277, 52);
			this.label2.TabIndex = 0;
			this.label2.Text = "You should enter the passphrase that may be associated with this SSH key (if any).  The passphrase will be encoded and saved for use when logging onto this particular SSH server.";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(108, 13);
			this.label1.TabIndex = 65;
			this.label1.Text = "SSH Private Key File:";
			// 
			// SSHKeyFile_textBox
			// 
			this.RoboHelp.SetHelpKeyword(this.SSHKeyFile_textBox, "Cfg_Configure_SSH_Configuration_.htm");
			this.RoboHelp.SetHelpNavigator(this.SSHKeyFile_textBox, System.Windows.Forms.HelpNavigator.Topic);
			this.RoboHelp.SetHelpString(this.SSHKeyFile_textBox, resources.GetString("SSHKeyFile_textBox.HelpString"));
			this.SSHKeyFile_textBox.Location = new System.Drawing.Point(15, 38);
			this.SSHKeyFile_textBox.Name = "SSHKeyFile_textBox";
			this.RoboHelp.SetShowHelp(this.SSHKeyFile_textBox, true);
			this.SSHKeyFile_textBox.Size = new System.Drawing.Size(282, 20);
			this.SSHKeyFile_textBox.TabIndex = 66;
			// 
			// SSHKeyFile_button
			// 
			this.RoboHelp.SetHelpKeyword(this.SSHKeyFile_button, "Cfg_Configure_SSH_Configuration_.htm");
			this.RoboHelp.SetHelpNavigator(this.SSHKeyFile_button, System.Windows.Forms.HelpNavigator.Topic);
			this.RoboHelp.SetHelpString(this.SSHKeyFile_button, "Browse for a private SSH key file");
			this.SSHKeyFile_button.Image = ((System.Drawing.Image)(resources.GetObject("SSHKeyFile_button.Image")));
			this.SSHKeyFile_button.Location = new System.Drawing.Point(303, 35);
			this.SSHKeyFile_button.Name = "SSHKeyFile_button";
			this.RoboHelp.SetShowHelp(this.SSHKeyFile_button, true);
			this.SSHKeyFile_button.Size = new System.Drawing.Size(24, 24);
			this.SSHKeyFile_button.TabIndex = 67;
			this.SSHKeyFile_button.Click += new System.EventHandler(this.SSHKeyFile_button_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "All Files (*.*)|*.*|All files (*.*)|*.*";
			this.openFileDialog1.Title = "Locate Private SSH Key File";
			// 
			// RoboHelp
			// 
			this.RoboHelp.HelpNamespace = "";
			// 
			// ChooseSSHKey
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(341, 327);
			this.Controls.Add(this.SSHKeyFile_button);
			this.Controls.Add(this.SSHKeyFile_textBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.Cancel_button);
			this.Controls.Add(this.OK_button);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChooseSSHKey";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Import SSH Private Key";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	

		public ChooseSSHKey(IConfigManager registry, string ProgramTitle, string file, string passphrase)
		{
			InitializeComponent();

			m_SSHRegistry = registry.DescendPath("SSH Keys",true);

			strProgramTitle = ProgramTitle;
			// Plain concatenation, so InstallDir must already end with a path separator.
			RoboHelp.HelpNamespace =m_SSHRegistry.InstallDir+"Robo-FTP.chm";

			SSHKeyFile_textBox.Text = file;
			Passphrase_textBox.Text = passphrase;
			Verification_textBox.Text = passphrase;

			// Show Typing is disabled in the designer and is enabled only when no passphrase was
			// passed in, so a prefilled passphrase cannot be unmasked here.
			if (Passphrase_textBox.Text == "" && Verification_textBox.Text == "")
			{
				ShowTyping_checkBox.Enabled = true;
			}
    
			// Close and the title bar leave this as Cancel; only OK_button_Click sets OK.
			DialogResult = DialogResult.Cancel;
		}
	
		public string KeyID
		{
			get { return strKeyID; }
		}

	
		/// <summary>
		/// Checks run in order and stop at the first failure, each showing its own message, so an
		/// empty path is reported before a mismatch.
		/// </summary>
		private bool LoadKey()
		{
			if (SSHKeyFile_textBox.Text == "")
			{
				MessageBoxEx.Show(this,"Key file not specified. ",strProgramTitle,
					MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}
    
			if (Passphrase_textBox.Text != Verification_textBox.Text)
			{
				MessageBoxEx.Show(this,"Key passphrase and verification don't match. ",strProgramTitle,
					MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}

			strKeyID = SSHKeyManagement.ImportKey(SSHKeyFile_textBox.Text,Passphrase_textBox.Text, m_SSHRegistry);
			// An empty ID from ImportKey is the only failure signal here.
			if (strKeyID=="")
			{
				MessageBoxEx.Show(this,"Could not load specified ssh private key. Passphrase incorrect?",strProgramTitle,
					MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}
    
			return true;

		}
	
		public static int KeyBits(string strKeyFile)
		{
			TElSSHKey key=new TElSSHKey();
    
			// Loads with an empty passphrase, so a passphrase-protected key or an invalid one
			// yields 0.
			if (key.LoadPrivateKey(strKeyFile,"")==0 && key.IsKeyValid())
			{
				return key.Bits;
			}

			return 0;
		}	

		void OK_button_Click(object sender, System.EventArgs e)
		{
			// Verify key can be loaded 
    
			if (LoadKey())
			{
				DialogResult=DialogResult.OK;
    
				Close();
			}

		}

		void ShowTyping_checkBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (ShowTyping_checkBox.Checked==true)
			{
				// The box stays checked but the text remains masked.
				if (!bAllowShowPassword)
				{
					System.Windows.Forms.MessageBox.Show("You do not have permission to view password", "Permission Error",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
					return;
				}

				Passphrase_textBox.ClearUndo();
				Verification_textBox.ClearUndo();
				Passphrase_textBox.PasswordChar = '\0';
				Verification_textBox.PasswordChar = '\0';
			}
			else
			{
				Passphrase_textBox.PasswordChar = '*';
				Verification_textBox.PasswordChar = '*';
			}
		}

		void Passphrase_textBox_TextChanged(object sender, System.EventArgs e)
		{
			// The checkbox is only ever enabled here, never disabled; once both boxes are empty it
			// stays enabled.
			if (Passphrase_textBox.Text == "" && Verification_textBox.Text == "")
			{
				ShowTyping_checkBox.Enabled = true;
			}
		}

		void Verification_textBox_TextChanged(object sender, System.EventArgs e)
		{
			if (Passphrase_textBox.Text == "" && Verification_textBox.Text == "")
			{
				ShowTyping_checkBox.Enabled = true;
			}

		}

		void Cancel_button_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		void SSHKeyFile_button_Click(object sender, System.EventArgs e)
		{
			DialogResult result;

			result = this.openFileDialog1.ShowDialog(this);

			if (result == DialogResult.OK)
			{
				SSHKeyFile_textBox.Text = openFileDialog1.FileName;
			}		
		}

        private void buttonPublicKey_Click(object sender, EventArgs e)
        {
            // Short-circuits: a failed import skips the reload, and a nonzero load result skips
            // the clipboard without a message.
            if (LoadKey() && key.LoadPrivateKey(SSHKeyFile_textBox.Text,Passphrase_textBox.Text)==0)
            { 
                Clipboard.SetDataObject(SSHKeyManagement.GetKeyString(key));
            }
        }

	}
}
