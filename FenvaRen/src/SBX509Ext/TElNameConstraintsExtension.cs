/*
 * Models the name constraints extension as two owned lists of TElNameConstraint: permitted and
 * excluded subtrees. SetValue decodes the DER value, a SEQUENCE holding an optional [0] permitted
 * list followed by an optional [1] excluded list. AddList turns each GeneralSubtree into a
 * constraint with a base name and a minimum and maximum. AreNamesAcceptable tests a subject DN and
 * optional alternative names: exclusions are checked first and any hit rejects, then, if permitted
 * subtrees exist, at least one must match. The per-type matching is done by the Corresponds
 * helpers, dispatched through NameSubtreeCorresponds.
 */
using System;
using System.Collections;
namespace SBX509Ext
{

	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElNameConstraintsExtension : TElCustomExtension
 {
	
		/// <summary>
		/// Both lists hold TElNameConstraint objects owned by this extension; each removal path
		/// below frees the entry it removes.
		/// </summary>
		protected internal ArrayList FPermittedList;
		protected internal ArrayList FExcludedList;
		protected internal override void Clear()
		{
			ClearList();
		}	

		/// <summary>
		/// Empties both lists from the last entry backwards, freeing each constraint before
		/// removing its slot.
		/// </summary>
		protected internal void ClearList()
		{
			while (FPermittedList.Count > 0)
			{
				((TElNameConstraint)FPermittedList[FPermittedList.Count - 1]).Free();
				FPermittedList.RemoveAt(FPermittedList.Count - 1);
			}
			while (FExcludedList.Count > 0)
			{
				((TElNameConstraint)FExcludedList[FExcludedList.Count - 1]).Free();
				FExcludedList.RemoveAt(FExcludedList.Count - 1);
			}
		}
		
		protected internal int GetPermittedCount()
		{
			return FPermittedList.Count;
		}
		
		protected internal int GetExcludedCount()
		{
			return FExcludedList.Count;
		}
		
		/// <summary>
		/// Shrinking frees surplus entries from the end, and growing appends new empty constraints.
		/// For example, with a count of 3, setting 1 frees entries 2 then 1, and setting 5 adds
		/// two.
		/// </summary>
		protected internal void SetPermittedCount(int Value)
		{
			if (Value < FPermittedList.Count)
			{
				while (FPermittedList.Count > Value)
				{
                    // The entry is taken out of the list before it is freed, so the list keeps no
                    // reference to a freed object.
                    object _d = FPermittedList[FPermittedList.Count - 1];
					FPermittedList.RemoveAt(FPermittedList.Count - 1);
                    SBUtils.__Global.FreeAndNil(ref _d);
                }
			}
			else
			{
				while (FPermittedList.Count < Value)
				{
					FPermittedList.Add(new TElNameConstraint());
				}
			}
		}

		/// <summary>
		/// Same shrink and grow rules as SetPermittedCount, applied to the excluded list.
		/// </summary>
		protected internal void SetExcludedCount(int Value)
		{
			if (Value < FExcludedList.Count)
			{
				while (FExcludedList.Count > Value)
				{
                    object _d = FExcludedList[FExcludedList.Count - 1];
					FExcludedList.RemoveAt(FExcludedList.Count - 1);
                    SBUtils.__Global.FreeAndNil(ref _d);
                }
			}
			else
			{
				while (FExcludedList.Count < Value)
				{
					FExcludedList.Add(new TElNameConstraint());
				}
			}
		}

		protected internal override byte[] GetOID()
		{
			return __Global.SB_CERT_OID_NAME_CONSTRAINTS;
		}
		
		protected internal override void SetOID(byte[] Value)
		{
		}
		
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			SBASN1Tree.TElASN1ConstrainedTag Asn1Dec;
			Asn1Dec = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Asn1Dec.LoadFromBuffer(Value))
				{
					// The value must be exactly one constructed SEQUENCE (0x30 in DER); anything
					// else raises the invalid-extension error.
					if ((Asn1Dec.Count == 1) && (Asn1Dec[0].CheckType(((byte)((byte)(32) | 0x10)), true)))
					{
						SBASN1Tree.TElASN1ConstrainedTag S = Asn1Dec[0] as SBASN1Tree.TElASN1ConstrainedTag;
						int i = 0;
						// Permitted subtrees come as the optional constructed context tag [0], and
						// i advances only when it is present. The excluded [1] list is therefore
						// sought at position 0 or 1, so a SEQUENCE holding only [1] skips this
						// block and is read by the next one.
						if ((i < S.Count) && (S[i].CheckType(((byte)((byte)(32) | 0xA0)), true)))
						{
							AddList(S[i] as SBASN1Tree.TElASN1ConstrainedTag, FPermittedList);
							i++;
						}
						if ((i < S.Count) && (S[i].CheckType(((byte)((byte)(32) | 0xA1)), true)))
						{
							AddList(S[i] as SBASN1Tree.TElASN1ConstrainedTag, FExcludedList);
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
                object _d = Asn1Dec;
                SBUtils.__Global.FreeAndNil(ref _d);
				Asn1Dec = null;
			}
		}

		/// <summary>
		/// Returns true only when both names share a type and that type's helper accepts them.
		/// Names of any type other than URI, email, DNS, directory or IP address never match.
		/// </summary>
		protected internal bool NameSubtreeCorresponds(TElGeneralName Subtree, TElGeneralName Name)
		{
			bool ret = false;
			if (Subtree.NameType == Name.NameType)
			{
				if (Subtree.NameType == TSBGeneralName.gnUniformResourceIdentifier)
				{
					ret = URICorresponds(Subtree.FUniformResourceIdentifier, Name.UniformResourceIdentifier);
				}
				else if (Subtree.NameType == TSBGeneralName.gnRFC822Name)
				{
					ret = EMailAddressCorresponds(Subtree.RFC822Name, Name.FRFC822Name);
				}
				else if (Subtree.NameType == TSBGeneralName.gnDNSName)
				{
					ret = DNSNameCorresponds(Subtree.FDNSName, Name.DNSName);
				}
				else if (Subtree.NameType == TSBGeneralName.gnDirectoryName)
				{
					ret = DirectoryNameCorresponds(Subtree.FDirectoryName, Name.FDirectoryName);
				}
				else if (Subtree.NameType == TSBGeneralName.gnIPAddress)
				{
					ret = IPAddressCorresponds(Subtree.IpAddressBytes, Name.IpAddressBytes);
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Each child must be a SEQUENCE (a GeneralSubtree), or the invalid-extension error is
		/// raised. The constraint is appended to List before its fields are read.
		/// </summary>
		private void AddList(SBASN1Tree.TElASN1ConstrainedTag Tag, ArrayList List)
		{
			int i;

			for (i = 0; i <= Tag.Count - 1; i++)
			{
				if (Tag[i].CheckType(((byte)((byte)(32) | 0x10)), true))
				{
					int nc = List.Add(new TElNameConstraint());
					SBASN1Tree.TElASN1ConstrainedTag S = Tag[i] as SBASN1Tree.TElASN1ConstrainedTag;
					int si = 0;
					if (si < S.Count)
					{
						(List[nc] as TElNameConstraint).FBase.LoadFromTag(S[si]);
						si++;
						// An optional primitive [0] holds the minimum, which becomes 0 when it is
						// absent; an optional [1] after it holds the maximum.
						if ((si < S.Count) && (S[si].CheckType(((byte)0x80), false)))
						{
							(List[nc] as TElNameConstraint).FMinimum = SBASN1Tree.__Global.ASN1ReadInteger(S[si] as SBASN1Tree.TElASN1SimpleTag);
							si++;
						}
						else
						{
							(List[nc] as TElNameConstraint).FMinimum = 0;
						}
						if ((si < S.Count) && (S[si].CheckType(((byte)0x81), false)))
						{
							(List[nc] as TElNameConstraint).FMaximum = SBASN1Tree.__Global.ASN1ReadInteger(S[si] as SBASN1Tree.TElASN1SimpleTag);
						}
					}
				}
				else
				{
					RaiseInvalidExtensionError();
				}
			}
		}
		
		/// <summary>
		/// Only the host of URI is compared. A template starting with a dot matches any host ending
		/// with it; otherwise the host must equal the template.
		/// </summary>
		protected internal bool URICorresponds(string URITpl, string URI)
		{
			string Scheme; string User; string Pass; string Host; ushort Port;
			string Path; string UserName; string PassWord;
			Scheme = "";
			User = "";
			Pass = "";
			Host = "";
			Port = 0;
			Path = "";
			UserName = "";
			PassWord = "";
			
			try
			{
                // If parsing fails and DefaultExceptionHandler returns true, the exception is
                // rethrown. Otherwise the host is treated as empty and compared as such.
                SBStrUtils.__Global.ParseURL(URI, false, ref Scheme, ref User, ref Pass, ref Host, ref Port, ref Path, ref UserName, ref PassWord);
			}
			catch ( Exception E )
            {
                if (SBUtils.__Global.DefaultExceptionHandler (E))
                    throw;
				Host = "";
			}
			
			if (SBStrUtils.__Global.StringStartsWith(URITpl, "."))
				return SBStrUtils.__Global.StringEndsWith(Host, URITpl, true);
			else
				return SBStrUtils.__Global.StringEquals(URITpl, Host, true);
		}
		
		/// <summary>
		/// A template containing '@' must equal the whole address. Otherwise only the part after
		/// the first '@' is compared. A leading dot means a suffix match, so '.test' accepts the
		/// host part 'mail.test' but not 'test'; without the dot the host must equal the template.
		/// An address with no '@' does not match such a template.
		/// </summary>
		protected internal bool EMailAddressCorresponds(string EMailTpl, string EMail)
		{
			string Host;
			int i;
			
			if (SBStrUtils.__Global.StringIndexOf(EMailTpl, '@') >= 0)
			{
				return SBStrUtils.__Global.StringEquals(EMailTpl, EMail, true);
			}
			else
			{
				i = SBStrUtils.__Global.StringIndexOf(EMail, '@');
				if (i >= 0)
				{
					Host = SBStrUtils.__Global.StringSubstring(EMail, i + 1);
					if (SBStrUtils.__Global.StringStartsWith(EMailTpl, "."))
						return SBStrUtils.__Global.StringEndsWith(Host, EMailTpl, true);
					else
						return SBStrUtils.__Global.StringEquals(EMailTpl, Host, true);
				}
				else
				{
					return false;
				}
			}
		}
		
		/// <summary>
		/// A name matches when it equals the template or ends with a dot plus the template. For the
		/// template 'host.test', 'a.host.test' matches but 'xhost.test' does not, because the
		/// required suffix is '.host.test'.
		/// </summary>
		protected internal bool DNSNameCorresponds(string DNSNameTpl, string DNSName)
		{
			string DNameTpl;

			DNameTpl = "." + DNSNameTpl;
			if (SBStrUtils.__Global.StringEquals(DNSNameTpl, DNSName))
				return true;
			else
				return SBStrUtils.__Global.StringEndsWith(DNSName, DNameTpl, true);
		}
		
		protected internal bool DirectoryNameCorresponds(SBRDN.TElRelativeDistinguishedName DirNameTpl, SBRDN.TElRelativeDistinguishedName DirName)
		{
			return SBRDN.__Global.NonstrictCompareRDN(DirNameTpl, DirName);
		}
		
		/// <summary>
		/// The template must hold an address plus a mask of the same width: 8 bytes for a 4-byte
		/// address or 32 bytes for a 16-byte one. Any other length pair, including a null argument,
		/// returns false.
		/// </summary>
		protected internal bool IPAddressCorresponds(byte[] IPAddressTpl, byte[] IPAddress)
		{
			byte[] Mask = SBUtils.__Global.EmptyArray();
			byte[] TplAddr = SBUtils.__Global.EmptyArray();
			int i;
			int TplLen = (IPAddressTpl != null) ? IPAddressTpl.Length : 0;
			int AddrLen = (IPAddress != null) ? IPAddress.Length : 0;
			
			bool Result;

			Result = false;
			if ((TplLen == 8) && (AddrLen == 4))
			{
				TplAddr = SBUtils.__Global.CloneArray(IPAddressTpl, 0, 4);
				Mask = SBUtils.__Global.CloneArray(IPAddressTpl, 4, 4);
			}
			else if ((TplLen == 32) && (AddrLen == 16))
			{
				TplAddr = SBUtils.__Global.CloneArray(IPAddressTpl, 0, 16);
				Mask = SBUtils.__Global.CloneArray(IPAddressTpl, 16, 16);
			}
			else
			{
				return Result;
			}
			Result = true;
			// Every byte of the address must agree with the template under the mask. For example,
			// template bytes 10,0,0,0 with mask 255,0,0,0 accept 10,1,2,3, because the mask keeps
			// only the first byte and 10 equals 10.
			for (i = 0; i <= TplAddr.Length - 1; i++)
			{
				if ((TplAddr[i] & Mask[i]) != (IPAddress[i] & Mask[i]))
				{
					Result = false;
					break;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// There is no bounds check here, so an out-of-range Index fails inside ArrayList.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TElNameConstraint GetPermittedSubtrees(int Index)
		{
			return(FPermittedList[Index] as TElNameConstraint);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TElNameConstraint GetExcludedSubtrees(int Index)
		{
			return(FExcludedList[Index] as TElNameConstraint);
		}
    

		public TElNameConstraintsExtension() : base()
		{
			FPermittedList = new ArrayList();
			FExcludedList = new ArrayList();
		}
		
		public override void Destroy()
		{
			// The constraint objects are freed before the lists that hold them.
			ClearList();
			{object _d = FPermittedList; SBUtils.__Global.FreeAndNil(ref _d); FPermittedList = null;}
            {object _d = FExcludedList; SBUtils.__Global.FreeAndNil(ref _d); FExcludedList = null;}
            base.Destroy();
		}
		
		/// <summary>
		/// When alternative names are given, every alternative name is tested against each subtree
		/// by type. Without them, only subject attributes with the email OID are tested, and only
		/// against RFC822 subtrees. In both cases a directory-name subtree is also compared with
		/// Subj itself.
		/// </summary>
		public bool AreNamesAcceptable(SBRDN.TElRelativeDistinguishedName Subj, TElGeneralNames SubjAltName)
		{
			bool Valid = true;
			int i, j;
			if (SubjAltName != null)
			{
				for (i = 0;i <= ExcludedCount - 1;i++)
				{
					for (j = 0;j <= SubjAltName.Count - 1;j++)
					{
						// One excluded subtree matching any alternative name makes the result
						// false and stops the search.
						if (NameSubtreeCorresponds(get_ExcludedSubtrees(i).FBase, SubjAltName[j]))
						{
							Valid = false;
							break;
						}
					}
					if (Valid)
					{
						if (get_ExcludedSubtrees(i).FBase.NameType == TSBGeneralName.gnDirectoryName)
						{
							Valid = !DirectoryNameCorresponds(get_ExcludedSubtrees(i).FBase.DirectoryName, Subj);
						}
					}
					if (!Valid)
						break;
				}
				if (!Valid)
				{
					// Exclusion is decided before permission, so an excluded match returns false
					// even if a permitted subtree would also match.
					return Valid;
				}
				// With no permitted subtrees, anything not excluded is accepted. Otherwise Valid
				// starts false and becomes true as soon as one permitted subtree matches one name
				// or the subject DN.
				if (PermittedCount > 0)
				{
					Valid = false;
					for (i = 0;i <= PermittedCount - 1;i++)
					{
						for (j = 0;j <= SubjAltName.Count - 1;j++)
						{
							// this[i] is the permitted-subtree indexer.
							if (NameSubtreeCorresponds(this[i].FBase, SubjAltName[j]))
							{
								Valid = true;
								break;
							}
						}
						if (!Valid)
						{
							if (this[i].FBase.NameType == TSBGeneralName.gnDirectoryName)
							{
								Valid = DirectoryNameCorresponds(this[i].FBase.DirectoryName, Subj);
							}
						}
						if (Valid)
							break;
					}
				}
			}
			else
			{
				for (i = 0;i <= ExcludedCount - 1;i++)
				{
					for (j = 0;j <= Subj.Count - 1;j++)
					{
						// A subject attribute counts only when its OID is the email OID and its
						// string value passes EMailAddressCorresponds against an RFC822 excluded
						// subtree.
						if ((get_ExcludedSubtrees(i).FBase.NameType == TSBGeneralName.gnRFC822Name) && SBUtils.__Global.CompareContent(Subj.get_OIDs(j), SBConstants.__Global.SB_CERT_OID_EMAIL) && EMailAddressCorresponds(get_ExcludedSubtrees(i).FBase.FRFC822Name, SBRDN.__Global.GetRDNStringValue(Subj, j)))
						{
							Valid = false;
							break;
						}
					}
					if (Valid)
					{
						if (get_ExcludedSubtrees(i).FBase.NameType == TSBGeneralName.gnDirectoryName)
						{
							Valid = !DirectoryNameCorresponds(get_ExcludedSubtrees(i).FBase.DirectoryName, Subj);
						}
					}
					if (!Valid)
						break;
				}
				if (!Valid)
					return Valid;
				if (PermittedCount > 0)
				{
					Valid = false;
					for (i = 0;i <= PermittedCount - 1;i++)
					{
						for (j = 0;j <= Subj.Count - 1;j++)
						{
							// Same email-attribute test as the excluded branch, but a match here
							// makes the result true.
							if ((this[i].FBase.NameType == TSBGeneralName.gnRFC822Name) && SBUtils.__Global.CompareContent(Subj.get_OIDs(j), SBConstants.__Global.SB_CERT_OID_EMAIL) && EMailAddressCorresponds(this[i].FBase.FRFC822Name, SBRDN.__Global.GetRDNStringValue(Subj, j)))
							{
								Valid = true;
								break;
							}
						}
						if (!Valid)
						{
							if (this[i].FBase.NameType == TSBGeneralName.gnDirectoryName)
							{
								Valid = DirectoryNameCorresponds(this[i].FBase.DirectoryName, Subj);
							}
						}
						if (Valid)
							break;
					}
				}
			}
			return Valid;
		}
		
		/// <summary>
		/// The constraint is freed and then its slot removed; Index is not range-checked here.
		/// </summary>
		public void RemovePermitted(int Index)
		{
			((TElNameConstraint)FPermittedList[Index]).Free();
			FPermittedList.RemoveAt(Index);
		}
		
		public void RemoveExcluded(int Index)
		{
			((TElNameConstraint)FExcludedList[Index]).Free();
			FExcludedList.RemoveAt(Index);
		}
    
		[System.Runtime.CompilerServices.IndexerName("PermittedSubtrees")]
		public TElNameConstraint this[int Index]
		{
			get
			{
				return GetPermittedSubtrees(Index);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElNameConstraint get_ExcludedSubtrees(int Index)
		{
			return GetExcludedSubtrees(Index);
		}

		/// <summary>
		/// Setting the count resizes the list through SetPermittedCount, freeing or creating
		/// constraints.
		/// </summary>
		public int PermittedCount
		{
			get
			{
				return GetPermittedCount();
			}
			set
			{
				SetPermittedCount(value);
			}
		}

		public int ExcludedCount
		{
			get
			{
				return GetExcludedCount();
			}
			set
			{
				SetExcludedCount(value);
			}
		}
	}
}
