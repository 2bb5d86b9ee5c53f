/*
 * Holds the message texts as public string constants on __Global, and Unit derives from it so the
 * same constants can also be named through Unit. A few texts contain a {0} placeholder and serve
 * as composite format strings, while the rest are plain messages. Because each value is const, it
 * is copied at compile time into any assembly that reads it, so a change to a text takes effect
 * there only after that assembly is rebuilt.
 */
using System;
using System.Runtime.InteropServices;

namespace SBPGPResourceStrings
{
	#pragma warning disable 1591

	/// <summary>
	/// Has no instance state: every member is const, which C# treats as static, so callers read
	/// __Global.Name without creating an object.
	/// </summary>
	[ComVisible(true)]
	public class __Global
	{
		#pragma warning restore 1591

		public const string SPGPInvalidPacket=
			"Invalid PGP packet";
		
		public const string SPGPInvalidPacketType=
			"Invalid PGP packet type";
		
		public const string SPGPUnknownPacketVersion=
			"Unknown PGP packet version";
		
		public const string SPGPUnknownKeyVersion=
			"Unknown PGP key version";
		
		public const string SPGPInvalidKeyData=
			"Invalid PGP key data";
		
		public const string SPGPInvalidKeyS2K=
			"Invalid S2K: Not enough data to calculate key material.";
		
		public const string SPGPInvalidKeyUsage=
			"Invalid key usage";
		
		public const string SPGPInvalidKeyVersion=
			"Invalid key version";
		
		public const string SPGPKeyIsReadOnly=
			"Cannot modify key";
		
		public const string SPGPKeyDataNotSet=
			"Key data not set";
		
		public const string SPGPInvalidSymmetricKey=
			"Invalid symmetric key";
		
		public const string SPGPInvalidInitialVector=
			"Invalid initial vector";
		
		public const string SPGPUnknownSignatureVersion=
			"Unknown PGP signature version";
		
		public const string SPGPUnknownKeyAlgorithm=
			"Unknown Public Key algorithm";
		
		public const string SPGPInvalidSigningAlgorithm=
			"Invalid signing algorithm";
		
		public const string SPGPInvalidEncryptionAlgorithm=
			"Invalid encryption algorithm";
		
		public const string SPGPInvalidTypeCast=
			"Invalid type cast";
		
		public const string SPGPUnknownSignatureAlgorithm=
			"Unknown PGP signature algorithm";
		
		public const string SPGPInvalidSignData=
			"Invalid sign data";
		
		public const string SPGPInvalidSignatureSubpacket=
			"Invalid signature subpacket";
		
		public const string SPGPUnknownSignatureSubpacket=
			"Unknown signature subpacket";
		
		public const string SPGPInvalidSignatureSubpackets=
			"Invalid signature subpackets";
		
		public const string SPGPSignatureReadOnly=
			"Signature is in read-only state";
		
		public const string SPGPSignatureDataNotSet=
			"Signature isn't filled properly";
		
		public const string SPGPInvalidSignatureType=
			"Invalid signature type";

		/// <summary>
		/// {0} is a slot for one argument: String.Format with this text and 5 yields "Unsupported
		/// stream cipher algorithm : 5". Adding {1} while callers still pass one argument makes
		/// String.Format throw FormatException.
		/// </summary>
		public const string SPGPUnsupportedStreamAlgorithm =
			"Unsupported stream cipher algorithm : {0}";
		
		public const string SPGPUnsupportedHashAlgorithm=
			"Unsupported hash algorithm";

		public const string SPGPUnsupportedSymmetricAlgorithm =
			"Unsupported symmetric algorithm";
		
		public const string SPGPUnexpectedEndOfPacket=
			"Unexpected end of packet";
		
		public const string SPGPUnexpectedPacket=
			"Unexpected packet";
		
		public const string SPGPUnsupportedS2KType=
			"Unsupported S2K type";

		public const string SPGPInvalidS2KType =
			"Invalid S2K type";

		public const string SPGPInvalidPacketData =
			"Invalid packet data";

		public const string SPGPInvalidMPInt =
			"Invalid multi-precision integer";

		public const string SPGPInvalidX509Certificate =
			"Invalid X.509 certificate";

		public const string SPGPInvalidPacketSequence =
			"Invalid packet sequence";

		public const string SPGPInvalidPublicKeyPacketSequence = 
			"Invalid public key packet sequence";

		public const string SPGPInvalidSecretKeyPacketSequence = 
			"Invalid secret key packet sequence";

		public const string SPGPInvalidKeyringPacketSequence = 
			"Invalid keyring packet sequence";

		public const string SPGPInvalidPassword =
			"Invalid password";

		public const string SPGPInvalidKeySize =
			"Invalid key size";

		public const string SPGPInvalidParameter =
			"Invalid parameter";

		public const string SPGPBoundToSecretKey =
			"This public key is bound to secret key. Please remove the secret key first.";

		public const string SPGPNotImplemented =
			"Not implemented";

		public const string SPGPIndexOutOfBounds =
			"Index out of bounds";

		public const string SPGPNoKeyForDecryption = 
			"No appropriate OpenPGP secret key for decryption found";

		public const string SPGPNoKeyForEncryption = 
			"No suitable OpenPGP public key for encryption found";

		public const string SPGPInvalidResyncSize = 
			"Invalid resync data size";

		public const string SPGPMessageWasTampered = 
			"Message was tampered";

		public const string SPGPUnsupportedVersion = 
			"Unsupported version";

		public const string SPGPInvalidHeaderLine = 
			"Invalid header line";

		public const string SPGPInvalidArmor = 
			"Invalid armor";

		public const string SPGPInvalidCRC = 
			"Invalid CRC";

		public const string SPGPUnexpectedCharacter = 
			"Unexpected character";

		public const string SPGPUnexpectedEndOfData = 
			"Unexpected end of data";

		public const string SPGPInvalidData = 
			"Invalid data";

		public const string SPGPUnknownDataType = 
			"Unknown data type";

		public const string SPGPDecompressionFailed = 
			"Decompression failed";

		public const string SPGPInvalidSignature = 
			"Invalid signature";

		/// <summary>
		/// Formatting with "a.txt" gives "Failed to open a.txt"; used without String.Format, the
		/// braces stay in the text as written.
		/// </summary>
		public const string SPGPFailedToOpenFile = 
			"Failed to open {0}";

		public const string SPGPNoAnonymousOutputStream =
			"The output stream must have some name";

		public const string SPGPNoAnonymousInputStreams = 
			"All input streams must have corresponding names";

		public const string SPGPKeyringNotAssigned = 
			"Keyring property is not assigned";

		public const string SPGPNoSecretKeys = 
			"No secret keys";

		public const string SPGPNoDataToSign = 
			"No data to sign";

		public const string SPGPDataSizeTooLarge = 
			"Data size is to large";

		/// <summary>
		/// As a format string, any literal brace added to this text must be doubled as {{ or }}, or
		/// String.Format reads it as a placeholder and may throw FormatException.
		/// </summary>
		public const string SPGPInternalException = 
			"Internal exception {0}";

		/// <summary>
		/// This text and the next two end in ": {0}", so formatting with 3 gives, for example,
		/// "Unknown block type: 3".
		/// </summary>
		public const string SPGPUnknownBlockType =
			"Unknown block type: {0}";

		public const string SPGPUnexpectedBlockType =
			"Unexpected block type: {0}";

		public const string SPGPUnknownCompressionAlgorithm =
			"Unknown compression algorithm: {0}";

		public const string SPGPInvalidPadding =
			"Invalid PKCS1 padding";

		public const string SPGPBadDecryptedKey =
			"Bad decrypted key";

		public const string SPGPKeyDoesNotMatchSignature =
			"Key does not match signature";

		public const string SPGPDecryptionFailed =
			"Decryption failed (secret key mismatch?)";

		public const string SPGPSigningFailed =
			"Signing failed (secret key mismatch/passphrase not provided?)";

		public const string SPGPKeyAlreadyPrepared =
			"Key is already prepared for the cryptographic operation";

		public const string SPGPKeyIsNotBeingGenerated =
			"Key is not being generated, use BeginGenerate() method";

		public const string SPGPKeyIsAlreadyBeingGenerated =
			"Key is already being generated";

		public const string SPGPUnsupportedKeyMaterial =
			"Unsupported key material";

		public const string SPGPArmoringNotSupported =
			"Self-extractable files do not support armoring";

		public const string SPGPNoPublicKeyFound =
			"No public key found";

		public const string SPGPNoSecretKeyFound =
			"No secret key found";

		public const string SPGPInconsistentPublicAndSecretKeys =
			"Inconsistent public and secret keys";

		public const string SPGPUnsupportedEllipticCurve =
			"Unsupported elliptic curve";

		public const string SPGPKeyPrivateKeyNotAvailable =
			"Private key is not available";

		public const string SPGPKeyNotExportable =
			"Private key material is not exportable";
	}

	/// <summary>
	/// Adds no members; Unit.SPGPInvalidPacket and __Global.SPGPInvalidPacket name the same
	/// constant, because C# lets static members be reached through a derived class name.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{

	}
}
