/*
 * Holds shared constants for the ECIES crypto unit: a symmetric block size, the lists of accepted
 * encryption, hash and MAC algorithm codes, and the message texts used when raising errors.
 * Nothing here has behavior; other code reads these values directly or through the Unit subclass.
 */
using System.Runtime.InteropServices;

using SBTypes;
using SBConstants;
using SBSharedResource;
using SBStrUtils;
using SBRandom;
using SBRC4;
using SBBlowfish;
using SBRC2;
using SBDES;
using SBUtils;

namespace SBECIESCrypto
{
	[ComVisible(true)]
	public class __Global
	{
		internal const int SYMMETRIC_BLOCK_SIZE = 16384;

		/// <summary>
		/// These arrays are public readonly, so the field cannot be pointed at a new array, but any
		/// caller can still overwrite individual elements.
		/// </summary>
		public static readonly int[] SB_ENC_ALGORITHMS = new int[] {28675, 28677, 28678, 28679};
		public static readonly int[] SB_HASH_ALGORITHMS = new int[] {28929, 28932, 28933, 28934, 28935};
		public static readonly int[] SB_MAC_ALGORITHMS = new int[] {29441, 29442, 29443, 29444, 29445, 29447};

		
		internal const string SOutputBufferTooSmall = "Output buffer too small";
		/// <summary>
		/// Messages containing {0} are format strings; the caller supplies the offending algorithm
		/// code or provider error as the first argument.
		/// </summary>
		internal const string SUnsupportedEncAlgorithm = "Unsupported encryption algorithm {0}";
		internal const string SUnsupportedHashAlgorithm = "Unsupported hash algorithm {0}";
		internal const string SUnsupportedMACAlgorithm = "Unsupported MAC algorithm {0}";
		internal const string SCryptoProviderError = "Crypto provider error {0}";
		internal const string SCryptoAlreadyInitialized = "Symmetric crypto is already initialized";
		internal const string SInternalException = "Internal exception";
		internal const string SInvalidKeyFormat = "Invalid key format";
		internal const string SKeyMaterialIsNotSet = "Key material is not set";
		internal const string SWrongIVLength = "Wrong IV length";
		internal const string SWrongMAC = "Wrong MAC value";
	}
}
