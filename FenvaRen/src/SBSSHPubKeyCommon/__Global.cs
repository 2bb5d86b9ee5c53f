/*
 * Holds the public key status codes, 0 for success through 9, and a buffer size. The class holds
 * no state; Unit inherits it, so these constants are reachable through either name.
 */
using Microsoft.Win32;
using System.Runtime.InteropServices;

using SBConstants;
using SBUtils;
using SBStringList;
using SBStrUtils;
using SBASN1Tree;
using SBBlowfish;
using SBASN1;
using SBRSA;
using SBX509;
using SBPGPKeys;
using SBSSHKeyStorage;
using SBRandom;
using SBCryptoProv;
using SBHashFunction;
using SBMessages;
using SBPEM;

namespace SBSSHPubKeyCommon
{
	[ComVisible(true)]
	public class __Global
	{
		public const int SSH_PUBLICKEY_SUCCESS = 0;

		public const int SSH_PUBLICKEY_ACCESS_DENIED = 1;

		public const int SSH_PUBLICKEY_STORAGE_EXCEEDED = 2;

		public const int SSH_PUBLICKEY_VERSION_NOT_SUPPORTED = 3;

		public const int SSH_PUBLICKEY_KEY_NOT_FOUND = 4;

		public const int SSH_PUBLICKEY_KEY_NOT_SUPPORTED = 5;

		public const int SSH_PUBLICKEY_KEY_ALREADY_PRESENT = 6;

		public const int SSH_PUBLICKEY_GENERAL_FAILURE = 7;

		public const int SSH_PUBLICKEY_REQUEST_NOT_SUPPORTED = 8;

		public const int SSH_PUBLICKEY_ATTRIBUTE_NOT_SUPPORTED = 9;

		/// <summary>
		/// 16 * 1024 gives 16384.
		/// </summary>
		public const int BUFFER_SIZE = (16 * 1024);
	}
}
