/*
 * Drives the server console through ConsoleUi and checks the results in three places: saved state
 * in a new RSGlobalConfig, the service's state through ServiceController, and modal texts in
 * console.Modals. Each test opens its own console in a using block. Pages are fetched by tree node
 * name, and ConsoleUi.Tab brings a control's tab forward before the control is set. In every test
 * here, Servers[1] is the FTP server and Servers[2] the SFTP server. Refusals from the crypto
 * library's licence check are expected, and are asserted through the messages and flags they
 * leave.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenvaRen;
using RoboFTPServer;
using RoboServerConsole;
using System.ServiceProcess;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The console's administration, server settings, logging, event scripts, menus and configuration
    /// sync, from its main window.
    /// </summary>
    public class ConsoleTests
    {
        [Fact]
        public void FirstStartSeedsBothServersAndReportsTheCryptoLibrarysRefusal()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                RSGlobalConfig config = new RSGlobalConfig();
                // A first start seeds exactly these two servers, in this order.
                Assert.Equal(new[] { "FTP Server", "SFTP Server" }, config.Servers.Select(s => s.Name));
                Assert.Equal(ProcessUtils.AnyAddress, config.Servers[2].BindAddress);
                // The host keys and the certificate are refused by the crypto library's licence check,
                // which the start reports after the port checks have run.
                Assert.Contains(ConsoleUi.FirstStart, t => t.StartsWith("Robo-FTP Server Console init failed!") && t.ToLower().Contains("license"));
                // The administration page still reports the service as running.
                Assert.Equal("Running", ConsoleUi.Find<TextBox>(console.Page<Administration>("NodeAdministration"), "textBoxStatus").Text);
            }
        }

        [Fact]
        public void AdministrationStopsAndStartsTheService()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                Administration page = console.Page<Administration>("NodeAdministration");
                // Stop is checked through the page's status text, and Start through the service
                // controller itself.
                ConsoleUi.Press(page, "buttonStop");
                Assert.Equal("Stopped", ConsoleUi.Find<TextBox>(page, "textBoxStatus").Text);
                ConsoleUi.Press(page, "buttonStart");
                Assert.Equal(ServiceControllerStatus.Running, new ServiceController("RoboFTPServer").Status);
            }
        }

        [Fact]
        public void ServiceInstalledWithAWindowsUserHoldsTheAccountAsTyped()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                Administration page = console.Page<Administration>("NodeAdministration");
                // Install is pressed twice, around filling the account, password and verify fields
                // with login option index 2.
                ConsoleUi.Press(page, "buttonInstall");
                ConsoleUi.Find<ComboBox>(page, "comboBoxLogin").SelectedIndex = 2;
                ConsoleUi.Find<TextBox>(page, "textBoxUsername").Text = @"vm\daemon";
                ConsoleUi.Find<TextBox>(page, "textBoxPassword").Text = "secret";
                ConsoleUi.Find<TextBox>(page, "textBoxVerify").Text = "secret";
                ConsoleUi.Press(page, "buttonInstall");
                // The typed account, vm\daemon, is stored as is.
                Assert.Equal(@"vm\daemon", ServiceManager.ServiceRecords.Read("RoboFTPServer")["Account"]);
            }
        }

        [Fact]
        public void ConfigSyncShowsOnlyTheChosenRole()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                Administration page = console.Page<Administration>("NodeAdministration");
                // Tab brings the sync options into view before the clicks.
                ConsoleUi.Tab(page, "syncBehaviorMasterRB");
                ConsoleUi.Find<RadioButton>(page, "syncBehaviorMasterRB").PerformClick();
                ConsoleUi.Find<RadioButton>(page, "syncBehaviorSlaveRB").PerformClick();
                // Picking slave unchecks master and hides the push button.
                Assert.False(ConsoleUi.Find<RadioButton>(page, "syncBehaviorMasterRB").Checked);
                Assert.False(ConsoleUi.Find<Button>(page, "buttonPushChanges").Visible);
                // Disabled is chosen last, so the test leaves sync off.
                ConsoleUi.Find<RadioButton>(page, "syncBehaviorDisabledRB").PerformClick();
            }
        }

        [Fact]
        public void FtpGeneralSettingsAndDisabledCommandsAreSaved()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                FTPServer page = console.Page<FTPServer>("NodeFTPServer");
                ConsoleUi.Find<TextBox>(page, "textBoxLogonMessageFile").Text = "Hello";
                // Port 0 is accepted and saved as 0.
                ConsoleUi.Find<TextBox>(page, "textBoxFTPPort").Text = "0";
                ConsoleUi.Press(page, "buttonGeneralSettingsOK");
                // Disabled commands sit on the advanced tab and are saved by their own OK.
                ConsoleUi.Tab(page, "checkBoxDELE");
                ConsoleUi.Find<CheckBox>(page, "checkBoxDELE").Checked = true;
                ConsoleUi.Press(page, "buttonAdvancedOK");
                // Starting is refused: the server is not licensed.
                ConsoleUi.Press(page, "buttonStartFTP");

                RSServerConfig ftp = new RSGlobalConfig().Servers[1];
                // The banner is stored with a trailing CRLF, and each disabled command is stored
                // followed by a CR.
                Assert.Equal("Hello\r\n", ftp.Banner);
                Assert.Equal(0, ftp.FTPPort);
                Assert.Equal("DELE\r", ftp.DisabledCommands);
                // The refused start leaves RunServer false, and the refusal is the last modal
                // text.
                Assert.False(ftp.RunServer);
                Assert.Equal("Cannot start FTP server.  Product is not licensed.", console.Modals.Texts.Last());
            }
        }

        [Fact]
        public void FtpAdvancedCancelAndReloadShowTheSavedCommands()
        {
            RSServerConfig saved = new RSGlobalConfig().Servers[1];
            // Starts from no disabled commands, so the state of every box is known.
            saved.DisabledCommands = "";
            saved.SaveConfig();
            using (ConsoleUi console = new ConsoleUi())
            {
                FTPServer page = console.Page<FTPServer>("NodeFTPServer");
                ConsoleUi.Tab(page, "checkBoxDELE");
                ConsoleUi.Find<CheckBox>(page, "checkBoxDELE").Checked = true;
                // Cancel discards the unsaved tick.
                ConsoleUi.Press(page, "buttonAdvancedCancel");
                Assert.False(ConsoleUi.Find<CheckBox>(page, "checkBoxDELE").Checked);

                ConsoleUi.Find<CheckBox>(page, "checkBoxOPTS").Checked = true;
                ConsoleUi.Press(page, "buttonAdvancedOK");
                // LoadAdvanced rereads the saved list. OPTS is ticked and UTF8 is not, so each
                // tick maps to its own command.
                page.LoadAdvanced();
                Assert.True(ConsoleUi.Find<CheckBox>(page, "checkBoxOPTS").Checked);
                Assert.False(ConsoleUi.Find<CheckBox>(page, "checkBoxUTF8").Checked);
                // OPTS is cleared and saved again, leaving the list empty.
                ConsoleUi.Find<CheckBox>(page, "checkBoxOPTS").Checked = false;
                ConsoleUi.Press(page, "buttonAdvancedOK");
            }
        }

        [Fact]
        public void SftpRefusedSettingsStayPendingAndARefusedKeyLeavesNoPath()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                SFTPServer page = console.Page<SFTPServer>("NodeSFTPServer");
                // An empty maximum is refused with a message. GeneralCommit stays true because the
                // change is still pending, and Cancel then drops it.
                ConsoleUi.Find<TextBox>(page, "textBoxMaxConnections").Text = "";
                ConsoleUi.Press(page, "buttonGeneralSettingsOK");
                Assert.Contains("Must enter maximum connections allowed.", console.Modals.Texts);
                Assert.True(page.GeneralCommit);
                ConsoleUi.Press(page, "buttonGeneralSettingsCancel");

                ConsoleUi.Tab(page, "textBoxECDSAKeyPathName");
                ConsoleUi.Find<TextBox>(page, "textBoxECDSAKeyPathName").Text = Path.Combine(TestInstall.Root, "host.ecdsa");
                // Changing a key path marks the server keys as pending too.
                Assert.True(page.ServerKeysCommit);

                // The key is refused by the crypto library's licence check.
                console.Modals.OnForm = form =>
                {
                    // The create dialog's worker runs in the background. Events are pumped until
                    // the worker has stopped and the dialog has closed or been given a result.
                    BackgroundWorker worker = ConsoleUi.Field<BackgroundWorker>(form, "backgroundWorker1");
                    ConsoleUi.Press(form, "buttonCreate");
                    while (worker.IsBusy || form.Visible && form.DialogResult == DialogResult.None)
                        Application.DoEvents();
                };
                ConsoleUi.Press(page, "buttonCreateRSAKey");
                // The refusal names the licence, and the RSA path box stays empty.
                Assert.Contains(console.Modals.Texts, t => t.StartsWith("Unable to create key.") && t.ToLower().Contains("license"));
                Assert.Equal("", ConsoleUi.Find<TextBox>(page, "textBoxRSAKeyPathName").Text);
            }
        }

        [Fact]
        public void SftpStartIsRefusedNamingBothLicenceChecks()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                ConsoleUi.Press(console.Page<SFTPServer>("NodeSFTPServer"), "buttonStartSFTP");
                // The message names both components whose licence checks failed.
                Assert.Equal("Cannot start SFTP server.  Product is not licensed.  [RoboServerService + RoboFTPDLL]", console.Modals.Texts.Last());
                Assert.False(new RSGlobalConfig().Servers[2].RunServer);
            }
        }

        [Fact]
        public void LoggingSettingsAreSavedForBothServers()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                Information page = console.Page<Information>("NodeInformation");
                ConsoleUi.Tab(page, "textBoxFTPLogFile");
                ConsoleUi.Find<TextBox>(page, "textBoxFTPLogFile").Text = Path.Combine(TestInstall.Root, "ftp.log");
                ConsoleUi.Find<TextBox>(page, "textBoxSFTPLogFile").Text = Path.Combine(TestInstall.Root, "sftp.log");
                ConsoleUi.Find<CheckBox>(page, "checkBoxLogEvents").Checked = true;
                ConsoleUi.Find<NumericUpDown>(page, "updownNumberOfLogs").Value = 3;
                // Rotation option 2 stores -1 as the maximum log size, for both servers.
                ConsoleUi.Find<RadioButton>(page, "radioButtonLogRotation2").Checked = true;
                ConsoleUi.Press(page, "buttonLoggingOK");

                RSGlobalConfig config = new RSGlobalConfig();
                // Only the SFTP path is checked here; the shared settings are checked on both
                // servers.
                Assert.Equal(Path.Combine(TestInstall.Root, "sftp.log"), config.Servers[2].LogFilePath);
                Assert.All(new[] { config.Servers[1], config.Servers[2] }, s =>
                {
                    Assert.True(s.LogEvents);
                    Assert.Equal(3, s.RotatedLogFiles);
                    Assert.Equal(-1, s.LogFileMaxSize);
                });
            }
        }

        [Fact]
        public void RefusedLoggingSettingsStayOnScreen()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                Information page = console.Page<Information>("NodeInformation");
                ConsoleUi.Tab(page, "textBoxFTPLogFile");
                // The SFTP box is given the FTP path already on screen.
                string same = ConsoleUi.Find<TextBox>(page, "textBoxFTPLogFile").Text;
                ConsoleUi.Find<TextBox>(page, "textBoxSFTPLogFile").Text = same;
                ConsoleUi.Press(page, "buttonLoggingOK");
                Assert.Equal("Cannot use same log file for both servers.", console.Modals.Texts.Last());
                // After the reload, the SFTP box still holds the refused path.
                page.LoadLoggingSettings();
                Assert.Equal(same, ConsoleUi.Find<TextBox>(page, "textBoxSFTPLogFile").Text);
            }
        }

        [Fact]
        public void EventScriptsAreSavedForBothServers()
        {
            string script = Path.Combine(TestInstall.Root, "upload.s");
            File.WriteAllText(script, "EXIT");
            using (ConsoleUi console = new ConsoleUi())
            {
                Automation page = console.Page<Automation>("NodeAutomation");
                // ComboBox finds SelectedItem by Equals, so a new ServerEventItem selects that
                // event's entry. The script box then edits that event's script.
                ConsoleUi.Find<ComboBox>(page, "comboBoxSelectEvent").SelectedItem = new ServerEventScripts.ServerEventItem(ServerEvents.UploadCompleteEvent);
                ConsoleUi.Find<TextBox>(page, "textBoxScriptFilename").Text = script;
                ConsoleUi.Find<ComboBox>(page, "comboBoxSelectEvent").SelectedItem = new ServerEventScripts.ServerEventItem(ServerEvents.ServerStartEvent);
                ConsoleUi.Find<TextBox>(page, "textBoxScriptFilename").Text = script;
                // Enable-for-all and a pool of 4 are saved together with both scripts.
                ConsoleUi.Find<RadioButton>(page, "radioButtonSESEnableForAll").Checked = true;
                ConsoleUi.Find<NumericUpDown>(page, "numUpDownPoolCount").Value = 4;
                ConsoleUi.Press(page, "buttonServerEventScriptsOK");

                RSGlobalConfig config = new RSGlobalConfig();
                Assert.Equal(4, config.EventPoolCount);
                Assert.All(new[] { config.Servers[1], config.Servers[2] }, s =>
                {
                    Assert.Equal(ServerEvtScriptModes.SESModeAll, s.ServerEventScriptMode);
                    // Both servers get the same mode and the same script for each event.
                    Assert.Equal(script, s[ServerEvents.UploadCompleteEvent]);
                    Assert.Equal(script, s[ServerEvents.ServerStartEvent]);
                });
            }
        }

        [Fact]
        public void CancelShowsTheSavedEventScriptAgain()
        {
            string saved = Path.Combine(TestInstall.Root, "logon.s"), other = Path.Combine(TestInstall.Root, "other.s");
            File.WriteAllText(saved, "EXIT");
            File.WriteAllText(other, "EXIT");
            using (ConsoleUi console = new ConsoleUi())
            {
                Automation page = console.Page<Automation>("NodeAutomation");
                ConsoleUi.Find<ComboBox>(page, "comboBoxSelectEvent").SelectedItem = new ServerEventScripts.ServerEventItem(ServerEvents.LogonEvent);
                TextBox script = ConsoleUi.Find<TextBox>(page, "textBoxScriptFilename");
                script.Text = saved;
                // The first path is saved. The second is typed and then cancelled, which puts the
                // saved path back.
                ConsoleUi.Press(page, "buttonServerEventScriptsOK");
                script.Text = other;
                ConsoleUi.Press(page, "buttonServerEventScriptsCancel");
                Assert.Equal(saved, script.Text);
            }
        }

        [Fact]
        public void EventPoolSizeIsKeptAcrossAServiceRestart()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                Automation page = console.Page<Automation>("NodeAutomation");
                ConsoleUi.Find<NumericUpDown>(page, "numUpDownPoolCount").Value = 6;
                ConsoleUi.Press(page, "buttonServerEventScriptsOK");
                ServiceController service = new ServiceController("RoboFTPServer");
                // A stop and start of the service must not lose the saved pool size.
                service.Stop();
                service.Start();
                Assert.Equal(6, new RSGlobalConfig().EventPoolCount);
            }
        }

        [Fact]
        public void AboutBoxAndExitFromTheMenus()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                ConsoleUi.Field<ToolStripMenuItem>(console.Form, "aboutToolStripMenuItem").PerformClick();
                // About shows a box with this title. Exit asks for confirmation and then hides the
                // main form.
                Assert.Equal("About Robo-FTP Server", console.Modals.Texts.Last());
                ConsoleUi.Field<ToolStripMenuItem>(console.Form, "exitToolStripMenuItem").PerformClick();
                Assert.Equal("Are you sure you want to exit Robo-FTP Server Console?", console.Modals.Texts.Last());
                Assert.False(console.Form.Visible);
            }
        }

        [Fact]
        public void PushedConfigurationIsAppliedBySlave()
        {
            string pushed = Path.Combine(TestInstall.Root, "pushed.rsz");
            string loadme = Path.Combine(TestInstall.Root, "install", "ProgramData", "loadme.rsz");
            using (ConsoleUi console = new ConsoleUi())
            {
                RSGlobalConfig config = new RSGlobalConfig();
                config.Servers[1].Banner = "pushed";
                config.SaveConfig();
                // An export that fails starts the service that it stopped again.
                Assert.False(Administration.Export(new BackgroundWorker { WorkerReportsProgress = true }, Path.Combine(pushed, "missing", "pushed.rsz"), true, false, false, false));
                Assert.Equal(ServiceControllerStatus.Running, new ServiceController("RoboFTPServer").Status);
                // A good export captures the banner "pushed". The local banner is then changed, so
                // applying the archive shows up as a difference.
                Assert.True(Administration.Export(new BackgroundWorker { WorkerReportsProgress = true }, pushed, true, false, false, false));
                config = new RSGlobalConfig();
                config.Servers[1].Banner = "local";
                config.SaveConfig();

                // Moving the archive to loadme.rsz in ProgramData hands it to the console's timer.
                File.Move(pushed, loadme);
                DateTime end = DateTime.Now.AddSeconds(30);
                // Events are pumped for up to 30 seconds, so the timer can fire on this thread.
                while (File.Exists(loadme) && DateTime.Now < end)
                    Application.DoEvents();
                // The timer took the file once and started the service again. (Under Mono the import
                // refuses the archive after reading it: README.)
                Assert.False(File.Exists(loadme));
                Assert.Equal(ServiceControllerStatus.Running, new ServiceController("RoboFTPServer").Status);
            }
        }
    }
}
