/*
 * Builds RFC 3161 time-stamp requests, can wrap them in a CMS signature, and parses replies into a
 * status, failure info and the time-stamp token. TElCustomTSPClient holds the shared settings and
 * a TElClientTSPInfo that request building, reply parsing and the requirement checks all read or
 * write. A Timestamp implementation calls CreateRequest, moves the bytes to the server and back,
 * then calls ProcessReply and finally MatchTSPRequirements. TElFileTSPClient does the transport
 * through an OnTimestampNeeded handler that receives a request stream and fills a response stream.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Runtime.InteropServices;

using SBTSPCommon;

using SBUtils;
using SBCustomCertStorage;

using SBConstants;
using SBPEM;
using SBMessages;
using SBASN1Tree;
using SBASN1;
using SBEncoding;
using SBX509;

namespace SBTSPClient
{
	// ======================================================
	// TElCustomTSPClient abstract class
	// ======================================================

	[SBTypes.PopulateAsyncMethods(true)]
	[ToolboxItem(false)]
	[ComVisible(true)]
	public abstract class TElCustomTSPClient : SBTSPCommon.TElTSPClass
	{
		#region Protected members

		/// <summary>
		/// Shared state: the request nonce is written from here, ProcessReply hands the token to
		/// its ParseCMS, and MatchTSPRequirements later reads its Nonce, ResponseNonce, message
		/// imprint and Certificates.
		/// </summary>
		protected TElClientTSPInfo FTSPInfo;
		protected int FHashAlgorithm = SBConstants.Unit.SB_ALGORITHM_DGST_SHA1;
		protected int FCMSSignHashAlgorithm = SBConstants.Unit.SB_ALGORITHM_DGST_SHA1;

		protected bool FIncludeCertificates = true;
		protected byte[] FReqPolicy = SBUtils.Unit.EmptyArray();
		/// <summary>
		/// These bit flags are read in this class. Bit 1 forces a reqPolicy field even when the
		/// policy is empty, bit 2 sets IgnoreBadSignature and skips signer validation, and bit 4
		/// skips the nonce comparison.
		/// </summary>
		protected int FOptions;
		/// <summary>
		/// A value of 1 builds a plain RFC 3161 request; any other value makes CreateRequest wrap
		/// the request in a CMS signature.
		/// </summary>
		protected int FRequestFormat = 1;

		protected SBCustomCertStorage.TElCustomCertStorage FCertStorage;

		protected TSBTSPBeforeSignEvent FOnBeforeSign;
		protected SBCustomCertStorage.TSBCertificateValidationEvent FOnCertificateValidate;
		protected TSBTSPErrorEvent FOnTSPError;
		#endregion

		#region Protected methods

		/// <summary>
		/// Returns 0 on success or an error code. ServerResult, FailureInfo and ReplyCMS carry the
		/// parsed status, the failure bits and the token.
		/// </summary>
		public abstract int Timestamp(byte[] HashedData, out int ServerResult, out int FailureInfo, out byte[] ReplyCMS);

		protected void DoTSPError(int ResultCode)
		{
			if (FOnTSPError != null)
			{
				FOnTSPError(this, ResultCode);
			}
		}

		/// <summary>
		/// DoContinue is reset to true before the handler runs, so with no handler attached,
		/// validation never stops processing, whatever Validity holds.
		/// </summary>
		protected virtual void DoCertificateValidate(SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue)
		{
			DoContinue = true;
			if (FOnCertificateValidate != null)
			{
				FOnCertificateValidate(this, Certificate, AdditionalCertificates, ref Validity, ref Reason, ref DoContinue);
			}
		}

		/// <summary>
		/// Seeds the random generator with an empty buffer, then picks the encoding from
		/// FRequestFormat.
		/// </summary>
		protected int CreateRequest(byte[] HashedData, ref byte[] Request)
		{
			SBRandom.Unit.SBRndSeed(SBUtils.Unit.EmptyArray());
			int Result;
			if (FRequestFormat == 1)
			{
				Result = this.CreateRequestRFC3161(HashedData, ref Request);
			}
			else
			{
				Result = this.CreateRequestCMS(HashedData, ref Request);
			}
			return Result;
		}

		protected int CreateRequestRFC3161(byte[] HashedData, ref byte[] Request)
		{
			SBUtils.TElByteArrayList Buf = new SBUtils.TElByteArrayList();
			try
			{
				// Fields are added in TimeStampReq order: version, messageImprint, an optional
				// reqPolicy, an optional nonce, then certReq.
				Buf.Add(SBASN1.Unit.WriteInteger(1, 2));
				Buf.Add(this.MessageImprint(HashedData));
				// The policy OID is written when FReqPolicy is non-empty or option bit 1 is set.
				// With bit 1 set and an empty policy, an OID built from the empty bytes is still
				// written.
				if ((FReqPolicy != null ? ((System.Array)FReqPolicy).Length : 0) > 0 || (Options & 1) == 1)
				{
					Buf.Add(SBASN1.Unit.WriteOID(FReqPolicy));
				}
				if ((FTSPInfo.Nonce != null ? ((System.Array)FTSPInfo.Nonce).Length : 0) != 0)
				{
					// ensure that the nonce fits into 8 bytes
					if ((FTSPInfo.FNonce != null ? ((System.Array)FTSPInfo.FNonce).Length : 0) > 8)
					{
						// The nonce is cut to its first 8 bytes inside FTSPInfo itself, so a
						// 12-byte nonce leaves only bytes 0-7 stored and sent.
						SBUtils.Unit.SetLength(ref FTSPInfo.FNonce, 8);
					}
					// Written as a primitive with tag 2 (INTEGER) from the raw nonce bytes as they
					// stand.
					Buf.Add(SBASN1.Unit.WritePrimitive(2, FTSPInfo.FNonce));
				}
				// certReq is always written, even when it is false.
				Buf.Add(SBASN1.Unit.WriteBoolean(FIncludeCertificates));
				Request = SBASN1.Unit.WriteListSequence(Buf);
			}
			finally
			{
				object o = Buf;
				SBUtils.Unit.FreeAndNil(ref o);
				Buf = (SBUtils.TElByteArrayList)o;
			}
			return 0;
		}

		protected int CreateRequestCMS(byte[] HashedData, ref byte[] Request)
		{
			byte[] TSRequest = null;
			// CreateRequestRFC3161 always returns 0, so its result is not needed; the signed
			// content is the plain request.
			this.CreateRequestRFC3161(HashedData, ref TSRequest);
			SBMessages.TElMessageSigner MessageSigner = new SBMessages.TElMessageSigner();
			try
			{
				MessageSigner.HashAlgorithm = FCMSSignHashAlgorithm;
				MessageSigner.CertStorage = FCertStorage;
				MessageSigner.IncludeCertificates = true;
				MessageSigner.UseUndefSize = false;
				// Runs after the defaults above are set, so a handler can override them before
				// signing.
				if(FOnBeforeSign != null)
					FOnBeforeSign(this,MessageSigner);

				var Ignored = 0;
				// The first Sign call starts with a size of 0, and the length it leaves in Ignored
				// sizes Request for the second call, whose result is returned. Request is trimmed
				// to the final length after each call.
				MessageSigner.Sign(TSRequest, ref Request, ref Ignored, false);

				SBUtils.Unit.SetLength(ref Request, Ignored);
                

				var Result = MessageSigner.Sign(TSRequest, ref Request, ref Ignored, false);

				SBUtils.Unit.SetLength(ref Request, Ignored);

				return Result;
			}
			finally
			{
				object o = MessageSigner;
				SBUtils.Unit.FreeAndNil(ref o);
				MessageSigner = (SBMessages.TElMessageSigner)o;
				SBUtils.Unit.ReleaseArray(ref TSRequest);
			}
		}

		/// <summary>
		/// Builds SEQUENCE { SEQUENCE { hash algorithm OID }, OCTET STRING hash }, where the inner
		/// sequence holds only the OID. Each list is freed in its own finally before the next one
		/// is created.
		/// </summary>
		protected byte[] MessageImprint(byte[] HashedData)
		{
			SBUtils.TElByteArrayList Buf = new SBUtils.TElByteArrayList();
			byte[] Result;
			object o;
			try
			{
				Buf.Add(SBASN1.Unit.WriteOID(SBConstants.Unit.GetOIDByHashAlgorithm(FHashAlgorithm)));
				Result = SBASN1.Unit.WriteListSequence(Buf);
			}
			finally
			{
				o = Buf;
				SBUtils.Unit.FreeAndNil(ref o);
				Buf = (SBUtils.TElByteArrayList)o;
			}
			Buf = new SBUtils.TElByteArrayList();
			try
			{
				Buf.Add(Result);
				Buf.Add(SBASN1.Unit.WriteOctetString(HashedData));
				Result = SBASN1.Unit.WriteListSequence(Buf);
			}
			finally
			{
				o = Buf;
				SBUtils.Unit.FreeAndNil(ref o);
				Buf = (SBUtils.TElByteArrayList)o;
			}
			return Result;
		}

		/// <summary>
		/// Decodes the reply from Base64, checking the UTF-16 form first and then the single-byte
		/// form, or uses the reply as is, then walks TimeStampResp. Structural problems return
		/// 83973. A present token returns ParseCMS's code, or 8204 after a rejected certificate. A
		/// reply without a token returns 0 for status 0 or 1 and 81925 otherwise.
		/// </summary>
		protected int ProcessReply(byte[] Reply, out int ServerResult, out int FailureInfo, out byte[] ReplyCMS)
		{
			byte[] LocalReply = null;
			SBRandom.Unit.SBRndSeed(SBUtils.Unit.EmptyArray());
			int Result;
			try
			{
				// replyLen starts at the input length and is updated by the decoder to the decoded
				// size, which then trims LocalReply.
				int replyLen = Reply != null ? ((System.Array)Reply).Length : 0;
				if (SBPEM.Unit.IsBase64UnicodeSequence(Reply, 0, Reply != null ? ((System.Array)Reply).Length : 0))
				{
					SBUtils.Unit.SetLength(ref LocalReply, Reply != null ? ((System.Array)Reply).Length : 0);
					SBEncoding.Unit.Base64UnicodeDecode(Reply, ref LocalReply, ref replyLen);
					SBUtils.Unit.SetLength(ref LocalReply, replyLen);
				}
				else
				{
					if (SBPEM.Unit.IsBase64Sequence(Reply, 0, Reply != null ? ((System.Array)Reply).Length : 0))
					{
						SBUtils.Unit.SetLength(ref LocalReply, Reply != null ? ((System.Array)Reply).Length : 0);
						SBEncoding.Unit.Base64Decode(Reply, ref LocalReply, ref replyLen);
						SBUtils.Unit.SetLength(ref LocalReply, replyLen);
					}
					else
					{
						LocalReply = Reply;
					}
				}
				// This is the result of every early return below, and the outer finally still
				// releases LocalReply on those paths.
				Result = 83973;
				ReplyCMS = SBUtils.Unit.EmptyArray();
				ServerResult = 0;
				FailureInfo = 0;
				SBASN1Tree.TElASN1ConstrainedTag tag = null;
				try
				{
					tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
					try
					{
						if (tag.LoadFromBufferSingle(LocalReply) == -1)
						{
							return Result;
						}
					}
					catch (System.Exception E)
					{
						if (SBUtils.Unit.DefaultExceptionHandler(E))
						{
							throw;
						}
						return Result;
					}
					if (tag.Count == 0)
					{
						return Result;
					}
					var field = tag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
					if (field == null || !field.IsConstrained)
					{
						// timeStampResp is a SEQUENCE: status, timeStampToken
						return Result;
					}
					if (field.Count < 1)
					{
						return Result;
					}
					var status = field.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
					if (status == null || !status.IsConstrained)
					{
						// status is a SEQUENCE - PKIStatusInfo
						return Result;
					}
					var statusItem = status.GetField(0) as SBASN1Tree.TElASN1SimpleTag;

					if (statusItem == null || statusItem.IsConstrained || statusItem.TagId != 2)
					{
						// status subfield is INTEGER
						return Result;
					}
					ServerResult = SBASN1Tree.Unit.ASN1ReadInteger(statusItem);
					SBASN1Tree.TElASN1CustomTag statusItem1 = status.GetField(1);
					// failInfo follows an optional statusString, so if index 1 is absent or
					// constructed (statusString is a SEQUENCE), index 2 is tried. For example,
					// status {0, SEQUENCE of text, BIT STRING} takes the failure bits from index
					// 2.
					if (statusItem1 == null || statusItem1.IsConstrained)
					{
						statusItem1 = status.GetField(2);
					}
					var failureItem = (statusItem1 != null && !statusItem1.IsConstrained) ? statusItem1 as SBASN1Tree.TElASN1SimpleTag : null;
					// Tag 3 is BIT STRING, the type of failInfo.
					if (failureItem != null && failureItem.TagId == 3)
					{ //	FailureInfo
						FailureInfo = SBASN1Tree.Unit.ASN1ReadInteger(failureItem);
					}
					
					var token = field.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag;
					if (token != null && token.IsConstrained)
					{
						// The first SaveToBuffer starts from an empty buffer and length 0, and the
						// length it leaves sizes ReplyCMS for the second save.
						int length = 0;
						SBUtils.Unit.SetLength(ref ReplyCMS, length);
						token.SaveToBuffer(ref ReplyCMS, ref length);
						SBUtils.Unit.SetLength(ref ReplyCMS, length);

						token.SaveToBuffer(ref ReplyCMS, ref length);
						SBUtils.Unit.SetLength(ref ReplyCMS, length);
						// Set before ParseCMS, so parsing sees option bit 2.
						FTSPInfo.IgnoreBadSignature = (2 & this.Options) == 2;
						Result = FTSPInfo.ParseCMS(ReplyCMS);
						if (Result == 0 && IncludeCertificates && !FTSPInfo.IgnoreBadSignature)
						{
							// Validity starts as cvInvalid, so whether 8204 is returned depends on
							// the handler clearing DoContinue. With no handler, DoContinue stays
							// true and Result stays 0.
							SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvInvalid;
							int ResolvedVR = 0;
							bool DoContinue = true;
							DoCertificateValidate(FTSPInfo.GetSignerCertificate(), FTSPInfo.Certificates, ref validity, ref ResolvedVR, ref DoContinue);
							if (validity != SBX509.TSBCertificateValidity.cvOk && !DoContinue)
							{
								Result = 8204;
							}
						}
						return Result;
					}
				}
				catch (System.Exception E1)
				{
					if (SBUtils.Unit.DefaultExceptionHandler(E1))
					{
						throw;
					}
					// A parse failure becomes status 2 with failure value 25, which the mapping
					// below turns into 81925.
					ServerResult = 2;
					FailureInfo = 25;
				}
				finally
				{
					object o = tag;
					SBUtils.Unit.FreeAndNil(ref o);
					tag = (SBASN1Tree.TElASN1ConstrainedTag)o;
				}
				// Reached when no token was found or after a swallowed exception; statuses 0 and 1
				// count as success.
				if (ServerResult == 0 || ServerResult == 1)
				{
					Result = 0;
				}
				else
				{
					Result = 81925;
				}
			}
			finally
			{
				SBUtils.Unit.ReleaseArray(ref LocalReply);
			}
			return Result;
		}

		/// <summary>
		/// Checks run in the order nonce, imprint, certificates, and the first failure wins: for
		/// example, Options = 4 with a wrong imprint returns 83974. Both nonces pass through
		/// TrimZeros before the comparison, so zero bytes it removes do not cause a mismatch.
		/// </summary>
		protected int MatchTSPRequirements(byte[] HashedData)
		{
			int Result = 0;
			if ((Options & 4) == 0 && !SBUtils.Unit.CompareMem(SBUtils.Unit.TrimZeros(FTSPInfo.Nonce), SBUtils.Unit.TrimZeros(FTSPInfo.ResponseNonce)))
			{
				Result = 83975;
			}
			else
			{
				if (!ValidateImprint(FHashAlgorithm, HashedData, FTSPInfo.FMessageImprint))
				{
					Result = 83974;
				}
				else
				{
					// Fails with 83976 when certificates were not requested but the token carries
					// some.
					if (!IncludeCertificates && TSPInfo.Certificates.Count > 0)
					{
						Result = 83976;
					}
				}
			}
			return Result;
		}

		protected void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FCertStorage = Value;
		}

		protected void SetReqPolicy(byte[] V)
		{
			FReqPolicy = SBUtils.Unit.CloneArray(V);
		}
		#endregion

		#region Public methods

		public TElCustomTSPClient(SBUtils.TSBComponentBase Owner)
		{
			// FOwner links the info object back to this client.
			FTSPInfo = new TElClientTSPInfo();
			FTSPInfo.FOwner = this;
			this.IncludeCertificates = true;
			FHashAlgorithm = SBConstants.Unit.SB_ALGORITHM_DGST_SHA1;
			FCMSSignHashAlgorithm = SBConstants.Unit.SB_ALGORITHM_DGST_SHA1;
			FReqPolicy = SBUtils.Unit.EmptyArray();
			FOptions = 0;
			FRequestFormat = 1;
		}

		public TElCustomTSPClient() : this(null)
		{
		}

		public override void Destroy()
		{
			object o = FTSPInfo;
			SBUtils.Unit.FreeAndNil(ref o);
			FTSPInfo = (TElClientTSPInfo)o;
			SBUtils.Unit.ReleaseArray(ref FReqPolicy);
			// The cert storage is set only through CertStorage, so here only the reference is
			// dropped and the storage is not freed.
			FCertStorage = null;
			base.Destroy();
		}

		#endregion

		#region Class properties

		public TElClientTSPInfo TSPInfo { get { return FTSPInfo; } }

		public byte[] ReqPolicy { get { return FReqPolicy; } set { SetReqPolicy(value); } }

		public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }

		public int CMSSignHashAlgorithm { get { return FCMSSignHashAlgorithm; } set { FCMSSignHashAlgorithm = value; } }

		public bool IncludeCertificates { get { return FIncludeCertificates; } set { FIncludeCertificates = value; } }

		public int Options { get { return FOptions; } set { FOptions = value; } }
		public int RequestFormat { get { return FRequestFormat; } set { FRequestFormat = value; } }
		public SBCustomCertStorage.TElCustomCertStorage CertStorage { get { return FCertStorage; } set { SetCertStorage(value); } }
		#endregion

		public event SBCustomCertStorage.TSBCertificateValidationEvent OnCertificateValidate { add { FOnCertificateValidate = (SBCustomCertStorage.TSBCertificateValidationEvent)System.Delegate.Combine(FOnCertificateValidate, value); } remove { FOnCertificateValidate = (SBCustomCertStorage.TSBCertificateValidationEvent)System.Delegate.Remove(FOnCertificateValidate, value); } }
		public event TSBTSPBeforeSignEvent OnBeforeSign { add { FOnBeforeSign = (TSBTSPBeforeSignEvent)System.Delegate.Combine(FOnBeforeSign, value); } remove { FOnBeforeSign = (TSBTSPBeforeSignEvent)System.Delegate.Remove(FOnBeforeSign, value); } }
		public event TSBTSPErrorEvent OnTSPError { add { FOnTSPError = (TSBTSPErrorEvent)System.Delegate.Combine(FOnTSPError, value); } remove { FOnTSPError = (TSBTSPErrorEvent)System.Delegate.Remove(FOnTSPError, value); } }
	}



    //============================================================================
	// TElFileTSPClient
	//============================================================================
	[ToolboxItem(true)]
	[SBTypes.PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElFileTSPClient : TElCustomTSPClient
	{
		#region Protected members

		protected TSBTimestampNeededEvent FOnTimestampNeeded;
		/// <summary>
		/// When true, HashedData goes to the handler as is, instead of a built request.
		/// </summary>
		protected bool FHashOnlyNeeded;

		#endregion

		#region Public methods

		/// <summary>
		/// Returns 83971 when no OnTimestampNeeded handler is set or FHashAlgorithm is 0, 83970
		/// when the handler clears Continue, and 83973 when the response stream is empty; each of
		/// these fires OnTSPError. When ProcessReply succeeds, MatchTSPRequirements' code is
		/// returned directly, so its mismatch codes do not raise OnTSPError.
		/// </summary>
		public override int Timestamp(byte[] HashedData, out int ServerResult, out int FailureInfo, out byte[] ReplyCMS)
		{
			byte[] reply = null;
			ServerResult = 0;
			FailureInfo = 0;
			ReplyCMS = SBUtils.Unit.EmptyArray();
			if (FOnTimestampNeeded == null)
			{
				int Result = 83971;
				this.DoTSPError(Result);
				return Result;
			}
			if (FHashAlgorithm == 0)
			{
				int Result = 83971;
				this.DoTSPError(Result);
				return Result;
			}
			System.IO.MemoryStream request = new System.IO.MemoryStream();
			System.IO.MemoryStream response = new System.IO.MemoryStream();
			try
			{
				if (!HashOnlyNeeded)
				{
					int Result = this.CreateRequest(HashedData, ref reply);
					if (Result != 0)
					{
						this.DoTSPError(Result);
						return Result;
					}
					request.Write(reply, 0, reply != null ? ((System.Array)reply).Length : 0);
				}
				else
				{
					request.Write(HashedData, 0, HashedData != null ? ((System.Array)HashedData).Length : 0);
				}
				// Rewound so the handler reads the request from the start.
				request.Position = 0;
				bool Continue = true;
				FOnTimestampNeeded(this, request, response, ref Continue);
				if (!Continue)
				{
					int Result = 83970;
					this.DoTSPError(Result);
					return Result;
				}
				SBUtils.Unit.SetLength(ref reply, (int)response.Length);
				if ((reply != null ? ((System.Array)reply).Length : 0) == 0)
				{
					int Result = 83973;
					this.DoTSPError(Result);
					return Result;
				}
				// The response is rewound because writing to it leaves its position at the end.
				response.Position = 0;
				response.Read(reply, 0, reply != null ? ((System.Array)reply).Length : 0);
				{
					int Result = this.ProcessReply(reply, out ServerResult, out FailureInfo, out ReplyCMS);
					if (Result == 0)
					{
						return this.MatchTSPRequirements(HashedData);
					}
					else
					{
						this.DoTSPError(Result);
						return Result;
					}
				}
			}
			finally
			{
				// Both streams are released on every path, including the early returns.
				object o = request;
				SBUtils.Unit.FreeAndNil(ref o);
				request = (System.IO.MemoryStream)o;
				o = response;
				SBUtils.Unit.FreeAndNil(ref o);
				response = (System.IO.MemoryStream)o;
			}
		}
		#endregion

		#region Class properties

		public bool HashOnlyNeeded { get { return FHashOnlyNeeded; } set { FHashOnlyNeeded = value; } }

		#endregion

		public event TSBTimestampNeededEvent OnTimestampNeeded { add { FOnTimestampNeeded = (TSBTimestampNeededEvent)System.Delegate.Combine(FOnTimestampNeeded, value); } remove { FOnTimestampNeeded = (TSBTimestampNeededEvent)System.Delegate.Remove(FOnTimestampNeeded, value); } }
		public TElFileTSPClient(SBUtils.TSBComponentBase Owner) : base(Owner)
		{
		}

		/// <summary>
		/// Implicitly chains to the base parameterless constructor, which passes a null owner.
		/// </summary>
		public TElFileTSPClient()
		{
		}
	}
}
