/*
 * Encodes and decodes the issuer-and-serial part of an attribute certificate to and from an ASN.1
 * tag tree, along with the error codes, message texts and identifier byte strings that go with it.
 * TElACIssuerSerial holds an issuer name list, a serial number and an optional issuer unique ID.
 * LoadFromTag fills these from a parsed constrained tag, and SaveToTag writes them back in the
 * same field order. The issuer UID is stored as a bit-string field, so ACWriteBitString adds its
 * leading byte on output and ACReadBitString removes it on input. Malformed input raises
 * EElAttrCertificateError with the wrong-format code.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBHMAC;
using SBRandom;
using SBSHA;
using SBSHA2;
using SBSHA3;
using SBDES;
using SBBlowfish;
using SBCAST128;
using SBStrUtils;
using SBDSA;
using SBPEM;
using SBAES;
using SBRC2;
using SBIDEA;
using SBRC4;
using SBX509Ext;
using SBWhirlpool;
using SBCryptoProv;
using SBCertValidator;


namespace SBAttrCert
{
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// The three SB_ATTRCER codes below are this base value plus one, two and three.
		/// </summary>
		public const int ERROR_FACILITY_ATTRCERT = (int)(37376);
		public const int SB_ATTRCER_ERROR_WRONG_FORMAT = (int)(37377);
		public const int SB_ATTRCER_ERROR_FIELD_MISSING = (int)(37378);
		public const int SB_ATTRCER_ERROR_WRONG_FIELD = (int)(37379);
		/// <summary>
		/// LoadFromTag passes this same wording as a literal rather than using these constants, so
		/// editing the constants does not change its exception messages.
		/// </summary>
		internal const string SWrongAttrCertFormat = "Wrong attribute certificate format";
		internal const string SMandatoryFieldMissing = "Mandatory certificate field is missing";
		internal const string SWrongFieldValue = "Wrong certificate field value";
		public static readonly SBConstants.TByteArrayConst SB_OID_ATTRIBUTE_CERT = (SBConstants.TByteArrayConst)"";
		public static readonly SBConstants.TByteArrayConst SB_OID_AC_AUDIT_IDENTITY = (SBConstants.TByteArrayConst)"";
		public static readonly SBConstants.TByteArrayConst SB_OID_AC_PROXYING = (SBConstants.TByteArrayConst)"";
		public static readonly SBConstants.TByteArrayConst SB_OID_AC_TARGET_INFORMATION = (SBConstants.TByteArrayConst)("U\x1D" + "7");
		public static readonly SBConstants.TByteArrayConst SB_OID_AC_AA_CONTROLS = (SBConstants.TByteArrayConst)"";
		public static readonly SBConstants.TByteArrayConst SB_OID_AC_AUTHENTICATION_INFO = (SBConstants.TByteArrayConst)"";
		public static readonly SBConstants.TByteArrayConst SB_OID_AC_ACCESS_IDENTITY = (SBConstants.TByteArrayConst)"";
		public static readonly SBConstants.TByteArrayConst SB_OID_AC_CHARGING_IDENTITY = (SBConstants.TByteArrayConst)"";
		public static readonly SBConstants.TByteArrayConst SB_OID_AC_GROUP = (SBConstants.TByteArrayConst)"";
		public static readonly SBConstants.TByteArrayConst SB_OID_AC_ENC_ATTRS = (SBConstants.TByteArrayConst)"";
		public static readonly SBConstants.TByteArrayConst SB_OID_AC_AT_ROLE = (SBConstants.TByteArrayConst)("U\x04" + "H");
		public static readonly SBConstants.TByteArrayConst SB_OID_AC_AT_CLEARANCE = (SBConstants.TByteArrayConst)("U\x01\x05" + "7");
		public static readonly SBConstants.TByteArrayConst SB_OID_AC_NO_REV_AVAIL = (SBConstants.TByteArrayConst)("U\x1D" + "8");

		/// <summary>
		/// Builds DER bit-string content from whole bytes by prepending a zero unused-bits count;
		/// for example {0xAB, 0xCD} becomes {0x00, 0xAB, 0xCD}.
		/// </summary>
		public static byte[] ACWriteBitString(byte[] Buf)
		{
			byte[] result;
			result = SBUtils.__Global.SBConcatArrays((byte)0, Buf);
			return result;
		}

		/// <summary>
		/// Reverses ACWriteBitString: when the first byte is zero the rest is returned, so {0x00,
		/// 0xAB} gives {0xAB}; with any other first byte the buffer is copied whole, so {0x03,
		/// 0xAB} comes back unchanged.
		/// </summary>
		public static byte[] ACReadBitString(byte[] Buf)
		{
			byte[] result;
			// The null and length tests run before Buf[0] is read, so a null or empty buffer takes
			// the plain-copy branch instead of indexing out of range.
			if (Buf != null && (Buf.Length > 0 && Buf[0] == 0))
			{
				result = SBStrUtils.__Global.SBCopy(Buf, 1, (Buf == null ? 0 : (Buf.Length)) - 1);
			}
			else
			{
				result = SBStrUtils.__Global.SBCopy(Buf);
			}
			return result;
		}
	}


	//
	//  Unit SBAttrCert
	//
	[ComVisible(true)]
	public class Unit : __Global
	{
	}


	//
	//  Exception class EElAttrCertificateError
	//
	[ComVisible(true)]
	public class EElAttrCertificateError : SBUtils.ESecureBlackboxError
	{
		/// <summary>
		/// Each constructor only forwards its arguments to the base constructor with the same
		/// signature; this file raises the (code, message) form with SB_ATTRCER_ERROR_WRONG_FORMAT.
		/// </summary>
		public EElAttrCertificateError(string AMessage)
			: base(AMessage)
		{
		}

		public EElAttrCertificateError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElAttrCertificateError(int AErrorCode, string AMessage, System.Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElAttrCertificateError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElAttrCertificateError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElAttrCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}




	//
	//  TElACIssuerSerial
	//
	[ComVisible(true)]
	public class TElACIssuerSerial : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Created in the constructor and owned by this object; Issuer has no setter, so callers
		/// edit this list in place, and Destroy passes it to FreeAndNil.
		/// </summary>
		protected internal SBX509Ext.TElGeneralNames FIssuer;
		/// <summary>
		/// Starts as a single zero byte, so a fresh object still writes an INTEGER field.
		/// </summary>
		protected internal byte[] FSerial;
		/// <summary>
		/// Held without the bit-string leading byte; an empty array makes SaveToTag leave out the
		/// third field.
		/// </summary>
		protected internal byte[] FIssuerUID;


		public TElACIssuerSerial() : base()
		{
			FIssuer = new SBX509Ext.TElGeneralNames();
			FSerial = SBUtils.__Global.BytesOfString("\x00");
			FIssuerUID = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object by ref, so the field goes through an object local and the
			// result is cast back into FIssuer.
			object obj;
			obj = FIssuer;
			SBUtils.__Global.FreeAndNil(ref obj);
			FIssuer = (SBX509Ext.TElGeneralNames)obj;
			SBUtils.__Global.ReleaseArrays(ref FIssuerUID, ref FSerial);
			base.Destroy();
		}

		/// <summary>
		/// Expects the issuer names as field 0 and an INTEGER (type 2) as field 1; fewer than two
		/// fields, or a second field of another type, throws the wrong-format error.
		/// </summary>
		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1ConstrainedTag ConstrainedTag;
			SBASN1Tree.TElASN1SimpleTag SimpleTag;
			if ( Tag.Count < 2 )
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
			}
			ConstrainedTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
			FIssuer.LoadFromTag(ConstrainedTag, false);
			SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(1));
			if ( !SimpleTag.CheckType(2, false) )
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
			}
			FSerial = SimpleTag.Content;
			// The UID is read only when exactly three fields are present; with two fields,
			// FIssuerUID keeps whatever it held before this call, such as the empty default or a
			// value from an earlier load.
			if ( Tag.Count == 3 )
			{
				SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(2));
				if ( !SimpleTag.CheckType(3, false) )
				{
					throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
				}
				FIssuerUID = SBAttrCert.__Global.ACReadBitString(SimpleTag.Content);
			}
		}

		public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1ConstrainedTag ConstrainedTag;
			SBASN1Tree.TElASN1SimpleTag SimpleTag;
			// 48 is the universal SEQUENCE tag (0x30); fields are appended in the order
			// LoadFromTag reads them: names, INTEGER, then the optional BIT STRING.
			Tag.TagId = 48;
			ConstrainedTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
			FIssuer.SaveToTag(ConstrainedTag);
			SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
			SimpleTag.TagId = 2;
			SimpleTag.Content = FSerial;
			// A null or empty UID is left out, and LoadFromTag accepts that two-field form.
			if ((FIssuerUID == null ? 0 : (FIssuerUID.Length)) > 0)
			{
				SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
				SimpleTag.TagId = 3;
				SimpleTag.Content = SBAttrCert.__Global.ACWriteBitString(FIssuerUID);
			}
		}

		public SBX509Ext.TElGeneralNames Issuer
		{
			get
			{
				return FIssuer;
			}
		}

		public byte[] Serial
		{
			get
			{
				return FSerial;
			}
			set
			{
				FSerial = value;
			}
		}

		public byte[] IssuerUID
		{
			get
			{
				return FIssuerUID;
			}
			set
			{
				FIssuerUID = value;
			}
		}
	}
}
