/*
 * Builds the job editor dialog that turns form input into scheduler jobs and triggers, and
 * restores the form from a job saved earlier. The constructor loads an existing job's name, group,
 * script and arguments, then replays its stored "uistate" string through the DeserializeSchedule
 * overloads to set the schedule controls. On OK, SaveOK checks the input. SaveScheduleTriggers
 * then calls JobToSave, which creates the job, or renames, unschedules and clears it, and builds
 * the trigger or triggers for the chosen schedule type. m_JobKey is shared state: null means a new
 * job, and after a save it holds the stored job's key, exposed through Key.
 */
#region Using

using System;
using System.Drawing;
using System.Windows.Forms;
using Quartz;
using System.IO;
using System.Collections;
using System.Text.RegularExpressions;
using Common.Logging;
using Quartz.Impl.Calendar;
using System.Collections.Generic;
using System.Linq;
using FenvaRen.Schedule;

#endregion

namespace FenvaRen
{
  public partial class ScheduleJobForm : System.Windows.Forms.Form, FenvaRen.Schedule.IDeserializeSchedule
  {
    /// <summary>
    /// The order matters: the designer controls must exist before the layout and groups are set,
    /// and the default start time is written before PopulateFormControlValues, so a restored
    /// schedule overwrites it. Any failure is shown in a message box and the form is still built.
    /// </summary>
    public ScheduleJobForm(IConfigManager registry, JobKey myJobKey, IScheduler scheduler)
    {
      InitializeComponent();

      try
      {
        InitializeFormLayout();		// Removed tabs from tabControl

        m_Registry= registry;
        m_scheduler = scheduler;
        // Every group name from the scheduler extensions becomes a choice; "Default" is then
        // preselected for new jobs.
        foreach (var group in RoboSchedulerProxyFactory.SchedulerExtensions.GetGroups())
        {
          comboBoxGroup.Items.Add(group);
        }

        comboBoxGroup.SelectedItem = "Default";


        // The start time defaults to the current local time in 12-hour form. At 14:07, for
        // example, the hour box gets "02", the minute box gets "7" without padding, and P.M. is
        // checked because 14 > 11.
        StartHour_TextBox.Text = DateTime.Now.ToString("hh");
        StartMinute_TextBox.Text = Convert.ToString(DateTime.Now.Minute);
        PMStart_RadioButton.Checked = (DateTime.Now.Hour > 11);
        AMStart_RadioButton.Checked = !PMStart_RadioButton.Checked;

        if (myJobKey != null)
        {
          m_JobKey = myJobKey;

          // Editing an existing job: the name and description boxes are disabled, so from here on
          // only the group can change the job's key.
          IJobDetail myJob = m_scheduler.GetJobDetail(m_JobKey).GetAwaiter().GetResult();

          JobName_textBox.Text = myJob.Key.Name;
          JobName_textBox.Enabled = false;
          JobDescription_textBox.Text = myJob.Description;
          JobDescription_textBox.Enabled = false;

          // An empty or null group falls back to "Default" so the combo box still shows a
          // selection.
          if (m_JobKey.Group == null || m_JobKey.Group.Length == 0)
          {
            comboBoxGroup.SelectedItem = "Default";
          }
          else
          {
            comboBoxGroup.SelectedItem = m_JobKey.Group;
          }

          // The job data map's "script" entry holds the script path saved by JobToSave.
          ScriptFile_textBox.Text = (string)myJob.JobDataMap.Get("script");
          PopulateScriptArguments();
        }
        // Runs for both new and existing jobs; it restores the schedule controls or selects the
        // first schedule page.
        PopulateFormControlValues();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Schedule Job", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Returns false after telling the user about the first problem found; the form stays open for
    /// correction. The trimmed values are written back into the text boxes, so JobToSave later
    /// reads the trimmed text.
    /// </summary>
    bool SaveOK()
    {
      JobName_textBox.Text = JobName_textBox.Text.Trim();
      JobDescription_textBox.Text = JobDescription_textBox.Text.Trim();
      ScriptFile_textBox.Text = ScriptFile_textBox.Text.Trim() ;

      if (JobName_textBox.Text.Length == 0)
      {
        MessageBox.Show("Job Name is required", "Schedule Job", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }
      if (ScriptFile_textBox.Text.Length == 0)
      {
        MessageBox.Show("Script File is required", "Schedule Job", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }
      else
      {
        try
        {
          // The registry resolves the entered name against the "Scripts" location; an empty result
          // is treated as a missing file.
          string scriptFilename = m_Registry.GetLoadFilePath("Scripts", ScriptFile_textBox.Text.Trim());
          if (scriptFilename.Length == 0)
          {
            MessageBox.Show("Script File does not exist at specified path", "Schedule Job", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
          }
          // The selected group decides which logon the scheduler uses, so access is checked for
          // that account. A logon of null means the service account itself runs the job.
          if (!RoboSchedulerProxyFactory.SchedulerExtensions.ScriptAccessible(comboBoxGroup.Text, scriptFilename))
          {
            var logon = RoboSchedulerProxyFactory.SchedulerExtensions.GetLogon(comboBoxGroup.Text);
            if (logon != null)
            {
              MessageBox.Show(string.Format("Logon user {0} does not have acess to script {1}", logon, scriptFilename), "Schedule Job", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
              MessageBox.Show(string.Format("Scheduler service does not have acess to script {1}", logon, scriptFilename), "Schedule Job", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
          }
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, "Schedule Job", MessageBoxButtons.OK, MessageBoxIcon.Error);
          return false;
        }
      }
      if (Cron_radioButton.Checked)		// Manual crontab entry?
      {
        // ValidateCronText shows its own error and updates the next-run labels, so nothing more is
        // needed here.
        if (!ValidateCronText())
        {
          return false;
        }
      }
      else if (Weekly_radioButton.Checked)
      {
        // A weekly schedule with no day ticked would produce no trigger, so it is rejected before
        // saving.
        List<DayOfWeek> days = GetWeeklyDays();
        if (days.Count == 0)
        {
          MessageBox.Show("Please select at least one week day to run the job on.", "Schedule Job", MessageBoxButtons.OK, MessageBoxIcon.Error);
          return false;
        }
      }
      if (JobDescription_textBox.Text.Length == 0)
      {	// No description provided; use job name
        JobDescription_textBox.Text = JobName_textBox.Text;
      }

      return (true);
    }

    /// <summary>
    /// Wraps a value in double quotes unless it already starts and ends with one. For example, abc
    /// becomes "abc" and "abc" stays as it is, so saving a value that was reloaded with its quotes
    /// does not double them.
    /// </summary>
    private string AddQuotes(string str)
    {
      if (str.StartsWith("\"") && str.EndsWith("\""))
      {
        return (str);
      }
      return("\"" + str + "\"");
    }

    /// <summary>
    /// Returns the job detail to store, or null with no scheduler. For an existing job it renames
    /// it when the group changed, removes all its triggers and empties its data map. The caller
    /// therefore always starts from a job with no triggers and only "script" and the argument
    /// entries in its map.
    /// </summary>
    IJobDetail JobToSave()
    {
      if (m_scheduler == null)
      {
        return(null);
      }

      IJobDetail myJob;

      if (m_JobKey != null)
      {
        // The key is rebuilt from the current name and group text; a nonzero CompareTo means the
        // group was changed, so the stored job is renamed first and m_JobKey follows it.
        JobKey newKey = new JobKey(JobName_textBox.Text, comboBoxGroup.Text);

        if (newKey.CompareTo(m_JobKey) != 0)
        {
          RoboSchedulerProxyFactory.SchedulerExtensions.RenameJob(m_JobKey, newKey);
          m_JobKey = newKey;
        }
        myJob = m_scheduler.GetJobDetail(m_JobKey).GetAwaiter().GetResult();

        // The triggers are copied into a new list before the loop, so each one is read from that
        // copy while it is unscheduled.
        IList<ITrigger> triggers = new List<ITrigger>(m_scheduler.GetTriggersOfJob(m_JobKey).GetAwaiter().GetResult());
        for (int i = 0; i < triggers.Count; ++i)
        {
          m_scheduler.UnscheduleJob(triggers[i].Key).GetAwaiter().GetResult();
        }

          // Do a little cleanup in case we've switched schedule types.
        myJob.JobDataMap.Clear();
      }
      else
      {
        // A new durable job is built, so it stays stored even when no trigger points at it, as in
        // the on-demand case.
        m_JobKey = new JobKey(JobName_textBox.Text, comboBoxGroup.SelectedItem.ToString());
        myJob = JobBuilder.Create<RoboJob>()
          .WithDescription(JobDescription_textBox.Text)
          .WithIdentity(m_JobKey)
          .StoreDurably()
          .Build();
      }
      // Arguments are stored by row position, not by the grid's variable column: row 0 becomes %1,
      // row 1 becomes %2, and so on. Each value is wrapped by AddQuotes.
      myJob.JobDataMap.Put("script", ScriptFile_textBox.Text);
      for (int i = 0; i < dataGridArguments.Rows.Count; i++)
      {
          // First column is variable name; second column is value. Stored as %1, %2, etc.
          myJob.JobDataMap.Put(String.Format("%{0}",(i+1)), AddQuotes(dataGridArguments.Rows[i].Cells[1].Value.ToString()));
      }
      return myJob;
    }

    /// <summary>
    /// Picks the calendar that belongs to the checked schedule type and combines it with the
    /// start-time boxes.
    /// </summary>
    private DateTime GetStartDate()
    {
      if (Once_radioButton.Checked)
      {
        return GetStartDate(Once_monthCalendar);
      }
      else if (Interval_radioButton.Checked)
      {
        return GetStartDate(Interval_monthCalendar);
      }
      else if (Weekly_radioButton.Checked)
      {
        return GetStartDate(Weekly_monthCalendar);
      }
      else if (Monthly_radioButton.Checked)
      {
        return GetStartDate(Interval_monthCalendar);
      }
    
      // Reached only for the cron, continuous and on-demand types, which do not use a calendar
      // date.
      return DateTime.UtcNow;
    }

    /// <summary>
    /// Adds the 12-hour start time to the selected day. 12 is first mapped to 0, and P.M. adds 12:
    /// "12" A.M. gives 00:00, "12" P.M. gives 12:00 and "3" P.M. gives 15:00. int.Parse throws on
    /// text that is not a number, so the Validating handlers keep these boxes numeric.
    /// </summary>
    private DateTime GetStartDate(MonthCalendar calendar)
    {
      DateTime dt = calendar.SelectionStart;
      int hour= int.Parse(StartHour_TextBox.Text);
      if (hour == 12)
      {
        hour = 0;
      }
      if (PMStart_RadioButton.Checked)
      {
        hour =(hour % 12) + 12;
      }
			dt = dt.AddHours(hour);
			int minute = int.Parse(StartMinute_TextBox.Text);
      dt = dt.AddMinutes(minute);
      return dt;
    }

    /// <summary>
    /// Schedules one calendar-interval trigger for a single weekday when the week count is above 1.
    /// The first firing is moved to that weekday within the week of the chosen start date, then
    /// pushed one whole period later if that falls before the start or within the next minute.
    /// </summary>
    private void SaveIntervalTrigger(IJobDetail job, DayOfWeek day, int RepeatWeeks, string hcalName)
    {
      DateTime steaddt = GetStartDate(Weekly_monthCalendar);

      var steadDOW = (int)steaddt.DayOfWeek;
      var thisdow = (int)day;

      // Example: with a Wednesday (3) start and day Monday (1), the offset is -2, which gives the
      // Monday before the start. With RepeatWeeks 2 it is then moved 14 days later, to the Monday
      // 12 days after the start date.
      DateTime nextOccurrence = steaddt.AddDays((thisdow - steadDOW));
      if (nextOccurrence < steaddt)
      {
        nextOccurrence = nextOccurrence.AddDays(RepeatWeeks * 7);
      }
        // Start date must be at least a minute in the future else the job will run immediately
      else if (nextOccurrence < DateTime.Now.AddMinutes(1))
      {
        nextOccurrence = nextOccurrence.AddDays(RepeatWeeks * 7);
      }
      // The trigger name includes the weekday, so the triggers that one job gets for several days
      // have distinct keys within its group.
      var triggerBuilder = TriggerBuilder.Create()
              .WithIdentity(string.Format("Weekly_{0}_{1}", day, job.Key.Name), job.Key.Group)
              .WithDescription(System.Threading.Thread.CurrentPrincipal.Identity.Name)
              .WithCalendarIntervalSchedule
              (
                  x => x
                      .WithInterval(RepeatWeeks, IntervalUnit.Week)
                      .WithMisfireHandlingInstructionDoNothing()
                      .PreserveHourOfDayAcrossDaylightSavings(true)
              )
              .StartAt(nextOccurrence.ToUniversalTime())
              .ForJob(job);

      // The calendar name is passed by the caller and must match a calendar already stored in the
      // scheduler.
      if (checkBoxExcludeHolidays.Checked)
      {
	      triggerBuilder = triggerBuilder.ModifiedByCalendar(hcalName);
      }
      var trigger = (ICalendarIntervalTrigger)triggerBuilder.Build();
      // Tell quartz to schedule the job using our trigger
      m_scheduler.ScheduleJob(trigger).GetAwaiter().GetResult();
    }
    
    /// <summary>
    /// Builds a six-field cron line with seconds fixed at 0 and the minute and hour given as text
    /// in 24-hour form. Either day-of-month or day-of-week is set to "?" depending on whether the
    /// week mode or the date list is chosen.
    /// </summary>
    private string MonthlyCronExpression(string strMinute, string strHour)
    {
      string strDates = "*";
      string strMonths = "*";
      string strDayofWeek = "*";

      List<int> SelectedMonthNumbers = SelectedMonths(); // Months to use, or none for all.
      // Selecting none or all twelve months leaves "*"; otherwise the numbers are joined in
      // calendar order, for example March and June give "3,6".
      if (SelectedMonthNumbers.Count > 0 && SelectedMonthNumbers.Count < 12)
      {
        strMonths = "";
        foreach (int month in SelectedMonthNumbers)
        {
          if (strMonths.Length > 0)
          {
            strMonths = strMonths + "," + month.ToString();
          }
          else
          {
            strMonths = month.ToString();
          }
        }
      }

      // Week mode uses day-of-week only, so day-of-month must be "?".
      if (Weeks_radioButton.Checked)
      {
        strDates = "?";
        // The combo box text is parsed as a DayOfWeek name with case ignored. Its enum value
        // (Sunday = 0) is raised by one for the cron day-of-week field (Sunday = 1).
        DayOfWeek WeekDay = (DayOfWeek)System.Enum.Parse(typeof(DayOfWeek), Weekdays_combobox.SelectedItem.ToString(), true);
        if (Weeks_comboBox.SelectedItem.ToString() == "Last")
        {
          // "L" after the day number means the last such weekday of the month. Example: Friday (6)
          // gives "6L".
          strDayofWeek = ((int)WeekDay + 1).ToString() + "L";
        }
        else
        {
          // The "#" form is the weekday's cron number, then "#", then the week combo's selected
          // index plus one.
          strDayofWeek = ((int)WeekDay + 1).ToString() + "#" + (Weeks_comboBox.SelectedIndex + 1).ToString();
        }
      }
      else
      {
        // Date mode uses day-of-month only. With no date boxes checked, the day-of-month field
        // stays "*".
        strDayofWeek = "?";
        List<int> SelectedDateNumbers = SelectedDates();
        if (SelectedDateNumbers.Count > 0)
        {
          string strDate = "";
          strDates = "";
          // The "W" suffix is added after every date, not once at the end. For dates 1 and 15 with
          // Nearest Weekday checked, the loop builds "1W" and then "1W,15W".
          string w = DatesNearestWeekday_checkBox.Checked ? "W" : "";
          foreach (int day in SelectedDateNumbers)
          {
            strDate = day.ToString();
            if (strDates.Length > 0)
            {
              strDates = strDates + "," + strDate;
            }
            else
            {
              strDates = strDate;
            }
            strDates = strDates + w;
          }
        }
      }
      
      // Example: minute "30", hour "14", dates 1W and 15W, no months selected, gives "0 30 14
      // 1W,15W * ?".
      string Sched = "0 " + strMinute + " " + strHour + " " + strDates + " " + strMonths + " " + strDayofWeek; // must always = 00 MM HH DD MM DW

      return Sched;
    }

    /// <summary>
    /// Stores the job and its trigger or triggers for the checked schedule type and returns true
    /// when one type was handled. Each branch follows the same order: serialize the form state into
    /// "uistate", store the job with replace, then build and schedule the triggers.
    /// </summary>
    private bool SaveScheduleTriggers()
    {
      // The holiday calendar name, which must match the name checked in
      // checkBoxExcludeHolidays_Click.
      const string calendarName = "holidaySchedule";

      bool result = false;

      // For an existing job this has already removed the old triggers and cleared its data map, so
      // each branch writes "uistate" fresh.
      IJobDetail job = JobToSave();

      if (Once_radioButton.Checked)
      {
        var serializedSchedule = new JobScheduleOnce(checkBoxExcludeHolidays.Checked, Once_monthCalendar.SelectionStart, StartHour_TextBox.Text, StartMinute_TextBox.Text, PMStart_RadioButton.Checked);
        // The serialized state is what PopulateFormControlValues later hands to the
        // DeserializeSchedule overloads when the job is edited again.
        job.JobDataMap.Add("uistate", serializedSchedule.Serialize());

        // The job is stored before any trigger is scheduled, because each trigger refers to it by
        // key through ForJob.
        m_scheduler.AddJob(job, true).GetAwaiter().GetResult();

        DateTime dt = GetStartDate(Once_monthCalendar);
        // A trigger with only a start time and no repeat schedule fires once. The local date and
        // time is converted to UTC for the scheduler.
        var triggerBuilder = TriggerBuilder.Create()
                .WithDescription(System.Threading.Thread.CurrentPrincipal.Identity.Name)
                .WithIdentity("Once_" + JobName_textBox.Text, job.Key.Group)
                .StartAt(dt.ToUniversalTime())
                .ForJob(job);
        if (checkBoxExcludeHolidays.Checked)
        {
          triggerBuilder = triggerBuilder.ModifiedByCalendar(calendarName);
        }
        var trigger = (ISimpleTrigger)triggerBuilder.Build();
        m_scheduler.ScheduleJob(trigger).GetAwaiter().GetResult();
        result = true;
      }
      else if (Interval_radioButton.Checked)		// Interval trigger
      {
        // The interval unit comes from the radio buttons; GetRepeatInterval returns Year if none
        // is checked.
        var serializedSchedule = new JobScheduleInterval(checkBoxExcludeHolidays.Checked, GetRepeatInterval(), IntervalCount_TextBox.Text, Interval_monthCalendar.SelectionStart, StartHour_TextBox.Text, StartMinute_TextBox.Text, PMStart_RadioButton.Checked);
        job.JobDataMap.Add("uistate", serializedSchedule.Serialize());

        m_scheduler.AddJob(job, true).GetAwaiter().GetResult();

        DateTime dt = GetStartDate(Interval_monthCalendar);
        var triggerBuilder = TriggerBuilder.Create()
          .WithDescription(System.Threading.Thread.CurrentPrincipal.Identity.Name)
          .WithIdentity("Interval_" + JobName_textBox.Text, job.Key.Group)
          .WithCalendarIntervalSchedule
          (
            x => x
                .WithInterval(int.Parse(IntervalCount_TextBox.Text), GetRepeatInterval())
                .WithMisfireHandlingInstructionDoNothing()
                .PreserveHourOfDayAcrossDaylightSavings(true)
          )
          .StartAt(dt.ToUniversalTime())
          .ForJob(job);

        if (checkBoxExcludeHolidays.Checked)
        {
          triggerBuilder = triggerBuilder.ModifiedByCalendar(calendarName);
        }
        var trigger = (ICalendarIntervalTrigger)triggerBuilder.Build();
        m_scheduler.ScheduleJob(trigger).GetAwaiter().GetResult();
        result = true;
      }
      else if (Weekly_radioButton.Checked)		// Do these days weekly
      {
        // A count of 1 becomes a single cron trigger covering all checked days. Larger counts
        // become one calendar-interval trigger per day, because a cron line cannot express "every
        // N weeks".
        var serializedSchedule = new JobScheduleWeekly(checkBoxExcludeHolidays.Checked, GetWeeklyDays(), WeekCount_TextBox.Text, Weekly_monthCalendar.SelectionStart, StartHour_TextBox.Text, StartMinute_TextBox.Text, PMStart_RadioButton.Checked);
        job.JobDataMap.Add("uistate", serializedSchedule.Serialize());

        m_scheduler.AddJob(job, true).GetAwaiter().GetResult();

        int RepeatWeeks = int.Parse(WeekCount_TextBox.Text);
        if (RepeatWeeks == 1)
        {
          // Converts the 12-hour box to 24-hour for the cron hour field: 12 A.M. becomes 0, 12
          // P.M. stays 12, and other P.M. hours add 12, so 3 P.M. becomes 15.
          int hour = System.Convert.ToInt32(StartHour_TextBox.Text);
          if (hour == 12)
          {
            if (AMStart_RadioButton.Checked)
            {
              hour = 0;
            }
          }
          else if (PMStart_RadioButton.Checked)
          {
            hour = hour + 12;
          }
          // DayOfWeek values start at Sunday = 0, while cron days start at Sunday = 1, hence the
          // +1. Example: minute "30", 3 P.M., Monday and Friday give "0 30 15 ? * 2,6". This
          // trigger starts now; the calendar date is not used in this branch.
          string cronline = string.Format("0 {0} {1} ? * {2}", StartMinute_TextBox.Text, hour, string.Join(",", GetWeeklyDays().ConvertAll(s => Convert.ToInt32(s) + 1).ToArray()));
          var triggerBuilder = TriggerBuilder.Create()
                    .WithDescription(System.Threading.Thread.CurrentPrincipal.Identity.Name)
                    .WithIdentity("Weekly_" + JobName_textBox.Text, job.Key.Group).WithCronSchedule(cronline).StartAt(DateTime.UtcNow).ForJob(job);
          if (checkBoxExcludeHolidays.Checked)
          {
            triggerBuilder = triggerBuilder.ModifiedByCalendar(calendarName);
          }
          var trigger = (ICronTrigger)triggerBuilder.Build();
          m_scheduler.ScheduleJob(trigger).GetAwaiter().GetResult();
        }
        else
        {
          // Each checked day gets its own trigger, named by weekday inside SaveIntervalTrigger.
          List<DayOfWeek> days = GetWeeklyDays();
          foreach (DayOfWeek day in days)
          {
            SaveIntervalTrigger(job, day, RepeatWeeks, calendarName);
          }
        }
        result = true;
      }
      else if (Monthly_radioButton.Checked)
      {
        // The monthly state is filled field by field, then up to three cron triggers are
        // scheduled: one for the last day, one for the last weekday and one main trigger.
        var serializedSchedule = new JobScheduleMonthly(checkBoxExcludeHolidays.Checked);

        // Only the hour (24-hour) and minute of this value are used, so the date part has no
        // effect on the monthly triggers.
        DateTime dt = GetStartDate(Interval_monthCalendar);
        serializedSchedule.StartTimeHours = dt.Hour.ToString();
        serializedSchedule.StartTimeMinutes = dt.Minute.ToString();

        if (Weeks_radioButton.Checked)
        {
          serializedSchedule.UseDateList = false;
          // The weekday name is parsed straight into the serialized state's Day field; a failed
          // parse stops the save with an exception that OK_button_Click reports.
          if (!DayOfWeek.TryParse(Weekdays_combobox.Text, out serializedSchedule.Day))
          {
            throw new Exception("Invalid weekday specified");
          }
          serializedSchedule.Week = Weeks_comboBox.Text;
        }
        else
        {
          serializedSchedule.UseDateList = true;
          serializedSchedule.SelectedDates = SelectedDates();
          serializedSchedule.LastDay = DatesLast_checkBox.Checked;
          serializedSchedule.NearestWeekday = DatesNearestWeekday_checkBox.Checked;
          serializedSchedule.LastWeekday = DatesLastWeekday_checkBox.Checked;
        }
        serializedSchedule.Months = SelectedMonths();

        job.JobDataMap.Add("uistate", serializedSchedule.Serialize());

        m_scheduler.AddJob(job, true).GetAwaiter().GetResult();

        // Here the months are always written out when some are chosen, so all twelve give
        // "1,2,...,12" rather than "*"; both match every month.
        List<int> SelectedMonthNumbers = SelectedMonths(); // Months to use, or none for all.
        string MonthOfYear = SelectedMonthNumbers.Count == 0 ? "*" : String.Join(",", SelectedMonthNumbers);

          // RUN ON LAST DAY OF MONTH
        if (DatesLast_checkBox.Checked)
        {
          // "L" in the day-of-month field fires on the last day of each selected month, for
          // example "0 30 14 L * ?".
          string Sched = string.Format("0 {0} {1} L {2} ?", serializedSchedule.StartTimeMinutes, serializedSchedule.StartTimeHours, MonthOfYear); 

          var triggerBuilder = TriggerBuilder.Create()
                            .WithDescription(System.Threading.Thread.CurrentPrincipal.Identity.Name)
                            .WithIdentity("Monthly_Last_" + job.Key.Name, job.Key.Group).WithCronSchedule(Sched, x => x.WithMisfireHandlingInstructionDoNothing()).ForJob(job);
          if (checkBoxExcludeHolidays.Checked)
          {
            triggerBuilder = triggerBuilder.ModifiedByCalendar(calendarName);
          }
          var trigger = (ICronTrigger)triggerBuilder.Build();
          m_scheduler.ScheduleJob(trigger).GetAwaiter().GetResult();
        }

          // RUN ON LAST WEEKDAY OF MONTH
        if (DatesLastWeekday_checkBox.Checked)
        {
          // "LW" fires on the last weekday (Monday to Friday) of each selected month.
          string Sched = string.Format("0 {0} {1} LW {2} ?", serializedSchedule.StartTimeMinutes, serializedSchedule.StartTimeHours, MonthOfYear); 

          var triggerBuilder = TriggerBuilder.Create()
                            .WithDescription(System.Threading.Thread.CurrentPrincipal.Identity.Name)
                            .WithIdentity("Monthly_LastWeekday_" + job.Key.Name, job.Key.Group).WithCronSchedule(Sched, x => x.WithMisfireHandlingInstructionDoNothing()).ForJob(job);
          if (checkBoxExcludeHolidays.Checked)
          {
            triggerBuilder = triggerBuilder.ModifiedByCalendar(calendarName);
          }
          var trigger = (ICronTrigger)triggerBuilder.Build();
          m_scheduler.ScheduleJob(trigger).GetAwaiter().GetResult();
        }
        
          // RUN ON DAY OR NEAREST WEEKDAY, OR DAY OF THE WEEK/WEEK OF THE MONTH, OF A MONTH
        var triggerBuilder1 = TriggerBuilder.Create()
                            .WithDescription(System.Threading.Thread.CurrentPrincipal.Identity.Name)
                            .WithIdentity("Monthly_" + job.Key.Name, job.Key.Group).WithCronSchedule(MonthlyCronExpression(serializedSchedule.StartTimeMinutes, serializedSchedule.StartTimeHours), x => x.WithMisfireHandlingInstructionDoNothing()).ForJob(job);
        if (checkBoxExcludeHolidays.Checked)
        {
          triggerBuilder1 = triggerBuilder1.ModifiedByCalendar(calendarName);
        }
        var trigger1 = (ICronTrigger)triggerBuilder1.Build();
        // The main monthly trigger is scheduled whether or not the last-day or last-weekday
        // triggers were added.
        m_scheduler.ScheduleJob(trigger1).GetAwaiter().GetResult();

        result = true;
      }
      else if (Cron_radioButton.Checked)		// Manual CRONTAB entry. 
      {
        // The entered line is stored untrimmed in "uistate" but trimmed for the trigger; SaveOK
        // has already validated it.
        var serializedSchedule = new JobScheduleCron(checkBoxExcludeHolidays.Checked, CronLine_textBox.Text);
        job.JobDataMap.Add("uistate", serializedSchedule.Serialize());

        m_scheduler.AddJob(job, true).GetAwaiter().GetResult();
        var triggerBuilder = TriggerBuilder.Create()
                  .WithDescription(System.Threading.Thread.CurrentPrincipal.Identity.Name)
                  .WithIdentity("cron_" + job.Key.Name, job.Key.Group).WithCronSchedule(CronLine_textBox.Text.Trim(), x => x.WithMisfireHandlingInstructionDoNothing()).ForJob(job);

        if (checkBoxExcludeHolidays.Checked)
        {
          triggerBuilder = triggerBuilder.ModifiedByCalendar(calendarName);
        }
        var trigger = (ICronTrigger)triggerBuilder.Build();
        m_scheduler.ScheduleJob(trigger).GetAwaiter().GetResult();
        result = true;
      }
      else if (Continuously_radioButton.Checked)
      {
        var serializedSchedule = new JobScheduleContinuously(checkBoxExcludeHolidays.Checked);
        job.JobDataMap.Add("uistate", serializedSchedule.Serialize());

        m_scheduler.AddJob(job, true).GetAwaiter().GetResult();
        // The cron line has a seconds field, so "* * * ? * *" fires every second. A running job
        // keeps later firings from overlapping only if the job class forbids concurrent runs.
        var triggerBuilder = TriggerBuilder.Create()
                  .WithDescription(System.Threading.Thread.CurrentPrincipal.Identity.Name)
                  .WithIdentity("Continuously_" + job.Key.Name, job.Key.Group).WithCronSchedule("* * * ? * *", x => x.WithMisfireHandlingInstructionDoNothing()).ForJob(job);

        if (checkBoxExcludeHolidays.Checked)
        {
          triggerBuilder = triggerBuilder.ModifiedByCalendar(calendarName);
        }
        var trigger = (ICronTrigger)triggerBuilder.Build();
        m_scheduler.ScheduleJob(trigger).GetAwaiter().GetResult();
        result = true;
      }
      else if (OnDemand_radioButton.Checked)
      {
        // We're done. 
        var serializedSchedule = new JobScheduleNone();
        // On-demand jobs get no trigger; the durable job stays stored so it can be run by hand.
        job.JobDataMap.Add("uistate", serializedSchedule.Serialize());

        m_scheduler.AddJob(job, true).GetAwaiter().GetResult();
        result = true;
      }

      return(result);
    }

    /// <summary>
    /// Prepares the wizard tab pages and then shows the page for the radio button checked in the
    /// designer, which is On Demand.
    /// </summary>
    private void InitializeFormLayout()
    {
      Schedule_tabControl.InitPages();
      ShowScheduleControls();
    }

    /// <summary>
    /// For an existing job the saved "uistate" string is handed to
    /// JobScheduleBase.DeserializeSchedule, which calls back one of this form's DeserializeSchedule
    /// overloads. A job without that entry keeps the defaults set by the constructor.
    /// </summary>
    private void PopulateFormControlValues()
    {
      if (m_JobKey != null)
      {
        IJobDetail myJob = m_scheduler.GetJobDetail(m_JobKey).GetAwaiter().GetResult();
        object myState;
        if (myJob.JobDataMap.TryGetValue("uistate",out myState))
        {
          JobScheduleBase.DeserializeSchedule(this, myState as string);
        }
      }
      else
      {
        Schedule_tabControl.SelectedIndex = 0;
      }
    }
    /// <summary>
    /// Checks the radio button for the given unit; any other unit, such as Year, leaves the buttons
    /// unchanged.
    /// </summary>
    private void SetRepeatInterval(IntervalUnit i)
    {
      if (i == IntervalUnit.Minute)
      {
        IntervalMinute_RadioButton.Checked = true;
      }
      else if (i == IntervalUnit.Hour)
      {
        IntervalHour_RadioButton.Checked = true;
      }
      else if (i == IntervalUnit.Day)
      {
        IntervalDay_RadioButton.Checked = true;
      }
      else if (i == IntervalUnit.Week)
      {
        IntervalWeek_RadioButton.Checked = true;
      }
      else if (i == IntervalUnit.Month)
      {
        IntervalMonth_RadioButton.Checked = true;
      }
    }
    
    /// <summary>
    /// Year is returned when no unit button is checked; DeserializeSchedule(JobScheduleInterval)
    /// treats Year as "no unit stored".
    /// </summary>
    private IntervalUnit GetRepeatInterval()
    {
      IntervalUnit i = IntervalUnit.Year;
      if (IntervalMinute_RadioButton.Checked)
      {
        i = IntervalUnit.Minute;
      }
      else if (IntervalHour_RadioButton.Checked)
      {
        i = IntervalUnit.Hour;
      }
      else if (IntervalDay_RadioButton.Checked)
      {
        i = IntervalUnit.Day;
      }
      else if (IntervalWeek_RadioButton.Checked)
      {
        i = IntervalUnit.Week;
      }
      else if (IntervalMonth_RadioButton.Checked)
      {
        i = IntervalUnit.Month;
      }
      return i;
    }

    void SetWeeklyDays(List<DayOfWeek> Days)
    {
      Monday_CheckBox.Checked = (Days.Contains(DayOfWeek.Monday));
      Tuesday_CheckBox.Checked = (Days.Contains(DayOfWeek.Tuesday));
      Wednesday_CheckBox.Checked = (Days.Contains(DayOfWeek.Wednesday));
      Thursday_CheckBox.Checked = (Days.Contains(DayOfWeek.Thursday));
      Friday_CheckBox.Checked = (Days.Contains(DayOfWeek.Friday));
      Saturday_CheckBox.Checked = (Days.Contains(DayOfWeek.Saturday));
      Sunday_CheckBox.Checked = (Days.Contains(DayOfWeek.Sunday));
    }

    /// <summary>
    /// Days are returned from Monday to Sunday, so the weekly cron day list comes out in that
    /// order, for example "2,6,1" for Monday, Friday and Sunday.
    /// </summary>
    List<DayOfWeek> GetWeeklyDays()
    {
      List<DayOfWeek> Days = new List<DayOfWeek>();

      if (Monday_CheckBox.Checked)
      {
        Days.Add(DayOfWeek.Monday);
      }
      if (Tuesday_CheckBox.Checked)
      {
        Days.Add(DayOfWeek.Tuesday);
      }
      if (Wednesday_CheckBox.Checked)
      {
        Days.Add(DayOfWeek.Wednesday);
      }
      if (Thursday_CheckBox.Checked)
      {
        Days.Add(DayOfWeek.Thursday);
      }
      if (Friday_CheckBox.Checked)
      {
        Days.Add(DayOfWeek.Friday);
      }
      if (Saturday_CheckBox.Checked)
      {
        Days.Add(DayOfWeek.Saturday);
      }
      if (Sunday_CheckBox.Checked)
      {
        Days.Add(DayOfWeek.Sunday);
      }
      return Days;
    }
		
		/// <summary>
		/// Each month box is checked only if its number 1 to 12 is in the list, so months not
		/// listed are cleared.
		/// </summary>
		private void SetMonths(List<int> Months)
		{
			January_CheckBox.Checked = (Months.Contains(1));
			February_CheckBox.Checked = (Months.Contains(2));
			March_CheckBox.Checked = (Months.Contains(3));
			April_CheckBox.Checked = (Months.Contains(4));
			May_CheckBox.Checked = (Months.Contains(5));
			June_CheckBox.Checked = (Months.Contains(6));
			July_CheckBox.Checked = (Months.Contains(7));
			August_CheckBox.Checked = (Months.Contains(8));
			September_CheckBox.Checked = (Months.Contains(9));
			October_CheckBox.Checked = (Months.Contains(10));
			November_CheckBox.Checked = (Months.Contains(11));
			December_CheckBox.Checked = (Months.Contains(12));
		}

    /// <summary>
    /// Returns the checked month numbers in ascending order; an empty list means "all months" to
    /// MonthlyCronExpression.
    /// </summary>
    List<int> SelectedMonths()
    {
      List<int> Months = new List<int>();
			
			if (January_CheckBox.Checked)
			{
				Months.Add(1);
			}
			if (February_CheckBox.Checked)
			{
				Months.Add(2);
			}
			if (March_CheckBox.Checked)
			{
				Months.Add(3);
			}
			if (April_CheckBox.Checked)
			{
				Months.Add(4);
			}
			if (May_CheckBox.Checked)
			{
				Months.Add(5);
			}
			if (June_CheckBox.Checked)
			{
				Months.Add(6);
			}
			if (July_CheckBox.Checked)
			{
				Months.Add(7);
			}
			if (August_CheckBox.Checked)
			{
				Months.Add(8);
			}
			if (September_CheckBox.Checked)
			{
				Months.Add(9);
			}
			if (October_CheckBox.Checked)
			{
				Months.Add(10);
			}
			if (November_CheckBox.Checked)
			{
				Months.Add(11);
			}
			if (December_CheckBox.Checked)
			{
				Months.Add(12);
			}
			return Months;
    }
		
		/// <summary>
		/// Looks up each box by its designer name, so date 15 maps to Date15_checkBox. Boxes for
		/// dates not in the list are left as they are.
		/// </summary>
		private void SetDates(List<int> Dates)
		{
			foreach (int d in Dates)
			{	// doesn't validate data as this is currently internal-use-only.
				CheckBox cb =  (CheckBox)Controls.Find("Date" + d.ToString() + "_checkBox", true)[0];
				if (cb != null)
				{
					cb.Checked = true;
				}
			}
		}

    /// <summary>
    /// Finds Date1 to Date31 by name through the whole control tree; a date whose box cannot be
    /// found is skipped by the empty catch.
    /// </summary>
    List<int> SelectedDates()
		{
			List<int> Dates = new List<int>();
			for (int i = 1; i <= 31; i++)
			{
				try
				{
					CheckBox cb = (CheckBox)Controls.Find("Date" + i.ToString() + "_checkBox", true)[0];
					if (cb != null && cb.Checked)
					{
						Dates.Add(i);
					}
				}
				catch
				{
          // Ignore exceptions while getting the checkboxes.
				}
      }
      return Dates;
    }
    
    /// <summary>
    /// Invalid input leaves the form open. Once SaveOK passes, the finally block closes the form
    /// whether the save succeeds or throws.
    /// </summary>
    private void OK_button_Click(object sender, System.EventArgs e)
    {

      if (SaveOK())
      {
        try
        {
          if (m_scheduler != null)
          {
            if (SaveScheduleTriggers())
            {
              // OK is reported only when a schedule type was handled; otherwise the form closes
              // with its default result.
              DialogResult = DialogResult.OK;
            }
          }
        }

        catch (Exception ex)
        {
          MessageBox.Show("An error occurred while saving the job: " + Environment.NewLine + Environment.NewLine + ex.ToString(), "Schedule Job", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
          Close();
        }
      }
    }

    /// <summary>
    /// Cancel_button also has DialogResult.Cancel set in the designer, so the caller sees Cancel.
    /// </summary>
    private void Cancel_button_Click(object sender, System.EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Starts in the "Scripts" store location and writes the full chosen path into the script box;
    /// SaveOK later resolves and checks it.
    /// </summary>
    private void ScriptFile_button_Click(object sender, System.EventArgs e)
    {
      OpenFileDialog dlg = new OpenFileDialog();

      dlg.DefaultExt = "s";
			dlg.Title = "Schedule This Script File";
      dlg.InitialDirectory = m_Registry.GetStoreFilePath("Scripts","");
      dlg.Filter = "Script Files (*.s)|*.s|All files (*.*)|*.*";
      dlg.RestoreDirectory = true;

      if (dlg.ShowDialog() == DialogResult.OK)
      {
        ScriptFile_textBox.Text = dlg.FileName;
      }
    }
    
    /// <summary>
    /// Enables the week combo boxes in week mode and the date, Last, Nearest Weekday and Last
    /// Weekday boxes in date mode, so only the mode in use can be edited.
    /// </summary>
    private void UpdateMonthlyControlsEnabled()
    {
      Weeks_comboBox.Enabled = Weeks_radioButton.Checked;
      Weekdays_combobox.Enabled = Weeks_radioButton.Checked;
      string strCheckBox = "";
      for (int i = 1; i <= 31; i++)
      {	// It doesn't really matter if this fails. 
        try
        {
          strCheckBox = "Date" + i.ToString() + "_checkBox";
          Control[] controls = Controls.Find(strCheckBox, true);
          if (controls.Length > 0)
          {
            CheckBox cb = (CheckBox)controls[0];
            if (cb != null)
            {
              cb.Enabled = Dates_radioButton.Checked;
            }
          }
        }
        catch
        {
        }
      }
      DatesLast_checkBox.Enabled = Dates_radioButton.Checked;
      DatesNearestWeekday_checkBox.Enabled = Dates_radioButton.Checked;
      DatesLastWeekday_checkBox.Enabled = Dates_radioButton.Checked;
    }

    private void Weeks_radioButton_CheckedChanged(object sender, System.EventArgs e)
    {
      UpdateMonthlyControlsEnabled();
    }

    private void Dates_radioButton_CheckedChanged(object sender, System.EventArgs e)
    {
      UpdateMonthlyControlsEnabled();
    }

    /// <summary>
    /// Returns true and shows the next firing time when the line parses and has a future firing. A
    /// parse error, or a Value read on a null next time, lands in the catch, which hides the labels
    /// and reports the line as unsupported.
    /// </summary>
    private bool ValidateCronText()
    {
      try
      {
        DateTime currentTime = DateTime.Now;

        CronExpression expr = new CronExpression(CronLine_textBox.Text);
        // The next valid time is computed after the local current time and shown converted back to
        // local time.
        DateTimeOffset dtOffset = expr.GetNextValidTimeAfter(currentTime).Value;

        NextRun_label.Text = "Next Run: " + dtOffset.DateTime.ToLocalTime().ToString();
        Validated_label.Text = "Validated: " + currentTime.ToString();
        NextRun_label.Visible = true;
        Validated_label.Visible = true;
        return true;
      }
      catch
      {
        NextRun_label.Visible = false;
        Validated_label.Visible = false;
        MessageBox.Show("The specified Cron expression is not currently supported.", "Manual Cron Expression", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }
    }

    private void ValidateCron_button_Click(object sender, System.EventArgs e)
    {
      ValidateCronText();
    }

    /// <summary>
    /// The page indexes follow the order in which the pages are added in the designer: 0 holds the
    /// one-time calendar, 1 the interval controls, 2 the weekday boxes, 3 the monthly controls, 4
    /// the cron entry, 5 the on-demand note and 6 the continuous note.
    /// </summary>
    private void ShowScheduleControls()
    {
      if (Once_radioButton.Checked)
      {
        Schedule_tabControl.ShowPage(0);
      }
        else if (Interval_radioButton.Checked)
      {
        Schedule_tabControl.ShowPage(1);
      }
        else if (Weekly_radioButton.Checked)
      {
        Schedule_tabControl.ShowPage(2);
      }
        else if (Monthly_radioButton.Checked)
      {
        Schedule_tabControl.ShowPage(3);
      }
        else if (Cron_radioButton.Checked)
      {
        Schedule_tabControl.ShowPage(4);
      }
        else if (OnDemand_radioButton.Checked)
      {
        Schedule_tabControl.ShowPage(5);
      }
      else if (Continuously_radioButton.Checked)
      {
        Schedule_tabControl.ShowPage(6);
      }
      // The start-time panel is hidden for the three types that never read the hour and minute
      // boxes.
      Time_Panel.Visible = ((!Cron_radioButton.Checked) && (!OnDemand_radioButton.Checked) && (!Continuously_radioButton.Checked));
    }

    /// <summary>
    /// Each schedule radio button fires CheckedChanged both when it is checked and when it is
    /// unchecked; refreshing the page on either is harmless because ShowScheduleControls looks only
    /// at the button that is checked.
    /// </summary>
    private void Once_radioButton_CheckedChanged(object sender, System.EventArgs e)
    {
      try
      {
        ShowScheduleControls();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString(), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void Interval_radioButton_CheckedChanged(object sender, System.EventArgs e)
    {
      try
      {
        ShowScheduleControls();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString(), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void Weekly_radioButton_CheckedChanged(object sender, System.EventArgs e)
    {
      try
      {
        ShowScheduleControls();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString(), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Also refreshes which monthly controls are enabled, so the week and date controls match the
    /// mode when the page appears.
    /// </summary>
    private void Monthly_radioButton_CheckedChanged(object sender, System.EventArgs e)
    {
      try
      {
        ShowScheduleControls();
        UpdateMonthlyControlsEnabled();
      }
      catch (Exception ex)
      {
          MessageBox.Show(ex.ToString(), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void Cron_radioButton_CheckedChanged(object sender, System.EventArgs e)
    {
      try
      {
        ShowScheduleControls();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString(), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void OnDemand_radioButton_CheckedChanged(object sender, System.EventArgs e)
    {
      try
      {
        ShowScheduleControls();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString(), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// An empty box silently becomes "1", and a value outside 0 to 59 is reported and reset to "1".
    /// e.Cancel is never set, so focus always moves on.
    /// </summary>
    private void StartMinute_TextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
			StartMinute_TextBox.Text = StartMinute_TextBox.Text.Trim();
      if (StartMinute_TextBox.Text.Length == 0)
      {
        StartMinute_TextBox.Text = "1";
        return;
      }
      int m = 0;
      if (int.TryParse(StartMinute_TextBox.Text, out m))
      {
        if ((m >= 0) && (m <= 59))
        {
          return;
        }
      }
      MessageBox.Show("The minute must be between 0 and 59 inclusive.", "Invalid minute value", MessageBoxButtons.OK, MessageBoxIcon.Error);
      StartMinute_TextBox.Text = "1";
    }

    /// <summary>
    /// Accepts 1 to 12 only, matching the 12-hour conversion in GetStartDate; empty or invalid text
    /// becomes "1".
    /// </summary>
    private void StartHour_TextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
			StartHour_TextBox.Text = StartHour_TextBox.Text.Trim();
      if (StartHour_TextBox.Text.Length == 0)
      {
        StartHour_TextBox.Text = "1";
        return;
      }
      int h = 0;
      if (int.TryParse(StartHour_TextBox.Text, out h))
      {
        if ((h >= 1) && (h <= 12))
        {
          return;
        }
      }
      MessageBox.Show("The hour must be between 1 and 12 inclusive.", "Invalid hour value", MessageBoxButtons.OK, MessageBoxIcon.Error);
      StartHour_TextBox.Text = "1";
    }

    /// <summary>
    /// Accepts 1 to 999, the range that fits the box's three-character limit; empty or invalid text
    /// becomes "1".
    /// </summary>
    private void IntervalCount_TextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
			IntervalCount_TextBox.Text = IntervalCount_TextBox.Text.Trim();
      if (IntervalCount_TextBox.Text.Length == 0)
      {
        IntervalCount_TextBox.Text = "1";
        return;
      }
      int h = 0;
      if (int.TryParse(IntervalCount_TextBox.Text, out h))
      {
        if ((h >= 1) && (h <= 999))
        {
          return;
        }
      }
      MessageBox.Show("The interval must be between 1 and 999 inclusive.", "Invalid interval value", MessageBoxButtons.OK, MessageBoxIcon.Error);
      IntervalCount_TextBox.Text = "1";
    }

		/// <summary>
		/// Checking all twelve months has the same effect on the main cron trigger as checking
		/// none, because MonthlyCronExpression writes "*" in both cases.
		/// </summary>
		private void All_Button_Click(object sender, System.EventArgs e)
		{
			January_CheckBox.Checked = true;
			February_CheckBox.Checked = true;
			March_CheckBox.Checked = true;
			April_CheckBox.Checked = true;
			May_CheckBox.Checked = true;
			June_CheckBox.Checked = true;
			July_CheckBox.Checked = true;
			August_CheckBox.Checked = true;
			September_CheckBox.Checked = true;
			October_CheckBox.Checked = true;
			November_CheckBox.Checked = true;
			December_CheckBox.Checked = true;
		}

    /// <summary>
    /// Reads %1 to %9 from the job data in order and stops at the first one that is missing or
    /// blank, so %3 is not shown when %2 is empty. Values keep any quotes added by AddQuotes.
    /// </summary>
    void PopulateScriptArguments()
    {
      if (m_JobKey!=null)
      {
        IJobDetail myJob = m_scheduler.GetJobDetail(m_JobKey).GetAwaiter().GetResult();

        string val;

        val = (string)myJob.JobDataMap.Get("%1");
        if (val != null && val.Trim().Length > 0)
        {
          val = val.Trim();
          dataGridArguments.Rows.Add(new object[] { "%1", val });
          dataGridArguments.Rows[0].Cells[1].ToolTipText = "Variable %1 will be set to " + val;

          val = (string)myJob.JobDataMap.Get("%2");
          if (val != null && val.Trim().Length > 0)
          {
            val = val.Trim();
            dataGridArguments.Rows.Add(new object[] { "%2", val });
            dataGridArguments.Rows[1].Cells[1].ToolTipText = "Variable %2 will be set to " + val;

            val = (string)myJob.JobDataMap.Get("%3");
            if (val != null && val.Trim().Length > 0)
            {
              val = val.Trim();
              dataGridArguments.Rows.Add(new object[] { "%3", val });
              dataGridArguments.Rows[2].Cells[1].ToolTipText = "Variable %3 will be set to " + val;

              val = (string)myJob.JobDataMap.Get("%4");
              if (val != null && val.Trim().Length > 0)
              {
                val = val.Trim();
                dataGridArguments.Rows.Add(new object[] { "%4", val });
                dataGridArguments.Rows[3].Cells[1].ToolTipText = "Variable %4 will be set to " + val;

                val = (string)myJob.JobDataMap.Get("%5");
                if (val != null && val.Trim().Length > 0)
                {
                  val = val.Trim();
                  dataGridArguments.Rows.Add(new object[] { "%5", val });
                  dataGridArguments.Rows[4].Cells[1].ToolTipText = "Variable %5 will be set to " + val;

                  val = (string)myJob.JobDataMap.Get("%6");
                  if (val != null && val.Trim().Length > 0)
                  {
                    val = val.Trim();
                    dataGridArguments.Rows.Add(new object[] { "%6", val });
                    dataGridArguments.Rows[5].Cells[1].ToolTipText = "Variable %6 will be set to " + val;

                    val = (string)myJob.JobDataMap.Get("%7");
                    if (val != null && val.Trim().Length > 0)
                    {
                      val = val.Trim();
                      dataGridArguments.Rows.Add(new object[] { "%7", val });
                      dataGridArguments.Rows[6].Cells[1].ToolTipText = "Variable %7 will be set to " + val;

                      val = (string)myJob.JobDataMap.Get("%8");
                      if (val != null && val.Trim().Length > 0)
                      {
                        val = val.Trim();
                        dataGridArguments.Rows.Add(new object[] { "%8", val });
                        dataGridArguments.Rows[7].Cells[1].ToolTipText = "Variable %8 will be set to " + val;

                        val = (string)myJob.JobDataMap.Get("%9");
                        if (val != null && val.Trim().Length > 0)
                        {
                          val = val.Trim();
                          dataGridArguments.Rows.Add(new object[] { "%9", val });
                          dataGridArguments.Rows[8].Cells[1].ToolTipText = "Variable %9 will be set to " + val;
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Adds the trimmed text as the next numbered argument. A double quote is rejected because
    /// AddQuotes wraps each stored value in quotes.
    /// </summary>
    private void AddArgument_button_Click(object sender, EventArgs e)
    {
      try
      {
        if (NewArgument_textBox.Text.Trim().Length==0)
        {
          return;
        }
        if (NewArgument_textBox.Text.Contains("\""))
        {
          MessageBox.Show("The double-quote character is not allowed in script argument values.", "Schedule Job: Add Script Arguments", MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }
        int rows = dataGridArguments.RowCount;
        // The limit of nine matches the %1 to %9 entries that PopulateScriptArguments reads back.
        if (rows >= 9)
        {
          MessageBox.Show("This interface only allows nine script argument values.", "Schedule Job: Add Script Arguments", MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }
        ++rows;
        dataGridArguments.Rows.Add(new object[] { "%" + rows.ToString(),
          NewArgument_textBox.Text.Trim()});
        dataGridArguments.Rows[rows - 1].Cells[1].ToolTipText = "Variable %" + rows.ToString() + " will be set to " + dataGridArguments.Rows[rows - 1].Cells[1].Value;
        NewArgument_textBox.Clear();
        NewArgument_textBox.Select();
      }
      catch (Exception ex)
      {
        MessageBox.Show("Problem adding script arguments:"+Environment.NewLine+ex.Message, "Schedule Job: Add Script Arguments", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Removes the current row only when exactly one row is selected, then clears the selection so
    /// another click does nothing until a row is picked again.
    /// </summary>
    private void Remove_button_Click(object sender, EventArgs e)
    {
      if (dataGridArguments.SelectedRows.Count == 1)
      {
        try
        {
          dataGridArguments.Rows.Remove(dataGridArguments.CurrentRow);
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, "Schedule Job: Delete Script Arguments", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        dataGridArguments.ClearSelection();
      }
    }

    /// <summary>
    /// Renumbers the variable column and tooltips by row position. After removing %2 of three rows,
    /// the old %3 becomes %2, which matches how JobToSave numbers the rows when saving.
    /// </summary>
    private void ResetList()
    {
      if (dataGridArguments.RowCount > 0)
      {
        //restack
        for (int i = 1; i <= dataGridArguments.RowCount; i++)
        {
          dataGridArguments.Rows[i - 1].SetValues(new object[] {
            "%" + i.ToString(),
            dataGridArguments.Rows[i - 1].Cells[1].Value});
          dataGridArguments.Rows[i - 1].Cells[1].ToolTipText = "Variable %" + i.ToString() + " will be set to " + dataGridArguments.Rows[i - 1].Cells[1].Value;
        }
      }
    }

    private void dataGridArguments_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
      ResetList();
    }

    /// <summary>
    /// Enter adds the argument as the Add button does, and the key press is suppressed so it is not
    /// passed on to the text box.
    /// </summary>
    private void NewArgument_textBox_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
      {
        //user has pressed Enter key
        AddArgument_button_Click(sender, null);
        e.SuppressKeyPress = true;
        e.Handled = true;
      }
    }

    /// <summary>
    /// Each overload is called back by JobScheduleBase.DeserializeSchedule with the type stored in
    /// "uistate". Checking the radio button fires CheckedChanged, which shows the matching page. A
    /// StartDate equal to DateTime.MinValue counts as "no date stored" and leaves the calendar
    /// alone.
    /// </summary>
    public void DeserializeSchedule(JobScheduleOnce j)
    {
      if (j != null)
      {
        Once_radioButton.Checked = true;
        if (j.StartDate > DateTime.MinValue)
        {
          Once_monthCalendar.SetDate(j.StartDate);
        }
        if (j.StartTimeHours != null)
        {
          StartHour_TextBox.Text = j.StartTimeHours;
        }
        if (j.StartTimeMinutes != null)
        {
          StartMinute_TextBox.Text = j.StartTimeMinutes;
        }
        PMStart_RadioButton.Checked = j.StartTimePM;
        AMStart_RadioButton.Checked = !PMStart_RadioButton.Checked;
        checkBoxExcludeHolidays.Checked = j.ExcludeHolidays;
      }
    }

    /// <summary>
    /// RepeatNumber is written to the count box as it was stored, without the range check done by
    /// the Validating handler.
    /// </summary>
    public void DeserializeSchedule(JobScheduleInterval j)
    {
      if (j != null)
      {
        Interval_radioButton.Checked = true;
        if (j.RepeatInterval != IntervalUnit.Year)
        {
          SetRepeatInterval(j.RepeatInterval);
        }
        IntervalCount_TextBox.Text = j.RepeatNumber;
        if (j.StartDate > DateTime.MinValue)
        {
          Interval_monthCalendar.SetDate(j.StartDate);
        }
        if (j.StartTimeHours != null)
        {
          StartHour_TextBox.Text = j.StartTimeHours;
        }
        if (j.StartTimeMinutes != null)
        {
          StartMinute_TextBox.Text = j.StartTimeMinutes;
        }
        PMStart_RadioButton.Checked = j.StartTimePM;
        checkBoxExcludeHolidays.Checked = j.ExcludeHolidays;
      }
    }

    /// <summary>
    /// The stored day list checks or clears every weekday box, so days not in the list are
    /// unticked.
    /// </summary>
    public void DeserializeSchedule(JobScheduleWeekly j)
    {
      if (j != null)
      {
        Weekly_radioButton.Checked = true;
        if (j.Days != null)
        {
          SetWeeklyDays(j.Days);
        }
        WeekCount_TextBox.Text = j.RepeatWeeks;
        if (j.StartDate > DateTime.MinValue)
        {
          Weekly_monthCalendar.SetDate(j.StartDate);
        }
        if (j.StartTimeHours != null)
        {
          StartHour_TextBox.Text = j.StartTimeHours;
        }
        if (j.StartTimeMinutes != null)
        {
          StartMinute_TextBox.Text = j.StartTimeMinutes;
        }
        PMStart_RadioButton.Checked = j.StartTimePM;
        checkBoxExcludeHolidays.Checked = j.ExcludeHolidays;
      }
    }

    /// <summary>
    /// Dates_radioButton.Checked is set from UseDateList; being in the same group as
    /// Weeks_radioButton, setting it to true unchecks the week button. The week and weekday text is
    /// restored only when a week was stored.
    /// </summary>
    public void DeserializeSchedule(JobScheduleMonthly j)
    {
      if (j != null)
      {
        Monthly_radioButton.Checked = true;
        Dates_radioButton.Checked = j.UseDateList;
        if (j.Week != null)
        {
          Weeks_comboBox.Text = j.Week;
          Weekdays_combobox.Text = j.Day.ToString();
        }
        if (j.SelectedDates != null)
        {
          SetDates(j.SelectedDates);
        }
        DatesLast_checkBox.Checked = j.LastDay;
        DatesNearestWeekday_checkBox.Checked = j.NearestWeekday;
        DatesLastWeekday_checkBox.Checked = j.LastWeekday;
        if (j.Months != null)
        {
          SetMonths(j.Months);
        }
        if (j.StartTimeHours != null)
        {
          StartHour_TextBox.Text = j.StartTimeHours;
        }
        if (j.StartTimeMinutes != null)
        {
          StartMinute_TextBox.Text = j.StartTimeMinutes;
        }
        PMStart_RadioButton.Checked = j.StartTimePM;
        checkBoxExcludeHolidays.Checked = j.ExcludeHolidays;
      }
    }

    /// <summary>
    /// The cron type is selected only when an expression was stored; otherwise the type already
    /// checked stays selected.
    /// </summary>
    public void DeserializeSchedule(JobScheduleCron j)
    {
      if (j != null)
      {
        if (j.CronExpression != null)
        {
          Cron_radioButton.Checked = true;
          CronLine_textBox.Text = j.CronExpression;
        }
        checkBoxExcludeHolidays.Checked = j.ExcludeHolidays;
      }
    }
    
    public void DeserializeSchedule(JobScheduleContinuously j)
    {
      if (j != null)
      {
        Continuously_radioButton.Checked = true;
        checkBoxExcludeHolidays.Checked = j.ExcludeHolidays;
      }
    }

    /// <summary>
    /// Resets to the designer's state: no schedule and no holiday exclusion.
    /// </summary>
    public void DefaultSchedule()
    {
      OnDemand_radioButton.Checked = true;
      checkBoxExcludeHolidays.Checked = false;
    }

    /// <summary>
    /// Limits each calendar to one month so it fits its tab page.
    /// </summary>
    private void ScheduleJobForm_Load(object sender, EventArgs e)
    {
        Once_monthCalendar.CalendarDimensions = new Size(1, 1);
        Interval_monthCalendar.CalendarDimensions = new Size(1, 1);
        Weekly_monthCalendar.CalendarDimensions = new Size(1, 1);

    }

    /// <summary>
    /// Accepts 1 to 99 weeks; empty or invalid text becomes "1". The value is later read with
    /// int.Parse in SaveScheduleTriggers.
    /// </summary>
    private void WeekCount_TextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
			WeekCount_TextBox.Text = WeekCount_TextBox.Text.Trim();
      if (WeekCount_TextBox.Text.Length == 0)
      {
        WeekCount_TextBox.Text = "1";
        return;
      }
      int w = 0;
      if (int.TryParse(WeekCount_TextBox.Text, out w))
      {
        if ((w >= 1) && (w <= 99))
        {
          return;
        }
      }
      MessageBox.Show("The number of weeks must be between 1 and 99 inclusive.", "Invalid Weekly Schedule", MessageBoxButtons.OK, MessageBoxIcon.Error);
      WeekCount_TextBox.Text = "1";
    }

    /// <summary>
    /// The Validate button is enabled only when there is text to check.
    /// </summary>
    private void CronLine_textBox_TextChanged(object sender, System.EventArgs e)
    {
      ValidateCron_button.Enabled = (CronLine_textBox.Text.Length >0);
    }

    #region Properties

    /// <summary>
    /// Null for a new job until a save succeeds; after JobToSave it holds the stored key, including
    /// a key changed by renaming.
    /// </summary>
    public Quartz.JobKey Key
    {
      get { return m_JobKey; }
    }

    #endregion
    #region Member Variables

    IConfigManager m_Registry;
    readonly ILog log = LogManager.GetLogger<ScheduleJobForm>();
    /// <summary>
    /// Null until an existing job is loaded or a new one is saved; JobToSave uses it to tell
    /// editing apart from creating.
    /// </summary>
    JobKey m_JobKey;
    IScheduler m_scheduler;

    #endregion

    /// <summary>
    /// The box has AutoCheck off in the designer, so clicks do nothing until this handler sets
    /// Checked. Unchecking is always allowed; checking needs the edition check to pass and a stored
    /// calendar named "holidaySchedule", the name SaveScheduleTriggers passes to
    /// ModifiedByCalendar.
    /// </summary>
    private void checkBoxExcludeHolidays_Click(object sender, EventArgs e)
    {
      if (checkBoxExcludeHolidays.Checked)
      {
        checkBoxExcludeHolidays.Checked = false;
      }
      else
      {
        if (ProcessUtils.IsEnterpriseOrEval() != 0)
        {
          // The calendar names are read from ScheduleStore.Store.Scheduler, not from m_scheduler.
          if (!ScheduleStore.Store.Scheduler.GetCalendarNames().GetAwaiter().GetResult().Contains("holidaySchedule"))
          {
            MessageBox.Show("No holidays have been defined. First add holiday dates through the \"Holiday\" tab.", "No holidays defined", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
          }

          checkBoxExcludeHolidays.Checked = true;
        }
        else
        {
          MessageBox.Show("Excluding holidays is an enterprise feature");
        }
      }
    }
  }
}
