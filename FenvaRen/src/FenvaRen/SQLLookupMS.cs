using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace FenvaRen
{
    /// <summary>
    /// SQL Server script set, keyed by SQLLookupQ. Each entry is an ordered array of statements or
    /// query texts. The create entries must run in array order, since their constraints and indexes
    /// refer to tables created earlier in the same array. CREATE_SCHEDULER311 adds a foreign key from
    /// Robo311_RUN to Robo311_JOB_DETAILS, so the tables from CREATE_QUARTZ26 must exist before it
    /// runs.
    /// </summary>
    public class SQLLookupMS : SQLLookup
    {
        /// <summary>
        /// An explicit static constructor stops the type being marked beforefieldinit. With no
        /// static field initializers here, it changes nothing else.
        /// </summary>
        static SQLLookupMS() { }
        private static SQLLookupMS _instance;
        /// <summary>
        /// The first call builds every script array; later calls return that same instance, so the
        /// table is filled only once.
        /// </summary>
        public static SQLLookupMS getInstance() {
            if (_instance == null) _instance = new SQLLookupMS();
            return _instance;
        }

        /// <summary>
        /// Only the private constructor writes to this table, so its contents are fixed once
        /// getInstance has returned.
        /// </summary>
        Dictionary<SQLLookupQ, String[]> table = new Dictionary<SQLLookupQ, String[]>();

        /// <summary>
        /// Returns the stored array itself, not a copy, so a caller that overwrites an element
        /// changes that script for every later user of the shared instance. An unknown key throws a
        /// plain Exception naming the key, not KeyNotFoundException.
        /// </summary>
        public String[] Get(SQLLookupQ key)
        {
            if(table.ContainsKey(key))
            {
                return table[key];
            }
            else
            throw new Exception("Key \"" + key + "\" was not found in SQLLookupMS");
        }

        /// <summary>
        /// For entries that hold a single statement, such as GET_CONFIG_DBVERSION or SELECT_TIMESTAMP. Any further
        /// elements of a multi-statement entry are ignored. Every entry here has at least one
        /// element, so index 0 always exists.
        /// </summary>
        public String GetFirst(SQLLookupQ key)
        {
            return Get(key)[0];
        }
        #region Query_Scripts
       
        /* PLEASE ENSURE THAT YOU DO NOT BREAK '03.xx.xx versions. If you need to change something
         * for the intial setup db script (like custom_template_settings edit) it has to be added 
         * as NEW script not an update of existing.
         * */
        private SQLLookupMS() {
            // Migrate from Robo321 to Robo322
            table[SQLLookupQ.CREATE_DBVERS] = new String[] { 
                @"CREATE TABLE [config]( [key] NVARCHAR(64) NOT NULL PRIMARY KEY, [value] NTEXT );",
                @"INSERT INTO [config] VALUES ('dbversion', '03.11.00');"
            };

           // This UPDATE raises no error when the 'dbversion' row is missing; it simply affects
           // zero rows. It relies on the config table and row created by CREATE_DBVERS, and
           // writes the same value that script inserts.
           table[SQLLookupQ.UPDATE_DBVERS] = new String[] { 
                @"UPDATE [config] set [value] = '03.11.00' where [key] = 'dbversion'"
            };


            // Migrate from Robo322 to Robo323
            table[SQLLookupQ.UPDATE_QUARTZ25TO26] = new String[] { 
                @"alter table [Robo310_SIMPROP_TRIGGERS] ADD [TIME_ZONE_ID] NVARCHAR(80)"
            };

            // Full create script for 3.2.1
            table[SQLLookupQ.CREATE_QUARTZ26] = new String[] { 
                // Quartz #1
                @"CREATE TABLE [Robo311_CALENDARS] (
                            [SCHED_NAME] [NVARCHAR] (100)  NOT NULL ,
                            [CALENDAR_NAME] [NVARCHAR] (200)  NOT NULL ,
                            [CALENDAR] [IMAGE] NOT NULL
                        )",

                        @"CREATE TABLE [Robo311_CRON_TRIGGERS] (
                            [SCHED_NAME] [NVARCHAR] (100)  NOT NULL ,
                            [TRIGGER_NAME] [NVARCHAR] (150)  NOT NULL ,
                            [TRIGGER_GROUP] [NVARCHAR] (150)  NOT NULL ,
                            [CRON_EXPRESSION] [NVARCHAR] (120)  NOT NULL ,
                            [TIME_ZONE_ID] [NVARCHAR] (80) 
                        )",

                        @"CREATE TABLE [Robo311_FIRED_TRIGGERS] (
                            [SCHED_NAME] [NVARCHAR] (100)  NOT NULL ,
                            [ENTRY_ID] [NVARCHAR] (95)  NOT NULL ,
                            [TRIGGER_NAME] [NVARCHAR] (150)  NOT NULL ,
                            [TRIGGER_GROUP] [NVARCHAR] (150)  NOT NULL ,
                            [INSTANCE_NAME] [NVARCHAR] (200)  NOT NULL ,
                            [FIRED_TIME] [BIGINT] NOT NULL ,
                            [SCHED_TIME] [BIGINT] NOT NULL ,
                            [PRIORITY] [INTEGER] NOT NULL ,
                            [STATE] [NVARCHAR] (16)  NOT NULL,
                            [JOB_NAME] [NVARCHAR] (150)  NULL ,
                            [JOB_GROUP] [NVARCHAR] (150)  NULL ,
                            [IS_NONCONCURRENT] BIT  NULL ,
                            [REQUESTS_RECOVERY] BIT  NULL
                        )",

                        @"CREATE TABLE [Robo311_PAUSED_TRIGGER_GRPS] (
                          [SCHED_NAME] [NVARCHAR] (100)  NOT NULL ,
                          [TRIGGER_GROUP] [NVARCHAR] (150)  NOT NULL 
                        )",

                        @"CREATE TABLE [Robo311_SCHEDULER_STATE] (
                          [SCHED_NAME] [NVARCHAR] (100)  NOT NULL ,
                          [INSTANCE_NAME] [NVARCHAR] (200)  NOT NULL ,
                          [LAST_CHECKIN_TIME] [BIGINT] NOT NULL ,
                          [CHECKIN_INTERVAL] [BIGINT] NOT NULL
                        )",

                        @"CREATE TABLE [Robo311_LOCKS] (
                          [SCHED_NAME] [NVARCHAR] (100)  NOT NULL ,
                          [LOCK_NAME] [NVARCHAR] (40)  NOT NULL 
                        )",

                        @"CREATE TABLE [Robo311_JOB_DETAILS] (
                          [SCHED_NAME] [NVARCHAR] (100)  NOT NULL ,
                          [JOB_NAME] [NVARCHAR] (150)  NOT NULL ,
                          [JOB_GROUP] [NVARCHAR] (150)  NOT NULL ,
                          [DESCRIPTION] [NVARCHAR] (250) NULL ,
                          [JOB_CLASS_NAME] [NVARCHAR] (250)  NOT NULL ,
                          [IS_DURABLE] BIT  NOT NULL ,
                          [IS_NONCONCURRENT] BIT  NOT NULL ,
                          [IS_UPDATE_DATA] BIT  NOT NULL ,
                          [REQUESTS_RECOVERY] BIT  NOT NULL ,
                          [JOB_DATA] [IMAGE] NULL
                        )",

                        @"CREATE TABLE [Robo311_SIMPLE_TRIGGERS] (
                          [SCHED_NAME] [NVARCHAR] (100)  NOT NULL ,
                          [TRIGGER_NAME] [NVARCHAR] (150)  NOT NULL ,
                          [TRIGGER_GROUP] [NVARCHAR] (150)  NOT NULL ,
                          [REPEAT_COUNT] [INTEGER] NOT NULL ,
                          [REPEAT_INTERVAL] [BIGINT] NOT NULL ,
                          [TIMES_TRIGGERED] [INTEGER] NOT NULL
                        )",

                        @"CREATE TABLE [Robo311_SIMPROP_TRIGGERS] (
                          [SCHED_NAME] [NVARCHAR] (100)  NOT NULL ,
                          [TRIGGER_NAME] [NVARCHAR] (150)  NOT NULL ,
                          [TRIGGER_GROUP] [NVARCHAR] (150)  NOT NULL ,
                          [STR_PROP_1] [NVARCHAR] (512) NULL,
                          [STR_PROP_2] [NVARCHAR] (512) NULL,
                          [STR_PROP_3] [NVARCHAR] (512) NULL,
                          [INT_PROP_1] [INT] NULL,
                          [INT_PROP_2] [INT] NULL,
                          [LONG_PROP_1] [BIGINT] NULL,
                          [LONG_PROP_2] [BIGINT] NULL,
                          [DEC_PROP_1] [NUMERIC] (13,4) NULL,
                          [DEC_PROP_2] [NUMERIC] (13,4) NULL,
                          [BOOL_PROP_1] BIT NULL,
                          [BOOL_PROP_2] BIT NULL,
                          [TIME_ZONE_ID] [NVARCHAR] (80) NULL
                        )",

                        @"CREATE TABLE [Robo311_BLOB_TRIGGERS] (
                          [SCHED_NAME] [NVARCHAR] (100)  NOT NULL ,
                          [TRIGGER_NAME] [NVARCHAR] (150)  NOT NULL ,
                          [TRIGGER_GROUP] [NVARCHAR] (150)  NOT NULL ,
                          [BLOB_DATA] [IMAGE] NULL
                        )",

                        @"CREATE TABLE [Robo311_TRIGGERS] (
                          [SCHED_NAME] [NVARCHAR] (100)  NOT NULL ,
                          [TRIGGER_NAME] [NVARCHAR] (150)  NOT NULL ,
                          [TRIGGER_GROUP] [NVARCHAR] (150)  NOT NULL ,
                          [JOB_NAME] [NVARCHAR] (150)  NOT NULL ,
                          [JOB_GROUP] [NVARCHAR] (150)  NOT NULL ,
                          [DESCRIPTION] [NVARCHAR] (250) NULL ,
                          [NEXT_FIRE_TIME] [BIGINT] NULL ,
                          [PREV_FIRE_TIME] [BIGINT] NULL ,
                          [PRIORITY] [INTEGER] NULL ,
                          [TRIGGER_STATE] [NVARCHAR] (16)  NOT NULL ,
                          [TRIGGER_TYPE] [NVARCHAR] (8)  NOT NULL ,
                          [START_TIME] [BIGINT] NOT NULL ,
                          [END_TIME] [BIGINT] NULL ,
                          [CALENDAR_NAME] [NVARCHAR] (200)  NULL ,
                          [MISFIRE_INSTR] [INTEGER] NULL ,
                          [JOB_DATA] [IMAGE] NULL
                        )",

                        @"ALTER TABLE [Robo311_CALENDARS]  ADD
                        CONSTRAINT [PK_ROBO311_CALENDARS] PRIMARY KEY 
                        (
                          [SCHED_NAME],
                          [CALENDAR_NAME]
                        ) ",

                        @"ALTER TABLE [Robo311_CRON_TRIGGERS] ADD
                          CONSTRAINT [PK_ROBO311_CRON_TRIGGERS] PRIMARY KEY 
                          (
                            [SCHED_NAME],
                            [TRIGGER_NAME],
                            [TRIGGER_GROUP]
                          )",

                        @"ALTER TABLE [Robo311_FIRED_TRIGGERS] ADD
                          CONSTRAINT [PK_ROBO311_FIRED_TRIGGERS] PRIMARY KEY 
                          (
                            [SCHED_NAME],
                            [ENTRY_ID]
                          ) ",

                        @"ALTER TABLE [Robo311_PAUSED_TRIGGER_GRPS] ADD
                            CONSTRAINT [PK_ROBO311_PAUSED_TRIGGER_GRPS] PRIMARY KEY 
                            (
                            [SCHED_NAME],
                            [TRIGGER_GROUP]
                            )",

                        @"ALTER TABLE [Robo311_SCHEDULER_STATE] ADD
                            CONSTRAINT [PK_ROBO311_SCHEDULER_STATE] PRIMARY KEY 
                            (
                            [SCHED_NAME],
                            [INSTANCE_NAME]
                            )",

                        @"ALTER TABLE [Robo311_LOCKS] ADD
                          CONSTRAINT [PK_ROBO311_LOCKS] PRIMARY KEY 
                          (
                            [SCHED_NAME],
                            [LOCK_NAME]
                          )",

                        @"ALTER TABLE [Robo311_JOB_DETAILS] ADD
                          CONSTRAINT [PK_ROBO311_JOB_DETAILS] PRIMARY KEY 
                          (
                            [SCHED_NAME],
                            [JOB_NAME],
                            [JOB_GROUP]
                          )",

                        @"ALTER TABLE [Robo311_SIMPLE_TRIGGERS] ADD
                          CONSTRAINT [PK_ROBO311_SIMPLE_TRIGGERS] PRIMARY KEY 
                          (
                            [SCHED_NAME],
                            [TRIGGER_NAME],
                            [TRIGGER_GROUP]
                          )",

                        @"ALTER TABLE [Robo311_SIMPROP_TRIGGERS] ADD
                          CONSTRAINT [PK_ROBO311_SIMPROP_TRIGGERS] PRIMARY KEY 
                          (
                            [SCHED_NAME],
                            [TRIGGER_NAME],
                            [TRIGGER_GROUP]
                          )",

                        @"ALTER TABLE [Robo311_TRIGGERS] ADD
                          CONSTRAINT [PK_ROBO311_TRIGGERS] PRIMARY KEY 
                          (
                            [SCHED_NAME],
                            [TRIGGER_NAME],
                            [TRIGGER_GROUP]
                          )",

                        @"ALTER TABLE [Robo311_CRON_TRIGGERS] ADD
                          CONSTRAINT [FK_ROBO311_CRON_TRIGGERS_ROBO311_TRIGGERS] FOREIGN KEY
                          (
                            [SCHED_NAME],
                            [TRIGGER_NAME],
                            [TRIGGER_GROUP]
                          ) REFERENCES [Robo311_TRIGGERS] (
                            [SCHED_NAME],
                            [TRIGGER_NAME],
                            [TRIGGER_GROUP]
                          ) ON DELETE CASCADE ON UPDATE CASCADE",

                        @"ALTER TABLE [Robo311_SIMPLE_TRIGGERS] ADD
                          CONSTRAINT [FK_ROBO311_SIMPLE_TRIGGERS_ROBO311_TRIGGERS] FOREIGN KEY
                          (
                            [SCHED_NAME],
                            [TRIGGER_NAME],
                            [TRIGGER_GROUP]
                          ) REFERENCES [Robo311_TRIGGERS] (
                            [SCHED_NAME],
                            [TRIGGER_NAME],
                            [TRIGGER_GROUP]
                          ) ON DELETE CASCADE ON UPDATE CASCADE",

                        @"ALTER TABLE [Robo311_SIMPROP_TRIGGERS] ADD
                          CONSTRAINT [FK_ROBO311_SIMPROP_TRIGGERS_ROBO311_TRIGGERS] FOREIGN KEY
                          (
	                        [SCHED_NAME],
                            [TRIGGER_NAME],
                            [TRIGGER_GROUP]
                          ) REFERENCES [Robo311_TRIGGERS] (
                            [SCHED_NAME],
                            [TRIGGER_NAME],
                            [TRIGGER_GROUP]
                          ) ON DELETE CASCADE ON UPDATE CASCADE",

                        @"ALTER TABLE [Robo311_TRIGGERS] ADD
                          CONSTRAINT [FK_ROBO311_TRIGGERS_ROBO311_JOB_DETAILS] FOREIGN KEY
                          (
                            [SCHED_NAME],
                            [JOB_NAME],
                            [JOB_GROUP]
                          ) REFERENCES [Robo311_JOB_DETAILS] (
                            [SCHED_NAME],
                            [JOB_NAME],
                            [JOB_GROUP]
                          ) ON DELETE CASCADE ON UPDATE CASCADE",

                        @"CREATE INDEX IDX_ROBO311_T_J ON Robo311_TRIGGERS(SCHED_NAME,JOB_NAME,JOB_GROUP)",
                        @"CREATE INDEX IDX_ROBO311_T_JG ON Robo311_TRIGGERS(SCHED_NAME,JOB_GROUP)",
                        @"CREATE INDEX IDX_ROBO311_T_C ON Robo311_TRIGGERS(SCHED_NAME,CALENDAR_NAME)",
                        @"CREATE INDEX IDX_ROBO311_T_G ON Robo311_TRIGGERS(SCHED_NAME,TRIGGER_GROUP)",
                        @"CREATE INDEX IDX_ROBO311_T_STATE ON Robo311_TRIGGERS(SCHED_NAME,TRIGGER_STATE)",
                        @"CREATE INDEX IDX_ROBO311_T_N_STATE ON Robo311_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP,TRIGGER_STATE)",
                        @"CREATE INDEX IDX_ROBO311_T_N_G_STATE ON Robo311_TRIGGERS(SCHED_NAME,TRIGGER_GROUP,TRIGGER_STATE)",
                        @"CREATE INDEX IDX_ROBO311_T_NEXT_FIRE_TIME ON Robo311_TRIGGERS(SCHED_NAME,NEXT_FIRE_TIME)",
                        @"CREATE INDEX IDX_ROBO311_T_NFT_ST ON Robo311_TRIGGERS(SCHED_NAME,TRIGGER_STATE,NEXT_FIRE_TIME)",
                        @"CREATE INDEX IDX_ROBO311_T_NFT_MISFIRE ON Robo311_TRIGGERS(SCHED_NAME,MISFIRE_INSTR,NEXT_FIRE_TIME)",
                        @"CREATE INDEX IDX_ROBO311_T_NFT_ST_MISFIRE ON Robo311_TRIGGERS(SCHED_NAME,MISFIRE_INSTR,NEXT_FIRE_TIME,TRIGGER_STATE)",
                        @"CREATE INDEX IDX_ROBO311_T_NFT_ST_MISFIRE_GRP ON Robo311_TRIGGERS(SCHED_NAME,MISFIRE_INSTR,NEXT_FIRE_TIME,TRIGGER_GROUP,TRIGGER_STATE)",

                        @"CREATE INDEX IDX_ROBO311_FT_TRIG_INST_NAME ON Robo311_FIRED_TRIGGERS(SCHED_NAME,INSTANCE_NAME)",
                        @"CREATE INDEX IDX_ROBO311_FT_INST_JOB_REQ_RCVRY ON Robo311_FIRED_TRIGGERS(SCHED_NAME,INSTANCE_NAME,REQUESTS_RECOVERY)",
                        @"CREATE INDEX IDX_ROBO311_FT_J_G ON Robo311_FIRED_TRIGGERS(SCHED_NAME,JOB_NAME,JOB_GROUP)",
                        @"CREATE INDEX IDX_ROBO311_FT_JG ON Robo311_FIRED_TRIGGERS(SCHED_NAME,JOB_GROUP)",
                        @"CREATE INDEX IDX_ROBO311_FT_T_G ON Robo311_FIRED_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)",
                        @"CREATE INDEX IDX_ROBO311_FT_TG ON Robo311_FIRED_TRIGGERS(SCHED_NAME,TRIGGER_GROUP)"   
            };
            
            // Full create script for 3.2.2
            table[SQLLookupQ.CREATE_SCHEDULER311] = new String[] 
            { 
                @"CREATE TABLE Robo311_RUN (
	                        [ID] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	                        [SCHED_NAME] [nvarchar](100) NOT NULL,
	                        [JOB_NAME] [nvarchar](150) NOT NULL,
	                        [JOB_GROUP] [nvarchar](150) NOT NULL,
	                        [TRIGGER_NAME] [nvarchar](150) NOT NULL,
	                        [TRIGGER_GROUP] [nvarchar](150) NOT NULL,
	                        [Tag] [nvarchar](260) NULL,
	                        [due] [datetime] NULL,
	                        [started] [datetime] NULL,
	                        [ended] [datetime] NULL,
	                        [result] [int] NOT NULL default 0,
                            [ProcID] [int] NULL,
                            [stamp] [datetime] NULL);",

            
                    @"CREATE TABLE Robo311_JOB_GROUPS(
                            job_group NVARCHAR(50) NOT NULL PRIMARY KEY,
                            prune_old_data NVARCHAR(50) NULL,
                            email_from NVARCHAR(50) NULL,
                            email_to NVARCHAR(255) NULL,
                            message_subject NVARCHAR(50) NULL,
                            message_body NVARCHAR(2000) NULL,
                            attach_log_files BIT NULL,
                            pager_to NVARCHAR(255) NULL,
                            pager_body NVARCHAR(2000) NULL,
                            credentials VARBINARY(512) NULL);",

            
                    @"CREATE TABLE [Robo311_dashboard](
	                        ID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
	                        run INT NULL,
	                        service NVARCHAR(261) NULL,
	                        message NVARCHAR(4000) NOT NULL,
	                        status NVARCHAR(8) NULL,
	                        stamp DATETIME NOT NULL DEFAULT GetDate());",
                
                    @"CREATE TABLE [Robo311_file_tracking](
	                        [run] [int] NOT NULL,
	                        [source_site] [nvarchar](260) NULL,
	                        [source_file] [nvarchar](260) NOT NULL,
	                        [source_file_size] [bigint] NULL,
	                        [source_file_modified] [nchar](25) NULL,
	                        [target_file] [nvarchar](260) NULL,
	                        [target_site] [nvarchar](260) NULL,
	                        [step_name] [nvarchar](50) NOT NULL,
	                        [step_details] [nvarchar](300) NULL,
	                        [result] [int] NOT NULL,
	                        [stamp] [datetime] NOT NULL);",
            
                    @"ALTER TABLE [Robo311_file_tracking] ADD CONSTRAINT [DF_file_tracking_stamp]  DEFAULT (getdate()) FOR [stamp];",
                    
                    @"ALTER TABLE [Robo311_file_tracking] ADD CONSTRAINT [FK_Robo311_tracking_run] FOREIGN KEY([RUN]) REFERENCES [Robo311_RUN]([ID]) ON DELETE CASCADE ON UPDATE CASCADE;",
                    
                    @"ALTER TABLE [Robo311_dashboard] ADD CONSTRAINT FK_Robo311_dashboard_run FOREIGN KEY([run]) REFERENCES Robo311_RUN ([ID]) ON DELETE CASCADE ON UPDATE CASCADE;",

                    @"ALTER TABLE [Robo311_RUN] ADD CONSTRAINT [FK_Robo311_run_job] FOREIGN KEY([SCHED_NAME], [JOB_NAME], [JOB_GROUP]) REFERENCES [Robo311_JOB_DETAILS] ([SCHED_NAME], [JOB_NAME], [JOB_GROUP]) ON DELETE CASCADE ON UPDATE CASCADE;",
                    
                    @"CREATE NONCLUSTERED INDEX [idx_dashboard_run_status] ON [ROBO311_dashboard] ([run],[status])",

                    @"CREATE INDEX [IDX_ROBO311_file_tracking_run] ON [ROBO311_file_tracking] ([run])",

                    @"CREATE INDEX [IDX_ROBO311_RUN_NAME_GROUP] ON [ROBO311_RUN] ([JOB_NAME], [JOB_GROUP], [ID], [started], [ended], [result])",

                    @"INSERT INTO [Robo311_JOB_GROUPS] (job_group, prune_old_data, email_from, email_to, message_subject, message_body, attach_log_files) values ('Default', '-12 months', '', '', '%job_name & "" failed at "" & %step_name', '%job_name & "" failed at "" & %step_name & %crlf & %error_string &  %crlf & %job_details', 1);"

            };

            // SQL for getting DB version
            table[SQLLookupQ.GET_CONFIG_DBVERSION] = new String[] { 
                "SELECT value from config where [key] = 'dbversion'"
            };

            // Select orig DB for migration
            table[SQLLookupQ.GET_CONFIG_ORIGDB] = new String[] { 
                @"SELECT value from config where [key] = 'origdb'"
            };

            // Delete orig DB for migration
            table[SQLLookupQ.CLEAR_CONFIG_ORIGDB] = new String[] { 
                @"DELETE from config where [key] = 'origdb'"
            };

            // A single-row, single-column query returning the database server's clock. Values
            // compared against it reflect the server's time, not the client machine's.
            table[SQLLookupQ.SELECT_TIMESTAMP] = new String[] { 
                @"SELECT GETDATE()"
            };

            // A bare expression, not a statement. It cannot be executed on its own and is meant to
            // be embedded in other SQL text.
            table[SQLLookupQ.TIMESTAMP_FUNCTION] = new String[] { 
                @"GetDate()"
            };

            // Format string: {0} is the job name and {1} the job group. Both already sit inside
            // quotes, so callers pass the values unquoted, apostrophes doubled. Only runs for
            // scheduler 'RoboScheduler0311' that have a start time are returned, at most the 100
            // most recent by start.
            table[SQLLookupQ.SELECT_JOBHISTORY_FORMAT] = new String[] { 
                @"SELECT TOP 100 started, ended, result FROM Robo311_RUN WHERE SCHED_NAME = 'RoboScheduler0311' AND JOB_NAME = '{0}' AND JOB_GROUP = '{1}' AND started is not null ORDER BY started DESC "
            };

            // One row per job whose JOB_CLASS_NAME is exactly 'FenvaRen.Schedule.FrameWorkJob,
            // FenvaRen'. A job's latest run is the highest run ID for its name and group, not
            // the latest start time, and SCHED_NAME does not limit it. NextTime never holds a
            // time: it is 'Running' while that run has no end, else empty. A run that exists but
            // has not started also shows 'Running', since only ended is checked. LastTime is
            // 'Never' for a job with no run. Otherwise it is the start time cast to NVARCHAR,
            // which defaults to 30 characters and uses the server's default datetime style. The
            // message comes from the newest dashboard row with a non-null status for that run.
            // Status uses that dashboard status only while the run is unfinished. A job that never
            // ran, or whose latest run has result 0, shows 'Good'. Any other result shows 'Bad'.
            table[SQLLookupQ.DEFAULT_PAGE_GET_JOBS] = new String[] { 
                 @"select job.job_name as Name, job.JOB_GROUP as GroupName,
CASE WHEN run.id IS NOT NULL AND run.ended IS NULL THEN 'Running' ELSE '' END as NextTime,
CASE WHEN run.id IS NOT NULL AND run.ended IS NULL THEN 'Running' 
     WHEN run.id IS NOT NULL THEN CAST(run.started as NVARCHAR) ELSE 'Never' END as LastTime,
dash.message as message,
CASE WHEN run.ended IS Null and dash.status Is Not NULL THEN dash.status
     WHEN run.result = 0 THEN 'Good' 
  	 WHEN run.result IS NULL THEN 'Good' 
	 ELSE 'Bad'
END as status
from Robo311_job_details job 
left join (select job_name, job_group, max(id) as id from ROBO311_RUN group by job_name, job_group) run_join on (run_join.JOB_NAME = job.JOB_NAME and run_join.JOB_GROUP = job.JOB_GROUP)
left join ROBO311_RUN run on run.id = run_join.id
left join (select run, max(id) as id from ROBO311_dashboard WHERE status is not null group by run) dash_join on dash_join.run = run.ID
left join ROBO311_dashboard dash on dash.id = dash_join.id
where job.JOB_CLASS_NAME = 'FenvaRen.Schedule.FrameWorkJob, FenvaRen' order by job.job_group, job.job_name"
            };

            // Lists every run of one job; @p1 is the job name and @p2 the job group, and
            // SCHED_NAME is not checked. Runs are ordered by newest start first, with ties broken
            // by the higher ID. SQL Server sorts NULL lowest, so runs with no start time come
            // last. The message comes from each run's newest dashboard row whatever its status,
            // unlike DEFAULT_PAGE_GET_JOBS, which skips rows with a null status. Duration counts second
            // boundaries crossed: a start at 10:00:00.900 and an end at 10:00:01.100 give '1
            // seconds' for 0.2 s elapsed. If ended is set but started is null, Duration is NULL.
            table[SQLLookupQ.LISTRUNS_PAGE_GET_RUNS] = new String[] { 
                @"SELECT r.ID AS [id],
r.started AS [Started], 
CASE 
    WHEN r.ended IS NULL THEN 'Running' 
    ELSE CAST(DATEDIFF(ss , r.[started] , r.ended) AS nvarchar(50)) + ' seconds' 
END AS [Duration], 
dm.message AS [Message], 
r.result as [Result]
FROM ROBO311_RUN AS r 
LEFT OUTER JOIN 
(SELECT d.run, d.message, d.status FROM ROBO311_dashboard AS d INNER JOIN (SELECT run, MAX(ID) AS [id] FROM ROBO311_dashboard GROUP BY run) AS 
    drs ON drs.run = d.run AND drs.id = d.ID) AS dm ON dm.run = r.ID WHERE (r.JOB_NAME = @p1) AND (r.JOB_GROUP = @p2) ORDER BY r.started DESC, r.id DESC"
            };

}
        #endregion Query_Scripts
    }
}
