/*
 * A cron schedule with a fixed expression that fires every second in Quartz's six-field form; its
 * own Type sends it to the Continuously overload rather than Cron.
 */
using System;
using System.Xml.Serialization;
using Quartz;

namespace FenvaRen.Schedule
{
  public class JobScheduleContinuously : JobScheduleCron
  {
    [XmlIgnore]
    public override ScheduleType Type
    {
      get { return ScheduleType.Continuously; }
    }

    public JobScheduleContinuously(bool excludeHolidays) : base(excludeHolidays, "* * * ? * *")
    {
    }

    protected JobScheduleContinuously() : base()
    {
    }
  }
}
