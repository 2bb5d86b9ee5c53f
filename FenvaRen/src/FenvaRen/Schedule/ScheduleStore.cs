/*
 * Keeps the data store for a Quartz-based scheduler and handles upgrades from older schedulers.
 * The first instance built becomes the shared Store. If it is given a scheduler, it creates or
 * upgrades the database tables and imports old job groups and cron jobs. Otherwise it may connect
 * a proxied scheduler. Other methods write dashboard messages and copy job-group rows between
 * databases, re-encrypting or decrypting credential blobs along the way. Reader helpers return
 * their command through an out parameter, and the caller closes that command's connection once the
 * reader is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Configuration.Provider;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.SqlTypes;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Microsoft.Win32;
using Quartz;
using Quartz.Impl;
using Quartz.Spi;
using Quartz.Impl.AdoJobStore;
using Quartz.Impl.AdoJobStore.Common;
using Quartz.Simpl;
using Quartz.Util;
using Common.Logging;

namespace FenvaRen.Schedule
{
	public class ScheduleStore : DataStore
    {
        /// <summary>
        /// Set in the constructor to a system-wide named event. Because it is AutoReset, each Set
        /// releases a single waiting thread and then the event resets itself.
        /// </summary>
        protected System.Threading.EventWaitHandle m_eReload;
        public ILog logger = LogManager.GetLogger<ScheduleStore>();

        /// <summary>
        /// Holds the first ScheduleStore ever constructed. Later instances do not replace it and
        /// skip the scheduler setup.
        /// </summary>
        static ScheduleStore s_store;

        public static ScheduleStore Store { get { return s_store; } }

        /// <summary>
        /// Reads the data_dir app setting on every call instead of caching it. When the key is
        /// missing, it falls back to DataDir\FrameWork\data.
        /// </summary>
        private string GetDataDir()
        {
            // this could have been changed since boot

            var dataDirSetting = config.AppSettings.Settings["data_dir"];
            // Only a missing key gives null here. A key that is present but empty returns an empty
            // string, not the fallback path.
            object dd = dataDirSetting == null ? null : dataDirSetting.Value;
            if (dd == null)
            {
                return Path.Combine(DataDir, "FrameWork", "data");
            }
            else
                return dd.ToString();
        }
        public string FrameWorkDataPath
        {
            get
            {
                // If reading the configuration throws ConfigurationErrorsException, the base
                // Refresh is called and the lookup is tried once more. A second failure propagates
                // to the caller.
                try
                {
                    return GetDataDir();
                }
                catch (ConfigurationErrorsException)
                {
                    Refresh();
                    return GetDataDir();
                }
            }
        }

        #region Config paths
        public string IniPath
        {
            get
            {
                string appBinPath = "";
                string appDataPath = "";
                // Only the bin path is used; the data path from the same call is discarded.
                ConfigHelpers.GetConfigPaths(out appBinPath, out appDataPath);

                return Path.Combine(appBinPath, "FrameWork\\ini");
            }
        }
        #endregion

        public Dictionary<int, Run> m_Runs = new Dictionary<int, Run>();

        #region Constructors
        /// <summary>
        /// The parameterless form uses an admin-scoped XML config manager and passes the optional
        /// scheduler through to the main constructor.
        /// </summary>
        public ScheduleStore(IScheduler scheduler = null) : this(new RoboConfigManager<RoboXMLConfig>(ConfigScope.admin), scheduler) { }

        public ScheduleStore(IConfigManager reg, IScheduler scheduler) : base(reg, "SchedulerService.exe")
        {
            bool created;
            // The event is created unsignalled, or opened if it already exists; created reports
            // which of the two happened.
            m_eReload = new EventWaitHandle(false,
                EventResetMode.AutoReset, @"Global\RoboScheduler0311Reload", out created);
            
            // Only the process that actually creates the named event changes its ACL, granting
            // Everyone full control. Opening an existing event leaves its ACL as it is.
            if (created)
            {
                // default ACL doesn't allow eveyone to signal
                System.Security.AccessControl.EventWaitHandleSecurity s = m_eReload.GetAccessControl();
                s.AddAccessRule(new System.Security.AccessControl.EventWaitHandleAccessRule("Everyone", System.Security.AccessControl.EventWaitHandleRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
                m_eReload.SetAccessControl(s);
            }

            // Only the first instance becomes s_store and may set DataConfig.s_scheduler. Later
            // instances just get their own handle to the reload event.
            if (s_store == null)
            {
                s_store = this;

                if (DataConfig.s_scheduler == null)
                {
                    // A scheduler is passed in only by the service process, so schema creation and
                    // upgrade happen only on that path.
                    if (scheduler != null)
                    {
                        // SchedulerService.exe

                        DataConfig.s_scheduler = scheduler;
                        try
                        {
                            // The SQL text for each step is chosen by the store's provider name.
                            var sql = SQLLookupFactory.Load(this.ProviderName);

                            // No config table means an empty database. The Quartz tables,
                            // scheduler tables and version row are created in that order.
                            if (!TableExists("config", false))
                            {
                                ExecNonQueryBatch(sql.Get(SQLLookupQ.CREATE_QUARTZ26));
                                ExecNonQueryBatch(sql.Get(SQLLookupQ.CREATE_SCHEDULER311));
                                ExecNonQueryBatch(sql.Get(SQLLookupQ.CREATE_DBVERS));
                            }
                            else
                            {
                                // The version string is split on dots and compared as zero-padded
                                // text. For example, "03.09.00" gives ["03","09","00"], which
                                // enters the first branch and calls UpdateDB(3, 9). A null result
                                // makes Split throw, and the outer catch logs that.
                                string vers = (string)ExecScalar(sql.GetFirst(SQLLookupQ.GET_CONFIG_DBVERSION));
                                string[] parts = vers.Split('.');
                                log.InfoFormat("Found version {0} in database", vers);

                                // The new tables are created before UpdateDB because the import
                                // writes ROBO311_JOB_GROUPS rows and schedules Quartz jobs. The
                                // version row is updated only after the import returns.
                                if (parts[0] == "03" && (parts[1] == "09" || parts[1] == "08"))
                                {
                                    log.Info("Creating quartz tables");
                                    ExecNonQueryBatch(sql.Get(SQLLookupQ.CREATE_QUARTZ26));
                                    log.Info("Creating scheduler tables");
                                    ExecNonQueryBatch(sql.Get(SQLLookupQ.CREATE_SCHEDULER311));
                                    UpdateDB(Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1]));
                                    ExecNonQueryBatch(sql.Get(SQLLookupQ.UPDATE_DBVERS));
                                    log.InfoFormat("Updated version 03.11.00");
                                }
                                else if (parts[0] == "03" && parts[1] == "10")
                                {
                                    log.Info("Creating quartz tables");
                                    ExecNonQueryBatch(sql.Get(SQLLookupQ.CREATE_QUARTZ26));
                                    log.Info("Creating scheduler tables");
                                    ExecNonQueryBatch(sql.Get(SQLLookupQ.CREATE_SCHEDULER311));
                                    UpdateDB(Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1]));
                                    ExecNonQueryBatch(sql.Get(SQLLookupQ.UPDATE_DBVERS));
                                    log.InfoFormat("Updated version 03.11.00");
                                }
                                else
                                    UpdateDB(Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1]));
                            }
                        } catch (Exception exc) {
                            // Any schema or upgrade failure is logged and swallowed, so the
                            // constructor still completes.
                            logger.Fatal("Could not update datebase", exc);
                        }
                    }
                    else if (Registry.InstallDir == ConfigHelpers.GetInstallDir())
                    {
                        try
                        {
                            // If this throws, DataConfig.s_scheduler stays null.
                            DataConfig.s_scheduler = CreateProxiedScheduler();
                        }
                        catch (Exception e)
                        {
                            log.Warn("Could not create proxied scheduler", e);
                            // non local, we can't connect
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The prefix is concatenated into SQL text, so it must contain only ASCII letters, digits
        /// and underscores. A null or empty prefix is returned unchanged, which means the bare
        /// JOB_GROUPS table is used.
        /// </summary>
        private static string SafeTablePrefix(string prefix)
        {
            if (!string.IsNullOrEmpty(prefix) && !System.Text.RegularExpressions.Regex.IsMatch(prefix, "^[A-Za-z0-9_]+$"))
                throw new ArgumentException("invalid table prefix", "prefix");
            return prefix;
        }

        /// <summary>
        /// Removes the Default group row, copies every row from {prefix}JOB_GROUPS, then strips
        /// each non-Default group of the values it shares with Default.
        /// </summary>
        private void ImportQuartzGroupSettings(string prefix)
        {
            ExecNonQuery(string.Format("DELETE FROM ROBO311_JOB_GROUPS WHERE job_group = 'Default'", prefix));
            ExecNonQuery(string.Format("INSERT INTO ROBO311_JOB_GROUPS (job_group, prune_old_data, email_from, email_to, message_subject, message_body, attach_log_files) SELECT job_group, prune_old_data, email_from, email_to, message_subject, message_body, attach_log_files FROM {0}JOB_GROUPS", SafeTablePrefix(prefix)));
            DbCommand select;
            // ExecQuery hands back the command through select. Its connection is closed only after
            // the reader has been disposed.
            using (DbDataReader group_settings = ExecQuery("Select job_group from ROBO311_JOB_GROUPS where job_group != 'Default'", out select))
            {
                // Each group is pruned through its own queries while this reader is still being
                // enumerated.
                foreach (DbDataRecord record in group_settings)
                    PruneDefaultsGroupSettings(record.GetString(0));
            }
            select.Connection.Close();
        }

        #region Dashboard wrappers
        public void WriteMessage(string strName, string strMessage, string strStatus)
        {
            if (strStatus == "bad")
                logger.ErrorFormat("{0}: {1}", strName, strMessage);
            else
                logger.InfoFormat("{0}: {1}", strName, strMessage);

            const string INSERT_MESSAGE = "INSERT into ROBO311_dashboard (service, message, status) values ( @p1, @p2, @p3 )";
            ExecNonQuery(INSERT_MESSAGE, strName, strMessage, strStatus);
        }

        /// <summary>
        /// Log lines put the run after the name, so run 42 gives "Import(42): done".
        /// </summary>
        public void WriteMessage(int run, string strName, string strMessage, string strStatus)
        {
            if (strStatus == "bad")
                logger.ErrorFormat("{0}({2}): {1}", strName, strMessage, run);
            else
                logger.InfoFormat("{0}({2}): {1}", strName, strMessage, run);

            // If the four-column insert fails for any reason, the three-column insert runs instead
            // and the run number is not stored. A failure in that second insert propagates.
            try
            {
                const string INSERT_MESSAGE_RUN = "INSERT into ROBO311_dashboard (run, service, message, status) values (@p1, @p2, @p3, @p4 )";
                ExecNonQuery(INSERT_MESSAGE_RUN, run, strName, strMessage, strStatus);
            }
            catch
            {
                // retrocompatibilit
                const string INSERT_MESSAGE = "INSERT into ROBO311_dashboard (service, message, status) values (@p1, @p2, @p3 )";
                ExecNonQuery(INSERT_MESSAGE, strName, strMessage, strStatus);
            }
        }
        #endregion

        /// <summary>
        /// Maps '@' shortcuts to six-field Quartz cron strings: seconds, minutes, hours,
        /// day-of-month, month, day-of-week. Matching is exact and case-sensitive, so the caller
        /// lowercases first. An unknown shortcut returns an empty string, which the caller treats
        /// as a parse error.
        /// </summary>
        private string lookupScheduleConditionMapping( string scheduleCondition ){
            if (scheduleCondition.Equals("@yearly")) {
                return "0 0 0 1 1 ?";
            } else if (scheduleCondition.Equals("@monthly")) {
                return "0 0 0 1 * ?";
            } else if (scheduleCondition.Equals("@weekly")) {
                // In Quartz, day-of-week 1 is Sunday, so this fires at midnight every Sunday.
                return "0 0 0 ? * 1";
            } else if (scheduleCondition.Equals("@daily")) {
                return "0 0 0 * * ?";
            } else if (scheduleCondition.Equals("@hourly")) {
                return "0 0 * * * ?";
            } else if (scheduleCondition.Equals("@every2hours")) {
                return "0 0 0/2 * * ?";
            } else if (scheduleCondition.Equals("@every4hours")) {
                // "0/4" in the hours field fires at 00:00, 04:00, 08:00 and so on through 20:00.
                return "0 0 0/4 * * ?";
            } else if (scheduleCondition.Equals("@every6hours")) {
                return "0 0 0/6 * * ?";
            } else if (scheduleCondition.Equals("@every8hours")) {
                return "0 0 0/8 * * ?";
            } else if (scheduleCondition.Equals("@twicedaily")) {
                return "0 0 0/12 * * ?";
            } else if (scheduleCondition.Equals("@onhalfhour")) {
                return "0 30 * * * ?";
            } else if (scheduleCondition.Equals("@everyhalfhour")) {
                return "0 0,30 * * * ?";
            } else if (scheduleCondition.Equals("@every15min")) {
                return "0 0/15 * * * ?";
            } else if (scheduleCondition.Equals("@every5min")) {
                return "0 0/5 * * * ?";
            }

            return "";
        }

        /// <summary>
        /// Reads every non-deleted old job in ID order, using group Default when Tag is null. Each
        /// job becomes a durable, recovery-requesting FrameWorkJob with a paused cron trigger. Its
        /// old ini file is then copied with renamed keys. A failure on one job is logged and the
        /// loop moves on to the next row.
        /// </summary>
        private void Convert39xJobsTo311(IScheduler scheduler)
        {
            DbCommand select;
            using (DbDataReader job = ExecQuery("SELECT Name, COALESCE(Tag, 'Default'), Schedule FROM [job] WHERE DELETED = 0 ORDER BY ID;", out select))
            {
                while (job.Read())
                {
                   IJobDetail detail = null;

                   string name = job[0].ToString();
                   string group = job[1].ToString();

                   string oldConstrain = job[2].ToString().Trim();
                   // Splitting on spaces and tabs with empty entries removed means repeated
                   // whitespace still gives five slices for a five-field schedule.
                   string[] slices = oldConstrain.Split(new char[] { ' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);

                   // This default matters only for logging when parsing fails, because the dummy
                   // trigger uses its own fixed cron.
                   string newCron = "0 * * * * ?";  // default to a start every minute
                   string schedule = job[2].ToString().Trim().ToLower();

                   bool trigger_error = false;

                   // A five-field Unix-style schedule gets a leading seconds field of 0. Only a
                   // single-digit day-of-week from 0 to 6 is shifted up by one to match Quartz
                   // numbering. For example, "30 2 * * 0" becomes "0 30 2 ? * 1".
                   if ( slices.Length == 5 ) {
						if ( slices[4].Length == 1 && '0' <= slices[4][0] && slices[4][0] <= '6'   ) {
                            slices[4] = slices[4].Replace( slices[4][0], (char)(slices[4][0]+1) );
						}
						

						// Quartz needs "?" in either day-of-month or day-of-week. The day-of-week
						// wildcard is replaced first. If neither field holds '*', both stay set,
						// Quartz rejects the cron, and a dummy trigger is used below.
						if ( slices[4].Contains("*") )
							slices[4] = "?";
						else if ( slices[2].Contains("*") )
							slices[2] = "?";
						
                        newCron = String.Format("0 {0} {1} {2} {3} {4}", slices[0], slices[1], slices[2], slices[3], slices[4] );
                        log.WarnFormat("{0}: oldCron: {1}, newCron: {2}", name, job[2], newCron );
                    } else if ( schedule.Length > 0 && schedule[0] == '@' ) {
                        string schedMapp = lookupScheduleConditionMapping( schedule );
						if ( schedMapp.Length > 0 ) {
							newCron = schedMapp;
						} else {
                            trigger_error = true;
						}

					} else {
						// Anything else, including an empty schedule, is flagged, and the job is
						// created with a paused dummy trigger.
						log.WarnFormat("{0}: {1} is not a valid cron schedule", name, job[2] );
                        trigger_error = true;
                    }

                    log.InfoFormat("Importing previous version Job {0}:{1} with schedule {2}", name, group, newCron);
                    try
                    {
                        // Passing true to ScheduleJob replaces an existing job and triggers with
                        // the same key.
                        JobKey key = new JobKey(name, group);

                        detail = JobBuilder.Create<FrameWorkJob>().RequestRecovery().StoreDurably().WithIdentity(key).Build();
                        // The dummy trigger fires every minute with misfire set to do nothing,
                        // starts five minutes from now and is paused straight away. The job
                        // therefore exists but does not run until the trigger is changed or
                        // resumed.
                        if (trigger_error)
                        {
                            log.WarnFormat("Schedule for {0} could not be correctly parsed, creating dummy", newCron);
                            ICronTrigger trigger = TriggerBuilder.Create().WithIdentity("dummy_" + key.Name, key.Group).WithDescription(Thread.CurrentPrincipal.Identity.Name).WithCronSchedule("0 * * * * ? ", x => x.WithMisfireHandlingInstructionDoNothing()).StartAt(DateTimeOffset.Now.AddMinutes(5)).Build() as ICronTrigger;
                            scheduler.ScheduleJob(detail, new HashSet<ITrigger>(new ITrigger[] { trigger }), true).GetAwaiter().GetResult();
                            scheduler.PauseTrigger(trigger.Key).GetAwaiter().GetResult();
                        }
                        else
                        {
                            // WithCronSchedule throws on an expression Quartz rejects. The catch
                            // then falls back to the same paused dummy trigger.
                            try
                            {
                                ICronTrigger trigger = TriggerBuilder.Create().WithIdentity("cron_" + key.Name, key.Group).WithDescription(Thread.CurrentPrincipal.Identity.Name).WithCronSchedule(newCron).StartAt(DateTimeOffset.Now.AddMinutes(5)).Build() as ICronTrigger;
                                // The job data stores the cron under "uistate" as a serialized
                                // JobScheduleCron, and only for successfully parsed schedules.
                                detail.JobDataMap.Put("uistate", new JobScheduleCron(false, newCron).Serialize());
                                
                                scheduler.ScheduleJob(detail, new HashSet<ITrigger>(new ITrigger[] { trigger }), true).GetAwaiter().GetResult();
                                scheduler.PauseTrigger(trigger.Key).GetAwaiter().GetResult();
                            }
                            catch (Exception exc)
                            {
                                log.WarnFormat("Could not import schedule {0}, creating dummy", exc, newCron);
                                ICronTrigger trigger = TriggerBuilder.Create().WithIdentity("dummy_" + key.Name, key.Group).WithDescription(Thread.CurrentPrincipal.Identity.Name).WithCronSchedule("0 * * * * ? ", x => x.WithMisfireHandlingInstructionDoNothing()).StartAt(DateTimeOffset.Now.AddMinutes(5)).Build() as ICronTrigger;
                                scheduler.ScheduleJob(detail, new HashSet<ITrigger>(new ITrigger[] { trigger }), true).GetAwaiter().GetResult();
                                scheduler.PauseTrigger(trigger.Key).GetAwaiter().GetResult();
                            }
                        }

                        // A null result means no old ini was found, and the file step is skipped.
                        // The renames below are plain substring replacements, so they also change
                        // matching text inside values. The target file under FWINIDir\group is
                        // overwritten.
                        string old_file_name = FindPrevPreferredFile("WorkFlow\\ini\\" + name + ".ini");
                        if (old_file_name != null)
                        {
                            using (StreamReader source = new StreamReader(old_file_name))
                            {
                                string inifile = source.ReadToEnd();
                                inifile = inifile.Replace("min_age", "older_than");
                                inifile = inifile.Replace("max_age", "newer_than");
                                inifile = inifile.Replace("location=", "path=");

                                string new_file_name = Path.Combine(Registry.FWINIDir, group, name) + ".ini";
                                using (StreamWriter target = new StreamWriter(new_file_name, false))
                                {
                                    target.Write(inifile);
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        log.Error("Error importing previous version job", exc);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites a group's row so it keeps only the values that differ from Default. Each
        /// compared column becomes null where it equals Default's value. Default itself is never
        /// pruned, and email_from is not among the compared columns.
        /// </summary>
        public void PruneDefaultsGroupSettings(string groupname)
        {
            if (groupname == "Default")
                return;

            DbCommand select = null;
            // The left join pairs the Default row with the named group's row. With no Default row,
            // Read returns false and nothing changes. A missing group row gives all-null values,
            // and the updates then touch no rows. Where either side is null, SQL "=" is not true,
            // so the group's own value, possibly null, is kept.
            const string PRUNE_DEFAULT_GROUP_SETTING_COLS =
                "select CASE WHEN g2.prune_old_data = g1.prune_old_data then null else g2.prune_old_data END as prune_old_data, " +
                "       case when g2.attach_log_files = g1.attach_log_files then null else g2.attach_log_files END as attach_log_files," +
                "	   case when g2.email_to = g1.email_to then null else g2.email_to end as email_to," +
                "	   case when g2.message_body = g1.message_body then null else g2.message_body end as message_body," +
                "	   case when g2.message_subject = g1.message_subject then null else g2.message_subject end as message_subject " +
                "FROM ROBO311_JOB_GROUPS g1 " +
                "left outer join ROBO311_JOB_GROUPS g2 " +
                "ON g1.job_group = 'Default' " +
                "and g2.job_group = @p1 " +
                "where g1.job_group = 'Default' " +
                "and (g2.job_group = @p1 or g2.job_group is null);";
            using (DbDataReader query = ExecQuery(PRUNE_DEFAULT_GROUP_SETTING_COLS, out select, groupname))
            {
                if (query.Read())
                {
                    for (int i = 0; i < query.FieldCount; i++)
                    {
                        // Column names come from the query's own aliases, in select order. Each is
                        // written back in its own UPDATE.
                        string UPDATE = string.Format("UPDATE ROBO311_JOB_GROUPS SET {0} = @p1 WHERE job_group = @p2", query.GetName(i));
                        ExecNonQuery(UPDATE, query.GetValue(i), groupname);
                    }
                }
            }
            select.Connection.Close();
        }

        /// <summary>
        /// Two sources are handled. If a group_settings table exists, its rows are copied and
        /// pruned against Default. If not, each non-Default job tag gets a blank group row, and the
        /// Default row's settings come from the old configuration, with built-in defaults for
        /// missing keys.
        /// </summary>
        private void Import39xGroupSettings()
        {
            try
            {
                if (TableExists("group_settings", true))
                {
                    ExecNonQuery("DELETE FROM ROBO311_JOB_GROUPS WHERE job_group = 'Default'");
                    ExecNonQuery("INSERT INTO ROBO311_JOB_GROUPS (job_group, prune_old_data, email_from, email_to, message_subject, message_body, attach_log_files) SELECT job_group, prune_old_data, email_from, email_to, message_subject, message_body, attach_log_files FROM group_settings");
                    DbCommand select;
                    using (DbDataReader group_settings = ExecQuery("Select job_group from ROBO311_JOB_GROUPS where job_group != 'Default'", out select))
                    {
                        foreach (DbDataRecord record in group_settings)
                            PruneDefaultsGroupSettings(record.GetString(0));
                    }
                    select.Connection.Close();

                    // Tags used by jobs but missing from group_settings get rows whose settings
                    // are all null, so they inherit Default.
                    ExecNonQuery("INSERT INTO ROBO311_JOB_GROUPS (job_group, prune_old_data, email_from, email_to, message_subject, message_body, attach_log_files) SELECT distinct(tag), null, null, null, null, null, null FROM job WHERE\ttag is not null and tag not in (select job_group from group_settings)");
                }
                else
                {
                    var FrameWorkReg = new RoboConfigManager<RoboRegConfig>("Robo-FTP 3.9", ConfigScope.admin, false);
                    DbCommand select;
                    using (var memberships = ExecQuery("Select distinct(tag) from job WHERE tag is not null and tag != 'Default'", out select))
                    {
                        foreach (DbDataRecord record in memberships)
                        {
                            const string INSERT_JOG_GROUPS_BLANK_RECORD = "INSERT INTO ROBO311_JOB_GROUPS (job_group) values ( @p1 );";
                            // The non-Default tags used by old jobs get a
                            // row holding only their name.
                            ExecNonQuery(INSERT_JOG_GROUPS_BLANK_RECORD, memberships[0]);
                        }
                    }
                    // The UPDATEs that follow change only an existing Default row; this branch
                    // inserts none.
                    select.Connection.Close();

                    string wf_email_settings = "";
                    // Each old setting is read with a default, trimmed, and written to one column
                    // of the Default row.
                    wf_email_settings = FrameWorkReg.ReadPassword("", "wf_max_age", "-12 months").Trim();
                    ExecNonQuery("UPDATE ROBO311_JOB_GROUPS SET prune_old_data = @p1 WHERE job_group = 'Default'", wf_email_settings);
                    wf_email_settings = FrameWorkReg.ReadPassword("", "wf_email_from", "").Trim();
                    ExecNonQuery("UPDATE ROBO311_JOB_GROUPS SET email_from = @p1 WHERE job_group = 'Default'", wf_email_settings);
                    wf_email_settings = FrameWorkReg.ReadPassword("", "wf_email_to", "").Trim();
                    ExecNonQuery("UPDATE ROBO311_JOB_GROUPS SET email_to = @p1 WHERE job_group = 'Default'", wf_email_settings);
                    wf_email_settings = FrameWorkReg.ReadPassword("", "wf_email_subject", "'%job_name & \" failed at \" & %step_name'").Trim();
                    ExecNonQuery("UPDATE ROBO311_JOB_GROUPS SET message_subject = @p1 WHERE job_group = 'Default'", wf_email_settings);
                    wf_email_settings = FrameWorkReg.ReadPassword("", "wf_email_body", "'%job_name & \" failed at \" & %step_name & %crlf & %error_string &  %crlf & %job_details'").Trim();
                    ExecNonQuery("UPDATE ROBO311_JOB_GROUPS SET message_body = @p1 WHERE job_group = 'Default'", wf_email_settings);
                    wf_email_settings = FrameWorkReg.ReadPassword("", "wf_email_attach_file", "True").Trim();
                    // Any value whose first character is 't' or 'T' sets the flag to 1, and
                    // anything else sets 0. An empty value throws on [0], and the catch below logs
                    // it.
                    if (wf_email_settings.ToLower()[0] == 't')
                    {
                        ExecNonQuery(String.Format("UPDATE ROBO311_JOB_GROUPS SET attach_log_files = 1 WHERE job_group = 'Default'"));
                    }
                    else
                    {
                        ExecNonQuery(String.Format("UPDATE ROBO311_JOB_GROUPS SET attach_log_files = 0 WHERE job_group = 'Default'"));
                    }
                }

            }
            catch (Exception exc)
            {
                log.Error("Importing previous version group settings", exc);
            }
        }

        /// <summary>
        /// An iterator, so the query runs only when enumeration starts. The command is disposed
        /// when enumeration ends or is abandoned. Each record is a live view of the reader and is
        /// valid only during its own step.
        /// </summary>
        internal IEnumerable<DbDataRecord> GetImportGroups(DbConnection conn, string prefix)
        {
            using (DbCommand select = conn.CreateCommand())
            {
                select.CommandText = "SELECT * FROM " + SafeTablePrefix(prefix) + "JOB_GROUPS";
                foreach (DbDataRecord record in select.ExecuteReader())
                {
                    yield return record;
                }
            }
        }

        /// <summary>
        /// Limits BinaryFormatter to the string and string[] types. Any other type name in the
        /// stream throws SerializationException, so that payload fails to deserialize.
        /// </summary>
        private sealed class CredentialsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(string[]).FullName || typeName == typeof(string).FullName)
                    return Type.GetType(typeName);
                throw new SerializationException("unexpected type in credentials: " + typeName);
            }
        }

        /// <summary>
        /// Null or empty input gives SqlBinary.Null. The bytes are first tried as an unencrypted
        /// serialized three-element string array; if that works, the original bytes are encrypted.
        /// Otherwise they are decrypted, checked the same way and re-encrypted. If both attempts
        /// fail, the credentials are dropped with a warning.
        /// </summary>
        private SqlBinary ImportCredentials(SqlBinary credentials)
        {
            if (credentials.IsNull || credentials.Length == 0)
            {
                return SqlBinary.Null;
            }

            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new CredentialsBinder();
                string[] plain_user = (string[])formatter.Deserialize(new MemoryStream(credentials.Value));
                if (plain_user.Length != 3) throw new System.IO.InvalidDataException("found invalid unencrypted credentials of length " + plain_user.Length);
                // The original serialized bytes are encrypted, not a re-serialized copy of the
                // array.
                return new SqlBinary(ConfigHelpers.EnCryptBlob(credentials.Value));
            }
            catch (Exception error)
            {
                LogManager.GetLogger<Group>().Warn("Could not deserialize credentials", error);
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new CredentialsBinder();
                    byte[] blob = ConfigHelpers.DeCryptBlob(credentials.Value);
                    string[] user = (string[])formatter.Deserialize(new MemoryStream(blob));
                    if (user.Length != 3) throw new System.IO.InvalidDataException("found invalid encrypted credentials of length " + user.Length);
                    return new SqlBinary(ConfigHelpers.EnCryptBlob(blob));
                }
                catch (Exception e)
                {
                    LogManager.GetLogger<Group>().Warn("Could not decrypt credentials", e);
                    return SqlBinary.Null;
                }
            }
        }

        /// <summary>
        /// Returns object because the result is either DBNull or a byte array. Without decrypt, the
        /// stored bytes go out as they are. With decrypt, the plain serialized bytes go out only
        /// after checking they hold three strings; any failure yields DBNull.
        /// </summary>
        private object ExportCredentials(SqlBinary credentials, bool decrypt)
        {
            if (credentials.IsNull || credentials.Length == 0)
            {
                return DBNull.Value;
            }

            if (decrypt)
            {
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new CredentialsBinder();
                    byte[] blob = ConfigHelpers.DeCryptBlob(credentials.Value);
                    string[] user = (string[])formatter.Deserialize(new MemoryStream(blob));
                    if (user.Length != 3) throw new System.IO.InvalidDataException("found invalid encrypted credentials of length " + user.Length);
                    return blob;
                }
                catch (Exception error)
                {
                    LogManager.GetLogger<Group>().Warn("Could not decrypt credentials", error);
                    return DBNull.Value;
                }
            }

            return credentials.Value;
        }

        #region Field Getters
        /// <summary>
        /// GetOrdinal throws when the column is absent, so every named column must exist in the
        /// source table. Null database values map to DBNull.Value, SqlBoolean.Null or
        /// SqlBinary.Null.
        /// </summary>
        static private object GetFieldString(DbDataRecord record, string name)
        {
            int ord = record.GetOrdinal(name);
            return record.IsDBNull(ord) ? DBNull.Value : (object)record.GetString(ord);
        }

        static private SqlBoolean GetFieldBool(DbDataRecord record, string name)
        {
            int ord = record.GetOrdinal(name);
            return record.IsDBNull(ord) ? SqlBoolean.Null : new SqlBoolean(record.GetBoolean(ord));
        }

        static private SqlBinary GetFieldBytes(DbDataRecord record, string name)
        {
            int ord = record.GetOrdinal(name);
            return record.IsDBNull(ord) ? SqlBinary.Null : new SqlBinary((byte[])record.GetValue(ord));
        }
        #endregion

        internal void ImportGroups(string provider, string connstr, string prefix)
        {
            // The provider argument is a DbProviderFactories invariant name, and the connection is
            // opened for the whole import.
            DbProviderFactory factory = DbProviderFactories.GetFactory(provider);
            using (DbConnection conn = factory.CreateConnection())
            {
                conn.ConnectionString = connstr;
                conn.Open();

                const string INSERT = "INSERT into ROBO311_JOB_GROUPS (prune_old_data, email_from, email_to, message_subject, message_body, attach_log_files, pager_to, pager_body, credentials, job_group) VALUES ( @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)";
                const string UPDATE = "UPDATE ROBO311_JOB_GROUPS SET prune_old_data = @p1, email_from = @p2, email_to = @p3, message_subject = @p4, message_body = @p5, attach_log_files = @p6, pager_to = @p7, pager_body = @p8, credentials = @p9 WHERE job_group = @p10";
                foreach (DbDataRecord record in GetImportGroups(conn, prefix))
                {
                    // The order matches @p1..@p10 in both statements, with job_group last, so one
                    // array serves both the INSERT and the UPDATE keyed on job_group.
                    object[] values = {
                                        GetFieldString(record, "prune_old_data"),
                                        GetFieldString(record, "email_from"),
                                        GetFieldString(record, "email_to"),
                                        GetFieldString(record, "message_subject"),
                                        GetFieldString(record, "message_body"),
                                        GetFieldBool(record, "attach_log_files"),
                                        GetFieldString(record, "pager_to"),
                                        GetFieldString(record, "pager_body"),
                                        ImportCredentials(GetFieldBytes(record, "credentials")),
                                        GetFieldString(record, "job_group"),
                                        };
                    // If the insert throws for any reason, such as a row with that job_group
                    // already existing, the same values are applied as an UPDATE instead. A
                    // failure in the UPDATE propagates.
                    try
                    {
                        ExecOnceNonQuery(INSERT, values);
                    }
                    catch (Exception exc)
                    {
                        logger.Info("Could not insert group " + values[0], exc);
                        ExecOnceNonQuery(UPDATE, values);
                    }
                }
            }
        }

        /// <summary>
        /// Copies every local ROBO311_JOB_GROUPS row into the target database, then rewrites job
        /// class names there. There is no update fallback: a failing insert propagates, while the
        /// finally still closes the local reader's connection.
        /// </summary>
        internal void ExportGroups(DbProviderFactory factory, string connstr, bool decrypt)
        {

            using (DbConnection conn = factory.CreateConnection())
            {
                conn.ConnectionString = connstr;
                conn.Open();

                using (DbCommand insert = conn.CreateCommand())
                {
                    insert.CommandText = "INSERT into ROBO311_JOB_GROUPS  (job_group, prune_old_data, email_from, email_to, message_subject, message_body, attach_log_files, pager_to, pager_body, credentials) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)";
                    // One command with parameters @p0..@p9 is reused for every row, and only the
                    // values change. All start as String, then index 6 is switched to Boolean and
                    // index 9 to Binary.
                    for (int i = 0; i < 10; i++)
                    {
                        insert.Parameters.Add(insert.CreateParameter());
                        insert.Parameters[i].ParameterName = "@p" + i;
                        insert.Parameters[i].DbType = DbType.String;
                    }

                    insert.Parameters[6].DbType = DbType.Boolean;
                    insert.Parameters[9].DbType = DbType.Binary;

                    // job_group, prune_old_data, email_from, email_to, message_subject, message_body, attach_log_files, pager_to, pager_body, credentials
                    // 0          1               2           3         4                5             6                7         8           9
                    DbCommand select;
                    DbDataReader reader = ExecQuery("SELECT * FROM ROBO311_JOB_GROUPS", out select);
                    try
                    {
                        foreach (DbDataRecord record in reader)
                        {
                            insert.Parameters[0].Value = GetFieldString(record, "job_group");
                            insert.Parameters[1].Value = GetFieldString(record, "prune_old_data");
                            insert.Parameters[2].Value = GetFieldString(record, "email_from");
                            insert.Parameters[3].Value = GetFieldString(record, "email_to");
                            insert.Parameters[4].Value = GetFieldString(record, "message_subject");
                            insert.Parameters[5].Value = GetFieldString(record, "message_body");
                            SqlBoolean attach_log_file = GetFieldBool(record, "attach_log_files");
                            // A SqlBoolean cannot be passed directly to a plain Boolean parameter,
                            // so it is unwrapped to bool or DBNull.
                            if (attach_log_file.IsNull)
                                insert.Parameters[6].Value = DBNull.Value;
                            else
                                insert.Parameters[6].Value = attach_log_file.Value;
                            insert.Parameters[7].Value = GetFieldString(record, "pager_to");
                            insert.Parameters[8].Value = GetFieldString(record, "pager_body");
                            insert.Parameters[9].Value = ExportCredentials(GetFieldBytes(record, "credentials"), decrypt);

                            insert.ExecuteNonQuery();
                        }
                    }
                    finally
                    {
                        select.Connection.Close();
                    }

                    // After copying, job class names in the target database are rewritten to drop
                    // whatever version suffix followed the assembly name, so jobs bind to the
                    // current FenvaRen.
                    insert.CommandText = "UPDATE ROBO311_JOB_DETAILS SET JOB_CLASS_NAME = 'FenvaRen.Schedule.FrameWorkJob, FenvaRen' WHERE JOB_CLASS_NAME LIKE 'FenvaRen.Schedule.FrameWorkJob, %'";
                    // The LIKE pattern also matches a value that is already
                    // "FenvaRen.Schedule.FrameWorkJob, FenvaRen", which is simply rewritten to
                    // itself.
                    insert.ExecuteNonQuery();
                    insert.CommandText = "UPDATE ROBO311_JOB_DETAILS SET JOB_CLASS_NAME = 'FenvaRen.Schedule.RoboJob, FenvaRen' WHERE JOB_CLASS_NAME LIKE 'FenvaRen.Schedule.RoboJob, %'";
                    insert.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Only major 3 is handled. Minor 10 needs nothing. Minors 8 and 9 import group settings
        /// first and then jobs into the base Scheduler. Any other version throws
        /// NotImplementedException.
        /// </summary>
        public void UpdateDB(int major, int minor)
        {
            if (major == 3)
            {
                if (minor == 10)
                {
                    return;
                }
                else if (minor == 8 || minor == 9)
                {
                    log.Info("Importing Settings from previous version");
                    Import39xGroupSettings();
                    log.Info("Importing Jobs from previous scheduler");
                    Convert39xJobsTo311(Scheduler);
                    return;
                }
            }
            throw new NotImplementedException( String.Format("data import from {0}.{1} not implemented", major, minor) );
        }

        /// <summary>
        /// For each job key, looks for WorkFlow\ini\group\name.ini, applies the same key renames
        /// and writes the result under FWINIDir\group\name.ini. No exception is caught here, so one
        /// failing file stops the loop.
        /// </summary>
        private void Convert310JobsTo311(Dictionary<IJobDetail, HashSet<ITrigger>>.KeyCollection keyCollection)
        {
            foreach (IJobDetail key_detail in keyCollection)
            {
                string old_file_name = FindPrevPreferredFile(String.Format(@"WorkFlow\ini\{0}\{1}.ini", key_detail.Key.Group, key_detail.Key.Name));

                if (old_file_name != null)
                {
                    using (StreamReader source = new StreamReader(old_file_name))
                    {
                        string inifile = source.ReadToEnd();
                        inifile = inifile.Replace("min_age", "older_than");
                        inifile = inifile.Replace("max_age", "newer_than");
                        inifile = inifile.Replace("location=", "path=");

                        string new_file_name = System.IO.Path.Combine(Registry.FWINIDir, key_detail.Key.Group, key_detail.Key.Name) + ".ini";
                        using (StreamWriter target = new StreamWriter(new_file_name, false))
                        {
                            target.Write(inifile);
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Each statement runs in its own command on the caller's connection, which must already be
        /// open. Any exception is swallowed and the next statement still runs, so the caller cannot
        /// tell which ones failed.
        /// </summary>
        public static void RunBatch(System.Data.Common.DbConnection connection, string[] queries)
        {
            foreach (string query in queries)
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = query;
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
