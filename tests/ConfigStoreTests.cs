/*
 * Checks values written through RoboConfigManager over RoboXMLConfig by reading them back through
 * a newly opened manager. Each test writes under its own fresh key, so tests sharing the store
 * never see each other's values. Some tests call RoboXMLConfig.ReloadConfig before reading, so the
 * value has to come back from the stored file. Machine and user scope managers are opened on the
 * same configuration name, and the tests pin how a value in one scope shows through the other.
 */
using System;
using System.Text;
using FenvaRen;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The configuration round trip through RoboConfigManager over the XML stores, which
    /// TestInstall puts in a temp folder.
    /// </summary>
    public class ConfigStoreTests
    {
        private static string NewKey()
        {
            // "Test" followed by 32 hex digits, unique to each call.
            return "Test" + Guid.NewGuid().ToString("N");
        }

        private static RoboConfigManager<RoboXMLConfig> Open(ConfigScope scope)
        {
            return new RoboConfigManager<RoboXMLConfig>(ConfigHelpers.c_strConfigName, scope, true);
        }

        [Fact]
        public void MachineScopeValueIsWrittenAndReadBackFromTheFile()
        {
            string strKey = NewKey();
            RoboConfigManager<RoboXMLConfig> machine = Open(ConfigScope.Machine);
            Assert.Equal(ConfigScope.Machine, machine.Scope);
            machine.DescendPath("FTP", true).Write(strKey, 42);

            // Reloading before the read means the 42 must have reached the file.
            RoboXMLConfig.ReloadConfig();
            Assert.Equal(42, Open(ConfigScope.Machine).DescendPath("FTP").Read(strKey, 0));
        }

        [Fact]
        public void UserValueIsReadOverMachineValue()
        {
            string strKey = NewKey();
            Open(ConfigScope.Machine).Write(strKey, "machine");
            IConfigManager user = Open(ConfigScope.User);
            // The user scope has no value of its own yet, so it reads the machine value.
            Assert.Equal("machine", user.Read(strKey, ""));

            user.Write(strKey, "user");
            Assert.Equal("user", user.Read(strKey, ""));
            // After the user-scope write, a machine-scope manager also reads "user".
            Assert.Equal("user", Open(ConfigScope.Machine).Read(strKey, ""));
        }

        [Fact]
        public void DeleteSettingRemovesOnlyTheScopesValue()
        {
            string strKey = NewKey();
            IConfigManager machine = Open(ConfigScope.Machine);
            machine.Write(strKey, true);
            // DeleteSetting returns false when the user scope holds no value for the key, and the
            // machine value is left in place.
            Assert.False(Open(ConfigScope.User).DeleteSetting(strKey));
            Assert.True(machine.Read(strKey, false));

            Assert.True(machine.DeleteSetting(strKey));
            Assert.False(machine.Read(strKey, false));
            // Read with a default returns the default once the key is gone, while Read without one
            // throws XmlException.
            Assert.Throws<System.Xml.XmlException>(() => machine.Read<bool>(strKey));
        }

        [Fact]
        public void PasswordIsStoredEncryptedAndReadBack()
        {
            string strKey = NewKey() + "Password";
            RoboConfigManager<RoboXMLConfig> machine = Open(ConfigScope.Machine);
            machine.WritePassword("", strKey, "s3cret");

            // Read<byte[]> returns the stored bytes as they are, which must differ from the
            // password's plain UTF-8 bytes.
            byte[] stored = machine.Read<byte[]>(strKey);
            Assert.NotEqual(Encoding.UTF8.GetBytes("s3cret"), stored);
            RoboXMLConfig.ReloadConfig();
            bool bAllowShow;
            Assert.Equal("s3cret", Open(ConfigScope.Machine).ReadPassword("", strKey, out bAllowShow));
            Assert.True(bAllowShow);
        }
    }
}
