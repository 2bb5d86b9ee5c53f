/*
 * Declares an int holder for a validity reason, two public enums that number file formats starting
 * from an Unknown value of 0, and a shared TElX509Certificate slot.
 */
using System.Net.Sockets;
using System.Security.Permissions;
using System.Security.Cryptography;
using SBAlgorithmIdentifier;
using SBCustomCertStorage;
using SBX509Ext;
using SBConstants;
using SBPublicKeyCrypto;
using SBStringList;
using SBPKCS10;
using SBASN1Tree;
using SBTypes;
using SBUtils;
using SBPEM;
using System.Runtime.CompilerServices;

namespace SBX509
{
    internal static class TSBCertificateValidityReason
    {
        /// <summary>
        /// Validity reason is an int code.
        /// </summary>
        public static int Value;
    }

    /// <summary>
    /// A TSBCertFileFormat variable that was never set holds 0, which is cfUnknown.
    /// </summary>
    public enum TSBCertFileFormat
    {
        cfUnknown = 0,
        cfDER = 1,
        cfPEM = 2,
        cfPFX = 3,
        cfSPC = 4
    }

    /// <summary>
    /// The named values run from 0 to 6; casting an int outside that range still compiles and
    /// yields an unnamed enum value.
    /// </summary>
    public enum TSBX509KeyFileFormat
    {
        kffUnknown = 0,
        kffDER = 1,
        kffPEM = 2,
        kffPFX = 3,
        kffPVK = 4,
        kffNET = 5,
        kffPKCS8 = 6
    }

    internal static class ElX509Certificate
    {
        /// <summary>
        /// This slot stays null until assigned.
        /// </summary>
        public static TElX509Certificate Value;
    }
}
