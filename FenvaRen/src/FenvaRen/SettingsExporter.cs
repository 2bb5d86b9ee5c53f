/*
 * Builds one settings archive file: a version.txt entry plus one nested zip per settings
 * directory, each first written to a temporary stream. ExportAll picks the directories (the
 * current user and machine scopes, or the machine scope plus every sibling profile directory) and
 * can first dump the scheduler database beside the machine settings. ExportConfig calls the
 * config's own export, names the nested zip after the owning account, and hands the directory to
 * the recursive ZipDirectory, which applies the export flags and exclusions. A ref data directory
 * and timestamp are threaded through every call and updated by ZipDirectory.
 */
namespace FenvaRen
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.ComponentModel;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using Common.Logging;
    using ICSharpCode.SharpZipLib.Zip;
    using Microsoft.Win32;
    using FenvaRen.Schedule;

    public static class SettingsExporter
    {
        /// <summary>
        /// Maps absolute paths to entry names by cutting a fixed-length prefix, the export
        /// directory path, and switching backslashes to the forward slashes zip names use.
        /// </summary>
        private class NameTransformer : ICSharpCode.SharpZipLib.Core.INameTransform
        {
            int length_;
            internal NameTransformer(int length)
            {
                this.length_ = length;
            }


            /// <summary>
            /// Directory entries get a trailing slash so the zip records them as folders.
            /// </summary>
            public string TransformDirectory(string name)
            {
                return name.Substring(length_).Replace('\\', '/') + '/';
            }

            /// <summary>
            /// The two keyring files under a PGP Keys folder are stored as Export.skr and
            /// Export.pkr; every other file keeps its relative name.
            /// </summary>
            public string TransformFile(string name)
            {
                if(name.EndsWith(@"PGP Keys\Robo-FTP.skr"))
                {
                    return name.Substring(length_).Replace(@"Robo-FTP.skr", "Export.skr").Replace('\\', '/');
                }
                if (name.EndsWith(@"PGP Keys\Robo-FTP.pkr"))
                {
                    return name.Substring(length_).Replace(@"Robo-FTP.pkr", "Export.pkr").Replace('\\', '/');
                }
                return name.Substring(length_).Replace('\\', '/');
            }
        }

        /// <summary>
        /// Writes a fixed ASCII version string into a temporary stream; the position is left at the
        /// end, so ExportAll seeks back to zero before copying it.
        /// </summary>
        private static TempFileStream CreateVersionFile()
        {
            TempFileStream retVal = new TempFileStream("version.txt", FileShare.None, 4096);
            string version = "3.11.0";
            byte[] versionChars = System.Text.Encoding.ASCII.GetBytes(version);
            retVal.Write(versionChars, 0, versionChars.Length);
            return retVal;
        }

        /// <summary>
        /// Recursively adds the children of exportPathInfo. The export flags only filter at depth
        /// 0, except the FrameWork\ini and PGP Keys rules, which apply at any depth. Once a directory passes,
        /// its contents are taken whole, apart from the exclude prefixes.
        /// </summary>
        private static void ZipDirectory(ZipOutputStream zipStream, ZipEntryFactory eFact, DirectoryInfo exportPathInfo, int item, string message, int count, ILog logger, BackgroundWorker backgroundWorker, RoboXMLConfig config, string excludeLogs, string excludeDebug, string excludeData, string excludeAspTemp, int depth, bool exportConfig, bool exportPGP, bool exportScheduler, bool exportFiles, ref string datadir, ref DateTime dtData)
        {
            FileSystemInfo[] exportFileInfos = exportPathInfo.GetFileSystemInfos();
            // The index starts at 4 and maxItem adds 3, so progress within a directory is offset
            // past the steps ExportConfig already reported.
            int subItem = 4;

            int maxItem = exportFileInfos.Length + 3;
            foreach(FileSystemInfo fsInfo in exportFileInfos)
            {
                // Because && binds tighter than ||, each line is a separate way to pass: config
                // and the top-level PGP Keys, SchedulerExport.sdf and FrameWork entries need depth
                // 0, anything with a PGP Keys folder in its path or FrameWork\ini in it passes at
                // any depth, and exportFiles takes every name except the listed special ones.
                if(exportConfig && depth==0 && (fsInfo.Name == "export.xml" || fsInfo.Name == "config.xml") ||
                    exportPGP && depth == 0 && (fsInfo.Name == "PGP Keys") ||
                    exportPGP && fsInfo.FullName.Contains(Path.DirectorySeparatorChar + "PGP Keys" + Path.DirectorySeparatorChar) ||
                    exportScheduler && depth == 0 && (fsInfo.Name == "SchedulerExport.sdf" || fsInfo.Name == "FrameWork") || 
                    exportScheduler && fsInfo.FullName.Contains(@"\FrameWork\ini") ||
                    exportFiles && fsInfo.Name != "export.xml" && fsInfo.Name != "config.xml" && fsInfo.Name != "PGP Keys" && fsInfo.Name != "SchedulerService.sdf" && fsInfo.Name != "SchedulerExport.sdf" && fsInfo.Name != "FrameWork")
                {
                    // Prefix tests skip the log, debug, FrameWork data (case-insensitive) and
                    // asptemp trees, and the config's own file is skipped by a case-insensitive
                    // full-path compare.
                    if(!fsInfo.FullName.StartsWith(excludeLogs) &&
                        !fsInfo.FullName.StartsWith(excludeDebug) && !fsInfo.FullName.ToLower().StartsWith(excludeData.ToLower())
                        && !fsInfo.FullName.StartsWith(excludeAspTemp) &&
                        string.Compare(fsInfo.FullName, config.FileName, true) != 0)
                    {
                        // Only the top-level call tracks this, since recursive calls pass an empty
                        // datadir; any passing entry newer than dtData makes the directory being
                        // listed the new datadir.
                        if (datadir.Length > 0 && fsInfo.LastWriteTime > dtData)
                        {
                            datadir = exportPathInfo.FullName;
                            dtData = fsInfo.LastWriteTime; 
                        }

                        if(backgroundWorker != null)
                        {
                            // Integer arithmetic: with item 2, count 2 and five entries, maxItem
                            // is 8 and the first report is 4*2/(8*2) = 0.
                            backgroundWorker.ReportProgress(subItem++ * item / (maxItem * count), string.Format("{0}, {1}", message, fsInfo.FullName));
                        }
                        if((fsInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                        {
                            // Fresh locals give the recursion an empty datadir, so nested entries
                            // never change the caller's tracked directory.
                            string dd = "";
                            DateTime dt = DateTime.MaxValue;
                            zipStream.PutNextEntry(eFact.MakeDirectoryEntry(fsInfo.FullName));
                            ZipDirectory(zipStream, eFact, (DirectoryInfo) fsInfo, item, message, count, logger, backgroundWorker, config, excludeLogs, excludeDebug, excludeData, excludeAspTemp, depth + 1, exportConfig, exportPGP, exportScheduler, exportFiles, ref dd, ref dt);
                        }
                        else
                        {
                            FileInfo fileInfo = fsInfo as FileInfo;
                            if(fileInfo != null)
                            {
                                try
                                {
                                    // FileShare.ReadWrite lets files another process holds open
                                    // for writing still be read; a file that cannot be opened or
                                    // copied is logged and the walk continues.
                                    using (FileStream fsInput = new FileStream(fsInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                    {
                                        ZipEntry toAdd = eFact.MakeFileEntry(fsInfo.FullName);
                                        // Size -1 marks the length as unknown, so the entry is
                                        // streamed without a size known up front.
                                        toAdd.Size = -1;
                                        zipStream.PutNextEntry(toAdd);
                                        fsInput.CopyTo(zipStream);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    logger.WarnFormat("Could not open {0}", ex, fsInfo.FullName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a profile directory to an account name, falling back in three stages.
        /// </summary>
        private static string FindOwnerOfProfile(DirectoryInfo exportDir)
        {
            DirectorySecurity ds = exportDir.GetAccessControl();
            NTAccount acc = ds.GetOwner(typeof (NTAccount)) as NTAccount;
            var accList = acc.Value.Split(new [] {'\\'});
            var accname = accList[accList.Length - 1];
            // A substring test, so a directory name that merely contains the user name also
            // matches.
            if(exportDir.Name.Contains(accname))
                return acc.Value;

            // When the owner does not match, the registry profile list is scanned for a profile
            // whose path ends in this directory's name, and that profile's SID is translated to an
            // account.
            RegistryKey sidkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList");
            foreach(string sid in sidkey.GetSubKeyNames())
            {
                RegistryKey user = sidkey.OpenSubKey(sid);
                if(user != null)
                {
                    var path = user.GetValue("ProfileImagePath") as string;
                    if (path != null && Path.GetFileName(path) == exportDir.Name)
                    {
                        SecurityIdentifier sidid = new SecurityIdentifier(sid);
                        return (sidid.Translate(typeof(NTAccount)) as NTAccount).Value;
                    }
                }
            }
            // With no match anywhere, the bare directory name is used as the owner.
            return exportDir.Name;
        }

        /// <summary>
        /// exports the config and returns a full path to the file. The file should be deleted when done with it.
        /// </summary>
        static TempFileStream ExportConfig(RoboXMLConfig config, int item, int count, bool exportForCurrentUser, string password, BackgroundWorker backgroundWorker, ILog logger, bool decryptPasswords, bool exportScheduler, bool exportConfig, bool exportPGP, bool exportFiles, ref string dataDir, ref DateTime dtData)
        {
            // config.Export writes the settings out and returns a path; dropping its last ten
            // characters gives the directory to zip, whose length the name transform also cuts.
            string filename = config.Export(decryptPasswords, null);
            string zipRoot = "ProgramData";
            string owner = "System Wide";
            try
            {
                string zipPath = filename.Substring(0, filename.Length - 10);
                DirectoryInfo exportDir = new DirectoryInfo(zipPath);

                if(backgroundWorker != null)
                {
                    backgroundWorker.ReportProgress(2 * item / count);
                }
                // Machine-wide defaults apply only to a non-user scope whose path contains
                // \ProgramData\; anything else is treated as one user's profile.
                if(config.Scope == ConfigScope.UserConfigFile || filename.Contains(@"\ProgramData\") == false)
                {
                    owner = FindOwnerOfProfile(exportDir);
                    if(exportForCurrentUser)
                    {
                        zipRoot = "CurrentUser";
                    }
                    else
                    {
                        var tokens = owner.Split(new[] {'\\'});
                        if(tokens.Length > 1)
                        {
                            if(tokens[0] == Environment.MachineName)
                            {
                                zipRoot = string.Format("{0}@MachineName", tokens[1]);
                            }
                            else
                            {
                                zipRoot = string.Format("{0}@{1}", tokens[1], tokens[0]);
                            }
                        }
                        else
                        {
                            // An owner with no backslash, such as a bare directory name, is used
                            // as is.
                            zipRoot = owner;
                        }
                    }
                }
                string progressMessage = string.Format("Exporting {0} settings", owner);
                if(logger != null) logger.InfoFormat(progressMessage);
                if(backgroundWorker != null)
                {
                    backgroundWorker.ReportProgress(3 * item / count, progressMessage);
                }

                // Exclude paths are formed by appending straight onto zipPath, and ZipDirectory
                // tests them as prefixes of full paths.
                string excludeLogs = zipPath + "Logs";
                string excludeDebug = zipPath + "Debug";
                string excludeData = zipPath + @"FrameWork\data";
                string excludeAspTemp = zipPath + @"FrameWork\asptemp";

                // zipRoot is passed as the temp stream's first argument, just as version.txt is in
                // CreateVersionFile, and ExportAll names the outer entry from the stream's
                // ObjName.
                TempFileStream tfs = new TempFileStream(zipRoot, FileShare.None, 4096);
                ZipEntryFactory eFact = new ZipEntryFactory(ZipEntryFactory.TimeSetting.LastWriteTimeUtc);
                eFact.NameTransform = new NameTransformer(zipPath.Length);

                using (ZipOutputStream zipStream = new ZipOutputStream(tfs))
                {
                    // Disposing the zip stream finishes the archive but, with IsStreamOwner false,
                    // leaves tfs open so it can be returned and later copied.
                    zipStream.IsStreamOwner = false;
                    // Zip64 is turned off for both the nested and the outer archives.
                    zipStream.UseZip64 = UseZip64.Off;

                    // An empty password leaves the nested zip unencrypted; the same password also
                    // encrypts the outer archive.
                    if (password.Length > 0)
                    {
                        zipStream.Password = password;
                    }

                    ZipDirectory(zipStream, eFact, exportDir, item, progressMessage, count, logger, backgroundWorker, config, excludeLogs, excludeDebug, excludeData, excludeAspTemp, 0, exportConfig, exportPGP, exportScheduler, exportFiles, ref dataDir, ref dtData);

                }
                return tfs;
            }
            catch (Exception ex)
            {
                // Logs with the owner resolved so far, deletes any file at the zipRoot path and
                // rethrows so the caller decides whether to skip this directory.
                if(logger != null) logger.Warn("Could not export config for " + owner, ex);
                if(File.Exists(zipRoot)) File.Delete(zipRoot);
                throw;
            }
        }

        public static void ExportAll(string fileName, bool exportForCurrentUser, string password, RoboConfigManager<RoboXMLConfig> configManager, BackgroundWorker backgroundWorker, ILog logger, bool decryptPasswords, bool exportConfig, bool exportPGP, bool exportScheduler, bool exportFiles)
        {
            // Progress runs from 1 here, through the per-directory steps, to 95 before the final
            // archive is written.
            if(backgroundWorker != null) backgroundWorker.ReportProgress(1);

            DateTime dtData = DateTime.MinValue;
            string dataDir;
            string idf;

            // dataDir starts as the configured data path, so ZipDirectory's tracking is active in
            // the top-level calls; dtData starts at MinValue so the first passing entry always
            // sets it.
            ConfigHelpers.GetConfigPaths(out dataDir, out idf);

            using (TempFileStreamList tfsList = new TempFileStreamList())
            {

                // The version entry is added first so it is the first entry of the outer archive.
                tfsList.Add(CreateVersionFile());
                if (exportForCurrentUser)
                {
                    try
                    {
                        // In current-user mode an UnauthorizedAccessException on the machine-wide
                        // settings is swallowed, so the user's own settings are still exported;
                        // other exceptions propagate.
                        tfsList.Add(ExportConfig(configManager.LMConfig, 1, 2, exportForCurrentUser, password, backgroundWorker, logger, decryptPasswords, 
                            false, exportConfig, exportPGP, exportFiles, ref dataDir, ref dtData));
                    }
                    catch (UnauthorizedAccessException)
                    { }
                    // Both current-user calls pass false for the scheduler flag, so no scheduler
                    // file is taken in this mode.
                    tfsList.Add(ExportConfig(configManager.CUConfig, 2, 2, exportForCurrentUser, password, backgroundWorker, logger, decryptPasswords, 
                        false, exportConfig, exportPGP, exportFiles, ref dataDir, ref dtData));
                }
                else
                {
                    // Every subdirectory of the parent of idf is treated as a profile folder
                    // containing a config.xml.
                    var programDataDir = new DirectoryInfo(idf).Parent;
                    DirectoryInfo[] users = programDataDir.GetDirectories();
                    // The extra item counts the machine-wide export; subItem is post-incremented
                    // in the loop, so the machine export and the first profile are both reported
                    // as item 1.
                    int maxItem = users.Length + 1;
                    int subItem = 1;
                    string file = null;
                    try
                    {
                        // Any scheduler failure is logged and the export continues without the
                        // scheduler file.
                        if (exportScheduler)
                        {
                            try
                            {
                                if (backgroundWorker != null)
                                {
                                    backgroundWorker.ReportProgress(2, "Exporting Scheduler Groups and Jobs");
                                }
                                // The default export filename is "SchedulerExport.sdf"
                                file = Path.Combine(configManager.AppDataDir,"SchedulerExport.sdf");
                                // This ensures that the Scheduler database is accesible
                                try
                                {
                                    // The live scheduler export is tried first; if it throws, a
                                    // separate scheduler built from the sandbox Quartz config
                                    // exports the database instead.
                                    ScheduleStore scheduleStore = new ScheduleStore(configManager, null);
                                    var scheduler = ScheduleStore.Store.Scheduler;
                                    RoboSchedulerProxyFactory.SchedulerExtensions.ExportScheduleDB("RoboExport",
                                        file, decryptPasswords);
                                }
                                catch (Exception x)
                                {
                                    logger.Warn("Could not access scheduler", x);
                                    var schedulerFactory = new Quartz.Impl.StdSchedulerFactory(ImportExport.SandboxQuartzConfig);
                                    var sched = (Quartz.Impl.StdScheduler)schedulerFactory.GetScheduler().GetAwaiter().GetResult();
                                    try
                                    {
                                        ImportExport.ExportSchedulerToDB(sched, ScheduleStore.Store.InstallDir,
                                                                         "RoboExport", file, decryptPasswords);
                                    }
                                    finally
                                    {
                                        // The sandbox scheduler is shut down in finally so it is
                                        // not left running after a failed export.
                                        sched.Shutdown().GetAwaiter().GetResult();
                                    }
                                }
                                logger.Info("Scheduler data exported successfully");
                            }
                            catch (Exception x)
                            {
                                logger.Error("Could not access scheduler database", x);
                            }
                        }
                        // Only the machine-wide export passes exportScheduler, so only it takes a
                        // top-level SchedulerExport.sdf.
                        tfsList.Add(ExportConfig(configManager.LMConfig, subItem, maxItem, exportForCurrentUser, password, backgroundWorker, logger, decryptPasswords, 
                            exportScheduler, exportConfig, exportPGP, exportFiles, ref dataDir, ref dtData));
                    }
                    finally
                    {
                        // The scheduler export file is deleted even when the machine-wide export
                        // throws, since its contents are by then inside the nested zip or lost.
                        if (file != null && File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                    foreach (DirectoryInfo subDir in users)
                    {     
                        try
                        {
                            // Each profile gets its own RoboXMLConfig from its config.xml; a
                            // failure is logged and that profile is skipped, so one bad profile
                            // does not stop the rest.
                            tfsList.Add(ExportConfig(new RoboXMLConfig(subDir.FullName + @"\config.xml"), subItem++, maxItem, exportForCurrentUser, password, backgroundWorker, logger, decryptPasswords, 
                                false, exportConfig, exportPGP, exportFiles, ref dataDir, ref dtData));
                        }
                        catch (Exception x)
                        {
                            if(logger != null) logger.Error("Could not export config for " + subDir, x);
                        }
                    }
                }

                // A fixed timestamp is used for every outer entry, and false in MakeFileEntry
                // keeps the factory from reading the file system for these names.
                ZipEntryFactory eFact = new ZipEntryFactory(DateTime.Now);


                if(backgroundWorker != null)
                {
                    backgroundWorker.ReportProgress(95, fileName);
                }
                // FileMode.Create overwrites any existing file at fileName.
                using (FileStream fsOutput = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    using (ZipOutputStream zipStream = new ZipOutputStream(fsOutput))
                    {
                        zipStream.UseZip64 = UseZip64.Off;

                        if (password.Length > 0)
                        {
                            zipStream.Password = password;
                        }

                        foreach (TempFileStream str in tfsList)
                        {
                            ZipEntry toAdd = eFact.MakeFileEntry(str.ObjName, false);
                            // Size -1 streams each nested zip without declaring its length up
                            // front.
                            toAdd.Size = -1;
                            zipStream.PutNextEntry(toAdd);
                            // Each temp stream was left at its end after writing, so it is rewound
                            // before being copied into the outer archive.
                            str.Seek(0, SeekOrigin.Begin);
                            str.CopyTo(zipStream);

                        }
                    }
                }
            }
        }
    }
}
