/*
 * Hosts a three-tab admin panel: a live list of client sessions across the configured servers,
 * logging settings shared by two servers, and a support tab handed to an embedded logging control.
 * The session list is rebuilt from a fresh RSGlobalConfig on tab entry or F5, and each row keeps
 * hidden server, protocol and UID cells that the disconnect button reads back. Logging edits raise
 * bCommitPending and show Apply/Cancel; Apply validates and writes one set of values to servers 1
 * and 2, and Cancel reloads them from config. With changes pending, the tab-change and Validating
 * handlers block leaving the logging tab and offer to save. Initialize must be called after
 * construction to wire the support tab's events.
 */
namespace RoboServerConsole {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    using FenvaRen;
    using Common.Logging;
    using RoboServerConsole.Properties;

    public class Information : UserControl {
        /// <summary>
        /// Set by every logging-tab edit handler and cleared only by a successful load or save.
        /// While it is true, LoadLoggingSettings does nothing and leaving the logging tab is
        /// blocked.
        /// </summary>
        private bool bCommitPending;
        /// <summary>
        /// Guard for the one nested SelectedIndexChanged that is raised when the tab-change handler
        /// forces the selection back to the logging tab.
        /// </summary>
        private bool bReverting;
		private IContainer components;
		private TabControl tabControlInformation;
		private TabPage tabPageClientsOnlineNow;
		private TabPage tabPageLogging;
		private Button buttonDisconnect;
		private DataGridView dataGridViewClientsOnlineNow;
		private Label labelClientsCurrentlyConnected;
		private Label labelClientsOnlineNow;
		private Button buttonViewSFTPLog;
		private Button buttonViewFTPLog;
		private Button buttonSFTPLogFile;
		private Button buttonFTPLogFile;
		private TextBox textBoxSFTPLogFile;
		private Label labelSFTPLogFile;
		private TextBox textBoxFTPLogFile;
		private Label labelFTPLogFile;
		private CheckBox checkBoxLogRawMessages;
		private CheckBox checkBoxResolveIPAddresses;
		private CheckBox checkBoxLogEvents;
		private Label labelLogging;
		private OpenFileDialog openFileDialogFTPLogFile;
		private OpenFileDialog openFileDialogSFTPLogFile;
		private Button buttonLoggingCancel;
		private Button buttonLoggingOK;
        private DataGridViewTextBoxColumn ColumnClient;
		private DataGridViewTextBoxColumn ColumnSession;
		private DataGridViewTextBoxColumn ColumnOnlineSince;
        /// <summary>
        /// Server, Protocol and UID are hidden columns holding the values that
        /// buttonDisconnect_Click reads back from cells 3, 4 and 5 to end a session.
        /// </summary>
        private DataGridViewTextBoxColumn Server;
        private DataGridViewTextBoxColumn Protocol;
        private DataGridViewTextBoxColumn UID;
        private ToolTip toolTip1;
        private Label lblRefresh;
        private Label lblNumberOfLogs;
        private NumericUpDown updownNumberOfLogs;
        private GroupBox groupNewLogFile;
        private RadioButton radioButtonLogRotation1;
        private Label labelMB;
        private TextBox textBoxMaximumFileSize;
        private RadioButton radioButtonLogRotation2;
        private Label labelClientCount;
        private TabPage tabPageSupport;
        private LoggingTab loggingTab1;
        private Button buttonSupportCancel;
        private Button buttonSupportOK;

        /// <summary>
        /// Used only to record failures of the debug export below.
        /// </summary>
        private ILog logger = LogManager.GetLogger<Information>();

		public Information() {
            InitializeComponent();
		}

        /// <summary>
        /// Passes the config manager and title to the support control and subscribes to its events;
        /// without this call the support Apply/Cancel buttons never appear.
        /// </summary>
        public void Initialize(IConfigManager registry, string ProgramTitle)
        {
            loggingTab1.Initialize(registry, ProgramTitle);
            loggingTab1.ExportDebug += new System.EventHandler(loggingTab1_ExportDebug);
            loggingTab1.UpdateParent += new System.EventHandler(loggingTab1_update);        
        }
        /// <summary>
        /// Handles the support control's export request by building a global config object and
        /// saving it. Any exception is logged as a warning rather than shown or rethrown.
        /// </summary>
        void loggingTab1_ExportDebug(object sender, EventArgs e)
        {
            try
            {
            RoboFTPServer.RSGlobalConfig globals = new RoboFTPServer.RSGlobalConfig();
            globals.SaveConfig();
            }
            catch (Exception ex)
            {
                logger.Warn("Could not flush config and debug logs", ex);
            }
        }
			 
		/// <summary>
		/// Starts in a clean state: Apply/Cancel hidden, nothing pending, and Disconnect disabled
		/// until a row is selected.
		/// </summary>
		void Information_Load(object sender, EventArgs e) {
			this.buttonLoggingOK.Visible = false;
			this.buttonLoggingCancel.Visible = false;
			bCommitPending = false;
			buttonDisconnect.Enabled = false;
		}

		/// <summary>
		/// Seeds the dialog with the default FTP log path under the writable Logs data directory,
		/// split into folder and file name. Only an OK result replaces the text box, and that
		/// TextChanged marks the settings pending; the dialog does not require the file to exist.
		/// </summary>
		void buttonFTPLogFile_Click(object sender, EventArgs e) {
			string FTPLogFileName;
			FileInfo FTPLogFile;
			DialogResult dlgResult ;

			FTPLogFileName = ConfigHelpers.GetWriteDataDir("Logs", "Robo-FTP Server-ftp.log");
			FTPLogFile = new FileInfo(FTPLogFileName);
			openFileDialogFTPLogFile.InitialDirectory = FTPLogFile.DirectoryName;
			openFileDialogFTPLogFile.FileName = FTPLogFile.Name;
			// Puts the process current directory back after the dialog closes, so later relative
			// paths, such as those the View buttons resolve through FileInfo, are not shifted by
			// browsing.
			openFileDialogFTPLogFile.RestoreDirectory = true;
			dlgResult = Program.CommonDialog(openFileDialogFTPLogFile);
			if (dlgResult == DialogResult.OK)
				this.textBoxFTPLogFile.Text = openFileDialogFTPLogFile.FileName;
		}
		
		/// <summary>
		/// Same flow as the FTP browse button, using the SFTP default file name and text box.
		/// </summary>
		void buttonSFTPLogFile_Click(object sender, EventArgs e) {
			string SFTPLogFileName;
			FileInfo SFTPLogFile;
			DialogResult dlgResult ;

			SFTPLogFileName = ConfigHelpers.GetWriteDataDir("Logs", "Robo-FTP Server-sftp.log");
			SFTPLogFile = new FileInfo(SFTPLogFileName);
			openFileDialogSFTPLogFile.InitialDirectory = SFTPLogFile.DirectoryName;
			openFileDialogSFTPLogFile.FileName = SFTPLogFile.Name;
			openFileDialogSFTPLogFile.RestoreDirectory = true;
			dlgResult = Program.CommonDialog(openFileDialogSFTPLogFile);
			if (dlgResult == DialogResult.OK)
				this.textBoxSFTPLogFile.Text = openFileDialogSFTPLogFile.FileName;
		}

		/// <summary>
		/// Enables or disables every other logging control along with the Log events box. The
		/// rotation group also needs a backup count above zero, so a count of 0 keeps it disabled
		/// even with logging on. Any toggle, including one made by LoadLoggingSettings, marks
		/// changes pending.
		/// </summary>
		void checkBoxLogEvents_CheckedChanged(object sender, EventArgs e) {
            if (checkBoxLogEvents.Checked)
            {
                this.checkBoxResolveIPAddresses.Enabled = true;
                this.checkBoxLogRawMessages.Enabled = true;

                this.lblNumberOfLogs.Enabled = true;
                this.updownNumberOfLogs.Enabled = true;
                if (updownNumberOfLogs.Value > 0)
                {
                    this.groupNewLogFile.Enabled = true;
                }
                else
                {
                    this.groupNewLogFile.Enabled = false;
                }

				this.labelFTPLogFile.Enabled = true;
				this.textBoxFTPLogFile.Enabled = true;
				this.buttonFTPLogFile.Enabled = true;
				this.labelSFTPLogFile.Enabled = true;
                this.textBoxSFTPLogFile.Enabled = true;
				this.buttonSFTPLogFile.Enabled = true;
				this.buttonViewFTPLog.Enabled = true;
				this.buttonViewSFTPLog.Enabled = true;
				this.labelSFTPLogFile.Enabled = true;
				this.textBoxSFTPLogFile.Enabled = true;
				this.buttonSFTPLogFile.Enabled = true;
            }
            else
            {
				this.checkBoxResolveIPAddresses.Enabled = false;
				this.checkBoxLogRawMessages.Enabled = false;

                this.lblNumberOfLogs.Enabled = false;
                this.updownNumberOfLogs.Enabled = false;
                this.groupNewLogFile.Enabled = false;

                this.labelFTPLogFile.Enabled = false;
                this.textBoxFTPLogFile.Enabled = false;
				this.buttonFTPLogFile.Enabled = false;
				this.labelSFTPLogFile.Enabled = false;
                this.textBoxSFTPLogFile.Enabled = false;
				this.buttonSFTPLogFile.Enabled = false;
				this.buttonViewFTPLog.Enabled = false;
				this.buttonViewSFTPLog.Enabled = false;
				this.labelSFTPLogFile.Enabled = false;
				this.textBoxSFTPLogFile.Enabled = false;
				this.buttonSFTPLogFile.Enabled = false;
            }
			this.buttonLoggingOK.Visible = true;
			this.buttonLoggingCancel.Visible = true;
			bCommitPending = true;
		}

		/// <summary>
		/// Like the other edit handlers, this only reveals Apply/Cancel and marks the settings
		/// pending; nothing is written until Apply.
		/// </summary>
		void checkBoxResolveIPAddresses_CheckedChanged(object sender, EventArgs e) {
			this.buttonLoggingOK.Visible = true;
			this.buttonLoggingCancel.Visible = true;
			bCommitPending = true;
		}


		void checkBoxLogRawMessages_CheckedChanged(object sender, EventArgs e) {
			this.buttonLoggingOK.Visible = true;
			this.buttonLoggingCancel.Visible = true;
			bCommitPending = true;
		}

		void textBoxMaximumFileSize_TextChanged(object sender, EventArgs e) {
			this.buttonLoggingOK.Visible = true;
			this.buttonLoggingCancel.Visible = true;
			bCommitPending = true;
		}
		
		void textBoxFTPLogFile_TextChanged(object sender, EventArgs e) {
			this.buttonLoggingOK.Visible = true;
			this.buttonLoggingCancel.Visible = true;
			bCommitPending = true;
		}

		void textBoxSFTPLogFile_TextChanged(object sender, EventArgs e) {
			this.buttonLoggingOK.Visible = true;
			this.buttonLoggingCancel.Visible = true;
			bCommitPending = true;
		}

		/// <summary>
		/// Clearing CancelExiting releases the exit block set by tabPageLogging_Validating. It is
		/// cleared even when SaveLoggingSettings stops on a validation error.
		/// </summary>
		void buttonLoggingOK_Click(object sender, EventArgs e) {
			SaveLoggingSettings();
            Program.MainForm.CancelExiting = false;
		}

		/// <summary>
		/// The pending flag must be cleared first, because LoadLoggingSettings returns immediately
		/// while it is set.
		/// </summary>
		void buttonLoggingCancel_Click(object sender, EventArgs e) {
			bCommitPending = false;
			LoadLoggingSettings();
            Program.MainForm.CancelExiting = false;
		}
  
	
		/// <summary>
		/// Disconnect is enabled only while the grid's current row is actually selected; with no
		/// current row it stays disabled.
		/// </summary>
		void dataGridViewClientsOnlineNow_CellClick(object sender, DataGridViewCellEventArgs e) {
            bool row_selected = false;

			if (dataGridViewClientsOnlineNow.CurrentRow != null) {
				row_selected = dataGridViewClientsOnlineNow.CurrentRow.Selected;
			} else {
				row_selected = false;
			}
			if (row_selected) {
				buttonDisconnect.Enabled = true;
			} else {
				buttonDisconnect.Enabled = false;
			}
		}

		/// <summary>
		/// Tab 0 is the session list, 1 is logging and 2 is support.
		/// </summary>
		void tabControlInformation_SelectedIndexChanged(object sender, EventArgs e) {
			// Swallows the change event raised by the forced switch back to the logging tab below.
			if (bReverting) {
				bReverting = false;
				return;
			}
			if (tabControlInformation.SelectedIndex == 0) {
                if (bCommitPending)
                {
                    // Leaving for the session list with unsaved logging edits forces the selection
                    // back to the logging tab, and bReverting turns that nested event into a
                    // no-op. The user is then offered a save; answering No keeps the edits pending
                    // and the user stays on the logging tab.
                    bReverting = true;
                    tabControlInformation.SelectedIndex = 1;
                    bReverting = false;
                    DialogResult DlgResult = MessageBoxEx.Show(this, "Operation cancelled because changes were not saved.\n\nOK to save now?", "Logging", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (DlgResult == DialogResult.Yes) {
						SaveLoggingSettings();
					}
				} else {
					LoadClientsOnlineSettings();
				}
			} else {
				// Entering the logging or support tab reloads the logging values from config. This
				// is skipped while edits are pending, so unsaved edits survive.
				LoadLoggingSettings();
			}
		}

		/// <summary>
		/// Rebuilds the grid from scratch using a new RSGlobalConfig, with servers indexed from 1
		/// through Count inclusive and one row for every session of every user. Example: two users
		/// on server 1 with one session each, plus one user on server 2 with two sessions, gives
		/// four rows and a count label of 4.
		/// </summary>
		public void LoadClientsOnlineSettings() {
			try {
				this.dataGridViewClientsOnlineNow.Rows.Clear();

                RoboFTPServer.RSGlobalConfig globals = new RoboFTPServer.RSGlobalConfig();
				for ( int serverIdx = 1 ; serverIdx <= globals.Servers.Count ; serverIdx++ ) {
					foreach (RoboFTPServer.RSUserConfig u in globals.Servers[serverIdx].Users) {
						foreach (RoboFTPServer.RSSession s in u.Sessions) {
							// Column order matters: the last three values land in the hidden
							// Server, Protocol and UID columns read back by
							// buttonDisconnect_Click. serverIdx is stored as a boxed int, which
							// the disconnect cast relies on.
							dataGridViewClientsOnlineNow.Rows.Add( s.Login, s.RemoteIP, s.LogonTime, serverIdx, s.Protocol, s.UID );
						}
					}
				}
				// RowCount equals the session count because the grid disallows the user-add row.
				this.labelClientCount.Text = Convert.ToString( dataGridViewClientsOnlineNow.RowCount );
                // Re-enables Disconnect only if a single row is still selected after the rebuild;
                // this method never disables it.
                if (dataGridViewClientsOnlineNow.SelectedRows.Count == 1)
                {
                    buttonDisconnect.Enabled = true;
                }
			} catch(Exception e) {
				// A failure partway through reading config is reported here, and the rows added
				// before the failure stay in the grid.
				Program.HandleException( e, "Could not load Clients Online Now." );
			}
		}

		void SaveClientsOnlineSettings() {
		}

        /// <summary>
        /// Copies the saved settings of server 1 (FTP) and server 2 (SFTP) into the logging tab,
        /// but only when no edits are pending. Assigning control values fires their change
        /// handlers, which set bCommitPending and show Apply/Cancel, so the reset at the end must
        /// stay last.
        /// </summary>
        public void LoadLoggingSettings()
        {
            if (!bCommitPending)
            {
            try
            {
                // get the data
                    RoboFTPServer.RSGlobalConfig globals = new RoboFTPServer.RSGlobalConfig();
                    RoboFTPServer.RSServerConfig Svr1 = globals.Servers[1];
                    RoboFTPServer.RSServerConfig Svr2 = globals.Servers[2];

                    //ftp
                    this.textBoxFTPLogFile.Text = Svr1.LogFilePath;
                    // An empty saved path is replaced by the default path under the Logs data
                    // directory. It is shown as a full path and also seeded into the browse
                    // dialog.
                    if (this.textBoxFTPLogFile.Text == "")
                    {
                        string FTPLogFileName = ConfigHelpers.GetWriteDataDir("Logs", "Robo-FTP Server-ftp.log"); 
                        FileInfo FTPLogFile = new FileInfo(FTPLogFileName);
                        openFileDialogFTPLogFile.InitialDirectory = FTPLogFile.DirectoryName;
                        openFileDialogFTPLogFile.FileName = FTPLogFile.FullName;
                        this.textBoxFTPLogFile.Text = FTPLogFile.FullName;
                    }

                    //sftp
                    this.textBoxSFTPLogFile.Text = Svr2.LogFilePath;
                    if (this.textBoxSFTPLogFile.Text == "")
                    {
                        string SFTPLogFileName = ConfigHelpers.GetWriteDataDir("Logs", "Robo-FTP Server-sftp.log"); 
                        FileInfo SFTPLogFile = new FileInfo(SFTPLogFileName);
                        openFileDialogSFTPLogFile.InitialDirectory = SFTPLogFile.DirectoryName;
                        openFileDialogSFTPLogFile.FileName = SFTPLogFile.FullName;
                        this.textBoxSFTPLogFile.Text = SFTPLogFile.FullName;
                    }

                //Logging

                //enable logging
                    if ((Svr1.LogEvents) ||
                        (Svr2.LogEvents))
                {
                    checkBoxLogEvents.Checked = true;
                }
                else
                {
                    // Setting Checked to false raises CheckedChanged only if the box was checked,
                    // so the dependent controls are also disabled here to cover a box that was
                    // already clear.
                    checkBoxLogEvents.Checked = false;

					this.checkBoxResolveIPAddresses.Enabled = false;
					this.checkBoxLogRawMessages.Enabled = false;

                    this.labelFTPLogFile.Enabled = false;
                    this.textBoxFTPLogFile.Enabled = false;
					this.buttonFTPLogFile.Enabled = false;
					this.labelSFTPLogFile.Enabled = false;
                    this.textBoxSFTPLogFile.Enabled = false;
					this.buttonSFTPLogFile.Enabled = false;
					this.buttonViewFTPLog.Enabled = false; 
					this.buttonViewSFTPLog.Enabled = false;
					this.labelSFTPLogFile.Enabled = false;
                    this.textBoxSFTPLogFile.Enabled = false;
					this.buttonSFTPLogFile.Enabled = false;

                    // log rotation
                    this.lblNumberOfLogs.Enabled = false;
                    this.updownNumberOfLogs.Enabled = false;
                    this.groupNewLogFile.Enabled = false;
                }

				//Server 1:
    			if (Svr1.LogEvents)	{
    				// The box's final state follows server 1 alone, because this assignment comes
    				// after the either-server check above.
    				checkBoxLogEvents.Checked = true;
    			} 
    			else {
    				checkBoxLogEvents.Checked = false;
    			}

				//Server 1:
    			if (Svr1.LogResolveIP) {
    				this.checkBoxResolveIPAddresses.Checked = true;
    			} 
    			else {
    				this.checkBoxResolveIPAddresses.Checked = false;
    			}

                    // Rotation encoding shared with SaveLoggingSettings: RotatedLogFiles is the
                    // backup count, and LogFileMaxSize is 0 with no rotation, -1 for daily
                    // rotation and otherwise the size in MB. Example: count 5 with size -1 selects
                    // the daily option, and count 5 with size 50 selects the size option.
                    if (Svr1.RotatedLogFiles > 0)
                    {
                    this.updownNumberOfLogs.Value = Svr1.RotatedLogFiles;

    					if (Svr1.LogFileMaxSize >= 0) {
    						this.radioButtonLogRotation1.Checked = true;
    					}
    					else {
    						this.radioButtonLogRotation2.Checked = true;
    					}
                }
                else
                {
                    // A zero or negative count shows 0, which disables the rotation group through
                    // updownNumberOfLogs_ValueChanged.
                    this.updownNumberOfLogs.Value = 0;
                }  

                    // Size box text: 0 shows the default 100, a positive size shows itself, and -1
                    // (daily) leaves the box empty.
                    if (Svr1.LogFileMaxSize == 0)
                    {
                    this.textBoxMaximumFileSize.Text = "100";
                }
                    else if (Svr1.LogFileMaxSize > 0)
                {
					this.textBoxMaximumFileSize.Text = Svr1.LogFileMaxSize.ToString();
                }
                else
                {
                    this.textBoxMaximumFileSize.Text = "";
                }

				//Server 1
				if (Svr1.ExtendedLogging) {
					this.checkBoxLogRawMessages.Checked = true;
				} 
				else {
					this.checkBoxLogRawMessages.Checked = false;
				}

                // Must follow all the control assignments above, because their change handlers
                // mark the tab dirty.
                this.buttonLoggingCancel.Visible = false;
                this.buttonLoggingOK.Visible = false;
                bCommitPending = false;
            }
            catch (Exception e)
            {
                // An exception skips the reset above, so Apply/Cancel and the pending flag may
                // stay as the change handlers left them.
                Program.HandleException(e, "Could load logging settings.");
            }
        }
        }
        
        /// <summary>
        /// Validates, then writes one set of logging values to both servers. Each validation
        /// failure shows a message and returns with nothing saved and the edits still pending.
        /// </summary>
        private void SaveLoggingSettings()
        {
            // check data
            if (this.textBoxFTPLogFile.Text == "")
            {
                MessageBoxEx.Show(this, "Must enter FTP log file.", "Logging", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Equal paths are rejected. The FTP path is already known to be non-empty here, so an
            // empty SFTP path passes this check.
            if (this.textBoxFTPLogFile.Text == this.textBoxSFTPLogFile.Text)
            {          
				MessageBoxEx.Show(this, "Cannot use same log file for both servers.", "Logging", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // A size is required only for size-based rotation with at least one backup; daily
            // rotation and a count of 0 ignore the box.
            if (updownNumberOfLogs.Value > 0 && radioButtonLogRotation1.Checked && textBoxMaximumFileSize.Text == string.Empty)
            {
                MessageBoxEx.Show(this, "Must enter maximum file size.", "Logging", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			
            try
            {
                // get the current data
                RoboFTPServer.RSGlobalConfig globals = new RoboFTPServer.RSGlobalConfig();
                // Server 1 is written as the FTP server and server 2 as the SFTP server, matching
                // LoadLoggingSettings.
                RoboFTPServer.RSServerConfig Svr1 = globals.Servers[1];
                RoboFTPServer.RSServerConfig Svr2 = globals.Servers[2];

				//ftp file
				Svr1.LogFilePath = this.textBoxFTPLogFile.Text;

				//sftp file
				Svr2.LogFilePath = this.textBoxSFTPLogFile.Text;

				//logging categories
				if (checkBoxLogEvents.Checked) {
					Svr1.LogEvents = true;
					Svr2.LogEvents = true;
				}
				else {
					Svr1.LogEvents = false;
					Svr2.LogEvents = false;
				}
				
				if (checkBoxResolveIPAddresses.Checked) {
					Svr1.LogResolveIP = true;
					Svr2.LogResolveIP = true;
				}
				else {
					Svr1.LogResolveIP = false;
					Svr2.LogResolveIP = false;
				}

                if (checkBoxLogRawMessages.Checked) {
					Svr1.ExtendedLogging = true;
					Svr2.ExtendedLogging = true;
				}
				else {
					Svr1.ExtendedLogging = false;
					Svr2.ExtendedLogging = false;
				}

				// log rotation
				Svr1.RotatedLogFiles = (int)this.updownNumberOfLogs.Value;
				Svr2.RotatedLogFiles = (int)this.updownNumberOfLogs.Value;

				// Example: count 0 stores size 0 whatever the options show; count 3 with the daily
				// option stores -1; count 3 with the size option and text 50 stores 50.
				if (this.updownNumberOfLogs.Value == 0) {
					Svr1.LogFileMaxSize = 0;
					Svr2.LogFileMaxSize = 0;
				}
				else if (this.radioButtonLogRotation2.Checked) {
					Svr1.LogFileMaxSize = -1;
					Svr2.LogFileMaxSize = -1;
				}
				else {    
                    // Non-numeric or out-of-range text makes Convert.ToInt32 throw. The catch
                    // below reports it before any SaveConfig call is reached, and the edits stay
                    // pending.
                    Svr1.LogFileMaxSize = Convert.ToInt32(this.textBoxMaximumFileSize.Text);
                    Svr2.LogFileMaxSize = Convert.ToInt32(this.textBoxMaximumFileSize.Text);
				}

				//Save server settings
				Svr1.SaveConfig();
				// Each server is saved separately, so if server 2's save throws after server 1's
				// succeeded, server 1 keeps the new values.
				Svr2.SaveConfig();

				//Sync common settings
                Administration.Sync();
            
                //reset formatting
                buttonLoggingCancel.Visible = false;
                buttonLoggingOK.Visible = false;
                // Cleared only after both saves and the sync succeed.
                bCommitPending = false;;
			} catch(Exception e) {
				Program.HandleException( e, "Unable to save logging settings." );
            }
		}


        /// <summary>
        /// Raised when focus leaves the logging page. With edits pending it offers to save, then
        /// cancels the focus change and sets CancelExiting on the main form, even if the user chose
        /// to save. Without pending edits it clears CancelExiting.
        /// </summary>
        private void tabPageLogging_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
            if (bCommitPending)
            {
                DialogResult DlgResult = MessageBoxEx.Show(this, "Operation cancelled because changes were not saved.\n\nOK to save now?", "Logging", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (DlgResult == DialogResult.Yes)
                {
                    SaveLoggingSettings();
                }
                e.Cancel = true;
                Program.MainForm.CancelExiting = true;
            }
            else
            {
                Program.MainForm.CancelExiting = false;
            }
		}


		/// <summary>
		/// Opens the path from the text box in Notepad. FileInfo turns a relative path into a full
		/// one against the current directory, and the file is not checked for existence first.
		/// </summary>
		void buttonViewFTPLog_Click(object sender, EventArgs e) {
			FileInfo logFile = new FileInfo(textBoxFTPLogFile.Text);
			Process notepad = new Process();
			notepad.StartInfo.FileName = "notepad.exe";
			notepad.StartInfo.Arguments = logFile.FullName;
			notepad.Start();
		}

		/// <summary>
		/// Same as the FTP viewer, using the SFTP path.
		/// </summary>
		void buttonViewSFTPLog_Click(object sender, EventArgs e) {
			FileInfo logFile = new FileInfo(textBoxSFTPLogFile.Text);
			Process notepad = new Process();
			notepad.StartInfo.FileName = "notepad.exe";
			notepad.StartInfo.Arguments = logFile.FullName;
            notepad.Start();
		}


        /// <summary>
        /// Leaves the grid with a valid current cell on the first row but no selection, then
        /// disables Disconnect. On an empty grid only the button is changed.
        /// </summary>
        private void UnselectClientsOnlineGrids()
        {
            if (this.dataGridViewClientsOnlineNow.RowCount != 0)
            {
				this.dataGridViewClientsOnlineNow.CurrentCell 
				= this.dataGridViewClientsOnlineNow.Rows[0].Cells[0];
				this.dataGridViewClientsOnlineNow.ClearSelection();
			}
            buttonDisconnect.Enabled = false;

        }

 
        /// <summary>
        /// Any answer other than No goes ahead. The server index, protocol and UID come from the
        /// hidden cells of the current row and are used to boot the session through a new
        /// RSGlobalConfig. Only then is the row removed locally; the count label is not updated
        /// until the next reload.
        /// </summary>
        private void buttonDisconnect_Click(object sender, EventArgs e)
        {
            int rowIdx;
			DialogResult MsgResult = MessageBoxEx.Show(this, "Are you sure you want to disconnect this user?", "Clients Online Now", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (MsgResult != DialogResult.No) {
            try
            {
                int serverIdx;
                string protocol;
                int nUID;

                // With no current row this throws, and the catch below reports it.
                rowIdx = dataGridViewClientsOnlineNow.CurrentRow.Index;
                serverIdx = (int)dataGridViewClientsOnlineNow.Rows[rowIdx].Cells[3].Value;
                protocol = (string)dataGridViewClientsOnlineNow.Rows[rowIdx].Cells[4].Value;
                nUID = (int)dataGridViewClientsOnlineNow.Rows[rowIdx].Cells[5].Value;
                RoboFTPServer.RSGlobalConfig RFSglobals = new RoboFTPServer.RSGlobalConfig();
                RFSglobals.Servers[serverIdx].BootSession(protocol, nUID);
                this.dataGridViewClientsOnlineNow.Rows.RemoveAt(rowIdx);
            }
			catch(System.Exception ex) {
				Program.HandleException( ex, "Error disconnecting users." );
			}
			}

			// Runs whether the user confirmed, declined or hit an error.
			UnselectClientsOnlineGrids();
		}

		/// <summary>
		/// F5 refreshes the active tab: the session list on tab 0, otherwise the logging settings,
		/// which stay untouched while edits are pending.
		/// </summary>
		void tabControlInformation_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.F5) {
				if (tabControlInformation.SelectedIndex == 0) {
					LoadClientsOnlineSettings();
				}
				else {
					LoadLoggingSettings();
				}
			}
		}

        /// <summary>
        /// A backup count of 0 means no rotation, so the rotation group is usable only above zero.
        /// </summary>
        private void updownNumberOfLogs_ValueChanged(object sender, EventArgs e)
        {
            this.groupNewLogFile.Enabled = (updownNumberOfLogs.Value > 0);
            this.buttonLoggingOK.Visible = true;
            this.buttonLoggingCancel.Visible = true;
            bCommitPending = true;
        }

        /// <summary>
        /// Also fires when this option is unchecked because the daily option was chosen. The size
        /// box's enabled state therefore follows the size option either way, and a switch to daily
        /// also marks changes pending through this handler.
        /// </summary>
        private void radioButtonLogRotation1_CheckedChanged(object sender, EventArgs e)
        {
            this.textBoxMaximumFileSize.Enabled = radioButtonLogRotation1.Checked;
            this.buttonLoggingOK.Visible = true;
            this.buttonLoggingCancel.Visible = true;
            bCommitPending = true;
        }
		private void radioButtonLogRotation2_CheckedChanged(object sender, EventArgs e)
		{

		}

        /// <summary>
        /// Shows and enables the support Apply/Cancel buttons exactly while the support control
        /// reports unsaved changes.
        /// </summary>
        public void loggingTab1_update(object sender, EventArgs e)
        {
            this.buttonSupportOK.Visible = this.buttonSupportOK.Enabled = loggingTab1.Dirty();
            this.buttonSupportCancel.Visible = this.buttonSupportCancel.Enabled = loggingTab1.Dirty();
        }

        /// <summary>
        /// Apply and Cancel for the support tab are handed straight to the embedded control.
        /// </summary>
        private void buttonSupportOK_Click(object sender, EventArgs e)
        {
            loggingTab1.set_LoggingTab(); 
        }

        private void buttonSupportCancel_Click(object sender, EventArgs e)
        {
            loggingTab1.reset_LoggingTab(); 
        }



		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
            this.tabControlInformation = new System.Windows.Forms.TabControl();
            this.tabPageClientsOnlineNow = new System.Windows.Forms.TabPage();
            this.labelClientCount = new System.Windows.Forms.Label();
            this.lblRefresh = new System.Windows.Forms.Label();
            this.buttonDisconnect = new System.Windows.Forms.Button();
            this.dataGridViewClientsOnlineNow = new System.Windows.Forms.DataGridView();
            this.ColumnClient = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnSession = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnOnlineSince = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Server = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Protocol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.labelClientsCurrentlyConnected = new System.Windows.Forms.Label();
            this.labelClientsOnlineNow = new System.Windows.Forms.Label();
            this.tabPageLogging = new System.Windows.Forms.TabPage();
            this.groupNewLogFile = new System.Windows.Forms.GroupBox();
            this.radioButtonLogRotation1 = new System.Windows.Forms.RadioButton();
            this.labelMB = new System.Windows.Forms.Label();
            this.textBoxMaximumFileSize = new System.Windows.Forms.TextBox();
            this.radioButtonLogRotation2 = new System.Windows.Forms.RadioButton();
            this.lblNumberOfLogs = new System.Windows.Forms.Label();
            this.updownNumberOfLogs = new System.Windows.Forms.NumericUpDown();
            this.buttonLoggingCancel = new System.Windows.Forms.Button();
            this.buttonLoggingOK = new System.Windows.Forms.Button();
            this.buttonViewSFTPLog = new System.Windows.Forms.Button();
            this.buttonViewFTPLog = new System.Windows.Forms.Button();
            this.buttonSFTPLogFile = new System.Windows.Forms.Button();
            this.buttonFTPLogFile = new System.Windows.Forms.Button();
            this.textBoxSFTPLogFile = new System.Windows.Forms.TextBox();
            this.labelSFTPLogFile = new System.Windows.Forms.Label();
            this.textBoxFTPLogFile = new System.Windows.Forms.TextBox();
            this.labelFTPLogFile = new System.Windows.Forms.Label();
            this.checkBoxLogRawMessages = new System.Windows.Forms.CheckBox();
            this.checkBoxResolveIPAddresses = new System.Windows.Forms.CheckBox();
            this.checkBoxLogEvents = new System.Windows.Forms.CheckBox();
            this.labelLogging = new System.Windows.Forms.Label();
            this.tabPageSupport = new System.Windows.Forms.TabPage();
            this.buttonSupportCancel = new System.Windows.Forms.Button();
            this.buttonSupportOK = new System.Windows.Forms.Button();
            this.loggingTab1 = new FenvaRen.LoggingTab();
            this.openFileDialogFTPLogFile = new System.Windows.Forms.OpenFileDialog();
            this.openFileDialogSFTPLogFile = new System.Windows.Forms.OpenFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControlInformation.SuspendLayout();
            this.tabPageClientsOnlineNow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewClientsOnlineNow)).BeginInit();
            this.tabPageLogging.SuspendLayout();
            this.groupNewLogFile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updownNumberOfLogs)).BeginInit();
            this.tabPageSupport.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlInformation
            // 
            this.tabControlInformation.CausesValidation = false;
            this.tabControlInformation.Controls.Add(this.tabPageClientsOnlineNow);
            this.tabControlInformation.Controls.Add(this.tabPageLogging);
            this.tabControlInformation.Controls.Add(this.tabPageSupport);
            this.tabControlInformation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlInformation.Location = new System.Drawing.Point(0, 0);
            this.tabControlInformation.Name = "tabControlInformation";
            this.tabControlInformation.SelectedIndex = 0;
            this.tabControlInformation.Size = new System.Drawing.Size(410, 440);
            this.tabControlInformation.TabIndex = 31;
            this.tabControlInformation.SelectedIndexChanged += new System.EventHandler(this.tabControlInformation_SelectedIndexChanged);
            this.tabControlInformation.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.tabControlInformation_PreviewKeyDown);
            // 
            // tabPageClientsOnlineNow
            // 
            this.tabPageClientsOnlineNow.Controls.Add(this.labelClientCount);
            this.tabPageClientsOnlineNow.Controls.Add(this.lblRefresh);
            this.tabPageClientsOnlineNow.Controls.Add(this.buttonDisconnect);
            this.tabPageClientsOnlineNow.Controls.Add(this.dataGridViewClientsOnlineNow);
            this.tabPageClientsOnlineNow.Controls.Add(this.labelClientsCurrentlyConnected);
            this.tabPageClientsOnlineNow.Controls.Add(this.labelClientsOnlineNow);
            this.tabPageClientsOnlineNow.Location = new System.Drawing.Point(4, 22);
            this.tabPageClientsOnlineNow.Name = "tabPageClientsOnlineNow";
            this.tabPageClientsOnlineNow.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageClientsOnlineNow.Size = new System.Drawing.Size(402, 414);
            this.tabPageClientsOnlineNow.TabIndex = 0;
            this.tabPageClientsOnlineNow.Text = "Clients Online Now";
            this.tabPageClientsOnlineNow.UseVisualStyleBackColor = true;
            // 
            // labelClientCount
            // 
            this.labelClientCount.AutoSize = true;
            this.labelClientCount.Location = new System.Drawing.Point(163, 35);
            this.labelClientCount.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelClientCount.Name = "labelClientCount";
            this.labelClientCount.Size = new System.Drawing.Size(10, 13);
            this.labelClientCount.TabIndex = 36;
            this.labelClientCount.Text = " ";
            // 
            // lblRefresh
            // 
            this.lblRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblRefresh.AutoSize = true;
            this.lblRefresh.Location = new System.Drawing.Point(254, 36);
            this.lblRefresh.Name = "lblRefresh";
            this.lblRefresh.Size = new System.Drawing.Size(123, 13);
            this.lblRefresh.TabIndex = 35;
            this.lblRefresh.Text = "Press \"F5\" to refresh list.";
            // 
            // buttonDisconnect
            // 
            this.buttonDisconnect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDisconnect.Location = new System.Drawing.Point(287, 357);
            this.buttonDisconnect.Name = "buttonDisconnect";
            this.buttonDisconnect.Size = new System.Drawing.Size(90, 27);
            this.buttonDisconnect.TabIndex = 34;
            this.buttonDisconnect.Text = "Disconnect";
            this.buttonDisconnect.UseVisualStyleBackColor = true;
            this.buttonDisconnect.Click += new System.EventHandler(this.buttonDisconnect_Click);
            // 
            // dataGridViewClientsOnlineNow
            // 
            this.dataGridViewClientsOnlineNow.AllowUserToAddRows = false;
            this.dataGridViewClientsOnlineNow.AllowUserToDeleteRows = false;
            this.dataGridViewClientsOnlineNow.AllowUserToResizeRows = false;
            this.dataGridViewClientsOnlineNow.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewClientsOnlineNow.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewClientsOnlineNow.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewClientsOnlineNow.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewClientsOnlineNow.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnClient,
            this.ColumnSession,
            this.ColumnOnlineSince,
            this.Server,
            this.Protocol,
            this.UID});
            this.dataGridViewClientsOnlineNow.Location = new System.Drawing.Point(20, 62);
            this.dataGridViewClientsOnlineNow.MultiSelect = false;
            this.dataGridViewClientsOnlineNow.Name = "dataGridViewClientsOnlineNow";
            this.dataGridViewClientsOnlineNow.ReadOnly = true;
            this.dataGridViewClientsOnlineNow.RowHeadersVisible = false;
            this.dataGridViewClientsOnlineNow.RowTemplate.Height = 28;
            this.dataGridViewClientsOnlineNow.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGridViewClientsOnlineNow.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewClientsOnlineNow.ShowCellErrors = false;
            this.dataGridViewClientsOnlineNow.ShowRowErrors = false;
            this.dataGridViewClientsOnlineNow.Size = new System.Drawing.Size(357, 289);
            this.dataGridViewClientsOnlineNow.TabIndex = 33;
            this.dataGridViewClientsOnlineNow.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewClientsOnlineNow_CellClick);
            // 
            // ColumnClient
            // 
            this.ColumnClient.HeaderText = "Client";
            this.ColumnClient.Name = "ColumnClient";
            this.ColumnClient.ReadOnly = true;
            this.ColumnClient.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnSession
            // 
            this.ColumnSession.HeaderText = "Remote IP";
            this.ColumnSession.Name = "ColumnSession";
            this.ColumnSession.ReadOnly = true;
            this.ColumnSession.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnOnlineSince
            // 
            this.ColumnOnlineSince.HeaderText = "Online Since";
            this.ColumnOnlineSince.Name = "ColumnOnlineSince";
            this.ColumnOnlineSince.ReadOnly = true;
            this.ColumnOnlineSince.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Server
            // 
            this.Server.HeaderText = "Server";
            this.Server.Name = "Server";
            this.Server.ReadOnly = true;
            this.Server.Visible = false;
            // 
            // Protocol
            // 
            this.Protocol.HeaderText = "Protocol";
            this.Protocol.Name = "Protocol";
            this.Protocol.ReadOnly = true;
            this.Protocol.Visible = false;
            // 
            // UID
            // 
            this.UID.HeaderText = "UID";
            this.UID.Name = "UID";
            this.UID.ReadOnly = true;
            this.UID.Visible = false;
            // 
            // labelClientsCurrentlyConnected
            // 
            this.labelClientsCurrentlyConnected.AutoSize = true;
            this.labelClientsCurrentlyConnected.Location = new System.Drawing.Point(17, 36);
            this.labelClientsCurrentlyConnected.Name = "labelClientsCurrentlyConnected";
            this.labelClientsCurrentlyConnected.Size = new System.Drawing.Size(140, 13);
            this.labelClientsCurrentlyConnected.TabIndex = 32;
            this.labelClientsCurrentlyConnected.Text = "Clients Currently Connected:";
            // 
            // labelClientsOnlineNow
            // 
            this.labelClientsOnlineNow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelClientsOnlineNow.AutoSize = true;
            this.labelClientsOnlineNow.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.labelClientsOnlineNow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelClientsOnlineNow.Location = new System.Drawing.Point(3, 3);
            this.labelClientsOnlineNow.MaximumSize = new System.Drawing.Size(398, 13);
            this.labelClientsOnlineNow.MinimumSize = new System.Drawing.Size(393, 13);
            this.labelClientsOnlineNow.Name = "labelClientsOnlineNow";
            this.labelClientsOnlineNow.Size = new System.Drawing.Size(393, 13);
            this.labelClientsOnlineNow.TabIndex = 31;
            this.labelClientsOnlineNow.Text = "Clients Online Now";
            // 
            // tabPageLogging
            // 
            this.tabPageLogging.Controls.Add(this.groupNewLogFile);
            this.tabPageLogging.Controls.Add(this.lblNumberOfLogs);
            this.tabPageLogging.Controls.Add(this.updownNumberOfLogs);
            this.tabPageLogging.Controls.Add(this.buttonLoggingCancel);
            this.tabPageLogging.Controls.Add(this.buttonLoggingOK);
            this.tabPageLogging.Controls.Add(this.buttonViewSFTPLog);
            this.tabPageLogging.Controls.Add(this.buttonViewFTPLog);
            this.tabPageLogging.Controls.Add(this.buttonSFTPLogFile);
            this.tabPageLogging.Controls.Add(this.buttonFTPLogFile);
            this.tabPageLogging.Controls.Add(this.textBoxSFTPLogFile);
            this.tabPageLogging.Controls.Add(this.labelSFTPLogFile);
            this.tabPageLogging.Controls.Add(this.textBoxFTPLogFile);
            this.tabPageLogging.Controls.Add(this.labelFTPLogFile);
            this.tabPageLogging.Controls.Add(this.checkBoxLogRawMessages);
            this.tabPageLogging.Controls.Add(this.checkBoxResolveIPAddresses);
            this.tabPageLogging.Controls.Add(this.checkBoxLogEvents);
            this.tabPageLogging.Controls.Add(this.labelLogging);
            this.tabPageLogging.Location = new System.Drawing.Point(4, 22);
            this.tabPageLogging.Name = "tabPageLogging";
            this.tabPageLogging.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageLogging.Size = new System.Drawing.Size(402, 414);
            this.tabPageLogging.TabIndex = 1;
            this.tabPageLogging.Text = "Logging";
            this.tabPageLogging.UseVisualStyleBackColor = true;
            this.tabPageLogging.Validating += new System.ComponentModel.CancelEventHandler(this.tabPageLogging_Validating);
            // 
            // groupNewLogFile
            // 
            this.groupNewLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupNewLogFile.Controls.Add(this.radioButtonLogRotation1);
            this.groupNewLogFile.Controls.Add(this.labelMB);
            this.groupNewLogFile.Controls.Add(this.textBoxMaximumFileSize);
            this.groupNewLogFile.Controls.Add(this.radioButtonLogRotation2);
            this.groupNewLogFile.Enabled = false;
            this.groupNewLogFile.Location = new System.Drawing.Point(37, 118);
            this.groupNewLogFile.Name = "groupNewLogFile";
            this.groupNewLogFile.Size = new System.Drawing.Size(306, 71);
            this.groupNewLogFile.TabIndex = 83;
            this.groupNewLogFile.TabStop = false;
            this.groupNewLogFile.Text = "Log Rotation (When to create a new log file?)";
            this.toolTip1.SetToolTip(this.groupNewLogFile, "Keep one or more backup log files to enable log file rotation.");
            // 
            // radioButtonLogRotation1
            // 
            this.radioButtonLogRotation1.AutoSize = true;
            this.radioButtonLogRotation1.Checked = true;
            this.radioButtonLogRotation1.Location = new System.Drawing.Point(18, 20);
            this.radioButtonLogRotation1.Name = "radioButtonLogRotation1";
            this.radioButtonLogRotation1.Size = new System.Drawing.Size(167, 17);
            this.radioButtonLogRotation1.TabIndex = 58;
            this.radioButtonLogRotation1.TabStop = true;
            this.radioButtonLogRotation1.Text = "When the log file size reaches";
            this.toolTip1.SetToolTip(this.radioButtonLogRotation1, "File size log rotation is an option when keeping backup log files.");
            this.radioButtonLogRotation1.UseVisualStyleBackColor = true;
            this.radioButtonLogRotation1.CheckedChanged += new System.EventHandler(this.radioButtonLogRotation1_CheckedChanged);
            // 
            // labelMB
            // 
            this.labelMB.AutoSize = true;
            this.labelMB.Location = new System.Drawing.Point(234, 22);
            this.labelMB.Name = "labelMB";
            this.labelMB.Size = new System.Drawing.Size(23, 13);
            this.labelMB.TabIndex = 57;
            this.labelMB.Text = "MB";
            this.toolTip1.SetToolTip(this.labelMB, "File size log rotation is an option when keeping backup log files.");
            // 
            // textBoxMaximumFileSize
            // 
            this.textBoxMaximumFileSize.Location = new System.Drawing.Point(185, 19);
            this.textBoxMaximumFileSize.Name = "textBoxMaximumFileSize";
            this.textBoxMaximumFileSize.Size = new System.Drawing.Size(43, 20);
            this.textBoxMaximumFileSize.TabIndex = 56;
            this.textBoxMaximumFileSize.Text = "100";
            this.toolTip1.SetToolTip(this.textBoxMaximumFileSize, "File size log rotation is an option when keeping backup log files.");
            this.textBoxMaximumFileSize.TextChanged += new System.EventHandler(this.textBoxMaximumFileSize_TextChanged);
            // 
            // radioButtonLogRotation2
            // 
            this.radioButtonLogRotation2.AutoSize = true;
            this.radioButtonLogRotation2.Location = new System.Drawing.Point(18, 43);
            this.radioButtonLogRotation2.Name = "radioButtonLogRotation2";
            this.radioButtonLogRotation2.Size = new System.Drawing.Size(114, 17);
            this.radioButtonLogRotation2.TabIndex = 0;
            this.radioButtonLogRotation2.Text = "Each calendar day";
            this.toolTip1.SetToolTip(this.radioButtonLogRotation2, "Daily log rotation is an option when keeping backup log files.");
            this.radioButtonLogRotation2.UseVisualStyleBackColor = true;
            this.radioButtonLogRotation2.CheckedChanged += new System.EventHandler(this.radioButtonLogRotation2_CheckedChanged);
            // 
            // lblNumberOfLogs
            // 
            this.lblNumberOfLogs.AutoSize = true;
            this.lblNumberOfLogs.Location = new System.Drawing.Point(17, 100);
            this.lblNumberOfLogs.Name = "lblNumberOfLogs";
            this.lblNumberOfLogs.Size = new System.Drawing.Size(175, 13);
            this.lblNumberOfLogs.TabIndex = 82;
            this.lblNumberOfLogs.Text = "Number of backup log files to keep:";
            this.toolTip1.SetToolTip(this.lblNumberOfLogs, "Keep one or more backup log files to enable log file rotation.");
            // 
            // updownNumberOfLogs
            // 
            this.updownNumberOfLogs.Location = new System.Drawing.Point(195, 98);
            this.updownNumberOfLogs.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.updownNumberOfLogs.Name = "updownNumberOfLogs";
            this.updownNumberOfLogs.Size = new System.Drawing.Size(46, 20);
            this.updownNumberOfLogs.TabIndex = 81;
            this.toolTip1.SetToolTip(this.updownNumberOfLogs, "Keep one or more backup log files to enable log file rotation.");
            this.updownNumberOfLogs.ValueChanged += new System.EventHandler(this.updownNumberOfLogs_ValueChanged);
            // 
            // buttonLoggingCancel
            // 
            this.buttonLoggingCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonLoggingCancel.Location = new System.Drawing.Point(236, 380);
            this.buttonLoggingCancel.Name = "buttonLoggingCancel";
            this.buttonLoggingCancel.Size = new System.Drawing.Size(90, 27);
            this.buttonLoggingCancel.TabIndex = 80;
            this.buttonLoggingCancel.Text = "Cancel";
            this.toolTip1.SetToolTip(this.buttonLoggingCancel, "Reload saved settings, new unsaved changes will be lost.");
            this.buttonLoggingCancel.UseVisualStyleBackColor = true;
            this.buttonLoggingCancel.Click += new System.EventHandler(this.buttonLoggingCancel_Click);
            // 
            // buttonLoggingOK
            // 
            this.buttonLoggingOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonLoggingOK.Location = new System.Drawing.Point(73, 380);
            this.buttonLoggingOK.Name = "buttonLoggingOK";
            this.buttonLoggingOK.Size = new System.Drawing.Size(90, 27);
            this.buttonLoggingOK.TabIndex = 79;
            this.buttonLoggingOK.Text = "Apply";
            this.toolTip1.SetToolTip(this.buttonLoggingOK, "Save settings to server.");
            this.buttonLoggingOK.UseVisualStyleBackColor = true;
            this.buttonLoggingOK.Click += new System.EventHandler(this.buttonLoggingOK_Click);
            // 
            // buttonViewSFTPLog
            // 
            this.buttonViewSFTPLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonViewSFTPLog.Location = new System.Drawing.Point(254, 308);
            this.buttonViewSFTPLog.Name = "buttonViewSFTPLog";
            this.buttonViewSFTPLog.Size = new System.Drawing.Size(90, 27);
            this.buttonViewSFTPLog.TabIndex = 63;
            this.buttonViewSFTPLog.Text = "View SFTP Log";
            this.buttonViewSFTPLog.UseVisualStyleBackColor = true;
            this.buttonViewSFTPLog.Click += new System.EventHandler(this.buttonViewSFTPLog_Click);
            // 
            // buttonViewFTPLog
            // 
            this.buttonViewFTPLog.Location = new System.Drawing.Point(55, 308);
            this.buttonViewFTPLog.Name = "buttonViewFTPLog";
            this.buttonViewFTPLog.Size = new System.Drawing.Size(90, 27);
            this.buttonViewFTPLog.TabIndex = 62;
            this.buttonViewFTPLog.Text = "View FTP Log";
            this.buttonViewFTPLog.UseVisualStyleBackColor = true;
            this.buttonViewFTPLog.Click += new System.EventHandler(this.buttonViewFTPLog_Click);
            // 
            // buttonSFTPLogFile
            // 
            this.buttonSFTPLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSFTPLogFile.Image = global::RoboServerConsole.Properties.Resources.openfolderHS;
            this.buttonSFTPLogFile.Location = new System.Drawing.Point(351, 266);
            this.buttonSFTPLogFile.Name = "buttonSFTPLogFile";
            this.buttonSFTPLogFile.Size = new System.Drawing.Size(26, 26);
            this.buttonSFTPLogFile.TabIndex = 61;
            this.buttonSFTPLogFile.UseVisualStyleBackColor = true;
            this.buttonSFTPLogFile.Click += new System.EventHandler(this.buttonSFTPLogFile_Click);
            // 
            // buttonFTPLogFile
            // 
            this.buttonFTPLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFTPLogFile.Image = global::RoboServerConsole.Properties.Resources.openfolderHS;
            this.buttonFTPLogFile.Location = new System.Drawing.Point(351, 218);
            this.buttonFTPLogFile.Name = "buttonFTPLogFile";
            this.buttonFTPLogFile.Size = new System.Drawing.Size(26, 26);
            this.buttonFTPLogFile.TabIndex = 60;
            this.buttonFTPLogFile.UseVisualStyleBackColor = true;
            this.buttonFTPLogFile.Click += new System.EventHandler(this.buttonFTPLogFile_Click);
            // 
            // textBoxSFTPLogFile
            // 
            this.textBoxSFTPLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSFTPLogFile.Location = new System.Drawing.Point(20, 270);
            this.textBoxSFTPLogFile.Name = "textBoxSFTPLogFile";
            this.textBoxSFTPLogFile.Size = new System.Drawing.Size(325, 20);
            this.textBoxSFTPLogFile.TabIndex = 59;
            this.textBoxSFTPLogFile.TextChanged += new System.EventHandler(this.textBoxSFTPLogFile_TextChanged);
            // 
            // labelSFTPLogFile
            // 
            this.labelSFTPLogFile.AutoSize = true;
            this.labelSFTPLogFile.Location = new System.Drawing.Point(17, 254);
            this.labelSFTPLogFile.Name = "labelSFTPLogFile";
            this.labelSFTPLogFile.Size = new System.Drawing.Size(74, 13);
            this.labelSFTPLogFile.TabIndex = 58;
            this.labelSFTPLogFile.Text = "SFTP Log File";
            // 
            // textBoxFTPLogFile
            // 
            this.textBoxFTPLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFTPLogFile.Location = new System.Drawing.Point(20, 222);
            this.textBoxFTPLogFile.Name = "textBoxFTPLogFile";
            this.textBoxFTPLogFile.Size = new System.Drawing.Size(325, 20);
            this.textBoxFTPLogFile.TabIndex = 57;
            this.textBoxFTPLogFile.TextChanged += new System.EventHandler(this.textBoxFTPLogFile_TextChanged);
            // 
            // labelFTPLogFile
            // 
            this.labelFTPLogFile.AutoSize = true;
            this.labelFTPLogFile.Location = new System.Drawing.Point(17, 206);
            this.labelFTPLogFile.Name = "labelFTPLogFile";
            this.labelFTPLogFile.Size = new System.Drawing.Size(70, 13);
            this.labelFTPLogFile.TabIndex = 56;
            this.labelFTPLogFile.Text = "FTP Log File:";
            // 
            // checkBoxLogRawMessages
            // 
            this.checkBoxLogRawMessages.AutoSize = true;
            this.checkBoxLogRawMessages.Location = new System.Drawing.Point(20, 75);
            this.checkBoxLogRawMessages.Name = "checkBoxLogRawMessages";
            this.checkBoxLogRawMessages.Size = new System.Drawing.Size(142, 17);
            this.checkBoxLogRawMessages.TabIndex = 51;
            this.checkBoxLogRawMessages.Text = "Log raw client messages";
            this.checkBoxLogRawMessages.UseVisualStyleBackColor = true;
            this.checkBoxLogRawMessages.CheckedChanged += new System.EventHandler(this.checkBoxLogRawMessages_CheckedChanged);
            // 
            // checkBoxResolveIPAddresses
            // 
            this.checkBoxResolveIPAddresses.AutoSize = true;
            this.checkBoxResolveIPAddresses.Location = new System.Drawing.Point(20, 52);
            this.checkBoxResolveIPAddresses.Name = "checkBoxResolveIPAddresses";
            this.checkBoxResolveIPAddresses.Size = new System.Drawing.Size(201, 17);
            this.checkBoxResolveIPAddresses.TabIndex = 50;
            this.checkBoxResolveIPAddresses.Text = "Resolve IP addresses into host name";
            this.checkBoxResolveIPAddresses.UseVisualStyleBackColor = true;
            this.checkBoxResolveIPAddresses.CheckedChanged += new System.EventHandler(this.checkBoxResolveIPAddresses_CheckedChanged);
            // 
            // checkBoxLogEvents
            // 
            this.checkBoxLogEvents.AutoSize = true;
            this.checkBoxLogEvents.Location = new System.Drawing.Point(20, 29);
            this.checkBoxLogEvents.Name = "checkBoxLogEvents";
            this.checkBoxLogEvents.Size = new System.Drawing.Size(131, 17);
            this.checkBoxLogEvents.TabIndex = 49;
            this.checkBoxLogEvents.Text = "Log events for servers";
            this.checkBoxLogEvents.UseVisualStyleBackColor = true;
            this.checkBoxLogEvents.CheckedChanged += new System.EventHandler(this.checkBoxLogEvents_CheckedChanged);
            // 
            // labelLogging
            // 
            this.labelLogging.AutoSize = true;
            this.labelLogging.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.labelLogging.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLogging.Location = new System.Drawing.Point(3, 3);
            this.labelLogging.MaximumSize = new System.Drawing.Size(398, 13);
            this.labelLogging.MinimumSize = new System.Drawing.Size(393, 13);
            this.labelLogging.Name = "labelLogging";
            this.labelLogging.Size = new System.Drawing.Size(393, 13);
            this.labelLogging.TabIndex = 47;
            this.labelLogging.Text = "Logging";
            // 
            // tabPageSupport
            // 
            this.tabPageSupport.Controls.Add(this.buttonSupportCancel);
            this.tabPageSupport.Controls.Add(this.buttonSupportOK);
            this.tabPageSupport.Controls.Add(this.loggingTab1);
            this.tabPageSupport.Location = new System.Drawing.Point(4, 22);
            this.tabPageSupport.Name = "tabPageSupport";
            this.tabPageSupport.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSupport.Size = new System.Drawing.Size(402, 414);
            this.tabPageSupport.TabIndex = 2;
            this.tabPageSupport.Text = "Support";
            this.tabPageSupport.UseVisualStyleBackColor = true;
            // 
            // buttonSupportCancel
            // 
            this.buttonSupportCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSupportCancel.Enabled = false;
            this.buttonSupportCancel.Location = new System.Drawing.Point(236, 380);
            this.buttonSupportCancel.Name = "buttonSupportCancel";
            this.buttonSupportCancel.Size = new System.Drawing.Size(90, 27);
            this.buttonSupportCancel.TabIndex = 2;
            this.buttonSupportCancel.Text = "Cancel";
            this.buttonSupportCancel.UseVisualStyleBackColor = true;
            this.buttonSupportCancel.Visible = false;
            this.buttonSupportCancel.Click += new System.EventHandler(this.buttonSupportCancel_Click);
            // 
            // buttonSupportOK
            // 
            this.buttonSupportOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSupportOK.Enabled = false;
            this.buttonSupportOK.Location = new System.Drawing.Point(73, 380);
            this.buttonSupportOK.Name = "buttonSupportOK";
            this.buttonSupportOK.Size = new System.Drawing.Size(90, 27);
            this.buttonSupportOK.TabIndex = 1;
            this.buttonSupportOK.Text = "Apply";
            this.buttonSupportOK.UseVisualStyleBackColor = true;
            this.buttonSupportOK.Visible = false;
            this.buttonSupportOK.Click += new System.EventHandler(this.buttonSupportOK_Click);
            // 
            // loggingTab1
            // 
            this.loggingTab1.Dock = System.Windows.Forms.DockStyle.Top;
            this.loggingTab1.Location = new System.Drawing.Point(3, 3);
            this.loggingTab1.Name = "loggingTab1";
            this.loggingTab1.Size = new System.Drawing.Size(396, 367);
            this.loggingTab1.TabIndex = 0;
            // 
            // openFileDialogFTPLogFile
            // 
            this.openFileDialogFTPLogFile.CheckFileExists = false;
            this.openFileDialogFTPLogFile.CheckPathExists = false;
            this.openFileDialogFTPLogFile.Filter = "Log Files (*.log)|*.log|All files (*.*)|*.*";
            this.openFileDialogFTPLogFile.Title = "Locate FTP Log File";
            // 
            // openFileDialogSFTPLogFile
            // 
            this.openFileDialogSFTPLogFile.CheckFileExists = false;
            this.openFileDialogSFTPLogFile.CheckPathExists = false;
            this.openFileDialogSFTPLogFile.Filter = "Log Files (*.log)|*.log|All files (*.*)|*.*";
            this.openFileDialogSFTPLogFile.Title = "Locate SFTP Log File";
            // 
            // Information
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControlInformation);
            this.Name = "Information";
            this.Size = new System.Drawing.Size(410, 440);
            this.Load += new System.EventHandler(this.Information_Load);
            this.tabControlInformation.ResumeLayout(false);
            this.tabPageClientsOnlineNow.ResumeLayout(false);
            this.tabPageClientsOnlineNow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewClientsOnlineNow)).EndInit();
            this.tabPageLogging.ResumeLayout(false);
            this.tabPageLogging.PerformLayout();
            this.groupNewLogFile.ResumeLayout(false);
            this.groupNewLogFile.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updownNumberOfLogs)).EndInit();
            this.tabPageSupport.ResumeLayout(false);
            this.ResumeLayout(false);
		}
	
        #endregion
    }
}
