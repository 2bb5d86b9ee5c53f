/*
 * Declares a COM-visible class Unit that derives from SBUtils.__Global and adds no members.
 */
using System.Runtime.InteropServices;
























using SBSharedResource;

using SBPKCS8;


using SBUtils;

using System.Security.Cryptography.X509Certificates;


#pragma warning disable 1591

namespace SBCryptoProvUtils
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : SBUtils.__Global
	{
	}
}
