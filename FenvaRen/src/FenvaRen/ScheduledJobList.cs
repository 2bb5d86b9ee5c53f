/*
 * Lists one job type from the scheduler in a grid and lets the user add, edit, delete, run or stop
 * them and view their history or log. Configure must run first: it gets the scheduler, builds the
 * JobListProcess over the grid and calls ResetList, which reads the job group names and queues
 * UpdateList to bring the grid rows in line with the scheduler. Each row's Tag holds either a
 * JobKey or a JobEntryProcess, and every button handler reads it back through CurrentKey.
 * Selection changes decide which buttons are enabled and whether Run reads Run or Stop. Job-count
 * limits from ProcessUtils.GetMaxNumberCopies control adding jobs and restarting the scheduler
 * after a delete.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Triggers;
using FenvaRen.Schedule;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using System.Management;
using System.IO;
using System.Security.Principal;
using System.Collections;
using Quartz.Impl.Matchers;
using System.Text.RegularExpressions;

namespace FenvaRen
{
    public partial class ScheduledJobList : UserControl
    {
        /// <summary>
        /// Supplies the install directory for the help file and is passed to every ScheduleJobForm.
        /// </summary>
        IConfigManager m_Registry = null;
        string strProgramTitle = null;
        /// <summary>
        /// Stays null until Configure succeeds; ResetList hides the job panel while it is null.
        /// </summary>
        IScheduler m_sched = null;
        DataConfig m_dataConfig = null;
        /// <summary>
        /// Owned by this control. It is disposed when Configure replaces it and when the window
        /// handle is destroyed.
        /// </summary>
        JobListProcess m_listManager = null;
        /// <summary>
        /// The over-limit check in Configure runs until GetMaxNumberCopies first succeeds and then
        /// never again, even if no warning was shown.
        /// </summary>
        bool notShown = true;
        private Common.Logging.ILog logger = Common.Logging.LogManager.GetLogger<ScheduledJobList>();

        #region Constructor and Chi
        public ScheduledJobList() : base()
        {
            InitializeComponent();
            m_listManager = null;
        }

        /// <exception cref="System.Net.Sockets.SocketException">Scheduler not available</exception>
        public void Configure(DataConfig dataConfig, string ProgramTitle)
        {
            try
            {
                // Each call to Configure takes a new scheduler reference and does not reuse the
                // earlier one.
                m_sched = new ScheduleStore(null).Scheduler;
                m_dataConfig = dataConfig;
                m_Registry = dataConfig.Registry;
                // The previous manager is disposed before it is replaced, so a second Configure
                // does not leave the old one undisposed.
                if (m_listManager != null)
                    m_listManager.Dispose();

                m_listManager = new FenvaRen.Schedule.JobListProcess(dataGridJobs, m_sched);
                strProgramTitle = ProgramTitle;

                //prepare the help directory
                string destinationPath = m_Registry.InstallDir;
                // No separator is inserted here, so InstallDir is expected to end with one.
                RoboHelp.HelpNamespace = destinationPath + "Robo-FTP.chm";
                // A SocketException or IOException from ResetList passes through and lands in the
                // catch below.
                ResetList();
                UInt32 maxCopies;
                if (notShown)
                {
                    if (ProcessUtils.GetMaxNumberCopies(out maxCopies))
                    {
                        notShown = false;
                        // Example: with maxCopies 3 and 5 rows the warning is shown. A value of 0,
                        // or 31 and above, never triggers it.
                        if (maxCopies > 0 && maxCopies < 31 && dataGridJobs.Rows.Count > maxCopies)
                        {
                            MessageBox.Show(this, String.Format("You have activated with a license that only allows {0} jobs, please remove the excess jobs to reenable job execution.", maxCopies), strProgramTitle);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                logger.Error("Could not load scheduled job list", exc);

                // The grid is emptied so that no rows from an earlier configuration are left
                // showing while the caller handles the rethrown error.
                dataGridJobs.Rows.Clear();
                throw;
            }
        }

        /// <summary>
        /// Called when this control is destroyed (or rather its windows handle is)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // tidy up the ListProcess
            if (m_listManager != null) m_listManager.Dispose();
            base.OnHandleDestroyed(e);
        }
        #endregion

        #region helpers
        /// <summary>
        /// Matches the signature of Rows.Remove, so the removal can be passed to Invoke.
        /// </summary>
        private delegate void RemoveRowDelegate(DataGridViewRow row);
        /// <summary>
        /// Rows are matched on their Tag by Equals. The removal is marshalled to the UI thread
        /// when called from another thread.
        /// </summary>
        private void RemoveJobFromList(JobKey key)
        {
            // Every row whose Tag equals the key is removed, not only the first one.
            foreach (DataGridViewRow row in dataGridJobs.Rows)
            {
                Object rowkey = row.Tag;
                if (rowkey.Equals(key))
                {
                    if (dataGridJobs.InvokeRequired)
                        dataGridJobs.Invoke(new RemoveRowDelegate(dataGridJobs.Rows.Remove), row);
                    else
                        dataGridJobs.Rows.Remove(row);
                }
            }
        }

        /// <summary>
        /// Returns int because Rows.Add returns the index of the new row.
        /// </summary>
        delegate int AddRowDelegate(DataGridViewRow row);
        private void AddJobToList(JobKey key)
        {
            // Cloning RowTemplate keeps its row height. CreateCells then fills the grid's two
            // columns with the job name and an empty schedule text.
            DataGridViewRow row = dataGridJobs.RowTemplate.Clone() as DataGridViewRow;
            row.CreateCells(dataGridJobs, new object[] { key.Name, "" });
            // The key in Tag is what CurrentKey and RemoveJobFromList later use to identify the
            // row.
            row.Tag = key;

            if (dataGridJobs.InvokeRequired)
                dataGridJobs.Invoke(new AddRowDelegate(dataGridJobs.Rows.Add), row);
            else
                dataGridJobs.Rows.Add(row);
        }
        #endregion
        #region Job List
        public void ClearList()
        {
            dataGridJobs.Rows.Clear();
        }

        /// <summary>
        /// Queued to a thread-pool thread by ResetList, it marshals itself to the UI thread, so
        /// refreshes run one at a time and never enumerate the rows while the UI thread edits them.
        /// state must be the list of job group names; a null list throws on the first foreach. Rows
        /// are reconciled against the scheduler rather than rebuilt, so existing rows and their
        /// selection state are kept.
        /// </summary>
        public void UpdateList(Object state)
        {
            if (dataGridJobs.InvokeRequired)
            {
                dataGridJobs.Invoke(new WaitCallback(UpdateList), state);
                return;
            }
            IReadOnlyCollection<string> jobGroups = state as IReadOnlyCollection<string>;

            HashSet<JobKey> currentKeys = new HashSet<JobKey>();
            Dictionary<JobKey, DataGridViewRow> knownKeys = new Dictionary<JobKey, DataGridViewRow>();
            foreach (DataGridViewRow row in dataGridJobs.Rows)
            {
                // CurrentKey throws for a row without a job tag, and Dictionary.Add throws for a
                // second row with the same key. The grid must therefore hold exactly one tagged
                // row per job.
                knownKeys.Add(CurrentKey(row), row);
            }
            {
                foreach (string group in jobGroups)
                {
                    // GroupContains matches every group whose name contains this string, not only
                    // the group with exactly this name.
                    GroupMatcher<JobKey> matcher = GroupMatcher<JobKey>.GroupContains(group);
                    // GetAwaiter().GetResult blocks the UI thread for each scheduler call, once
                    // per group and once per job.
                    IReadOnlyCollection<JobKey> jobKeys = m_sched.GetJobKeys(matcher).GetAwaiter().GetResult();
                    foreach (JobKey key in jobKeys)
                    {
                        IJobDetail job = m_sched.GetJobDetail(key).GetAwaiter().GetResult();
                        // The job type is compared by its full name as a string, so only jobs of
                        // that exact type get rows.
                        if (job.JobType.FullName == "FenvaRen.Schedule.RoboJob")
                        {
                            currentKeys.Add(key);
                            if (!knownKeys.ContainsKey(key))
                                AddJobToList(key);
                        }
                    }
                }
            }
            {
                // Rows whose keys the scheduler no longer reports are removed. Example: the grid
                // shows A and B and the scheduler reports B and C, so C was added above and A is
                // removed here.
                HashSet<JobKey> removedKeys = new HashSet<JobKey>(knownKeys.Keys);
                removedKeys.ExceptWith(currentKeys);
                foreach (JobKey key in removedKeys)
                {
                    RemoveJobFromList(key);
                }
                // Clearing the selection raises SelectionChanged, which then disables and hides
                // the buttons that act on a row.
                if (dataGridJobs.InvokeRequired)
                    dataGridJobs.Invoke(new Action(dataGridJobs.ClearSelection));
                else 
                    dataGridJobs.ClearSelection();
            }
        }

        public void ResetList()
        {
            try
            {
                if (m_sched != null)
                {
                    // The group names are fetched on the calling thread, so socket and IO errors
                    // reach the caller; the per-job lookups then run queued, on the UI thread.
                    ThreadPool.QueueUserWorkItem(UpdateList, m_sched.GetJobGroupNames().GetAwaiter().GetResult());
                }
                else
                {
                    // The panel fills the control and covers Unavailable_label, so hiding the
                    // panel shows that message instead.
                    Schedule_panel.Visible = false;
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
                // Socket and IO failures go back to the caller, for example to Configure. Any
                // other error is only logged and the grid is left as it was.
                throw;
            }
            catch (System.IO.IOException)
            {
                throw;
            }
            catch (Exception exc)
            {
                logger.Error("Configurator error loading list of scheduled jobs", exc);
            }
        }
        #endregion
        #region Event Handlers
        private void Add_button_Click(object sender, EventArgs e)
        {
            UInt32 maxCopies;
            // If the lookup fails, the code skips the limit test and goes straight to the messages
            // at the end. Which message appears then depends on the value left in maxCopies.
            if (ProcessUtils.GetMaxNumberCopies(out maxCopies))
            {
                // A value of 0 or 31 allows the add whatever the row count. Otherwise the count
                // must be below the limit: with maxCopies 5, 4 rows may add a job and 5 rows may
                // not.
                if (maxCopies == 31 || maxCopies == 0 || maxCopies > dataGridJobs.Rows.Count)
                {
                    // This notice appears only with a value of 0 and exactly two rows, and the add
                    // goes ahead after it.
                    if (maxCopies == 0 && dataGridJobs.Rows.Count == 2)
                    {
                        MessageBox.Show(this, "Your evaluation license allows you to schedule an unlimited number of jobs and run an unlimited number of instances of Robo-FTP simultaneously.\r\nWhen you purchase a license, a limit may be placed on the number of jobs you can schedule and the number of simultaneous instances of Robo-FTP you can run, depending on the type of license you choose.\r\nPlease contact Sales to discuss your requirements and ensure the type of license you select will meet your requirements."
                            , strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    ScheduleJobForm jobForm = new ScheduleJobForm(m_Registry, null, m_sched);
                    // A row is added only when the dialog returns OK, using the key the form
                    // reports.
                    if (DialogResult.OK == jobForm.ShowDialog(this))
                        AddJobToList(jobForm.Key);
                    return;
                }
            }
            // Reached when the limit is met or the lookup failed. A positive value reports that
            // limit; 0 reports that no license was found.
            if (maxCopies > 0) MessageBox.Show(this, string.Format("Current license is limited to {0} jobs\r\nContact sales@vendor.example to change that limit", maxCopies), strProgramTitle);
            else MessageBox.Show(this, string.Format("No valid license found\r\nAdding jobs disabled."), strProgramTitle);
        }

        /// <summary>
        /// Rows tagged by AddJobToList carry a JobKey. Rows tagged with a JobEntryProcess yield its
        /// key. Any other Tag throws, and the calling handler shows that as an error box.
        /// </summary>
        private JobKey CurrentKey(DataGridViewRow row)
        {
            if (row.Tag is JobKey)
            {
                return row.Tag as JobKey;
            }
            if (row.Tag is FenvaRen.Schedule.JobEntryProcess)
            {
                return (row.Tag as FenvaRen.Schedule.JobEntryProcess).key;
            }
            throw new InvalidOperationException("row does not have a job key associated with it");
        }

        private void Edit_button_Click(object sender, EventArgs e)
        {
            if (dataGridJobs.SelectedRows.Count == 1)
            {
                try
                {
                    DataGridViewRow row = dataGridJobs.CurrentRow;
                    JobKey key = CurrentKey(row);
                    ScheduleJobForm jobForm = new ScheduleJobForm(m_Registry, key, m_sched);
                    // ReferenceEquals is used, so the row is replaced whenever the form returns a
                    // different JobKey object, even one equal to the old key. Cancelling leaves
                    // the row untouched.
                    if (DialogResult.OK == jobForm.ShowDialog(this) && !object.ReferenceEquals(key, jobForm.Key))
                    {
                        // The old row goes first so that the grid keeps one row per job, as
                        // UpdateList requires.
                        dataGridJobs.Rows.Remove(row);//Remove the old copy
						
                        AddJobToList(jobForm.Key);
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    logger.Error("Configurator error editing scheduled job:\n" + exc.ToString());
                }
            }
        }

        private void Delete_button_Click(object sender, EventArgs e)
        {
            if (dataGridJobs.SelectedRows.Count == 1)
            {
                try
                {
                    DataGridViewRow row = dataGridJobs.CurrentRow;
                    JobKey key = CurrentKey(row);
                    if (DialogResult.OK == MessageBox.Show(this, "are you sure you wish to delete job " + key.Name, strProgramTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
                    {
                        // The job is deleted in the scheduler before its row is removed, so if the
                        // delete throws, the row stays and an error box is shown.
                        m_sched.DeleteJob(key).GetAwaiter().GetResult();
                        dataGridJobs.Rows.Remove(row);
                        UInt32 maxCopies;
                        if (ProcessUtils.GetMaxNumberCopies(out maxCopies))
                        {
                            // Example: with maxCopies 3, deleting the fourth job leaves 3 rows, so
                            // the user is asked whether to start the scheduler.
                            if (maxCopies > 0 && maxCopies < 31 && maxCopies == dataGridJobs.Rows.Count)
                            {
                                if (MessageBox.Show(this, "Job count now at required level. Enable scheduling?", strProgramTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
                                {
                                    m_sched.Start().GetAwaiter().GetResult();
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    logger.Error("Configurator error deleting scheduled job:\n" + exc.ToString());
                }
            }
        }

        private void Run_button_Click(object sender, EventArgs e)
        {
            if (dataGridJobs.SelectedRows.Count == 1)
            {
                // The button's first letter picks the action. Its text is set to Stop or Run by
                // SelectionChanged and by the two branches below.
                if (Run_button.Text[0] == 'S')
                {
                    try
                    {
                        DataGridViewRow row = dataGridJobs.CurrentRow;
                        JobKey key = CurrentKey(row);
                        m_sched.Interrupt(key).GetAwaiter().GetResult();
                        Run_button.Text = "Run";
                        ResetList();
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show(exc.Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        logger.Error("Configurator error stopping run", exc);
                    }
                }
                else
                {
                    try
                    {
                        DataGridViewRow row = dataGridJobs.CurrentRow;
                        JobKey key = CurrentKey(row);
                        IJobDetail job = m_sched.GetJobDetail(key).GetAwaiter().GetResult();
                        // Builds a one-off trigger named "ondemand_" plus the job name, in the
                        // job's group, that fires immediately. While a trigger with the same
                        // identity is still stored, the scheduler refuses a second one and the
                        // catch below reports it.
                        m_sched.ScheduleJob(TriggerBuilder.Create().
                            ForJob(job).
                            WithIdentity("ondemand_" + job.Key.Name, job.Key.Group).
                            WithDescription(Thread.CurrentPrincipal.Identity.Name).
                            StartNow().
                            WithDescription(Environment.UserName).
                            Build()).GetAwaiter().GetResult();
                        // The text switches to Stop as soon as the trigger is stored, before the
                        // job is confirmed to be running. ResetList then refreshes the grid.
                        Run_button.Text = "Stop";
                        ResetList();
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show(exc.Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        logger.Error("Configurator error running job", exc);
                    }
                }
            }
        }

        private void History_button_Click(object sender, EventArgs e)
        {
            if (dataGridJobs.SelectedRows.Count == 1)
            {
                try
                {
                    DataGridViewRow row = dataGridJobs.CurrentRow;
                    JobKey key = CurrentKey(row);
                    // The history dialog is built for the selected key only and shown modally over
                    // this control.
                    ScheduleJobHistory jobHistory = new ScheduleJobHistory(key);
                    jobHistory.ShowDialog(this);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    logger.Error("Configurator error showing job history:\n" + exc.ToString());
                }
            }
        }

        private void dataGridJobs_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                // A double-click that does not carry MouseEventArgs fails this cast, and the empty
                // catch swallows it, so nothing happens.
                MouseEventArgs me = (MouseEventArgs)e;
                DataGridView.HitTestInfo hit = dataGridJobs.HitTest(me.X, me.Y);
                if (hit.Type == DataGridViewHitTestType.Cell)
                {
                    // A running job shows its log; any other row opens the edit dialog once.
                    DataGridViewRow row = dataGridJobs.Rows[hit.RowIndex];
                    JobEntryProcess entry = row.Tag as JobEntryProcess;
                    if (entry != null)
                    {
                        // IsRunning returns a count, and any value above zero counts as running.
                        if (0 < FenvaRen.Schedule.RoboSchedulerProxyFactory.SchedulerExtensions.IsRunning(entry.key))
                        {
                            entry.ViewLog(this);
                        }
                        else
                        {
                            Edit_button_Click(sender, e);
                        }
                    }
                    else
                        Edit_button_Click(sender, e);
                }
                else
                {
                    // A double-click on a header or on empty space clears the selection, which
                    // disables the row buttons.
                    dataGridJobs.ClearSelection();
                }
            }
            catch
            { }
        }

        private void view_button_Click(object sender, EventArgs e)
        {
            if (dataGridJobs.SelectedRows.Count == 1)
            {
                try
                {
                    // Only rows tagged with a JobEntryProcess have a log to show; rows tagged with
                    // a bare JobKey do nothing here.
                    JobEntryProcess entry = dataGridJobs.CurrentRow.Tag as JobEntryProcess;
                    if (entry != null)
                    {
                        entry.ViewLog(this);
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    logger.Error("Configurator error view job activity:\n" + exc.ToString());
                }
            }
        }

        private void dataGridJobs_SelectionChanged(object sender, EventArgs e)
        {
            // Single selection is required because every handler acts on CurrentRow alone.
            bool enable = dataGridJobs.SelectedRows.Count == 1;
            view_button.Enabled = enable;
            Edit_button.Enabled = enable;
            History_button.Enabled = enable;
            Run_button.Enabled = enable;
            if (Run_button.Enabled)
            {
                DataGridViewRow row = dataGridJobs.CurrentRow;
                JobKey key = CurrentKey(row);
                // The running state is queried from the scheduler on every selection change, so
                // the Run or Stop label matches the job at the time of selection.
                if (0 < FenvaRen.Schedule.RoboSchedulerProxyFactory.SchedulerExtensions.IsRunning(key))
                {
                    Run_button.Text = "Stop";
                }
                else
                {
                    Run_button.Text = "Run";
                }
                Run_button.Visible = true;
            }
            else
            {
                // When no single row is selected, Run is hidden as well as disabled.
                Run_button.Visible = false;
            }
            Delete_button.Enabled = enable;
        }
        #endregion
    }
}
