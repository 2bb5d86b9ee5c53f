/*
 * Declares the callbacks and internal enumerations of the built-in crypto provider. A boolean list
 * filter receives an object context, its type bytes, an associated context, user data and
 * parameters. The internal enums name the operation and the kind of a crypto context and are kept
 * out of COM because they are internal. Three password events work on protected object info, and
 * three parallel ones work on key container file elements with their protection info.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using SBConstants;
using SBCryptoProv;
using SBASN1Tree;
using SBRSA;
using SBDSA;
using SBECDSA;
using SBUtils;
using SBHashFunction;
using SBMath;


namespace SBCryptoProvBuiltIn {
	[ComVisible(true)]
	#region TSBBuiltInConditionalListFunc

	public delegate bool TSBBuiltInConditionalListFunc(object Sender, TElBuiltInCryptoKeyContainerObjectContext ObjCtx, byte[] ObjType, TElBuiltInCryptoKeyContainerObjectContext AssociatedWithObjCtx, object Data, SBCryptoProv.TElCPParameters Pars);
	#endregion

	#region TSBBuiltInCryptoContextOperation

	/// <summary>
	/// ccoUndefined is 0, the default value any uninitialised field of this enum holds.
	/// </summary>
	internal enum TSBBuiltInCryptoContextOperation : int {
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

	#region TSBBuiltInCryptoContextType

	internal enum TSBBuiltInCryptoContextType : int {
		ctUndefined = 0,
		ctSymmetric = 1,
		ctPublicKey = 2,
		ctHash = 3,
	}
	#endregion

	// Both Password and PasswordHint are ref, so the handler supplies a hint as well as the
	// password; DoContinue is ref too.
	[ComVisible(true)]
	#region TSBBuiltInCryptoProvProtectionPasswordNeededEvent

	public delegate void TSBBuiltInCryptoProvProtectionPasswordNeededEvent(object Sender, TElBuiltInProtectedObjectInfo Info, ref string Password, ref string PasswordHint, ref bool DoContinue);
	#endregion

	// TryAgain is the only value the handler returns.
	[ComVisible(true)]
	#region TSBBuiltInCryptoProvUnprotectionPasswordInvalidEvent

	public delegate void TSBBuiltInCryptoProvUnprotectionPasswordInvalidEvent(object Sender, TElBuiltInProtectedObjectInfo Info, ref bool TryAgain);
	#endregion

	// PasswordHint is passed by value here, so the handler can read the hint but only Password and
	// DoContinue flow back.
	[ComVisible(true)]
	#region TSBBuiltInCryptoProvUnprotectionPasswordNeededEvent

	public delegate void TSBBuiltInCryptoProvUnprotectionPasswordNeededEvent(object Sender, TElBuiltInProtectedObjectInfo Info, string PasswordHint, ref string Password, ref bool DoContinue);
	#endregion

	#region TSBCKSFProtectionPasswordNeededEvent
	[ComVisible(true)]

	public delegate void TSBCKSFProtectionPasswordNeededEvent(object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, ref string Password, ref string PasswordHint, ref bool DoContinue);

	#endregion TSBCKSFProtectionPasswordNeededEvent

	#region TSBCKSFUnprotectionPasswordNeededEvent
	[ComVisible(true)]

	public delegate void TSBCKSFUnprotectionPasswordNeededEvent(object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, string PasswordHint, ref string Password, ref bool DoContinue);

	#endregion TSBCKSFUnprotectionPasswordNeededEvent

	#region TSBCKSFUnprotectionPasswordInvalidEvent
	[ComVisible(true)]

	public delegate void TSBCKSFUnprotectionPasswordInvalidEvent(object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, ref bool TryAgain);

	#endregion TSBCKSFUnprotectionPasswordInvalidEvent

}
