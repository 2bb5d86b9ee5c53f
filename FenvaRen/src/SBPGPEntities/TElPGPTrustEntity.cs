/*
 * Loads and saves a Trust packet whose body is a single flags octet. BodyLoaded reads that octet
 * from the loaded body, and BeforeSave rebuilds the body from it.
 */
using System;

using SBPGPConstants;
using SBPGPExceptions;

namespace SBPGPEntities
{

	/// <summary>
	///  TElPGPTrustEntity represents the Trust packet from the OpenPGP specification.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPTrustEntity : TElPGPEntity
	{

		protected internal byte FFlags;

		protected internal override bool IsValidType(byte PacketType)
		{
			return FPacketType == 12;
		}

		protected internal override void BodyLoaded()
		{
			// A body of zero length is rejected, and any octets after the first are ignored.
			int tempInt = (FBuffer != null) ? FBuffer.Length : 0;
			if (tempInt < 1)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");

			FFlags = FBuffer[0];
		}

		protected internal override void BeforeSave()
		{
			// The saved body is always exactly one octet, so extra octets seen by BodyLoaded are
			// not written back.
			SBUtils.__Global.SetLength(ref FInternalBuffer, 1);
			FInternalBuffer[0] = FFlags;
		}

		public TElPGPTrustEntity()
		{
			// Packet type 12 is also the only value IsValidType accepts.
			FPacketType = 12;
			FFlags = 0;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPTrustEntity))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			FFlags = ((TElPGPTrustEntity)(Source)).FFlags;
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPTrustEntity))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			((TElPGPTrustEntity)(Dest)).Assign(this);
		}

		/// <summary>
		///  Represents the flags of the Trust packet.
		/// </summary>
		public byte Flags
		{
			get { return FFlags; }
			set { FFlags = value; }
		}
	}

}
