/*
 * Holds the validator's error codes, a process-wide certificate cache and string helpers for log
 * text. GetCertificateCache creates the shared TElCacheCertStorage on first use under the SBUtils
 * global lock and returns that same instance afterwards. The other methods turn dates, booleans,
 * certificates and cross-certification strategies into display strings.
 */
using System;
using SBX509;
using SBUtils;
using SBStrUtils;

namespace SBCertValidator
{
	using SBCRL;
	using SBUtils;
	using SBX509;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	public static class __Global
	{
		/// <summary>
		/// Each code is its group's base plus a small index, e.g. the CRL revoked code 1005 is 1000
		/// + 5 and the OCSP one 2005 is 2000 + 5.
		/// </summary>
		public const int SB_VALIDATOR_CRL_ERROR_BASE = 1000;
		public const int SB_VALIDATOR_OCSP_ERROR_BASE = 2000;

		public const int SB_VALIDATOR_CRL_ERROR_VALIDATION_FAILED = 1001;
		public const int SB_VALIDATOR_CRL_ERROR_NO_RETRIEVER = 1002;
		public const int SB_VALIDATOR_CRL_ERROR_RETRIEVER_FAILED = 1003;
		public const int SB_VALIDATOR_CRL_ERROR_NO_CRLS_RETRIEVED = 1004;
		public const int SB_VALIDATOR_CRL_ERROR_CERT_REVOKED = 1005;

		public const int SB_VALIDATOR_OCSP_ERROR_VALIDATION_FAILED = 2001;
		public const int SB_VALIDATOR_OCSP_ERROR_NO_CLIENT = 2002;
		public const int SB_VALIDATOR_OCSP_ERROR_CLIENT_FAILED = 2003;
		public const int SB_VALIDATOR_OCSP_ERROR_INVALID_RESPONSE = 2004;
		public const int SB_VALIDATOR_OCSP_ERROR_CERT_REVOKED = 2005;
		
		internal static TElCacheCertStorage G_CertCache = null;

		public static TElCacheCertStorage GetCertificateCache()
		{
			// The unlocked check skips the lock once the cache exists; the second check inside the
			// lock stops two threads that both saw null from creating two caches.
			if (G_CertCache == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				if (G_CertCache == null)
				{
					G_CertCache = new TElCacheCertStorage();
					SBUtils.__Global.RegisterGlobalObject(G_CertCache);
				}
				SBUtils.__Global.ReleaseGlobalLock();
			}
			return G_CertCache;
		}

		/// <summary>
		///  convert datetime to string
		/// </summary>
		internal static string DateTimeToStr(DateTime D)
		{
			return D.ToLongTimeString();
		}

		internal static string BoolToStr(bool B, bool Dummy)
		{
			return B.ToString();
		}
		internal static string GetCertIdentifierForLogger(TElX509Certificate Cert)
		{
			string result;
			// Gives the subject DN, then the SHA-1 digest passed through BeautifyBinaryString with
			// ':' as separator; a null certificate yields "<NULL>" rather than throwing.
			if (Cert != null)
				result = Cert.SubjectRDN.SaveToDNString() + ", " + 
				"hash: " + SBUtils.__Global.BeautifyBinaryString(SBUtils.__Global.BinaryToString(SBUtils.__Global.DigestToByteArray160(Cert.GetHashSHA1())), ':');
			else
				result = "<NULL>";
			return result;
		}
		
		internal static string CrossCertificationValidationStrategyToStr(TSBX509CrossCertificationValidationStrategy Strategy)
		{
			switch (Strategy)
			{
				case TSBX509CrossCertificationValidationStrategy.csvsOptimistic:
					return "Optimistic";
				case TSBX509CrossCertificationValidationStrategy.csvsPessimistic:
					return "Pessimistic";
				case TSBX509CrossCertificationValidationStrategy.csvsSmart:
					return "Smart";
				case TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification:
					return "No Cross Certification";
				// Any value outside the four named strategies maps to "Unknown".
				default:
					return "Unknown";
			}
		}
	}
}
