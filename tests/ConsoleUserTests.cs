/*
 * Drives the console's main window through ConsoleUi. Each test fills dialogs in a Modals.OnForm
 * callback, presses buttons, and, after the using block has closed the window, reads the saved
 * settings back through a new RSGlobalConfig and checks entries 1 and 2 of its Servers. OnForm is
 * read when each new modal window is handled, so a test sets it before pressing the button that
 * opens that window. Message boxes are answered automatically, and their texts gather in
 * Modals.Texts, which the tests check for refusals.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using RoboFTPServer;
using RoboServerConsole;
using Xunit;

namespace Tests
{
    /// <summary>The console's users, virtual folders and server access pages, from its main window.</summary>
    public class ConsoleUserTests
    {
        private static RSUserConfig User(RSServerConfig server, string name)
        {
            // Returns null when no user has the name, which the tests for deleted and refused
            // users check for. It throws if two users share the name.
            return server.Users.SingleOrDefault(u => u.Name == name);
        }

        /// <summary>Adds a user on the Users page through its settings window, filled by fill.</summary>
        private static void AddUser(ConsoleUi console, Action<UserSettings> fill)
        {
            // One callback serves both windows that adding a user can open: the user settings
            // window, and a virtual-folder window that fill may open from inside it.
            console.Modals.OnForm = form =>
            {
                if (form is UserSettings settings)
                {
                    fill(settings);
                    // OK is pressed after fill, so fill may open further windows first, as the
                    // public-key test does.
                    ConsoleUi.Press(settings, "buttonOK");
                }
                else if (form is CreateVirtualFolder folder)
                {
                    // Maps "/docs" onto the test root folder, which the first test reads back as
                    // the folder's name and paths.
                    ConsoleUi.Find<TextBox>(folder, "textBoxVirtualPath").Text = "/docs";
                    ConsoleUi.Find<TextBox>(folder, "textBoxPhysicalPath").Text = TestInstall.Root;
                    ConsoleUi.Press(folder, "buttonOK");
                }
            };
            // Press blocks until the modal settings window closes; the Modals timer keeps ticking
            // inside that modal loop and hands the window to the callback above.
            ConsoleUi.Press(console.Page<Users>("NodeUsers"), "buttonNew");
        }

        [Fact]
        public void AddedUserIsKeptByTheServerAcrossARestart()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                AddUser(console, settings =>
                {
                    ConsoleUi.Find<TextBox>(settings, "textBoxUserName").Text = "alice";
                    ConsoleUi.Find<TextBox>(settings, "textBoxPassword").Text = "secret";
                    ConsoleUi.Find<TextBox>(settings, "textBoxVerify").Text = "secret";
                    ConsoleUi.Find<TextBox>(settings, "textBoxHome").Text = TestInstall.Root;
                    ConsoleUi.Find<CheckBox>(settings, "checkBoxFTP").Checked = true;
                    ConsoleUi.Find<CheckBox>(settings, "checkBoxSFTP").Checked = true;
                    // Opens the CreateVirtualFolder window, which AddUser's callback fills.
                    ConsoleUi.Press(settings, "buttonNew");
                });
            }
            // The user must still be in the stored configuration after the service is stopped and
            // started again.
            ServiceController service = new ServiceController("RoboFTPServer");
            service.Stop();
            service.Start();

            RSGlobalConfig config = new RSGlobalConfig();
            // Each of the two server entries must hold alice with a password hash, her home folder
            // and one virtual folder.
            Assert.All(new[] { config.Servers[1], config.Servers[2] }, server =>
            {
                RSUserConfig user = User(server, "alice");
                Assert.NotEmpty(user.PasswordHash);
                Assert.Equal(TestInstall.Root, user.Home);
                RSVirtualFolder folder = user.VirtualFolders.Single();
                // The name is kept without the leading slash ("/docs" becomes "docs"), with "\" as
                // the relative path and the physical folder resolved.
                Assert.Equal(new[] { "docs", @"\", TestInstall.Root }, new[] { folder.Name, folder.Relative, folder.Resolved });
            });
        }

        [Fact]
        public void EditedUserIsSaved()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                AddUser(console, settings =>
                {
                    ConsoleUi.Find<TextBox>(settings, "textBoxUserName").Text = "bob";
                    ConsoleUi.Find<TextBox>(settings, "textBoxPassword").Text = "secret";
                    ConsoleUi.Find<TextBox>(settings, "textBoxVerify").Text = "secret";
                    ConsoleUi.Find<CheckBox>(settings, "checkBoxFTP").Checked = true;
                });
                // Replaces AddUser's callback once bob exists, so the window buttonEdit opens gets
                // this one.
                console.Modals.OnForm = form =>
                {
                    ConsoleUi.Find<TextBox>(form, "textBoxHome").Text = "/srv/bob";
                    ConsoleUi.Find<CheckBox>(form, "checkBoxSFTP").Checked = true;
                    ConsoleUi.Press(form, "buttonOK");
                };
                Users page = console.Page<Users>("NodeUsers");
                // Selects bob's row so that Edit acts on him.
                ConsoleUi.ClickRow(ConsoleUi.Find<DataGridView>(page, "dataGridViewUsers"), "bob");
                ConsoleUi.Press(page, "buttonEdit");
            }
            RSGlobalConfig config = new RSGlobalConfig();
            Assert.Equal("/srv/bob", User(config.Servers[1], "bob").Home);
            // Both server entries must still carry the same hash for bob, although the edit
            // changed only his home folder and SFTP.
            Assert.Equal(User(config.Servers[1], "bob").PasswordHash, User(config.Servers[2], "bob").PasswordHash);
        }

        [Fact]
        public void DeletedUserLeavesBothServers()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                AddUser(console, settings =>
                {
                    ConsoleUi.Find<TextBox>(settings, "textBoxUserName").Text = "carol";
                    ConsoleUi.Find<TextBox>(settings, "textBoxPassword").Text = "secret";
                    ConsoleUi.Find<TextBox>(settings, "textBoxVerify").Text = "secret";
                    ConsoleUi.Find<CheckBox>(settings, "checkBoxFTP").Checked = true;
                    ConsoleUi.Find<CheckBox>(settings, "checkBoxSFTP").Checked = true;
                });
                Users page = console.Page<Users>("NodeUsers");
                ConsoleUi.ClickRow(ConsoleUi.Find<DataGridView>(page, "dataGridViewUsers"), "carol");
                ConsoleUi.Press(page, "buttonRemove");
                // Modals answers this confirmation with Yes, so the deletion goes ahead.
                Assert.Equal("Are you sure you want to delete the selected user?", console.Modals.Texts.Last());
            }
            RSGlobalConfig config = new RSGlobalConfig();
            Assert.Null(User(config.Servers[1], "carol"));
            Assert.Null(User(config.Servers[2], "carol"));
        }

        [Fact]
        public void PastedSshPublicKeyIsRefusedByTheCryptoLibrary()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                // The Paste button on the public-keys window reads this clipboard text.
                Clipboard.SetText("ssh-rsa AAAAB3NzaC1yc2EAAAADAQABAAAAgQDDHr/jh2Jy4yALcK4JyWbVkPRaWmhck3IgCoeOO3z1e2dBowLh64QAM+Qb72pxekALga2oi4GvT+TlWNhzPH4V4+BOGcdGbMyR7rIbzZeW8ee1qo6ghOVDaZKC7c7E2bQ9GyQu8XPvdW/8wUmc8gKlYcTT9V+UsEu/M5SHcA7s6w== user@host");
                AddUser(console, settings =>
                {
                    ConsoleUi.Find<TextBox>(settings, "textBoxUserName").Text = "dave";
                    ConsoleUi.Find<CheckBox>(settings, "checkBoxSFTP").Checked = true;
                    // Swapped inside fill, after AddUser's callback has taken the settings window,
                    // so the public-keys window opened next gets Paste and OK.
                    console.Modals.OnForm = keys =>
                    {
                        ConsoleUi.Press(keys, "buttonPaste");
                        ConsoleUi.Press(keys, "buttonOK");
                    };
                    ConsoleUi.Press(settings, "buttonPublicKeys");
                });
                // The key is not read (licence), so the new user has neither key nor password and is refused.
                Assert.Contains(console.Modals.Texts, t => t.ToLower().Contains("license"));
                // With no key taken and no password, OK on the settings window is refused with
                // this message.
                Assert.Contains("Please enter a password.", console.Modals.Texts);
            }
            // The refused user must not have been saved.
            Assert.Null(User(new RSGlobalConfig().Servers[2], "dave"));
        }

        [Fact]
        public void HostRestrictionsAreSavedToBothServers()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                ServerAccess page = console.Page<ServerAccess>("NodeServerAccess");
                // Chooses the RestrictOnly behaviour, which the assertions below expect in both
                // server entries.
                ConsoleUi.Find<RadioButton>(page, "radioButtonRestrictOnly").Checked = true;
                ConsoleUi.Find<TextBox>(page, "textBoxAddress").Text = "192.0.2.7";
                // Add puts the typed host in the page's list; the OK press that follows saves the
                // page.
                ConsoleUi.Press(page, "buttonAdd");
                ConsoleUi.Press(page, "buttonServerAccessOK");
            }
            RSGlobalConfig config = new RSGlobalConfig();
            Assert.All(new[] { config.Servers[1], config.Servers[2] }, server =>
            {
                Assert.Equal(RestrictBehaviors.RestrictOnly, server.RestrictHostsBehavior);
                // The saved list must hold exactly the one host that was added.
                Assert.Equal(new[] { "192.0.2.7" }, server.RestrictedHosts);
            });
        }

        [Fact]
        public void CancelDropsUnsavedHostRestrictions()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                ServerAccess page = console.Page<ServerAccess>("NodeServerAccess");
                ConsoleUi.Find<TextBox>(page, "textBoxAddress").Text = "192.0.2.8";
                ConsoleUi.Press(page, "buttonAdd");
                // Cancel must drop the host added since the last save from the page's IPRestrict
                // list.
                ConsoleUi.Press(page, "buttonServerAccessCancel");
                Assert.DoesNotContain("192.0.2.8", ConsoleUi.Find<IPRestrict>(page, "ipRestrict1").Addresses);
            }
        }

        [Fact]
        public void EmptyUserNameIsRefused()
        {
            using (ConsoleUi console = new ConsoleUi())
            {
                // Only FTP is checked and no name is typed, so OK must be refused with the message
                // below.
                AddUser(console, settings => ConsoleUi.Find<CheckBox>(settings, "checkBoxFTP").Checked = true);
                Assert.Equal("Please enter a user name.", console.Modals.Texts.Last());
                // No user with an empty name may reach the first server entry.
                Assert.Equal(0, new RSGlobalConfig().Servers[1].Users.Count(u => u.Name == ""));
            }
        }
    }
}
