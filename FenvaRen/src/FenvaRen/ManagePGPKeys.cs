/*
 * A WinForms user control that lists the PGP keys from two keyrings, called CU and LM, on a
 * public-keys tab and a private-keys tab, and lets the user export, remove, edit, inspect and pick
 * a default private key. InitManagePGPKeys must be called before anything else, because it binds
 * the configuration node, builds the four keyring file paths, creates both keyring objects and
 * then calls ReloadKeys. ReloadKeys loads both keyrings from disk and merges their keys through
 * LoadKeys into dictionaries keyed by converted key ID. It then refills both grids, putting a
 * KeyData value in each row's Tag. The button and menu handlers read the current row's Tag and
 * look up the matching key by fingerprint, trying the CU keyring first and then LM. After changing
 * a keyring they save it and call ReloadKeys so the grids match the files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SBPGPKeys;
using System.IO;
using SBUtils;
using Common.Logging;

namespace FenvaRen
{
    /// <summary>
    /// This user control allows management of PGP keys.
    /// </summary>
    [DesignerAttribute("System.Windows.Forms.Design.ParentControlDesigner,System.Design", typeof(System.ComponentModel.Design.IDesigner))] 
    public class ManagePGPKeys : UserControl
    {
        private ILog logger = LogManager.GetLogger<ManagePGPKeys>();
        /// <summary>
        /// Both keyrings stay null until InitManagePGPKeys runs, so every handler depends on that
        /// call having happened first.
        /// </summary>
        TElPGPKeyring CUKeyRing;
        TElPGPKeyring LMKeyRing;
        /// <summary>
        /// The "PGPKeys" node of the configuration passed to InitManagePGPKeys. Its unnamed value
        /// holds the default private key ID, and its Scope decides whether the LM keyring may be
        /// changed or seeded.
        /// </summary>
        IConfigManager m_Registry;
        /// <summary>
        /// Public (.pkr) and secret (.skr) keyring paths for each of the two keyrings. They are
        /// loaded together and saved together.
        /// </summary>
        private string CUPublicKeyFile;
        private string CUSecretKeyFile;
        private string LMPublicKeyFile;
        private string LMSecretKeyFile;
        /// <summary>
        /// Caption used for every message box this control shows.
        /// </summary>
        private string strProgramTitle;

        private IContainer components;
        private DataGridView dataGridViewPublicKeys;
        private Button buttonPublicKeyExport;
        private Button buttonPublicKeyRemove;
        /// <summary>
        /// Its HelpNamespace is only set in InitManagePGPKeys, so context help has no file until
        /// then.
        /// </summary>
        public HelpProvider RoboHelp;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private Button buttonPrivateKeyRemove;
        private Button buttonPrivateKeyEdit;
        private Button buttonPrivateKeyExport;
        private DataGridView dataGridViewPrivateKeys;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem showKeyFingerprintToolStripMenuItem;
        private ContextMenuStrip contextMenuStrip2;
        private ToolStripMenuItem showKeyFingerprintToolStripMenuItem1;
        private DataGridViewTextBoxColumn Date_Column;
        private DataGridViewTextBoxColumn KeyName_Column;
        private DataGridViewTextBoxColumn KeyID_Column;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn PrivateKeyID_Column;
        private DataGridViewCheckBoxColumn PrivateDefaultKey_Column;
        private Button buttonDetails;

        /// <summary>
        /// Only builds the controls. The grids stay empty and the keyrings unset until
        /// InitManagePGPKeys is called.
        /// </summary>
        public ManagePGPKeys()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets up paths and keyrings in a fixed order: configuration node, folders, file names,
        /// keyring objects, and finally the first ReloadKeys. Calling it again creates fresh
        /// keyring objects and reloads from disk.
        /// </summary>
        public void InitManagePGPKeys(IConfigManager registry, string ProgramTitle)
        {
            m_Registry = registry.DescendPath("PGPKeys", true);
            strProgramTitle = ProgramTitle;
            // InstallDir is joined by plain concatenation here and in ReloadKeys, so it has to end
            // with a path separator.
            RoboHelp.HelpNamespace = m_Registry.InstallDir + "Robo-FTP.chm";

            string CURobo;
            string LMRobo;
            // The two base folders also get a suffix appended directly, so each must already end
            // with a backslash for the paths below to be well formed.
            ProcessUtils.GetConfigPaths(out LMRobo, out CURobo);
            LMRobo += "PGP Keys\\";
            CURobo += "PGP Keys\\";

            // Creating the CU folder is not guarded, so a failure here escapes from
            // InitManagePGPKeys.
            if (!Directory.Exists(CURobo))
            {
                Directory.CreateDirectory(CURobo);
            }

            // A failure to create the LM folder is swallowed. ReloadKeys later treats any LM load
            // error as "no LM keyring" when this folder is missing, so the control still opens.
            if (!Directory.Exists(LMRobo))
            {
                try
                {
                    Directory.CreateDirectory(LMRobo);
                }
                catch { }
            }

            CUPublicKeyFile = CURobo + "Robo-FTP.pkr";
            CUSecretKeyFile = CURobo + "Robo-FTP.skr";
            LMPublicKeyFile = LMRobo + "Robo-FTP.pkr";
            LMSecretKeyFile = LMRobo + "Robo-FTP.skr";
            // Empty keyrings. They only get content when ReloadKeys calls Load.
            CUKeyRing = new TElPGPKeyring();
            LMKeyRing = new TElPGPKeyring();

            // Fills the grids straight away, so the control shows keys as soon as it is
            // initialised.
            ReloadKeys();
        }

        /// <summary>
        /// Rebuilds both grids from the keyring files. The CU keyring is loaded, the LM keyring is
        /// seeded in admin scope if needed and then loaded, both are merged by LoadKeys, and the
        /// rows and the default-key checkbox are written. Every handler that changes a keyring
        /// calls it afterwards.
        /// </summary>
        internal void ReloadKeys()
        {
            // Rows are cleared first so repeated reloads don't add duplicates. If a load error
            // returns early below, both grids are left empty.
            dataGridViewPrivateKeys.Rows.Clear();  // Clean out GUI list
            dataGridViewPublicKeys.Rows.Clear();

            try
            {
                CUKeyRing.Load(CUPublicKeyFile, CUSecretKeyFile, true);
            }
            catch (FileNotFoundException)
            {
                // no error - just means we don't have a CU keyring
            }
            catch (Exception e)
            {
                // Any CU load error other than a missing file stops the reload, so neither keyring
                // is shown.
                MessageBoxEx.Show(this, "Keyring file is invalid.\r\nError: " + e.Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // In admin scope, when neither LM file exists yet, the LM keyring is seeded from
            // keyring files in the install folder and saved to the LM paths. The .pkr/.skr pair is
            // preferred over pubring/secring, and both files of a pair must exist. Errors from
            // this step are not caught here.
            if ((m_Registry.Scope == ConfigScope.admin) && (!File.Exists(LMPublicKeyFile)) && (!File.Exists(LMSecretKeyFile)))
            {
                if (File.Exists(m_Registry.InstallDir + "Robo-FTP.pkr") && File.Exists(m_Registry.InstallDir + "Robo-FTP.skr"))
                {
                    LMKeyRing.Load(m_Registry.InstallDir + "Robo-FTP.pkr", m_Registry.InstallDir + "Robo-FTP.skr", true);
                    LMKeyRing.Save(LMPublicKeyFile, LMSecretKeyFile, false);
                }
                else if (File.Exists(m_Registry.InstallDir + "pubring.gpg") && File.Exists(m_Registry.InstallDir + "secring.gpg"))
                {
                    LMKeyRing.Load(m_Registry.InstallDir + "pubring.gpg", m_Registry.InstallDir + "secring.gpg", true);
                    LMKeyRing.Save(LMPublicKeyFile, LMSecretKeyFile, false);
                }
            }

            string dir;
            try
            {
                if (LMPublicKeyFile.Length > 0)
                {
                    LMKeyRing.Load(LMPublicKeyFile, LMSecretKeyFile, true);
                }
            }
            catch (FileNotFoundException)
            {
                // no error - just means we don't have a LM keyring
            }
            catch (Exception e)
            {
                // An LM load failure is reported only when the LM folder exists. When the folder
                // is missing, loading carries on with whatever the LM keyring already holds.
                dir = Directory.GetParent(LMPublicKeyFile).FullName;
                if (Directory.Exists(dir)) // had to do this to check if exception was only because not admin
                {
                    MessageBoxEx.Show(this, "Keyring file is invalid.\r\nError: " + e.Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // Both dictionaries are keyed by the converted key ID. LM is merged first, and
            // LoadKeys skips keys already present, so a key found in both keyrings keeps the LM
            // entry.
            Dictionary<string, KeyData> publicKeyList = new Dictionary<string, KeyData>();
            Dictionary<string, KeyData> privateKeyList = new Dictionary<string, KeyData>();

            LoadKeys(LMKeyRing, publicKeyList, privateKeyList);
            LoadKeys(CUKeyRing, publicKeyList, privateKeyList);

            // Go through the keyrings, get key and build display
            foreach (KeyValuePair<string, KeyData> kvp in publicKeyList)
            {
                // The Key ID column shows the last 16 characters of the dictionary key. For
                // example, a 40-character key string shows characters 24 through 39. A key shorter
                // than 16 characters would make Substring throw.
                int index = dataGridViewPublicKeys.Rows.Add(kvp.Value.date, kvp.Value.name, kvp.Key.Substring(kvp.Key.Length - 16, 16));
                // The Tag carries the KeyData that export, remove, fingerprint and details read
                // back later.
                dataGridViewPublicKeys.Rows[index].Tag = kvp.Value;
            }

            // The default key is the node's unnamed value. A row is checked as default when this
            // value equals the row's full dictionary key.
            string defaultKey = m_Registry.Read("", "");
            foreach (KeyValuePair<string, KeyData> kvp in privateKeyList)
            {
                bool isDefault = (defaultKey == kvp.Key);
                // When exactly one private key exists and it is not already the default, it is
                // checked and its last 16 characters are written as the new default.
                if (privateKeyList.Count == 1 && !isDefault)
                {
                    isDefault = true;
                    m_Registry.Write("", kvp.Key.Substring(kvp.Key.Length - 16, 16));
                }
                int index = dataGridViewPrivateKeys.Rows.Add(kvp.Value.date, kvp.Value.name, kvp.Key.Substring(kvp.Key.Length - 16, 16), isDefault);
                dataGridViewPrivateKeys.Rows[index].Tag = kvp.Value;
            }


            // Making row 0 current and then clearing the selection leaves the grid with no
            // highlighted row. The CellClick handlers therefore see Selected as false until the
            // user picks a row.
            if (dataGridViewPublicKeys.RowCount != 0)
            {
                dataGridViewPublicKeys.CurrentCell = dataGridViewPublicKeys.Rows[0].Cells[0];
                dataGridViewPublicKeys.ClearSelection();
            }
            
            if (dataGridViewPrivateKeys.RowCount != 0)
            {
                dataGridViewPrivateKeys.CurrentCell = dataGridViewPrivateKeys.Rows[0].Cells[0];
                dataGridViewPrivateKeys.ClearSelection();
            }        

        }

        /// <summary>
        /// Adds one KeyData per public key of KeyRing to publicKeyList. A key also goes to
        /// privateKeyList when the keyring holds a matching secret key. Passing null for
        /// privateKeyList collects public keys only.
        /// </summary>
        public static void LoadKeys(TElPGPKeyring KeyRing, Dictionary<string, KeyData> publicKeyList, Dictionary<string, KeyData> privateKeyList)
        {
            for (int i = 0; i < KeyRing.PublicCount; i++)
            {
                KeyData d = new KeyData();
                d.publicKey = KeyRing[i];
                // The first user ID supplies the display name. If it is null, name stays null.
                TElPGPUserID uid = d.publicKey.get_UserIDs(0);
                if (uid != null)
                    d.name = uid.Name;

                // Expires counts days from the key's creation Timestamp. For example, Expires 30
                // shows the date 30 days after creation in the current culture's short format,
                // while 0 or less shows "Never".
                if (d.publicKey.Expires > 0)
                {
                    var t = d.publicKey.Timestamp;
                    var dt = t.AddDays(d.publicKey.Expires);
                    d.date = dt.ToShortDateString();
                }
                else
                {
                    d.date = "Never";
                }
                string key = PGPKeyManagement.ConvertKeyID(d.publicKey.KeyID());

                // A key already added from an earlier keyring is left as it is, so the first
                // keyring passed wins.
                if (!publicKeyList.ContainsKey(key))
                    publicKeyList.Add(key, d);

                // A private entry needs both a SecretKey on the public key and a secret key the
                // keyring can find by fingerprint. The same KeyData value then goes into both
                // dictionaries.
                if (privateKeyList != null && KeyRing[i].SecretKey != null && !privateKeyList.ContainsKey(key))
                {
                    TElPGPCustomSecretKey sk = KeyRing.FindSecretKeyByFP(d.publicKey.KeyFP());
                    if (sk != null)
                    {
                        privateKeyList.Add(key, d);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first user ID's name, or the converted key ID when the key has no user IDs.
        /// It seeds the default export file name.
        /// </summary>
        private string GetKeyInfo(TElPGPPublicKey key)
        {
            if (key.UserIDCount > 0)
            {
                TElPGPUserID id = key.get_UserIDs(0);
                return id.Name;
            }
            else
            {
                return PGPKeyManagement.ConvertKeyID(key.KeyID());
            }
        }
        
        // Export public key from keyring to file
        private void buttonPublicKeyExport_Click(object sender, EventArgs e)
        {
            // CurrentRow is used without a null check. The Export button is only enabled by a
            // click on a selected row.
            DataGridViewRow row = dataGridViewPublicKeys.CurrentRow;

            // First try to export from CU
            TElPGPPublicKey exportPublicKey = null;
            try
            {
                KeyData d = (KeyData)row.Tag;
                // The CU keyring is tried first. A null result is turned into an exception so that
                // "not found" and lookup errors both fall through to the LM lookup.
                exportPublicKey = CUKeyRing.FindPublicKeyByFP(d.publicKey.KeyFP()) as TElPGPPublicKey;
                if (exportPublicKey == null)
                    throw new NullReferenceException();
            }
            catch
            {
                // If we're here, then couldn't export from CU, so export from LM
                try
                {
                    KeyData d = (KeyData)row.Tag;
                    exportPublicKey = LMKeyRing.FindPublicKeyByFP(d.publicKey.KeyFP()) as TElPGPPublicKey;
                }
                catch (Exception ex)
                {
                    MessageBoxEx.Show(this, "Could not locate key in keyrings.\r\n" + ex.Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // The suggested file name is built from the key's name with characters that are
            // invalid in file names removed.
            string initialExportFilename = getExportedKeyPrefix(GetKeyInfo(exportPublicKey));

            ExportPGPKey export = new ExportPGPKey(m_Registry, strProgramTitle);
            export.StartPosition = FormStartPosition.CenterParent;
            export.ExportFilenamePrefix = initialExportFilename;
            if (export.ShowDialog() == DialogResult.OK)
            {
                string exportDir = export.ExportFolder;
                // The dialog flag is passed inverted to SaveToFile. When it is true the file gets
                // ".pgp", otherwise ".asc".
                bool exportAsciiArmored = export.DoNotArmor;
                initialExportFilename = export.ExportFilenamePrefix;

                // Append the file extension to the export location
                String exportLocation;
                // Adds a backslash only when the folder lacks one. For example, "C:\Keys" and
                // "Bob" give "C:\Keys\Bob", and a ".asc" or ".pgp" extension is then appended.
                if (exportDir.EndsWith("\\"))
                    exportLocation = exportDir + initialExportFilename;
                else 
                    exportLocation = exportDir + '\\' + initialExportFilename;

                if (exportAsciiArmored)
                    exportLocation += ".pgp"; 
                else
                    exportLocation += ".asc"; 

                try
                {
                    exportPublicKey.SaveToFile(exportLocation, !exportAsciiArmored);
                }
                catch (Exception ex)
                {
                    string errMsg = "Unable to save public key to file.\r\nError: " + ex.Message;

                    MessageBoxEx.Show(this, errMsg, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                string Message = "Key successfully exported to:" + '\r' + '\n' +
                                 exportLocation;
                MessageBoxEx.Show(this, Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        // Remove public key from keyring
        private void buttonPublicKeyRemove_Click(object sender, EventArgs e)
        {
            // Only an explicit No cancels the delete.
            if (System.Windows.Forms.DialogResult.No == MessageBoxEx.Show(this, "Are you sure you want to delete this key?", strProgramTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                return;
            }

            DataGridViewRow row = dataGridViewPublicKeys.CurrentRow;
            TElPGPPublicKey exportPublicKey = null;

            KeyData d = (KeyData)row.Tag;

            // The CU keyring is searched by fingerprint. Keys that have a secret part are refused
            // here, because removing them through the private-keys tab also clears their stored
            // passphrase settings.
            TElPGPCustomPublicKey publicKey = CUKeyRing.FindPublicKeyByFP(d.publicKey.KeyFP());
            if (publicKey != null)
            {
                exportPublicKey = (TElPGPPublicKey)publicKey;
                if (exportPublicKey.SecretKey != null)
                {
                    MessageBoxEx.Show(this, "You must delete this key from the private keys tab", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Removes the key, saves the CU files and reloads. Execution then goes on to the
                // LM check with the same KeyData, so a key on both keyrings can be removed from
                // both with one click.
                CUKeyRing.RemovePublicKey(exportPublicKey, false);
                CUKeyRing.Save(CUPublicKeyFile, CUSecretKeyFile, false);
                ReloadKeys();
            }

            TElPGPCustomPublicKey cpublicKey = LMKeyRing.FindPublicKeyByFP(d.publicKey.KeyFP());
            if (cpublicKey != null)
            {
                // User scope never changes the LM keyring. It only tells the user that the key
                // lives in system-wide settings.
                if (m_Registry.Scope == ConfigScope.user)
                {
                    MessageBoxEx.Show(this, "Key stored in system-wide settings. Run Configurator as administrator to delete.", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    exportPublicKey = (TElPGPPublicKey)cpublicKey;
                    if (exportPublicKey.SecretKey != null)
                    {
                        MessageBoxEx.Show(this, "You must delete this key from the private keys tab", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    LMKeyRing.RemovePublicKey(exportPublicKey, false);
                    LMKeyRing.Save(LMPublicKeyFile, LMSecretKeyFile, false);
                    ReloadKeys();
                }
            }
        }

       
        private void dataGridViewPublicKeys_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            bool rowSelected = false;
            // Buttons and menu items follow whether the current row is actually selected. Clicking
            // without a selected row disables them again.
            rowSelected = dataGridViewPublicKeys.CurrentRow != null && dataGridViewPublicKeys.CurrentRow.Selected;

            if (rowSelected)
            {
                buttonPublicKeyExport.Enabled = true;
                buttonPublicKeyRemove.Enabled = true;
                buttonDetails.Enabled = true;
                contextMenuStrip1.Enabled = true;
                showKeyFingerprintToolStripMenuItem.Enabled = true;
            }
            else
            {
                buttonPublicKeyExport.Enabled = false;
                buttonPublicKeyRemove.Enabled = false;
                contextMenuStrip1.Enabled = false;
                buttonDetails.Enabled = false;
                showKeyFingerprintToolStripMenuItem.Enabled = false;
            }
        }

        private void dataGridViewPrivateKeys_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            bool rowSelected = false;
            // Same enable and disable rule for the private-keys tab, which has Edit instead of
            // Details.
            rowSelected = dataGridViewPrivateKeys.CurrentRow != null && dataGridViewPrivateKeys.CurrentRow.Selected;

            if (rowSelected)
            {
                buttonPrivateKeyEdit.Enabled = true;
                buttonPrivateKeyExport.Enabled = true;
                buttonPrivateKeyRemove.Enabled = true;
                contextMenuStrip2.Enabled = true;
                showKeyFingerprintToolStripMenuItem1.Enabled = true;
            }
            else
            {
                buttonPrivateKeyEdit.Enabled = false;
                buttonPrivateKeyExport.Enabled = false;
                buttonPrivateKeyRemove.Enabled = false;
                contextMenuStrip2.Enabled = false;
                showKeyFingerprintToolStripMenuItem1.Enabled = false;
            }

            if (dataGridViewPrivateKeys.CurrentRow != null)
            {
                int index = dataGridViewPrivateKeys.CurrentRow.Index;
                Application.DoEvents();
                string isDefault = dataGridViewPrivateKeys.Rows[index].Cells[3].Value.ToString();
            }
         }

        /// <summary>
        /// Clears settings (passphrase) of a secret key.  Returns false if we can't clear it from the CU hive
        /// </summary>
        public static bool ClearSecretKeySettings(IConfigManager registry, string strProgramTitle, TElPGPSecretKey SecKey)
        {
            if (SecKey != null)
            {
                // clear registry entries made by SecureBlackbox wrapper
                for (int i = 0; i < SecKey.SubkeyCount; i++)
                {
                    // Deletes the setting named after each subkey's converted ID. These results
                    // are not checked.
                    string keyfp = PGPKeyManagement.ConvertKeyID(SecKey[i].KeyID());
                    registry.DeleteSetting(keyfp);
                }
                string fp = PGPKeyManagement.ConvertKeyID(SecKey.KeyID());
                // Only the primary key's result decides the return value. A successful delete
                // gives true. Otherwise a read that succeeds means the value is still there,
                // giving false, while a read that throws is taken as "not stored", giving true. A
                // null key also gives true.
                if (!registry.DeleteSetting(fp))
                {
                    try
                    {
                        string value = registry.Read<string>(fp);
                        return false;
                    }
                    catch
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        private void buttonPrivateKeyEdit_Click(object sender, EventArgs e)
        {
            DataGridViewRow row = dataGridViewPrivateKeys.CurrentRow;
            TElPGPSecretKey exportSecretKey = null;
            KeyData d = (KeyData)row.Tag;

            // Looks in the CU keyring first and then LM, so when both hold the key the CU copy is
            // edited.
            exportSecretKey = CUKeyRing.FindSecretKeyByFP(d.publicKey.KeyFP()) as TElPGPSecretKey;
            if (null == exportSecretKey)
                exportSecretKey = LMKeyRing.FindSecretKeyByFP(d.publicKey.KeyFP()) as TElPGPSecretKey;

            if (exportSecretKey == null)
            {
                MessageBoxEx.Show(this, "Could not locate key in keyrings.", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The edit dialog receives the secret key's public key. The grids are reloaded however
            // the dialog closes, so changes it saved appear.
            EditPGPKey editKey = new EditPGPKey(m_Registry, strProgramTitle, exportSecretKey.PublicKey);
            editKey.StartPosition = FormStartPosition.CenterParent;
            editKey.ShowDialog();
            ReloadKeys();           // Reload keys and display
        }

        // Perform validation on the keyname, which will become the default exported file name.
        private string getExportedKeyPrefix(string keyName)
        {
            // first get rid of email address
            int len = keyName.IndexOf('<');
            // Cuts the name just before the '<' and drops the character in front of it as well.
            // For example, "Key Name <mail>" becomes "Key Name". A '<' at index 0 is not cut here,
            // and the filter below strips it.
            if (len > 0)
                keyName = keyName.Remove(len - 1);

            // Characters that Windows rejects in file names, plus control characters below 32, are
            // dropped. For example, "A/B:C" becomes "ABC".
            string validationChars = "<>:\"\\/|?*";
            string newKeyName = "";

            foreach (var c in keyName)
            {
                // Check for special or non-printing character
                if (validationChars.IndexOf(c) == -1
                    && c > 31)
                    newKeyName += c;
            }

            keyName = newKeyName;

            // Handle situation where the entire keyname was special characters
            if (keyName.Length == 0)
                keyName = "exported_key";

            return keyName;
        }

        private void buttonPrivateKeyExport_Click(object sender, EventArgs e)
        {
            DataGridViewRow row = dataGridViewPrivateKeys.CurrentRow;
            TElPGPSecretKey exportKey = null;
            KeyData d = (KeyData)row.Tag;

            // Same CU-then-LM lookup as Edit. The secret key object is exported from whichever
            // keyring had it first.
            exportKey = CUKeyRing.FindSecretKeyByFP(d.publicKey.KeyFP()) as TElPGPSecretKey;
            if (null == exportKey)
                exportKey = LMKeyRing.FindSecretKeyByFP(d.publicKey.KeyFP()) as TElPGPSecretKey;

            if (exportKey == null)
            {
                MessageBoxEx.Show(this, "Could not locate key in keyrings.", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string initialExportFilename = getExportedKeyPrefix(GetKeyInfo(exportKey.PublicKey));

            ExportPGPKey export = new ExportPGPKey(m_Registry, strProgramTitle);
            export.StartPosition = FormStartPosition.CenterParent;
            export.ExportFilenamePrefix = initialExportFilename;
            if (export.ShowDialog() == DialogResult.OK)
            {
                string lastExportFolder = export.ExportFolder;
                initialExportFilename = export.ExportFilenamePrefix;
                bool exportAsciiArmored = export.DoNotArmor;

                string exportFilename;
                // Adds a backslash between the folder and the name only when the folder doesn't
                // already end with one.
                if (lastExportFolder[lastExportFolder.Length - 1] != '\\')
                    exportFilename = lastExportFolder + '\\' + initialExportFilename;
                else
                    exportFilename = lastExportFolder + initialExportFilename;

                string exportFilenamePUB;
                // Two names come from one prefix. For example, "Bob" gives "Bob.asc" for the
                // secret file and "Bob_pub.asc" for the public file, or ".pgp" when the dialog
                // flag is set.
                if (exportAsciiArmored)
                {
                    exportFilenamePUB = exportFilename + "_pub.pgp";
                    exportFilename += ".pgp";
                }
                else
                {
                    exportFilenamePUB = exportFilename + "_pub.asc";
                    exportFilename += ".asc";
                }

                try
                {
                    // A temporary keyring holding only this key is saved with secret-key
                    // signatures. Save needs a public file path as well, so the public file is
                    // written and then deleted, leaving only the secret-key file.
                    TElPGPKeyring PrivateKeyring = new TElPGPKeyring();
                    PrivateKeyring.AddSecretKey(exportKey);
                    PrivateKeyring.SaveSecretKeySignatures = true;
                    PrivateKeyring.Save(exportFilenamePUB, exportFilename, !exportAsciiArmored);
                    File.Delete(exportFilenamePUB);
                }
                catch (Exception ex)
                {
                    string errMsg = "Unable to save key to file.\r\nError: " + ex.Message;

                    MessageBoxEx.Show(this, errMsg, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                string Message = "Key successfully exported to:" + '\r' + '\n' +
                                 exportFilename;
                MessageBoxEx.Show(this, Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);

                // The extra warning dialog is shown only after a successful export.
                PGPExportWarningDialog pgpExportDlg = new PGPExportWarningDialog(m_Registry, d.publicKey);
                pgpExportDlg.StartPosition = FormStartPosition.CenterParent;
                pgpExportDlg.ShowDialog();
            }
        }

        private void buttonPrivateKeyRemove_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBoxEx.Show(this, "Are you sure you want to delete this key?", strProgramTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.No)
                return;

            DataGridViewRow row = dataGridViewPrivateKeys.CurrentRow;
            TElPGPSecretKey importedSecretKey = null;
            KeyData d = (KeyData)row.Tag;

            // Only the CU keyring is searched first. Its passphrase settings are cleared before
            // the key is removed, and if they can't be cleared the user is told but the key is
            // still removed.
            importedSecretKey = CUKeyRing.FindSecretKeyByFP(d.publicKey.KeyFP()) as TElPGPSecretKey;
            if (importedSecretKey != null)
            {

                // clear stored passphrase settings
                if (!ClearSecretKeySettings(m_Registry, strProgramTitle, importedSecretKey))
                {
                    string secretKey = "Key Passphrase stored in system-wide settings.  Run Configurator as administrator to delete.\r\n";
                    MessageBoxEx.Show(this, secretKey, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                CUKeyRing.RemovePublicKey(importedSecretKey.PublicKey, true);
                CUKeyRing.Save(CUPublicKeyFile, CUSecretKeyFile, false);
                ReloadKeys(); // Now that the key has been removed, reload the list.
            }
            else
            {
                // The LM keyring is only searched in admin scope. In user scope, or when neither
                // keyring has the key, the not-found message is shown.
                if (m_Registry.Scope == ConfigScope.admin)
                {
                    importedSecretKey = LMKeyRing.FindSecretKeyByFP(d.publicKey.KeyFP()) as TElPGPSecretKey;
                    if (importedSecretKey != null)
                    {

                        // clear stored passphrase settings
                        if (!ClearSecretKeySettings(m_Registry, strProgramTitle, importedSecretKey))
                        {
                            string secretKey = "Key Passphrase stored in system-wide settings.  Run Configurator as administrator to delete.\r\n";
                            MessageBoxEx.Show(this, secretKey, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        // Removes the key through its public key, saves the LM files and reloads.
                        // The return skips the not-found message below.
                        LMKeyRing.RemovePublicKey(importedSecretKey.PublicKey, true);
                        LMKeyRing.Save(LMPublicKeyFile, LMSecretKeyFile, false);
                        ReloadKeys(); // Now that the key has been removed, reload the list.
                        return;
                    }
                }
                string error = "Key not found on keyring!?!";
                MessageBoxEx.Show(this, error, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        // When the default key cell is clicked, store that key as the default.
        private void dataGridViewPrivateKeys_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Column 3 is the Default Key checkbox. Clicks on other columns don't change the
            // default.
            if (dataGridViewPrivateKeys.CurrentCell == null) return;
            int nColumnOrdinal = dataGridViewPrivateKeys.CurrentCell.ColumnIndex;

            if (nColumnOrdinal == 3)
            {
                int index = dataGridViewPrivateKeys.CurrentRow.Index;
                // The cell still holds the value from before this click. "False" means the user is
                // checking this row, so every other checked row is unchecked first.
                string isDefault = dataGridViewPrivateKeys.Rows[index].Cells[3].Value.ToString();
                string keyToUse = dataGridViewPrivateKeys.Rows[index].Cells[2].Value.ToString();
                if (isDefault == "False")
                {

                    for (int i = 0; i < dataGridViewPrivateKeys.RowCount; i++)
                    {
                        if (dataGridViewPrivateKeys.Rows[i].Cells[3].Value.ToString() == "True")
                        {
                            dataGridViewPrivateKeys.Rows[i].Cells[3].Value = "False";
                        }
                    }
                }
                // The row's 16-character Key ID is stored as the default in both cases, including
                // when an already checked box is clicked.
                m_Registry.Write("", keyToUse);
            }
        }
        
        // Show the fingerprint associated with a key
        private void showKeyFingerprintToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataGridViewRow row;
            // Both context menus share this handler. Tab 0 uses the public grid and any other tab
            // uses the private grid.
            if (tabControl1.SelectedIndex == 0)
            {
                row = dataGridViewPublicKeys.CurrentRow;
            }
            else
            {
                row = dataGridViewPrivateKeys.CurrentRow;

            }

            KeyData d = (KeyData)row.Tag;

            // The primary fingerprint comes first, then one "Sub key:" line per subkey.
            string fp = PGPKeyManagement.ConvertKeyID(d.publicKey.KeyFP());
            for (int x = 0; x < d.publicKey.SubkeyCount; x++)
            {
                fp += Environment.NewLine + "Sub key:" + PGPKeyManagement.ConvertKeyID(d.publicKey[x].KeyFP());
            }

            KeyFingerprint fingerprint = new KeyFingerprint(fp);
            fingerprint.StartPosition = FormStartPosition.CenterParent;
            fingerprint.ShowDialog();

        }

        private void buttonDetails_Click(object sender, EventArgs e)
        {
            DataGridViewRow row;
            // Uses the same tab rule as the fingerprint menu to pick the grid.
            if (tabControl1.SelectedIndex == 0)
            {
                row = dataGridViewPublicKeys.CurrentRow;
            }
            else
            {
                row = dataGridViewPrivateKeys.CurrentRow;

            }


            KeyData d = (KeyData)row.Tag;
            string text = this.KeyDetails(d.publicKey);
            for (int x = 0; x < d.publicKey.SubkeyCount; x++)
            {
                // Subkeys are numbered from 1. For example, two subkeys add "Sub key 1: ..." and
                // "Sub key 2: ..." on new lines.
                text += string.Format("{0}Sub key {1}: {2}", Environment.NewLine, x + 1, KeyDetails(d.publicKey[x]));
            }
            MessageBox.Show(this,text, d.name);
        }

        private string KeyDetails(TElPGPCustomPublicKey key)
        {
            string text = "fingerprint {0}\r\n  {1} {2} bits {3}, created {4}";
            // Produces two lines. For example, an RSA key of 2048 bits using hash 8 reads
            // "fingerprint <fp>" and then "  RSA 2048 bits SHA256, created <timestamp>".
            return string.Format(text, PGPKeyManagement.ConvertKeyID(key.KeyFP()), KeyAlgo(key.PublicKeyAlgorithm), key.BitsInKey, HashAlgo(key.KeyHashAlgorithm), key.Timestamp);
        }

        /// <summary>
        /// Maps OpenPGP hash algorithm numbers to names, with -1 giving an empty string. Any other
        /// value is shown as its number.
        /// </summary>
        private string HashAlgo(int p)
        {
            switch (p)
            {
                case 1:
                    return "MD5";
                case 3:
                    return "RIPEMD160";
                case 2:
                    return "SHA1";
                case 11:
                    return "SHA224";
                case 8:
                    return "SHA256";
                case 9:
                    return "SHA384";
                case 10:
                    return "SHA512";
                // With -1 the details line reads "2048 bits , created ...", leaving a gap where
                // the hash name would be.
                case -1:
                    return "";
                default:
                    return p.ToString();
            }
        }

        /// <summary>
        /// Maps OpenPGP public-key algorithm numbers to names. Unlisted algorithms are shown as their number.
        /// </summary>
        private string KeyAlgo(int p)
        {
            switch (p)
            {
                case 1:
                    return "RSA";
                case 2:
                    return "RSA_ENCRYPT";
                case 3:
                    return "RSA_SIGN";
                case 16:
                    return "ELGAMAL_ENCRYPT";
                case 17:
                    return "DSA";
                case 20:
                    return "ELGAMAL";
                // For example, an algorithm number of 19 is shown as "19".
                default:
                    return p.ToString();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The base call disposes the child controls. The components container is disposed only
            // when it has been set.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds two tabs. The public tab has a read-only grid with Expiration, Key Name and Key
        /// ID columns. The private grid adds a Default Key checkbox at column index 3, which the
        /// CellContentClick handler depends on, and it is left editable so that checkbox can
        /// change. Every action button, context menu and menu item starts disabled until a row is
        /// selected. Both "Show Key Fingerprint" items share one Click handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridViewPublicKeys = new DataGridView();
            this.Date_Column = new DataGridViewTextBoxColumn();
            this.KeyName_Column = new DataGridViewTextBoxColumn();
            this.KeyID_Column = new DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new ContextMenuStrip();
            this.showKeyFingerprintToolStripMenuItem = new ToolStripMenuItem();
            this.buttonPublicKeyExport = new Button();
            this.buttonPublicKeyRemove = new Button();
            this.RoboHelp = new HelpProvider();
            this.dataGridViewPrivateKeys = new DataGridView();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.PrivateKeyID_Column = new DataGridViewTextBoxColumn();
            this.PrivateDefaultKey_Column = new DataGridViewCheckBoxColumn();
            this.contextMenuStrip2 = new ContextMenuStrip();
            this.showKeyFingerprintToolStripMenuItem1 = new ToolStripMenuItem();
            this.buttonPrivateKeyEdit = new Button();
            this.buttonPrivateKeyExport = new Button();
            this.buttonPrivateKeyRemove = new Button();
            this.buttonDetails = new Button();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            ((ISupportInitialize)(this.dataGridViewPublicKeys)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            ((ISupportInitialize)(this.dataGridViewPrivateKeys)).BeginInit();
            this.contextMenuStrip2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridViewPublicKeys
            // 
            this.dataGridViewPublicKeys.AllowUserToAddRows = false;
            this.dataGridViewPublicKeys.AllowUserToDeleteRows = false;
            this.dataGridViewPublicKeys.AllowUserToResizeRows = false;
            this.dataGridViewPublicKeys.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dataGridViewPublicKeys.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewPublicKeys.BackgroundColor = SystemColors.Window;
            this.dataGridViewPublicKeys.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewPublicKeys.Columns.AddRange(new DataGridViewColumn[] {
                this.Date_Column,
                this.KeyName_Column,
                this.KeyID_Column});
            this.dataGridViewPublicKeys.ContextMenuStrip = this.contextMenuStrip1;
            this.RoboHelp.SetHelpKeyword(this.dataGridViewPublicKeys, "Cfg_Configure_PGP_Manage_Keys.htm");
            this.RoboHelp.SetHelpNavigator(this.dataGridViewPublicKeys, HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.dataGridViewPublicKeys, "Manage Keys: Key List - This window displays information about keys that you have on the currently selected keyring.");
            this.dataGridViewPublicKeys.Location = new Point(2, 0);
            this.dataGridViewPublicKeys.Margin = new Padding(2, 5, 2, 5);
            this.dataGridViewPublicKeys.MultiSelect = false;
            this.dataGridViewPublicKeys.Name = "dataGridViewPublicKeys";
            this.dataGridViewPublicKeys.ReadOnly = true;
            this.dataGridViewPublicKeys.RowHeadersVisible = false;
            this.dataGridViewPublicKeys.ScrollBars = ScrollBars.Vertical;
            this.dataGridViewPublicKeys.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewPublicKeys.ShowCellErrors = false;
            this.RoboHelp.SetShowHelp(this.dataGridViewPublicKeys, true);
            this.dataGridViewPublicKeys.ShowRowErrors = false;
            this.dataGridViewPublicKeys.Size = new Size(356, 120);
            this.dataGridViewPublicKeys.TabIndex = 57;
            this.dataGridViewPublicKeys.CellClick += new DataGridViewCellEventHandler(this.dataGridViewPublicKeys_CellClick);
            // 
            // Date_Column
            // 
            this.Date_Column.FillWeight = 65.98986F;
            this.Date_Column.HeaderText = "Expiration";
            this.Date_Column.MinimumWidth = 65;
            this.Date_Column.Name = "Date_Column";
            this.Date_Column.ReadOnly = true;
            this.Date_Column.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // KeyName_Column
            // 
            this.KeyName_Column.FillWeight = 134.0101F;
            this.KeyName_Column.HeaderText = "Key Name";
            this.KeyName_Column.MinimumWidth = 65;
            this.KeyName_Column.Name = "KeyName_Column";
            this.KeyName_Column.ReadOnly = true;
            this.KeyName_Column.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // KeyID_Column
            // 
            this.KeyID_Column.HeaderText = "Key ID";
            this.KeyID_Column.MinimumWidth = 65;
            this.KeyID_Column.Name = "KeyID_Column";
            this.KeyID_Column.ReadOnly = true;
            this.KeyID_Column.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Enabled = false;
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.showKeyFingerprintToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.ShowImageMargin = false;
            this.contextMenuStrip1.Size = new Size(152, 26);
            // 
            // showKeyFingerprintToolStripMenuItem
            // 
            this.showKeyFingerprintToolStripMenuItem.Enabled = false;
            this.showKeyFingerprintToolStripMenuItem.Name = "showKeyFingerprintToolStripMenuItem";
            this.showKeyFingerprintToolStripMenuItem.Size = new Size(151, 22);
            this.showKeyFingerprintToolStripMenuItem.Text = "Show Key Fingerprint";
            this.showKeyFingerprintToolStripMenuItem.Click += new EventHandler(this.showKeyFingerprintToolStripMenuItem_Click);
            // 
            // buttonPublicKeyExport
            // 
            this.buttonPublicKeyExport.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonPublicKeyExport.Enabled = false;
            this.RoboHelp.SetHelpNavigator(this.buttonPublicKeyExport, HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.buttonPublicKeyExport, "Manage Keys: Export - Click this button to export the highlighted key to a specified file name. Keys may be exported in ASCII armored format if so desired. ");
            this.buttonPublicKeyExport.Location = new Point(4, 144);
            this.buttonPublicKeyExport.Margin = new Padding(2, 5, 2, 5);
            this.buttonPublicKeyExport.Name = "buttonPublicKeyExport";
            this.RoboHelp.SetShowHelp(this.buttonPublicKeyExport, true);
            this.buttonPublicKeyExport.Size = new Size(75, 44);
            this.buttonPublicKeyExport.TabIndex = 54;
            this.buttonPublicKeyExport.Text = "Export...";
            this.buttonPublicKeyExport.Click += new EventHandler(this.buttonPublicKeyExport_Click);
            // 
            // buttonPublicKeyRemove
            // 
            this.buttonPublicKeyRemove.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonPublicKeyRemove.Enabled = false;
            this.RoboHelp.SetHelpNavigator(this.buttonPublicKeyRemove, HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.buttonPublicKeyRemove, "Manage Keys: Remove - Click this button to remove the highlighted key, either a public or public/private pair, from your Robo-FTP keyring. ");
            this.buttonPublicKeyRemove.Location = new Point(278, 144);
            this.buttonPublicKeyRemove.Margin = new Padding(2, 5, 2, 5);
            this.buttonPublicKeyRemove.Name = "buttonPublicKeyRemove";
            this.RoboHelp.SetShowHelp(this.buttonPublicKeyRemove, true);
            this.buttonPublicKeyRemove.Size = new Size(75, 44);
            this.buttonPublicKeyRemove.TabIndex = 55;
            this.buttonPublicKeyRemove.Text = "Remove";
            this.buttonPublicKeyRemove.Click += new EventHandler(this.buttonPublicKeyRemove_Click);
            // 
            // RoboHelp
            // 
            this.RoboHelp.HelpNamespace = "";
            // 
            // dataGridViewPrivateKeys
            // 
            this.dataGridViewPrivateKeys.AllowUserToAddRows = false;
            this.dataGridViewPrivateKeys.AllowUserToDeleteRows = false;
            this.dataGridViewPrivateKeys.AllowUserToResizeRows = false;
            this.dataGridViewPrivateKeys.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dataGridViewPrivateKeys.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewPrivateKeys.BackgroundColor = SystemColors.Window;
            this.dataGridViewPrivateKeys.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewPrivateKeys.Columns.AddRange(new DataGridViewColumn[] {
                this.dataGridViewTextBoxColumn1,
                this.dataGridViewTextBoxColumn2,
                this.PrivateKeyID_Column,
                this.PrivateDefaultKey_Column});
            this.dataGridViewPrivateKeys.ContextMenuStrip = this.contextMenuStrip2;
            this.RoboHelp.SetHelpKeyword(this.dataGridViewPrivateKeys, "Cfg_Configure_PGP_Manage_Keys.htm");
            this.RoboHelp.SetHelpNavigator(this.dataGridViewPrivateKeys, HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.dataGridViewPrivateKeys, "Manage Keys: Key List - This window displays information about keys that you have on the currently selected keyring.");
            this.dataGridViewPrivateKeys.Location = new Point(2, 0);
            this.dataGridViewPrivateKeys.Margin = new Padding(2, 5, 2, 5);
            this.dataGridViewPrivateKeys.MultiSelect = false;
            this.dataGridViewPrivateKeys.Name = "dataGridViewPrivateKeys";
            this.dataGridViewPrivateKeys.RowHeadersVisible = false;
            this.dataGridViewPrivateKeys.ScrollBars = ScrollBars.Vertical;
            this.dataGridViewPrivateKeys.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewPrivateKeys.ShowCellErrors = false;
            this.RoboHelp.SetShowHelp(this.dataGridViewPrivateKeys, true);
            this.dataGridViewPrivateKeys.ShowRowErrors = false;
            this.dataGridViewPrivateKeys.Size = new Size(356, 587);
            this.dataGridViewPrivateKeys.TabIndex = 58;
            this.dataGridViewPrivateKeys.CellClick += new DataGridViewCellEventHandler(this.dataGridViewPrivateKeys_CellClick);
            this.dataGridViewPrivateKeys.CellContentClick += new DataGridViewCellEventHandler(this.dataGridViewPrivateKeys_CellContentClick);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.HeaderText = "Expiration";
            this.dataGridViewTextBoxColumn1.MinimumWidth = 65;
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.HeaderText = "Key Name";
            this.dataGridViewTextBoxColumn2.MinimumWidth = 65;
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // PrivateKeyID_Column
            // 
            this.PrivateKeyID_Column.FillWeight = 99.49239F;
            this.PrivateKeyID_Column.HeaderText = "Key ID";
            this.PrivateKeyID_Column.MinimumWidth = 65;
            this.PrivateKeyID_Column.Name = "PrivateKeyID_Column";
            this.PrivateKeyID_Column.ReadOnly = true;
            this.PrivateKeyID_Column.Resizable = DataGridViewTriState.False;
            this.PrivateKeyID_Column.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // PrivateDefaultKey_Column
            // 
            this.PrivateDefaultKey_Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.PrivateDefaultKey_Column.HeaderText = "Default Key";
            this.PrivateDefaultKey_Column.MinimumWidth = 77;
            this.PrivateDefaultKey_Column.Name = "PrivateDefaultKey_Column";
            this.PrivateDefaultKey_Column.Resizable = DataGridViewTriState.False;
            this.PrivateDefaultKey_Column.Width = 77;
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Enabled = false;
            this.contextMenuStrip2.Items.AddRange(new ToolStripItem[] {
                this.showKeyFingerprintToolStripMenuItem1});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.ShowImageMargin = false;
            this.contextMenuStrip2.Size = new Size(152, 26);
            // 
            // showKeyFingerprintToolStripMenuItem1
            // 
            this.showKeyFingerprintToolStripMenuItem1.Enabled = false;
            this.showKeyFingerprintToolStripMenuItem1.Name = "showKeyFingerprintToolStripMenuItem1";
            this.showKeyFingerprintToolStripMenuItem1.Size = new Size(151, 22);
            this.showKeyFingerprintToolStripMenuItem1.Text = "Show Key Fingerprint";
            this.showKeyFingerprintToolStripMenuItem1.Click += new EventHandler(this.showKeyFingerprintToolStripMenuItem_Click);
            // 
            // buttonPrivateKeyEdit
            // 
            this.buttonPrivateKeyEdit.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonPrivateKeyEdit.Enabled = false;
            this.RoboHelp.SetHelpNavigator(this.buttonPrivateKeyEdit, HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.buttonPrivateKeyEdit, "Manage Keys: Edit passphrase or default. ");
            this.buttonPrivateKeyEdit.Location = new Point(4, 611);
            this.buttonPrivateKeyEdit.Margin = new Padding(2, 5, 2, 5);
            this.buttonPrivateKeyEdit.Name = "buttonPrivateKeyEdit";
            this.RoboHelp.SetShowHelp(this.buttonPrivateKeyEdit, true);
            this.buttonPrivateKeyEdit.Size = new Size(75, 44);
            this.buttonPrivateKeyEdit.TabIndex = 59;
            this.buttonPrivateKeyEdit.Text = "Edit";
            this.buttonPrivateKeyEdit.Click += new EventHandler(this.buttonPrivateKeyEdit_Click);
            // 
            // buttonPrivateKeyExport
            // 
            this.buttonPrivateKeyExport.Anchor = AnchorStyles.Bottom;
            this.buttonPrivateKeyExport.Enabled = false;
            this.RoboHelp.SetHelpNavigator(this.buttonPrivateKeyExport, HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.buttonPrivateKeyExport, "Manage Keys: Export - Click this button to export the highlighted key to a specified file name. Keys may be exported in ASCII armored format if so desired. ");
            this.buttonPrivateKeyExport.Location = new Point(143, 611);
            this.buttonPrivateKeyExport.Margin = new Padding(2, 5, 2, 5);
            this.buttonPrivateKeyExport.Name = "buttonPrivateKeyExport";
            this.RoboHelp.SetShowHelp(this.buttonPrivateKeyExport, true);
            this.buttonPrivateKeyExport.Size = new Size(75, 44);
            this.buttonPrivateKeyExport.TabIndex = 60;
            this.buttonPrivateKeyExport.Text = "Export";
            this.buttonPrivateKeyExport.Click += new EventHandler(this.buttonPrivateKeyExport_Click);
            // 
            // buttonPrivateKeyRemove
            // 
            this.buttonPrivateKeyRemove.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonPrivateKeyRemove.Enabled = false;
            this.RoboHelp.SetHelpNavigator(this.buttonPrivateKeyRemove, HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.buttonPrivateKeyRemove, "Manage Keys: Remove - Click this button to remove the highlighted key, either a public or public/private pair, from your Robo-FTP keyring. ");
            this.buttonPrivateKeyRemove.Location = new Point(280, 611);
            this.buttonPrivateKeyRemove.Margin = new Padding(2, 5, 2, 5);
            this.buttonPrivateKeyRemove.Name = "buttonPrivateKeyRemove";
            this.RoboHelp.SetShowHelp(this.buttonPrivateKeyRemove, true);
            this.buttonPrivateKeyRemove.Size = new Size(75, 44);
            this.buttonPrivateKeyRemove.TabIndex = 62;
            this.buttonPrivateKeyRemove.Text = "Remove";
            this.buttonPrivateKeyRemove.Click += new EventHandler(this.buttonPrivateKeyRemove_Click);
            // 
            // buttonDetails
            // 
            this.buttonDetails.Anchor = AnchorStyles.Bottom;
            this.buttonDetails.Enabled = false;
            this.RoboHelp.SetHelpNavigator(this.buttonDetails, HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.buttonDetails, "Manage Keys: Export - Click this button to export the highlighted key to a specified file name. Keys may be exported in ASCII armored format if so desired. ");
            this.buttonDetails.Location = new Point(143, 144);
            this.buttonDetails.Margin = new Padding(2, 5, 2, 5);
            this.buttonDetails.Name = "buttonDetails";
            this.RoboHelp.SetShowHelp(this.buttonDetails, true);
            this.buttonDetails.Size = new Size(75, 44);
            this.buttonDetails.TabIndex = 59;
            this.buttonDetails.Text = "Details...";
            this.buttonDetails.Click += new EventHandler(this.buttonDetails_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Location = new Point(0, 0);
            this.tabControl1.Margin = new Padding(2, 5, 2, 5);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(363, 243);
            this.tabControl1.TabIndex = 58;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.buttonDetails);
            this.tabPage1.Controls.Add(this.buttonPublicKeyExport);
            this.tabPage1.Controls.Add(this.buttonPublicKeyRemove);
            this.tabPage1.Controls.Add(this.dataGridViewPublicKeys);
            this.tabPage1.Location = new Point(4, 22);
            this.tabPage1.Margin = new Padding(2, 5, 2, 5);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(2, 5, 2, 5);
            this.tabPage1.Size = new Size(355, 217);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Public Keys";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.buttonPrivateKeyRemove);
            this.tabPage2.Controls.Add(this.buttonPrivateKeyEdit);
            this.tabPage2.Controls.Add(this.buttonPrivateKeyExport);
            this.tabPage2.Controls.Add(this.dataGridViewPrivateKeys);
            this.tabPage2.Location = new Point(4, 22);
            this.tabPage2.Margin = new Padding(2, 5, 2, 5);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(2, 5, 2, 5);
            this.tabPage2.Size = new Size(355, 684);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Private Keys";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // ManagePGPKeys
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tabControl1);
            this.Margin = new Padding(2, 5, 2, 5);
            this.Name = "ManagePGPKeys";
            this.Size = new Size(363, 243);
            ((ISupportInitialize)(this.dataGridViewPublicKeys)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            ((ISupportInitialize)(this.dataGridViewPrivateKeys)).EndInit();
            this.contextMenuStrip2.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// A struct, so it is copied by value into the dictionaries and row Tags. Date holds either
        /// the short expiry date or "Never", and name is null when the key has no first user ID.
        /// </summary>
        public struct KeyData
        {
            public TElPGPPublicKey publicKey;
            public string date;
            public string name;
        }

    }
}
