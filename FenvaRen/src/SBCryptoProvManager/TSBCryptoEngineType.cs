/*
 * Lists crypto engine kinds: default (0), FIPS-compliant (1) and custom (2).
 */
using SBCryptoProv;
using SBUtils;
using System.Runtime.InteropServices;


namespace SBCryptoProvManager {
	[ComVisible(true)]
	#region TSBCryptoEngineType

	public enum TSBCryptoEngineType : int {
		cetDefault = 0,
		cetFIPSCompliant = 1,
		cetCustom = 2,
	}
	#endregion

}
