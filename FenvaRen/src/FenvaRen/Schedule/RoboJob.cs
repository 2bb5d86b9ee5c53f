using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Quartz;

namespace FenvaRen.Schedule
{
    /// <summary>
    /// A scheduled Robo-FTP script. Each firing is recorded as a Run: Robo-FTP.exe from the install
    /// folder runs the script with the job's arguments, and the process id, end time and exit code
    /// are written to the run.
    /// </summary>
    [DisallowConcurrentExecution]
    public class RoboJob : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            ScheduleStore store = ScheduleStore.Store;
            Run run = new Run(store, context);
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(Path.Combine(store.InstallDir, "Robo-FTP.exe"),
                    String.Format("-s \"{0}\" {1}", GetScript(store, context), run.Arguments));
                info.UseShellExecute = false;
                info.WorkingDirectory = store.InstallDir;
                using (Process proc = Process.Start(info))
                {
                    run.ProcID = proc.Id;
                    proc.WaitForExit();
                    run.Ended = DateTime.Now;
                    run.Result = proc.ExitCode;
                }
            }
            finally
            {
                run.Dispose();
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// The job's "script" entry.
        /// </summary>
        protected virtual string GetScript(ScheduleStore store, IJobExecutionContext context)
        {
            return context.JobDetail.JobDataMap["script"] as string;
        }
    }
}
