/*
 * Helpers for OCSP clients: a shared, reference-counted OCSP client manager and the encodings an
 * OCSP request needs. GetOCSPCertID computes, with a chosen digest, the issuer-name hash and
 * issuer-key hash that identify a certificate, starting from either a certificate or a PKCS#7
 * signer. issuerNameHash and publicKeyHash are narrower versions; publicKeyHash always uses SHA-1.
 * The Write methods build DER pieces with SBASN1: a nonce extension, a general extension and a
 * hash AlgorithmIdentifier. The manager uses AddRef/Release counting, and creation goes through
 * InitializeOCSPClientManager.
 */
namespace SBOCSPClient
{
	using SBUtils;
	using SBASN1;
	using SBASN1Tree;
	using SBCertRetriever;
	using SBConstants;
	using SBCustomCertStorage;
	using SBHashFunction;
	using SBOCSPCommon;
	using SBPKCS7Utils;
	using SBSHA;
	using SBStrUtils;
	using SBTypes;
	using SBWinCertStorage;
	using SBX509;
    using SBCryptoProv;
    using System.Runtime.InteropServices;

	[ComVisible(true)]
	public class __Global
	{
        /// <summary>
        /// Shared manager and its use count; both are changed only under OCSPClientManagerUseLock
        /// or, for creation, the global lock.
        /// </summary>
        internal static TElOCSPClientManager OCSPClientManager = null;
		internal static int OCSPClientManagerUseCount = 0;
		private static readonly object OCSPClientManagerUseLock = new object();

        /// <summary>
        /// Option bits that combine by OR; both together give 0x3.
        /// </summary>
        public const int ocoIncludeVersion = 0x00000001;
		public const int ocoIncludeSupportedResponseTypes = 0x00000002;

		// errors
		
		/// <summary>
		/// The response is invalid.
		/// </summary>
		internal const string SInvalidOCSPResponse = "Invalid OCSP response";
		/// <summary>
		/// A single response is invalid.
		/// </summary>
		internal const string SInvalidSingleResponse = "Invalid single OCSP response";
		/// <summary>
		/// The reply is signed with an unsupported or unknown algorithm. 
		/// </summary>
		internal const string SUnsupportedSignatureAlgorithm = "Unsupported signature algorithm";
		/// <summary>
		/// Generic SBX509 serialization or deserialization error.
		/// </summary>
		internal const string SInternalOCSPSerializationError = "Internal OCSP serialization error";

		/// <summary>
		/// Creation goes through the global lock (see InitializeOCSPClientManager), and the use
		/// count is changed under a separate lock shared with OCSPClientManagerRelease.
		/// </summary>
		public static TElOCSPClientManager OCSPClientManagerAddRef()
		{
            // The use lock is held while InitializeOCSPClientManager takes the global lock, so the
            // locks are taken in that order.
            lock (OCSPClientManagerUseLock)
            {
            if (OCSPClientManager == null)
            {
                InitializeOCSPClientManager();
            }
            
            OCSPClientManagerUseCount++;
			
            return OCSPClientManager;
            }
		}

		public static void OCSPClientManagerRelease()
		{
            lock (OCSPClientManagerUseLock)
            {
			// Each AddRef needs one Release. At zero the manager is freed and the field set to
			// null, so the next AddRef creates a new one.
			OCSPClientManagerUseCount--;
			
            if (OCSPClientManagerUseCount == 0)
            {
                object t1 = OCSPClientManager;
                SBUtils.__Global.FreeAndNil(ref t1);
                OCSPClientManager = (TElOCSPClientManager)t1;
            }
            }
		}

        /// <summary>
        /// When Cert is null, the name hashed is Issuer's subject, which is the issuer name on any
        /// certificate that Issuer signed.
        /// </summary>
        public static void GetOCSPCertID(TElX509Certificate Cert, TElX509Certificate Issuer,
            int DigestAlg, ref byte[] aIssuerNameHash, ref byte[] IssuerKeyHash)
        {
            byte[] issuerName = null;
		    byte[] issuerKey = null;
            TElASN1ConstrainedTag node = TElASN1ConstrainedTag.CreateInstance();
            try
		    {
                if (Cert != null)
                    Cert.IssuerRDN.SaveToTag(node);
                else
                    Issuer.SubjectRDN.SaveToTag(node);
			    // SaveToBuffer runs twice. The first call, with no buffer, is relied on to report
			    // the encoded length in i; the buffer is then sized, the second call writes into
			    // it, and the last SetLength trims it to the final i.
			    int i = 0;
                node.SaveToBuffer(ref issuerName, ref i);
                SBUtils.__Global.SetLength(ref issuerName, i);
                node.SaveToBuffer(ref issuerName, ref i);
                SBUtils.__Global.SetLength(ref issuerName, i);
            }
		    finally 
		    {
                object t1 = node;
                SBUtils.__Global.FreeAndNil(ref t1);
                node = (TElASN1ConstrainedTag)t1;
		    }

		    // With no Issuer there is no key, and IssuerKeyHash becomes an empty array instead of
		    // a digest.
		    if (Issuer != null)
		    {
                int i = 0;
                Issuer.GetPublicKeyBlob(ref issuerKey, ref i);
                SBUtils.__Global.SetLength(ref issuerKey, i);
                Issuer.GetPublicKeyBlob(ref issuerKey, ref i);
                SBUtils.__Global.SetLength(ref issuerKey, i);
		    }
		    else
			    SBUtils.__Global.SetLength(ref issuerKey, 0);

		    // One hash object makes both digests: Finish gives the name hash, and Reset clears the
		    // state before the key is hashed.
		    TElHashFunction df = new TElHashFunction(DigestAlg, (TElCustomCryptoProvider)null);
		    try
		    {
			    // A null name is hashed as zero bytes.
			    df.Update(issuerName, 0, issuerName != null ? issuerName.Length : 0);
			    aIssuerNameHash = df.Finish();
                df.Reset();

                if ((issuerKey != null ? issuerKey.Length : 0) > 0)
                {
                    df.Update(issuerKey, 0, issuerKey != null ? issuerKey.Length : 0);
                    IssuerKeyHash = df.Finish();
                }
                else
                IssuerKeyHash = SBUtils.__Global.EmptyArray();
		    }
		    finally
		    {
                object t1 = df;
                SBUtils.__Global.FreeAndNil(ref t1);
                df = (TElHashFunction)t1;
		    }
        }

		/// <summary>
		/// Same steps as the certificate overload, except that the name comes from Signer.Issuer,
		/// so Issuer is used only for the key hash.
		/// </summary>
		public static void GetOCSPCertID(TElPKCS7Issuer Signer, TElX509Certificate Issuer,
            int DigestAlg, ref byte[] aIssuerNameHash, ref byte[] IssuerKeyHash)
		{
            byte[] issuerName = null;
		    byte[] issuerKey = null;
            
            TElASN1ConstrainedTag node = TElASN1ConstrainedTag.CreateInstance();
            try
		    {
                Signer.Issuer.SaveToTag(node);
			    int i = 0;
                node.SaveToBuffer(ref issuerName, ref i);
                SBUtils.__Global.SetLength(ref issuerName, i);
                node.SaveToBuffer(ref issuerName, ref i);
                SBUtils.__Global.SetLength(ref issuerName, i);
            }
		    finally
		    {
                object t1 = node;
                SBUtils.__Global.FreeAndNil(ref t1);
                node = (TElASN1ConstrainedTag)t1;
		    }

		    if (Issuer != null)
		    {
                int i = 0;
                Issuer.GetPublicKeyBlob(ref issuerKey, ref i);
                SBUtils.__Global.SetLength(ref issuerKey, i);
                Issuer.GetPublicKeyBlob(ref issuerKey, ref i);
                SBUtils.__Global.SetLength(ref issuerKey, i);
		    }
		    else
			    SBUtils.__Global.SetLength(ref issuerKey, 0);

		    TElHashFunction df = new TElHashFunction(DigestAlg, (TElCustomCryptoProvider)null);
		    try
		    {
			    df.Update(issuerName, 0, issuerName != null ? issuerName.Length : 0);
			    aIssuerNameHash = df.Finish();
                df.Reset();

                if ((issuerKey != null ? issuerKey.Length : 0) > 0)
                {
                    df.Update(issuerKey, 0, issuerKey != null ? issuerKey.Length : 0);
                    IssuerKeyHash = df.Finish();
                }
                else
                IssuerKeyHash = SBUtils.__Global.EmptyArray();
		    }
		    finally
		    {
                object t1 = df;
                SBUtils.__Global.FreeAndNil(ref t1);
                df = (TElHashFunction)t1;
		    }
		}

		/// <summary>
		/// Always SHA-1, returned as 20 bytes.
		/// </summary>
		internal static byte[] SHA1Digest(byte[] d)
		{
            TMessageDigest160 digest = SBSHA.__Global.HashSHA1(d);
			return SBUtils.__Global.DigestToBinary160(digest);
		}

		/// <summary>
		/// Hash_OID selects the digest. Only the first i bytes, the length left by the second
		/// SaveToBuffer, are hashed.
		/// </summary>
		internal static byte[] issuerNameHash(TElX509Certificate cert, byte[] Hash_OID)
		{
			byte[] name = null;
			byte[] result;

			TElASN1ConstrainedTag node = TElASN1ConstrainedTag.CreateInstance();
			cert.IssuerRDN.SaveToTag(node);
			int i = 0;
			node.SaveToBuffer(ref name, ref i);
			SBUtils.__Global.SetLength(ref name, i);
			node.SaveToBuffer(ref name, ref i);
			SBUtils.__Global.SetLength(ref name, i);

            TElHashFunction fun = new TElHashFunction(Hash_OID, (TElCustomCryptoProvider)null);
            object t1;
			try
			{
				fun.Update(name, 0, i);
                result = fun.Finish();
			}
			finally
			{
                t1 = fun;
                SBUtils.__Global.FreeAndNil(ref t1);
                fun = (TElHashFunction)t1;
			}
			SBUtils.__Global.ReleaseArray(ref name);

            t1 = node;
            SBUtils.__Global.FreeAndNil(ref t1);
            node = (TElASN1ConstrainedTag)t1;
            return result;
		}

		/// <summary>
		/// The key blob is always hashed with SHA-1, whatever digest is used elsewhere.
		/// </summary>
		internal static byte[] publicKeyHash(TElX509Certificate cert)
		{
			byte[] key;
			cert.GetPublicKeyBlob(out key);
			byte[] result = SHA1Digest(key);
			SBUtils.__Global.ReleaseArray(ref key);
			return result;
		}

		/// <summary>
		/// Builds SEQUENCE { SEQUENCE { OID nonce, OCTET STRING value } }, one nonce extension
		/// inside an outer sequence. The array is then cut to one slot that holds the inner
		/// sequence for the outer wrap.
		/// </summary>
		internal static byte[] WriteNonce(byte[] value)
		{
			byte[][] arr = null;

			SBUtils.__Global.SetLength(ref arr, 2);
			arr[0] = SBASN1.__Global.WriteOID(SBOCSPCommon.__Global.SB_OCSP_OID_NONCE);
			arr[1] = SBASN1.__Global.WriteOctetString(value);
			byte[] v1 = SBASN1.__Global.WriteArraySequence(arr);

			SBUtils.__Global.SetLength(ref arr, 1);
			arr[0] = v1;
			return SBASN1.__Global.WriteArraySequence(arr);
		}

		/// <summary>
		/// When valueType is 0, value is taken as already encoded and placed as is. Any other
		/// valueType is the tag byte of a primitive that wraps value; for example, 4 makes it an
		/// OCTET STRING.
		/// </summary>
		internal static byte[] WriteExtension(byte[] oid, byte[] value, int valueType)
		{
			byte[][] arr = null;

			SBUtils.__Global.SetLength(ref arr, 2);
			arr[0] = SBASN1.__Global.WriteOID(oid);
			if (valueType != 0)
				arr[1] = SBASN1.__Global.WritePrimitive((byte)valueType, value);
			else
				arr[1] = value;
			return SBASN1.__Global.WriteArraySequence(arr);
		}

		/// <summary>
		/// AlgorithmIdentifier made of the digest OID followed by an explicit NULL for its
		/// parameters.
		/// </summary>
		internal static byte[] WriteHashAlgorithm(byte[] Hash_Oid)
		{
			byte[][] arr = null;

			SBUtils.__Global.SetLength(ref arr, 2);
			arr[0] = SBASN1.__Global.WriteOID(Hash_Oid);
			arr[1] = SBASN1.__Global.WriteNULL();
			return SBASN1.__Global.WriteArraySequence(arr);
		}

        internal static void InitializeOCSPClientManager()
        {
           // The null check is repeated under the global lock, so at most one manager is created
           // even if this is called outside OCSPClientManagerAddRef.
           SBUtils.__Global.AcquireGlobalLock();
            try
            {
                if (OCSPClientManager == null)
                    OCSPClientManager = new TElOCSPClientManager();    
            }
            finally
            {
                SBUtils.__Global.ReleaseGlobalLock();
            }
        }
	}

    [ComVisible(true)]
    public class Unit : __Global
    {
    }

}
