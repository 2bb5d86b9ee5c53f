// Replacement for the missing parts of the crypto library's SBX509Ext unit: the unit's constants (extension OIDs as
// the standards' DER content bytes, PEM armour lines) and functions, the flag sets the extension classes test
// (values from the library's own reader and writer: TElExtensionWriter.WriteExtensions' bits, the reason bits
// 0x77F that TElDistributionPoint starts with, the Netscape bit mapping of TElNetscapeCertTypeExtension.SetValue),
// and the small name classes TElGeneralName holds.
using System;
using System.Net;
using SBConstants;
using SBUtils;

namespace SBX509Ext
{
	public partial class __Global
	{
		public static readonly TByteArrayConst SB_CERT_OID_SUBJECT_DIRECTORY_ATTRIBUTES = new byte[] { 0x55, 0x1D, 0x09 }; // 2.5.29.9
		public static readonly TByteArrayConst SB_CERT_OID_SUBJECT_KEY_IDENTIFIER = new byte[] { 0x55, 0x1D, 0x0E }; // 2.5.29.14
		public static readonly TByteArrayConst SB_CERT_OID_KEY_USAGE = new byte[] { 0x55, 0x1D, 0x0F }; // 2.5.29.15
		public static readonly TByteArrayConst SB_CERT_OID_PRIVATE_KEY_USAGE_PERIOD = new byte[] { 0x55, 0x1D, 0x10 }; // 2.5.29.16
		public static readonly TByteArrayConst SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME = new byte[] { 0x55, 0x1D, 0x11 }; // 2.5.29.17
		public static readonly TByteArrayConst SB_CERT_OID_ISSUER_ALTERNATIVE_NAME = new byte[] { 0x55, 0x1D, 0x12 }; // 2.5.29.18
		public static readonly TByteArrayConst SB_CERT_OID_BASIC_CONSTRAINTS = new byte[] { 0x55, 0x1D, 0x13 }; // 2.5.29.19
		public static readonly TByteArrayConst SB_CERT_OID_NAME_CONSTRAINTS = new byte[] { 0x55, 0x1D, 0x1E }; // 2.5.29.30
		public static readonly TByteArrayConst SB_CERT_OID_CRL_DISTRIBUTION_POINTS = new byte[] { 0x55, 0x1D, 0x1F }; // 2.5.29.31
		public static readonly TByteArrayConst SB_CERT_OID_CERTIFICATE_POLICIES = new byte[] { 0x55, 0x1D, 0x20 }; // 2.5.29.32
		public static readonly TByteArrayConst SB_CERT_OID_POLICY_MAPPINGS = new byte[] { 0x55, 0x1D, 0x21 }; // 2.5.29.33
		public static readonly TByteArrayConst SB_CERT_OID_AUTHORITY_KEY_IDENTIFIER = new byte[] { 0x55, 0x1D, 0x23 }; // 2.5.29.35
		public static readonly TByteArrayConst SB_CERT_OID_POLICY_CONSTRAINTS = new byte[] { 0x55, 0x1D, 0x24 }; // 2.5.29.36
		public static readonly TByteArrayConst SB_CERT_OID_EXTENDED_KEY_USAGE = new byte[] { 0x55, 0x1D, 0x25 }; // 2.5.29.37
		public static readonly TByteArrayConst SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS = new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x01, 0x01 }; // 1.3.6.1.5.5.7.1.1
		public static readonly TByteArrayConst SB_CERT_OID_OCSP_NO_CHECK = new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x01, 0x05 }; // 1.3.6.1.5.5.7.48.1.5
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_CERT_TYPE = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x01 }; // 2.16.840.1.113730.1.1
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_BASE_URL = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x02 }; // 2.16.840.1.113730.1.2
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_REVOKE_URL = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x03 }; // 2.16.840.1.113730.1.3
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_CA_REVOKE_URL = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x04 }; // 2.16.840.1.113730.1.4
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_RENEWAL_URL = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x07 }; // 2.16.840.1.113730.1.7
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_CA_POLICY = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x08 }; // 2.16.840.1.113730.1.8
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_SERVER_NAME = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x0C }; // 2.16.840.1.113730.1.12
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_COMMENT = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x0D }; // 2.16.840.1.113730.1.13

		public static readonly TByteArrayConst PEM_CERTIFICATE_BEGIN_LINE = "-----BEGIN CERTIFICATE-----";
		public static readonly TByteArrayConst PEM_CERTIFICATE_END_LINE = "-----END CERTIFICATE-----";
		public static readonly TByteArrayConst PEM_CERTIFICATEX509_BEGIN_LINE = "-----BEGIN X509 CERTIFICATE-----";
		public static readonly TByteArrayConst PEM_CERTIFICATEX509_END_LINE = "-----END X509 CERTIFICATE-----";
		public static readonly TByteArrayConst PEM_RSA_PRIVATE_KEY_BEGIN_LINE = "-----BEGIN RSA PRIVATE KEY-----";
		public static readonly TByteArrayConst PEM_RSA_PRIVATE_KEY_END_LINE = "-----END RSA PRIVATE KEY-----";
		public static readonly TByteArrayConst PEM_DSA_PRIVATE_KEY_BEGIN_LINE = "-----BEGIN DSA PRIVATE KEY-----";
		public static readonly TByteArrayConst PEM_DSA_PRIVATE_KEY_END_LINE = "-----END DSA PRIVATE KEY-----";
		public static readonly TByteArrayConst PEM_DH_PRIVATE_KEY_BEGIN_LINE = "-----BEGIN DH PRIVATE KEY-----";
		public static readonly TByteArrayConst PEM_DH_PRIVATE_KEY_END_LINE = "-----END DH PRIVATE KEY-----";
		public static readonly TByteArrayConst PEM_EC_PRIVATE_KEY_BEGIN_LINE = "-----BEGIN EC PRIVATE KEY-----";
		public static readonly TByteArrayConst PEM_EC_PRIVATE_KEY_END_LINE = "-----END EC PRIVATE KEY-----";
		public static readonly TByteArrayConst PEM_PRIVATE_KEY_BEGIN_LINE = "-----BEGIN PRIVATE KEY-----";
		public static readonly TByteArrayConst PEM_PRIVATE_KEY_END_LINE = "-----END PRIVATE KEY-----";

		/// <summary>
		/// Text form of an iPAddress general name: 4 or 16 octets give the address, 8 or 32 octets (a name
		/// constraint) give "address/mask". Other lengths give an empty string.
		/// </summary>
		public static string OctetsToIPAddress(byte[] Octets)
		{
			int Len = (Octets != null) ? Octets.Length : 0;
			if ((Len == 4) || (Len == 16))
				return new IPAddress(Octets).ToString();
			if ((Len == 8) || (Len == 32))
				return OctetsToIPAddress(SBUtils.__Global.CloneArray(Octets, 0, Len >> 1)) + "/" + OctetsToIPAddress(SBUtils.__Global.CloneArray(Octets, Len >> 1, Len >> 1));
			return "";
		}

		/// <summary>
		/// The octets of an address, or of "address/mask"; text that is no address gives an empty array.
		/// </summary>
		public static byte[] IPAddressToOctets(string IPAddress)
		{
			if (IPAddress == null)
				return SBUtils.__Global.EmptyArray();
			int Slash = IPAddress.IndexOf('/');
			if (Slash >= 0)
			{
				byte[] Addr = IPAddressToOctets(IPAddress.Substring(0, Slash));
				byte[] Mask = IPAddressToOctets(IPAddress.Substring(Slash + 1));
				if ((Addr.Length == 0) || (Addr.Length != Mask.Length))
					return SBUtils.__Global.EmptyArray();
				return SBUtils.__Global.SBConcatArrays(Addr, Mask);
			}
			System.Net.IPAddress Parsed;
			if (System.Net.IPAddress.TryParse(IPAddress.Trim(), out Parsed))
				return Parsed.GetAddressBytes();
			return SBUtils.__Global.EmptyArray();
		}
	}

	/// <summary>The certificate errors the X.509 units raise; a kind of SBUtils.EElCertificateError.</summary>
	public class EElCertificateError : SBUtils.EElCertificateError
	{
		public EElCertificateError(string AMessage) : base(AMessage)
		{
		}

		public EElCertificateError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElCertificateError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
	}

	/// <summary>Bits of TElCertificateExtensions.Included, one per extension (the order TElExtensionWriter writes them in).</summary>
	public static class TSBExtensionTypes
	{
		public const int etAuthorityKeyIdentifier = 1;
		public const int etSubjectKeyIdentifier = 2;
		public const int etKeyUsage = 4;
		public const int etPrivateKeyUsagePeriod = 8;
		public const int etCertificatePolicies = 16;
		public const int etPolicyMappings = 32;
		public const int etSubjectAlternativeName = 64;
		public const int etIssuerAlternativeName = 128;
		public const int etBasicConstraints = 256;
		public const int etNameConstraints = 512;
		public const int etPolicyConstraints = 1024;
		public const int etExtendedKeyUsage = 2048;
		public const int etCRLDistributionPoints = 4096;
		public const int etAuthorityInformationAccess = 8192;
		public const int etNetscapeCertType = 16384;
		public const int etNetscapeBaseURL = 32768;
		public const int etNetscapeRevokeURL = 65536;
		public const int etNetscapeCARevokeURL = 131072;
		public const int etNetscapeRenewalURL = 262144;
		public const int etNetscapeCAPolicy = 524288;
		public const int etNetscapeServerName = 1048576;
		public const int etNetscapeComment = 2097152;
		public const int etCommonName = 4194304;
		public const int etSubjectDirectoryAttributes = 8388608;
		public const int etOCSPNoCheck = 16777216;
	}

	/// <summary>The same bits under the names TElX509CertificateEx uses.</summary>
	public static class TSBExtension
	{
		public const int None = 0;
		public const int AuthorityKeyIdentifier = TSBExtensionTypes.etAuthorityKeyIdentifier;
		public const int SubjectKeyIdentifier = TSBExtensionTypes.etSubjectKeyIdentifier;
	}

	/// <summary>Bits of TElDistributionPoint.ReasonFlags (0x77F, every reason but the unused bit 7, is the default).</summary>
	public static class TElReasonFlags
	{
		public const int rfUnspecified = 1;
		public const int rfKeyCompromise = 2;
		public const int rfCACompromise = 4;
		public const int rfAffiliationChanged = 8;
		public const int rfSuperseded = 16;
		public const int rfCeaseOfOperation = 32;
		public const int rfCertificateHold = 64;
		public const int rfObsolete1 = 128;
		public const int rfRemoveFromCRL = 256;
		public const int rfPrivilegeWithdrawn = 512;
		public const int rfAACompromise = 1024;
	}

	/// <summary>The reason bits under the names TElX509CertificateEx uses.</summary>
	public static class TSBReasons
	{
		public const int Unspecified = TElReasonFlags.rfUnspecified;
		public const int KeyCompromise = TElReasonFlags.rfKeyCompromise;
		public const int CaCompromise = TElReasonFlags.rfCACompromise;
		public const int AffiliationChanged = TElReasonFlags.rfAffiliationChanged;
		public const int Superseded = TElReasonFlags.rfSuperseded;
		public const int CessationOfOperation = TElReasonFlags.rfCeaseOfOperation;
		public const int WithdrawnFromCRL = TElReasonFlags.rfRemoveFromCRL;
		public const int PrivilegeWithdrawn = TElReasonFlags.rfPrivilegeWithdrawn;
		public const int AACompromise = TElReasonFlags.rfAACompromise;
	}

	/// <summary>Bits of TElDistributionPoint.Included (0x7, all three parts, is the default).</summary>
	public static class TElDistributionPointIncluded
	{
		public const short diPointName = 1;
		public const short diReasons = 2;
		public const short diCRLIssuer = 4;
	}

	/// <summary>The same bits under the names TElX509CertificateEx uses.</summary>
	public static class TSBDistributionPoint
	{
		public const short Name = TElDistributionPointIncluded.diPointName;
		public const short ReasonFlags = TElDistributionPointIncluded.diReasons;
		public const short CRLIssuer = TElDistributionPointIncluded.diCRLIssuer;
	}

	/// <summary>Bits of TElNetscapeCertTypeExtension.CertType, as its SetValue maps the extension's bit string.</summary>
	internal static partial class TElNetscapeCertType
	{
		public const int NT_SSL_CLIENT = 1;
		public const int NT_SSL_SERVER = 2;
		public const int NT_SMIME = 4;
		public const int NT_OBJSIGN = 8;
		public const int NT_ANY = 16;
		public const int NT_SSL_CA = 32;
		public const int NT_SMIME_CA = 64;
	}

	/// <summary>An ediPartyName general name.</summary>
	public class TElEDIPartyName : TSBDisposableBase
	{
		protected internal string FNameAssigner = "";
		protected internal string FPartyName = "";

		public string NameAssigner
		{
			get { return FNameAssigner; }
			set { FNameAssigner = value; }
		}

		public string PartyName
		{
			get { return FPartyName; }
			set { FPartyName = value; }
		}
	}

	/// <summary>An otherName general name: its type OID and its encoded value.</summary>
	public class TElOtherName : TSBDisposableBase
	{
		protected internal byte[] FOID;
		protected internal byte[] FValue;

		public byte[] OID
		{
			get { return SBUtils.__Global.CloneArray(FOID); }
			set { FOID = SBUtils.__Global.CloneArray(value); }
		}

		public byte[] Value
		{
			get { return SBUtils.__Global.CloneArray(FValue); }
			set { FValue = SBUtils.__Global.CloneArray(value); }
		}
	}

	/// <summary>A permanent identifier (RFC 4043) other name: the identifier and its assigner.</summary>
	public class TElPermanentIdentifier : TSBDisposableBase
	{
		protected internal byte[] FPermanentIdentifier;
		protected internal byte[] FAssigner;

		public byte[] PermanentIdentifier
		{
			get { return FPermanentIdentifier; }
			set { FPermanentIdentifier = SBUtils.__Global.CloneArray(value); }
		}

		public byte[] Assigner
		{
			get { return FAssigner; }
			set { FAssigner = SBUtils.__Global.CloneArray(value); }
		}
	}
}
