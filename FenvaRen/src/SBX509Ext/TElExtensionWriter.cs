/*
 * Turns the contents of a TElCertificateExtensions object into DER bytes. WriteExtensions is the
 * entry point. It tests each bit of the Included mask, calls the matching WriteExtensionXxx
 * builder, adds any extra extensions the collection holds, and joins them in a SEQUENCE that can
 * be wrapped in an explicit [3] tag. Each builder encodes its own value and passes it to
 * WriteExtension, which adds the OID, the optional critical flag and the OCTET STRING wrapper. The
 * builders share only the extensions object and the two flags, and none of them modifies the
 * extensions object.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using SBX509;
using SBASN1Tree;

using SBUtils;
using SBConstants;
using SBRDN;
using SBASN1;
using SBStrUtils;
using SBPKCS7;
using SBPKCS7Utils;

using SBCustomCertStorage;


namespace SBX509Ext
{
    /// <summary>
    /// Holds one extensions collection and encodes it on request. Each public WriteExtensionXxx can
    /// also be called alone to get one encoded Extension, because none of the builders checks the
    /// Included mask itself.
    /// </summary>
    [ComVisible(true)]
    public class TElExtensionWriter
    {
        /// <summary>
        /// Source of every value written. It is read by all builders and returned unchanged by
        /// Extensions, so FCertificateExtensions.X and Extensions.X name the same data.
        /// </summary>
        private TElCertificateExtensions FCertificateExtensions;
        /// <summary>
        /// When true, WriteExtensions wraps its SEQUENCE in a 0xA3 tag, the explicit context tag
        /// [3]. No other method reads it.
        /// </summary>
        private bool FUseA3Prefix;
        /// <summary>
        /// When true, DEFAULT values that DER normally leaves out are written anyway: the critical
        /// flag in WriteExtension and the cA flag in basic constraints.
        /// </summary>
        private bool FSaveDefaultASN1Tags;
        /// <summary>
        /// CertExtensions only sets the starting value of UseA3Prefix; passing false gives a bare
        /// SEQUENCE of extensions.
        /// </summary>
        public TElExtensionWriter(TElCertificateExtensions Exts, bool CertExtensions = true)
        {
            FCertificateExtensions = Exts;
            FUseA3Prefix = CertExtensions;
            // Defaults stay omitted unless the caller sets SaveDefaultASN1Tags after construction.
            FSaveDefaultASN1Tags = false;
        }
        /// <summary>
        /// Builds the full Extensions list. The output order is fixed by this if-chain, not by bit
        /// value: bit 256 (basic constraints) comes third, right after the two key identifiers.
        /// Each encoded Extension is collected in L and joined at the end.
        /// </summary>
        public byte[] WriteExtensions()
        {
            // L owns the encoded items only until the finally block frees it, so the result must
            // be built before leaving the try block.
            TElByteArrayList L = new TElByteArrayList();
            try
            {
                // Each test masks one bit of Included. A clear bit skips that extension entirely.
                if ((1 & FCertificateExtensions.Included) == 1)
                    L.Add(WriteExtensionAuthorityKeyIdentifier());
                if ((2 & FCertificateExtensions.Included) == 2)
                    L.Add(WriteExtensionSubjectKeyIdentifier());
                if ((256 & FCertificateExtensions.Included) == 256)
                    L.Add(WriteExtensionBasicConstraints());
                if ((4 & FCertificateExtensions.Included) == 4)
                    L.Add(WriteExtensionKeyUsage());
                if ((8 & FCertificateExtensions.Included) == 8)
                    L.Add(WriteExtensionPrivateKeyUsagePeriod());
                if ((16 & FCertificateExtensions.Included) == 16)
                    L.Add(WriteExtensionCertificatePolicies());
                if ((32 & FCertificateExtensions.Included) == 32)
                    L.Add(WriteExtensionPolicyMappings());
                if ((64 & FCertificateExtensions.Included) == 64)
                    L.Add(WriteExtensionSubjectAltName());
                if ((128 & FCertificateExtensions.Included) == 128)
                    L.Add(WriteExtensionIssuerAltName());
                if ((512 & FCertificateExtensions.Included) == 512)
                    L.Add(WriteExtensionNameConstraints());
                if ((1024 & FCertificateExtensions.Included) == 1024)
                    L.Add(WriteExtensionPolicyConstraints());
                if ((2048 & FCertificateExtensions.Included) == 2048)
                    L.Add(WriteExtensionExtendedKeyUsage());
                if ((4096 & FCertificateExtensions.Included) == 4096)
                    L.Add(WriteExtensionCRLDistributionPoints());
                if ((8192 & FCertificateExtensions.Included) == 8192)
                    L.Add(WriteExtensionAuthorityInformationAccess());
                if ((FCertificateExtensions.Included & 16384) == 16384)
                    L.Add(WriteExtensionNetscapeCertType());
                // The Netscape URL and text extensions share one builder; only the OID and the
                // string differ.
                if ((FCertificateExtensions.Included & 32768) == 32768)
                    L.Add(WriteExtensionNetscapeString(__Global.SB_CERT_OID_NETSCAPE_BASE_URL,Extensions.NetscapeBaseURL.Content));
                if ((FCertificateExtensions.Included & 65536) == 65536)
                    L.Add(WriteExtensionNetscapeString(__Global.SB_CERT_OID_NETSCAPE_REVOKE_URL, Extensions.NetscapeRevokeURL.Content));
                if ((FCertificateExtensions.Included & 131072) == 131072)
                    L.Add(WriteExtensionNetscapeString(__Global.SB_CERT_OID_NETSCAPE_CA_REVOKE_URL, Extensions.NetscapeCARevokeURL.Content));
                if ((FCertificateExtensions.Included & 262144) == 262144)
                    L.Add(WriteExtensionNetscapeString(__Global.SB_CERT_OID_NETSCAPE_RENEWAL_URL, Extensions.NetscapeRenewalURL.Content));
                if ((FCertificateExtensions.Included & 524288) == 524288)
                    L.Add(WriteExtensionNetscapeString(__Global.SB_CERT_OID_NETSCAPE_CA_POLICY, Extensions.NetscapeCAPolicy.Content));
                if ((FCertificateExtensions.Included & 1048576) == 1048576)
                    L.Add(WriteExtensionNetscapeString(__Global.SB_CERT_OID_NETSCAPE_SERVER_NAME, Extensions.NetscapeServerName.Content));
                if ((FCertificateExtensions.Included & 2097152) == 2097152)
                    L.Add(WriteExtensionNetscapeString(__Global.SB_CERT_OID_NETSCAPE_COMMENT, Extensions.NetscapeComment.Content));
                // The common-name extension is always non-critical, with the UTF-8 bytes of the
                // name as PrintableString content.
                if ((FCertificateExtensions.Included & 4194304) == 4194304)
                    L.Add(WriteExtension(SBConstants.__Global.SB_CERT_OID_COMMON_NAME, false,
                            SBASN1.__Global.WritePrintableString(SBStrUtils.__Global.StrToUTF8(Extensions.CommonName.Content))));
                // Subject directory attributes need both the bit and at least one attribute. With
                // no attributes, nothing is written even if the bit is set.
                if (((FCertificateExtensions.Included & 8388608) == 8388608) && (FCertificateExtensions.SubjectDirectoryAttributes.Attributes.Count > 0))
                    L.Add(WriteExtensionSubjectDirectoryAttributes());
                // Extensions held outside the named ones are written last, in index order. Each
                // uses its own OID, critical flag and already-encoded value, and an OtherCount of
                // zero skips the loop.
                for (int i = 0; i <= (FCertificateExtensions.OtherCount - 1); i++)
                    L.Add(WriteExtension(FCertificateExtensions[i].OID, FCertificateExtensions[i].Critical, FCertificateExtensions[i].Value));
                // All items go into one SEQUENCE. An Included of zero with no other extensions
                // gives an empty SEQUENCE.
                byte[] Result = SBASN1.__Global.WriteListSequence(L);
                // The explicit wrapper is built by hand: the 0xA3 tag byte, then the length from
                // WriteSize, then the sequence. For a 200-byte sequence the result is 0xA3, the
                // size encoding of 200, and those 200 bytes. A null Result counts as length 0.
                if (FUseA3Prefix)
                    Result = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromByte(0xA3), SBASN1.__Global.WriteSize((uint)(Result != null ? ((Array)Result).Length : 0)), Result);
                return Result;
            }
            finally
            {
                // The list goes to FreeAndNil through an object variable because a ref argument
                // must match the parameter type exactly. The reference is then copied back into L.
                object LRef = L;
                SBUtils.__Global.FreeAndNil(ref LRef);
                L = (TElByteArrayList)LRef;
            }
        }


        /// <summary>
        /// Encodes one Extension as a SEQUENCE of the OID, the BOOLEAN critical flag and the value
        /// wrapped in an OCTET STRING. Value must already be the DER of the extension's own type.
        /// </summary>
        public byte[] WriteExtension(byte[] OID, bool Critical, byte[] Value)
        {
            byte[][] L = null;
            // There are three slots in fixed order: OID, critical flag, value.
            SBUtils.__Global.SetLength(ref L,3);
            L[0] = SBASN1.__Global.WriteOID(OID);
            // Critical defaults to FALSE in the X.509 Extension type. For a non-critical extension
            // slot 1 is left null, unless SaveDefaultASN1Tags asks for the default to be written.
            if (FSaveDefaultASN1Tags || Critical)
                L[1] = SBASN1.__Global.WriteBoolean(Critical);
            L[2] = SBASN1.__Global.WriteOctetString(Value);

            return SBASN1.__Global.WriteArraySequence(L);
        }

        /// <summary>
        /// Encodes basic constraints as a SEQUENCE of an optional cA BOOLEAN and an optional path
        /// length.
        /// </summary>
        public byte[] WriteExtensionBasicConstraints()
        {
            byte[][] L = null;
            int I = 0;
            // When the subject is not a CA and defaults are not saved, the SEQUENCE is empty. The
            // path length is then left out too, even if it is set.
            if (FSaveDefaultASN1Tags || FCertificateExtensions.BasicConstraints.CA)
            {
                SBUtils.__Global.SetLength(ref L, 1);
                L[0] = SBASN1.__Global.WriteBoolean(FCertificateExtensions.BasicConstraints.CA);
                // A negative PathLenConstraint leaves the INTEGER out. A value of 0 or more is
                // written, which grows the element count from 1 to 2.
                if (FCertificateExtensions.BasicConstraints.PathLenConstraint >= 0)
                {
                    I = FCertificateExtensions.BasicConstraints.PathLenConstraint;
                    SBUtils.__Global.SetLength(ref L, 2);
                    L[1] = SBASN1.__Global.WriteInteger(SBUtils.__Global.SwapSomeInt(I), 2);
                }
            }
            else
                SBUtils.__Global.SetLength(ref L, 0);


            return WriteExtension(__Global.SB_CERT_OID_BASIC_CONSTRAINTS,FCertificateExtensions.BasicConstraints.Critical, SBASN1.__Global.WriteArraySequence(L));

        }
        /// <summary>
        /// Packs the nine key-usage flags into a two-byte BIT STRING, with the first flag in the
        /// high bit of the first byte. DigitalSignature is 128 of KU1, EncipherOnly is 1 of KU1 and
        /// DecipherOnly is 128 of KU2. For DigitalSignature plus KeyCertSign the bytes are 0x84 and
        /// 0x00.
        /// </summary>
        public byte[] WriteExtensionKeyUsage()
        {
            byte[] L = null;
            byte KU1 = 0;
            byte KU2 = 0;

            if (FCertificateExtensions.KeyUsage.DigitalSignature)
                KU1 |= 128;
            if (FCertificateExtensions.KeyUsage.NonRepudiation)
                KU1 |= 64;
            if (FCertificateExtensions.KeyUsage.KeyEncipherment)
                KU1 |= 32;
            if (FCertificateExtensions.KeyUsage.DataEncipherment)
                KU1 |= 16;
            if (FCertificateExtensions.KeyUsage.KeyAgreement)
                KU1 |= 8;
            if (FCertificateExtensions.KeyUsage.KeyCertSign)
                KU1 |= 4;
            if (FCertificateExtensions.KeyUsage.CRLSign)
                KU1 |= 2;
            if (FCertificateExtensions.KeyUsage.EncipherOnly)
                KU1 |= 1;
            if (FCertificateExtensions.KeyUsage.DecipherOnly)
                KU2 |= 128;

            // Both bytes are written every time, so the second byte is present even when
            // DecipherOnly is false.
            SBUtils.__Global.SetLength(ref L, 2);
            L[0] = KU1;
            L[1] = KU2;

            // The critical flag comes from the KeyUsage object itself.
            return WriteExtension(__Global.SB_CERT_OID_KEY_USAGE,FCertificateExtensions.KeyUsage.Critical, SBASN1.__Global.WriteBitString(L));
        }

        /// <summary>
        /// Writes both dates as GeneralizedTime, then overwrites each tag byte so they become
        /// implicit [0] notBefore and [1] notAfter.
        /// </summary>
        public byte[] WriteExtensionPrivateKeyUsagePeriod()
        {
          byte[][] L = null;

          SBUtils.__Global.SetLength(ref L, 2);
          byte[] P =  SBASN1.__Global.WriteGeneralizedTime(FCertificateExtensions.PrivateKeyUsagePeriod.NotBefore);
          // Only the first byte changes, so length and content stay intact. This works because the
          // universal tag and 0x80 are both one byte.
          P[0]=0x80;
          L[0] =P;
          P = SBASN1.__Global.WriteGeneralizedTime(FCertificateExtensions.PrivateKeyUsagePeriod.NotAfter);
          P[0]=0x81;
          L[1] = P;

          byte[] Result = WriteExtension(__Global.SB_CERT_OID_PRIVATE_KEY_USAGE_PERIOD,FCertificateExtensions.PrivateKeyUsagePeriod.Critical, 
              SBASN1.__Global.WriteArraySequence(L));
          // The two parts are released only after the outer sequence and the extension have been
          // built from them.
          SBUtils.__Global.ReleaseArrays(ref L[0], ref L[1]);
          return Result;
        }
        /// <summary>
        /// Encodes the subject alternative names. The name list saves itself into a constructed
        /// tag, which is serialized into L and used directly as the extension value.
        /// </summary>
        public byte[] WriteExtensionSubjectAltName()
        {
            byte[] L = null;
            TElASN1ConstrainedTag T = TElASN1ConstrainedTag.CreateInstance();
            try 
            {
                FCertificateExtensions.SubjectAlternativeName.Content.SaveToTag(T);
                int I = 0;
                T.SaveToBuffer(ref L, ref I);
                SBUtils.__Global.SetLength(ref L, I);
                T.SaveToBuffer(ref L, ref I);
                SBUtils.__Global.SetLength(ref L, I);
            }
            finally
            {
                // The tag is freed in finally, so it is freed even if saving throws. The bytes in
                // L remain usable afterwards.
                object TRef = T;
                SBUtils.__Global.FreeAndNil(ref TRef);
                T = (TElASN1ConstrainedTag)TRef;
            }
           

          byte[] Result = WriteExtension(__Global.SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME, FCertificateExtensions.SubjectAlternativeName.Critical, 
              L);
          // L is released after WriteExtension has returned Result.
          SBUtils.__Global.ReleaseArray(ref L);
          return Result;
        }
        /// <summary>
        /// Follows the same steps as WriteExtensionSubjectAltName, but reads IssuerAlternativeName
        /// and uses its OID.
        /// </summary>
        public byte[] WriteExtensionIssuerAltName()
        {
            byte[] L = null;
            TElASN1ConstrainedTag T = TElASN1ConstrainedTag.CreateInstance();
            try 
            {
                FCertificateExtensions.IssuerAlternativeName.Content.SaveToTag(T);
                int I = 0;
                T.SaveToBuffer(ref L, ref I);
                SBUtils.__Global.SetLength(ref L, I);
                T.SaveToBuffer(ref L, ref I);
                SBUtils.__Global.SetLength(ref L, I);
            }
            finally
            {
                object TRef = T;
                SBUtils.__Global.FreeAndNil(ref TRef);
                T = (TElASN1ConstrainedTag)TRef;
            }
            

          byte[] Result = WriteExtension(__Global.SB_CERT_OID_ISSUER_ALTERNATIVE_NAME, FCertificateExtensions.IssuerAlternativeName.Critical, 
              L);
          SBUtils.__Global.ReleaseArray(ref L);
          return Result;
        }

        /// <summary>
        /// Collects one OID per enabled purpose, then the custom OIDs in index order, into a
        /// SEQUENCE. With no purpose set and no custom entries, the SEQUENCE is empty.
        /// </summary>
        public byte[] WriteExtensionExtendedKeyUsage()
        {
            TElByteArrayList L = new TElByteArrayList();
            try
            {
                if (FCertificateExtensions.ExtendedKeyUsage.ServerAuthentication)
                    L.Add(SBASN1.__Global.WriteOID(SBUtils.__Global.CreateByteArrayConst("1.3.6.1.5.5.7.3.1")));
                if (FCertificateExtensions.ExtendedKeyUsage.ClientAuthentication)
                    L.Add(SBASN1.__Global.WriteOID(SBUtils.__Global.CreateByteArrayConst("1.3.6.1.5.5.7.3.2")));
                if (FCertificateExtensions.ExtendedKeyUsage.CodeSigning)
                    L.Add(SBASN1.__Global.WriteOID(SBUtils.__Global.CreateByteArrayConst("1.3.6.1.5.5.7.3.3")));
                if (FCertificateExtensions.ExtendedKeyUsage.EmailProtection)
                    L.Add(SBASN1.__Global.WriteOID(SBUtils.__Global.CreateByteArrayConst("1.3.6.1.5.5.7.3.4")));
                if (FCertificateExtensions.ExtendedKeyUsage.TimeStamping)
                    L.Add(SBASN1.__Global.WriteOID(SBUtils.__Global.CreateByteArrayConst("1.3.6.1.5.5.7.3.8")));
                if (FCertificateExtensions.ExtendedKeyUsage.OCSPSigning)
                    L.Add(SBASN1.__Global.WriteOID(SBUtils.__Global.CreateByteArrayConst("1.3.6.1.5.5.7.3.9")));
                if (FCertificateExtensions.ExtendedKeyUsage.SmartCardLogon)
                    L.Add(SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_SMART_CARD_LOGON));
                if (FCertificateExtensions.ExtendedKeyUsage.KeyPurposeClientAuth)
                    L.Add(SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_KEY_PURPOSE_CLIENT_AUTH));
                if (FCertificateExtensions.ExtendedKeyUsage.KeyPurposeKDC)
                    L.Add(SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_KEY_PURPOSE_KDC));
                // ExtendedKeyUsage[i] yields the i-th custom OID; a CustomUsageCount of zero skips
                // the loop.
                for (int i = 0; i <= (FCertificateExtensions.ExtendedKeyUsage.CustomUsageCount - 1); i++)
                    L.Add(SBASN1.__Global.WriteOID(FCertificateExtensions.ExtendedKeyUsage[i]));
                return WriteExtension(__Global.SB_CERT_OID_EXTENDED_KEY_USAGE,FCertificateExtensions.ExtendedKeyUsage.Critical,SBASN1.__Global.WriteListSequence(L));
            }
            finally
            {
                object LRef = L;
                SBUtils.__Global.FreeAndNil(ref LRef);
                L = (TElByteArrayList)LRef;
            }
        }

        /// <summary>
        /// Each mapping becomes a SEQUENCE of the issuer-domain OID and the subject-domain OID. All
        /// mappings go into the outer SEQUENCE in list order.
        /// </summary>
        public byte[] WriteExtensionPolicyMappings()
        {

       
            byte[][] L = null;
            byte[][] T = null;
            SBUtils.__Global.SetLength(ref L, FCertificateExtensions.PolicyMappings.Count);
            // T is a two-slot scratch array reused for every mapping. L[i] is built from it before
            // the next pass overwrites both slots.
            SBUtils.__Global.SetLength(ref T, 2);
            for (int i = 0; i <= (FCertificateExtensions.PolicyMappings.Count - 1); i++) 
            {
                T[0] = SBASN1.__Global.WriteOID(FCertificateExtensions.PolicyMappings[i].IssuerDomainPolicy);
                T[1] = SBASN1.__Global.WriteOID(FCertificateExtensions.PolicyMappings[i].SubjectDomainPolicy);

                L[i] = SBASN1.__Global.WriteArraySequence(T);
            }

            byte[] Result = WriteExtension(__Global.SB_CERT_OID_POLICY_MAPPINGS,FCertificateExtensions.PolicyMappings.Critical, SBASN1.__Global.WriteArraySequence(L));
            // T now holds only the last mapping's parts, and they are released after the extension
            // is written.
            SBUtils.__Global.ReleaseArrays(ref T[0], ref T[1]);
            return Result;
        }

        /// <summary>
        /// Encodes name constraints as a SEQUENCE of a [0] permitted list and a [1] excluded list.
        /// Every subtree is a SEQUENCE of the base GeneralName, a [0] minimum and a [1] maximum.
        /// </summary>
        public byte[] WriteExtensionNameConstraints()
        {
          byte[][] L = null; 
          byte[][] T = null;
          byte[] P = null;
          SBUtils.__Global.SetLength(ref T,3);
          // L first holds the permitted subtrees, then is resized and reused for the excluded
          // ones.
          SBUtils.__Global.SetLength(ref L,FCertificateExtensions.NameConstraints.PermittedCount);
          byte[][] PS_Tag = null;
          SBUtils.__Global.SetLength(ref PS_Tag, 2);
          for (int i = 0; i <= (FCertificateExtensions.NameConstraints.PermittedCount - 1); i++)
          {
              TElGeneralName GN = FCertificateExtensions.NameConstraints[i].Base;
              TElASN1SimpleTag Tag = TElASN1SimpleTag.CreateInstance();
              try
              {
                  GN.SaveToTag(Tag);
                  int t = 0;
                  // Uses the same size-then-fill steps as the alternative-name builders: the first
                  // SaveToBuffer sets t, the buffer is sized, and the second call fills it.
                  Tag.SaveToBuffer(ref P, ref t);
                  SBUtils.__Global.SetLength(ref P, t);
                  Tag.SaveToBuffer(ref P, ref t);
                  SBUtils.__Global.SetLength(ref P, t);
                  T[0] = P;
              }
              finally
              {
                  object TagRef = Tag;
                  SBUtils.__Global.FreeAndNil(ref TagRef);
                  Tag = (TElASN1SimpleTag)TagRef;
              }
    
              // Minimum and maximum are written for every subtree. The INTEGER tag byte is
              // replaced by 0x80 or 0x81 to mark them as implicit [0] and [1].
              P = SBASN1.__Global.WriteInteger(FCertificateExtensions.NameConstraints[i].Minimum,2);
              P[0] = 0x80;
              T[1] = P;
              P = SBASN1.__Global.WriteInteger(FCertificateExtensions.NameConstraints[i].Maximum,2);
              P[0] = 0x81;
              T[2] = P;
              L[i] = SBASN1.__Global.WriteArraySequence(T);
          }

          // The SEQUENCE tag 0x30 becomes 0xA0, the constructed context tag [0]. With a
          // PermittedCount of 0, this is an empty [0] element.
          P = SBASN1.__Global.WriteArraySequence(L);
          P[0] = 0xA0;
          PS_Tag[0] = P;


          // Resizing L either way is harmless, because the loop below overwrites every index from
          // 0 to ExcludedCount - 1.
          SBUtils.__Global.SetLength(ref L,FCertificateExtensions.NameConstraints.ExcludedCount);

          for (int i = 0; i <= (FCertificateExtensions.NameConstraints.ExcludedCount - 1); i++)
          {
              // Excluded subtrees are read through get_ExcludedSubtrees, while the indexer above
              // yields permitted ones.
              TElGeneralName GN = FCertificateExtensions.NameConstraints.get_ExcludedSubtrees(i).Base;
              TElASN1SimpleTag Tag = TElASN1SimpleTag.CreateInstance();
              try
              {
                  GN.SaveToTag(Tag);
                  int t = 0;
                  Tag.SaveToBuffer(ref P, ref t);
                  SBUtils.__Global.SetLength(ref P, t);
                  Tag.SaveToBuffer(ref P, ref t);
                  SBUtils.__Global.SetLength(ref P, t);
                  T[0] = P;
              }
              finally
              {
                  object TagRef = Tag;
                  SBUtils.__Global.FreeAndNil(ref TagRef);
                  Tag = (TElASN1SimpleTag)TagRef;
              }
              P = SBASN1.__Global.WriteInteger(FCertificateExtensions.NameConstraints.get_ExcludedSubtrees(i).Minimum,2);
              P[0] = 0x80;
              T[1] = P;
              P = SBASN1.__Global.WriteInteger(FCertificateExtensions.NameConstraints.get_ExcludedSubtrees(i).Maximum,2);
              P[0] = 0x81;
              T[2] = P;
              L[i] = SBASN1.__Global.WriteArraySequence(T);
          }

          P = SBASN1.__Global.WriteArraySequence(L);
          // The excluded list is tagged 0xA1, constructed [1].
          P[0] = 0xA1;
          PS_Tag[1] = P;


          byte[] Result = WriteExtension(__Global.SB_CERT_OID_NAME_CONSTRAINTS,FCertificateExtensions.NameConstraints.Critical, 
              SBASN1.__Global.WriteArraySequence(PS_Tag));
          // The scratch arrays are released after Result holds the finished extension.
          SBUtils.__Global.ReleaseArrays(ref T[0], ref T[1], ref T[2]);
          SBUtils.__Global.ReleaseArrays(ref PS_Tag[0], ref PS_Tag[1]);
          return Result;
        }
        /// <summary>
        /// Encodes both policy-constraint values as implicit [0] requireExplicitPolicy and [1]
        /// inhibitPolicyMapping. Both are always present.
        /// </summary>
        public byte[] WriteExtensionPolicyConstraints()
        {
          byte[][] L = null;
     
          SBUtils.__Global.SetLength(ref L,2);
          L[0] = SBASN1.__Global.WriteInteger(FCertificateExtensions.PolicyConstraints.RequireExplicitPolicy,2);
          L[1] = SBASN1.__Global.WriteInteger(FCertificateExtensions.PolicyConstraints.InhibitPolicyMapping,2);
          // The tag of each INTEGER is overwritten in place, as in the other builders; the length
          // and value bytes are untouched.
          byte[] P = L[0];
          P[0] = 0x80;
          L[0] = P;
          P = L[1];
          P[0] = 0x81;
          L[1] = P;


          byte[] Result = WriteExtension(__Global.SB_CERT_OID_POLICY_CONSTRAINTS,FCertificateExtensions.PolicyConstraints.Critical, 
              SBASN1.__Global.WriteArraySequence(L));
          SBUtils.__Global.ReleaseArrays(ref L[0], ref L[1]);
          return Result;
        }

        /// <summary>
        /// Each policy entry is encoded by WritePolicyInformation and placed, in list order, into
        /// the outer SEQUENCE. A Count of 0 gives an empty SEQUENCE.
        /// </summary>
        public byte[] WriteExtensionCertificatePolicies()
        {
            byte[][] L = null;
            byte[] P = SBUtils.__Global.EmptyArray();
            SBUtils.__Global.SetLength(ref L, FCertificateExtensions.CertificatePolicies.Count);
            for (int i = 0; i <= (FCertificateExtensions.CertificatePolicies.Count - 1); i++)
            {
                P = WritePolicyInformation(FCertificateExtensions.CertificatePolicies[i]);
                L[i] = P;
            }

            return WriteExtension(__Global.SB_CERT_OID_CERTIFICATE_POLICIES, FCertificateExtensions.CertificatePolicies.Critical, SBASN1.__Global.WriteArraySequence(L));
        }
        /// <summary>
        /// Encodes the authority key identifier as a SEQUENCE of up to three implicitly tagged
        /// parts: [0] key identifier, [1] issuer names and [2] serial.
        /// </summary>
        public byte[] WriteExtensionAuthorityKeyIdentifier()
        {
            byte[] P = SBUtils.__Global.EmptyArray();
            TElByteArrayList L = new TElByteArrayList();
            try
            {
                // The key identifier is written every time, even when empty, and its OCTET STRING
                // tag is replaced by 0x80.
                P = SBASN1.__Global.WriteOctetString(FCertificateExtensions.AuthorityKeyIdentifier.KeyIdentifier);
                P[0] = 0x80;
                L.Add(P);

                // Issuer names appear only when at least one is present, and the first byte of the
                // saved tag becomes 0xA1.
                if (FCertificateExtensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count > 0)
                {
                    TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
                    try
                    {
                        FCertificateExtensions.AuthorityKeyIdentifier.AuthorityCertIssuer.SaveToTag(Tag);
                        int i = 0;
                        Tag.SaveToBuffer(ref P, ref i);
                        SBUtils.__Global.SetLength(ref P, i);
                        Tag.SaveToBuffer(ref P, ref i);
                        SBUtils.__Global.SetLength(ref P, i);
                    }
                    finally
                    {
                        object TagRef = Tag;
                        SBUtils.__Global.FreeAndNil(ref TagRef);
                        Tag = (TElASN1ConstrainedTag)TagRef;
                    }
                    P[0] = 0xA1;
                    L.Add(P);
                }
                
                // A null or empty serial is left out. Otherwise its bytes become the content of a
                // primitive element tagged 0x82, so they must already be INTEGER content.
                P = FCertificateExtensions.AuthorityKeyIdentifier.AuthorityCertSerial;
                if (((P != null) ? ((Array)P).Length : 0) != 0)
                {
                    L.Add(SBASN1.__Global.WritePrimitive(0x82, P));
                }

                return WriteExtension(__Global.SB_CERT_OID_AUTHORITY_KEY_IDENTIFIER,FCertificateExtensions.AuthorityKeyIdentifier.Critical, SBASN1.__Global.WriteListSequence(L));
            }
            finally
            {
                object LRef = L;
                SBUtils.__Global.FreeAndNil(ref LRef);
                L = (TElByteArrayList)LRef;
            }
        }
        /// <summary>
        /// Each distribution point is encoded by WriteDistributionPoint, and all of them go into
        /// the outer SEQUENCE in list order.
        /// </summary>
        public byte[] WriteExtensionCRLDistributionPoints()
        {
            byte[][] L = null;
            SBUtils.__Global.SetLength(ref L, FCertificateExtensions.CRLDistributionPoints.Count);
            for (int i = 0; i <= (FCertificateExtensions.CRLDistributionPoints.Count - 1); i++) 
            {
                byte[] P = WriteDistributionPoint(FCertificateExtensions.CRLDistributionPoints[i]);
                L[i] = P;
            }

            return WriteExtension(__Global.SB_CERT_OID_CRL_DISTRIBUTION_POINTS, FCertificateExtensions.CRLDistributionPoints.Critical,
                SBASN1.__Global.WriteArraySequence(L));
        }
        /// <summary>
        /// Each access description becomes a SEQUENCE of the access-method OID and the
        /// access-location GeneralName. A Count of zero gives an empty outer SEQUENCE.
        /// </summary>
        public byte[] WriteExtensionAuthorityInformationAccess()
        {
            byte[][] L = null;
            byte[][] T = null;
            byte[] P = null;
            SBUtils.__Global.SetLength(ref L, FCertificateExtensions.AuthorityInformationAccess.Count);
            SBUtils.__Global.SetLength(ref T, 2);
            for (int i = 0; i <= (FCertificateExtensions.AuthorityInformationAccess.Count - 1); i++)
            {
                TElAccessDescription AD = FCertificateExtensions.AuthorityInformationAccess[i];
                T[0] = SBASN1.__Global.WriteOID(AD.AccessMethod);
                TElASN1SimpleTag Tag = TElASN1SimpleTag.CreateInstance();
                try
                {
                    // The GeneralName saves itself into a simple tag, and the size-then-fill
                    // SaveToBuffer steps turn it into bytes in P.
                    AD.AccessLocation.SaveToTag(Tag);
                    int t = 0;
                    Tag.SaveToBuffer(ref P, ref t);
                    SBUtils.__Global.SetLength(ref P, t);
                    Tag.SaveToBuffer(ref P, ref t);
                    SBUtils.__Global.SetLength(ref P, t);
                }
                finally
                {
                    object TagRef = Tag;
                    SBUtils.__Global.FreeAndNil(ref TagRef);
                    Tag = (TElASN1SimpleTag)TagRef;
                }
                T[1] = P;
                L[i] = SBASN1.__Global.WriteArraySequence(T);
                // T's slots are released at the end of every pass, after L[i] has been built, and
                // are refilled on the next pass.
                SBUtils.__Global.ReleaseArrays(ref T[0], ref T[1]);
            }

            return WriteExtension(__Global.SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS, FCertificateExtensions.AuthorityInformationAccess.Critical,
                SBASN1.__Global.WriteArraySequence(L));

        }

        /// <summary>
        /// Maps the Netscape certificate-type flags to one BIT STRING byte: SSL client 128, SSL
        /// server 64, S/MIME 32, object signing 16, NT_ANY 4, SSL CA 2 and S/MIME CA 1. The value 8
        /// is never set. SSL server plus SSL CA gives 0x42. The extension is always non-critical.
        /// </summary>
        public byte[] WriteExtensionNetscapeCertType()
        {
            byte[] L = null;
            byte NT = 0;
            // Each test requires every bit of the constant to be present in CertType.
            if ((Extensions.NetscapeCertType.CertType & TElNetscapeCertType.NT_SSL_CLIENT) == TElNetscapeCertType.NT_SSL_CLIENT)
                NT |= 128;
            if ((Extensions.NetscapeCertType.CertType & TElNetscapeCertType.NT_SSL_SERVER) == TElNetscapeCertType.NT_SSL_SERVER)
                NT |= 64;
            if ((Extensions.NetscapeCertType.CertType & TElNetscapeCertType.NT_SMIME) == TElNetscapeCertType.NT_SMIME)
                NT |= 32;
            if ((Extensions.NetscapeCertType.CertType & TElNetscapeCertType.NT_OBJSIGN) == TElNetscapeCertType.NT_OBJSIGN)
                NT |= 16;
            if ((Extensions.NetscapeCertType.CertType & TElNetscapeCertType.NT_ANY) == TElNetscapeCertType.NT_ANY)
                NT |= 4;
            if ((Extensions.NetscapeCertType.CertType & TElNetscapeCertType.NT_SSL_CA) == TElNetscapeCertType.NT_SSL_CA)
                NT |= 2;
            if ((Extensions.NetscapeCertType.CertType & TElNetscapeCertType.NT_SMIME_CA) == TElNetscapeCertType.NT_SMIME_CA)
                NT |= 1;
            SBUtils.__Global.SetLength(ref L, 1);
            L[0] = NT;
            return WriteExtension(__Global.SB_CERT_OID_NETSCAPE_CERT_TYPE, false, SBASN1.__Global.WriteBitString(L));
        }
        /// <summary>
        /// Converts the string to UTF-8 and writes it as IA5String (tag 0x16) content inside a
        /// non-critical extension. The temporary UTF-8 array is released afterwards.
        /// </summary>
        public byte[] WriteExtensionNetscapeString(byte[] AOID, string ANetStr)
        {
            byte[] Str = SBStrUtils.__Global.StrToUTF8(ANetStr);
            byte[] Result = WriteExtension(AOID, false, SBASN1.__Global.WritePrimitive(0x16, Str));
            SBUtils.__Global.ReleaseArray(ref Str);
            return Result;
        }
        /// <summary>
        /// Works like the string overload, but the bytes go in as given, with no conversion.
        /// </summary>
        public byte[] WriteExtensionNetscapeString(byte[] AOID, byte[] ANetStr)
        {
            return WriteExtension(AOID, false, SBASN1.__Global.WritePrimitive(0x16, ANetStr));
        }

        /// <summary>
        /// The key identifier is wrapped in an OCTET STRING, which WriteExtension wraps in a second
        /// OCTET STRING as the extension value.
        /// </summary>
        public byte[] WriteExtensionSubjectKeyIdentifier()
        {
            byte[] P = SBASN1.__Global.WriteOctetString(FCertificateExtensions.SubjectKeyIdentifier.KeyIdentifier);
            return WriteExtension(__Global.SB_CERT_OID_SUBJECT_KEY_IDENTIFIER, FCertificateExtensions.SubjectKeyIdentifier.Critical, P);
        }
        /// <summary>
        /// Encodes one policy entry as a SEQUENCE of its policy OID plus, if any qualifier was
        /// written, a SEQUENCE of qualifiers. A qualifier with a CPS URI becomes an OID plus an
        /// IA5String. Otherwise, one with organization, explicit text or notice numbers becomes an
        /// OID plus a user-notice SEQUENCE. A qualifier with none of these is skipped.
        /// </summary>
        public byte[] WritePolicyInformation(TElSinglePolicyInformation P)
        {
            TElByteArrayList L = new TElByteArrayList();
            TElByteArrayList PQ_L = new TElByteArrayList();
            // PQ_Val_L is scratch space for one qualifier and is cleared before each use, so
            // entries from the previous qualifier never carry into the next.
            TElByteArrayList PQ_Val_L = new TElByteArrayList();        
            try
            {
                L.Add(SBASN1.__Global.WriteOID(P.PolicyIdentifier));
                for (int i = 0; i <= (P.QualifierCount - 1); i++)
                {
                    TElSinglePolicyQualifier Q = P[i];
                    // A non-empty CPS URI takes precedence, and the user-notice fields of that
                    // qualifier are then ignored.
                    if (((Q.CPSURI != null) ? Q.CPSURI.Length : 0) > 0)
                    {
                        PQ_Val_L.Clear();
                        PQ_Val_L.Add(SBASN1.__Global.WriteOID(SBUtils.__Global.CreateByteArrayConst(SBConstants.__Global.OID_SBCRYPTOTOOLS_CERT_EXTENSION_POLICY_CPSURI)));
                        PQ_Val_L.Add(SBASN1.__Global.WriteStringPrimitive(0x16, Q.CPSURI));
                        PQ_L.Add(SBASN1.__Global.WriteListSequence(PQ_Val_L));                        
                    }
                    else
                    {
                        // The test reads the backing fields, while the writes below read the
                        // matching properties. Any one non-empty field is enough.
                        if (((Q.FUserNotice.FOrganization != null) ? Q.FUserNotice.FOrganization.Length : 0) > 0 ||
                        ((Q.FUserNotice.FExplicitText != null) ? Q.FUserNotice.FExplicitText.Length : 0) > 0 ||
                        ((Q.FUserNotice.FNoticeNumbers != null) ? ((Array)Q.FUserNotice.FNoticeNumbers).Length : 0) > 0)
                        {
                        
                            PQ_Val_L.Clear();
                            TElByteArrayList UN_L = new TElByteArrayList();
                            TElByteArrayList UN_Org_L = new TElByteArrayList();
                            TElByteArrayList UN_Org_NN_L = new TElByteArrayList();
                            PQ_Val_L.Add(SBASN1.__Global.WriteOID(SBUtils.__Global.CreateByteArrayConst(SBConstants.__Global.OID_SBCRYPTOTOOLS_CERT_EXTENSION_POLICY_UNOTICE)));

                            // Once a notice is written, the organization, the notice-number
                            // SEQUENCE and the explicit text are all included, even when some are
                            // empty. For notice numbers 1 and 2, the inner SEQUENCE holds two
                            // INTEGERs.
                            UN_Org_L.Add(SBASN1.__Global.WriteStringPrimitive(0x16, Q.UserNotice.Organization));
                            for (int j = 0; j <= (Q.UserNotice.NoticeNumbersCount - 1); j++)
                                UN_Org_NN_L.Add(SBASN1.__Global.WriteInteger(Q.UserNotice[j], 2));
                            UN_Org_L.Add(SBASN1.__Global.WriteListSequence(UN_Org_NN_L));
                            UN_L.Add(SBASN1.__Global.WriteListSequence(UN_Org_L));
                            // The explicit text is written as a VisibleString, while the
                            // organization uses tag 0x16, IA5String.
                            UN_L.Add(SBASN1.__Global.WriteVisibleString(Q.UserNotice.ExplicitText));
                            PQ_Val_L.Add(SBASN1.__Global.WriteListSequence(UN_L));

                            {
                              // The three nested lists are freed here, after their content has
                              // gone into PQ_Val_L.
                              object RefUN_L = UN_L;
                              SBUtils.__Global.FreeAndNil(ref RefUN_L);
                              UN_L = (TElByteArrayList)RefUN_L;
                            }

                            {
                              object RefUN_Org_L = UN_Org_L;
                              SBUtils.__Global.FreeAndNil(ref RefUN_Org_L);
                              UN_Org_L = (TElByteArrayList)RefUN_Org_L;
                            }

                            {
                              object RefUN_Org_NN_L = UN_Org_NN_L;
                              SBUtils.__Global.FreeAndNil(ref RefUN_Org_NN_L);
                              UN_Org_NN_L = (TElByteArrayList)RefUN_Org_NN_L;
                            }

                            PQ_L.Add(SBASN1.__Global.WriteListSequence(PQ_Val_L));


                        }
                    }
                }
                    
                    
                // The qualifiers SEQUENCE is added only if at least one qualifier was written. A
                // policy with none is just its OID inside a SEQUENCE.
                if (PQ_L.Count > 0)
                    L.Add(SBASN1.__Global.WriteListSequence(PQ_L));
                return SBASN1.__Global.WriteListSequence(L);    
            }
            finally
            {
               // All three lists are freed whether or not encoding threw.
               object LRef = L;
               SBUtils.__Global.FreeAndNil(ref LRef);
               L = (TElByteArrayList)LRef;
               
               LRef = PQ_L;
               SBUtils.__Global.FreeAndNil(ref LRef);
               PQ_L = (TElByteArrayList)LRef;

               LRef = PQ_Val_L;
               SBUtils.__Global.FreeAndNil(ref LRef);
               PQ_Val_L = (TElByteArrayList)LRef;
            }
        }
        /// <summary>
        /// Encodes one distribution point as a SEQUENCE of up to three optional parts: [0] point
        /// name, [1] reasons and [2] CRL issuer. Each part is appended to L only when it is marked
        /// in Included, and with nothing included the SEQUENCE is empty.
        /// </summary>
        public byte[] WriteDistributionPoint(TElDistributionPoint P)
        {
          byte[][] L = null; 
          byte[] Tag = null;
          SBUtils.__Global.SetLength(ref L,0);

          // The name needs both a non-empty list and the diPointName flag.
          if ((P.Name.Count > 0) && ((P.Included & TElDistributionPointIncluded.diPointName) == TElDistributionPointIncluded.diPointName))
          {
              TElASN1ConstrainedTag T = TElASN1ConstrainedTag.CreateInstance();
              try 
              {
                  P.Name.SaveToTag(T);
                  int I = 0;
                  T.SaveToBuffer(ref Tag, ref I);
                  SBUtils.__Global.SetLength(ref Tag,I);
                  T.SaveToBuffer(ref Tag, ref I);
                  SBUtils.__Global.SetLength(ref Tag,I);

                  // The first byte of the saved name becomes 0xA0. WritePrimitive then wraps it in
                  // a second 0xA0 element, giving a [0] distribution point that holds a [0] full
                  // name.
                  Tag[0] = 0xA0;
              }
              finally
              {
                 object TRef = T;
                 SBUtils.__Global.FreeAndNil(ref TRef);
                 T = (TElASN1ConstrainedTag)TRef;
              }


              // L is still empty here, so sizing it to 1 puts the name first.
              SBUtils.__Global.SetLength(ref L, 1);
              L[0] = SBASN1.__Global.WritePrimitive(0xA0, Tag);
          }

          if (((P.Included & TElDistributionPointIncluded.diReasons) == TElDistributionPointIncluded.diReasons))
          {
              // R collects the reason bits: rfUnspecified sets 0x8000, rfAACompromise sets 0x0001,
              // and the other seven flags fall between 0x0080 and 0x0002.
              UInt16 R = 0;
              if ((TElReasonFlags.rfUnspecified & P.ReasonFlags) == TElReasonFlags.rfUnspecified)
                  R |=  0x8000;
              if ((TElReasonFlags.rfCeaseOfOperation & P.ReasonFlags) == TElReasonFlags.rfCeaseOfOperation)
                  R |= 0x0080;
              if ((TElReasonFlags.rfAACompromise & P.ReasonFlags) == TElReasonFlags.rfAACompromise)
                  R |= 0x0001;
              if ((TElReasonFlags.rfAffiliationChanged & P.ReasonFlags) == TElReasonFlags.rfAffiliationChanged)
                  R |= 0x0040;
              if ((TElReasonFlags.rfCACompromise & P.ReasonFlags) == TElReasonFlags.rfCACompromise)
                  R |= 0x0020;
              if ((TElReasonFlags.rfCertificateHold & P.ReasonFlags) == TElReasonFlags.rfCertificateHold)
                  R |= 0x0010;
              if ((TElReasonFlags.rfKeyCompromise & P.ReasonFlags) == TElReasonFlags.rfKeyCompromise)
                  R |= 0x0008;
              if ((TElReasonFlags.rfPrivilegeWithdrawn & P.ReasonFlags) == TElReasonFlags.rfPrivilegeWithdrawn)
                  R |= 0x0004;
              if ((TElReasonFlags.rfSuperseded & P.ReasonFlags) == TElReasonFlags.rfSuperseded)
                  R |= 0x0002;

              // Only 0x8000 exceeds 255, so a two-byte BIT STRING is written only when
              // rfUnspecified is set. rfKeyCompromise alone gives R = 0x08 and a single byte 0x08.
              // With rfUnspecified added, R = 0x8008 and the word goes through
              // GetByteArrayFromWordLE.
              if (R > 255)
                  Tag = SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromWordLE(R));
              else
                  Tag = SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromByte((byte)R));
              // The BIT STRING tag becomes 0x81, implicit [1].
              Tag[0] = 0x81;
              // L grows by one and the new last slot takes the tag, so the reasons follow the name
              // when a name was added.
              SBUtils.__Global.SetLength(ref L,((L != null) ? ((Array)L).Length : 0 ) + 1);
              L[((L != null) ? ((Array)L).Length : 0) - 1] = Tag;
          }

          // The CRL issuer needs both a non-empty name list and the diCRLIssuer flag. Its saved
          // tag gets the first byte 0xA2, constructed [2].
          if ((P.CRLIssuer.Count > 0) && ((P.Included & TElDistributionPointIncluded.diCRLIssuer) == TElDistributionPointIncluded.diCRLIssuer))
          {
              TElASN1ConstrainedTag T = TElASN1ConstrainedTag.CreateInstance();
              try 
              {
                  P.CRLIssuer.SaveToTag(T);
                  int I = 0;
                  T.SaveToBuffer(ref Tag, ref I);
                  SBUtils.__Global.SetLength(ref Tag,I);
                  T.SaveToBuffer(ref Tag, ref I);
                  SBUtils.__Global.SetLength(ref Tag,I);

                  Tag[0] = 0xA2;
              }
              finally
              {
                 object TRef = T;
                 SBUtils.__Global.FreeAndNil(ref TRef);
                 T = (TElASN1ConstrainedTag)TRef;
              }

              SBUtils.__Global.SetLength(ref L,((L != null) ? ((Array)L).Length : 0 ) + 1);
              L[((L != null) ? ((Array)L).Length : 0) - 1] = Tag;
          }
          
          return SBASN1.__Global.WriteArraySequence(L);
        }
    
    /// <summary>
    /// Saves the attribute list into a constrained tag with tag 0x30, a SEQUENCE, and serializes it
    /// with the size-then-fill SaveToBuffer steps. The result is written as a non-critical
    /// extension.
    /// </summary>
    public byte[] WriteExtensionSubjectDirectoryAttributes()
    {   
      byte[] Val = null; 
      TElASN1ConstrainedTag T = TElASN1ConstrainedTag.CreateInstance();
      
      try 
      {
         SBPKCS7Utils.__Global.SaveAttributes(T, Extensions.SubjectDirectoryAttributes.Attributes, 0x30 );
         
         int I = 0;
         T.SaveToBuffer(ref Val, ref I);
         SBUtils.__Global.SetLength(ref Val, I);
         T.SaveToBuffer(ref Val, ref I);
         SBUtils.__Global.SetLength(ref Val, I);
      }
      finally
      {
         object TRef = T;
         SBUtils.__Global.FreeAndNil(ref TRef);
         T = (TElASN1ConstrainedTag)TRef;
      }

      return WriteExtension(__Global.SB_CERT_OID_SUBJECT_DIRECTORY_ATTRIBUTES, false, Val);
    }


        /// <summary>
        /// Returns the same object passed to the constructor, so builders that read Extensions and
        /// those that read FCertificateExtensions see one instance.
        /// </summary>
        public TElCertificateExtensions Extensions
        {
            get
            {
                return FCertificateExtensions;
            }
        }

        /// <summary>
        /// Only WriteExtensions reads this, at call time, so it can be changed between calls.
        /// </summary>
        public bool UseA3Prefix
        {
            get
            {
                return FUseA3Prefix;
            }
            set
            {
                FUseA3Prefix = value;
            }
        }

        /// <summary>
        /// A change affects later calls to WriteExtension and WriteExtensionBasicConstraints,
        /// including the calls made from inside WriteExtensions.
        /// </summary>
        public bool SaveDefaultASN1Tags
        {
            get
            {
                return FSaveDefaultASN1Tags;
            }
            set
            {
                FSaveDefaultASN1Tags = value;
            }

        }

    }
}
