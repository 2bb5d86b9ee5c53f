/*
 * Declares the SASL security levels, from authentication only up to confidentiality, and the
 * challenge and value-lookup callbacks.
 */
using System.Runtime.InteropServices;

namespace SBSASL
{
	[ComVisible(true)]
	public enum TSBSASLSecurityLevel : int
	{
		saslAuthOnly = 0,
		saslAuthIntegrity = 1,
		saslAuthConfidentiality = 2
	}

	[ComVisible(true)]
	public delegate void TSBSASLChallengeEvent(SBStringList.TElStringList Options);
	/// <summary>
	/// Value is out, so every handler must assign it before returning.
	/// </summary>
	[ComVisible(true)]
	public delegate void TSBSASLGetValueEvent(string Name, out string Value);
}
