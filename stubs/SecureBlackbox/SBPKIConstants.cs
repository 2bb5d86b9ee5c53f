// Replacement for the crypto library's lost SBPKIConstants unit: the identifier octets its callers
// compare tags with.
using System.Runtime.InteropServices;

namespace SBPKIConstants
{
	[ComVisible(true)]
	public class __Global
	{
		public const byte SB_ASN1_BIT_STRING = 0x03;
		public const byte SB_ASN1_SEQUENCE = 0x30;
	}
}
