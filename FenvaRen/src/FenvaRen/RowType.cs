/*
 * Row kind, numbered 0–4: a header, site, PGP key, SSH key or SSL certificate.
 */
namespace FenvaRen
{
    public enum RowType
    {
        Header = 0,
        Site = 1,
        PGPKey = 2,
        SSHKey = 3,
        SSLCert = 4
    }
}
