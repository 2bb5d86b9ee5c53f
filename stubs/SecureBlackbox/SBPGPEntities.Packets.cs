// Replacement for the lost packet framing of the crypto library's SBPGPEntities unit (RFC 4880 4.2):
// TElPGPEntity's Load/DataAvailable (header, old and new length formats, partial bodies) and Save,
// the signature packet reader,
// the chunked writer of TElPGPStreamingEntity, the public key field reader and the stream
// processor's packet skipper. Written from the callers in SBPGPEntities and SBPGPKeys.
using System;
using SBPGPExceptions;

namespace SBPGPEntities
{
	public partial class TElPGPEntity
	{
		private byte[] FHeaderPart;
		private int FHeaderNeeded;
		private uint FBodyLeft;

		// Reads the entity's packet (header and body) through the read handler. In asynchronous
		// mode it stops when the handler has no more data; DataAvailable continues.
		public virtual void Load(object AReadUserData, object AWriteUserData)
		{
			FReadUserData = AReadUserData;
			FWriteUserData = AWriteUserData;
			FLoading = true;
			FLoadState = TSBPGPLoadState.lsHeader;
			FHeaderPart = SBUtils.__Global.EmptyArray();
			FHeaderNeeded = 1;
			FBytesNeeded = 1;
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			BeforeLoad();
			ProcessLoad();
		}

		public virtual void DataAvailable()
		{
			if (FLoading && (FLoadState != TSBPGPLoadState.lsFinished))
				ProcessLoad();
		}

		// Collects header bytes; true once FHeaderNeeded of them are in FHeaderPart.
		private bool ReadHeaderBytes(ref bool Waiting)
		{
			int Have = FHeaderPart.Length;
			if (Have >= FHeaderNeeded)
				return true;
			byte[] Buf = new byte[FHeaderNeeded - Have];
			int Written = 0;
			bool Last = false;
			DoRead(ref Buf, Buf.Length, ref Written, ref Last);
			if (Written > 0)
				FHeaderPart = SBUtils.__Global.SBConcatArrays(FHeaderPart, SBUtils.__Global.CloneArray(Buf, 0, Written));
			if (FHeaderPart.Length >= FHeaderNeeded)
				return true;
			if (Last || !FAsyncMode)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			Waiting = true;
			return false;
		}

		private void StartBody(uint Length, TSBPGPLoadState State)
		{
			FBodyLeft = Length;
			FBytesNeeded = Length;
			FLoadState = State;
		}

		private void ProcessLoad()
		{
			bool Waiting = false;
			while (!Waiting && (FLoadState != TSBPGPLoadState.lsFinished))
			{
				switch (FLoadState)
				{
					case TSBPGPLoadState.lsHeader:
					{
						if (!ReadHeaderBytes(ref Waiting))
							break;
						byte Tag = FHeaderPart[0];
						if ((Tag & 0x80) == 0)
							throw new EElPGPInvalidPacketException("Invalid PGP packet");
						FOldPacket = (Tag & 0x40) == 0;
						byte PacketType = (byte)(FOldPacket ? ((Tag & 0x3F) >> 2) : (Tag & 0x3F));
						if (!IsValidType(PacketType))
							throw new EElPGPInvalidPacketException("Invalid PGP packet");
						FPacketType = PacketType;
						FHeaderPart = SBUtils.__Global.EmptyArray();
						if (!FOldPacket)
						{
							FHeaderNeeded = 1;
							FLoadState = TSBPGPLoadState.lsNewPacketLen;
						}
						else if ((Tag & 3) == 3)
							StartBody(0, TSBPGPLoadState.lsUndefSizeChunk);
						else
						{
							FHeaderNeeded = 1 << (Tag & 3);
							FLoadState = TSBPGPLoadState.lsOldPacketLen;
						}
						break;
					}
					case TSBPGPLoadState.lsOldPacketLen:
					{
						if (!ReadHeaderBytes(ref Waiting))
							break;
						uint Len = 0;
						for (int i = 0; i < FHeaderNeeded; i++)
							Len = (Len << 8) | FHeaderPart[i];
						FPacketSize = (int)Len;
						StartBody(Len, TSBPGPLoadState.lsLastChunk);
						break;
					}
					case TSBPGPLoadState.lsNewPacketLen:
					{
						if (!ReadHeaderBytes(ref Waiting))
							break;
						byte B = FHeaderPart[0];
						if (B < 192)
						{
							FHeaderPart = SBUtils.__Global.EmptyArray();
							StartBody(B, TSBPGPLoadState.lsLastChunk);
						}
						else if (B < 224)
						{
							FHeaderNeeded = 2;
							if (!ReadHeaderBytes(ref Waiting))
								break;
							uint Len = (uint)(((B - 192) << 8) + FHeaderPart[1] + 192);
							FHeaderPart = SBUtils.__Global.EmptyArray();
							StartBody(Len, TSBPGPLoadState.lsLastChunk);
						}
						else if (B == 255)
						{
							FHeaderNeeded = 5;
							if (!ReadHeaderBytes(ref Waiting))
								break;
							uint Len = ((uint)FHeaderPart[1] << 24) | ((uint)FHeaderPart[2] << 16) | ((uint)FHeaderPart[3] << 8) | FHeaderPart[4];
							FHeaderPart = SBUtils.__Global.EmptyArray();
							StartBody(Len, TSBPGPLoadState.lsLastChunk);
						}
						else
						{
							FHeaderPart = SBUtils.__Global.EmptyArray();
							StartBody((uint)1 << (B & 0x1F), TSBPGPLoadState.lsChunk);
						}
						if (FLoadState != TSBPGPLoadState.lsNewPacketLen)
							FHeaderNeeded = 1;
						break;
					}
					case TSBPGPLoadState.lsChunk:
					case TSBPGPLoadState.lsLastChunk:
					case TSBPGPLoadState.lsUndefSizeChunk:
					{
						bool UndefSize = FLoadState == TSBPGPLoadState.lsUndefSizeChunk;
						int Want = UndefSize ? __Global.SB_PGP_BLOCK_SIZE : (int)Math.Min(FBodyLeft, (uint)__Global.SB_PGP_BLOCK_SIZE);
						byte[] Buf = new byte[Want];
						int Written = 0;
						bool Last = false;
						if (Want > 0)
							DoRead(ref Buf, Want, ref Written, ref Last);
						SBUtils.__Global.SetLength(ref Buf, Written);
						if (!UndefSize)
						{
							FBodyLeft -= (uint)Written;
							FBytesNeeded = FBodyLeft;
						}
						bool PacketDone = UndefSize ? Last : ((FBodyLeft == 0) && (FLoadState == TSBPGPLoadState.lsLastChunk));
						if ((Written > 0) || PacketDone)
							LoadBodyChunk(Buf, PacketDone);
						if (PacketDone)
						{
							FLoadState = TSBPGPLoadState.lsFinished;
							FLoading = false;
							if (FOnFinish != null)
								FOnFinish(this);
						}
						else if (!UndefSize && (FBodyLeft == 0))
						{
							FHeaderNeeded = 1;
							FLoadState = TSBPGPLoadState.lsNewPacketLen;
						}
						else if ((Written < Want) || (Want == 0))
						{
							if (Last || !FAsyncMode)
								throw new EElPGPInvalidPacketException("Invalid PGP packet");
							Waiting = true;
						}
						break;
					}
				}
			}
		}

		// The packet tag and length octets for a body of Length bytes.
		protected internal byte[] PacketHeader(int Length)
		{
			if (!FOldPacket)
			{
				byte Tag = (byte)(0xC0 | FPacketType);
				if (Length < 192)
					return new byte[] { Tag, (byte)Length };
				if (Length < 8384)
					return new byte[] { Tag, (byte)(((Length - 192) >> 8) + 192), (byte)(Length - 192) };
				return new byte[] { Tag, 255, (byte)(Length >> 24), (byte)(Length >> 16), (byte)(Length >> 8), (byte)Length };
			}
			byte OldTag = (byte)(0x80 | ((FPacketType & 0x0F) << 2));
			if (Length < 256)
				return new byte[] { OldTag, (byte)Length };
			if (Length < 65536)
				return new byte[] { (byte)(OldTag | 1), (byte)(Length >> 8), (byte)Length };
			return new byte[] { (byte)(OldTag | 2), (byte)(Length >> 24), (byte)(Length >> 16), (byte)(Length >> 8), (byte)Length };
		}

		// The form a packet takes in a signature's hash (RFC 4880 5.2.4): WriteFlags bit 1 drops the
		// packet header; bit 2 then puts the hash prefix of keys (0x99, 2-byte length), user IDs
		// (0xB4), user attributes (0xD1) or signatures (0x88) with a 4-byte length in its place.
		private byte[] HashPrefix(int Length)
		{
			if ((FWriteFlags & 2) == 0)
				return SBUtils.__Global.EmptyArray();
			switch (FPacketType)
			{
				case 5: case 6: case 7: case 14:
					return new byte[] { 0x99, (byte)(Length >> 8), (byte)Length };
				default:
					byte Prefix = (byte)((FPacketType == 13) ? 0xB4 : ((FPacketType == 17) ? 0xD1 : 0x88));
					return new byte[] { Prefix, (byte)(Length >> 24), (byte)(Length >> 16), (byte)(Length >> 8), (byte)Length };
			}
		}

		// Writes the entity as one packet (or in its hash form, see HashPrefix) through the write handler.
		public virtual void Save(object AReadUserData, object AWriteUserData)
		{
			FReadUserData = AReadUserData;
			FWriteUserData = AWriteUserData;
			FLoading = false;
			BeforeSave();
			System.IO.MemoryStream Body = new System.IO.MemoryStream();
			byte[] Chunk = new byte[__Global.SB_PGP_BLOCK_SIZE];
			bool Last = false;
			while (!Last)
			{
				int Count = SaveBodyChunk(ref Chunk, Chunk.Length, ref Last);
				Body.Write(Chunk, 0, Count);
			}
			byte[] Header = ((FWriteFlags & 1) != 0) ? HashPrefix((int)Body.Length) : PacketHeader((int)Body.Length);
			FPacketSize = (int)Body.Length;
			DoWrite(Header, 0, Header.Length);
			DoWrite(Body.ToArray(), 0, (int)Body.Length);
		}
	}

	public partial class TElPGPStreamingEntity
	{
		private byte[] FPending;

		// Writes a piece of the body: the determined part (FBuffer) goes first; the data leaves
		// as partial body lengths (new packets) or, for old packets and WriteFixedLength, as one
		// packet of fixed length once the last piece is in.
		protected internal void SaveBodyChunk(byte[] Buffer, bool Last)
		{
			if (!FHeaderWritten && (FPending == null))
			{
				FPending = SBUtils.__Global.CloneArray(FBuffer);
				SBUtils.__Global.SetLength(ref FBuffer, 0);
			}
			FPending = SBUtils.__Global.SBConcatArrays(FPending, Buffer);
			bool Fixed = FWriteFixedLength || FOldPacket;
			if (!Last)
			{
				if (Fixed)
					return;
				while (FPending.Length >= 512)
				{
					int Power = 9;
					while ((Power < 30) && ((1 << (Power + 1)) <= FPending.Length))
						Power++;
					if (!FHeaderWritten)
					{
						DoWrite(FWriteUserData, new byte[] { (byte)(0xC0 | FPacketType) }, 0, 1);
						FHeaderWritten = true;
					}
					DoWrite(FWriteUserData, new byte[] { (byte)(224 + Power) }, 0, 1);
					DoWrite(FWriteUserData, FPending, 0, 1 << Power);
					FPending = SBUtils.__Global.CloneArray(FPending, 1 << Power, FPending.Length - (1 << Power));
				}
				return;
			}
			byte[] Header = PacketHeader(FPending.Length);
			if (FHeaderWritten)
				DoWrite(FWriteUserData, Header, 1, Header.Length - 1);
			else
				DoWrite(FWriteUserData, Header, 0, Header.Length);
			DoWrite(FWriteUserData, FPending, 0, FPending.Length);
			FHeaderWritten = true;
			FPending = null;
		}
	}

	public partial class TElPGPPublicKeyEntity
	{
		private byte[] ReadMPInt(ref int Index, ref int Size)
		{
			int Len = SBPGPUtils.__Global.MPIntSize(FBuffer, Index, Size);
			if ((Len == 0) || (Len > Size))
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			byte[] Result = SBUtils.__Global.CloneArray(FBuffer, Index, Len);
			Index += Len;
			Size -= Len;
			return Result;
		}

		// Reads what SavePublicKeyFields writes, from FBuffer at Index; Size is what is left.
		protected internal void LoadPublicKeyFields(ref int Index, ref int Size)
		{
			if (Size < 1)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			FVersion = FBuffer[Index];
			int HeadSize = (FVersion == 4) ? 6 : 8;
			if (((FVersion != 2) && (FVersion != 3) && (FVersion != 4)) || (Size < HeadSize))
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			FOrigTimestamp = ((uint)FBuffer[Index + 1] << 24) | ((uint)FBuffer[Index + 2] << 16) | ((uint)FBuffer[Index + 3] << 8) | FBuffer[Index + 4];
			FTimestamp = SBUtils.__Global.UnixTimeToDateTime(FOrigTimestamp);
			if (FVersion == 4)
				FPublicKeyAlgorithm = FBuffer[Index + 5];
			else
			{
				FExpires = (FBuffer[Index + 5] << 8) | FBuffer[Index + 6];
				FPublicKeyAlgorithm = FBuffer[Index + 7];
			}
			Index += HeadSize;
			Size -= HeadSize;
			for (int i = 0; i < FKeyMaterial.Length; i++)
				FKeyMaterial[i] = null;
			int Count;
			if (FVersion != 4)
				Count = 2;
			else if ((FPublicKeyAlgorithm == 18) || (FPublicKeyAlgorithm == 19))
			{
				if ((Size < 1) || (Size - 1 < FBuffer[Index]))
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				FCurveOID = SBUtils.__Global.CloneArray(FBuffer, Index + 1, FBuffer[Index]);
				Size -= 1 + FBuffer[Index];
				Index += 1 + FBuffer[Index];
				FKeyMaterial[0] = ReadMPInt(ref Index, ref Size);
				if (FPublicKeyAlgorithm == 18)
				{
					if ((Size < 4) || (FBuffer[Index] != 3))
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					FKDFHashAlgorithm = FBuffer[Index + 2];
					FKEKSymmetricAlgorithm = FBuffer[Index + 3];
					Index += 4;
					Size -= 4;
				}
				return;
			}
			else
				Count = SBPGPUtils.__Global.AlgorithmMPIntsPublic(FPublicKeyAlgorithm);
			for (int i = 0; i < Count; i++)
				FKeyMaterial[i] = ReadMPInt(ref Index, ref Size);
		}
	}

	public partial class TElPGPSignatureEntity
	{
		// The subpacket class of a subpacket type; types the library has no class for give null
		// and are left out, as Assign leaves them out.
		private static TElPGPSignatureSubpacket CreateSubpacket(int SubpacketType)
		{
			switch (SubpacketType)
			{
				case 0x02: return new TElPGPCreationTimeSignatureSubpacket();
				case 0x03: return new TElPGPExpirationTimeSignatureSubpacket();
				case 0x04: return new TElPGPExportableCertificationSignatureSubpacket();
				case 0x05: return new TElPGPTrustSignatureSubpacket();
				case 0x06: return new TElPGPRegularExpressionSignatureSubpacket();
				case 0x07: return new TElPGPRevocableSignatureSubpacket();
				case 0x09: return new TElPGPKeyExpirationTimeSignatureSubpacket();
				case 0x0B: return new TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket();
				case 0x0C: return new TElPGPRevocationKeySignatureSubpacket();
				case 0x10: return new TElPGPIssuerKeyIDSignatureSubpacket();
				case 0x14: return new TElPGPNotationDataSignatureSubpacket();
				case 0x15: return new TElPGPPreferredHashAlgorithmsSignatureSubpacket();
				case 0x16: return new TElPGPPreferredCompressionAlgorithmsSignatureSubpacket();
				case 0x17: return new TElPGPKeyServerPreferencesSignatureSubpacket();
				case 0x18: return new TElPGPPreferredKeyServerSignatureSubpacket();
				case 0x19: return new TElPGPPrimaryUserIDSignatureSubpacket();
				case 0x1A: return new TElPGPPolicyURLSignatureSubpacket();
				case 0x1B: return new TElPGPKeyFlagsSignatureSubpacket();
				case 0x1C: return new TElPGPSignersUserIDSignatureSubpacket();
				case 0x1D: return new TElPGPReasonForRevocationSignatureSubpacket();
				case 0x1E: return new TElPGPFeaturesSignatureSubpacket();
				case 0x1F: return new TElPGPTargetSignatureSubpacket();
				case 0x20: return new TElPGPEmbeddedSignatureSignatureSubpacket();
				case 0x64: return new TElPGPX509SignatureSubpacket();
				default: return null;
			}
		}

		private void LoadSubpackets(int Index, int Size, bool Hashed)
		{
			int End = Index + Size;
			while (Index < End)
			{
				int Len = FBuffer[Index];
				if (Len < 192)
					Index += 1;
				else if (Len < 255)
				{
					Len = ((Len - 192) << 8) + FBuffer[Index + 1] + 192;
					Index += 2;
				}
				else
				{
					Len = (FBuffer[Index + 1] << 24) | (FBuffer[Index + 2] << 16) | (FBuffer[Index + 3] << 8) | FBuffer[Index + 4];
					Index += 5;
				}
				if ((Len < 1) || (Index + Len > End))
					throw new EElPGPInvalidSignatureSubpacketsException("Invalid signature subpackets");
				TElPGPSignatureSubpacket Sub = CreateSubpacket(FBuffer[Index] & 0x7F);
				if (Sub != null)
				{
					Sub.FHashed = Hashed;
					Sub.FCritical = (FBuffer[Index] & 0x80) != 0;
					Sub.LoadFromBuffer(SBUtils.__Global.CloneArray(FBuffer, Index + 1, Len - 1), Len - 1);
					FSubpackets.Add(Sub);
				}
				Index += Len;
			}
		}

		// Reads what BeforeSave writes: the version 3 fixed fields or the version 4 subpacket
		// areas, then the left 16 bits of the hash and the signature values.
		protected internal override void BodyLoaded()
		{
			int Size = (FBuffer == null) ? 0 : FBuffer.Length;
			if (Size < 1)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			FVersion = FBuffer[0];
			int I;
			FSubpackets.Clear();
			if ((FVersion == 3) || (FVersion == 2))
			{
				if ((Size < 19) || (FBuffer[1] != 5))
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				FSignatureClass = FBuffer[2];
				FCreationTime = SBUtils.__Global.UnixTimeToDateTime(((uint)FBuffer[3] << 24) | ((uint)FBuffer[4] << 16) | ((uint)FBuffer[5] << 8) | FBuffer[6]);
				SBUtils.__Global.SBMove(FBuffer, 7, FKeyID, 0, 8);
				FPublicKeyAlgorithm = FBuffer[15];
				FHashAlgorithm = FBuffer[16];
				I = 17;
			}
			else if (FVersion == 4)
			{
				if (Size < 6)
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				FSignatureClass = FBuffer[1];
				FPublicKeyAlgorithm = FBuffer[2];
				FHashAlgorithm = FBuffer[3];
				int HLen = (FBuffer[4] << 8) | FBuffer[5];
				if (8 + HLen > Size)
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				FHashedSubpacketsData = SBUtils.__Global.CloneArray(FBuffer, 6, HLen);
				LoadSubpackets(6, HLen, true);
				I = 6 + HLen;
				int ULen = (FBuffer[I] << 8) | FBuffer[I + 1];
				I += 2;
				if (I + ULen + 2 > Size)
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				LoadSubpackets(I, ULen, false);
				I += ULen;
			}
			else
				throw new EElPGPInvalidPacketException("Unknown PGP packet version");
			FLeftBits = (ushort)((FBuffer[I] << 8) | FBuffer[I + 1]);
			I += 2;
			int Count = ((FPublicKeyAlgorithm == 1) || (FPublicKeyAlgorithm == 3) || ((FVersion == 4) && (FPublicKeyAlgorithm == 100))) ? 1 : 2;
			FSignatureMaterial.Value0 = SBUtils.__Global.EmptyArray();
			FSignatureMaterial.Value1 = SBUtils.__Global.EmptyArray();
			for (int K = 0; (K < Count) && (I < Size); K++)
			{
				int Len = SBPGPUtils.__Global.MPIntSize(FBuffer, I, Size - I);
				if ((Len == 0) || (I + Len > Size))
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				if (K == 0)
					FSignatureMaterial.Value0 = SBUtils.__Global.CloneArray(FBuffer, I, Len);
				else
					FSignatureMaterial.Value1 = SBUtils.__Global.CloneArray(FBuffer, I, Len);
				I += Len;
			}
		}
	}

	public partial class TElPGPStreamProcessor
	{
		// Reads and drops the rest of a packet whose tag byte was Header.
		protected void SkipPacket(byte Header, ref bool Last)
		{
			byte[] Buf = new byte[6];
			int Written = 0;
			bool Partial = true;
			while (Partial)
			{
				Partial = false;
				long Length;
				if ((Header & 0x40) != 0)
				{
					DoRead(ref Buf, 1, ref Written, ref Last);
					if (Written != 1)
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					int B = Buf[0];
					if (B < 192)
						Length = B;
					else if (B < 224)
					{
						DoRead(ref Buf, 1, ref Written, ref Last);
						Length = ((B - 192) << 8) + Buf[0] + 192;
					}
					else if (B == 255)
					{
						DoRead(ref Buf, 4, ref Written, ref Last);
						Length = ((long)Buf[0] << 24) | ((long)Buf[1] << 16) | ((long)Buf[2] << 8) | Buf[3];
					}
					else
					{
						Length = 1L << (B & 0x1F);
						Partial = true;
					}
				}
				else if ((Header & 3) == 3)
					Length = long.MaxValue;
				else
				{
					int N = 1 << (Header & 3);
					DoRead(ref Buf, N, ref Written, ref Last);
					Length = 0;
					for (int i = 0; i < N; i++)
						Length = (Length << 8) | Buf[i];
				}
				byte[] Skip = new byte[__Global.SB_PGP_BLOCK_SIZE];
				while ((Length > 0) && !Last)
				{
					int Want = (int)Math.Min(Length, Skip.Length);
					DoRead(ref Skip, Want, ref Written, ref Last);
					if (Written == 0)
						break;
					Length -= Written;
				}
			}
		}
	}
}
