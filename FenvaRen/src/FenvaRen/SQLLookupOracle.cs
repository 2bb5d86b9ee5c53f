/*
 * Supplies Oracle SQL text for SQLLookupQ keys from a dictionary that the private constructor
 * fills once and getInstance shares. Each key maps to an array holding one of four things: a
 * single statement, a statement with composite-format or bind placeholders, a bare expression, or
 * a batch of schema statements. Get returns the array and GetFirst its first element, while an
 * unknown key throws. The CREATE_SCHEDULER311 batch adds a foreign key to Robo311_JOB_DETAILS, so
 * the CREATE_QUARTZ26 batch must have run first. The query entries read the run and dashboard
 * tables to report each job's latest state and its run history.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenvaRen
{
    /// <summary>
    /// Lookup for the Oracle dialect; the constructor is private, so getInstance is the only way to
    /// obtain one.
    /// </summary>
    public class SQLLookupOracle : SQLLookup
    {
        /// <summary>
        /// Shared object, null until the first getInstance call creates it.
        /// </summary>
        private static SQLLookupOracle _instance;
        /// <summary>
        /// Per-key statement arrays, written only by the constructor and then read through Get,
        /// which hands out the stored arrays themselves.
        /// </summary>
        private Dictionary<SQLLookupQ, string[]> table = new Dictionary<SQLLookupQ, string[]>();

        /// <summary>
        /// Adds every entry with the indexer, so assigning a key twice keeps only the last array;
        /// within each array a table is created before any statement in that array that references
        /// it. In the CREATE_SCHEDULER311 batch, run IDs come from an identity column that inserts
        /// cannot supply, and result defaults to 0. Its cascading foreign keys chain deletes:
        /// removing a Robo311_JOB_DETAILS row removes its Robo311_RUN rows, which removes their
        /// dashboard and file-tracking rows. That batch also inserts a 'Default' job group whose
        /// message texts contain double quotes written as "" in the verbatim string.
        /// </summary>
        private SQLLookupOracle()
        {
            // Creates the config key/value table and seeds its dbversion row in one batch, so the
            // INSERT must follow the CREATE. UPDATE_DBVERS writes the same literal; the two must
            // change together, or a newly created database and an updated one would report
            // different values through GET_CONFIG_DBVERSION.
            table[SQLLookupQ.CREATE_DBVERS] = new string[] { "CREATE TABLE config( key VARCHAR2(64) NOT NULL PRIMARY KEY, value LONG )",
                                      "INSERT INTO config VALUES ('dbversion', '03.11.00')" };
            // Rewrites the existing dbversion row; on a database without that row the UPDATE
            // changes nothing rather than failing.
            table[SQLLookupQ.UPDATE_DBVERS] = new string[] { "UPDATE config set value = '03.11.00' where key = 'dbversion'" };
            // Adds a nullable TIME_ZONE_ID column, the same column Robo311_simprop_triggers is
            // created with, but on the Robo310_ prefixed table rather than on any Robo311_ table
            // built below.
            table[SQLLookupQ.UPDATE_QUARTZ25TO26] = new string[] { "alter table Robo310_SIMPROP_TRIGGERS add TIME_ZONE_ID VARCHAR2(80)" };


            // Creates the scheduler store in dependency order. Job details come first, then
            // triggers, whose foreign key points at job details, then the simple, cron, simprop
            // and blob trigger tables, whose foreign keys point at triggers; moving a child above
            // its parent makes its CREATE fail. Every primary key starts with SCHED_NAME, so equal
            // job or trigger names may exist once per scheduler name. The index statements come
            // last because each needs its table to exist.
            table[SQLLookupQ.CREATE_QUARTZ26] = new string[] {

                            @"CREATE TABLE Robo311_job_details
                              (
                                SCHED_NAME VARCHAR2(120) NOT NULL,
                                JOB_NAME  VARCHAR2(200) NOT NULL,
                                JOB_GROUP VARCHAR2(200) NOT NULL,
                                DESCRIPTION VARCHAR2(250) NULL,
                                JOB_CLASS_NAME   VARCHAR2(250) NOT NULL, 
                                IS_DURABLE VARCHAR2(1) NOT NULL,
                                IS_NONCONCURRENT VARCHAR2(1) NOT NULL,
                                IS_UPDATE_DATA VARCHAR2(1) NOT NULL,
                                REQUESTS_RECOVERY VARCHAR2(1) NOT NULL,
                                JOB_DATA BLOB NULL,
                                CONSTRAINT Robo311_JOB_DETAILS_PK PRIMARY KEY (SCHED_NAME,JOB_NAME,JOB_GROUP)
                            )",

                            @"CREATE TABLE Robo311_triggers
                              (
                                SCHED_NAME VARCHAR2(120) NOT NULL,
                                TRIGGER_NAME VARCHAR2(200) NOT NULL,
                                TRIGGER_GROUP VARCHAR2(200) NOT NULL,
                                JOB_NAME  VARCHAR2(200) NOT NULL, 
                                JOB_GROUP VARCHAR2(200) NOT NULL,
                                DESCRIPTION VARCHAR2(250) NULL,
                                NEXT_FIRE_TIME NUMBER(19) NULL,
                                PREV_FIRE_TIME NUMBER(19) NULL,
                                PRIORITY NUMBER(13) NULL,
                                TRIGGER_STATE VARCHAR2(16) NOT NULL,
                                TRIGGER_TYPE VARCHAR2(8) NOT NULL,
                                START_TIME NUMBER(19) NOT NULL,
                                END_TIME NUMBER(19) NULL,
                                CALENDAR_NAME VARCHAR2(200) NULL,
                                MISFIRE_INSTR NUMBER(2) NULL,
                                JOB_DATA BLOB NULL,
                                CONSTRAINT Robo311_TRIGGERS_PK PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP),
                                CONSTRAINT Robo311_TRIGGER_TO_JOBS_FK FOREIGN KEY (SCHED_NAME,JOB_NAME,JOB_GROUP) 
                                  REFERENCES Robo311_JOB_DETAILS(SCHED_NAME,JOB_NAME,JOB_GROUP) 
                            )",

                            @"CREATE TABLE Robo311_simple_triggers
                              (
                                SCHED_NAME VARCHAR2(120) NOT NULL,
                                TRIGGER_NAME VARCHAR2(200) NOT NULL,
                                TRIGGER_GROUP VARCHAR2(200) NOT NULL,
                                REPEAT_COUNT NUMBER(7) NOT NULL,
                                REPEAT_INTERVAL NUMBER(12) NOT NULL,
                                TIMES_TRIGGERED NUMBER(10) NOT NULL,
                                CONSTRAINT Robo311_SIMPLE_TRIG_PK PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP),
                                CONSTRAINT Robo311_SIMPLE_TRIG_TO_TRIG_FK FOREIGN KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP) 
	                            REFERENCES Robo311_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)
                            )",

                            @"CREATE TABLE Robo311_cron_triggers
                              (
                                SCHED_NAME VARCHAR2(120) NOT NULL,
                                TRIGGER_NAME VARCHAR2(200) NOT NULL,
                                TRIGGER_GROUP VARCHAR2(200) NOT NULL,
                                CRON_EXPRESSION VARCHAR2(120) NOT NULL,
                                TIME_ZONE_ID VARCHAR2(80),
                                CONSTRAINT Robo311_CRON_TRIG_PK PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP),
                                CONSTRAINT Robo311_CRON_TRIG_TO_TRIG_FK FOREIGN KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP) 
                                  REFERENCES Robo311_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)
                            )",

                            @"CREATE TABLE Robo311_simprop_triggers
                              (          
                                SCHED_NAME VARCHAR2(120) NOT NULL,
                                TRIGGER_NAME VARCHAR2(200) NOT NULL,
                                TRIGGER_GROUP VARCHAR2(200) NOT NULL,
                                STR_PROP_1 VARCHAR2(512) NULL,
                                STR_PROP_2 VARCHAR2(512) NULL,
                                STR_PROP_3 VARCHAR2(512) NULL,
                                INT_PROP_1 NUMBER(10) NULL,
                                INT_PROP_2 NUMBER(10) NULL,
                                LONG_PROP_1 NUMBER(13) NULL,
                                LONG_PROP_2 NUMBER(13) NULL,
                                DEC_PROP_1 NUMERIC(13,4) NULL,
                                DEC_PROP_2 NUMERIC(13,4) NULL,
                                BOOL_PROP_1 VARCHAR2(1) NULL,
                                BOOL_PROP_2 VARCHAR2(1) NULL,
                                TIME_ZONE_ID VARCHAR2(80) NULL,
                                CONSTRAINT Robo311_SIMPROP_TRIG_PK PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP),
                                CONSTRAINT Robo311_SIMPROP_TRIG_TO_TRIG_FK FOREIGN KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP) 
                                  REFERENCES Robo311_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)
                            )",

                            @"CREATE TABLE Robo311_blob_triggers
                              (
                                SCHED_NAME VARCHAR2(120) NOT NULL,
                                TRIGGER_NAME VARCHAR2(200) NOT NULL,
                                TRIGGER_GROUP VARCHAR2(200) NOT NULL,
                                BLOB_DATA BLOB NULL,
                                CONSTRAINT Robo311_BLOB_TRIG_PK PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP),
                                CONSTRAINT Robo311_BLOB_TRIG_TO_TRIG_FK FOREIGN KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP) 
                                    REFERENCES Robo311_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)
                            )",

                            @"CREATE TABLE Robo311_calendars
                              (
                                SCHED_NAME VARCHAR2(120) NOT NULL,
                                CALENDAR_NAME  VARCHAR2(200) NOT NULL, 
                                CALENDAR BLOB NOT NULL,
                                CONSTRAINT Robo311_CALENDARS_PK PRIMARY KEY (SCHED_NAME,CALENDAR_NAME)
                            )",

                            @"CREATE TABLE Robo311_paused_trigger_grps
                              (
                                SCHED_NAME VARCHAR2(120) NOT NULL,
                                TRIGGER_GROUP  VARCHAR2(200) NOT NULL, 
                                CONSTRAINT Robo311_PAUSED_TRIG_GRPS_PK PRIMARY KEY (SCHED_NAME,TRIGGER_GROUP)
                            )",

                            @"CREATE TABLE Robo311_fired_triggers 
                              (
                                SCHED_NAME VARCHAR2(120) NOT NULL,
                                ENTRY_ID VARCHAR2(140) NOT NULL,
                                TRIGGER_NAME VARCHAR2(200) NOT NULL,
                                TRIGGER_GROUP VARCHAR2(200) NOT NULL,
                                INSTANCE_NAME VARCHAR2(200) NOT NULL,
                                FIRED_TIME NUMBER(19) NOT NULL,
                                SCHED_TIME NUMBER(19) NOT NULL,
	                            PRIORITY NUMBER(13) NOT NULL,
                                STATE VARCHAR2(16) NOT NULL,
                                JOB_NAME VARCHAR2(200) NULL,
                                JOB_GROUP VARCHAR2(200) NULL,
                                IS_NONCONCURRENT VARCHAR2(1) NULL,
                                REQUESTS_RECOVERY VARCHAR2(1) NULL,
                                CONSTRAINT Robo311_FIRED_TRIGGER_PK PRIMARY KEY (SCHED_NAME,ENTRY_ID)
                            )",

                            @"CREATE TABLE Robo311_scheduler_state 
                              (
                                SCHED_NAME VARCHAR2(120) NOT NULL,
                                INSTANCE_NAME VARCHAR2(200) NOT NULL,
                                LAST_CHECKIN_TIME NUMBER(19) NOT NULL,
                                CHECKIN_INTERVAL NUMBER(13) NOT NULL,
                                CONSTRAINT Robo311_SCHEDULER_STATE_PK PRIMARY KEY (SCHED_NAME,INSTANCE_NAME)
                            )",

                            @"CREATE TABLE Robo311_locks
                              (
                                SCHED_NAME VARCHAR2(120) NOT NULL,
                                LOCK_NAME  VARCHAR2(40) NOT NULL, 
                                CONSTRAINT Robo311_LOCKS_PK PRIMARY KEY (SCHED_NAME,LOCK_NAME)
                            )",

                            //------ ADD INDEXES ---------
                            "create index idx_ROBO311_j_req_recovery on Robo311_job_details(SCHED_NAME,REQUESTS_RECOVERY)",
                            "create index idx_ROBO311_j_grp on Robo311_job_details(SCHED_NAME,JOB_GROUP)",

                            "create index idx_ROBO311_t_j on Robo311_triggers(SCHED_NAME,JOB_NAME,JOB_GROUP)",
                            "create index idx_ROBO311_t_jg on Robo311_triggers(SCHED_NAME,JOB_GROUP)",
                            "create index idx_ROBO311_t_c on Robo311_triggers(SCHED_NAME,CALENDAR_NAME)",
                            "create index idx_ROBO311_t_g on Robo311_triggers(SCHED_NAME,TRIGGER_GROUP)",
                            "create index idx_ROBO311_t_state on Robo311_triggers(SCHED_NAME,TRIGGER_STATE)",
                            "create index idx_ROBO311_t_n_state on Robo311_triggers(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP,TRIGGER_STATE)",
                            "create index idx_ROBO311_t_n_g_state on Robo311_triggers(SCHED_NAME,TRIGGER_GROUP,TRIGGER_STATE)",
                            "create index idx_ROBO311_t_next_fire_time on Robo311_triggers(SCHED_NAME,NEXT_FIRE_TIME)",
                            "create index idx_ROBO311_t_nft_st on Robo311_triggers(SCHED_NAME,TRIGGER_STATE,NEXT_FIRE_TIME)",
                            "create index idx_ROBO311_t_nft_misfire on Robo311_triggers(SCHED_NAME,MISFIRE_INSTR,NEXT_FIRE_TIME)",
                            "create index idx_ROBO311_t_nft_st_misfire on Robo311_triggers(SCHED_NAME,MISFIRE_INSTR,NEXT_FIRE_TIME,TRIGGER_STATE)",
                            "create index idx_ROBO311_t_nft_st_misfire_grp on Robo311_triggers(SCHED_NAME,MISFIRE_INSTR,NEXT_FIRE_TIME,TRIGGER_GROUP,TRIGGER_STATE)",

                            "create index idx_ROBO311_ft_trig_inst_name on Robo311_fired_triggers(SCHED_NAME,INSTANCE_NAME)",
                            "create index idx_ROBO311_ft_inst_job_req_rcvry on Robo311_fired_triggers(SCHED_NAME,INSTANCE_NAME,REQUESTS_RECOVERY)",
                            "create index idx_ROBO311_ft_j_g on Robo311_fired_triggers(SCHED_NAME,JOB_NAME,JOB_GROUP)",
                            "create index idx_ROBO311_ft_jg on Robo311_fired_triggers(SCHED_NAME,JOB_GROUP)",
                            "create index idx_ROBO311_ft_t_g on Robo311_fired_triggers(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)",
                            "create index idx_ROBO311_ft_tg on Robo311_fired_triggers(SCHED_NAME,TRIGGER_GROUP)"
        };

            // ------------------------ Robo311 Tables ------------------------
            table[SQLLookupQ.CREATE_SCHEDULER311] = new string[] {
                    @"CREATE TABLE Robo311_RUN (
                            ID NUMBER(10) GENERATED ALWAYS AS IDENTITY PRIMARY KEY,
                            SCHED_NAME VARCHAR2(100) NOT NULL,
                            JOB_NAME VARCHAR2(150) NOT NULL,
                            JOB_GROUP VARCHAR2(150) NOT NULL,
                            TRIGGER_NAME VARCHAR2(150) NOT NULL,
                            TRIGGER_GROUP VARCHAR2(150) NOT NULL,
                            Tag VARCHAR2(260) NULL,
                            due TIMESTAMP(3) NULL,
                            started TIMESTAMP(3) NULL,
                            ended TIMESTAMP(3) NULL,
                            result NUMBER(10) DEFAULT 0 NOT NULL,
                            ProcID NUMBER(10) NULL,
                            stamp TIMESTAMP(3) NULL)",

            @"CREATE TABLE Robo311_JOB_GROUPS (
                            job_group VARCHAR2(50) NOT NULL PRIMARY KEY,
                            prune_old_data VARCHAR2(50) NULL,
                            email_from VARCHAR2(50) NULL,
                            email_to VARCHAR2(255) NULL,
                            message_subject VARCHAR2(255) NULL,
                            message_body VARCHAR2(2000) NULL,
                            attach_log_files NUMBER(3) NULL,
                            pager_to VARCHAR2(255) NULL,
                            pager_body VARCHAR2(2000) NULL,
                            credentials RAW(512) NULL)",

                @"CREATE TABLE Robo311_dashboard (
                            ID NUMBER(10) GENERATED ALWAYS AS IDENTITY PRIMARY KEY,
                            run NUMBER(10) NULL,
                            service VARCHAR2(261) NULL,
                            message VARCHAR2(4000) NOT NULL,
                            status VARCHAR2(8) NULL,
                            stamp TIMESTAMP(3) DEFAULT SYSTIMESTAMP NOT NULL)",

                @"CREATE TABLE Robo311_file_tracking (
                            run NUMBER(10) NOT NULL,
                            source_site VARCHAR2(260) NULL,
                            source_file VARCHAR2(260) NOT NULL,
                            source_file_size NUMBER(19) NULL,
                            source_file_modified NCHAR(25) NULL,
                            target_file VARCHAR2(260) NULL,
                            target_site VARCHAR2(260) NULL,
                            step_name VARCHAR2(50) NOT NULL,
                            step_details VARCHAR2(300) NOT NULL,
                            result NUMBER(10) NOT NULL,
                            stamp TIMESTAMP(3) DEFAULT SYSTIMESTAMP NOT NULL)",

                //foreign key constraints: enable cascade delete
                "ALTER TABLE Robo311_file_tracking ADD CONSTRAINT FK_Robo311_tracking_run FOREIGN KEY(RUN) REFERENCES Robo311_RUN (ID) ON DELETE CASCADE",
                "ALTER TABLE Robo311_dashboard ADD CONSTRAINT FK_Robo311_dashboard_run FOREIGN KEY(run) REFERENCES Robo311_RUN (ID) ON DELETE CASCADE",
                "ALTER TABLE Robo311_RUN ADD CONSTRAINT FK_Robo311_run_job FOREIGN KEY(SCHED_NAME, JOB_NAME, JOB_GROUP) REFERENCES Robo311_JOB_DETAILS (SCHED_NAME, JOB_NAME, JOB_GROUP) ON DELETE CASCADE",
                "CREATE INDEX idx_dashboard_run_status ON ROBO311_dashboard(run,status)",
                "CREATE INDEX IDX_ROBO311_file_tracking_run ON ROBO311_file_tracking(run)",
                "CREATE INDEX IDX_ROBO311_RUN_NAME_GROUP ON ROBO311_RUN(JOB_NAME, JOB_GROUP, ID, started, ended, result)",

                @"INSERT INTO Robo311_JOB_GROUPS (job_group, prune_old_data, email_from, email_to, message_subject, message_body, attach_log_files) values ('Default', '-12 months', '', '', '%job_name & "" failed at "" & %step_name', '%job_name & "" failed at "" & %step_name & %crlf & %error_string &  %crlf & %job_details', 1)"
            };

            // Returns the single value column of the dbversion row, or no row when config exists
            // but was never seeded.
            table[SQLLookupQ.GET_CONFIG_DBVERSION] = new string[] { "SELECT value from config where key = 'dbversion'" };
            // No statement in this table writes an 'origdb' row; when none exists the SELECT
            // returns no rows and the DELETE removes nothing.
            table[SQLLookupQ.GET_CONFIG_ORIGDB] = new string[] { "SELECT value from config where key = 'origdb'" };
            table[SQLLookupQ.CLEAR_CONFIG_ORIGDB] = new string[] { "DELETE from config where key = 'origdb'" };
            // DUAL is Oracle's one-row table, so this yields exactly one row carrying the server's
            // current timestamp with time zone.
            table[SQLLookupQ.SELECT_TIMESTAMP] = new string[] { "SELECT SYSTIMESTAMP FROM DUAL" };
            // An expression, not a statement, so it only works when spliced into other SQL text,
            // matching the SYSTIMESTAMP column defaults in the CREATE statements.
            table[SQLLookupQ.TIMESTAMP_FUNCTION] = new string[] { "SYSTIMESTAMP" };

            // Composite-format text: {0} and {1} receive the job name and group inside
            // single-quoted literals, and the scheduler name is fixed. The inner query keeps the
            // 100 most recently started runs, skipping runs never started. The outer ORDER BY
            // restates the descending order because a subquery's ordering is not guaranteed to
            // survive into the outer result. A job with 150 started runs yields its latest 100,
            // newest first.
            table[SQLLookupQ.SELECT_JOBHISTORY_FORMAT] = new string[] {
            "SELECT * FROM (SELECT started, ended, result FROM Robo311_RUN WHERE SCHED_NAME = 'RoboScheduler0311' AND JOB_NAME = '{0}' AND JOB_GROUP = '{1}' AND started is not null ORDER BY started DESC FETCH FIRST 100 ROWS ONLY) ORDER BY started DESC "
            };

            // Lists each job whose class name matches the fixed string, joined to its newest run
            // by highest ID and to that run's newest dashboard row with a non-null status; left
            // joins keep jobs that have no run rows. While a run has no end time, NextTime and
            // LastTime both read 'Running'; otherwise NextTime is empty and LastTime is the start
            // time as text, or 'Never'. Status prefers the dashboard status of an unfinished run,
            // then maps result 0 or no run to 'Good' and anything else to 'Bad'; a finished run
            // with result 3 gives 'Bad'.
            table[SQLLookupQ.DEFAULT_PAGE_GET_JOBS] = new string[] { @"select
    job.job_name as Name,
    job.JOB_GROUP as GroupName,    
    CASE WHEN run.id IS NOT NULL AND run.ended IS NULL THEN 'Running'
        ELSE ''
        END as NextTime,    
    CASE WHEN run.id IS NOT NULL AND run.ended IS NULL THEN 'Running'
         WHEN run.id IS NOT NULL THEN CAST(run.started as VARCHAR(255))
         ELSE 'Never'
         END as LastTime,
    dash.message as message,
    CASE WHEN run.ended IS Null and dash.status Is Not NULL THEN dash.status
         WHEN run.result = 0 THEN 'Good' 
         WHEN run.result IS NULL THEN 'Good' 
         ELSE 'Bad'
        END as status
    FROM Robo311_job_details job 
    left join (select job_name, job_group, max(id) as id from ROBO311_RUN group by job_name, job_group) run_join on (run_join.JOB_NAME = job.JOB_NAME and run_join.JOB_GROUP = job.JOB_GROUP)
    left join ROBO311_RUN run on run.id = run_join.id
    left join (select run, max(id) as id from ROBO311_dashboard WHERE status is not null group by run) dash_join on dash_join.run = run.ID
    left join ROBO311_dashboard dash on dash.id = dash_join.id
    WHERE job.JOB_CLASS_NAME = 'FenvaRen.Schedule.FrameWorkJob, FenvaRen' order by job.job_group, job.job_name " };

            // Lists runs for one job, with :p1 bound to the job name and :p2 to the group, newest
            // start first and ID breaking ties; Oracle puts null start times first in descending
            // order. Message comes from each run's highest-ID dashboard row, whatever its status.
            // Subtracting the timestamps gives a day-to-second interval whose text looks like
            // +000000000 00:01:23.456000000. Characters 12 to 23 leave 00:01:23.456, and a run
            // still missing its end time shows 'Running'.
            table[SQLLookupQ.LISTRUNS_PAGE_GET_RUNS] = new string[] { @"SELECT ROBO311_RUN.ID AS id,
ROBO311_RUN.started AS Started, 
CASE 
    WHEN ROBO311_RUN.ended IS NULL THEN 'Running' 
    ELSE SUBSTR(CAST(ROBO311_RUN.ended - ROBO311_RUN.started as VARCHAR2(100)), 12, 12)
END AS Duration, 
dm.message AS Message, 
ROBO311_RUN.result as Result
FROM ROBO311_RUN  
LEFT OUTER JOIN 
(
  SELECT ROBO311_dashboard.run,
         ROBO311_dashboard.message,
         ROBO311_dashboard.status
  FROM ROBO311_dashboard
  INNER JOIN
    (SELECT run, MAX(ID) AS id FROM ROBO311_dashboard GROUP BY run) drs
    ON drs.run = ROBO311_dashboard.run AND drs.id = ROBO311_dashboard.ID
)  dm
ON dm.run = ROBO311_RUN.ID WHERE (ROBO311_RUN.JOB_NAME = :p1) AND (ROBO311_RUN.JOB_GROUP = :p2)
ORDER BY ROBO311_RUN.started DESC, ROBO311_RUN.id DESC " };


        }

        /// <summary>
        /// Creates the instance on first use without locking; concurrent first calls could each
        /// build one, but every instance holds identical entries.
        /// </summary>
        public static SQLLookupOracle getInstance()
        {
            if (_instance == null)
            {
                _instance = new SQLLookupOracle();
            }

            return _instance;
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, so a caller that changes an element changes
        /// what every later caller gets for that key.
        /// </summary>
        public string[] Get(SQLLookupQ key)
        {
            if (table.ContainsKey(key))
            {
                return table[key];
            }

            // Concatenating the enum puts its member name, or the number for an undefined value,
            // into the message.
            throw new Exception("Key \"" + key + "\" was not found in SQLLookupOracle");
        }

        /// <summary>
        /// For a single-statement key this is the statement; for a batch it is only the first one,
        /// so GetFirst(CREATE_DBVERS) gives the CREATE TABLE without the dbversion INSERT. An
        /// unknown key throws through Get.
        /// </summary>
        public string GetFirst(SQLLookupQ key)
        {
            return Get(key)[0];
        }
    }
}
