/*
 * Edits one account that may exist on the FTP server (Servers[1]), the SFTP server (Servers[2]) or
 * both, and offers static helpers that look up, add and fill accounts. Loading picks the account
 * by its 1-based index, preferring the FTP copy, and copies its fields into the controls. Public
 * keys are held in a scratch account, and shares sit in list rows whose Tag carries expiry and
 * permissions. Authentication is stored as one UserAuth value, which is split on load into a list
 * entry plus the bothRequired flag and rebuilt by SelectedAuth. On OK the entries are checked and
 * SaveUser writes the same values into each ticked server's account. Unticked servers lose the
 * account, both configurations are saved and Administration.Sync is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using RoboFTPServer;

namespace RoboServerConsole
{
    /// <summary>
    /// Adds or edits one user account on the FTP server, the SFTP server or both: name, password,
    /// authentication, home folder, expiry, lock-out, transfer rate, SSH public keys, virtual
    /// folders, event scripts and shared folders. Nothing reaches the servers before OK.
    /// </summary>
    public partial class UserSettings : Form
    {
        // The authentication kinds offered, in the order of comboBoxAuth's items. With public
        // keys, Password and Windows account become their "either"/"both" forms.
        private const int AUTH_PASSWORD = 0;
        private const int AUTH_NTLM = 1;
        private const int AUTH_NTLMGROUP = 2;
        private const int AUTH_CERT = 3;
        private const int AUTH_ANONYMOUS = 4;

        // 1-based positions in Servers[1].Users and Servers[2].Users; 0 = not on that server.
        private int ftpUserIndex;
        private int sftpUserIndex;
        private RSUserConfig crsUserConfig;
        // Holds the public keys while the dialog is open; the accounts get them on OK.
        private RSUserConfig scratchUser = new RSUserConfig();
        /// <summary>
        /// Whether public keys must be given together with the other credential. LoadAuth reads it
        /// from the stored Auth, and the keys dialog replaces it on its OK. SelectedAuth uses it
        /// only when at least one key is present.
        /// </summary>
        private bool bothRequired;

        /// <summary>
        /// (0, 0) adds a new user.
        /// </summary>
        public UserSettings(int ftpUserIndex, int sftpUserIndex)
        {
            InitializeComponent();
            // Only the indexes are kept, not the accounts; loading and saving each build their own
            // RSGlobalConfig and look the accounts up by these indexes.
            this.ftpUserIndex = ftpUserIndex;
            this.sftpUserIndex = sftpUserIndex;
        }

        /// <summary>
        /// Users.FTP_ONLY, Users.SFTP_ONLY or Users.BOTH.
        /// </summary>
        public int ServerType
        {
            get
            {
                // Each ticked box adds its flag; with neither ticked the result is 0, which
                // buttonOK_Click refuses before anything is written.
                return (checkBoxFTP.Checked ? Users.FTP_ONLY : 0) | (checkBoxSFTP.Checked ? Users.SFTP_ONLY : 0);
            }
        }

        /// <summary>
        /// After OK: the saved account, the FTP server's one when the user is on both.
        /// </summary>
        public RSUserConfig CRSUserConfig
        {
            get { return crsUserConfig; }
        }

        public string UserName
        {
            // Trimmed the same way buttonOK_Click trims the name it saves.
            get { return textBoxUserName.Text.Trim(); }
        }

        #region Server accounts
        /// <summary>
        /// The account named so on the server, or null.
        /// </summary>
        internal static RSUserConfig FindUser(RSServerConfig server, string name)
        {
            // Scans in list order and returns the first match; the == comparison is ordinal and
            // case-sensitive, so "Bob" and "bob" count as different accounts.
            foreach (RSUserConfig user in server.Users)
            {
                if (user.Name == name)
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>
        /// True when the FTP or the SFTP server has an account of this name.
        /// </summary>
        public static bool UserExists(string name)
        {
            // Uses its own RSGlobalConfig instance and checks the FTP server first, then the SFTP
            // server.
            RSGlobalConfig rsGlobalConfig = new RSGlobalConfig();
            return FindUser(rsGlobalConfig.Servers[1], name) != null || FindUser(rsGlobalConfig.Servers[2], name) != null;
        }

        /// <summary>
        /// Adds the account a config-sync master logs on with (see Administration.PushConfigToSlave):
        /// the slave ID as name, the reversed ID as password, the ProgramData folder as home.
        /// </summary>
        public static void AddSlaveUser(string slaveId)
        {
            RSGlobalConfig rsGlobalConfig = new RSGlobalConfig();
            RSServerConfig ftpServer = rsGlobalConfig.Servers[1];
            // The password is the ID's characters in reverse order, e.g. an ID of "ab12" gives
            // "21ba".
            char[] chars = slaveId.ToCharArray();
            Array.Reverse(chars);

            RSUserConfig user = new RSUserConfig();
            user.Name = slaveId;
            user.Password = new string(chars);
            user.Auth = UserAuth.AuthPassword;
            user.Home = Path.Combine(rsGlobalConfig.InstallDir, "ProgramData");
            // Only the FTP server gets this account, and it is saved at once, without the
            // duplicate-name check that the dialog's OK makes.
            ftpServer.Users.Add(user);
            ftpServer.SaveConfig();
        }

        /// <summary>
        /// Reads the user (the first CN) and the domain (the first DC) out of an LDAP path, e.g.
        /// "LDAP://server/CN=Doe\, Jane,OU=Staff,DC=corp,DC=example,DC=com" gives "Doe, Jane" and
        /// "corp". False, with both left as they were, when either is missing.
        /// </summary>
        public static bool parseLDAP(string path, ref string domain, ref string user)
        {
            // The scheme is dropped first so that its slashes are not taken for the server
            // separator.
            string dn = path.StartsWith("LDAP://") ? path.Substring(7) : path;
            int slash = dn.IndexOf('/');
            // A leading server part ends at the first slash, but only when that slash comes before
            // the first '='. In the example, "server/CN=..." has its slash at 6 and '=' at 9, so
            // "server/" is removed. A path with no '=' gives -1 and keeps its slash.
            if (slash >= 0 && dn.IndexOf('=') > slash)
            {
                dn = dn.Substring(slash + 1);
            }
            string cn = "", dc = "";
            // Splits on commas that have no backslash before them, so "CN=Doe\, Jane" stays one
            // part while the commas between parts separate.
            foreach (string part in Regex.Split(dn, @"(?<!\\),"))
            {
                string rdn = part.Trim();
                // Prefixes match in any letter case. Only the first CN and the first DC are taken,
                // so in the example "DC=example" and "DC=com" are ignored.
                if (cn.Length == 0 && rdn.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
                {
                    // Only escaped commas are turned back into plain commas; other backslash
                    // escapes stay as written.
                    cn = rdn.Substring(3).Replace(@"\,", ",");
                }
                else if (dc.Length == 0 && rdn.StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                {
                    dc = rdn.Substring(3);
                }
            }
            // Both parts are required, e.g. "CN=Jane,OU=Staff" has no DC and returns false.
            if (cn.Length == 0 || dc.Length == 0)
            {
                return false;
            }
            domain = dc;
            user = cn;
            return true;
        }

        /// <summary>
        /// Replaces the account's virtual folders with the grid's.
        /// </summary>
        internal static void SetVirtualFolders(RSUserConfig user, IList<VirtualFoldersCtrl.VirtualFolderItem> items)
        {
            // Clearing first means rows deleted in the grid also disappear from the account, and
            // an empty grid leaves it with no virtual folders.
            user.VirtualFolders.Clear();
            foreach (VirtualFoldersCtrl.VirtualFolderItem item in items)
            {
                RSVirtualFolder folder = new RSVirtualFolder();
                folder.Name = item.Name;
                folder.Relative = item.Relative;
                folder.Resolved = item.Resolved;
                folder.Permissions = item.Permissions;
                user.VirtualFolders.Add(folder);
            }
        }
        #endregion

        private void UserSettings_Load(object sender, EventArgs e)
        {
            try
            {
                RSGlobalConfig rsGlobalConfig = new RSGlobalConfig();
                RSUserConfig user = null;
                // When the account is on both servers, the FTP copy is shown. SaveUser then writes
                // the same values to both, so fields that differed on the SFTP copy take the FTP
                // values on OK.
                if (ftpUserIndex > 0)
                {
                    user = rsGlobalConfig.Servers[1].Users[ftpUserIndex];
                }
                else if (sftpUserIndex > 0)
                {
                    user = rsGlobalConfig.Servers[2].Users[sftpUserIndex];
                }

                if (user == null)
                {
                    // A new user starts on both servers with password logon.
                    checkBoxFTP.Checked = checkBoxSFTP.Checked = true;
                    comboBoxAuth.SelectedIndex = AUTH_PASSWORD;
                    // A new user's event scripts start from the blank scratch account rather than
                    // from any server account.
                    serverEventScripts1.LoadConfig(scratchUser);
                }
                else
                {
                    Text = "User Settings - " + user.Name;
                    checkBoxFTP.Checked = ftpUserIndex > 0;
                    checkBoxSFTP.Checked = sftpUserIndex > 0;
                    textBoxUserName.Text = user.Name;
                    // The password boxes start empty, and SaveUser writes a password only when one
                    // is typed.
                    toolTip1.SetToolTip(textBoxPassword, "Leave blank to keep the current password.");
                    textBoxDomain.Text = user.Domain;
                    textBoxHome.Text = user.Home;
                    numericUpDownMaxTransferRate.Value = user.MaxTransferRate;
                    // An empty string means no expiry. Otherwise the yyyy-MM-dd text that SaveUser
                    // writes is parsed back by Convert.ToDateTime with the current culture.
                    if (user.ExpirationDate.Length > 0)
                    {
                        checkBoxExpires.Checked = true;
                        dateTimePickerExpires.Value = Convert.ToDateTime(user.ExpirationDate);
                    }
                    checkBoxLockedOut.Checked = user.LockedOut;
                    LoadAuth(user.Auth);
                    // The keys are copied into the scratch account so the keys dialog works on
                    // that list; the server accounts receive them only in SaveUser.
                    foreach (string key in user.PublicKeys)
                    {
                        scratchUser.PublicKeys.Add(key);
                    }
                    foreach (IRSVirtualFolder folder in user.VirtualFolders)
                    {
                        virtualFoldersCtrl1.Items.Add(new VirtualFoldersCtrl.VirtualFolderItem(folder));
                    }
                    serverEventScripts1.LoadConfig(user);
                    foreach (RSFolderShare share in user.Shares)
                    {
                        // Goes through AddShareRow so each row is keyed by its path and carries
                        // the Tag that editing and saving cast back.
                        AddShareRow(share.Path, share.Expires, share.Permissions);
                    }
                }
                // Runs for new and existing users alike, after any keys have been copied in.
                UpdatePublicKeysLabel();
            }
            catch (Exception exception)
            {
                Program.HandleException(exception, "Could not load user data.");
            }
        }

        #region Authentication
        private void LoadAuth(UserAuth auth)
        {
            // Only the three Both kinds mean the keys and the other credential are needed
            // together; the Either and plain kinds leave the flag false.
            bothRequired = (auth == UserAuth.AuthBoth || auth == UserAuth.AuthBothNTLM || auth == UserAuth.AuthBothNTLMGroup);
            // Several stored kinds fall onto one list entry. AuthEitherNTLM and AuthBothNTLM both
            // show as the Windows account entry, and AuthEither, AuthBoth and AuthPassword fall to
            // the default. SelectedAuth rebuilds the exact kind from the keys and bothRequired.
            switch (auth)
            {
                case UserAuth.AuthNTLM:
                case UserAuth.AuthEitherNTLM:
                case UserAuth.AuthBothNTLM:
                    comboBoxAuth.SelectedIndex = AUTH_NTLM;
                    break;
                case UserAuth.AuthNTLMGroup:
                case UserAuth.AuthBothNTLMGroup:
                    comboBoxAuth.SelectedIndex = AUTH_NTLMGROUP;
                    break;
                case UserAuth.AuthCert:
                    comboBoxAuth.SelectedIndex = AUTH_CERT;
                    break;
                case UserAuth.AuthAnonymous:
                    comboBoxAuth.SelectedIndex = AUTH_ANONYMOUS;
                    break;
                default:
                    comboBoxAuth.SelectedIndex = AUTH_PASSWORD;
                    break;
            }
        }

        /// <summary>
        /// The kind chosen, combined with the public keys and their "both required" choice.
        /// </summary>
        private UserAuth SelectedAuth()
        {
            // Worked cases: Windows account with two keys and bothRequired false gives
            // AuthEitherNTLM. Windows group with keys gives AuthBothNTLMGroup only when both are
            // required; otherwise it gives AuthNTLMGroup, because there is no Either form for
            // groups. Certificate and anonymous ignore the keys.
            bool keys = PublicKeyCount() > 0;
            switch (comboBoxAuth.SelectedIndex)
            {
                case AUTH_NTLM:
                    return !keys ? UserAuth.AuthNTLM : (bothRequired ? UserAuth.AuthBothNTLM : UserAuth.AuthEitherNTLM);
                case AUTH_NTLMGROUP:
                    return (keys && bothRequired) ? UserAuth.AuthBothNTLMGroup : UserAuth.AuthNTLMGroup;
                case AUTH_CERT:
                    return UserAuth.AuthCert;
                case AUTH_ANONYMOUS:
                    return UserAuth.AuthAnonymous;
                default:
                    return !keys ? UserAuth.AuthPassword : (bothRequired ? UserAuth.AuthBoth : UserAuth.AuthEither);
            }
        }

        private void comboBoxAuth_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The password is kept by this server only for password logon; Windows checks the
            // others, and the domain names where.
            bool password = comboBoxAuth.SelectedIndex == AUTH_PASSWORD;
            bool windows = comboBoxAuth.SelectedIndex == AUTH_NTLM || comboBoxAuth.SelectedIndex == AUTH_NTLMGROUP;
            // Disabled password boxes make SaveUser skip the password, so picking another kind
            // keeps whatever password the account already has.
            textBoxPassword.Enabled = textBoxVerify.Enabled = password;
            // The box is enabled only for Windows logon, but SaveUser stores its text for every
            // kind.
            textBoxDomain.Enabled = windows;
        }

        private int PublicKeyCount()
        {
            // Counts by enumerating the scratch list; 0 keys makes SelectedAuth treat keys as
            // unused.
            int count = 0;
            foreach (string key in scratchUser.PublicKeys)
            {
                count++;
            }
            return count;
        }

        private void UpdatePublicKeysLabel()
        {
            labelPublicKeys.Text = PublicKeyCount() + " public key(s)";
        }

        private void buttonPublicKeys_Click(object sender, EventArgs e)
        {
            // Hands over the scratch key list and passes whether the Windows group entry is
            // selected.
            SSHPublicKeys sshPublicKeys = new SSHPublicKeys(scratchUser.PublicKeys, comboBoxAuth.SelectedIndex == AUTH_NTLMGROUP);
            sshPublicKeys.preloadBothRequired = bothRequired;
            sshPublicKeys.StartPosition = FormStartPosition.CenterParent;
            if (Program.ShowDialog(sshPublicKeys) == DialogResult.OK)
            {
                // bothRequired and the label change only on OK; on cancel they keep their previous
                // values.
                bothRequired = sshPublicKeys.BothRequired;
                UpdatePublicKeysLabel();
            }
        }
        #endregion

        private void buttonBrowseHome_Click(object sender, EventArgs e)
        {
            // Starts the browser at the typed folder when there is one; an empty box leaves the
            // dialog's own starting folder.
            if (textBoxHome.Text.Trim().Length > 0)
            {
                folderBrowserDialogHome.SelectedPath = textBoxHome.Text.Trim();
            }
            if (Program.CommonDialog(folderBrowserDialogHome) == DialogResult.OK)
            {
                textBoxHome.Text = folderBrowserDialogHome.SelectedPath;
            }
        }

        private void checkBoxExpires_CheckedChanged(object sender, EventArgs e)
        {
            // When unchecked, SaveUser stores an empty expiry string whatever date the picker
            // shows.
            dateTimePickerExpires.Enabled = checkBoxExpires.Checked;
        }

        #region Shares
        /// <summary>
        /// One row per shared sub-folder; the Tag holds the expiry (FromOADate(0) = never) and the
        /// permissions.
        /// </summary>
        private void AddShareRow(string path, DateTime expires, int permissions)
        {
            // Rows are keyed by path, so adding a path that is already listed replaces its row
            // rather than adding a second one.
            ListViewItem existing = listViewShares.Items[path];
            if (existing != null)
            {
                listViewShares.Items.Remove(existing);
            }
            ListViewItem row = listViewShares.Items.Add(path, path, 0);
            // The sentinel date shows as "Never"; any other date uses the current culture's short
            // date format.
            row.SubItems.Add(expires == DateTime.FromOADate(0) ? "Never" : expires.ToShortDateString());
            row.Tag = new KeyValuePair<DateTime, int>(expires, permissions);
        }

        private void buttonNewShare_Click(object sender, EventArgs e)
        {
            // Starts from an empty path, no expiry and permissions 0.
            CreateFolderShare createFolderShare = new CreateFolderShare("", DateTime.FromOADate(0), 0);
            createFolderShare.StartPosition = FormStartPosition.CenterParent;
            if (Program.ShowDialog(createFolderShare) == DialogResult.OK)
            {
                AddShareRow(createFolderShare.Path, createFolderShare.Expires, createFolderShare.Permissions);
            }
        }

        private void buttonEditShare_Click(object sender, EventArgs e)
        {
            if (listViewShares.SelectedItems.Count == 0)
            {
                return;
            }
            // Only the first selected row is edited, even when several are selected.
            ListViewItem row = listViewShares.SelectedItems[0];
            KeyValuePair<DateTime, int> share = (KeyValuePair<DateTime, int>)row.Tag;
            CreateFolderShare createFolderShare = new CreateFolderShare(row.Text, share.Key, share.Value);
            createFolderShare.Permissions = share.Value;
            createFolderShare.StartPosition = FormStartPosition.CenterParent;
            if (Program.ShowDialog(createFolderShare) == DialogResult.OK)
            {
                // The row is added again under the returned path; an unchanged path replaces the
                // old row.
                AddShareRow(createFolderShare.Path, createFolderShare.Expires, createFolderShare.Permissions);
            }
        }

        private void buttonRemoveShare_Click(object sender, EventArgs e)
        {
            // Rows leave only the list here; the account changes on OK.
            foreach (ListViewItem row in listViewShares.SelectedItems)
            {
                listViewShares.Items.Remove(row);
            }
        }

        private void listViewShares_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Edit and Remove stay enabled only while a row is selected.
            buttonEditShare.Enabled = buttonRemoveShare.Enabled = listViewShares.SelectedItems.Count > 0;
        }
        #endregion

        /// <summary>
        /// Checks the entries, then writes the account to each server ticked (adding it where it
        /// is new) and removes it from a server unticked.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                string name = textBoxUserName.Text.Trim();
                // Each check returns with the dialog still open and nothing written.
                if (name.Length == 0)
                {
                    MessageBoxEx.Show(this, "Please enter a user name.", "User Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (ServerType == 0)
                {
                    MessageBoxEx.Show(this, "Please choose FTP, SFTP or both.", "User Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Compared even when the boxes are disabled; two empty boxes count as matching.
                if (textBoxPassword.Text != textBoxVerify.Text)
                {
                    MessageBoxEx.Show(this, "The passwords do not match.", "User Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                RSGlobalConfig rsGlobalConfig = new RSGlobalConfig();
                RSServerConfig[] servers = { rsGlobalConfig.Servers[1], rsGlobalConfig.Servers[2] };
                int[] indexes = { ftpUserIndex, sftpUserIndex };
                bool[] wanted = { checkBoxFTP.Checked, checkBoxSFTP.Checked };
                RSUserConfig[] users = new RSUserConfig[2];
                for (int i = 0; i < 2; i++)
                {
                    // Positions are 1-based within each server's Users; 0 leaves that slot null.
                    users[i] = (indexes[i] > 0) ? servers[i].Users[indexes[i]] : null;
                }
                // The FTP account, if any, counts as the current one, matching what the form
                // loaded.
                RSUserConfig existing = users[0] ?? users[1];

                // The check is skipped only when the name is unchanged. Renaming "bob" to "alice"
                // fails if either server already has "alice", while saving "bob" again passes.
                if ((existing == null || existing.Name != name) && UserExists(name))
                {
                    MessageBoxEx.Show(this, "A user named " + name + " already exists.", "User Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // A new password user needs a password or at least one public key; with keys,
                // SelectedAuth makes the account AuthEither or AuthBoth.
                if (existing == null && comboBoxAuth.SelectedIndex == AUTH_PASSWORD && textBoxPassword.Text.Length == 0 && PublicKeyCount() == 0)
                {
                    MessageBoxEx.Show(this, "Please enter a password.", "User Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Reset so the property reflects only this save.
                crsUserConfig = null;
                // Slot 0 in these arrays is FTP and slot 1 is SFTP, so when FTP is ticked its
                // account is written first and becomes crsUserConfig.
                for (int i = 0; i < 2; i++)
                {
                    if (wanted[i])
                    {
                        RSUserConfig user = users[i];
                        if (user == null)
                        {
                            // Newly on this server: it keeps the password the other one has.
                            user = new RSUserConfig();
                            if (existing != null)
                            {
                                // The hash is copied before SaveUser so that, with no new password
                                // typed, adding SFTP to an existing FTP user keeps the same
                                // password.
                                user.PasswordHash = existing.PasswordHash;
                            }
                        }
                        SaveUser(user, name);
                        // The new account is added after SaveUser, so it enters the list already
                        // filled in.
                        if (users[i] == null)
                        {
                            servers[i].Users.Add(user);
                        }
                        crsUserConfig = crsUserConfig ?? user;
                    }
                    else if (users[i] != null)
                    {
                        // Unticking a server removes the account there by its 1-based index.
                        servers[i].Users.Remove(indexes[i]);
                    }
                    // Each server's configuration is saved on every OK, whether or not its account
                    // changed.
                    servers[i].SaveConfig();
                }

                // A slave pushes its change to the master at once (see Users.buttonRemove_Click).
                Administration.Sync();
                // Reached only after both saves and the sync return; an exception skips setting
                // the result.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception exception)
            {
                Program.HandleException(exception, "Could not save user data.");
            }
        }

        private void SaveUser(RSUserConfig user, string name)
        {
            user.Name = name;
            // A blank or disabled box leaves Password untouched. An edited account then keeps its
            // own password, and a newly added copy keeps the hash copied in buttonOK_Click.
            if (textBoxPassword.Enabled && textBoxPassword.Text.Length > 0)
            {
                user.Password = textBoxPassword.Text;
            }
            // Built from the list entry, the key count and bothRequired; see SelectedAuth.
            user.Auth = SelectedAuth();
            user.Domain = textBoxDomain.Text.Trim();
            user.Home = textBoxHome.Text.Trim();
            user.MaxTransferRate = (int)numericUpDownMaxTransferRate.Value;
            // Stored as year-month-day text, or empty for no expiry, which the loader reads back
            // as not expiring.
            user.ExpirationDate = checkBoxExpires.Checked ? dateTimePickerExpires.Value.ToString("yyyy-MM-dd") : "";
            user.LockedOut = checkBoxLockedOut.Checked;

            // Replaced in full from the scratch list, so keys deleted in the dialog are removed
            // from the account too.
            user.PublicKeys.Clear();
            foreach (string key in scratchUser.PublicKeys)
            {
                user.PublicKeys.Add(key);
            }
            SetVirtualFolders(user, virtualFoldersCtrl1.Items);
            serverEventScripts1.SaveConfig(user);

            // Rebuilt from the rows; each Tag must be the KeyValuePair that AddShareRow set, or
            // the cast throws.
            user.Shares.Clear();
            foreach (ListViewItem row in listViewShares.Items)
            {
                KeyValuePair<DateTime, int> value = (KeyValuePair<DateTime, int>)row.Tag;
                RSFolderShare share = new RSFolderShare();
                share.Path = row.Text;
                share.Expires = value.Key;
                share.Permissions = value.Value;
                user.Shares.Add(share);
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Nothing was written before OK, so cancelling needs no undo.
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
