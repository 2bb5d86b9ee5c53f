/*
 * Wraps an X.509 certificate in a signature subpacket laid out as three header octets followed by
 * the encoded certificate. LoadFromBuffer splits off the header and hands the rest to the owned
 * certificate object. SaveToBuffer measures the certificate, then either reports the needed size
 * or writes the header and the certificate. Destroy frees the certificate.
 */
using System;
using SBPGPConstants;
using SBPGPExceptions;
using SBUtils;
using SBStrUtils;
using SBX509;

namespace SBPGPEntities
{

	/// <summary>
	///  This class represents the X509 signature subpacket.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPX509SignatureSubpacket : TElPGPSignatureSubpacket
	{

		internal byte FByte1;
		internal byte FByte2;
		internal byte FByte3;
		internal SBX509.TElX509Certificate FCertificate;

		internal override byte GetPacketType()
		{
			return 100;
		}

		/// <summary>
		///  Loads the subpacket contents from the memory buffer
		/// </summary>
		/// <param name="Buffer"> Buffer to load the subpacket from </param>
		/// <param name="Size"> Size of the buffer </param>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			// Three header octets plus at least one certificate octet are required.
			if (Size < 4)
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");

			FByte1 = Buffer[0];
			FByte2 = Buffer[1];
			FByte3 = Buffer[2];

			try
			{
				FCertificate.LoadFromBuffer(Buffer, 3, Size - 3);
			}
			catch (Exception tempObj1)
			{
				// DefaultExceptionHandler decides whether the original exception propagates;
				// otherwise any load failure is replaced by an invalid-subpacket error.
				if (SBUtils.__Global.DefaultExceptionHandler(tempObj1))
					throw;
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			}
		}

		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			byte[] CertBuf = null;

			try
			{
				int certBufSize = 0;

				// certBufSize starts at 0, and its value after this call is taken as the
				// certificate's encoded length.
				FCertificate.SaveToBuffer(ref Buffer, ref certBufSize);

				// A 500-byte certificate needs 503 bytes, and a smaller buffer only gets Size set
				// to that total.
				if (Buffer == null || Size < 3 + certBufSize)
				{
					Size = 3 + certBufSize;
					return;
				}

				Size = 3 + certBufSize;
				Buffer[0] = FByte1;
				Buffer[1] = FByte2;
				Buffer[2] = FByte3;
				// The certificate is encoded into a separate array of exactly its length and then
				// copied in at offset 3.
				SBUtils.__Global.SetLength(ref CertBuf, certBufSize);
				FCertificate.SaveToBuffer(ref CertBuf, ref certBufSize);
				SBUtils.__Global.SBMove(CertBuf, 0, Buffer, 3, certBufSize);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref CertBuf);
			}
		}

		public TElPGPX509SignatureSubpacket() : base()
		{
			// This certificate instance is created once here and reused by loading, cloning and
			// saving until Destroy frees it.
			FCertificate = new SBX509.TElX509Certificate((SBUtils.TSBComponentBase)(null));
			FByte1 = 1;
			FByte2 = 1;
			FByte3 = 4;
		}

		public override void Destroy()
		{
			object tempObj1 = FCertificate;
			SBUtils.__Global.FreeAndNil(ref tempObj1);
			FCertificate = (SBX509.TElX509Certificate)tempObj1;
			base.Destroy();
		}

		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPX509SignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			FByte1 = ((TElPGPX509SignatureSubpacket)(Source)).FByte1;
			FByte2 = ((TElPGPX509SignatureSubpacket)(Source)).FByte2;
			FByte3 = ((TElPGPX509SignatureSubpacket)(Source)).FByte3;
			((TElPGPX509SignatureSubpacket)(Source)).FCertificate.Clone(FCertificate, false);
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPX509SignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			((TElPGPX509SignatureSubpacket)(Dest)).Assign(this);
		}

		/// <summary>
		/// Read-only, so callers change the owned certificate in place rather than replacing it.
		/// </summary>
		public SBX509.TElX509Certificate Certificate
		{
			get { return FCertificate; }
		}
	}
}
