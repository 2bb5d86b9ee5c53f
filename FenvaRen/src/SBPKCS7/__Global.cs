/*
 * Reads and writes the ASN.1 structures of PKCS#7/CMS messages: ContentInfo, SignerInfo and
 * IssuerAndSerialNumber. ProcessContentInfo validates a ContentInfo and then either copies its
 * content into a caller buffer or passes it to a signed, authenticated or digested data object.
 * ProcessSignerInfo fills a TElPKCS7Signer from a parsed SignerInfo, and SaveSignerInfo builds the
 * same SEQUENCE back from that object; the version and the NULL-parameter flag it records are what
 * the writer uses. Parsers return an int where 0 means success, and RaisePKCS7Error turns a
 * nonzero code into an exception. Most encodings are made in two passes: SaveToBuffer with a zero
 * size, resize to the size it reports, then save again.
 */
using System;
using System.Runtime.InteropServices;

using SBCustomCertStorage;
using SBX509;
using SBUtils;
using SBConstants;


namespace SBPKCS7 {
[System.Runtime.InteropServices.ComVisible(true)]
public class __Global {

	/// <summary>
	/// Format for EElPKCS7Error; the %d placeholder receives the numeric error code passed by
	/// RaisePKCS7Error.
	/// </summary>
	internal const string sPKCS7Error = "PKCS#7 error #%d";

	/// <summary>
	/// Copies the content of a ContentInfo SEQUENCE { OID, [0] content } into Buffer. Size is
	/// in/out: on entry it is the room in Buffer, on exit the content length. A too-small Size
	/// returns false with the needed length, so callers can resize and call again.
	/// </summary>
	public static bool ProcessContentInfo(SBASN1Tree.TElASN1ConstrainedTag Tag, ref byte[] Buffer, ref int Size, ref byte[] ContentType)
	{
		bool result = false;
		// Tag 48 is SEQUENCE; one field means a ContentInfo without content, two means it carries
		// content.
		if (Tag.TagId != 48 || (Tag.Count < 1 || Tag.Count > 2))
		{
			return result;
		}

		if (Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != 6)
		{
			return result;
		}

		// ContentType is set once the OID is found, so it is already filled even when a later
		// check returns false.
		ContentType = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0)).Content;
		if (Tag.Count == 2)
		{
			// The content must sit inside a constructed context tag [0] (160).
			if (!Tag.GetField(1).IsConstrained || Tag.GetField(1).TagId != 160)
			{
				return result;
			}

			if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).Count < 1)
			{
				return result;
			}

			// A primitive inner value is copied as raw content bytes. Example: 10 content bytes
			// with Size 4 give Size = 10 and false; with Size 16 they give Size = 10, 10 bytes
			// copied, and true.
			if (!SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0).IsConstrained)
			{
				int SizeTemp = Size;
				if (SizeTemp < (SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).Content != null ? ((System.Array)(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).Content)).Length : 0))
				{
					Size = (SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).Content != null ? ((System.Array)(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).Content)).Length : 0);
					result = false;
				}
				else
				{
					Size = (SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).Content != null ? ((System.Array)(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).Content)).Length : 0);
					SBUtils.__Global.SBMove(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).Content, 0, Buffer, 0, Size);
					result = true;
				}
			}
			else
			{
				// A constructed tag number 4 is a BER constructed OCTET STRING; only its content
				// is saved, so the caller receives the payload without the outer header. Any other
				// constructed value is saved with its full encoding.
				if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0).TagNum == (byte)(4))
				{
					result = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).SaveContentToBuffer(ref Buffer, ref Size);
				}
				else
				{
					result = (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).SaveToBuffer(ref Buffer, ref Size);
				}

			}

		}
		else
		{
			// With no [0] content, success is reported with a zero-length result.
			Size = 0;
			result = true;
		}

		return result;
	}

	/// <summary>
	/// Same ContentInfo checks as the buffer overload, but the content is passed to PKCS7Data by
	/// AddContentPart instead of being copied out. Only TElPKCS7AuthenticatedData and
	/// TElPKCS7SignedData targets receive parts. Other target types fall through and still return
	/// true, except where the TElPKCS7DigestedData branches return false.
	/// </summary>
	public static bool ProcessContentInfo(SBASN1Tree.TElASN1ConstrainedTag Tag, object PKCS7Data, bool ReadOnly, ref byte[] ContentType)
	{
		byte[] Buff = null;
		byte[] BuffEx = null;
		int i = 0;

		bool result = false;
		if (Tag.TagId != 48 || (Tag.Count < 1 || Tag.Count > 2))
		{
			return result;
		}

		if (Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != 6)
		{
			return result;
		}

		ContentType = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0)).Content;
		if (Tag.Count == 2)
		{
			if (!Tag.GetField(1).IsConstrained || Tag.GetField(1).TagId != 160)
			{
				return result;
			}

			if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).Count < 1)
			{
				return result;
			}

			if (!SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0).IsConstrained)
			{
				// A primitive value is passed on as its DataSource, as one single part; signed
				// data is marked non-multipart.
				if (PKCS7Data is TElPKCS7AuthenticatedData)
				{
					(PKCS7Data as TElPKCS7AuthenticatedData).AddContentPart(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).DataSource);
				}
				else if (PKCS7Data is TElPKCS7SignedData)
				{
					(PKCS7Data as TElPKCS7SignedData).FIsMultipart = false;
					(PKCS7Data as TElPKCS7SignedData).AddContentPart(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).DataSource);
				}
				else if (PKCS7Data is TElPKCS7DigestedData)
				{
					result = false;
					return result;
				}

				result = true;
			}
			else
			{
				// With ReadOnly set, a constructed OCTET STRING is passed on segment by segment:
				// each child's DataSource becomes one content part. The children are read as
				// simple tags.
				if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0).TagNum == (byte)(4) && ReadOnly)
				{
					for (int _stop_local = (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).Count - 1), i_local = 0; i_local <= _stop_local; i_local++)
					{
						if (PKCS7Data is TElPKCS7AuthenticatedData)
						{
							(PKCS7Data as TElPKCS7AuthenticatedData).AddContentPart(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).GetField(i_local)).DataSource);
						}
						else if (PKCS7Data is TElPKCS7SignedData)
						{
							(PKCS7Data as TElPKCS7SignedData).FIsMultipart = true;
							(PKCS7Data as TElPKCS7SignedData).AddContentPart(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).GetField(i_local)).DataSource);
						}

					} /* for */

				}
				else
				{
					// Other cases are encoded in full into BuffEx with the two-pass pattern; i
					// ends as the encoded length.
					i = 0;
					(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).SaveToBuffer(ref BuffEx, ref i);
					SBUtils.__Global.SetLength(ref BuffEx, i);
					(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).SaveToBuffer(ref BuffEx, ref i);
					SBUtils.__Global.SetLength(ref BuffEx, i);
					// For a constructed OCTET STRING, Buff receives only the content and i is
					// reset to that length. Otherwise Buff is a copy of BuffEx and i keeps the
					// full encoded length. Either way, AddContentPart(Buff, 0, i) gets the
					// matching length.
					if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0).TagNum == (byte)(4))
					{
						i = 0;
						SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).SaveContentToBuffer(ref Buff, ref i);
						SBUtils.__Global.SetLength(ref Buff, i);
						SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)).GetField(0)).SaveContentToBuffer(ref Buff, ref i);
						SBUtils.__Global.SetLength(ref Buff, i);
					}
					else
					{
						Buff = SBUtils.__Global.CloneArray(BuffEx);
					}

					if (PKCS7Data is TElPKCS7AuthenticatedData)
					{
						(PKCS7Data as TElPKCS7AuthenticatedData).AddContentPart(Buff, 0, i);
					}
					else if (PKCS7Data is TElPKCS7SignedData)
					{
						(PKCS7Data as TElPKCS7SignedData).AddContentPart(Buff, 0, i);
						(PKCS7Data as TElPKCS7SignedData).FRawMultipartContent = SBUtils.__Global.CloneArray(BuffEx);
						(PKCS7Data as TElPKCS7SignedData).FIsMultipart = true;
					}
					else if (PKCS7Data is TElPKCS7DigestedData)
					{
						result = false;
						return result;
					}

					SBUtils.__Global.ReleaseArray(ref Buff);
					SBUtils.__Global.ReleaseArray(ref BuffEx);
				}

				result = true;
			}

		}
		else
		{
			// Absent content adds nothing to PKCS7Data and is reported as success.
			i = 0;
			result = true;
		}

		return result;
	}

	/// <summary>
	/// Writes Signer as a SignerInfo SEQUENCE in this field order: version, signer identifier,
	/// digest algorithm, [0] authenticated attributes if any, signature algorithm, encrypted
	/// digest, [1] unauthenticated attributes if any. Signer.FVersion is overwritten here.
	/// </summary>
	public static void SaveSignerInfo(SBASN1Tree.TElASN1ConstrainedTag Tag, TElPKCS7Signer Signer)
	{
		Tag.TagId = 48;

		SBASN1Tree.TElASN1SimpleTag _tmp_V111 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
		_tmp_V111.TagId = 2;
		// Issuer type 0 gives version 1 and an IssuerAndSerialNumber identifier. Any other issuer
		// type gives version 3 and a [0] subject key identifier (tag 128).
		if ((int)Signer.FIssuer.IssuerType == 0)
		{
			Signer.FVersion = 1;
		}
		else
		{
			Signer.FVersion = 3;
		}

		_tmp_V111.Content = SBUtils.__Global.GetByteArrayFromByte((byte)(Signer.FVersion));

		if (Signer.FVersion == 1)
		{
			SaveIssuerAndSerialNumber(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true))), Signer.FIssuer);
		}
		else
		{
			_tmp_V111 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
			_tmp_V111.TagId = 128;
			_tmp_V111.Content = Signer.FIssuer.SubjectKeyIdentifier;
		}

		SBASN1Tree.TElASN1ConstrainedTag _tmp_V112 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
		// The digest algorithm is always written with the flag set to true, while the signature
		// algorithm below uses the flag recorded by ProcessSignerInfo.
		SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(_tmp_V112, Signer.FDigestAlgorithm, null, 0, true);

		if (Signer.FAuthenticatedAttributes.Count > 0)
		{
			SBASN1Tree.TElASN1ConstrainedTag _tmp_V113 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
			// SaveAttributes builds the attributes as a SET (49); the tag is then changed to the
			// implicit [0] (160) that SignerInfo uses. Unauthenticated attributes get [1] (161)
			// the same way.
			SBPKCS7Utils.__Global.SaveAttributes(_tmp_V113, Signer.FAuthenticatedAttributes, 49);
			_tmp_V113.TagId = 160;
		}

		_tmp_V112 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
		SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(_tmp_V112, Signer.FDigestEncryptionAlgorithm, Signer.FDigestEncryptionAlgorithmParams, 0, Signer.FWriteNullInDigestEncryptionAlgID);
		_tmp_V111 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
		_tmp_V111.TagId = 4;
		_tmp_V111.Content = SBUtils.__Global.CloneArray(Signer.FEncryptedDigest);

		if (Signer.FUnauthenticatedAttributes.Count > 0)
		{
			SBASN1Tree.TElASN1ConstrainedTag _tmp_V114 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
			SBPKCS7Utils.__Global.SaveAttributes(_tmp_V114, Signer.FUnauthenticatedAttributes, 49);
			_tmp_V114.TagId = 161;
		}

	}

	/// <summary>
	/// Parses a SignerInfo into SignerInfo and returns 0 or an error code; a failing sub-parser's
	/// code is returned unchanged. FEncodedValue and FContent each receive the whole encoding.
	/// FArchivalEncodedValue receives the concatenated encodings of each field read up to the
	/// encrypted digest, but not the unauthenticated attributes.
	/// </summary>
	public static int ProcessSignerInfo(SBASN1Tree.TElASN1CustomTag Tag, TElPKCS7Signer SignerInfo)
	{
		byte[] Buf = null;

		int i = 0;
		// Clearing first means that an early return leaves the fields it did not reach empty, not
		// holding values from an earlier parse.
		ResetSignerInfo(SignerInfo);

		int Sz = 0;
		Tag.SaveToBuffer(ref Buf, ref Sz);
		SBUtils.__Global.SetLength(ref Buf, Sz);
		Tag.SaveToBuffer(ref Buf, ref Sz);
		SBUtils.__Global.SetLength(ref Buf, Sz);
		SignerInfo.FEncodedValue = SBUtils.__Global.CloneArray(Buf);

		SignerInfo.FAuthenticatedAttributes.Count = 0;
		SignerInfo.FUnauthenticatedAttributes.Count = 0;
		SignerInfo.FArchivalEncodedValue = SBUtils.__Global.EmptyArray();

		if (!Tag.IsConstrained || Tag.TagId != 48)
		{
			i = 7699;
			return i;
		}

		// At least five fields are required: version, identifier, digest algorithm, signature
		// algorithm and encrypted digest.
		if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).Count < 5)
		{
			i = 7699;
			return i;
		}

		if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(0).IsConstrained || SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(0).TagId != 2)
		{
			i = 7699;
			return i;
		}

		// The version INTEGER must encode 1, 3 or 0; anything else returns 7698 rather than 7699.
		if (!SBUtils.__Global.CompareContent(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(0)).Content, SBUtils.__Global.GetByteArrayFromByte((byte)1)) && !SBUtils.__Global.CompareContent(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(0)).Content, SBUtils.__Global.GetByteArrayFromByte((byte)3)) && !SBUtils.__Global.CompareContent(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(0)).Content, SBUtils.__Global.GetByteArrayFromByte((byte)0)))
		{
			i = 7698;
			return i;
		}

		AppendArchivalTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(0), ref Sz, ref Buf, SignerInfo);

		Sz = 0;
		Tag.SaveToBuffer(ref SignerInfo.FContent, ref Sz);
		SBUtils.__Global.SetLength(ref SignerInfo.FContent, Sz);
		Tag.SaveToBuffer(ref SignerInfo.FContent, ref Sz);
		SBUtils.__Global.SetLength(ref SignerInfo.FContent, Sz);
		// Starting from -1 makes a second field that is neither a SEQUENCE nor a primitive [0]
		// return -1 as the error.
		i = -1;
		// A constructed SEQUENCE here is an IssuerAndSerialNumber (version 1); a primitive [0]
		// holds a subject key identifier (version 3). The version comes from this field, not from
		// the INTEGER checked above.
		if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(1).CheckType(48, true))
		{
			SignerInfo.FVersion = 1;
			i = ProcessIssuerAndSerialNumber(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(1), SignerInfo.FIssuer);
		}
		else if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(1).CheckType(128, false))
		{
			SignerInfo.FVersion = 3;
			SignerInfo.FIssuer.SubjectKeyIdentifier = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(1)).Content;
			SignerInfo.FIssuer.IssuerType = SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier;
			i = 0;
		}

		if (i != 0)
		{
			return i;
		}

		AppendArchivalTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(1), ref Sz, ref Buf, SignerInfo);
		i = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(2), ref SignerInfo.FDigestAlgorithm, ref SignerInfo.FDigestAlgorithmParams, false);
		if (i != 0)
		{
			return i;
		}

		AppendArchivalTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(2), ref Sz, ref Buf, SignerInfo);
		// j points at the signature algorithm: it is field 3, or field 4 when [0] authenticated
		// attributes are present. Example with attributes: signature algorithm 4, encrypted digest
		// 5, unauthenticated attributes 6.
		int j = 3;
		if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(3).IsConstrained && SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(3).TagId == 160)
		{
			i = SBPKCS7Utils.__Global.ProcessAttributes(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(3), SignerInfo.FAuthenticatedAttributes);
			if (i != 0)
			{
				return i;
			}

			Sz = 0;
			// The authenticated attributes are kept as encoded bytes too, with the first tag byte
			// replaced by 49 (SET). CMS computes the signature over that SET encoding, not over
			// the [0] form.
			SBUtils.__Global.SetLength(ref SignerInfo.FAuthenticatedAttributesPlain, Sz);
			SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(3).SaveToBuffer(ref SignerInfo.FAuthenticatedAttributesPlain, ref Sz);
			SBUtils.__Global.SetLength(ref SignerInfo.FAuthenticatedAttributesPlain, Sz);
			SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(3).SaveToBuffer(ref SignerInfo.FAuthenticatedAttributesPlain, ref Sz);
			SignerInfo.FAuthenticatedAttributesPlain[0] = (byte)(49);
			j = 4;
			AppendArchivalTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(3), ref Sz, ref Buf, SignerInfo);
		}

		i = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(j), ref SignerInfo.FDigestEncryptionAlgorithm, ref SignerInfo.FDigestEncryptionAlgorithmParams, false);
		if (i != 0)
		{
			return i;
		}

		// True when the algorithm identifier has more than one field, i.e. parameters are present.
		// SaveSignerInfo then writes the parameter field again, so the re-encoding matches.
		SignerInfo.FWriteNullInDigestEncryptionAlgID = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(j)).Count > 1;
		AppendArchivalTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(j), ref Sz, ref Buf, SignerInfo);

		j = j + 1;
		// The encrypted digest is mandatory; running out of fields before it is a structural
		// error.
		if (j >= SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).Count)
		{
			i = 7699;
			return i;
		}

		if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(j).IsConstrained || SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(j).TagId != 4)
		{
			i = 7699;
			return i;
		}

		SignerInfo.FEncryptedDigest = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(j)).Content;
		AppendArchivalTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(j), ref Sz, ref Buf, SignerInfo);

		j = j + 1;
		// No further field means no unauthenticated attributes, which is a successful parse.
		if (j >= SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).Count)
		{
			i = 0;
			return i;
		}

		// A trailing field that is not a constructed [1] is ignored and the parse still succeeds.
		if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(j).IsConstrained && SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(j).TagId == 161)
		{
			i = SBPKCS7Utils.__Global.ProcessAttributes(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(j), SignerInfo.FUnauthenticatedAttributes);
			if (i != 0)
			{
				return i;
			}

		}

		SBUtils.__Global.ReleaseArray(ref Buf);
		return 0;
	}

	/// <summary>
	/// A zero code does nothing, so a parser's return value can be passed here directly.
	/// </summary>
	public static void RaisePKCS7Error(int ErrorCode)
	{
		if (ErrorCode != 0)
		{
			throw new EElPKCS7Error(ErrorCode, sPKCS7Error, ErrorCode);
		}

	}

	/// <summary>
	/// Writes Issuer as SEQUENCE { Name, INTEGER serial }. Name entries are grouped into RDN SETs.
	/// A new SET is opened whenever an entry's group differs from the previous one. Example: groups
	/// 0,0,1 give two SETs, the first holding two attribute SEQUENCEs.
	/// </summary>
	internal static void SaveIssuerAndSerialNumber(SBASN1Tree.TElASN1ConstrainedTag Tag, SBPKCS7Utils.TElPKCS7Issuer Issuer)
	{
		Tag.TagId = 48;
		SBASN1Tree.TElASN1ConstrainedTag _tmp_V115 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
		_tmp_V115.TagId = 48;
		// Grt starts at -1 and EssTag at null, so the first entry always opens a SET.
		int Grt = -1;
		SBASN1Tree.TElASN1ConstrainedTag EssTag = null;
		for (int _stop_local = (Issuer.Issuer.Count - 1), i_local = 0; i_local <= _stop_local; i_local++)
		{
			if (Issuer.Issuer.get_Groups(i_local) != Grt || EssTag == null)
			{
				EssTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(_tmp_V115.GetField(_tmp_V115.AddField(true)));
				EssTag.TagId = 49;
				Grt = Issuer.Issuer.get_Groups(i_local);
			}

			SBASN1Tree.TElASN1ConstrainedTag EntityTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(EssTag.GetField(EssTag.AddField(true)));
			EntityTag.TagId = 48;
			SBASN1Tree.TElASN1SimpleTag _tmp_V116 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(EntityTag.GetField(EntityTag.AddField(false)));
			_tmp_V116.TagId = 6;
			_tmp_V116.Content = SBUtils.__Global.CloneArray(Issuer.Issuer.get_OIDs(i_local));

			_tmp_V116 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(EntityTag.GetField(EntityTag.AddField(false)));
			// Each attribute value is written as a primitive tag with the stored tag number.
			// Values read from a constructed element were stored with tag 4 and hold their full
			// encoding.
			_tmp_V116.TagId = Issuer.Issuer.get_Tags(i_local);
			_tmp_V116.Content = SBUtils.__Global.CloneArray(Issuer.Issuer[i_local]);

		}

		SBASN1Tree.TElASN1SimpleTag _tmp_V117 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
		_tmp_V117.TagId = 2;
		_tmp_V117.Content = SBUtils.__Global.CloneArray(Issuer.SerialNumber);
	}

	/// <summary>
	/// Flattens an IssuerAndSerialNumber into Issuer. Every AttributeTypeAndValue becomes one entry
	/// of Issuer.Issuer with its OID, value bytes, tag and group, where the group is the index of
	/// its RDN SET. Any structural mismatch returns 7693. Entries are appended, not replaced;
	/// ResetSignerInfo clears the list beforehand when called through ProcessSignerInfo.
	/// </summary>
	internal static int ProcessIssuerAndSerialNumber(SBASN1Tree.TElASN1CustomTag Tag, SBPKCS7Utils.TElPKCS7Issuer Issuer)
	{
		int i = 0;

		byte[] Buff = null;
		if (!Tag.IsConstrained || Tag.TagId != 48)
		{
			i = 7693;
			return i;
		}

		if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).Count < 2)
		{
			i = 7693;
			return i;
		}

		SBASN1Tree.TElASN1CustomTag NameTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(0);
		if (!NameTag.IsConstrained || NameTag.TagId != 48)
		{
			i = 7693;
			return i;
		}

		for (int _stop_local = (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(NameTag).Count - 1), idx1 = 0; idx1 <= _stop_local; idx1++)
		{
			SBASN1Tree.TElASN1CustomTag RDNTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(NameTag).GetField(idx1);
			if (!RDNTag.IsConstrained || RDNTag.TagId != 49)
			{
				i = 7693;
				return i;
			}

			// An RDN SET must hold at least one attribute, and each attribute must be exactly {
			// OID, value }.
			if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(RDNTag).Count < 1)
			{
				i = 7693;
				return i;
			}

			for (int _stop_local2 = (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(RDNTag).Count - 1), idx2 = 0; idx2 <= _stop_local2; idx2++)
			{
				SBASN1Tree.TElASN1CustomTag ATVTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(RDNTag).GetField(idx2);
				if (!ATVTag.IsConstrained || ATVTag.TagId != 48)
				{
					i = 7693;
					return i;
				}

				if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ATVTag).Count != 2)
				{
					i = 7693;
					return i;
				}

				if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ATVTag).GetField(0).IsConstrained || SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ATVTag).GetField(0).TagId != 6)
				{
					i = 7693;
					return i;
				}

				int TmpSize;
				byte TmpTag;
				// A constructed value is stored as its complete encoding under tag 4. A primitive
				// value keeps its own content and tag.
				if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ATVTag).GetField(1).IsConstrained)
				{
					TmpSize = 0;
					SBUtils.__Global.SetLength(ref Buff, TmpSize);
					SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ATVTag).GetField(1)).SaveToBuffer(ref Buff, ref TmpSize);
					SBUtils.__Global.SetLength(ref Buff, TmpSize);
					SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ATVTag).GetField(1)).SaveToBuffer(ref Buff, ref TmpSize);
					TmpTag = (byte)(4);
				}
				else
				{
					Buff = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ATVTag).GetField(1)).Content;
					TmpTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ATVTag).GetField(1).TagId;
				}

				Issuer.Issuer.Count = Issuer.Issuer.Count + 1;
				Issuer.Issuer.set_OIDs(Issuer.Issuer.Count - 1, SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ATVTag).GetField(0)).Content);
				Issuer.Issuer[Issuer.Issuer.Count - 1] = Buff;
				Issuer.Issuer.set_Tags(Issuer.Issuer.Count - 1, TmpTag);
				// The RDN index is stored as the group, so SaveIssuerAndSerialNumber can rebuild
				// the same SET boundaries.
				Issuer.Issuer.set_Groups(Issuer.Issuer.Count - 1, idx1);

			}

		}

		SBASN1Tree.TElASN1CustomTag SerialNumberTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag).GetField(1);
		// The serial number must be a primitive INTEGER. IssuerType is set only after the whole
		// structure has passed.
		if (SerialNumberTag.IsConstrained || SerialNumberTag.TagId != 2)
		{
			i = 7693;
			return i;
		}

		Issuer.SerialNumber = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SerialNumberTag).Content;
		Issuer.IssuerType = SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber;

		return 0;
	}

	public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_DATA = (SBConstants.TByteArrayConst)"";
	public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_SIGNED_DATA = (SBConstants.TByteArrayConst)"";
	public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_ENVELOPED_DATA = (SBConstants.TByteArrayConst)"";
	public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_SIGNED_AND_ENVELOPED_DATA = (SBConstants.TByteArrayConst)"";
	public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_DIGESTED_DATA = (SBConstants.TByteArrayConst)"";
	public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_ENCRYPTED_DATA = (SBConstants.TByteArrayConst)"";
	public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_AUTHENTICATED_DATA = (SBConstants.TByteArrayConst)"";
	public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_COMPRESSED_DATA = (SBConstants.TByteArrayConst)"";
	public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_AUTH_ENVELOPED_DATA = (SBConstants.TByteArrayConst)"";
	public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_TIMESTAMPED_DATA = (SBConstants.TByteArrayConst)"";
	public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_COMPRESSION_ZLIB = (SBConstants.TByteArrayConst)"";

	/// <summary>
	/// Encodes one field with the two-pass pattern and appends it to FArchivalEncodedValue. The
	/// caller's Buf and Sz are overwritten as scratch space.
	/// </summary>
	private static void AppendArchivalTag(SBASN1Tree.TElASN1CustomTag CustomTag, ref int Sz, ref byte[] Buf, TElPKCS7Signer SignerInfo)
	{
		Sz = 0;
		CustomTag.SaveToBuffer(ref Buf, ref Sz);
		SBUtils.__Global.SetLength(ref Buf, Sz);
		CustomTag.SaveToBuffer(ref Buf, ref Sz);
		SBUtils.__Global.SetLength(ref Buf, Sz);

		SignerInfo.FArchivalEncodedValue = SBUtils.__Global.SBConcatArrays(SignerInfo.FArchivalEncodedValue, Buf);
	}

	/// <summary>
	/// Resets every parsed field of SignerInfo to empty and the version to 0; the issuer name list
	/// is cleared.
	/// </summary>
	private static void ResetSignerInfo(TElPKCS7Signer SignerInfo)
	{
		SignerInfo.FVersion = 0;
		SignerInfo.FIssuer.Issuer.Clear();
		SignerInfo.FIssuer.SerialNumber = SBUtils.__Global.EmptyArray();
		SignerInfo.FIssuer.SubjectKeyIdentifier = SBUtils.__Global.EmptyArray();
		SignerInfo.FDigestAlgorithm = SBUtils.__Global.EmptyArray();
		SignerInfo.FDigestAlgorithmParams = SBUtils.__Global.EmptyArray();
		SignerInfo.FAuthenticatedAttributes.Count = 0;
		SignerInfo.FUnauthenticatedAttributes.Count = 0;
		SignerInfo.FDigestEncryptionAlgorithm = SBUtils.__Global.EmptyArray();
		SignerInfo.FDigestEncryptionAlgorithmParams = SBUtils.__Global.EmptyArray();
		SignerInfo.FEncryptedDigest = SBUtils.__Global.EmptyArray();
		SignerInfo.FAuthenticatedAttributesPlain = SBUtils.__Global.EmptyArray();
		SignerInfo.FContent = SBUtils.__Global.EmptyArray();
		SignerInfo.FEncodedValue = SBUtils.__Global.EmptyArray();
		SignerInfo.FArchivalEncodedValue = SBUtils.__Global.EmptyArray();
	}

}

}
