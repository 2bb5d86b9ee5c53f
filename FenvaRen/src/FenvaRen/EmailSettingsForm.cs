/*
 * The constructor either loads one server's stored values into the fields or switches to add mode.
 * SaveEmail checks the input and writes the values back. OK_button_Click closes the dialog with OK
 * only when that save succeeds. Cancel closes it through the DialogResult the designer gives its
 * button. Every check runs before the first write, so a rejected entry leaves the store unchanged.
 */
using System;
using System.Windows.Forms;

namespace FenvaRen
{
    /// <summary>
    /// Adds or edits one outbound e-mail (SMTP) server under "EmailServers\name". An empty name
    /// adds a new one; a given name is edited and cannot be renamed.
    /// </summary>
    public partial class EmailSettingsForm : Form
    {
        private IConfigManager m_Registry;
        private string strProgramTitle;
        /// <summary>
        /// Set only in add mode, and it gates the duplicate-name check, since an edit rewrites its
        /// own entry.
        /// </summary>
        private bool bNewEmail;

        public EmailSettingsForm(IConfigManager registry, string ProgramTitle, string strEditName)
        {
            InitializeComponent();
            m_Registry = registry;
            strProgramTitle = ProgramTitle;

            if (strEditName.Length > 0)
            {
                Text = "Edit Email Settings";
                textBoxName.Text = strEditName;
                textBoxName.ReadOnly = true;

                IConfigManager emailRegistry = m_Registry.DescendPath(@"EmailServers\" + strEditName, false);
                textBoxServerName.Text = emailRegistry.Read("ServerName", "");
                // NumericUpDown throws if the stored port falls outside the designer's range of 0
                // to 65535.
                numericUpDownPort.Value = emailRegistry.Read("PortNumber", 25);
                textBoxFromAddress.Text = emailRegistry.Read("FromAddress", "");
                textBoxUserID.Text = emailRegistry.Read("UserID", "");
                // The password is looked up with the user ID, so it must be read after
                // textBoxUserID is filled. Both boxes get it, so an unchanged edit passes the
                // match check.
                textBoxPassword.Text = textBoxVerification.Text = emailRegistry.ReadPassword(textBoxUserID.Text, "Password");
            }
            else
            {
                Text = "Add New Email Server";
                bNewEmail = true;
            }
        }

        /// <summary>
        /// Names compare trimmed and without case, as site names do.
        /// </summary>
        private bool EmailExists(string strName)
        {
            foreach (string item in m_Registry.GetItems("EmailServers"))
            {
                if (!string.IsNullOrEmpty(item) && item.Trim().ToUpper() == strName.Trim().ToUpper())
                    return true;
            }
            return false;
        }

        private bool SaveEmail()
        {
            // The trimmed name is written back to the box, so the duplicate check and the stored
            // path both use it.
            textBoxName.Text = textBoxName.Text.Trim();
            if (textBoxName.Text == "")
            {
                MessageBoxEx.Show(this, "You must enter a name for this e-mail server.",
                    strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (textBoxServerName.Text.Trim() == "")
            {
                MessageBoxEx.Show(this, "You must enter the SMTP server's name or IP address.",
                    strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // The two boxes are compared exactly, without trimming.
            if (textBoxPassword.Text != textBoxVerification.Text)
            {
                MessageBoxEx.Show(this, "Your password and verification do not match. ",
                    strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (bNewEmail && EmailExists(textBoxName.Text))
            {
                MessageBoxEx.Show(this, "E-mail server \"" + textBoxName.Text + "\" already exists.",
                    strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // The path is built from the trimmed name, so for " Main " the key is
            // "EmailServers\Main".
            IConfigManager emailRegistry = m_Registry.DescendPath(@"EmailServers\" + textBoxName.Text);
            emailRegistry.Write("ServerName", textBoxServerName.Text.Trim());
            // The value converts without loss, because the control holds only whole numbers from 0
            // to 65535.
            emailRegistry.Write("PortNumber", Convert.ToInt32(numericUpDownPort.Value));
            emailRegistry.Write("FromAddress", textBoxFromAddress.Text);
            emailRegistry.Write("UserID", textBoxUserID.Text);
            // This is keyed by the same user ID that the constructor passes to ReadPassword, so
            // the two calls must stay in step.
            emailRegistry.WritePassword(textBoxUserID.Text, "Password", textBoxPassword.Text);
            return true;
        }

        private void OK_button_Click(object sender, EventArgs e)
        {
            // On a failed save the dialog stays open with the user's input for correction.
            if (SaveEmail())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
