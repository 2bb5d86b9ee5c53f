/*
 * Provides a WinForms tab where the user picks a direct connection or dial-up networking, and
 * stores that choice through an IConfigManager narrowed to its "FTP" path. The constructor builds
 * the controls, asks the Windows RAS API for dial-up phonebook entries to fill the computer list,
 * then calls LoadSettings to copy stored values into the fields. The CheckedChanged handlers
 * enable or disable the dial-up fields, and the phone, user and password fields are also gated by
 * the options checkbox. Callers write the form back with set_ConnectionTab, or delete the stored
 * values and reload with reset_ConnectionTab.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

//	The ConnectionTab class.
//	------------------------
//
//	This class contains controls that allow the user to specify dial-up
//	networking information (user name, password, loaction of modem, etc)
//	or choose a direct connection instead.
//
namespace FenvaRen
{
	public class ConnectionTab : UserControl
	{
		/// <summary>
		/// Fixed string lengths in RASENTRYNAME; each gets one extra character for the terminating
		/// null.
		/// </summary>
		private const int MAX_PATH = 260;
		private const int RAS_MaxEntryName = 256;

		/// <summary>
		/// With a null phonebook pointer the default phonebook is read; on return lpcb holds the
		/// buffer size in bytes and lpcEntries the entry count, and the return code is not checked.
		/// </summary>
		[DllImport("rasapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern uint RasEnumEntries(IntPtr reserved, IntPtr lpszPhonebook, [In, Out] RASENTRYNAME[] lprasentryname, ref int lpcb, ref int lpcEntries);

		private RadioButton DirectConnect_radioButton;
		private RadioButton DialUp_radioButton;
		private GroupBox groupBox1;
		private ComboBox ComputerName_comboBox;
		private CheckBox DialnetOptions_checkBox;
		private TextBox PhoneNumber_textBox;
		private TextBox UserName_textBox;
		private TextBox Password_textBox;
		private Label label4;
		private Label label3;
		private Label label2;
		private Label label1;
		private Label label5;

		public HelpProvider RoboHelp;
		private CheckBox ShowTyping_Checkbox;
		private NumericUpDown ConnectTimeout_numericUpDown;

		/// <summary>
		/// Copies of the values LoadSettings put into the fields, used only to decide whether the
		/// options checkbox starts checked.
		/// </summary>
		string strPhoneNumber;
		string strUserName;
		string strPassword;
		string strProgramTitle;
		bool bAllowShowTyping;

		/// <summary>
		/// The "FTP" child of the manager passed to the constructor; every read, write and delete
		/// in this class goes through it.
		/// </summary>
		private IConfigManager m_FTPRegistry;
		private System.ComponentModel.Container components;

		//============================================================
		//#Internal structure...
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct RASENTRYNAME {

			/// <summary>
			/// Must be set to the struct size in every element before calling RasEnumEntries.
			/// </summary>
			public int dwSize;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxEntryName + 1)]
			public string szEntryName;

			public int dwFlags;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH + 1)]
			public string szPhonebook;

		} // private struct RASENTRYNAME

		// Constructor 
		public ConnectionTab(IConfigManager registry, string ProgramTitle)
		{
			InitializeComponent();
			m_FTPRegistry = registry.DescendPath("FTP", true);
			strProgramTitle = ProgramTitle;

			// Joined by plain concatenation, so InstallDir has to end with a path separator.
			RoboHelp.HelpNamespace = m_FTPRegistry.InstallDir + @"Robo-FTP.chm";

			//======= Enumerate dial-up entries =========
			var dwCB = Marshal.SizeOf(typeof(RASENTRYNAME));
			var dwEntries = 0;
			// try to enumerate Dial-up connections
			// NT and Win98 will fail with ERROR_BUFFER_TOO_SMALL (0x8010) -
			// windows 2000 will fail because only administrators can get connections
			var rasEntryNames = new RASENTRYNAME[1];
			rasEntryNames[0].dwSize = Marshal.SizeOf(typeof(RASENTRYNAME));

			// If there are several entries this call does not fill the buffer but updates dwCB and
			// dwEntries to the required size and count.
			RasEnumEntries(IntPtr.Zero, IntPtr.Zero, rasEntryNames, ref dwCB, ref dwEntries);
			// With no dial-up entries, or when enumeration is refused, the combo box stays empty
			// and only the stored settings are loaded.
			if (dwEntries == 0)
			{
				LoadSettings();
				return;
			}

			// now that we have a count, allocate an array of RASENTRYNAMEs and enumerate
			var strArray = new string[dwEntries];
			// The second buffer is sized from the count, and dwCB still holds the byte size
			// reported by the first call.
			rasEntryNames = new RASENTRYNAME[dwEntries];
			for (int i = 0; i < dwEntries; i++)
				rasEntryNames[i].dwSize = Marshal.SizeOf(typeof(RASENTRYNAME));

			RasEnumEntries(IntPtr.Zero, IntPtr.Zero, rasEntryNames, ref dwCB, ref dwEntries);

			// now add them to the combo box
			for (int i = 0; i < dwEntries; i++)
			{
				strArray[i] = rasEntryNames[i].szEntryName;
				ComputerName_comboBox.Items.Add(strArray[i]);
				// The first entry is preselected; in dial-up mode LoadSettings then sets the text
				// to the stored name.
				if (i == 0)
					ComputerName_comboBox.SelectedItem = strArray[i];
			}
			LoadSettings();
		} //ConnectionTab() - CTOR


		//============================================================
		// Load saved connection settings from registry
		private void LoadSettings()
		{
			// A missing UsingDUN value reads as false, so the tab falls back to direct mode.
			DialUp_radioButton.Checked = m_FTPRegistry.Read("UsingDUN", false);
			DirectConnect_radioButton.Checked = !DialUp_radioButton.Checked;

			if (DialUp_radioButton.Checked)
			{
				// Reset before ReadPassword overwrites it through its out parameter.
				bAllowShowTyping = false;
				ComputerName_comboBox.Text = m_FTPRegistry.Read("DefaultComputerName", "");
				PhoneNumber_textBox.Text = m_FTPRegistry.Read("DefaultPhoneNumber", "");
				strPhoneNumber = PhoneNumber_textBox.Text;
				UserName_textBox.Text = m_FTPRegistry.Read("DefaultUserID", "");
				strUserName = UserName_textBox.Text;
				string myPassword = m_FTPRegistry.ReadPassword("", "DefaultPassword", out bAllowShowTyping);
				// The mask follows the current state of the show-password checkbox: '\0' shows
				// plain text, '*' masks it.
				Password_textBox.PasswordChar = ShowTyping_Checkbox.Checked ? '\0' : '*';
				Password_textBox.Text = myPassword;
				strPassword = Password_textBox.Text;
				// The control accepts 0 to 9999; a stored value outside that range makes the Value
				// setter throw.
				ConnectTimeout_numericUpDown.Value = m_FTPRegistry.Read("ConnectTimeout", 60);

				// Any stored non-empty field checks the options box, e.g. only a user name stored
				// still checks it and enables the phone, user and password fields.
				if (strPhoneNumber != "" || strUserName != "" || strPassword != "")
					DialnetOptions_checkBox.Checked = true;
				else
					DialnetOptions_checkBox.Checked = false;
			}

		} //LoadSettings()

		//============================================================
		//============================================================
		// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		} //Dispose()

		/// <summary>
		/// All dial-up controls start disabled and the direct button checked, so the tab shows
		/// direct mode until LoadSettings runs.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ConnectionTab));
			this.DirectConnect_radioButton = new System.Windows.Forms.RadioButton();
			this.DialUp_radioButton = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.ShowTyping_Checkbox = new System.Windows.Forms.CheckBox();
			this.ConnectTimeout_numericUpDown = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.Password_textBox = new System.Windows.Forms.TextBox();
			this.UserName_textBox = new System.Windows.Forms.TextBox();
			this.PhoneNumber_textBox = new System.Windows.Forms.TextBox();
			this.DialnetOptions_checkBox = new System.Windows.Forms.CheckBox();
			this.ComputerName_comboBox = new System.Windows.Forms.ComboBox();
			this.RoboHelp = new System.Windows.Forms.HelpProvider();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ConnectTimeout_numericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// DirectConnect_radioButton
			// 
			this.DirectConnect_radioButton.Checked = true;
			this.RoboHelp.SetHelpKeyword(this.DirectConnect_radioButton, "Cfg_Connection_Use_Direct_Connection.htm");
			this.RoboHelp.SetHelpNavigator(this.DirectConnect_radioButton, System.Windows.Forms.HelpNavigator.Topic);
			this.RoboHelp.SetHelpString(this.DirectConnect_radioButton, "Connection: Use Direct Connection - Select this control if you have a direct (con" +
		"stant) Internet connection via a local area network, DSL or cable modem.");
			this.DirectConnect_radioButton.Location = new System.Drawing.Point(20, 10);
			this.DirectConnect_radioButton.Margin = new System.Windows.Forms.Padding(4);
			this.DirectConnect_radioButton.Name = "DirectConnect_radioButton";
			this.RoboHelp.SetShowHelp(this.DirectConnect_radioButton, true);
			this.DirectConnect_radioButton.Size = new System.Drawing.Size(420, 40);
			this.DirectConnect_radioButton.TabIndex = 0;
			this.DirectConnect_radioButton.TabStop = true;
			this.DirectConnect_radioButton.Text = "Use Direct Connection (LAN, DSL, cable modem)";
			this.DirectConnect_radioButton.CheckedChanged += new System.EventHandler(this.DirectConnect_CheckedChanged);
			// 
			// DialUp_radioButton
			// 
			this.RoboHelp.SetHelpKeyword(this.DialUp_radioButton, "Cfg_Connection_Dial_Up_Networking.htm");
			this.RoboHelp.SetHelpNavigator(this.DialUp_radioButton, System.Windows.Forms.HelpNavigator.Topic);
			this.RoboHelp.SetHelpString(this.DialUp_radioButton, resources.GetString("DialUp_radioButton.HelpString"));
			this.DialUp_radioButton.Location = new System.Drawing.Point(20, 60);
			this.DialUp_radioButton.Margin = new System.Windows.Forms.Padding(4);
			this.DialUp_radioButton.Name = "DialUp_radioButton";
			this.RoboHelp.SetShowHelp(this.DialUp_radioButton, true);
			this.DialUp_radioButton.Size = new System.Drawing.Size(420, 40);
			this.DialUp_radioButton.TabIndex = 1;
			this.DialUp_radioButton.Text = "Use Dial-Up Networking";
			this.DialUp_radioButton.CheckedChanged += new System.EventHandler(this.DialUp_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.ShowTyping_Checkbox);
			this.groupBox1.Controls.Add(this.ConnectTimeout_numericUpDown);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.Password_textBox);
			this.groupBox1.Controls.Add(this.UserName_textBox);
			this.groupBox1.Controls.Add(this.PhoneNumber_textBox);
			this.groupBox1.Controls.Add(this.DialnetOptions_checkBox);
			this.groupBox1.Controls.Add(this.ComputerName_comboBox);
			this.groupBox1.Location = new System.Drawing.Point(20, 90);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
			this.groupBox1.Size = new System.Drawing.Size(335, 259);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			// 
			// ShowTyping_Checkbox
			// 
			this.ShowTyping_Checkbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ShowTyping_Checkbox.AutoSize = true;
			this.ShowTyping_Checkbox.Enabled = false;
			this.ShowTyping_Checkbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ShowTyping_Checkbox.Location = new System.Drawing.Point(236, 200);
			this.ShowTyping_Checkbox.Name = "ShowTyping_Checkbox";
			this.ShowTyping_Checkbox.Size = new System.Drawing.Size(79, 14);
			this.ShowTyping_Checkbox.TabIndex = 16;
			this.ShowTyping_Checkbox.Text = "Show Password";
			this.ShowTyping_Checkbox.UseVisualStyleBackColor = true;
			this.ShowTyping_Checkbox.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// ConnectTimeout_numericUpDown
			// 
			this.ConnectTimeout_numericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ConnectTimeout_numericUpDown.Enabled = false;
			this.RoboHelp.SetHelpKeyword(this.ConnectTimeout_numericUpDown, "Cfg_Connection_Connect_Time_out_.htm");
			this.RoboHelp.SetHelpNavigator(this.ConnectTimeout_numericUpDown, System.Windows.Forms.HelpNavigator.Topic);
			this.RoboHelp.SetHelpString(this.ConnectTimeout_numericUpDown, resources.GetString("ConnectTimeout_numericUpDown.HelpString"));
			this.ConnectTimeout_numericUpDown.Location = new System.Drawing.Point(145, 196);
			this.ConnectTimeout_numericUpDown.Margin = new System.Windows.Forms.Padding(4);
			this.ConnectTimeout_numericUpDown.Maximum = new decimal(new int[] {
			9999,
			0,
			0,
			0});
			this.ConnectTimeout_numericUpDown.Name = "ConnectTimeout_numericUpDown";
			this.RoboHelp.SetShowHelp(this.ConnectTimeout_numericUpDown, true);
			this.ConnectTimeout_numericUpDown.Size = new System.Drawing.Size(62, 20);
			this.ConnectTimeout_numericUpDown.TabIndex = 3;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Enabled = false;
			this.label5.Location = new System.Drawing.Point(17, 203);
			this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(94, 13);
			this.label5.TabIndex = 15;
			this.label5.Text = "Connect Time-out:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Enabled = false;
			this.label4.Location = new System.Drawing.Point(17, 176);
			this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 13);
			this.label4.TabIndex = 14;
			this.label4.Text = "Password:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Enabled = false;
			this.label3.Location = new System.Drawing.Point(17, 148);
			this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(63, 13);
			this.label3.TabIndex = 13;
			this.label3.Text = "User Name:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Enabled = false;
			this.label2.Location = new System.Drawing.Point(17, 120);
			this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(81, 13);
			this.label2.TabIndex = 12;
			this.label2.Text = "Phone Number:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Enabled = false;
			this.label1.Location = new System.Drawing.Point(16, 26);
			this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(123, 13);
			this.label1.TabIndex = 11;
			this.label1.Text = "Default Computer Name:";
			// 
			// Password_textBox
			// 
			this.Password_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.Password_textBox.Enabled = false;
			this.RoboHelp.SetHelpKeyword(this.Password_textBox, "Cfg_Connection_Password.htm");
			this.RoboHelp.SetHelpNavigator(this.Password_textBox, System.Windows.Forms.HelpNavigator.Topic);
			this.RoboHelp.SetHelpString(this.Password_textBox, resources.GetString("Password_textBox.HelpString"));
			this.Password_textBox.Location = new System.Drawing.Point(145, 173);
			this.Password_textBox.Margin = new System.Windows.Forms.Padding(4);
			this.Password_textBox.Name = "Password_textBox";
			this.Password_textBox.PasswordChar = '*';
			this.RoboHelp.SetShowHelp(this.Password_textBox, true);
			this.Password_textBox.Size = new System.Drawing.Size(179, 20);
			this.Password_textBox.TabIndex = 8;
			// 
			// UserName_textBox
			// 
			this.UserName_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.UserName_textBox.Enabled = false;
			this.RoboHelp.SetHelpKeyword(this.UserName_textBox, "Cfg_Connection_User_Name.htm");
			this.RoboHelp.SetHelpNavigator(this.UserName_textBox, System.Windows.Forms.HelpNavigator.Topic);
			this.RoboHelp.SetHelpString(this.UserName_textBox, resources.GetString("UserName_textBox.HelpString"));
			this.UserName_textBox.Location = new System.Drawing.Point(145, 145);
			this.UserName_textBox.Margin = new System.Windows.Forms.Padding(4);
			this.UserName_textBox.Name = "UserName_textBox";
			this.RoboHelp.SetShowHelp(this.UserName_textBox, true);
			this.UserName_textBox.Size = new System.Drawing.Size(179, 20);
			this.UserName_textBox.TabIndex = 6;
			// 
			// PhoneNumber_textBox
			// 
			this.PhoneNumber_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.PhoneNumber_textBox.Enabled = false;
			this.RoboHelp.SetHelpKeyword(this.PhoneNumber_textBox, "Cfg_Connection_Phone_Number.htm");
			this.RoboHelp.SetHelpNavigator(this.PhoneNumber_textBox, System.Windows.Forms.HelpNavigator.Topic);
			this.RoboHelp.SetHelpString(this.PhoneNumber_textBox, resources.GetString("PhoneNumber_textBox.HelpString"));
			this.PhoneNumber_textBox.Location = new System.Drawing.Point(145, 117);
			this.PhoneNumber_textBox.Margin = new System.Windows.Forms.Padding(4);
			this.PhoneNumber_textBox.Name = "PhoneNumber_textBox";
			this.RoboHelp.SetShowHelp(this.PhoneNumber_textBox, true);
			this.PhoneNumber_textBox.Size = new System.Drawing.Size(179, 20);
			this.PhoneNumber_textBox.TabIndex = 4;
			// 
			// DialnetOptions_checkBox
			// 
			this.DialnetOptions_checkBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.DialnetOptions_checkBox.Enabled = false;
			this.RoboHelp.SetHelpKeyword(this.DialnetOptions_checkBox, "Cfg_Connection_Override_Defaults.htm");
			this.RoboHelp.SetHelpNavigator(this.DialnetOptions_checkBox, System.Windows.Forms.HelpNavigator.Topic);
			this.RoboHelp.SetHelpString(this.DialnetOptions_checkBox, resources.GetString("DialnetOptions_checkBox.HelpString"));
			this.DialnetOptions_checkBox.Location = new System.Drawing.Point(20, 79);
			this.DialnetOptions_checkBox.Margin = new System.Windows.Forms.Padding(4);
			this.DialnetOptions_checkBox.Name = "DialnetOptions_checkBox";
			this.RoboHelp.SetShowHelp(this.DialnetOptions_checkBox, true);
			this.DialnetOptions_checkBox.Size = new System.Drawing.Size(304, 30);
			this.DialnetOptions_checkBox.TabIndex = 2;
			this.DialnetOptions_checkBox.Text = "Set Default DIALNET Options";
			this.DialnetOptions_checkBox.CheckedChanged += new System.EventHandler(this.DialnetOptions_CheckedChanged);
			// 
			// ComputerName_comboBox
			// 
			this.ComputerName_comboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.ComputerName_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComputerName_comboBox.Enabled = false;
			this.RoboHelp.SetHelpKeyword(this.ComputerName_comboBox, "Cfg_Connection_Default_Computer_Name.htm");
			this.RoboHelp.SetHelpNavigator(this.ComputerName_comboBox, System.Windows.Forms.HelpNavigator.Topic);
			this.RoboHelp.SetHelpString(this.ComputerName_comboBox, "Connection: Default Computer Name - Select the desired computer name that you wi" +
		"sh Robo-FTP to use as the default computer name to dial when using the DIALNET s" +
		"cript command.");
			this.ComputerName_comboBox.Location = new System.Drawing.Point(20, 50);
			this.ComputerName_comboBox.Margin = new System.Windows.Forms.Padding(4);
			this.ComputerName_comboBox.Name = "ComputerName_comboBox";
			this.RoboHelp.SetShowHelp(this.ComputerName_comboBox, true);
			this.ComputerName_comboBox.Size = new System.Drawing.Size(304, 21);
			this.ComputerName_comboBox.TabIndex = 1;
			// 
			// RoboHelp
			// 
			this.RoboHelp.HelpNamespace = "";
			// 
			// ConnectionTab
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.DialUp_radioButton);
			this.Controls.Add(this.DirectConnect_radioButton);
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "ConnectionTab";
			this.Size = new System.Drawing.Size(372, 365);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ConnectTimeout_numericUpDown)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Only enables controls and does not read the sender's state; disabling is left to
		/// DirectConnect_CheckedChanged.
		/// </summary>
		private void DialUp_CheckedChanged(object sender, System.EventArgs e)
		{
			ComputerName_comboBox.Enabled = true;
			DialnetOptions_checkBox.Enabled = true;
			ConnectTimeout_numericUpDown.Enabled = true;
			label1.Enabled = true;
			label5.Enabled = true;

			if (DialnetOptions_checkBox.Checked)
			{
				PhoneNumber_textBox.Enabled = true;
				UserName_textBox.Enabled = true;
				Password_textBox.Enabled = true;
				ShowTyping_Checkbox.Enabled = true;
				label2.Enabled = true;
				label3.Enabled = true;
				label4.Enabled = true;
			}
		}

		/// <summary>
		/// Toggles the phone, user and password fields, their labels and the show-password box
		/// together with the options checkbox.
		/// </summary>
		private void DialnetOptions_CheckedChanged(object sender, System.EventArgs e)
		{
			if (DialnetOptions_checkBox.Checked)
			{
				PhoneNumber_textBox.Enabled = true;
				UserName_textBox.Enabled = true;
				Password_textBox.Enabled = true;
				ShowTyping_Checkbox.Enabled = true;
				label2.Enabled = true;
				label3.Enabled = true;
				label4.Enabled = true;
			}

			if (!DialnetOptions_checkBox.Checked)
			{
				PhoneNumber_textBox.Enabled = false;
				UserName_textBox.Enabled = false;
				Password_textBox.Enabled = false;
				ShowTyping_Checkbox.Enabled = false;
				label2.Enabled = false;
				label3.Enabled = false;
				label4.Enabled = false;
			}
		}

		/// <summary>
		/// Disables every dial-up control, including those gated by the options checkbox.
		/// </summary>
		private void DirectConnect_CheckedChanged(object sender, System.EventArgs e)
		{
			ComputerName_comboBox.Enabled = false;
			DialnetOptions_checkBox.Enabled = false;
			ConnectTimeout_numericUpDown.Enabled = false;
			label1.Enabled = false;
			label5.Enabled = false;
			ShowTyping_Checkbox.Enabled = false;

			PhoneNumber_textBox.Enabled = false;
			UserName_textBox.Enabled = false;
			Password_textBox.Enabled = false;
			label2.Enabled = false;
			label3.Enabled = false;
			label4.Enabled = false;
		}


		public void reset_ConnectionTab()
		{
			DialogResult result = MessageBox.Show(this, "Delete settings from current scope and retrieve defaults?\r\nThis action cannot be undone.",
				strProgramTitle, MessageBoxButtons.OKCancel);
			if (result == DialogResult.OK)
			{
				m_FTPRegistry.DeleteSetting("UsingDUN");
				m_FTPRegistry.DeleteSetting("DefaultComputerName");
				m_FTPRegistry.DeleteSetting("DefaultPhoneNumber");
				m_FTPRegistry.DeleteSetting("DefaultUserID");
				m_FTPRegistry.DeleteSetting("DefaultPassword");
				m_FTPRegistry.DeleteSetting("ConnectTimeout");
			}

			// Runs even when the user cancels, so Cancel discards unsaved edits and shows the
			// stored values again.
			LoadSettings();
		}

		public void set_ConnectionTab()
		{
			// Direct mode blanks the stored dial-up values but still saves the timeout.
			if (DirectConnect_radioButton.Checked)
			{
				m_FTPRegistry.Write("DefaultPhoneNumber", "");
				m_FTPRegistry.Write("DefaultUserID", "");
				m_FTPRegistry.WritePassword("", "DefaultPassword", "");
				m_FTPRegistry.Write("DefaultComputerName", "");
				m_FTPRegistry.Write("ConnectTimeout", ConnectTimeout_numericUpDown.Value);
				m_FTPRegistry.Write("UsingDUN", false);
				return;
			}

			m_FTPRegistry.Write("DefaultPhoneNumber", PhoneNumber_textBox.Text);
			m_FTPRegistry.Write("DefaultUserID", UserName_textBox.Text);
			// The user name is passed along with the password; direct mode passes an empty name.
			m_FTPRegistry.WritePassword(UserName_textBox.Text, "DefaultPassword", Password_textBox.Text);
			m_FTPRegistry.Write("UsingDUN", true);
			// SelectedItem is null when no dial-up entries were found, and then an empty name is
			// stored.
			m_FTPRegistry.Write("DefaultComputerName", ComputerName_comboBox.SelectedItem != null ? ComputerName_comboBox.SelectedItem.ToString() : "");
			m_FTPRegistry.Write("ConnectTimeout", ConnectTimeout_numericUpDown.Value);
		}

		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			if (ShowTyping_Checkbox.Checked)
			{
				// Clears the text box undo buffer before the password is shown in plain text.
				Password_textBox.ClearUndo();
				Password_textBox.PasswordChar = '\0';
			}
			else
			{
				Password_textBox.PasswordChar = '*';
			}
		}
	} //#ConnectionTab: class
} //#FenvaRen: namespace;
