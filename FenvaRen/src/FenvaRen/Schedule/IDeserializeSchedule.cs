/*
 * One DeserializeSchedule overload per schedule class, plus a parameterless DefaultSchedule. The
 * overload is chosen at compile time by the argument's static type, not its runtime type.
 */
using Quartz;
using Quartz.Impl;

namespace FenvaRen.Schedule
{
    public interface IDeserializeSchedule
    {
        void DeserializeSchedule(JobScheduleOnce j);

        void DeserializeSchedule(JobScheduleInterval j);

        void DeserializeSchedule(JobScheduleWeekly j);

        void DeserializeSchedule(JobScheduleMonthly j);

        void DeserializeSchedule(JobScheduleCron j);

        void DeserializeSchedule(JobScheduleContinuously j);

        void DefaultSchedule();
    }
}
