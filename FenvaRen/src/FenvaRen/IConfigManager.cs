namespace FenvaRen
{
    /// <summary>
    /// The configuration as the programs see it: a machine store and a user store opened at the
    /// same path. Reads look in the user store first and then in the machine store; writes and
    /// deletes go to the store of Scope. ImportVersion is declared in IConfigManager.Import.cs.
    /// </summary>
    public partial interface IConfigManager
    {
        /// <summary>
        /// Ends with a directory separator, so file names can be appended to it.
        /// </summary>
        string InstallDir { get; }
        ConfigScope Scope { get; }
        /// <summary>
        /// The data folder of Scope: ProgramData\ for admin, UserData\user\ for user.
        /// </summary>
        string AppDataDir { get; }
        /// <summary>
        /// The folder holding one data folder per user.
        /// </summary>
        string UserDataDir { get; }
        bool UseLMCryptforCU { get; }
        string FWDataDir { get; }
        string FWINIDir { get; }
        string FWLogDir { get; }

        IConfigManager DescendPath(string strSubPath);
        IConfigManager DescendPath(string strSubPath, bool bCreate);

        /// <summary>
        /// Throws when neither store holds the value.
        /// </summary>
        TheType Read<TheType>(string strPath);
        TheType Read<TheType>(string strPath, TheType defaultValue);
        /// <summary>
        /// A relative path value is resolved under AppDataDir.
        /// </summary>
        string ReadPath(string strPath, string defaultValue);
        void Write<TheType>(string strPath, TheType value);
        void Write<TheType>(string strSubKey, string strName, TheType value);
        /// <summary>
        /// False when the store of Scope holds no such value.
        /// </summary>
        bool DeleteSetting(string strPath);
        /// <summary>
        /// Throws ArgumentException for a key that exists only in the machine store while Scope is
        /// user.
        /// </summary>
        void DeleteKey(string strPath);
        string[] GetItems(string strPath);

        /// <summary>
        /// Returns "" when no password is stored.
        /// </summary>
        string ReadPassword(string strUserName, string strPath);
        /// <summary>
        /// bAllowShow tells whether the clear text may be shown: not for a password that comes
        /// from the machine store while Scope is user.
        /// </summary>
        string ReadPassword(string strUserName, string strPath, out bool bAllowShow);
        void WritePassword(string strUserName, string strPath, string strPassword);

        /// <summary>
        /// The path of a file in AppDataDir\strFolder; the folder is created.
        /// </summary>
        string GetStoreFilePath(string strFolder, string strFileName);
        /// <summary>
        /// The path of a file in the machine's ProgramData\strFolder; the folder is created when
        /// possible.
        /// </summary>
        string GetSystemFilePath(string strFolder, string strFileName);
        /// <summary>
        /// The store path if the file is there, else the system path if it is there, else "".
        /// </summary>
        string GetLoadFilePath(string strFolder, string strFileName);
        void DeleteStoredFiles(string strFolder, string strFileName);

        /// <summary>
        /// The names of prior versions whose settings can be imported: the app name with an older
        /// version number.
        /// </summary>
        string[] InitVersions(ConfigScope scope);
        void SetPermissions(string strAccount);
    }
}
