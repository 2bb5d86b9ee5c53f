/*
 * Lists the COM-visible orders in which a PKCS#11 certificate storage imports a certificate and
 * its keys, with csioAuto as the default 0.
 */
using System.Runtime.InteropServices;

namespace SBPKCS11CertStorage
{
	[ComVisible(true)]
	public enum TSBPKCS11CertStorageImportOrder : int
	{
		csioAuto = 0,
		csioCertificateFirst = 1,
		csioKeyFirst = 2,
		csioPublicKeyFirst = 3
	}
}
