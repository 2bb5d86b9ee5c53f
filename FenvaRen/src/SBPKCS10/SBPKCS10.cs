/*
 * Defines the error type raised while reading and writing certificate requests, and in SBCMC the
 * CMC status and fail-info codes, a registry mapping control-attribute OIDs to classes, and
 * containers for tagged attributes, tagged PKCS#10 requests and externally defined requests.
 * Initialize (or CreateAttributesMap) must run before CreateAttributeByOID, which scans the shared
 * AttrMap and instantiates the class registered for an OID. Each container's LoadFromTag checks
 * the child count and types of a constructed ASN.1 tag, then copies the fields out, re-serialising
 * nested elements to DER bytes. SaveToTag rebuilds the tag and parses those bytes back into a
 * child with its header suppressed, so the stored encoding is embedded unchanged.
 */
using System;
using System.Collections;
using SBRDN;
using SBUtils;
using SBConstants;
using SBAlgorithmIdentifier;
using SBCAdES;
using SBMessages;
using SBCustomCertStorage;
using SBX509;
using SBPKCS10;

namespace SBPKCS10
{
	/// <summary>
	/// Exception thrown by the parsing and serialising code below; every constructor forwards its
	/// arguments unchanged to the ESecureBlackboxError overload of the same shape and adds no
	/// state.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
    public class EElCertificateRequestError : ESecureBlackboxError
	{
		public EElCertificateRequestError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElCertificateRequestError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElCertificateRequestError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElCertificateRequestError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{ }

		public EElCertificateRequestError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{ }

		public EElCertificateRequestError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{ }

		public EElCertificateRequestError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{ }

		public EElCertificateRequestError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{ }

		public EElCertificateRequestError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElCertificateRequestError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElCertificateRequestError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElCertificateRequestError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{ }

		public EElCertificateRequestError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{ }

		public EElCertificateRequestError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{ }

		/// <summary>
		/// AInsertErrorCodeToMessage is passed straight to the base class, which decides how it
		/// affects the message text.
		/// </summary>
		public EElCertificateRequestError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{ }

		public EElCertificateRequestError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{ }

		public EElCertificateRequestError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{ }

		public EElCertificateRequestError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{ }

		/// <summary>
		/// Every throw in the shown code uses this message-only form, passing one of the S* strings
		/// from SBCMC.__Global.
		/// </summary>
		public EElCertificateRequestError(string AMessage)
			: base(AMessage)
		{ }
	}

}

namespace SBCMC
{

	/// <summary>
	/// Has no members of its own; inheriting __Global makes the constants and helpers below
	/// reachable as SBCMC.Unit members too.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
    public class Unit : __Global
    {
	}
}


namespace SBCMC
{
	[System.Runtime.InteropServices.ComVisible(true)]
    public partial class __Global
    {
		/// <summary>
		/// CMC status codes, numbered 0 to 7 in the order listed.
		/// </summary>
		public const int SB_CMC_STATUS_SUCCESS = 0;
		public const int SB_CMC_STATUS_RESERVED = 1;
		public const int SB_CMC_STATUS_FAILED = 2;
		public const int SB_CMC_STATUS_PENDING = 3;
		public const int SB_CMC_STATUS_NO_SUPPORT = 4;
		public const int SB_CMC_STATUS_CONFIRM_REQUIRED = 5;
		public const int SB_CMC_STATUS_POP_REQUIRED = 6;
		public const int SB_CMC_STATUS_PARTIAL = 7;

		/// <summary>
		/// CMC failure-information codes, numbered 0 to 13; they form a separate range from the
		/// status codes, so the same number means different things in each.
		/// </summary>
		public const int SB_CMC_FAIL_INFO_BAD_ALG = 0;
		public const int SB_CMC_FAIL_INFO_BAD_MESSAGE_CHECK = 1;
		public const int SB_CMC_FAIL_INFO_BAD_REQUEST = 2;
		public const int SB_CMC_FAIL_INFO_BAD_TIME = 3;
		public const int SB_CMC_FAIL_INFO_BAD_CERT_ID = 4;
		public const int SB_CMC_FAIL_INFO_UNSUPPORTED_EXT = 5;
		public const int SB_CMC_FAIL_INFO_MUST_ARCHIVE_KEYS = 6;
		public const int SB_CMC_FAIL_INFO_BAD_IDENTITY = 7;
		public const int SB_CMC_FAIL_INFO_POP_REQUIRED = 8;
		public const int SB_CMC_FAIL_INFO_POP_FAILED = 9;
		public const int SB_CMC_FAIL_INFO_NO_KEY_REUSE = 10;
		public const int SB_CMC_FAIL_INFO_INTERNAL_CA_ERROR = 11;
		public const int SB_CMC_FAIL_INFO_TRY_LATER = 12;
		public const int SB_CMC_FAIL_INFO_AUTH_DATA_FAIL = 13;
		
		/// <summary>
		/// Publication action and publication method values; nothing in this file reads them.
		/// </summary>
		public const int ppaDontPublish = 0;
		public const int ppaPleasePublish = 1;

		public const int ppmDontCare = 0;
		public const int ppmX500 = 1;
		public const int ppmWeb = 2;
		public const int ppmLDAP = 3;

		/// <summary>
		/// Guards CreateAttributesMap and FreeAttributesMap so that repeated calls build the
		/// registry once and free it once.
		/// </summary>
		internal static bool bIsInited;
		
		internal const string SNotImplemented = "Not implemented";
		internal const string SWrongTagType = "Wrong ASN.1 tag type";
		internal const string SValidityNotSet = "At least one of NotBefore and NotAfter values must be present";
        internal const string SDummySigner = "Dummy Signer";
		internal const string SExceptionInvalidFormat = "Invalid full PKI request data";
		internal const string SExceptionWrongParametersSet = "Wrong parameters set";
		internal const string SIndexOutOfRange =  "Index out of range";
		internal const string SWrongAttribute = "Control attribute values is corrupted";
        internal const string SBodyListMissing = "BodyList property should contain at least one value";
        internal const string SBodyPartPathMissing = "BodyPartPath property should contain at least one value";
        internal const string SNoSigningCertificates = "No signing certificates specified";
        internal const string SWrongCertificateRequestIndex = "Wrong certificate request index (possibly non-PKCS#10 request referenced)";
        /// <summary>
        /// Format strings with a {0} placeholder for the underlying error text.
        /// </summary>
        internal const string SEncryptionError = "Encryption error {0}";
        internal const string SDecryptionError = "Decryption error {0}";

		/// <summary>
		/// PEM armour lines for a request and a response.
		/// </summary>
		internal const string BEGIN_CERT_REQ = "-----BEGIN NEW CERTIFICATE REQUEST-----";
		internal const string END_CERT_REQ = "-----END NEW CERTIFICATE REQUEST-----";
		internal const string BEGIN_CERT_RESP = "-----BEGIN CERTIFICATE RESPONSE-----";
		internal const string END_CERT_RESP = "-----END CERTIFICATE RESPONSE-----";

		/// <summary>
		/// Holds TElAttrControlRecord entries (OID plus attribute class) in registration order; it
		/// is only assigned inside CreateAttributesMap.
		/// </summary>
		internal static System.Collections.ArrayList AttrMap;
        
		/// <summary>
		/// Only builds the attribute registry; calling it again is harmless because
		/// CreateAttributesMap checks bIsInited.
		/// </summary>
		public static void Initialize()
		{
			CreateAttributesMap();
		}

		/// <summary>
		/// Appends without checking for an existing OID; since CreateAttributeByOID returns the
		/// first match, an earlier registration of the same OID would win.
		/// </summary>
		internal static void RegisterAttributeControl(byte[] OID, TElControlAttribute.MetaClass Cls)
		{
			TElAttrControlRecord Rec = new TElAttrControlRecord();
			Rec.OID = OID;
			Rec.Cls = Cls;
			AttrMap.Add(Rec);
		}

		/// <summary>
		/// Builds the OID-to-class registry used by CreateAttributeByOID, once per bIsInited cycle.
		/// </summary>
		internal static void CreateAttributesMap()
		{
			if (!bIsInited)
			{
				AttrMap = new System.Collections.ArrayList();
				// The flag is set right after the list exists, so a second call returns without
				// adding a duplicate set of records.
				bIsInited = true;
				
				// Thirty registrations follow; each OID constant is cast to byte[] because
				// RegisterAttributeControl compares raw OID bytes.
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_STATUS_INFO, TElCMCStatusInfoAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_IDENTIFICATION, TElIdentificationAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_IDENTITY_PROOF, TElIdentityProofAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_DATA_RETURN, TElDataReturnAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_TRANSACTION_ID, TElTransactionIdentifierAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_SENDER_NONCE, TElSenderNonceAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_RECIPIENT_NONCE, TElRecipientNonceAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_ADD_EXTENSIONS, TElAddExtensionsAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_ENCRYPTED_POP, TElEncryptedPopAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_DECRYPTED_POP, TElDecryptedPopAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_LRA_POP_WITNESS, TElLraPopWitnessAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_GET_CERT, TElGetCertificateAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_GET_CRL, TElGetCRLAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_REVOKE_REQUEST, TElRevocationRequestAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_REG_INFO, TElRegistrationInformationAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_RESPONSE_INFO, TElResponseInformationAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_QUERY_PENDING, TElQueryPendingAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_POP_LINK_RANDOM, TElPopLinkRandomAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_POP_LINK_WITNESS, TElPopLinkWitnessAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_POP_LINK_WITNESS_V2, TElPopLinkWitnessV2Attribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_CONFIRM_CERT_ACCEPTANCE, TElConfirmCertAcceptanceAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_STATUS_INFO_V2, TElCMCStatusInfoV2Attribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_TRUSTED_ANCHORS, TElPublishTrustAnchorsAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_AUTH_DATA, TElAuthenticatedDataAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_BATCH_REQUESTS, TElBatchRequestsAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_BATCH_RESPONSES, TElBatchResponsesAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_PUBLISH_CERT, TElPublicationInformationAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_MOD_CERT_TEMPLATE, TElModCertificationRequestAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_CONTROL_PROCESSED, TElControlProcessedAttribute.MetaClass.Instance);
				RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_IDENTITY_PROOF_V2, TElIdentityProofV2Attribute.MetaClass.Instance);
			}
		}

		/// <summary>
		/// Frees every record and then the list, and clears bIsInited so a later
		/// CreateAttributesMap call can rebuild the registry.
		/// </summary>
		internal static void FreeAttributesMap()
		{
			if (bIsInited)
			{
				int fCnt1 = AttrMap.Count - 1;
				for (int i1 = 0; i1 <= fCnt1; i1++)
				{
					TElAttrControlRecord Rec = AttrMap[i1] as TElAttrControlRecord;
					// FreeAndNil takes an object by reference, so the record goes through a
					// temporary and is written back to the local; the list slot itself is left as
					// is, but the list is freed immediately afterwards.
					object obj_free = Rec; SBUtils.Unit.FreeAndNil(ref obj_free); Rec = (TElAttrControlRecord)obj_free;
					
				}
				
				object obj_free2 = AttrMap; SBUtils.Unit.FreeAndNil(ref obj_free2); AttrMap = (ArrayList)obj_free2;

				bIsInited = false;
			}
		}

		/// <summary>
		/// Linear scan comparing OID bytes with CompareMem; the first matching record's metaclass
		/// creates a new instance, and null is returned when nothing matches. AttrMap must already
		/// be built, since a null list fails at Count.
		/// </summary>
		internal static TElControlAttribute CreateAttributeByOID(byte[] OID)
		{
			TElControlAttribute Result;
	
			Result = null;	

			int fCnt1 = AttrMap.Count - 1;
			for (int i1 = 0; i1 <= fCnt1; i1++)
			{
				TElAttrControlRecord Rec = AttrMap[i1] as TElAttrControlRecord;

				if (SBUtils.Unit.CompareMem(Rec.OID, OID))
				{
					Result = Rec.Cls.@new() as TElControlAttribute;				
					return Result;
				}
			}	

			return Result;
		}

		/// <summary>
		/// Builds a DER BIT STRING from a flag word: bits 0 and 7 to 10 keep their positions, bits
		/// 1 to 6 are mirrored onto positions 6 to 1, and bits above 10 are dropped. Example: Flags
		/// = 2 (bit 1) gives Val = 0x40, written as the single byte 0x40; Flags = 1 &lt;&lt; 8
		/// gives Val = 0x100, which needs two bytes.
		/// </summary>
		internal static byte[] WriteReasonFlags(int Flags)
		{
			byte[] Result;
	
            Int32 Val = 0;
            if (((int)1 << 10 & Flags) == (int)1 << 10)
                Val |= 1 << 10;
            if (((int)1 << 9 & Flags) == (int)1 << 9)
                Val |= 1 << 9;
            if (((int)1 << 8 & Flags) == (int)1 << 8)
                Val |= 1 << 8;
            if (((int)1 << 7 & Flags) == (int)1 << 7)
                Val |= 1 << 7;
            if (((int)1 << 0 & Flags) == (int)1 << 0)
                Val |= 1 << 0;
            if (((int)1 << 1 & Flags) == (int)1 << 1)
                Val |= 1 << 6;
            if (((int)1 << 2 & Flags) == (int)1 << 2)
                Val |= 1 << 5;
            if (((int)1 << 3 & Flags) == (int)1 << 3)
                Val |= 1 << 4;
            if (((int)1 << 4 & Flags) == (int)1 << 4)
                Val |= 1 << 3;
            if (((int)1 << 5 & Flags) == (int)1 << 5)
                Val |= 1 << 2;
            if (((int)1 << 6 & Flags) == (int)1 << 6)
                Val |= 1 << 1;

            // Values that fit in a byte are written as one byte; larger ones (any with bit 8, 9 or
            // 10 set) are written as a big-endian 16-bit word.
            if (Val < 0 || Val > 0xFF)
                Result = SBASN1.Unit.WriteBitString(SBUtils.Unit.GetByteArrayFromWordBE((UInt16)Val));
            else
                Result = SBASN1.Unit.WriteBitString(SBUtils.Unit.GetByteArrayFromByte((Byte)Val));

			return Result;
		}

		/// <summary>
		/// Accepts only UTCTime or GeneralizedTime; any other tag type raises SWrongAttribute. The
		/// tag is cast to TElASN1SimpleTag to read its raw content bytes as a time string.
		/// </summary>
		internal static DateTime ReadTime(SBASN1Tree.TElASN1CustomTag Tag)
		{
			DateTime Result;
	
			if (Tag.CheckType(SBASN1.Unit.SB_ASN1_UTCTIME, false))
				Result = SBUtils.Unit.UTCTimeToDateTime(SBUtils.Unit.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)Tag).Content), false);
			else
			if (Tag.CheckType(SBASN1.Unit.SB_ASN1_GENERALIZEDTIME, false))
				Result = SBUtils.Unit.GeneralizedTimeToDateTime(SBUtils.Unit.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)Tag).Content));
			else
				throw new EElCertificateRequestError(SWrongAttribute);

			return Result;
		}
	}

	/// <summary>
	/// Holds the complete DER encoding of one attribute value, as produced by
	/// TElTaggedAttribute.LoadFromTag and consumed by its SaveToTag.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
    public class TElAttributeValue : TSBDisposableBase
	{
		private byte[] FValue;

		private void SetValue(byte[] V)
		{
			FValue = (byte[])(SBUtils.Unit.CloneArray(V));
		}
		
		public TElAttributeValue()
		{
			FValue = System.Convert.FromBase64String("");
		}

		/// <summary>
		/// Stores the given array as is, whereas the Value setter stores a clone through
		/// CloneArray.
		/// </summary>
		public TElAttributeValue(byte[] Value)
		{	
			FValue = Value;
		}

		public override void Destroy()
		{
			// Releases the byte array before the base teardown.
			SBUtils.Unit.ReleaseArray(ref FValue);
			base.Destroy();
		}

		/// <summary>
		/// The getter hands out the stored array itself, so changes a caller makes to it alter this
		/// value.
		/// </summary>
		public byte[] Value
		{
			get
			{
				return FValue;
			}
			set
			{
				SetValue(value);
			}
		}		
	}

	/// <summary>
	/// A CMC tagged attribute: body part id, attribute type OID bytes, and a list of
	/// TElAttributeValue items, each holding one element of the value SET as DER.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
    public class TElTaggedAttribute : TSBDisposableBase
	{
		private uint FBodyPartId;
    	private byte[] FAttrType;
		private System.Collections.ArrayList FAttrValues;

		/// <summary>
		/// Requires a constructed tag with exactly three children, INTEGER, OBJECT IDENTIFIER and
		/// SET in that order, or throws SExceptionInvalidFormat. Values are appended to FAttrValues
		/// without clearing it first, so loading twice into one instance accumulates values.
		/// </summary>
		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			byte[] Buf = null;

			if (!Tag.IsConstrained ||
				Tag.Count != 3 ||
				!Tag.GetField(0).CheckType(SBASN1.Unit.SB_ASN1_INTEGER, false) ||
				!Tag.GetField(1).CheckType(SBASN1.Unit.SB_ASN1_OBJECT, false) ||
				!Tag.GetField(2).CheckType(SBASN1.Unit.SB_ASN1_SET, true))
				throw new EElCertificateRequestError(__Global.SExceptionInvalidFormat);
			
			FBodyPartId = (uint)SBASN1Tree.Unit.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(0)));
			// Assigned directly rather than through SetAttrType, which clones.
			FAttrType = ((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(1)).Content;

			SBASN1Tree.TElASN1ConstrainedTag tmp = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(2));
			int fCnt1 = tmp.Count - 1;
			for (int i1 = 0; i1 <= fCnt1; i1++)
			{
				// Buf is emptied before each element so that the first SaveToBuffer call can
				// report the needed size in OutBufLen; the buffer is then sized, written by the
				// second call and trimmed to the final length.
				SBUtils.Unit.SetLength(ref Buf, 0);
				try
                {
                    int OutBufLen = 0;
					tmp.GetField(i1).SaveToBuffer(ref Buf, 0, ref OutBufLen);
                    SBUtils.Unit.SetLength(ref Buf, OutBufLen);
                    tmp.GetField(i1).SaveToBuffer(ref Buf, 0, ref OutBufLen);
                    SBUtils.Unit.SetLength(ref Buf, OutBufLen);

                    TElAttributeValue V = new TElAttributeValue();
					// The Value setter clones Buf, which is why Buf can be released in the finally
					// block without affecting the stored value.
					V.Value = (byte[])(Buf);
					FAttrValues.Add(V);
				}
				finally
				{
					// Runs even when encoding fails; the next iteration starts again from a
					// zero-length buffer.
					SBUtils.Unit.ReleaseArray(ref Buf);
				}
			}
		}

		/// <summary>
		/// Writes a SEQUENCE of INTEGER, OBJECT IDENTIFIER and SET. Each stored value's DER is
		/// parsed back into a SET child whose own header is suppressed, so the parsed element is
		/// emitted in place of an extra wrapper. A value that does not parse throws
		/// SExceptionWrongParametersSet, and a null value is passed with length 0.
		/// </summary>
		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1SimpleTag ChildTag;

			Tag.TagId = (int)(SBASN1.Unit.SB_ASN1_SEQUENCE);
			ChildTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
			SBASN1Tree.Unit.ASN1WriteInteger(ChildTag, (int)(FBodyPartId));
			ChildTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
			ChildTag.TagId = (int)(SBASN1.Unit.SB_ASN1_OBJECT);
			ChildTag.Content = FAttrType;
			SBASN1Tree.TElASN1ConstrainedTag Child = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			Child.TagId = (int)(SBASN1.Unit.SB_ASN1_SET);

			int fCnt4 = FAttrValues.Count - 1;
			for (int i4 = 0; i4 <= fCnt4; i4++)
			{
				// Entries that are not TElAttributeValue become null here and fail on s.Value, so
				// AttrValues must only hold TElAttributeValue items.
				TElAttributeValue s = FAttrValues[i4] as TElAttributeValue;

				SBASN1Tree.TElASN1ConstrainedTag Elem = (SBASN1Tree.TElASN1ConstrainedTag)Child.GetField(Child.AddField(true));
				Elem.WriteHeader = false;

				SBASN1Tree.TElASN1ConstrainedTag tmp = Elem;
				if (!tmp.LoadFromBuffer(s.Value, 0, s.Value == null ? 0 : s.Value.Length))
					throw new EElCertificateRequestError(__Global.SExceptionWrongParametersSet);
            }
		}
		
		/// <summary>
		/// Stores a clone, so later changes to the caller's array do not reach this attribute.
		/// </summary>
		protected internal void SetAttrType(byte[] V)
		{
			FAttrType = (byte[])(SBUtils.Unit.CloneArray(V));
		}
		
		public TElTaggedAttribute()
		{
			FBodyPartId = 0;
			FAttrType = System.Convert.FromBase64String("");
			FAttrValues = new ArrayList();
		}

		/// <summary>
		/// Frees each value object and then the list itself before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			int fCnt1 = FAttrValues.Count - 1;
			for (int i1 = 0; i1 <= fCnt1; i1++)
			{
				TElAttributeValue V = FAttrValues[i1] as TElAttributeValue;
				
				object obj_free = V; SBUtils.Unit.FreeAndNil(ref obj_free); V = (TElAttributeValue)obj_free;
			}
			
			object obj_free2 = FAttrValues; SBUtils.Unit.FreeAndNil(ref obj_free2); FAttrValues = (ArrayList)obj_free2;

		    base.Destroy();
		}
		
		public uint BodyPartId
		{
			get
			{
				return FBodyPartId;
			}
			set
			{
				FBodyPartId = value;
			}
		}

        public byte[] AttrType
		{
			get
			{
				return FAttrType;
			}
			set
			{
				SetAttrType(value);
			}
		}

		/// <summary>
		/// Exposes the live list, not a copy; callers add TElAttributeValue items here to have them
		/// written by SaveToTag and freed by Destroy.
		/// </summary>
		public ArrayList AttrValues
		{
			get
			{
				return FAttrValues;
			}
		}
	}

	/// <summary>
	/// Pairs a body part id with a PKCS#10 request object that this instance creates in its
	/// constructor and frees in Destroy.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
    public class TElTaggedCertificationRequest : TSBDisposableBase
	{
		private uint FBodyPartId;
		private TElCertificateRequest FCertificationRequest;
		
		private uint GetBodyPartId()
		{
			return FBodyPartId;
		}
		
		private void SetBodyPartId(uint Value)
		{
			FBodyPartId = Value;
		}
		
		private TElCertificateRequest GetCertificationRequest()
		{
			return FCertificationRequest;
		}
		
		/// <summary>
		/// The current object is replaced without being freed; whichever object is held when
		/// Destroy runs is the one freed, so an object assigned here becomes owned by this
		/// instance.
		/// </summary>
		private void SetCertificationRequest(TElCertificateRequest Value)
		{
			FCertificationRequest = Value;
		}

		/// <summary>
		/// Requires exactly two children, INTEGER then SEQUENCE, or throws SExceptionInvalidFormat;
		/// the outer tag id itself is not checked. The SEQUENCE is re-serialised to DER by the
		/// two-pass SaveToBuffer pattern and passed to the request object's LoadFromBuffer.
		/// </summary>
		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			byte[] tmpBuf = null;
			SBASN1Tree.TElASN1ConstrainedTag CertReqTag;

			if (!Tag.IsConstrained ||
				Tag.Count != 2 ||
				!Tag.GetField(0).CheckType(SBASN1.Unit.SB_ASN1_INTEGER, false) ||
				!Tag.GetField(1).CheckType(SBASN1.Unit.SB_ASN1_SEQUENCE, true))
				throw new EElCertificateRequestError(__Global.SExceptionInvalidFormat);

			try
			{
				FBodyPartId = (uint)SBASN1Tree.Unit.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(0)));
				CertReqTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1));
				SBUtils.Unit.SetLength(ref tmpBuf, 0);
                int OutBufLen = 0;
				CertReqTag.SaveToBuffer(ref tmpBuf, 0, ref OutBufLen);
                SBUtils.Unit.SetLength(ref tmpBuf, OutBufLen);
                CertReqTag.SaveToBuffer(ref tmpBuf, 0, ref OutBufLen);
                SBUtils.Unit.SetLength(ref tmpBuf, OutBufLen);
				FCertificationRequest.LoadFromBuffer(tmpBuf);
			}
			finally
			{
				// The temporary DER copy is released whether or not the request loads.
				SBUtils.Unit.ReleaseArray(ref tmpBuf);
			}
		}

		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			byte[] Buf = null;
			SBASN1Tree.TElASN1SimpleTag TmpTag;

			// ORs in 32, the ASN.1 constructed bit, so the element is written as a constructed
			// context-specific tag; LoadFromTag does not require this tag id on input.
			Tag.TagId = (int)(SBASN1.Unit.SB_ASN1_CONTEXT_SPECIFIC | 32);
			TmpTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			SBASN1Tree.Unit.ASN1WriteInteger(TmpTag, (int)FBodyPartId);
			SBUtils.Unit.SetLength(ref Buf, 0);
            int OutBufLen = 0;
			// Same two-pass sizing as in LoadFromTag: the first call fills OutBufLen, the buffer
			// is sized, and the second call writes the encoding.
			FCertificationRequest.SaveToBuffer(ref Buf, ref OutBufLen);
            SBUtils.Unit.SetLength(ref Buf, OutBufLen);
            FCertificationRequest.SaveToBuffer(ref Buf, ref OutBufLen);
            SBUtils.Unit.SetLength(ref Buf, OutBufLen);
			try
			{
				SBASN1Tree.TElASN1ConstrainedTag Child = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				// With the header suppressed, the request's own SEQUENCE encoding, parsed in the
				// next step, appears directly inside the context-specific tag; a parse failure
				// throws SExceptionWrongParametersSet.
				Child.WriteHeader = false;

				SBASN1Tree.TElASN1ConstrainedTag tmp = Child;
				if (!tmp.LoadFromBuffer(Buf, 0, Buf == null ? 0 : Buf.Length))
					throw new EElCertificateRequestError(__Global.SExceptionWrongParametersSet);
			}
			finally
			{
				// Buf is released after parsing, whether or not LoadFromBuffer succeeded.
				SBUtils.Unit.ReleaseArray(ref Buf);
			}
		}
		
		public TElTaggedCertificationRequest()
		{
			FBodyPartId = 0;
			FCertificationRequest = new TElCertificateRequest();
		}

		public override void Destroy()
		{
			object obj_free = FCertificationRequest; SBUtils.Unit.FreeAndNil(ref obj_free); FCertificationRequest = (TElCertificateRequest)obj_free;

			base.Destroy();
		}
		
		public uint BodyPartId
		{
			get
			{
				return GetBodyPartId();
			}
			set
			{
				SetBodyPartId(value);
			}
		}

		public TElCertificateRequest CertificationRequest
		{
			get
			{
				return GetCertificationRequest();
			}
			set
			{
				SetCertificationRequest(value);
			}
		}
	}

	/// <summary>
	/// A body part id, a message type OID and a message value of any ASN.1 type, the value kept
	/// only as its DER bytes.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
    public class TElExternallyDefinedCertificationRequest : TSBDisposableBase
	{
		private uint FBodyPartId;
		private byte[] FMessageType;
		private byte[] FMessageValue;
		
		private uint GetBodyPartId()
		{
			return FBodyPartId;
		}
		
		private void SetBodyPartId(uint Value)
		{
			FBodyPartId = Value;
		}
		
		private byte[] GetMessageType()
		{
			return FMessageType;
		}
		
		private void SetMessageType(byte[] Value)
		{
			FMessageType = (byte[])SBUtils.Unit.CloneArray(Value);
		}
		
		private byte[] GetMessageValue()
		{
			return FMessageValue;
		}
		
		private void SetMessageValue(byte[] Value)
		{
			FMessageValue = (byte[])SBUtils.Unit.CloneArray(Value);
		}

		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			// Only the first two children are type-checked; the third may be any ASN.1 type, as
			// its encoding is stored as opaque bytes.
			if (!Tag.IsConstrained ||
				Tag.Count != 3 ||
				!Tag.GetField(0).CheckType(SBASN1.Unit.SB_ASN1_INTEGER, false) ||
				!Tag.GetField(1).CheckType(SBASN1.Unit.SB_ASN1_OBJECT, false))
				throw new EElCertificateRequestError(__Global.SExceptionInvalidFormat);

			FBodyPartId = (uint)SBASN1Tree.Unit.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(0)));
			// Assigned directly rather than through SetMessageType, which clones.
			FMessageType = ((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(1)).Content;
            SBASN1Tree.TElASN1CustomTag TmpTag = Tag.GetField(2);
			// FMessageValue is reused as the output buffer of the two-pass SaveToBuffer pattern,
			// so its previous contents are replaced by the third child's DER.
			SBUtils.Unit.SetLength(ref FMessageValue, 0);
            int OutBufLen = 0;
			TmpTag.SaveToBuffer(ref FMessageValue, 0, ref OutBufLen);
            SBUtils.Unit.SetLength(ref FMessageValue, OutBufLen);
			TmpTag.SaveToBuffer(ref FMessageValue, 0, ref OutBufLen);
            SBUtils.Unit.SetLength(ref FMessageValue, OutBufLen);
		}

		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1SimpleTag TmpTag;

			// 34 is the constructed bit 32 plus 2, so this element's tag differs from
			// TElTaggedCertificationRequest's, which uses 32 alone.
			Tag.TagId = (int)(SBASN1.Unit.SB_ASN1_CONTEXT_SPECIFIC | 34);
			TmpTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			SBASN1Tree.Unit.ASN1WriteInteger(TmpTag, (int)FBodyPartId);
			TmpTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			TmpTag.TagId = (int)(SBASN1.Unit.SB_ASN1_OBJECT);
			TmpTag.Content = FMessageType;
			SBASN1Tree.TElASN1ConstrainedTag Child = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			// With the header suppressed, the stored DER of the message value, parsed next, is
			// emitted directly as the third element; bytes that do not parse throw
			// SExceptionWrongParametersSet.
			Child.WriteHeader = false;

			SBASN1Tree.TElASN1ConstrainedTag tmp = Child;
			if (!tmp.LoadFromBuffer(FMessageValue, 0, FMessageValue == null ? 0 : FMessageValue.Length))
				throw new EElCertificateRequestError(__Global.SExceptionWrongParametersSet);
		}
		
		public TElExternallyDefinedCertificationRequest()
		{
			FBodyPartId = 0;
			FMessageType = System.Convert.FromBase64String("");
			FMessageValue = System.Convert.FromBase64String("");
		}

		public override void Destroy()
		{

		    base.Destroy();
		}
		
		public uint BodyPartId
		{
			get
			{
				return GetBodyPartId();
			}
			set
			{
				SetBodyPartId(value);
			}
		}

        /// <summary>
        /// The setter stores a clone of the given array, while the getter returns the stored array
        /// itself.
        /// </summary>
        public byte[] MessageType
		{
			get
			{
				return GetMessageType();
			}
			set
			{
				SetMessageType(value);
			}
		}

		/// <summary>
		/// As with MessageType, the setter clones and the getter returns the stored array;
		/// SaveToTag later parses these bytes, so they must be one complete DER element.
		/// </summary>
		public byte[] MessageValue
		{
			get
			{
				return GetMessageValue();
			}
			set
			{
				SetMessageValue(value);
			}
		}
	}
}
