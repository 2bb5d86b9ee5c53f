/*
 * Declares the numeric error codes and message texts for three attribute-certificate signing
 * failures: no signing certificate, no private key, and an unsupported key type. Unit inherits
 * these constants, so they can be reached through either class.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;
using SBConstants;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBPublicKeyCrypto;
using SBAttrCert;
using SBPKCS7;
using SBUniversalCertStorage;

namespace SBAttrCertEx
{
    [ComVisible(true)]
    public class __Global
    {
        public const int ERROR_FACILITY_ATTRCERT_EX = 37632;
        /// <summary>
        /// Each code is the facility value plus an offset, from 37632 + 1 = 37633 up to 37632 + 3 =
        /// 37635.
        /// </summary>
        public const int SB_ATTRCER_ERROR_NO_SIGN_CERT = 37633;
        public const int SB_ATTRCER_ERROR_NO_PRIVATE_KEY = 37634;
        public const int SB_ATTRCER_ERROR_UNSUPPORTED_CERT_TYPE = 37635;
        internal const string SNoSigningCert = @"No signing certificate specified";
        internal const string SNoPrivateKey = @"Signing certificate does not contain private key";
        internal const string SUnsupportedCertType = @"Unsupported signing certificate type (Public Key Algorithm is %d)";
    }
}

namespace SBAttrCertEx
{
    [ComVisible(true)]
    public class Unit : __Global
    {
    }
}
