/*
 * Reads and writes PKCS#7/CMS messages held as an ASN.1 tree. A load decodes a buffer (raw,
 * Base64, or Base64 in Unicode form) or a stream into FMessage. ProcessMessage then reads the
 * outer ContentInfo's OID and passes the [0] content to one Process* parser, which checks field
 * order and tags, fills the matching content object (signed, enveloped, compressed and so on) and
 * sets FContentType. Saving runs the other way: the tree is cleared, and SaveMessage writes the
 * OID for FContentType and calls the matching Save* builder, which reads those same content
 * objects. Parsers return 0 or one of the ERROR_* codes.
 */
using System;
using System.IO;
using System.Collections.Generic;

using SBUtils;
using SBASN1Tree;
using SBX509;
using SBAlgorithmIdentifier;
using SBCustomCertStorage;
using SBCRL;
using SBCRLStorage;
using SBOCSPClient;
using SBOCSPStorage;

using SBPKCS7Utils;

namespace SBPKCS7
{
	/// <summary>
	/// One message owns one instance of each content kind from construction until Destroy. A load
	/// fills only the one that FContentType ends up naming, and a save reads only that one. The
	/// others are not reset by a load.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPKCS7Message : TSBDisposableBase
	{
		/// <summary>
		/// Universal ASN.1 tag numbers. They are combined with the ASN1CONSTRUCTED (0x20) and
		/// ASN1CONTEXT (0x80) flags to form full tag ids. For example, SEQUENCE is checked as
		/// 0x20|0x10 = 0x30, SET as 0x31, a constructed context tag [0] as 0x80|0x20|0 = 0xA0, and
		/// [1] as 0xA1.
		/// </summary>
		private const Byte ASN1BOOLEAN = 1;
		private const Byte ASN1INTEGER = 2;
		private const Byte ASN1OCTET_STRING = 4;
		private const Byte ASN1OBJECT_IDENTIFIER = 6;
		private const Byte ASN1UTF8STRING = 12;
		private const Byte ASN1SEQUENCE = 16;
		private const Byte ASN1SET = 17;
		private const Byte ASN1IA5STRING = 22;
		private const Byte ASN1CONSTRUCTED = 0x20;
		private const Byte ASN1CONTEXT = 0x80;

		/// <summary>
		/// Return codes of the load and Process* methods. RESULT_SUCCESS is zero and every failure
		/// is one of the positive codes below, so callers compare the result against zero.
		/// </summary>
		private const Int32 RESULT_SUCCESS = 0;
		private const Int32 ERROR_INVALID_MESSAGE = 7681;
		private const Int32 ERROR_EMPTY_MESSAGE = 7682;
		private const Int32 ERROR_INVALID_CONTENT_INFO = 7683;
		private const Int32 ERROR_UNKNOWN_CONTENT_TYPE = 7684;
		private const Int32 ERROR_INVALID_DATA = 7685;
		private const Int32 ERROR_INVALID_ENVELOPED_DATA = 7686;
		private const Int32 ERROR_UNKNOWN_ENVELOPED_DATA_VERSION = 7687;
		private const Int32 ERROR_INVALID_ENCRYPTED_CONTENT = 7688;
		private const Int32 ERROR_INVALID_RECIPIENT_INFOS = 7689;
		private const Int32 ERROR_INVALID_RECIPIENT_INFO = 7690;
		private const Int32 ERROR_UNKNOWN_RECIPIENT_INFO_VERSION = 7691;
		private const Int32 ERROR_INVALID_ENCRYPTED_KEY = 7692;
		private const Int32 ERROR_INVALID_SIGNED_DATA = 7695;
		private const Int32 ERROR_UNKNOWN_SIGNED_DATA_VERSION = 7696;
		private const Int32 ERROR_INVALID_SIGNER_INFOS = 7697;
		private const Int32 ERROR_NO_SIGNER_LIST = 7700;
		private const Int32 ERROR_INVALID_DIGESTED_DATA = 7702;
		private const Int32 ERROR_UNKNOWN_DIGESTED_DATA_VERSION = 7703;
		private const Int32 ERROR_INVALID_ENCRYPTED_DATA = 7704;
		private const Int32 ERROR_UNKNOWN_ENCRYPTED_DATA_VERSION = 7705;
		private const Int32 ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA = 7706;
		private const Int32 ERROR_UNKNOWN_SIGNED_AND_ENVELOPED_DATA_VERSION = 7707;
		private const Int32 ERROR_INVALID_AUTHENTICATED_DATA = 7708;
		private const Int32 ERROR_UNKNOWN_AUTHENTICATED_DATA_VERSION = 7709;
		private const Int32 ERROR_INVALID_COMPRESSED_DATA = 7710;
		private const Int32 ERROR_INVALID_COMPRESSED_CONTENT = 7711;
		private const Int32 ERROR_INVALID_TIMESTAMPED_DATA = 7712;
		private const Int32 ERROR_UNKNOWN_TIMESTAMPED_DATA_VERSION = 7713;
		private const Int32 ERROR_UNSUPPORTED_MESSAGE = 7715;
		private const Int32 ERROR_INVALID_AUTH_ENVELOPED_DATA = 7716;
		private const Int32 ERROR_UNKNOWN_AUTH_ENVELOPED_DATA_VERSION = 7717;
		private const Int32 ERROR_INVALID_ORIGINATOR_INFO = 7718;

		/// <summary>
		/// ASN.1 tree of the whole message. Loading parses into it. Each save clears it and
		/// rebuilds it from the content objects before encoding, so a loaded tree does not survive
		/// a save.
		/// </summary>
		private TElASN1ConstrainedTag FMessage;
		private TSBPKCS7ContentType FContentType;
		/// <summary>
		/// Payload bytes for ctData. For ctUnknown it holds the whole encoded content.
		/// </summary>
		private Byte[] FData;
		/// <summary>
		/// Used only by SaveSignedData. True writes the signed content straight into the [0] tag;
		/// false wraps it in an OCTET STRING inside [0].
		/// </summary>
		private Boolean FUseImplicitContent;
		/// <summary>
		/// Chooses indefinite-length encoding for the outer and nested constructed tags that the
		/// Save* methods write. ProcessSignedData copies the length form of the loaded SignedData
		/// into it.
		/// </summary>
		private Boolean FUseUndefSize;
		private TElPKCS7EnvelopedData FEnvelopedData;
		private TElPKCS7CompressedData FCompressedData;
		private TElPKCS7SignedData FSignedData;
		private TElPKCS7DigestedData FDigestedData;
		private TElPKCS7EncryptedData FEncryptedData;
		private TElPKCS7SignedAndEnvelopedData FSignedAndEnvelopedData;
		private TElPKCS7AuthenticatedData FAuthenticatedData;
		private TElPKCS7TimestampedData FTimestampedData;
		private TElPKCS7AuthEnvelopedData FAuthEnvelopedData;
		/// <summary>
		/// When true, the first top-level tag of FMessage is taken as the content itself, with no
		/// ContentInfo SEQUENCE around it, and no OID is read.
		/// </summary>
		private Boolean FNoOuterContentInfo;
		/// <summary>
		/// When true, an unrecognized OID is kept as ctUnknown rather than failing with
		/// ERROR_UNKNOWN_CONTENT_TYPE.
		/// </summary>
		private Boolean FAllowUnknownContentTypes;
		/// <summary>
		/// OID bytes written for ctUnknown. While this is empty, SaveMessage's ctUnknown branch is
		/// not taken.
		/// </summary>
		private Byte[] FCustomContentType;

		/// <summary>
		/// Lets a typed reference be passed to FreeAndNil, which takes a ref Object. The value is
		/// moved into an Object local and freed there, and whatever FreeAndNil leaves in the local
		/// is cast back into the caller's reference.
		/// </summary>
		private static void FreeObject<T>(ref T Obj) where T : class
		{
			Object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		}

		/// <summary>
		/// Checks the outer ContentInfo: a SEQUENCE of an OID and an optional constructed field
		/// whose first child is the content. It then dispatches on the OID. The content tag passed
		/// on is null when the ContentInfo holds only its OID. ProcessData and ProcessUnknownData
		/// accept that as empty data, while the structured parsers return their invalid-data code.
		/// </summary>
		protected internal Int32 ProcessMessage()
		{
			Byte[] OID;
			TElASN1CustomTag Tag;
			TElASN1CustomTag MsgTag;
			Int32 ReturnCode;

			OID = SBUtils.__Global.EmptyArray();

			// Nothing was parsed into FMessage, so there is no content to inspect.
			if (FMessage.Count < 1)
			{
				return ERROR_EMPTY_MESSAGE;
			}

			if (!FNoOuterContentInfo)
			{
				MsgTag = FMessage.GetField(0);
				if (!MsgTag.CheckType((Byte)(ASN1CONSTRUCTED | ASN1SEQUENCE), true))
				{
					return ERROR_INVALID_CONTENT_INFO;
				}

				if (((TElASN1ConstrainedTag)MsgTag).Count < 1)
				{
					return ERROR_INVALID_CONTENT_INFO;
				}

				// The ContentInfo's first field must be a primitive OBJECT IDENTIFIER. On this
				// path Tag stays non-null and drives the dispatch below.
				Tag = ((TElASN1ConstrainedTag)MsgTag).GetField(0);
				if (Tag.IsConstrained || Tag.TagId != ASN1OBJECT_IDENTIFIER)
				{
					return ERROR_INVALID_CONTENT_INFO;
				}

				// The second field is the explicit wrapper. Only its constructed flag is checked,
				// not its tag number, and its first child becomes the content. A ContentInfo of
				// one field yields a null content tag.
				if (((TElASN1ConstrainedTag)MsgTag).Count >= 2)
				{
					MsgTag = ((TElASN1ConstrainedTag)MsgTag).GetField(1);
					if (!MsgTag.IsConstrained)
					{
						return ERROR_INVALID_CONTENT_INFO;
					}

					if (((TElASN1ConstrainedTag)MsgTag).Count < 1)
					{
						return ERROR_INVALID_CONTENT_INFO;
					}

					MsgTag = ((TElASN1ConstrainedTag)MsgTag).GetField(0);
				}
				else
				{
					MsgTag = null;
				}
			}	
			else
			{
				// With no ContentInfo there is no OID, so Tag is null and every test below falls
				// to the FContentType comparison. Example: FContentType = ctSignedData with
				// FMessage holding a bare SignedData SEQUENCE goes to ProcessSignedData.
				MsgTag = FMessage.GetField(0);
				Tag = null;
			}

			if (Tag != null)
			{
				OID = ((TElASN1SimpleTag)Tag).Content;
			}
			else
			{
				OID = SBUtils.__Global.EmptyArray();
			}

			// Each branch matches either the OID (when a ContentInfo was read) or the preset
			// FContentType (when it was not). It then sets FContentType to that kind, so after a
			// load the property reports what was actually parsed.
			if ((Tag != null && SBUtils.__Global.CompareContent(OID, __Global.SB_OID_PKCS7_DATA)) ||
				(Tag == null && FContentType == TSBPKCS7ContentType.ctData))
			{
				FContentType = TSBPKCS7ContentType.ctData;
				ReturnCode = ProcessData(MsgTag);
			}
			else
			if ((Tag != null && SBUtils.__Global.CompareContent(OID, __Global.SB_OID_PKCS7_SIGNED_DATA)) ||
				(Tag == null && FContentType == TSBPKCS7ContentType.ctSignedData))
			{
				FContentType = TSBPKCS7ContentType.ctSignedData;
				ReturnCode = ProcessSignedData(MsgTag);
			}
			else
			if ((Tag != null && SBUtils.__Global.CompareContent(OID, __Global.SB_OID_PKCS7_ENVELOPED_DATA)) ||
				(Tag == null && FContentType == TSBPKCS7ContentType.ctEnvelopedData))
			{
				FContentType = TSBPKCS7ContentType.ctEnvelopedData;
				ReturnCode = ProcessEnvelopedData(MsgTag);
			}
			else
			if ((Tag != null && SBUtils.__Global.CompareContent(OID, __Global.SB_OID_PKCS7_COMPRESSED_DATA)) ||
				(Tag == null && FContentType == TSBPKCS7ContentType.ctCompressedData))
			{
				FContentType = TSBPKCS7ContentType.ctCompressedData;
				ReturnCode = ProcessCompressedData(MsgTag);
			}
			else
			if ((Tag != null && SBUtils.__Global.CompareContent(OID, __Global.SB_OID_PKCS7_SIGNED_AND_ENVELOPED_DATA)) ||
				(Tag == null && FContentType == TSBPKCS7ContentType.ctSignedAndEnvelopedData))
			{
				FContentType = TSBPKCS7ContentType.ctSignedAndEnvelopedData;
				ReturnCode = ProcessSignedEnvelopedData(MsgTag);
			}
			else
			if ((Tag != null && SBUtils.__Global.CompareContent(OID, __Global.SB_OID_PKCS7_DIGESTED_DATA)) ||
				(Tag == null && FContentType == TSBPKCS7ContentType.ctDigestedData))
			{
				FContentType = TSBPKCS7ContentType.ctDigestedData;
				ReturnCode = ProcessDigestData(MsgTag);
			}
			else
			if ((Tag != null && SBUtils.__Global.CompareContent(OID, __Global.SB_OID_PKCS7_ENCRYPTED_DATA)) ||
				(Tag == null && FContentType == TSBPKCS7ContentType.ctEncryptedData))
			{
				FContentType = TSBPKCS7ContentType.ctEncryptedData;
				ReturnCode = ProcessEncryptedData(MsgTag);
			}
			else
			if ((Tag != null && SBUtils.__Global.CompareContent(OID, __Global.SB_OID_PKCS7_AUTHENTICATED_DATA)) ||
				(Tag == null && FContentType == TSBPKCS7ContentType.ctAuthenticatedData))
			{
				FContentType = TSBPKCS7ContentType.ctAuthenticatedData;
				ReturnCode = ProcessAuthenticatedData(MsgTag);
			}
			else
			if ((Tag != null && SBUtils.__Global.CompareContent(OID, __Global.SB_OID_PKCS7_TIMESTAMPED_DATA)) ||
				(Tag == null && FContentType == TSBPKCS7ContentType.ctTimestampedData))
			{
				FContentType = TSBPKCS7ContentType.ctTimestampedData;
				ReturnCode = ProcessTimestampedData(MsgTag);
			}
			else
			if ((Tag != null && SBUtils.__Global.CompareContent(OID, __Global.SB_OID_PKCS7_AUTH_ENVELOPED_DATA)) ||
				(Tag == null && FContentType == TSBPKCS7ContentType.ctAuthEnvelopedData))
			{
				FContentType = TSBPKCS7ContentType.ctAuthEnvelopedData;
				ReturnCode = ProcessAuthEnvelopedData(MsgTag);
			}
			else
			if (FAllowUnknownContentTypes)
			{
				FContentType = TSBPKCS7ContentType.ctUnknown;
				if (Tag != null)
				{
					FCustomContentType = OID;	
				}
				ReturnCode = ProcessUnknownData(MsgTag);
			}
			else
			{
				return ERROR_UNKNOWN_CONTENT_TYPE;
			}

			return ReturnCode;
		}

		/// <summary>
		/// Stores the payload for ctData. TagNum ignores the constructed bit, so both a primitive
		/// OCTET STRING and a constructed (segmented) one pass the check. The segmented form is
		/// flattened into FData.
		/// </summary>
		protected internal virtual Int32 ProcessData(TElASN1CustomTag Tag)
		{
			if (Tag == null)
			{
				SBUtils.__Global.SetLength(ref FData, 0);
				return 0;
			}


			if (Tag.TagNum != ASN1OCTET_STRING)
			{
				return ERROR_INVALID_DATA;
			}

			// SaveContentToBuffer is called twice. The first call sets Size to the length needed,
			// SetLength allocates that, and the second call fills the buffer. The final SetLength
			// trims FData to the size reported by the second call.
			if (Tag.IsConstrained)
			{	
				Int32 Size = 0;
				((TElASN1ConstrainedTag)Tag).SaveContentToBuffer(ref FData, 
					ref Size);
				SBUtils.__Global.SetLength(ref FData, Size);
				((TElASN1ConstrainedTag)Tag).SaveContentToBuffer(ref FData, 
					ref Size);
				SBUtils.__Global.SetLength(ref FData, Size);
			}
			else
			{
				// For a primitive OCTET STRING, the tag's Content array becomes FData directly.
				FData = ((TElASN1SimpleTag)Tag).Content;
			}
			return RESULT_SUCCESS;
		}


		/// <summary>
		/// Unlike ProcessData, a constructed unknown content is kept with its own tag and length
		/// (SaveToBuffer, not SaveContentToBuffer). A primitive one is also kept with its header.
		/// </summary>
		protected internal virtual Int32 ProcessUnknownData(TElASN1CustomTag Tag)
		{
			if (Tag == null)
			{
				SBUtils.__Global.SetLength(ref FData, 0);
				return 0;
			}

			// The same size-then-fill pairing as ProcessData, but on the tag itself rather than
			// its contents. SaveMessage depends on this when it writes FData with WriteHeader
			// turned off.
			Int32 Size = 0;
			Tag.SaveToBuffer(ref FData, ref Size);
			SBUtils.__Global.SetLength(ref FData, Size);
			Tag.SaveToBuffer(ref FData, ref Size);
			SBUtils.__Global.SetLength(ref FData, Size);
			return RESULT_SUCCESS;
		}

		/// <summary>
		/// Parses SignedData in this order: version INTEGER, digest-algorithm SET, encapsulated
		/// ContentInfo SEQUENCE, optional [0] certificates, optional [1] CRLs, and the signer-info
		/// SET. Version, digest algorithms, content and signer infos are required, hence the Count
		/// &lt; 4 rejection. The digest-algorithm SET is only type-checked here and not read.
		/// </summary>
		protected internal virtual Int32 ProcessSignedData(TElASN1CustomTag Tag)
		{
			Byte[] EnvelopedContentType;
			Byte[] ePrefix, ePostfix;
			Byte[] params_;
			Int32 ReturnCode;

			ePrefix = null;
			ePostfix = null;
			EnvelopedContentType = null;
			params_ = SBUtils.__Global.EmptyArray();
			// Cached raw encodings are reset first. A message without [0] or [1] fields then
			// leaves them empty, and SaveSignedData rebuilds those fields from storage instead of
			// reusing bytes from an earlier load.
			FSignedData.FEncodedCertificates = SBUtils.__Global.EmptyArray();
			FSignedData.FEncodedCRLs = SBUtils.__Global.EmptyArray();

			if (Tag == null || !Tag.IsConstrained || Tag.TagId != (ASN1CONSTRUCTED | ASN1SEQUENCE))
			{
				return ERROR_INVALID_SIGNED_DATA;
			}

			if (((TElASN1ConstrainedTag)Tag).Count < 4)
			{
				return ERROR_INVALID_SIGNED_DATA;
			}

			if (((TElASN1ConstrainedTag)Tag).GetField(0).IsConstrained || ((TElASN1ConstrainedTag)Tag).GetField(0).TagId != ASN1INTEGER)
			{
				return ERROR_INVALID_SIGNED_DATA;
			}

			// Copies the loaded SignedData's length form to FUseUndefSize. Saving this message
			// again then uses the same definite or indefinite form for every tag written with that
			// flag.
			FUseUndefSize = Tag.UndefSize;
			TElASN1SimpleTag VersionTag = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(0));
			params_ = VersionTag.Content;
			// Only the last byte of the INTEGER is read as the version, and it must be at most 5.
			// Example: content {0x03} gives version 3. Content {0x01, 0x02} passes as version 2,
			// because earlier bytes are not examined.
			if (params_ == null || params_.Length < 1 || params_[params_.Length - 1] > 5)
			{
				return ERROR_UNKNOWN_SIGNED_DATA_VERSION;
			}
			FSignedData.FVersion = params_[params_.Length - 1];
			if (!((TElASN1ConstrainedTag)Tag).GetField(1).IsConstrained || ((TElASN1ConstrainedTag)Tag).GetField(1).TagId != (ASN1CONSTRUCTED | ASN1SET))
			{
				return ERROR_INVALID_SIGNED_DATA;
			}

			if (!((TElASN1ConstrainedTag)Tag).GetField(2).IsConstrained || ((TElASN1ConstrainedTag)Tag).GetField(2).TagId != (ASN1CONSTRUCTED | ASN1SEQUENCE))
			{
				return ERROR_INVALID_SIGNED_DATA;
			}

			// Content parts from a previous load are dropped before ProcessContentInfo adds the
			// new ones. The message's ReadOnly flag is passed along with the target object.
			FSignedData.ClearContentParts();
			if (!__Global.ProcessContentInfo(((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(2)), 
				FSignedData, FMessage.ReadOnly, ref EnvelopedContentType))
			{
				return ERROR_INVALID_SIGNED_DATA;
			}

			FSignedData.ContentType = EnvelopedContentType;
			// Records the encoded bytes that surround the content inside the encapsulated
			// ContentInfo. SaveSignedData can then put that exact framing back around
			// RawMultipartContent.
			GetEnvelopedContentAffixes((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(2), 
				ref ePrefix, ref ePostfix);

			FSignedData.FEnvelopedContentPrefix = ePrefix;
			FSignedData.FEnvelopedContentPostfix = ePostfix;

			// Optional fields are recognized by tag: a [0] (0xA0) at index 3 means certificates.
			// Count > 4 is required so that a signer-info SET still follows. A [0] in the last
			// position falls through to the later branches and fails the SET test.
			if (((TElASN1ConstrainedTag)Tag).GetField(3).IsConstrained
				&& ((TElASN1ConstrainedTag)Tag).GetField(3).TagId == (ASN1CONSTRUCTED | ASN1CONTEXT | 0) && ((TElASN1ConstrainedTag)Tag).Count > 4)
			{
				// Certificates are loaded into storage. The whole [0] field, header included, is
				// kept as raw bytes in FEncodedCertificates through the size-then-fill call. An
				// exception is rethrown when DefaultExceptionHandler says so; otherwise it becomes
				// ERROR_INVALID_SIGNED_DATA.
				try
				{
					ProcessCertificates(((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(3)), 
						FSignedData.FCertStorage);

					Int32 I = 0;
					((TElASN1ConstrainedTag)Tag).GetField(3).SaveToBuffer(ref FSignedData.FEncodedCertificates,
						ref I);
					SBUtils.__Global.SetLength(ref FSignedData.FEncodedCertificates, I);
					((TElASN1ConstrainedTag)Tag).GetField(3).SaveToBuffer(ref FSignedData.FEncodedCertificates,
						ref I);
					SBUtils.__Global.SetLength(ref FSignedData.FEncodedCertificates, I);
				}
				catch (Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
						throw;

					return ERROR_INVALID_SIGNED_DATA;
				}

				// After certificates, a [1] (0xA1) at index 4 holds CRLs and OCSP responses. Count
				// > 5 again keeps room for the signer-info SET at index 5. Without that [1], index
				// 4 itself must be the signer-info SET.
				if (((TElASN1ConstrainedTag)Tag).GetField(4).IsConstrained
					&& ((TElASN1ConstrainedTag)Tag).GetField(4).TagId == (ASN1CONSTRUCTED | ASN1CONTEXT | 1) && ((TElASN1ConstrainedTag)Tag).Count > 5)
				{
					//process crls
					try
					{
						//have crls
						ProcessCRLs(((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(4)),
							FSignedData.FCRLStorage, FSignedData.FOCSPStorage);

						Int32 I = 0;
						((TElASN1ConstrainedTag)Tag).GetField(4).SaveToBuffer(ref FSignedData.FEncodedCRLs,
							ref I);
						SBUtils.__Global.SetLength(ref FSignedData.FEncodedCRLs, I);
						((TElASN1ConstrainedTag)Tag).GetField(4).SaveToBuffer(ref FSignedData.FEncodedCRLs,
							ref I);
						SBUtils.__Global.SetLength(ref FSignedData.FEncodedCRLs, I);
					}
					catch (Exception E)
					{
						if (SBUtils.__Global.DefaultExceptionHandler(E))
							throw;

						return ERROR_INVALID_SIGNED_DATA;
					}

					if (((TElASN1ConstrainedTag)Tag).GetField(5).IsConstrained
						&& ((TElASN1ConstrainedTag)Tag).GetField(5).TagId == (ASN1CONSTRUCTED | ASN1SET))
					{
						ReturnCode = ProcessSignerInfos(((TElASN1ConstrainedTag)Tag).GetField(5), FSignedData.FSignerList);
					}
					else
					{
						return ERROR_INVALID_SIGNED_DATA;
					}				
				}
				else
				if (((TElASN1ConstrainedTag)Tag).GetField(4).IsConstrained
					&& ((TElASN1ConstrainedTag)Tag).GetField(4).TagId == (ASN1CONSTRUCTED | ASN1SET))
				{
					ReturnCode = ProcessSignerInfos(((TElASN1ConstrainedTag)Tag).GetField(4), FSignedData.FSignerList);
				}
				else
				{
					return ERROR_INVALID_SIGNED_DATA;
				}
			}
			else
			if (((TElASN1ConstrainedTag)Tag).GetField(3).IsConstrained
				&& ((TElASN1ConstrainedTag)Tag).GetField(3).TagId == (ASN1CONSTRUCTED | ASN1CONTEXT | 1) && ((TElASN1ConstrainedTag)Tag).Count > 4)
			{
				//have crls
				if (((TElASN1ConstrainedTag)Tag).GetField(4).IsConstrained
					&& ((TElASN1ConstrainedTag)Tag).GetField(4).TagId == (ASN1CONSTRUCTED | ASN1SET))
				{
					// With a [1] at index 3 and no certificates, the signer-info SET must be at
					// index 4.
					ReturnCode = ProcessSignerInfos(((TElASN1ConstrainedTag)Tag).GetField(4), FSignedData.FSignerList);
				}
				else
				{
					return ERROR_INVALID_SIGNED_DATA;
				}				
			}
			else
			if (((TElASN1ConstrainedTag)Tag).GetField(3).IsConstrained
				&& ((TElASN1ConstrainedTag)Tag).GetField(3).TagId == (ASN1CONSTRUCTED | ASN1SET))
			{
				// Neither optional field is present, so the signer infos sit directly at index 3.
				ReturnCode = ProcessSignerInfos(((TElASN1ConstrainedTag)Tag).GetField(3), FSignedData.FSignerList);
			}
			else
			{
				return ERROR_INVALID_SIGNED_DATA;
			}			

			// ReturnCode is whatever ProcessSignerInfos returned, so a bad signer info surfaces
			// its own code rather than ERROR_INVALID_SIGNED_DATA.
			return ReturnCode;
		}

		/// <summary>
		/// Parses EnvelopedData with a moving index I: version, optional [0] originator info,
		/// recipient-info SET, encrypted-content-info SEQUENCE, and optional [1] unprotected
		/// attributes. Version, recipients and encrypted content are all required, which is what
		/// the Count &lt; 3 check enforces.
		/// </summary>
		protected internal virtual Int32 ProcessEnvelopedData(TElASN1CustomTag Tag)
		{
			Int32 ReturnCode;
			Int32 I;

			if (Tag == null || !Tag.IsConstrained || Tag.TagId != (ASN1CONSTRUCTED | ASN1SEQUENCE))
			{
				return ERROR_INVALID_ENVELOPED_DATA;
			}

			if (((TElASN1ConstrainedTag)Tag).Count < 3)
			{
				return ERROR_INVALID_ENVELOPED_DATA;
			}

			if (((TElASN1ConstrainedTag)Tag).GetField(0).IsConstrained 
				|| ((TElASN1ConstrainedTag)Tag).GetField(0).TagId != ASN1INTEGER)
			{
				return ERROR_INVALID_ENVELOPED_DATA;
			}

			TElASN1SimpleTag VersionTag = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(0));
			if (VersionTag.Content == null || VersionTag.Content.Length < 1)
			{
				return ERROR_INVALID_ENVELOPED_DATA;
			}
			// Only versions 0 and 2 are accepted, judged by the INTEGER's last byte.
			if (VersionTag.Content[VersionTag.Content.Length - 1] != 0 &&
				VersionTag.Content[VersionTag.Content.Length - 1] != 2)
			{
				return ERROR_UNKNOWN_ENVELOPED_DATA_VERSION;
			}

			I = 1;

			// Originator info is detected only by its constructed [0] tag. When it is present,
			// every later field moves one index on. Example: with originator info, recipients are
			// at index 2 and encrypted content at 3; without it, at 1 and 2.
			if (((TElASN1ConstrainedTag)Tag).GetField(I).CheckType((Byte)(ASN1CONTEXT | ASN1CONSTRUCTED | 0), true))
			{
				ReturnCode = ProcessOriginatorInfo(((TElASN1ConstrainedTag)Tag).GetField(I), FEnvelopedData.FOriginatorCertificates, FEnvelopedData.FOriginatorCRLs);
				if (ReturnCode != RESULT_SUCCESS)
					return ReturnCode;
				I++;
			}

			ReturnCode = ProcessRecipientInfos(
				(TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(I), 
					FEnvelopedData.FRecipientList);
			
			if (ReturnCode != RESULT_SUCCESS)
				return ReturnCode;

			I++;
			if (I >= ((TElASN1ConstrainedTag)Tag).Count || !((TElASN1ConstrainedTag)Tag).GetField(I).IsConstrained || ((TElASN1ConstrainedTag)Tag).GetField(I).TagId != (ASN1CONSTRUCTED | ASN1SEQUENCE))
			{
				return ERROR_INVALID_ENVELOPED_DATA;
			}

			ReturnCode = ProcessEncryptedContentInfo(
				(TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(I), 
				FEnvelopedData.EncryptedContent);
	
			// If the encrypted content was the last field, the method returns that field's result.
			// Any further field must be the [1] unprotected attributes, which are parsed into
			// FUnprotectedAttributes.
			I++;
			if (I >= ((TElASN1ConstrainedTag)Tag).Count)
				return ReturnCode;

			if (!((TElASN1ConstrainedTag)Tag).GetField(I).CheckType((Byte)(ASN1CONTEXT | ASN1CONSTRUCTED | 1), true))
			{
				return ERROR_INVALID_ENVELOPED_DATA;
			}

			return SBPKCS7Utils.__Global.ProcessAttributes(((TElASN1ConstrainedTag)Tag).GetField(I), FEnvelopedData.FUnprotectedAttributes);
		}

		/// <summary>
		/// Accepts only the exact three-field form: a version INTEGER equal to a single 0 byte, an
		/// algorithm SEQUENCE whose first element is the zlib compression OID, and an
		/// encapsulated-content SEQUENCE of an OID and a constructed [0]. The compressed bytes are
		/// not inflated here; their pieces are queued as content parts of FCompressedData.
		/// </summary>
		protected internal virtual Int32 ProcessCompressedData(TElASN1CustomTag Tag)
		{
			if (Tag == null || !Tag.CheckType((Byte)(ASN1CONSTRUCTED | ASN1SEQUENCE), true)
				|| ((TElASN1ConstrainedTag)Tag).Count != 3)
			{
				return ERROR_INVALID_COMPRESSED_DATA;
			}

			// The version content is compared with a one-byte array holding 0, and any other
			// content is rejected. FVersion is then set to 0 directly.
			if (!((TElASN1ConstrainedTag)Tag).GetField(0).CheckType(ASN1INTEGER, false)
				|| !SBUtils.__Global.CompareContent(((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(0)).Content, SBUtils.__Global.GetByteArrayFromByte((Byte)0)))
			{
				return ERROR_INVALID_COMPRESSED_DATA;
			}
			FCompressedData.FVersion = 0;
			if (!((TElASN1ConstrainedTag)Tag).GetField(1).CheckType((Byte)(ASN1CONSTRUCTED | ASN1SEQUENCE), true) ||
				!((TElASN1ConstrainedTag)Tag).GetField(2).CheckType((Byte)(ASN1CONSTRUCTED | ASN1SEQUENCE), true))
			{
				return ERROR_INVALID_COMPRESSED_DATA;
			}
			TElASN1ConstrainedTag AlgorithmTag = ((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(1));
			if (AlgorithmTag.Count < 1 || !AlgorithmTag.GetField(0).CheckType(ASN1OBJECT_IDENTIFIER, false)
				|| !SBUtils.__Global.CompareContent(((TElASN1SimpleTag)AlgorithmTag.GetField(0)).Content, __Global.SB_OID_PKCS7_COMPRESSION_ZLIB))
			{
				return ERROR_INVALID_COMPRESSED_DATA;
			}

			TElASN1ConstrainedTag ContentTag = ((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(2));
			// The inner content's OID is kept as FCompressedData.ContentType. Nothing in the
			// algorithm SEQUENCE after the zlib OID is read.
			if (ContentTag.Count < 2 || !ContentTag.GetField(0).CheckType(ASN1OBJECT_IDENTIFIER, false)
					|| !ContentTag.GetField(1).CheckType((Byte)(ASN1CONSTRUCTED | ASN1CONTEXT | 0), true))
			{
				return ERROR_INVALID_COMPRESSED_DATA;
			}
			FCompressedData.ContentType = ((TElASN1SimpleTag)ContentTag.GetField(0)).Content;
			if (ContentTag.GetField(1).IsConstrained)
			{
				// Each child of [0] is either a constructed OCTET STRING (0x24) whose children
				// must all be primitive OCTET STRINGs, or a primitive OCTET STRING. Every
				// primitive piece's DataSource is added in order. Example: [0] { 0x24 { a, b }, c
				// } yields parts a, b, c. A constructed piece nested inside 0x24 fails with
				// ERROR_INVALID_COMPRESSED_CONTENT.
				for(int i = 0; i < ((TElASN1ConstrainedTag)ContentTag.GetField(1)).Count; i++)
				{
					if (((TElASN1ConstrainedTag)ContentTag.GetField(1)).GetField(i).CheckType((Byte)(ASN1CONSTRUCTED | ASN1OCTET_STRING), true))
					{
						TElASN1ConstrainedTag ConstrainedPart = ((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)ContentTag.GetField(1)).GetField(i));
						for(int j = 0; j < ConstrainedPart.Count; j++)
						{
							if (!ConstrainedPart.GetField(j).CheckType(ASN1OCTET_STRING, false))
							{
								return ERROR_INVALID_COMPRESSED_CONTENT;
							}
							FCompressedData.AddContentPart(((TElASN1SimpleTag)ConstrainedPart.GetField(j)).DataSource);
						}
					}
					else
					{
						if (!((TElASN1ConstrainedTag)ContentTag.GetField(1)).GetField(i).CheckType(ASN1OCTET_STRING, false))
						{
							return ERROR_INVALID_COMPRESSED_CONTENT;
						}
						FCompressedData.AddContentPart(((TElASN1SimpleTag)((TElASN1ConstrainedTag)ContentTag.GetField(1)).GetField(i)).DataSource);
					}
				}
			}
			else
			{
				FCompressedData.AddContentPart(((TElASN1SimpleTag)ContentTag.GetField(1)).DataSource);
			}
			return RESULT_SUCCESS;
		}

		/// <summary>
		/// Parses SignedAndEnvelopedData: version, recipient-info SET at 1, a digest-algorithm
		/// field at 2 that is not examined, encrypted-content-info at 3, optional [0] certificates,
		/// optional [1] CRLs, then signer infos. Five fields are the minimum, and from index 4 the
		/// same index shifting as in ProcessSignedData applies.
		/// </summary>
		protected internal virtual Int32 ProcessSignedEnvelopedData(TElASN1CustomTag Tag)
		{
			Int32 ReturnCode;
			FSignedAndEnvelopedData.FEncodedCertificates = SBUtils.__Global.EmptyArray();
			FSignedAndEnvelopedData.FEncodedCRLs = SBUtils.__Global.EmptyArray();

			if (Tag == null || !Tag.IsConstrained || Tag.TagId != (ASN1CONSTRUCTED | ASN1SEQUENCE))
			{
				return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;
			}

			if (((TElASN1ConstrainedTag)Tag).Count < 5)
			{
				return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;
			}

			if (((TElASN1ConstrainedTag)Tag).GetField(0).IsConstrained 
				|| ((TElASN1ConstrainedTag)Tag).GetField(0).TagId != ASN1INTEGER)
			{
				return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;
			}

			// The version INTEGER's content must be exactly the single byte 0x01. Anything else
			// returns ERROR_UNKNOWN_SIGNED_AND_ENVELOPED_DATA_VERSION.
			if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(0)).Content, SBUtils.__Global.BytesOfString("\x1")))
			{
				return ERROR_UNKNOWN_SIGNED_AND_ENVELOPED_DATA_VERSION;
			}

			if (!((TElASN1ConstrainedTag)Tag).GetField(1).IsConstrained 
				|| ((TElASN1ConstrainedTag)Tag).GetField(1).TagId != (ASN1CONSTRUCTED | ASN1SET))
			{
				return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;
			}

			ReturnCode = ProcessRecipientInfos(
				(TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(1), 
					FSignedAndEnvelopedData.FRecipientList);
			
			if (ReturnCode != RESULT_SUCCESS)
				return ReturnCode;

			// Field 3 only has to be constructed here; ProcessEncryptedContentInfo then applies
			// its own SEQUENCE and field checks.
			if (!((TElASN1ConstrainedTag)Tag).GetField(3).IsConstrained)
			{
				return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;
			}
						
			ReturnCode = ProcessEncryptedContentInfo(
				(TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(3), 
				FSignedAndEnvelopedData.FEncryptedContent);

			if (ReturnCode != RESULT_SUCCESS)
			{
				return ReturnCode;
			}

			if (!((TElASN1ConstrainedTag)Tag).GetField(4).IsConstrained)
			{
				return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;
			}

			// Certificates at index 4 need Count > 5 so that a signer-info field remains. Their
			// raw [0] encoding is cached in FEncodedCertificates for SaveSignedAndEnvelopedData,
			// and exceptions follow the same DefaultExceptionHandler rule as in ProcessSignedData.
			if (((TElASN1ConstrainedTag)Tag).GetField(4).TagId == (ASN1CONSTRUCTED | ASN1CONTEXT | 0) && ((TElASN1ConstrainedTag)Tag).Count > 5)
			{
				//have certs
				try
				{
					ProcessCertificates(((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(4)), 
						FSignedAndEnvelopedData.FCertStorage);

					Int32 I = 0;
					((TElASN1ConstrainedTag)Tag).GetField(4).SaveToBuffer(ref FSignedAndEnvelopedData.FEncodedCertificates,
						ref I);
					SBUtils.__Global.SetLength(ref FSignedAndEnvelopedData.FEncodedCertificates, I);
					((TElASN1ConstrainedTag)Tag).GetField(4).SaveToBuffer(ref FSignedAndEnvelopedData.FEncodedCertificates,
						ref I);
					SBUtils.__Global.SetLength(ref FSignedAndEnvelopedData.FEncodedCertificates, I);
				}
				catch (Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
						throw;

					return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;
				}
				// CRLs at index 5 require Count > 6, which leaves index 6 for the signer infos.
				// Otherwise index 5 must itself be the signer-info SET.
				if (((TElASN1ConstrainedTag)Tag).GetField(5).TagId == (ASN1CONSTRUCTED | ASN1CONTEXT | 1) && ((TElASN1ConstrainedTag)Tag).Count > 6)
				{
					//process crls
					try
					{
						//have crls
						ProcessCRLs(((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(5)),
							FSignedAndEnvelopedData.FCRLStorage, FSignedAndEnvelopedData.FOCSPStorage);

						Int32 I = 0;
						((TElASN1ConstrainedTag)Tag).GetField(5).SaveToBuffer(ref FSignedAndEnvelopedData.FEncodedCRLs,
							ref I);
						SBUtils.__Global.SetLength(ref FSignedAndEnvelopedData.FEncodedCRLs, I);
						((TElASN1ConstrainedTag)Tag).GetField(5).SaveToBuffer(ref FSignedAndEnvelopedData.FEncodedCRLs,
							ref I);
						SBUtils.__Global.SetLength(ref FSignedAndEnvelopedData.FEncodedCRLs, I);
					}
					catch (Exception E)
					{
						if (SBUtils.__Global.DefaultExceptionHandler(E))
							throw;

						return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;
					}
					ReturnCode = ProcessSignerInfos(((TElASN1ConstrainedTag)Tag).GetField(6), FSignedAndEnvelopedData.FSignerList);
				}
				else
				if (((TElASN1ConstrainedTag)Tag).GetField(5).TagId == (ASN1CONSTRUCTED | ASN1SET))
				{
					ReturnCode = ProcessSignerInfos(((TElASN1ConstrainedTag)Tag).GetField(5), FSignedAndEnvelopedData.FSignerList);
				}
				else
				{
					return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;
				}
			}
			else
			if (((TElASN1ConstrainedTag)Tag).GetField(4).TagId == (ASN1CONSTRUCTED | ASN1CONTEXT | 1) && ((TElASN1ConstrainedTag)Tag).Count > 5)
			{
				// With a [1] at index 4 and no certificates, the signer-info SET must be the
				// constructed SET at index 5.
				if (!((TElASN1ConstrainedTag)Tag).GetField(5).IsConstrained
					|| ((TElASN1ConstrainedTag)Tag).GetField(5).TagId != (ASN1CONSTRUCTED | ASN1SET))
				{
					return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;
				}
			
				ReturnCode = ProcessSignerInfos(((TElASN1ConstrainedTag)Tag).GetField(5), FSignedAndEnvelopedData.FSignerList);
			}
			else
			if (((TElASN1ConstrainedTag)Tag).GetField(4).TagId == (ASN1CONSTRUCTED | ASN1SET))
			{
				// No optional fields: the signer infos directly follow the encrypted content, at
				// index 4.
				ReturnCode = ProcessSignerInfos(((TElASN1ConstrainedTag)Tag).GetField(4), FSignedAndEnvelopedData.FSignerList);
			}
			else
			{
				return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;
			}

			return ReturnCode;
		}

		/// <summary>
		/// Validates DigestedData: version 0, algorithm, content info, and digest OCTET STRING,
		/// exactly four fields. The digest algorithm, content and digest are stored.
		/// </summary>
		protected internal virtual Int32 ProcessDigestData(TElASN1CustomTag Tag)
		{
			Byte[] ePrefix;
			Byte[] OID;

			ePrefix = null;
			OID = null;

			if (Tag == null || !Tag.IsConstrained || Tag.TagId != (ASN1CONSTRUCTED | ASN1SEQUENCE))
			{
				return ERROR_INVALID_DIGESTED_DATA;
			}

			if (((TElASN1ConstrainedTag)Tag).Count != 4)
			{
				return ERROR_INVALID_DIGESTED_DATA;
			}

			if (((TElASN1ConstrainedTag)Tag).GetField(0).TagId != ASN1INTEGER
				|| ((TElASN1ConstrainedTag)Tag).GetField(0).IsConstrained)
			{
				return ERROR_INVALID_DIGESTED_DATA;
			}

			if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(0)).Content, SBUtils.__Global.GetByteArrayFromByte((Byte)0)))
			{
				return ERROR_UNKNOWN_DIGESTED_DATA_VERSION;
			}

			// A failing algorithm identifier returns that helper's own code rather than
			// ERROR_INVALID_DIGESTED_DATA.
			Int32 ReturnCode = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(((TElASN1ConstrainedTag)Tag).GetField(1), ref 
				FDigestedData.FDigestAlgorithm, ref FDigestedData.FDigestAlgorithmParams, false);
			if (ReturnCode != RESULT_SUCCESS)
			{
				return ReturnCode;
			}

			if (!((TElASN1ConstrainedTag)Tag).GetField(2).IsConstrained)
			{
				return ERROR_INVALID_DIGESTED_DATA;
			}
			// This is a two-pass call to ProcessContentInfo to size ePrefix and then fill it. The
			// bytes it yields become the content of FDigestedData. The OID is not stored.
			Int32 I = 0;
			SBUtils.__Global.SetLength(ref ePrefix, I);
			__Global.ProcessContentInfo(((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(2)), ref 
				ePrefix, ref I, ref OID);
			SBUtils.__Global.SetLength(ref ePrefix, I);
			if (!__Global.ProcessContentInfo(((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(2)), ref 
				ePrefix, ref I, ref OID))
			{
				return ERROR_INVALID_DIGESTED_DATA;
			}
			SBUtils.__Global.SetLength(ref ePrefix, I);
			FDigestedData.FContent = ePrefix;
				

			if (((TElASN1ConstrainedTag)Tag).GetField(3).IsConstrained || ((TElASN1ConstrainedTag)Tag).GetField(3).TagId != ASN1OCTET_STRING)
			{
				return ERROR_INVALID_DIGESTED_DATA;
			}

			// The digest bytes are stored as read. Nothing here recomputes the digest or compares
			// it with the content.
			FDigestedData.FDigest = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(3)).Content;
			return 0;
		}

		/// <summary>
		/// EncryptedData must have exactly two fields: a version equal to a single 0 byte, and a
		/// constructed encrypted-content-info. Whatever ProcessEncryptedContentInfo returns is
		/// passed back unchanged.
		/// </summary>
		protected internal virtual Int32 ProcessEncryptedData(TElASN1CustomTag Tag)
		{
			Int32 ReturnCode;

			if (Tag == null || !Tag.IsConstrained || Tag.TagId != (ASN1CONSTRUCTED | ASN1SEQUENCE))
			{
				return ERROR_INVALID_ENCRYPTED_DATA;
			}

			if (((TElASN1ConstrainedTag)Tag).Count != 2)
			{
				return ERROR_INVALID_ENCRYPTED_DATA;
			}

			if (((TElASN1ConstrainedTag)Tag).GetField(0).IsConstrained || ((TElASN1ConstrainedTag)Tag).GetField(0).TagId != ASN1INTEGER)
			{
				return ERROR_INVALID_ENCRYPTED_DATA;
			}
			
			if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(0)).Content, SBUtils.__Global.GetByteArrayFromByte((Byte)0)))
			{
				return ERROR_UNKNOWN_ENCRYPTED_DATA_VERSION;
			}

			if (!((TElASN1ConstrainedTag)Tag).GetField(1).IsConstrained)
			{
				return ERROR_INVALID_ENCRYPTED_DATA;
			}

			ReturnCode = ProcessEncryptedContentInfo(
				(TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(1), 
				FEncryptedData.FEncryptedContent);
			
			return ReturnCode;
		}

		protected internal virtual Int32 ProcessAuthenticatedData(TElASN1CustomTag Tag)
		{
			Int32 ReturnCode;
			Int32 I;

			if (Tag == null || !Tag.IsConstrained || Tag.TagId != (ASN1CONSTRUCTED | ASN1SEQUENCE))
			{
				return ERROR_INVALID_AUTHENTICATED_DATA;
			}

			I = 0;
			if (I >= ((TElASN1ConstrainedTag)Tag).Count || ((TElASN1ConstrainedTag)Tag).GetField(I).IsConstrained || ((TElASN1ConstrainedTag)Tag).GetField(I).TagId != ASN1INTEGER)
			{
				return ERROR_INVALID_AUTHENTICATED_DATA;
			}

			if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(I)).Content, SBUtils.__Global.GetByteArrayFromByte((Byte)0)))
			{
				return ERROR_UNKNOWN_AUTHENTICATED_DATA_VERSION;
			}

			I++;
			if (I >= ((TElASN1ConstrainedTag)Tag).Count)
			{
				return ERROR_INVALID_AUTHENTICATED_DATA;
			}

			if (((TElASN1ConstrainedTag)Tag).GetField(I).CheckType((Byte)(ASN1CONSTRUCTED | ASN1CONTEXT | 0), true))
			{
				ReturnCode = ProcessOriginatorInfo(((TElASN1ConstrainedTag)Tag).GetField(I), FAuthenticatedData.FOriginatorCertificates, FAuthenticatedData.FOriginatorCRLs);
				if (ReturnCode != RESULT_SUCCESS)
					return ReturnCode;
				I++;
			}

			if (I >= ((TElASN1ConstrainedTag)Tag).Count)
			{
				return ERROR_INVALID_AUTHENTICATED_DATA;
			}

			ReturnCode = ProcessRecipientInfos(
				(TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(I), 
					FAuthenticatedData.FRecipientList);
			
			if (ReturnCode != RESULT_SUCCESS)
				return ReturnCode;

			I++;
			if (I >= ((TElASN1ConstrainedTag)Tag).Count)
			{
				return ERROR_INVALID_AUTHENTICATED_DATA;
			}

			ReturnCode = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(
				((TElASN1ConstrainedTag)Tag).GetField(I), 
					ref FAuthenticatedData.FMacAlgorithm, ref FAuthenticatedData.FMacAlgorithmParams, false);
			if (ReturnCode != RESULT_SUCCESS)
			{
				return ReturnCode;
			}

			I++;
			if (I >= ((TElASN1ConstrainedTag)Tag).Count)
			{
				return ERROR_INVALID_AUTHENTICATED_DATA;
			}

			// The digest algorithm is recognized by its [1] tag id alone. It is parsed with the
			// final argument true, the only ProcessAlgorithmIdentifier call in this file that
			// passes true.
			if (((TElASN1ConstrainedTag)Tag).GetField(I).TagId == (ASN1CONSTRUCTED | ASN1CONTEXT | 1))
			{
				ReturnCode = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(
					((TElASN1ConstrainedTag)Tag).GetField(I), 
						ref FAuthenticatedData.FDigestAlgorithm, 
						ref FAuthenticatedData.FDigestAlgorithmParams, true);

				if (ReturnCode != RESULT_SUCCESS)
				{
					return ReturnCode;
				}

				I++;
			}


			if (I >= ((TElASN1ConstrainedTag)Tag).Count || !((TElASN1ConstrainedTag)Tag).GetField(I).IsConstrained)
			{
				return ERROR_INVALID_AUTHENTICATED_DATA;
			}

			// Content parts are cleared before the ContentInfo is parsed. Its OID is written
			// straight into the FContentType of the authenticated-data object, not into this
			// message's FContentType.
			FAuthenticatedData.ClearContentParts();
			if (!__Global.ProcessContentInfo(((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(I)), 
				FAuthenticatedData, FMessage.ReadOnly, ref FAuthenticatedData.FContentType))
			{
				return ERROR_INVALID_AUTHENTICATED_DATA;
			}

			// Something must follow the ContentInfo, because the MAC is still required.
			I++;
			if (I >= ((TElASN1ConstrainedTag)Tag).Count)
			{
				return ERROR_INVALID_AUTHENTICATED_DATA;
			}

			// Authenticated attributes are optional; when present, they move the MAC one index
			// further.
			if (((TElASN1ConstrainedTag)Tag).GetField(I).TagId == (ASN1CONSTRUCTED | ASN1CONTEXT | 2) && ((TElASN1ConstrainedTag)Tag).GetField(I).IsConstrained)
			{
				ReturnCode = SBPKCS7Utils.__Global.ProcessAttributes(((TElASN1ConstrainedTag)Tag).GetField(I), FAuthenticatedData.FAuthenticatedAttributes);
				if (ReturnCode != RESULT_SUCCESS)
				{
					return ReturnCode;
				}
				I++;
			}

			if (I >= ((TElASN1ConstrainedTag)Tag).Count || ((TElASN1ConstrainedTag)Tag).GetField(I).TagId != ASN1OCTET_STRING || ((TElASN1ConstrainedTag)Tag).GetField(I).IsConstrained)
			{
				return ERROR_INVALID_AUTHENTICATED_DATA;
			}

			FAuthenticatedData.FMac = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(I)).Content;
			I++;
			// Only one field after the MAC is examined, and it must be the [3] unauthenticated
			// attributes. Their parse result becomes the method's result.
			if (I < ((TElASN1ConstrainedTag)Tag).Count)
			{
				if (!((TElASN1ConstrainedTag)Tag).GetField(I).IsConstrained || ((TElASN1ConstrainedTag)Tag).GetField(I).TagId != (ASN1CONSTRUCTED | ASN1CONTEXT | 3))
				{
					return ERROR_INVALID_AUTHENTICATED_DATA;
				}

				return SBPKCS7Utils.__Global.ProcessAttributes(((TElASN1ConstrainedTag)Tag).GetField(I), FAuthenticatedData.FUnauthenticatedAttributes);
			}

			return RESULT_SUCCESS;

		}

		/// <summary>
		/// Parses TimeStampedData: version 1, optional IA5String data URI, optional metadata
		/// SEQUENCE, optional content OCTET STRING, and a final [0] holding the timestamps. The I
		/// &lt; CT.Count - 1 guards reserve the last field for that [0], so an optional field is
		/// taken only when something still follows it.
		/// </summary>
		protected internal virtual Int32 ProcessTimestampedData(TElASN1CustomTag Tag)
		{
			Byte[] buff = null;
			TElASN1ConstrainedTag CT;
			TElASN1ConstrainedTag CCurTimestamp;
			int MDIdx;
			int TSIdx;
			int tstmp_idx;

			if (Tag == null || !Tag.IsConstrained || Tag.TagId != (ASN1CONSTRUCTED | ASN1SEQUENCE))
			{
				return ERROR_INVALID_TIMESTAMPED_DATA;
			}
			int I = 0;

			CT = ((TElASN1ConstrainedTag)(Tag));
			if (I >= CT.Count || CT.GetField(I).IsConstrained || CT.GetField(I).TagId != ASN1INTEGER)
			{
				return ERROR_INVALID_TIMESTAMPED_DATA;
			}

			
			// The version must match the one-byte array holding 1.
			if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)(CT.GetField(I))).Content, SBUtils.__Global.GetByteArrayFromByte((Byte)1)))
			{
				return ERROR_UNKNOWN_TIMESTAMPED_DATA_VERSION;
			}
			I = I + 1;

			if(I < CT.Count && CT.GetField(I).CheckType(ASN1IA5STRING, false))
			{
				FTimestampedData.DataURI = ((TElASN1SimpleTag)(CT.GetField(I))).Content;
				I = I + 1;
			}
			else
			{
				FTimestampedData.DataURI = SBUtils.__Global.EmptyArray();
			}

			if(I < CT.Count - 1 && CT.GetField(I).CheckType((Byte)(ASN1CONSTRUCTED | ASN1SEQUENCE), true))
			{
				FTimestampedData.MetaDataAvailable = true;
				CT = ((TElASN1ConstrainedTag)(CT.GetField(I)));

				if(CT.Count < 1 || !CT.GetField(0).CheckType(ASN1BOOLEAN, false))
				{
					return ERROR_INVALID_TIMESTAMPED_DATA;
				}

				FTimestampedData.HashProtected = SBASN1Tree.__Global.ASN1ReadBoolean(((TElASN1SimpleTag)(CT.GetField(0))));
				MDIdx = 1;

				if(MDIdx < CT.Count && CT.GetField(MDIdx).CheckType(ASN1UTF8STRING, false))
				{
					FTimestampedData.FileName = ((TElASN1SimpleTag)(CT.GetField(MDIdx))).Content;
					MDIdx = MDIdx + 1;
				}
				else
				{
					FTimestampedData.FileName = SBUtils.__Global.EmptyArray();
				}

				if(MDIdx < CT.Count && CT.GetField(MDIdx).CheckType(ASN1IA5STRING, false))
				{
					FTimestampedData.MediaType = ((TElASN1SimpleTag)(CT.GetField(MDIdx))).Content;
					MDIdx = MDIdx + 1;
				}
				else
				{
					FTimestampedData.MediaType = SBUtils.__Global.EmptyArray();
				}

				if(MDIdx < (CT.Count - 1) && !CT.GetField(MDIdx).CheckType((Byte)(ASN1CONSTRUCTED | ASN1SET), true))
				{
					return ERROR_INVALID_TIMESTAMPED_DATA;
				}

				CT = ((TElASN1ConstrainedTag)(Tag));
				I = I + 1;
			}
			else
			{
				FTimestampedData.MetaDataAvailable = false;
			}

			// Parts from a previous load are dropped. An OCTET STRING before the final field
			// becomes the single content part.
			FTimestampedData.ClearContentParts();

			if(I < CT.Count - 1 && CT.GetField(I).CheckType(ASN1OCTET_STRING, false))
			{
				FTimestampedData.AddContentPart(((TElASN1SimpleTag)(CT.GetField(I))).DataSource);
				I = I + 1;
			}


			if(I != CT.Count - 1 || !CT.GetField(I).CheckType((Byte)(ASN1CONSTRUCTED | ASN1CONTEXT | 0), true))
			{
				return ERROR_INVALID_TIMESTAMPED_DATA;
			}

			CT = ((TElASN1ConstrainedTag)(CT.GetField(I)));

			// Each timestamp entry must be a SEQUENCE whose first child is a SEQUENCE. The entry
			// is added before its fields are copied, so a failure on a later child leaves a partly
			// filled entry in FTimestampedData.
			FTimestampedData.ClearTimestamps();
			for (TSIdx = 0; TSIdx < CT.Count; TSIdx++)
			{
				if(!CT.GetField(TSIdx).CheckType((Byte)(ASN1CONSTRUCTED | ASN1SEQUENCE), true))
				{
					return ERROR_INVALID_TIMESTAMPED_DATA;
				}
				CCurTimestamp = ((TElASN1ConstrainedTag)(CT.GetField(TSIdx)));

				if(CCurTimestamp.Count < 1 || !CCurTimestamp.GetField(0).CheckType((Byte)(ASN1CONSTRUCTED | ASN1SEQUENCE), true))
				{
					return ERROR_INVALID_TIMESTAMPED_DATA;
				}

				tstmp_idx = FTimestampedData.AddTimestamp();

				// The first child's full encoding, header included, is stored in EncodedTimestamp
				// as a copy, because buff is reused for the following fields.
				Int32 I2 = 0;
				((TElASN1ConstrainedTag)(CCurTimestamp.GetField(0))).SaveToBuffer(ref buff, 0, ref I2);
				SBUtils.__Global.SetLength(ref buff, I2);
				((TElASN1ConstrainedTag)(CCurTimestamp.GetField(0))).SaveToBuffer(ref buff, 0, ref I2);
				SBUtils.__Global.SetLength(ref buff, I2);


				FTimestampedData[tstmp_idx].EncodedTimestamp = SBUtils.__Global.CloneArray(buff);

				// An entry may have at most two children, and the optional second one must be a
				// SEQUENCE; it is stored as EncodedCRL. The whole entry is then encoded and stored
				// as EncodedValue.
				if(CCurTimestamp.Count > 1)
				{
					if(CCurTimestamp.Count > 2 || !CCurTimestamp.GetField(1).CheckType((Byte)(ASN1CONSTRUCTED | ASN1SEQUENCE), true))
					{
						return ERROR_INVALID_TIMESTAMPED_DATA;
					}
					I2 = 0;
					CCurTimestamp.GetField(1).SaveToBuffer(ref buff, 0, ref I2);
					SBUtils.__Global.SetLength(ref buff, I2);
					CCurTimestamp.GetField(1).SaveToBuffer(ref buff, 0, ref I2);
					FTimestampedData[tstmp_idx].EncodedCRL = buff;
				}
				I2 = 0;
				((TElASN1ConstrainedTag)(CCurTimestamp)).SaveToBuffer(ref buff, 0, ref I2);
				SBUtils.__Global.SetLength(ref buff, I2);
				((TElASN1ConstrainedTag)(CCurTimestamp)).SaveToBuffer(ref buff, 0, ref I2);
				FTimestampedData[tstmp_idx].EncodedValue = buff;
			}
			SBUtils.__Global.ReleaseArray(ref buff);
			return RESULT_SUCCESS;
		}

		/// <summary>
		/// The same moving-index walk as ProcessAuthenticatedData, without the algorithm fields:
		/// version 0, optional [0] originator info, recipient-info SET, encrypted-content-info,
		/// optional [2] authenticated attributes, MAC OCTET STRING, and optional [3]
		/// unauthenticated attributes.
		/// </summary>
		protected internal virtual Int32 ProcessAuthEnvelopedData(TElASN1CustomTag Tag)
		{
			Int32 ReturnCode;
			Int32 I;

			if (Tag == null || !Tag.IsConstrained || Tag.TagId != (ASN1CONSTRUCTED | ASN1SEQUENCE))
			{
				return ERROR_INVALID_AUTH_ENVELOPED_DATA;
			}

			I = 0;
			if (I >= ((TElASN1ConstrainedTag)Tag).Count || ((TElASN1ConstrainedTag)Tag).GetField(I).IsConstrained 
				|| ((TElASN1ConstrainedTag)Tag).GetField(I).TagId != ASN1INTEGER)
			{
				return ERROR_INVALID_AUTH_ENVELOPED_DATA;
			}
						
			if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(I)).Content, 
				SBUtils.__Global.GetByteArrayFromByte((Byte)0)))
			{
				return ERROR_UNKNOWN_AUTH_ENVELOPED_DATA_VERSION;
			}

			I++;
			if (I >= ((TElASN1ConstrainedTag)Tag).Count)
			{
				return ERROR_INVALID_AUTH_ENVELOPED_DATA;
			}

			if (((TElASN1ConstrainedTag)Tag).GetField(I).CheckType((Byte)
				(ASN1CONTEXT | ASN1CONSTRUCTED | 0), true))
			{
				ReturnCode = ProcessOriginatorInfo(((TElASN1ConstrainedTag)Tag).GetField(I), 
					FAuthEnvelopedData.FOriginatorCertificates, 
					FAuthEnvelopedData.FOriginatorCRLs);

				if (ReturnCode != RESULT_SUCCESS)
				{
					return ReturnCode;
				}
				I++;
			}

			if (I >= ((TElASN1ConstrainedTag)Tag).Count)
			{
				return ERROR_INVALID_AUTH_ENVELOPED_DATA;
			}

			ReturnCode = ProcessRecipientInfos(
				(TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(I), 
					FAuthEnvelopedData.FRecipientList);
			
			if (ReturnCode != RESULT_SUCCESS)
				return ReturnCode;

			I++;
			// The encrypted-content-info only has to be constructed here;
			// ProcessEncryptedContentInfo applies its stricter checks.
			if (I >= ((TElASN1ConstrainedTag)Tag).Count || !((TElASN1ConstrainedTag)Tag).GetField(I).IsConstrained)
			{
				return ERROR_INVALID_AUTH_ENVELOPED_DATA;
			}

			ReturnCode = ProcessEncryptedContentInfo(
				(TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(I),
				FAuthEnvelopedData.FAuthEncryptedContent);

			if (ReturnCode != RESULT_SUCCESS)
			{
				return ReturnCode;
			}

			// A MAC must still follow, so running out of fields here is an error.
			I++;
			if (I >= ((TElASN1ConstrainedTag)Tag).Count)
			{
				return ERROR_INVALID_AUTH_ENVELOPED_DATA;
			}

			if (((TElASN1ConstrainedTag)Tag).GetField(I).TagId == (ASN1CONSTRUCTED | ASN1CONTEXT | 2) && ((TElASN1ConstrainedTag)Tag).GetField(I).IsConstrained)
			{
				ReturnCode = SBPKCS7Utils.__Global.ProcessAttributes(((TElASN1ConstrainedTag)Tag).GetField(I), FAuthEnvelopedData.FAuthenticatedAttributes);
				if (ReturnCode != RESULT_SUCCESS)
				{
					return ReturnCode;
				}
				I++;
			}

			if (I >= ((TElASN1ConstrainedTag)Tag).Count || ((TElASN1ConstrainedTag)Tag).GetField(I).TagId != ASN1OCTET_STRING || ((TElASN1ConstrainedTag)Tag).GetField(I).IsConstrained)
			{
				return ERROR_INVALID_AUTH_ENVELOPED_DATA;
			}

			// The MAC bytes are stored as read; this method does not check the MAC.
			FAuthEnvelopedData.FMac = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(I)).Content;
			I++;
			if (I < ((TElASN1ConstrainedTag)Tag).Count)
			{
				if (!((TElASN1ConstrainedTag)Tag).GetField(I).IsConstrained || ((TElASN1ConstrainedTag)Tag).GetField(I).TagId != (ASN1CONSTRUCTED | ASN1CONTEXT | 3))
				{
					return ERROR_INVALID_AUTH_ENVELOPED_DATA;
				}

				return SBPKCS7Utils.__Global.ProcessAttributes(((TElASN1ConstrainedTag)Tag).GetField(I), FAuthEnvelopedData.FUnauthenticatedAttributes);
			}

			return RESULT_SUCCESS;

		}

		/// <summary>
		/// Each SET element becomes a new TElPKCS7Recipient, which is appended to RecipientList
		/// before it is parsed. The list is not cleared here. On the first failing element the
		/// method returns at once, leaving that partly filled recipient at the end of the list. An
		/// empty SET succeeds and adds nothing.
		/// </summary>
		protected internal Int32 ProcessRecipientInfos(TElASN1CustomTag Tag, System.Collections.ArrayList RecipientList)
		{
			Int32 I;
			Int32 ReturnCode;
			TElPKCS7Recipient Recipient;

			if (!Tag.IsConstrained || Tag.TagId != (ASN1CONSTRUCTED | ASN1SET))
			{
				return ERROR_INVALID_RECIPIENT_INFOS;
			}

			for(I = 0; I < ((TElASN1ConstrainedTag)Tag).Count; I++)
			{
				Recipient = new TElPKCS7Recipient();
				RecipientList.Add(Recipient);
				ReturnCode = ProcessRecipientInfo(((TElASN1ConstrainedTag)Tag).GetField(I), Recipient);
				if (ReturnCode != RESULT_SUCCESS)
				{
					return ReturnCode;
				}
			}
			return RESULT_SUCCESS;
		}

		/// <summary>
		/// Reads a recipient entry of at least four fields: version (last byte must be 0), issuer
		/// and serial number, key-encryption algorithm, and an encrypted-key OCTET STRING. Fields
		/// after the fourth are ignored.
		/// </summary>
		protected internal virtual Int32 ProcessRecipientInfo(TElASN1CustomTag Tag, TElPKCS7Recipient Recipient)
		{
			Int32 ReturnCode;

			if (!Tag.IsConstrained || Tag.TagId != (ASN1CONSTRUCTED | ASN1SEQUENCE))
			{
				return ERROR_INVALID_RECIPIENT_INFO;
			}

			if (((TElASN1ConstrainedTag)Tag).Count < 4)
			{
				return ERROR_INVALID_RECIPIENT_INFO;
			}

			if (((TElASN1ConstrainedTag)Tag).GetField(0).IsConstrained || ((TElASN1ConstrainedTag)Tag).GetField(0).TagId != ASN1INTEGER)
			{
				return ERROR_INVALID_RECIPIENT_INFO;
			}
			TElASN1SimpleTag VersionTag = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(0));
			if (VersionTag.Content == null || VersionTag.Content.Length < 1)
			{
				return ERROR_INVALID_RECIPIENT_INFO;
			}
			if (VersionTag.Content[VersionTag.Content.Length - 1] != 0)
			{
				return ERROR_UNKNOWN_RECIPIENT_INFO_VERSION;
			}

			ReturnCode = __Global.ProcessIssuerAndSerialNumber(((TElASN1ConstrainedTag)Tag).GetField(1), Recipient.Issuer);
			if (ReturnCode != RESULT_SUCCESS)
			{
				return ReturnCode;
			}
			ReturnCode = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(((TElASN1ConstrainedTag)Tag).GetField(2), ref 
				Recipient.FKeyEncryptionAlgorithm, ref Recipient.FKeyEncryptionAlgorithmParams, false);

			if (ReturnCode != RESULT_SUCCESS)
			{
				return ReturnCode;
			}
			// The algorithm field is read twice: first into OID and parameter bytes, then into an
			// algorithm-identifier object built from the same tag.
			Recipient.FKeyEncryptionAlgorithmIdentifier = 
				TElAlgorithmIdentifier.CreateFromTag(((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(2)));

			if (((TElASN1ConstrainedTag)Tag).GetField(3).IsConstrained || ((TElASN1ConstrainedTag)Tag).GetField(3).TagId != ASN1OCTET_STRING)
			{
				return ERROR_INVALID_ENCRYPTED_KEY;
			}

			Recipient.FEncryptedKey = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(3)).Content;
			return RESULT_SUCCESS;	
		}

		/// <summary>
		/// Loads [0] children as certificates and [1] children as CRLs, and ignores any other
		/// child. No OCSP storage is passed, so OCSP entries inside the CRL field are skipped. Once
		/// the outer tag type is right, the method returns success.
		/// </summary>
		protected internal Int32 ProcessOriginatorInfo(TElASN1CustomTag Tag, TElCustomCertStorage OriginatorCertificates, 
			TElCustomCRLStorage OriginatorCRLs)
		{
			Int32 I;

			if (!Tag.CheckType((Byte)(ASN1CONSTRUCTED | ASN1CONTEXT | 0), true))
			{
				return ERROR_INVALID_ORIGINATOR_INFO;
			}

			for (I = 0; I < ((TElASN1ConstrainedTag)Tag).Count; I++)
			{
				if (((TElASN1ConstrainedTag)Tag).GetField(I).CheckType((Byte)(ASN1CONSTRUCTED | ASN1CONTEXT | 0), true))
				{
					ProcessCertificates(((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(I)), OriginatorCertificates);
				}
				else
				if (((TElASN1ConstrainedTag)Tag).GetField(I).CheckType((Byte)(ASN1CONSTRUCTED | ASN1CONTEXT | 1), true))
				{
					ProcessCRLs(((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(I)), OriginatorCRLs, null);
				}
			}
			return RESULT_SUCCESS;
		}

		/// <summary>
		/// Reads the content-type OID, the encryption algorithm and the encrypted bytes. The
		/// content type is stored before the algorithm is checked, so it is set even when a later
		/// step fails.
		/// </summary>
		protected internal Int32 ProcessEncryptedContentInfo(TElASN1ConstrainedTag Tag, TElPKCS7EncryptedContent EncryptedContent)
		{
			Int32 ReturnCode;

			if (!Tag.IsConstrained || Tag.TagId != (ASN1CONSTRUCTED | ASN1SEQUENCE))
			{
				return ERROR_INVALID_ENCRYPTED_CONTENT;
			}
			if (Tag.Count < 3)
			{
				return ERROR_INVALID_ENCRYPTED_CONTENT;
			}

			if (Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != ASN1OBJECT_IDENTIFIER)
			{
				return ERROR_INVALID_ENCRYPTED_CONTENT;
			}

			EncryptedContent.FContentType = ((TElASN1SimpleTag)(Tag.GetField(0))).Content;

			ReturnCode = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag.GetField(1), ref 
				EncryptedContent.FContentEncryptionAlgorithm, ref EncryptedContent.FContentEncryptionAlgorithmParams, false);

			if (ReturnCode != RESULT_SUCCESS)
			{
				return ReturnCode;
			}

			EncryptedContent.ClearContentParts();

			TElASN1CustomTag CurTag = Tag.GetField(2);

			// The encrypted content must take one of two forms: a constructed [0] (0xA0) holding
			// OCTET STRING pieces, or a primitive [0] (0x80) holding the bytes directly. The test
			// rejects a tag only when it matches neither form; an OCTET STRING in this position,
			// for instance, fails both.
			if ((!CurTag.IsConstrained || CurTag.TagId != (ASN1CONSTRUCTED | ASN1CONTEXT | 0)) &&
				(CurTag.IsConstrained || CurTag.TagId != (ASN1CONTEXT | 0)))
			{
				return ERROR_INVALID_ENCRYPTED_CONTENT;
			}

			if (CurTag.IsConstrained)
			{
				// Every piece must be a primitive OCTET STRING. Their DataSources become content
				// parts in order, after the parts from any earlier load were cleared.
				for(int i = 0; i < ((TElASN1ConstrainedTag)CurTag).Count; i++)
				{
					if (((TElASN1ConstrainedTag)CurTag).GetField(i).IsConstrained 
						|| ((TElASN1ConstrainedTag)CurTag).GetField(i).TagId != ASN1OCTET_STRING)
					{
						return ERROR_INVALID_ENCRYPTED_CONTENT;
					}
					EncryptedContent.AddContentPart(((TElASN1SimpleTag)((TElASN1ConstrainedTag)CurTag).GetField(i)).DataSource);
				}
			}
			else
			{
				EncryptedContent.AddContentPart(((TElASN1SimpleTag)CurTag).DataSource);
			}

			return RESULT_SUCCESS;
		}

		/// <summary>
		/// Empties Storage, then re-encodes each child of Tag, loads it into one TElX509Certificate
		/// object reused across the loop, and adds it to Storage. A child that fails is skipped
		/// unless DefaultExceptionHandler asks for a rethrow. The method has no return value, so
		/// bad certificates are not reported to the caller.
		/// </summary>
		protected internal void ProcessCertificates(TElASN1ConstrainedTag Tag, TElCustomCertStorage Storage)
		{
			Byte[] buff;
			Int32 I, I2;
			TElX509Certificate Cert;

			buff = null;

			// Removes index 0 repeatedly until Count reaches zero.
			do
			{
				if (Storage.Count <= 0)
					break;
				Storage.Remove(0);
			} while (true);
			
			Cert = new TElX509Certificate((TSBComponentBase)null);
			for (I = 0; I < Tag.Count; I++)
			{
				try
				{
					// I2 and buff are reset to zero length on each pass, so the first SaveToBuffer
					// call reports this child's size.
					I2 = 0;
					SBUtils.__Global.SetLength(ref buff, I2);
					Tag.GetField(I).SaveToBuffer(ref buff, ref I2);
					SBUtils.__Global.SetLength(ref buff, I2);
					Tag.GetField(I).SaveToBuffer(ref buff, ref I2);
					Cert.LoadFromBuffer(buff);
					Storage.Add(Cert, true);
				}
				catch(Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
						throw;
				}
			}
			SBUtils.__Global.ReleaseArray(ref buff);
			FreeObject(ref Cert);
		}

		/// <summary>
		/// Clears Storage, then sorts the children of Tag. A SEQUENCE is a CRL: it is loaded into
		/// one reused CRL object and added to Storage. A [1] with exactly two fields whose first is
		/// one of two OCSP OIDs has its second field loaded as an OCSP response into OcspStorage.
		/// Other children are ignored, as are OCSP entries when OcspStorage is null. OcspStorage
		/// itself is not cleared.
		/// </summary>
		protected internal void ProcessCRLs(TElASN1ConstrainedTag Tag, TElCustomCRLStorage Storage, 
			TElOCSPResponseStorage OcspStorage)
		{
			Byte[] buff;
			Int32 I, I2;
			TElCertificateRevocationList CRL;
			TElOCSPResponse Response;

			buff = null;
			Storage.Clear();

			CRL = new TElCertificateRevocationList((System.ComponentModel.Component)null);
			try
			{
				for (I = 0; I < Tag.Count; I++)
				{
					if (Tag.GetField(I).CheckType((Byte)(ASN1SEQUENCE | ASN1CONSTRUCTED), true))
					{
						try
						{
							I2 = 0;
							SBUtils.__Global.SetLength(ref buff, I2);
							Tag.GetField(I).SaveToBuffer(ref buff, ref I2);
							SBUtils.__Global.SetLength(ref buff, I2);
							Tag.GetField(I).SaveToBuffer(ref buff, ref I2);
							CRL.LoadFromBuffer(buff, 0, I2);

							Storage.Add(CRL);
						}
						catch(Exception E)
						{
							if (SBUtils.__Global.DefaultExceptionHandler(E))
								throw;
						}
					}
					else
					if (Tag.GetField(I).CheckType((Byte)(ASN1CONSTRUCTED | ASN1CONTEXT | 1), true))
					{
						// Both OID branches handle the second field the same way. A fresh response
						// object is created, loaded and added, then freed in finally even if Load
						// throws.
						TElASN1ConstrainedTag ResponseTag = ((TElASN1ConstrainedTag)(Tag.GetField(I)));
						if (ResponseTag.Count == 2 && ResponseTag.GetField(0).CheckType(ASN1OBJECT_IDENTIFIER, false)
							&& SBUtils.__Global.CompareContent(((TElASN1SimpleTag)(ResponseTag.GetField(0))).Content, SBOCSPCommon.__Global.SB_OID_OCSP_RESPONSE)
							&& (OcspStorage != null))
						{
							I2 = 0;
							ResponseTag.GetField(1).SaveToBuffer(ref buff, ref I2);
							SBUtils.__Global.SetLength(ref buff, I2);
							ResponseTag.GetField(1).SaveToBuffer(ref buff, ref I2);
							SBUtils.__Global.SetLength(ref buff, I2);

							Response = new TElOCSPResponse();
							try
							{
								Response.Load(buff, 0, I2);
								OcspStorage.Add(Response);
							}
							finally
							{
								FreeObject(ref Response);
							}
						}
						else
						if (ResponseTag.Count == 2 && ResponseTag.GetField(0).CheckType(ASN1OBJECT_IDENTIFIER, false)
							&& SBUtils.__Global.CompareContent(((TElASN1SimpleTag)(ResponseTag.GetField(0))).Content, SBOCSPCommon.__Global.SB_OCSP_OID_BASIC_RESPONSE)
							&& (OcspStorage != null))
						{
							I2 = 0;
							ResponseTag.GetField(1).SaveToBuffer(ref buff, ref I2);
							SBUtils.__Global.SetLength(ref buff, I2);
							ResponseTag.GetField(1).SaveToBuffer(ref buff, ref I2);
							SBUtils.__Global.SetLength(ref buff, I2);

							Response = new TElOCSPResponse();
							try
							{
								Response.Load(buff, 0, I2);
								OcspStorage.Add(Response);
							}
							finally
							{
								FreeObject(ref Response);
							}
						}
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buff);
				FreeObject(ref CRL);
			}
		}

		/// <summary>
		/// Appends a new TElPKCS7Signer for each element and parses it. The loop stops at the first
		/// failure and returns that code, leaving the failed signer in the list. An empty set
		/// returns RESULT_SUCCESS. Beyond being constructed, the tag's type is not checked here.
		/// </summary>
		protected internal Int32 ProcessSignerInfos(TElASN1CustomTag Tag, System.Collections.ArrayList SignerList)
		{
			Int32 ReturnCode;
			Int32 I;
			TElPKCS7Signer Signer;

			if (!Tag.IsConstrained)
			{
				return ERROR_INVALID_SIGNER_INFOS;
			}

			if (SignerList == null)
			{
				return ERROR_NO_SIGNER_LIST;
			}

			ReturnCode = RESULT_SUCCESS;
			for(I = 0; I < ((TElASN1ConstrainedTag)Tag).Count; I++)
			{
				Signer = new TElPKCS7Signer();
				SignerList.Add(Signer);
				ReturnCode = __Global.ProcessSignerInfo(((TElASN1ConstrainedTag)Tag).GetField(I), Signer);
				if (ReturnCode != RESULT_SUCCESS)
				{
					break;
				}
			}
			return ReturnCode;
		}

		/// <summary>
		/// Resets only the payload and the custom OID. FContentType, FMessage and the content
		/// objects are left as they are, which is why the load methods clear FMessage separately.
		/// </summary>
		protected internal void Clear()
		{
			SBUtils.__Global.SetLength(ref FData, 0);
			FCustomContentType = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Appends an EnvelopedData SEQUENCE to Tag: version, then originator info only when there
		/// are certificates or CRLs, then recipient infos and encrypted content info, then
		/// unprotected attributes only when any exist.
		/// </summary>
		protected internal void SaveEnvelopedData(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag EnvelopedTag;
			TElASN1SimpleTag VersionTag;

			EnvelopedTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			EnvelopedTag.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			EnvelopedTag.UndefSize = FUseUndefSize;

			VersionTag = ((TElASN1SimpleTag)(EnvelopedTag.GetField(EnvelopedTag.AddField(false))));
			VersionTag.TagId = ASN1INTEGER;
			// The version is cast to Byte, so only its low byte is written.
			VersionTag.Content = SBUtils.__Global.GetByteArrayFromByte((Byte)FEnvelopedData.Version);

			if (FEnvelopedData.FOriginatorCertificates.Count > 0 || FEnvelopedData.FOriginatorCRLs.Count > 0)
			{
				SaveOriginatorInfo(((TElASN1ConstrainedTag)(EnvelopedTag.GetField(EnvelopedTag.AddField(true)))), 
					FEnvelopedData.FOriginatorCertificates, 
					FEnvelopedData.FOriginatorCRLs);
			}

			SaveRecipientInfos(((TElASN1ConstrainedTag)(EnvelopedTag.GetField(EnvelopedTag.AddField(true)))), 
				FEnvelopedData.FRecipientList);

			SaveEncryptedContentInfo(((TElASN1ConstrainedTag)(EnvelopedTag.GetField(EnvelopedTag.AddField(true)))), 
				FEnvelopedData.FEncryptedContent);

			if (FEnvelopedData.FUnprotectedAttributes.Count > 0)
			{
				TElASN1ConstrainedTag AttribTag = ((TElASN1ConstrainedTag)(EnvelopedTag.GetField(EnvelopedTag.AddField(true))));
				// The attributes are built as a SET and then retagged [1] (0xA1), the implicit tag
				// that ProcessEnvelopedData looks for.
				SBPKCS7Utils.__Global.SaveAttributes(AttribTag, FEnvelopedData.FUnprotectedAttributes, (ASN1CONSTRUCTED | ASN1SET));
				AttribTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 1);
			}
		}

		/// <summary>
		/// Writes the three fields ProcessCompressedData accepts: version 0, a SEQUENCE with the
		/// zlib OID, and an encapsulated-content SEQUENCE of an OID and a [0] holding the
		/// compressed bytes. CompressedTag is reused as a cursor that moves down to the inner tags.
		/// </summary>
		protected internal void SaveCompressedData(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag CompressedTag;
	
			CompressedTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			CompressedTag.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			CompressedTag.UndefSize = FUseUndefSize;

			CompressedTag.AddField(false);
			((TElASN1SimpleTag)(CompressedTag.GetField(0))).TagId = ASN1INTEGER;
			((TElASN1SimpleTag)(CompressedTag.GetField(0))).Content = SBUtils.__Global.GetByteArrayFromByte((Byte)0);

			CompressedTag.AddField(true);
			((TElASN1ConstrainedTag)(CompressedTag.GetField(1))).TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			((TElASN1ConstrainedTag)(CompressedTag.GetField(1))).AddField(false);
			((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(CompressedTag.GetField(1))).GetField(0))).TagId = ASN1OBJECT_IDENTIFIER;
			((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(CompressedTag.GetField(1))).GetField(0))).Content = (Byte[])__Global.SB_OID_PKCS7_COMPRESSION_ZLIB;

			CompressedTag.AddField(true);
			CompressedTag = ((TElASN1ConstrainedTag)(CompressedTag.GetField(2)));
			CompressedTag.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			CompressedTag.UndefSize = FUseUndefSize;

			TElASN1SimpleTag OidTag = ((TElASN1SimpleTag)(CompressedTag.GetField(CompressedTag.AddField(false))));
			OidTag.TagId = ASN1OBJECT_IDENTIFIER;
			// An empty content type falls back to the PKCS#7 data OID.
			if (FCompressedData.ContentType != null && FCompressedData.ContentType.Length > 0)
			{
				OidTag.Content = SBUtils.__Global.CloneArray(FCompressedData.ContentType);
			}
			else
			{
				OidTag.Content = (Byte[])__Global.SB_OID_PKCS7_DATA;
			}

			CompressedTag = ((TElASN1ConstrainedTag)(CompressedTag.GetField(CompressedTag.AddField(true))));
			CompressedTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 0);
			CompressedTag.UndefSize = FUseUndefSize;

			TElASN1SimpleTag ContentTag = ((TElASN1SimpleTag)(CompressedTag.GetField(CompressedTag.AddField(false))));

			// A positive FragmentSize makes the content a constructed OCTET STRING (0x24) with
			// that FragmentSize set on the tag. Otherwise it is one primitive OCTET STRING.
			if (FCompressedData.FragmentSize > 0)
			{
				ContentTag.TagId = (ASN1CONSTRUCTED | ASN1OCTET_STRING);
				ContentTag.FragmentSize = FCompressedData.FragmentSize;
			} 
			else
			{
				ContentTag.TagId = ASN1OCTET_STRING;
			}
			
			// Without a DataSource, the CompressedContent bytes are copied in. Otherwise the data
			// source is cloned into the tag's own DataSource.
			if (FCompressedData.DataSource == null)
			{
				ContentTag.Content = SBUtils.__Global.CloneArray(FCompressedData.CompressedContent);
			}
			else
			{
				FCompressedData.DataSource.Clone(ContentTag.DataSource);
			}
		}

		/// <summary>
		/// Mirrors ProcessTimestampedData: version 1, then the data URI, metadata and content only
		/// when set, and always the final [0] of timestamp entries. Each entry is a SEQUENCE whose
		/// children are written from stored encodings without extra headers.
		/// </summary>
		protected internal void SaveTimestampedData(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag CTimestampedData;
			TElASN1ConstrainedTag CMetaData;
			TElASN1ConstrainedTag CTimestamps;
			TElASN1ConstrainedTag CTimestamp;
			TElASN1SimpleTag ST;

			CTimestampedData = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			CTimestampedData.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			CTimestampedData.UndefSize = FUseUndefSize;

			ST = ((TElASN1SimpleTag)(CTimestampedData.GetField(CTimestampedData.AddField(false))));

			SBASN1Tree.__Global.ASN1WriteInteger(ST, 1);

			if (FTimestampedData.DataURI != null && FTimestampedData.DataURI.Length > 0)
			{
				ST = ((TElASN1SimpleTag)(CTimestampedData.GetField(CTimestampedData.AddField(false))));
				ST.TagId = ASN1IA5STRING;
				ST.Content = FTimestampedData.DataURI;
			}

			if (FTimestampedData.MetaDataAvailable)
			{
				CMetaData = ((TElASN1ConstrainedTag)(CTimestampedData.GetField(CTimestampedData.AddField(true))));
				CMetaData.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);

				ST = ((TElASN1SimpleTag)CMetaData.GetField(CMetaData.AddField(false)));
				SBASN1Tree.__Global.ASN1WriteBoolean(ST, FTimestampedData.HashProtected);

				if (FTimestampedData.FileName != null && FTimestampedData.FileName.Length > 0)
				{
					ST = ((TElASN1SimpleTag)(CMetaData.GetField(CMetaData.AddField(false))));
					ST.TagId = ASN1UTF8STRING;
					ST.Content = FTimestampedData.FileName;
				}

				if (FTimestampedData.MediaType != null && FTimestampedData.MediaType.Length > 0)
				{
					ST = ((TElASN1SimpleTag)(CMetaData.GetField(CMetaData.AddField(false))));
					ST.TagId = ASN1IA5STRING;
					ST.Content = FTimestampedData.MediaType;
				}
			}

			// The content is written when either a DataSource exists or Content is non-empty. The
			// DataSource is used when both are present.
			if (FTimestampedData.DataSource != null || (FTimestampedData.Content != null && FTimestampedData.Content.Length > 0))
			{
				ST = ((TElASN1SimpleTag)(CTimestampedData.GetField(CTimestampedData.AddField(false))));
				ST.TagId = ASN1OCTET_STRING;
				if (FTimestampedData.DataSource == null)
				{
					ST.Content = SBUtils.__Global.CloneArray(FTimestampedData.Content);
				}
				else
				{
					FTimestampedData.DataSource.Clone(ST.DataSource);
				}
				
			}

			//put timestamps
			CTimestamps = ((TElASN1ConstrainedTag)(CTimestampedData.GetField(CTimestampedData.AddField(true))));
			// The [0] is written even when there are no timestamps, because ProcessTimestampedData
			// requires it as the last field.
			CTimestamps.TagId = (ASN1CONTEXT | ASN1CONSTRUCTED | 0);

			for (int TSIdx = 0; TSIdx < FTimestampedData.TimestampCount; TSIdx++)
			{
				CTimestamp = ((TElASN1ConstrainedTag)(CTimestamps.GetField(CTimestamps.AddField(true))));
				CTimestamp.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
				ST = ((TElASN1SimpleTag)(CTimestamp.GetField(CTimestamp.AddField(false))));
				// EncodedTimestamp already holds a complete encoding, tag and length included, so
				// WriteHeader is turned off to avoid wrapping it twice.
				ST.WriteHeader = false;
				ST.Content = FTimestampedData[TSIdx].EncodedTimestamp;
				if (FTimestampedData[TSIdx].EncodedCRL != null && FTimestampedData[TSIdx].EncodedCRL.Length > 0)
				{
					ST = ((TElASN1SimpleTag)(CTimestamp.GetField(CTimestamp.AddField(false))));
					ST.WriteHeader = false;
					ST.Content = FTimestampedData[TSIdx].EncodedCRL;
				}
			}
		}

		
		/// <summary>
		/// Turns Tag into a SET and adds one recipient SEQUENCE per list item, in list order.
		/// </summary>
		protected internal void SaveRecipientInfos(TElASN1ConstrainedTag Tag, System.Collections.ArrayList RecipientList)
		{
			Int32 I;
			TElASN1ConstrainedTag CurTag;

			Tag.TagId = (ASN1CONSTRUCTED | ASN1SET);
			for(I = 0; I < RecipientList.Count; I++)
			{
				CurTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
				SaveRecipientInfo(CurTag, RecipientList[I] as TElPKCS7Recipient);
			}
		}

		/// <summary>
		/// Writes version 0, issuer and serial number, the key-encryption algorithm with its
		/// parameters, and a copy of the encrypted key. These are the four fields
		/// ProcessRecipientInfo reads.
		/// </summary>
		protected internal void SaveRecipientInfo(TElASN1ConstrainedTag Tag, TElPKCS7Recipient Recipient)
		{
			Tag.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			TElASN1SimpleTag VersionTag = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
			VersionTag.TagId = ASN1INTEGER;
			VersionTag.Content = SBUtils.__Global.GetByteArrayFromByte((Byte)0);
			
			TElASN1ConstrainedTag ItemTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			__Global.SaveIssuerAndSerialNumber(ItemTag, Recipient.FIssuer);
			ItemTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(ItemTag, Recipient.FKeyEncryptionAlgorithm, 
				Recipient.FKeyEncryptionAlgorithmParams, 0, true);
			TElASN1SimpleTag EncryptedKeyTag = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
			EncryptedKeyTag.TagId = ASN1OCTET_STRING;
			EncryptedKeyTag.Content = SBUtils.__Global.CloneArray(Recipient.FEncryptedKey);
		}

		/// <summary>
		/// Writes a [0] containing a [0] certificate list and a [1] CRL list, each only when
		/// non-empty. Every item is encoded with the size-then-fill call and added without a
		/// header, since its bytes already form a complete encoding. One buffer serves all items,
		/// and each item stores its own copy.
		/// </summary>
		protected internal void SaveOriginatorInfo(TElASN1ConstrainedTag Tag, TElCustomCertStorage OriginatorCertificates, 
			TElCustomCRLStorage OriginatorCRLs)
		{
			Byte[] buff = null;
			Tag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 0);

			if (OriginatorCertificates.Count > 0)
			{
				TElASN1ConstrainedTag CertificatesTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
				CertificatesTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 0);
				int I;
				for (I = 0; I < OriginatorCertificates.Count; I++)
				{
					Int32 Size = 0;
					OriginatorCertificates[I].SaveToBuffer(ref buff, ref Size);
					SBUtils.__Global.SetLength(ref buff, Size);
					OriginatorCertificates[I].SaveToBuffer(ref buff, ref Size);
					SBUtils.__Global.SetLength(ref buff, Size);
					TElASN1SimpleTag CurTag = ((TElASN1SimpleTag)(CertificatesTag.GetField(CertificatesTag.AddField(false))));
					CurTag.WriteHeader = false;
					CurTag.Content = SBUtils.__Global.CloneArray(buff);					
				}
			}

			if (OriginatorCRLs.Count > 0)
			{
				TElASN1ConstrainedTag CertificatesTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
				CertificatesTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 1);
				for (int I = 0; I < OriginatorCRLs.Count; I++)
				{
					Int32 Size = 0;
					OriginatorCRLs[I].SaveToBuffer(ref buff, ref Size);
					SBUtils.__Global.SetLength(ref buff, Size);
					OriginatorCRLs[I].SaveToBuffer(ref buff, ref Size);
					SBUtils.__Global.SetLength(ref buff, Size);
					TElASN1SimpleTag CurTag = ((TElASN1SimpleTag)(CertificatesTag.GetField(CertificatesTag.AddField(false))));
					CurTag.WriteHeader = false;
					CurTag.Content = SBUtils.__Global.CloneArray(buff);
					
				}
			}
		}

		/// <summary>
		/// Writes the content-type OID, the encryption algorithm and the content.
		/// FUseImplicitContentEncoding selects the primitive [0] (0x80) form; otherwise the bytes
		/// go in an OCTET STRING inside a constructed [0] (0xA0). These are the two forms
		/// ProcessEncryptedContentInfo accepts.
		/// </summary>
		protected internal void SaveEncryptedContentInfo(TElASN1ConstrainedTag Tag, TElPKCS7EncryptedContent EncryptedContent)
		{
			Tag.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			Tag.UndefSize = FUseUndefSize;

			TElASN1SimpleTag ContentTypeTag = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
			ContentTypeTag.TagId = ASN1OBJECT_IDENTIFIER;
			ContentTypeTag.Content = SBUtils.__Global.CloneArray(EncryptedContent.FContentType);

			TElASN1ConstrainedTag AlgorithmTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			AlgorithmTag.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(AlgorithmTag, EncryptedContent.FContentEncryptionAlgorithm, 
				EncryptedContent.FContentEncryptionAlgorithmParams, 0, true);

			TElASN1SimpleTag ContentTag;
			if (!EncryptedContent.FUseImplicitContentEncoding)
			{
				TElASN1ConstrainedTag TempTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
				TempTag.TagId = (ASN1CONTEXT | ASN1CONSTRUCTED | 0);
				TempTag.UndefSize = FUseUndefSize;
				ContentTag = ((TElASN1SimpleTag)TempTag.GetField(TempTag.AddField(false)));
				ContentTag.TagId = ASN1OCTET_STRING;
			}
			else
			{
				ContentTag = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
				ContentTag.TagId = (ASN1CONTEXT | 0);
			}
			
			if (EncryptedContent.DataSource == null)
			{
				ContentTag.Content = SBUtils.__Global.CloneArray(EncryptedContent.EncryptedContent);
			}
			else
			{
				EncryptedContent.DataSource.Clone(ContentTag.DataSource);
			}
		}

		/// <summary>
		/// Builds SignedData: version, digest-algorithm SET, encapsulated ContentInfo, optional
		/// certificates and CRLs, and signer infos. Content, certificates and CRLs each come either
		/// from freshly encoded objects or from bytes kept at load time. The cached bytes are used
		/// when the Preserve flags are on and the bytes exist, so a loaded message can be re-saved
		/// with its original encoding of those fields.
		/// </summary>
		protected internal void SaveSignedData(TElASN1ConstrainedTag Tag)
		{
			Byte[] buff;
			Byte[] buf2;
			TElASN1ConstrainedTag CurTag;
			TElASN1SimpleTag SimpleTag;
			TElASN1ConstrainedTag SignedData;

			buff = null;
			buf2 = null;

			SignedData = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			SignedData.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			SignedData.UndefSize = FUseUndefSize;

			SimpleTag = ((TElASN1SimpleTag)(SignedData.GetField(SignedData.AddField(false))));
			SimpleTag.TagId = ASN1INTEGER;
			SimpleTag.Content = SBUtils.__Global.GetByteArrayFromByte((Byte)FSignedData.Version);

			CurTag = ((TElASN1ConstrainedTag)(SignedData.GetField(SignedData.AddField(true))));
			CurTag.TagId = (ASN1CONSTRUCTED | ASN1SET);
				
			TElByteArrayList DigestAlgorithms = new TElByteArrayList();		
			try
			{
				Int32 I;

				// Digest OIDs are collected without duplicates, in first-seen order. Example:
				// three signers using OIDs A, B, A give a SET of two entries, A then B, each with
				// empty parameters.
				for (I = 0; I < FSignedData.SignerCount; I++)
				{
					if (DigestAlgorithms.IndexOf(FSignedData[I].FDigestAlgorithm) == -1)
					{
						DigestAlgorithms.Add(FSignedData[I].FDigestAlgorithm);
					}
				}

				for (I = 0; I < DigestAlgorithms.Count; I++)
				{
					TElASN1ConstrainedTag SignerTag = ((TElASN1ConstrainedTag)(CurTag.GetField(CurTag.AddField(true))));
					SBUtils.__Global.SetLength(ref buf2, 0);
					SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(SignerTag, DigestAlgorithms[I], buf2, 0, true);
				}
			}
			finally
			{
				FreeObject(ref DigestAlgorithms);
			}

			// The cached path is taken only when PreserveCachedContent is on and
			// RawMultipartContent is non-empty. Otherwise the ContentInfo is rebuilt with the
			// stored content type, or the data OID when that is empty.
			if (!FSignedData.PreserveCachedContent ||
				FSignedData.RawMultipartContent == null || FSignedData.RawMultipartContent.Length == 0)
			{
				CurTag = ((TElASN1ConstrainedTag)(SignedData.GetField(SignedData.AddField(true))));
				CurTag.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);

				SimpleTag = ((TElASN1SimpleTag)(CurTag.GetField(CurTag.AddField(false))));
				SimpleTag.TagId = ASN1OBJECT_IDENTIFIER;
				if ((FSignedData.FContentType != null) && (FSignedData.FContentType.Length > 0))
				{
					SimpleTag.Content = SBUtils.__Global.CloneArray(FSignedData.FContentType);
				}
				else
				{
					SimpleTag.Content = (Byte[])__Global.SB_OID_PKCS7_DATA;
				}
				// A zero-size DataSource writes only the OID, leaving the content out of the
				// ContentInfo.
				if (FSignedData.DataSource.Size > 0)
				{
					// Implicit form: the data source goes straight into a [0] tag. Explicit form:
					// the [0] wraps an OCTET STRING that holds the data.
					if (FUseImplicitContent)
					{
						SimpleTag = ((TElASN1SimpleTag)(CurTag.GetField(CurTag.AddField(false))));
						SimpleTag.TagId = (ASN1CONTEXT | ASN1CONSTRUCTED | 0);
						FSignedData.DataSource.Clone(SimpleTag.DataSource);
					}
					else
					{
						TElASN1ConstrainedTag ContentTag = ((TElASN1ConstrainedTag)(CurTag.GetField(CurTag.AddField(true))));
						ContentTag.TagId = (ASN1CONTEXT | ASN1CONSTRUCTED | 0);
						ContentTag.UndefSize = FUseUndefSize;
						SimpleTag = ((TElASN1SimpleTag)(ContentTag.GetField(ContentTag.AddField(false))));
						SimpleTag.TagId = ASN1OCTET_STRING;
						FSignedData.DataSource.Clone(SimpleTag.DataSource);
					}
					CurTag.UndefSize = FUseUndefSize;
				}
				else
				{
					CurTag.UndefSize = FUseUndefSize;
				}
			}
			else
			{
				SimpleTag = ((TElASN1SimpleTag)(SignedData.GetField(SignedData.AddField(false))));
				SimpleTag.WriteHeader = false;

				// The prefix and postfix from GetEnvelopedContentAffixes are placed around the raw
				// content, and the result is written without a header. Example: a 12-byte prefix,
				// 100 content bytes and a 4-byte postfix make a 116-byte field that is copied
				// as-is.
				Int32 PrefixLen = FSignedData.FEnvelopedContentPrefix == null ? 0 : FSignedData.FEnvelopedContentPrefix.Length;
				Int32 PostfixLen = FSignedData.FEnvelopedContentPostfix == null ? 0 : FSignedData.FEnvelopedContentPostfix.Length;
				
				SBUtils.__Global.SetLength(ref buff, PrefixLen +
					FSignedData.RawMultipartContent.Length + PostfixLen);
				SBUtils.__Global.SBMove(FSignedData.FEnvelopedContentPrefix, 0, buff, 0, PrefixLen);
				SBUtils.__Global.SBMove(FSignedData.RawMultipartContent, 0, buff, PrefixLen,
					FSignedData.RawMultipartContent.Length);
				SBUtils.__Global.SBMove(FSignedData.FEnvelopedContentPostfix, 0, buff, PrefixLen + 
					FSignedData.RawMultipartContent.Length, PostfixLen);

				SimpleTag.Content = buff;

				SBUtils.__Global.ReleaseArray(ref buff);


			}

			// Cached certificate bytes were saved from the whole [0] field, header included, so
			// they are written with WriteHeader off. The rebuilt path creates a new field and sets
			// its id to [0] only afterwards, because SaveCertificates does not set the tag.
			if (!FSignedData.PreserveCachedElements ||
				FSignedData.FEncodedCertificates == null || FSignedData.FEncodedCertificates.Length == 0)
			{
				if (FSignedData.FCertStorage.Count > 0)
				{
					CurTag = ((TElASN1ConstrainedTag)(SignedData.GetField(SignedData.AddField(true))));
					SaveCertificates(FSignedData.FCertStorage, CurTag);
					CurTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 0);
				}
			}
			else
			{
				SimpleTag = ((TElASN1SimpleTag)(SignedData.GetField(SignedData.AddField(false))));
				SimpleTag.WriteHeader = false;
				SimpleTag.Content = FSignedData.FEncodedCertificates;
			}

			if (!FSignedData.PreserveCachedElements ||
				FSignedData.FEncodedCRLs == null || FSignedData.FEncodedCRLs.Length == 0)
			{
				// The CRL field is written when either CRLs or OCSP responses exist. It is
				// retagged [1] after SaveCRLs has filled it.
				if (FSignedData.FCRLStorage.Count > 0 || FSignedData.FOCSPStorage.Count > 0)
				{
					CurTag = ((TElASN1ConstrainedTag)(SignedData.GetField(SignedData.AddField(true))));
					SaveCRLs(FSignedData.FCRLStorage, FSignedData.FOCSPStorage, CurTag);
					CurTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 1);
				}
			}
			else
			{
				SimpleTag = ((TElASN1SimpleTag)(SignedData.GetField(SignedData.AddField(false))));
				SimpleTag.WriteHeader = false;
				SimpleTag.Content = FSignedData.FEncodedCRLs;
			}


			// Signer infos always close the structure, even when the list is empty.
			CurTag = ((TElASN1ConstrainedTag)(SignedData.GetField(SignedData.AddField(true))));
			SaveSignerInfos(CurTag, FSignedData.FSignerList);
		}

		/// <summary>
		/// Adds one child without a header per certificate, holding a copy of the first
		/// CertificateSize bytes of its binary encoding.
		/// </summary>
		protected internal void SaveCertificates(TElCustomCertStorage Storage, TElASN1ConstrainedTag Tag)
		{
			Byte[] buff;
			TElASN1SimpleTag CurTag;
			int I;

			buff = null;

			for (I = 0; I < Storage.Count; I++)
			{
				CurTag = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
				CurTag.WriteHeader = false;

				SBUtils.__Global.SetLength(ref buff, Storage[I].CertificateSize);
				SBUtils.__Global.SBMove(Storage[I].CertificateBinary, 0, buff, 0, buff == null ? 0 : buff.Length);
				CurTag.Content = SBUtils.__Global.CloneArray(buff);
			}
			SBUtils.__Global.ReleaseArray(ref buff);
		}

		/// <summary>
		/// Adds each CRL's encoding without a header, then each OCSP response as a [1] holding the
		/// OCSP response OID and the response's own encoding. Every response is written under that
		/// OID, including any that ProcessCRLs read under the basic-response OID.
		/// </summary>
		protected internal void SaveCRLs(TElCustomCRLStorage Storage, TElOCSPResponseStorage OcspStorage, TElASN1ConstrainedTag Tag)
		{
			Byte[] buff;
			TElASN1SimpleTag CurTag;
			TElASN1ConstrainedTag ConstrCurTag;
			int I;

			buff = null;
			for (I = 0; I < Storage.Count; I++)
			{
				CurTag = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
				CurTag.WriteHeader = false;
				Int32 Size = 0;
				Storage[I].SaveToBuffer(ref buff, ref Size);
				SBUtils.__Global.SetLength(ref buff, Size);
				Storage[I].SaveToBuffer(ref buff, ref Size);
				SBUtils.__Global.SetLength(ref buff, Size);
				CurTag.Content = SBUtils.__Global.CloneArray(buff);
			}

			if (OcspStorage != null)
			{
				for (I = 0; I < OcspStorage.Count; I++)
				{
					ConstrCurTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
					ConstrCurTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT) | 1;

					CurTag = ((TElASN1SimpleTag)(ConstrCurTag.GetField(ConstrCurTag.AddField(false))));
					CurTag.TagId = ASN1OBJECT_IDENTIFIER;
					CurTag.Content = (Byte[])SBOCSPCommon.__Global.SB_OID_OCSP_RESPONSE;

					CurTag = ((TElASN1SimpleTag)(ConstrCurTag.GetField(ConstrCurTag.AddField(false))));
					CurTag.WriteHeader = false;
					Int32 Size = 0;
					((TElOCSPResponse)(OcspStorage[I])).Save(ref buff, 0, ref Size);
					SBUtils.__Global.SetLength(ref buff, Size);
					((TElOCSPResponse)(OcspStorage[I])).Save(ref buff, 0, ref Size);
					SBUtils.__Global.SetLength(ref buff, Size);
					CurTag.Content = SBUtils.__Global.CloneArray(buff);
				}
			}

			SBUtils.__Global.ReleaseArray(ref buff);
		}

		/// <summary>
		/// Makes Tag a SET and adds one SEQUENCE per list entry, each filled by SaveSignerInfo.
		/// </summary>
		protected internal void SaveSignerInfos(TElASN1ConstrainedTag Tag, System.Collections.ArrayList SignerList)
		{
			int I;
			TElASN1ConstrainedTag CurTag;

			Tag.TagId = (ASN1CONSTRUCTED | ASN1SET);

			for (I = 0; I < SignerList.Count; I++)
			{
				CurTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
				__Global.SaveSignerInfo(CurTag, SignerList[I] as TElPKCS7Signer);
			}
		}

		/// <summary>
		/// Writes the version, the digest algorithm, a ContentInfo made of the data OID and a [0]
		/// OCTET STRING copy of FContent, and the digest. The content type written is always the
		/// data OID.
		/// </summary>
		protected internal void SaveDigestedData(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag CurTag;
			TElASN1SimpleTag SimpleTag;
			Tag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			Tag.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			Tag.UndefSize = FUseUndefSize;

			SimpleTag = ((TElASN1SimpleTag)Tag.GetField(Tag.AddField(false)));
			SimpleTag.TagId = ASN1INTEGER;
			SimpleTag.Content = SBUtils.__Global.GetByteArrayFromByte((Byte)FDigestedData.FVersion);

			CurTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(CurTag, FDigestedData.FDigestAlgorithm, FDigestedData.FDigestAlgorithmParams, 0, true);

			CurTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			CurTag.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			SimpleTag = ((TElASN1SimpleTag)(CurTag.GetField(CurTag.AddField(false))));
			SimpleTag.TagId = ASN1OBJECT_IDENTIFIER;
			SimpleTag.Content = (Byte[])__Global.SB_OID_PKCS7_DATA;
			CurTag = ((TElASN1ConstrainedTag)(CurTag.GetField(CurTag.AddField(true))));
			CurTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 0);
			SimpleTag = ((TElASN1SimpleTag)(CurTag.GetField(CurTag.AddField(false))));
			SimpleTag.TagId = ASN1OCTET_STRING;
			SimpleTag.Content = SBUtils.__Global.CloneArray(FDigestedData.FContent);

			SimpleTag = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
			SimpleTag.TagId = ASN1OCTET_STRING;
			SimpleTag.Content = SBUtils.__Global.CloneArray(FDigestedData.FDigest);
		}

		/// <summary>
		/// Writes the version and the encrypted content info, the two fields ProcessEncryptedData
		/// requires.
		/// </summary>
		protected internal void SaveEncryptedData(TElASN1ConstrainedTag Tag)
		{
			TElASN1SimpleTag SimpleTag;
			Tag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			Tag.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			Tag.UndefSize = FUseUndefSize;

			SimpleTag = ((TElASN1SimpleTag)Tag.GetField(Tag.AddField(false)));
			SimpleTag.TagId = ASN1INTEGER;
			SimpleTag.Content = SBUtils.__Global.GetByteArrayFromByte((Byte)FEncryptedData.FVersion);

			SaveEncryptedContentInfo(((TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true))),
				FEncryptedData.FEncryptedContent);
		}

		/// <summary>
		/// Writes version, recipient infos, digest-algorithm SET, encrypted content info, optional
		/// certificates and CRLs, and signer infos, in the order ProcessSignedEnvelopedData reads
		/// them. Certificates and CRLs follow the same cache rules as in SaveSignedData.
		/// </summary>
		protected internal void SaveSignedAndEnvelopedData(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag CurTag;
			TElASN1SimpleTag SimpleTag;
			TElByteArrayList DigestAlgorithms;
			int I;

			Tag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			Tag.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			Tag.UndefSize = FUseUndefSize;

			SimpleTag = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
			SimpleTag.TagId = ASN1INTEGER;
			SimpleTag.Content = SBUtils.__Global.GetByteArrayFromByte((Byte)FSignedAndEnvelopedData.FVersion);

			CurTag = ((TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true)));
			SaveRecipientInfos(CurTag, FSignedAndEnvelopedData.FRecipientList);

			CurTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			CurTag.TagId = (ASN1CONSTRUCTED | ASN1SET);
			DigestAlgorithms = new TElByteArrayList();
			try
			{
				// The same duplicate-free collection of digest OIDs as in SaveSignedData, here
				// written with null parameters.
				for(I = 0; I < FSignedAndEnvelopedData.SignerCount; I++)
				{
					if (DigestAlgorithms.IndexOf(FSignedAndEnvelopedData.get_Signers(I).FDigestAlgorithm) == -1)
					{
						DigestAlgorithms.Add(FSignedAndEnvelopedData.get_Signers(I).FDigestAlgorithm);
					}
				}

				for(I = 0; I < DigestAlgorithms.Count; I++)
				{
					TElASN1ConstrainedTag SignerTag = ((TElASN1ConstrainedTag)(CurTag.GetField(CurTag.AddField(true))));
					SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(SignerTag, DigestAlgorithms[I], null, 0, true);
				}
			}
			finally
			{
				FreeObject(ref DigestAlgorithms);
			}

			CurTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			SaveEncryptedContentInfo(CurTag, FSignedAndEnvelopedData.FEncryptedContent);

			if (!FSignedAndEnvelopedData.PreserveCachedElements ||
				FSignedAndEnvelopedData.FEncodedCertificates == null || 
				FSignedAndEnvelopedData.FEncodedCertificates.Length == 0)
			{
				if (FSignedAndEnvelopedData.FCertStorage.Count > 0)
				{
					CurTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
					SaveCertificates(FSignedAndEnvelopedData.FCertStorage, CurTag);
					CurTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 0);
				}
			}
			else
			{
				SimpleTag = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
				SimpleTag.WriteHeader = false;
				SimpleTag.Content = FSignedAndEnvelopedData.FEncodedCertificates;
			}

			if (!FSignedAndEnvelopedData.PreserveCachedElements ||
				FSignedAndEnvelopedData.FEncodedCRLs == null || FSignedAndEnvelopedData.FEncodedCRLs.Length == 0)
			{
				if (FSignedAndEnvelopedData.FCRLStorage.Count > 0 || FSignedAndEnvelopedData.FOCSPStorage.Count > 0)
				{
					CurTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
					SaveCRLs(FSignedAndEnvelopedData.FCRLStorage, FSignedAndEnvelopedData.FOCSPStorage, CurTag);
					CurTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 1);
				}
			}
			else
			{
				SimpleTag = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
				SimpleTag.WriteHeader = false;
				SimpleTag.Content = FSignedAndEnvelopedData.FEncodedCRLs;
			}

			CurTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			SaveSignerInfos(CurTag, FSignedAndEnvelopedData.FSignerList);
		}

		/// <summary>
		/// Writes AuthenticatedData in the order ProcessAuthenticatedData expects. The [1] digest
		/// algorithm is written only when authenticated attributes exist. The content is one OCTET
		/// STRING when there is at most one content part; otherwise it is a constructed OCTET
		/// STRING (0x24) with one primitive piece per part.
		/// </summary>
		protected internal void SaveAuthenticatedData(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag AuthenticatedTag;
			TElASN1ConstrainedTag CurTag;
			TElASN1SimpleTag SimpleTag;

			AuthenticatedTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			AuthenticatedTag.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			AuthenticatedTag.UndefSize = FUseUndefSize;

			SimpleTag = ((TElASN1SimpleTag)(AuthenticatedTag.GetField(AuthenticatedTag.AddField(false))));
			SimpleTag.TagId = ASN1INTEGER;
			SimpleTag.Content = SBUtils.__Global.GetByteArrayFromByte((Byte)FAuthenticatedData.FVersion);

			if (FAuthenticatedData.FOriginatorCertificates.Count > 0 || FAuthenticatedData.FOriginatorCRLs.Count > 0)
			{
				CurTag = ((TElASN1ConstrainedTag)(AuthenticatedTag.GetField(AuthenticatedTag.AddField(true))));
				SaveOriginatorInfo(CurTag, FAuthenticatedData.FOriginatorCertificates, 
					FAuthenticatedData.FOriginatorCRLs);
			}

			CurTag = ((TElASN1ConstrainedTag)(AuthenticatedTag.GetField(AuthenticatedTag.AddField(true))));
			SaveRecipientInfos(CurTag, FAuthenticatedData.FRecipientList);

			CurTag = ((TElASN1ConstrainedTag)(AuthenticatedTag.GetField(AuthenticatedTag.AddField(true))));
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(CurTag, FAuthenticatedData.FMacAlgorithm, null, 0, true);

			// The tag argument here is [1] (0xA1), where the other algorithm identifiers in this
			// file pass 0.
			if (FAuthenticatedData.FAuthenticatedAttributes.Count > 0)
			{
				CurTag = ((TElASN1ConstrainedTag)(AuthenticatedTag.GetField(AuthenticatedTag.AddField(true))));
				SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(CurTag, FAuthenticatedData.FDigestAlgorithm, null, 
					(ASN1CONSTRUCTED | ASN1CONTEXT | 1), true);
			}

			CurTag = ((TElASN1ConstrainedTag)(AuthenticatedTag.GetField(AuthenticatedTag.AddField(true))));
			CurTag.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			SimpleTag = ((TElASN1SimpleTag)(CurTag.GetField(CurTag.AddField(false))));
			SimpleTag.TagId = ASN1OBJECT_IDENTIFIER;
			SimpleTag.Content = FAuthenticatedData.FContentType;
			CurTag = ((TElASN1ConstrainedTag)(CurTag.GetField(CurTag.AddField(true))));
			CurTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 0);
			// With zero or one part, the whole DataSource is cloned into a single OCTET STRING.
			if (FAuthenticatedData.ContentPartCount <= 1)
			{
				SimpleTag = ((TElASN1SimpleTag)(CurTag.GetField(CurTag.AddField(false))));
				SimpleTag.TagId = ASN1OCTET_STRING;
				FAuthenticatedData.DataSource.Clone(SimpleTag.DataSource);
			}
			else
			{
				TElASN1ConstrainedTag CContentPart = ((TElASN1ConstrainedTag)(CurTag.GetField(CurTag.AddField(true))));
				CContentPart.TagId = (ASN1CONSTRUCTED | ASN1OCTET_STRING);
				for(int I = 0; I < FAuthenticatedData.ContentPartCount; I++)
				{
					SimpleTag = ((TElASN1SimpleTag)(CContentPart.GetField(CContentPart.AddField(false))));
					SimpleTag.TagId = ASN1OCTET_STRING;
					FAuthenticatedData.get_ContentParts(I).Clone(SimpleTag.DataSource);
				}
			}
			

			if (FAuthenticatedData.FAuthenticatedAttributes.Count > 0)
			{
				CurTag = ((TElASN1ConstrainedTag)(AuthenticatedTag.GetField(AuthenticatedTag.AddField(true))));
				SBPKCS7Utils.__Global.SaveAttributes(CurTag, FAuthenticatedData.FAuthenticatedAttributes, 
					(ASN1CONSTRUCTED | ASN1SET));
				CurTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 2);
			}

			SimpleTag = ((TElASN1SimpleTag)(AuthenticatedTag.GetField(AuthenticatedTag.AddField(false))));
			SimpleTag.TagId = ASN1OCTET_STRING;
			SimpleTag.Content = FAuthenticatedData.FMac;

			if (FAuthenticatedData.FUnauthenticatedAttributes.Count > 0)
			{
				CurTag = ((TElASN1ConstrainedTag)(AuthenticatedTag.GetField(AuthenticatedTag.AddField(true))));
				SBPKCS7Utils.__Global.SaveAttributes(CurTag, FAuthenticatedData.FUnauthenticatedAttributes, 
					(ASN1CONSTRUCTED | ASN1SET));
				CurTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 3);
			}
		}

		/// <summary>
		/// Writes version, optional originator info, recipient infos, encrypted content info,
		/// optional [2] attributes, the MAC and optional [3] attributes, the order
		/// ProcessAuthEnvelopedData reads.
		/// </summary>
		protected internal void SaveAuthEnvelopedData(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag AuthEnvelopedTag;
			TElASN1ConstrainedTag CurTag;
			TElASN1SimpleTag SimpleTag;

			AuthEnvelopedTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			AuthEnvelopedTag.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			AuthEnvelopedTag.UndefSize = FUseUndefSize;

			SimpleTag = ((TElASN1SimpleTag)(AuthEnvelopedTag.GetField(AuthEnvelopedTag.AddField(false))));
			SimpleTag.TagId = ASN1INTEGER;
			SimpleTag.Content = SBUtils.__Global.GetByteArrayFromByte((Byte)FAuthEnvelopedData.FVersion);

			if (FAuthEnvelopedData.FOriginatorCertificates.Count > 0 || FAuthEnvelopedData.FOriginatorCRLs.Count > 0)
			{
				CurTag = ((TElASN1ConstrainedTag)(AuthEnvelopedTag.GetField(AuthEnvelopedTag.AddField(true))));
				SaveOriginatorInfo(CurTag, FAuthEnvelopedData.FOriginatorCertificates, 
					FAuthEnvelopedData.FOriginatorCRLs);
			}

			CurTag = ((TElASN1ConstrainedTag)(AuthEnvelopedTag.GetField(AuthEnvelopedTag.AddField(true))));
			SaveRecipientInfos(CurTag, FAuthEnvelopedData.FRecipientList);

			CurTag = ((TElASN1ConstrainedTag)(AuthEnvelopedTag.GetField(AuthEnvelopedTag.AddField(true))));
			SaveEncryptedContentInfo(CurTag, FAuthEnvelopedData.FAuthEncryptedContent);

			if (FAuthEnvelopedData.FAuthenticatedAttributes.Count > 0)
			{
				CurTag = ((TElASN1ConstrainedTag)(AuthEnvelopedTag.GetField(AuthEnvelopedTag.AddField(true))));
				SBPKCS7Utils.__Global.SaveAttributes(CurTag, FAuthEnvelopedData.FAuthenticatedAttributes, 
					(ASN1CONSTRUCTED | ASN1SET));
				CurTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 2);
			}

			SimpleTag = ((TElASN1SimpleTag)(AuthEnvelopedTag.GetField(AuthEnvelopedTag.AddField(false))));
			SimpleTag.TagId = ASN1OCTET_STRING;
			// A MAC data source, when set, is cloned in place of the FMac byte array.
			if (FAuthEnvelopedData.FMacDataSource != null)
			{
				FAuthEnvelopedData.FMacDataSource.Clone(SimpleTag.DataSource);
			}
			else
			{
				SimpleTag.Content = SBUtils.__Global.CloneArray(FAuthEnvelopedData.FMac);
			}
			

			if (FAuthEnvelopedData.FUnauthenticatedAttributes.Count > 0)
			{
				CurTag = ((TElASN1ConstrainedTag)(AuthEnvelopedTag.GetField(AuthEnvelopedTag.AddField(true))));
				SBPKCS7Utils.__Global.SaveAttributes(CurTag, FAuthEnvelopedData.FUnauthenticatedAttributes, 
					(ASN1CONSTRUCTED | ASN1SET));
				CurTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 3);
			}
		}

		/// <summary>
		/// Writes the outer ContentInfo into Tag: an OID tag filled in by the chosen branch, and a
		/// [0] holding the content. The wrapper is written whatever NoOuterContentInfo is set to.
		/// </summary>
		protected internal void SaveMessage(TElASN1ConstrainedTag Tag)
		{
			TElASN1SimpleTag OIDTag;
			TElASN1ConstrainedTag ContentTag;

			OIDTag = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
			OIDTag.TagId = ASN1OBJECT_IDENTIFIER;
			ContentTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			ContentTag.TagId = (ASN1CONSTRUCTED | ASN1CONTEXT | 0);
			ContentTag.UndefSize = FUseUndefSize;
			
			if (FContentType == TSBPKCS7ContentType.ctEnvelopedData)
			{
				OIDTag.Content = (Byte[])__Global.SB_OID_PKCS7_ENVELOPED_DATA;
				SaveEnvelopedData(ContentTag);
			}
			else
			if (FContentType == TSBPKCS7ContentType.ctSignedData)
			{
				OIDTag.Content = (Byte[])__Global.SB_OID_PKCS7_SIGNED_DATA;
				SaveSignedData(ContentTag);
			}
			else
			if (FContentType == TSBPKCS7ContentType.ctDigestedData)
			{
				OIDTag.Content = (Byte[])__Global.SB_OID_PKCS7_DIGESTED_DATA;
				SaveDigestedData(ContentTag);
			}
			else
			if (FContentType == TSBPKCS7ContentType.ctEncryptedData)
			{
				OIDTag.Content = (Byte[])__Global.SB_OID_PKCS7_ENCRYPTED_DATA;
				SaveEncryptedData(ContentTag);
			}
			else
			if (FContentType == TSBPKCS7ContentType.ctData)
			{
				// Plain data is written as a copy of FData in one primitive OCTET STRING inside
				// the [0].
				OIDTag.Content = (Byte[])__Global.SB_OID_PKCS7_DATA;
				OIDTag = ((TElASN1SimpleTag)(ContentTag.GetField(ContentTag.AddField(false))));
				OIDTag.TagId = ASN1OCTET_STRING;
				OIDTag.Content = SBUtils.__Global.CloneArray(FData);
			}
			else
			if (FContentType == TSBPKCS7ContentType.ctSignedAndEnvelopedData)
			{
				OIDTag.Content = (Byte[])__Global.SB_OID_PKCS7_SIGNED_AND_ENVELOPED_DATA;
				SaveSignedAndEnvelopedData(ContentTag);
			}
			else
			if (FContentType == TSBPKCS7ContentType.ctAuthenticatedData)
			{
				OIDTag.Content = (Byte[])__Global.SB_OID_PKCS7_AUTHENTICATED_DATA;
				SaveAuthenticatedData(ContentTag);
			}
			else
			if (FContentType == TSBPKCS7ContentType.ctCompressedData)
			{
				OIDTag.Content = (Byte[])__Global.SB_OID_PKCS7_COMPRESSED_DATA;
				SaveCompressedData(ContentTag);
			}
			else
			if (FContentType == TSBPKCS7ContentType.ctTimestampedData)
			{
				OIDTag.Content = (Byte[])__Global.SB_OID_PKCS7_TIMESTAMPED_DATA;
				SaveTimestampedData(ContentTag);
			}
			else
			if (FContentType == TSBPKCS7ContentType.ctAuthEnvelopedData)
			{
				OIDTag.Content = (Byte[])__Global.SB_OID_PKCS7_AUTH_ENVELOPED_DATA;
				SaveAuthEnvelopedData(ContentTag);
			}
			else
			if (FContentType == TSBPKCS7ContentType.ctUnknown && (FCustomContentType != null && FCustomContentType.Length > 0))
			{
				OIDTag.Content = FCustomContentType;
				OIDTag = ((TElASN1SimpleTag)(ContentTag.GetField(ContentTag.AddField(false))));
				OIDTag.TagId = ASN1OCTET_STRING;
				// FData for an unknown constructed content was kept with its own header (see
				// ProcessUnknownData), so it is written raw. A primitive content was also kept
				// with its header, so it is written the same way.
				OIDTag.WriteHeader = false;
				OIDTag.Content = SBUtils.__Global.CloneArray(FData);
			}
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not reach FData.
		/// </summary>
		protected internal void SetData(Byte[] V)
		{
			FData = SBUtils.__Global.CloneArray(V);
		}

		protected internal void SetCustomContentType(Byte[] V)
		{
			FCustomContentType = SBUtils.__Global.CloneArray(V);
		}

		/// <summary>
		/// Creates the tree and one object per content kind. FOwner is set only on the enveloped,
		/// compressed, signed, encrypted, signed-and-enveloped and auth-enveloped objects.
		/// Defaults: explicit content, indefinite lengths, an outer ContentInfo expected, and
		/// unknown types allowed.
		/// </summary>
		public TElPKCS7Message()
		{
			FMessage = TElASN1ConstrainedTag.CreateInstance();
			FEnvelopedData = new TElPKCS7EnvelopedData();
			FEnvelopedData.FOwner = this;
			FCompressedData = new TElPKCS7CompressedData();
			FCompressedData.FOwner = this;
			FSignedData = new TElPKCS7SignedData();
			FSignedData.FOwner = this;
			FDigestedData = new TElPKCS7DigestedData();
			FEncryptedData = new TElPKCS7EncryptedData();
			FEncryptedData.FOwner = this;
			FSignedAndEnvelopedData = new TElPKCS7SignedAndEnvelopedData();
			FSignedAndEnvelopedData.FOwner = this;
			FAuthenticatedData = new TElPKCS7AuthenticatedData();
			FTimestampedData = new TElPKCS7TimestampedData();
			FAuthEnvelopedData = new TElPKCS7AuthEnvelopedData();
			FAuthEnvelopedData.FOwner = this;
			FUseImplicitContent = false;
			FUseUndefSize = true;
			FNoOuterContentInfo = false;
			FAllowUnknownContentTypes = true;
			FCustomContentType = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Frees every owned object and releases both arrays, then calls the base Destroy.
		/// </summary>
		public override void Destroy()
		{
			FreeObject(ref FMessage);
			FreeObject(ref FEnvelopedData);
			FreeObject(ref FCompressedData);
			FreeObject(ref FSignedData);
			FreeObject(ref FDigestedData);
			FreeObject(ref FEncryptedData);
			FreeObject(ref FSignedAndEnvelopedData);
			FreeObject(ref FAuthenticatedData);
			FreeObject(ref FTimestampedData);
			FreeObject(ref FAuthEnvelopedData);
			SBUtils.__Global.ReleaseArrays(ref FData, ref FCustomContentType);
			base.Destroy();
		}

		/// <summary>
		/// Empties the payload, the custom OID and the tree. FContentType and the content objects
		/// keep their values.
		/// </summary>
		public void Reset()
		{
			Clear();
			FMessage.Clear();
		}

		/// <summary>
		/// Accepts raw encoded bytes, Base64, or Base64 in Unicode form (tested first), and decodes
		/// to binary before parsing. MsgSize starts as the input length and is passed by ref to the
		/// decoder; the parse then reads that many bytes of buff. A parse that returns -1 or throws
		/// leaves FMessage empty and returns an error code. Otherwise the result of ProcessMessage
		/// is returned.
		/// </summary>
		public Int32 LoadFromBuffer(Byte[] Buffer)
		{
			Byte[] buff = null;
			Int32 MsgSize;
			Int32 ReturnCode;		
			SBUtils.__Global.CheckLicenseKey((Byte)8);

			FMessage.Clear();
			Clear();

			try
			{
				if (SBPEM.__Global.IsBase64UnicodeSequence(Buffer, 0, Buffer == null ? 0 : Buffer.Length))
				{
					MsgSize = Buffer == null ? 0 : Buffer.Length;
					SBUtils.__Global.SetLength(ref buff, MsgSize);
					SBEncoding.__Global.Base64UnicodeDecode(Buffer, ref buff, ref MsgSize);
				}
				else if (SBPEM.__Global.IsBase64Sequence(Buffer, 0, Buffer == null ? 0 : Buffer.Length))
				{
					MsgSize = Buffer == null ? 0 : Buffer.Length;
					SBUtils.__Global.SetLength(ref buff, MsgSize);
					SBEncoding.__Global.Base64Decode(Buffer, ref buff, ref MsgSize);
				}
				else
				{
					buff = SBUtils.__Global.CloneArray(Buffer);
					MsgSize = Buffer == null ? 0 : Buffer.Length;
				}

				ReturnCode = RESULT_SUCCESS;
				try
				{
					if (FMessage.LoadFromBufferSingle(buff, 0, MsgSize) == -1)
					{
						ReturnCode = ERROR_INVALID_MESSAGE;
					}
				}
				catch (SBASN1Tree.EElASN1RestrictionViolationError)
				{
					// An ASN.1 restriction violation is reported as ERROR_UNSUPPORTED_MESSAGE
					// rather than ERROR_INVALID_MESSAGE.
					ReturnCode = ERROR_UNSUPPORTED_MESSAGE;
				}
				catch (Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
						throw;

					ReturnCode = ERROR_INVALID_MESSAGE;
				}

				if (ReturnCode != RESULT_SUCCESS)
				{
					FMessage.Clear();
					return ReturnCode;
				}

				// ProcessMessage runs inside the try, before the finally releases buff.
				return ProcessMessage();
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buff);
			}
		}


		/// <summary>
		/// Rebuilds FMessage from the current content objects on every call, replacing any loaded
		/// tree. Returns whatever the tree's SaveToBuffer returns.
		/// </summary>
		public Boolean SaveToBuffer(ref Byte[] Buffer, ref Int32 Size)
		{
			FMessage.Clear();
			FMessage.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			FMessage.UndefSize = FUseUndefSize;
			SaveMessage(FMessage);
			return FMessage.SaveToBuffer(ref Buffer, ref Size);
		}

		/// <summary>
		/// Count is passed on as a 64-bit value. Both stream overloads set MaxSimpleTagLength to
		/// 8192 before reading; LoadFromBuffer does not set it.
		/// </summary>
		public Int32 LoadFromStream(Stream Stream, Int32 Count = 0)
		{
			SBUtils.__Global.CheckLicenseKey((Byte)7);

			FMessage.Clear();
			Clear();
			FMessage.MaxSimpleTagLength = 8192;
			if (!FMessage.LoadFromStreamSingle(Stream, (Int64)Count))
			{
				FMessage.Clear();
				return ERROR_INVALID_MESSAGE;
			}

			return ProcessMessage();
		}

		/// <summary>
		/// Works like the other overload, except that ReadOnly is passed to the tree loader. The
		/// content parsers later pass FMessage.ReadOnly on to ProcessContentInfo.
		/// </summary>
		public Int32 LoadFromStream(Stream Stream, Boolean ReadOnly, Int32 Count = 0)
		{
			SBUtils.__Global.CheckLicenseKey((Byte)6);

			FMessage.Clear();
			Clear();
			FMessage.MaxSimpleTagLength = 8192;
			if (!FMessage.LoadFromStreamSingle(Stream, ReadOnly, (Int64)Count))
			{
				FMessage.Clear();
				return ERROR_INVALID_MESSAGE;
			}

			return ProcessMessage();
		}

		/// <summary>
		/// The same rebuild as SaveToBuffer, with the result written to Stream.
		/// </summary>
		public void SaveToStream(Stream Stream)
		{
			FMessage.Clear();
			FMessage.TagId = (ASN1CONSTRUCTED | ASN1SEQUENCE);
			FMessage.UndefSize = FUseUndefSize;
			SaveMessage(FMessage);
			FMessage.SaveToStream(Stream);
		}

		/// <summary>
		/// Set this before loading with NoOuterContentInfo, and before saving a new message.
		/// Loading a message with a ContentInfo overwrites it.
		/// </summary>
		public TSBPKCS7ContentType ContentType
		{
			get
			{
				return FContentType;
			}
			set
			{
				FContentType = value;
			}
		}

		/// <summary>
		/// The setter copies the array through SetData; the getter returns FData itself.
		/// </summary>
		public Byte[] Data
		{
			get
			{
				return FData;
			}
			set
			{
				SetData(value);
			}
		}

		public TElPKCS7EnvelopedData EnvelopedData
		{
			get
			{
				return FEnvelopedData;
			}
		}

		public TElPKCS7CompressedData CompressedData
		{
			get
			{
				return FCompressedData;
			}
		}

		public TElPKCS7SignedData SignedData 
		{
			get
			{
				return FSignedData;
			}
		}

		public TElPKCS7DigestedData DigestedData
		{
			get
			{
				return FDigestedData;
			}
		}

		public TElPKCS7EncryptedData EncryptedData
		{
			get
			{
				return FEncryptedData;
			}
		}

		public TElPKCS7SignedAndEnvelopedData SignedAndEnvelopedData
		{
			get
			{
				return FSignedAndEnvelopedData;
			}
		}

		public TElPKCS7AuthenticatedData AuthenticatedData
		{
			get
			{
				return FAuthenticatedData;
			}
		}

		public TElPKCS7TimestampedData TimestampedData
		{
			get
			{
				return FTimestampedData;
			}
		}

		public TElPKCS7AuthEnvelopedData AuthEnvelopedData
		{
			get
			{
				return FAuthEnvelopedData;
			}
		}

		public Boolean UseImplicitContent
		{
			get
			{
				return FUseImplicitContent;
			}
			set
			{
				FUseImplicitContent = value;
			}
		}

		public Boolean UseUndefSize
		{
			get
			{
				return FUseUndefSize;
			}
			set
			{
				FUseUndefSize = value;
			}
		}

		/// <summary>
		/// Affects loading only; SaveMessage writes a ContentInfo either way.
		/// </summary>
		public Boolean NoOuterContentInfo
		{
			get
			{
				return FNoOuterContentInfo;
			}
			set
			{
				FNoOuterContentInfo = value;
			}
		}

		public Boolean AllowUnknownContentTypes
		{
			get
			{
				return FAllowUnknownContentTypes;
			}
			set
			{
				FAllowUnknownContentTypes = value;
			}
		}

		public Byte[] CustomContentType
		{
			get
			{
				return FCustomContentType;
			}
			set
			{
				SetCustomContentType(value);
			}
		}

		/// <summary>
		/// Rebuilds the header bytes that come before the content inside an encapsulated
		/// ContentInfo, and the end-of-contents bytes that come after it. With only an OID
		/// (detached content), the whole ContentInfo encoding becomes the prefix. Otherwise the
		/// prefix is the ContentInfo header, the encoded OID, the [0] header and, where it applies,
		/// the inner content's header. Each indefinite-length level adds its tag plus 0x80 to the
		/// prefix and two zero bytes to the postfix.
		/// </summary>
		private void GetEnvelopedContentAffixes(TElASN1ConstrainedTag EnvDataTag, ref Byte[] Prefix, ref Byte[] Postfix)
		{
			Byte[] buff;

			buff = null;
			Postfix = SBUtils.__Global.EmptyArray();
			Prefix = SBUtils.__Global.EmptyArray();

			if (EnvDataTag.Count == 1 && EnvDataTag.GetField(0).CheckType(ASN1OBJECT_IDENTIFIER, false))
			{
				Int32 i = 0;
				EnvDataTag.SaveToBuffer(ref Prefix, 0, ref i);
				SBUtils.__Global.SetLength(ref Prefix, i);
				EnvDataTag.SaveToBuffer(ref Prefix, 0, ref i);
				SBUtils.__Global.SetLength(ref Prefix, i);
			}
			else
			if (EnvDataTag.Count >= 2 && EnvDataTag.GetField(0).CheckType(ASN1OBJECT_IDENTIFIER, false) &&
				EnvDataTag.GetField(1).CheckType((Byte)(ASN1CONSTRUCTED | ASN1CONTEXT | 0), true))
			{
				// Indefinite length is written as the tag followed by 0x80 and closed by 00 00.
				// Example: ContentInfo and [0] both indefinite, with an inner primitive OCTET
				// STRING of 5 bytes. The prefix is 30 80, then the OID bytes, then A0 80, then the
				// OCTET STRING header for length 5; the postfix is 00 00 00 00.
				if (EnvDataTag.UndefSize)
				{
					Prefix = SBUtils.__Global.SBConcatArrays(EnvDataTag.TagId, SBUtils.__Global.GetByteArrayFromByte((Byte)0x80));
					Postfix = SBUtils.__Global.BytesOfString("\x00\x00");
				}
				else
				{
					Prefix = SBASN1Tree.__Global.ASN1WriteTagAndLength(EnvDataTag.TagId, EnvDataTag.TagContentSize);
				}
				Int32 I = 0;
				EnvDataTag.GetField(0).SaveToBuffer(ref buff, ref I);
				SBUtils.__Global.SetLength(ref buff, I);
				EnvDataTag.GetField(0).SaveToBuffer(ref buff, ref I);
				SBUtils.__Global.SetLength(ref buff, I);
				Prefix = SBUtils.__Global.SBConcatArrays(Prefix, buff);
				if (EnvDataTag.GetField(1).UndefSize)
				{
					Prefix = SBUtils.__Global.SBConcatArrays(Prefix, SBUtils.__Global.SBConcatArrays(EnvDataTag.GetField(1).TagId, SBUtils.__Global.GetByteArrayFromByte((Byte)0x80)));
					// Inner closing markers are put in front of the ones already there, so the
					// postfix lists end-of-contents markers from the innermost level outwards.
					Postfix = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.BytesOfString("\x00\x00"), Postfix);
				}
				else
				{
					Prefix = SBUtils.__Global.SBConcatArrays(Prefix, 
						SBASN1Tree.__Global.ASN1WriteTagAndLength(EnvDataTag.GetField(1).TagId, EnvDataTag.GetField(1).TagContentSize));
				}

				// An empty [0] has no inner header to add.
				if (((TElASN1ConstrainedTag)(EnvDataTag.GetField(1))).Count < 1)
				{
					return;
				}

				TElASN1CustomTag Tag = ((TElASN1ConstrainedTag)(EnvDataTag.GetField(1))).GetField(0);
				// For the inner content, a primitive tag adds its header in indefinite or definite
				// form. A constructed OCTET STRING adds its header only when its length is
				// definite, and any other constructed tag adds nothing to the prefix.
				if (Tag.UndefSize)
				{
					if (!Tag.IsConstrained)
					{
						Prefix = SBUtils.__Global.SBConcatArrays(Prefix, SBUtils.__Global.SBConcatArrays(Tag.TagId, SBUtils.__Global.GetByteArrayFromByte((Byte)0x80)));
						Postfix = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.BytesOfString("\x00\x00"), Postfix);
					}
				}
				else if (!Tag.IsConstrained)
				{
					Prefix = SBUtils.__Global.SBConcatArrays(Prefix, SBASN1Tree.__Global.ASN1WriteTagAndLength(Tag.TagId, ((TElASN1SimpleTag)Tag).DataSource.Size));
				}
				else if (Tag.TagNum == ASN1OCTET_STRING)
				{
					Prefix = SBUtils.__Global.SBConcatArrays(Prefix, SBASN1Tree.__Global.ASN1WriteTagAndLength(Tag.TagId, Tag.TagContentSize));
				}
			}		
		}
	}
}
