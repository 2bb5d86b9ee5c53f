/*
 * Builds Quartz scheduler settings and copies jobs with their triggers between schedulers backed
 * by different databases. QuartzConfig reads the scheduler service's own config file, or falls
 * back to built-in SQL Server Compact settings. SandboxQuartzConfig strips the exporter keys, and
 * GetDBScheduler re-points that config at a given database under a data source name unique to the
 * call. GetSchedulerData reads every job and its triggers into a dictionary, and PutSchedulerData
 * writes such a dictionary into another scheduler with the triggers paused. ExportSchedulerToDB
 * chains these to produce a fresh Compact database file. The static constructor registers the
 * "SqlServerCe-400" provider before any member of the class is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quartz.Impl;
using Quartz;
using System.Configuration;
using System.Collections.Specialized;
using System.IO;
using System.Data.Common;
using System.Data;
using Quartz.Impl.AdoJobStore;
using System.Threading;
using Common.Logging;

namespace FenvaRen.Schedule
{
    public static class ImportExport
    {
        /// <summary>
        /// Each call builds a new collection, which callers such as SandboxQuartzConfig and
        /// GetDBScheduler edit freely. Any exception while reading the config file sends the whole
        /// call to the built-in fallback.
        /// </summary>
        public static NameValueCollection QuartzConfig
        {
            get
            {
                try
                {
                    var conf = ConfigurationManager.OpenExeConfiguration(Path.Combine(ConfigHelpers.GetInstallDir(), "SchedulerService.exe"));
                    // Copies the quartz section into a new collection, so later edits never touch
                    // the loaded configuration.
                    var rv = new NameValueCollection(conf.GetSection("quartz").Convert<NameValueCollection>());
                    foreach (var key in conf.AppSettings.Settings.AllKeys)
                    {
                        // App settings that start with "quartz" override the section's values with
                        // the same key.
                        if (key.StartsWith("quartz"))
                        {
                            // The provider setting also selects the driver delegate: a value
                            // containing "Oracle" gives OracleDelegate, exactly "SqlServer" gives
                            // SqlServerDelegate, and anything else gives StdAdoDelegate.
                            if (key == "quartz.dataSource.default.provider")
                            {
                                if (conf.AppSettings.Settings[key].Value.Contains("Oracle"))
                                {
                                    rv["quartz.jobStore.driverDelegateType"] = "Quartz.Impl.AdoJobStore.OracleDelegate, Quartz";
                                }
                                else if (conf.AppSettings.Settings[key].Value == "SqlServer")
                                {
                                    rv["quartz.jobStore.driverDelegateType"] = "Quartz.Impl.AdoJobStore.SqlServerDelegate, Quartz";
                                }
                                else
                                {
                                    rv["quartz.jobStore.driverDelegateType"] = "Quartz.Impl.AdoJobStore.StdAdoDelegate, Quartz";
                                }
                            }
                            // The provider value itself is still copied after the delegate has
                            // been chosen.
                            rv[key] = conf.AppSettings.Settings[key].Value;
                        }
                    }
                    // Always replaces any configured exporter type with RoboSchedulerExporter.
                    rv["quartz.scheduler.exporter.type"] = typeof(RoboSchedulerExporter).AssemblyQualifiedName;
                    return Quartz3Settings(rv);
                }
                catch
                {
                    // Fallback: a single-thread pool and a transactional ADO store with the
                    // ROBO311_ prefix. Its data is a Compact file in |DataDirectory|, using the
                    // provider registered in the static constructor.
                    var rv = new NameValueCollection();
                    rv["quartz.scheduler.instanceId"] = "RoboScheduler0311";
                    rv["quartz.scheduler.instanceName"] = "RoboScheduler0311";
                    rv["quartz.scheduler.instanceId"] = "RoboScheduler0311";
                    rv["quartz.scheduler.instanceName"] = "RoboScheduler0311";
                    rv["quartz.threadPool.type"] = "Quartz.Simpl.SimpleThreadPool, Quartz";
                    rv["quartz.threadPool.threadCount"] = "1";
                    rv["quartz.threadPool.threadPriority"] = "Normal";
                    rv["quartz.jobStore.type"] = "Quartz.Impl.AdoJobStore.JobStoreTX, Quartz";
                    rv["quartz.jobStore.useProperties"] = "false";
                    rv["quartz.jobStore.dataSource"] = "default";
                    rv["quartz.jobStore.tablePrefix"] = "ROBO311_";
                    rv["quartz.jobStore.driverDelegateType"] = "Quartz.Impl.AdoJobStore.SqlServerDelegate, Quartz";
                    rv["quartz.jobStore.lockHandler.type"] = "Quartz.Impl.AdoJobStore.UpdateLockRowSemaphore, Quartz";
                    rv["quartz.dataSource.default.connectionString"] = @"Data source = ""|DataDirectory|SchedulerService.sdf""";
                    rv["quartz.dataSource.default.provider"] = "SqlServerCe-400";
                    rv["quartz.scheduler.exporter.type"] = "FenvaRen.Schedule.RoboSchedulerExporter, FenvaRen";
                    return Quartz3Settings(rv);
                }
            }
        }

        /// <summary>
        /// Quartz 3 no longer ships the SQL Server Compact provider that the settings name, so it
        /// is described once here.
        /// </summary>
        static ImportExport()
        {
            // Describes the Compact ADO.NET types: connection, command, parameter, exception, "@"
            // prefix and binding by name. Quartz needs this description to open connections and
            // build parameters for this provider.
            var ce = new Quartz.Impl.AdoJobStore.Common.DbMetadata();
            ce.ProductName = "Microsoft SQL Server Compact Edition 4.0";
            ce.AssemblyName = typeof(System.Data.SqlServerCe.SqlCeConnection).Assembly.FullName;
            ce.ConnectionType = typeof(System.Data.SqlServerCe.SqlCeConnection);
            ce.CommandType = typeof(System.Data.SqlServerCe.SqlCeCommand);
            ce.ParameterType = typeof(System.Data.SqlServerCe.SqlCeParameter);
            ce.ParameterDbType = typeof(DbType);
            ce.ParameterDbTypePropertyName = "DbType";
            ce.ParameterNamePrefix = "@";
            ce.ExceptionType = typeof(System.Data.SqlServerCe.SqlCeException);
            ce.UseParameterNamePrefixInParameterCollection = true;
            ce.BindByName = true;
            ce.DbBinaryTypeName = "Binary";
            ce.Init();
            // Registered under the same provider name used by the QuartzConfig fallback and by
            // GetDBScheduler.
            Quartz.Impl.AdoJobStore.Common.DbProvider.RegisterDbMetadata("SqlServerCe-400", ce);
        }

        /// <summary>
        /// Quartz 3 needs the job data serializer named.
        /// </summary>
        private static NameValueCollection Quartz3Settings(NameValueCollection rv)
        {
            // Both the configured and the fallback paths of QuartzConfig end here, so every
            // collection it returns carries this key.
            rv["quartz.serializer.type"] = "binary";
            return rv;
        }

        public static NameValueCollection SandboxQuartzConfig
        {
            get
            {
                // Works on its own copy, because QuartzConfig returns a new collection on every
                // call.
                var rv = QuartzConfig;
                rv.Remove("quartz.scheduler.exporter.type");
                rv.Remove("quartz.scheduler.exporter.port");
                rv.Remove("quartz.scheduler.exporter.bindName");
                rv.Remove("quartz.scheduler.exporter.channelType");
                rv.Remove("quartz.scheduler.exporter.channelName");
                rv.Remove("quartz.scheduler.exporter.secured");
                rv.Remove("quartz.scheduler.exporter.impersonate");
                rv.Remove("quartz.scheduler.exporter.rejectRemoteRequests");
                return rv;
            }
        }

        /// <summary>
        /// Numbers the data sources built by GetDBScheduler. Interlocked keeps the numbers distinct
        /// across threads, and the first call gets 1.
        /// </summary>
        private static int _counter = 0;
        private static int GetCounter()
        {
            return Interlocked.Increment(ref _counter);
        }

        public static IScheduler GetMyScheduler()
        {
            try
            {
                // Any exception while reaching the store's scheduler leads to a local scheduler
                // built from the sandbox settings.
                return ScheduleStore.Store.Scheduler;
            }
            catch
            {
                var factory = new StdSchedulerFactory(SandboxQuartzConfig);
                return factory.GetScheduler().GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Starts from the sandbox settings and sets a new identity, thread pool, job store and
        /// table prefix. It then moves every "quartz.dataSource.default." key to a uniquely
        /// numbered source. Example: on the third call, "quartz.dataSource.default.provider"
        /// becomes "quartz.dataSource.importexport_3.provider", and the store points at
        /// "importexport_3".
        /// </summary>
        public static IScheduler GetDBScheduler(string instance, string prefix, string connectionString, string providerName)
        {
            var dict = SandboxQuartzConfig;
            int c = GetCounter();
            dict["quartz.scheduler.instanceId"] = instance;
            dict["quartz.scheduler.instanceName"] = instance;
            dict["quartz.threadPool.type"] = "Quartz.Simpl.SimpleThreadPool, Quartz";
            dict["quartz.threadPool.threadCount"] = "1";
            dict["quartz.threadPool.threadPriority"] = "Normal";
            dict["quartz.jobStore.type"] = "Quartz.Impl.AdoJobStore.JobStoreTX, Quartz";
            dict["quartz.jobStore.dataSource"] = "importexport_" + c.ToString();
            dict["quartz.jobStore.tablePrefix"] = prefix;
            dict["quartz.jobStore.lockHandler.type"] = "Quartz.Impl.AdoJobStore.UpdateLockRowSemaphore, Quartz";
            var dsdef = "quartz.dataSource.default.";
            var dssrc = String.Format("quartz.dataSource.importexport_{0}.", c); ;
            dict[dssrc + "connectionString"] = connectionString;
            // Removed before the rename loop, so the default connection string cannot overwrite
            // the one just set for the new source.
            dict.Remove(dsdef + "connectionString");
            // AllKeys gives an array, so removing keys inside the loop does not disturb the
            // iteration.
            foreach (string k in dict.AllKeys)
            {
                if (k.StartsWith(dsdef))
                {
                    var nk = k.Replace(dsdef, dssrc);
                    dict.Set(nk, dict.Get(k));
                    dict.Remove(k);
                }
            }
            // Matched by substring, in this order: "System.Data.SqlServerCe.4.0" picks Compact, a
            // name containing "SqlClient" picks SQL Server, a name containing "Oracle" picks the
            // managed Oracle provider, and anything else throws.
            if (providerName.Contains("Ce"))
            {
                dict[dssrc + "provider"] = "SqlServerCe-400";
                dict["quartz.jobStore.driverDelegateType"] = "Quartz.Impl.AdoJobStore.SqlServerDelegate, Quartz";
            }
            else if (providerName.Contains("SqlClient"))
            {
                dict[dssrc + "provider"] = "SqlServer-20";
                dict["quartz.jobStore.driverDelegateType"] = "Quartz.Impl.AdoJobStore.SqlServerDelegate, Quartz";
            }
            else if (providerName.Contains("Oracle"))
            {
                dict[dssrc + "provider"] = "OracleODPManaged-1211-40";
                dict["quartz.jobStore.driverDelegateType"] = "Quartz.Impl.AdoJobStore.OracleDelegate, Quartz";
            }
            else
            {
                throw new NotImplementedException(String.Format("Provider {0} not implemented", providerName));
            }

            var factory = new StdSchedulerFactory(dict);
            var rv = factory.GetScheduler().GetAwaiter().GetResult();
            if(rv==null)
            {
                throw new ConfigurationErrorsException(String.Format("Could not load scheduler with prefix {0} from {1} using {2}",prefix,connectionString, providerName));
            }
            return rv;
        }

        /// <summary>
        /// With an empty dictionary no scheduler is built. Otherwise the install directory in
        /// scripts is replaced by the "|InstallDir|" token, and the target scheduler is shut down
        /// even when copying fails.
        /// </summary>
        public static void PutDBSchedulerData(string strInstallDir, string instance, string prefix, string connectionString, string providerName, Dictionary<Quartz.IJobDetail, HashSet<Quartz.ITrigger>> jobsAndTriggers)
        {
            if (jobsAndTriggers.Count > 0)
            {
                IScheduler scheduler = GetDBScheduler(instance, prefix, connectionString, providerName);
                try
                {
                    PutSchedulerData(strInstallDir, "|InstallDir|", jobsAndTriggers, scheduler);
                }
                finally
                {
                    if (scheduler is StdScheduler)
                    {
                        (scheduler as StdScheduler).Shutdown().GetAwaiter().GetResult();
                    }
                }
            }
        }

        /// <summary>
        /// Writes each job into the target scheduler. With replace set to true, a job or trigger
        /// with the same key is overwritten. The given job objects are changed in place.
        /// </summary>
        public static void PutSchedulerData(string oldinst, string newinst, Dictionary<Quartz.IJobDetail, HashSet<Quartz.ITrigger>> jobsAndTriggers, IScheduler nscheduler)
        {
            foreach (var pair in jobsAndTriggers)
            {
                IJobDetail job = pair.Key;
                HashSet<ITrigger> triggers = pair.Value;
                if (job.JobDataMap.Contains("script"))
                {
                    // Replaces every case-sensitive occurrence of oldinst in the script text.
                    // string.Replace throws on an empty oldinst, so a script entry requires a
                    // non-empty value.
                    job.JobDataMap["script"] = job.JobDataMap["script"].ToString().Replace(oldinst, newinst);
                }
                nscheduler.ScheduleJob(job, triggers, true).GetAwaiter().GetResult();
                // Every trigger of the job is paused after scheduling, so imported jobs do not
                // fire until they are resumed.
                foreach (var t in nscheduler.GetTriggersOfJob(job.Key).GetAwaiter().GetResult())
                {
                    nscheduler.PauseTrigger(t.Key).GetAwaiter().GetResult();
                }
            }
        }

        public static Dictionary<IJobDetail, HashSet<ITrigger>> GetDBSchedulerData(string instance, string prefix, string connectionString, string providerName)
        {
            // Tables with the ROBO310_ prefix first get the upgrade batch, run over a direct
            // connection, before Quartz reads them.
            if (prefix == "ROBO310_")
            {
                DbProviderFactory factory = DbProviderFactories.GetFactory(providerName);
                using (var connection = factory.CreateConnection())
                {
                    connection.ConnectionString = connectionString;
                    connection.Open();
                    SQLLookup lookup = SQLLookupFactory.Load(providerName);
                    ScheduleStore.RunBatch(connection, lookup.Get(SQLLookupQ.UPDATE_QUARTZ25TO26));
                }
            }

            // The returned dictionary holds objects already loaded, so it stays usable after the
            // finally block shuts the scheduler down.
            IScheduler orig_scheduler = GetDBScheduler(instance, prefix, connectionString, providerName);
            try
            {
                return GetSchedulerData(orig_scheduler);
            }
            finally
            {
                if (orig_scheduler is StdScheduler)
                {
                    (orig_scheduler as StdScheduler).Shutdown().GetAwaiter().GetResult();
                }
            }
        }

        /// <summary>
        /// Collects every job with its triggers, keyed by job detail. A repeat is detected through
        /// the dictionary's key equality; it is logged and skipped, and the first entry is kept.
        /// </summary>
        public static Dictionary<Quartz.IJobDetail, HashSet<Quartz.ITrigger>> GetSchedulerData(IScheduler oscheduler)
        {
            var rv = new Dictionary<IJobDetail, HashSet<ITrigger>>();
            foreach (var group in oscheduler.GetJobGroupNames().GetAwaiter().GetResult())

            {
                // GroupContains is a substring match, so walking group "Rep" also returns the jobs
                // of "Reports". Those jobs come up again when "Reports" is walked, which is what
                // the duplicate check handles.
                var matcher = Quartz.Impl.Matchers.GroupMatcher<JobKey>.GroupContains(group);
                foreach (var jobkey in oscheduler.GetJobKeys(matcher).GetAwaiter().GetResult())
                {
                    IJobDetail job = oscheduler.GetJobDetail(jobkey).GetAwaiter().GetResult();
                    if (rv.ContainsKey(job))
                    {
                        try
                        {
                            // This lookup uses reference equality. When the entry stored earlier
                            // is a different object, First throws and the catch logs the shorter
                            // warning.
                            var conflict = rv.Where<KeyValuePair<IJobDetail, HashSet<ITrigger>>>((pair) => pair.Key == job).Select<KeyValuePair<IJobDetail, HashSet<ITrigger>>, IJobDetail>((pair) => pair.Key).First();
                            LogManager.GetLogger("ImportExport").WarnFormat("unexpected duplicate: job {0} from {1} already in collection with {2}", job.Key, jobkey, conflict.Key);
                        }
                        catch
                        {
                            LogManager.GetLogger("ImportExport").WarnFormat("unexpected duplicate: job {0} from {1} already in collection", job.Key, jobkey);
                        }
                    }
                    else
                    {
                        rv.Add(job, new HashSet<ITrigger>());
                        foreach (var trigger in oscheduler.GetTriggersOfJob(jobkey).GetAwaiter().GetResult())
                        {
                            rv[job].Add(trigger);
                        }
                    }
                }
            }
            return rv;
        }

        /// <summary>
        /// Runs the queries in order on one reused command, with no transaction. The first failing
        /// query stops the rest.
        /// </summary>
        private static void ExecNonQueryBatch(DbConnection connection, params string[] queries)
        {
            using (var command = connection.CreateCommand())
            {
                foreach (var query in queries)
                {
                    command.CommandText = query;
                    command.ExecuteNonQuery();
                }
            }
        }

        public static JobKey[] ExportSchedulerToDB(IScheduler source, string strInstallDir, string instance, string tempsdf, bool decrypt)
        {
            // Any existing file is deleted, so every export starts from an empty database.
            if (File.Exists(tempsdf))
            {
                File.Delete(tempsdf);
            }
            string connectionString = "Data Source=" + tempsdf;
            string providerName = "System.Data.SqlServerCe.4.0";
            DbProviderFactory factory = DataStore.OpenOrCreateDB(providerName, connectionString, AppDomain.CurrentDomain.GetData("DataDirectory") as string);
            using (var connection = factory.CreateConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();
                SQLLookup lookup = SQLLookupFactory.Load(providerName);
                // Creates the Quartz tables, then the scheduler's own tables, then the version
                // table, in that order on one connection.
                ExecNonQueryBatch(connection, lookup.Get(SQLLookupQ.CREATE_QUARTZ26));
                ExecNonQueryBatch(connection, lookup.Get(SQLLookupQ.CREATE_SCHEDULER311));
                ExecNonQueryBatch(connection, lookup.Get(SQLLookupQ.CREATE_DBVERS));
                // Empties the job-group table, so ExportGroups writes into an empty table.
                ExecNonQueryBatch(connection, "DELETE FROM ROBO311_JOB_GROUPS");
            }
            // Jobs are read from the source and written under the ROBO311_ prefix, with the
            // install directory turned into a token and all triggers paused.
            var jobsAndTriggers = GetSchedulerData(source);
            PutDBSchedulerData(strInstallDir, instance, "ROBO311_", connectionString, providerName, jobsAndTriggers);
            // The set keeps each job key once, even if two job details share a key.
            var jobs = new System.Collections.Generic.HashSet<JobKey>();

            foreach (var job in jobsAndTriggers.Keys)
            {
                jobs.Add(job.Key);
            }
            // Group rows are written by the store into the same file, with the decrypt flag passed
            // through unchanged.
            ScheduleStore.Store.ExportGroups(factory, connectionString, decrypt);
            return jobs.ToArray();
        }
    }
}
