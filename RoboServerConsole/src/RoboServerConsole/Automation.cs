/*
 * Shows the server event script settings: it loads the server configuration into radio buttons, a
 * pool-count spinner and a hosted ServerEventScripts control, and writes them back when Apply is
 * clicked. CommitPending is the shared dirty flag: edits set it, which shows Apply and Cancel, and
 * a successful save or load clears it. Automation_Load must run before LoadEventScriptConfig,
 * because m_SES is created there and loading uses it. Leaving the tab with pending changes is
 * blocked by the Validating handler, which also tells the main form whether exiting should be
 * cancelled.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using RoboFTPServer;
using FenvaRen;

namespace RoboServerConsole
{
    public partial class Automation : UserControl
    {

        /// <summary>
        /// Created in Automation_Load, not in the constructor, so it is null until the control's
        /// Load event fires.
        /// </summary>
        private ServerEventScripts m_SES;
        /// <summary>
        /// Always set through CommitPending so the Apply and Cancel buttons stay in step with it.
        /// </summary>
        private bool bCommitPending = false;        
        /// <summary>
        /// Used by the Script Settings button until a successful load replaces it with the server's
        /// install directory.
        /// </summary>
        private string strInstallDir = @"C:\Program Files\Robo-FTP Server";


        public Automation()
        {
            InitializeComponent();           
        }

        /// <summary>
        /// The setter enables and shows Apply and Cancel when true, and disables and hides them
        /// when false, then stores the value.
        /// </summary>
        public bool CommitPending
        {
            get
            {
                return bCommitPending;
            }
            set
            {
                buttonServerEventScriptsOK.Enabled = value;
                buttonServerEventScriptsCancel.Enabled = value;

                buttonServerEventScriptsOK.Visible = value;
                buttonServerEventScriptsCancel.Visible = value;

                bCommitPending = value;
            }
        }

        /// <summary>
        /// Populates the object that manages server-event scripts, reading the configuration from the server.
        /// </summary>
        public void LoadEventScriptConfig()
        {
            // Skipped while changes are pending, so F5 cannot overwrite unsaved edits.
            if (!CommitPending)
            {
                #region -- get settings from server --
                try
                {
                    //--- This represents the configuration of the entire Server ---
                    RSGlobalConfig Config = new RSGlobalConfig();

                    //--- Scripts ---
                    numUpDownPoolCount.Value = Convert.ToDecimal(Config.EventPoolCount);
                    m_SES.DialogInitialDirectory = Config.InstallDir + @"\ProgramData\Scripts";
                    strInstallDir = Config.InstallDir;
                    

                    // Only server index 1 is read, while saving writes the same mode to indexes 1
                    // and 2. A mode matching no case leaves the radio buttons as they were.
                    switch (Config.Servers[1].ServerEventScriptMode)
                    {
                        case ServerEvtScriptModes.SESModeAll:
                            this.radioButtonSESEnableForAll.Checked = true;
                            break;
                        case ServerEvtScriptModes.SESModeEach:
                            this.radioButtonSESEnableForIndividual.Checked = true;
                            break;
                        case ServerEvtScriptModes.SESModeNone:
                            this.radioButtonSESEnableForNone.Checked = true;
                            break;
                    }
                    m_SES.LoadConfig(Config.Servers[1]);

                    // Setting the spinner and radio buttons above fires their change handlers,
                    // which mark changes as pending; this clears that.
                    CommitPending = false;
                }
                catch (Exception oExc)
                {
                    // The flag is not reset on failure, so it keeps whatever the handlers set
                    // before the error.
                    Program.HandleException(oExc, "Could not load current Server Event Script configuration."); 
                }
                #endregion
            }
        }

        /// <summary>
        /// Saves the event script configuration -- only applicable for Event Notifications on this page.
        /// </summary>
        private void SaveEventScriptConfig()
        {            
            try
            {
                RSGlobalConfig GlobalConfig = new RSGlobalConfig();
                // The pool count is global, not per server; the spinner's decimal value is
                // converted to int.
                GlobalConfig.EventPoolCount = Convert.ToInt32(numUpDownPoolCount.Value);
                // The same script settings are copied into both server entries.
                m_SES.SaveConfig(GlobalConfig.Servers[1]);
                m_SES.SaveConfig(GlobalConfig.Servers[2]);
                // Any state other than "all" or "individual", including no button checked, is
                // saved as none.
                if (this.radioButtonSESEnableForAll.Checked)
                {
                    GlobalConfig.Servers[1].ServerEventScriptMode = ServerEvtScriptModes.SESModeAll;
                    GlobalConfig.Servers[2].ServerEventScriptMode = ServerEvtScriptModes.SESModeAll;
                }
                else if (this.radioButtonSESEnableForIndividual.Checked)
                {
                    GlobalConfig.Servers[1].ServerEventScriptMode = ServerEvtScriptModes.SESModeEach;
                    GlobalConfig.Servers[2].ServerEventScriptMode = ServerEvtScriptModes.SESModeEach;
                }
                else
                {
                    GlobalConfig.Servers[1].ServerEventScriptMode = ServerEvtScriptModes.SESModeNone;
                    GlobalConfig.Servers[2].ServerEventScriptMode = ServerEvtScriptModes.SESModeNone;
                }

                GlobalConfig.Servers[1].SaveConfig();
                GlobalConfig.Servers[2].SaveConfig();
                
                // Reached only after both server entries have saved; if either save throws,
                // neither this nor the flag reset runs.
                RoboServerConsole.Administration.Sync();
                
                CommitPending = false;
            
            }
            catch (Exception oExc)
            {
                Program.HandleException(oExc, "Could not save Server Event Script configuration."); 
            }
        }



        /// <summary>
        /// Builds the hosted script control at load time and relays its change notifications into
        /// this control's flag.
        /// </summary>
        private void Automation_Load(object sender, EventArgs e)
        {
            this.m_SES = new RoboServerConsole.ServerEventScripts();
            this.m_SES.AutoSize = true;
            this.m_SES.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelSES.Controls.Add(this.m_SES);
            this.m_SES.CommitChanged += new EventHandler(m_SES_CommitChanged);
        }

        private void m_SES_CommitChanged(object sender, EventArgs e)
        {
            // Copies the child's flag, so a change in the child can also clear the pending state
            // here.
            this.CommitPending = this.m_SES.CommitPending;
        }

        #region Controls on this tab
        /// <summary>
        /// This also fires when the button is unchecked, so switching buttons sets CommitPending
        /// from both handlers. The panel is enabled only while "all" is chosen.
        /// </summary>
        private void radioButtonSESEnableForNone_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonSESEnableForNone.Checked)
            {
                this.panelSES.Enabled = false;
            }
            CommitPending = true;

        }

        private void radioButtonSESEnableForIndividual_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonSESEnableForIndividual.Checked)
            {
                this.panelSES.Enabled = false;
            }
            CommitPending = true;
        }

        private void radioButtonSESEnableForAll_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonSESEnableForAll.Checked)
            {
                this.panelSES.Enabled = true;
            }
            CommitPending = true;
        }



        private void buttonConfigureScriptSettings_Click(object sender, EventArgs e)
        {
            // Uses strInstallDir, which keeps its default path until a load succeeds.
            Process.Start(strInstallDir + @"\Configurator.exe");
        }
        #endregion // controls on this tab

        /// <summary>
        /// When changes are pending, the user is asked whether to save. Leaving is cancelled either
        /// way, even after saving, and the main form is told to cancel exiting.
        /// </summary>
        private void tabPageServerEventScripts_Validating(object sender, CancelEventArgs e)
        {
            if (CommitPending)
            {
                DialogResult Res = MessageBoxEx.Show(this, "Operation cancelled because changes were not saved.\n\nOK to save now?", "Server Event Scripts", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (Res == DialogResult.Yes)
                {
                    SaveEventScriptConfig();
                }
                e.Cancel = true;
                Program.MainForm.CancelExiting = true;
            }
            else
            {
                Program.MainForm.CancelExiting = false;
            }
        }

        private void buttonServerEventScriptsOK_Click(object sender, EventArgs e)
        {
            SaveEventScriptConfig();
            // The child's flag is cleared only if the save succeeded, which is what reset
            // CommitPending.
            if (m_SES != null && !CommitPending)
            {
                m_SES.CommitPending = false;
            }
            Program.MainForm.CancelExiting = false;
        }

        private void buttonServerEventScriptsCancel_Click(object sender, EventArgs e)
        {
            // Must be cleared before reloading, because LoadEventScriptConfig does nothing while
            // changes are pending.
            CommitPending = false;
            LoadEventScriptConfig();
            if (m_SES != null)
            {
                m_SES.CommitPending = false;
            }

            Program.MainForm.CancelExiting = false;
        }

        private void tabControlAutomation_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Check for F5 key
            if (e.KeyCode == Keys.F5)
            {
                LoadEventScriptConfig();
            }
        }

        /// <summary>
        /// Any change to the value, including the one made while loading, marks changes as pending.
        /// </summary>
        private void numUpDownPoolCount_ValueChanged(object sender, EventArgs e)
        {
            this.CommitPending = true;
        }

    }
}
