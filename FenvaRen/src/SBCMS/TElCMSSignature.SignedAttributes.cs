/*
 * Builds the signer's authenticated attributes and finds the signer's certificate for a CMS
 * signature. Both Insert overloads append one attribute to FPKCS7Signer.AuthenticatedAttributes
 * and report its index through OldCount. ApplyCommonSignedAttributes uses Insert to add a
 * content-type attribute. LocateCertificate searches a certificate storage by the issuer
 * identification already held in FPKCS7Signer.Issuer, so that identification must be set before it
 * is called.
 */
using SBUtils;
using SBTypes;
using SBASN1;
using SBASN1Tree;
using SBPKCS7;
using SBCryptoProv;
using SBHashFunction;
using SBCustomCrypto;
using SBRSA;
using SBX509;
using SBConstants;
using SBPEM;
using SBCustomCertStorage;
using SBPKCS12;

using static SBUtils.__Global;
using static SBASN1.__Global;
using static SBConstants.__Global;
using static SBPKCS7.__Global;

namespace SBCMS {
    public partial class TElCMSSignature
    {
        /// <summary>
        /// Appends one attribute with a single value at the end of the signer's authenticated
        /// attributes. OldCount receives the count before the append, which is also the new
        /// attribute's index: with 3 attributes present it becomes 3, and the count becomes 4.
        /// </summary>
        private void Insert(byte[] OID, byte[] Value, ref int OldCount)
        {
            OldCount = FPKCS7Signer.AuthenticatedAttributes.Count;

            // Raising Count creates the empty slot first; the OID and its value are then written
            // into that slot by index.
            FPKCS7Signer.AuthenticatedAttributes.Count = OldCount + 1;
            FPKCS7Signer.AuthenticatedAttributes[OldCount] = OID;
            FPKCS7Signer.AuthenticatedAttributes.get_Values(OldCount).Add(Value);
        }

        /// <summary>
        /// Same append as the single-value overload, but copies every entry of Values into the new
        /// attribute in order; an empty list leaves the attribute with no values.
        /// </summary>
        private void Insert(byte[] OID, TElByteArrayList Values, ref int OldCount)
        {
            OldCount = FPKCS7Signer.AuthenticatedAttributes.Count;

            FPKCS7Signer.AuthenticatedAttributes.Count = OldCount + 1;
            FPKCS7Signer.AuthenticatedAttributes[OldCount] = OID;
            int i;
            for (i = 0; i <= (Values.Count - 1); i++)
            {
                FPKCS7Signer.AuthenticatedAttributes.get_Values(OldCount).Add(Values[i]);
            }
        }

        private void ApplyCommonSignedAttributes(ref int OldCount)
        {
            // The content-type attribute is added only when bit value 4 is set in SigningOptions.
            if ((4 & SigningOptions) == 4)
            {
                byte[] _FContentType = FContentType;
                // A null or empty FContentType falls back to the PKCS#7 data OID, so the attribute
                // never carries an empty OID.
                if (((_FContentType != null) ? _FContentType.Length : 0) > 0)
                {
                    Insert(SB_OID_CONTENT_TYPE, WriteOID(FContentType), ref OldCount);
                }
                else
                {
                    Insert(SB_OID_CONTENT_TYPE, WriteOID(SBConstants.__Global.SB_OID_PKCS7_DATA), ref OldCount);
                }
            }
        }

        /// <summary>
        /// Returns the first certificate in St that matches how FPKCS7Signer.Issuer identifies the
        /// signer, or null when St is null or nothing matches.
        /// </summary>
        private TElX509Certificate LocateCertificate(TElCustomCertStorage St)
        {
            TElX509Certificate result = null;
            if (St == null)
            {
                return result;
            }

            TElCertificateLookup Lkup = new TElCertificateLookup(null);
            try
            {
                Lkup.Options = 2;

                // Bit value 1024 of FSigningOptions adds flag 4 to the lookup options on top of
                // the base value 2.
                if ((1024 & FSigningOptions) == 1024)
                {
                    Lkup.Options = (short)(Lkup.Options | 4);
                }

                // Issuer-and-serial signers are searched by issuer name plus serial number; any
                // other issuer type is searched by subject key identifier.
                if (FPKCS7Signer.Issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
                {
                    Lkup.IssuerRDN.Assign(FPKCS7Signer.Issuer.Issuer);
                    Lkup.SerialNumber = FPKCS7Signer.Issuer.SerialNumber;
                    Lkup.Criteria = 1025;
                }
                else
                {
                    Lkup.Criteria = 128;
                    Lkup.SubjectKeyIdentifier = FPKCS7Signer.Issuer.SubjectKeyIdentifier;
                }

                int idx = St.FindFirst(Lkup);

                if (idx >= 0)
                {
                    result = St[idx];
                }
            }
            finally
            {
                // The lookup object is freed even when the search throws.
                object TempObject_ = Lkup;
                FreeAndNil(ref TempObject_);
                Lkup = (TElCertificateLookup)TempObject_;
            }
            return result;
        }
    }
}
