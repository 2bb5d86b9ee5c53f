/*
 * Reads and writes a CMC PKIData structure as an ASN.1 tree made of four sequences: controls,
 * tagged requests, tagged content infos and other messages. TElPKIData.LoadFromBuffer checks the
 * outer layout and hands each child tag to the LoadFromTag of TElTaggedAttribute,
 * TElTaggedRequest, TElTaggedContentInfo or TElOtherMsg. SaveToBuffer builds a new tree in the
 * same order, calling each element's SaveToTag. The lists own their elements, and Destroy frees
 * them. The CRMF message, content and message value are not parsed; they are kept as the raw
 * encoded bytes of the sub-tag and written back verbatim.
 */
using System;
using System.Collections;
using SBASN1Tree;
using SBConstants;
using SBTypes;
using SBRDN;
using SBX509;
using SBUtils;
using SBPKCS10;
using SBStrUtils;


namespace SBCMC
{
/// <summary>
/// Holds a CMC tagged request: a PKCS #10 request, a CRMF message
/// or an externally defined certification request.
/// </summary>
[System.Runtime.InteropServices.ComVisibleAttribute(true)]
public class TElTaggedRequest : TSBDisposableBase
{
    /// <summary>
    /// Set for the PKCS #10 ([0]) form; when non-null it takes priority over the other two forms in
    /// both GetType and SaveToTag.
    /// </summary>
    private TElTaggedCertificationRequest FTaggedCertificationRequest;
    /// <summary>
    /// Holds the complete encoding of the [1] tag, header included, as captured by LoadFromTag;
    /// starts as an empty array, which counts as "not set".
    /// </summary>
    private byte[] FCertReqMsg;
    /// <summary>
    /// Set for the externally defined ([2]) form; checked last, after the other two forms.
    /// </summary>
    private TElExternallyDefinedCertificationRequest FExternallyDefinedCertificationRequest;
    // getters and setters
    TSBTaggedRequestType GetType()
    {
        // Picks the form by checking fields in a fixed order (PKCS #10, then CRMF, then external),
        // and the first one present wins. For example, if both TaggedCertificationRequest and
        // CertReqMsg are set, the result is trtPKCS10 and the CRMF bytes are ignored.
        TElTaggedRequest _this = this;

        TSBTaggedRequestType result;

        //check for contained data
        if (FTaggedCertificationRequest != null)
            result = TSBTaggedRequestType.trtPKCS10;
        else
        {
            // CRMF counts only when the array is non-null and non-empty, so the empty array set by
            // the constructor yields no CRMF type.
            if (FCertReqMsg != null &&
            FCertReqMsg.Length > 0)
                result = TSBTaggedRequestType.trtCRMF;
            else
            {
                if (_this.ExternallyDefinedCertificationRequest != null)
                    result = TSBTaggedRequestType.trtExternal;
                else
                    result = TSBTaggedRequestType.trtUnknown;
            }
        }

        return result;
    }

    TElTaggedCertificationRequest GetTaggedCertificationRequest()
    {
        return FTaggedCertificationRequest;
    }

    /// <summary>
    /// Stores the caller's object reference as is; Destroy later frees whatever object is held
    /// here, so the instance takes ownership of it.
    /// </summary>
    void SetTaggedCertificationRequest(TElTaggedCertificationRequest Value)
    {
        FTaggedCertificationRequest = Value;
    }

    byte[] GetCertReqMsg()
    {
        return FCertReqMsg;
    }

    void SetCertReqMsg(byte[] Value)
    {
        // Stores the result of CloneArray rather than the caller's array reference.
        FCertReqMsg = SBUtils.__Global.CloneArray(Value);
    }

    TElExternallyDefinedCertificationRequest GetExternallyDefinedCertificationRequest()
    {
        return FExternallyDefinedCertificationRequest;
    }

    void SetExternallyDefinedCertificationRequest(TElExternallyDefinedCertificationRequest Value)
    {
        FExternallyDefinedCertificationRequest = Value;
    }

    // protected
    protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
    {
        // Selects the form by context-specific constructed tag: 0xA0 is [0] (PKCS #10), 0xA1 is
        // [1] (CRMF) and 0xA2 is [2] (external); any other tag is rejected.
        if (Tag.CheckType(0xA0, true))
        {
            FTaggedCertificationRequest = new TElTaggedCertificationRequest();
            FTaggedCertificationRequest.LoadFromTag(Tag);
        }
        else if (Tag.CheckType(0xA1, true))
        {
            // Two passes: the first SaveToBuffer call on an empty buffer with tagLen 0 is used to
            // learn the needed size in tagLen, then the buffer is grown to that size.
            SBUtils.__Global.SetLength(ref FCertReqMsg, 0);
            int tagLen = 0;
            Tag.SaveToBuffer(ref FCertReqMsg, 0, ref tagLen);
            SBUtils.__Global.SetLength(ref FCertReqMsg, tagLen);
            // The second pass writes the encoding for real, and the final SetLength trims the
            // array to the length actually written.
            Tag.SaveToBuffer(ref FCertReqMsg, 0, ref tagLen);
            SBUtils.__Global.SetLength(ref FCertReqMsg, tagLen);
        }
        else if (Tag.CheckType(0xA2, true))
        {
            FExternallyDefinedCertificationRequest = new TElExternallyDefinedCertificationRequest();
            FExternallyDefinedCertificationRequest.LoadFromTag(Tag);
        }
        else
            throw new EElCertificateRequestError("Invalid full PKI request data");
    }

    /// <summary>
    /// Writes whichever form is set, in the same priority order as GetType, and throws when none is
    /// set.
    /// </summary>
    protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
    {
        if (FTaggedCertificationRequest != null)
            FTaggedCertificationRequest.SaveToTag(Tag);
        else
        {
            if (FCertReqMsg != null &&
            FCertReqMsg.Length > 0)
            {
                // Loads the stored CRMF bytes back into Tag, then sets its id to 0xA1 so the [1]
                // marker is used even if bytes assigned through CertReqMsg carried another tag.
                if (!Tag.LoadFromBuffer(
                FCertReqMsg, 0, FCertReqMsg == null ? 0 : FCertReqMsg.Length))
                    throw new EElCertificateRequestError("Wrong parameters set");
                Tag.TagId = 0xA1;
            }
            else
            {
                if (FExternallyDefinedCertificationRequest != null)
                    FExternallyDefinedCertificationRequest.SaveToTag(Tag);
                else
                    throw new EElCertificateRequestError("Wrong parameters set");
            }
        }
    }

    // public

    /// <summary>
    /// Constructs an instance of TElTaggedRequest.
    /// </summary>
    public TElTaggedRequest()
    {
        FTaggedCertificationRequest = null;
        // The empty array, together with the two null fields, makes RequestType start as
        // trtUnknown.
        FCertReqMsg = SBUtils.__Global.EmptyArray();
        FExternallyDefinedCertificationRequest = null;
    }

    /// <summary>
    /// Destroys an instance of TElTaggedRequest.
    /// </summary>
    public override void Destroy()
    {
        // Each owned sub-object goes through an object temporary because FreeAndNil takes an
        // object by reference; casting back leaves the field null.
        object tempReleaseVariable = null;

        if (FTaggedCertificationRequest != null)
        {
            tempReleaseVariable = FTaggedCertificationRequest;
            SBUtils.__Global.FreeAndNil(ref tempReleaseVariable);
            FTaggedCertificationRequest = (TElTaggedCertificationRequest)tempReleaseVariable;
        }
        if (FExternallyDefinedCertificationRequest != null)
        {
            tempReleaseVariable = FExternallyDefinedCertificationRequest;
            SBUtils.__Global.FreeAndNil(ref tempReleaseVariable);
            FExternallyDefinedCertificationRequest = (TElExternallyDefinedCertificationRequest)tempReleaseVariable;
        }
        base.Destroy();
    }

    /// <summary>
    /// Recomputed on every read from the current field values, so it changes as soon as a setter is
    /// called.
    /// </summary>
    public TSBTaggedRequestType RequestType
    {
        get
        {
            TElTaggedRequest _this = this;
            return _this.GetType();
        }
    }

    // holds TaggedCertificationRequest
    public TElTaggedCertificationRequest TaggedCertificationRequest
    {
        get
        {
            TElTaggedRequest _this = this;
            return _this.GetTaggedCertificationRequest();
        }
        set
        {
            TElTaggedRequest _this = this;
            _this.SetTaggedCertificationRequest(value);
        }
    }

    // holds CertReqMsg
    public byte[] CertReqMsg
    {
        get
        {
            TElTaggedRequest _this = this;
            return _this.GetCertReqMsg();
        }
        set
        {
            TElTaggedRequest _this = this;
            _this.SetCertReqMsg(value);
        }
    }

    // holds ExternallyDefinedCertificationRequest
    public TElExternallyDefinedCertificationRequest ExternallyDefinedCertificationRequest
    {
        get
        {
            TElTaggedRequest _this = this;
            return _this.GetExternallyDefinedCertificationRequest();
        }
        set
        {
            TElTaggedRequest _this = this;
            _this.SetExternallyDefinedCertificationRequest(value);
        }
    }
}




/// <summary>
/// A CMC content-info is intended to represent a general construct for PKCS #7 content types. 
/// </summary>
[System.Runtime.InteropServices.ComVisibleAttribute(true)]
public class TElContentInfo : TSBDisposableBase
{
    /// <summary>
    /// The OBJECT IDENTIFIER contents (tag 6) without their tag and length bytes.
    /// </summary>
    private byte[] FContentType;
    /// <summary>
    /// The full encoding, header included, of the single element inside the [0] wrapper.
    /// </summary>
    private byte[] FContent;

    // protected
    protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
    {
        // Checks for exactly two children, a primitive OID followed by a constructed [0]; the
        // outer tag id itself is not checked here.
        if (!Tag.IsConstrained || Tag.Count != 2 ||
        !Tag.GetField(0).CheckType(6, false) ||
        !Tag.GetField(1).CheckType(0xA0, true)
        )
            throw new EElCertificateRequestError("Invalid full PKI request data");
        // Takes the OID content array directly from the parsed tag, without going through
        // SetContentType.
        FContentType = ((TElASN1SimpleTag)Tag.GetField(0)).Content;
        TElASN1ConstrainedTag tmpTag = (TElASN1ConstrainedTag)Tag.GetField(1);
        // The [0] wrapper must hold exactly one element; zero or several are rejected.
        if (tmpTag.Count != 1)
            throw new EElCertificateRequestError("Invalid full PKI request data");
        TElASN1CustomTag tmpField = tmpTag.GetField(0);
        // Same two-pass sizing as in TElTaggedRequest: learn the length, resize, write, then trim
        // to tagLen.
        SBUtils.__Global.SetLength(ref FContent, 0);
        int tagLen = 0;
        tmpField.SaveToBuffer(ref FContent, 0, ref tagLen);
        SBUtils.__Global.SetLength(ref FContent, tagLen);
        tmpField.SaveToBuffer(ref FContent, 0, ref tagLen);
        SBUtils.__Global.SetLength(ref FContent, tagLen);
    }

    protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
    {
        // Always writes a SEQUENCE holding the OID and then [0], which is the order LoadFromTag
        // expects.
        Tag.TagId = 0x30;

        // set the type
        TElASN1SimpleTag tmpTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
        tmpTag.TagId = 6;
        tmpTag.Content = FContentType;

        // set the content
        TElASN1ConstrainedTag tmpTag2 = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
        tmpTag2.TagId = 0xA0;
        tmpTag = (TElASN1SimpleTag)tmpTag2.GetField(tmpTag2.AddField(false));
        // With WriteHeader off, FContent is emitted as raw bytes with no added tag or length. This
        // works because FContent already holds a complete encoded element, so anything assigned to
        // Content must also be a full encoding.
        tmpTag.WriteHeader = false;
        tmpTag.Content = FContent; // the external knows what to do with it
    }

    protected internal void SetContentType(byte[] V)
    {
        // Both setters store CloneArray results; the Content and ContentType getters return the
        // stored arrays themselves.
        FContentType = SBUtils.__Global.CloneArray(V);
    }

    protected internal void SetContent(byte[] V)
    {
        FContent = SBUtils.__Global.CloneArray(V);
    }

    // public

    /// <summary>
    /// Constructs an instance of TElContentInfo.
    /// </summary>
    public TElContentInfo()
    {
        FContentType = SBUtils.__Global.EmptyArray();
        FContent = SBUtils.__Global.EmptyArray();
    }

    /// <summary>
    /// Destroys an instance of TElContentInfo.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();
    }

    //Content Types
    // holds ContentType
    public byte[] ContentType
    {
        get
        {
            return FContentType;
        }
        set
        {
            TElContentInfo _this = this;
            _this.SetContentType(value);
        }
    }

    // holds Content
    public byte[] Content
    {
        get
        {
            return FContent;
        }
        set
        {
            TElContentInfo _this = this;
            _this.SetContent(value);
        }
    }
}




/// <summary>
/// Holds a content info tagged with a body part identifier.
/// </summary>
[System.Runtime.InteropServices.ComVisibleAttribute(true)]
public class TElTaggedContentInfo : TSBDisposableBase
{
    /// <summary>
    /// Read as an ASN.1 INTEGER and cast to uint. On save it is cast to int, so a value above
    /// 2147483647, such as 2147483648, is written as the int -2147483648.
    /// </summary>
    private uint FBodyPartId;
    private TElContentInfo FContentInfo;

    // public

    /// <summary>
    /// Constructs an instance of TElTaggedContentInfo.
    /// </summary>
    public TElTaggedContentInfo()
    {
        FBodyPartId = 0;
        // The content info is created here and owned by this object; Destroy frees it.
        FContentInfo = new TElContentInfo();
    }

    /// <summary>
    /// Destroys an instance of TElTaggedContentInfo.
    /// </summary>
    public override void Destroy()
    {
        object tempReleaseVariable = FContentInfo;
        SBUtils.__Global.FreeAndNil(ref tempReleaseVariable);
        FContentInfo = (TElContentInfo)tempReleaseVariable;
        base.Destroy();
    }

    public void LoadFromTag(TElASN1ConstrainedTag Tag)
    {
        // Expects exactly two children: an INTEGER (tag 2) body part id and a constructed SEQUENCE
        // (0x30) holding the content info.
        if (!Tag.IsConstrained || Tag.Count != 2 ||
        !Tag.GetField(0).CheckType(2, false) ||
        !Tag.GetField(1).CheckType(0x30, true)
        )
            throw new EElCertificateRequestError("Invalid full PKI request data");
        FBodyPartId = (uint)SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)Tag.GetField(0));
        TElASN1ConstrainedTag tmpTag = (TElASN1ConstrainedTag)Tag.GetField(1);
        // Parses into the content info created by the constructor rather than into a new object.
        FContentInfo.LoadFromTag(tmpTag);
    }

    public void SaveToTag(TElASN1ConstrainedTag Tag)
    {
        Tag.TagId = 0x30;
        TElASN1SimpleTag tmpTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
        SBASN1Tree.__Global.ASN1WriteInteger(tmpTag, (int)FBodyPartId);
        TElASN1ConstrainedTag tmpTag2 = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
        // Passes a new constructed child to TElContentInfo.SaveToTag, which sets its id to 0x30
        // itself.
        FContentInfo.SaveToTag(tmpTag2);
    }

    /// <summary>
    /// Holds body part identifier.
    /// </summary>
    public uint BodyPartId
    {
        get
        {
            return FBodyPartId;
        }
        set
        {
            FBodyPartId = value;
        }
    }

    /// <summary>
    /// Holds the content info.
    /// </summary>
    public TElContentInfo ContentInfo
    {
        get
        {
            return FContentInfo;
        }
        // Replaces the reference without freeing the previous object; Destroy frees whichever
        // object is held at that time.
        set
        {
            FContentInfo = value;
        }
    }
}




/// <summary>
/// Holds a request message of another protocol, identified by its message type.
/// </summary>
[System.Runtime.InteropServices.ComVisibleAttribute(true)]
public class TElOtherMsg : TSBDisposableBase
{
    /// <summary>
    /// Readable and writable only inside the assembly, through the protected internal BodyPartId
    /// property.
    /// </summary>
    private uint FBodyPartId;
    /// <summary>
    /// The OBJECT IDENTIFIER contents naming the message type, without header bytes.
    /// </summary>
    private byte[] FMsgType;
    /// <summary>
    /// The full encoding, header included, of the third child, captured as raw bytes.
    /// </summary>
    private byte[] FMsgValue;

    // protected
    protected internal uint BodyPartId
    {
        get
        {
            return FBodyPartId;
        }
        set
        {
            FBodyPartId = value;
        }
    }

    protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
    {
        // Requires exactly three children: an INTEGER body part id, then an OID message type. The
        // third child is checked separately and must be constructed.
        if (!Tag.IsConstrained || Tag.Count != 3 ||
        !Tag.GetField(0).CheckType(2, false) ||
        !Tag.GetField(1).CheckType(6, false)
        )
            throw new EElCertificateRequestError("Invalid full PKI request data");
        FBodyPartId = (uint)SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)Tag.GetField(0));
        FMsgType = ((TElASN1SimpleTag)Tag.GetField(1)).Content;
        if (!Tag.GetField(2).IsConstrained)
            throw new EElCertificateRequestError("Invalid full PKI request data");
        TElASN1ConstrainedTag tmpTag = (TElASN1ConstrainedTag)Tag.GetField(2);
        // Two-pass capture of the third child, tag and length included: size it, resize, write,
        // then trim to tagLen.
        SBUtils.__Global.SetLength(ref FMsgValue, 0);
        int tagLen = 0;
        tmpTag.SaveToBuffer(ref FMsgValue, 0, ref tagLen);
        SBUtils.__Global.SetLength(ref FMsgValue, tagLen);
        tmpTag.SaveToBuffer(ref FMsgValue, 0, ref tagLen);
        SBUtils.__Global.SetLength(ref FMsgValue, tagLen);
    }

    protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
    {
        // Writes INTEGER, OID and then the stored value, in the order LoadFromTag reads them.
        Tag.TagId = 0x30;
        TElASN1SimpleTag tmpTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
        SBASN1Tree.__Global.ASN1WriteInteger(tmpTag, (int)FBodyPartId);
        tmpTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
        tmpTag.TagId = 6;
        tmpTag.Content = FMsgType;
        TElASN1ConstrainedTag tmpTag2 = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
        // WriteHeader is switched off, then the stored bytes are loaded into this child, so the
        // saved message value comes out of the stored encoding with no extra header. Bytes that
        // fail to parse throw.
        tmpTag2.WriteHeader = false;
        if (!tmpTag2.LoadFromBuffer(
            FMsgValue, 0, FMsgValue == null ? 0 : FMsgValue.Length))
            throw new EElCertificateRequestError("Wrong parameters set");
    }

    protected internal void SetMsgType(byte[] V)
    {
        FMsgType = SBUtils.__Global.CloneArray(V);
    }

    protected internal void SetMsgValue(byte[] V)
    {
        FMsgValue = SBUtils.__Global.CloneArray(V);
    }

    // public

    /// <summary>
    /// Constructs an instance of TElOtherMsg.
    /// </summary>
    public TElOtherMsg()
    {
        FBodyPartId = 0;
        FMsgType = SBUtils.__Global.EmptyArray();
        FMsgValue = SBUtils.__Global.EmptyArray();
    }

    /// <summary>
    /// Destroys an instance of TElOtherMsg.
    /// </summary>
    public override void Destroy()
    {
        // Releases both byte arrays before the base Destroy.
        SBUtils.__Global.ReleaseArrays(ref FMsgType, ref FMsgValue);
        base.Destroy();
    }

    public byte[] MsgType
    {
        get
        {
            return FMsgType;
        }
        set
        {
            TElOtherMsg _this = this;
            _this.SetMsgType(value);
        }
    }

    public byte[] MsgValue
    {
        get
        {
            return FMsgValue;
        }
        set
        {
            TElOtherMsg _this = this;
            _this.SetMsgValue(value);
        }
    }
}




/// <summary>
/// Common enveloping structure to contain all CMC requests to the CA.
/// It consists of four lists: list of CMC controls, list of certification requests,
/// list of CMS containers and list of other request exchange messages.
/// </summary>
[System.Runtime.InteropServices.ComVisibleAttribute(true)]
public class TElPKIData : TSBDisposableBase
{
    /// <summary>
    /// Holds TElTaggedAttribute objects; every element is cast to that type on save and free.
    /// </summary>
    private ArrayList FControlSequence;
    /// <summary>
    /// Holds TElTaggedRequest objects.
    /// </summary>
    private ArrayList FReqSequence;
    /// <summary>
    /// Holds TElTaggedContentInfo objects.
    /// </summary>
    private ArrayList FCMSSequence;
    /// <summary>
    /// Holds TElOtherMsg objects.
    /// </summary>
    private ArrayList FOtherMsgSequence;

    // public

    /// <summary>
    /// Constructs an instance of TElPKIData.
    /// </summary>
    public TElPKIData()
    {
        FControlSequence = new ArrayList();
        FReqSequence = new ArrayList();
        FCMSSequence = new ArrayList();
        FOtherMsgSequence = new ArrayList();
    }

    /// <summary>
    /// Destroys an instance of TElPKIData.
    /// </summary>
    public override void Destroy()
    {
        int i;
        object tmp;
        object item;


        // The lists own their elements: everything in them, whether loaded or added through the
        // public properties, is freed here, before the lists themselves.
        for (i = 0; i <= FControlSequence.Count - 1; i++)
        {
            tmp = FControlSequence[i] as TElTaggedAttribute;
            item = tmp;
            SBUtils.__Global.FreeAndNil(ref item);
            tmp = (object)item;
        }


        for (i = 0; i <= FReqSequence.Count - 1; i++)
        {
            tmp = FReqSequence[i] as TElTaggedRequest;
            item = tmp;
            SBUtils.__Global.FreeAndNil(ref item);
            tmp = (object)item;
        }


        for (i = 0; i <= FCMSSequence.Count - 1; i++)
        {
            tmp = FCMSSequence[i] as TElTaggedContentInfo;
            item = tmp;
            SBUtils.__Global.FreeAndNil(ref item);
            tmp = (object)item;
        }


        for (i = 0; i <= FOtherMsgSequence.Count - 1; i++)
        {
            tmp = FOtherMsgSequence[i] as TElOtherMsg;
            item = tmp;
            SBUtils.__Global.FreeAndNil(ref item);
            tmp = (object)item;
        }

        // Each list is then freed and its field set to null, so the object cannot be used after
        // Destroy.
        item = FControlSequence;
        SBUtils.__Global.FreeAndNil(ref item);
        FControlSequence = (ArrayList)item;
        item = FReqSequence;
        SBUtils.__Global.FreeAndNil(ref item);
        FReqSequence = (ArrayList)item;
        item = FCMSSequence;
        SBUtils.__Global.FreeAndNil(ref item);
        FCMSSequence = (ArrayList)item;
        item = FOtherMsgSequence;
        SBUtils.__Global.FreeAndNil(ref item);
        FOtherMsgSequence = (ArrayList)item;
        base.Destroy();
    }

    /// <summary>
    /// Builds a new ASN.1 tree on every call from the current list contents. The return value and
    /// the Size update come straight from the final tmpTag.SaveToBuffer.
    /// </summary>
    public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
    {
        TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
        bool result;
        try
        {
            // All four sequences are always written, even when empty, which matches the check in
            // LoadFromBuffer for exactly four SEQUENCE children.
            tmpTag.TagId = 0x30;

            TElASN1ConstrainedTag tmpCTag;
            TElASN1ConstrainedTag tmpCTag1;
            TElTaggedAttribute tmpControl;
            TElTaggedRequest tmpTR;
            TElTaggedContentInfo tmpTCI;
            TElOtherMsg tmpOM;

            int i;

            // 1)save control list
            tmpCTag = (TElASN1ConstrainedTag)tmpTag.GetField(tmpTag.AddField(true));
            tmpCTag.TagId = 0x30;
            // Each element gets its own constructed child and fills it through its SaveToTag. The
            // `as` cast means every list item must be a TElTaggedAttribute, or the call runs on
            // null.
            for (i = 0; i <= FControlSequence.Count - 1; i++)
            {
                tmpCTag1 = (TElASN1ConstrainedTag)tmpCTag.GetField(tmpCTag.AddField(true));
                tmpControl = FControlSequence[i] as TElTaggedAttribute;
                tmpControl.SaveToTag(tmpCTag1);
            }
            // 2)save request list
            tmpCTag = (TElASN1ConstrainedTag)tmpTag.GetField(tmpTag.AddField(true));
            tmpCTag.TagId = 0x30;
            // Requests are written in list order; each TElTaggedRequest throws if none of its
            // three forms is set.
            for (i = 0; i <= FReqSequence.Count - 1; i++)
            {
                tmpCTag1 = (TElASN1ConstrainedTag)tmpCTag.GetField(tmpCTag.AddField(true));
                tmpTR = FReqSequence[i] as TElTaggedRequest;
                tmpTR.SaveToTag(tmpCTag1);
            }
            // 3)save CMS list
            tmpCTag = (TElASN1ConstrainedTag)tmpTag.GetField(tmpTag.AddField(true));
            tmpCTag.TagId = 0x30;
            // Each TElTaggedContentInfo writes a SEQUENCE holding its body part id and content
            // info.
            for (i = 0; i <= FCMSSequence.Count - 1; i++)
            {
                tmpCTag1 = (TElASN1ConstrainedTag)tmpCTag.GetField(tmpCTag.AddField(true));
                tmpTCI = FCMSSequence[i] as TElTaggedContentInfo;
                tmpTCI.SaveToTag(tmpCTag1);
            }
            // 4)save other messages
            tmpCTag = (TElASN1ConstrainedTag)tmpTag.GetField(tmpTag.AddField(true));
            tmpCTag.TagId = 0x30;
            // Each TElOtherMsg writes its body part id, OID and raw value.
            for (i = 0; i <= FOtherMsgSequence.Count - 1; i++)
            {
                tmpCTag1 = (TElASN1ConstrainedTag)tmpCTag.GetField(tmpCTag.AddField(true));
                tmpOM = FOtherMsgSequence[i] as TElOtherMsg;
                tmpOM.SaveToTag(tmpCTag1);
            }

            result = tmpTag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            return result;
        }
        finally
        {
            // Runs whether or not saving succeeded, so the temporary tree is always freed.
            object tempFreeAndNilObj = tmpTag;
            SBUtils.__Global.FreeAndNil(ref tempFreeAndNilObj);
            tmpTag = (TElASN1ConstrainedTag)tempFreeAndNilObj;
        }
    }

    /// <summary>
    /// Appends to the existing lists, which are not cleared first; loading twice into one object
    /// gives the elements of both buffers.
    /// </summary>
    public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
    {
        TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
        try
        {
            // Buffer contents that do not parse as ASN.1 raise EElCertificateRequestError.
            if (!tmpTag.LoadFromBuffer(Buffer, StartIndex, Size))
                throw new EElCertificateRequestError("Invalid full PKI request data");

            TElASN1ConstrainedTag tmpCTag;

            TElTaggedAttribute tmpControl;

            int i;
            // After loading, the PKIData SEQUENCE is expected as the first child of the parsed
            // tag; a primitive or missing first child is rejected.
            if (tmpTag.Count == 0 ||
            !tmpTag.GetField(0).IsConstrained)
                throw new EElCertificateRequestError("Invalid full PKI request data");
            tmpTag = (TElASN1ConstrainedTag)tmpTag.GetField(0);
            // Requires exactly four children, each a SEQUENCE, in the order controls, requests,
            // CMS, other messages. Any of them may be empty.
            if (!tmpTag.CheckType(0x30, true) || tmpTag.Count != 4 ||
            !tmpTag.GetField(0).CheckType(0x30, true) ||
            !tmpTag.GetField(1).CheckType(0x30, true) ||
            !tmpTag.GetField(2).CheckType(0x30, true) ||
            !tmpTag.GetField(3).CheckType(0x30, true)
            )
                throw new EElCertificateRequestError("Invalid full PKI request data");

            // 1)load control list
            tmpCTag = (TElASN1ConstrainedTag)tmpTag.GetField(0);
            // Each element is created, loaded, and added to the list only after it loads without
            // error. On failure that element is freed and the exception rethrown, while elements
            // already added from earlier loops stay in the lists.
            for (i = 0; i <= tmpCTag.Count - 1; i++)
            {
                tmpControl = new TElTaggedAttribute();
                try
                {
                    // Each child is cast to a constructed tag; a primitive child makes the cast
                    // throw inside the try, so it is freed and rethrown like a load error.
                    tmpControl.LoadFromTag((TElASN1ConstrainedTag)tmpCTag.GetField(i));
                    FControlSequence.Add(tmpControl);
                }
                catch (Exception E)
                {
                    object tempFreeAndNilObj = tmpControl;
                    SBUtils.__Global.FreeAndNil(ref tempFreeAndNilObj);
                    tmpControl = (TElTaggedAttribute)tempFreeAndNilObj;
                    throw;
                }
            }
            // 2)load request list
            tmpCTag = (TElASN1ConstrainedTag)tmpTag.GetField(1);
            // Same add-after-load and free-on-failure handling for tagged requests; an unknown
            // context tag throws from TElTaggedRequest.LoadFromTag.
            for (i = 0; i <= tmpCTag.Count - 1; i++)
            {
                TElTaggedRequest tmpRequest = new TElTaggedRequest();
                try
                {
                    tmpRequest.LoadFromTag((TElASN1ConstrainedTag)tmpCTag.GetField(i));
                    FReqSequence.Add(tmpRequest);
                }
                catch (Exception E)
                {
                    object tempFreeAndNilObj2 = tmpRequest;
                    SBUtils.__Global.FreeAndNil(ref tempFreeAndNilObj2);
                    tmpRequest = (TElTaggedRequest)tempFreeAndNilObj2;
                    throw;
                }
            }
            // 3)load CMS list
            tmpCTag = (TElASN1ConstrainedTag)tmpTag.GetField(2);
            // Same handling for tagged content infos, each of which must be an INTEGER and
            // SEQUENCE pair.
            for (i = 0; i <= tmpCTag.Count - 1; i++)
            {
                TElTaggedContentInfo tmpContentInfo = new TElTaggedContentInfo();
                try
                {
                    tmpContentInfo.LoadFromTag((TElASN1ConstrainedTag)tmpCTag.GetField(i));
                    FCMSSequence.Add(tmpContentInfo);
                }
                catch (Exception E)
                {
                    object tempFreeAndNilObj3 = tmpContentInfo;
                    SBUtils.__Global.FreeAndNil(ref tempFreeAndNilObj3);
                    tmpContentInfo = (TElTaggedContentInfo)tempFreeAndNilObj3;
                    throw;
                }
            }
            // 4)load other messages
            tmpCTag = (TElASN1ConstrainedTag)tmpTag.GetField(3);
            // Same handling for other messages, each of which must have exactly three children.
            for (i = 0; i <= tmpCTag.Count - 1; i++)
            {
                TElOtherMsg tmpOtherMsg = new TElOtherMsg();
                try
                {
                    tmpOtherMsg.LoadFromTag((TElASN1ConstrainedTag)tmpCTag.GetField(i));
                    FOtherMsgSequence.Add(tmpOtherMsg);
                }
                catch (Exception E)
                {
                    object tempFreeAndNilObj4 = tmpOtherMsg;
                    SBUtils.__Global.FreeAndNil(ref tempFreeAndNilObj4);
                    tmpOtherMsg = (TElOtherMsg)tempFreeAndNilObj4;
                    throw;
                }
            }
        }
        finally
        {
            object tempFreeAndNilObj5 = tmpTag;
            SBUtils.__Global.FreeAndNil(ref tempFreeAndNilObj5);
            tmpTag = (TElASN1ConstrainedTag)tempFreeAndNilObj5;
        }
    }

    /// <summary>
    /// Information about controls.
    /// </summary>
    public ArrayList ControlSequence
    {
        // Returns the live list rather than a copy: callers add and remove TElTaggedAttribute
        // objects directly, and items left in the list are freed by Destroy.
        get
        {
            return FControlSequence;
        }
    }

    /// <summary>
    /// Live list of TElTaggedRequest objects, owned and freed by this instance.
    /// </summary>
    public ArrayList ReqSequence
    {
        get
        {
            return FReqSequence;
        }
    }

    /// <summary>
    /// Live list of TElTaggedContentInfo objects, owned and freed by this instance.
    /// </summary>
    public ArrayList CMSSequence
    {
        get
        {
            return FCMSSequence;
        }
    }

    /// <summary>
    /// Live list of TElOtherMsg objects, owned and freed by this instance.
    /// </summary>
    public ArrayList OtherMsgSequence
    {
        get
        {
            return FOtherMsgSequence;
        }
    }
}

} // namespace SBCMC
