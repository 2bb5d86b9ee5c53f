/*
 * Each instance is one row in a FlowLayoutPanel for a job group: it shows which Windows account
 * the group's jobs run as, lets the user pick another account or the service logon, and then
 * checks and stores the credentials. The Apply/Delete button's text is the row's mode. ToggleApply
 * sets it, and buttonApplyDelete_Click reads its first letter to decide whether to delete the
 * group or save pending changes. Saving writes through the credential store and then calls
 * SetJobGroupFolderPermissions, which grants folder access using paths from the config manager.
 * Cancel calls Reset, which reloads the stored logon and leaves the row in Delete mode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security;
using System.IO;
using FenvaRen.DirectoryObjectPicker;
using FenvaRen.Schedule;
using System.DirectoryServices.AccountManagement;
using Common.Logging;

namespace FenvaRen
{
    public partial class WorkFlowGroup : UserControl
    {
        /// <summary>
        /// The panel this row added itself to; Delete removes the row from it.
        /// </summary>
        private FlowLayoutPanel m_panel;
        private string m_strProgramTitle;
        /// <summary>
        /// Reads, writes and deletes a group's stored logon. It is only assigned for groups other
        /// than "Default".
        /// </summary>
        private IRoboSchedulerExtensions m_credStore;
        /// <summary>
        /// Supplies the framework, data, log and INI base folders used when granting permissions.
        /// </summary>
        private IConfigManager m_Registry;

        private ILog logger = LogManager.GetLogger<WorkFlowGroup>();

        public WorkFlowGroup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the logon and password boxes from the credential store. If the lookup throws, the
        /// error is shown and storedLogon stays null, so the row falls back to "Service Logon".
        /// ToggleApply runs last because setting the masked password text raises TextChanged, which
        /// switches the row to Apply. With init false, this final call puts the row back in Delete
        /// mode.
        /// </summary>
        private void Reset(bool init)
        {
            string storedLogon = null;
            try
            {
                storedLogon = m_credStore.GetLogon(textBoxGroupName.Text);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, "Could not load credentials for " + textBoxGroupName.Text + ": " + e.Message, m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (storedLogon == null)
            {
                textBoxLogon.Text = "Service Logon";
                textBoxPassword.Enabled = false;
            }
            else
            {
                textBoxLogon.Text = storedLogon;
                // Only a mask goes into the box, not the real password. If it is applied
                // unchanged, the mask itself is what gets validated.
                textBoxPassword.Text = "**************";
                textBoxPassword.Enabled = true;
            }

            ToggleApply(init);
        }

        public WorkFlowGroup(string group, IConfigManager registry, IRoboSchedulerExtensions credStore, FlowLayoutPanel panel, string programTitle) 
            : this()
        {
            textBoxGroupName.Text = group;
            m_Registry = registry;

            // The "Default" group has no credential store, title or Reset call, and all editing
            // controls are disabled.
            if (group == "Default")
            {
                Control[] disableControls = new Control[] { textBoxLogon, textBoxPassword, buttonApplyDelete, buttonSelectUser, buttonCancel };
                textBoxLogon.Text = "Service Logon";
                textBoxGroupName.ReadOnly = true;
                foreach (Control ctrl in disableControls)
                {
                    ctrl.Enabled = false;
                    if (ctrl is TextBox) ((TextBox)ctrl).ReadOnly = false;
                }
            }
            else
            {
                m_credStore = credStore;
                m_strProgramTitle = programTitle;
                Reset(true);
            }

            // The row adds itself to the panel and keeps a reference so Delete can remove it
            // later.
            panel.Controls.Add(this);
            m_panel = panel;
        }

        /// <summary>
        /// The button text is the mode flag: "Apply" means unsaved edits, "Delete" means the row
        /// matches what is stored.
        /// </summary>
        private void ToggleApply(bool apply)
        {
            this.buttonApplyDelete.Text = (apply) ? "Apply" : "Delete";
            this.buttonCancel.Enabled = this.buttonCancel.Visible = apply;     // when button says 'Apply' make Cancel available  
        }

        /// <summary>
        /// Returns false if any grant fails. The &amp;&amp; chains stop at the first failed grant.
        /// </summary>
        private bool SetJobGroupFolderPermissions(string userNTName, string groupName)
        {
            var serviceSID = ConfigHelpers.GetServiceLogonSID("SchedulerService0311");

            var basefw = m_Registry.GetSystemFilePath("FrameWork", "");

            var fwDataFolder = System.IO.Path.Combine(m_Registry.FWDataDir, groupName);
            var fwLogFolder = System.IO.Path.Combine(m_Registry.FWLogDir, groupName);
            var fwIniFolder = System.IO.Path.Combine(m_Registry.FWINIDir, groupName);

            bool ok;

            //if the data folder is in the fw folder only set the fw folder, fixes issue with secure changes to fw folder
            if (m_Registry.FWDataDir.StartsWith(basefw, StringComparison.InvariantCultureIgnoreCase))
            {
                ok = ConfigHelpers.SetFullControl(serviceSID, basefw, logger);
            }
            else
            {
                //make sure the service account always has full access to the top folders
                ok = ConfigHelpers.SetFullControl(serviceSID, m_Registry.FWDataDir, logger) && ConfigHelpers.SetFullControl(serviceSID, basefw, logger);
            }

            // Per-group subfolders get a grant only for a named account, and only if the service
            // grants succeeded. Otherwise the else branch just makes sure the folders exist.
            if (ok && userNTName != "Service Logon")
            {

                if (userNTName.StartsWith(@".\")) //if it's a local machine account
                {
                    userNTName = userNTName.Replace(@".\", Environment.MachineName + @"\"); //convert it to a full account name (which it really is)
                }

                NTAccount account = new NTAccount(userNTName);
                var sid = account.Translate(typeof(SecurityIdentifier)) as SecurityIdentifier;

                ok = ConfigHelpers.SetFullControl(sid, fwDataFolder, logger) && ConfigHelpers.SetFullControl(sid, fwIniFolder, logger) && ConfigHelpers.SetFullControl(sid, fwLogFolder, logger);
            }
            else
            { //if using service account or missing permissions need to make sure folders are created for the group
                if (!System.IO.Directory.Exists(fwDataFolder))
                {
                    System.IO.Directory.CreateDirectory(fwDataFolder);
                }
                if (!System.IO.Directory.Exists(fwIniFolder))
                {
                    System.IO.Directory.CreateDirectory(fwIniFolder);
                }
                if (!System.IO.Directory.Exists(fwLogFolder))
                {
                    System.IO.Directory.CreateDirectory(fwLogFolder);
                }
            }

            return ok;
        }

        /// <summary>
        /// Yes switches to the service logon. No opens the directory picker. Cancel changes
        /// nothing.
        /// </summary>
        private void buttonSelectUser_Click(object sender, EventArgs e)
        {
            try
            {
                var results = MessageBox.Show(this, "Would you like to run these jobs as the service logon user?", m_strProgramTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                if (results == DialogResult.Yes)
                {
                    textBoxPassword.Text = "";
                    textBoxLogon.Text = "Service Logon";
                    textBoxPassword.Enabled = false;
                    ToggleApply(true);
                }
                else if (results == DialogResult.No)
                {
                    DirectoryObjectPickerDialog picker = new DirectoryObjectPickerDialog();
                    // The picker searches beyond this computer only when the user is logged on to
                    // a domain whose name differs from the machine name.
                    if (Environment.UserDomainName != null && Environment.UserDomainName.ToUpper() != Environment.MachineName.ToUpper())
                    {
                        picker.AllowedLocations = Locations.All;
                    }
                    else
                    {
                        picker.AllowedLocations = Locations.LocalComputer;
                    }
                    picker.AllowedObjectTypes = ObjectTypes.Users;
                    picker.DefaultObjectTypes = ObjectTypes.Users;
                    picker.MultiSelect = false;
                    if (picker.ShowDialog(this) == DialogResult.OK)
                    {
                        DirectoryObject objectSelected = picker.SelectedObject;
                        string userName = objectSelected.NTName;

                        // Picking the account already shown keeps the current password and mode.
                        if (userName != textBoxLogon.Text)
                        {
                            textBoxLogon.Text = userName;
                            // Clearing the password also raises TextChanged, so the row switches
                            // to Apply either way.
                            textBoxPassword.Text = "";
                            textBoxPassword.Enabled = true;
                            ToggleApply(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Any edit to the password, including ones made in code, marks the row as having unsaved
        /// changes.
        /// </summary>
        private void textBoxPassword_TextChanged(object sender, EventArgs e)
        {
            ToggleApply(true);
        }

        private void buttonApplyDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // This relies on ToggleApply's texts starting with 'D' and 'A'.
                if (buttonApplyDelete.Text[0] == 'D')      // delete
                {
                    if (System.Windows.Forms.DialogResult.Yes == System.Windows.Forms.MessageBox.Show(this, string.Format("Delete service group {0}? (group must not have any assigned jobs)", textBoxGroupName.Text), m_strProgramTitle, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question))
                    {
                        // The group is removed from storage before its row is removed from the
                        // panel. If DeleteGroup throws, the row stays and the error is shown.
                        m_credStore.DeleteGroup(textBoxGroupName.Text);
                        m_panel.Controls.Remove(this);
                    }
                }
                else if (buttonApplyDelete.Text[0] == 'A') // apply
                {
                    if (textBoxLogon.Text == "Service Logon")
                    {
                        m_credStore.SetCredentials(textBoxGroupName.Text, null, null);
                    }
                    else
                    {
                        string[] strSplit = textBoxLogon.Text.Split('\\');
                        using (var principalContext = (strSplit[0] == "." || strSplit[0].ToUpper() == Environment.MachineName.ToUpper()) ? new PrincipalContext(ContextType.Machine) : new PrincipalContext(ContextType.Domain, strSplit[0]))
                        {
                            if (principalContext.ValidateCredentials(strSplit[1], textBoxPassword.Text))
                            {
                                m_credStore.SetCredentials(textBoxGroupName.Text, textBoxLogon.Text, textBoxPassword.Text);
                            }
                            else
                            {
                                // Throwing here skips saving and granting permissions, so the row
                                // stays in Apply mode.
                                throw new UnauthorizedAccessException("Logon / Password combination invalid!");
                            }
                        }
                    }

                    // Credentials are already saved at this point. A permissions failure only
                    // shows a message, and the row still returns to Delete mode.
                    if (!SetJobGroupFolderPermissions(textBoxLogon.Text, textBoxGroupName.Text))
                    {
                        MessageBox.Show(this, "Could not set complete permissions for group " + textBoxGroupName.Text, m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    ToggleApply(false);
                }
                else
                {
                    throw new NotImplementedException("no handler implemented for " + buttonApplyDelete.Text);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        private void LoadPermissions()
        {

        }
        
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Reset(false);
        }

        // Does path exists?
        private bool PathExists(string path)
        {
            try
            {
                var di = File.GetAttributes(path);
                return true;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }
            catch (Exception)
            {
                // Some other error occurred while getting attributes.
                return true;
            }
        }

        /// <summary>
        /// Starts from the schedule store's INI path plus the group name and climbs to the nearest
        /// folder that exists. Example: if C:\Ini\GroupA is missing, the result is C:\Ini.
        /// </summary>
        private string GetPermissionsPath()
        {
            string strPath = ScheduleStore.Store.IniPath;
            if (textBoxGroupName.Text != null && textBoxGroupName.Text.Length > 0)
                strPath = System.IO.Path.Combine(strPath, textBoxGroupName.Text);

            // While given path does not exist, iteratively strip off the 
            // last folder name until we find one that exists.
            while (!PathExists(strPath))
            {
                // Exception will be thrown if the remaining invalid folder is not accessible.
                strPath = Path.GetDirectoryName(strPath);
                if (strPath.Length == 0)
                    throw new IOException("Could not resolve permissions path");
            }
                
            return strPath;
        }

        /// <summary>
        /// The path is resolved on each click, so folders created by a later Apply are picked up.
        /// An IOException from GetPermissionsPath is not caught here.
        /// </summary>
        private void buttonPermissions_Click(object sender, EventArgs e)
        {  
            // 'This PC' parent id for the permission dlg.
            PermissionDialog.Show(IntPtr.Zero, GetPermissionsPath(), textBoxGroupName.Text);
        }

    }
}
