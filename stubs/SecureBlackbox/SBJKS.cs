// Replacement for the lost parts of the crypto library's SBJKS unit: the key store entry record, the unit's two
// byte helpers, and TElJKS's reading and writing of a whole Java key store (magic 0xFEEDFEED, version 2, the
// entries, and the SHA-1 over the password, "Mighty Aphrodite" and the data), built on the class's own
// LoadCertFromBuffer/SaveCertToBuffer and *ViaSha helpers. A key entry's protected key is carried in an
// EncryptedPrivateKeyInfo under the key store's OID 1.3.6.1.4.1.42.2.17.1.1.
using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;

namespace SBJKS
{
	public struct TJKSEntry
	{
		public string Alias;
		public DateTime CreationDate;
		public byte[] EncodedKey;
		public SBX509.TElX509Certificate[] Certificate_Chain;
	}

	public partial class __Global
	{
		/// <summary>Reads Len bytes of Buffer as a big-endian number (the inverse of Int2BEData).</summary>
		internal static uint BEData2Int(byte[] Buffer, int Len)
		{
			uint Result = 0;
			for (int i = 0; i < Len; i++)
				Result = (Result << 8) | Buffer[i];
			return Result;
		}

		/// <summary>The password as the key store hashes it: UTF-16 big-endian.</summary>
		internal static byte[] StringToUniBe(string S)
		{
			return System.Text.Encoding.BigEndianUnicode.GetBytes(S ?? "");
		}
	}

	public partial class TElJKS
	{
		private const uint JKS_MAGIC = 0xFEEDFEED;
		private const string JKS_KEY_OID = "1.3.6.1.4.1.42.2.17.1.1";

		private void StartSha(string Pass)
		{
			SBSHA.__Global.InitializeSHA1(out FSha);
			byte[] P = __Global.StringToUniBe(Pass);
			SBSHA.__Global.HashSHA1(ref FSha, P, (uint)P.Length);
			byte[] M = SBUtils.__Global.BytesOfString("Mighty Aphrodite");
			SBSHA.__Global.HashSHA1(ref FSha, M, (uint)M.Length);
		}

		private byte[] ReadViaSha(byte[] Src_Buffer, int BufferSize, ref int BufferPos, int Count)
		{
			object B = new byte[Count];
			if (LoadFromBufferViaSha(Src_Buffer, BufferSize, ref BufferPos, ref B, Count) != Count)
				return null;
			return (byte[])B;
		}

		private static byte[] BEBytes(uint Value, int Len)
		{
			byte[] B = new byte[Len];
			__Global.Int2BEData(Value, ref B, Len);
			return B;
		}

		/// <summary>
		/// Reads a key store from Buffer at Pos, checking it with Pass. Returns 0, or E_JKS_FORMAT_ERROR,
		/// E_JKS_READ_ERROR, E_JKS_VERSION_ERROR, E_JKS_KEY_FORMAT_ERROR, E_JKS_UNKNOWN_CERT, or E_JKS_CHECKSUM
		/// when the checksum differs and IgnoreBadStorageSignature is off.
		/// </summary>
		public int LoadFromBuffer(byte[] Buffer, int Size, ref int Pos, string Pass)
		{
			StartSha(Pass);
			byte[] Header = ReadViaSha(Buffer, Size, ref Pos, 12);
			if (Header == null)
				return __Global.E_JKS_READ_ERROR;
			if (__Global.BEData2Int(Header, 4) != JKS_MAGIC)
				return __Global.E_JKS_FORMAT_ERROR;
			if (__Global.BEData2Int(SBUtils.__Global.CloneArray(Header, 4, 4), 4) != 2)
				return __Global.E_JKS_VERSION_ERROR;
			int Count = (int)__Global.BEData2Int(SBUtils.__Global.CloneArray(Header, 8, 4), 4);
			for (int i = 0; i < Count; i++)
			{
				byte[] Tag = ReadViaSha(Buffer, Size, ref Pos, 4);
				byte[] Len = ReadViaSha(Buffer, Size, ref Pos, 2);
				if ((Tag == null) || (Len == null))
					return __Global.E_JKS_READ_ERROR;
				byte[] Alias = ReadViaSha(Buffer, Size, ref Pos, (int)__Global.BEData2Int(Len, 2));
				byte[] Date = ReadViaSha(Buffer, Size, ref Pos, 8);
				if ((Alias == null) || (Date == null))
					return __Global.E_JKS_READ_ERROR;
				TJKSEntry Entry = new TJKSEntry();
				Entry.Alias = System.Text.Encoding.UTF8.GetString(Alias);
				long Millis = ((long)__Global.BEData2Int(Date, 4) << 32) | __Global.BEData2Int(SBUtils.__Global.CloneArray(Date, 4, 4), 4);
				Entry.CreationDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(Millis);
				Entry.EncodedKey = SBUtils.__Global.EmptyArray();
				int Certs = 1;
				uint Kind = __Global.BEData2Int(Tag, 4);
				if (Kind == 1)
				{
					Len = ReadViaSha(Buffer, Size, ref Pos, 4);
					byte[] Key = (Len == null) ? null : ReadViaSha(Buffer, Size, ref Pos, (int)__Global.BEData2Int(Len, 4));
					Len = ReadViaSha(Buffer, Size, ref Pos, 4);
					if ((Key == null) || (Len == null))
						return __Global.E_JKS_READ_ERROR;
					try
					{
						Entry.EncodedKey = EncryptedPrivateKeyInfo.GetInstance(Asn1Object.FromByteArray(Key)).GetEncryptedData();
					}
					catch (Exception)
					{
						return __Global.E_JKS_KEY_FORMAT_ERROR;
					}
					Certs = (int)__Global.BEData2Int(Len, 4);
				}
				else if (Kind != 2)
					return __Global.E_JKS_FORMAT_ERROR;
				Entry.Certificate_Chain = new SBX509.TElX509Certificate[Certs];
				for (int j = 0; j < Certs; j++)
				{
					SBX509.TElX509Certificate Cert = new SBX509.TElX509Certificate(null);
					int Err = LoadCertFromBuffer(Buffer, Size, ref Pos, ref Cert);
					if (Err != 0)
						return Err;
					Entry.Certificate_Chain[j] = Cert;
				}
				Array.Resize(ref FEntries, FEntries_Count + 1);
				FEntries[FEntries_Count] = Entry;
				FEntries_Count++;
			}
			byte[] Digest = SBUtils.__Global.DigestToByteArray160(SBSHA.__Global.FinalizeSHA1(ref FSha));
			if (Pos + 20 > Size)
				return __Global.E_JKS_READ_ERROR;
			bool Matches = SBUtils.__Global.CompareMem(Digest, 0, Buffer, Pos, 20);
			Pos += 20;
			if (!Matches && !FIgnoreBadStorageSignature)
				return __Global.E_JKS_CHECKSUM;
			return 0;
		}

		private byte[] WrappedKey(int Index)
		{
			AlgorithmIdentifier Alg = new AlgorithmIdentifier(new DerObjectIdentifier(JKS_KEY_OID), DerNull.Instance);
			return new EncryptedPrivateKeyInfo(Alg, FEntries[Index].EncodedKey).GetEncoded();
		}

		private static int CertSize(SBX509.TElX509Certificate Cert)
		{
			return 2 + 5 + 4 + Cert.CertificateBinary.Length;
		}

		/// <summary>The number of bytes SaveToBuffer writes.</summary>
		public int GetSaveBufferSize()
		{
			int Result = 12 + 20;
			for (int i = 0; i < FEntries_Count; i++)
			{
				Result += 4 + 2 + System.Text.Encoding.UTF8.GetByteCount(FEntries[i].Alias ?? "") + 8;
				if (GetIsPrivateKey(i))
					Result += 4 + WrappedKey(i).Length + 4;
				for (int j = 0; j < GetChainCount(i); j++)
					Result += CertSize(FEntries[i].Certificate_Chain[j]);
			}
			return Result;
		}

		/// <summary>
		/// Writes the key store into Buffer at Pos, its checksum made with Pass. Returns 0, E_JKS_NO_SPACE when
		/// Size leaves too little room, or E_JKS_WRITE_ERROR.
		/// </summary>
		public int SaveToBuffer(ref byte[] Buffer, int Size, ref int Pos, string Pass)
		{
			if (Size - Pos < GetSaveBufferSize())
				return __Global.E_JKS_NO_SPACE;
			StartSha(Pass);
			SaveToBufferViaSha(BEBytes(JKS_MAGIC, 4), ref Buffer, ref Pos, 4);
			SaveToBufferViaSha(BEBytes(2, 4), ref Buffer, ref Pos, 4);
			SaveToBufferViaSha(BEBytes((uint)FEntries_Count, 4), ref Buffer, ref Pos, 4);
			for (int i = 0; i < FEntries_Count; i++)
			{
				bool IsKey = GetIsPrivateKey(i);
				SaveToBufferViaSha(BEBytes(IsKey ? 1u : 2u, 4), ref Buffer, ref Pos, 4);
				byte[] Alias = System.Text.Encoding.UTF8.GetBytes(FEntries[i].Alias ?? "");
				SaveToBufferViaSha(BEBytes((uint)Alias.Length, 2), ref Buffer, ref Pos, 2);
				SaveToBufferViaSha(Alias, ref Buffer, ref Pos, Alias.Length);
				long Millis = (long)(FEntries[i].CreationDate - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
				SaveToBufferViaSha(BEBytes((uint)(Millis >> 32), 4), ref Buffer, ref Pos, 4);
				SaveToBufferViaSha(BEBytes((uint)Millis, 4), ref Buffer, ref Pos, 4);
				if (IsKey)
				{
					byte[] Key = WrappedKey(i);
					SaveToBufferViaSha(BEBytes((uint)Key.Length, 4), ref Buffer, ref Pos, 4);
					SaveToBufferViaSha(Key, ref Buffer, ref Pos, Key.Length);
					SaveToBufferViaSha(BEBytes((uint)GetChainCount(i), 4), ref Buffer, ref Pos, 4);
				}
				for (int j = 0; j < GetChainCount(i); j++)
				{
					if (SaveCertToBuffer(FEntries[i].Certificate_Chain[j], ref Buffer, Size, ref Pos) != 0)
						return __Global.E_JKS_WRITE_ERROR;
				}
			}
			byte[] Digest = SBUtils.__Global.DigestToByteArray160(SBSHA.__Global.FinalizeSHA1(ref FSha));
			SBUtils.__Global.SBMove(Digest, 0, Buffer, Pos, 20);
			Pos += 20;
			return 0;
		}
	}
}
