/*
 * Chooses how a PKCS#7 signer's issuer is identified: by issuer and serial number, or by subject
 * key identifier.
 */
using System.Runtime.InteropServices;

namespace SBPKCS7Utils
{
	[ComVisible(true)]
	public enum TSBPKCS7IssuerType : int
	{
		itIssuerAndSerialNumber = 0,
		itSubjectKeyIdentifier = 1
	}
}
