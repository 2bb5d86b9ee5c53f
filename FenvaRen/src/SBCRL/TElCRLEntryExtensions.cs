/*
 * Holds the extensions of one CRL entry and converts them to and from an ASN.1 tree. LoadFromTag
 * walks a SEQUENCE of extension SEQUENCEs and passes each OID, critical flag and value to
 * AddExtension. AddExtension routes four known OIDs into dedicated objects and marks a bit in
 * FIncluded, and appends any other OID to FOtherExtensions. SaveToTag writes back only the flagged
 * known extensions, then every entry of the other list. Assign copies another instance by saving
 * it into a temporary tag and loading that tag here.
 */
using System;
using System.Collections;
using SBASN1Tree;
using SBUtils;
using SBX509Ext;
namespace SBCRL
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElCRLEntryExtensions : TSBDisposableBase
	{
		internal TElReasonCodeCRLExtension FReasonCode;
		internal TElHoldInstructionCodeCRLExtension FHoldInstructionCode;
		internal TElInvalidityDateCRLExtension FInvalidityDate;
		internal TElCertificateIssuerCRLExtension FCertificateIssuer;
		internal ArrayList FOtherExtensions;
		/// <summary>
		/// Bitmask of known extensions to write: 1 reason code, 2 hold instruction code, 4
		/// invalidity date, 8 certificate issuer; AddExtension and the Included property set it.
		/// </summary>
		internal int FIncluded;
		internal bool FSaveDefaultASN1Tags;
		internal bool FLoaded;

		/// <summary>
		/// Frees each entry before emptying the list, so no freed object stays listed; the guarded
		/// do-while runs zero times on an empty list.
		/// </summary>
		internal void ClearList()
		{
			int i;
			int tempForEndVar0;
			tempForEndVar0 = FOtherExtensions.Count - 1;
			i = 0;
			if (i <= tempForEndVar0)
			{
				tempForEndVar0++;
				do
				{
					(FOtherExtensions[i] as TElCustomExtension).Free();
					i++;
				}
				while (!(i == tempForEndVar0));
			}
			FOtherExtensions.Clear();
		}

		internal int LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			int result;
			int i;
			TElASN1ConstrainedTag s;
			bool critical;
			int j;
			int tempForEndVar0;
			// Error code returned for any element without the expected shape; extensions added
			// from earlier elements stay in place, and FLoaded is left unchanged.
			result = 8705;
			if (Tag.TagId != 48)
				return result;
			tempForEndVar0 = (Tag.Count - 1);
			i = 0;
			if (i <= tempForEndVar0)
			{
				tempForEndVar0++;
				do
				{
					// Each extension must be a SEQUENCE of OBJECT IDENTIFIER, optional BOOLEAN and
					// OCTET STRING, so fewer than two fields is rejected.
					if ((!Tag.GetField(i).IsConstrained) || (Tag.GetField(i).TagId != 48))
						return result;
					s = (TElASN1ConstrainedTag)(Tag.GetField(i));
					if (s.Count < 2)
						return result;
					if ((s.GetField(0).IsConstrained) || (s.GetField(0).TagId != 6))
						return result;
					byte[] OID = ((TElASN1SimpleTag)(s.GetField(0))).Content;
					// With three fields, the middle one is the critical BOOLEAN, where any nonzero
					// first byte means true and empty content means false; otherwise the value is
					// read from index 1, so a two-field element is non-critical.
					if (s.Count == 3)
					{
						if ((s.GetField(1).IsConstrained) || (s.GetField(1).TagId != 1))
							return result;
						critical = (((TElASN1SimpleTag)(s.GetField(1))).Content != null) && (((TElASN1SimpleTag)(s.GetField(1))).Content.Length > 0) && (((TElASN1SimpleTag)(s.GetField(1))).Content[0] != 0);
						j = 2;
					}
					else
					{
						critical = false;
						j = 1;
					}
					if ((s.GetField(j).IsConstrained) || (s.GetField(j).TagId != 4))
						return result;
					AddExtension(OID, critical, ((TElASN1SimpleTag)(s.GetField(j))).Content);
					i++;
				}
				while (!(i == tempForEndVar0));
			}
			FLoaded = true;
			return 0;
		}

		internal void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			int i;
			int tempForEndVar0;
			TElASN1ConstrainedTag tg;
			// Known extensions are written in bit order before the others, e.g. Included = 5
			// writes reason code, then invalidity date, then each other entry; each gets a fresh
			// constrained child and takes this collection's SaveDefaultASN1Tags.
			Tag.TagId = 48;
			if ((1 & FIncluded) == 1)
			{
				tg = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				FReasonCode.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
				FReasonCode.SaveToTag(tg);
			}
			if ((2 & FIncluded) == 2)
			{
				tg = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				FHoldInstructionCode.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
				FHoldInstructionCode.SaveToTag(tg);
			}
			if ((4 & FIncluded) == 4)
			{
				tg = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				FInvalidityDate.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
				FInvalidityDate.SaveToTag(tg);
			}
			if ((8 & FIncluded) == 8)
			{
				tg = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				FCertificateIssuer.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
				FCertificateIssuer.SaveToTag(tg);
			}
			tempForEndVar0 = OtherCount - 1;
			for (i = 0; i <= tempForEndVar0; i++)
			{
				tg = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				this[i].SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
				this[i].SaveToTag(tg);
			}
		}

		internal int AddExtension(byte[] OID, bool Critical, byte[] Value)
		{
			// A null OID or Value is passed on with length 0.
			return AddExtension(OID, 0, (OID != null ? OID.Length : 0), Critical, Value, 0, (Value != null ? Value.Length : 0));
		}

		internal int AddExtension(byte[] OID, int OIDStartIndex, int OIDLen, bool Critical, byte[] Value, int ValueStartIndex, int ValueLen)
		{
			Object o;
			TElCustomExtension ext;
			// A known OID replaces its dedicated object with a new one, so a repeated OID keeps
			// only the last value; unknown OIDs are appended, so duplicates accumulate.
			if (SBUtils.__Global.CompareContent(OID, OIDStartIndex, OIDLen, (byte[])__Global.SB_OID_EXT_REASONCODE))
			{
				o = FReasonCode;
				SBUtils.__Global.FreeAndNil(ref o);
				FReasonCode = (TElReasonCodeCRLExtension)(o);
				FReasonCode = new TElReasonCodeCRLExtension();
				FIncluded |= 1;
				ext = FReasonCode;
			}
			else
			if (SBUtils.__Global.CompareContent(OID, OIDStartIndex, OIDLen, (byte[])__Global.SB_OID_EXT_HOLDINSTRUCTIONCODE))
			{
				o = FHoldInstructionCode;
				SBUtils.__Global.FreeAndNil(ref o);
				FHoldInstructionCode = (TElHoldInstructionCodeCRLExtension)(o);
				FHoldInstructionCode = new TElHoldInstructionCodeCRLExtension();
				FIncluded |= 2;
				ext = FHoldInstructionCode;
			}
			else
			if (SBUtils.__Global.CompareContent(OID, OIDStartIndex, OIDLen, (byte[])__Global.SB_OID_EXT_INVALIDITYDATE))
			{
				// The invalidity date keeps its existing object; only Value, OID and Critical are
				// overwritten below.
				FIncluded |= 4;
				ext = FInvalidityDate;
			}
			else
			if (SBUtils.__Global.CompareContent(OID, OIDStartIndex, OIDLen, (byte[])__Global.SB_OID_EXT_CERTIFICATEISSUER))
			{
				o = FCertificateIssuer;
				SBUtils.__Global.FreeAndNil(ref o);
				FCertificateIssuer = (TElCertificateIssuerCRLExtension)(o);
				FCertificateIssuer = new TElCertificateIssuerCRLExtension();
				FIncluded |= 8;
				ext = FCertificateIssuer;
			}
			else
			{
				ext = new TElCustomExtension();
				FOtherExtensions.Add(ext);
			}
			// Whichever branch chose ext, the value range, OID range and critical flag are stored
			// on it the same way.
			ext.Value = SBUtils.__Global.CloneArray(Value, ValueStartIndex, ValueLen);
			ext.SetOID2(OID, OIDStartIndex, OIDLen);
			ext.Critical = Critical;
			return 0;
		}

		internal int GetOtherCount()
		{
			return FOtherExtensions.Count;
		}

		internal void SetOtherCount(int Value)
		{
			// Growing appends blank extensions; shrinking frees the tail and then removes it, e.g.
			// 5 entries and Value 2 free indexes 2 to 4 and remove 3 entries.
			while (FOtherExtensions.Count < Value)
			{
				FOtherExtensions.Add(new TElCustomExtension());
			}
			if (FOtherExtensions.Count > Value)
			{
				int i;
				int tempForEndVar1;
				tempForEndVar1 = FOtherExtensions.Count - 1;
				i = Value;
				if (i <= tempForEndVar1)
				{
					tempForEndVar1++;
					do
					{
						(FOtherExtensions[i] as TElCustomExtension).Free();
						i++;
					}
					while (!(i == tempForEndVar1));
				}
				FOtherExtensions.RemoveRange(Value, FOtherExtensions.Count - Value);
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TElCustomExtension GetOther(int Index)
		{
			// The as cast gives null for an entry that is not a TElCustomExtension; an
			// out-of-range index throws from ArrayList.
			return FOtherExtensions[Index] as TElCustomExtension;
		}

		public TElCRLEntryExtensions() : base()
		{
			// All four known extension objects exist from construction, so SaveToTag and the
			// properties can use them whether or not their bit is set.
			FOtherExtensions = new ArrayList();
			FReasonCode = new TElReasonCodeCRLExtension();
			FHoldInstructionCode = new TElHoldInstructionCodeCRLExtension();
			FInvalidityDate = new TElInvalidityDateCRLExtension();
			FCertificateIssuer = new TElCertificateIssuerCRLExtension();
			FSaveDefaultASN1Tags = false;
			FLoaded = false;
		}
		
		public override void Destroy()
		{
			// List entries are freed before the list itself.
			ClearList();
			Object o = FReasonCode;
			SBUtils.__Global.FreeAndNil(ref o);
			FReasonCode = (TElReasonCodeCRLExtension)(o);
			o = FHoldInstructionCode;
			SBUtils.__Global.FreeAndNil(ref o);
			FHoldInstructionCode = (TElHoldInstructionCodeCRLExtension)(o);
			o = FInvalidityDate;
			SBUtils.__Global.FreeAndNil(ref o);
			FInvalidityDate = (TElInvalidityDateCRLExtension)(o);
			o = FCertificateIssuer;
			SBUtils.__Global.FreeAndNil(ref o);
			FCertificateIssuer = (TElCertificateIssuerCRLExtension)(o);
			o = FOtherExtensions;
			SBUtils.__Global.FreeAndNil(ref o);
			FOtherExtensions = (ArrayList)(o);
			base.Destroy();
		}

		public void Assign(TElCRLEntryExtensions Source)
		{
			TElASN1ConstrainedTag tg;
			if (Source != null)
			{
				tg = new TElASN1ConstrainedTag();
				try
				{
					// Source is written with its own SaveDefaultASN1Tags setting. Known extensions
					// absent from Source keep their objects here but lose their Included bit.
					Source.SaveToTag(tg);
					// LoadFromTag adds to the current state, so the other extensions and the
					// Included bits are cleared first. The result code is ignored.
					ClearList();
					FIncluded = 0;
					LoadFromTag(tg);
				}
				finally
				{
					Object o = tg;
					SBUtils.__Global.FreeAndNil(ref o);
					tg = (TElASN1ConstrainedTag)(o);
				}
			}
		}

		public TElReasonCodeCRLExtension ReasonCode
		{
			get
			{
				return FReasonCode;
			}
		}

		public TElHoldInstructionCodeCRLExtension HoldInstructionCode
		{
			get
			{
				return FHoldInstructionCode;
			}
		}

		public TElInvalidityDateCRLExtension InvalidityDate
		{
			get
			{
				return FInvalidityDate;
			}
		}

		public TElCertificateIssuerCRLExtension CertificateIssuer
		{
			get
			{
				return FCertificateIssuer;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("OtherExtensions")]
		public TElCustomExtension this[int Index]
		{
			get
			{
				return GetOther(Index);
			}
		}

		public int OtherCount
		{
			get
			{
				return GetOtherCount();
			}
			set
			{
				SetOtherCount(value);
			}
		}

		/// <summary>
		/// Raw bitmask with no checks; setting a bit without adding the extension makes SaveToTag
		/// write that object's current contents.
		/// </summary>
		public int Included
		{
			get
			{
				return FIncluded;
			}
			set
			{
				FIncluded = value;
			}
		}

		/// <summary>
		/// Copied onto every extension at save time, overriding each extension's own setting.
		/// </summary>
		public bool SaveDefaultASN1Tags
		{
			get
			{
				return FSaveDefaultASN1Tags;
			}
			set
			{
				FSaveDefaultASN1Tags = value;
			}
		}
	}
}
