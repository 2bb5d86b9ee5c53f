/*
 * Shows the stored SSH keys in a two-column grid of key name and public key string, and acts on
 * the single selected row. Import goes through the root registry, while properties and delete work
 * on the "SSH Keys" branch. Every action that can change the store ends by calling LoadKeys, which
 * rebuilds the grid from the store and then resets the buttons, so the grid always reflects the
 * store's current contents.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Common.Logging;

namespace FenvaRen
{
    /// <summary>
    /// The Configurator's SSH page: the private keys in the "SSH Keys" store, each with its public
    /// key string. Keys are imported through ChooseSSHKey; a key's passphrase is changed through
    /// SSHKeysProperties; deleting removes the key file and its stored passphrase.
    /// </summary>
    public partial class ConfigureSSHTab : UserControl
    {
        /// <summary>
        /// The "SSH Keys" branch, read by LoadKeys and handed to the properties dialog and to
        /// delete.
        /// </summary>
        private IConfigManager m_SSHRegistry;
        /// <summary>
        /// The root registry, handed whole to ChooseSSHKey.
        /// </summary>
        private IConfigManager m_Registry;
        private string strProgramTitle;
        private ILog logger = LogManager.GetLogger<ConfigureSSHTab>();

        public ConfigureSSHTab(IConfigManager registry, string ProgramTitle)
        {
            InitializeComponent();
            m_Registry = registry;
            m_SSHRegistry = registry.DescendPath("SSH Keys", true);
            strProgramTitle = ProgramTitle;
            LoadKeys();
        }

        private void LoadKeys()
        {
            // Clearing first keeps a reload from adding a second copy of each row.
            dataGridViewKeys.Rows.Clear();
            Dictionary<string, string> keys = SSHKeyManagement.GetKeys(m_SSHRegistry);
            foreach (KeyValuePair<string, string> key in keys)
            {
                dataGridViewKeys.Rows.Add(key.Key, key.Value);
            }
            // Rebuilding the rows changes the selection, so the button state must be recomputed
            // here.
            UpdateButtons();
        }

        private string SelectedKey
        {
            get
            {
                // Yields null unless exactly one row is selected; cell 0 holds the key name and
                // cell 1 the public key.
                if (dataGridViewKeys.SelectedRows.Count != 1)
                    return null;
                return dataGridViewKeys.SelectedRows[0].Cells[0].Value.ToString();
            }
        }

        private void UpdateButtons()
        {
            // All three buttons act on one key, so they are enabled only for a single selected
            // row.
            buttonProperties.Enabled = buttonCopyPublicKey.Enabled = buttonDelete.Enabled =
                dataGridViewKeys.SelectedRows.Count == 1;
        }

        private void dataGridViewKeys_SelectionChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            ChooseSSHKey frm = new ChooseSSHKey(m_Registry, strProgramTitle, "", "");
            frm.StartPosition = FormStartPosition.CenterParent;
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                LoadKeys();
            }
        }

        private void buttonProperties_Click(object sender, EventArgs e)
        {
            if (SelectedKey == null)
                return;
            SSHKeysProperties.Spawn(SelectedKey, this, logger, m_SSHRegistry);
            // Spawn returns nothing to test, so the list is reloaded whatever the dialog did.
            LoadKeys();
        }

        private void dataGridViewKeys_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double-click on the column header arrives with RowIndex -1 and is ignored.
            if (e.RowIndex < 0)
                return;
            buttonProperties_Click(sender, e);
        }

        private void buttonCopyPublicKey_Click(object sender, EventArgs e)
        {
            if (SelectedKey == null)
                return;
            // Passing true keeps the text on the clipboard after the program exits.
            Clipboard.SetDataObject(dataGridViewKeys.SelectedRows[0].Cells[1].Value.ToString(), true);
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            string key = SelectedKey;
            if (key == null)
                return;
            if (MessageBoxEx.Show(this, "Are you sure you want to delete : " + key + "?", "Confirm",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;
            try
            {
                // The file goes first; if that throws, the setting is not deleted and the key
                // stays listed.
                m_SSHRegistry.DeleteStoredFiles("SSH Keys", key);
                m_SSHRegistry.DeleteSetting(key);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(this, "Could not remove key\r\n" + ex.Message, strProgramTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Reloads even after an error so the grid matches what the store still holds.
            LoadKeys();
        }
    }
}
