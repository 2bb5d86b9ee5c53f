/*
 * Runs parameterized SQL for a scheduler data store against SQL Server Compact, SQL Server or
 * Oracle through one ADO.NET provider factory, picked by the provider name and connection string
 * that the DataConfig base supplies. Reset copies those two settings into fields, and the lazy
 * dbProviderFactory getter then builds the factory from them through OpenOrCreateDB, which can
 * create a missing SQL CE file and test-opens a connection. Every query opens its own connection
 * in CreateCommand, binds its values as p1, p2… through AddParameter, and under Oracle first
 * passes through oracleQueryTranslator. Most execute methods retry once after a 60 or 90 second
 * sleep and then wrap the failure in an Exception carrying the query text. Generic model helpers
 * map a type to a prefixed table name and build each row by reflection through the type's public
 * static Factory method.
 */
using System;
using Microsoft.SqlServer.Server;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;    // Microsoft SQL Server specific

namespace FenvaRen
{
    /// <summary>
    /// Adds query, insert, update, delete and schema-inspection helpers to the configuration from
    /// DataConfig. It opens no long-lived connection: each call opens a connection and closes it,
    /// except ExecQuery, whose caller must close it.
    /// </summary>
    public class DataStore : DataConfig
    {
        // Database Objects
        public const string SchedulerInstance = "RoboScheduler0311";
        /// <summary>
        /// DbName puts this prefix before every model table name, so a SchedulerJob model maps to
        /// ROBO311_Job.
        /// </summary>
        public const string SchedulerPrefix = "ROBO311_";
        /// <summary>
        /// Per-instance logger. The static OpenOrCreateDB can't reach this field, so it asks
        /// LogManager for a DataStore logger itself.
        /// </summary>
        protected readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(DataStore));
        #region base members

        /// <summary>
        /// Filled by Reset from the configured ProviderName and ConnectionString. The factory
        /// getter and CreateCommand read these copies, not the live configuration.
        /// </summary>
        string strProviderName;
        string strConnectionString;
        DbProviderFactory _dbProviderFactory;

        /// <summary>
        /// Built on first use, not in the constructor, so a store can be constructed while the
        /// database is unreachable and connection errors surface at the first query.
        /// </summary>
        protected DbProviderFactory dbProviderFactory
        {
            get
            {
                // If OpenOrCreateDB throws, the field stays null, so the next access tries to open
                // or create the database again.
                if (_dbProviderFactory == null)
                {
                    _dbProviderFactory = OpenOrCreateDB(strProviderName, strConnectionString, DataDir);
                }
                return _dbProviderFactory;
            }
        }
        #endregion 

        /// <summary>
        /// Uses a config manager for the admin scope, then chains to the main constructor.
        /// </summary>
        public DataStore(string ExeName) : this(new RoboConfigManager<RoboXMLConfig>(ConfigScope.admin), ExeName) { }

        /// <summary>
        /// Sets DataDirectory before Reset so that a "|DataDirectory|" token in the connection
        /// string resolves to the configured data directory.
        /// </summary>
        public DataStore(IConfigManager reg, string ExeName) : base(reg, ExeName) 
        { 
            // |DataDirectory|db.sdf
            AppDomain.CurrentDomain.SetData("DataDirectory", base.DataDir);
            // Reset only copies the settings. Connecting is deferred until dbProviderFactory is
            // first read.
            Reset(); // doesn't throw on failure to connect
        }


        /// <summary>
        /// Returns a connection that is already open. The caller owns it and must close it, which
        /// every caller here does through the command's Connection property.
        /// </summary>
        protected static DbConnection GetConnection(DbProviderFactory factory, string connstring)
        {
            DbConnection conn = factory.CreateConnection();
            conn.ConnectionString = connstring;
            conn.Open();
            return conn;
        }

        static DataStore()
        {
        }

        /// <summary>
        /// Static, so the registry is read once per process and every instance shares the result.
        /// </summary>
        static string strPrevInstallDir;
        /// <summary>
        /// Starts from the Windows system directory and replaces it with the InstallDir value under
        /// the 3.9 registry key when that key exists. For example, InstallDir "C:\Robo" gives
        /// "C:\Robo\ProgramData\". A missing value gives "", so the result is "\ProgramData\".
        /// </summary>
        protected string Get39ProgramDataDir()
        {
            if (strPrevInstallDir == null)
            {
                strPrevInstallDir = Environment.SystemDirectory;
                var reg39 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Robo-FTP 3.9");
                if (reg39 != null)
                {
                    // If the value is not a string the cast throws, the catch swallows it, and the
                    // system directory is kept.
                    try
                    {
                        strPrevInstallDir = (string)reg39.GetValue("InstallDir", "");
                        log.InfoFormat("Found Robo-FTP 3.9 installed at {0}", strPrevInstallDir);
                    }
                    catch { }
                }
            }
            return strPrevInstallDir + "\\ProgramData\\";
        }

        /// <summary>
        /// Per-user counterpart of Get39ProgramDataDir: the user's Documents folder followed by
        /// "\Robo-FTP 3.9\".
        /// </summary>
        protected string Get39UserDataDir()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) +"\\Robo-FTP 3.9"+"\\";
        }

        /// <summary>
        /// On startup ensure the setup has the necessary schema to run.
        /// </summary>
        internal void CreateBaseSchema()
        {
            // The lookup object holds the provider-specific DDL scripts, so the same schema
            // creation works on each supported database.
            SQLLookup sql = SQLLookupFactory.Load(ProviderName);
            // With bFalseOnError true, a failed check counts as "missing" and the scripts run. The
            // batch runner ignores statement errors, so running them over an existing schema does
            // not abort startup.
            if (!this.TableExists("config", true))
            {
                // Quartz tables are created before the scheduler tables, in this order.
                ExecNonQueryBatch(sql.Get(SQLLookupQ.CREATE_QUARTZ26));
                ExecNonQueryBatch(sql.Get(SQLLookupQ.CREATE_SCHEDULER311));
            }
        }
        
        /// <summary>
        /// Tools for importing configs
        /// </summary>
        protected string FindPrevPreferredFile(string FilePart)
        {

            // Both stamps start at MinValue, so a file that does not exist can never count as the
            // newer one.
            DateTime dtLastUpTodate = DateTime.MinValue;
            DateTime dtLastAncient = DateTime.MinValue;
            string pds;
            string pdu;
            string FileNameIni;
            string FileNameProgData;
            try
            {
                // Tries the 3.10 system and user config paths first. Any exception there, such as
                // no 3.10 install, falls back to the 3.9 locations.
                ConfigHelpers.GetConfigPaths(ConfigHelpers.GetInstallDir("3.10"), out pds, out pdu);
                FileNameIni = Path.Combine(pds, FilePart);
                FileNameProgData = Path.Combine(pdu, FilePart);
            }
            catch
            {
                FileNameIni = Get39ProgramDataDir() + FilePart;
                FileNameProgData = Get39UserDataDir() + FilePart;
            }
            // A missing file is only logged, and its timestamp stays at MinValue.
            if (File.Exists(FileNameIni))
            {
                dtLastUpTodate = File.GetLastWriteTime(FileNameIni);
            }
            else
            {
                log.InfoFormat("File {0} not found", FileNameIni);
            }
            if (File.Exists(FileNameProgData))
            {
                dtLastAncient = File.GetLastWriteTime(FileNameProgData);
            }
            else
            {
                log.InfoFormat("File {0} not found", FileNameProgData);
            }

            // The file with the later write time wins. If only one exists, it wins, because the
            // other is still MinValue.
            if (dtLastUpTodate > dtLastAncient)
                return FileNameIni;
            // Equal stamps, including the case where neither file exists, fall through to the
            // registry lookup below.
            if (dtLastAncient > dtLastUpTodate)
                return FileNameProgData;

            // Neither file exists.  Maybe the HKLMRegistryKey configuration exists to find the right one
            string strFileName = Registry.GetLoadFilePath(@"FrameWork\ini", FilePart.Substring(13));
            // The lookup above drops the first 13 characters of FilePart, so FilePart must be at
            // least 13 characters long or Substring throws. An empty result is reported as null.
            if (strFileName.Length == 0)
                return null;
            return strFileName;
        }

        /// <summary>
        /// Creates the database file if needed, test-connects, and returns the factory. The factory
        /// is only returned after an open and close succeeds, so a bad provider or connection
        /// string fails here. Errors are logged as fatal and rethrown with "throw;", which keeps
        /// the original stack.
        /// </summary>
        public static DbProviderFactory OpenOrCreateDB(string strProviderName, string strConnectionString, string dataDir)
        {
            try
            {
                // Only SQL CE is file-based and creatable here. Other providers go straight to the
                // connection test.
                if (strProviderName.Contains("SqlServerCe"))
                {
                    DbConnectionStringBuilder b = new DbConnectionStringBuilder();
                    b.ConnectionString = strConnectionString;
                    if (b.ContainsKey("Data Source"))
                    {
                        // Does a textual token swap; for example "|DataDirectory|db.sdf" with
                        // dataDir "C:\Data\" becomes "C:\Data\db.sdf". The engine below still gets
                        // the untouched connection string, which depends on the DataDirectory
                        // app-domain setting.
                        string filePath = b["Data Source"].ToString().Replace("|DataDirectory|", dataDir);
                        if (!File.Exists(filePath))
                        {
                            var engine = new System.Data.SqlServerCe.SqlCeEngine(strConnectionString);
                            engine.CreateDatabase();
                            Common.Logging.LogManager.GetLogger<DataStore>().InfoFormat("Created new sqlce database {0}", filePath);
                        }
                    }
                }
                // Throws if the provider name is not registered with DbProviderFactories.
                var factory = DbProviderFactories.GetFactory(strProviderName);
                using (DbConnection conn = factory.CreateConnection())
                {
                    conn.ConnectionString = strConnectionString;
                    conn.Open();
                    conn.Close();
                }
                return factory;
            }
            catch (Exception ex)
            {
                Common.Logging.LogManager.GetLogger<DataStore>().FatalFormat("Could not connect to {0} using {1}",
                                                                ex,strConnectionString, strProviderName);
                throw;
            }
        }

        /// <summary>
        /// Reloads the provider name and connection string from configuration. An already-built
        /// factory stays cached in _dbProviderFactory; Reset does not clear it.
        /// </summary>
        public void Reset()
        {
            try
            {
                strProviderName = ProviderName;
                strConnectionString = ConnectionString;
            }
            catch (DbException exDB)
            {
                // Includes the config file path, install directory and resolved DataDirectory, to
                // show which settings were loaded.
                string strMsg = string.Format("Could not connect to {0} using {1} from {2} ({3} dd = {4}",
                                              ConnectionString, ProviderName, config.FilePath, InstallDir, 
                                              AppDomain.CurrentDomain.GetData("DataDirectory"));
                log.Fatal(strMsg,exDB);
                throw exDB;
            }
            catch (Exception exDB)
            {
                string strMsg = string.Format("Could not connect to {0} using {1} from {2} ({3} dd = {4}",
                                              ConnectionString, ProviderName, config.FilePath, InstallDir,
                                              AppDomain.CurrentDomain.GetData("DataDirectory"));
                log.Fatal(strMsg, exDB);
                throw exDB;
            }

        }

        /// <summary>
        /// Used to convert model object names to library table names
        /// </summary>
        private string DbName(Type type)
        {
            // Keeps only the text after the last dot of the full type name, then applies two
            // renames. For example, X.SchedulerJob gives ROBO311_Job, X.Group gives
            // ROBO311_job_groups, and X.Task gives ROBO311_Task.
            string name = type.FullName;
            name = name.Substring(name.LastIndexOf('.') + 1);
            if (name == "SchedulerJob")
                name = "Job";
            else if (name == "Group")
                name = "job_groups";
            return SchedulerPrefix + name;
        }

        #region Queries

        /// <summary>
        /// Where finds the model type that is described by strWhere, giving back
        /// a model of type T with values from the database.
        /// </summary>
        public IEnumerable<T> GetItems<T>(string strWhere,params object[] parameters) where T : class
        {
            // strWhere is pasted in verbatim after the table name, so it must be empty or start
            // with a clause such as WHERE or ORDER BY. Its placeholders are @p1, @p2… in the order
            // of parameters.
            string name = DbName(typeof(T));
            // For example, GetItems<SchedulerJob>("WHERE ID = @p1", 5) runs "SELECT ROBO311_Job.*
            // from ROBO311_Job WHERE ID = @p1 " with p1 = 5.
            string strQuery = string.Format("SELECT {0}.* from {0} {1} ", name, strWhere);

            DbCommand cmd = null;
            // This is an iterator, so the query runs only when enumeration starts. The connection
            // is closed when enumeration ends, whether all rows were read or not.
            try
            {
                using (DbDataReader reader = ExecQuery(strQuery, out cmd, parameters))
                {
                    foreach (IDataRecord rec in reader)
                    {
                        // T must have a public static method named Factory. Otherwise method is
                        // null and the Invoke call throws on the first row.
                        var method = typeof(T).GetMethod("Factory", BindingFlags.Static | BindingFlags.Public);
                        // Factory receives this store and the current record. Because of "as T", a
                        // result of another type comes back as null instead of throwing.
                        var ret = method.Invoke(null, new object[] { this, rec }) as T;
                        yield return ret;
                    }
                }
            }
            finally
            {
                // cmd is null only when ExecQuery failed, and ExecQuery has already closed its
                // connection in that case.
                if (cmd != null)
                    cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Where finds the model type that is described by strWhere, and returns its DataReader
        /// </summary>
        public IDataRecord GetRecord<T>(string strWhere, params object[] parameters) where T : class
        {
            // Builds the same query as GetItems but only reads up to the first row. The connection
            // is closed whether a row is found or not, and null means no row matched.
            string name = DbName(typeof(T));
            string strQuery = string.Format("SELECT {0}.* from {0} {1} ", name, strWhere);

            DbCommand cmd = null;
            using (DbDataReader reader = ExecQuery(strQuery, out cmd, parameters))
            {
                foreach (IDataRecord rec in reader)
                {
                    cmd.Connection.Close();
                    return rec;
                }
            }
            cmd.Connection.Close();
            return null;
        }
       
        /// <summary>
        /// When you expect only a single row from the Query
        /// </summary>
        public T GetSingleton<T>(string strWhere,params object[] parameters) where T : class
        {
            // Extra rows beyond the first are ignored. The model is built through the same Factory
            // convention as GetItems.
            IDataRecord rec = this.GetRecord<T>(strWhere, parameters);
            if (rec != null)
            {
                var method = typeof(T).GetMethod("Factory", BindingFlags.Static | BindingFlags.Public);
                var ret = method.Invoke(null, new object[] { this, rec }) as T;
                return ret;
            }
            // T is a class, so default(T) is null when no row matched.
            return default(T);
        }

        /// <summary>
        /// Where finds the model type that is described by strWhere, and deletes it from the database.
        /// </summary>
        public void Delete<T>(string strWhere,params object[] parameters) where T : class
        {
            // strWhere is appended verbatim, so an empty strWhere deletes every row of the table.
            // Execution goes through ExecNonQuery and so gets its one delayed retry.
            string name = DbName(typeof(T));
            string strQuery = "DELETE FROM " + name + " " + strWhere;
            this.ExecNonQuery(strQuery,parameters);
        }

        public void Update<T, K>(string strID, K ID, string strField, object oValue)
        {
            // Column names are inserted as text and only the values are bound. CreateCommand
            // numbers arguments from 1, so oValue binds to @p1 and ID binds to @p2.
            string strQuery = string.Format("UPDATE {0} SET {1} = @p1 WHERE {2} = @p2", DbName(typeof(T)), strField, strID);
            strQuery = oracleQueryTranslator(strQuery);
            ExecNonQuery(strQuery, oValue, ID);
        }

        public void Update<T>(int ID, string strField, object oValue)
        {
            // Shorthand for tables whose key column is named ID.
            Update<T, int>("ID", ID, strField, oValue);
        }

        /// <summary>
        /// Uses strWhere to update all rows markd by it's query with the value listed in oValue field strField.
        /// </summary>
        public void Update<T>(string strField, object oValue, string strWhere, params object[] parameters)
        {
            // oValue is named p0 and the where-clause arguments are p1, p2…. Because AddParameter
            // runs after CreateCommand, p0 is added last to the Parameters collection although it
            // appears first in the text.
            string strQuery = "UPDATE " + DbName(typeof(T)) + " SET " + strField + " = @p0 " + strWhere;
            strQuery = oracleQueryTranslator(strQuery);
            try
            {
                DbCommand cmd = this.CreateCommand(strQuery, parameters);
                AddParameter(cmd, oValue, 0);
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
            catch
            {
                // On any failure, waits one minute and retries once on a fresh connection. A
                // second failure propagates as is, without the "Query Failed" wrapping.
                System.Threading.Thread.Sleep(60 * 1000);
                DbCommand cmd = this.CreateCommand(strQuery, parameters);
                AddParameter(cmd, oValue, 0);
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Maps the CLR type of value to a DbType. Null and a default DateTime are sent as DBNull,
        /// and SqlBinary and SqlBoolean are unwrapped. Any other type, such as long, decimal or
        /// Guid, throws InvalidDataException, so callers must convert those first.
        /// </summary>
        private void AddParameter(DbCommand command, object value, int offset)
        {
            DbParameter param = this.dbProviderFactory.CreateParameter();
            if (value == null)
            {
                // DBNull gets no DbType, so the parameter keeps whatever type the provider
                // defaults to.
                value = DBNull.Value;
            }
            else if (value is int)
            {
                param.DbType = System.Data.DbType.Int32;
            }
            else if (value is DateTime)
            {
                param.DbType = System.Data.DbType.DateTime;
                // ADO requires DB NULL for empty dates
                if (default(DateTime) == (DateTime)value)
                {
                    value = DBNull.Value;
                }
            }
            else if (value is bool)
            {
                param.DbType = DbType.Boolean;
            }
            else if (value is bool?)
            {
                param.DbType = DbType.Boolean;
                var bValue = value as bool?;
                if (bValue.HasValue)
                    value = bValue.Value;
                else value = DBNull.Value;
            }
            else if (value.GetType() == typeof(byte[]))
            {
                // Exact type checks are used here, so a subclass of these types would reach the
                // InvalidDataException branch.
                param.DbType = DbType.Binary;
            }
            else if (value.GetType() == typeof(string))
            {
                param.DbType = System.Data.DbType.String;
            }
            else if (value.GetType() == typeof(System.Data.SqlTypes.SqlBinary))
            {
                param.DbType = DbType.Binary;
                var bin = (System.Data.SqlTypes.SqlBinary)value;
                if (bin.IsNull)
                    value = DBNull.Value;
                else
                    value = bin.Value;
            }
            else if (value.GetType() == typeof(System.Data.SqlTypes.SqlBoolean))
            {
                param.DbType = DbType.Boolean;
                var bin = (System.Data.SqlTypes.SqlBoolean)value;
                if (bin.IsNull)
                    value = System.DBNull.Value;
                else
                    value = bin.Value;
            }
            else if (value.GetType() != typeof(DBNull))
            {
                // A value that is already DBNull passes through with no DbType set.
                throw new InvalidDataException("Unknown db parameter type " + value.GetType().ToString());
            }

            #region Set parameter name
            // M$SQLCE, et.al use the column order for the parameter name.
            param.ParameterName = "p" + offset;
            

            // Oracle has no boolean type, use a byte instead
            if (param.DbType == DbType.Boolean)
            {
                // The first letter of the provider name is taken as the Oracle test, and booleans
                // are then sent as a byte.
                if (ProviderName[0] == 'O')
                    param.DbType = DbType.Byte;
            }
            #endregion

            #region Set Parameter Value
            // value may have been replaced by DBNull or by an unwrapped SQL value above, so that
            // is what gets bound.
            param.Value = value;
            command.Parameters.Add(param);

            // Logs each bound value at debug level, so parameter contents appear in debug logs.
            log.DebugFormat("parameter {0} = {1}, type = {2}",
                param.ParameterName, value, Enum.GetName(typeof(DbType), param.DbType));
            #endregion 
        }

        /// <summary>
        /// Sets InitialLONGFetchSize through reflection so no Oracle assembly reference is needed
        /// here. For the Oracle provider, -1 asks for the full LONG column data with each row.
        /// Other command types lack the property, and the call does nothing.
        /// </summary>
        void ForceOracleLongFetch(DbCommand command)
        {
            PropertyInfo prop = command.GetType().GetProperty("InitialLONGFetchSize");
            if (prop != null)
            {
                prop.SetValue(command, -1, null);
            }
        }

        protected DbCommand CreateCommand(string strQuery, params object[] parameters)
        {
            // Every command gets its own freshly opened connection, and closing it is the caller's
            // job.
            DbConnection connection = GetConnection(this.dbProviderFactory, strConnectionString);
            DbCommand command = connection.CreateCommand();
            ForceOracleLongFetch(command);
            command.CommandText = strQuery;
            log.DebugFormat("sqlQuery: {0}, DataDirectory = {1}", strQuery, AppDomain.CurrentDomain.GetData("DataDirectory"));

            // The pre-increment numbers the first argument 1. For example, CreateCommand(q, "a",
            // 5) binds p1 = "a" and p2 = 5, matching @p1 and @p2 in the text.
            int i = 0;
            foreach (object o in parameters)
            {
                this.AddParameter(command, o, ++i);
            }

            return command;
        }

        /// <summary>
        /// Execute a sequence of queries - do not report errors
        /// </summary>
        protected void ExecNonQueryBatch(string[] batch)
        {
            // Each statement runs on its own connection. A failed statement is skipped and the
            // rest still run. ExecOnceNonQuery has already logged each failure as an error.
            foreach (string strQuery in batch)
            {
                try
                {
                    this.ExecOnceNonQuery(strQuery);

                }
                catch (Exception ex)
                {
                    // do nothing
                } 
            }
        }

        /// <summary>
        /// Execute a query once, without retrying on failure.
        /// </summary>
        public void ExecOnceNonQuery(string strQuery, params object[] parameters)
        {

            try
            {
                // strQuery is reassigned, so error messages show the translated form of the query.
                strQuery = oracleQueryTranslator(strQuery);
                DbCommand cmd = this.CreateCommand(strQuery, parameters);
                try
                {
                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    // The connection is closed whether execution succeeded or not, before any
                    // exception reaches the outer catch.
                    cmd.Connection.Close();
                }
            }
            catch (Exception exDB)
            {
                log.Error(string.Format("Query Failed: {0}", strQuery), exDB);
                throw new Exception(string.Format("Query Failed: {0}", strQuery), exDB);
            }
        }


        /// <summary>
        /// Same as ExecOnceNonQuery but with one retry after a one-minute sleep, so a failing
        /// statement blocks the calling thread for at least a minute before it throws. The first
        /// failure is not logged.
        /// </summary>
        public void ExecNonQuery(string strQuery, params object[] parameters)
        {
            try
            {
                strQuery = oracleQueryTranslator(strQuery);
                DbCommand cmd = this.CreateCommand(strQuery, parameters);
                try
                {
                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    cmd.Connection.Close();
                }
            }
            catch
            {
                // The retry reuses the already translated query, so it is not translated twice.
                System.Threading.Thread.Sleep(60 * 1000);
                try
                {
                    DbCommand cmd = this.CreateCommand(strQuery, parameters);
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    finally
                    {
                        cmd.Connection.Close();
                    }
                }
                catch (Exception exDB)
                { 
                    log.ErrorFormat("Query Failed: {0}, {1}",strQuery,exDB.Message);
                    throw new Exception(string.Format("Query Failed: {0}", strQuery), exDB);
                }
            }
        }


        /// <summary>
        /// Returns an open reader whose connection stays open. The caller must close
        /// command.Connection when done reading, as GetItems and GetRecord do. On final failure,
        /// command is null.
        /// </summary>
        public DbDataReader ExecQuery(string strQuery, out DbCommand command, params object[] parameters)
        {
            strQuery = oracleQueryTranslator(strQuery);
            command = null;
            try
            {
                command = this.CreateCommand(strQuery, parameters);
                return command.ExecuteReader();
            }
            catch
            {
                // Closes the first attempt's connection before sleeping, so no connection is held
                // during the one-minute wait.
                if (command != null)
                {
                    command.Connection.Close();
                    command = null;
                }
                System.Threading.Thread.Sleep(60 * 1000);
                try
                {
                    command = this.CreateCommand(strQuery, parameters);
                    return command.ExecuteReader();
                }
                catch (Exception exDB)
                {
                    if (command != null)
                    {
                        command.Connection.Close();
                        command = null;
                    }

                    log.ErrorFormat("Query Failed: {0}, {1}", strQuery, exDB.Message);
                    throw new Exception(string.Format("Query Failed: {0}", strQuery), exDB);
                }
            }

        }

        /// <summary>
        /// Translate specific SQL syntax into provider syntax
        /// </summary>
        /// <param name="q">the query</param>
        /// <returns>the provider-specific query</returns>
        private string oracleQueryTranslator(string q)
        {
            // Rewrites only for Oracle providers and returns every other query unchanged. In bits,
            // value 1 means "inside square brackets" and value 2 means "inside a single-quoted
            // literal". The bits are updated before each character is written.
            if (ProviderName.Contains("Oracle"))
            {
                // create a string buffer the length of the query
                StringBuilder sb = new StringBuilder(q.Length);
                int bits = 0;
                for (int i = 0; i < q.Length; i++)
                {
                    Char ch = q[i];

                    // Brackets only count outside literals. A doubled quote inside a literal
                    // toggles bit 2 twice, so the state stays correct after an escaped quote.
                    if (ch == '[' && (bits & 2) == 0)
                        bits |= 1;
                    else if (ch == ']' && (bits & 2) == 0)
                        bits &= ~1;
                    else if (ch == '\'')
                        if ((bits & 2) == 0)
                            bits |= 2;
                        else
                            bits &= ~2;

                    // An @ outside brackets and literals becomes ':', the Oracle bind prefix. For
                    // example, "SET x = @p1 WHERE n = 'a@b'" becomes "SET x = :p1 WHERE n =
                    // 'a@b'". Text inside brackets is upper-cased, and a closing bracket outside a
                    // literal is written as a double quote.
                    if (ch == '@' && (bits & 2) == 0 && (bits & 1) == 0)
                        sb.Append(':');
                    else if ((bits & 1) != 0)
                        sb.Append(char.ToUpper(ch));
                    else if (ch == '[' && (bits & 2) == 0)
                        sb.Append('"');
                    else if (ch == ']' && (bits & 2) == 0)
                        sb.Append('"');
                    else
                        sb.Append(ch);
                }
                q = sb.ToString();
                // Strips leading and trailing semicolons and line breaks from the rewritten
                // statement.
                q = q.Trim(';', '\r', '\n');
            }
            return q;
        }

        /// <summary>
        /// ExecuteScalar gives the first column of the first row, or null when there are no rows.
        /// The existence checks below treat any non-null result as "found".
        /// </summary>
        public object ExecScalar(string strQuery, params object[] parameters)
        {
            strQuery = oracleQueryTranslator(strQuery);
            try
            {
                DbCommand cmd = this.CreateCommand(strQuery, parameters);
                try
                {
                    object o = cmd.ExecuteScalar();
                    // A database NULL in the first column is reported as null, the same as no row.
                    if (o is System.DBNull)
                        return null;
                    return o;
                }
                finally
                {
                    cmd.Connection.Close();
                }
            }
            catch
            {
                // One retry after a one-minute sleep, as in ExecNonQuery.
                System.Threading.Thread.Sleep(60 * 1000);
                try
                {
                    DbCommand cmd = this.CreateCommand(strQuery, parameters);
                    try
                    {
                        return cmd.ExecuteScalar();
                    }
                    finally
                    {
                        cmd.Connection.Close();
                    }
                }
                catch (Exception exDB)
                {
                    log.ErrorFormat("Query Failed: {0}, {1}",strQuery,exDB.Message);
                    throw new Exception(string.Format("Query Failed: {0}", strQuery), exDB);
                }
            }
        }

        private int ExecInsertOracle(string strQuery, string tableName, string colName, params object[] parameters)
        {
            // Translation, which also trims a trailing semicolon, happens before the RETURNING
            // clause is appended. The clause therefore follows the bare statement, and its
            // :returnId is not rewritten.
            strQuery = oracleQueryTranslator(strQuery);
            try
            {
                Oracle.ManagedDataAccess.Client.OracleCommand cmd = null;
                // The inserted table must have a column named ID, whose value is returned.
                strQuery += " RETURNING ID INTO :returnId";
                try
                {
                    cmd = CreateCommand(strQuery, parameters) as Oracle.ManagedDataAccess.Client.OracleCommand;
                    Oracle.ManagedDataAccess.Client.OracleParameter pk_returnValue = cmd.Parameters.Add(
                        new Oracle.ManagedDataAccess.Client.OracleParameter("returnId", Oracle.ManagedDataAccess.Client.OracleDbType.Decimal));

                    cmd.ExecuteNonQuery();
                    // The parameter value is read as OracleDecimal and narrowed to int, which
                    // throws if the ID exceeds the int range.
                    Oracle.ManagedDataAccess.Types.OracleDecimal returnID = ((Oracle.ManagedDataAccess.Types.OracleDecimal)pk_returnValue.Value);
                    int pk_return = Convert.ToInt32(returnID.Value);

                    return pk_return;
                }
                catch
                {
                    if (cmd != null)
                        cmd.Connection.Close();
                    // Waits 90 seconds before one retry. The retry declares the return parameter
                    // as Int32 and converts its value directly.
                    System.Threading.Thread.Sleep(90 * 1000);

                    cmd = CreateCommand(strQuery, parameters) as Oracle.ManagedDataAccess.Client.OracleCommand;
                    Oracle.ManagedDataAccess.Client.OracleParameter pk_returnValue = cmd.Parameters.Add(
                        new Oracle.ManagedDataAccess.Client.OracleParameter("returnId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32));

                    cmd.ExecuteNonQuery();

                    return Convert.ToInt32(pk_returnValue.Value);
                }
                finally
                {
                    // Runs after either return, so the returned ID has already been read when the
                    // connection is closed and the command disposed.
                    if (cmd != null && cmd.Connection.State != ConnectionState.Closed)
                        cmd.Connection.Close();
                    cmd.Dispose();
                }
            }
            catch (Exception exDB)
            {
                log.ErrorFormat("Query Failed: {0}, {1}",strQuery,exDB.Message);
                throw new Exception(string.Format("Query Failed: {0}", strQuery), exDB);
            }
        }

        private int ExecInsertMsSQL(string strQuery, params object[] parameters)
        {
            try
            {
                DbCommand cmd = null;
                try
                {
                    cmd = CreateCommand(strQuery, parameters);
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                    if (cmd != null)
                        cmd.Connection.Close();
                    System.Threading.Thread.Sleep(90 * 1000);
                    cmd = CreateCommand(strQuery, parameters);
                    cmd.ExecuteNonQuery();
                }

                // The identity query must run on the insert's connection, because @@IDENTITY is
                // scoped to the session.
                cmd = cmd.Connection.CreateCommand();
                // From here on, error messages show the identity query and not the insert.
                strQuery = "SELECT @@IDENTITY as [Identity]";
                cmd.CommandText = "SELECT @@IDENTITY as [Identity]";

                object o = cmd.ExecuteScalar();
                cmd.Connection.Close();
                // A NULL identity, such as after an insert into a table with no identity column,
                // is an error instead of a zero ID.
                if (DBNull.Value.Equals(o))
                {
                    throw new Exception("Could not get identity of last insert!");
                }
                return Convert.ToInt32(o);
            }
            catch (Exception exDB)
            {
                log.ErrorFormat("Query Failed: {0}, {1}", strQuery, exDB.Message);
                throw new Exception(string.Format("Query Failed: {0}", strQuery), exDB);
            }
        }

        public int ExecInsert(string strQuery, string tableName, string colName, params object[] parameters)
        {
            if (ProviderName.Contains("Oracle"))
                return ExecInsertOracle(strQuery, tableName, colName, parameters);

            return ExecInsertMsSQL(strQuery, parameters);
        }
        #endregion

        #region Database Maintenance Routines

        public bool ConstraintExists(string strConstraint, bool bFalseOnError)
        {
            bool bRet = false;
            string strQuery = "";
            try
            {
                if (ProviderName.Contains("SqlServerCe"))
                {
                    strQuery =
                        "SELECT * FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE [CONSTRAINT_NAME] = @p1";
                }
                else if (ProviderName.Contains("Oracle"))
                {
                    // The Oracle check ignores case, since Oracle stores unquoted names in upper
                    // case.
                    strQuery = "SELECT * FROM USER_CONSTRAINTS WHERE UPPER(CONSTRAINT_NAME) = UPPER(@p1)";
                }
                else
                {
                    strQuery = "SELECT * FROM sys.objects WHERE type_desc LIKE '%CONSTRAINT' AND name = @p1";
                }

                object o = ExecScalar(strQuery, strConstraint);
                if (o != null)
                    bRet = true;
            }
            catch (Exception exDB)
            {
                if (bFalseOnError)
                    bRet = false;
                else throw new Exception(string.Format("ConstraintExists Failed for: {0}" + Environment.NewLine + "{1}",strConstraint,strQuery),exDB);
            }
            return bRet;
        }

        /// <summary>
        /// Unlike the other checks, this one calls CreateCommand directly, so it has no delayed
        /// retry and fails fast. That matters for CreateBaseSchema at startup. A DBNull first
        /// column also counts as missing here.
        /// </summary>
        public bool TableExists(string strTable,bool bFalseOnError)
        {
            bool bRet = false;
            string strQuery = "";
            try
            {
                if (ProviderName.Contains("SqlServerCe"))
                {
                    strQuery =
                        "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE [TABLE_NAME] = @p1";
                }
                else if (ProviderName.Contains("Oracle"))
                {
                    // Views count as tables for the Oracle check.
                    strQuery =
                        "SELECT * FROM user_objects WHERE object_type IN ('TABLE','VIEW') AND UPPER(object_name) = UPPER(@p1)";
                }
                else
                {
                    strQuery = "SELECT * FROM sys.tables WHERE name = @p1";
                }

                DbCommand cmd = this.CreateCommand(oracleQueryTranslator(strQuery), strTable);
                try
                {
                    object o = cmd.ExecuteScalar();
                    if (o != null && !(o is DBNull))
                        bRet = true;
                }
                finally
                {
                    cmd.Connection.Close();
                }
            }
            catch (Exception exDB)
            {
                if (bFalseOnError)
                    bRet = false;
                else throw new Exception(string.Format("TableExists Failed for: {0}" + Environment.NewLine + "{1}", strTable, strQuery), exDB);
            }
            return bRet;
        }

        public bool TablePrimaryKeyExists(string strTable, bool bFalseOnError)
        {
            bool bRet = false;
            string strQuery = "";
            try
            {
                if (ProviderName.Contains("SqlServerCe"))
                {
                    strQuery =
                        "SELECT * FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE [CONSTRAINT_TYPE] = 'PRIMARY KEY' AND [TABLE_NAME] = @p1";
                }
                else if (ProviderName.Contains("Oracle"))
                {
                    strQuery =
                        "SELECT * FROM USER_CONSTRAINTS WHERE CONSTRAINT_TYPE = 'P'  AND UPPER(TABLE_NAME) = UPPER(@p1)";
                }
                else
                {
                    // OBJECT_ID resolves the name the way SQL Server does, so a schema-qualified
                    // name such as dbo.X also works.
                    strQuery = "SELECT * FROM sys.key_constraints WHERE type = 'PK' AND parent_object_id = OBJECT_ID(@p1)";
                }

                object o = ExecScalar(strQuery, strTable);
                if (o != null)
                    bRet = true;
            }
            catch (Exception exDB)
            {
                if (bFalseOnError)
                    bRet = false;
                else throw new Exception(string.Format("TablePrimaryKeyExists Failed for: {0}" + Environment.NewLine + "{1}", strTable, strQuery), exDB);
            }
            return bRet;
        }

        public bool ColumnExists(string strColumn, string strTable, bool bFalseOnError)
        {
            bool bRet = false;
            string strQuery = "";
            try
            {
                if (ProviderName.Contains("SqlServerCe"))
                {
                    strQuery =
                        "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE [COLUMN_NAME] = @p1 AND [TABLE_NAME] = @p2";
                }
                else if (ProviderName.Contains("Oracle"))
                {
                    // Only the column name is compared without regard to case on Oracle. The table
                    // name must match the stored name exactly, usually upper case. all_tab_cols
                    // also lists tables in other schemas that the user can see.
                    strQuery = "SELECT column_name FROM   all_tab_cols WHERE UPPER(column_name) = UPPER(@p1) AND TABLE_NAME = (@p2)";
                }
                else
                {
                    strQuery = "SELECT * FROM sys.columns WHERE Name = @p1 AND Object_ID = Object_ID(@p2)";
                }

                object o = ExecScalar(strQuery, strColumn, strTable);
                if (o != null)
                    bRet = true;
            }
            catch (Exception exDB)
            {
                if (bFalseOnError)
                    bRet = false;
                else throw new Exception(string.Format("ColumnExists Failed for: {0} {1}" + Environment.NewLine + "{2}", strColumn, strTable, strQuery), exDB);
            }
            return bRet;
        }

        public bool IndexExists(string strIndex, string strTable, bool bFalseOnError)
        {
            bool bRet = false;
            string strQuery = "";
            try
            {
                if (ProviderName.Contains("SqlServerCe"))
                {
                    strQuery =
                        "SELECT * FROM INFORMATION_SCHEMA.INDEXES WHERE [INDEX_NAME] = @p1 AND [TABLE_NAME] = @p2";
                }
                else if (ProviderName.Contains("Oracle"))
                {
                    strQuery =
                        "SELECT * FROM user_indexes WHERE UPPER(INDEX_NAME) = UPPER(@p1) AND UPPER(TABLE_NAME) = UPPER(@p2)";
                }
                else
                {
                    strQuery = "SELECT * FROM sys.indexes WHERE Name = @p1" +
                                      " AND Object_ID = Object_ID(@p2)";
                }

                object o = ExecScalar(strQuery, strIndex, strTable);
                if (o != null)
                    bRet = true;
            }
            catch (Exception exDB)
            {
                if (bFalseOnError)
                    bRet = false;
                else throw new Exception(string.Format("IndexExists Failed for: {0} {1}" + Environment.NewLine + "{2}", strIndex, strTable, strQuery), exDB);
            }
            return bRet;
        }

        #endregion

        #region Using the DB server as a time source

        /// <summary>
        /// Asks the current datastore what it thinks it's current time is.  
        /// Always trust relative times though. this time is only useful as a transaction start time.
        /// </summary>
        public DateTime DataStoreTime
        {
            // The timestamp query comes from the provider's SQL lookup, and its first entry is
            // used. Every path either assigns dtRet or throws, so MinValue is never returned. A
            // null result makes the DateTime cast throw, and that error is wrapped like any other.
            get
            {
                DateTime dtRet = DateTime.MinValue;
                try
                {
                    SQLLookup sql = SQLLookupFactory.Load(ProviderName);
                    dtRet = (DateTime)this.ExecScalar(sql.GetFirst(SQLLookupQ.SELECT_TIMESTAMP));
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("DataStoreTime() failed."), ex);
                }
                return dtRet;
            }
        }
        #endregion
    }
}
