/*
 * Holds one X.509 certificate revocation list as its DER bytes plus the fields parsed from them,
 * and provides the loading, saving, signature checking and comparison shared by CRL classes.
 * LoadFromBuffer is the hub: the stream and PEM loaders all end there. It decodes Base64 input
 * when detected, checks the outer three-part structure, passes the to-be-signed part to
 * ParseCertList and records where that part lies in FCRLBinary. Validate verifies the signature
 * over exactly that recorded byte range, so FTBSOffset and FTBSLen must stay consistent with
 * FCRLBinary. Revoked entries go through ParseRevokedCertificates to the virtual AddItemToList,
 * which declines them in this class; the save methods write back the stored bytes unchanged.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using SBASN1Tree;
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBCustomCrypto;
using SBX509;
using SBUtils;
using SBTypes;
using SBHashFunction;
using SBAlgorithmIdentifier;
using SBRDN;

namespace SBCRL
{
    [ToolboxItem(false)]
    [PopulateAsyncMethods(false)]
    [ComVisible(true)]
    public class TElAbstractCRL : TSBControlBase
    {
        /// <summary>
        /// Returned by GetSignatureAlgorithm, and so by the SignatureAlgorithm property, while no
        /// algorithm identifier has been parsed.
        /// </summary>
        private const int SB_CERT_ALGORITHM_UNKNOWN = 32767;
        /// <summary>
        /// Values stored in FVersion. Version 1 is the default set at the start of each load, and
        /// ParseCertList raises it to version 2 only when an explicit version INTEGER is present.
        /// </summary>
        private const int SB_CERT_CRL_VERSION_1 = 0;
        private const int SB_CERT_CRL_VERSION_2 = 2;

        /// <summary>
        /// Universal DER tag bytes as they appear in the encoding: INTEGER, BIT STRING, UTCTime,
        /// GeneralizedTime and the constructed SEQUENCE byte 0x30.
        /// </summary>
        private const int SB_ASN1_INTEGER = 2;
        private const int SB_ASN1_BIT_STRING = 3;
        private const int SB_ASN1_UTCTIME = 23;
        private const int SB_ASN1_GENERALIZEDTIME = 24;
        private const int SB_ASN1_SEQUENCE = 48;

        /// <summary>
        /// Bit that SameCRL tests in TElCRLExtensions.Included to tell whether an issuing
        /// distribution point extension was loaded.
        /// </summary>
        private const int CRL_EXT_ISSUING_DISTRIBUTION_POINT = 16;

        /// <summary>
        /// Result codes of the load, save and validate methods. Zero means success, and the other
        /// values are passed back to callers unchanged.
        /// </summary>
        private const int CRL_E_FORMAT_NO_ERROR = 0;
        private const int CRL_E_INVALID_FORMAT = 8705;
        private const int CRL_E_INVALID_SIGNATURE_ALGORITHM = 8706;
        private const int CRL_E_ISSUER_MISMATCHES = 8707;
        private const int CRL_E_INVALID_CRL_SIGNATURE = 8708;
        private const int CRL_E_INVALID_VERSION = 8709;
        private const int CRL_E_ISSUER_CERTIFICATE_MISSING = 8710;
        private const int CRL_E_INVALID_CERTIFICATE = 8711;
        private const int CRL_E_OPERATION_FAILED = 8716;
        private const int CRL_E_BUFFER_TOO_SMALL = 8717;
        private const int CRL_W_NO_TBS_INFO = 8718;
        private const int CRL_E_NO_DATA = 8719;
        private const int CRL_E_INVALID_TYPE = 8720;

        /// <summary>
        /// Decoded DER bytes of the whole CRL. After a successful load it is trimmed to the bytes
        /// the parser consumed, and after a failed load it is released.
        /// </summary>
        protected internal byte[] FCRLBinary;
        /// <summary>
        /// Start and length of the to-be-signed element inside FCRLBinary. Both are zero until a
        /// load succeeds, and GetTBS and Validate read only this range.
        /// </summary>
        protected internal int FTBSOffset;
        protected internal int FTBSLen;
        protected internal TElRelativeDistinguishedName FIssuer;
        protected internal TElAlgorithmIdentifier FSignatureAlgorithm;
        protected internal DateTime FThisUpdate;
        protected internal DateTime FNextUpdate;
        protected internal int FVersion;
        protected internal string FLocation;
        /// <summary>
        /// Signature bytes taken from the BIT STRING. A leading zero byte, the count of unused
        /// bits, is removed when the CRL is loaded.
        /// </summary>
        protected internal byte[] FSignature;
        protected internal bool FUseDelayedLoad;
        protected internal bool FUseLegacyLoadMode;
        protected internal TElCRLExtensions FExtensions;

        /// <summary>
        /// Exposes the algorithm code of the parsed identifier. The sentinel is returned when
        /// nothing is parsed, so callers never meet a null here.
        /// </summary>
        protected internal int GetSignatureAlgorithm()
        {
            int result;
            if (FSignatureAlgorithm != null)
                result = FSignatureAlgorithm.Algorithm;
            else
                result = SB_CERT_ALGORITHM_UNKNOWN;
            return result;
        }

        /// <summary>
        /// A null array counts as size zero. This is needed because a failed load releases
        /// FCRLBinary.
        /// </summary>
        protected internal int GetCRLSize()
        {
            if (Object.ReferenceEquals(FCRLBinary, null) == true)
            {
                return 0;
            }
            else
            {
                return FCRLBinary.Length;
            }
        }

        /// <summary>
        /// Returns a copy, so changes made by the caller cannot alter the bytes that Validate and
        /// GetTBS depend on.
        /// </summary>
        protected internal byte[] GetCRLBinary()
        {
            return SBUtils.__Global.CloneArray(FCRLBinary);
        }

        /// <summary>
        /// Walks the fields of the to-be-signed CRL sequence in order, using index as a cursor:
        /// optional version, signature algorithm, issuer, thisUpdate, optional nextUpdate, optional
        /// revoked list, optional extensions. The revoked list is parsed only when LoadAllCerts is
        /// set or Cert is given, and Item receives the entry matching Cert. It returns zero or a
        /// CRL_E_* code.
        /// </summary>
        protected internal int ParseCertList(TElASN1ConstrainedTag Tag, bool LoadAllCerts, TElX509Certificate Cert,
            ref TElRevocationItem Item)
        {
            TElAbstractCRL CS = this;
            int result = CRL_E_INVALID_FORMAT;
            if (!(Tag.TagId == SB_ASN1_SEQUENCE))
                return result;
            if (Tag.Count < 1)
                return result;
            int index = 0;
            // An optional version comes first as a primitive INTEGER. A constructed first field
            // means the version is absent, so index stays 0 and FVersion keeps the value the
            // caller set.
            if (!(Tag.GetField(index).IsConstrained))
            {
                // The version must be a single content byte equal to 1 or 2. Either value sets
                // FVersion to version 2.
                if ((Tag.GetField(index).TagId != SB_ASN1_INTEGER) ||
                    (((TElASN1SimpleTag)(Tag.GetField(index))).Content == null) ||
                    (((TElASN1SimpleTag)(Tag.GetField(index))).Content.Length != 1) ||
                    ((((TElASN1SimpleTag)(Tag.GetField(index))).Content[0] != 2) &&
                    (((TElASN1SimpleTag)(Tag.GetField(index))).Content[0] != 1)))
                    return result;
                FVersion = SB_CERT_CRL_VERSION_2;
                index++;
            }
            // A previous load may have left an identifier here, so it is freed before a new one is
            // created from the tag.
            if (FSignatureAlgorithm != null)
            {
                object obj = FSignatureAlgorithm;
                SBUtils.__Global.FreeAndNil(ref obj);
                FSignatureAlgorithm = (TElAlgorithmIdentifier)obj;
            }
            try
            {
                // The cast or CreateFromTag may throw on a malformed field. Unless
                // DefaultExceptionHandler asks for a rethrow, this becomes the invalid signature
                // algorithm code.
                FSignatureAlgorithm = TElAlgorithmIdentifier.CreateFromTag(((TElASN1ConstrainedTag)(Tag.GetField(index))));
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                return CRL_E_INVALID_SIGNATURE_ALGORITHM;
            }
            result = CRL_E_INVALID_FORMAT;
            index++;
            if (index >= Tag.Count)
                return result;
            if (!(Tag.GetField(index).IsConstrained))
                return result;
            // The issuer must be a constructed Name. A load failure keeps the invalid format code.
            if (!(FIssuer.LoadFromTag(((TElASN1ConstrainedTag)(Tag.GetField(index))), false)))
                return result;
            index++;
            if (index >= Tag.Count)
                return result;
            // thisUpdate is mandatory and must be a primitive UTCTime or GeneralizedTime. Any
            // other tag rejects the CRL.
            if (Tag.GetField(index).IsConstrained)
                return result;
            if (Tag.GetField(index).TagId == SB_ASN1_UTCTIME)
            {
                FThisUpdate = SBUtils.__Global.UTCTimeToDateTime(
				                                  SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag.GetField(index)).Content),
				                                  false);
            }
            else if (Tag.GetField(index).TagId == SB_ASN1_GENERALIZEDTIME)
            {
                FThisUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(
				                                    SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag.GetField(index))
				                                                            .Content));
            }
            else
            {
                return result;
            }
            index++;
            // All remaining fields are optional, so from here an early end of the sequence counts
            // as success.
            result = 0;
            if (index >= Tag.Count)
            {
                // DateTime.MinValue marks the absent nextUpdate, which the NextUpdate property
                // then reports.
                FNextUpdate = DateTime.MinValue;
                return result;
            }
            // nextUpdate is recognised only as a primitive field. A constructed field here is left
            // for the revoked-list and extension checks below.
            if (!(Tag.GetField(index).IsConstrained))
            {
                if (Tag.GetField(index).TagId == SB_ASN1_UTCTIME)
                {
                    FNextUpdate = SBUtils.__Global.UTCTimeToDateTime(
					                                  SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag.GetField(index))
					                                                          .Content), false);
                }
                else if (Tag.GetField(index).TagId == SB_ASN1_GENERALIZEDTIME)
                {
                    FNextUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(
					                                    SBUtils.__Global.StringOfBytes(
					                                                            ((TElASN1SimpleTag)Tag.GetField(index)).Content
					                                                            )
					                                    );
                }
                else
                {
                    // A primitive field in this position that is neither time type stops parsing
                    // with result still zero.
                    return result;
                }
                index++;
            }
            if (index >= Tag.Count)
                return result;
            if ((Tag.GetField(index).IsConstrained) &&
                (Tag.GetField(index).TagId == SB_ASN1_SEQUENCE))
            {
                // When neither all entries nor one certificate are wanted, the revoked list is
                // skipped without parsing and the index moves past it.
                if (LoadAllCerts || !object.ReferenceEquals(Cert, null))
                    result = CS.ParseRevokedCertificates(
				                           (TElASN1ConstrainedTag)Tag.GetField(index), Cert, ref Item);
                index++;
            }
            if (index >= Tag.Count)
                return result;
            // Extensions sit in the context-specific constructed [0] tag, 0xA0, and are accepted
            // only when a version field marked the CRL as version 2.
            if ((Tag.GetField(index).IsConstrained) &&
                (Tag.GetField(index).TagId == 0xA0))
            {
                if (FVersion != SB_CERT_CRL_VERSION_2)
                {
                    result = CRL_E_INVALID_VERSION;
                    return result;
                }
                FExtensions.LoadFromTag((TElASN1ConstrainedTag)Tag.GetField(index));
            }
            else
            {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Parses each revoked entry, a SEQUENCE of serial number, revocation date and optional
        /// extensions. With Cert null every entry is built and offered to AddItemToList. With Cert
        /// given, only entries whose serial matches it are built, and Item ends as the last
        /// matching entry.
        /// </summary>
        protected internal int ParseRevokedCertificates(TElASN1ConstrainedTag Tag, TElX509Certificate Cert,
            ref TElRevocationItem Item)
        {
            // Item is cleared first, so a caller that finds no match sees null.
            Item = null;
            bool IncludeCert = false;
            DateTime RevDate = DateTime.MinValue;
            int result = CRL_E_INVALID_FORMAT;
            if (Tag.TagId != SB_ASN1_SEQUENCE)
                return result;
            for (int i = 0; i < Tag.Count; i++)
            {
                // Every element of the list must be a constructed SEQUENCE with at least a serial
                // and a date. The first bad element aborts with the invalid format code.
                if (((!Tag.GetField(i).IsConstrained) || (Tag.GetField(i).TagId != SB_ASN1_SEQUENCE)))
                    return result;
                TElASN1ConstrainedTag CertTag = 
			(TElASN1ConstrainedTag)Tag.GetField(i);
                if (CertTag.Count < 2)
                    return result;
                if ((CertTag.GetField(0).IsConstrained) ||
                    (CertTag.GetField(0).TagId != SB_ASN1_INTEGER))
                    return result;
                byte[] SerialNumber = ((TElASN1SimpleTag)
				                   CertTag.GetField(0)).Content;
                // SerialNumberCorresponds decides the match from the certificate and the raw
                // INTEGER content bytes.
                if (!object.ReferenceEquals(Cert, null))
                {
                    IncludeCert = SBX509.__Global.SerialNumberCorresponds(Cert, SerialNumber);
                }
                else
                {
                    IncludeCert = false;
                }
                // Entries that do not match a given Cert are skipped after only the serial check;
                // their dates and extensions are not examined.
                if (object.ReferenceEquals(Cert, null) || IncludeCert)
                {
                    if ((!CertTag.GetField(1).IsConstrained) &&
                        (CertTag.GetField(1).TagId == SB_ASN1_UTCTIME))
                    {
                        RevDate = 
				SBUtils.__Global.UTCTimeToDateTime(
				                               SBUtils.__Global.StringOfBytes(
				                                                          ((TElASN1SimpleTag)CertTag.GetField(1)).Content),
				                               false);
                    }
                    else if ((!CertTag.GetField(1).IsConstrained) &&
                             (CertTag.GetField(1).TagId == SB_ASN1_GENERALIZEDTIME)
			)
                    {
                        RevDate = 
				SBUtils.__Global.GeneralizedTimeToDateTime(
				                                       SBUtils.__Global.StringOfBytes(
				                                                                  ((TElASN1SimpleTag)CertTag.GetField(1)).Content)
				                                       );
                    }
                    else
                    {
                        return result;
                    }
                    // A third element means entry extensions, which only a version 2 CRL may
                    // carry.
                    if (CertTag.Count == 3 && FVersion != SB_CERT_CRL_VERSION_2)
                    {
                        result = CRL_E_INVALID_VERSION;
                        return result;
                    }
                    TElRevocationItem NewItem = 
		        new TElRevocationItem(this);
                    if (CertTag.Count == 3)
                    {
                        result = NewItem.Extensions.LoadFromTag((TElASN1ConstrainedTag)CertTag.GetField(2));
                    }
                    NewItem.SerialNumber = SerialNumber;
                    NewItem.RevocationDate = RevDate;
                    // The matching item is handed to the caller, so it is kept even when the list
                    // does not take it.
                    if (IncludeCert)
                    {
                        Item = NewItem;
                    }
                    // AddItemToList returning true means the list owns the item. Otherwise an item
                    // not handed out through Item is freed here. Because the base AddItemToList
                    // returns false, each item built with Cert null is freed.
                    if (!(AddItemToList(NewItem)) && !(IncludeCert))
                    {
                        object obj = NewItem;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        NewItem = (TElRevocationItem)obj;
                    }
                }
            }
            return CRL_E_FORMAT_NO_ERROR;
        }

        /// <summary>
        /// Hook for storing parsed entries. Returning true takes ownership; the base class always
        /// declines.
        /// </summary>
        protected internal virtual bool AddItemToList(TElRevocationItem Item)
        {
            return false;
        }

        /// <summary>
        /// Returns a copy of the recorded to-be-signed range. For example, offset 4 and length 300
        /// on a 350-byte binary copies bytes 4 to 303. Offset zero or an empty binary yields an
        /// empty array, as after a failed load.
        /// </summary>
        protected internal virtual byte[] GetTBS()
        {
            byte[] result;
            if (FTBSOffset > 0 && FTBSLen > 0 && !Object.ReferenceEquals(this.FCRLBinary, null)
                               && FCRLBinary.Length > 0)
            {
                result = SBUtils.__Global.CloneArray(this.FCRLBinary, this.FTBSOffset, this.FTBSLen);
            }
            else
            {
                result = SBUtils.__Global.EmptyArray();
            }
            return result;
        }

        /// <summary>
        /// Issuer and extension containers are created once here and reused by every load. The
        /// signature algorithm stays null until a parse creates it.
        /// </summary>
        public TElAbstractCRL(Component Owner)
        {
            FSignatureAlgorithm = null;
            FIssuer = new TElRelativeDistinguishedName();
            FCRLBinary = SBUtils.__Global.EmptyArray();
            FExtensions = new TElCRLExtensions();
            FUseDelayedLoad = false;
            FUseLegacyLoadMode = true;
        }

        public TElAbstractCRL()
            : this((Component)(null))
        {
        }

        /// <summary>
        /// Frees the owned extension, issuer and algorithm objects and releases the binary before
        /// base destruction. Nothing here may be used afterwards.
        /// </summary>
        public override void Destroy()
        {
            object obj = FExtensions;
            SBUtils.__Global.FreeAndNil(ref obj);
            FExtensions = (TElCRLExtensions)obj;
            SBUtils.__Global.ReleaseArray(ref FCRLBinary);
            obj = FIssuer;
            SBUtils.__Global.FreeAndNil(ref obj);
            FIssuer = (TElRelativeDistinguishedName)obj;
            if (FSignatureAlgorithm != null)
            {
                obj = FSignatureAlgorithm;
                SBUtils.__Global.FreeAndNil(ref obj);
                FSignatureAlgorithm = (TElAlgorithmIdentifier)obj;
            }
            base.Destroy();
        }

        /// <summary>
        /// Copies the fields from Source, then rebuilds this object by saving Source to bytes and
        /// loading them again. The parsed state therefore comes from the bytes rather than from the
        /// copied fields. If the reload fails, EElCRLError is thrown.
        /// </summary>
        public virtual void Assign(TElAbstractCRL Source)
        {
            TElAbstractCRL CS = this;
            FTBSOffset = Source.FTBSOffset;
            FTBSLen = Source.FTBSLen;
            FCRLBinary = 
			           SBUtils.__Global.CloneArray(Source.FCRLBinary);
            Source.FIssuer.CopyTo(FIssuer);
            object obj;
            if (Source.FSignatureAlgorithm != null)
            {
                if (FSignatureAlgorithm == null)
                    FSignatureAlgorithm = new TElAlgorithmIdentifier();
                FSignatureAlgorithm.Assign(Source.FSignatureAlgorithm);
            }
            else
            {
                obj = FSignatureAlgorithm;
                SBUtils.__Global.FreeAndNil(ref obj);
                FSignatureAlgorithm = (TElAlgorithmIdentifier)obj;
            }
            FThisUpdate = Source.FThisUpdate;
            FNextUpdate = Source.FNextUpdate;
            FVersion = Source.FVersion;
            FLocation = Source.FLocation;
            // FSignature is an array, so this copies the reference to Source's array. The reload
            // below then replaces it with the value parsed from the bytes.
            FSignature = Source.FSignature;
            FExtensions.Assign(Source.FExtensions);
            byte[] buff;
            Source.SaveToBuffer(out buff);
            int res = CS.LoadFromBuffer(buff);
            if (res != 0)
            {
                throw new EElCRLError("Invalid CRL");
            }
            // Location is not part of the encoded bytes, so it is set again from Source after the
            // reload.
            CS.Location = Source.Location;
            SBUtils.__Global.ReleaseArray(ref buff);
        }

        /// <summary>
        /// Overriding classes must supply cloning; at this level it always throws EElCRLError.
        /// </summary>
        public virtual TElAbstractCRL Clone()
        {
            throw new EElCRLError(CRL_E_INVALID_TYPE, "Cannot clone abstract CRL object");
        }

        /// <summary>
        /// Loads the whole array. A null buffer passes size zero.
        /// </summary>
        public int LoadFromBuffer(
            byte[] Buffer)
        {
            TElAbstractCRL CS = this;
            return CS.LoadFromBuffer(Buffer, 
			                         0, (Buffer != null)?Buffer.Length:0);
        }

        /// <summary>
        /// Resets version and TBS range, then fills FCRLBinary from Buffer: Base64 text in Unicode
        /// or single-byte form is decoded, anything else is copied as DER. It checks the outer
        /// SEQUENCE of exactly three fields (TBS, algorithm, signature), parses the TBS part, and
        /// requires the outer algorithm to equal the inner one. It returns zero or a CRL_E_* code.
        /// </summary>
        public virtual int LoadFromBuffer(
            byte[] Buffer, int StartIndex, int Size)
        {
            int result = default(int);
            TElAbstractCRL CS = this;
            SBUtils.__Global.CheckLicenseKey();
            FVersion = SB_CERT_CRL_VERSION_1;
            FTBSOffset = 0;
            FTBSLen = 0;
            SBUtils.__Global.ReleaseArray(ref FCRLBinary);
            int Cnt = 0;
            if (SBPEM.__Global.IsBase64UnicodeSequence(Buffer, StartIndex, Size))
            {
                // The decoded output is never longer than the Base64 input, so Size bytes is
                // enough room. The decoder reports the real length in Cnt, and the array is
                // trimmed to it.
                Cnt = Size;
                SBUtils.__Global.SetLength(ref FCRLBinary, Cnt);
                SBEncoding.__Global.Base64UnicodeDecode(Buffer, StartIndex, Size, ref FCRLBinary, 0, ref Cnt);
                SBUtils.__Global.SetLength(ref FCRLBinary, Cnt);
            }
            else if (SBPEM.__Global.IsBase64Sequence(Buffer, StartIndex, Size))
            {
                Cnt = Size;
                SBUtils.__Global.SetLength(ref FCRLBinary, Cnt);
                SBEncoding.__Global.Base64Decode(Buffer, StartIndex, Size, ref FCRLBinary, 0, ref Cnt);
                SBUtils.__Global.SetLength(ref FCRLBinary, Cnt);
            }
            else
            {
                FCRLBinary = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
                Cnt = Size;
            }
            SBRandom.__Global.SBRndSeed(
                           SBUtils.__Global.EmptyArray());
            TElASN1ConstrainedTag Root = TElASN1ConstrainedTag.CreateInstance();
            TElAlgorithmIdentifier RealSignatureAlg = null;
            try
            {
                // result holds an error code until the very end, so the finally block also
                // releases FCRLBinary on each early return.
                result = CRL_E_INVALID_FORMAT;
                // Res is checked for -1, the failure value. Otherwise it is later used as the
                // length to keep, so any bytes after the first complete element are dropped.
                int Res = Root.LoadFromBufferSingle(FCRLBinary, 0, Cnt);
                if (Res == -1)
                    return result;
                if (Root.Count != 1)
                    return result;
                TElASN1ConstrainedTag Tag = Root.GetField(0) as TElASN1ConstrainedTag;
                if (Tag == null || !Tag.IsConstrained || (Tag.TagId != SB_ASN1_SEQUENCE) ||
                    (Tag.Count != 3))
                    return result;
                if (!Tag.GetField(0).IsConstrained)
                    return result;
                TElRevocationItem Dummy = null;
                result = CS.ParseCertList((TElASN1ConstrainedTag)Tag.GetField(0), false, null, 
				                                ref Dummy);
                if (result != CRL_E_FORMAT_NO_ERROR)
                    return result;
                // The TBS range is recorded only after ParseCertList succeeds, so Validate and
                // GetTBS never see a range from a rejected CRL.
                FTBSOffset = (int)Tag.GetField(0).TagOffset;
                FTBSLen = (int)Tag.GetField(0).TagSize;
                result = CRL_E_INVALID_CRL_SIGNATURE;
                if (!Tag.GetField(1).IsConstrained)
                    return result;
                try
                {
                    RealSignatureAlg = TElAlgorithmIdentifier.CreateFromTag((TElASN1ConstrainedTag)Tag.GetField(1));
                }
                catch (Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    return result;
                }
                // The algorithm outside the signed part must match the one inside it. A mismatch
                // frees the temporary identifier and returns the invalid signature code.
                if (!RealSignatureAlg.Equals(FSignatureAlgorithm))
                {
                    object obj1 = RealSignatureAlg;
                    SBUtils.__Global.FreeAndNil(ref obj1);
                    RealSignatureAlg = (TElAlgorithmIdentifier)obj1;
                    return result;
                }
                object obj = RealSignatureAlg;
                SBUtils.__Global.FreeAndNil(ref obj);
                RealSignatureAlg = (TElAlgorithmIdentifier)obj;
                if (Tag.GetField(2).IsConstrained || (Tag.GetField(2).TagId != SB_ASN1_BIT_STRING))
                {
                    result = CRL_E_INVALID_FORMAT;
                    return result;
                }
                FSignature = ((TElASN1SimpleTag)Tag.GetField(2)).Content;
                // The first content byte of a BIT STRING counts unused trailing bits. When it is
                // zero it is dropped, leaving only the signature bytes.
                if (FSignature != null && (((FSignature.Length > 0) && (FSignature[0] == 0)))
                )
                {
                    TElAbstractCRL _this = this;
                    _this.FSignature = SBUtils.__Global.CloneArray(FSignature, 1, FSignature.Length - 1);
                }
                // Trimming to the consumed length makes CRLSize report how many input bytes the
                // CRL occupied.
                SBUtils.__Global.SetLength(ref FCRLBinary, Res);
                result = 0;
            }
            finally
            {
                object obj;
                obj = Root;
                SBUtils.__Global.FreeAndNil(ref obj);
                Root = (TElASN1ConstrainedTag)obj;
                if (result != CRL_E_FORMAT_NO_ERROR)
                {
                    SBUtils.__Global.ReleaseArray(ref FCRLBinary);
                }
            }
            return result;
        }

        /// <summary>
        /// Decode is called twice: the first call, with no output buffer, is used to learn the DER
        /// size, and the second fills a buffer of that size. A nonzero second result is returned as
        /// is; otherwise the DER goes through LoadFromBuffer.
        /// </summary>
        public int LoadFromBufferPEM(byte[] Buffer, string Passphrase)
        {
            TElAbstractCRL CS = this;
            string PemType = null;
            byte[] DerBuffer = null;
            int Size = 0;
            SBPEM.__Global.Decode(Buffer, ref DerBuffer, Passphrase, ref Size, ref PemType);
            SBUtils.__Global.SetLength(ref DerBuffer, Size);
            int decodeResult = SBPEM.__Global.Decode(Buffer, ref DerBuffer, Passphrase, ref Size, ref PemType);
            if (decodeResult != 0)
            {
                return decodeResult;
            }
            SBUtils.__Global.SetLength(ref DerBuffer, Size);

            int result = CS.LoadFromBuffer(DerBuffer);
            SBUtils.__Global.ReleaseArray(ref DerBuffer);
            return result;
        }


        /// <summary>
        /// Saves CRL into byte array.
        /// </summary>
        /// <param name="Buffer"> Byte array which receives CRL.</param>
        /// <returns>Zero if operation was successful, error code otherwise.</returns>
        public int SaveToBuffer(out byte[] Buffer)
        {
            TElAbstractCRL CS = this;
            Buffer = null;
            int BufferSize = 0;
            CS.SaveToBuffer(ref Buffer, ref BufferSize);
            SBUtils.__Global.SetLength(ref Buffer, BufferSize);
            int Result = CS.SaveToBuffer(ref Buffer, ref BufferSize);
            if (Result == 0)
                SBUtils.__Global.SetLength(ref Buffer, BufferSize);
            else
                SBUtils.__Global.SetLength(ref Buffer, 0);
            return Result;
        }
        /// <summary>
        /// Saves CRL into byte array.
        /// </summary>
        /// <param name="Buffer"> Byte array which receives CRL.</param>
        /// <param name="Size"> Size of byte array. Receives size of CRL.</param>
        /// <returns>Zero if operation was successful, error code otherwise.</returns>
        public int SaveToBuffer(ref byte[] Buffer, ref int Size)
        {
            int result = 0;
            if (FCRLBinary == null || FCRLBinary.Length == 0)
            {
                result = CRL_E_NO_DATA;
            }
            else
            {
                if (Size < FCRLBinary.Length)
                {
                    Size = FCRLBinary.Length;
                    result = CRL_E_BUFFER_TOO_SMALL;
                }
                else
                {
                    Size = FCRLBinary.Length;
                    SBUtils.__Global.SBMove(FCRLBinary, 0, Buffer, 0, Size);
                    result = 0;
                }
            }
            return result;
        } /* SaveToBuffer */

        /// <summary>
        /// Saves CRL to buffer in PEM format.
        /// </summary>
        /// <param name="Buffer"> Byte array to write CRL to.</param>
        /// <param name="Passphrase"> Passphrase for encryption.</param>
        /// <returns>Zero if operation was successful, error code otherwise.</returns>
        public int SaveToBufferPEM(
            out byte[] Buffer, string Passphrase = "")
        {
            TElAbstractCRL CS = this;
            Buffer = null;
            int Size = 0;
            CS.SaveToBufferPEM(ref Buffer, ref Size, Passphrase);
            SBUtils.__Global.SetLength(ref Buffer, Size);
            int Result = CS.SaveToBufferPEM(ref Buffer, ref Size, Passphrase);
            if (Result == 0)
            {
                SBUtils.__Global.SetLength(ref Buffer, Size);
            }
            else
            {
                SBUtils.__Global.SetLength(ref Buffer, 0);
            }
            return Result;
        } /* SaveToBufferPEM */

        /// <summary>
        /// Saves CRL to buffer in PEM format.
        /// </summary>
        /// <param name="Buffer"> Byte array to write CRL to.</param>
        /// <param name="Size"> Size of byte array. Receives size of CRL.</param>
        /// <param name="Passphrase"> Passphrase for encryption.</param>
        /// <returns>Zero if operation was successful, error code otherwise.</returns>
        public int SaveToBufferPEM(
            ref byte[] Buffer, ref int Size, string Passphrase = "")
        {
            TElAbstractCRL CS = this;
            byte[] CRLBin;
            int Result = CS.SaveToBuffer(out CRLBin);
            if (Result != 0)
            {
                return Result;
            }
            if (!SBPEM.__Global.Encode(CRLBin, ref Buffer, ref Size, "X509 CRL", false, Passphrase))
            {
                Result = CRL_E_OPERATION_FAILED;
            }
            SBUtils.__Global.ReleaseArray(ref CRLBin);
            return Result;
        } /* SaveToBufferPEM */

        /// <summary>
        /// Loads CRL from given stream.
        /// </summary>
        /// <param name="Stream"> Stream to load CRL from.</param>
        /// <param name="Count"> Count of bytes to read from stream. If zero, all data from the stream.</param>
        /// <returns>Zero if operation was successful, error code otherwise.</returns>
        public virtual int LoadFromStream(
            Stream Stream, int Count = 0)
        {
            TElAbstractCRL CS = this;
            byte[] Buff = null;
            if (Count == 0)
            {
                Count = (int)(Stream.Length - Stream.Position);
            }
            else
            {
                Count = (int)(SBUtils.__Global.Min((long)Count, Stream.Length - Stream.Position));
            }
            SBUtils.__Global.SetLength(ref Buff, Count);
            Count = Stream.Read(Buff, 0, Count);
            SBUtils.__Global.SetLength(ref Buff, Count);
            int result = CS.LoadFromBuffer(
                                        Buff);
            SBUtils.__Global.ReleaseArray(ref Buff);
            return result;
        } /* LoadFromStream */

        /// <summary>
        /// Loads CRL from given stream.
        /// </summary>
        /// <param name="Stream"> Stream to load CRL from.</param>
        /// <param name="Passphrase"> Passphrase for encryption.</param>
        /// <param name="Count"> Count of bytes to read from stream. If zero, all data from the stream.</param>
        /// <returns>Zero if operation was successful, error code otherwise.</returns>
        public int LoadFromStreamPEM(
            Stream Stream, 
            string Passphrase = "", int Count = 0)
        {
            TElAbstractCRL CS = this;
            byte[] Buff = null;
            if (Count == 0)
            {
                Count = (int)(Stream.Length - Stream.Position);
            }
            SBUtils.__Global.SetLength(ref Buff, Count);
            Stream.Read(Buff, 0, Buff !=
                                 null
                                     ? Buff.Length
                                     : 0);
            int result = CS.LoadFromBufferPEM(Buff, 
			                                           Passphrase);
            SBUtils.__Global.ReleaseArray(ref Buff);
            return result;
        } /* LoadFromStreamPEM */

        /// <summary>
        /// First checks that each issuer attribute of this CRL appears among the certificate's
        /// subject values with the same OID; the first miss returns the issuer mismatch code. It
        /// then builds a public-key verifier for the CRL algorithm, loads the certificate's key,
        /// and verifies FSignature over the recorded TBS range of FCRLBinary.
        /// </summary>
        public int Validate(TElX509Certificate Certificate)
        {
            SBUtils.__Global.CheckLicenseKey();
            if (Certificate == null)
            {
                return CRL_E_INVALID_CERTIFICATE;
            }
            int Result;
            object obj;
            TElByteArrayList CrlIssuerDN = new TElByteArrayList();
            try
            {
                Result = 0;
                for (int i = 0; i < FIssuer.Count; i++)
                {
                    // The subject values for the current OID are collected into CrlIssuerDN, which
                    // is then searched for the CRL's value at the same position.
                    Certificate.SubjectRDN.GetValuesByOID(FIssuer.get_OIDs(i), CrlIssuerDN);
                    if (CrlIssuerDN.IndexOf(FIssuer[i]) < 0)
                    {
                        Result = CRL_E_ISSUER_MISMATCHES;
                        break;
                    }
                }
            }
            finally
            {
                obj = CrlIssuerDN;
                SBUtils.__Global.FreeAndNil(ref obj);
                CrlIssuerDN = (TElByteArrayList)obj;
            }
            if (Result != 0)
            {
                return Result;
            }
            TElPublicKeyCrypto Signature = null;
            try
            {
                TElPublicKeyCryptoFactory Factory = new TElPublicKeyCryptoFactory((TElCustomCryptoProvider)null);
                try
                {
                    // Failures of the factory are absorbed unless DefaultExceptionHandler
                    // rethrows. A missing verifier then returns the issuer certificate missing
                    // code.
                    Signature = Factory.CreateInstance(FSignatureAlgorithm.Algorithm);
                }
                finally
                {
                    obj = Factory;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    Factory = (TElPublicKeyCryptoFactory)obj;
                }
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
            }
            if (Signature == null)
            {
                Result = CRL_E_ISSUER_CERTIFICATE_MISSING;
                return Result;
            }
            try
            {
                // RSA verifiers get UseAlgorithmPrefix set before use; other algorithms are used
                // with their defaults.
                if (Signature is TElRSAPublicKeyCrypto)
                {
                    (Signature as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
                }
                try
                {
                    TElKeyMaterial KeyMaterial = Certificate.KeyMaterial;
                    // A certificate without key material cannot verify anything and is reported as
                    // a missing issuer certificate.
                    if (KeyMaterial == null)
                    {
                        Result = CRL_E_ISSUER_CERTIFICATE_MISSING;
                        return Result;
                    }
                    Signature.LoadParameters(FSignatureAlgorithm);
                    Signature.KeyMaterial = KeyMaterial as TElPublicKeyMaterial;
                }
                catch (Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    Result = CRL_E_INVALID_CERTIFICATE;
                    return Result;
                }
                // Without a recorded TBS range, as when nothing was loaded, verification is
                // skipped and the no-TBS warning code is returned instead of zero.
                if (FTBSLen != 0)
                {
                    try
                    {
                        // VerifyDetached returning zero means the signature is valid; any other
                        // value gives the invalid signature code, and an exception gives the
                        // operation failed code.
                        if (
				                     Signature.VerifyDetached(FCRLBinary, FTBSOffset, FTBSLen, FSignature, 0, (FSignature != null)?FSignature.Length:0)
				                     == 0)
                            Result = 0;
                        else
                            Result = CRL_E_INVALID_CRL_SIGNATURE;
                    }
                    catch (Exception E)
                    {
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                            throw;
                        Result = CRL_E_OPERATION_FAILED;
                    }
                }
                else
                {
                    Result = CRL_W_NO_TBS_INFO;
                }
            }
            finally
            {
                obj = Signature;
                SBUtils.__Global.FreeAndNil(ref obj);
                Signature = (TElPublicKeyCrypto)obj;
            }
            return Result;
        }

        /// <summary>
        /// Tells whether two CRLs cover the same scope. The issuers must compare equal. With no
        /// issuing distribution point on either side they match; if only one side has it, they
        /// differ; if both do, their flags and distribution points must agree. CheckUpdateTime
        /// additionally requires equal thisUpdate and nextUpdate.
        /// </summary>
        public bool SameCRL(TElAbstractCRL CRL, bool CheckUpdateTime)
        {
            TElAbstractCRL CS = this;
            bool result = false;
            if (SBRDN.__Global.CompareRDN(CS.Issuer, CRL.Issuer))
            {
                bool isIDPExtA = ((CS.Extensions.Included & CRL_EXT_ISSUING_DISTRIBUTION_POINT) !=
                                  0);
                bool isIDPExtB = ((CRL.Extensions.Included & CRL_EXT_ISSUING_DISTRIBUTION_POINT) !=
                                  0);
                if (!isIDPExtA && !isIDPExtB)
                {
                    result = true;
                    return result;
                }
                // Past the earlier return at least one side carries the extension, and a match now
                // needs it on both.
                isIDPExtA = ((CS.Extensions.Included & CRL_EXT_ISSUING_DISTRIBUTION_POINT) ==
                        CRL_EXT_ISSUING_DISTRIBUTION_POINT);
                isIDPExtB = ((CRL.Extensions.Included & CRL_EXT_ISSUING_DISTRIBUTION_POINT) ==
                             CRL_EXT_ISSUING_DISTRIBUTION_POINT);
                if (!(isIDPExtA && isIDPExtB))
                    return result;
                TElIssuingDistributionPointCRLExtension IDPExtA = CS.Extensions.IssuingDistributionPoint;
                TElIssuingDistributionPointCRLExtension IDPExtB = CRL.Extensions.IssuingDistributionPoint;
                // An extension marked as included but with no object is treated as not matching.
                if ((IDPExtA == null) || (IDPExtB == null))
                    return result;
                if (
                    !((IDPExtA.FReasonFlags == IDPExtB.FReasonFlags) &&
                      (IDPExtA.FOnlyContainsUserCerts == IDPExtB.FOnlyContainsUserCerts) &&
                      (IDPExtA.FOnlyContainsCACerts == IDPExtB.FOnlyContainsCACerts) &&
                      (IDPExtA.FOnlyContainsAttributeCerts == IDPExtB.FOnlyContainsAttributeCerts) &&
                      (IDPExtA.FIndirectCRL == IDPExtB.FIndirectCRL)))
                    return result;
                result = IDPExtA.FDistributionPoint.Equals(IDPExtB.FDistributionPoint);
                if (CheckUpdateTime && result)
                {
                    result = (CS.ThisUpdate == CRL.ThisUpdate) && (CS.NextUpdate == CRL.NextUpdate);
                }
            }
            return result;
        }

        /// <summary>
        /// Hashes the whole stored DER with the given algorithm code; after a load this covers only
        /// the consumed bytes.
        /// </summary>
        public byte[] GetCRLHash(int Alg)
        {
            return TElHashFunction.Hash(Alg, FCRLBinary, 0, (FCRLBinary != null)?FCRLBinary.Length:0);
        }

        /// <summary>
        /// Byte-wise equality of the stored binaries. Different lengths return false without
        /// comparing content.
        /// </summary>
        public bool Equals(
            TElAbstractCRL CRL)
        {
            return (((CRL.FCRLBinary != null)?CRL.FCRLBinary.Length:0) == 
					((FCRLBinary != null)?FCRLBinary.Length:0)) ? SBUtils.__Global.CompareMem(CRL.FCRLBinary, 0, FCRLBinary, 0, (FCRLBinary != null)?FCRLBinary.Length:0) : false
					;
        }

        /// <summary>
        /// Virtual lookup hooks; in this class no certificate is ever reported as revoked and no
        /// item is returned.
        /// </summary>
        public virtual bool IsPresent(TElX509Certificate Certificate)
        {
            return false;
        }

        public virtual TElRevocationItem GetCertItem(TElX509Certificate Certificate)
        {
            return null;
        }

        /// <summary>
        /// Read-only property Gets raw bytes of the CRL
        /// </summary>
        public byte[] CRLBinary
        {
            get
            {
                TElAbstractCRL CS = this;
                return CS.GetCRLBinary();
            }
        }

        /// <summary>
        /// Read-only property Gets actual size of the CRL after loading from a buffer or a stream
        /// Used to determine the number of bytes actually read from a buffer or a stream when a CRL is loaded.
        /// </summary>
        public int CRLSize
        {
            get
            {
                TElAbstractCRL CS = this;
                return CS.GetCRLSize();
            }
        }

        /// <summary>
        /// Read-only property Gets the additional extensions of CRL.
        /// </summary>
        public TElCRLExtensions Extensions
        {
            get
            {
                return FExtensions;
            }
        }

        /// <summary>
        /// Read-only property Gets the issuer of CRL.
        /// </summary>
        public TElRelativeDistinguishedName Issuer
        {
            get
            {
                return FIssuer;
            }
        }

        /// <summary>
        /// Read/Write property Gets/sets the physical location (i.e. URI) of CRL.
        /// </summary>
        public string Location
        {
            get
            {
                return FLocation;
            }
            set
            {
                FLocation = value;
            }
        }

        /// <summary>
        /// Read/Write property Gets/sets time of publication the next CRL.
        /// </summary>
        public DateTime NextUpdate
        {
            get
            {
                return FNextUpdate;
            }
            set
            {
                FNextUpdate = value;
            }
        }

        /// <summary>
        /// Read-only property Gets raw signature created by CRL issuer
        /// </summary>
        public byte[] Signature
        {
            get
            {
                return FSignature;
            }
        }

        /// <summary>
        /// Read-only property Gets signature algorithm identifier (one of SB_CERT_ALGORITHM_XXX constants)
        /// </summary>
        public int SignatureAlgorithm
        {
            get
            {
                TElAbstractCRL CS = this;
                return CS.GetSignatureAlgorithm();
            }
        }

        /// <summary>
        /// Returns the internal identifier object, not a copy, so changes to it affect Validate and
        /// SameCRL-related state; it is null before a successful parse.
        /// </summary>
        public TElAlgorithmIdentifier SignatureAlgorithmIdentifier
        {
            get
            {
                return FSignatureAlgorithm;
            }
        }

        /// <summary>
        /// Read-only property Gets CRL`s TBSCRL part of signed data. (A DER encoded block of bytes)
        /// </summary>
        public byte[] TBS
        {
            // Each read builds a new copy through GetTBS, so it is empty unless a load succeeded.
            get
            {
                return this.GetTBS();
            }
        }

        /// <summary>
        /// Read/Write property Gets/sets time of publication current CRL(the time since CRL is valid).
        /// </summary>
        public DateTime ThisUpdate
        {
            get
            {
                return FThisUpdate;
            }
            set
            {
                FThisUpdate = value;
            }
        }
    }
}
