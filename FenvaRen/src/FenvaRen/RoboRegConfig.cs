/*
 * Implements IRoboConfig on the Windows registry. Each instance is bound to one key under Software
 * in HKEY_LOCAL_MACHINE for admin scope, or HKEY_CURRENT_USER for any other scope, and an Open or
 * Create call must succeed before any read or write. Open and Create try for write access first
 * and fall back to read-only, recording the result in Writable. They also append the subkey to
 * XPath, so a child instance can be opened relative to its parent. Booleans and enums are stored
 * as integers, and passwords go through ConfigHelpers encryption except for the anonymous user.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO;

namespace FenvaRen
{
    class RoboRegConfig : IRoboConfig
    {
        /// <summary>
        /// Null until an Open or Create succeeds; Readable reports this, and the other members use
        /// it without checking.
        /// </summary>
        Microsoft.Win32.RegistryKey m_hKey;

        public string InstallDir
        {
            get
            {
                try
                {
                    // Any exception, such as a missing value, falls back to
                    // ConfigHelpers.GetInstallDir.
                    return Read<string>("InstallDir");
                }
                catch
                {
                    return ConfigHelpers.GetInstallDir();
                }
            }
        }

        public bool Readable
        {
            get { return m_hKey != null; }
        }
        /// <summary>
        /// False when only read access could be obtained for the key.
        /// </summary>
        public bool Writable { get; private set; }
        /// <summary>
        /// Path relative to the base key. It starts as "Software", and each successful Open or
        /// Create appends a backslash and the subkey, so an instance should be opened only once.
        /// </summary>
        public string XPath { get; private set; }
        public ConfigScope Scope { get; private set; }
        public bool UseLMCryptforCU { private get; set; }

        /// <summary>
        /// DeleteSubKeyTree throws ArgumentException when the subkey does not exist; that case is
        /// ignored, so a repeated delete does nothing.
        /// </summary>
        public void DeleteKey(string strPath)
        {
            try
            {
                m_hKey.DeleteSubKeyTree(strPath);
            }
            catch (ArgumentException)
            {
            }
        }

        /// <summary>
        /// With false, a missing value is not an error, so this returns true whether or not the
        /// value existed.
        /// </summary>
        public bool DeleteSetting(string strPath)
        {
            m_hKey.DeleteValue(strPath, false);
            return true;
        }

        public string[] GetItems()
        {
            return m_hKey.GetSubKeyNames();
        }
        public string[] GetSettings()
        {
            return m_hKey.GetValueNames();
        }
        /// <summary>
        /// Reads a value and converts it to TheType. A missing value throws from GetValueKind.
        /// </summary>
        public TheType Read<TheType>(string strPath)
        {
            Microsoft.Win32.RegistryValueKind oValueKind = m_hKey.GetValueKind(strPath);
            // String values read as bool are matched after lowercasing: "On", "TRUE", "yes" or "1"
            // give true, and any other text gives false. For example, "Yes" becomes true.
            if (oValueKind == Microsoft.Win32.RegistryValueKind.String && typeof(TheType) == typeof(bool))
            {
                object bRes = false;
                switch (((string)m_hKey.GetValue(strPath)).ToLower())
                {
                    case "on":
                    case "true":
                    case "yes":
                    case "1":
                        bRes = true;
                        break;
                    default:
                        break;
                }
                // Because TheType is generic, this rewrite binds to Write(string, object) and
                // stores 1 or 0 as an integer, so later reads take the conversion path below.
                // Failures are ignored, so the parsed value is still returned.
                try
                {
                    if (Writable)
                        this.Write(strPath, (TheType)bRes);
                }
                catch (System.Exception)
                {
                }
                return (TheType)bRes;
            }
            object oVal = m_hKey.GetValue(strPath);
            // IConvertible values go through Convert.ChangeType; for example, a stored integer 1
            // read as bool gives true. String arrays and byte arrays are not IConvertible and are
            // cast directly.
            if (oVal is System.IConvertible)
                return (TheType)System.Convert.ChangeType(m_hKey.GetValue(strPath), typeof(TheType));
            return (TheType)m_hKey.GetValue(strPath);
        }

        /// <summary>
        /// Binary values are always decrypted. String values are decrypted unless the user name is
        /// "anonymous" in any case, and then they are returned as stored. Any other registry kind
        /// yields an empty string.
        /// </summary>
        public string ReadPassword(string strUserName, string strPath)
        {
            Microsoft.Win32.RegistryValueKind oValueKind = m_hKey.GetValueKind(strPath);
            switch (oValueKind)
            {
                case Microsoft.Win32.RegistryValueKind.Binary:                    
                    return ConfigHelpers.DeCrypt((byte[])m_hKey.GetValue(strPath));
                case Microsoft.Win32.RegistryValueKind.String:
                    if (strUserName.ToLower() == "anonymous")
                        return m_hKey.GetValue(strPath) as string;
                    else
                        return ConfigHelpers.DeCrypt((string)m_hKey.GetValue(strPath));
            }
            return "";
        }
        public void Write(string strPath, byte[] value)
        {
            m_hKey.SetValue(strPath, value);
        }
        public void Write(string strPath, string[] value)
        {
            m_hKey.SetValue(strPath, value);
        }
        public void Write(string strPath, string value)
        {
            m_hKey.SetValue(strPath, value);
        }
        public void Write(string strPath, int value)
        {
            m_hKey.SetValue(strPath, value);
        }
        /// <summary>
        /// Stored as the integers 1 and 0, which Read converts back through ChangeType.
        /// </summary>
        public void Write(string strPath, bool value)
        {
            if (value)
                m_hKey.SetValue(strPath, 1);
            else
                m_hKey.SetValue(strPath, 0);
        }
        public void Write(string strSubPath, object value)
        {
            // Enums are stored as their integer value; for example, an enum member with value 2 is
            // written as 2.
            if (value.GetType() == typeof(bool) || value.GetType().IsEnum)
                m_hKey.SetValue(strSubPath, Convert.ToInt32(value));
            else
                m_hKey.SetValue(strSubPath, value);
        }

        /// <summary>
        /// Mirrors ReadPassword: the anonymous user's password is stored as plain text. Any other
        /// password is stored as EnCrypt's result, and SetValue picks the registry kind from that
        /// result's type.
        /// </summary>
        public void WritePassword(string strUserName, string strPath, string strPassword)
        {
            if (strUserName.ToLower() == "anonymous")
                m_hKey.SetValue(strPath, strPassword);
            else
                m_hKey.SetValue(strPath, ConfigHelpers.EnCrypt(strPassword, UseLMCryptforCU, Scope));            
        }

        /// <summary>
        /// Admin scope maps to HKEY_LOCAL_MACHINE and every other scope to HKEY_CURRENT_USER.
        /// </summary>
        private Microsoft.Win32.RegistryKey BaseKey
        {
            get
            {
                if (Scope == ConfigScope.admin)
                    return Microsoft.Win32.Registry.LocalMachine;
                return Microsoft.Win32.Registry.CurrentUser;
            }
        }
        public void Open(string InstallDir, string username)
        {
            throw new NotImplementedException("Not supported with old registry config store");
        }
        /// <summary>
        /// A missing key on the writable attempt is turned into SecurityException so the read-only
        /// retry below handles it the same way as denied access. For example, a new instance given
        /// admin and "App" opens HKEY_LOCAL_MACHINE\Software\App with XPath "Software\App".
        /// </summary>
        public void Open(ConfigScope configScope, string strXPath)
        {
            this.Scope = configScope;
            try   
            {
                m_hKey = BaseKey.OpenSubKey(this.XPath + @"\" + strXPath, true);
                if (m_hKey == null)
                    throw new System.Security.SecurityException();
                Writable = true;
                this.XPath = this.XPath + @"\" + strXPath;
            }
            catch (System.Security.SecurityException)
            {
               
                m_hKey = BaseKey.OpenSubKey(this.XPath + @"\" + strXPath);
                // Only a key that is missing in both attempts throws, and the message carries the
                // full relative path.
                if (m_hKey == null)
                    throw new KeyNotFoundException(this.XPath + @"\" + strXPath);
                Writable = false;
                this.XPath = this.XPath + @"\" + strXPath;
            }
        }
        /// <summary>
        /// Copies the parent's path and scope and then appends the subkey; for example,
        /// "Software\App" plus "Sub" gives "Software\App\Sub".
        /// </summary>
        public void Open(IRoboConfig parent, string strSubKey)
        {
            this.XPath = parent.XPath;
            this.Open(parent.Scope, strSubKey);
        }
        /// <summary>
        /// CreateSubKey opens an existing key or creates any missing keys along the path. When that
        /// is refused, the key is opened read-only and must already exist.
        /// </summary>
        public void Create(ConfigScope configScope, string strXPath)
        {
            this.Scope = configScope;
            try
            {
                m_hKey = BaseKey.CreateSubKey(this.XPath + @"\" + strXPath);
                if (m_hKey == null)
                    throw new UnauthorizedAccessException();
                Writable = true;
                this.XPath = this.XPath + @"\" + strXPath;
            }
            catch (System.UnauthorizedAccessException)
            {
                m_hKey = BaseKey.OpenSubKey(this.XPath + @"\" + strXPath);
                if (m_hKey == null)
                    throw new KeyNotFoundException(this.XPath + @"\" + strXPath);
                Writable = false;
                this.XPath = this.XPath + @"\" + strXPath;
            }
        }
        public void Create(IRoboConfig parent, string strSubKey)
        {
            this.XPath = parent.XPath;
            this.Create(parent.Scope, strSubKey);
        }

        public RoboRegConfig()
        {
            this.Scope = ConfigScope.admin;
            this.XPath = @"Software";
        }
        public void Open(string strAppName, ConfigScope configScope)
        {
            Open(configScope, strAppName);
        }
        public void Create(string strAppName, ConfigScope configScope)
        {
            Create(configScope, strAppName);
        }

        /// <summary>
        /// Adds an allow rule giving the named account FullControl, inherited by subkeys and
        /// values. Any exception raised while building or applying the rule is logged rather than
        /// thrown.
        /// </summary>
        public void GrantPermission(string username)
        {
            try
            {
                System.Security.AccessControl.RegistrySecurity oRegSec = m_hKey.GetAccessControl();
                oRegSec.AddAccessRule(new System.Security.AccessControl.RegistryAccessRule(
                    username,
                    System.Security.AccessControl.RegistryRights.FullControl,
                    System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    System.Security.AccessControl.PropagationFlags.None, 
                    System.Security.AccessControl.AccessControlType.Allow));
                m_hKey.SetAccessControl(oRegSec);
            }
            catch (Exception e)
            {
                Common.Logging.LogManager.GetLogger<RoboRegConfig>().Error(e);
            }

        }
    }
}
