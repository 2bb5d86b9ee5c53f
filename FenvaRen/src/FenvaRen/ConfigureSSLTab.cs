namespace FenvaRen
{
    /// <summary>
    /// The Configurator's SSL page: the certificate list with its default written to FTP\CertFileName.
    /// </summary>
    public class ConfigureSSLTab : SSLCertificates
    {
        public ConfigureSSLTab(IConfigManager registry, string ProgramTitle)
        {
            Initialize(registry, ProgramTitle);
        }
    }
}
