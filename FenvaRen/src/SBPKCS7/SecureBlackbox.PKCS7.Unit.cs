using System.Runtime.InteropServices;

using SBConstants;
using SBUtils;
using SBCustomCertStorage;
using SBASN1Tree;
using SBX509;
using SBPKCS7Utils;
using SBPKCS12;
using SBRDN;
using SBSharedResource;
using SBPKCS10;
using SBHashFunction;
using SBRandom;
using SBPublicKeyCrypto;

namespace SBPKCS7
{
	/// <summary>
	/// SBPKCS7 - PKCS7 (RFC 2315) messages processing library
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
}
