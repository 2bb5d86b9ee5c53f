/*
 * Encodes and decodes an ASN.1 control attribute that asks for a certificate template to be
 * modified: a body part reference, a list of integer certificate references, a replace flag and a
 * certificate template. TElModCertificationRequestAttribute builds a tag tree in SaveToBuffer and
 * parses one in LoadFromBuffer. It hands the template to TElCertTemplate, which in turn hands the
 * validity window to TElOptionalValidity and the key to TElPublicKeyInfo; each writes into, or
 * reads from, a tag it is given by its parent. Nested objects belong to their parent and are freed
 * in Destroy. Optional parts count as absent when they are null, or for dates when they equal
 * FromOADate(0). Structural checks raise EElCertificateRequestError with a fixed message.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Security;

using System.Security.Cryptography;
using SBRandom;
using SBUtils;
using SBConstants;

using SBPKCS10;
using SBASN1;
using SBASN1Tree;
using SBPKCS7;
using SBCustomCertStorage;
using SBStrUtils;
using SBX509;

using SBX509Ext;
using SBAttrCert;

using SBRDN;
using SBPEM;

using System.Linq;


namespace SBCMC
{
    /// <summary>
    /// Holds a validity window whose two bounds are written as context-specific primitive fields
    /// [0] (128) and [1] (129) inside a SEQUENCE. Either bound may be missing, but SaveToTag
    /// refuses to write a window that has neither.
    /// </summary>
    [ComVisible(true)]
    public class TElOptionalValidity
    {
        /// <summary>
        /// The OLE Automation zero date from FromOADate(0) marks a bound as unset. The constructor
        /// starts both fields there, and SaveToTag skips any bound that still equals it.
        /// </summary>
        private System.DateTime FNotBefore;
        private System.DateTime FNotAfter;

        private System.DateTime ReadTime(SBASN1Tree.TElASN1CustomTag Tag)
        {
            System.DateTime Result = default(System.DateTime);
            if (Tag.CheckType(23, false))
            {
                Result = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)(Tag)).Content), false);
            }
            else if (Tag.CheckType(24, false))
            {
                Result = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)(Tag)).Content));
            }
            else
            {
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
            }
            return Result;
        }

        /// <summary>
        /// Decodes an implicitly tagged time. The tag no longer says whether the value is UTCTime
        /// or GeneralizedTime, so the content length decides: a 13-character string in the
        /// YYMMDDHHMMSSZ form is read as UTCTime, and any other length as GeneralizedTime. The cast
        /// assumes a primitive tag.
        /// </summary>
        private System.DateTime ReadImplicitTime(SBASN1Tree.TElASN1CustomTag Tag)
        {
            string S = SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)(Tag)).Content);
            if (S.Length == 13)
            {
                return SBUtils.__Global.UTCTimeToDateTime(S, false);
            }
            return SBUtils.__Global.GeneralizedTimeToDateTime(S);
        }

        private System.DateTime GetNotBefore()
        {
            return FNotBefore;
        }
        private void SetNotBefore(System.DateTime Value)
        {
            FNotBefore = Value;
        }

        private System.DateTime GetNotAfter()
        {
            return FNotAfter;
        }
        private void SetNotAfter(System.DateTime Value)
        {
            FNotAfter = Value;
        }

        protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // The given tag becomes a SEQUENCE (48), and each bound that is set is added as a
            // child. That child's Content carries the child's whole encoding, which is why
            // WriteHeader is false.
            Tag.TagId = 48;
            bool hasData = false;
            if (FNotBefore != System.DateTime.FromOADate(0))
            {
                SBASN1Tree.TElASN1SimpleTag TempTag;
                TempTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                TempTag.WriteHeader = false;
                // A UTCTime year has only two digits, so years before 2050 are written as UTCTime
                // and later years as GeneralizedTime. The encoded time's identifier byte is then
                // replaced by 128 through bna, and the length and value bytes stay as they were.
                if (FNotBefore.Year < 2050)
                {
                    TempTag.Content = this.bna(128, SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(FNotBefore, false)));
                }
                else
                {
                    TempTag.Content = this.bna(128, SBASN1.__Global.WriteGeneralizedTime(FNotBefore));
                }
                hasData = true;
            }
            // Same steps as for NotBefore, but the time is retagged to 129.
            if (FNotAfter != System.DateTime.FromOADate(0))
            {
                SBASN1Tree.TElASN1SimpleTag TempTag;
                TempTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                TempTag.WriteHeader = false;
                if (FNotAfter.Year < 2050)
                {
                    TempTag.Content = this.bna(129, SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(FNotAfter, false)));
                }
                else
                {
                    TempTag.Content = this.bna(129, SBASN1.__Global.WriteGeneralizedTime(FNotAfter));
                }
                hasData = true;
            }
            // This check runs after any children would have been added. When both bounds are
            // unset, the exception therefore leaves Tag as an empty SEQUENCE.
            if (!hasData)
            {
                throw new SBPKCS10.EElCertificateRequestError("At least one of NotBefore and NotAfter values must be present");
            }
        }

        protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // Accepts one or two children, and each must be [0] or [1]. Their order is not
            // checked. A repeated [0] or [1] overwrites the earlier value, and a bound that is
            // missing keeps whatever value the object held before loading.
            if ((Tag.Count < 1) || (Tag.Count > 2))
            {
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
            }
            int tv1 = Tag.Count - 1;
            for (int i = 0; i <= tv1; i++)
            {
                SBASN1Tree.TElASN1CustomTag TempTag = Tag.GetField(i);
                if (TempTag.CheckType(128, false))
                {
                    FNotBefore = this.ReadImplicitTime(TempTag);
                }
                else if (TempTag.CheckType(129, false))
                {
                    FNotAfter = this.ReadImplicitTime(TempTag);
                }
                else
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
            }
        }

        /// <summary>
        /// Both bounds start unset, so a new object can only be saved after at least one of them is
        /// assigned.
        /// </summary>
        public TElOptionalValidity()
            : base()
        {
            FNotBefore = System.DateTime.FromOADate(0);
            FNotAfter = System.DateTime.FromOADate(0);
        }

        public System.DateTime NotBefore
        {
            get
            {
                return GetNotBefore();
            }
            set
            {
                SetNotBefore(value);
            }
        }

        public System.DateTime NotAfter
        {
            get
            {
                return GetNotAfter();
            }
            set
            {
                SetNotAfter(value);
            }
        }

        /// <summary>
        /// Retags an already encoded TLV. It returns a buffer of the same length whose first byte
        /// is TagId and whose other bytes are copied from Buf, starting at index 1. For example, an
        /// encoded UTCTime beginning 23, 13, … gives 128, 13, … from bna(128, …). Only one
        /// identifier byte is replaced, so Buf must start with a single-byte tag.
        /// </summary>
        private byte[] bna(byte TagId, byte[] Buf)
        {
            byte[] Result = null;
            SBUtils.__Global.SetLength(ref Result, Buf == null ? 0 : ((System.Array)Buf).Length);
            Result[0] = TagId;
            SBUtils.__Global.SBMove(Buf, 1, Result, 1, (Buf == null ? 0 : (((System.Array)Buf)).Length) - 1);
            return Result;
        }
    }

    /// <summary>
    /// Pairs an algorithm identifier with raw public-key bytes. They are stored as a constructed
    /// context tag [6] (166) that holds the algorithm SEQUENCE followed by a BIT STRING.
    /// </summary>
    [ComVisible(true)]
    public class TElPublicKeyInfo : SBUtils.TSBDisposableBase
    {
        private SBAlgorithmIdentifier.TElAlgorithmIdentifier FAlgorithm;

        /// <summary>
        /// Starts as an empty array. LoadFromTag puts the Content of the BIT STRING tag here.
        /// </summary>
        private byte[] FPublicKey;

        private SBAlgorithmIdentifier.TElAlgorithmIdentifier GetAlgorithm()
        {
            return FAlgorithm;
        }

        private void SetAlgorithm(SBAlgorithmIdentifier.TElAlgorithmIdentifier Value)
        {
            FAlgorithm = Value;
        }

        private byte[] GetPublicKey()
        {
            return FPublicKey;
        }

        private void SetPublicKey(byte[] Value)
        {
            FPublicKey = SBUtils.__Global.CloneArray(Value);
        }

        /// <summary>
        /// FAlgorithm must be assigned before this call: the constructor leaves it null, and it is
        /// used here without a check. The key goes into a simple tag with no header, whose Content
        /// is the full encoding returned by WriteBitString.
        /// </summary>
        protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            Tag.TagId = 166;
            SBASN1Tree.TElASN1ConstrainedTag TempTag;
            TempTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
            FAlgorithm.SaveToTag(TempTag);
            SBASN1Tree.TElASN1SimpleTag TempTag1;
            TempTag1 = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
            TempTag1.WriteHeader = false;
            TempTag1.Content = SBASN1.__Global.WriteBitString(FPublicKey);
        }

        protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // The whole shape is checked before any field is replaced. A rejected tag therefore
            // leaves the previous algorithm and key in place.
            if ((!Tag.CheckType(166, true)) || (Tag.Count != 2) || (!Tag.GetField(0).CheckType(48, true)) || (!Tag.GetField(1).CheckType(3, false)))
            {
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
            }
            // CreateFromTag returns a new object that takes the place of FAlgorithm. Destroy later
            // frees whichever object the field holds at that time.
            FAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0)));
            FPublicKey = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(1))).Content;
        }

        public TElPublicKeyInfo()
            : base()
        {
            FAlgorithm = null;
            SBUtils.__Global.SetLength(ref FPublicKey, 0);
        }

        /// <summary>
        /// Frees the algorithm object this instance holds, including one that was assigned through
        /// the Algorithm setter. An object handed to Algorithm is therefore owned by this instance
        /// from then on.
        /// </summary>
        public override void Destroy()
        {
            if (FAlgorithm != null)
            {
                object TempObj = FAlgorithm;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)(TempObj);
            }
            base.Destroy();
        }

        public SBAlgorithmIdentifier.TElAlgorithmIdentifier Algorithm
        {
            get
            {
                return GetAlgorithm();
            }
            set
            {
                SetAlgorithm(value);
            }
        }

        public byte[] PublicKey
        {
            get
            {
                return GetPublicKey();
            }
            set
            {
                SetPublicKey(value);
            }
        }
    }

    /// <summary>
    /// Certificate template made of an optional validity window and subject, plus key info and an
    /// extension list, which always exist. When saved, the children carry context tags 164 ([4]
    /// validity), 165 ([5] subject), 166 ([6] key) and 169 ([9] extensions).
    /// </summary>
    [ComVisible(true)]
    public class TElCertTemplate : SBUtils.TSBDisposableBase
    {
        private SBRDN.TElRelativeDistinguishedName FSubject;
        private TElPublicKeyInfo FSubjectPublicKeyInfo;
        private TElOptionalValidity FValidity;
        private SBX509Ext.TElCertificateExtensions FExtensions;

        private SBRDN.TElRelativeDistinguishedName GetSubject()
        {
            return FSubject;
        }

        private void SetSubject(SBRDN.TElRelativeDistinguishedName Value)
        {
            FSubject = Value;
        }

        private TElOptionalValidity GetValidity()
        {
            return FValidity;
        }

        private void SetValidity(TElOptionalValidity Value)
        {
            FValidity = Value;
        }

        private TElPublicKeyInfo GetSubjectPublicKeyInfo()
        {
            return FSubjectPublicKeyInfo;
        }

        private SBX509Ext.TElCertificateExtensions GetCertificateExtensions()
        {
            return FExtensions;
        }

        /// <summary>
        /// Subject and Validity stay null until they are assigned or loaded, and SaveToTag treats
        /// null as absent. Key info and extensions are created here, and neither has a setter, so
        /// their getters return these objects until Destroy.
        /// </summary>
        public TElCertTemplate()
            : base()
        {
            FSubject = null;
            FValidity = null;
            FSubjectPublicKeyInfo = new TElPublicKeyInfo();
            FExtensions = new SBX509Ext.TElCertificateExtensions();
        }

        /// <summary>
        /// Frees all four parts, freeing the optional ones only when they are set. Objects assigned
        /// through Subject or Validity are freed here as well.
        /// </summary>
        public override void Destroy()
        {
            object TempObj;
            if (FSubject != null)
            {
                TempObj = FSubject;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FSubject = (SBRDN.TElRelativeDistinguishedName)(TempObj);
            }
            if (FValidity != null)
            {
                TempObj = FValidity;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FValidity = (TElOptionalValidity)(TempObj);
            }
            TempObj = FSubjectPublicKeyInfo;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FSubjectPublicKeyInfo = (TElPublicKeyInfo)(TempObj);
            TempObj = FExtensions;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FExtensions = (SBX509Ext.TElCertificateExtensions)(TempObj);
            base.Destroy();
        }

        public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // Children are added in the order validity, subject, key, extensions, and the two
            // optional ones are left out when null.
            Tag.TagId = 48;
            SBASN1Tree.TElASN1ConstrainedTag TempTag;
            if (FValidity != null)
            {
                TempTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
                // TElOptionalValidity.SaveToTag sets its own tag to 48, so the context tag 164
                // must be assigned after that call. Swapping the two lines would leave the
                // validity child tagged as a plain SEQUENCE.
                FValidity.SaveToTag(TempTag);
                TempTag.TagId = 164;
            }
            if (FSubject != null)
            {
                TempTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
                FSubject.SaveToTag(TempTag);
                TempTag.TagId = 165;
            }
            // This field is always written. TElPublicKeyInfo.SaveToTag already sets 166, so the
            // assignment after it only repeats that value.
            TempTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
            FSubjectPublicKeyInfo.SaveToTag(TempTag);
            TempTag.TagId = 166;
            SBX509Ext.TElExtensionWriter TempWriter;
            TempWriter = new SBX509Ext.TElExtensionWriter(FExtensions, false);
            try
            {
                SBASN1Tree.TElASN1SimpleTag TempTag1;
                TempTag1 = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                TempTag1.WriteHeader = false;
                byte[] TempBuffer;
                // The first byte of the block returned by WriteExtensions is overwritten with 169.
                // This turns its outer tag into constructed [9] and keeps the length and contents.
                // Because the tag has no header, it emits those bytes as they are.
                TempBuffer = TempWriter.WriteExtensions();
                try
                {
                    TempBuffer[0] = 169;
                    TempTag1.Content = TempBuffer;
                }
                finally
                {
                    SBUtils.__Global.ReleaseArray(ref TempBuffer);
                }
            }
            finally
            {
                // The writer is freed in finally, so it is released even when encoding throws.
                object TempObj;
                TempObj = TempWriter;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                TempWriter = (SBX509Ext.TElExtensionWriter)(TempObj);
            }
        }

        public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // Limits a template to at most nine children. Any count from zero to nine passes,
            // including an empty template.
            if (!((Tag.Count >= 0) && (Tag.Count <= 9)))
            {
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
            }
            int tv1 = Tag.Count - 1;
            for (int i = 0; i <= tv1; i++)
            {
                SBASN1Tree.TElASN1CustomTag TempTag = Tag.GetField(i);
                // Children are handled by tag id alone, in any order, and tags other than 164,
                // 165, 166 and 169 are skipped without error. A repeated 164 or 165 creates a new
                // object and replaces the field each time. A 166 reloads the existing key info
                // object in place.
                if (TempTag.TagId == 164)
                {
                    FValidity = new TElOptionalValidity();
                    FValidity.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)(TempTag));
                }
                else if (TempTag.TagId == 165)
                {
                    FSubject = new SBRDN.TElRelativeDistinguishedName();
                    FSubject.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)(TempTag), false);
                }
                else if (TempTag.TagId == 166)
                {
                    FSubjectPublicKeyInfo.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)(TempTag));
                }
                else if (TempTag.TagId == 169)
                {
                    SBASN1Tree.TElASN1ConstrainedTag SeqTag = (SBASN1Tree.TElASN1ConstrainedTag)(TempTag);
                    // Existing extensions are cleared only when a [9] child appears. Loading a
                    // template that has no such child into this object keeps its earlier
                    // extensions.
                    FExtensions.ClearExtensions();
                    SBX509Ext.TElExtensionReader Reader;
                    Reader = new SBX509Ext.TElExtensionReader(FExtensions, false);
                    try
                    {
                        int tv2 = SeqTag.Count - 1;
                        for (int j = 0; j <= tv2; j++)
                        {
                            SBASN1Tree.TElASN1ConstrainedTag TempSeqTag;
                            TempSeqTag = (SBASN1Tree.TElASN1ConstrainedTag)(SeqTag.GetField(j));
                            // Each extension must be a SEQUENCE of OID (tag 6), optional BOOLEAN critical
                            // (tag 1) and OCTET STRING value (tag 4), in that order.
                            if (!TempSeqTag.CheckType(48, true))
                            {
                                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                            }
                            SBASN1Tree.TElASN1SimpleTag STag = (SBASN1Tree.TElASN1SimpleTag)(TempSeqTag.GetField(0));
                            if (!STag.CheckType(6, false))
                            {
                                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                            }
                            byte[] ExtnIDBuf = STag.Content;
                            try
                            {
                                STag = (SBASN1Tree.TElASN1SimpleTag)(TempSeqTag.GetField(1));
                                bool TempIsCritical = false;
                                // ValueIndex records where the OCTET STRING sits. With a critical
                                // flag the fields are OID, BOOLEAN and value, so the value is at
                                // index 2. Without the flag the value follows the OID at index 1,
                                // and criticality stays false.
                                int ValueIndex = 1;
                                if (STag.CheckType(1, false))
                                {
                                    TempIsCritical = SBASN1Tree.__Global.ASN1ReadBoolean(STag);
                                    ValueIndex = 2;
                                }
                                STag = (SBASN1Tree.TElASN1SimpleTag)(TempSeqTag.GetField(ValueIndex));
                                if (!STag.CheckType(4, false))
                                {
                                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                                }
                                byte[] ExtnValue = STag.Content;
                                try
                                {
                                    // The reader, created over FExtensions, receives the raw OID
                                    // content, the critical flag and the OCTET STRING content. The
                                    // two buffers are then released in reverse order of
                                    // acquisition by the nested finally blocks.
                                    Reader.ParseExtension(ExtnIDBuf, TempIsCritical, ExtnValue);
                                }
                                finally
                                {
                                    SBUtils.__Global.ReleaseArray(ref ExtnValue);
                                }
                            }
                            finally
                            {
                                SBUtils.__Global.ReleaseArray(ref ExtnIDBuf);
                            }
                        }
                    }
                    finally
                    {
                        object TempObj;
                        TempObj = Reader;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        Reader = (SBX509Ext.TElExtensionReader)(TempObj);
                    }
                }
            }
        }

        public SBRDN.TElRelativeDistinguishedName Subject
        {
            get
            {
                return GetSubject();
            }
            set
            {
                SetSubject(value);
            }
        }

        public TElPublicKeyInfo SubjectPublicKeyInfo
        {
            get
            {
                return GetSubjectPublicKeyInfo();
            }
        }

        public TElOptionalValidity Validity
        {
            get
            {
                return GetValidity();
            }
            set
            {
                SetValidity(value);
            }
        }

        public SBX509Ext.TElCertificateExtensions Extensions
        {
            get
            {
                return GetCertificateExtensions();
            }
        }
    }

    /// <summary>
    /// Control attribute that carries a body part reference, integer certificate references, a
    /// replace flag and a certificate template. It is encoded as a SEQUENCE of exactly those four
    /// elements, in that order.
    /// </summary>
    [ComVisible(true)]
    public class TElModCertificationRequestAttribute : TElControlAttribute
    {

        public class MetaClass : TElControlAttribute.MetaClass
        {
            
            #region Class variables

            internal static readonly TElModCertificationRequestAttribute.MetaClass fInstance = new TElModCertificationRequestAttribute.MetaClass();
            #endregion

            #region Properties dispatching routines


            public static TElModCertificationRequestAttribute.MetaClass Instance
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
                    return typeof(TElModCertificationRequestAttribute);
                }
            }

            #endregion

            #region Invocation routines

            public override object @new()
            {
                return new TElModCertificationRequestAttribute();
            }
            
            #endregion
        }
            
        private TElBodyPartPath FPKIDataReference;
        /// <summary>
        /// Written as a SEQUENCE of INTEGERs. An empty array gives an empty SEQUENCE.
        /// </summary>
        private int[] FCertReferences;
        /// <summary>
        /// The constructor sets this to true. It is written as the BOOLEAN third element.
        /// </summary>
        private bool FReplace;
        private TElCertTemplate FCertTemplate;

        protected override byte[] GetOID()
        {
            return (byte[])(SBConstants.__Global.SB_CMC_OID_MOD_CERT_TEMPLATE);
        }

        private TElBodyPartPath GetPKIDataReference()
        {
            return FPKIDataReference;
        }

        private int[] GetCertReferences()
        {
            return FCertReferences;
        }

        private void SetCertReferences(int[] Value)
        {
            FCertReferences = SBUtils.__Global.CloneArray(Value);
        }

        private bool GetReplace()
        {
            return FReplace;
        }

        private void SetReplace(bool Value)
        {
            FReplace = Value;
        }

        private TElCertTemplate GetCertTemplate()
        {
            return FCertTemplate;
        }

        /// <summary>
        /// Replace starts as true and the reference list starts empty. The path and template
        /// objects are created here and stay owned by this instance until Destroy.
        /// </summary>
        public TElModCertificationRequestAttribute()
            : base()
        {
            FPKIDataReference = new TElBodyPartPath();
            SBUtils.__Global.SetLength(ref FCertReferences, 0);
            FReplace = true;
            FCertTemplate = new TElCertTemplate();
        }

        public override void Destroy()
        {
            object TempObj = FPKIDataReference;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FPKIDataReference = (TElBodyPartPath)(TempObj);
            TempObj = FCertTemplate;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FCertTemplate = (TElCertTemplate)(TempObj);
            base.Destroy();
        }

        /// <summary>
        /// Builds a new tree on each call, so the output reflects the current field values. The
        /// returned flag and Size come from PDUTag.SaveToBuffer, and the finally block frees PDUTag
        /// even if a child's SaveToTag throws.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool TempResult;
            SBASN1Tree.TElASN1ConstrainedTag PDUTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                SBASN1Tree.TElASN1ConstrainedTag Seq1;
                SBASN1Tree.TElASN1SimpleTag Tag;
                PDUTag.TagId = 48;
                Seq1 = (SBASN1Tree.TElASN1ConstrainedTag)(PDUTag.GetField(PDUTag.AddField(true)));
                FPKIDataReference.SaveToTag(Seq1);
                Seq1 = (SBASN1Tree.TElASN1ConstrainedTag)(PDUTag.GetField(PDUTag.AddField(true)));
                Seq1.TagId = 48;
                // For FCertReferences of { 3, 7 }, tv1 is 1 and two INTEGER children holding 3 and
                // 7 are added. A null or empty array makes tv1 equal -1 and leaves the SEQUENCE
                // empty.
                int tv1 = (FCertReferences == null ? 0 : ((System.Array)FCertReferences).Length) - 1;
                for (int i = 0; i <= tv1; i++)
                {
                    Tag = (SBASN1Tree.TElASN1SimpleTag)(Seq1.GetField(Seq1.AddField(false)));
                    SBASN1Tree.__Global.ASN1WriteInteger(Tag, FCertReferences[i]);
                }
                Tag = (SBASN1Tree.TElASN1SimpleTag)(PDUTag.GetField(PDUTag.AddField(false)));
                SBASN1Tree.__Global.ASN1WriteBoolean(Tag, FReplace);
                Seq1 = (SBASN1Tree.TElASN1ConstrainedTag)(PDUTag.GetField(PDUTag.AddField(true)));
                // FCertTemplate.SaveToTag sets the SEQUENCE tag on the new child itself.
                FCertTemplate.SaveToTag(Seq1);
                TempResult = PDUTag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            }
            finally
            {
                object TempObj;
                TempObj = PDUTag;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                PDUTag = (SBASN1Tree.TElASN1ConstrainedTag)(TempObj);
            }
            return TempResult;
        }

        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            SBASN1Tree.TElASN1ConstrainedTag PDUTag;
            PDUTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // Here PDUTag serves as a container for the top-level elements found in the
                // buffer. Exactly one element is required, and that element is the attribute
                // SEQUENCE itself.
                if (!PDUTag.LoadFromBuffer(Buffer, StartIndex, Size) || (PDUTag.Count != 1))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
                SBASN1Tree.TElASN1ConstrainedTag Tag = (SBASN1Tree.TElASN1ConstrainedTag)(PDUTag.GetField(0));
                SBASN1Tree.TElASN1ConstrainedTag Seq1;
                SBASN1Tree.TElASN1SimpleTag Elem1;
                // The four children must be SEQUENCE, SEQUENCE, BOOLEAN and SEQUENCE. This check
                // runs before any field changes, so a value with the wrong shape leaves the object
                // as it was.
                if (!Tag.CheckType(48, true) || (Tag.Count != 4) || (!Tag.GetField(0).CheckType(48, true)) || (!Tag.GetField(1).CheckType(48, true)) || (!Tag.GetField(2).CheckType(1, false)) || (!Tag.GetField(3).CheckType(48, true)))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
                // From here on, fields are replaced one after another. A later error, such as a
                // certificate reference that is not an INTEGER, throws after FPKIDataReference and
                // FCertReferences have already changed.
                FPKIDataReference = new TElBodyPartPath();
                FPKIDataReference.LoadFromTag(Tag.GetField(0));
                Seq1 = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1));
                // The array is sized to the child count first and then filled by index. An empty
                // SEQUENCE yields an empty array.
                SBUtils.__Global.SetLength(ref FCertReferences, Seq1.Count);
                int tv1 = Seq1.Count - 1;
                for (int i = 0; i <= tv1; i++)
                {
                    Elem1 = (SBASN1Tree.TElASN1SimpleTag)(Seq1.GetField(i));
                    if (!Elem1.CheckType(2, false))
                    {
                        throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                    }
                    FCertReferences[i] = SBASN1Tree.__Global.ASN1ReadInteger(Elem1);
                }
                Elem1 = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(2));
                // The BOOLEAN type of this element was already checked above, so it is read
                // directly.
                FReplace = SBASN1Tree.__Global.ASN1ReadBoolean(Elem1);
                Seq1 = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(3));
                // A new template takes the place of FCertTemplate, so its key info and extensions
                // start empty instead of being merged with earlier content.
                FCertTemplate = new TElCertTemplate();
                FCertTemplate.LoadFromTag(Seq1);
            }
            finally
            {
                object TempObj;
                TempObj = PDUTag;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                PDUTag = (SBASN1Tree.TElASN1ConstrainedTag)(TempObj);
            }
        }

        public byte[] OID => GetOID();
        public TElBodyPartPath PKIDataReference => GetPKIDataReference();
        public int[] CertReferences
        {
            get
            {
                return GetCertReferences();
            }
            set
            {
                SetCertReferences(value);
            }
        }

        public bool Replace
        {
            get
            {
                return GetReplace();
            }
            set
            {
                SetReplace(value);
            }
        }

        public TElCertTemplate CertTemplate => GetCertTemplate();

        /// <summary>
        /// Returns the shared MetaClass object, the same one that MetaClass.Instance exposes.
        /// </summary>
        public override TElControlAttribute.MetaClass GetMetaClass()
        {
            return TElModCertificationRequestAttribute.MetaClass.fInstance;
        }
    }
}
