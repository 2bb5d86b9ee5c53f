using System;
using System.IO;

namespace FenvaRen
{
    public static class PGPKeyManagement     
    {
        /// <summary>
        /// Converts keyid to a meaningful string
        /// </summary>
        /// <param name="IDBytes"></param>
        /// <returns></returns>
        public static string ConvertKeyID(byte[] IDBytes)
        {
            // E.g. {0x1A, 0x2B, 0xC3} becomes "1A2BC3", upper-case hex with the dashes removed. An
            // empty array gives "".
            string strHex = System.BitConverter.ToString(IDBytes);
            strHex = strHex.Replace("-", "");
            return strHex;
        }

        /// <summary>
        /// Imports a key ring containing public and private keys and incorporates them 
        /// into the main keyring files.
        /// </summary>
        /// <param name="importKeyStream"></param>
        /// <param name="PublicKeyFile"></param>
        /// <param name="SecretKeyFile"></param>
        /// <param name="results"></param>
        /// <returns>Messages noting the keys that were imported or why they could not be imported.</returns>
        public static string ImportKeyRing(Stream importKeyStream, string PublicKeyFile, string SecretKeyFile, ImportSettingsResults results = null)
        {
            var ring = new SBPGPKeys.TElPGPKeyring();

            try
            {
                // The import stream must be seekable, and it is read from the start whatever its
                // current position.
                importKeyStream.Seek(0,SeekOrigin.Begin);

                // The data is copied so the same bytes can be passed to Load as both the public
                // and the secret keyring stream.
                using (var privKeyStream = new MemoryStream())
                {
                    var buf = new byte[4096];
                    int bytesread;
                    while ((bytesread = importKeyStream.Read(buf, 0, buf.Length)) != 0)
                    {
                        privKeyStream.Write(buf, 0, bytesread);
                    }

                    importKeyStream.Seek(0, SeekOrigin.Begin);
                    privKeyStream.Seek(0, SeekOrigin.Begin);
                    ring.Load(importKeyStream, privKeyStream, true);
                }
            }
            catch (FileNotFoundException)
            {//File does not exist - this is a valid result from the function
                
            }
            catch (Exception e)
            {//file exists but is invalid
                // Format errors end the import before the keyring files are touched.
                return "The key file is not a recognized format.\n\n\rError: " + e.Message;
            }

            //Build status message
            string privateKeysMsg = "";
            // Messages and results are built before the main keyring files are loaded into the
            // ring, so they list only the keys from the import.
            if (ring.SecretCount > 0)
            {
                privateKeysMsg = "Private Keys Imported:\n";
                for (int index = 0; index < ring.SecretCount; index++)
                {
                    string secretKeyName = "";
                    // Only the first user ID names a key. When it is null the entry is an empty
                    // line.
                    var userID = ring.get_SecretKeys(index).PublicKey.get_UserIDs(0);
                    if (userID != null)
                    {
                        secretKeyName = userID.Name;
                    }
                    privateKeysMsg = privateKeysMsg + secretKeyName + "\n";

                    if (results != null)
                    {
                        var keyInfo = new PGPKeyInfo(ring.get_SecretKeys(index).PublicKey);
                        results.pgpKeys.Add(keyInfo);
                    }
                }
            }
            string publicKeysMsg = "";
            if (ring.PublicCount > 0)
            {
                publicKeysMsg = "Public Keys Imported:\n";
                for (int index = 0; index < ring.PublicCount; index++)
                {
                    string publicKeyName = "";
                    var userID = ring[index].get_UserIDs(0);
                    if (userID != null)
                    {
                        publicKeyName = userID.Name;
                    }
                    publicKeysMsg = publicKeysMsg + publicKeyName + "\n";

                    if (results != null)
                    {
                        var keyInfo = new PGPKeyInfo(ring[index]);
                        results.pgpKeys.Add(keyInfo);
                    }
                }
            }

            try
            {
                // Loading the main keyring files into the same ring and saving it back merges them
                // with the imported keys. Missing keyring files are not an error.
                ring.Load(PublicKeyFile, SecretKeyFile, false);
            }
            catch (FileNotFoundException)
            {//File does not exist - this is a valid result from the function
            }
            catch (Exception e)
            {//file exists but is invalid
                return "Keyring file is invalid.\n\n\rError: " + e.Message;
            }
            try
            {
                ring.Save(PublicKeyFile, SecretKeyFile,false);
            }
            catch (Exception e)
            {
                return "Unable to save keyring.\n\n\rError: " + e.Message;
            }

            // Even with nothing imported, the keyring files have already been loaded and saved
            // before this message is returned.
            if (privateKeysMsg == "" && publicKeysMsg == "")
            {
                return "Key file is empty";
            }
            else if (privateKeysMsg == "")
            {
                return publicKeysMsg;
            }
            else
            {
                // Public keys are listed before private keys.
                return publicKeysMsg + "\n\n" + privateKeysMsg;
            }
        }
    }
}
