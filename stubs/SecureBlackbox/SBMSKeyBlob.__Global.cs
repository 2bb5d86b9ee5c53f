// Replacement for the lost part of the SBMSKeyBlob unit functions (the rest is in
// src/SBMSKeyBlob/__Global.cs): conversion between the library's key blobs (PKCS#1 RSAPrivateKey,
// SBDSA's private key SEQUENCE) and CryptoAPI's PRIVATEKEYBLOB bodies, whose layouts Microsoft
// documents: RSAPUBKEY ("RSA2", bit length, public exponent) followed by modulus, prime1, prime2,
// exponent1, exponent2, coefficient and private exponent; DSSPUBKEY ("DSS2", bit length) followed
// by P, Q, G, X and a DSSSEED. All numbers in the MS form are little-endian.
using System;

namespace SBMSKeyBlob
{
	public partial class __Global
	{
		private const uint MAGIC_RSA2 = 0x32415352;
		private const uint MAGIC_DSS2 = 0x32535344;

		/// <summary>
		/// Value (big-endian, any length) written little-endian into exactly Len bytes.
		/// </summary>
		private static void PutLE(byte[] Value, byte[] Dest, int Offset, int Len)
		{
			int VLen = Value != null ? Value.Length : 0;
			for (int i = 0; i < Len; i++)
				Dest[Offset + i] = i < VLen ? Value[VLen - 1 - i] : (byte)0;
		}

		private static byte[] GetLE(byte[] Src, int Offset, int Len)
		{
			byte[] Result = new byte[Len];
			for (int i = 0; i < Len; i++)
				Result[i] = Src[Offset + Len - 1 - i];
			return SBCryptoProvWin32.__Global.TrimParam(Result);
		}

		private static uint GetUInt32LE(byte[] Src, int Offset)
		{
			return (uint)(Src[Offset] | (Src[Offset + 1] << 8) | (Src[Offset + 2] << 16) | (Src[Offset + 3] << 24));
		}

		private static void PutUInt32LE(uint Value, byte[] Dest, int Offset)
		{
			Dest[Offset] = (byte)Value;
			Dest[Offset + 1] = (byte)(Value >> 8);
			Dest[Offset + 2] = (byte)(Value >> 16);
			Dest[Offset + 3] = (byte)(Value >> 24);
		}

		private static int SignificantBits(byte[] V)
		{
			byte[] T = SBCryptoProvWin32.__Global.TrimParam(V);
			int Bits = SBUtils.__Global.Length(T) << 3;
			for (int b = 0x80; (Bits > 0) && (b > 0) && ((T[0] & b) == 0); b >>= 1)
				Bits--;
			return Bits;
		}

		private static bool DecodeRSA(byte[] Buffer, out byte[][] Parts)
		{
			Parts = new byte[8][];
			int[] Sizes = new int[8];
			byte[] M = null, E = null, D = null, P = null, Q = null, E1 = null, E2 = null, U = null;
			SBRSA.__Global.DecodePrivateKey(Buffer, ref M, ref Sizes[0], ref E, ref Sizes[1], ref D, ref Sizes[2], ref P, ref Sizes[3], ref Q, ref Sizes[4],
				ref E1, ref Sizes[5], ref E2, ref Sizes[6], ref U, ref Sizes[7]);
			M = new byte[Sizes[0]]; E = new byte[Sizes[1]]; D = new byte[Sizes[2]]; P = new byte[Sizes[3]];
			Q = new byte[Sizes[4]]; E1 = new byte[Sizes[5]]; E2 = new byte[Sizes[6]]; U = new byte[Sizes[7]];
			if ((Sizes[0] == 0) || !SBRSA.__Global.DecodePrivateKey(Buffer, ref M, ref Sizes[0], ref E, ref Sizes[1], ref D, ref Sizes[2], ref P, ref Sizes[3], ref Q, ref Sizes[4],
				ref E1, ref Sizes[5], ref E2, ref Sizes[6], ref U, ref Sizes[7]))
				return false;
			byte[][] All = { M, E, D, P, Q, E1, E2, U };
			for (int i = 0; i < 8; i++)
				Parts[i] = SBUtils.__Global.CloneArray(All[i], 0, Sizes[i]);
			return true;
		}

		private static bool DecodeDSS(byte[] Buffer, out byte[][] Parts)
		{
			Parts = new byte[5][];
			int[] Sizes = new int[5];
			byte[] Q = null, G = null, Y = null, X = null;
			SBDSA.__Global.DecodePrivateKey(Buffer, null, ref Sizes[0], ref Q, ref Sizes[1], ref G, ref Sizes[2], ref Y, ref Sizes[3], ref X, ref Sizes[4]);
			byte[] P = new byte[Sizes[0]];
			Q = new byte[Sizes[1]]; G = new byte[Sizes[2]]; Y = new byte[Sizes[3]]; X = new byte[Sizes[4]];
			if ((Sizes[0] == 0) || !SBDSA.__Global.DecodePrivateKey(Buffer, P, ref Sizes[0], ref Q, ref Sizes[1], ref G, ref Sizes[2], ref Y, ref Sizes[3], ref X, ref Sizes[4]))
				return false;
			byte[][] All = { P, Q, G, Y, X };
			for (int i = 0; i < 5; i++)
				Parts[i] = SBUtils.__Global.CloneArray(All[i], 0, Sizes[i]);
			return true;
		}

		/// <summary>
		/// Length of the whole MS blob (8-byte header and body) for a key blob of BlobType.
		/// </summary>
		internal static int EstimateBlobSize(byte[] Buffer, byte BlobType)
		{
			byte[][] Parts;
			if (BlobType == SB_KEY_BLOB_RSA)
			{
				if (!DecodeRSA(Buffer, out Parts))
					throw new SBUtils.ESecureBlackboxError(SB_MSKEYBLOB_ERROR_INVALID_FORMAT, "Invalid key format");
				int Bytes = (SignificantBits(Parts[0]) + 7) >> 3;
				return 8 + 12 + Bytes * 2 + (Bytes / 2) * 5;
			}
			if (BlobType == SB_KEY_BLOB_DSS)
			{
				if (!DecodeDSS(Buffer, out Parts))
					throw new SBUtils.ESecureBlackboxError(SB_MSKEYBLOB_ERROR_INVALID_FORMAT, "Invalid key format");
				int Bytes = (SignificantBits(Parts[0]) + 7) >> 3;
				return 8 + 8 + Bytes * 2 + 20 + 20 + 24;
			}
			throw new SBUtils.ESecureBlackboxError(SB_MSKEYBLOB_ERROR_UNSUPPORTED_BLOB_TYPE, "Unsupported blob type");
		}

		/// <summary>
		/// Writes the RSA private key body at Offset; the number of bytes written, or -1.
		/// </summary>
		internal static int WriteRSAPrivateKey(byte[] Buffer, ref byte[] OutBuffer, int Offset)
		{
			byte[][] Parts;
			if (!DecodeRSA(Buffer, out Parts) || (Parts[3].Length == 0))
				return -1;
			int Bits = SignificantBits(Parts[0]);
			int Bytes = (Bits + 7) >> 3;
			int Half = Bytes / 2;
			PutUInt32LE(MAGIC_RSA2, OutBuffer, Offset);
			PutUInt32LE((uint)Bits, OutBuffer, Offset + 4);
			byte[] E = new byte[4];
			PutLE(Parts[1], E, 0, 4);
			Array.Copy(E, 0, OutBuffer, Offset + 8, 4);
			int Pos = Offset + 12;
			PutLE(Parts[0], OutBuffer, Pos, Bytes); Pos += Bytes;
			PutLE(Parts[3], OutBuffer, Pos, Half); Pos += Half;
			PutLE(Parts[4], OutBuffer, Pos, Half); Pos += Half;
			PutLE(Parts[5], OutBuffer, Pos, Half); Pos += Half;
			PutLE(Parts[6], OutBuffer, Pos, Half); Pos += Half;
			PutLE(Parts[7], OutBuffer, Pos, Half); Pos += Half;
			PutLE(Parts[2], OutBuffer, Pos, Bytes); Pos += Bytes;
			return Pos - Offset;
		}

		/// <summary>
		/// Writes the DSS private key body at Offset (no seed: counter 0xFFFFFFFF); the number of
		/// bytes written, or -1.
		/// </summary>
		internal static int WriteDSSPrivateKey(byte[] Buffer, ref byte[] OutBuffer, int Offset)
		{
			byte[][] Parts;
			if (!DecodeDSS(Buffer, out Parts))
				return -1;
			int Bits = SignificantBits(Parts[0]);
			int Bytes = (Bits + 7) >> 3;
			PutUInt32LE(MAGIC_DSS2, OutBuffer, Offset);
			PutUInt32LE((uint)Bits, OutBuffer, Offset + 4);
			int Pos = Offset + 8;
			PutLE(Parts[0], OutBuffer, Pos, Bytes); Pos += Bytes;
			PutLE(Parts[1], OutBuffer, Pos, 20); Pos += 20;
			PutLE(Parts[2], OutBuffer, Pos, Bytes); Pos += Bytes;
			PutLE(Parts[4], OutBuffer, Pos, 20); Pos += 20;
			PutUInt32LE(0xFFFFFFFF, OutBuffer, Pos);
			Array.Clear(OutBuffer, Pos + 4, 20);
			Pos += 24;
			return Pos - Offset;
		}

		/// <summary>
		/// Reads a PRIVATEKEYBLOB (RSA or DSS) into the library's key blob. An OutSize too small
		/// gets the size needed and the too-small error; 0 on success.
		/// </summary>
		public static int ParseMSKeyBlob(byte[] Buffer, ref byte[] OutBuffer, ref int OutSize, out int BlobType)
		{
			BlobType = 0;
			int Len = Buffer != null ? Buffer.Length : 0;
			if (Len < 16)
				return SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
			if (Buffer[0] != MS_PRIVATEKEYBLOB)
				return (Buffer[0] == MS_PUBLICKEYBLOB) ? SB_MSKEYBLOB_ERROR_NO_PRIVATE_KEY : SB_MSKEYBLOB_ERROR_UNSUPPORTED_BLOB_TYPE;
			if (Buffer[1] != MS_VERSION)
				return SB_MSKEYBLOB_ERROR_UNSUPPORTED_VERSION;
			uint Magic = GetUInt32LE(Buffer, 8);
			int Bits = (int)GetUInt32LE(Buffer, 12);
			int Bytes = (Bits + 7) >> 3;
			byte[] Result = null;
			int ResultSize = 0;
			if (Magic == MAGIC_RSA2)
			{
				int Half = Bytes / 2;
				if (Len < 20 + Bytes * 2 + Half * 5)
					return SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
				int Pos = 20;
				byte[] E = GetLE(Buffer, 16, 4);
				byte[] M = GetLE(Buffer, Pos, Bytes); Pos += Bytes;
				byte[] P = GetLE(Buffer, Pos, Half); Pos += Half;
				byte[] Q = GetLE(Buffer, Pos, Half); Pos += Half;
				byte[] E1 = GetLE(Buffer, Pos, Half); Pos += Half;
				byte[] E2 = GetLE(Buffer, Pos, Half); Pos += Half;
				byte[] U = GetLE(Buffer, Pos, Half); Pos += Half;
				byte[] D = GetLE(Buffer, Pos, Bytes);
				SBRSA.__Global.EncodePrivateKey(M, E, D, P, Q, E1, E2, U, ref Result, ref ResultSize);
				Result = new byte[ResultSize];
				if (!SBRSA.__Global.EncodePrivateKey(M, E, D, P, Q, E1, E2, U, ref Result, ref ResultSize))
					return SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
				BlobType = SB_KEY_BLOB_RSA;
			}
			else if (Magic == MAGIC_DSS2)
			{
				if (Len < 16 + Bytes * 2 + 40)
					return SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
				int Pos = 16;
				byte[] P = GetLE(Buffer, Pos, Bytes); Pos += Bytes;
				byte[] Q = GetLE(Buffer, Pos, 20); Pos += 20;
				byte[] G = GetLE(Buffer, Pos, Bytes); Pos += Bytes;
				byte[] X = GetLE(Buffer, Pos, 20);
				Org.BouncyCastle.Math.BigInteger LP = new Org.BouncyCastle.Math.BigInteger(1, P);
				byte[] Y = new Org.BouncyCastle.Math.BigInteger(1, G).ModPow(new Org.BouncyCastle.Math.BigInteger(1, X), LP).ToByteArrayUnsigned();
				SBDSA.__Global.EncodePrivateKey(P, Q, G, Y, X, ref Result, ref ResultSize);
				Result = new byte[ResultSize];
				if (!SBDSA.__Global.EncodePrivateKey(P, Q, G, Y, X, ref Result, ref ResultSize))
					return SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
				BlobType = SB_KEY_BLOB_DSS;
			}
			else
				return SB_MSKEYBLOB_ERROR_UNSUPPORTED_ALGORITHM;
			if (OutSize < ResultSize)
			{
				OutSize = ResultSize;
				return SB_MSKEYBLOB_ERROR_BUFFER_TOO_SMALL;
			}
			SBUtils.__Global.SBMove(Result, 0, OutBuffer, 0, ResultSize);
			OutSize = ResultSize;
			return 0;
		}
	}
}
