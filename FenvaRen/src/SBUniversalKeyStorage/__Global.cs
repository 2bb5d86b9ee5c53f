#pragma warning disable
using System;
using System.Runtime.InteropServices;

namespace SBUniversalKeyStorage
{
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// General error keystorage error facility code.
		/// </summary>
		public const int ERROR_FACILITY_KEYSTORAGE = 151552;
		/// <summary>
		/// Key not found error code.
		/// </summary>
		public const int ERROR_KS_KEY_NOT_FOUND = 151553;
		/// <summary>
		/// Unsupported key type error code.
		/// </summary>
		public const int ERROR_KS_UNSUPPORTED_KEY_TYPE = 151554;
		/// <summary>
		/// Object not found error code.
		/// </summary>
		public const int ERROR_KS_OBJECT_NOT_FOUND = 151555;
		/// <summary>
		/// Failed to add object error code.
		/// </summary>
		public const int ERROR_KS_FAILED_TO_ADD_OBJECT = 151556;
		/// <summary>
		/// Resource string: Cannot change the cryptoprovider for an opened storage
		/// </summary>
		internal const string SCannotChangeCPContainerOpen = "Cannot change the cryptoprovider for an opened storage";
		/// <summary>
		/// Resource string: Storage is not opened
		/// </summary>
		internal const string SStorageNotOpen = "Storage is not opened";
		/// <summary>
		/// Resource string: Storage is already open
		/// </summary>
		internal const string SStorageAlreadyOpen = "Storage is already open";
		/// <summary>
		/// Resource string: Cryptoprovider not found
		/// </summary>
		internal const string SCryptoProviderNotFound = "Cryptoprovider not found";
		/// <summary>
		/// Resource string: Key not found
		/// </summary>
		internal const string SKeyNotFound = "Key not found";
		/// <summary>
		/// Resource string: Unsupported key type
		/// </summary>
		internal const string SUnsupportedKeyType = "Unsupported key type";
		/// <summary>
		/// Resource string: Object not found
		/// </summary>
		internal const string SObjectNotFound = "Object not found";
		/// <summary>
		/// Resource string: Failed to add object
		/// </summary>
		internal const string SFailedToAddObject = "Failed to add object";
	}
}
