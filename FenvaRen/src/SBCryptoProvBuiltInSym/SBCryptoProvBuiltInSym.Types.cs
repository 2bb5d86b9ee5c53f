/*
 * Names padding schemes, block modes and the operation direction for built-in symmetric ciphers,
 * and declares a block-processing callback and the GCM working state.
 */
using System;
using SBCryptoProv;
using SBUtils;
using SBConstants;
using System.Runtime.InteropServices;
using SBCryptoProvBuiltIn;
using System.Security.Cryptography;
using SBASN1Tree;
using SBRSA;
using SBECDSA;
using SBDSA;
using SBMath;
using SBHashFunction;


namespace SBCryptoProvBuiltInSym {
	[ComVisible(true)]
	#region TSBBuiltInSymmetricCipherPadding

	public enum TSBBuiltInSymmetricCipherPadding : int {
		cpNone = 0,
		cpPKCS5 = 1,
		cpANSIX923 = 2,
	}
	#endregion

	[ComVisible(true)]
	#region TSBBuiltInSymmetricCryptoMode

	public enum TSBBuiltInSymmetricCryptoMode : int {
		cmDefault = 0,
		cmECB = 1,
		cmCBC = 2,
		cmCTR = 3,
		cmCFB8 = 4,
		cmCCM = 5,
		cmGCM = 6,
		cmAEADChaCha20Poly1305 = 7,
		cmStream = 8,
	}
	#endregion

	[ComVisible(true)]
	#region TSBBuiltInSymmetricCryptoOperation

	public enum TSBBuiltInSymmetricCryptoOperation : int {
		coNone = 0,
		coEncryption = 1,
		coDecryption = 2,
	}
	#endregion

	// OutBuffer is ref, so the callee may hand back a different array; Buffer is not.
	[ComVisible(true)]
	#region TSBSymmetricCryptoProcessingFunction

	public delegate void TSBSymmetricCryptoProcessingFunction(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size);
	#endregion

	// A struct, so assignment copies the scalar fields while HTable, an array, stays shared
	// between copies. H, Y and Ctr are each split over two 64-bit fields, 128 bits in all, the GCM
	// block size.
	[ComVisible(true)]
	#region TSBGCMContext

	public struct TSBGCMContext {
		internal uint IV0;
		internal uint IV1;
		internal uint IV2;
		internal uint IV3;
		internal ulong H0;
		internal ulong H1;
		internal ulong Y0;
		internal ulong Y1;
		internal ulong Ctr0;
		internal ulong Ctr1;
		internal ulong ASize;
		internal ulong PSize;
		internal ulong[] HTable;
	}
	#endregion
}
