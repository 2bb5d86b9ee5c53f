/*
 * Models the extensions section of an X.509 certificate revocation list. One class encodes the
 * Issuing Distribution Point extension value as DER. A container class holds five recognized CRL
 * extensions as dedicated objects, plus a list of any other extensions. Reading goes through
 * LoadFromTag, which walks a [0]-wrapped SEQUENCE of extension entries and passes each OID,
 * critical flag and value to AddExtension; that method sends recognized OIDs to a fresh dedicated
 * object and sets its bit in the Included mask, and appends the rest to the list. Writing goes
 * through SaveToTag, which emits the recognized extensions whose bit is set, then every listed
 * one; Assign copies by saving the source and loading the result.
 */
using System;
using System.Collections;

using WORD = System.UInt16;

    #region SBCRL

    namespace SBCRL {
/// <summary>
/// Declares IssuingDistributionPoint extension.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
	public class TElIssuingDistributionPointCRLExtension : SBX509Ext.TElCustomExtension
	{

    /// <summary>
    /// Names for the distributionPoint field. GetValue writes them only when the list holds at
    /// least one name. Created in the constructor and owned by this object.
    /// </summary>
    protected internal SBX509Ext.TElGeneralNames FDistributionPoint;
    
    /// <summary>
    /// Reason bits in the caller's own layout. GetValue remaps them into the encoded bit order, and
    /// only when FReasonFlagsIncluded is true.
    /// </summary>
    protected internal int FReasonFlags;
    
    protected internal bool FOnlyContainsUserCerts;
    
    protected internal bool FOnlyContainsCACerts;
    
    protected internal bool FOnlyContainsAttributeCerts;
    
    protected internal bool FIndirectCRL;
    
    /// <summary>
    /// Gates the encoding of FReasonFlags, so a zero FReasonFlags is still written when this is
    /// true.
    /// </summary>
    protected internal bool FReasonFlagsIncluded;
    
	/// <summary>
	/// Resets to the state that GetValue encodes as an empty SEQUENCE. The names list is emptied
	/// rather than replaced, so the object returned by DistributionPoint is still the one in use.
	/// </summary>
	protected internal override void  Clear()
	  {
	      this.FDistributionPoint.Clear();
	      this.FReasonFlags = 0;
	      this.FOnlyContainsUserCerts = false;
	      this.FOnlyContainsCACerts = false;
	      this.FOnlyContainsAttributeCerts = false;
	      this.FIndirectCRL = false;
	      this.FReasonFlagsIncluded = false;
	  }
	  
	protected internal override byte[] GetOID()
	{
		return (byte[])__Global.SB_OID_EXT_ISSUINGDISTRIBUTIONPOINT;
	}

	/// <summary>
	/// The OID is fixed by GetOID, so any value assigned here is discarded.
	/// </summary>
	protected internal override void  SetOID(byte[] Value)
	{
	}

	/// <summary>
	/// Builds the DER SEQUENCE field by field in RFC 5280 IssuingDistributionPoint order: [0]
	/// distribution point, [1] user certs, [2] CA certs, [3] reasons, [4] indirect CRL, [5]
	/// attribute certs. Each boolean is written only when true, because the absent field defaults
	/// to false. A default instance therefore yields an empty SEQUENCE.
	/// </summary>
	protected internal override byte[] GetValue()
	{
		SBASN1Tree.TElASN1ConstrainedTag template = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
		byte[] buffer = null;
		try
		{
			template.TagId = 0x30;
			
      SBASN1Tree.TElASN1ConstrainedTag DistPoint;
			if (this.FDistributionPoint.Count > 0)
			{
        // The outer [0] is the distributionPoint field. The child added next becomes the fullName
        // [0] that holds the general names.
        DistPoint = (SBASN1Tree.TElASN1ConstrainedTag)(template.GetField(template.AddField(true)));
				DistPoint.TagId = 0xA0;
        DistPoint = (SBASN1Tree.TElASN1ConstrainedTag)DistPoint.GetField(DistPoint.AddField(true));
        this.FDistributionPoint.SaveToTag((SBASN1Tree.TElASN1ConstrainedTag)(DistPoint));
				// Set after SaveToTag so that it replaces whatever tag id that call assigned,
				// which gives implicit [0] tagging of the names.
				DistPoint.TagId = 0xA0;
			}
			
      SBASN1Tree.TElASN1SimpleTag tag;
			if (this.FOnlyContainsUserCerts)
			{
        tag = (SBASN1Tree.TElASN1SimpleTag)(template.GetField(template.AddField(false)));
				// The BOOLEAN is encoded first, and its universal tag is then swapped for context
				// tag [1], giving implicit tagging. The [2], [4] and [5] fields below follow the
				// same pattern.
				SBASN1Tree.__Global.ASN1WriteBoolean(tag, true);
				tag.TagId = 0x81;
			}
			
			if (this.FOnlyContainsCACerts)
			{
        tag = (SBASN1Tree.TElASN1SimpleTag)(template.GetField(template.AddField(false)));
				SBASN1Tree.__Global.ASN1WriteBoolean(tag, true);
				tag.TagId = 0x82;
			}
			
			if (this.FReasonFlagsIncluded)
			{
				tag = (SBASN1Tree.TElASN1SimpleTag)(template.GetField(template.AddField(false)));
				
				// Bits 1 and 128 through 1024 keep their position, while bits 2 to 64 are mirrored
				// (2→64, 4→32, 8→16, 16→8, 32→4, 64→2). Any other bits of FReasonFlags are
				// dropped. For example, FReasonFlags = 6 (2|4) gives flags = 96.
				WORD flags = 0;
				if ((1024 & this.FReasonFlags) == 1024)
					flags = (WORD)(flags | 1024);
				if ((512 & this.FReasonFlags) == 512)
					flags = (WORD)(flags | 512);
				if ((256 & this.FReasonFlags) == 256)
					flags = (WORD)(flags | 256);
				if ((128 & this.FReasonFlags) == 128)
					flags = (WORD)(flags | 128);
				if ((1 & this.FReasonFlags) == 1)
					flags = (WORD)(flags | 1);
				if ((2 & this.FReasonFlags) == 2)
					flags = (WORD)(flags | 64);
				if ((4 & this.FReasonFlags) == 4)
					flags = (WORD)(flags | 32);
				if ((8 & this.FReasonFlags) == 8)
					flags = (WORD)(flags | 16);
				if ((16 & this.FReasonFlags) == 16)
					flags = (WORD)(flags | 8);
				if ((32 & this.FReasonFlags) == 32)
					flags = (WORD)(flags | 4);
				if ((64 & this.FReasonFlags) == 64)
					flags = (WORD)(flags | 2);
				
				byte[] tmp;
				// Values above 255 need both bytes, written big-endian; otherwise a single byte is
				// used. For example, flags = 96 gives one byte, and flags = 1024 gives the two
				// bytes 0x04 0x00.
				if (flags > 255)
					tmp = SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromWordBE(flags));
				else
					tmp = SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromByte((byte)flags));
				// The first byte of the encoded BIT STRING is its tag, and overwriting it with
				// 0x83 makes it the implicit [3] field. WriteHeader is turned off because tmp
				// already carries its own tag and length.
				tmp[0] = 0x83;
				tag.WriteHeader = false;
				tag.Content = tmp;
				SBUtils.__Global.ReleaseArray( ref tmp);
			}
			
			if (this.FIndirectCRL)
			{
				tag = (SBASN1Tree.TElASN1SimpleTag)(template.GetField(template.AddField(false)));
				SBASN1Tree.__Global.ASN1WriteBoolean(tag, true);
				tag.TagId = 0x84;
			}
			
			if (this.FOnlyContainsAttributeCerts)
			{
				tag = (SBASN1Tree.TElASN1SimpleTag)(template.GetField(template.AddField(false)));
				SBASN1Tree.__Global.ASN1WriteBoolean(tag, true);
				tag.TagId = 0x85;
			}
			
			int offset = 0;
			
			template.SaveToBuffer(ref buffer, ref offset);
			SBUtils.__Global.SetLength(ref buffer, offset);
      template.SaveToBuffer(ref buffer, ref offset);
      SBUtils.__Global.SetLength(ref buffer, offset);
		}
		
		finally
		{
		  // Runs even if encoding throws, so the temporary tree is released either way. On an
		  // exception the method propagates it instead of returning a buffer.
		  object TempObjectTemplate = template;
			SBUtils.__Global.FreeAndNil(ref TempObjectTemplate);
			template = ((SBASN1Tree.TElASN1ConstrainedTag)(TempObjectTemplate));
		}
		
		return buffer;
	}
    
    /// <summary>
    /// Only the names list needs creating. The other fields start at their type defaults, which
    /// match what Clear sets.
    /// </summary>
    public TElIssuingDistributionPointCRLExtension() : base()
	{
		this.FDistributionPoint = new SBX509Ext.TElGeneralNames();
		this.FReasonFlagsIncluded = false;
	}
    
    /// <summary>
    /// Frees the owned names list before the base teardown.
    /// </summary>
    public override void Destroy()
	{
		object TempObject = this.FDistributionPoint;
		SBUtils.__Global.FreeAndNil(ref  TempObject);
		this.FDistributionPoint = ((SBX509Ext.TElGeneralNames)(TempObject));
		base.Destroy();
	}
    
    /// <summary>
    /// Indicates distribution point.
    /// </summary>
    public SBX509Ext.TElGeneralNames DistributionPoint
    {
    	// Read-only: the list is owned here and is edited in place.
    	get
    	{
    		return this.FDistributionPoint;
    	}
    }
    
    /// <summary>
    /// Indicates reasons to be covered by CRL.
    /// </summary>
    public int OnlySomeReasons
    {
    	// Returns the raw value in the caller's bit layout. It is not validated here and has no
    	// effect on encoding unless ReasonFlagsIncluded is true.
    	get
    	{
    		return this.FReasonFlags;
    	}
    	set
    	{
    		this.FReasonFlags = value;
    	}
    }
    
    /// <summary>
    /// Indicates that CRL covers user certificates only.
    /// </summary>
    public bool OnlyContainsUserCerts
    {
    	get
    	{
    		return this.FOnlyContainsUserCerts;
    	}
    	set
    	{
    		this.FOnlyContainsUserCerts = value;
    	}
    }
    
    /// <summary>
    /// Indicates that CRL covers CA certificates only.
    /// </summary>
    public bool OnlyContainsCACerts
    {
    	get
    	{
    		return this.FOnlyContainsCACerts;
    	}
    	set
    	{
    		this.FOnlyContainsCACerts = value;
    	}
    }
    
    /// <summary>
    /// Indicates that CRL covers attribute certificates only.
    /// </summary>
    public bool OnlyContainsAttributeCerts
    {
    	get
    	{
    		return this.FOnlyContainsAttributeCerts;
    	}
    	set
    	{
    		this.FOnlyContainsAttributeCerts = value;
    	}
    }
    
    /// <summary>
    /// Indicates whether CRL is indirect.
    /// </summary>
    public bool IndirectCRL
    {
    	get
    	{
    		return this.FIndirectCRL;
    	}
    	set
    	{
    		this.FIndirectCRL = value;
    	}
    }
    
    /// <summary>
    /// Indicates whether extension has ReasonFlags field.
    /// </summary>
    public bool ReasonFlagsIncluded
    {
    	get
    	{
    		return this.FReasonFlagsIncluded;
    	}
    	set
    	{
    		this.FReasonFlagsIncluded = value;
    	}
    }

  }

}

namespace SBCRL { 
/// <summary>
/// Wraps CRL Extension list.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
	public class TElCRLExtensions : SBUtils.TSBDisposableBase
	{

    /// <summary>
    /// Created in the constructor and replaced by AddExtension whenever its OID is loaded. It is
    /// saved only while bit 1 of FIncluded is set; the four fields below follow the same scheme
    /// with bits 2, 4, 8 and 16.
    /// </summary>
    internal TElAuthorityKeyIdentifierCRLExtension FAuthorityKeyIdentifier;
    
    internal SBX509Ext.TElAlternativeNameExtension FIssuerAlternativeName;
    
    internal TElCRLNumberCRLExtension FCRLNumber;
    
    internal TElDeltaCRLIndicatorCRLExtension FDeltaCRLIndicator;
    
    internal TElIssuingDistributionPointCRLExtension FDistributionPoint;

    /// <summary>
    /// Unrecognized extensions in load order. Each element is a TElCustomExtension owned by this
    /// object and freed by ClearList or SetOtherCount.
    /// </summary>
    internal ArrayList FOtherExtensions;
    
    /// <summary>
    /// Bit mask of recognized extensions to save: 1 authority key identifier, 2 issuer alternative
    /// name, 4 CRL number, 8 delta CRL indicator, 16 issuing distribution point. AddExtension only
    /// sets bits; besides it, only Assign and the Included setter change the mask.
    /// </summary>
    internal int FIncluded;
    
    internal bool FSaveDefaultASN1Tags;
    
	/// <summary>
	/// Frees each listed extension before emptying the list, so the objects are released and not
	/// just dropped. The loop visits indexes 0 to Count-1 and is skipped when the list is empty.
	/// </summary>
	internal void  ClearList()
	{
		int FOR_LIMIT = this.FOtherExtensions.Count - 1;
		int FOR_VAR = 0;
		if (FOR_VAR <= FOR_LIMIT)
		{
			FOR_LIMIT++;
			
			do
			{
				(FOtherExtensions[FOR_VAR] as SBX509Ext.TElCustomExtension).Free();
				FOR_VAR++;
			}
			while (FOR_VAR != FOR_LIMIT);
		}
		
		this.FOtherExtensions.Clear();
	}
	
	/// <summary>
	/// Expects Tag to be a [0] wrapper (0xA0) holding exactly one SEQUENCE of extensions, and
	/// returns 0x2201 at the first malformed entry. Entries before that point have already been
	/// added, so a failure can leave a partial load. An empty SEQUENCE returns 0 and adds nothing.
	/// </summary>
	internal int LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
	{
		byte[] oid;
		byte[] strVal;
		SBASN1Tree.TElASN1ConstrainedTag tmp;
		
		int result = 0x2201;
		
		if (Tag.TagId != 0xA0)
			return result;
		
		if (Tag.Count != 1)
			return result;
		
		Tag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0));

		// And loading extension values
		int FOR_LIMIT = Tag.Count - 1;
		int FOR_VAR = 0;
		if (FOR_VAR <= FOR_LIMIT)
		{
			FOR_LIMIT++;
			
			do
			{
        if ((!(Tag.GetField(FOR_VAR).IsConstrained) || 
					(Tag.GetField(FOR_VAR).TagId != 0x30)))         // Core part of every extension.
				
					return result;
				
        tmp = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(FOR_VAR));
				if (tmp.Count < 2)
					return result;
				
				if ((tmp.GetField(0).IsConstrained || (tmp.GetField(0).TagId != 0x06)))
					return result;
				
        oid = ((SBASN1Tree.TElASN1SimpleTag)(tmp.GetField(0))).Content;
				
				bool isCrit;
				int ValueTagNumber;
				// Three fields mean OID, BOOLEAN critical, then OCTET STRING value. Any other
				// count takes the no-critical path, so field 1 must be the OCTET STRING and any
				// later fields are not read.
				if (tmp.Count == 3)
				{
					if (tmp.GetField(1).IsConstrained || (tmp.GetField(1).TagId != 0x01))
						return result;
					
					byte[] tmpArr = ((SBASN1Tree.TElASN1SimpleTag)(tmp.GetField(1))).Content;
					// An empty BOOLEAN reads as false; otherwise any nonzero first byte counts as
					// true.
					isCrit = (((tmpArr != null) ? ((System.Array)tmpArr).Length : 0) != 0) && (((SBASN1Tree.TElASN1SimpleTag)(tmp.GetField(1))).Content[0] != 0);
					ValueTagNumber = 2;
				}
				else
				{
					isCrit = false;
					ValueTagNumber = 1;
				}
				
				if (tmp.GetField(ValueTagNumber).IsConstrained || (tmp.GetField(ValueTagNumber).TagId != 0x04))
					return result;
				
        strVal = ((SBASN1Tree.TElASN1SimpleTag)(tmp.GetField(ValueTagNumber))).Content;
				
				// Extension is added
				this.AddExtension(oid, isCrit, strVal);
				
				FOR_VAR++;
			}
			while (FOR_VAR != FOR_LIMIT);
		}
		
		return 0;
	}
	
	/// <summary>
	/// Writes a bare SEQUENCE without the [0] wrapper that LoadFromTag requires, so callers add the
	/// wrapper themselves, as Assign does. Recognized extensions come first, in bit order, followed
	/// by the others in list order. This object's SaveDefaultASN1Tags is copied onto each extension
	/// before it saves.
	/// </summary>
	internal void  SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
	{
		Tag.TagId = 0x30;

    SBASN1Tree.TElASN1ConstrainedTag tmp;
		// Building core part of the every extension.
		// It is equal for all type of extensions.
		if (((1) & (this.FIncluded)) == 1)
		{
			tmp = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			this.FAuthorityKeyIdentifier.SaveDefaultASN1Tags = this.FSaveDefaultASN1Tags;
			this.FAuthorityKeyIdentifier.SaveToTag(tmp);
		}
		
		if (((2) & (this.FIncluded)) == 2)
		{
			tmp = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			// The alternative-name object is given the issuer alternative name OID before each
			// save, so whatever OID it held is replaced.
			this.FIssuerAlternativeName.OID = (byte[])__Global.SB_OID_EXT_ISSUERALTERNATIVENAME;
			this.FIssuerAlternativeName.SaveDefaultASN1Tags = this.FSaveDefaultASN1Tags;
			this.FIssuerAlternativeName.SaveToTag(tmp);
		}
		
		if (((4) & (this.FIncluded)) == 4)
		{
			tmp = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			this.FCRLNumber.SaveDefaultASN1Tags = this.FSaveDefaultASN1Tags;
			this.FCRLNumber.SaveToTag(tmp);
		}
		
		if (((8) & (this.FIncluded)) == 8)
		{
			tmp = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			this.FDeltaCRLIndicator.SaveDefaultASN1Tags = this.FSaveDefaultASN1Tags;
			this.FDeltaCRLIndicator.SaveToTag(tmp);
		}
		
		if (((16) & (this.FIncluded)) == 16)
		{
			tmp = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			this.FDistributionPoint.SaveDefaultASN1Tags = this.FSaveDefaultASN1Tags;
			this.FDistributionPoint.SaveToTag(tmp);
		}
		
		// OtherCount and the indexer read the same list as FOtherExtensions.
		int FOR_LIMIT = this.OtherCount - 1;
		int FOR_VAR = 0;
		if (FOR_VAR <= FOR_LIMIT)
		{
			FOR_LIMIT++;
			
			do
			{
				tmp = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				this[FOR_VAR].SaveDefaultASN1Tags = this.FSaveDefaultASN1Tags;
				this[FOR_VAR].SaveToTag(tmp);
				FOR_VAR++;
			}
			while (FOR_VAR != FOR_LIMIT);
		}
		
	}
	
	/// <summary>
	/// For a recognized OID, frees the current dedicated object, puts a new one in its place and
	/// sets its FIncluded bit; any other OID is appended as a generic extension. Loading a
	/// recognized OID twice therefore keeps only the last one, while repeated unknown OIDs are all
	/// kept. A reference taken earlier from the matching property no longer points at the stored
	/// object. Always returns 0.
	/// </summary>
	internal int AddExtension(byte[] OID, bool Critical, byte[] Value)
	{
		SBX509Ext.TElCustomExtension Result;
		
		object TempObject;
		if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_AUTHORITYKEYIDENTIFIER))
		{
			TempObject = this.FAuthorityKeyIdentifier;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			this.FAuthorityKeyIdentifier = ((TElAuthorityKeyIdentifierCRLExtension)(TempObject));
			this.FAuthorityKeyIdentifier = new TElAuthorityKeyIdentifierCRLExtension();
			this.FIncluded |= 1;
			Result = this.FAuthorityKeyIdentifier;
		}
		else if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_ISSUERALTERNATIVENAME))
		{
			TempObject = this.FIssuerAlternativeName;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			this.FIssuerAlternativeName = ((SBX509Ext.TElAlternativeNameExtension)(TempObject));
			this.FIssuerAlternativeName = new SBX509Ext.TElAlternativeNameExtension(true);
			this.FIncluded |= 2;
			Result = this.FIssuerAlternativeName;
		}
		else if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_CRLNUMBER))
		{
			TempObject = this.FCRLNumber;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			this.FCRLNumber = ((TElCRLNumberCRLExtension)(TempObject));
			this.FCRLNumber = new TElCRLNumberCRLExtension();
			this.FIncluded |= 4;
			Result = this.FCRLNumber;
		}
		else if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_DELTACRLINDICATOR))
		{
			TempObject = this.FDeltaCRLIndicator;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			this.FDeltaCRLIndicator = ((TElDeltaCRLIndicatorCRLExtension)(TempObject));
			this.FDeltaCRLIndicator = new TElDeltaCRLIndicatorCRLExtension();
			this.FIncluded |= 8;
			Result = this.FDeltaCRLIndicator;
		}
		else if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_ISSUINGDISTRIBUTIONPOINT))
		{
			TempObject = this.FDistributionPoint;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			this.FDistributionPoint = ((TElIssuingDistributionPointCRLExtension)(TempObject));
			this.FDistributionPoint = new TElIssuingDistributionPointCRLExtension();
			this.FIncluded |= 16;
			Result = this.FDistributionPoint;
		}
		else
		{
			Result = new SBX509Ext.TElCustomExtension();
			this.FOtherExtensions.Add(Result);
		}
		
		Result.Critical = Critical;
		Result.Value = SBUtils.__Global.CloneArray(Value);
		Result.OID = SBUtils.__Global.CloneArray(OID);
		return 0;
	}
	
	internal int GetOtherCount()
	{
		return this.FOtherExtensions.Count;
	}
	
	/// <summary>
	/// Grows the list with empty generic extensions, or shrinks it by freeing and removing the
	/// tail. For example, going from 5 items to Value = 2 frees indexes 2, 3 and 4 and then removes
	/// those 3 entries. A Value equal to the count changes nothing.
	/// </summary>
	internal void  SetOtherCount(int Value)
	{
		while (this.FOtherExtensions.Count < Value)
			this.FOtherExtensions.Add(new SBX509Ext.TElCustomExtension());
		
		if (this.FOtherExtensions.Count > Value)
		{
			// Destroying rest of object.
			int FOR_LIMIT = this.FOtherExtensions.Count - 1;
			int FOR_VAR = Value;
			if (FOR_VAR <= FOR_LIMIT)
			{
				FOR_LIMIT++;
				
				do
				{
					(FOtherExtensions[FOR_VAR] as SBX509Ext.TElCustomExtension).Free();
					FOR_VAR++;
				}
				while (FOR_VAR != FOR_LIMIT);
			}
			
			this.FOtherExtensions.RemoveRange(Value, this.FOtherExtensions.Count - Value);
		}
	}

	/// <summary>
	/// Hidden from editor completion; the indexer is the public route to the same list. An index
	/// outside 0 to OtherCount-1 throws from ArrayList.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public SBX509Ext.TElCustomExtension GetOther(int Index)
	{
		return FOtherExtensions[Index] as SBX509Ext.TElCustomExtension;
	}
    
    /// <summary>
    /// All five recognized objects exist from the start, and AddExtension only swaps them for new
    /// ones, so their properties stay non-null until Destroy. FIncluded starts at zero, so none of
    /// them is saved until its bit is set.
    /// </summary>
    public TElCRLExtensions() : base()
	{
		this.FOtherExtensions = new ArrayList();
		this.FIssuerAlternativeName = new SBX509Ext.TElAlternativeNameExtension(true);
		this.FAuthorityKeyIdentifier = new TElAuthorityKeyIdentifierCRLExtension();
		this.FCRLNumber = new TElCRLNumberCRLExtension();
		this.FDeltaCRLIndicator = new TElDeltaCRLIndicatorCRLExtension();
		this.FDistributionPoint = new TElIssuingDistributionPointCRLExtension();
		this.FSaveDefaultASN1Tags = false;
	}
	
	/// <summary>
	/// Frees the listed extensions first, then each dedicated extension, then the list itself,
	/// before the base teardown.
	/// </summary>
	public override void  Destroy()
	{
		TElCRLExtensions that = this;
		that.ClearList();
		object TempObject = this.FIssuerAlternativeName;
		SBUtils.__Global.FreeAndNil(ref  TempObject);
		this.FIssuerAlternativeName = ((SBX509Ext.TElAlternativeNameExtension)(TempObject));
		TempObject = this.FAuthorityKeyIdentifier;
		SBUtils.__Global.FreeAndNil(ref  TempObject);
		this.FAuthorityKeyIdentifier = ((TElAuthorityKeyIdentifierCRLExtension)(TempObject));
		TempObject = this.FCRLNumber;
		SBUtils.__Global.FreeAndNil(ref  TempObject);
		this.FCRLNumber = ((TElCRLNumberCRLExtension)(TempObject));
		TempObject = this.FDistributionPoint;
		SBUtils.__Global.FreeAndNil(ref  TempObject);
		this.FDistributionPoint = ((TElIssuingDistributionPointCRLExtension)(TempObject));
		TempObject = this.FDeltaCRLIndicator;
		SBUtils.__Global.FreeAndNil(ref  TempObject);
		this.FDeltaCRLIndicator = ((TElDeltaCRLIndicatorCRLExtension)(TempObject));
		TempObject = this.FOtherExtensions;
		SBUtils.__Global.FreeAndNil(ref  TempObject);
		this.FOtherExtensions = ((ArrayList)(TempObject));
		base.Destroy();
	}
	
	public void  Assign(TElCRLExtensions Source)
	{
		TElCRLExtensions that = this;
		if (Source != null)
		{
      SBASN1Tree.TElASN1ConstrainedTag template = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
        // Source writes a 0x30 sequence, which is wrapped in the single-child 0xA0 tag that
        // LoadFromTag expects.
        template.TagId = 0xA0;
        Source.SaveToTag((SBASN1Tree.TElASN1ConstrainedTag)(template.GetField(template.AddField(true))));
        // LoadFromTag adds to the current state, so the other extensions and the Included bits
        // are cleared first.
        that.ClearList();
        that.FIncluded = 0;
        // Recognized extensions absent from Source keep their current objects but are left out of
        // later saves, because their bits are now clear. Source's own SaveDefaultASN1Tags setting
        // governs the encoding that is read back here.
        that.LoadFromTag(template);
			}
			finally
			{
        object TempObject = template;
				SBUtils.__Global.FreeAndNil(ref TempObject);
        template = ((SBASN1Tree.TElASN1ConstrainedTag)(TempObject));
			}
		}
	}
    
    /// <summary>
    /// Points on the Authority Key Identifier extension.
    /// </summary>
    public TElAuthorityKeyIdentifierCRLExtension AuthorityKeyIdentifier
    {
    	get
    	{
    		return this.FAuthorityKeyIdentifier;
    	}
    }
    
    /// <summary>
    /// Points on the Issuer Alternative Name extension.
    /// </summary>
    public SBX509Ext.TElAlternativeNameExtension IssuerAlternativeName
    {
    	get
    	{
    		return this.FIssuerAlternativeName;
    	}
    }
    
    /// <summary>
    /// Points on the CRL Number extension.
    /// </summary>
    public TElCRLNumberCRLExtension CRLNumber
    {
    	get
    	{
    		return this.FCRLNumber;
    	}
    }
    
    /// <summary>
    /// Points on the Delta CRL Indicator extension.
    /// </summary>
    public TElDeltaCRLIndicatorCRLExtension DeltaCRLIndicator
    {
    	get
    	{
    		return this.FDeltaCRLIndicator;
    	}
    }
    
    /// <summary>
    /// Points on the Issuing Distribution Point extension.
    /// </summary>
    public TElIssuingDistributionPointCRLExtension IssuingDistributionPoint
    {
    	get
    	{
    		return this.FDistributionPoint;
    	}
    }
    
    /// <summary>
    /// Contains list of remained extensions (excluding listed above).
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("OtherExtensions")]
    public SBX509Ext.TElCustomExtension this[int Index]
    {
    	// IndexerName makes this indexer appear as OtherExtensions to languages that expose it as
    	// a named property.
    	get
    	{
    		TElCRLExtensions that = this;
    		return that.GetOther(Index);
    	}
    }
    
    /// <summary>
    /// Returns a numer of extensions (excluding listed above).
    /// </summary>
    public int OtherCount
    {
    	get
    	{
    		TElCRLExtensions that = this;
    		return that.GetOtherCount();
    	}
    	// Resizes the list through SetOtherCount, which frees any trimmed entries.
    	set
    	{
    		TElCRLExtensions that = this;
    		that.SetOtherCount(value);
    	}
    }
    
    /// <summary>
    /// Contains flags of included extensions.
    /// </summary>
    public int Included
    {
    	get
    	{
    		return this.FIncluded;
    	}
    	// Stores the mask as given. Setting a bit makes SaveToTag emit that extension even if
    	// nothing was loaded for it, and clearing a bit omits it without freeing the object.
    	set
    	{
    		this.FIncluded = value;
    	}
    }
    
    /// <summary>
    /// Passed to every extension before it is saved.
    /// </summary>
    public bool SaveDefaultASN1Tags
    {
    	get
    	{
    		return this.FSaveDefaultASN1Tags;
    	}
    	// Copied onto every extension inside SaveToTag, so a change takes effect at the next save.
    	set
    	{
    		this.FSaveDefaultASN1Tags = value;
    	}
    }

  }

}
    #endregion
