/*
 * The user picks a folder and a bare file name, and OK closes the dialog only if both pass their
 * checks. The caller then reads ExportFolder, ExportFilenamePrefix and DoNotArmor, and can preset
 * the name before showing the dialog.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace FenvaRen
{
    /// <summary>
    /// Asks where a PGP key is exported to: the folder, the file name without extension, and
    /// whether the file is binary (.pgp) instead of ASCII-armored (.asc). The folder offered first
    /// is the user's documents folder.
    /// </summary>
    public partial class ExportPGPKey : Form
    {
        private string strProgramTitle;

        public ExportPGPKey(IConfigManager registry, string ProgramTitle)
        {
            InitializeComponent();
            strProgramTitle = ProgramTitle;
            textBoxFolder.Text = ProcessUtils.GetUserDocumentsDir();
        }

        public string ExportFilenamePrefix
        {
            get { return textBoxFilename.Text; }
            set { textBoxFilename.Text = value; }
        }

        public string ExportFolder
        {
            get { return textBoxFolder.Text; }
        }

        public bool DoNotArmor
        {
            get { return checkBoxDoNotArmor.Checked; }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            // The browser opens at the folder already typed, and the box changes only when the
            // user confirms.
            folderBrowserDialog1.SelectedPath = textBoxFolder.Text;
            if (FolderBrowserLauncher.ShowFolderBrowser(folderBrowserDialog1, this) == DialogResult.OK)
            {
                textBoxFolder.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void OK_button_Click(object sender, EventArgs e)
        {
            if (!Directory.Exists(textBoxFolder.Text))
            {
                MessageBoxEx.Show(this, "The export folder does not exist.", strProgramTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // A name of only spaces is rejected, but the accepted name is returned untrimmed.
            // Characters that cannot appear in a file name, including path separators, are
            // refused.
            if (textBoxFilename.Text.Trim() == "" || textBoxFilename.Text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBoxEx.Show(this, "Please enter a valid file name.", strProgramTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
