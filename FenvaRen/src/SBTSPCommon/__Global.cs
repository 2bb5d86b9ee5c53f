/*
 * Collects the TSP error codes, failure-info constants, two OID constants and one message string
 * used by the timestamp classes.
 */
using System.Runtime.InteropServices;
using System;
using SBUtils;
using SBConstants;
using SBRandom;
using SBX509;
using SBASN1Tree;
using SBX509Ext;
namespace SBTSPCommon
{
[ComVisible(true)]
public class __Global
{
    /// <summary>
    /// Each error code is ERROR_FACILITY_TSP plus a small number. The protocol-error codes also
    /// carry ERROR_TSP_PROTOCOL_ERROR_FLAG: for example, 0x14000 | 0x800 | 0x5 = 0x14805, which is
    /// SB_TSP_ERROR_WRONG_DATA. Codes 0x14001 to 0x14005 do not have the flag.
    /// </summary>
    public const Int32 ERROR_FACILITY_TSP = 0x14000;
    public const Int32 ERROR_TSP_PROTOCOL_ERROR_FLAG = 0x00000800;
    public const Int32 SB_TSP_ERROR_ABORTED = 0x14801;
    public const Int32 SB_TSP_ERROR_NO_REPLY = 0x14802;
    public const Int32 SB_TSP_ERROR_NO_PARAMETERS = 0x14803;
    public const Int32 SB_TSP_ERROR_NO_CERTIFICATES = 0x14804;
    public const Int32 SB_TSP_ERROR_WRONG_DATA = 0x14805;
    public const Int32 SB_TSP_ERROR_WRONG_IMPRINT = 0x14806;
    public const Int32 SB_TSP_ERROR_WRONG_NONCE = 0x14807;
    public const Int32 SB_TSP_ERROR_UNEXPECTED_CERTIFICATES = 0x14808;
    public const Int32 SB_TSP_ERROR_UNRECOGNIZED_FORMAT = 0x14001;
    public const Int32 SB_TSP_ERROR_DATA_TOO_LONG = 0x14002;
    public const Int32 SB_TSP_ERROR_UNSUPPORTED_REPLY = 0x14003;
    public const Int32 SB_TSP_ERROR_GENERAL_ERROR = 0x14004;
    public const Int32 SB_TSP_ERROR_REQUEST_REJECTED = 0x14005;
    public static readonly TByteArrayConst SB_TSP_OID_AUTHENTICODE_TIMESTAMP = new TByteArrayConst();
    public static readonly TByteArrayConst SB_TSP_OID_PKCS7_DATA = new TByteArrayConst();
    /// <summary>
    /// These values are not contiguous, so use the named constants rather than treating them as a
    /// dense range.
    /// </summary>
    public const Int16 tfiBadAlg = 0;
    public const Int16 tfiBadRequest = 2;
    public const Int16 tfiBadDataFormat = 5;
    public const Int16 tfiTimeNotAvailable = 14;
    public const Int16 tfiUnacceptedPolicy = 15;
    public const Int16 tfiUnacceptedExtension = 16;
    public const Int16 tfiAddInfoNotAvailable = 17;
    public const Int16 tfiSystemFailure = 25;
	/// <summary>
	/// This is the message TElTSPInfo.Assign passes to EConvertError when Source is null.
	/// </summary>
	internal const string SInvalidObjectType = "Invalid object type";

    public __Global()
    {
    }
}
}
