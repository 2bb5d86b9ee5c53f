/*
 * Declares the crypto provider layer's message texts as public string constants in a static class,
 * for other code to use as error wording. Some texts contain composite-format placeholders such as
 * {0} and must go through a formatting call such as string.Format before display. The others are
 * complete as they stand. No code runs here, so there is no state and no call order to respect.
 */
using System;
using System.Runtime.InteropServices;
using System.IO.Compression;

using SBUtils;
using SBConstants;
using System.Security.Cryptography;
using SBTypes;

using SBTypes = SBTypes;
using SBConstants = SBConstants;
using SBUtils = SBUtils;
using System.Security.AccessControl;


namespace SBCryptoProvRS
{
  /// <summary>
  /// The class holds only constants, so it has no instances and no state. ComVisible(true) marks it
  /// as visible to COM interop.
  /// </summary>
  [ComVisible(true)]
  public static class __Global
  {
    /// <summary>
    /// Because these are const fields, each compiled caller gets its own copy of the value. A
    /// changed text reaches other assemblies only after they are rebuilt against this one.
    /// </summary>
    public const string SInvalidPublicKey = "Invalid public key";
    public const string SInvalidSecretKey = "Invalid secret key";
    public const string SBufferTooSmall = "Buffer too small";
    public const string SPrimitiveOpFailed = "Primitive operation failed";
    /// <summary>
    /// {0} is a composite-format placeholder, so string.Format(SUnsupportedAlgorithmInt, 7) yields
    /// "Unsupported algorithm (7)". This text is identical to SUnsupportedAlgorithmStr, so a
    /// message built from either one cannot be told apart by its wording.
    /// </summary>
    public const string SUnsupportedAlgorithmInt = "Unsupported algorithm ({0})";
    public const string SUnsupportedAlgorithmStr = "Unsupported algorithm ({0})";
    /// <summary>
    /// SUnsupportedPropertyStr and SUnknownAlgorithmProperty each take one argument, which is
    /// placed inside the parentheses. Used without formatting, the literal "{0}" appears in the
    /// message.
    /// </summary>
    public const string SUnsupportedPropertyStr = "Unsupported property ({0})";
    public const string SUnknownAlgorithmProperty = "Unknown algorithm property ({0})";
    /// <summary>
    /// The argument follows the words with no parentheses and uses its default ToString. A number
    /// therefore shows in decimal unless the caller formats it first:
    /// string.Format(SCryptoAPIError, 5) gives "CryptoAPI error 5".
    /// </summary>
    public const string SCryptoAPIError = "CryptoAPI error {0}";
    public const string SUnsupportedHashAlgorithmInt = "Unsupported hash algorithm ({0})";
    public const string SUnsupportedPropertyValue = "Unsupported property value ({0})";
    /// <summary>
    /// SUnsupportedInputIsHashValue and SUnsupportedUseAlgorithmPrefixValue embed the property name
    /// in fixed text and put only the offending value in the placeholder.
    /// </summary>
    public const string SUnsupportedInputIsHashValue = "Unsupported InputIsHash value ({0})";
    public const string SUnsupportedUseAlgorithmPrefixValue = "Unsupported UseAlgorithmPrefix value ({0})";
    /// <summary>
    /// This message takes one format argument, placed inside the parentheses.
    /// </summary>
    public const string SModuleInitializationFailed = "Module initialization failed ({0})";
    public const string SHashAlgorithmMismatch = "Hash algorithm mismatch ({0})";
    public const string SCannotChangeAlgorithm = "The algorithm cannot be changed";
    /// <summary>
    /// SCannotChangeROProperty, SCannotModifyReadOnlyProperty and SFailedToModifyReadonlyProperty
    /// word the read-only case in three different ways. Code or tests that compare message text
    /// must match the exact constant.
    /// </summary>
    public const string SCannotChangeROProperty = "Cannot change read-only property";
    public const string SNotASymmetricCipherContext = "Not a symmetric cipher context";
    public const string SNotAHashContext = "Not a hash context";
    /// <summary>
    /// The "Not a ... context" texts have no placeholders, so they are complete messages and need
    /// no formatting call.
    /// </summary>
    public const string SNotAPKIContext = "Not a public key operation context";
    public const string SNotARC4Context = "Not a RC4 context";
    /// <summary>
    /// The digits and dashes in the GOST texts are part of the literal, not format items, so they
    /// pass through string.Format unchanged.
    /// </summary>
    public const string SNotAGOST89Context = "Not a GOST 28147-89 context";
    public const string SNotAGOST2001Context = "Not a GOST 34.10-2001 context";
    public const string SNotARSAContext = "Not a RSA context";
    public const string SNotAECDSAContext = "Not a ECDSA context";
    public const string SNotAEdDSAContext = "Not a EdDSA context";
    /// <summary>
    /// Alongside the generic SCannotCloneContext there are separate PKCS#11 and Win32 clone texts
    /// further down, so the wording shows which kind of context refused to clone.
    /// </summary>
    public const string SCannotCloneContext = "Cannot clone a context";
    public const string SUnrecognizedPadding = "Unrecognized padding mode";
    public const string SInternalException = "Internal exception";
    public const string SNoIVInKeyMaterial = "Required IV not set in key material";
    public const string SInvalidKeyFormat = "Invalid key format";
    public const string SInvalidCipherMode = "Invalid cipher mode of operation";
    public const string SInvalidCryptoProvider = "Invalid cryptographic provider";
    public const string SCannotCompleteOperation = "Cannot complete operation";
    public const string SInterruptedByUser = "Interrupted by user";
    public const string SUnsupportedCryptoProvider = "Unsupported crypto provider";
    public const string SPublicKeyNotFound = "Public key not found";
    public const string SSecretKeyNotFound = "Secret key not found";
    public const string SBadKeyMaterial = "Bad key material";
    public const string SInvalidKeyMaterialType = "Invalid key material type";
    public const string SSigningFailed = "Signing failed";
    public const string SEncryptionFailed = "Encryption failed";
    public const string SDecryptionFailed = "Decryption failed";
    public const string SKEKDerivationFailed = "KEK derivation failed";
    public const string SUnsupportedEncryptionType = "Encryption type";
    public const string SOnlyDetachedSigningSupported = "Only detached signing supported";
    public const string SInputTooLong = "Input too long";
    public const string SBadSignatureFormatting = "Bad signature formatting";
    public const string SInvalidSignature = "Invalid signature";
    public const string SCannotModifyReadOnlyProperty = "Cannot modify read-only property";
    public const string SKeyGenerationFailed = "Key generation failed";
    public const string SNotASigningAlgorithm = "Not a signing algorithm";
    public const string SFeatureNotAvailable = "Feature not available";
    public const string SFailedToModifyReadonlyProperty = "Failed to modify read-only property";
    public const string SUnsupportedKeyMaterial = "Unsupported key material";
    public const string SKeyPropertyNotSupported = "Key does not support the property";
    public const string SInvalidPadding = "Invalid symmetric cipher padding";
    public const string SKeyDecryptionFailed = "Key decryption failed";
    public const string SDriverNotFound = "Driver not found";
    public const string SUnsupportedFeature = "Unsupported feature";
    public const string SCannotClonePKCS11Context = "Cannot clone PKCS#11 context";
    public const string SCannotCloneWin32Context = "Cannot clone Win32 context";
    public const string SKeyAlreadyPrepared = "Key is already prepared";
    public const string SFailedToExportSecretKey = "Failed to export secret key";
    public const string SObjectNotFound = "Object not found";
    public const string SBadObjectType = "Bad object type";
    public const string SHandleNotFound = "Handle not found";
    public const string SMethodNotImplemented = "Method not implemented";
    public const string SPublicKeyTooLong = "Public key is too long";
    public const string SInvalidECDomainParameters = "Invalid elliptic curve domain parameters";
    public const string SUnknownEC = "Unknown elliptic curve";
    public const string SUnknownField = "Unknown elliptic curve field";
    public const string SInvalidKeyProperty = "Invalid key property";
    public const string SOperationInitializationFailed = "Operation initialization failed";
    public const string SInstantiationFailed = "Failed to instantiate the type";
    public const string SInvalidPropertyValue = "Invalid property value";
    public const string SUnsupportedPublicKeyFormat = "Unsupported public key format";
    public const string SCannotUnregisterDefaultProvider = "Cannot unregister the default cryptographic provider";
    /// <summary>
    /// The key container texts are fixed messages with no placeholders.
    /// </summary>
    public const string SContainerNotFound = "Key container not found";
    public const string SUnsupportedContainerAccessMode = "Unsupported key container access mode";
    public const string SKeyNotFromContainer = "Key does not originate from this key container object";
    public const string SNoObjectWithHandle = "Object with the provided handle was not found";
    public const string SObjectNotInitialized = "Object has not been initialized";
    public const string SObjectNotFromContainer = "Object was not acquired from this container";
    public const string SCannotCloneContainer = "Cannot clone this container";
    public const string SWrongKeyType = "Wrong key type";
    public const string SUnsupportedObjectType = "Unsupported object type";
    public const string SCannotChangeObject = "Cannot change object";
    public const string SUnsupportedContainerFormat = "Unsupported container format";
    public const string SUnsupportedProtection = "Unsupported protection";
    public const string SUnsupportedElementFormat = "Unsupported element format";
    public const string SProtectionInfoNotAvailable = "Protection information is not available";
    public const string SProtectionLocked = "Protection locked";
    public const string SElementUnprotectionFailed = "Element unprotection failed";
    public const string SNoPassword = "No password";
    public const string SElementAlreadyProtected = "Element is already protected";
    public const string SElementProtectionFailed = "Element protection failed";
    public const string SProtectionNotLocked = "Protection not locked";
    public const string SElementProtected = "Element is protected";
    /// <summary>
    /// This is the longest fixed text here. It spells out the required action, re-protecting before
    /// saving, inside the message itself.
    /// </summary>
    public const string SElementChanged = "Element has changed and needs to be re-protected before saving";
    public const string SUnsupportedS2K = "Unsupported S2K algorithm";
    public const string SInvalidPassword = "Invalid password";
    public const string SNoFileSystemAdapter = "No file system adapter attached";
    public const string SContainerFileAlreadyExists = "Container file already exists";
    public const string SCantCreateContainerFile = "Cannot create container file";
    public const string SCantAccessContainerFile = "Cannot access container file";
    public const string SUnsupportedKeyFormat = "Unsupported key format";
    public const string SObjectProtected = "Object protected";
    public const string SNoKeyWithHandle = "No key with the provided handle found";
    public const string SProtectionCantBeChanged = "Protection cannot be changed";
    public const string SContainerNotOpened = "Container not opened";
    public const string SUnsupportedKeyType = "Unsupported key type";
    public const string SObjectReferencesExist = "There exist unreleased references to the object";
    public const string SContainerReadOnly = "Container is read-only";
    public const string SContainerPersistent = "Container is persistent";
    public const string SStorageReadOnly = "Storage is read-only";
    public const string SStoragePersistent = "Storage is persistent";
    public const string SBadParameter = "Bad parameter";
    public const string SObjectAlreadyAcquired = "Object already acquired";
    public const string SObjectNotAcquired = "Object not acquired";
    public const string SObjectIsNotASecretKey = "Object is not a secret key";
    public const string SObjectIsNotAPrivateKey = "Object is not a private key";
    public const string SObjectIsNotAGenericSecret = "Object is not a generic secret key";
    public const string SCannotAccessValueForNonSymmetricKeyAlgorithm = "Cannot access value for a non-symmetric key algorithm";
    public const string SCannotAccessValueForSymmetricKeyAlgorithm = "Cannot access value for a symmetric key algorithm";
    public const string SCannotImportPublicKeyToExistingObject = "Cannot import public key to an existing key object";
    public const string SCannotImportSecretKeyToExistingObject = "Cannot import secret key to an existing key object";
    public const string SObjectIsAlreadyPersistent = "Object is already persistent";
    public const string SKeyMaterialNotInitialized = "Key material has not been initialized";
    public const string SSignatureValueTooLong = "Signature value is too long";
    public const string SCannotModifyExistingKey = "Cannot modify existing key";
    /// <summary>
    /// This message has three placeholders filled in argument order. For example,
    /// string.Format(SNoSuitableProviderInt, "Sign", 4, 1) gives "Unsupported cryptographic
    /// operation. Operation: Sign, Algorithm: 4, Mode: 1.".
    /// </summary>
    public const string SNoSuitableProviderInt = "Unsupported cryptographic operation. Operation: {0}, Algorithm: {1}, Mode: {2}.";
    /// <summary>
    /// This message has four placeholders, with Params between Algorithm and Mode. string.Format
    /// throws FormatException if it is given fewer than four arguments.
    /// </summary>
    public const string SNoSuitableProviderStr = "Unsupported cryptographic operation. Operation: {0}, Algorithm: {1}, Params: {2}, Mode: {3}.";
  }

}
