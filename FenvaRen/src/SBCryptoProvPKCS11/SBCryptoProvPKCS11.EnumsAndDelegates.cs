/*
 * Declares the PKCS#11 provider's typed list filter, internal enums for crypto context kinds and
 * operations, the public object operation enum and an event that carries a key, an operation and
 * separate public and private attribute lists.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using SBCryptoProv;
using SBCustomCertStorage;
using SBPKCS11;
using SBPKCS11Base;
using SBUtils;
using SBMath;
using SBRSA;
using SBASN1Tree;
using SBDSA;
using SBECDSA;
using SBConstants;
using SBSHA;
using SBSHA2;
using SBX509;
using SBHashFunction;


namespace SBCryptoProvPKCS11 {
	[ComVisible(true)]
	#region TSBPKCS11ConditionalListFunc

	public delegate bool TSBPKCS11ConditionalListFunc(object Sender, SBPKCS11Base.TElPKCS11Object Obj, byte[] ObjType, SBPKCS11Base.TElPKCS11Object AssociatedWithObj, object Data, SBCryptoProv.TElCPParameters Pars);
	#endregion

	#region TSBPKCS11CryptoContextOperation

	/// <summary>
	/// Same names and numbers as the built-in provider's internal operation enum, but a separate
	/// type, so values need an explicit cast to move between them.
	/// </summary>
	internal enum TSBPKCS11CryptoContextOperation : int {
		ccoUndefined = 0,
		ccoEncrypt = 1,
		ccoDecrypt = 2,
		ccoSign = 3,
		ccoVerify = 4,
		ccoSignDetached = 5,
		ccoVerifyDetached = 6,
		ccoHash = 7,
	}
	#endregion

	#region TSBPKCS11CryptoContextType

	internal enum TSBPKCS11CryptoContextType : int {
		cctUndefined = 0,
		cctSymCrypto = 1,
		cctPKICrypto = 2,
		cctHash = 3,
		cctHMAC = 4,
	}
	#endregion

	[ComVisible(true)]
	#region TSBPKCS11CryptoObjectOperation

	public enum TSBPKCS11CryptoObjectOperation : int {
		pcooGenerateKeyPair = 0,
		pcooGenerateKey = 1,
		pcooCreatePublicKey = 2,
		pcooCreatePrivateKey = 3,
		pcooCreateDomainParams = 4,
		pcooCreateSecretKey = 5,
		pcooCreateCertificate = 6,
		pcooCreateData = 7,
	}
	#endregion

	// PubSet and PrivSet are not ref, so a handler cannot swap them for other list objects.
	[ComVisible(true)]
	#region TSBPKCS11CryptoProviderAttributesPreparedEvent

	public delegate void TSBPKCS11CryptoProviderAttributesPreparedEvent(object Sender, SBCryptoProv.TElCustomCryptoKey CryptoKey, TSBPKCS11CryptoObjectOperation Operation, SBPKCS11Base.TElPKCS11AttributeList PubSet, SBPKCS11Base.TElPKCS11AttributeList PrivSet);
	#endregion

}
