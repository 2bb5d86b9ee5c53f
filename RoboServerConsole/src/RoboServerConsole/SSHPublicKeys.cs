/*
 * Edits a list of SSH public keys held in the RSStringCollection the caller passes in. Keys come
 * from that collection on load, from a file, or from the clipboard, and each one goes through
 * ImportKey, which rewrites it in OpenSSH format, skips duplicates and adds it to the list. OK
 * replaces the collection's contents with every listed key and closes with DialogResult.OK, while
 * Cancel leaves the collection untouched. Two radio buttons choose whether both a key and a
 * password are required; they stay hidden for groups or while the list is empty, and BothRequired
 * reports the choice.
 */
namespace RoboServerConsole {
    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using RoboFTPServer;
    using SBSSHKeyStorage;
    using SBTypes;

    public partial class SSHPublicKeys : Form {
        /// <summary>
        /// Return codes of TElSSHKey.LoadPublicKey that ImportKey's switch turns into messages;
        /// zero means the key parsed, and the rest are the library's error constants.
        /// </summary>
        private const int KeySuccess = 0;
        private const int KeyInvalidFormat = SBSSHKeyStorage.__Global.SB_ERROR_SSH_KEYS_INVALID_PUBLIC_KEY;
        private const int KeyReadError = SBSSHKeyStorage.__Global.SB_ERROR_SSH_KEYS_FILE_READ_ERROR;
        private const int KeyUnsupportedAlgorithm = SBSSHKeyStorage.__Global.SB_ERROR_SSH_KEYS_UNSUPPORTED_ALGORITHM;
        private const int KeyInternalError = SBSSHKeyStorage.__Global.SB_ERROR_SSH_KEYS_INTERNAL_ERROR;
        private const int KeyBufferTooSmall = SBSSHKeyStorage.__Global.SB_ERROR_SSH_KEYS_BUFFER_TOO_SMALL;
        private const int KeyPemUnsupportedAlgorithm = SBSSHKeyStorage.__Global.SB_ERROR_SSH_KEYS_UNSUPPORTED_PEM_ALGORITHM;

        /// <summary>
        /// The caller's collection, read in LoadSettings and overwritten in SaveSettings only when
        /// OK is pressed.
        /// </summary>
        RSStringCollection CRSStringCollection;
        /// <summary>
        /// When true, the radio buttons are never shown or enabled.
        /// </summary>
        bool IsGroup;
        /// <summary>
        /// Starting radio choice, read by LoadSettings during Load, so it has to be set after
        /// construction and before the form is shown.
        /// </summary>
        public bool preloadBothRequired;

        public SSHPublicKeys(RSStringCollection StringCollection, bool isgroup) {
            this.IsGroup = isgroup;
            this.InitializeComponent();
            this.CRSStringCollection = StringCollection;
        }

        /// <summary>
        /// LoadSettings feeds every stored key through ImportKey, which enables OK; OK is switched
        /// off afterwards so it only comes on once the user changes something.
        /// </summary>
        private void SSHPublicKeys_Load(object sender, EventArgs e) {
            this.LoadSettings();

            // disable fields
            this.buttonRemove.Enabled = false;
            this.buttonOK.Enabled = false;
        }

        /// <summary>
        /// Handles the result of any LoadPublicKey call: a parsed key is saved back out as OpenSSH
        /// text with CRLF line ends, and any error code becomes a message box naming the failure.
        /// </summary>
        private void ImportKey(TElSSHKey key, int nSuccess) {
            switch (nSuccess) {
                case KeySuccess:
#pragma warning disable 618

                    // Warning 618 flags use of an obsolete member; it is silenced only around the
                    // KeyFormat setter.
                    key.KeyFormat = TSBSSHKeyFormat.kfOpenSSH;

#pragma warning restore 618

                    byte[] buffer = new byte[16384];
                    // Passed by ref: the buffer's 16384-byte capacity goes in, and the number of
                    // bytes written comes back out, so GetString decodes only the key text.
                    int bufferSize = buffer.Length;

                    key.SavePublicKey(ref buffer, ref bufferSize, TSBEOLMarker.sbemCRLF);
                    string publicKey = Encoding.ASCII.GetString(buffer, 0, bufferSize);
                    publicKey = publicKey.Trim();

                    // Items.Add sets the item's Name to the full key text, and ContainsKey matches
                    // on that Name, so a key already in the list, even one first loaded in another
                    // format, is skipped without a message and OK is left as it was.
                    if (!this.listViewSSHPublicKey.Items.ContainsKey(publicKey)) {
                        var shortKey = publicKey;
                        // Long keys are shown as the first 127 characters, " ... ", and the last
                        // 127, which is 259 characters. For example, a 400-character key shows
                        // characters 0 to 126 and 273 to 399, while Tag keeps the full text for
                        // saving.
                        if (publicKey.Length > 259) {
                            shortKey = string.Format("{0} ... {1}", publicKey.Substring(0, 127), publicKey.Substring(publicKey.Length - 127, 127));
                        }

                        ListViewItem l = this.listViewSSHPublicKey.Items.Add(publicKey, shortKey, 0);
                        l.Tag = publicKey;

                        // Once a key is listed, the radio buttons appear for a user but stay
                        // hidden for a group.
                        this.radioButtonBoth.Enabled = this.radioButtonBoth.Visible = this.radioButtonEither.Enabled = this.radioButtonEither.Visible = (this.IsGroup ? false : true);
                        this.buttonOK.Enabled = true;
                        this.listViewSSHPublicKey.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                    }

                    break;
                case KeyInvalidFormat:
                    Program.Show(this, "Publc key is invalid.", "Could not load public key!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    break;
                case KeyReadError:
                    Program.Show(this, "Error of reading from file.", "Could not load public key!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    break;
                case KeyUnsupportedAlgorithm:
                    Program.Show(this, "Algorithm is unsupported.", "Could not load public key!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    break;
                case KeyInternalError:
                    Program.Show(this, "Internal error.", "Could not load public key!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    break;
                case KeyBufferTooSmall:
                    Program.Show(this, "Buffer is to small.", "Could not load public key!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    break;
                case KeyPemUnsupportedAlgorithm:
                    Program.Show(this, "PEM algorithm is unsupported.", "Could not load public key!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    break;
                default:
                    // Unknown codes are shown as their number.
                    Program.Show(this, "Unexpected error: " + nSuccess, "Could not load public key!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    break;
            }
        }

        private void buttonImport_Click(object sender, EventArgs e) {
            try {
                // Errors reading the install directory are swallowed so the file dialog still
                // opens, just without a starting folder.
                RSGlobalConfig CRSGlobalConfig = new RSGlobalConfig();
                string path = CRSGlobalConfig.InstallDir;
                try {
                    if (Directory.Exists(path)) {
                        // GetDirectoryName returns the parent of the path as written, so the
                        // dialog starts one level above it.
                        this.openFileDialogImportSSHPublicKey.InitialDirectory = Path.GetDirectoryName(path).ToString();
                    }
                } catch {
                }
            } catch {
            }
            DialogResult openFileNameResult = Program.CommonDialog(this.openFileDialogImportSSHPublicKey);

            if (openFileNameResult == DialogResult.OK) {
                try {
                    TElSSHKey key = new TElSSHKey();
                    // Read failures that throw instead of returning a code are caught below and
                    // shown as one message.
                    int nSuccess = key.LoadPublicKey(this.openFileDialogImportSSHPublicKey.FileName);
                    this.ImportKey(key, nSuccess);
                } catch (Exception ex) {
                    Program.Show(this, ex.Message, "Could not load public key!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void listViewSSHPublicKey_SelectedIndexChanged(object sender, EventArgs e) {
            // FocusedItem can be null, for example after the list is emptied, and Remove is
            // enabled only if the focused item is also selected.
            if (this.listViewSSHPublicKey.FocusedItem != null) {
                this.buttonRemove.Enabled = this.listViewSSHPublicKey.FocusedItem.Selected;
            } else {
                this.buttonRemove.Enabled = false;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e) {
            // Saving happens before DialogResult is set, so a caller reading the collection after
            // OK sees the edited list.
            this.SaveSettings();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void LoadSettings() {
            try {
                foreach (string s in this.CRSStringCollection) {
                    TElSSHKey key = new TElSSHKey();
                    byte[] buffer = Encoding.ASCII.GetBytes(s);
                    // A stored key that fails to parse is reported and left out of the list, so
                    // pressing OK saves the list without it.
                    int nSuccess = key.LoadPublicKey(buffer, buffer.Length);

                    this.ImportKey(key, nSuccess);
                }

                // set RequireBothChecked
                this.radioButtonBoth.Enabled = this.radioButtonBoth.Visible = this.radioButtonEither.Enabled = this.radioButtonEither.Visible = this.IsGroup ? false : this.listViewSSHPublicKey.Items.Count > 0;
                this.listViewSSHPublicKey.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                // The column is fitted to its content and then to its header, and the second call
                // sets the final width.
                this.listViewSSHPublicKey.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
                // Setting Checked fires the CheckedChanged handlers, which may enable OK, but Load
                // disables OK again once this method returns.
                if (this.preloadBothRequired) {
                    this.radioButtonBoth.Checked = true;
                    this.radioButtonEither.Checked = false;
                } else {
                    this.radioButtonBoth.Checked = false;
                    this.radioButtonEither.Checked = true;
                }
            } catch (Exception ex) {
                MessageBoxEx.Show(this, "Unable to load keys.\n\nError: " + ex.Message, "SSH Public Keys", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void SaveSettings() {
            try {
                // The collection ends up holding exactly the listed keys, in list order.
                this.CRSStringCollection.Clear();
                foreach (ListViewItem item in this.listViewSSHPublicKey.Items) {
                    // Tag holds the full key, not the shortened text shown in the row.
                    this.CRSStringCollection.Add(item.Tag.ToString());
                }
            } catch (Exception ex) {
                MessageBoxEx.Show(this, "Unable to save keys.\n\nError: " + ex.Message, "SSH Public Keys", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonRemove_Click(object sender, EventArgs e) {
            try {
                foreach (ListViewItem item in this.listViewSSHPublicKey.SelectedItems) {
                    this.listViewSSHPublicKey.Items.Remove(item);
                    this.buttonOK.Enabled = true;
                }
                this.listViewSSHPublicKey.Sort();

                // set RequireBothChecked
                this.radioButtonBoth.Enabled = this.radioButtonBoth.Visible = this.radioButtonEither.Enabled = this.radioButtonEither.Visible = this.IsGroup ? false : this.listViewSSHPublicKey.Items.Count > 0;
                // Once the last key is removed, the choice goes back to Either, so newly added
                // keys start from that default.
                if (!this.IsGroup && !this.radioButtonEither.Visible) {
                    this.radioButtonEither.Checked = true;
                }
            } catch (Exception ex) {
                Program.Show(this, ex.Message, "Could not remove public key!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        private void buttonPaste_Click(object sender, EventArgs e) {
            this.CopyFromClipboard();
        }

        private void listViewSSHPublicKey_KeyDown(object sender, KeyEventArgs e) {
            // Shift+Insert and Ctrl+V paste, the same as the Paste button.
            if ((e.Shift && (e.KeyCode == Keys.Insert)) || (e.Control && (e.KeyCode == Keys.V))) {
                this.CopyFromClipboard();
            }
        }

        private void CopyFromClipboard() {
            try {
                TElSSHKey key = new TElSSHKey();
                // Clipboard text is encoded as ASCII, so any character outside ASCII becomes '?'
                // before parsing.
                byte[] buffer = Encoding.ASCII.GetBytes(Clipboard.GetText());
                int nSuccess = key.LoadPublicKey(buffer, buffer.Length);

                this.ImportKey(key, nSuccess);
            } catch (Exception ex) {
                Program.Show(this, ex.Message, "Could not load public key!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        public bool BothRequired {
            get {
                // Reports false whenever the list is empty, even if Both is still checked.
                return this.radioButtonBoth.Checked && (this.listViewSSHPublicKey.Items.Count > 0);
            }
        }

        private void radioButtonBoth_CheckedChanged(object sender, EventArgs e) {
            // A change of choice counts as an edit only when keys exist, because the buttons are
            // hidden otherwise.
            if (this.listViewSSHPublicKey.Items.Count > 0 ) {
                this.buttonOK.Enabled = true;
            }
        }

        private void radioButtonEither_CheckedChanged(object sender, EventArgs e) {
            if (this.listViewSSHPublicKey.Items.Count > 0) {
                this.buttonOK.Enabled = true;
            }
        }
    }
}
