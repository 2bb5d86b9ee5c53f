/*
 * Tracks one execution of a Quartz job as a row in ROBO311_RUN. The constructor that takes an
 * execution context runs when a job fires. It reuses the row named by a runid in the trigger's
 * data map, reattaches to an unfinished row when Quartz is recovering, or closes the job's open
 * rows and inserts a new one. Factory builds or refreshes instances from database records and
 * caches them in the store's m_Runs until Dispose removes them. Setters write the column first and
 * then the field, under a lock on the instance.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Data;
using System.Threading;
using Quartz;

namespace FenvaRen.Schedule
{
  public class Run
  {
    private int m_nID;
    private String m_strScheduler;
    private String m_strDescription;
    private String m_strScript;
    private String m_strArguments;
    private String m_strTag;
    /// <summary>
    /// DateTime.MinValue in these time fields means no value; Refresh maps DBNull to it, and the
    /// setters compare against it to tell which stage the run is in.
    /// </summary>
    private DateTime m_Due;
    private DateTime m_Started;
    private DateTime m_Ended;
    private int m_nResult;
    private int m_nProcID;
    private DateTime m_stamp;
    private ScheduleStore m_Store;
    private TriggerKey m_TriggerKey;
    private JobKey m_JobKey;

    #region Properties
    public int ID
    {
      get { return m_nID; }
    }

    /// <summary>
    /// Asks the scheduler for the job detail on every read and blocks the calling thread until the
    /// asynchronous call completes.
    /// </summary>
    public IJobDetail Job
    {
      get
      {
        return m_Store.Scheduler.GetJobDetail(this.m_JobKey).GetAwaiter().GetResult();
      }
    }

    public String TriggerName
    {
      get
      {
        return m_TriggerKey.Name;
      }
    }

    public String TriggerGroup
    {
      get
      {
        return m_TriggerKey.Group;
      }
    }

    public String Scheduler
    {
      get
      {
        return m_strScheduler;
      }
      set
      {
        lock(this)
        {
          // As with Description, Script, Arguments, Tag and Due, a differing value is accepted
          // only while Started is MinValue and throws otherwise; an equal value is ignored without
          // touching the database. Outside recovery, the context constructor sets Started to the
          // current time, so these setters throw on such runs until Reset clears it.
          if (m_strScheduler != value)
          {
            if (m_Started == DateTime.MinValue)
            {
              m_Store.Update<Run>(m_nID, "name", value);
              m_strScheduler = value;
            }
            else
            {
              throw new InvalidOperationException("Field cannot be changed at this time");
            }
          }
        }
      }
    }
    public String Name
    {
      get
      {
        return m_JobKey.Name;
      }
    }
    public String Group
    {
      get
      {
        return m_JobKey.Group;
      }
    }
    public String Description
    {
      get
      {
        return m_strDescription;
      }
      set
      {
        lock(this)
        {
          if (m_strDescription != value)
          {
            if (m_Started == DateTime.MinValue)
            {
              m_Store.Update<Run>(m_nID, "Description", value);
              m_strDescription = value;
            }
            else
            {
              throw new InvalidOperationException("Field cannot be changed at this time");
            }
          }
        }
      }
    }
    public String Script
    {
      get
      {
        return m_strScript;
      }
      set
      {
        lock(this)
        {
          if (m_strScript != value)
          {
            if (m_Started == DateTime.MinValue)
            {
              m_Store.Update<Run>(m_nID, "Script", value);
              m_strScript = value;
            }
            else
            {
              throw new InvalidOperationException("Field cannot be changed at this time");
            }
          }
        }
      }
    }
    public String Arguments
    {
      get
      {
        return m_strArguments;
      }
      set
      {
        lock(this)
        {
          if (m_strArguments != value)
          {
            if (m_Started == DateTime.MinValue)
            {
              m_Store.Update<Run>(m_nID, "Arguments", value);
              m_strArguments = value;
            }
            else
            {
              throw new InvalidOperationException("Field cannot be changed at this time");
            }
          }
        }
      }
    }
    public String Tag
    {
      get
      {
        return m_strTag;
      }
      set
      {
        lock(this)
        {
          if (m_strTag != value)
          {
            if (m_Started == DateTime.MinValue)
            {
              m_Store.Update<Run>(m_nID, "Tag", value);
              m_strTag = value;
            }
            else
            {
              throw new InvalidOperationException("Field cannot be changed at this time");
            }
          }
        }
      }

    }
    public DateTime Due
    {
      get
      {
        return m_Due;
      }
      set
      {
        lock(this)
        {
          if (m_Due != value)
          {
            if (m_Started == DateTime.MinValue)
            {
              m_Store.Update<Run>(m_nID, "Due", value);
              m_Due = value;
            }
            else
            {
              throw new InvalidOperationException("Field cannot be changed at this time");
            }
          }
        }
      }
    }
    public DateTime Started
    {
      get
      {
        return m_Started;
      }
      set
      {
        lock(this)
        {
          if (m_Started != value)
          {
            // Allowed when the run has not started or has already ended, so a finished run can be
            // started again; while it is running (Started set, Ended MinValue) a new value throws.
            // Ended is not cleared here.
            if (m_Started == DateTime.MinValue || m_Ended != DateTime.MinValue)
            {
              m_Store.Update<Run>(m_nID, "Started", value);
              m_Started = value;
            }
            else
            {
              throw new InvalidOperationException("Field cannot be changed at this time");
            }
          }
        }
      }
    }
    public DateTime Ended
    {
      get
      {
        return m_Ended;
      }
      set
      {
        lock(this)
        {
          if (m_Ended != value)
          {
            // Ended can be written only once Started holds a time; writing MinValue back is also
            // allowed then.
            if (m_Started != DateTime.MinValue )
            {
              m_Store.Update<Run>(m_nID, "Ended", value);
              m_Ended = value;
            }
            else
            {
              throw new InvalidOperationException("Field cannot be changed at this time");
            }
          }
        }
      }
    }
    public DateTime stamp
    {
      get
      {
        // Reads the column again on every get and overwrites the cached m_stamp, so writes made
        // elsewhere show up; a null or DBNull result gives MinValue.
        object objTemp = m_Store.ExecScalar("SELECT stamp FROM ROBO311_RUN WHERE id = @p1", m_nID);
        if (objTemp == null || objTemp == DBNull.Value)
        {
          m_stamp = DateTime.MinValue;
        }
        else
        {
          m_stamp = (DateTime) objTemp;
        }
        return m_stamp;
      }
      set
      {
        lock(this)
        {
          // This is the only setter with no stage check: any differing value is written.
          if (m_stamp != value)
          {
            m_Store.Update<Run>(m_nID, "stamp", value);
            m_stamp = value;
          }
        }
      }
    }
    public int Result
    {
      get
      {
        return m_nResult;
      }
      set
      {
        lock(this)
        {
          if (m_nResult != value)
          {
            // Result can change only after Ended is set, that is, once the run has finished.
            if (m_Ended != DateTime.MinValue)
            {
              m_Store.Update<Run>(m_nID, "Result", value);
              m_nResult = value;
            }
            else
            {
              throw new InvalidOperationException("Result may not be changed at this time");
            }
          }
        }
      }
    }
    public int ProcID
    {
      get
      {
        return m_nProcID;
      }
      set
      {
        lock(this)
        {
          if (m_nProcID != value)
          {
            // ProcID needs Started to be set, so it can be recorded only for a run that has begun.
            if (m_Started != DateTime.MinValue)
            {
              m_Store.Update<Run>(m_nID, "ProcID", value);
              m_nProcID = value;
            }
            else
            {
              throw new InvalidOperationException("ProcID may not be changed at this time");
            }
          }
        }
      }
    }
    #endregion

    private Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(Run));

    /// <summary>
    /// Fills the run from the job's data map, the trigger and the scheduled fire time, then takes
    /// one of three paths to bind it to a row. Each path that finds or creates a row stores its id
    /// under runid in the trigger and merged data maps, so later code for this firing can find it.
    /// </summary>
    public Run(ScheduleStore store, IJobExecutionContext context)
    {
      IJobDetail job = context.JobDetail;
      this.m_Store = store;
      this.m_strTag = context.Trigger.Description;
      this.m_TriggerKey = context.Trigger.Key;
      this.m_JobKey = job.Key;
      this.m_strDescription = job.Description;
      this.m_strScript = job.JobDataMap["script"] as String;
      this.m_strArguments = "";
      // Collects the values of %1 to %9 in order and skips absent keys; each value except %9 is
      // followed by a space. For example, %1 = a and %3 = b gives "a b ".
      if (job.JobDataMap.ContainsKey("%1")) this.m_strArguments += job.JobDataMap["%1"].ToString() + " ";
      if (job.JobDataMap.ContainsKey("%2")) this.m_strArguments += job.JobDataMap["%2"].ToString() + " ";
      if (job.JobDataMap.ContainsKey("%3")) this.m_strArguments += job.JobDataMap["%3"].ToString() + " ";
      if (job.JobDataMap.ContainsKey("%4")) this.m_strArguments += job.JobDataMap["%4"].ToString() + " ";
      if (job.JobDataMap.ContainsKey("%5")) this.m_strArguments += job.JobDataMap["%5"].ToString() + " ";
      if (job.JobDataMap.ContainsKey("%6")) this.m_strArguments += job.JobDataMap["%6"].ToString() + " ";
      if (job.JobDataMap.ContainsKey("%7")) this.m_strArguments += job.JobDataMap["%7"].ToString() + " ";
      if (job.JobDataMap.ContainsKey("%8")) this.m_strArguments += job.JobDataMap["%8"].ToString() + " ";
      if (job.JobDataMap.ContainsKey("%9")) this.m_strArguments += job.JobDataMap["%9"].ToString();

      // Keeps the clock time of the UTC fire time, whereas Started below uses the local
      // DateTime.Now; it is MinValue when Quartz gives no scheduled time.
      this.m_Due = (context.ScheduledFireTimeUtc == null ) ? DateTime.MinValue : context.ScheduledFireTimeUtc.Value.DateTime;
      this.m_Started = DateTime.Now;
      this.m_Ended = DateTime.MinValue;
      this.m_stamp = this.m_Started;
      this.m_nResult = 0;
      this.m_nProcID = 0;

      SQLLookup SQL = SQLLookupFactory.Load(m_Store.ProviderName);

      // Provider-specific timestamp function text, pasted into the SQL below so that the database
      // sets started and ended with its own clock.
      String strTimeStamp = SQL.GetFirst(SQLLookupQ.TIMESTAMP_FUNCTION);

      // Note: If context.Recovering, then JobKey and TriggerKey have been set to the original tigger.
      // The result is that we do not know the JobName, etc. used by the rerun (would be RecoveryXX?.JobName).

      if (context.Trigger.JobDataMap.Contains("runid"))
      {
        // Retry path: the trigger names an existing run. That row is reused, reset to running with
        // result 0, bound to the current trigger, and tagged Retrying when the trigger has no
        // description.
        if (context.Trigger.Description == null) this.m_strTag = "Retrying";
        this.m_nID = Convert.ToInt32(context.Trigger.JobDataMap["runid"].ToString());
        this.m_Store.ExecNonQuery("UPDATE ROBO311_RUN SET TRIGGER_NAME = @p1, TRIGGER_GROUP = @p2, Tag = @p3, ended = null, started = " + strTimeStamp + ", result = 0 WHERE id = @p4", m_TriggerKey.Name, m_TriggerKey.Group, this.m_strTag, m_nID);
        log.InfoFormat("Retrying run {0} for job {1}:{2}", this.m_nID, this.m_JobKey.Name, this.m_JobKey.Group);
        // A runid already in the merged map must match the trigger's, or an exception stops the
        // run; when it is absent it is added.
        if (context.MergedJobDataMap.ContainsKey("runid"))
        {
          if (context.MergedJobDataMap["runid"].ToString() != this.m_nID.ToString()) throw new Exception(String.Format("Retry run id {0} != {1}",this.m_nID, context.MergedJobDataMap["runid"]));
        }
        else
        {
          context.MergedJobDataMap.Add("runid", this.m_nID.ToString());
        }
      }
      else
      {
        this.m_strScheduler = context.Scheduler.SchedulerName;

        if (context.Recovering)
        {

          // we cannot recover based upon the recovery key
          this.m_TriggerKey = context.RecoveringTriggerKey;

          // Finds the most recently started row for the trigger that was firing before recovery
          // whose ENDED is NULL or whose RESULT is 94.
          IDataRecord record = store.GetRecord<Run>("WHERE SCHED_NAME = @p1 AND TRIGGER_NAME = @p2 AND TRIGGER_GROUP = @P3 AND (ENDED is NULL OR RESULT = 94) ORDER BY STARTED DESC", m_strScheduler, m_TriggerKey.Name, m_TriggerKey.Group );
          if (record == null)
          {
            // did not find a job
            string strError = String.Format("Recovery could not find incomplete run for trigger {0}:{1} for job {2}:{3}", m_TriggerKey.Name, m_TriggerKey.Group, this.m_JobKey.Name, this.m_JobKey.Group);
            log.Warn(strError);
            // When no row matches, both maps get runid -1 and construction stops, leaving ID at 0
            // with no row written.
            context.Trigger.JobDataMap.Add("runid", ((int)-1).ToString());
            context.MergedJobDataMap.Add("runid", ((int)-1).ToString());
            return;
          }
          this.m_nID = Convert.ToInt32(record["ID"]);
          // Marks the found row as running again; Refresh then loads tag, times, result, ProcID
          // and stamp from the record as read above, before this update.
          this.m_Store.ExecNonQuery("UPDATE ROBO311_RUN SET ended = null, started = " + strTimeStamp + ", result = 0 WHERE id = @p1", m_nID);

          Refresh(record);

          // Refresh replaced Due with the stored value, so a scheduled fire time from the context
          // takes priority over it.
          if (context.ScheduledFireTimeUtc != null)
          {
            this.m_Due = context.ScheduledFireTimeUtc.Value.DateTime;
          }

          context.Trigger.JobDataMap.Add("runid", this.m_nID.ToString());
          context.MergedJobDataMap.Add("runid", this.m_nID.ToString());
          log.InfoFormat("Restarting incomplete run {0} for job {1}:{2}", this.m_nID, this.m_JobKey.Name, this.m_JobKey.Group);

        }
        else
        {
           // maybe we already abort, cannot reattach... but it has hung.
          this.m_Store.ExecNonQuery("UPDATE ROBO311_RUN SET ENDED = " + strTimeStamp + " WHERE SCHED_NAME = @p1 AND JOB_NAME = @p2 AND JOB_GROUP = @P3 AND ENDED is NULL", this.m_strScheduler, this.m_JobKey.Name, this.m_JobKey.Group);
          // New-run path: the update just above first sets ENDED on every unfinished row of this
          // scheduler's job. A row is then inserted with the database timestamp as started, and
          // the id it returns becomes this run's ID.
          this.m_nID = this.m_Store.ExecInsert(@"INSERT INTO ROBO311_RUN (SCHED_NAME, TRIGGER_NAME, TRIGGER_GROUP, JOB_NAME, JOB_GROUP, Tag, due, started) VALUES ( @p1, @p2, @p3, @p4, @p5, @p6, @p7, " + strTimeStamp + ")", "ROBO311_RUN", "ID", store.Scheduler.SchedulerName, m_TriggerKey.Name, m_TriggerKey.Group, this.m_JobKey.Name, this.m_JobKey.Group, this.m_strTag, this.m_Due);
          context.Trigger.JobDataMap.Add("runid", this.m_nID.ToString());
          log.InfoFormat("Executing new run {0} for job {1}:{2}", this.m_nID, this.m_JobKey.Name, this.m_JobKey.Group);
          context.MergedJobDataMap.Add("runid", this.m_nID.ToString());
        }
      }
    }

    /// <summary>
    /// Builds a run from a database row and registers it in the store's cache; it must only be
    /// called with m_Runs locked and the id absent, as Factory does.
    /// </summary>
    private Run(ScheduleStore store, IDataRecord record)
    {
      this.m_Store = store;
      this.m_nID = Convert.ToInt32(record["ID"]);
      this.m_strScheduler = record["SCHED_NAME"] as String;
      this.m_JobKey = new JobKey(record["JOB_NAME"] as String, record["JOB_GROUP"] as String);
      this.m_TriggerKey = new TriggerKey(record["TRIGGER_NAME"] as String, record["TRIGGER_GROUP"] as String);
      Refresh(record);
      store.m_Runs.Add(this.m_nID, this);
    }

    /// <summary>
    /// Reloads the changeable columns from a record, mapping DBNull to MinValue for times and to 0
    /// for result and ProcID; keys and scheduler name are left as they are.
    /// </summary>
    private void Refresh(IDataRecord record)
    {
      this.m_strTag = record["Tag"] as String;
      if (record["due"] == DBNull.Value)
      {
        m_Due = DateTime.MinValue;
      }
      else
      {
        this.m_Due = (DateTime)record["due"];
      }
      if (record["started"] == DBNull.Value)
      {
        m_Started = DateTime.MinValue;
      }
      else
      {
        this.m_Started = (DateTime)record["started"];
      }
      if (record["ended"] == DBNull.Value)
      {
        m_Ended = DateTime.MinValue;
      }
      else
      {
        this.m_Ended = (DateTime)record["ended"];
      }
      if (record["result"] == DBNull.Value)
      {
        m_nResult = 0;
      }
      else
      {
        this.m_nResult = Convert.ToInt32(record["result"]);
      }
      if (record["ProcID"] == DBNull.Value)
      {
        m_nProcID = 0;
      }
      else
      {
        this.m_nProcID = Convert.ToInt32(record["ProcID"]);
      }
      if (record["stamp"] == DBNull.Value)
      {
        this.m_stamp = DateTime.MinValue;
      }
      else
      {
        this.m_stamp = (DateTime)record["stamp"];
      }
   }
    /// <summary>
    /// Keeps one cached instance per run id. An existing instance is refreshed in place so holders
    /// of it see the new values; otherwise a new one is created and cached. The lock on m_Runs is
    /// the same one Dispose takes.
    /// </summary>
    public static Run Factory(ScheduleStore store, IDataRecord record)
    {
      int nID = Convert.ToInt32(record["ID"]);
      Monitor.Enter(store.m_Runs);
      Run run;
      try
      {
        if ( ! store.m_Runs.TryGetValue(nID, out run) )
        {
          run = new Run(store,record);
        }
        else
        {
          run.Refresh(record);
        }
      }
      finally
      {
        Monitor.Exit(store.m_Runs);
      }
      return run;
    }
        
    /// <summary>
    /// Formats the message with String.Format before passing it to the store with the run id and
    /// job name, so literal braces must be doubled; for example ("OK", "{0} files", 3) writes "3
    /// files".
    /// </summary>
    public void WriteMessage(String strStatus, String strMessage, params Object[] parameters)
    {
      this.m_Store.WriteMessage(m_nID, this.m_JobKey.Name, String.Format(strMessage,parameters),strStatus);
    }

    /// <summary>
    /// Only drops the instance from the store's cache, under the same lock as Factory; the row is
    /// untouched, and a later Factory call builds a fresh instance.
    /// </summary>
    public void Dispose()
    {
      lock (this.m_Store.m_Runs)
      {
        this.m_Store.m_Runs.Remove(this.m_nID);
      }
    }

    /// <summary>
    /// Writes each column and then its field directly, bypassing the setters' stage checks, so the
    /// run returns to the not-started state and the pre-start setters are allowed again. Times are
    /// written as DateTime.MinValue.
    /// </summary>
    public void Reset(String tag)
    {
      this.m_Store.Update<Run>(m_nID, "ProcID", 0);
      this.m_nProcID = 0;
      this.m_Store.Update<Run>(m_nID, "Tag", tag);
      this.m_strTag = tag;
      this.m_Store.Update<Run>(m_nID, "Result", 0);
      this.m_nResult = 0;
      this.m_Store.Update<Run>(m_nID, "Ended", DateTime.MinValue);
      this.m_Ended = DateTime.MinValue;
      this.m_Store.Update<Run>(m_nID, "Started", DateTime.MinValue);
      this.m_Started = DateTime.MinValue;
      this.m_Store.Update<Run>(m_nID, "stamp", DateTime.MinValue);
      this.m_stamp = DateTime.MinValue;
    }
  }
}
