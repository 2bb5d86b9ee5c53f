/*
 * A WinForms user control that lets the user pick a server event from a drop-down and attach a
 * script file path to it, keeping the paths in a per-event dictionary. LoadConfig fills that
 * dictionary from a server or user configuration and picks a selection. A selection change copies
 * the stored path into the text box, and typing or the file dialog writes the path back for the
 * selected event. CommitPending marks unsaved edits and raises CommitChanged when it flips, and
 * SaveConfig writes back the path of each event currently listed in the combo box.
 */
using System;
using System.Collections.Generic;
using RoboFTPServer;
using System.Windows.Forms;

namespace RoboServerConsole
{
    public class ServerEventScripts : UserControl
    {
        /// <summary>
        /// Display text is looked up by the integer value of the event in ServerEventItem.ToString,
        /// so the entry at each position becomes the label of the event with that value.
        /// </summary>
        private static String[] EventNames = { "Logon", "Logoff", "Change Directory", "Upload Complete", "Downlaod Complete", "Server Start", "Delete Complete", "Rename Complete", "Email Invite", "No Event", "Post Processed", "Post Begin", "Post Completed", "Upload Begin", "Download Begin", "List Event" };

        /// <summary>
        /// Wraps a ServerEvents value for the combo box; value equality lets Items.Contains,
        /// Items.Remove and SelectedItem assignment match a newly built item against the one
        /// already listed.
        /// </summary>
        public class ServerEventItem
        {
            public ServerEventItem(ServerEvents val) { this.Value = val; }
            public ServerEvents Value { get; private set; }
            public override string ToString() { return EventNames[(int)Value]; }
            public override bool Equals(object obj)
            {
                // A boxed ServerEvents also compares equal, so an item can be matched against the
                // raw enum value as well as another item.
                if (obj is ServerEventScripts.ServerEventItem) return Value == (obj as ServerEventScripts.ServerEventItem).Value;
                if (obj is ServerEvents) return Value == (ServerEvents)obj;
                return false;
            }
            public bool Equals(ServerEventItem item) { return Value == item.Value; }
            public bool Equals(ServerEvents evt) { return Value == evt; }
            public static bool operator ==(ServerEventItem a, ServerEventItem b)
            {
                // If both are null, or both are same instance, return true.
                if (System.Object.ReferenceEquals(a, b))
                    return true;

                // If one is null, but not both, return false.
                if (((object)a == null) || ((object)b == null))
                    return false;

                // Return true if the fields match:
                return (a.Value == b.Value);
            }
            public static bool operator !=(ServerEventItem a, ServerEventItem b) { return !(a == b); }
            /// <summary>
            /// Hashing the wrapped value keeps two items for the same event hashing alike, matching
            /// Equals.
            /// </summary>
            public override int GetHashCode() { return Value.GetHashCode(); }
        }

        /// <summary>
        /// Script path per event, where "" means no script; the constructor seeds ten keys and
        /// LoadConfig's indexer assignments add ServerStartEvent when it is listed.
        /// </summary>
        private Dictionary<ServerEvents, string> m_EventScriptMap;

        private bool bCommitPending = false;
        public event EventHandler CommitChanged;

        /// <summary>
        /// The setter raises CommitChanged only on an actual change, so setting true twice fires
        /// once; writing bCommitPending directly skips the event.
        /// </summary>
        public bool CommitPending
        {
            get { return bCommitPending; }
            set
            {
                if (value != bCommitPending)
                {
                    bCommitPending = value;
                    OnCommitChanged(new EventArgs());
                }
            }
        }

        protected void OnCommitChanged(EventArgs e)
        {
            // Copying the delegate first means the null check and the call use the same subscriber
            // list.
            EventHandler handler = CommitChanged;
            if (handler != null) { handler(this, e); }
        }

        /// <summary>
        /// Read-only lookup that returns "" for an event with no key instead of throwing.
        /// </summary>
        public string this[ServerEvents index]
        {
            get
            {
                if (m_EventScriptMap.ContainsKey(index)) { return m_EventScriptMap[index]; }
                return "";
            }
        }

        private string m_strDialogInitialDirectory = "";
        /// <summary>
        /// Applied to the open-file dialog only when non-empty.
        /// </summary>
        public string DialogInitialDirectory
        {
            get { return m_strDialogInitialDirectory; }
            set { m_strDialogInitialDirectory = value; }
        }

        /// <summary>
        /// InitializeComponent must run first because it creates comboBoxSelectEvent; the map and
        /// the list then get the same ten events, and Server Start is absent until a server config
        /// is loaded.
        /// </summary>
        public ServerEventScripts()
        {
            InitializeComponent();
            m_EventScriptMap = new Dictionary<ServerEvents, string>();
            m_EventScriptMap.Add(ServerEvents.LogonEvent, "");
            m_EventScriptMap.Add(ServerEvents.LogoffEvent, "");
            m_EventScriptMap.Add(ServerEvents.ChgDirEvent, "");
            m_EventScriptMap.Add(ServerEvents.UploadBeginEvent, "");
            m_EventScriptMap.Add(ServerEvents.DownloadBeginEvent, "");
            m_EventScriptMap.Add(ServerEvents.UploadCompleteEvent, "");
            m_EventScriptMap.Add(ServerEvents.DownloadCompleteEvent, "");
            m_EventScriptMap.Add(ServerEvents.DeleteCompleteEvent, "");
            m_EventScriptMap.Add(ServerEvents.RenameCompleteEvent, "");
            m_EventScriptMap.Add(ServerEvents.PostReceivedEvent, "");

            comboBoxSelectEvent.Items.Clear();
            comboBoxSelectEvent.Items.Add(new ServerEventItem(ServerEvents.LogonEvent));
            comboBoxSelectEvent.Items.Add(new ServerEventItem(ServerEvents.LogoffEvent));
            comboBoxSelectEvent.Items.Add(new ServerEventItem(ServerEvents.ChgDirEvent));
            comboBoxSelectEvent.Items.Add(new ServerEventItem(ServerEvents.UploadBeginEvent));
            comboBoxSelectEvent.Items.Add(new ServerEventItem(ServerEvents.DownloadBeginEvent));
            comboBoxSelectEvent.Items.Add(new ServerEventItem(ServerEvents.UploadCompleteEvent));
            comboBoxSelectEvent.Items.Add(new ServerEventItem(ServerEvents.DownloadCompleteEvent));
            comboBoxSelectEvent.Items.Add(new ServerEventItem(ServerEvents.DeleteCompleteEvent));
            comboBoxSelectEvent.Items.Add(new ServerEventItem(ServerEvents.RenameCompleteEvent));
            comboBoxSelectEvent.Items.Add(new ServerEventItem(ServerEvents.PostReceivedEvent));
        }

        private void textBoxScriptFilename_TextChanged(object sender, EventArgs e)
        {
            if (textBoxScriptFilename.Text != "<none>" && textBoxScriptFilename.Text != "")
            {
                if (System.IO.File.Exists(textBoxScriptFilename.Text))
                {
                    m_EventScriptMap[(comboBoxSelectEvent.SelectedItem as ServerEventItem).Value] = textBoxScriptFilename.Text;
                    CommitPending = true;
                }
            }
            else
            {
                m_EventScriptMap[(comboBoxSelectEvent.SelectedItem as ServerEventItem).Value] = "";
                CommitPending = true;
            }
        }

        /// <summary>
        /// Any failure setting the initial directory is swallowed and the dialog opens at its
        /// default; setting the text box below fires TextChanged, which stores the chosen path in
        /// the map.
        /// </summary>
        private void buttonSelectScript_Click(object sender, EventArgs e)
        {
            if (m_strDialogInitialDirectory.Length > 0)
            {
                try
                {
                    openFileDialog.InitialDirectory = m_strDialogInitialDirectory;
                }
                catch
                {
                }
            }
            DialogResult dr = Program.CommonDialog(openFileDialog);
            if (dr == DialogResult.OK)
            {
                textBoxScriptFilename.Text = openFileDialog.FileName;
                CommitPending = true;
            }
        }

        private void comboBoxSelectEvent_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool bCommitOld = bCommitPending;
            EventHandler commitHandler = CommitChanged;
            CommitChanged = null;

            ServerEvents evt = (comboBoxSelectEvent.SelectedItem as ServerEventItem).Value;
            string val = (m_EventScriptMap.ContainsKey(evt) ? m_EventScriptMap[evt] : "");
            if (val.Length > 0) { textBoxScriptFilename.Text = val; }
            else { textBoxScriptFilename.Text = "<none>"; }

            CommitChanged = commitHandler;
            //This happens every time since we clear textboxes etc
            //Hence need to reset
            bCommitPending = bCommitOld;
        }

        private bool SelectFirstItem()
        {
            if (m_EventScriptMap != null)
            {
                foreach (KeyValuePair<ServerEvents, string> pair in m_EventScriptMap)
                {
                    if (pair.Value != null && pair.Value.ToString().Length > 0 && pair.Value.ToString() != "<none>")
                    {
                        comboBoxSelectEvent.SelectedItem = new ServerEventItem(pair.Key);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds Server Start to the list if needed, then loads every listed event, turning a null
        /// path into "".
        /// </summary>
        internal bool LoadConfig(RSServerConfig server)
        {
            if (!comboBoxSelectEvent.Items.Contains(new ServerEventItem(ServerEvents.ServerStartEvent))) { comboBoxSelectEvent.Items.Add(new ServerEventItem(ServerEvents.ServerStartEvent)); }
            foreach (RoboServerConsole.ServerEventScripts.ServerEventItem evt in comboBoxSelectEvent.Items)
            {
                string val = server[evt.Value];
                if (val != null) { m_EventScriptMap[evt.Value] = val; }
                else { m_EventScriptMap[evt.Value] = ""; }
            }
            // Selecting the first item fills the text box before SelectFirstItem
            // may move the selection to an event that has a script.
            comboBoxSelectEvent.SelectedIndex = 0;
            // SelectedIndexChanged fires only when the index changes, so when index 0 was already
            // selected this explicit call is what refreshes the text box from the newly loaded
            // map.
            comboBoxSelectEvent_SelectedIndexChanged(comboBoxSelectEvent, EventArgs.Empty);
            // True when some event has a script; the selection then moves to that event.
            return SelectFirstItem();
        }

        /// <summary>
        /// Removes Server Start first, so for a user it is neither loaded here nor saved by
        /// SaveConfig.
        /// </summary>
        internal bool LoadConfig(RSUserConfig user)
        {
            if (comboBoxSelectEvent.Items.Contains(new ServerEventItem(ServerEvents.ServerStartEvent))) { comboBoxSelectEvent.Items.Remove(new ServerEventItem(ServerEvents.ServerStartEvent)); }
            foreach (RoboServerConsole.ServerEventScripts.ServerEventItem evt in comboBoxSelectEvent.Items)
            {
                string val = user[evt.Value];
                if (val != null) { m_EventScriptMap[evt.Value] = val; }
                else { m_EventScriptMap[evt.Value] = ""; }
            }
            // Unlike the server overload, the text box is refreshed only if this assignment
            // changes the index.
            if (comboBoxSelectEvent.Items.Count > 0) { comboBoxSelectEvent.SelectedIndex = 0; }
            return SelectFirstItem();
        }

        internal void SaveConfig(RSUserConfig user)
        {
            foreach (RoboServerConsole.ServerEventScripts.ServerEventItem item in comboBoxSelectEvent.Items)
            {
                // Server Start and NoEvent are never written back for a user. Only events
                // currently in the combo box are saved.
                if (item.Value != RoboFTPServer.ServerEvents.NoEvent && item.Value != ServerEvents.ServerStartEvent)
                {
                    ((IRSUserConfig)user)[item.Value] = m_EventScriptMap[item.Value];
                }
            }
        }

        /// <summary>
        /// Unlike the user overload, Server Start is written back here whenever it is listed;
        /// writes go through the IRSServerConfig indexer while LoadConfig reads through the
        /// RSServerConfig one.
        /// </summary>
        internal void SaveConfig(RSServerConfig server)
        {
            foreach (RoboServerConsole.ServerEventScripts.ServerEventItem item in comboBoxSelectEvent.Items)
            {
                if (item.Value != RoboFTPServer.ServerEvents.NoEvent)
                {
                    ((IRSServerConfig)server)[item.Value] = m_EventScriptMap[item.Value];
                }
            }
        }

        private void textBoxScriptFilename_Leave(object sender, EventArgs e)
        {
            // Reassigning the trimmed text fires TextChanged, so a trimmed path that exists is
            // stored for the selected event.
            textBoxScriptFilename.Text = textBoxScriptFilename.Text.ToString().Trim();
            // A missing file only produces a warning; the text stays, and TextChanged has not
            // stored it in the map.
            if (textBoxScriptFilename.Text != "" && textBoxScriptFilename.Text != "<none>" && !System.IO.File.Exists(textBoxScriptFilename.Text))
            {
                Program.Show(this, "The file " + textBoxScriptFilename.Text + " could not be found!", "Robo-FTP Server Console", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            if (textBoxScriptFilename.Text.Length > 0 && textBoxScriptFilename.Text != "<none>")
            {
                // The path is wrapped in quotes so a path with spaces reaches the editor as one
                // argument.
                System.Diagnostics.Process.Start(Program.MainForm.Registry.InstallDir + @"\Robo-EDIT.exe", "\"" + textBoxScriptFilename.Text + "\"");
            }
            else
            {
                // With no script chosen the editor opens without a file.
                System.Diagnostics.Process.Start(Program.MainForm.Registry.InstallDir + @"\Robo-EDIT.exe");
            }
        }

        private System.ComponentModel.IContainer components = null;
        private Label labelEventScriptFileName;
        private ComboBox comboBoxSelectEvent;
        private Label labelEvent;
        private OpenFileDialog openFileDialog;
        private TextBox textBoxScriptFilename;
        private Button buttonSelectScript;
        private Button buttonEdit;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// DropDownList stops the user typing event names, the dialog defaults to .s script files,
        /// and the text box handlers wired here drive the map updates above.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelEventScriptFileName = new System.Windows.Forms.Label();
            this.comboBoxSelectEvent = new System.Windows.Forms.ComboBox();
            this.labelEvent = new System.Windows.Forms.Label();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.textBoxScriptFilename = new System.Windows.Forms.TextBox();
            this.buttonSelectScript = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelEventScriptFileName
            // 
            this.labelEventScriptFileName.AutoSize = true;
            this.labelEventScriptFileName.Location = new System.Drawing.Point(3, 52);
            this.labelEventScriptFileName.Name = "labelEventScriptFileName";
            this.labelEventScriptFileName.Size = new System.Drawing.Size(118, 13);
            this.labelEventScriptFileName.TabIndex = 6;
            this.labelEventScriptFileName.Text = "Event Script File Name:";
            // 
            // comboBoxSelectEvent
            // 
            this.comboBoxSelectEvent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSelectEvent.FormattingEnabled = true;
            this.comboBoxSelectEvent.Location = new System.Drawing.Point(6, 16);
            this.comboBoxSelectEvent.Name = "comboBoxSelectEvent";
            this.comboBoxSelectEvent.Size = new System.Drawing.Size(290, 21);
            this.comboBoxSelectEvent.TabIndex = 5;
            this.comboBoxSelectEvent.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectEvent_SelectedIndexChanged);
            // 
            // labelEvent
            // 
            this.labelEvent.AutoSize = true;
            this.labelEvent.Location = new System.Drawing.Point(3, 0);
            this.labelEvent.Name = "labelEvent";
            this.labelEvent.Size = new System.Drawing.Size(72, 13);
            this.labelEvent.TabIndex = 4;
            this.labelEvent.Text = "Server Event:";
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "s";
            this.openFileDialog.Filter = "Script files (*.s)|*.s|All files (*.*)|*.*";
            // 
            // textBoxScriptFilename
            // 
            this.textBoxScriptFilename.Location = new System.Drawing.Point(38, 68);
            this.textBoxScriptFilename.Name = "textBoxScriptFilename";
            this.textBoxScriptFilename.Size = new System.Drawing.Size(226, 20);
            this.textBoxScriptFilename.TabIndex = 7;
            this.textBoxScriptFilename.TextChanged += new System.EventHandler(this.textBoxScriptFilename_TextChanged);
            this.textBoxScriptFilename.Leave += new System.EventHandler(this.textBoxScriptFilename_Leave);
            // 
            // buttonSelectScript
            // 
            this.buttonSelectScript.Image = global::RoboServerConsole.Properties.Resources.openfolderHS;
            this.buttonSelectScript.Location = new System.Drawing.Point(270, 64);
            this.buttonSelectScript.Name = "buttonSelectScript";
            this.buttonSelectScript.Size = new System.Drawing.Size(26, 26);
            this.buttonSelectScript.TabIndex = 8;
            this.buttonSelectScript.UseVisualStyleBackColor = true;
            this.buttonSelectScript.Click += new System.EventHandler(this.buttonSelectScript_Click);
            // 
            // buttonEdit
            // 
            this.buttonEdit.Image = global::RoboServerConsole.Properties.Resources.Editor;
            this.buttonEdit.Location = new System.Drawing.Point(6, 64);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(26, 26);
            this.buttonEdit.TabIndex = 9;
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // ServerEventScripts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonSelectScript);
            this.Controls.Add(this.textBoxScriptFilename);
            this.Controls.Add(this.labelEventScriptFileName);
            this.Controls.Add(this.comboBoxSelectEvent);
            this.Controls.Add(this.labelEvent);
            this.Name = "ServerEventScripts";
            this.Size = new System.Drawing.Size(314, 102);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
