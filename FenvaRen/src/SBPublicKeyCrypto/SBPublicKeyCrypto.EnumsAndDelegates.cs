/*
 * Declares the COM-visible enums for public key crypto: key formats for DH, DSA and RSA, key store
 * formats, encodings, operations, verification results and remote signature types. It also
 * declares events for finishing an asynchronous operation and for validating a raw public key.
 */
using System.Runtime.InteropServices;

namespace SBPublicKeyCrypto
{
	[ComVisible(true)]
	public enum TSBDHKeyFormat : int
	{
		dhRaw = 0,
		dhX509 = 1
	}

	[ComVisible(true)]
	public enum TSBDHPublicKeyCryptoType : int
	{
		dhpktPKCS1 = 0,
		dhpktRaw = 1
	}

	[ComVisible(true)]
	public enum TSBDSAKeyFormat : int
	{
		dsaFIPS = 0,
		dsaX509 = 1
	}

	[ComVisible(true)]
	public enum TSBKeyStoreFormat : int
	{
		ksfRaw = 0,
		ksfPKCS8 = 1
	}

	[ComVisible(true)]
	public enum TSBPublicKeyCryptoEncoding : int
	{
		pkeBinary = 0,
		pkeBase64 = 1
	}

	[ComVisible(true)]
	public enum TSBPublicKeyOperation : int
	{
		/// <summary>
		/// pkoEncrypt is 0 and so is the default operation.
		/// </summary>
		pkoEncrypt = 0,
		pkoDecrypt = 1,
		pkoSign = 2,
		pkoSignDetached = 3,
		pkoVerify = 4,
		pkoVerifyDetached = 5,
		pkoDecryptKey = 6,
		pkoDeriveKey = 7
	}

	[ComVisible(true)]
	public enum TSBPublicKeyVerificationResult : int
	{
		/// <summary>
		/// pkvrSuccess is 0, so a default-initialized result reads as success.
		/// </summary>
		pkvrSuccess = 0,
		pkvrInvalidSignature = 1,
		pkvrKeyNotFound = 2,
		pkvrFailure = 3
	}

	[ComVisible(true)]
	public enum TSBRSAKeyFormat : int
	{
		/// <summary>
		/// TSBRSAKeyFormat and TSBRSAPublicKeyCryptoType share the values 0 to 2 for PKCS1, OAEP
		/// and PSS, but differ at 3, where this enum has rsaX509 and the other has rsapktPure.
		/// </summary>
		rsaPKCS1 = 0,
		rsaOAEP = 1,
		rsaPSS = 2,
		rsaX509 = 3
	}

	[ComVisible(true)]
	public enum TSBRSAPublicKeyCryptoType : int
	{
		rsapktPKCS1 = 0,
		rsapktOAEP = 1,
		rsapktPSS = 2,
		rsapktPure = 3
	}

	[ComVisible(true)]
	public enum TSBRemoteSignatureType : int
	{
		rstPKCS1 = 0,
		rstCMS = 1
	}

	[ComVisible(true)]
	public delegate void TSBAsyncOperationFinishedEvent(object Sender, bool Success);
	[ComVisible(true)]
	public delegate void TSBRawPublicKeyValidateEvent(object Sender, TElPublicKeyMaterial PublicKey, ref bool Validate);
}
