/*
 * A monthly schedule whose options are public fields filled in after construction; the constructor
 * sets only ExcludeHolidays, so the lists stay null and the flags false until assigned. Start time
 * is kept as hour and minute text plus a PM flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Quartz;

namespace FenvaRen.Schedule
{
  public class JobScheduleMonthly : JobScheduleBase
  {
    [XmlIgnore]
    public override ScheduleType Type
    {
      get { return ScheduleType.Monthly; }
    }

    public string StartTimeHours;
    public string StartTimeMinutes;
    public bool StartTimePM;
    public bool UseDateList;
    public DayOfWeek Day;
    public string Week;
    public List<int> SelectedDates;
    public bool NearestWeekday;
    public bool LastWeekday;
    public bool LastDay;
    public List<int> Months;

    public JobScheduleMonthly(bool excludeHolidays)
      : base (excludeHolidays)
    {
    }
    protected JobScheduleMonthly()
    {
    }

  }
}
