/*
 * Edits a set of file and launch settings kept in an IConfigManager store and can create Windows
 * shortcuts for running a script. The constructor calls LoadSettings to fill the controls from the
 * store, with a default for each missing value. The host calls set_FileTab to write them back and
 * build any requested shortcuts, and reset_FileTab to delete stored values and reload. The
 * Validating handler checks the working directory, editor and viewer paths in that order and stops
 * at the first problem. The browse buttons fill the text boxes, and the import and export buttons
 * open modal dialogs that share the same store.
 */
using System;
using System.Windows.Forms;
using System.IO;
using IWshRuntimeLibrary;

namespace FenvaRen
{
    public partial class FileTab : UserControl
    {
        /// <summary>
        /// Windows Script Host object used by SetupShortcut; it is only created in set_FileTab, so
        /// shortcuts can only be built through that method.
        /// </summary>
        private WshShell WshShell;
        /// <summary>
        /// Sub-store obtained from m_Registry under "FTP"; it holds the script, working directory,
        /// viewer and run-on-start values, while the editor path lives in m_Registry itself.
        /// </summary>
        private IConfigManager m_FTPRegistry;
        private IConfigManager m_Registry;
        private string strProgramTitle;
        /// <summary>
        /// Called after an import that reports changed settings, so the host can restart with the
        /// new values.
        /// </summary>
        private Action RestartDelegate;

        /// <summary>
        /// m_Registry must be assigned first, because the help file path, the "FTP" sub-store and
        /// LoadSettings all read from it. The password-storage checkbox can only be changed when
        /// the store's scope is admin.
        /// </summary>
        public FileTab(IConfigManager registry, string ProgramTitle, Action restartDelegate)
        {
            InitializeComponent();
            m_Registry = registry;
            strProgramTitle = ProgramTitle;
            RoboHelp.HelpNamespace = m_Registry.InstallDir + "Robo-FTP.chm";
            m_FTPRegistry = m_Registry.DescendPath("FTP", true);
            checkBoxUseLMForCU.Enabled = m_Registry.Scope == ConfigScope.admin;

            LoadSettings();
            RestartDelegate = restartDelegate;
        }

        /// <summary>
        /// Each ReadPath or Read call passes the value to show when nothing is stored. A relative
        /// working directory such as "Work\\" is later resolved against AppDataDir by the browse
        /// and validation code.
        /// </summary>
        private void LoadSettings()
        {
            ScriptEditor_textBox.Text = m_Registry.ReadPath("Editor", m_Registry.InstallDir + "Robo-EDIT.exe");
            ScriptFile_textBox.Text = m_FTPRegistry.ReadPath("ScriptFile", m_Registry.InstallDir + "Sample Scripts\\ScriptIntro.s");
            WorkingDir_textBox.Text = m_FTPRegistry.ReadPath("WorkingDir", "Work\\");
            FTPClientView_textBox.Text = m_FTPRegistry.ReadPath("FTPFileViewer", "C:\\WINDOWS\\System32\\notepad.exe");
            this.RunOnStart_checkBox.Checked = m_FTPRegistry.Read<bool>("RunScriptOnStart", false);
            checkBoxUseLMForCU.Checked = m_FTPRegistry.UseLMCryptforCU;
        }

        /// <summary>
        /// Copies the text boxes and the run-on-start flag into the store, then creates a shortcut
        /// in each folder whose checkbox is ticked. The shortcut checkboxes themselves are never
        /// stored.
        /// </summary>
        public void set_FileTab()
        {
            WshShell = new WshShell();
            m_Registry.Write<String>("Editor", ScriptEditor_textBox.Text);
            m_FTPRegistry.Write<String>("ScriptFile", ScriptFile_textBox.Text);
            m_FTPRegistry.Write<String>("WorkingDir", WorkingDir_textBox.Text);
            m_FTPRegistry.Write<String>("FTPFileViewer", FTPClientView_textBox.Text);
            m_FTPRegistry.Write<bool>("RunScriptOnStart", RunOnStart_checkBox.Checked);

            if (CreateDesktop_checkBox.Checked)
            {
                var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                SetupShortcut(desktopPath);
            }
            if (CreateStart_checkBox.Checked)
            {
                // The Programs subfolder may not exist yet. A failure to create it is ignored
                // here, and SetupShortcut then reports its own error if the link cannot be saved.
                var programsPath = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + "\\Programs\\Robo-FTP Server 3.5";
                try
                {
                    Directory.CreateDirectory(programsPath);
                }
                catch { }
                SetupShortcut(programsPath);
            }
            // The password-storage flag is only written in admin scope. The checkbox is then
            // re-read from the store so it shows what was actually kept.
            if (m_Registry.Scope == ConfigScope.admin)
            {
                m_Registry.Write<bool>("UseLMForCU", checkBoxUseLMForCU.Checked);
                checkBoxUseLMForCU.Checked = m_Registry.UseLMCryptforCU;
            }
        }
        /// <summary>
        /// Receives a folder and builds the link path from the script's file name, so a script
        /// C:\S\job.s gives a link name ending in "with 'job.s' script.lnk".
        /// </summary>
        private void SetupShortcut(string shortcut)
        {
            shortcut = shortcut + "\\Run Robo-FTP with '" + System.IO.Path.GetFileName(ScriptFile_textBox.Text) + "' script.lnk";
            try
            {
                dynamic link = WshShell.CreateShortcut(shortcut);
                link.TargetPath = m_Registry.InstallDir + "Robo-FTP.exe";
                // Produces arguments of the form -w 'dir' -s 'script', followed by -n when the
                // splash option is ticked and -m when the minimized option is ticked.
                link.Arguments = "-w '" + WorkingDir_textBox.Text + "'";

                string scriptArg = " -s '" + ScriptFile_textBox.Text + "'";

                link.Arguments += scriptArg;
                if (SuppressSplash_checkBox.Checked)
                {
                    link.Arguments += " -n";
                }
                if (RunMinimized_checkBox.Checked)
                {
                    link.Arguments += " -m";
                }
                link.WorkingDirectory = m_Registry.InstallDir;
                link.Description = "Run Robo-FTP with '" + ScriptFile_textBox.Text + "' script";
                link.IconLocation = m_Registry.InstallDir + "Robo-FTP.exe";
                link.Save();
            }
            catch (Exception err)
            {
                string strErrorMsg = string.Format("Could not create {0}:\r\n{1}", shortcut, err.Message);
                MessageBoxEx.Show(this, strErrorMsg, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Shared by both shortcut checkboxes. The splash and minimized options only affect
        /// shortcuts, so they are enabled only while at least one shortcut box is ticked. The
        /// designer starts both options disabled.
        /// </summary>
        private void Create_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            SuppressSplash_checkBox.Enabled = CreateStart_checkBox.Checked || CreateDesktop_checkBox.Checked;
            RunMinimized_checkBox.Enabled = CreateStart_checkBox.Checked || CreateDesktop_checkBox.Checked;
        }
        private void WorkingDirBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = "Choose Folder for Script Work.";
            // A relative entry is resolved under AppDataDir, and the folder is created so the
            // dialog can open on it. If creation fails, the dialog opens on AppDataDir instead.
            if (Path.IsPathRooted(WorkingDir_textBox.Text))
            {
                dlg.SelectedPath = WorkingDir_textBox.Text;
            }
            else
            {
                string relpath = Path.Combine(m_Registry.AppDataDir, WorkingDir_textBox.Text);
                if (!Directory.Exists(relpath))
                {
                    try
                    {
                        Directory.CreateDirectory(relpath);
                        dlg.SelectedPath = relpath;
                    }
                    catch (Exception)
                    {
                        dlg.SelectedPath = m_Registry.AppDataDir;
                    }
                }
                else
                {
                    dlg.SelectedPath = relpath;
                }
            }
            if (FolderBrowserLauncher.ShowFolderBrowser(dlg, this) == DialogResult.OK)
            {
                //Strip off appdata from the dir so it can be added during launch instead.
                if (dlg.SelectedPath.ToLower().StartsWith(m_Registry.AppDataDir.ToLower()))
                {
                    string partialpath = dlg.SelectedPath.Substring(m_Registry.AppDataDir.Length);
                    if (partialpath.Length > 0)
                    {
                        WorkingDir_textBox.Text = partialpath;
                    }
                    else
                    {
                        WorkingDir_textBox.Text = dlg.SelectedPath;
                    }
                }
                else
                {
                    WorkingDir_textBox.Text = dlg.SelectedPath;
                }
                // A trailing backslash is appended so every stored working directory ends in a
                // separator.
                if (!WorkingDir_textBox.Text.EndsWith("\\"))
                {
                    WorkingDir_textBox.Text += "\\";
                }
            }
        }

        private void ScriptFileEditorBrowse_Click(object sender, EventArgs e)
        {
            // Starts in the install directory. RestoreDirectory puts the process's current
            // directory back after the dialog closes.
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = "exe|com";
            dlg.Title = "Locate Script File Editor";
            dlg.InitialDirectory = m_Registry.InstallDir;
            dlg.Filter = "Executable Files (*.exe;*.com)|*.exe;*.com|All files (*.*)|*.*";
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                ScriptEditor_textBox.Text = dlg.FileName;
            }
        }
        private void ScriptFileBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = "s";
            dlg.Title = "Locate Default Script File";
            // Both script folders are offered as shortcuts in the dialog. Admin scope opens in the
            // system folder, and other scopes open in the user's Documents\Scripts folder.
            try
            {
                string userScriptsDir = ProcessUtils.GetUserDocumentsDir() + "\\Scripts";
                string systemScriptsDir = m_Registry.GetSystemFilePath("Scripts", "");
                dlg.CustomPlaces.Add(userScriptsDir);
                dlg.CustomPlaces.Add(systemScriptsDir);
                if (m_Registry.Scope == ConfigScope.admin)
                {
                    dlg.InitialDirectory = systemScriptsDir;
                }
                else
                {
                    dlg.InitialDirectory = userScriptsDir;
                }
            }
            catch
            {
                dlg.InitialDirectory = WorkingDir_textBox.Text;
            }
            dlg.Filter = "Script Files (*.s)|*.s|All files (*.*)|*.*";
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                ScriptFile_textBox.Text = dlg.FileName;
            }
        }

        private void FTPClientViewBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = "exe|com";
            dlg.Title = "Locate File Viewer";
            dlg.InitialDirectory = FTPClientView_textBox.Text;
            dlg.Filter = "Executable Files (*.exe;*.com)|*.exe;*.com|All files (*.*)|*.*";
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                FTPClientView_textBox.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// When the user confirms, the five stored values are deleted, so the next reads fall back
        /// to their defaults. The unstored shortcut options are cleared as well. LoadSettings runs
        /// on cancel too, which throws away any unsaved edits in the text boxes.
        /// </summary>
        public void reset_FileTab()
        {
            DialogResult dlgResponse =
                MessageBox.Show(this, "Delete settings from current scope and retrieve defaults?\r\nThis action cannot be undone.", strProgramTitle, MessageBoxButtons.OKCancel);
            if (dlgResponse == DialogResult.OK)
            {
                m_Registry.DeleteSetting("Editor");
                m_FTPRegistry.DeleteSetting("ScriptFile");
                m_FTPRegistry.DeleteSetting("WorkingDir");
                m_FTPRegistry.DeleteSetting("FTPFileViewer");
                m_FTPRegistry.DeleteSetting("RunScriptOnStart");
                CreateDesktop_checkBox.Checked = false;
                CreateStart_checkBox.Checked = false;
                SuppressSplash_checkBox.Checked = false;
                RunMinimized_checkBox.Checked = false;
            }
            LoadSettings();
        }

        /// <summary>
        /// Checks the fields in order: working directory, editor, viewer. Each failed check shows a
        /// message and returns, so later fields are not checked until the earlier ones pass.
        /// </summary>
        private void FileTab_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (WorkingDir_textBox.Text == "")
            {
                MessageBoxEx.Show(this, "You must enter a working directory.", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else
            {
                // The trimmed text is written back into the box, so the value saved later has no
                // surrounding spaces.
                WorkingDir_textBox.Text = WorkingDir_textBox.Text.Trim();
                DialogResult dlgRes;
                if (Path.IsPathRooted(WorkingDir_textBox.Text))
                {
                    if (!Directory.Exists(WorkingDir_textBox.Text))
                    {
                        dlgRes = MessageBoxEx.Show(this, "Working directory specified does not exist.  Do you want to create it?", strProgramTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (dlgRes == DialogResult.Yes)
                        {
                            try
                            {
                                Directory.CreateDirectory(WorkingDir_textBox.Text);
                            }
                            catch (Exception ex)
                            {
                                MessageBoxEx.Show(this, "Unable to create new directory: " + ex.Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // A relative working directory is checked and created under AppDataDir,
                    // matching how the browse handler resolves it.
                    string tmppath = Path.Combine(m_Registry.AppDataDir, WorkingDir_textBox.Text);
                    if (!Directory.Exists(tmppath))
                    {
                        dlgRes = MessageBoxEx.Show(this, "Working directory specified does not exist.  Do you want to create it?", strProgramTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (dlgRes == DialogResult.Yes)
                        {
                            try
                            {
                                Directory.CreateDirectory(tmppath);
                            }
                            catch (Exception ex)
                            {
                                MessageBoxEx.Show(this, "Unable to create new directory: " + ex.Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }
            if (ScriptEditor_textBox.Text == "")
            {
                MessageBoxEx.Show(this, "You must enter the script file editor.", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // An empty or missing editor path is replaced with the stored value, or the
                // install-directory default if none is stored.
                ScriptEditor_textBox.Text = m_Registry.Read<string>("Editor", m_Registry.InstallDir + "Robo-EDIT.exe");
                return;
            }
            else if (!System.IO.File.Exists(ScriptEditor_textBox.Text))
            {
                MessageBoxEx.Show(this, "Script file editor specified does not exist.", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ScriptEditor_textBox.Text = m_Registry.Read<string>("Editor", m_Registry.InstallDir + "Robo-EDIT.exe");
                return;
            }
            if (FTPClientView_textBox.Text == "")
            {
                MessageBoxEx.Show(this, "You must enter the FTP client file viewer.", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The viewer fields are restored from the "FTP" sub-store, the same place
                // LoadSettings reads them from.
                FTPClientView_textBox.Text = m_FTPRegistry.Read<string>("FTPFileViewer", "C:\\WINDOWS\\System32\\notepad.exe");
                return;
            }
            else if (!System.IO.File.Exists(FTPClientView_textBox.Text))
            {
                MessageBoxEx.Show(this, "FTP client file viewer specified does not exist.", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                FTPClientView_textBox.Text = m_FTPRegistry.Read<string>("FTPFileViewer", "C:\\WINDOWS\\System32\\notepad.exe");
            }
        }

        /// <summary>
        /// The export dialog is modal and gets the same store. The using block disposes it once it
        /// closes.
        /// </summary>
        private void buttonExport_Click(object sender, EventArgs e)
        {
            using (ExportSettings exSettings = new ExportSettings(m_Registry, strProgramTitle))
            {
                exSettings.ShowDialog(this);
            }
        }

        /// <summary>
        /// After the modal import dialog closes, settingsRefresh tells whether stored settings
        /// changed. If so, the user is told and the restart delegate is called, so the program
        /// shows the imported values.
        /// </summary>
        private void buttonImport_Click(object sender, EventArgs e)
        {
            using (ImportSettingsFile imsettfile = new ImportSettingsFile(m_Registry, strProgramTitle))
            {
                imsettfile.ShowDialog(this);
                if (imsettfile.settingsRefresh)
                {
                    //Restart Configurator Without 
                    MessageBox.Show(this, "Settings updated, Press ok to exit.", strProgramTitle,
                                        MessageBoxButtons.OK);
                    RestartDelegate();
                }
            }
        }
    }
}
