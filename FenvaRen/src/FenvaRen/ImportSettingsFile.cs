/*
 * Runs a password-protected settings-archive import from an extended Windows open-file dialog,
 * plus a helper that impersonates a Windows account. The dialog add-on stops the dialog from
 * closing when a file is chosen and hands the import to a BackgroundWorker instead. The worker
 * builds an ImportSettingsFileCore, which sends progress back through ReportProgress to the
 * progress bar and label on the UI thread. Controls stay disabled until the worker finishes; on
 * success a report window opens and settingsRefresh is set. The static Import runs the same core
 * with no UI or progress handler.
 */
using System;
using System.Windows.Forms;
using Common.Logging;
using FileDialogExtenders;
using System.IO;
using FenvaRen.Schedule;
using System.Security;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Microsoft.Win32;

namespace FenvaRen
{
    /// <summary>
    /// Impersonates a Windows account on the calling thread from construction until Dispose, so a
    /// using block bounds the impersonated code.
    /// </summary>
    class Impersonator : IDisposable
    {
        /// <summary>
        /// Logon type and provider values passed to LogonUser.
        /// </summary>
        private const int LOGON32_LOGON_INTERACTIVE = 2;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        /// <summary>
        /// Identity of the logged-on account; only the SecureString path sets it, so on the
        /// plain-string path it stays null.
        /// </summary>
        private WindowsIdentity windowsIdentity;
        /// <summary>
        /// Context returned by WindowsIdentity.Impersonate; its Undo restores the thread's prior
        /// identity.
        /// </summary>
        private WindowsImpersonationContext impersonationContext;

        /// <summary>
        /// Overload taking the password as a managed string; a nonzero return means success and the
        /// token arrives through phToken.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int LogonUser(
            string lpszUserName, 
            string lpszDomain, 
            string lpszPassword, 
            int dwLogonType, 
            int dwLogonProvider, 
            ref IntPtr phToken);

        /// <summary>
        /// Overload taking the password as an unmanaged pointer, so a BSTR made from a SecureString
        /// can be passed without first becoming a managed string.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool LogonUser(
            [MarshalAs(UnmanagedType.LPWStr)]
            string lpszUsername,
            [MarshalAs(UnmanagedType.LPWStr)]
            string lpszDomain,
            IntPtr lpszPassword,
            int dwLogonType,
            int dwLogonProvider,
            out IntPtr phToken
        );

        /// <summary>
        /// Makes a second token from hToken at the given impersonation level; a nonzero return
        /// means success.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int DuplicateToken(
            IntPtr hToken, 
            int impersonationLevel, 
            ref IntPtr hNewToken);

        /// <summary>
        /// Ends any impersonation on the current thread so the following calls run under the
        /// process's own token.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool RevertToSelf();

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Create Impersonator ussing the provided username, domain name, and password
        /// </summary>
        /// <param name="userName">Username of user to impersonate</param>
        /// <param name="domainName">Domain of username</param>
        /// <param name="password">Password to authenticate username </param>
        public Impersonator(string userName, string domainName, string password)
        {
            ImpersonateValidUser(userName, domainName, password);
        }
        /// <summary>
        /// Create Impersonator ussing the provided username, domain name, and password in secure string format
        /// </summary>
        /// <param name="userName">Username of user to impersonate</param>
        /// <param name="domainName">Domain of username</param>
        /// <param name="password">Password to authenticate username </param>
        public Impersonator(string userName, string domainName, SecureString password)
        {
            ImpersonateValidUser(userName, domainName, password);
        }

        /// <summary>
        /// Property that returns the UserDataDirectory (usually the Username of the impersonated user)
        /// </summary>
        public string UserDataDir
        {
            // Gets the last segment of the account's profile folder, falling back to the last
            // segment of the account name.
            get
            {
                if (windowsIdentity != null)
                {
                    try
                    {
                        // ProfileList subkeys are named by the account SID; for a ProfileImagePath
                        // of C:\Users\svc01 the result is svc01.
                        RegistryKey userprofileInfo = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList\" + windowsIdentity.User);
                        return Path.GetFileName(userprofileInfo.GetValue("ProfileImagePath") as string);
                    }
                    catch
                    {
                        // Reached when the registry read throws; if the key is missing, OpenSubKey
                        // returns null and the GetValue call on it throws. A name of CORP\svc01
                        // splits on the backslash and yields svc01.
                        string[] userNameParsed = windowsIdentity.Name.Split(new char[] { '\\' });
                        return userNameParsed[userNameParsed.Length - 1];
                    }
                }
                else
                {
                    // With no stored identity, this reads the thread's current identity, which is
                    // the impersonated account while impersonation is active.
                    string[] userNameParsed = WindowsIdentity.GetCurrent().Name.Split(new char[] { '\\' });
                    return userNameParsed[userNameParsed.Length - 1];
                }
            }
        }
        /// <summary>
        /// Dispose the Impersonator and revert to original user
        /// </summary>
        public void Dispose()
        {
            // Revert to original user impersonation if started by using UndoImpersonationMethod
            UndoImpersonation();

            // Cleanup windows user impersonation if started by using provided username and password
            if (impersonationContext != null)
            {
                impersonationContext.Dispose();
            }
            // Undo runs first so the thread is back on its prior token before the context and
            // identity are released.
            if (windowsIdentity != null)
            {
                windowsIdentity.Dispose();
            }
        }
        /// <summary>
        /// Uses the credentials of provided username, domain, and password to impersonate the user
        /// </summary>
        /// <param name="userName"> Username of the user to impersonate</param>
        /// <param name="domain">Domain of the user being impersonated</param>
        /// <param name="password">Password associated with user being impersonated</param>
        private void ImpersonateValidUser(string userName, string domain, string password)
        {
            // This identity stays in a local variable, so after this overload windowsIdentity is
            // still null and UserDataDir uses its fallback.
            WindowsIdentity tempWindowsIdentity = null;
            IntPtr userHandle = IntPtr.Zero;
            IntPtr dupeTokenHandle = IntPtr.Zero;

            // Each failure branch reads GetLastWin32Error while building the exception, before the
            // finally block's CloseHandle calls run, so the error code belongs to the failed call;
            // this works because the imports set SetLastError.
            try
            {
                // Revert to own identity while getting tokens.
                // This is done because the process making the Login calls doesn't have Login priveleges
                // It must revert to SYSTEM privelege and then impersonate
                if (RevertToSelf())
                {
                    // Log on as provided user
                    if (LogonUser(
                        userName,
                        domain,
                        password,
                        LOGON32_LOGON_INTERACTIVE,
                        LOGON32_PROVIDER_DEFAULT,
                        ref userHandle) != 0)
                    {
                        // Create dupe of user security token
                        if (DuplicateToken(userHandle, 2, ref dupeTokenHandle) != 0)
                        {
                            // Obtain Windows identity
                            tempWindowsIdentity = new WindowsIdentity(dupeTokenHandle);
                            // Impersonate the Windows identity of the user
                            impersonationContext = tempWindowsIdentity.Impersonate();
                        }
                        else
                        {
                            // Error - throw an exception
                            throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                        }
                    }
                    else
                    {
                        // Throw an exception
                        throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
                else
                {
                    // Throw an exception (could not impersonate
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                // Close uneeded handles if we have them
                if (userHandle != IntPtr.Zero)
                {
                    // Both raw handles are closed whether or not impersonation succeeded;
                    // WindowsIdentity and the impersonation context are what keep the account in
                    // use.
                    CloseHandle(userHandle);
                }

                if (dupeTokenHandle != IntPtr.Zero)
                {
                    CloseHandle(dupeTokenHandle);
                }
            }
        }

        /// <summary>
        /// Uses the credentials of provided username, domain, and secured string password to impersonate the user
        /// </summary>
        /// <param name="userName"> Username of the user to impersonate</param>
        /// <param name="domain">Domain of the user being impersonated</param>
        /// <param name="password">Password associated with user being impersonated</param>
        private void ImpersonateValidUser(string userName, string domain, SecureString password)
        {
            // Unlike the string overload, this path stores the identity in the windowsIdentity
            // field, so UserDataDir can read its SID and Dispose releases it.
            IntPtr userHandle = IntPtr.Zero;
            IntPtr dupeTokenHandle = IntPtr.Zero;

            try
            {
                // Revert to own identity while getting tokens.
                // This is done because the process making the Login calls doesn't have Login priveleges
                // It must revert to SYSTEM privelege and then impersonate
                if (RevertToSelf())
                {
                    // Copies the password into an unmanaged BSTR that is passed straight to
                    // LogonUser.
                    IntPtr pSecureString = Marshal.SecureStringToBSTR(password);

                    // Log on as provided user
                    if (LogonUser(
                        userName,
                        domain,
                        pSecureString,
                        LOGON32_LOGON_INTERACTIVE,        // Local only (not network)
                        LOGON32_PROVIDER_DEFAULT,
                        out userHandle))
                    {
                        // ZeroFreeBSTR clears the copied password before freeing it, on both the
                        // success and failure branches, right after LogonUser returns.
                        Marshal.ZeroFreeBSTR(pSecureString);

                        // Create dupe of user security token
                        if (DuplicateToken(userHandle, 2, ref dupeTokenHandle) != 0)
                        {
                            // Obtain Windows identity
                            windowsIdentity = new WindowsIdentity(dupeTokenHandle);
                            // Impersonate the Windows identity of the user
                            impersonationContext = windowsIdentity.Impersonate();
                        }
                        else
                        {
                            // Error - throw an exception
                            throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                        }
                    }
                    else
                    {
                        // The BSTR must be freed here too, because the exception below leaves this
                        // method.
                        Marshal.ZeroFreeBSTR(pSecureString);
                        // Throw an exception
                        throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
                else
                {
                    // Throw an exception (could not impersonate
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                // Close uneeded handles if we have them
                if (userHandle != IntPtr.Zero)
                {
                    // Only the logon token handle is closed in this overload.
                    CloseHandle(userHandle);
                }
            }
        }

        /// <summary>
        /// Undo impersonation as provided user and reset identity to be service
        /// </summary>
        private void UndoImpersonation()
        {
            // Undo impersonation of user
            if (impersonationContext != null)
            {
                // Impersonation context is null if impersonation never started, and then there is
                // nothing to revert.
                impersonationContext.Undo();
            }
        }
    }

	/// <summary>
	/// Add-on control placed inside an open-file dialog; it collects the archive password and
	/// import destination, then runs the import while the dialog stays open.
	/// </summary>
	public class ImportSettingsFile : FileDialogControlBase
	{
        /// <summary>
        /// Logs each item name as progress arrives.
        /// </summary>
        Common.Logging.ILog logger = LogManager.GetLogger<ImportSettingsFile>();
        private System.Windows.Forms.OpenFileDialog m_OpenDialog;
        /// <summary>
        /// Null when the supplied manager is not a RoboConfigManager&lt;RoboXMLConfig&gt;; Load
        /// then treats the user as non-admin.
        /// </summary>
        private RoboConfigManager<RoboXMLConfig> m_ConfigManager;
        private string strProgramTitle;
        /// <summary>
        /// Path captured on the UI thread just before the worker starts, so DoWork does not read it
        /// from the dialog.
        /// </summary>
        private string fileName;

        /// <summary>
        /// Set only after an import completes with no error, no cancellation and no Result, so the
        /// caller can reload settings.
        /// </summary>
        public bool settingsRefresh;
        
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonDestLM;
        private System.Windows.Forms.RadioButton radioButtonDestCU;
        private System.Windows.Forms.RadioButton radioButtonDestOriginal;
        private System.Windows.Forms.Label labelProgress;
        private System.Windows.Forms.ProgressBar progressBarImport;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;

        /// <summary>
        /// Sets up both the extended dialog through the base FileDlg properties and a standalone
        /// OpenFileDialog with the same filter and folder.
        /// </summary>
        public ImportSettingsFile()
		{
            InitializeComponent();

            // Switch component style to dialog type
            FileDlgType = Win32Types.FileDialogType.OpenFileDlg;
            
            // Create the dialog
            m_OpenDialog = new System.Windows.Forms.OpenFileDialog();

            // Initialize properties for OpenFileDialogs
            FileDlgInitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Three filter entries: settings archives, zip files and all files, with rsz as the
            // default extension.
            FileDlgFilter = "Robo Settings Archive(*.rsz)|*.rsz|Zip File(*.zip)|*.zip|All Files(*.*)|*.*";
            FileDlgDefaultExt = "rsz";

            // Standalone dialog used by DoDialog and by the Dialog and FileName properties.
            m_OpenDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            m_OpenDialog.AddExtension = true;
            m_OpenDialog.Filter = "Robo Settings Archive(*.rsz)|*.rsz|Zip File(*.zip)|*.zip|All Files(*.*)|*.*";
            m_OpenDialog.FilterIndex = 0;
            m_OpenDialog.CheckFileExists = true;
            m_OpenDialog.DefaultExt = "rsz";
            // Placeholder text shown in the file-name box before a file is picked.
            m_OpenDialog.FileName = "Select Settings Archive";
            m_OpenDialog.DereferenceLinks = true;
            m_OpenDialog.ShowHelp = true;
    
            // Title of FileDialog
            FileDlgCaption = "Import Robo-FTP Settings";

            // Hook Event Handlers
            Disposed += new EventHandler(ImportSettingsFile_Disposed);
        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls exist before the config manager
        /// and title are stored.
        /// </summary>
        public ImportSettingsFile(IConfigManager configManager, string ProgramTitle) : this()
        {
            ScheduleStore scheduleStore = new FenvaRen.Schedule.ScheduleStore(configManager, (Quartz.IScheduler)null);
            m_ConfigManager = configManager as RoboConfigManager<RoboXMLConfig>;
            strProgramTitle = ProgramTitle;
        }

        private void ImportSettingsFile_Disposed(object sender, EventArgs e)
        {
            // Cancellation is only requested when a run is in progress; CancelAsync needs
            // WorkerSupportsCancellation, which InitializeComponent sets.
            if (backgroundWorker1.IsBusy)
            {
                backgroundWorker1.CancelAsync();
            }
        }

        /// <summary>
        /// File Dialog shown when component is CommonDialog style.
        /// </summary>
        public System.Windows.Forms.OpenFileDialog Dialog
        {
            get { return(m_OpenDialog); }
        }

        /// <summary>
        /// Shows the OpenFileDialog in the style defined by the component and specified owner.
        /// </summary>
        /// <param name="owner">Window that will own this dialog.</param>
        /// <returns>
        /// The predefined System.Windows.Forms.DialogResult value the dialog closed with.
        /// </returns>
        public System.Windows.Forms.DialogResult DoDialog(System.Windows.Forms.IWin32Window owner)
        {
            // Shows the standalone dialog through the base class's extension hook, with this
            // control attached.
            return ShowDialogExt(m_OpenDialog, owner);
        }

        /// <summary>
        /// Reads the standalone dialog's file name, not the fileName field captured when the import
        /// starts.
        /// </summary>
        public string FileName { get { return m_OpenDialog.FileName; } }
        public string Password { get { return textBoxPassword.Text; } }
        public ConfigScope Destination 
        { 
            // Current User wins over All Users, and any other state, including none checked,
            // reports original.
            get 
            {
                if(radioButtonDestCU.Checked) return ConfigScope.user;
                else if(radioButtonDestLM.Checked) return ConfigScope.admin;
                else return ConfigScope.original; 
            } 
            set
            {
                // Setting a destination fixes it: all three buttons are hidden and disabled, and
                // only the chosen one is checked.
                radioButtonDestCU.Visible = radioButtonDestCU.Enabled = false;
                radioButtonDestLM.Visible = radioButtonDestLM.Enabled = false;
                radioButtonDestOriginal.Visible = radioButtonDestOriginal.Enabled = false;
                switch (value)
                {
                    case ConfigScope.admin:
                        radioButtonDestLM.Checked = true;
                        break;
                    case ConfigScope.user:
                        radioButtonDestCU.Checked = true;
                        break;
                    default:
                        radioButtonDestOriginal.Checked = true;
                        break;
                }
            } 
        }

        private void ImportSettingsFile_Load(object sender, EventArgs e)
        {
            // Only a writable local-machine config counts as admin.
            bool isAdmin = false;

            if (m_ConfigManager != null)
            {
                isAdmin = m_ConfigManager.LMConfig.Writable;
            }

            // Non-admins get Current User preselected with the other choices hidden; admins start
            // with nothing checked and must pick one.
            radioButtonDestCU.Checked = !isAdmin;
            radioButtonDestLM.Visible = isAdmin;
            radioButtonDestOriginal.Visible = isAdmin;


        }

        private void ImportSettingsFile_EventClosingDialog(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Blocks closing until a destination is chosen, which can only happen for admins,
            // since non-admins have Current User preselected.
            if (!radioButtonDestCU.Checked && !radioButtonDestLM.Checked && !radioButtonDestOriginal.Checked )
            {
                System.Windows.Forms.MessageBox.Show(Window, "Please select an import destination.", strProgramTitle);
                e.Cancel = true;
            }
            else
            {                
                // Controls are disabled before the worker starts so the choices cannot change
                // during the import.
                EnableWindow(false);

                // Close is always cancelled here; only RunWorkerCompleted closes the dialog, once
                // the import has finished.
                e.Cancel = true;
                fileName = FileDlgFileName;
                backgroundWorker1.RunWorkerAsync();
            }
        }

        private void EnableWindow(bool enable)
        {
 	        // Disabling also swaps in the progress bar and label, and enabling hides them again.
 	        base.EnableWindow(enable);
            radioButtonDestCU.Enabled = enable;
            radioButtonDestLM.Enabled = enable;
            radioButtonDestOriginal.Enabled = enable;
            textBoxPassword.Enabled = enable;
            progressBarImport.Visible = !enable;
            labelProgress.Visible = !enable;
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Values above 100 are clamped, so a report of 130 shows 100, which keeps the value
            // inside the progress bar's default range.
            if (e.ProgressPercentage > 100)
            {
                progressBarImport.Value = 100;
            }
            else
            {
                progressBarImport.Value = e.ProgressPercentage;
            }

            logger.InfoFormat("Importing {0}", e.UserState);
            // The label shows only the item's file name; a state of C:\data\jobs.xml shows
            // jobs.xml.
            labelProgress.Text = String.Format("Importing Settings: {0}", Path.GetFileName(e.UserState.ToString()));
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
             // A null Result with no error or cancellation means success and marks settings for
             // refresh. Otherwise the error, cancellation or Result Exception message is shown.
             if(e.Error == null && !e.Cancelled && e.Result == null)
            {
                 settingsRefresh = true;
                Close();
            }
            else
            {
                // On failure the message comes from Error, from a cancellation exception, or from
                // an Exception put in Result, in that order.
                Exception ex = e.Error ?? (e.Cancelled ? new OperationCanceledException() : e.Result as Exception);
                MessageBox.Show(Window, ex.Message, strProgramTitle);
                Close();
                // Controls are re-enabled after Close so the progress indicators are hidden and
                // the choices usable again.
                this.EnableWindow(true);
            }
        }

        public void ReportProgress(int percentProgress, Object userState)
        {
            // Progress handler given to the importer, so the core reports progress through the
            // worker and ProgressChanged runs on the UI thread.
            backgroundWorker1.ReportProgress(percentProgress, userState);
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // Maps the checked radio button to the importer's destination with the same precedence
            // as the Destination getter, defaulting to Original.
            ImportDestination importDestination = ImportDestination.Original;
            if (radioButtonDestCU.Checked)
            {
                importDestination = ImportDestination.CU;
            }
            else if (radioButtonDestLM.Checked)
            {
                importDestination = ImportDestination.LM;
            }

            // Import is given the worker and its DoWork arguments along with the settings
            // collected in the dialog.
            ImportSettingsFileCore.ProgressHandler progressHandler = new ImportSettingsFileCore.ProgressHandler(ReportProgress);
            ImportSettingsFileCore importer = new ImportSettingsFileCore(fileName, m_ConfigManager, textBoxPassword.Text, importDestination, progressHandler);
            
            // The report window is created through Invoke because DoWork runs on a worker thread
            // and the window needs the UI thread.
            if (importer.Import(sender, e))
            {
                this.Invoke((Action)(() =>
                {
                    PostImportReport report = new PostImportReport(importer.ImportSettingsResults, m_ConfigManager);
                    report.Show();
                    report.Test();
                }));
                
            }
        }

        public static bool Import(IConfigManager registry,string fileName, string password, ImportDestination importDestination)
        {
            // Any manager that is not a RoboConfigManager<RoboXMLConfig> becomes null before
            // reaching the importer.
            RoboConfigManager<RoboXMLConfig> _configManager = null;
            _configManager = registry as RoboConfigManager<RoboXMLConfig>;
            
            // Headless path: no dialog, no progress handler and no report window; it returns the
            // importer's result.
            ImportSettingsFileCore importer = new ImportSettingsFileCore(fileName, _configManager, password, importDestination, null);
            return importer.Import();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit Dispose, not from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Designer layout; the worker flags are required, since ReportProgress throws unless
        /// WorkerReportsProgress is true and CancelAsync throws unless WorkerSupportsCancellation
        /// is true.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonDestLM = new System.Windows.Forms.RadioButton();
            this.radioButtonDestCU = new System.Windows.Forms.RadioButton();
            this.radioButtonDestOriginal = new System.Windows.Forms.RadioButton();
            this.labelProgress = new System.Windows.Forms.Label();
            this.progressBarImport = new System.Windows.Forms.ProgressBar();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(282, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(218, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Password to Decrypt Settings";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(286, 40);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(215, 26);
            this.textBoxPassword.TabIndex = 1;
            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonDestLM);
            this.groupBox1.Controls.Add(this.radioButtonDestCU);
            this.groupBox1.Controls.Add(this.radioButtonDestOriginal);
            this.groupBox1.Location = new System.Drawing.Point(24, 14);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(256, 115);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Import Destination";
            // 
            // radioButtonDestLM
            // 
            this.radioButtonDestLM.AutoSize = true;
            this.radioButtonDestLM.Location = new System.Drawing.Point(7, 86);
            this.radioButtonDestLM.Name = "radioButtonDestLM";
            this.radioButtonDestLM.Size = new System.Drawing.Size(97, 24);
            this.radioButtonDestLM.TabIndex = 2;
            this.radioButtonDestLM.TabStop = true;
            this.radioButtonDestLM.Text = "All Users";
            this.radioButtonDestLM.UseVisualStyleBackColor = true;
            // 
            // radioButtonDestCU
            // 
            this.radioButtonDestCU.AutoSize = true;
            this.radioButtonDestCU.Location = new System.Drawing.Point(7, 56);
            this.radioButtonDestCU.Name = "radioButtonDestCU";
            this.radioButtonDestCU.Size = new System.Drawing.Size(125, 24);
            this.radioButtonDestCU.TabIndex = 1;
            this.radioButtonDestCU.TabStop = true;
            this.radioButtonDestCU.Text = "Current User";
            this.radioButtonDestCU.UseVisualStyleBackColor = true;
            // 
            // radioButtonDestOriginal
            // 
            this.radioButtonDestOriginal.AutoSize = true;
            this.radioButtonDestOriginal.Location = new System.Drawing.Point(7, 26);
            this.radioButtonDestOriginal.Name = "radioButtonDestOriginal";
            this.radioButtonDestOriginal.Size = new System.Drawing.Size(163, 24);
            this.radioButtonDestOriginal.TabIndex = 0;
            this.radioButtonDestOriginal.TabStop = true;
            this.radioButtonDestOriginal.Text = "From Settings File";
            this.radioButtonDestOriginal.UseVisualStyleBackColor = true;
            // 
            // labelProgress
            // 
            this.labelProgress.AutoSize = true;
            this.labelProgress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelProgress.Location = new System.Drawing.Point(287, 74);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(157, 20);
            this.labelProgress.TabIndex = 4;
            this.labelProgress.Text = "Importing Settings";
            this.labelProgress.Visible = false;
            // 
            // progressBarImport
            // 
            this.progressBarImport.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarImport.Location = new System.Drawing.Point(286, 106);
            this.progressBarImport.Name = "progressBarImport";
            this.progressBarImport.Size = new System.Drawing.Size(641, 23);
            this.progressBarImport.TabIndex = 5;
            this.progressBarImport.Visible = false;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // ImportSettingsFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.progressBarImport);
            this.Controls.Add(this.labelProgress);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.label1);
            this.FileDlgStartLocation = FileDialogExtenders.AddonWindowLocation.Bottom;
            this.Name = "ImportSettingsFile";
            this.Size = new System.Drawing.Size(953, 140);
            this.EventClosingDialog += new System.ComponentModel.CancelEventHandler(this.ImportSettingsFile_EventClosingDialog);
            this.Load += new System.EventHandler(this.ImportSettingsFile_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }



	}
}
