/*
 * Wraps an inner Quartz remotable scheduler, held in m_sched, and forwards most remote calls to it
 * after checking the calling Windows identity against job-group permissions or administrator
 * rights. Single-item calls resolve a trigger or job key to its job detail and check that job's
 * group and name. Collection calls either drop entries the caller may not see or, for bulk pause
 * and resume, refuse the whole request if any entry is denied. Start, StartDelayed and AddJob also
 * check the job count against a limit from ProcessUtils before forwarding. A one-shot timer, armed
 * by Start and re-armed after each run, prunes old data directories, log files and run rows per
 * job group until Shutdown disposes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quartz;
using Quartz.Spi;
using Quartz.Impl;
using Quartz.Core;
using Quartz.Impl.Matchers;
using Quartz.Simpl;
using Quartz.Util;
using Quartz.Impl.AdoJobStore;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using Oracle.ManagedDataAccess.Client;             
using Common.Logging;
using System.Runtime.Remoting.Lifetime;
using System.Security.Principal;
using System.Security.Permissions;

namespace FenvaRen.Schedule {
    /// <summary>
    /// Served through .NET Remoting as a MarshalByRefObject. The permission checks identify the
    /// caller by Thread.CurrentPrincipal, which IsAllowed and IsAdmin cast to a WindowsIdentity, so
    /// checked calls must arrive with a Windows principal on the thread.
    /// </summary>
    public class RoboSchedulerWrapper : MarshalByRefObject, IRemotableQuartzScheduler, IRoboSchedulerExtensions
    {
        /// <summary>
        /// Timer periods in milliseconds: c_daily is 24*60*60*1000 = 86,400,000 and c_hourly is
        /// 3,600,000, both within the int range that Timer.Change takes.
        /// </summary>
        const int c_daily = (24 * 60 * 60 * 1000);
        const int c_hourly = (60 * 60 * 1000);
        const int c_minutely = (60 * 1000);
        /// <summary>
        /// Set from ConfigHelpers in the constructor and logged there.
        /// </summary>
        string systemconfig;
        ILog log = LogManager.GetLogger<RoboSchedulerWrapper>();
        /// <summary>
        /// Created disarmed. Start and StartDelayed fire it at once, pruning_timer_Elapsed re-arms
        /// it as a one-shot after each pass, and both Shutdown overloads dispose it.
        /// </summary>
        public System.Threading.Timer pruning_timer;
        /// <summary>
        /// Fallback for IsAllowed and IsAdmin when the permission check made under impersonation
        /// denies access.
        /// </summary>
        AccessControl.CachingAdminFinder adminCache = new FenvaRen.AccessControl.CachingAdminFinder();

        static string GroupDomain { get { return ScheduleStore.Store.GroupDomain; } }
        
        /// <summary>
        /// Takes the inner scheduler that most forwarded calls run against.
        /// </summary>
        internal RoboSchedulerWrapper(IRemotableQuartzScheduler sched)
        {
            string userconfig;
            ConfigHelpers.GetConfigPaths(out systemconfig, out userconfig);
            log.InfoFormat("Set system config path to {0}", systemconfig);
            m_sched = sched;
            // Due time and period are both Infinite, so no pruning happens until Start or
            // StartDelayed calls Change.
            pruning_timer = new System.Threading.Timer(new System.Threading.TimerCallback(pruning_timer_Elapsed), null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }



        /// <summary>
        /// Turns a retention period such as "12 months" into the oldest UTC time that data may
        /// keep, and lowers mininterval to one hour when the period is in hours. Trace: "12 months"
        /// loses its trailing "s", splits into "12" and "month", and returns UtcNow.AddMonths(-12).
        /// "6 hours" returns UtcNow.AddHours(-6) and sets mininterval to Math.Min(86,400,000,
        /// 3,600,000) = 3,600,000.
        /// </summary>
        private DateTime GetMaxModified(string period, ref int mininterval)
        {
            // An empty or blank period makes period[0] throw IndexOutOfRangeException, which the
            // caller's per-group catch logs.
            period = period.Trim();
            // A leading sign is dropped, so "-3 days" and "+3 days" both mean three days back.
            if(period[0] == '+' || period[0] == '-') {
                period = period.Substring(1);
            }
            // Only one trailing "s" is removed, which lets "day" and "days" share a case label.
            if(period.EndsWith("s")) { period = period.Substring(0, period.Length - 1); }
            // Separators are single spaces or tabs. "12  months" with two spaces gives three parts
            // and is rejected below.
            var parts = period.Split(new char[] { ' ','\t' });
            if(parts.Length != 2) {
                throw new System.IO.InvalidDataException("Unrecongized pruning period " + period);
            }

            // Negated so the Add calls move into the past. A non-numeric count throws
            // FormatException from Convert.ToInt32.
            var ticks = System.Convert.ToInt32(parts[0]) * -1;
            // ToLower makes the unit case-insensitive. Any other unit, such as "week", falls
            // through to the throw after the switch.
            switch(parts[1].ToLower()) {
                case "month":
                    return DateTime.UtcNow.AddMonths(ticks);
                case "day":
                    return DateTime.UtcNow.AddDays(ticks);
                case "hour":
                    mininterval = Math.Min(mininterval, c_hourly);
                    return DateTime.UtcNow.AddHours(ticks);
            }
            throw new System.IO.InvalidDataException("Unrecongized pruning period " + period);
        }

        /// <summary>
        /// Returns the run ids, as text, of every executing job with this name in any group.
        /// </summary>
        private HashSet<string> GetCurrentRuns(string job) {
            var ret = new HashSet<string>();
            try {
                // If reading fails partway, the ids gathered before the failure are returned, and
                // pruning goes on with that set.
                foreach (var it in m_sched.CurrentlyExecutingJobs) {
                    if (it.JobDetail.Key.Name == job) {
                        // The run id is read through GetIntValueFromString and turned back into
                        // text so it can be compared with file and directory names.
                        ret.Add(it.MergedJobDataMap.GetIntValueFromString("runid").ToString());
                    }
                }
            } catch(Exception e) {
                log.Error("Could not get current run id while pruning", e);
            }
            return ret;
        }

        /// <summary>
        /// Walks one level of subdirectories under the log directory, taking each subdirectory name
        /// as a job name, and deletes the files in it that are older than maxmod. Files in deeper
        /// folders are not visited. Each failed delete is logged and skipped so the rest continue.
        /// </summary>
        void prune_files(string path, DateTime maxmod) {
            var p = new System.IO.DirectoryInfo(path);
            foreach(var child in p.EnumerateDirectories()) {
                var files = child.GetFiles();
                var running = GetCurrentRuns(child.Name);
                // ignore those for the current run
                foreach(var f in files) {
                    // Log files whose name begins with a current run id before "_" or "."
                    // are kept whatever their age. Example: "42_x.log" is skipped while run 42
                    // is executing.
                    var parts = f.Name.Split(new char[] { '_', '.' });
                    // A file is deleted only when it was last written before maxmod and its name
                    // prefix is not a current run id. For "17.log" the prefix is "17". A name with
                    // no "_" or "." uses the whole name as the prefix.
                    if(f.LastWriteTimeUtc < maxmod && !running.Contains(parts[0])) {
                        try {
                            f.Delete();
                        }
                        catch(Exception e2) {
                            log.Error("Could not prune " + f.FullName, e2);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Walks the data directory the same way as prune_files, but takes each subdirectory of a
        /// job directory as one run, named by run id. A run directory older than maxmod is deleted
        /// with all its contents unless its name is a running run id. Failures are logged per
        /// directory.
        /// </summary>
        void prune_directories(string path, DateTime maxmod)
        {
            var p = new System.IO.DirectoryInfo(path);
            foreach (var child in p.EnumerateDirectories())
            {
                var dirs = child.GetDirectories();
                var running = GetCurrentRuns(child.Name);
                foreach(var d in dirs) {
                    // Example: with maxmod twelve months back, a run folder "42" last written two
                    // years ago is removed unless run 42 is executing.
                    if(d.LastWriteTimeUtc < maxmod && !running.Contains(d.Name)) {
                        try {
                            d.Delete(true);
                        }
                        catch(Exception e2) {
                            log.Error("Could not prune " + d.FullName, e2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Timer callback that prunes every job group once and then re-arms itself. Each group gets
        /// the Default group's prune_old_data value, or "12 months" if that is missing, unless the
        /// group's own row gives one. Old data directories, log files and run rows are then removed
        /// per group. The timer fires again after one day, or after one hour if any period was
        /// given in hours.
        /// </summary>
        void pruning_timer_Elapsed(object state)
        {
            // A callback arriving after shutdown does nothing and does not re-arm the timer.
            if(m_sched.IsShutdown) { return; }
            // Passed by ref to GetMaxModified, which may lower it from one day to one hour.
            var nextjob = c_daily;

            var periods = new Dictionary<string, string>();

            // The as cast turns a DBNull or any non-string result into null, which the next line
            // replaces with the built-in default.
            var sql = ScheduleStore.Store.ExecScalar("select prune_old_data from ROBO311_JOB_GROUPS where job_group = 'Default'") as string;
            if (sql == null) { sql = "12 months"; }

            // Every group the scheduler knows starts with the default period, so groups without a
            // row in the table are still pruned.
            foreach (var g in m_sched.GetJobGroupNames()) {
                periods[g] = sql;
            }

            DbCommand cmd;
            // Rows here override the default. A NULL prune_old_data keeps the default, and groups
            // that have a row but no scheduler jobs are added too.
            using (var reader = ScheduleStore.Store.ExecQuery("select job_group, prune_old_data from ROBO311_JOB_GROUPS", out cmd))
            {
                foreach (IDataRecord rec in reader) {
                    //job_group,prune_old_data
                    if (rec.IsDBNull(1)) {
                        periods[rec.GetString(0)] = sql;
                    }
                    else {
                        periods[rec.GetString(0)] = rec.GetString(1);
                    }
                }
            }
            // The directory passes take no group argument, so each group's cutoff is applied to
            // the whole data and log trees. Only the run-row delete below is limited to the group.
            foreach (var vals in periods) {
                // This outer catch keeps one bad period string or file-system error from stopping
                // the remaining groups.
                try {
                var data = ScheduleStore.Store.Registry.FWDataDir;
                var logs = ScheduleStore.Store.Registry.FWLogDir;


                // the oldest anything is allowed to be
                var maxmod = GetMaxModified(vals.Value, ref nextjob);

                prune_directories(data, maxmod);
                prune_files(logs, maxmod);

                try {
                    // Removes this group's run records that ended before the cutoff. A failure
                    // here is logged on its own, so the file pruning above still stands.
                    ScheduleStore.Store.ExecNonQuery("DELETE from ROBO311_RUN WHERE ended < @p1 AND JOB_GROUP = @p2", maxmod, vals.Key);
                }
                catch(Exception e1) {
                    log.Error("Could not prune old runs", e1);
                }
                }
                catch(Exception e3) {
                    log.Error("Could not prune group " + vals.Key, e3);
                }
            }

            // Re-armed as a one-shot after the pass finishes, rather than given a period, so a
            // slow pass never overlaps the next one.
            if(!m_sched.IsShutdown) {
                pruning_timer.Change(nextjob, System.Threading.Timeout.Infinite);
            }
        }

        #region IRemotableQuartzScheduler implementation

        /// <summary>
        /// Status properties such as this one forward straight to the inner scheduler without any
        /// permission check.
        /// </summary>
        public string SchedulerName {
            get { return m_sched.SchedulerName; }
        }

        /// <summary>
        /// Checked as Read with no group, the same group-less check that the thread pool properties
        /// and NumJobs use.
        /// </summary>
        public string SchedulerInstanceId {
            get {
                return IfAllowed(
                    Permission.Read,
                    x => { return m_sched.SchedulerInstanceId; }
                );
            }
        }

        /// <summary>
        /// Returned only to administrators; IfAdmin throws UnauthorizedAccessException for anyone
        /// else.
        /// </summary>
        public Quartz.SchedulerContext SchedulerContext {
            get {
                return IfAdmin(
                    x => { return m_sched.SchedulerContext; }
                    );
            }
        }

        public bool InStandbyMode {
            get { return m_sched.InStandbyMode; }
        }

        public bool IsShutdown {
            get { return m_sched.IsShutdown; }
        }

        public String Version {
            get { return m_sched.Version; }
        }

        public Type JobStoreClass {
            get {
                return IfAllowed(
                     Permission.Read,
                     x => { return m_sched.JobStoreClass; }
                     );
            }
        }

        public Type ThreadPoolClass {
            get { 
                return IfAllowed(
                     Permission.Read,
                     x => { return m_sched.ThreadPoolClass; }
                     );
            }
        }

        public int ThreadPoolSize {
            get { 
                return IfAllowed(
                     Permission.Read,
                     x => { return m_sched.ThreadPoolSize; }
                     );
            }
        }

        /// <summary>
        /// Always throws, so no remote caller can remove all jobs, triggers and calendars at once.
        /// </summary>
        public void Clear() {
            throw new NotImplementedException("Clear is disabled by Robo-FTP wrapper");
        }

        /// <summary>
        /// Executing jobs the caller may not read are dropped from the result silently rather than
        /// causing an error.
        /// </summary>
        public IReadOnlyCollection<IJobExecutionContext> CurrentlyExecutingJobs {
            get {
                return FilterAllowed(
                    Permission.Read,
                    x => x.CurrentlyExecutingJobs,
                    x => x.JobDetail);
            }
        }

        /// <summary>
        /// Starts the inner scheduler only when the job-count limit from ProcessUtils allows it and
        /// the caller is an administrator. Starting also fires the pruning timer at once.
        /// </summary>
        public void Start() {
            uint limit;
            if(ProcessUtils.GetMaxNumberCopies(out limit)) {
                // Passes when the limit is 31 or 0, or when it is at least the count of
                // non-FrameWorkJob jobs. Example: limit 5 with 6 counted jobs fails and throws the
                // message naming 5, while 5 jobs pass. NumJobs runs only when the limit is neither
                // 31 nor 0, and its own Read check can throw before the admin check.
                if(limit == 31 || limit == 0 || limit >= NumJobs(null)) {
                    IfAdmin(x => {
                        // The timer is armed before the scheduler starts, so the first pruning
                        // pass runs right away.
                        pruning_timer.Change(0, System.Threading.Timeout.Infinite);
                        x.Start();
                    });
                    return;
                }
            }
            // Reached when the limit check fails or ProcessUtils returns false. A positive limit
            // reports the job count; a zero limit reports an invalid license.
            if(limit > 0) {
                var msg = string.Format("License does not allow having, more then {0} jobs\r\nplease delete the extra jobs so the scheduler can start.", limit);
                log.Error(msg);
                throw new System.InvalidOperationException(msg);
            }
            else {
                var msg = "License not valid, Scheduler can't start";
                log.Error(msg);
                throw new System.InvalidOperationException(msg);
            }
        }

        /// <summary>
        /// Same rules as Start. Only the inner scheduler waits for delay; the pruning timer is
        /// still fired immediately.
        /// </summary>
        public void StartDelayed(TimeSpan delay) {
            uint limit;
            if(ProcessUtils.GetMaxNumberCopies(out limit)) {
                if(limit == 31 || limit == 0 || limit >= NumJobs(null)) {
                    IfAdmin(x => {
                        pruning_timer.Change(0, System.Threading.Timeout.Infinite);
                        x.StartDelayed(delay);
                    });
                    return;
                }
            }
            if(limit > 0) {
                var msg = string.Format("License does not allow having, more then {0} jobs\r\nplease delete the extra jobs so the scheduler can start.", limit);
                log.Error(msg);
                throw new System.InvalidOperationException(msg);
            }
            else {
                var msg = "License not valid, Scheduler can't start";
                log.Error(msg);
                throw new System.InvalidOperationException(msg);
            }
        }

        public void Standby() {
            IfAdmin( x => {
                x.Standby();
            });
        }
        /// <summary>
        /// Disposing the timer with a wait handle stops further callbacks, and the handle is set
        /// once any pass already running has finished. Waiting on it after the inner shutdown makes
        /// Shutdown return only after pruning has stopped.
        /// </summary>
        public void Shutdown() {
            IfAdmin(x => {
                var evnt = new System.Threading.ManualResetEvent(false);
                pruning_timer.Dispose(evnt);
                x.Shutdown();
                evnt.WaitOne();
            });
        }
        /// <summary>
        /// Same sequence as Shutdown(), with the wait flag passed through to the inner scheduler.
        /// </summary>
        public void Shutdown(bool waitForJobsToComplete) {
            IfAdmin(x =>
            {
                var evnt = new System.Threading.ManualResetEvent(false);
                pruning_timer.Dispose(evnt);
                x.Shutdown(waitForJobsToComplete);
                evnt.WaitOne();
            });
        }

        public DateTimeOffset? RunningSince {
            get { return m_sched.RunningSince; }
        }

        public int NumJobsExecuted {
            get { return m_sched.NumJobsExecuted; }
        }

        public bool SupportsPersistence {
            get { return m_sched.SupportsPersistence; }
        }

        public bool Clustered {
            get { return m_sched.Clustered; }
        }

        /// <summary>
        /// from quartz implementation
        /// </summary>
        /// <param name="jobDetail"></param>
        /// <param name="trigger"></param>
        /// <returns></returns>
        public DateTimeOffset ScheduleJob(IJobDetail jobDetail, ITrigger trigger) {
            // Checked against the group and name of the job detail passed in, so the job need not
            // exist yet.
            return IfAllowed(
                Permission.Execute,
                jobDetail,
                x => x.ScheduleJob(jobDetail, trigger)
            );
        }
        
        /// <summary>
        /// from quartz implementation
        /// </summary>
        /// <param name="trigger"></param>
        /// <returns></returns>
        public DateTimeOffset ScheduleJob(ITrigger trigger) {
            // The trigger's JobKey is looked up in the inner scheduler to find the job whose group
            // decides Execute access.
            return IfAllowed(
                Permission.Execute,
                trigger.JobKey,
                x => x.ScheduleJob(trigger) 
            );
        }

        /// <summary>
        /// Counts jobs whose type is not FrameWorkJob across all groups, leaving out inkey. AddJob
        /// passes the job being added, so replacing an existing job does not count it twice.
        /// Example: with A, B and C stored, NumJobs(A) is 2 and NumJobs(D) is 3.
        /// </summary>
        private int NumJobs(JobKey inkey) {
            return IfAllowed(
                Permission.Read,
                x => {
                    int ret = 0;
                    var groups = m_sched.GetJobGroupNames();
                    foreach (var group in groups) {
                        GroupMatcher<JobKey> groupMatcher = GroupMatcher<JobKey>.GroupEquals(group);
                        var keys = m_sched.GetJobKeys(groupMatcher);
                        foreach (var key in keys) {
                            // One GetJobDetail call per key, so the cost grows with the number of
                            // stored jobs.
                            if (m_sched.GetJobDetail(key).JobType != typeof(FrameWorkJob)) {
                                if (inkey == null || key.CompareTo(inkey) != 0) {
                                    ret++;
                                }
                            }
                        }
                    }
                    return ret;
                });
        }

        public void AddJob(IJobDetail jobDetail, bool replace) {
            // Initialized because the short-circuit skips the out call for a FrameWorkJob, and C#
            // definite assignment requires limit to be set before it is read below.
            uint limit = 0;

            // FrameWorkJob jobs skip the limit. Other jobs pass when the limit is 31 or 0 or
            // strictly greater than the other jobs counted. Example: with limit 3 and A, B, C
            // stored, adding D counts 3 and 3 > 3 fails, while replacing A counts 2 and passes.
            // Write permission on the job is then required.
            if(jobDetail.JobType == typeof(FrameWorkJob) || (ProcessUtils.GetMaxNumberCopies(out limit) && (limit == 31 || limit == 0 || limit > NumJobs(jobDetail.Key)))) {
                IfAllowed(
                    Permission.Write,
                    jobDetail,
                    x => { x.AddJob(jobDetail, replace); }
                    );
                return;
            }

            // A positive limit names the limit in the message; a zero limit gives the
            // invalid-license message.
            if(limit > 0) {
                string emsg = string.Format("License does not allow creating more then {0} jobs", limit);
                log.Error(emsg);
                throw new System.InvalidOperationException(emsg);
            }
            else {
                string emsg = "License not valid, Add job denied";
                log.Error(emsg);
                throw new System.InvalidOperationException(emsg);
            }
        }

        public void AddJob(IJobDetail jobDetail, bool replace, bool storeNonDurableWhileAwaitingScheduling) {
            uint limit = 0;

            // Same limit and permission rules as the two-argument AddJob.
            if (jobDetail.JobType == typeof(FrameWorkJob) || (ProcessUtils.GetMaxNumberCopies(out limit) && (limit == 31 || limit == 0 || limit > NumJobs(jobDetail.Key)))) {
                IfAllowed(
                    Permission.Write,
                    jobDetail,
                    x => { x.AddJob(jobDetail, replace, storeNonDurableWhileAwaitingScheduling); }
                    );
                return;
            }

            if(limit > 0) {
                string emsg = string.Format("License does not allow creating more then {0} jobs", limit);
                log.Error(emsg);
                throw new System.InvalidOperationException(emsg);
            }
            else {
                string emsg = "License not valid, Add job denied";
                log.Error(emsg);
                throw new System.InvalidOperationException(emsg);
            }
        }

        /// <summary>
        /// from quartz implementation
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public bool IsJobGroupPaused(string groupName) {
            // The group name is passed as the group argument, so access is checked for the whole
            // group with no job name.
            return IfAllowed(
                Permission.Read,
                x => x.IsJobGroupPaused(groupName), 
                groupName);
        }

        /// <summary>
        /// from quartz implementation
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public bool IsTriggerGroupPaused(String groupName) {
            // A trigger group name is checked as if it were a job group name.
            return IfAllowed(
                Permission.Read,
                x => x.IsTriggerGroupPaused(groupName), 
                groupName);
        }

        /// <summary>
        /// from quartz implementation
        /// </summary>
        /// <param name="jobKey"></param>
        /// <returns></returns>
        public bool DeleteJob(JobKey jobKey) {
            // Requires Delete on the job; the key is resolved to its stored detail before the
            // check.
            return IfAllowed(
                Permission.Delete,
                jobKey,
                x => x.DeleteJob(jobKey));
        }

        /// <summary>
        /// from quartz implementation
        /// </summary>
        /// <param name="triggerKey"></param>
        /// <returns></returns>
        public bool UnscheduleJob(TriggerKey triggerKey) {
            // Needs Execute on the job the trigger belongs to, which is looked up through the
            // trigger before the trigger is removed.
            return IfAllowed(
                Permission.Execute,
                triggerKey,
            x => { return x.UnscheduleJob(triggerKey); }
            );
        }

        /// <summary>
        /// from quartz implementation
        /// </summary>
        /// <param name="triggerKey"></param>
        /// <param name="newTrigger"></param>
        /// <returns></returns>
        public DateTimeOffset? RescheduleJob(TriggerKey triggerKey, ITrigger newTrigger) {
            // Permission follows the old trigger's job, not newTrigger's JobKey.
            return IfAllowed(
                Permission.Execute,
                triggerKey,
                x => x.RescheduleJob(triggerKey, newTrigger));
        }

        /// <summary>
        /// from quartz implementation
        /// </summary>
        /// <param name="jobKey"></param>
        /// <param name="data"></param>
        public void TriggerJob(JobKey jobKey, JobDataMap data) {
            IfAllowed(
                Permission.Execute,
                jobKey,
                x => { x.TriggerJob(jobKey, data); });
        }

        /// <summary>
        /// from quartz implementation
        /// </summary>
        /// <param name="trig"></param>
        public void TriggerJob(IOperableTrigger trig) {
            // The trigger's own JobKey picks the job to check.
            IfAllowed(
                Permission.Execute,
                trig.JobKey,
                x => { x.TriggerJob(trig); }
                );
        }

        public void PauseTrigger(TriggerKey triggerKey) {
            IfAllowed(
                Permission.Execute,
                triggerKey,
                x => { x.PauseTrigger(triggerKey); }
                );
        }

        public void PauseTriggers(GroupMatcher<TriggerKey> matcher) {
            // All-or-nothing: if any matched trigger's job is denied, nothing is paused and the
            // denied keys are listed in the exception.
            IfAllowed(
                Permission.Execute,
                x => x.GetTriggerKeys(matcher),
                (x, y) => { x.PauseTrigger(y); });
        }

        public void PauseJob(JobKey jobKey) {
            IfAllowed(
                Permission.Execute,
                jobKey,
                x => { x.PauseJob(jobKey); }
                );
        }

        public void PauseJobs(GroupMatcher<JobKey> matcher) {
            IfAllowed(
                Permission.Execute,
                x => x.GetJobKeys(matcher),
                (x, y) => { x.PauseJob(y); });
        }

        public void ResumeTrigger(TriggerKey triggerKey) {
            IfAllowed(
                Permission.Execute,
                triggerKey,
                x => x.ResumeTrigger(triggerKey));
        }

        public void ResetTriggerFromErrorState(TriggerKey triggerKey) {
            IfAllowed(
                Permission.Execute,
                triggerKey,
                x => x.ResetTriggerFromErrorState(triggerKey));
        }

        public void ResumeTriggers(GroupMatcher<TriggerKey> matcher) {
            IfAllowed(
                Permission.Execute,
                x => x.GetTriggerKeys(matcher),
                (x, y) => { x.ResumeTrigger(y); });
        }

        public IReadOnlyCollection<String> GetPausedTriggerGroups() {
            // Each paused trigger group name is treated as a job group name for the Read check.
            return FilterAllowed(
                Permission.Read, 
                x => x.GetPausedTriggerGroups()
            );
        }

        public void ResumeJob(JobKey jobKey) {
            IfAllowed(
                Permission.Execute,
                jobKey,
                x => x.ResumeJob(jobKey)
            );
        }
        public void ResumeJobs(GroupMatcher<JobKey> matcher) {
            IfAllowed(
                Permission.Execute,
                x => x.GetJobKeys(matcher),
                (x, y) => { x.ResumeJob(y); });
        }
        public void PauseAll() {
            IfAdmin(x => x.PauseAll());
        }

        public void ResumeAll() {
            IfAdmin( x => x.ResumeAll() );
        }

        public IReadOnlyCollection<String> GetJobGroupNames() {
            // Groups the caller cannot read are left out of the list.
            return FilterAllowed(
                Permission.Read, 
                x => x.GetJobGroupNames()
            );
        }

        public IReadOnlyCollection<JobKey> GetJobKeys(GroupMatcher<JobKey> matcher) {
            // Each key is looked up with GetJobDetail so the filter can check its group and name.
            return FilterAllowed(
                Permission.Read,
                x => x.GetJobKeys(matcher), 
                x => m_sched.GetJobDetail(x));
        }
        
        public IReadOnlyCollection<ITrigger> GetTriggersOfJob(JobKey jobKey) {
            // Every trigger returned belongs to jobKey, so each entry repeats the same job lookup
            // and check.
            return FilterAllowed(
                Permission.Read,
                x => x.GetTriggersOfJob(jobKey),
                x => m_sched.GetJobDetail(x.JobKey)
            );
        }
        
        public IReadOnlyCollection<String> GetTriggerGroupNames() {
            // Trigger groups are not filtered per group; only administrators get the list.
            return IfAdmin(x => x.GetTriggerGroupNames());
        }

        public IReadOnlyCollection<TriggerKey> GetTriggerKeys(GroupMatcher<TriggerKey> matcher) {
            // Two lookups per key: first the trigger, then the job it fires.
            return FilterAllowed(
                Permission.Read,
                x => x.GetTriggerKeys(matcher),
                x => m_sched.GetJobDetail(m_sched.GetTrigger(x).JobKey));
        }

        public IJobDetail GetJobDetail(JobKey jobKey) {
            return IfAllowed(
                Permission.Read,
                jobKey,
                x => x.GetJobDetail(jobKey));
        }

        public ITrigger GetTrigger(TriggerKey triggerKey) {
            return IfAllowed(
                Permission.Read,
                triggerKey,
                x => x.GetTrigger(triggerKey)
            );
        }
        
        public TriggerState GetTriggerState(TriggerKey triggerKey) {
            return IfAllowed(
                Permission.Read,
                triggerKey,
                x => x.GetTriggerState(triggerKey)
            );
        }

        public void AddCalendar(String calName, ICalendar calendar, bool replace, bool updateTriggers) {
            IfAdmin( x => {
                x.AddCalendar(calName, calendar, replace, updateTriggers);
            });
        }
        
        public bool DeleteCalendar(String calName) {
            return IfAdmin(x => x.DeleteCalendar(calName));
        }
        
        /// <summary>
        /// from quartz implementation
        /// </summary>
        /// <param name="calName"></param>
        /// <returns></returns>
        public ICalendar GetCalendar(String calName) {
            //No security because calendars may be global
            return m_sched.GetCalendar(calName);
        }
        
        /// <summary>
        /// from quartz implementation
        /// </summary>
        /// <returns></returns>
        public IReadOnlyCollection<String> GetCalendarNames() {
            // Like GetCalendar, the names are returned without a permission check.
            return m_sched.GetCalendarNames();
        }

        public bool Interrupt(JobKey jobKey) {
            return IfAllowed(
                Permission.Execute,
                jobKey,
                x => x.Interrupt(jobKey));
        }

        public bool Interrupt(String fireInstanceId) {
            // A fire instance id carries no job key to check, so only administrators may use it.
            return IfAdmin(x => x.Interrupt(fireInstanceId));
        }

        public bool CheckExists(JobKey jobKey) {
            return IfAllowed(
                Permission.Read,
                jobKey,
                x => x.CheckExists(jobKey)
            );
        }

        public bool CheckExists(TriggerKey triggerKey) {
            return IfAllowed(
                Permission.Read,
                triggerKey,
                x => x.CheckExists(triggerKey)
            );
        }
        
        public bool DeleteJobs(IReadOnlyCollection<JobKey> jobKeys) {
            // Keys the caller may not delete are dropped without error, and only the allowed keys
            // reach DeleteJobs. The bulk pause and resume calls differ: they refuse the whole
            // request.
            var allowed = FilterAllowed(
                Permission.Delete,
                x => jobKeys,
                x => m_sched.GetJobDetail(x)
                );
            return m_sched.DeleteJobs(allowed);
        }
    
        public void ScheduleJobs(IReadOnlyDictionary<IJobDetail, IReadOnlyCollection<ITrigger>> triggersAndJobs, bool replace) {
            // Each pair is checked and scheduled on its own. If one is denied, the exception stops
            // the loop and the pairs already scheduled stay.
            foreach(var kv in triggersAndJobs) {
                this.ScheduleJob(kv.Key, kv.Value, replace);
            }
        }

        public void ScheduleJob(IJobDetail jobDetail, IReadOnlyCollection<ITrigger> triggersForJob, bool replace) {
            IfAllowed(
                Permission.Execute,
                jobDetail,
                x => x.ScheduleJob(jobDetail, triggersForJob, replace));
        }

        public bool UnscheduleJobs(IReadOnlyCollection<TriggerKey> triggerKeys) {
            // Needs Write here, while the single-key UnscheduleJob needs Execute. Denied keys are
            // dropped silently.
            var allowed = FilterAllowed(
                Permission.Write,
                x => triggerKeys,
                x => m_sched.GetJobDetail(m_sched.GetTrigger(x).JobKey)
                );
            return m_sched.UnscheduleJobs(allowed);
        }
        
        /// <summary>
        /// Locates a file by trying the system config path first, then the user config path, each
        /// as base\namespace\file; null means neither exists. A rooted file name is returned as is
        /// if it exists. With an Impersonator, the paths come from the install directory and that
        /// user's data directory.
        /// </summary>
        private string GetLoadFilePath(Impersonator imp, string strNamespace, string strFilename) {
            if (System.IO.Path.IsPathRooted(strFilename)) {
                if (System.IO.File.Exists(strFilename)) {
                    return strFilename;
                }
                return null;
            }
            string sysconfig, userconfig;
            if(imp == null) {
                ConfigHelpers.GetConfigPaths(out sysconfig, out userconfig);
            }
            else {
                ConfigHelpers.GetConfigPaths(ScheduleStore.Store.Registry.InstallDir, out sysconfig, out userconfig, imp.UserDataDir );
            }

            string strPath = sysconfig;
            // Empty namespace or file name parts are skipped, so Combine never gets an empty
            // segment.
            if (strNamespace != null && strNamespace.Length > 0) {
                strPath = System.IO.Path.Combine(strPath, strNamespace);
            }
            if (strFilename != null && strFilename.Length > 0) {
                strPath = System.IO.Path.Combine(strPath, strFilename);
            }
            if (System.IO.File.Exists(strPath)) {
                return strPath;
            }


            strPath = userconfig;
            if (strNamespace != null && strNamespace.Length > 0) {
                strPath = System.IO.Path.Combine(strPath, strNamespace);
            }
            if (strFilename != null && strFilename.Length > 0) {
                strPath = System.IO.Path.Combine(strPath, strFilename);
            }
            if (System.IO.File.Exists(strPath)) {
                return strPath;
            } 
            return null;
        }
        
        /// <summary>
        /// Determine if the user can read 
        /// </summary>
        /// <param name="group"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool ScriptAccessible(string group, string path) {
            // Requires Write on the group, not Read. Without it the method throws rather than
            // returning false.
            if (IsAllowed(Permission.Write, group)) {
                Group grp = new Group(ScheduleStore.Store, group);
                var logon = grp.Logon;
                Impersonator imp = null;
                // When the group has a stored logon, an Impersonator is built from its user name,
                // domain and password and disposed in finally.
                if (logon != null) {
                    imp =new Impersonator(grp.UserName, grp.Domain, grp.Password);
                }
                try {
                    var loadpath = GetLoadFilePath(imp, "Scripts", path);
                    if (loadpath != null) {
                        // Opening for read with FileShare.ReadWrite tests readability even while
                        // another process has the file open for writing. The stream is closed at
                        // once.
                        using (var strm = new System.IO.FileStream(loadpath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite)) {
                            return true;
                        }
                    }
                    return false;
                }
                catch {
                    return false;
                }
                finally {
                    if (imp != null) {
                        imp.Dispose();
                    }
                }
            }
            throw new System.UnauthorizedAccessException("Scheduler permission denied testing script access for group " + group);
        }

        /// <summary>
        /// Returns true if the job name is valid, false otherwise
        /// </summary>
        /// <param name="path"></param>
       
        public static bool IsValidJobName(string path) {
            // Null, empty and whitespace-only names are rejected before any character checks.
            if (String.IsNullOrEmpty(path)) return false;
            if (String.IsNullOrWhiteSpace(path)) return false;
            // Check for invalid characters in path.
            // not sure if this is necessary, but it was in several other examples.
            if (path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) != -1) return false;
            if (path.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) != -1) return false;

            // Check for reserved file names.
            string invalidFileNameRegex = "(^(PRN|AUX|NUL|CON|COM[1-9]|LPT[1-9]|(\\.+)$)(\\..*)?$)|(([\\x00-\\x1f\\\\?*:\";\u200C\u200B|/<>])+)|([\\. ]+)";
            // The first alternative catches reserved device names, with or without an extension,
            // and names made only of dots. The second catches control characters, separators,
            // wildcards, quotes, semicolons, pipes, angle brackets and two zero-width characters.
            // The third matches any single dot or space. Because IsMatch searches the whole
            // string, "my job" and "v1.0" both return false here, while "nightly_copy" passes.
            if (System.Text.RegularExpressions.Regex.IsMatch(path, invalidFileNameRegex, System.Text.RegularExpressions.RegexOptions.CultureInvariant))
                return false;

            // Check for leading . at beginning of the path
            var leadingPeriodRegEx = new System.Text.RegularExpressions.Regex(@"^\.+");
            if (leadingPeriodRegEx.Match(path).Success) return false;

            // Check for trailing . at end of the path
            var trailingPeriodRegEx = new System.Text.RegularExpressions.Regex(@"\.+$");
            if (trailingPeriodRegEx.Match(path).Success) return false;
            
            // it passed all validity tests.
            return true;
        }

        /// <summary>
        /// Change the JobKey for a job
        /// </summary>
        /// <param name="old"></param>
        /// <param name="key"></param>
        public void RenameJob(JobKey old, JobKey key) {
            // Needs Delete on the old job and Write on the target group. The rename refuses an
            // existing target key, a running job and an invalid name, then rewrites the job's name
            // and group directly in the job details table.
            IfAllowed(
                Permission.Delete,
                old,
                x => {
                    if (IsAllowed(Permission.Write, key.Group)) {
                        // don't overwright
                        if (ScheduleStore.Store.Scheduler.CheckExists(key).GetAwaiter().GetResult()) {
                            throw new ObjectAlreadyExistsException(m_sched.GetJobDetail(key));
                        }

                        foreach (var it in ScheduleStore.Store.Scheduler.GetCurrentlyExecutingJobs().GetAwaiter().GetResult()) {
                            if (it.JobDetail.Key.Equals(old)) {
                                throw new InvalidOperationException("Can't rename running job");
                            }
                        }
                        if (!IsValidJobName(key.Name)) {
                            throw new System.IO.InvalidDataException("Invalid job name - the following characters are illegal: < > : \" / \\ | ? *. Leading and trailing .'s are also not permitted.");
                        }
                        // check for running state
                        foreach(var run in m_sched.CurrentlyExecutingJobs) {
                            if(run.JobDetail.Key.Equals(old)) {
                                throw new Exception("Job cannot be renamed while executing: " + old.ToString());
                            }
                        }
                        // Parameters bind in order: @p1 is the new name, @p2 the new group, @p3
                        // the old name and @p4 the old group.
                        ScheduleStore.Store.ExecNonQuery("UPDATE ROBO311_JOB_DETAILS SET JOB_NAME = @p1, JOB_GROUP = @p2 WHERE JOB_NAME = @p3 AND JOB_GROUP = @p4", key.Name, key.Group, old.Name, old.Group);
                    }
                    else {
                        // A failed target-group check is logged with the caller's name before the
                        // exception is thrown.
                        string msg = string.Format("permission denied for rename of {0} to {1} by {2}", old, key, System.Threading.Thread.CurrentPrincipal.Identity.Name);
                        log.Error(msg);
                        throw new UnauthorizedAccessException(msg);
                    }
                });
        }

        /// <summary>
        /// Combines the readable scheduler group names with the stored groups the caller can read.
        /// The HashSet drops duplicates, and the order of the array is not defined.
        /// </summary>
        public string[] GetGroups() {
            var ret = new HashSet<string>();
            foreach(var g in GetJobGroupNames()) {
                ret.Add(g);
            }
            // Stored groups may have no jobs yet, in which case the scheduler's group names do not
            // include them.
            foreach(var g in ScheduleStore.Store.GetItems<Group>("")) {
                if(!ret.Contains(g.JobGroup) && IsAllowed(Permission.Read, g.JobGroup)) {
                    ret.Add(g.JobGroup);
                }
            }
            return ret.ToArray();
        }

        public void DeleteGroup(string group) {
            if(IsAllowed(Permission.Delete, group)) {
                var g = new Group(ScheduleStore.Store, group);
                g.DeleteGroup();
            }
            else {
                throw new System.UnauthorizedAccessException("Could not delete job group " + group);
            }
        }

        public void CreateGroup(string group) {
            // The permission tested here is Delete; the only action taken is constructing a Group
            // for the name.
            if (IsAllowed(Permission.Delete, group)) {
                var g = new Group(ScheduleStore.Store, group);
            }
            else {
                throw new System.UnauthorizedAccessException("Could not delete job group " + group);
            }
        }




        /// <summary>
        /// Returns the group's stored logon, or null when none is set. Load failures are logged as
        /// warnings and rethrown.
        /// </summary>
        public string GetLogon(string group) {
            if (IsAllowed(Permission.Read, group)) {
                try {
                    var g = new Group(ScheduleStore.Store, group);
                    var l = g.Logon;
                    if (l == null) {
                        return null;
                    }
                    else {
                        return g.Logon;
                    }
                }
                catch (Exception ex) {
                    log.Warn("could not load logon for " + group, ex);
                    throw;
                }
            }
            else {
                throw new System.UnauthorizedAccessException("Could not load job group " + group);
            }
        }

        /// <summary>
        /// Set a domain user, or local user logon and password to use when running scripts
        /// </summary>
        /// <param name="group"></param>
        /// <param name="logon"></param>
        /// <param name="password"></param>
        public void SetCredentials(string group, string logon, string password) {
            // Without Grant permission, the method returns without saving and without throwing.
            if (IsAllowed(Permission.Grant, group)) {
                var g = new Group(ScheduleStore.Store, group);
                // A null logon clears domain, user and password together, and the password
                // argument is ignored.
                if (logon == null) {
                    g.SaveCredentials( new String[] {null, null, null} );
                }
                else {
                    var r1 = logon.Split('\\');
                    if (r1.Length == 1) {
                        r1 = logon.Split('@');
                        if (r1.Length == 2) {
                            r1 = new String[] { r1[1], r1[0] };
                        }
                    }

                    if (r1.Length == 1) {
                        g.SaveCredentials(new String[] { null, r1[0], password });
                    }
                    else if (r1.Length == 2) {
                        // A "." domain, or this machine's own name compared case-insensitively, is
                        // saved as null. Example: "HOST\svc" on machine HOST saves [null, svc,
                        // password].
                        if (r1[0] == ".") {
                            r1[0] = null;
                        }
                        else if (r1[0].ToUpper() == System.Environment.MachineName.ToUpper()) {
                            r1[0] = null;
                        }
                        g.SaveCredentials(new String[] { r1[0], r1[1], password });
                    }
                    else {
                        throw new System.IO.InvalidDataException(logon + " is not a valid logon");
                    }
                }
            }
        }

        /// <summary>
        /// Built from the filtered CurrentlyExecutingJobs, so only jobs the caller may read are
        /// listed. A job running twice appears twice.
        /// </summary>
        public JobKey[] RunningJobs() {
            var ret = new List<JobKey>();
            foreach(var it in CurrentlyExecutingJobs) {
                ret.Add(it.JobDetail.Key);
            }
            return ret.ToArray();
        }
        /// <summary>
        /// Returns the run id of the first executing instance of job. It returns 0 when the job is
        /// not running or the caller may not read it.
        /// </summary>
        public long IsRunning(JobKey job) {
            KeyMatcher<JobKey> jobmatcher = KeyMatcher<JobKey>.KeyEquals(job);
            var running = m_sched.CurrentlyExecutingJobs;
            foreach (var it in running) {
                if (jobmatcher.IsMatch(it.JobDetail.Key)) {
                    if (IsAllowed(Permission.Read, it.JobDetail)) {
                        // The runid entry is read with as string. A missing or non-string value
                        // becomes null, and Convert.ToInt64 turns null into 0.
                        return Convert.ToInt64(it.MergedJobDataMap["runid"] as string);
                    }
                    else {
                        return 0;
                    }
                }
            }
            return 0;
        }

        public RunStats[] JobHistory(JobKey key) {
            // Reads run history with Read permission on the job. The query text comes from a
            // provider-specific format, and each row becomes a RunStats with UTC start, end and
            // result.
            return IfAllowed(
                Permission.Read,
                key,
                x => {
                    var ret = new List<RunStats>();
                    var lookup = SQLLookupFactory.Load(ScheduleStore.Store.ProviderName);
                    // Single quotes are doubled so a name such as job's stays inside its SQL
                    // string literal.
                    string qText = string.Format(lookup.GetFirst(SQLLookupQ.SELECT_JOBHISTORY_FORMAT), 
                        key.Name.Replace("'", "''"), 
                        key.Group.Replace("'", "''")
                    );
                    DbCommand cmd;
                    var rsltset = ScheduleStore.Store.ExecQuery(qText, out cmd);
                    while (rsltset.Read()) {
                        var toadd = new RunStats();
                        // Rebuilt from ticks so the value is tagged as UTC without shifting it.
                        toadd.started = new DateTime(rsltset.GetDateTime(0).Ticks, DateTimeKind.Utc);
                        if (!rsltset.IsDBNull(1)) {
                            toadd.ended = new DateTime(rsltset.GetDateTime(1).Ticks, DateTimeKind.Utc);
                        }
                        else {
                            // A NULL end time becomes DateTime.MinValue.
                            toadd.ended = DateTime.MinValue;
                        }
                        toadd.result = rsltset.GetInt32(2);
                        ret.Add(toadd);
                    }
                    // Closes the connection through the command once all rows are read.
                    cmd.Connection.Close();
                    return ret.ToArray();
                }
            );
        }


        /// <summary>
        /// Export a sqlserver ce database containing the current scheduler state to disk
        /// </summary>
        /// <param name="tempsdf">output file</param>
        /// <returns></returns>
        public JobKey[] ExportScheduleDB(string instance, string tempsdf, bool decrypt) {
            // Admin only. It refuses an instance name equal to this scheduler's name, then hands
            // off to ImportExport.
            return IfAdmin(
                   x => {
                       if (instance == ScheduleStore.Store.Scheduler.SchedulerName) {
                           throw new System.InvalidOperationException("Can't create multiple schedulers with the same name");
                       }
                       return ImportExport.ExportSchedulerToDB(ScheduleStore.Store.Scheduler, ScheduleStore.Store.InstallDir, instance, tempsdf, decrypt);
                   });
        }

        /// <summary>
        /// Writes the uploaded database to SchedulerImport.sdf in the temp folder, replacing any
        /// earlier file of that name. It then imports the file as a SQL Server CE 4.0 source, with
        /// "|InstallDir|" as the path text to replace in scripts. The admin check runs here and
        /// again in the overload.
        /// </summary>
        public JobKey[] ImportScheduleDB(string instance, string prefix, byte[] dbdata) {
            return IfAdmin(
                x => {
                    var sdf = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SchedulerImport.sdf");
                    const string providerName = "System.Data.SqlServerCe.4.0";
                    string source = "Data Source=" + sdf;

                    using (var outf = new System.IO.FileStream(sdf, System.IO.FileMode.Create)) {
                        outf.Write(dbdata, 0, dbdata.Length);
                    }
                    return ImportScheduleDB("|InstallDir|", instance, prefix, source, providerName);
                });
        }

        
        /// <summary>
        /// Import a scheduler db exported from another machine
        /// </summary>
        /// <param name="source">input data source</param>
        /// <param name="strOldInstallDir">any trace of this path in the imported database will be replaced with the current InstallDir</param>
        /// <returns></returns>
        public JobKey[] ImportScheduleDB(string strOldInstallDir, string instance, string prefix, string source, string provider) {
            // Admin only. If the scheduler was running, it is put on standby. Each imported job is
            // then scheduled with its triggers, replacing existing ones, and those triggers are
            // paused. Group credentials are imported, and the scheduler is restarted in finally
            // only if it was running before.
            return IfAdmin(
                x => {
                    if (instance == ScheduleStore.Store.Scheduler.SchedulerName) {
                        throw new System.InvalidOperationException("Can't create multiple schedulers with the same name");
                    }

                    // standby
                    var restartSched = !ScheduleStore.Store.Scheduler.InStandbyMode;
                    if (restartSched) {
                        ScheduleStore.Store.Scheduler.Standby().GetAwaiter().GetResult();
                    }
                    var ret = new HashSet<JobKey>();
                    try {
                        var data = ImportExport.GetDBSchedulerData(instance, prefix, source, provider);
                        foreach (var kv in data) {
                            var jd = kv.Key;
                            var ts = kv.Value;
                            // Occurrences of the old install path inside the script entry are
                            // rewritten to this machine's install directory.
                            if (jd.JobDataMap.Contains("script")) {
                                string script = (string)jd.JobDataMap["script"];
                                jd.JobDataMap["script"] = script.Replace(strOldInstallDir, ScheduleStore.Store.InstallDir);
                            }
                            ScheduleStore.Store.Scheduler.ScheduleJob(jd, ts, true).GetAwaiter().GetResult();
                            // Pausing every trigger of the imported job keeps it from firing until
                            // it is resumed.
                            foreach (var t in ScheduleStore.Store.Scheduler.GetTriggersOfJob(jd.Key).GetAwaiter().GetResult()) {
                                ScheduleStore.Store.Scheduler.PauseTrigger(t.Key).GetAwaiter().GetResult();
                            }
                            ret.Add(jd.Key);
                        }

                        // save off creds
                        ScheduleStore.Store.ImportGroups(provider, source, prefix);
                        return ret.ToArray();
                    }
                    finally {
                        // Runs even when an import step throws, so jobs imported before the
                        // failure stay in place and the scheduler resumes.
                        if (restartSched) {
                            ScheduleStore.Store.Scheduler.Start().GetAwaiter().GetResult();
                        }
                    }
                }
                );
        }

        #endregion


        #region quartz methods

        /// <summary>
        /// Runs func against the inner scheduler for administrators. Anyone else gets an
        /// UnauthorizedAccessException, logged with the delegate's method name and the caller's
        /// name.
        /// </summary>
        protected T IfAdmin<T>(Func<IRemotableQuartzScheduler, T> func) {
            if(IsAdmin()) {
                return func(m_sched);
            }
            var msg = string.Format("permission denied for {0} to {1}", func.Method.Name, System.Threading.Thread.CurrentPrincipal.Identity.Name);
            log.Error(msg);
            throw new UnauthorizedAccessException(msg);
        }

        protected void IfAdmin(Action<IRemotableQuartzScheduler> action) {
            if(IsAdmin()) {
                action(m_sched);
            }
            else {
                var msg = string.Format("permission denied for {0} to {1}", action.Method.Name, System.Threading.Thread.CurrentPrincipal.Identity.Name);
                log.Error(msg);
                throw new UnauthorizedAccessException(msg);
            }
        }

        /// <summary>
        /// Resolves the trigger to the job it fires, then applies that job's check.
        /// </summary>
        protected T IfAllowed<T>(Permission required, TriggerKey trigger,Func<IRemotableQuartzScheduler, T> func) {
            var job = m_sched.GetJobDetail(m_sched.GetTrigger(trigger).JobKey);
            return IfAllowed(required, job, func);
        }
        protected T IfAllowed<T>(Permission required, JobKey job, Func<IRemotableQuartzScheduler, T> func) {
            var jobdetail = m_sched.GetJobDetail(job);
            return IfAllowed(required, jobdetail, func);
        }
        /// <summary>
        /// Final check for single-job calls; the key overloads above end here.
        /// </summary>
        protected T IfAllowed<T>(Permission required, IJobDetail job, Func<IRemotableQuartzScheduler, T> func) {
            if(IsAllowed(required, job)) {
                return func(m_sched);
            }
            else {
                var msg = string.Format("permission denied for {0} to {1}", func.Method.Name, System.Threading.Thread.CurrentPrincipal.Identity.Name);
                log.Error(msg);
                throw new UnauthorizedAccessException(msg);
            }
        }

        protected void IfAllowed(Permission required, TriggerKey trigger, Action<IRemotableQuartzScheduler> action) {
            var job = m_sched.GetJobDetail(m_sched.GetTrigger(trigger).JobKey);
            IfAllowed(required, job, action);
        }

        protected void IfAllowed(Permission required, JobKey job, Action<IRemotableQuartzScheduler> action) {
            var jobdetail = m_sched.GetJobDetail(job);
            IfAllowed(required, jobdetail, action);
        }

        /// <summary>
        /// Group-level check. A null group checks access with no group; members not tied to one job
        /// use it that way.
        /// </summary>
        protected T IfAllowed<T>(Permission required, Func<IRemotableQuartzScheduler, T> action,string group = null) {
            if(IsAllowed(required, group)) {
                return action(m_sched);
            }
            else {
                var msg = string.Format("permission denied for {0} to {1}", action.Method.Name, System.Threading.Thread.CurrentPrincipal.Identity.Name);
                log.Error(msg);
                throw new UnauthorizedAccessException(msg);
            }
        }

        protected void IfAllowed(Permission required, IJobDetail job, Action<IRemotableQuartzScheduler> action) {
            if(IsAllowed(required, job)) {
                action(m_sched);
            }
            else {
                var msg = string.Format("permission denied for {0} to {1}", action.Method.Name, System.Threading.Thread.CurrentPrincipal.Identity.Name);
                log.Error(msg);
                throw new UnauthorizedAccessException(msg);
            }
        }

        /// <summary>
        /// All-or-nothing variant for bulk pause and resume. Every key from selector is checked
        /// first and the denied ones are collected. The action runs only when none were denied.
        /// </summary>
        protected void IfAllowed<T>(Permission required, Func<IRemotableQuartzScheduler, IEnumerable<T>> selector, Action<IRemotableQuartzScheduler, T> action) 
            where T : Key<T>
        {
            var allowed = new List<T>();
            var denied = new List<string>();
            foreach (var cur in selector(m_sched)) {
                // The dynamic cast picks the JobKey or TriggerKey overload of IsAllowed at run
                // time from the key's actual type.
                if (IsAllowed(required, (dynamic)cur)) { allowed.Add(cur); }
                else { denied.Add(cur.ToString()); }
            }
            if(denied.Count > 0) {
                throw new UnauthorizedAccessException(string.Format("Request denied for {0}, no changes made", string.Join(", ", denied)));
            }
            foreach (var it in allowed) {
                action(m_sched, it);
            }
        }

        /// <summary>
        /// Keeps only the items whose job, as found by jobber, passes the check. Denied items are
        /// left out without error.
        /// </summary>
        protected IReadOnlyCollection<T> FilterAllowed<T>(Permission required, Func<IRemotableQuartzScheduler, IReadOnlyCollection<T>> selector, Func<T, IJobDetail> jobber) {
            var ret = new List<T>();
            foreach (var it in selector(m_sched)) {
                if (IsAllowed(required, jobber(it))) { ret.Add(it); }
            }
            return ret;
        }

        /// <summary>
        /// Each string is taken as a group name for the check.
        /// </summary>
        protected IReadOnlyCollection<string> FilterAllowed(Permission required, Func<IRemotableQuartzScheduler, IReadOnlyCollection<string>> selector) {
            var ret = new List<string>();
            foreach (var it in selector(m_sched)) {
                if (IsAllowed(required, it)) { ret.Add(it); }
            }
            return ret;
        }

        /// <summary>
        /// Grants access at once when the caller is the same Windows account as this process.
        /// Otherwise the caller is impersonated while PermissionsManager checks the group and
        /// optional job name. A denial then falls back to the administrator cache, which is asked
        /// after the impersonation has ended.
        /// </summary>
        public bool IsAllowed(Permission required, string group, string name = null) {
            // Throws InvalidCastException if the thread principal's identity is not a
            // WindowsIdentity.
            var id = (System.Security.Principal.WindowsIdentity)(System.Threading.Thread.CurrentPrincipal.Identity);
            var self = WindowsIdentity.GetCurrent();

            bool allowed;
            // Comparing security identifiers lets calls made under the process's own account
            // through without a permission lookup.
            if (id.User == self.User) {
                allowed = true;
            }
            else {
                using (var ctx = id.Impersonate()) {
                    var checker = new PermissionsManager(group, name);
                    allowed = checker.CheckAccess(required);
                }
                if (!allowed) {
                    allowed = adminCache.IsAdministrator(id);
                }
            }
            log.DebugFormat("IsAllowed returning {0} for user {1} and group {2}", allowed, id.Name, group);
            return allowed;
            
        }

        private bool IsAllowed(Permission required, IJobDetail job) {
            return IsAllowed(required, job.Key.Group, job.Key.Name);
        }

        private bool IsAllowed(Permission required, JobKey key) {
            return IsAllowed(required, key.Group, key.Name);
        }
        
        /// <summary>
        /// A trigger is checked against the job it fires. The key is rebuilt from its name and
        /// group before the lookup.
        /// </summary>
        private bool IsAllowed(Permission required, TriggerKey key) {
            var local = new TriggerKey(key.Name, key.Group);
            return IsAllowed(required, m_sched.GetTrigger(local).JobKey);
        }

        /// <summary>
        /// Same flow as IsAllowed, but PermissionsManager is asked about no group and all five
        /// permissions at once.
        /// </summary>
        public bool IsAdmin() {
            var id = (System.Security.Principal.WindowsIdentity)(System.Threading.Thread.CurrentPrincipal.Identity);
            var self = WindowsIdentity.GetCurrent();

            bool allowed;
            if (id.User == self.User) {
                allowed = true;
            }
            else {
                using (var ctx = id.Impersonate()) {
                    var checker = new PermissionsManager(null, null);
                    allowed = checker.CheckAccess(Permission.Read | Permission.Write | Permission.Delete | Permission.Execute | Permission.Grant);
                }
                if (!allowed) {
                    allowed = adminCache.IsAdministrator(id);
                }
            }
            log.DebugFormat("IsAdmin returning {0} for user {1}", allowed, id.Name);
            return allowed;
        }
        #endregion
		
		/// <summary>
		/// Inner scheduler, set once by the constructor. Most forwards and lookups go through it;
		/// the import, export and rename steps use ScheduleStore.Store.Scheduler instead.
		/// </summary>
		private IRemotableQuartzScheduler m_sched;
		
		#region MarshalByRefObject

		[SecurityPermission(SecurityAction.Demand, Flags=SecurityPermissionFlag.Infrastructure)]
		public override object InitializeLifetimeService() {
			// Returning null gives the remoting object an infinite lease, so it is not released
			// while the process runs.
			return null;
		}
		#endregion
	}
}
