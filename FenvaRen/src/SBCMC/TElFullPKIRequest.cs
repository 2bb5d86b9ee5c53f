/*
 * Builds, signs, optionally encrypts and serializes a CMC-style full PKI request, and parses one
 * back. Requests, control attributes, nested CMS content and other messages live in the four
 * sequences of FPKIData, each entry tagged with a body-part id, while FControlAttributes holds
 * parsed copies of the control sequence. On save, the PKI data is encoded and wrapped in a signed
 * CMS message, signed either by a throwaway certificate built from the main request's key or by
 * the SigningCertificates storage. It is then encrypted when EncryptionCertificates holds any
 * certificate, and Base64-armored if StoreFormat asks for it. Loading reverses these steps, with
 * StoreFormat deciding on armor, OnSignature vetting each signature, and the two storages handed
 * to the decryptor and CMS parser.
 */
using System;
using System.Runtime.InteropServices;

using System.Runtime.CompilerServices;
using System.ComponentModel.Design;
using System.Collections;
using System.IO;
using Microsoft.Win32;

using System.Security.Cryptography;
using System.Drawing;

using SBConstants;
using SBUtils;
using SBX509;
using SBX509Ex;
using SBRDN;
using SBTypes;
using SBPKCS10;
using SBPKCS7Utils;
using SBASN1;
using SBHashFunction;
using SBCustomCertStorage;
using SBCryptoProv;

namespace SBCMC
{
	/// <summary>
	/// Wraps one TElPKIData and keeps a list of parsed control attributes beside its control
	/// sequence; AddControlAttribute and RemoveControlAttribute change both lists together, so an
	/// index names the same entry in each.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElFullPKIRequest : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Owns the encoded structure with its request, control, CMS and other-message sequences;
		/// freed in Destroy.
		/// </summary>
		private TElPKIData FPKIData;
		/// <summary>
		/// Not freed by Destroy. Supplies the signers when MainRequestIndex is negative, and is the
		/// CMS parser's storage on load.
		/// </summary>
		private TElCustomCertStorage FSigningCertificates;
		/// <summary>
		/// Not freed by Destroy either. A non-empty storage turns on encryption in SaveToBuffer; on
		/// load it is the decryptor's storage.
		/// </summary>
		private TElCustomCertStorage FEncryptionCertificates;
		/// <summary>
		/// -1 means no main request. Any other value must be a valid index: an out-of-range value
		/// makes SaveToBuffer throw ArgumentOutOfRangeException, and a non-PKCS#10 entry makes it
		/// throw EElCertificateRequestError.
		/// </summary>
		private int FMainRequestIndex;
		/// <summary>
		/// Parsed TElControlAttribute objects, owned by this class and freed in Destroy.
		/// </summary>
		private ArrayList FControlAttributes;

		/// <summary>
		/// Invoked once per signature during LoadFromBuffer; clearing the allowed flag aborts the
		/// load.
		/// </summary>
		private TSBFullPKISignatureEvent FOnSignature;
		
		/// <summary>
		/// Governs both saving and loading, so it must match the input before LoadFromBuffer is
		/// called.
		/// </summary>
		private TSBFullPKIFormat FStoreFormat;
		
		private int GetRequestCount()
		{
			return FPKIData.ReqSequence.Count;
		}
		
		private int GetControlAttributeCount()
		{
			return FControlAttributes.Count;
		}
		
		private int GetCMSCount()
		{
			return FPKIData.CMSSequence.Count;
		}
		
		private int GetOtherMessageCount()
		{
			return FPKIData.OtherMsgSequence.Count;
		}
		
		/// <summary>
		/// Returns null rather than throwing when the entry is a tagged request of another type, so
		/// callers must check the result; SaveToBuffer turns that null into an error.
		/// </summary>
		private TElCertificateRequest GetRequest(int Index)
		{
			TElCertificateRequest result = null;
			if ((Index < 0) || (Index >= FPKIData.ReqSequence.Count))
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}
			if (((TElTaggedRequest)(FPKIData.ReqSequence[Index])).RequestType == TSBTaggedRequestType.trtPKCS10)
			{
				result = ((TElTaggedRequest)(FPKIData.ReqSequence[Index])).TaggedCertificationRequest.CertificationRequest;
			}
			return result;
		}
		
		private TElControlAttribute GetControlAttribute(int Index)
		{
			if ((Index < 0) || (Index >= FControlAttributes.Count))
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}
			return (TElControlAttribute)(FControlAttributes[Index]);
		}
		
		private TElContentInfo GetCMS(int Index)
		{
			if ((Index < 0) || (Index >= FPKIData.CMSSequence.Count))
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}
			// Only the ContentInfo is returned; the body-part id of its tagged wrapper stays
			// inside FPKIData.
			return ((TElTaggedContentInfo)(FPKIData.CMSSequence[Index])).ContentInfo;
		}
		
		private TElOtherMsg GetOtherMessage(int Index)
		{
			if ((Index < 0) || (Index >= FPKIData.OtherMsgSequence.Count))
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}
			return (TElOtherMsg)(FPKIData.OtherMsgSequence[Index]);
		}

		public TSBFullPKIFormat StoreFormat
		{
			get
			{
				return FStoreFormat;
			}
			set
			{
				FStoreFormat = value;
			}
		}
		
		public TElCustomCertStorage SigningCertificates
		{
			get
			{
				return FSigningCertificates;
			}
			set
			{
				FSigningCertificates = value;
			}
		}
		
		public TElCustomCertStorage EncryptionCertificates
		{
			get
			{
				return FEncryptionCertificates;
			}
			set
			{
				FEncryptionCertificates = value;
			}
		}

		/// <summary>
		/// Counts every tagged request, including those of other types for which the Requests
		/// indexer returns null.
		/// </summary>
		public int RequestCount
		{
			get	
			{
				return GetRequestCount();
			}
		}

		/// <summary>
		/// Returns the parsed copy from FControlAttributes, not the tagged form in ControlSequence.
		/// </summary>
		public TElControlAttribute get_ControlAttributes(int Index)
		{
    		return GetControlAttribute(Index);
		}
		
		public int ControlAttributeCount
		{
			get	
			{
				return GetControlAttributeCount();
			}
		}
		
		public TElContentInfo get_CMSs(int Index)
		{
			return GetCMS(Index);
		}
		
		public int CMSCount
		{
			get	
			{
				return GetCMSCount();
			}
		}
		
		public TElOtherMsg get_OtherMessages(int Index)
		{
			return GetOtherMessage(Index);
		}
		
		public int OtherMessageCount
		{
			get	
			{
				return GetOtherMessageCount();
			}
		}
		
		/// <summary>
		/// Not validated on assignment; a bad value only surfaces when SaveToBuffer runs.
		/// </summary>
		public int MainRequestIndex
		{
			get {
				return FMainRequestIndex;}
			set {
				FMainRequestIndex = value;}
		}
		
		/// <summary>
		/// Read-only; entries are added through AddRequest and removed through RemoveRequest.
		/// </summary>
		[IndexerName("Requests")]
		public TElCertificateRequest this[int Index]
		{
			get 
			{ 
				return GetRequest(Index);
			}
		}
		
		public TElFullPKIRequest() : base()
		{
			FPKIData = new TElPKIData();
			// With -1, SaveToBuffer signs with SigningCertificates until a main request is chosen.
			FMainRequestIndex = -1;
			FStoreFormat = TSBFullPKIFormat.fpfBinary;
			FControlAttributes = new ArrayList();
		}
		
		/// <summary>
		/// Frees each parsed control attribute, then the list and the PKI data. The two certificate
		/// storages are left to whoever assigned them.
		/// </summary>
		public override void Destroy()
		{
			int Cnt;
			int i;
			TElControlAttribute Attr;
			object TempObj;
			
			Cnt = FControlAttributes.Count - 1;
			for (i = 0; i <= Cnt; i++)
			{
				Attr = (TElControlAttribute)(FControlAttributes[i]);
				TempObj = Attr;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Attr = (TElControlAttribute)(TempObj);
			}
			
			TempObj = FControlAttributes;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FControlAttributes = (System.Collections.ArrayList)(TempObj);
			
			TempObj = FPKIData;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FPKIData = (TElPKIData)(TempObj);
			
			
			base.Destroy();
		}
		
		/// <summary>
		/// A null request yields null. Otherwise the request becomes entry 0 and is marked main, so
		/// saving signs with a certificate built from that request's own key.
		/// </summary>
		public static TElFullPKIRequest CreateSimpleRequest(TElCertificateRequest Request)
		{
			if (Request == null)
			{
				return null;
			}
			
			TElFullPKIRequest result = new TElFullPKIRequest();
			result.MainRequestIndex = result.AddRequest(Request);
			return result;
		}
		
		/// <summary>
		/// Same as the one-argument form, plus encryption to the given recipients on save; a null
		/// request still yields null.
		/// </summary>
		public static TElFullPKIRequest CreateSimpleRequest(TElCertificateRequest Request, TElCustomCertStorage EncryptionCertificates)
		{
			TElFullPKIRequest result = null;
			result = CreateSimpleRequest(Request);
			if (result != null)
			{
				result.EncryptionCertificates = EncryptionCertificates;
			}
			return result;
		}
		
		/// <summary>
		/// Probe-and-fill protocol: when the result is longer than Size, nothing is copied, Size
		/// receives the needed length and false is returned; otherwise the bytes go to Buffer at
		/// StartIndex and Size is set to their length. The whole encode, sign and encrypt pipeline
		/// runs on every call, so a probe costs as much as a real save.
		/// </summary>
		public bool SaveToBuffer(ref Byte[] Buffer, int StartIndex, ref int Size)
		{
			TElFullPKIRequest __self = this;
			Byte[] TempBuf = null;
			Byte[] KeyId = null;
			Byte[] EncCert = null;
			object TempObj;
			TempBuf = (new byte[0]);
			int tempsize = 0;
			// The call is repeated after resizing to tempsize, so the second call writes into a
			// buffer of the length the first reported.
			FPKIData.SaveToBuffer(ref TempBuf, 0, ref tempsize);
			SBUtils.__Global.SetLength(ref TempBuf, tempsize);
			FPKIData.SaveToBuffer(ref TempBuf, 0, ref tempsize);
			SBUtils.__Global.SetLength(ref TempBuf, tempsize);

			SBCMS.TElSignedCMSMessage CMS = new SBCMS.TElSignedCMSMessage();			
			try
			{
				TElMemoryCertStorage Storage = new TElMemoryCertStorage(null);
				try
				{
					// With a main request the signer is a throwaway self-issued certificate
					// carrying the request's key material, so the CMS is signed with the key whose
					// certificate is being requested.
					if (FMainRequestIndex >= 0)
					{
						TElX509CertificateEx DummyCert = new TElX509CertificateEx(null);
						try
						{
							TElCertificateRequest req = __self.GetRequest(FMainRequestIndex);
							if (req == null)
								throw new EElCertificateRequestError("Wrong certificate request index (possibly non-PKCS#10 request referenced)");
							TName nm = default(TName);
							nm.CommonName = "Dummy Signer";
							DummyCert.SetIssuer(nm);
							DummyCert.SetSubject(nm);
							DummyCert.PreserveKeyMaterial = true;
							DummyCert.SetKeyMaterial(req.KeyMaterial);
							// Generated with the request's signature algorithm; DummyCert itself
							// is freed in the finally block below.
							DummyCert.CAGenerate(req.SignatureAlgorithm, 0);
							Storage.Add(DummyCert, true);
							// If the bit with value 2 is clear in the request's
							// Extensions.Included, a key identifier is computed by hashing the
							// saved public key and stored in SubjectKeyIdentifier, and the bit is
							// set. The caller's request object is changed as a side effect.
							if ((req.Extensions.Included & 2) != 2)
							{
								TElHashFunction SKIGen = new TElHashFunction(28929, (TElCustomCryptoProvider)null);
								try
								{
									int ContentLen = 0;

									req.KeyMaterial.SavePublic(ref KeyId, 0, ref ContentLen);
									SBUtils.__Global.SetLength(ref KeyId, ContentLen);
									req.KeyMaterial.SavePublic(ref KeyId, 0, ref ContentLen);
									SBUtils.__Global.SetLength(ref KeyId, ContentLen);
									SKIGen.Update(KeyId, 0, ContentLen);
									EncCert = SKIGen.Finish();
									SBUtils.__Global.ReleaseArray(ref KeyId);
								}
								finally
								{
									TempObj = SKIGen;
									SBUtils.__Global.FreeAndNil(ref TempObj);
									SKIGen = (TElHashFunction)(TempObj);
								}
								// Because the bit is now set, a later save skips the hashing and
								// reuses the stored identifier.
								req.Extensions.Included = req.Extensions.Included | 2;
								req.Extensions.SubjectKeyIdentifier.Critical = false;
								req.Extensions.SubjectKeyIdentifier.KeyIdentifier = (byte[])EncCert.Clone();
								SBUtils.__Global.ReleaseArray(ref EncCert);
							}
							// Either way EncCert now holds the request's key identifier; below it
							// serves as the signer identifier, not as a certificate.
							EncCert = req.Extensions.SubjectKeyIdentifier.KeyIdentifier;
						}
						finally
						{
							TempObj = DummyCert;
							SBUtils.__Global.FreeAndNil(ref TempObj);
							DummyCert = (TElX509CertificateEx)(TempObj);
						}
					}
					else
					{
						// Without a main request, every certificate in SigningCertificates is
						// exported into Storage. If the storage is null, Storage stays empty and
						// the CMS gets no signatures.
						if (SigningCertificates != null)
						{
							FSigningCertificates.ExportTo(Storage);
						}
					}

					// The encoded PKI data becomes the signed content, typed with the PKI data OID
					// and written with definite lengths.
					CMS.CreateNew(TempBuf, 0, (TempBuf != null) ? ((System.Array)TempBuf).Length : 0);
					CMS.ContentType = (byte[])SBConstants.__Global.SB_CMC_OID_PKI_DATA;
					CMS.UseUndefSize = false;
					
					// One signature per certificate in Storage: exactly one in the main-request
					// case, otherwise as many as SigningCertificates exported.
					int Cnt = Storage.Count - 1;
					for (int i = 0; i <= Cnt; i++)
					{
						int idx = CMS.AddSignature();
						CMS[idx].Sign((TElX509Certificate)Storage.CertificateList[i], null);
						// The signer identifier is switched to the subject key identifier kind,
						// with the value held in EncCert.
						if (FMainRequestIndex >= 0)
						{
							CMS[idx].Signer.IssuerType = TSBPKCS7IssuerType.itSubjectKeyIdentifier;
							CMS[idx].Signer.SubjectKeyIdentifier = EncCert;
						}
					}
					
					MemoryStream ms = new MemoryStream();
					try
					{
						CMS.Save(ms);
						ms.Position = 0;
						// Encryption runs only with a non-null, non-empty storage; a non-zero
						// result from Encrypt aborts and puts that code in the message.
						if ((FEncryptionCertificates != null) && (FEncryptionCertificates.Count > 0))
						{
							SBMessages.TElMessageEncryptor Encryptor = new SBMessages.TElMessageEncryptor(null);
							try
							{
								MemoryStream toEncrypt = new MemoryStream();
								try
								{
									Encryptor.CertStorage = FEncryptionCertificates;
									Cnt = Encryptor.Encrypt(ms, toEncrypt, 0);
									if (Cnt != 0)
										throw new EElCertificateRequestError(String.Format("Encryption error {0}", Cnt));
									toEncrypt.Position = 0;
									SBStreams.__Global.CopyStream(toEncrypt, ms, 0, toEncrypt.Length, true);
									ms.Position = 0;
								}
								finally
								{
									TempObj = toEncrypt;
									SBUtils.__Global.FreeAndNil(ref TempObj);
									toEncrypt = (MemoryStream)(TempObj);
								}
							}
							finally
							{
								TempObj = Encryptor;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								Encryptor = (SBMessages.TElMessageEncryptor)(TempObj);
							}
						}
						// TempBuf is replaced by the full content of ms from position 0.
						SBUtils.__Global.SetLength(ref TempBuf, (int)(ms.Length));
						ms.Read(TempBuf, 0, (TempBuf != null) ? ((System.Array)TempBuf).Length : 0);
					}
					finally
					{
						TempObj = ms;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						ms = (MemoryStream)(TempObj);
					}
				}
				finally
				{
					TempObj = Storage;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Storage = (TElMemoryCertStorage)(TempObj);
				}
			}
			finally
			{
				TempObj = CMS;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				CMS = (SBCMS.TElSignedCMSMessage)(TempObj);
			}

			string base64;
			// Base64 output is wrapped in BEGIN/END NEW CERTIFICATE REQUEST lines with CRLF breaks
			// and stored as UTF-8 bytes; LoadFromBuffer strips exactly these markers.
			if (FStoreFormat == TSBFullPKIFormat.fpfBase64)
			{
				base64 = "-----BEGIN NEW CERTIFICATE REQUEST-----\r\n";
				base64 += SBEncoding.__Global.Base64EncodeArray(TempBuf, true);
				base64 += "\r\n-----END NEW CERTIFICATE REQUEST-----\r\n";

				TempBuf = SBStrUtils.__Global.StrToUTF8(base64);
			}

			bool Result;
			// Example: with Size 0 the first call sets Size to, say, 1200 and returns false with
			// Buffer untouched; a second call with a 1200-byte buffer and Size 1200 copies the
			// bytes and returns true. Size is compared against the result length only, so Buffer
			// must have room from StartIndex on.
			if (((TempBuf != null) ? ((System.Array)TempBuf).Length : 0) > Size)
			{
				Size = (TempBuf != null) ? ((System.Array)TempBuf).Length : 0;
				Result = false;
			}
			else
			{
				SBUtils.__Global.SBMove(TempBuf, 0, Buffer, StartIndex, (TempBuf != null) ? ((System.Array)TempBuf).Length : 0);
				Size = (TempBuf != null) ? ((System.Array)TempBuf).Length : 0;
				Result = true;
			}
			SBUtils.__Global.ReleaseArray(ref TempBuf);
			return Result;
		}
		
		/// <summary>
		/// Reverses SaveToBuffer: optional armor removal, optional decryption, signed CMS parsing
		/// with the OnSignature check, then decoding of the PKI data. StoreFormat must be set
		/// before this call.
		/// </summary>
		public void LoadFromBuffer(Byte[] Buffer, int StartIndex, int Size)
		{
			Byte[] TempBuf = null;
			bool Cnt = false;
			if (FStoreFormat == TSBFullPKIFormat.fpfBase64)
			{
				string armored = System.Text.Encoding.UTF8.GetString(Buffer, StartIndex, Size);
				// Only the marker text is removed; Convert.FromBase64String skips the remaining
				// CR/LF characters.
				armored = armored.Replace("-----BEGIN NEW CERTIFICATE REQUEST-----", "").Replace("-----END NEW CERTIFICATE REQUEST-----", "");
				Buffer = Convert.FromBase64String(armored);
				StartIndex = 0;
				Size = Buffer.Length;
			}
			SBMessages.TElMessageDecryptor Decryptor = new SBMessages.TElMessageDecryptor(null);
			try
			{
				Decryptor.CertStorage = FEncryptionCertificates;
				int tempsize = 0;
				SBUtils.__Global.SetLength(ref TempBuf, 0);
				// Size probe: the output buffer is null, so only tempsize is filled, and the
				// return code of this call is not checked.
				Decryptor.Decrypt(Buffer, StartIndex, Size, null, 0, ref tempsize);
				SBUtils.__Global.SetLength(ref TempBuf, tempsize);
				int res = Decryptor.Decrypt(Buffer, StartIndex, Size, TempBuf, 0, ref tempsize);
				// Result 0 means the data was decrypted; 8193 passes without error and leads to
				// the input being used as is; any other code throws.
				if ((res != 0) && (res != 8193))
				{
					throw new EElCertificateRequestError(String.Format("Decryption error {0}", res));
				}
				SBUtils.__Global.SetLength(ref TempBuf, tempsize);
				Cnt = (res == 0);
			}
			finally
			{
				object TempObj = Decryptor;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Decryptor = (SBMessages.TElMessageDecryptor)(TempObj);
			}

			// When nothing was decrypted, the input bytes, after any Base64 decoding, are copied
			// into TempBuf and parsed directly as a signed CMS.
			if (!Cnt)
			{
				SBUtils.__Global.SetLength(ref TempBuf, Size);
				SBUtils.__Global.SBMove(Buffer, StartIndex, TempBuf, 0, Size);
			}
			
			MemoryStream InnerStream = new MemoryStream();
			try
			{
				InnerStream.Write(TempBuf, 0, (TempBuf != null) ? ((System.Array)TempBuf).Length : 0);
				InnerStream.Position = 0;
				SBCMS.TElSignedCMSMessage cms = new SBCMS.TElSignedCMSMessage();
				try
				{
					cms.CertStorage = FSigningCertificates;
					cms.Open(InnerStream, null, 0, 0);
					// With no handler, every signature is accepted. Otherwise signatures are
					// offered in order, and the first rejection stops the loop and fails the load
					// before any PKI data is read.
					if (FOnSignature != null)
					{
						bool allowed = true;
						for (int i = 0; i <= (cms.SignatureCount - 1); i++)
						{
							FOnSignature(this, cms[i], ref allowed);
							if (!allowed)
								break;
						}
						if (!allowed)
							throw new EElCertificateRequestError("Signature rejected");
					}
					// The signed content, which is the encoded PKI data, replaces TempBuf.
					SBUtils.__Global.SetLength(ref TempBuf, (int)(cms.Content.Size));
					cms.Content.Read(ref TempBuf, 0, (TempBuf != null) ? ((System.Array)TempBuf).Length : 0, 0);
				}
				finally
				{
					object TempObj = cms;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					cms = (SBCMS.TElSignedCMSMessage)(TempObj);
				}
			}
			finally
			{
				object TempObj = InnerStream;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				InnerStream = (MemoryStream)(TempObj);
			}
			
			// Parsed control attributes are appended to FControlAttributes, so a freshly
			// constructed object ends up aligned with ControlSequence index for index.
			FPKIData.LoadFromBuffer(TempBuf, 0, (TempBuf != null) ? ((System.Array)TempBuf).Length : 0);
			int Cnt2 = FPKIData.ControlSequence.Count - 1;
			for (int i = 0; i <= Cnt2; i++)
			{
				TElTaggedAttribute tempTaggedAttr = (TElTaggedAttribute)(FPKIData.ControlSequence[i]);
				// The metaclass factory picks the concrete attribute class from the tagged
				// attribute, then LoadFromTagged fills it.
				TElControlAttribute attr = TElControlAttribute.MetaClass.Instance.CreateInstance(tempTaggedAttr);
				attr.LoadFromTagged(tempTaggedAttr);
				FControlAttributes.Add(attr);
			}
			
			SBUtils.__Global.ReleaseArray(ref TempBuf);
		}

		/// <summary>
		/// The buffer is sized from Strm.Length and filled by a single Read, so the stream must
		/// report its Length.
		/// </summary>
		public void LoadFromStream(Stream Strm)
		{
			Byte[] Buffer = null;
			SBUtils.__Global.SetLength(ref Buffer, (int)(Strm.Length));
			Strm.Read(Buffer, 0, (Buffer != null) ? ((System.Array)Buffer).Length : 0);
			LoadFromBuffer(Buffer, 0, (Buffer != null) ? ((System.Array)Buffer).Length : 0);
			SBUtils.__Global.ReleaseArray(ref Buffer);
		}
		
		/// <summary>
		/// The first SaveToBuffer call with an empty buffer only learns the size. The loop regrows
		/// to each newly reported Size, since every call re-signs and may produce a different
		/// length, and the final SetLength trims to the bytes actually written.
		/// </summary>
		public void SaveToStream(Stream Strm)
		{
			TElFullPKIRequest __self = this;
			Byte[] Buffer = null;
			int Size = 0;

			Buffer = (new byte[0]);
			__self.SaveToBuffer(ref Buffer, 0, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			while (!__self.SaveToBuffer(ref Buffer, 0, ref Size))
				SBUtils.__Global.SetLength(ref Buffer, Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			
			Strm.Write(Buffer, 0, (Buffer != null) ? ((System.Array)Buffer).Length : 0);
			SBUtils.__Global.ReleaseArray(ref Buffer);
		}
		
		/// <summary>
		/// FileMode.Create replaces an existing file; the stream is freed even if saving throws.
		/// </summary>
		public void SaveToFile(String FileName)
		{
			TElFullPKIRequest __self = this;
			FileStream OutFile = new FileStream(FileName, System.IO.FileMode.Create);
			try
			{
				__self.SaveToStream(OutFile);
			}
			finally
			{
				object TempObj = OutFile;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				OutFile = (FileStream)(TempObj);
			}
		}
		
		/// <summary>
		/// Opened read-only with read sharing, so other readers may keep the file open.
		/// </summary>
		public void LoadFromFile(String FileName)
		{
			TElFullPKIRequest __self = this;
			FileStream InpFile = new FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			try
			{
				__self.LoadFromStream(InpFile);
			}
			finally
			{
				object TempObj = InpFile;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				InpFile = (FileStream)(TempObj);
			}
		}
		
		/// <summary>
		/// Body-part numbers are the list index plus one, counted per sequence, or for requests one
		/// more than the highest PKCS#10 request number if that is larger. The first request
		/// gets 1, and the first control attribute can also get 1. The returned value is the index,
		/// not the body-part number.
		/// </summary>
		public int AddRequest(TElCertificateRequest Req)
		{
			int Result = 0;
			
			TElTaggedRequest tempReq = new TElTaggedRequest();
			Result = FPKIData.ReqSequence.Add(tempReq);
			uint NextId = (uint)(Result + 1);
			// Example: entries 0 and 1 carry ids 1 and 5. The new entry gets index 2, NextId
			// starts at 3 and the loop raises it to 6. Only PKCS#10 entries with a tagged request
			// are looked at.
			for (int i = 0; i < Result; i++)
			{
				TElTaggedRequest other = (TElTaggedRequest)(FPKIData.ReqSequence[i]);
				if ((other.RequestType == TSBTaggedRequestType.trtPKCS10) && (other.TaggedCertificationRequest != null) && (other.TaggedCertificationRequest.BodyPartId >= NextId))
					NextId = other.TaggedCertificationRequest.BodyPartId + 1;
			}
			tempReq.TaggedCertificationRequest = new TElTaggedCertificationRequest();
			tempReq.TaggedCertificationRequest.BodyPartId = NextId;
			tempReq.TaggedCertificationRequest.CertificationRequest = Req;
			
			return Result;
		}
		
		public void RemoveRequest(int Index)
		{
			TElTaggedRequest ReqObj;
			if ((Index < 0) || (Index >= FPKIData.ReqSequence.Count))
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}
			ReqObj = (TElTaggedRequest)(FPKIData.ReqSequence[Index]);
			FPKIData.ReqSequence.RemoveAt(Index);
			object TempObj = ReqObj;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			ReqObj = (TElTaggedRequest)(TempObj);
		}
		
		/// <summary>
		/// The passed attribute is only serialized; FControlAttributes keeps a new object rebuilt
		/// from the tagged form, so the caller still owns Attr and Destroy never frees it.
		/// </summary>
		public int AddControlAttribute(TElControlAttribute Attr)
		{
			Byte[] Buffer = null;
			SBUtils.__Global.SetLength(ref Buffer, 0);
			int Size = 0;
			Attr.SaveToBuffer(ref Buffer, 0, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			Attr.SaveToBuffer(ref Buffer, 0, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			
			int Result = 0;
			TElTaggedAttribute TempAttr = new TElTaggedAttribute();
			Result = FPKIData.ControlSequence.Add(TempAttr);
			// The body-part id is the new index plus one, e.g. 3 for the third attribute; ids in
			// the other sequences are not consulted.
			TempAttr.BodyPartId = (uint)(Result + 1);
			TempAttr.AttrType = Attr.OID;
			TempAttr.AttrValues.Add(new TElAttributeValue(Buffer));
			TElControlAttribute ConvAttr = TElControlAttribute.MetaClass.Instance.CreateInstance(TempAttr);
			ConvAttr.LoadFromTagged(TempAttr);
			FControlAttributes.Add(ConvAttr);
			
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return Result;
		}
		
		public void RemoveControlAttribute(int Index)
		{
			TElTaggedAttribute TempAttr;
			// Bounds are checked against ControlSequence only. Both lists lose the same index, and
			// both removed objects are freed.
			if ((Index < 0) || (Index >= FPKIData.ControlSequence.Count))
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}
			TempAttr = (TElTaggedAttribute)(FPKIData.ControlSequence[Index]);
			FPKIData.ControlSequence.RemoveAt(Index);
			
			object TempObj = TempAttr;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			TempAttr = (TElTaggedAttribute)(TempObj);
			
			TElControlAttribute ConvAttr = (TElControlAttribute)(FControlAttributes[Index]);
			FControlAttributes.RemoveAt(Index);
			
			TempObj = ConvAttr;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			ConvAttr = (TElControlAttribute)(TempObj);
			
		}
		
		/// <summary>
		/// Content is stored as given, with body-part id index plus one; ids are not renumbered
		/// when entries are removed later.
		/// </summary>
		public int AddCMS(Byte[] CMS, Byte[] ContentType)
		{
			int Result = 0;
			TElTaggedContentInfo TempCMSMsg = new TElTaggedContentInfo();
			
			Result = FPKIData.CMSSequence.Add(TempCMSMsg);
			TempCMSMsg.BodyPartId = (uint)(Result + 1);
			TempCMSMsg.ContentInfo.ContentType = ContentType;
			TempCMSMsg.ContentInfo.Content = CMS;
			
			return Result;
		}
		
		/// <summary>
		/// Nests a whole other request: it is saved, signed and possibly encrypted with its own
		/// settings, then stored under the PKI data content type.
		/// </summary>
		public int AddCMS(TElFullPKIRequest CMS)
		{
			TElFullPKIRequest __self = this;
			Byte[] TempBnf = null;
			int TempSz = 0;
			int Result = 0;

			TempBnf = (new byte[0]);
			CMS.SaveToBuffer(ref TempBnf, 0, ref TempSz);
			SBUtils.__Global.SetLength(ref TempBnf, TempSz);
			CMS.SaveToBuffer(ref TempBnf, 0, ref TempSz);
			// Resizes when the size reported by the second call differs from the buffer length.
			if (((TempBnf != null) ? ((System.Array)TempBnf).Length : 0) != TempSz)
			{
				SBUtils.__Global.SetLength(ref TempBnf, TempSz);
			}
			Result = __self.AddCMS(TempBnf, (byte[])SBConstants.__Global.SB_CMC_OID_PKI_DATA);
			SBUtils.__Global.ReleaseArray(ref TempBnf);
			return Result;
		}
		
		public void RemoveCMS(int Index)
		{
			TElTaggedContentInfo TempCMSMsg;
			if ((Index < 0) || (Index >= FPKIData.CMSSequence.Count))
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}
			TempCMSMsg = (TElTaggedContentInfo)(FPKIData.CMSSequence[Index]);
			FPKIData.CMSSequence.RemoveAt(Index);
			object TempObj = TempCMSMsg;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			TempCMSMsg = (TElTaggedContentInfo)(TempObj);
		}
		
		/// <summary>
		/// Msg and ContentType are stored as given; the body-part id is index plus one.
		/// </summary>
		public int AddOtherMsg(Byte[] Msg, Byte[] ContentType)
		{
			int Result = 0;
			TElOtherMsg TempMsg = new TElOtherMsg();
			
			Result = FPKIData.OtherMsgSequence.Add(TempMsg);
			TempMsg.BodyPartId = (uint)(Result + 1);
			TempMsg.MsgType = ContentType;
			TempMsg.MsgValue = Msg;
			
			return Result;
		}
		
		public void RemoveOtherMsg(int Index)
		{
			TElOtherMsg TempMsg;
			if ((Index < 0) || (Index >= FPKIData.OtherMsgSequence.Count))
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}
			TempMsg = (TElOtherMsg)(FPKIData.OtherMsgSequence[Index]);
			FPKIData.OtherMsgSequence.RemoveAt(Index);
			object TempObj = TempMsg;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			TempMsg = (TElOtherMsg)(TempObj);
		}
		
		/// <summary>
		/// Finds an object's stored body-part id by comparing encoded bytes with each entry of the
		/// matching sequence. Returns the first match's id, or -1 when nothing matches or Part is
		/// of any other type.
		/// </summary>
		public int GetBodyPartID(object Part)
		{
			int Result = -1;
			Byte[] ObjValue = SBUtils.__Global.EmptyArray();
			Byte[] SeqValue = SBUtils.__Global.EmptyArray();
			try
			{
				if (Part is TElCertificateRequest)
				{
					TElCertificateRequest Req = ((TElCertificateRequest)Part);
					SBUtils.__Global.SetLength(ref ObjValue, 0);
					int Size = 0;
					Req.SaveToBuffer(ref ObjValue, ref Size);
					SBUtils.__Global.SetLength(ref ObjValue, Size);
					Req.SaveToBuffer(ref ObjValue, ref Size);
					SBUtils.__Global.SetLength(ref ObjValue, Size);
					
					int Cnt = FPKIData.ReqSequence.Count - 1;
					for (int i = 0; i <= Cnt; i++)
					{
						// Non-PKCS#10 entries are skipped, so requests of other kinds never match.
						if (((TElTaggedRequest)(FPKIData.ReqSequence[i])).RequestType == TSBTaggedRequestType.trtPKCS10)
						{
							TElCertificateRequest Request = (TElCertificateRequest)(((TElTaggedRequest)(FPKIData.ReqSequence[i])).TaggedCertificationRequest.CertificationRequest);
							SBUtils.__Global.SetLength(ref SeqValue, 0);
							int SeqSize = 0;
							Request.SaveToBuffer(ref SeqValue, ref SeqSize);
							SBUtils.__Global.SetLength(ref SeqValue, SeqSize);
							Request.SaveToBuffer(ref SeqValue, ref SeqSize);
							SBUtils.__Global.SetLength(ref SeqValue, SeqSize);
							
							if (SBUtils.__Global.CompareMem(ObjValue, SeqValue))
							{
								Result = (int)(((TElTaggedRequest)(FPKIData.ReqSequence[i])).TaggedCertificationRequest.BodyPartId);
								return Result;
							}
						}
					}
				}
				else if (Part is TElControlAttribute)
				{
					TElControlAttribute ControlAttr = (TElControlAttribute)Part;
					SBUtils.__Global.SetLength(ref ObjValue, 0);
					int Size = 0;
					ControlAttr.SaveToBuffer(ref ObjValue, 0, ref Size);
					SBUtils.__Global.SetLength(ref ObjValue, Size);
					ControlAttr.SaveToBuffer(ref ObjValue, 0, ref Size);
					SBUtils.__Global.SetLength(ref ObjValue, Size);
					
					int Cnt = FPKIData.ControlSequence.Count - 1;
					for (int i = 0; i <= Cnt; i++)
					{
						// Each stored attribute is rebuilt and re-encoded for the comparison, then
						// freed; a null from the factory skips the entry.
						TElControlAttribute cAttr = TElControlAttribute.MetaClass.Instance.CreateInstance(FPKIData.ControlSequence[i] as TElTaggedAttribute);
						if (cAttr != null)
						{
							try
							{
								cAttr.LoadFromTagged((TElTaggedAttribute)(FPKIData.ControlSequence[i]));
								SBUtils.__Global.SetLength(ref SeqValue, 0);
								int SeqSize = 0;
								cAttr.SaveToBuffer(ref SeqValue, 0, ref SeqSize);
								SBUtils.__Global.SetLength(ref SeqValue, SeqSize);
								cAttr.SaveToBuffer(ref SeqValue, 0, ref SeqSize);
								SBUtils.__Global.SetLength(ref SeqValue, SeqSize);

								if (SBUtils.__Global.CompareMem(ObjValue, SeqValue))
								{
									Result = (int)(((TElTaggedAttribute)(FPKIData.ControlSequence[i])).BodyPartId);
									return Result;
								}
							}
							finally
							{
								object TempObj = cAttr;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								cAttr = (TElControlAttribute)(TempObj);
							}
						}
					}
				}
				else if (Part is TElFullPKIRequest)
				{
					TElFullPKIRequest FullReq = (TElFullPKIRequest)Part;
					SBUtils.__Global.SetLength(ref ObjValue, 0);
					int Size = 0;
					// The other request is saved afresh, so a match needs that output to equal,
					// byte for byte, the Content stored by AddCMS.
					FullReq.SaveToBuffer(ref ObjValue, 0, ref Size);
					SBUtils.__Global.SetLength(ref ObjValue, Size);
					FullReq.SaveToBuffer(ref ObjValue, 0, ref Size);
					SBUtils.__Global.SetLength(ref ObjValue, Size);
					
					int Cnt = FPKIData.CMSSequence.Count - 1;
					for (int i = 0; i <= Cnt; i++)
					{
						TElTaggedContentInfo Cont = (TElTaggedContentInfo)(FPKIData.CMSSequence[i]);
						if (Cont != null)
						{
							SeqValue = Cont.ContentInfo.Content;
							if (SBUtils.__Global.CompareMem(ObjValue, SeqValue))
							{
								Result = (int)(((TElTaggedContentInfo)(FPKIData.CMSSequence[i])).BodyPartId);
								return Result;
							}
						}
					}
				}
				else if (Part is TElOtherMsg)
				{
					TElOtherMsg Msg = (TElOtherMsg)Part;
					// Only MsgValue is compared and MsgType is ignored, so the first entry with an
					// equal value wins.
					ObjValue = Msg.MsgValue;
					
					int Cnt = FPKIData.OtherMsgSequence.Count - 1;
					for (int i = 0; i <= Cnt; i++)
					{
						Msg = (TElOtherMsg)(FPKIData.OtherMsgSequence[i]);
						if (Msg != null)
						{
							SeqValue = Msg.MsgValue;
							if (SBUtils.__Global.CompareMem(ObjValue, SeqValue))
							{
								Result = (int)(((TElOtherMsg)(FPKIData.OtherMsgSequence[i])).BodyPartId);
								return Result;
							}
						}
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref ObjValue);
				SBUtils.__Global.ReleaseArray(ref SeqValue);
			}

			return Result;
		}

		/// <summary>
		/// Handlers are combined into one multicast delegate. Every handler runs for each signature
		/// and shares the same ref flag, so a later handler sees, and can change, an earlier one's
		/// choice.
		/// </summary>
		public event TSBFullPKISignatureEvent OnSignature
		{
			add
			{
				FOnSignature = (TSBFullPKISignatureEvent)Delegate.Combine(FOnSignature, value);
			}
			remove
			{
				FOnSignature = (TSBFullPKISignatureEvent)Delegate.Remove(FOnSignature, value);
			}
		}
	}
}
