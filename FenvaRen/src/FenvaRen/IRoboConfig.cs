/*
 * Contract for a configuration store. The Open and Create overloads select a node by app name and
 * scope, by XPath, as a subkey of another IRoboConfig, or by install dir and user name. Read and
 * the typed Write overloads address settings by path strings, and passwords are stored per user
 * name and path.
 */
namespace FenvaRen
{
    public interface IRoboConfig
    {
        string InstallDir { get; }
        bool UseLMCryptforCU { set; }
        bool Readable { get; }
        bool Writable { get; }
        string XPath { get; }
        ConfigScope Scope { get; }

        void DeleteKey(string strPath);
        /// <summary>
        /// Unlike DeleteKey, this reports an outcome as a bool.
        /// </summary>
        bool DeleteSetting(string strPath);
        string[] GetItems();
        string[] GetSettings();
        /// <summary>
        /// The caller picks the result type, so a single generic method covers what Write splits
        /// into overloads.
        /// </summary>
        TheType Read<TheType>(string strPath);
        string ReadPassword(string strUserName, string strPath);
        void Write(string strPath, byte[] value);
        void Write(string strPath, string[] value);
        void Write(string strPath, string value);
        void Write(string strPath, int value);
        void Write(string strPath, bool value);
        void Write(string strPath, object value);
        void WritePassword(string strUserName, string strPath, string strPassword);
        void Open(string strAppName, ConfigScope configScope);
        void Open(ConfigScope configScope, string strXPath);
        /// <summary>
        /// Takes the parent as the interface type, so any implementation can serve as a parent.
        /// </summary>
        void Open(IRoboConfig parent, string strSubKey);
        void Open(string InstallDir, string username);
        void Create(string strAppName, ConfigScope configScope);
        void Create(ConfigScope configScope, string strXPath);
        void Create(IRoboConfig parent, string strSubKey);
        void GrantPermission(string strLogin);
    }
}
