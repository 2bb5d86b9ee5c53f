/*
 * Builds a LicenseTab over the machine-scope XML configuration and checks that it shows no
 * licence: UpdateLicenseTabEnabled returns true, ActivationType is None, the type label reads
 * "None", the manage button offers removal and the extension button is disabled.
 */
using System.Windows.Forms;
using FenvaRen;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The licence page on this machine, where the licence DLL stand-in holds no licence.
    /// </summary>
    public class LicenceTabTests
    {
        [Fact]
        public void LicencePageShowsTheUnlicensedState()
        {
            LicenseTab tab = new LicenseTab(new RoboConfigManager<RoboXMLConfig>(ConfigHelpers.c_strConfigName, ConfigScope.Machine, true), "Test");
            Assert.True(tab.UpdateLicenseTabEnabled());
            Assert.Equal(RoboLicenseInternals.RoboActivationType.None, tab.ActivationType);
            Assert.Equal("None", tab.Controls.Find("LicenseType_label", true)[0].Text);
            Assert.Equal("Remove Software License", tab.Controls.Find("Manage_button", true)[0].Text);
            Assert.False(tab.Controls.Find("Extension_button", true)[0].Enabled);
        }
    }
}
