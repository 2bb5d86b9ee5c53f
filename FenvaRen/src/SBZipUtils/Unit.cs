/*
 * Shared ZIP format helpers: constants for signatures, compression methods, flag bits, host
 * systems, versions, extra-field ids, and hash and cipher ids, plus little-endian writers, the
 * traditional byte-wise ZIP stream cipher, id mappings, name strings, code page conversion and an
 * in-stream block copy. Everything is static on __Global, which Unit inherits. The cipher
 * functions share one TSBZIPEncryptionContext passed by ref. ZipInitializeEncryption sets it
 * first; ZipUpdateKeys, ZipEncrypt and ZipDecrypt then each advance K0, K1 and K2 once per byte,
 * so both sides must feed the same bytes in the same order to stay in step.
 */
using System;
using SBUtils;
using System.IO;
using System.Text;
using System.Globalization;
using SBCRC;
	  
	namespace SBZipUtils
	{
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class __Global
	{
		/// <summary>
		/// Each signature is the decimal form of the hex in its comment; UINT32ToBuffer writes it
		/// low byte first, so 0x04034b50 lands in a buffer as 50 4B 03 04.
		/// </summary>
		public const uint ZIP_SIGNATURE_LOCAL_FILE_HEADER = /* '#h04034b50' */  67324752;
		public const uint ZIP_SIGNATURE_DATA_DESCRIPTOR = /* '#h08074b50' */  134695760;
		public const uint ZIP_SIGNATURE_ARCHIVE_EXTRA_DATA = /* '#h08064b50' */  134630224;
		public const uint ZIP_SIGNATURE_CENTRAL_FILE_HEADER = /* '#h02014b50' */  33639248;
		public const uint ZIP_SIGNATURE_DIGITAL_SIGNATURE = /* '#h05054b50' */  84233040;
		public const uint ZIP_SIGNATURE_END_OF_CENTRAL_DIR = /* '#h06054b50' */  101010256;
		public const uint ZIP64_SIGNATURE_END_OF_CENTRAL_DIR = /* '#h06064b50' */  101075792;
		public const uint ZIP64_SIGNATURE_END_OF_CENTRAL_DIR_LOCATOR = /* '#h07064b50' */  117853008;
		/// <summary>
		/// Compression method ids; gaps such as 11, 13 and 15 to 17 have no constant, and
		/// ZipCompressionMethodName names them "Unknown (n)".
		/// </summary>
		public const int ZIP_COMPRESSION_STORED = 0;
		public const int ZIP_COMPRESSION_SHRUNK = 1;
		public const int ZIP_COMPRESSION_REDUCE_1 = 2;
		public const int ZIP_COMPRESSION_REDUCE_2 = 3;
		public const int ZIP_COMPRESSION_REDUCE_3 = 4;
		public const int ZIP_COMPRESSION_REDUCE_4 = 5;
		public const int ZIP_COMPRESSION_IMPLODE = 6;
		public const int ZIP_COMPRESSION_TOKENIZING = 7;
		public const int ZIP_COMPRESSION_DEFLATE = 8;
		public const int ZIP_COMPRESSION_DEFLATE64 = 9;
		public const int ZIP_COMPRESSION_TERSE_OLD = 10;
		public const int ZIP_COMPRESSION_BZIP2 = 12;
		public const int ZIP_COMPRESSION_LZMA = 14;
		public const int ZIP_COMPRESSION_TERSE_NEW = 18;
		public const int ZIP_COMPRESSION_LZ77 = 19;
		public const int ZIP_COMPRESSION_WAVPACK = 97;
		public const int ZIP_COMPRESSION_PPMD_V1 = 98;
		public const int ZIP_COMPRESSION_WINZIP_AES = 99;
		public const int ZIP_COMPRESSION_UNKNOWN = 65535;
		/// <summary>
		/// General-purpose flag bits. Bits 1 and 2 mean different things per compression method,
		/// which is why IMPLODE_8K_DICTIONARY, DEFLATE_MAXIMUM and LZMA_EOS_USED all equal 2. A
		/// deflate level is read as flags &amp; DEFLATE_MASK: flags 0x0C gives 4, DEFLATE_FAST,
		/// while bit 3 (8) in the same value is DATA_DESCRIPTOR.
		/// </summary>
		public const uint ZIP_GENERAL_FLAG_ENCRYPTED = 1;
		public const uint ZIP_GENERAL_FLAG_IMPLODE_8K_DICTIONARY = 2;
		public const uint ZIP_GENERAL_FLAG_IMPLODE_3_TREES = 4;
		public const uint ZIP_GENERAL_FLAG_DEFLATE_MASK = 6;
		public const uint ZIP_GENERAL_FLAG_DEFLATE_NORMAL = 0;
		public const uint ZIP_GENERAL_FLAG_DEFLATE_MAXIMUM = 2;
		public const uint ZIP_GENERAL_FLAG_DEFLATE_FAST = 4;
		public const uint ZIP_GENERAL_FLAG_DEFLATE_SUPER_FAST = 6;
		public const uint ZIP_GENERAL_FLAG_LZMA_EOS_USED = 2;
		public const uint ZIP_GENERAL_FLAG_PATCHED_DATA = 32;
		public const uint ZIP_GENERAL_FLAG_STRONG_ENCRYPTION = 64;
		public const uint ZIP_GENERAL_FLAG_UTF8_FILENAMES = 2048;
		public const uint ZIP_GENERAL_FLAG_MASK_LOCAL_HEADER = 8192;
		public const uint ZIP_GENERAL_FLAG_DATA_DESCRIPTOR = 8;
		public const int ZIP_FILEATTR_MSDOS = 0;
		public const int ZIP_FILEATTR_AMIGA = 1;
		public const int ZIP_FILEATTR_OpenVMS = 2;
		public const int ZIP_FILEATTR_UNIX = 3;
		public const int ZIP_FILEATTR_VM_CMS = 4;
		public const int ZIP_FILEATTR_ATARI_ST = 5;
		public const int ZIP_FILEATTR_OS2_HPFS = 6;
		public const int ZIP_FILEATTR_MACINTOSH = 7;
		public const int ZIP_FILEATTR_ZSYSTEM = 8;
		public const int ZIP_FILEATTR_CP_M = 9;
		public const int ZIP_FILEATTR_WIN_NTFS = 10;
		public const int ZIP_FILEATTR_MVS = 11;
		public const int ZIP_FILEATTR_VSE = 12;
		public const int ZIP_FILEATTR_ACORN_RISC = 13;
		public const int ZIP_FILEATTR_VFAT = 14;
		public const int ZIP_FILEATTR_ALT_MVS = 15;
		public const int ZIP_FILEATTR_BEOS = 16;
		public const int ZIP_FILEATTR_TANDEM = 17;
		public const int ZIP_FILEATTR_OS400 = 18;
		public const int ZIP_FILEATTR_OSX = 19;
		/// <summary>
		/// Versions are encoded as major * 10 + minor, the form ZipVersionStr turns back into text,
		/// e.g. 45 becomes "4.5".
		/// </summary>
		public const int ZIP_VERSION_1_0 = 10;
		public const int ZIP_VERSION_1_1 = 11;
		public const int ZIP_VERSION_2_0 = 20;
		public const int ZIP_VERSION_2_1 = 21;
		public const int ZIP_VERSION_2_5 = 25;
		public const int ZIP_VERSION_2_7 = 27;
		public const int ZIP_VERSION_4_5 = 45;
		public const int ZIP_VERSION_4_6 = 46;
		public const int ZIP_VERSION_5_0 = 50;
		public const int ZIP_VERSION_5_1 = 51;
		public const int ZIP_VERSION_5_2 = 52;
		public const int ZIP_VERSION_6_1 = 61;
		public const int ZIP_VERSION_6_2 = 62;
		public const int ZIP_VERSION_6_3 = 63;
		public const int ZIP_EXTENSION_ZIP64 = 1;
		public const int ZIP_EXTENSION_AV_INFO = 7;
		public const int ZIP_EXTENSION_PFS = 8;
		public const int ZIP_EXTENSION_OS2 = 9;
		public const int ZIP_EXTENSION_NTFS = 10;
		public const int ZIP_EXTENSION_OPENVMS = 12;
		public const int ZIP_EXTENSION_UNIX = 13;
		public const int ZIP_EXTENSION_DESCRIPTORS = 14;
		public const int ZIP_EXTENSION_PATCH = 15;
		public const int ZIP_EXTENSION_PKCS7_STORE = 20;
		public const int ZIP_EXTENSION_FILE_SIGNATURE = 21;
		public const int ZIP_EXTENSION_CDIR_SIGNATURE = 22;
		public const int ZIP_EXTENSION_STRONG_ENCRYPTION = 23;
		public const int ZIP_EXTENSION_RECORD_MANAGEMENT = 24;
		public const int ZIP_EXTENSION_PKCS7_RECIPIENTS = 25;
		public const int ZIP_EXTENSION_IBM_ATTRIBUTES = 101;
		public const int ZIP_EXTENSION_IBM_ATTRIBUTES_CMP = 102;
		public const int ZIP_EXTENSION_POSZIP_4690 = 18064;
		public const int ZIP_EXTENSION_EXTENDED_TIMESTAMP = 21589;
		public const int ZIP_EXTENSION_UNIX1 = 22613;
		public const int ZIP_EXTENSION_UNIX2 = 30805;
		public const int ZIP_EXTENSION_UID_GID = 30837;
		public const int ZIP_EXTENSION_WINZIP_AES = 39169;
		public const int ZIP_EXTENSION_UTF8_FILE_NAME = 28789;
		public const int ZIP_NTFS_TAG1 = 1;
		/// <summary>
		/// Hash ids; the ones other than NONE and CRC32 convert to and from the library's own ids
		/// through ZipHashAlgorithmToSBB and SBBHashAlgorithmToZip.
		/// </summary>
		public const int ZIP_HASH_NONE = 0;
		public const int ZIP_HASH_CRC32 = 1;
		public const int ZIP_HASH_MD5 = 32771;
		public const int ZIP_HASH_SHA1 = 32772;
		public const int ZIP_HASH_RIPEMD160 = 32775;
		public const int ZIP_HASH_SHA256 = 32780;
		public const int ZIP_HASH_SHA384 = 32781;
		public const int ZIP_HASH_SHA512 = 32782;
		/// <summary>
		/// Cipher ids; the switch labels in ZipSymmetricAlgorithmToSBB, ZipCipherDefaultKeySize and
		/// ZipCipherIVSize repeat these same numbers written out, e.g. 26126 is AES128.
		/// </summary>
		public const int ZIP_ENCRYPTION_NONE = 0;
		public const int ZIP_ENCRYPTION_DES = 26113;
		public const int ZIP_ENCRYPTION_RC2_OLD = 26114;
		public const int ZIP_ENCRYPTION_3DES168 = 26115;
		public const int ZIP_ENCRYPTION_3DES112 = 26121;
		public const int ZIP_ENCRYPTION_AES128 = 26126;
		public const int ZIP_ENCRYPTION_AES192 = 26127;
		public const int ZIP_ENCRYPTION_AES256 = 26128;
		public const int ZIP_ENCRYPTION_RC2_NEW = 26370;
		public const int ZIP_ENCRYPTION_BLOWFISH = 26400;
		public const int ZIP_ENCRYPTION_TWOFISH = 26401;
		public const int ZIP_ENCRYPTION_RC4 = 26625;
		public const int ZIP_ENCRYPTION_UNKNOWN = 65535;
		/// <summary>
		/// Distinct single-bit values, so they combine with OR, e.g. PASSWORD_NEEDED |
		/// CERTIFICATE_NEEDED gives 3.
		/// </summary>
		public const int ZIP_STRONG_ENCR_PASSWORD_NEEDED = 1;
		public const int ZIP_STRONG_ENCR_CERTIFICATE_NEEDED = 2;
		public const int ZIP_STRONG_ENCR_NO_OAEP = 256;
		public const int ZIP_STRONG_ENCR_USE_3DES = 16384;
		/// <summary>
		/// Writes the low 16 bits of Value at Index and Index + 1, low byte first, so 0x1234 gives
		/// 34 12. Higher bits are dropped, and the array is not resized, so the caller must leave
		/// room for both bytes.
		/// </summary>
		public static void UINT16ToBuffer(ref byte[] Buffer, int Index, uint Value)
		{
			Buffer[Index] = (byte)(Value);
			Buffer[Index + 1] = (byte)((Value) >> 8);
		}
		
		/// <summary>
		/// Same low-byte-first layout over four bytes: 0x12345678 gives 78 56 34 12.
		/// </summary>
		public static void UINT32ToBuffer(ref byte[] Buffer, int Index, uint Value)
		{
			Buffer[Index] = (byte)(Value);
			Buffer[Index + 1] = (byte)((Value) >> 8);
			Buffer[Index + 2] = (byte)((Value) >> 16);
			Buffer[Index + 3] = (byte)((Value) >> 24);
		}
		
		/// <summary>
		/// Eight-byte form; Value is a ulong, so shifts of 32 to 56 still reach real bits.
		/// </summary>
		public static void UINT64ToBuffer(ref byte[] Buffer, int Index, ulong Value)
		{
			Buffer[Index] = (byte)(Value);
			Buffer[Index + 1] = (byte)((Value) >> 8);
			Buffer[Index + 2] = (byte)((Value) >> 16);
			Buffer[Index + 3] = (byte)((Value) >> 24);
			Buffer[Index + 4] = (byte)((Value) >> 32);
			Buffer[Index + 5] = (byte)((Value) >> 40);
			Buffer[Index + 6] = (byte)((Value) >> 48);
			Buffer[Index + 7] = (byte)((Value) >> 56);
		}
		
		/// <summary>
		/// Returns a new array with the bytes in the opposite order, e.g. {1, 2, 3} gives {3, 2,
		/// 1}; the input is left unchanged, and a null or empty input yields an empty array.
		/// </summary>
		public static byte[] ReverseBuffer(byte[] Buffer)
		{
			byte[] ReverseBufferRev = new byte[0];
			
			int i;
			int HighBound;
			int LowBound;
			SBUtils.__Global.SetLength(ref ReverseBufferRev, ((Buffer != null) ? ((System.Array)Buffer).Length : 0));
			HighBound = ((Buffer != null) ? ((System.Array)Buffer).Length : 0) - 1;
			
			LowBound = 0;
			i = LowBound;
			if (LowBound <= HighBound)
			{
				// The loop runs i from 0 to Length - 1: HighBound is raised to Length so the
				// do/while stops after the last index, and the outer if keeps an empty input out
				// of the loop.
				HighBound++;
				do
				{
					ReverseBufferRev[i] = Buffer[((System.Array)Buffer).Length - (i) - 1];
					i = i + 1;
				}
				while(i != HighBound);
			}
			return ReverseBufferRev;
		}
		
		/// <summary>
		/// Sets the three fixed starting keys; encryption and decryption agree only if both
		/// contexts start here and then receive the same ZipUpdateKeys input.
		/// </summary>
		public static void ZipInitializeEncryption(ref TSBZIPEncryptionContext Context)
		{
			Context.K0 = 305419896;
			Context.K1 = 591751049;
			Context.K2 = 878082192;
		}
		
		/// <summary>
		/// Advances the keys over Buffer[Index .. Index + Size - 1] exactly as ZipEncrypt would for
		/// those plaintext bytes, but writes nothing; a Size of zero or less leaves the context
		/// untouched. For each byte, K0 steps through CRC32Table, K1 adds K0's low byte and is then
		/// multiplied and incremented with 32-bit wraparound, and K2 steps through CRC32Table on
		/// K1's top byte.
		/// </summary>
		public static void ZipUpdateKeys(ref TSBZIPEncryptionContext Context, byte[] Buffer, int Index, int Size)
		{
			int i;
			int HighBound;
			int LowBound;
			
			HighBound = Index + Size - 1;
			
			LowBound = Index;
			i = LowBound;
			if (LowBound <= HighBound)
			{
				HighBound++;
				do
				{
					Context.K0 = SBCRC.__Global.CRC32Table[(Context.K0 ^ Buffer[i]) & 255] ^ (Context.K0 >> 8);
					Context.K1 = Context.K1 + (Context.K0 & 255);
					Context.K1 = Context.K1 * 134775813 + 1;
					Context.K2 = SBCRC.__Global.CRC32Table[(Context.K2 ^ (Context.K1 >> 24)) & 255] ^ (Context.K2 >> 8);
					i = i + 1;
				}
				while(i != HighBound);
			}
		}
		
		public static void ZipEncrypt(ref TSBZIPEncryptionContext Context, byte[] Buffer, int Index, int Size, ref byte[] OutBuffer, int OutIndex)
		{
			int i;
			int HighBound;
			int LowBound;
			uint N;
			
			HighBound = Size - 1;
			
			LowBound = 0;
			i = LowBound;
			if (LowBound <= HighBound)
			{
				HighBound++;
				do
				{
					// The keystream byte comes from K2 before this byte's update: take the low 16
					// bits with bit 1 forced on, multiply by itself with bit 0 flipped, and shift
					// right 8. Only the low byte survives the cast at the XOR.
					N = Context.K2 & 65535 | 2;
					N = (N * (N ^ 1)) >> 8;
					// Keys advance on the plaintext byte, so a decryptor that recovers the same
					// plaintext advances them identically. The byte is read before OutBuffer is
					// written, so Buffer and OutBuffer may be the same array at the same offset.
					Context.K0 = SBCRC.__Global.CRC32Table[(Context.K0 ^ Buffer[Index + i]) & 255] ^ (Context.K0 >> 8);
					OutBuffer[OutIndex + i] = (byte)(Buffer[Index + i] ^ N);
					Context.K1 = Context.K1 + (Context.K0 & 255);
					Context.K1 = Context.K1 * 134775813 + 1;
					Context.K2 = SBCRC.__Global.CRC32Table[(Context.K2 ^ (Context.K1 >> 24)) & 255] ^ (Context.K2 >> 8);
					i = i + 1;
				}
				while(i != HighBound);
			}
		}
		
		/// <summary>
		/// Mirror of ZipEncrypt: XOR with the same keystream byte, then update K0 from the
		/// recovered plaintext in OutBuffer rather than from the ciphertext. Updating from Buffer
		/// instead would put the keys out of step after the first byte.
		/// </summary>
		public static void ZipDecrypt(ref TSBZIPEncryptionContext Context, byte[] Buffer, int Index, int Size, ref byte[] OutBuffer, int OutIndex)
		{
			int i;
			int HighBound;
			int LowBound;
			uint N;
			
			HighBound = Size - 1;
			
			LowBound = 0;
			i = LowBound;
			if (LowBound <= HighBound)
			{
				HighBound++;
				do
				{
					N = Context.K2 & 65535 | 2;
					N = (N * (N ^ 1)) >> 8;
					OutBuffer[OutIndex + i] = (byte)(Buffer[Index + i] ^ N);
					Context.K0 = SBCRC.__Global.CRC32Table[(Context.K0 ^ OutBuffer[OutIndex + i]) & 255] ^ (Context.K0 >> 8);
					Context.K1 = Context.K1 + (Context.K0 & 255);
					Context.K1 = Context.K1 * 134775813 + 1;
					Context.K2 = SBCRC.__Global.CRC32Table[(Context.K2 ^ (Context.K1 >> 24)) & 255] ^ (Context.K2 >> 8);
					i = i + 1;
				}
				while(i != HighBound);
			}
		}
		
		/// <summary>
		/// Maps a ZIP hash id to the library's id, e.g. ZIP_HASH_SHA256 to 28932; NONE, CRC32 and
		/// any other value give 32767.
		/// </summary>
		public static int ZipHashAlgorithmToSBB(int Algorithm)
		{
			int Result = 0;
			
			switch (Algorithm)
			{
				case ZIP_HASH_MD5:
					Result = 28930;
					break;
				case ZIP_HASH_SHA1:
					Result = 28929;
					break;
				case ZIP_HASH_RIPEMD160:
					Result = 28937;
					break;
				case ZIP_HASH_SHA256:
					Result = 28932;
					break;
				case ZIP_HASH_SHA384:
					Result = 28933;
					break;
				case ZIP_HASH_SHA512:
					Result = 28934;
					break;
				default:
					return Result = 32767;
			}
			return Result;
		}
		
		/// <summary>
		/// Inverse of ZipHashAlgorithmToSBB for its six pairs. The &amp; 0xffff leaves every label
		/// unchanged, since all are below 65536. 28931, 28935, 28936 and every other value give 0,
		/// which equals ZIP_HASH_NONE, so 32767 does not round-trip.
		/// </summary>
		public static int SBBHashAlgorithmToZip(int Algorithm)
		{
			int Result = 0;
			
			switch (Algorithm)
			{
				case (28930 & 0xffff):
					Result = ZIP_HASH_MD5;
					break;
				case (28929 & 0xffff):
					Result = ZIP_HASH_SHA1;
					break;
				case (28937 & 0xffff):
					Result = ZIP_HASH_RIPEMD160;
					break;
				case (28932 & 0xffff):
					Result = ZIP_HASH_SHA256;
					break;
				case (28933 & 0xffff):
					Result = ZIP_HASH_SHA384;
					break;
				case (28934 & 0xffff):
					Result = ZIP_HASH_SHA512;
					break;
				case (28931 & 0xffff):
				case (28935 & 0xffff):
				case (28936 & 0xffff):
				default:
					return Result = 0;
			}
			return Result;
		}
		
		/// <summary>
		/// Maps cipher ids to the library's ids. Both 3DES variants give 28675 and both RC2
		/// variants give 28676, so the mapped id alone does not tell them apart; NONE and unknown
		/// ids give 32767.
		/// </summary>
		public static int ZipSymmetricAlgorithmToSBB(int Algorithm)
		{
			int Result = 0;
			
			switch (Algorithm)
			{
				case 26113:
					Result = 28674;
					break;
				case 26114:
					Result = 28676;
					break;
				case 26115:
					Result = 28675;
					break;
				case 26121:
					Result = 28675;
					break;
				case 26126:
					Result = 28677;
					break;
				case 26127:
					Result = 28678;
					break;
				case 26128:
					Result = 28679;
					break;
				case 26370:
					Result = 28676;
					break;
				case 26400:
					Result = 28688;
					break;
				case 26401:
					Result = 28689;
					break;
				case 26625:
					Result = 28673;
					break;
				default:
					return Result = 32767;
			}
			return Result;
		}
		
		/// <summary>
		/// Default key length in bits per cipher id, e.g. 26121 (3DES112) gives 112; unrecognised
		/// ids, NONE included, give 32767.
		/// </summary>
		public static int ZipCipherDefaultKeySize(int Algorithm)
		{
			int Result = 0;
			
			switch (Algorithm)
			{
				case 26113:
					Result = 64;
					break;
				case 26114:
					Result = 40;
					break;
				case 26115:
					Result = 168;
					break;
				case 26121:
					Result = 112;
					break;
				case 26126:
					Result = 128;
					break;
				case 26127:
					Result = 192;
					break;
				case 26128:
					Result = 256;
					break;
				case 26370:
					Result = 40;
					break;
				case 26400:
					Result = 128;
					break;
				case 26401:
					Result = 128;
					break;
				case 26625:
					Result = 128;
					break;
				default:
					return Result = 32767;
			}
			return Result;
		}
		
		/// <summary>
		/// IV length in bytes: 8 for the 64-bit-block ciphers and 16 for AES and Twofish. RC4
		/// (26625), NONE and unknown ids fall to the default 0.
		/// </summary>
		public static int ZipCipherIVSize(int Algorithm)
		{
			int Result = 0;
			
			switch (Algorithm)
			{
				case 26113:
				case 26114:
				case 26115:
				case 26121:
				case 26370:
				case 26400:
					Result = 8;
					break;
				case 26126:
				case 26127:
				case 26128:
				case 26401:
					Result = 16;
					break;
				default:
					return Result = 0;
			}
			return Result;
		}
		
		/// <summary>
		/// The int constants serve as labels on a uint switch; an id without a case, e.g. 99,
		/// returns "Unknown (99)".
		/// </summary>
		public static string ZipCompressionMethodName(uint CompressionMethod)
		{
			string Result = "";
			
			switch (CompressionMethod)
			{
				case ZIP_COMPRESSION_STORED:
					Result = "Stored";
					break;
				case ZIP_COMPRESSION_SHRUNK:
					Result = "Shrunk";
					break;
				case ZIP_COMPRESSION_REDUCE_1:
					Result = "Reduce (1)";
					break;
				case ZIP_COMPRESSION_REDUCE_2:
					Result = "Reduce (2)";
					break;
				case ZIP_COMPRESSION_REDUCE_3:
					Result = "Reduce (3)";
					break;
				case ZIP_COMPRESSION_REDUCE_4:
					Result = "Reduce (4)";
					break;
				case ZIP_COMPRESSION_IMPLODE:
					Result = "Implode";
					break;
				case ZIP_COMPRESSION_TOKENIZING:
					Result = "Tokenizing";
					break;
				case ZIP_COMPRESSION_DEFLATE:
					Result = "Deflate";
					break;
				case ZIP_COMPRESSION_DEFLATE64:
					Result = "Deflate64";
					break;
				case ZIP_COMPRESSION_TERSE_OLD:
					Result = "Terse (old)";
					break;
				case ZIP_COMPRESSION_BZIP2:
					Result = "BZip2";
					break;
				case ZIP_COMPRESSION_LZMA:
					Result = "LZMA";
					break;
				case ZIP_COMPRESSION_TERSE_NEW:
					Result = "Terse (new)";
					break;
				case ZIP_COMPRESSION_LZ77:
					Result = "LZ77";
					break;
				case ZIP_COMPRESSION_WAVPACK:
					Result = "WavPack";
					break;
				case ZIP_COMPRESSION_PPMD_V1:
					Result = "PPMD v1";
					break;
				default:
					return Result = "Unknown (" + SBStrUtils.__Global.IntToStr(((long)(CompressionMethod))) + ")";
			}
			
			return Result;
		}
		
		
		
		/// <summary>
		/// ZIP_ENCRYPTION_UNKNOWN (65535) returns lower-case "unknown", while an id without a case
		/// returns "Unknown (n)", e.g. 5 gives "Unknown (5)".
		/// </summary>
		public static string ZipEncryptionAlgorithmName(uint EncryptionAlgorithm)
		{
			string Result = "";
			
			switch (EncryptionAlgorithm)
			{
				case ZIP_ENCRYPTION_NONE:
					Result = "none";
					break;
				case ZIP_ENCRYPTION_DES:
					Result = "DES";
					break;
				case ZIP_ENCRYPTION_RC2_OLD:
					Result = "RC2 (old)";
					break;
				case ZIP_ENCRYPTION_3DES168:
					Result = "3DES-168 (192)";
					break;
				case ZIP_ENCRYPTION_3DES112:
					Result = "3DES-112 (128)";
					break;
				case ZIP_ENCRYPTION_AES128:
					Result = "AES128";
					break;
				case ZIP_ENCRYPTION_AES192:
					Result = "AES192";
					break;
				case ZIP_ENCRYPTION_AES256:
					Result = "AES256";
					break;
				case ZIP_ENCRYPTION_RC2_NEW:
					Result = "RC2 (new)";
					break;
				case ZIP_ENCRYPTION_BLOWFISH:
					Result = "Blowfish";
					break;
				case ZIP_ENCRYPTION_TWOFISH:
					Result = "Twofish";
					break;
				case ZIP_ENCRYPTION_RC4:
					Result = "RC4";
					break;
				case ZIP_ENCRYPTION_UNKNOWN:
					Result = "unknown";
					break;
				default:
					return Result = "Unknown (" + SBStrUtils.__Global.IntToStr(((long)(EncryptionAlgorithm))) + ")";
			}
			
			return Result;
		}
		
		
		
		/// <summary>
		/// Only the low byte is used, with major = byte / 10 and minor = byte % 10. For 0x033F the
		/// low byte is 63, giving "6.3", and the upper byte is ignored.
		/// </summary>
		public static string ZipVersionStr(uint Version)
		{
			return SBStrUtils.__Global.IntToStr(((int)(Version) & 0xFF) / 10) + "." + SBStrUtils.__Global.IntToStr(((Version) & 0xFF) % 10);
		}
		
		/// <summary>
		/// Returns the current culture's OEM code page number as text, not an encoding name, e.g.
		/// code page 850 yields "850".
		/// </summary>
		public static string OEMEncodingName()
		{
			return System.Text.Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.OEMCodePage).CodePage.ToString();
		}
		
		public static string ANSIEncodingName()
		{
			return System.Text.Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage).CodePage.ToString();
		}
		
		/// <summary>
		/// Copies Size bytes from SourcePosition to DestPosition through a 256 KiB buffer and stops
		/// early when Read returns 0. Separate streams are seeked once and copied front to back. On
		/// one stream the copy acts as an overlapping move: each chunk re-seeks, because reads and
		/// writes share one position. The direction is chosen so that no byte is overwritten before
		/// it is read, and equal positions copy nothing.
		/// </summary>
		public static void CopyStreamPart(Stream Source, long SourcePosition, Stream Dest, long DestPosition, long Size)
		{
			long BufferSize;
			byte[] Buf = null;
			int i;
			
			BufferSize = (1024 * 1024) /  4;
			SBUtils.__Global.SetLength(ref Buf, (int)BufferSize);
			if (Source != Dest)
			{
				Source.Seek(SourcePosition, SeekOrigin.Begin);
				Dest.Seek(DestPosition, SeekOrigin.Begin);
				while(true)
				{
					if (Size <= 0)
					{
						break;
					}
					
					i = (int)SBUtils.__Global.Min(Size, BufferSize);
					i = Source.Read(Buf, 0, i);
					Dest.Write(Buf, 0, i);
					Size = Size - i;
					if (i == 0)
					{
						break;
					}
					
				}
			}
			else if (SourcePosition > DestPosition)
			{
				// Source lies after Dest, so copying front to back overwrites only bytes already
				// read; each chunk is read in full before it is written.
				while(true)
				{
					if (Size <= 0)
					{
						break;
					}
					
					i = (int)SBUtils.__Global.Min(Size, BufferSize);
					Source.Seek(SourcePosition, SeekOrigin.Begin);
					i = Source.Read(Buf, 0, i);
					Dest.Seek(DestPosition, SeekOrigin.Begin);
					Dest.Write(Buf, 0, i);
					Size = Size - i;
					SourcePosition = SourcePosition + i;
					DestPosition = DestPosition + i;
					if (i == 0)
					{
						break;
					}
					
				}
			}
			else if (SourcePosition < DestPosition)
			{
				// Source lies before Dest, so the copy runs backward from the end. Moving 300 KiB
				// from 0 to 100 first copies bytes 44 KiB to 300 KiB, landing above 44 KiB, so the
				// low bytes are still intact when the last chunk reads them.
				SourcePosition = SourcePosition + Size;
				DestPosition = DestPosition + Size;
				while(true)
				{
					if (Size <= 0)
					{
						break;
					}
					
					i = (int)SBUtils.__Global.Min(Size, BufferSize);
					Source.Seek(SourcePosition - i, SeekOrigin.Begin);
					i = Source.Read(Buf, 0, i);
					Dest.Seek(DestPosition - i, SeekOrigin.Begin);
					Dest.Write(Buf, 0, i);
					SourcePosition = SourcePosition - i;
					DestPosition = DestPosition - i;
					Size = Size - i;
					if (i == 0)
					{
						break;
					}
					
				}
			}
		}
		
		/// <summary>
		/// Encodes with the OEM code page of the thread's current culture, so the same string can
		/// give different bytes under another culture.
		/// </summary>
		internal static byte[] StrToOEM(string St)
		{
			return System.Text.Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.OEMCodePage).GetBytes(St);
		}
		
		/// <summary>
		/// A null array decodes to an empty string through an empty array and a zero length.
		/// </summary>
		internal static string StrFromOEM(byte[] Bt)
		{
			return System.Text.Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.OEMCodePage).GetString(Bt ?? new byte[0], 0, (Bt != null) ? ((System.Array)Bt).Length : 0);
		}
	}
	/// <summary>
	/// Unit adds no members; it exposes everything in __Global under a second class name.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}
}
