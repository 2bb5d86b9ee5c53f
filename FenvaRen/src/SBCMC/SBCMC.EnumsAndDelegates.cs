/*
 * Declares COM-visible enums for full PKI output format (binary or Base64) and tagged request
 * kind, plus a per-signature callback whose ref Continue flows back to the caller.
 */
using System.Runtime.InteropServices;


namespace SBCMC {
	[ComVisible(true)]
	#region TSBFullPKIFormat

	public enum TSBFullPKIFormat : int {
		fpfBinary = 0,
		fpfBase64 = 1,
	}
	#endregion

	[ComVisible(true)]
	#region TSBFullPKISignatureEvent

	public delegate void TSBFullPKISignatureEvent(object Sender, SBCMS.TElCMSSignature Signature, ref bool Continue);
	#endregion

	[ComVisible(true)]
	#region TSBTaggedRequestType

	public enum TSBTaggedRequestType : int {
		trtUnknown = 0,
		trtPKCS10 = 1,
		trtCRMF = 2,
		trtExternal = 3,
	}
	#endregion

}
