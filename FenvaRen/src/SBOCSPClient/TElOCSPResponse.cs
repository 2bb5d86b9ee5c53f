/*
 * Parses, stores and checks a DER-encoded OCSP response held as raw bytes. Load either unwraps the
 * outer status wrapper to reach the basic response or takes the input as a bare basic response,
 * then fills the responder ID, production time, single responses, signature parts and embedded
 * certificates. The save methods, the equality test and the response hash all work on the stored
 * byte copies rather than on the parsed objects. GetSignerCertificate, IsSignerCertificate and
 * Validate use the parsed responder ID to find the signing certificate and verify the signature
 * over the stored to-be-signed bytes.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using SBUtils;
using SBConstants;


namespace SBOCSPClient
{
	/* TElOCSPResponse */

	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]	public class TElOCSPResponse : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Set from the signature AlgorithmIdentifier during Load and reset to 32767 by Clear;
		/// FSigAlg always holds the same value.
		/// </summary>
		private int FSignatureAlgorithm;
		/// <summary>
		/// Certificates found in the optional [0] field of the basic response, searched first by
		/// GetSignerCertificate.
		/// </summary>
		private SBCustomCertStorage.TElMemoryCertStorage FCertificates;
		private SBOCSPClient.TElOCSPResponderID FResponderID;
		private System.DateTime FProducedAt;
		/// <summary>
		/// Owns its TElOCSPSingleResponse items, which Clear frees one by one.
		/// </summary>
		private System.Collections.ArrayList FResponses;
		/// <summary>
		/// Exact bytes of the first DER element read by Load, which is either the full wrapper or a
		/// bare basic response; Save, EqualsTo, Assign and GetOCSPResponseHash use these bytes.
		/// </summary>
		private byte[] FData;
		/// <summary>
		/// Bytes of the basic response alone: the unwrapped OCTET STRING content, or a copy of
		/// FData when the input had no wrapper.
		/// </summary>
		private byte[] FDataBasic;
		/// <summary>
		/// Re-encoded to-be-signed SEQUENCE, which is the input Validate passes to signature
		/// verification.
		/// </summary>
		private byte[] FTBS;
		private byte[] FSig;
		private int FSigAlg;
		private byte[] FSigAlgOID;
		private SBCMSUtils.TSBCMSCertificateNeededEvent FOnCertificateNeeded;

		private int GetResponseCount()
		{
			return FResponses.Count;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public SBOCSPClient.TElOCSPSingleResponse GetResponse(int Index)
		{
			// Returns null rather than throwing if an item is not a TElOCSPSingleResponse; an
			// out-of-range index throws from ArrayList.
			return FResponses[Index] as SBOCSPClient.TElOCSPSingleResponse;
		}

		public TElOCSPResponse()
		{
			FCertificates = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
			FResponderID = new SBOCSPClient.TElOCSPResponderID();
			FResponses = new System.Collections.ArrayList();
		}

		public override void Destroy()
		{
			// Clear must run first because it reads FResponses and FCertificates, which are freed
			// just below.
			Clear();
			object Obj = FCertificates;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCertificates = null;
			Obj = FResponderID;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FResponderID = null;
			Obj = FResponses;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FResponses = null;
			base.Destroy();
		}

		public void Clear()
		{
			int Count = FResponses.Count;
			for (int I = 0; I < Count; I++)
				(FResponses[I] as SBOCSPClient.TElOCSPSingleResponse).Free();
			FResponses.Clear();
			FCertificates.Clear();
			FSignatureAlgorithm = 32767;
			FResponderID.Clear();
			// OLE Automation date zero marks "no production time" until Load reads the
			// GeneralizedTime.
			FProducedAt = System.DateTime.FromOADate(0d);
			FTBS = SBUtils.__Global.EmptyArray();
			FSig = SBUtils.__Global.EmptyArray();
			FSigAlg = 32767;
		}

		public void Assign(TElOCSPResponse Source)
		{
			// Reloads from a copy of the source bytes, so every parsed object is rebuilt for this
			// instance and shares nothing with Source.
			byte[] Data = SBUtils.__Global.CloneArray(Source.FData);
			Load(Data, 0, Data != null ? Data.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Data);
		}

		public void Load(byte[] Buffer, int StartIndex, int Size)
		{
			byte[] AlgOID = null;
			byte[] AlgParams = null;
			byte[] CertBuf = null;
			byte[] BasicBuf = null;

			// Earlier state is discarded before parsing, so a failed Load leaves the object
			// cleared rather than half-old, half-new.
			Clear();
			SBUtils.__Global.SetLength(ref FData, Size);
			SBUtils.__Global.SBMove(Buffer, StartIndex, FData, 0, FData != null ? FData.Length : 0);

			SBASN1Tree.TElASN1ConstrainedTag Root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			object Obj;
			try
			{
				// Parsing reads the caller's Buffer; LoadFromBufferSingle returns the length of
				// the first element or -1 on malformed input.
				int Len = Root.LoadFromBufferSingle(Buffer, StartIndex, Size);
				if (Len == -1)
					throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");
				// Trims FData to just that element, e.g. Size 1200 with a 1150-byte element leaves
				// 1150 bytes and drops the trailing 50.
				SBUtils.__Global.SetLength(ref FData, Len);

				if (Root.Count != 1 || !Root.GetField(0).CheckType(48, true))
					throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

				SBASN1Tree.TElASN1ConstrainedTag Seq = Root.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
				// Two children mean the outer wrapper: an ENUMERATED status and a [0] holding a
				// SEQUENCE of OID and OCTET STRING. Any other count is taken as a bare basic
				// response.
				if (Seq.Count == 2)
				{
					SBASN1Tree.TElASN1SimpleTag Simple = Seq.GetField(0) as SBASN1Tree.TElASN1SimpleTag;
					// The status is only required to have non-empty content; its value is not
					// examined.
					if (Simple == null || (Simple.Content != null ? Simple.Content.Length : 0) == 0)
						throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

					Seq = Seq.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag;
					if (Seq == null || Seq.Count < 1)
						throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

					Seq = Seq.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
					if (Seq == null || Seq.Count < 1)
						throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

					Simple = Seq.GetField(0) as SBASN1Tree.TElASN1SimpleTag;
					if (Simple == null || (Simple.Content != null ? Simple.Content.Length : 0) == 0)
						throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");
					if (!SBUtils.__Global.CompareMem(Simple.Content, (byte[])SBOCSPCommon.__Global.SB_OCSP_OID_BASIC_RESPONSE))
						throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

					Simple = Seq.GetField(1) as SBASN1Tree.TElASN1SimpleTag;
					if (Simple == null || (Simple.Content != null ? Simple.Content.Length : 0) == 0)
						throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

					int ContentLen = Simple.Content != null ? Simple.Content.Length : 0;
					SBUtils.__Global.SetLength(ref BasicBuf, ContentLen);
					SBUtils.__Global.SBMove(Simple.Content, 0, BasicBuf, 0, Simple.Content != null ? Simple.Content.Length : 0);

					// The outer tree is freed and Root is reused for the inner parse so the
					// finally block frees whichever tree is current.
					Obj = Root;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
					if (!Root.LoadFromBuffer(BasicBuf, 0, BasicBuf != null ? BasicBuf.Length : 0))
						throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

					if (Root.Count != 1 || !Root.GetField(0).CheckType(48, true))
						throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

					FDataBasic = SBUtils.__Global.CloneArray(BasicBuf);
					Seq = Root.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
				}
				else
					FDataBasic = SBUtils.__Global.CloneArray(FData);

				// A basic response has the to-be-signed data, the signature algorithm, the
				// signature BIT STRING and optionally the [0] certificate list.
				if (Seq.Count < 3 || Seq.Count > 4)
					throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

				if (!Seq.GetField(0).CheckType(48, true) || !Seq.GetField(1).CheckType(48, true) || !Seq.GetField(2).CheckType(3, false))
					throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

				SBASN1Tree.TElASN1ConstrainedTag Tag = Seq.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
				int BufSize = 0;
				// The first call with size 0 only reports the needed size, the buffer is then
				// sized and the second call writes the bytes; the same two-pass pattern is used
				// for every SaveToBuffer and GetPublicKeyBlob below.
				Tag.SaveToBuffer(ref FTBS, ref BufSize);
				SBUtils.__Global.SetLength(ref FTBS, BufSize);
				Tag.SaveToBuffer(ref FTBS, ref BufSize);
				SBUtils.__Global.SetLength(ref FTBS, BufSize);

				int Index = 0;
				if (Index >= Tag.Count)
					throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");
				// An optional [0] version field is skipped without being read.
				if (Tag.GetField(Index).CheckType(160, true))
					Index++;
				if (Index >= Tag.Count)
					throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

				// Both responder ID forms are reset so only the one present in this response is
				// set below.
				FResponderID.FName.Clear();
				FResponderID.FSHA1KeyHash = SBUtils.__Global.EmptyArray();

				SBASN1Tree.TElASN1ConstrainedTag Inner;
				// The responder ID is either [1] wrapping a Name SEQUENCE or [2] wrapping an OCTET
				// STRING key hash; anything else fails.
				if (Tag.GetField(Index).CheckType(161, true))
				{
					Inner = Tag.GetField(Index) as SBASN1Tree.TElASN1ConstrainedTag;
					if (Inner.Count == 1 && Inner.GetField(0).CheckType(48, true))
						FResponderID.FName.LoadFromTag(Inner.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag, false);
					else
						throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");
					Index++;
				}
				else if (Tag.GetField(Index).CheckType(162, true))
				{
					Inner = Tag.GetField(Index) as SBASN1Tree.TElASN1ConstrainedTag;
					if (Inner.Count == 1 && Inner.GetField(0).CheckType(4, false))
						FResponderID.FSHA1KeyHash = (Inner.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content;
					else
						throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");
					Index++;
				}
				else
					throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

				if (Index >= Tag.Count)
					throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

				if (Tag.GetField(Index).CheckType(24, false))
					FProducedAt = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes((Tag.GetField(Index) as SBASN1Tree.TElASN1SimpleTag).Content));
				else
					throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");
				Index++;

				if (Index >= Tag.Count)
					throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

				// Children of the responses SEQUENCE that are not SEQUENCEs are skipped silently,
				// and anything after this field, such as extensions, is not read.
				if (Tag.GetField(Index).CheckType(48, true))
				{
					Inner = Tag.GetField(Index) as SBASN1Tree.TElASN1ConstrainedTag;
					int Count = Inner.Count;
					for (int I = 0; I < Count; I++)
					{
						if (Inner.GetField(I).CheckType(48, true))
						{
							SBOCSPClient.TElOCSPSingleResponse Response = new SBOCSPClient.TElOCSPSingleResponse();
							try
							{
								Response.LoadFromTag(Inner.GetField(I) as SBASN1Tree.TElASN1ConstrainedTag);
								FResponses.Add(Response);
							}
							catch (System.Exception)
							{
								// A single response that fails to load is freed here because it
								// was never added to FResponses; the exception then propagates and
								// Load fails.
								Obj = Response;
								SBUtils.__Global.FreeAndNil(ref Obj);
								throw;
							}
						}
					}
				}
				else
					throw new SBOCSPCommon.EElOCSPError("Invalid OCSP response");

				Tag = Seq.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag;
				// Any nonzero result from ProcessAlgorithmIdentifier is treated as an unsupported
				// algorithm.
				if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag, ref AlgOID, ref AlgParams, false) != 0)
					throw new SBOCSPCommon.EElOCSPError("Unsupported signature algorithm");
				FSignatureAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
				FSigAlg = FSignatureAlgorithm;
				FSigAlgOID = AlgOID;
				FSig = (Seq.GetField(2) as SBASN1Tree.TElASN1SimpleTag).Content;

				// The certificate list is optional; a fourth child with another tag is ignored.
				if (Seq.Count > 3 && Seq.GetField(3).CheckType(160, true))
				{
					Tag = Seq.GetField(3) as SBASN1Tree.TElASN1ConstrainedTag;
					if (Tag.Count == 1 && Tag.GetField(0).CheckType(48, true))
					{
						Tag = Tag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
						int Count = Tag.Count;
						for (int I = 0; I < Count; I++)
						{
							BufSize = 0;
							Tag.GetField(I).SaveToBuffer(ref CertBuf, ref BufSize);
							SBUtils.__Global.SetLength(ref CertBuf, BufSize);
							Tag.GetField(I).SaveToBuffer(ref CertBuf, ref BufSize);
							try
							{
								// The temporary certificate is freed in the finally block whether
								// or not loading or adding it succeeds.
								SBX509.TElX509Certificate Cert = new SBX509.TElX509Certificate((SBUtils.TSBComponentBase)null);
								try
								{
									Cert.LoadFromBuffer(CertBuf, 0, BufSize);
									FCertificates.Add(Cert, true);
								}
								finally
								{
									Obj = Cert;
									SBUtils.__Global.FreeAndNil(ref Obj);
								}
							}
							catch (System.Exception E)
							{
								// When DefaultExceptionHandler returns false the bad certificate
								// is skipped and the remaining ones are still loaded.
								if (SBUtils.__Global.DefaultExceptionHandler(E))
									throw;
							}
						}
					}
				}
			}
			finally
			{
				Obj = Root;
				SBUtils.__Global.FreeAndNil(ref Obj);
				SBUtils.__Global.ReleaseArray(ref CertBuf);
				SBUtils.__Global.ReleaseArray(ref BasicBuf);
			}
		}

		/// <summary>
		/// Size-query pattern: if Size is too small it is set to the needed length and false is
		/// returned with nothing written; otherwise Size becomes the written length.
		/// </summary>
		public bool Save(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			int DataLen = FData != null ? FData.Length : 0;
			if (Size < DataLen)
			{
				Size = DataLen;
				return false;
			}
			Size = DataLen;
			SBUtils.__Global.SBMove(FData, 0, Buffer, StartIndex, Size);
			return true;
		}

		public bool SaveBasic(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			int DataLen = FDataBasic != null ? FDataBasic.Length : 0;
			if (Size < DataLen)
			{
				Size = DataLen;
				return false;
			}
			Size = DataLen;
			SBUtils.__Global.SBMove(FDataBasic, 0, Buffer, StartIndex, Size);
			return true;
		}

		public bool SaveFull(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			int DataLen = FData != null ? FData.Length : 0;
			int BasicLen = FDataBasic != null ? FDataBasic.Length : 0;
			// A longer FData means the stored bytes already hold the full wrapper around the basic
			// response, so they are returned as they are.
			if (DataLen > BasicLen)
				return Save(ref Buffer, StartIndex, ref Size);

			// Allows 128 bytes of room for the wrapper headers; e.g. a 1000-byte basic response
			// needs Size of at least 1128.
			int Needed = BasicLen + 128;
			if (Size < Needed)
			{
				Size = Needed;
				return false;
			}

			SBASN1Tree.TElASN1ConstrainedTag Root = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				// Rebuilds the wrapper as a SEQUENCE of status ENUMERATED 0 and [0] holding a
				// SEQUENCE of the basic-response OID and an OCTET STRING with the basic bytes.
				Root.TagId = 48;
				SBASN1Tree.TElASN1SimpleTag Simple = Root.GetField(Root.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				Simple.TagId = 10;
				Simple.Content = SBUtils.__Global.GetByteArrayFromByte((byte)0);

				SBASN1Tree.TElASN1ConstrainedTag Tag = Root.GetField(Root.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				Tag.TagId = 160;
				Tag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				Tag.TagId = 48;

				Simple = Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				Simple.TagId = 6;
				Simple.Content = (byte[])SBOCSPCommon.__Global.SB_OCSP_OID_BASIC_RESPONSE;

				Simple = Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				Simple.TagId = 4;
				Simple.Content = SBUtils.__Global.CloneArray(FDataBasic);

				if (!Root.SaveToBuffer(ref Buffer, StartIndex, ref Size))
					throw new SBOCSPCommon.EElOCSPError("Internal OCSP serialization error");
				return true;
			}
			finally
			{
				object Obj = Root;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		public bool EqualsTo(TElOCSPResponse OtherResponse)
		{
			// Compares the stored bytes only, so two responses are equal exactly when their loaded
			// encodings match byte for byte.
			int Len = FData != null ? FData.Length : 0;
			int OtherLen = OtherResponse.FData != null ? OtherResponse.FData.Length : 0;
			if (Len != OtherLen)
				return false;
			return SBUtils.__Global.CompareMem(FData, 0, OtherResponse.FData, 0, Len);
		}

		public int FindResponse(SBX509.TElX509Certificate Cert, SBX509.TElX509Certificate Issuer = null)
		{
			// Returns the index of the first matching single response, or -1 when none matches or
			// when a swallowed exception stops the search.
			int Result = -1;
			try
			{
				int Count = ResponseCount;
				for (int I = 0; I < Count; I++)
				{
					if (this[I].CertMatches(Cert, Issuer))
					{
						Result = I;
						break;
					}
				}
			}
			catch (System.Exception E)
			{
				// The exception is rethrown only when DefaultExceptionHandler returns true;
				// otherwise -1 is returned.
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
			}
			return Result;
		}

		public int FindResponse(SBPKCS7Utils.TElPKCS7Issuer Signer, SBX509.TElX509Certificate Issuer = null)
		{
			int Result = -1;
			try
			{
				int Count = ResponseCount;
				for (int I = 0; I < Count; I++)
				{
					if (this[I].SignerMatches(Signer, Issuer))
					{
						Result = I;
						break;
					}
				}
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
			}
			return Result;
		}

		/// <summary>
		/// Embedded certificates are tried first; the OnCertificateNeeded handler is called only if
		/// none of them matches the responder ID.
		/// </summary>
		public SBX509.TElX509Certificate GetSignerCertificate()
		{
			SBX509.TElX509Certificate Result = null;
			int Count = FCertificates.Count;
			for (int I = 0; I < Count; I++)
			{
				SBX509.TElX509Certificate Cert = FCertificates[I];
				if (IsSignerCertificate(Cert))
				{
					Result = Cert;
					break;
				}
			}

			if (Result == null && FOnCertificateNeeded != null)
			{
				SBCustomCertStorage.TElCertificateLookup Lookup = new SBCustomCertStorage.TElCertificateLookup((System.ComponentModel.Component)null);
				try
				{
					Lookup.Criteria = 0;
					Lookup.Options = 2;
					// The lookup criteria are built from whichever responder ID form is set, the
					// key hash and, when present, the subject name.
					if ((FResponderID.FSHA1KeyHash != null ? FResponderID.FSHA1KeyHash.Length : 0) > 0)
					{
						Lookup.Criteria = Lookup.Criteria | 2048;
						Lookup.PublicKeyHash = FResponderID.FSHA1KeyHash;
						Lookup.PublicKeyHashAlgorithm = 28929;
					}
					if (FResponderID.Name.Count > 0)
					{
						Lookup.Criteria = Lookup.Criteria | 2;
						Lookup.SubjectRDN.Assign(FResponderID.Name);
					}
					FOnCertificateNeeded(this, Lookup, ref Result);
				}
				finally
				{
					object Obj = Lookup;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			return Result;
		}

		public bool IsSignerCertificate(SBX509.TElX509Certificate Certificate)
		{
			byte[] KeyBlob = null;
			bool Result = false;
			byte[] KeyHash = FResponderID.FSHA1KeyHash;
			// A 20-byte key hash is compared with the SHA-1 of the certificate public key blob; in
			// that case the name is not consulted even when the hashes differ.
			if ((KeyHash != null ? KeyHash.Length : 0) == 20)
			{
				int BlobSize = 0;
				Certificate.GetPublicKeyBlob(ref KeyBlob, ref BlobSize);
				SBUtils.__Global.SetLength(ref KeyBlob, BlobSize);
				Certificate.GetPublicKeyBlob(ref KeyBlob, ref BlobSize);
				SBUtils.__Global.SetLength(ref KeyBlob, BlobSize);
				SBTypes.TMessageDigest160 Digest = SBSHA.__Global.HashSHA1(KeyBlob, (uint)BlobSize);
				if (SBUtils.__Global.CompareMem(SBUtils.__Global.DigestToByteArray160(Digest), 0, KeyHash, 0, KeyHash.Length))
					Result = true;
			}
			else if (SBRDN.__Global.CompareRDN(FResponderID.Name, Certificate.SubjectRDN))
				Result = true;
			return Result;
		}

		public SBPKICommon.TSBCMSSignatureValidity Validate()
		{
			return Validate(null);
		}

		public SBPKICommon.TSBCMSSignatureValidity Validate(SBX509.TElX509Certificate CACertificate)
		{
			SBPKICommon.TSBCMSSignatureValidity Result = SBPKICommon.TSBCMSSignatureValidity.csvGeneralFailure;
			SBX509.TElX509Certificate Signer = null;
			// A caller-supplied certificate is used only if it matches the responder ID; otherwise
			// the normal signer search runs.
			if (CACertificate != null && IsSignerCertificate(CACertificate))
				Signer = CACertificate;
			if (Signer == null)
				Signer = GetSignerCertificate();

			if (Signer != null)
			{
				SBPublicKeyCrypto.TElPublicKeyCryptoFactory Factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null);
				object Obj;
				try
				{
					SBPublicKeyCrypto.TElPublicKeyCrypto Crypto = Factory.CreateInstance(FSigAlgOID);
					// If no crypto object exists for the algorithm OID, the result stays
					// csvGeneralFailure.
					if (Crypto != null)
					{
						try
						{
							Crypto.KeyMaterial = Signer.KeyMaterial;
							Crypto.InputIsHash = false;
							Crypto.HashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(FSigAlg);
							if (Crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
								(Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;

							// The signature is checked over FTBS, the re-encoded to-be-signed
							// data, with the hash algorithm derived from the signature algorithm.
							switch (Crypto.VerifyDetached(FTBS, 0, FTBS != null ? FTBS.Length : 0, FSig, 0, FSig != null ? FSig.Length : 0))
							{
								case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess:
									Result = SBPKICommon.TSBCMSSignatureValidity.csvValid;
									break;
								case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature:
									Result = SBPKICommon.TSBCMSSignatureValidity.csvInvalid;
									break;
								case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrKeyNotFound:
									Result = SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound;
									break;
								case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure:
									Result = SBPKICommon.TSBCMSSignatureValidity.csvGeneralFailure;
									break;
							}
						}
						finally
						{
							Obj = Crypto;
							SBUtils.__Global.FreeAndNil(ref Obj);
						}
					}
				}
				finally
				{
					Obj = Factory;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			else
				Result = SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound;
			return Result;
		}

		public byte[] GetOCSPResponseHash(int Alg)
		{
			byte[] Buf = null;
			byte[] Result;
			SBASN1Tree.TElASN1ConstrainedTag Root = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				// Builds a [1] element holding the response OID and then the raw stored response
				// bytes, and hashes its encoding with Alg.
				Root.TagId = 161;
				SBASN1Tree.TElASN1SimpleTag OIDTag = Root.GetField(Root.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				OIDTag.TagId = 6;
				OIDTag.Content = (byte[])SBOCSPCommon.__Global.SB_OID_OCSP_RESPONSE;

				SBASN1Tree.TElASN1SimpleTag ValueTag = Root.GetField(Root.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				// With no header written, the saved response bytes are copied into the encoding as
				// they are, already a complete DER element.
				ValueTag.WriteHeader = false;

				int BufSize = 0;
				Save(ref Buf, 0, ref BufSize);
				SBUtils.__Global.SetLength(ref Buf, BufSize);
				Save(ref Buf, 0, ref BufSize);
				SBUtils.__Global.SetLength(ref Buf, BufSize);
				ValueTag.Content = Buf;
				// Buf is released once assigned, and the same variable is then reused for the
				// outer encoding.
				SBUtils.__Global.ReleaseArray(ref Buf);

				BufSize = 0;
				Root.SaveToBuffer(ref Buf, ref BufSize);
				SBUtils.__Global.SetLength(ref Buf, BufSize);
				Root.SaveToBuffer(ref Buf, ref BufSize);
				SBUtils.__Global.SetLength(ref Buf, BufSize);
				Result = SBHashFunction.TElHashFunction.Hash(Alg, Buf, 0, BufSize);
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
			finally
			{
				object Obj = Root;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			return Result;
		}

		/// <summary>
		/// Algorithm code read during Load, or 32767 after Clear.
		/// </summary>
		public int SignatureAlgorithm { get { return FSignatureAlgorithm; } }

		public SBCustomCertStorage.TElMemoryCertStorage Certificates { get { return FCertificates; } }

		public SBOCSPClient.TElOCSPResponderID ResponderID { get { return FResponderID; } }

		public System.DateTime ProducedAt { get { return FProducedAt; } }

		[System.Runtime.CompilerServices.IndexerName("Responses")]
		public SBOCSPClient.TElOCSPSingleResponse this[int Index] { get { return GetResponse(Index); } }

		public int ResponseCount { get { return GetResponseCount(); } }

		public SBCMSUtils.TSBCMSCertificateNeededEvent OnCertificateNeeded
		{
			get { return FOnCertificateNeeded; }
			set { FOnCertificateNeeded = value; }
		}
	}
}
