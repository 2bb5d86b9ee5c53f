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
using SBSocket;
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
        /// Validity reason and file formats are int codes.
        /// </summary>
        public static int Value;
    }

    internal static class TSBCertFileFormat
    {
        public static int Value;
    }

    internal static class TSBX509KeyFileFormat
    {
        public static int Value;
    }

    internal static class ElX509Certificate
    {
        /// <summary>
        /// Holds one TElX509Certificate reference, null until assigned.
        /// </summary>
        public static TElX509Certificate Value;
    }
}
