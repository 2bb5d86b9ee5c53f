// Replacement for the lost unit functions of the crypto library's SBPGPUtils unit (OpenPGP, RFC 4880 and
// RFC 6637): multiprecision integers, key IDs and fingerprints, algorithm numbers and their library
// counterparts, session-key ciphers, checksums, text encodings of armored input. Written from the
// callers in the SBPGP* folders.
using System;
using System.Text;
using SBSymmetricCrypto;
using C = SBConstants.__Global;

namespace SBPGPUtils
{
	public partial class __Global
	{
		// Text encodings of armored input (the processing unit's detection results)
		internal const int SB_PGP_ENCODING_UTF8 = 2;
		internal const int SB_PGP_ENCODING_UTF16LE = 3;
		internal const int SB_PGP_ENCODING_UTF16BE = 4;
		internal const int SB_PGP_ENCODING_UTF32LE = 5;
		internal const int SB_PGP_ENCODING_UTF32BE = 6;

		internal static long G_TickCounter = 0;

		public static void TickCounter()
		{
			G_TickCounter++;
		}

		public static long Min64(long A, long B)
		{
			return (A < B) ? A : B;
		}

		public static DateTime UTCTime()
		{
			return DateTime.UtcNow;
		}

		public static uint DateTimeToTimestamp(DateTime Value)
		{
			return (uint)SBUtils.__Global.DateTimeToUnixTime(Value);
		}

		public static int ConvertDaysToSeconds(int Days)
		{
			return Days * 86400;
		}

		public static int ConvertSecondsToDays(int Seconds)
		{
			return Seconds / 86400;
		}

		public static bool IsWhitespace(byte B)
		{
			return (B == 32) || (B == 9);
		}

		public static bool IsEOL(byte B)
		{
			return (B == 13) || (B == 10);
		}

		#region Multiprecision integers (a 16-bit bit count, then the magnitude bytes)

		// Bytes the MPI at Index takes, header included; 0 when fewer than 2 bytes are left.
		public static int MPIntSize(byte[] Buffer, int Index, int Size)
		{
			if ((Size < 2) || (Buffer == null) || (Index + 2 > Buffer.Length))
				return 0;
			int Bits = (Buffer[Index] << 8) | Buffer[Index + 1];
			return 2 + ((Bits + 7) >> 3);
		}

		public static int MPIntBitCount(byte[] MPInt)
		{
			if ((MPInt == null) || (MPInt.Length < 2))
				return 0;
			return (MPInt[0] << 8) | MPInt[1];
		}

		public static byte[] WriteMPInt(byte[] Value)
		{
			int Len = (Value == null) ? 0 : Value.Length;
			int i = 0;
			while ((i < Len) && (Value[i] == 0))
				i++;
			int Bits = SBUtils.__Global.BufferBitCount(Value, i, Len - i);
			int Bytes = (Bits + 7) >> 3;
			byte[] Result = new byte[2 + Bytes];
			Result[0] = (byte)(Bits >> 8);
			Result[1] = (byte)Bits;
			if (Bytes > 0)
				SBUtils.__Global.SBMove(Value, Len - Bytes, Result, 2, Bytes);
			return Result;
		}

		public static byte[] WriteMPInt(SBMath.TLInt Value)
		{
			byte[] Buffer = null;
			SBUtils.__Global.LIntToPointer(Value, ref Buffer);
			return WriteMPInt(Buffer);
		}

		// Sum of the bytes modulo 65536 (the secret key checksum).
		public static ushort CalculateChecksum(byte[] Data)
		{
			uint Sum = 0;
			if (Data != null)
				for (int i = 0; i < Data.Length; i++)
					Sum += Data[i];
			return (ushort)Sum;
		}

		// The armor checksum (RFC 4880 6.1), continued from Crc.
		public static uint CRC24(byte[] Buffer, int Index, int Size, uint Crc)
		{
			for (int i = Index; i < Index + Size; i++)
			{
				Crc ^= (uint)Buffer[i] << 16;
				for (int j = 0; j < 8; j++)
				{
					Crc <<= 1;
					if ((Crc & 0x1000000) != 0)
						Crc ^= 0x1864CFB;
				}
			}
			return Crc & 0xFFFFFF;
		}

		#endregion

		#region Key IDs and fingerprints

		public static bool CompareKeyID(byte[] ID1, byte[] ID2)
		{
			return SBUtils.__Global.CompareContent(ID1, ID2);
		}

		public static bool CompareKeyIDArrays(byte[] ID1, byte[] ID2)
		{
			return SBUtils.__Global.CompareContent(ID1, ID2);
		}

		public static bool CompareKeyFP(byte[] FP1, byte[] FP2)
		{
			return SBUtils.__Global.CompareContent(FP1, FP2);
		}

		// Upper-case hex of the key ID; its last 4 bytes (the short ID) when Is4.
		public static string KeyID2Str(byte[] KeyID, bool Is4)
		{
			if (KeyID == null)
				return "";
			int Start = (Is4 && (KeyID.Length > 4)) ? KeyID.Length - 4 : 0;
			return BitConverter.ToString(KeyID, Start, KeyID.Length - Start).Replace("-", "");
		}

		public static string KeyFP2Str(byte[] KeyFP)
		{
			return (KeyFP == null) ? "" : BitConverter.ToString(KeyFP).Replace("-", "");
		}

		// A user ID names the address either alone or as "Name <address>".
		public static bool UserIDCorrespondsToEmail(string UserID, string Email)
		{
			if (string.IsNullOrEmpty(UserID) || string.IsNullOrEmpty(Email))
				return false;
			if (string.Equals(UserID.Trim(), Email.Trim(), StringComparison.OrdinalIgnoreCase))
				return true;
			return UserID.IndexOf("<" + Email.Trim() + ">", StringComparison.OrdinalIgnoreCase) >= 0;
		}

		// Passphrases are hashed as UTF-8.
		public static byte[] EncodePassword(string Passphrase)
		{
			return SBStrUtils.__Global.StrToUTF8(Passphrase);
		}

		#endregion

		#region Algorithms

		public static bool IsPublicKeySigningAlgorithm(int Alg)
		{
			return (Alg == 1) || (Alg == 3) || (Alg == 17) || (Alg == 19) || (Alg == 20) || (Alg == 22);
		}

		public static bool AlgorithmCanSign(int Alg)
		{
			return IsPublicKeySigningAlgorithm(Alg);
		}

		public static bool IsPublicKeyEncryptionAlgorithm(int Alg)
		{
			return (Alg == 1) || (Alg == 2) || (Alg == 16) || (Alg == 18) || (Alg == 20);
		}

		// Number of public MPIs of the algorithm (RSA n, e; DSA p, q, g, y; Elgamal p, g, y).
		public static int AlgorithmMPIntsPublic(int Alg)
		{
			switch (Alg)
			{
				case 1: case 2: case 3: return 2;
				case 17: return 4;
				case 16: case 20: return 3;
				default: return 0;
			}
		}

		public static int TranslateMDAlgorithmFromPGP(int Alg)
		{
			switch (Alg)
			{
				case 1: return C.SB_ALGORITHM_DGST_MD5;
				case 2: return C.SB_ALGORITHM_DGST_SHA1;
				case 3: return C.SB_ALGORITHM_DGST_RIPEMD160;
				case 8: return C.SB_ALGORITHM_DGST_SHA256;
				case 9: return C.SB_ALGORITHM_DGST_SHA384;
				case 10: return C.SB_ALGORITHM_DGST_SHA512;
				case 11: return C.SB_ALGORITHM_DGST_SHA224;
				default: return C.SB_ALGORITHM_UNKNOWN;
			}
		}

		public static int TranslateMDAlgorithmToPGP(int Alg)
		{
			for (int i = 1; i <= 11; i++)
				if ((TranslateMDAlgorithmFromPGP(i) == Alg) && (Alg != C.SB_ALGORITHM_UNKNOWN))
					return i;
			return 0;
		}

		public static bool IsCorrectHashAlgorithm(int Alg)
		{
			return TranslateMDAlgorithmFromPGP(Alg) != C.SB_ALGORITHM_UNKNOWN;
		}

		// The names of the armor "Hash:" header.
		private static readonly string[] HashNames = { "", "MD5", "SHA1", "RIPEMD160", "", "", "", "", "SHA256", "SHA384", "SHA512", "SHA224" };

		public static string HashAlg2Str(int Alg)
		{
			return ((Alg > 0) && (Alg < HashNames.Length)) ? HashNames[Alg] : "";
		}

		public static int Str2HashAlg(string S)
		{
			for (int i = 1; i < HashNames.Length; i++)
				if ((HashNames[i].Length > 0) && string.Equals(HashNames[i], (S ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
					return i;
			return 0;
		}

		private static int SymmetricAlgorithmFromPGP(int Alg)
		{
			switch (Alg)
			{
				case 0: return C.SB_ALGORITHM_CNT_IDENTITY;
				case 1: return C.SB_ALGORITHM_CNT_IDEA;
				case 2: return C.SB_ALGORITHM_CNT_3DES;
				case 3: return C.SB_ALGORITHM_CNT_CAST128;
				case 4: return C.SB_ALGORITHM_CNT_BLOWFISH;
				case 7: return C.SB_ALGORITHM_CNT_AES128;
				case 8: return C.SB_ALGORITHM_CNT_AES192;
				case 9: return C.SB_ALGORITHM_CNT_AES256;
				case 10: return C.SB_ALGORITHM_CNT_TWOFISH256;
				case 11: return C.SB_ALGORITHM_CNT_CAMELLIA128;
				case 12: return C.SB_ALGORITHM_CNT_CAMELLIA192;
				case 13: return C.SB_ALGORITHM_CNT_CAMELLIA256;
				default: return C.SB_ALGORITHM_UNKNOWN;
			}
		}

		public static bool IsCorrectSymmetricAlgorithm(int Alg)
		{
			return (Alg != 0) && (SymmetricAlgorithmFromPGP(Alg) != C.SB_ALGORITHM_UNKNOWN);
		}

		public static int SKGetBlockSize(int Alg)
		{
			if ((Alg >= 1) && (Alg <= 4))
				return 8;
			return IsCorrectSymmetricAlgorithm(Alg) ? 16 : 0;
		}

		public static int SKGetKeySize(int Alg)
		{
			switch (Alg)
			{
				case 2: case 8: case 12: return 24;
				case 9: case 10: case 13: return 32;
				default: return IsCorrectSymmetricAlgorithm(Alg) ? 16 : 0;
			}
		}

		// The session cipher in OpenPGP's CFB mode under Key and IV (not yet started); null for
		// an unknown algorithm.
		public static void SymmetricInitialize(int Alg, ref TElSymmetricCrypto Crypto, byte[] Key, byte[] IV)
		{
			int SBAlg = SymmetricAlgorithmFromPGP(Alg);
			Crypto = null;
			if (SBAlg == C.SB_ALGORITHM_UNKNOWN)
				return;
			TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial(null);
			KeyMaterial.Key = Key;
			KeyMaterial.IV = IV;
			Crypto = new TElSymmetricCrypto(SBAlg, TSBSymmetricCryptoMode.cmCFB8, null);
			Crypto.Padding = TSBSymmetricCipherPadding.cpNone;
			Crypto.KeyMaterial = KeyMaterial;
		}

		public static void SymmetricFinalize(ref TElSymmetricCrypto Crypto)
		{
			if (Crypto == null)
				return;
			object Obj = Crypto.KeyMaterial;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Obj = Crypto;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Crypto = null;
		}

		public static byte GetSigSubpktTypeByExtension(TSBPGPSignatureExtension Ext)
		{
			switch (Ext)
			{
				case TSBPGPSignatureExtension.seCreationTime: return 2;
				case TSBPGPSignatureExtension.seExpirationTime: return 3;
				case TSBPGPSignatureExtension.seExportable: return 4;
				case TSBPGPSignatureExtension.seTrust: return 5;
				case TSBPGPSignatureExtension.seRegExp: return 6;
				case TSBPGPSignatureExtension.seRevocable: return 7;
				case TSBPGPSignatureExtension.seKeyExpirationTime: return 9;
				case TSBPGPSignatureExtension.sePreferredSymAlg: return 11;
				case TSBPGPSignatureExtension.seRevocationKey: return 12;
				case TSBPGPSignatureExtension.seIssuerKeyID: return 16;
				case TSBPGPSignatureExtension.seNotationData: return 20;
				case TSBPGPSignatureExtension.sePreferredHashAlg: return 21;
				case TSBPGPSignatureExtension.sePreferredComprAlg: return 22;
				case TSBPGPSignatureExtension.seKeyServerPreferences: return 23;
				case TSBPGPSignatureExtension.sePreferredKeyServer: return 24;
				case TSBPGPSignatureExtension.sePrimaryUserID: return 25;
				case TSBPGPSignatureExtension.sePolicyURL: return 26;
				case TSBPGPSignatureExtension.seKeyFlags: return 27;
				case TSBPGPSignatureExtension.seSignerUserID: return 28;
				case TSBPGPSignatureExtension.seReasonForRevocation: return 29;
				case TSBPGPSignatureExtension.seFeatures: return 30;
				case TSBPGPSignatureExtension.seTarget: return 31;
				case TSBPGPSignatureExtension.seEmbeddedSig: return 32;
				case TSBPGPSignatureExtension.seX509Certificate: return 100;
				default: return 0;
			}
		}

		#endregion

		#region Elliptic curves (RFC 6637): 1 = NIST P-256, 2 = P-384, 3 = P-521, 0 = none

		public static int PGPCurveByOID(byte[] OID)
		{
			if (SBUtils.__Global.CompareContent(OID, (byte[])C.SB_OID_EC_SECP256R1))
				return 1;
			if (SBUtils.__Global.CompareContent(OID, (byte[])C.SB_OID_EC_SECP384R1))
				return 2;
			if (SBUtils.__Global.CompareContent(OID, (byte[])C.SB_OID_EC_SECP521R1))
				return 3;
			return 0;
		}

		public static byte[] OIDByPGPCurve(int Curve)
		{
			switch (Curve)
			{
				case 1: return SBUtils.__Global.CloneArray((byte[])C.SB_OID_EC_SECP256R1);
				case 2: return SBUtils.__Global.CloneArray((byte[])C.SB_OID_EC_SECP384R1);
				case 3: return SBUtils.__Global.CloneArray((byte[])C.SB_OID_EC_SECP521R1);
				default: return SBUtils.__Global.EmptyArray();
			}
		}

		public static int PGPCurveByBits(int Bits)
		{
			return (Bits <= 256) ? 1 : ((Bits <= 384) ? 2 : 3);
		}

		public static int BitsInPGPCurve(int Curve)
		{
			switch (Curve)
			{
				case 1: return 256;
				case 2: return 384;
				case 3: return 521;
				default: return 0;
			}
		}

		// The KDF hash and key wrap cipher RFC 6637 pairs with each curve.
		public static int HashAlgorithmByPGPCurve(int Curve)
		{
			return (Curve == 2) ? 9 : ((Curve == 3) ? 10 : 8);
		}

		public static int SymmetricAlgorithmByPGPCurve(int Curve)
		{
			return (Curve == 2) ? 8 : ((Curve == 3) ? 9 : 7);
		}

		#endregion

		#region Text encodings of armored input

		private static Encoding EncodingOf(int InputEncoding)
		{
			switch (InputEncoding)
			{
				case SB_PGP_ENCODING_UTF16LE: return new UnicodeEncoding(false, false);
				case SB_PGP_ENCODING_UTF16BE: return new UnicodeEncoding(true, false);
				case SB_PGP_ENCODING_UTF32LE: return new UTF32Encoding(false, false);
				case SB_PGP_ENCODING_UTF32BE: return new UTF32Encoding(true, false);
				default: return new UTF8Encoding(false);
			}
		}

		public static int BytesInEncoding(int InputEncoding)
		{
			switch (InputEncoding)
			{
				case SB_PGP_ENCODING_UTF16LE: case SB_PGP_ENCODING_UTF16BE: return 2;
				case SB_PGP_ENCODING_UTF32LE: case SB_PGP_ENCODING_UTF32BE: return 4;
				default: return 1;
			}
		}

		// Bytes the UTF-8 text Buffer[Index..Index+Size) took in the input encoding.
		public static long SizeOfMessageInEncoding(int InputEncoding, byte[] Buffer, int Index, int Size)
		{
			if ((InputEncoding <= SB_PGP_ENCODING_UTF8) || (InputEncoding >= 100) || (Size <= 0))
				return Size;
			return EncodingOf(InputEncoding).GetByteCount(Encoding.UTF8.GetString(Buffer, Index, Size));
		}

		// Converts the whole characters of InBuffer to UTF-8: InSize returns the input bytes used,
		// OutSize the UTF-8 size; when OutSize is too small nothing is written and OutSize gets
		// the size needed.
		public static void UnicodeMessageToUtf8(int InputEncoding, byte[] InBuffer, int InIndex, ref int InSize, byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			Encoding Enc = EncodingOf(InputEncoding);
			int Unit = BytesInEncoding(InputEncoding);
			int Used = InSize - (InSize % Unit);
			// a UTF-16 high surrogate at the end waits for its pair
			if ((Unit == 2) && (Used >= 2))
			{
				int Hi = (InputEncoding == SB_PGP_ENCODING_UTF16LE) ? InBuffer[InIndex + Used - 1] : InBuffer[InIndex + Used - 2];
				if ((Hi & 0xFC) == 0xD8)
					Used -= 2;
			}
			byte[] Utf8 = Encoding.UTF8.GetBytes(Enc.GetString(InBuffer, InIndex, Used));
			InSize = Used;
			if ((OutBuffer == null) || (OutSize < Utf8.Length) || (OutBuffer.Length - OutIndex < Utf8.Length))
			{
				OutSize = Utf8.Length;
				return;
			}
			SBUtils.__Global.SBMove(Utf8, 0, OutBuffer, OutIndex, Utf8.Length);
			OutSize = Utf8.Length;
		}

		#endregion
	}
}
