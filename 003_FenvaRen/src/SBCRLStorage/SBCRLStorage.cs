using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBX509;
using SBPKCS12;
using SBAlgorithm;
using SBCustomCertStorage;
using SBRSA;
using SBECDSA;
using SBECNR;
using SBMath;
using SBDSA;
using SBMD;
using SBSHA;
using SBUtils;
using SBTypes;
using SBConstants;
using SBCRL;
using SBCertificateProxy;
using SBPointCurveUtils;
using SBCertificateUtils;
using SBCryptoProv;
using SBASN1;
using SBASN1Tree;
using SBRandom;
using SBBlowfish;
using SBPEM;
using SBSwapFunctions;
using SBStrUtils;
using SBCertKeyUtils;
using SBRijndael;
using SBSimpleSymmetricCrypto;
using SBCertChain;
using SBCryptoProvHelper;
using SBKeyStorage;
using SBPublicKeyCrypto;
using SBLDAP;
using SBPrivateStorage;
using SBSKID;
using SBHPKPToken;
using SBPKCS11;
using SBPKCS7;
using SBPKCS10;
using SBPKCS11Lib;
using SBCryptoProvUtils;
using SBMACUtils;
using SBCMSCustomHelpers;
using SBCustomCertStorageUtils;
using SBPublicKeyUtils;
using SBPrivateKeyUtils;
using SBCryptoTools;
using SBRSAKeyUtils;
using SBDSAKeyUtils;
using SBECCKeyUtils;
using SBWideStrUtils;
using SBMSK;
using SBCMSStructures;
using SBPKCS10Utils;
using SBOCSPCommon;
using SBCMS;
using SBPFXCrypt;
using SBLDAPUtils;
using SBPKCS7Crypt;
using SBX501Attr;
using SBPKCS12Crypt;
using SBCAPI;
using SBOCSP;
using SBOCSPClient;
using SBPDFCore;
using SBPDF;
using SBPGPKeys;
using SBPGPData;
using SBOpenPGP;
using SBPGPCrypt;
using SBGSSAPICRAM;
using SBGSSAPIMLSD;
using SBHTTPConnection;
using SBCMP;
using SBCRMF;
using SBX509LDAPCertStorage;
using SBX509PFXCertStorage;
using SBX509PEMCertStorage;
using SBX509PEMCertStorageAdapter;
using SBX509LDAPCertStorageAdapter;
using SBX509PFXCertStorageAdapter;

namespace SBCRLStorage
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		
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
		
		public static TElCRLManager CRLManagerAddRef()
		{
		    if (CRLManager == null)
		    {
		        InitializeCRLManager();
		    }
		    CRLManagerUseCount++;
			return CRLManager;
		}
		
		public static void CRLManagerRelease()
		{
            CRLManagerUseCount--;
		    if (CRLManagerUseCount == 0)
            {				
				object VRelA = CRLManager;
				SBUtils.__Global.FreeAndNil(ref VRelA);
				CRLManager = (TElCRLManager)VRelA;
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
