/*
 * Drives the Configurator's windows and command-line switches inside the test process, then checks
 * what lands in the machine configuration, the registry, the data folders and the export archives.
 * Most tests open MainForm on one tree page through Open, reach that page's controls through Page,
 * and run actions through Windows.Answer, whose result is compared as a list of window titles and
 * message texts. Import tests plant a prior install with PriorVersion and remove its registry key
 * in finally. ConfiguratorStartTests runs the real start, and is kept in StartLast because that
 * start holds this process as the single instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Configurator;
using FenvaRen;
using Microsoft.Win32;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Utilities;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Xunit;

namespace Tests
{
    /// <summary>
    /// What the Configurator does, from its start or from its main window with
    /// the page shown as the tree shows it, its buttons clicked.
    /// </summary>
    public class ConfiguratorTests
    {
        /// <summary>
        /// Passed to MainForm as its title; the start test expects the main window's caption to be
        /// built from it.
        /// </summary>
        internal const string Title = "Robo-FTP Server Script Settings";

        /// <summary>The machine configuration, opened as Program opens it.</summary>
        internal static IConfigManager Config()
        {
            // A new manager is built on each call, so reads after an action never go through an
            // instance opened before it.
            return new RoboConfigManager<RoboXMLConfig>(ConfigHelpers.c_strConfigName, ConfigScope.Machine, true);
        }

        /// <summary>
        /// The main window, shown on the given page (the tree's index, as -x gives 2), after the
        /// data folders Program makes first.
        /// </summary>
        internal static MainForm Open(int page)
        {
            // Called only so the Debug data folder exists before the window loads; the returned
            // path is dropped.
            ConfigHelpers.GetWriteDataDir("Debug", "");
            MainForm form = new MainForm(Config(), Title, page, true);
            form.Show();
            return form;
        }

        internal static Control Page(MainForm form)
        {
            // The shown page is the first child control of the main panel.
            return form.Find<Panel>("panelMainForm").Controls[0];
        }

        internal static void RunProgram(params string[] args)
        {
            // Runs Main by reflection in this process. args is wrapped in an object array so
            // Invoke passes it as Main's single string[] parameter instead of spreading it into
            // separate arguments.
            typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        /// <summary>A prior version's install ("Robo-FTP Server 3.4") holding one setting.</summary>
        private static string PriorVersion(string setting, string value)
        {
            // The trailing backslash lets the prior install's paths below be built by plain
            // concatenation.
            string dir = Path.Combine(TestInstall.Root, "prior") + "\\";
            Directory.CreateDirectory(dir + "ProgramData");
            // Registers the prior install's folder under a machine key named after the version,
            // which is the name the import switches receive.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Robo-FTP Server 3.4"))
                key.SetValue("InstallDir", dir);
            new RoboXMLConfig(dir + @"ProgramData\config.xml").Write(setting, value);
            // The returned key name is what -i takes and what the importer's list holds.
            return "Robo-FTP Server 3.4";
        }

        private static void RemovePriorVersion()
        {
            // Removes the key and all its subkeys. Every test that plants a prior version calls
            // this in finally, so a failed assert leaves nothing behind.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Robo-FTP Server 3.4");
        }

        [Fact]
        public void ImportSwitchImportsThePriorVersionWithoutAWindow()
        {
            // With -i and a version name, the import runs without showing anything: no window is
            // recorded, and the prior value is read back from the machine configuration.
            string version = PriorVersion("PriorSilent", "from 3.4");
            try
            {
                Assert.Empty(Windows.Answer(() => RunProgram("-i", version)));
                Assert.Equal("from 3.4", Config().Read("PriorSilent", ""));
            }
            finally
            {
                RemovePriorVersion();
            }
        }

        [Fact]
        public void ImportSwitchWithSuImportsTheUsersSettingsOfThePriorVersion()
        {
            string version = PriorVersion("PriorScope", "machine");
            string system, user;
            // Puts the prior install's user-scope config where GetConfigPaths places it, holding a
            // value that differs from the machine one.
            ConfigHelpers.GetConfigPaths(Path.Combine(TestInstall.Root, "prior") + "\\", out system, out user);
            Directory.CreateDirectory(user);
            new RoboXMLConfig(user + "config.xml").Write("PriorScope", "user");
            // A user key of the same name is created and disposed at once. The check is that -su
            // picks the user value over the machine one.
            Registry.CurrentUser.CreateSubKey(@"Software\" + version).Dispose();
            try
            {
                Assert.Empty(Windows.Answer(() => RunProgram("-i", version, "-su")));
                Assert.Equal("user", Config().Read("PriorScope", ""));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + version);
                RemovePriorVersion();
            }
        }

        [Fact]
        public void SettingsImporterImportsTheChosenPriorVersion()
        {
            string version = PriorVersion("PriorChosen", "chosen");
            try
            {
                // The window ConfigHelpers.ImportSettings runs for -h, shown here as a dialog: Mono
                // runs one Application.Run per test process reliably, and the program's start takes it.
                using (ImportSettings importer = new ImportSettings(Config(), Config().InitVersions(ConfigScope.admin)))
                {
                    // The first handler picks the prior version by its name and presses Import.
                    // The second closes the next box and queues a Cancel press through
                    // BeginInvoke, so the press runs on the importer's loop after that box has
                    // returned.
                    var windows = Windows.Answer(() => importer.ShowDialog(),
                        (Action<Form>)(f =>
                        {
                            f.Find<ListBox>("listBoxPriorVersions").SelectedItem = version;
                            f.Press("buttonImport");
                        }),
                        (Action<Form>)(box => { box.Close(); importer.BeginInvoke(new Action(() => importer.Press("buttonCancel"))); }),
                        DialogResult.OK,
                        DialogResult.Cancel);

                    // This install sits in the temp folder, so the importer goes on to export the
                    // settings for another machine instead of showing its report.
                    Assert.Equal(new[] { "Import Settings (All Users)", "Import settings complete!" }, windows.Take(2));
                    // The third entry is the export offer's message, matched by its opening words
                    // only.
                    Assert.StartsWith("Your imported settings will now be exported", windows[2]);
                    Assert.Equal("Export Settings", windows[3]);
                }
                // Read after the importer is disposed, through a fresh manager.
                Assert.Equal("chosen", Config().Read("PriorChosen", ""));
            }
            finally
            {
                RemovePriorVersion();
            }
        }

        [Fact]
        public void LoggingSettingsAreSavedOnOk()
        {
            using (MainForm form = Open(0))
            {
                Control page = Page(form);
                page.Find<CheckBox>("ScriptLog_checkBox").Checked = true;
                page.Find<TextBox>("ScriptLog_textBox").Text = "script.log";
                page.Find<CheckBox>("checkBoxDebug").Checked = true;
                page.Find<ComboBox>("comboBoxPruneDays").SelectedItem = "30 days";
                // OK saves and closes without raising any window.
                Assert.Empty(Windows.Answer(() => form.Press("buttonOK")));
            }
            IConfigManager ftp = Config().DescendPath("FTP");
            Assert.True(ftp.Read("ScriptLog", false));
            Assert.Equal("script.log", ftp.Read("ScriptLogName", ""));
            Assert.True(ftp.Read("DebugLoggingEnabled", false));
            // The prune choice "30 days" is stored as the number 30.
            Assert.Equal(30, ftp.Read("DebugLogPruneDays", 0));
        }

        [Fact]
        public void DebugLogExportWithSettingsHoldsTodaysLogAndTheConfig()
        {
            // Today's stamp in the log names, built the same way here and in the asserts.
            string day = DateTime.Now.ToString("yyyy'-'MM'-'dd");
            string debug = Directory.CreateDirectory(Path.Combine(TestInstall.Root, "install", "ProgramData", "Debug")).FullName;
            File.WriteAllText(Path.Combine(debug, "Configurator." + day + ".log"), "debug line");
            string archive = Path.Combine(TestInstall.Root, "debug-export.rlz");
            using (MainForm form = Open(0))
            {
                Control page = Page(form);
                // Including settings adds the configuration file to the archive next to the logs.
                page.Find<CheckBox>("checkBoxExportIncludeSettings").Checked = true;
                // Mono's save dialog names none of its controls: the file name box holds the code's name.
                Windows.Answer(() => page.Press("buttonExportDebug"),
                    (Action<Form>)(f =>
                    {
                        // The save dialog's name box is the combo box whose text starts with the
                        // name the code suggests. The archive path replaces that text before Save
                        // is clicked.
                        f.All<ComboBox>().Single(c => c.Text.StartsWith("debug-export-")).Text = archive;
                        f.All<Button>().Single(b => b.Text == "Save").PerformClick();
                    }));
            }
            // The planted log is removed before the archive is read, leaving the data folder as it
            // was.
            File.Delete(Path.Combine(debug, "Configurator." + day + ".log"));
            // Entry names join the folder above Debug and the file name with an underscore. For
            // example, ProgramData/Debug/Configurator.<day>.log is stored as
            // ProgramData_Configurator.<day>.log.
            var names = new ICSharpCode.SharpZipLib.Zip.ZipFile(archive).Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Select(e => e.Name).ToList();
            Assert.Contains("ProgramData_Configurator." + day + ".log", names);
            Assert.Contains("ProgramData_config.xml", names);
        }

        [Fact]
        public void DebugLogExportGoesOnPastALogThatCannotBeOpened()
        {
            string day = DateTime.Now.ToString("yyyy'-'MM'-'dd");
            Directory.CreateDirectory(Path.Combine(TestInstall.Root, "install", "ProgramData", "Debug"));
            File.WriteAllText(Path.Combine(TestInstall.Root, "install", "ProgramData", "Debug", "Configurator." + day + ".log"), "debug line");
            // Two of the day's logs in a Debug folder of their own; the first the walk meets is held by a running logger.
            string debug = Directory.CreateDirectory(Path.Combine(TestInstall.Root, "install", "ProgramData", "Held", "Debug")).FullName;
            File.WriteAllText(Path.Combine(debug, "one." + day + ".log"), "held");
            File.WriteAllText(Path.Combine(debug, "two." + day + ".log"), "free");
            // logs[0] is the file locked below, whichever file GetFiles lists first, and the
            // asserts use the same indexes.
            string[] logs = Directory.GetFiles(debug);
            string archive = Path.Combine(TestInstall.Root, "debug-export-held.rlz");
            // FileShare.None makes every other open of logs[0] fail until this stream is disposed,
            // which happens after the form closes and the export has run.
            using (new FileStream(logs[0], FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            using (MainForm form = Open(0))
            {
                Control page = Page(form);
                page.Find<CheckBox>("checkBoxExportIncludeSettings").Checked = false;
                Windows.Answer(() => page.Press("buttonExportDebug"),
                    (Action<Form>)(f =>
                    {
                        f.All<ComboBox>().Single(c => c.Text.StartsWith("debug-export-")).Text = archive;
                        f.All<Button>().Single(b => b.Text == "Save").PerformClick();
                    }));
            }
            var names = new ICSharpCode.SharpZipLib.Zip.ZipFile(archive).Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Select(e => e.Name).ToList();
            // The locked log is missing and the free one is present, so one failed open does not
            // stop the export.
            Assert.DoesNotContain("Held_" + Path.GetFileName(logs[0]), names);
            Assert.Contains("Held_" + Path.GetFileName(logs[1]), names);
        }

        [Fact]
        public void StartWritesTodaysDebugLogThatTheLoggingPageLists()
        {
            // The program in a domain of its own with its own .config, as it starts; -i runs it without a window.
            string exe = typeof(MainForm).Assembly.Location;
            // ApplicationBase and ConfigurationFile point at the program's folder and its .config
            // file, as a normal start would.
            AppDomain domain = AppDomain.CreateDomain("Configurator", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(exe), ConfigurationFile = exe + ".config" });
            string version = PriorVersion("PriorLogged", "logged");
            try
            {
                // -i runs the start without a window. The domain is unloaded in finally even if
                // Main throws.
                domain.ExecuteAssembly(exe, new[] { "-i", version });
            }
            finally
            {
                AppDomain.Unload(domain);
                RemovePriorVersion();
            }

            string today = DateTime.Now.ToString("yyyy'-'MM'-'dd");
            // The start left a file named with today's stamp in the Debug data folder.
            Assert.Contains(Directory.GetFiles(ConfigHelpers.GetWriteDataDir("Debug", "")), f => Path.GetFileName(f).Contains(today));
            // A newly opened window's logging page lists that file.
            using (MainForm form = Open(0))
                Assert.NotNull(Page(form).Find<ListView>("listViewDebugLogs").FindItemWithText(today));
        }

        [Fact]
        public void PgpPageWithNoKeyringFilesListsNoKeysAndShowsNoError()
        {
            MainForm form = null;
            // form is assigned inside the action so Windows.Answer can see whether opening the PGP
            // page raises any window, such as an error box.
            Assert.Empty(Windows.Answer(() => form = Open(2)));
            using (form)
            {
                // With no keyring files, both the public and the private key grids are empty.
                Assert.Equal(0, Page(form).Find<DataGridView>("dataGridViewPublicKeys").RowCount);
                Assert.Equal(0, Page(form).Find<DataGridView>("dataGridViewPrivateKeys").RowCount);
            }
        }

        [Fact]
        public void CreatingAPgpKeyShowsTheCryptoLibrarysLicenceRefusal()
        {
            using (MainForm form = Open(2))
            {
                // The key dialog is filled, OK is pressed and the dialog is closed. The refusal
                // then arrives as the second recorded window.
                var windows = Windows.Answer(() => Page(form).Press("CreateKey_button"),
                    (Action<Form>)(f =>
                    {
                        f.Find<TextBox>("KeyUserName_textBox").Text = "Test User";
                        f.Find<TextBox>("KeyPassphrase_textBox").Text = "passphrase";
                        f.Find<TextBox>("KeyValidation_textBox").Text = "passphrase";
                        f.Press("OK_button");
                        f.Close();
                    }),
                    DialogResult.OK);

                Assert.Equal(2, windows.Count);
                Assert.StartsWith("Cannot generate key.\r\nLicense key not set or invalid.", windows[1]);
            }
        }

        [Fact]
        public void CreatingAnSslCertificateShowsTheCryptoLibrarysLicenceRefusal()
        {
            using (MainForm form = Open(3))
            {
                // Same pattern on the SSL page, where only a common name is filled before OK.
                var windows = Windows.Answer(() => Page(form).Press("buttonCreate"),
                    (Action<Form>)(f =>
                    {
                        f.Find<TextBox>("CommonName_textBox").Text = "test.example.com";
                        f.Press("OK_button");
                        f.Close();
                    }),
                    DialogResult.OK);

                Assert.Equal(2, windows.Count);
                Assert.StartsWith("Could not create certificate\r\nLicense key not set or invalid.", windows[1]);
            }
        }

        [Fact]
        public void ImportingAnSshKeyShowsTheCryptoLibrarysLicenceRefusal()
        {
            string keyFile = Path.Combine(TestInstall.Root, "id_rsa");
            RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
            // A 2048-bit RSA key pair; only the private key is written, in PEM form.
            generator.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 2048));
            using (StreamWriter writer = new StreamWriter(keyFile))
                new PemWriter(writer).WriteObject(generator.GenerateKeyPair().Private);

            // The import reaches the crypto library, which throws its licence error.
            Assert.IsType<SBUtils.EElLicenseError>(ImportSshKey(keyFile));
        }

        [Fact]
        public void ImportingAnEcdsaOpenSshKeyShowsTheCryptoLibrarysLicenceRefusal()
        {
            string keyFile = Path.Combine(TestInstall.Root, "id_ecdsa");
            ECKeyPairGenerator generator = new ECKeyPairGenerator();
            // A P-256 EC pair. The private key is encoded in OpenSSH's own format and wrapped in a
            // PEM block of that type, so the import receives an OpenSSH key rather than a plain
            // PEM one.
            generator.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, new SecureRandom()));
            using (StreamWriter writer = new StreamWriter(keyFile))
                new PemWriter(writer).WriteObject(new Org.BouncyCastle.Utilities.IO.Pem.PemObject("OPENSSH PRIVATE KEY", OpenSshPrivateKeyUtilities.EncodePrivateKey(generator.GenerateKeyPair().Private)));

            Assert.IsType<SBUtils.EElLicenseError>(ImportSshKey(keyFile));
        }

        /// <summary>The SSH page's import of keyFile; what its OK click throws.</summary>
        static Exception ImportSshKey(string keyFile)
        {
            // Page 4 is the SSH page. The form is disposed before the caught exception is
            // returned.
            using (MainForm form = Open(4))
            {
                // The page catches nothing: the refusal leaves the click to the unhandled-exception dialog.
                Exception refusal = null;
                Windows.Answer(() => Page(form).Press("buttonImport"),
                    (Action<Form>)(f =>
                    {
                        f.Find<TextBox>("SSHKeyFile_textBox").Text = keyFile;
                        // Record.Exception catches what the OK press throws, so the dialog can
                        // still be closed.
                        refusal = Record.Exception(() => f.Press("OK_button"));
                        f.Close();
                    }));
                return refusal;
            }
        }

        [Fact]
        public void AddedEmailServerIsSavedAndBecomesTheDefault()
        {
            using (MainForm form = Open(5))
            {
                Control page = Page(form);
                Windows.Answer(() => page.Press("Add_button"),
                    (Action<Form>)(f =>
                    {
                        f.Find<TextBox>("textBoxName").Text = "Mail One";
                        f.Find<TextBox>("textBoxServerName").Text = "smtp.example.com";
                        f.Press("OK_button");
                    }));

                // The added server shows as the first row of the servers grid.
                Assert.Equal("Mail One", page.Find<DataGridView>("listBoxEmailConfigs").Rows[0].Cells[0].Value);
            }
            // Its server name is stored under a child path named after the server, and the server
            // becomes the default.
            Assert.Equal("smtp.example.com", Config().DescendPath(@"EmailServers\Mail One").Read("ServerName", ""));
            Assert.Equal("Mail One", Config().Read("EmailServerDefault", ""));
        }

        [Fact]
        public void DialUpSettingsAreSavedOnOkAndDefaultResetsThem()
        {
            using (MainForm form = Open(6))
            {
                Control page = Page(form);
                // Choosing dial-up, entering a number and password, then pressing OK stores
                // UsingDUN and the number under FTP.
                page.Find<RadioButton>("DialUp_radioButton").Checked = true;
                page.Find<TextBox>("PhoneNumber_textBox").Text = "5551234";
                page.Find<TextBox>("Password_textBox").Text = "secret";
                form.Press("buttonOK");
            }
            Assert.True(Config().DescendPath("FTP").Read("UsingDUN", false));
            Assert.Equal("5551234", Config().DescendPath("FTP").Read("DefaultPhoneNumber", ""));

            using (MainForm form = Open(6))
            {
                // The stored password stays masked while Show Password is unticked.
                Assert.Equal('*', Page(form).Find<TextBox>("Password_textBox").PasswordChar);
                // Default asks for a confirmation, answered OK. The dial-up settings go back to
                // off with an empty number.
                Windows.Answer(() => form.Press("buttonDefault"), DialogResult.OK);
            }
            Assert.False(Config().DescendPath("FTP").Read("UsingDUN", false));
            Assert.Equal("", Config().DescendPath("FTP").Read("DefaultPhoneNumber", ""));
        }

        [Fact]
        public void HelpAsksTheHelpViewerForTheShownPagesTopic()
        {
            // Mono hands help requests to the viewer MONO_HELP_VIEWER names, as "FILE::/TOPIC".
            string viewer = Path.Combine(TestInstall.Root, "viewer.sh");
            string asked = Path.Combine(TestInstall.Root, "viewer.txt");
            // The viewer runs on its own: it writes its file whole (a rename), and a loaded machine may need a minute.
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$@\" > '" + asked + ".part' && mv '" + asked + ".part' '" + asked + "'\n");
            // chmod makes the script executable before Mono is pointed at it.
            Process.Start("chmod", "+x " + viewer).WaitForExit();
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);

            using (MainForm form = Open(3))
                form.Press("buttonHelp");
            // Waits up to 600 x 100 ms, one minute, for the viewer's file.
            for (int i = 0; i < 600 && !File.Exists(asked); i++)
                Thread.Sleep(100);

            // Page 3 is the SSL page, so its topic follows the help file name; echo adds the
            // closing newline.
            Assert.EndsWith("Robo-FTP.chm::/Cfg_Configure_SSL_Configuration_.htm\n", File.ReadAllText(asked));
        }
    }

    /// <summary>
    /// The program's start makes this test process the Configurator's single instance for
    /// good, so it runs after every other test (StartLast).
    /// </summary>
    [Collection(StartLast.Name)]
    public class ConfiguratorStartTests
    {
        [Fact]
        public void StartShowsTheMainWindowAndXOpensThePgpPage()
        {
            // -x opens the main window on the PGP page. The handler counts the tree's nodes and
            // takes the shown page before closing the window.
            int pages = 0;
            Control page = null;
            var windows = Windows.Answer(() => ConfiguratorTests.RunProgram("-x"),
                (Action<Form>)(f => { pages = f.Find<TreeView>("treeViewMainForm").Nodes.Count; page = ConfiguratorTests.Page((MainForm)f); f.Close(); }));

            // Only one window is recorded, captioned from Title with an Administrator prefix and a
            // Configurator suffix.
            Assert.Equal(new[] { "Administrator: " + ConfiguratorTests.Title + " Configurator" }, windows);
            Assert.Equal(8, pages);
            Assert.IsType<ConfigurePGPTab>(page);
            // The start also records in the machine configuration that an import was offered.
            Assert.True(ConfiguratorTests.Config().Read("ImportOffered", false));
        }
    }
}
