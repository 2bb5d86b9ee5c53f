/*
 * Holds the shared key-transport, signing, verification, MAC and digest helpers that derived
 * classes call while building or reading PKCS#7 messages. On the encrypting side FillRecipient
 * sets up a recipient record, then calls EncryptKey, which picks EncryptRSA, EncryptRSAOAEP or
 * EncryptGOST2001; RSA results then pass through AlignEncrypted. On the decrypting side DecryptKey
 * picks a method from the recipient's key-encryption OID. The Verify methods and SignRSA work on a
 * digest that was already computed, usually by CalculateDigest or CalculateDigests, which stream a
 * buffer, a data source or PKCS#7 content parts through hash functions and can raise progress
 * events. The provider manager, OAEP settings, alignment flag, GOST parameter set and last error
 * text are instance state used by all of these helpers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using SBUtils;
using SBX509;
using SBPKCS7;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBHashFunction;
using SBCryptoProv;
using SBPublicKeyCrypto;

namespace SBMessages
{
    /// <summary>
    /// The class starts no operation itself; every helper is protected. The instance fields below
    /// are the configuration those helpers read, and the place where CalculateDigest records the
    /// last error it caught.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
    [ToolboxItem(false)]
    [ComVisible(true)]
	public class TElMessageProcessor : SBUtils.TSBControlBase
    {
        /// <summary>
        /// Sentinel meaning that no OAEP hash was chosen. EncryptRSAOAEP leaves the hash from the
        /// certificate's key material in place when it receives this value. FillRecipient swaps it
        /// for the certificate's MGF hash or for HashAlgorithmSHA1 before it encrypts.
        /// </summary>
        private const int OptimalHashAlgorithm = 32767;
        private const int HashAlgorithmSHA1 = 28932;
        private const int MGF1Algorithm = 513;
        /// <summary>
        /// Public-key algorithm codes. EncryptKey and FillRecipient compare them with
        /// Certificate.PublicKeyAlgorithm, and DecryptKey compares them with the result of
        /// GetPKAlgorithmByOID, so both directions dispatch on the same values.
        /// </summary>
        private const int CertAlgorithmRSA = 0;
        private const int CertAlgorithmRSAOAEP = 12;
        private const int CertAlgorithmGOST2001 = 24;
        /// <summary>
        /// Error code carried by EElMessageUserCancelledError when a progress handler sets its
        /// cancel flag.
        /// </summary>
        private const int ErrorUserCancelled = 8213;

        /// <summary>
        /// Tag identifiers used when EncryptGOST2001 builds its key-agreement structure, and again
        /// when DecryptGOST2001 and DecryptRSAForSigner check the tags they parse.
        /// </summary>
        private const byte Asn1Sequence = 48;
        private const byte Asn1OctetString = 4;
        private const byte Asn1Oid = 6;
        private const byte Asn1BitString = 3;
        private const byte Asn1ContextConstructed = 160;

        protected internal SBUtils.TSBProgressEvent FOnProgress;
        /// <summary>
        /// Only CalculateDigest writes these fields, and the two codes are set only for
        /// ESecureBlackboxError. Nothing in this class clears them, so they keep the last failure
        /// until it is overwritten.
        /// </summary>
        protected internal string FErrorInfo;
        protected internal int FErrorInfoCode;
        protected internal int FErrorInfoSupplCode;
        /// <summary>
        /// Passed to the RSA, DSA, ECDSA, GOST verification, hash and factory objects created
        /// below. The GOST 2001 key-transport objects in EncryptGOST2001 and DecryptGOST2001 are
        /// constructed without it.
        /// </summary>
        protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
        /// <summary>
        /// When true, AlignEncrypted left-pads RSA encrypted keys with zero bytes up to the modulus
        /// length.
        /// </summary>
        protected internal bool FAlignEncryptedKey;
        protected internal int FOAEPHashAlgorithm;
        /// <summary>
        /// Set by SetGOSTParamSet. FillRecipient's GOST branch fills it from the certificate only
        /// when it is empty.
        /// </summary>
        protected internal byte[] FGOSTParamSet;
        /// <summary>
        /// When true, plain RSA certificates get OAEP key transport too, not only RSA-OAEP
        /// certificates. EncryptKey and FillRecipient test the same condition, so their branches
        /// always agree.
        /// </summary>
        protected bool FUseOAEP;

        protected internal void SetGOSTParamSet(byte[] V)
        {
            FGOSTParamSet = SBUtils.__Global.CloneArray(V);
        }

        protected void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
        {
            FCryptoProviderManager = Value;
        }

        public TElMessageProcessor() : this(null)
        {
        }

        public TElMessageProcessor(Component AOwner)
        {
            // Starts at the sentinel, so the OAEP hash is chosen automatically until
            // OAEPHashAlgorithm is assigned.
            FOAEPHashAlgorithm = OptimalHashAlgorithm;
        }

        public string ErrorInfo
        {
            get { return FErrorInfo; }
        }

        public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
        {
            get { return FCryptoProviderManager; }
            set { SetCryptoProviderManager(value); }
        }

        public bool AlignEncryptedKey
        {
            get { return FAlignEncryptedKey; }
            set { FAlignEncryptedKey = value; }
        }

        public int OAEPHashAlgorithm
        {
            get { return FOAEPHashAlgorithm; }
            // Assigning OptimalHashAlgorithm restores automatic selection. Any other value goes
            // unchanged into the OAEP parameters FillRecipient writes and into EncryptRSAOAEP.
            set { FOAEPHashAlgorithm = value; }
        }

        /// <summary>
        /// Fired through DoProgress while CalculateMAC and CalculateDigests read data. A handler
        /// that sets its cancel flag aborts the work with EElMessageUserCancelledError.
        /// </summary>
        public event SBUtils.TSBProgressEvent OnProgress
        {
            add { FOnProgress += value; }
            remove { FOnProgress -= value; }
        }

        /// <summary>
        /// Encrypts Key under the certificate's RSA public key with PKCS#1 padding. It returns true
        /// only when no exception escaped. If DefaultExceptionHandler returns false the exception
        /// is swallowed and the result stays false; if it returns true the exception is rethrown.
        /// </summary>
        protected bool EncryptRSA(byte[] Key, SBX509.TElX509Certificate Certificate, 
            ref byte[] EncryptedKey)
        {
            bool result = false;
			try
            {
                TElRSAPublicKeyCrypto rsa = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
				try
                {
                    // The key is held in an object created here, so the finally block frees that
                    // object and not the certificate's key material.
                    TElRSAKeyMaterial publicRSAKey = new TElRSAKeyMaterial(FCryptoProviderManager, null);
					try
                    {
                        // Getting a public key from a certificate
                        publicRSAKey.Assign(Certificate.KeyMaterial);
                        // Initializing an RSA component with the public key
                        rsa.KeyMaterial = publicRSAKey;
                        rsa.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
                        // Deteriming the memory required to hold the encrypted key
                        int outlen = 0;
                        // Two-pass output sizing: the first call, with outlen at 0, leaves the
                        // needed size in outlen. SetLength then sizes the array, the second call
                        // fills it, and the last SetLength trims it to the bytes written. The same
                        // pattern is used for every Encrypt, Decrypt, SignDetached and
                        // SaveToBuffer call in this class.
                        rsa.Encrypt(Key, 0, Key != null ? Key.Length : 0, ref EncryptedKey, 0, ref outlen);
                        SBUtils.__Global.SetLength(ref EncryptedKey, outlen);
                        // Encrypting the key
                        rsa.Encrypt(Key, 0, Key != null ? Key.Length : 0, ref EncryptedKey, 0, ref outlen);
                        SBUtils.__Global.SetLength(ref EncryptedKey, outlen);
                    }
					finally
                    {
						// FreeAndNil takes an object by reference, so the typed local is copied
						// into an object variable, freed and nulled, then cast back. Every finally
						// block here uses this pattern.
						object TempObj = publicRSAKey;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
						publicRSAKey = (TElRSAKeyMaterial)TempObj;
                    }
                }
				finally
                {
					object TempObj = rsa;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
					rsa = (TElRSAPublicKeyCrypto)TempObj;
                }
                
                // Reached only when nothing was thrown; a swallowed exception skips this
                // assignment.
                result = true;
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
            }
            return result;
        }

        /// <summary>
        /// Same flow as EncryptRSA, but the crypto type is OAEP and the caller's HashAlg can
        /// override the hash carried by the certificate's key material.
        /// </summary>
        protected bool EncryptRSAOAEP(byte[] Key, SBX509.TElX509Certificate Certificate, int HashAlg, 
            ref byte[] EncryptedKey)
        {
            bool result = false;
			try
            {
                TElRSAPublicKeyCrypto rsa = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
				try
                {
                    TElRSAKeyMaterial publicRSAKey = new TElRSAKeyMaterial(FCryptoProviderManager, null);
					try
                    {
                        // Getting a public key from a certificate
                        publicRSAKey.Assign(Certificate.KeyMaterial);
                        // Initializing an RSA component with the public key
                        rsa.KeyMaterial = publicRSAKey;
                        rsa.CryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
                        // Setting output hash algorithm
                        if (HashAlg != OptimalHashAlgorithm)
                        {
                            publicRSAKey.HashAlgorithm = HashAlg;
                            rsa.HashAlgorithm = HashAlg;
                        }
                        // Deteriming the memory required to hold the encrypted key
                        int outlen = 0;
                        rsa.Encrypt(Key, 0, Key != null ? Key.Length : 0, ref EncryptedKey, 0, ref outlen);
                        SBUtils.__Global.SetLength(ref EncryptedKey, outlen);
                        // Encrypting the key
                        rsa.Encrypt(Key, 0, Key != null ? Key.Length : 0, ref EncryptedKey, 0, ref outlen);
                        SBUtils.__Global.SetLength(ref EncryptedKey, outlen);
                    }
					finally
                    {
						object TempObj = publicRSAKey;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
						publicRSAKey = (TElRSAKeyMaterial)TempObj;
                    }
                }
				finally
                {
					object TempObj2 = rsa;
                    SBUtils.__Global.FreeAndNil(ref TempObj2);
					rsa = (TElRSAPublicKeyCrypto)TempObj2;
                }
                result = true;
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
            }
            return result;
        }

        /// <summary>
        /// Runs GOST 2001 key transport: it generates an ephemeral key pair in the certificate's
        /// parameter sets, encrypts Key by key agreement, and DER-encodes the encrypted key, MAC,
        /// parameter OID, algorithm identifier, ephemeral public key and UKM into EncryptedKey.
        /// Unlike the RSA helpers it catches no exceptions. Early returns give false, but the outer
        /// finally still releases the work arrays.
        /// </summary>
        protected bool EncryptGOST2001(byte[] Key, SBX509.TElX509Certificate Certificate, ref byte[] EncryptedKey)
        {
            byte[] Mac = null;
            // UKM starts as an empty array and is replaced by the value produced during
            // encryption. ReleaseArrays in the outer finally clears it together with the other
            // buffers.
            byte[] UKM = SBUtils.__Global.EmptyArray();
            byte[] EK = null;
            byte[] SenderPublicKeyInfo = null;
            byte[] cekenc = null;
            bool result = false;
			try
            {
                TElGOST2001KeyMaterial senderKeyPair = new TElGOST2001KeyMaterial();
                TElGOST2001PublicKeyCrypto enc = new TElGOST2001PublicKeyCrypto();
				try
                {
                    // create key material
                    senderKeyPair.ParamSet = (Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).ParamSet;
                    senderKeyPair.DigestParamSet = (Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).DigestParamSet;
                    senderKeyPair.EncryptionParamSet = (Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).EncryptionParamSet;
                    // Generate is called only after all three parameter sets are copied from the
                    // certificate's key, so the ephemeral pair uses the same parameters as the
                    // recipient's key.
                    senderKeyPair.Generate();

                    // calculate key via GOST2001 agreement
                    enc.KeyMaterial = senderKeyPair;
                    // 64 is the buffer length given to SavePublic. The second SavePublic below
                    // must return exactly 64 bytes, and DecryptGOST2001 requires the same length
                    // for the key it reads back.
                    int len = 64;
                    SBUtils.__Global.SetLength(ref SenderPublicKeyInfo, len);
                    ((object)Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).SavePublic(ref SenderPublicKeyInfo, 0, ref len);
                    enc.EphemeralKey = SenderPublicKeyInfo;

                    // perform key agreement
                    len = 0;
                    enc.Encrypt(Key, 0, (Key != null) ? Key.Length : 0, ref EK, 0, ref len);
                    SBUtils.__Global.SetLength(ref EK, len);
                    enc.Encrypt(Key, 0, (Key != null) ? Key.Length : 0, ref EK, 0, ref len);
                    SBUtils.__Global.SetLength(ref EK, len);
                    // If the second pass writes nothing, the method returns false. Only after a
                    // successful Encrypt are the MAC and UKM it produced read from enc.
                    if (len == 0)
                        return result;

                    // get our artifacts
                    Mac = enc.CEKMAC;
                    UKM = enc.UKM;

                    // get the sender's ephemeral public key
                    len = 64;
                    SBUtils.__Global.SetLength(ref SenderPublicKeyInfo, len);
                    // Reuses SenderPublicKeyInfo, which until now held the certificate's public
                    // key given as EphemeralKey, for the generated pair's public key. That public
                    // key is what ends up in the BIT STRING below.
                    senderKeyPair.SavePublic(ref SenderPublicKeyInfo, 0, ref len);
                    if (len != 64)
                        return result;
                }
				finally
                {
					// Both objects are freed before encoding; the encoding below uses only the
					// arrays already taken from them.
					object TempObj = senderKeyPair;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
					senderKeyPair = (TElGOST2001KeyMaterial)TempObj;
					TempObj = enc;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
					enc = (TElGOST2001PublicKeyCrypto)TempObj;
                }

                // encode everything
                TElASN1ConstrainedTag sender_info = TElASN1ConstrainedTag.CreateInstance();
				try
                {
                    // Built layout: SEQUENCE { SEQUENCE { OCTET STRING encrypted key, OCTET STRING
                    // MAC }, [0] { OID encryption parameter set, [0] { algorithm identifier, BIT
                    // STRING public key }, OCTET STRING UKM } }. DecryptGOST2001 checks for
                    // exactly this shape.
                    sender_info.TagId = Asn1Sequence;
                    // AddField(true) adds a constructed child and AddField(false) a simple one,
                    // matching the ConstrainedTag and SimpleTag casts. The returned index is
                    // passed straight to GetField to reach the new tag.
                    TElASN1ConstrainedTag seq = (TElASN1ConstrainedTag)sender_info.GetField(sender_info.AddField(true));
                    seq.TagId = Asn1Sequence;
                    // create the RecipientEncryptedKeys/encryptedKey structure
                    TElASN1SimpleTag tag = (TElASN1SimpleTag)seq.GetField(seq.AddField(false));
                    tag.TagId = Asn1OctetString;
                    tag.Content = EK;
                    tag = (TElASN1SimpleTag)seq.GetField(seq.AddField(false));
                    tag.TagId = Asn1OctetString;
                    tag.Content = Mac;
                    // create the RecipientEncryptedKeys/KeyAgreementDetails/
                    //             originatorKeyInfo
                    seq = (TElASN1ConstrainedTag)sender_info.GetField(sender_info.AddField(true));
                    seq.TagId = Asn1ContextConstructed;  
                    // encode our algorithm
                    tag = (TElASN1SimpleTag)seq.GetField(seq.AddField(false));
                    tag.TagId = Asn1Oid;
                    tag.Content = ((object)Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).EncryptionParamSet;
                    TElASN1ConstrainedTag algseq = (TElASN1ConstrainedTag)seq.GetField(seq.AddField(true));
                    algseq.TagId = Asn1ContextConstructed;
                    // The first child of algseq is added empty and then filled by SaveToTag with
                    // the certificate's public key algorithm identifier. The BIT STRING is added
                    // second, giving the two-field shape the decoder expects.
                    algseq.AddField(true);
                    ((TElAlgorithmIdentifier)Certificate.PublicKeyAlgorithmIdentifier).SaveToTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(algseq.GetField(0)));
                    tag = (TElASN1SimpleTag)algseq.GetField(algseq.AddField(false));
                    tag.TagId = Asn1BitString;
                    // The BIT STRING content is a zero unused-bits byte, the octet-string tag 4, a
                    // one-byte length, then the key. Example: a 64-byte key gives 67 bytes, [0, 4,
                    // 64, key...]. A single length byte is a valid DER length only below 128, and
                    // the 64-byte check above keeps the key within that limit.
                    SBUtils.__Global.SetLength(ref cekenc, ((SenderPublicKeyInfo != null) ? (int)SenderPublicKeyInfo.Length : 0) + 3);
                    Buffer.BlockCopy(SenderPublicKeyInfo, 0, cekenc, 3, SenderPublicKeyInfo != null ?
                        SenderPublicKeyInfo.Length : 0);
                    cekenc[0] = 0;
                    cekenc[1] = 4;
                    cekenc[2] = (SenderPublicKeyInfo != null) ? (byte)SenderPublicKeyInfo.Length : (byte)0;
                    tag.Content = (byte[])cekenc.Clone();
                    // create the RecipientEncryptedKeys/KeyAgreementDetails/
                    //             ukm
                    tag = (TElASN1SimpleTag)seq.GetField(seq.AddField(false));
                    tag.TagId = Asn1OctetString;
                    tag.Content = SBUtils.__Global.CloneArray(UKM);

                    // encode the data to a new buffer
                    int l = 0;
                    // Two-pass encoding: the first SaveToBuffer reports the size in l, and the
                    // second writes the bytes into the sized EncryptedKey.
                    sender_info.SaveToBuffer(ref EncryptedKey, 0, ref l);
                    SBUtils.__Global.SetLength(ref EncryptedKey, l);
                    sender_info.SaveToBuffer(ref EncryptedKey, 0, ref l);
                    SBUtils.__Global.SetLength(ref EncryptedKey, l);
                }
				finally
                {
					object TempObj2 = sender_info;
                    SBUtils.__Global.FreeAndNil(ref TempObj2);
					sender_info = (TElASN1ConstrainedTag)TempObj2;
                }

                // Set only after the whole structure has been encoded. Every early return above
                // still passes through the finally that releases the arrays.
                result = true;
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref EK, ref UKM, ref Mac, ref SenderPublicKeyInfo, ref cekenc);
            }
            return result;
        }

        /// <summary>
        /// Signs an already computed digest with PKCS#1 using the certificate's key material.
        /// Unlike the other helpers, result starts true and becomes false only when an exception is
        /// swallowed.
        /// </summary>
        protected bool SignRSA(SBX509.TElX509Certificate Certificate, byte[] Digest, byte[] OID, ref byte[] EncryptedDigest)   
        {
            bool result = true;
            try
            {
                TElRSAPublicKeyCrypto rsa = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
				try
                {
                    TElRSAKeyMaterial privateRSAKey = new TElRSAKeyMaterial(FCryptoProviderManager, null);
					try
                    {
                        privateRSAKey.Assign(Certificate.KeyMaterial);
                        rsa.KeyMaterial = privateRSAKey;
                        // HashFuncOID and HashAlgorithm both come from the caller's OID, so OID
                        // must name the algorithm that produced Digest. InputIsHash tells the
                        // crypto object that Digest is already a hash.
                        rsa.UseAlgorithmPrefix = true;
                        rsa.HashFuncOID = OID;
                        rsa.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(OID, false);
                        rsa.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
                        rsa.InputIsHash = true;
                        // Deteriming the memory required to hold the encrypted key
                        int outlen = 0;
                        rsa.SignDetached(Digest, 0, Digest != null ? Digest.Length : 0, ref EncryptedDigest, 0, ref outlen);
                        SBUtils.__Global.SetLength(ref EncryptedDigest, outlen);
                        // Encrypting the key
                        rsa.SignDetached(Digest, 0, Digest != null ? Digest.Length : 0, ref EncryptedDigest, 0, ref outlen);
                        SBUtils.__Global.SetLength(ref EncryptedDigest, outlen);
                    }
					finally
                    {
						object TempObj = privateRSAKey;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
						privateRSAKey = (TElRSAKeyMaterial)TempObj;
                    }
                }
				finally
                {
					object TempObj2 = rsa;
                    SBUtils.__Global.FreeAndNil(ref TempObj2);
					rsa = (TElRSAPublicKeyCrypto)TempObj2;
                }
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                else
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// Recovers the content-encryption key from Recipient.EncryptedKey with the certificate's
        /// RSA key, using the crypto object's default type. The result is true when no exception
        /// escaped, even if the decrypted key is empty.
        /// </summary>
        protected bool DecryptRSA(SBX509.TElX509Certificate Certificate, TElPKCS7Recipient Recipient,
            ref byte[] Key)
        {
            bool result = false;
			try
            {
                TElRSAPublicKeyCrypto rsa = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
				try
                {
                    TElRSAKeyMaterial privateRSAKey = new TElRSAKeyMaterial(FCryptoProviderManager, null);
					try
                    {
                        // Getting a private key from a certificate
                        privateRSAKey.Assign(Certificate.KeyMaterial);
                        // Initializing an RSA component with the private key
                        rsa.KeyMaterial = privateRSAKey;
                        byte[] buf = SBUtils.__Global.CloneArray(Recipient.EncryptedKey);
                        // Deteriming the memory required to hold the encrypted key
                        int outlen = 0;
                        rsa.Decrypt(buf, 0, buf != null ? buf.Length : 0, ref Key, 0, ref outlen);
                        SBUtils.__Global.SetLength(ref Key, outlen);
                        // Decrypting the key
                        rsa.Decrypt(buf, 0, buf != null ? buf.Length : 0, ref Key, 0, ref outlen);
                        SBUtils.__Global.SetLength(ref Key, outlen);
                    }
					finally
                    {
						object TempObj = privateRSAKey;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
						privateRSAKey = (TElRSAKeyMaterial)TempObj;
                    }
                }
				finally
                {
					object TempObj2 = rsa;
                    SBUtils.__Global.FreeAndNil(ref TempObj2);
					rsa = (TElRSAPublicKeyCrypto)TempObj2;
                }
                
                result = true;
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
            }
            return result;
        }

        /// <summary>
        /// OAEP counterpart of DecryptRSA. The OAEP parameters are read from the recipient's
        /// algorithm identifier, not from this instance's settings.
        /// </summary>
        protected bool DecryptRSAOAEP(SBX509.TElX509Certificate Certificate, TElPKCS7Recipient Recipient, ref byte[] Key)
        {
            bool result;
			try
            {
                TElRSAPublicKeyCrypto rsa = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
				try
                {
                    TElRSAKeyMaterial privateRSAKey = new TElRSAKeyMaterial(FCryptoProviderManager, null);
					try
                    {
                        // Getting a private key from a certificate
                        privateRSAKey.Assign(Certificate.KeyMaterial);
                        // Only an OAEP algorithm identifier carries MGF and hash parameters. For
                        // any other identifier type, the key material keeps what Assign copied
                        // from the certificate. MGFHashAlgorithm is turned into an MGF algorithm
                        // value by MGF1AlgorithmByHash.
                        if (Recipient.KeyEncryptionAlgorithmIdentifier is TElRSAOAEPAlgorithmIdentifier)
                        {
                            TElRSAOAEPAlgorithmIdentifier rsaoaepAID = Recipient.KeyEncryptionAlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier;
                            privateRSAKey.MGFAlgorithm = SBConstants.__Global.MGF1AlgorithmByHash(rsaoaepAID.MGFHashAlgorithm);
                            privateRSAKey.HashAlgorithm = rsaoaepAID.HashAlgorithm;
                        }
                        // Initializing an RSA component with the private key
                        rsa.KeyMaterial = privateRSAKey;
                        rsa.CryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
                        byte[] buf = SBUtils.__Global.CloneArray(Recipient.EncryptedKey);
                        // Deteriming the memory required to hold the encrypted key
                        int outlen = 0;
                        rsa.Decrypt(buf, 0, buf != null ? buf.Length : 0, ref Key, 0, ref outlen);
                        SBUtils.__Global.SetLength(ref Key, outlen);
                        // Decrypting the key
                        rsa.Decrypt(buf, 0, buf != null ? buf.Length : 0, ref Key, 0, ref outlen);
                        SBUtils.__Global.SetLength(ref Key, outlen);
                    }
					finally
                    {
						object TempObj2 = privateRSAKey;
                        SBUtils.__Global.FreeAndNil(ref TempObj2);
						privateRSAKey = (TElRSAKeyMaterial)TempObj2;
                    }
                }
				finally
                {
					object TempObj3 = rsa;
                    SBUtils.__Global.FreeAndNil(ref TempObj3);
					rsa = (TElRSAPublicKeyCrypto)TempObj3;
                }
                result = true;
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                else
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// Recovers the digest from the signer's RSA signature using the certificate's public key
        /// </summary>
        /// <param name="Certificate">
        /// Certificate that holds the RSA public key.
        /// </param>
        /// <param name="Signer">
        /// TElPKCS7Signer object that holds the encrypted digest.
        /// </param>
        /// <param name="Digest">
        /// Recovered digest.
        /// </param>
        /// <returns>
        /// True if the digest was recovered
        /// False otherwise</returns>
        protected bool DecryptRSAForSigner(SBX509.TElX509Certificate Certificate, TElPKCS7Signer Signer,
            ref byte[] Digest)
        {
            byte[] mod = null;
            byte[] exp = null;
            byte[] buf = null;
			try
            {
                bool result = false;
                int modSize = 0, expSize = 0;
                // Both buffers start empty with zero sizes, so the first GetRSAParams call only
                // fills in the sizes. A certificate that yields no modulus or exponent leaves a
                // size at 0 or below, and the method returns false.
                SBUtils.__Global.SetLength(ref mod, modSize);
                SBUtils.__Global.SetLength(ref exp, expSize);
                Certificate.GetRSAParams(ref exp, ref expSize, ref mod, ref modSize);
                if ((modSize <= 0) || (expSize <= 0))
                    return result;
                SBUtils.__Global.SetLength(ref mod, modSize);
                SBUtils.__Global.SetLength(ref exp, expSize);
                // Getting RSA parameters from the originator's certificate
                if (!Certificate.GetRSAParams(ref exp, ref expSize, ref mod, ref modSize))
                    return result;

                // Processing the signature with this public key
                int bufSize = expSize;
                // bufSize starts at expSize and is passed by reference, so SBRSA.Decrypt can
                // change it. The SetLength after the call trims buf to that length.
                SBUtils.__Global.SetLength(ref buf, bufSize);
                if (!SBRSA.__Global.Decrypt(Signer.EncryptedDigest, exp, mod, ref buf, ref bufSize, null))
                    return result;
                SBUtils.__Global.SetLength(ref buf, bufSize);
                // Getting the signature from the encrypted padded buffer
                TElASN1ConstrainedTag TmpAsn = TElASN1ConstrainedTag.CreateInstance();
				try
                {
                    // If the decrypted block parses as ASN.1, it must be a SEQUENCE of exactly two
                    // fields whose second is a simple OCTET STRING. That octet string becomes
                    // Digest, and the first field is not examined; any other parsed shape returns
                    // false. A block that does not parse is returned whole as Digest.
                    if (TmpAsn.LoadFromBuffer(buf))
                    {
                        if ((TmpAsn.Count <= 0) || !TmpAsn.GetField(0).IsConstrained)
                            return result;
                        TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)(TmpAsn.GetField(0));
                        if ((Seq.TagId != Asn1Sequence) || 
                            (Seq.Count != 2))
                            return result;
                        if (Seq.GetField(1).IsConstrained ||
                            (Seq.GetField(1).TagId != Asn1OctetString))
                            return result;
                        Digest = ((TElASN1SimpleTag)(Seq.GetField(1))).Content;
                    }
                    else
                    {
                        Digest = buf;
                    }
                }
				finally
                {
					object TempObj = TmpAsn;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
					TmpAsn = (TElASN1ConstrainedTag)TempObj;
                }

                return true;
            }
            finally
            {
                // Only mod and exp are released here, because buf can be handed back to the caller
                // as Digest.
                SBUtils.__Global.ReleaseArrays(ref mod, ref exp);
            }
        }

        /// <summary>
        /// Parses the key-agreement structure written by EncryptGOST2001 from
        /// Recipient.EncryptedKey. It checks that the sender's algorithm parameters match the
        /// recipient's, then decrypts with the certificate's key, the sender's public key, the UKM
        /// and the MAC. Any format mismatch returns false; exceptions are not caught here.
        /// </summary>
        protected bool DecryptGOST2001(SBX509.TElX509Certificate Certificate, TElPKCS7Recipient Recipient, ref byte[] Key)
        {
            int offset = 0;
            bool result = false;
            byte[] EK = SBUtils.__Global.CloneArray(Recipient.EncryptedKey);
            TElASN1ConstrainedTag Seq = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // A negative return from LoadFromBufferSingle skips all parsing and returns false.
                // After loading, Seq must have exactly one child, the outer SEQUENCE.
                if (Seq.LoadFromBufferSingle(EK, 0, EK != null ? EK.Length : 0) >= 0) 
                {
                    // parse format
                    if (Seq.Count != 1 || !Seq.GetField(0).CheckType(Asn1Sequence, true))
                        return result;
                    TElASN1ConstrainedTag recipientEncryptedKeys = (TElASN1ConstrainedTag)Seq.GetField(0);

                    // The outer SEQUENCE must have exactly two children: the encrypted-key
                    // SEQUENCE and the [0] key-agreement details.
                    if (recipientEncryptedKeys.Count != 2 || !recipientEncryptedKeys.GetField(0).CheckType(Asn1Sequence, true) || !recipientEncryptedKeys.GetField(1).CheckType(Asn1ContextConstructed, true))
                        return result;

                    TElASN1ConstrainedTag encryptedKey = (TElASN1ConstrainedTag)recipientEncryptedKeys.GetField(0);
                    // Two or three fields are accepted. The encrypted key and MAC come from the
                    // first two, and a third field is ignored.
                    if (encryptedKey.Count < 2 || encryptedKey.Count > 3)
                        return result;
                    if (!encryptedKey.GetField(0).CheckType(Asn1OctetString, false))
                        return result;
                    byte[] EncryptedK = ((TElASN1SimpleTag)(encryptedKey.GetField(0))).Content;
                    if (!encryptedKey.GetField(1).CheckType(Asn1OctetString, false))
                        return result;
                    byte[] Mac = ((TElASN1SimpleTag)(encryptedKey.GetField(1))).Content;

                    // Re-reads the [0] element from the root instead of reusing
                    // recipientEncryptedKeys. It must hold an OID, a nested [0] and an OCTET
                    // STRING UKM, in that order. The OID's type is checked but its value is never
                    // read.
                    TElASN1ConstrainedTag keyAgreementDetails = (TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Seq.GetField(0)).GetField(1);
                    if (keyAgreementDetails.Count != 3)
                        return result;
                    if (!keyAgreementDetails.GetField(0).CheckType(Asn1Oid, false))
                        return result;
                    if (!keyAgreementDetails.GetField(2).CheckType(Asn1OctetString, false))
                        return result;
                    byte[] ukm = ((TElASN1SimpleTag)(keyAgreementDetails.GetField(2))).Content;
                    if (!keyAgreementDetails.GetField(1).CheckType(Asn1ContextConstructed, true))
                        return result;
                    // From here, keyAgreementDetails refers to the nested [0], which must be an
                    // algorithm identifier SEQUENCE followed by a BIT STRING holding the sender's
                    // public key.
                    keyAgreementDetails = (TElASN1ConstrainedTag)((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Seq.GetField(0)).GetField(1)).GetField(1);
                    if (keyAgreementDetails.Count != 2)
                        return result;
                    if (!keyAgreementDetails.GetField(0).CheckType(Asn1Sequence, true))
                        return result;
                    if (!keyAgreementDetails.GetField(1).CheckType(Asn1BitString, false))
                        return result;
                    
                    // sender's public key algorithm
                    TElAlgorithmIdentifier alg = TElAlgorithmIdentifier.CreateFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(keyAgreementDetails.GetField(0)));
                    // A tag that CreateFromTag cannot turn into an identifier returns false before
                    // any comparison.
                    if (alg == null)
                        return result;

                    // alg is freed in the finally whether the checks pass or return false.
                    try
                    {
                        // check alg consistency
                        if (!(alg is TElGOST3410AlgorithmIdentifier))
                            return result;
                        TElGOST3410AlgorithmIdentifier alg1 = (TElGOST3410AlgorithmIdentifier)alg;
                        TElGOST3410AlgorithmIdentifier alg2 = Recipient.KeyEncryptionAlgorithmIdentifier as TElGOST3410AlgorithmIdentifier;
                        // All three parameter sets of the sender's identifier must equal those in
                        // the recipient's key-encryption identifier, byte for byte. Any difference
                        // returns false before decryption.
                        if (!SBUtils.__Global.CompareContent(alg1.PublicKeyParamSet, alg2.PublicKeyParamSet) || 
                            !SBUtils.__Global.CompareContent(alg1.EncryptionParamSet, alg2.EncryptionParamSet) || 
                            !SBUtils.__Global.CompareContent(alg1.DigestParamSet, alg2.DigestParamSet))
                            return result;
                    }
                    finally
                    {
						object TempObj = alg;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
						alg = (TElAlgorithmIdentifier)TempObj;
                    }

                    // Reverses the encoder's [0, 4, length, key] BIT STRING content. After
                    // TrimZeros, ASN1ReadSimpleValue reads the inner value starting at offset, and
                    // that value must be 64 bytes.
                    byte[] senderPublicKey = SBUtils.__Global.TrimZeros(((TElASN1SimpleTag)(keyAgreementDetails.GetField(1))).Content);
                    senderPublicKey = SBASN1Tree.__Global.ASN1ReadSimpleValue(senderPublicKey, ref offset);
                    if ((senderPublicKey != null ? senderPublicKey.Length : 0) != 64)
                        return result;

                    TElGOST2001PublicKeyCrypto dec = new TElGOST2001PublicKeyCrypto();
					try
                    {
                        dec.KeyMaterial = Certificate.KeyMaterial;
                        dec.EphemeralKey = senderPublicKey;
                        dec.UKM = ukm;
                        dec.CEKMAC = Mac;

                        // offset is reused as the output length for the two-pass Decrypt, so it is
                        // reset after ASN1ReadSimpleValue moved it.
                        offset = 0;
                        dec.Decrypt(EncryptedK, 0, (EncryptedK != null) ? EncryptedK.Length : 0, ref Key, 0, ref offset);
                        SBUtils.__Global.SetLength(ref Key, offset);
                        dec.Decrypt(EncryptedK, 0, (EncryptedK != null) ? EncryptedK.Length : 0, ref Key, 0, ref offset);
                        SBUtils.__Global.SetLength(ref Key, offset);
                        // Success requires a non-empty decrypted key; zero bytes returns false.
                        result = offset > 0;
                    }
					finally
                    {
						object TempObj2 = dec;
                        SBUtils.__Global.FreeAndNil(ref TempObj2);
						dec = (TElGOST2001PublicKeyCrypto)TempObj2;
                    }
                }
            }
			finally
            {
				object TempObj3 = Seq;
                SBUtils.__Global.FreeAndNil(ref TempObj3);
				Seq = (TElASN1ConstrainedTag)TempObj3;
            }
            return result;
        }

        /// <summary>
        /// Checks Signer.EncryptedDigest against a digest computed beforehand, using the
        /// certificate's DSA key. The result is true only when VerifyDetached returns 0; a
        /// swallowed exception gives false.
        /// </summary>
        protected bool VerifyDSA(SBX509.TElX509Certificate Certificate, TElPKCS7Signer Signer, byte[] Digest)
        {
            bool result = false;
            try
            {
                TElDSAPublicKeyCrypto dsa = new TElDSAPublicKeyCrypto(FCryptoProviderManager, null);
				try
                {
                    TElDSAKeyMaterial publicDSAKey = new TElDSAKeyMaterial(FCryptoProviderManager, null);
					try
                    {
                        // Getting a public key from a certificate
                        publicDSAKey.Assign(Certificate.KeyMaterial);
						dsa.InputIsHash = true;
                        dsa.KeyMaterial = publicDSAKey;
                        // Performing verification
                        result = dsa.VerifyDetached(Digest, 0, Digest != null ? Digest.Length : 0, Signer.EncryptedDigest, 0, Signer.EncryptedDigest != null ? Signer.EncryptedDigest.Length : 0) == 0;
                    }
					finally
                    {
						object TempObj = publicDSAKey;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
						publicDSAKey = (TElDSAKeyMaterial)TempObj;
                    }
                }
				finally
                {
					object TempObj2 = dsa;
                    SBUtils.__Global.FreeAndNil(ref TempObj2);
					dsa = (TElDSAPublicKeyCrypto)TempObj2;
                }
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
            }
            return result;
        }

        /// <summary>
        /// ECDSA counterpart of VerifyDSA, with the same 0-means-valid rule and exception handling.
        /// </summary>
        protected bool VerifyECDSA(SBX509.TElX509Certificate Certificate, TElPKCS7Signer Signer, byte[] Digest)
        {
            bool result = false;
            try
            {
                // The crypto object is built for the signer's DigestEncryptionAlgorithm, and its
                // hash comes from the signer's DigestAlgorithm OID. With InputIsHash set, Digest
                // must already be the output of that hash.
                TElECDSAPublicKeyCrypto ecdsa = new TElECDSAPublicKeyCrypto(Signer.DigestEncryptionAlgorithm, FCryptoProviderManager, null);
                try
                {
                    TElECKeyMaterial pubkey = new TElECKeyMaterial(FCryptoProviderManager, null);
                    try
                    {
                        // Getting a public key from a certificate
                        pubkey.Assign(Certificate.KeyMaterial);

                        ecdsa.InputIsHash = true;
                        ecdsa.KeyMaterial = pubkey;

                        ecdsa.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Signer.DigestAlgorithm, false);
                        // Performing verification
                        result = ecdsa.VerifyDetached(
                            Digest, 0, Digest != null ? Digest.Length : 0,
                            Signer.EncryptedDigest, 0, Signer.EncryptedDigest != null ? Signer.EncryptedDigest.Length : 0
                            ) == 0;
                    }
                    finally
                    {
                        object TempObj = pubkey;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        pubkey = (TElECKeyMaterial)TempObj;
                    }
                }
                finally
                {
                    object TempObj2 = ecdsa;
                    SBUtils.__Global.FreeAndNil(ref TempObj2);
                    ecdsa = (TElECDSAPublicKeyCrypto)TempObj2;
                }
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
            }
            return result;
        }

        /// <summary>
        /// GOST 2001 counterpart of VerifyECDSA: the same construction from the signer's
        /// algorithms, and true only when VerifyDetached returns 0.
        /// </summary>
        protected bool VerifyGOST2001(SBX509.TElX509Certificate Certificate, TElPKCS7Signer Signer, byte[] Digest)
        {
            bool result = false;
			try
            {
                TElGOST2001PublicKeyCrypto gost2001 = new TElGOST2001PublicKeyCrypto(Signer.DigestEncryptionAlgorithm, FCryptoProviderManager, null);
				try
                {
                    TElGOST2001KeyMaterial publicGOST2001Key = new TElGOST2001KeyMaterial(FCryptoProviderManager, null);
					try
                    {
                        // Getting a public key from a certificate
                        publicGOST2001Key.Assign(Certificate.KeyMaterial);
						gost2001.InputIsHash = true;
                        gost2001.KeyMaterial = publicGOST2001Key;

                        gost2001.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Signer.DigestAlgorithm, false);
                        // Performing verification
                        result = gost2001.VerifyDetached(Digest, 0, Digest != null ? Digest.Length : 0, Signer.EncryptedDigest, 0, Signer.EncryptedDigest != null ? Signer.EncryptedDigest.Length : 0) == 0;
                    }
					finally
                    {
						object TempObj = publicGOST2001Key;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
						publicGOST2001Key = (TElGOST2001KeyMaterial)TempObj;
                    }
                }
				finally
                {
					object TempObj2 = gost2001;
                    SBUtils.__Global.FreeAndNil(ref TempObj2);
					gost2001 = (TElGOST2001PublicKeyCrypto)TempObj2;
                }
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
            }
            return result;
        }

        /// <summary>
        /// PSS verification whose hash and salt size come from the caller rather than from the
        /// signer or the certificate.
        /// </summary>
        protected bool VerifyRSAPSS(SBX509.TElX509Certificate Certificate, TElPKCS7Signer Signer, byte[] Digest, int HashAlgorithm, int SaltSize)   
        {
            bool result = false;
            try
            {
                TElRSAPublicKeyCrypto rsa = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
                try
                {
                    // The certificate's key material is assigned directly instead of through a
                    // separate object, so the finally frees only rsa.
                    rsa.KeyMaterial = Certificate.KeyMaterial;
                    rsa.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
                    rsa.HashAlgorithm = HashAlgorithm;
                    rsa.SaltSize = SaltSize;
                    rsa.InputIsHash = true;

                    result = rsa.VerifyDetached(Digest, 0, Digest != null ? Digest.Length : 0, Signer.EncryptedDigest, 0, Signer.EncryptedDigest != null ? Signer.EncryptedDigest.Length : 0) == 0;
                }
                finally
                {
                    object TempObj2 = rsa;
                    SBUtils.__Global.FreeAndNil(ref TempObj2);
                    rsa = (TElRSAPublicKeyCrypto)TempObj2;
                }
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
            }
            return result;
        }


        /// <summary>
        /// Dispatches on the certificate's algorithm. &amp;&amp; binds tighter than ||, so an
        /// RSA-OAEP certificate always uses OAEP, and a plain RSA certificate uses OAEP only when
        /// FUseOAEP is set. GOST 2001 goes to key agreement, and any other algorithm returns false.
        /// HashAlg only matters on the OAEP path.
        /// </summary>
        protected bool EncryptKey(byte[] Key, SBX509.TElX509Certificate Certificate, int HashAlg, ref byte[] EncryptedKey)
        {
            if (Certificate.PublicKeyAlgorithm == CertAlgorithmRSAOAEP
                    || Certificate.PublicKeyAlgorithm == CertAlgorithmRSA && FUseOAEP)
                return EncryptRSAOAEP(Key, Certificate, HashAlg, ref EncryptedKey);
            if (Certificate.PublicKeyAlgorithm == CertAlgorithmRSA)
                return EncryptRSA(Key, Certificate, ref EncryptedKey);
            if (Certificate.PublicKeyAlgorithm == CertAlgorithmGOST2001)
                return EncryptGOST2001(Key, Certificate, ref EncryptedKey);
            return false;   
        }

        protected bool DecryptKey(SBX509.TElX509Certificate Certificate, TElPKCS7Recipient Recipient, 
            ref byte[] Key)
        {
            // Dispatches on the OID recorded in the recipient, not on the certificate's algorithm,
            // so the chosen branch follows the KeyEncryptionAlgorithm stored in the message. Any
            // unmatched algorithm returns false.
            int algId = SBConstants.__Global.GetPKAlgorithmByOID(Recipient.KeyEncryptionAlgorithm);
            if (algId == CertAlgorithmRSA)
                return DecryptRSA(Certificate, Recipient, ref Key);
            if (algId == CertAlgorithmRSAOAEP)
                return DecryptRSAOAEP(Certificate, Recipient, ref Key);
            if (algId == CertAlgorithmGOST2001)
                return DecryptGOST2001(Certificate, Recipient, ref Key);
            return false;
        }

        /// <summary>
        /// Instead of returning raw key bytes, this method asks a crypto object created for the
        /// recipient's algorithm to decrypt into key material for the content-encryption algorithm
        /// and parameters. A swallowed exception sets Key to null and returns false.
        /// </summary>
        protected bool ImportEncryptedSymmetricKey(SBX509.TElX509Certificate Certificate, TElPKCS7Recipient Recipient,
            TElPKCS7EncryptedContent EncryptedContent, ref SBSymmetricCrypto.TElSymmetricKeyMaterial Key)
        {
            bool result = false;
            try
            {
                // The factory is needed only to create pubCrypto, so it is freed right away;
                // pubCrypto is freed in the second finally.
                TElPublicKeyCryptoFactory factory = new TElPublicKeyCryptoFactory(FCryptoProviderManager, null);
                TElPublicKeyCrypto pubCrypto;
				try
                {
                    pubCrypto = factory.CreateInstance(Recipient.KeyEncryptionAlgorithm);
                }
				finally
                {
					object TempObj = factory;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
					factory = (TElPublicKeyCryptoFactory)TempObj;
                }
				try
                {
                    pubCrypto.KeyMaterial = Certificate.KeyMaterial;
                    byte[] encryptedKey = SBUtils.__Global.CloneArray(Recipient.EncryptedKey);
                    SBCustomCrypto.TElKeyMaterial decryptedKey = pubCrypto.DecryptKey(
                        encryptedKey, 0, encryptedKey != null ? encryptedKey.Length : 0, EncryptedContent.ContentEncryptionAlgorithm, EncryptedContent.ContentEncryptionAlgorithmParams);
                    // A result that is not symmetric key material is turned into an
                    // ESecureBlackboxError with an empty message. The catch below then treats it
                    // like any other failure.
                    if (!(decryptedKey is SBSymmetricCrypto.TElSymmetricKeyMaterial))
                        throw new SBUtils.ESecureBlackboxError("");
                    Key = decryptedKey as SBSymmetricCrypto.TElSymmetricKeyMaterial;
                    result = true;
                }
				finally
                {
					object TempObj2 = pubCrypto;
                    SBUtils.__Global.FreeAndNil(ref TempObj2);
					pubCrypto = (TElPublicKeyCrypto)TempObj2;
                }
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                else
                    Key = null;
            }
            return result;
        }

        /// <summary>
        /// Fills a recipient record: version 0, the certificate's issuer and serial number to
        /// identify it, then the key-encryption algorithm, its parameters and the encrypted key.
        /// Unsupported algorithms and failed encryption return false, leaving the fields written so
        /// far in place.
        /// </summary>
        protected bool FillRecipient(TElPKCS7Recipient Recipient, 
            SBX509.TElX509Certificate Certificate, byte[] Key)
        {
            byte[] EncryptedKey = null;
            bool result = false;

            Recipient.Version = 0;
            byte[] SerialNumber = SBX509.__Global.GetOriginalSerialNumber(Certificate);
            Recipient.Issuer.SerialNumber = SerialNumber;
            // Count is set first so that each index below can receive its OID, value, tag and
            // group.
            Recipient.Issuer.Issuer.Count = Certificate.IssuerRDN.Count;
            for (int i = 0, stop_ = Certificate.IssuerRDN.Count - 1; i <= stop_; i++)
            {
                Recipient.Issuer.Issuer.set_OIDs(i, SBUtils.__Global.CloneArray(Certificate.IssuerRDN.get_OIDs(i)));
                Recipient.Issuer.Issuer[i] = SBUtils.__Global.CloneArray(Certificate.IssuerRDN[i]);
                Recipient.Issuer.Issuer.set_Tags(i, Certificate.IssuerRDN.get_Tags(i));
                Recipient.Issuer.Issuer.set_Groups(i, Certificate.IssuerRDN.get_Groups(i));
            }

            // RSA
            if (Certificate.PublicKeyAlgorithm == CertAlgorithmRSAOAEP
                    || Certificate.PublicKeyAlgorithm == CertAlgorithmRSA && FUseOAEP)
            {
                TElRSAOAEPAlgorithmIdentifier stru = new TElRSAOAEPAlgorithmIdentifier();
                int HashAlg;
				try
                {
                    // Example: for an RSA-OAEP certificate with the sentinel setting, the hash is
                    // derived from the certificate key's MGF algorithm. For a plain RSA
                    // certificate with FUseOAEP and the sentinel, HashAlgorithmSHA1 is used. Any
                    // explicit OAEPHashAlgorithm value is used as is.
                    if (Certificate.PublicKeyAlgorithm == CertAlgorithmRSAOAEP && FOAEPHashAlgorithm == OptimalHashAlgorithm)
                        HashAlg = SBConstants.__Global.HashAlgorithmByMGF1((((object)Certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).MGFAlgorithm));
                    else
                        HashAlg = (FOAEPHashAlgorithm == OptimalHashAlgorithm) ? HashAlgorithmSHA1 : FOAEPHashAlgorithm;


                    stru.Assign(Certificate.PublicKeyAlgorithmIdentifier);
                    stru.MGF = MGF1Algorithm;
                    stru.MGFHashAlgorithm = HashAlg;
                    stru.HashAlgorithm = HashAlg;
                    stru.WriteDefaults = true;
                    // The OID is SB_OID_RSAOAEP even for a plain RSA certificate under FUseOAEP,
                    // and the same HashAlg goes into both the parameters and the MGF hash.
                    Recipient.KeyEncryptionAlgorithm = (byte[])SBConstants.__Global.SB_OID_RSAOAEP;
                    Recipient.KeyEncryptionAlgorithmParams = stru.WriteParameters();
                }
				finally
                {
					object TempObj = stru;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
					stru = (TElRSAOAEPAlgorithmIdentifier)TempObj;
                }
                // EncryptKey re-tests the same condition, so this call reaches EncryptRSAOAEP with
                // the HashAlg just written into the parameters. The parameter bytes were
                // serialized before stru was freed.
                if (!EncryptKey(Key, Certificate, HashAlg, ref EncryptedKey))
                    return result;
                Recipient.EncryptedKey = AlignEncrypted(EncryptedKey, Certificate);
            }
            else if (Certificate.PublicKeyAlgorithm == CertAlgorithmRSA)
            {
                Recipient.KeyEncryptionAlgorithm = SBConstants.__Global.GetOIDByPKAlgorithm(CertAlgorithmRSA);
                // Plain RSA records an empty parameter array and passes the sentinel, which
                // EncryptRSA ignores.
                Recipient.KeyEncryptionAlgorithmParams = new byte[0];
                if (!EncryptKey(Key, Certificate, OptimalHashAlgorithm, ref EncryptedKey))
                    return result;
                Recipient.EncryptedKey = AlignEncrypted(EncryptedKey, Certificate);
            }
            else if (Certificate.PublicKeyAlgorithm == CertAlgorithmGOST2001)
            {
                // The recipient's identifier is a copy of the certificate's GOST identifier, and
                // its OID and parameters are written from that copy.
                Recipient.KeyEncryptionAlgorithmIdentifier = new TElGOST3410AlgorithmIdentifier();
                Recipient.KeyEncryptionAlgorithmIdentifier.Assign(Certificate.PublicKeyAlgorithmIdentifier);
                Recipient.KeyEncryptionAlgorithm = Recipient.KeyEncryptionAlgorithmIdentifier.AlgorithmOID;
                Recipient.KeyEncryptionAlgorithmParams = Recipient.KeyEncryptionAlgorithmIdentifier.WriteParameters();
                // Filled only when empty, so once set it keeps its value for later calls on this
                // instance.
                if ((FGOSTParamSet != null ? FGOSTParamSet.Length : 0) == 0)
                    FGOSTParamSet = ((object)Certificate.PublicKeyAlgorithmIdentifier as TElGOST3410AlgorithmIdentifier).EncryptionParamSet;
                if (!EncryptKey(Key, Certificate, OptimalHashAlgorithm, ref EncryptedKey))
                    return result;
                // The GOST result is stored unaligned, because AlignEncrypted reads RSA key
                // material.
                Recipient.EncryptedKey = EncryptedKey;
            }
            else
                return result;
            return true;
        }

        /// <summary>
        /// Computes a MAC with MacAlg over the first source that applies: a non-null Buffer, then
        /// DataSource, then the content parts of TElPKCS7AuthenticatedData. It returns false when
        /// none applies, or when the HMAC object cannot be created and the exception is swallowed.
        /// Progress is reported as (total, processed).
        /// </summary>
        protected bool CalculateMAC(byte[] Buffer, int StartIndex, int Size, byte[] Key, ref byte[] Mac, int MacAlg, 
            object PKCS7Data = null, TElASN1DataSource DataSource = null, bool FireOnProgress = false)
        {
            byte[] Chunk = null;
            TElHMACKeyMaterial keyMaterial = new TElHMACKeyMaterial(null);
            keyMaterial.Key = Key;
            TElHashFunction hmac;
            try
            {
                hmac = new TElHashFunction(MacAlg, keyMaterial, FCryptoProviderManager, null);
            }
            catch (Exception E)
            {
                // The constructor failed and the exception was not rethrown. keyMaterial is freed
                // here because the later finally, which normally frees it, is never reached on
                // this path.
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                object TempKeyObj = keyMaterial;
                SBUtils.__Global.FreeAndNil(ref TempKeyObj);
                keyMaterial = (TElHMACKeyMaterial)TempKeyObj;
                return false;
            }
			try
            {
                bool result = false;
                // Tests Buffer for null rather than Size, unlike CalculateDigests. A non-null
                // buffer with Size 0 therefore produces the MAC of empty input.
                if (Buffer != null)
                {
                    if (FireOnProgress && !DoProgress(Size, 0))
                        RaiseCancelledByUserError();
                    hmac.Update(Buffer, StartIndex, Size);
                    Mac = SBUtils.__Global.CloneArray(hmac.Finish());
                    if (FireOnProgress && !DoProgress(Size, Size))
                        RaiseCancelledByUserError();
                    result = true;
                }
                else if (DataSource != null)
                {
                    if (FireOnProgress && !DoProgress(DataSource.Size, 0))
                        RaiseCancelledByUserError();
                    // Reads 64 KiB chunks at the absolute offset Pos until Pos reaches
                    // DataSource.Size. Example: a size of 150000 is read as 65536, 65536, then
                    // 18928 bytes.
                    SBUtils.__Global.SetLength(ref Chunk, 65536);
                    long Pos = 0;
                    while (Pos < DataSource.Size)
                    {
                        int len = DataSource.Read(Chunk, 0, (Chunk != null) ?
                            Chunk.Length : 0, Pos);
                        Pos += (long)(len);
                        hmac.Update(Chunk, 0, len);

                        if (FireOnProgress && !DoProgress(DataSource.Size, Pos))
                            RaiseCancelledByUserError();
                    }
                    SBUtils.__Global.ReleaseArray(ref Chunk);
                    Mac = SBUtils.__Global.CloneArray(hmac.Finish());
                    result = true;
                }
                else if (PKCS7Data is TElPKCS7AuthenticatedData)
                {
                    TElPKCS7AuthenticatedData ad = PKCS7Data as TElPKCS7AuthenticatedData;
                    // The total is summed over all parts first, so progress is measured against
                    // the whole content. Each part is then read from its own offset j, and
                    // processed accumulates across parts.
                    long total = 0; long processed = 0;
                    for (int i = 0, stop_ = ad.ContentPartCount - 1; i <= stop_; i++)
                    {
                        total += ad.get_ContentParts(i).Size;
                    }

                    if (FireOnProgress && !DoProgress(total, 0))
                        RaiseCancelledByUserError();
                    SBUtils.__Global.SetLength(ref Chunk, 65536);

                    for (int i = 0, stop_ = ad.ContentPartCount - 1; i <= stop_; i++)
                    {
                        for (long j = 0; j < ad.get_ContentParts(i).Size; )
                        {
                            int len = ad.get_ContentParts(i).Read(Chunk, 0, (Chunk != null) ? (int)Chunk.Length : 0, j);
                            j += len;
                            processed += len;

                            hmac.Update(Chunk, 0, len);

                            if (FireOnProgress && !DoProgress(total, processed))
                                RaiseCancelledByUserError();
                        }
                    }
                    SBUtils.__Global.ReleaseArray(ref Chunk);

                    Mac = SBUtils.__Global.CloneArray(hmac.Finish());

                    result = true;
                }
                return result;
            }
			finally
            {
				object TempObj = hmac;
                SBUtils.__Global.FreeAndNil(ref TempObj);
				hmac = (TElHashFunction)TempObj;
				TempObj = keyMaterial;
                SBUtils.__Global.FreeAndNil(ref TempObj);
				keyMaterial = (TElHMACKeyMaterial)TempObj;
            }
        }

        /// <summary>
        /// Feeds the same data to every hash in HashFunctions, then replaces the contents of
        /// Digests with their Finish results. The source is chosen in order: a buffer with Size
        /// above 0, then DataSource, then signed-data parts, then authenticated-data parts. If none
        /// applies, each hash finishes over empty input.
        /// </summary>
        protected void CalculateDigests(byte[] Buffer, int StartIndex, int Size, ArrayList HashFunctions, SBUtils.TElByteArrayList Digests,
            object PKCS7Data = null, TElASN1DataSource DataSource = null, bool FireOnProgress = false)
        {
            byte[] Chunk = null;
            // A single 32 KiB chunk is shared by every read loop and released in the finally,
            // including on cancellation.
            SBUtils.__Global.SetLength(ref Chunk, 32768);
            try
            {
                // A positive Size selects the buffer path, so an empty range falls through to the
                // other sources.
                if (Size > 0)
                {
                    if (FireOnProgress && !DoProgress(Size, 0))
                        RaiseCancelledByUserError();
                    UpdateHashFunctions(Buffer, StartIndex, Size, HashFunctions);
                    if (FireOnProgress && !DoProgress(Size, Size))
                        RaiseCancelledByUserError();
                }
                else if (DataSource != null)
                {
                    if (FireOnProgress && !DoProgress(DataSource.Size, 0))
                        RaiseCancelledByUserError();
                    long Pos = 0;
                    while (Pos < DataSource.Size)
                    {
                        int len = DataSource.Read(Chunk, 0, (Chunk != null) ? Chunk.Length : 0, Pos);
                        Pos += len;
                        UpdateHashFunctions(Chunk, 0, len, HashFunctions);

                        if (FireOnProgress && !DoProgress(DataSource.Size, Pos))
                            RaiseCancelledByUserError();
                    }
                }
                else if (PKCS7Data is TElPKCS7SignedData)
                {
                    TElPKCS7SignedData sd = PKCS7Data as TElPKCS7SignedData;
                    long total = 0; long processed = 0;
                    for (int i = 0, stop_ = sd.ContentPartCount - 1; i <= stop_; i++)
                    {
                        total += sd.get_ContentParts(i).Size;
                    }

                    if (FireOnProgress && !DoProgress(total, 0))
                        RaiseCancelledByUserError();

                    for (int i = 0, stop_ = sd.ContentPartCount - 1; i <= stop_; i++)
                    {
                        for (long j = 0; j < sd.get_ContentParts(i).Size; )
                        {
                            int len = sd.get_ContentParts(i).Read(Chunk, 0, (Chunk != null) ? Chunk.Length : 0, j);
                            j += len;
                            processed += len;

                            UpdateHashFunctions(Chunk, 0, len, HashFunctions);

                            if (FireOnProgress && !DoProgress(total, processed))
                                RaiseCancelledByUserError();
                        }
                    }
                }
                else if (PKCS7Data is TElPKCS7AuthenticatedData)
                {
                    TElPKCS7AuthenticatedData ad = PKCS7Data as TElPKCS7AuthenticatedData;
                    long total = 0; long processed = 0;
                    for (int i = 0, stop_ = ad.ContentPartCount - 1; i <= stop_; i++)
                    {
                        total += ad.get_ContentParts(i).Size;
                    }

                    if (FireOnProgress && !DoProgress(total, 0))
                        RaiseCancelledByUserError();

                    for (int i = 0, stop_ = ad.ContentPartCount - 1; i <= stop_; i++)
                    {
                        for (long j = 0; j < ad.get_ContentParts(i).Size; )
                        {
                            int len = ad.get_ContentParts(i).Read(Chunk, 0, (Chunk != null) ? Chunk.Length : 0, j);
                            j += len;
                            processed += len;

                            UpdateHashFunctions(Chunk, 0, len, HashFunctions);

                            if (FireOnProgress && !DoProgress(total, processed))
                                RaiseCancelledByUserError();
                        }
                    }
                }

                // Digests is cleared before filling, so digest i matches HashFunctions[i].
                Digests.Clear();
                for (int i = 0, stop_ = HashFunctions.Count - 1; i <= stop_; i++)
                {
                    Digests.Add((HashFunctions[i] as TElHashFunction).Finish());
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Chunk);
            }
        }

        /// <summary>
        /// Single-algorithm wrapper over CalculateDigests. User cancellation is rethrown. A library
        /// error is recorded in the error fields and returns an empty array. Other exceptions go
        /// through DefaultExceptionHandler, and if swallowed also return an empty array with
        /// FErrorInfo set.
        /// </summary>
        protected byte[] CalculateDigest(byte[] Buffer, int StartIndex, int Size, int Alg,
            object PKCS7Data = null, TElASN1DataSource DataSource = null, bool FireOnProgress = false)
        {
            byte[] result = null;
            try
            {
                ArrayList hashFunctions = new ArrayList();
                SBUtils.TElByteArrayList digests = new SBUtils.TElByteArrayList();
                try
                {
                    TElHashFunction hashFunction = new TElHashFunction(Alg, (TElCPParameters)null, FCryptoProviderManager, null);
                    try
                    {
                        hashFunctions.Add(hashFunction);
                        CalculateDigests(Buffer, StartIndex, Size, hashFunctions, digests, PKCS7Data, DataSource, FireOnProgress);
                        if (digests.Count > 0)
                            result = SBUtils.__Global.CloneArray(digests[0]);
                    }
                    finally
                    {
                        object TempObj = hashFunction;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        hashFunction = (TElHashFunction)TempObj;
                    }
                }
                finally
                {
                    object TempObj2 = hashFunctions;
                    SBUtils.__Global.FreeAndNil(ref TempObj2);
                    hashFunctions = (ArrayList)TempObj2;
                    TempObj2 = digests;
                    SBUtils.__Global.FreeAndNil(ref TempObj2);
                    digests = (SBUtils.TElByteArrayList)TempObj2;
                }
            }
            catch (EElMessageUserCancelledError)
            {
                // Listed first, so cancellation is rethrown rather than reaching the handlers
                // below, which would turn it into an empty digest.
                throw;
            }
            catch (SBUtils.ESecureBlackboxError E)
            {
                // An empty array, not null, is the failure result, and the cause is left in the
                // error fields.
                FErrorInfo = E.Message;
                FErrorInfoCode = E.ErrorCode;
                FErrorInfoSupplCode = E.SupplErrorCode;
                result = SBUtils.__Global.EmptyArray();
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                FErrorInfo = E.Message;
                result = SBUtils.__Global.EmptyArray();
            }
            return result;
        }

        /// <summary>
        /// Adapts DoProgress to the event signature with a cancel flag, inverting its continue
        /// result into Cancel.
        /// </summary>
        protected void HandleProgress(object Sender, long Total, long Current, ref bool Cancel)
        {
            Cancel = !DoProgress(Total, Current);
        }

        /// <summary>
        /// Returns true, meaning continue, when no handler is attached. Otherwise the handler's
        /// cancel flag is inverted.
        /// </summary>
        protected internal bool DoProgress(long Total, long Current)
        {
            bool tmpCancel = false;
            if (FOnProgress != null)
                FOnProgress(this, Total, Current, ref tmpCancel);
            return !tmpCancel;
        }

        /// <summary>
        /// Always throws. Callers use it as: if DoProgress returns false, raise this error.
        /// </summary>
        protected internal void RaiseCancelledByUserError()
        {
            throw new EElMessageUserCancelledError(ErrorUserCancelled, "Cancelled by user");
        }

        /// <summary>
        /// Left-pads an RSA encrypted key with zeros to the modulus length when FAlignEncryptedKey
        /// is set and the key is shorter. Otherwise it returns CloneArray of EK. Example: a
        /// 256-byte modulus and a 255-byte key give 256 bytes, with a zero at index 0 and the key
        /// starting at offset 1.
        /// </summary>
        protected byte[] AlignEncrypted(byte[] EK, SBX509.TElX509Certificate Certificate)
        {
            byte[] result = null;
            // The certificate's key material is cast to RSA key material, so this method is called
            // only from the RSA branches of FillRecipient.
            if (FAlignEncryptedKey && (EK != null ? EK.Length : 0) < (((object)Certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus != null ? ((object)Certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus.Length : 0))
            {
                int outlen = (((object)Certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus != null) ? (int)((object)Certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus.Length : 0;
                int origEKlen = (outlen - ((EK != null) ? EK.Length : 0));
                SBUtils.__Global.SetLength(ref result, outlen);
                Array.Clear(result, 0, (result != null) ? result.Length : 0);
                SBUtils.__Global.SBMove(EK, 0, result, origEKlen, (EK != null) ? EK.Length : 0);
            }
            else
                result = SBUtils.__Global.CloneArray(EK);
            return result;
        }

        /// <summary>
        /// Passes the same chunk range to each hash in list order. Every entry must be a
        /// TElHashFunction, because the as-cast of any other object gives null and the call then
        /// throws.
        /// </summary>
        private void UpdateHashFunctions(byte[] Chunk, int ChunkStartIndex, int ChunkSize, ArrayList HashFunctions)
        {
            for (int i = 0, stop_ = HashFunctions.Count - 1; i <= stop_; i++)
            {
                (HashFunctions[i] as TElHashFunction).Update(Chunk, ChunkStartIndex, ChunkSize);
            }
        }

    }
}
