using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Common.Logging;

namespace FenvaRen
{
    /// <summary>
    /// Process-wide helpers shared by the programs: one instance per user, the crash report
    /// handler, restarting elevated, and the licence questions, which RoboLicenseInternals
    /// answers from the licence library. The configuration paths are in ProcessUtils.Config.cs.
    /// </summary>
    public static partial class ProcessUtils
    {
        public static readonly string AnyAddress = IPAddress.Any.ToString();

        private static FileStream s_InstanceLock;
        private static FileSystemWatcher s_FocusWatcher;
        private static bool s_bCrashHandlerInstalled;

        /// <summary>
        /// An instance holds <c>ProcessName.instance</c> open and locked in the temp folder (with
        /// bAllUsers, the common application data folder) for as long as it runs. Another process
        /// of the same name holding it means an earlier instance is running. The first instance
        /// also watches for SetFocusToPreviousInstance requests.
        /// </summary>
        public static bool ThisProcessIsAlreadyRunning(bool bAllUsers)
        {
            if (s_InstanceLock != null)
                return false;
            string strFolder = bAllUsers ? Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) : Path.GetTempPath();
            string strName = Process.GetCurrentProcess().ProcessName;
            FileStream lockFile = null;
            try
            {
                lockFile = new FileStream(Path.Combine(strFolder, strName + ".instance"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                lockFile.Lock(0, 1);
            }
            catch (IOException)
            {
                if (lockFile != null)
                    lockFile.Dispose();
                return true;
            }
            s_InstanceLock = lockFile;
            s_FocusWatcher = new FileSystemWatcher(strFolder, strName + ".focus");
            s_FocusWatcher.Created += FocusRequested;
            s_FocusWatcher.Changed += FocusRequested;
            s_FocusWatcher.EnableRaisingEvents = true;
            return false;
        }

        /// <summary>
        /// Asks the running instance to bring its window whose title holds this text to the front.
        /// </summary>
        public static void SetFocusToPreviousInstance(string strTitle)
        {
            string strFolder = Path.GetTempPath();
            string strName = Process.GetCurrentProcess().ProcessName;
            File.WriteAllText(Path.Combine(strFolder, strName + ".focus"), strTitle);
        }

        private static void FocusRequested(object sender, FileSystemEventArgs e)
        {
            string strTitle;
            try
            {
                strTitle = File.ReadAllText(e.FullPath);
            }
            catch (IOException)
            {
                return;
            }
            foreach (Form form in Application.OpenForms)
            {
                if (form.Text.Contains(strTitle) && form.IsHandleCreated)
                {
                    form.BeginInvoke(new MethodInvoker(() =>
                    {
                        if (form.WindowState == FormWindowState.Minimized)
                            form.WindowState = FormWindowState.Normal;
                        form.Show();
                        form.Activate();
                    }));
                }
            }
        }

        /// <summary>
        /// Installs the crash handler: an exception that ends the program is queued as a crash
        /// report of strAppName in the debug log. Sending reports to the maker is not done here.
        /// </summary>
        public static void crInstallQueuedSender(string strAppName, bool bQueue)
        {
            if (s_bCrashHandlerInstalled)
                return;
            s_bCrashHandlerInstalled = true;
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                LogManager.GetLogger("CrashReport").Fatal(strAppName + " crashed", e.ExceptionObject as Exception);
        }

        /// <summary>
        /// Asks the user with strMessage and, on OK, starts this program again elevated with the
        /// given arguments. True when the new process was started (and, with bWait, has ended).
        /// </summary>
        public static bool RestartAsAdministrator(string[] args, string strMessage, string strTitle, bool bWait)
        {
            if (MessageBox.Show(strMessage, strTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                return false;
            ProcessStartInfo info = new ProcessStartInfo(Application.ExecutablePath);
            info.Arguments = string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\""));
            info.UseShellExecute = true;
            info.Verb = "runas";
            try
            {
                using (Process process = Process.Start(info))
                {
                    if (bWait && process != null)
                        process.WaitForExit();
                    return process != null;
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // The user refused the elevation.
                return false;
            }
        }

        public static string GetUserDocumentsDir()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        /// <summary>
        /// Puts an Internet shortcut to strUrl in the common Start menu programs folder.
        /// </summary>
        public static void SetupStartMenuShortcut(string strName, string strUrl)
        {
            string strFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
            File.WriteAllText(Path.Combine(strFolder, strName + ".url"), "[InternetShortcut]\r\nURL=" + strUrl + "\r\n");
        }

        #region Licence

        /// <summary>
        /// Activated with a Standard or XE serial number.
        /// </summary>
        public static bool IsLicenseNormal()
        {
            RoboLicenseInternals.RoboActivationType type = new RoboLicenseInternals().ActivationType;
            return type == RoboLicenseInternals.RoboActivationType.Standard || type == RoboLicenseInternals.RoboActivationType.XE;
        }

        /// <summary>
        /// Running on an evaluation licence, extended or not.
        /// </summary>
        public static bool IsLicenseEval()
        {
            RoboLicenseInternals.RoboActivationType type = new RoboLicenseInternals().ActivationType;
            return type == RoboLicenseInternals.RoboActivationType.Eval || type == RoboLicenseInternals.RoboActivationType.EvalExtension;
        }

        public static bool IsLicenseEnterprise()
        {
            return new RoboLicenseInternals().ActivationType == RoboLicenseInternals.RoboActivationType.Enterprise;
        }

        /// <summary>
        /// 1 with an Enterprise licence, -1 with an evaluation licence, 0 otherwise.
        /// </summary>
        public static int IsEnterpriseOrEval()
        {
            if (IsLicenseEnterprise())
                return 1;
            return IsLicenseEval() ? -1 : 0;
        }

        /// <summary>
        /// The number of copies the licence allows; false when no licence is loaded.
        /// </summary>
        public static bool GetMaxNumberCopies(out uint nMaxCopies)
        {
            RoboLicenseInternals licence = new RoboLicenseInternals();
            nMaxCopies = licence.MaxInstances;
            return licence.AuthResult == 0;
        }

        #endregion
    }
}
