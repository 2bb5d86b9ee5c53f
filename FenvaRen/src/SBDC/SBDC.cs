/*
 * Declares COM-visible enums, delegates and internal constants across three namespaces. SBDC names
 * signing methods, operations and the options for which certificates to request. SBDCDef holds
 * response verification results. SBDCSec holds a callback raised with a public-key crypto object,
 * the MDC verification results, and MDC sizing constants. Every enum numbers its members from 0 in
 * declaration order, so reordering them changes the numeric values that COM clients see.
 */
using System.Runtime.InteropServices;

using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBPublicKeyCrypto;
using SBDC;
using System.Security.Cryptography;
using SBUtils;
using SBPKCS7;
using SBSymmetricCrypto;
using SBDCDef;
using SBDCSec;
using SBX509;

using SBASN1Tree = SBASN1Tree;
using SBConstants = SBConstants;
using SBDC = SBDC;
using SBDCDef = SBDCDef;
using SBDCSec = SBDCSec;
using SBPKCS7 = SBPKCS7;
using SBPublicKeyCrypto = SBPublicKeyCrypto;
using SBSymmetricCrypto = SBSymmetricCrypto;
using SBUtils = SBUtils;
using SBX509 = SBX509;


namespace SBDC
{
  [ComVisible(true)]
  public enum TSBDCAsyncSignMethod
  {
    asmPKCS1,
    asmPKCS7
  }

  [ComVisible(true)]
  public enum TSBDCOperation
  {
    dcUnknown,
    dcRawSign,
    dcPKCS7Sign
  }

  [ComVisible(true)]
  public enum TSBDCRequestedCertificatesOption
  {
    rcoNone,
    rcoSigningOnly,
    rcoChain,
    rcoAllAvailable
  }

}

namespace SBDCDef
{
  /// <summary>
  /// rvrSuccess is 0, so a field of this type that is never assigned reads as success.
  /// rvrDuplicate, the last member, is 6.
  /// </summary>
  [ComVisible(true)]
  public enum TSBDCResponseVerificationResult
  {
    rvrSuccess,
    rvrUnknown,
    rvrUnsupported,
    rvrUnsigned,
    rvrBadSignature,
    rvrExpired,
    rvrDuplicate
  }

}

namespace SBDCSec
{
  /// <summary>
  /// The handler receives the TElPublicKeyCrypto instance itself rather than a copy of its
  /// settings.
  /// </summary>
  [ComVisible(true)]
  public delegate void TSBDCBeforePKCS1SignEvent(object Sender, TElPublicKeyCrypto Crypto);

  [ComVisible(true)]
  public enum TSBDCMDCVerificationResult
  {
    /// <summary>
    /// mdcSuccess is 0 and therefore the default value, the same pattern as rvrSuccess.
    /// </summary>
    mdcSuccess,
    mdcFailure,
    mdcExpired
  }

  [ComVisible(true)]
  public static class __Global
  {
    internal const string SUnknownSignatureType = "Unknown or unsupported signature type";
    internal const string SNoSigningCertificateFound = "No signing certificate found";
    /// <summary>
    /// These are internal constants, so only code in this assembly sees them. SB_DC_MDC_KEY_LEN and
    /// SB_DC_MDC_MAG_DIGEST_LEN are both 32, and SB_DC_MDC_VER is typed ushort with value 2.
    /// </summary>
    internal const int SB_DC_MDC_KEY_LEN = 32;
    internal const int SB_DC_MDC_SALT_LEN = 16;
    internal const int SB_DC_MDC_MAC_ALGORITHM = 0x7303;
    internal const int SB_DC_MDC_MAG_DIGEST_LEN = 32;
    internal const ushort SB_DC_MDC_VER = 2;
  }
}
