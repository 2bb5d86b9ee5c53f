/*
 * Declares a COM-visible callback carrying an untyped object, and an enum of three key-container
 * access modes: default, transactional and instant.
 */
using SBASN1Tree;
using SBConstants;
using SBUtils;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;


namespace SBCryptoProv {
	[ComVisible(true)]
	#region TSBCryptoProviderObjectEvent

	public delegate void TSBCryptoProviderObjectEvent(object Sender, object Obj);
	#endregion

	[ComVisible(true)]
	#region TSBKeyContainerAccessMode

	public enum TSBKeyContainerAccessMode : int {
		kcamDefault = 0,
		kcamTransactional = 1,
		kcamInstant = 2,
	}
	#endregion

}
