/*
 * Manages SSH private keys kept in a store directory and an optional system directory, turning
 * them into public-key lines and storage names. GetKeys and ImportKey both load keys through the
 * key-storage library and pass each one to IsSSHKeyValid. IsSSHKeyValid accepts the library's own
 * check first and otherwise runs openssl.exe from the configured install directory. A key not
 * already in OpenSSH format is re-exported to that format under a throwaway passphrase before
 * OpenSSL sees it. ImportKey writes a key's passphrase to the config manager under its keyID, and
 * GetKeys reads it back by the stored file's name, so those two names must match.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Web;
using System.Diagnostics;
using System.Security.Cryptography;
using Common.Logging;

namespace FenvaRen
{
    /// <summary>
    /// Static class to handle loading SSH keys from the SSLRegedit key store
    /// </summary>
    public static class SSHKeyManagement
    {
        /// <summary>
        /// Loads the list of keys from the key store
        /// </summary>
        /// <returns>Dictionary with the key file name as key and the public key string as value</returns>
        public static Dictionary<string, string> GetKeys(IConfigManager registry)
        {
            // Both directories come from the config manager with an empty file name. The system
            // one may be empty, which disables the second pass below.
            String storeKeyDir = registry.GetStoreFilePath("SSH Keys", "");
            String systemKeyDir = registry.GetSystemFilePath("SSH Keys", "");
            Dictionary<string, string> keyList = new Dictionary<string, string>();
            // This store listing is kept for the system pass, which skips any file whose name
            // appears here, even when the store copy failed validation.
            string[] keyFiles = Directory.GetFiles(storeKeyDir);
            foreach (string keyFile in Directory.GetFiles(storeKeyDir, "*"))
            {
                // The bare file name is both the dictionary key and the name under which the
                // password is looked up.
                string key = Path.GetFileName(keyFile); ;
                SBSSHKeyStorage.TElSSHKey privateKey = new SBSSHKeyStorage.TElSSHKey();
                string password = registry.ReadPassword("", key);
                // The load result is not checked here; whether the key is listed depends only on
                // IsSSHKeyValid.
                privateKey.LoadPrivateKey(keyFile, password);

                if(IsSSHKeyValid(privateKey, keyFile, password, registry))
                {
                    // Setting the comment to the file name makes GetKeyString end with that name,
                    // giving "<type> <base64> server" for a file named server.
                    privateKey.Comment = key;
                    string keyID = GetKeyString(privateKey);
                    // Add cannot collide here because file names within one directory are unique.
                    keyList.Add(key, keyID);
                }
            }
            // The system directory is read only when it is configured and differs from the store
            // directory, and store files take precedence over system files with the same name.
            if (systemKeyDir.Length > 0 && storeKeyDir != systemKeyDir)
            {
                List<string> keyDict = new List<string>(Array.ConvertAll(keyFiles, f => Path.GetFileName(f)));
                foreach (string keyFile in Directory.GetFiles(systemKeyDir, "*"))
                {
                    if (!keyDict.Contains(Path.GetFileName(keyFile)))
                    {
                        string key = Path.GetFileName(keyFile);
                        SBSSHKeyStorage.TElSSHKey privateKey = new SBSSHKeyStorage.TElSSHKey();
                        string password = registry.ReadPassword("", key);
                        privateKey.LoadPrivateKey(keyFile, password);

                        if (IsSSHKeyValid(privateKey, keyFile, password, registry))
                        {
                            privateKey.Comment = key;
                            string keyID = GetKeyString(privateKey);
                            // The indexer is used, but the name filter above already keeps any
                            // store entry from being replaced.
                            keyList[key] = keyID;
                        }
                    }
                }
            }
            // Keys that failed validation are simply absent, and no error is reported for them.
            return keyList;
        }

        /// <summary>
        /// Converts a SSH Key into it's SSH Key Identification string
        /// used for ssh clients: algorithm, base64 public key and comment.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetKeyString(SBSSHKeyStorage.TElSSHKey key)
        {
            string keyType = "";
            int keyBlobSize = 0;
            byte[] keyBuffer = new byte[0];
            // The first call passes an empty buffer so that the library fills in keyBlobSize and
            // keyType. The second call then writes the blob into a buffer of exactly that size.
            key.SavePublicKeyToBlob(ref keyType, keyBuffer, 0, ref keyBlobSize);
            keyBuffer = new byte[keyBlobSize];
            key.SavePublicKeyToBlob(ref keyType, keyBuffer, 0, ref keyBlobSize);
            // keyType is reused to build the result: the algorithm name, a space, and then the
            // Base64 of the public key blob.
            keyType = keyType + " " + Convert.ToBase64String(keyBuffer);
            // Without a comment the line has only the two fields.
            if (key.Comment.Length > 0)
            {
                keyType = keyType + " " + key.Comment;
            }
            return keyType;
        }

        /// <summary>
        /// Converts a SSH Key into a filename safe unique KeyID, this is derived
        /// either from the key comment or if this doesn't exist, as a hashed ID
        /// based on the 128bit MD5 digest.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetKeyID(SBSSHKeyStorage.TElSSHKey key)
        {
            // Don't convert comment suffixed keys
            if (key.Comment.Length > 0)
            {
                return key.Comment;
            }

            // Without a comment, the ID comes from the 16-byte MD5 fingerprint, which the library
            // exposes as four parts A to D.
            byte[] dataBytes = new byte[16];
            SBTypes.TMessageDigest128 fingerprint = key.FingerprintMD5;
            // Each part contributes the first four bytes of BitConverter.GetBytes, in the
            // machine's byte order, filling offsets 0, 4, 8 and 12.
            Buffer.BlockCopy(BitConverter.GetBytes(fingerprint.A), 0, dataBytes, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(fingerprint.B), 0, dataBytes, 4, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(fingerprint.C), 0, dataBytes, 8, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(fingerprint.D), 0, dataBytes, 12, 4);

            // UrlTokenEncode produces Base64 using '-' and '_' instead of '+' and '/', drops the
            // padding and appends the padding count as a digit. 16 bytes give 22 characters plus
            // "2", 23 in all, with no path-separator characters.
            return HttpServerUtility.UrlTokenEncode(dataBytes);
        }

        /// <summary>
        /// Quotes a value as a single command line argument.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string QuoteArgument(string value)
        {
            // Builds one argument that the standard Windows command-line parsing splits back into
            // exactly value. Backslashes are escaped only where they precede a quote or the
            // closing quote.
            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            // A null value is treated as empty and yields "" (two quote characters).
            foreach (char ch in value ?? "")
            {
                if (ch == '\\')
                {
                    // Backslashes are held back until the next character shows whether they need
                    // doubling.
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    // Before a literal quote, n backslashes become 2n+1: 2n stand for the
                    // backslashes and one escapes the quote. The input a\"b therefore becomes
                    // "a\\\"b".
                    quoted.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    // Backslashes that are not followed by a quote are literal and are copied
                    // unchanged.
                    quoted.Append('\\', backslashes);
                }
                quoted.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so they do not escape the closing quote; C:\dir\
            // becomes "C:\dir\\".
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        /// <summary>
        /// Checks the keyfile using openssl
        /// </summary>
        /// <param name="key"></param>
        /// <param name="keyContents"></param>
        /// <param name="strKeyFile"></param>
        /// <param name="strKeyPassphrase"></param>
        /// <param name="sshRegistry"></param>
        private static bool IsOpenSSHKeyValidOpenSSL(
            SBSSHKeyStorage.TElSSHKey key,
            string keyContents,
            string strKeyFile,
            string strKeyPassphrase,
            IConfigManager sshRegistry)
        {
            // isValid is captured by the output handler and only becomes true there. Every error
            // path leaves it false.
            var isValid = false;
            try
            {
                // InstallDir is concatenated directly, so it must end with a path separator.
                string opensslPath = sshRegistry.InstallDir + "openssl.exe";

                string keyType;
                // Only RSA and DSA map to an OpenSSL subcommand. Any other algorithm throws into
                // the catch below, and the key counts as invalid.
                switch (key.Algorithm)
                {
                    case (int)SBSSHKeyStorage.TSBSSHKeyAlgorithm.kaRSA:
                        keyType = "rsa";
                        break;
                    case (int)SBSSHKeyStorage.TSBSSHKeyAlgorithm.kaDSA:
                        keyType = "dsa";
                        break;
                    default:
                        throw new Exception(string.Format("Unknown SSHKey algorithm for {0}", strKeyFile));
                }
                // The key is not named on the command line; OpenSSL reads it from standard input.
                // The passphrase is quoted so that spaces or quotes in it survive argument
                // parsing.
                ProcessStartInfo processInfo = new ProcessStartInfo(
                    opensslPath,
                    string.Format("{0} -passin pass:{1} -check", keyType, QuoteArgument(strKeyPassphrase)));
                processInfo.CreateNoWindow = true;
                processInfo.UseShellExecute = false;
                // OPENSSL_CONF points OpenSSL at the openssl.cnf file in the install directory.
                // Setting EnvironmentVariables requires UseShellExecute to be false, as it is
                // above.
                processInfo.EnvironmentVariables["OPENSSL_CONF"] = sshRegistry.InstallDir + "openssl.cnf";
                processInfo.RedirectStandardOutput = true;
                processInfo.RedirectStandardInput = true;
                Process p = new Process();
                p.StartInfo = processInfo;
                // The handler is called once per output line and finally with null Data at end of
                // output. The first line containing the substring marks the key valid, and later
                // lines change nothing.
                p.OutputDataReceived += (sender, args) =>
                {
                    if (!isValid && args.Data != null && args.Data.Contains("SA key ok"))
                    {
                        isValid = true;
                    }
                };
                p.Start();
                // Reading starts before the key is written, so a full output pipe cannot stall
                // OpenSSL while input is still being sent.
                p.BeginOutputReadLine();
                p.StandardInput.Write(keyContents);
                // Closing standard input signals end of input so OpenSSL can finish reading the
                // key.
                p.StandardInput.Close();
                // The parameterless WaitForExit also waits for redirected asynchronous output to
                // finish, so isValid is settled when it is returned.
                p.WaitForExit();
            }
            catch (Exception ex)
            {
                // Failures, including a missing openssl.exe, are logged and not rethrown; callers
                // see only false.
                ILog log = LogManager.GetLogger("SSHKeyManagement");
                log.ErrorFormat("Error when checking key {0} w/ OpenSSL: {1}", strKeyFile, ex.Message);
            }
            return isValid;
        }
       
        /// <summary>
        /// Converts SBSSH key to an openssh key, then checks using openssl
        /// </summary>
        /// <param name="key"></param>
        /// <param name="strKeyFile"></param>
        /// <param name="strKeyPassphrase"></param>
        /// <param name="sshRegistry"></param>
        private static bool IsSSH2KeyValidOpenSSL(
            SBSSHKeyStorage.TElSSHKey key,
            string strKeyFile,
            string strKeyPassphrase,
            IConfigManager sshRegistry)
        {
            var isValid = false;
            try
            {
                // A fresh 30-letter passphrase of A to Z is made on each call. It protects only
                // the temporary export, and the same value is handed to the check below instead of
                // the caller's passphrase.
                var random = RandomNumberGenerator.Create();
                var randomBytes = new byte[30];
                random.GetBytes(randomBytes);
                string _passphrase = "";
                for (int i = 0; i < 30; i++)
                    _passphrase += (char)('A' + randomBytes[i] % 26);

                // This changes the KeyFormat of the caller's key object, so later saves of that
                // same object use the OpenSSH format.
                key.KeyFormat = SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSH;
                // The export goes into a fixed 8 KB buffer, with its length passed by reference
                // alongside it.
                var buffer = new byte[1024*8];
                int bufferLength = 1024*8;
                key.SavePrivateKey(ref buffer, ref bufferLength, _passphrase);
                var str = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
                // The exported text is checked by OpenSSL as the key contents, paired with the
                // generated passphrase.
                isValid = IsOpenSSHKeyValidOpenSSL(key, str, strKeyFile, _passphrase, sshRegistry);
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("SSHKeyManagement");
                log.ErrorFormat("Error when checking SSH2 key {0} w/ OpenSSL: {1}", strKeyFile, ex.Message);
            }
            return isValid;
        }

        /// <summary>
        /// Verifies a key with OpenSSL, converting it to the
        /// OpenSSH format first when it is in another format.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="strKeyFile"></param>
        /// <param name="strKeyPassphrase"></param>
        /// <param name="sshRegistry"></param>
        private static bool IsSSHKeyValidOpenSSL(SBSSHKeyStorage.TElSSHKey key, string strKeyFile, string strKeyPassphrase, IConfigManager sshRegistry)
        {
            // The original file is read in full, but only the OpenSSH branch uses this text.
            var keyContents = File.ReadAllText(strKeyFile);

            // The branch is chosen by the format's enum name. A format whose name contains OpenSSH
            // is sent as read from disk, and every other format is re-exported first.
            if (key.KeyFormat.ToString().Contains("OpenSSH"))
            {
                return IsOpenSSHKeyValidOpenSSL(key, keyContents, strKeyFile, strKeyPassphrase, sshRegistry);
            }
            return IsSSH2KeyValidOpenSSL(key, strKeyFile, strKeyPassphrase, sshRegistry);
        }

        /// <summary>
        /// Wrapper to hide OpenSSL function
        /// </summary>
        /// <param name="key"></param>
        /// <param name="strKeyFile"></param>
        /// <param name="strKeyPassphrase"></param>
        /// <param name="sshRegistry"></param>
        /// <returns></returns>
        public static bool IsSSHKeyValid(SBSSHKeyStorage.TElSSHKey key, string strKeyFile, string strKeyPassphrase, IConfigManager sshRegistry)
        {
            // The library's own validation runs first, and OpenSSL, with its process launch, runs
            // only when that returns false.
            if (key.IsKeyValid())
            {
                return true;
            }
            
            return IsSSHKeyValidOpenSSL(key, strKeyFile, strKeyPassphrase, sshRegistry);
        }

        /// <summary>
        /// Import an SSH Key from a client program, note if the password
        /// is incorrect this function actually returns no error but the key
        /// comment will be corrupted when it converts to another format.
        /// </summary>
        /// <param name="strKeyFile"></param>
        /// <param name="strKeyPassphrase"></param>
        /// <param name="sshRegistry"></param>
        /// <returns></returns>
        public static string ImportKey(string strKeyFile, string strKeyPassphrase, IConfigManager sshRegistry)
        {
            Common.Logging.ILog log = LogManager.GetLogger("SSHKeyManagement");
            SBSSHKeyStorage.TElSSHKey key;

            // Attempt to load the key normally
            key = new SBSSHKeyStorage.TElSSHKey();
            string keyID = "";
            // Zero means the key loaded; any other value is an error code that is logged at the
            // end if no conversion succeeds.
            int loadRes = key.LoadPrivateKey(strKeyFile, strKeyPassphrase);

            // Possible openssl encrypted DSA key
            if (loadRes == SBSSHKeyStorage.__Global.SB_ERROR_SSH_KEYS_UNSUPPORTED_PEM_ALGORITHM || loadRes == SBSSHKeyStorage.__Global.SB_ERROR_SSH_KEYS_UNSUPPORTED_ALGORITHM)
            {
                // GetTempFileName creates an empty file, which OpenSSL then overwrites with the
                // converted key.
                string strTempName = Path.GetTempFileName();
                // Run openssl to convert the key
                string strOpenSSLPath = sshRegistry.InstallDir + "openssl.exe";

                // Try for DSA Key
                ProcessStartInfo psi = new ProcessStartInfo(strOpenSSLPath,
                    string.Format("dsa -in \"{0}\" -passin pass:{1} -aes128 -out \"{2}\" -passout pass:{1}",
                    strKeyFile, QuoteArgument(strKeyPassphrase), strTempName));
                // The dsa conversion re-encrypts the key with AES-128 under the same passphrase,
                // so the reload below can still use strKeyPassphrase.
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                psi.EnvironmentVariables["OPENSSL_CONF"] = sshRegistry.InstallDir + "openssl.cnf";
                Process proc = Process.Start(psi);
                proc.WaitForExit();

                key = new SBSSHKeyStorage.TElSSHKey();
                // A successful reload of either conversion resets loadRes to 0. If both fail,
                // loadRes keeps the original error code for the log.
                int loadRes2 = key.LoadPrivateKey(strTempName, strKeyPassphrase);
                if (loadRes2 == 0)
                {
                    loadRes = 0;
                }
                else
                {
                    // Try for RSA Key
                    psi = new ProcessStartInfo(strOpenSSLPath,
                        string.Format("rsa -in \"{0}\" -passin pass:{1} -aes128 -out \"{2}\" -passout pass:{1}",
                        strKeyFile, QuoteArgument(strKeyPassphrase), strTempName));
                    // The RSA attempt writes to the same temporary file and replaces any DSA
                    // output.
                    psi.CreateNoWindow = true;
                    proc = Process.Start(psi);
                    proc.WaitForExit();

                    key = new SBSSHKeyStorage.TElSSHKey();
                    loadRes2 = key.LoadPrivateKey(strTempName, strKeyPassphrase);
                    if (loadRes2 == 0)
                    {
                        loadRes = 0;
                    }
                }
                // The converted copy is removed once it has been loaded into key, so only the
                // in-memory key is used from here on.
                File.Delete(strTempName);
            }
            if (loadRes == 0)
            {
                
                if (SSHKeyManagement.IsSSHKeyValid(key, strKeyFile, strKeyPassphrase, sshRegistry))
                {
                    // Respect the key comment if it's long enough
                    if (key.Comment.Length < 3)
                    {
                        // A comment under three characters is replaced by the file name without
                        // its directory and without a .key or .KEY suffix; C:\keys\web.key gives
                        // web.
                        string strKeyComment = strKeyFile;
                        // Only a backslash is treated as a directory separator here.
                        if (strKeyFile.LastIndexOf('\\') > -1)
                        {
                            strKeyComment = strKeyFile.Substring(strKeyFile.LastIndexOf('\\') + 1);
                        }
                        if (strKeyComment.EndsWith(".key"))
                        {
                            strKeyComment = strKeyComment.Substring(0, strKeyComment.Length - 4);
                        }
                        else if (strKeyComment.EndsWith(".KEY"))
                        {
                            strKeyComment = strKeyComment.Substring(0, strKeyComment.Length - 4);
                        }
                        key.Comment = strKeyComment;
                    }
                    // With the comment just set, GetKeyID returns it unchanged. The MD5 form is
                    // used only when the comment is still empty, as for a file named .key.
                    keyID = SSHKeyManagement.GetKeyID(key);
                    // Generate the key filename
                    string strKeyFileName = sshRegistry.GetStoreFilePath("SSH Keys", keyID);
                    // Write the file
                    key.SavePrivateKey(strKeyFileName, strKeyPassphrase);
                    log.InfoFormat("Key {0} imported as {2}", strKeyFile, loadRes, keyID);
                    // Set the keys password
                    if (strKeyPassphrase.Length > 0)
                    {
                        // The passphrase is stored under keyID, the name GetKeys later looks it up
                        // by, so a key without a passphrase has no password entry.
                        sshRegistry.WritePassword("", keyID, strKeyPassphrase);
                    }
                }
                else
                {
                    log.ErrorFormat("Key {0} is invalid", strKeyFile);
                }
            }
            else
            {
                log.ErrorFormat("Key {0} import error {1}", strKeyFile, loadRes);
            }
            // keyID stays empty when loading fails or the key is invalid, which is the only
            // failure signal callers receive.
            return keyID;
        }
    }
}
