/*
 * Holds a signature target: a public key algorithm octet, a hash algorithm octet and the hash
 * bytes that follow them. LoadFromBuffer splits a raw buffer into these three fields, SaveToBuffer
 * reports the needed size or writes them back in the same order, and the Hash property stores its
 * values through SetHash.
 */
using System;
using SBPGPConstants;
using SBPGPExceptions;
using SBUtils;
using SBStrUtils;

namespace SBPGPEntities
{

	/// <summary>
	///  This class represents the signature target subpacket.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPTargetSignatureSubpacket : TElPGPSignatureSubpacket
	{

		internal byte FPublicKeyAlgorithm;
		internal byte FHashAlgorithm;
		internal byte[] FHash;

		internal override byte GetPacketType()
		{
			return 31;
		}

		/// <summary>
		///  Loads the subpacket contents from the memory buffer
		/// </summary>
		/// <param name="Buffer"> Buffer to load the subpacket from </param>
		/// <param name="Size"> Size of the buffer </param>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			// Both algorithm octets are required, but an empty hash is allowed, so Size 2 loads
			// with a zero-length hash.
			if (Size < 2)
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");

			FPublicKeyAlgorithm = Buffer[0];
			FHashAlgorithm = Buffer[1];
			// Everything after the first two octets is the hash, so Size 22 gives a 20-byte hash.
			SBUtils.__Global.SetLength(ref FHash, Size - 2);
			SBUtils.__Global.SBMove(Buffer, 2, FHash, 0, Size - 2);
		}

		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			// A null hash counts as zero bytes, and the needed size is then 2.
			int bufSize = 2 + ((FHash != null) ? FHash.Length : 0);

			// Size query: when the buffer is missing or too small, Size receives the needed length
			// and nothing is written.
			if (Buffer == null || Size < bufSize)
			{
				Size = bufSize;
				return;
			}

			Buffer[0] = FPublicKeyAlgorithm;
			Buffer[1] = FHashAlgorithm;
			SBUtils.__Global.SBMove(FHash, 0, Buffer, 2, bufSize - 2);
			Size = bufSize;
		}

		protected internal void SetHash(byte[] HashValue)
		{
			FHash = SBUtils.__Global.CloneArray(HashValue);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FHash);
			base.Destroy();
		}

		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPTargetSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			FPublicKeyAlgorithm = ((TElPGPTargetSignatureSubpacket)(Source)).FPublicKeyAlgorithm;
			FHashAlgorithm = ((TElPGPTargetSignatureSubpacket)(Source)).FHashAlgorithm;
			FHash = SBStrUtils.__Global.Copy(((TElPGPTargetSignatureSubpacket)(Source)).FHash);
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPTargetSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			((TElPGPTargetSignatureSubpacket)(Dest)).Assign(this);
		}

		/// <summary>
		///  The computed hash.
		/// </summary>
		public byte[] Hash
		{
			// The getter returns the stored array itself, while the setter goes through SetHash
			// and CloneArray.
			get { return FHash; }
			set
			{
				SetHash(value);
			}
		}

		/// <summary>
		///  Target public key algorithm.
		/// </summary>
		public byte PublicKeyAlgorithm
		{
			get { return FPublicKeyAlgorithm; }
			set { FPublicKeyAlgorithm = value; }
		}

		/// <summary>
		///  Target hash algorithm.
		/// </summary>
		public byte HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}
	}
}
