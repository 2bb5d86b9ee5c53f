/*
 * Schedule kinds numbered 0–6, with None (0) as the default.
 */
namespace FenvaRen.Schedule
{
    public enum ScheduleType
    {
        None = 0,
        Once = 1,
        Interval = 2,
        Weekly = 3,
        Monthly = 4,
        Cron = 5,
        Continuously = 6
    }
}
