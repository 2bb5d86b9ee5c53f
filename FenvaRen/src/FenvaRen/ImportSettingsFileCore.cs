/*
 * Imports an exported settings archive. Import copies each outer zip entry except version.txt into
 * a TempFileStream named after the entry, then hands each stream to ImportZipStream, which opens
 * it as an inner zip and extracts it into a folder chosen from the stream name or from a fixed
 * destination. The scheduler database and PGP key exports are routed elsewhere, and an extracted
 * export.xml is merged into that folder's config.xml. The folder then gets an owner account with
 * full control. Outcomes accumulate in ImportSettingsResults, and progress goes to an optional
 * callback.
 */
using Common.Logging;
using FenvaRen;
using FenvaRen.Native;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace FenvaRen
{
    public class ImportSettingsFileCore
    {
        string fileName;
        private RoboConfigManager<RoboXMLConfig> m_ConfigManager;
        /// <summary>
        /// Used for both outer and inner archives; it must not be null since its Length is read,
        /// and empty means no password.
        /// </summary>
        string password;
        /// <summary>
        /// CU or LM fixes one destination folder for every inner archive; any other value lets
        /// ImportZipStream choose per stream name.
        /// </summary>
        ImportDestination importDestination;
        public ImportSettingsResults ImportSettingsResults { get; private set; }

        ILog logger = LogManager.GetLogger<ImportSettingsFile>();
        public delegate void ProgressHandler(int percentProgress, object userState);
        /// <summary>
        /// Optional; ReportProgress does nothing when it is null, so Import can run without a
        /// BackgroundWorker.
        /// </summary>
        ProgressHandler reportProgress;

        public ImportSettingsFileCore(string a_fileName, RoboConfigManager<RoboXMLConfig> a_configManager, string a_password, 
            ImportDestination a_destination,
            ProgressHandler a_ReportProgress)
        {
            fileName = a_fileName;
            m_ConfigManager = a_configManager;
            password = a_password;
            importDestination = a_destination;
            reportProgress = a_ReportProgress;

            ImportSettingsResults = new ImportSettingsResults();
        }

        public void ReportProgress(int percentProgress, object userState)
        {
            if (reportProgress != null)
                reportProgress(percentProgress, userState);
        }
        /// <summary>
        /// Maps a stream name of the form account@domain to a folder beside the current user's
        /// config folder and updates account to the mapped user. The last @-part is the domain,
        /// with the literal MachineName replaced by this machine's name, and the first part is the
        /// account; a name without @ uses itself for both. If domain\account does not translate,
        /// the account alone is tried and the domain taken from the result. If that fails too, the
        /// incoming account is kept and no profile match is attempted.
        /// </summary>
        private string FindUserFromName(string p, ref NTAccount account)
        {
            string[] parts = p.Split('@');
            string domainName = parts[parts.Length - 1]; //last one is domain, its possible it also contains the username without the @bit, so only consider the last
            if(domainName == "MachineName")
                domainName = Environment.MachineName;
            string accountName = parts[0];

            SecurityIdentifier securityIdentifier;
            try
            {
                // Round-tripping through the SID turns the name into the system's canonical
                // account form.
                securityIdentifier = (new NTAccount(domainName, accountName)).Translate(typeof(SecurityIdentifier)) as SecurityIdentifier;
                account = securityIdentifier.Translate(typeof(NTAccount)) as NTAccount;
            }
            catch //if they don't match up, maybe username moved, but they migth still translate using domain/computername
            {
                try
                {
                    securityIdentifier = (new NTAccount("", accountName)).Translate(typeof(SecurityIdentifier)) as SecurityIdentifier;
                    account = securityIdentifier.Translate(typeof(NTAccount)) as NTAccount;
                    domainName = account.Value.Split('\\')[0];
                }
                catch(Exception e)
                {
                    logger.WarnFormat("Could not map user for {0}", e, p);
                    // account still holds the caller's default, the current user, whose SID is
                    // used instead.
                    securityIdentifier = account.Translate(typeof(SecurityIdentifier)) as SecurityIdentifier;
                    domainName = null;
                }
            }

            // The folder must sit exactly one level below the parent of the current user's config
            // folder. A name such as ..\x or a\b resolves to a different parent and is rejected
            // with IdentityNotMappedException, which Import logs before skipping the stream.
            FileInfo fileInfo = new FileInfo(m_ConfigManager.CUConfig.FileName);
            DirectoryInfo parentInfo = fileInfo.Directory.Parent;
            string destinationFolder = string.Format("{0}\\{1}", parentInfo.FullName, p);
            if (string.Compare(Path.GetDirectoryName(Path.GetFullPath(destinationFolder)), parentInfo.FullName, true) != 0)
                throw new IdentityNotMappedException(string.Format("{0} does not name a folder within {1}", p, parentInfo.FullName));

            if (domainName != null)
            {
                logger.InfoFormat("Mapped {0} to {1}\\{2}", p, domainName, accountName);
                //is it this user?
                var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList");
                foreach (string subKeyName in key.GetSubKeyNames())
                {
                    var subKey = key.OpenSubKey(subKeyName);
                    // A subkey without ProfileImagePath uses the system directory path, so that
                    // folder's last segment is compared instead.
                    string profileImagePath = (string)subKey.GetValue("ProfileImagePath", Environment.SystemDirectory);
                    string profileFolder = profileImagePath.Substring(profileImagePath.LastIndexOf('\\')+1);
                    if (subKeyName == securityIdentifier.Value) //val of sid
                        return string.Format("{0}\\{1}\\", parentInfo.FullName, profileFolder);

                    if(string.Compare(destinationFolder, string.Format("{0}\\{1}", parentInfo.FullName, profileFolder), true) == 0)
                    {
                        return string.Format("{0}\\{1}.{2}\\", parentInfo.FullName, accountName, domainName);
                    }
                }
            }
            
            // Unmapped names, and mapped ones with no matching profile, use the folder named after
            // the stream name itself.
            return destinationFolder + "\\";
        }

        /// <summary>
        /// Extracts one inner archive. With no fixed destination the stream name chooses:
        /// ProgramData goes to the install ProgramData folder owned by Administrators, CurrentUser
        /// to the current user's config folder, and any other name to FindUserFromName's folder and
        /// account. A fixed destination containing ProgramData also switches to Administrators.
        /// progress is a local copy, so its increments only number this stream's messages and do
        /// not advance Import's counter.
        /// </summary>
        private void ImportZipStream(TempFileStream stream, string destination, int progress)
        {
            // The default owner is the account running the import.
            NTAccount owner = System.Security.Principal.WindowsIdentity.GetCurrent().User.Translate(typeof(NTAccount)) as NTAccount;

            //work out the destination to unzip to
            bool bProgramData = false;
            if (destination == null)
            {
                if (stream.ObjName == "ProgramData")
                {
                    owner = new NTAccount(@"BUILTIN\Administrators");
                    destination = m_ConfigManager.InstallDir + "\\ProgramData\\";
                    bProgramData = true;
                }
                else if (stream.ObjName == "CurrentUser")
                {
                    DirectoryInfo parentInfo = Directory.GetParent(m_ConfigManager.CUConfig.FileName);
                    destination = parentInfo.FullName + "\\";
                }
                else
                {
                    destination = FindUserFromName(stream.ObjName, ref owner);
                }
            }
            else if(destination.Contains("ProgramData"))
            {
                bProgramData = true;
                owner = new NTAccount(@"BUILTIN\Administrators");
            }
            if (!Directory.Exists(destination))
            {
                Directory.CreateDirectory(destination);
            }

            // The trailing separator makes the prefix test below reject sibling folders;
            // …\ProgramData2\x does not start with …\ProgramData\.
            if (!destination.EndsWith(@"\"))
                destination += @"\";

            string destinationFullPath = Path.GetFullPath(destination);

            // Import left the stream's position at its end after filling it, so it is rewound
            // before the zip reader opens it.
            stream.Seek(0, SeekOrigin.Begin);

            using (ICSharpCode.SharpZipLib.Zip.ZipFile zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(stream))
            {
                //workout the password, either blank or from password holder
                if (password.Length > 0)
                    zip.Password = this.password;

                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zip)
                {
                    string destPath = Path.GetFullPath(Path.Combine(destination, entry.Name));
                    // Entries whose names resolve outside the destination, such as ../x, are
                    // skipped instead of written.
                    if (!destPath.StartsWith(destinationFullPath, StringComparison.OrdinalIgnoreCase))
                    {
                        logger.WarnFormat("Skipping {0}, it resolves outside of {1}", entry.Name, destinationFullPath);
                        continue;
                    }

                    if (entry.IsDirectory)
                    {
                        if (!Directory.Exists(destPath))
                            Directory.CreateDirectory(destPath);
                    }
                    else
                    {
                        //report progress
                        ReportProgress(progress++, entry.Name);

                        string file = entry.Name;
                        // The scheduler database is imported only when the destination is
                        // ProgramData. Its bytes go to ImportScheduleDB, the result or the
                        // exception is recorded in ImportSettingsResults, and the file is never
                        // written to disk.
                        if (file == "SchedulerExport.sdf")
                        {
                            if (bProgramData)
                            {
                                //import the scheduler db
                                try
                                {
                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        zip.GetInputStream(entry).CopyTo(ms);
                                        this.ImportSettingsResults.importedJobs = FenvaRen.Schedule.RoboSchedulerProxyFactory.SchedulerExtensions.ImportScheduleDB("RoboExport", "ROBO311_", ms.ToArray());
                                    }
                                }
                                catch (Exception e)
                                {
                                    logger.Error("Could not import scheduler data", e);
                                    this.ImportSettingsResults.m_Failures.Add("Scheduler", e);
                                }
                            }
                            else
                               logger.Warn(string.Format("importing scheduler data not supported to {0}", destination));
                        }
                        else if (file.Contains(@"PGP Keys/Export"))
                        {
                            // Any entry under a PGP Keys/Export path (zip entry names use forward
                            // slashes) is merged into the destination's keyrings instead of being
                            // extracted. The buffer is rewound so the key import reads from its
                            // start.
                            using (MemoryStream ms = new MemoryStream())
                            {
                                zip.GetInputStream(entry).CopyTo(ms);
                                ms.Seek(0, SeekOrigin.Begin);
                                ImportKeyFile(destination, ms, this.ImportSettingsResults);
                            }
                        }
                        else
                        {
                            //extract the file..
                            try
                            {
                                // FileMode.Create overwrites an existing file. A failure to open,
                                // for example when no earlier directory entry created the entry's
                                // folder, is logged and the entry skipped.
                                using (FileStream fs = new FileStream(destPath, FileMode.Create, FileAccess.Write))
                                {
                                    zip.GetInputStream(entry).CopyTo(fs);
                                }
                            }
                            catch (Exception e)
                            {
                                logger.WarnFormat("Could not open {0}", e, destPath);
                            }
                        }
                    }
                }
            }

            //check for export.xml in the destination folder, this is an optional XML based configuration file.
            if (File.Exists(destination + @"export.xml"))
            {
                // An extracted export.xml is merged into config.xml in the same folder and then
                // deleted, so a later run does not apply it again. When it is absent, progress
                // still advances one step to keep the numbering aligned.
                ReportProgress(progress++, string.Format("Importing configuration data into {0} config.xml", Path.GetFileName(destination)));
                RoboXMLConfig exportConfig = new RoboXMLConfig(destination + @"config.xml");
                exportConfig.Import(destination + @"export.xml", this.ImportSettingsResults);
                File.Delete(destination + @"export.xml");
            }
            else
                progress++;

            //setup the file premissions.. 
            ReportProgress(progress++, "Setting file permissions in " + destination);
            // Grants the owner inherited full control on the destination. Then, holding
            // SeRestorePrivilege for the using block, it makes that account owner of the folder
            // and everything under it, since Windows requires that privilege to assign an owner
            // other than the caller. Ownership failures are only logged, while a failure adding
            // the rule aborts the whole import.
            var dInfo = new DirectoryInfo(destination);
            {
                var dSecurity = dInfo.GetAccessControl();

                dSecurity.AddAccessRule(new FileSystemAccessRule(owner,
                                                                 FileSystemRights.FullControl,
                                                                 InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                                 PropagationFlags.None,
                                                                 AccessControlType.Allow));
                dInfo.SetAccessControl(dSecurity);

                //take ownership
                try
                {
                    using (new SeRestorePrivilege())
                    {
                        ImportSettingsFileCore.UpdateDirectoryOwner(dInfo, owner);
                    }
                }
                catch (Exception e)
                {
                    logger.ErrorFormat("Could not set {0} as owner of {1}", e, owner, dInfo.FullName);
                }
            }
        }
        /// <summary>
        /// Description: Updates the directory owner
        /// </summary>
        /// <param name="dInfo">Directory whos owner to update</param>
        /// <param name="account">New owner</param>
        private static void UpdateDirectoryOwner(DirectoryInfo dInfo, NTAccount account)
        {
            // Depth first: sets the folder's owner, then each file's and each subfolder's
            // recursively. The first failure throws out of the whole walk and leaves later items
            // unchanged.
            DirectorySecurity dSecurity = dInfo.GetAccessControl();
            dSecurity.SetOwner(account);
            dInfo.SetAccessControl(dSecurity);
            foreach (FileSystemInfo fsInfo in dInfo.GetFileSystemInfos())
            {
                if (fsInfo.Attributes.HasFlag(FileAttributes.Directory))
                    UpdateDirectoryOwner(fsInfo as DirectoryInfo, account);
                else
                {
                    var fileInfo = fsInfo as FileInfo;
                    if (fileInfo != null)
                    {
                        FileSecurity f = fileInfo.GetAccessControl();
                        f.SetOwner(account);
                        fileInfo.SetAccessControl(f);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the PGP Keys folder under the destination if needed and imports the stream into
        /// its .pkr and .skr keyring files, logging the message ImportKeyRing returns.
        /// destinationDir must end with a separator, which ImportZipStream ensures.
        /// </summary>
        private void ImportKeyFile(string destinationDir, Stream ImportStream, ImportSettingsResults results)
        {
            //setup path to Robo-FTP key ring files
            string pgpKeyDir = destinationDir + @"PGP Keys\";
            if (!Directory.Exists(pgpKeyDir)) Directory.CreateDirectory(pgpKeyDir);
            string pubKeyRingFile = pgpKeyDir + @"Robo-FTP.pkr";
            string secKeyRingFile = pgpKeyDir + @"Robo-FTP.skr";

            //Import it...
            logger.Info(PGPKeyManagement.ImportKeyRing(ImportStream, pubKeyRingFile, secKeyRingFile, results));
        }

        /// <summary>
        /// Runs the import without a BackgroundWorker; the outcome is only the returned bool.
        /// </summary>
        public bool Import() { return Import(null, null); }
        /// <summary>
        /// Matches the DoWork signature: on success e.Result is null, and on failure it holds the
        /// exception and false is returned. A stream whose user cannot be mapped is logged and
        /// skipped, while any other exception stops the whole import.
        /// </summary>
        public bool Import(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                string destinationDir = null;

                // With CU or LM, that config file's folder with its trailing backslash is used for
                // every stream; otherwise it stays null and each stream picks its own.
                if (this.importDestination == ImportDestination.CU)
                    destinationDir = m_ConfigManager.CUConfig.FileName.Substring(0, m_ConfigManager.CUConfig.FileName.LastIndexOf('\\') +1);
                else if (this.importDestination == ImportDestination.LM)
                    destinationDir = m_ConfigManager.LMConfig.FileName.Substring(0, m_ConfigManager.LMConfig.FileName.LastIndexOf('\\') + 1);

                int progress = 0; //used for ReportProgress
                // Every entry is copied fully into a temp stream before any extraction, so the
                // outer archive is already closed when the inner ones are processed; the list is
                // disposed when the block ends.
                using (TempFileStreamList streams = new TempFileStreamList())
                {
                    using (ICSharpCode.SharpZipLib.Zip.ZipFile zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(this.fileName))
                    {
                        //workout the password, either blank or from password holder
                        if (password.Length > 0)
                            zip.Password = this.password;

                        //Copy the files to temp streams
                        foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zip)
                        {
                            ReportProgress(progress, entry.Name);
                            if (entry.Name == "version.txt")
                                continue;

                            TempFileStream s = new TempFileStream(entry.Name, FileShare.None, 4096);
                            zip.GetInputStream(entry).CopyTo(s);
                            streams.Add(s);

                            // Copying accounts for 10 points per stored entry.
                            progress += 10;
                        }
                    }

                    //now import each...
                    foreach (TempFileStream stream in streams)
                    {
                        try
                        {
                            ImportZipStream(stream, destinationDir, progress);
                            // Splits what remains up to 100 evenly: three stored entries give 30
                            // after copying, then (100 − 30) / 3 = 23 per stream, reaching 99
                            // before the final 100. A stream skipped for an unmapped user adds
                            // nothing, and an empty list never reaches this division.
                            progress += (100 - streams.Count * 10) / streams.Count;
                        }
                        catch (System.Security.Principal.IdentityNotMappedException ee)
                        {
                            logger.WarnFormat("Could not map settings for {0} to a local user", (Exception)ee, stream.ObjName);
                        }
                    }
                }

                ReportProgress(100, "Import completed");

                if (e != null)
                    e.Result = null;
            }
            catch (Exception ex)
            {
                if (e != null)
                    e.Result = ex;
                return false;
            }
            return true;
        }

    }
}
