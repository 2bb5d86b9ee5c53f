/*
 * Starts the configurator by setting up logging, reading command-line switches, and enforcing a
 * single running instance unless safe mode is on. It then opens the machine-scope configuration,
 * imports settings and shows the main window. Safe mode, turned on by -h or -i, stops after the
 * import without opening any window. Any exception raised while opening the configuration,
 * importing or running the window is shown in a message box and logged.
 */
using System;
using System.Windows.Forms;
using FenvaRen;

using log4net;
using Common.Logging;

using SBUtils;

namespace Configurator
{
    static class Program
    {
        public const string PRODUCTNAME = "Robo-FTP Server 3.5";

        #region logging

        public static Common.Logging.ILog logger;

        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] cmdLine)
        {
            // DebugDir is put in log4net's global context before any logger is requested, so
            // configuration that refers to that property can resolve it.
            GlobalContext.Properties["DebugDir"] =
                FenvaRen.ConfigHelpers.GetWriteDataDir("Debug", "");
            logger = Common.Logging.LogManager.GetLogger(typeof(Configurator.Program));

            IConfigManager m_Registry;
            string strProgramTitle;
            // Without switches the window opens on node 0 (Logging), with safe mode and silent
            // import off and no import file.
            int iSelectedIndex = 0;
            bool safeMode = false;
            string importFilename = "";
            bool inSilent = false;

            strProgramTitle = "Robo-FTP Server Script Settings";


            __Global.SetLicenseKey("YOUR_SECUREBLACKBOX_LICENSE_KEY");

            Application.SetCompatibleTextRenderingDefault(false);

            // Unknown arguments are ignored. For example, "-i settings.xml -su" sets safe mode, an
            // import file of "settings.xml" and silent mode, while "-i -su" leaves the import file
            // empty because the next argument starts with "-".
            for (int i = 0; i < cmdLine.Length; i++)
            {
                switch (cmdLine[i])
                {
                    case "-x":
                        iSelectedIndex = 2;
                        break;
                    case "-h":
                        safeMode = true;
                        break;
                    case "-i":
                        safeMode = true;
                        if (cmdLine.Length > (i + 1) && !(cmdLine[i + 1].StartsWith("-")))
                        {
                            i++;
                            importFilename = cmdLine[i];
                        }
                        break;
                    case "-su":
                        inSilent = true;
                        break;
                }
            }

            // Test if "any" instance of Robo is already running and give control 
            // back only if we are not in safemode.
            if (!safeMode && ProcessUtils.ThisProcessIsAlreadyRunning(false))
            {
                // The focus goes to the already running window found by its title, and this
                // process then exits without opening configuration.
                ProcessUtils.SetFocusToPreviousInstance(strProgramTitle);
                return;
            }

            try
            {
                m_Registry = new RoboConfigManager<RoboXMLConfig>("Robo-FTP_Server 3.5", ConfigScope.Machine, true);
                // If machine scope could not be obtained, the program stops here rather than
                // editing settings at a different scope.
                if (m_Registry.Scope != ConfigScope.Machine)
                {
                    MessageBox.Show("Could not acquire administrator access to configuration", strProgramTitle);
                    return;
                }

                // The import runs in both modes, so in safe mode it is the only work done before
                // the program exits.
                ConfigHelpers.ImportSettings(m_Registry, safeMode, inSilent, importFilename, "RoboFTPServer");

                if (!safeMode)
                {
                    // Try to turn off UAC if required
                    ProcessUtils.crInstallQueuedSender("RoboDaemonFTP.exe", true);

                    // Launch GUI
                    Application.Run(new Configurator.MainForm(m_Registry, strProgramTitle, iSelectedIndex, true));
                }
            }

            catch (Exception e)
            {
                MessageBox.Show(e.Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                logger.Error(e);
            }
        }
    }
}
