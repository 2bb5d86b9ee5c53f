/*
 * A schedule defined by a Quartz cron expression kept as text; the constructor stores it without
 * checking it, and the parameterless constructor leaves it null.
 */
using System;
using System.Xml.Serialization;
using Quartz;

namespace FenvaRen.Schedule
{
  public class JobScheduleCron : JobScheduleBase
  {
    [XmlIgnore]
    public override ScheduleType Type
    {
      get { return ScheduleType.Cron; }
    }

    public string CronExpression;

    public JobScheduleCron(bool excludeHolidays, string cronString) : base(excludeHolidays)
    {
      CronExpression = cronString;
    }

    protected JobScheduleCron() : base()
    {
    }
  }
}
