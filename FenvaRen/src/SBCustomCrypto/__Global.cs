/*
 * Holds one internal message constant for the custom crypto namespace. It is visible only inside
 * this assembly and is compiled into each place that uses it.
 */
using System.Runtime.InteropServices;

using SBASN1;
using SBConstants;
using SBRandom;
using SBUtils;
using SBPublicKeyCrypto;
using SBRSA;

using SBASN1 = SBASN1;
using SBConstants = SBConstants;
using SBPublicKeyCrypto = SBPublicKeyCrypto;
using SBRandom = SBRandom;
using SBRSA = SBRSA;
using SBUtils = SBUtils;


namespace SBCustomCrypto
{
  [ComVisible(true)]
  public static class __Global
  {
    internal const string SNotImplemented = "Not implemented";
  }
}
