/*
 * Declares a COM-visible callback that receives a certificate lookup and may return a certificate
 * through its ref Cert argument.
 */
using System.Security.Cryptography;
using SBASN1Tree;
using SBCMS;
using SBPublicKeyCrypto;
using SBUtils;
using SBX509;
using System.Runtime.InteropServices;
using SBPKCS7;
using SBCustomCertStorage;


namespace SBCMSUtils {
	[ComVisible(true)]
	#region TSBCMSCertificateNeededEvent

	public delegate void TSBCMSCertificateNeededEvent(object Sender, SBCustomCertStorage.TElCertificateLookup Lookup, ref SBX509.TElX509Certificate Cert);
	#endregion
}
