/*
 * Declares the smart card provider's list filter callback, the kinds and operations of its crypto
 * contexts, the kinds of object it can create or generate, and an event carrying a key and one
 * such object operation.
 */
using System.Security.Cryptography;
using SBASN1Tree;
using SBCardCommon;
using SBCryptoProv;
using SBCryptoProvManager;
using SBUtils;
using SBX509;
using System.Runtime.InteropServices;
using SBRSA;
using SBECDSA;
using SBDSA;
using SBCustomCertStorage;
using SBHashFunction;
using SBCryptoProvBuiltInSym;
using SBConstants;
using SBASN1;
using SBMath;
using SBSerpent;


namespace SBCryptoProvCard {
	// Unlike the PKCS#11 and built-in filters, the object arguments are untyped object, so
	// handlers must cast them.
	[ComVisible(true)]
	#region TSBSmartCardConditionalListFunc

	public delegate bool TSBSmartCardConditionalListFunc(object Sender, object Obj, byte[] ObjType, object AssociatedWithObj, object Data, SBCryptoProv.TElCPParameters Pars);
	#endregion

	[ComVisible(true)]
	#region TSBSmartCardCryptoContextType

	public enum TSBSmartCardCryptoContextType : int {
		scctUndefined = 0,
		scctSymCrypto = 1,
		scctPKICrypto = 2,
		scctHash = 3,
		scctHMAC = 4,
	}
	#endregion

	[ComVisible(true)]
	#region TSBSmartCardCryptoContextOperation

	public enum TSBSmartCardCryptoContextOperation : int {
		sccoUndefined = 0,
		sccoEncrypt = 1,
		sccoDecrypt = 2,
		sccoSign = 3,
		sccoVerify = 4,
		sccoSignDetached = 5,
		sccoVerifyDetached = 6,
		sccoHash = 7,
	}
	#endregion

	// There is no domain-parameters member, so from scooCreateSecretKey = 4 on, values differ from
	// TSBPKCS11CryptoObjectOperation and cannot be cast across.
	[ComVisible(true)]
	#region TSBSmartCardCryptoObjectOperation

	public enum TSBSmartCardCryptoObjectOperation : int {
		scooGenerateKeyPair = 0,
		scooGenerateKey = 1,
		scooCreatePublicKey = 2,
		scooCreatePrivateKey = 3,
		scooCreateSecretKey = 4,
		scooCreateCertificate = 5,
		scooCreateData = 6,
	}
	#endregion

	[ComVisible(true)]
	#region TSBSmartCardCryptoProviderAttributesPreparedEvent

	public delegate void TSBSmartCardCryptoProviderAttributesPreparedEvent(object Sender, SBCryptoProv.TElCustomCryptoKey CryptoKey, TSBSmartCardCryptoObjectOperation Operation);
	#endregion

}
