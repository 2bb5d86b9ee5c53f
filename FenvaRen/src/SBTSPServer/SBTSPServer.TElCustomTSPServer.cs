/*
 * Implements the server side of the time-stamp protocol. ProcessRequest runs first: it decodes a
 * request that is Base64 (Unicode or plain) or raw DER, then parses either an Authenticode
 * timestamp request or a standard request. The parsed parts are left in fields. CreateReply then
 * signs them with FSigner, using FTSPInfo for the time, serial number, accuracy, nonce and TSA
 * name, and the certificates in Certificates. An Authenticode reply is a Base64 signature over the
 * request's embedded bytes. A standard reply is a status plus a signed TSTInfo that CreateTSTInfo
 * builds.
 */
using System;
using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBCustomCertStorage;
using SBEncoding;
using SBMessages;
using SBPEM;
using SBPKCS7Utils;
using SBPublicKeyCrypto;
using SBRDN;
using SBTSPCommon;
using SBTSPServer;
using SBUtils;
using SBX509;
using SBX509Ext;

namespace SBTSPServer
{
	[System.ComponentModel.ToolboxItem(false), System.Runtime.InteropServices.ComVisible(true)]
	public class TElCustomTSPServer : SBTSPCommon.TElTSPClass
	{
		protected TElMessageSigner FSigner;
		protected bool FCertReq;
		protected byte[] FMessageImprint;
		protected byte[] FReqPolicy;
		protected byte[] FDefaultPolicy;
		protected bool FIncludeNonce;
		protected int FPKIFailureInfo;
		protected TElServerTSPInfo FTSPInfo;
		protected TElCustomCertStorage FCertificates;
		protected bool FIsAuthenticode;
		protected byte[] FAuthenticodeBinary;
		
		/// <summary>
		/// Builds the TSTInfo SEQUENCE in field order: version 1, policy, message imprint, serial
		/// number, generation time, optional accuracy, optional nonce and optional TSA name. Result
		/// first holds the Accuracy SEQUENCE and is reused later for the TSA name.
		/// </summary>
		protected byte[] CreateTSTInfo()
		{
			byte[] Result = null;
			TElByteArrayList buf;
			object tmp;
			if (FTSPInfo.AccuracySet)
			{
				buf = new TElByteArrayList();
				buf.Add(SBASN1.__Global.WriteInteger(FTSPInfo.AccuracySec, 2));
				// Milliseconds and microseconds use the context tags 0x80 and 0x81; seconds is a
				// plain INTEGER.
				buf.Add(SBASN1.__Global.WriteInteger(FTSPInfo.AccuracyMilli, 0x80));
				buf.Add(SBASN1.__Global.WriteInteger(FTSPInfo.AccuracyMicro, 0x81));
				Result = SBASN1.__Global.WriteListSequence(buf);
				tmp = buf;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
			buf = new TElByteArrayList();
			buf.Add(SBASN1.__Global.WriteInteger(1, 2));
			// FReqPolicy already holds a complete encoded OID and is added as is. FDefaultPolicy
			// holds only OID content bytes, so it is wrapped with tag 6 here.
			int policyLen = (FReqPolicy != null) ? FReqPolicy.Length : 0;
			if (policyLen > 0)
			{
				buf.Add(FReqPolicy);
			}
			else
			{
				buf.Add(SBASN1.__Global.WritePrimitive(6, FDefaultPolicy));
			}
			// The message imprint is copied byte for byte from the request, as saved by
			// ProcessRequest.
			buf.Add(FMessageImprint);
			byte[] serial = FTSPInfo.SerialNumber;
			buf.Add(SBASN1.__Global.WriteInteger(serial, 2));
			buf.Add(SBASN1.__Global.WriteGeneralizedTime(FTSPInfo.Time));
			if (FTSPInfo.AccuracySet)
			{
				buf.Add(Result);
			}
			if (FIncludeNonce)
			{
				buf.Add(SBASN1.__Global.WritePrimitive(2, FTSPInfo.Nonce));
			}
			TElASN1SimpleTag altName;
			// Add tst authority name
			if (FTSPInfo.TSAName != null && FTSPInfo.TSANameSet)
			{
				altName = TElASN1SimpleTag.CreateInstance();
				FTSPInfo.TSAName.SaveToTag(altName);
				// SaveToBuffer is called twice, once against an empty buffer to get the length in
				// offset and again after the buffer is sized.
				int offset = 0;
				SBUtils.__Global.SetLength(ref Result, offset);
				altName.SaveToBuffer(ref Result, ref offset);
				SBUtils.__Global.ReleaseArray(ref Result);
				SBUtils.__Global.SetLength(ref Result, offset);
				altName.SaveToBuffer(ref Result, ref offset);
				SBUtils.__Global.SetLength(ref Result, offset);
				byte[] tMem = Result;
				// Wraps the encoded GeneralName in a constructed context tag [0], as the TSA field
				// requires.
				Result = SBASN1.__Global.WritePrimitive(0xA0, Result);
				SBUtils.__Global.ReleaseArray(ref tMem);
				buf.Add(Result);
				SBUtils.__Global.ReleaseArray(ref Result);
				tmp = altName;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
			byte[] ASeq = SBASN1.__Global.WriteListSequence(buf);
			tmp = buf;
			SBUtils.__Global.FreeAndNil(ref tmp);
			return ASeq;
		}
		
		/// <summary>
		/// Returns 0 when the request was decoded and -1 for any malformed input. Exceptions become
		/// -1 unless DefaultExceptionHandler asks for a rethrow. The Authenticode path stores only
		/// FAuthenticodeBinary. The standard path sets the hash algorithm, message imprint, policy,
		/// nonce and certificate-request flag.
		/// </summary>
		protected int ProcessRequest(byte[] Request)
		{
			byte[] recBody = null;
			SBUtils.__Global.CheckLicenseKey(5);
			if (!SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			try
			{
				int tempR = (Request != null) ? Request.Length : 0;
				int tempS = tempR;
				// The Unicode Base64 check comes before plain Base64. Input that is neither is
				// treated as DER and copied as is.
				if (SBPEM.__Global.IsBase64UnicodeSequence(Request, 0, tempR))
				{
					SBUtils.__Global.SetLength(ref recBody, tempR);
					SBEncoding.__Global.Base64UnicodeDecode(Request, ref recBody, ref tempS);
					SBUtils.__Global.SetLength(ref recBody, tempS);
				}
				else if (SBPEM.__Global.IsBase64Sequence(Request, 0, tempR))
				{
					SBUtils.__Global.SetLength(ref recBody, tempR);
					SBEncoding.__Global.Base64Decode(Request, ref recBody, ref tempS);
					SBUtils.__Global.SetLength(ref recBody, tempS);
				}
				else
				{
					recBody = SBUtils.__Global.CloneArray(Request);
				}
				// read ASN structure
				int Result = -1;
				// Resets these flags so values from an earlier request do not carry into this one.
				FCertReq = false;
				FIncludeNonce = false;
				try
				{
					TElASN1ConstrainedTag tree = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						int off;
						try
						{
							off = tree.LoadFromBufferSingle(recBody);
							if (off == -1)
							{
								return Result;
							}
						}
						catch (System.Exception E)
						{
							if (SBUtils.__Global.DefaultExceptionHandler(E))
							{
								throw ;
							}
							// all exceptions are treated same
							return Result;
						}
						if (tree.Count == 0)
						{
							return Result;
						}
						TElASN1ConstrainedTag a = tree.GetField(0) as TElASN1ConstrainedTag;
						if (a == null || !a.IsConstrained)
						{
							return Result;
						}
						if (a.Count < 2)
						{
							return Result;
						}
						FIsAuthenticode = false;
						TElASN1SimpleTag tag = a.GetField(0) as TElASN1SimpleTag;
						TElASN1ConstrainedTag authCtet;
						// The request is Authenticode when its first element is an OID equal to
						// the Authenticode timestamp OID. Otherwise that same first element is
						// read as the version INTEGER.
						if (tag != null && !tag.IsConstrained && tag.TagId == 6 && SBUtils.__Global.CompareContent(tag.Content, SBTSPCommon.__Global.SB_TSP_OID_AUTHENTICODE_TIMESTAMP))
						{
							FIsAuthenticode = true;
						}
						if (FIsAuthenticode)
						{
							// Expects a ContentInfo: a pkcs7-data OID, then a constructed element
							// whose first field is an OCTET STRING (tag 4) holding the bytes to
							// sign.
							authCtet = a.GetField(1) as TElASN1ConstrainedTag;
							if (authCtet == null || !authCtet.IsConstrained)
							{
								return Result;
							}
							tag = authCtet.GetField(0) as TElASN1SimpleTag;
							if (tag == null || tag.IsConstrained || tag.TagId != 6)
							{
								return Result;
							}
							if (!SBUtils.__Global.CompareContent(tag.Content, SBTSPCommon.__Global.SB_TSP_OID_PKCS7_DATA))
							{
								return Result;
							}
							authCtet = authCtet.GetField(1) as TElASN1ConstrainedTag;
							if (authCtet == null)
							{
								return Result;
							}
							tag = authCtet.GetField(0) as TElASN1SimpleTag;
							if (tag == null || tag.IsConstrained || tag.TagId != 4)
							{
								return Result;
							}
							FAuthenticodeBinary = tag.Content;
							return 0;
						}
						// read version
						if (tag == null || tag.IsConstrained || tag.TagId != 2)
						{
							return Result;
						}
						// Only version 1 is accepted.
						if (SBASN1Tree.__Global.ASN1ReadInteger(tag) != 1)
						{
							return Result;
						}
						// read info to sign
						TElASN1ConstrainedTag imprint = a.GetField(1) as TElASN1ConstrainedTag;
						if (imprint == null || !imprint.IsConstrained)
						{
							return Result;
						}
						// save message imprint for further use
						int offset = 0;
						SBUtils.__Global.SetLength(ref FMessageImprint, offset);
						imprint.SaveToBuffer(ref FMessageImprint, ref offset);
						SBUtils.__Global.SetLength(ref FMessageImprint, offset);
						imprint.SaveToBuffer(ref FMessageImprint, ref offset);
						SBUtils.__Global.SetLength(ref FMessageImprint, offset);

						imprint = imprint.GetField(0) as TElASN1ConstrainedTag;
						if (imprint == null || !imprint.IsConstrained)
						{
							return Result;
						}
						tag = imprint.GetField(0) as TElASN1SimpleTag;
						if (tag == null || tag.IsConstrained || tag.TagId != 6)
						{
							return Result;
						}
						// recognize hash algorithm
						FTSPInfo.FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(tag.Content);
						// A hash OID that maps to 32767 rejects the request.
						if (FTSPInfo.FHashAlgorithm == 32767)
						{
							return Result;
						}
						// The optional fields are read in the order policy, nonce, certReq. idx
						// moves forward only when a field matches, so a missing field is skipped.
						// For example, a request with only a nonce reads it at index 2.
						int idx = 2;
						// read policy
						SBUtils.__Global.SetLength(ref FReqPolicy, 0);
						tag = a.GetField(idx) as TElASN1SimpleTag;
						if (tag != null && tag.IsConstrained == false && tag.TagId == 6)
						{
							offset = 0;
							// Re-encodes the policy with its OID tag so CreateTSTInfo can add it
							// directly.
							FReqPolicy = SBASN1.__Global.WritePrimitive(6, tag.Content);
							idx = idx + 1;
							tag = a.GetField(idx) as TElASN1SimpleTag;
						}
						// read nonce
						if (tag != null && tag.IsConstrained == false && tag.TagId == 2)
						{
							FTSPInfo.SetNonce(tag.Content);
							FIncludeNonce = true;
							idx = idx + 1;
							tag = a.GetField(idx) as TElASN1SimpleTag;
						}
						// check if cert req
						FCertReq = false;
						if (tag != null && tag.IsConstrained == false && tag.TagId == 1)
						{
							// The BOOLEAN is read as an integer; any positive value means
							// certificates are requested.
							FCertReq = SBASN1Tree.__Global.ASN1ReadInteger(tag) > 0;
						}
					}
					finally
					{
						object treeObj = tree;
						SBUtils.__Global.FreeAndNil(ref treeObj);
					}
				}
				catch (System.Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
					{
						throw ;
					}
					// all exceptions are treated same
					return Result;
				}
				// decoding is successful
				return 0;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref recBody);
			}
		}
		
		/// <summary>
		/// Needs ProcessRequest to have run and Certificates to hold the signing material. It
		/// returns false when the standard signing fails, leaving Reply empty.
		/// </summary>
		protected bool CreateReply(int ServerResult, int FailureInfo, ref byte[] Reply)
		{
			bool Result = false;
			byte[] tstInfo = null;
			byte[] tsToken = null;
			byte[] tVal = null;
			try
			{
				Result = false;
				FSigner.CertStorage = Certificates;
				if (FIsAuthenticode)
				{
					FSigner.IncludeCertificates = true;
					FSigner.AuthenticatedAttributes.Clear();
					FSigner.AuthenticatedAttributes.Count = 2;
					// Authenticode signatures carry two authenticated attributes: content type
					// pkcs7-data and signing time as UTCTime.
					FSigner.AuthenticatedAttributes[0] = (byte[]) SBConstants.__Global.SB_OID_CONTENT_TYPE;
					FSigner.AuthenticatedAttributes.get_Values(0).Add(SBASN1.__Global.WriteOID((byte[]) SBConstants.__Global.SB_OID_PKCS7_DATA));
					FSigner.AuthenticatedAttributes[1] = (byte[]) SBConstants.__Global.SB_OID_SIGNING_TIME;
					FSigner.AuthenticatedAttributes.get_Values(1).Add(SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(FTSPInfo.Time, false)));
					int len = 0;
					// The first call, with len 0, only learns the needed length. The second call
					// writes the signature, and its error code decides whether Reply is kept or
					// emptied.
					int err = FSigner.Sign(FAuthenticodeBinary, ref Reply, ref len, false);
					SBUtils.__Global.SetLength(ref Reply, len);
					err = FSigner.Sign(FAuthenticodeBinary, ref Reply, ref len, false);
					if (err == 0)
					{
						SBUtils.__Global.SetLength(ref Reply, len);
					}
					else
					{
						SBUtils.__Global.SetLength(ref Reply, 0);
					}
					int replyLen = (Reply != null) ? Reply.Length : 0;
					if (replyLen > 0)
					{
						// A non-empty signature is sent as Base64 followed by CRLF.
						Reply = SBUtils.__Global.BytesOfString(SBEncoding.__Global.Base64EncodeString(SBUtils.__Global.StringOfBytes(Reply), true) + "\r\n");
					}
				}
				else
				{
					FSigner.IncludeCertificates = FCertReq;
					if (!(FTSPInfo.FHashAlgorithm == 32767))
					{
						FSigner.HashAlgorithm = FTSPInfo.FHashAlgorithm;
					}
					else
					{
						// Falls back to SHA-1 when no usable hash algorithm was recorded.
						FSigner.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
					}
					// Definite-length encoding is needed, as time-stamp tokens are DER.
					FSigner.UseUndefSize = false;
					FSigner.ContentType = (byte[]) SBConstants.__Global.SB_OID_TSTINFO;
					FSigner.AuthenticatedAttributes.Clear();
					FSigner.AuthenticatedAttributes.Count = 2;
					FSigner.AuthenticatedAttributes[0] = (byte[]) SBConstants.__Global.SB_OID_CONTENT_TYPE;
					// The OID value is built by hand with a single length byte, which only works
					// while the OID content is shorter than 128 bytes.
					FSigner.AuthenticatedAttributes.get_Values(0).Add(SBUtils.__Global.SBConcatArrays((byte) 6, (byte) SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_TSTINFO), (byte[]) SBConstants.__Global.SB_OID_TSTINFO));
					FSigner.AuthenticatedAttributes[1] = (byte[]) SBConstants.__Global.SB_OID_SIGNING_TIME;
					byte[] timeStr;
					// UTCTime covers only the years 1950 to 2049, so times outside that range use
					// GeneralizedTime (tag 24) instead of UTCTime (tag 23).
					if (FTSPInfo.Time >= new DateTime(2050, 1, 1) || FTSPInfo.Time < new DateTime(1950, 1, 1))
					{
						timeStr = SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToGeneralizedTime(FTSPInfo.Time));
						tVal = SBASN1Tree.__Global.FormatAttributeValue(24, timeStr);
						SBUtils.__Global.ReleaseArray(ref timeStr);
					}
					else
					{
						timeStr = SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToUTCTime(FTSPInfo.Time, false));
						tVal = SBASN1Tree.__Global.FormatAttributeValue(23, timeStr);
						SBUtils.__Global.ReleaseArray(ref timeStr);
					}
					FSigner.AuthenticatedAttributes.get_Values(1).Add(tVal);
					tstInfo = CreateTSTInfo();
					SBUtils.__Global.SetLength(ref tsToken, 0);
					int offset = 0;
					// The first call, into an empty buffer, must return 8196. offset then gives
					// the length for the second call, which must return 0.
					if (FSigner.Sign(tstInfo, ref tsToken, ref offset, false) == 8196)
					{
						SBUtils.__Global.SetLength(ref tsToken, offset);
						if (FSigner.Sign(tstInfo, ref tsToken, ref offset, false) != 0)
						{
							SBUtils.__Global.SetLength(ref Reply, 0);
							return Result;
						}
						SBUtils.__Global.SetLength(ref tsToken, offset);
					}
					else
					{
						SBUtils.__Global.SetLength(ref Reply, 0);
						return Result;
					}
					object bufObj;
					TElByteArrayList buf = new TElByteArrayList();
					try
					{
						// PKIStatusInfo is a status INTEGER and a failure-info BIT STRING. The bit
						// string is built from four big-endian bytes; for example, FailureInfo 4
						// gives 00 00 00 04.
						buf.Add(SBASN1.__Global.WriteInteger(ServerResult, 2));
						buf.Add(SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromDWordBE((uint) FailureInfo)));
						tstInfo = SBASN1.__Global.WriteListSequence(buf);
					}
					finally
					{
						bufObj = buf;
						SBUtils.__Global.FreeAndNil(ref bufObj);
					}
					buf = new TElByteArrayList();
					try
					{
						// TimeStampResp is a SEQUENCE of the status info and the signed token;
						// tstInfo is reused to hold each stage.
						buf.Add(tstInfo);
						buf.Add(tsToken);
						tstInfo = SBASN1.__Global.WriteListSequence(buf);
					}
					finally
					{
						bufObj = buf;
						SBUtils.__Global.FreeAndNil(ref bufObj);
					}
					Reply = SBUtils.__Global.CloneArray(tstInfo);
				}
				Result = true;
				return Result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref tstInfo, ref tsToken, ref tVal);
			}
		}
		
		/// <summary>
		/// Keeps only a reference; Destroy clears it without freeing, so the storage stays owned by
		/// the caller.
		/// </summary>
		protected void  SetCertificates(TElCustomCertStorage Value)
		{
			if (FCertificates != Value)
			{
				FCertificates = Value;
			}
		}
		
		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not affect replies.
		/// </summary>
		protected void  SetDefaultPolicy(byte[] V)
		{
			FDefaultPolicy = SBUtils.__Global.CloneArray(V);
		}
		
		/// <summary>
		/// Owner is not used. The signer and TSPInfo created here are owned and freed in Destroy.
		/// </summary>
		public TElCustomTSPServer(SBUtils.TSBComponentBase Owner) : base()
		{
			FTSPInfo = new TElServerTSPInfo();
			FSigner = new TElMessageSigner((System.ComponentModel.Component) null);
			FDefaultPolicy = SBUtils.__Global.BytesOfString("");
		}
		
		public TElCustomTSPServer() : this(null)
		{
		}

		public override void Destroy()
		{
			object tmp = FTSPInfo;
			SBUtils.__Global.FreeAndNil(ref tmp);
			FTSPInfo = null;
			tmp = FSigner;
			SBUtils.__Global.FreeAndNil(ref tmp);
			FSigner = null;
			SBUtils.__Global.ReleaseArrays(ref FMessageImprint, ref FReqPolicy, ref FDefaultPolicy, ref FAuthenticodeBinary);
			FCertificates = null;
			base.Destroy();
		}
		
		public TElServerTSPInfo TSPInfo
		{
			get
			{
				return FTSPInfo;
			}
			
		}
		
		public byte[] DefaultPolicy
		{
			get
			{
				return FDefaultPolicy;
			}
			
			set
			{
				SetDefaultPolicy(value);
			}
			
		}
		
		public bool IsAuthenticode
		{
			get
			{
				return FIsAuthenticode;
			}
			
		}
		
		public TElCustomCertStorage Certificates
		{
			get
			{
				return FCertificates;
			}
			set 
			{
				SetCertificates(value);
			}
		}
	}
}
