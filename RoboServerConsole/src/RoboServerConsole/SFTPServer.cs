/*
 * Hosts a Windows Forms user control with two tabs, General Settings and Server Keys, that read
 * and write the settings of the server entry at index 2 of RoboFTPServer.RSGlobalConfig.Servers
 * and start or stop that server. Each tab fills its fields from a newly constructed
 * RSGlobalConfig. Any edit sets a per-tab commit flag that shows Apply and Cancel. Apply validates
 * the fields, then calls SaveConfig followed by Administration.Sync, and Cancel reloads the saved
 * values. While a tab holds unsaved edits, leaving it snaps the selection back and offers to save,
 * and Program.MainForm.CancelExiting records whether that check cancelled. Starting the server
 * disables the inputs on both tabs and sets the tray icon to active; stopping it reverses both.
 */
namespace RoboServerConsole {
using System;
using System.IO;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Common.Logging;
using FenvaRen;

/// <summary>
/// Summary description for SFTPServer.
/// </summary>
public class SFTPServer : UserControl {

	/// <summary>
	/// Maps each address string to the combo item created for it, so LoadGeneralSettings can select
	/// the saved BindAddress by key. It is rebuilt on every load. If an address appears twice, the
	/// dictionary keeps the last item while the combo box lists both.
	/// </summary>
	private Dictionary<string, MyComboBoxItem> DictionaryInterfaces;

	/// <summary>
	/// Tray icon supplied by the owner; this control only swaps its Icon.
	/// </summary>
	private NotifyIcon notifyIconTaskBar;
	/// <summary>
	/// Set while the tab handler forces the selection back, so that the SelectedIndexChanged raised
	/// by that assignment returns at once instead of prompting again.
	/// </summary>
	private bool bReverting = false;
	/// <summary>
	/// The "SSH Keys" path under the registry given to the constructor; it is passed on to
	/// SSHKeysProperties.Spawn by the KeyInfo buttons.
	/// </summary>
	private FenvaRen.IConfigManager SSHRegistry;

	/// <summary>
	/// Write-only: true shows the active icon in the tray, false shows the standby icon.
	/// </summary>
	public bool IsAnyServerActive {
		set {
			if (value) {
				notifyIconTaskBar.Icon = RoboServerConsole.Properties.Resources.active;
			}
			else {
				notifyIconTaskBar.Icon = RoboServerConsole.Properties.Resources.standby;
			}
		}
	}

	/// <summary>
	/// Write-only: toggles the Start/Stop caption and enables or disables the inputs on both tabs,
	/// so settings cannot be edited while the server is running.
	/// </summary>
	public bool IsSFTPServerActive {
		set {
			if (value) {
				buttonStartSFTP.Text = "Stop SFTP";
				DisableGeneralSettings();
				DisableSSHSettings();
			}
			else {
				buttonStartSFTP.Text = "Start SFTP";
				EnableGeneralSettings();
				EnableSSHSettings();
			}
		}
	}

	/// <summary>
	/// Write-only: each assignment builds a fresh RSGlobalConfig and persists the new RunServer
	/// flag through SaveConfig after starting or stopping. If anything throws, no icon or button
	/// state is changed and the exception goes to Program.HandleException.
	/// </summary>
	public bool RunServer {
		set {

			try {
				RoboFTPServer.RSGlobalConfig objConfig;
				objConfig = new RoboFTPServer.RSGlobalConfig();
				RoboFTPServer.RSServerConfig objServer = objConfig.Servers[2];
				if (value) {
					// The flag is set before StartServer, and SaveConfig runs only if StartServer
					// returned without throwing.
					objServer.RunServer = true;
					objServer.StartServer();
					objServer.SaveConfig();
					IsAnyServerActive = true;
					IsSFTPServerActive = true;
				} else {
					objServer.RunServer = false;
					objServer.StopServer();
					objServer.SaveConfig();
					// The tray goes back to standby only when the entry at index 1 is not flagged
					// to run as well; no other entries are checked.
					if (!objConfig.Servers[1].RunServer) {
						IsAnyServerActive = false;
					}
					IsSFTPServerActive = false;
				}
			}
			catch (Exception ex) {
				// When a start fails and both the RSA and DSA path boxes are empty, the message
				// adds a key hint. The ECDSA box is not consulted here.
				if (value && textBoxRSAKeyPathName.Text == "" && textBoxDSAKeyPathName.Text == "") {
					Program.HandleException(ex, "Problem stopping/starting server.\n\nA valid RSA or DSA key is requird.");
				} else {
					Program.HandleException(ex, "Problem stopping/starting server.");
				}
			}
		}
	}

	private bool bGeneralCommit = false;
	/// <summary>
	/// True while General Settings holds unsaved edits. The setter shows Apply and Cancel and
	/// disables the Start/Stop button, so the server cannot be toggled with pending edits. Writing
	/// the backing field directly skips those UI changes.
	/// </summary>
	public bool GeneralCommit {
		get
		{
			return bGeneralCommit;
		}
		set
		{
			buttonGeneralSettingsOK.Visible = value;
			buttonGeneralSettingsCancel.Visible = value;
			buttonStartSFTP.Enabled = !value;
			bGeneralCommit = value;
		}
	}

	private bool bServerKeysCommit = false;
	/// <summary>
	/// Server Keys counterpart of GeneralCommit. It shows or hides Apply and Cancel but leaves the
	/// Start/Stop button alone.
	/// </summary>
	public bool ServerKeysCommit {
		get
		{
			return bServerKeysCommit;
		}
		set
		{
			buttonServerKeysOK.Visible = value;
			buttonServerKeysCancel.Visible = value;
			bServerKeysCommit = value;
		}
	}

	/// <summary>
	/// InitializeComponent must run first, because the designer creates every control that the
	/// property setters touch.
	/// </summary>
	public SFTPServer(NotifyIcon mynotifyIcon, IConfigManager registry) {
		InitializeComponent();
		notifyIconTaskBar = mynotifyIcon;
		this.SSHRegistry = registry.DescendPath("SSH Keys", true);
	}

	/// <summary>
	/// Hides the browse buttons for the logon and logoff messages, so those fields are edited only
	/// as multiline text.
	/// </summary>
	private void SFTPServer_Load(object sender, System.EventArgs e) {
		buttonLogonMessageFile.Visible = false;
		buttonLogoffMessageFile.Visible = false;
	}

	/// <summary>
	/// Tab 0 is General Settings and tab 1 is Server Keys, as added in InitializeComponent. Leaving
	/// a tab with unsaved edits selects it again and offers to save; otherwise the newly shown tab
	/// is reloaded from the saved config.
	/// </summary>
	private void tabControlSFTPServer_SelectedIndexChanged(object sender, System.EventArgs e) {
		if (bReverting) {
			bReverting = false;
			return;
		}

		// With two tabs, a selection of 0 means the user is leaving Server Keys.
		if (tabControlSFTPServer.SelectedIndex == 0) {
			if (bServerKeysCommit) {
				// Assigning SelectedIndex raises this handler again synchronously; bReverting
				// makes that nested call clear the flag and return.
				bReverting = true;
				tabControlSFTPServer.SelectedIndex = 1;
				bReverting = false;
				// Even after a successful save the user stays on the current tab and must click
				// again to switch. Answering No keeps the edits and the flag.
				DialogResult myresult = MessageBoxEx.Show(
					this,
					"Operation cancelled because changes were not saved.\n\nOK to save now?",
					"SFTP Server Keys",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Exclamation
				);
				if (myresult == DialogResult.Yes) {
					SaveSSHSettings();
				}
			} else {
				// Refreshes from saved config; LoadGeneralSettings itself refuses to overwrite
				// pending edits.
				LoadGeneralSettings();
			}
		} else {
			if (bGeneralCommit) {
				bReverting = true;
				tabControlSFTPServer.SelectedIndex = 0;
				bReverting = false;
				DialogResult myresult = MessageBoxEx.Show(
					this,
					"Operation cancelled because changes were not saved.\n\nOK to save now?",
					"SFTP General Settings",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Exclamation
				);
				if (myresult == DialogResult.Yes) {
					SaveGeneralSettings();
				}
			} else {
				LoadSSHSettings();
			}
		}
	}

	/// <summary>
	/// Only the text box is updated; the user must still Apply.
	/// </summary>
	private void buttonLogonMessageFile_Click(object sender, System.EventArgs e) {
		DialogResult result = Program.CommonDialog(openFileDialogLogonMessageFile);
		if (result == DialogResult.OK) {
			textBoxLogonMessageFile.Text = openFileDialogLogonMessageFile.FileName;
		}
	}

	private void buttonLogoffMessageFile_Click(object sender, System.EventArgs e) {
		DialogResult result = openFileDialogLogoffMessageFile.ShowDialog();
		if (result == DialogResult.OK) {
			textBoxLogoffMessageFile.Text = openFileDialogLogoffMessageFile.FileName;
		}
	}

	/// <summary>
	/// Seeds the folder browser with the current folder. A malformed path makes GetFullPath throw,
	/// which is swallowed so the dialog still opens.
	/// </summary>
	private void buttonRootFolder_Click(object sender, System.EventArgs e) {
		try {
			if (System.IO.Directory.Exists(textBoxRootFolder.Text)) {
				folderBrowserDialogRootFolder.SelectedPath = System.IO.Path.GetFullPath(textBoxRootFolder.Text).ToString();
			}
		}
		catch {
		}
		DialogResult result = Program.CommonDialog(folderBrowserDialogRootFolder);
		if (result == DialogResult.OK) {
			textBoxRootFolder.Text = folderBrowserDialogRootFolder.SelectedPath;
		}
	}

	/// <summary>
	/// Starts the file dialog in the current key's folder, or in InstallDir when that file does not
	/// exist. Afterwards the label shows the file name without its extension, for example
	/// "C:\keys\host.rsa" becomes "host".
	/// </summary>
	private void buttonRSAKeyPathName_Click(object sender, System.EventArgs e) {
		try {
			RoboFTPServer.RSGlobalConfig objConfig;
			if (File.Exists(textBoxRSAKeyPathName.Text)) {
				openFileDialogRSAKeyPathName.InitialDirectory = Path.GetDirectoryName(textBoxRSAKeyPathName.Text).ToString();
			} else {
				objConfig = new RoboFTPServer.RSGlobalConfig();
				RoboFTPServer.RSServerConfig objServer = objConfig.Servers[2];
				openFileDialogRSAKeyPathName.InitialDirectory = objConfig.InstallDir;
			}
		}
		catch {
		}
		// Setting the text box fires TextChanged, which marks Server Keys as changed.
		DialogResult result = Program.CommonDialog(openFileDialogRSAKeyPathName);
		if (result == DialogResult.OK) {
			textBoxRSAKeyPathName.Text = openFileDialogRSAKeyPathName.FileName;
		}
		// The label is refreshed from the text box even when the dialog was cancelled.
		try {
			FileInfo objFileInfo = new FileInfo(textBoxRSAKeyPathName.Text);
			string strExt = objFileInfo.Extension;
			string strFile = objFileInfo.Name;
			// Cuts the extension off the file name. For "host.rsa" (8 chars) with ".rsa" (4 chars)
			// this is Remove(4, 4), giving "host". A name without an extension has Extension "",
			// so Remove(len, 0) leaves it unchanged. An empty path makes FileInfo throw; the catch
			// leaves the label as it was.
			strFile = strFile.Remove(strFile.Length - strExt.Length, strExt.Length);
			labelCurrentRSAKey.Text = strFile;
		}
		catch {
		}
	}

	/// <summary>
	/// DSA copy of the RSA browse logic, using the DSA dialog, text box and label.
	/// </summary>
	private void buttonDSAKeyPathName_Click(object sender, System.EventArgs e) {
		try {
			RoboFTPServer.RSGlobalConfig objConfig;
			if (File.Exists(textBoxDSAKeyPathName.Text)) {
				openFileDialogDSAKeyPathName.InitialDirectory = Path.GetDirectoryName(textBoxDSAKeyPathName.Text).ToString();
			} else {
				objConfig = new RoboFTPServer.RSGlobalConfig();
				RoboFTPServer.RSServerConfig objServer = objConfig.Servers[2];
				openFileDialogDSAKeyPathName.InitialDirectory = objConfig.InstallDir;
			}
		}
		catch {
		}
		DialogResult result = Program.CommonDialog(openFileDialogDSAKeyPathName);
		if (result == DialogResult.OK) {
			textBoxDSAKeyPathName.Text = openFileDialogDSAKeyPathName.FileName;
		}
		try {
			FileInfo objFileInfo = new FileInfo(textBoxDSAKeyPathName.Text);
			string strExt = objFileInfo.Extension;
			string strFile = objFileInfo.Name;
			strFile = strFile.Remove(strFile.Length - strExt.Length, strExt.Length);
			labelCurrentDSAKey.Text = strFile;
		}
		catch {
		}
	}

	/// <summary>
	/// Every input on General Settings routes here or to a sibling that sets the flag. This
	/// includes changes made by LoadGeneralSettings itself, which clears the flag again at its end.
	/// </summary>
	private void comboBoxListenAddress_SelectedIndexChanged(object sender, System.EventArgs e) {
		GeneralCommit = true;
	}

	/// <summary>
	/// Key path edits, including those made programmatically by LoadSSHSettings, mark Server Keys
	/// as changed.
	/// </summary>
	private void textBoxRSAKeyPathName_TextChanged(object sender, System.EventArgs e) {
		ServerKeysCommit = true;
	}

	private void textBoxDSAKeyPathName_TextChanged(object sender, System.EventArgs e) {
		ServerKeysCommit = true;
	}

	private void textBoxECDSAKeyPathName_TextChanged(object sender, System.EventArgs e) {
		ServerKeysCommit = true;
	}

	private void textBoxPort_TextChanged(object sender, System.EventArgs e) {
		GeneralCommit = true;
	}

	private void textBoxMaxConnections_TextChanged(object sender, System.EventArgs e) {
		GeneralCommit = true;
	}

	private void textBoxMaxUserConnections_TextChanged(object sender, System.EventArgs e) {
		GeneralCommit = true;
	}

	private void textBoxIdleTimeout_TextChanged(object sender, System.EventArgs e) {
		GeneralCommit = true;
	}

	private void textBoxLogonMessageFile_TextChanged(object sender, System.EventArgs e) {
		GeneralCommit = true;
	}

	private void textBoxLogoffMessageFile_TextChanged(object sender, System.EventArgs e) {
		GeneralCommit = true;
	}

	private void textBoxRootFolder_TextChanged(object sender, System.EventArgs e) {
		GeneralCommit = true;
	}

	private void checkBoxFIPSMode_CheckedChanged(object sender, System.EventArgs e) {
		GeneralCommit = true;
	}

	/// <summary>
	/// SaveGeneralSettings clears GeneralCommit only when the save succeeds; CancelExiting is
	/// cleared either way.
	/// </summary>
	private void buttonGeneralSettingsOK_Click(object sender, System.EventArgs e) {
		SaveGeneralSettings();
		Program.MainForm.CancelExiting = false;
	}

	private void buttonGeneralSettingsCancel_Click(object sender, System.EventArgs e) {
		// Clearing the backing field first lets the guard in LoadGeneralSettings pass. The
		// reload's TextChanged events set the flag again, so it is reset afterwards; the reset
		// also covers a load that returned early.
		bGeneralCommit = false;
		LoadGeneralSettings();
		GeneralCommit = false;
		Program.MainForm.CancelExiting = false;
	}

	private void buttonServerKeysOK_Click(object sender, System.EventArgs e) {
		SaveSSHSettings();
		Program.MainForm.CancelExiting = false;
	}

	private void buttonServerKeysCancel_Click(object sender, System.EventArgs e) {
		// Same sequence as the General Settings cancel: clear the backing field, reload, then
		// clear the flag through the setter to hide Apply and Cancel.
		bServerKeysCommit = false;
		LoadSSHSettings();
		ServerKeysCommit = false;
		Program.MainForm.CancelExiting = false;
	}

	/// <summary>
	/// With unsaved edits, validation is always cancelled, whether or not the user chooses to save.
	/// This keeps focus on the page and leaves CancelExiting true for the main form to read.
	/// </summary>
	private void tabPageGeneralSettings_Validating(object sender, CancelEventArgs e) {
		if (GeneralCommit) {
			DialogResult myresult = MessageBoxEx.Show(
				this,
				"Operation cancelled because changes were not saved.\n\nOK to save now?",
				"SFTP General Settings",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Exclamation
			);
			if (myresult == DialogResult.Yes) {
				SaveGeneralSettings();
			}
			e.Cancel = true;
			Program.MainForm.CancelExiting = true;
		} else {
			Program.MainForm.CancelExiting = false;
		}
	}

	/// <summary>
	/// Server Keys counterpart of the General Settings validation check.
	/// </summary>
	private void tabPageServerKeys_Validating(object sender, CancelEventArgs e) {
		if (ServerKeysCommit) {
			DialogResult myresult = MessageBoxEx.Show(
				this,
				"Operation cancelled because changes were not saved.\n\nOK to save now?",
				"SFTP Server Keys",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Exclamation
			);
			if (myresult == DialogResult.Yes) {
				SaveSSHSettings();
			}
			e.Cancel = true;
			Program.MainForm.CancelExiting = true;
		} else {
			Program.MainForm.CancelExiting = false;
		}
	}

	/// <summary>
	/// The create-key dialog is built with the flag pair (true, false); the DSA and ECDSA handlers
	/// pass (false, false) and (false, true). On OK the new file's path and name stem are shown,
	/// and Apply is still needed to persist them.
	/// </summary>
	private void buttonCreateRSAKey_Click(object sender, System.EventArgs e) {
		DialogResult result;
		string strExt;
		string strKeyFile;
		CreateServerKey dialog = new CreateServerKey(true, false);
		dialog.StartPosition = FormStartPosition.CenterParent;
		result = Program.ShowDialog(dialog);
		if (result == DialogResult.OK) {
			textBoxRSAKeyPathName.Text = dialog.CertificateFile;
			FileInfo objFileInfo = new FileInfo(textBoxRSAKeyPathName.Text);
			strExt = objFileInfo.Extension;
			strKeyFile = objFileInfo.Name;
			// Same extension strip as the browse handlers, for example "newkey.rsa" becomes
			// "newkey".
			strKeyFile = strKeyFile.Remove(strKeyFile.Length - strExt.Length, strExt.Length);
			labelCurrentRSAKey.Text = strKeyFile;
			ServerKeysCommit = true;
		}
	}

	/// <summary>
	/// DSA variant of the key creation flow.
	/// </summary>
	private void buttonCreateDSAKey_Click(object sender, System.EventArgs e) {
		DialogResult result;
		string strExt;
		string strKeyFile;
		CreateServerKey dialog = new CreateServerKey(false, false);
		dialog.StartPosition = FormStartPosition.CenterParent;
		result = Program.ShowDialog(dialog);
		if (result == DialogResult.OK) {
			textBoxDSAKeyPathName.Text = dialog.CertificateFile;
			FileInfo objFileInfo = new FileInfo(textBoxDSAKeyPathName.Text);
			strExt = objFileInfo.Extension;
			strKeyFile = objFileInfo.Name;
			strKeyFile = strKeyFile.Remove(strKeyFile.Length - strExt.Length, strExt.Length);
			labelCurrentDSAKey.Text = strKeyFile;
			ServerKeysCommit = true;
		}
	}

	/// <summary>
	/// Toggles the server. When the saved RunServer flag is set it stops; otherwise it starts only
	/// if both objConfig.IsLicensed and LicenseUtils.IsLicensed(1) hold. The bracketed text in each
	/// error names the check or checks that failed.
	/// </summary>
	private void buttonStartSFTP_Click(object sender, System.EventArgs e) {
		try {
			RoboFTPServer.RSGlobalConfig objConfig;
			objConfig = new RoboFTPServer.RSGlobalConfig();
			RoboFTPServer.RSServerConfig objServer = objConfig.Servers[2];

			// The decision reads the persisted flag, not a live process check.
			if (objServer.RunServer) {
				RunServer = false;
			} else if (objConfig.IsLicensed) {
				if (LicenseUtils.IsLicensed(1)) {
					RunServer = true;
				} else if (!objConfig.IsLicensed) {
					MessageBoxEx.Show(
						this,
						"Cannot start SFTP server.  Product is not licensed.  [RoboServerService + RoboFTPDLL]",
						"Robo-FTP Server Console",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error
					);
				} else {
					MessageBoxEx.Show(
						this,
						"Cannot start SFTP server.  Product is not licensed.  [RoboFTPDLL]",
						"Robo-FTP Server Console",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error
					);
				}
			} else if (LicenseUtils.IsLicensed(1)) {
				MessageBoxEx.Show(
					this,
					"Cannot start SFTP server.  Product is not licensed.  [RoboServerService]",
					"Robo-FTP Server Console",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			} else {
				// Reached when neither license check passes.
				MessageBoxEx.Show(
					this,
					"Cannot start SFTP server.  Product is not licensed.  [RoboServerService + RoboFTPDLL]",
					"Robo-FTP Server Console",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}
		catch (Exception ex) {
			Program.HandleException(ex,
				"Unable to start SFTP server.");
		}
	}

	/// <summary>
	/// Load SFTP settings.
	/// </summary>
	public void LoadSSHSettings() {
		// Skipped while edits are pending, so a tab switch or F5 does not discard them.
		if (!ServerKeysCommit) {
			try {
				RoboFTPServer.RSGlobalConfig objConfig;
				objConfig = new RoboFTPServer.RSGlobalConfig();
				RoboFTPServer.RSServerConfig objServer = objConfig.Servers[2];

				textBoxRSAKeyPathName.Text = objServer.RSAKeyPath;
				// Any SecurityLevel above 0 counts as high security. Setting Checked fires
				// CheckedChanged, which hides the DSA controls.
				checkBoxSecurity.Checked = (objServer.SecurityLevel > 0);
				// An empty path leaves the label showing whatever it held before.
				if (textBoxRSAKeyPathName.Text != "") {
					FileInfo objFileInfo = new FileInfo(textBoxRSAKeyPathName.Text);
					string strExt = objFileInfo.Extension;
					string strKeyFile = objFileInfo.Name;
					strKeyFile = strKeyFile.Remove(strKeyFile.Length - strExt.Length, strExt.Length);
					labelCurrentRSAKey.Text = strKeyFile;
				}

				// In high security mode the DSA box is not reloaded and keeps its previous text,
				// hidden.
				if (!checkBoxSecurity.Checked) {
					textBoxDSAKeyPathName.Text = objServer.DSAKeyPath;
					if (textBoxDSAKeyPathName.Text != "") {
						FileInfo objFileInfo = new FileInfo(textBoxDSAKeyPathName.Text);
						string strExt = objFileInfo.Extension;
						string strKeyFile = objFileInfo.Name;
						strKeyFile = strKeyFile.Remove(strKeyFile.Length - strExt.Length, strExt.Length);
						labelCurrentDSAKey.Text = strKeyFile;
					}
				}

				textBoxECDSAKeyPathName.Text = objServer.ECDSAKeyPath;
				if (textBoxECDSAKeyPathName.Text != "") {
					FileInfo objFileInfo = new FileInfo(textBoxECDSAKeyPathName.Text);
					string strExt = objFileInfo.Extension;
					string strKeyFile = objFileInfo.Name;
					strKeyFile = strKeyFile.Remove(strKeyFile.Length - strExt.Length, strExt.Length);
					labelCurrentECDSAKey.Text = strKeyFile;
				}
				// Clears the flag that the Text assignments above set through TextChanged; an
				// exception skips this and leaves Apply visible.
				ServerKeysCommit = false;
			}
			catch (Exception ex) {
				Program.HandleException(ex,
					"Unable to load SFTP server keys settings");
			}
		}
	}

	/// <summary>
	/// Load settings.
	/// </summary>
	public void LoadGeneralSettings() {
		FileInfo objFileInfo;
		// Pending edits block the reload. Otherwise the address list is rebuilt first, because the
		// saved BindAddress is matched against it.
		if (!GeneralCommit) {
			DictionaryInterfaces = new Dictionary<string, MyComboBoxItem>();
			// Load the IP addresses.
			try {
				comboBoxListenAddress.Items.Clear();
				// Add ANY
				DictionaryInterfaces[ProcessUtils.AnyAddress] = new MyComboBoxItem(ProcessUtils.AnyAddress, ProcessUtils.AnyAddress + " (All interfaces)");
				comboBoxListenAddress.Items.Add(DictionaryInterfaces[ProcessUtils.AnyAddress]);
				// With no network available, only the any-address entry is offered.
				if (NetworkInterface.GetIsNetworkAvailable()) {
					NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
					foreach (NetworkInterface nic in nics) {
						IPInterfaceProperties ip = nic.GetIPProperties();
						foreach (UnicastIPAddressInformation info in ip.UnicastAddresses) {
							string sAddress = info.Address.ToString();
							string sName = sAddress + " (" + nic.Name + ")";
							DictionaryInterfaces[sAddress] = new MyComboBoxItem(sAddress, sName);
							comboBoxListenAddress.Items.Add(DictionaryInterfaces[sAddress]);
						}
					}
				}
			}
			catch (System.Exception ex) {
				MessageBoxEx.Show(
					this,
					"Unable to load IP addresses.\n\nError: " + ex.Message,
					"Robo-FTP Server Console",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
				// On failure the settings fields stay unloaded and GeneralCommit keeps its old
				// value.
				return;
			}

			// Load the general server settings.
			try {
				RoboFTPServer.RSGlobalConfig objConfig;
				objConfig = new RoboFTPServer.RSGlobalConfig();
				RoboFTPServer.RSServerConfig objServer = objConfig.Servers[2];
				textBoxPort.Text = objServer.SSHPort.ToString();
				textBoxMaxConnections.Text = objServer.MaxConnections.ToString();
				textBoxMaxUserConnections.Text = objServer.PerUserConnections.ToString();
				textBoxIdleTimeout.Text = objServer.Timeout.ToString();
				if (objServer.BindAddress != "" && DictionaryInterfaces.ContainsKey(objServer.BindAddress)) {
					comboBoxListenAddress.SelectedItem = DictionaryInterfaces[objServer.BindAddress];
				} else {
					comboBoxListenAddress.SelectedItem = DictionaryInterfaces[ProcessUtils.AnyAddress];
				}
				// Save appends "\r\n" to both messages and Trim strips it back off, so "Welcome"
				// round-trips unchanged instead of growing with each save. Trim also drops any
				// leading or trailing spaces.
				textBoxLogonMessageFile.Text = objServer.Banner.Trim();
				textBoxLogoffMessageFile.Text = objServer.LogoutMsg.Trim();
				// An empty RootDirectory is shown as InstallDir plus "\sftproot". FullName turns
				// either value into an absolute path, resolving a relative one against the current
				// directory.
				if (objServer.RootDirectory == "") {
					folderBrowserDialogRootFolder.SelectedPath = objConfig.InstallDir;
					objFileInfo = new FileInfo(objConfig.InstallDir + @"\sftproot");
				} else {
					objFileInfo = new FileInfo(objServer.RootDirectory);
				}
				textBoxRootFolder.Text = objFileInfo.FullName;
				sRootFolder = textBoxRootFolder.Text;
				// Syncs the Start/Stop caption and the enabled state of the inputs with the saved
				// flag.
				if (objServer.RunServer) {
					IsSFTPServerActive = true;
				} else {
					IsSFTPServerActive = false;
				}
				GeneralCommit = false;
			}
			catch (Exception ex) {
				Program.HandleException(ex,
					"Unable to load SFTP server keys settings");
			}
		}
	}

	/// <summary>
	/// Save SSH settings.
	/// </summary>
	private void SaveSSHSettings() {
		try {
			RoboFTPServer.RSGlobalConfig objConfig;
			objConfig = new RoboFTPServer.RSGlobalConfig();
			RoboFTPServer.RSServerConfig objServer = objConfig.Servers[2];

			// At least one usable key is required: RSA or ECDSA, or DSA when high security is off.
			// For example, high security with only a DSA path is rejected.
			if (textBoxRSAKeyPathName.Text.Length == 0 && textBoxECDSAKeyPathName.Text.Length == 0 &&
				(checkBoxSecurity.Checked || textBoxDSAKeyPathName.Text.Length == 0)
			) {
				MessageBoxEx.Show(this,
					"Must enter key path names.",
					"Server Keys",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return;
			}

			// Each non-empty path must name an existing file. The DSA path is checked only when
			// high security is off, since it is discarded otherwise.
			if (textBoxRSAKeyPathName.Text.Length > 0 && !File.Exists(textBoxRSAKeyPathName.Text)) {
				MessageBoxEx.Show(this,
					"RSA key path name does not exist.",
					"Server Keys",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return;
			}
			if (textBoxECDSAKeyPathName.Text.Length > 0 && !File.Exists(textBoxECDSAKeyPathName.Text)) {
				MessageBoxEx.Show(this,
					"ECDSA key path name does not exist.",
					"Server Keys",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return;
			}
			if (!checkBoxSecurity.Checked && textBoxDSAKeyPathName.Text.Length > 0 && !File.Exists(textBoxDSAKeyPathName.Text)) {
				MessageBoxEx.Show(this,
					"DSA key path name does not exist.",
					"Server Keys",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return;
			}
			objServer.RSAKeyPath = textBoxRSAKeyPathName.Text;
			objServer.ECDSAKeyPath = textBoxECDSAKeyPathName.Text;
			// High security writes an empty DSA path and SecurityLevel 1; otherwise it writes the
			// DSA text and 0. The load treats any value above 0 as on.
			objServer.DSAKeyPath = (checkBoxSecurity.Checked) ? "" : textBoxDSAKeyPathName.Text;
			objServer.SecurityLevel = (checkBoxSecurity.Checked) ? 1 : 0;
			objServer.SaveConfig();
            // Sync runs only after SaveConfig succeeds. Every early return above leaves
            // ServerKeysCommit set, so Apply stays visible.
            Administration.Sync();
			ServerKeysCommit = false;
		}
		catch (Exception ex) {
			Program.HandleException(ex,
				"Unable to save SSH settings.");
		}
	}

	/// <summary>
	/// Save settings.
	/// </summary>
	private void SaveGeneralSettings() {
		// The port is trimmed and parsed, then checked against the selected listen address. A
		// non-zero pid from PortInUse means another process holds it; the warning names that
		// process and the box is cleared. Any parse failure, such as "abc" or empty text, is
		// caught and also clears the box, so the empty check below rejects the save.
		textBoxPort.Text = textBoxPort.Text.Trim();
		try {
			int iPort = Convert.ToInt32(textBoxPort.Text);
			int pid = Program.MainForm.PortInUse(((MyComboBoxItem)comboBoxListenAddress.SelectedItem).Value, iPort);
			if (pid != 0) {
				MessageBoxEx.Show(this,
				"SFTP Port " + textBoxPort.Text + " is currently in use by " + System.Diagnostics.Process.GetProcessById(pid).ProcessName +
				"\r\nAs a result, SFTP access will be disabled until the port is changed or the other process releases the port.",
				"Robo-FTP Server Console",
				MessageBoxButtons.OK,
				MessageBoxIcon.Warning);
				textBoxPort.Text = "";
			}
		}
		catch (Exception) {
			textBoxPort.Text = "";
		}
		if (textBoxPort.Text == "") {
			MessageBoxEx.Show(this,
				"Must enter a valid SFTP server port.",
				"General Settings",
				MessageBoxButtons.OK,
				MessageBoxIcon.Error);
			return;
		}
		// These fields are checked only for emptiness. Non-numeric text fails later at
		// Convert.ToInt32 and is reported by HandleException.
		if (textBoxMaxConnections.Text == "") {
			MessageBoxEx.Show(this,
				"Must enter maximum connections allowed.",
				"General Settings",
				MessageBoxButtons.OK,
				MessageBoxIcon.Error);
			return;
		}
		if (textBoxMaxUserConnections.Text == "") {
			MessageBoxEx.Show(this,
				"Must enter maximum user connections allowed.",
				"General Settings",
				MessageBoxButtons.OK,
				MessageBoxIcon.Error);
			return;
		}
		if (textBoxIdleTimeout.Text == "") {
			MessageBoxEx.Show(this,
				"Must enter SFTP server idle time-out.",
				"General Settings",
				MessageBoxButtons.OK,
				MessageBoxIcon.Error);
			return;
		}
		if (textBoxRootFolder.Text == "") {
			MessageBoxEx.Show(this,
				"Must enter SFTP server root folder.",
				"General Settings",
				MessageBoxButtons.OK,
				MessageBoxIcon.Error);
			return;
		}
		// A missing root folder can be created on request; declining or a creation error aborts
		// the save.
		if (!System.IO.Directory.Exists(textBoxRootFolder.Text)) {
			DialogResult result = MessageBoxEx.Show(
				this,
				"Root folder specified does not exist.  Do you want to create it?",
				"General Settings",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question
			);
			if (result == DialogResult.Yes) {
				try {
					FileInfo objFileInfo = new FileInfo(textBoxRootFolder.Text);
					System.IO.Directory.CreateDirectory(textBoxRootFolder.Text);
					// Replaces the typed path with its absolute form, for example a relative
					// "sftp" becomes the full path under the current directory.
					textBoxRootFolder.Text = objFileInfo.FullName;
				}
				catch (Exception ex) {
					MessageBoxEx.Show(
						this,
						"Unable to create new directory: " + ex.Message,
						"General Settings",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error
					);
					return;
				}
			} else {
				return;
			}
		}
		try {
			RoboFTPServer.RSGlobalConfig objConfig;
			objConfig = new RoboFTPServer.RSGlobalConfig();
			RoboFTPServer.RSServerConfig objServer = objConfig.Servers[2];
			// The combo item's Value holds the raw address, not the display text.
			objServer.BindAddress = ((MyComboBoxItem)comboBoxListenAddress.SelectedItem).Value;
			// This entry stores only SSHPort; its FTP, HTTP, HTTPS and implicit port fields are
			// written as 0 on every save.
			objServer.FTPPort = 0;
			objServer.HTTPPort = 0;
			objServer.HTTPSPort = 0;
            objServer.ImplicitPort = 0;
			objServer.SSHPort = Convert.ToInt32(textBoxPort.Text);
			objServer.MaxConnections = Convert.ToInt32(textBoxMaxConnections.Text);
			objServer.PerUserConnections = Convert.ToInt32(textBoxMaxUserConnections.Text);
			objServer.Timeout = Convert.ToInt32(textBoxIdleTimeout.Text);
			// The trailing "\r\n" pairs with the Trim in LoadGeneralSettings.
			objServer.Banner = textBoxLogonMessageFile.Text + "\r\n";
			objServer.LogoutMsg = textBoxLogoffMessageFile.Text + "\r\n";
			objServer.RootDirectory = textBoxRootFolder.Text;
			objServer.SaveConfig();
			Administration.Sync();
			GeneralCommit = false;
		}
		catch (Exception ex) {
			Program.HandleException(ex,
				"Unable to save SSH settings.");
		}
	}

	/// <summary>
	/// Leaves the Start/Stop button and Apply/Cancel enabled, so a running server can still be
	/// stopped.
	/// </summary>
	private void DisableGeneralSettings() {
		labelListenAddress.Enabled = false;
		comboBoxListenAddress.Enabled = false;
		labelPort.Enabled = false;
		textBoxPort.Enabled = false;
		labelMaxConnections.Enabled = false;
		textBoxMaxConnections.Enabled = false;
		labelMaxConnDesc.Enabled = false;
		labelMaxUserConnections.Enabled = false;
		textBoxMaxUserConnections.Enabled = false;
		labelMaxUserConnDesc.Enabled = false;
		labelIdleTimeout.Enabled = false;
		textBoxIdleTimeout.Enabled = false;
		labelIdleTimeoutDesc.Enabled = false;
		labelLogonMessageFile.Enabled = false;
		textBoxLogonMessageFile.Enabled = false;
		buttonLogonMessageFile.Enabled = false;
		labelLogoffMessageFile.Enabled = false;
		textBoxLogoffMessageFile.Enabled = false;
		buttonLogoffMessageFile.Enabled = false;
		labelRootFolder.Enabled = false;
		textBoxRootFolder.Enabled = false;
		buttonRootFolder.Enabled = false;
	}

	/// <summary>
	/// Also makes the key path boxes read-only. The KeyInfo buttons are not touched, so key details
	/// stay viewable while the server runs.
	/// </summary>
	private void DisableSSHSettings() {
		buttonCreateRSAKey.Enabled = false;
		labelRSAKey.Enabled = false;
		labelCurrentRSAKey.Enabled = false;
		labelRSAKeyPathName.Enabled = false;
		textBoxRSAKeyPathName.Enabled = false;
		buttonRSAKeyPathName.Enabled = false;
		textBoxRSAKeyPathName.ReadOnly = true;
		buttonCreateECDSAKey.Enabled = false;
		labelECDSAKey.Enabled = false;
		labelCurrentECDSAKey.Enabled = false;
		labelECDSAKeyPathName.Enabled = false;
		textBoxECDSAKeyPathName.Enabled = false;
		textBoxECDSAKeyPathName.ReadOnly = true;
		buttonECDSAKeyPathName.Enabled = false;
		buttonCreateDSAKey.Enabled = false;
		labelDSAKey.Enabled = false;
		labelCurrentDSAKey.Enabled = false;
		labelDSAKeyPathName.Enabled = false;
		textBoxDSAKeyPathName.Enabled = false;
		textBoxDSAKeyPathName.ReadOnly = true;
		buttonDSAKeyPathName.Enabled = false;
		checkBoxSecurity.Enabled = false;
	}

	private void EnableGeneralSettings() {
		labelListenAddress.Enabled = true;
		comboBoxListenAddress.Enabled = true;
		labelPort.Enabled = true;
		textBoxPort.Enabled = true;
		labelMaxConnections.Enabled = true;
		textBoxMaxConnections.Enabled = true;
		labelMaxConnDesc .Enabled = true;
		labelMaxUserConnections.Enabled = true;
		textBoxMaxUserConnections.Enabled = true;
		labelMaxUserConnDesc.Enabled = true;
		labelIdleTimeout.Enabled = true;
		textBoxIdleTimeout.Enabled = true;
		labelIdleTimeoutDesc.Enabled = true;
		labelLogonMessageFile.Enabled = true;
		textBoxLogonMessageFile.Enabled = true;
		buttonLogonMessageFile.Enabled = true;
		labelLogoffMessageFile.Enabled = true;
		textBoxLogoffMessageFile.Enabled = true;
		buttonLogoffMessageFile.Enabled = true;
		labelRootFolder.Enabled = true;
		textBoxRootFolder.Enabled = true;
		buttonRootFolder.Enabled = true;
	}

	/// <summary>
	/// Only Enabled is restored; DSA controls hidden by high security mode stay hidden.
	/// </summary>
	private void EnableSSHSettings() {
		buttonCreateRSAKey.Enabled = true;
		labelRSAKey.Enabled = true;
		labelCurrentRSAKey.Enabled = true;
		labelRSAKeyPathName.Enabled = true;
		textBoxRSAKeyPathName.Enabled = true;
		buttonRSAKeyPathName.Enabled = true;
		textBoxRSAKeyPathName.ReadOnly = false;
		buttonCreateECDSAKey.Enabled = true;
		labelCurrentECDSAKey.Enabled = true;
		labelECDSAKey.Enabled = true;
		labelECDSAKeyPathName.Enabled = true;
		textBoxECDSAKeyPathName.Enabled = true;
		buttonECDSAKeyPathName.Enabled = true;
		textBoxECDSAKeyPathName.ReadOnly = false;
		buttonCreateDSAKey.Enabled = true;
		labelCurrentDSAKey.Enabled = true;
		labelDSAKey.Enabled = true;
		labelDSAKeyPathName.Enabled = true;
		textBoxDSAKeyPathName.Enabled = true;
		buttonDSAKeyPathName.Enabled = true;
		textBoxDSAKeyPathName.ReadOnly = false;
		checkBoxSecurity.Enabled = true;
	}

	/// <summary>
	/// Holds the root folder last shown by LoadGeneralSettings.
	/// </summary>
	private string sRootFolder = "";
	// Get A catalog specific Logger
	private ILog logger = LogManager.GetLogger<SFTPServer>();
	/// <summary>
	/// F5 reloads the selected tab from saved config. The load guards make it do nothing while that
	/// tab has pending edits.
	/// </summary>
	private void tabControlSFTPServer_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
		if (e.KeyCode == Keys.F5) {
			if (tabControlSFTPServer.SelectedIndex == 0) {
				LoadGeneralSettings();
			} else {
				LoadSSHSettings();
			}
		}
	}

	/// <summary>
	/// True when ChooseSSHKey.KeyBits reports fewer than 2048 bits for the file, for example 1024.
	/// </summary>
	private bool KeyIsLessThan2048(string path)
	{
		return (ChooseSSHKey.KeyBits(path) < 2048);
	}

	/// <summary>
	/// The checkbox has AutoCheck off, so this handler decides the toggle. Turning it on needs an
	/// ECDSA path or an RSA key of at least 2048 bits. For example, a 1024-bit RSA key with no
	/// ECDSA path shows the message and leaves it off. Turning it off is always allowed.
	/// </summary>
	private void checkBoxSecurity_Click(object sender, EventArgs e)
	{
		if (!checkBoxSecurity.Checked)  // #getting ready to turn on HighSecurity
		{
			// Short-circuit: the RSA key size is read only when the ECDSA box is empty and the RSA
			// box is not.
			if (textBoxECDSAKeyPathName.Text.Length == 0
				&& (textBoxRSAKeyPathName.Text.Length == 0
				|| KeyIsLessThan2048(textBoxRSAKeyPathName.Text)
				)
			)
			{
				Program.Show(this,
					"You must first create a 2048 bit RSA key and/or an ECDSA key",
					"Robo-FTP Server 3.5",
					MessageBoxButtons.OK,
					MessageBoxIcon.Asterisk,
					MessageBoxDefaultButton.Button1);
			}
			else
			{
				checkBoxSecurity.Checked = true;
			}
		}
		else
		{
			checkBoxSecurity.Checked = false;
		}

		// The changed flag is set even when the request was refused.
		ServerKeysCommit = true;
	}

	/// <summary>
	/// Also fires when LoadSSHSettings sets Checked. It hides and disables every DSA control while
	/// high security is on and restores them when off.
	/// </summary>
	private void checkBoxSecurity_CheckedChanged(object sender, EventArgs e)
	{
		if (checkBoxSecurity.Checked)
		{
			buttonCreateDSAKey.Enabled = buttonCreateDSAKey.Visible = false;
			labelCurrentDSAKey.Enabled = labelCurrentDSAKey.Visible = false;
			labelDSAKey.Enabled = labelDSAKey.Visible = false;
			labelDSAKeyPathName.Enabled = labelDSAKeyPathName.Visible = false;
			textBoxDSAKeyPathName.Enabled = textBoxDSAKeyPathName.Visible = false;
			buttonDSAKeyPathName.Enabled = buttonDSAKeyPathName.Visible = false;
			buttonDSAKeyInfo.Enabled = buttonDSAKeyInfo.Visible = false;
			textBoxDSAKeyPathName.ReadOnly = true;
		}
		else
		{
			buttonCreateDSAKey.Enabled = buttonCreateDSAKey.Visible = true;
			labelCurrentDSAKey.Enabled = labelCurrentDSAKey.Visible = true;
			labelDSAKey.Enabled = labelDSAKey.Visible = true;
			labelDSAKeyPathName.Enabled = labelDSAKeyPathName.Visible = true;
			textBoxDSAKeyPathName.Enabled = textBoxDSAKeyPathName.Visible = true;
			buttonDSAKeyPathName.Enabled = buttonDSAKeyPathName.Visible = true;
			buttonDSAKeyInfo.Enabled = buttonDSAKeyInfo.Visible = true;
			textBoxDSAKeyPathName.ReadOnly = false;
		}
	}

	/// <summary>
	/// Opens the key properties view only for an existing file; otherwise the message shows the
	/// path as typed.
	/// </summary>
	private void buttonRSAKeyInfo_Click(object sender, EventArgs e)
	{
		if (File.Exists(textBoxRSAKeyPathName.Text))
		{
			SSHKeysProperties.Spawn(textBoxRSAKeyPathName.Text, this, logger, SSHRegistry);
		}
		else
		{
			Program.Show(this,
				textBoxRSAKeyPathName.Text+" File does not exist",
				"Robo-FTP Server 3.5",
				MessageBoxButtons.OK,
				MessageBoxIcon.Asterisk,
				MessageBoxDefaultButton.Button1);
		}
	}

	private void buttonDSAKeyInfo_Click(object sender, EventArgs e)
	{
		if (File.Exists(textBoxDSAKeyPathName.Text))
		{
			SSHKeysProperties.Spawn(textBoxDSAKeyPathName.Text, this, logger, SSHRegistry);
		}
		else
		{
			Program.Show(this,
				textBoxDSAKeyPathName.Text + " File does not exist",
				"Robo-FTP Server 3.5",
				MessageBoxButtons.OK,
				MessageBoxIcon.Asterisk,
				MessageBoxDefaultButton.Button1);
		}
	}

	private void buttonECDSAKeyInfo_Click(object sender, EventArgs e)
	{
		if (File.Exists(textBoxECDSAKeyPathName.Text))
		{
			SSHKeysProperties.Spawn(textBoxECDSAKeyPathName.Text, this, logger, SSHRegistry);
		}
		else
		{
			Program.Show(this,
				textBoxECDSAKeyPathName.Text + " File does not exist",
				"Robo-FTP Server 3.5",
				MessageBoxButtons.OK,
				MessageBoxIcon.Asterisk,
				MessageBoxDefaultButton.Button1);
		}
	}

	/// <summary>
	/// ECDSA copy of the RSA browse logic, using the ECDSA dialog, text box and label.
	/// </summary>
	private void buttonECDSAKeyPathName_Click(object sender, EventArgs e) {
		try
		{
			if (File.Exists(textBoxECDSAKeyPathName.Text))
			{
				openFileDialogECDSAKeyPathName.InitialDirectory = Path.GetDirectoryName(textBoxECDSAKeyPathName.Text).ToString();
			}
			else
			{
				RoboFTPServer.RSGlobalConfig objConfig = new RoboFTPServer.RSGlobalConfig();
				RoboFTPServer.RSServerConfig objServer = objConfig.Servers[2];
				openFileDialogECDSAKeyPathName.InitialDirectory = objConfig.InstallDir;
			}
		}
		catch
		{
		}
		DialogResult result = Program.CommonDialog(openFileDialogECDSAKeyPathName);
		if (result == DialogResult.OK)
		{
			textBoxECDSAKeyPathName.Text = openFileDialogECDSAKeyPathName.FileName;
		}
		try
		{
			FileInfo objFileInfo = new FileInfo(textBoxECDSAKeyPathName.Text);
			string strExt = objFileInfo.Extension;
			string strFile = objFileInfo.Name;
			strFile = strFile.Remove(strFile.Length - strExt.Length, strExt.Length);
			labelCurrentECDSAKey.Text = strFile;
		}
		catch
		{
		}
	}

	/// <summary>
	/// ECDSA variant of the key creation flow, passing (false, true) to the dialog.
	/// </summary>
	private void buttonCreateECDSAKey_Click(object sender, EventArgs e)
	{
		DialogResult result;
		string strExt;
		string strKeyFile;
		CreateServerKey dialog = new CreateServerKey(false, true);
		dialog.StartPosition = FormStartPosition.CenterParent;
		result = Program.ShowDialog(dialog);
		if (result == DialogResult.OK)
		{
			textBoxECDSAKeyPathName.Text = dialog.CertificateFile;
			FileInfo objFileInfo = new FileInfo(textBoxECDSAKeyPathName.Text);
			strExt = objFileInfo.Extension;
			strKeyFile = objFileInfo.Name;
			strKeyFile = strKeyFile.Remove(strKeyFile.Length - strExt.Length, strExt.Length);
			labelCurrentECDSAKey.Text = strKeyFile;
			ServerKeysCommit = true;
		}
	}


	#region Component Designer generated code
	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing ) {
		// components is the designer container; it owns toolTip1.
		if( disposing ) {
			if (components != null) {
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	/// <summary>
	/// Wires all controls and events. Notable settings: checkBoxSecurity.AutoCheck is false, the
	/// tab control does not cause validation, the Validating handlers sit on the tab pages, and the
	/// General Settings Apply and Cancel buttons start hidden.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SFTPServer));
		this.openFileDialogLogonMessageFile = new System.Windows.Forms.OpenFileDialog();
		this.openFileDialogLogoffMessageFile = new System.Windows.Forms.OpenFileDialog();
		this.folderBrowserDialogRootFolder = new System.Windows.Forms.FolderBrowserDialog();
		this.tabControlSFTPServer = new System.Windows.Forms.TabControl();
		this.tabPageGeneralSettings = new System.Windows.Forms.TabPage();
		this.buttonGeneralSettingsCancel = new System.Windows.Forms.Button();
		this.buttonGeneralSettingsOK = new System.Windows.Forms.Button();
		this.buttonRootFolder = new System.Windows.Forms.Button();
		this.buttonLogoffMessageFile = new System.Windows.Forms.Button();
		this.buttonLogonMessageFile = new System.Windows.Forms.Button();
		this.buttonStartSFTP = new System.Windows.Forms.Button();
		this.textBoxRootFolder = new System.Windows.Forms.TextBox();
		this.textBoxLogoffMessageFile = new System.Windows.Forms.TextBox();
		this.textBoxLogonMessageFile = new System.Windows.Forms.TextBox();
		this.textBoxIdleTimeout = new System.Windows.Forms.TextBox();
		this.textBoxMaxUserConnections = new System.Windows.Forms.TextBox();
		this.textBoxMaxConnections = new System.Windows.Forms.TextBox();
		this.textBoxPort = new System.Windows.Forms.TextBox();
		this.comboBoxListenAddress = new System.Windows.Forms.ComboBox();
		this.labelIdleTimeoutDesc = new System.Windows.Forms.Label();
		this.labelMaxUserConnDesc = new System.Windows.Forms.Label();
		this.labelMaxConnDesc = new System.Windows.Forms.Label();
		this.labelRootFolder = new System.Windows.Forms.Label();
		this.labelLogoffMessageFile = new System.Windows.Forms.Label();
		this.labelLogonMessageFile = new System.Windows.Forms.Label();
		this.labelIdleTimeout = new System.Windows.Forms.Label();
		this.labelMaxUserConnections = new System.Windows.Forms.Label();
		this.labelMaxConnections = new System.Windows.Forms.Label();
		this.labelPort = new System.Windows.Forms.Label();
		this.labelListenAddress = new System.Windows.Forms.Label();
		this.labelSFTPServer = new System.Windows.Forms.Label();
		this.tabPageServerKeys = new System.Windows.Forms.TabPage();
		this.buttonCreateECDSAKey = new System.Windows.Forms.Button();
		this.buttonECDSAKeyInfo = new System.Windows.Forms.Button();
		this.labelCurrentECDSAKey = new System.Windows.Forms.Label();
		this.textBoxECDSAKeyPathName = new System.Windows.Forms.TextBox();
		this.labelECDSAKeyPathName = new System.Windows.Forms.Label();
		this.labelECDSAKey = new System.Windows.Forms.Label();
		this.buttonECDSAKeyPathName = new System.Windows.Forms.Button();
		this.buttonDSAKeyInfo = new System.Windows.Forms.Button();
		this.buttonRSAKeyInfo = new System.Windows.Forms.Button();
		this.checkBoxSecurity = new System.Windows.Forms.CheckBox();
		this.labelCurrentDSAKey = new System.Windows.Forms.Label();
		this.labelCurrentRSAKey = new System.Windows.Forms.Label();
		this.buttonServerKeysCancel = new System.Windows.Forms.Button();
		this.buttonServerKeysOK = new System.Windows.Forms.Button();
		this.textBoxDSAKeyPathName = new System.Windows.Forms.TextBox();
		this.labelDSAKeyPathName = new System.Windows.Forms.Label();
		this.labelDSAKey = new System.Windows.Forms.Label();
		this.textBoxRSAKeyPathName = new System.Windows.Forms.TextBox();
		this.labelRSAKeyPathName = new System.Windows.Forms.Label();
		this.labelRSAKey = new System.Windows.Forms.Label();
		this.buttonCreateDSAKey = new System.Windows.Forms.Button();
		this.buttonCreateRSAKey = new System.Windows.Forms.Button();
		this.labelServerKeys = new System.Windows.Forms.Label();
		this.buttonDSAKeyPathName = new System.Windows.Forms.Button();
		this.buttonRSAKeyPathName = new System.Windows.Forms.Button();
		this.openFileDialogRSAKeyPathName = new System.Windows.Forms.OpenFileDialog();
		this.openFileDialogDSAKeyPathName = new System.Windows.Forms.OpenFileDialog();
		this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
		this.openFileDialogECDSAKeyPathName = new System.Windows.Forms.OpenFileDialog();
		this.tabControlSFTPServer.SuspendLayout();
		this.tabPageGeneralSettings.SuspendLayout();
		this.tabPageServerKeys.SuspendLayout();
		this.SuspendLayout();
		// 
		// openFileDialogLogonMessageFile
		// 
		this.openFileDialogLogonMessageFile.Filter = "Text Files (*.txt)|*.txt|All files (*.*)|*.*";
		this.openFileDialogLogonMessageFile.Title = "Open Logon Message File";
		// 
		// openFileDialogLogoffMessageFile
		// 
		this.openFileDialogLogoffMessageFile.Filter = "Text Files (*.txt)|*.txt|All files (*.*)|*.*";
		this.openFileDialogLogoffMessageFile.Title = "Open Logoff Message File";
		// 
		// folderBrowserDialogRootFolder
		// 
		this.folderBrowserDialogRootFolder.Description = "Select SFTP Root Folder:";
		// 
		// tabControlSFTPServer
		// 
		this.tabControlSFTPServer.CausesValidation = false;
		this.tabControlSFTPServer.Controls.Add(this.tabPageGeneralSettings);
		this.tabControlSFTPServer.Controls.Add(this.tabPageServerKeys);
		this.tabControlSFTPServer.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tabControlSFTPServer.Location = new System.Drawing.Point(0, 0);
		this.tabControlSFTPServer.Name = "tabControlSFTPServer";
		this.tabControlSFTPServer.SelectedIndex = 0;
		this.tabControlSFTPServer.Size = new System.Drawing.Size(410, 440);
		this.tabControlSFTPServer.TabIndex = 49;
		this.tabControlSFTPServer.SelectedIndexChanged += new System.EventHandler(this.tabControlSFTPServer_SelectedIndexChanged);
		this.tabControlSFTPServer.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.tabControlSFTPServer_PreviewKeyDown);
		// 
		// tabPageGeneralSettings
		// 
		this.tabPageGeneralSettings.Controls.Add(this.buttonGeneralSettingsCancel);
		this.tabPageGeneralSettings.Controls.Add(this.buttonGeneralSettingsOK);
		this.tabPageGeneralSettings.Controls.Add(this.buttonRootFolder);
		this.tabPageGeneralSettings.Controls.Add(this.buttonLogoffMessageFile);
		this.tabPageGeneralSettings.Controls.Add(this.buttonLogonMessageFile);
		this.tabPageGeneralSettings.Controls.Add(this.buttonStartSFTP);
		this.tabPageGeneralSettings.Controls.Add(this.textBoxRootFolder);
		this.tabPageGeneralSettings.Controls.Add(this.textBoxLogoffMessageFile);
		this.tabPageGeneralSettings.Controls.Add(this.textBoxLogonMessageFile);
		this.tabPageGeneralSettings.Controls.Add(this.textBoxIdleTimeout);
		this.tabPageGeneralSettings.Controls.Add(this.textBoxMaxUserConnections);
		this.tabPageGeneralSettings.Controls.Add(this.textBoxMaxConnections);
		this.tabPageGeneralSettings.Controls.Add(this.textBoxPort);
		this.tabPageGeneralSettings.Controls.Add(this.comboBoxListenAddress);
		this.tabPageGeneralSettings.Controls.Add(this.labelIdleTimeoutDesc);
		this.tabPageGeneralSettings.Controls.Add(this.labelMaxUserConnDesc);
		this.tabPageGeneralSettings.Controls.Add(this.labelMaxConnDesc);
		this.tabPageGeneralSettings.Controls.Add(this.labelRootFolder);
		this.tabPageGeneralSettings.Controls.Add(this.labelLogoffMessageFile);
		this.tabPageGeneralSettings.Controls.Add(this.labelLogonMessageFile);
		this.tabPageGeneralSettings.Controls.Add(this.labelIdleTimeout);
		this.tabPageGeneralSettings.Controls.Add(this.labelMaxUserConnections);
		this.tabPageGeneralSettings.Controls.Add(this.labelMaxConnections);
		this.tabPageGeneralSettings.Controls.Add(this.labelPort);
		this.tabPageGeneralSettings.Controls.Add(this.labelListenAddress);
		this.tabPageGeneralSettings.Controls.Add(this.labelSFTPServer);
		this.tabPageGeneralSettings.Location = new System.Drawing.Point(4, 22);
		this.tabPageGeneralSettings.Name = "tabPageGeneralSettings";
		this.tabPageGeneralSettings.Padding = new System.Windows.Forms.Padding(3);
		this.tabPageGeneralSettings.Size = new System.Drawing.Size(402, 414);
		this.tabPageGeneralSettings.TabIndex = 0;
		this.tabPageGeneralSettings.Text = "General Settings";
		this.tabPageGeneralSettings.UseVisualStyleBackColor = true;
		this.tabPageGeneralSettings.Validating += new System.ComponentModel.CancelEventHandler(this.tabPageGeneralSettings_Validating);
		// 
		// buttonGeneralSettingsCancel
		// 
		this.buttonGeneralSettingsCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonGeneralSettingsCancel.Location = new System.Drawing.Point(236, 380);
		this.buttonGeneralSettingsCancel.Name = "buttonGeneralSettingsCancel";
		this.buttonGeneralSettingsCancel.Size = new System.Drawing.Size(90, 27);
		this.buttonGeneralSettingsCancel.TabIndex = 74;
		this.buttonGeneralSettingsCancel.Text = "Cancel";
		this.toolTip1.SetToolTip(this.buttonGeneralSettingsCancel, "Reload saved settings, new unsaved changes will be lost.");
		this.buttonGeneralSettingsCancel.UseVisualStyleBackColor = true;
		this.buttonGeneralSettingsCancel.Visible = false;
		this.buttonGeneralSettingsCancel.Click += new System.EventHandler(this.buttonGeneralSettingsCancel_Click);
		// 
		// buttonGeneralSettingsOK
		// 
		this.buttonGeneralSettingsOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.buttonGeneralSettingsOK.Location = new System.Drawing.Point(73, 380);
		this.buttonGeneralSettingsOK.Name = "buttonGeneralSettingsOK";
		this.buttonGeneralSettingsOK.Size = new System.Drawing.Size(90, 27);
		this.buttonGeneralSettingsOK.TabIndex = 73;
		this.buttonGeneralSettingsOK.Text = "Apply";
		this.toolTip1.SetToolTip(this.buttonGeneralSettingsOK, "Save settings to server.");
		this.buttonGeneralSettingsOK.UseVisualStyleBackColor = true;
		this.buttonGeneralSettingsOK.Visible = false;
		this.buttonGeneralSettingsOK.Click += new System.EventHandler(this.buttonGeneralSettingsOK_Click);
		// 
		// buttonRootFolder
		// 
		this.buttonRootFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonRootFolder.Image = ((System.Drawing.Image)(resources.GetObject("buttonRootFolder.Image")));
		this.buttonRootFolder.Location = new System.Drawing.Point(351, 303);
		this.buttonRootFolder.Name = "buttonRootFolder";
		this.buttonRootFolder.Size = new System.Drawing.Size(26, 26);
		this.buttonRootFolder.TabIndex = 71;
		this.buttonRootFolder.UseVisualStyleBackColor = true;
		this.buttonRootFolder.Click += new System.EventHandler(this.buttonRootFolder_Click);
		// 
		// buttonLogoffMessageFile
		// 
		this.buttonLogoffMessageFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonLogoffMessageFile.Image = ((System.Drawing.Image)(resources.GetObject("buttonLogoffMessageFile.Image")));
		this.buttonLogoffMessageFile.Location = new System.Drawing.Point(351, 264);
		this.buttonLogoffMessageFile.Name = "buttonLogoffMessageFile";
		this.buttonLogoffMessageFile.Size = new System.Drawing.Size(26, 26);
		this.buttonLogoffMessageFile.TabIndex = 69;
		this.buttonLogoffMessageFile.UseVisualStyleBackColor = true;
		this.buttonLogoffMessageFile.Click += new System.EventHandler(this.buttonLogoffMessageFile_Click);
		// 
		// buttonLogonMessageFile
		// 
		this.buttonLogonMessageFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonLogonMessageFile.Image = ((System.Drawing.Image)(resources.GetObject("buttonLogonMessageFile.Image")));
		this.buttonLogonMessageFile.Location = new System.Drawing.Point(351, 177);
		this.buttonLogonMessageFile.Name = "buttonLogonMessageFile";
		this.buttonLogonMessageFile.Size = new System.Drawing.Size(26, 26);
		this.buttonLogonMessageFile.TabIndex = 67;
		this.buttonLogonMessageFile.UseVisualStyleBackColor = true;
		this.buttonLogonMessageFile.Click += new System.EventHandler(this.buttonLogonMessageFile_Click);
		// 
		// buttonStartSFTP
		// 
		this.buttonStartSFTP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonStartSFTP.Location = new System.Drawing.Point(255, 335);
		this.buttonStartSFTP.Name = "buttonStartSFTP";
		this.buttonStartSFTP.Size = new System.Drawing.Size(90, 27);
		this.buttonStartSFTP.TabIndex = 72;
		this.buttonStartSFTP.Text = "Start SFTP";
		this.buttonStartSFTP.UseVisualStyleBackColor = true;
		this.buttonStartSFTP.Click += new System.EventHandler(this.buttonStartSFTP_Click);
		// 
		// textBoxRootFolder
		// 
		this.textBoxRootFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
		this.textBoxRootFolder.Location = new System.Drawing.Point(20, 309);
		this.textBoxRootFolder.Name = "textBoxRootFolder";
		this.textBoxRootFolder.Size = new System.Drawing.Size(325, 20);
		this.textBoxRootFolder.TabIndex = 70;
		this.textBoxRootFolder.TextChanged += new System.EventHandler(this.textBoxRootFolder_TextChanged);
		// 
		// textBoxLogoffMessageFile
		// 
		this.textBoxLogoffMessageFile.AcceptsReturn = true;
		this.textBoxLogoffMessageFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
		this.textBoxLogoffMessageFile.Location = new System.Drawing.Point(20, 270);
		this.textBoxLogoffMessageFile.Multiline = true;
		this.textBoxLogoffMessageFile.Name = "textBoxLogoffMessageFile";
		this.textBoxLogoffMessageFile.Size = new System.Drawing.Size(325, 20);
		this.textBoxLogoffMessageFile.TabIndex = 68;
		this.textBoxLogoffMessageFile.TextChanged += new System.EventHandler(this.textBoxLogoffMessageFile_TextChanged);
		// 
		// textBoxLogonMessageFile
		// 
		this.textBoxLogonMessageFile.AcceptsReturn = true;
		this.textBoxLogonMessageFile.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
		this.textBoxLogonMessageFile.Location = new System.Drawing.Point(20, 184);
		this.textBoxLogonMessageFile.Multiline = true;
		this.textBoxLogonMessageFile.Name = "textBoxLogonMessageFile";
		this.textBoxLogonMessageFile.Size = new System.Drawing.Size(325, 67);
		this.textBoxLogonMessageFile.TabIndex = 66;
		this.textBoxLogonMessageFile.TextChanged += new System.EventHandler(this.textBoxLogonMessageFile_TextChanged);
		// 
		// textBoxIdleTimeout
		// 
		this.textBoxIdleTimeout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
		this.textBoxIdleTimeout.Location = new System.Drawing.Point(137, 138);
		this.textBoxIdleTimeout.Name = "textBoxIdleTimeout";
		this.textBoxIdleTimeout.Size = new System.Drawing.Size(66, 20);
		this.textBoxIdleTimeout.TabIndex = 65;
		this.textBoxIdleTimeout.TextChanged += new System.EventHandler(this.textBoxIdleTimeout_TextChanged);
		// 
		// textBoxMaxUserConnections
		// 
		this.textBoxMaxUserConnections.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
		this.textBoxMaxUserConnections.Location = new System.Drawing.Point(137, 112);
		this.textBoxMaxUserConnections.Name = "textBoxMaxUserConnections";
		this.textBoxMaxUserConnections.Size = new System.Drawing.Size(67, 20);
		this.textBoxMaxUserConnections.TabIndex = 64;
		this.toolTip1.SetToolTip(this.textBoxMaxUserConnections, "Maximum concurrent connections by a single user account");
		this.textBoxMaxUserConnections.TextChanged += new System.EventHandler(this.textBoxMaxUserConnections_TextChanged);
		// 
		// textBoxMaxConnections
		// 
		this.textBoxMaxConnections.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
		this.textBoxMaxConnections.Location = new System.Drawing.Point(137, 86);
		this.textBoxMaxConnections.Name = "textBoxMaxConnections";
		this.textBoxMaxConnections.Size = new System.Drawing.Size(67, 20);
		this.textBoxMaxConnections.TabIndex = 63;
		this.toolTip1.SetToolTip(this.textBoxMaxConnections, "Maximum concurrent connections");
		this.textBoxMaxConnections.TextChanged += new System.EventHandler(this.textBoxMaxConnections_TextChanged);
		// 
		// textBoxPort
		// 
		this.textBoxPort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
		this.textBoxPort.Location = new System.Drawing.Point(137, 60);
		this.textBoxPort.Name = "textBoxPort";
		this.textBoxPort.Size = new System.Drawing.Size(67, 20);
		this.textBoxPort.TabIndex = 62;
		this.textBoxPort.TextChanged += new System.EventHandler(this.textBoxPort_TextChanged);
		// 
		// comboBoxListenAddress
		// 
		this.comboBoxListenAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
		this.comboBoxListenAddress.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.comboBoxListenAddress.FormattingEnabled = true;
		this.comboBoxListenAddress.Location = new System.Drawing.Point(137, 33);
		this.comboBoxListenAddress.Name = "comboBoxListenAddress";
		this.comboBoxListenAddress.Size = new System.Drawing.Size(208, 21);
		this.comboBoxListenAddress.TabIndex = 61;
		this.comboBoxListenAddress.SelectedIndexChanged += new System.EventHandler(this.comboBoxListenAddress_SelectedIndexChanged);
		// 
		// labelIdleTimeoutDesc
		// 
		this.labelIdleTimeoutDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.labelIdleTimeoutDesc.AutoSize = true;
		this.labelIdleTimeoutDesc.Location = new System.Drawing.Point(219, 141);
		this.labelIdleTimeoutDesc.Name = "labelIdleTimeoutDesc";
		this.labelIdleTimeoutDesc.Size = new System.Drawing.Size(115, 13);
		this.labelIdleTimeoutDesc.TabIndex = 60;
		this.labelIdleTimeoutDesc.Text = "seconds (0 = unlimited)";
		// 
		// labelMaxUserConnDesc
		// 
		this.labelMaxUserConnDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.labelMaxUserConnDesc.AutoSize = true;
		this.labelMaxUserConnDesc.Location = new System.Drawing.Point(219, 115);
		this.labelMaxUserConnDesc.Name = "labelMaxUserConnDesc";
		this.labelMaxUserConnDesc.Size = new System.Drawing.Size(72, 13);
		this.labelMaxUserConnDesc.TabIndex = 59;
		this.labelMaxUserConnDesc.Text = "(0 = unlimited)";
		// 
		// labelMaxConnDesc
		// 
		this.labelMaxConnDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.labelMaxConnDesc.AutoSize = true;
		this.labelMaxConnDesc.Location = new System.Drawing.Point(219, 89);
		this.labelMaxConnDesc.Name = "labelMaxConnDesc";
		this.labelMaxConnDesc.Size = new System.Drawing.Size(72, 13);
		this.labelMaxConnDesc.TabIndex = 58;
		this.labelMaxConnDesc.Text = "(0 = unlimited)";
		// 
		// labelRootFolder
		// 
		this.labelRootFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.labelRootFolder.AutoSize = true;
		this.labelRootFolder.Location = new System.Drawing.Point(17, 292);
		this.labelRootFolder.Name = "labelRootFolder";
		this.labelRootFolder.Size = new System.Drawing.Size(65, 13);
		this.labelRootFolder.TabIndex = 57;
		this.labelRootFolder.Text = "Root Folder:";
		// 
		// labelLogoffMessageFile
		// 
		this.labelLogoffMessageFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.labelLogoffMessageFile.AutoSize = true;
		this.labelLogoffMessageFile.Location = new System.Drawing.Point(17, 253);
		this.labelLogoffMessageFile.Name = "labelLogoffMessageFile";
		this.labelLogoffMessageFile.Size = new System.Drawing.Size(86, 13);
		this.labelLogoffMessageFile.TabIndex = 56;
		this.labelLogoffMessageFile.Text = "Logoff Message:";
		// 
		// labelLogonMessageFile
		// 
		this.labelLogonMessageFile.AutoSize = true;
		this.labelLogonMessageFile.Location = new System.Drawing.Point(17, 168);
		this.labelLogonMessageFile.Name = "labelLogonMessageFile";
		this.labelLogonMessageFile.Size = new System.Drawing.Size(86, 13);
		this.labelLogonMessageFile.TabIndex = 55;
		this.labelLogonMessageFile.Text = "Logon Message:";
		// 
		// labelIdleTimeout
		// 
		this.labelIdleTimeout.AutoSize = true;
		this.labelIdleTimeout.Location = new System.Drawing.Point(17, 141);
		this.labelIdleTimeout.Name = "labelIdleTimeout";
		this.labelIdleTimeout.Size = new System.Drawing.Size(71, 13);
		this.labelIdleTimeout.TabIndex = 54;
		this.labelIdleTimeout.Text = "Idle Time-out:";
		// 
		// labelMaxUserConnections
		// 
		this.labelMaxUserConnections.AutoSize = true;
		this.labelMaxUserConnections.Location = new System.Drawing.Point(17, 115);
		this.labelMaxUserConnections.Name = "labelMaxUserConnections";
		this.labelMaxUserConnections.Size = new System.Drawing.Size(117, 13);
		this.labelMaxUserConnections.TabIndex = 53;
		this.labelMaxUserConnections.Text = "Max User Connections:";
		// 
		// labelMaxConnections
		// 
		this.labelMaxConnections.AutoSize = true;
		this.labelMaxConnections.Location = new System.Drawing.Point(17, 89);
		this.labelMaxConnections.Name = "labelMaxConnections";
		this.labelMaxConnections.Size = new System.Drawing.Size(92, 13);
		this.labelMaxConnections.TabIndex = 52;
		this.labelMaxConnections.Text = "Max Connections:";
		// 
		// labelPort
		// 
		this.labelPort.AutoSize = true;
		this.labelPort.Location = new System.Drawing.Point(17, 63);
		this.labelPort.Name = "labelPort";
		this.labelPort.Size = new System.Drawing.Size(29, 13);
		this.labelPort.TabIndex = 51;
		this.labelPort.Text = "Port:";
		// 
		// labelListenAddress
		// 
		this.labelListenAddress.AutoSize = true;
		this.labelListenAddress.Location = new System.Drawing.Point(17, 36);
		this.labelListenAddress.Name = "labelListenAddress";
		this.labelListenAddress.Size = new System.Drawing.Size(79, 13);
		this.labelListenAddress.TabIndex = 50;
		this.labelListenAddress.Text = "Listen Address:";
		// 
		// labelSFTPServer
		// 
		this.labelSFTPServer.AutoSize = true;
		this.labelSFTPServer.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
		this.labelSFTPServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.labelSFTPServer.Location = new System.Drawing.Point(3, 3);
		this.labelSFTPServer.MaximumSize = new System.Drawing.Size(398, 13);
		this.labelSFTPServer.MinimumSize = new System.Drawing.Size(393, 13);
		this.labelSFTPServer.Name = "labelSFTPServer";
		this.labelSFTPServer.Size = new System.Drawing.Size(393, 13);
		this.labelSFTPServer.TabIndex = 49;
		this.labelSFTPServer.Text = "General Settings";
		// 
		// tabPageServerKeys
		// 
		this.tabPageServerKeys.Controls.Add(this.buttonCreateECDSAKey);
		this.tabPageServerKeys.Controls.Add(this.buttonECDSAKeyInfo);
		this.tabPageServerKeys.Controls.Add(this.labelCurrentECDSAKey);
		this.tabPageServerKeys.Controls.Add(this.textBoxECDSAKeyPathName);
		this.tabPageServerKeys.Controls.Add(this.labelECDSAKeyPathName);
		this.tabPageServerKeys.Controls.Add(this.labelECDSAKey);
		this.tabPageServerKeys.Controls.Add(this.buttonECDSAKeyPathName);
		this.tabPageServerKeys.Controls.Add(this.buttonDSAKeyInfo);
		this.tabPageServerKeys.Controls.Add(this.buttonRSAKeyInfo);
		this.tabPageServerKeys.Controls.Add(this.checkBoxSecurity);
		this.tabPageServerKeys.Controls.Add(this.labelCurrentDSAKey);
		this.tabPageServerKeys.Controls.Add(this.labelCurrentRSAKey);
		this.tabPageServerKeys.Controls.Add(this.buttonServerKeysCancel);
		this.tabPageServerKeys.Controls.Add(this.buttonServerKeysOK);
		this.tabPageServerKeys.Controls.Add(this.textBoxDSAKeyPathName);
		this.tabPageServerKeys.Controls.Add(this.labelDSAKeyPathName);
		this.tabPageServerKeys.Controls.Add(this.labelDSAKey);
		this.tabPageServerKeys.Controls.Add(this.textBoxRSAKeyPathName);
		this.tabPageServerKeys.Controls.Add(this.labelRSAKeyPathName);
		this.tabPageServerKeys.Controls.Add(this.labelRSAKey);
		this.tabPageServerKeys.Controls.Add(this.buttonCreateDSAKey);
		this.tabPageServerKeys.Controls.Add(this.buttonCreateRSAKey);
		this.tabPageServerKeys.Controls.Add(this.labelServerKeys);
		this.tabPageServerKeys.Controls.Add(this.buttonDSAKeyPathName);
		this.tabPageServerKeys.Controls.Add(this.buttonRSAKeyPathName);
		this.tabPageServerKeys.Location = new System.Drawing.Point(4, 22);
		this.tabPageServerKeys.Name = "tabPageServerKeys";
		this.tabPageServerKeys.Padding = new System.Windows.Forms.Padding(3);
		this.tabPageServerKeys.Size = new System.Drawing.Size(402, 414);
		this.tabPageServerKeys.TabIndex = 1;
		this.tabPageServerKeys.Text = "Server Keys";
		this.tabPageServerKeys.UseVisualStyleBackColor = true;
		this.tabPageServerKeys.Validating += new System.ComponentModel.CancelEventHandler(this.tabPageServerKeys_Validating);
		// 
		// buttonCreateECDSAKey
		// 
		this.buttonCreateECDSAKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonCreateECDSAKey.Location = new System.Drawing.Point(285, 19);
		this.buttonCreateECDSAKey.Name = "buttonCreateECDSAKey";
		this.buttonCreateECDSAKey.Size = new System.Drawing.Size(111, 27);
		this.buttonCreateECDSAKey.TabIndex = 88;
		this.buttonCreateECDSAKey.Text = "Create ECDSA Key";
		this.buttonCreateECDSAKey.UseVisualStyleBackColor = true;
		this.buttonCreateECDSAKey.Click += new System.EventHandler(this.buttonCreateECDSAKey_Click);
		// 
		// buttonECDSAKeyInfo
		// 
		this.buttonECDSAKeyInfo.Location = new System.Drawing.Point(12, 278);
		this.buttonECDSAKeyInfo.Name = "buttonECDSAKeyInfo";
		this.buttonECDSAKeyInfo.Size = new System.Drawing.Size(61, 27);
		this.buttonECDSAKeyInfo.TabIndex = 87;
		this.buttonECDSAKeyInfo.Text = "KeyInfo";
		this.buttonECDSAKeyInfo.UseVisualStyleBackColor = true;
		this.buttonECDSAKeyInfo.Click += new System.EventHandler(this.buttonECDSAKeyInfo_Click);
		// 
		// labelCurrentECDSAKey
		// 
		this.labelCurrentECDSAKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
		this.labelCurrentECDSAKey.AutoSize = true;
		this.labelCurrentECDSAKey.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.labelCurrentECDSAKey.Location = new System.Drawing.Point(211, 250);
		this.labelCurrentECDSAKey.MaximumSize = new System.Drawing.Size(140, 20);
		this.labelCurrentECDSAKey.MinimumSize = new System.Drawing.Size(140, 20);
		this.labelCurrentECDSAKey.Name = "labelCurrentECDSAKey";
		this.labelCurrentECDSAKey.Size = new System.Drawing.Size(140, 20);
		this.labelCurrentECDSAKey.TabIndex = 86;
		// 
		// textBoxECDSAKeyPathName
		// 
		this.textBoxECDSAKeyPathName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
		this.textBoxECDSAKeyPathName.Location = new System.Drawing.Point(79, 285);
		this.textBoxECDSAKeyPathName.Name = "textBoxECDSAKeyPathName";
		this.textBoxECDSAKeyPathName.Size = new System.Drawing.Size(272, 20);
		this.textBoxECDSAKeyPathName.TabIndex = 84;
		this.textBoxECDSAKeyPathName.TextChanged += new System.EventHandler(this.textBoxECDSAKeyPathName_TextChanged);
		// 
		// labelECDSAKeyPathName
		// 
		this.labelECDSAKeyPathName.AutoSize = true;
		this.labelECDSAKeyPathName.Location = new System.Drawing.Point(76, 269);
		this.labelECDSAKeyPathName.Name = "labelECDSAKeyPathName";
		this.labelECDSAKeyPathName.Size = new System.Drawing.Size(123, 13);
		this.labelECDSAKeyPathName.TabIndex = 83;
		this.labelECDSAKeyPathName.Text = "ECDSA Key Path Name:";
		// 
		// labelECDSAKey
		// 
		this.labelECDSAKey.AutoSize = true;
		this.labelECDSAKey.Location = new System.Drawing.Point(106, 252);
		this.labelECDSAKey.Name = "labelECDSAKey";
		this.labelECDSAKey.Size = new System.Drawing.Size(104, 13);
		this.labelECDSAKey.TabIndex = 82;
		this.labelECDSAKey.Text = "Current ECDSA Key:";
		// 
		// buttonECDSAKeyPathName
		// 
		this.buttonECDSAKeyPathName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonECDSAKeyPathName.Image = ((System.Drawing.Image)(resources.GetObject("buttonECDSAKeyPathName.Image")));
		this.buttonECDSAKeyPathName.Location = new System.Drawing.Point(357, 281);
		this.buttonECDSAKeyPathName.Name = "buttonECDSAKeyPathName";
		this.buttonECDSAKeyPathName.Size = new System.Drawing.Size(26, 26);
		this.buttonECDSAKeyPathName.TabIndex = 85;
		this.buttonECDSAKeyPathName.UseVisualStyleBackColor = true;
		this.buttonECDSAKeyPathName.Click += new System.EventHandler(this.buttonECDSAKeyPathName_Click);
		// 
		// buttonDSAKeyInfo
		// 
		this.buttonDSAKeyInfo.Location = new System.Drawing.Point(12, 182);
		this.buttonDSAKeyInfo.Name = "buttonDSAKeyInfo";
		this.buttonDSAKeyInfo.Size = new System.Drawing.Size(61, 27);
		this.buttonDSAKeyInfo.TabIndex = 81;
		this.buttonDSAKeyInfo.Text = "KeyInfo";
		this.buttonDSAKeyInfo.UseVisualStyleBackColor = true;
		this.buttonDSAKeyInfo.Click += new System.EventHandler(this.buttonDSAKeyInfo_Click);
		// 
		// buttonRSAKeyInfo
		// 
		this.buttonRSAKeyInfo.Location = new System.Drawing.Point(12, 92);
		this.buttonRSAKeyInfo.Name = "buttonRSAKeyInfo";
		this.buttonRSAKeyInfo.Size = new System.Drawing.Size(61, 27);
		this.buttonRSAKeyInfo.TabIndex = 80;
		this.buttonRSAKeyInfo.Text = "KeyInfo";
		this.buttonRSAKeyInfo.UseVisualStyleBackColor = true;
		this.buttonRSAKeyInfo.Click += new System.EventHandler(this.buttonRSAKeyInfo_Click);
		// 
		// checkBoxSecurity
		// 
		this.checkBoxSecurity.AutoCheck = false;
		this.checkBoxSecurity.AutoSize = true;
		this.checkBoxSecurity.Location = new System.Drawing.Point(107, 328);
		this.checkBoxSecurity.Name = "checkBoxSecurity";
		this.checkBoxSecurity.Size = new System.Drawing.Size(172, 17);
		this.checkBoxSecurity.TabIndex = 79;
		this.checkBoxSecurity.Text = "High Security Mode Encryption";
		this.toolTip1.SetToolTip(this.checkBoxSecurity, "Requires >2048 bit RSA server key\r\nClients will need to support AES CTR, SHA256 H" +
        "MAC, and\r\nDiffie Helman Group sha256 key exchange.\r\n");
		this.checkBoxSecurity.UseVisualStyleBackColor = true;
		this.checkBoxSecurity.CheckedChanged += new System.EventHandler(this.checkBoxSecurity_CheckedChanged);
		this.checkBoxSecurity.Click += new System.EventHandler(this.checkBoxSecurity_Click);
		// 
		// labelCurrentDSAKey
		// 
		this.labelCurrentDSAKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
		this.labelCurrentDSAKey.AutoSize = true;
		this.labelCurrentDSAKey.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.labelCurrentDSAKey.Location = new System.Drawing.Point(211, 154);
		this.labelCurrentDSAKey.MaximumSize = new System.Drawing.Size(140, 20);
		this.labelCurrentDSAKey.MinimumSize = new System.Drawing.Size(140, 20);
		this.labelCurrentDSAKey.Name = "labelCurrentDSAKey";
		this.labelCurrentDSAKey.Size = new System.Drawing.Size(140, 20);
		this.labelCurrentDSAKey.TabIndex = 78;
		// 
		// labelCurrentRSAKey
		// 
		this.labelCurrentRSAKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
		this.labelCurrentRSAKey.AutoSize = true;
		this.labelCurrentRSAKey.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.labelCurrentRSAKey.Location = new System.Drawing.Point(211, 66);
		this.labelCurrentRSAKey.MaximumSize = new System.Drawing.Size(140, 20);
		this.labelCurrentRSAKey.MinimumSize = new System.Drawing.Size(140, 20);
		this.labelCurrentRSAKey.Name = "labelCurrentRSAKey";
		this.labelCurrentRSAKey.Size = new System.Drawing.Size(140, 20);
		this.labelCurrentRSAKey.TabIndex = 77;
		// 
		// buttonServerKeysCancel
		// 
		this.buttonServerKeysCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonServerKeysCancel.Location = new System.Drawing.Point(236, 380);
		this.buttonServerKeysCancel.Name = "buttonServerKeysCancel";
		this.buttonServerKeysCancel.Size = new System.Drawing.Size(90, 27);
		this.buttonServerKeysCancel.TabIndex = 76;
		this.buttonServerKeysCancel.Text = "Cancel";
		this.toolTip1.SetToolTip(this.buttonServerKeysCancel, "Reload saved settings, new unsaved changes will be lost.");
		this.buttonServerKeysCancel.UseVisualStyleBackColor = true;
		this.buttonServerKeysCancel.Click += new System.EventHandler(this.buttonServerKeysCancel_Click);
		// 
		// buttonServerKeysOK
		// 
		this.buttonServerKeysOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.buttonServerKeysOK.Location = new System.Drawing.Point(73, 380);
		this.buttonServerKeysOK.Name = "buttonServerKeysOK";
		this.buttonServerKeysOK.Size = new System.Drawing.Size(90, 27);
		this.buttonServerKeysOK.TabIndex = 75;
		this.buttonServerKeysOK.Text = "Apply";
		this.toolTip1.SetToolTip(this.buttonServerKeysOK, "Save settings to server.");
		this.buttonServerKeysOK.UseVisualStyleBackColor = true;
		this.buttonServerKeysOK.Click += new System.EventHandler(this.buttonServerKeysOK_Click);
		// 
		// textBoxDSAKeyPathName
		// 
		this.textBoxDSAKeyPathName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
		this.textBoxDSAKeyPathName.Location = new System.Drawing.Point(79, 189);
		this.textBoxDSAKeyPathName.Name = "textBoxDSAKeyPathName";
		this.textBoxDSAKeyPathName.Size = new System.Drawing.Size(272, 20);
		this.textBoxDSAKeyPathName.TabIndex = 37;
		this.textBoxDSAKeyPathName.TextChanged += new System.EventHandler(this.textBoxDSAKeyPathName_TextChanged);
		// 
		// labelDSAKeyPathName
		// 
		this.labelDSAKeyPathName.AutoSize = true;
		this.labelDSAKeyPathName.Location = new System.Drawing.Point(76, 173);
		this.labelDSAKeyPathName.Name = "labelDSAKeyPathName";
		this.labelDSAKeyPathName.Size = new System.Drawing.Size(109, 13);
		this.labelDSAKeyPathName.TabIndex = 36;
		this.labelDSAKeyPathName.Text = "DSA Key Path Name:";
		// 
		// labelDSAKey
		// 
		this.labelDSAKey.AutoSize = true;
		this.labelDSAKey.Location = new System.Drawing.Point(106, 156);
		this.labelDSAKey.Name = "labelDSAKey";
		this.labelDSAKey.Size = new System.Drawing.Size(90, 13);
		this.labelDSAKey.TabIndex = 34;
		this.labelDSAKey.Text = "Current DSA Key:";
		// 
		// textBoxRSAKeyPathName
		// 
		this.textBoxRSAKeyPathName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
		this.textBoxRSAKeyPathName.Location = new System.Drawing.Point(79, 99);
		this.textBoxRSAKeyPathName.Name = "textBoxRSAKeyPathName";
		this.textBoxRSAKeyPathName.Size = new System.Drawing.Size(272, 20);
		this.textBoxRSAKeyPathName.TabIndex = 33;
		this.textBoxRSAKeyPathName.TextChanged += new System.EventHandler(this.textBoxRSAKeyPathName_TextChanged);
		// 
		// labelRSAKeyPathName
		// 
		this.labelRSAKeyPathName.AutoSize = true;
		this.labelRSAKeyPathName.Location = new System.Drawing.Point(87, 83);
		this.labelRSAKeyPathName.Name = "labelRSAKeyPathName";
		this.labelRSAKeyPathName.Size = new System.Drawing.Size(109, 13);
		this.labelRSAKeyPathName.TabIndex = 32;
		this.labelRSAKeyPathName.Text = "RSA Key Path Name:";
		// 
		// labelRSAKey
		// 
		this.labelRSAKey.AutoSize = true;
		this.labelRSAKey.Location = new System.Drawing.Point(115, 66);
		this.labelRSAKey.Name = "labelRSAKey";
		this.labelRSAKey.Size = new System.Drawing.Size(90, 13);
		this.labelRSAKey.TabIndex = 30;
		this.labelRSAKey.Text = "Current RSA Key:";
		// 
		// buttonCreateDSAKey
		// 
		this.buttonCreateDSAKey.Anchor = System.Windows.Forms.AnchorStyles.Top;
		this.buttonCreateDSAKey.Location = new System.Drawing.Point(144, 19);
		this.buttonCreateDSAKey.Name = "buttonCreateDSAKey";
		this.buttonCreateDSAKey.Size = new System.Drawing.Size(111, 27);
		this.buttonCreateDSAKey.TabIndex = 29;
		this.buttonCreateDSAKey.Text = "Create DSA Key";
		this.buttonCreateDSAKey.UseVisualStyleBackColor = true;
		this.buttonCreateDSAKey.Click += new System.EventHandler(this.buttonCreateDSAKey_Click);
		// 
		// buttonCreateRSAKey
		// 
		this.buttonCreateRSAKey.Location = new System.Drawing.Point(6, 19);
		this.buttonCreateRSAKey.Name = "buttonCreateRSAKey";
		this.buttonCreateRSAKey.Size = new System.Drawing.Size(111, 27);
		this.buttonCreateRSAKey.TabIndex = 28;
		this.buttonCreateRSAKey.Text = "Create RSA Key";
		this.buttonCreateRSAKey.UseVisualStyleBackColor = true;
		this.buttonCreateRSAKey.Click += new System.EventHandler(this.buttonCreateRSAKey_Click);
		// 
		// labelServerKeys
		// 
		this.labelServerKeys.AutoSize = true;
		this.labelServerKeys.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
		this.labelServerKeys.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.labelServerKeys.Location = new System.Drawing.Point(3, 3);
		this.labelServerKeys.MaximumSize = new System.Drawing.Size(398, 13);
		this.labelServerKeys.MinimumSize = new System.Drawing.Size(393, 13);
		this.labelServerKeys.Name = "labelServerKeys";
		this.labelServerKeys.Size = new System.Drawing.Size(393, 13);
		this.labelServerKeys.TabIndex = 23;
		this.labelServerKeys.Text = "Server Keys";
		// 
		// buttonDSAKeyPathName
		// 
		this.buttonDSAKeyPathName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonDSAKeyPathName.Image = ((System.Drawing.Image)(resources.GetObject("buttonDSAKeyPathName.Image")));
		this.buttonDSAKeyPathName.Location = new System.Drawing.Point(357, 185);
		this.buttonDSAKeyPathName.Name = "buttonDSAKeyPathName";
		this.buttonDSAKeyPathName.Size = new System.Drawing.Size(26, 26);
		this.buttonDSAKeyPathName.TabIndex = 39;
		this.buttonDSAKeyPathName.UseVisualStyleBackColor = true;
		this.buttonDSAKeyPathName.Click += new System.EventHandler(this.buttonDSAKeyPathName_Click);
		// 
		// buttonRSAKeyPathName
		// 
		this.buttonRSAKeyPathName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonRSAKeyPathName.Image = ((System.Drawing.Image)(resources.GetObject("buttonRSAKeyPathName.Image")));
		this.buttonRSAKeyPathName.Location = new System.Drawing.Point(357, 95);
		this.buttonRSAKeyPathName.Name = "buttonRSAKeyPathName";
		this.buttonRSAKeyPathName.Size = new System.Drawing.Size(26, 26);
		this.buttonRSAKeyPathName.TabIndex = 38;
		this.buttonRSAKeyPathName.UseVisualStyleBackColor = true;
		this.buttonRSAKeyPathName.Click += new System.EventHandler(this.buttonRSAKeyPathName_Click);
		// 
		// openFileDialogRSAKeyPathName
		// 
		this.openFileDialogRSAKeyPathName.Filter = "RSA Key Files (*.rsa)|*.rsa|All files (*.*)|*.*";
		this.openFileDialogRSAKeyPathName.Title = "Open RSA Private Key File";
		// 
		// openFileDialogDSAKeyPathName
		// 
		this.openFileDialogDSAKeyPathName.Filter = "DSA Key Files (*.dsa)|*.dsa|All files (*.*)|*.*";
		this.openFileDialogDSAKeyPathName.Title = "Open DSA Private Key File";
		// 
		// openFileDialogECDSAKeyPathName
		// 
		this.openFileDialogECDSAKeyPathName.Filter = "ECDSA Key Files (*.ecdsa)|*.ecdsa|All files (*.*)|*.*";
		this.openFileDialogECDSAKeyPathName.Title = "Open DSA Private Key File";
		// 
		// SFTPServer
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.tabControlSFTPServer);
		this.Name = "SFTPServer";
		this.Size = new System.Drawing.Size(410, 440);
		this.Load += new System.EventHandler(this.SFTPServer_Load);
		this.tabControlSFTPServer.ResumeLayout(false);
		this.tabPageGeneralSettings.ResumeLayout(false);
		this.tabPageGeneralSettings.PerformLayout();
		this.tabPageServerKeys.ResumeLayout(false);
		this.tabPageServerKeys.PerformLayout();
		this.ResumeLayout(false);
}

	#endregion

	/// <summary>
	/// Combo box entry that displays its name through ToString while Value keeps the raw address.
	/// That address is used for BindAddress and PortInUse and as the DictionaryInterfaces key.
	/// </summary>
	public class MyComboBoxItem {
		string _name;
		string _value;
		public string Value {
			get {
				return _value;
			}
		}
	
		public MyComboBoxItem(string value, string name) {
			_name = name;
			_value = value;
		}

		public override string ToString() {
			return _name;
		}
	}

	private System.Windows.Forms.OpenFileDialog openFileDialogLogonMessageFile;
	private System.Windows.Forms.OpenFileDialog openFileDialogLogoffMessageFile;
	private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogRootFolder;
	private System.Windows.Forms.TabControl tabControlSFTPServer;
	private System.Windows.Forms.TabPage tabPageGeneralSettings;
	private System.Windows.Forms.TabPage tabPageServerKeys;
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Button buttonRootFolder;
	private System.Windows.Forms.Button buttonLogoffMessageFile;
	private System.Windows.Forms.Button buttonLogonMessageFile;
	private System.Windows.Forms.Button buttonStartSFTP;
	private System.Windows.Forms.TextBox textBoxRootFolder;
	private System.Windows.Forms.TextBox textBoxLogoffMessageFile;
	private System.Windows.Forms.TextBox textBoxLogonMessageFile;
	private System.Windows.Forms.TextBox textBoxIdleTimeout;
	private System.Windows.Forms.TextBox textBoxMaxUserConnections;
	private System.Windows.Forms.TextBox textBoxMaxConnections;
	private System.Windows.Forms.TextBox textBoxPort;
	private System.Windows.Forms.ComboBox comboBoxListenAddress;
	private System.Windows.Forms.Label labelIdleTimeoutDesc;
	private System.Windows.Forms.Label labelMaxUserConnDesc;
	private System.Windows.Forms.Label labelMaxConnDesc;
	private System.Windows.Forms.Label labelRootFolder;
	private System.Windows.Forms.Label labelLogoffMessageFile;
	private System.Windows.Forms.Label labelLogonMessageFile;
	private System.Windows.Forms.Label labelIdleTimeout;
	private System.Windows.Forms.Label labelMaxUserConnections;
	private System.Windows.Forms.Label labelMaxConnections;
	private System.Windows.Forms.Label labelPort;
	private System.Windows.Forms.Label labelListenAddress;
	private System.Windows.Forms.Label labelSFTPServer;
	private System.Windows.Forms.Button buttonDSAKeyPathName;
	private System.Windows.Forms.Button buttonRSAKeyPathName;
	private System.Windows.Forms.TextBox textBoxDSAKeyPathName;
	private System.Windows.Forms.Label labelDSAKeyPathName;
	private System.Windows.Forms.Label labelDSAKey;
	private System.Windows.Forms.TextBox textBoxRSAKeyPathName;
	private System.Windows.Forms.Label labelRSAKeyPathName;
	private System.Windows.Forms.Label labelRSAKey;
	private System.Windows.Forms.Button buttonCreateDSAKey;
	private System.Windows.Forms.Button buttonCreateRSAKey;
	private System.Windows.Forms.Label labelServerKeys;
	private System.Windows.Forms.OpenFileDialog openFileDialogRSAKeyPathName;
	private System.Windows.Forms.OpenFileDialog openFileDialogDSAKeyPathName;
	private System.Windows.Forms.Button buttonGeneralSettingsCancel;
	private System.Windows.Forms.Button buttonGeneralSettingsOK;
	private System.Windows.Forms.Button buttonServerKeysCancel;
	private System.Windows.Forms.Button buttonServerKeysOK;
	private System.Windows.Forms.Label labelCurrentDSAKey;
	private System.Windows.Forms.Label labelCurrentRSAKey;
	private System.Windows.Forms.ToolTip toolTip1;
	private System.Windows.Forms.CheckBox checkBoxSecurity;
	private System.Windows.Forms.Button buttonRSAKeyInfo;
	private System.Windows.Forms.Button buttonDSAKeyInfo;
	private System.Windows.Forms.Button buttonCreateECDSAKey;
	private System.Windows.Forms.Button buttonECDSAKeyInfo;
	private System.Windows.Forms.Label labelCurrentECDSAKey;
	private System.Windows.Forms.TextBox textBoxECDSAKeyPathName;
	private System.Windows.Forms.Label labelECDSAKeyPathName;
	private System.Windows.Forms.Label labelECDSAKey;
	private System.Windows.Forms.Button buttonECDSAKeyPathName;
	private System.Windows.Forms.OpenFileDialog openFileDialogECDSAKeyPathName;
}

}
