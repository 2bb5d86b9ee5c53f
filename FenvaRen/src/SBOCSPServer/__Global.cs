/*
 * Builds DER pieces for OCSP responses: the nonce extension, an encoded name, the outer response
 * envelope with its status and optional basic response, and an algorithm identifier whose
 * parameters depend on the key material. Each writer encodes the child elements first and then
 * wraps them in sequences with the SBASN1 helpers. Temporary arrays are released once the wrapped
 * bytes exist. SHA1Digest turns a SHA-1 result into a byte array, and publicKeyHash applies it to
 * a certificate's public key blob.
 */
using System;
using System.Security.Cryptography;

using SBASN1;
using SBASN1Tree;
using SBCRL;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBDSA;
using SBOCSPCommon;
using SBOCSPClient;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBRDN;
using SBCustomCertStorage;
using System.Runtime.CompilerServices;
using SBX509;
using System.Net.NetworkInformation;
using SBSHA;
using System.Security;



namespace SBOCSPServer
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public static class __Global
    {
        public const Int32 osoIncludeVersion = 1;

        /// <summary>
        /// Produces SEQUENCE { SEQUENCE { OID SB_OCSP_OID_NONCE, OCTET STRING value } }, which is a
        /// one-entry extension list.
        /// </summary>
        internal static byte[] WriteNonce(byte[] value)
        {

            byte[][] t = null;
            try
            {
                SBUtils.__Global.SetLength(ref t, 2);
                t[0] = SBASN1.__Global.WriteOID((byte[])SBOCSPCommon.__Global.SB_OCSP_OID_NONCE);
                t[1] = SBASN1.__Global.WriteOctetString(value);
                byte[] tmp2 = SBASN1.__Global.WriteArraySequence(t);
                // The array is reused: it shrinks to one slot holding the inner sequence, which
                // the outer sequence then wraps.
                SBUtils.__Global.SetLength(ref t, 1);
                t[0] = tmp2;
                tmp2 = null;
                return SBASN1.__Global.WriteArraySequence(t);
            }
            finally
            {
                t = null;
            }
        }

        internal static byte[] WriteName(TElRelativeDistinguishedName n)
        {
            TElASN1ConstrainedTag t = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                n.SaveToTag(t);
                Int32 I = 0;
                byte[] tmp = null;

                // The first call passes a null buffer and size zero to learn the needed length in
                // I. The buffer is then sized to that length, the second call writes the encoding,
                // and the array is trimmed to the length actually written.
                t.SaveToBuffer(ref tmp, ref I);
                SBUtils.__Global.SetLength(ref tmp, I);
                t.SaveToBuffer(ref tmp, ref I);
                SBUtils.__Global.SetLength(ref tmp, I);
                return tmp;
            }
            finally
            {
                // FreeAndNil takes a ref Object, so the tag is passed through a temporary and the
                // nulled result is cast back.
                Object _26_Fobj = t;
                SBUtils.__Global.FreeAndNil(ref _26_Fobj);
                t = (TElASN1ConstrainedTag)(_26_Fobj);
            }
        }

        /// <summary>
        /// Encodes SEQUENCE { status, explicit-wrapped SEQUENCE { OID, OCTET STRING b } }. The
        /// second element is left out when b is empty, so the result then carries only the status.
        /// </summary>
        internal static byte[] WriteResponse(Int32 rs, byte[] b)
        {
            byte[][] tmp = null;
            byte[] encodedResponseStatus = null;
            byte[] responseAsSequence = null;
            try
            {
                SBUtils.__Global.SetLength(ref tmp, 2);
                SBUtils.__Global.SetLength(ref encodedResponseStatus, 3);
                // This is a hand-built ENUMERATED: tag 10, length 1, then the status byte, so rs =
                // 1 gives 0A 01 01. The byte cast keeps only the low 8 bits, so only values 0 to
                // 255 are encoded as given.
                encodedResponseStatus[0] = 10;
                encodedResponseStatus[1] = 1;
                encodedResponseStatus[2] = (byte)(rs);
                if (SBUtils.__Global.Length(b) > 0)
                {
                    tmp[0] = SBASN1.__Global.WriteOID((byte[])SBOCSPCommon.__Global.SB_OCSP_OID_BASIC_RESPONSE);
                    tmp[1] = SBASN1.__Global.WriteOctetString(b);
                    responseAsSequence = SBASN1.__Global.WriteExplicit(SBASN1.__Global.WriteArraySequence(tmp));
                    SBUtils.__Global.ReleaseArrays(ref tmp[0], ref tmp[1]);
                    // tmp is emptied and regrown to one slot so that the status is always the
                    // first element of the outer sequence.
                    SBUtils.__Global.SetLength(ref tmp, 0);
                }
                SBUtils.__Global.SetLength(ref tmp, 1);
                tmp[0] = encodedResponseStatus;
                if (SBUtils.__Global.Length(b) > 0)
                {
                    SBUtils.__Global.SetLength(ref tmp, 2);
                    tmp[1] = responseAsSequence;
                }
                byte[] RetVal = SBASN1.__Global.WriteArraySequence(tmp);
                SBUtils.__Global.ReleaseArray(ref tmp[0]);
                // tmp has a second slot only when a response body was added, so the second release
                // is guarded by the length.
                if (SBUtils.__Global.Length(tmp) == 2)
                    SBUtils.__Global.ReleaseArray(ref tmp[1]);

                return RetVal;
            }
            finally
            {
                tmp = null;
                SBUtils.__Global.ReleaseArrays(ref encodedResponseStatus, ref responseAsSequence);
            }
        }

        internal static byte[] SHA1Digest(byte[] d)
        {
            SBTypes.TMessageDigest160 dg = SBSHA.__Global.HashSHA1(d);
            return SBUtils.__Global.DigestToBinary160(dg);
        }

        /// <summary>
        /// Builds SEQUENCE { OID, parameters }. DSA key material contributes SEQUENCE { P, Q, G }.
        /// Otherwise the signature algorithm looked up from Hash_Oid selects PSS parameters (value
        /// 11), OAEP parameters (value 12) or NULL. The two RSA branches cast KeyMaterial to
        /// TElRSAKeyMaterial, so any other key type reaching them throws InvalidCastException.
        /// </summary>
        internal static byte[] WriteHashAlgorithm(byte[] Hash_Oid, TElPublicKeyMaterial KeyMaterial)
        {
            byte[][] tmp = null;
            byte[][] components = null;
            try
            {
                SBUtils.__Global.SetLength(ref tmp, 2);
                tmp[0] = SBASN1.__Global.WriteOID(Hash_Oid);
                // The DSA test comes before the OID lookup, so DSA material always gets P, Q and
                // G, whatever the OID maps to.
                if (KeyMaterial is TElDSAKeyMaterial)
                {
                    SBUtils.__Global.SetLength(ref components, 3);
                    components[0] = SBASN1.__Global.WriteInteger(((TElDSAKeyMaterial)KeyMaterial).P, 2);
                    components[1] = SBASN1.__Global.WriteInteger(((TElDSAKeyMaterial)KeyMaterial).Q, 2);
                    components[2] = SBASN1.__Global.WriteInteger(((TElDSAKeyMaterial)KeyMaterial).G, 2);
                    tmp[1] = SBASN1.__Global.WriteArraySequence(components);
                }
                else if (SBConstants.__Global.GetSigAlgorithmByOID(Hash_Oid) == 11)
                    tmp[1] = ((TElRSAKeyMaterial.MetaClass)((TElRSAKeyMaterial)KeyMaterial).GetMetaClass()).WritePSSParams(((TElRSAKeyMaterial)KeyMaterial).HashAlgorithm, ((TElRSAKeyMaterial)KeyMaterial).SaltSize, ((TElRSAKeyMaterial)KeyMaterial).MGFAlgorithm, ((TElRSAKeyMaterial)KeyMaterial).TrailerField);
                else if (SBConstants.__Global.GetSigAlgorithmByOID(Hash_Oid) == 12)
                    tmp[1] = ((TElRSAKeyMaterial.MetaClass)((TElRSAKeyMaterial)KeyMaterial).GetMetaClass()).WriteOAEPParams(((TElRSAKeyMaterial)KeyMaterial).HashAlgorithm, ((TElRSAKeyMaterial)KeyMaterial).MGFAlgorithm, ((TElRSAKeyMaterial)KeyMaterial).StrLabel);
                else
                    tmp[1] = SBASN1.__Global.WriteNULL();

                byte[] RetVal = SBASN1.__Global.WriteArraySequence(tmp);
                SBUtils.__Global.ReleaseArrays(ref tmp[0], ref tmp[1]);
                // components has three entries only when the DSA branch ran. In every other branch
                // it is still null.
                if (SBUtils.__Global.Length(components) == 3)
                    SBUtils.__Global.ReleaseArrays(ref components[0], ref components[1], ref components[2]);
                return RetVal;
            }
            finally
            {
                tmp = null;
                components = null;
            }
        }


        /// <summary>
        /// The digest covers the blob returned by GetPublicKeyBlob, and the blob is released as
        /// soon as it has been hashed.
        /// </summary>
        internal static byte[] publicKeyHash(TElX509Certificate cert)
        {
            byte[] pk;
            cert.GetPublicKeyBlob(out pk);
            byte[] hval = SHA1Digest(pk);
            SBUtils.__Global.ReleaseArray(ref pk);
            return hval;
        }
    }
}
