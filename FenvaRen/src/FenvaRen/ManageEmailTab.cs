/*
 * Shows the stored email server configurations in a two-column grid of name and a Default
 * checkbox, with Add, Edit and Delete buttons. Names come from the config manager's "EmailServers"
 * items, and the "EmailServerDefault" value names the default entry. Add, Edit and a double-click
 * open EmailSettingsForm; Delete removes the entry's key. After each successful change,
 * ResetList(true) rebuilds the grid. Ticking a checkbox writes the default immediately. The
 * resettingList flag stops the grid's value-changed handler from reacting while the code sets
 * checkbox cells itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenvaRen
{
    public class ManageEmailTab : System.Windows.Forms.UserControl
    {
        IConfigManager m_Registry;
        string strProgramTitle;

        public System.Windows.Forms.HelpProvider RoboHelp;

        /// <summary>
        /// True while code is setting checkbox cells, so CellValueChanged skips those changes
        /// instead of treating them as user edits.
        /// </summary>
        private bool resettingList = false;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button Delete_button;
        private System.Windows.Forms.Button Edit_button;
        private System.Windows.Forms.Button Add_button;
        private System.Windows.Forms.DataGridView listBoxEmailConfigs;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnName;
        private System.Windows.Forms.DataGridViewCheckBoxColumn columnDefault;

        public ManageEmailTab(IConfigManager registry, string ProgramTitle)
        {
            InitializeComponent();
            m_Registry = registry;
            strProgramTitle = ProgramTitle;

            // create our help provider
            this.RoboHelp = new System.Windows.Forms.HelpProvider();

            // now populate the help parms
            this.RoboHelp.HelpNamespace = registry.InstallDir + "Robo-FTP.chm";
            this.RoboHelp.SetHelpKeyword(this.Add_button, "Cfg_Manage_Email_Add.htm");
            this.RoboHelp.SetHelpNavigator(this.Add_button, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.Add_button, "Manage Email: Add - Click this button if you wish to add a new email configuration to Robo-FTP’s preconfigured email list.");
            this.RoboHelp.SetHelpKeyword(this.Edit_button, "Cfg_Manage_Email_Edit.htm");
            this.RoboHelp.SetHelpNavigator(this.Edit_button, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.Edit_button, "Manage Email: Edit - Click this button if you wish to edit an existing email configuration in Robo-FTP’s preconfigured email list.");
            this.RoboHelp.SetHelpKeyword(this.Delete_button, "Cfg_Manage_Email_Delete.htm");
            this.RoboHelp.SetHelpNavigator(this.Delete_button, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.Delete_button, "Manage Email: Delete - Click this button if you wish to delete an existing email configuration in Robo-FTP’s preconfigured email list.");
            this.RoboHelp.SetHelpKeyword(this.listBoxEmailConfigs, "Cfg_Manage_Email_List.htm");
            this.RoboHelp.SetHelpNavigator(this.listBoxEmailConfigs, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.listBoxEmailConfigs, "Manage Email: Email configurations presently defined window - This list displays all of the predefined email configurations. Highlight a configuration name if you wish to edit or delete it.");

            // The constructor passes no argument, so opening the tab never writes a default, even
            // when the stored one is missing.
            ResetList();
        }

        /// <summary>
        /// Rebuilds every row from the config manager. With setDefault true, a missing default is
        /// repaired by making the first row the default.
        /// </summary>
        public void ResetList(bool setDefault = false)
        {
            resettingList = true;

            // The previous selection is lost with the rows, so Edit and Delete start disabled.
            Edit_button.Enabled = false;
            Delete_button.Enabled = false;

            // clear all items from the list
            listBoxEmailConfigs.Rows.Clear();

            // add all the values
            string defaultEmail = m_Registry.Read("EmailServerDefault", "");
            string[] items = m_Registry.GetItems("EmailServers");
            foreach (string item in items)
            {
                // Null or empty names get no row.
                if ((item != null) && (item != ""))
                {
                    int index = listBoxEmailConfigs.Rows.Add();
                    listBoxEmailConfigs.Rows[index].Cells[0].Value = item;

                    if (item == defaultEmail)
                    {
                        // Clearing defaultEmail marks it as found for the check below. If a name
                        // appears twice, only the first row is ticked.
                        defaultEmail = null; // we found it, so done
                        listBoxEmailConfigs.Rows[index].Cells[1].Value = true;
                    }
                    else
                    {
                        listBoxEmailConfigs.Rows[index].Cells[1].Value = false;
                    }
                }
            }

            // if we didn't find default, but there are email configs, then default to the first one
            if (setDefault && (defaultEmail != null) && (listBoxEmailConfigs.Rows.Count > 0))
            {
                m_Registry.Write("EmailServerDefault", listBoxEmailConfigs.Rows[0].Cells[0].Value.ToString());
                listBoxEmailConfigs.Rows[0].Cells[1].Value = true;
            }

            resettingList = false;
        }

        private void Add_button_Click(object sender, System.EventArgs e)
        {
            // Add passes an empty name, where Edit passes the selected row's name.
            EmailSettingsForm EmailForm = new EmailSettingsForm(m_Registry, strProgramTitle, "");
            // The list is rebuilt only on OK, with setDefault true so that a first configuration
            // becomes the default.
            if (EmailForm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                ResetList(true);
            }
        }

        private void Edit_button_Click(object sender, System.EventArgs e)
        {
            // Acts only on exactly one selected row, the same condition that enables the button.
            if (listBoxEmailConfigs.SelectedRows.Count == 1)
            {
                EmailSettingsForm EmailForm = new EmailSettingsForm(m_Registry, strProgramTitle, listBoxEmailConfigs.SelectedRows[0].Cells[0].Value.ToString());
                if (EmailForm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    ResetList(true);
                }
            }
        }

        private void Delete_button_Click(object sender, System.EventArgs e)
        {
            if (listBoxEmailConfigs.SelectedRows.Count == 1)
            {
                string email = listBoxEmailConfigs.SelectedRows[0].Cells[0].Value.ToString();
                System.Windows.Forms.DialogResult conf = MessageBoxEx.Show(this, "Are you sure you want to delete : " +
                    email + "?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                // Only an explicit No cancels. Yes continues to the delete.
                if (conf == System.Windows.Forms.DialogResult.No)
                    return;
                try
                {
                    // The key path is the entry's name under "EmailServers". If the deleted entry
                    // was the default, ResetList(true) no longer finds it and picks the first
                    // remaining row.
                    m_Registry.DeleteKey("EmailServers\\" + email);
                    ResetList(true);
                }
                catch (ArgumentException)
                {
                    MessageBox.Show(this, "Email definition stored in system-wide settings. Run Configurator as administrator to delete.", strProgramTitle,
                         System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Keeps both buttons enabled only while exactly one row is selected.
        /// </summary>
        private void listBoxEmailConfigs_SelectionChanged(object sender, System.EventArgs e)
        {
            // enable/disable edit and delete buttons
            Edit_button.Enabled = Delete_button.Enabled =
                (listBoxEmailConfigs.SelectedRows.Count == 1);
        }

        private void listBoxEmailConfigs_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A row index below zero means the column header was double-clicked.
            if (e.RowIndex < 0)
                return;

            EmailSettingsForm EmailForm = new EmailSettingsForm(m_Registry, strProgramTitle, listBoxEmailConfigs.Rows[e.RowIndex].Cells[0].Value.ToString());
            if (EmailForm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                ResetList(true);
            }
        }

        private void listBoxEmailConfigs_CurrentCellDirtyStateChanged(object sender, System.EventArgs e)
        {
            // whenever we check a cell, we want to update immediately so we can update the registry
            if (listBoxEmailConfigs.IsCurrentCellDirty)
            {
                // A checkbox cell stays dirty until it is committed. Committing here raises
                // CellValueChanged right after the click, instead of when the user leaves the
                // cell.
                listBoxEmailConfigs.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void listBoxEmailConfigs_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (resettingList)
                return;  // just ignore, since a reset of values triggers

            // Only changes in the Default column of real rows matter. Name edits are impossible
            // because that column is read-only.
            if ((e.ColumnIndex != 1) || (e.RowIndex < 0))
                return;

            if (listBoxEmailConfigs.Rows[e.RowIndex].Cells[0].Value == null)
                return;

            // Set before the loop below, because each cell it writes raises this same event again.
            resettingList = true;
            string email = listBoxEmailConfigs.Rows[e.RowIndex].Cells[0].Value.ToString();
            string defaultEmail = m_Registry.Read("EmailServerDefault", "");

            // Read before the loop clears every cell. The cast works because ResetList and this
            // method only store bool values.
            bool defaultChecked = (bool)listBoxEmailConfigs.Rows[e.RowIndex].Cells[1].Value;

            // Clearing all rows and then ticking only the clicked one keeps at most one row
            // checked. Example: A is ticked and the user ticks B. All rows are cleared, B is
            // ticked, and "B" is written.
            for (int i = 0; i < listBoxEmailConfigs.Rows.Count; i++)
            {
                listBoxEmailConfigs.Rows[i].Cells[1].Value = false; // clear all
            }

            if (defaultChecked)
            {
                listBoxEmailConfigs.Rows[e.RowIndex].Cells[1].Value = true;
                m_Registry.Write("EmailServerDefault", email);
            }
            else if (email == defaultEmail)
            {
                // since we unchecked default for this, we need to clear it!
                m_Registry.Write("EmailServerDefault", "");
            }
            // The reset flag is cleared only after both the grid and the stored default are
            // updated.
            resettingList = false;
        }

        // The overridden Dispose method calls the base class and disposes
        // our component container.
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up single full-row selection and blocks users from adding or deleting rows. The
        /// handlers rely on this layout through SelectedRows[0], Cells[0] for the name and Cells[1]
        /// for the checkbox.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.listBoxEmailConfigs = new System.Windows.Forms.DataGridView();
            this.columnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnDefault = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Delete_button = new System.Windows.Forms.Button();
            this.Edit_button = new System.Windows.Forms.Button();
            this.Add_button = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxEmailConfigs)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.listBoxEmailConfigs);
            this.groupBox1.Controls.Add(this.Delete_button);
            this.groupBox1.Controls.Add(this.Edit_button);
            this.groupBox1.Controls.Add(this.Add_button);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(393, 425);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Outgoing E-mail Configurations";
            // 
            // listBoxEmailConfigs
            // 
            this.listBoxEmailConfigs.AllowUserToAddRows = false;
            this.listBoxEmailConfigs.AllowUserToDeleteRows = false;
            this.listBoxEmailConfigs.AllowUserToResizeRows = false;
            this.listBoxEmailConfigs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxEmailConfigs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.listBoxEmailConfigs.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnName,
            this.columnDefault});
            this.listBoxEmailConfigs.Location = new System.Drawing.Point(8, 24);
            this.listBoxEmailConfigs.MultiSelect = false;
            this.listBoxEmailConfigs.Name = "listBoxEmailConfigs";
            this.listBoxEmailConfigs.RowHeadersVisible = false;
            this.listBoxEmailConfigs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.listBoxEmailConfigs.Size = new System.Drawing.Size(285, 395);
            this.listBoxEmailConfigs.TabIndex = 5;
            this.listBoxEmailConfigs.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.listBoxEmailConfigs_CellDoubleClick);
            this.listBoxEmailConfigs.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.listBoxEmailConfigs_CellValueChanged);
            this.listBoxEmailConfigs.CurrentCellDirtyStateChanged += new System.EventHandler(this.listBoxEmailConfigs_CurrentCellDirtyStateChanged);
            this.listBoxEmailConfigs.SelectionChanged += new System.EventHandler(this.listBoxEmailConfigs_SelectionChanged);
            // 
            // columnName
            // 
            this.columnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.columnName.HeaderText = "Name";
            this.columnName.Name = "columnName";
            this.columnName.ReadOnly = true;
            // 
            // columnDefault
            // 
            this.columnDefault.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.columnDefault.HeaderText = "Default";
            this.columnDefault.Name = "columnDefault";
            this.columnDefault.Width = 47;
            // 
            // Delete_button
            // 
            this.Delete_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Delete_button.Enabled = false;
            this.Delete_button.Location = new System.Drawing.Point(299, 106);
            this.Delete_button.Name = "Delete_button";
            this.Delete_button.Size = new System.Drawing.Size(88, 24);
            this.Delete_button.TabIndex = 3;
            this.Delete_button.Text = "Delete";
            this.Delete_button.Click += new System.EventHandler(this.Delete_button_Click);
            // 
            // Edit_button
            // 
            this.Edit_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Edit_button.Enabled = false;
            this.Edit_button.Location = new System.Drawing.Point(299, 66);
            this.Edit_button.Name = "Edit_button";
            this.Edit_button.Size = new System.Drawing.Size(88, 24);
            this.Edit_button.TabIndex = 2;
            this.Edit_button.Text = "Edit";
            this.Edit_button.Click += new System.EventHandler(this.Edit_button_Click);
            // 
            // Add_button
            // 
            this.Add_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Add_button.Location = new System.Drawing.Point(299, 26);
            this.Add_button.Name = "Add_button";
            this.Add_button.Size = new System.Drawing.Size(88, 24);
            this.Add_button.TabIndex = 1;
            this.Add_button.Text = "Add";
            this.Add_button.Click += new System.EventHandler(this.Add_button_Click);
            // 
            // ManageEmailTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "ManageEmailTab";
            this.Size = new System.Drawing.Size(393, 425);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.listBoxEmailConfigs)).EndInit();
            this.ResumeLayout(false);

        }


    }
}
