/*
 * Models two PKCS#7 structures and an error type in memory. TElPKCS7TimestampedData splits its
 * content into a list of data-source parts whose concatenation is the content. It also owns a list
 * of timestamp-and-CRL entries, and it DER-encodes its metadata and single timestamp entries as
 * SEQUENCEs. TElPKCS7AuthEnvelopedData holds recipients, originator certificate and CRL storages,
 * encrypted content, two attribute sets and a MAC, and it caches the encoded authenticated
 * attributes until they are recalculated. Its serialization is handed to the owning message in
 * FOwner. Both classes build their collections in the constructor and free the items they own in
 * Destroy.
 */
namespace SBPKCS7 {

    /// <summary>
    /// Content is kept as an ordered list of parts rather than one array, so large or streamed data
    /// can be added piece by piece. Content joins the parts on demand, and DataSource exposes only
    /// the first part.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPKCS7TimestampedData : SBUtils.TSBDisposableBase {
        
        /// <summary>
        /// Starts empty and is released in Destroy; nothing in this class writes it.
        /// </summary>
        internal byte[] FContentType;
        
        internal byte[] FDataURI;
        
        /// <summary>
        /// Written as the leading BOOLEAN of the metadata SEQUENCE produced by WriteMetadata.
        /// </summary>
        internal bool FHashProtected;
        
        internal byte[] FFileName;
        
        internal byte[] FMediaType;
        
        /// <summary>
        /// Only stored and returned; WriteMetadata neither reads nor writes it.
        /// </summary>
        internal bool FMetaDataAvailable;
        
        /// <summary>
        /// Holds TElPKCS7TimestampAndCRL objects that this instance creates in AddTimestamp and
        /// frees in RemoveTimestamp, ClearTimestamps and Destroy.
        /// </summary>
        internal System.Collections.ArrayList FTimestamps;
        
        /// <summary>
        /// Holds TElASN1DataSource objects that this instance owns and frees in ClearContentParts;
        /// their order is the order of concatenation in GetContent.
        /// </summary>
        internal System.Collections.ArrayList FContentParts;

        internal void SetDataURI(byte[] V) {
            // The value is cloned, so later changes to the caller's array do not reach this
            // object, though the getter returns the stored array itself.
            FDataURI = SBUtils.__Global.CloneArray(V);
        }

        internal void SetFileName(byte[] V) {
            FFileName = SBUtils.__Global.CloneArray(V);
        }

        internal void SetMediaType(byte[] V) {
            FMediaType = SBUtils.__Global.CloneArray(V);
        }

        internal int GetTimestampCount() {
            return FTimestamps.Count;
        }

        /// <summary>
        /// Copies the given source into a new one through Clone, so the caller keeps ownership of
        /// its own object and the list owns only the copy. Returns the new part's index as given by
        /// ArrayList.Add.
        /// </summary>
        internal int AddContentPart(SBASN1Tree.TElASN1DataSource DataSource) {
            SBASN1Tree.TElASN1DataSource source = new SBASN1Tree.TElASN1DataSource();
            DataSource.Clone(source);
            return FContentParts.Add(source);
        }

        /// <summary>
        /// Wraps the whole array in a new source appended at the end; the return value is the index
        /// of the new part.
        /// </summary>
        internal int AddContentPart(byte[] Value) {
            SBASN1Tree.TElASN1DataSource source = new SBASN1Tree.TElASN1DataSource();
            source.Init(Value);
            return FContentParts.Add(source);
        }

        /// <summary>
        /// Initializes the new source over Size bytes of Buffer starting at StartIndex; the range
        /// is not checked here.
        /// </summary>
        internal int AddContentPart(
            byte[] Buffer, int StartIndex, int Size) {
            SBASN1Tree.TElASN1DataSource source = new SBASN1Tree.TElASN1DataSource();
            source.Init(Buffer, StartIndex, Size);
            return FContentParts.Add(source);
        }

        /// <summary>
        /// Frees each part before emptying the list, because the list owns them. With three parts,
        /// i1 becomes 3 after the increment and index runs 0, 1, 2; with no parts the loop body is
        /// skipped and only Clear runs.
        /// </summary>
        internal void ClearContentParts() {
            int i1;
            int index;
            i1 = (FContentParts.Count - 1);
            index = 0;
            if (index <= i1) {
                i1 = (i1 + 1);
                do {
                    (FContentParts[index] as SBASN1Tree.TElASN1DataSource).Free();
                    checked {
                        index = (index + 1);
                    }
                } while (index != i1) ;
            }
            FContentParts.Clear();
        }

        internal int GetContentPartCount() {
            return FContentParts.Count;
        }

        /// <summary>
        /// Joins the bytes of all parts in order. Each pass builds a new array and releases the
        /// previous one. For example, parts 01 02 and 03 give 01 02 03, and with no parts the
        /// result is the empty array from EmptyArray.
        /// </summary>
        internal byte[] GetContent() {
            TElPKCS7TimestampedData inst = this;
            byte[] Result;
            int i;
            int index;
            byte[] tmp;
            Result = SBUtils.__Global.EmptyArray();
            i = (inst.ContentPartCount - 1);
            index = 0;
            if (index <= i) {
                i = (i + 1);
                do {
                    tmp = Result;
                    Result = SBUtils.__Global.SBConcatArrays(Result, inst.get_ContentParts(index).ToBuffer());
                    SBUtils.__Global.ReleaseArray(ref tmp);
                    checked {
                        index = (index + 1);
                    }
                } while (index != i) ;
            }
            return Result;
        }

        /// <summary>
        /// Replaces every existing part with one part holding Value, so Content read back returns
        /// the same bytes.
        /// </summary>
        internal void SetContent(byte[] Value) {
            TElPKCS7TimestampedData inst = this;
            inst.ClearContentParts();
            inst.AddContentPart(Value);
        }

        /// <summary>
        /// Creates an empty first part when there are none, so the caller always gets an object.
        /// That part is owned by the list and is freed with the others; any parts after the first
        /// are not reachable through this method.
        /// </summary>
        internal SBASN1Tree.TElASN1DataSource GetDataSource() {
            TElPKCS7TimestampedData inst = this;
            if (inst.GetContentPartCount() == 0) {
                FContentParts.Add(new SBASN1Tree.TElASN1DataSource());
            }
            return inst.GetContentPart(0);
        }

        /// <summary>
        /// Out-of-range indexes return null instead of throwing, which the Timestamps indexer
        /// passes on to callers.
        /// </summary>
        internal TElPKCS7TimestampAndCRL GetTimestamps(int Index) {
            TElPKCS7TimestampAndCRL Result;
            if (((Index >= 0) && (Index < FTimestamps.Count))) {
                Result = (FTimestamps[Index] as TElPKCS7TimestampAndCRL);
            }
            else {
                Result = null;
            }
            return Result;
        }
        
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never)]
        public SBASN1Tree.TElASN1DataSource GetContentPart(int Index) {
            return (FContentParts[Index] as SBASN1Tree.TElASN1DataSource);
        }

        
        /// <summary>
        /// Every array field starts empty rather than null and both lists exist from here on, which
        /// the other members rely on when they read Count or concatenate.
        /// </summary>
        public TElPKCS7TimestampedData() 
                : base() {
            FTimestamps = new System.Collections.ArrayList();
            FContentParts = new System.Collections.ArrayList();
            FContentType = SBUtils.__Global.EmptyArray();
            FDataURI = SBUtils.__Global.EmptyArray();
            FHashProtected = false;
            FFileName = SBUtils.__Global.EmptyArray();
            FMediaType = SBUtils.__Global.EmptyArray();
            FMetaDataAvailable = false;
        }

        public override void Destroy() {
            TElPKCS7TimestampedData inst = this;
            // Removing index 0 until the count reaches zero frees each timestamp through
            // RemoveTimestamp before the list itself is freed.
            while ((inst.TimestampCount > 0)) {
                inst.RemoveTimestamp(0);
            }
            inst.ClearContentParts();
            object tmp0 = FContentParts;
            SBUtils.__Global.FreeAndNil(ref tmp0);
            FContentParts = (System.Collections.ArrayList)(tmp0);
            object tmp1 = FTimestamps;
            SBUtils.__Global.FreeAndNil(ref tmp1);
            FTimestamps = (System.Collections.ArrayList)(tmp1);
            SBUtils.__Global.ReleaseArrays(ref FContentType, ref FDataURI, ref FFileName, ref FMediaType, ref FContentType);
            base.Destroy();
        }

        /// <summary>
        /// Appends a new, empty timestamp entry owned by this object and returns its index; the
        /// caller fills it through the Timestamps indexer.
        /// </summary>
        public int AddTimestamp() {
            int Result;
            Result = FTimestamps.Add(new TElPKCS7TimestampAndCRL());
            return Result;
        }

        /// <summary>
        /// Takes the entry out of the list before freeing it, so the list never holds a freed
        /// object. Returns false and changes nothing when Index is outside 0..TimestampCount-1.
        /// </summary>
        public bool RemoveTimestamp(int Index) {
            TElPKCS7TimestampAndCRL Value;
            object tmp;
            bool Result;
            if (((Index < FTimestamps.Count) 
                        && (Index >= 0))) {
                Value = (FTimestamps[Index] as TElPKCS7TimestampAndCRL);
                FTimestamps.RemoveAt(Index);
                tmp = Value;
                SBUtils.__Global.FreeAndNil(ref tmp);
                Value = (TElPKCS7TimestampAndCRL)(tmp);
                Result = true;
            }
            else {
                Result = false;
            }
            return Result;
        }

        /// <summary>
        /// Frees every entry, then empties the list; the loop bounds work as in ClearContentParts,
        /// so an empty list only reaches Clear.
        /// </summary>
        public void ClearTimestamps() {
            int i1;
            int index;
            TElPKCS7TimestampAndCRL ts;
            object tmp;
            i1 = (FTimestamps.Count - 1);
            index = 0;
            if (index <= i1) {
                i1 = (i1 + 1);
                do {
                    ts = (FTimestamps[index] as TElPKCS7TimestampAndCRL);
                    tmp = ts;
                    SBUtils.__Global.FreeAndNil(ref tmp);
                    ts = (TElPKCS7TimestampAndCRL)(tmp);
                    checked {
                        index = (index + 1);
                    }
                } while (index != i1) ;
            }
            FTimestamps.Clear();
        }

        /// <summary>
        /// Encodes the metadata as a SEQUENCE (tag 48) holding HashProtected as a BOOLEAN, then
        /// FileName as UTF8String (tag 12) and MediaType as IA5String (tag 22). A name or type is
        /// added only when non-empty, so with both empty the SEQUENCE holds the BOOLEAN alone.
        /// DataURI and MetaDataAvailable are not written.
        /// </summary>
        public byte[] WriteMetadata() {
            TElPKCS7TimestampedData inst = this;
            byte[] Result;
            Result = null;
            SBASN1Tree.TElASN1ConstrainedTag root;
            SBASN1Tree.TElASN1SimpleTag tag;
            int l;
            
            root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try {
                root.TagId = 48;
                tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(root.GetField(root.AddField(false)));
                SBASN1Tree.__Global.ASN1WriteBoolean(tag, inst.HashProtected);
                if (((inst.FileName != null) 
                            && (((byte[])(inst.FileName)).Length > 0))) {
                    tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(root.GetField(root.AddField(false)));
                    tag.TagId = 12;
                    tag.Content = inst.FileName;
                }
                if (((inst.MediaType != null) 
                            && (((byte[])(inst.MediaType)).Length > 0))) {
                    tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(root.GetField(root.AddField(false)));
                    tag.TagId = 22;
                    tag.Content = inst.MediaType;
                }
                // The first SaveToBuffer call, started with a zero length, reports the needed size
                // in l. The buffer is then sized to l, and the second call writes into it; the
                // final SetLength trims to the length actually written.
                l = 0;
                root.SaveToBuffer(ref Result, 0, ref l);
                SBUtils.__Global.SetLength(ref Result, l);
                root.SaveToBuffer(ref Result, 0, ref l);
                SBUtils.__Global.SetLength(ref Result, l);
                return Result;
            }
            finally {
                // Runs on success and on exception alike, so the temporary tag tree is freed
                // either way after the bytes have been copied out.
                object tmp1 = root;
                SBUtils.__Global.FreeAndNil(ref tmp1);
                root = (SBASN1Tree.TElASN1ConstrainedTag)(tmp1);
            }
        }

        /// <summary>
        /// Builds a SEQUENCE whose first element is the already-encoded timestamp and whose
        /// optional second element is the already-encoded CRL. Both are loaded as raw bytes rather
        /// than rebuilt from fields.
        /// </summary>
        public byte[] WriteTimestampAndCRL(TElPKCS7TimestampAndCRL Ts) {
            SBASN1Tree.TElASN1ConstrainedTag root;
            SBASN1Tree.TElASN1ConstrainedTag field;
            byte[] B;
            int l;
            
            root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            root.TagId = 48;
            try {
                field = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(root.GetField(root.AddField(true)));
                field.TagId = 48;
                // The loaded bytes carry their own header, so the field writes no header of its own.
                field.WriteHeader = false;
                B = Ts.EncodedTimestamp;
                // A null EncodedTimestamp is loaded with length 0, so the timestamp element is
                // still added.
                field.LoadFromBufferSingle(B, 0, ((B != null) ? B.Length : 0));
                // The CRL element is added only when the CRL bytes are present and non-empty;
                // otherwise the SEQUENCE has a single element.
                if (((Ts.EncodedCRL != null) 
                            && (((byte[])(Ts.EncodedCRL)).Length > 0))) {
                    B = Ts.EncodedCRL;
                    field = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(root.GetField(root.AddField(true)));
                    field.WriteHeader = false;
                    field.LoadFromBuffer(B, 0, ((B != null) ? B.Length : 0));
                }
                l = 0;
                // The bytes come from root, so the whole sequence is written: the timestamp field
                // and, when present, the CRL field.
                root.SaveToBuffer(ref B, 0, ref l);
                // Same two-pass sizing as in WriteMetadata, using B as the output buffer.
                SBUtils.__Global.SetLength(ref B, l);
                root.SaveToBuffer(ref B, 0, ref l);
                SBUtils.__Global.SetLength(ref B, l);
                return B;
            }
            finally {
                object tmp3 = root;
                SBUtils.__Global.FreeAndNil(ref tmp3);
                root = (SBASN1Tree.TElASN1ConstrainedTag)(tmp3);
            }
        }
        
        public byte[] DataURI {
            get {
                return FDataURI;
            }
            set {
                TElPKCS7TimestampedData inst = this;
                inst.SetDataURI(value);
            }
        }
        
        /// <summary>
        /// Stored directly and written as the first field of the metadata.
        /// </summary>
        public bool HashProtected {
            get {
                return FHashProtected;
            }
            set {
                FHashProtected = value;
            }
        }
        
        /// <summary>
        /// Filename for aggregated data (ContentParts)
        /// </summary>
        public byte[] FileName {
            get {
                return FFileName;
            }
            // Cloned through SetFileName; an empty value leaves the name out of the metadata.
            set {
                TElPKCS7TimestampedData inst = this;
                inst.SetFileName(value);
            }
        }
        
        /// <summary>
        /// Aggregated data media type. For example - text/plain.
        /// </summary>
        public byte[] MediaType {
            get {
                return FMediaType;
            }
            // Cloned through SetMediaType; an empty value leaves the media type out of the
            // metadata.
            set {
                TElPKCS7TimestampedData inst = this;
                inst.SetMediaType(value);
            }
        }
        
        public bool MetaDataAvailable {
            get {
                return FMetaDataAvailable;
            }
            set {
                FMetaDataAvailable = value;
            }
        }
        
        /// <summary>
        /// Timestamps array
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Timestamps")]
        public TElPKCS7TimestampAndCRL this[int Index] {
            // Returns null for an out-of-range index rather than throwing.
            get {
                TElPKCS7TimestampedData inst = this;
                return inst.GetTimestamps(Index);
            }
        }
        
        /// <summary>
        /// Count of timestamps
        /// </summary>
        public int TimestampCount {
            get {
                TElPKCS7TimestampedData inst = this;
                return inst.GetTimestampCount();
            }
        }
        
        /// <summary>
        /// Data array. This is an aggregation of all ContentParts array concatenations
        /// </summary>
        public byte[] Content {
            // Reading builds a new joined array on every call, and writing discards all existing
            // parts in favour of one.
            get {
                TElPKCS7TimestampedData inst = this;
                return inst.GetContent();
            }
            set {
                TElPKCS7TimestampedData inst = this;
                inst.SetContent(value);
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public SBASN1Tree.TElASN1DataSource get_ContentParts(int Index) {
            TElPKCS7TimestampedData inst = this;
            return inst.GetContentPart(Index);
        }
        
        /// <summary>
        /// Content parts count. Use this to iterate through parts
        /// </summary>
        public int ContentPartCount {
            get {
                TElPKCS7TimestampedData inst = this;
                return inst.GetContentPartCount();
            }
        }
        
        /// <summary>
        /// Full DataSource object
        /// </summary>
        public SBASN1Tree.TElASN1DataSource DataSource {
            // Only the first part is returned, and reading this creates an empty part when none
            // exist.
            get {
                TElPKCS7TimestampedData inst = this;
                return inst.GetDataSource();
            }
        }
    }
    
    /// <summary>
    /// Models an authenticated-enveloped structure. The encoded authenticated attributes are cached
    /// in FAuthenticatedAttributesPlain, so after AuthenticatedAttributes changes,
    /// RecalculateAuthenticatedAttributes must run before the cached bytes match the attributes.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPKCS7AuthEnvelopedData : SBUtils.TSBDisposableBase {
        
        /// <summary>
        /// Not assigned in this class; SaveToBuffer calls through it, so it must be set before
        /// saving.
        /// </summary>
        internal TElPKCS7Message FOwner;
        
        internal int FVersion;
        
        internal SBCustomCertStorage.TElMemoryCertStorage FOriginatorCertificates;
        
        internal SBCRLStorage.TElMemoryCRLStorage FOriginatorCRLs;
        
        internal System.Collections.ArrayList FRecipientList;
        
        internal TElPKCS7EncryptedContent FAuthEncryptedContent;
        
        internal SBPKCS7Utils.TElPKCS7Attributes FAuthenticatedAttributes;
        
        internal SBPKCS7Utils.TElPKCS7Attributes FUnauthenticatedAttributes;
        
        /// <summary>
        /// Cloned on every set through SetMac; the getter returns the stored array itself.
        /// </summary>
        internal byte[] FMac;
        
        /// <summary>
        /// Null until MacDataSource is first read, then created once and kept until Destroy.
        /// </summary>
        internal SBASN1Tree.TElASN1DataSource FMacDataSource;
        
        /// <summary>
        /// Cache of the DER-encoded authenticated attributes. An empty array means the cache is not
        /// filled, and it is filled on the next read.
        /// </summary>
        internal byte[] FAuthenticatedAttributesPlain;

        internal void SetMac(byte[] V) {
            FMac = SBUtils.__Global.CloneArray(V);
        }

        internal SBASN1Tree.TElASN1DataSource GetMacDataSource() {
            if ((FMacDataSource == null)) {
                FMacDataSource = new SBASN1Tree.TElASN1DataSource();
            }
            return FMacDataSource;
        }

        internal int GetRecipientCount() {
            return FRecipientList.Count;
        }

        /// <summary>
        /// Returns a copy of the cache when it is non-empty. Otherwise it encodes
        /// FAuthenticatedAttributes as a SET (tag 49), stores the bytes in the cache and returns a
        /// copy, so callers can never change the cache. If the encoding comes out empty, it is
        /// rebuilt on every call.
        /// </summary>
        internal byte[] GetAuthenticatedAttributesPlain() {
            SBASN1Tree.TElASN1ConstrainedTag attributes;
            byte[] Result;
            if (((FAuthenticatedAttributesPlain != null) 
                        && (((byte[])(FAuthenticatedAttributesPlain)).Length > 0))) {
                return SBUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
            }
            else {
                attributes = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                try {
                    SBPKCS7Utils.__Global.SaveAttributes(attributes, FAuthenticatedAttributes, 49);
                    int l2;
                    // The cache is emptied and the length reset to zero, so the first SaveToBuffer
                    // only reports the needed size; the second call writes into the resized array.
                    l2 = 0;
                    SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, l2);
                    attributes.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref l2);
                    SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, l2);
                    attributes.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref l2);
                }
                finally {
                    object tmp1 = attributes;
                    SBUtils.__Global.FreeAndNil(ref tmp1);
                    attributes = (SBASN1Tree.TElASN1ConstrainedTag)(tmp1);
                }
                Result = SBUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
            }
            return Result;
        }
        
        /// <summary>
        /// Use the RecipientCount/Recipents instead.
        /// </summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never)]
        public TElPKCS7Recipient GetRecipient(int Index) {
            TElPKCS7Recipient Result;
            if (((Index >= 0) 
                        && (Index < FRecipientList.Count))) {
                Result = (FRecipientList[Index] as TElPKCS7Recipient);
            }
            else {
                Result = null;
            }
            return Result;
        }
        
        /// <summary>
        /// Lists, storages, attribute sets and the encrypted content all exist from construction,
        /// and the MAC and attribute cache start as empty arrays, so their getters never return
        /// null.
        /// </summary>
        public TElPKCS7AuthEnvelopedData() 
                : base() {
            FRecipientList = new System.Collections.ArrayList();
            FAuthEncryptedContent = new TElPKCS7EncryptedContent();
            FAuthenticatedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
            FUnauthenticatedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
            FOriginatorCertificates = new SBCustomCertStorage.TElMemoryCertStorage(((System.ComponentModel.Component)(null)));
            FOriginatorCRLs = new SBCRLStorage.TElMemoryCRLStorage();
            FVersion = 0;
            FMac = SBUtils.__Global.EmptyArray();
            FMacDataSource = null;
            FAuthenticatedAttributesPlain = SBUtils.__Global.EmptyArray();
        }

        public override void Destroy() {
            TElPKCS7AuthEnvelopedData inst = this;
            // Removing index 0 repeatedly frees each recipient through RemoveRecipient before the
            // list itself is freed.
            while ((inst.RecipientCount > 0)) {
                inst.RemoveRecipient(0);
            }
            object tmp0 = FRecipientList;
            SBUtils.__Global.FreeAndNil(ref tmp0);
            FRecipientList = (System.Collections.ArrayList)(tmp0);
            object tmp1 = FAuthEncryptedContent;
            SBUtils.__Global.FreeAndNil(ref tmp1);
            FAuthEncryptedContent = (TElPKCS7EncryptedContent)(tmp1);
            object tmp2 = FAuthenticatedAttributes;
            SBUtils.__Global.FreeAndNil(ref tmp2);
            FAuthenticatedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)(tmp2);
            object tmp3 = FUnauthenticatedAttributes;
            SBUtils.__Global.FreeAndNil(ref tmp3);
            FUnauthenticatedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)(tmp3);
            object tmp4 = FOriginatorCertificates;
            SBUtils.__Global.FreeAndNil(ref tmp4);
            FOriginatorCertificates = (SBCustomCertStorage.TElMemoryCertStorage)(tmp4);
            object tmp5 = FOriginatorCRLs;
            SBUtils.__Global.FreeAndNil(ref tmp5);
            FOriginatorCRLs = (SBCRLStorage.TElMemoryCRLStorage)(tmp5);
            object tmp6 = FMacDataSource;
            SBUtils.__Global.FreeAndNil(ref tmp6);
            FMacDataSource = (SBASN1Tree.TElASN1DataSource)(tmp6);
            SBUtils.__Global.ReleaseArrays(ref FMac, ref FAuthenticatedAttributesPlain);
            base.Destroy();
        }

        /// <summary>
        /// Appends a new empty recipient owned by this object and returns its index.
        /// </summary>
        public int AddRecipient() {
            int Result;
            Result = FRecipientList.Add(new TElPKCS7Recipient());
            return Result;
        }

        /// <summary>
        /// Frees the recipient, then removes its slot; returns false without change when Index is
        /// out of range.
        /// </summary>
        public bool RemoveRecipient(int Index) {
            bool Result;
            if (((Index >= 0) 
                        && (Index < FRecipientList.Count))) {
                (FRecipientList[Index] as TElPKCS7Recipient).Free();
                FRecipientList.RemoveAt(Index);
                Result = true;
            }
            else {
                Result = false;
            }
            return Result;
        }

        /// <summary>
        /// Empties the cache so that the following GetAuthenticatedAttributesPlain call encodes the
        /// current AuthenticatedAttributes again and refills it.
        /// </summary>
        public void RecalculateAuthenticatedAttributes() {
            TElPKCS7AuthEnvelopedData inst = this;
            SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, 0);
            inst.GetAuthenticatedAttributesPlain();
        }

        /// <summary>
        /// Asks FOwner to build this structure into a temporary tag, then writes the first field of
        /// that tag. Size is passed in as the space available and updated by the save. Bytes are
        /// copied into Buffer at StartIndex only when the save succeeds. The result is false when
        /// the owner adds no field.
        /// </summary>
        public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) {
            byte[] b;
            bool Result;
            SBASN1Tree.TElASN1ConstrainedTag asn1;
            
            b = null;
            Result = false;
            asn1 = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try {
                FOwner.SaveAuthEnvelopedData(asn1);
                if ((asn1.Count > 0)) {
                    // Writing goes to a scratch array of Size bytes, so Buffer is left unchanged
                    // when the save fails.
                    SBUtils.__Global.SetLength(ref b, Size);
                    Result = asn1.GetField(0).SaveToBuffer(ref b, ref Size);
                    if (Result) {
                        // Buffer must have room for StartIndex plus the written Size bytes; no
                        // bounds are checked here.
                        SBUtils.__Global.SBMove(b, 0, Buffer, StartIndex, Size);
                    }
                    SBUtils.__Global.ReleaseArray(ref b);
                }
            }
            finally {
                object tmp2 = asn1;
                SBUtils.__Global.FreeAndNil(ref tmp2);
                asn1 = (SBASN1Tree.TElASN1ConstrainedTag)(tmp2);
            }
            return Result;
        }
        
        /// <summary>
        /// Enveloped structure version
        /// </summary>
        public int Version {
            // Stored as given; nothing in this class checks or derives it.
            get {
                return FVersion;
            }
            set {
                FVersion = value;
            }
        }
        
        /// <summary>
        /// Storage containing certificates of encryption entities (sender).
        /// </summary>
        public SBCustomCertStorage.TElMemoryCertStorage OriginatorCertificates {
            // Created in the constructor and freed in Destroy, so references taken from here
            // become unusable after Destroy.
            get {
                return FOriginatorCertificates;
            }
        }
        
        /// <summary>
        /// Storage containing CRLs of encryption entities (sender).
        /// </summary>
        public SBCRLStorage.TElMemoryCRLStorage OriginatorCRLs {
            get {
                return FOriginatorCRLs;
            }
        }
        
        /// <summary>
        /// Recipients array.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Recipients")]
        public TElPKCS7Recipient this[int Index] {
            // Returns null for an out-of-range index, as GetRecipient does.
            get {
                TElPKCS7AuthEnvelopedData inst = this;
                return inst.GetRecipient(Index);
            }
        }
        
        /// <summary>
        /// Count of recipients contained in envelope
        /// </summary>
        public int RecipientCount {
            get {
                TElPKCS7AuthEnvelopedData inst = this;
                return inst.GetRecipientCount();
            }
        }
        
        /// <summary>
        /// Encrypted and MACed content
        /// </summary>
        public TElPKCS7EncryptedContent AuthEncryptedContent {
            get {
                return FAuthEncryptedContent;
            }
        }
        
        /// <summary>
        /// Authenticated attributes
        /// </summary>
        public SBPKCS7Utils.TElPKCS7Attributes AuthenticatedAttributes {
            get {
                return FAuthenticatedAttributes;
            }
        }
        
        /// <summary>
        /// Unauthenticated attributes
        /// </summary>
        public SBPKCS7Utils.TElPKCS7Attributes UnauthenticatedAttributes {
            get {
                return FUnauthenticatedAttributes;
            }
        }
        
        /// <summary>
        /// MAC value
        /// </summary>
        public byte[] Mac {
            get {
                return FMac;
            }
            set {
                TElPKCS7AuthEnvelopedData inst = this;
                inst.SetMac(value);
            }
        }
        
        /// <summary>
        /// Reading creates the source on first use, so this never returns null.
        /// </summary>
        public SBASN1Tree.TElASN1DataSource MacDataSource {
            get {
                TElPKCS7AuthEnvelopedData inst = this;
                return inst.GetMacDataSource();
            }
        }
        
        /// <summary>
        /// Reading fills the cache when it is empty and always returns a copy, so the result may be
        /// kept or changed freely.
        /// </summary>
        public byte[] AuthenticatedAttributesPlain {
            get {
                TElPKCS7AuthEnvelopedData inst = this;
                return inst.GetAuthenticatedAttributesPlain();
            }
        }
    }
    
    
    /// <summary>
    /// Each constructor passes its arguments unchanged to the matching ESecureBlackboxError
    /// constructor and adds no state or logic, so the type only marks errors as coming from this
    /// namespace.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class EElPKCS7Error : SBUtils.ESecureBlackboxError {
        
        public EElPKCS7Error(string AMessage) 
                : base(AMessage) {
        }

        public EElPKCS7Error(int AErrorCode, string AMessage) 
                : base(AErrorCode, AMessage) {
        }

        public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessage) 
                : base(AErrorCode, ASupplErrorCode, AMessage) {
        }

        public EElPKCS7Error(int AErrorCode, string AMessage, System.Exception InnerException) 
                : base(AErrorCode, AMessage, InnerException) {
        }

        public EElPKCS7Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) 
                : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, string Param1) 
                : base(AErrorCode, AMessageFormat, Param1) {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1) 
                : base(AErrorCode, AMessageFormat, Param1) {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) 
                : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) 
                : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) 
                : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) 
                : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) 
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) 
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) 
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
        }

        public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) 
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
        }

        public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) 
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
        }

        public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) 
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) 
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) 
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }
    }
}
