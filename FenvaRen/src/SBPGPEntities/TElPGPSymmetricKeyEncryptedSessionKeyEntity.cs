/*
 * Reads and writes a symmetric-key encrypted session key packet. The body is a version byte that
 * must be 4, a symmetric algorithm byte and an S2K part handled by the FS2K object, followed by
 * the encrypted key. BodyLoaded lets FS2K parse its part and uses the length it returns to find
 * where the encrypted key starts. BeforeSave places the bytes from FS2K.Write between the
 * algorithm byte and the encrypted key. FS2K is created in the constructor and freed in Destroy.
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
	/// Class representing Symmetric-Key Encrypted Session Key Packet (Tag 3)
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPSymmetricKeyEncryptedSessionKeyEntity : TElPGPEntity 
	{
		protected internal byte FVersion;

		protected internal int FSymmetricAlgorithm;

		protected internal byte[] FEncryptedKey;

		protected internal TElPGPS2K FS2K;

		protected internal override bool IsValidType(byte PacketType)
		{
			return PacketType == 3;
		}

		protected internal override void BodyLoaded()
		{
			int Size;
			Size = (FBuffer == null) ? 0 : FBuffer.Length;

			int p = 0;
			int Len;

			if (Size < 1)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");

			FVersion = FBuffer[p];
			++p;
			--Size;

			if (FVersion != 4)
				throw new EElPGPInvalidPacketException("Unknown PGP packet version");
			
			if (Size < 1)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");

			FSymmetricAlgorithm = FBuffer[p];
			++p;
			--Size;

			// FS2K.Load returns how many bytes it used. A negative count, or one larger than the
			// bytes left, rejects the packet. For example, a 20-byte body where Load returns 10
			// leaves 20 - 2 - 10 = 8 bytes of encrypted key.
			Len = FS2K.Load(FBuffer, p);

			if ((Len < 0) || (Len > Size))
				throw new EElPGPInvalidPacketException("Invalid PGP packet");

			p += Len;
			Size -= Len;

			// Everything after the S2K data becomes the encrypted key, which is empty when the S2K
			// data ends the body.
			SBUtils.__Global.SetLength(ref FEncryptedKey, Size);
			SBUtils.__Global.SBMove(FBuffer, p, FEncryptedKey, 0, Size);
		}

		protected internal override void BeforeSave()
		{
			byte[] S2KData = null;

			try
			{
				S2KData = FS2K.Write();
				int S2KSize = (S2KData == null) ? 0 : S2KData.Length;

				int ESize = (FEncryptedKey == null) ? 0 : FEncryptedKey.Length;

				SBUtils.__Global.SetLength(ref FInternalBuffer, 2 + S2KSize + ESize);

				FInternalBuffer[0] = FVersion;
				FInternalBuffer[1] = (byte)FSymmetricAlgorithm;
				SBUtils.__Global.SBMove(S2KData, 0, FInternalBuffer, 2, S2KSize);
				SBUtils.__Global.SBMove(FEncryptedKey, 0, FInternalBuffer, 2 + S2KSize, ESize);
			}
			finally
			{
				// The temporary S2K bytes are released in finally, so this also happens when
				// building the buffer throws.
				SBUtils.__Global.ReleaseArray(ref S2KData);
			}
		}

		protected internal void SetEncryptedKey(byte[] EncKey)
		{
			FEncryptedKey = SBUtils.__Global.CloneArray(EncKey);
		}

		public TElPGPSymmetricKeyEncryptedSessionKeyEntity()
		{
			FS2K = new TElPGPS2K();
			FPacketType = 3;
			FVersion = 4;
		}

		public override void Destroy()
		{
			Object o1 = FS2K;
			// FreeAndNil takes an Object variable, so the field is set afterwards from whatever
			// that variable holds.
			SBUtils.__Global.FreeAndNil(ref o1);
			FS2K = (TElPGPS2K)o1;
			SBUtils.__Global.ReleaseArray(ref FEncryptedKey);
			base.Destroy();
		}

		public override void Assign(Object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPSymmetricKeyEncryptedSessionKeyEntity))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FVersion = (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FVersion;
			FSymmetricAlgorithm = (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FSymmetricAlgorithm;
			SBUtils.__Global.SetLength(ref FEncryptedKey, ((Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FEncryptedKey == null) ? 0 : (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FEncryptedKey.Length);
			SBUtils.__Global.SBMove((Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FEncryptedKey, 0, FEncryptedKey, 0, (FEncryptedKey == null) ? 0 : FEncryptedKey.Length);
			SBUtils.__Global.SetLength(ref FBuffer, ((Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FBuffer == null) ? 0 : (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FBuffer.Length);
			SBUtils.__Global.SBMove((Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FBuffer, 0, FBuffer, 0, (FBuffer == null) ? 0 : FBuffer.Length);
			// FS2K keeps its own object here, and the source's S2K is passed to its Assign.
			FS2K.Assign((Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FS2K);
		}

		public override void AssignTo(Object Dest)
		{
			if (!(Dest is TElPGPSymmetricKeyEncryptedSessionKeyEntity))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPSymmetricKeyEncryptedSessionKeyEntity).Assign(this);
		}

		public int SymmetricAlgorithm { get { return FSymmetricAlgorithm; } set { FSymmetricAlgorithm = value; } }

		public byte[] EncryptedKey
		{
			get
			{
				return FEncryptedKey;
			}
			set { SetEncryptedKey(value); }
		}

		/// <summary>
		/// S2K has no setter: callers change settings on the returned object, and BeforeSave writes
		/// out whatever that object then holds.
		/// </summary>
		public TElPGPS2K S2K { get { return FS2K; } }
	}
}
