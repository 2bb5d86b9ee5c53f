/*
 * Names public-key operations and RSA scheme variants for the built-in provider.
 */
using System.Security.Cryptography;
using SBASN1Tree;
using SBRSA;
using SBDSA;
using SBECDSA;
using SBUtils;
using System.Runtime.InteropServices;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBHashFunction;
using SBConstants;
using SBMath;
using SBCryptoProvBuiltIn;


namespace SBCryptoProvBuiltInPKI {
	[ComVisible(true)]
	#region TSBBuiltInPublicKeyOperation

	public enum TSBBuiltInPublicKeyOperation : int {
		pkoEncrypt = 0,
		pkoDecrypt = 1,
		pkoSign = 2,
		pkoSignDetached = 3,
		pkoVerify = 4,
		pkoVerifyDetached = 5,
	}
	#endregion

	#region TSBBuiltInRSACryptoKeyFormat

	/// <summary>
	/// Its three values share numbers with the first three TSBBuiltInRSAPublicKeyCryptoType members
	/// (PKCS1, OAEP, PSS as 0, 1, 2); only the public enum adds rsapktSSL3 = 3.
	/// </summary>
	internal enum TSBBuiltInRSACryptoKeyFormat : int {
		rsaPKCS1 = 0,
		rsaOAEP = 1,
		rsaPSS = 2,
	}
	#endregion

	[ComVisible(true)]
	#region TSBBuiltInRSAPublicKeyCryptoType

	public enum TSBBuiltInRSAPublicKeyCryptoType : int {
		rsapktPKCS1 = 0,
		rsapktOAEP = 1,
		rsapktPSS = 2,
		rsapktSSL3 = 3,
	}
	#endregion

}
