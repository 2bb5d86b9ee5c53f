/*
 * Provides the internal constants, message strings and enum conversions for symmetric crypto code:
 * a 16384-byte (16 * 1024) block size, CBC as the default mode, format-string messages and a
 * public, writable default iteration count for key derivation. Two pairs of overloaded methods
 * translate the mode and padding enums to plain integers and back. Unit inherits __Global, so the
 * same statics can be reached through either name.
 */
using System.Runtime.InteropServices;

namespace SBSymmetricCrypto
{
	[ComVisible(true)]
	public class __Global
	{
		internal const int SYMMETRIC_BLOCK_SIZE = 16 * 1024;
		internal const TSBSymmetricCryptoMode SYMMETRIC_DEFAULT_MODE = TSBSymmetricCryptoMode.cmCBC;
		internal const string SOutputBufferTooSmall = "Output buffer too small";
		/// <summary>
		/// Messages that contain {0} are composite format strings and need one argument filled in
		/// when the message is formatted.
		/// </summary>
		internal const string SUnsupportedAlgorithm = "Unsupported algorithm {0}";
		internal const string SCryptoProviderError = "Crypto provider error {0}";
		internal const string SUseAnotherConstructor = "This constructor is pure virtual, please use another one";
		internal const string SCryptoAlreadyInitialized = "Symmetric crypto is already initialized";
		internal const string SInternalException = "Internal exception";
		internal const string SInvalidKeyFormat = "Invalid key format";
		internal const string SKeyMaterialIsNotSet = "Key material is not set";
		internal const string SInvalidIVLength = "Provided initialization vector has wrong size";
		internal const string SBadEncryptedWrappedKey = "The encrypted data in Key Wrap is corrupted or Key Encryption Key (KEK) is incorrect.";
		internal const string SBadAESWrappedKeyLength = "The length of the data in Key Wrap must be 8, 16, 24 and etc. bytes.";
		internal const string SBadAESEncryptedWrappedKeyLength = "The length of the encrypted data in Key Wrap must be 16, 24, 32 and etc. bytes.";
		internal const string SInvalidBCryptBitsValue = "BCrypt key derivation function output length is limited to 192 bits";
		internal const string SCryptionFailed = "Encryption/Decryption failed";

		/// <summary>
		/// It is public and not readonly, so any caller can change the default iteration count for
		/// every later read of it.
		/// </summary>
		public static int G_DefDeriveKeyIterations = 2048;

		#region TElSymmetricCryptoInstanceInfo_Support

		/// <summary>
		/// Maps each listed mode to a fixed integer. The numbers do not follow enum order (CFB8 is
		/// 3, CTR is 4) and 5 is not used. Any unlisted mode, including cmDefault, yields 0.
		/// </summary>
		internal static int ConvertSymmetricCryptoMode(TSBSymmetricCryptoMode Value)
		{
			int Result = 0;
			switch (Value)
			{
				case TSBSymmetricCryptoMode.cmECB:
					Result = 1;
					break;
				case TSBSymmetricCryptoMode.cmCBC:
					Result = 2;
					break;
				case TSBSymmetricCryptoMode.cmCTR:
					Result = 4;
					break;
				case TSBSymmetricCryptoMode.cmCFB8:
					Result = 3;
					break;
				case TSBSymmetricCryptoMode.cmCCM:
					Result = 6;
					break;
				case TSBSymmetricCryptoMode.cmGCM:
					Result = 7;
					break;
				case TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305:
					Result = 8;
					break;
				default:
					Result = 0;
					break;
			}
			return Result;
		}

		/// <summary>
		/// Inverts the overload above for the listed numbers, so cmGCM -&gt; 7 -&gt; cmGCM
		/// round-trips. The values 0 and 5, and any other unlisted value, come back as cmDefault.
		/// </summary>
		internal static TSBSymmetricCryptoMode ConvertSymmetricCryptoMode(int Value)
		{
			TSBSymmetricCryptoMode Result;
			switch (Value)
			{
				case 1:
					Result = TSBSymmetricCryptoMode.cmECB;
					break;
				case 2:
					Result = TSBSymmetricCryptoMode.cmCBC;
					break;
				case 3:
					Result = TSBSymmetricCryptoMode.cmCFB8;
					break;
				case 4:
					Result = TSBSymmetricCryptoMode.cmCTR;
					break;
				case 6:
					Result = TSBSymmetricCryptoMode.cmCCM;
					break;
				case 7:
					Result = TSBSymmetricCryptoMode.cmGCM;
					break;
				case 8:
					Result = TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305;
					break;
				default:
					Result = TSBSymmetricCryptoMode.cmDefault;
					break;
			}
			return Result;
		}

		/// <summary>
		/// Only PKCS5 (1) and ANSIX923 (2) get non-zero codes. cpNone and any other padding give 0,
		/// which the reverse overload turns into cpNone.
		/// </summary>
		internal static int ConvertSymmetricCipherPadding(TSBSymmetricCipherPadding Padding)
		{
			int Result = 0;
			switch (Padding)
			{
				case TSBSymmetricCipherPadding.cpPKCS5:
					Result = 1;
					break;
				case TSBSymmetricCipherPadding.cpANSIX923:
					Result = 2;
					break;
				default:
					Result = 0;
					break;
			}
			return Result;
		}

		internal static TSBSymmetricCipherPadding ConvertSymmetricCipherPadding(int Padding)
		{
			TSBSymmetricCipherPadding Result;
			switch (Padding)
			{
				case 1:
					Result = TSBSymmetricCipherPadding.cpPKCS5;
					break;
				case 2:
					Result = TSBSymmetricCipherPadding.cpANSIX923;
					break;
				default:
					Result = TSBSymmetricCipherPadding.cpNone;
					break;
			}
			return Result;
		}
		#endregion
	}

	[ComVisible(true)]
	public class Unit : __Global
	{
	}
}
