using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RoboServerConsole
{
	public partial class Users : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The service flags are bit values, so BOTH equals FTP_ONLY | SFTP_ONLY (1 | 2 = 3).
		/// </summary>
		public const int FTP_ONLY	= 1;
		public const int SFTP_ONLY	= 2;
		public const int BOTH		= 3;

		/// <summary>
		/// Main Constructor
		/// </summary>
		public Users()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Load Users page.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Users_Load(object sender, EventArgs e)
		{
			// Nothing is selected when the page first shows, so Edit and Remove start disabled.
			buttonEdit.Enabled		= false;
			buttonRemove.Enabled	= false;
		}

		/// <summary>
		/// Click on a data grid view cell.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dataGridViewUsers_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// Edit and Remove are enabled only while the current row is actually selected, not
			// merely current.
			bool rowSelected = false;
			if (dataGridViewUsers.CurrentRow != null)
				rowSelected = dataGridViewUsers.CurrentRow.Selected;
			else
				rowSelected = false;

			if (rowSelected)
			{
				buttonEdit.Enabled		= true;
				buttonRemove.Enabled	= true;
			}
			else 
			{
				buttonEdit.Enabled		= false;
				buttonRemove.Enabled	= false;
			}
		}

		/// <summary>
		/// Load users of the FTP and SFTP servers.
		/// </summary>
		public void LoadUserSettings()
		{
			try
			{
				RoboFTPServer.RSGlobalConfig rsGlobalConfig = new RoboFTPServer.RSGlobalConfig();
				RoboFTPServer.RSServerConfig ftpServer, sftpServer;
				// Servers is indexed from 1, with the FTP service at 1 and the SFTP service at 2.
				// The same positions are used by Edit and Remove.
				ftpServer	= (RoboFTPServer.RSServerConfig)rsGlobalConfig.Servers[1];
				sftpServer	= (RoboFTPServer.RSServerConfig)rsGlobalConfig.Servers[2];
				dataGridViewUsers.Rows.Clear();

				// The name sets let an account that exists on both services appear as a single row
				// with both boxes ticked.
				HashSet<string> ftpUserNames = new HashSet<string>();
				foreach (RoboFTPServer.RSUserConfig ftpUser in ftpServer.Users)
				{
					ftpUserNames.Add(ftpUser.Name);
				}

				HashSet<string> sftpUserNames = new HashSet<string>();
				foreach (RoboFTPServer.RSUserConfig sftpUser in sftpServer.Users)
				{
					sftpUserNames.Add(sftpUser.Name);
				}

				if (ftpServer.Users != null)
				{
					// The account whose name matches the sync slave ID is the sync link, not a
					// staff account, so it is left out of the grid. An empty ID excludes nothing.
					string syncSlaveId = ftpServer.ConfigSyncSlaveID;
					foreach (RoboFTPServer.RSUserConfig user in ftpServer.Users)
					{
						//don't add existing slave
						if (syncSlaveId.Length == 0 || syncSlaveId != user.Name)
						{
							//check for user in both FTP and SFTP - add them together
							if (sftpUserNames.Contains(user.Name))
							{
								AddUserRow(user, 1, 1);
							}
							else
							{
								AddUserRow(user, 1, 0);
							}
						}
					}

					//only sftp users - add them 
					foreach (RoboFTPServer.RSUserConfig user in sftpServer.Users)
					{
						//don't add existing slave
						if (syncSlaveId.Length == 0 || syncSlaveId != user.Name)
						{
							if (!ftpUserNames.Contains(user.Name))
							{
								AddUserRow(user, 0, 1);
							}
						}
					}
				}
				// Clearing the selection after a reload keeps the grid from silently selecting its
				// first row, which would leave the buttons out of step.
				if (dataGridViewUsers.RowCount != 0)
				{
					dataGridViewUsers.CurrentCell = null;
					dataGridViewUsers.ClearSelection();
					buttonEdit.Enabled = false;
					buttonRemove.Enabled = false;
				}
				// The name column is marked NotSortable, so users cannot sort by clicking the
				// header. The code sorts it here instead.
				dataGridViewUsers.Sort(ColumnUserName, ListSortDirection.Ascending);
			}
			catch (Exception exception)
			{
				Program.HandleException(exception, "Could not load users.");
			}
		}

		/// <summary>
		/// Add a user row to the grid view.
		/// </summary>
		/// <param name="user"></param>
		private void AddUserRow(RoboFTPServer.RSUserConfig user, int FTPFound, int SFTPFound)
		{
			// The two flags land in the FTP and SFTP checkbox columns, where 1 shows as ticked and
			// 0 as unticked.
			int index = dataGridViewUsers.Rows.Add(user.Name, FTPFound, SFTPFound);

			// if the user is locked out, or the expiration date is past, shade the row
			if (user.LockedOut || user.ExpirationDate.Length > 0 && Convert.ToDateTime(user.ExpirationDate) <= DateTime.Now)
			{
				dataGridViewUsers.Rows[index].DefaultCellStyle.BackColor = Color.LightGray;
			}
		}

		/// <summary>
		/// Adding a new user.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonNew_Click(object sender, EventArgs e)
		{
			DialogResult dialogResult;
			//create a new instance of UserSettings (parameter value are not taking into account for a new user)
			UserSettings userSettings = new UserSettings(0, 0);
			userSettings.StartPosition = FormStartPosition.CenterParent;
			dialogResult = Program.ShowDialog(userSettings);
			if (dialogResult == DialogResult.OK)
			{
				if (userSettings.ServerType == FTP_ONLY)  //FTP-only user
				{
					AddUserRow(userSettings.CRSUserConfig, 1, 0);
				}
				if (userSettings.ServerType == SFTP_ONLY)  //SFTP-only user
				{
					AddUserRow(userSettings.CRSUserConfig, 0, 1);
				}
				if (userSettings.ServerType == BOTH)  //FTP and SFTP user
				{
					AddUserRow(userSettings.CRSUserConfig, 1, 1);
				}
				if (dataGridViewUsers.RowCount != 0)
				{
					dataGridViewUsers.CurrentCell = null;
					dataGridViewUsers.ClearSelection();
					buttonEdit.Enabled = false;
					buttonRemove.Enabled = false;
				}
				dataGridViewUsers.Sort(ColumnUserName, ListSortDirection.Ascending);
			}
		}

		/// <summary>
		/// Edit users.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonEdit_Click(object sender, EventArgs e)
		{
			try
			{
				DialogResult dialogResult;
				int i, rowIndex;
				int ftpServerIndex  = 0;
				int sftpServerIndex = 0;
				// The grid's DoubleClick event also calls this handler, so it can run with no
				// current row.
				if (dataGridViewUsers.CurrentRow == null) return;
				rowIndex = dataGridViewUsers.CurrentRow.Index;
				string searchValue = dataGridViewUsers.Rows[rowIndex].Cells[0].Value.ToString();
				RoboFTPServer.RSGlobalConfig rsGlobalConfig = new RoboFTPServer.RSGlobalConfig();
				RoboFTPServer.RSServerConfig ftpServer, sftpServer;
				ftpServer	= (RoboFTPServer.RSServerConfig)rsGlobalConfig.Servers[1];
				sftpServer	= (RoboFTPServer.RSServerConfig)rsGlobalConfig.Servers[2];

				// The user collections are indexed from 1 to Count. If a name matches more than
				// once, the last match wins. If it never matches, the index stays 0.
				for (i = 1; i <= ftpServer.Users.Count; i++)
				{
					if (ftpServer.Users[i].Name == searchValue)
					{
						ftpServerIndex = i;
					}
				}
				for (i = 1; i <= sftpServer.Users.Count; i++)
				{
					if (sftpServer.Users[i].Name == searchValue)
					{
						sftpServerIndex = i;
					}
				}
				UserSettings userSettings = new UserSettings(ftpServerIndex, sftpServerIndex);
				userSettings.StartPosition = FormStartPosition.CenterParent;
				dialogResult = Program.ShowDialog(userSettings);
				if (dialogResult == DialogResult.OK)
				{
					dataGridViewUsers.Rows[rowIndex].Cells[0].Value = userSettings.UserName;
					if (userSettings.ServerType == FTP_ONLY) // FTP
					{
						dataGridViewUsers.Rows[rowIndex].Cells[1].Value = 1;
						dataGridViewUsers.Rows[rowIndex].Cells[2].Value = 0;
					}
					if (userSettings.ServerType == SFTP_ONLY) // SFTP
					{
						dataGridViewUsers.Rows[rowIndex].Cells[1].Value = 0;
						dataGridViewUsers.Rows[rowIndex].Cells[2].Value = 1;
					}
					if (userSettings.ServerType == BOTH) // Both
					{
						dataGridViewUsers.Rows[rowIndex].Cells[1].Value = 1;
						dataGridViewUsers.Rows[rowIndex].Cells[2].Value = 1;
					}
					// if the user is locked out, or the expiration date is past, shade the row
					if (userSettings.CRSUserConfig.LockedOut || userSettings.CRSUserConfig.ExpirationDate.Length > 0 && Convert.ToDateTime(userSettings.CRSUserConfig.ExpirationDate) <= DateTime.Now)
					{
						dataGridViewUsers.Rows[rowIndex].DefaultCellStyle.BackColor = Color.LightGray;
					}
					else
					{
						// The row may have been shaded before the edit, so an account that is now
						// active must have its normal colour restored.
						dataGridViewUsers.Rows[rowIndex].DefaultCellStyle.BackColor = SystemColors.Window;
					}
					if (dataGridViewUsers.RowCount != 0)
					{
						dataGridViewUsers.CurrentCell = null;
						dataGridViewUsers.ClearSelection();
						buttonEdit.Enabled = false;
						buttonRemove.Enabled = false;
					}
				}
			}
			catch (Exception exception)
			{
				Program.HandleException(exception, "Could not load user data.");
			}
		}

		//Remove user or Group from grid

		/// <summary>
		/// Remove user.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonRemove_Click(object sender, EventArgs e)
		{
			try
			{
				DialogResult dialogResult = MessageBoxEx.Show(this, "Are you sure you want to delete the selected user?", "User Administration", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (dialogResult == DialogResult.No)
				{
					return;
				}

				int i, index = dataGridViewUsers.CurrentRow.Index;
				string searchValue = dataGridViewUsers.Rows[index].Cells[0].Value.ToString();
				RoboFTPServer.RSGlobalConfig rsGlobalConfig = new RoboFTPServer.RSGlobalConfig();
				RoboFTPServer.RSServerConfig ftpServer, sftpServer;
				ftpServer	= (RoboFTPServer.RSServerConfig)rsGlobalConfig.Servers[1];
				sftpServer	= (RoboFTPServer.RSServerConfig)rsGlobalConfig.Servers[2];

				if (ftpServer.Users.Count != 0)
				{
					for (i = 1; i <= ftpServer.Users.Count; i++)
					{
						if (ftpServer.Users[i].Name == searchValue)
						{
							// Each service is saved as soon as a match is removed, so the FTP and
							// SFTP configs are written separately.
							ftpServer.Users.Remove(i);
							ftpServer.SaveConfig();
						}
					}
				}
				if (sftpServer.Users.Count != 0)
				{
					for (i = 1; i <= sftpServer.Users.Count; i++)
					{
						if (sftpServer.Users[i].Name == searchValue)
						{
							sftpServer.Users.Remove(i);
							sftpServer.SaveConfig();
						}
					}
				}
				// The grid row is removed only after both configs have been updated. If either
				// update throws, the row stays.
				dataGridViewUsers.Rows.RemoveAt(index);
				dataGridViewUsers.Sort(ColumnUserName, ListSortDirection.Ascending);

				// if we changed our config (we did) and we're on a slave,
				// we need to push it over to the master immediately. Otherwise,
				// if we're waiting for another change, we could overwrite our
				// change before it gets synced.
				Administration.Sync();
			}
			catch (Exception exception)
			{
				Program.HandleException(exception, "Could not get user data.");
			}
		}

		private void tabControlUsers_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// Update Users User Administration list on F5 press
			if (e.KeyCode == Keys.F5)
			{
				// F5 reloads the grid from the server configs, which throws away any local-only
				// row state.
				this.LoadUserSettings();
			}
		}
	}
}
