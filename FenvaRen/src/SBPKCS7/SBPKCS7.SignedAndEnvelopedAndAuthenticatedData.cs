/*
 * Models three PKCS#7 structures in memory: a signed-and-enveloped message, an authenticated
 * message carrying a MAC over its content, and a pair of encoded timestamp and CRL values. Each
 * class owns its child objects and byte arrays and releases them in Destroy, and byte-array
 * setters store copies made with CloneArray rather than the caller's array. The
 * signed-and-enveloped class caches encoded certificate and CRL/OCSP blocks through
 * SerializeCertsAndCRLs, which PreSerialize triggers and which writes through the owning
 * TElPKCS7Message. The authenticated class keeps its content as a list of data sources joined on
 * demand, and caches the encoding of its authenticated attributes until
 * RecalculateAuthenticatedAttributes clears it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using SBASN1Tree;
using SBConstants;
using SBCRL;
using SBCRLStorage;
using SBCustomCertStorage;
using SBPKCS10;
using SBPKCS7Utils;
using SBUtils;
using SBOCSPStorage;
using SBOCSPCommon;
using SBOCSPClient;

namespace SBPKCS7
{
    /// <summary>
    /// Holds recipients, signers, the encrypted content and the certificate, CRL and OCSP storages
    /// of one message, and exposes them through IElPKCS7SignedDataCommon as well as through public
    /// properties.
    /// </summary>
    [ComVisible(true)]
    public class TElPKCS7SignedAndEnvelopedData : TSBDisposableBase, IElPKCS7SignedDataCommon
    {
        internal int FVersion;
        internal ArrayList FRecipientList;
        internal ArrayList FSignerList;
        internal TElPKCS7EncryptedContent FEncryptedContent;
        /// <summary>
        /// Used only by SerializeCertsAndCRLs to encode the storages, so it must be set before that
        /// method runs.
        /// </summary>
        internal TElPKCS7Message FOwner;
        internal TElMemoryCertStorage FCertStorage;
        internal TElMemoryCRLStorage FCRLStorage;
        internal TElOCSPResponseStorage FOCSPStorage;
        /// <summary>
        /// Cached encodings of the certificate and CRL blocks; they stay null until
        /// SerializeCertsAndCRLs runs and are not refreshed when the storages change afterwards.
        /// </summary>
        internal byte[] FEncodedCertificates;
        internal byte[] FEncodedCRLs;
        /// <summary>
        /// Set to empty arrays by the constructor and only read in this class.
        /// </summary>
        internal byte[] FEnvelopedContentPrefix;
        internal byte[] FEnvelopedContentPostfix;
        internal bool FPreserveCachedElements;

        /// <summary>
        /// Copies the reference into an object local because the shared helper takes a ref object,
        /// then casts the result back so the typed field holds whatever the helper left in it.
        /// </summary>
        private static void FreeAndNil<T>(ref T Obj) where T : class
        {
            object Temp = Obj;
            SBUtils.__Global.FreeAndNil(ref Temp);
            Obj = (T)Temp;
        }

        /// <summary>
        /// Rebuilds both cached encodings from the storages, except when a cache already holds
        /// bytes and PreserveCachedElements is true. For example, with 300 bytes cached in
        /// FEncodedCRLs, an empty FEncodedCertificates and the flag set, the method returns and
        /// neither cache changes.
        /// </summary>
        internal void SerializeCertsAndCRLs()
        {
            byte[] BA;
            TElASN1ConstrainedTag Tag;
            int IntValue;

            // One non-empty cache is enough to keep both, so a stale certificate block is kept
            // alongside a preserved CRL block.
            if ((((FEncodedCertificates != null)) ? (FEncodedCertificates.Length) : (0)) > 0 || (((FEncodedCRLs != null)) ? (FEncodedCRLs.Length) : (0)) > 0) {
                if (FPreserveCachedElements) {
                    return;
                }
            }
            BA = null;
            // A single tag is reused for both blocks and cleared between them, and BA is reused as
            // the output buffer for both.
            Tag = TElASN1ConstrainedTag.CreateInstance();
            try {
                if (FCertStorage.Count > 0) {
                    FOwner.SaveCertificates(FCertStorage, Tag);
                    Tag.TagId = 160;
                    // The first SaveToBuffer call starts from a null buffer and a size of zero to
                    // learn the needed size in IntValue; the buffer is then sized to that, written
                    // for real, and trimmed to the count actually written.
                    IntValue = 0;
                    Tag.SaveToBuffer(ref BA, 0, ref IntValue);
                    SBUtils.__Global.SetLength(ref BA, IntValue);
                    Tag.SaveToBuffer(ref BA, 0, ref IntValue);
                    SBUtils.__Global.SetLength(ref BA, IntValue);
                    // A copy is cached because BA is rewritten by the CRL block below.
                    FEncodedCertificates = SBUtils.__Global.CloneArray(BA);
                }
                else {
                    // An empty storage yields an empty cache, which the early-return test above
                    // counts the same as no cache.
                    FEncodedCertificates = SBUtils.__Global.EmptyArray();
                }
                // Without this the certificate children already in the tag would also be written
                // into the CRL block.
                Tag.Clear();
                if (FCRLStorage.Count > 0 || FOCSPStorage.Count > 0) {
                    // OCSP responses are written into the same block as the CRLs, so the block is
                    // produced when either storage holds entries.
                    FOwner.SaveCRLs(FCRLStorage, FOCSPStorage, Tag);
                    Tag.TagId = 161;
                    IntValue = 0;
                    Tag.SaveToBuffer(ref BA, 0, ref IntValue);
                    SBUtils.__Global.SetLength(ref BA, IntValue);
                    Tag.SaveToBuffer(ref BA, 0, ref IntValue);
                    SBUtils.__Global.SetLength(ref BA, IntValue);
                    FEncodedCRLs = SBUtils.__Global.CloneArray(BA);
                }
                else {
                    FEncodedCRLs = SBUtils.__Global.EmptyArray();
                }
            }
            finally {
                // Runs even if saving throws, so the tag is always released.
                FreeAndNil(ref Tag);
            }
        }

        /// <summary>
        /// The content type is held by the encrypted-content object, not by this class.
        /// </summary>
        internal byte[] GetContentType()
        {
            return FEncryptedContent.FContentType;
        }

        /// <summary>
        /// The explicit interface members only forward to the internal getters, so both paths
        /// return the same objects.
        /// </summary>
        byte[] IElPKCS7SignedDataCommon.GetContentType()
        {
            return GetContentType();
        }

        internal void SetContentType(byte[] V)
        {
            FEncryptedContent.FContentType = SBUtils.__Global.CloneArray(V);
        }

        void IElPKCS7SignedDataCommon.SetContentType(byte[] V)
        {
            SetContentType(V);
        }

        /// <summary>
        /// Returns the live storage, not a copy; entries added afterwards reach EncodedCertificates
        /// only after SerializeCertsAndCRLs runs again with no cache preserved.
        /// </summary>
        internal TElMemoryCertStorage GetCertificates()
        {
            return FCertStorage;
        }

        TElMemoryCertStorage IElPKCS7SignedDataCommon.GetCertificates()
        {
            return GetCertificates();
        }

        internal TElMemoryCRLStorage GetCRLs()
        {
            return FCRLStorage;
        }

        TElMemoryCRLStorage IElPKCS7SignedDataCommon.GetCRLs()
        {
            return GetCRLs();
        }

        internal TElOCSPResponseStorage GetOCSPs()
        {
            return FOCSPStorage;
        }

        TElOCSPResponseStorage IElPKCS7SignedDataCommon.GetOCSPs()
        {
            return GetOCSPs();
        }

        /// <summary>
        /// Returns the cached array itself, which is null before the first serialization.
        /// </summary>
        internal byte[] GetEncodedCertificates()
        {
            return FEncodedCertificates;
        }

        byte[] IElPKCS7SignedDataCommon.GetEncodedCertificates()
        {
            return GetEncodedCertificates();
        }

        internal byte[] GetEncodedCRLs()
        {
            return FEncodedCRLs;
        }

        byte[] IElPKCS7SignedDataCommon.GetEncodedCRLs()
        {
            return GetEncodedCRLs();
        }

        internal byte[] GetEnvelopedContentPrefix()
        {
            return FEnvelopedContentPrefix;
        }

        byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPrefix()
        {
            return GetEnvelopedContentPrefix();
        }

        internal byte[] GetEnvelopedContentPostfix()
        {
            return FEnvelopedContentPostfix;
        }

        byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPostfix()
        {
            return GetEnvelopedContentPostfix();
        }

        internal int GetSignerCount()
        {
            return FSignerList.Count;
        }

        int IElPKCS7SignedDataCommon.GetSignerCount()
        {
            return GetSignerCount();
        }

        internal int GetRecipientCount()
        {
            return FRecipientList.Count;
        }

        /// <summary>
        /// The version keeps its default of zero, and the encoded caches stay null until
        /// serialization.
        /// </summary>
        public TElPKCS7SignedAndEnvelopedData() : base()
        {
            FEncryptedContent = new TElPKCS7EncryptedContent();
            FCertStorage = new TElMemoryCertStorage(null);
            FCRLStorage = new TElMemoryCRLStorage();
            FOCSPStorage = new TElOCSPResponseStorage();
            FPreserveCachedElements = false;
            FRecipientList = new ArrayList();
            FSignerList = new ArrayList();
            FEnvelopedContentPrefix = SBUtils.__Global.EmptyArray();
            FEnvelopedContentPostfix = SBUtils.__Global.EmptyArray();
        }

        /// <summary>
        /// Recipients and signers are owned by their lists, so each one is freed and removed from
        /// the front before the lists themselves are released.
        /// </summary>
        public override void Destroy()
        {
            FreeAndNil(ref FEncryptedContent);
            while (FRecipientList.Count > 0) {
                ((TElPKCS7Recipient)FRecipientList[0]).Free();
                FRecipientList.RemoveAt(0);
            }
            while (FSignerList.Count > 0) {
                ((TElPKCS7Signer)FSignerList[0]).Free();
                FSignerList.RemoveAt(0);
            }
            FreeAndNil(ref FCertStorage);
            FreeAndNil(ref FCRLStorage);
            FreeAndNil(ref FOCSPStorage);
            FreeAndNil(ref FRecipientList);
            FreeAndNil(ref FSignerList);
            SBUtils.__Global.ReleaseArrays(ref FEncodedCertificates, ref FEncodedCRLs, ref FEnvelopedContentPrefix, ref FEnvelopedContentPostfix);
            base.Destroy();
        }

        /// <summary>
        /// Returns null rather than throwing when Index is at or beyond the recipient count.
        /// </summary>
        public TElPKCS7Recipient GetRecipient(int Index)
        {
            TElPKCS7Recipient result;
            if (Index < FRecipientList.Count) {
                result = ((TElPKCS7Recipient)FRecipientList[Index]);
            }
            else {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Exposes GetRecipient as an indexer named Recipients.
        /// </summary>
        [IndexerName("Recipients")]
        public TElPKCS7Recipient this[int Index] { get { return GetRecipient(Index); } }

        public TElPKCS7Signer GetSigner(int Index)
        {
            TElPKCS7Signer result;
            if (Index < FSignerList.Count) {
                result = ((TElPKCS7Signer)FSignerList[Index]);
            }
            else {
                result = null;
            }
            return result;
        }

        public TElPKCS7Signer get_Signers(int Index)
        {
            return GetSigner(Index);
        }
        /// <summary>
        /// Appends an empty recipient and returns its index, which the caller then passes to
        /// GetRecipient to fill the object in.
        /// </summary>
        public int AddRecipient()
        {
            return FRecipientList.Add(new TElPKCS7Recipient());
        }

        public int AddSigner()
        {
            return FSignerList.Add(new TElPKCS7Signer());
        }

        /// <summary>
        /// Frees the recipient before removing it, so references held elsewhere must not be used
        /// afterwards; later recipients shift down by one index. A too-large Index returns false
        /// and changes nothing.
        /// </summary>
        public bool RemoveRecipient(int Index)
        {
            bool result;
            if (Index < FRecipientList.Count) {
                ((TElPKCS7Recipient)FRecipientList[Index]).Free();
                FRecipientList.RemoveAt(Index);
                result = true;
            }
            else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Same contract as RemoveRecipient, applied to the signer list.
        /// </summary>
        public bool RemoveSigner(int Index)
        {
            bool result;
            if (Index < FSignerList.Count) {
                ((TElPKCS7Signer)FSignerList[Index]).Free();
                FSignerList.RemoveAt(Index);
                result = true;
            }
            else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the cached certificate and CRL encodings when SerializeCertsAndCrls is true,
        /// subject to the PreserveCachedElements rule in SerializeCertsAndCRLs.
        /// </summary>
        public void PreSerialize(bool SerializeContent, bool SerializeCertsAndCrls)
        {
            TElPKCS7SignedAndEnvelopedData _this = this;
            if (SerializeCertsAndCrls) {
                _this.SerializeCertsAndCRLs();
            }
        }

        public int Version
        {
            get { return FVersion; }
            set { FVersion = value; }
        }
        public int RecipientCount
        {
            get
            {
                TElPKCS7SignedAndEnvelopedData _this = this;
                return _this.GetRecipientCount();
            }
        }

        public TElPKCS7EncryptedContent EncryptedContent
        {
            get { return FEncryptedContent; }
        }

        public TElMemoryCertStorage Certificates
        {
            get { return GetCertificates(); }
        }

        public TElMemoryCRLStorage CRLs
        {
            get { return GetCRLs(); }
        }

        public TElOCSPResponseStorage OCSPs
        {
            get { return GetOCSPs(); }
        }

        public byte[] EncodedCertificates
        {
            get { return GetEncodedCertificates(); }
        }

        public byte[] EncodedCRLs
        {
            get { return GetEncodedCRLs(); }
        }

        public byte[] EnvelopedContentPrefix
        {
            get { return GetEnvelopedContentPrefix(); }
        }

        public byte[] EnvelopedContentPostfix
        {
            get { return GetEnvelopedContentPostfix(); }
        }

        public byte[] ContentType
        {
            get { return GetContentType(); }
            set { SetContentType(value); }
        }

        public int SignerCount
        {
            get
            {
                TElPKCS7SignedAndEnvelopedData _this = this;
                return _this.GetSignerCount();
            }
        }

        /// <summary>
        /// When true, a non-empty cached encoding survives SerializeCertsAndCRLs instead of being
        /// rebuilt from the storages.
        /// </summary>
        public bool PreserveCachedElements
        {
            get { return FPreserveCachedElements; }
            set { FPreserveCachedElements = value; }
        }
    }

    /// <summary>
    /// Holds the parts of an authenticated message: algorithm identifiers, a content type, content
    /// split into data-source parts, authenticated and unauthenticated attributes, the MAC and the
    /// recipients.
    /// </summary>
    [ComVisible(true)]
    public class TElPKCS7AuthenticatedData : TSBDisposableBase
    {
        internal int FVersion;
        internal TElMemoryCertStorage FOriginatorCertificates;
        internal TElMemoryCRLStorage FOriginatorCRLs;
        /// <summary>
        /// Algorithm identifiers and their parameters are kept as raw byte arrays and copied on
        /// assignment.
        /// </summary>
        internal byte[] FMacAlgorithm;
        internal byte[] FMacAlgorithmParams;
        internal byte[] FDigestAlgorithm;
        internal byte[] FDigestAlgorithmParams;
        internal byte[] FContentType;
        /// <summary>
        /// Each entry is a TElASN1DataSource owned by this object and freed in ClearContentParts.
        /// </summary>
        internal ArrayList FContentParts;
        internal TElPKCS7Attributes FAuthenticatedAttributes;
        internal TElPKCS7Attributes FUnauthenticatedAttributes;
        internal byte[] FMac;
        internal ArrayList FRecipientList;

        /// <summary>
        /// Cached encoding of the authenticated attributes; zero length means it must be rebuilt.
        /// </summary>
        internal byte[] FAuthenticatedAttributesPlain;

        private static void FreeAndNil<T>(ref T Obj) where T : class
        {
            object Temp = Obj;
            SBUtils.__Global.FreeAndNil(ref Temp);
            Obj = (T)Temp;
        }

        internal void SetMacAlgorithm(byte[] V)
        {
            FMacAlgorithm = SBUtils.__Global.CloneArray(V);
        }

        internal void SetMacAlgorithmParams(byte[] V)
        {
            FMacAlgorithmParams = SBUtils.__Global.CloneArray(V);
        }

        internal void SetDigestAlgorithm(byte[] V)
        {
            FDigestAlgorithm = SBUtils.__Global.CloneArray(V);
        }

        internal void SetDigestAlgorithmParams(byte[] V)
        {
            FDigestAlgorithmParams = SBUtils.__Global.CloneArray(V);
        }

        internal void SetContentType(byte[] V)
        {
            FContentType = SBUtils.__Global.CloneArray(V);
        }

        internal void SetMac(byte[] V)
        {
            FMac = SBUtils.__Global.CloneArray(V);
        }

        internal int GetRecipientCount()
        {
            return FRecipientList.Count;
        }

        /// <summary>
        /// Returns a copy of the cached encoding when one exists; otherwise it encodes
        /// FAuthenticatedAttributes into the cache and returns a copy. Changes to the attributes
        /// after the first call are not seen until RecalculateAuthenticatedAttributes empties the
        /// cache.
        /// </summary>
        internal byte[] GetAuthenticatedAttributesPlain()
        {
            TElASN1ConstrainedTag Tag;
            byte[] result;

            if ((((FAuthenticatedAttributesPlain != null)) ? (FAuthenticatedAttributesPlain.Length) : (0)) > 0)
                result = SBUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
            else {
                Tag = TElASN1ConstrainedTag.CreateInstance();
                try {
                    SBPKCS7Utils.__Global.SaveAttributes(Tag, FAuthenticatedAttributes, 49);
                    // The same two-pass sizing as in SerializeCertsAndCRLs: the first call with
                    // size zero finds the needed length, the second fills the resized buffer.
                    int i = 0;
                    SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, i);
                    Tag.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref i);
                    SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, i);
                    Tag.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref i);
                }
                finally {
                    FreeAndNil(ref Tag);
                }
                result = SBUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
            }
            return result;
        }

        /// <summary>
        /// The caller's data source is cloned into a new one owned by the list, so the caller keeps
        /// and frees its own.
        /// </summary>
        internal int AddContentPart(TElASN1DataSource DataSource)
        {
            TElASN1DataSource Ds = new TElASN1DataSource();

            DataSource.Clone(Ds);

            return FContentParts.Add(Ds);
        }

        /// <summary>
        /// Returns the index of the new part in the list.
        /// </summary>
        internal int AddContentPart(byte[] Value)
        {
            TElASN1DataSource Ds = new TElASN1DataSource();
            Ds.Init(Value);
            return FContentParts.Add(Ds);
        }
        internal int AddContentPart(byte[] Buffer, int StartIndex, int Size)
        {
            TElASN1DataSource Ds = new TElASN1DataSource();
            Ds.Init(Buffer, StartIndex, Size);
            return FContentParts.Add(Ds);
        }
        /// <summary>
        /// With three parts the bound becomes 3 and parts 0, 1 and 2 are freed; with no parts the
        /// bound is -1 and the loop is skipped. The list is emptied only after every part is freed.
        /// </summary>
        internal void ClearContentParts()
        {
            int i = FContentParts.Count - 1;
            int i1 = 0;
            if (i1 <= i)
            {
                i++;
                do
                {
                    ((TElASN1DataSource)(FContentParts[i1])).Free();
                    i1++;
                } while (i1 != i);
            }
            FContentParts.Clear();
        }

        internal int GetContentPartCount()
        {
            return FContentParts.Count;
        }

        /// <summary>
        /// Joins the buffers of all parts in order, releasing each intermediate array. Parts of 4
        /// and 6 bytes give a 10-byte result; no parts give an empty array.
        /// </summary>
        internal byte[] GetContent()
        {
            byte[] result = SBUtils.__Global.EmptyArray();
            int i = ContentPartCount - 1;
            int i1 = 0;
            if (i1 <= i) {
                i++;
                do {
                    byte[] Old = result;
                    result = SBUtils.__Global.SBConcatArrays(result, get_ContentParts(i1).ToBuffer());
                    SBUtils.__Global.ReleaseArray(ref Old);
                    i1++;
                } while (i1 != i);
            }
            return result;
        }

        /// <summary>
        /// Replaces every existing part with a single part built from Value.
        /// </summary>
        internal void SetContent(byte[] Value)
        {
            TElPKCS7AuthenticatedData _this = this;
            _this.ClearContentParts();
            _this.AddContentPart(Value);
        }

        /// <summary>
        /// Unlike the signed-and-enveloped version, this also returns null for a negative Index.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TElPKCS7Recipient GetRecipient(int Index)
        {
            TElPKCS7Recipient result;
            if (Index >= 0 && Index < FRecipientList.Count) {
                result = ((TElPKCS7Recipient)FRecipientList[Index]);
            }
            else {
                result = null;
            }
            return result;
        }

        [IndexerName("Recipients")]
        public TElPKCS7Recipient this[int Index] { get { return GetRecipient(Index); } }


        /// <summary>
        /// Creates an empty first part when none exists, so the property never returns null; only
        /// part 0 is returned and any later parts are ignored.
        /// </summary>
        internal TElASN1DataSource GetDataSource()
        {
            TElPKCS7AuthenticatedData _this = this;
            if (_this.GetContentPartCount() == 0)
                FContentParts.Add(new TElASN1DataSource());
            return _this.GetContentPart(0);
        }

        /// <summary>
        /// No range check here: ArrayList throws ArgumentOutOfRangeException for an Index outside
        /// the list.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TElASN1DataSource GetContentPart(int Index)
        {
            return ((TElASN1DataSource)(FContentParts[Index]));
        }

        public TElASN1DataSource get_ContentParts(int Index)
        {
            TElPKCS7AuthenticatedData _this = this;
            return _this.GetContentPart(Index);
        }

        /// <summary>
        /// The algorithm, content type and MAC arrays stay null until they are assigned.
        /// </summary>
        public TElPKCS7AuthenticatedData() : base()
        {
            FRecipientList = new ArrayList();
            FAuthenticatedAttributes = new TElPKCS7Attributes();
            FUnauthenticatedAttributes = new TElPKCS7Attributes();
            FOriginatorCertificates = new TElMemoryCertStorage(null);
            FOriginatorCRLs = new TElMemoryCRLStorage();
            FContentParts = new ArrayList();
            FVersion = 0;
        }

        /// <summary>
        /// Recipients go through RemoveRecipient so each is freed, and the parts are freed before
        /// their list is released.
        /// </summary>
        public override void Destroy()
        {
            TElPKCS7AuthenticatedData _this = this;
            while (_this.RecipientCount > 0) {
                _this.RemoveRecipient(0);
            }
            _this.ClearContentParts();
            FreeAndNil(ref FContentParts);
            FreeAndNil(ref FRecipientList);
            FreeAndNil(ref FAuthenticatedAttributes);
            FreeAndNil(ref FUnauthenticatedAttributes);
            FreeAndNil(ref FOriginatorCertificates);
            FreeAndNil(ref FOriginatorCRLs);
            SBUtils.__Global.ReleaseArrays(ref FMacAlgorithm, ref FMacAlgorithmParams, ref FDigestAlgorithm, ref FDigestAlgorithmParams, ref FContentType, ref FMac, ref FAuthenticatedAttributesPlain);
            base.Destroy();
        }

        public int AddRecipient()
        {
            return FRecipientList.Add(new TElPKCS7Recipient());
        }

        public bool RemoveRecipient(int Index)
        {
            bool result;
            if (Index >= 0 && Index < FRecipientList.Count) {
                ((TElPKCS7Recipient)FRecipientList[Index]).Free();
                FRecipientList.RemoveAt(Index);
                result = true;
            }
            else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Emptying the cache forces GetAuthenticatedAttributesPlain to re-encode the current
        /// attributes; the returned copy is discarded.
        /// </summary>
        public void RecalculateAuthenticatedAttributes()
        {
            TElPKCS7AuthenticatedData _this = this;
            SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, 0);
            _this.GetAuthenticatedAttributesPlain();
        }
        public int Version
        {
            get { return FVersion; }
            set { FVersion = value; }
        }

        public TElMemoryCertStorage OriginatorCertificates
        {
            get { return FOriginatorCertificates; }
        }

        public TElMemoryCRLStorage OriginatorCRLs
        {
            get { return FOriginatorCRLs; }
        }

        public int RecipientCount
        {
            get
            {
                TElPKCS7AuthenticatedData _this = this;
                return _this.GetRecipientCount();
            }
        }

        /// <summary>
        /// The getter returns the stored array itself, while the setter stores a copy of the value
        /// it is given.
        /// </summary>
        public byte[] MacAlgorithm
        {
            get { return FMacAlgorithm; }
            set
            {
                TElPKCS7AuthenticatedData _this = this;
                _this.SetMacAlgorithm(value);
            }
        }

        public byte[] DigestAlgorithm
        {
            get { return FDigestAlgorithm; }
            set
            {
                TElPKCS7AuthenticatedData _this = this;
                _this.SetDigestAlgorithm(value);
            }
        }

        public byte[] ContentType
        {
            get { return FContentType; }
            set
            {
                TElPKCS7AuthenticatedData _this = this;
                _this.SetContentType(value);
            }
        }

        public byte[] Content
        {
            get
            {
                TElPKCS7AuthenticatedData _this = this;
                return _this.GetContent();
            }
            set
            {
                TElPKCS7AuthenticatedData _this = this;
                _this.SetContent(value);
            }
        }

        public TElPKCS7Attributes AuthenticatedAttributes
        {
            get { return FAuthenticatedAttributes; }
        }

        public TElPKCS7Attributes UnauthenticatedAttributes
        {
            get { return FUnauthenticatedAttributes; }
        }

        public byte[] Mac
        {
            get { return FMac; }
            set
            {
                TElPKCS7AuthenticatedData _this = this;
                _this.SetMac(value);
            }
        }

        /// <summary>
        /// Each read returns a fresh copy, so changing the result does not touch the cache.
        /// </summary>
        public byte[] AuthenticatedAttributesPlain
        {
            get
            {
                TElPKCS7AuthenticatedData _this = this;
                return _this.GetAuthenticatedAttributesPlain();
            }
        }

        public int ContentPartCount
        {
            get
            {
                TElPKCS7AuthenticatedData _this = this;
                return _this.GetContentPartCount();
            }
        }
        /// <summary>
        /// Reading this property adds an empty content part when there are none.
        /// </summary>
        public TElASN1DataSource DataSource
        {
            get
            {
                TElPKCS7AuthenticatedData _this = this;
                return _this.GetDataSource();
            }
        }
    }

    /// <summary>
    /// Stores three encoded values as byte arrays, each starting out empty and replaced by a copy
    /// of whatever is assigned.
    /// </summary>
    [ComVisible(true)]
    public class TElPKCS7TimestampAndCRL : TSBDisposableBase
    {
        internal byte[] FEncodedTimestamp;
        internal byte[] FEncodedCRL;
        internal byte[] FEncodedValue;

        internal void SetEncodedTimestamp(byte[] V)
        {
            FEncodedTimestamp = SBUtils.__Global.CloneArray(V);
        }

        internal void SetEncodedCRL(byte[] V)
        {
            FEncodedCRL = SBUtils.__Global.CloneArray(V);
        }

        internal void SetEncodedValue(byte[] V)
        {
            FEncodedValue = SBUtils.__Global.CloneArray(V);
        }

        public TElPKCS7TimestampAndCRL() : base()
        {
            FEncodedCRL = SBUtils.__Global.EmptyArray();
            FEncodedTimestamp = SBUtils.__Global.EmptyArray();
            FEncodedValue = SBUtils.__Global.EmptyArray();
        }

        /// <summary>
        /// Releases the three arrays before the base class runs its own cleanup.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArrays(ref FEncodedCRL, ref FEncodedTimestamp, ref FEncodedValue);
            base.Destroy();
        }

        public byte[] EncodedTimestamp
        {
            get { return FEncodedTimestamp; }
            set
            {
                TElPKCS7TimestampAndCRL _this = this;
                _this.SetEncodedTimestamp(value);
            }
        }

        public byte[] EncodedCRL
        {
            get { return FEncodedCRL; }
            set
            {
                TElPKCS7TimestampAndCRL _this = this;
                _this.SetEncodedCRL(value);
            }
        }

        public byte[] EncodedValue
        {
            get { return FEncodedValue; }
            set
            {
                TElPKCS7TimestampAndCRL _this = this;
                _this.SetEncodedValue(value);
            }
        }
    }
}
