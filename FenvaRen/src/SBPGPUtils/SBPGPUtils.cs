/*
 * Defines the COM-visible PGP signature enums, covering extension kinds and signature forms, and
 * two record structs that each carry a pair of byte arrays.
 */
using System.Runtime.InteropServices;

namespace SBPGPUtils
{
	[ComVisible(true)]
	public enum TSBPGPSignatureExtension : int
	{
		/// <summary>
		/// seUndefined is 0, so a default-initialized field of this type reads as undefined.
		/// </summary>
		seUndefined = 0,
		seCreationTime = 1,
		seExpirationTime = 2,
		seExportable = 3,
		seTrust = 4,
		seRegExp = 5,
		seRevocable = 6,
		seKeyExpirationTime = 7,
		sePreferredSymAlg = 8,
		seRevocationKey = 9,
		seIssuerKeyID = 10,
		seNotationData = 11,
		sePreferredHashAlg = 12,
		sePreferredComprAlg = 13,
		seKeyServerPreferences = 14,
		sePreferredKeyServer = 15,
		sePrimaryUserID = 16,
		sePolicyURL = 17,
		seKeyFlags = 18,
		seSignerUserID = 19,
		seReasonForRevocation = 20,
		seFeatures = 21,
		seTarget = 22,
		seEmbeddedSig = 23,
		seX509Certificate = 24
	}

	[ComVisible(true)]
	public enum TSBPGPSignatureType : int
	{
		/// <summary>
		/// stNormal is the zero value, so it is the default of an uninitialized field.
		/// </summary>
		stNormal = 0,
		stOnePass = 1,
		stDetached = 2,
		stCleartext = 3
	}
}

namespace SBPGPUtils
{
	#region Record types

	/// <summary>
	/// PGP Encrypted symmetric key type.
	/// </summary>
	[ComVisible(true)]
	public struct TSBPGPEncryptedSymmetricKey
	{
		/// <summary>
		/// Both fields are array references and are null in a default struct.
		/// </summary>
		public byte[] Value0;
		public byte[] Value1;
	}

	/// <summary>
	/// PGP Signature material.
	/// </summary>
	[ComVisible(true)]
	public struct TSBPGPSignatureMaterial
	{
		/// <summary>
		/// As with the key struct, both arrays are null until assigned.
		/// </summary>
		public byte[] Value0;
		public byte[] Value1;
	}
	#endregion
}
