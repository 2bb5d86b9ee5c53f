using System;
using System.Windows.Forms;

namespace FenvaRen
{
    /// <summary>
    /// Imports a certificate file, with its private key file when the key is kept apart, into the
    /// "SSL Certificates" store through SSLCertManagement.ImportCertificate. SSLCertificates opens
    /// it from its Import button and reloads its list when it returns OK.
    /// </summary>
    public partial class ChooseSSLCert : Form
    {
        string strProgramTitle;
        IConfigManager m_SSLRegistry;

        public ChooseSSLCert(IConfigManager registry, string ProgramTitle)
        {
            InitializeComponent();

            // The branch SSLCertificates reads the stored files' passwords from.
            m_SSLRegistry = registry.DescendPath("SSL Certificates", true);

            strProgramTitle = ProgramTitle;
            RoboHelp.HelpNamespace = m_SSLRegistry.InstallDir + "Robo-FTP.chm";

            // Default to Cancel so that Close or the title-bar button reports cancel. Only a
            // successful import changes the result.
            DialogResult = DialogResult.Cancel;
        }

        void OK_button_Click(object sender, EventArgs e)
        {
            if (Password_textBox.Text != Verification_textBox.Text)
            {
                MessageBoxEx.Show(this, "Password and verification don't match. ", strProgramTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // "encryption" asks for the certificate alone, stored as .cer; otherwise a private key
            // is required and the pair is stored as .pfx under the password given here.
            try
            {
                SSLCertManagement.ImportCertificate(CertFile_textBox.Text, KeyFile_textBox.Text, Password_textBox.Text,
                    m_SSLRegistry, Encryption_radioButton.Checked);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(this, ex.Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        void Cancel_button_Click(object sender, EventArgs e)
        {
            Close();
        }

        void CertFile_button_Click(object sender, EventArgs e)
        {
            if (openFileDialogCert.ShowDialog(this) == DialogResult.OK)
            {
                CertFile_textBox.Text = openFileDialogCert.FileName;
            }
        }

        void KeyFile_button_Click(object sender, EventArgs e)
        {
            if (openFileDialogKey.ShowDialog(this) == DialogResult.OK)
            {
                KeyFile_textBox.Text = openFileDialogKey.FileName;
            }
        }

        void ShowTyping_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (ShowTyping_checkBox.Checked)
            {
                // Clear the undo buffers before unmasking, so undo cannot bring back earlier text
                // while the boxes are readable.
                Password_textBox.ClearUndo();
                Verification_textBox.ClearUndo();
                Password_textBox.PasswordChar = '\0';
                Verification_textBox.PasswordChar = '\0';
            }
            else
            {
                Password_textBox.PasswordChar = '*';
                Verification_textBox.PasswordChar = '*';
            }
        }
    }
}
