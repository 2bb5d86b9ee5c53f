/*
 * A settings dialog for one proxy: each property reads or writes its control directly. Changing
 * the type enables or disables the server, port, user and password boxes, and OK closes with
 * DialogResult.OK only when a type that needs a server has a non-blank server name.
 */
using System;
using System.Windows.Forms;

namespace FenvaRen
{
    /// <summary>
    /// The proxy of one managed site. The values go back to SiteSettingsForm, which stores them
    /// when the site is saved. Types 0 (no proxy) and 6 keep no server, user, password or port.
    /// </summary>
    public partial class ProxyServerSettings : Form
    {
        private string strProgramTitle;

        /// <summary>
        /// UpdateFields is called here because the type starts at 0 without firing ValueChanged,
        /// which would leave every box enabled.
        /// </summary>
        public ProxyServerSettings(IConfigManager registry, string ProgramTitle, string strServerType, string strSiteName)
        {
            InitializeComponent();
            strProgramTitle = ProgramTitle;
            Text = "Proxy Settings: " + strSiteName + " (" + strServerType + ")";
            UpdateFields();
        }

        /// <summary>
        /// The control allows 0 to 6, and NumericUpDown throws on values outside that range; a new
        /// value fires ValueChanged, which updates which boxes are enabled.
        /// </summary>
        public int nProxyServerType
        {
            get { return (int)numericUpDownType.Value; }
            set { numericUpDownType.Value = value; }
        }

        public string ProxyServerName
        {
            get { return textBoxServerName.Text; }
            set { textBoxServerName.Text = value; }
        }

        public string ProxyServerUserID
        {
            get { return textBoxUserID.Text; }
            set { textBoxUserID.Text = value; }
        }

        public string ProxyServerPassword
        {
            get { return textBoxPassword.Text; }
            set { textBoxPassword.Text = value; }
        }

        /// <summary>
        /// The control allows 0 to 65535; other values throw.
        /// </summary>
        public int nProxyServerPort
        {
            get { return (int)numericUpDownPort.Value; }
            set { numericUpDownPort.Value = value; }
        }

        private bool TypeHasServer
        {
            get { return nProxyServerType != 0 && nProxyServerType != 6; }
        }

        private void UpdateFields()
        {
            textBoxServerName.Enabled = textBoxUserID.Enabled = textBoxPassword.Enabled =
                numericUpDownPort.Enabled = TypeHasServer;
        }

        private void numericUpDownType_ValueChanged(object sender, EventArgs e)
        {
            UpdateFields();
        }

        private void OK_button_Click(object sender, EventArgs e)
        {
            // A name of only spaces counts as blank.
            if (TypeHasServer && textBoxServerName.Text.Trim() == "")
            {
                MessageBoxEx.Show(this, "You must enter the proxy server's name or IP address.",
                    strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
