/*
 * Declares TElCustomCrypto as an empty, COM-visible disposable base class marked for async-method
 * population.
 */
using SBUtils;
using SBTypes;


namespace SBCustomCrypto
{
	[PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElCustomCrypto : TSBDisposableBase
	{
	}
}
