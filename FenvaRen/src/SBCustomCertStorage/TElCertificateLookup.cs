/*
 * Searches a certificate storage one match at a time for the next certificate that passes a set of
 * selected tests. The caller fills the criteria fields, picks tests through the Criteria bit mask
 * and tunes them with Options and the lookup-option fields, then calls FindNext repeatedly. Each
 * call resumes after FLastIndex and returns the index of the next match, or -1. Setting Criteria
 * resets that cursor to -1, so a new search starts at index 0; changing any other property leaves
 * the cursor where it is. The issuer and subject name objects and the email list belong to the
 * instance and are released in Destroy.
 */
using System;
using System.Runtime.InteropServices;
using SBConstants;
using SBUtils;
using SBStringList;
using SBCustomCertStorage;
using SBRDN;
using SBHashFunction;


namespace SBCustomCertStorage
{
    [System.ComponentModel.ToolboxItem(true)]
    [ComVisible(true)]
    public class TElCertificateLookup : TSBControlBase
    {
        /// <summary>
        /// Bit mask of enabled tests: 1 issuer name, 2 subject name, 4 validity period, 8 public
        /// key algorithm, 16 signature algorithm, 32 key size, 64 authority key identifier, 128
        /// subject key identifier, 256 key usage, 512 email address, 1024 serial number, 2048
        /// public key hash, 4096 certificate hash. When no bit is set, no certificate is ever
        /// marked found and FindNext returns -1.
        /// </summary>
        private int FCriteria;

        /// <summary>
        /// Bit 1 picks the strict name comparison over the non-strict one, bit 2 demands that every
        /// enabled test pass rather than any one, and bit 4 compares names as strings.
        /// </summary>
        private short FOptions;

        private TElRelativeDistinguishedName FIssuerRDN;

        private TElRelativeDistinguishedName FSubjectRDN;

        /// <summary>
        /// Start of the window used by the validity-period test; FDateLookupOptions decides which
        /// certificate date it is compared with.
        /// </summary>
        private System.DateTime FValidFrom;

        /// <summary>
        /// End of that window; date mode 1 never reads it.
        /// </summary>
        private System.DateTime FValidTo;

        private int FPublicKeyAlgorithm;

        private int FSignatureAlgorithm;

        /// <summary>
        /// Lower bound read by the Smaller and Between key size modes.
        /// </summary>
        private int FPublicKeySizeMin;

        /// <summary>
        /// Upper bound read by the Greater and Between key size modes.
        /// </summary>
        private int FPublicKeySizeMax;

        private byte[] FAuthorityKeyIdentifier;

        private byte[] FSubjectKeyIdentifier;

        /// <summary>
        /// Requested key usages, tested bit by bit: 1 digital signature, 2 non-repudiation, 4 key
        /// encipherment, 8 data encipherment, 16 key agreement, 32 certificate signing, 64 CRL
        /// signing, 128 encipher only, 256 decipher only.
        /// </summary>
        private int FKeyUsage;

        /// <summary>
        /// Addresses compared with the subject's email attributes and then with the RFC 822 names
        /// of the subject alternative name; an empty list never matches.
        /// </summary>
        private TElStringList FEmailAddresses;

        private byte[] FSerialNumber;

        private byte[] FPublicKeyHash;

        /// <summary>
        /// Algorithm code handed to TElHashFunction to digest the public key blob before comparing
        /// it with FPublicKeyHash; the constructor presets it.
        /// </summary>
        private int FPublicKeyHashAlgorithm;

        private byte[] FCertificateHash;

        /// <summary>
        /// Algorithm code used to digest the saved certificate; nothing presets it, so it starts at
        /// 0.
        /// </summary>
        private int FCertificateHashAlgorithm;

        /// <summary>
        /// Selects one of the validity-period comparisons; a value outside the handled cases lets
        /// every certificate pass.
        /// </summary>
        private short FDateLookupOptions;

        /// <summary>
        /// Chooses which key size bound applies; an unhandled value fails the test.
        /// </summary>
        private TSBKeySizeLookupOption FKeySizeLookupOption;

        /// <summary>
        /// Bit 1 requires every requested usage; otherwise one shared usage is enough.
        /// </summary>
        private short FKeyUsageLookupOptions;

        /// <summary>
        /// Index of the last certificate FindNext examined; -1 means the next search begins at
        /// index 0.
        /// </summary>
        protected internal int FLastIndex;

        /// <summary>
        /// Scans from FLastIndex + 1 and returns the index of the first certificate that passes, or
        /// -1 at the end of the storage. Each enabled test sets Result. With Options bit 2 a failed
        /// test skips the certificate at once, so every enabled test must pass; without it found
        /// gathers any passing test. Example: with Criteria 9 (issuer and key algorithm), a
        /// certificate whose issuer agrees but whose key algorithm differs matches when bit 2 is
        /// clear and is skipped when it is set.
        /// </summary>
        protected internal virtual int FindNext(TElCustomCertStorage Storage)
        {
            bool Result = false;
            SBUtils.__Global.CheckLicenseKey();
            // Resume point: the certificate after the one examined last.
            int i = FLastIndex + 1;
            int fwResult = (-1);

            bool found;

            SBX509.TElX509Certificate cert;

            int mainRes;

            while (i < Storage.Count)
            {
                // The cursor moves before the tests, so after a match it rests on the matched
                // certificate and the next call starts right after it. If the scan runs off the
                // end, it stays on the last index and later calls return -1 until Criteria is set
                // again or the storage grows.
                FLastIndex = i;
                cert = Storage[i];
                found = false;
                // The index is kept here because i is advanced before the tests, which lets each
                // continue move straight to the next certificate.
                mainRes = i;
                i++;
                // Issuer test: Options bit 4 compares the names as strings and bit 1 picks strict
                // comparison; the four combinations map to the four SBRDN functions.
                if ((1 & FCriteria) == 1)
                {
                    if ((4 & FOptions) == 4)
                    {
                        if ((1 & FOptions) == 1)
                        {
                            Result = SBRDN.__Global
                                .CompareRDNAsStrings(FIssuerRDN, cert.IssuerRDN);
                        }
                        else
                        {
                            Result = SBRDN.__Global
                                .NonstrictCompareRDNAsStrings(FIssuerRDN, cert.IssuerRDN);
                        }
                    }
                    else
                    {
                        if ((1 & FOptions) == 1)
                        {
                            Result = SBRDN.__Global
                                 .CompareRDN(FIssuerRDN, cert.IssuerRDN);
                        }
                        else
                        {
                            Result = SBRDN.__Global
                                .NonstrictCompareRDN(FIssuerRDN, cert.IssuerRDN);
                        }
                    }

                    // With bit 2 set, one failed test rejects the certificate and the remaining
                    // tests are skipped.
                    if ((Result == false) && ((2 & FOptions) == 2))
                    {
                        continue;
                    }
                    // Without bit 2, one passing test marks the certificate found even if other
                    // enabled tests fail.
                    found = (found | Result == true);
                }

                // Subject test: the same option bits as the issuer test, applied to the subject
                // name.
                if ((2 & FCriteria) == 2)
                {
                    // check CS criteria
                    if ((4 & FOptions) == 4)
                    {
                        if ((1 & FOptions) == 1)
                        {
                            Result = SBRDN.__Global
                                .CompareRDNAsStrings(FSubjectRDN, cert.SubjectRDN);
                        }
                        else
                        {
                            Result = SBRDN.__Global
                                .NonstrictCompareRDNAsStrings(FSubjectRDN, cert.SubjectRDN);
                        }
                    }
                    else
                    {
                        if ((1 & FOptions) == 1)
                        {
                            Result = SBRDN.__Global
                                .CompareRDN(FSubjectRDN, cert.SubjectRDN);
                        }
                        else
                        {
                            Result = SBRDN.__Global
                                .NonstrictCompareRDN(FSubjectRDN, cert.SubjectRDN);
                        }
                    }

                    if ((Result == false) && ((2 & FOptions) == 2))
                    {
                        continue;
                    }
                    found = (found | Result == true);

                }

                if ((4 & FCriteria) == 4)
                {
                    // check DT criteria 
                    switch (FDateLookupOptions)
                    {
                        // Mode 1: the certificate expires no later than the window start.
                        case 1:
                            Result = (cert.ValidFrom <= FValidFrom)
                                && (cert.ValidTo <= FValidFrom);
                            break;
                        // Mode 5: starts no later than the window start and ends no later than the
                        // window end.
                        case 5:
                            Result = (cert.ValidFrom <= FValidFrom)
                                && (cert.ValidTo <= FValidTo);
                            break;
                        // Mode 7: the certificate covers the whole window.
                        case 7:
                            Result = (cert.ValidFrom <= FValidFrom)
                                && (cert.ValidTo >= FValidTo);
                            break;
                        // Mode 6: starts no earlier than the window start and ends no earlier than
                        // the window end.
                        case 6:
                            Result = (cert.ValidFrom >= FValidFrom)
                                && (cert.ValidTo >= FValidTo);
                            break;
                        case 4:
                            // Mode 4: the certificate lies inside the window. With a window from
                            // day 10 to day 20, a certificate valid from day 12 to day 18 passes
                            // here but fails mode 7, because 12 <= 10 is false.
                            Result = (cert.ValidFrom >= FValidFrom)
                                && (cert.ValidTo <= FValidTo);
                            break;
                        case 3:
                            // Mode 3: the certificate and the window do not overlap; one valid
                            // from day 1 to day 9 passes against a day 10 to 20 window, since 9 <=
                            // 10.
                            Result = ((cert.ValidTo <= FValidFrom)) || ((cert.ValidFrom >= FValidTo));
                            break;
                        case 2:
                            // Mode 2: the certificate starts no earlier than the window end.
                            Result = (cert.ValidFrom >= FValidTo)
                                && (cert.ValidTo >= FValidTo);
                            break;
                        default:
                            // Mode 0 lands here too, so a freshly created lookup with bit 4 of
                            // Criteria and Options bit 2 clear matches the first certificate it
                            // scans.
                            Result = true;
                            break;
                    }

                    if (false == Result && ((2 & FOptions) == 2))
                    {
                        continue;
                    }
                    found = found | false != Result;
                }

                // Key algorithm test: plain equality of algorithm codes; the signature algorithm
                // test below works the same way.
                if ((8 & FCriteria) == 8)
                {
                    // check PU criteria
                    Result = (cert.PublicKeyAlgorithm == FPublicKeyAlgorithm);

                    if ((Result == false) && ((2 & FOptions) == 2))
                    {
                        continue;
                    }
                    found = found | Result == true;
                }

                if ((16 & FCriteria) == 16)
                {
                    // check SA criteria 
                    Result = (cert.SignatureAlgorithm == FSignatureAlgorithm);

                    if ((Result == false) && ((2 & FOptions) == 2))
                    {
                        continue;
                    }
                    found = found | Result == true;
                }

                if ((32 & FCriteria) == 32)
                {
                    // check PK criteria
                    switch (FKeySizeLookupOption)
                    {
                        // Smaller compares with the minimum and Greater with the maximum. With Min
                        // 1024 and Max 4096, a key of size 2048 fails both and passes only
                        // Between, while a key of size 1024 passes Smaller and Between.
                        case TSBKeySizeLookupOption.ksloSmaller:
                            Result = (cert.GetPublicKeySize() <= FPublicKeySizeMin);
                            break;
                        case TSBKeySizeLookupOption.ksloGreater:
                            Result = (cert.GetPublicKeySize() >= FPublicKeySizeMax);
                            break;
                        case TSBKeySizeLookupOption.ksloBetween:
                            Result = (cert.GetPublicKeySize() <= FPublicKeySizeMax)
                                && (cert.GetPublicKeySize() >= FPublicKeySizeMin);
                            break;
                        default:
                            // An unhandled lookup option fails the key size test.
                            Result = false;
                            break;
                    }

                    if ((Result == false) && ((2 & FOptions) == 2))
                    {
                        continue;
                    }
                    found = found | Result == true;
                }

                // Authority key identifier test: bit 1 of Included must show the extension, and
                // the && keeps the identifier unread when it is absent.
                if ((64 & FCriteria) == 64)
                {
                    // check AKI criteria
                    Result = ((1 & cert.Extensions.Included) == 1) && SBUtils.__Global.CompareContent(FAuthorityKeyIdentifier, cert.Extensions.AuthorityKeyIdentifier.KeyIdentifier);

                    if ((Result == false) && ((2 & FOptions) == 2))
                    {
                        continue;
                    }
                    found = found | Result == true;
                }

                // Subject key identifier test: the same pattern, gated on bit 2 of Included.
                if ((128 & FCriteria) == 128)
                {
                    // check SKI criteria
                    Result = ((2 & cert.Extensions.Included) == 2) && SBUtils.__Global.CompareContent(FSubjectKeyIdentifier, cert.Extensions.SubjectKeyIdentifier.KeyIdentifier);

                    if ((Result == false) && ((2 & FOptions) == 2))
                    {
                        continue;
                    }
                    found = found | Result == true;
                }

                // Bit 1 of FKeyUsageLookupOptions requires every usage bit requested in FKeyUsage
                // to be set in the certificate. The other branch mixes && and
                // ||, and by C# precedence only the first term is tied to the extension-present
                // check.
                if ((256 & FCriteria) == 256)
                {
                    // check KU criteria 
                    if ((1 & FKeyUsageLookupOptions) == 1)
                    {
                        // Each requested bit must be matched by the certificate. FKeyUsage 5 needs
                        // both digital signature and key encipherment, and FKeyUsage 0 passes any
                        // certificate that carries the extension.
                        Result = ((4 & cert.Extensions.Included) == 4)
                            && (((1 & FKeyUsage) != 1)
                            || cert.Extensions.KeyUsage.DigitalSignature)
                            && (((2 & FKeyUsage) != 2)
                            || cert.Extensions.KeyUsage.NonRepudiation)
                            && (((4 & FKeyUsage) != 4)
                            || cert.Extensions.KeyUsage.KeyEncipherment)
                            && (((8 & FKeyUsage) != 8)
                            || cert.Extensions.KeyUsage.DataEncipherment)
                            && (((16 & FKeyUsage) != 16)
                            || cert.Extensions.KeyUsage.KeyAgreement)
                            && (((32 & FKeyUsage) != 32)
                            || cert.Extensions.KeyUsage.KeyCertSign)
                            && (((64 & FKeyUsage) != 64)
                            || cert.Extensions.KeyUsage.CRLSign)
                            && (((128 & FKeyUsage) != 128)
                            || cert.Extensions.KeyUsage.EncipherOnly)
                            && (((256 & FKeyUsage) != 256)
                            || cert.Extensions.KeyUsage.DecipherOnly);
                    }
                    else
                    {
                        // When the extension is present, FKeyUsage 5 matches a certificate that
                        // has either digital signature or key encipherment; FKeyUsage 0 makes
                        // every term false, so the test fails.
                        Result = ((4 & cert.Extensions.Included) == 4)
                            && ((1 & FKeyUsage) == 1)
                            && cert.Extensions.KeyUsage.DigitalSignature
                            || ((2 & FKeyUsage) == 2)
                            && cert.Extensions.KeyUsage.NonRepudiation
                            || ((4 & FKeyUsage) == 4)
                            && cert.Extensions.KeyUsage.KeyEncipherment
                            || ((8 & FKeyUsage) == 8)
                            && cert.Extensions.KeyUsage.DataEncipherment
                            || ((16 & FKeyUsage) == 16)
                            && cert.Extensions.KeyUsage.KeyAgreement
                            || ((32 & FKeyUsage) == 32)
                            && cert.Extensions.KeyUsage.KeyCertSign
                            || ((64 & FKeyUsage) == 64)
                            && cert.Extensions.KeyUsage.CRLSign
                            || ((128 & FKeyUsage) == 128)
                            && cert.Extensions.KeyUsage.EncipherOnly
                            || ((256 & FKeyUsage) == 256)
                            && cert.Extensions.KeyUsage.DecipherOnly;

                    }

                    if ((Result == false) && ((2 & FOptions) == 2))
                    {
                        continue;
                    }
                    found = found | Result == true;
                }

                // Email test: the subject's email attributes are checked first, then the subject
                // alternative name.
                if ((512 & FCriteria) == 512)
                {
                    Result = false;

                    TElByteArrayList emails;

                    // Receives every subject attribute value stored under the email OID.
                    emails = new TElByteArrayList();
                    cert.SubjectRDN.GetValuesByOID(SBConstants.__Global.SB_CERT_OID_EMAIL, emails);
                    // compare email addresses
                    int count1 = emails.Count - 1;
                    int i1 = 0;
                    // The count-minus-one guard with a do-while runs the body once for each index
                    // from 0 to Count - 1 and skips it when the list is empty.
                    if (i1 <= count1)
                    {
                        count1++;
                        do
                        {
                            int count2 = FEmailAddresses.Count - 1;
                            int j2 = 0;
                            if (j2 <= count2)
                            {
                                count2++;
                                do
                                {
                                    // Compares the bytes of the requested address with the
                                    // attribute value. The break leaves only the inner loop, so
                                    // the outer loop keeps running, but Result stays true.
                                    if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(FEmailAddresses[j2]), emails[i1]))
                                    {
                                        Result = true;
                                        break;
                                    }

                                    j2++;
                                } while (j2 != count2);

                            }
                            i1++;
                        } while (i1 != count1);

                    }
                    // compare SAN 
                    if (!Result && (64 == (64 & cert.Extensions.Included)))
                    {
                        // Reached only when the subject attributes gave no match and bit 64 of
                        // Included marks the subject alternative name extension.
                        int count01 = cert.Extensions.SubjectAlternativeName.Content.Count - 1;
                        int i01 = 0;
                        if (i01 <= count01)
                        {
                            count01++;
                            do
                            {
                                // Entries with a null or empty RFC 822 name are skipped.
                                if ((cert.Extensions.SubjectAlternativeName.Content[i01]
                                    .RFC822Name ?? "").Length > 0)
                                {
                                    int count02 = FEmailAddresses.Count - 1;
                                    int j02 = 0;
                                    if (j02 <= count02)
                                    {
                                        count02++;
                                        do
                                        {
                                            // A CompareStr result of 0 counts as a match.
                                            if (SBUtils.__Global.CompareStr(cert.Extensions.SubjectAlternativeName
                                                .Content[i01]
                                                .RFC822Name, FEmailAddresses[j02]) == 0)
                                            {
                                                Result = true;
                                                break;
                                            }

                                            j02++;
                                        } while (j02 != count02);

                                    }

                                    // Leaves the outer loop on the first match.
                                    if (Result)
                                        break;
                                }
                                i01++;
                            } while (i01 != count01);

                        }

                    }


                    if ((Result == false) && ((2 & FOptions) == 2))
                    {
                        continue;
                    }
                    found = found | Result == true;
                }

                // Serial number test, delegated entirely to SerialNumberCorresponds.
                if ((1024 & FCriteria) == 1024)
                {
                    // check SN criteria
                    Result = SBX509.__Global.SerialNumberCorresponds(cert, FSerialNumber);

                    if ((Result == false) && ((2 & FOptions) == 2))
                    {
                        continue;
                    }
                    found = found | Result == true;
                }

                // Public key hash test: the key blob is digested with FPublicKeyHashAlgorithm and
                // compared with FPublicKeyHash.
                if ((2048 & FCriteria) == 2048)
                {
                    // check PKH criteria
                    byte[] buff;

                    buff = SBUtils.__Global.EmptyArray();

                    try
                    {
                        TElHashFunction hashFunc;

                        hashFunc = new TElHashFunction(FPublicKeyHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);

                        try
                        {
                            int i1 = 0;

                            // The first call, made with an empty buffer, reports the blob size in
                            // i1; the buffer is then sized and the second call fills it.
                            cert.GetPublicKeyBlob(ref buff, ref i1);
                            SBUtils.__Global.SetLength(ref buff, i1);
                            cert.GetPublicKeyBlob(ref buff, ref i1);
                            hashFunc.Update(buff, 0, i1);
                            // buff now holds the digest, not the blob.
                            buff = hashFunc.Finish();
                        }
                        finally
                        {
                            // FreeAndNil takes an object by ref, so the hash function goes through
                            // an object-typed temporary and is cast back.
                            object tv1;

                            tv1 = hashFunc;
                            SBUtils.__Global.FreeAndNil(ref tv1);
                            hashFunc = (TElHashFunction)tv1;
                        }
                    }
                    catch (System.Exception E)
                    {
                        // If the handler returns false, the exception is swallowed and buff keeps
                        // whatever it last held, which is what the comparison below sees.
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                            throw;
                    }

                    Result = SBUtils.__Global.CompareContent(buff, FPublicKeyHash);

                    if ((Result == false) && ((2 & FOptions) == 2))
                    {
                        continue;
                    }
                    found = found | Result == true;
                }

                // Certificate hash test: the same pattern, applied to the certificate as written
                // by SaveToBuffer and digested with FCertificateHashAlgorithm.
                if ((4096 & FCriteria) == 4096)
                {
                    // check CH criteria
                    byte[] buff;

                    buff = SBUtils.__Global.EmptyArray();

                    try
                    {
                        TElHashFunction hashFunc;

                        hashFunc = new TElHashFunction(FCertificateHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);

                        try
                        {
                            int bLen = 0;

                            // As with the key blob, the first call yields the size in bLen and the
                            // second fills the sized buffer.
                            cert.SaveToBuffer(ref buff, ref bLen);
                            SBUtils.__Global.SetLength(ref buff, bLen);
                            cert.SaveToBuffer(ref buff, ref bLen);
                            hashFunc.Update(buff, 0, bLen);
                            buff = hashFunc.Finish();
                        }
                        finally
                        {
                            object tv1;

                            tv1 = hashFunc;
                            SBUtils.__Global.FreeAndNil(ref tv1);
                            hashFunc = (TElHashFunction)tv1;
                        }
                    }
                    catch (System.Exception E)
                    {
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                            throw;
                    }

                    Result = SBUtils.__Global.CompareContent(buff, FCertificateHash);

                    if ((Result == false) && ((2 & FOptions) == 2))
                    {
                        continue;
                    }
                    found = found | Result == true;

                }

                // found is set only by a passing test, so a certificate with no enabled test, or
                // with none passing, is never returned.
                if (found)
                {
                    fwResult = mainRes;
                    break;
                }
            }
            return fwResult;
        }

        /// <summary>
        /// Resetting the cursor here makes the next FindNext start again from index 0.
        /// </summary>
        protected internal void SetCriteria(int Value)
        {
            FCriteria = Value;
            FLastIndex = (-1);
        }

        protected internal void SetAuthorityKeyIdentifier(byte[] V)
        {
            FAuthorityKeyIdentifier = SBUtils.__Global.CloneArray(V);
        }

        protected internal void SetSubjectKeyIdentifier(byte[] V)
        {
            FSubjectKeyIdentifier = SBUtils.__Global.CloneArray(V);
        }

        protected internal void SetSerialNumber(byte[] V)
        {
            FSerialNumber = SBUtils.__Global.CloneArray(V);
        }

        protected internal void SetPublicKeyHash(byte[] V)
        {
            FPublicKeyHash = SBUtils.__Global.CloneArray(V);
        }

        protected internal void SetCertificateHash(byte[] V)
        {
            FCertificateHash = SBUtils.__Global.CloneArray(V);
        }

        /// <summary>
        /// AOwner is not used. The cursor starts at -1, the owned name and email objects are
        /// created, and the public key hash algorithm is preset. Every other field keeps its zero
        /// value, so Criteria starts empty.
        /// </summary>
        public TElCertificateLookup(System.ComponentModel.Component AOwner) :
            base()
        {
            FLastIndex = (-1);
            FIssuerRDN = new TElRelativeDistinguishedName();
            FSubjectRDN = new TElRelativeDistinguishedName();
            FEmailAddresses = new TElStringList();
            FPublicKeyHashAlgorithm = 28929;
        }

        public TElCertificateLookup() : this(null)
        {
        }

        /// <summary>
        /// Each owned object passes through an object-typed temporary because FreeAndNil takes
        /// object by ref; base.Destroy runs last.
        /// </summary>
        public override void Destroy()
        {
            object tv0;

            tv0 = FIssuerRDN;
            SBUtils.__Global.FreeAndNil(ref tv0);
            FIssuerRDN = (TElRelativeDistinguishedName)tv0;
            tv0 = FSubjectRDN;
            SBUtils.__Global.FreeAndNil(ref tv0);
            FSubjectRDN = (TElRelativeDistinguishedName)tv0;
            tv0 = FEmailAddresses;
            SBUtils.__Global.FreeAndNil(ref tv0);
            FEmailAddresses = (TElStringList)tv0;

            base.Destroy();
        }

        public byte[] AuthorityKeyIdentifier
        {
            get
            {
                return FAuthorityKeyIdentifier;
            }
            set
            {
                SetAuthorityKeyIdentifier(value);
            }

        }

        public byte[] SubjectKeyIdentifier
        {
            get
            {
                return FSubjectKeyIdentifier;
            }

            set
            {
                SetSubjectKeyIdentifier(value);
            }
        }

        public byte[] SerialNumber
        {
            get
            {
                return FSerialNumber;
            }

            set
            {
                SetSerialNumber(value);
            }
        }

        public byte[] PublicKeyHash
        {
            get
            {
                return FPublicKeyHash;
            }
            set
            {
                SetPublicKeyHash(value);
            }

        }

        public byte[] CertificateHash
        {
            get
            {
                return FCertificateHash;
            }
            set
            {
                SetCertificateHash(value);
            }

        }

        /// <summary>
        /// Assigning Criteria goes through SetCriteria and restarts the search.
        /// </summary>
        public int Criteria
        {
            get
            {
                return FCriteria;
            }
            set
            {
                SetCriteria(value);
            }

        }


        /// <summary>
        /// Unlike Criteria, changing Options does not move the search cursor.
        /// </summary>
        public short Options
        {
            get
            {
                return FOptions;
            }
            set
            {
                FOptions = value;
            }

        }

        /// <summary>
        /// Has no setter: callers fill this owned name object in place, and Destroy frees it.
        /// </summary>
        public TElRelativeDistinguishedName IssuerRDN
        {
            get
            {
                return FIssuerRDN;
            }
        }

        /// <summary>
        /// Same as IssuerRDN, for the subject name compared by Criteria bit 2.
        /// </summary>
        public TElRelativeDistinguishedName SubjectRDN
        {
            get
            {
                return FSubjectRDN;
            }
        }

        public System.DateTime ValidFrom
        {
            get
            {
                return FValidFrom;
            }
            set
            {
                FValidFrom = value;
            }
        }

        public System.DateTime ValidTo
        {
            get
            {
                return FValidTo;
            }
            set
            {
                FValidTo = value;
            }

        }

        public int PublicKeyAlgorithm
        {
            get
            {
                return FPublicKeyAlgorithm;
            }
            set
            {
                FPublicKeyAlgorithm = value;
            }

        }

        public int SignatureAlgorithm
        {
            get
            {
                return FSignatureAlgorithm;
            }
            set
            {
                FSignatureAlgorithm = value;
            }

        }

        public int PublicKeySizeMin
        {
            get
            {
                return FPublicKeySizeMin;
            }
            set
            {
                FPublicKeySizeMin = value;
            }

        }

        public int PublicKeySizeMax
        {
            get
            {
                return FPublicKeySizeMax;
            }
            set
            {
                FPublicKeySizeMax = value;
            }
        }

        public int KeyUsage
        {
            get
            {
                return FKeyUsage;
            }
            set
            {
                FKeyUsage = value;
            }

        }

        /// <summary>
        /// Has no setter: callers add addresses to this owned list, which Destroy frees.
        /// </summary>
        public TElStringList EmailAddresses
        {
            get
            {
                return FEmailAddresses;
            }
        }

        public int PublicKeyHashAlgorithm
        {
            get
            {
                return FPublicKeyHashAlgorithm;
            }
            set
            {
                FPublicKeyHashAlgorithm = value;
            }
        }

        public int CertificateHashAlgorithm
        {
            get
            {
                return FCertificateHashAlgorithm;
            }
            set
            {
                FCertificateHashAlgorithm = value;
            }

        }

        public short DateLookupOptions
        {
            get
            {
                return FDateLookupOptions;
            }
            set
            {
                FDateLookupOptions = value;
            }
        }

        public TSBKeySizeLookupOption KeySizeLookupOption
        {
            get
            {
                return FKeySizeLookupOption;
            }
            set
            {
                FKeySizeLookupOption = value;
            }
        }

        public short KeyUsageLookupOptions
        {
            get
            {
                return FKeyUsageLookupOptions;
            }
            set
            {
                FKeyUsageLookupOptions = value;
            }
        }
    }
}
