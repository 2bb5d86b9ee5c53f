/*
 * Reads and writes the fixed 13-byte body of a one-pass signature packet. BodyLoaded copies
 * FBuffer into the fields, and BeforeSave writes the same fields back into FInternalBuffer in the
 * same order. The properties expose the fields directly, so any value set between loading and
 * saving is written out as it was set. Assign copies every field, and the raw body, from another
 * entity of this type.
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
	/// Class representing One-Pass Signature Packet (Tag 4)
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPOnePassSignatureEntity : TElPGPEntity 
	{
		protected internal byte FVersion;

		protected internal byte FSignatureClass;

		protected internal int FHashAlgorithm;

		protected internal int FPublicKeyAlgorithm;

		protected internal byte[] FKeyID = new byte[8];

		protected internal byte FNested;

		protected internal override bool IsValidType(byte PacketType)
		{
			return PacketType == 4;
		}

		protected internal override void BodyLoaded()
		{
			// The body is version (1 byte), signature class (1), hash algorithm (1), public-key
			// algorithm (1), key ID (8) and nested flag (1), 13 bytes in all. A longer body is
			// accepted, and any bytes past offset 12 are ignored.
			if (((FBuffer == null) ? 0 : FBuffer.Length) < 13)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");

			FVersion = FBuffer[0];
			FSignatureClass = FBuffer[1];
			// Hash and public-key algorithm are int fields filled from single bytes, so after
			// loading they range 0–255. BeforeSave casts them back to byte and keeps only the low
			// 8 bits of a larger value, so 260 is written as 4.
			FHashAlgorithm = FBuffer[2];
			FPublicKeyAlgorithm = FBuffer[3];
			SBUtils.__Global.SBMove(FBuffer, 4, FKeyID, 0, 8);
			FNested = FBuffer[12];
		}

		protected internal override void BeforeSave()
		{
			SBUtils.__Global.SetLength(ref FInternalBuffer, 13);

			FInternalBuffer[0] = FVersion;
			FInternalBuffer[1] = FSignatureClass;
			FInternalBuffer[2] = (byte)FHashAlgorithm;
			FInternalBuffer[3] = (byte)FPublicKeyAlgorithm;
			SBUtils.__Global.SBMove(FKeyID, 0, FInternalBuffer, 4, 8);
			// This byte is written from FNested, so the Nested property sets the flag in the
			// output.
			FInternalBuffer[12] = FNested;
		}

		/// <summary>
		/// A new entity starts with the nested flag at 1, so a packet built from scratch writes 1
		/// at offset 12 unless Nested is changed.
		/// </summary>
		public TElPGPOnePassSignatureEntity() { FPacketType = 4; FNested = 1; }

		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Assign(Object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPOnePassSignatureEntity))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FVersion = (Source as TElPGPOnePassSignatureEntity).FVersion;
			FSignatureClass = (Source as TElPGPOnePassSignatureEntity).FSignatureClass;
			FHashAlgorithm = (Source as TElPGPOnePassSignatureEntity).FHashAlgorithm;
			FPublicKeyAlgorithm = (Source as TElPGPOnePassSignatureEntity).FPublicKeyAlgorithm;
			FNested = (Source as TElPGPOnePassSignatureEntity).FNested;
			SBUtils.__Global.SetLength(ref FBuffer, ((Source as TElPGPOnePassSignatureEntity).FBuffer == null) ? 0 : (Source as TElPGPOnePassSignatureEntity).FBuffer.Length);
			SBUtils.__Global.SBMove((Source as TElPGPOnePassSignatureEntity).FBuffer, 0, FBuffer, 0, (FBuffer == null) ? 0 : FBuffer.Length);
			SBUtils.__Global.SBMove((Source as TElPGPOnePassSignatureEntity).FKeyID, 0, FKeyID, 0, 8);
		}

		public override void AssignTo(Object Dest)
		{
			if (!(Dest is TElPGPOnePassSignatureEntity))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPOnePassSignatureEntity).Assign(this);
		}

		public byte SignatureClass { get { return FSignatureClass; } set { FSignatureClass = value; } }

		public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }

		public int PublicKeyAlgorithm { get { return FPublicKeyAlgorithm; } set { FPublicKeyAlgorithm = value; } }

		public byte[] KeyID
		{
			get
			{
				return FKeyID;
			}
			set
			{
				// The setter stores the caller's array itself, so later changes to that array show
				// through. BeforeSave and Assign read 8 bytes from whatever array is stored.
				FKeyID = value;
			}
		}

		public byte Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}

		public byte Nested
		{
			get
			{
				return FNested;
			}
			set
			{
				FNested = value;
			}
		}
	}
}
