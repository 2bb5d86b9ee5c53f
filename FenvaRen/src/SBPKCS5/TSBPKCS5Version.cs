/*
 * Selects the PKCS#5 version; the values are indices, so sbP5v2 is 1, not 2.
 */
using System.Runtime.InteropServices;

namespace SBPKCS5
{
	[ComVisible(true)]
	public enum TSBPKCS5Version : int
	{
		sbP5v1 = 0,
		sbP5v2 = 1
	}
}
