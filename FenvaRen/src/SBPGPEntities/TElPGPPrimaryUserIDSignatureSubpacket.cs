using System;
using SBPGPConstants;
using SBPGPExceptions;
using SBUtils;
using SBStrUtils;

namespace SBPGPEntities
{

	/// <summary>
	///  This class represents the primary user ID signature subpacket.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPPrimaryUserIDSignatureSubpacket : TElPGPSignatureSubpacket
	{

		internal bool FPrimary;

		internal override byte GetPacketType()
		{
			return 25;
		}

		/// <summary>
		///  Loads the subpacket contents from the memory buffer
		/// </summary>
		/// <param name="Buffer"> Buffer to load the subpacket from </param>
		/// <param name="Size"> Size of the buffer </param>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			// The body must be exactly one octet; any other length is rejected rather than
			// truncated.
			if (Size != 1)
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");

			// Any nonzero octet reads as true, but saving always writes 1 or 0, so a value such as
			// 2 round-trips as 1.
			FPrimary = (Buffer[0] != 0);
		}

		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			// Size-query path: a null or empty buffer only reports that one octet is needed.
			if (Buffer == null || Size < 1)
			{
				Size = 1;
				return;
			}

			if (FPrimary)
				Buffer[0] = (byte)1;
			else
				Buffer[0] = (byte)0;

			Size = 1;
		}

		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPPrimaryUserIDSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			FPrimary = ((TElPGPPrimaryUserIDSignatureSubpacket)(Source)).FPrimary;
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPPrimaryUserIDSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			((TElPGPPrimaryUserIDSignatureSubpacket)(Dest)).Assign(this);
		}

		/// <summary>
		///  The primary user ID flag.
		/// </summary>
		public bool Primary
		{
			get { return FPrimary; }
			set { FPrimary = value; }
		}
	}
}
