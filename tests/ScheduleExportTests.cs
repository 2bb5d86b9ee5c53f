/*
 * Tests the scheduler export and import path and the settings archive code. The constructor gives
 * each test its own temp folder and Dispose removes it. NewStore builds SQL Server CE scheduler
 * databases in that folder. The scheduler test carries a job from a source store, through an
 * archive store, into a fresh store, and checks that the install folder in its data is rewritten.
 * The other tests read the nested zip that a settings export writes, and check that a non-zip
 * archive is refused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.IO;
using System.Linq;
using FenvaRen;
using FenvaRen.Schedule;
using ICSharpCode.SharpZipLib.Zip;
using Quartz;
using Xunit;

public class ScheduleExportTests : IDisposable
{
    const string Provider = "System.Data.SqlServerCe.4.0";
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets a fresh, unique folder and
    /// tests cannot see each other's databases or archives.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "sched-" + Guid.NewGuid().ToString("N"));

    public ScheduleExportTests()
    {
        Directory.CreateDirectory(dir);
    }

    public void Dispose()
    {
        // The recursive flag also removes the .sdf stores and archives the test left inside.
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// A new scheduler database with the product's schema, as the service makes it.
    /// </summary>
    string NewStore(string name)
    {
        string connectionString = "Data Source=" + Path.Combine(dir, name);
        // The returned factory opens connections to the file-based store that OpenOrCreateDB
        // creates or finds in dir.
        DbProviderFactory factory = DataStore.OpenOrCreateDB(Provider, connectionString, dir);
        using (DbConnection connection = factory.CreateConnection())
        {
            connection.ConnectionString = connectionString;
            connection.Open();
            SQLLookup lookup = SQLLookupFactory.Load(Provider);
            // Runs the provider's creation scripts for the Quartz tables, the scheduler tables and
            // the database version, in that order.
            foreach (SQLLookupQ key in new[] { SQLLookupQ.CREATE_QUARTZ26, SQLLookupQ.CREATE_SCHEDULER311, SQLLookupQ.CREATE_DBVERS })
            {
                ScheduleStore.RunBatch(connection, lookup.Get(key));
            }
        }
        return connectionString;
    }

    [Fact]
    public void ExportedSchedulerData_ImportsIntoAFreshStore()
    {
        // The installation the jobs come from: one job with a daily trigger.
        string source = NewStore("SchedulerService.sdf");
        // Every store in this test uses the table prefix ROBO311_, which matches the prefix the
        // schema scripts create.
        IScheduler live = ImportExport.GetDBScheduler("RoboSource", "ROBO311_", source, Provider);
        IJobDetail job = JobBuilder.Create<RoboJob>().WithIdentity("nightly", "Default")
            .UsingJobData("script", @"C:\Old Install\Scripts\nightly.s").StoreDurably().Build();
        ITrigger trigger = TriggerBuilder.Create().WithIdentity("daily", "Default").ForJob(job)
            .WithCronSchedule("0 0 2 * * ?").Build();
        // The Quartz calls are asynchronous, so GetAwaiter().GetResult() blocks until each one
        // finishes. Passing true replaces any job or trigger with the same key.
        live.ScheduleJob(job, new HashSet<ITrigger> { trigger }, true).GetAwaiter().GetResult();

        // Export: the jobs go to the archive's database with the install folder made portable.
        Dictionary<IJobDetail, HashSet<ITrigger>> exported = ImportExport.GetSchedulerData(live);
        live.Shutdown().GetAwaiter().GetResult();
        string archive = NewStore("SchedulerExport.sdf");
        // The first argument is the install folder being replaced. Together with the token at the
        // import, C:\Old Install\Scripts\nightly.s must come back as D:\New
        // Install\Scripts\nightly.s.
        ImportExport.PutDBSchedulerData(@"C:\Old Install", "RoboExport", "ROBO311_", archive, Provider, exported);

        // Import into a fresh store, as the service does with the archive's database.
        Dictionary<IJobDetail, HashSet<ITrigger>> imported = ImportExport.GetDBSchedulerData("RoboExport", "ROBO311_", archive, Provider);
        IScheduler fresh = ImportExport.GetDBScheduler("RoboFresh", "ROBO311_", NewStore("Fresh.sdf"), Provider);
        try
        {
            // The |InstallDir| token is swapped for the new install folder as jobs are written
            // into the fresh scheduler.
            ImportExport.PutSchedulerData("|InstallDir|", @"D:\New Install", imported, fresh);

            IJobDetail copy = fresh.GetJobDetail(new JobKey("nightly", "Default")).GetAwaiter().GetResult();
            Assert.Equal(typeof(RoboJob), copy.JobType);
            Assert.Equal(@"D:\New Install\Scripts\nightly.s", copy.JobDataMap["script"]);
            ITrigger copied = fresh.GetTriggersOfJob(copy.Key).GetAwaiter().GetResult().Single();
            Assert.Equal("0 0 2 * * ?", ((ICronTrigger)copied).CronExpressionString);
            // Imported jobs never fire until someone resumes them.
            Assert.Equal(TriggerState.Paused, fresh.GetTriggerState(copied.Key).GetAwaiter().GetResult());
        }
        finally
        {
            // Shutting down in finally stops the fresh scheduler even when an assertion fails.
            fresh.Shutdown().GetAwaiter().GetResult();
        }
    }

    [Fact]
    public void SettingsExportWithPgpKeys_TakesTheKeyFiles()
    {
        // The machine-wide settings and the current user's folder, as the programs leave them.
        RoboConfigManager<RoboXMLConfig> config = new RoboConfigManager<RoboXMLConfig>(ConfigHelpers.c_strConfigName, ConfigScope.Machine, true);
        config.Write("ExportTest", "machine");
        new RoboConfigManager<RoboXMLConfig>(ConfigHelpers.c_strConfigName, ConfigScope.User, true).Write("ExportTest", "user");
        string machineDir, userDir;
        ConfigHelpers.GetConfigPaths(out machineDir, out userDir);
        // TrimEnd drops a trailing backslash from the machine folder before PGP Keys is appended.
        string keys = Path.Combine(machineDir.TrimEnd('\\'), "PGP Keys");
        Directory.CreateDirectory(keys);
        string key = Path.Combine(keys, "ExportTest.pkr");
        File.WriteAllText(key, "public key ring");

        // Export with the PGP keys only.
        string archive = Path.Combine(dir, "settings.rsz");
        try
        {
            // Of the boolean switches, only the one that selects PGP keys is true, so the key file
            // must reach the archive by that switch alone.
            SettingsExporter.ExportAll(archive, false, "", config, null, null, false, false, true, false, false);
        }
        finally
        {
            // The key lives in the real machine settings folder, so it is deleted even if the
            // export throws.
            File.Delete(key);
        }

        using (ZipFile outer = new ZipFile(archive))
        using (MemoryStream machine = new MemoryStream())
        {
            // The archive's ProgramData entry is itself a zip. It is copied into memory because a
            // SharpZipLib ZipFile needs a seekable stream, which an entry's input stream does not
            // give.
            outer.GetInputStream(outer.GetEntry("ProgramData")).CopyTo(machine);
            using (ZipFile inner = new ZipFile(machine))
                Assert.Contains(inner.Cast<ZipEntry>(), e => e.Name.EndsWith("ExportTest.pkr"));
        }
    }

    [Fact]
    public void BadArchive_IsRefused()
    {
        string bad = Path.Combine(dir, "settings.rsz");
        // A plain text file makes the zip reader fail when it opens the archive.
        File.WriteAllText(bad, "this is not a settings archive");

        ImportSettingsFileCore importer = new ImportSettingsFileCore(bad, null, "", ImportDestination.Original, null);
        DoWorkEventArgs args = new DoWorkEventArgs(null);

        // Import reports the failure by returning false and placing the exception in args.Result,
        // rather than throwing it.
        Assert.False(importer.Import(null, args));
        Assert.IsType<ICSharpCode.SharpZipLib.Zip.ZipException>(args.Result);
    }
}
