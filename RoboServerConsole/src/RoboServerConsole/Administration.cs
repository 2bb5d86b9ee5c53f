/*
 * A user control for administering the server's Windows service, moving its settings between
 * machines, and setting up configuration sync. Service state comes from a WMI query plus a
 * ServiceController, and LoadServiceSettings both reads that state and reshapes the form; it runs
 * again on every read of ServiceInstalled or ServiceState. Installing and uninstalling run the
 * server executable with command-line switches. Settings export and import stop the service around
 * their work and restart it only if they stopped it. Configuration sync keeps its role, slave list
 * and slave ID on Servers[1], and a master pushes folders and config.xml to each slave listed, one
 * "id:host:port" entry per line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.ServiceProcess;
using System.IO;
using System.Management;
using Common.Logging;
using System.Diagnostics;
using FenvaRen.DirectoryObjectPicker;
using System.DirectoryServices.ActiveDirectory;
using RoboFTPServer;
using FenvaRen;
using System.Threading;

namespace RoboServerConsole {
    public partial class Administration : UserControl {
        /// <summary>
        /// Stored in config as an int through casts, so the order sets the stored values: Disabled
        /// = 0, Slave = 1, Master = 2.
        /// </summary>
        public enum SyncBehavior {Disabled, Slave, Master};

        ILog logger = LogManager.GetLogger<Administration>();
        private String sInstallDir;
        /// <summary>
        /// Bound to the service by name; buttonInstall_Click closes it and sets it to null while
        /// uninstalling, and recreates it after the executable exits.
        /// </summary>
        private ServiceController serviceController;
        /// <summary>
        /// Machine-scope configuration manager, handed to the export and import dialogs.
        /// </summary>
        private IConfigManager registry;

        /// <summary>
        /// Opens the machine-scope configuration and binds the controller before any handler can
        /// run, because every service query goes through these fields.
        /// </summary>
        public Administration() {
            InitializeComponent();
            registry = new RoboConfigManager<RoboXMLConfig>("Robo-FTP_Server 3.5", ConfigScope.Machine, true);
            sInstallDir = registry.InstallDir;
            serviceController = new ServiceController("RoboFTPServer");

            // Index 0 is only a starting default; LoadServiceSettings replaces both selections
            // with what WMI reports for an installed service.
            comboBoxLogin.SelectedIndex = 0;
            comboBoxStartup.SelectedIndex = 0;
        }

        /// <summary>
        /// Each read reruns the WMI query and rebuilds the install controls, so this is a full
        /// refresh, not a cached flag.
        /// </summary>
        private Boolean ServiceInstalled {
            get { return LoadServiceSettings(); }
        }

        /// <summary>
        /// Each read also sets the status box and the three control buttons, so any code that
        /// compares against it refreshes the form as a side effect.
        /// </summary>
        public ServiceControllerStatus ServiceState {
            get {
                if (ServiceInstalled) {
                    // Refresh discards the controller's cached status so the value matches the
                    // service now.
                    serviceController.Refresh();
                    textBoxStatus.Text = serviceController.Status.ToString();
                    // Stopped enables only Start, Running enables Stop and Restart, and any
                    // pending state disables all three until the next read.
                    if (serviceController.Status == ServiceControllerStatus.Stopped) {
                        buttonStart.Enabled = true;
                        buttonRestart.Enabled = false;
                        buttonStop.Enabled = false;
                    } else if (serviceController.Status == ServiceControllerStatus.Running) {
                        buttonStop.Enabled = true;
                        buttonRestart.Enabled = true;
                        buttonStart.Enabled = false;
                    } else {
                        buttonStart.Enabled = false;
                        buttonRestart.Enabled = false;
                        buttonStop.Enabled = false;
                    }
                    return serviceController.Status;
                }
                // A missing service reports Stopped; the buttons are already disabled by the
                // not-installed branch of LoadServiceSettings.
                return ServiceControllerStatus.Stopped;
            }
        }

        private void Administration_Load(object sender, EventArgs e) {    
        }

        /// <summary>
        /// Returns true when the service exists. The first try copies start mode and account from
        /// WMI into the combo boxes, and the second try uses the controller's Status to decide
        /// between the installed and not-installed layouts.
        /// </summary>
        public Boolean LoadServiceSettings() {
            try {
                // An empty result, meaning no such service, skips the loop and leaves both combo
                // boxes unchanged.
                string query = "select StartName, StartMode from Win32_Service where Name = 'RoboFTPServer'";

                SelectQuery sq = new SelectQuery(query);
                using (ManagementObjectSearcher mos = new ManagementObjectSearcher(sq)) {
                    int index = -1;
                    foreach (ManagementObject queryObj in mos.Get()) {
                        // FindString does a prefix match against the combo items; a mode with no
                        // matching item leaves the selection as it was.
                        index = comboBoxStartup.FindString(queryObj["StartMode"].ToString());
                        if (index > -1) {
                            comboBoxStartup.SelectedIndex = index;
                        }
                        string value = queryObj["StartName"].ToString();
                            // Both spellings of the network service account map to index 1,
                            // LocalSystem maps to 0, and any other account is treated as a custom
                            // account at index 2 whose name fills the username box.
                            switch (value) {
                                case @"NT AUTHORITY\NetworkService":
                                    comboBoxLogin.SelectedIndex = 1;
                                    break;
                                case "NetworkService":
                                    comboBoxLogin.SelectedIndex = 1;
                                    break;
                                case "LocalSystem":
                                    comboBoxLogin.SelectedIndex = 0;
                                    break;
                                default:
                                    comboBoxLogin.SelectedIndex = 2;
                                    textBoxUsername.Text = value;
                                    break;
                            }
                    }
                }
            } catch {
                // ignore failure and just use existing settings
            }
            try {                
                // Reading Status on a controller bound to a service that does not exist throws,
                // which sends control to the not-installed branch below.
                textBoxStatus.Text = serviceController.Status.ToString();

                buttonInstall.Text    = "Uninstall";
                comboBoxStartup.Enabled = false;
                comboBoxLogin.Enabled = false;
                labelUsername.Visible = false;
                labelPassword.Visible = false;
                labelVerify.Visible   = false;
                textBoxUsername.Visible = false;
                textBoxPassword.Visible = false;
                textBoxVerify.Visible   = false;
                buttonBrowse.Visible = false;
                buttonInstall.Enabled = true;
                return true;

            } catch {
                // not installed
                buttonStart.Enabled   = false;
                // Start and the other control buttons stay off until an install succeeds, and the
                // account and startup choices become editable again.
                buttonRestart.Enabled = false;
                buttonStop.Enabled    = false;
                buttonInstall.Text = "Install";
                comboBoxStartup.Enabled = true;
                comboBoxLogin.Enabled = true;
                textBoxStatus.Text = "Service Not Installed";                               
                // Shows or hides the credential fields for the chosen account type and decides
                // whether Install is enabled.
                InstallDataTest();
                return false;
            }
        }

        /// <summary>
        /// The configuration is saved first; a save failure is ignored so the stop still goes
        /// ahead.
        /// </summary>
        private void buttonStop_Click(object sender, EventArgs e) {
            try {
                if (ServiceState != ServiceControllerStatus.Stopped) {
                    // save current configuration before stopping the service
                    try {
                        RSGlobalConfig config = new RSGlobalConfig();
                        config.SaveConfig();
                    } catch {
                        // error saving config
                    }
                    textBoxStatus.Text = "Stopping...";
                    serviceController.Stop();
                    // Blocks the UI thread for up to 60 seconds; if the service does not reach
                    // Stopped in time, WaitForStatus throws and the catch below reports it.
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0,0,60));
                    textBoxStatus.Text = ServiceState.ToString();
                }
            } catch (Exception ex) {
                // The message reads ServiceState again, which also refreshes the buttons to the
                // state after the failure.
                Program.HandleException(ex, "Could not stop service. Current status is " + ServiceState);
            }
        }


        /// <summary>
        /// The service is started only if it is not already running, but StartServers runs whenever
        /// the state ends up as Running, so an already running service still gets its servers
        /// started.
        /// </summary>
        private void buttonStart_Click(object sender, EventArgs e) {
            try {
                if (ServiceState != ServiceControllerStatus.Running) {
                    textBoxStatus.Text = "Starting...";
                    serviceController.Start();
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0,0,60));
                }
                try {
                    // A failure in StartServers is reported separately, so the user can tell it
                    // apart from a failure to start the service.
                    if (ServiceState == ServiceControllerStatus.Running) {
                        Program.MainForm.StartServers();
                    }
                } catch (Exception ex) {
                    Program.HandleException(ex, "RoboFTPServer.exe is installed as a Windows Service but the following error happened while attempting to start the server(s):\n\n");
                }
            } catch (Exception ex) {
                Program.HandleException(ex, "Could not start service. Current status is " + ServiceState);
            }
        }

        /// <summary>
        /// Start runs only if the stop really reached Stopped; a failed or timed-out stop leaves
        /// the service as it is.
        /// </summary>
        private void buttonRestart_Click(object sender, EventArgs e) {
            buttonStop_Click(sender, e);
            if (ServiceState == ServiceControllerStatus.Stopped) {
                buttonStart_Click(sender, e);
            }
        }

        /// <summary>
        /// One button does both jobs: an installed service is stopped and unregistered, otherwise
        /// the service is registered with the chosen account and startup mode. Either way the
        /// server executable is run from the install directory.
        /// </summary>
        private void buttonInstall_Click(object sender, EventArgs e) {
            try {
                // This local copy hides the registry field for the rest of the method;
                // SetPermissions below uses it.
                IConfigManager registry = new RoboConfigManager<RoboXMLConfig>("Robo-FTP_Server 3.5", ConfigScope.Machine, true);
                String InstallDir = registry.InstallDir;

                Process proc = new Process();
                proc.StartInfo.FileName = InstallDir + @"\RoboFTPServer.exe";
                if (ServiceInstalled) {
                    buttonStop_Click(sender, e);
                    // Uninstalling is abandoned if the service could not be stopped.
                    if (ServiceState != ServiceControllerStatus.Stopped) {
                        return; // service did not stop
                    }          
                    // Released before unregistering; it is recreated after the executable exits so
                    // later status reads have a controller to use.
                    serviceController.Close();
                    serviceController = null;
                    proc.StartInfo.Arguments = "-UnRegServer";
                } else
                    if (comboBoxLogin.SelectedIndex == 2) {
                        if (!textBoxUsername.Text.Contains("\\")) {
                            char[] splitter = { '@' };
                            String[] parts = textBoxUsername.Text.Split(splitter);
                            // convert upn to NTLM format
                            if (parts.Length == 2) {
                                textBoxUsername.Text = parts[1] + "\\" + parts[0];
                            } else {
                                textBoxUsername.Text = Environment.MachineName + "\\" + textBoxUsername.Text;
                            }
                        } else if (textBoxUsername.Text.StartsWith(".\\")) {
                            // it wants local machine name instead of ".\"
                            textBoxUsername.Text = Environment.MachineName + textBoxUsername.Text.Substring(1);
                        }
                        // The account and startup mode are passed in one quoted "account:mode"
                        // argument, followed by the password as a separate argument.
                        proc.StartInfo.Arguments = String.Format("-Service \"{0}:{1}\" {2}", textBoxUsername.Text, comboBoxStartup.Text, textBoxPassword.Text);

                        try {
                            // A failure to grant registry permissions is shown and logged as a
                            // warning but does not stop the install.
                            registry.SetPermissions(textBoxUsername.Text);
                        } catch (Exception ex) {
                            string sMessage = String.Format("Could not set registry permissions for {0}: {1}", textBoxUsername.Text, ex.Message);
                            Program.Show(sMessage, "Robo-FTP Server", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            logger.Warn(sMessage);
                            logger.Warn(ex);
                        }
                        Program.MainForm.GrantLogonAsService(textBoxUsername.Text);
                    } else {
                        // For the built-in accounts, the visible text of both combo boxes forms
                        // the "account:mode" argument.
                        proc.StartInfo.Arguments = String.Format("-Service {0}:{1}",comboBoxLogin.Text, comboBoxStartup.Text);
                    }
                
                proc.StartInfo.UseShellExecute = false;
                // The install directory may end with a backslash, which is trimmed before it is
                // used as the working directory.
                proc.StartInfo.WorkingDirectory = InstallDir.TrimEnd('\\');

                proc.Start();
                // Waits at most 30 seconds; the method carries on even if the executable is still
                // running.
                proc.WaitForExit(30000); // milliseconds
                if (serviceController == null) {
                    serviceController = new ServiceController("RoboFTPServer"); // without it, Stop and Restart show a control error
                }
                // ServiceInstalled runs the refresh again, so after an uninstall this is false and
                // nothing starts.
                if (ServiceInstalled && (comboBoxStartup.SelectedIndex == 0)) {
                    //  start automatic if requested
                    buttonStart_Click(sender, e);
                }
            } catch (Exception ex) {
                Program.HandleException(ex, "Could not install/remove service.");
            }
        }

        private void buttonBrowse_Click(object sender, EventArgs e) {
            DirectoryObjectPickerDialog dialog = new DirectoryObjectPickerDialog(); // standard picker first
            dialog.AllowedObjectTypes = ObjectTypes.Users;
            dialog.DefaultObjectTypes = ObjectTypes.Users;
            dialog.AllowedLocations = Locations.All;
            dialog.DefaultLocations = Locations.LocalComputer;
            dialog.MultiSelect = false;
            dialog.ShowAdvancedView = true; // to display full domain name of each found object
            try {
                // Throws when the machine is not in a domain, which leaves the default location on
                // the local computer.
                Domain.GetComputerDomain();
                dialog.DefaultLocations = Locations.JoinedDomain;
            } catch {
                // not part of a domain
            }

            // Nothing changes unless the user confirms with OK.
            DialogResult result = Program.CommonDialog(dialog);
            if (result == DialogResult.OK) {
                DirectoryObject user = dialog.SelectedObject;
                logger.InfoFormat("user.Name = '{0}', user.Path = '{1}', \r\nuser.Upn = '{2}', user.SchemaClassName = '{3}'",
                    user.Name, user.Path, user.Upn, user.SchemaClassName);

                // an old AD server may give no UPN: then parse the user out of the path
                if (user.Upn.Length == 0) {
                    string domain = "";
                    string userName = "";
                    // Worked out before the branches so it can be used when the path is not LDAP
                    // or LDAP parsing fails.
                    int i = user.Path.IndexOf(Environment.MachineName);

                    if (user.Path.StartsWith("LDAP://") && UserSettings.parseLDAP(user.Path, ref domain, ref userName)) { // if the domain and user were successfully parsed
                        textBoxUsername.Text = domain + "\\" + userName;
                    } else if (i != -1) { // found self in the path name
                        textBoxUsername.Text = user.Path.Substring(i).Replace('/', '\\');
                    } else {
                        logger.ErrorFormat("Could not parse user out of {0}", user.Path);
                        // buttonInstall_Click expands the ".\" prefix to the machine name at
                        // install time.
                        textBoxUsername.Text = ".\\" + user.Name; // use local machine name
                    }
                }
                else {
                    textBoxUsername.Text = user.Upn;
                }
            }
        }

        /// <summary>
        /// Called from the login combo and from the three credential text boxes, so the Install
        /// button tracks each edit.
        /// </summary>
        private void InstallDataTest() {
            if (comboBoxLogin.SelectedIndex == 2) {
                labelUsername.Visible = true;
                labelPassword.Visible = true;
                labelVerify.Visible = true;
                textBoxUsername.Visible = true;
                textBoxPassword.Visible = true;
                textBoxVerify.Visible = true;
                buttonBrowse.Visible = true;
                // For a custom account, Install needs a username, a password, and a matching
                // confirmation; any empty field or mismatch disables it.
                if ((textBoxPassword.Text.Length > 0) && (textBoxUsername.Text.Length > 0) && (textBoxPassword.Text == textBoxVerify.Text)) {
                    buttonInstall.Enabled = true;
                } else {
                    buttonInstall.Enabled = false;
                }
            } else {
                labelUsername.Visible = false;
                labelPassword.Visible = false;
                labelVerify.Visible = false;
                textBoxUsername.Visible = false;
                textBoxPassword.Visible = false;
                textBoxVerify.Visible = false;
                buttonBrowse.Visible = false;
                buttonInstall.Enabled = true;
            }
        }

        /// <summary>
        /// Each change of account type reshapes the credential fields straight away.
        /// </summary>
        private void comboBoxLogin_SelectedIndexChanged(object sender, EventArgs e) {
            InstallDataTest();
        }

        private void textBoxUsername_TextChanged(object sender, EventArgs e) {
            InstallDataTest();
        }

        private void textBoxPassword_TextChanged(object sender, EventArgs e) {
            InstallDataTest();
        }

        private void textBoxVerify_TextChanged(object sender, EventArgs e) {
            InstallDataTest();
        }

        /// <summary>
        /// F5 reruns the service query and rebuilds the form.
        /// </summary>
        private void tabControlAdministration_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            if (e.KeyCode == Keys.F5) {
                LoadServiceSettings();
            }
        }

        /// <summary>
        /// After the user confirms, the export dialog runs against a stopped service, and the
        /// service is restarted only if this handler stopped it.
        /// </summary>
        private void buttonExport_Click(object sender, EventArgs e) {
            DialogResult Result = Program.Show("Settings management requires stopping the Robo-FTP Server service.\r\nIt will be restarted after you are done.\r\nWould you like to proceed?", "Robo-FTP Server 3.5", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (Result == DialogResult.OK) {
                ServiceController sc = new ServiceController("RoboFTPServer");
                try {
                    bool bStopped = false;
                    // bStopped records whether this handler stopped the service, so one that was
                    // already stopped stays stopped.
                    if (sc.Status != ServiceControllerStatus.Stopped) {
                        bStopped = true;
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 60));  // prevent update of file
                    }

                    // The using block disposes the dialog before the service is restarted.
                    using (ExportSettings Export = new ExportSettings(registry, "Robo-FTP Server")) {
                        Export.Destination = ConfigScope.Machine;
                        Program.ShowDialog(Export);
                    }
                    if (bStopped) {
                        sc.Start();
                        sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 60));
                    }
                } catch (Exception) {
                    // Any failure, including a missing service or a wait timeout, shows this one
                    // generic message.
                    Program.Show("Service installation problem. Please contact support", "Robo-FTP Server 3.5");
                }
            }
        }

        /// <summary>
        /// Switches the tab control to the page at the given index.
        /// </summary>
        public void SelectPage(int idx) {
            tabControlAdministration.SelectedIndex = idx;
        }

        /// <summary>
        /// Performs the export of settings and files.
        /// </summary>
        public static bool Export(BackgroundWorker worker, string outputPath, bool bWithConfig, bool bWithPGPKeys, bool bWithFrameWork, bool bWithFiles) {
            // Static so it can run from a background worker without a control instance; it builds
            // its own controller and configuration manager and does not touch form fields.
            ServiceController serviceController = new ServiceController("RoboFTPServer");
            IConfigManager registry = new RoboConfigManager<RoboXMLConfig>("Robo-FTP_Server 3.5", ConfigScope.Machine, true);


            // Declared outside the try so the catch knows whether this call stopped the service.
            bool bStopped = false;
            try {
                if (serviceController.Status != ServiceControllerStatus.Stopped) {
                    bStopped = true;
                    serviceController.Stop();
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 60));  // prevent update of file
                }

                using (ExportSettings Export = new ExportSettings(registry, "Robo-FTP Server")) {
                    bool overwriteExisting = true;
                    string masterConfigUser = "";
                    // Null if the manager is not this concrete type; overWriteConfigFromWeb then
                    // stays false and ExportAll gets true as its second argument.
                    RoboConfigManager<RoboXMLConfig> rc = registry as RoboConfigManager<RoboXMLConfig>;
                    ILog logger = LogManager.GetLogger<Administration>();
                    bool overWriteConfigFromWeb = false;
                    if (rc != null) {
                        overWriteConfigFromWeb = rc.LMConfig.Writable;
                    }
                    // The master config user is passed empty and existing output is always
                    // overwritten; the four flags pick which parts go into the export.
                    SettingsExporter.ExportAll(outputPath, !overWriteConfigFromWeb, masterConfigUser, (RoboConfigManager<RoboXMLConfig>)rc, worker, logger, overwriteExisting, bWithConfig, bWithPGPKeys, bWithFrameWork, bWithFiles);
                }
                if (bStopped) {
                    serviceController.Start();
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 60));
                }
            } catch (Exception) {
                // A service that this export stopped is started again.
                if (bStopped && serviceController.Status == ServiceControllerStatus.Stopped)
                    serviceController.Start();
                // False covers every failure, whether in stopping, exporting or restarting.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same stop, dialog and conditional restart as export, but the imported settings go to the
        /// configurable scope, and Sync then marks a master's slaves as out of date.
        /// </summary>
        private void buttonImport_Click_1(object sender, EventArgs e) {
            DialogResult Result = Program.Show("Settings management requires stopping the Robo-FTP Server service.\r\nIt will be restarted after you are done.\r\nWould you like to proceed?", "Robo-FTP Server 3.5", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (Result == DialogResult.OK) {
                ServiceController sc = new ServiceController("RoboFTPServer");
                try {
                    bool bStopped = false;
                    if (sc.Status != ServiceControllerStatus.Stopped) {
                        bStopped = true;
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 60));  // prevent update of file
                    }

                    // The import is done while the service is stopped.
                    using (ImportSettingsFile Import = new ImportSettingsFile(registry, "Robo-FTP Server")) {
                        Import.Destination = ConfigScope.Configurable;
                        Program.ShowDialog(Import);
                    }
                    if (bStopped) {
                        sc.Start();
                        sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 60));
                    }
                    // Has an effect only when this server is a sync master; it reminds the user
                    // that the slaves need a push.
                    Sync();
                } catch (Exception) {
                    Program.Show("Service installation problem. Please contact support", "Robo-FTP Server 3.5");
                }
            }
        }
        /// <summary>
        /// Rebuilds the sync section from the Servers[1] entry: it hides every optional field, then
        /// shows only those that fit the stored role.
        /// </summary>
        public void LoadConfigSyncSettings() {
            // Hiding first ensures that switching roles does not leave the other role's fields
            // showing.
            HideExtraSettings();
            RSGlobalConfig config = new RSGlobalConfig();
            RSServerConfig serverCfg = config.Servers[1];
            // A normal license forces the Disabled role into the config and into the radio
            // buttons, and the rest is skipped.
            if (ProcessUtils.IsLicenseNormal()){
                syncBehaviorMasterRB.Checked = false;
                syncBehaviorSlaveRB.Checked = false;
                syncBehaviorDisabledRB.Checked = true;
                serverCfg.ConfigSyncBehavior = (int)SyncBehavior.Disabled;
                return;
            }
            
            // When the text differs, setting it raises slaveListTextbox_TextChanged, which writes
            // the same text back to ConfigSyncSlaves.
            slaveListTextbox.Text = serverCfg.ConfigSyncSlaves;
            slaveIdTextbox.Text = serverCfg.ConfigSyncSlaveID;
            // All three are cleared first so only the case below leaves one checked.
            syncBehaviorMasterRB.Checked = syncBehaviorSlaveRB.Checked = syncBehaviorDisabledRB.Checked = false;
            switch (serverCfg.ConfigSyncBehavior) {
                case (int)SyncBehavior.Master:
                    syncBehaviorMasterRB.Checked = true;
                    slaveListLabel.Visible = true;
                    slaveListTextbox.Visible = true;
                    slaveListHowtoLabel.Visible = true;
                    buttonPushChanges.Enabled = buttonPushChanges.Visible = true;
                    break;
                case (int)SyncBehavior.Slave:
                    syncBehaviorSlaveRB.Checked = true;
                    // A new slave ID is "x" followed by a lowercase hyphenated GUID, the form that
                    // PushConfigToSlave's pattern accepts.
                    if (serverCfg.ConfigSyncSlaveID.Length == 0) {
                        serverCfg.ConfigSyncSlaveID = "x" + Guid.NewGuid().ToString();
                        slaveIdTextbox.Text = serverCfg.ConfigSyncSlaveID;
                    }
                    // A slave needs a user account named after its ID; one is created if it is
                    // missing.
                    if (!UserSettings.UserExists(serverCfg.ConfigSyncSlaveID)) {
                        UserSettings.AddSlaveUser(serverCfg.ConfigSyncSlaveID);
                    }
                    slaveIdLabel.Visible = true;
                    slaveIdTextbox.Visible = true;
                    buttonPushChanges.Enabled = buttonPushChanges.Visible = false;
                    break;
                default:
                    syncBehaviorDisabledRB.Checked = true;
                    break;
            }
            // Sets the push button for all three roles in one place, including the default case,
            // which leaves it alone inside the switch.
            buttonPushChanges.Enabled = buttonPushChanges.Visible = syncBehaviorMasterRB.Checked;
        }

        /// <summary>
        /// Static so import and other editors can call it. It does nothing unless this server is a
        /// master, and the reminder shows only when SaveNeeded goes from false to true, so repeated
        /// edits show it once until PushChanges clears the flag.
        /// </summary>
        public static void Sync() {
            RSGlobalConfig config = new RSGlobalConfig();
            RSServerConfig serverCfg = config.Servers[1];
            if (serverCfg.ConfigSyncBehavior != (int)SyncBehavior.Master) {
                return;
            }
            if (!Program.SaveNeeded) {
                Program.Show("When you are done making changes you will need to go to the Administration page and synchronize your configuration slaves", "Robo-FTP Server 3.5");
            }
            Program.SaveNeeded = true;
        }

        /// <summary>
        /// Hides the slave-list and slave-ID fields, the starting point that LoadConfigSyncSettings
        /// builds on.
        /// </summary>
        private void HideExtraSettings() {
            slaveListLabel.Visible = false;
            slaveListTextbox.Visible = false;
            slaveListHowtoLabel.Visible = false;
            slaveIdLabel.Visible = false;
            slaveIdTextbox.Visible = false;
        }

        /// <summary>
        /// True tells the caller to stop. An evaluation license warns but allows the change, a
        /// normal license refuses and puts the radios back to Disabled, and any other license goes
        /// ahead silently.
        /// </summary>
        private bool RestrictConfigSync() {
            if (ProcessUtils.IsLicenseEval()) {
                Program.Show("WARNING: ConfigSync is an enterprise-only feature. It will work during the evaluation period, but will be disabled upon activation with a non-Enterprise serial number.", "Robo-FTP Server 3.5");
                return false; // continue execution, but display warning message anyway
            } else if (ProcessUtils.IsLicenseNormal()) {
                // The radios are reset here because the user's click has already checked the new
                // one.
                Program.Show("ConfigSync is an enterprise-only feature. Please purchase an enterprise license to enable ConfigSync.", "Robo-FTP Server 3.5");
                syncBehaviorDisabledRB.Checked = true;
                syncBehaviorMasterRB.Checked = false;
                syncBehaviorSlaveRB.Checked = false;
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Writes the Disabled role and then redraws the section from config.
        /// </summary>
        private void syncBehaviorDisabledRB_Click(object sender, EventArgs e) {
            if (RestrictConfigSync()) {
                return;
            }
            
            RSGlobalConfig config = new RSGlobalConfig();
            RSServerConfig serverCfg = config.Servers[1];
            serverCfg.ConfigSyncBehavior = (int)SyncBehavior.Disabled;
            
            LoadConfigSyncSettings();
        }

        /// <summary>
        /// Writes the Master role and then redraws, which shows the slave list and the push button.
        /// </summary>
        private void syncBehaviorMasterRB_Click(object sender, EventArgs e) {
            if (RestrictConfigSync()) {
                return;
            }
            
            RSGlobalConfig config = new RSGlobalConfig();
            RSServerConfig serverCfg = config.Servers[1];
            serverCfg.ConfigSyncBehavior = (int)SyncBehavior.Master;
            
            LoadConfigSyncSettings();
        }

        /// <summary>
        /// Pushes one folder or file to one slave. The entry must split on ':' into exactly three
        /// parts (ID, host, port), and the ID must match the slave-ID pattern. Returns false with
        /// errMsg set on any failure.
        /// </summary>
        private static bool PushConfigToSlave(string slaveCookie, string configPath, ProgressBarForm pbForm, ref string errMsg) {
            RSGlobalConfig config = new RSGlobalConfig();
            RSServerConfig serverCfg = config.Servers[1];
            
            ILog logger = LogManager.GetLogger<Administration>();
            // Empty pieces are dropped, so "id::host:80" still yields three parts, while a host
            // that contains colons gives more than three and is rejected.
            var slaves = slaveCookie.Split(new[]{':'},StringSplitOptions.RemoveEmptyEntries);
            if (slaves.Length != 3) {
                errMsg = "Slave information does not match format GUID:SLAVE_HOSTNAME_OR_IP:SLAVE_PORT_NUMBER";
                return false;
            }
            string service_id = slaves[0];
            string hostname = slaves [1];
            string portString = slaves[2];
            Int32 port = 80;
            // A port that does not parse is rejected; the 80 assigned above is overwritten by
            // TryParse.
            if (!Int32.TryParse(portString, out port)) {
                errMsg = "Given slave port number (" + portString + ") is not a valid integer";
                return false;
            }
            // Accepts "x" plus 32 lowercase hex digits in 8-4-4-4-12 groups, with optional hyphens
            // and optional enclosing braces or parentheses; uppercase hex fails because the match
            // is case-sensitive.
            if (!System.Text.RegularExpressions.Regex.IsMatch(service_id, @"^x[{(]?[0-9a-f]{8}[-]?([0-9a-f]{4}[-]?){3}[0-9a-f]{12}[)}]?$")) {
                errMsg = service_id + " is not a valid slave ID";
                return false;
            }
            const int timeout_seconds = 30;
            try {
                pbForm.Status = ("Pushing configuration to " + hostname);
                // The ID reversed character by character is passed as the fourth PushConfig
                // argument; for example "xab12" becomes "21bax".
                char[] chars = service_id.ToCharArray();
                Array.Reverse(chars);
                string reversedCookie = new string(chars);
                // Each call has a 30-second timeout.
                serverCfg.PushConfig(hostname, port, service_id, reversedCookie, timeout_seconds, configPath);
            } catch (Exception ex) {
                logger.Error("ConfigSync Error", ex);
                // Error text for connection failures and for upload or listing failures is
                // replaced with advice; any other message is passed on unchanged after the error
                // is logged.
                if (ex.Message.Contains("Connection error: 1150") || ex.Message.Contains("Connection error: 1030")) {
                    errMsg = "Could not connect to server with Slave ID " + service_id + " on host " + hostname + ". Verify that the host has its HTTP server turned on and running on port " + portString + ". If this error persists, please contact technical support.";
                }
                else if (ex.Message.Contains("Upload error:") || ex.Message.Contains("Listing error:")){
                    errMsg = "Could not upload configuration to server with Slave ID " + service_id + " on host " + hostname + ". Verify that the Slave ID is correct for this server. If this error persists, please contact technical support.";
                }
                else{
                    errMsg = ex.Message;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resolves through DNS and uses the first address returned; an empty result throws
        /// ArgumentException.
        /// </summary>
        private static System.Net.IPEndPoint GetIPEndPointFromHostName(string hostName, int port) {
            var addresses = System.Net.Dns.GetHostAddresses(hostName);
            if (addresses.Length == 0) {
                throw new ArgumentException(
                    "Unable to retrieve address from specified host name.",
                    "hostName"
                );
            }
            // Only the first address is tried, even when the name resolves to several.
            return new System.Net.IPEndPoint(addresses[0], port);
        }

        /// <summary>
        /// Polls until the slave accepts a TCP connection on its port, so callers can wait for it
        /// to come back up. It returns false silently on a badly formed entry and false with a
        /// reported error after five minutes.
        /// </summary>
        private static bool WaitForConfigSlave(string slaveCookie, string configPath, ProgressBarForm pbForm) {
            // Parsed like PushConfigToSlave but without the slave-ID pattern check.
            var slaves = slaveCookie.Split(new char[1] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (slaves.Length != 3) {
                return false;
            }
            string service_id = slaves[0];
            string hostname = slaves [1];
            string portString = slaves[2];
            Int32 port = 80;
            if (!Int32.TryParse(portString, out port)) {
                return false;
            }
            DateTime startTime = DateTime.Now;
            // Resolved once before the loop, so the same address is used on every attempt.
            System.Net.IPEndPoint endpoint = GetIPEndPointFromHostName(hostname, port);
            System.Net.Sockets.TcpClient tcpClient = new System.Net.Sockets.TcpClient();
            pbForm.Status = (string.Format("Waiting for {0} to complete application of changes", hostname));
            // A successful connect is closed at once; the loop only checks that the port is
            // reachable.
            while (true) {
                try {
                    tcpClient.Connect(endpoint);
                    tcpClient.Close();
                    break;
                }
                catch (Exception ex) {
                    // Measured from the first attempt, so the limit is five minutes in total
                    // however long each connect takes to fail.
                    if ((DateTime.Now - startTime).TotalMinutes >= 5) {
                        Program.HandleException(ex, "slave did not restart in 5 minutes");
                        return false;
                    }
                    // One second between attempts.
                    System.Threading.Thread.Sleep(1 * 1000);
                }
            }
            return true;
        }

        /// <summary>
        /// The work callback run by the progress form. Each line of the slave list is pushed four
        /// folders and then config.xml, and a failure stops that slave and moves on to the next.
        /// </summary>
        private static void DoSomeWork(Object status) {
            RSGlobalConfig config = new RSGlobalConfig();
            RSServerConfig serverCfg = config.Servers[1];
            
            // Every pushed path sits under ProgramData in the install directory.
            var configPath = System.IO.Path.Combine(config.InstallDir, "ProgramData");
            // The progress form passes itself as the callback state, and it is used for status
            // text.
            ProgressBarForm pbForm = (ProgressBarForm)status;
            var slaveListText = serverCfg.ConfigSyncSlaves;
            // One slave per line; blank lines and either line-ending style are skipped.
            var slaveList = new List<String>(slaveListText.Split(new[]{'\r','\n'}, StringSplitOptions.RemoveEmptyEntries));
            // The loop walks a copy so that slaveList.Remove inside it does not break the
            // enumeration.
            foreach (String slave in new List<string>(slaveList)) {
                string errMsg = "";
                bool actionSucceeded = true;

                // Folders go first; the first folder that fails shows its error and skips the rest
                // of this slave, including config.xml.
                foreach (String path in new[]{"PGP Keys", "Scripts", "Server Keys", "SSL Certificates"}) {
                    if (!PushConfigToSlave(slave, System.IO.Path.Combine(configPath, path), pbForm, ref errMsg)) {
                        Program.Show(errMsg, "ConfigSync Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        slaveList.Remove(slave);
                        actionSucceeded = false;
                        break;
                    }
                }
                // config.xml is sent last and only after all four folders have succeeded.
                if (actionSucceeded && !PushConfigToSlave(slave, System.IO.Path.Combine(configPath, "config.xml"), pbForm, ref errMsg)) {
                    Program.Show(errMsg, "ConfigSync Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    slaveList.Remove(slave);
                }
            }
        }

        /// <summary>
        /// Each edit writes the whole text box into ConfigSyncSlaves, so the stored list always
        /// matches what is shown.
        /// </summary>
        private void slaveListTextbox_TextChanged(object sender, EventArgs e) {
            
            RSGlobalConfig config = new RSGlobalConfig();
            RSServerConfig serverCfg = config.Servers[1];
            serverCfg.ConfigSyncSlaves = slaveListTextbox.Text;
        }

        /// <summary>
        /// Makes this server a slave: it sets the role, creates a slave ID and matching user if
        /// needed, and makes sure an HTTP port is set so pushes can arrive.
        /// </summary>
        private void syncBehaviorSlaveRB_Click(object sender, EventArgs e) {
            if (RestrictConfigSync()){
                return;
            }
            RSGlobalConfig config = new RSGlobalConfig();
            RSServerConfig serverCfg = config.Servers[1];
            serverCfg.ConfigSyncBehavior = (int)SyncBehavior.Slave;
            // Same ID creation as in LoadConfigSyncSettings, so the ID exists before the user
            // account is checked.
            if (serverCfg.ConfigSyncSlaveID.Length == 0) {
                serverCfg.ConfigSyncSlaveID = "x" + Guid.NewGuid().ToString();
                slaveIdTextbox.Text = serverCfg.ConfigSyncSlaveID;
            }
            if (!UserSettings.UserExists(serverCfg.ConfigSyncSlaveID)) {
                UserSettings.AddSlaveUser(serverCfg.ConfigSyncSlaveID);
            }
            // Zero means no HTTP listener; it is set to 80 after the user is told.
            if (serverCfg.HTTPPort == 0) {
                MessageBox.Show("Enabling HTTP listener so that after sync slaves will still accept sync requests", "Robo-FTP Server");
                serverCfg.HTTPPort = 80;
            }
            
            LoadConfigSyncSettings();
        }

        #region ConfigSync
        /// <summary>
        /// Runs DoSomeWork in a modal progress dialog and clears SaveNeeded once it closes, so the
        /// next edit brings back Sync's reminder.
        /// </summary>
        internal static void PushChanges() {
            Program.ShowDialog(new ProgressBarForm("Pushing master config to slaves...", new WaitCallback(DoSomeWork)));

            Program.SaveNeeded = false;
        }
        #endregion

        /// <summary>
        /// The button is visible and enabled only while the Master role is selected.
        /// </summary>
        private void buttonPushChanges_Click(object sender, EventArgs e) {
            PushChanges();
        }
    }
}
