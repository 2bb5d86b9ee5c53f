/*
 * Holds a CMS timestamp token as encoded bytes plus its parsed parts, and checks that its message
 * imprint matches the object it timestamps. Load parses the token, with a fallback for a token
 * wrapped in an outer two-element sequence. It copies certificates, CRLs and OCSP responses into
 * local storages, wraps each signer in a TElCMSSignature and parses the timestamp info into Info.
 * Validate recomputes the expected digest from FSubject, whose type together with TimestampType
 * chooses what is hashed, and compares it with the imprint digest. UpdateCMS writes the local
 * storages and signatures back into the token held in FCMS.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using SBUtils;
using SBTypes;
using SBASN1;
using SBASN1Tree;
using SBPKCS7;
using SBPKCS7Utils;
using SBCryptoProv;
using SBHashFunction;
using SBCustomCrypto;
using SBRSA;
using SBX509;
using SBConstants;
using SBPEM;
using SBCustomCertStorage;
using SBPKCS12;
using SBTSPClient;
using SBOCSPStorage;
using SBCRLStorage;

using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBPKCS7Utils.__Global;

namespace SBCMS {

    /// <summary>
    /// Represents a timestamp, generates and validates timestamps.
    /// </summary>
    [PopulateAsyncMethods(true)]
    [ComVisible(true)]
    public class TElCMSTimestamp : TSBDisposableBase
    {
        /// <summary>
        /// Encoded timestamp token, taken from the constructor input and replaced by UpdateCMS.
        /// </summary>
        protected internal byte[] FCMS;
        /// <summary>
        /// Signed content of the token as found in the parsed signed data in Load; it is hashed
        /// when another timestamp has this one as its subject.
        /// </summary>
        protected internal byte[] FTSTInfo;
        /// <summary>
        /// The object this timestamp covers; Validate handles a TElCMSSignature, a TElCMSTimestamp
        /// or a TElSignedCMSMessage here.
        /// </summary>
        protected internal object FSubject;
        protected internal TElCustomCertStorage FCertificates;
        protected internal TElMemoryCRLStorage FCRLs;
        protected internal TElOCSPResponseStorage FOCSPResponses;
        /// <summary>
        /// TElCMSSignature objects created in Load, one per signer and in signer order.
        /// ClearSignatures frees them, and UpdateCMS requires their count to equal the token's
        /// signer count.
        /// </summary>
        protected internal ArrayList FSignatures;
        protected internal TElClientTSPInfo FInfo;
        protected internal TSBCMSTimestampType FTimestampType;
        protected internal bool FUseCachedDigests;
        protected internal bool FNew;
        /// <summary>
        /// Cleared by Load and set by UpdateCMS once FCMS holds the rewritten token.
        /// </summary>
        protected internal bool FUpdated;
        /// <summary>
        /// Names the legacy digest that matched in the last Validate call; it is empty when the
        /// main digest matched or when nothing matched.
        /// </summary>
        protected internal string FDigestCalcType;

        protected internal void BeforeSave()
        {
        }

        /// <summary>
        /// Returns a copy, so callers cannot alter FCMS through the result.
        /// </summary>
        protected internal byte[] Save()
        {
            return CloneArray(FCMS);
        }

        /// <summary>
        /// Fills FCertificates, FCRLs, FOCSPResponses, FSignatures and FInfo from Value, so all of
        /// them must already exist when this is called.
        /// </summary>
        protected internal void Load(byte[] Value)
        {
            byte[] Content = EmptyArray();
            TElPKCS7Message Message = new TElPKCS7Message();
            try
            {
                Message.NoOuterContentInfo = false;
                Message.ContentType = TSBPKCS7ContentType.ctSignedData;
                int Result = Message.LoadFromBuffer(Value);
                // Direct parsing failed. The fallback treats Value as one SEQUENCE (DER tag 48)
                // holding exactly two SEQUENCEs, and parses the second one as the signed-data
                // message.
                if (Result != 0)
                {
                    TElASN1ConstrainedTag MessageTag = TElASN1ConstrainedTag.CreateInstance();
                    try
                    {
                        if (MessageTag.LoadFromBuffer(Value))
                        {
                            if ((MessageTag.Count == 1) && MessageTag.GetField(0).CheckType(48, true))
                            {
                                TElASN1ConstrainedTag Tag = (MessageTag.GetField(0) as TElASN1ConstrainedTag);
                                if ((Tag.Count == 2) &&
                                    Tag.GetField(0).CheckType(48, true) &&
                                    Tag.GetField(1).CheckType(48, true))
                                {
                                    // The first SaveToBuffer pass is used to get the encoded
                                    // length in Pos. The buffer is sized to that length, the tag
                                    // is written again, and the resized buffer becomes Content.
                                    int Pos = 0;
                                    Tag.GetField(1).SaveToBuffer(ref Content, 0, ref Pos);
                                    SetLength(ref Content, Pos);
                                    Tag.GetField(1).SaveToBuffer(ref Content, 0, ref Pos);
                                    SetLength(ref Content, Pos);
                                    Result = Message.LoadFromBuffer(Content);
                                }
                            }
                        }
                    }
                    finally
                    {
                        object TempObject_ = MessageTag;
                        FreeAndNil(ref TempObject_);
                        MessageTag = (TElASN1ConstrainedTag)TempObject_;
                    }

                    // Both cases raise the same error: the fallback shape did not match, so Result
                    // still holds the first failure, or the inner message failed to parse too.
                    if (Result != 0)
                    {
                        throw new EElCMSError(9230, Result, "Invalid TSP CMS (error {0})", Result);
                    }
                }
                else
                {
                    // In the direct case the whole input is kept as Content for the timestamp-info
                    // parse below.
                    Content = CloneArray(Value, 0, (Value != null) ? Value.Length : 0);
                }

                // Each storage is emptied before export, so afterwards it holds only what this
                // token carries.
                FCertificates.Clear();
                Message.SignedData.Certificates.ExportTo(FCertificates);
                FCRLs.Clear();
                Message.SignedData.CRLs.ExportTo(FCRLs);
                FOCSPResponses.Clear();
                Message.SignedData.OCSPs.ExportTo(FOCSPResponses);

                // Each signer gets a TElCMSSignature whose subject is this timestamp, in the
                // message's signer order. Index N in FSignatures therefore pairs with signer N in
                // UpdateCMS.
                int Counter = 0;
                while (Counter < Message.SignedData.SignerCount)
                {
                    TElCMSSignature Signature = new TElCMSSignature(this, Message.SignedData[Counter]);
                    FSignatures.Add(Signature);
                    Counter++;
                }

                FTSTInfo = Message.SignedData.Content;
                // The timestamp info is parsed from Content, which is the full message or the
                // inner one, and not from FTSTInfo; a parse failure throws.
                ReadTSTInfo(Content, false);
                FUpdated = false;
            }
            finally
            {
                object TempObject_ = Message;
                FreeAndNil(ref TempObject_);
                Message = (TElPKCS7Message)TempObject_;
                ReleaseArray(ref Content);
            }
        }

        protected internal void ClearSignatures()
        {
            // Frees each signature object, then empties the list.
            int Counter = 0;
            while (Counter < FSignatures.Count)
            {
                (FSignatures[Counter] as TElCMSSignature).Free();
                Counter++;
            }

            FSignatures.Clear();
        }

        protected internal void ReadTSTInfo(byte[] Value, bool NoOuterContentInfo)
        {
            // Any nonzero code from ParseCMS becomes an EElCMSError that carries the same code.
            int Result = FInfo.ParseCMS(Value, NoOuterContentInfo);
            if (Result != 0)
            {
                throw new EElCMSError(9230, Result, "Invalid TSP CMS (error {0})", Result);
            }
        }

        protected internal byte[] WriteTSTInfo()
        {
            return null;
        }

        protected internal byte[] CalculateDigest(byte[] AlgID, byte[] Data)
        {
            // Hashes all of Data in one update with the algorithm named by AlgID; a null Data
            // hashes zero bytes.
            TElHashFunction Hash = new TElHashFunction(AlgID, (TElCustomCryptoProvider)null);
            try
            {
                Hash.Update(Data, 0, (Data != null) ? Data.Length : 0);
                return Hash.Finish();
            }
            finally
            {
                object TempObject_ = Hash;
                FreeAndNil(ref TempObject_);
                Hash = (TElHashFunction)TempObject_;
            }
        }

        protected internal byte[] CalculateDigest(byte[] AlgID, TElCMSContent Data)
        {
            byte[] buffer = null;
            // Content is hashed in 64 KiB chunks read at increasing offsets. For a Size of 150000
            // the reads return 65536, 65536 and 18928 bytes, and the loop ends once DataRead
            // reaches 150000.
            SetLength(ref buffer, 65536);
            TElHashFunction Hash = new TElHashFunction(AlgID, (TElCustomCryptoProvider)null);
            try
            {
                long DataRead = 0;
                while (DataRead < Data.Size)
                {
                    int Read = Data.Read(ref buffer, 0, (buffer != null) ? buffer.Length : 0, DataRead);
                    Hash.Update(buffer, 0, Read);
                    DataRead += Read;
                    // A zero-byte read before Size is reached would make no progress, so it ends
                    // the loop with an error instead of spinning.
                    if (Read == 0)
                    {
                        throw new EElCMSError(9281, "Unexpected end of data");
                    }
                }

                return Hash.Finish();
            }
            finally
            {
                object TempObject_ = Hash;
                FreeAndNil(ref TempObject_);
                Hash = (TElHashFunction)TempObject_;
                ReleaseArray(ref buffer);
            }
        }

        /// <summary>
        /// Feeds Data into HashFunc without finishing it, so the caller reads the result. When
        /// RawContent is non-empty and ContentOnly is false, the raw bytes are hashed in one call.
        /// Otherwise the content is streamed in 64 KiB chunks, the same way as in CalculateDigest.
        /// </summary>
        protected internal void AddToDigest(TElHashFunction HashFunc, TElCMSContent Data, bool ContentOnly)
        {
            byte[] buffer = default(byte[]);
            byte[] RawChunk = Data.RawContent;
            if (((RawChunk != null) ? RawChunk.Length : 0) > 0 && (!ContentOnly))
            {
                HashFunc.Update(RawChunk, 0, (RawChunk != null) ? RawChunk.Length : 0);
            }
            else
            {
                try
                {
                    SetLength(ref buffer, 65536);
                    long DataRead = 0;
                    while (DataRead < Data.Size)
                    {
                        int Read = Data.Read(ref buffer, 0, (buffer != null) ? buffer.Length : 0, DataRead);
                        HashFunc.Update(buffer, 0, Read);
                        DataRead += Read;
                        if (Read == 0)
                        {
                            throw new EElCMSError(9281, "Unexpected end of data");
                        }
                    }
                }
                finally
                {
                    ReleaseArray(ref buffer);
                }
            }
        }

        protected internal int GetSignatureCount()
        {
            return FSignatures.Count;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TElCMSSignature GetSignature(int Index)
        {
            // An entry that is not a TElCMSSignature yields null, and an out-of-range Index throws
            // from ArrayList.
            return (FSignatures[Index] as TElCMSSignature);
        }

        /// <summary>
        /// Constructs a TElCMSTimestamp object.
        /// </summary>
        /// <remarks>
        /// <para>An empty timestamp will be created.</para> 
        /// </remarks>
        /// <param name="Subject">The subject for the timestamp.</param>
        public TElCMSTimestamp(object Subject)
        {
            // FCMS starts empty, and no signers exist until a token is loaded.
            FCMS = EmptyArray();
            FSubject = Subject;
            FCertificates = new TElMemoryCertStorage(null);
            FCRLs = new TElMemoryCRLStorage();
            FOCSPResponses = new TElOCSPResponseStorage();
            FSignatures = new ArrayList();
            FInfo = new TElClientTSPInfo();
            FTimestampType = TSBCMSTimestampType.cvtGeneric;
            FUseCachedDigests = false;
            FNew = false;
            FUpdated = false;
        }

        /// <summary>
        /// Constructs a TElCMSTimestamp object from the specified timestamp contents.
        /// </summary>
        /// <param name="Subject">The subject for the timestamp.</param>
        /// <param name="Data">A timestamp, in DER format.</param>
        public TElCMSTimestamp(object Subject, byte[] Data)
        {
            // The storages and FInfo are created before Load because Load fills them. FCMS is
            // assigned only after Load returns, so unparsable Data throws before FCMS is set.
            FCertificates = new TElMemoryCertStorage(null);
            FCRLs = new TElMemoryCRLStorage();
            FOCSPResponses = new TElOCSPResponseStorage();
            FSignatures = new ArrayList();
            FInfo = new TElClientTSPInfo();
            Load(Data);
            FCMS = CloneArray(Data);
            FSubject = Subject;
            FTimestampType = TSBCMSTimestampType.cvtGeneric;
            FUseCachedDigests = false;
            FNew = false;
            FUpdated = false;
        }

        public override void Destroy()
        {
            // Signatures are freed first, then the info object, the list and the storages; the
            // byte arrays are released last.
            ClearSignatures();
            object TempObject_ = FInfo;
            FreeAndNil(ref TempObject_);
            FInfo = (TElClientTSPInfo)TempObject_;
            TempObject_ = FSignatures;
            FreeAndNil(ref TempObject_);
            FSignatures = (ArrayList)TempObject_;
            TempObject_ = FCertificates;
            FreeAndNil(ref TempObject_);
            FCertificates = (TElCustomCertStorage)TempObject_;
            TempObject_ = FCRLs;
            FreeAndNil(ref TempObject_);
            FCRLs = (TElMemoryCRLStorage)TempObject_;
            TempObject_ = FOCSPResponses;
            FreeAndNil(ref TempObject_);
            FOCSPResponses = (TElOCSPResponseStorage)TempObject_;
            ReleaseArrays(ref FCMS, ref FTSTInfo);

            FSubject = null;
            FCertificates = null;

            base.Destroy();
        }

        /// <summary>
        /// Validates the timestamp.
        /// </summary>
        public bool Validate()
        {
            // Returns true when the digest inside Info.MessageImprint equals the digest computed
            // from FSubject. For signature subjects of the validation types, it also returns true
            // when one of the legacy digests produced alongside that digest matches.
            byte[] HashAlgOID = null;
            byte[] HashAlgParams = null;
            byte[] CalculatedResult2 = null;
            byte[] Digest2 = null;
            byte[] Digest3 = null;
            byte[] TmpDigest = null;
            byte[] MessageImprint = null;
            byte[] MessageImprintDigest = null;
            bool result = default(bool);
            try
            {
                result = false;
                TmpDigest = EmptyArray();
                MessageImprint = CloneArray(Info.MessageImprint);
                TElASN1ConstrainedTag MessageImprintTag2 = TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    // The imprint must be one SEQUENCE that holds an algorithm-identifier SEQUENCE
                    // and an OCTET STRING (DER tag 4) with the digest; any other shape raises the
                    // same error.
                    if (!MessageImprintTag2.LoadFromBuffer(MessageImprint))
                    {
                        throw new EElCMSError(9231, "Invalid message imprint");
                    }

                    if ((MessageImprintTag2.Count != 1) || (!MessageImprintTag2.GetField(0).CheckType(48, true)))
                    {
                        throw new EElCMSError(9231, "Invalid message imprint");
                    }

                    TElASN1ConstrainedTag MessageImprintTag3 = MessageImprintTag2.GetField(0) as TElASN1ConstrainedTag;
                    if ((MessageImprintTag3.Count != 2) || (!MessageImprintTag3.GetField(0).CheckType(48, true)) ||
                        (!MessageImprintTag3.GetField(1).CheckType(4, false)))
                    {
                        throw new EElCMSError(9231, "Invalid message imprint");
                    }

                    // The algorithm used to recompute the digest comes from the imprint itself.
                    if (ProcessAlgorithmIdentifier(MessageImprintTag3.GetField(0), ref HashAlgOID, ref HashAlgParams, false) != 0)
                    {
                        throw new EElCMSError(9231, "Invalid message imprint");
                    }

                    MessageImprintDigest = ((MessageImprintTag3.GetField(1) as TElASN1SimpleTag).Content);
                    if (FSubject is TElCMSSignature)
                    {
                        if (TimestampType == TSBCMSTimestampType.cvtGeneric)
                        {
                            // A generic timestamp on a signature covers the signer's
                            // EncryptedDigest bytes.
                            CalculatedResult2 = CalculateDigest(HashAlgOID, (FSubject as TElCMSSignature).FPKCS7Signer.EncryptedDigest);
                        }
                        else if (TimestampType == TSBCMSTimestampType.cvtContent)
                        {
                            // A content timestamp covers the signed content of the enclosing
                            // message, which is reached by following FSubject links upward.
                            object Container = FSubject;
                            // Walks up through nested signatures to the owning message. A subject
                            // that is neither a signature nor a message has no path upward and
                            // ends the walk with no signed data found.
                            while (!(Container is TElSignedCMSMessage))
                            {
                                if (Container is TElCMSSignature)
                                {
                                    Container = (Container as TElCMSSignature).FSubject;
                                }
                                else
                                {
                                    Container = null;
                                }

                                if (Container == null)
                                {
                                    break;
                                }
                            }

                            if (Container == null)
                            {
                                throw new EElCMSError(9251, "No signed data found");
                            }

                            CalculatedResult2 = CalculateDigest(HashAlgOID, (Container as TElSignedCMSMessage).FContent);
                        }
                        else
                        {
                            // The other types need the position of this timestamp among the
                            // subject signature's validation timestamps; the index stays -1 when
                            // this object is not in that list.
                            int TimestampIndex = -1;
                            int Counter = 0;
                            while (Counter < (FSubject as TElCMSSignature).ValidationTimestampCount)
                            {
                                if ((FSubject as TElCMSSignature).get_ValidationTimestamps(Counter) == this)
                                {
                                    TimestampIndex = Counter;
                                    break;
                                }

                                Counter++;
                            }

                            // get_ValidationTimestamps(TimestampIndex) is this object itself. For
                            // archive timestamps, Digest3 therefore takes the first value of an
                            // ATS hash index attribute, in either OID variant, from this
                            // timestamp's own first signature.
                            if ((TimestampType == TSBCMSTimestampType.cvtArchive) && (TimestampIndex >= 0) && (FSubject as TElCMSSignature).get_ValidationTimestamps(TimestampIndex).SignatureCount > 0)
                            {
                                Counter = 0;
                                while (Counter < (FSubject as TElCMSSignature).get_ValidationTimestamps(TimestampIndex)[0].FCustomUnsignedAttributes.Count)
                                {
                                    if (CompareContent((FSubject as TElCMSSignature).get_ValidationTimestamps(TimestampIndex)[0].FCustomUnsignedAttributes[Counter], SB_OID_ATSHASHINDEX) || CompareContent((FSubject as TElCMSSignature).get_ValidationTimestamps(TimestampIndex)[0].FCustomUnsignedAttributes[Counter], SB_OID_ATSHASHINDEXV2))
                                    {
                                        Digest3 = CloneArray((FSubject as TElCMSSignature).get_ValidationTimestamps(TimestampIndex)[0].FCustomUnsignedAttributes.get_Values(Counter)[0]);
                                        break;
                                    }

                                    Counter++;
                                }
                            }

                            // The subject signature computes the imprint for the given type,
                            // algorithm and index. It may also fill TmpDigest and Digest2 with
                            // alternative digests, which are checked below.
                            CalculatedResult2 = (FSubject as TElCMSSignature)
                                .CalculateValidationTimestampImprint(TimestampType,
                                    GetAlgorithmByOID(HashAlgOID, false),
                                    TimestampIndex,
                                    (FSubject as TElCMSSignature).FLiberalMode,
                                    ref TmpDigest, ref Digest2,
                                    Info.Time,
                                    ref Digest3);
                        }
                    }
                    else if (FSubject is TElCMSTimestamp)
                    {
                        // A timestamp on another timestamp covers that timestamp's FTSTInfo.
                        CalculatedResult2 = CalculateDigest(HashAlgOID, (FSubject as TElCMSTimestamp).FTSTInfo);
                    }
                    else if (FSubject is TElSignedCMSMessage)
                    {
                        // With cached digests enabled, the message's stored hash for this
                        // algorithm is used. If that hash is empty, the code falls through to
                        // hashing FContent and stores the new hash for later calls.
                        if (FUseCachedDigests)
                        {
                            CalculatedResult2 = (FSubject as TElSignedCMSMessage).FContentHash.GetHash(GetAlgorithmByOID(HashAlgOID, false));
                        }
                        else
                        {
                            SetLength(ref CalculatedResult2, 0);
                        }

                        if (((CalculatedResult2 != null) ? CalculatedResult2.Length : 0) == 0)
                        {
                            CalculatedResult2 = CalculateDigest(HashAlgOID, (FSubject as TElSignedCMSMessage).FContent);
                            if (((CalculatedResult2 != null) ? CalculatedResult2.Length : 0) > 0)
                            {
                                (FSubject as TElSignedCMSMessage).FContentHash.SetHash(GetAlgorithmByOID(HashAlgOID, false), CalculatedResult2);
                            }
                        }
                    }

                    // Reset on every call so a label from an earlier validation does not remain.
                    FDigestCalcType = "";
                    // Lengths are compared before contents. A match on the main digest leaves
                    // DigestCalcType empty.
                    result = ((((MessageImprintDigest != null) ? MessageImprintDigest.Length : 0) == ((CalculatedResult2 != null) ? CalculatedResult2.Length : 0)) && CompareContent(MessageImprintDigest, CalculatedResult2));
                    // The legacy digests are tried only after the main digest fails: TmpDigest
                    // first, then Digest2. The first match sets DigestCalcType.
                    if ((!result) && ((((TmpDigest != null) ? TmpDigest.Length : 0) > 0)))
                    {
                        result = (((MessageImprintDigest != null) ? MessageImprintDigest.Length : 0) == ((TmpDigest != null) ? TmpDigest.Length : 0)) && CompareContent(MessageImprintDigest, TmpDigest);
                        if (result)
                        {
                            FDigestCalcType = "Legacy (RFC5126, P6), T1";
                        }
                    }

                    if ((!result) && ((((Digest2 != null) ? Digest2.Length : 0) > 0)))
                    {
                        result = (((MessageImprintDigest != null) ? MessageImprintDigest.Length : 0) == ((Digest2 != null) ? Digest2.Length : 0)) && CompareContent(MessageImprintDigest, Digest2);
                        if (result)
                        {
                            FDigestCalcType = "Legacy (RFC5126, P6), T2";
                        }
                    }
                }
                finally
                {
                    object TempObject_ = MessageImprintTag2;
                    FreeAndNil(ref TempObject_);
                    MessageImprintTag2 = (TElASN1ConstrainedTag)TempObject_;
                }
            }
            finally
            {
                // All temporary arrays are released whether validation succeeded, failed or threw.
                ReleaseArrays(ref HashAlgOID, ref HashAlgParams, ref MessageImprintDigest, ref CalculatedResult2, ref TmpDigest, ref Digest2, ref Digest3);
                ReleaseArray(ref MessageImprint);
            }

            return result;
        }

        /// <summary>
        /// Generates the CMS structure of the timestamp.
        /// </summary>
        public void UpdateCMS()
        {
            // Re-parses FCMS with the same fallback as Load. A token loaded through the wrapper
            // fallback is re-encoded as the inner message only, without its outer wrapper.
            byte[] Content = null;
            byte[] CMS = CloneArray(FCMS);
            TElPKCS7Message Message = new TElPKCS7Message();
            try
            {
                Message.NoOuterContentInfo = false;
                Message.ContentType = TSBPKCS7ContentType.ctSignedData;
                int Result = Message.LoadFromBuffer(CMS);
                if (Result != 0)
                {
                    TElASN1ConstrainedTag MessageTag = TElASN1ConstrainedTag.CreateInstance();
                    try
                    {
                        if (MessageTag.LoadFromBuffer(CMS))
                        {
                            if ((MessageTag.Count == 1) && MessageTag.GetField(0).CheckType(48, true))
                            {
                                TElASN1ConstrainedTag Tag = (MessageTag.GetField(0) as TElASN1ConstrainedTag);
                                if ((Tag.Count == 2) &&
                                    Tag.GetField(0).CheckType(48, true) &&
                                    Tag.GetField(1).CheckType(48, true)
                                )
                                {
                                    int Pos = 0;
                                    Tag.GetField(1).SaveToBuffer(ref Content, 0, ref Pos);
                                    SetLength(ref Content, Pos);
                                    Tag.GetField(1).SaveToBuffer(ref Content, 0, ref Pos);
                                    SetLength(ref Content, Pos);
                                    Result = Message.LoadFromBuffer(Content);
                                }
                            }
                        }
                    }
                    finally
                    {
                        object TempObject_ = MessageTag;
                        FreeAndNil(ref TempObject_);
                        MessageTag = (TElASN1ConstrainedTag)TempObject_;
                    }

                    if (Result != 0)
                    {
                        throw new EElCMSError(9230, Result, "Invalid TSP CMS (error {0})", Result);
                    }
                }

                // Signers are paired with FSignatures by index, so the two counts must agree.
                if (Message.SignedData.SignerCount != FSignatures.Count)
                {
                    throw new EElCMSError(9285, "Inconsistent timestamp state");
                }

                // The message's lists are cleared before export so they end up holding exactly
                // what the local storages contain.
                Message.SignedData.Certificates.Clear();
                Message.SignedData.CRLs.Clear();
                Message.SignedData.OCSPs.Clear();
                FCertificates.ExportTo(Message.SignedData.Certificates);
                FCRLs.ExportTo(Message.SignedData.CRLs);
                FOCSPResponses.ExportTo(Message.SignedData.OCSPs);
                int Counter = 0;
                while (Counter < Message.SignedData.SignerCount)
                {
                    TElCMSSignature Signature = FSignatures[Counter] as TElCMSSignature;
                    // BeforeSave runs on each signature before its FPKCS7Signer is copied in. Both
                    // attribute lists of the target signer are emptied first, so Assign starts
                    // from empty lists.
                    Signature.BeforeSave();
                    Message.SignedData[Counter].AuthenticatedAttributes.Count = 0;
                    Message.SignedData[Counter].UnauthenticatedAttributes.Count = 0;
                    Message.SignedData[Counter].Assign(Signature.FPKCS7Signer);
                    Counter++;
                }

                // The save is done in two passes. After CMS is released and Result is set to 0,
                // the first call is used to get the needed size in Result. The buffer is sized to
                // that, and the second call must succeed or the update fails.
                Result = 0;
                ReleaseArray(ref CMS);
                Message.SaveToBuffer(ref CMS, ref Result);
                SetLength(ref CMS, Result);
                if (!Message.SaveToBuffer(ref CMS, ref Result))
                {
                    throw new EElCMSError(9286, "Internal error");
                }

                SetLength(ref CMS, Result);

                // FCMS is replaced only after a successful save, so a failure anywhere above
                // leaves the previous token in place.
                FCMS = CloneArray(CMS);
                FUpdated = true;
            }
            finally
            {
                object TempObject_ = Message;
                FreeAndNil(ref TempObject_);
                Message = (TElPKCS7Message)TempObject_;
                ReleaseArray(ref Content);
                ReleaseArray(ref CMS);
            }
        }

        /// <summary>
        /// Specifies the certificate storage used by the timestamp.
        /// </summary>
        public TElCustomCertStorage Certificates
        {
            // Returns the live storage; changes made to it reach the encoded token only through
            // UpdateCMS.
            get
            {
                return FCertificates;
            }
        }

        /// <summary>
        /// Provides access to the internal Decoded Certificate Revocation List (CRL) storage object for this signature.
        /// </summary>
        public TElMemoryCRLStorage CRLs
        {
            get
            {
                return FCRLs;
            }
        }

        /// <summary>
        /// Specifies the OCSP response storage for this message.
        /// </summary>
        public TElOCSPResponseStorage OCSPResponses
        {
            get
            {
                return FOCSPResponses;
            }
        }

        [IndexerName("Signatures")]
        public TElCMSSignature this[int Index]
        {
            get
            {
                return GetSignature(Index);
            }
        }

        public int SignatureCount
        {
            get
            {
                return GetSignatureCount();
            }
        }

        public TElClientTSPInfo Info
        {
            // Filled by ReadTSTInfo during Load.
            get
            {
                return FInfo;
            }
        }

        public TSBCMSTimestampType TimestampType
        {
            // Both constructors set this to cvtGeneric; for a signature subject it selects what
            // Validate hashes.
            get
            {
                return FTimestampType;
            }
        }

        public bool UseCachedDigests
        {
            get
            {
                return FUseCachedDigests;
            }

            set
            {
                FUseCachedDigests = value;
            }
        }

        public string DigestCalcType
        {
            // Set only by Validate.
            get
            {
                return FDigestCalcType;
            }
        }

        public byte[] CMS
        {
            // Returns FCMS itself, unlike Save, which returns a copy.
            get
            {
                return FCMS;
            }
        }
    }

}
