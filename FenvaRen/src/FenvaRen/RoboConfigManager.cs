using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Xml;
using Common.Logging;
using Microsoft.Win32;

namespace FenvaRen
{
    /// <summary>
    /// IConfigManager over two stores of type T opened at the same path: LMConfig in the machine
    /// scope and CUConfig in the user scope. Reads look in CUConfig first and then in LMConfig;
    /// writes and deletes go to the store of Scope. Machine scope is granted only when the machine
    /// store is writable, otherwise Scope is user. A store missing at a path is null.
    /// </summary>
    public class RoboConfigManager<T> : IConfigManager where T : IRoboConfig, new()
    {
        private static readonly ILog logger = LogManager.GetLogger("RoboConfigManager");
        private readonly string m_strAppName;
        // The machine store at the root, where the settings of the whole configuration live.
        private readonly T m_RootLM;
        // The scope InitVersions last listed the prior versions from (null: none listed yet).
        private ConfigScope? m_VersionScope;

        public RoboConfigManager(ConfigScope configScope)
            : this(ConfigHelpers.c_strConfigName, configScope, true)
        {
        }

        /// <summary>
        /// Opens the configuration of strAppName, creating it when bCreate is set. Scope is
        /// admin only when admin is asked for and the machine store is writable.
        /// </summary>
        public RoboConfigManager(string strAppName, ConfigScope configScope, bool bCreate)
        {
            m_strAppName = strAppName;
            LMConfig = OpenStore(strAppName, ConfigScope.admin, bCreate);
            CUConfig = OpenStore(strAppName, ConfigScope.user, bCreate);
            m_RootLM = LMConfig;
            Scope = configScope == ConfigScope.admin && LMConfig != null && LMConfig.Writable ? ConfigScope.admin : ConfigScope.user;
        }

        private RoboConfigManager(RoboConfigManager<T> parent, T lmConfig, T cuConfig)
        {
            m_strAppName = parent.m_strAppName;
            m_RootLM = parent.m_RootLM;
            Scope = parent.Scope;
            LMConfig = lmConfig;
            CUConfig = cuConfig;
        }

        public T LMConfig { get; private set; }
        public T CUConfig { get; private set; }
        public ConfigScope Scope { get; private set; }

        public string InstallDir
        {
            get { return LMConfig != null ? LMConfig.InstallDir : CUConfig.InstallDir; }
        }

        public string AppDataDir
        {
            get
            {
                string strSystem, strUser;
                ConfigHelpers.GetConfigPaths(InstallDir, out strSystem, out strUser);
                return Scope == ConfigScope.admin ? strSystem : strUser;
            }
        }

        public string UserDataDir
        {
            get { return Path.Combine(InstallDir, "UserData"); }
        }

        /// <summary>
        /// The machine-wide setting UseLMForCU: user passwords are encrypted with the machine key,
        /// so an administrator can export them.
        /// </summary>
        public bool UseLMCryptforCU
        {
            get
            {
                if (m_RootLM == null)
                    return false;
                try
                {
                    return m_RootLM.Read<bool>("UseLMForCU");
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public string FWDataDir
        {
            get { return Path.Combine(GetSystemFilePath("FrameWork", ""), "data"); }
        }

        public string FWINIDir
        {
            get { return Path.Combine(GetSystemFilePath("FrameWork", ""), "ini"); }
        }

        public string FWLogDir
        {
            get { return Path.Combine(GetSystemFilePath("FrameWork", ""), "logs"); }
        }

        #region Stores

        private static T OpenStore(string strAppName, ConfigScope configScope, bool bCreate)
        {
            T store = new T();
            try
            {
                if (bCreate)
                    store.Create(strAppName, configScope);
                else
                    store.Open(strAppName, configScope);
                return store;
            }
            catch (KeyNotFoundException)
            {
                return default(T);
            }
            catch (FileNotFoundException)
            {
                return default(T);
            }
        }

        /// <summary>
        /// The key strSubPath below parent, or null when it is missing (and not created).
        /// </summary>
        private static T OpenChild(T parent, string strSubPath, bool bCreate)
        {
            if (parent == null)
                return default(T);
            if (strSubPath.Length == 0)
                return parent;
            T child = new T();
            try
            {
                if (bCreate)
                    child.Create(parent, strSubPath);
                else
                    child.Open(parent, strSubPath);
                return child;
            }
            catch (KeyNotFoundException)
            {
                return default(T);
            }
            catch (XmlException)
            {
                return default(T);
            }
        }

        private IEnumerable<T> ReadOrder
        {
            get
            {
                if (CUConfig != null && CUConfig.Readable)
                    yield return CUConfig;
                if (LMConfig != null && LMConfig.Readable)
                    yield return LMConfig;
            }
        }

        private T ScopeStore
        {
            get
            {
                T store = Scope == ConfigScope.admin ? LMConfig : CUConfig;
                if (store == null)
                    throw new KeyNotFoundException("The key is not in the " + Scope + " configuration");
                return store;
            }
        }

        #endregion

        public IConfigManager DescendPath(string strSubPath)
        {
            return DescendPath(strSubPath, true);
        }

        /// <summary>
        /// With bCreate the key is created in the store of Scope; the other store is opened
        /// where it has the key. Throws KeyNotFoundException when neither store has it.
        /// </summary>
        public IConfigManager DescendPath(string strSubPath, bool bCreate)
        {
            T lmConfig = OpenChild(LMConfig, strSubPath, bCreate && Scope == ConfigScope.admin);
            T cuConfig = OpenChild(CUConfig, strSubPath, bCreate && Scope == ConfigScope.user);
            if (lmConfig == null && cuConfig == null)
                throw new KeyNotFoundException(strSubPath);
            return new RoboConfigManager<T>(this, lmConfig, cuConfig);
        }

        #region Read & Write

        public TheType Read<TheType>(string strPath)
        {
            Exception lastError = null;
            foreach (T store in ReadOrder)
            {
                try
                {
                    return store.Read<TheType>(strPath);
                }
                catch (Exception e)
                {
                    lastError = e;
                }
            }
            throw lastError ?? new KeyNotFoundException(strPath);
        }

        public TheType Read<TheType>(string strPath, TheType defaultValue)
        {
            try
            {
                return Read<TheType>(strPath);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// A path value with environment variables (%APPDATA%...) expanded.
        /// </summary>
        public string ReadPath(string strPath, string defaultValue)
        {
            return Environment.ExpandEnvironmentVariables(Read<string>(strPath, defaultValue));
        }

        public void Write<TheType>(string strPath, TheType value)
        {
            ScopeStore.Write(strPath, (object)value);
        }

        public void Write<TheType>(string strSubKey, string strName, TheType value)
        {
            Write(strSubKey.Length == 0 ? strName : strName.Length == 0 ? strSubKey : strSubKey + "\\" + strName, value);
        }

        public bool DeleteSetting(string strPath)
        {
            return ScopeStore.DeleteSetting(strPath);
        }

        public void DeleteKey(string strPath)
        {
            if (Scope == ConfigScope.user && OpenChild(CUConfig, strPath, false) == null && OpenChild(LMConfig, strPath, false) != null)
                throw new ArgumentException(strPath + " is a system-wide setting", "strPath");
            ScopeStore.DeleteKey(strPath);
        }

        /// <summary>
        /// The subkeys of strPath in both stores, those of the user store first.
        /// </summary>
        public string[] GetItems(string strPath)
        {
            List<string> items = new List<string>();
            foreach (T store in ReadOrder)
            {
                T key = OpenChild(store, strPath, false);
                if (key == null)
                    continue;
                foreach (string strItem in key.GetItems())
                    if (!items.Contains(strItem))
                        items.Add(strItem);
            }
            return items.ToArray();
        }

        public string ReadPassword(string strUserName, string strPath)
        {
            bool bAllowShow;
            return ReadPassword(strUserName, strPath, out bAllowShow);
        }

        public string ReadPassword(string strUserName, string strPath, string defaultValue)
        {
            foreach (T store in ReadOrder)
            {
                try
                {
                    return store.ReadPassword(strUserName, strPath);
                }
                catch (Exception)
                {
                }
            }
            return defaultValue;
        }

        public string ReadPassword(string strUserName, string strPath, out bool bAllowShow)
        {
            bAllowShow = true;
            foreach (T store in ReadOrder)
            {
                try
                {
                    string strPassword = store.ReadPassword(strUserName, strPath);
                    bAllowShow = store.Scope == Scope;
                    return strPassword;
                }
                catch (Exception)
                {
                }
            }
            return "";
        }

        public void WritePassword(string strUserName, string strPath, string strPassword)
        {
            T store = ScopeStore;
            store.UseLMCryptforCU = UseLMCryptforCU;
            store.WritePassword(strUserName, strPath, strPassword);
        }

        #endregion

        #region Files

        private static string BuildPath(string strBase, string strFolder, string strFileName)
        {
            return Path.Combine(Path.Combine(strBase, strFolder), strFileName);
        }

        public string GetStoreFilePath(string strFolder, string strFileName)
        {
            Directory.CreateDirectory(Path.Combine(AppDataDir, strFolder));
            return BuildPath(AppDataDir, strFolder, strFileName);
        }

        public string GetSystemFilePath(string strFolder, string strFileName)
        {
            string strSystem, strUser;
            ConfigHelpers.GetConfigPaths(InstallDir, out strSystem, out strUser);
            try
            {
                Directory.CreateDirectory(Path.Combine(strSystem, strFolder));
            }
            catch (UnauthorizedAccessException)
            {
                // A user may read the machine's files but not create its folders.
            }
            return BuildPath(strSystem, strFolder, strFileName);
        }

        public string GetLoadFilePath(string strFolder, string strFileName)
        {
            string strSystem, strUser;
            ConfigHelpers.GetConfigPaths(InstallDir, out strSystem, out strUser);
            string strPath = BuildPath(AppDataDir, strFolder, strFileName);
            if (File.Exists(strPath))
                return strPath;
            strPath = BuildPath(strSystem, strFolder, strFileName);
            if (File.Exists(strPath))
                return strPath;
            return "";
        }

        public void DeleteStoredFiles(string strFolder, string strFileName)
        {
            string strPath = BuildPath(AppDataDir, strFolder, strFileName);
            if (File.Exists(strPath))
                File.Delete(strPath);
        }

        #endregion

        #region Versions

        /// <summary>
        /// The prior versions found in the registry of the scope (Self: this manager's scope):
        /// keys named after the product with another version than this one.
        /// </summary>
        public string[] InitVersions(ConfigScope scope)
        {
            if (scope == ConfigScope.Self)
                scope = Scope;
            m_VersionScope = scope;
            List<string> versions = new List<string>();
            RegistryKey baseKey = scope == ConfigScope.admin ? Registry.LocalMachine : Registry.CurrentUser;
            using (RegistryKey software = baseKey.OpenSubKey("Software", false))
            {
                if (software != null)
                {
                    foreach (string strName in software.GetSubKeyNames())
                    {
                        // Key names compare without case, as the registry does; the product part
                        // is given in the product's own spelling.
                        string strVersion = ConfigHelpers.c_strApp + strName.Substring(Math.Min(strName.Length, ConfigHelpers.c_strApp.Length));
                        if (strName.StartsWith(ConfigHelpers.c_strApp + " ", StringComparison.OrdinalIgnoreCase) && strVersion != ConfigHelpers.c_strAppName)
                            versions.Add(strVersion);
                    }
                }
            }
            return versions.ToArray();
        }

        /// <summary>
        /// Exports the prior version's configuration of the scope InitVersions listed it from (else
        /// of this scope) beside its file and merges the export into this configuration. A failure
        /// is recorded in results under the version.
        /// </summary>
        public void ImportVersion(string strVersion, out ImportSettingsResults results)
        {
            results = new ImportSettingsResults();
            try
            {
                RoboXMLConfig target = ScopeStore as RoboXMLConfig;
                if (target == null)
                    throw new NotSupportedException("Settings can only be imported into an XML configuration");
                RoboXMLConfig source = new RoboXMLConfig();
                source.Open(strVersion, m_VersionScope ?? Scope);
                string strExport = source.Export(false, source.InstallDir);
                target.Import(strExport, results);
            }
            catch (Exception e)
            {
                logger.Error("Could not import the settings of " + strVersion, e);
                results.m_Failures[strVersion] = e;
            }
        }

        #endregion

        /// <summary>
        /// Gives the account (the service's logon) full control of the machine configuration.
        /// </summary>
        public void SetPermissions(string strAccount)
        {
            LMConfig.GrantPermission(strAccount);
            SecurityIdentifier sid;
            try
            {
                sid = (SecurityIdentifier)new NTAccount(strAccount).Translate(typeof(SecurityIdentifier));
            }
            catch (IdentityNotMappedException e)
            {
                logger.Warn("Unknown account " + strAccount, e);
                return;
            }
            string strSystem, strUser;
            ConfigHelpers.GetConfigPaths(InstallDir, out strSystem, out strUser);
            ConfigHelpers.SetFullControl(sid, strSystem, logger);
        }
    }
}
