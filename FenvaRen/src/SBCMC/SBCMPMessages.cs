/*
 * Converts several certificate-management control attributes, and the helper structures they
 * contain, to and from DER-encoded ASN.1, using SBASN1Tree tag objects as the intermediate form.
 * Saving builds a temporary tag tree from the object's fields and serializes it into the caller's
 * buffer. Loading parses the buffer into a temporary tree, checks the expected shape element by
 * element, fills the fields, and throws EElCertificateRequestError on any mismatch.
 * TElSinglePubInfo and TElPKIPublicationInfo are not attributes; they only read and write nested
 * tags that TElPublicationInformationAttribute hands them. Each attribute class has a singleton
 * MetaClass whose @new returns a fresh default instance.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SBCMC
{
    /// <summary>
    /// Control attribute whose value is a DER SEQUENCE of INTEGERs, one for each entry in
    /// BodyPartList, kept in list order.
    /// </summary>
    [ComVisible(true)]
    public class TElBatchResponsesAttribute : TElControlAttribute
    {
        /// <summary>
        /// Starts as an empty array, never null, so the save loop writes an empty SEQUENCE when
        /// nothing has been set.
        /// </summary>
        private int[] FBodyPartList;

        protected override byte[] GetOID()
        {
            return SBConstants.__Global.SB_CMC_OID_BATCH_RESPONSES;
        }

        /// <summary>
        /// Returns the stored array itself rather than a copy, so a caller that edits the returned
        /// array changes what the next save writes.
        /// </summary>
        private int[] GetBodyPartList()
        {
            return FBodyPartList;
        }

        /// <summary>
        /// Stores a clone, so later edits to the caller's array do not reach this attribute.
        /// </summary>
        private void SetBodyPartList(int[] Value)
        {
            FBodyPartList = SBUtils.__Global.CloneArray(Value);
        }


        public TElBatchResponsesAttribute()
        {
            SBUtils.__Global.SetLength(ref FBodyPartList, 0);
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FBodyPartList);
            base.Destroy();
        }

        /// <summary>
        /// Builds a SEQUENCE with one INTEGER child per body part and lets the tag serialize
        /// itself, so the return value and the updated Size come from Tag.SaveToBuffer. The
        /// temporary tree is freed in the finally block even when encoding throws.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag;
            int I;
            int Cnt;
            SBASN1Tree.TElASN1SimpleTag T;
            bool Result;

            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // 48 is the DER tag byte of a constructed SEQUENCE.
                Tag.TagId = 48;
                {
                    int[] List = FBodyPartList;
                    int ListLen;

                    if (List != null)
                        ListLen = List.Length;
                    else
                        ListLen = 0;

                    // A null array counts as length 0, which gives Cnt = -1 and skips the loop
                    // below.
                    Cnt = ListLen - 1;
                }

                {
                    // Counting loop idiom: with 3 entries, Cnt goes from 2 to 3 and the body runs
                    // for I = 0, 1, 2; when the list is empty the if skips it.
                    I = 0;

                    if (I <= Cnt)
                    {
                        Cnt = Cnt + 1;

                        do
                        {
                            // AddField(false) appends a primitive child and returns its index,
                            // which GetField turns back into the new tag for writing.
                            T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
                            SBASN1Tree.__Global.ASN1WriteInteger(T, FBodyPartList[I]);
                            I = I + 1;
                        }
                        while (I != Cnt);
                    }
                }

                Result = Tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            }
            finally
            {
                object Obj = Tag;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Tag = (SBASN1Tree.TElASN1ConstrainedTag)(Obj);
            }

            return Result;
        }

        /// <summary>
        /// Accepts only a buffer that parses into exactly one top-level element, and that element
        /// must be a constructed SEQUENCE whose children are all INTEGERs.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag;
            SBASN1Tree.TElASN1ConstrainedTag A;
            int I;
            int Cnt;
            SBASN1Tree.TElASN1SimpleTag T;

            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();

            try
            {
                // The Count check rejects empty input as well as input holding more than one
                // top-level element.
                if (!Tag.LoadFromBuffer(Buffer, StartIndex, Size) || Tag.Count != 1) {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                A = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
                if (!A.CheckType(48, true)) {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
                // The array is resized before the children are checked, so when a later child
                // fails the type check, FBodyPartList is left at the new length with only the
                // entries read so far filled in.
                SBUtils.__Global.SetLength(ref FBodyPartList, A.Count);
                Cnt = A.Count - 1;
                I = 0;
                if (I <= Cnt) {
                    Cnt = Cnt + 1;
                    do
                    {
                        T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(A.GetField(I));
                        // 2 is the primitive INTEGER tag; any other child type ends the load with
                        // an exception.
                        if (!T.CheckType(2, false)) {
                            throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                        }
                        FBodyPartList[I] = SBASN1Tree.__Global.ASN1ReadInteger(T);
                        I = I + 1;
                    }
                    while (I != Cnt);
                }
            }
            finally
            {
                // The temporary tree is freed on both the success path and the exception path; the
                // parsed integers have already been copied into FBodyPartList.
                object obj = Tag;
                SBUtils.__Global.FreeAndNil(ref obj);
                Tag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
            }
        }

        /// <summary>
        /// The identifier comes from GetOID, which each attribute subclass overrides with its own
        /// constant.
        /// </summary>
        public byte[] OID
        {
            get { return GetOID(); }
        }

        public int[] BodyPartList
        {
            get
            {
                TElBatchResponsesAttribute Self = this;
                return Self.GetBodyPartList();
            }

            set
            {
                TElBatchResponsesAttribute Self = this;
                Self.SetBodyPartList(value);
            }
        }

        /// <summary>
        /// Hands out the shared MetaClass singleton, so every instance of this class returns the
        /// same object.
        /// </summary>
        public override TElControlAttribute.MetaClass GetMetaClass()
        {
            return TElBatchResponsesAttribute.MetaClass.fInstance;
        }


        new public class MetaClass : TElControlAttribute.MetaClass
        {
            internal static readonly MetaClass fInstance;

            public MetaClass()
            {
            }

            public static MetaClass Instance
            {
                get { return fInstance; }
            }

            public override Type ActualType
            {
                get { return typeof(TElBatchResponsesAttribute); }
            }

            #region Class overriden methods

            /// <summary>
            /// The static constructor builds the single instance that Instance and GetMetaClass
            /// return.
            /// </summary>
            static MetaClass()
            {
                fInstance = new MetaClass();
            }

#pragma warning disable 109
            /// <summary>
            /// Returns an object with an empty BodyPartList, the same as the public constructor.
            /// </summary>
            public override Object @new()
#pragma warning restore
            {
                return new TElBatchResponsesAttribute();
            }

            #endregion
        }
    }

    /// <summary>
    /// Control attribute whose whole value is a single DER OCTET STRING that wraps the
    /// PopLinkRandom bytes.
    /// </summary>
    [ComVisible(true)]
    public class TElPopLinkRandomAttribute : TElControlAttribute
    {
        /// <summary>
        /// Starts as an empty array; the setter clones its input, while LoadFromBuffer stores the
        /// parsed array directly.
        /// </summary>
        private byte[] FPopLinkRandom;

        protected override byte[] GetOID()
        {
            return SBConstants.__Global.SB_CMC_OID_POP_LINK_RANDOM;
        }

        private byte[] GetPopLinkRandom()
        {
            return FPopLinkRandom;
        }

        private void SetPopLinkRandom(byte[] Value)
        {
            FPopLinkRandom = SBUtils.__Global.CloneArray(Value);
        }


        public TElPopLinkRandomAttribute()
        {
            FPopLinkRandom = SBUtils.__Global.EmptyArray();
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FPopLinkRandom);
            base.Destroy();
        }

        /// <summary>
        /// Size is the free space in Buffer on entry and the encoded length on exit. For example, a
        /// 16-byte value encodes to 18 bytes, so with Size = 10 the method sets Size = 18, returns
        /// false and writes nothing; with Size = 32 it copies 18 bytes at StartIndex and returns
        /// true.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            byte[] V;
            bool Result;

            V = SBASN1.__Global.WriteOctetString(FPopLinkRandom);
            try
            {
                {
                    byte[] Encoded = V;
                    int EncodedLen;

                    if (Encoded != null)
                        EncodedLen = Encoded.Length;
                    else
                        EncodedLen = 0;

                    // When the space is too small, only the needed length is reported back, so the
                    // caller can enlarge the buffer and call again.
                    if (EncodedLen > Size)
                    {
                        {
                            byte[] Src = V;
                            int SrcLen;

                            if (Src != null)
                                SrcLen = Src.Length;
                            else
                                SrcLen = 0;

                            Size = SrcLen;
                        }
                        Result = false;
                    }
                    else
                    {
                        {
                            byte[] Src = V;
                            int SrcLen;

                            if (Src != null)
                                SrcLen = Src.Length;
                            else
                                SrcLen = 0;

                            Size = SrcLen;
                        }
                        Result = true;
                        // The copy runs after Size has been set to the encoded length, so it never
                        // writes more bytes than the encoding holds.
                        SBUtils.__Global.SBMove(V, 0, Buffer, StartIndex, Size);
                    }
                }
            }
            finally
            {
                // The encoded temporary is released whether or not the copy ran.
                SBUtils.__Global.ReleaseArray(ref V);
            }
            return Result;
        }

        /// <summary>
        /// Copies Size bytes from StartIndex into a new array, reads one primitive value from it,
        /// and keeps that value's content bytes as PopLinkRandom.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            int HeaderSize;
            byte[] V;

            HeaderSize = 0;
            V = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref HeaderSize);
            {
                byte[] Value = V;
                int ValueLen;

                if (Value != null)
                    ValueLen = Value.Length;
                else
                    ValueLen = 0;

                // Rejects an empty value, and also any value whose parsed header is not exactly
                // four bytes long; in both cases the old PopLinkRandom stays as it was.
                if (ValueLen == 0 || HeaderSize != 4)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
            }

            FPopLinkRandom = V;
        }

        public byte[] OID
        {
            get { return GetOID(); }
        }

        /// <summary>
        /// The getter returns the stored array without copying it; the setter stores a clone of
        /// what it is given.
        /// </summary>
        public byte[] PopLinkRandom
        {
            get
            {
                TElPopLinkRandomAttribute Self = this;
                return Self.GetPopLinkRandom();
            }

            set
            {
                TElPopLinkRandomAttribute Self = this;
                Self.SetPopLinkRandom(value);
            }
        }

        /// <summary>
        /// Returns the shared singleton of the nested MetaClass.
        /// </summary>
        public override TElControlAttribute.MetaClass GetMetaClass()
        {
            return TElPopLinkRandomAttribute.MetaClass.fInstance;
        }


        new public class MetaClass : TElControlAttribute.MetaClass
        {
            internal static readonly MetaClass fInstance;

            public MetaClass()
            {
            }

            public static MetaClass Instance
            {
                get { return fInstance; }
            }

            public override Type ActualType
            {
                get { return typeof(TElPopLinkRandomAttribute); }
            }

            #region Class overriden methods

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

#pragma warning disable 109
            public override Object @new()
#pragma warning restore
            {
                return new TElPopLinkRandomAttribute();
            }

            #endregion
        }
    }

    /// <summary>
    /// One publication entry: an INTEGER method followed by an optional general name for the
    /// location. It is read and written only as a nested tag inside TElPKIPublicationInfo.
    /// </summary>
    [ComVisible(true)]
    public class TElSinglePubInfo : SBUtils.TSBDisposableBase
    {
        private int FPubMethod;
        /// <summary>
        /// Null when no location is present; SaveToTag then writes only the method, and Destroy
        /// frees whatever object is stored here, including one assigned through PubLocation.
        /// </summary>
        private SBX509Ext.TElGeneralName FPubLocation;

        private int GetPubMethod()
        {
            return FPubMethod;
        }

        private void SetPubMethod(int Value)
        {
            FPubMethod = Value;
        }

        private SBX509Ext.TElGeneralName GetPubLocation()
        {
            return FPubLocation;
        }

        private void SetPubLocation(SBX509Ext.TElGeneralName Value)
        {
            FPubLocation = Value;
        }

        /// <summary>
        /// Expects a SEQUENCE with one or two children whose first child is an INTEGER; a second
        /// child, when present, must load as a general name, otherwise an exception is thrown.
        /// </summary>
        protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            if (!Tag.CheckType(48, true) || Tag.Count < 1 || Tag.Count > 2 || !Tag.GetField(0).CheckType(2, false))
            {
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
            }

            SBASN1Tree.TElASN1SimpleTag T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0));
            FPubMethod = SBASN1Tree.__Global.ASN1ReadInteger(T);
            if (Tag.Count == 2)
            {
                // A new general name object is created on every load that has a location, and its
                // own LoadFromTag result decides whether the load succeeds.
                FPubLocation = new SBX509Ext.TElGeneralName();
                if (!FPubLocation.LoadFromTag(Tag.GetField(1)))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
            }
        }

        /// <summary>
        /// Sets the given tag to a SEQUENCE and appends the method and then, if set, the location,
        /// in the order LoadFromTag reads them back.
        /// </summary>
        protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            SBASN1Tree.TElASN1SimpleTag T;

            Tag.TagId = 48;
            T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
            SBASN1Tree.__Global.ASN1WriteInteger(T, FPubMethod);
            if (FPubLocation != null)
            {
                // The location is written into a primitive child slot and TElGeneralName.SaveToTag
                // fills in its actual encoding.
                T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
                FPubLocation.SaveToTag(T);
            }
        }


        public TElSinglePubInfo()
        {
            FPubMethod = 0;
            FPubLocation = null;
        }

        /// <summary>
        /// Frees the location object only when one is set, then lets the base class finish
        /// disposal.
        /// </summary>
        public override void Destroy()
        {
            if (FPubLocation != null)
            {
                object Obj = FPubLocation;
                SBUtils.__Global.FreeAndNil(ref Obj);
                FPubLocation = (SBX509Ext.TElGeneralName)(Obj);
            }

            base.Destroy();
        }

        public int PubMethod
        {
            get
            {
                TElSinglePubInfo Self = this;
                return Self.GetPubMethod();
            }

            set
            {
                TElSinglePubInfo Self = this;
                Self.SetPubMethod(value);
            }
        }

        public SBX509Ext.TElGeneralName PubLocation
        {
            get
            {
                TElSinglePubInfo Self = this;
                return Self.GetPubLocation();
            }

            set
            {
                TElSinglePubInfo Self = this;
                Self.SetPubLocation(value);
            }
        }
    }

    /// <summary>
    /// Publication request: an INTEGER action followed by an optional SEQUENCE of TElSinglePubInfo
    /// entries, all owned by this object.
    /// </summary>
    [ComVisible(true)]
    public class TElPKIPublicationInfo : SBUtils.TSBDisposableBase
    {
        private int FAction;
        /// <summary>
        /// Holds only TElSinglePubInfo objects created by AddInfo; Destroy and RemoveInfo free
        /// them.
        /// </summary>
        private ArrayList FPubInfos;

        private int GetAction()
        {
            return FAction;
        }

        private void SetAction(int Value)
        {
            FAction = Value;
        }

        /// <summary>
        /// Bounds-checks Index before the cast, so an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException instead of returning null.
        /// </summary>
        private TElSinglePubInfo GetInfo(int Index)
        {
            if (Index < 0 || Index >= FPubInfos.Count)
            {
                throw new ArgumentOutOfRangeException("Index out of range");
            }

            return FPubInfos[Index] as TElSinglePubInfo;
        }

        private int GetCount()
        {
            return FPubInfos.Count;
        }

        /// <summary>
        /// Expects a SEQUENCE with an INTEGER action and, optionally, a second child that must
        /// itself be a SEQUENCE; each element of that inner SEQUENCE becomes a new
        /// TElSinglePubInfo.
        /// </summary>
        protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            if (!Tag.CheckType(48, true) || Tag.Count < 1 || Tag.Count > 2 || !Tag.GetField(0).CheckType(2, false) || Tag.Count == 2 && !(Tag.GetField(1).CheckType(48, true)))
            {
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
            }

            SBASN1Tree.TElASN1SimpleTag T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0));
            // The action is stored before the optional list is read, so it stays set even when a
            // later entry fails to load.
            FAction = SBASN1Tree.__Global.ASN1ReadInteger(T);
            if (Tag.Count == 2)
            {

                SBASN1Tree.TElASN1ConstrainedTag List = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1));
                int Cnt = List.Count - 1;

                {
                    int I = 0;

                    if (I <= Cnt)
                    {
                        Cnt = Cnt + 1;

                        do
                        {
                            SBASN1Tree.TElASN1ConstrainedTag Item = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(List.GetField(I));
                            // AddInfo returns the index of the new entry, and GetInfo fetches it
                            // so it can be filled in place. New entries are appended after any
                            // already held, because the list is not cleared before loading.
                            this.GetInfo(this.AddInfo()).LoadFromTag(Item);
                            I++;
                        }
                        while (I != Cnt);
                    }
                }
            }
        }

        /// <summary>
        /// Always writes the action; the list of entries is written only when there is something to
        /// publish.
        /// </summary>
        protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            SBASN1Tree.TElASN1SimpleTag T;
            SBASN1Tree.TElASN1ConstrainedTag A;
            SBASN1Tree.TElASN1ConstrainedTag Item;
            int I;
            int Cnt;

            Tag.TagId = 48;
            T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
            SBASN1Tree.__Global.ASN1WriteInteger(T, FAction);
            // For example, Action = 0 with two entries produces a SEQUENCE holding only the
            // INTEGER, and Action = 1 with no entries does the same; the entries are written only
            // when the action is non-zero and at least one entry exists.
            if (FAction != 0 && FPubInfos.Count > 0)
            {
                // AddField(true) appends a constructed child that holds the list SEQUENCE.
                A = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
                A.TagId = 48;
                {
                    Cnt = FPubInfos.Count - 1;
                    I = 0;

                    if (I <= Cnt)
                    {
                        Cnt = Cnt + 1;

                        do
                        {
                            // Each entry gets its own constructed child, which
                            // TElSinglePubInfo.SaveToTag turns into a SEQUENCE.
                            Item = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(A.GetField(A.AddField(true)));
                            (FPubInfos[I] as TElSinglePubInfo).SaveToTag(Item);
                            I = I + 1;
                        }
                        while (I != Cnt);
                    }
                }
            }
        }


        public TElPKIPublicationInfo()
        {
            FAction = 0;
            FPubInfos = new ArrayList();
        }

        /// <summary>
        /// Frees every entry first and then the list, since the entries are reachable only through
        /// the list.
        /// </summary>
        public override void Destroy()
        {
            int I;
            int Cnt;
            TElSinglePubInfo A;
            object Obj;

            {
                Cnt = FPubInfos.Count - 1;
                I = 0;

                if (I <= Cnt)
                {
                    Cnt = Cnt + 1;

                    do
                    {
                        {
                            Obj = FPubInfos[I] as TElSinglePubInfo;
                            SBUtils.__Global.FreeAndNil(ref Obj);
                            A = (TElSinglePubInfo)(Obj);
                        }
                        I = I + 1;
                    }
                    while (I != Cnt);
                }
            }

            {
                Obj = FPubInfos;
                SBUtils.__Global.FreeAndNil(ref Obj);
                FPubInfos = (ArrayList)(Obj);
            }

            base.Destroy();
        }

        /// <summary>
        /// Creates an empty entry (method 0, no location) and returns its index in the list.
        /// </summary>
        public int AddInfo()
        {
            return FPubInfos.Add(new TElSinglePubInfo());
        }

        /// <summary>
        /// Range-checks Idx, frees the entry, then removes its slot, so indexes of the later
        /// entries shift down by one.
        /// </summary>
        public void RemoveInfo(int Idx)
        {
            TElSinglePubInfo I;
            object Obj;

            if (Idx < 0 || Idx >= FPubInfos.Count)
            {
                throw new ArgumentOutOfRangeException("Index out of range");
            }

            Obj = FPubInfos[Idx] as TElSinglePubInfo;
            SBUtils.__Global.FreeAndNil(ref Obj);
            I = (TElSinglePubInfo)(Obj);
            FPubInfos.RemoveAt(Idx);
        }

        public int Action
        {
            get
            {
                TElPKIPublicationInfo Self = this;
                return Self.GetAction();
            }
            set
            {
                TElPKIPublicationInfo Self = this;
                Self.SetAction(value);
            }
        }

        /// <summary>
        /// Read-only indexer exposed under the name Infos; out-of-range indexes throw through
        /// GetInfo.
        /// </summary>
        [IndexerName("Infos")]
        public TElSinglePubInfo this[int Index]
        {
            get
            {
                TElPKIPublicationInfo Self = this;
                return Self.GetInfo(Index);
            }
        }

        public int Count
        {
            get
            {
                TElPKIPublicationInfo Self = this;
                return Self.GetCount();
            }
        }
    }

    /// <summary>
    /// Control attribute that carries a SEQUENCE of three parts: the hash algorithm identifier, a
    /// SEQUENCE of certificate hash OCTET STRINGs, and a nested publication request.
    /// </summary>
    [ComVisible(true)]
    public class TElPublicationInformationAttribute : TElControlAttribute
    {
        /// <summary>
        /// Null until assigned or loaded, and must be set before SaveToBuffer, which calls
        /// SaveToTag on it directly. Destroy frees the object stored here.
        /// </summary>
        private SBAlgorithmIdentifier.TElAlgorithmIdentifier FHashAlgorithm;
        /// <summary>
        /// Each entry holds the raw hash bytes; neither the setter nor the load copies the arrays.
        /// </summary>
        private byte[][] FCertHashes;
        /// <summary>
        /// Created in the constructor and read-only from outside, so it is always present until
        /// Destroy frees it.
        /// </summary>
        private TElPKIPublicationInfo FPubInfo;

        protected override byte[] GetOID()
        {
            return SBConstants.__Global.SB_CMC_OID_PUBLISH_CERT;
        }

        private SBAlgorithmIdentifier.TElAlgorithmIdentifier GetHashAlgorithm()
        {
            return FHashAlgorithm;
        }

        private void SetHashAlgorithm(SBAlgorithmIdentifier.TElAlgorithmIdentifier Value)
        {
            FHashAlgorithm = Value;
        }

        private byte[][] GetCertHashes()
        {
            return FCertHashes;
        }

        private void SetCertHashes(byte[][] Value)
        {
            FCertHashes = Value;
        }

        private TElPKIPublicationInfo GetPubInfo()
        {
            return FPubInfo;
        }

        public TElPublicationInformationAttribute()
        {
            FHashAlgorithm = null;
            SBUtils.__Global.SetLength(ref FCertHashes, 0);
            FPubInfo = new TElPKIPublicationInfo();
        }

        public override void Destroy()
        {
            object Obj;

            if (FHashAlgorithm != null)
            {
                Obj = FHashAlgorithm;
                SBUtils.__Global.FreeAndNil(ref Obj);
                FHashAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)(Obj);
            }

            {
                Obj = FPubInfo;
                SBUtils.__Global.FreeAndNil(ref Obj);
                FPubInfo = (TElPKIPublicationInfo)(Obj);
            }

            base.Destroy();
        }

        /// <summary>
        /// Builds the three children in the fixed order that LoadFromBuffer checks, then serializes
        /// the tree; the return value and the updated Size come from Tag.SaveToBuffer.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag;
            SBASN1Tree.TElASN1ConstrainedTag A;
            int I;
            int Cnt;
            SBASN1Tree.TElASN1SimpleTag T;
            bool Result;

            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                Tag.TagId = 48;
                A = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
                // The algorithm identifier writes its own SEQUENCE into the first constructed
                // child.
                FHashAlgorithm.SaveToTag(A);
                A = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
                A.TagId = 48;
                {
                    byte[][] Hashes = FCertHashes;
                    int HashCount;

                    if (Hashes != null)
                        HashCount = Hashes.Length;
                    else
                        HashCount = 0;

                    // A null hash array counts as empty and produces an empty inner SEQUENCE.
                    Cnt = HashCount - 1;
                }

                {
                    I = 0;

                    if (I <= Cnt)
                    {
                        Cnt = Cnt + 1;

                        do
                        {
                            T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(A.GetField(A.AddField(false)));
                            // With WriteHeader off, the tag emits Content as it is, and Content
                            // already holds a complete OCTET STRING encoding including its header,
                            // so the header is not written twice.
                            T.WriteHeader = false;
                            T.Content = SBASN1.__Global.WriteOctetString(FCertHashes[I]);
                            I = I + 1;
                        }
                        while (I != Cnt);
                    }
                }

                A = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
                // The third child is handed to the publication request, which fills in its own
                // SEQUENCE.
                FPubInfo.SaveToTag(A);
                Result = Tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            }
            finally
            {
                object Obj = Tag;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Tag = (SBASN1Tree.TElASN1ConstrainedTag)(Obj);
            }

            return Result;
        }

        /// <summary>
        /// Requires exactly one top-level SEQUENCE with exactly three children, the first two being
        /// SEQUENCEs; the third is validated by TElPKIPublicationInfo.LoadFromTag.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag;
            SBASN1Tree.TElASN1ConstrainedTag A;
            SBASN1Tree.TElASN1ConstrainedTag H;
            int I;
            int Cnt;
            SBASN1Tree.TElASN1SimpleTag T;

            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!Tag.LoadFromBuffer(Buffer, StartIndex, Size) || Tag.Count != 1) {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                A = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
                if (!A.CheckType(48, true) || A.Count != 3 || !A.GetField(0).CheckType(48, true) || !A.GetField(1).CheckType(48, true)) {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
                // Replaces the field with a new identifier created from the first child.
                FHashAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(A.GetField(0)));
                H = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(A.GetField(1));
                // The hash array is sized to the number of children before their types are
                // checked, so a non-OCTET STRING child leaves it partly filled when the exception
                // is thrown.
                SBUtils.__Global.SetLength(ref FCertHashes, H.Count);
                Cnt = H.Count - 1;
                I = 0;
                if (I <= Cnt) {
                    Cnt = Cnt + 1;
                    do
                    {
                        T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(H.GetField(I));
                        // 4 is the primitive OCTET STRING tag; Content then holds just the hash
                        // bytes, without the header.
                        if (!T.CheckType(4, false)) {
                            throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                        }
                        FCertHashes[I] = T.Content;
                        I = I + 1;
                    }
                    while (I != Cnt);
                }
                H = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(A.GetField(2));
                // Entries read here are appended to any that PubInfo already holds.
                FPubInfo.LoadFromTag(H);
            }
            finally
            {
                object obj = Tag;
                SBUtils.__Global.FreeAndNil(ref obj);
                Tag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
            }
        }

        public byte[] OID
        {
            get { return GetOID(); }
        }

        public SBAlgorithmIdentifier.TElAlgorithmIdentifier HashAlgorithm
        {
            get
            {
                TElPublicationInformationAttribute Self = this;
                return Self.GetHashAlgorithm();
            }

            set
            {
                TElPublicationInformationAttribute Self = this;
                Self.SetHashAlgorithm(value);
            }
        }

        public byte[][] CertHashes
        {
            get
            {
                TElPublicationInformationAttribute Self = this;
                return Self.GetCertHashes();
            }

            set
            {
                TElPublicationInformationAttribute Self = this;
                Self.SetCertHashes(value);
            }
        }

        /// <summary>
        /// Read-only: callers change the publication request through the returned object rather
        /// than by replacing it.
        /// </summary>
        public TElPKIPublicationInfo PubInfo
        {
            get
            {
                TElPublicationInformationAttribute Self = this;
                return Self.GetPubInfo();
            }
        }

        /// <summary>
        /// Returns the shared singleton of the nested MetaClass.
        /// </summary>
        public override TElControlAttribute.MetaClass GetMetaClass()
        {
            return TElPublicationInformationAttribute.MetaClass.fInstance;
        }


        new public class MetaClass : TElControlAttribute.MetaClass
        {
            internal static readonly MetaClass fInstance;

            public MetaClass()
            {
            }

            public static MetaClass Instance
            {
                get { return fInstance; }
            }

            public override Type ActualType
            {
                get { return typeof(TElPublicationInformationAttribute); }
            }

            #region Class overriden methods

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

#pragma warning disable 109
            public override Object @new()
#pragma warning restore
            {
                return new TElPublicationInformationAttribute();
            }

            #endregion
        }
    }

    /// <summary>
    /// Control attribute whose value is a SEQUENCE that wraps a non-empty SEQUENCE of body part
    /// references, each either an ID (INTEGER) or a path (SEQUENCE).
    /// </summary>
    [ComVisible(true)]
    public class TElControlProcessedAttribute : TElControlAttribute
    {
        /// <summary>
        /// Holds TElBodyPartReference objects. Destroy frees only the list itself, not the
        /// references in it.
        /// </summary>
        private ArrayList FBodyList;

        protected override byte[] GetOID()
        {
            return SBConstants.__Global.SB_CMC_OID_CONTROL_PROCESSED;
        }

        private TElBodyPartReference GetBodyList(int Index)
        {
            if (Index < 0 || Index >= FBodyList.Count)
            {
                throw new ArgumentOutOfRangeException("Index out of range");
            }

            return FBodyList[Index] as TElBodyPartReference;
        }

        private int GetBodyListCount()
        {
            return FBodyList.Count;
        }


        public TElControlProcessedAttribute()
        {
            FBodyList = new ArrayList();
        }

        public override void Destroy()
        {
            object Obj;

            {
                Obj = FBodyList;
                SBUtils.__Global.FreeAndNil(ref Obj);
                FBodyList = (ArrayList)(Obj);
            }

            base.Destroy();
        }

        /// <summary>
        /// Stores the caller's object as is and returns its index; no type check is done here.
        /// </summary>
        public int AddBodyPartReference(TElBodyPartReference Ref)
        {
            return FBodyList.Add(Ref);
        }

        /// <summary>
        /// Removes the slot only; the removed reference is not freed.
        /// </summary>
        public void RemoveBodyPartReferece(int Idx)
        {
            if (Idx < 0 || Idx >= FBodyList.Count)
            {
                throw new ArgumentOutOfRangeException("Index out of range");
            }

            FBodyList.RemoveAt(Idx);
        }

        /// <summary>
        /// Throws before building any tag when the list is empty, because the encoding needs at
        /// least one reference.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag;
            SBASN1Tree.TElASN1ConstrainedTag A;
            int I;
            int Cnt;
            object O;
            SBASN1Tree.TElASN1SimpleTag T;
            SBASN1Tree.TElASN1ConstrainedTag H;
            bool Result;

            if (FBodyList.Count < 1)
            {
                throw new SBPKCS10.EElCertificateRequestError("BodyList property should contain at least one value");
            }

            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                Tag.TagId = 48;
                A = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
                A.TagId = 48;
                {
                    Cnt = FBodyList.Count - 1;
                    I = 0;

                    if (I <= Cnt)
                    {
                        Cnt = Cnt + 1;

                        do
                        {
                            O = FBodyList[I];
                            // Body part IDs go into primitive children and paths into constructed
                            // ones; an object of any other subtype adds no element to the
                            // SEQUENCE.
                            if (O is TElBodyPartID)
                            {
                                T = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(A.GetField(A.AddField(false)));
                                (O as TElBodyPartID).SaveToTag(T);
                            }
                            else if (O is TElBodyPartPath)
                            {
                                H = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(A.GetField(A.AddField(true)));
                                (O as TElBodyPartPath).SaveToTag(H);
                            }
                            I = I + 1;
                        }
                        while (I != Cnt);
                    }
                }

                Result = Tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            }
            finally
            {
                object Obj = Tag;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Tag = (SBASN1Tree.TElASN1ConstrainedTag)(Obj);
            }

            return Result;
        }

        /// <summary>
        /// Requires one top-level SEQUENCE whose first child is itself a non-empty SEQUENCE, and
        /// rebuilds the reference list from that child's elements.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag;
            SBASN1Tree.TElASN1ConstrainedTag A;
            SBASN1Tree.TElASN1ConstrainedTag H;
            int I;
            int Cnt;
            SBASN1Tree.TElASN1SimpleTag S;
            TElBodyPartReference R;

            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!Tag.LoadFromBuffer(Buffer, StartIndex, Size) || Tag.Count != 1) {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                A = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
                if (!A.CheckType(48, true) || !A.GetField(0).CheckType(48, true)) {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                H = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(A.GetField(0));
                if (H.Count == 0) {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }
                // The list is cleared only after the outer shape has been checked, so input
                // rejected at that stage leaves the old references in place.
                FBodyList.Clear();
                Cnt = H.Count - 1;
                I = 0;
                if (I <= Cnt) {
                    Cnt = Cnt + 1;
                    do
                    {
                        // The element type decides the class: an INTEGER becomes a TElBodyPartID
                        // and a SEQUENCE becomes a TElBodyPartPath; any other type ends the load.
                        if (H.GetField(I).CheckType(2, false)) {
                            S = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(H.GetField(I));
                            R = new TElBodyPartID();
                            (R as TElBodyPartID).LoadFromTag(S);
                            FBodyList.Add(R);
                        }
                        else if (H.GetField(I).CheckType(48, true)) {
                            R = new TElBodyPartPath();
                            (R as TElBodyPartPath).LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(H.GetField(I)));
                            FBodyList.Add(R);
                        }
                        else {
                            throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                        }
                        I = I + 1;
                    }
                    while (I != Cnt);
                }
            }
            finally
            {
                object obj = Tag;
                SBUtils.__Global.FreeAndNil(ref obj);
                Tag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
            }
        }

        public byte[] OID
        {
            get { return GetOID(); }
        }

        /// <summary>
        /// Read-only indexer exposed under the name BodyList; indexes outside 0..BodyListCount-1
        /// throw.
        /// </summary>
        [IndexerName("BodyList")]
        public TElBodyPartReference this[int Index]
        {
            get
            {
                TElControlProcessedAttribute Self = this;
                return Self.GetBodyList(Index);
            }
        }

        public int BodyListCount
        {
            get
            {
                TElControlProcessedAttribute Self = this;
                return Self.GetBodyListCount();
            }
        }

        /// <summary>
        /// Returns the shared singleton of the nested MetaClass.
        /// </summary>
        public override TElControlAttribute.MetaClass GetMetaClass()
        {
            return TElControlProcessedAttribute.MetaClass.fInstance;
        }


        new public class MetaClass : TElControlAttribute.MetaClass
        {
            internal static readonly MetaClass fInstance;

            public MetaClass()
            {
            }

            public static MetaClass Instance
            {
                get { return fInstance; }
            }

            public override Type ActualType
            {
                get { return typeof(TElControlProcessedAttribute); }
            }

            #region Class overriden methods

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

#pragma warning disable 109
            public override Object @new()
#pragma warning restore
            {
                return new TElControlProcessedAttribute();
            }

            #endregion
        }
    }
}
