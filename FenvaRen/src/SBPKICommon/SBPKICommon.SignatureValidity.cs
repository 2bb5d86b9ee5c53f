/*
 * Declares two COM-visible result enums for CMS signature checks: an advanced one with many
 * specific failure reasons and a basic one with four outcomes.
 */
using System.Runtime.InteropServices;

namespace SBPKICommon
{
	[ComVisible(true)]
	public enum TSBCMSAdvancedSignatureValidity : int
	{
		/// <summary>
		/// casvValid and csvValid are both 0, so a default-initialized result of either enum reads
		/// as valid.
		/// </summary>
		casvValid = 0,
		casvSignatureCorrupted = 1,
		casvSignerNotFound = 2,
		casvIncompleteChain = 3,
		casvBadCountersignature = 4,
		casvBadTimestamp = 5,
		casvCertificateExpired = 6,
		casvCertificateRevoked = 7,
		casvCertificateCorrupted = 8,
		casvUntrustedCA = 9,
		casvRevInfoNotFound = 10,
		casvTimestampInfoNotFound = 11,
		casvFailure = 12,
		casvCertificateMalformed = 13,
		casvUnknown = 14,
		/// <summary>
		/// casvChainValidationFailed comes after casvUnknown, at 15, so casvUnknown is not the
		/// highest value.
		/// </summary>
		casvChainValidationFailed = 15
	}

	[ComVisible(true)]
	public enum TSBCMSSignatureValidity : int
	{
		csvValid = 0,
		csvInvalid = 1,
		csvSignerNotFound = 2,
		csvGeneralFailure = 3
	}
}
