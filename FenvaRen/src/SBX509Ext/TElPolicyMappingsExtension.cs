/*
 * Defines a policy mapping as a pair of issuer and subject domain policy OIDs, plus an extension
 * that decodes a list of such pairs from DER. TElPolicyMapping keeps its own copies of the OID
 * bytes assigned to it. The extension owns its mapping objects: ClearList, SetCount, Remove and
 * Destroy free each one they drop. SetValue appends each parsed pair by growing Count by one and
 * filling the new slot through the indexer.
 */
using System;
using System.Collections;
using SBUtils;
using SBRDN;
using SBStrUtils;
using SBASN1Tree;
using SBConstants;

namespace SBX509Ext
{
    /// <summary>
    /// Represents a single policy mapping.
    /// </summary>
	[System.Runtime.InteropServices.ComVisible(true)] 
	public class TElPolicyMapping : System.MarshalByRefObject, IDisposable, IElDisposalTarget
	{
		/// <summary>
		/// Raw OID content bytes without tag or length; null until set.
		/// </summary>
		protected internal byte[] FIssuerDomainPolicy;
		protected internal byte[] FSubjectDomainPolicy;
		/// <summary>
		/// Dispose hands this object to the helper instead of releasing the arrays itself.
		/// </summary>
		protected internal TElDisposalHelper FDisposalHelper;

	    /// <summary>
	    /// Copies the input so later changes to the caller's array do not alter the mapping; the
	    /// getters return the stored array itself.
	    /// </summary>
	    protected internal void SetIssuerDomainPolicy(byte[] V)
	    {
    		FIssuerDomainPolicy = SBUtils.__Global.CloneArray(V);
	    }

	    protected internal void SetSubjectDomainPolicy(byte[] V)
	    {
		    FSubjectDomainPolicy = SBUtils.__Global.CloneArray(V);
	    }

	    public TElPolicyMapping() : base()
	    {
		    FDisposalHelper = new TElDisposalHelper();
	    }

	    public virtual void Destroy()
	    {
            // Releases both OID arrays; the disposal helper object is not touched here.
            SBUtils.__Global.ReleaseArrays(ref FIssuerDomainPolicy, ref FSubjectDomainPolicy);
	    }

	    public void Dispose()
	    {
		    FDisposalHelper.DisposeOfMe(this, true);
	    }

        /// <summary>
        /// Accesses issuer OID. 
        /// </summary>
        /// <remarks>Read this property to get issuer OID. Write this property to set issuer OID.</remarks>
	    public byte[] IssuerDomainPolicy
        {
		    get { return FIssuerDomainPolicy; }
		    set { SetIssuerDomainPolicy(value); }
	    }
	    /// <summary>
        /// Accesses subject OID. 
        /// </summary>
        /// <remarks>Read this property to get subject OID. Write this property to set subject OID.</remarks>
	    public byte[] SubjectDomainPolicy
        {
		    get { return FSubjectDomainPolicy; }
		    set { SetSubjectDomainPolicy(value); }
	    }
	}
	
    /// <summary>
    /// Represents X.509 Policy mapping extension.
    /// </summary>
	[System.Runtime.InteropServices.ComVisible(true)] 
	public class TElPolicyMappingsExtension : TElCustomExtension
	{
		/// <summary>
		/// Tag bytes for OBJECT IDENTIFIER and constructed SEQUENCE.
		/// </summary>
		private const byte secoid = 6;
		private const byte secsequence = 48;

		protected internal ArrayList FList;
		
	
	    protected internal void ClearList()
	    {
		    while (FList.Count > 0)
		    {
                // Uses as, so an element of another type yields null rather than a cast exception.
                TElPolicyMapping Policy= (FList[FList.Count - 1] as TElPolicyMapping);
                object __tmpvar_Policy = Policy;
                SBUtils.__Global.FreeAndNil(ref __tmpvar_Policy);
                Policy = (TElPolicyMapping)__tmpvar_Policy;
			    FList.RemoveAt(FList.Count - 1);
		    }
	    }

        protected internal override void Clear()
        {
            ClearList();
        }

	    protected internal int GetCount()
	    {
		    return FList.Count;
	    }

	    protected internal void SetCount(int Value)
	    {
		    // Shrinking removes each trailing entry from the list before freeing it; growing
		    // appends empty mappings whose OIDs are null, for example Count 2 set to 4 adds empty
		    // mappings at indices 2 and 3.
		    if (Value < FList.Count)
		    {
			    while (FList.Count > Value)
			    {
                    TElPolicyMapping Policy= (FList[FList.Count - 1] as TElPolicyMapping);
				    FList.RemoveAt(FList.Count - 1);
                    object __tmpvar_Policy = Policy;
                    SBUtils.__Global.FreeAndNil(ref __tmpvar_Policy);
                    Policy = (TElPolicyMapping)__tmpvar_Policy;
			    }
            }
		    else
		    {
			    while (FList.Count < Value)
			    {
                    FList.Add(new TElPolicyMapping());
			    }
		    }		
	    }

	    protected internal override byte[] GetOID()
	    {
		    return __Global.SB_CERT_OID_POLICY_MAPPINGS;
	    }
	
	    protected internal override void SetOID(byte[] Value)
	    {
	    }
	
	    protected internal override void SetValue(byte[] Value)
	    {
    	    base.SetValue(Value);

            TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
            try
            {

                if (Tag.LoadFromBuffer(Value))
                {
                    // Parsing here is strict: the value must be one top-level SEQUENCE, and every
                    // item in it must be a SEQUENCE of exactly two OIDs, else the
                    // invalid-extension error is raised.
                    if (Tag.Count == 1 && Tag.GetField(0).CheckType(secsequence, true))
                    {
                        for (int i = 0; i <= TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).Count - 1 ; i++)
                        {
                            if (TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(i).CheckType(secsequence, true))
                            {
                                TElASN1ConstrainedTag InnerTag = TElASN1ConstrainedTag.AsConstrainedTag(TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(i));
                                if (InnerTag.Count == 2 && InnerTag.GetField(0).CheckType(secoid, false) && InnerTag.GetField(1).CheckType(secoid, false))
                                {
                                    // Grows the list by one through the Count setter, then fills
                                    // the new last slot; with two existing mappings, i1 is 2 and
                                    // the pair lands at index 2. The setters clone the OID bytes,
                                    // so entries keep no link to the tag tree freed in the finally
                                    // block.
                                    int i1 = Count;
                                    Count = i1 +1;
                                    this[i1].IssuerDomainPolicy = TElASN1CustomTag.AsSimpleTag(InnerTag.GetField(0)).Content;
                                    this[i1].SubjectDomainPolicy = TElASN1CustomTag.AsSimpleTag(InnerTag.GetField(1)).Content;
                                }
                                else
                                    RaiseInvalidExtensionError();
                            }
                            else
                                RaiseInvalidExtensionError();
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

	    /// <summary>
        /// Accesses policy mapping entries. 
	    /// </summary>
	    /// <param name="Index">Index of entry to access.</param>
	    /// <returns>Reference to the policy mapping descriptor.</returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] 
	    public TElPolicyMapping GetPolicies(int Index)
        {
		    // Returns the stored object, so edits through it change the extension; an index
		    // outside 0 to Count-1 throws from ArrayList.
		    return (TElPolicyMapping)FList[Index];
	    }
	
	    public TElPolicyMappingsExtension() : base()
	    {
                
		    FList = new ArrayList();
	    }

	    public override void Destroy()
	    {
		    // Frees every mapping before the list that holds them.
		    ClearList();
            object __tmpvar_FList = FList;
            SBUtils.__Global.FreeAndNil(ref __tmpvar_FList);
            FList = (ArrayList)__tmpvar_FList;

		    base.Destroy();
	    }

	    /// <summary>
	    /// Removes policy mapping entry from the list.
	    /// </summary>
	    /// <param name="Index">Index of entry to remove.</param>
	    public void Remove(int Index)
	    {
            // The mapping is freed before removal; later entries shift down by one and references
            // to the removed one must not be used.
            TElPolicyMapping Policy= (FList[Index] as TElPolicyMapping);
            object __tmpvar_Policy = Policy;
            SBUtils.__Global.FreeAndNil(ref __tmpvar_Policy);
            Policy = (TElPolicyMapping)__tmpvar_Policy;
		    FList.RemoveAt(Index);
	    }
    
        /// <summary>
        /// Gets or sets policy mapping list entry count.
        /// </summary>
        public int Count
	    {
		    get { return GetCount(); }
		    set { SetCount(value); }
	    }

	    /// <summary>
	    /// Accesses policy mapping entry. 
	    /// </summary>
	    /// <param name="Index">The index of entry to access.</param>
	    /// <returns>Reference to the requested policy mapping descriptor.</returns>
	    [System.Runtime.CompilerServices.IndexerName("Policies")]
	    public TElPolicyMapping this[int Index]
	    {
		    get { return GetPolicies(Index); }
	    }
	}
}
