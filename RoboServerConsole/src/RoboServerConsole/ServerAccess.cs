/*
 * A WinForms control that edits host-access limits for two server configurations through one
 * embedded IPRestrict control. LoadSettings reads server entries 1 and 2 from a new
 * RSGlobalConfig, merges their restricted-host lists and fills the control. SaveSettings writes
 * the same values back to both entries, saves each one and then calls Administration.Sync.
 * CommitPending mirrors the child's flag through its CommitChanged event, and it decides whether
 * the Apply and Cancel buttons appear and whether a reload or leaving the tab may go ahead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Timers;
using System.ServiceProcess;
using System.Management;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Win32;

namespace RoboServerConsole
{
    public class ServerAccess : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControlServerAccess;
        private System.Windows.Forms.TabPage tabPageLimitServerAccess;
        private System.Windows.Forms.Button buttonServerAccessCancel;
        private System.Windows.Forms.Button buttonServerAccessOK;
        private System.Windows.Forms.ToolTip toolTip1;
        private IPRestrict ipRestrict1;

        public ServerAccess()
        {
            InitializeComponent();
        }

        private bool bCommitPending;

        /// <summary>
        /// The setter enables and shows both buttons when true and hides them when false, so the
        /// buttons appear only while edits are unsaved.
        /// </summary>
        public bool CommitPending
        {
            get
            {
                return bCommitPending;
            }
            set
            {
                this.buttonServerAccessOK.Enabled = value;
                this.buttonServerAccessCancel.Enabled = value;
                this.buttonServerAccessOK.Visible = value;
                this.buttonServerAccessCancel.Visible = value;
                bCommitPending = value;
            }
        }

        /// <summary>
        /// Starts with the buttons hidden; they appear once an edit raises CommitChanged.
        /// </summary>
        private void ServerAccess_Load(object sender, EventArgs e)
        {
            this.CommitPending = false;
            Size client = this.Parent.ClientSize;
            Size me = this.Size;
            Size box = this.ipRestrict1.Size;
        }

        private void buttonServerAccessOK_Click(object sender, EventArgs e)
        {
            SaveSettings();
            Program.MainForm.CancelExiting = false;
        }

        /// <summary>
        /// LoadSettings skips the reload while this control's CommitPending is still true.
        /// </summary>
        private void buttonServerAccessCancel_Click(object sender, EventArgs e)
        {
            ipRestrict1.CommitPending = false;
            LoadSettings();
            Program.MainForm.CancelExiting = false;
        }

        /// <summary>
        /// With unsaved changes, the focus change is cancelled whether or not the user agrees to
        /// save. CancelExiting is set to true so the main form also stops its exit; otherwise the
        /// flag is cleared.
        /// </summary>
        private void tabPageLimitServerAccess_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (bCommitPending)
            {
                DialogResult dr = MessageBoxEx.Show(this, "Operation cancelled because changes were not saved.\n\nOK to save now?", "Limit Server Access", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (dr == DialogResult.Yes)
                {
                    SaveSettings();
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
        /// Does nothing while edits are pending, so F5 cannot discard unsaved input.
        /// </summary>
        public void LoadSettings()
        {
            if (!CommitPending)
            {
                // The handler is detached while the control is filled, so these property sets
                // cannot flip CommitPending; it is reattached at the end.
                this.ipRestrict1.CommitChanged -= new System.EventHandler(this.ipRestrict1_CommitChanged);

                RoboFTPServer.RSGlobalConfig g;
                g = new RoboFTPServer.RSGlobalConfig();

                RoboFTPServer.RSServerConfig s1;
                s1 = g.Servers[1];
                RoboFTPServer.RSServerConfig s2;
                s2 = g.Servers[2];

                // The login limit and restriction behaviour come from server 1 only, while the
                // host lists are merged from both servers.
                ipRestrict1.MaxFailedLogins = s1.MaxFailedLogins;
                ipRestrict1.RestrictBehavoir = s1.RestrictHostsBehavior;
                // Blank entries are dropped and duplicates collapse. For example, s1 {"a"," ","b"}
                // and s2 {"b","c"} give the three entries a, b and c.
                HashSet<string> hs = new HashSet<string>();
                foreach (string ip in s1.RestrictedHosts)
                    if (ip.Trim().Length > 0)
                        hs.Add(ip);
                foreach (string ip in s2.RestrictedHosts)
                    if (ip.Trim().Length > 0)
                        hs.Add(ip);
                
                    string[] ips = new string[hs.Count];
                    hs.CopyTo(ips);
                ipRestrict1.Addresses = ips;
                ipRestrict1.CommitPending = false;

                this.ipRestrict1.CommitChanged += new System.EventHandler(this.ipRestrict1_CommitChanged);
            }
        }

        /// <summary>
        /// Keeps this control's flag, and so the button visibility, in step with the child.
        /// </summary>
        private void ipRestrict1_CommitChanged(object sender, EventArgs e)
        {
            this.CommitPending = ipRestrict1.CommitPending;
        }

        /// <summary>
        /// Both host lists are cleared and refilled with the same addresses, so saving gives both
        /// servers identical settings.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                RoboFTPServer.RSGlobalConfig g;
                g = new RoboFTPServer.RSGlobalConfig();

                RoboFTPServer.RSServerConfig s1;
                s1 = g.Servers[1];
                RoboFTPServer.RSServerConfig s2;
                s2 = g.Servers[2];

                s1.RestrictedHosts.Clear();
                s2.RestrictedHosts.Clear();

                s1.MaxFailedLogins = ipRestrict1.MaxFailedLogins;
                s2.MaxFailedLogins = ipRestrict1.MaxFailedLogins;
                s1.RestrictHostsBehavior = ipRestrict1.RestrictBehavoir;
                s2.RestrictHostsBehavior = ipRestrict1.RestrictBehavoir;

                String[] adds;
                adds = ipRestrict1.Addresses;
                foreach (String ip in adds) {
                    s1.RestrictedHosts.Add(ip);
                    s2.RestrictedHosts.Add(ip);
                }
                s1.SaveConfig();
                s2.SaveConfig();

                // Runs only after both configs have saved.
                Administration.Sync();

                // On an exception these lines are skipped, so both flags stay set and Apply
                // remains available after HandleException reports the error.
                CommitPending = false;
                ipRestrict1.CommitPending = false;

            }
            catch (Exception exc)
            {
                Program.HandleException(exc, "Error saving settings.");
            }
        }

        /// <summary>
        /// F5 reloads from the saved configs, but only when nothing is pending.
        /// </summary>
        private void tabControlServerAccess_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                LoadSettings();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The child's CommitPending starts as true here, before LoadSettings attaches the
        /// CommitChanged handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControlServerAccess = new System.Windows.Forms.TabControl();
            this.tabPageLimitServerAccess = new System.Windows.Forms.TabPage();
            this.ipRestrict1 = new IPRestrict();
            this.buttonServerAccessCancel = new System.Windows.Forms.Button();
            this.buttonServerAccessOK = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControlServerAccess.SuspendLayout();
            this.tabPageLimitServerAccess.SuspendLayout();
            this.SuspendLayout();

            this.tabControlServerAccess.Controls.Add(this.tabPageLimitServerAccess);
            this.tabControlServerAccess.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlServerAccess.Location = new System.Drawing.Point(0, 0);
            this.tabControlServerAccess.Name = "tabControlServerAccess";
            this.tabControlServerAccess.SelectedIndex = 0;
            this.tabControlServerAccess.Size = new System.Drawing.Size(400, 425);
            this.tabControlServerAccess.TabIndex = 40;
            this.tabControlServerAccess.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.tabControlServerAccess_PreviewKeyDown);

            this.tabPageLimitServerAccess.Controls.Add(this.ipRestrict1);
            this.tabPageLimitServerAccess.Controls.Add(this.buttonServerAccessCancel);
            this.tabPageLimitServerAccess.Controls.Add(this.buttonServerAccessOK);
            this.tabPageLimitServerAccess.Location = new System.Drawing.Point(4, 22);
            this.tabPageLimitServerAccess.Name = "tabPageLimitServerAccess";
            this.tabPageLimitServerAccess.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageLimitServerAccess.Size = new System.Drawing.Size(392, 399);
            this.tabPageLimitServerAccess.TabIndex = 0;
            this.tabPageLimitServerAccess.Text = "Limit Server Access";
            this.tabPageLimitServerAccess.UseVisualStyleBackColor = true;
            this.tabPageLimitServerAccess.Validating += new System.ComponentModel.CancelEventHandler(this.tabPageLimitServerAccess_Validating);

            this.ipRestrict1.Addresses = new string[0];
            this.ipRestrict1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ipRestrict1.CommitPending = true;
            this.ipRestrict1.Location = new System.Drawing.Point(5, 4);
            this.ipRestrict1.Margin = new System.Windows.Forms.Padding(1);
            this.ipRestrict1.MaxFailedLogins = 0;
            this.ipRestrict1.Name = "ipRestrict1";
            this.ipRestrict1.RestrictBehavoir = RoboFTPServer.RestrictBehaviors.RestrictNone;
            this.ipRestrict1.Size = new System.Drawing.Size(383, 358);
            this.ipRestrict1.TabIndex = 79;

            this.buttonServerAccessCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonServerAccessCancel.Location = new System.Drawing.Point(280, 366);
            this.buttonServerAccessCancel.Name = "buttonServerAccessCancel";
            this.buttonServerAccessCancel.Size = new System.Drawing.Size(90, 27);
            this.buttonServerAccessCancel.TabIndex = 78;
            this.buttonServerAccessCancel.Text = "Cancel";
            this.toolTip1.SetToolTip(this.buttonServerAccessCancel, "Reload saved settings, new unsaved changes will be lost.");
            this.buttonServerAccessCancel.UseVisualStyleBackColor = true;
            this.buttonServerAccessCancel.Click += new System.EventHandler(this.buttonServerAccessCancel_Click);

            this.buttonServerAccessOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonServerAccessOK.Location = new System.Drawing.Point(17, 366);
            this.buttonServerAccessOK.Name = "buttonServerAccessOK";
            this.buttonServerAccessOK.Size = new System.Drawing.Size(90, 27);
            this.buttonServerAccessOK.TabIndex = 77;
            this.buttonServerAccessOK.Text = "Apply";
            this.toolTip1.SetToolTip(this.buttonServerAccessOK, "Save settings to server.");
            this.buttonServerAccessOK.UseVisualStyleBackColor = true;
            this.buttonServerAccessOK.Click += new System.EventHandler(this.buttonServerAccessOK_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.tabControlServerAccess);
            this.Name = "ServerAccess";
            this.Size = new System.Drawing.Size(400, 425);
            this.Load += new System.EventHandler(this.ServerAccess_Load);
            this.tabControlServerAccess.ResumeLayout(false);
            this.tabPageLimitServerAccess.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
