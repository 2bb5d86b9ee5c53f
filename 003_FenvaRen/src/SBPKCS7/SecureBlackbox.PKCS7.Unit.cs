using System.Runtime.InteropServices;

using SBSocket;
using SBConstants;
using SBUtils;
using SBCustomCertStorage;
using SBASN1Tree;
using SBX509;
using SBPKCS7Utils;
using SBPKCS12;
using SBX520CertificateAttributes;
using SBLDAP;
using SBX509Extensions;
using SBRDN;
using SBSharedResource;
using SBMIME;
using SBRDNUtil;
using SBSMIMEUtil;
using SBHTTPConst;
using SBPKCS10;
using SBHashFunction;
using SBCAPICrypt;
using SBRandom;
using SBBBSCipher;
using SBPublicKeyCrypto;
using SBRevocationCommon;
using SBBitConverter;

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
