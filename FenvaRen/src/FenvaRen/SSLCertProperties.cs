using System;
using System.Windows.Forms;

namespace FenvaRen
{
    /// <summary>
    /// Shows a stored certificate's key type, subject and issuer, and the password its .pfx is
    /// kept under. The dialog only displays: SSLCertificates opens it from the "View Details" item
    /// of a PFX row and the "View" item of a CER row, and ignores its result.
    /// </summary>
    public partial class SSLCertProperties : Form
    {
        private bool bAllowShowPassword;

        /// <summary>
        /// bAllowShow is what ReadPassword reported: false for a password that comes from the
        /// machine store while the scope is the user's, which may not be shown in clear text.
        /// bCertOnly is true for a .cer, which holds no private key and so has no password.
        /// </summary>
        public SSLCertProperties(string strSubjectInfo, string strIssuerInfo, string strPassword, string strKeyType, bool bAllowShow, bool bCertOnly)
        {
            InitializeComponent();
            KeyType_Text.Text = strKeyType.Trim();
            Subject_textBox.Text = strSubjectInfo;
            Issuer_textBox.Text = strIssuerInfo;
            // Masking is set before the password is filled in, so it is never drawn in plain form.
            Password_textBox.PasswordChar = '*';
            Password_textBox.Text = strPassword;
            bAllowShowPassword = bAllowShow;
            label3.Visible = !bCertOnly;
            Password_textBox.Visible = !bCertOnly;
            ShowTyping_checkBox.Visible = !bCertOnly;
        }

        private void ShowTyping_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (ShowTyping_checkBox.Checked)
            {
                // Without permission the checkbox stays ticked, but the text stays masked.
                if (!bAllowShowPassword)
                {
                    MessageBox.Show("You do not have permission to view password", "Permission Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                Password_textBox.PasswordChar = '\0';
            }
            else
            {
                Password_textBox.PasswordChar = '*';
            }
        }

        private void OK_button_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
