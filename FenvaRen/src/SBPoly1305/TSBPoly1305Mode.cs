/*
 * Selects the Poly1305 variant: the default form, the OpenSSH form or the SSL form.
 */
using System.Runtime.InteropServices;

namespace SBPoly1305
{
	[ComVisible(true)]
	public enum TSBPoly1305Mode : int
	{
		pmDefault = 0,
		pmOpenSSH = 1,
		pmSSL = 2
	}
}
