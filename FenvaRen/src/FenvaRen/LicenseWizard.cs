using System;
using System.Windows.Forms;

namespace FenvaRen
{
    /// <summary>
    /// Drives RoboLicenseServer for the license page: activation with a serial number (page 0), a trial extension
    /// request (page 1) and removal; page 2 shows the outcome.
    /// </summary>
    public partial class LicenseWizard : Form
    {
        IConfigManager m_Registry;
        string m_strProgramTitle;
        RoboLicenseInternals m_License = new RoboLicenseInternals();

        public LicenseWizard(IConfigManager registry, string ProgramTitle)
        {
            InitializeComponent();
            m_Registry = registry.DescendPath("License", true);
            m_strProgramTitle = ProgramTitle;
            Wizard_tabControl.InitPages();
        }

        /// <summary>
        /// Opens the extension page or the activation page. False when the license server can't be reached.
        /// </summary>
        public bool DoStartWizard(bool bExtension)
        {
            ResetWizardStatus(bExtension ? 1 : 0);
            SerialNumber_textBox.Text = m_License.SerialNumber;
            if (RoboLicenseServer.ServerReachable)
                return true;
            ShowResult("License server is unreachable. Check the connection to the internet and try again.");
            MessageBox.Show(Result_label.Text, m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        public void ResetWizardStatus(int nPage)
        {
            Result_label.Text = "";
            Wizard_tabControl.ShowPage(nPage);
        }

        /// <summary>
        /// Sends the removal codes still held for any version to the license server, and drops those it accepts.
        /// </summary>
        public void ProcessExistingRemovalCodes()
        {
            foreach (RoboLicenseInternals license in RoboLicenseInternals.VersionsWithRemovalCodes)
            {
                RoboLicenseServer server = new RoboLicenseServer(license.SerialNumber);
                if (server.RemoveLicense(license.RemovalCode))
                    license.RemovalCode = "";
            }
        }

        /// <summary>
        /// Deactivates the local license of that version and reports its removal code to the license server. A code
        /// the server did not accept is kept in the configuration, where the license page shows it.
        /// </summary>
        public void RemoveLicenseActivation(string strVersion)
        {
            RoboLicenseInternals license = new RoboLicenseInternals(strVersion);
            string strSerialNumber = license.SerialNumber;
            if (!license.DeactivateLicense())
            {
                MessageBox.Show("The software license could not be removed from this computer.", m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            RoboLicenseServer server = new RoboLicenseServer(strSerialNumber);
            if (server.RemoveLicense(license.RemovalCode))
            {
                license.RemovalCode = "";
                m_Registry.Write("RemovalCode", "");
                MessageBox.Show("The software license has been removed.", m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                m_Registry.Write("RemovalCode", license.RemovalCode);
                MessageBox.Show("The software license has been removed from this computer, but the license server did not accept the removal code:" + Environment.NewLine + server.ErrorText +
                    Environment.NewLine + Environment.NewLine + "Removal code: " + license.RemovalCode, m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void Activate_button_Click(object sender, EventArgs e)
        {
            RoboLicenseServer server = new RoboLicenseServer(SerialNumber_textBox.Text);
            string strSiteKey = server.GetSiteKey(m_License.SiteCode);
            if (strSiteKey.Length == 0)
                ShowResult("The software license was not activated." + Environment.NewLine + server.ErrorText);
            else if (m_License.SaveSiteKey(strSiteKey))
                ShowResult("The software license has been activated.");
            else
                ShowResult("The site key from the license server was not accepted.");
        }

        private void Submit_button_Click(object sender, EventArgs e)
        {
            RoboLicenseServer server = new RoboLicenseServer(m_License.SerialNumber);
            if (server.RequestEvalExtension(m_License.SiteCode, Name_textBox.Text, Company_textBox.Text, Email_textBox.Text, Phone_textBox.Text, Reason_textBox.Text))
                ShowResult("The trial extension request has been submitted.");
            else
                ShowResult("The trial extension request was not accepted." + Environment.NewLine + server.ErrorText);
        }

        private void ShowResult(string strText)
        {
            Wizard_tabControl.ShowPage(2);
            Result_label.Text = strText;
        }
    }
}
