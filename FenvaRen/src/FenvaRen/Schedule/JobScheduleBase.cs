/*
 * Root of the XML-serializable schedule classes, with helpers that turn a schedule into XML text
 * and back again. DeserializeSchedule chains Deserialize with a dispatch on Type, handing the
 * result to the matching overload of a UI object or else to its default schedule.
 */
using System;
using System.IO;
using System.Text;
using System.Net.Mail;
using System.Xml;
using System.Xml.Serialization;
using Quartz;

namespace FenvaRen.Schedule
{
  /// <summary>
  /// Lets a serializer built for the base type write and read these subclasses; the root element
  /// keeps the base name, and an xsi:type attribute names the concrete class.
  /// </summary>
  [XmlInclude(typeof(JobScheduleContinuously))]
  [XmlInclude(typeof(JobScheduleNone))]
  [XmlInclude(typeof(JobScheduleOnce))]
  [XmlInclude(typeof(JobScheduleMonthly))]
  [XmlInclude(typeof(JobScheduleCron))]
  public abstract class JobScheduleBase 
  {
    #region Properties

    /// <summary>
    /// Not serialized: each subclass returns a fixed value, so Type follows from the concrete class
    /// that xsi:type restores.
    /// </summary>
    [XmlIgnore]
    public abstract ScheduleType Type { get; }

    public bool ExcludeHolidays;

    #endregion Properties

    protected JobScheduleBase()
    {
      ExcludeHolidays = false;
    }

    public JobScheduleBase(
      bool excludeHolidays)
    {
      ExcludeHolidays = excludeHolidays;
    }

    public string Serialize()
    {
      XmlSerializer xmlszMessage = new XmlSerializer(typeof(JobScheduleBase));
      StringBuilder MyXML = new StringBuilder();
      TextWriter writer = new StringWriter(MyXML);
      xmlszMessage.Serialize(writer, this);

      return writer.ToString();
    }

    public static JobScheduleBase Deserialize(string schedule)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(JobScheduleBase));
      TextReader reader = new StringReader(schedule);
      XmlReaderSettings settings = new XmlReaderSettings();
      // Input containing a DTD makes reading throw, and with no resolver no external resource is
      // fetched; under DeserializeSchedule either failure leads to the default schedule.
      settings.DtdProcessing = DtdProcessing.Prohibit;
      settings.XmlResolver = null;
      XmlReader xmlReader = XmlReader.Create(reader, settings);

      return serializer.Deserialize(xmlReader) as JobScheduleBase;
    }

    public static void DeserializeSchedule<UIObject>(UIObject o, string xml) where UIObject : IDeserializeSchedule
    {
      if (xml != null && xml.Length > 0)
      {
        try
        {
          JobScheduleBase schedule = JobScheduleBase.Deserialize(xml);
          // Dispatch goes by Type rather than by runtime class, because Continuously extends Cron
          // and Interval and Weekly extend Once; a JobScheduleNone falls to default.
          switch (schedule.Type)
          {
            case ScheduleType.Cron:
              o.DeserializeSchedule(schedule as JobScheduleCron);
              break;
            case ScheduleType.Interval:
              o.DeserializeSchedule(schedule as JobScheduleInterval);
              break;
            case ScheduleType.Monthly:
              o.DeserializeSchedule(schedule as JobScheduleMonthly);
              break;
            case ScheduleType.Once:
              o.DeserializeSchedule(schedule as JobScheduleOnce);
              break;
            case ScheduleType.Weekly:
              o.DeserializeSchedule(schedule as JobScheduleWeekly);
              break;
            case ScheduleType.Continuously:
              o.DeserializeSchedule(schedule as JobScheduleContinuously);
              break;
            default:
              o.DefaultSchedule();
              break;
          }
        }
        catch
        {
          // Any exception, from parsing or from the UI object's own handler, ends in the default
          // schedule.
          o.DefaultSchedule();
        }
      }
      else
      {
        o.DefaultSchedule();
      }
    }
  }
}
