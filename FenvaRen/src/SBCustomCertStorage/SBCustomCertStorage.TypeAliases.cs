/*
 * Declares shared static slots for certificate lookup and save settings. The two criteria classes
 * hold int values, and every option class holds a short value; all start at zero. Each class owns
 * its field, so writing a singular class never changes its plural partner.
 */
using System.Security.Cryptography;
using SBX509;
using SBTypes;
using SBStringList;
using SBUtils;
using System.Runtime.CompilerServices;

namespace SBCustomCertStorage
{
    internal static class TSBLookupCriterion
    {
        public static int Value;
    }

    internal static partial class TSBLookupCriteria
    {
        /// <summary>
        /// This class is partial, so any other declaration of it in the same namespace merges into
        /// this one and must not add a second Value.
        /// </summary>
        public static int Value;
    }

    internal static class TSBLookupOption
    {
        public static short Value;
    }

    internal static partial class TSBLookupOptions
    {
        /// <summary>
        /// This class is partial too, so the same rule holds: only one Value may exist across its
        /// declarations.
        /// </summary>
        public static short Value;
    }

    internal static class TSBDateLookupOption
    {
        public static short Value;
    }

    internal static class TSBDateLookupOptions
    {
        public static short Value;
    }

    internal static class TSBKeyUsageLookupOption
    {
        public static short Value;
    }

    internal static class TSBKeyUsageLookupOptions
    {
        public static short Value;
    }

    internal static class TSBFileCertStorageSaveOption
    {
        public static short Value;
    }

    internal static class TSBFileCertStorageSaveOptions
    {
        public static short Value;
    }
}
