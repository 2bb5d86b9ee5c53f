/*
 * A start date and time extended with the days of the week and a repeat count in weeks kept as
 * text. The days list is held by reference, so later changes the caller makes to it show up here.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Quartz;

namespace FenvaRen.Schedule
{
  public class JobScheduleWeekly : JobScheduleOnce
  {
    [XmlIgnore]
    public override ScheduleType Type
    {
      get { return ScheduleType.Weekly; }
    }

    public string RepeatWeeks;
    public List<DayOfWeek> Days;

    public JobScheduleWeekly(bool excludeHolidays, List<DayOfWeek> weekDays, string count, DateTime Day, string startHours, string startMinutes, bool pm)
      : base(excludeHolidays, Day, startHours, startMinutes, pm)
    {
      this.Days = weekDays;
      this.RepeatWeeks = count;
    }

    protected JobScheduleWeekly()
    {
    }
  }
}
