/*
 * Drives the Configurator's Manage Sites page through its real windows. ConfiguratorTests.Open
 * shows the main form and Page gives the page. Windows.Answer fills in the site dialog, or answers
 * a message box, as the button press opens it. After the form closes, each test reads the saved
 * configuration under FTPServers\<site name> through ConfiguratorTests.Config(). Sites that a test
 * needs beforehand are written straight into that configuration by SaveSite.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Configurator;
using FenvaRen;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Configurator's Manage Sites page and its site settings window.
    /// </summary>
    public class SiteTests
    {
        private static IConfigManager Site(string name)
        {
            // Without the create flag this only reaches an existing site key. SaveSite passes true
            // to create it.
            return ConfiguratorTests.Config().DescendPath(@"FTPServers\" + name);
        }

        /// <summary>A site as an earlier save left it.</summary>
        private static void SaveSite(string name, string server)
        {
            IConfigManager site = ConfiguratorTests.Config().DescendPath(@"FTPServers\" + name, true);
            site.Write("SiteName", name);
            site.Write("ServerName", server);
            site.Write("UserID", "user");
        }

        [Fact]
        public void AddedSiteIsSavedWithItsSettings()
        {
            using (MainForm form = ConfiguratorTests.Open(1))
            {
                Control page = ConfiguratorTests.Page(form);
                // Answer returns the text of every window it met, so the equality check also fails
                // if any window other than the Add New Site dialog appeared.
                Assert.Equal(new[] { "Add New Site" }, Windows.Answer(() => page.Press("Add_button"),
                    (Action<Form>)(f =>
                    {
                        f.Find<TextBox>("SiteName_textBox").Text = "Added Site";
                        f.Find<TextBox>("IPAddress_textBox").Text = "sftp.example.com";
                        // The string must match the combo box item text exactly, and the same text
                        // is what gets saved as ServerType.
                        f.Find<ComboBox>("ServerType_comboBox").SelectedItem = "SFTP (SSH File Transfer Protocol)";
                        f.Find<TextBox>("UserID_textBox").Text = "alice";
                        f.Find<TextBox>("Password_textBox").Text = "secret";
                        // The verification box must match the password before OK accepts the site.
                        f.Find<TextBox>("Verification_textBox").Text = "secret";
                        f.Find<TextBox>("InitialServerDir_textBox").Text = "/incoming";
                        f.Press("OK_button");
                    })));
                // The new site must be in the page's list once the dialog closes.
                Assert.Contains("Added Site", page.Find<ListBox>("listBoxAdminSites").Items.Cast<string>());
            }
            IConfigManager site = Site("Added Site");
            Assert.Equal("sftp.example.com", site.Read("ServerName", ""));
            Assert.Equal("SFTP (SSH File Transfer Protocol)", site.Read("ServerType", ""));
            // No port was typed, so the expected 22 must come from the dialog choosing the SFTP
            // port when the server type was set.
            Assert.Equal(22, site.Read("PortNumber", 0));
            Assert.Equal("alice", site.Read("UserID", ""));
            // The password is read back keyed by the user ID it was saved with.
            Assert.Equal("secret", site.ReadPassword("alice", "Password"));
            // The dialog's initial server directory box is stored under the InitialDirectory
            // setting.
            Assert.Equal("/incoming", site.Read("InitialDirectory", ""));
        }

        [Fact]
        public void EditedSiteKeepsTheChangedSettings()
        {
            SaveSite("Edited Site", "old.example.com");
            using (MainForm form = ConfiguratorTests.Open(1))
            {
                Control page = ConfiguratorTests.Page(form);
                // Selecting the site first makes Edit open that site's saved settings.
                page.Find<ListBox>("listBoxAdminSites").SelectedItem = "Edited Site";
                string shown = null;
                Windows.Answer(() => page.Press("Edit_button"),
                    (Action<Form>)(f =>
                    {
                        // Captured inside the answer and checked after Answer returns. It shows
                        // that the dialog loaded the saved ServerName into the address box.
                        shown = f.Find<TextBox>("IPAddress_textBox").Text;
                        f.Find<TextBox>("IPAddress_textBox").Text = "new.example.com";
                        f.Press("OK_button");
                    }));
                Assert.Equal("old.example.com", shown);
            }
            Assert.Equal("new.example.com", Site("Edited Site").Read("ServerName", ""));
        }

        [Fact]
        public void DeletedSiteIsRemovedFromTheConfiguration()
        {
            SaveSite("Deleted Site", "gone.example.com");
            using (MainForm form = ConfiguratorTests.Open(1))
            {
                Control page = ConfiguratorTests.Page(form);
                page.Find<ListBox>("listBoxAdminSites").SelectedItem = "Deleted Site";
                // The confirmation names the site, and Yes is the only answer, so any further
                // window would fail the test.
                Assert.Equal(new[] { "Are you sure you want to delete this site: Deleted Site?" },
                    Windows.Answer(() => page.Press("Delete_button"), DialogResult.Yes));
                Assert.DoesNotContain("Deleted Site", page.Find<ListBox>("listBoxAdminSites").Items.Cast<string>());
            }
            Assert.DoesNotContain("Deleted Site", ConfiguratorTests.Config().GetItems("FTPServers"));
        }

        [Fact]
        public void SiteWithoutANameIsRefusedUnlessTheServerNameIsTaken()
        {
            using (MainForm form = ConfiguratorTests.Open(1))
            {
                // windows[0] is the site dialog. Pressing OK with no name raises the question that
                // the DialogResult.No answers, and then the callback closes the dialog itself.
                var windows = Windows.Answer(() => ConfiguratorTests.Page(form).Press("Add_button"),
                    (Action<Form>)(f =>
                    {
                        f.Find<TextBox>("IPAddress_textBox").Text = "unnamed.example.com";
                        f.Find<TextBox>("UserID_textBox").Text = "bob";
                        f.Press("OK_button");
                        f.Close();
                    }),
                    DialogResult.No);
                Assert.Equal("Site name is required. Use the server URL for site name?", windows[1]);
            }
            // Answering No means the server name must not have been saved as a site name.
            Assert.DoesNotContain("unnamed.example.com", ConfiguratorTests.Config().GetItems("FTPServers"));
        }

        [Fact]
        public void SiteWithALetterInItsPortIsRefusedAndNothingIsSaved()
        {
            using (MainForm form = ConfiguratorTests.Open(1))
            {
                // DialogResult.OK dismisses the port error, and the callback then closes the
                // dialog without saving.
                var windows = Windows.Answer(() => ConfiguratorTests.Page(form).Press("Add_button"),
                    (Action<Form>)(f =>
                    {
                        f.Find<TextBox>("SiteName_textBox").Text = "Port Site";
                        f.Find<TextBox>("IPAddress_textBox").Text = "port.example.com";
                        f.Find<TextBox>("UserID_textBox").Text = "bob";
                        f.Find<TextBox>("FTPPort_textBox").Text = "21a";
                        f.Press("OK_button");
                        f.Close();
                    }),
                    DialogResult.OK);
                // The message ends with a space, which an exact match must keep.
                Assert.Equal("Connect port and timeout must be whole numbers. ", windows[1]);
            }
            Assert.DoesNotContain("Port Site", ConfiguratorTests.Config().GetItems("FTPServers"));
        }

        [Fact]
        public void TransferModeCanBeChosenAgainAfterSwitchingFromHttpToFtp()
        {
            using (MainForm form = ConfiguratorTests.Open(1))
            {
                bool ascii = false, binary = false;
                Windows.Answer(() => ConfiguratorTests.Page(form).Press("Add_button"),
                    (Action<Form>)(f =>
                    {
                        ComboBox type = f.Find<ComboBox>("ServerType_comboBox");
                        // Choosing HTTP first and then FTP in the same dialog is what the test
                        // checks. The radio buttons must be enabled again afterwards.
                        type.SelectedItem = "HTTP";
                        type.SelectedItem = "FTP";
                        ascii = f.Find<RadioButton>("ASCII_radioButton").Enabled;
                        binary = f.Find<RadioButton>("Binary_radioButton").Enabled;
                        // Closing instead of pressing OK leaves the configuration untouched.
                        f.Close();
                    }));
                Assert.True(ascii);
                Assert.True(binary);
            }
        }
    }
}
