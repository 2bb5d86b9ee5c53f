/*
 * Holds one revoked-certificate entry of a CRL: its serial number, revocation date and entry
 * extensions. LoadFromBuffer parses a DER SEQUENCE of an INTEGER serial, a UTCTime or
 * GeneralizedTime date, and an optional extensions element. Extensions are created lazily by
 * GetExtensions. When the owner uses delayed, non-legacy loading, they are parsed on first access
 * from the owner's CRL binary at the stored offset and length. Assign copies another entry, and
 * Destroy frees the extensions.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Security.Cryptography;
using SBUtils;
using SBASN1Tree;

namespace SBCRL
{
	[ ComVisible(true) ]
	public class TElRevocationItem : TSBDisposableBase
	{
		protected internal TElAbstractCRL FOwner;
		protected internal byte[] FSerialNumber;
		protected internal DateTime FRevocationDate;
		/// <summary>
		/// Offset and length into FOwner.FCRLBinary; GetExtensions reads these only for delayed
		/// loading. Both start at zero.
		/// </summary>
		protected internal long FExtensionsOffset;
		protected internal int FExtensionsLength;
		protected internal TElCRLEntryExtensions FExtensions;
		protected internal void SetSerialNumber(byte[] V)
		{
			// Stores the array returned by CloneArray, not V itself.
			FSerialNumber = (byte[]) SBUtils.__Global.CloneArray(V);
		}

		protected internal TElCRLEntryExtensions GetExtensions()
		{
			TElCRLEntryExtensions result = default(TElCRLEntryExtensions);
			if (FExtensions == null)
			{
				FExtensions = new TElCRLEntryExtensions();
				// Otherwise an empty collection is returned, which LoadFromBuffer fills through
				// the Extensions property.
				if (FOwner.FUseDelayedLoad && !FOwner.FUseLegacyLoadMode)
				{
					TElASN1ConstrainedTag tmp = new TElASN1ConstrainedTag();
					try
					{
						// If parsing fails or the result is not exactly one SEQUENCE, the
						// extensions stay empty and no error is raised.
						if (tmp.LoadFromBuffer(FOwner.FCRLBinary, (int) FExtensionsOffset, FExtensionsLength))
						{
							if ((tmp.Count == 1) && tmp.GetField(0).CheckType((byte) 0x30, true))
							{
								FExtensions.LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(tmp.GetField(0)));
							}
						}
					}
					finally
					{
						tmp.Free();
					}
				}
			}
			result = FExtensions;
			return result;
		}

		public TElRevocationItem(TElAbstractCRL Owner)
			: base()
		{
			FOwner = Owner;
			FExtensionsOffset = 0;
			FExtensionsLength = 0;
		}

		public override void Destroy()
		{
			// FreeAndNil needs a ref object, so a local is used and the null result is cast back
			// into the field.
			object extensions = FExtensions;
			SBUtils.__Global.FreeAndNil(ref extensions);
			FExtensions = (TElCRLEntryExtensions) extensions;
			base.Destroy();
		}

		public void Assign(TElRevocationItem Source)
		{
			if (Source == null)
			{
				return;
			}

			FSerialNumber = (byte[]) SBUtils.__Global.CloneArray(Source.FSerialNumber);
			FRevocationDate = Source.FRevocationDate;
			if (FExtensions == null)
			{
				FExtensions = new TElCRLEntryExtensions();
			}

			// Source.Extensions goes through GetExtensions, so a delayed source loads its
			// extensions before they are copied.
			FExtensions.Assign(Source.Extensions);
		}

		public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			TElASN1ConstrainedTag item = new TElASN1ConstrainedTag();
			try
			{
				if (item.LoadFromBuffer(Buffer, StartIndex, Count))
				{
					if ((item.Count != 1) || (!item.GetField(0).CheckType((byte) 0x30, true)))
					{
						throw new EElCRLError((int) 8705, "Invalid CRL entry");
					}
					TElASN1ConstrainedTag cert = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(item.GetField(0));
					// With fewer than two fields, nothing is set and no error is raised.
					if (cert.Count >= 2)
					{
						if (cert.GetField(0).IsConstrained || (cert.GetField(0).TagId != (byte) 2))
						{
							throw new EElCRLError((int) 8705, "Invalid CRL entry");
						}

						// Assigned directly rather than through SetSerialNumber.
						FSerialNumber = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(cert.GetField(0)).Content;
						if (!cert.GetField(1).IsConstrained && (cert.GetField(1).TagId == (byte) 0x17))
						{
							FRevocationDate = SBUtils.__Global.UTCTimeToDateTime((string) SBUtils.__Global.StringOfBytes(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(cert.GetField(1)).Content), (bool) false);
						}
						else if (!cert.GetField(1).IsConstrained && (cert.GetField(1).TagId == (byte) 0x18))
						{
							FRevocationDate = SBUtils.__Global.GeneralizedTimeToDateTime((string) SBUtils.__Global.StringOfBytes(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(cert.GetField(1)).Content));
						}
						else
						{
							throw new EElCRLError((int) 8705, "Invalid CRL entry");
						}

						// Only exactly three fields load extensions; with four or more, the extra
						// fields are ignored without error.
						if (cert.Count == 3)
						{
							Extensions.LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(cert.GetField(2)));
						}
					}
				}
				else
				{
					throw new EElCRLError((int) 8705, "Invalid CRL entry");
				}
			}
			finally
			{
				item.Free();
			}
		}

		public byte[] SerialNumber
		{
			get { return FSerialNumber; }
			set
			{
				SetSerialNumber(value);
			}
		}

		public DateTime RevocationDate
		{
			get { return FRevocationDate; }
			set { FRevocationDate = value; }
		}

		public TElCRLEntryExtensions Extensions
		{
			get { return GetExtensions(); }
		}
	}
}
