/*
 * Holds one Authenticode signature owned by a manager object, and can build it, sign it, parse it,
 * check it, timestamp it and serialize it. A new signature is set up with Init, then CalcSignature
 * builds the signed content, signs it and records a validity, and Save writes the CMS message out.
 * Load goes the other way: it parses a stream, checks the signed content's ASN.1 layout, compares
 * the signed file digest with the owner's current digest, and picks up any timestamp. Timestamping
 * takes two calls: StartTimestamp returns a request to send, and CompleteTimestamp takes the
 * server's reply. Nearly all steps work on the first signature of FMessage and on the
 * FCertificates storage. Certificates that come from a legacy timestamp reply are marked with Tag
 * 13398, so RemoveTimestamp can find and drop them later.
 */
using System;
using System.Text;

namespace SBAuthenticode
{
	
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElAuthenticodeSignature : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Digest of the file as it is now, taken from the owner. Load compares it with FFileDigest
		/// to tell an intact file from a changed one.
		/// </summary>
		protected internal byte[] FActualDigest;
		protected internal SBCustomCertStorage.TElMemoryCertStorage FCertificates;
		protected internal string FDescription;
		protected internal int FErrorCode;
		protected internal string FErrorMessage;
		/// <summary>
		/// Digest that the signed content records for the file, taken from the ASN.1 that Load
		/// parses or AssembleAuthenticodeData builds.
		/// </summary>
		protected internal byte[] FFileDigest;
		protected internal TSBAuthenticodeDigestAlgorithm FFileDigestAlgorithm;
		protected internal byte[] FFileDigestOID;
		/// <summary>
		/// The signed CMS message. The methods here read and change only its signature at index 0.
		/// </summary>
		protected internal SBCMS.TElSignedCMSMessage FMessage;
		/// <summary>
		/// Stream given to Load. Clear frees it, so this object owns the stream once Load has
		/// returned.
		/// </summary>
		protected internal System.IO.Stream FMessageStream;
		protected internal TElAuthenticodeManager FOwner;
		protected internal byte[] FSignatureDigest;
		/// <summary>
		/// Integer hash identifier passed to the CMS signature. Init derives it from the
		/// Authenticode enum and Load reads it back from the signature.
		/// </summary>
		protected internal int FSignatureDigestAlgorithm;
		protected internal byte[] FSignatureDigestOID;
		protected internal SBX509.TElX509Certificate FSigningCertificate;
		protected internal System.DateTime FSigningTime;
		protected internal byte[] FStatementOID;
		protected internal TSBAuthenticodeStatementType FStatementType;
		/// <summary>
		/// While this is non-null, CheckReadOnly, StartTimestamp and CompleteTimestamp refuse to go
		/// on, so the timestamp has to be removed before any change.
		/// </summary>
		protected internal TElAuthenticodeTimestamp FTimestamp;
		/// <summary>
		/// Set only after StartTimestamp has built a non-empty request. CompleteTimestamp reads it
		/// together with FTimestampPendingType to choose the kind of reply it expects.
		/// </summary>
		protected internal bool FTimestampPending;
		protected internal TSBAuthenticodeTimestampType FTimestampPendingType;
		protected internal string FURL;
		protected internal TSBAuthenticodeValidity FValidity;
		
		/// <summary>
		/// Builds the DER content that gets signed: SEQUENCE { SEQUENCE { OID PE image data,
		/// SEQUENCE { BIT STRING, [0] { [2] { [0] empty } } } }, SEQUENCE { SEQUENCE { OID digest,
		/// NULL }, OCTET STRING file digest } }. If any AddField call returns a child index other
		/// than the one expected, the method returns the empty array. Load checks the same layout
		/// when it reads a signature back.
		/// </summary>
		protected internal byte[] AssembleAuthenticodeData()
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			SBASN1Tree.TElASN1ConstrainedTag root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// In ASN.1, tag 48 is SEQUENCE. AddField returns the index of the new child.
				// Passing true makes a constructed child and false a primitive one, which is what
				// the casts after each call rely on.
				root.TagId = 48;
				if (root.AddField(true) != 0)
					return result;
				SBASN1Tree.TElASN1ConstrainedTag sequence = (SBASN1Tree.TElASN1ConstrainedTag)root.GetField(0);
				sequence.TagId = 48;
				if (sequence.AddField(false) != 0)
					return result;
				SBASN1Tree.TElASN1SimpleTag simple = (SBASN1Tree.TElASN1SimpleTag)sequence.GetField(0);
				simple.TagId = 6;
				simple.Content = (byte[])SBConstants.__Global.SB_OID_SPC_PE_IMAGE_DATA;
				if (sequence.AddField(true) != 1)
					return result;
				SBASN1Tree.TElASN1CustomTag field = sequence.GetField(1);
				field.TagId = 48;
				if (((SBASN1Tree.TElASN1ConstrainedTag)field).AddField(false) != 0)
					return result;
				simple = (SBASN1Tree.TElASN1SimpleTag)((SBASN1Tree.TElASN1ConstrainedTag)field).GetField(0);
				// BIT STRING holding the flags, built from the one-character string "\0". Load
				// rejects flags whose first content byte is non-zero.
				simple.TagId = 3;
				simple.Content = SBUtils.__Global.BytesOfString("\0");
				if (((SBASN1Tree.TElASN1ConstrainedTag)field).AddField(true) != 1)
					return result;
				field = ((SBASN1Tree.TElASN1ConstrainedTag)field).GetField(1);
				// Context tags [0] constructed (160) and [2] constructed (162) wrap a primitive
				// [0] (128) with empty content. Load accepts an empty stamp here.
				field.TagId = 160;
				if (((SBASN1Tree.TElASN1ConstrainedTag)field).AddField(true) != 0)
					return result;
				field = ((SBASN1Tree.TElASN1ConstrainedTag)field).GetField(0);
				field.TagId = 162;
				if (((SBASN1Tree.TElASN1ConstrainedTag)field).AddField(false) != 0)
					return result;
				field = ((SBASN1Tree.TElASN1ConstrainedTag)field).GetField(0);
				field.TagId = 128;
				((SBASN1Tree.TElASN1SimpleTag)field).Content = SBUtils.__Global.EmptyArray();
				// Second top-level child: the algorithm identifier (OID plus NULL parameters, tag
				// 5) followed by the file digest as an OCTET STRING (tag 4).
				if (root.AddField(true) != 1)
					return result;
				sequence = (SBASN1Tree.TElASN1ConstrainedTag)root.GetField(1);
				sequence.TagId = 48;
				if (sequence.AddField(true) != 0)
					return result;
				field = sequence.GetField(0);
				field.TagId = 48;
				if (((SBASN1Tree.TElASN1ConstrainedTag)field).AddField(false) != 0)
					return result;
				simple = (SBASN1Tree.TElASN1SimpleTag)((SBASN1Tree.TElASN1ConstrainedTag)field).GetField(0);
				simple.TagId = 6;
				simple.Content = FFileDigestOID;
				if (((SBASN1Tree.TElASN1ConstrainedTag)field).AddField(false) != 1)
					return result;
				simple = (SBASN1Tree.TElASN1SimpleTag)((SBASN1Tree.TElASN1ConstrainedTag)field).GetField(1);
				simple.TagId = 5;
				simple.Content = SBUtils.__Global.EmptyArray();
				if (sequence.AddField(false) != 1)
					return result;
				simple = (SBASN1Tree.TElASN1SimpleTag)sequence.GetField(1);
				simple.TagId = 4;
				simple.Content = FileDigest;
				// SaveToBuffer runs twice. The first call, made with an empty buffer, only reports
				// the size needed. The buffer is then sized to that, and the second call writes
				// the bytes. If the second write fails, whatever is in result at that point is
				// returned.
				int size = 0;
				result = SBUtils.__Global.EmptyArray();
				root.SaveToBuffer(ref result, ref size);
				SBUtils.__Global.SetLength(ref result, size);
				if (!root.SaveToBuffer(ref result, ref size))
					return result;
				SBUtils.__Global.SetLength(ref result, size);
			}
			finally
			{
				// FreeAndNil in the finally block frees the tree on every path, including each
				// early return above.
				object disposable = root;
				SBUtils.__Global.FreeAndNil(ref disposable);
				root = (SBASN1Tree.TElASN1ConstrainedTag)disposable;
			}
			return result;
		}
		
		/// <summary>
		/// Signs the file again from scratch. It gets the file digest from the owner, builds the
		/// content with AssembleAuthenticodeData, creates a new CMS message, adds one Authenticode
		/// signature with the opus info and statement type attributes, and signs with
		/// FSigningCertificate. It then merges the message's certificates into FCertificates and
		/// sets FValidity by checking the new signature. Init has to run first so that the
		/// algorithms, OIDs and certificate are set.
		/// </summary>
		protected internal void CalcSignature()
		{
			SBUtils.__Global.ReleaseArray(ref FFileDigest);
			SBUtils.__Global.ReleaseArray(ref FSignatureDigest);
			FFileDigest = FOwner.GetDigest(FFileDigestAlgorithm);
			// Right after signing, the actual digest is a copy of the signed one, so a later
			// comparison of the two matches until the file changes.
			FActualDigest = SBUtils.__Global.CloneArray(FFileDigest);
			byte[] data = AssembleAuthenticodeData();
			try
			{
				// CreateNew replaces whatever FMessage held before, so any earlier signature and
				// timestamp on it are gone.
				FMessage.CreateNew(data, 0, data == null ? 0 : data.Length);
				FMessage.ContentType = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_SPC_INDIRECT_DATA);
				FMessage.ContentVersion = 1;
				SBUtils.__Global.ReleaseArray(ref data);
				SBCMS.TElCMSSignature signature = FMessage[FMessage.AddSignature()];
				signature.AuthenticodeMode = true;
				signature.ContentType = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_SPC_INDIRECT_DATA);
				signature.DigestAlgorithm = FSignatureDigestAlgorithm;
				// An empty FSigningTime clears the option flag worth 2. A set time stores the time
				// and sets that flag. The flag worth 32 is cleared in either case.
				if (SBUtils.__Global.IsEmptyDateTime(FSigningTime))
					signature.SigningOptions = signature.SigningOptions & ~2;
				else
				{
					signature.SigningTime = FSigningTime;
					signature.SigningOptions = signature.SigningOptions | 2;
				}
				signature.SigningOptions = signature.SigningOptions & ~32;
				// An attribute is appended by raising Count by one, setting the OID at the new
				// last index, and then adding the encoded value to that index's value list.
				int attributeIndex = signature.CustomSignedAttributes.Count;
				signature.CustomSignedAttributes.Count = attributeIndex + 1;
				signature.CustomSignedAttributes[attributeIndex] = (byte[])SBConstants.__Global.SB_OID_SPC_SP_OPUS_INFO;
				data = FormatOpusInfo();
				signature.CustomSignedAttributes.get_Values(attributeIndex).Add(data);
				SBUtils.__Global.ReleaseArray(ref data);
				if (FStatementType != TSBAuthenticodeStatementType.acsUnknown)
				{
					attributeIndex = signature.CustomSignedAttributes.Count;
					signature.CustomSignedAttributes.Count = attributeIndex + 1;
					signature.CustomSignedAttributes[attributeIndex] = (byte[])SBConstants.__Global.SB_OID_SPC_STATEMENT_TYPE;
					byte[] statement;
					// Commercial gets the commercial key-purpose OID. Any other non-unknown type,
					// such as Individual, gets the individual OID.
					if (FStatementType == TSBAuthenticodeStatementType.acsCommercial)
						statement = SBASN1Tree.__Global.FormatAttributeValue(6, (byte[])SBConstants.__Global.SB_OID_SPC_COMMERCIAL_SP_KEY_PURPOSE);
					else
						statement = SBASN1Tree.__Global.FormatAttributeValue(6, (byte[])SBConstants.__Global.SB_OID_SPC_INDIVIDUAL_SP_KEY_PURPOSE);
					data = SBASN1.__Global.WritePrimitive(48, statement);
					SBUtils.__Global.ReleaseArray(ref statement);
					signature.CustomSignedAttributes.get_Values(attributeIndex).Add(data);
					SBUtils.__Global.ReleaseArray(ref data);
				}
				// The next steps read the certificate list, MessageDigest and the check result, so
				// they all depend on this signing step.
				signature.Sign(FSigningCertificate, null);
				int count = FMessage.Certificates.Count;
				// Certificates that FCertificates does not already hold are added to it, so a
				// second call adds no duplicates.
				for (int index = 0; index < count; index++)
				{
					SBX509.TElX509Certificate certificate = FMessage.Certificates[index];
					if (!FCertificates.IsPresent(certificate))
						FCertificates.Add(certificate, true);
				}
				FSigningCertificate = FindSigningCertificate(FCertificates);
				FSignatureDigest = SBUtils.__Global.CloneArray(signature.MessageDigest);
				// Maps the CMS result onto the Authenticode validity. Any result not listed below,
				// such as a failed parse, counts as corrupted.
				switch (signature.Validate())
				{
					case SBPKICommon.TSBCMSSignatureValidity.csvValid:
						FValidity = TSBAuthenticodeValidity.acvValid;
						break;
					case SBPKICommon.TSBCMSSignatureValidity.csvInvalid:
						FValidity = TSBAuthenticodeValidity.acvInvalid;
						break;
					case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound:
						FValidity = TSBAuthenticodeValidity.acvNoSigner;
						break;
					default:
						FValidity = TSBAuthenticodeValidity.acvCorrupted;
						break;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref data);
			}
		}
		
		/// <summary>
		/// The owner's own read-only check runs first. After it, any signature that carries a
		/// timestamp is refused with error 9226.
		/// </summary>
		protected internal void CheckReadOnly()
		{
			if (FOwner != null)
				FOwner.CheckReadOnly();
			if (FTimestamp != null)
				throw new EElAuthenticodeError(9226, "Cannot change a timestamped signature, remove the timestamp first");
		}
		
		/// <summary>
		/// Resets every field that Load fills in. It also frees the timestamp and the stored
		/// stream, and empties the message and certificate storage, which stay allocated so they
		/// can be reused.
		/// </summary>
		protected internal void Clear()
		{
			SBUtils.__Global.ReleaseArray(ref FActualDigest);
			SBUtils.__Global.ReleaseString(ref FDescription);
			SBUtils.__Global.ReleaseArray(ref FFileDigest);
			SBUtils.__Global.ReleaseArray(ref FFileDigestOID);
			SBUtils.__Global.ReleaseArray(ref FSignatureDigest);
			SBUtils.__Global.ReleaseArray(ref FSignatureDigestOID);
			SBUtils.__Global.ReleaseArray(ref FStatementOID);
			SBUtils.__Global.ReleaseString(ref FURL);
			FFileDigestAlgorithm = TSBAuthenticodeDigestAlgorithm.acdUnknown;
			FStatementType = TSBAuthenticodeStatementType.acsUnknown;
			FValidity = TSBAuthenticodeValidity.acvUnknown;
			FSigningCertificate = null;
			FSigningTime = SBUtils.__Global.EmptyDateTime();
			FCertificates.Clear();
			object disposable = FTimestamp;
			SBUtils.__Global.FreeAndNil(ref disposable);
			FTimestamp = (TElAuthenticodeTimestamp)disposable;
			FMessage.Clear();
			disposable = FMessageStream;
			SBUtils.__Global.FreeAndNil(ref disposable);
			FMessageStream = (System.IO.Stream)disposable;
		}
		
		/// <summary>
		/// Takes a legacy reply: Base64 text holding a signed CMS message. The content of the
		/// reply's first signature is added to our first signature as a countersignature. The
		/// reply's new certificates go into both FMessage.Certificates and FCertificates, each
		/// marked with Tag 13398. Throws 9228 when the reply is empty, decodes to nothing, or has
		/// no signature.
		/// </summary>
		protected internal TElAuthenticodeTimestamp CompleteLegacyTimestamp(byte[] Response)
		{
			if ((Response == null ? 0 : Response.Length) == 0)
				throw new EElAuthenticodeError(9228, "Invalid response from timestamp server");
			byte[] decoded = SBEncoding.__Global.Base64DecodeBinary(Response);
			if ((decoded == null ? 0 : decoded.Length) == 0)
				throw new EElAuthenticodeError(9228, "Invalid response from timestamp server");
			SBCMS.TElCMSSignature signature = FMessage[0];
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			TElAuthenticodeTimestamp timestamp;
			try
			{
				SBStreams.__Global.StreamWrite(stream, decoded);
				SBStreams.__Global.StreamRewind(stream);
				SBUtils.__Global.ReleaseArray(ref decoded);
				SBCMS.TElSignedCMSMessage response = new SBCMS.TElSignedCMSMessage();
				try
				{
					response.Open(stream, null, 0L, 0L);
					if (response.SignatureCount == 0)
						throw new EElAuthenticodeError(9228, "Invalid response from timestamp server");
					// The returned index is used both to load the timestamp and, if loading fails,
					// to remove the countersignature again.
					int countersignatureIndex = signature.AddCountersignature(response[0].Content);
					int count = response.Certificates.Count;
					for (int index = 0; index < count; index++)
					{
						SBX509.TElX509Certificate certificate = response.Certificates[index];
						// Only certificates not already in the message are added and tagged.
						// Certificates that were already there keep their own Tag, so a rollback
						// leaves them in place.
						if (!FMessage.Certificates.IsPresent(certificate))
						{
							int added = FMessage.Certificates.Count;
							FMessage.Certificates.Add(certificate, false);
							certificate = FMessage.Certificates[added];
							certificate.Tag = 13398;
						}
					}
					timestamp = new TElAuthenticodeTimestamp(this, TSBAuthenticodeTimestampType.actLegacy);
					try
					{
						timestamp.LoadLegacy(signature[countersignatureIndex], signature.EncryptedDigest);
						timestamp.FData = signature[countersignatureIndex];
					}
					catch (Exception)
					{
						object disposable = timestamp;
						SBUtils.__Global.FreeAndNil(ref disposable);
						timestamp = (TElAuthenticodeTimestamp)disposable;
						signature.RemoveCountersignature(countersignatureIndex);
						int position = 0;
						while (position < FMessage.Certificates.Count)
						{
							SBX509.TElX509Certificate certificate = FMessage.Certificates[position];
							if (object.Equals(certificate.Tag, 13398))
								FMessage.Certificates.Remove(position);
							else
								position++;
						}
						throw;
					}
					// FCertificates gets the reply's certificates only after loading has
					// succeeded, so a failed reply never reaches it.
					for (int index = 0; index < count; index++)
					{
						SBX509.TElX509Certificate certificate = response.Certificates[index];
						if (!FCertificates.IsPresent(certificate))
						{
							int added = FCertificates.Count;
							FCertificates.Add(certificate, false);
							certificate = FCertificates[added];
							certificate.Tag = 13398;
						}
					}
					timestamp.FindSigningCertificate(FCertificates);
				}
				finally
				{
					object disposable = response;
					SBUtils.__Global.FreeAndNil(ref disposable);
					response = (SBCMS.TElSignedCMSMessage)disposable;
				}
			}
			finally
			{
				object disposable = stream;
				SBUtils.__Global.FreeAndNil(ref disposable);
				stream = (System.IO.MemoryStream)disposable;
			}
			return timestamp;
		}
		
		/// <summary>
		/// Takes an RFC 3161 reply. The timestamp is loaded first. Only if that works is the raw
		/// reply appended to the signature's unsigned timestamp attribute, so a bad reply leaves
		/// the message unchanged. An attribute that already exists is reused instead of being added
		/// a second time.
		/// </summary>
		protected internal TElAuthenticodeTimestamp CompleteTrustedTimestamp(byte[] Response)
		{
			TElAuthenticodeTimestamp timestamp = new TElAuthenticodeTimestamp(this, TSBAuthenticodeTimestampType.actTrusted);
			try
			{
				timestamp.LoadTrusted(FMessage[0], Response, FCertificates);
			}
			catch (Exception)
			{
				object disposable = timestamp;
				SBUtils.__Global.FreeAndNil(ref disposable);
				timestamp = (TElAuthenticodeTimestamp)disposable;
				throw;
			}
			int attributeIndex = FMessage[0].CustomUnsignedAttributes.FindAttribute((byte[])SBConstants.__Global.SB_OID_SPC_RFC3161_TIMESTAMP);
			if (attributeIndex < 0)
			{
				attributeIndex = FMessage[0].CustomUnsignedAttributes.Count;
				FMessage[0].CustomUnsignedAttributes.Count = FMessage[0].CustomUnsignedAttributes.Count + 1;
				FMessage[0].CustomUnsignedAttributes[attributeIndex] = (byte[])SBConstants.__Global.SB_OID_SPC_RFC3161_TIMESTAMP;
			}
			FMessage[0].CustomUnsignedAttributes.get_Values(attributeIndex).Add(Response);
			return timestamp;
		}
		
		/// <summary>
		/// Builds a legacy request, SEQUENCE { OID timestamp request, SEQUENCE { OID PKCS#7 data,
		/// [0] { OCTET STRING encrypted digest } } }, then Base64-encodes it. If building fails,
		/// the empty result is returned, and StartTimestamp turns that into error 9227.
		/// </summary>
		protected internal byte[] CreateLegacyTimestampRequest()
		{
			byte[] request = null;
			byte[] result = SBUtils.__Global.EmptyArray();
			SBASN1Tree.TElASN1ConstrainedTag root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			int size;
			try
			{
				root.TagId = 48;
				if (root.AddField(false) != 0)
					return result;
				SBASN1Tree.TElASN1SimpleTag simple = (SBASN1Tree.TElASN1SimpleTag)root.GetField(0);
				simple.TagId = 6;
				simple.Content = (byte[])SBConstants.__Global.SB_OID_SPC_TIMESTAMP_REQUEST;
				if (root.AddField(true) != 1)
					return result;
				SBASN1Tree.TElASN1ConstrainedTag sequence = (SBASN1Tree.TElASN1ConstrainedTag)root.GetField(1);
				sequence.TagId = 48;
				if (sequence.AddField(false) != 0)
					return result;
				simple = (SBASN1Tree.TElASN1SimpleTag)sequence.GetField(0);
				simple.TagId = 6;
				simple.Content = (byte[])SBConstants.__Global.SB_OID_PKCS7_DATA;
				if (sequence.AddField(true) != 1)
					return result;
				sequence = (SBASN1Tree.TElASN1ConstrainedTag)sequence.GetField(1);
				sequence.TagId = 160;
				if (sequence.AddField(false) != 0)
					return result;
				simple = (SBASN1Tree.TElASN1SimpleTag)sequence.GetField(0);
				simple.TagId = 4;
				simple.Content = FMessage[0].EncryptedDigest;
				// The same two-pass save as in AssembleAuthenticodeData. A reported size of 0
				// means the tree could not be encoded.
				size = 0;
				SBUtils.__Global.SetLength(ref request, 0);
				root.SaveToBuffer(ref request, ref size);
				if (size == 0)
					return result;
				SBUtils.__Global.SetLength(ref request, size);
				root.SaveToBuffer(ref request, ref size);
				SBUtils.__Global.SetLength(ref request, size);
			}
			finally
			{
				object disposable = root;
				SBUtils.__Global.FreeAndNil(ref disposable);
				root = (SBASN1Tree.TElASN1ConstrainedTag)disposable;
			}
			
			// CR (13) and LF (10) are appended after the Base64 text. For example, 40 encoded
			// bytes become 42.
			result = SBEncoding.__Global.Base64EncodeBinary(request, true);
			SBUtils.__Global.ReleaseArray(ref request);
			size = result == null ? 0 : result.Length;
			SBUtils.__Global.SetLength(ref result, size + 2);
			result[size] = 13;
			result[size + 1] = 10;
			return result;
		}
		
		/// <summary>
		/// A trusted request is the hash of the first signature's encrypted digest, made with
		/// FSignatureDigestAlgorithm by HashBuffer.
		/// </summary>
		protected internal byte[] CreateTrustedTimestampRequest()
		{
			return __Global.HashBuffer(FSignatureDigestAlgorithm, FMessage[0].EncryptedDigest);
		}
		
		/// <summary>
		/// Returns the first certificate whose issuer name and serial number both match the first
		/// signature's signer. Returns null when the storage is null, empty or has no match.
		/// </summary>
		protected internal SBX509.TElX509Certificate FindSigningCertificate(SBCustomCertStorage.TElCustomCertStorage Certificates)
		{
			if (Certificates != null && Certificates.Count != 0)
			{
				SBPKCS7Utils.TElPKCS7Issuer signer = GetSigner();
				int count = Certificates.Count;
				for (int index = 0; index < count; index++)
				{
					SBX509.TElX509Certificate certificate = Certificates[index];
					if (!SBRDN.__Global.CompareRDN(signer.Issuer, certificate.IssuerRDN))
						continue;
					if (SBUtils.__Global.CompareContent(signer.SerialNumber, certificate.SerialNumber))
						return certificate;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Position of this signature in the owner's list, or -1 when there is no owner.
		/// </summary>
		protected internal int GetIndex()
		{
			int i;
			if (FOwner == null)
				i = -1;
			else
				i = FOwner.FSignatures.IndexOf(this);
			return i;
		}
		
		protected internal SBPKCS7Utils.TElPKCS7Issuer GetSigner()
		{
			return FMessage[0].Signer;
		}
		
		/// <summary>
		/// Stores the parameters for a later CalcSignature. The signature's hash algorithm and OID
		/// both come from the same Authenticode algorithm, so file digest and signature digest use
		/// one hash. With IncludeSigningTime the current UTC time is recorded; without it the time
		/// is empty and CalcSignature leaves the signing time out.
		/// </summary>
		protected internal void Init(TSBAuthenticodeDigestAlgorithm ADigestAlgorithm, SBX509.TElX509Certificate ASigningCertificate, TSBAuthenticodeStatementType AStatementType, string ADescription, string AURL, bool IncludeSigningTime)
		{
			FDescription = ADescription;
			FFileDigestAlgorithm = ADigestAlgorithm;
			FFileDigestOID = __Global.GetDigestAlgorithmOID(ADigestAlgorithm);
			FSignatureDigestAlgorithm = __Global.GetDigestAlgorithm(ADigestAlgorithm);
			FSignatureDigestOID = SBUtils.__Global.CloneArray(FFileDigestOID);
			FSigningCertificate = ASigningCertificate;
			FStatementType = AStatementType;
			FStatementOID = __Global.GetStatementTypeOID(AStatementType);
			FURL = AURL;
			FValidity = TSBAuthenticodeValidity.acvUnknown;
			if (IncludeSigningTime)
				FSigningTime = SBUtils.__Global.DateTimeUtcNow();
			else
				FSigningTime = SBUtils.__Global.EmptyDateTime();
		}
		
		/// <summary>
		/// Moving is done by the owner. Without an owner this does nothing.
		/// </summary>
		protected internal void SetIndex(int Value)
		{
			if (FOwner != null)
				FOwner.MoveSignature(this, Value);
		}
		
		/// <summary>
		/// Parses a signature from Stream and checks it. When IsRoot is true, any structural error
		/// throws through ProcessError. When it is false, the error code and message are recorded,
		/// validity is set to corrupted and parsing goes on. The method reads the content's layout
		/// and digests, copies the certificates, reads the optional attributes, compares the CMS
		/// result and the digests, and last of all looks for a trusted timestamp and then a legacy
		/// one.
		/// </summary>
		protected internal void Load(System.IO.Stream Stream, bool IsRoot)
		{
			byte[] buffer = null;
			
			// Clear runs first so that no value from an earlier load survives. It also frees any
			// stream kept from before.
			Clear();
			FMessage.Open(Stream, null, 0L, 0L);
			if (!SBUtils.__Global.CompareContent(FMessage.ContentType, SBConstants.__Global.SB_OID_SPC_INDIRECT_DATA))
				ProcessError(9223, "Invalid authenticode content type", IsRoot);
			// The whole embedded content is read into memory as one buffer before the ASN.1 is
			// parsed.
			SBUtils.__Global.SetLength(ref buffer, (int)FMessage.Content.Size);
			FMessage.Content.Read(ref buffer, 0, buffer == null ? 0 : buffer.Length, 0L);
			SBASN1Tree.TElASN1ConstrainedTag root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				try
				{
					if (!root.LoadFromBuffer(buffer))
						ProcessError(9223, "Invalid authenticode signed data", IsRoot);
					SBUtils.__Global.ReleaseArray(ref buffer);
				}
				catch (EElAuthenticodeError)
				{
					throw;
				}
				catch (Exception ex)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(ex))
						throw;
					ProcessError(9223, "Invalid authenticode signed data", IsRoot);
				}
				if (root.Count == 0)
					ProcessError(9223, "Invalid authenticode signed data", IsRoot);
				SBASN1Tree.TElASN1CustomTag tag = root.GetField(0);
				if (tag == null || !tag.IsConstrained)
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				// From here on root points at the outer SEQUENCE inside the parsed container. The
				// finally block frees whatever root refers to at that point.
				root = (SBASN1Tree.TElASN1ConstrainedTag)tag;
				if (root.Count < 2)
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				SBASN1Tree.TElASN1CustomTag field = root.GetField(0);
				if (field == null || !field.IsConstrained)
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				SBASN1Tree.TElASN1ConstrainedTag sequence = (SBASN1Tree.TElASN1ConstrainedTag)field;
				if (sequence.Count < 2)
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				field = sequence.GetField(0);
				if (field == null || field.TagId != 6)
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				if (!SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)field).Content, SBConstants.__Global.SB_OID_SPC_PE_IMAGE_DATA))
					ProcessError(9223, "Invalid PE image data OID", IsRoot);
				field = sequence.GetField(1);
				if (field == null || !field.IsConstrained || ((SBASN1Tree.TElASN1ConstrainedTag)field).Count != 2)
					ProcessError(9223, "Invalid PE image data structure", IsRoot);
				tag = ((SBASN1Tree.TElASN1ConstrainedTag)field).GetField(0);
				if (tag == null || tag.IsConstrained || tag.TagId != 3)
					ProcessError(9223, "Invalid PE image data structure", IsRoot);
				SBASN1Tree.TElASN1SimpleTag simple = (SBASN1Tree.TElASN1SimpleTag)tag;
				// Empty flags and flags whose first byte is 0 are accepted. Any other first byte
				// gives error 9230.
				if (simple.Content != null && simple.Content.Length != 0 && simple.Content[0] != 0)
					ProcessError(9230, "PE image data flags are not supported", IsRoot);
				field = ((SBASN1Tree.TElASN1ConstrainedTag)field).GetField(1);
				if (field == null || !field.IsConstrained || field.TagId != 160 || ((SBASN1Tree.TElASN1ConstrainedTag)field).Count != 1)
					ProcessError(9223, "Invalid PE image data structure", IsRoot);
				field = ((SBASN1Tree.TElASN1ConstrainedTag)field).GetField(0);
				if (field == null || !field.IsConstrained)
					ProcessError(9223, "Invalid PE image data structure", IsRoot);
				// For the inner choice, [0] (160) needs no further check and [1] (161) must have
				// exactly two children. [2] (162) must hold a primitive [0] or [1] whose content
				// is empty or equal to the matching stamp constant. Any other tag goes through
				// without a check.
				byte tagId = field.TagId;
				switch (tagId)
				{
					case 160:
						break;
					case 161:
						if (((SBASN1Tree.TElASN1ConstrainedTag)field).Count != 2)
							ProcessError(9223, "Invalid PE image data structure", IsRoot);
						break;
					case 162:
						field = ((SBASN1Tree.TElASN1ConstrainedTag)field).GetField(0);
						if (field == null || field.IsConstrained)
							ProcessError(9223, "Invalid PE image data structure", IsRoot);
						tagId = field.TagId;
						switch (tagId)
						{
							case 128:
								simple = (SBASN1Tree.TElASN1SimpleTag)field;
								if ((simple.Content == null ? 0 : simple.Content.Length) != 0 && !SBUtils.__Global.CompareContent(simple.Content, __Global.SB_AUTHENTICODE_PE_IMAGE_DATA_UNICODE_STAMP))
									ProcessError(9223, "Invalid PE image stamp", IsRoot);
								break;
							case 129:
								simple = (SBASN1Tree.TElASN1SimpleTag)field;
								if ((simple.Content == null ? 0 : simple.Content.Length) != 0 && !SBUtils.__Global.CompareContent(simple.Content, __Global.SB_AUTHENTICODE_PE_IMAGE_DATA_ASCII_STAMP))
									ProcessError(9223, "Invalid PE image stamp", IsRoot);
								break;
							default:
								ProcessError(9223, "Invalid PE image data structure", IsRoot);
								break;
						}
						break;
				}
				// The second element gives the digest: its algorithm OID sets
				// FFileDigestAlgorithm, and its OCTET STRING is the digest that was signed.
				field = root.GetField(1);
				if (field == null || !field.IsConstrained)
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				sequence = (SBASN1Tree.TElASN1ConstrainedTag)field;
				if (sequence.Count < 2)
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				field = sequence.GetField(0);
				if (field == null || !field.IsConstrained)
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				if (((SBASN1Tree.TElASN1ConstrainedTag)field).Count != 2)
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				field = ((SBASN1Tree.TElASN1ConstrainedTag)field).GetField(0);
				if (field == null || field.TagId != 6)
					ProcessError(9223, "Cannot get signed digest", IsRoot);
				FFileDigestOID = SBUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag)field).Content);
				FFileDigestAlgorithm = __Global.GetAuthenticodeDigestAlgorithm(FFileDigestOID);
				field = sequence.GetField(1);
				if (field == null || field.TagId != 4)
					ProcessError(9223, "Cannot get signed digest", IsRoot);
				FFileDigest = SBUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag)field).Content);
				// The owner's digest of the current file, made with the same algorithm. It is
				// compared with FFileDigest after the CMS check below.
				FActualDigest = FOwner.GetDigest(FFileDigestAlgorithm);
			}
			finally
			{
				object disposable = root;
				SBUtils.__Global.FreeAndNil(ref disposable);
				root = (SBASN1Tree.TElASN1ConstrainedTag)disposable;
			}
			FCertificates.Clear();
			// The message's certificates are copied into FCertificates, and FindSigningCertificate
			// searches that copy.
			__Global.CopyCertificates(FMessage.Certificates, FCertificates);
			if (FMessage.SignatureCount == 0)
				ProcessError(9222, "No authenticode signature", IsRoot);
			SBCMS.TElCMSSignature signature = FMessage[0];
			FSignatureDigestAlgorithm = signature.DigestAlgorithm;
			FSignatureDigestOID = SBConstants.__Global.GetOIDByHashAlgorithm(FSignatureDigestAlgorithm);
			FSignatureDigest = SBUtils.__Global.CloneArray(signature.MessageDigest);
			FSigningTime = signature.SigningTime;
			FSigningCertificate = FindSigningCertificate(FCertificates);
			int attributeIndex;
			// Opus info and statement type are read only when signed attributes are present. In
			// each case the attribute's first value is the one used.
			if (signature.SignedAttributesPresent)
			{
				attributeIndex = signature.CustomSignedAttributes.FindAttribute((byte[])SBConstants.__Global.SB_OID_SPC_SP_OPUS_INFO);
				if (attributeIndex >= 0 && signature.CustomSignedAttributes.get_Values(attributeIndex) != null && signature.CustomSignedAttributes.get_Values(attributeIndex).Count != 0)
					LoadOpusInfo(signature.CustomSignedAttributes.get_Values(attributeIndex)[0]);
				attributeIndex = signature.CustomSignedAttributes.FindAttribute((byte[])SBConstants.__Global.SB_OID_SPC_STATEMENT_TYPE);
				if (attributeIndex >= 0 && signature.CustomSignedAttributes.get_Values(attributeIndex) != null && signature.CustomSignedAttributes.get_Values(attributeIndex).Count != 0)
					LoadStatementType(signature.CustomSignedAttributes.get_Values(attributeIndex)[0]);
			}
			signature.AuthenticodeMode = true;
			// A valid CMS signature counts as acvValid only when the current file digest still
			// equals the signed one. If the file has changed since signing, the result is
			// acvFileChanged.
			switch (signature.Validate())
			{
				case SBPKICommon.TSBCMSSignatureValidity.csvValid:
					if (SBUtils.__Global.CompareMem(FActualDigest, FFileDigest))
						FValidity = TSBAuthenticodeValidity.acvValid;
					else
						FValidity = TSBAuthenticodeValidity.acvFileChanged;
					break;
				case SBPKICommon.TSBCMSSignatureValidity.csvInvalid:
					FValidity = TSBAuthenticodeValidity.acvInvalid;
					break;
				case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound:
					FValidity = TSBAuthenticodeValidity.acvNoSigner;
					break;
				default:
					FValidity = TSBAuthenticodeValidity.acvCorrupted;
					break;
			}
			// An RFC 3161 timestamp attribute is tried first, using its first value. If it fails
			// to load, it is dropped and the failure is swallowed unless DefaultExceptionHandler
			// asks for a rethrow.
			attributeIndex = signature.CustomUnsignedAttributes.FindAttribute((byte[])SBConstants.__Global.SB_OID_SPC_RFC3161_TIMESTAMP);
			if (attributeIndex >= 0)
			{
				FTimestamp = new TElAuthenticodeTimestamp(this, TSBAuthenticodeTimestampType.actTrusted);
				try
				{
					FTimestamp.LoadTrusted(signature, signature.CustomUnsignedAttributes.get_Values(attributeIndex)[0], FCertificates);
				}
				catch (Exception ex)
				{
					object disposable = FTimestamp;
					SBUtils.__Global.FreeAndNil(ref disposable);
					FTimestamp = (TElAuthenticodeTimestamp)disposable;
					if (SBUtils.__Global.DefaultExceptionHandler(ex))
						throw;
				}
			}
			// Legacy timestamps are tried only when no trusted one was loaded. Countersignatures
			// with an empty signing time are skipped, and the first one that loads is kept.
			if (FTimestamp == null && signature.CountersignatureCount != 0)
			{
				int count = signature.CountersignatureCount;
				for (int index = 0; index < count; index++)
				{
					SBCMS.TElCMSSignature countersignature = signature[index];
					if (SBUtils.__Global.IsEmptyDateTime(countersignature.SigningTime))
						continue;
					FTimestamp = new TElAuthenticodeTimestamp(this, TSBAuthenticodeTimestampType.actLegacy);
					try
					{
						FTimestamp.LoadLegacy(countersignature, signature.EncryptedDigest);
						FTimestamp.FData = countersignature;
						FTimestamp.FindSigningCertificate(FCertificates);
						break;
					}
					catch (Exception ex)
					{
						object disposable = FTimestamp;
						SBUtils.__Global.FreeAndNil(ref disposable);
						FTimestamp = (TElAuthenticodeTimestamp)disposable;
						if (SBUtils.__Global.DefaultExceptionHandler(ex))
							throw;
					}
				}
			}
			// The stream is kept, and the next Clear or Destroy frees it.
			FMessageStream = Stream;
		}
		
		/// <summary>
		/// Reads the opus info SEQUENCE, which holds an optional [0] description and an optional
		/// [1] URL in that order. On any malformed part the method returns quietly and the fields
		/// keep their present values.
		/// </summary>
		protected internal void LoadOpusInfo(byte[] Buffer)
		{
			if ((Buffer == null ? 0 : Buffer.Length) == 0)
				return;
			SBASN1Tree.TElASN1ConstrainedTag tree = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!tree.LoadFromBuffer(Buffer))
					return;
				if (tree.Count == 0)
					return;
				SBASN1Tree.TElASN1CustomTag info = tree.GetField(0);
				if (!info.IsConstrained || info.TagId != 48)
					return;
				int index = 0;
				SBASN1Tree.TElASN1CustomTag element = ((SBASN1Tree.TElASN1ConstrainedTag)info).GetField(index);
				if (element == null || !element.IsConstrained)
					return;
				// When the [0] description is there, the URL is looked for at child index 1
				// instead of 0.
				if (element.TagId == 160)
				{
					index++;
					element = ((SBASN1Tree.TElASN1ConstrainedTag)element).GetField(0);
					if (!(element is SBASN1Tree.TElASN1SimpleTag))
						return;
					byte[] content = ((SBASN1Tree.TElASN1SimpleTag)element).Content;
					// Encoding.Unicode decodes the description as UTF-16 little-endian. For
					// example, 4 content bytes give 2 characters.
					FDescription = Encoding.Unicode.GetString(content, 0, content.Length);
				}
				element = ((SBASN1Tree.TElASN1ConstrainedTag)info).GetField(index);
				if (element == null || !element.IsConstrained)
					return;
				if (element.TagId == 161)
				{
					element = ((SBASN1Tree.TElASN1ConstrainedTag)element).GetField(0);
					if (!(element is SBASN1Tree.TElASN1SimpleTag))
						return;
					FURL = SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)element).Content);
				}
			}
			finally
			{
				object disposable = tree;
				SBUtils.__Global.FreeAndNil(ref disposable);
				tree = (SBASN1Tree.TElASN1ConstrainedTag)disposable;
			}
		}
		
		/// <summary>
		/// Reads the OID from the first element of the statement SEQUENCE. FStatementOID is always
		/// copied, but FStatementType changes only when the OID is the individual or the commercial
		/// key purpose.
		/// </summary>
		protected internal void LoadStatementType(byte[] Buffer)
		{
			if ((Buffer == null ? 0 : Buffer.Length) == 0)
				return;
			SBASN1Tree.TElASN1ConstrainedTag tree = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!tree.LoadFromBuffer(Buffer))
					return;
				if (tree.Count == 0)
					return;
				SBASN1Tree.TElASN1CustomTag statement = tree.GetField(0);
				if (!statement.IsConstrained || statement.TagId != 48)
					return;
				SBASN1Tree.TElASN1CustomTag purpose = ((SBASN1Tree.TElASN1ConstrainedTag)statement).GetField(0);
				if (!(purpose is SBASN1Tree.TElASN1SimpleTag))
					return;
				FStatementOID = SBUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag)purpose).Content);
				if (SBUtils.__Global.CompareContent(FStatementOID, SBConstants.__Global.SB_OID_SPC_INDIVIDUAL_SP_KEY_PURPOSE))
					FStatementType = TSBAuthenticodeStatementType.acsIndividual;
				else
				{
					if (SBUtils.__Global.CompareContent(FStatementOID, SBConstants.__Global.SB_OID_SPC_COMMERCIAL_SP_KEY_PURPOSE))
						FStatementType = TSBAuthenticodeStatementType.acsCommercial;
				}
			}
			finally
			{
				object disposable = tree;
				SBUtils.__Global.FreeAndNil(ref disposable);
				tree = (SBASN1Tree.TElASN1ConstrainedTag)disposable;
			}
		}
		
		/// <summary>
		/// With Critical set the error is thrown. Otherwise it is only recorded and the signature
		/// is marked corrupted, so the caller keeps going.
		/// </summary>
		protected internal void ProcessError(int ErrCode, string ErrMessage, bool Critical)
		{
			FErrorCode = ErrCode;
			FErrorMessage = ErrMessage;
			if (Critical)
				throw new EElAuthenticodeError(ErrCode, ErrMessage);
			FValidity = TSBAuthenticodeValidity.acvCorrupted;
		}
		
		/// <summary>
		/// Serializes the message with implicit content and definite lengths. Before that, any old
		/// nested-signature attribute is removed and rebuilt from NestedSignatures, and the
		/// message's certificates are replaced by those in FCertificates. Because of that
		/// replacement, certificates dropped from FCertificates, for example by RemoveTimestamp, do
		/// not appear in the output.
		/// </summary>
		protected internal byte[] Save(SBUtils.TElByteArrayList NestedSignatures, bool AddPadding)
		{
			byte[] padding = null;
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				int attributeIndex = FMessage[0].CustomUnsignedAttributes.FindAttribute((byte[])SBConstants.__Global.SB_OID_SPC_NESTED_SIGNATURE);
				if (attributeIndex >= 0)
					FMessage[0].CustomUnsignedAttributes.Remove(attributeIndex);
				if (NestedSignatures != null && NestedSignatures.Count != 0)
				{
					attributeIndex = FMessage[0].CustomUnsignedAttributes.Count;
					FMessage[0].CustomUnsignedAttributes.Count = attributeIndex + 1;
					FMessage[0].CustomUnsignedAttributes[attributeIndex] = (byte[])SBConstants.__Global.SB_OID_SPC_NESTED_SIGNATURE;
					FMessage[0].CustomUnsignedAttributes.get_Values(attributeIndex).Assign(NestedSignatures);
				}
				FMessage.Certificates.Clear();
				__Global.CopyCertificates(FCertificates, FMessage.Certificates);
				FMessage.UseImplicitContent = true;
				FMessage.UseUndefSize = false;
				FMessage.Save(stream);
				if (AddPadding)
				{
					// The padding length is 8 - (size + 8) % 8. For a size of 13: (13 + 8) % 8 =
					// 5, so 3 bytes are added and the total is 16. For a size of 16 the formula
					// gives 8 bytes, making 24.
					SBUtils.__Global.SetLength(ref padding, (int)(8L - (SBStreams.__Global.StreamSize(stream) + 8L) % 8L));
					if ((padding == null ? 0 : padding.Length) != 0)
						SBUtils.__Global.FillChar(padding, 0, (byte)padding.Length, 0);
					SBStreams.__Global.StreamWrite(stream, padding);
				}
				SBStreams.__Global.StreamRewind(stream);
				return SBStreams.__Global.StreamReadAll(stream);
			}
			finally
			{
				object disposable = stream;
				SBUtils.__Global.FreeAndNil(ref disposable);
				stream = (System.IO.MemoryStream)disposable;
			}
		}
		
		/// <summary>
		/// Starts with empty arrays and strings, a new message and a new certificate storage,
		/// unknown enums, and no timestamp pending.
		/// </summary>
		public TElAuthenticodeSignature(TElAuthenticodeManager AOwner)
		{
			FOwner = AOwner;
			FActualDigest = SBUtils.__Global.EmptyArray();
			FCertificates = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
			FDescription = SBStrUtils.__Global.EmptyString;
			FErrorCode = 0;
			FErrorMessage = SBStrUtils.__Global.EmptyString;
			FFileDigest = SBUtils.__Global.EmptyArray();
			FFileDigestAlgorithm = TSBAuthenticodeDigestAlgorithm.acdUnknown;
			FFileDigestOID = SBUtils.__Global.EmptyArray();
			FMessage = new SBCMS.TElSignedCMSMessage();
			FMessageStream = null;
			FSignatureDigest = SBUtils.__Global.EmptyArray();
			FSignatureDigestAlgorithm = 0;
			FSignatureDigestOID = SBUtils.__Global.EmptyArray();
			FSigningCertificate = null;
			FSigningTime = SBUtils.__Global.EmptyDateTime();
			FStatementOID = SBUtils.__Global.EmptyArray();
			FStatementType = TSBAuthenticodeStatementType.acsUnknown;
			FTimestamp = null;
			FTimestampPending = false;
			FTimestampPendingType = TSBAuthenticodeTimestampType.actLegacy;
			FURL = SBStrUtils.__Global.EmptyString;
			FValidity = TSBAuthenticodeValidity.acvUnknown;
		}
		
		/// <summary>
		/// Clear runs before the message and storage are freed, because Clear empties both of them.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			object disposable = FMessage;
			SBUtils.__Global.FreeAndNil(ref disposable);
			FMessage = (SBCMS.TElSignedCMSMessage)disposable;
			disposable = FCertificates;
			SBUtils.__Global.FreeAndNil(ref disposable);
			FCertificates = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
			FOwner = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Passes the move on to the owner.
		/// </summary>
		public void Move(int NewIndex)
		{
			FOwner.MoveSignature(this, NewIndex);
		}
		
		public void Remove()
		{
			if (FOwner != null)
				FOwner.RemoveSignature(this);
		}
		
		/// <summary>
		/// First step of timestamping: returns a legacy Base64 request or a trusted hash of the
		/// encrypted digest. It throws when a timestamp already exists, when the type is not
		/// supported, or when the request comes out empty. A pending state is recorded only after a
		/// non-empty request has been built.
		/// </summary>
		public byte[] StartTimestamp(TSBAuthenticodeTimestampType TimestampType)
		{
			if (FTimestamp != null)
				throw new EElAuthenticodeError(9226, "Cannot change a timestamped signature, remove the timestamp first");
			// The pending flag is cleared first, so a failed call leaves no earlier request still
			// pending.
			FTimestampPending = false;
			byte[] request;
			switch (TimestampType)
			{
				case TSBAuthenticodeTimestampType.actLegacy:
					request = CreateLegacyTimestampRequest();
					break;
				case TSBAuthenticodeTimestampType.actTrusted:
					request = CreateTrustedTimestampRequest();
					break;
				default:
					throw new EElAuthenticodeError(9217, "Invalid argument value");
			}
			if ((request == null ? 0 : request.Length) == 0)
				throw new EElAuthenticodeError(9227, "Failed to generate a timestamp request");
			FTimestampPending = true;
			FTimestampPendingType = TimestampType;
			return request;
		}
		
		/// <summary>
		/// Second step of timestamping: gives the reply to the loader that matches the type chosen
		/// in StartTimestamp. If loading throws, the pending state stays set, so the same reply can
		/// be tried again or CancelTimestamp can be called.
		/// </summary>
		public void CompleteTimestamp(byte[] TimestampResponse)
		{
			if (FTimestamp != null)
				throw new EElAuthenticodeError(9226, "Cannot change a timestamped signature, remove the timestamp first");
			if (!FTimestampPending)
				throw new EElAuthenticodeError(9229, "No pending timestamp; call StartTimestamp method first");
			if (FTimestampPendingType == TSBAuthenticodeTimestampType.actLegacy)
				FTimestamp = CompleteLegacyTimestamp(TimestampResponse);
			else
			{
				if (FTimestampPendingType == TSBAuthenticodeTimestampType.actTrusted)
					FTimestamp = CompleteTrustedTimestamp(TimestampResponse);
			}
			FTimestampPending = false;
		}
		
		public void CancelTimestamp()
		{
			FTimestampPending = false;
		}
		
		/// <summary>
		/// Takes the timestamp out of the message and frees it, then removes every certificate
		/// tagged 13398 from FCertificates. A legacy timestamp is found among the countersignatures
		/// by reference to FData. A trusted one is removed by deleting the whole RFC 3161
		/// attribute.
		/// </summary>
		public void RemoveTimestamp()
		{
			if (FTimestamp == null)
				return;
			int index;
			if (FTimestamp.TimestampType == TSBAuthenticodeTimestampType.actLegacy)
			{
				for (index = 0; index < FMessage[0].CountersignatureCount; index++)
				{
					if (object.ReferenceEquals(FMessage[0][index], FTimestamp.FData))
					{
						FMessage[0].RemoveCountersignature(index);
						break;
					}
				}
			}
			else if (FTimestamp.TimestampType == TSBAuthenticodeTimestampType.actTrusted)
			{
				index = FMessage[0].CustomUnsignedAttributes.FindAttribute((byte[])SBConstants.__Global.SB_OID_SPC_RFC3161_TIMESTAMP);
				if (index >= 0)
					FMessage[0].CustomUnsignedAttributes.Remove(index);
			}
			object disposable = FTimestamp;
			SBUtils.__Global.FreeAndNil(ref disposable);
			FTimestamp = (TElAuthenticodeTimestamp)disposable;
			// The loop moves forward only when it keeps a certificate, because each Remove shifts
			// the later entries down by one.
			index = 0;
			while (index < FCertificates.Count)
			{
				SBX509.TElX509Certificate certificate = FCertificates[index];
				if (object.Equals(certificate.Tag, 13398))
					FCertificates.Remove(index);
				else
					index++;
			}
		}
		
		/// <summary>
		/// The owner's digest of the file as it is now. Compare it with FileDigest to see whether
		/// the file has changed.
		/// </summary>
		public byte[] ActualDigest
		{
			get
			{
				return FActualDigest;
			}
			
		}
		
		public SBCustomCertStorage.TElMemoryCertStorage Certificates
		{
			get
			{
				return FCertificates;
			}
			
		}
		
		public string Description
		{
			get
			{
				return FDescription;
			}
			
		}
		
		public int ErrorCode
		{
			get
			{
				return FErrorCode;
			}
			
		}
		
		public string ErrorMessage
		{
			get
			{
				return FErrorMessage;
			}
			
		}
		
		/// <summary>
		/// The digest recorded inside the signed content.
		/// </summary>
		public byte[] FileDigest
		{
			get
			{
				return FFileDigest;
			}
			
		}
		
		public TSBAuthenticodeDigestAlgorithm FileDigestAlgorithm
		{
			get
			{
				return FFileDigestAlgorithm;
			}
			
		}
		
		public byte[] FileDigestOID
		{
			get
			{
				return FFileDigestOID;
			}
			
		}
		
		/// <summary>
		/// Reading gives -1 when there is no owner. Writing asks the owner to move this signature.
		/// </summary>
		public int Index
		{
			get
			{
				return GetIndex();
			}
			
			set
			{
				SetIndex(value);
			}
			
		}
		
		public byte[] SignatureDigest
		{
			get
			{
				return FSignatureDigest;
			}
			
		}
		
		public int SignatureDigestAlgorithm
		{
			get
			{
				return FSignatureDigestAlgorithm;
			}
			
		}
		
		public byte[] SignatureDigestOID
		{
			get
			{
				return FSignatureDigestOID;
			}
			
		}
		
		public SBPKCS7Utils.TElPKCS7Issuer Signer
		{
			get
			{
				return GetSigner();
			}
			
		}
		
		public SBX509.TElX509Certificate SigningCertificate
		{
			get
			{
				return FSigningCertificate;
			}
			
		}
		
		public DateTime SigningTime
		{
			get
			{
				return FSigningTime;
			}
			
		}
		
		public byte[] StatementOID
		{
			get
			{
				return FStatementOID;
			}
			
		}
		
		public TSBAuthenticodeStatementType StatementType
		{
			get
			{
				return FStatementType;
			}
			
		}
		
		public TElAuthenticodeTimestamp Timestamp
		{
			get
			{
				return FTimestamp;
			}
			
		}
		
		public string URL
		{
			get
			{
				return FURL;
			}
			
		}
		
		/// <summary>
		/// Set by CalcSignature or Load. It is acvUnknown until one of them has run, and
		/// non-critical load errors set it to acvCorrupted.
		/// </summary>
		public TSBAuthenticodeValidity Validity
		{
			get
			{
				return FValidity;
			}
			
		}
	}
}
