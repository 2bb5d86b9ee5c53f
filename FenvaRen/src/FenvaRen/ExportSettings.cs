/*
 * Gathers an archive file name, an archive password, the source of the settings and four content
 * choices, then runs SettingsExporter.ExportAll on a background worker shown by a ProgressBarForm.
 * The constructor offers the machine source only when the config manager's scope is admin, and
 * Destination can fix the source and hide the choice. An exception that reaches the export handler
 * is logged and shown, and the dialog stays open; on success the dialog closes with OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Common.Logging;

namespace FenvaRen
{
    /// <summary>
    /// Exports the settings to a settings archive (.rsz) through SettingsExporter: the machine's
    /// and every user's settings (All Users), or the current user's. With an archive password the
    /// stored passwords go into the archive decrypted, so another machine can import them.
    /// </summary>
    public partial class ExportSettings : Form
    {
        private static readonly ILog logger = LogManager.GetLogger<ExportSettings>();
        private readonly IConfigManager m_Registry;
        private readonly string m_strProgramTitle;

        public ExportSettings(IConfigManager registry, string strProgramTitle)
        {
            InitializeComponent();
            m_Registry = registry;
            m_strProgramTitle = strProgramTitle;
            // A user-scoped manager can only export the current user's settings, so the machine
            // choice is disabled for it.
            radioButtonSourceLM.Enabled = registry.Scope == ConfigScope.admin;
            radioButtonSourceLM.Checked = registry.Scope == ConfigScope.admin;
            // Exactly one of the two source buttons ends up checked.
            radioButtonSourceCU.Checked = registry.Scope != ConfigScope.admin;
        }

        /// <summary>
        /// Setting a scope fixes the settings exported and hides the choice: admin exports all
        /// users', user the current user's.
        /// </summary>
        public ConfigScope Destination
        {
            get { return radioButtonSourceLM.Checked ? ConfigScope.admin : ConfigScope.user; }
            set
            {
                // With the group hidden the user cannot change the source set here.
                groupBoxSource.Visible = false;
                radioButtonSourceLM.Checked = value == ConfigScope.admin;
                radioButtonSourceCU.Checked = value != ConfigScope.admin;
            }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                textBoxFileName.Text = saveFileDialog.FileName;
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            if (textBoxFileName.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "Choose the file to export the settings to.", m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The check above uses the same trim, so a name of only spaces is refused.
            string strFileName = textBoxFileName.Text.Trim();
            // The password is not trimmed; a non-empty one makes ExportAll put the stored
            // passwords into the archive decrypted.
            string strPassword = textBoxPassword.Text;
            // The worker lambda reads these locals rather than the controls.
            bool bCurrentUser = radioButtonSourceCU.Checked;
            bool bSettings = checkBoxSettings.Checked, bPGPKeys = checkBoxPGPKeys.Checked;
            bool bScheduler = checkBoxScheduler.Checked, bFiles = checkBoxFiles.Checked;
            try
            {
                using (ProgressBarForm form = new ProgressBarForm("Exporting Settings...", new DoWorkEventHandler((worker, args) =>
                    SettingsExporter.ExportAll(strFileName, bCurrentUser, strPassword, m_Registry as RoboConfigManager<RoboXMLConfig>,
                        (BackgroundWorker)worker, logger, strPassword.Length > 0, bSettings, bPGPKeys, bScheduler, bFiles))))
                {
                    form.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                // DialogResult is left unset here, so the user can correct the input and export
                // again.
                logger.Error("Export of settings failed", ex);
                MessageBox.Show(this, ex.Message, m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            MessageBox.Show(this, "Settings exported to " + strFileName, m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Setting DialogResult tells the caller the export finished.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
