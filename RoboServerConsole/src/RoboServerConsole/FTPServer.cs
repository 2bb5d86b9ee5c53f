/*
 * Provides a three-tab settings panel for general, TLS and disabled-command options. It reads and
 * writes server entry 1 of a freshly created RSGlobalConfig each time, and it starts or stops that
 * server. Each tab runs the same cycle. A Load method fills the controls and clears the tab's
 * dirty flag. Any edit sets the flag, which shows that tab's Apply and Cancel buttons. A Save
 * method validates the input, writes the entry, calls SaveConfig and Administration.Sync, and then
 * clears the flag. The three flags are shared state: they block tab switches and focus changes
 * while edits are unsaved, and they set CancelExiting on the main form to match.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RoboFTPServer;
using RoboServerConsole.Properties;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using Common.Logging;
using FenvaRen;

namespace RoboServerConsole {
    public class FTPServer : UserControl {
        /// <summary>
        /// Pairs the address string written to the configuration (Value) with the text shown in the
        /// listen-address combo box. ToString returns only the display text, because that is what
        /// the ComboBox renders for each item.
        /// </summary>
        public class MyComboBoxItem {
            private string _name;

            public string Value {
                get { return _value; }
            }

            private string _value;

            public MyComboBoxItem(string value, string name) {
                _name = name;
                _value = value;
            }

            public override string ToString() {
                return _name;
            }
        }

        /// <summary>
        /// Maps each address string to the combo item built for it, so a saved BindAddress can be
        /// turned back into the exact object held in Items. It is rebuilt on every general load. If
        /// two adapters report the same address, both items are added to the combo, but the key
        /// keeps only the later one.
        /// </summary>
        private Dictionary<string, MyComboBoxItem> DictionaryInterfaces;
        private NotifyIcon notifyIconTaskBar;
        /// <summary>
        /// User-scope configuration store, created once in the constructor. It is handed to the
        /// certificate list and passed to every certificate import in LoadSSLSettings.
        /// </summary>
        private IConfigManager m_Registry;
        /// <summary>
        /// Only LoadSSLSettings writes to this logger, tracing each step of reading the TLS
        /// settings.
        /// </summary>
        private ILog logger = LogManager.GetLogger<FTPServer>();

        /// <summary>
        /// True only while a handler forces the tab selection back. The SelectedIndexChanged event
        /// raised by that forced move sees the flag and returns at once, instead of running the
        /// unsaved-changes check a second time.
        /// </summary>
        private bool bReverting = false;
        /// <summary>
        /// Holds the root folder text as displayed after the most recent general load.
        /// </summary>
        private string sRootFolder = "";
        /// <summary>
        /// Backing fields for the three dirty flags. True means the tab has edits that are not yet
        /// saved. Handlers assign these fields directly when the flag must change without touching
        /// the Apply and Cancel buttons.
        /// </summary>
        private bool bGeneralCommit = false;
        private bool bSSLCommit = false;
        private bool bAdvancedCommit = false;

        /// <summary>
        /// Write-only property. It swaps the tray icon between the active and standby images and
        /// stores no value of its own, so callers must decide for themselves whether any server is
        /// running.
        /// </summary>
        public bool IsAnyServerActive {
            set {
                if (value)
                    notifyIconTaskBar.Icon = Resources.active;
                else
                    notifyIconTaskBar.Icon = Resources.standby;
            }
        }

        /// <summary>
        /// The running state is read back from the start button caption. The caption strings here
        /// must therefore match the getter exactly. Setting the property also locks or unlocks the
        /// inputs on all three tabs.
        /// </summary>
        public bool IsFTPServerActive {
            get { return buttonStartFTP.Text == "Stop FTP"; }
            set {
                if (value) {
                    buttonStartFTP.Text = "Stop FTP";
                    DisableGeneralSettings();
                    DisableSSLSettings();
                    DisableAdvanced();
                }
                else {
                    // The caption is changed before EnableSSLSettings runs, because that method
                    // reads IsFTPServerActive to decide whether the TLS checkbox may be edited. If
                    // this order were reversed, the checkbox would stay disabled after a stop.
                    buttonStartFTP.Text = "Start FTP";
                    EnableGeneralSettings();
                    EnableSSLSettings();
                    EnableAdvanced();
                }
            }
        }

        /// <summary>
        /// Besides recording unsaved general edits, this setter shows or hides Apply and Cancel. It
        /// also disables the start button, so the server cannot be toggled while general edits are
        /// pending.
        /// </summary>
        public bool GeneralCommit {
            get { return bGeneralCommit; }
            set {
                buttonGeneralSettingsOK.Visible = value;
                buttonGeneralSettingsCancel.Visible = value;
                buttonStartFTP.Enabled = !value;
                bGeneralCommit = value;
            }
        }

        /// <summary>
        /// Shows or hides the TLS tab's Apply and Cancel buttons. Unlike GeneralCommit, it leaves
        /// the start button alone.
        /// </summary>
        public bool SSLCommit {
            get { return bSSLCommit; }
            set {
                buttonSSLOptionsOK.Visible = value;
                buttonSSLOptionsCancel.Visible = value;
                bSSLCommit = value;
            }
        }

        /// <summary>
        /// Shows or hides the Advanced tab's Apply and Cancel buttons together with the flag.
        /// </summary>
        public bool AdvancedCommit {
            get { return bAdvancedCommit; }
            set {
                buttonAdvancedOK.Visible = value;
                buttonAdvancedCancel.Visible = value;
                bAdvancedCommit = value;
            }
        }

        /// <summary>
        /// The tray icon belongs to the host; this control only replaces its Icon. The
        /// configuration store must be created before the certificate list is initialized with it.
        /// </summary>
        public FTPServer(NotifyIcon mynotifyIcon) {
            InitializeComponent();
            notifyIconTaskBar = mynotifyIcon;
            m_Registry = new RoboConfigManager<RoboXMLConfig>("Robo-FTP_Server 3.5", ConfigScope.User, true);
            sslCertificates1.Initialize(m_Registry, "Robo-FTP Server Console", "Selected");
        }

        private void FTPServer_Load(object sender, EventArgs e) {
            // Hide the ... buttons to open the file selection dialog boxes since enabling this feature
            // will cause the application to receive an accident from the weak internal Microsoft
            // file selection code
            //
            // The functionality is virtually useless since the application is running as a service in
            // the context of the account running this console program, typically System. This account
            // has virtually no ability to browse the file system and there are no profiles available for
            // this account for a standard file dialog box.
            buttonLogonMessageFile.Visible = false;
            buttonLogoffMessageFile.Visible = false;

            // Every Apply and Cancel button starts hidden. They appear only when a commit property
            // is set to true.
            buttonGeneralSettingsOK.Visible = false;
            buttonGeneralSettingsCancel.Visible = false;
            buttonSSLOptionsOK.Visible = false;
            buttonSSLOptionsCancel.Visible = false;
            buttonAdvancedOK.Visible = false;
            buttonAdvancedCancel.Visible = false;
        }

        /// <summary>
        /// The TabControl has already switched tabs when this event fires. If another tab holds
        /// unsaved edits, the selection is forced back to that tab and the user is offered a save.
        /// Otherwise the newly shown tab reloads from the configuration. On tab 0 the TLS flag is
        /// checked before Advanced; on tabs 1 and 2 the general flag wins. Example: with unsaved
        /// Advanced edits, clicking tab 0 returns to tab 2 and asks. A successful SaveAdvanced then
        /// clears the flag, but the user stays on tab 2.
        /// </summary>
        private void tabControlFTPServer_SelectedIndexChanged(object sender, EventArgs e) {
            // Consumes the nested event raised by one of the forced reverts below, then clears the
            // flag.
            if (bReverting) {
                bReverting = false;
                return;
            }
            switch (tabControlFTPServer.SelectedIndex) {
                case 0:
                    if (bSSLCommit) {
                        bReverting = true;
                        tabControlFTPServer.SelectedIndex = 1;
                        bReverting = false;
                        // A Yes answer clears the flag only if SaveSSLSettings returns true. A No
                        // answer keeps both the edits and the flag, so the next tab click asks
                        // again.
                        DialogResult result = MessageBoxEx.Show(this, "Operation cancelled because changes were not saved.\n\nOK to save now?", "FTP SSL Options", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.Yes)
                            SSLCommit = !SaveSSLSettings();
                    }
                    else if (bAdvancedCommit) {
                        bReverting = true;
                        tabControlFTPServer.SelectedIndex = 2;
                        bReverting = false;
                        DialogResult result = MessageBoxEx.Show(this, "Operation cancelled because changes were not saved.\n\nOK to save now?", "FTP Advanced Settings", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.Yes)
                            AdvancedCommit = !SaveAdvanced();
                    }
                    else
                        LoadGeneralSettings();
                    break;
                case 1:
                    if (bGeneralCommit) {
                        bReverting = true;
                        tabControlFTPServer.SelectedIndex = 0;
                        bReverting = false;
                        // Same revert-then-ask pattern for pending general edits. The save result
                        // decides whether GeneralCommit stays set.
                        DialogResult result = MessageBoxEx.Show(this, "Operation cancelled because changes were not saved.\n\nOK to save now?", "FTP General Settings", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.Yes)
                            GeneralCommit = !SaveGeneralSettings();
                    }
                    else if (bAdvancedCommit) {
                        bReverting = true;
                        tabControlFTPServer.SelectedIndex = 2;
                        bReverting = false;
                        DialogResult result = MessageBoxEx.Show(this, "Operation cancelled because changes were not saved.\n\nOK to save now?", "FTP Advanced Settings", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.Yes)
                            AdvancedCommit = !SaveAdvanced();
                    }
                    else
                        LoadSSLSettings();
                    break;
                case 2:
                    // Tab 2 repeats the pattern: the general flag is checked first, then the TLS
                    // flag.
                    if (bGeneralCommit) {
                        bReverting = true;
                        tabControlFTPServer.SelectedIndex = 0;
                        bReverting = false;
                        DialogResult result = MessageBoxEx.Show(this, "Operation cancelled because changes were not saved.\n\nOK to save now?", "FTP General Settings", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.Yes)
                            GeneralCommit = !SaveGeneralSettings();
                    }
                    else if (bSSLCommit) {
                        bReverting = true;
                        tabControlFTPServer.SelectedIndex = 1;
                        bReverting = false;
                        DialogResult result = MessageBoxEx.Show(this, "Operation cancelled because changes were not saved.\n\nOK to save now?", "FTP SSL Options", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.Yes)
                            SSLCommit = !SaveSSLSettings();
                    }
                    else
                        LoadAdvanced();
                    break;
            }
        }

        /// <summary>
        /// F5 reloads the tab currently shown. Each Load method does nothing while its own tab has
        /// unsaved edits, so F5 never discards them.
        /// </summary>
        private void tabControlFTPServer_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            if (e.KeyCode == Keys.F5)
                switch (tabControlFTPServer.SelectedIndex) {
                    case 0:
                        LoadGeneralSettings();
                        break;
                    case 1:
                        LoadSSLSettings();
                        break;
                    case 2:
                        LoadAdvanced();
                        break;
                }
        }

        #region Tab 1: General Settings

        /// <summary>
        /// Does nothing while general edits are pending. Otherwise it rebuilds the address list
        /// from every unicast address of every adapter, then fills the fields from server entry 1.
        /// If listing the adapters throws, the method returns before reading the configuration, and
        /// the remaining fields keep their old values.
        /// </summary>
        public void LoadGeneralSettings() {
            if (!GeneralCommit) {
                DictionaryInterfaces = new Dictionary<string, MyComboBoxItem>();
                try {
                    comboBoxListenAddress.Items.Clear();

                    // The any-address entry is added first. It is therefore always the first item
                    // and always present as the fallback key used below.
                    DictionaryInterfaces[ProcessUtils.AnyAddress] = new MyComboBoxItem(ProcessUtils.AnyAddress, ProcessUtils.AnyAddress + " (All interfaces)");

                    comboBoxListenAddress.Items.Add(DictionaryInterfaces[ProcessUtils.AnyAddress]);

                    // When no network is reported, the combo offers only the any-address entry.
                    if (NetworkInterface.GetIsNetworkAvailable()) {
                        NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                        foreach (NetworkInterface nic in nics) {
                            foreach (UnicastIPAddressInformation uip in nic.GetIPProperties().UnicastAddresses) {
                                string key = uip.Address.ToString();
                                string value = key + " (" + nic.Name + ")";
                                DictionaryInterfaces[key] = new MyComboBoxItem(key, value);
                                comboBoxListenAddress.Items.Add(DictionaryInterfaces[key]);
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    Program.HandleException(ex, "Unable to load IP addresses.");
                    return;
                }
                RSGlobalConfig myGlobalConfig;
                RSServerConfig myServerConfig;

                try {
                    // Create instance of RoboFTPServer.RSGlobalConfig
                    myGlobalConfig = (RSGlobalConfig)Activator.CreateInstance(typeof(RSGlobalConfig));

                    // Create instance of RoboFTPServer.RSServerConfig
                    myServerConfig = myGlobalConfig.Servers[1];

                    // Get server settings, if it exists
                    textBoxFTPPort.Text = myServerConfig.FTPPort.ToString();
                    // Each of these assignments raises its TextChanged handler, which sets
                    // GeneralCommit. The flag is cleared again at the end of the load.
                    textBoxHTTPPort.Text = myServerConfig.HTTPPort.ToString();
                    textBoxMaxConnections.Text = myServerConfig.MaxConnections.ToString();
                    textBoxMaxUserConnections.Text = myServerConfig.PerUserConnections.ToString();
                    textBoxIdleTimeout.Text = myServerConfig.Timeout.ToString();

                    // An empty bind address, or one not found among the current adapters, falls
                    // back to the any-address item. After a successful load, SelectedItem is
                    // therefore never null, which the save methods rely on when they read Value.
                    if (myServerConfig.BindAddress != "" && DictionaryInterfaces.ContainsKey(myServerConfig.BindAddress))
                        comboBoxListenAddress.SelectedItem = DictionaryInterfaces[myServerConfig.BindAddress];
                    else
                        comboBoxListenAddress.SelectedItem = DictionaryInterfaces[ProcessUtils.AnyAddress];

                    // Trim removes the CRLF that SaveGeneralSettings appends. Example: a stored
                    // "Welcome\r\n" is shown as "Welcome".
                    textBoxLogonMessageFile.Text = myServerConfig.Banner.Trim();
                    textBoxLogoffMessageFile.Text = myServerConfig.LogoutMsg.Trim();

                    // An empty stored root falls back to an ftproot folder under the install
                    // directory, and FileInfo.FullName normalizes the path. Example: an install
                    // directory of D:\App is shown as D:\App\ftproot. A non-empty root is
                    // normalized the same way.
                    if (myServerConfig.RootDirectory == "") {
                        folderBrowserDialogRootFolder.SelectedPath = myGlobalConfig.InstallDir;
                        FileInfo f = new FileInfo(myGlobalConfig.InstallDir + "\\ftproot");
                        textBoxRootFolder.Text = f.FullName;
                    }
                    else {
                        FileInfo f = new FileInfo(myServerConfig.RootDirectory);
                        textBoxRootFolder.Text = f.FullName;
                    }

                    sRootFolder = textBoxRootFolder.Text;

                    // The saved RunServer flag, not the live process, sets the button caption and
                    // locks or unlocks the inputs.
                    if (myServerConfig.RunServer) IsFTPServerActive = true; else IsFTPServerActive = false;

                    textBoxRedirectPassiveIP.Text = myServerConfig.PasvIP;

                    // A stored 0 means the value is unset, so 1024 and 5000 are shown instead. Any
                    // other stored value outside the spinner range of 1024 to 65535 makes the
                    // Value setter throw, and the catch below reports it.
                    if (myServerConfig.MinPasvPort == 0)
                        numericUpDownMinimumPassivePort.Value = 1024;
                    else
                        numericUpDownMinimumPassivePort.Value = (decimal)myServerConfig.MinPasvPort;
                    if (myServerConfig.MaxPasvPort == 0)
                        numericUpDownMaximumPassivePort.Value = 5000;
                    else
                        numericUpDownMaximumPassivePort.Value = (decimal)myServerConfig.MaxPasvPort;

                    // The assignments above have fired every change handler. Clearing the flag
                    // last marks the freshly loaded values as saved and hides Apply and Cancel
                    // again.
                    GeneralCommit = false;
                }
                catch (Exception ex) {
                    Program.HandleException(ex, "Could not load FTP settings");
                }
            }
        }

        /// <summary>
        /// Returns true only after the entry has been written and synced. Callers negate the result
        /// into GeneralCommit, so any false return keeps Apply visible. The port fields are
        /// normalized first and may be rewritten in place: a blank field becomes 0, and a port
        /// found busy becomes 0 after a warning. A port that fails to parse or verify goes back to
        /// its stored value. Required fields and the passive range are checked next, and a missing
        /// root folder may be created.
        /// </summary>
        private bool SaveGeneralSettings() {
            // Create instance of RoboFTPServer.RSGlobalConfig
            RSGlobalConfig myGlobalConfig = (RSGlobalConfig)Activator.CreateInstance(typeof(RSGlobalConfig));

            // Create instance of RoboFTPServer.RSServerConfig
            RSServerConfig myServerConfig = myGlobalConfig.Servers[1];

            // PortInUse receives the selected listen address and returns a process id, or 0 when
            // the port is free. A nonzero id is used to name the owning process in the warning.
            // Example: entering 21 while another process listens there shows that process name,
            // and 0 is saved; the label describes 0 as disabled.
            textBoxFTPPort.Text = textBoxFTPPort.Text.Trim();
            if (textBoxFTPPort.Text == "")
                textBoxFTPPort.Text = "0";
            else {
                try {
                    Int32 iPort = Convert.ToInt32(textBoxFTPPort.Text);
                    Int32 ret = Program.MainForm.PortInUse(((MyComboBoxItem)comboBoxListenAddress.SelectedItem).Value, iPort);
                    if (ret != 0) {
                        MessageBoxEx.Show(this, "FTP Port " + textBoxFTPPort.Text + " is currently in use by " + System.Diagnostics.Process.GetProcessById(ret).ProcessName + "\r\nAs a result, FTP access will be disabled until the port is changed or the other process releases the port.", "Robo-FTP Server Console", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        textBoxFTPPort.Text = "0";
                    }
                }
                catch (Exception ex) {
                    // Any exception here restores the stored port. That includes non-numeric text,
                    // a missing combo selection, or a process that has exited before
                    // GetProcessById runs. Convert.ToInt32 below therefore always sees a number.
                    Program.Show("FTP Port could not be verified\r\n" + ex.Message, "Robo-FTP Server 3.5", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    textBoxFTPPort.Text = myServerConfig.FTPPort.ToString();
                }
            }

            textBoxHTTPPort.Text = textBoxHTTPPort.Text.Trim();
            if (textBoxHTTPPort.Text == "")
                textBoxHTTPPort.Text = "0";
            else {
                try {
                    Int32 iPort = Convert.ToInt32(textBoxHTTPPort.Text);
                    // Only a nonzero HTTP port goes through the license and in-use checks. A
                    // license result of 0 forces both the text and iPort to 0, so the in-use check
                    // then tests port 0. A result of -1 shows a notice but keeps the port. Any
                    // other value passes silently.
                    if (iPort != 0) {
                        switch (LicenseUtils.IsEnterpriseOrEval()) {
                            case 0:
                                Program.Show("HTTP requires an enterprise license. For more information contact sales@vendor.example", "Robo-FTP Server Console", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                textBoxHTTPPort.Text = "0";
                                iPort = 0;
                                break;
                            case -1:
                                Program.Show("HTTP is an enterprise feature. You must activate with an enteprise serial number to continue using it after your evaluation license expires.", "Robo-FTP Server Console", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                break;
                        }
                        Int32 ret = Program.MainForm.PortInUse(((MyComboBoxItem)comboBoxListenAddress.SelectedItem).Value, iPort);
                        if (ret != 0) {
                            MessageBoxEx.Show(this, "HTTP Port " + textBoxHTTPPort.Text + " is currently in use by " + System.Diagnostics.Process.GetProcessById(ret).ProcessName + "\r\nAs a result, HTTP access will be disabled until the port is changed or the other process releases the port.", "Robo-FTP Server Console", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            textBoxHTTPPort.Text = "0";
                        }
                    }
                }
                catch (Exception ex) {
                    Program.Show("HTTP Port could not be verified\r\n" + ex.Message, "Robo-FTP Server 3.5", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    // As with the FTP port, a failed check restores the stored HTTP port.
                    textBoxHTTPPort.Text = myServerConfig.HTTPPort.ToString();
                }
            }

            // These checks test only for empty text. Non-numeric text passes here and then fails
            // in Convert.ToInt32 inside the save block, whose catch reports it and returns false.
            if (textBoxMaxConnections.Text == "") {
                MessageBoxEx.Show(this, "Must enter maximum connections allowed.", "General Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (textBoxMaxUserConnections.Text == "") {
                MessageBoxEx.Show(this, "Must enter maximum user connections allowed.", "General Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (textBoxIdleTimeout.Text == "") {
                MessageBoxEx.Show(this, "Must enter FTP server idle time-out.", "General Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (textBoxRootFolder.Text == "") {
                MessageBoxEx.Show(this, "Must enter FTP server root folder.", "General Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Equal bounds pass, so a single-port range such as 5000 to 5000 is accepted.
            if (numericUpDownMaximumPassivePort.Value < numericUpDownMinimumPassivePort.Value) {
                MessageBoxEx.Show(this, "Maximum passive port must be greater than minimum passive port.", "General Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // A path that does not exist can be created on request. After creation the box shows
            // the full path, and GeneralCommit is cleared because setting the text marked the tab
            // dirty again. Declining, or a creation error, ends the save with false.
            if (!Directory.Exists(textBoxRootFolder.Text)) {
                DialogResult result = MessageBoxEx.Show(this, "Root folder specified does not exist.  Do you want to create it?", "General Settings", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes) {
                    try {
                        FileInfo f = new FileInfo(textBoxRootFolder.Text);
                        System.IO.Directory.CreateDirectory(textBoxRootFolder.Text);
                        textBoxRootFolder.Text = f.FullName;
                        GeneralCommit = false;
                    }
                    catch (Exception e) {
                        MessageBoxEx.Show(this, "Unable to create new directory: " + e.Message, "General Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                else
                    return false;
            }

            try {
                // The selected item's Value, not its display text, becomes BindAddress.
                MyComboBoxItem myIP = (MyComboBoxItem)comboBoxListenAddress.SelectedItem;
                string sListenAddress = myIP.Value;

                myServerConfig.BindAddress = sListenAddress;
                // This panel always writes 0 to SSHPort, whatever that field held before.
                myServerConfig.SSHPort = 0;
                myServerConfig.FTPPort = Convert.ToInt32(textBoxFTPPort.Text);
                myServerConfig.HTTPPort = Convert.ToInt32(textBoxHTTPPort.Text);
                myServerConfig.MaxConnections = Convert.ToInt32(textBoxMaxConnections.Text);
                myServerConfig.PerUserConnections = Convert.ToInt32(textBoxMaxUserConnections.Text);
                myServerConfig.Timeout = Convert.ToInt32(textBoxIdleTimeout.Text);
                // A CRLF is appended to both messages; LoadGeneralSettings trims it off again.
                myServerConfig.Banner = textBoxLogonMessageFile.Text + "\r\n";
                myServerConfig.LogoutMsg = textBoxLogoffMessageFile.Text + "\r\n";
                myServerConfig.RootDirectory = textBoxRootFolder.Text;

                myServerConfig.PasvIP = textBoxRedirectPassiveIP.Text;

                // we have to check for the value the user has set and wether it is the larger or smaller value
                // if we do not check and the user is resaving the original config and the larger is set, the following code will break
                if (numericUpDownMaximumPassivePort.Value >= myServerConfig.MinPasvPort) {
                    // Example: stored range 3000 to 4000, new range 1024 to 2000. The new maximum
                    // 2000 is below the stored minimum 3000, so the else branch writes the minimum
                    // first. With a new range of 3500 to 6000, this branch writes the maximum
                    // first.
                    myServerConfig.MaxPasvPort = Convert.ToInt32(numericUpDownMaximumPassivePort.Value);
                    myServerConfig.MinPasvPort = Convert.ToInt32(numericUpDownMinimumPassivePort.Value);
                }
                else {
                    myServerConfig.MinPasvPort = Convert.ToInt32(numericUpDownMinimumPassivePort.Value);
                    myServerConfig.MaxPasvPort = Convert.ToInt32(numericUpDownMaximumPassivePort.Value);
                }

                // SaveConfig and Administration.Sync run inside the try block. If either throws,
                // the method returns false and the tab stays dirty.
                myServerConfig.SaveConfig();

                Administration.Sync();

                GeneralCommit = false;
            }
            catch (Exception ex) {
                Program.HandleException(ex, "Unable to save FTP settings.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Enables the general inputs; DisableGeneralSettings turns off the same controls. A
        /// control added to the tab needs a line in both methods to be locked and unlocked with the
        /// server state.
        /// </summary>
        private void EnableGeneralSettings() {
            labelListenAddress.Enabled = true; comboBoxListenAddress.Enabled = true;
            labelFTPPort.Enabled = true; textBoxFTPPort.Enabled = true;
            labelHTTPPort.Enabled = true; textBoxHTTPPort.Enabled = true;
            labelMaxConnections.Enabled = true; textBoxMaxConnections.Enabled = true; labelMaxConnDesc.Enabled = true;
            labelMaxUserConnections.Enabled = true; textBoxMaxUserConnections.Enabled = true; labelMaxUserConnDesc.Enabled = true;
            labelIdleTimeout.Enabled = true; textBoxIdleTimeout.Enabled = true; labelIdleTimeoutDesc.Enabled = true;
            labelLogonMessageFile.Enabled = true; textBoxLogonMessageFile.Enabled = true; buttonLogonMessageFile.Enabled = true;
            labelLogoffMessageFile.Enabled = true; textBoxLogoffMessageFile.Enabled = true; buttonLogoffMessageFile.Enabled = true;
            labelRootFolder.Enabled = true; textBoxRootFolder.Enabled = true; buttonRootFolder.Enabled = true;
            groupBoxPassiveMode.Enabled = true;
            labelFTPPortDisabled.Enabled = true;
            labelHTTPPortDisabled.Enabled = true;
        }

        private void DisableGeneralSettings() {
            labelListenAddress.Enabled = false; comboBoxListenAddress.Enabled = false;
            labelFTPPort.Enabled = false; textBoxFTPPort.Enabled = false;
            labelHTTPPort.Enabled = false; textBoxHTTPPort.Enabled = false;
            labelMaxConnections.Enabled = false; textBoxMaxConnections.Enabled = false; labelMaxConnDesc.Enabled = false;
            labelMaxUserConnections.Enabled = false; textBoxMaxUserConnections.Enabled = false; labelMaxUserConnDesc.Enabled = false;
            labelIdleTimeout.Enabled = false; textBoxIdleTimeout.Enabled = false; labelIdleTimeoutDesc.Enabled = false;
            labelLogonMessageFile.Enabled = false; textBoxLogonMessageFile.Enabled = false; buttonLogonMessageFile.Enabled = false;
            labelLogoffMessageFile.Enabled = false; textBoxLogoffMessageFile.Enabled = false; buttonLogoffMessageFile.Enabled = false;
            labelRootFolder.Enabled = false; textBoxRootFolder.Enabled = false; buttonRootFolder.Enabled = false;
            groupBoxPassiveMode.Enabled = false;
            labelFTPPortDisabled.Enabled = false;
            labelHTTPPortDisabled.Enabled = false;
        }

        /// <summary>
        /// The backing field is cleared first, and the property then records whether this save
        /// failed. CancelExiting on the main form becomes true exactly when the save failed.
        /// </summary>
        private void buttonGeneralSettingsOK_Click(object sender, EventArgs e) {
            bGeneralCommit = false;
            GeneralCommit = !SaveGeneralSettings();
            Program.MainForm.CancelExiting = bGeneralCommit;
        }

        /// <summary>
        /// The field must be cleared before loading, because LoadGeneralSettings does nothing while
        /// GeneralCommit is true. The property is set afterwards to hide Apply and Cancel and to
        /// undo the flag raised by the reload's change handlers.
        /// </summary>
        private void buttonGeneralSettingsCancel_Click(object sender, EventArgs e) {
            bGeneralCommit = false;
            LoadGeneralSettings();
            GeneralCommit = false;
            Program.MainForm.CancelExiting = false;
        }

        /// <summary>
        /// While general edits are pending, leaving the page is cancelled even when the save in the
        /// prompt succeeds, and CancelExiting is set to true. With no pending edits, CancelExiting
        /// is reset to false.
        /// </summary>
        private void tabPageGeneralSettings_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
            if (GeneralCommit) {
                DialogResult result = MessageBoxEx.Show(this, "Operation cancelled because changes were not saved.\n\nOK to save now?", "FTP General Settings", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                    GeneralCommit = !SaveGeneralSettings();
                e.Cancel = true;
                Program.MainForm.CancelExiting = true;
            }
            else
                Program.MainForm.CancelExiting = false;
        }

        /// <summary>Event called when StartFTP button is clicked</summary>
        /// <remarks>This button attempts to start the FTP server.</remarks>
        public void buttonStartFTP_Click(object sender, EventArgs e) {
            // The toggle follows the saved RunServer flag, not the button caption. On stop, the
            // flag is cleared, the server is stopped, and the configuration is saved. The tray
            // icon drops to standby only if server entry 2 is not running either. On start, the
            // product must report IsLicensed. RunServer is saved with the start so later loads
            // show the server as running. Because GeneralCommit disables this button, no toggle
            // can happen while general edits are pending.
            try {
                // Create instance of RoboFTPServer.RSGlobalConfig
                RSGlobalConfig myGlobalConfig = (RSGlobalConfig)Activator.CreateInstance(typeof(RSGlobalConfig));

                // Create instance of RoboFTPServer.RSServerConfig
                RSServerConfig myServerConfig = myGlobalConfig.Servers[1];

                if (myServerConfig.RunServer) {
                    myServerConfig.RunServer = false;
                    myServerConfig.StopServer();
                    myServerConfig.SaveConfig();

                    if (!myGlobalConfig.Servers[2].RunServer)
                        IsAnyServerActive = false;

                    IsFTPServerActive = false;
                }
                else if (myGlobalConfig.IsLicensed) {
                    myServerConfig.RunServer = true;
                    myServerConfig.StartServer();
                    myServerConfig.SaveConfig();
                    IsAnyServerActive = true;
                    IsFTPServerActive = true;
                }
                else 
                    MessageBoxEx.Show(this, "Cannot start FTP server.  Product is not licensed.", "Robo-FTP Server Console", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex) {
                Program.HandleException(ex, "Unable to start FTP server.");
            }
        }

        /// <summary>Event called when LogonMessageFile '...' button is clicked</summary>
        /// <remarks>This button opens a file dialog for the user to select a logon file for clients.</remarks>
        private void buttonLogonMessageFile_Click(object sender, EventArgs e) {
            // Program.CommonDialog shows the dialog. Only an OK result copies the chosen file name
            // and marks the tab dirty. The button that opens this dialog is hidden on Load.
            DialogResult result = Program.CommonDialog(openFileDialogLogonMessageFile);
            if (result == DialogResult.OK) {
                textBoxLogonMessageFile.Text = openFileDialogLogonMessageFile.FileName;
                GeneralCommit = true;
            }
        }

        /// <summary>Event called when LogoffMessageFile '...' button is clicked</summary>
        /// <remarks>This button opens a file dialog for the user to select a logoff file for clients.</remarks>
        private void buttonLogoffMessageFile_Click(object sender, EventArgs e) {
            // Same flow for the logoff message, whose button is also hidden on Load.
            DialogResult result = Program.CommonDialog(openFileDialogLogoffMessageFile);
            if (result == DialogResult.OK) {
                textBoxLogoffMessageFile.Text = openFileDialogLogoffMessageFile.FileName;
                GeneralCommit = true;
            }
        }

        /// <summary>Event called when RootFolder '...' button is clicked</summary>
        /// <remarks>This button opens a folder dialog for the user to select a root folder.</remarks>
        private void buttonRootFolder_Click(object sender, EventArgs e) {
            // The dialog starts at the current root only if that folder exists. Errors from an
            // unusual path are swallowed, so the dialog still opens with its previous selection.
            try {
                if (Directory.Exists(textBoxRootFolder.Text)) {
                    folderBrowserDialogRootFolder.SelectedPath = Path.GetFullPath(textBoxRootFolder.Text).ToString();
                }
            }
            catch {
            }
            DialogResult result = Program.CommonDialog(folderBrowserDialogRootFolder);

            if (result == DialogResult.OK) {

                textBoxRootFolder.Text = folderBrowserDialogRootFolder.SelectedPath;
                GeneralCommit = true;
            }
        }

        /// <summary>
        /// Every general input ends up setting GeneralCommit to true, including changes made by
        /// code during a load. That is why each load clears the flag at its end.
        /// </summary>
        private void comboBoxListenAddress_SelectedIndexChanged(object sender, EventArgs e) {
            GeneralCommit = true;
        }

        /// <summary>
        /// The FTP and HTTP port boxes are both wired to this single handler.
        /// </summary>
        private void textBoxPort_TextChanged(object sender, EventArgs e) {
            GeneralCommit = true;
        }

        private void textBoxMaxConnections_TextChanged(object sender, EventArgs e) {
            GeneralCommit = true;
        }

        private void textBoxMaxUserConnections_TextChanged(object sender, EventArgs e) {
            GeneralCommit = true;
        }

        private void textBoxIdleTimeout_TextChanged(object sender, EventArgs e) {
            GeneralCommit = true;
        }

        private void textBoxLogonMessageFile_TextChanged(object sender, EventArgs e) {
            GeneralCommit = true;
        }

        private void textBoxLogoffMessageFile_TextChanged(object sender, EventArgs e) {
            GeneralCommit = true;
        }

        private void textBoxRootFolder_TextChanged(object sender, EventArgs e) {
            GeneralCommit = true;
        }

        private void textBoxRedirectPassiveIP_TextChanged(object sender, EventArgs e) {
            GeneralCommit = true;
        }

        private void numericUpDownMinimumPassivePort_ValueChanged(object sender, EventArgs e) {
            GeneralCommit = true;
        }

        private void numericUpDownMaximumPassivePort_ValueChanged(object sender, EventArgs e) {
            GeneralCommit = true;
        }

        #endregion

        #region Tab 2: SSL Options
        /// <summary>
        /// Does nothing while TLS edits are pending. Otherwise it reads server entry 1, resolves
        /// the certificate, and fills the TLS controls. When the server is stopped, it writes those
        /// values straight back through SaveSSLSettings. It then clears SSLCommit, whatever that
        /// save returned.
        /// </summary>
        public void LoadSSLSettings() {
            if (!SSLCommit) {
                try {
                    logger.Debug("Getting global configuration");
                    // Create instance of RoboFTPServer.RSGlobalConfig
                    RSGlobalConfig myGlobalConfig = (RSGlobalConfig)Activator.CreateInstance(typeof(RSGlobalConfig));

                    logger.Debug("Getting FTP Server configuration");
                    // Create instance of RoboFTPServer.RSServerConfig
                    RSServerConfig myServerConfig = myGlobalConfig.Servers[1];

                    logger.DebugFormat("Got {0} configuration", myServerConfig.Name);

                    // The DefaultChanged handler is detached while Default is assigned, so it is
                    // not raised by this load, and it is attached again right after.
                    sslCertificates1.DefaultChanged -= sslCertificates1_DefaultChanged;

                    logger.DebugFormat("Getting CertPath from {0}", myServerConfig.Name);
                    string CertPath = myServerConfig.CertPath;
                    logger.DebugFormat("Got CertPath = {0}", CertPath);
                    // A CertPath containing a backslash is treated as a file to import through
                    // SSLCertManagement, and the value returned by the import is what is shown.
                    // Any other value is passed to the certificate list unchanged.
                    if (CertPath.Contains("\\")) {
                        logger.InfoFormat("Importing certificate {0}", CertPath);
                        // if the server is running, only the displayed certificate is replaced;
                        // otherwise the imported certificate is also written back to the server configuration
                        if (myServerConfig.RunServer)
                            sslCertificates1.Default = FenvaRen.SSLCertManagement.ImportCertificate(CertPath, "", "", this.m_Registry, false);
                        else
                            sslCertificates1.Default = myServerConfig.CertPath = FenvaRen.SSLCertManagement.ImportCertificate(CertPath, "", "", this.m_Registry, false);

                    } else {
                        sslCertificates1.Default = CertPath;
                    }

                    sslCertificates1.DefaultChanged += sslCertificates1_DefaultChanged;
                    
                    // get file path
                    // if file path is not empty
                    //      enable ssl settings
                    //      get ssl requirement
                    //      get ports
                    // if file path is empty, disable all settings

                    // check for file path string
                    if (sslCertificates1.Default == "") {
                        // With no certificate, TLS is turned off and both TLS ports show 0.
                        // EnableSSLSettings then disables the dependent controls, because the
                        // checkbox is unchecked.
                        checkBoxUseFTPSSL.Checked = false;
                        textBox1ImplicitPort.Text = "0";
                        textBoxHTTPSPort.Text = "0";
                        EnableSSLSettings();
                    } else {
                        // Checking the box raises its CheckedChanged handler only if the box was
                        // unchecked before. The explicit EnableSSLSettings call covers the case
                        // where it was already checked and no event fires.
                        checkBoxUseFTPSSL.Checked = true;
                        EnableSSLSettings();
                        logger.Debug("Getting ssl requirement");
                        if (myServerConfig.FTPRequireSSL)
                            radioButtonAllowSSLOnly.Checked = true;
                        else
                            radioButtonAllowBoth.Checked = true;
                        logger.Debug("Getting listening ports");
                        textBoxHTTPSPort.Text = Convert.ToString(myServerConfig.HTTPSPort);
                        textBox1ImplicitPort.Text = Convert.ToString(myServerConfig.ImplicitPort);
                    }

                    logger.Debug("Getting security level");
                    // Any SecurityLevel above 0 is shown as FIPS mode; SaveSSLSettings writes back
                    // only 1 or 0.
                    checkBoxFIPSMode.Checked = myServerConfig.SecurityLevel > 0;

                    logger.Debug("Getting RunServer setting");

                    // While the server is stopped, the values just loaded are saved at once. This
                    // stores an imported certificate path and the normalized ports; while the
                    // server runs, nothing is written here.
                    if (!myServerConfig.RunServer)
                        SaveSSLSettings();

                    SSLCommit = false;
                }
                catch (Exception ex) {
                    Program.HandleException(ex, "Could not load SSL settings");
                }
            } else
                logger.Debug("Skipping reload of settings due to unsaved changes.");
        }


        /// <summary>Saves the panel contents to the service configuration</summary>
        private bool SaveSSLSettings() {
            // First check for errors with fields
            if (checkBoxUseFTPSSL.Checked && (sslCertificates1.Default.Length == 0)) {
                // Turning TLS on without a selected certificate is refused before anything is
                // written.
                MessageBoxEx.Show(this, "Must select a certificate.", "General Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Writes the FIPS level first, then either the TLS settings or a full reset. With TLS
            // on, each port is normalized: a blank field or a busy port gives 0, and unlike the
            // general tab, an unparsable or unverifiable value also gives 0. With TLS off, both
            // ports and CertPath are cleared and the certificate list loses its default.
            try {
                // Create instance of RoboFTPServer.RSGlobalConfig
                RSGlobalConfig myGlobalConfig = (RSGlobalConfig)Activator.CreateInstance(typeof(RSGlobalConfig));

                // Create instance of RoboFTPServer.RSServerConfig
                RSServerConfig myServerConfig = myGlobalConfig.Servers[1];

                if (checkBoxFIPSMode.Checked)
                    myServerConfig.SecurityLevel = 1;
                else
                    myServerConfig.SecurityLevel = 0;

                if (checkBoxUseFTPSSL.Checked) {
                    if (radioButtonAllowSSLOnly.Checked)
                        myServerConfig.FTPRequireSSL = true;
                    else
                        myServerConfig.FTPRequireSSL = false;

                    textBox1ImplicitPort.Text = textBox1ImplicitPort.Text.Trim();
                    if (textBox1ImplicitPort.Text == "")
                        textBox1ImplicitPort.Text = "0";
                    else {
                        try {
                            Int32 iPort = Convert.ToInt32(textBox1ImplicitPort.Text);
                            // The in-use check uses the address selected on the general tab. If
                            // nothing is selected there, reading Value throws and the catch sets
                            // the port to 0.
                            Int32 ret = Program.MainForm.PortInUse(((MyComboBoxItem)comboBoxListenAddress.SelectedItem).Value, iPort);
                            if (ret != 0) {
                                MessageBoxEx.Show(this, "FTPS Implicit Port " + textBox1ImplicitPort.Text + " is currently in use by " + System.Diagnostics.Process.GetProcessById(ret).ProcessName + "\r\nAs a result, FTPS Implicit access will be disabled until the port is changed or the other process releases the port.", "Robo-FTP Server Console", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                textBox1ImplicitPort.Text = "0";
                            }
                        }
                        catch (Exception) {
                            textBox1ImplicitPort.Text = "0";
                        }
                    }

                    textBoxHTTPSPort.Text = textBoxHTTPSPort.Text.Trim();
                    if (textBoxHTTPSPort.Text == "")
                        textBoxHTTPSPort.Text = "0";
                    else {
                        try {
                            Int32 iPort = Convert.ToInt32(textBoxHTTPSPort.Text);
                            // Same normalization for the HTTPS port, checked against the same
                            // listen address.
                            Int32 ret = Program.MainForm.PortInUse(((MyComboBoxItem)comboBoxListenAddress.SelectedItem).Value, iPort);
                            if (ret != 0) {
                                MessageBoxEx.Show(this, "HTTPS Port " + textBoxHTTPSPort.Text + " is currently in use by " + System.Diagnostics.Process.GetProcessById(ret).ProcessName + "\r\nAs a result, HTTPS access will be disabled until the port is changed or the other process releases the port.", "Robo-FTP Server Console", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                textBoxHTTPSPort.Text = "0";
                            }
                        }
                        catch (Exception) {
                            textBoxHTTPSPort.Text = "0";
                        }
                    }

                    myServerConfig.ImplicitPort = Convert.ToInt32(textBox1ImplicitPort.Text);
                    myServerConfig.HTTPSPort = Convert.ToInt32(textBoxHTTPSPort.Text);
                    // The certificate list's current default becomes the saved CertPath, so a
                    // certificate chosen in the list takes effect only through this save.
                    myServerConfig.CertPath = sslCertificates1.Default;
                }
                else {
                    myServerConfig.FTPRequireSSL = false;
                    myServerConfig.ImplicitPort = 0;
                    myServerConfig.HTTPSPort = 0;
                    myServerConfig.CertPath = "";
                    // Clearing the default may raise DefaultChanged and set the flag again. The
                    // flag is cleared after the write below.
                    sslCertificates1.Default = "";
                }

                myServerConfig.SaveConfig();

                Administration.Sync();

                // Cleared after all the writes, because rewriting the port text and clearing the
                // certificate raise handlers that set the flag again.
                SSLCommit = false;
            }
            catch (Exception ex) {
                Program.HandleException(ex, "Unable to save SSL settings.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The TLS checkbox can be edited only while the server is stopped. When TLS is on, every
        /// dependent control follows the checkbox's enabled state, and the certificate list becomes
        /// read-only whenever the checkbox is disabled. If neither radio button is checked, the
        /// allow-both option is selected. That raises its handler and marks the tab dirty.
        /// </summary>
        private void EnableSSLSettings() {
            checkBoxUseFTPSSL.Enabled = !IsFTPServerActive;

            if (checkBoxUseFTPSSL.Checked) {
                radioButtonAllowBoth.Enabled = checkBoxUseFTPSSL.Enabled;
                radioButtonAllowSSLOnly.Enabled = checkBoxUseFTPSSL.Enabled;
                labelFTPSImplicitPort.Enabled = checkBoxUseFTPSSL.Enabled;
                labelImplicitDisabled.Enabled = checkBoxUseFTPSSL.Enabled;
                textBox1ImplicitPort.Enabled = checkBoxUseFTPSSL.Enabled;
                labelHTTPSPort.Enabled = checkBoxUseFTPSSL.Enabled;
                labelHTTPSDisabled.Enabled = checkBoxUseFTPSSL.Enabled;
                textBoxHTTPSPort.Enabled = checkBoxUseFTPSSL.Enabled;
                sslCertificates1.ReadOnly = (!checkBoxUseFTPSSL.Enabled);
                if (!radioButtonAllowBoth.Checked && !radioButtonAllowSSLOnly.Checked)
                    radioButtonAllowBoth.Checked = true;
                checkBoxFIPSMode.Enabled = checkBoxUseFTPSSL.Enabled;
            } else {
                // With TLS off, every dependent control is disabled and the certificate list is
                // read-only, whatever the server state.
                radioButtonAllowBoth.Enabled = false;
                radioButtonAllowSSLOnly.Enabled = false;
                labelHTTPSPort.Enabled = false;
                labelHTTPSDisabled.Enabled = false;
                textBoxHTTPSPort.Enabled = false;
                labelFTPSImplicitPort.Enabled = false;
                labelImplicitDisabled.Enabled = false;
                textBox1ImplicitPort.Enabled = false;
                sslCertificates1.ReadOnly = true;
                checkBoxFIPSMode.Enabled = false;
            }
        }

        /// <summary>
        /// Used while the server runs. Unlike EnableSSLSettings, it ignores whether TLS is checked
        /// and disables everything.
        /// </summary>
        private void DisableSSLSettings() {
            checkBoxUseFTPSSL.Enabled = false;
            radioButtonAllowBoth.Enabled = false;
            radioButtonAllowSSLOnly.Enabled = false;
            labelHTTPSPort.Enabled = false;
            labelHTTPSDisabled.Enabled = false;
            textBoxHTTPSPort.Enabled = false;
            labelFTPSImplicitPort.Enabled = false;
            labelImplicitDisabled.Enabled = false;
            textBox1ImplicitPort.Enabled = false;
            sslCertificates1.ReadOnly = true;
            checkBoxFIPSMode.Enabled = false;
        }

        /// <summary>
        /// The backing field is cleared first; the property then records whether the save failed,
        /// and CancelExiting mirrors that result.
        /// </summary>
        private void buttonSSLOptionsOK_Click(object sender, EventArgs e) {
            bSSLCommit = false;
            SSLCommit = !SaveSSLSettings();
            Program.MainForm.CancelExiting = bSSLCommit;
        }

        /// <summary>
        /// The field is cleared before loading because LoadSSLSettings skips itself while SSLCommit
        /// is true. The flag set by the reload is cleared again afterwards.
        /// </summary>
        private void buttonSSLOptionsCancel_Click(object sender, EventArgs e) {
            bSSLCommit = false;
            LoadSSLSettings();
            SSLCommit = false;
            Program.MainForm.CancelExiting = false;
        }

        /// <summary>
        /// While TLS edits are pending, leaving the page is cancelled even after a successful save
        /// in the prompt, and CancelExiting is set to true.
        /// </summary>
        private void tabPageSSLOptions_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
            if (SSLCommit) {
                DialogResult result = MessageBoxEx.Show(this, "Operation cancelled because changes were not saved.\n\nOK to save now?", "FTP SSL Options", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                    SSLCommit = !SaveSSLSettings();
                e.Cancel = true;
                Program.MainForm.CancelExiting = true;
            }
            else
                Program.MainForm.CancelExiting = false;
        }

        /// <summary>
        /// Toggling TLS refreshes which dependent controls are enabled before flagging the change.
        /// </summary>
        private void checkBoxUseFTPSSL_CheckedChanged(object sender, EventArgs e) {
            EnableSSLSettings();
            SSLCommit = true;
        }

        private void radioButtonAllowBoth_CheckedChanged(object sender, EventArgs e) {
            SSLCommit = true;
        }

        private void radioButtonAllowSSLOnly_CheckedChanged(object sender, EventArgs e) {
            SSLCommit = true;
        }

        private void checkBoxUseImplicit_CheckedChanged(object sender, EventArgs e) {
            SSLCommit = true;
        }

        private void sslCertificates1_DefaultChanged(object sender, EventArgs e) {
            SSLCommit = true;
        }

        private void textBox1ImplicitPort_TextChanged(object sender, EventArgs e) {
            SSLCommit = true;
        }

        private void textBoxHTTPSPort_TextChanged(object sender, EventArgs e) {
            SSLCommit = true;
        }

        private void checkBoxFIPSMode_CheckedChanged(object sender, EventArgs e) {
            SSLCommit = true;
        }
        #endregion

        #region Tab 3: Advanced

        /// <summary>
        /// Does nothing while Advanced edits are pending. Each box is checked when its token
        /// appears anywhere in DisabledCommands, so matching is by substring. Longer tokens are
        /// used where short ones would collide. UTF8 is searched only after the OPTS token is
        /// removed, so a stored OPTS entry alone does not tick UTF8. Example: "OPTS
        /// MODE;UTF8;MLST\rPASV\r" checks OPTS and PASV only.
        /// </summary>
        public void LoadAdvanced() {
            if (!AdvancedCommit) {
                try {
                    // Create instance of RoboFTPServer.RSGlobalConfig
                    RSGlobalConfig myGlobalConfig = (RSGlobalConfig)Activator.CreateInstance(typeof(RSGlobalConfig));

                    // Create instance of RoboFTPServer.RSServerConfig
                    RSServerConfig myServerConfig = myGlobalConfig.Servers[1];

                    String DC = "";
                    DC = myServerConfig.DisabledCommands.ToString().Trim();
                    {
                        // Each assignment fires its box's handler and sets AdvancedCommit. The
                        // MLSD and MLST handlers also copy their state to each other.
                        checkBoxCLNT.Checked = (DC.IndexOf("CLNT") >= 0);
                        checkBoxCWD.Checked = (DC.IndexOf("CWD") >= 0);
                        checkBoxDELE.Checked = (DC.IndexOf("DELE") >= 0);
                        checkBoxFEAT.Checked = (DC.IndexOf("FEAT") >= 0);
                        checkBoxLIST.Checked = (DC.IndexOf("LIST") >= 0);
                        checkBoxMDTM.Checked = (DC.IndexOf("MDTM") >= 0);
                        checkBoxMFMT.Checked = (DC.IndexOf("MFMT") >= 0);
                        checkBoxMKD.Checked = (DC.IndexOf("MKD") >= 0);
                        checkBoxMLSD.Checked = (DC.IndexOf("MLSD") >= 0);
                        checkBoxMLST.Checked = (DC.IndexOf("MLST Type*;Size*;Create;Modify*;Perm") >= 0);
                        checkBoxMODE.Checked = (DC.IndexOf("MODE Z") >= 0);
                        checkBoxNLST.Checked = (DC.IndexOf("NLST") >= 0);
                        checkBoxOPTS.Checked = (DC.IndexOf("OPTS MODE;UTF8;MLST") >= 0);
                        checkBoxPASV.Checked = (DC.IndexOf("PASV") >= 0);
                        checkBoxPBSZ.Checked = (DC.IndexOf("PBSZ") >= 0);
                        checkBoxPORT.Checked = (DC.IndexOf("PORT") >= 0);
                        checkBoxREST.Checked = (DC.IndexOf("REST") >= 0);
                        checkBoxRETR.Checked = (DC.IndexOf("RETR") >= 0);
                        checkBoxSIZE.Checked = (DC.IndexOf("SIZE") >= 0);
                        checkBoxSTOR.Checked = (DC.IndexOf("STOR") >= 0);
                        checkBoxUTF8.Checked = (DC.Replace("OPTS MODE;UTF8;MLST", "").IndexOf("UTF8") >= 0);
                        checkBoxXCRC.Checked = (DC.IndexOf("XCRC") >= 0);
                        checkBoxXMD5.Checked = (DC.IndexOf("XMD5") >= 0);
                        checkBoxXSHA1.Checked = (DC.IndexOf("XSHA1") >= 0);
                    }

                    // Cleared last so the changes caused by the load itself do not count as user
                    // edits.
                    AdvancedCommit = false;
                }
                catch (Exception ex) {
                    Program.HandleException(ex, "Could not load Advanced settings");
                }
            }
        }

        /// <summary>Saves the panel contents to the service configuration</summary>
        private bool SaveAdvanced() {
            // Builds DisabledCommands by appending each checked command's token and a carriage
            // return. It uses the same tokens that LoadAdvanced searches for, so a save followed
            // by a load restores the same boxes. Example: with CWD and PASV checked, the value is
            // "CWD\rPASV\r". With nothing checked, an empty string is written.
            try {
                // Create instance of RoboFTPServer.RSGlobalConfig
                RSGlobalConfig myGlobalConfig = (RSGlobalConfig)Activator.CreateInstance(typeof(RSGlobalConfig));

                // Create instance of RoboFTPServer.RSServerConfig
                RSServerConfig myServerConfig = myGlobalConfig.Servers[1];

                String DC = "";
                if (checkBoxCLNT.Checked) DC += "CLNT\r";
                if (checkBoxCWD.Checked) DC += "CWD\r";
                if (checkBoxDELE.Checked) DC += "DELE\r";
                if (checkBoxFEAT.Checked) DC += "FEAT\r";
                if (checkBoxLIST.Checked) DC += "LIST\r";
                if (checkBoxMDTM.Checked) DC += "MDTM\r";
                if (checkBoxMKD.Checked) DC += "MKD\r";
                if (checkBoxMLSD.Checked) DC += "MLSD\r";
                if (checkBoxMFMT.Checked) DC += "MFMT\r";
                if (checkBoxMLST.Checked) DC += "MLST Type*;Size*;Create;Modify*;Perm\r";
                if (checkBoxMODE.Checked) DC += "MODE Z\r";
                if (checkBoxNLST.Checked) DC += "NLST\r";
                if (checkBoxOPTS.Checked) DC += "OPTS MODE;UTF8;MLST\r";
                if (checkBoxPASV.Checked) DC += "PASV\r";
                if (checkBoxPBSZ.Checked) DC += "PBSZ\r";
                if (checkBoxPORT.Checked) DC += "PORT\r";
                if (checkBoxREST.Checked) DC += "REST\r";
                if (checkBoxRETR.Checked) DC += "RETR\r";
                if (checkBoxSIZE.Checked) DC += "SIZE\r";
                if (checkBoxSTOR.Checked) DC += "STOR\r";
                if (checkBoxUTF8.Checked) DC += "UTF8\r";
                if (checkBoxXCRC.Checked) DC += "XCRC\r";
                if (checkBoxXMD5.Checked) DC += "XMD5\r";
                if (checkBoxXSHA1.Checked) DC += "XSHA1\r";
                myServerConfig.DisabledCommands = DC;

                myServerConfig.SaveConfig();

                Administration.Sync();

                // Cleared only after SaveConfig and Administration.Sync succeed; a thrown
                // exception returns false and keeps Apply visible.
                AdvancedCommit = false;
            }
            catch (Exception ex) {
                Program.HandleException(ex, "Unable to save Advanced settings.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Toggling the group box enables or disables every command checkbox at once.
        /// </summary>
        private void EnableAdvanced() {
            groupBoxRawFTP.Enabled = true;
        }

        private void DisableAdvanced() {
            groupBoxRawFTP.Enabled = false;
        }

        /// <summary>
        /// Same pattern as the other Apply handlers: CancelExiting becomes true exactly when
        /// SaveAdvanced fails.
        /// </summary>
        private void buttonAdvancedOK_Click(object sender, EventArgs e) {
            bAdvancedCommit = false;
            AdvancedCommit = !SaveAdvanced();
            Program.MainForm.CancelExiting = bAdvancedCommit;
        }

        /// <summary>
        /// The field is cleared first because LoadAdvanced skips itself while AdvancedCommit is
        /// true.
        /// </summary>
        private void buttonAdvancedCancel_Click(object sender, EventArgs e) {
            bAdvancedCommit = false;
            LoadAdvanced();
            AdvancedCommit = false;
            Program.MainForm.CancelExiting = false;
        }

        /// <summary>
        /// While Advanced edits are pending, leaving the page is cancelled after the prompt
        /// whatever the answer, and CancelExiting is set to true.
        /// </summary>
        private void tabPageAdvanced_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
            if (AdvancedCommit) {
                DialogResult result = MessageBoxEx.Show(this, "Operation cancelled because changes were not saved.\n\nOK to save now?", "FTP Advanced Settings", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                    AdvancedCommit = !SaveAdvanced();
                e.Cancel = true;
                Program.MainForm.CancelExiting = true;
            }
            else
                Program.MainForm.CancelExiting = false;
        }

        private void checkBoxCLNT_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxCWD_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxDELE_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxFEAT_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxLIST_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxMDTM_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxMFMT_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxMKD_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        /// <summary>
        /// MLSD and MLST are kept in step: each handler copies its state to the other. The second
        /// assignment finds the value already equal, so no further CheckedChanged fires and the
        /// pair does not loop.
        /// </summary>
        private void checkBoxMLSD_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
            checkBoxMLST.Checked = checkBoxMLSD.Checked;
        }

        private void checkBoxMLST_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
            checkBoxMLSD.Checked = checkBoxMLST.Checked;
        }

        private void checkBoxMODE_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxNLST_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxOPTS_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxPASV_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxPBSZ_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxPORT_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxREST_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxRETR_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxSIZE_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxSTOR_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxUTF8_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxXCRC_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxXMD5_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        private void checkBoxXSHA1_CheckedChanged(object sender, EventArgs e) {
            AdvancedCommit = true;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Container that holds toolTip1 and is released in Dispose.
        /// </summary>
        private IContainer components;
        private TabControl tabControlFTPServer;
        private TabPage tabPageGeneralSettings;
        private TabPage tabPageSSLOptions;
        private Button buttonRootFolder;
        private Button buttonLogoffMessageFile;
        private Button buttonLogonMessageFile;
        /// <summary>
        /// Its caption doubles as the running-state flag that IsFTPServerActive reads.
        /// </summary>
        private Button buttonStartFTP;
        private TextBox textBoxRootFolder;
        private TextBox textBoxLogoffMessageFile;
        private TextBox textBoxLogonMessageFile;
        private TextBox textBoxIdleTimeout;
        private TextBox textBoxMaxUserConnections;
        private TextBox textBoxMaxConnections;
        private TextBox textBoxHTTPPort;
        private ComboBox comboBoxListenAddress;
        private Label labelIdleTimeoutDesc;
        private Label labelMaxUserConnDesc;
        private Label labelMaxConnDesc;
        private Label labelRootFolder;
        private Label labelLogoffMessageFile;
        private Label labelLogonMessageFile;
        private Label labelIdleTimeout;
        private Label labelMaxUserConnections;
        private Label labelMaxConnections;
        private Label labelHTTPPort;
        private Label labelListenAddress;
        private Label labelGeneralSettings;
        private RadioButton radioButtonAllowSSLOnly;
        private RadioButton radioButtonAllowBoth;
        private CheckBox checkBoxUseFTPSSL;
        private Label labelSSLOptions;
        private Button buttonGeneralSettingsCancel;
        private Button buttonGeneralSettingsOK;
        private Button buttonSSLOptionsCancel;
        private Button buttonSSLOptionsOK;
        private GroupBox groupBoxPassiveMode;
        private TextBox textBoxRedirectPassiveIP;
        private Label labelPassivePortRange;
        private Label labelRedirectPassiveIP;
        private Label labelTo;
        /// <summary>
        /// Both passive-port spinners accept 1024 to 65535. LoadGeneralSettings writes stored
        /// values into them, and SaveGeneralSettings requires the maximum to be at least the
        /// minimum.
        /// </summary>
        private NumericUpDown numericUpDownMaximumPassivePort;
        private NumericUpDown numericUpDownMinimumPassivePort;
        private FolderBrowserDialog folderBrowserDialogRootFolder;
        private OpenFileDialog openFileDialogLogoffMessageFile;
        private OpenFileDialog openFileDialogLogonMessageFile;
        /// <summary>
        /// Holds the selected certificate in Default. It receives the configuration store in the
        /// constructor, and its DefaultChanged event marks the TLS tab dirty.
        /// </summary>
        private SSLCertificates sslCertificates1;
        private ToolTip toolTip1;
        private TabPage tabPageAdvanced;
        private Button buttonAdvancedCancel;
        private Button buttonAdvancedOK;
        private GroupBox groupBoxRawFTP;
        private CheckBox checkBoxRETR;
        private CheckBox checkBoxXSHA1;
        private CheckBox checkBoxXMD5;
        private CheckBox checkBoxMODE;
        private CheckBox checkBoxMLST;
        private CheckBox checkBoxMLSD;
        private CheckBox checkBoxMKD;
        private CheckBox checkBoxLIST;
        private CheckBox checkBoxXCRC;
        private CheckBox checkBoxREST;
        private CheckBox checkBoxNLST;
        private CheckBox checkBoxMDTM;
        private CheckBox checkBoxFEAT;
        private CheckBox checkBoxDELE;
        private CheckBox checkBoxCWD;
        private CheckBox checkBoxCLNT;
        private CheckBox checkBoxPASV;
        private CheckBox checkBoxUTF8;
        private CheckBox checkBoxSTOR;
        private CheckBox checkBoxOPTS;
        private CheckBox checkBoxPBSZ;
        private CheckBox checkBoxPORT;
        private CheckBox checkBoxSIZE;
        private Label labelFTPPortDisabled;
        private Label labelHTTPPortDisabled;
        private TextBox textBoxFTPPort;
        private Label labelFTPPort;
        private Label labelHTTPSDisabled;
        private TextBox textBoxHTTPSPort;
        private Label labelHTTPSPort;
        private Label labelImplicitDisabled;
        /// <summary>
        /// Implicit TLS port box; SaveSSLSettings reads it only while TLS is checked.
        /// </summary>
        private TextBox textBox1ImplicitPort;
        private Label labelFTPSImplicitPort;
        private CheckBox checkBoxFIPSMode;
        private CheckBox checkBoxMFMT;
        private HelpProvider robohelp;

        /// <summary>
        /// Disposing the container releases toolTip1; base.Dispose then releases the control tree,
        /// including the tabs and their children.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the three tab pages and wires every handler used above, including each page's
        /// Validating handler. CausesValidation is off on the TabControl itself. Apply and Cancel
        /// start hidden, both port boxes share textBoxPort_TextChanged, and both passive spinners
        /// start at 1024. The logon and logoff message boxes are multiline and accept Enter.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            tabControlFTPServer = new TabControl();
            tabPageGeneralSettings = new TabPage();
            labelFTPPortDisabled = new Label();
            labelHTTPPortDisabled = new Label();
            textBoxFTPPort = new TextBox();
            labelFTPPort = new Label();
            groupBoxPassiveMode = new GroupBox();
            numericUpDownMaximumPassivePort = new NumericUpDown();
            numericUpDownMinimumPassivePort = new NumericUpDown();
            labelTo = new Label();
            textBoxRedirectPassiveIP = new TextBox();
            labelPassivePortRange = new Label();
            labelRedirectPassiveIP = new Label();
            buttonGeneralSettingsCancel = new Button();
            buttonGeneralSettingsOK = new Button();
            buttonRootFolder = new Button();
            buttonLogoffMessageFile = new Button();
            buttonLogonMessageFile = new Button();
            buttonStartFTP = new Button();
            textBoxRootFolder = new TextBox();
            textBoxLogoffMessageFile = new TextBox();
            textBoxLogonMessageFile = new TextBox();
            textBoxIdleTimeout = new TextBox();
            textBoxMaxUserConnections = new TextBox();
            textBoxMaxConnections = new TextBox();
            textBoxHTTPPort = new TextBox();
            comboBoxListenAddress = new ComboBox();
            labelIdleTimeoutDesc = new Label();
            labelMaxUserConnDesc = new Label();
            labelMaxConnDesc = new Label();
            labelRootFolder = new Label();
            labelLogoffMessageFile = new Label();
            labelLogonMessageFile = new Label();
            labelIdleTimeout = new Label();
            labelMaxUserConnections = new Label();
            labelMaxConnections = new Label();
            labelHTTPPort = new Label();
            labelListenAddress = new Label();
            labelGeneralSettings = new Label();
            tabPageSSLOptions = new TabPage();
            checkBoxFIPSMode = new CheckBox();
            labelImplicitDisabled = new Label();
            textBox1ImplicitPort = new TextBox();
            labelFTPSImplicitPort = new Label();
            labelHTTPSDisabled = new Label();
            textBoxHTTPSPort = new TextBox();
            labelHTTPSPort = new Label();
            sslCertificates1 = new SSLCertificates();
            buttonSSLOptionsCancel = new Button();
            buttonSSLOptionsOK = new Button();
            radioButtonAllowSSLOnly = new RadioButton();
            radioButtonAllowBoth = new RadioButton();
            checkBoxUseFTPSSL = new CheckBox();
            labelSSLOptions = new Label();
            tabPageAdvanced = new TabPage();
            groupBoxRawFTP = new GroupBox();
            checkBoxMFMT = new CheckBox();
            checkBoxPASV = new CheckBox();
            checkBoxUTF8 = new CheckBox();
            checkBoxSTOR = new CheckBox();
            checkBoxOPTS = new CheckBox();
            checkBoxPBSZ = new CheckBox();
            checkBoxPORT = new CheckBox();
            checkBoxSIZE = new CheckBox();
            checkBoxRETR = new CheckBox();
            checkBoxXSHA1 = new CheckBox();
            checkBoxXMD5 = new CheckBox();
            checkBoxMODE = new CheckBox();
            checkBoxMLST = new CheckBox();
            checkBoxMLSD = new CheckBox();
            checkBoxMKD = new CheckBox();
            checkBoxLIST = new CheckBox();
            checkBoxXCRC = new CheckBox();
            checkBoxREST = new CheckBox();
            checkBoxNLST = new CheckBox();
            checkBoxMDTM = new CheckBox();
            checkBoxFEAT = new CheckBox();
            checkBoxDELE = new CheckBox();
            checkBoxCWD = new CheckBox();
            checkBoxCLNT = new CheckBox();
            buttonAdvancedCancel = new Button();
            buttonAdvancedOK = new Button();
            folderBrowserDialogRootFolder = new FolderBrowserDialog();
            openFileDialogLogoffMessageFile = new OpenFileDialog();
            openFileDialogLogonMessageFile = new OpenFileDialog();
            toolTip1 = new ToolTip(components);
            robohelp = new HelpProvider();
            tabControlFTPServer.SuspendLayout();
            tabPageGeneralSettings.SuspendLayout();
            groupBoxPassiveMode.SuspendLayout();
            ((ISupportInitialize)numericUpDownMaximumPassivePort).BeginInit();
            ((ISupportInitialize)numericUpDownMinimumPassivePort).BeginInit();
            tabPageSSLOptions.SuspendLayout();
            tabPageAdvanced.SuspendLayout();
            groupBoxRawFTP.SuspendLayout();
            SuspendLayout();
            //
            // tabControlFTPServer
            //
            tabControlFTPServer.CausesValidation = false;
            tabControlFTPServer.Controls.Add(tabPageGeneralSettings);
            tabControlFTPServer.Controls.Add(tabPageSSLOptions);
            tabControlFTPServer.Controls.Add(tabPageAdvanced);
            tabControlFTPServer.Dock = DockStyle.Fill;
            tabControlFTPServer.Location = new Point(0, 0);
            tabControlFTPServer.Margin = new Padding(4, 4, 4, 4);
            tabControlFTPServer.Name = "tabControlFTPServer";
            tabControlFTPServer.SelectedIndex = 0;
            tabControlFTPServer.Size = new Size(547, 542);
            tabControlFTPServer.TabIndex = 25;
            tabControlFTPServer.SelectedIndexChanged += new EventHandler(tabControlFTPServer_SelectedIndexChanged);
            tabControlFTPServer.PreviewKeyDown += new PreviewKeyDownEventHandler(tabControlFTPServer_PreviewKeyDown);
            //
            // tabPageGeneralSettings
            //
            tabPageGeneralSettings.Controls.Add(labelFTPPortDisabled);
            tabPageGeneralSettings.Controls.Add(labelHTTPPortDisabled);
            tabPageGeneralSettings.Controls.Add(textBoxFTPPort);
            tabPageGeneralSettings.Controls.Add(labelFTPPort);
            tabPageGeneralSettings.Controls.Add(groupBoxPassiveMode);
            tabPageGeneralSettings.Controls.Add(buttonGeneralSettingsCancel);
            tabPageGeneralSettings.Controls.Add(buttonGeneralSettingsOK);
            tabPageGeneralSettings.Controls.Add(buttonRootFolder);
            tabPageGeneralSettings.Controls.Add(buttonLogoffMessageFile);
            tabPageGeneralSettings.Controls.Add(buttonLogonMessageFile);
            tabPageGeneralSettings.Controls.Add(buttonStartFTP);
            tabPageGeneralSettings.Controls.Add(textBoxRootFolder);
            tabPageGeneralSettings.Controls.Add(textBoxLogoffMessageFile);
            tabPageGeneralSettings.Controls.Add(textBoxLogonMessageFile);
            tabPageGeneralSettings.Controls.Add(textBoxIdleTimeout);
            tabPageGeneralSettings.Controls.Add(textBoxMaxUserConnections);
            tabPageGeneralSettings.Controls.Add(textBoxMaxConnections);
            tabPageGeneralSettings.Controls.Add(textBoxHTTPPort);
            tabPageGeneralSettings.Controls.Add(comboBoxListenAddress);
            tabPageGeneralSettings.Controls.Add(labelIdleTimeoutDesc);
            tabPageGeneralSettings.Controls.Add(labelMaxUserConnDesc);
            tabPageGeneralSettings.Controls.Add(labelMaxConnDesc);
            tabPageGeneralSettings.Controls.Add(labelRootFolder);
            tabPageGeneralSettings.Controls.Add(labelLogoffMessageFile);
            tabPageGeneralSettings.Controls.Add(labelLogonMessageFile);
            tabPageGeneralSettings.Controls.Add(labelIdleTimeout);
            tabPageGeneralSettings.Controls.Add(labelMaxUserConnections);
            tabPageGeneralSettings.Controls.Add(labelMaxConnections);
            tabPageGeneralSettings.Controls.Add(labelHTTPPort);
            tabPageGeneralSettings.Controls.Add(labelListenAddress);
            tabPageGeneralSettings.Controls.Add(labelGeneralSettings);
            tabPageGeneralSettings.Location = new Point(4, 25);
            tabPageGeneralSettings.Margin = new Padding(4, 4, 4, 4);
            tabPageGeneralSettings.Name = "tabPageGeneralSettings";
            tabPageGeneralSettings.Padding = new Padding(4, 4, 4, 4);
            tabPageGeneralSettings.Size = new Size(539, 513);
            tabPageGeneralSettings.TabIndex = 1;
            tabPageGeneralSettings.Text = "General Settings";
            tabPageGeneralSettings.UseVisualStyleBackColor = true;
            tabPageGeneralSettings.Validating += new CancelEventHandler(tabPageGeneralSettings_Validating);
            //
            // labelFTPPortDisabled
            //
            labelFTPPortDisabled.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            labelFTPPortDisabled.AutoSize = true;
            labelFTPPortDisabled.Location = new Point(291, 76);
            labelFTPPortDisabled.Margin = new Padding(4, 0, 4, 0);
            labelFTPPortDisabled.Name = "labelFTPPortDisabled";
            labelFTPPortDisabled.Size = new Size(167, 17);
            labelFTPPortDisabled.TabIndex = 55;
            labelFTPPortDisabled.Text = "(0 = disabled, usually 21)";
            //
            // labelHTTPPortDisabled
            //
            labelHTTPPortDisabled.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            labelHTTPPortDisabled.AutoSize = true;
            labelHTTPPortDisabled.Location = new Point(292, 106);
            labelHTTPPortDisabled.Margin = new Padding(4, 0, 4, 0);
            labelHTTPPortDisabled.Name = "labelHTTPPortDisabled";
            labelHTTPPortDisabled.Size = new Size(167, 17);
            labelHTTPPortDisabled.TabIndex = 54;
            labelHTTPPortDisabled.Text = "(0 = disabled, usually 80)";
            //
            // textBoxFTPPort
            //
            textBoxFTPPort.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxFTPPort.Location = new Point(184, 73);
            textBoxFTPPort.Margin = new Padding(4, 4, 4, 4);
            textBoxFTPPort.Name = "textBoxFTPPort";
            textBoxFTPPort.Size = new Size(88, 22);
            textBoxFTPPort.TabIndex = 53;
            textBoxFTPPort.TextChanged += new EventHandler(textBoxPort_TextChanged);
            robohelp.SetHelpString(textBoxFTPPort, "Port on which the FTP server will listen");
            //
            // labelFTPPort
            //
            labelFTPPort.AutoSize = true;
            labelFTPPort.Location = new Point(25, 76);
            labelFTPPort.Margin = new Padding(4, 0, 4, 0);
            labelFTPPort.Name = "labelFTPPort";
            labelFTPPort.Size = new Size(68, 17);
            labelFTPPort.TabIndex = 52;
            labelFTPPort.Text = "FTP Port:";
            //
            // groupBoxPassiveMode
            //
            groupBoxPassiveMode.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxPassiveMode.Controls.Add(numericUpDownMaximumPassivePort);
            groupBoxPassiveMode.Controls.Add(numericUpDownMinimumPassivePort);
            groupBoxPassiveMode.Controls.Add(labelTo);
            groupBoxPassiveMode.Controls.Add(textBoxRedirectPassiveIP);
            groupBoxPassiveMode.Controls.Add(labelPassivePortRange);
            groupBoxPassiveMode.Controls.Add(labelRedirectPassiveIP);
            groupBoxPassiveMode.Location = new Point(27, 362);
            groupBoxPassiveMode.Margin = new Padding(4, 4, 4, 4);
            groupBoxPassiveMode.Name = "groupBoxPassiveMode";
            groupBoxPassiveMode.Padding = new Padding(4, 4, 4, 4);
            groupBoxPassiveMode.Size = new Size(303, 98);
            groupBoxPassiveMode.TabIndex = 51;
            groupBoxPassiveMode.TabStop = false;
            groupBoxPassiveMode.Text = "Passive Mode";
            //
            // numericUpDownMaximumPassivePort
            //
            numericUpDownMaximumPassivePort.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            numericUpDownMaximumPassivePort.Location = new Point(168, 68);
            numericUpDownMaximumPassivePort.Margin = new Padding(4, 4, 4, 4);
            robohelp.SetHelpString(numericUpDownMaximumPassivePort, "Upper range for the data connection ports that will be offered to FTP(S) clients connecting in passive mode. These incoming ports must be open in your firewall.");
            numericUpDownMaximumPassivePort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            numericUpDownMaximumPassivePort.Minimum = new decimal(new int[] { 1024, 0, 0, 0 });
            numericUpDownMaximumPassivePort.Name = "numericUpDownMaximumPassivePort";
            robohelp.SetShowHelp(numericUpDownMaximumPassivePort, true);
            numericUpDownMaximumPassivePort.Size = new Size(128, 22);
            numericUpDownMaximumPassivePort.TabIndex = 6;
            numericUpDownMaximumPassivePort.Value = new decimal(new int[] { 1024, 0, 0, 0 });
            numericUpDownMaximumPassivePort.ValueChanged += new EventHandler(numericUpDownMaximumPassivePort_ValueChanged);
            //
            // numericUpDownMinimumPassivePort
            //
            numericUpDownMinimumPassivePort.Location = new Point(12, 68);
            numericUpDownMinimumPassivePort.Margin = new Padding(4, 4, 4, 4);
            robohelp.SetHelpString(numericUpDownMinimumPassivePort, "Lower range for the data connection ports that will be offered to FTP(S) clients connecting in passive mode. These incoming ports must be open in your firewall.");
            numericUpDownMinimumPassivePort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            numericUpDownMinimumPassivePort.Minimum = new decimal(new int[] { 1024, 0, 0, 0 });
            numericUpDownMinimumPassivePort.Name = "numericUpDownMinimumPassivePort";
            robohelp.SetShowHelp(numericUpDownMinimumPassivePort, true);
            numericUpDownMinimumPassivePort.Size = new Size(119, 22);
            numericUpDownMinimumPassivePort.TabIndex = 5;
            numericUpDownMinimumPassivePort.Value = new decimal(new int[] { 1024, 0, 0, 0 });
            numericUpDownMinimumPassivePort.ValueChanged += new EventHandler(numericUpDownMinimumPassivePort_ValueChanged);
            //
            // labelTo
            //
            labelTo.Anchor = AnchorStyles.Top;
            labelTo.AutoSize = true;
            labelTo.Location = new Point(140, 70);
            labelTo.Margin = new Padding(4, 0, 4, 0);
            labelTo.Name = "labelTo";
            labelTo.Size = new Size(20, 17);
            labelTo.TabIndex = 4;
            labelTo.Text = "to";
            //
            // textBoxRedirectPassiveIP
            //
            textBoxRedirectPassiveIP.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            robohelp.SetHelpString(textBoxRedirectPassiveIP, "External IP of the server that a client should connect to (relevant for FTP and FTPS passive connections).");
            textBoxRedirectPassiveIP.Location = new Point(153, 15);
            textBoxRedirectPassiveIP.Margin = new Padding(4, 4, 4, 4);
            textBoxRedirectPassiveIP.Name = "textBoxRedirectPassiveIP";
            textBoxRedirectPassiveIP.Size = new Size(140, 22);
            textBoxRedirectPassiveIP.TabIndex = 2;
            textBoxRedirectPassiveIP.TextChanged += new EventHandler(textBoxRedirectPassiveIP_TextChanged);
            //
            // labelPassivePortRange
            //
            labelPassivePortRange.AutoSize = true;
            labelPassivePortRange.Location = new Point(8, 47);
            labelPassivePortRange.Margin = new Padding(4, 0, 4, 0);
            labelPassivePortRange.Name = "labelPassivePortRange";
            labelPassivePortRange.Size = new Size(137, 17);
            labelPassivePortRange.TabIndex = 1;
            labelPassivePortRange.Text = "Passive Port Range:";
            //
            // labelRedirectPassiveIP
            //
            labelRedirectPassiveIP.AutoSize = true;
            labelRedirectPassiveIP.Location = new Point(8, 20);
            labelRedirectPassiveIP.Margin = new Padding(4, 0, 4, 0);
            labelRedirectPassiveIP.Name = "labelRedirectPassiveIP";
            labelRedirectPassiveIP.Size = new Size(134, 17);
            labelRedirectPassiveIP.TabIndex = 0;
            labelRedirectPassiveIP.Text = "Redirect Passive IP:";
            //
            // buttonGeneralSettingsCancel
            //
            buttonGeneralSettingsCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonGeneralSettingsCancel.Location = new Point(315, 468);
            buttonGeneralSettingsCancel.Margin = new Padding(4, 4, 4, 4);
            buttonGeneralSettingsCancel.Name = "buttonGeneralSettingsCancel";
            buttonGeneralSettingsCancel.Size = new Size(120, 33);
            buttonGeneralSettingsCancel.TabIndex = 50;
            buttonGeneralSettingsCancel.Text = "Cancel";
            toolTip1.SetToolTip(buttonGeneralSettingsCancel, "Reload saved settings, new unsaved changes will be lost.");
            robohelp.SetHelpString(buttonGeneralSettingsCancel, "Reload saved settings, new unsaved changes will be lost.");
            buttonGeneralSettingsCancel.UseVisualStyleBackColor = true;
            buttonGeneralSettingsCancel.Visible = false;
            buttonGeneralSettingsCancel.Click += new EventHandler(buttonGeneralSettingsCancel_Click);
            //
            // buttonGeneralSettingsOK
            //
            buttonGeneralSettingsOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonGeneralSettingsOK.Location = new Point(97, 468);
            buttonGeneralSettingsOK.Margin = new Padding(4, 4, 4, 4);
            buttonGeneralSettingsOK.Name = "buttonGeneralSettingsOK";
            buttonGeneralSettingsOK.Size = new Size(120, 33);
            buttonGeneralSettingsOK.TabIndex = 49;
            buttonGeneralSettingsOK.Text = "Apply";
            toolTip1.SetToolTip(buttonGeneralSettingsOK, "Save settings to server.");
            robohelp.SetHelpString(buttonGeneralSettingsOK, "Save settings to server.");
            buttonGeneralSettingsOK.UseVisualStyleBackColor = true;
            buttonGeneralSettingsOK.Visible = false;
            buttonGeneralSettingsOK.Click += new EventHandler(buttonGeneralSettingsOK_Click);
            //
            // buttonRootFolder
            //
            buttonRootFolder.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonRootFolder.Image = Resources.openfolderHS;
            buttonRootFolder.Location = new Point(468, 325);
            buttonRootFolder.Margin = new Padding(4, 4, 4, 4);
            buttonRootFolder.Name = "buttonRootFolder";
            buttonRootFolder.Size = new Size(35, 32);
            buttonRootFolder.TabIndex = 47;
            buttonRootFolder.UseVisualStyleBackColor = true;
            buttonRootFolder.Click += new EventHandler(buttonRootFolder_Click);
            //
            // buttonLogoffMessageFile
            //
            buttonLogoffMessageFile.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonLogoffMessageFile.Image = Resources.openfolderHS;
            buttonLogoffMessageFile.Location = new Point(468, 277);
            buttonLogoffMessageFile.Margin = new Padding(4, 4, 4, 4);
            buttonLogoffMessageFile.Name = "buttonLogoffMessageFile";
            buttonLogoffMessageFile.Size = new Size(35, 32);
            buttonLogoffMessageFile.TabIndex = 45;
            buttonLogoffMessageFile.UseVisualStyleBackColor = true;
            buttonLogoffMessageFile.Click += new EventHandler(buttonLogoffMessageFile_Click);
            //
            // buttonLogonMessageFile
            //
            buttonLogonMessageFile.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonLogonMessageFile.Image = Resources.openfolderHS;
            buttonLogonMessageFile.Location = new Point(468, 229);
            buttonLogonMessageFile.Margin = new Padding(4, 4, 4, 4);
            buttonLogonMessageFile.Name = "buttonLogonMessageFile";
            buttonLogonMessageFile.Size = new Size(35, 32);
            buttonLogonMessageFile.TabIndex = 43;
            buttonLogonMessageFile.UseVisualStyleBackColor = true;
            buttonLogonMessageFile.Click += new EventHandler(buttonLogonMessageFile_Click);
            //
            // buttonStartFTP
            //
            buttonStartFTP.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonStartFTP.Location = new Point(383, 373);
            robohelp.SetHelpString(buttonStartFTP, "Start the FTP and HTTP servers");
            buttonStartFTP.Margin = new Padding(4, 4, 4, 4);
            buttonStartFTP.Name = "buttonStartFTP";
            buttonStartFTP.Size = new Size(120, 33);
            buttonStartFTP.TabIndex = 48;
            buttonStartFTP.Text = "Start FTP";
            buttonStartFTP.UseVisualStyleBackColor = true;
            buttonStartFTP.Click += new EventHandler(buttonStartFTP_Click);
            //
            // textBoxRootFolder
            //
            textBoxRootFolder.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            robohelp.SetHelpString(textBoxRootFolder, "The top level (root) folder for FTP and HTTP servers");
            textBoxRootFolder.Location = new Point(27, 332);
            textBoxRootFolder.Margin = new Padding(4, 4, 4, 4);
            textBoxRootFolder.Name = "textBoxRootFolder";
            textBoxRootFolder.Size = new Size(432, 22);
            textBoxRootFolder.TabIndex = 46;
            textBoxRootFolder.TextChanged += new EventHandler(textBoxRootFolder_TextChanged);
            //
            // textBoxLogoffMessageFile
            //
            textBoxLogoffMessageFile.AcceptsReturn = true;
            textBoxLogoffMessageFile.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            robohelp.SetHelpString(textBoxLogoffMessageFile, "Message displayed to the client upon logoff");
            textBoxLogoffMessageFile.Location = new Point(27, 284);
            textBoxLogoffMessageFile.Margin = new Padding(4, 4, 4, 4);
            textBoxLogoffMessageFile.Multiline = true;
            textBoxLogoffMessageFile.Name = "textBoxLogoffMessageFile";
            textBoxLogoffMessageFile.Size = new Size(432, 24);
            textBoxLogoffMessageFile.TabIndex = 44;
            textBoxLogoffMessageFile.TextChanged += new EventHandler(textBoxLogoffMessageFile_TextChanged);
            //
            // textBoxLogonMessageFile
            //
            textBoxLogonMessageFile.AcceptsReturn = true;
            textBoxLogonMessageFile.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxLogonMessageFile.Location = new Point(27, 236);
            robohelp.SetHelpString(textBoxLogonMessageFile, "Message displayed to the client upon login");
            textBoxLogonMessageFile.Margin = new Padding(4, 4, 4, 4);
            textBoxLogonMessageFile.Multiline = true;
            textBoxLogonMessageFile.Name = "textBoxLogonMessageFile";
            textBoxLogonMessageFile.Size = new Size(432, 24);
            textBoxLogonMessageFile.TabIndex = 42;
            textBoxLogonMessageFile.TextChanged += new EventHandler(textBoxLogonMessageFile_TextChanged);
            //
            // textBoxIdleTimeout
            //
            textBoxIdleTimeout.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            robohelp.SetHelpString(textBoxIdleTimeout, "How long a connection will persist with no activity from the client before the session is terminated and the user is disconnected");
            textBoxIdleTimeout.Location = new Point(183, 191);
            textBoxIdleTimeout.Margin = new Padding(4, 4, 4, 4);
            textBoxIdleTimeout.Name = "textBoxIdleTimeout";
            textBoxIdleTimeout.Size = new Size(87, 22);
            textBoxIdleTimeout.TabIndex = 41;
            textBoxIdleTimeout.TextChanged += new EventHandler(textBoxIdleTimeout_TextChanged);
            //
            // textBoxMaxUserConnections
            //
            textBoxMaxUserConnections.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxMaxUserConnections.Location = new Point(183, 161);
            robohelp.SetHelpString(textBoxMaxUserConnections, "Maximum concurrent connections by a single user account");
            textBoxMaxUserConnections.Margin = new Padding(4, 4, 4, 4);
            textBoxMaxUserConnections.Name = "textBoxMaxUserConnections";
            textBoxMaxUserConnections.Size = new Size(88, 22);
            textBoxMaxUserConnections.TabIndex = 40;
            toolTip1.SetToolTip(textBoxMaxUserConnections, "Maximum concurrent connections by a single user account");
            textBoxMaxUserConnections.TextChanged += new EventHandler(textBoxMaxUserConnections_TextChanged);
            //
            // textBoxMaxConnections
            //
            textBoxMaxConnections.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxMaxConnections.Location = new Point(183, 132);
            robohelp.SetHelpString(textBoxMaxConnections, "Maximum concurrent connections");
            textBoxMaxConnections.Margin = new Padding(4, 4, 4, 4);
            textBoxMaxConnections.Name = "textBoxMaxConnections";
            textBoxMaxConnections.Size = new Size(88, 22);
            textBoxMaxConnections.TabIndex = 39;
            toolTip1.SetToolTip(textBoxMaxConnections, "Maximum concurrent connections");
            textBoxMaxConnections.TextChanged += new EventHandler(textBoxMaxConnections_TextChanged);
            //
            // textBoxHTTPPort
            //
            textBoxHTTPPort.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            robohelp.SetHelpString(textBoxHTTPPort, "Port on which the HTTP server will listen");
            textBoxHTTPPort.Location = new Point(183, 102);
            textBoxHTTPPort.Margin = new Padding(4, 4, 4, 4);
            textBoxHTTPPort.Name = "textBoxHTTPPort";
            textBoxHTTPPort.Size = new Size(88, 22);
            textBoxHTTPPort.TabIndex = 38;
            textBoxHTTPPort.TextChanged += new EventHandler(textBoxPort_TextChanged);
            //
            // comboBoxListenAddress
            //
            comboBoxListenAddress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            comboBoxListenAddress.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxListenAddress.FormattingEnabled = true;
            comboBoxListenAddress.Location = new Point(183, 41);
            comboBoxListenAddress.Margin = new Padding(4, 4, 4, 4);
            comboBoxListenAddress.Name = "comboBoxListenAddress";
            comboBoxListenAddress.Size = new Size(276, 24);
            comboBoxListenAddress.TabIndex = 37;
            comboBoxListenAddress.SelectedIndexChanged += new EventHandler(comboBoxListenAddress_SelectedIndexChanged);
            robohelp.SetHelpString(comboBoxListenAddress, "Network interface to which this server will be bound");
            //
            // labelIdleTimeoutDesc
            //
            labelIdleTimeoutDesc.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            labelIdleTimeoutDesc.AutoSize = true;
            labelIdleTimeoutDesc.Location = new Point(292, 194);
            labelIdleTimeoutDesc.Margin = new Padding(4, 0, 4, 0);
            labelIdleTimeoutDesc.Name = "labelIdleTimeoutDesc";
            labelIdleTimeoutDesc.Size = new Size(155, 17);
            labelIdleTimeoutDesc.TabIndex = 36;
            labelIdleTimeoutDesc.Text = "seconds (0 = unlimited)";
            //
            // labelMaxUserConnDesc
            //
            labelMaxUserConnDesc.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            labelMaxUserConnDesc.AutoSize = true;
            labelMaxUserConnDesc.Location = new Point(292, 165);
            labelMaxUserConnDesc.Margin = new Padding(4, 0, 4, 0);
            labelMaxUserConnDesc.Name = "labelMaxUserConnDesc";
            labelMaxUserConnDesc.Size = new Size(98, 17);
            labelMaxUserConnDesc.TabIndex = 35;
            labelMaxUserConnDesc.Text = "(0 = unlimited)";
            //
            // labelMaxConnDesc
            //
            labelMaxConnDesc.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            labelMaxConnDesc.AutoSize = true;
            labelMaxConnDesc.Location = new Point(292, 135);
            labelMaxConnDesc.Margin = new Padding(4, 0, 4, 0);
            labelMaxConnDesc.Name = "labelMaxConnDesc";
            labelMaxConnDesc.Size = new Size(98, 17);
            labelMaxConnDesc.TabIndex = 34;
            labelMaxConnDesc.Text = "(0 = unlimited)";
            //
            // labelRootFolder
            //
            labelRootFolder.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            labelRootFolder.AutoSize = true;
            labelRootFolder.Location = new Point(23, 313);
            labelRootFolder.Margin = new Padding(4, 0, 4, 0);
            labelRootFolder.Name = "labelRootFolder";
            labelRootFolder.Size = new Size(86, 17);
            labelRootFolder.TabIndex = 33;
            labelRootFolder.Text = "Root Folder:";
            //
            // labelLogoffMessageFile
            //
            labelLogoffMessageFile.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            labelLogoffMessageFile.AutoSize = true;
            labelLogoffMessageFile.Location = new Point(23, 265);
            labelLogoffMessageFile.Margin = new Padding(4, 0, 4, 0);
            labelLogoffMessageFile.Name = "labelLogoffMessageFile";
            labelLogoffMessageFile.Size = new Size(113, 17);
            labelLogoffMessageFile.TabIndex = 32;
            labelLogoffMessageFile.Text = "Logoff Message:";
            //
            // labelLogonMessageFile
            //
            labelLogonMessageFile.AutoSize = true;
            labelLogonMessageFile.Location = new Point(23, 217);
            labelLogonMessageFile.Margin = new Padding(4, 0, 4, 0);
            labelLogonMessageFile.Name = "labelLogonMessageFile";
            labelLogonMessageFile.Size = new Size(113, 17);
            labelLogonMessageFile.TabIndex = 31;
            labelLogonMessageFile.Text = "Logon Message:";
            //
            // labelIdleTimeout
            //
            labelIdleTimeout.AutoSize = true;
            labelIdleTimeout.Location = new Point(23, 194);
            labelIdleTimeout.Margin = new Padding(4, 0, 4, 0);
            labelIdleTimeout.Name = "labelIdleTimeout";
            labelIdleTimeout.Size = new Size(94, 17);
            labelIdleTimeout.TabIndex = 30;
            labelIdleTimeout.Text = "Idle Time-out:";
            //
            // labelMaxUserConnections
            //
            labelMaxUserConnections.AutoSize = true;
            labelMaxUserConnections.Location = new Point(23, 165);
            labelMaxUserConnections.Margin = new Padding(4, 0, 4, 0);
            labelMaxUserConnections.Name = "labelMaxUserConnections";
            labelMaxUserConnections.Size = new Size(153, 17);
            labelMaxUserConnections.TabIndex = 29;
            labelMaxUserConnections.Text = "Max User Connections:";
            //
            // labelMaxConnections
            //
            labelMaxConnections.AutoSize = true;
            labelMaxConnections.Location = new Point(23, 135);
            labelMaxConnections.Margin = new Padding(4, 0, 4, 0);
            labelMaxConnections.Name = "labelMaxConnections";
            labelMaxConnections.Size = new Size(119, 17);
            labelMaxConnections.TabIndex = 28;
            labelMaxConnections.Text = "Max Connections:";
            //
            // labelHTTPPort
            //
            labelHTTPPort.AutoSize = true;
            labelHTTPPort.Location = new Point(24, 106);
            labelHTTPPort.Margin = new Padding(4, 0, 4, 0);
            labelHTTPPort.Name = "labelHTTPPort";
            labelHTTPPort.Size = new Size(79, 17);
            labelHTTPPort.TabIndex = 27;
            labelHTTPPort.Text = "HTTP Port:";
            //
            // labelListenAddress
            //
            labelListenAddress.AutoSize = true;
            labelListenAddress.Location = new Point(23, 44);
            labelListenAddress.Margin = new Padding(4, 0, 4, 0);
            labelListenAddress.Name = "labelListenAddress";
            labelListenAddress.Size = new Size(106, 17);
            labelListenAddress.TabIndex = 26;
            labelListenAddress.Text = "Listen Address:";
            //
            // labelGeneralSettings
            //
            labelGeneralSettings.AutoSize = true;
            labelGeneralSettings.BackColor = SystemColors.GradientInactiveCaption;
            labelGeneralSettings.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            labelGeneralSettings.Location = new Point(4, 4);
            labelGeneralSettings.Margin = new Padding(4, 0, 4, 0);
            labelGeneralSettings.MaximumSize = new Size(531, 16);
            labelGeneralSettings.MinimumSize = new Size(524, 16);
            labelGeneralSettings.Name = "labelGeneralSettings";
            labelGeneralSettings.Size = new Size(524, 16);
            labelGeneralSettings.TabIndex = 25;
            labelGeneralSettings.Text = "General Settings";
            //
            // tabPageSSLOptions
            //
            tabPageSSLOptions.Controls.Add(checkBoxFIPSMode);
            tabPageSSLOptions.Controls.Add(labelImplicitDisabled);
            tabPageSSLOptions.Controls.Add(textBox1ImplicitPort);
            tabPageSSLOptions.Controls.Add(labelFTPSImplicitPort);
            tabPageSSLOptions.Controls.Add(labelHTTPSDisabled);
            tabPageSSLOptions.Controls.Add(textBoxHTTPSPort);
            tabPageSSLOptions.Controls.Add(labelHTTPSPort);
            tabPageSSLOptions.Controls.Add(sslCertificates1);
            tabPageSSLOptions.Controls.Add(buttonSSLOptionsCancel);
            tabPageSSLOptions.Controls.Add(buttonSSLOptionsOK);
            tabPageSSLOptions.Controls.Add(radioButtonAllowSSLOnly);
            tabPageSSLOptions.Controls.Add(radioButtonAllowBoth);
            tabPageSSLOptions.Controls.Add(checkBoxUseFTPSSL);
            tabPageSSLOptions.Controls.Add(labelSSLOptions);
            tabPageSSLOptions.Location = new Point(4, 25);
            tabPageSSLOptions.Margin = new Padding(4, 4, 4, 4);
            tabPageSSLOptions.Name = "tabPageSSLOptions";
            tabPageSSLOptions.Padding = new Padding(4, 4, 4, 4);
            tabPageSSLOptions.Size = new Size(539, 513);
            tabPageSSLOptions.TabIndex = 2;
            tabPageSSLOptions.Text = "SSL/TLS Options";
            tabPageSSLOptions.UseVisualStyleBackColor = true;
            tabPageSSLOptions.Validating += new CancelEventHandler(tabPageSSLOptions_Validating);
            //
            // checkBoxFIPSMode
            //
            checkBoxFIPSMode.AutoSize = true;
            robohelp.SetHelpString(checkBoxFIPSMode, "Require a high security subset of encryption algorithms.");
            checkBoxFIPSMode.Location = new Point(49, 192);
            checkBoxFIPSMode.Margin = new Padding(4, 4, 4, 4);
            checkBoxFIPSMode.Name = "checkBoxFIPSMode";
            checkBoxFIPSMode.Size = new Size(256, 21);
            checkBoxFIPSMode.TabIndex = 62;
            checkBoxFIPSMode.Text = "High Security FIPS Mode encryption";
            toolTip1.SetToolTip(checkBoxFIPSMode, "Require a high security  subset of the encryption algorithms and \r\nciphers allowed by Federal Information Processing Standards.\r\nClients will be required to support TLS 1.2 or higher.\r\n");
            checkBoxFIPSMode.UseVisualStyleBackColor = true;
            checkBoxFIPSMode.CheckedChanged += new EventHandler(checkBoxFIPSMode_CheckedChanged);
            //
            // labelImplicitDisabled
            //
            labelImplicitDisabled.AutoSize = true;
            labelImplicitDisabled.Location = new Point(371, 133);
            labelImplicitDisabled.Margin = new Padding(4, 0, 4, 0);
            labelImplicitDisabled.Name = "labelImplicitDisabled";
            labelImplicitDisabled.Size = new Size(95, 17);
            labelImplicitDisabled.TabIndex = 61;
            labelImplicitDisabled.Text = "(0 = disabled)";
            //
            // textBox1ImplicitPort
            //
            textBox1ImplicitPort.Location = new Point(264, 129);
            textBox1ImplicitPort.Margin = new Padding(4, 4, 4, 4);
            textBox1ImplicitPort.Name = "textBox1ImplicitPort";
            textBox1ImplicitPort.Size = new Size(88, 22);
            textBox1ImplicitPort.TabIndex = 60;
            textBox1ImplicitPort.TextChanged += new EventHandler(textBox1ImplicitPort_TextChanged);
            robohelp.SetHelpString(textBox1ImplicitPort, "Implicit FTPS requires a separate port, which implicitly requires a TLS-encrypted connection from the start.");
            //
            // labelFTPSImplicitPort
            //
            labelFTPSImplicitPort.AutoSize = true;
            labelFTPSImplicitPort.Location = new Point(45, 133);
            labelFTPSImplicitPort.Margin = new Padding(4, 0, 4, 0);
            labelFTPSImplicitPort.Name = "labelFTPSImplicitPort";
            labelFTPSImplicitPort.Size = new Size(209, 17);
            labelFTPSImplicitPort.TabIndex = 59;
            labelFTPSImplicitPort.Text = "FTPS Implicit Port (usually 990):";
            //
            // labelHTTPSDisabled
            //
            labelHTTPSDisabled.AutoSize = true;
            labelHTTPSDisabled.Location = new Point(371, 161);
            labelHTTPSDisabled.Margin = new Padding(4, 0, 4, 0);
            labelHTTPSDisabled.Name = "labelHTTPSDisabled";
            labelHTTPSDisabled.Size = new Size(95, 17);
            labelHTTPSDisabled.TabIndex = 58;
            labelHTTPSDisabled.Text = "(0 = disabled)";
            //
            // textBoxHTTPSPort
            //
            textBoxHTTPSPort.Location = new Point(264, 158);
            textBoxHTTPSPort.Margin = new Padding(4, 4, 4, 4);
            textBoxHTTPSPort.Name = "textBoxHTTPSPort";
            textBoxHTTPSPort.Size = new Size(88, 22);
            textBoxHTTPSPort.TabIndex = 57;
            textBoxHTTPSPort.TextChanged += new EventHandler(textBoxHTTPSPort_TextChanged);
            robohelp.SetHelpString(textBoxHTTPSPort, "Just like implicit  FTPS, HTTPS uses its own separate port , which implicitly requires a TLS-encrypted connection from the start.");
            //
            // labelHTTPSPort
            //
            labelHTTPSPort.AutoSize = true;
            labelHTTPSPort.Location = new Point(45, 161);
            labelHTTPSPort.Margin = new Padding(4, 0, 4, 0);
            labelHTTPSPort.Name = "labelHTTPSPort";
            labelHTTPSPort.Size = new Size(176, 17);
            labelHTTPSPort.TabIndex = 56;
            labelHTTPSPort.Text = "HTTPS Port (Usually 443):";
            //
            // sslCertificates1
            //
            sslCertificates1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            sslCertificates1.AutoScroll = true;
            sslCertificates1.AutoSize = true;
            sslCertificates1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            sslCertificates1.Default = "";
            sslCertificates1.Location = new Point(8, 209);
            sslCertificates1.Margin = new Padding(5, 6, 5, 6);
            sslCertificates1.Name = "sslCertificates1";
            sslCertificates1.ReadOnly = false;
            sslCertificates1.Size = new Size(507, 252);
            sslCertificates1.TabIndex = 53;
            sslCertificates1.DefaultChanged += new EventHandler(sslCertificates1_DefaultChanged);
            //
            // buttonSSLOptionsCancel
            //
            buttonSSLOptionsCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonSSLOptionsCancel.Location = new Point(319, 469);
            buttonSSLOptionsCancel.Margin = new Padding(4, 4, 4, 4);
            buttonSSLOptionsCancel.Name = "buttonSSLOptionsCancel";
            buttonSSLOptionsCancel.Size = new Size(120, 33);
            buttonSSLOptionsCancel.TabIndex = 52;
            buttonSSLOptionsCancel.Text = "Cancel";
            toolTip1.SetToolTip(buttonSSLOptionsCancel, "Reload saved settings, new unsaved changes will be lost.");
            buttonSSLOptionsCancel.UseVisualStyleBackColor = true;
            buttonSSLOptionsCancel.Visible = false;
            buttonSSLOptionsCancel.Click += new EventHandler(buttonSSLOptionsCancel_Click);
            //
            // buttonSSLOptionsOK
            //
            buttonSSLOptionsOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonSSLOptionsOK.Location = new Point(97, 469);
            buttonSSLOptionsOK.Margin = new Padding(4, 4, 4, 4);
            buttonSSLOptionsOK.Name = "buttonSSLOptionsOK";
            buttonSSLOptionsOK.Size = new Size(120, 33);
            buttonSSLOptionsOK.TabIndex = 51;
            buttonSSLOptionsOK.Text = "Apply";
            toolTip1.SetToolTip(buttonSSLOptionsOK, "Save settings to server.");
            buttonSSLOptionsOK.UseVisualStyleBackColor = true;
            buttonSSLOptionsOK.Visible = false;
            buttonSSLOptionsOK.Click += new EventHandler(buttonSSLOptionsOK_Click);
            //
            // radioButtonAllowSSLOnly
            //
            radioButtonAllowSSLOnly.AutoSize = true;
            radioButtonAllowSSLOnly.Location = new Point(49, 101);
            radioButtonAllowSSLOnly.Margin = new Padding(4, 4, 4, 4);
            radioButtonAllowSSLOnly.Name = "radioButtonAllowSSLOnly";
            radioButtonAllowSSLOnly.Size = new Size(275, 21);
            radioButtonAllowSSLOnly.TabIndex = 17;
            radioButtonAllowSSLOnly.TabStop = true;
            radioButtonAllowSSLOnly.Text = "Require explicit TLS over FTP (FTPES)";
            radioButtonAllowSSLOnly.UseVisualStyleBackColor = true;
            radioButtonAllowSSLOnly.CheckedChanged += new EventHandler(radioButtonAllowSSLOnly_CheckedChanged);
            robohelp.SetHelpString(radioButtonAllowSSLOnly, "Do not allow clients to use the insecure FTP protocol. Clients connecting to the FTP port must use explicit FTPS (FTPES).");
            //
            // radioButtonAllowBoth
            //
            radioButtonAllowBoth.AutoSize = true;
            radioButtonAllowBoth.Location = new Point(49, 73);
            radioButtonAllowBoth.Margin = new Padding(4, 4, 4, 4);
            radioButtonAllowBoth.Name = "radioButtonAllowBoth";
            radioButtonAllowBoth.Size = new Size(275, 21);
            radioButtonAllowBoth.TabIndex = 16;
            radioButtonAllowBoth.TabStop = true;
            radioButtonAllowBoth.Text = "Support explicit TLS over FTP (FTPES)";
            radioButtonAllowBoth.UseVisualStyleBackColor = true;
            radioButtonAllowBoth.CheckedChanged += new EventHandler(radioButtonAllowBoth_CheckedChanged);
            robohelp.SetHelpString(radioButtonAllowBoth, "Enables Explicit FTPS (FTPES). FTPES allows a client to establish a secure TLS connection over the same port used for regular FTP (defaults to port 21). FTPES is more commonly used than implicit FTPS.");
            //
            // checkBoxUseFTPSSL
            //
            checkBoxUseFTPSSL.AutoSize = true;
            checkBoxUseFTPSSL.Location = new Point(27, 44);
            checkBoxUseFTPSSL.Margin = new Padding(4, 4, 4, 4);
            checkBoxUseFTPSSL.Name = "checkBoxUseFTPSSL";
            checkBoxUseFTPSSL.Size = new Size(85, 21);
            checkBoxUseFTPSSL.TabIndex = 15;
            checkBoxUseFTPSSL.Text = "Use TLS";
            checkBoxUseFTPSSL.UseVisualStyleBackColor = true;
            checkBoxUseFTPSSL.CheckedChanged += new EventHandler(checkBoxUseFTPSSL_CheckedChanged);
            robohelp.SetHelpString(checkBoxUseFTPSSL, "Enables TLS for both FTP (as FTPS) and HTTP (as HTTPS)");
            //
            // labelSSLOptions
            //
            labelSSLOptions.AutoSize = true;
            labelSSLOptions.BackColor = SystemColors.GradientInactiveCaption;
            labelSSLOptions.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            labelSSLOptions.Location = new Point(4, 4);
            labelSSLOptions.Margin = new Padding(4, 0, 4, 0);
            labelSSLOptions.MaximumSize = new Size(531, 16);
            labelSSLOptions.MinimumSize = new Size(524, 16);
            labelSSLOptions.Name = "labelSSLOptions";
            labelSSLOptions.Size = new Size(524, 16);
            labelSSLOptions.TabIndex = 14;
            labelSSLOptions.Text = "SSL Options";
            //
            // tabPageAdvanced
            //
            tabPageAdvanced.Controls.Add(groupBoxRawFTP);
            tabPageAdvanced.Controls.Add(buttonAdvancedCancel);
            tabPageAdvanced.Controls.Add(buttonAdvancedOK);
            tabPageAdvanced.Location = new Point(4, 25);
            tabPageAdvanced.Margin = new Padding(4, 4, 4, 4);
            tabPageAdvanced.Name = "tabPageAdvanced";
            tabPageAdvanced.Size = new Size(539, 513);
            tabPageAdvanced.TabIndex = 3;
            tabPageAdvanced.Text = "Advanced";
            tabPageAdvanced.UseVisualStyleBackColor = true;
            tabPageAdvanced.Validating += new CancelEventHandler(tabPageAdvanced_Validating);
            //
            // groupBoxRawFTP
            //
            groupBoxRawFTP.Controls.Add(checkBoxMFMT);
            groupBoxRawFTP.Controls.Add(checkBoxPASV);
            groupBoxRawFTP.Controls.Add(checkBoxUTF8);
            groupBoxRawFTP.Controls.Add(checkBoxSTOR);
            groupBoxRawFTP.Controls.Add(checkBoxOPTS);
            groupBoxRawFTP.Controls.Add(checkBoxPBSZ);
            groupBoxRawFTP.Controls.Add(checkBoxPORT);
            groupBoxRawFTP.Controls.Add(checkBoxSIZE);
            groupBoxRawFTP.Controls.Add(checkBoxRETR);
            groupBoxRawFTP.Controls.Add(checkBoxXSHA1);
            groupBoxRawFTP.Controls.Add(checkBoxXMD5);
            groupBoxRawFTP.Controls.Add(checkBoxMODE);
            groupBoxRawFTP.Controls.Add(checkBoxMLST);
            groupBoxRawFTP.Controls.Add(checkBoxMLSD);
            groupBoxRawFTP.Controls.Add(checkBoxMKD);
            groupBoxRawFTP.Controls.Add(checkBoxLIST);
            groupBoxRawFTP.Controls.Add(checkBoxXCRC);
            groupBoxRawFTP.Controls.Add(checkBoxREST);
            groupBoxRawFTP.Controls.Add(checkBoxNLST);
            groupBoxRawFTP.Controls.Add(checkBoxMDTM);
            groupBoxRawFTP.Controls.Add(checkBoxFEAT);
            groupBoxRawFTP.Controls.Add(checkBoxDELE);
            groupBoxRawFTP.Controls.Add(checkBoxCWD);
            groupBoxRawFTP.Controls.Add(checkBoxCLNT);
            groupBoxRawFTP.Location = new Point(16, 16);
            groupBoxRawFTP.Margin = new Padding(4, 4, 4, 4);
            groupBoxRawFTP.Name = "groupBoxRawFTP";
            groupBoxRawFTP.Padding = new Padding(4, 4, 4, 4);
            groupBoxRawFTP.Size = new Size(500, 171);
            groupBoxRawFTP.TabIndex = 55;
            groupBoxRawFTP.TabStop = false;
            groupBoxRawFTP.Text = "Disabled Raw FTP Commands";
            //
            // checkBoxMFMT
            //
            checkBoxMFMT.AutoSize = true;
            checkBoxMFMT.Location = new Point(379, 108);
            checkBoxMFMT.Margin = new Padding(4, 4, 4, 4);
            checkBoxMFMT.Name = "checkBoxMFMT";
            checkBoxMFMT.Size = new Size(69, 21);
            checkBoxMFMT.TabIndex = 23;
            checkBoxMFMT.Text = "MFMT";
            checkBoxMFMT.UseVisualStyleBackColor = true;
            checkBoxMFMT.CheckedChanged += new EventHandler(checkBoxMFMT_CheckedChanged);
            //
            // checkBoxPASV
            //
            checkBoxPASV.AutoSize = true;
            checkBoxPASV.Location = new Point(197, 80);
            checkBoxPASV.Margin = new Padding(4, 4, 4, 4);
            checkBoxPASV.Name = "checkBoxPASV";
            checkBoxPASV.Size = new Size(66, 21);
            checkBoxPASV.TabIndex = 22;
            checkBoxPASV.Text = "PASV";
            checkBoxPASV.UseVisualStyleBackColor = true;
            checkBoxPASV.CheckedChanged += new EventHandler(checkBoxPASV_CheckedChanged);
            //
            // checkBoxUTF8
            //
            checkBoxUTF8.AutoSize = true;
            checkBoxUTF8.Location = new Point(288, 137);
            checkBoxUTF8.Margin = new Padding(4, 4, 4, 4);
            checkBoxUTF8.Name = "checkBoxUTF8";
            checkBoxUTF8.Size = new Size(65, 21);
            checkBoxUTF8.TabIndex = 21;
            checkBoxUTF8.Text = "UTF8";
            checkBoxUTF8.UseVisualStyleBackColor = true;
            checkBoxUTF8.CheckedChanged += new EventHandler(checkBoxUTF8_CheckedChanged);
            //
            // checkBoxSTOR
            //
            checkBoxSTOR.AutoSize = true;
            checkBoxSTOR.Location = new Point(288, 108);
            checkBoxSTOR.Margin = new Padding(4, 4, 4, 4);
            checkBoxSTOR.Name = "checkBoxSTOR";
            checkBoxSTOR.Size = new Size(69, 21);
            checkBoxSTOR.TabIndex = 20;
            checkBoxSTOR.Text = "STOR";
            checkBoxSTOR.UseVisualStyleBackColor = true;
            checkBoxSTOR.CheckedChanged += new EventHandler(checkBoxSTOR_CheckedChanged);
            //
            // checkBoxOPTS
            //
            checkBoxOPTS.AutoSize = true;
            checkBoxOPTS.Location = new Point(197, 52);
            checkBoxOPTS.Margin = new Padding(4, 4, 4, 4);
            checkBoxOPTS.Name = "checkBoxOPTS";
            checkBoxOPTS.Size = new Size(68, 21);
            checkBoxOPTS.TabIndex = 19;
            checkBoxOPTS.Text = "OPTS";
            checkBoxOPTS.UseVisualStyleBackColor = true;
            checkBoxOPTS.CheckedChanged += new EventHandler(checkBoxOPTS_CheckedChanged);
            //
            // checkBoxPBSZ
            //
            checkBoxPBSZ.AutoSize = true;
            checkBoxPBSZ.Location = new Point(197, 108);
            checkBoxPBSZ.Margin = new Padding(4, 4, 4, 4);
            checkBoxPBSZ.Name = "checkBoxPBSZ";
            checkBoxPBSZ.Size = new Size(66, 21);
            checkBoxPBSZ.TabIndex = 18;
            checkBoxPBSZ.Text = "PBSZ";
            checkBoxPBSZ.UseVisualStyleBackColor = true;
            checkBoxPBSZ.CheckedChanged += new EventHandler(checkBoxPBSZ_CheckedChanged);
            //
            // checkBoxPORT
            //
            checkBoxPORT.AutoSize = true;
            checkBoxPORT.Location = new Point(197, 137);
            checkBoxPORT.Margin = new Padding(4, 4, 4, 4);
            checkBoxPORT.Name = "checkBoxPORT";
            checkBoxPORT.Size = new Size(69, 21);
            checkBoxPORT.TabIndex = 17;
            checkBoxPORT.Text = "PORT";
            checkBoxPORT.UseVisualStyleBackColor = true;
            checkBoxPORT.CheckedChanged += new EventHandler(checkBoxPORT_CheckedChanged);
            //
            // checkBoxSIZE
            //
            checkBoxSIZE.AutoSize = true;
            checkBoxSIZE.Location = new Point(288, 80);
            checkBoxSIZE.Margin = new Padding(4, 4, 4, 4);
            checkBoxSIZE.Name = "checkBoxSIZE";
            checkBoxSIZE.Size = new Size(60, 21);
            checkBoxSIZE.TabIndex = 16;
            checkBoxSIZE.Text = "SIZE";
            checkBoxSIZE.UseVisualStyleBackColor = true;
            checkBoxSIZE.CheckedChanged += new EventHandler(checkBoxSIZE_CheckedChanged);
            //
            // checkBoxRETR
            //
            checkBoxRETR.AutoSize = true;
            checkBoxRETR.Location = new Point(288, 52);
            checkBoxRETR.Margin = new Padding(4, 4, 4, 4);
            checkBoxRETR.Name = "checkBoxRETR";
            checkBoxRETR.Size = new Size(68, 21);
            checkBoxRETR.TabIndex = 15;
            checkBoxRETR.Text = "RETR";
            checkBoxRETR.UseVisualStyleBackColor = true;
            checkBoxRETR.CheckedChanged += new EventHandler(checkBoxRETR_CheckedChanged);
            //
            // checkBoxXSHA1
            //
            checkBoxXSHA1.AutoSize = true;
            checkBoxXSHA1.Location = new Point(379, 80);
            checkBoxXSHA1.Margin = new Padding(4, 4, 4, 4);
            checkBoxXSHA1.Name = "checkBoxXSHA1";
            checkBoxXSHA1.Size = new Size(75, 21);
            checkBoxXSHA1.TabIndex = 14;
            checkBoxXSHA1.Text = "XSHA1";
            checkBoxXSHA1.UseVisualStyleBackColor = true;
            checkBoxXSHA1.CheckedChanged += new EventHandler(checkBoxXSHA1_CheckedChanged);
            //
            // checkBoxXMD5
            //
            checkBoxXMD5.AutoSize = true;
            checkBoxXMD5.Location = new Point(379, 52);
            checkBoxXMD5.Margin = new Padding(4, 4, 4, 4);
            checkBoxXMD5.Name = "checkBoxXMD5";
            checkBoxXMD5.Size = new Size(68, 21);
            checkBoxXMD5.TabIndex = 13;
            checkBoxXMD5.Text = "XMD5";
            checkBoxXMD5.UseVisualStyleBackColor = true;
            checkBoxXMD5.CheckedChanged += new EventHandler(checkBoxXMD5_CheckedChanged);
            //
            // checkBoxMODE
            //
            checkBoxMODE.AutoSize = true;
            checkBoxMODE.Location = new Point(107, 137);
            checkBoxMODE.Margin = new Padding(4, 4, 4, 4);
            checkBoxMODE.Name = "checkBoxMODE";
            checkBoxMODE.Size = new Size(71, 21);
            checkBoxMODE.TabIndex = 12;
            checkBoxMODE.Text = "MODE";
            checkBoxMODE.UseVisualStyleBackColor = true;
            checkBoxMODE.CheckedChanged += new EventHandler(checkBoxMODE_CheckedChanged);
            //
            // checkBoxMLST
            //
            checkBoxMLST.AutoSize = true;
            checkBoxMLST.Location = new Point(107, 108);
            checkBoxMLST.Margin = new Padding(4, 4, 4, 4);
            checkBoxMLST.Name = "checkBoxMLST";
            checkBoxMLST.Size = new Size(67, 21);
            checkBoxMLST.TabIndex = 11;
            checkBoxMLST.Text = "MLST";
            checkBoxMLST.UseVisualStyleBackColor = true;
            checkBoxMLST.CheckedChanged += new EventHandler(checkBoxMLST_CheckedChanged);
            //
            // checkBoxMLSD
            //
            checkBoxMLSD.AutoSize = true;
            checkBoxMLSD.Location = new Point(107, 80);
            checkBoxMLSD.Margin = new Padding(4, 4, 4, 4);
            checkBoxMLSD.Name = "checkBoxMLSD";
            checkBoxMLSD.Size = new Size(68, 21);
            checkBoxMLSD.TabIndex = 10;
            checkBoxMLSD.Text = "MLSD";
            checkBoxMLSD.UseVisualStyleBackColor = true;
            checkBoxMLSD.CheckedChanged += new EventHandler(checkBoxMLSD_CheckedChanged);
            //
            // checkBoxMKD
            //
            checkBoxMKD.AutoSize = true;
            checkBoxMKD.Location = new Point(107, 52);
            checkBoxMKD.Margin = new Padding(4, 4, 4, 4);
            checkBoxMKD.Name = "checkBoxMKD";
            checkBoxMKD.Size = new Size(60, 21);
            checkBoxMKD.TabIndex = 9;
            checkBoxMKD.Text = "MKD";
            checkBoxMKD.UseVisualStyleBackColor = true;
            checkBoxMKD.CheckedChanged += new EventHandler(checkBoxMKD_CheckedChanged);
            //
            // checkBoxLIST
            //
            checkBoxLIST.AutoSize = true;
            checkBoxLIST.Location = new Point(16, 137);
            checkBoxLIST.Margin = new Padding(4, 4, 4, 4);
            checkBoxLIST.Name = "checkBoxLIST";
            checkBoxLIST.Size = new Size(59, 21);
            checkBoxLIST.TabIndex = 8;
            checkBoxLIST.Text = "LIST";
            checkBoxLIST.UseVisualStyleBackColor = true;
            checkBoxLIST.CheckedChanged += new EventHandler(checkBoxLIST_CheckedChanged);
            //
            // checkBoxXCRC
            //
            checkBoxXCRC.AutoSize = true;
            checkBoxXCRC.Location = new Point(379, 23);
            checkBoxXCRC.Margin = new Padding(4, 4, 4, 4);
            checkBoxXCRC.Name = "checkBoxXCRC";
            checkBoxXCRC.Size = new Size(67, 21);
            checkBoxXCRC.TabIndex = 7;
            checkBoxXCRC.Text = "XCRC";
            checkBoxXCRC.UseVisualStyleBackColor = true;
            checkBoxXCRC.CheckedChanged += new EventHandler(checkBoxXCRC_CheckedChanged);
            //
            // checkBoxREST
            //
            checkBoxREST.AutoSize = true;
            checkBoxREST.Location = new Point(288, 23);
            checkBoxREST.Margin = new Padding(4, 4, 4, 4);
            checkBoxREST.Name = "checkBoxREST";
            checkBoxREST.Size = new Size(67, 21);
            checkBoxREST.TabIndex = 6;
            checkBoxREST.Text = "REST";
            checkBoxREST.UseVisualStyleBackColor = true;
            checkBoxREST.CheckedChanged += new EventHandler(checkBoxREST_CheckedChanged);
            //
            // checkBoxNLST
            //
            checkBoxNLST.AutoSize = true;
            checkBoxNLST.Location = new Point(197, 23);
            checkBoxNLST.Margin = new Padding(4, 4, 4, 4);
            checkBoxNLST.Name = "checkBoxNLST";
            checkBoxNLST.Size = new Size(66, 21);
            checkBoxNLST.TabIndex = 5;
            checkBoxNLST.Text = "NLST";
            checkBoxNLST.UseVisualStyleBackColor = true;
            checkBoxNLST.CheckedChanged += new EventHandler(checkBoxNLST_CheckedChanged);
            //
            // checkBoxMDTM
            //
            checkBoxMDTM.AutoSize = true;
            checkBoxMDTM.Location = new Point(107, 23);
            checkBoxMDTM.Margin = new Padding(4, 4, 4, 4);
            checkBoxMDTM.Name = "checkBoxMDTM";
            checkBoxMDTM.Size = new Size(71, 21);
            checkBoxMDTM.TabIndex = 4;
            checkBoxMDTM.Text = "MDTM";
            checkBoxMDTM.UseVisualStyleBackColor = true;
            checkBoxMDTM.CheckedChanged += new EventHandler(checkBoxMDTM_CheckedChanged);
            //
            // checkBoxFEAT
            //
            checkBoxFEAT.AutoSize = true;
            checkBoxFEAT.Location = new Point(16, 108);
            checkBoxFEAT.Margin = new Padding(4, 4, 4, 4);
            checkBoxFEAT.Name = "checkBoxFEAT";
            checkBoxFEAT.Size = new Size(65, 21);
            checkBoxFEAT.TabIndex = 3;
            checkBoxFEAT.Text = "FEAT";
            checkBoxFEAT.UseVisualStyleBackColor = true;
            checkBoxFEAT.CheckedChanged += new EventHandler(checkBoxFEAT_CheckedChanged);
            //
            // checkBoxDELE
            //
            checkBoxDELE.AutoSize = true;
            checkBoxDELE.Location = new Point(16, 80);
            checkBoxDELE.Margin = new Padding(4, 4, 4, 4);
            checkBoxDELE.Name = "checkBoxDELE";
            checkBoxDELE.Size = new Size(66, 21);
            checkBoxDELE.TabIndex = 2;
            checkBoxDELE.Text = "DELE";
            checkBoxDELE.UseVisualStyleBackColor = true;
            checkBoxDELE.CheckedChanged += new EventHandler(checkBoxDELE_CheckedChanged);
            //
            // checkBoxCWD
            //
            checkBoxCWD.AutoSize = true;
            checkBoxCWD.Location = new Point(16, 52);
            checkBoxCWD.Margin = new Padding(4, 4, 4, 4);
            checkBoxCWD.Name = "checkBoxCWD";
            checkBoxCWD.Size = new Size(62, 21);
            checkBoxCWD.TabIndex = 1;
            checkBoxCWD.Text = "CWD";
            checkBoxCWD.UseVisualStyleBackColor = true;
            checkBoxCWD.CheckedChanged += new EventHandler(checkBoxCWD_CheckedChanged);
            //
            // checkBoxCLNT
            //
            checkBoxCLNT.AutoSize = true;
            checkBoxCLNT.Location = new Point(16, 23);
            checkBoxCLNT.Margin = new Padding(4, 4, 4, 4);
            checkBoxCLNT.Name = "checkBoxCLNT";
            checkBoxCLNT.Size = new Size(66, 21);
            checkBoxCLNT.TabIndex = 0;
            checkBoxCLNT.Text = "CLNT";
            checkBoxCLNT.UseVisualStyleBackColor = true;
            checkBoxCLNT.CheckedChanged += new EventHandler(checkBoxCLNT_CheckedChanged);
            //
            // buttonAdvancedCancel
            //
            buttonAdvancedCancel.Location = new Point(315, 468);
            buttonAdvancedCancel.Margin = new Padding(4, 4, 4, 4);
            buttonAdvancedCancel.Name = "buttonAdvancedCancel";
            buttonAdvancedCancel.Size = new Size(120, 33);
            buttonAdvancedCancel.TabIndex = 54;
            buttonAdvancedCancel.Text = "Cancel";
            toolTip1.SetToolTip(buttonAdvancedCancel, "Reload saved settings, new unsaved changes will be lost.");
            buttonAdvancedCancel.UseVisualStyleBackColor = true;
            buttonAdvancedCancel.Visible = false;
            buttonAdvancedCancel.Click += new EventHandler(buttonAdvancedCancel_Click);
            //
            // buttonAdvancedOK
            //
            buttonAdvancedOK.Location = new Point(97, 468);
            buttonAdvancedOK.Margin = new Padding(4, 4, 4, 4);
            buttonAdvancedOK.Name = "buttonAdvancedOK";
            buttonAdvancedOK.Size = new Size(120, 33);
            buttonAdvancedOK.TabIndex = 53;
            buttonAdvancedOK.Text = "Apply";
            toolTip1.SetToolTip(buttonAdvancedOK, "Save settings to server.");
            buttonAdvancedOK.UseVisualStyleBackColor = true;
            buttonAdvancedOK.Visible = false;
            buttonAdvancedOK.Click += new EventHandler(buttonAdvancedOK_Click);
            //
            // folderBrowserDialogRootFolder
            //
            folderBrowserDialogRootFolder.Description = "Select FTP Root Folder:";
            //
            // openFileDialogLogoffMessageFile
            //
            openFileDialogLogoffMessageFile.Filter = "Text Files (*.txt)|*.txt|All files (*.*)|*.*";
            openFileDialogLogoffMessageFile.Title = "Open Logoff Message File";
            //
            // openFileDialogLogonMessageFile
            //
            openFileDialogLogonMessageFile.Filter = "Text Files (*.txt)|*.txt|All files (*.*)|*.*";
            openFileDialogLogonMessageFile.Title = "Open Logon Message File";
            //
            // FTPServer
            //
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tabControlFTPServer);
            Margin = new Padding(4, 4, 4, 4);
            Name = "FTPServer";
            Size = new Size(547, 542);
            Load += new EventHandler(FTPServer_Load);
            tabControlFTPServer.ResumeLayout(false);
            tabPageGeneralSettings.ResumeLayout(false);
            tabPageGeneralSettings.PerformLayout();
            groupBoxPassiveMode.ResumeLayout(false);
            groupBoxPassiveMode.PerformLayout();
            ((ISupportInitialize)numericUpDownMaximumPassivePort).EndInit();
            ((ISupportInitialize)numericUpDownMinimumPassivePort).EndInit();
            tabPageSSLOptions.ResumeLayout(false);
            tabPageSSLOptions.PerformLayout();
            tabPageAdvanced.ResumeLayout(false);
            groupBoxRawFTP.ResumeLayout(false);
            groupBoxRawFTP.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
