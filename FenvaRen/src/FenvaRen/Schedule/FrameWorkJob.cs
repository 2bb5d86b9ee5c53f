using System.IO;
using Quartz;

namespace FenvaRen.Schedule
{
    /// <summary>
    /// A FrameWork workflow job: its steps are the ini file named after the job in the FrameWork
    /// ini folder of its group (FWINIDir\group\name.ini), run the same way as a RoboJob.
    /// </summary>
    [DisallowConcurrentExecution]
    public class FrameWorkJob : RoboJob
    {
        protected override string GetScript(ScheduleStore store, IJobExecutionContext context)
        {
            return Path.Combine(store.Registry.FWINIDir, context.JobDetail.Key.Group, context.JobDetail.Key.Name) + ".ini";
        }
    }
}
