/*
 * Extends the custom GSS context with SSPI credential and context handles and a long expiry value.
 */
using System.Runtime.InteropServices;

using SBGSSAPI;
using SBSSPI;
using SBUtils;


namespace SBGSSWinAuth
{
	[ComVisible(true)]
	public class TElGSSWinContext: SBGSSAPI.TElGSSCustomContext
	{
		public SBSSPI.SecurityHandle CredHandle;
		public SBSSPI.SecurityHandle Context;
		public long Expiry;
    
	}


}
