/*
 * A single start: a date plus hour and minute text and a PM flag, stored as given with no parsing.
 * It also lists its Interval and Weekly subclasses for XML serialization, since both reuse these
 * start fields through its constructor.
 */
using System;
using System.Xml.Serialization;
using Quartz;

namespace FenvaRen.Schedule
{
  [XmlInclude(typeof(JobScheduleInterval))]
  [XmlInclude(typeof(JobScheduleWeekly))]
  public class JobScheduleOnce : JobScheduleBase
  {
    [XmlIgnore]
    public override ScheduleType Type
    {
      get { return ScheduleType.Once; }
    }

    public string StartTimeHours;
    public string StartTimeMinutes;
    public bool StartTimePM;
    public DateTime StartDate;

    public JobScheduleOnce(bool excludeHolidays, DateTime Day, string startHours, string startMinutes, bool pm)
      : base(excludeHolidays)
    {
      this.StartDate = Day;
      this.StartTimeHours = startHours;
      this.StartTimeMinutes = startMinutes;
      this.StartTimePM = pm;
    }

    protected JobScheduleOnce()
    {
    }
  }
}
