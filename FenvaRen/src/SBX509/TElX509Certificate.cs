/*
 * Holds one X.509 certificate as its raw ASN.1 bytes together with the parts parsed from them: the
 * to-be-signed body, the signature algorithm and value, issuer and subject names, extensions and
 * an algorithm-specific public key object. To load, a caller fills FPData and FAllSize and then
 * calls ReadCertificate, which resets the position fields and calls ReadCertificateFromASN. That
 * method checks the outer three-part structure, hands the body and algorithm to their loaders,
 * keeps the signature bits and ends in SetupKeyMaterial. Most property accessors read or write
 * FtbsCertificate directly. ClearData empties names, sizes and key material, and Destroy calls it
 * before freeing the owned objects. Clone, SameCertificate and Equals copy or compare certificates
 * through FPData and the parsed fields.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using SBUtils;

namespace SBX509
{
    /// <summary>
    /// The TElX509Certificate class implements X.509 certificate functionality
    /// </summary>
    [ToolboxItem(true)]
    [SBTypes.PopulateAsyncMethods(true)]
    [ComVisible(true)]
    public partial class TElX509Certificate : TSBControlBase
    {
        /// <summary>
        /// The to-be-signed body: version, serial, issuer and subject lists, validity, unique IDs
        /// and subject public key info. It is created in the constructor and freed in Destroy, and
        /// most getters and setters read or write it directly, so it must not be null in between.
        /// </summary>
        protected TElTBSCertificate FtbsCertificate;

        /// <summary>
        /// Stays null until an algorithm is loaded; GetSignatureAlgorithm maps null to
        /// SB_ALGORITHM_UNKNOWN, and Destroy frees it only when it is set.
        /// </summary>
        protected SBAlgorithmIdentifier.TElAlgorithmIdentifier FSignatureAlgorithm;

        /// <summary>
        /// Passed to every key material constructor in SetupKeyMaterial. Destroy sets it to null
        /// without freeing it.
        /// </summary>
        protected SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;

        /// <summary>
        /// Destroy only sets this to null; it is never freed here.
        /// </summary>
        protected SBPublicKeyCrypto.TElPublicKeyMaterial FSigningKey;

        /// <summary>
        /// Signature bits from the third element of the outer certificate sequence, with the BIT
        /// STRING's leading unused-bits byte removed.
        /// </summary>
        protected byte[] FSignatureValue;

        protected TName FIssuerName;

        protected TName FSubjectName;

        protected bool FNegativeSerial;

        protected byte FErrorCode;

        /// <summary>
        /// Raw encoded certificate. It starts as a 4096-byte buffer and is trimmed to the parsed
        /// length by ReadCertificateFromASN. Clone reloads its destination from it, and
        /// SameCertificate compares it byte for byte.
        /// </summary>
        protected byte[] FPData;

        /// <summary>
        /// Count of valid bytes in FPData. Zero marks an empty object: ClearData sets it, and Clone
        /// returns at once when it is zero.
        /// </summary>
        protected int FAllSize;

        /// <summary>
        /// Reset to zero by the constructor and by each ReadCertificate call.
        /// </summary>
        protected int FCertificateSize;

        protected int FCertificateOffset;

        protected TName FNewSubject;

        protected TName FNewIssuer;

        /// <summary>
        /// The group from FCAAvailable to FOurKeyIdentifier is not read by any method here, apart
        /// from FCACert, which Destroy frees.
        /// </summary>
        protected bool FCAAvailable;

        protected byte[] FCAKeyIdentifier;

        protected TElX509Certificate FCACert;

        protected byte[] FOurKeyIdentifier;

        /// <summary>
        /// Its Included bitmask decides whether GetCertificateSelfSigned also compares key
        /// identifiers.
        /// </summary>
        protected SBX509Ext.TElCertificateExtensions FCertificateExtensions;

        /// <summary>
        /// Parsed issuer and subject names used by the self-signed test and Equals. ClearData
        /// empties them by setting Count to 0 instead of replacing them, so they stay non-null
        /// until Destroy frees them.
        /// </summary>
        protected SBRDN.TElRelativeDistinguishedName FIssuerRDN;

        protected SBRDN.TElRelativeDistinguishedName FSubjectRDN;

        protected bool FStrictMode;

        protected bool FReportErrorOnPartialLoad;

        protected bool FUseUTF8;

        /// <summary>
        /// Public key object built by SetupKeyMaterial. This certificate owns it: ClearData,
        /// SetupKeyMaterial and Clone free it before it is replaced or dropped.
        /// </summary>
        protected SBPublicKeyCrypto.TElPublicKeyMaterial FKeyMaterial;

        /// <summary>
        /// Starts as an empty array in the constructor and is released in Destroy.
        /// </summary>
        protected byte[] FPublicKeyBlob;

        protected bool FIgnoreVersion;

        protected internal TElBaseCertStorage FCertStorage;

        protected internal int FBelongsTo;

        protected internal string FStorageName;

        /// <summary>
        /// Clone copies this reference to its destination, so both certificates share one chain
        /// object.
        /// </summary>
        protected internal TElX509CertificateChain FChain;

        /// <summary>
        /// Manager handed, with FCryptoProvider, to each key material constructor; it is null after
        /// construction.
        /// </summary>
        protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;

        /// <summary>
        /// ClearData resets the PKCS#11 label and handle, but it leaves FPKCS11ObjectID as it is.
        /// </summary>
        protected internal string FPKCS11Label;

        protected internal UInt64 FPKCS11Handle;

        protected internal byte[] FPKCS11ObjectID;
        /// <summary>
        /// Reads certificate content from FPData.
        /// </summary>
        protected void ReadCertificate()
        {
            // The library key check runs before any parsing happens.
            SBUtils.__Global.CheckLicenseKey();

            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

            // Position fields and storage membership are cleared first, so nothing from an earlier
            // load survives a reload, even if parsing then throws.
            FCertificateOffset = 0;
            FCertificateSize = 0;
            BelongsTo = 0;

            ReadCertificateFromASN();
        }

        /// <summary>
        /// Reads ASN1-formatted certificate from FPData.
        /// </summary>
        protected void ReadCertificateFromASN()
        {
            // The parse tree exists only for this call; the finally block frees it whether parsing
            // succeeds or throws.
            SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // Exactly one top-level element is parsed from the first FAllSize bytes. A result
                // of -1 means no valid element could be read. Example: FAllSize 4096 with a
                // 900-byte certificate at the start gives SizeRead 900.
                int SizeRead = Tag.LoadFromBufferSingle(FPData, 0, FAllSize);
                if ((int)SizeRead == -1)
                    throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");

                // FAllSize shrinks to the parsed length and FPData is cut to match. Trailing bytes
                // after the certificate are dropped, so SameCertificate and Clone work with the
                // certificate bytes alone.
                FAllSize = SizeRead;
                SBUtils.__Global.SetLength(ref FPData, FAllSize);

                // The one top-level element must be a constructed SEQUENCE.
                if (Tag.Count < 1 || !(Tag.GetField(0).CheckType((int)SBASN1.__Global.SB_ASN1_SEQUENCE, (bool)true)))
                    throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");

                // That SEQUENCE must hold exactly three children in this order: body SEQUENCE,
                // signature algorithm SEQUENCE and primitive BIT STRING. Any other shape raises
                // the same error as unreadable data.
                if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).Count != 3 ||
                  !SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(0).CheckType((int)SBASN1.__Global.SB_ASN1_SEQUENCE, (bool)true) ||
                  !SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(1).CheckType((int)SBASN1.__Global.SB_ASN1_SEQUENCE, (bool)true) ||
                  !SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(2).CheckType((int)SBASN1.__Global.SB_ASN1_BIT_STRING, false))
                    throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");

                // The body must be loaded before SetupKeyMaterial runs at the end, because that
                // method reads FtbsCertificate's subject public key info.
                LoadCertificateBody(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(0)));
                LoadSignatureAlgorithm(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(1)));
                byte[] SV = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(2)).Content;

                // The first content byte of a BIT STRING counts unused bits, so it is skipped.
                // Example: 257 content bytes give a 256-byte FSignatureValue. Empty content leaves
                // FSignatureValue as it was.
                if (SV != null && ((Array)SV).Length > 0)
                    FSignatureValue = SBUtils.__Global.CloneArray(SV, 1, ((Array)SV).Length - 1);

                SetupKeyMaterial();
            }
            finally
            {
                { object _ = Tag; SBUtils.__Global.FreeAndNil(ref _); Tag = (SBASN1Tree.TElASN1ConstrainedTag)_; }
            }
        }

        /// <summary>
        /// Decodes Content as a string according to its ASN.1 Tag and stores it in the one TName
        /// field whose OID matches. An OID that matches none of the seven is ignored, though its
        /// content is still decoded. Name is passed by reference so the caller's TName receives the
        /// change.
        /// </summary>
        protected void AddFieldByOID(ref SBX509.TName Name, byte[] OID, byte Tag, byte[] Content)
        {
            string s = SBASN1Tree.__Global.ASN1ReadString(Content, Tag);
            if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_COMMON_NAME))
                Name.CommonName = s;
            else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_COUNTRY))
                Name.Country = s;
            else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_LOCALITY))
                Name.Locality = s;
            else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_STATE_OR_PROVINCE))
                Name.StateOrProvince = s;
            else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_ORGANIZATION))
                Name.Organization = s;
            else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_ORGANIZATION_UNIT))
                Name.OrganizationUnit = s;
            else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_EMAIL))
                Name.EMailAddress = s;
        }

        /// <summary>
        /// Determines whether the certificate is self-signed.
        /// </summary>
        /// <remarks>
        /// Self-signed certificates are often used to install new trusted CA roots. 
        /// </remarks>
        /// <returns>true, if the certificate is self-signed; otherwise false.</returns>
        protected bool GetCertificateSelfSigned()
        {
            // Issuer and subject names must match first; if they differ the result is false at
            // once.
            bool Result = SBRDN.__Global.CompareRDN(FIssuerRDN, FSubjectRDN);
            // When bits 1 and 2 of Included are both set, the subject and authority key
            // identifiers must also be byte-equal. Example: matching names but different
            // identifiers give false. If either bit is clear, the name match alone decides.
            if (Result)
                if ((FCertificateExtensions.Included & 2) == 2
                        && (FCertificateExtensions.Included & 1) == 1)
                    Result = SBUtils.__Global.CompareContent(FCertificateExtensions.SubjectKeyIdentifier.KeyIdentifier, FCertificateExtensions.AuthorityKeyIdentifier.KeyIdentifier);
            return Result;
        }

        protected int GetSignatureAlgorithm()
        {
            if (FSignatureAlgorithm != null)
                return FSignatureAlgorithm.Algorithm;
            else
                return (int)SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
        }

        protected DateTime GetValidFrom()
        {
            return FtbsCertificate.Validity.NotBefore;
        }

        protected DateTime GetValidTo()
        {
            return FtbsCertificate.Validity.NotAfter;
        }

        protected void SetValidFrom(DateTime Value)
        {
            // The whole Validity value is read, one bound is changed and the value is written
            // back, so the change reaches FtbsCertificate even if Validity is handed out as a
            // copy.
            TValidity V = FtbsCertificate.Validity;
            V.NotBefore = Value;
            FtbsCertificate.Validity = V;
        }

        protected void SetValidTo(DateTime Value)
        {
            TValidity V = FtbsCertificate.Validity;
            V.NotAfter = Value;
            FtbsCertificate.Validity = V;
        }

        protected int GetPublicKeyAlgorithm()
        {
            // Reads through to the body's subject public key info without a null check, so
            // FtbsCertificate must still exist, which holds from construction until Destroy.
            return FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm;
        }

        protected SBAlgorithmIdentifier.TElAlgorithmIdentifier GetPublicKeyAlgorithmIdentifier()
        {
            return FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier;
        }

        /// <summary>
        /// Zeros all certificate fields (including keys).
        /// </summary>
        /// <remarks>
        /// Use this method if you have loaded wrong certificate.
        /// </remarks>
        protected internal virtual void ClearData()
        {
            // Issuer and subject name parts become empty strings, not null.
            FIssuerName.Country = "";
            FIssuerName.StateOrProvince = "";
            FIssuerName.Locality = "";
            FIssuerName.Organization = "";
            FIssuerName.OrganizationUnit = "";
            FIssuerName.CommonName = "";
            FIssuerName.EMailAddress = "";

            FSubjectName.Country = "";
            FSubjectName.StateOrProvince = "";
            FSubjectName.Locality = "";
            FSubjectName.Organization = "";
            FSubjectName.OrganizationUnit = "";
            FSubjectName.CommonName = "";
            FSubjectName.EMailAddress = "";

            // FAllSize 0 marks the object as empty, but FPData keeps its bytes; only the size
            // changes.
            FAllSize = 0;
            // The RDN objects are kept and emptied so later loads and Destroy can still use them.
            FIssuerRDN.Count = 0;
            FSubjectRDN.Count = 0;

            // Freeing and nulling the owned key material makes GetPrivateKeyExists and
            // GetPrivateKeyExtractable return false afterwards.
            if (FKeyMaterial != null)
                { object _ = FKeyMaterial; SBUtils.__Global.FreeAndNil(ref _); FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)_; }

            SBUtils.__Global.SetLength(ref FSignatureValue, 0);

            FPKCS11Label = "";
            FPKCS11Handle = 0;
        }

        /// <summary>
        /// Raises an "invalid certificate" exception.
        /// </summary>
        /// <param name="ErrorCode"></param>
        protected internal void RaiseInvalidCertificateException(int ErrorCode)
        {
            // This method always throws; callers choose the error code, while the message is
            // fixed.
            throw new SBX509Ext.EElCertificateError(ErrorCode, "No X.509 certificate data found");
        }

        /// <summary>
        /// Builds FKeyMaterial from the subject public key info. The key class is chosen by the
        /// type of the algorithm identifier, except in two branches that test PublicKeyAlgorithm
        /// values. When no branch matches, FKeyMaterial ends up null.
        /// </summary>
        protected internal void SetupKeyMaterial()
        {
            string DN = default(string);
            byte[] PKData = null;

            SBASN1Tree.TElASN1ConstrainedTag Tag = null;
            SBASN1Tree.TElASN1ConstrainedTag Tag1 = null;

            // With no raw key data the method returns before the old FKeyMaterial is freed, so
            // whatever was there is kept.
            if (FtbsCertificate.FSubjectPublicKeyInfo.FRawData != null && ((Array)FtbsCertificate.FSubjectPublicKeyInfo.FRawData).Length > 0)
            {
                // PKData is a copy of the raw key bytes without the first byte. Example: 271 raw
                // bytes give a 270-byte PKData taken from raw index 1 onward.
                SBUtils.__Global.SetLength(ref PKData, ((Array)FtbsCertificate.FSubjectPublicKeyInfo.FRawData).Length - 1);
                SBUtils.__Global.SBMove(FtbsCertificate.FSubjectPublicKeyInfo.FRawData, 1,
                  PKData, 0, ((Array)PKData).Length);
            }
            else
                return;

            // Key material from an earlier load is freed before a new one is built.
            if (FKeyMaterial != null)
                { object _ = FKeyMaterial; SBUtils.__Global.FreeAndNil(ref _); FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)_; }

            // Two nested handlers. The inner one turns an error not claimed by
            // DefaultExceptionHandler into EElX509Error naming the subject DN. The outer one
            // catches that as well and, unless the handler claims it, frees the partly built
            // FKeyMaterial and returns normally. A key that cannot be parsed can therefore leave
            // FKeyMaterial null without the load failing.
            try
            {
                try
                {
                    // The DN is taken before any key parsing, so every error message can name the
                    // certificate.
                    DN = FSubjectRDN.SaveToDNString();
                    // The three RSA identifier kinds are loaded the same way: parameters come from
                    // the identifier, then the public part comes from the whole of PKData.
                    if ((FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier)
                      || ((FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
                      || ((FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier))))
                    {
                        FKeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
                        ((SBPublicKeyCrypto.TElRSAKeyMaterial)FKeyMaterial).RawPublicKey = true;

                        FKeyMaterial.LoadParameters(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier);
                        ((SBPublicKeyCrypto.TElRSAKeyMaterial)FKeyMaterial).LoadPublic(PKData, 0, ((Array)PKData).Length);
                    }
                    else
                        if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier)
                        {
                            FKeyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
                            FKeyMaterial.LoadParameters(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier);

                            // PKData is parsed as ASN.1. A single INTEGER becomes Y, with the
                            // domain values left to LoadParameters. A SEQUENCE of four INTEGERs
                            // sets P, Q, G and Y in that order. Any other shape throws.
                            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                            try
                            {
                                Tag.LoadFromBuffer(PKData, 0, ((Array)PKData).Length);
                                if ((Tag.Count == 1) && (Tag.GetField(0).CheckType((int)SBASN1.__Global.SB_ASN1_INTEGER, false)))
                                    ((SBPublicKeyCrypto.TElDSAKeyMaterial)FKeyMaterial).Y = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0)).Content;
                                else
                                {
                                    if ((Tag.Count == 1) && (Tag.GetField(0).CheckType((int)SBASN1.__Global.SB_ASN1_SEQUENCE, (bool)true)))
                                    {
                                        Tag1 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
                                        if ((Tag1.Count == 4) && (Tag1.GetField(0).CheckType((int)SBASN1.__Global.SB_ASN1_INTEGER, false))
                                        && (Tag1.GetField(1).CheckType((int)SBASN1.__Global.SB_ASN1_INTEGER, false)) && (Tag1.GetField(2).CheckType((int)SBASN1.__Global.SB_ASN1_INTEGER, false))
                                        && (Tag1.GetField(3).CheckType((int)SBASN1.__Global.SB_ASN1_INTEGER, false)))
                                        {
                                            ((SBPublicKeyCrypto.TElDSAKeyMaterial)FKeyMaterial).P = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag1.GetField(0)).Content;
                                            ((SBPublicKeyCrypto.TElDSAKeyMaterial)FKeyMaterial).Q = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag1.GetField(1)).Content;
                                            ((SBPublicKeyCrypto.TElDSAKeyMaterial)FKeyMaterial).G = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag1.GetField(2)).Content;
                                            ((SBPublicKeyCrypto.TElDSAKeyMaterial)FKeyMaterial).Y = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag1.GetField(3)).Content;
                                        }
                                        else
                                            throw new EElX509Error(20496, "Invalid or unsupported public key in certificate <{0}>", DN);
                                    }
                                    else
                                        throw new EElX509Error(20496, "Invalid or unsupported public key in certificate <{0}>", DN);
                                }
                            }
                            finally
                            {
                                { object __ = Tag; SBUtils.__Global.FreeAndNil(ref __); Tag = (SBASN1Tree.TElASN1ConstrainedTag)__; }
                            }
                        }
                        else
                            if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier is SBAlgorithmIdentifier.TElECAlgorithmIdentifier)
                            {
                                // FRawData is known to be non-empty here because of the earlier
                                // check. When its first byte is nonzero, PKData is replaced by all
                                // of FRawData, so no byte is dropped. Example: raw 00 AB CD gives
                                // PKData AB CD, while raw AB CD is used whole.
                                byte sb = FtbsCertificate.FSubjectPublicKeyInfo.FRawData[0];
                                if (sb != 0)
                                    PKData = FtbsCertificate.FSubjectPublicKeyInfo.FRawData;
                                FKeyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial(FCryptoProviderManager, FCryptoProvider);
                                FKeyMaterial.LoadParameters(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier);
                                ((SBPublicKeyCrypto.TElECKeyMaterial)FKeyMaterial).LoadPublic(PKData, 0, ((Array)PKData).Length);
                            }
                            else
                                if (PublicKeyAlgorithm == 23)
                                {
                                    FKeyMaterial = new SBPublicKeyCrypto.TElGOST94KeyMaterial(FCryptoProviderManager, FCryptoProvider);
                                    FKeyMaterial.LoadParameters(this.PublicKeyAlgorithmIdentifier);
                                    Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                                    try
                                    {
                                        Tag.LoadFromBuffer(PKData, 0, ((Array)PKData).Length);
                                        // The OCTET STRING content is byte-reversed by
                                        // ChangeByteOrder before it is stored as Y.
                                        if ((Tag.Count == 1) && (Tag.GetField(0).CheckType((int)SBASN1.__Global.SB_ASN1_OCTETSTRING, false)))
                                            ((SBPublicKeyCrypto.TElGOST94KeyMaterial)FKeyMaterial).Y =
                                              SBUtils.__Global.ChangeByteOrder(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0)).Content);
                                        else
                                            throw new EElX509Error(20496, "Invalid or unsupported public key in certificate <{0}>", DN);
                                    }
                                    finally
                                    {
                                        { object __ = Tag; SBUtils.__Global.FreeAndNil(ref __); Tag = (SBASN1Tree.TElASN1ConstrainedTag)__; }
                                    }
                                }
                                else
                                    if (PublicKeyAlgorithm == 24)
                                    {
                                        FKeyMaterial = new SBPublicKeyCrypto.TElGOST2001KeyMaterial(FCryptoProviderManager, FCryptoProvider);
                                        FKeyMaterial.LoadParameters(this.PublicKeyAlgorithmIdentifier);
                                        Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                                        try
                                        {
                                            Tag.LoadFromBuffer(PKData, 0, ((Array)PKData).Length);
                                            // Unlike the branch for 23, the content is stored as Q
                                            // as it is, with no byte reversal.
                                            if ((Tag.Count == 1) && (Tag.GetField(0).CheckType((int)SBASN1.__Global.SB_ASN1_OCTETSTRING, false)))
                                                ((SBPublicKeyCrypto.TElGOST2001KeyMaterial)FKeyMaterial).Q = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0)).Content;
                                            else
                                                throw new EElX509Error(20496, "Invalid or unsupported public key in certificate <{0}>", DN);
                                        }
                                        finally
                                        {
                                            { object __ = Tag; SBUtils.__Global.FreeAndNil(ref __); Tag = (SBASN1Tree.TElASN1ConstrainedTag)__; }
                                        }
                                    }
                                    else
                                        if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier is SBAlgorithmIdentifier.TElDHAlgorithmIdentifier)
                                        {
                                            // A single INTEGER in PKData becomes Y; any other
                                            // shape throws.
                                            FKeyMaterial = new SBPublicKeyCrypto.TElDHKeyMaterial(FCryptoProviderManager, FCryptoProvider);
                                            FKeyMaterial.LoadParameters(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier);
                                            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                                            try
                                            {
                                                Tag.LoadFromBuffer(PKData, 0, ((Array)PKData).Length);
                                                if ((Tag.Count == 1) && (Tag.GetField(0).CheckType((int)SBASN1.__Global.SB_ASN1_INTEGER, false)))
                                                    ((SBPublicKeyCrypto.TElDHKeyMaterial)FKeyMaterial).Y = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0)).Content;
                                                else
                                                    throw new EElX509Error(20496, "Invalid or unsupported public key in certificate <{0}>", DN);
                                            }
                                            finally
                                            {
                                                { object __ = Tag; SBUtils.__Global.FreeAndNil(ref __); Tag = (SBASN1Tree.TElASN1ConstrainedTag)__; }
                                            }
                                        }
                }
                catch (Exception E)
                {
                    // If DefaultExceptionHandler returns true, the original exception is rethrown
                    // unchanged. Otherwise a new EElX509Error carries the DN and E's message.
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;

                    throw new EElX509Error(20496, "Invalid or unsupported public key in certificate <{0}>", DN, E.Message);
                }
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;

                // This catch also receives the EElX509Error thrown above. Unless that error is
                // claimed, it is swallowed here and the partly built key material is freed.
                if (FKeyMaterial != null)
                    { object _ = FKeyMaterial; SBUtils.__Global.FreeAndNil(ref _); FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)_; }
            }
        }

        /// <summary>
        /// Adds a key handle into the certificate.
        /// </summary>
        /// <param name="Value">New certificate handle</param>
        [SecuritySafeCritical]
        protected internal void SetCertHandle(IntPtr Value)
        {
            // Without key material there is nothing to attach the handle to, so the call does
            // nothing.
            if (FKeyMaterial != null)
                FKeyMaterial.CertHandle = Value;
        }

        /// <summary>
        /// Determines whether the certificate's key can be used to encrypt data.
        /// </summary>
        protected internal bool GetCanEncrypt()
        {
            // True for exactly two PublicKeyAlgorithm values, 0 and 12, whether or not key
            // material was loaded.
            return PublicKeyAlgorithm == 0
              || (PublicKeyAlgorithm == 12);
        }

        /// <summary>
        /// Determines whether the certificate's key can be used to sign data.
        /// </summary>
        protected internal bool GetCanSign()
        {
            // Four PublicKeyAlgorithm values qualify: 0, 4, 11 and 21; all others give false.
            return PublicKeyAlgorithm == 0
              || (PublicKeyAlgorithm == 4)
              || (PublicKeyAlgorithm == 11)
              || (PublicKeyAlgorithm == 21);
        }

        /// <summary>
        /// Retrieves the certificate's version.
        /// </summary>
        /// <returns>The certificate version</returns>
        protected internal byte GetVersion()
        {
            return FtbsCertificate.FVersion;
        }

        /// <summary>
        /// Sets the certificate's version.
        /// </summary>
        protected internal void SetVersion(byte Value)
        {
            FtbsCertificate.FVersion = (byte)Value;
        }

        /// <summary>
        /// Retrieves the certificate's serial number.
        /// </summary>
        protected internal byte[] GetSerialNumber()
        {
            // The stored array itself is returned, so a caller that changes its elements changes
            // the certificate's serial.
            return FtbsCertificate.FSerialNumber;
        }

        /// <summary>
        /// Sets the certificate's serial number.
        /// </summary>
        /// <param name="Value">The new serial number</param>
        protected internal virtual void SetSerialNumber(byte[] Value)
        {
            FtbsCertificate.FSerialNumber = SBUtils.__Global.CloneArray(Value);
        }

        /// <summary>
        /// Retrieves the certificate's issuer name parts as a Name-Value TSBList.
        /// </summary>
        /// <returns>The certificate's issuer.</returns>
        protected internal SBStringList.TElStringList GetIssuer()
        {
            // The body's own list object is returned, so changes to it affect the certificate.
            return FtbsCertificate.FIssuer;
        }

        /// <summary>
        /// Retrieves the certificate's subject name parts as a Name-Value TSBList.
        /// </summary>
        /// <returns>The certificate's subject</returns>
        protected internal SBStringList.TElStringList GetSubject()
        {
            return FtbsCertificate.FSubject;
        }

        /// <summary>
        /// Retrieves the issuer unique identifier.
        /// </summary>
        /// <returns>The identifier</returns>
        protected internal byte[] GetIssuerUniqueID()
        {
            return FtbsCertificate.FIssuerUniqueID;
        }

        /// <summary>
        /// Retrieves the subject unique identifier.
        /// </summary>
        /// <returns>The identifier</returns>
        protected internal byte[] GetSubjectUniqueID()
        {
            return FtbsCertificate.FSubjectUniqueID;
        }

        /// <summary>
        /// Determines whether the certificate's private key can be extracted.
        /// </summary>
        protected internal bool GetPrivateKeyExtractable()
        {
            // False when no key material was loaded; otherwise the key material's Exportable flag
            // decides.
            return FKeyMaterial != null && FKeyMaterial.Exportable;
        }

        /// <summary>
        /// Determines whether the certificate has a private key.
        /// </summary>
        protected internal bool GetPrivateKeyExists()
        {
            // The result is the key material's SecretKey flag, or false when no key material was
            // loaded.
            if (FKeyMaterial != null)
                return FKeyMaterial.SecretKey;
            else
                return false;
        }

        protected internal void SetPKCS11ObjectID(byte[] V)
        {
            FPKCS11ObjectID = SBUtils.__Global.CloneArray(V);
        }
        /// <summary>
        /// Initializes a new instance of the TElX509Certificate class.
        /// </summary>
        /// <param name="Owner"> The object that owns this TElX509Certificate class' instance.</param>
        public TElX509Certificate(SBUtils.TSBComponentBase Owner)
        {
            // The body, extensions and both RDN objects are created here and freed in Destroy. The
            // 4096-byte FPData is trimmed later to the parsed size.
            FtbsCertificate = new TElTBSCertificate();
            SBUtils.__Global.SetLength(ref FPData, 4096);
            FCertificateExtensions = new SBX509Ext.TElCertificateExtensions();
            FIssuerRDN = new SBRDN.TElRelativeDistinguishedName();
            FSubjectRDN = new SBRDN.TElRelativeDistinguishedName();
            FCertificateSize = 0;
            FCertificateOffset = 0;
            FBelongsTo = 0;
            FStrictMode = false;
            FSignatureAlgorithm = null;
            FUseUTF8 = false;
            // FPublicKeyBlob starts as an empty array rather than null.
            SBUtils.__Global.SetLength(ref FPublicKeyBlob, 0);
            // The provider manager starts as null, and every key material is built with whatever
            // value it has at load time.
            FCryptoProviderManager = null;
            FReportErrorOnPartialLoad = false;
            FIgnoreVersion = false;
            FPKCS11Label = "";
            FPKCS11Handle = 0;
        }

        /// <summary>
        /// Initializes a new instance of the TElX509Certificate class.
        /// </summary>
        public TElX509Certificate() : this(null)
        {
        }

        /// <summary>
        /// ClearData runs first so the owned key material is freed. Then the CA certificate and the
        /// objects made in the constructor are freed, and the four names are released. Provider,
        /// signing key, storage, chain and provider manager are only set to null here, not freed.
        /// </summary>
        public override void Destroy()
        {
            ClearData();
            { object _ = FCACert; SBUtils.__Global.FreeAndNil(ref _); FCACert = (TElX509Certificate)_; }
            { object _ = FtbsCertificate; SBUtils.__Global.FreeAndNil(ref _); FtbsCertificate = (TElTBSCertificate)_; }
            SBUtils.__Global.ReleaseArray(ref FPData);
            { object _ = FCertificateExtensions; SBUtils.__Global.FreeAndNil(ref _); FCertificateExtensions = (SBX509Ext.TElCertificateExtensions)_; }
            { object _ = FIssuerRDN; SBUtils.__Global.FreeAndNil(ref _); FIssuerRDN = (SBRDN.TElRelativeDistinguishedName)_; }
            { object _ = FSubjectRDN; SBUtils.__Global.FreeAndNil(ref _); FSubjectRDN = (SBRDN.TElRelativeDistinguishedName)_; }
            FIssuerName.Release();
            FSubjectName.Release();
            FNewSubject.Release();
            FNewIssuer.Release();
            // The signature algorithm may never have been loaded, so it is freed only when it is
            // set.
            if (FSignatureAlgorithm != null)
                { object _ = FSignatureAlgorithm; SBUtils.__Global.FreeAndNil(ref _); FSignatureAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)_; }
            FCryptoProvider = null;
            FSigningKey = null;
            FKeyMaterial = null;
            FCertStorage = null;
            FChain = null;
            FCryptoProviderManager = null;
            // FPublicKeyBlob is released last, just before the base class tears down.
            SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob);
            base.Destroy();
        }

        /// <summary>
        /// Detects the format of a certificate file.
        /// </summary>
        /// <param name="FileName"> The name of the file.</param>
        /// <returns> The format constant.</returns>
        public static TSBCertFileFormat DetectCertFileFormat(string FileName)
        {
            // Each static format detector, here and in the two overloads below, forwards to the
            // shared instance in MetaClass.fInstance and casts the result to the format
            // enumeration.
            return (TSBCertFileFormat)TElX509Certificate.MetaClass.fInstance.DetectCertFileFormat(FileName);
        }

        /// <summary>
        /// Detects the format of a certificate stored in a stream.
        /// </summary>
        /// <param name="Stream"> The stream to read the certificate from.</param>
        /// <returns> The format constant.</returns>
        public static TSBCertFileFormat DetectCertFileFormat(System.IO.Stream Stream)
        {
            return (TSBCertFileFormat)TElX509Certificate.MetaClass.fInstance.DetectCertFileFormat(Stream);
        }

        /// <summary>
        /// Detects the format of a certificate stored in a buffer.
        /// </summary>
        /// <param name="Buffer"> The buffer storing the certificate.</param>
        /// <param name="Index"> The position in the buffer where the certificate data starts.</param>
        /// <param name="Size"> The size of the certificate data.</param>
        /// <returns> The format constant.</returns>
        public static TSBCertFileFormat DetectCertFileFormat(byte[] Buffer, int Index, int Size)
        {
            return (TSBCertFileFormat)TElX509Certificate.MetaClass.fInstance.DetectCertFileFormat(Buffer, Index, Size);
        }

        /// <summary>
        /// Detects the format of a key stored in a stream.
        /// </summary>
        /// <param name="Stream"> The stream containing certificate and key.</param>
        /// <param name="Password"> The password used to secure the certificate and key.</param>
        /// <returns> The format constant.</returns>
        public static TSBX509KeyFileFormat DetectKeyFileFormat(System.IO.Stream Stream, string Password)
        {
            // Key detectors forward in the same way, passing the password through so protected
            // content can be examined.
            return (TSBX509KeyFileFormat)TElX509Certificate.MetaClass.fInstance.DetectKeyFileFormat(Stream, Password);
        }

        /// <summary>
        /// Detects the format of a key file.
        /// </summary>
        /// <param name="FileName"> The name of the file containing certificate and key.</param>
        /// <param name="Password"> The password used to secure the file.</param>
        /// <returns> The format constant.</returns>
        public static TSBX509KeyFileFormat DetectKeyFileFormat(string FileName, string Password)
        {
            return (TSBX509KeyFileFormat)TElX509Certificate.MetaClass.fInstance.DetectKeyFileFormat(FileName, Password);
        }

        /// <summary>
        /// Detects the format of a key stored in a buffer.
        /// </summary>
        /// <param name="Buffer"> The buffer containing the certificate and key.</param>
        /// <param name="Index"> The index in the buffer the certificate data starts at.</param>
        /// <param name="Size"> The size of the certificate data in the buffer.</param>
        /// <param name="Password"> The password used to secure the data.</param>
        /// <returns> The format constant.</returns>
        public static TSBX509KeyFileFormat DetectKeyFileFormat(byte[] Buffer, int Index, int Size, string Password)
        {
            return (TSBX509KeyFileFormat)TElX509Certificate.MetaClass.fInstance.DetectKeyFileFormat(Buffer, Index, Size, Password);
        }

		/// <summary>
		///  Tests the certificate for equality with another certificate.
		/// </summary>
		/// <param name="Other"> A reference to the certificate to test against.</param>
		/// <returns> true if the certificates are identical,
		///          false otherwise.</returns>
		public bool Equals (TElX509Certificate Other)
		{
			// _ is simply this. The certificates must match on encoded length, serial number, both
			// validity bounds, SHA-1 hash and issuer and subject RDNs. Because && stops at the
			// first false term, the hash is computed only when length, serial and dates already
			// agree. A null CertificateBinary counts as length 0.
			TElX509Certificate _ = this;
			return (CertificateBinary != null ? ((System.Array)(CertificateBinary)).Length : 0) == (Other.CertificateBinary != null ? ((System.Array)(Other.CertificateBinary)).Length : 0) && SBUtils.__Global.CompareContent (_.SerialNumber, Other.SerialNumber) && _.ValidFrom == Other.ValidFrom && _.ValidTo == Other.ValidTo && SBUtils.__Global.CompareMD160 (_.GetHashSHA1(), Other.GetHashSHA1()) && SBRDN.__Global.CompareRDN (_.IssuerRDN, Other.IssuerRDN) && SBRDN.__Global.CompareRDN (_.SubjectRDN, Other.SubjectRDN);
		}
		
		/// <summary>
		///  Tests if the other certificate is an exact copy of this one.
		/// </summary>
		/// <param name="Other"> The certificate to test against</param>
		/// <returns></returns>
		public bool SameCertificate (TElX509Certificate Other)
		{
			// Sizes must match, and then the first FAllSize bytes of both FPData buffers are
			// compared. This relies on FPData having been trimmed to the certificate at load time.
			return FAllSize == Other.FAllSize && SBUtils.__Global.CompareMem (FPData, 0, Other.FPData, 0, FAllSize);
		}
		
		/// <summary>
		///  Clones the certificate.
		/// </summary>
		/// <remarks>
		///  Use this method to clone the certificate to another certificate object.
		///          If CopyPrivateKey is false, the private key is not copied to the destination.
		/// </remarks>
		/// <param name="Dest"> Destination for cloning.</param>
		/// <param name="CopyPrivateKey"> Set this to false to prevent copying the private key
		///   into the new instance (e.g. to secure the key).</param>
		public void Clone (TElX509Certificate Dest, bool CopyPrivateKey = true) {
			// Does nothing when this object is empty or Dest is null. Dest is reloaded from
			// FPData, gets the storage name and shares the chain reference. Its key material is
			// then freed and replaced by a clone of ours, or left null if we have none. With
			// CopyPrivateKey false, the secret part is cleared and BelongsTo is reset to 0;
			// otherwise BelongsTo is copied.
			TElX509Certificate _ = this; if (FAllSize == 0) return; if (Dest != null) { Dest.LoadFromBuffer(FPData); Dest.StorageName = _.StorageName; Dest.FChain = FChain; if (Dest.FKeyMaterial != null) { object __ = Dest.FKeyMaterial; SBUtils.__Global.FreeAndNil (ref __); Dest.FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)__; }; if (FKeyMaterial != null) { Dest.FKeyMaterial = FKeyMaterial.Clone() as SBPublicKeyCrypto.TElPublicKeyMaterial; if (!CopyPrivateKey) { Dest.FKeyMaterial.ClearSecret(); Dest.BelongsTo = 0; } else Dest.BelongsTo = _.BelongsTo; }; }; 
		}
		
		/// <summary>
		///  Clones the certificate.
		/// </summary>
		/// <param name="Dest"> Destination for cloning.</param>
		/// <param name="CryptoProvider"> CryptoProvider assigned to destination. </param>
		public void Clone (TElX509Certificate Dest, SBCryptoProv.TElCustomCryptoProvider CryptoProvider){
			// The provider is assigned before loading, so it is already in place while the data is
			// processed. Unlike the other overload, this one copies no key material, chain or
			// BelongsTo.
			TElX509Certificate _ = this; if (FAllSize == 0) return; if (Dest != null) { Dest.CryptoProvider = CryptoProvider; Dest.LoadFromBuffer(FPData); Dest.StorageName = _.StorageName; }
		}
		
		/// <summary>
		///  Erases the object contents.
		/// </summary>
		/// <remarks>
		///  Call this method to erase the object contents. 
		/// </remarks>
		public void Invalidate()
		{
			// Same effect as ClearData: names, RDNs, sizes, signature and owned key material are
			// emptied, and the object then counts as empty for Clone.
			ClearData();
		}
    }

}
