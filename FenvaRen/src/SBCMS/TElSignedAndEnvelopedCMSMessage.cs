/*
 * Builds and reads CMS signed-and-enveloped data, where the content is encrypted under a symmetric
 * key and that key is wrapped once per recipient certificate by RSA PKCS#1, RSA-OAEP or GOST 2001
 * key transport. On load, AfterLoad wraps the message's signers, matches a recipient entry to a
 * certificate in FRecipients that has a private key, unwraps the content key and hands it to
 * DecryptContentAndSignersDigest. On the writing side, GenerateContentKey, SetupAlgorithmParams,
 * FillRecipient and EncryptContent produce the key, the algorithm parameters, the recipient
 * entries and the ciphertext. The fields FAlgorithm, FUseOAEP, FAlignEncryptedKey and
 * FGOSTParamSet are shared state that chooses the branches these methods take.
 */
using System;
using static SBUtils.__Global;

namespace SBCMS
{
	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElSignedAndEnvelopedCMSMessage : TElSignedCMSMessage
	{
		/// <summary>
		/// Provider manager passed to every RSA, public-key and symmetric crypto object created
		/// here, so all of them resolve through the same providers.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		
		/// <summary>
		/// Candidate recipient certificates. Only entries with a private key can unwrap a key on
		/// load. Destroy frees whatever storage this field holds at the time.
		/// </summary>
		protected internal SBCustomCertStorage.TElCustomCertStorage FRecipients;
		
		/// <summary>
		/// Content cipher selector. It picks the parameter encoding in SetupAlgorithmParams, the
		/// parity step in GenerateContentKey and the cipher and mode in EncryptContent.
		/// </summary>
		protected internal int FAlgorithm;
		
		protected internal int FBitsInKey;
		
		protected internal bool FUseImplicitContentEncoding;
		
		/// <summary>
		/// When set, an RSA certificate (PublicKeyAlgorithm 0) is handled by the OAEP branch in
		/// both EncryptKey and FillRecipient, so the declared algorithm matches the one actually
		/// used.
		/// </summary>
		protected internal bool FUseOAEP;
		
		/// <summary>
		/// When set, AlignEncrypted left-pads a short RSA result with zeros up to the modulus
		/// length.
		/// </summary>
		protected internal bool FAlignEncryptedKey;
		
		/// <summary>
		/// GOST encryption parameter-set OID written into the content parameters. If empty,
		/// FillRecipient fills it from the first GOST recipient certificate, and that value then
		/// persists for later recipients.
		/// </summary>
		protected internal byte[] FGOSTParamSet;
		
		/// <summary>
		/// Rejects any other content type with error 9254. With no recipient certificates it only
		/// exposes the still-encrypted content. Otherwise it tries candidates in order: a
		/// certificate whose raw key unwrap fails and whose key-material import also fails is
		/// skipped by raising CertIndex, and the search resumes from there.
		/// </summary>
		protected internal override void  AfterLoad()
		{
			TElSignedAndEnvelopedCMSMessage __instance = this;
			byte[] EK = null;
			if (FMessage.ContentType != SBPKCS7.TSBPKCS7ContentType.ctSignedAndEnvelopedData)
			{
				throw new EElCMSError(9254, "No signed and enveloped data found");
			}
			
			// Signer wrappers are set up before decryption, so the signature objects exist when
			// DecryptContentAndSignersDigest runs.
			SetupSignatureRefs();
			
			if (FRecipients.Count == 0)
			{
				if (FContent == null)
				{
					FContent = new TElCMSContent(FMessage.SignedAndEnvelopedData);
				}
			}
			else
			{
				int CertIndex = 0;
				SBPKCS7.TElPKCS7Recipient Recipient = null;
				SBSymmetricCrypto.TElSymmetricKeyMaterial SymKey = null;
				bool KeysFound = false;
				do 
				{
					// Searches message recipients against certificates from CertIndex onward. A
					// null result means no remaining certificate matches and has a private key,
					// which ends the loop with error 9253.
					SBX509.TElX509Certificate CurCert = __instance.FindRecipientCertificate(FMessage, ref Recipient, ref CertIndex);
					if (CurCert == null)
					{
						throw new EElCMSError(9253, "No recipients certificate found");
					}
					
					// First tries the raw byte unwrap into EK. If the key-encryption algorithm is
					// not handled there, it falls back to the provider-based import, which yields
					// a key object in SymKey instead.
					if (!__instance.DecryptKey(CurCert, Recipient, ref EK))
					{
						if (!__instance.ImportEncryptedSymmetricKey(CurCert, Recipient, FMessage, ref SymKey))
						{
							CertIndex++;
						}
						else
						{
							KeysFound = true;
						}
					}
					else
					{
						KeysFound = true;
					}
				}
				while (!(KeysFound || CertIndex >= FRecipients.Count));
				
				if (!KeysFound)
				{
					throw new EElCMSError(9250, "No decryption key found");
				}
				
				try
				{
					// Exactly one of EK and SymKey normally carries the key, depending on which
					// unwrap path succeeded. A non-zero return is wrapped into error 9267 together
					// with that code.
					int ErrorCode = __instance.DecryptContentAndSignersDigest(EK, SymKey);
					if (ErrorCode != 0)
					{
						throw new EElCMSError(9267, ErrorCode, "Error decryption content");
					}
				}
				finally
				{
					// The imported key material belongs to this method and is freed whether
					// decryption succeeded or threw.
					if (SymKey != null)
					{
						object Obj = SymKey;
						FreeAndNil(ref Obj);
						SymKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial) Obj;
					}
				}
			}
			
			// A zero-length content is treated as detached. The content type and version are
			// copied from the parsed structure, so the public view matches what was loaded.
			FDetached = FContent.Size == 0;
			FContentType = CloneArray(FMessage.SignedAndEnvelopedData.EncryptedContent.ContentType);
			FContentVersion = FMessage.SignedAndEnvelopedData.Version;
		}
		
		/// <summary>
		/// Clears existing signature wrappers before the base reset, then sets the message to the
		/// signed-and-enveloped type with version 1 and plain data as the inner content type, ready
		/// for building.
		/// </summary>
		protected internal override void  Reset()
		{
			TElSignedAndEnvelopedCMSMessage __instance = this;
			if (FSignatures != null)
			{
				__instance.ClearSignatures();
			}
			base.Reset();
			FMessage.ContentType = SBPKCS7.TSBPKCS7ContentType.ctSignedAndEnvelopedData;
			FMessage.SignedAndEnvelopedData.Version = 1;
			FMessage.SignedAndEnvelopedData.EncryptedContent.ContentType = (byte[]) SBPKCS7.__Global.SB_OID_PKCS7_DATA;
		}
		
		/// <summary>
		/// Appends one TElCMSSignature per signer, in signer order, to FSignatures. Zero signers
		/// adds nothing, and existing entries are not cleared here.
		/// </summary>
		protected internal override void  SetupSignatureRefs()
		{
			int EndIndex;
			int LastIndex = FMessage.SignedAndEnvelopedData.SignerCount - 1;
			int i = 0;
			if (i <= LastIndex)
			{
				EndIndex = LastIndex + 1;
				do 
				{
					TElCMSSignature Signature = new TElCMSSignature(this, FMessage.SignedAndEnvelopedData.get_Signers(i));
					FSignatures.Add(Signature);
					i++;
				}
				while (i != EndIndex);
			}
		}
		
		/// <summary>
		/// Returns the message's embedded certificate storage, or null when the message, its
		/// signed-and-enveloped part or the storage is missing. The CRL and OCSP getters below
		/// follow the same null chain.
		/// </summary>
		protected internal override SBCustomCertStorage.TElCustomCertStorage GetCertificates()
		{
			SBCustomCertStorage.TElCustomCertStorage Res = null;
			
			if (FMessage != null && FMessage.SignedAndEnvelopedData != null && FMessage.SignedAndEnvelopedData.Certificates != null)
			{
				Res = FMessage.SignedAndEnvelopedData.Certificates;
			}
			return Res;
		}
		
		protected internal override SBCRLStorage.TElMemoryCRLStorage GetCRLs()
		{
			SBCRLStorage.TElMemoryCRLStorage Res = null;
			
			if (FMessage != null && FMessage.SignedAndEnvelopedData != null && FMessage.SignedAndEnvelopedData.CRLs != null)
			{
				Res = FMessage.SignedAndEnvelopedData.CRLs;
			}
			return Res;
		}
		
		protected internal override SBOCSPStorage.TElOCSPResponseStorage GetOCSPResponses()
		{
			SBOCSPStorage.TElOCSPResponseStorage Res = null;
			
			if (FMessage != null && FMessage.SignedAndEnvelopedData != null && FMessage.SignedAndEnvelopedData.OCSPs != null)
			{
				Res = FMessage.SignedAndEnvelopedData.OCSPs;
			}
			return Res;
		}
		
		/// <summary>
		/// Dispatches on the certificate's public-key algorithm. The OAEP test comes first so that
		/// an RSA certificate with FUseOAEP set does not fall into the PKCS#1 branch. Unknown
		/// algorithms return false without touching EncryptedKey.
		/// </summary>
		protected internal bool EncryptKey(byte[] Key, SBX509.TElX509Certificate Certificate, ref byte[] EncryptedKey)
		{
			TElSignedAndEnvelopedCMSMessage __instance = this;
			bool result;
			if (Certificate.PublicKeyAlgorithm == 12 || (Certificate.PublicKeyAlgorithm == 0 && FUseOAEP))
			{
				result = __instance.EncryptRSAOAEP(Key, Certificate, ref EncryptedKey);
			}
			else if (Certificate.PublicKeyAlgorithm == 0)
			{
				result = __instance.EncryptRSA(Key, Certificate, ref EncryptedKey);
			}
			else if (Certificate.PublicKeyAlgorithm == 24)
			{
				result = __instance.EncryptGOST2001(Key, Certificate, ref EncryptedKey);
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Dispatches on the algorithm named by the recipient entry's OID, not on the certificate.
		/// An unrecognised OID returns false, which makes AfterLoad fall back to
		/// ImportEncryptedSymmetricKey.
		/// </summary>
		protected internal bool DecryptKey(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Recipient Recipient, ref byte[] Key)
		{
			TElSignedAndEnvelopedCMSMessage __instance = this;
			bool result;
			if (SBConstants.__Global.GetPKAlgorithmByOID(Recipient.KeyEncryptionAlgorithm) == 0)
			{
				result = __instance.DecryptRSA(Certificate, Recipient, ref Key);
			}
			else if (SBConstants.__Global.GetPKAlgorithmByOID(Recipient.KeyEncryptionAlgorithm) == 12)
			{
				result = __instance.DecryptRSAOAEP(Certificate, Recipient, ref Key);
			}
			else if (SBConstants.__Global.GetPKAlgorithmByOID(Recipient.KeyEncryptionAlgorithm) == 24)
			{
				result = __instance.DecryptGOST2001(Certificate, Recipient, ref Key);
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Unwraps the recipient's encrypted key with a public-key crypto object chosen by the
		/// recipient's key-encryption OID, and asks it to return key material for the content
		/// cipher. Any exception, including a result that is not symmetric key material, goes to
		/// DefaultExceptionHandler. If that does not rethrow, Key is set to null and false is
		/// returned. On success the caller owns Key.
		/// </summary>
		protected internal bool ImportEncryptedSymmetricKey(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Recipient Recipient, SBPKCS7.TElPKCS7Message Msg, ref SBSymmetricCrypto.TElSymmetricKeyMaterial Key)
		{
			bool result = false;
			try
			{
				SBPublicKeyCrypto.TElPublicKeyCryptoFactory Factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider) null);
				SBPublicKeyCrypto.TElPublicKeyCrypto PKCrypto;
				object Obj;
				
				try
				{
					// The factory is needed only to create the instance and is freed straight
					// away, even when creation throws.
					PKCrypto = Factory.CreateInstance(Recipient.KeyEncryptionAlgorithm);
				}
				finally
				{
					Obj = Factory;
					FreeAndNil(ref Obj);
					Factory = (SBPublicKeyCrypto.TElPublicKeyCryptoFactory) Obj;
				}
				
				try
				{
					PKCrypto.KeyMaterial = Certificate.KeyMaterial;
					
					SBCustomCrypto.TElKeyMaterial KeyMaterial;
					
					byte[] EncKey = CloneArray(Recipient.EncryptedKey);
					int EncKeyLen;
					if (EncKey != null)
					{
						EncKeyLen = EncKey.Length;
					}
					else
					{
						EncKeyLen = 0;
					}
					// The content algorithm and its parameters are read from
					// Msg.SignedAndEnvelopedData.
					KeyMaterial = PKCrypto.DecryptKey(EncKey, 0, EncKeyLen, Msg.SignedAndEnvelopedData.EncryptedContent.ContentEncryptionAlgorithm, Msg.SignedAndEnvelopedData.EncryptedContent.ContentEncryptionAlgorithmParams);
					// An empty message triggers the catch below, so a wrong key type is reported
					// as a failed import rather than as an invalid cast.
					if (!(KeyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial))
					{
						throw new SBUtils.ESecureBlackboxError("");
					}
					
					Key = (KeyMaterial as SBSymmetricCrypto.TElSymmetricKeyMaterial);
					result = true;
				}
				finally
				{
					Obj = PKCrypto;
					FreeAndNil(ref Obj);
					PKCrypto = (SBPublicKeyCrypto.TElPublicKeyCrypto) Obj;
				}
			}
			catch (System.Exception E)
			{
				if (DefaultExceptionHandler(E))
				{
					throw ;
				}
				Key = null;
			}
			return result;
		}
		
		/// <summary>
		/// With FAlignEncryptedKey set and a result shorter than the RSA modulus, the result is
		/// right-aligned in a zero-filled buffer of modulus length. Example: a 256-byte modulus and
		/// a 255-byte EK give Expansion 1, so the output is a 0x00 byte followed by the 255 EK
		/// bytes. Otherwise a copy of EK is returned. The certificate must carry RSA key material,
		/// so only the RSA branches of FillRecipient call this.
		/// </summary>
		protected internal byte[] AlignEncrypted(byte[] EK, SBX509.TElX509Certificate Certificate)
		{
			bool NeedAlign;
			if (FAlignEncryptedKey)
			{
				int EKLen;
				if (EK != null)
				{
					EKLen = EK.Length;
				}
				else
				{
					EKLen = 0;
				}
				
				byte[] Modulus = (Certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus;
				int ModulusLen;
				if (Modulus != null)
				{
					ModulusLen = Modulus.Length;
				}
				else
				{
					ModulusLen = 0;
				}
				
				NeedAlign = EKLen < ModulusLen;
			}
			else
			{
				NeedAlign = false;
			}
			int ModulSize, Expansion;
			
			byte[] Encrypted2 = null;
			if (NeedAlign)
			{
				byte[] Modulus = (Certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus;
				if (Modulus != null)
				{
					ModulSize = Modulus.Length;
				}
				else
				{
					ModulSize = 0;
				}
				
				int EKLen;
				if (EK != null)
				{
					EKLen = EK.Length;
				}
				else
				{
					EKLen = 0;
				}
				Expansion = ModulSize - EKLen;
				
				SetLength(ref Encrypted2, ModulSize);
				
				int Encrypted2Len;
				if (Encrypted2 != null)
				{
					Encrypted2Len = Encrypted2.Length;
				}
				else
				{
					Encrypted2Len = 0;
				}
				// Zero-fills the whole buffer so that the Expansion leading bytes are zeros before
				// EK is copied in behind them.
				FillChar(Encrypted2, Encrypted2Len, (byte) 0, 0);
				
				SBMove(EK, 0, Encrypted2, 0 + Expansion, EKLen);
			}
			else
			{
				Encrypted2 = CloneArray(EK);
			}
			return Encrypted2;
		}
		
		/// <summary>
		/// Fills one recipient entry for the certificate: version 0, issuer name plus original
		/// serial number as the identifier, then the key-encryption algorithm, its parameters and
		/// the wrapped Key. It returns false when the algorithm is unsupported or wrapping fails,
		/// and in that case the entry is left partly filled.
		/// </summary>
		protected internal bool FillRecipient(SBPKCS7.TElPKCS7Recipient Recipient, SBX509.TElX509Certificate Certificate, byte[] Key)
		{
			TElSignedAndEnvelopedCMSMessage __instance = this;
			byte[] ET = null;
			bool result = false;
			
			Recipient.Version = 0;

			// The serial number is taken in its original encoding so that CertCorrespondsToIssuer
			// on the reading side can match it.
			byte[] sn = SBX509.__Global.GetOriginalSerialNumber(Certificate);
			Recipient.Issuer.SerialNumber = sn;

			Recipient.Issuer.Issuer.Count = Certificate.IssuerRDN.Count;
			int EndIndex;
			int LastIndex = Certificate.IssuerRDN.Count - 1;
			int i = 0;
			if (i <= LastIndex)
			{
				EndIndex = LastIndex + 1;
				do 
				{
					// Each RDN element is copied with its OID, value, tag and group, so the
					// written issuer name keeps the certificate's exact structure.
					Recipient.Issuer.Issuer.set_OIDs(i, CloneArray(Certificate.IssuerRDN.get_OIDs(i)));
					Recipient.Issuer.Issuer[i] = CloneArray(Certificate.IssuerRDN[i]);
					Recipient.Issuer.Issuer.set_Tags(i, Certificate.IssuerRDN.get_Tags(i));
					Recipient.Issuer.Issuer.set_Groups(i, Certificate.IssuerRDN.get_Groups(i));
					i++;
				}
				while (i != EndIndex);
			}
			
			if (Certificate.PublicKeyAlgorithm == 12 || (Certificate.PublicKeyAlgorithm == 0 && FUseOAEP))
			{
				// RSAOEP
				SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier OEPAlgId = new SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier();
				try
				{
					// The same hash, derived from the key's MGF algorithm, is used both for OAEP
					// hashing and for MGF1. The parameters are written before the key is
					// encrypted, and DecryptRSAOAEP reads them back from the identifier.
					int HashOID = SBConstants.__Global.HashAlgorithmByMGF1((Certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).MGFAlgorithm);
					OEPAlgId.Assign(Certificate.PublicKeyAlgorithmIdentifier);
					OEPAlgId.MGF = 513;
					OEPAlgId.MGFHashAlgorithm = HashOID;
					OEPAlgId.HashAlgorithm = HashOID;
					// With WriteDefaults on, the OAEP parameters are encoded explicitly even when
					// they hold default values.
					OEPAlgId.WriteDefaults = true;
					Recipient.KeyEncryptionAlgorithm = (byte[]) SBConstants.__Global.SB_OID_RSAOAEP;
					Recipient.KeyEncryptionAlgorithmParams = OEPAlgId.WriteParameters();
				}
				finally
				{
					object Obj = OEPAlgId;
					FreeAndNil(ref Obj);
					OEPAlgId = (SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier) Obj;
				}
				
				if (!__instance.EncryptKey(Key, Certificate, ref ET))
				{
					return result;
				}
				Recipient.EncryptedKey = __instance.AlignEncrypted(ET, Certificate);
				
			}
			else if (Certificate.PublicKeyAlgorithm == 0)
			{
				// RSA 1.5
				Recipient.KeyEncryptionAlgorithm = SBConstants.__Global.GetOIDByPKAlgorithm(0);
				
				// PKCS#1 key transport carries empty algorithm parameters here.
				Recipient.KeyEncryptionAlgorithmParams = SBUtils.__Global.EmptyArray();
				
				if (!__instance.EncryptKey(Key, Certificate, ref ET))
				{
					return result;
				}
				Recipient.EncryptedKey = __instance.AlignEncrypted(ET, Certificate);
				
			}
			else if (Certificate.PublicKeyAlgorithm == 24)
			{
				// GOST 2001
				Recipient.KeyEncryptionAlgorithmIdentifier = new SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier();
				Recipient.KeyEncryptionAlgorithmIdentifier.Assign(Certificate.PublicKeyAlgorithmIdentifier);
				Recipient.KeyEncryptionAlgorithm = Recipient.KeyEncryptionAlgorithmIdentifier.AlgorithmOID;
				
				Recipient.KeyEncryptionAlgorithmParams = Recipient.KeyEncryptionAlgorithmIdentifier.WriteParameters();
				
				int ParamSetLen;
				if (FGOSTParamSet != null)
				{
					ParamSetLen = FGOSTParamSet.Length;
				}
				else
				{
					ParamSetLen = 0;
				}
				
				if (ParamSetLen == 0)
				{
					// Only fills FGOSTParamSet when it is empty, so an explicit SetGOSTParamSet
					// value, or the first recipient's set, wins for every later recipient.
					FGOSTParamSet = (Certificate.PublicKeyAlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).EncryptionParamSet;
				}
				
				if (!__instance.EncryptKey(Key, Certificate, ref ET))
				{
					return result;
				}
				
				// The GOST output is a DER structure and is stored unaligned.
				Recipient.EncryptedKey = ET;
			}
			else
			{
				return result;
			}
			return true;
		}
		
		// Cert corresponds to issuer if it's either by cert issuer name\serial or SKI
		protected internal bool CertCorrespondsToIssuer(SBX509.TElX509Certificate Cert, SBPKCS7Utils.TElPKCS7Issuer Issuer)
		{
			// Issuer-and-serial matching needs both the RDN comparison and the serial check to
			// pass. A subject-key-identifier entry is compared against the certificate's SKI
			// extension, and any other identifier type never matches.
			bool result;
			if (Issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
			{
				if (SBRDN.__Global.CompareRDN(Cert.IssuerRDN, Issuer.Issuer))
				{
					result = SBX509.__Global.SerialNumberCorresponds(Cert, Issuer.SerialNumber);
				}
				else
				{
					result = false;
				}
			}
			else if (Issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier)
			{
				result = SBUtils.__Global.CompareContent(Issuer.SubjectKeyIdentifier, Cert.Extensions.SubjectKeyIdentifier.KeyIdentifier);
			}
			else
			{
				result = false;
			}
			
			return result;
		}
		
		/// <summary>
		/// Scans the message's recipient entries in order. For each entry it tries certificates
		/// from CertIndex to the end and returns the first one that has a private key and matches
		/// the entry's issuer. On a hit it sets Recipient and CertIndex, and on no hit it returns
		/// null and leaves both unchanged. Because the inner scan restarts at CertIndex for every
		/// entry, certificates before CertIndex are never reconsidered.
		/// </summary>
		protected internal SBX509.TElX509Certificate FindRecipientCertificate(SBPKCS7.TElPKCS7Message Msg, ref SBPKCS7.TElPKCS7Recipient Recipient, ref int CertIndex)
		{
			TElSignedAndEnvelopedCMSMessage __instance = this;
			SBX509.TElX509Certificate result = null;
			int RecipientEnd;
			int RecipientLast = Msg.SignedAndEnvelopedData.RecipientCount - 1;
			int i = 0;
			if (i <= RecipientLast)
			{
				RecipientEnd = RecipientLast + 1;
				do 
				{
					int CertEnd;
					int CertLast = FRecipients.Count - 1;
					int k = CertIndex;
					
					if (k <= CertLast)
					{
						CertEnd = CertLast + 1;
						do 
						{
							if (FRecipients[k].PrivateKeyExists && __instance.CertCorrespondsToIssuer(FRecipients[k], Msg.SignedAndEnvelopedData[i].Issuer))
							{
								result = FRecipients[k];
								Recipient = Msg.SignedAndEnvelopedData[i];
								CertIndex = k;
								return result;
							}
							k++;
						}
						while (k != CertEnd);
					}
					
					i++;
				}
				while (i != RecipientEnd);
			}
			
			return result;
		}
		
		/// <summary>
		/// Looks up RC2Identifiers2KeyLength by the identifier's last byte. A one-byte Id indexes
		/// by that byte, and an empty or null Id uses index 0.
		/// </summary>
		protected internal uint GetRC2KeyLengthByIdentifier(byte[] Id)
		{
			int IdLen;
			if (Id != null)
			{
				IdLen = Id.Length;
			}
			else
			{
				IdLen = 0;
			}
			uint result;
			if (IdLen > 1)
			{
				result = __Global.RC2Identifiers2KeyLength[Id[IdLen - 1]];
			}
			else
			{
				if (IdLen == 1)
				{
					result = __Global.RC2Identifiers2KeyLength[Id[0]];
				}
				else
				{
					result = __Global.RC2Identifiers2KeyLength[0];
				}
			}
			return result;
		}
		
		/// <summary>
		/// Writes the content-encryption parameters for FAlgorithm into EnvData. Key is used only
		/// for its length in the FillRC2Params branch.
		/// </summary>
		protected internal void SetupAlgorithmParams(SBPKCS7.TElPKCS7SignedAndEnvelopedData EnvData, byte[] Key, byte[] IV)
		{
			byte[] S = null;
			if (FAlgorithm == 28676)
			{
				SBPKCS7.TElPKCS7EncryptedContent Content = EnvData.EncryptedContent;
				
				int KeyLen;
				if (Key != null)
				{
					KeyLen = Key.Length;
				}
				else
				{
					KeyLen = 0;
				}
				
				Content.ContentEncryptionAlgorithmParams = this.FillRC2Params(KeyLen, IV);
			}
			else if (FAlgorithm == 28673)
			{
				// These two bytes are the DER encoding of NULL.
				EnvData.EncryptedContent.ContentEncryptionAlgorithmParams = SBUtils.__Global.BytesOfString("" + (char) 5 + (char) 0);
				// Null
			}
			else if (FAlgorithm == 28707)
			{
				// Encodes SEQUENCE { OCTET STRING IV, OBJECT IDENTIFIER FGOSTParamSet }, the shape
				// that ExtractGOSTKeyParameters checks when reading.
				SBASN1Tree.TElASN1ConstrainedTag SEQ = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					SEQ.TagId = 0x30;
					SBASN1Tree.TElASN1SimpleTag Ch = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SEQ.GetField(SEQ.AddField(false)));
					Ch.TagId = 0x04;
					Ch.Content = IV;
					Ch = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SEQ.GetField(SEQ.AddField(false)));
					Ch.TagId = 0x06;
					Ch.Content = FGOSTParamSet;
					
					int Len = 0;
					// The first save, into a null buffer, only reports the size in Len. The second
					// save writes into a buffer of that size, and the final SetLength trims to the
					// bytes written. The same two-pass pattern appears below for every Encrypt,
					// Decrypt and SaveToBuffer call.
					SEQ.SaveToBuffer(ref S, 0, ref Len);
					SetLength(ref S, Len);
					SEQ.SaveToBuffer(ref S, 0, ref Len);
					SetLength(ref S, Len);
					
					EnvData.EncryptedContent.ContentEncryptionAlgorithmParams = S;
				}
				finally
				{
					object Obj = SEQ;
					FreeAndNil(ref Obj);
					SEQ = (SBASN1Tree.TElASN1ConstrainedTag) Obj;
				}
			}
			else
			{
				SBPKCS7.TElPKCS7EncryptedContent Content = EnvData.EncryptedContent;
				
				int IVLen;
				if (IV != null)
				{
					IVLen = IV.Length;
				}
				else
				{
					IVLen = 0;
				}
				
				// Writes a DER OCTET STRING with a one-byte short-form length, so this encoding
				// only fits IVs of at most 127 bytes. Example: a 16-byte IV gives 04 10 followed
				// by the 16 IV bytes.
				Content.ContentEncryptionAlgorithmParams = SBUtils.__Global.SBConcatArrays((byte) 0x04, (byte) IVLen, IV);
			}
		}
		
		/// <summary>
		/// Wraps Key with RSA PKCS#1 under the certificate's public key, using temporary crypto and
		/// key-material objects that are freed afterwards. Any exception goes to
		/// DefaultExceptionHandler and, unless rethrown, yields false.
		/// </summary>
		protected internal bool EncryptRSA(byte[] Key, SBX509.TElX509Certificate Certificate, ref byte[] EncryptedKey)
		{
			bool result = false;
			try
			{
				SBPublicKeyCrypto.TElRSAPublicKeyCrypto RSA = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider) null);
				try
				{
					SBPublicKeyCrypto.TElRSAKeyMaterial KeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider) null);
					try
					{
						KeyMaterial.Assign(Certificate.KeyMaterial);
						RSA.KeyMaterial = KeyMaterial;
						RSA.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
						
						int KeyLen;
						if (Key != null)
						{
							KeyLen = Key.Length;
						}
						else
						{
							KeyLen = 0;
						}
						
						int EncSize = 0;
						RSA.Encrypt(Key, 0, KeyLen, ref EncryptedKey, 0, ref EncSize);
						SetLength(ref EncryptedKey, EncSize);
						RSA.Encrypt(Key, 0, KeyLen, ref EncryptedKey, 0, ref EncSize);
						SetLength(ref EncryptedKey, EncSize);
					}
					finally
					{
						object Obj = KeyMaterial;
						FreeAndNil(ref Obj);
						KeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial) Obj;
					}
				}
				finally
				{
					object Obj = RSA;
					FreeAndNil(ref Obj);
					RSA = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto) Obj;
				}
				result = true;
			}
			catch (System.Exception E)
			{
				if (DefaultExceptionHandler(E))
				{
					throw ;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Same flow as EncryptRSA but in OAEP mode. The hash and MGF settings come from whatever
		/// the certificate's key material already carries.
		/// </summary>
		protected internal bool EncryptRSAOAEP(byte[] Key, SBX509.TElX509Certificate Certificate, ref byte[] EncryptedKey)
		{
			bool result = false;
			try
			{
				SBPublicKeyCrypto.TElRSAPublicKeyCrypto RSA = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider) null);
				try
				{
					SBPublicKeyCrypto.TElRSAKeyMaterial KeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider) null);
					try
					{
						KeyMaterial.Assign(Certificate.KeyMaterial);
						RSA.KeyMaterial = KeyMaterial;
						RSA.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktOAEP;
						
						int KeyLen;
						if (Key != null)
						{
							KeyLen = Key.Length;
						}
						else
						{
							KeyLen = 0;
						}
						
						int EncSize = 0;
						RSA.Encrypt(Key, 0, KeyLen, ref EncryptedKey, 0, ref EncSize);
						SetLength(ref EncryptedKey, EncSize);
						RSA.Encrypt(Key, 0, KeyLen, ref EncryptedKey, 0, ref EncSize);
						SetLength(ref EncryptedKey, EncSize);
					}
					finally
					{
						object Obj = KeyMaterial;
						FreeAndNil(ref Obj);
						KeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial) Obj;
					}
				}
				finally
				{
					object Obj = RSA;
					FreeAndNil(ref Obj);
					RSA = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto) Obj;
				}
				
				result = true;
			}
			catch (System.Exception E)
			{
				if (DefaultExceptionHandler(E))
				{
					throw ;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Generates a fresh GOST 2001 key pair with the recipient certificate's parameter sets,
		/// encrypts Key against the recipient's public key, then encodes the encrypted key, CEKMAC,
		/// the encryption parameter set, the certificate's algorithm identifier, the fresh public
		/// key and the UKM as DER into EncryptedKey. It returns false if encryption produces
		/// nothing or the fresh public key is not 64 bytes, and in that case EncryptedKey is not
		/// written. The temporary arrays are released in the outer finally on every path.
		/// </summary>
		protected internal bool EncryptGOST2001(byte[] Key, SBX509.TElX509Certificate Certificate, ref byte[] EncryptedKey)
		{
			byte[] UKM = null, CEKMAC = null;
			
			byte[] EncKey = null, tmp1 = null, Pub = null;
			bool result = false;
			try
			{
				SBPublicKeyCrypto.TElGOST2001KeyMaterial KeyMaterial = new SBPublicKeyCrypto.TElGOST2001KeyMaterial();
				SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto GOST = new SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto();
				try
				{
					KeyMaterial.ParamSet = (Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).ParamSet;
					KeyMaterial.DigestParamSet = (Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).DigestParamSet;
					KeyMaterial.EncryptionParamSet = (Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).EncryptionParamSet;
					KeyMaterial.Generate();
					GOST.KeyMaterial = KeyMaterial;
					
					int Size = 64;
					SetLength(ref Pub, Size);
					(Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).SavePublic(ref Pub, 0, ref Size);
					GOST.EphemeralKey = Pub;
					
					int KeyLen;
					if (Key != null)
					{
						KeyLen = Key.Length;
					}
					else
					{
						KeyLen = 0;
					}
					
					Size = 0;
					GOST.Encrypt(Key, 0, KeyLen, ref EncKey, 0, ref Size);
					SetLength(ref EncKey, Size);
					GOST.Encrypt(Key, 0, KeyLen, ref EncKey, 0, ref Size);
					SetLength(ref EncKey, Size);
					
					if (Size == 0)
					{
						// Неправильный ключ получателя
						return result;
					}
					
					CEKMAC = GOST.CEKMAC;
					UKM = GOST.UKM;
					
					// Pub is then reused to hold the newly generated public key, which is the
					// value encoded into the output for the recipient.
					Size = 64;
					SetLength(ref Pub, Size);
					KeyMaterial.SavePublic(ref Pub, 0, ref Size);
					if (Size != 64)
					{
						// Ошибка экспорта собственного ключа
						return result;
					}
				}
				finally
				{
					object Obj = KeyMaterial;
					FreeAndNil(ref Obj);
					KeyMaterial = (SBPublicKeyCrypto.TElGOST2001KeyMaterial) Obj;
					Obj = GOST;
					FreeAndNil(ref Obj);
					GOST = (SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto) Obj;
				}
				
				SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					Tag.TagId = 0x30;
					SBASN1Tree.TElASN1ConstrainedTag Sub = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
					
					Sub.TagId = 0x30;
					SBASN1Tree.TElASN1SimpleTag Ch = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Sub.GetField(Sub.AddField(false)));
					Ch.TagId = 0x04;
					Ch.Content = EncKey;
					Ch = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Sub.GetField(Sub.AddField(false)));
					Ch.TagId = 0x04;
					Ch.Content = CEKMAC;
					
					Sub = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
					
					Sub.TagId = 0xA0;
					Ch = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Sub.GetField(Sub.AddField(false)));
					Ch.TagId = 0x06;
					Ch.Content = (Certificate.KeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).EncryptionParamSet;
					
					SBASN1Tree.TElASN1ConstrainedTag TagX = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Sub.GetField(Sub.AddField(true)));
					TagX.TagId = 0xA0;
					TagX.AddField(true);
					Certificate.PublicKeyAlgorithmIdentifier.SaveToTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(TagX.GetField(0)));
					Ch = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(TagX.GetField(TagX.AddField(false)));
					Ch.TagId = 0x03;
					
					int PubLen;
					if (Pub != null)
					{
						PubLen = Pub.Length;
					}
					else
					{
						PubLen = 0;
					}
					// The BIT STRING content is built by hand as 00 (no unused bits), then 04 and
					// the length, then the key. For a 64-byte key this gives 00 04 40 followed by
					// the 64 bytes, 67 bytes in total, which DecryptGOST2001 unpacks back to 64
					// bytes.
					SetLength(ref tmp1, PubLen + 3);
					SBMove(Pub, 0, tmp1, 3, PubLen);
					
					tmp1[0] = 0;
					tmp1[1] = 0x04;
					tmp1[2] = (byte) PubLen;
					Ch.Content = tmp1;
					Ch = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Sub.GetField(Sub.AddField(false)));
					Ch.TagId = 0x04;
					// Structure is SEQUENCE { SEQUENCE { EncKey, CEKMAC }, [0] { OID, [0] { AlgId,
					// BIT STRING }, OCTET STRING UKM } }.
					Ch.Content = CloneArray(UKM);
					
					int Size = 0;
					Tag.SaveToBuffer(ref EncryptedKey, 0, ref Size);
					SetLength(ref EncryptedKey, Size);
					Tag.SaveToBuffer(ref EncryptedKey, 0, ref Size);
					SetLength(ref EncryptedKey, Size);
					
					result = true;
				}
				finally
				{
					object Obj = Tag;
					FreeAndNil(ref Obj);
					Tag = (SBASN1Tree.TElASN1ConstrainedTag) Obj;
				}
			}
			finally
			{
				ReleaseArrays(ref EncKey, ref UKM, ref CEKMAC, ref Pub, ref tmp1);
			}
			return result;
		}
		
		/// <summary>
		/// Stores a copy of V, so later changes to the caller's array do not affect the parameters
		/// written.
		/// </summary>
		protected internal void SetGOSTParamSet(byte[] V)
		{
			FGOSTParamSet = CloneArray(V);
		}
		
		/// <summary>
		/// Unwraps the recipient's encrypted key with the certificate's RSA private key, leaving
		/// the crypto type at its default. Key is resized to the decrypted length. Any exception
		/// goes to DefaultExceptionHandler and, unless rethrown, yields false.
		/// </summary>
		protected internal bool DecryptRSA(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Recipient Recipient, ref byte[] Key)
		{
			bool result = false;
			try
			{
				SBPublicKeyCrypto.TElRSAPublicKeyCrypto RSA = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider) null);
				try
				{
					SBPublicKeyCrypto.TElRSAKeyMaterial KeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider) null);
					try
					{
						KeyMaterial.Assign(Certificate.KeyMaterial);
						RSA.KeyMaterial = KeyMaterial;
						
						byte[] EK = CloneArray(Recipient.EncryptedKey);
						int EKLen;
						if (EK != null)
						{
							EKLen = EK.Length;
						}
						else
						{
							EKLen = 0;
						}
						int DKSize = 0;
						RSA.Decrypt(EK, 0, EKLen, ref Key, 0, ref DKSize);
						SetLength(ref Key, DKSize);
						RSA.Decrypt(EK, 0, EKLen, ref Key, 0, ref DKSize);
						SetLength(ref Key, DKSize);
						
						result = true;
					}
					finally
					{
						object Obj = KeyMaterial;
						FreeAndNil(ref Obj);
						KeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial) Obj;
					}
				}
				finally
				{
					object Obj = RSA;
					FreeAndNil(ref Obj);
					RSA = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto) Obj;
				}
			}
			catch (System.Exception E)
			{
				if (DefaultExceptionHandler(E))
				{
					throw ;
				}
			}
			return result;
		}
		
		protected internal bool DecryptRSAOAEP(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Recipient Recipient, ref byte[] Key)
		{
			try
			{
				SBPublicKeyCrypto.TElRSAPublicKeyCrypto RSA = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider) null);
				try
				{
					SBPublicKeyCrypto.TElRSAKeyMaterial KeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider) null);
					try
					{
						KeyMaterial.Assign(Certificate.KeyMaterial);
						// OAEP hash and MGF settings are taken from the recipient's parsed
						// algorithm identifier when it is an OAEP identifier. Otherwise the
						// certificate's own settings apply.
						if (Recipient.KeyEncryptionAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier)
						{
							SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier OAEP = (Recipient.KeyEncryptionAlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier);
							KeyMaterial.MGFAlgorithm = SBConstants.__Global.MGF1AlgorithmByHash(OAEP.MGFHashAlgorithm);
							KeyMaterial.HashAlgorithm = OAEP.HashAlgorithm;
						}
						RSA.KeyMaterial = KeyMaterial;
						RSA.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktOAEP;
						
						byte[] EK = CloneArray(Recipient.EncryptedKey);
						int EKLen;
						if (EK != null)
						{
							EKLen = EK.Length;
						}
						else
						{
							EKLen = 0;
						}
						int DKSize = 0;
						RSA.Decrypt(EK, 0, EKLen, ref Key, 0, ref DKSize);
						SetLength(ref Key, DKSize);
						RSA.Decrypt(EK, 0, EKLen, ref Key, 0, ref DKSize);
						SetLength(ref Key, DKSize);
					}
					finally
					{
						object Obj = KeyMaterial;
						FreeAndNil(ref Obj);
						KeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial) Obj;
					}
				}
				finally
				{
					object Obj = RSA;
					FreeAndNil(ref Obj);
					RSA = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto) Obj;
				}
				return true;
			}
			catch (System.Exception E)
			{
				if (DefaultExceptionHandler(E))
				{
					throw ;
				}
				return false;
			}
		}
		
		/// <summary>
		/// Parses the DER structure EncryptGOST2001 produces, checking each tag and count along the
		/// way. Any mismatch, or input that does not load, returns false with Key unchanged. It
		/// also checks that the parameter sets in the embedded algorithm identifier equal those of
		/// the recipient's key-encryption identifier, then decrypts with the certificate's private
		/// key. It reports success only if a non-empty key results.
		/// </summary>
		protected internal bool DecryptGOST2001(SBX509.TElX509Certificate Certificate, SBPKCS7.TElPKCS7Recipient Recipient, ref byte[] Key)
		{
			int Size = 0;
			bool result = false;
			byte[] EK = CloneArray(Recipient.EncryptedKey);
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				int EKLen;
				if (EK != null)
				{
					EKLen = EK.Length;
				}
				else
				{
					EKLen = 0;
				}
				if (Tag.LoadFromBufferSingle(EK, 0, EKLen) >= 0)
				{
					if (Tag.Count != 1 || !Tag.GetField(0).CheckType(0x30, true))
					{
						// Ошибка структуры обернутого ключа
						return result;
					}
					
					SBASN1Tree.TElASN1ConstrainedTag Sub = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
					if (Sub.Count != 2 || !Sub.GetField(0).CheckType(0x30, true) || !Sub.GetField(1).CheckType(0xA0, true))
					{
						// Ошибка структуры обернутого ключа
						return result;
					}
					
					Sub = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Sub.GetField(0));
					// The inner sequence may hold two or three elements, but only the first two,
					// the encrypted key and its MAC, are read.
					if (Sub.Count < 2 || Sub.Count > 3)
					{
						// Ошибка структуры обернутого ключа
						return result;
					}
					
					if (!Sub.GetField(0).CheckType(0x04, false))
					{
						// Ошибка структуры обернутого ключа
						return result;
					}
					
					byte[] CEK = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Sub.GetField(0)).Content;
					if (!Sub.GetField(1).CheckType(0x04, false))
					{
						// Ошибка структуры обернутого ключа
						return result;
					}
					
					byte[] CHK = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Sub.GetField(1)).Content;
					
					Sub = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(1));
					if (Sub.Count != 3)
					{
						// Ошибка структуры обернутого ключа
						return result;
					}
					
					if (!Sub.GetField(0).CheckType(6, false))
					{
						// Ошибка структуры обернутого ключа
						return result;
					}
					
					byte[] ParamSet = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Sub.GetField(0)).Content;
					if (!Sub.GetField(2).CheckType(0x04, false))
					{
						// Ошибка структуры обернутого ключа
						return result;
					}
					
					byte[] UKM = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Sub.GetField(2)).Content;
					
					if (!Sub.GetField(1).CheckType(0xA0, true))
					{
						// Ошибка структуры обернутого ключа
						return result;
					}
					
					// Steps into the [0] element at index 1 of the second top-level field, which
					// holds the algorithm identifier and the BIT STRING public key.
					Sub = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(1)).GetField(1));
					if (Sub.Count != 2 || !Sub.GetField(0).CheckType(0x30, true) || !Sub.GetField(1).CheckType(0x03, false))
					{
						// Ошибка структуры обернутого ключа
						return result;
					}
					
					SBAlgorithmIdentifier.TElAlgorithmIdentifier Ident = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Sub.GetField(0)));
					if (Ident == null)
					{
						// Ошибка структуры обернутого ключа
						return result;
					}
					try
					{
						if (!(Ident is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier))
						{
							// Ошибка алгоритма
							return result;
						}
						
						SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier GOSTID = (Ident as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier), GOSTEID = (Recipient.KeyEncryptionAlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier);
						
						if (!SBUtils.__Global.CompareContent(GOSTID.PublicKeyParamSet, GOSTEID.PublicKeyParamSet) || !SBUtils.__Global.CompareContent(GOSTID.EncryptionParamSet, GOSTEID.EncryptionParamSet) || !SBUtils.__Global.CompareContent(GOSTID.DigestParamSet, GOSTEID.DigestParamSet))
						{
							// Неправильный алгоритм открытого ключа получателя
							return result;
						}
					}
					finally
					{
						// Ident is freed on every path through the check, including the early
						// returns.
						object Obj = Ident;
						FreeAndNil(ref Obj);
						Ident = (SBAlgorithmIdentifier.TElAlgorithmIdentifier) Obj;
					}
					
					byte[] EPK = SBUtils.__Global.TrimZeros(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Sub.GetField(1)).Content);
					EPK = SBASN1Tree.__Global.ASN1ReadSimpleValue(EPK, ref Size);
					
					int EPKLen;
					if (EPK != null)
					{
						EPKLen = EPK.Length;
					}
					else
					{
						EPKLen = 0;
					}
					// The public key must end up exactly 0x40 (64) bytes long after unwrapping,
					// the size EncryptGOST2001 encodes.
					if (EPKLen != 0x40)
					{
						// Неправильная структура ключа получателя
						return result;
					}
					
					SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto GOST = new SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto();
					try
					{
						GOST.KeyMaterial = Certificate.KeyMaterial;
						GOST.EphemeralKey = EPK;
						GOST.UKM = UKM;
						GOST.CEKMAC = CHK;
						
						int CEKLen;
						if (CEK != null)
						{
							CEKLen = CEK.Length;
						}
						else
						{
							CEKLen = 0;
						}
						Size = 0;
						GOST.Decrypt(CEK, 0, CEKLen, ref Key, 0, ref Size);
						SetLength(ref Key, Size);
						GOST.Decrypt(CEK, 0, CEKLen, ref Key, 0, ref Size);
						SetLength(ref Key, Size);
						
						result = Size > 0;
					}
					finally
					{
						object Obj = GOST;
						FreeAndNil(ref Obj);
						GOST = (SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto) Obj;
					}
				}
			}
			finally
			{
				object Obj = Tag;
				FreeAndNil(ref Obj);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag) Obj;
			}
			
			return result;
		}
		
		/// <summary>
		/// Reads back the parameters written by the GOST branch of SetupAlgorithmParams: one
		/// constructed element containing an OCTET STRING IV and an OID parameter set. It returns
		/// false, leaving both outputs unchanged, when the data fails to load or has any other
		/// shape.
		/// </summary>
		protected internal bool ExtractGOSTKeyParameters(SBPKCS7.TElPKCS7EncryptedContent Content, ref byte[] ParamSet, ref byte[] IV)
		{
			bool result = false;
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Content.ContentEncryptionAlgorithmParams))
				{
					return result;
				}
				
				if (Tag.Count != 1 || !Tag.GetField(0).IsConstrained)
				{
					// Ошибка структуры слоя симм. шифрования
					return result;
				}
				
				SBASN1Tree.TElASN1ConstrainedTag Sub = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
				if (Sub.Count != 2 || !Sub.GetField(0).CheckType(4, false) || !Sub.GetField(1).CheckType(6, false))
				{
					// Ошибка структуры слоя симм. шифрования
					return result;
				}
				
				IV = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Sub.GetField(0)).Content;
				ParamSet = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Sub.GetField(1)).Content;
				
				result = true;
			}
			finally
			{
				object Obj = Tag;
				FreeAndNil(ref Obj);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag) Obj;
			}
			
			return result;
		}
		
		/// <summary>
		/// Fills caller-sized buffers with random bytes, so the key and IV lengths come from the
		/// caller's allocations, and a null buffer yields nothing. For FAlgorithm 28674 or 28675,
		/// each key byte is then set to odd parity.
		/// </summary>
		protected internal void GenerateContentKey(ref byte[] KeyBuffer, ref byte[] IVBuffer)
		{
			int KeyLen;
			if (KeyBuffer != null)
			{
				KeyLen = KeyBuffer.Length;
			}
			else
			{
				KeyLen = 0;
			}
			SBRandom.__Global.SBRndGenerate(KeyBuffer, 0, KeyLen);
			
			int IVLen;
			if (IVBuffer != null)
			{
				IVLen = IVBuffer.Length;
			}
			else
			{
				IVLen = 0;
			}
			SBRandom.__Global.SBRndGenerate(IVBuffer, 0, IVLen);
			
			if (FAlgorithm == 28674 || FAlgorithm == 28675)
			{
				int LastIndex = KeyLen - 1;
				for (int i = 0; i <= LastIndex; i++)
				{
					bool Parity = false;
					int LastBit = 7;
					for (int j = 0; j <= LastBit; j++)
					{
						if ((KeyBuffer[i] & (1 << j)) > 0)
						{
							Parity = !Parity;
						}
					}
					// An even count of set bits flips bit 0 to make the count odd. Example: 0x03
					// has two set bits and becomes 0x02, while 0x02 has one and is kept.
					if (!Parity)
					{
						KeyBuffer[i] = (byte) (KeyBuffer[i] ^ 1);
					}
				}
			}
		}
		// нечет. колич. 1
		
		protected internal bool EncryptContent(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key, byte[] IV)
		{
			bool result = true;
			try
			{
				SBSymmetricCrypto.TElSymmetricCryptoFactory Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
				SBSymmetricCrypto.TElSymmetricCrypto Crypto;
				object Obj;
				
				try
				{
					Factory.CryptoProviderManager = FCryptoProviderManager;
					Crypto = Factory.CreateInstance(FAlgorithm, (FAlgorithm != 28673 ? SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC : SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault));
				}
				finally
				{
					Obj = Factory;
					FreeAndNil(ref Obj);
					Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory) Obj;
				}
				
				if (Crypto != null)
				{
					try
					{
						SBSymmetricCrypto.TElSymmetricKeyMaterial KeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider) null);
						try
						{
							KeyMaterial.Key = Key;
							KeyMaterial.IV = IV;
							
							Crypto.KeyMaterial = KeyMaterial;
							Crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
							
							int InLen;
							if (InBuffer != null)
							{
								InLen = InBuffer.Length;
							}
							else
							{
								InLen = 0;
							}
							Crypto.Encrypt(InBuffer, 0, InLen, ref OutBuffer, 0, ref OutSize);
						}
						finally
						{
							Obj = KeyMaterial;
							FreeAndNil(ref Obj);
							KeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial) Obj;
						}
					}
					finally
					{
						Obj = Crypto;
						FreeAndNil(ref Obj);
						Crypto = (SBSymmetricCrypto.TElSymmetricCrypto) Obj;
					}
				}
				else
				{
					result = false;
				}
			}
			catch (System.Exception E)
			{
				if (DefaultExceptionHandler(E))
				{
					throw ;
				}
				result = false;
			}
			
			return result;
		}
		
		/// <summary>
		/// Replaces the reference without freeing the previous storage. Destroy later frees
		/// whichever storage is set.
		/// </summary>
		protected internal void SetRecipients(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FRecipients = Value;
		}
		
		protected internal void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
		{
			FCryptoProviderManager = Value;
		}
		
		/// <summary>
		/// Starts with an empty in-memory recipient storage, FAlgorithm 28675, and OAEP, key
		/// alignment and implicit content encoding off.
		/// </summary>
		public TElSignedAndEnvelopedCMSMessage() : base()
		{
			byte[] RandState = null;
			
			FRecipients = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component) null);
			SetLength(ref RandState, 12);
			uint TC = SBUtils.__Global.GetTickCount();
			DateTime Now = DateTime.Now;
			double DTNow = Now.ToOADate();
			SBUtils.__Global.SBMove(BitConverter.GetBytes(TC), 0, RandState, 0, 4);
			SBUtils.__Global.SBMove(BitConverter.GetBytes(DTNow), 0, RandState, 4, 8);
			
			FAlgorithm = 28675;
			FUseImplicitContentEncoding = false;
			FUseOAEP = false;
			FAlignEncryptedKey = false;
		}
		
		/// <summary>
		/// Frees the recipient storage before the base class tears down, including storage assigned
		/// through Recipients.
		/// </summary>
		public override void  Destroy()
		{
			object Obj = FRecipients;
			FreeAndNil(ref Obj);
			FRecipients = (SBCustomCertStorage.TElCustomCertStorage) Obj;
			FRecipients = null;
			base.Destroy();
		}

		#region Properties
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get { return FCryptoProviderManager; }
			set { SetCryptoProviderManager(value); }
		}

		public SBCustomCertStorage.TElCustomCertStorage Recipients
		{
			get { return FRecipients; }
			set { SetRecipients(value); }
		}

		/// <summary>
		/// Set directly with no validation. Unrecognised values take the generic IV branch in
		/// SetupAlgorithmParams and make EncryptContent fail if the factory cannot create a cipher.
		/// </summary>
		public int Algorithm
		{
			get { return FAlgorithm; }
			set { FAlgorithm = value; }
		}

		public int BitsInKey
		{
			get { return FBitsInKey; }
			set { FBitsInKey = value; }
		}

		public bool UseImplicitContentEncoding
		{
			get { return FUseImplicitContentEncoding; }
			set { FUseImplicitContentEncoding = value; }
		}

		public bool UseOAEP
		{
			get { return FUseOAEP; }
			set { FUseOAEP = value; }
		}

		public bool AlignEncryptedKey
		{
			get { return FAlignEncryptedKey; }
			set { FAlignEncryptedKey = value; }
		}
		#endregion
	}
}
