/*
 * Collects the outcome of a settings import: exceptions keyed by string, site names, imported job
 * keys, and the PGP, SSH and SSL keys found.
 */
namespace FenvaRen
{
    using Quartz;
    using System.Collections.Generic;

    public class ImportSettingsResults
    {
        public Dictionary<string, System.Exception> m_Failures = new Dictionary<string, System.Exception>();
        public HashSet<string> siteNames;
        public JobKey[] importedJobs;
        public HashSet<PGPKeyInfo> pgpKeys;
        public List<ImportKeyInfo> sshKeys;
        public List<ImportKeyInfo> sslCerts;

        /// <summary>
        /// Every collection starts empty except importedJobs, which stays null until something
        /// assigns it.
        /// </summary>
        public ImportSettingsResults()
        {
            this.siteNames = new HashSet<string>();
            this.pgpKeys = new HashSet<PGPKeyInfo>();
            this.sshKeys = new List<ImportKeyInfo>();
            this.sslCerts = new List<ImportKeyInfo>();
        }
    }
}
