/*
 * Builds a self-signed RSA certificate with BouncyCastle, writes it as PEM to a temp file, and
 * checks that SSLCertManagement.LoadCertFromFile throws EElLicenseError once the crypto library's
 * licence key has been set. The temp file is removed in a finally block whether or not the
 * assertion holds.
 */
using System;
using System.IO;
using FenvaRen;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SBUtils;
using Xunit;

namespace Tests
{
    public class CertificateTests
    {
        [Fact]
        public void LoadingACertificateFileMeetsTheCryptoLibrarysLicenceRefusal()
        {
            // A self-signed certificate in a PEM file, as the SSL page's import takes one.
            RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
            // A 2048-bit key pair; its private half signs the certificate its public half goes
            // into, so the issuer and subject share one name.
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair keys = generator.GenerateKeyPair();
            X509V3CertificateGenerator certificate = new X509V3CertificateGenerator();
            X509Name name = new X509Name("CN=test.example.com");
            certificate.SetSerialNumber(BigInteger.One);
            certificate.SetIssuerDN(name);
            certificate.SetSubjectDN(name);
            // NotBefore one day back keeps the certificate already valid when it is loaded.
            certificate.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certificate.SetNotAfter(DateTime.UtcNow.AddDays(30));
            certificate.SetPublicKey(keys.Public);
            // The Guid's "N" format gives 32 hex digits without hyphens, so each run writes its
            // own file.
            string file = Path.Combine(Path.GetTempPath(), "CertificateTests-" + Guid.NewGuid().ToString("N") + ".pem");
            using (StreamWriter writer = new StreamWriter(file))
                new PemWriter(writer).WriteObject(certificate.Generate(new Asn1SignatureFactory("SHA256WithRSA", keys.Private)));

            // The key the programs set before any window is made; the library accepts none.
            __Global.SetLicenseKey("YOUR_SECUREBLACKBOX_LICENSE_KEY");
            try
            {
                // Assert.Throws fails the test if the call returns normally or throws any other
                // exception type.
                Assert.Throws<EElLicenseError>(() => SSLCertManagement.LoadCertFromFile(file, null, ""));
            }
            finally
            {
                // Runs even when the assertion fails, so no PEM file is left in the temp folder.
                File.Delete(file);
            }
        }
    }
}
