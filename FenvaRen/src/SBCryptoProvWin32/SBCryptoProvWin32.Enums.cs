/*
 * Declares two internal enums for the Win32 crypto provider. One names the operation a context
 * performs and the other its kind: symmetric, public-key or hash.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography;

using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBUtils;

using SBASN1Tree = SBASN1Tree;
using SBConstants = SBConstants;
using SBCryptoProv = SBCryptoProv;
using SBPublicKeyCrypto = SBPublicKeyCrypto;
using SBSymmetricCrypto = SBSymmetricCrypto;
using SBUtils = SBUtils;



namespace SBCryptoProvWin32
{
  /// <summary>
  /// Members number from 0 in declaration order, so ccoUndefined is 0, which is also the value of
  /// an unassigned field.
  /// </summary>
  internal enum TSBWin32CryptoContextOperation
  {
    ccoUndefined, ccoEncrypt, ccoDecrypt, ccoSign, ccoVerify, ccoSignDetached, ccoVerifyDetached, ccoHash
  }

  /// <summary>
  /// cctUndefined is 0 and the default. cctHash, the last member, is 3.
  /// </summary>
  internal enum TSBWin32CryptoContextType
  {
    cctUndefined, cctSymCrypto, cctPKICrypto, cctHash
  }

}
