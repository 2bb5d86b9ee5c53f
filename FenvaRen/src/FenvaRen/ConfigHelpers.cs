/*
 * Shared static helpers for the configurator. They locate the install folder from the registry and
 * derive the ProgramData and per-user UserData folders under it, prune old debug logs from those
 * folders, and choose a writable data path. They also protect and unprotect passwords with DPAPI,
 * decode a legacy 8-character-to-5-character text form, resolve a service's logon account and SID,
 * add folder access rules, and run a one-time or on-demand settings import. The parameterless
 * GetInstallDir caches its answer in a static field, so the path helpers built on it agree on one
 * folder for the life of the process.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.ServiceProcess;
using System.Data;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Text;
using Common.Logging;
using FenvaRen;
using System.Text.RegularExpressions;
using System.Globalization;

namespace FenvaRen
{
    /// <summary>
    /// Holds Extra StringConstants etc required by the Configurator
    /// </summary>
    public static class ConfigHelpers
    {
        /// <summary>
        /// Fixed extra entropy passed to every DPAPI call in this class; a blob protected with it
        /// can only be unprotected by passing the same bytes, so changing them makes previously
        /// stored blobs unreadable.
        /// </summary>
        private static byte[] ByteEntropy = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };
        // not to be used directly. the very first call to GetInstallDir sets this with the correct value
        private static string strInstallDir = null;

        /// <summary>
        /// Protects raw bytes with the machine key, so any account on this machine can unprotect
        /// them through DeCryptBlob.
        /// </summary>
        internal static byte[] EnCryptBlob(byte[] bytes)
        {
            return DPAPI.Encrypt(DPAPI.KeyType.MachineKey, bytes, ByteEntropy, null);
        }
        /// <summary>
        /// Reverses EnCryptBlob and discards the description DPAPI returns; unlike DeCrypt(byte[],
        /// out string) there is no try/catch, so failures reach the caller.
        /// </summary>
        internal static byte[] DeCryptBlob(byte[] data)
        {
            string szDescription = null;
            return DPAPI.Decrypt(data, ByteEntropy, out szDescription);
        }

        /// <summary>
        /// Reads InstallDir from the HKLM key named like c_strAppName once and caches it with a
        /// trailing backslash. A missing key makes OpenSubKey return null and the read throw, and a
        /// missing value throws too; both give the c_strAppName folder under the temp path. That
        /// fallback is cached as well, so an install made later is not picked up by this process.
        /// </summary>
        static internal string GetInstallDir()
        {
            if (strInstallDir == null)
            {
                try
                {
                    RegistryKey lmKey = Registry.LocalMachine.OpenSubKey("Software\\Robo-FTP Server 3.5", false);
                    strInstallDir = (string)lmKey.GetValue("InstallDir");
                    if (!strInstallDir.EndsWith("\\"))
                        strInstallDir += "\\";
                }
                catch (System.Exception)
                {
                    strInstallDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), c_strAppName) + "\\";
                }
            }

            return strInstallDir;
        }

        /// <summary>
        /// Returns the name of the current user's profile folder, not the account name. From
        /// ApplicationData (…\&lt;profile&gt;\AppData\Roaming on major version 6 and later,
        /// …\&lt;profile&gt;\Application Data before) it climbs one level, or two on the newer
        /// layout, and keeps the last segment, &lt;profile&gt;.
        /// </summary>
        private static string GetCurrentUserDirectory()
        {
            string userDir = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;
            if (Environment.OSVersion.Version.Major >= 6)
                userDir = Directory.GetParent(userDir).ToString();
            string[] parts = userDir.Split(Path.DirectorySeparatorChar);
            return parts[parts.Length - 1];
        }

        /// <summary>
        /// Uses the calling user's profile folder name as the UserData subfolder.
        /// </summary>
        public static void GetConfigPaths(string strInstallDir, out string strSystem, out string strUser)
        {
            GetConfigPaths(strInstallDir, out strSystem, out strUser, GetCurrentUserDirectory());
        }
        /// <summary>
        /// Both roots get trailing separators; install dir C:\App\ and user &lt;user&gt; give
        /// C:\App\ProgramData\ and C:\App\UserData\&lt;user&gt;\.
        /// </summary>
        public static void GetConfigPaths(string strInstallDir, out string strSystem, out string strUser, string username)
        {
            strSystem = Path.Combine(strInstallDir, "ProgramData") + "\\";
            strUser = Path.Combine(strInstallDir, "UserData", username) + "\\";
        }
        public static void GetConfigPaths(out string strSystem, out string strUser)
        {
            // A call written as GetInstallDir() binds to the parameterless cached overload rather
            // than the one with an optional version.
            GetConfigPaths(GetInstallDir(), out strSystem, out strUser);
        }

        /// <summary>
        /// Decides which day a debug file belongs to: the first yyyy-MM-dd found anywhere in the
        /// full path, folder names included, wins over the last-write day. A match that is not a
        /// real calendar date makes DateTime.Parse throw, and Prune's outer catch then ends the
        /// whole run.
        /// </summary>
        private static DateTime GetDebugFileDate(FileInfo info, Regex regex)
        {
            DateTime fileDate = info.LastWriteTime.Date; //so the default is just the day of the last write from info

            //in this scenario we ignore the file date and get the date from the end of the file
            Match match = regex.Match(info.FullName);
            if (match.Success)
            {
                System.Globalization.DateTimeFormatInfo dateinfo = new CultureInfo("en-US", false).DateTimeFormat;
                dateinfo.ShortDatePattern = "yyyy'-'MM'-'dd";
                fileDate = DateTime.Parse(match.Value, dateinfo, System.Globalization.DateTimeStyles.None);
            }
            return fileDate;
        }
        /// <summary>
        /// Deletes debug files older than DebugLogPruneDays (default 4). The cutoff is midnight of
        /// today minus that many days, and the test is strictly earlier, so with 4 a file dated
        /// five days ago is removed and one dated four days ago stays. Every failure is swallowed,
        /// and a missing user Debug folder ends the run before the ProgramData one is visited.
        /// </summary>
        public static void Prune()
        {
            try
            {
                Regex regex = new Regex("[0-9]{4}-[0-9]{2}-[0-9]{2}");

                RoboConfigManager<RoboXMLConfig> m_config = new RoboConfigManager<RoboXMLConfig>(ConfigScope.admin);

                // Negated so that AddDays moves the cutoff into the past.
                int nPrune = m_config.Read<int>("DebugLogPruneDays", 4) * -1;

                DateTime Now = DateTime.Now;
                DateTime pruneTime = Now.AddDays(Convert.ToDouble(nPrune));
                DateTime pruneDate = pruneTime.Date;

                string strInstallDir, strPathToDebug;
                // The out order puts the ProgramData root in strInstallDir and the per-user root
                // in strPathToDebug, so the first loop prunes UserData\<user>\Debug.
                GetConfigPaths(out strInstallDir, out strPathToDebug);
                strPathToDebug = Path.Combine(strPathToDebug, "Debug");
                foreach (string szFile in Directory.GetFiles(strPathToDebug))
                {
                    FileInfo fi = new FileInfo(szFile);
                    DateTime fileDate = GetDebugFileDate(fi, regex);
                    if (fileDate < pruneDate)
                        try
                        {
                            // Each delete is guarded on its own, so a locked file is skipped and
                            // the loop continues.
                            File.Delete(szFile);
                        }
                        catch { }
                }
                // Second pass over ProgramData\Debug, done only when the manager reports admin
                // scope.
                if (m_config.Scope == ConfigScope.admin)
                {
                    strInstallDir = Path.Combine(strInstallDir, "Debug");
                    foreach (string szFile in Directory.GetFiles(strInstallDir))
                    {
                        FileInfo fi = new FileInfo(szFile);
                        DateTime fileDate = GetDebugFileDate(fi, regex);
                        if (fileDate < pruneDate)
                            try
                            {
                                File.Delete(szFile);
                            }
                            catch { }
                    }
                }
            }
            catch { }
        }


        /// <summary>
        /// Returns a path for writing data under an optional namespace subfolder. The out order
        /// gives szBaseUserConfig the ProgramData root and szBase the per-user root, despite their
        /// names. Both folders are created. The ProgramData path is returned when
        /// Win32.CheckPathAccess returns true for WriteData; the check is made on the file if it
        /// exists, else on the folder. Otherwise, or when the check throws, the per-user path is
        /// returned.
        /// </summary>
        public static string GetWriteDataDir(string szNameSpace, string szFileName)
        {
            string szBase;
            string szBaseUserConfig;

            GetConfigPaths(out szBaseUserConfig, out szBase);

            // Insert the namespace so you can create subdirectories for different applications
            if (szNameSpace != null && szNameSpace.Length > 0)
            {
                szBase = Path.Combine(szBase, szNameSpace);
                szBaseUserConfig = Path.Combine(szBaseUserConfig, szNameSpace);
            }

            try
            {
                // Directory.CreateDirectory returns normally for a folder that already exists, so
                // this catch is reached only by other errors, and the access check below still
                // decides.
                Directory.CreateDirectory(szBase);
                Directory.CreateDirectory(szBaseUserConfig);
            }
            catch
            {
                //probably already exists 
            }

            string szReturn = szBase;
            string szReturnUserConfig = szBaseUserConfig;

            // With no file name the folder itself is returned.
            if (szFileName != null && szFileName.Length > 0)
            {
                szReturn = Path.Combine(szReturn, szFileName);
                szReturnUserConfig = Path.Combine(szReturnUserConfig, szFileName);
            }

            try
            {
                if (Win32.CheckPathAccess(File.Exists(szReturnUserConfig) ? szReturnUserConfig : szBaseUserConfig, (uint)System.Security.AccessControl.FileSystemRights.WriteData, false))
                    return szReturnUserConfig;
            }
            catch
            {
            }
            return szReturn;
        }

      

        /// <summary>
        /// Encodes the password as UTF-8, with null treated as empty. Admin scope or bUseLMForCU
        /// selects the machine key; otherwise the current user's key is used, which only that user
        /// can unprotect.
        /// </summary>
        internal static byte[] EnCrypt(string Password, bool bUseLMForCU, ConfigScope eScope)
        {
            if (Password == null)
                Password = "";

            UTF8Encoding enc = new UTF8Encoding();
            Byte[] mybytes = enc.GetBytes(Password);

            DPAPI.KeyType keyType;
            if (eScope == ConfigScope.admin || bUseLMForCU)
                keyType = DPAPI.KeyType.MachineKey;
            else
                keyType = DPAPI.KeyType.UserKey;

            byte[] bobEncrypt = DPAPI.Encrypt(keyType, mybytes, ByteEntropy, null);

            return bobEncrypt;
        }

        /// <summary>
        /// Decodes the legacy text form: each group of 8 ASCII characters yields 5 characters.
        /// Input whose length is not a multiple of 8 is returned unchanged, and empty input returns
        /// empty. Null throws at the Length read, which comes before the empty check.
        /// </summary>
        internal static string DeCrypt(string EncryptedPassword)
        {
            /***
             * units of 8 chars, are 40 bits, which is exactly 5 bytes.
             ***/
            Byte Encrypted;
            Byte[] toDecrypt = new Byte[8];
            int cIn, _cOu = 0;
            int chMac = 0;
            long cch = EncryptedPassword.Length;
            if (EncryptedPassword == "")
                return "";
            Byte b;
             _cOu = 0;
            ASCIIEncoding enc = new ASCIIEncoding();
            Byte[] bytes = enc.GetBytes(EncryptedPassword);
            if ((cch % 8) == 0)
            {
                StringBuilder _tmpPassword = new StringBuilder(string.Empty);

                _cOu = cIn = 0;
                while (cIn < cch)
                {
                    for (b = 0; b < 8; b++)
                    {
                        Encrypted = bytes[cIn + b];
                        // Each character is first reduced to a small number. Below '@' it keeps
                        // the low 4 bits plus 22, so '0' (48) becomes 22. Otherwise 2 to 5 is
                        // subtracted depending on the range and the low 5 bits are kept, so 'A'
                        // (65) becomes 31 and 'P' (80) becomes 12.
                        if (Encrypted < '@')
                        {
                            Encrypted = (byte)(Encrypted & 15);
                            Encrypted += 22;
                        }
                        else
                        {
                            if ((Encrypted < '@' + 9))
                                Encrypted -= (byte)2;
                            else if (Encrypted < 'O')
                                Encrypted -= (byte)3;
                            else if (Encrypted < 'U')
                                Encrypted -= (byte)4;
                            else
                                Encrypted -= (byte)5;
                            Encrypted = (byte)(Encrypted & 31);
                        }
                        toDecrypt[b] = (byte)Encrypted;
                    }

                    // toDecrypt[0..4] give the low bits of the five output characters and
                    // toDecrypt[5..7] their high bits. n1 takes bits 2–4 of [5] as bits 5–7. n2
                    // takes bits 0–1 of [5] as 6–7 and bit 4 of [6] as 5. n3 takes bits 1–3 of [6]
                    // as 5–7. n4 takes bit 0 of [6] as 7 and bits 3–4 of [7] as 5–6. n5 takes bits
                    // 0–2 of [7] as 5–7.
                    int n1 = (int)toDecrypt[0] | ((int)toDecrypt[5] & 28) << 3;
                    int n2 = (int)toDecrypt[1] | ((int)toDecrypt[5] & 3) << 6 | ((int)toDecrypt[6] & 16) << 1;
                    int n3 = (int)toDecrypt[2] | ((int)toDecrypt[6] & 14) << 4;
                    int n4 = (int)toDecrypt[3] | ((int)toDecrypt[6] & 1) << 7 | ((int)toDecrypt[7] & 24) << 2;
                    int n5 = (int)toDecrypt[4] | ((int)toDecrypt[7] & 7) << 5;
                    _tmpPassword.Append((char)n1);
                    _tmpPassword.Append((char)n2);
                    _tmpPassword.Append((char)n3);
                    _tmpPassword.Append((char)n4);
                    _tmpPassword.Append((char)n5);
                    cIn += 8;
                    _cOu += 5;
                }
                // The result is cut at the first NUL character; a NUL at index 0 leaves chMac at
                // 0, which also means none was found, so nothing is removed in that case.
                for (cIn = 0; cIn < _tmpPassword.Length; cIn++)
                {
                    if (_tmpPassword[cIn] == 0)
                    {
                        chMac = cIn;
                        break;
                    }
                }
                string szRet = _tmpPassword.ToString();
                if (chMac != 0)
                    szRet = szRet.Remove(chMac);

                return szRet;
            }
            return EncryptedPassword;
        }

        /// <summary>
        /// Unprotects with the shared entropy and decodes as UTF-8; any exception gives false with
        /// password left empty.
        /// </summary>
        internal static bool DeCrypt(byte[] ByteEncryptedPassphrase, out string password)
        {
            password = "";
            try
            {
                string szDescription;
                byte[] DecryptedBytes = DPAPI.Decrypt(ByteEncryptedPassphrase, ByteEntropy, out szDescription);
                UTF8Encoding enc = new UTF8Encoding();

                password = enc.GetString(DecryptedBytes);
                return true;
            }
            catch { }
            return false;
        }
       
        /// <summary>
        /// Returns an empty string on failure, so a failed unprotect cannot be told apart from a
        /// stored empty password.
        /// </summary>
        internal static string DeCrypt(byte[] ByteEncryptedPassphrase)
        {
            string password;
            DeCrypt(ByteEncryptedPassphrase, out password);
            return password;
        }

        /// <summary>
        /// Looks up a service's logon account through WMI Win32_Service, escaping backslashes and
        /// single quotes for the WQL string literal. Only the first match is used. A name with a
        /// backslash has a leading .\ replaced by the machine name (.\svc becomes MACHINE\svc). A
        /// null or LocalSystem name becomes the local name of the LocalSystem SID, and any other
        /// name is returned as is. No match throws FileNotFoundException.
        /// </summary>
        public static string GetServiceLogon(string serviceName)
        {
            string safeServiceName = serviceName == null ? null : serviceName.Replace("\\", "\\\\").Replace("'", "\\'");
            SelectQuery query = new SelectQuery(string.Format("select name, startname from Win32_Service where name = '{0}'", safeServiceName));
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementObject service in searcher.Get())
                {
                    string startname = (string)service["startname"];
                    //if .\User instead of Domain\User they they are using the local computer account
                    if (startname != null && startname.IndexOf('\\') >= 0)
                        return startname.Replace(".\\", Environment.MachineName + '\\');
                    else if (startname == null || startname == "LocalSystem")
                    {
                        // Translating the well-known SID yields the system's own name for that
                        // account, in its display language.
                        SecurityIdentifier LocalSystemSID = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
                        NTAccount LocalSystemAccount = (NTAccount)LocalSystemSID.Translate(typeof(NTAccount));
                        return LocalSystemAccount.Value;
                    }
                    else
                        return startname;
                }
            }
            throw new FileNotFoundException();
        }

        /// <summary>
        /// A missing service, an unresolvable name or any other failure gives null.
        /// </summary>
        public static SecurityIdentifier GetServiceLogonSID(string serviceName)
        {
            try
            {
                var acct = new NTAccount(GetServiceLogon(serviceName));
                var sid = (SecurityIdentifier)acct.Translate(typeof(SecurityIdentifier));
                return sid;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Creates dir if needed and adds an Allow FullControl rule for sid that subfolders and
        /// files inherit. The rule is added to the current ACL, so existing rules are kept.
        /// Failures are logged through logger, which must therefore not be null, and return false.
        /// </summary>
        internal static bool SetFullControl(SecurityIdentifier sid, string dir, ILog logger)
        {
            try
            {
                //make sure the folder exists
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                //get the current directory security access rules..
                DirectorySecurity directorySecurity = Directory.GetAccessControl(dir);

                //append the new rule we made..
                FileSystemAccessRule acl = new FileSystemAccessRule(sid,
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow);
                directorySecurity.AddAccessRule(acl);

                //apply the security..
                Directory.SetAccessControl(dir, directorySecurity);
                return true;
            }
            catch (Exception e)
            {
                logger.WarnFormat("Could not set full control on export config for user {0} at dir {1}", e, sid, dir);
                return false;
            }
        }

        /// <summary>
        /// Gives the named service's logon account ReadData, which on a folder is the right to list
        /// it. The rule is inherited by subfolders only (ContainerInherit without ObjectInherit),
        /// so files get no new rule. A null SID from GetServiceLogonSID makes the rule constructor
        /// throw, and that exception, like any other, is logged instead of thrown.
        /// </summary>
        public static void SetFolderTraverseAccess(string strFolderPath)
        {
            try
            {
                SecurityIdentifier sid = ConfigHelpers.GetServiceLogonSID("RoboFTPServer");
                DirectorySecurity dirAcl = Directory.GetAccessControl(strFolderPath, AccessControlSections.Access);
                FileSystemAccessRule acl = new FileSystemAccessRule(sid, FileSystemRights.ReadData, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow);
                dirAcl.AddAccessRule(acl);

                Directory.SetAccessControl(strFolderPath, dirAcl);
            }
            catch (Exception e)
            {
                LogManager.GetLogger("ConfigHelpers").Error(e);
            }
        }

        internal const string c_ImportCompleteMsg = "Import settings complete!";
        /// <summary>
        /// Also the default version for the registry-reading GetInstallDir below, which opens
        /// Software\&lt;c_strApp&gt; &lt;version&gt;.
        /// </summary>
        public const string c_strVersion = "3.5";
        public const string c_strConfigName = "Robo-FTP_Server 3.5";
        public const string c_strAppName = "Robo-FTP Server 3.5";
        public const string c_strApp = "Robo-FTP Server";
        /// <summary>
        /// Uncached read of InstallDir for an explicit version. Unlike the parameterless overload
        /// it has no fallback, so a missing key or value throws.
        /// </summary>
        internal static string GetInstallDir(string version = c_strVersion)
        {
            RegistryKey regkey = Registry.LocalMachine.OpenSubKey(string.Format("Software\\{0} {1}", c_strApp, version ), false);
            string folder = (string)regkey.GetValue("InstallDir");
            if (!folder.EndsWith("\\"))
                folder += "\\";
            return folder;
        }

        //import the settings into the registry
        public static void ImportSettings(IConfigManager registry, bool bImport, bool bSourceCU, string strImportVersion, string service = null)
        {
            // Runs when ImportOffered is unset or bImport asks for it. It lists importable
            // versions from user or admin scope according to bSourceCU, and stops the named
            // service around the import if it was running. strImportVersion must not be null;
            // empty means the user picks through the ImportSettings form.
            Common.Logging.ILog logger = Common.Logging.LogManager.GetLogger("ImportSettings");
            bool FirstRun = !registry.Read<bool>("ImportOffered", false);

            logger.Debug("bFirstRun = " + FirstRun.ToString());
            logger.Debug("bImport = " + bImport.ToString());

            if (FirstRun || bImport)
            {
                logger.Debug("InitVersions");
                string[] Versions = registry.InitVersions(bSourceCU ? ConfigScope.user : ConfigScope.admin);

                if (Versions.Length > 0)
                {
                    bool restartService = false;
                    ServiceController ctrl = null;
                    if (service != null)
                    {
                        ctrl = new ServiceController(service);
                        try
                        {
                            // Status throws InvalidOperationException for a service that does not
                            // exist; the import then goes ahead with no stop or restart.
                            restartService = ctrl.Status == ServiceControllerStatus.Running;
                        }
                        catch (InvalidOperationException)
                        {
                            restartService = false; 
                            ctrl = null;
                            service = null;
                        }

                        if (restartService)
                        {
                            logger.Info("Stopping service for import");
                            ctrl.Stop();
                            // Waits up to 300 seconds for Stopped before any settings are
                            // imported.
                            ctrl.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(300));
                        }
                    }

                    if (strImportVersion.Length > 0)
                    {
                        //import with a known version..
                        logger.Info("registry.ImportVersion " + strImportVersion);
                        ImportSettingsResults stuff;
                        registry.ImportVersion(strImportVersion, out stuff);
                    }
                    else
                    {
                        //get users input
                        logger.Info("ImportSettings");
                        ImportSettings rImp = new ImportSettings(registry, Versions);
                        // Application.Run shows the form on this thread and returns only when it
                        // closes, so the restart below follows the user's import.
                        Application.Run(rImp);
                    }

                    if (service != null)
                    {
                        // Restarted only if it was running before, so a stopped service stays
                        // stopped.
                        if (restartService)
                        {
                            logger.Info("Starting service after import");
                            ctrl.Start();
                        }
                    }
                }
                else if (bImport)
                {
                    logger.Info("No Settings to Import");
                    MessageBox.Show("No Settings to Import", c_strAppName + " Configurator", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // ImportOffered is recorded after the first pass whether or not anything was
                // imported, so later starts skip the offer unless bImport is set. An exception
                // earlier leaves it unset.
                if (FirstRun)
                {
                    registry.Write("ImportOffered", true);
                }
            }
        }


    }
}
