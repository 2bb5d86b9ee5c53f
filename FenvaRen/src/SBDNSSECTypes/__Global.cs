/*
 * Holds shared values for the DNSSEC types: two per-bit byte tables, four DNS status flags, and a
 * helper that turns a public-key verification result into an integer code.
 */
using SBUtils;
using SBPublicKeyCrypto;
namespace SBDNSSECTypes {
[System.Runtime.InteropServices.ComVisible(true)]
public class __Global {
	// Definitions
	public static readonly byte[] Bits = new byte[] { 0x80,0x40,0x20,0x10,8,4,2,1 };
	public static readonly byte[] NotBits = new byte[] { 0x7F,0xBF,0xDF,0xEF,0xF7,0xFB,0xFD,0xFE };
	/// <summary>
	/// Each status is a distinct single bit, so more than one status can be held in one byte.
	/// </summary>
	public const byte dnsInsecure = 0x01;
	public const byte dnsIndeterminate = 0x02;
	public const byte dnsBogus = 0x04;
	public const byte dnsSecure = 0x08;

	/// <summary>
	/// pkvrSuccess maps to 0. Results not listed here also map to 0, the same value as success.
	/// </summary>
	internal static int 
		VerificationResultToDnsVerifyResult(SBPublicKeyCrypto.TSBPublicKeyVerificationResult Res) {
		int result = 0;
		// Only three failure results get a nonzero code, and each gets its own value.
		switch (Res) {
			case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess:
				result = 0;
				break;
			case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature:
				result = 42776;
				break;
			case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrKeyNotFound:
				result = 42775;
				break;
			case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure:
				result = 42777;
				break;
		}
		return result;
	}
}

/// <summary>
/// Derives from __Global without adding members, so its constants and helper can also be reached
/// through this type.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class Unit : __Global {
}
}
