// Replacement for the lost parts of the crypto library's SBCustomCertStorage unit: the issuer test, the certificate list the
// storages share, the JKS callback types, and the lookup bits TElCustomCertStorage.BuildChain names (criteria
// and option bits as TElCertificateLookup tests them: criterion 1 issuer, 2 subject; option 1 exact match,
// 2 match all, 4 RDNs as strings).
using SBUtils;
using SBX509;

namespace SBCustomCertStorage
{
	public partial class __Global
	{
		/// <summary>
		/// Whether Issuer's subject is the name Subject gives as its issuer; Strict asks for the exact RDN
		/// comparison, otherwise the non-strict one.
		/// </summary>
		public static bool IsIssuerCertificate(TElX509Certificate Subject, TElX509Certificate Issuer, bool Strict)
		{
			if (Strict)
				return SBRDN.__Global.CompareRDN(Issuer.SubjectRDN, Subject.IssuerRDN);
			return SBRDN.__Global.NonstrictCompareRDN(Issuer.SubjectRDN, Subject.IssuerRDN);
		}
	}

	public delegate bool TElJKSPasswordEvent(string Alias, ref string Password);

	public delegate bool TElJKSAliasNeededEvent(TElX509Certificate Cert, ref string Alias);

	public abstract partial class TElCustomCertStorage
	{
		protected internal TSBDisposableObjectList FCertificateList;
	}

	internal static partial class TSBLookupCriteria
	{
		public const int lcIssuer = 1;
		public const int lcSubject = 2;
	}

	internal static partial class TSBLookupOptions
	{
		public const short loExactMatch = 1;
		public const short loMatchAll = 2;
		public const short loCompareRDNAsStrings = 4;
		public const short loSearchCA = 8;
		public const short loNoLinkSearch = 16;
	}
}
