/*
 * Shows the site names stored under the FTPServers configuration section in a sorted list box and
 * lets the user add, edit or delete them. Add, Edit and double-click open a SiteSettingsForm over
 * the shared IConfigManager, passing an empty name for a new site or the selected name for an
 * existing one. Delete removes that site's key after a Yes/No prompt. After a dialog returns OK or
 * a delete succeeds, ResetList reloads the list from the configuration instead of editing the list
 * box in place.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenvaRen
{
	/// <summary>
	/// ManageSitesTab provides a form for administering the FTP sites listed in REgistry
	/// </summary>
	public class ManageSitesTab : UserControl
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ListBox listBoxAdminSites;
		private System.Windows.Forms.Button Add_button;
		private System.Windows.Forms.Button Edit_button;
		private System.Windows.Forms.Button Delete_button;
		private System.ComponentModel.Container components = null;

		private IConfigManager m_Registry;
		public HelpProvider LorbetorHelp;
		private String strProgramTitle;

		public ManageSitesTab(IConfigManager registry, String ProgramTitle)
		{
			// InitializeComponent must run first, because it creates LorbetorHelp and the controls
			// that the lines below and ResetList use.
			InitializeComponent();

			// save registry settin gin a class variable
			m_Registry = registry;
			strProgramTitle = ProgramTitle;

			// The file name is appended directly to InstallDir, so no path separator is added
			// here.
			LorbetorHelp.HelpNamespace = m_Registry.InstallDir + "Lorbetor-FTP.chm";

			ResetList();
		}

		/// <summary>
		/// refresh the list of sites
		/// </summary>
		public void ResetList()
		{
			// Clearing the list drops any selection, so Edit and Delete stay disabled until a
			// selection change enables them again.
			Edit_button.Enabled = false;
			Delete_button.Enabled = false;

			listBoxAdminSites.Items.Clear();
			String[] sites = m_Registry.GetItems("FTPServers");
			foreach (String S in sites)
			{
				// Null or empty entries from GetItems are skipped, so a blank name never appears
				// as a selectable site.
				if (null != S)
				{
					if (S != "")
					{
						listBoxAdminSites.Items.Add(S);
					}
				}
			}

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.Delete_button = new System.Windows.Forms.Button();
			this.Edit_button = new System.Windows.Forms.Button();
			this.Add_button = new System.Windows.Forms.Button();
			this.listBoxAdminSites = new System.Windows.Forms.ListBox();
			this.LorbetorHelp = new System.Windows.Forms.HelpProvider();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.Delete_button);
			this.groupBox1.Controls.Add(this.Edit_button);
			this.groupBox1.Controls.Add(this.Add_button);
			this.groupBox1.Controls.Add(this.listBoxAdminSites);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(313, 378);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Sites Presently Defined";
			// 
			// Delete_button
			// 
			this.Delete_button.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.Delete_button.Enabled = false;
			this.LorbetorHelp.SetHelpKeyword(this.Delete_button, "Cfg_Manage_Sites_Delete.htm");
			this.LorbetorHelp.SetHelpNavigator(this.Delete_button, System.Windows.Forms.HelpNavigator.Topic);
			this.LorbetorHelp.SetHelpString(this.Delete_button, "Manage Sites: Delete - Click this button if you wish to delete an existing site fr" +
        "om Lorbetor-FTP’s preconfigured site list.");
			this.Delete_button.Location = new System.Drawing.Point(219, 99);
			this.Delete_button.Name = "Delete_button";
			this.LorbetorHelp.SetShowHelp(this.Delete_button, true);
			this.Delete_button.Size = new System.Drawing.Size(88, 24);
			this.Delete_button.TabIndex = 3;
			this.Delete_button.Text = "Delete";
			this.Delete_button.Click += new System.EventHandler(this.Delete_button_Click);
			// 
			// Edit_button
			// 
			this.Edit_button.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.Edit_button.Enabled = false;
			this.LorbetorHelp.SetHelpKeyword(this.Edit_button, "Cfg_Manage_Sites_Edit.htm");
			this.LorbetorHelp.SetHelpNavigator(this.Edit_button, System.Windows.Forms.HelpNavigator.Topic);
			this.LorbetorHelp.SetHelpString(this.Edit_button, "Manage Sites: Edit - Click this button if you wish to edit an existing site in Rob" +
        "o-FTP’s preconfigured site list.");
			this.Edit_button.Location = new System.Drawing.Point(219, 59);
			this.Edit_button.Name = "Edit_button";
			this.LorbetorHelp.SetShowHelp(this.Edit_button, true);
			this.Edit_button.Size = new System.Drawing.Size(88, 24);
			this.Edit_button.TabIndex = 2;
			this.Edit_button.Text = "Edit";
			this.Edit_button.Click += new System.EventHandler(this.Edit_button_Click);
			// 
			// Add_button
			// 
			this.Add_button.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.LorbetorHelp.SetHelpKeyword(this.Add_button, "Cfg_Manage_Sites_Add.htm");
			this.LorbetorHelp.SetHelpNavigator(this.Add_button, System.Windows.Forms.HelpNavigator.Topic);
			this.LorbetorHelp.SetHelpString(this.Add_button, "Manage Sites: Add - Click this button if you wish to add a new site to Lorbetor-FTP’s p" +
        "reconfigured site list.");
			this.Add_button.Location = new System.Drawing.Point(219, 19);
			this.Add_button.Name = "Add_button";
			this.LorbetorHelp.SetShowHelp(this.Add_button, true);
			this.Add_button.Size = new System.Drawing.Size(88, 24);
			this.Add_button.TabIndex = 1;
			this.Add_button.Text = "Add";
			this.Add_button.Click += new System.EventHandler(this.Add_button_Click);
			// 
			// listBoxAdminSites
			// 
			this.listBoxAdminSites.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
			this.LorbetorHelp.SetHelpKeyword(this.listBoxAdminSites, "Cfg_Servers_Manage_Servers_Window.htm");
			this.LorbetorHelp.SetHelpNavigator(this.listBoxAdminSites, System.Windows.Forms.HelpNavigator.Topic);
			this.LorbetorHelp.SetHelpString(this.listBoxAdminSites, "Manage Sites: Sites Presently Defined Window - This window lists all of the prede" +
        "fined FTP sites. Highlight a site name if you wish to edit or delete it. ");
			this.listBoxAdminSites.Location = new System.Drawing.Point(8, 24);
			this.listBoxAdminSites.Name = "listBoxAdminSites";
			this.LorbetorHelp.SetShowHelp(this.listBoxAdminSites, true);
			this.listBoxAdminSites.Size = new System.Drawing.Size(205, 329);
			this.listBoxAdminSites.Sorted = true;
			this.listBoxAdminSites.TabIndex = 0;
			this.listBoxAdminSites.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			this.listBoxAdminSites.DoubleClick += new System.EventHandler(this.listBox1_DoubleClick);
			// 
			// LorbetorHelp
			// 
            this.LorbetorHelp.HelpNamespace = "";
            // 
			// ManageSitesTab
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Name = "ManageSitesTab";
			this.Size = new System.Drawing.Size(313, 378);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void Add_button_Click(object sender, System.EventArgs e)
		{
			// create and show add new site dialog
			SiteSettingsForm newSite = new SiteSettingsForm(m_Registry, strProgramTitle, "");
			// Only an OK result reloads the list; cancelling leaves it unchanged.
			if (newSite.ShowDialog(this) == DialogResult.OK)
			{
				ResetList();
			}
		}

		private void Edit_button_Click(object sender, System.EventArgs e)
		{
			// Edit, Delete and double-click act only when exactly one item is selected; otherwise
			// they do nothing.
			if (listBoxAdminSites.SelectedItems.Count == 1)
			{
				// create and show edit site dialog
				SiteSettingsForm newSite = new SiteSettingsForm(m_Registry, strProgramTitle, listBoxAdminSites.SelectedItem.ToString());
				if (newSite.ShowDialog(this) == DialogResult.OK)
				{
					ResetList();
				}
			}
		}

		private void Delete_button_Click(object sender, System.EventArgs e)
		{
			if (listBoxAdminSites.SelectedItems.Count == 1)
			{
				// confirm delete with user
				String curValue = listBoxAdminSites.SelectedItem.ToString();
				DialogResult res = MessageBoxEx.Show(this, "Are you sure you want to delete this site: " + curValue + "?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

				// Any answer other than No goes on to delete.
				if (res == DialogResult.No)
				{
					return;
				}

				// The key is the FTPServers section plus the site name, so site "Backup" deletes
				// "FTPServers\Backup". An ArgumentException from DeleteKey becomes a warning, and
				// the list is not reloaded.
				try
				{

					// actually delete the site information from the registry
					m_Registry.DeleteKey("FTPServers\\" + curValue);
					ResetList();
				} catch (ArgumentException)
				{
					// this site keyed into HKLM, notify that you can't delete
					MessageBox.Show(this, "Site definition stored in system-wide settings. Run Configurator as administrator to delete this site.", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

			}
		}

		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
			// Both buttons are enabled on any selection change, so the handlers repeat the
			// single-selection check.
			Edit_button.Enabled = true;
			Delete_button.Enabled = true;

		}

		private void listBox1_DoubleClick(object sender, System.EventArgs e)
		{
			// Double-clicking repeats the Edit button's steps.
			if (listBoxAdminSites.SelectedItems.Count == 1)
			{
				// create and show edit site settings dialog
				SiteSettingsForm newSite = new SiteSettingsForm(m_Registry, strProgramTitle, listBoxAdminSites.SelectedItem.ToString());
				if (newSite.ShowDialog(this) == DialogResult.OK)
				{
					ResetList();
				}
			}
		}


	}
}
