/*
 * Builds a plain-text report from an ImportSettingsResults and shows it in a read-only text box.
 * The constructor renders it once. Test rechecks every imported SSH key and SSL certificate,
 * writes success or an error message back into the results, and renders the report again. Each
 * category becomes a titled, indented section through AppendSection, and KeyLines formats the key
 * entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace FenvaRen
{
    /// <summary>
    /// Lists what an import brought in: sites, PGP keys, SSH keys, SSL certificates, scheduled
    /// jobs, and the parts that failed. Test then loads each imported SSH key and SSL certificate
    /// with the password imported for it and shows which ones could not be loaded.
    /// </summary>
    public partial class PostImportReport : Form
    {
        private ImportSettingsResults m_Results;
        private IConfigManager m_Registry;

        public PostImportReport(ImportSettingsResults results, IConfigManager registry)
        {
            InitializeComponent();
            m_Results = results;
            m_Registry = registry;
            ShowReport();
        }

        /// <summary>
        /// Records success or the error of each key and certificate in the results, then shows them.
        /// </summary>
        public void Test()
        {
            Cursor = Cursors.WaitCursor;
            IConfigManager sshRegistry = m_Registry.DescendPath("SSH Keys", true);
            for (int i = 0; i < m_Results.sshKeys.Count; i++)
            {
                // The entry is copied into a local and stored back at index i after the attempt,
                // so the list ends up holding the updated success and errmsg.
                ImportKeyInfo info = m_Results.sshKeys[i];
                try
                {
                    string file = sshRegistry.GetLoadFilePath("SSH Keys", info.name);
                    string password = sshRegistry.ReadPassword("", info.name);
                    SBSSHKeyStorage.TElSSHKey key = new SBSSHKeyStorage.TElSSHKey();
                    int res = key.LoadPrivateKey(file, password);
                    // Success needs both a zero load result and IsSSHKeyValid. The load code goes
                    // into the message: a result of 5 gives "Could not load key (5)", and a key
                    // that loads but fails validation gives "(0)".
                    info.success = res == 0 && SSHKeyManagement.IsSSHKeyValid(key, file, password, sshRegistry);
                    if (!info.success)
                        info.errmsg = "Could not load key (" + res + ")";
                }
                catch (Exception e)
                {
                    info.success = false;
                    info.errmsg = e.Message;
                }
                m_Results.sshKeys[i] = info;
            }

            IConfigManager sslRegistry = m_Registry.DescendPath("SSL Certificates", true);
            for (int i = 0; i < m_Results.sslCerts.Count; i++)
            {
                ImportKeyInfo info = m_Results.sslCerts[i];
                try
                {
                    string file = sslRegistry.GetLoadFilePath("SSL Certificates", info.name);
                    string password = sslRegistry.ReadPassword("", info.name);
                    // Names ending in ".key" are read as PEM private keys using the whole file
                    // length. All other names are loaded as certificates.
                    if (info.name.EndsWith(".key"))
                    {
                        // The private key of a signing request.
                        using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            info.success = new SBX509.TElX509Certificate().LoadKeyFromStreamPEM(fs, password, (int)fs.Length) == 0;
                        }
                        if (!info.success)
                            info.errmsg = "Could not load key, check passphrase";
                    }
                    else
                    {
                        // Here success only means that no exception was thrown, because the call's
                        // result is not examined.
                        SSLCertManagement.LoadCertFromFile(file, null, password);
                        info.success = true;
                    }
                }
                catch (Exception e)
                {
                    info.success = false;
                    info.errmsg = e.Message;
                }
                m_Results.sslCerts[i] = info;
            }
            Cursor = Cursors.Default;
            ShowReport();
        }

        private void ShowReport()
        {
            StringBuilder report = new StringBuilder();
            AppendSection(report, "Sites", m_Results.siteNames);
            List<string> pgpKeys = new List<string>();
            foreach (PGPKeyInfo key in m_Results.pgpKeys)
                pgpKeys.Add(key.keyid + "  " + key.userID + (key.pubprivtype == PGPKeyInfo.key_type.privatekey ? " (private)" : ""));
            AppendSection(report, "PGP Keys", pgpKeys);
            AppendSection(report, "SSH Keys", KeyLines(m_Results.sshKeys));
            AppendSection(report, "SSL Certificates", KeyLines(m_Results.sslCerts));
            List<string> jobs = new List<string>();
            // A null job list gives an empty section, which AppendSection prints as "(none)".
            if (m_Results.importedJobs != null)
            {
                foreach (Quartz.JobKey job in m_Results.importedJobs)
                    jobs.Add(job.ToString());
            }
            AppendSection(report, "Scheduled Jobs", jobs);
            List<string> failures = new List<string>();
            foreach (KeyValuePair<string, Exception> failure in m_Results.m_Failures)
                failures.Add(failure.Key + ": " + failure.Value.Message);
            AppendSection(report, "Failures", failures);
            textBoxReport.Text = report.ToString();
            // Puts the caret at the start with nothing selected.
            textBoxReport.Select(0, 0);
        }

        private static List<string> KeyLines(List<ImportKeyInfo> keys)
        {
            List<string> lines = new List<string>();
            foreach (ImportKeyInfo key in keys)
            {
                // An entry reads, for example, "site.key (no password imported): OK". An entry
                // that is not successful and has no errmsg, such as one not yet tested, shows only
                // its name and flag.
                string line = key.name;
                if (key.nopwprovided)
                    line += " (no password imported)";
                if (key.success)
                    line += ": OK";
                else if (key.errmsg != null)
                    line += ": " + key.errmsg;
                lines.Add(line);
            }
            return lines;
        }

        private static void AppendSection(StringBuilder report, string title, IEnumerable<string> lines)
        {
            report.AppendLine(title + ":");
            // Counting while enumerating is needed because the lines arrive as an IEnumerable. An
            // empty section prints "Title:", then "    (none)", then a blank line.
            int count = 0;
            foreach (string line in lines)
            {
                report.AppendLine("    " + line);
                count++;
            }
            if (count == 0)
                report.AppendLine("    (none)");
            report.AppendLine();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
