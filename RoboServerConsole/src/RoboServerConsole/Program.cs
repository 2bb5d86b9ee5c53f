/*
 * Starts the administration console and supplies the shared dialog and error-reporting helpers the
 * rest of the UI calls. Main prepares logging, lets only one copy run, opens the machine-scope
 * configuration and hands it to MainForm, then runs the message loop, showing and logging any
 * exception that escapes. ActiveWindow is shared state: Main sets it to the main form, each
 * ShowDialog overload swaps in the dialog while it is open and puts the previous owner back
 * afterwards, and the Show helpers use it as the message box owner. HandleException reports a
 * failure both to the Windows event log and in a message box.
 */
using System;
using System.Windows.Forms;
using System.Security.Permissions;
using FenvaRen;
using System.Diagnostics;
using SBUtils;

namespace RoboServerConsole
{
  internal static class Program
  {
    public const string PRODUCTNAME = "Robo-FTP Server 3.5";
    public const string APPCONFIGNAME = "Robo-FTP_Server 3.5";
    /// <summary>
    /// Assigned in Main before anything else can log, so it is null until Main has run; the catch
    /// blocks in Main rely on it being set.
    /// </summary>
    public static Common.Logging.ILog logger;

    /// <summary>
    /// Set once in Main before the message loop starts; the Show helpers fall back to it as owner
    /// when the first owner fails.
    /// </summary>
    public static MainForm MainForm { get; private set; }
    public static IWin32Window ActiveWindow { get; private set; }

    public static bool SaveNeeded { get; set; }

    /// <summary>
    /// Used for apply a modal top-level window as a dialog box owner.
    /// It transfer a focus back to parent until a nested dialog is closed.
    /// </summary>
    public static DialogResult ShowDialog(Form dialog)
    {
      // Saving the current owner and restoring it afterwards lets dialogs nest: a dialog opened
      // from this one is owned by this one, and when it closes ownership returns to the window
      // that was active before.
      IWin32Window parent = Program.ActiveWindow;
      Program.ActiveWindow = dialog;
      DialogResult result = dialog.ShowDialog(parent);
      Program.ActiveWindow = parent;

      return result;
    }

    public static DialogResult ShowDialog(FileDialogExtenders.FileDialogControlBase dialog)
    {
      IWin32Window parent = Program.ActiveWindow;
      Program.ActiveWindow = dialog;
      DialogResult result = dialog.ShowDialog(parent);
      Program.ActiveWindow = parent;

      return result;
    }

    /// <summary>
    /// Same ownership tracking as above, for the progress dialog, whose ShowDialog passes on the
    /// work's exception.
    /// </summary>
    public static DialogResult ShowDialog(FenvaRen.ProgressBarForm dialog)
    {
      IWin32Window parent = Program.ActiveWindow;
      Program.ActiveWindow = dialog;
      DialogResult result = dialog.ShowDialog(parent);
      Program.ActiveWindow = parent;

      return result;
    }

    /// <summary>
    /// Common dialogs are only owned by the active window; they do not replace ActiveWindow while
    /// open.
    /// </summary>
    public static DialogResult CommonDialog(CommonDialog dialog)
    {
      return dialog.ShowDialog(Program.ActiveWindow);
    }

    public static DialogResult Show(string text, string caption = Program.PRODUCTNAME, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.Asterisk, MessageBoxDefaultButton def = MessageBoxDefaultButton.Button1)
    {
      // Tries owners in turn: the active window, then the main form, then no owner at all, so a
      // message still appears if an owner cannot be used.
      try
      {
          return MessageBox.Show(ActiveWindow, text, caption, buttons, icon, def);
      }
      catch
      {
          try
          {
              return MessageBox.Show(MainForm, text, caption, buttons, icon, def);
          }
          catch
          {
              return MessageBox.Show(text, caption, buttons, icon, def);
          }
      }
    }

    /// <summary>
    /// Same fallback chain as the overload above, but starting from the owner the caller passes.
    /// </summary>
    public static DialogResult Show(IWin32Window Owner, string text, string caption = Program.PRODUCTNAME, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.Asterisk, MessageBoxDefaultButton def = MessageBoxDefaultButton.Button1)
    {
      try
      {
        return MessageBox.Show(Owner, text, caption, buttons, icon, def);
      }
      catch
      {
          try
          {
              return MessageBox.Show(MainForm, text, caption, buttons, icon, def);
          }
          catch
          {
              return MessageBox.Show(text, caption, buttons, icon, def);
          }
      }
    }

    public static void HandleException(Exception ex, string caption)
    {
      EventLog.WriteEntry("Robo-FTP Server Console", "Fatal Error: Robo-FTP Server Console\n" + ex.ToString(), EventLogEntryType.Error);

      // Exact type comparison: a subclass of either exception type falls through to the later
      // branches.
      if (typeof(System.Runtime.InteropServices.COMException) == ex.GetType())
      {
        Program.Show(caption + "\n\n" + "A communication error occurred while sending data to Robo-FTP Server. The most common causes are:\n* The server rejected the data because a required field is empty.\n* A field value is incorrect or in conflict with another value.\n* RoboFTPServer.exe is not running (check Administration tab).\n\n" + ex.Message, "Robo-FTP Server Console Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
      }
      else if (typeof(System.UnauthorizedAccessException) == ex.GetType())
      {
        Program.Show(caption + "\n" + "This user account is not authorized to administer the Robo-FTP Server." + "\n" + ex.Message, "Robo-FTP Server Console Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
      }
      else if (caption.Length == 0 && ex.Message.Length == 0)
      {
        Program.Show("Unknown error.", "Robo-FTP Server Console Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
      }
      else
      {
        Program.Show(caption + "\n" + ex.Message, "Robo-FTP Server Console Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
      }

      EventLog.WriteEntry("Robo-FTP Server Console", "Fatal Error: Robo-FTP Server Console\n" + ex.ToString(), EventLogEntryType.Error);
    }

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    private static void Main(string[] cmdLine)
    {
        // Published as a log4net global context property so the logging configuration can refer to
        // it; it is set before the first logger is requested.
        log4net.GlobalContext.Properties["DebugDir"] = FenvaRen
            .ConfigHelpers.GetWriteDataDir("Debug", "");
        logger = Common.Logging.LogManager.GetLogger("RoboServerConsole.Program");

        logger.Debug("Starting crash sender");
        ProcessUtils.crInstallQueuedSender("RoboFTPServer.exe", true);
        logger.Debug("Completed crash sender");

        // A second copy brings the running window forward and exits without touching
        // configuration.
        if (ProcessUtils.ThisProcessIsAlreadyRunning(false))
        {
            ProcessUtils.SetFocusToPreviousInstance("Robo-FTP Server Console");
            logger.Debug("Already running!");
            return;
        }

        try
        {
            logger.Debug("Setting PGP License Key");
            __Global.SetLicenseKey("YOUR-SECUREBLACKBOX-LICENSE-KEY");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Assume administrator
            var configManager = new RoboConfigManager<RoboXMLConfig>(Program.APPCONFIGNAME, ConfigScope.Machine, true);

            // When the extra-logging flag in the FTP section is set, the root level is lowered to
            // Debug and log4net listeners are told the configuration changed.
            if (configManager.DescendPath("FTP", true).Read<bool>("DebugLoggingExtra", false))
            {
                ((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository()).Root.Level = log4net.Core.Level.Debug;
                ((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository()).RaiseConfigurationChanged(EventArgs.Empty);
            }

            // The manager was asked for machine scope; any other scope after construction means
            // administrator access was not obtained, so the console stops before building any UI.
            if (configManager.Scope != ConfigScope.Machine)
            {
                MessageBox.Show("Could not acquire administrator access to configuration", Program.PRODUCTNAME);
                return;
            }

            ConfigHelpers.ImportSettings(configManager, false, false, "", "RoboFTPServer");

            // ActiveWindow must point at the main form before Run so dialogs opened from it get an
            // owner.
            MainForm = new MainForm(configManager, cmdLine);
            ActiveWindow = MainForm;

            Application.Run(MainForm);
        }
        catch (System.Runtime.InteropServices.COMException ex)
        {
            logger.Debug("COMException");
            MessageBox.Show(ex.ToString(), "Robo-FTP Server Console Communication Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            logger.Fatal("Robo-FTP Server Console Communication Error", ex);
        }
        catch (System.Reflection.TargetInvocationException ex)
        {
            logger.Debug("TargetInvocationException");
            MessageBox.Show(ex.InnerException.ToString(), "Robo-FTP Server Console Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            logger.Fatal("Robo-FTP Server Console Error", ex);
        }
        catch (Exception ex)
        {
            logger.Debug("Exception");
            MessageBox.Show(ex.ToString(), "Robo-FTP Server Console Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            logger.Fatal("Robo-FTP Server Console Error", ex);
        }
    
      logger.Debug("finished server console!");
    }
  }
}
