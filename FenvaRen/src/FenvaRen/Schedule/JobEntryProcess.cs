using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Pipes;
using System.Windows.Forms;
using Quartz;
using Common.Logging;
using FenvaRen;

namespace FenvaRen.Schedule
{
  /// <summary>
  /// Class to read status and progress pipe events for a single job
  /// in the job list.  We disconnect IF and only IF three things are true:
  ///   1. the job shows as "not running" by the scheduler.
  ///   2. the job has completed as shown in the job data.
  ///   3. "our" instance of the job was run.
  /// Item 3 requires a bit of explanation.  We can connect to running jobs from
  /// the designer creating a JEP for each job as we find it.  When scanning, we
  /// look for running jobs and then find the JEP created when that job completed
  /// if one exists.
  /// </summary>
  class JobEntryProcess : PipeProcess, IDisposable
  {
    /// <summary>
    /// Cleared by the explicit IDisposable.Dispose. Every grid update first checks that the row and
    /// its grid still exist, and does nothing otherwise.
    /// </summary>
    private DataGridViewRow m_JobRow;
    private IScheduler scheduler;
    /// <summary>
    /// 0 means no start was seen. Otherwise it holds the value IsRunning returned, and it is
    /// compared with LastRun in the job data to tie a result to the run being watched.
    /// </summary>
    private long runid;

    /// <summary>
    /// Read-only properties for identifying the job, and useful for manipulating
    /// the job (pause and unpause are the two we use).
    /// </summary>
    public JobKey key { get; private set; }

    /// <summary>
    /// Make sure we can be used as the key in a Hasttable type object -
    /// may not be needed...
    /// </summary>
    /// <returns>use the value for the JobKey</returns>
    public override int GetHashCode()
    {
      // Hashing and Equals both use only the key, so two entries for the same job count as equal.
      return key.GetHashCode();
    }

    /// <summary>
    /// A better equals - avoid comparing if the pointers are the same
    /// </summary>
    /// <param name="jp">our type</param>
    /// <returns>true if two JobKey are equal</returns>
    public bool Equals(JobEntryProcess jp)
    {
      return key == jp.key; // don't compare if pointers are the same
    }

    /// <summary>
    /// Make Equals smart
    /// </summary>
    /// <param name="obj">generic object to compare to this one</param>
    /// <returns>true if the JobKeys are equal</returns>
    public override bool Equals(object obj)
    {
      return (obj is JobEntryProcess && key.Equals(((JobEntryProcess)obj).key));
    }

    /// <summary>
    /// If the pipe is not connected - this method will attempt to connect it
    /// asynchronously - unless the attempt fails.
    /// 
    /// The progress and logging events will be willingly sent from the job to a
    /// local pipe, and this class will read those streams.
    /// </summary>
    /// <returns>true if the connection was OK and the pipe is available</returns>
    public bool PipeConnector()
    {
      if (pipe == null)
      {
        // Reading begins only after a successful connect.
        bool bPipe = ConnectPipe(0);
        if (bPipe)
          BeginRead();
        return bPipe;
      }
      // An existing pipe returns false so the caller does not count it as a new connection.
      return false; // pipe was not null - already connected...
    }

    /// <summary>
    /// When the job finishes, retrieve the next run time, and the final
    /// status for the job.  If the scheduler no longer knows about the job,
    /// remove it from the list.
    /// </summary>
    protected void UpdateWithResult()
    {

      IJobDetail jobDetail = scheduler.GetJobDetail(key).GetAwaiter().GetResult();
      if (jobDetail != null) // may be job we don't know anymore... not scheduled
      {
        DateTime? NextTime = NextFireTime(key);
        string szLastRun = "Not Scheduled";
        if (NextTime != null)
          szLastRun = string.Concat("Next at ", NextTime.ToString());
        object objExit;
        // If there is no LastResult, the job has never finished and is shown as "none". A result
        // is shown only when runid is 0 or equals LastRun. Showing it resets runid to 0 so the
        // next run is tracked afresh.
        if (jobDetail.JobDataMap.TryGetValue("LastResult", out objExit))
        {
          // get value again, check if NOT same as start
          // runid == 0 is no start seen, so mark regardless of LastRun timestamp
          if ((0 == runid) || (runid == Convert.ToInt64(jobDetail.JobDataMap.GetString("LastRun"))))
          {
            // this job was the last run one, we care about these results...
            // or we didn't see the start...
            runid = 0;

            string szfin = objExit as string;
            // LastResult is compared as a string. "0" shows as done (green), "41" as cancelled
            // (yellow), and anything else as failed (pink) with the raw value. A non-string value
            // becomes null here and counts as failed.
            if (szfin == "0")
            {
              UpdateStatus(szLastRun,
                "done",
                string.Concat("Completed successfully at ", jobDetail.JobDataMap["LastTime"]));
            }
            // special exit code means job was cancelled in executing
            else if (szfin == "41") // this is the cancel exit code we use in scheduler
            {
              UpdateStatus(szLastRun,
                "accept",
                string.Concat("Cancelled at ", jobDetail.JobDataMap["LastTime"]));
            }
            else
            {
              UpdateStatus(szLastRun, "bad", string.Format("Failed with {0} at {1}", objExit, jobDetail.JobDataMap["LastTime"]));
            }
          }
          else
          {
            DataGridViewRow dgr = m_JobRow;
            DataGridView dgv = dgr == null ? null : dgr.DataGridView;

            if (dgv != null)
            {
              runid = 0;
              Action myaction = () => { UpdateWithResult(); };
              if (dgv.InvokeRequired)
                dgv.Invoke(myaction);
              else
                myaction();
            }
          }
        }
        else
          UpdateStatus(szLastRun, "none", szLastRun ); // not yet scheduled to run...
      }
      else
      {
        // The scheduler no longer has this job, so its row is removed on the UI thread. This
        // raises RowsRemoved in JobListProcess, which disposes the row's Tag.
        DataGridViewRow dgr = m_JobRow;
        DataGridView dgv = dgr == null ? null : dgr.DataGridView;

        if (dgv != null)
        {
          Action<DataGridView, DataGridViewRow> remover = ((gridview, row) => { gridview.Rows.Remove(row); gridview.Update(); });
          if (dgv.InvokeRequired)
            dgv.Invoke(remover, new object[] { dgv, dgr });
          else
            remover(dgv, dgr);
        }
      }
    }

    /// <summary>
    /// Handle exceptions while accessing pipe.  Most are ok to ignore, some suggest
    /// a failed pipe - which can happen for several reasons.  One common reason is
    /// that the job is running on another robot node, then the live exception code
    /// could be IO or a deserialize exception.  If those were to occur locally
    /// the exception would indicate a more serious problem.  Therefore, we don't
    /// care about them
    /// </summary>
    /// <param name="ex">Exception that happened when reading pipe</param>
    protected override void PipeExceptionHandler(Exception ex)
    {
      // Acts only while a pipe exists and the run flag is set. The pipe is disposed before the
      // final status is read from the scheduler.
      if (pipe != null // don't get spammed needlessly - we don't want status messages
       && m_bRun)  // after job(s) complete (Pipe is WaitConnectionClosed,
                 // also if the job was not executing locally
      {
        logger.Debug("Job pipe disconnected", ex);
        Dispose();
        UpdateWithResult();
      }
    }

    /// <summary>
    /// Constructor. Sets up grid for updates, checks
    /// to see if the job is still executing.
    /// </summary>
    /// <param name="s">scheduler for job</param>
    /// <param name="k">jobkey</param>
    /// <param name="row">gridrow for job - we update this</param>
    public JobEntryProcess(IScheduler s, JobKey k, DataGridViewRow row) : base(k.ToString()) // name pipe after job
    {
        m_JobRow = row;

        scheduler = s;

        key = k;
        // A value above 0 means the job is executing now. It is kept so the completion can be
        // matched to this run.
        runid = RoboSchedulerProxyFactory.SchedulerExtensions.IsRunning(key);
        if (runid > 0)
        {
          UpdateStatus("Job executing", "good");
        }
        else
        {
          // The job is not running, so the last result is shown straight away. If the scheduler
          // has dropped the job, this also removes the row.
          UpdateWithResult(); // show job from last run
        }
    }

    /// <summary>
    /// Update status with a general completion type string, we
    /// store it into the current tooltip incase the 'message' is truncated
    /// we also implement simple color coding for status messages.  Three
    /// status values "bad", "accept" and else are supported.  Accept is
    /// useful for process()==2 used to denote that something was found.
    /// </summary>
    /// <param name="m">message</param>
    /// <param name="s">status - "bad" or "warn"</param>
    protected override void UpdateStatus(string m, string s)
    {
      // Captures the run id late when a status arrives and no start had been seen.
      if (0 == runid)
        runid = RoboSchedulerProxyFactory.SchedulerExtensions.IsRunning(key);
      UpdateStatus(m, s, null); // just call the version with the tooltip
    }

    /// <summary>
    /// Update status messages, with a chance to set tooltips for the
    /// message when it may be truncated.
    /// </summary>
    /// <param name="m">message</param>
    /// <param name="s">status</param>
    /// <param name="t">tooltip</param>
    protected void UpdateStatus(string m, string s, string t)
    {
      DataGridViewRow dgr = m_JobRow;
      DataGridView dgv = dgr == null ? null : dgr.DataGridView;

      // An update for a row that is detached or already disposed is dropped silently.
      if (dgv != null)
      {
        Action<string, string, string> myaction = ((message, status, tooltip) =>
        {
          try
          {
            if (tooltip != null)
            {
              // With a tooltip, both cells show the tooltip and column 1 shows the message.
              // Without one, the message serves as both.
              m_JobRow.Cells[0].ToolTipText = m_JobRow.Cells[1].ToolTipText = tooltip;
              m_JobRow.Cells[1].Value = message;
            }
            else
              m_JobRow.Cells[1].Value = m_JobRow.Cells[0].ToolTipText = m_JobRow.Cells[1].ToolTipText = message;

            // An empty status, or any status not listed below, leaves the colours unchanged.
            if (status.Length > 0)  // pass "" to ignore, doesn't set colors or other interesting stuff)
            {
              if (status == "bad" || status.StartsWith("err"))
              {
                m_JobRow.Cells[0].Style.BackColor = System.Drawing.Color.LightPink;
                m_JobRow.Cells[1].Style.BackColor = System.Drawing.Color.LightPink;
              }
              else if (status == "good")
              {
                m_JobRow.Cells[0].Style.BackColor = System.Drawing.Color.LightSkyBlue;
                m_JobRow.Cells[1].Style.BackColor = System.Drawing.Color.LightSkyBlue;
              }
              else if (status == "accept" || status.StartsWith("warn"))
              {
                m_JobRow.Cells[0].Style.BackColor = System.Drawing.Color.LightYellow;
                m_JobRow.Cells[1].Style.BackColor = System.Drawing.Color.LightYellow;
              }
              else if (status == "done")
              {
                m_JobRow.Cells[0].Style.BackColor = System.Drawing.Color.LightGreen;
                m_JobRow.Cells[1].Style.BackColor = System.Drawing.Color.LightGreen;
              }
              else if (status == "none")
              {
                m_JobRow.Cells[0].Style.BackColor = System.Drawing.Color.White;
                m_JobRow.Cells[1].Style.BackColor = System.Drawing.Color.White;
              }
  
            }
            m_JobRow.DataGridView.Update();
          }
          catch
          {
            // bury it
          }
        });

       // Invoke blocks the calling pipe or connector thread until the UI thread has applied the
       // update.
       if (dgv.InvokeRequired)
          dgv.Invoke(myaction, new object[]{m, s, t});
        else
          myaction(m, s, t);
      }
    }

    /// <summary>
    /// This method gets the time of the next run for the job - it
    /// presupposes the job will run by looking at the time stamp on the triggers
    /// since any job that has not been run and does not execute on startup is
    /// message based.
    /// </summary>
    /// <param name="jobKey">jobkey identifying job</param>
    /// <returns>NULL if no time scheduled, or the nearest time in the future a job will run</returns>
    private DateTime? NextFireTime(JobKey jobKey)
    {
      // MaxValue is the marker for "no trigger has a next time". Triggers with a null next fire
      // time are ignored.
      DateTimeOffset earliest = DateTimeOffset.MaxValue;

      IReadOnlyCollection<ITrigger> triggers = scheduler.GetTriggersOfJob(jobKey).GetAwaiter().GetResult();
      foreach (ITrigger trigger in triggers)
      {
        DateTimeOffset? nextTime = trigger.GetNextFireTimeUtc();
        if (nextTime != null && nextTime != null
        && earliest > nextTime)
        {
          earliest = (DateTimeOffset)nextTime;
        }
      }
      // Example: triggers due at 14:00 and 09:30 UTC give 09:30 UTC, which is then converted to
      // local time for display.
      if (earliest < DateTimeOffset.MaxValue)
        return TimeZone.CurrentTimeZone.ToLocalTime(earliest.DateTime);
      else
        return null;
    }
    #region IDisposable Members

    void IDisposable.Dispose()
    {
      Dispose();
      // Clearing the row stops any later grid updates from this entry.
      m_JobRow = null;
    }

    #endregion
  }
}
