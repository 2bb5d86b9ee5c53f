// Replacement for the lost mode and padding enumerations of the SBSymmetricCrypto unit.
// TElSymmetricCrypto maps them to the providers' numeric codes itself
// (ConvertSymmetricCryptoMode / ConvertSymmetricCipherPadding), so only the names matter here.
using System.Runtime.InteropServices;

namespace SBSymmetricCrypto
{
	[ComVisible(true)]
	public enum TSBSymmetricCryptoMode : int
	{
		cmDefault = 0,
		cmECB = 1,
		cmCBC = 2,
		cmCTR = 3,
		cmCFB8 = 4,
		cmGCM = 5,
		cmCCM = 6,
		cmEAX = 7,
		cmAEADChaCha20Poly1305 = 8,
	}

	[ComVisible(true)]
	public enum TSBSymmetricCipherPadding : int
	{
		cpNone = 0,
		cpPKCS5 = 1,
		cpANSIX923 = 2,
		cpOneAndZeroes = 3,
	}
}
