/*
 * Holds message strings for the DC request code and hands out one default
 * TElDCDefaultRequestFactory, created lazily by DefaultDCRequestFactory and kept in
 * G_DefaultDCRequestFactory.
 */
using SBASN1;
using SBUtils;
using SBConstants;
using System.Runtime.InteropServices;

namespace SBDCDef
{
	using SBUtils;
	using SBConstants;
	using SBASN1;
	using SBMath;
	using System.Runtime.InteropServices;	
	using System.Web;

	[ComVisible(true)]
	public static class __Global
	{
		internal const string SUnsupportedAuthRecVersion = "Unsupported AuthRec version"; 
		internal const string SRequestUnauthenticated = "Request unauthenticated";
		internal const string SBadAsyncState = "Bad or unsupported async state";

		public static TElDCDefaultRequestFactory DefaultDCRequestFactory()
		{
			// The first call creates the factory; later calls return that same object until the
			// field is set back to null.
			if (G_DefaultDCRequestFactory == null)
				G_DefaultDCRequestFactory = new TElDCDefaultRequestFactory();
			return G_DefaultDCRequestFactory;
		}
		internal static TElDCDefaultRequestFactory G_DefaultDCRequestFactory = null;
	}
}
