using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Quartz;
using System.IO;
using System.Threading;

namespace FenvaRen.Schedule
{
  /// <summary>
  /// Create a JobEntryProcess for each job in the job list view
  /// </summary>
  class JobListProcess : IDisposable
  {
    /// <summary>
    /// Set on the first RowsAdded and cleared only by Dispose. It keeps the connector loop running
    /// and stops Dispose from joining the thread twice.
    /// </summary>
    bool m_bRun = false;
    IScheduler scheduler;
    DataGridView m_jobView;
    Thread m_connectorThread;
    List<DataGridViewRow> m_rows = new List<DataGridViewRow>();

    public JobListProcess(DataGridView view, IScheduler sched)
    {
      scheduler = sched;
      m_jobView = view;
      // Rows must carry a JobKey or an existing JobEntryProcess in Tag before they are added. Any
      // other Tag, including null, makes RowsAdded throw.
      m_jobView.RowsAdded += m_jobView_RowsAdded;
      m_jobView.RowsRemoved += m_jobView_RowsRemoved;
      // create thread but don't start
      m_connectorThread = new Thread(ConnectorThread);
      // low priority, as helpful as it is to see logging and progress on
      // our jobs, execution of the jobs is more important
      m_connectorThread.Priority = ThreadPriority.BelowNormal;
    }

    /// <summary>
    /// Whenever rows are removed from job list - notification
    /// so we can shutdown the process
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void m_jobView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
      // The event fires after removal, so the removed rows are found as tracked rows that no
      // longer belong to a grid.
      foreach (DataGridViewRow row in m_rows.Where(r => r.DataGridView == null).ToList())
      {
        m_rows.Remove(row);
        Object resultreader = row.Tag;
        // remove before dispose - or may see events...
        row.Tag = null;
        if (resultreader is IDisposable)
          (resultreader as IDisposable).Dispose();
      }
    }

    /// <summary>
    /// Whenever rows are added to the job list - create a
    /// JobEntryProcess for each so we can connect to its
    /// named pipe as it runs
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void m_jobView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
      for (int rowIdx = e.RowIndex; rowIdx < e.RowIndex + e.RowCount; rowIdx++ )
      {
        DataGridViewRow row = m_jobView.Rows[rowIdx];
        m_rows.Add(row);
        if (row.Tag is JobKey)
        {
          // create the JobEntryProcess to watch the pipe, logging and progress
          row.Tag = new JobEntryProcess(scheduler, (JobKey)row.Tag, row);
        }
        else if (!(row.Tag is JobEntryProcess))
          throw new InvalidDataException(string.Format("In JobEntryProcess row.Tag is an unexpected type {0}",
            row.Tag == null ? "null" : row.Tag.GetType().ToString()));
      }
      m_bRun = true; // if we have rows, we have a potential job...
      // A Thread cannot be restarted, so the connector starts at most once. Later additions only
      // set the flag again.
      if (m_connectorThread.ThreadState == ThreadState.Unstarted)
        m_connectorThread.Start();
    }
    #region Private

    /// <summary>
    /// Runs once rows have been added to the job list.
    /// If a job is running, and we aren't connected, try to connect to the named pipe
    /// so we can get Progress and Log events for each JobEntryProcess.
    /// </summary>
    void ConnectorThread()
    {
      try
      {
        HashSet<JobKey> last = new HashSet<JobKey>();
        while (m_bRun)  // loops until signaled to stop
        {
          bool connected = false;
          List<object> tags;
          try
          {
            // loop looking for running jobs, we need to know for pipe reader status update
            last = new HashSet<JobKey>(RoboSchedulerProxyFactory.SchedulerExtensions.RunningJobs());
            tags = (List<object>)m_jobView.Invoke(new Func<List<object>>(() =>
              m_jobView.Rows.Cast<DataGridViewRow>().Select(r => r.Tag).ToList()));
          }
          catch {
            // This also covers SchedulerExtensions not yet being set by GetProxy. The loop backs
            // off for 5 s and retries without touching any rows.
            Thread.Sleep(5*1000); // if couldn't get list of running jobs, must be after a restart
            continue;
          }
          foreach (object tag in tags)
          {
            // if the row has a JobEntryProcess at Tag, it is running locally on behalf of this
            // scheduler, connect to the named pipe
            JobEntryProcess jp = tag as JobEntryProcess;
            if (jp != null)
            {
              try
              {
                // PipeConnector returns true only for a new connection, so `connected` means a
                // pipe was opened on this pass.
                bool bIsrunning = last.Contains(jp.key);
                if (bIsrunning && jp.PipeConnector())
                  connected = true;
              } catch {
                // may have been disposed, that is ok
              }
            }
            // let others run
            Thread.Yield();
          }
          // The 1 s pause is skipped after a new connection so other running jobs are picked up on
          // the next pass without delay.
          if (m_bRun && !connected)
            Thread.Sleep(1000);
        }
      }
      catch (ThreadInterruptedException)
      {
        // just exit gracefully
      }
    }
    #endregion

    public void Dispose()
    {
      if (m_bRun) // don't close a thread two or more times...
      {
        m_bRun = false;
        if (m_connectorThread != null && m_connectorThread.IsAlive)
        {
          // Interrupt wakes the thread from Sleep with ThreadInterruptedException, which the loop
          // catches. Join then does not wait out a 5 s back-off.
          m_connectorThread.Interrupt(); // if connect is in progress, looks like cancel is OK...
          m_connectorThread.Join();
        }
      }
    }
  }
}
