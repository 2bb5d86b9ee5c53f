/*
 * Stores typed configuration values in an XML document laid out like a registry: elements act as
 * keys, and an element with type and value attributes holds a setting. Each instance keeps an
 * XPath relative to the document element and resolves it against a ReaderWriterManager, either its
 * own or a shared static one picked by scope. Reads and writes take a ReadLock or WriteLock from
 * that manager, normalise the path through RegToX, and dispose the lock on the way out. Export
 * writes a copy whose secret fields are tagged as encrypted or decrypted. Import reverses those
 * tags, re-encrypts for the current scope, rewrites install-directory prefixes and merges the
 * result into the live document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Xml;
using Common.Logging;

namespace FenvaRen
{
  public class RoboXMLConfig : IRoboConfig
  {
    public const string c_szRequiredRoot = "Robo-FTP_Server";
    public const string c_szThisVersion = "3.5";
    /// <summary>
    /// Default document content for each ReaderWriterManager built here; ResetConfig also loads it
    /// to empty both shared files.
    /// </summary>
    public const string c_szXML = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Robo-FTP_Server version=\"3.5.0\"></Robo-FTP_Server>";
    /// <summary>
    /// Shared manager for the user-scope config.xml, used by any instance without its own manager
    /// whose Scope is not admin.
    /// </summary>
    private static ReaderWriterManager CUManager;
    /// <summary>
    /// Shared manager for the admin-scope config.xml, used by any instance without its own manager
    /// whose Scope is admin.
    /// </summary>
    private static ReaderWriterManager LMManager;
    private static ILog logger;
    /// <summary>
    /// Cached install directory, filled lazily by InstallDir or set by the registry lookup in the
    /// private Open.
    /// </summary>
    private string installDir;
    /// <summary>
    /// Per-instance manager; when set, it overrides the scope-based choice in Manager for every
    /// operation.
    /// </summary>
    private ReaderWriterManager m_Rwm;
    
    public RoboXMLConfig() 
    {
      // An empty XPath means the document element itself, so a new instance starts at the root of
      // the admin file.
      Scope = ConfigScope.admin;
      XPath = "";
    }
    
    /// <summary>
    /// Runs before first use of the type, so LMManager and CUManager are non-null for scope-based
    /// instances.
    /// </summary>
    static RoboXMLConfig()
    {
      logger = LogManager.GetLogger<RoboXMLConfig>();
      ReloadConfig();
    }
    public RoboXMLConfig(string configFile) 
      : this()
    {
      m_Rwm = new ReaderWriterManager(configFile, "/" + RoboXMLConfig.c_szRequiredRoot, c_szXML);
      Scope = ConfigScope.admin;
      XPath = "";
    }
    
    public RoboXMLConfig(ConfigScope scope)
      : this() 
    {
      Scope = scope;
    }
    
    /// <summary>
    /// Only the parent's Scope and XPath carry over, not its m_Rwm, so the child resolves against
    /// the shared manager for that scope. Open throws if the subkey is missing, while Create builds
    /// it.
    /// </summary>
    public RoboXMLConfig(RoboXMLConfig parent, string subKey, bool create = false)
      : this(parent.Scope)
    {
      if (create)
        Create(parent, subKey);
      else
        Open(parent, subKey);
    }
    
    public static void FixPermissions()
    {
      // Applies only to the user-scope file; the admin file is not touched.
      CUManager.SetCurrentUserPermission();
    }
    
    /// <summary>
    /// Instances without their own manager look up the static field on every call through Manager,
    /// so they see the new managers at once. "config.xml" is appended directly, so the directories
    /// returned must end with a separator. The old manager is disposed before it is replaced.
    /// </summary>
    public static void ReloadConfig()
    {
      string adminDir;
      string userDir;
      ConfigHelpers.GetConfigPaths(out adminDir, out userDir);
      if (LMManager != null) LMManager.Dispose();
      LMManager = new ReaderWriterManager(adminDir + @"config.xml", "/" + RoboXMLConfig.c_szRequiredRoot, c_szXML);
      if (CUManager != null) CUManager.Dispose();
      CUManager = new ReaderWriterManager(userDir + @"config.xml", "/" + RoboXMLConfig.c_szRequiredRoot, c_szXML);
    }

    public static void ResetConfig()
    {
      // Each shared document is replaced by the bare root and saved; instances with their own
      // m_Rwm keep their files.
      if (LMManager != null)
      {
        LMManager.Document.LoadXml(c_szXML);
        LMManager.SaveDocument();
      }
      if (CUManager != null)
      {
        CUManager.Document.LoadXml(c_szXML);
        CUManager.SaveDocument();
      }
    }

    private ReaderWriterManager Manager
    {
      get { return m_Rwm != null ? m_Rwm : Scope == ConfigScope.admin ? LMManager : CUManager; }
    }
    public bool Readable { get { return Manager.Readable; } }
    public bool Writable { get { return Manager.Writable; } }
    public string FileName { get { return Manager.FileName; } }
    /// <summary>
    /// Passed to ConfigHelpers.EnCrypt in WritePassword and Import to choose the key used for
    /// user-scope secrets.
    /// </summary>
    public bool UseLMCryptforCU { private get; set; }
    /// <summary>
    /// Slash-separated, already encoded by RegToX; every sub-path given to Read, Write, Open and
    /// the rest is appended to it.
    /// </summary>
    public string XPath { get; private set; }
    public ConfigScope Scope { get; private set; }
    public string InstallDir
    {
      get 
      { 
        if (installDir != null)
          return installDir;
        // Read throws XmlException when the element is missing and KeyNotFoundException when it
        // has no attributes; either one falls back to ConfigHelpers. The result is cached in both
        // cases.
        try
        {
          installDir = Read<string>("InstallDir");
        }
        catch
        {
          installDir = ConfigHelpers.GetInstallDir();
        }
        return installDir;
      }
    }
    public static string LMFileName
    {
      get { return LMManager.FileName; }
    }
    #region Read & Write

    #region Read
    /// <summary>
    /// Deletes a config key
    /// </summary>
    /// <param name="strSubPath">The name of the subkey to delete</param>
    /// <remarks>ConfigKeys are like folders</remarks>
    public void DeleteKey(string strSubPath)
    {
      // WriteLock with create false throws KeyNotFoundException for a missing key, which is
      // swallowed, so deleting an absent key does nothing. Removing the element also drops every
      // nested key and setting below it.
      try
      {
        XmlElement node;
        using (WriteLock(ref strSubPath, out node, false))
        {
          node.ParentNode.RemoveChild(node);
          if (logger.IsDebugEnabled)
          logger.DebugFormat("Deleted key {0}/{1}", XPath, strSubPath);
        }
      }
      catch (KeyNotFoundException)
      {
      }
    }

    /// <summary>
    /// Deletes a config value
    /// </summary>
    /// <param name="strSubPath">The name of the value to delete</param>
    /// <returns>true if a value was cleared</returns>
    /// <remarks>ConfigSettings are like files</remarks>
    public bool DeleteSetting(string strSubPath)
    {
      try
      {
        XmlElement node;
        using (WriteLock(ref strSubPath, out node, false))
        {
          // A setting is an attributed element. If it also has child keys, only its attributes go,
          // so the nested keys survive. Otherwise the whole element is removed. An element without
          // attributes is a pure key and is left alone, returning false.
          if (node.HasAttributes)
          {
            if (node.HasChildNodes)
              node.RemoveAllAttributes();
            else
              node.ParentNode.RemoveChild(node);
            if (logger.IsDebugEnabled)
              logger.DebugFormat("Cleared values from {0}/{1}", XPath, strSubPath);
            return true;
          }
          return false;
        }
      }
      catch (KeyNotFoundException)
      {
        return false;
      }
    }
    // Retrieves the subkeys of the current key.
    public string[] GetItems()
    {
      List<string> items = new List<string>();
      string st = "";
      XmlElement node;
      using (ReadLock(ref st, out node))
      {
        // Names are decoded with XmlConvert.DecodeName, so a key written as "A B" is listed as "A
        // B", not in its encoded form.
        foreach (XmlElement child in node.ChildNodes)
        {
          if (child != null)
            items.Add(XmlConvert.DecodeName(child.Name));
        }
      }
      return items.ToArray();
    }
    // Retrieves the subkeys of the current key that hold a value.
    public string[] GetSettings()
    {
      List<string> items = new List<string>();
      string st = "";
      XmlElement node;
      using (ReadLock(ref st, out node))
      {
        foreach (XmlElement child in node.ChildNodes)
        {
          // Unlike GetItems, this keeps only children carrying attributes, that is, those holding
          // a value.
          if (child != null && child.HasAttributes)
            items.Add(XmlConvert.DecodeName(child.Name));
        }
      }
      return items.ToArray();
    }
    // Gets the specified value of the specified subkey
    public TheType Read<TheType>(string strSubPath)
    {
      XmlElement node;
      using (ReadLock(ref strSubPath, out node))
      {
        // A missing element makes ReadLock throw XmlException. An element without attributes falls
        // through to the KeyNotFoundException below.
        if (node.HasAttributes)
        {
          string sType = node.GetAttribute("type");
          string sVal = node.GetAttribute("value");
          object ret;
          // The first letter of the type written by the Write overloads picks the decoder: BINARY,
          // DWORD, MULTI_SZ, PW and SZ start with B, D, M, P and S.
          switch (sType[0])
          {
            case 'B': //binary
              ret = Convert.FromBase64String(sVal);
              break;
            case 'D':
              // DWORD text is parsed as uint, and ChangeType below converts it to the requested
              // type. For example, Write(path, true) stores "1", and Read<bool> turns 1u into
              // true.
              ret = Convert.ToUInt32(sVal);
              break;
            case 'M':
              // Each byte becomes one char, and each NUL ends an entry. Bytes 61 00 62 63 00 give
              // {"a", "bc"}; bytes after the last NUL are dropped.
              byte[] bytes = Convert.FromBase64String(sVal);

              List<string> lst = new List<string>();
              List<char> chrs = new List<char>();
              foreach (byte b in bytes)
              {
                char chr = (char)b;
                if (chr == '\0')
                {
                  lst.Add(new string(chrs.ToArray()));
                  chrs.Clear();
                  continue;
                }
                chrs.Add(chr);
              }
              ret = lst.ToArray();
              break;
            case 'P': //password field
              ret = Convert.FromBase64String(sVal);
              break;
            case 'S':
              ret = sVal;
              break;
            default:
              throw new NotSupportedException(sType);
          }
          if (logger.IsDebugEnabled)
            logger.DebugFormat("Read {0}:{1} from {2}/{3}", sType, ret, XPath, strSubPath);
          // A direct cast covers object, byte[] and string[], which ChangeType cannot convert
          // because arrays are not IConvertible.
          if (typeof(TheType).IsInstanceOfType(ret))
            return (TheType) ret;
          return (TheType) Convert.ChangeType(ret, typeof (TheType));
        }
      }
      throw new KeyNotFoundException(strSubPath);
    }
    public string ReadPassword(string strUserName, string strPath)
    {
      // A PW or BINARY value comes back as byte[] and is decrypted. An SZ value, as WritePassword
      // stores for "anonymous", is returned as plain text.
      object value = Read<object>(strPath);
      if (value.GetType() == typeof(byte[]))
        return ConfigHelpers.DeCrypt((byte[])value);
      else if (typeof(string).IsInstanceOfType(value))
        return (string)value;
      return (string)Convert.ChangeType(value, typeof(string));
    }
    #endregion //Read
    
    #region Write
    public void Write(string strPath, string value, string sType = "SZ")
    {
      XmlElement node;
      // WriteLock creates any missing elements along the path, and both attributes are
      // overwritten, so a setting can change type.
      using (WriteLock(ref strPath, out node))
      {
        node.SetAttribute("type", sType);
        node.SetAttribute("value", value);
        if (logger.IsDebugEnabled)
          logger.DebugFormat("Wrote {0}:{1} to {2}/{3}", sType, value, XPath, strPath);
      }
    } // Sets the specified value of the specified subkey
    public void Write(string strPath, byte[] value, string sType = "BINARY")
    {
      // Bytes are stored as Base64 text, which Read decodes for the B, M and P types.
      Write(strPath, Convert.ToBase64String(value), sType);
    }
    public void Write(string strPath, byte[] value)
    {
      Write(strPath, value, "BINARY");
    }
    public void Write(string strPath, string value)
    {
      Write(strPath, value, "SZ");
    }
    public void Write(string strPath, int value)
    {
      // Stored as decimal text under DWORD, which Read parses back with Convert.ToUInt32.
      Write(strPath, value.ToString(), "DWORD");
    }
    public void Write(string strPath, bool value)
    {
      // Booleans are stored as DWORD 1 or 0, matching the Read<bool> conversion shown there.
      if (value)
        Write(strPath, 1);
      else
        Write(strPath, 0);
    }
    public void Write(string strPath, string[] values)
    {
      // Each string is ASCII-encoded and followed by a NUL byte, which Read's M case splits on.
      // {"a", "bc"} becomes 61 00 62 63 00. Characters outside ASCII are replaced by '?' under
      // Encoding.ASCII.
      List<byte> vals = new List<byte>();
      foreach (string val in values)
      {
        vals.AddRange(System.Text.Encoding.ASCII.GetBytes(val));
        vals.Add(0);
      }
      Write(strPath, vals.ToArray(), "MULTI_SZ");
    }
    public void Write(string strPath, object val)
    {
      // Enums and booleans go through Convert.ToInt32, so they are stored as DWORD numbers.
      if (val.GetType() == typeof(bool) || val.GetType().IsEnum || val.GetType() == typeof(int))
      {
        Write(strPath, Convert.ToInt32(val));
      }
      else if (typeof(string[]) == val.GetType())
      {
        Write(strPath, (string[]) val);
      }
      else if (typeof(byte[]) == val.GetType())
      {
        // A byte array whose path contains "pass" in any case is tagged PW rather than BINARY, so
        // ReadPassword and Export treat it as a password.
        Write(strPath, (byte[]) val, strPath.ToLower().Contains("pass") ? "PW" : "BINARY");
      }
      else
      {
        Write(strPath, Convert.ToString(val));
      }
    }
    public void WritePassword(string strUserName, string strPath, string strPassword)
    {
       // The "anonymous" user's password is stored as plain SZ text. Any other user's password is
       // encrypted for this Scope and stored as Base64 under PW.
       if (strUserName == "anonymous")
            Write(strPath, strPassword);
       else
            Write(strPath, ConfigHelpers.EnCrypt(strPassword, UseLMCryptforCU, Scope), "PW");
    }
    #endregion //Write
    #endregion //Read & Write

    #region Opens & Creates
    public void Open(ConfigScope configScope, string strXPath)
    {
      // Scope changes before the lookup and stays changed even if ReadLock throws because the key
      // is missing.
      Scope = configScope;
      XmlElement node;
      // ReadLock rewrites strXPath through RegToX, so the stored XPath holds the encoded form. It
      // throws XmlException for a missing key, leaving XPath unchanged.
      using (ReadLock(ref strXPath, out node))
      {
        if (XPath.Length > 0)
        {
          if (strXPath.Length > 0)
            XPath += "/" + strXPath;
        }
        else
          XPath = strXPath;
      }
    }
    // Opens the subkey of the specified key
    public void Open(IRoboConfig parent, string strSubKey)
    {
      // Copying the parent's XPath first makes strSubKey resolve beneath the parent's key.
      XPath = parent.XPath;
      Open(parent.Scope, strSubKey);
    }
    // Creates a new subkey or opens an existing subkey
    public void Create(ConfigScope configScope, string strXPath)
    {
      Scope = configScope;
      XmlElement node;
      // WriteLock builds any missing elements, so this either creates the key or opens it when it
      // already exists.
      using (WriteLock(ref strXPath, out node))
      {
        if (XPath.Length > 0)
        {
          if (strXPath.Length > 0)
            XPath += "/" + strXPath;
        }
        else
          XPath = strXPath;
      }
    }
    public void Create(IRoboConfig parent, string strSubKey)
    {
      XPath = parent.XPath;
      Create(parent.Scope, strSubKey);
    }
    #region Helper Methods
    /// <summary>
    /// The lock is disposed on any failure, so on success the caller owns it and must release it,
    /// as each caller does with using.
    /// </summary>
    private ReadLock ReadLock(ref string strPath, out XmlElement node)
    {
      ReadLock l = new ReadLock(Manager);
      try
      {
        string XPath1 = XPath;
        if (strPath.Length > 0)
        {
          RegToX(ref strPath);
          if (XPath1.Length > 0)
            XPath1 += "/" + strPath;
          else
            XPath1 = strPath;
        }
        if (XPath1.Length > 0)
        {
          node = Manager.Document.DocumentElement.SelectSingleNode(XPath1) as XmlElement;
          if (node == null)
            throw new XmlException("node not found: " + XPath1);
        } else
          node = Manager.Document.DocumentElement;

        return l;
      }
      catch
      {
        l.Dispose();
        throw;
      }
    }

    private string RegToX(ref string strPath)
    {
      List<string> paths = new List<string>();
      // Backslashes and slashes both separate segments. Empty and "." segments are dropped, and
      // ".." removes the previous segment. Each kept name is XmlConvert-encoded so it is a valid
      // element name: "A\B C\..\D" becomes "A/D", and "B C" alone becomes "B_x0020_C".
      foreach(string key in strPath.Replace('\\', '/').Split('/'))
        if (key == "..")
        {
          if (paths.Count > 0)
            paths.RemoveAt(paths.Count - 1);
        }
        else if (key.Length > 0 && key != ".")
          paths.Add(XmlConvert.EncodeName(key));
      if (paths[0] == "Robo-FTP Server")
        paths[0] = c_szRequiredRoot;
      strPath = String.Join("/", paths.ToArray());
      return strPath;
    }
    private WriteLock WriteLock(ref string strPath, out XmlElement node, bool create = true)
    {
      WriteLock l = new WriteLock(Manager);
      try
      {
        // xpathLen counts the current XPath plus its separator, so Substring below yields only the
        // relative part. With XPath "A" and strPath "b", XPath1 is "A/b", xpathLen is 2, and the
        // result is "b".
        int xpathLen = XPath.Length;
        string XPath1 = XPath;
        if (strPath.Length > 0)
        {
          RegToX(ref strPath);
          if (XPath1.Length > 0)
          {
            xpathLen += 1;
            XPath1 += "/" + strPath;
          }
          else
            XPath1 = strPath;
        }
        if (XPath1.Length > 0)
        {
          node = Manager.Document.DocumentElement.SelectSingleNode(XPath1) as XmlElement;
          if (node == null)
          {
            if (create)
            {
              node = CreateNode(XPath1);
              strPath = XPath1.Substring(xpathLen);
            }
            else 
             throw new KeyNotFoundException(XPath1);
          }
        } else
          node = Manager.Document.DocumentElement;
        return l;
      }
      catch (Exception)
      {
        l.Dispose();
        throw;
      }
    }
    private XmlElement CreateNode(string strXPath)
    {
      XmlElement node = Manager.Document.DocumentElement;
      // Walks from the document element and reuses the first existing child with each name,
      // appending new elements only for missing segments.
      foreach (string name in strXPath.Split('/'))
        if (name.Length > 0)
        {
          XmlElement child = node.SelectSingleNode(name) as XmlElement;
          if (child != null)
            node = child;
          else
            node = node.AppendChild(Manager.Document.CreateElement(name)) as XmlElement;
        }
      return node;
    }
    #endregion
    #endregion

    public void Open(string InstallDir, string username)
    {
      // Points this instance at a per-user file beneath the given directory; the parameter hides
      // the InstallDir property here.
      string UserData = Path.Combine(InstallDir, "UserData", username);
      m_Rwm = new ReaderWriterManager(UserData, null, null);
      Scope = ConfigScope.user;

      string st = "";
      XmlElement node;
      // An empty path resolves to the document element, so this only takes and releases the lock;
      // XPath is left unchanged.
      using (ReadLock(ref st, out node))
      {
      }
    }
    // Opens the specified key
    public void Open(string strAppName, ConfigScope configScope)
    {
      Open(strAppName, configScope, null, null);
    }
    private void Open(string strAppName, ConfigScope configScope,
                      string root, string def)
    {
      // The version is the last space-separated word of the name, so "App 3.4" gives "3.4". Only
      // when it differs from c_szThisVersion is the file located through the registry; otherwise
      // the current manager is kept.
      string[] strParts = strAppName.Split(' ');
      string strVersion = strParts[strParts.Length - 1];
      if (strVersion != c_szThisVersion)
      {
        string file = null;
        using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\" + strAppName, false))
        {
          if (key != null)
          {
            string strInstallDir = key.GetValue("InstallDir", null) as string;
            if (strInstallDir != null)
            {
              installDir = strInstallDir;
              string p_adminDataPath;
              string p_userDataPath;
              ConfigHelpers.GetConfigPaths(strInstallDir, out p_adminDataPath, out p_userDataPath);

              // Picks the admin or user config.xml under the install directory found in the
              // registry.
              file = configScope == ConfigScope.admin ? p_adminDataPath + "config.xml" : p_userDataPath + "config.xml";
              m_Rwm = new ReaderWriterManager(file, root, def);
            }
          }
        }
        // FileNotFoundException means the registry led to a file that is not both readable and
        // writable. KeyNotFoundException means no registry key or InstallDir value was found.
        if (m_Rwm == null || !(m_Rwm.Readable && m_Rwm.Writable))
        {
          if (file != null)
            throw new FileNotFoundException("Could not open " + file);
          throw new KeyNotFoundException("Could not find " + strAppName);
        }
      }

      Scope = configScope;

      string st = "";
      XmlElement node;
      using (ReadLock(ref st, out node))
      {
        // Opening a key resets the instance to the document root.
        XPath = "";
      }
    }
    public void Create(string strAppName, ConfigScope configScope)
    {
      try
      {
        // Passing the root and default document lets the manager start an empty file.
        // FileNotFoundException is not caught and propagates.
        Open(strAppName, configScope, @"/" + RoboXMLConfig.c_szRequiredRoot, c_szXML);
      }
      catch (KeyNotFoundException)
      {
        // With no registry entry, the shared manager for the scope is used, and its root is
        // prepared through WriteLock.
        Scope = configScope;

        string st = "";
        XmlElement node;
        using (WriteLock(ref st, out node))
        {
          XPath = "";
        }
      }
    }
    
    public string Export(bool decryptPasswords, string installedDir = null)
    {
      if (!Writable)
        throw new UnauthorizedAccessException("Not allowed to export settings from " + Manager.FileName);
      using (ReadLock LReadLock = new ReadLock(Manager))
      {
        // The clone takes all edits below, so the live document is left unchanged.
        XmlDocument doc = (XmlDocument)Manager.Document.Clone();

        // Records the source install directory as an SZ setting so Import can rewrite path
        // prefixes on another machine.
        XmlElement structBinNode = doc.CreateElement("ExpInstallDir");
        XmlAttribute binType = doc.CreateAttribute("type");
        binType.Value = "SZ";
        structBinNode.Attributes.Append(binType);
        XmlAttribute binVal = doc.CreateAttribute("value");
        binVal.Value = installedDir == null ? ConfigHelpers.GetInstallDir() : installedDir;
        structBinNode.Attributes.Append(binVal);

        doc.DocumentElement.AppendChild(structBinNode);

        XmlNodeList structNode1 = doc.GetElementsByTagName("wf_db_type");
        XmlNodeList structNode2 = doc.GetElementsByTagName("wf_db_dsn");

        // GetElementsByTagName returns a live list, so removal runs backwards to keep the
        // remaining indices valid.
        for (int i = structNode1.Count - 1; i >= 0; i--) structNode1[i].ParentNode.RemoveChild(structNode1[i]);
        for (int i = structNode2.Count - 1; i >= 0; i--) structNode2[i].ParentNode.RemoveChild(structNode2[i]);

        foreach (XmlElement item in doc.SelectNodes("//*[@type='BINARY' or @type='PW']"))
        {
          try
          {
            bool bDecryptSuccess = false;
            XmlAttribute typeAttr = item.GetAttributeNode("type");
            XmlAttribute valueAttr = item.GetAttributeNode("value");
            string strPass;
            // Decryption is tried on every BINARY and PW value. On success the value is tagged
            // DECRYPTED_ with plaintext or ENCRYPTED_ with the ciphertext kept. A PW that fails is
            // still tagged ENCRYPTED_PW, while a BINARY that fails stays untagged. Invalid Base64
            // lands in the catch and leaves the element as it was.
            bDecryptSuccess = ConfigHelpers.DeCrypt(Convert.FromBase64String(valueAttr.Value), out strPass);

            if (bDecryptSuccess) //Decryption of password was successful
            {
              if (decryptPasswords)
              {
                valueAttr.Value = strPass;
                typeAttr.Value = "DECRYPTED_" + typeAttr.Value;
              }
              else
              {
                typeAttr.Value = "ENCRYPTED_" + typeAttr.Value;
              }
            }
            else
            {
              if (typeAttr.Value == "PW")
              {
                logger.WarnFormat("Could not decrypt password {0}", item.Name);
                typeAttr.Value = "ENCRYPTED_PW";
              }
            }
          }
          catch (Exception e)
          {
            logger.WarnFormat("Could not parse binary field {0}", e, item.Name);
          }
        }

        // The export file sits beside the config file, with "config" replaced by "export"
        // throughout the full path. A path without "config" gets an ".export" suffix instead.
        string path = Manager.FileName.Replace("config", "export");
        if (path == Manager.FileName)
          path += ".export";
        // Any existing file at the derived path is overwritten, and the path is returned to the
        // caller.
        doc.Save(path);
        return path;
      }
    }
    /// <summary>
    /// Turns each "_xHHHH_" sequence into the character with that hex code and copies everything
    /// else as is. "a_x0041_b" becomes "aAb". The test i + 6 &lt; n.Length needs all seven
    /// characters of the sequence to be present.
    /// </summary>
    private string parseEncodedXmlIdentifier(string elemName)
    {
      string n=elemName;
      System.Text.StringBuilder sb=new System.Text.StringBuilder();

      for (int i = 0; i < n.Length; i++)
      {
        if (
          n[i] == '_' 
          && i + 6 < n.Length
          && n[i + 1] == 'x'
          && Uri.IsHexDigit(n[i + 2])
          && Uri.IsHexDigit(n[i + 3])
          && Uri.IsHexDigit(n[i + 4])
          && Uri.IsHexDigit(n[i + 5])
          && n[i + 6] == '_'
          )
        {
          int numVal = 0;
          for (int j = i + 2; j < i + 6; j++)
          {
            // Builds the code one hex digit at a time, taking either letter case: "0041" gives 0,
            // 0, 4, then 65.
            numVal =
              numVal * 16
              + (
                '0' <= n[j] && n[j] <= '9'
                ? (n[j] - '0')
                :
                  'A' <= n[j] && n[j] <= 'F'
                  ? (n[j] - 'A' + 10)
                  : (n[j] - 'a' + 10)
              );
          }
          sb.Append(Convert.ToChar(numVal));
          i += 7;
          i -= 1; // the for loop increments as well
        }
        else
        {
          sb.Append(n[i]);
        }
      }
      return sb.ToString();
    }

    static void Merge(XmlDocument origDoc, XmlElement original, XmlElement import)
    {
      // Children are matched by name, taking the first same-named original child. Matches are
      // merged recursively, and unmatched children are deep-imported. Attributes are then copied
      // onto the matched or imported child, overwriting existing values. Original elements missing
      // from the import are kept, and the root's own attributes are not merged.
      foreach (XmlElement child in import.ChildNodes)
      {
        var origChild = original.SelectSingleNode(child.Name) as XmlElement;
        if (origChild != null)
        {
          Merge(origDoc, origChild, child);
        }
        else
        {
          XmlNode newOrigChild = origDoc.ImportNode(child, true);
          origChild = original.AppendChild(newOrigChild) as XmlElement;
        }
        foreach (XmlAttribute attribute in child.Attributes)
        {
          origChild.SetAttribute(attribute.Name, attribute.Value);
        }
      }
    }
    
    public static void RenameNode(XmlDocument doc, XmlNode oldNode, string newName)
    {
      // Only child nodes are deep-cloned, not attributes. The renamed node is appended at the end
      // of its parent rather than at the old position.
      XmlNode newNode = doc.CreateElement(newName);

      foreach (XmlNode childNode in oldNode.ChildNodes)
      {
          newNode.AppendChild(childNode.CloneNode(true));
      }

      XmlNode parentNode = oldNode.ParentNode;
      parentNode.RemoveChild(oldNode);
      parentNode.AppendChild(newNode);
    }
    
    public void Import(string filename, ImportSettingsResults importSettingsResults)
    {
      using (WriteLock LReadLock = new WriteLock(Manager))
      {
        XmlDocument doc = new XmlDocument();
        // With no resolver, external resources referenced by the file are not fetched while
        // loading.
        doc.XmlResolver = null;

        doc.Load(filename);

        // The root is renamed to match the live document so Merge can pair their children.
        if (doc.DocumentElement.Name != Manager.Document.DocumentElement.Name)
        {
          RenameNode(doc, doc.DocumentElement, Manager.Document.DocumentElement.Name);
        }

        string strExpInstallDir = "";
        string strInstallDir = ConfigHelpers.GetInstallDir();
        // Both directories lose a trailing backslash so the prefix swap below joins paths without
        // doubling the separator.
        if (strInstallDir.EndsWith(@"\"))
          strInstallDir = strInstallDir.Substring(0, strInstallDir.Length - 1);
        try
        { //Get Export Install Directory
          XmlElement structBinNode =
            doc.DocumentElement.SelectSingleNode("/Robo-FTP_Server/ExpInstallDir") as XmlElement;
          if (structBinNode != null)
          {
            strExpInstallDir = structBinNode.Attributes["value"].Value;
            // The marker is removed so it is not merged into the live settings. It is lowercased
            // to make the prefix test below case-insensitive.
            doc.DocumentElement.RemoveChild(structBinNode);
            if (strExpInstallDir.Length > 0 && strExpInstallDir.EndsWith(@"\"))
              strExpInstallDir = strExpInstallDir.Substring(0, strExpInstallDir.Length - 1);
            strExpInstallDir = strExpInstallDir.ToLower();
          }
        } catch {}
        foreach (XmlElement item in doc.SelectNodes("/Robo-FTP_Server/FTPServers/*/SiteName"))
        {
          try
          {
            XmlAttribute attr = item.GetAttributeNode("value");
            if (attr != null)
            {
              if (attr.Value != null)
              {
                importSettingsResults.siteNames.Add(attr.Value);
              }
            }
          }
          catch (Exception)
          {
            // If reading the SiteName value throws, the decoded element name is reported instead.
            importSettingsResults.siteNames.Add(XmlConvert.DecodeName(item.Name));
          }
        }
        XmlElement keyNode = doc.SelectSingleNode("/Robo-FTP_Server/SSH_x0020_Keys") as XmlElement;
        if (keyNode != null && keyNode.HasChildNodes)
        {
          foreach (XmlElement item in doc.SelectNodes("/Robo-FTP_Server/SSH_x0020_Keys/*"))
          {
            // Each key is reported under its decoded name. nopwprovided is set when the element
            // has no value or an empty one.
            string item_name = parseEncodedXmlIdentifier(item.Name);
            {
              ImportKeyInfo newKeyInfo = default(ImportKeyInfo);
              newKeyInfo.name = (String)item_name;
              {
                XmlAttribute attr = item.GetAttributeNode("value");
                if (attr == null || attr.Value == "")
                  {
                    newKeyInfo.nopwprovided=true;
                  }
              }
              importSettingsResults.sshKeys.Add(newKeyInfo);
            }
          }
        }
        XmlElement sslCertNode = doc.SelectSingleNode("/Robo-FTP_Server/SSL_x0020_Certificates") as XmlElement;
        if (sslCertNode != null && sslCertNode.HasChildNodes)
        {
          foreach (XmlElement item in doc.SelectNodes("/Robo-FTP_Server/SSL_x0020_Certificates/*"))
          {
            string item_name =  parseEncodedXmlIdentifier(item.Name);
            {
              ImportKeyInfo newKeyInfo = default(ImportKeyInfo);
              newKeyInfo.name = (String)item_name;
              {
                XmlAttribute attr = item.GetAttributeNode("value");
                if (attr == null || attr.Value == "")
                  {
                    newKeyInfo.nopwprovided=true;
                  }
              }
              importSettingsResults.sslCerts.Add(newKeyInfo);
            }
          }
        }
        // A value still typed PW is taken as plaintext and encrypted for this scope. This runs
        // before the DECRYPTED_ pass, so values that pass turns into PW are not encrypted twice.
        foreach (XmlElement item in doc.SelectNodes("//*[@type='PW']"))
        {
          try
          {
            XmlAttribute valueAttr = item.GetAttributeNode("value");
            valueAttr.Value = Convert.ToBase64String(ConfigHelpers.EnCrypt(valueAttr.Value, UseLMCryptforCU, Scope));
            valueAttr = item.GetAttributeNode("type");
            valueAttr.Value = "PW";
          }
          catch (Exception e)
          {
            logger.WarnFormat("Could not encrypt password {0}", e, item.Name);
          }
        }
        if (strExpInstallDir.Length > 0)
        {
          foreach (XmlElement item in doc.SelectNodes("//*[@type='SZ']"))
          {
            try
            {
              XmlAttribute valueAttr = item.GetAttributeNode("value");
              // Rewrites paths under the exported install directory. With an exported "c:\old" and
              // a current "D:\New", "C:\Old\logs" becomes "D:\New\logs".
              if (valueAttr.Value.ToLower().StartsWith(strExpInstallDir))
                valueAttr.Value = strInstallDir + valueAttr.Value.Substring(strExpInstallDir.Length);
            }
            catch (Exception e)
            {
              logger.WarnFormat("Could not check string for install directory", e, item.Name);
            }
          }
        }
        // Plaintext exported with decryptPasswords is encrypted again, and its type goes back to
        // BINARY or PW.
        foreach (XmlElement item in doc.SelectNodes("//*[@type='DECRYPTED_BINARY' or @type='DECRYPTED_PW']"))
        {
          try
          {
            XmlAttribute valueAttr = item.GetAttributeNode("value");
            valueAttr.Value = Convert.ToBase64String(ConfigHelpers.EnCrypt(valueAttr.Value, UseLMCryptforCU, Scope));
            valueAttr = item.GetAttributeNode("type");
            valueAttr.Value = valueAttr.Value.Substring("DECRYPTED_".Length);
          }
          catch (Exception e)
          {
            logger.WarnFormat("Could not encrypt password {0}", e, item.Name);
          }
        }
        foreach (XmlElement item in doc.SelectNodes("//*[@type='ENCRYPTED_BINARY' or @type='ENCRYPTED_PW']"))
        {
          try
          {
            XmlAttribute valueAttr = item.GetAttributeNode("value");
            string strPass;
            // pass is true when decryption failed. The ciphertext is then kept as is, and
            // otherwise it is re-encrypted for this scope.
            bool pass = !ConfigHelpers.DeCrypt(Convert.FromBase64String(valueAttr.Value), out strPass);

            if (pass)
            {
              valueAttr = item.GetAttributeNode("type");
              logger.WarnFormat("Could not decrypt {0}", item.Name);
            }
            else
            {
              valueAttr.Value = Convert.ToBase64String(ConfigHelpers.EnCrypt(strPass, UseLMCryptforCU, Scope));
              valueAttr = item.GetAttributeNode("type");
            }
            // valueAttr refers to the type attribute in both branches, so this strips the
            // ENCRYPTED_ prefix whether or not decryption worked.
            valueAttr.Value = valueAttr.Value.Substring("ENCRYPTED_".Length);
          }
          catch (Exception e)
          {
            logger.WarnFormat("Could not encrypt password {0}", e, item.Name);
          }
        }
        XmlNode XLicense = doc.SelectSingleNode("/Robo-FTP_Server/License");
        // The License element is dropped so the import never replaces the live one.
        if (XLicense != null)
          XLicense.ParentNode.RemoveChild(XLicense);
        // The merge runs while the write lock is held and changes Manager.Document in place.
        Merge(Manager.Document, Manager.Document.DocumentElement, doc.DocumentElement);
      }
    }
    public void GrantPermission(string username)
    {
      return;
    }
  }
}
