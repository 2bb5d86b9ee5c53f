using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using RoboFTPServer;

namespace RoboServerConsole
{
    /// <summary>
    /// Virtual Folders page: the virtual folders the servers hold for the user chosen. A user on
    /// both servers gets the same folders on each.
    /// </summary>
    public partial class VirtualFolders : UserControl
    {
        // The user whose folders the grid shows.
        private string userName = "";

        public VirtualFolders()
        {
            InitializeComponent();
            CommitPending = false;
        }

        private bool bCommitPending;

        public bool CommitPending
        {
            get
            {
                return bCommitPending;
            }
            set
            {
                // Apply and Cancel show only while there are unsaved changes.
                buttonVirtualFoldersOK.Enabled = buttonVirtualFoldersOK.Visible = value;
                buttonVirtualFoldersCancel.Enabled = buttonVirtualFoldersCancel.Visible = value;
                bCommitPending = value;
            }
        }

        /// <summary>
        /// Fills the user list from both servers (less the config-sync slave account) and shows
        /// the folders of the user chosen before, else of the first user. Unsaved edits are kept.
        /// </summary>
        public void LoadSettings()
        {
            if (CommitPending)
            {
                return;
            }
            try
            {
                RSGlobalConfig rsGlobalConfig = new RSGlobalConfig();
                RSServerConfig ftpServer = rsGlobalConfig.Servers[1];
                RSServerConfig sftpServer = rsGlobalConfig.Servers[2];
                string syncSlaveId = ftpServer.ConfigSyncSlaveID;

                SortedSet<string> names = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (RSServerConfig server in new RSServerConfig[] { ftpServer, sftpServer })
                {
                    foreach (RSUserConfig user in server.Users)
                    {
                        if (syncSlaveId.Length == 0 || syncSlaveId != user.Name)
                        {
                            names.Add(user.Name);
                        }
                    }
                }

                // Filling the list must not count as choosing another user.
                comboBoxUsers.SelectedIndexChanged -= new EventHandler(comboBoxUsers_SelectedIndexChanged);
                comboBoxUsers.Items.Clear();
                foreach (string name in names)
                {
                    comboBoxUsers.Items.Add(name);
                }
                int index = comboBoxUsers.Items.IndexOf(userName);
                comboBoxUsers.SelectedIndex = (index >= 0 || comboBoxUsers.Items.Count == 0) ? index : 0;
                comboBoxUsers.SelectedIndexChanged += new EventHandler(comboBoxUsers_SelectedIndexChanged);

                LoadFolders();
            }
            catch (Exception exception)
            {
                Program.HandleException(exception, "Could not load virtual folders.");
            }
        }

        /// <summary>
        /// Shows the folders of the chosen user, from the FTP server when the user is there.
        /// </summary>
        private void LoadFolders()
        {
            virtualFoldersCtrl1.CommitChanged -= new EventHandler(virtualFoldersCtrl1_CommitChanged);
            userName = (comboBoxUsers.SelectedItem == null) ? "" : comboBoxUsers.SelectedItem.ToString();
            virtualFoldersCtrl1.UserName = userName;
            virtualFoldersCtrl1.Items.Clear();

            RSGlobalConfig rsGlobalConfig = new RSGlobalConfig();
            RSUserConfig user = UserSettings.FindUser(rsGlobalConfig.Servers[1], userName) ?? UserSettings.FindUser(rsGlobalConfig.Servers[2], userName);
            if (user != null)
            {
                foreach (IRSVirtualFolder folder in user.VirtualFolders)
                {
                    virtualFoldersCtrl1.Items.Add(new VirtualFoldersCtrl.VirtualFolderItem(folder));
                }
            }
            virtualFoldersCtrl1.Enabled = (user != null);
            virtualFoldersCtrl1.CommitPending = false;
            CommitPending = false;
            virtualFoldersCtrl1.CommitChanged += new EventHandler(virtualFoldersCtrl1_CommitChanged);
        }

        /// <summary>
        /// Writes the grid's folders to the user on each server that holds the user.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                RSGlobalConfig rsGlobalConfig = new RSGlobalConfig();
                foreach (RSServerConfig server in new RSServerConfig[] { rsGlobalConfig.Servers[1], rsGlobalConfig.Servers[2] })
                {
                    RSUserConfig user = UserSettings.FindUser(server, userName);
                    if (user != null)
                    {
                        UserSettings.SetVirtualFolders(user, virtualFoldersCtrl1.Items);
                        server.SaveConfig();
                    }
                }
                Administration.Sync();
                virtualFoldersCtrl1.CommitPending = false;
            }
            catch (Exception exception)
            {
                Program.HandleException(exception, "Error saving settings.");
            }
        }

        private void virtualFoldersCtrl1_CommitChanged(object sender, EventArgs e)
        {
            CommitPending = virtualFoldersCtrl1.CommitPending;
        }

        private void comboBoxUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The previous user's unsaved edits are saved or dropped before another user shows.
            if (CommitPending && MessageBoxEx.Show(this, "Save the changes to the virtual folders of " + userName + "?", "Virtual Folders", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                SaveSettings();
            }
            LoadFolders();
        }

        private void buttonVirtualFoldersOK_Click(object sender, EventArgs e)
        {
            SaveSettings();
            Program.MainForm.CancelExiting = false;
        }

        private void buttonVirtualFoldersCancel_Click(object sender, EventArgs e)
        {
            LoadFolders();
            Program.MainForm.CancelExiting = false;
        }

        private void tabPageVirtualFolders_Validating(object sender, CancelEventArgs e)
        {
            // As on the other pages: leaving with unsaved changes is stopped, after offering to
            // save them.
            if (bCommitPending)
            {
                DialogResult dr = MessageBoxEx.Show(this, "Operation cancelled because changes were not saved.\n\nOK to save now?", "Virtual Folders", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (dr == DialogResult.Yes)
                {
                    SaveSettings();
                }
                e.Cancel = true;
                Program.MainForm.CancelExiting = true;
            }
            else
            {
                Program.MainForm.CancelExiting = false;
            }
        }
    }
}
