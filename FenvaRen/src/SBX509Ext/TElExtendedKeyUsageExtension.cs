/*
 * Represents the extended key usage certificate extension as nine boolean flags for well-known
 * purposes plus a list of any other purpose OIDs. SetValue parses the DER value, which must be a
 * single SEQUENCE of OBJECT IDENTIFIERs. It sets the flag for each recognised OID and appends the
 * rest to the custom list; any other shape raises the invalid-extension error. Clear resets every
 * flag and empties the list, and TotalUsageCount adds the set flags to the custom count.
 */
using System;
using SBUtils;

namespace SBX509Ext
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElExtendedKeyUsageExtension : TElCustomExtension
	{
		protected internal bool FServerAuthentication;
		protected internal bool FClientAuthentication;
		protected internal bool FCodeSigning;
		protected internal bool FEmailProtection;
		protected internal bool FTimeStamping;
		protected internal bool FOCSPSigning;
		protected internal bool FSmartCardLogon;
		protected internal bool FKeyPurposeClientAuth;
		protected internal bool FKeyPurposeKDC;
		/// <summary>
		/// Purpose OIDs that matched none of the nine flags; created in the constructor and freed
		/// in Destroy.
		/// </summary>
		protected internal TElByteArrayList FCustomUsages;
		
		protected internal override void Clear()
		{
			FServerAuthentication = false;
			FClientAuthentication = false;
			FCodeSigning = false;
			FEmailProtection = false;
			FTimeStamping = false;
			FOCSPSigning = false;
			FSmartCardLogon = false;
			FKeyPurposeClientAuth = false;
			FKeyPurposeKDC = false;
			ClearCustomUsages();
		}
		
		protected internal override byte[] GetOID()
		{
			return __Global.SB_CERT_OID_EXTENDED_KEY_USAGE;
		}
		
		/// <summary>
		/// Left empty: the OID is fixed by GetOID, so assigning one has no effect.
		/// </summary>
		protected internal override void SetOID(byte[] Value)
		{
		}
		
		protected internal override void SetValue(byte[] Value)
		{
			// The raw value goes to the base first; the parsing below only ever switches flags on
			// and appends to the custom list.
			base.SetValue(Value);
			byte[] temp = SBUtils.__Global.EmptyArray();
			SBASN1Tree.TElASN1ConstrainedTag Asn1Dec;
			Asn1Dec = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Asn1Dec.LoadFromBuffer(Value))
				{
					// Exactly one top-level element is accepted, and it must be a constructed
					// SEQUENCE (0x30 in DER).
					if ((Asn1Dec.Count == 1) && Asn1Dec[0].CheckType(((byte)((byte)(32) | 0x10)), true))
					{
						for (int i = 0; i <= (Asn1Dec[0] as SBASN1Tree.TElASN1ConstrainedTag).Count - 1; i++)
						{
							// Each child must be a primitive OBJECT IDENTIFIER (tag 6). The first
							// child of another type raises the error, and flags set by earlier
							// children stay set.
							if ((Asn1Dec[0] as SBASN1Tree.TElASN1ConstrainedTag)[i].CheckType(6, false))
							{
								temp = ((Asn1Dec[0] as SBASN1Tree.TElASN1ConstrainedTag)[i] as SBASN1Tree.TElASN1SimpleTag).Content;
								// The OID bytes are compared with each known purpose in turn, and
								// the first equal one sets its flag. An OID matching none is
								// appended as is, so an unknown OID that appears twice is stored
								// twice.
								if (SBUtils.__Global.CompareContent(temp, SBConstants.__Global.SB_OID_SERVER_AUTH))
								{
									FServerAuthentication = true;
								}
								else if (SBUtils.__Global.CompareContent(temp, SBConstants.__Global.SB_OID_CLIENT_AUTH))
								{
									FClientAuthentication = true;
								}
								else if (SBUtils.__Global.CompareContent(temp, SBConstants.__Global.SB_OID_CODE_SIGNING))
								{
									FCodeSigning = true;
								}
								else if (SBUtils.__Global.CompareContent(temp, SBConstants.__Global.SB_OID_EMAIL_PROT))
								{
									FEmailProtection = true;
								}
								else if (SBUtils.__Global.CompareContent(temp, SBConstants.__Global.SB_OID_TIME_STAMPING))
								{
									FTimeStamping = true;
								}
								else if (SBUtils.__Global.CompareContent(temp, SBConstants.__Global.SB_OID_OCSP_SIGNING))
								{
									FOCSPSigning = true;
								}
								else if (SBUtils.__Global.CompareContent(temp, SBConstants.__Global.SB_OID_SMART_CARD_LOGON))
								{
									FSmartCardLogon = true;
								}
								else if (SBUtils.__Global.CompareContent(temp, SBConstants.__Global.SB_OID_KEY_PURPOSE_CLIENT_AUTH))
								{
									FKeyPurposeClientAuth = true;
								}
								else if (SBUtils.__Global.CompareContent(temp, SBConstants.__Global.SB_OID_KEY_PURPOSE_KDC))
								{
									FKeyPurposeKDC = true;
								}
								else
								{
									FCustomUsages.Add(temp);
								}
							}
							else
							{
								RaiseInvalidExtensionError();
							}
						}
					}
					else
					{
						RaiseInvalidExtensionError();
					}
				}
				else
				{
					RaiseInvalidExtensionError();
				}
			}
			finally
			{
                // The parse tree is freed whether parsing succeeded or raised the error.
                object _d = Asn1Dec;
                SBUtils.__Global.FreeAndNil(ref _d);
				Asn1Dec = null;
			}
		}
		
		protected internal int GetTotalUsageCount()
		{
			// Each flag is mapped through BoolToInt to 0 or 1 and added to the custom count. For
			// example, ServerAuthentication and CodeSigning set with two custom OIDs gives 2 + 1 +
			// 1 = 4.
			return GetCustomUsageCount() + BoolToInt[ServerAuthentication ? 1 : 0] + BoolToInt[ClientAuthentication ? 1 : 0] + BoolToInt[CodeSigning ? 1 : 0] + BoolToInt[EmailProtection ? 1 : 0] + BoolToInt[TimeStamping ? 1 : 0] + BoolToInt[OCSPSigning ? 1 : 0] + BoolToInt[SmartCardLogon ? 1 : 0] + BoolToInt[KeyPurposeClientAuth ? 1 : 0] + BoolToInt[KeyPurposeKDC ? 1 : 0];
		}
		
		protected internal int GetCustomUsageCount()
		{
			return FCustomUsages.Count;
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public byte[] GetCustomUsage(int Index)
		{
			byte[] Result;
			// Index must lie in 0..Count-1. Anything else, including any index on an empty list,
			// throws EElCertificateError.
			if ((Index >= 0) && (Index < FCustomUsages.Count))
			{
				// The stored array passes through CloneArray before it is returned.
				Result = SBUtils.__Global.CloneArray(FCustomUsages[Index]);
			}
			else
			{
				throw new EElCertificateError("List index out of bounds");
			}
			return Result;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void SetCustomUsage(int Index, byte[] Value)
		{
			if ((Index >= 0) && (Index < FCustomUsages.Count))
			{
				// Same bounds rule as GetCustomUsage; the new value goes through CloneArray before
				// it replaces the entry.
				FCustomUsages[Index] = SBUtils.__Global.CloneArray(Value);
			}
			else
			{
				throw new EElCertificateError("List index out of bounds");
			}
		}
    

		public TElExtendedKeyUsageExtension() : base()
		{
			FCustomUsages = new TElByteArrayList();
		}
		
		public override void Destroy()
		{
            { object _d = FCustomUsages; SBUtils.__Global.FreeAndNil(ref _d); FCustomUsages = null; }
            base.Destroy();
		}
		
		public int AddCustomUsage(byte[] UsageOID)
		{
			// The array is added without CloneArray and without any check against the nine known
			// purposes or the entries already in the list.
			return FCustomUsages.Add(UsageOID);
		}

		public void RemoveCustomUsage(int Index)
		{
			// Same bounds rule as GetCustomUsage; an out-of-range index throws instead of being
			// ignored.
			if ((Index >= 0) && (Index < FCustomUsages.Count))
			{
				FCustomUsages.Delete(Index);
			}
			else
			{
				throw new EElCertificateError("List index out of bounds");
			}
		}
		
		public void ClearCustomUsages()
		{
			FCustomUsages.Clear();
		}
    
		public int TotalUsageCount
		{
			get
			{
				return GetTotalUsageCount();
			}
		}

		public bool ServerAuthentication
		{
			get
			{
				return FServerAuthentication;
			}
			set
			{
                FServerAuthentication = value;
			}
		}

		public bool ClientAuthentication
		{
			get
			{
				return FClientAuthentication;
			}
			set
			{
                FClientAuthentication = value;
			}
		}

		public bool CodeSigning
		{
			get
			{
				return FCodeSigning;
			}
			set
			{
                FCodeSigning = value;
			}
		}

		public bool EmailProtection
		{
			get
			{
				return FEmailProtection;
			}
			set
			{
                FEmailProtection = value;
			}
		}

		public bool TimeStamping
		{
			get
			{
				return FTimeStamping;
			}
			set
			{
                FTimeStamping = value;
			}
		}

		public bool OCSPSigning
		{
			get
			{
				return FOCSPSigning;
			}
			set
			{
                FOCSPSigning = value;
			}
		}

		public bool SmartCardLogon
		{
			get
			{
				return FSmartCardLogon;
			}
			set
			{
                FSmartCardLogon = value;
			}
		}

		public bool KeyPurposeClientAuth
		{
			get
			{
				return FKeyPurposeClientAuth;
			}
			set
			{
                FKeyPurposeClientAuth = value;
			}
		}

		public bool KeyPurposeKDC
		{
			get
			{
				return FKeyPurposeKDC;
			}
			set
			{
                FKeyPurposeKDC = value;
			}
		}
    
		/// <summary>
		/// Indexer named CustomUsages; reads and writes go through the bounds-checked
		/// GetCustomUsage and SetCustomUsage.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CustomUsages")]
		public byte[] this[int Index]
		{
			get
			{
				return GetCustomUsage(Index);
			}
			set
			{
				SetCustomUsage(Index, value);
			}
		}

		public int CustomUsageCount
		{
			get
			{
				return GetCustomUsageCount();
			}
		}
    
        /// <summary>
        /// Lookup table that turns false (index 0) into 0 and true (index 1) into 1 for
        /// GetTotalUsageCount.
        /// </summary>
        private static readonly int[] BoolToInt = new int[] {0,1};
	}
}
