/*
 * Holds the settings for a PKCS#7 signing operation and converts them to and from a
 * TElRelativeDistinguishedName, which serves as a list of OID/value pairs. The constructor sets
 * the defaults and creates the three owned containers, which Destroy frees. SaveToRDN appends one
 * entry per setting, building each value through the Insert helpers. LoadFromRDN walks the entries
 * of an RDN and writes every recognised one back into the matching field. An RDN filled by
 * SaveToRDN and then read by LoadFromRDN restores the same settings.
 */
using System;
using SBPKCS7Utils;
using SBRDN;
using SBUtils;

namespace SBDCDef
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElDCPKCS7SignParameters : TSBDisposableBase
    {
        /// <summary>
        /// Raw bytes written only when non-empty; LoadFromRDN replaces it with a clone of the
        /// stored value.
        /// </summary>
        protected internal byte[] FContentType;
        protected internal int FSgnDataVersion;
        /// <summary>
        /// The EmptyDateTime value set by the constructor means "no signing time", so SaveToRDN
        /// writes no signing-time entry for it.
        /// </summary>
        protected internal DateTime FSigningTime;
        protected internal bool FTimestamp;
        protected internal byte[] FTimestampServiceID;
        /// <summary>
        /// An integer algorithm id, turned into an OID by GetOIDByHashAlgorithm on save and back by
        /// GetHashAlgorithmByOID on load.
        /// </summary>
        protected internal int FTimestampHashAlgorithm;
        protected internal bool FIncludeCertsToSgnData;
        protected internal bool FIncludeCRLsToSgnData;
        protected internal bool FIncludeRevInfoToAttributes;
        protected internal bool FIncludeCertChain;
        /// <summary>
        /// This field, FCustomUnsignedAttributes and FCustomOptions are created in the constructor
        /// and freed in Destroy, so they exist for the whole life of the object.
        /// </summary>
        protected internal TElPKCS7Attributes FCustomSignedAttributes;
        protected internal TElPKCS7Attributes FCustomUnsignedAttributes;
        protected internal bool FInsertMessageDigests;
        protected internal bool FInsertSigningTime;
        protected internal bool FInsertContentType;
        protected internal bool FInsertSigningCertificateAttr;
        protected internal bool FIgnoreTimestampFailure;
        protected internal bool FUseGeneralizedTimeFormat;
        protected internal bool FForceSigningCertificateV2Usage;
        protected internal bool FUseUndefSize;
        /// <summary>
        /// Extra OID/value pairs; on save each OID gets the custom-option prefix put in front of
        /// it, and on load that prefix is stripped again.
        /// </summary>
        protected internal TElRelativeDistinguishedName FCustomOptions;
        public TElDCPKCS7SignParameters()
        {
            // The containers are created before the scalar defaults because SaveToRDN, Destroy and
            // the read-only properties use them without a null check.
            FCustomOptions = new TElRelativeDistinguishedName();
            FCustomSignedAttributes = new TElPKCS7Attributes();
            FCustomUnsignedAttributes = new TElPKCS7Attributes();
            // The byte arrays start as EmptyArray so the length checks in SaveToRDN and the Insert
            // helpers get an array rather than null.
            FContentType = SBUtils.__Global.EmptyArray();
            FSgnDataVersion = 0;
            FSigningTime = SBUtils.__Global.EmptyDateTime();
            FTimestamp = false;
            FTimestampServiceID = SBUtils.__Global.EmptyArray();
            // Default timestamp hash algorithm id, kept as a raw integer and turned into an OID
            // only when saved.
            FTimestampHashAlgorithm = 28929;
            FIncludeCertsToSgnData = true;
            FIncludeCRLsToSgnData = false;
            FIncludeRevInfoToAttributes = false;
            FIncludeCertChain = true;
            FInsertMessageDigests = true;
            FInsertSigningTime = true;
            FInsertContentType = true;
            FInsertSigningCertificateAttr = true;
            FUseGeneralizedTimeFormat = true;
            FForceSigningCertificateV2Usage = true;
            FIgnoreTimestampFailure = true;
            FUseUndefSize = true;
        }

        /// <summary>
        /// Frees the three owned containers and then calls the base Destroy; any references callers
        /// took through the read-only properties are stale afterwards.
        /// </summary>
        public override void Destroy()
        {
            // FreeAndNil takes a ref object, and a ref argument must match the parameter type
            // exactly, so each field goes through the object variable Obj and is cast back after
            // the call.
            object Obj = FCustomOptions;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FCustomOptions = (TElRelativeDistinguishedName)Obj;
            Obj = FCustomSignedAttributes;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FCustomSignedAttributes = (TElPKCS7Attributes)Obj;
            Obj = FCustomUnsignedAttributes;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FCustomUnsignedAttributes = (TElPKCS7Attributes)Obj;
            base.Destroy();
        }

        /// <summary>
        /// Appends entries to Rdn without clearing it first, so calling this twice on one RDN
        /// writes every setting twice. On a later load, the entry found last wins for single-valued
        /// settings.
        /// </summary>
        public void SaveToRDN(TElRelativeDistinguishedName Rdn)
        {
            TElDCPKCS7SignParameters self = this;
            self.InsertBoolParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_SIGNING_TIME, FInsertSigningTime, Rdn);
            self.InsertBoolParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_MESSAGE_DIGESTS, FInsertMessageDigests, Rdn);
            self.InsertBoolParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_CONTENT_TYPE, FInsertContentType, Rdn);
            self.InsertBoolParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_SIGNINGCERT_ATTR, FInsertSigningCertificateAttr, Rdn);
            self.InsertBoolParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_GENERALIZED_TIME_FORMAT, FUseGeneralizedTimeFormat, Rdn);
            self.InsertBoolParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_FORCE_SIGNINGCERT_V2, FForceSigningCertificateV2Usage, Rdn);
            self.InsertBoolParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_UNDEF_SIZE, FUseUndefSize, Rdn);
            self.InsertBoolParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CERTIFICATES, FIncludeCertsToSgnData, Rdn);
            self.InsertBoolParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CRLS, FIncludeCRLsToSgnData, Rdn);
            self.InsertBoolParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_REVINFO_TO_ATTRS, FIncludeRevInfoToAttributes, Rdn);
            self.InsertBoolParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CHAIN, FIncludeCertChain, Rdn);
            // Both attribute sets are always written, even when empty; LoadFromRDN skips an empty
            // value and so leaves the target attributes as they are.
            self.InsertOctetStringParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_SIGNED_ATTRIBUTES, self.StoreAttributes(FCustomSignedAttributes), Rdn);
            self.InsertOctetStringParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_UNSIGNED_ATTRIBUTES, self.StoreAttributes(FCustomUnsignedAttributes), Rdn);
            // The signing time is written only if inserting it is enabled and a time is set, as
            // generalized-time text in UTF-8 bytes. LoadFromRDN parses it back with
            // GeneralizedTimeToDateTime.
            if (FInsertSigningTime && !SBUtils.__Global.IsEmptyDateTime(FSigningTime))
                self.InsertOctetStringParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_SIGNING_TIME, SBStrUtils.__Global.StrToUTF8(SBUtils.__Global.DateTimeToGeneralizedTime(FSigningTime)), Rdn);

            // The length is read through the ContentType property, which returns FContentType; a
            // null or zero-length array gives 0 and the entry is skipped.
            int TempInt = 0;
            {
                var Value = ContentType;
                if (Value != null)
                    TempInt = Value.Length;
            }

            if (TempInt > 0)
                self.InsertOctetStringParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_CONTENT_TYPE, FContentType, Rdn);

            self.InsertBoolParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP, FTimestamp, Rdn);
            // The timestamp service id is written even when empty, unlike the content type.
            self.InsertOctetStringParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP_SERVICE_ID, FTimestampServiceID, Rdn);
            // Written as a little-endian Int64 from the int value; for example 1 gives a first
            // byte of 1 followed by zero bytes. LoadFromRDN reads it back with
            // GetInt64LEFromByteArray and casts it to int.
            self.InsertIntParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_SGNDATA_VERSION, FSgnDataVersion, Rdn);
            self.InsertOctetStringParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm(FTimestampHashAlgorithm), Rdn);

            // This loop pattern visits Index 0 through Count-1. With Count 0, i is -1, the guard
            // fails and nothing runs. With Count 2, i becomes 1 and then 2, and the loop runs for
            // Index 0 and 1.
            int i = FCustomOptions.Count - 1;
            int Index = 0;
            if (Index <= i)
            {
                i++;
                do
                {
                    // The stored OID is the prefix followed by the option's own OID; for example a
                    // prefix P and an option OID X give P‖X. LoadFromRDN recognises the prefix and
                    // keeps only X.
                    self.InsertOctetStringParameter(SBUtils.__Global.SBConcatArrays(SBDCPKIConstants.__Global.SB_OID_DC_P7_CUSTOMOP_PFX, self.CustomOptions.get_OIDs(Index)), self.CustomOptions[Index], Rdn);
                    Index++;
                } while (Index != i);
            }

            self.InsertBoolParameter(SBDCPKIConstants.__Global.SB_OID_DC_P7_IGNORE_TIMESTAMP_FAILURE, FIgnoreTimestampFailure, Rdn);
        }

        /// <summary>
        /// Reads every entry of Rdn in order. It compares the OID against each known setting in
        /// turn, and the first match decides which field is set. Entries matching none of them and
        /// not starting with the custom-option prefix are ignored. Fields with no entry keep their
        /// current values, so defaults or earlier settings survive a partial RDN.
        /// </summary>
        public void LoadFromRDN(TElRelativeDistinguishedName Rdn)
        {
            byte[] ATmpBuf = SBUtils.__Global.EmptyArray();
            byte[] AVal = SBUtils.__Global.EmptyArray();

            // The prefix length, kept in TempInt3, is the offset where the option's own OID starts
            // inside a prefixed OID.
            int TempInt2 = 0;
            {
                var Prefix = (byte[])(SBDCPKIConstants.__Global.SB_OID_DC_P7_CUSTOMOP_PFX);
                if (Prefix != null)
                    TempInt2 = Prefix.Length;
            }

            int TempInt3 = TempInt2;
            // Same loop pattern as in SaveToRDN: Index runs from 0 to Count-1, and an empty RDN
            // skips the loop.
            int i = Rdn.Count - 1;
            int Index = 0;
            if (Index <= i)
            {
                i++;
                do
                {
                    // Each bool setting passes its current value to DCByteArrayToBool along with
                    // the stored bytes.
                    if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_SIGNING_TIME))
                        FInsertSigningTime = SBDC.__Global.DCByteArrayToBool(Rdn[Index], FInsertSigningTime);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_MESSAGE_DIGESTS))
                        FInsertMessageDigests = SBDC.__Global.DCByteArrayToBool(Rdn[Index], FInsertMessageDigests);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_CONTENT_TYPE))
                        FInsertContentType = SBDC.__Global.DCByteArrayToBool(Rdn[Index], FInsertContentType);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_SIGNINGCERT_ATTR))
                        FInsertSigningCertificateAttr = SBDC.__Global.DCByteArrayToBool(Rdn[Index], FInsertSigningCertificateAttr);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_GENERALIZED_TIME_FORMAT))
                        FUseGeneralizedTimeFormat = SBDC.__Global.DCByteArrayToBool(Rdn[Index], FUseGeneralizedTimeFormat);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_FORCE_SIGNINGCERT_V2))
                        FForceSigningCertificateV2Usage = SBDC.__Global.DCByteArrayToBool(Rdn[Index], FForceSigningCertificateV2Usage);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_UNDEF_SIZE))
                        FUseUndefSize = SBDC.__Global.DCByteArrayToBool(Rdn[Index], FUseUndefSize);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CERTIFICATES))
                        FIncludeCertsToSgnData = SBDC.__Global.DCByteArrayToBool(Rdn[Index], FIncludeCertsToSgnData);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CRLS))
                        FIncludeCRLsToSgnData = SBDC.__Global.DCByteArrayToBool(Rdn[Index], FIncludeCRLsToSgnData);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_REVINFO_TO_ATTRS))
                        FIncludeRevInfoToAttributes = SBDC.__Global.DCByteArrayToBool(Rdn[Index], FIncludeRevInfoToAttributes);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CHAIN))
                        FIncludeCertChain = SBDC.__Global.DCByteArrayToBool(Rdn[Index], FIncludeCertChain);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_SIGNED_ATTRIBUTES))
                    {
                        // An empty or null value is skipped here, so the existing signed
                        // attributes are not reloaded from nothing.
                        int TempInt4 = 0;
                        {
                            var Value = Rdn[Index];
                            if (Value != null)
                                TempInt4 = Value.Length;
                        }

                        if (TempInt4 > 0)
                        {
                            TElPKCS7Attributes Attrs = FCustomSignedAttributes;
                            byte[] Buffer = Rdn[Index];
                            int StartIndex = 0;

                            int TempInt5 = 0;
                            {
                                var Value = Rdn[Index];
                                if (Value != null)
                                    TempInt5 = Value.Length;
                            }

                            // Loads the whole value, from offset 0 to its full length, into the
                            // existing FCustomSignedAttributes object rather than a new one.
                            Attrs.LoadFromBuffer(Buffer, StartIndex, TempInt5);
                        }
                    }
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_UNSIGNED_ATTRIBUTES))
                    {
                        // Mirrors the signed-attributes branch, but loads into
                        // FCustomUnsignedAttributes.
                        int TempInt6 = 0;
                        {
                            var Value = Rdn[Index];
                            if (Value != null)
                                TempInt6 = Value.Length;
                        }

                        if (TempInt6 > 0)
                        {
                            TElPKCS7Attributes Attrs = FCustomUnsignedAttributes;
                            byte[] Buffer = Rdn[Index];
                            int StartIndex = 0;

                            int TempInt7 = 0;
                            {
                                var Value = Rdn[Index];
                                if (Value != null)
                                    TempInt7 = Value.Length;
                            }

                            Attrs.LoadFromBuffer(Buffer, StartIndex, TempInt7);
                        }
                    }
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_SIGNING_TIME))
                    {
                        // The value is decoded from UTF-8 to text. An empty string gives
                        // EmptyDateTime, the same marker SaveToRDN tests before writing a time.
                        var TimeStr = SBStrUtils.__Global.UTF8ToStr(Rdn[Index]);
                        string TimeCopy = TimeStr;

                        int TempInt8 = 0;
                        {
                            var Value = TimeCopy;
                            if (Value != null)
                                TempInt8 = Value.Length;
                        }

                        var GenTime = TimeStr;
                        if (TempInt8 > 0)
                            FSigningTime = SBUtils.__Global.GeneralizedTimeToDateTime(GenTime);
                        else
                            FSigningTime = SBUtils.__Global.EmptyDateTime();
                    }
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_CONTENT_TYPE))
                        FContentType = SBUtils.__Global.CloneArray(Rdn[Index]);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP))
                        FTimestamp = SBDC.__Global.DCByteArrayToBool(Rdn[Index], FTimestamp);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP_SERVICE_ID))
                        FTimestampServiceID = SBUtils.__Global.CloneArray(Rdn[Index]);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_SGNDATA_VERSION))
                        FSgnDataVersion = (int)SBUtils.__Global.GetInt64LEFromByteArray(Rdn[Index], 0);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP_HASH_ALGORITHM))
                        FTimestampHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Rdn[Index]);
                    else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(Index), SBDCPKIConstants.__Global.SB_OID_DC_P7_IGNORE_TIMESTAMP_FAILURE))
                        FIgnoreTimestampFailure = SBDC.__Global.DCByteArrayToBool(Rdn[Index], FIgnoreTimestampFailure);
                    else if (SBUtils.__Global.ArrayStartsWith((byte[])(SBDCPKIConstants.__Global.SB_OID_DC_P7_CUSTOMOP_PFX), Rdn.get_OIDs(Index)))
                    {
                        int TempInt9 = 0;
                        {
                            var Oid = Rdn.get_OIDs(Index);
                            if (Oid != null)
                                TempInt9 = Oid.Length;
                        }

                        // Keeps only the bytes after the prefix. For example, with a 10-byte
                        // prefix and a 13-byte OID, the 3 bytes starting at index 10 become the
                        // option's OID.
                        ATmpBuf = SBUtils.__Global.CloneArray((byte[])(Rdn.get_OIDs(Index)), TempInt3, TempInt9 - TempInt3);
                        AVal = Rdn[Index];
                        // The option is appended to FCustomOptions without clearing it first, so
                        // loading into an object that already has options adds to them.
                        FCustomOptions.Add(ATmpBuf, AVal, 0);
                    }

                    Index++;
                } while (Index != i);
            }
        }

        /// <summary>
        /// The getter and setter pass the array reference through with no copy, so a caller who
        /// changes the array afterwards changes this setting too.
        /// </summary>
        public byte[] ContentType
        {
            get
            {
                return FContentType;
            }

            set
            {
                FContentType = value;
            }
        }

        public int SgnDataVersion
        {
            get
            {
                return FSgnDataVersion;
            }

            set
            {
                FSgnDataVersion = value;
            }
        }

        /// <summary>
        /// EmptyDateTime here means no time is set; SaveToRDN then writes no signing-time entry.
        /// </summary>
        public DateTime SigningTime
        {
            get
            {
                return FSigningTime;
            }

            set
            {
                FSigningTime = value;
            }
        }

        public bool Timestamp
        {
            get
            {
                return FTimestamp;
            }

            set
            {
                FTimestamp = value;
            }
        }

        public byte[] TimestampServiceID
        {
            get
            {
                return FTimestampServiceID;
            }

            set
            {
                FTimestampServiceID = value;
            }
        }

        /// <summary>
        /// Holds an integer algorithm id; SaveToRDN converts it with GetOIDByHashAlgorithm, so it
        /// must be a value that function handles.
        /// </summary>
        public int TimestampHashAlgorithm
        {
            get
            {
                return FTimestampHashAlgorithm;
            }

            set
            {
                FTimestampHashAlgorithm = value;
            }
        }

        public bool IncludeCertsToSgnData
        {
            get
            {
                return FIncludeCertsToSgnData;
            }

            set
            {
                FIncludeCertsToSgnData = value;
            }
        }

        public bool IncludeCRLsToSgnData
        {
            get
            {
                return FIncludeCRLsToSgnData;
            }

            set
            {
                FIncludeCRLsToSgnData = value;
            }
        }

        public bool IncludeRevInfoToAttributes
        {
            get
            {
                return FIncludeRevInfoToAttributes;
            }

            set
            {
                FIncludeRevInfoToAttributes = value;
            }
        }

        public bool IncludeCertChain
        {
            get
            {
                return FIncludeCertChain;
            }

            set
            {
                FIncludeCertChain = value;
            }
        }

        public bool InsertMessageDigests
        {
            get
            {
                return FInsertMessageDigests;
            }

            set
            {
                FInsertMessageDigests = value;
            }
        }

        public bool InsertSigningTime
        {
            get
            {
                return FInsertSigningTime;
            }

            set
            {
                FInsertSigningTime = value;
            }
        }

        public bool InsertContentType
        {
            get
            {
                return FInsertContentType;
            }

            set
            {
                FInsertContentType = value;
            }
        }

        public bool InsertSigningCertificateAttr
        {
            get
            {
                return FInsertSigningCertificateAttr;
            }

            set
            {
                FInsertSigningCertificateAttr = value;
            }
        }

        public bool IgnoreTimestampFailure
        {
            get
            {
                return FIgnoreTimestampFailure;
            }

            set
            {
                FIgnoreTimestampFailure = value;
            }
        }

        public bool UseGeneralizedTimeFormat
        {
            get
            {
                return FUseGeneralizedTimeFormat;
            }

            set
            {
                FUseGeneralizedTimeFormat = value;
            }
        }

        public bool ForceSigningCertificateV2Usage
        {
            get
            {
                return FForceSigningCertificateV2Usage;
            }

            set
            {
                FForceSigningCertificateV2Usage = value;
            }
        }

        public bool UseUndefSize
        {
            get
            {
                return FUseUndefSize;
            }

            set
            {
                FUseUndefSize = value;
            }
        }

        /// <summary>
        /// Read-only: the object is created in the constructor and freed in Destroy, so callers
        /// change its contents rather than replace it.
        /// </summary>
        public TElPKCS7Attributes CustomSignedAttributes
        {
            get
            {
                return FCustomSignedAttributes;
            }
        }

        public TElPKCS7Attributes CustomUnsignedAttributes
        {
            get
            {
                return FCustomUnsignedAttributes;
            }
        }

        /// <summary>
        /// Read-only, with the same ownership as the attribute sets. Each option's OID is stored
        /// without the prefix that SaveToRDN adds.
        /// </summary>
        public TElRelativeDistinguishedName CustomOptions
        {
            get
            {
                return FCustomOptions;
            }
        }

        /// <summary>
        /// Every Insert helper ends here, appending one OID/value pair to Rdn, so the RDN order
        /// follows the order of the calls in SaveToRDN.
        /// </summary>
        private void InsertOctetStringParameter(byte[] ParID, byte[] ParValue, TElRelativeDistinguishedName Rdn)
        {
            Rdn.Add(ParID, ParValue, 0);
        }

        /// <summary>
        /// The bool is encoded by DCBoolToByteArray; LoadFromRDN decodes it with DCByteArrayToBool.
        /// </summary>
        private void InsertBoolParameter(byte[] ParID, bool Value, TElRelativeDistinguishedName Rdn)
        {
            TElDCPKCS7SignParameters self = this;
            self.InsertOctetStringParameter(ParID, SBDC.__Global.DCBoolToByteArray(Value), Rdn);
        }

        /// <summary>
        /// The int is widened to Int64 and stored little-endian, so LoadFromRDN must read it as
        /// Int64 and cast it down.
        /// </summary>
        private void InsertIntParameter(byte[] ParID, int Value, TElRelativeDistinguishedName Rdn)
        {
            TElDCPKCS7SignParameters self = this;
            self.InsertOctetStringParameter(ParID, SBUtils.__Global.GetByteArrayFromInt64LE(Value), Rdn);
        }

        /// <summary>
        /// Serialises an attribute set in two passes. The first SaveToBuffer call gets a null
        /// buffer and leaves the needed length in ResultSize, and the buffer is then sized to it.
        /// The second call fills the buffer, and the final SetLength trims it to the size that call
        /// reports.
        /// </summary>
        private byte[] StoreAttributes(TElPKCS7Attributes Attrs)
        {
            byte[] Result = null;
            int ResultSize = 0;
            Attrs.SaveToBuffer(ref Result, ref ResultSize);
            SBUtils.__Global.SetLength(ref Result, ResultSize);
            Attrs.SaveToBuffer(ref Result, ref ResultSize);
            SBUtils.__Global.SetLength(ref Result, ResultSize);
            return Result;
        }
    }
}
