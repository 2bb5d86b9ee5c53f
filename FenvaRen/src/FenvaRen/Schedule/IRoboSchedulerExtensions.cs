/*
 * Scheduler operations that go beyond Quartz. They cover per-group credentials and logons,
 * creating, deleting and listing groups, renaming jobs by JobKey, reporting running jobs and run
 * history, and checking Permission flags per group and optional job name. They also import and
 * export the schedule database.
 */
using System.Runtime.Remoting;
using Quartz;

namespace FenvaRen.Schedule
{
    public interface IRoboSchedulerExtensions
    {
        void SetCredentials(string group, string username, string password);
        string GetLogon(string group);
        void DeleteGroup(string group);
        void CreateGroup(string group);
        string[] GetGroups();
        void RenameJob(JobKey old, JobKey key);
        bool ScriptAccessible(string group, string path);
        JobKey[] RunningJobs();
        long IsRunning(JobKey job);
        RunStats[] JobHistory(JobKey key);
        /// <summary>
        /// name defaults to null, so callers may check a group without naming a job.
        /// </summary>
        bool IsAllowed(Permission required, string group, string name = null);
        bool IsAdmin();
        JobKey[] ImportScheduleDB(string instance, string prefix, byte[] dbdata);
        JobKey[] ImportScheduleDB(string oldInstallDir, string instance, string prefix, string source, string provider);
        JobKey[] ExportScheduleDB(string instance, string tempsdf, bool decrypt);
    }
}
