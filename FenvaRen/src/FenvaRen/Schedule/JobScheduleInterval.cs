/*
 * A one-time start date and time extended with a repeat count and a Quartz interval unit. The
 * count stays a string, stored as given without parsing, and Type reports Interval so dispatch
 * picks the Interval overload over Once.
 */
using System;
using System.Xml.Serialization;
using Quartz;

namespace FenvaRen.Schedule
{
  public class JobScheduleInterval : JobScheduleOnce
  {
    [XmlIgnore]
    public override ScheduleType Type
    {
      get { return ScheduleType.Interval; }
    }

    public string RepeatNumber;
    public IntervalUnit RepeatInterval;

    public JobScheduleInterval(bool excludeHolidays, IntervalUnit unit, string count, DateTime Day, string startHours, string startMinutes, bool pm)
      : base(excludeHolidays, Day, startHours, startMinutes, pm)
    {
      this.RepeatInterval = unit;
      this.RepeatNumber = count;
    }

    protected JobScheduleInterval()
      : base()
    {
    }
  }
}
