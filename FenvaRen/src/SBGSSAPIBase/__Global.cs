/*
 * Defines GSS-API request flags, endpoint, address family and status constants, along with masks
 * that split a 32-bit major status into calling-error, routine-error and supplementary fields. Two
 * helpers strip or add the tag byte 6 and a single length byte around a mechanism OID.
 */
using SBUtils;
using System.Runtime.InteropServices;

namespace SBGSSAPIBase
{
	using SBUtils;
	using SBConstants;

	[ComVisible(true)]
	public static class __Global
	{
		// GSS base constants
		public const int GSS_C_DELEG_FLAG = 1;
		/// <summary>
		/// Flags are distinct powers of two, so a request is their bitwise OR, e.g. mutual plus
		/// integrity is 2 | 32 = 34.
		/// </summary>
		public const int GSS_C_MUTUAL_FLAG = 2;
		public const int GSS_C_REPLAY_FLAG = 4;
		public const int GSS_C_SEQUENCE_FLAG = 8;
		public const int GSS_C_CONF_FLAG = 16;
		public const int GSS_C_INTEG_FLAG = 32;
		public const int GSS_C_ANON_FLAG = 64;
		public const int GSS_C_PROT_READY_FLAG = 128;
		public const int GSS_C_TRANS_FLAG = 256;

		/* GSS endpoint methods */
		public const int GSS_C_BOTH = 0;
		public const int GSS_C_INITIATE = 1;
		public const int GSS_C_ACCEPT = 2;

		/* GSS status type values */ 
		public const int GSS_C_GSS_CODE = 1;
		public const int GSS_C_MECH_CODE = 2;

		/* Various Null values */ 
		public const int GSS_C_QOP_DEFAULT = 0;
		/// <summary>
		/// Declared uint because 0xffffffff does not fit in int.
		/// </summary>
		public const uint GSS_C_INDEFINITE = 0xffffffffu;

		/* Address Families */
		public const int GSS_C_AF_UNSPEC = 0;
		public const int GSS_C_AF_LOCAL = 1;
		public const int GSS_C_AF_INET = 2;
		public const int GSS_C_AF_IMPLINK = 3;
		public const int GSS_C_AF_PUP = 4;
		public const int GSS_C_AF_CHAOS = 5;
		public const int GSS_C_AF_NS = 6;
		public const int GSS_C_AF_NBS = 7;
		public const int GSS_C_AF_ECMA = 8;
		public const int GSS_C_AF_DATAKIT = 9;
		public const int GSS_C_AF_CCITT = 10;
		public const int GSS_C_AF_SNA = 11;
		public const int GSS_C_AF_DECnet = 12;
		public const int GSS_C_AF_DLI = 13;
		public const int GSS_C_AF_LAT = 14;
		public const int GSS_C_AF_HYLINK = 15;
		public const int GSS_C_AF_APPLETALK = 16;
		public const int GSS_C_AF_BSC = 17;
		public const int GSS_C_AF_DSS = 18;
		public const int GSS_C_AF_OSI = 19;
		/// <summary>
		/// 19 is followed directly by 21; no constant here has the value 20.
		/// </summary>
		public const int GSS_C_AF_X25 = 21;
		public const int GSS_C_AF_NULLADDR = 255;

		/// <summary>
		/// Calling errors occupy bits 24 to 31, routine errors 16 to 23 and supplementary info 0 to
		/// 15 of the major status.
		/// </summary>
		public const int GSS_C_CALLING_ERROR_OFFSET = 24;
		public const int GSS_C_ROUTINE_ERROR_OFFSET = 16;
		public const int GSS_C_SUPPLEMENTARY_OFFSET = 0;

		public const uint GSS_C_CALLING_ERROR_MASK = 0xffu;
		public const uint GSS_C_ROUTINE_ERROR_MASK = 0xffu;
		public const uint GSS_C_SUPPLEMENTARY_MASK = 0xffffu;


		// Macros
		public static uint GSS_CALLING_ERROR(uint x)
		{
			// Each macro masks its field in place without shifting it down, so results compare
			// directly with the GSS_S_* constants; e.g. for 0x00090001, GSS_ROUTINE_ERROR gives
			// 0x00090000, equal to GSS_S_DEFECTIVE_TOKEN, and GSS_SUPPLEMENTARY_INFO gives 1,
			// GSS_S_CONTINUE_NEEDED.
			return (((x) & (GSS_C_CALLING_ERROR_MASK << GSS_C_CALLING_ERROR_OFFSET)));
		}

		public static uint GSS_ROUTINE_ERROR(uint x)
		{
			return (((x) & (GSS_C_ROUTINE_ERROR_MASK << GSS_C_ROUTINE_ERROR_OFFSET)));
		}

		public static uint GSS_SUPPLEMENTARY_INFO(uint x)
		{
			return (((x) & (GSS_C_SUPPLEMENTARY_MASK << GSS_C_SUPPLEMENTARY_OFFSET)));
		}

		public static uint GSS_ERROR(uint x)
		{
			// The combined mask is 0xFFFF0000: a nonzero result means a calling or routine error,
			// while supplementary bits alone, such as GSS_S_CONTINUE_NEEDED, give 0.
			return (((x) & ((GSS_C_CALLING_ERROR_MASK << GSS_C_CALLING_ERROR_OFFSET)
				| (GSS_C_ROUTINE_ERROR_MASK << GSS_C_ROUTINE_ERROR_OFFSET))));
		}

		public const uint GSS_S_COMPLETE                = 0x00000000;

		/*
		 * Routine errors:
		 */
		public const uint GSS_S_BAD_MECH                = (1u << 16);
		/// <summary>
		/// Routine codes are n &lt;&lt; 16, e.g. GSS_S_FAILURE is 13 &lt;&lt; 16 = 0x000D0000.
		/// </summary>
		public const uint GSS_S_BAD_NAME                = (2u << 16);
		public const uint GSS_S_BAD_NAMETYPE            = (3u << 16);
		public const uint GSS_S_BAD_BINDINGS            = (4u << 16);
		public const uint GSS_S_BAD_STATUS              = (5u << 16);
		public const uint GSS_S_BAD_SIG                 = (6u << 16);
		public const uint GSS_S_NO_CRED                 = (7u << 16);
		public const uint GSS_S_NO_CONTEXT              = (8u << 16);
		public const uint GSS_S_DEFECTIVE_TOKEN         = (9u << 16);
		public const uint GSS_S_DEFECTIVE_CREDENTIAL    = (10u << 16);
		public const uint GSS_S_CREDENTIALS_EXPIRED     = (11u << 16);
		public const uint GSS_S_CONTEXT_EXPIRED         = (12u << 16);
		public const uint GSS_S_FAILURE                 = (13u << 16);
		public const uint GSS_S_BAD_QOP                 = (14u << 16);
		public const uint GSS_S_UNAUTHORIZED            = (15u << 16);
		public const uint GSS_S_UNAVAILABLE             = (16u << 16);
		public const uint GSS_S_DUPLICATE_ELEMENT       = (17u << 16);
		public const uint GSS_S_NAME_NOT_MN             = (18u << 16);

		#region Synonyms for .Net CLI code
		/// <summary>
		/// Each synonym shares its target's value, so a switch can hold only one label from each
		/// pair.
		/// </summary>
		public const uint GSS_S_BAD_MIC = GSS_S_BAD_SIG;
		public const uint GSS_S_CRED_UNAVAIL = GSS_S_FAILURE;
		#endregion Synonyms for .Net CLI code

		/*
		 * Supplementary info bits:
		 */
		public const uint GSS_S_CONTINUE_NEEDED    = (1u << (int)0);
		/// <summary>
		/// Single bits that may be ORed with GSS_S_COMPLETE or with a routine error.
		/// </summary>
		public const uint GSS_S_DUPLICATE_TOKEN    = (1u << (int)1);
		public const uint GSS_S_OLD_TOKEN          = (1u << (int)2);
		public const uint GSS_S_UNSEQ_TOKEN        = (1u << (int)3);
		public const uint GSS_S_GAP_TOKEN          = (1u << (int)4);

		/*
		 * Calling errors:
		 */
		public const uint GSS_S_CALL_INACCESSIBLE_READ   = ((1u) << (int)24);
		/// <summary>
		/// Calling codes are n &lt;&lt; 24, e.g. 3u &lt;&lt; 24 = 0x03000000.
		/// </summary>
		public const uint GSS_S_CALL_INACCESSIBLE_WRITE  = ((2u) << (int)24);
		public const uint GSS_S_CALL_BAD_STRUCTURE       = ((3u) << (int)24);

		/// <summary>
		/// Returns the content after the tag byte 6 and one length byte, e.g. {6, 3, 0x2B, 6, 1}
		/// gives {0x2B, 6, 1}; null, fewer than two bytes or another first byte give an empty
		/// array.
		/// </summary>
		public static byte[] DecodeMechOID(byte[] OID)
		{
			// basic minimal check - must be enough ber tag to take the encoded length
			if ((OID == null) || (OID.Length < 2) || (OID[0] != 6) || (OID[1] > (OID.Length + 2)))
			{
				return SBUtils.__Global.EmptyArray();
			}
			else 
			{
				return SBStrUtils.__Global.Copy(OID, 2, OID[1]);
			}	
		}

		public static byte[] EncodeMechOID(byte[] OID)
		{
			byte nTag = 6;
			// The length goes out as a single short-form byte, so contents must be at most 127
			// bytes; null contributes length 0.
			byte len = (byte)(OID == null ? 0 : OID.Length);
			return SBUtils.__Global.SBConcatArrays(nTag, len, OID);
		}
	}
}
