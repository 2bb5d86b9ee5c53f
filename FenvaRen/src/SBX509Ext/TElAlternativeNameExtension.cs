/*
 * Holds an X.509 issuer or subject alternative name extension as a TElGeneralNames collection.
 * SetValue decodes DER bytes into that collection, and GetValue encodes it back when no raw value
 * is cached. A constructor flag picks which of the two OIDs GetOID reports, unless an accepted OID
 * was set explicitly. The extension owns FContent: Clear swaps it for a fresh empty collection and
 * Destroy frees it, so references taken from Content go stale after either call.
 */
using SBUtils;
using SBRDN;
using SBX509;
using SBASN1Tree;

namespace SBX509Ext
{
    /// <summary>
    /// Base class for subject and issuer alternative name extensions.
    /// </summary>
	[System.Runtime.InteropServices.ComVisible(true)] 
	public class TElAlternativeNameExtension : TElCustomExtension
	{
		/// <summary>
		/// DER tag byte of a constructed SEQUENCE (universal tag 16 with the constructed bit set);
		/// the extension value must be exactly one of these.
		/// </summary>
		private const byte secsequence = 48;

		protected internal TElGeneralNames FContent;
		protected internal bool FIssuerAltName;
	
        /// <summary>
        /// Frees the current collection and installs an empty one, so Content stays non-null after
        /// a clear but any previously returned reference must not be used.
        /// </summary>
        protected internal override void Clear()
        {
            object __tmpvar_FContent = FContent;
            SBUtils.__Global.FreeAndNil(ref __tmpvar_FContent);
            FContent = (TElGeneralNames)__tmpvar_FContent;
		    FContent = new TElGeneralNames();
        }

	    protected internal override byte[] GetOID()
	    {
            // An OID stored through SetOID wins and is returned as a copy; otherwise the
            // constructor flag chooses between the issuer and subject alternative name OIDs.
            if (FOID != null && FOID.Length > 0)
		        return SBUtils.__Global.CloneArray(FOID);
            else if (FIssuerAltName)
                return __Global.SB_CERT_OID_ISSUER_ALTERNATIVE_NAME;
            else
			    return __Global.SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME;
	    }

        protected internal override void SetOID(byte[] Value)
        {
		    // Only the two alternative-name OIDs are accepted; any other value is ignored and
		    // leaves the previous OID in place.
		    if(SBUtils.__Global.CompareContent(Value, __Global.SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME) 
				|| SBUtils.__Global.CompareContent(Value, __Global.SB_CERT_OID_ISSUER_ALTERNATIVE_NAME))
			    FOID = SBUtils.__Global.CloneArray(Value);
	    }

        protected internal override void SetValue(byte[] Value)
        {
		    base.SetValue(Value);

            TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
            try
            {

		        if (Tag.LoadFromBuffer(Value))
		        {
			        // The value must decode to exactly one top-level SEQUENCE, whose items are
			        // handed to FContent; a second top-level tag or a non-sequence raises the
			        // invalid-extension error.
			        if (Tag.Count == 1 && Tag.GetField(0).CheckType(secsequence, true))
			            FContent.LoadFromTag(TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)), false);
			        else
				        RaiseInvalidExtensionError();
		        }
		        else
			        RaiseInvalidExtensionError();

            } finally {
            	// Runs even when parsing raises, so the temporary tag tree is freed on every path.
            	object __tmpvar_Tag = Tag;
            	SBUtils.__Global.FreeAndNil(ref __tmpvar_Tag);
            	Tag = (TElASN1ConstrainedTag)__tmpvar_Tag;
            }
	    }

	    protected internal override byte[] GetValue()
	    {
            byte[] Result = null;
		    // Cached raw bytes take precedence over Content, so a value loaded by SetValue is
		    // returned unchanged even if Content was edited afterwards.
		    if (FValue != null && FValue.Length  > 0)
			    Result = SBUtils.__Global.CloneArray(FValue);
		    else
		    {
                TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
                try
                {

		            FContent.SaveToTag(Tag);
		            // Two-pass save: the first call, with an empty buffer and size zero, leaves
		            // the needed size in I; the buffer is sized to it and the second call writes
		            // the encoding.
		            int I = 0;
		            Tag.SaveToBuffer(ref Result, ref I);
		            SBUtils.__Global.SetLength(ref Result, I);
		            Tag.SaveToBuffer(ref Result, ref I);
		            SBUtils.__Global.SetLength(ref Result, I);

                } finally {
                	object __tmpvar_Tag = Tag;
                	SBUtils.__Global.FreeAndNil(ref __tmpvar_Tag);
                	Tag = (TElASN1ConstrainedTag)__tmpvar_Tag;
                }
            }
		    return Result;
        }
    	
	    public TElAlternativeNameExtension(bool IssuerAltName) : base()
	    {
		    FContent = new TElGeneralNames();
		    FIssuerAltName = IssuerAltName;
	    }

	    public override void Destroy()
	    {
		    object __tmpvar_FContent = FContent;
            SBUtils.__Global.FreeAndNil(ref __tmpvar_FContent);
            FContent = (TElGeneralNames)__tmpvar_FContent;

		    base.Destroy();
	    }

	    /// <summary>
        /// Contains the content of the extension.
	    /// </summary>
	    /// <remarks>Modify this property to set the content of the extension. </remarks>
	    public TElGeneralNames Content
        {
		    get { return FContent; }
	    }
	}
}
