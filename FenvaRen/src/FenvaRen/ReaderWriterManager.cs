using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Xml;

namespace FenvaRen
{
    /// <summary>
    /// One XML configuration file held in memory and shared by every RoboXMLConfig that opens it.
    /// ReadLock and WriteLock take its lock; on each lock the file is read again if another
    /// process has changed it since, and a write lock saves the document when it was changed.
    /// </summary>
    internal class ReaderWriterManager : IDisposable
    {
        private readonly ReaderWriterLockSlim m_Lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private readonly object m_LoadSync = new object();
        private readonly string m_strRootXPath;
        private readonly string m_strDefaultXml;
        private DateTime m_dtLoaded = DateTime.MinValue;
        private bool m_bChanged;

        /// <summary>
        /// With a root and a default document, a missing file, or one without that root, starts
        /// as the default document and is written on the first change. Without them the file
        /// must exist.
        /// </summary>
        public ReaderWriterManager(string strFileName, string strRootXPath, string strDefaultXml)
        {
            FileName = strFileName;
            m_strRootXPath = strRootXPath;
            m_strDefaultXml = strDefaultXml;
            Load();
        }

        public string FileName { get; private set; }
        public XmlDocument Document { get; private set; }
        public bool Readable { get; private set; }

        /// <summary>
        /// The file can be written, or created when it does not exist yet.
        /// </summary>
        public bool Writable
        {
            get
            {
                string strPath = FileName;
                while (!File.Exists(strPath) && !Directory.Exists(strPath))
                {
                    strPath = Path.GetDirectoryName(strPath);
                    if (string.IsNullOrEmpty(strPath))
                        return false;
                }
                return Win32.CheckPathAccess(strPath, (uint)FileSystemRights.WriteData, false);
            }
        }

        private void Load()
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            if (File.Exists(FileName))
            {
                DateTime dtWritten = File.GetLastWriteTimeUtc(FileName);
                doc.Load(FileName);
                m_dtLoaded = dtWritten;
                if (m_strRootXPath != null && doc.SelectSingleNode(m_strRootXPath) == null && m_strDefaultXml != null)
                    doc.LoadXml(m_strDefaultXml);
            }
            else if (m_strDefaultXml != null)
            {
                doc.LoadXml(m_strDefaultXml);
                m_dtLoaded = DateTime.MinValue;
            }
            else
                throw new FileNotFoundException("Could not find " + FileName, FileName);

            doc.NodeChanged += DocumentChanged;
            doc.NodeInserted += DocumentChanged;
            doc.NodeRemoved += DocumentChanged;
            Document = doc;
            m_bChanged = false;
            Readable = true;
        }

        private void DocumentChanged(object sender, XmlNodeChangedEventArgs e)
        {
            m_bChanged = true;
        }

        /// <summary>
        /// Reads the file again when it was written since it was loaded, unless this process has
        /// changes not yet saved.
        /// </summary>
        private void Refresh()
        {
            lock (m_LoadSync)
            {
                if (!m_bChanged && File.Exists(FileName) && File.GetLastWriteTimeUtc(FileName) != m_dtLoaded)
                    Load();
            }
        }

        internal void Lock(LockState state)
        {
            if (state == LockState.WriteLocked)
                m_Lock.EnterWriteLock();
            else
                m_Lock.EnterReadLock();
            Refresh();
        }

        internal void Unlock(LockState state)
        {
            if (state == LockState.WriteLocked)
            {
                try
                {
                    if (m_bChanged)
                        SaveDocument();
                }
                finally
                {
                    m_Lock.ExitWriteLock();
                }
            }
            else
                m_Lock.ExitReadLock();
        }

        public void SaveDocument()
        {
            lock (m_LoadSync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                using (FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    Document.Save(fs);
                }
                m_dtLoaded = File.GetLastWriteTimeUtc(FileName);
                m_bChanged = false;
            }
        }

        /// <summary>
        /// Gives the current user full control of the file.
        /// </summary>
        public void SetCurrentUserPermission()
        {
            FileSecurity security = File.GetAccessControl(FileName);
            security.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow));
            File.SetAccessControl(FileName, security);
        }

        public void Dispose()
        {
            m_Lock.Dispose();
        }
    }
}
