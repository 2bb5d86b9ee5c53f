/*
 * Declares eight shared static int slots, in singular and plural pairs, for extensions, key usage,
 * CRL reason flags and cert-type flags, all zero until assigned.
 */
using SBStringList;
using SBConstants;
using SBPKCS10;
using SBTypes;
using SBUtils;
using System.Runtime.CompilerServices;

namespace SBX509Ext
{
    internal static class TSBCertificateExtension
    {
        public static int Value;
    }

    internal static class TSBCertificateExtensions
    {
        public static int Value;
    }

    internal static class TSBKeyUsageType
    {
        public static int Value;
    }

    internal static class TSBKeyUsage
    {
        public static int Value;
    }

    internal static class TSBCRLReasonFlag
    {
        public static int Value;
    }

    internal static class TSBCRLReasonFlags
    {
        public static int Value;
    }

    internal static class TElNetscapeCertTypeFlag
    {
        public static int Value;
    }

    internal static partial class TElNetscapeCertType
    {
        /// <summary>
        /// This class is partial, so any other declaration of it must not add another Value field.
        /// </summary>
        public static int Value;
    }
}
