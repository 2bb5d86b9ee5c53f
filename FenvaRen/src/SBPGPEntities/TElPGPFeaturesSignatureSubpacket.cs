using System;
using SBPGPConstants;
using SBPGPExceptions;
using SBUtils;
using SBStrUtils;

namespace SBPGPEntities
{

	/// <summary>
	///  This class represents the Features signature subpacket.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPFeaturesSignatureSubpacket : TElPGPSignatureSubpacket
	{

		internal bool FModificationDetection;
		/// <summary>
		/// Loaded body length, reused on save so the same number of octets is written; defaults to
		/// 1.
		/// </summary>
		internal int FOctets;

		internal override byte GetPacketType()
		{
			return 30;
		}

		/// <summary>
		///  Loads the subpacket contents from the memory buffer
		/// </summary>
		/// <param name="Buffer"> Buffer to load the subpacket from </param>
		/// <param name="Size"> Size of the buffer </param>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			if (Size < 1)
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");

			// Bit 0x01 of the first octet marks modification detection; other bits in the first
			// octet are not preserved.
			FModificationDetection = ((Buffer[0] & 1) != 0);
			FOctets = Size;
		}

		/// <summary>
		/// Size-query path first: with a missing or short buffer only FOctets is reported.
		/// </summary>
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			if (Buffer == null || Size < FOctets)
			{
				Size = FOctets;
				return;
			}

			byte b;

			if (FModificationDetection)
				b = (byte)1;
			else
				b = (byte)0;

			Buffer[0] = b;
			// Octets after the first are zero-filled, keeping the loaded length but not its
			// content.
			int i = FOctets - 1;
			int tempInt1 = 1;

			if (tempInt1 <= i)
			{
				i++;
				do
				{
					Buffer[tempInt1] = (byte)0;
					tempInt1++;
				} while (tempInt1 != i);
			}

			Size = FOctets;
		}

		public TElPGPFeaturesSignatureSubpacket()
		{
			FOctets = 1;
		}

		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPFeaturesSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			FModificationDetection = ((TElPGPFeaturesSignatureSubpacket)(Source)).FModificationDetection;
			FOctets = ((TElPGPFeaturesSignatureSubpacket)(Source)).FOctets;
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPFeaturesSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			((TElPGPFeaturesSignatureSubpacket)(Dest)).Assign(this);
		}

		/// <summary>
		///  The Modification Detection flag.
		/// </summary>
		public bool ModificationDetection
		{
			get { return FModificationDetection; }
			set { FModificationDetection = value; }
		}
	}
}
