/*
 * Stores PGP trust information as one flags byte held by a trust entity, and exposes it as
 * properties that each read or rewrite a bit range of that byte. Every setter builds a new byte
 * and hands it to SetFlags, so all writes land in the entity's Flags. Several properties share
 * bits: OwnerTrust and SigTrust use bits 0–2, KeyLegit bits 0–1, Disabled and Contiguous bit 5,
 * BuckStop and WarnOnly bit 7. Writing one of them therefore changes what the others read.
 */
namespace SBPGPKeys
{
	using System;
	using SBPGPConstants;
	using SBPGPEntities;
	using SBPGPExceptions;
	using System.Runtime.InteropServices;
	using SBUtils;
	using __Global = SBUtils.__Global;

	/// <summary>
	/// Represents a trust structure.
	/// </summary>
	[ComVisible(true)]
	public class TElPGPTrust : TSBDisposableBase
	{

		/// <summary>
		/// The entity whose Flags byte backs every property. It is created in the constructor, and
		/// Assign copies another instance's entity into it.
		/// </summary>
		protected internal TElPGPTrustEntity FTrust;

		private byte GetOwnerTrust()
		{
			return (byte)((FTrust.Flags & 0x07));
		}

		private void SetOwnerTrust(byte Value)
		{
			// Keeps bits 3–7 and replaces bits 0–2 with the low three bits of Value. For example,
			// Flags 0xA3 with Value 5 gives 0xA0 | 5 = 0xA5, and Value 9 is stored as 1.
			SetFlags((byte)((FTrust.Flags & 0xf8) | (Value & 0x07)));
		}

		private bool GetDisabled()
		{
			return ((FTrust.Flags & 32) != 0);
		}

		private void SetDisabled(bool Value)
		{
			if (Value)
			{
				SetFlags((byte)(FTrust.Flags | 32));

			}
			else
			{
				// 223 is 0xDF, which clears only bit 5 and leaves the other bits unchanged.
				SetFlags((byte)(FTrust.Flags & 223));
			}
		}

		private bool GetBuckStop()
		{
			return ((FTrust.Flags & 128) != 0);
		}

		private void SetBuckStop(bool Value)
		{
			if (Value)
			{
				SetFlags((byte)(FTrust.Flags | 128));
			}
			else
			{
				SetFlags((byte)(FTrust.Flags & 127));
			}
		}
		private byte GetKeyLegit()
		{
			return (byte)((FTrust.Flags & 0x03));
		}

		private void SetKeyLegit(byte Value)
		{
			// Keeps bits 2–7 and replaces bits 0–1 with the low two bits of Value, so Value 6 is
			// stored as 2.
			SetFlags((byte)((FTrust.Flags & 252) | (Value & 0x03)));
		}
		private bool GetWarnOnly()
		{
			return ((FTrust.Flags & 128) != 0);
		}

		private void SetWarnOnly(bool Value)
		{
			if (Value)
			{
				SetFlags((byte)(FTrust.Flags | 128));
			}
			else
			{
				SetFlags((byte)(FTrust.Flags & 127));
			}
		}
		private byte GetSigTrust()
		{
			return (byte)((FTrust.Flags & 0x07));
		}

		private void SetSigTrust(byte Value)
		{
			SetFlags((byte)((FTrust.Flags & 0xf8) | (Value & 0x07)));
		}
		private bool GetChecked()
		{
			return ((FTrust.Flags & 64) != 0);
		}

		private void SetChecked(bool Value)
		{
			if (Value)
			{
				SetFlags((byte)(FTrust.Flags | 64));
			}
			else
			{
				SetFlags((byte)(FTrust.Flags & 191));
			}
		}
		private bool GetContiguous()
		{
			return ((FTrust.Flags & 32) != 0);
		}

		private void SetContiguous(bool Value)
		{
			if (Value)
			{
				SetFlags((byte)(FTrust.Flags | 32));
			}
			else
			{
				SetFlags((byte)(FTrust.Flags & 223));
			}
		}
		private byte GetFlags()
		{
			return FTrust.Flags;
		}

		private void SetFlags(byte Value)
		{
			FTrust.Flags = Value;
		}

		/// <summary>
		/// Creates an instance of the component and initializes various internal structures.
		/// </summary>
		public TElPGPTrust() : base()
		{
			FTrust = new TElPGPTrustEntity();
		}

		/// <summary>
		/// Destroys the instance and deallocates various internal structures.
		/// </summary>
		public override void Destroy()
		{
			object tempObject1 = FTrust;
			// FreeAndNil takes an object by reference, so the field passes through an object-typed
			// local and is written back after the call.
			SBUtils.__Global.FreeAndNil(ref tempObject1);
			FTrust = (TElPGPTrustEntity)tempObject1;
			base.Destroy();
		}

		/// <summary>
		/// Assigns one trust component to another.
		/// </summary>
		/// <param name="Source">The trust to assign to this instance.</param>
		public void Assign(TElPGPTrust Source)
		{
			// A null Source also fails this check, so null throws here rather than reaching
			// FTrust.Assign.
			if (!(Source is TElPGPTrust))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			FTrust.Assign(Source.FTrust);
		}

		/// <summary>
		/// Assigns one trust component to another.
		/// </summary>
		/// <param name="Dest">The destination trust component.</param>
		public void AssignTo(TElPGPTrust Dest)
		{
			if (!(Dest is TElPGPTrust))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			// The copy runs through Dest.Assign, so Dest's entity takes on this instance's flags.
			Dest.Assign(this);
		}

		public byte OwnerTrust
		{
			get { return GetOwnerTrust(); }
			set { SetOwnerTrust(value);}
		}

		public bool Disabled
		{
			get { return GetDisabled(); }
			set { SetDisabled(value);}
		}

		public bool BuckStop
		{
			get { return GetBuckStop(); }
			set { SetBuckStop(value);}
		}
		public byte KeyLegit
		{
			get { return GetKeyLegit(); }
			set { SetKeyLegit(value);}
		}
		public bool WarnOnly
		{
			get { return GetWarnOnly(); }
			set { SetWarnOnly(value);}
		}
		public byte SigTrust
		{
			get { return GetSigTrust(); }
			set { SetSigTrust(value);}
		}
		public bool Checked
		{
			get { return GetChecked(); }
			set { SetChecked(value);}
		}
		public bool Contiguous
		{
			get { return GetContiguous(); }
			set { SetContiguous(value);}
		}
		public byte Flags
		{
			get { return GetFlags(); }
			set { SetFlags(value);}
		}
	}
}
