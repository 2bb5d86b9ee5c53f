/*
 * Converts a PKI response and its control attributes to and from ASN.1-encoded bytes by building
 * or walking TElASN1ConstrainedTag trees. TElPKIResponse owns three lists of tagged items and has
 * each item read or write its own child tag. Control attributes are created from a
 * TElTaggedAttribute through a per-class MetaClass singleton. LoadFromTagged then passes the
 * single value's bytes to the subclass LoadFromBuffer, and SaveToBuffer writes the value back.
 * When an item fails to load, the parsing code frees that item before it rethrows the exception.
 */
using System;
using System.Collections;
using SBASN1Tree;
using SBPKCS10;
using SBASN1;
using SBUtils;
using SBConstants;
using SBStrUtils;
namespace SBCMC
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPKIResponse : SBUtils.TSBDisposableBase
    {
        /// <summary>
        /// Control entries, each a TElTaggedAttribute. They are owned by the response, freed in
        /// Destroy along with the list, and written as the first of the three inner SEQUENCEs.
        /// </summary>
        private System.Collections.ArrayList FControlSequence;

        /// <summary>
        /// TElTaggedContentInfo entries, written as the second inner SEQUENCE. They are owned and
        /// freed like the control entries.
        /// </summary>
        private System.Collections.ArrayList FCMSSequence;

        /// <summary>
        /// TElOtherMsg entries, written as the third inner SEQUENCE. They are owned and freed the
        /// same way.
        /// </summary>
        private System.Collections.ArrayList FOtherMsgSequence;

        public TElPKIResponse()
        {
            FControlSequence = new System.Collections.ArrayList();
            FCMSSequence = new System.Collections.ArrayList();
            FOtherMsgSequence = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Frees every list item and then the three lists. Each item is cast to its list's element
        /// type before it is freed, so each list is expected to hold only that type.
        /// </summary>
        public override void Destroy()
        {
            object TempObj;

            for (int i = 0; i <= FControlSequence.Count - 1; i++)
            {
                TempObj = (FControlSequence[i] as TElTaggedAttribute);
                SBUtils.__Global.FreeAndNil(ref TempObj);
            }

            for (int i = 0; i <= FCMSSequence.Count - 1; i++)
            {
                TempObj = (FCMSSequence[i] as TElTaggedContentInfo);
                SBUtils.__Global.FreeAndNil(ref TempObj);
            }

            for (int i = 0; i <= FOtherMsgSequence.Count - 1; i++)
            {
                TempObj = (FOtherMsgSequence[i] as TElOtherMsg);
                SBUtils.__Global.FreeAndNil(ref TempObj);
            }

            // FreeAndNil takes an object reference, so each list passes through TempObj and the
            // nulled reference is copied back into the field.
            TempObj = FControlSequence;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FControlSequence = (ArrayList)TempObj;
            TempObj = FCMSSequence;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FCMSSequence = (ArrayList)TempObj;
            TempObj = FOtherMsgSequence;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FOtherMsgSequence = (ArrayList)TempObj;
            base.Destroy();
        } // Destroy

        /// <summary>
        /// Builds a SEQUENCE with three SEQUENCE children in a fixed order: controls, content
        /// infos, then other messages. Each item writes itself into a new constrained child. An
        /// empty list still produces an empty SEQUENCE, which keeps the three-child shape that
        /// LoadFromBuffer requires. The return value and the Size handling come from
        /// Root.SaveToBuffer.
        /// </summary>
        public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool Result;
            TElASN1ConstrainedTag Root;
            TElASN1ConstrainedTag Field;
            SBASN1Tree.TElASN1CustomTag __with3;
            TElTaggedAttribute TaggedAttribute;
            TElTaggedContentInfo TaggedContentInfo;
            TElOtherMsg OtherMsg;

            Root = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                Root.TagId = (byte)SBConstants._Fields.SB_ASN1_SEQUENCE;
                // AddField(true) adds a constrained child and returns its index, and GetField
                // turns that index into the tag to fill.
                Field = (SBASN1Tree.TElASN1ConstrainedTag)Root.GetField(Root.AddField(true));
                Field.TagId = (byte)SBConstants._Fields.SB_ASN1_SEQUENCE;
                for (int i = 0; i <= FControlSequence.Count - 1; i++)
                {
                    __with3 = (SBASN1Tree.TElASN1CustomTag)Field.GetField(Field.AddField(true));
                    // An element of any other type gives null here, and the SaveToTag call on it
                    // then fails. So this list must hold only TElTaggedAttribute objects.
                    TaggedAttribute = (FControlSequence[i] as TElTaggedAttribute);
                    TaggedAttribute.SaveToTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(__with3));
                }
                Field = (SBASN1Tree.TElASN1ConstrainedTag)Root.GetField(Root.AddField(true));
                Field.TagId = (byte)SBConstants._Fields.SB_ASN1_SEQUENCE;
                for (int i = 0; i <= FCMSSequence.Count - 1; i++)
                {
                    __with3 = (SBASN1Tree.TElASN1CustomTag)Field.GetField(Field.AddField(true));
                    // Likewise, this list must hold only TElTaggedContentInfo objects.
                    TaggedContentInfo = (FCMSSequence[i] as TElTaggedContentInfo);
                    TaggedContentInfo.SaveToTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(__with3));
                }
                Field = (SBASN1Tree.TElASN1ConstrainedTag)Root.GetField(Root.AddField(true));
                Field.TagId = (byte)SBConstants._Fields.SB_ASN1_SEQUENCE;
                for (int i = 0; i <= FOtherMsgSequence.Count - 1; i++)
                {
                    __with3 = (SBASN1Tree.TElASN1CustomTag)Field.GetField(Field.AddField(true));
                    // Likewise, this list must hold only TElOtherMsg objects.
                    OtherMsg = (FOtherMsgSequence[i] as TElOtherMsg);
                    OtherMsg.SaveToTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(__with3));
                }
                Result = Root.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            }
            finally
            {
                object TempObj = Root;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Root = (TElASN1ConstrainedTag)TempObj;
            }
            return Result;
        } // SaveToBuffer

        /// <summary>
        /// Parses the layout that SaveToBuffer writes and appends the decoded items to the current
        /// lists. The lists are not cleared first, so loading twice into one object leaves both
        /// sets of entries. Any shape mismatch throws EElCertificateRequestError.
        /// </summary>
        public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            TElASN1ConstrainedTag Root;
            TElASN1ConstrainedTag Field;
            int I;
            TElTaggedAttribute TaggedAttribute;
            TElTaggedContentInfo TaggedContentInfo;
            TElOtherMsg OtherMsg;
            object TempObj;

            Root = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // A false result from Root.LoadFromBuffer is reported as invalid data.
                if (!Root.LoadFromBuffer(Buffer, StartIndex, Size))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Invalid full PKI request data");
                }
                // Root acts as a container, so the encoded SEQUENCE is its first child. An empty
                // container or a primitive first child is rejected.
                if ((Root.Count == 0) || !Root.GetField(0).IsConstrained)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Invalid full PKI request data");
                }
                Root = (SBASN1Tree.TElASN1ConstrainedTag)Root.GetField(0);
                // Requires exactly three children, each a SEQUENCE, one per list. For example,
                // input with only two inner sequences fails here before any item is created.
                if ((!Root.CheckType((byte)SBConstants._Fields.SB_ASN1_SEQUENCE, true)) || (Root.Count != 3) || (!Root.GetField(0).CheckType((byte)SBConstants._Fields.SB_ASN1_SEQUENCE, true)) || (!Root.GetField(1).CheckType((byte)SBConstants._Fields.SB_ASN1_SEQUENCE, true)) || (!Root.GetField(2).CheckType((byte)SBConstants._Fields.SB_ASN1_SEQUENCE, true)))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Invalid full PKI request data");
                }
                Field = (SBASN1Tree.TElASN1ConstrainedTag)Root.GetField(0);
                for (I = 0; I <= Field.Count - 1; I++)
                {
                    TaggedAttribute = new TElTaggedAttribute();
                    // If LoadFromTag throws, the item is not yet in the list, so it is freed here
                    // and the exception is rethrown. Items loaded before it stay in the lists.
                    try
                    {
                        TaggedAttribute.LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Field.GetField(I)));
                        FControlSequence.Add(TaggedAttribute);
                    }
                    catch (System.Exception)
                    {
                        TempObj = TaggedAttribute;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        throw;
                    }
                }
                Field = (SBASN1Tree.TElASN1ConstrainedTag)Root.GetField(1);
                for (I = 0; I <= Field.Count - 1; I++)
                {
                    TaggedContentInfo = new TElTaggedContentInfo();
                    // The same partial-failure handling applies to content infos.
                    try
                    {
                        TaggedContentInfo.LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Field.GetField(I)));
                        FCMSSequence.Add(TaggedContentInfo);
                    }
                    catch (System.Exception)
                    {
                        TempObj = TaggedContentInfo;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        throw;
                    }
                }
                Field = (SBASN1Tree.TElASN1ConstrainedTag)Root.GetField(2);
                for (I = 0; I <= Field.Count - 1; I++)
                {
                    OtherMsg = new TElOtherMsg();
                    // The same partial-failure handling applies to other messages.
                    try
                    {
                        OtherMsg.LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Field.GetField(I)));
                        FOtherMsgSequence.Add(OtherMsg);
                    }
                    catch (System.Exception)
                    {
                        TempObj = OtherMsg;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        throw;
                    }
                }
            }
            finally
            {
                TempObj = Root;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Root = (TElASN1ConstrainedTag)TempObj;
            }
        } // LoadFromBuffer

        /// <summary>
        /// Returns the live list, not a copy. Objects the caller adds become owned by the response
        /// and are freed in Destroy.
        /// </summary>
        public ArrayList ControlSequence
        {
            get
            {
                ArrayList Result = default(ArrayList);
                Result = FControlSequence;
                return Result;
            }
        } // ControlSequence

        /// <summary>
        /// Returns the live list; the same ownership rule applies.
        /// </summary>
        public ArrayList CMSSequence
        {
            get
            {
                ArrayList Result = default(ArrayList);
                Result = FCMSSequence;
                return Result;
            }
        } // CMSSequence

        /// <summary>
        /// Returns the live list; the same ownership rule applies.
        /// </summary>
        public ArrayList OtherMsgSequence
        {
            get
            {
                ArrayList Result = default(ArrayList);
                Result = FOtherMsgSequence;
                return Result;
            }
        } // OtherMsgSequence
    } // TElPKIResponse

    /// <summary>
    /// Base for control attributes. It keeps a reference to the TElTaggedAttribute it was loaded
    /// from and exposes that attribute's raw values. Subclasses override GetOID, SaveToBuffer and
    /// LoadFromBuffer to encode one specific value.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElControlAttribute : SBUtils.TSBDisposableBase
    {
        public class MetaClass
        {
            internal static readonly TElControlAttribute.MetaClass fInstance = new TElControlAttribute.MetaClass();

            public MetaClass()
            {
            }

            public static TElControlAttribute.MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            public virtual System.Type ActualType
            {
                get
                {
                    return typeof(TElControlAttribute);
                }
            }

            public virtual object @new()
            {
                return new TElControlAttribute();
            }

            /// <summary>
            /// Asks __Global.CreateAttributeByOID for an object matching Tagged.AttrType. If that
            /// returns null, a plain TElControlAttribute is created instead, so a non-null object
            /// is always returned. The new object is not loaded yet; LoadFromTagged must follow.
            /// </summary>
            public virtual TElControlAttribute CreateInstance(TElTaggedAttribute Tagged)
            {
                TElControlAttribute Result;
                Result = __Global.CreateAttributeByOID(Tagged.AttrType);
                if (Result == null)
                {
                    Result = new TElControlAttribute();
                }
                return Result;
            } // CreateInstance
        }

        /// <summary>
        /// Borrowed reference set by LoadFromTagged. Destroy only clears it, so the tagged
        /// attribute stays owned by its caller.
        /// </summary>
        private TElTaggedAttribute FTaggedAttr;
        /// <summary>
        /// Valid indices run from 0 to AttrValues.Count - 1; with two values, index 2 throws
        /// ArgumentOutOfRangeException. FTaggedAttr is read without a null check, so LoadFromTagged
        /// must run first.
        /// </summary>
        private byte[] GetValue(int Index)
        {
            if ((Index < 0) || (Index >= FTaggedAttr.AttrValues.Count))
            {
                throw new ArgumentOutOfRangeException("Index out of range");
            }
            return (FTaggedAttr.AttrValues[Index] as TElAttributeValue).Value;
        } // GetValue

        /// <summary>
        /// Unlike GetValue, this reports 0 when no tagged attribute has been loaded.
        /// </summary>
        private int GetValueCount()
        {
            int Result = 0;
            if (FTaggedAttr == null)
            {
                Result = 0;
            }
            else
            {
                Result = FTaggedAttr.AttrValues.Count;
            }
            return Result;
        } // GetValueCount

        /// <summary>
        /// Subclasses return their attribute-type OID here. LoadFromTagged compares it with the
        /// tagged attribute's type to decide whether to decode.
        /// </summary>
        protected virtual byte[] GetOID()
        {
            byte[] Result = null;
            Result = SBUtils.__Global.EmptyArray();
            return Result;
        } // GetOID
        /// <summary>
        /// Starts with no tagged attribute, so ValueCount is 0.
        /// </summary>
        public TElControlAttribute()
        {
            FTaggedAttr = null;
        }

        public override void Destroy()
        {
            FTaggedAttr = null;
            base.Destroy();
        } // Destroy

        /// <summary>
        /// Always goes through the base MetaClass singleton, so the result depends on
        /// CreateAttributeByOID, not on the class this is called through.
        /// </summary>
        public static TElControlAttribute CreateInstance(TElTaggedAttribute Tagged)
        {
            TElControlAttribute Result;
            Result = TElControlAttribute.MetaClass.fInstance.CreateInstance(Tagged);
            return Result;
        } // CreateInstance

        /// <summary>
        /// Always stores Tagged, but decodes only when there is exactly one value and the attribute
        /// type equals GetOID. The whole value array is passed to the virtual LoadFromBuffer, with
        /// a length of 0 when it is null. With two or more values nothing is decoded, and the
        /// values are reachable only through the Values indexer.
        /// </summary>
        public virtual void LoadFromTagged(TElTaggedAttribute Tagged)
        {
            FTaggedAttr = Tagged;

            if ((Tagged.AttrValues.Count == 1) && (SBUtils.__Global.CompareMem(Tagged.AttrType, GetOID())))
            {
                TElAttributeValue AttributeValue;
                AttributeValue = (Tagged.AttrValues[0] as TElAttributeValue);
                LoadFromBuffer(AttributeValue.Value, 0, (AttributeValue.Value != null) ? ((System.Array)AttributeValue.Value).Length : 0);
            }
        } // LoadFromTagged

        /// <summary>
        /// Base stub; subclasses override this and LoadFromBuffer with their own encoding.
        /// </summary>
        public virtual bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            throw new SBPKCS10.EElCertificateRequestError("Not implemented");
        } // SaveToBuffer

        public virtual void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            throw new SBPKCS10.EElCertificateRequestError("Not implemented");
        } // LoadFromBuffer

        public byte[] OID
        {
            get
            {
                byte[] Result = null;
                Result = GetOID();
                return Result;
            }
        } // OID

        /// <summary>
        /// IndexerName makes the indexer appear as Values, instead of the default Item, to COM and
        /// other .NET languages.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Values")]
        public byte[] this[int Index]
        {
            get
            {
                return GetValue(Index);
            }
        }

        public int ValueCount
        {
            get
            {
                int Result = 0;
                Result = GetValueCount();
                return Result;
            }
        } // ValueCount

        /// <summary>
        /// Each subclass in this file overrides this to return its own MetaClass singleton.
        /// </summary>
        public virtual MetaClass GetMetaClass()
        {
            return TElControlAttribute.MetaClass.fInstance;
        }
    } // TElControlAttribute

    /// <summary>
    /// Control attribute whose single value is a UTF8String, held as raw bytes in Content.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElIdentificationAttribute : TElControlAttribute
    {
        public new class MetaClass : TElControlAttribute.MetaClass
        {
            /// <summary>
            /// Hides the base fInstance. The static TElControlAttribute.CreateInstance still uses
            /// the base field.
            /// </summary>
            internal static new readonly TElIdentificationAttribute.MetaClass fInstance = new TElIdentificationAttribute.MetaClass();

            public MetaClass()
            {
            }

            public static new TElIdentificationAttribute.MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            public override System.Type ActualType
            {
                get
                {
                    return typeof(TElIdentificationAttribute);
                }
            }

            public override object @new()
            {
                return new TElIdentificationAttribute();
            }
        }

        /// <summary>
        /// Starts as an empty array. The setter stores a clone, but the getter and LoadFromBuffer
        /// pass references without copying.
        /// </summary>
        private byte[] FContent;

        /// <summary>
        /// LoadFromTagged compares this OID with the attribute type, so only values of this type
        /// are decoded.
        /// </summary>
        protected override byte[] GetOID()
        {
            byte[] Result = null;
            Result = (byte[])SBConstants.__Global.SB_CMC_OID_IDENTIFICATION;
            return Result;
        } // GetOID

        private byte[] GetContent()
        {
            byte[] Result = null;
            Result = FContent;
            return Result;
        } // GetContent

        private void SetContent(byte[] Value)
        {
            FContent = SBUtils.__Global.CloneArray(Value);
        } // SetContent

        /// <summary>
        /// Content is never null after construction, so SaveToBuffer always has something to
        /// encode.
        /// </summary>
        public TElIdentificationAttribute()
        {
            FContent = SBUtils.__Global.EmptyArray();
        }

        public override void Destroy()
        {
            base.Destroy();
        } // Destroy

        /// <summary>
        /// Size comes in as the room available from StartIndex and goes out as the encoded length.
        /// For example, a 14-byte encoding with Size 10 returns false, sets Size to 14 and writes
        /// nothing; the caller can then supply 14 bytes and call again. Only Size is checked, so
        /// Buffer must really have Size bytes past StartIndex.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool Result = false;
            byte[] EncodedContent;

            // The content bytes are encoded as a UTF8String, and that encoded copy is released
            // after it is copied out.
            EncodedContent = SBASN1.__Global.WriteUTF8String(FContent);

            if (((EncodedContent != null) ? ((System.Array)EncodedContent).Length : 0) > Size)
            {
                Size = (EncodedContent != null) ? ((System.Array)EncodedContent).Length : 0;
                Result = false;
            }
            else
            {
                Size = (EncodedContent != null) ? ((System.Array)EncodedContent).Length : 0;
                Result = true;
                SBUtils.__Global.SBMove(EncodedContent, 0, Buffer, StartIndex, Size);
            }
            SBUtils.__Global.ReleaseArray(ref EncodedContent);
            return Result;
        } // SaveToBuffer

        /// <summary>
        /// Copies Size bytes from StartIndex and reads one simple ASN.1 value. An empty value or a
        /// DecodedSize other than 12 throws, and FContent is then left unchanged. Otherwise the
        /// decoded bytes become FContent directly, without a copy.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            int DecodedSize = 0;
            byte[] DecodedValue = null;

            DecodedValue = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref DecodedSize);

            if ((((DecodedValue != null) ? ((System.Array)DecodedValue).Length : 0) == 0) || (DecodedSize != 12))
            {
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
            }
            FContent = DecodedValue;
        } // LoadFromBuffer

        /// <summary>
        /// Gives the same result as the inherited OID, since both call the virtual GetOID.
        /// </summary>
        public byte[] OID
        {
            get
            {
                byte[] Result = null;
                Result = GetOID();
                return Result;
            }
        } // OID

        public byte[] Content
        {
            get
            {
                byte[] Result = null;
                Result = GetContent();
                return Result;
            }
            set
            {
                SetContent(value);
            }
        } // Content

        public override TElControlAttribute.MetaClass GetMetaClass()
        {
            return TElIdentificationAttribute.MetaClass.fInstance;
        }
    } // TElIdentificationAttribute

    /// <summary>
    /// Holds the token and time written as the pend-info member of a status-info attribute.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPendInfo : SBUtils.TSBDisposableBase
    {
        /// <summary>
        /// Declared protected internal so that LoadTaggedPendInfo can assign decoded content
        /// directly, bypassing the clone in SetPendToken.
        /// </summary>
        protected internal byte[] FPendToken;
        protected internal System.DateTime FPendTime;
        private byte[] GetPendToken()
        {
            byte[] Result = null;
            Result = FPendToken;
            return Result;
        } // GetPendToken

        /// <summary>
        /// Stores a copy, so later changes to the caller's array do not affect the encoding. The
        /// getter returns the stored array itself.
        /// </summary>
        private void SetPendToken(byte[] Value)
        {
            FPendToken = SBUtils.__Global.CloneArray(Value);
        } // SetPendToken

        private System.DateTime GetPendTime()
        {
            System.DateTime Result = default(System.DateTime);
            Result = FPendTime;
            return Result;
        } // GetPendTime

        private void SetPendTime(System.DateTime Value)
        {
            FPendTime = Value;
        } // SetPendTime

        /// <summary>
        /// Releases the token array; the time is a value type and needs no cleanup.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FPendToken);
            base.Destroy();
        } // Destroy

        public byte[] PendToken
        {
            get
            {
                byte[] Result = null;
                Result = GetPendToken();
                return Result;
            }
            set
            {
                SetPendToken(value);
            }
        } // PendToken

        public System.DateTime PendTime
        {
            get
            {
                System.DateTime Result = default(System.DateTime);
                Result = GetPendTime();
                return Result;
            }
            set
            {
                SetPendTime(value);
            }
        } // PendTime

        public TElPendInfo()
        {
        }
    } // TElPendInfo

    /// <summary>
    /// Control attribute carrying a status code, a list of body part numbers, an optional status
    /// string, and at most one of fail info or pend info.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElCMCStatusInfoAttribute : TElControlAttribute
    {
        public new class MetaClass : TElControlAttribute.MetaClass
        {
            internal static new readonly TElCMCStatusInfoAttribute.MetaClass fInstance = new TElCMCStatusInfoAttribute.MetaClass();

            public MetaClass()
            {
            }

            public static new TElCMCStatusInfoAttribute.MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            public override System.Type ActualType
            {
                get
                {
                    return typeof(TElCMCStatusInfoAttribute);
                }
            }

            public override object @new()
            {
                return new TElCMCStatusInfoAttribute();
            }
        }

        private int FCMCStatus;
        private int[] FBodyList;
        private string FStatusString;
        /// <summary>
        /// These two flags choose the last encoded member. SaveToBuffer checks HasFailInfo first,
        /// and each loader sets one flag and clears the other.
        /// </summary>
        private bool FHasFailInfo;
        private bool FHasPendInfo;
        private int FFailInfo;
        /// <summary>
        /// Owned by this attribute: Destroy frees it, so an object assigned through PendInfo must
        /// not be freed by the caller.
        /// </summary>
        private TElPendInfo FPendInfo;

        protected override byte[] GetOID()
        {
            byte[] Result = null;
            Result = (byte[])SBConstants.__Global.SB_CMC_OID_STATUS_INFO;
            return Result;
        } // GetOID

        private int GetCMCStatus()
        {
            int Result = 0;
            Result = FCMCStatus;
            return Result;
        } // GetCMCStatus

        private void SetCMSStatus(int Value)
        {
            FCMCStatus = Value;
        } // SetCMSStatus

        private int[] GetBodyList()
        {
            int[] Result = null;
            Result = FBodyList;
            return Result;
        } // GetBodyList

        /// <summary>
        /// Stores a copy of the caller's array; GetBodyList returns the stored array itself.
        /// </summary>
        private void SetBodyList(int[] Value)
        {
            FBodyList = SBUtils.__Global.CloneArray(Value);
        } // SetBodyList

        private string GetStatusString()
        {
            string Result = "";
            Result = FStatusString;
            return Result;
        } // GetStatusString

        private void SetStatusString(string Value)
        {
            FStatusString = Value;
        } // SetStatusString

        private bool GetHasPendInfo()
        {
            bool Result = false;
            Result = FHasPendInfo;
            return Result;
        } // GetHasPendInfo

        private void SetHasPendInfo(bool Value)
        {
            FHasPendInfo = Value;
        } // SetHasPendInfo

        private bool GetHasFailInfo()
        {
            bool Result = false;
            Result = FHasFailInfo;
            return Result;
        } // GetHasFailInfo

        private void SetHasFailInfo(bool Value)
        {
            FHasFailInfo = Value;
        } // SetHasFailInfo

        private int GetFailInfo()
        {
            int Result = 0;
            Result = FFailInfo;
            return Result;
        } // GetFailInfo

        private void SetFailInfo(int Value)
        {
            FFailInfo = Value;
        } // SetFailInfo

        private TElPendInfo GetPendInfo()
        {
            TElPendInfo Result = null;
            Result = FPendInfo;
            return Result;
        } // GetPendInfo

        /// <summary>
        /// Stores the reference without copying, so ownership passes to this attribute.
        /// </summary>
        private void SetPendInfo(TElPendInfo Value)
        {
            FPendInfo = Value;
        } // SetPendInfo

        /// <summary>
        /// Defaults are status 0, an empty body list, an empty string, and no fail or pend info.
        /// SaveToBuffer throws in this state until BodyList is given at least one value.
        /// </summary>
        public TElCMCStatusInfoAttribute()
        {
            FCMCStatus = 0;
            SBUtils.__Global.SetLength(ref FBodyList, 0);
            FStatusString = "";
            FHasFailInfo = false;
            FHasPendInfo = false;
            FFailInfo = 0;
            FPendInfo = null;
        }

        public override void Destroy()
        {
            if (FPendInfo != null)
            {
                object TempObj = FPendInfo;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FPendInfo = (TElPendInfo)TempObj;
            }
            base.Destroy();
        } // Destroy

        /// <summary>
        /// Encodes SEQUENCE { INTEGER status, SEQUENCE OF INTEGER body list, optional status
        /// string, optional fail info or pend info }. If HasFailInfo is set, FailInfo is written
        /// and pend info is skipped even when HasPendInfo is also true. If neither flag is set, the
        /// sequence ends after the string. For example, status 0 with BodyList [1, 2], an empty
        /// string and no flags gives a two-member SEQUENCE.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool Result = false;

            TElASN1ConstrainedTag Root = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                Root.TagId = (byte)SBConstants._Fields.SB_ASN1_SEQUENCE;
                SBASN1Tree.TElASN1SimpleTag Tag;

                Tag = (SBASN1Tree.TElASN1SimpleTag)Root.GetField(Root.AddField(false));
                SBASN1Tree.__Global.ASN1WriteInteger(Tag, FCMCStatus);

                // An empty BodyList throws here, inside the try, so the partly built tree is still
                // freed.
                if (((FBodyList != null) ? ((System.Array)FBodyList).Length : 0) == 0)
                {
                    throw new SBPKCS10.EElCertificateRequestError("BodyList property should contain at least one value");
                }
                SBASN1Tree.TElASN1ConstrainedTag SeqTag;
                int i;
                SeqTag = (SBASN1Tree.TElASN1ConstrainedTag)Root.GetField(Root.AddField(true));
                SeqTag.TagId = (byte)SBConstants._Fields.SB_ASN1_SEQUENCE;
                for (i = 0; i <= ((FBodyList != null) ? ((System.Array)FBodyList).Length : 0) - 1; i++)
                {
                    Tag = (SBASN1Tree.TElASN1SimpleTag)SeqTag.GetField(SeqTag.AddField(false));
                    SBASN1Tree.__Global.ASN1WriteInteger(Tag, FBodyList[i]);
                }
                // The string is written only when it is non-empty; a null or empty string leaves
                // the member out.
                if (((FStatusString != null) ? FStatusString.Length : 0) > 0)
                {
                    Tag = (SBASN1Tree.TElASN1SimpleTag)Root.GetField(Root.AddField(false));
                    // Content already holds a complete encoded UTF8String, so the tag's own header
                    // is switched off to avoid wrapping it a second time.
                    Tag.WriteHeader = false;
                    Tag.Content = SBASN1.__Global.WriteUTF8String(FStatusString);
                }
                if (FHasFailInfo)
                {
                    Tag = (SBASN1Tree.TElASN1SimpleTag)Root.GetField(Root.AddField(false));
                    SBASN1Tree.__Global.ASN1WriteInteger(Tag, FFailInfo);
                }
                else if (FHasPendInfo)
                {
                    // Reached only when HasPendInfo is set and HasFailInfo is not, and PendInfo
                    // must then be non-null. Token and time are each added as complete pre-encoded
                    // values inside an inner SEQUENCE.
                    SeqTag = (SBASN1Tree.TElASN1ConstrainedTag)Root.GetField(Root.AddField(true));
                    SeqTag.TagId = (byte)SBConstants._Fields.SB_ASN1_SEQUENCE;
                    Tag = (SBASN1Tree.TElASN1SimpleTag)SeqTag.GetField(SeqTag.AddField(false));
                    Tag.WriteHeader = false;
                    Tag.Content = SBASN1.__Global.WriteOctetString(FPendInfo.PendToken);
                    Tag = (SBASN1Tree.TElASN1SimpleTag)SeqTag.GetField(SeqTag.AddField(false));
                    Tag.WriteHeader = false;
                    Tag.Content = SBASN1.__Global.WriteGeneralizedTime(FPendInfo.PendTime);
                }
                Result = Root.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            }
            finally
            {
                object TempObj = Root;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Root = (TElASN1ConstrainedTag)TempObj;
            }
            return Result;
        } // SaveToBuffer

        /// <summary>
        /// Reads the layout that SaveToBuffer writes. The root container must have exactly one
        /// child, and that child must be constrained. Nothing is reset before reading, so fields
        /// whose members are absent from the input keep their current values.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            TElASN1ConstrainedTag Root;
            TElASN1ConstrainedTag Sequence;
            TElASN1ConstrainedTag SeqTag;
            TElASN1SimpleTag Tag;
            int i;

            Root = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!Root.LoadFromBuffer(Buffer, StartIndex, Size))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
                if ((Root.Count != 1) || !Root.GetField(0).IsConstrained)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
                Sequence = (SBASN1Tree.TElASN1ConstrainedTag)Root.GetField(0);
                // Requires at least the status and the body list: the first member primitive and
                // the second constrained.
                if ((Sequence.Count < 2) || Sequence.GetField(0).IsConstrained || !Sequence.GetField(1).IsConstrained)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
                Tag = (SBASN1Tree.TElASN1SimpleTag)Sequence.GetField(0);
                // The status must be an INTEGER; its value becomes CMCStatus.
                if (!Tag.CheckType((byte)SBConstants._Fields.SB_ASN1_INTEGER, false))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
                FCMCStatus = SBASN1Tree.__Global.ASN1ReadInteger(Tag);
                SeqTag = (SBASN1Tree.TElASN1ConstrainedTag)Sequence.GetField(1);
                if (!SeqTag.CheckType((byte)SBConstants._Fields.SB_ASN1_SEQUENCE, true))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
                // The array is sized to the child count before reading. A constrained child is
                // skipped and leaves 0 in its slot; for example, children INTEGER 5, SEQUENCE,
                // INTEGER 7 give [5, 0, 7].
                SBUtils.__Global.SetLength(ref FBodyList, SeqTag.Count);
                for (i = 0; i <= SeqTag.Count - 1; i++)
                {
                    if (SeqTag.GetField(i).IsConstrained)
                    {
                        continue;
                    }
                    Tag = (SBASN1Tree.TElASN1SimpleTag)SeqTag.GetField(i);
                    FBodyList[i] = SBASN1Tree.__Global.ASN1ReadInteger(Tag);
                }
                // The third member is either the status string or, when it is not a UTF8String,
                // the fail or pend info itself. A fourth member is read only when the third was a
                // string and there are exactly four members. Members beyond those are not read.
                if (Sequence.Count > 2)
                {
                    SBASN1Tree.TElASN1CustomTag TempField;
                    TempField = (SBASN1Tree.TElASN1CustomTag)Sequence.GetField(2);
                    if (TempField.CheckType((byte)SBConstants._Fields.SB_ASN1_UTF8STRING, false))
                    {
                        Tag = (SBASN1Tree.TElASN1SimpleTag)TempField;
                        FStatusString = SBStrUtils.__Global.UTF8ToStr(Tag.Content);
                    }
                    else
                    {
                        LoadMTagsFromTag(TempField);
                    }
                    if ((TempField.CheckType((byte)SBConstants._Fields.SB_ASN1_UTF8STRING, false)) && (Sequence.Count == 4))
                    {
                        LoadMTagsFromTag(Sequence.GetField(3));
                    }
                }
            }
            finally
            {
                object TempObj = Root;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Root = (TElASN1ConstrainedTag)TempObj;
            }
        } // LoadFromBuffer

        public byte[] OID
        {
            get
            {
                byte[] Result = null;
                Result = GetOID();
                return Result;
            }
        } // OID

        public int CMCStatus
        {
            get
            {
                int Result = 0;
                Result = GetCMCStatus();
                return Result;
            }
            set
            {
                SetCMSStatus(value);
            }
        } // CMCStatus

        public int[] BodyList
        {
            get
            {
                int[] Result = null;
                Result = GetBodyList();
                return Result;
            }
            set
            {
                SetBodyList(value);
            }
        } // BodyList

        public string StatusString
        {
            get
            {
                string Result = "";
                Result = GetStatusString();
                return Result;
            }
            set
            {
                SetStatusString(value);
            }
        } // StatusString

        public bool HasPendInfo
        {
            get
            {
                bool Result = false;
                Result = GetHasPendInfo();
                return Result;
            }
            set
            {
                SetHasPendInfo(value);
            }
        } // HasPendInfo

        public bool HasFailInfo
        {
            get
            {
                bool Result = false;
                Result = GetHasFailInfo();
                return Result;
            }
            set
            {
                SetHasFailInfo(value);
            }
        } // HasFailInfo

        public int FailInfo
        {
            get
            {
                int Result = 0;
                Result = GetFailInfo();
                return Result;
            }
            set
            {
                SetFailInfo(value);
            }
        } // FailInfo

        public TElPendInfo PendInfo
        {
            get
            {
                TElPendInfo Result = null;
                Result = GetPendInfo();
                return Result;
            }
            set
            {
                SetPendInfo(value);
            }
        } // PendInfo

        public override TElControlAttribute.MetaClass GetMetaClass()
        {
            return TElCMCStatusInfoAttribute.MetaClass.fInstance;
        }

        /// <summary>
        /// Stores the integer as FailInfo and marks fail info as present, clearing HasPendInfo so
        /// that SaveToBuffer writes this member.
        /// </summary>
        private void LoadTaggedFailInfo(SBASN1Tree.TElASN1SimpleTag Tag)
        {
            FFailInfo = SBASN1Tree.__Global.ASN1ReadInteger(Tag);
            FHasPendInfo = false;
            FHasFailInfo = true;
        } // LoadTaggedFailInfo

        /// <summary>
        /// Creates a new FPendInfo and expects an OCTET STRING followed by a GeneralizedTime. The
        /// token is the tag's content itself, not a copy. On any error, including an
        /// InvalidCastException when a member is constrained, the new object is freed, FPendInfo
        /// becomes null, and the exception is rethrown.
        /// </summary>
        private void LoadTaggedPendInfo(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            FPendInfo = new TElPendInfo();
            try
            {
                if (!((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(0)).CheckType((byte)SBConstants._Fields.SB_ASN1_OCTETSTRING, false))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
                FPendInfo.FPendToken = ((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(0)).Content;
                if (!((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(1)).CheckType((byte)SBConstants._Fields.SB_ASN1_GENERALIZEDTIME, false))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
                // StringOfBytes turns the content bytes into the string that
                // GeneralizedTimeToDateTime parses.
                FPendInfo.FPendTime = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes((Tag.GetField(1) as TElASN1SimpleTag).Content));
                FHasPendInfo = true;
                FHasFailInfo = false;
            }
            catch (System.Exception)
            {
                object TempObj = FPendInfo;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FPendInfo = (TElPendInfo)TempObj;
                throw;
            }
        } // LoadTaggedPendInfo

        /// <summary>
        /// Dispatches on the member's type. An INTEGER gives fail info, a two-element SEQUENCE
        /// starting with an OCTET STRING gives pend info, and any other SEQUENCE throws. A member
        /// of any other type is ignored, and both flags stay as they were.
        /// </summary>
        private void LoadMTagsFromTag(SBASN1Tree.TElASN1CustomTag Tag)
        {
            if (Tag.CheckType((byte)SBConstants._Fields.SB_ASN1_INTEGER, false))
            {
                LoadTaggedFailInfo((Tag as TElASN1SimpleTag));
            }
            else if (Tag.CheckType((byte)SBConstants._Fields.SB_ASN1_SEQUENCE, true))
            {
                TElASN1ConstrainedTag Seq;
                Seq = (Tag as TElASN1ConstrainedTag);
                // Exactly two members are required, one for the token and one for the time.
                if (Seq.Count != 2)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
                if (Seq.GetField(0).CheckType((byte)SBConstants._Fields.SB_ASN1_OCTETSTRING, false))
                {
                    LoadTaggedPendInfo(Seq);
                }
                else
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
            }
        } // LoadMTagsFromTag
    } // TElCMCStatusInfoAttribute

    /// <summary>
    /// Base for body part references. SaveToTag and LoadFromTag are stubs that subclasses override.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElBodyPartReference : SBUtils.TSBDisposableBase
    {
        protected internal virtual void SaveToTag(SBASN1Tree.TElASN1CustomTag Tag)
        {
            throw new SBPKCS10.EElCertificateRequestError("Not implemented");
        } // SaveToTag

        protected internal virtual void LoadFromTag(SBASN1Tree.TElASN1CustomTag Tag)
        {
            throw new SBPKCS10.EElCertificateRequestError("Not implemented");
        } // LoadFromTag
        public TElBodyPartReference()
        {
        }
    } // TElBodyPartReference

    /// <summary>
    /// A body part reference given as a single integer ID.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElBodyPartID : TElBodyPartReference
    {
        private int FBodyPartID;
        private int GetBodyPartID()
        {
            int Result = 0;
            Result = FBodyPartID;
            return Result;
        } // GetBodyPartID

        private void SetBodyPartID(int Value)
        {
            FBodyPartID = Value;
        } // SetBodyPartID

        /// <summary>
        /// Writes FBodyPartID as an INTEGER into a primitive tag. A constrained tag throws, so
        /// callers must add the field with AddField(false).
        /// </summary>
        protected internal override void SaveToTag(SBASN1Tree.TElASN1CustomTag Tag)
        {

            if (Tag is SBASN1Tree.TElASN1SimpleTag)
            {
                SBASN1Tree.__Global.ASN1WriteInteger((Tag as TElASN1SimpleTag), FBodyPartID);
            }
            else
            {
                throw new SBPKCS10.EElCertificateRequestError("Wrong ASN.1 tag type");
            }
        } // SaveToTag

        /// <summary>
        /// Reads the ID from a primitive tag; a constrained tag throws instead.
        /// </summary>
        protected internal override void LoadFromTag(SBASN1Tree.TElASN1CustomTag Tag)
        {

            if (Tag is SBASN1Tree.TElASN1SimpleTag)
            {
                FBodyPartID = SBASN1Tree.__Global.ASN1ReadInteger((Tag as TElASN1SimpleTag));
            }
            else
            {
                throw new SBPKCS10.EElCertificateRequestError("Wrong ASN.1 tag type");
            }
        } // LoadFromTag

        public TElBodyPartID()
        {
            FBodyPartID = 0;
        }

        /// <summary>
        /// Sets the ID directly; for example, new TElBodyPartID(3) encodes as INTEGER 3.
        /// </summary>
        public TElBodyPartID(int Value)
        {
            FBodyPartID = Value;
        }

        public override void Destroy()
        {
            base.Destroy();
        } // Destroy

        public int BodyPartID
        {
            get
            {
                int Result = 0;
                Result = GetBodyPartID();
                return Result;
            }
            set
            {
                SetBodyPartID(value);
            }
        } // BodyPartID
    } // TElBodyPartID
} // SBCMC
