/*
 * Handles X.509 certificates for a store directory reached through the config manager.
 * LoadCertFromFile and ImportCertificate both detect the certificate file's format, load it, and
 * take the private key from a separate file when the certificate lacks one. ImportCertificate then
 * writes the result into the store as a .pfx when a key is present, or as a .cer otherwise. It
 * names that file with GetCertString and saves any PFX password under the file's name.
 * GetCertificates reads the files back, looks passwords up by the same name, and adds
 * system-directory files only for names not already loaded from the store.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SBX509;

namespace FenvaRen
{
    /// <summary>
    /// Static class for SSL Cert Management routines
    /// </summary>
    public static class SSLCertManagement
    {
        /// <summary>
        /// Bases on a TElX509Certificate create a string summary based on Subject
        /// and Issuer common names.
        /// </summary>
        /// <param name="cert"></param>
        /// <returns></returns>
        public static string GetCertString(TElX509Certificate cert)
        {           
            // The name is the subject common name, with the issuer's appended after a dash when
            // the two differ, so a self-signed certificate gets just its own name.
            string namePart = cert.SubjectName.CommonName;
            if (cert.SubjectName.CommonName != cert.IssuerName.CommonName)
            {
                namePart += "-" + cert.IssuerName.CommonName;
            }
            // Strip off the wildcard if it exists
            if ((namePart.Length > 1) && (namePart.Substring(0, 1) == "*"))
            {
                // A leading * is dropped only when something follows it. *.host.test issued by
                // Test CA gives .host.test-Test CA, while a lone * stays as it is.
                namePart = namePart.Substring(1);
            }
            return namePart;
        }

        /// <summary>
        /// Loads the TElX509Certificate from the specified file.
        /// </summary>
        /// <param name="strCertFileName">File name containing the Cert to be loaded</param>
        /// <param name="strCertKeyName">File name of the key if one is used (can be null)</param>
        /// <param name="strCertPassword">Password used to encrypt file</param>
        /// <returns></returns>
        public static TElX509Certificate LoadCertFromFile(string strCertFileName, string strCertKeyName = null, string strCertPassword = "")
        {
            TElX509Certificate cert = new TElX509Certificate();            
            // FileShare.Read lets other readers open the file while this stream holds it; format
            // detection below is given the path, not the stream.
            using (FileStream inFile = new FileStream(strCertFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                TSBCertFileFormat fileFormat = TElX509Certificate.DetectCertFileFormat(strCertFileName);
                switch (fileFormat)
                {
                    // An unrecognised format fails immediately. The Close calls before each throw
                    // repeat what the using block does anyway.
                    case TSBCertFileFormat.cfUnknown:
                        inFile.Close();
                        throw new Exception("CertFile Format Unrecognised");
                    case TSBCertFileFormat.cfPEM:

                        // PEM and PFX loads take the password and return non-zero on failure,
                        // which becomes an exception here.
                        if (cert.LoadFromStreamPEM(inFile, strCertPassword) != 0)
                        {
                            inFile.Close();
                            throw new Exception("Could not load certificate, check passphrase");
                        }
                        break;
                    case TSBCertFileFormat.cfPFX:
                        if (cert.LoadFromStreamPFX(inFile, strCertPassword) != 0)
                        {
                            inFile.Close();
                            throw new Exception("Could not load certificate, check passphrase");
                        }
                        break;
                    case TSBCertFileFormat.cfSPC:
                        // SPC content is loaded without a password.
                        if (cert.LoadFromStreamSPC(inFile) != 0)
                        {
                            inFile.Close();
                            throw new Exception("Could not load certificate");
                        }
                        break;
                    default:
                        // Any other recognised format goes to the generic loader, whose result is
                        // not checked.
                        cert.LoadFromStream(inFile);
                        break;
                }
                inFile.Close();
            }
            // Check to see if the private key is stored as a seperate file with form
            if (strCertKeyName != null && strCertKeyName.Length > 0 && 
                !cert.PrivateKeyExists)
            {
                // The key file is read only when a name is given and the certificate carried no
                // key, so a key inside the certificate file wins over the separate file.
                using (FileStream inKey = new FileStream(strCertKeyName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Detection receives the path and the password. Only the NET, PEM and PVK
                    // formats load; kffUnknown, DER and any unlisted format throw.
                    TSBX509KeyFileFormat keyFileFormat = TElX509Certificate.DetectKeyFileFormat(strCertKeyName, strCertPassword);
                    switch (keyFileFormat)
                    {
                        case TSBX509KeyFileFormat.kffUnknown:
                            inKey.Close();
                            throw new Exception("KeyFile Format Unrecognised");
                        case TSBX509KeyFileFormat.kffNET:
                            if (cert.LoadKeyFromStreamNET(inKey, strCertPassword) != 0)
                            {
                                inKey.Close();
                                throw new Exception("Could not load key, check passphrase");
                            }
                            break;
                        case TSBX509KeyFileFormat.kffPEM:
                            if (cert.LoadKeyFromStreamPEM(inKey, strCertPassword) != 0)
                            {
                                inKey.Close();
                                throw new Exception("Could not load key, check passphrase");
                            }
                            break;
                        case TSBX509KeyFileFormat.kffPVK:
                            if (cert.LoadKeyFromStreamPVK(inKey, strCertPassword) != 0)
                            {
                                inKey.Close();
                                throw new Exception("Could not load key, check passphrase");
                            }
                            break;
                        default:
                            inKey.Close();
                            throw new Exception("KeyFile Format Unimplemented");
                    }
                    inKey.Close();
                }
            }
            // The returned certificate has no private key when none was embedded and no key file
            // was given.
            return cert;
        }

        /// <summary>
        /// Loads a certificate and if required an associated key file and encrypts
        /// these into a PFX file in the secure SSLRegedit store.
        /// </summary>
        /// <param name="strCertFileName">FileName containing the certificate</param>
        /// <param name="strCertKeyName">FileName containing the key for the certificate</param>
        /// <param name="strCertPassword">Password for the cert or key files</param>
        /// <param name="sslRegistry">Instance of the SSLRegedit object to write certificate to</param>
        /// <param name="allowCertOnly">Whether or not to allow a certificate without a key</param>
        /// <returns>String name value of the .pfx file(export .cer file if no key)</returns>
        public static string ImportCertificate(string strCertFileName, string strCertKeyName, string strCertPassword, IConfigManager sslRegistry, bool? allowCertOnly)
        {
            // The name is trimmed first, so a blank or whitespace-only name is rejected.
            strCertFileName = strCertFileName.Trim();
            if (strCertFileName.Length == 0)
            {
                throw new Exception("Certificate filename is required.");
            }
            FileInfo fi;
            try
            {
                // Errors from building FileInfo, such as invalid path characters, are rethrown
                // with the file name included.
                fi = new FileInfo(strCertFileName);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Could not use certificate file: {0}\r\n{1}", strCertFileName, ex.Message));
            }
            if (!(fi.Exists))
            {
                throw new Exception(String.Format("Certificate file does not exist.\r\n({0})", strCertFileName));
            }
            // If the file's full path equals the store path for its own name, it already lives in
            // the store. Its name is then returned without reloading or rewriting; every other
            // path writes a new store file.
            if (sslRegistry.GetStoreFilePath("SSL Certificates", fi.Name) != fi.FullName)
            {
                TElX509Certificate cert = new TElX509Certificate();
                // Loading follows the same format switch as LoadCertFromFile, and the using block
                // closes the stream on every throw.
                using (FileStream inFile = new FileStream(strCertFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    TSBCertFileFormat fileFormat = TElX509Certificate.DetectCertFileFormat(strCertFileName);
                    switch (fileFormat)
                    {
                        case TSBCertFileFormat.cfUnknown:
                            inFile.Close();
                            throw new Exception("CertFile Format Unrecognised");
                        case TSBCertFileFormat.cfPEM:

                            if (cert.LoadFromStreamPEM(inFile, strCertPassword) != 0)
                            {
                                throw new Exception("Could not load certificate, check passphrase");
                            }
                            break;
                        case TSBCertFileFormat.cfPFX:
                            if (cert.LoadFromStreamPFX(inFile, strCertPassword) != 0)
                            {
                                throw new Exception("Could not load certificate, check passphrase");
                            }
                            break;
                        case TSBCertFileFormat.cfSPC:
                            if (cert.LoadFromStreamSPC(inFile) != 0)
                            {
                                throw new Exception("Could not load certificate");
                            }
                            break;
                        default:
                            cert.LoadFromStream(inFile);
                            break;
                    }
                }
                // Firstly check to see if we want the cert only, to store the key it is advisable to
                // generate a key pair yourself.
                if(allowCertOnly.HasValue && allowCertOnly.Value)
                {
                    // When allowCertOnly is true, the certificate is stored as a .cer and returned
                    // at once, even if it carries a private key, and no key file is read.
                    string certName = GetCertString(cert);
                    certName += ".cer";
                    string certFilePath = sslRegistry.GetStoreFilePath("SSL Certificates", certName);                    
                    // FileMode.Create replaces any existing store file of the same name.
                    using (FileStream writeStream = new FileStream(certFilePath, FileMode.Create))
                    {
                        cert.SaveToStream(writeStream);
                    }
                    return certName;
                }
                // Check to see if the private key is stored as a seperate file with form
                if (!(cert.PrivateKeyExists))
                {
                    // strCertKeyName must be non-null here because it is trimmed before any check.
                    strCertKeyName = strCertKeyName.Trim();
                    // Attempt to derive the key filename
                    if (!allowCertOnly.HasValue || !allowCertOnly.Value)
                    {                        
                                               
                        // This is reached only when allowCertOnly is null or false, since true
                        // returned above. With no key name given, a .key file beside the
                        // certificate is used if it exists; server.crt looks for server.key.
                        if (strCertKeyName.Length == 0 && File.Exists(Path.ChangeExtension(strCertFileName, ".key")))
                        {
                            strCertKeyName = Path.ChangeExtension(strCertFileName, ".key");
                        }
                    }
                    // Attempt to load the key file, throw exception if it doesn't exist.
                    if (strCertKeyName.Length > 0)
                    {
                        // An explicitly named key file that is missing throws below. A derived
                        // .key file that is missing leaves the name empty, so loading is skipped.
                        if (File.Exists(strCertKeyName))
                        {
                            try
                            {
                                FileInfo kf = new FileInfo(strCertKeyName);
                                using (FileStream inKey = new FileStream(kf.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                                {
                                    // Unlike LoadCertFromFile, this switch also accepts DER key
                                    // files, which are loaded without a password.
                                    TSBX509KeyFileFormat keyFileFormat = TElX509Certificate.DetectKeyFileFormat(strCertKeyName, strCertPassword);
                                    switch (keyFileFormat)
                                    {
                                        case TSBX509KeyFileFormat.kffUnknown:
                                            throw new Exception("KeyFile Format Unrecognised");
                                        case TSBX509KeyFileFormat.kffDER:
                                            cert.LoadKeyFromStream(inKey);
                                            break;
                                        case TSBX509KeyFileFormat.kffPEM:
                                            if (cert.LoadKeyFromStreamPEM(inKey, strCertPassword) != 0)
                                            {
                                                throw new Exception("Could not load key, check passphrase");
                                            }
                                            break;
                                        case TSBX509KeyFileFormat.kffPVK:
                                            if (cert.LoadKeyFromStreamPVK(inKey, strCertPassword) != 0)
                                            {
                                                throw new Exception("Could not load key, check passphrase");
                                            }
                                            break;
                                        case TSBX509KeyFileFormat.kffNET:
                                            if (cert.LoadKeyFromStreamNET(inKey, strCertPassword) != 0)
                                            {
                                                throw new Exception("Could not load key, check passphrase");
                                            }
                                            break;
                                        default:
                                            throw new Exception("KeyFile Format Unimplemented");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure while reading the key, including the format errors
                                // thrown above, is reported under the certificate file name with
                                // the inner message appended.
                                throw new Exception(String.Format("Could not use certificate file: {0}\r\n{1}", strCertFileName, ex.Message));
                            }
                            
                        }
                        else
                        {
                            throw new Exception(String.Format("private key file does not exist.\r\n({0})", strCertKeyName));
                        }                        
                    }
                }
                // Bail out if certificate only
                if(!cert.PrivateKeyExists)
                {
                    // If there is still no private key, false rejects the import, while null falls
                    // through to storing a .cer just as true does.
                    if (allowCertOnly.HasValue && !allowCertOnly.Value)
                    {
                        throw new Exception("Certificate includes only a public key.\r\nPrivate key file is required if you do not select \"This certificate is for: encryption\""); 
                    }
                    else
                    {
                        // The .cer name is built the same way as the PFX name, so one certificate
                        // can have both files in the store.
                        string certName = GetCertString(cert);
                        certName += ".cer";
                        string certFilePath = sslRegistry.GetStoreFilePath("SSL Certificates", certName);
                        using (FileStream writeStream = new FileStream(certFilePath, FileMode.Create))
                        {
                            cert.SaveToStream(writeStream);
                        }
                        return certName;
                    }
                    
                }
                // A certificate with a key is written as a PFX protected by the same password that
                // was used to read the inputs, and an empty password is passed as is.
                string pfxName = GetCertString(cert);
                pfxName += ".pfx";
                string pfxFilePath = sslRegistry.GetStoreFilePath("SSL Certificates", pfxName);
                using (FileStream writeStream = new FileStream(pfxFilePath, FileMode.Create))
                {
                    // A non-zero result from the PFX save raises an exception instead of returning
                    // a name.
                    if (cert.SaveToStreamPFX(writeStream, strCertPassword) != 0)
                    {
                        throw new Exception("Could not save certificate to store");
                    }
                }
                // Store the password for the certificate if it is protected.
                if (strCertPassword.Length > 0)
                {
                    // The password is stored under the PFX file name, which GetCertificates uses
                    // to read it back.
                    sslRegistry.WritePassword("", pfxName, strCertPassword);
                }
                return pfxName;
            }
            // This is reached only for a file that already lives in the store.
            return fi.Name;
        }

        /// <summary>
        /// Returns a list of the certificates stored in the secure store
        /// </summary>
        /// <returns></returns>
        internal static Dictionary<string, TElX509Certificate> GetCertificates(IConfigManager registry, bool onlyKeyPairs)
        {
            // Both directories come from the config manager with an empty name, and the system one
            // may be empty.
            string storeKeyDir = registry.GetStoreFilePath("SSL Certificates", "");
            string systemKeyDir = registry.GetSystemFilePath("SSL Certificates", "");
            Dictionary<string, TElX509Certificate> certs = new Dictionary<string, TElX509Certificate>();

            // Load the PFX
            string[] PFXFiles = Directory.GetFiles(storeKeyDir, "*.pfx");
            // With onlyKeyPairs set, .cer files are never listed, so only PFX files are read.
            string[] CERFiles = new string[0];
            if (!onlyKeyPairs)
            {
                CERFiles = Directory.GetFiles(storeKeyDir, "*.cer");
            }
            // The two listings are joined into one array, with the PFX names first.
            string[] certificates = new string[PFXFiles.Length + CERFiles.Length];
            PFXFiles.CopyTo(certificates, 0);
            CERFiles.CopyTo(certificates, PFXFiles.Length);
            foreach (string fileName in certificates)
            {
                string key = Path.GetFileName(fileName);
                // The password is looked up by file name, matching how ImportCertificate stores
                // it; the value is used only for .pfx files.
                string certkey = registry.ReadPassword("", key);
                TElX509Certificate cert = new TElX509Certificate();
                using (FileStream readStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // A PFX that fails to load, for example with a wrong stored password, is left
                    // out without any error.
                    if (fileName.EndsWith(".pfx") && cert.LoadFromStreamPFX(readStream, certkey) == 0)
                    {
                        certs[key] = cert;
                    }
                    else if (fileName.EndsWith(".cer"))
                    {
                        // Only EElCertificateError is caught. Any other exception from a bad .cer
                        // escapes and aborts the whole listing.
                        try
                        {
                            cert.LoadFromStream(readStream);
                            certs[key] = cert;
                        }
                        catch (SBX509Ext.EElCertificateError)
                        {
                            // Ignore bad certificates
                        }
                    }
                    readStream.Close();
                }
            }

            // Load the system certificates
            if (systemKeyDir.Length > 0 && storeKeyDir != systemKeyDir)
            {
                // System files are read only when configured and distinct from the store. A name
                // already loaded from the store is skipped, but a store file that failed to load
                // leaves room for the system copy.
                string[] PFXFiles2 = Directory.GetFiles(systemKeyDir, "*.pfx");
                string[] CERFiles2 = new string[0];
                if (!onlyKeyPairs)
                {
                    CERFiles2 = Directory.GetFiles(systemKeyDir, "*.cer");
                }                
                string[] certificates2 = new string[PFXFiles2.Length + CERFiles2.Length];
                PFXFiles2.CopyTo(certificates2, 0);
                CERFiles2.CopyTo(certificates2, PFXFiles2.Length);
                foreach (string fileName in certificates2)
                {
                    string key = Path.GetFileName(fileName);
                    // Names are compared with the extension, so a system server.cer is still added
                    // beside a store server.pfx.
                    if (!certs.ContainsKey(key))
                    {
                        TElX509Certificate cert = new TElX509Certificate();
                        using (FileStream readStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            // The system PFX load also passes the stream length, and its password
                            // comes from the same lookup by file name.
                            if (fileName.EndsWith(".pfx") && cert.LoadFromStreamPFX(readStream, registry.ReadPassword("", key), (int)readStream.Length) == 0)
                            {
                                certs[key] = cert;
                            }
                            else if (fileName.EndsWith(".cer"))
                            {
                                try
                                {
                                    cert.LoadFromStream(readStream);
                                    certs[key] = cert;
                                }
                                catch (SBX509Ext.EElCertificateError)
                                {
                                    // Ignore bad certificates
                                }
                            }
                            readStream.Close();
                        }
                    }

                }
            }
            
            // Keys are bare file names with their extensions, so a .pfx and a .cer with the same
            // base name appear as separate entries.
            return certs;
        }
    }
}
