/*
 * Declares COM-visible enums that configure ECIES: how the key agreement value is formed, the
 * order in which derived key material is split into encryption and MAC keys, and which KDF is
 * applied.
 */
using System.Runtime.InteropServices;

using SBASN1;
using SBConstants;
using SBCustomCrypto;
using SBHashFunction;
using SBPublicKeyCrypto;
using SBUtils;

using SBASN1 = SBASN1;
using SBConstants = SBConstants;
using SBCustomCrypto = SBCustomCrypto;
using SBHashFunction = SBHashFunction;
using SBPublicKeyCrypto = SBPublicKeyCrypto;
using SBUtils = SBUtils;


namespace SBECIESCrypto
{
  [ComVisible(true)]
  public enum TSBECIESKAType
  {
    katPoint,
    katCoordinate,
    katHashPoint,
    katHashCoordinate
  }

  [ComVisible(true)]
  public enum TSBECIESKDFInterpretation
  {
    kiEncMac,
    kiMacEnc
  }

  [ComVisible(true)]
  public enum TSBECIESKDFType
  {
    /// <summary>
    /// ktNone is last with value 2, so the default of this enum is ktKDF1, not ktNone.
    /// </summary>
    ktKDF1,
    ktKDF2,
    ktNone
  }
}
