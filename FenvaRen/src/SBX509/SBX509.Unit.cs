/*
 * Provides the shared constants and low-level helpers for X.509 certificate and key handling:
 * format codes, error codes with their message texts, bit-flag sets, and routines for PVK key data
 * and certificate serial numbers. The PVK helpers pack a header into bytes, derive a key from salt
 * and password with SHA-1, and test that key by RC4-decrypting four bytes of key data.
 * SerialNumberCorresponds and GetOriginalSerialNumber both read the static
 * NegativeSerialWorkaround switch, so they agree on whether a stored serial carries one extra
 * leading zero byte. RaiseX509Error turns some of the error codes into EElX509Error exceptions,
 * whose constructors only forward to the base class.
 */
namespace SBX509
{
using System;
using System.Runtime.InteropServices;
using SBStrUtils;
using SBUtils;

using SBCustomCertStorage;
using SBRC4;
using SBTypes;
using SBX509;

/// <summary>
/// X509 Certificate library
/// </summary>
[ComVisible(true)]
public class __Global
{
	/// <summary>
	/// Certificate format codes; the kff codes below are a separate set that reuses the values 0 to
	/// 3, so a value alone does not tell which set it comes from.
	/// </summary>
	public const short cfUnknown = 0;

	public const short cfDER = 1;

	public const short cfPEM = 2;

	public const short cfPFX = 3;

	public const short cfSPC = 4;

	public const short kffUnknown = 0;

	public const short kffDER = 1;

	public const short kffPEM = 2;

	public const short kffPFX = 3;

	public const short kffPVK = 4;

	public const short kffNET = 5;

	public const short kffPKCS8 = 6;

	/// <summary>
	/// Static and writable, and read by both SerialNumberCorresponds and GetOriginalSerialNumber,
	/// so changing it changes both at once; it is on by default.
	/// </summary>
	public static bool NegativeSerialWorkaround = true;

	/// <summary>
	/// Base of the error range: each SB_X509_ERROR_* code below is this value plus 1 through 20,
	/// e.g. 20481 = 20480 + 1.
	/// </summary>
	public const int ERROR_FACILITY_X509 = 20480;

	public const int SB_X509_ERROR_INVALID_PVK_FILE = 20481;

	public const int SB_X509_ERROR_INVALID_PASSWORD = 20482;

	public const int SB_X509_ERROR_NO_PRIVATE_KEY = 20483;

	public const int SB_X509_ERROR_UNSUPPORTED_ALGORITHM = 20484;

	public const int SB_X509_ERROR_INVALID_PRIVATE_KEY = 20485;

	public const int SB_X509_ERROR_INTERNAL_ERROR = 20486;

	public const int SB_X509_ERROR_BUFFER_TOO_SMALL = 20487;

	public const int SB_X509_ERROR_NO_CERTIFICATE = 20488;

	public const int SB_X509_ERROR_UNRECOGNIZED_FORMAT = 20489;

	public const int SB_X509_ERROR_EMPTY_ISSUER = 20490;

	public const int SB_X509_ERROR_EMPTY_SUBJECT = 20491;

	public const int SB_X509_ERROR_BLOB_SIZE_TOO_SMALL = 20492;

	public const int SB_X509_ERROR_INVALID_TBS_CERTIFICATE = 20493;

	public const int SB_X509_ERROR_CERTIFICATE_TOO_LONG = 20494;

	public const int SB_X509_ERROR_INVALID_KEY_MATERIAL = 20495;

	public const int SB_X509_ERROR_INVALID_PUBKEY_PARAMS = 20496;

	public const int SB_X509_ERROR_CANT_SET_FRIENDLY_NAME = 20497;

	public const int SB_X509_ERROR_UNSUPPORTED_KEY_TYPE = 20498;

	public const int SB_X509_ERROR_FAILED_TO_CLONE_CONTEXT = 20499;

	public const int SB_X509_ERROR_PRIVATE_KEY_NONEXTRACTABLE = 20500;

	/// <summary>
	/// Single-bit flags, so several can be combined with bitwise OR and tested with AND, e.g.
	/// BT_WINDOWS | BT_FILE = 0x11.
	/// </summary>
	public const int BT_WINDOWS = 0x00000001;

	public const int BT_PKCS11 = 0x00000002;

	public const int BT_WAB = 0x00000004;

	public const int BT_OUTLOOK = 0x00000008;

	public const int BT_FILE = 0x00000010;

	public const int BT_APPLE = 0x00000020;

	/// <summary>
	/// Each result flag has its own bit, so one int can report several results, e.g. vrRevoked |
	/// vrExpired = 0x0A; vrUnused1 to vrUnused4 occupy the bits between vrWeakAlgorithm and
	/// vrUserEnforced.
	/// </summary>
	public const int vrBadData = 0x00000001;

	public const int vrRevoked = 0x00000002;

	public const int vrNotYetValid = 0x00000004;

	public const int vrExpired = 0x00000008;

	public const int vrInvalidSignature = 0x00000010;

	public const int vrUnknownCA = 0x00000020;

	public const int vrCAUnauthorized = 0x00000040;

	public const int vrCRLNotVerified = 0x00000080;

	public const int vrOCSPNotVerified = 0x00000100;

	public const int vrIdentityMismatch = 0x00000200;

	public const int vrNoKeyUsage = 0x00000400;

	public const int vrBlocked = 0x00000800;

	public const int vrFailure = 0x00001000;

	public const int vrChainLoop = 0x00002000;

	public const int vrWeakAlgorithm = 0x00004000;

	public const int vrUnused1 = 0x00008000;

	public const int vrUnused2 = 0x00010000;

	public const int vrUnused3 = 0x00020000;

	public const int vrUnused4 = 0x00040000;

	public const int vrUserEnforced = 0x00080000;

	public const string sInvalidPVKFormat = "Invalid file format (possibly not a PVK?)";

	public const string sIncorrectPassphrase = "Incorrect password";

	public const string sNotEnoughBufferSpace = "Not enough buffer space";

	public const string SInvalidtbsCert = "Invalid certificate data";

	public const string SPrivateKeyNotFound = "Private key not found";

	public const string SPrivateKeyNotExtractable = "Private key not extractable";

	public const string SInvalidPointer = "Invalid pointer";

	public const string SInvalidRequestSignature = "Invalid request signature";

	public const string SUnknownAlgorithm = "Unknown algorithm";

	public const string SInternalError = "Internal Error. Please contact SecureBlackbox support for details.";

	public const string SNoCertificateFound = "No certificate found";

	public const string SInvalidCertificate = "No X.509 certificate data found";

	public const string SInvalidPrivateKey = "No private key found";

	public const string SInvalidAlgorithmIdentifier = "Invalid algorithm identifier";

	public const string SCertAlgorithmMismatch = "Certificate algorithm mismatch";

	public const string SInvalidPublicKeyAlgorithm = "Invalid public key algorithm";

	public const string SInvalidSignatureAlgorithm = "Invalid signature algorithm";

	public const string SCertIsNotBeingGenerated = "Certificate is not being generated (use BeginGenerate() method)";

	public const string SCertificateTooLong = "Certificate is too long";

	public const string SPublicKeyTooLong = "Public key is too long";

	public const string SInvalidPKCS15ASN1Data = "Invalid PKCS#15 ASN.1 data";

	public const string SInvalidPassword = "Invalid password";

	public const string SInvalidParameter = "Invalid parameter";

	public const string SInvalidPublicKey = "Invalid public key";

	public const string SFailedToSetFriendlyName = "Failed to set certificate friendly name";

	/// <summary>
	/// Composite format strings: this one expects one argument for {0}, the next one two arguments
	/// for {0} and {1}, as taken by the EElX509Error overloads with a format and parameters.
	/// </summary>
	public const string SInvalidPublicKeyPar = "Invalid or unsupported public key in certificate <{0}>";

	public const string SInvalidPublicKeyParInnEx = "Invalid or unsupported public key in certificate <{0}> (inner exception: {1})";

	public const string SAlgorithmUnsupportedByCryptoProvider = "Algorithm unsupported by the underlying cryptographic provider";

	internal const int SB_MAX_CERT_LENGTH = 32768;

	internal const int SB_CERT_BUFFER_SIZE = 4096;

	/// <summary>
	/// Packs the six header fields into 24 bytes, each as a little-endian 32-bit word at offsets 0,
	/// 4, 8, 12, 16 and 20 in field order.
	/// </summary>
	public static Byte[] PVKHeaderToByteArray(TPVKHeader Header)
	{
		Byte[] result = default(Byte[]);
		SBUtils.__Global.SetLength(ref result, 24);
		SBUtils.__Global.GetByteArrayFromDWordLE(Header.magic, result, 0);
		SBUtils.__Global.GetByteArrayFromDWordLE(Header.reserved, result, 4);
		SBUtils.__Global.GetByteArrayFromDWordLE(Header.keytype, result, 8);
		SBUtils.__Global.GetByteArrayFromDWordLE(Header.encrypted, result, 12);
		SBUtils.__Global.GetByteArrayFromDWordLE(Header.saltlen, result, 16);
		SBUtils.__Global.GetByteArrayFromDWordLE(Header.keylen, result, 20);
		return result;
	}

	/// <summary>
	/// Derives a 16-byte key from the SHA-1 digest of Salt followed by Password; the salt comes
	/// first, so swapping the arguments gives a different key.
	/// </summary>
	public static Byte[] PVK_DeriveKey(Byte[] Password, Byte[] Salt, bool AWeakMethod)
	{
		TMessageDigest160 Digest;
		Byte[] result = default(Byte[]);
		Digest = SBSHA.__Global.HashSHA1(SBUtils.__Global.SBConcatArrays(Salt, Password));
		SBUtils.__Global.SetLength(ref result, 16);
		// The weak method keeps only the first 5 digest bytes and zeroes bytes 5 to 15, so the key
		// is still 16 bytes long but only 40 bits vary; otherwise the first 16 of the 20 digest
		// bytes are used and the last 4 dropped.
		if (AWeakMethod)
		{
			SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray160(Digest), 0, result, 0, 5);
			SBUtils.__Global.ZeroMemory(result, 5, 11);
		}
		else
		{
			SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray160(Digest), 0, result, 0, (result == null ? 0 : result.Length));
		}
		return result;
	}

	/// <summary>
	/// Throws an EElX509Error for the seven codes handled below, passing the code both as the error
	/// code and as the format parameter; any other code, including SB_X509_ERROR_NO_CERTIFICATE and
	/// the codes after it, matches no case and the method returns without throwing.
	/// </summary>
	public static void RaiseX509Error(int ErrorCode)
	{
		switch (ErrorCode)
		{
			case SB_X509_ERROR_INVALID_PVK_FILE:
				throw new EElX509Error(ErrorCode, sInvalidPVKFormat, ErrorCode);
			case SB_X509_ERROR_INVALID_PASSWORD:
				throw new EElX509Error(ErrorCode, sIncorrectPassphrase, ErrorCode);
			case SB_X509_ERROR_NO_PRIVATE_KEY:
				throw new EElX509Error(ErrorCode, SPrivateKeyNotFound, ErrorCode);
			case SB_X509_ERROR_UNSUPPORTED_ALGORITHM:
				throw new EElX509Error(ErrorCode, SUnknownAlgorithm, ErrorCode);
			case SB_X509_ERROR_INVALID_PRIVATE_KEY:
				throw new EElX509Error(ErrorCode, SInvalidPrivateKey, ErrorCode);
			case SB_X509_ERROR_INTERNAL_ERROR:
				throw new EElX509Error(ErrorCode, SInternalError, ErrorCode);
			case SB_X509_ERROR_BUFFER_TOO_SMALL:
				throw new EElX509Error(ErrorCode, sNotEnoughBufferSpace, ErrorCode);
		}
	}

	public static bool SerialNumberCorresponds(TElX509Certificate Cert, Byte[] Serial)
	{
		bool result = default(bool);
		// With a negative serial and the workaround on, the stored serial is compared against
		// Serial with a zero byte prepended, e.g. Serial {0x80, 0x01} is compared as {0x00, 0x80,
		// 0x01}.
		if (Cert.NegativeSerial && NegativeSerialWorkaround)
		{
			result = SBUtils.__Global.CompareContent(Cert.SerialNumber, SBUtils.__Global.SBConcatArrays((Byte)0, Serial));
		}
		else
		{
			result = SBUtils.__Global.CompareContent(Cert.SerialNumber, Serial);
		}
		return result;
	}

	public static Byte[] GetOriginalSerialNumber(TElX509Certificate Cert)
	{
		Byte[] result = null;
		result = SBUtils.__Global.CloneArray(Cert.SerialNumber);

		// The first byte is removed only when both the certificate reports a negative serial and
		// the workaround is on; in every other case the full stored serial is returned.
		if (!Cert.NegativeSerial)
		{
			return result;
		}

		if (!NegativeSerialWorkaround)
		{
			return result;
		}

		// Drops the first byte, e.g. stored {0x00, 0x80, 0x01} gives {0x80, 0x01}, undoing the
		// zero prefix that SerialNumberCorresponds accounts for.
		result = SBUtils.__Global.CloneArray(result, 1, (result == null ? 0 : result.Length) - 1);
		return result;
	}

	/// <summary>
	/// Tests a candidate PVK key: RC4 is initialized with Key, the four bytes at InStartIndex are
	/// decrypted, and the key is accepted only if they equal the marker constant compared below.
	/// </summary>
	internal static bool PVK_CheckKey(Byte[] Key, Byte[] InBuffer, int InStartIndex, ref Byte[] OutBuffer, int OutStartIndex, ref TRC4Context Context)
	{
		bool result = default(bool);
		Byte[] Data = null;
		// Context is passed by ref so that it keeps the RC4 state after these four bytes, letting
		// the caller go on decrypting the bytes that follow with the same keystream; on a mismatch
		// it is left set up with the rejected key.
		SBRC4.__Global.Initialize(ref Context, Key);
		SBUtils.__Global.SetLength(ref Data, 4);
		// Decryption works on the separate Data array, so InBuffer is not modified, even when the
		// key is wrong.
		SBUtils.__Global.SBMove(InBuffer, InStartIndex, Data, 0, 4);
		SBRC4.__Global.Decrypt(ref Context, Data, ref Data, 4u);
		result = BitConverter.ToInt32(Data, 0) == 0x32415352 /* RSA2 */;
		if (result)
		{
			// Only a successful check writes to OutBuffer; on failure it is left as it was.
			SBUtils.__Global.SBMove(Data, 0, OutBuffer, OutStartIndex, 4);
		}
		return result;
	}

	/// <summary>
	/// Compares two byte arrays as integers whose encodings may differ by one leading zero byte; a
	/// null array counts as length 0.
	/// </summary>
	internal static bool CompareInt32Mem(Byte[] Buffer1, Byte[] Buffer2)
	{
		bool result = false;
		int Size1, Size2;
		Size1 = (Buffer1 == null ? 0 : Buffer1.Length);
		Size2 = (Buffer2 == null ? 0 : Buffer2.Length);
		// Lengths more than one apart can never match, so this returns false at once, e.g. for
		// lengths 3 and 5.
		if (Size1 != Size2 && Size1 + 1 != Size2 && Size1 - 1 != Size2)
		{
			return result;
		}

		if (Size1 == Size2)
		{
			result = SBUtils.__Global.CompareMem(Buffer1, 0, Buffer2, 0);
		}
		else
		if (Size1 + 1 == Size2)
		{
			// Buffer2 is one byte longer, so its first byte must be zero and the rest must match
			// Buffer1; e.g. {0x7F} against {0x00, 0x7F} is true, against {0x01, 0x7F} false.
			result = (Buffer2[0] == 0x00) && SBUtils.__Global.CompareMem(Buffer1, 0, Buffer2, 1);
		}
		else
		if (Size1 - 1 == Size2)
		{
			// Mirror case: Buffer1 is one byte longer, so its first byte must be zero and its
			// remaining bytes must match Buffer2.
			result = (Buffer1[0] == 0x00) && SBUtils.__Global.CompareMem(Buffer1, 1, Buffer2, 0);
		}
		return result;
	}
}

/// <summary>
/// X509 Certificate library
/// </summary>
[ComVisible(true)]
public class Unit : __Global
{

}

/// <summary>
/// X.509 certificate processing exception class.
/// </summary>
[ComVisible(true)]
public class EElX509Error : ESecureBlackboxError
{
	/// <summary>
	/// Every constructor passes its arguments unchanged to the matching base class constructor and
	/// adds no state of its own; the overloads differ only in which codes and format parameters
	/// they take.
	/// </summary>
	public EElX509Error(string AMessage)
		:
		base(AMessage)
	{
	}

	public EElX509Error(int AErrorCode, string AMessage)
		:
		base(AErrorCode, AMessage)
	{
	}

	/// <summary>
	/// Overloads taking ASupplErrorCode pass it to the base as a second code next to AErrorCode.
	/// </summary>
	public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessage)
		:
		base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}

	public EElX509Error(int AErrorCode, string AMessage, Exception InnerException)
		:
		base(AErrorCode, AMessage, InnerException)
	{
	}


	public EElX509Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
		:
		base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}

	public EElX509Error(int AErrorCode, string AMessageFormat, string Param1)
		:
		base(AErrorCode, AMessageFormat, Param1)
	{
	}

	/// <summary>
	/// RaiseX509Error reaches this overload, passing the error code again as Param1 for the format.
	/// </summary>
	public EElX509Error(int AErrorCode, string AMessageFormat, int Param1)
		:
		base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElX509Error(int AErrorCode, string AMessageFormat, string Param1, int Param2)
		:
		base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElX509Error(int AErrorCode, string AMessageFormat, int Param1, string Param2)
		:
		base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElX509Error(int AErrorCode, string AMessageFormat, int Param1, int Param2)
		:
		base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElX509Error(int AErrorCode, string AMessageFormat, string Param1, string Param2)
		:
		base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElX509Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
		:
		base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElX509Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
		:
		base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElX509Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
		:
		base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}

	public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
		:
		base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
		:
		base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
		:
		base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
		:
		base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
		:
		base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}

}
