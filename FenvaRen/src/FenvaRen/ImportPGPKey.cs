/*
 * Asks for a key file to import; the caller reads ImportFileName once the dialog returns OK.
 * Browse opens at the PGP Keys store folder when the box is empty, else at its text. OK is
 * accepted only for an existing file.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace FenvaRen
{
  public partial class ImportPGPKey : Form
  {
    private IConfigManager m_Registry;
    private string strProgramTitle;

    public string ImportFileName
    {
      get { return ImportFileName_textBox.Text; }
    }
    
    public ImportPGPKey(IConfigManager registry, string ProgramTitle)
    {
      InitializeComponent();
      m_Registry = registry;
      strProgramTitle = ProgramTitle;
    }

    private void Cancel_button_Click(object sender, EventArgs e)
    {
      Close();
    }

    private void SSHKeyFile_button_Click(object sender, EventArgs e)
    {
      if (ImportFileName_textBox.Text.Trim().Length == 0)
      {
        // An empty file name gives the PGP Keys folder itself, which GetStoreFilePath creates.
        openFileDialog1.InitialDirectory = m_Registry.GetStoreFilePath("PGP Keys", "");
      }
      else
      {
        openFileDialog1.InitialDirectory = ImportFileName_textBox.Text;
      }
      DialogResult foo = openFileDialog1.ShowDialog(this);
      // Any result other than Cancel takes the chosen file name.
      if (foo != DialogResult.Cancel)
      {
        ImportFileName_textBox.Text = openFileDialog1.FileName;
      }
    }

    private void OK_button_Click(object sender, EventArgs e)
    {
      // The compare is exact, so a name of only spaces reaches File.Exists and fails there.
      if (ImportFileName_textBox.Text == "")
      {
        MessageBoxEx.Show(this, "You must enter a file name.", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        // After the error the box is filled with the FTP WorkingDir setting, or InstallDir when it
        // is absent, and the dialog stays open.
        ImportFileName_textBox.Text = m_Registry.DescendPath("FTP", true).Read("WorkingDir", m_Registry.InstallDir);
      }
      else if (!File.Exists(ImportFileName_textBox.Text))
      {
        MessageBoxEx.Show(this, "Key file does not exist or cannot be opened.", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      else
      {
        DialogResult = DialogResult.OK;
        Close();
      }
    }
  }
}
