/*
 * Declares eight shared static short slots, in singular and plural pairs, for encryption,
 * decryption, verification and signing options, all zero until assigned.
 */
using System.Security.Permissions;
using SBCustomCertStorage;
using SBPKCS7;
using SBUtils;
using SBX509;
using SBTypes;


namespace SBMessages
{
    /// <summary>
    /// Each class owns its own field, so writing TSBEncryptionOption.Value leaves
    /// TSBEncryptionOptions.Value unchanged.
    /// </summary>
    internal static class TSBEncryptionOption
    {
        public static short Value;
    }

    internal static class TSBEncryptionOptions
    {
        public static short Value;
    }

    internal static class TSBDecryptionOption
    {
        public static short Value;
    }

    internal static class TSBDecryptionOptions
    {
        public static short Value;
    }

    internal static class TSBVerificationOption
    {
        public static short Value;
    }

    internal static class TSBVerificationOptions
    {
        public static short Value;
    }

    internal static class TSBSigningOption
    {
        public static short Value;
    }

    internal static class TSBSigningOptions
    {
        public static short Value;
    }
}
