using System.Security.Cryptography;
using SBASN1Tree;
using SBRSA;
using SBUtils;
using SBConstants;
using SBX509;
using SBX509Ext;
using SBPublicKeyCrypto;
using System.Runtime.InteropServices;
using SBECDSA;


namespace SBCRL {
	// icNone is 0, so an entry with no instruction reads as unspecified.
	[ComVisible(true)]
	#region TElInstructionCode

	public enum TElInstructionCode : int {
		/// <summary>
		/// Unspecified instruction
		/// </summary>
		icNone = 0,
		/// <summary>
		/// Call certificate issuer in order to get a new certificate
		/// </summary>
		icCallIssuer = 1,
		/// <summary>
		/// Reject the certificate associated with the CRL entry
		/// </summary>
		icReject = 2,
	}
	#endregion

	// cofmPreferRaw is reserved and selects no distinct behaviour.
	[ComVisible(true)]
	#region TSBCRLObjectFactoryMode

	public enum TSBCRLObjectFactoryMode : int {
		/// <summary>
		/// ASN.1-based CRL objects should be used
		/// </summary>
		cofmDefault = 0,
		/// <summary>
		/// Reserved for future use
		/// </summary>
		cofmPreferRaw = 1,
		/// <summary>
		/// X.509-based CRL objects should be used
		/// </summary>
		cofmPreferStandard = 2,
	}
	#endregion

}
