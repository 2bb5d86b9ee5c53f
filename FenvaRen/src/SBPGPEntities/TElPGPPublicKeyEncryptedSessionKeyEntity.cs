/*
 * Reads and writes a public-key encrypted session key packet. The packet holds a version byte, an
 * 8-byte key ID and a public-key algorithm byte, followed by encrypted values laid out according
 * to that algorithm. BodyLoaded splits FBuffer into these fields and keeps the values in
 * FEncryptedKey.Value0 and Value1. BeforeSave rebuilds FInternalBuffer from them using the same
 * layout for each algorithm.
 */
using System;
using SBPGPUtils;
using SBCryptoProv;
using SBUtils;
using SBPGPExceptions;
using SBASN1Tree;
using SBASN1;

namespace SBPGPEntities
{
	/// <summary>
	/// Class representing Public-Key Encrypted Session Key Packet (Tag 1)
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPPublicKeyEncryptedSessionKeyEntity : TElPGPEntity 
	{
		protected internal byte[] FKeyID = new byte[8];
		
		protected internal byte FVersion;

		protected internal int FPublicKeyAlgorithm;

		protected internal TSBPGPEncryptedSymmetricKey FEncryptedKey;

		protected internal override bool IsValidType(byte PacketType)
		{
			return PacketType == 1;
		}

		protected internal override void BodyLoaded()
		{
			int p = 0;
			int Size = (FBuffer == null) ? 0 : FBuffer.Length;

			if (Size < 1)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			FVersion = FBuffer[p];
			++p;
			--Size;

			// Only versions 2 and 3 are accepted. This check runs before the length check for the
			// key ID and algorithm, so a short body with a bad version reports the version error.
			if ((FVersion != 2) && (FVersion != 3))
				throw new EElPGPInvalidPacketException("Unknown PGP packet version");

			if (Size < 9)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");

			SBUtils.__Global.SBMove(FBuffer, p, FKeyID, 0, 8);
			FPublicKeyAlgorithm = FBuffer[p + 8];
			p += 9;
			Size -= 9;

			// Any algorithm other than 1, 2, 16, 18 or 20 makes loading fail. Algorithms 1 and 2
			// carry one value, and 16 and 20 carry two values, each copied at the size MPIntSize
			// reports.
			switch (FPublicKeyAlgorithm)
			{
				case 1:
				case 2:
				{
					// The value is copied from p with the length MPIntSize reports. p is not
					// advanced because nothing else is read for these algorithms.
					int KeySize = SBPGPUtils.__Global.MPIntSize(FBuffer, p, Size);
					SBUtils.__Global.SetLength(ref FEncryptedKey.Value0, KeySize);
					SBUtils.__Global.SBMove(FBuffer, p,
                        FEncryptedKey.Value0, 0, KeySize);
					break;
				}
				case 18:
				{
					int KeySize = SBPGPUtils.__Global.MPIntSize(FBuffer, p, Size);
					SBUtils.__Global.SetLength(ref FEncryptedKey.Value0, KeySize);
					SBUtils.__Global.SBMove(FBuffer, p, FEncryptedKey.Value0, 0, KeySize);
					p += (KeySize);
					Size -= KeySize;
					// After the first value there must be one length byte, and the bytes it
					// announces must fit in what is left. With 5 bytes left, a length byte of 4
					// passes (5 - 1 = 4) and a length byte of 5 fails.
					if ((Size < 1) || (Size - 1 < FBuffer[p]))
						throw new EElPGPInvalidPacketException("Invalid PGP packet");

					KeySize = FBuffer[p];
					SBUtils.__Global.SetLength(ref FEncryptedKey.Value1, KeySize);
					SBUtils.__Global.SBMove(FBuffer, p + 1, FEncryptedKey.Value1, 0, KeySize);
					break;
				}
				case 20:
				case 16:
				{
					int KeySize = SBPGPUtils.__Global.MPIntSize(FBuffer, p, Size);
					SBUtils.__Global.SetLength(ref FEncryptedKey.Value0, KeySize);
					SBUtils.__Global.SBMove(FBuffer, p, FEncryptedKey.Value0, 0, KeySize);
					p += (KeySize);
					Size -= KeySize;
					KeySize = SBPGPUtils.__Global.MPIntSize(FBuffer, p, Size);
					SBUtils.__Global.SetLength(ref FEncryptedKey.Value1, KeySize);
					SBUtils.__Global.SBMove(FBuffer, p, FEncryptedKey.Value1, 0, KeySize);
					break;
				}
				default:
				{
					throw new EElPGPInvalidPacketException("Unknown Public Key algorithm");
				}
			}
		}

		protected internal override void BeforeSave()
		{
			// The first 10 bytes always form the header: version at 0, key ID at 1–8 and algorithm
			// at 9. An algorithm not listed in the switch gets only this header.
			SBUtils.__Global.SetLength(ref FInternalBuffer, 10);

			FInternalBuffer[0] = FVersion;
			SBUtils.__Global.SBMove(FKeyID, 0, FInternalBuffer, 1, 8);
			FInternalBuffer[9] = (byte)FPublicKeyAlgorithm;

			switch (FPublicKeyAlgorithm)
			{
				case 1:
				case 2:
				{
					int KeySize = (((FEncryptedKey.Value0 == null) ? 0 : FEncryptedKey.Value0.Length) + 10);
					SBUtils.__Global.SetLength(ref FInternalBuffer, KeySize);
					SBUtils.__Global.SBMove(FEncryptedKey.Value0, 0, FInternalBuffer, 10, KeySize - 10);
					break;
				}
				case 18:
				{
					int ValueSize0 = (FEncryptedKey.Value0 == null) ? 0 : FEncryptedKey.Value0.Length;
					// For algorithm 18 the layout is Value0, then one byte holding the length of
					// Value1, then Value1. For example, a 35-byte Value0 and a 48-byte Value1 give
					// 10 + 35 + 1 + 48 = 94 bytes. The length byte keeps only the low 8 bits of
					// Value1's length.
					int KeySize = (ValueSize0 + 11) + ((FEncryptedKey.Value1 == null) ? 0 : FEncryptedKey.Value1.Length);
					SBUtils.__Global.SetLength(ref FInternalBuffer, KeySize);
					SBUtils.__Global.SBMove(FEncryptedKey.Value0, 0, FInternalBuffer, 10, ValueSize0);
					FInternalBuffer[10 + ValueSize0] = (byte)((FEncryptedKey.Value1 == null) ? 0 : FEncryptedKey.Value1.Length);
					SBUtils.__Global.SBMove(FEncryptedKey.Value1, 0, FInternalBuffer, 11 + ValueSize0, ((FEncryptedKey.Value1 == null) ? 0 : FEncryptedKey.Value1.Length));
					break;
				}
				case 20:
				case 16:
				{
					int Offset = 10;
					int KeySize;
					KeySize = (FEncryptedKey.Value0 == null) ? 0 : FEncryptedKey.Value0.Length;

					// The buffer grows twice, first for Value0 after the header and then for
					// Value1. Offset tracks where the next value starts, and a null value counts
					// as length 0.
					SBUtils.__Global.SetLength(ref FInternalBuffer, KeySize + Offset);
					SBUtils.__Global.SBMove(FEncryptedKey.Value0, 0, FInternalBuffer, Offset, KeySize);
					Offset += (KeySize);
					KeySize = (FEncryptedKey.Value1 == null) ? 0 : FEncryptedKey.Value1.Length;

					SBUtils.__Global.SetLength(ref FInternalBuffer, KeySize + Offset);
					SBUtils.__Global.SBMove(FEncryptedKey.Value1, 0, FInternalBuffer, Offset, KeySize);
					break;
				}
			}
		}

		/// <summary>
		/// The result is a new 8-byte array, not the stored key ID array, so the caller can change
		/// it without touching this entity.
		/// </summary>
		protected internal byte[] GetKeyID()
		{
			byte[] result = new byte[8];
			SBUtils.__Global.SBMove(FKeyID, 0, result, 0, 8);
			return result;
		}

		protected internal void SetKeyID(byte[] value)
		{
			// Writes 8 bytes into the existing key ID array instead of replacing the array.
			SBUtils.__Global.SBMove(value, 0, FKeyID, 0, 8);
		}

		public TElPGPPublicKeyEncryptedSessionKeyEntity()
		{
			FPacketType = 1;
			// A new entity defaults to version 3, which is one of the two versions BodyLoaded
			// accepts.
			FVersion = 3;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Assign(Object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPPublicKeyEncryptedSessionKeyEntity))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			SBUtils.__Global.SBMove((Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FKeyID, 0, FKeyID, 0, 8);
			FPublicKeyAlgorithm = (Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FPublicKeyAlgorithm;
			FVersion = (Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FVersion;
			FEncryptedKey.Value0 = SBUtils.__Global.CloneArray((Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FEncryptedKey.Value0);
			FEncryptedKey.Value1 = SBUtils.__Global.CloneArray((Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FEncryptedKey.Value1);
			FBuffer = SBUtils.__Global.CloneArray((Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FBuffer);
		}

		public override void AssignTo(Object Dest)
		{
			if (!(Dest is TElPGPPublicKeyEncryptedSessionKeyEntity))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPPublicKeyEncryptedSessionKeyEntity).Assign(this);
		}

		public byte[] KeyID
		{
			get
			{
				return FKeyID;
			}
			set
			{
				// Unlike SetKeyID, this setter replaces the array reference with the caller's
				// array.
				FKeyID = value;
			}
		}

		public int PublicKeyAlgorithm
		{
			get
			{
				return FPublicKeyAlgorithm;
			}
			set
			{
				FPublicKeyAlgorithm = value;
			}
		}

		public TSBPGPEncryptedSymmetricKey EncryptedKey
		{
			get
			{
				return FEncryptedKey;
			}
			set
			{
				FEncryptedKey = value;
			}
		}
	}
}
