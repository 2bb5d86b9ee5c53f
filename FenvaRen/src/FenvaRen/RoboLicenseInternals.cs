using System;
using System.Collections.Generic;
using System.Text;
using System.ServiceProcess;
using System.Runtime.InteropServices;

namespace FenvaRen
{
    public class RoboLicenseInternals
    {
        public enum RoboActivationType { Unknown = -1, None, Eval, EvalExtension, Standard, XE, Enterprise, CloudTerm, OnPremTerm, GrandFathered3 };

        Common.Logging.ILog logger = Common.Logging.LogManager.GetLogger<RoboLicenseInternals>();

        private const string c_strCurrentVersion = "3.11";

        private int m_nAuthResult = 1; // license not loaded
        private uint m_nNumDays = 0xFFFFFFFF;

        private string m_strSiteCode = "";
        private string m_strVersion = "3.11";
        private string m_strSerialNumber = "*EVAL*";
        private int m_nNumCopies;
        private uint m_nMaxInstances;
        private uint m_nOpLevel;

        private string m_strRemovalCode;

        public RoboLicenseInternals() { m_strVersion = CurrentVersion; ResetLicenseData(); }
        public RoboLicenseInternals(string strVersion) { m_strVersion = strVersion; ResetLicenseData(); }

        public string SiteCode { get { return m_strSiteCode; } }
        public uint MaxInstances { get { return m_nMaxInstances; } }
        public string SerialNumber { get { return m_strSerialNumber; }
            set { if (value != m_strSerialNumber) { if (SetSerialNumber(value, m_strVersion)) { m_strSerialNumber = value; } else throw new Exception("Could not set serial number"); } }
        }
        public int CurrentInstances { get { return m_nNumCopies; } }
        public uint DaysLeft { get { uint nNumDays = m_nNumDays; return nNumDays; } }
        public int AuthResult { get { return m_nAuthResult; } }

        public string Version { get { return (m_strVersion == null) ? CurrentVersion : m_strVersion; } }

        public string ShortVersion { get { string strVer = Version; int nIndex = IndexOfNth(strVer, '.', 2); return (nIndex < 0) ? strVer : strVer.Substring(0, nIndex); } }

        private static int IndexOfNth(string str, char c, int n)
        {
            int t = -1;
            for (int n2 = 0; n2 < n; n2++)
            {
                t = str.IndexOf(c, t + 1);
                if (t == -1) break;
            }
            return t;
        }

        public RoboActivationType ActivationType
        {
            get {
                if (m_nAuthResult != 0) return RoboActivationType.None;
                const uint RTT_FLAG = 0x01020304;
                if (m_nOpLevel == RTT_FLAG) return RoboActivationType.Eval;
                if (m_nNumDays != 0) return RoboActivationType.EvalExtension;
                switch (MaxInstances)
                {
                    case 7: return RoboActivationType.Standard;
                    case 16: return RoboActivationType.XE;
                    case 31: return RoboActivationType.Enterprise;
                    default: return RoboActivationType.Standard;
                }
            }        
        }

        public string RemovalCode { get { return m_strRemovalCode; }
            set { if (value.Length > 0) throw new NotSupportedException("Removal code may only be set to empty string"); else DeleteRemovalCode(m_strVersion); m_strRemovalCode = ""; }
        }

        public bool SaveSiteKey(string strSiteKey)
        {
            int nRet = LWSaveSiteKey(strSiteKey, m_strVersion);
            if (nRet == 0x00) RestartSchedulerService();
#if !INSTALLER_ONLY
            else DeactivateLicense();
#endif
            ResetLicenseData();
            return (m_nAuthResult == 0x00);
        }

        public bool DeactivateLicense()
        {
            StringBuilder sbRemovalCode = new StringBuilder(256);
            int nRet = LWKillLicense(sbRemovalCode, m_strVersion);
            ResetLicenseData();
            if (nRet == 0x00) { m_strRemovalCode = sbRemovalCode.ToString(); RestartSchedulerService(); }
            return (nRet == 0x00);
        }

        public static List<RoboLicenseInternals> LicensedRoboVersions
        {
            get { List<RoboLicenseInternals> lstLicenses = new List<RoboLicenseInternals>();
                foreach (string strVersion in versions)
                { RoboLicenseInternals rlLicenseToCheck = new RoboLicenseInternals(strVersion); if (rlLicenseToCheck.AuthResult == 0) lstLicenses.Add(rlLicenseToCheck); }
                return lstLicenses;
            }
        }

        public static List<RoboLicenseInternals> VersionsWithRemovalCodes
        {
            get
            {
                List<RoboLicenseInternals> lstLicenses = new List<RoboLicenseInternals>();
                foreach (string strVersion in versions)
                { RoboLicenseInternals rlLicenseToCheck = new RoboLicenseInternals(strVersion); if (rlLicenseToCheck.RemovalCode.Length > 0) lstLicenses.Add(rlLicenseToCheck); }
                return lstLicenses;
            }
        }

        #region License PInvoke Stuff

        [DllImport("RoboFTPDLL.dll", EntryPoint = "LWSaveSiteKey", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int LWSaveSiteKey(
            string szSiteKey,
            string szVersion);

        [DllImport("RoboFTPDLL.dll", EntryPoint = "LWKillLicense", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int LWKillLicense(
            StringBuilder szRemovalCode,
            string szVersion);

        [DllImport("RoboFTPDLL.dll", EntryPoint = "LWGetLicenseDetails", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int LWGetLicenseDetails(
            StringBuilder szSiteCode,
            StringBuilder szSerialNumber,
            StringBuilder szRemovalCode,
            out uint nNumDays,
            out int nNumCopies,
            out uint nMaxInstances,
            out uint nOpLevel,
            string szVersion);

        [DllImport("RoboFTPDLL.dll", EntryPoint = "SetSerialNumber", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SetSerialNumber(
            string strSerialNumber,
            string strVersion);

        [DllImport("RoboFTPDLL.dll", EntryPoint = "DeleteRemovalCode", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DeleteRemovalCode(
            string strVersion);

        [DllImport("RoboFTPDLL.dll", EntryPoint = "GetCurrentVersion", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetCurrentVersion(StringBuilder szCurrentVersion);

        [DllImport("RoboFTPDLL.dll", EntryPoint = "LWAreSiteCodePathsWritable", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool LWAreSiteCodePathsWritable();

        #endregion

        private static readonly string[] versions = new string[] { "3.11", "3.10", "3.9", "3.8", "3.7", "3.6", "3.5", "3.4", "3.3", "3.2", "3.1", "3.0", "2.1" };

        public void ResetLicenseData()
        {
            StringBuilder sbSiteCode = new StringBuilder(256);
            StringBuilder sbSerialNumber = new StringBuilder(128);
            StringBuilder sbRemovalCode = new StringBuilder(256);
            m_nAuthResult = LWGetLicenseDetails(sbSiteCode, sbSerialNumber, sbRemovalCode, out m_nNumDays, out m_nNumCopies, out m_nMaxInstances, out m_nOpLevel, m_strVersion);
            m_strSiteCode = sbSiteCode.ToString(); m_strSerialNumber = sbSerialNumber.ToString(); m_strRemovalCode = sbRemovalCode.ToString();
        }

        public static string CurrentVersion { get { StringBuilder sbCurrentVersion = new StringBuilder(64); GetCurrentVersion(sbCurrentVersion); return sbCurrentVersion.ToString(); } }

        private const string SCHEDULER_SERVICE_NAME = "Robo-FTP 3.11 Scheduler";
        private void RestartSchedulerService()
        {
            ServiceController sc = null;
            try
            {
                sc = new ServiceController(SCHEDULER_SERVICE_NAME);
                try
                {
                    sc.Refresh();
                    if (sc.Status == ServiceControllerStatus.Running)
                    {
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 30));
                        sc.Start();
                    }
                }
                finally { sc.Close(); }
            }
            catch { }
            finally { sc = null; }
        }
    }
}
