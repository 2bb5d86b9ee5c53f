/*
 * Decodes and holds an X.509 certificate policies extension as a list of
 * TElSinglePolicyInformation entries, each with a policy OID and optional CPS URI or user notice
 * qualifiers. SetValue walks the DER tree with nested index counters and appends one entry per
 * PolicyInformation that starts with an OID; ParseUserNotice fills a qualifier's notice from its
 * own sub-sequence. The list owns its entries: ClearList, SetCount, Remove and Destroy free each
 * entry they drop, so references from the indexer become invalid after those calls.
 */
using System;
using System.Collections;
using SBUtils;
using SBSHA2;
using SBRDN;
using SBX509;
using SBStrUtils;
using SBASN1Tree;
using SBASN1;
using SBConstants;

namespace SBX509Ext
{
    /// <summary>
    /// Represents X.509 Certificate Policies extension.
    /// </summary>
	[System.Runtime.InteropServices.ComVisible(true)] 
	public class TElCertificatePoliciesExtension : TElCustomExtension
	{
		/// <summary>
		/// Universal ASN.1 tag bytes matched against decoded fields: INTEGER, OBJECT IDENTIFIER,
		/// UTF8String, IA5String, VisibleString, and constructed SEQUENCE.
		/// </summary>
		private const byte secinteger = 2;
		private const byte secoid = 6;
		private const byte secutf8string = 12;
		private const byte secia5string = 22;
		private const byte secvisiblestring = 26;
		private const byte secsequence = 48;

		protected internal ArrayList FList;
		
	
	    protected internal void ClearList()
	    {
            // Frees entries from the end so each RemoveAt drops the last slot and no indices
            // shift.
            while (FList.Count > 0)
            {
                ((TElSinglePolicyInformation) (FList[FList.Count - 1])).Free();
                FList.RemoveAt(FList.Count - 1);
            }
	    }

        protected internal override void Clear()
        {
            ClearList();
        }

	    protected internal override byte[] GetOID()
	    {
		    return __Global.SB_CERT_OID_CERTIFICATE_POLICIES;
	    }
	
	    protected internal override void SetOID(byte[] Value)
	    {
	    }

	    protected internal override void SetValue(byte[] Value)
	    {
    	    base.SetValue(Value);
    	    byte[] Buffer = SBUtils.__Global.EmptyArray();

            TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
            try
            {

		        if (Tag.LoadFromBuffer(Value))
		        {
			        // The value must be one top-level SEQUENCE of PolicyInformation SEQUENCEs; a
			        // non-sequence item raises the invalid-extension error, but an item whose
			        // first field is not an OID is skipped without error.
			        if (Tag.Count == 1 && Tag.GetField(0).CheckType(secsequence, true))
			        {
                        TElASN1ConstrainedTag ExtTag = TElASN1ConstrainedTag.AsConstrainedTag(Tag.GetField(0));
				        for (int i = 0; i <= ExtTag.Count - 1; i++)
				        {
					        if (ExtTag.GetField(i).CheckType(secsequence, true))
					        {
                                TElASN1ConstrainedTag InnerTag = TElASN1ConstrainedTag.AsConstrainedTag(ExtTag.GetField(i));
						        int j = 0;
						        // Reset per item so a policy OID from a previous iteration cannot
						        // carry over.
						        Buffer = null;
						        if (j < InnerTag.Count && InnerTag.GetField(j).CheckType(secoid,false))
						        {
							        Buffer = TElASN1CustomTag.AsSimpleTag(InnerTag.GetField(j)).Content;
							        j++;
						        }
						        else
						        {
							        continue;
						        }
                                // The entry is appended before its qualifiers are read, so an item
                                // with malformed qualifiers still yields an entry holding just its
                                // policy OID.
                                int k = FList.Add(new TElSinglePolicyInformation());
						        ((TElSinglePolicyInformation)(FList[k])).PolicyIdentifier = Buffer;
						        // The qualifiers SEQUENCE is optional; when the second field is
						        // missing or of another type, the entry keeps no qualifiers.
						        if (j < InnerTag.Count && InnerTag.GetField(j).CheckType(secsequence, true))
						        {
							        int QualifiersLast = TElASN1CustomTag.AsConstrainedTag(InnerTag.GetField(j)).Count - 1;
							        for (int l = 0; l <= QualifiersLast; l++)
							        {
								        // Each qualifier must be a SEQUENCE starting with its
								        // qualifier OID; items failing either test are skipped.
								        if (TElASN1CustomTag.AsConstrainedTag(InnerTag.GetField(j)).GetField(l).CheckType(secsequence, true))
								        {
                                            TElASN1ConstrainedTag TempTag = TElASN1ConstrainedTag.AsConstrainedTag(TElASN1CustomTag.AsConstrainedTag(InnerTag.GetField(j)).GetField(l));
									        int q = 0;
									        if (q < TempTag.Count && TempTag.GetField(q).CheckType(secoid, false))
									        {
										        Buffer = TElASN1CustomTag.AsSimpleTag(TempTag.GetField(q)).Content;
										        q++;
                                            }
                                            else
									        {
										        continue;
									        }
									        // A qualifier with only an OID adds nothing. Two
									        // shapes are kept: the CPS OID with an IA5String,
									        // stored as a string of its raw bytes, and the
									        // user-notice OID with a SEQUENCE, decoded by
									        // ParseUserNotice; any other pairing is dropped.
									        if (q < TempTag.Count)
                                            {
										        if (SBUtils.__Global.CompareContent(Buffer, SBConstants.__Global.SB_OID_QT_CPS) && TempTag.GetField(q).CheckType(secia5string, false))
										        {
                                                    TElSinglePolicyQualifier Qualifier = new TElSinglePolicyQualifier();
											        Qualifier.FCPSURI = SBUtils.__Global.StringOfBytes(TElASN1CustomTag.AsSimpleTag(TempTag.GetField(q)).Content);
											        ((TElSinglePolicyInformation)(FList[k])).FPolicyQualifiers.Add(Qualifier);
                                                }
                                                else if (SBUtils.__Global.CompareContent(Buffer, SBConstants.__Global.SB_OID_QT_UNOTICE) && TempTag.GetField(q).CheckType(secsequence, true))
                                                {
                                                    TElSinglePolicyQualifier Qualifier = new TElSinglePolicyQualifier();
                                                    ParseUserNotice(TElASN1CustomTag.AsConstrainedTag(TempTag.GetField(q)), Qualifier.FUserNotice);
                                                    ((TElSinglePolicyInformation)(FList[k])).FPolicyQualifiers.Add(Qualifier);
                                                }
                                            }
                                        }
								        else
								        {
									        continue;
								        }
							        }
						        }
					        }
				            else
					        {
                                RaiseInvalidExtensionError();
					        }
				        }
			        }
			        else
			           RaiseInvalidExtensionError();
		        }
		        else
			        RaiseInvalidExtensionError();

            } finally {
            	object __tmpvar_Tag = Tag;
            	SBUtils.__Global.FreeAndNil(ref __tmpvar_Tag);
            	Tag = (TElASN1ConstrainedTag)__tmpvar_Tag;
            }
	    }

	    protected internal int GetCount()
	    {
		    return FList.Count;
	    }

	    protected internal void SetCount(int Value)
	    {
            // Shrinking frees and removes trailing entries, for example Count 3 set to 1 frees
            // indices 2 then 1, and a value of 0 or less empties the list; growing appends empty
            // entries with no policy OID.
            if (Value < FList.Count)
            {
                while (FList.Count > Value)
                {
                    ((TElSinglePolicyInformation)(FList[FList.Count - 1])).Free();
                    FList.RemoveAt(FList.Count - 1);
                }
            }
            else
            {
                while (FList.Count < Value)
                {
                    FList.Add(new TElSinglePolicyInformation());
                }
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] 
        public TElSinglePolicyInformation GetPolicyInformation(int Index)
        {
            // Returns the stored entry itself, so edits through it change the extension; an
            // out-of-range index throws from ArrayList.
            return (TElSinglePolicyInformation)FList[Index];
        }

	    public TElCertificatePoliciesExtension() : base()
	    {
		    FList = new ArrayList();
	    }

	    public override void Destroy()
	    {
		    ClearList();
		    object __tmpvar_FList = FList;
            SBUtils.__Global.FreeAndNil(ref __tmpvar_FList);
            FList = (ArrayList)__tmpvar_FList;

		    base.Destroy();
	    }

	    /// <summary>
	    /// Removes policy info descriptor from the list. 
	    /// </summary>
        /// <param name="Index">Index of policy info to remove.</param>
	    public void Remove(int Index)
	    {
            ((TElSinglePolicyInformation)(FList[Index])).Free();
            // Removal follows freeing, so later entries shift down by one and any held reference
            // to the removed entry is no longer usable.
            FList.RemoveAt(Index);
	    }
    	
	    /// <summary>
	    /// Accesses policy info entries. 
	    /// </summary>
	    /// <param name="Index">Index of entry to access.</param>
	    /// <returns>Reference to the policy descriptor.</returns>
	    [System.Runtime.CompilerServices.IndexerName("PolicyInformation")]
	    public TElSinglePolicyInformation this[int Index]
        {
		    get { return GetPolicyInformation(Index); }
	    }
	    /// <summary>
	    /// Number of entries in the list.
	    /// </summary>
	    /// <remarks>Read this property to get the number of entries in the list. Write this
	    /// property to set the number of entries in the list.</remarks>
	    public int Count
        {
		    get { return GetCount(); }
            set { SetCount(value); }
	    }

        /// <summary>
        /// Reads a UserNotice SEQUENCE: an optional noticeRef SEQUENCE followed by an optional
        /// primitive explicitText. For a notice holding only explicit text, field 0 is primitive,
        /// so the first branch is skipped, i stays 0, and field 0 becomes FExplicitText.
        /// </summary>
        void ParseUserNotice(TElASN1ConstrainedTag Tag, TElUserNotice Notice)
        {
            int i = 0;

            if (i < Tag.Count && Tag.GetField(i).CheckType(secsequence, true))
            {
                TElASN1ConstrainedTag TempTag = TElASN1ConstrainedTag.AsConstrainedTag(Tag.GetField(i));
                // i advances past a leading SEQUENCE even if its contents are rejected below, so
                // explicit text is still looked for after it.
                i++;
                // noticeRef must hold exactly a primitive organization string of one of three
                // string types and a SEQUENCE of numbers; otherwise organization and numbers are
                // left untouched.
                if (TempTag.Count == 2 && 
                    (TempTag.GetField(0).TagId == secvisiblestring || TempTag.GetField(0).TagId == secutf8string || TempTag.GetField(0).TagId  == secia5string)
                    && !TempTag.GetField(0).IsConstrained && TempTag.GetField(1).CheckType(secsequence, true))
                {

                    Notice.FOrganization = SBASN1Tree.__Global.ASN1ReadString(TElASN1CustomTag.AsSimpleTag(TempTag.GetField(0)).Content, TempTag.GetField(0).TagId);
                    for (int j = 0; j <= TElASN1CustomTag.AsConstrainedTag(TempTag.GetField(1)).Count - 1; j++)
                    {
                        // Non-INTEGER items are skipped; each integer grows FNoticeNumbers by one
                        // and is written to the new last slot, so three integers give a length-3
                        // array in their original order.
                        if (TElASN1CustomTag.AsConstrainedTag(TempTag.GetField(1)).GetField(j).CheckType(secinteger, false))
                        {
                            SBUtils.__Global.SetLength(ref Notice.FNoticeNumbers, (Notice.FNoticeNumbers == null ? 0 : Notice.FNoticeNumbers.Length) + 1);
                            Notice.FNoticeNumbers[((Notice.FNoticeNumbers == null ? 0 : Notice.FNoticeNumbers.Length) - 1)] = SBASN1Tree.__Global.ASN1ReadInteger(TElASN1CustomTag.AsSimpleTag(TElASN1CustomTag.AsConstrainedTag(TempTag.GetField(1)).GetField(j)));
                        }
                    }
                }
            }
            if (i < Tag.Count && !Tag.GetField(i).IsConstrained)
            {
                // The string is decoded according to its own tag, so any primitive tag in this
                // position is taken as text.
                Notice.FExplicitText = SBASN1Tree.__Global.ASN1ReadString(TElASN1CustomTag.AsSimpleTag(Tag.GetField(i)).Content, Tag.GetField(i).TagId);
            }
        }
	}
}
