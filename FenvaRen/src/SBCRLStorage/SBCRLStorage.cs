/*
 * Keeps one shared TElCRLManager alive by reference count. CRLManagerAddRef creates it on first
 * use and increments the count, and CRLManagerRelease decrements the count and frees the manager
 * when it reaches zero, so every AddRef needs a matching Release. The short constants are bit-flag
 * values.
 */
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBX509;
using SBPKCS12;
using SBCustomCertStorage;
using SBRSA;
using SBECDSA;
using SBMath;
using SBDSA;
using SBMD;
using SBSHA;
using SBUtils;
using SBTypes;
using SBConstants;
using SBCRL;
using SBCryptoProv;
using SBASN1;
using SBASN1Tree;
using SBRandom;
using SBBlowfish;
using SBPEM;
using SBStrUtils;
using SBPublicKeyCrypto;
using SBPKCS7;
using SBPKCS10;
using SBCryptoProvUtils;
using SBOCSPCommon;
using SBCMS;
using SBOCSPClient;

namespace SBCRLStorage
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		
		/// <summary>
		/// The clc values are distinct single bits (1, 2, 4 up to 32), so several fit in one value;
		/// for example, 1 | 4 = 5 sets both the issuer and number bits.
		/// </summary>
		public const short clcIssuer = (short)(1);
		
		public const short clcDistributionPoint = (short)(2);
		
		public const short clcNumber = (short)(4);
		
		public const short clcReason = (short)(8);
		
		public const short clcAuthorityKeyIdentifier = (short)(16);
		
		public const short clcBaseCRLNumber = (short)(32);
		
		public const short cloExactMatch = (short)(1);
		
		public const short cloMatchAll = (short)(2);
#region CRLManager routines
		
        internal static TElCRLManager CRLManager = null;
		
        internal static int CRLManagerUseCount = 0;
		
		private static readonly object CRLManagerUseLock = new object();
		
		public static TElCRLManager CRLManagerAddRef()
		{
		    // The null check, the creation and the count increment all run under
		    // CRLManagerUseLock, so concurrent first callers share one instance.
		    lock (CRLManagerUseLock)
		    {
		    if (CRLManager == null)
		    {
		        InitializeCRLManager();
		    }
		    CRLManagerUseCount++;
			return CRLManager;
		    }
		}
		
		public static void CRLManagerRelease()
		{
		    lock (CRLManagerUseLock)
		    {
            CRLManagerUseCount--;
		    if (CRLManagerUseCount == 0)
            {				
				// FreeAndNil takes an object by ref, so the field goes through a local and
				// whatever it leaves is written back; when that is null, a later AddRef builds a
				// new manager.
				object VRelA = CRLManager;
				SBUtils.__Global.FreeAndNil(ref VRelA);
				CRLManager = (TElCRLManager)VRelA;
			}
		    }
        }

        internal static void InitializeCRLManager()
        {
            SBUtils.__Global.AcquireGlobalLock();
            try
            {
                if (CRLManager == null)
                {
                    CRLManager = new TElCRLManager();
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseGlobalLock();
            }
        }
#endregion
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}
}
