/*
 * Lists the COM-visible kinds of asynchronous public key computation token, covering Elgamal and
 * DSA operations and key or prime generation.
 */
using System.Runtime.InteropServices;

namespace SBPKIAsync
{
	[ComVisible(true)]
	public enum TSBPublicKeyComputationTokenType : int
	{
		ttElgamalEncrypt = 0,
		ttElgamalSign = 1,
		ttDSASign = 2,
		ttPrimeGeneration = 3,
		ttDSAGeneration = 4,
		ttRSAGeneration = 5,
		ttElgamalGeneration = 6
	}
}
