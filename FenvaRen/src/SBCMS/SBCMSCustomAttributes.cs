/*
 * Builds, parses and compares the CMS revocation-reference attribute, using ASN.1 trees from
 * SBASN1Tree. TElCMSRevocationRefs is the attribute value: a list of TElCMSRevocationRef records.
 * Each record holds lists of CRL identifiers and OCSP response identifiers plus an optional raw
 * "other" reference. SetValue walks down the parsed tree, calling each record's LoadFromTag, which
 * calls each OCSP identifier's LoadFromTag. GetValue walks the same path through SaveToTag to
 * re-encode the value. It re-encodes only while FRecalculateValue is set and otherwise returns a
 * copy of the cached FValue.
 */
using System;
using SBCRLStorage;
using SBCRL;
using SBConstants;
using System.Collections;
using SBUtils;
using SBRDN;
using SBCryptoProv;
using SBHashFunction;
using SBASN1Tree;
using SBOCSPClient;

namespace SBCMS
{
    /// <summary>
    /// Identifies one OCSP response by its responder, production time and a hash over its basic
    /// response encoding, so a stored reference can later be checked against a real response.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElCMSOCSPResponsesID : TSBDisposableBase
    {
        /// <summary>
        /// Holds the responder ID and the production time; Import and OCSPResponseMatches use its
        /// name, SHA1 key hash and time fields directly.
        /// </summary>
        protected internal TElCMSOCSPIdentifier FOCSPIdentifier = default(TElCMSOCSPIdentifier);
        /// <summary>
        /// Hash of the response's basic encoding, along with the algorithm that produced it;
        /// OCSPResponseMatches rehashes with this same algorithm.
        /// </summary>
        protected internal TElCMSHash FOCSPHash = default(TElCMSHash);

        /// <summary>
        /// Expects a SEQUENCE (tag 48) with one or two fields. The first must be a SEQUENCE holding
        /// the identifier. The optional second holds the hash.
        /// </summary>
        protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            // Clearing first means that a missing or unrecognised second field leaves the hash
            // empty instead of keeping values from a previous load.
            Clear();

            // Zero fields, more than two, or a first field that is not a constructed SEQUENCE all
            // give error 9221 before anything is read.
            if ((Tag.TagId != 48) || (Tag.Count < 1) || (Tag.Count > 2) ||
                !Tag.GetField(0).CheckType(48, true))
                throw new EElCMSError(9221, "Invalid OCSP responses ID");
            
            FOCSPIdentifier.LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)));

            // The hash is accepted either as a constructed SEQUENCE or as a primitive OCTET STRING
            // (tag 4), through two different LoadFromTag overloads. Any other second field is
            // skipped without error.
            if ((Tag.Count == 2) && Tag.GetField(1).CheckType(48, true))
                FOCSPHash.LoadFromTag((TElASN1ConstrainedTag)Tag.GetField(1));
            else if ((Tag.Count == 2) && Tag.GetField(1).CheckType(4, false))
                FOCSPHash.LoadFromTag(Tag.GetField(1));
        }
        
        /// <summary>
        /// Always writes both fields, identifier then hash, and always adds the hash as a
        /// constructed child, whichever form it was loaded from.
        /// </summary>
        protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            Tag.TagId = 48;
            TElASN1ConstrainedTag V=SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
            FOCSPIdentifier.SaveToTag(V);
            V=SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
            FOCSPHash.SaveToTag(V);
        }

        public TElCMSOCSPResponsesID()
        {
            FOCSPIdentifier = new TElCMSOCSPIdentifier();
            FOCSPHash = new TElCMSHash();
        }

        /// <summary>
        /// Each field passes through an object local because a ref parameter must match its
        /// declared type exactly; the result is then cast back into the typed field before the base
        /// class is destroyed.
        /// </summary>
        public override void Destroy()
        {
            object TempObj;

            TempObj = FOCSPIdentifier;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FOCSPIdentifier = (TElCMSOCSPIdentifier)TempObj;
            TempObj = FOCSPHash;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FOCSPHash = (TElCMSHash)TempObj;
            base.Destroy();
        }

        public void Clear()
        {
            FOCSPIdentifier.Clear();
            FOCSPHash.Clear();
        }

        /// <summary>
        /// Appends nothing; it overwrites the identifier and hash from Response, hashing the
        /// response's basic encoding with HashAlgorithm (SHA-1 unless given). The hash function is
        /// created with a null crypto provider and is freed in a finally block even if hashing
        /// fails.
        /// </summary>
        public void Import(TElOCSPResponse Response, int HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1)
        {
            byte[] Buffer = null;
            try
            {
                FOCSPIdentifier.FResponderID.Name.Assign(Response.ResponderID.Name);
                FOCSPIdentifier.FResponderID.SHA1KeyHash = SBUtils.__Global.CloneArray(Response.ResponderID.SHA1KeyHash);
                FOCSPIdentifier.FTime = Response.ProducedAt;

                // SaveBasic runs twice: the first call, with a null buffer and X = 0, only reports
                // the needed size in X. The buffer is then sized to X and the second call fills
                // it. Only the first X bytes are hashed.
                int X = 0;
                Response.SaveBasic(ref Buffer, 0, ref X);
                SBUtils.__Global.SetLength(ref Buffer, X);
                Response.SaveBasic(ref Buffer, 0, ref X);
                int V = HashAlgorithm;
                TElHashFunction H = new TElHashFunction(V, (TElCustomCryptoProvider)null);
                try
                {
                    H.Update(Buffer, 0, X);
                    FOCSPHash.FHashValue = H.Finish();
                }
                finally
                {
                    object TempObj = H;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    H = (TElHashFunction)TempObj;
                }
                FOCSPHash.FHashAlgorithm = V;
                // The algorithm parameters are reset to an empty array, so a previously loaded
                // hash never keeps stale parameters next to the new value.
                FOCSPHash.FHashAlgorithmParams = SBUtils.__Global.EmptyArray();
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Buffer);
            }
        }

        /// <summary>
        /// Returns true only when the responder name, the SHA1 key hash and the production time all
        /// equal the stored ones, and rehashing the response's basic encoding gives the stored hash
        /// value.
        /// </summary>
        public bool OCSPResponseMatches(TElOCSPResponse Response)
        {
            
            // The cheap identity checks run first, so a mismatched responder or time returns false
            // without encoding or hashing the response.
            if (SBRDN.__Global.CompareRDN(Response.ResponderID.Name, FOCSPIdentifier.FResponderID.Name) && SBUtils.__Global.CompareContent(Response.ResponderID.SHA1KeyHash, FOCSPIdentifier.FResponderID.SHA1KeyHash) && (FOCSPIdentifier.FTime == Response.ProducedAt))
            {
                byte[] Buffer = null;
                byte[] Hash = null;
                try
                {
                    
                    int X = 0;
                    Response.SaveBasic(ref Buffer, 0, ref X);
                    SBUtils.__Global.SetLength(ref Buffer, X);
                    Response.SaveBasic(ref Buffer, 0, ref X);
                    // Uses the stored algorithm, not SHA-1, so a reference imported with another
                    // digest is still compared like for like.
                    TElHashFunction H = new TElHashFunction(FOCSPHash.FHashAlgorithm, (TElCustomCryptoProvider)null);
                    try
                    {
                        H.Update(Buffer, 0, X);
                        Hash = H.Finish();
                    }
                    finally
                    {
                        object TempObj = H;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        H = (TElHashFunction)TempObj;
                    }
                    return SBUtils.__Global.CompareContent(FOCSPHash.FHashValue, Hash);
                }
                finally
                {
                    SBUtils.__Global.ReleaseArray(ref Buffer);
                    SBUtils.__Global.ReleaseArray(ref Hash);
                }
            }
            else
            {
                return false;
            }
        }

        public TElCMSOCSPIdentifier OCSPIdentifier
        {
            get
            {
                return FOCSPIdentifier;
            }
        }

        public TElCMSHash OCSPHash
        {
            get
            {
                return FOCSPHash;
            }
        }
    }

    /// <summary>
    /// One revocation-reference record: CRL identifiers under explicit tag [0], OCSP identifiers
    /// under [1] and an optional "other" reference under [2]. The lists own their items, which are
    /// freed on remove, clear and destroy.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElCMSRevocationRef : TSBDisposableBase
    {
        /// <summary>
        /// Content bytes of the OBJECT IDENTIFIER naming the other reference type; SaveToTag writes
        /// the [2] part only when this is non-empty.
        /// </summary>
        protected internal byte[] FOtherRevType = null;
        /// <summary>
        /// Full encoding of the other reference's value, header included, which is why SaveToTag
        /// writes it back with WriteHeader turned off.
        /// </summary>
        protected internal byte[] FOtherRevRefs = null;

        /// <summary>
        /// Untyped lists; the accessors cast items with as, so an item of another type comes back
        /// as null.
        /// </summary>
        protected internal System.Collections.ArrayList FCRLIDs = default(System.Collections.ArrayList);
        protected internal System.Collections.ArrayList FOCSPIDs = default(System.Collections.ArrayList);

        /// <summary>
        /// Fields are optional but must come in the order [0], [1], [2], with at most three. Pos
        /// moves past a field only when its tag matches, so a missing [0] lets field 0 be tested as
        /// [1]. Existing list entries are not cleared, so loading appends to them.
        /// </summary>
        protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
        {

            if ((Tag.TagId != 48) || (Tag.Count > 3))
            {
                throw new EElCMSError(9218, "Invalid revocation references");
            }
            // An empty SEQUENCE is valid and returns with nothing added.
            int Pos = 0;
            if (Pos >= Tag.Count)
                return;
            TElASN1ConstrainedTag V;
            // Expects [0] { SEQUENCE { SEQUENCE OF items } }. If the nesting does not match, the
            // [0] field is still consumed and simply adds no CRL IDs.
            if (Tag.GetField(Pos).CheckType(160, true))
            {
                V = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Pos));
                if ((V.Count == 1) && V.GetField(0).CheckType(48, true))
                {
                    V = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(V.GetField(0));
                    if ((V.Count == 1) && V.GetField(0).CheckType(48, true))
                    {
                        V = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(V.GetField(0));
                        // This loop form is a plain 0..Count-1 loop; with Count = 0, ICnt is -1
                        // and the body never runs.
                        int ICnt = V.Count - 1;
                        int I = 0;
                        if (I <= ICnt) do
                            {
                                // Items that are not constructed SEQUENCEs are skipped silently.
                                if (V.GetField(I).CheckType(48, true))
                                {
                                    // The entry is added before loading so the loaded item can be
                                    // reached by index. If loading throws and
                                    // DefaultExceptionHandler returns false, the half-loaded entry
                                    // is removed and parsing goes on with the next item. Otherwise
                                    // the exception is rethrown and the entry is kept.
                                    int J = AddCRLID();
                                    try
                                    {
                                        this[J].LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(V.GetField(I)));
                                    }
                                    catch (System.Exception E)
                                    {
                                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                                        {
                                            throw;
                                        }
                                        RemoveCRLID(J);
                                    }
                                }
                                ++I;
                            }
                            while (I != ICnt + 1);
                    }
                }
                ++Pos;
            }

            if (Pos >= Tag.Count)
                return;
            // Same three-level nesting as [0], but under [1] and producing OCSP response IDs.
            if (Tag.GetField(Pos).CheckType(161, true))
            {
                V = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Pos));
                if ((V.Count == 1) && V.GetField(0).CheckType(48, true))
                {
                    V = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(V.GetField(0));
                    if ((V.Count == 1) && V.GetField(0).CheckType(48, true))
                    {
                        V = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(V.GetField(0));
                        int ICnt = V.Count - 1;
                        int I = 0;
                        if (I <= ICnt) do
                            {
                                // As with CRL IDs, each OCSP item must be a constructed SEQUENCE.
                                // A failing one is dropped unless DefaultExceptionHandler asks for
                                // a rethrow.
                                if (V.GetField(I).CheckType(48, true))
                                {
                                    int J = AddOCSPID();
                                    try
                                    {
                                        get_OCSPIDs(J).LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(V.GetField(I)));
                                    }
                                    catch (System.Exception E)
                                    {
                                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                                        {
                                            throw;
                                        }
                                        RemoveOCSPID(J);
                                    }
                                }
                                ++I;
                            }
                            while (I != ICnt + 1);
                    }
                }
                ++Pos;
            }

            if (Pos >= Tag.Count)
                return;
            // Expects [2] { SEQUENCE { OID, value } }. Any other shape is ignored, leaving both
            // other-reference fields unchanged.
            if (Tag.GetField(Pos).CheckType(162, true))
            {
                V = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Pos));
                if ((V.Count == 1) && (V.GetField(0).CheckType(48, true)))
                {
                    V = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(V.GetField(0));
                    if ((V.Count == 2) && (V.GetField(0).CheckType(6, false)))
                    {
                        // Stores only the OID content. The value, by contrast, is re-serialized
                        // with its header through the same size-then-fill double SaveToBuffer call
                        // used elsewhere.
                        FOtherRevType = ((TElASN1SimpleTag)V.GetField(0)).Content;
                        int Size = 0;
                        V.GetField(1).SaveToBuffer(ref FOtherRevRefs, ref Size);
                        SBUtils.__Global.SetLength(ref FOtherRevRefs, Size);
                        V.GetField(1).SaveToBuffer(ref FOtherRevRefs, ref Size);
                        SBUtils.__Global.SetLength(ref FOtherRevRefs, Size);
                    }
                }
            }
        }

        /// <summary>
        /// WriteMode decides which lists go out, and AddASN1ExplicitTagsForEmptyRecords forces the
        /// [0] and [1] wrappers to appear even when there are no items to put in them.
        /// </summary>
        protected internal void SaveToTag(TElASN1ConstrainedTag Tag, bool AddASN1ExplicitTagsForEmptyRecords, TSBCMSRevocationRefsWriteMode WriteMode)
        {
            Tag.TagId = 48;

            // The "IfPresent" modes prefer one kind and fall back to the other when the preferred
            // list is empty. Example: with rrwmWriteOCSPIfPresent, 2 CRL IDs and 1 OCSP ID,
            // AddCRLs is false and only OCSP is written. With 0 OCSP IDs, AddCRLs becomes true and
            // the 2 CRL IDs are written.
            bool AddCRLs = ((WriteMode == TSBCMSRevocationRefsWriteMode.rrwmWriteAll) || (WriteMode == TSBCMSRevocationRefsWriteMode.rrwmWriteCRLIfPresent) || (OCSPIDCount == 0));
            bool AddOCSPs = ((WriteMode == TSBCMSRevocationRefsWriteMode.rrwmWriteAll) || (WriteMode == TSBCMSRevocationRefsWriteMode.rrwmWriteOCSPIfPresent) || (CRLIDCount == 0));

            TElASN1ConstrainedTag V, S;
            // The wrapper is [0] { SEQUENCE { SEQUENCE { items } } }, mirroring what LoadFromTag
            // expects. When only the explicit-tags flag brings execution here, the inner SEQUENCE
            // may stay empty.
            if (((AddCRLs && (CRLIDCount > 0)) || AddASN1ExplicitTagsForEmptyRecords))
            {
                V = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
                V.TagId = 160;
                S = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(V.GetField(V.AddField(true)));
                S.TagId = 48;
                S = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(S.GetField(S.AddField(true)));
                S.TagId = 48;
                // Checked again because the explicit-tags flag can open the wrapper even when this
                // mode excludes CRLs, and in that case no items go inside.
                if (AddCRLs)
                {
                    int ICnt = CRLIDCount - 1;
                    int I = 0;
                    if (I <= ICnt) do
                        {
                            TElASN1ConstrainedTag RCRL = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(S.GetField(S.AddField(true)));
                            this[I].SaveToTag(RCRL);
                            ++I;
                        }
                        while (I != ICnt + 1);
                }
            }
            // Same rules as the CRL part, under [1] and using the OCSP list.
            if (((AddOCSPs && (OCSPIDCount > 0)) || AddASN1ExplicitTagsForEmptyRecords))
            {
                V = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
                V.TagId = 161;
                S = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(V.GetField(V.AddField(true)));
                S.TagId = 48;
                S = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(S.GetField(S.AddField(true)));
                S.TagId = 48;
                if (AddOCSPs)
                {
                    int ICnt = OCSPIDCount - 1;
                    int I = 0;
                    if (I <= ICnt) do
                        {
                            TElASN1ConstrainedTag RCRL = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(S.GetField(S.AddField(true)));
                            get_OCSPIDs(I).SaveToTag(RCRL);
                            ++I;
                        }
                        while (I != ICnt + 1);
                }
            }
            // The other reference is written only in rrwmWriteAll mode. The fallback modes never
            // emit it.
            if ((WriteMode == TSBCMSRevocationRefsWriteMode.rrwmWriteAll) && (((FOtherRevType == null)?0:FOtherRevType.Length) > 0))
            {
                V = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
                V.TagId = 162;
                S = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(V.GetField(V.AddField(true)));
                S.TagId = 48;
                TElASN1SimpleTag ST = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(S.GetField(S.AddField(false)));
                ST.TagId = 6;
                ST.Content = FOtherRevType;
                ST = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(S.GetField(S.AddField(false)));
                // FOtherRevRefs already carries its own tag and length from LoadFromTag, so
                // writing no header copies those bytes out exactly as they were read.
                ST.WriteHeader = false;
                ST.Content = FOtherRevRefs;
            }
        }

        protected internal int GetCRLIDCount()
        {
            return FCRLIDs.Count;
        }

        protected internal int GetOCSPIDCount()
        {
            return FOCSPIDs.Count;
        }

        protected internal void SetOtherRevType(byte[] V)
        {
            FOtherRevType = SBUtils.__Global.CloneArray(V);
        }

        protected internal void SetOtherRevRefs(byte[] V)
        {
            FOtherRevRefs = SBUtils.__Global.CloneArray(V);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public TElCMSCRLValidatedID GetCRLID(int Index)
        {
            return FCRLIDs[Index] as TElCMSCRLValidatedID;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public TElCMSOCSPResponsesID GetOCSPID(int Index)
        {
            return FOCSPIDs[Index] as TElCMSOCSPResponsesID;
        }

        public TElCMSRevocationRef()
        {
            FOCSPIDs = new System.Collections.ArrayList();
            FCRLIDs=new System.Collections.ArrayList();
        }

        /// <summary>
        /// The items are freed before their lists, because ClearOCSPIDs and ClearCRLIDs need the
        /// lists to reach them.
        /// </summary>
        public override void Destroy()
        {
            ClearOCSPIDs();
            ClearCRLIDs();
            object TempObj = FOCSPIDs;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FOCSPIDs = (System.Collections.ArrayList)TempObj;
            TempObj = FCRLIDs;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FCRLIDs = (System.Collections.ArrayList)TempObj;
            SBUtils.__Global.ReleaseArrays(ref FOtherRevType, ref FOtherRevRefs);
            base.Destroy();
        }

        public int AddCRLID()
        {
            return FCRLIDs.Add(new TElCMSCRLValidatedID());
        }

        public int AddOCSPID()
        {
            return FOCSPIDs.Add(new TElCMSOCSPResponsesID());
        }

        /// <summary>
        /// Frees the item before removing it, so it must not be used after this call. A bad Index
        /// throws from the ArrayList indexer before anything is freed.
        /// </summary>
        public void RemoveCRLID(int Index)
        {
            (FCRLIDs[Index] as TElCMSCRLValidatedID).Free();
            FCRLIDs.RemoveAt(Index);
        }

        public void RemoveOCSPID(int Index)
        {
            (FOCSPIDs[Index] as TElCMSOCSPResponsesID).Free();
            FOCSPIDs.RemoveAt(Index);
        }

        /// <summary>
        /// Frees every item and then empties the list; later indices into it fail.
        /// </summary>
        public void ClearCRLIDs()
        {
            int ICnt = FCRLIDs.Count - 1;
            int I = 0;
            if (I <= ICnt) do
                {
                    (FCRLIDs[I] as TElCMSCRLValidatedID).Free();
                    ++I;
                }
                while (I != ICnt + 1);
            FCRLIDs.Clear();
        }

        public void ClearOCSPIDs()
        {
            int ICnt = FOCSPIDs.Count - 1;
            int I = 0;
            if (I <= ICnt) do
                {
                    (FOCSPIDs[I] as TElCMSOCSPResponsesID).Free();
                    ++I;
                }
                while (I != ICnt + 1);
            FOCSPIDs.Clear();
        }

        /// <summary>
        /// Appends one CRL ID per CRL and one OCSP ID per response, all hashed with SHA-1, keeping
        /// any existing entries. List items of another type reach Import as null through the as
        /// casts.
        /// </summary>
        public void Import(System.Collections.ArrayList CRLList, System.Collections.ArrayList OCSPList)
        {
            TElAbstractCRL CRL;
            int Pos;
            int ICnt = CRLList.Count - 1;
            int I = 0;
            if (I <= ICnt) do
                {
                    CRL = CRLList[I] as TElAbstractCRL;
                    Pos = AddCRLID();
                    this[Pos].Import(CRL, SBConstants.__Global.SB_ALGORITHM_DGST_SHA1);
                    ++I;
                }
                while (I != ICnt + 1);

            ICnt = OCSPList.Count - 1;
            I = 0;
            if (I <= ICnt) do
                {
                    TElOCSPResponse Resp = OCSPList[I] as TElOCSPResponse;
                    Pos = AddOCSPID();
                    get_OCSPIDs(Pos).Import(Resp, SBConstants.__Global.SB_ALGORITHM_DGST_SHA1);
                    ++I;
                }
                while (I != ICnt + 1);
        }

        /// <summary>
        /// Does the same as Import, except that the CRLs come from a memory CRL storage and are
        /// read by index.
        /// </summary>
        public void Import2(TElMemoryCRLStorage CRLs, System.Collections.ArrayList OCSPList)
        {
            TElAbstractCRL CRL;
            int Pos;
            int ICnt = CRLs.Count - 1;
            int I = 0;
            if (I <= ICnt) do
                {
                    CRL = CRLs[I];
                    Pos = AddCRLID();
                    this[Pos].Import(CRL, SBConstants.__Global.SB_ALGORITHM_DGST_SHA1);
                    ++I;
                }
                while (I != ICnt + 1);

            ICnt = OCSPList.Count - 1;
            I = 0;
            if (I <= ICnt) do
                {
                    TElOCSPResponse Resp = OCSPList[I] as TElOCSPResponse;
                    Pos = AddOCSPID();
                    get_OCSPIDs(Pos).Import(Resp, SBConstants.__Global.SB_ALGORITHM_DGST_SHA1);
                    ++I;
                }
                while (I != ICnt + 1);
        }

        /// <summary>
        /// The indexer is exposed under the name CRLIDs, while OCSP entries use the get_OCSPIDs
        /// method; both return items still owned by this record.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("CRLIDs")]
        public TElCMSCRLValidatedID this[int Index]
        {
            get
            {
                return GetCRLID(Index);
            }
        }

        public TElCMSOCSPResponsesID get_OCSPIDs(int Index)
        {
            return GetOCSPID(Index);
        }

        public int CRLIDCount
        {
            get
            {
                return GetCRLIDCount();
            }
        }

        public int OCSPIDCount
        {
            get
            {
                return GetOCSPIDCount();
            }
        }

        public byte[] OtherRevType
        {
            get
            {
                return FOtherRevType;
            }
            set
            {
                SetOtherRevType(value);
            }
        }

        public byte[] OtherRevRefs
        {
            get
            {
                return FOtherRevRefs;
            }
            set
            {
                SetOtherRevRefs(value);
            }
        }
    }

    /// <summary>
    /// The revocation-references CMS attribute, identified by SB_OID_REVOCATION_REFS. Its value is
    /// a SEQUENCE of revocation-reference records, parsed eagerly in SetValue and re-encoded lazily
    /// in GetValue.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElCMSRevocationRefs : TElCMSProperty
    {
        protected internal System.Collections.ArrayList FList = default(System.Collections.ArrayList);

        /// <summary>
        /// Passed to every record's SaveToTag, so it applies to all records at once.
        /// </summary>
        protected internal bool FAddASN1ExplicitTagsForEmptyRecords = false;
        /// <summary>
        /// Controls which reference kinds each record writes; see TElCMSRevocationRef.SaveToTag for
        /// the fallback rules.
        /// </summary>
        protected internal TSBCMSRevocationRefsWriteMode FWriteMode = TSBCMSRevocationRefsWriteMode.rrwmWriteAll;

        protected internal override byte[] GetObjectID()
        {
            
            return SBConstants.__Global.SB_OID_REVOCATION_REFS;
        }

        /// <summary>
        /// Returns a new array in both branches, so callers may change the result without touching
        /// FValue.
        /// </summary>
        protected internal override byte[] GetValue()
        {
            byte[] Result = null; byte[] FRes = null;

            // In this class only Add, Remove and Clear set FRecalculateValue; SetValue resets it
            // once parsing completes. Changing fields on a record obtained through the indexer
            // does not set it.
            if (FRecalculateValue)
            {
                TElASN1ConstrainedTag Root = TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    // Root itself is the outer SEQUENCE, and each record becomes one child of it.
                    Root.TagId = 48;
                    int ICnt = RefCount - 1;
                    int I = 0;
                    if (I <= ICnt) do
                        {
                            TElASN1ConstrainedTag R = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Root.GetField(Root.AddField(true)));
                            this[I].SaveToTag(R, FAddASN1ExplicitTagsForEmptyRecords, FWriteMode);
                            ++I;
                        }
                        while (I != ICnt + 1);
                    // The first SaveToBuffer, with a null array and X = 0, reports the needed
                    // size. The array is sized to X, filled by the second call, and then trimmed
                    // to the length written.
                    int X = 0;
                    Root.SaveToBuffer(ref FRes, ref X);
                    SBUtils.__Global.SetLength(ref FRes, X);
                    Root.SaveToBuffer(ref FRes, ref X);
                    SBUtils.__Global.SetLength(ref FRes, X);
                }
                finally
                {
                    object TempObj = Root;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    Root = (TElASN1ConstrainedTag)TempObj;
                }
                // The fresh encoding is cached in FValue, but FRecalculateValue is not cleared
                // here, so later calls re-encode again.
                FValue = SBUtils.__Global.CloneArray(FRes);
            }
            else
            {
                FRes = SBUtils.__Global.CloneArray(FValue);
            }
            Result = FRes;

            return Result;
        }

        /// <summary>
        /// Clears the records, stores Value through the base class and then parses it. A buffer
        /// that fails to load, or whose top level is not exactly one constructed SEQUENCE, gives
        /// error 9218.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            // Clearing first makes the parsed records replace, not add to, the current ones.
            Clear();
            base.SetValue(Value);
            TElASN1ConstrainedTag Root = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!Root.LoadFromBuffer(Value))
                {
                    throw new EElCMSError(9218, "Invalid revocation references");
                }
                // Root only holds the loaded top-level elements, so Count must be 1: one outer
                // SEQUENCE and nothing after it.
                if ((Root.Count != 1) || !Root.GetField(0).CheckType(48, true))
                {
                    throw new EElCMSError(9218, "Invalid revocation references");
                }
                TElASN1ConstrainedTag Rf = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Root.GetField(0));
                int ICnt = Rf.Count - 1;
                int I = 0;
                if (I <= ICnt) do
                    {
                        // Primitive children are skipped. Each constructed child becomes a record
                        // through TElCMSRevocationRef.LoadFromTag, whose errors propagate out of
                        // SetValue.
                        if (Rf.GetField(I).IsConstrained)
                        {
                            int J = Add();
                            this[J].LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Rf.GetField(I)));
                        }
                        ++I;
                    }
                    while (I != ICnt + 1);
            }
            finally
            {
                object TempObj = Root;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Root = (TElASN1ConstrainedTag)TempObj;
            }
            // Reached only when parsing completes, so GetValue then returns the stored bytes
            // instead of re-encoding the parsed records.
            FRecalculateValue = false;
        }

        protected internal int GetRefCount()
        {
            return FList.Count;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public TElCMSRevocationRef GetRevocationRef(int Index)
        {
            return FList[Index] as TElCMSRevocationRef;
        }

        public TElCMSRevocationRefs()
        {
            FList = new System.Collections.ArrayList();
            FWriteMode = TSBCMSRevocationRefsWriteMode.rrwmWriteAll;
            FAddASN1ExplicitTagsForEmptyRecords = false;
        }

        public override void Destroy()
        {
            Clear();
            object TempObj = FList;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FList = (System.Collections.ArrayList)TempObj;
            base.Destroy();
        }

        /// <summary>
        /// Returns the new record's index and marks the value for re-encoding.
        /// </summary>
        public int Add()
        {
            int Result = FList.Add(new TElCMSRevocationRef());
            FRecalculateValue = true;

            return Result;
        }

        /// <summary>
        /// Frees the record, so references to it obtained earlier become unusable.
        /// </summary>
        public void Remove(int Index)
        {
            (FList[Index] as TElCMSRevocationRef).Free();
            FList.RemoveAt(Index);
            FRecalculateValue = true;

        }

        /// <summary>
        /// Frees each record, empties the list and marks the value for re-encoding.
        /// </summary>
        public void Clear()
        {
            int ICnt = FList.Count - 1;
            int I = 0;
            if (I <= ICnt) do
                {
                    (FList[I] as TElCMSRevocationRef).Free();
                    ++I;
                }
                while (I != ICnt + 1);
            FList.Clear();
            FRecalculateValue = true;
        }

        [System.Runtime.CompilerServices.IndexerName("Refs")]
        public TElCMSRevocationRef this[int Index]
        {
            get
            {
                return GetRevocationRef(Index);
            }
        }

        public int RefCount
        {
            get
            {
                return GetRefCount();
            }
        }

        /// <summary>
        /// Gets or sets the flag indicating whether empty CRL or OCSP reference records should still be written as explicitly tagged ASN.1 structures.
        /// </summary>
        /// <value>
        /// True if empty CRL or OCSP reference records should be written as an explicit tagged ASN.1 
        /// structure, false otherwise.
        /// </value>
        public bool AddASN1ExplicitTagsForEmptyRecords
        {
            get
            {
                return FAddASN1ExplicitTagsForEmptyRecords;
            }
            set
            {
                FAddASN1ExplicitTagsForEmptyRecords = value;
            }
        }

        /// <summary>
        /// Unlike Add, Remove and Clear, setting this does not set FRecalculateValue, so a cached
        /// value is not re-encoded by the change alone.
        /// </summary>
        public TSBCMSRevocationRefsWriteMode WriteMode
        {
            get
            {
                return FWriteMode;
            }
            set
            {
                FWriteMode = value;
            }
        }
    }

}
