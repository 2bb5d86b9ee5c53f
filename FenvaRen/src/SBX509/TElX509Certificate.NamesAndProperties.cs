/*
 * Encodes the issuer and subject distinguished names as DER bytes and parses name sequences into
 * relative-distinguished-name lists. It also installs public key material, converts certificates
 * to and from .NET X509Certificate2 objects and Windows certificate contexts, shows the Windows
 * certificate dialog, and exposes the certificate's fields as properties. Each name writer has two
 * sources: a non-empty IssuerRDN or SubjectRDN list is written entry by entry, and otherwise a
 * separate set of issuer or subject fields is written in a fixed order, with UseUTF8 choosing the
 * string type. PreparseName fills a given RDN list from a parsed ASN.1 tree and records for each
 * value which SET it came from. The CertHandle context links the conversion methods and View:
 * FromX509Certificate2 stores a duplicated context, ToX509Certificate2 prefers an existing one,
 * and View builds a temporary one when none is set.
 */
using SBUtils;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// The base unit for X.509 certificates.
/// </summary>
namespace SBX509
{
    /// <summary>
    /// This class implements an X.509 certificate.
    /// </summary>
    public partial class TElX509Certificate : TSBControlBase
    {
        /// <summary>
        /// This function writes Subject DN to a buffer.
        /// </summary>
        public virtual byte[] WriteSubject()
        {
            // Builds the subject Name as a DER SEQUENCE of SETs, each SET holding one SEQUENCE of
            // attribute OID and value. When SubjectRDN has entries, only they are written and the
            // separate subject fields are ignored. Otherwise each non-empty subject field adds one
            // SET, in the fixed order country, state or province, locality, organization, unit,
            // common name, email. For example, with only Country and CommonName filled, the result
            // holds two SETs with country first.
            TElX509Certificate cert = this;

            // w holds the OID and value of the current attribute, and rdns holds the single
            // SEQUENCE placed in each SET. Both are reused for every attribute, which is possible
            // because each attribute's SET is encoded into result before w and rdns are
            // overwritten.
            byte[][] w = null;
            byte[][] result = null;
            byte[][] rdns = null;

            // w needs two slots, OID then value. rdns needs one, since each SET gets exactly one
            // attribute here. result starts empty and grows one slot per emitted attribute.
            SBUtils.__Global.SetLength(ref w, 2);
            SBUtils.__Global.SetLength(ref rdns, 1);
            SBUtils.__Global.SetLength(ref result, 0);

            // subject country
            if (FSubjectRDN.Count == 0)
            {
                // An empty RDN list means the name comes from the subject fields. A null or
                // zero-length field is skipped, so only filled fields are emitted.
                if ((FNewSubject.Country != null ? FNewSubject.Country.Length : 0) > 0)
                {
                    w[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0006"));
                    // UseUTF8 selects UTF8String and otherwise PrintableString. PrintableString
                    // allows only a restricted ASN.1 character set, so values outside it need
                    // UseUTF8 turned on.
                    if (cert.UseUTF8)
                        w[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.Country);
                    else
                        w[1] = SBASN1.__Global.WritePrintableString(FNewSubject.Country);
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    // Appends by growing result by one slot. count is the current length, so with
                    // two SETs already present the new one lands at index 2 and the length becomes
                    // 3.
                    var current = result;
                    int count = (current != null ? current.Length : 0);
                    int i = count;
                    SBUtils.__Global.SetLength(ref result, i + 1);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // if name is not empty
                // subject stateOrProvince
                if ((FNewSubject.StateOrProvince != null ? FNewSubject.StateOrProvince.Length : 0) > 0)
                {
                    w[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0008"));
                    if (cert.UseUTF8)
                        w[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.StateOrProvince);
                    else
                        w[1] = SBASN1.__Global.WritePrintableString(FNewSubject.StateOrProvince);
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    var current = result;
                    int count = (current != null ? current.Length : 0);
                    int i = count;
                    SBUtils.__Global.SetLength(ref result, i + 1);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // if name is not empty
                // subject locality
                if ((FNewSubject.Locality != null ? FNewSubject.Locality.Length : 0) > 0)
                {
                    w[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0007"));
                    if (cert.UseUTF8)
                        w[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.Locality);
                    else
                        w[1] = SBASN1.__Global.WritePrintableString(FNewSubject.Locality);
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    var current = result;
                    int count = (current != null ? current.Length : 0);
                    int i = count;
                    SBUtils.__Global.SetLength(ref result, i + 1);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // if name is not empty                                        
                // subject organization
                if ((FNewSubject.Organization != null ? FNewSubject.Organization.Length : 0) > 0)
                {
                    w[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u000A"));
                    if (cert.UseUTF8)
                        w[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.Organization);
                    else
                        w[1] = SBASN1.__Global.WritePrintableString(FNewSubject.Organization);
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    var current = result;
                    int count = (current != null ? current.Length : 0);
                    int i = count;
                    SBUtils.__Global.SetLength(ref result, i + 1);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // if name is not empty
                // subject organizationUnit
                if ((FNewSubject.OrganizationUnit != null ? FNewSubject.OrganizationUnit.Length : 0) > 0)
                {
                    w[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u000B"));
                    if (cert.UseUTF8)
                        w[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.OrganizationUnit);
                    else
                        w[1] = SBASN1.__Global.WritePrintableString(FNewSubject.OrganizationUnit);
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    var current = result;
                    int count = (current != null ? current.Length : 0);
                    int i = count;
                    SBUtils.__Global.SetLength(ref result, i + 1);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // if name is not empty
                // subject commonName
                if ((FNewSubject.CommonName != null ? FNewSubject.CommonName.Length : 0) > 0)
                {
                    // Common name and email use named OID constants, while the attributes above
                    // pass literal OID bytes. All of them go through WriteOID in the same way.
                    w[0] = SBASN1.__Global.WriteOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
                    if (cert.UseUTF8)
                        w[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.CommonName);
                    else
                        w[1] = SBASN1.__Global.WritePrintableString(FNewSubject.CommonName);
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    var current = result;
                    int count = (current != null ? current.Length : 0);
                    int i = count;
                    SBUtils.__Global.SetLength(ref result, i + 1);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // if name is not empty
                // subject email
                if ((FNewSubject.EMailAddress != null ? FNewSubject.EMailAddress.Length : 0) > 0)
                {
                    w[0] = SBASN1.__Global.WriteOID(SBConstants.__Global.SB_CERT_OID_EMAIL);
                    // Email is always written as IA5String, whatever UseUTF8 says.
                    w[1] = SBASN1.__Global.WriteIA5String(FNewSubject.EMailAddress);
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    var current = result;
                    int count = (current != null ? current.Length : 0);
                    int i = count;
                    SBUtils.__Global.SetLength(ref result, i + 1);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // if name is not empty
                // Reached with an empty result only when every subject field was null or empty.
                // Encoding a Name with no attributes is refused with error 20491.
                if (result == null || result.Length == 0)
                {
                    throw new SBX509Ext.EElCertificateError(20491, "Subject fields are empty");
                }
            } // if empty subject
            else // other subject RDN
            {
                // In this branch result is sized up front to the RDN entry count and filled by
                // index, one SET per entry in list order. Empty values are not skipped here,
                // unlike in the field branch.
                SBUtils.__Global.SetLength(ref result, FSubjectRDN.Count);

                int last = FSubjectRDN.Count - 1;
                for (int i = 0; i <= last; i++)
                {
                    w[0] = SBASN1.__Global.WriteOID(FSubjectRDN.get_OIDs(i));

                    // A tag of 0 means no explicit string type is stored, so the type is chosen
                    // here: IA5String for the email OID, otherwise UTF8String or PrintableString
                    // by UseUTF8. Any other tag is written as a primitive with that tag and the
                    // stored value. PreparseName records the source tag for primitive values, so a
                    // parsed name is written back with the same tag.
                    if (FSubjectRDN.get_Tags(i) == 0)
                    {
                        if (SBUtils.__Global.CompareContent(FSubjectRDN.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_EMAIL))
                        {
                            w[1] = SBASN1.__Global.WriteIA5String(FSubjectRDN[i]);
                        }
                        else
                        {
                            if (cert.UseUTF8)
                                w[1] = SBASN1.__Global.WriteUTF8String(FSubjectRDN[i]);
                            else
                                w[1] = SBASN1.__Global.WritePrintableString(FSubjectRDN[i]);
                        }
                    } // if PrintableString
                    else
                        w[1] = SBASN1.__Global.WritePrimitive(FSubjectRDN.get_Tags(i), FSubjectRDN[i]);

                    // rdns[0] gets the SEQUENCE of OID and value, and WriteSet wraps it alone, so
                    // every entry becomes a single-valued RDN in this output.
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // new subject RDN has been set
                
            } // other subject RDN


            // Wraps all SETs in the outer SEQUENCE. The field branch has already thrown if it
            // produced no SET, and the RDN branch always has at least one entry, so this never
            // encodes an empty name.
            return SBASN1.__Global.WriteArraySequence(result);
        } // WriteSubject

        /// <summary>
        /// This function writes Issuer DN to a buffer.
        /// </summary>
        public virtual byte[] WriteIssuer()
        {
            // Mirrors WriteSubject for the issuer. A non-empty IssuerRDN list is written entry by
            // entry; otherwise the issuer fields are written in the same fixed order. An all-empty
            // field set raises error 20490 instead of 20491. Each method repeats the same
            // per-attribute steps, so a change to the encoding rules has to be made in both.
            TElX509Certificate cert = this;

            byte[][] w = null;
            byte[][] result = null;
            byte[][] rdns = null;

            SBUtils.__Global.SetLength(ref w, 2);
            SBUtils.__Global.SetLength(ref rdns, 1);
            SBUtils.__Global.SetLength(ref result, 0);

            // issuer country
            if (FIssuerRDN.Count == 0)
            {
                // Each filled issuer field becomes one SET. Null and zero-length strings are
                // skipped.
                if ((FNewIssuer.Country != null ? FNewIssuer.Country.Length : 0) > 0)
                {
                    w[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0006"));
                    if (cert.UseUTF8)
                        w[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.Country);
                    else
                        w[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.Country);
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    // Same append pattern as the subject writer: the new SET goes at the old
                    // length, so the first filled field lands at index 0 and each later one
                    // follows it.
                    var current = result;
                    int count = (current != null ? current.Length : 0);
                    int i = count;
                    SBUtils.__Global.SetLength(ref result, i + 1);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // if name is not empty
                // issuer stateOrProvince
                if ((FNewIssuer.StateOrProvince != null ? FNewIssuer.StateOrProvince.Length : 0) > 0)
                {
                    w[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0008"));
                    if (cert.UseUTF8)
                        w[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.StateOrProvince);
                    else
                        w[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.StateOrProvince);
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    var current = result;
                    int count = (current != null ? current.Length : 0);
                    int i = count;
                    SBUtils.__Global.SetLength(ref result, i + 1);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // if name is not empty
                // issuer locality
                if ((FNewIssuer.Locality != null ? FNewIssuer.Locality.Length : 0) > 0)
                {
                    w[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0007"));
                    if (cert.UseUTF8)
                        w[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.Locality);
                    else
                        w[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.Locality);
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    var current = result;
                    int count = (current != null ? current.Length : 0);
                    int i = count;
                    SBUtils.__Global.SetLength(ref result, i + 1);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // if name is not empty                                        
                // issuer organization
                if ((FNewIssuer.Organization != null ? FNewIssuer.Organization.Length : 0) > 0)
                {
                    w[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u000A"));
                    if (cert.UseUTF8)
                        w[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.Organization);
                    else
                        w[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.Organization);
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    var current = result;
                    int count = (current != null ? current.Length : 0);
                    int i = count;
                    SBUtils.__Global.SetLength(ref result, i + 1);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // if name is not empty
                // issuer organizationUnit
                if ((FNewIssuer.OrganizationUnit != null ? FNewIssuer.OrganizationUnit.Length : 0) > 0)
                {
                    w[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u000B"));
                    if (cert.UseUTF8)
                        w[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.OrganizationUnit);
                    else
                        w[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.OrganizationUnit);
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    var current = result;
                    int count = (current != null ? current.Length : 0);
                    int i = count;
                    SBUtils.__Global.SetLength(ref result, i + 1);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // if name is not empty
                // issuer commonName
                if ((FNewIssuer.CommonName != null ? FNewIssuer.CommonName.Length : 0) > 0)
                {
                    w[0] = SBASN1.__Global.WriteOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
                    if (cert.UseUTF8)
                        w[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.CommonName);
                    else
                        w[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.CommonName);
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    var current = result;
                    int count = (current != null ? current.Length : 0);
                    int i = count;
                    SBUtils.__Global.SetLength(ref result, i + 1);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // if name is not empty
                // issuer email
                if ((FNewIssuer.EMailAddress != null ? FNewIssuer.EMailAddress.Length : 0) > 0)
                {
                    w[0] = SBASN1.__Global.WriteOID(SBConstants.__Global.SB_CERT_OID_EMAIL);
                    // IA5String is used for the issuer email regardless of UseUTF8, as in
                    // WriteSubject.
                    w[1] = SBASN1.__Global.WriteIA5String(FNewIssuer.EMailAddress);
                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    var current = result;
                    int count = (current != null ? current.Length : 0);
                    int i = count;
                    SBUtils.__Global.SetLength(ref result, i + 1);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // if name is not empty

                // fieldCount is zero only when every issuer field was null or empty, which ends
                // the encoding with an exception instead of an empty Name.
                byte[][] issuerFields = result;
                int fieldCount = (issuerFields != null ? issuerFields.Length : 0);
                if (fieldCount == 0)
                    throw new SBX509Ext.EElCertificateError(20490, "Issuer fields are empty");
            } // if empty issuer
            else // other issuer RDN
            {
                // One SET per IssuerRDN entry, in list order. The tag rules match WriteSubject: 0
                // means pick IA5String for email and UTF8String or PrintableString otherwise, and
                // any other tag is written as is.
                SBUtils.__Global.SetLength(ref result, FIssuerRDN.Count);

                int last = FIssuerRDN.Count - 1;
                for (int i = 0; i <= last; i++)
                {
                    w[0] = SBASN1.__Global.WriteOID(FIssuerRDN.get_OIDs(i));

                    if (FIssuerRDN.get_Tags(i) == 0)
                    {
                        if (SBUtils.__Global.CompareContent(SBConstants.__Global.SB_CERT_OID_EMAIL, FIssuerRDN.get_OIDs(i)))
                        {
                            w[1] = SBASN1.__Global.WriteIA5String(FIssuerRDN[i]);
                        }
                        else
                        {
                            if (cert.UseUTF8)
                                w[1] = SBASN1.__Global.WriteUTF8String(FIssuerRDN[i]);
                            else
                                w[1] = SBASN1.__Global.WritePrintableString(FIssuerRDN[i]);
                        }
                    } // if PrintableString
                    else
                        w[1] = SBASN1.__Global.WritePrimitive(FIssuerRDN.get_Tags(i), FIssuerRDN[i]);

                    rdns[0] = SBASN1.__Global.WriteArraySequence(w);
                    result[i] = SBASN1.__Global.WriteSet(rdns);
                } // new issuer RDN has been set
            } // other issuer RDN

            // The outer SEQUENCE of SETs is the encoded issuer Name.
            return SBASN1.__Global.WriteArraySequence(result);
        } // WriteIssuer

        /// <summary>
        /// This function parses a distinguished name sequence.
        /// </summary>
        private void PreparseName(SBASN1Tree.TElASN1ConstrainedTag Seq, SBRDN.TElRelativeDistinguishedName Name)
        {
            // Turns a parsed Name SEQUENCE into the flat entry list of Name. Name is cleared first
            // so old entries never mix with new ones. Every SET must hold SEQUENCEs of exactly two
            // fields with an OID first, or error 20493 is thrown. A throw leaves Name holding the
            // entries added before the bad field.
            byte[] buf = null;

            Name.Clear();
            // lastSet is Count - 1, so an empty sequence skips the loop entirely and leaves Name
            // empty.
            int lastSet = Seq.Count - 1;
            for (int i = 0; i <= lastSet; i++)
            {
                // 0x31 is the DER tag of a SET, the container of one relative distinguished name.
                if (!Seq.GetField(i).CheckType(0x31, true))
                    throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");

                SBASN1Tree.TElASN1ConstrainedTag set = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Seq.GetField(i));
                int lastPair = set.Count - 1;
                for (int l = 0; l <= lastPair; l++)
                {
                    // 0x30 is the DER SEQUENCE tag. Each SEQUENCE holds one attribute type and its
                    // value.
                    if (!set.GetField(l).CheckType(0x30, true))
                        throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");

                    SBASN1Tree.TElASN1ConstrainedTag pair = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(set.GetField(l));
                    // 0x06 is the OBJECT IDENTIFIER tag. A pair without exactly two fields, or
                    // without an OID in the first field, is rejected.
                    if (pair.Count != 2 || !pair.GetField(0).CheckType(0x06, false))
                        throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");

                    // The OID's content bytes become the entry's type and are later passed back to
                    // WriteOID by the name writers.
                    byte[] oid = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(pair.GetField(0)).Content;

                    int n;
                    // A primitive value keeps its content bytes and its tag id. The name writers
                    // use that tag to write the value back with the same type when it comes out
                    // through get_Tags.
                    if (!pair.GetField(1).IsConstrained)
                    {
                        n = Name.Add(oid, SBASN1Tree.TElASN1CustomTag.AsSimpleTag(pair.GetField(1)).Content,
                                SBASN1Tree.TElASN1CustomTag.AsSimpleTag(pair.GetField(1)).TagId);
                        // Groups records the index of the enclosing SET, so attributes from one
                        // multi-valued SET share a number. For example, SET{CN}, SET{O, OU} gives
                        // groups 0, 1, 1.
                        Name.set_Groups(n, i);
                    }
                    else
                    {
                        // A constructed value has no single content string, so its whole encoding
                        // is stored instead. SaveToBuffer is called with len to obtain the length,
                        // buf is sized to len, and the field is saved into buf.
                        int len = 0;
                        pair.GetField(1).SaveToBuffer(ref buf, ref len);
                        SBUtils.__Global.SetLength(ref buf, len);

                        pair.GetField(1).SaveToBuffer(ref buf, ref len);
                        SBUtils.__Global.SetLength(ref buf, len);

                        // Tag 0 marks the value as having no recorded string tag, which makes the
                        // name writers choose the string type themselves.
                        n = Name.Add(oid, buf, 0);
                        Name.set_Groups(n, i);
                    }
                } // loop over sequence field
            } // for each set field
        } // PreparseName

        /// <summary>
        /// This function sets the public key material of the certificate.
        /// </summary>
        public void SetKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial Value)
        {
            // Replaces the certificate's key with a clone of Value and rebuilds the
            // SubjectPublicKeyInfo algorithm from it. Any previously held key material is freed
            // first. A null Value throws at the Clone call, after the old key has already been
            // released.
            object temp;
            if (FKeyMaterial != null)
            {
                temp = FKeyMaterial;
                SBUtils.__Global.FreeAndNil(ref temp);
                FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)temp;
            }

            FKeyMaterial = Value.Clone() as SBPublicKeyCrypto.TElPublicKeyMaterial;

            // RSA material is switched to RawPublicKey mode. No other key type gets this flag
            // here.
            if (FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
                (FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).RawPublicKey = true;


            // The stored encoded key info is emptied so that bytes from the previous key are not
            // kept beside the new algorithm. The algorithm identifier is then recreated from the
            // new key's Algorithm value.
            FtbsCertificate.SubjectPublicKeyInfo.FRawData = SBUtils.__Global.EmptyArray();
            FtbsCertificate.SubjectPublicKeyInfo.FAlgorithm =
                SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(FKeyMaterial.Algorithm);

            // EC keys also have their parameters saved into a temporary EC identifier, which is
            // then copied onto the key info's algorithm with Assign. The temporary is freed in
            // finally even if saving or assigning throws.
            if (FKeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
            {
                temp = new SBAlgorithmIdentifier.TElECAlgorithmIdentifier();
                try
                {
                    (FKeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).SaveParameters(
                        (SBAlgorithmIdentifier.TElAlgorithmIdentifier)temp);
                    FtbsCertificate.SubjectPublicKeyInfo.FAlgorithm.Assign(
                        (SBAlgorithmIdentifier.TElAlgorithmIdentifier)temp);
                }
                finally
                {
                    SBUtils.__Global.FreeAndNil(ref temp);
                    temp = (SBAlgorithmIdentifier.TElECAlgorithmIdentifier)temp;
                }

            }

        } // SetKeyMaterial

        [SecurityCritical]
        public void FromX509Certificate2(System.Security.Cryptography.X509Certificates.X509Certificate2 Cert)
        {
            // SubstituteCryptoProvider defaults to true, so this overload always switches the
            // certificate to the Win32 crypto provider.
            TElX509Certificate cert = this;
            cert.FromX509Certificate2(Cert, true);
        }

        [SecurityCritical]
        public void FromX509Certificate2(System.Security.Cryptography.X509Certificates.X509Certificate2 Cert, bool SubstituteCryptoProvider)
        {
            TElX509Certificate cert = this;
            // With SubstituteCryptoProvider false, the current CryptoProvider is left unchanged.
            if (SubstituteCryptoProvider)
                cert.CryptoProvider = SBCryptoProvWin32.__Global.Win32CryptoProvider();

            // Loads the certificate from the .NET object's DER bytes before the context is
            // attached. If the later duplication fails, the loaded data stays in place.
            cert.LoadFromBuffer(Cert.RawData);

            // CertDuplicateCertificateContext adds a reference to the Windows context, so this
            // object holds a context of its own that does not depend on the X509Certificate2
            // staying alive. A zero result throws error 20499.
            System.IntPtr context = SBWinCrypt.__Global.CertDuplicateCertificateContext(Cert.Handle);
            if (context == System.IntPtr.Zero)
                throw new SBX509Ext.EElCertificateError(20499, "Failed to clone certificate context");

            cert.SetCertHandle(context);
        }

        [SecurityCritical]
        public System.Security.Cryptography.X509Certificates.X509Certificate2 ToX509Certificate2(bool CopyPrivateKey)
        {
            // Picks one of three sources in order. An existing certificate context is duplicated
            // and wrapped, and CopyPrivateKey is ignored. Otherwise, when a private key is wanted,
            // exists and is extractable, the certificate and key pass through a PFX blob.
            // Otherwise only the first FAllSize bytes of FPData, the encoded certificate, are
            // copied and wrapped with no private key.
            TElX509Certificate cert = this;

            byte[] PFX = null;

            System.Security.Cryptography.X509Certificates.X509Certificate2 Result;

            System.IntPtr context = cert.GetCertHandle();
            if (context != System.IntPtr.Zero)
            {
                System.IntPtr newContext = SBWinCrypt.__Global.CertDuplicateCertificateContext(context);
                Result = new System.Security.Cryptography.X509Certificates.X509Certificate2(newContext);
            }
            else
            {
                if (CopyPrivateKey && cert.PrivateKeyExists && cert.PrivateKeyExtractable)
                {
                    // Two-pass PFX write. The first call, with size 0, yields the needed size and
                    // its return code is not checked. The buffer is then sized and the second call
                    // writes the data. A nonzero code from the second call is thrown as the error
                    // code, with the same number in the message.
                    int size = 0;
                    cert.SaveToBufferPFX(ref PFX, 0, ref size, "password");
                    SBUtils.__Global.SetLength(ref PFX, size);
                    int result = cert.SaveToBufferPFX(ref PFX, 0, ref size, "password");
                    if (result != 0)
                        throw new SBX509Ext.EElCertificateError(
                            result, "PFX write error " + SBStrUtils.__Global.IntToStr(result));
                    // Trims PFX to the size actually written before it goes to X509Certificate2
                    // with the same fixed password used to write it.
                    SBUtils.__Global.SetLength(ref PFX, size);
                    Result = new System.Security.Cryptography.X509Certificates.X509Certificate2(PFX, "password");
                }
                else
                    Result = new System.Security.Cryptography.X509Certificates.X509Certificate2(SBUtils.__Global.CloneArray(FPData, 0, FAllSize));
            }
            return Result;
        }

        [SecurityCritical]
        public bool View(System.IntPtr Owner)
        {
            // Shows the Windows certificate dialog for this certificate, parented to Owner, and
            // returns true when CryptUIDlgViewCertificate returns nonzero. The dialog takes a
            // certificate context, so a certificate without CertHandle is first added to a
            // temporary in-memory Windows store, and the store's first entry is shown instead.
            uint flags = 0;
            bool result = false;
            object temp;

            SBWinCertStorage.TElWinCertStorage storage = null;

            TElX509Certificate Cert = this;
            if (Cert.CertHandle == System.IntPtr.Zero)
            {
                try
                {
                    storage = new SBWinCertStorage.TElWinCertStorage();
                    storage.StorageType = SBWinCertStorage.TSBStorageType.stMemory;
                    storage.Add(this as TElX509Certificate, true);
                    Cert = storage[0];
                }
                catch (System.Exception E)
                {
                    // DefaultExceptionHandler decides the outcome: when it returns true the
                    // exception propagates, and otherwise View returns false without showing
                    // anything.
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    return result;
                }
            }

            try
            {
                SBWinCrypt.CRYPTUI_VIEWCERTIFICATE_STRUCT ViewParams = new SBWinCrypt.CRYPTUI_VIEWCERTIFICATE_STRUCT();
                try
                {
                    // dwSize tells the API the size of the structure being passed. Every other
                    // field is zeroed or null, so no title, purposes, extra stores or property
                    // pages are supplied and the dialog opens on its first page.
                    ViewParams.dwSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(ViewParams);
                    ViewParams.hwndParent = Owner;
                    ViewParams.dwFlags = 0;
                    ViewParams.szTitle = null;
                    ViewParams.pCertContext = Cert.CertHandle;
                    ViewParams.cPurposes = 0;
                    ViewParams.Union = System.IntPtr.Zero;
                    ViewParams.fpCryptProviderDataTrustedUsage = 0;
                    ViewParams.idxSigner = 0;
                    ViewParams.idxCert = 0;
                    ViewParams.fCounterSigner = 0;
                    ViewParams.idxCounterSigner = 0;
                    ViewParams.cStores = 0;
                    ViewParams.rgszPurposes = System.IntPtr.Zero;
                    ViewParams.rghStores = System.IntPtr.Zero;
                    ViewParams.cPropSheetPages = 0;
                    ViewParams.rgPropSheetPages = System.IntPtr.Zero;
                    ViewParams.nStartPage = 0;
                    // The structure is copied into unmanaged memory because the dialog function
                    // takes a pointer. The block is freed in finally whether or not the call
                    // throws.
                    System.IntPtr p = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(ViewParams));
                    try
                    {
                        // fDeleteOld is false because p is freshly allocated and holds no earlier
                        // structure to release.
                        System.Runtime.InteropServices.Marshal.StructureToPtr(ViewParams, p, false);
                        result = SBWinCrypt.__Global.CryptUIDlgViewCertificate(p, ref flags) != 0;
                    }
                    finally
                    {
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(p);
                    }
                }
                finally
                {
                    temp = ViewParams;
                    SBUtils.__Global.FreeAndNil(ref temp);
                    ViewParams = (SBWinCrypt.CRYPTUI_VIEWCERTIFICATE_STRUCT)temp;
                }
            }
            finally
            {
                // The temporary store is freed only here, after the dialog has returned, because
                // the displayed Cert was taken from it.
                if (storage != null)
                {
                    temp = storage;
                    SBUtils.__Global.FreeAndNil(ref temp);
                    storage = (SBWinCertStorage.TElWinCertStorage)temp;
                }
            }

            return result;
        }

        public virtual TElX509Certificate.MetaClass GetMetaClass()
        {
            // Every instance returns the same shared meta-class object.
            return TElX509Certificate.MetaClass.fInstance;
        }

        /// <summary>
        /// This property returns the whole certificate binary data.
        /// </summary>
        public byte[] CertificateBinary
        {
            get
            {
                // Returns the internal buffer itself. ToX509Certificate2 uses only its first
                // CertificateSize bytes, so read it together with CertificateSize.
                return FPData;
            }
        }

        /// <summary>
        /// This property returns the whole certificate data size.
        /// </summary>
        public int CertificateSize
        {
            get
            {
                // The number of valid certificate bytes at the start of CertificateBinary.
                return FAllSize;
            }
        }

        /// <summary>
        /// This property returns the Signature Algorithm of a certificate.
        /// </summary>
        public int SignatureAlgorithm
        {
            get
            {
                TElX509Certificate cert = this;
                // Computed by GetSignatureAlgorithm on each read rather than stored by this
                // property.
                return cert.GetSignatureAlgorithm();
            }
        }

        /// <summary>
        /// This property returns the certificate Signature Algorithm Identifier.
        /// </summary>
        public SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithmIdentifier
        {
            get
            {
                // Returns the stored identifier object directly, so changes to it affect the
                // certificate's own identifier.
                return FSignatureAlgorithm;
            }
        }

        /// <summary>
        /// This property returns the Signature part of a certificate.
        /// </summary>
        public byte[] Signature
        {
            get
            {
                return FSignatureValue;
            }
        }

        /// <summary>
        /// This property sets and returns the version of a certificate.
        /// </summary>
        public byte Version
        {
            get
            {
                TElX509Certificate cert = this;
                // Reads and writes go through GetVersion and SetVersion; the property adds no
                // logic of its own.
                return cert.GetVersion();
            }
            set
            {
                TElX509Certificate cert = this;
                cert.SetVersion(value);
            }
        }

        /// <summary>
        /// This property sets and returns the serial number of a certificate.
        /// </summary>
        public byte[] SerialNumber
        {
            get
            {
                TElX509Certificate cert = this;
                // Delegates to GetSerialNumber and SetSerialNumber, with nothing added here.
                return cert.GetSerialNumber();
            }
            set
            {
                TElX509Certificate cert = this;
                cert.SetSerialNumber(value);
            }
        }

        /// <summary>
        /// This property sets and returns the validFrom date of a certificate.
        /// </summary>
        public System.DateTime ValidFrom
        {
            get
            {
                TElX509Certificate cert = this;
                return cert.GetValidFrom();
            }
            set
            {
                TElX509Certificate cert = this;
                cert.SetValidFrom(value);
            }
        }

        /// <summary>
        /// This property sets and returns the validTo date of a certificate.
        /// </summary>
        public System.DateTime ValidTo
        {
            get
            {
                TElX509Certificate cert = this;
                return cert.GetValidTo();
            }
            set
            {
                TElX509Certificate cert = this;
                cert.SetValidTo(value);
            }
        }

        /// <summary>
        /// This property tells which type of storage the certificate is located in.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int BelongsTo
        {
            get
            {
                // Stored and returned as is. Browsable(false) only hides the property from the
                // designer's property grid.
                return FBelongsTo;
            }
            set
            {
                FBelongsTo = value;
            }
        }

        /// <summary>
        /// This property allows to set and retrieve CERT_CONTEXT descriptor for a certificate.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public System.IntPtr CertHandle
        {
            get
            {
                TElX509Certificate cert =  this;
                // Backed by GetCertHandle and SetCertHandle. FromX509Certificate2 sets it to a
                // duplicated context, ToX509Certificate2 duplicates it again when it is nonzero,
                // and View builds a temporary context when it is zero.
                return cert.GetCertHandle();
            }
            set
            {
                TElX509Certificate cert = this;
                cert.SetCertHandle(value);
            }
        }

        /// <summary>
        /// This property returns the IssuerUniqueID of a certificate.
        /// </summary>
        public byte[] IssuerUniqueID
        {
            get
            {
                TElX509Certificate cert = this;
                return cert.GetIssuerUniqueID();
            }
        }

        /// <summary>
        /// This property returns the SubjectUniqueID of a certificate.
        /// </summary>
        public byte[] SubjectUniqueID
        {
            get
            {
                TElX509Certificate cert = this;
                return cert.GetSubjectUniqueID();
            }
        }

        /// <summary>
        /// This property returns the algorithm of the certified public key.
        /// </summary>
        public int PublicKeyAlgorithm
        {
            get
            {
                TElX509Certificate cert = this;
                return cert.GetPublicKeyAlgorithm();
            }
        }

        /// <summary>
        /// This property returns the SignatureAlgorithm of the certified public key.
        /// </summary>
        public SBAlgorithmIdentifier.TElAlgorithmIdentifier PublicKeyAlgorithmIdentifier
        {
            get
            {
                TElX509Certificate cert = this;
                return cert.GetPublicKeyAlgorithmIdentifier();
            }
        }

        /// <summary>
        /// This property tells if the certificate has the corresponding private key.
        /// </summary>
        public bool PrivateKeyExists
        {
            get
            {
                TElX509Certificate cert = this;
                // ToX509Certificate2 needs both this and PrivateKeyExtractable to be true before
                // it exports the key through PFX.
                return cert.GetPrivateKeyExists();
            }
        }

        /// <summary>
        /// This property allows to determine if the certificate private key is extractable.
        /// </summary>
        public bool PrivateKeyExtractable
        {
            get
            {
                TElX509Certificate cert = this;
                return cert.GetPrivateKeyExtractable();
            }
        }

        /// <summary>
        /// This property returns the FCAAvailable value.
        /// </summary>
        public bool CAAvailable
        {
            get
            {
                // A plain stored flag, set and read without any checks.
                return FCAAvailable;
            }
            set
            {
                FCAAvailable = value;
            }
        }

        /// <summary>
        /// This property allows to determine if the certificate is a root-certificate.
        /// </summary>
        public bool SelfSigned
        {
            get
            {
                TElX509Certificate cert = this;
                // Computed by GetCertificateSelfSigned on each read.
                return cert.GetCertificateSelfSigned();
            }
        }

        /// <summary>
        /// This property returns the Issuer field of a certificate.
        /// </summary>
        public TName IssuerName
        {
            get
            {
                // Returns the stored TName object directly.
                return FIssuerName;
            }
        }

        /// <summary>
        /// This property returns the Subject field of a certificate.
        /// </summary>
        public TName SubjectName
        {
            get
            {
                return FSubjectName;
            }
        }
        
        /// <summary>
        /// This property returns the IssuerRDN value.
        /// </summary>
        public SBRDN.TElRelativeDistinguishedName IssuerRDN
        {
            get
            {
                // The same object WriteIssuer reads: once it has entries, they replace the
                // separate issuer fields in the encoding.
                return FIssuerRDN;
            }
        }
        
        /// <summary>
        /// This property returns the SubjectRDN value.
        /// </summary>
        public SBRDN.TElRelativeDistinguishedName SubjectRDN
        {
            get
            {
                // The same object WriteSubject reads: once it has entries, they replace the
                // separate subject fields in the encoding.
                return FSubjectRDN;
            }
        }
        
        /// <summary>
        /// This property returns the Extensions value.
        /// </summary>
        public SBX509Ext.TElCertificateExtensions Extensions
        {
            get
            {
                // Returns the live extension collection rather than a snapshot.
                return FCertificateExtensions;
            }
        }
    
        public TElBaseCertStorage CertStorage
        {
            get
            {
                return FCertStorage;
            }
            set
            {
                FCertStorage = value;
            }
        }
        public string StorageName
        {
            get
            {
                return FStorageName;
            }
            set
            {
                FStorageName = value;
            }
        }
        
        public bool CanEncrypt
        {
            get
            {
                TElX509Certificate cert = this;
                // Computed by GetCanEncrypt on each read.
                return cert.GetCanEncrypt();
            }
        }
        
        public bool CanSign
        {
            get
            {
                TElX509Certificate cert = this;
                // Computed by GetCanSign on each read.
                return cert.GetCanSign();
            }
        }

        /// <summary>
        /// This property returns the StrictMode value.
        /// </summary>
        public bool StrictMode
        {
            get
            {
                return FStrictMode;
            }
            set
            {
                FStrictMode = value;
            }
        }

        /// <summary>
        /// This property returns the UseUTF8 value.
        /// </summary>
        public bool UseUTF8
        {
            get
            {
                // Read by WriteSubject and WriteIssuer for non-email values with tag 0 and for the
                // separate name fields: true writes UTF8String, false writes PrintableString.
                return FUseUTF8;
            }
            set
            {
                FUseUTF8 = value;
            }
        }
        
        /// <summary>
        /// This property returns the Chain value.
        /// </summary>
        public TElX509CertificateChain Chain
        {
            get
            {
                return FChain;
            }
            set
            {
                FChain = value;
            }
        }
        
        /// <summary>
        /// This property returns the KeyMaterial value.
        /// </summary>
        public SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial
        {
            get
            {
                // Holds the clone made by SetKeyMaterial. There is no setter, so replacing the key
                // goes through that method, which also updates the key info algorithm.
                return FKeyMaterial;
            }
        }

        /// <summary>
        /// This property returns the NegativeSerial value. 
        /// </summary>
        public bool NegativeSerial
        {
            get
            {
                // Read-only here; no shown code assigns FNegativeSerial.
                return FNegativeSerial;
            }
        }

        /// <summary>
        /// Controls if errors caused by partial certificate load will be reported.
        /// </summary>
        public bool ReportErrorOnPartialLoad
        {
            get
            {
                // Stored and returned as is, with no checks.
                return FReportErrorOnPartialLoad;
            }
            set
            {
                FReportErrorOnPartialLoad = value;
            }
        }
        
        /// <summary>
        /// This property returns the CryptoProvider value.
        /// </summary>
        public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
        {
            get
            {
                // FromX509Certificate2 overwrites this with the Win32 provider unless
                // SubstituteCryptoProvider is false.
                return FCryptoProvider;
            }
            set
            {
                FCryptoProvider = value;
            }
        }

        /// <summary>
        /// Returns the FCryptoProviderManager value.
        /// </summary>
        public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
        {
            get
            {
                return FCryptoProviderManager;
            }
            set
            {
                FCryptoProviderManager = value;
            }
        }

        /// <summary>
        /// This property controls the version checking.
        /// </summary>
        public bool IgnoreVersion
        {
            get
            {
                return FIgnoreVersion;
            }
            set
            {
                FIgnoreVersion = value;
            }
        }

        /// <summary>
        /// This property is used to specify the label for PKCS#11 access.
        /// </summary>
        public string PKCS11Label
        {
            get
            {
                // Stored directly, whereas PKCS11ObjectID is set through SetPKCS11ObjectID.
                return FPKCS11Label;
            }
            set
            {
                FPKCS11Label = value;
            }
        }
        
        /// <summary>
        /// This property is used to specify the handle value for PKCS#11 access.
        /// </summary>
        public ulong PKCS11Handle
        {
            get
            {
                return FPKCS11Handle;
            }
            set
            {
                FPKCS11Handle = value;
            }
        }

        /// <summary>
        /// This property is used to specify the object identifier for PKCS#11 access.
        /// </summary>
        public byte[] PKCS11ObjectID
        {
            get
            {
                return FPKCS11ObjectID;
            }
            set
            {
                TElX509Certificate cert = this;
                // Unlike PKCS11Label and PKCS11Handle, writes go through SetPKCS11ObjectID instead
                // of assigning the field.
                cert.SetPKCS11ObjectID(value);
            }
        }
    }
}
