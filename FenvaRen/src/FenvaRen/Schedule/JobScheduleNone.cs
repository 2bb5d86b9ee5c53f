/*
 * An empty schedule; its None type has no case in DeserializeSchedule, so it gets the default
 * schedule.
 */
using System;
using System.Xml.Serialization;
using Quartz;

namespace FenvaRen.Schedule
{
  public class JobScheduleNone : JobScheduleBase
  {
    [XmlIgnore]
    public override ScheduleType Type
    {
      get { return ScheduleType.None; }
    }

    public JobScheduleNone()
    {
    }
  }
}
