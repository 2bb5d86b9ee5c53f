/*
 * A WinForms settings tab for script, trace and debug logging. Initialize binds it to the config
 * store's FTP subtree and calls LoadSettings, which fills the controls from stored values and
 * totals the files in each Debug folder by day into the list. set_LoggingTab writes the controls
 * back, and Dirty reports unsaved edits through the bSettingsChanged flag; every write to that
 * flag raises UpdateParent. Export packs the selected days into ExportDetails and runs DoSomeWork
 * under a ProgressBarForm. DoSomeWork zips an optional settings export, the matching debug logs,
 * config.xml files and a text listing of each data folder. Delete removes the selected days'
 * files, then updates or drops their rows.
 */
namespace FenvaRen
{
    using ICSharpCode.SharpZipLib.Core;
    using ICSharpCode.SharpZipLib.Zip;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// User control for the logging tab. Initialize must be called before the tab is used, because
    /// every settings and folder method reads m_FTPRegistry.
    /// </summary>
    public class LoggingTab : UserControl
    {
        /// <summary>
        /// Backing field for bSettingsChanged. Write to the property instead, so that UpdateParent
        /// is raised.
        /// </summary>
        private bool _bSettingsChanged;
        private BackgroundWorker backgroundWorker1;
        private Button ScriptLog_button;
        private CheckBox checkBoxDebug;
        private CheckBox checkBoxExportIncludeSettings;
        private CheckBox checkBoxExtraDebug;
        private ColumnHeader columnHeaderDate;
        private ColumnHeader columnHeaderSize;
        private IContainer components;
        private ComboBox comboBoxPruneDays;
        private GroupBox exportGroup;
        private GroupBox groupBox1;
        private Button buttonDeleteDebug;
        private Button buttonExportDebug;
        private CheckBox ScriptLog_checkBox;
        private TextBox ScriptLog_textBox;
        /// <summary>
        /// The "FTP" subtree of the manager passed to Initialize. Every setting this tab reads,
        /// writes or deletes lives here, and its Scope decides admin-only behaviour.
        /// </summary>
        private IConfigManager m_FTPRegistry;
        /// <summary>
        /// The same manager passed to Initialize, cast with "as". The export reads its Scope,
        /// AppDataDir and settings through it.
        /// </summary>
        private RoboConfigManager<RoboXMLConfig> m_configManager;
        /// <summary>
        /// Title used as the caption of message boxes. set_LoggingTab also checks whether it
        /// contains "Server" to decide whether to add the restart notice.
        /// </summary>
        private string strProgramTitle;
        private CheckBox TraceLog_checkBox;
        private Button TraceLog_button;
        private TextBox TraceLog_textBox;
        public HelpProvider RoboHelp;
        private Label labelKeepFiles;
        /// <summary>
        /// One row per day. The first column holds the date as yyyy-MM-dd text, and the second
        /// holds the total byte size of that day's debug files.
        /// </summary>
        private ListView listViewDebugLogs;

        /// <summary>
        /// Raised by OnExportDebug when DoSomeWork starts, before the zip file is written.
        /// </summary>
        public event EventHandler ExportDebug;

        /// <summary>
        /// Raised on every write to bSettingsChanged, including writes of false, so the parent can
        /// refresh its own state.
        /// </summary>
        public event EventHandler UpdateParent;

        /// <summary>
        /// Dirty flag for the tab. Control change handlers set it to true, and LoadSettings and
        /// set_LoggingTab clear it.
        /// </summary>
        private bool bSettingsChanged
        {
            get
            {
                return this._bSettingsChanged;
            }
            set
            {
                this._bSettingsChanged = value;
                if (this.UpdateParent != null)
                {
                    this.UpdateParent(this, new EventArgs());
                }
            }
        }

        public LoggingTab()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Copies at most the given number of bytes in chunks of up to 32768 (0x8000). For example,
        /// bytes = 40000 reads 32768 and then 7232. The copy stops early when input.Read returns 0,
        /// and copies nothing when bytes is zero or negative.
        /// </summary>
        public static void CopyStream(Stream input, Stream output, long bytes)
        {
            byte[] buffer = new byte[0x8000];
            // The first request is capped by both the buffer size and the remaining count, so the
            // loop never reads past the requested length.
            int count = Convert.ToInt32(Math.Min(bytes, 0x8000L));
            while ((bytes > 0L) && ((count = input.Read(buffer, 0, count)) > 0))
            {
                output.Write(buffer, 0, count);
                bytes -= count;
                count = Convert.ToInt32(Math.Min(bytes, 0x8000L));
            }
        }

        /// <summary>
        /// Each of these handlers only marks the tab as having unsaved edits.
        /// </summary>
        private void checkBoxDebug_CheckedChanged(object sender, EventArgs e)
        {
            this.bSettingsChanged = true;
        }

        private void checkBoxExtraDebug_CheckedChanged(object sender, EventArgs e)
        {
            this.bSettingsChanged = true;
        }

        private void comboBoxPruneDays_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.bSettingsChanged = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs as the WaitCallback of the ProgressBarForm created in buttonExportDebug_Click, with
        /// that form as its argument. It writes the whole export into one zip stream on top of
        /// details.outputFile.
        /// </summary>
        private void DoSomeWork(object status)
        {
            ProgressBarForm form = status as ProgressBarForm;
            // The ExportDetails must be read from form.Status before anything else, because the
            // method later overwrites Status with progress strings.
            ExportDetails details = form.Status as ExportDetails;
            this.OnExportDebug();
            using (ZipOutputStream stream = new ZipOutputStream(details.outputFile))
            {
                // Temporary target file for the settings export. It is zipped under its own name
                // and then deleted.
                string path = Path.Combine(ConfigHelpers.GetInstallDir(), @"SchedulerData");
                if (details.includeSettings)
                {
                    bool settingsExported = false;
                    try
                    {
                        // The second argument is true when the scope is not admin. A failure here
                        // is only logged, and the zip then carries logs without settings.
                        SettingsExporter.ExportAll(path, this.m_configManager.Scope != ConfigScope.admin, "", this.m_configManager, null, this.logger, false, false, false, true, false);
                        settingsExported = true;
                    }
                    catch (Exception exception)
                    {
                        this.logger.Error("Could not export settings with debug logs", exception);
                    }
                    if (settingsExported)
                    {
                        try
                        {
                            // FileShare.ReadWrite lets the file be read even while another handle
                            // still has it open for writing.
                            using (FileStream settingsFile = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                ZipEntryFactory factory = new ZipEntryFactory();
                                ZipEntry zeSource = factory.MakeFileEntry(path);
                                stream.PutNextEntry(zeSource);
                                // Copies exactly the size the entry recorded when it was made, so
                                // the entry data matches its declared size.
                                CopyStream(settingsFile, stream, zeSource.Size);
                            }
                        }
                        catch (Exception exception)
                        {
                            this.logger.Error("Could not export schedulerdata with debug logs", exception);
                            return;
                        }
                    }
                    else
                    {
                        this.logger.Error("Could not export schedulerdata with debug logs - export failed");
                    }
                    File.Delete(path);
                }
                // Log entries get the file's last write time and a name built by NameTransformer.
                // This keeps files with the same name from different folders apart, for example
                // "u1_run.log" versus "u2_run.log".
                ZipEntryFactory logEntryFactory = new ZipEntryFactory(ZipEntryFactory.TimeSetting.LastWriteTime) {
                    NameTransform = new NameTransformer()
                };
                bool includeConfigXML = details.includeSettings;
                // In admin scope, both the ProgramData and UserData trees under the install folder
                // are walked. Otherwise only the current AppDataDir is walked. Each walk adds one
                // "<folder>_listing.txt" entry.
                if (this.m_configManager.Scope == ConfigScope.admin)
                {
                    string installDir = ConfigHelpers.GetInstallDir();
                    form.Status = "Listing ProgramData";
                    this.SaveListing(Path.Combine(installDir, "ProgramData"), stream, logEntryFactory, includeConfigXML, details.selectedDates, form);
                    form.Status = "Listing UserData";
                    this.SaveListing(Path.Combine(installDir, "UserData"), stream, logEntryFactory, includeConfigXML, details.selectedDates, form);
                }
                else
                {
                    form.Status = "Listing " + this.m_configManager.AppDataDir;
                    this.SaveListing(this.m_configManager.AppDataDir, stream, logEntryFactory, includeConfigXML, details.selectedDates, form);
                }
            }
        }

        /// <summary>
        /// Collects the chosen days and the output file, then shows a progress dialog that runs
        /// DoSomeWork. The outer catch covers failures before the save dialog, and the inner catch
        /// logs failures while preparing or running the export.
        /// </summary>
        private void buttonExportDebug_Click(object sender, EventArgs e)
        {
            try
            {
                // At least one day must be selected, because only files whose date is in the set
                // are zipped.
                if (this.listViewDebugLogs.SelectedItems.Count == 0)
                {
                    MessageBoxEx.Show(this, "Please select a log date to export from the list.");
                    return;
                }
                SaveFileDialog dialog = new SaveFileDialog {
                    RestoreDirectory = true
                };
                // The suggested name is debug-export- plus today's date as yyyy-MM-dd, ending in
                // "-settings.rlz" when settings are included or ".rlz" otherwise.
                dialog.FileName = string.Format("debug-export-{0}{1}", DateTime.Now.ToString("yyyy'-'MM'-'dd"), this.checkBoxExportIncludeSettings.Checked ? "-settings.rlz" : ".rlz");
                dialog.Filter = "Robo debug log (*.rlz)|*.rlz|All files (*.*)|*.*";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        ExportDetails details = new ExportDetails();
                        details.includeSettings = this.checkBoxExportIncludeSettings.Checked;
                        details.selectedDates = new HashSet<DateTime>();
                        foreach (ListViewItem item in this.listViewDebugLogs.SelectedItems)
                        {
                            // Row text is yyyy-MM-dd, produced by LoadSettings. It is parsed back
                            // into a date so it can be compared with GetDebugFileDate results.
                            details.selectedDates.Add(DateTime.Parse(item.Text));
                        }
                        // FileMode.Create truncates an existing file of the same name. The stream
                        // is handed to the worker, which wraps it in the zip stream.
                        details.outputFile = new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write);
                        ProgressBarForm form = new ProgressBarForm("Exporting Debug Logs...", new WaitCallback(this.DoSomeWork));
                        // Status carries the ExportDetails into DoSomeWork and must be set before
                        // ShowDialog starts the work.
                        form.Status = details;
                        form.ShowDialog(this);
                    }
                    catch (Exception exception)
                    {
                        this.logger.Error("exporting debug log failed...", exception);
                        MessageBox.Show(this, exception.Message, this.strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBoxEx.Show(this, "Could not export logs\r\n" + exception.Message, this.strProgramTitle);
            }
        }

        /// <summary>
        /// Deletes every debug file whose day is selected, across all Debug folders visible to the
        /// scope. Rows for fully deleted days are removed, and rows for days with leftover files
        /// show the leftover size.
        /// </summary>
        private void buttonDeleteDebug_Click(object sender, EventArgs e)
        {
            try
            {
                // Only admin scope may delete. Because of this return, the non-admin branch below
                // is not reached from this handler.
                if (this.m_FTPRegistry.Scope != ConfigScope.admin)
                {
                    MessageBoxEx.Show(this, "Logs may be deleted only when running as administrator.");
                    return;
                }
                if (this.listViewDebugLogs.SelectedItems.Count == 0)
                {
                    MessageBoxEx.Show(this, "Please select a log date to delete from the list.");
                    return;
                }
                HashSet<DateTime> selectedDates = new HashSet<DateTime>();
                foreach (ListViewItem item in this.listViewDebugLogs.SelectedItems)
                {
                    selectedDates.Add(DateTime.Parse(item.Text));
                }
                // Same folder set as LoadSettings: the system Debug folder, plus each user
                // folder's Debug subfolder that exists.
                List<string> debugFolders = new List<string>();
                if (this.m_FTPRegistry.Scope == ConfigScope.admin)
                {
                    debugFolders.Add(this.m_FTPRegistry.GetSystemFilePath("Debug", ""));
                    foreach (string userFolder in Directory.GetDirectories(this.m_FTPRegistry.UserDataDir))
                    {
                        string path = Path.Combine(userFolder, "Debug");
                        if (Directory.Exists(path))
                        {
                            debugFolders.Add(path);
                        }
                    }
                }
                else
                {
                    debugFolders.Add(this.m_FTPRegistry.GetStoreFilePath("Debug", ""));
                }
                // Byte totals of files that could not be deleted, keyed by day. For example, if a
                // day has 100-byte and 50-byte files and the 50-byte one is locked, that day's row
                // is updated to 50.
                Dictionary<DateTime, long> remainingSizes = new Dictionary<DateTime, long>();
                foreach (string debugFolder in debugFolders)
                {
                    foreach (string file in Directory.GetFiles(debugFolder))
                    {
                        // A file whose info or date cannot be read is skipped silently by the
                        // empty catch.
                        try
                        {
                            FileInfo info = new FileInfo(file);
                            DateTime debugFileDate = this.GetDebugFileDate(info);
                            if (selectedDates.Contains(debugFileDate))
                            {
                                try
                                {
                                    // file is already a full path from GetFiles, so Combine
                                    // returns it unchanged.
                                    File.Delete(Path.Combine(debugFolder, file));
                                }
                                catch
                                {
                                    long size;
                                    // TryGetValue leaves size at 0 for a day not yet seen, so the
                                    // first failure starts that day's total.
                                    remainingSizes.TryGetValue(debugFileDate, out size);
                                    remainingSizes[debugFileDate] = size + info.Length;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                // Every selected day either gets its remaining size written or loses its row. Rows
                // are found by the same yyyy-MM-dd text they were created with.
                foreach (DateTime date in selectedDates)
                {
                    if (remainingSizes.ContainsKey(date))
                    {
                        ListViewItem itemByName = this.GetItemByName(date.ToString("yyyy'-'MM'-'dd"));
                        itemByName.SubItems[1].Text = remainingSizes[date].ToString();
                    }
                    else
                    {
                        this.RemoveFromClientList(date.ToString("yyyy'-'MM'-'dd"));
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBoxEx.Show(this, "Could not delete logs\r\n" + exception.Message, this.strProgramTitle);
            }
        }

        private void exportGroup_Enter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns the day a debug file belongs to. That is the first yyyy-MM-dd match in the full
        /// path, directory part included, or the file's last write date when there is no match.
        /// </summary>
        private DateTime GetDebugFileDate(FileInfo info)
        {
            DateTime date = info.LastWriteTime.Date;
            Match match = this.regex.Match(info.FullName);
            if (match.Success)
            {
                // The culture is en-US with its short date pattern replaced by yyyy-MM-dd, so
                // "2000-01-31" parses the same regardless of the machine's culture.
                DateTimeFormatInfo format = new CultureInfo("en-US", false).DateTimeFormat;
                format.ShortDatePattern = "yyyy'-'MM'-'dd";
                date = DateTime.Parse(match.Value, format, DateTimeStyles.None);
            }
            return date;
        }

        /// <summary>
        /// Linear search by exact, case-sensitive row text. It returns null when no row matches.
        /// </summary>
        public ListViewItem GetItemByName(string ClientName)
        {
            foreach (ListViewItem item in this.listViewDebugLogs.Items)
            {
                if (ClientName == item.Text)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing when no row has the given text.
        /// </summary>
        public void RemoveFromClientList(string ClientName)
        {
            ListViewItem itemByName = this.GetItemByName(ClientName);
            if (itemByName != null)
            {
                this.listViewDebugLogs.Items.Remove(itemByName);
            }
        }

        /// <summary>
        /// Must be called once before the tab is shown. It stores the managers and title, points
        /// the help file at the install folder, and then loads the controls.
        /// </summary>
        public void Initialize(IConfigManager registry, string ProgramTitle)
        {
            this.m_configManager = registry as RoboConfigManager<RoboXMLConfig>;
            // The second argument is passed as true. From here on, all setting names such as
            // "ScriptLog" are read and written relative to this subtree.
            this.m_FTPRegistry = registry.DescendPath("FTP", true);
            this.strProgramTitle = ProgramTitle;
            this.RoboHelp.HelpNamespace = this.m_FTPRegistry.InstallDir + @"Robo-FTP.chm";
            // LoadSettings runs last because it needs m_FTPRegistry and strProgramTitle already
            // set.
            this.LoadSettings();
        }

        /// <summary>
        /// Builds and lays out the controls and wires each control's event to its handler. The
        /// list's column widths set here are replaced in LoggingTab_Load, and the export and delete
        /// buttons start disabled until LoadSettings enables them.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(LoggingTab));
            this.ScriptLog_button = new Button();
            this.ScriptLog_textBox = new TextBox();
            this.ScriptLog_checkBox = new CheckBox();
            this.TraceLog_checkBox = new CheckBox();
            this.TraceLog_button = new Button();
            this.TraceLog_textBox = new TextBox();
            this.RoboHelp = new HelpProvider();
            this.listViewDebugLogs = new ListView();
            this.columnHeaderDate = new ColumnHeader();
            this.columnHeaderSize = new ColumnHeader();
            this.checkBoxDebug = new CheckBox();
            this.buttonExportDebug = new Button();
            this.groupBox1 = new GroupBox();
            this.comboBoxPruneDays = new ComboBox();
            this.labelKeepFiles = new Label();
            this.checkBoxExtraDebug = new CheckBox();
            this.exportGroup = new GroupBox();
            this.checkBoxExportIncludeSettings = new CheckBox();
            this.buttonDeleteDebug = new Button();
            this.backgroundWorker1 = new BackgroundWorker();
            this.groupBox1.SuspendLayout();
            this.exportGroup.SuspendLayout();
            base.SuspendLayout();
            this.ScriptLog_button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.RoboHelp.SetHelpKeyword(this.ScriptLog_button, "Cfg_Logging_Configuration.htm");
            this.RoboHelp.SetHelpNavigator(this.ScriptLog_button, HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.ScriptLog_button, (string) manager.GetObject("ScriptLog_button.HelpString"));
            this.ScriptLog_button.Image = (Image) manager.GetObject("ScriptLog_button.Image");
            this.ScriptLog_button.Location = new Point(0x13b, 0x1b);
            this.ScriptLog_button.Name = "ScriptLog_button";
            this.RoboHelp.SetShowHelp(this.ScriptLog_button, true);
            this.ScriptLog_button.Size = new Size(0x18, 0x18);
            this.ScriptLog_button.TabIndex = 0x2a;
            this.ScriptLog_button.Click += new EventHandler(this.ScriptLogBrowse_Click);
            this.ScriptLog_textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.RoboHelp.SetHelpKeyword(this.ScriptLog_textBox, "Cfg_Logging_Configuration.htm");
            this.RoboHelp.SetHelpNavigator(this.ScriptLog_textBox, HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.ScriptLog_textBox, (string) manager.GetObject("ScriptLog_textBox.HelpString"));
            this.ScriptLog_textBox.Location = new Point(0x10, 30);
            this.ScriptLog_textBox.Name = "ScriptLog_textBox";
            this.RoboHelp.SetShowHelp(this.ScriptLog_textBox, true);
            this.ScriptLog_textBox.Size = new Size(0x125, 20);
            this.ScriptLog_textBox.TabIndex = 0x29;
            this.ScriptLog_textBox.TextChanged += new EventHandler(this.ScriptLog_textBox_TextChanged);
            this.ScriptLog_checkBox.Checked = true;
            this.ScriptLog_checkBox.CheckState = CheckState.Checked;
            this.ScriptLog_checkBox.Location = new Point(0x10, 5);
            this.ScriptLog_checkBox.Name = "ScriptLog_checkBox";
            this.ScriptLog_checkBox.Size = new Size(0xb0, 0x18);
            this.ScriptLog_checkBox.TabIndex = 0x2b;
            this.ScriptLog_checkBox.Text = "Script Log File:";
            this.ScriptLog_checkBox.CheckedChanged += new EventHandler(this.ScriptLog_CheckedChanged);
            this.TraceLog_checkBox.Checked = true;
            this.TraceLog_checkBox.CheckState = CheckState.Checked;
            this.TraceLog_checkBox.Location = new Point(0x10, 0x38);
            this.TraceLog_checkBox.Name = "TraceLog_checkBox";
            this.TraceLog_checkBox.Size = new Size(0xb0, 0x18);
            this.TraceLog_checkBox.TabIndex = 0x2e;
            this.TraceLog_checkBox.Text = "Trace Log File:";
            this.TraceLog_checkBox.CheckedChanged += new EventHandler(this.TraceLog_CheckedChanged);
            this.TraceLog_button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.RoboHelp.SetHelpKeyword(this.TraceLog_button, "Cfg_Logging_Configuration.htm");
            this.RoboHelp.SetHelpNavigator(this.TraceLog_button, HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.TraceLog_button, (string) manager.GetObject("TraceLog_button.HelpString"));
            this.TraceLog_button.Image = (Image) manager.GetObject("TraceLog_button.Image");
            this.TraceLog_button.Location = new Point(0x13b, 0x53);
            this.TraceLog_button.Name = "TraceLog_button";
            this.RoboHelp.SetShowHelp(this.TraceLog_button, true);
            this.TraceLog_button.Size = new Size(0x18, 0x18);
            this.TraceLog_button.TabIndex = 0x2d;
            this.TraceLog_button.Click += new EventHandler(this.TraceLogBrowse_Click);
            this.TraceLog_textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.RoboHelp.SetHelpKeyword(this.TraceLog_textBox, "Cfg_Logging_Configuration.htm");
            this.RoboHelp.SetHelpNavigator(this.TraceLog_textBox, HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.TraceLog_textBox, (string) manager.GetObject("TraceLog_textBox.HelpString"));
            this.TraceLog_textBox.Location = new Point(0x10, 0x56);
            this.TraceLog_textBox.Name = "TraceLog_textBox";
            this.RoboHelp.SetShowHelp(this.TraceLog_textBox, true);
            this.TraceLog_textBox.Size = new Size(0x125, 20);
            this.TraceLog_textBox.TabIndex = 0x2c;
            this.TraceLog_textBox.TextChanged += new EventHandler(this.TraceLog_textBox_TextChanged);
            this.RoboHelp.HelpNamespace = "";
            this.listViewDebugLogs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listViewDebugLogs.Columns.AddRange(new ColumnHeader[] { this.columnHeaderDate, this.columnHeaderSize });
            this.listViewDebugLogs.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.listViewDebugLogs.HideSelection = false;
            this.listViewDebugLogs.Location = new Point(6, 0x13);
            this.listViewDebugLogs.Name = "listViewDebugLogs";
            this.listViewDebugLogs.Size = new Size(0x139, 0xc6);
            this.listViewDebugLogs.TabIndex = 50;
            this.listViewDebugLogs.UseCompatibleStateImageBehavior = false;
            this.listViewDebugLogs.View = View.Details;
            this.listViewDebugLogs.Resize += new EventHandler(this.listViewDebugLogs_Resize);
            this.columnHeaderDate.Text = "Day";
            this.columnHeaderDate.Width = 0x1f;
            this.columnHeaderSize.Text = "Size";
            this.columnHeaderSize.Width = 0x116;
            this.checkBoxDebug.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.checkBoxDebug.AutoSize = true;
            this.checkBoxDebug.Checked = true;
            this.checkBoxDebug.CheckState = CheckState.Checked;
            this.checkBoxDebug.Location = new Point(5, 0xe3);
            this.checkBoxDebug.Name = "checkBoxDebug";
            this.checkBoxDebug.Size = new Size(0x41, 0x11);
            this.checkBoxDebug.TabIndex = 0x33;
            this.checkBoxDebug.Text = "Enabled";
            this.checkBoxDebug.UseVisualStyleBackColor = true;
            this.checkBoxDebug.CheckedChanged += new EventHandler(this.checkBoxDebug_CheckedChanged);
            this.buttonExportDebug.Enabled = false;
            this.buttonExportDebug.Location = new Point(0x97, 10);
            this.buttonExportDebug.Name = "buttonExportDebug";
            this.buttonExportDebug.Size = new Size(70, 0x17);
            this.buttonExportDebug.TabIndex = 0x34;
            this.buttonExportDebug.Text = "Export";
            this.buttonExportDebug.UseVisualStyleBackColor = true;
            this.buttonExportDebug.Click += new EventHandler(this.buttonExportDebug_Click);
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.comboBoxPruneDays);
            this.groupBox1.Controls.Add(this.labelKeepFiles);
            this.groupBox1.Controls.Add(this.checkBoxExtraDebug);
            this.groupBox1.Controls.Add(this.listViewDebugLogs);
            this.groupBox1.Controls.Add(this.checkBoxDebug);
            this.groupBox1.Controls.Add(this.exportGroup);
            this.groupBox1.Location = new Point(0x10, 0x71);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(0x145, 0x12d);
            this.groupBox1.TabIndex = 0x35;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Debug Logging (For use by technical support)";
            this.comboBoxPruneDays.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.comboBoxPruneDays.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxPruneDays.FormattingEnabled = true;
            this.comboBoxPruneDays.Items.AddRange(new object[] { 
                "1 day", "2 days", "3 days", "4 days", "5 days", "6 days", "7 days", "15 days", "30 days", "60 days", "120 days", "180 days", 
                "1 year"
             });
            this.comboBoxPruneDays.Location = new Point(0xfd, 0xdf);
            this.comboBoxPruneDays.Name = "comboBoxPruneDays";
            this.comboBoxPruneDays.Size = new Size(0x40, 0x15);
            this.comboBoxPruneDays.TabIndex = 0x3a;
            this.comboBoxPruneDays.SelectedIndexChanged += new EventHandler(this.comboBoxPruneDays_SelectedIndexChanged);
            this.labelKeepFiles.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.labelKeepFiles.AutoSize = true;
            this.labelKeepFiles.Location = new Point(0xc1, 0xe4);
            this.labelKeepFiles.Name = "labelKeepFiles";
            this.labelKeepFiles.Size = new Size(0x38, 13);
            this.labelKeepFiles.TabIndex = 0x38;
            this.labelKeepFiles.Text = "Keep files:";
            this.labelKeepFiles.TextAlign = ContentAlignment.TopRight;
            this.checkBoxExtraDebug.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.checkBoxExtraDebug.AutoSize = true;
            this.checkBoxExtraDebug.Location = new Point(0x4c, 0xe3);
            this.checkBoxExtraDebug.Name = "checkBoxExtraDebug";
            this.checkBoxExtraDebug.Size = new Size(0x6f, 0x11);
            this.checkBoxExtraDebug.TabIndex = 0x36;
            this.checkBoxExtraDebug.Text = "Extra Debug Data";
            this.checkBoxExtraDebug.UseVisualStyleBackColor = true;
            this.checkBoxExtraDebug.CheckedChanged += new EventHandler(this.checkBoxExtraDebug_CheckedChanged);
            this.exportGroup.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.exportGroup.Controls.Add(this.checkBoxExportIncludeSettings);
            this.exportGroup.Controls.Add(this.buttonDeleteDebug);
            this.exportGroup.Controls.Add(this.buttonExportDebug);
            this.exportGroup.Location = new Point(6, 250);
            this.exportGroup.Name = "exportGroup";
            this.exportGroup.Size = new Size(0x138, 0x2d);
            this.exportGroup.TabIndex = 0x3b;
            this.exportGroup.TabStop = false;
            this.exportGroup.Enter += new EventHandler(this.exportGroup_Enter);
            this.checkBoxExportIncludeSettings.AutoSize = true;
            this.checkBoxExportIncludeSettings.Location = new Point(20, 0x10);
            this.checkBoxExportIncludeSettings.Name = "checkBoxExportIncludeSettings";
            this.checkBoxExportIncludeSettings.Size = new Size(0x7a, 0x11);
            this.checkBoxExportIncludeSettings.TabIndex = 0x36;
            this.checkBoxExportIncludeSettings.Text = "Export With Settings";
            this.checkBoxExportIncludeSettings.UseVisualStyleBackColor = true;
            this.buttonDeleteDebug.Enabled = false;
            this.buttonDeleteDebug.Location = new Point(0xe3, 10);
            this.buttonDeleteDebug.Name = "buttonDeleteDebug";
            this.buttonDeleteDebug.Size = new Size(70, 0x17);
            this.buttonDeleteDebug.TabIndex = 0x35;
            this.buttonDeleteDebug.Text = "Delete";
            this.buttonDeleteDebug.UseVisualStyleBackColor = true;
            this.buttonDeleteDebug.Click += new EventHandler(this.buttonDeleteDebug_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.TraceLog_checkBox);
            base.Controls.Add(this.TraceLog_button);
            base.Controls.Add(this.TraceLog_textBox);
            base.Controls.Add(this.ScriptLog_checkBox);
            base.Controls.Add(this.ScriptLog_button);
            base.Controls.Add(this.ScriptLog_textBox);
            base.Name = "LoggingTab";
            base.Size = new Size(0x165, 0x1a1);
            base.Load += new EventHandler(this.LoggingTab_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.exportGroup.ResumeLayout(false);
            this.exportGroup.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private void listViewDebugLogs_Resize(object sender, EventArgs e)
        {
        }

        private void listViewDebugLogs_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Splits the list width evenly between its two columns after leaving about one percent
        /// spare. For example, a width of 313 gives 313 - 3 = 310 and two columns of 155.
        /// </summary>
        private void LoggingTab_Load(object sender, EventArgs e)
        {
            int width = this.listViewDebugLogs.Width;
            width -= width / 100;
            this.listViewDebugLogs.Columns[0].Width = width / 2;
            this.listViewDebugLogs.Columns[1].Width = width / 2;
        }

        /// <summary>
        /// Fills every control from the FTP subtree and rebuilds the day list from the Debug
        /// folders. Setting control values fires their change handlers, which is why the dirty flag
        /// is cleared at the end.
        /// </summary>
        private void LoadSettings()
        {
            int pruneDays;
            // An empty stored name falls back to the default file name, the same as a missing one.
            this.ScriptLog_textBox.Text = this.m_FTPRegistry.Read<string>("ScriptLogName", "Robo-FTP_Script.log");
            if (this.ScriptLog_textBox.Text == "")
            {
                this.ScriptLog_textBox.Text = "Robo-FTP_Script.log";
            }
            this.TraceLog_textBox.Text = this.m_FTPRegistry.Read<string>("TraceLogName", "Robo-FTP_Trace.log");
            if (this.TraceLog_textBox.Text == "")
            {
                this.TraceLog_textBox.Text = "Robo-FTP_Trace.log";
            }
            // When a log type is off, its name box and browse button are disabled, to match what
            // the CheckedChanged handlers do.
            this.ScriptLog_checkBox.Checked = this.m_FTPRegistry.Read<bool>("ScriptLog", true);
            if (!this.ScriptLog_checkBox.Checked)
            {
                this.ScriptLog_textBox.Enabled = false;
                this.ScriptLog_button.Enabled = false;
            }
            this.TraceLog_checkBox.Checked = this.m_FTPRegistry.Read<bool>("TraceLog", false);
            if (!this.TraceLog_checkBox.Checked)
            {
                this.TraceLog_textBox.Enabled = false;
                this.TraceLog_button.Enabled = false;
            }
            this.checkBoxExportIncludeSettings.Checked = this.m_FTPRegistry.Read<bool>("Logging/exportIncludeSettings", false);
            // These reads pass no default. Any exception leaves the checkbox at its designer
            // state, which is Enabled checked and Extra Debug unchecked.
            try
            {
                this.checkBoxDebug.Checked = this.m_FTPRegistry.Read<bool>("DebugLoggingEnabled");
            }
            catch
            {
            }
            try
            {
                this.checkBoxExtraDebug.Checked = this.m_FTPRegistry.Read<bool>("DebugLoggingExtra");
            }
            catch
            {
            }
            try
            {
                // Maps the stored day count to combo text. For example, 15 gives "15 days" and 365
                // (0x16d) gives "1 year".
                pruneDays = this.m_FTPRegistry.Read<int>("DebugLogPruneDays", -1);
                string str = "4 days";
                switch (pruneDays)
                {
                    case 1:
                        str = "1 day";
                        break;

                    case 0x16d:
                        str = "1 year";
                        break;

                    // -1 is the read default for a missing setting. Both -1 and 0 keep the "4
                    // days" text.
                    case -1:
                    case 0:
                        break;

                    default:
                        str = pruneDays.ToString() + " days";
                        break;
                }
                // FindString matches the start of an item's text. A count with no matching item,
                // such as 10, gives -1, which leaves nothing selected.
                this.comboBoxPruneDays.SelectedIndex = this.comboBoxPruneDays.FindString(str);
            }
            catch
            {
            }
            List<string> debugFolders = new List<string>();
            ConfigHelpers.Prune();
            // Admin scope scans the system Debug folder and each user's Debug folder. Other scopes
            // scan only their own store's Debug folder and cannot change the debug options.
            if (this.m_FTPRegistry.Scope == ConfigScope.admin)
            {
                debugFolders.Add(this.m_FTPRegistry.GetSystemFilePath("Debug", ""));
                foreach (string userFolder in Directory.GetDirectories(this.m_FTPRegistry.UserDataDir))
                {
                    string path = Path.Combine(userFolder, "Debug");
                    if (Directory.Exists(path))
                    {
                        debugFolders.Add(path);
                    }
                }
                // debugFolders[0] is always the system Debug folder here; it is created so that
                // later runs find it.
                if (!Directory.Exists(debugFolders[0]))
                {
                    try
                    {
                        Directory.CreateDirectory(debugFolders[0]);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                this.checkBoxDebug.Enabled = false;
                this.checkBoxExtraDebug.Enabled = false;
                this.labelKeepFiles.Enabled = false;
                this.comboBoxPruneDays.Enabled = false;
                debugFolders.Add(this.m_FTPRegistry.GetStoreFilePath("Debug", ""));
            }
            // Running byte totals per day, summed across all scanned folders.
            Dictionary<DateTime, long> daySizes = new Dictionary<DateTime, long>();
            foreach (string debugFolder in debugFolders)
            {
                foreach (string file in Directory.GetFiles(debugFolder))
                {
                    FileInfo info = new FileInfo(file);
                    DateTime debugFileDate = this.GetDebugFileDate(info);
                    if (daySizes.ContainsKey(debugFileDate))
                    {
                        daySizes[debugFileDate] = daySizes[debugFileDate] + info.Length;
                    }
                    else
                    {
                        daySizes.Add(debugFileDate, info.Length);
                    }
                }
                // The list is rebuilt from the running totals after each folder, so after the last
                // folder it shows every day from all folders.
                this.listViewDebugLogs.Items.Clear();
                foreach (KeyValuePair<DateTime, long> pair in daySizes)
                {
                    this.listViewDebugLogs.Items.Add(new ListViewItem(new string[] { pair.Key.ToString("yyyy'-'MM'-'dd"), pair.Value.ToString() }));
                }
                // Because the text is zero-padded yyyy-MM-dd, sorting the text in descending order
                // puts the newest day first.
                this.listViewDebugLogs.Sorting = SortOrder.Descending;
                this.listViewDebugLogs.Sort();
                this.listViewDebugLogs.PerformLayout();
                if (this.listViewDebugLogs.Items.Count > 0)
                {
                    this.listViewDebugLogs.Enabled = true;
                    foreach (ListViewItem item in this.listViewDebugLogs.Items)
                    {
                        item.Selected = false;
                    }
                    // Only today's row is preselected. Export and delete are enabled only when
                    // that row exists, so they stay disabled when every listed day is older.
                    string today = DateTime.Now.ToString("yyyy'-'MM'-'dd");
                    ListViewItem todayItem = this.listViewDebugLogs.FindItemWithText(today);
                    if (todayItem != null)
                    {
                        todayItem.Selected = true;
                    }
                    if (todayItem != null)
                    {
                        this.buttonDeleteDebug.Enabled = true;
                        this.buttonExportDebug.Enabled = true;
                    }
                    else
                    {
                        this.buttonExportDebug.Enabled = false;
                        this.buttonDeleteDebug.Enabled = false;
                    }
                }
                else
                {
                    this.listViewDebugLogs.Enabled = false;
                    this.buttonExportDebug.Enabled = false;
                    this.buttonDeleteDebug.Enabled = false;
                }
            }
            // Clears the flag that the control assignments above set through their handlers, and
            // raises UpdateParent once more.
            this.bSettingsChanged = false;
        }

        /// <summary>
        /// Saves the controls into the FTP subtree and shows one combined notice. The notice can
        /// say that a restart is needed unless the title contains "Server", and it can warn when
        /// debug logging is off.
        /// </summary>
        public void set_LoggingTab()
        {
            string message = "";
            if (this.bSettingsChanged)
            {
                // The restart notice is added only when there were unsaved edits.
                if (!this.strProgramTitle.Contains("Server"))
                {
                    message = "Changes to Logging settings will not take effect until after Robo-FTP is restarted.";
                }
                this.bSettingsChanged = false;
            }
            if (!this.checkBoxDebug.Checked)
            {
                if (message.Length > 0)
                {
                    message += "\r\n\r\n";
                }
                message += "Debug logging is disabled.  If you encounter a problem, support may not be able to help until you enable Debug logging and reproduce the problem.";
            }
            // Each log name is saved only while its log is enabled, so turning a log off keeps the
            // previously stored name.
            this.m_FTPRegistry.Write<bool>("ScriptLog", this.ScriptLog_checkBox.Checked);
            this.m_FTPRegistry.Write<bool>("Logging/exportIncludeSettings", this.checkBoxExportIncludeSettings.Checked);
            if (this.ScriptLog_checkBox.Checked)
            {
                this.m_FTPRegistry.Write<string>("ScriptLogName", this.ScriptLog_textBox.Text);
            }
            this.m_FTPRegistry.Write<bool>("TraceLog", this.TraceLog_checkBox.Checked);
            if (this.TraceLog_checkBox.Checked)
            {
                this.m_FTPRegistry.Write<string>("TraceLogName", this.TraceLog_textBox.Text);
            }
            // Debug options, the debug folder, the signal event and the prune period are written
            // only in admin scope, matching the controls that LoadSettings disables elsewhere.
            if (this.m_FTPRegistry.Scope == ConfigScope.admin)
            {
                this.m_FTPRegistry.Write<bool>("DebugLoggingEnabled", this.checkBoxDebug.Checked);
                this.m_FTPRegistry.Write<bool>("DebugLoggingExtra", this.checkBoxExtraDebug.Checked);
                string debugPath = this.m_FTPRegistry.GetStoreFilePath("Debug", "");
                try
                {
                    if (!Directory.Exists(debugPath))
                    {
                        Directory.CreateDirectory(debugPath);
                    }
                }
                catch (Exception exception)
                {
                    MessageBoxEx.Show(this.ParentForm, "An error happend while attempting to create the folder for Debug Logging." + Environment.NewLine + exception.Message.ToString(), "Logging Settings");
                }
                try
                {
                    // A named, manual-reset, system-wide event. Setting it means debug logging is
                    // on and resetting it means off, and any process that opens the same name sees
                    // that state.
                    EventWaitHandle handle = new EventWaitHandle(false, EventResetMode.ManualReset, @"Global\RoboDebugLoggingEvent");
                    if (this.checkBoxDebug.Checked)
                    {
                        handle.Set();
                    }
                    else
                    {
                        handle.Reset();
                    }
                }
                catch (Exception)
                {
                    // When the event cannot be created or changed, the restart notice is added if
                    // no message has been set yet.
                    if (!this.strProgramTitle.Contains("Server") && (message.Length == 0))
                    {
                        message = "Changes to Logging settings will not take effect until after Robo-FTP is restarted.";
                    }
                }
                try
                {
                    // If nothing is selected, SelectedItem is null. The resulting exception is
                    // caught below and the stored prune value stays unchanged.
                    if (this.comboBoxPruneDays.SelectedItem.ToString() == "forever")
                    {
                        this.m_FTPRegistry.Write<int>("DebugLogPruneDays", 0);
                    }
                    else if (this.comboBoxPruneDays.SelectedItem.ToString() == "1 year")
                    {
                        this.m_FTPRegistry.Write<int>("DebugLogPruneDays", 0x16d);
                    }
                    else
                    {
                        // Takes the leading number from the text, for example "120 days" gives
                        // 120. Text without digits removes the setting.
                        Match match = new Regex(@"\d+").Match(this.comboBoxPruneDays.SelectedItem.ToString());
                        if (match.Success)
                        {
                            this.m_FTPRegistry.Write<int>("DebugLogPruneDays", int.Parse(match.Value));
                        }
                        else
                        {
                            this.m_FTPRegistry.DeleteSetting("DebugLogPruneDays");
                        }
                    }
                }
                catch
                {
                }
            }
            if (message.Length > 0)
            {
                MessageBoxEx.Show(this.ParentForm, message, "Configurator: Logging Settings");
            }
        }

        /// <summary>
        /// True while there are edits that set_LoggingTab has not yet saved.
        /// </summary>
        public bool Dirty()
        {
            return this.bSettingsChanged;
        }

        protected virtual void OnExportDebug()
        {
            // The handler is copied to a local variable, so a subscriber removed between the check
            // and the call cannot cause a call on null.
            EventHandler handler = this.ExportDebug;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Walks the directory tree depth first and writes one listing line per file. It also adds
        /// to the zip any file in a folder named Debug whose date is selected, and, when
        /// exportConfig is set, every config.xml. Errors are written into the listing instead of
        /// stopping the export.
        /// </summary>
        private void PrintListing(string path, StreamWriter stream, ZipOutputStream zip, ZipEntryFactory zef, bool exportConfig, HashSet<DateTime> selectedDates, ProgressBarForm form)
        {
            try
            {
                // Subfolders are walked before this folder's files, so deeper listings appear
                // first in the output.
                foreach (string subfolder in Directory.GetDirectories(path))
                {
                    this.PrintListing(subfolder, stream, zip, zef, exportConfig, selectedDates, form);
                }
            }
            catch (Exception exception)
            {
                // If the subfolders cannot be enumerated, this folder's own files are neither
                // listed nor zipped.
                stream.Write(exception.Message + " Cannot list contents of " + path);
                return;
            }
            try
            {
                foreach (string file in Directory.GetFiles(path))
                {
                    try
                    {
                        FileInfo info = new FileInfo(file);
                        // Spaces in the two timestamps are replaced with underscores, so each
                        // padded column (26, 26, 10 wide) stays a single token.
                        object[] args = new object[] { info.CreationTime.ToString().Replace(" ", "_"), info.LastWriteTime.ToString().Replace(" ", "_"), info.Length, file };
                        stream.Write(string.Format("{0,-26} {1,-26} {2,-10} {3}\r\n", args));
                        // Only files directly inside a folder named exactly "Debug" are candidates
                        // for the log export.
                        if (Path.GetFileName(path) == "Debug")
                        {
                            // Same day rule as GetDebugFileDate: the first yyyy-MM-dd in the path,
                            // otherwise the last write date.
                            Regex regex = new Regex("[0-9]{4}-[0-9]{2}-[0-9]{2}");
                            DateTime date = info.LastWriteTime.Date;
                            Match match = regex.Match(file);
                            if (match.Success)
                            {
                                DateTimeFormatInfo format = new CultureInfo("en-US", false).DateTimeFormat;
                                format.ShortDatePattern = "yyyy'-'MM'-'dd";
                                date = DateTime.Parse(match.Value, format, DateTimeStyles.None);
                            }
                            if (selectedDates.Contains(date))
                            {
                                try
                                {
                                    using (FileStream logFile = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                    {
                                        ZipEntry entry = zef.MakeFileEntry(file);
                                        form.Status = "Storing " + entry.Name;
                                        zip.PutNextEntry(entry);
                                        CopyStream(logFile, zip, entry.Size);
                                    }
                                }
                                catch (Exception exception)
                                {
                                    stream.Write(exception.Message + " Cannot open " + file);
                                    // If one selected file cannot be opened, the walk moves on to
                                    // the next file in this folder.
                                    continue;
                                }
                            }
                        }
                        else if (exportConfig && Path.GetFileName(file) == "config.xml")
                        {
                            // Reached only for files named config.xml outside a Debug folder, and
                            // only when settings are included. Each one is zipped under a name
                            // made from its parent folder, such as "u1_config.xml".
                            try
                            {
                                using (FileStream configFile = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                {
                                    ZipEntry configEntry = zef.MakeFileEntry(file);
                                    form.Status = "Storing " + configEntry.Name;
                                    zip.PutNextEntry(configEntry);
                                    CopyStream(configFile, zip, configEntry.Size);
                                }
                            }
                            catch (Exception exception)
                            {
                                stream.Write(exception.Message + " Cannot open " + file);
                                // After a config.xml cannot be opened, the remaining files of this
                                // folder are not listed.
                                return;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any other failure for one file is noted in the listing, and the walk
                        // continues with the next file.
                        stream.Write(exception.Message + " Cannot get attributes of " + file);
                    }
                }
            }
            catch (Exception exception)
            {
                stream.Write(exception.Message + " Cannot list contents of " + path);
            }
        }

        /// <summary>
        /// Deletes the logging settings only if the user confirms. LoadSettings runs in both cases,
        /// so unsaved edits on the tab are discarded either way.
        /// </summary>
        public void reset_LoggingTab()
        {
            if (MessageBox.Show(this, "Delete settings from current scope and retrieve defaults?\r\nThis action cannot be undone.", this.strProgramTitle, MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                this.m_FTPRegistry.DeleteSetting("ScriptLogName");
                this.m_FTPRegistry.DeleteSetting("TraceLogName");
                this.m_FTPRegistry.DeleteSetting("SecureSessionLogName");
                this.m_FTPRegistry.DeleteSetting("ScriptLog");
                this.m_FTPRegistry.DeleteSetting("TraceLog");
                this.m_FTPRegistry.DeleteSetting("SecureSessionLog");
                this.m_FTPRegistry.DeleteSetting("DebugLoggingEnabled");
                this.m_FTPRegistry.DeleteSetting("DebugLoggingExtra");
                this.m_FTPRegistry.DeleteSetting("DebugLogPruneDays");
            }
            this.LoadSettings();
        }

        /// <summary>
        /// Writes the listing of one tree into a temporary file named "&lt;folder&gt;_listing.txt",
        /// for example "ProgramData_listing.txt", and then appends that file to the zip. The
        /// matching Debug logs and config.xml files are added to the zip during the walk itself.
        /// </summary>
        private void SaveListing(string path, ZipOutputStream zip, ZipEntryFactory zef, bool exportConfig, HashSet<DateTime> selectedDates, ProgressBarForm form)
        {
            using (TempFileStream stream = new TempFileStream(Path.GetFileName(path) + "_listing.txt", FileShare.None, 0x1000))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    this.PrintListing(path, writer, zip, zef, exportConfig, selectedDates, form);
                    // The writer is flushed first so the stream's position and content include all
                    // buffered listing text.
                    writer.Flush();
                    ZipEntry entry = new ZipEntry(stream.ObjName);
                    form.Status = "Storing " + entry.Name;
                    entry.Size = stream.Position;
                    // The stream is rewound to the start so CopyTo sends the whole listing into
                    // the zip entry.
                    stream.Seek(0L, SeekOrigin.Begin);
                    zip.PutNextEntry(new ZipEntry(stream.ObjName));
                    stream.CopyTo(zip);
                }
            }
        }

        /// <summary>
        /// Keeps the name box and browse button enabled only while the script log is on, and marks
        /// the tab dirty.
        /// </summary>
        private void ScriptLog_CheckedChanged(object sender, EventArgs e)
        {
            this.bSettingsChanged = true;
            if (this.ScriptLog_checkBox.Checked)
            {
                this.ScriptLog_textBox.Enabled = true;
                this.ScriptLog_button.Enabled = true;
            }
            if (!this.ScriptLog_checkBox.Checked)
            {
                this.ScriptLog_textBox.Enabled = false;
                this.ScriptLog_button.Enabled = false;
            }
        }

        private void ScriptLog_textBox_TextChanged(object sender, EventArgs e)
        {
            this.bSettingsChanged = true;
        }

        /// <summary>
        /// Lets the user pick the script log file, starting in the store's Logs folder. That folder
        /// is created first, so the dialog can open there.
        /// </summary>
        private void ScriptLogBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog {
                DefaultExt = "log",
                Title = "Locate Script Log File",
                InitialDirectory = this.m_FTPRegistry.GetStoreFilePath("Logs", "")
            };
            dialog.Filter = "Script Log Files (*.log)|*.log|All files (*.*)|*.*";
            dialog.RestoreDirectory = true;
            dialog.CheckFileExists = false;
            Directory.CreateDirectory(dialog.InitialDirectory);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // A file inside the Logs folder is stored with that folder prefix removed, so it
                // is saved relative to the folder. A file anywhere else keeps its full path.
                if (dialog.FileName.StartsWith(dialog.InitialDirectory))
                {
                    this.ScriptLog_textBox.Text = dialog.FileName.Remove(0, dialog.InitialDirectory.Length);
                }
                else
                {
                    this.ScriptLog_textBox.Text = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// Same as ScriptLog_CheckedChanged, but for the trace log controls.
        /// </summary>
        private void TraceLog_CheckedChanged(object sender, EventArgs e)
        {
            this.bSettingsChanged = true;
            if (this.TraceLog_checkBox.Checked)
            {
                this.TraceLog_textBox.Enabled = true;
                this.TraceLog_button.Enabled = true;
            }
            if (!this.TraceLog_checkBox.Checked)
            {
                this.TraceLog_textBox.Enabled = false;
                this.TraceLog_button.Enabled = false;
            }
        }

        private void TraceLog_textBox_TextChanged(object sender, EventArgs e)
        {
            this.bSettingsChanged = true;
        }

        /// <summary>
        /// Same as ScriptLogBrowse_Click, but it fills the trace log name.
        /// </summary>
        private void TraceLogBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog {
                DefaultExt = "log",
                Title = "Locate Trace Log File",
                InitialDirectory = this.m_FTPRegistry.GetStoreFilePath("Logs", "")
            };
            dialog.Filter = "Trace Log Files (*.log)|*.log|All files (*.*)|*.*";
            dialog.RestoreDirectory = true;
            dialog.CheckFileExists = false;
            Directory.CreateDirectory(dialog.InitialDirectory);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                if (dialog.FileName.StartsWith(dialog.InitialDirectory))
                {
                    this.TraceLog_textBox.Text = dialog.FileName.Remove(0, dialog.InitialDirectory.Length);
                }
                else
                {
                    this.TraceLog_textBox.Text = dialog.FileName;
                }
            }
        }

        private Common.Logging.ILog logger = Common.Logging.LogManager.GetLogger<LoggingTab>();
        /// <summary>
        /// Finds a yyyy-MM-dd date in a path. GetDebugFileDate uses it, and the first match wins.
        /// </summary>
        private Regex regex = new Regex("[0-9]{4}-[0-9]{2}-[0-9]{2}");

        /// <summary>
        /// Names zip entries for debug logs and config files. Only file names are mapped; directory
        /// names throw NotSupportedException.
        /// </summary>
        public class NameTransformer : INameTransform
        {
            public string TransformDirectory(string name)
            {
                throw new NotSupportedException();
            }

            public string TransformFile(string name)
            {
                string directoryName = Path.GetDirectoryName(name);
                if ((directoryName != null) && (directoryName.Length > 0))
                {
                    if (name.EndsWith("config.xml", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return (Path.GetFileName(directoryName) + "_" + Path.GetFileName(name));
                    }
                    directoryName = Path.GetDirectoryName(directoryName);
                    if ((directoryName != null) && (directoryName.Length > 0))
                    {
                        return (Path.GetFileName(directoryName) + "_" + Path.GetFileName(name));
                    }
                }
                return Path.GetFileName(name);
            }
        }

        /// <summary>
        /// Carries the export choices from buttonExportDebug_Click to DoSomeWork through
        /// ProgressBarForm.Status: whether to include settings, the open output file, and the
        /// selected days.
        /// </summary>
        private class ExportDetails
        {
            public bool includeSettings;
            public FileStream outputFile;
            public HashSet<DateTime> selectedDates;

            public override string ToString()
            {
                return "Exporting debug logs";
            }
        }
    }
}
