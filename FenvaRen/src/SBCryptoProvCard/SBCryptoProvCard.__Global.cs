/*
 * Removes leading zero bytes from a byte array but never returns an empty array. TrimParam skips
 * zero bytes from the front and copies the rest. When nothing remains it falls back to a single
 * zero byte.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using System.Runtime.InteropServices;
using SBCryptoProv;
using SBRandom;
using SBSHA;
using SBUtils;
using SBAlgorithmIdentifier;
using SBRDN;
using SBASN1;
using SBCustomCertStorage;
using SBPKCS8;
using SBPEM;
using SBX509;
using SBOCSPCommon;
using SBOCSPClient;
using SBCMS;
using SBPKCS12;
using SBPublicKeyCrypto;
using SBPGPKeys;
using SBConstants;
using SBASN1Tree;
using SBStrUtils;
using SBPGPUtils;
using SBSymmetricCrypto;
using SBPGP;
using SBPKCS11;
using SBMessages;

namespace SBCryptoProvCard
{
	[ComVisible(true)]
	public class Unit : __Global
	{
	}; /* Unit */

	[ComVisible(true)]
	public class __Global
	{
		internal static byte[] TrimParam(byte[] Par)
		{
			// A null input counts as length zero, so the loop is skipped and the fallback below
			// produces {0}.
			int ParLength = (Par != null) ? Par.Length : 0;
			int index = 0;
			while ((index < ParLength) && (Par[index] == 0))
				index++;

			byte[] result = SBStrUtils.__Global.Copy(Par, index, ParLength - index);
			// Example: {0,0,5,7} becomes {5,7}, while {0,0}, an empty array and null all become
			// {0}.
			if ((result == null) || (result.Length == 0))
			{
				SBUtils.__Global.SetLength(ref result, 1);
				result[0] = 0;
			}

			return result;
		}
	}
} /* namespace SBCryptoProvCard */
