using System.Security.Cryptography;

namespace FenvaRen
{
    /// <summary>
    /// Encrypts with the Windows data protection API through ProtectedData: with the user's key or
    /// with the machine's key, which every account of the machine can decrypt.
    /// </summary>
    public static class DPAPI
    {
        public enum KeyType
        {
            UserKey = 1,
            MachineKey
        }

        /// <summary>
        /// ProtectedData keeps no description, so strDescription is not stored.
        /// </summary>
        public static byte[] Encrypt(KeyType keyType, byte[] plainText, byte[] entropy, string strDescription)
        {
            return ProtectedData.Protect(plainText, entropy,
                keyType == KeyType.MachineKey ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);
        }

        /// <summary>
        /// The blob may have been made with either key, so the user's key is tried first and then
        /// the machine's.
        /// </summary>
        public static byte[] Decrypt(byte[] cipherText, byte[] entropy, out string strDescription)
        {
            strDescription = null;
            try
            {
                return ProtectedData.Unprotect(cipherText, entropy, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException)
            {
                return ProtectedData.Unprotect(cipherText, entropy, DataProtectionScope.LocalMachine);
            }
        }
    }
}
