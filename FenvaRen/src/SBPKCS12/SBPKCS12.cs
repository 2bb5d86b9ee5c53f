/*
 * Holds shared helpers and constants for PKCS#12 handling, used through the static class __Global:
 * numeric error codes with their message texts, key-derivation ID values, and bag-type identifiers
 * kept as TByteArrayConst byte arrays. IntToBuf and CompareInt32Mem work on the content bytes of
 * ASN.1 INTEGERs: IntToBuf writes the minimal form, and CompareInt32Mem treats a value with and
 * without one leading zero byte as equal. SavePBEAlgorithmParams writes the salt/iteration
 * SEQUENCE into a tag the caller supplies, and ProcessPBEAlgorithmParams reads that same shape
 * back. RaisePKCS12Error turns any nonzero code from this set into an EElPKCS12Error.
 */
using System;

using SBASN1;
using SBASN1Tree;
using SBCMS;
using SBConstants;
using SBCustomCertStorage;
using SBHMAC;
using SBPKCS7;
using SBPKCS8;
using SBRSA;
using SBStrUtils;
using SBUtils;
using SBX509Ext;
using SBSMIMESignatures;
using SBTypes;

using System.Runtime.InteropServices;

namespace SBPKCS12
{
	[ComVisible(true)]
	public partial class __Global
	{
		/// <summary>
		/// Base of the PKCS#12 error range; each code below is this base plus a small offset, e.g.
		/// SB_PKCS12_ERROR_INVALID_MAC is 7936 + 17 = 7953.
		/// </summary>
		public const int ERROR_FACILITY_PKCS12 = 7936;
		public const int SB_PKCS12_ERROR_INVALID_ASN_DATA = ERROR_FACILITY_PKCS12 + 1;
		public const int SB_PKCS12_ERROR_NO_DATA = ERROR_FACILITY_PKCS12 + 2;
		public const int SB_PKCS12_ERROR_INVALID_DATA = ERROR_FACILITY_PKCS12 + 3;
		public const int SB_PKCS12_ERROR_INVALID_VERSION = ERROR_FACILITY_PKCS12 + 4;
		public const int SB_PKCS12_ERROR_INVALID_CONTENT = ERROR_FACILITY_PKCS12 + 5;
		public const int SB_PKCS12_ERROR_INVALID_AUTHENTICATED_SAFE_DATA = ERROR_FACILITY_PKCS12 + 6;
		public const int SB_PKCS12_ERROR_INVALID_MAC_DATA = ERROR_FACILITY_PKCS12 + 7;
		public const int SB_PKCS12_ERROR_INVALID_SAFE_CONTENTS = ERROR_FACILITY_PKCS12 + 8;
		public const int SB_PKCS12_ERROR_INVALID_SAFE_BAG = ERROR_FACILITY_PKCS12 + 9;
		public const int SB_PKCS12_ERROR_INVALID_SHROUDED_KEY_BAG = ERROR_FACILITY_PKCS12 + 10;
		public const int SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM = ERROR_FACILITY_PKCS12 + 11;
		public const int SB_PKCS12_ERROR_INTERNAL_ERROR = ERROR_FACILITY_PKCS12 + 12;
		public const int SB_PKCS12_ERROR_INVALID_PBE_ALGORITHM_PARAMS = ERROR_FACILITY_PKCS12 + 13;
		public const int SB_PKCS12_ERROR_INVALID_CERT_BAG = ERROR_FACILITY_PKCS12 + 14;
		public const int SB_PKCS12_ERROR_UNSUPPORTED_CERTIFICATE_TYPE = ERROR_FACILITY_PKCS12 + 15;
		public const int SB_PKCS12_ERROR_INVALID_PRIVATE_KEY = ERROR_FACILITY_PKCS12 + 16;
		public const int SB_PKCS12_ERROR_INVALID_MAC = ERROR_FACILITY_PKCS12 + 17;
		public const int SB_PKCS12_ERROR_NO_CERTIFICATES = ERROR_FACILITY_PKCS12 + 18;
		public const int SB_PKCS12_ERROR_INVALID_PASSWORD = ERROR_FACILITY_PKCS12 + 19;
		public const int SB_PKCS12_ERROR_BUFFER_TOO_SMALL = ERROR_FACILITY_PKCS12 + 20;
		/// <summary>
		/// The two CRL-bag codes (offsets 21 and 22) have no case of their own in RaisePKCS12Error,
		/// so they reach its default branch and get the generic numbered message.
		/// </summary>
		public const int SB_PKCS12_ERROR_INVALID_CRL_BAG = ERROR_FACILITY_PKCS12 + 21;
		public const int SB_PKCS12_ERROR_UNSUPPORTED_CRL_TYPE = ERROR_FACILITY_PKCS12 + 22;

		/// <summary>
		/// Message texts paired with the codes above by RaisePKCS12Error; the pairing is by switch
		/// case, not by position, so reordering these constants changes nothing.
		/// </summary>
		internal const string sInvalidASNData = "Invalid ASN.1 sequence";
        internal const string sNoData = "No data";
        internal const string sInvalidData = "Invalid data";
        internal const string sInvalidVersion = "Invalid version";
        internal const string sInvalidContent = "Invalid content";
        internal const string sInvalidAuthSafeData = "Invalid authenticated safe data";
        internal const string sInvalidMACData = "Invalid MAC data";
        internal const string sInvalidSafeContents = "Invalid safe contents";
        internal const string sInvalidSafeBag = "Invalid safe bag";
        internal const string sShroudedKeyBag = "Shrowded key bag";
        internal const string sInvalidPBEAlgorithm = "invalid PBE algorithm";
        internal const string sInternalError = "Internal error";
        internal const string sInvalidPBEAlgoParams = "Invalid PBE algorithm";
        internal const string sInvalidCertBag = "Invalid certificate bag";
        internal const string sUnsupportedCertType = "Unsupported certificate type";
        internal const string sInvalidPrivateKey = "Invalid private key";
        internal const string sInvalidMAC = "Invalid MAC";
        internal const string sNoCertificates = "No certificates found";
        internal const string sInvalidPassword = "Invalid password";
        internal const string sBufferTooSmall = "Buffer too small";
        /// <summary>
        /// Format text for codes without a dedicated message; RaisePKCS12Error passes the code as
        /// the argument for the %d placeholder.
        /// </summary>
        internal const string sPKCS12Error = "PKCS#12 error #%d";

		/// <summary>
		/// ID values 1, 2 and 3 are the PKCS#12 key-derivation diversifiers that separate the
		/// derivation of cipher key, IV and MAC key material from one password.
		/// </summary>
		internal const int SB_PKCS12_KEYDERIVATION_ID_KEY = 1;
		internal const int SB_PKCS12_KEYDERIVATION_ID_IV  = 2;
		internal const int SB_PKCS12_KEYDERIVATION_ID_MAC = 3;
		internal static SBConstants.TByteArrayConst SB_OID_KEY_BAG = new byte[]
            {
                0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x01
            };

		internal static SBConstants.TByteArrayConst SB_OID_PKCS8_SHROUDED_KEY_BAG = new byte[]
            {
                0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x02
            };

		internal static SBConstants.TByteArrayConst SB_OID_CERT_BAG = new byte[]
            {
                0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x03
            };

		internal static SBConstants.TByteArrayConst SB_OID_CRL_BAG = new byte[]
            {
                0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x04
            };

		internal static SBConstants.TByteArrayConst SB_OID_SECRET_BAG = new byte[]
            {
                0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x05
            };

		internal static SBConstants.TByteArrayConst SB_OID_SAFE_CONTENTS_BAG = new byte[]
            {
                0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x06
            };

		internal static SBConstants.TByteArrayConst SB_OID_LOCAL_KEY_ID = new byte[]
            {
                0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x15
            };

		internal static SBConstants.TByteArrayConst SB_OID_CERT_TYPE_X509 = new byte[]
            {
                0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x16, 0x01
            };

		internal static SBConstants.TByteArrayConst SB_OID_CRL_TYPE_X509 = new byte[]
            {
                0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x17, 0x01
            };

		/// <summary>
		/// Encodes Number as the big-endian content of a DER INTEGER in as few bytes as possible.
		/// Precondition: Number is not negative, because the loop runs only while Number &gt; 0.
		/// Example: 2048 gives 08 00, and 200 (0xC8) gives 00 C8.
		/// </summary>
		public static byte[] IntToBuf(int Number)
		{
			byte[] Result = null;
			// Zero gets a single 0x00 byte, because the loop below would otherwise produce no
			// bytes at all.
			if (Number == 0)
				Result = SBUtils.__Global.GetByteArrayFromByte((byte)0);
			else
			{
				byte[] res = null;
				// Fills a 5-byte scratch buffer from the end: four bytes for the int plus one
				// spare slot for a sign-padding zero.
				int i = 5;
				SBUtils.__Global.SetLength(ref res, i);
				while (Number > 0)
				{
					i--;
					res[i] = (byte)(Number & 255);
					Number >>= 8;
				}
				// A top byte of 0x80 or more would make the INTEGER read as negative, so a 0x00 is
				// put in front of it. Example: 0x800000 becomes 00 80 00 00.
				if (res[i] >= 0x80) {
					i--;
					res[i] = 0;
				}
				// Copies only the used tail res[i..4] into Result, which drops the unused leading
				// slots.
				SBUtils.__Global.SetLength(ref Result, ((System.Array)res).Length - i);
				SBUtils.__Global.SBMove(res, i, Result, 0, ((System.Array)Result).Length);
			}
			return Result;
		}

		/// <summary>
		/// Returns without effect for 0. For every other code it throws an EElPKCS12Error with the
		/// matching message, or with the numbered generic message for codes not listed.
		/// </summary>
		public static void RaisePKCS12Error(int ErrorCode)
		{
			if (ErrorCode != 0)
                switch (ErrorCode)
                {
                    case __Global.SB_PKCS12_ERROR_INVALID_ASN_DATA:
                        throw new EElPKCS12Error(ErrorCode, sInvalidASNData);

                    case __Global.SB_PKCS12_ERROR_NO_DATA:
                        throw new EElPKCS12Error(ErrorCode, sNoData);

                    case __Global.SB_PKCS12_ERROR_INVALID_DATA:
                        throw new EElPKCS12Error(ErrorCode, sInvalidData);

                    case __Global.SB_PKCS12_ERROR_INVALID_VERSION:
                        throw new EElPKCS12Error(ErrorCode, sInvalidVersion);
                        
                    case __Global.SB_PKCS12_ERROR_INVALID_CONTENT:
                        throw new EElPKCS12Error(ErrorCode, sInvalidContent);

                    case __Global.SB_PKCS12_ERROR_INVALID_AUTHENTICATED_SAFE_DATA:
                        throw new EElPKCS12Error(ErrorCode, sInvalidAuthSafeData);
                        
                    case __Global.SB_PKCS12_ERROR_INVALID_MAC_DATA:
                        throw new EElPKCS12Error(ErrorCode, sInvalidMACData);
                        
                    case __Global.SB_PKCS12_ERROR_INVALID_SAFE_CONTENTS:
                        throw new EElPKCS12Error(ErrorCode, sInvalidSafeContents);
                        
                    case __Global.SB_PKCS12_ERROR_INVALID_SAFE_BAG:
                        throw new EElPKCS12Error(ErrorCode, sInvalidSafeBag);

                    case __Global.SB_PKCS12_ERROR_INVALID_SHROUDED_KEY_BAG:
                        throw new EElPKCS12Error(ErrorCode, sShroudedKeyBag);

                    case __Global.SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM:
                        throw new EElPKCS12Error(ErrorCode, sInvalidPBEAlgorithm);

                    case __Global.SB_PKCS12_ERROR_INTERNAL_ERROR:
                        throw new EElPKCS12Error(ErrorCode, sInternalError);

                    case __Global.SB_PKCS12_ERROR_INVALID_PBE_ALGORITHM_PARAMS:
                        throw new EElPKCS12Error(ErrorCode, sInvalidPBEAlgoParams);

                    case __Global.SB_PKCS12_ERROR_INVALID_CERT_BAG:
                        throw new EElPKCS12Error(ErrorCode, sInvalidCertBag);

                    case __Global.SB_PKCS12_ERROR_UNSUPPORTED_CERTIFICATE_TYPE:
                        throw new EElPKCS12Error(ErrorCode, sUnsupportedCertType);

                    case __Global.SB_PKCS12_ERROR_INVALID_PRIVATE_KEY:
                        throw new EElPKCS12Error(ErrorCode, sInvalidPrivateKey);

                    case __Global.SB_PKCS12_ERROR_INVALID_MAC:
                        throw new EElPKCS12Error(ErrorCode, sInvalidMAC);

                    case __Global.SB_PKCS12_ERROR_NO_CERTIFICATES:
                        throw new EElPKCS12Error(ErrorCode, sNoCertificates);

                    case __Global.SB_PKCS12_ERROR_INVALID_PASSWORD:
                        throw new EElPKCS12Error(ErrorCode, sInvalidPassword);

                    case __Global.SB_PKCS12_ERROR_BUFFER_TOO_SMALL:
                        throw new EElPKCS12Error(ErrorCode, sBufferTooSmall);

                    default:
                        throw new EElPKCS12Error(ErrorCode, sPKCS12Error, ErrorCode);                      
                }
		}

		/// <summary>
		/// Parses a DER buffer that must hold exactly one SEQUENCE of two primitive fields: an
		/// OCTET STRING salt, then an INTEGER iteration count. Any other shape returns false and
		/// leaves Salt and Iterations unchanged. SavePBEAlgorithmParams writes this same layout.
		/// </summary>
		internal static bool ProcessPBEAlgorithmParams(byte[] Buffer, ref byte[] Salt, ref int Iterations)
		{
			byte[] Diversity = SBUtils.__Global.EmptyArray();
			bool result = false;
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
            {
				// Each early return still runs the finally block, so the parsed tree is freed on
				// every path.
				if (!Tag.LoadFromBuffer(Buffer))
					return result;
				if (Tag.Count != 1)
					return result;
				if (!Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != SBASN1.__Global.SB_ASN1_SEQUENCE)
					return result;
				if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).Count != 2)
					return result;
				else if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(0).IsConstrained || SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(0).TagId != SBASN1.__Global.SB_ASN1_OCTETSTRING || SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(1).IsConstrained || SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(1).TagId != SBASN1.__Global.SB_ASN1_INTEGER)
					return result;
				Salt = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(0)).Content;
			    Diversity = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)).GetField(1)).Content;
				// The INTEGER content bytes are turned into the iteration count by BufToInt.
				Iterations = BufToInt(Diversity);
			}
			finally
			{
				object __temp_object = Tag;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag)__temp_object;
			}

			// Reached only when parsing did not return early; an exception from BufToInt
			// propagates after the tag is freed.
			result = true;
			return result;
		}

		/// <summary>
		/// Turns the caller-owned Tag into SEQUENCE { OCTET STRING salt, INTEGER iterations },
		/// which is the layout ProcessPBEAlgorithmParams accepts. It always returns true, and the
		/// caller keeps ownership of Tag.
		/// </summary>
		internal static bool SavePBEAlgorithmParams(byte[] Salt, int Iterations, SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
			SBASN1Tree.TElASN1SimpleTag tmpField;
			tmpField = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
			tmpField.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
			// The salt is cloned, so the tag does not share the caller's array.
			tmpField.Content = SBUtils.__Global.CloneArray(Salt);
		    tmpField = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
		    tmpField.TagId = SBASN1.__Global.SB_ASN1_INTEGER;
		    // Iterations is written with IntToBuf, so the count is minimally encoded and
		    // zero-padded when its top bit is set.
		    tmpField.Content = IntToBuf(Iterations);
			return true;
		}

		/// <summary>
		/// Compares two INTEGER content buffers whose lengths may differ by one, as long as the
		/// longer one starts with a 0x00 pad byte. Example: 00 C8 against C8 gives Len1 = 2 and
		/// Len2 = 1; Buffer1[0] is 0, so bytes from offset 1 of Buffer1 are compared with Buffer2
		/// and the result is true.
		/// </summary>
		internal static bool CompareInt32Mem(byte[] Buffer1, byte[] Buffer2)
		{
			bool result = false;
			// A null buffer counts as length 0 in the length checks.
			int Len1 = Buffer1 == null ? 0 : Buffer1.Length;
			int Len2 = Buffer2 == null ? 0 : Buffer2.Length;
			// If the lengths differ by more than one, the buffers cannot hold the same value in
			// minimal or singly padded form, so the result is false.
			if (Len1 != Len2 && Len1 + 1 != Len2 && Len1 - 1 != Len2)
				return result;
			if (Len1 == Len2)
			{
				result = SBUtils.__Global.CompareMem(Buffer1, 0, Buffer2, 0);
			}
			else if (Len1 + 1 == Len2)
			{
				result = Buffer2[0] == 0 &&  SBUtils.__Global.CompareMem(Buffer1, 0, Buffer2, 1);
			}
			else if (Len1 - 1 == Len2)
			{
				result = Buffer1[0] == 0 && SBUtils.__Global.CompareMem(Buffer1, 1, Buffer2, 0);
			}
			return result;
		}
	}
}

namespace SBPKCS12
{
	/// <summary>
	/// Has no members of its own and exposes the same static members as __Global under another
	/// class name.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{

	}
}
