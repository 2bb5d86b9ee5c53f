/*
 * Reads and writes the scheduler service's settings, kept in an exe configuration file under the
 * install directory, and builds a Quartz proxy that reaches the scheduler over loopback remoting
 * on the configured port. Most setting accessors work on the loaded Configuration object. When
 * that throws ConfigurationErrorsException, they call Refresh to reopen the file and retry once.
 * Writers go through Save, which needs admin scope, writes the file plus a web UI copy, then
 * reloads. On first run Refresh installs a default exe copy and config file. A separate extension
 * turns a raw configuration section into an object through its declared legacy section handler.
 */
namespace FenvaRen
{
    using System;
    using System.Collections.Specialized;
    using System.Configuration;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Data.SqlServerCe;
    using System.IO;
    using System.Management;
    using System.Reflection;
    using System.ServiceProcess;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Web.Configuration;
    using System.Web.Hosting;
    using Quartz;
    using Quartz.Impl;
    using Quartz.Simpl;
    using FenvaRen.Schedule;

    public static class ConfigurationSectionExtensions
    {
        /// <summary>
        /// Resolves the section's declared handler type by name, creates it, and passes the raw XML
        /// root to its Create with null parent and context, casting the result to T. A section with
        /// no raw XML returns default(T). A type name that does not resolve, or whose instance is
        /// not an IConfigurationSectionHandler, becomes InvalidOperationException.
        /// </summary>
        public static T Convert<T>(this ConfigurationSection section)
        {
            SectionInformation info = section.SectionInformation;
            // Type.GetType returns null rather than throwing when the name does not resolve, which
            // the check below turns into a clear error.
            Type type = Type.GetType(info.Type);
            if (type == null)
            {
                throw new InvalidOperationException(
                    String.Format("Unable to find section handler type '{0}'.", info.Type));
            }

            IConfigurationSectionHandler handler;
            try
            {
                handler = (IConfigurationSectionHandler)Activator.CreateInstance(type);
            }
            catch (InvalidCastException ice)
            {
                throw new InvalidOperationException(
                    String.Format(
                        "Section handler type '{0}' does not implement IConfigurationSectionHandler.",
                        info.Type), ice);
            }

            string xml = info.GetRawXml();
            if (xml == null)
            {
                return default(T);
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // Parent and context are null, so a handler that merges with a parent section's result
            // has nothing to merge with.
            return (T)handler.Create(null, null, doc.DocumentElement);
        }
    }
    public class DataConfig
    {
        private Common.Logging.ILog logger = Common.Logging.LogManager.GetLogger<DataConfig>();
        /// <summary>
        /// Replaced wholesale by every Refresh, including the one inside Save, so section objects
        /// taken from an earlier instance no longer reflect the file.
        /// </summary>
        protected Configuration config;
        private string ExeName="";
        /// <summary>
        /// Already narrowed to the Properties node by the constructor; it supplies InstallDir,
        /// DataDir and the admin scope check used by Save and SetProperty.
        /// </summary>
        private IConfigManager registry;

        /// <summary>
        /// Static, so once built, one proxy is shared by every DataConfig instance.
        /// </summary>
        protected static IScheduler s_scheduler;

        /// <summary>
        /// Builds a thread-less client scheduler that forwards calls to the scheduler exported on
        /// this machine, rather than running jobs itself.
        /// </summary>
        public IScheduler CreateProxiedScheduler()
        {
            NameValueCollection props = new NameValueCollection();
            props["quartz.scheduler.instanceName"] = "ProxyScheduler";
            props["quartz.threadPool.threadCount"] = "0"; // don't need threads for a proxy instance
            // set remote scheduler proxy factory
            props["quartz.scheduler.proxy.type"] = typeof (RoboSchedulerProxyFactory).AssemblyQualifiedName;
            props["quartz.scheduler.proxy"] = "true";
            string remoteSchedLocation = String.Format("tcp://127.0.0.1:{0}/RoboScheduler0311", RemotingPort);
            props["quartz.scheduler.proxy.address"] = remoteSchedLocation;
            props["quartz.scheduler.proxy.secured"] = "true";
            props["quartz.scheduler.proxy.impersonate"] = "true";
            props["quartz.scheduler.proxy.timeout"] = "0";
            logger.InfoFormat("Attempting to bind remote scheduler at {0}",remoteSchedLocation);
            // Don't want to pull factory from context since we're creating a new Scheduler instance
            ISchedulerFactory sf = new StdSchedulerFactory(props);
            // Blocks on the asynchronous GetScheduler so callers receive a ready proxy
            // synchronously.
            return sf.GetScheduler().GetAwaiter().GetResult();
        }

        public IScheduler Scheduler
        {
            // Built on the first read and reused afterwards. If binding throws, the field stays
            // null and the next read tries again. Changing RemotingPort later does not rebuild an
            // existing proxy.
            get { return s_scheduler ?? (s_scheduler = CreateProxiedScheduler()); }
        }

        /// <summary>
        /// Set to true by SetConnectionString after the database settings change; nothing in this
        /// class clears it.
        /// </summary>
        public bool DBIsNew { get; set; }
        public string InstallDir
        {
            get { return registry.InstallDir; }
        }
        public string DataDir
        {
            get { return registry.GetSystemFilePath("", ""); }
        }
        public IConfigManager Registry { get { return registry; } }
        public Configuration Config { get { return config; } }
        /// <summary>
        /// Only an admin-scope registry may write; otherwise UnauthorizedAccessException is thrown
        /// and nothing is saved. On success the settings are written to the exe config and again as
        /// FrameWork\UI\Web.config under InstallDir. Refresh then reloads, so later reads see the
        /// saved file.
        /// </summary>
        private void Save()
        {
            if (registry.Scope == ConfigScope.admin)
            {
                config.Save();
                config.SaveAs(Path.Combine(InstallDir, @"FrameWork\UI\Web.config"));
                Refresh();
                return;
            }
            throw new UnauthorizedAccessException("Could not save configuration changes");
        }
        /// <summary>
        /// Writes one key into the registry's RoboXMLConfig through WritePassword with an empty
        /// first argument; a null value deletes the key instead. The registry must be a
        /// RoboConfigManager&lt;RoboXMLConfig&gt; with admin scope. The change goes straight to the
        /// registry and does not wait for Save.
        /// </summary>
        private void SetProperty(string key, string value)
        {
            if (registry.Scope == ConfigScope.admin)
            {
                RoboConfigManager<RoboXMLConfig> rcm = registry as RoboConfigManager<RoboXMLConfig>;
                RoboXMLConfig rxc = rcm.LMConfig;

                if (value == null)
                {
                    rxc.DeleteSetting(key);
                }
                else
                {
                    rxc.WritePassword("", key, value);
                }
                return ;
            }
            throw new UnauthorizedAccessException("Could not set property " + key);
        }
        /// <summary>
        /// Domain of the system.web roleManager section; the default file sets LOCALHOST. Setting
        /// it saves at once, so it needs admin scope.
        /// </summary>
        public string GroupDomain
        {
            get
            {
                try
                {
                    RoleManagerSection section = (RoleManagerSection)config.GetSection("system.web/roleManager");
                    return section.Domain;
                }
                catch (ConfigurationErrorsException )
                {
                    // Reload from disk and retry once; a second failure propagates to the caller.
                    Refresh();
                    RoleManagerSection section = (RoleManagerSection)config.GetSection("system.web/roleManager");
                    return section.Domain;
                }
            }
            set
            {
                try
                {
                    RoleManagerSection section = (RoleManagerSection)config.GetSection("system.web/roleManager");
                    section.Domain = value;
                    Save();
                }
                catch (ConfigurationErrorsException )
                {
                    // Refresh discards the edited object, so the value is applied again to the
                    // freshly loaded section before saving.
                    Refresh();
                    RoleManagerSection section = (RoleManagerSection)config.GetSection("system.web/roleManager");
                    section.Domain = value;
                    Save();
                }
            }
        }
        /// <summary>
        /// The listen_port app setting, parsed as UInt16. A non-numeric value raises
        /// FormatException, and a value outside 0–65535 raises OverflowException; the retry catches
        /// neither.
        /// </summary>
        public UInt16 UIPort
        {
            get
            {
                try
                {
                    return Convert.ToUInt16(config.AppSettings.Settings["listen_port"].Value);
                }
                catch (ConfigurationErrorsException )
                {
                    Refresh();
                    return Convert.ToUInt16(config.AppSettings.Settings["listen_port"].Value);
                }
            }
            set
            {
                try
                {
                    config.AppSettings.Settings["listen_port"].Value = value.ToString();
                    Save();
                }
                catch (ConfigurationErrorsException )
                {
                    Refresh();
                    config.AppSettings.Settings["listen_port"].Value = value.ToString();
                    Save();
                }
                ProcessUtils.SetupStartMenuShortcut(string.Format("Enterprise FrameWork"), string.Format(@"http://localhost:{0}/", value));
            }
        }
        /// <summary>
        /// Port the scheduler exports on, and the port CreateProxiedScheduler connects to.
        /// </summary>
        public UInt16 RemotingPort
        {
            get
            {
                try
                {
                    return Convert.ToUInt16(config.AppSettings.Settings["quartz.scheduler.exporter.port"].Value);
                }
                catch (ConfigurationErrorsException )
                {
                    Refresh();
                    return Convert.ToUInt16(config.AppSettings.Settings["quartz.scheduler.exporter.port"].Value);
                }
            }
            set
            {
                try
                {
                    config.AppSettings.Settings["quartz.scheduler.exporter.port"].Value = value.ToString();
                    Save();
                }
                catch (ConfigurationErrorsException )
                {
                    Refresh();
                    config.AppSettings.Settings["quartz.scheduler.exporter.port"].Value = value.ToString();
                    Save();
                }
            }
        }
        /// <summary>
        /// If the key is absent, the indexer returns null and setting Value throws, so the catch
        /// adds the key instead. Either way the change is then saved.
        /// </summary>
        private void SetThreads(byte threads)
        {
            try
            {
                config.AppSettings.Settings["quartz.threadPool.threadCount"].Value = threads.ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("quartz.threadPool.threadCount", threads.ToString());
            }
            Save();
        }
        /// <summary>
        /// Scheduler thread pool size. Any read failure, whether a missing key, a bad number or a
        /// failed reload, yields 10, although a freshly installed default file stores 1.
        /// </summary>
        public byte Threads
        {
            get
            {
                try
                {
                    try
                    {
                        return Convert.ToByte(config.AppSettings.Settings["quartz.threadPool.threadCount"].Value);
                    }
                    catch (ConfigurationErrorsException )
                    {
                        Refresh();
                        return Convert.ToByte(config.AppSettings.Settings["quartz.threadPool.threadCount"].Value);
                    }
                }
                catch {
                    return (byte)10;
                }
            }
            set
            {
                // A byte cannot be negative, so this only rejects 0, leaving 1–255 as valid
                // values.
                if (value < 1) throw new ArgumentOutOfRangeException("Max Jobs");
                try
                {
                    SetThreads(value);
                }
                catch (ConfigurationErrorsException )
                {
                    Refresh();
                    SetThreads(value);
                }
            }
        }
        /// <summary>
        /// Does nothing when the new string equals the current one, ignoring case. Otherwise the
        /// provider is chosen from the text, the previous entry is kept as OrigDB, the Quartz data
        /// source and the registry's wf_db_* keys are updated to match, and Save writes everything
        /// before DBIsNew is set.
        /// </summary>
        private void SetConnectionString(string value)
        {
            // With no SchedulerDB entry, an entry built from the getters' defaults (the CE file
            // under |DataDirectory|) is used for the comparison and becomes the OrigDB backup.
            ConnectionStringSettings cur_db =
                                        config.ConnectionStrings.ConnectionStrings["SchedulerDB"] ??
                                        new ConnectionStringSettings("SchedulerDB", ConnectionString, ProviderName);
            if (String.Equals(cur_db.ConnectionString, value,
                    StringComparison.CurrentCultureIgnoreCase) == false)
            {
                ConnectionStringSettings new_db;
                // Text matching picks the provider: "initial catalog" selects SqlClient,
                // "CONNECT_DATA=(SERVICE_NAME" selects the managed Oracle client, and anything
                // else, such as "Data Source=C:\db\s.sdf", selects SQL Server CE 4.0.
                if (value.ToLower().Contains("initial catalog"))
                    new_db = new ConnectionStringSettings("SchedulerDB", value,
                                                            @"System.Data.SqlClient");
                else if (value.ToUpper().Contains("CONNECT_DATA=(SERVICE_NAME"))
                {
                    new_db = new ConnectionStringSettings("SchedulerDB", value,
                                                            @"Oracle.ManagedDataAccess.Client");
                }
                else
                    new_db = new ConnectionStringSettings("SchedulerDB", value,
                                                        @"System.Data.SqlServerCe.4.0");

                ConnectionStringSettings orig = new ConnectionStringSettings(
                        "OrigDB", cur_db.ConnectionString, cur_db.ProviderName);

                // Old entries are removed before the adds so that each name holds a single entry.
                config.ConnectionStrings.ConnectionStrings.Remove("OrigDB");
                config.ConnectionStrings.ConnectionStrings.Remove("SchedulerDB");
                config.ConnectionStrings.ConnectionStrings.Add(new_db);
                config.ConnectionStrings.ConnectionStrings.Add(orig);

                config.AppSettings.Settings["quartz.dataSource.default.connectionString"].Value = new_db.ConnectionString;

                // Of the three provider names chosen above, only System.Data.SqlServerCe.4.0
                // contains "Ce".
                if (new_db.ProviderName.Contains("Ce"))
                {
                    // The generic builder parses the key/value pairs so Data Source can be read;
                    // "Data Source = C:\db\s.sdf" gives wf_db_dsn C:\db\s.sdf.
                    DbConnectionStringBuilder cs_builder = new DbConnectionStringBuilder();
                    cs_builder.ConnectionString = value;

                    SetProperty("wf_db_type", "sqlce");
                    SetProperty("wf_db_dsn", cs_builder["Data Source"].ToString());
                    config.AppSettings.Settings["quartz.dataSource.default.provider"].Value = "SqlServerCe-400";
                }
                else if (new_db.ProviderName.Contains("SqlClient"))
                {
                    SqlConnectionStringBuilder cs_builder = new SqlConnectionStringBuilder(value);

                    SetProperty("wf_db_type", "odbc");
                    // Rebuilds an ODBC string from server and catalog, with trusted auth and MARS.
                    // For example, Data Source=srv;Initial Catalog=Sched gives Driver={SQL
                    // Server};Server=srv;Database=Sched;…, and the doubled braces are format
                    // escapes for literal braces.
                    SetProperty("wf_db_dsn", string.Format(@"Driver={{SQL Server}};Server={0};Database={1};Trusted_Connection=Yes;MARS_Connection=Yes;", cs_builder.DataSource, cs_builder.InitialCatalog));
                    config.AppSettings.Settings["quartz.dataSource.default.provider"].Value = "SqlServer-20";
                }
                else if (new_db.ProviderName.Contains("Oracle"))
                {
                    SetProperty("wf_db_type", "odbc");
                    // The Oracle string is passed through unchanged as the DSN.
                    SetProperty("wf_db_dsn", value);
                    config.AppSettings.Settings["quartz.dataSource.default.provider"].Value = "OracleODPManaged-1211-40";
                }
                // The wf_db_* registry values are already written at this point, so if Save
                // throws, the registry holds the new values while the file does not.
                Save();

                DBIsNew = true;
            }
        }
        public string ConnectionString
        {
            get
            {
                ConnectionStringSettings section;
                try
                {
                    section = config.ConnectionStrings.ConnectionStrings["SchedulerDB"];
                }
                catch (ConfigurationErrorsException )
                {
                    Refresh();
                    section = config.ConnectionStrings.ConnectionStrings["SchedulerDB"];
                }
                if (section != null)
                {
                    return section.ConnectionString;
                }
                // With no SchedulerDB entry, falls back to the same SQL CE file the default config
                // names.
                return new SqlCeConnectionStringBuilder()
                {
                    DataSource = @"|DataDirectory|SchedulerService.sdf"
                }.ConnectionString;
            }
            set
            {
                try
                {
                    SetConnectionString(value);
                }
                catch (ConfigurationErrorsException )
                {
                    Refresh();
                    SetConnectionString(value);
                }
            }
        }
        public string ProviderName
        {
            get
            {
                ConnectionStringSettings section;
                try
                {
                    section = config.ConnectionStrings.ConnectionStrings["SchedulerDB"];
                }
                catch (ConfigurationErrorsException )
                {
                    Refresh();
                    section = config.ConnectionStrings.ConnectionStrings["SchedulerDB"];
                }
                if (section != null)
                {
                    return section.ProviderName;
                }
                // Matches the provider of the fallback connection string above.
                return @"System.Data.SqlServerCe.4.0";
            }
        }
        /// <summary>
        /// Uses an admin-scope registry, so this instance is allowed to save.
        /// </summary>
        public DataConfig(string ExeName) :
            this( new RoboConfigManager<RoboXMLConfig>(ConfigScope.admin), ExeName )
        {
        }
        public DataConfig(IConfigManager reg, string _ExeName)
        {
            // The registry must be narrowed before Refresh, because Refresh reads InstallDir from
            // it.
            registry = reg.DescendPath("Properties", true);
            ExeName = _ExeName;
            Refresh();
        }
        /// <summary>
        /// Opens ExeName under InstallDir as an exe configuration, which fails when that exe is
        /// absent. If the exe or its .config already exists, the failure is logged and rethrown.
        /// Otherwise this assembly is copied as the exe, a default .config is written, and Refresh
        /// runs again.
        /// </summary>
        public void Refresh()
        {
            try
            {
                config = ConfigurationManager.OpenExeConfiguration(Path.Combine(InstallDir, ExeName));
            }
            catch (Exception e)
            {
                if (File.Exists(Path.Combine(InstallDir, ExeName)) || File.Exists(Path.Combine(InstallDir, ExeName + ".config")))
                {
                logger.Error("Could not load configuration file for " + ExeName, e);
                throw;
                }
                try
                {
                    // With overwrite set to false, the copy throws if the exe already exists, and
                    // that failure takes the warning path below.
                    File.Copy(Assembly.GetExecutingAssembly().Location, Path.Combine(InstallDir, ExeName), false);
                    using (StreamWriter sw = new StreamWriter(Path.Combine(InstallDir, ExeName + ".config"), false))
                    {
                        // Default settings: SQL CE storage, ports 0, one scheduler thread, Windows
                        // authentication, and roleManager domain LOCALHOST. These match the
                        // fallbacks in ConnectionString and ProviderName.
                        sw.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
"<configuration>\r\n" +
"  <connectionStrings>\r\n" +
"    <add name=\"SchedulerDB\" providerName=\"System.Data.SqlServerCe.4.0\" connectionString=\"Data Source = |DataDirectory|SchedulerService.sdf\" />\r\n" +
"  </connectionStrings>\r\n" +
"  <appSettings>\r\n" +
"    <add key=\"admin_group\" value=\"BUILTIN\\Administrators\" />\r\n" +
"    <add key=\"group_behavior\" value=\"disabled\" />\r\n" +
"    <add key=\"listen_port\" value=\"0\" />\r\n" +
"    <add key=\"quartz.scheduler.exporter.port\" value=\"0\" />\r\n" +
"    <add key=\"quartz.dataSource.default.connectionString\" value=\"Data Source = |DataDirectory|SchedulerService.sdf\" />\r\n" +
"    <add key=\"quartz.dataSource.default.provider\" value=\"SqlServerCe-400\" />\r\n" +
"    <add key=\"quartz.threadPool.threadCount\" value=\"1\" />\r\n" +
"  </appSettings>\r\n" +
"  <system.web>\r\n" +
"    <compilation debug=\"true\" tempDirectory=\"\" />\r\n" +
"    <trace enabled=\"true\" pageOutput=\"false\" />\r\n" +
"    <authentication mode=\"Windows\" />\r\n" +
"    <authorization>\r\n" +
"      <allow users=\"*\" />\r\n" +
"    </authorization>\r\n" +
"    <roleManager defaultProvider=\"WindowsProvider\" enabled=\"true\" cacheRolesInCookie=\"false\" domain=\"LOCALHOST\">\r\n" +
"      <providers>\r\n" +
"        <add name=\"WindowsProvider\" type=\"System.Web.Security.WindowsTokenRoleProvider\" />\r\n" +
"      </providers>\r\n" +
"    </roleManager>\r\n" +
"  </system.web>\r\n" +
"</configuration>\r\n");
                    }
                    // Both files now exist, so if loading still fails, this call logs and rethrows
                    // instead of installing again.
                    Refresh();
                    return;
                }
                catch (Exception e2)
                {
                    logger.Warn("Could not install default config", e2);
                }
                // Rethrows e, the original open failure, not the install error.
                throw;
            }
        }
    }
}
