
/*
 * Supplies error texts for public key generation and signing tokens. It also creates one
 * process-wide asynchronous calculator on demand, and GetGlobalAsyncCalculator hands that same
 * instance to its callers.
 */
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBStrUtils;
using SBUtils;
using SBMath;
using SBRandom;
using SBASN1Tree;
using SBRSA;
using SBDSA;
namespace SBPKIAsync
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public static class __Global
	{
		
		internal const string SNotAnElgamalSigningToken = "Not an Elgamal signing token";
		internal const string SNotADSASigningToken = "Not a DSA signing token";
		internal const string SNotAPrimeGenerationToken = "Not a prime generation token";
		internal const string SNotAnElgamalEncryptionToken = "Not an Elgamal encryption token";
		internal const string SNotAnRSAGenerationToken = "Not an RSA generation token";
		internal const string SNotADSAGenerationToken = "Not a DSA generation token";
		internal const string SNotAnElgamalGenerationToken = "Not an Elgamal generation token";
		internal const string SRSAGenerationFailed = "RSA generation failed";
		internal const string SRSAPrivateKeyDecodingFailed = "RSA private key decoding failed";
		internal const string SDSAGenerationFailed = "DSA generation failed";
		internal const string SElgamalGenerationFailed = "Elgamal generation failed";
		internal const string SComputationCanceled = "Public key computation canceled";
		/// <summary>
		/// Stays null until GetGlobalAsyncCalculator first runs, then holds the instance that later
		/// calls return.
		/// </summary>
		internal static TElPublicKeyAsyncCalculator GlobalAsyncCalc = null;
		

		// Obtains a global asynchronous calculator component

		public static TElPublicKeyAsyncCalculator GetGlobalAsyncCalculator()
		{
			TElPublicKeyAsyncCalculator result;
			// A new calculator is built only when the field is null, that is on the first call or
			// after the field is reset; otherwise the stored one is reused.
			if (GlobalAsyncCalc == null)
			{
				GlobalAsyncCalc = new TElPublicKeyAsyncCalculator();
			} 
			result = GlobalAsyncCalc;
			// Registration runs on every call, not only the one that created the instance, so the
			// same object goes to RegisterGlobalObject each time.
			SBUtils.__Global.RegisterGlobalObject((object)GlobalAsyncCalc);
			TElPublicKeyAsyncCalculator tmpRetVar = result;
			return tmpRetVar;
		}
		
	}
}
