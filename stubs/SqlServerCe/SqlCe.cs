// Stand-in for SQL Server Compact 4.0 (System.Data.SqlServerCe), which is not served for net48.
// Only the members the code calls. The work is handed on to SQLite through Microsoft.Data.Sqlite:
// an ".sdf" file here is a SQLite database, and the T-SQL the code sends is turned into SQLite's
// dialect where the two differ. SQLite cannot add a constraint to an existing table, so a primary
// key added by ALTER TABLE becomes a unique index, and an added foreign key or default is not kept.
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection() { return new SqlCeConnection(); }
        public override DbCommand CreateCommand() { return new SqlCeCommand(); }
        public override DbParameter CreateParameter() { return new SqlCeParameter(); }
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new SqlCeConnectionStringBuilder(); }
    }

    public class SqlCeConnectionStringBuilder : DbConnectionStringBuilder
    {
        public SqlCeConnectionStringBuilder() { }
        public SqlCeConnectionStringBuilder(string connectionString) { ConnectionString = connectionString; }

        public string DataSource
        {
            get { return ContainsKey("Data Source") ? (string)this["Data Source"] : ""; }
            set { this["Data Source"] = value; }
        }
    }

    public class SqlCeConnection : SqliteConnection
    {
        static SqlCeConnection() { SQLitePCL.Batteries_V2.Init(); }

        public SqlCeConnection() { }
        public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }

        /// <summary>
        /// Only the database file is carried over; SQLite has no use for the other keywords. As in
        /// SQL Server Compact, |DataDirectory| is the application domain's DataDirectory and a
        /// backslash separates folders.
        /// </summary>
        public override string ConnectionString
        {
            get { return base.ConnectionString; }
            set
            {
                string file = String.IsNullOrEmpty(value) ? "" : new SqlCeConnectionStringBuilder(value).DataSource.Trim();
                if (file.StartsWith("|DataDirectory|", StringComparison.OrdinalIgnoreCase))
                {
                    string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
                    file = dataDirectory.TrimEnd('\\', '/') + "\\" + file.Substring("|DataDirectory|".Length).TrimStart('\\', '/');
                }
                file = file.Replace('\\', IO.Path.DirectorySeparatorChar);
                base.ConnectionString = new SqliteConnectionStringBuilder { DataSource = file }.ToString();
            }
        }

        /// <summary>
        /// Like SQLite's own, the command joins the connection's pending transaction.
        /// </summary>
        public override SqliteCommand CreateCommand()
        {
            using (SqliteCommand plain = base.CreateCommand())
            {
                return new SqlCeCommand { Connection = this, Transaction = plain.Transaction };
            }
        }
        protected override DbCommand CreateDbCommand() { return CreateCommand(); }
    }

    public class SqlCeCommand : SqliteCommand
    {
        static readonly Regex AddPrimaryKey = new Regex(@"^\s*ALTER\s+TABLE\s+(\S+)\s+ADD\s+CONSTRAINT\s+(\S+)\s+PRIMARY\s+KEY\s*(?:NONCLUSTERED|CLUSTERED)?\s*\(", RegexOptions.IgnoreCase);
        static readonly Regex AddConstraint = new Regex(@"^\s*ALTER\s+TABLE\s+\S+\s+ADD\s+CONSTRAINT\s", RegexOptions.IgnoreCase);
        static readonly Regex Identity = new Regex(@"\[?\bint\b\]?\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+NOT\s+NULL\s+PRIMARY\s+KEY", RegexOptions.IgnoreCase);

        public SqlCeCommand() { }
        public SqlCeCommand(string commandText) { CommandText = commandText; }
        public SqlCeCommand(string commandText, SqlCeConnection connection) { CommandText = commandText; Connection = connection; }

        public override string CommandText
        {
            get { return base.CommandText; }
            set { base.CommandText = ToSqlite(value); }
        }

        /// <summary>
        /// T-SQL constructs the code's scripts use, in SQLite's words.
        /// </summary>
        internal static string ToSqlite(string sql)
        {
            if (sql == null) return null;
            if (AddPrimaryKey.IsMatch(sql))
                return AddPrimaryKey.Replace(sql, "CREATE UNIQUE INDEX $2 ON $1 (");
            if (AddConstraint.IsMatch(sql))
                return "SELECT 0";
            sql = Identity.Replace(sql, "INTEGER PRIMARY KEY AUTOINCREMENT");
            sql = Regex.Replace(sql, @"\bGETDATE\s*\(\s*\)", "CURRENT_TIMESTAMP", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bNONCLUSTERED\s+", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"@@IDENTITY\b", "last_insert_rowid()", RegexOptions.IgnoreCase);
            return sql;
        }
    }

    public class SqlCeParameter : SqliteParameter
    {
        public SqlCeParameter() { }
        public SqlCeParameter(string name, object value) : base(name, value) { }
    }

    public class SqlCeException : SqliteException
    {
        public SqlCeException(string message, int errorCode) : base(message, errorCode) { }
    }

    public class SqlCeEngine : IDisposable
    {
        string connectionString;

        public SqlCeEngine(string connectionString) { this.connectionString = connectionString; }

        /// <summary>
        /// Creates the database file; it must not exist yet.
        /// </summary>
        public void CreateDatabase()
        {
            using (var conn = new SqlCeConnection(connectionString))
            {
                if (IO.File.Exists(conn.DataSource))
                    throw new InvalidOperationException("The database file already exists: " + conn.DataSource);
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    // SQLite writes the file on the first change.
                    cmd.CommandText = "PRAGMA user_version = 400";
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public void Dispose() { }
    }
}
