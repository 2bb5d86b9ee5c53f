/*
 * Builds and parses a CMC full PKI response carried inside CMS. SaveToBuffer encodes the inner
 * TElPKIResponse, signs it once per certificate in SigningCertificates, optionally encrypts it to
 * EncryptionCertificates and optionally wraps it in Base64 armour. LoadFromBuffer reverses this:
 * it tries decryption, opens the signed message, lets OnSignature vet each signature, collects
 * issued certificates and CRLs, then parses the inner response and builds typed control attribute
 * objects from its control sequence. The Add and Remove methods edit the inner response's three
 * sequences, giving each new body part the id of its position plus one. FControlAttributes is kept
 * index-aligned with ControlSequence by AddControlAttribute and RemoveControlAttribute.
 */
using System;
using System.Collections;
using SBUtils;
using System.IO;
using SBCustomCertStorage;
using SBStrUtils;
using SBConstants;
using SBASN1;
using SBEncoding;
using SBCMS;
using SBX509;
using System.Runtime.InteropServices;
using SBASN1Tree;
using SBCRLStorage;
using SBStreams;
using SBPKCS10;
using SBMessages;
using Utils = SBUtils.__Global;
using StreamOp = SBStreams.__Global;

namespace SBCMC
{
	/// <summary>
	/// Pairs an OID with a control attribute metaclass; the OID setter stores a clone, so later
	/// changes to the caller's array do not reach it.
	/// </summary>
	internal class TElAttrControlRecord
	{
		private byte[] FOID;
		private TElControlAttribute.MetaClass FCls;

		public byte[] OID 
		{
			get { return FOID; }
			set { SetOID(value); }
		}
		public TElControlAttribute.MetaClass Cls 
		{
			get {return FCls;}
			set {FCls = value;}
		}

		private void SetOID(byte[] V)
		{
			FOID = Utils.CloneArray(V);
		}
	}

	[ComVisible(true)]
	public class TElFullPKIResponse : TSBDisposableBase
	{
		private TElPKIResponse FPKIResponse;
		private TElCustomCertStorage FSigningCertificates;
		private TElCustomCertStorage FEncryptionCertificates;
		private TElCustomCertStorage FIssuedCertificates;
		private TElMemoryCRLStorage FIssuerCRLs;
		/// <summary>
		/// Optional handler consulted for each signature during LoadFromBuffer; when unset, all
		/// signatures are accepted.
		/// </summary>
		private TSBFullPKISignatureEvent FOnSignature;
		private TSBFullPKIFormat FStoreFormat;
		/// <summary>
		/// Parsed control attribute objects, appended alongside entries of
		/// FPKIResponse.ControlSequence; owned and freed by this object.
		/// </summary>
		private ArrayList FControlAttributes;

		private int GetControlAttributeCount()
		{
			return FControlAttributes.Count;
		}
		private int GetCMSCount()
		{
			return FPKIResponse.CMSSequence.Count;
		}
		private int GetOtherMessageCount()
		{
			return FPKIResponse.OtherMsgSequence.Count;
		}

		private TElControlAttribute GetControlAttribute(int Index)
		{
			if (Index < 0 || Index >= FControlAttributes.Count)
				throw new ArgumentOutOfRangeException("Index out of range");

			return FControlAttributes[Index] as TElControlAttribute;
		}

		private TElContentInfo GetCMS(int Index)
		{
			if (Index < 0 || Index >= FPKIResponse.CMSSequence.Count)
				throw new ArgumentOutOfRangeException("Index out of range");

			// Each CMS sequence entry is a tagged wrapper; only its ContentInfo is returned, not
			// the body part id.
			return (FPKIResponse.CMSSequence[Index] as TElTaggedContentInfo).ContentInfo;
		}

		private TElOtherMsg GetOtherMessage(int Index)
		{
			if (Index < 0 || Index >= FPKIResponse.OtherMsgSequence.Count)
				throw new ArgumentOutOfRangeException("Index out of range");

			return FPKIResponse.OtherMsgSequence[Index] as TElOtherMsg;
		}

		public TElFullPKIResponse()
		{
			FPKIResponse = new TElPKIResponse();
			// The signing and encryption stores are not created here; they stay null until the
			// caller assigns them, and Destroy does not free them.
			FIssuedCertificates = new TElMemoryCertStorage(null);
			FIssuerCRLs = new TElMemoryCRLStorage();
			FStoreFormat = TSBFullPKIFormat.fpfBinary;
			FControlAttributes = new ArrayList();
		}

		public override void Destroy()
		{			
			int i; 
			TElControlAttribute attr;
			// Frees each parsed control attribute before freeing the list, the inner response and
			// the two result stores.
			i = FControlAttributes.Count - 1;
			Int32 index = 0; 
			if (index <= i)
			{
				i++;
				do
				{
					attr = FControlAttributes[index] as TElControlAttribute;
					Object locAttr = attr;
					Utils.FreeAndNil(ref locAttr);
					index++;
				} while (index != i);
			}
			Object locObj = FControlAttributes;
			Utils.FreeAndNil(ref locObj);
			FControlAttributes = (ArrayList)locObj;
			locObj = FPKIResponse;
			Utils.FreeAndNil(ref locObj);
			FPKIResponse = (TElPKIResponse)locObj;
			locObj = FIssuedCertificates;
			Utils.FreeAndNil(ref locObj);
			FIssuedCertificates = (TElCustomCertStorage)locObj;
			locObj = FIssuerCRLs;
			Utils.FreeAndNil(ref locObj);
			FIssuerCRLs = (TElMemoryCRLStorage)locObj;
			base.Destroy();
		}

		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] Buffer0 = null;
			// Two-pass size probe: the first call with zero size reports the needed length in
			// Size0, the buffer is resized, and the second call fills it; the final trim makes the
			// length equal the written size.
			Utils.SetLength(ref Buffer0, 0);
			Int32 Size0 = 0;
			FPKIResponse.SaveToBuffer(ref Buffer0, 0, ref Size0);
			Utils.SetLength(ref Buffer0, Size0);
			FPKIResponse.SaveToBuffer(ref Buffer0, 0, ref Size0);
			if ((Buffer0 != null ? (Int32)Buffer0.Length : 0) != Size0)
			{
				Utils.SetLength(ref Buffer0, Size0);
			}

			try 
			{
				Int32 i;
				MemoryStream cont;
				TElSignedCMSMessage cms;

				cms = new TElSignedCMSMessage();
				try
				{
					TElMemoryCertStorage certs = new TElMemoryCertStorage(null);
					try
					{
						if (FSigningCertificates != null)
						{
							FSigningCertificates.ExportTo(certs);
						}
						
						// Signing is mandatory: with a null or empty SigningCertificates, saving
						// throws before any CMS content is created.
						if (certs.Count == 0)
							throw new EElCertificateRequestError("No signing certificates specified");

						cms.CreateNew(Buffer0, 0, Buffer0 != null ? (Int32)Buffer0.Length : 0);
						cms.ContentType = SBConstants.__Global.SB_CMC_OID_PKI_RESPONSE;
						cms.UseUndefSize = false;

						Int32 count = certs.Count - 1;
						i = 0;
						if (i <= count)
						{
							count++;
							do
							{
								// One signature is added per signing certificate, e.g. two
								// certificates give two signatures; FIssuedCertificates is passed
								// to every Sign call.
								Int32 sigIndex = cms.AddSignature();
								cms[sigIndex].Sign(certs.CertificateList[i] as TElX509Certificate, FIssuedCertificates);
								i++;
							} while (i != count);
						}
					}
					finally
					{
						Object locCerts = certs;
						Utils.FreeAndNil(ref locCerts);
					}

					cont = new MemoryStream();
					try
					{
						cms.Save(cont);
						cont.Position = 0;
						// Encryption runs only when EncryptionCertificates is set and non-empty;
						// the encrypted output is copied back into cont, which is then rewound so
						// the read below takes the encrypted bytes.
						if (FEncryptionCertificates != null && FEncryptionCertificates.Count > 0)
						{
							TElMessageEncryptor encr = new TElMessageEncryptor();
							try
							{
								MemoryStream outp = new MemoryStream();
								try
								{
									encr.CertStorage = FEncryptionCertificates;
									i = encr.Encrypt(cont, outp, 0);
									if (i != 0)
										throw new EElCertificateRequestError(String.Format("Encryption error {0}", i));
									
									outp.Position = 0;
									StreamOp.CopyStream(outp, cont, 0, outp.Length, true);
									cont.Position = 0;
								}
								finally
								{
									Object locOutp = outp;
									Utils.FreeAndNil(ref locOutp);
								}
							}
							finally
							{
								Object locEncr = encr;
								Utils.FreeAndNil(ref locEncr);
							}
						}
						Utils.SetLength(ref Buffer0, (Int32)cont.Length);
						cont.Read(Buffer0, 0, Buffer0 != null ? (Int32)Buffer0.Length : 0);
					}
					finally
					{
						Object locCont = cont;
						Utils.FreeAndNil(ref locCont);
					}
				}
				finally
				{
					Object locCms = cms;
					Utils.FreeAndNil(ref locCms);
				}
				
				// In Base64 format the binary result is replaced by UTF-8 text between BEGIN and
				// END CERTIFICATE RESPONSE lines, so the reported size grows accordingly.
				if (FStoreFormat == TSBFullPKIFormat.fpfBase64)
				{
					String text = "-----BEGIN CERTIFICATE RESPONSE-----\r\n" + SBEncoding.__Global.Base64EncodeArray(Buffer0, true) + "\r\n-----END CERTIFICATE RESPONSE-----" + "\r\n";
					Utils.ReleaseArray(ref Buffer0);
					Buffer0 = SBStrUtils.__Global.StrToUTF8(text);
				}

				// If the needed length exceeds Size, nothing is copied, Size receives the needed
				// length and false is returned. Example: a 1200-byte result with Size 900 returns
				// false and sets Size to 1200; a second call with 1200 copies at StartIndex and
				// returns true.
				if ((Buffer0 != null ? (Int32)Buffer0.Length : 0) > Size)
				{
					Size = Buffer0 != null ? (Int32)Buffer0.Length : 0;
					return false;
				}
				else
				{
					Utils.SBMove(Buffer0, 0, Buffer, StartIndex, Buffer0 != null ? (Int32)Buffer0.Length : 0);
					Size = Buffer0 != null ? (Int32)Buffer0.Length : 0;
					return true;
				}
			}
			finally
			{
				Utils.ReleaseArray(ref Buffer0);
			}
		}

		public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			byte[] decryptedBuffer = Utils.EmptyArray();
			bool usePlain;
			Int32 i;

			TElMessageDecryptor decr = new TElMessageDecryptor();
			try
			{
				// Decryption is tried first with EncryptionCertificates, using the same two-pass
				// size probe as saving.
				decr.CertStorage = FEncryptionCertificates;
				usePlain = false;
				Utils.SetLength(ref decryptedBuffer, 0);
				Int32 Size0 = 0;
				decr.Decrypt(Buffer, StartIndex, Size, null, 0, ref Size0);
				Utils.SetLength(ref decryptedBuffer, Size0);
				i = decr.Decrypt(Buffer, StartIndex, Size, decryptedBuffer, 0, ref Size0);
				// A result of 0 selects the decrypted bytes; 8193 is tolerated and leaves usePlain
				// false, so the original input is copied and used unchanged; any other code
				// throws.
				if (i != 0 && i != 8193)
				{
					throw new EElCertificateRequestError(String.Format("Decryption error {0}", i));
				}
				Utils.SetLength(ref decryptedBuffer, Size0);
				usePlain = (i == 0);
			}
			finally
			{
				Object locDecr = decr;
				Utils.FreeAndNil(ref locDecr);
			}

			if (!usePlain)
			{
				Utils.SetLength(ref decryptedBuffer, Size);
				Utils.SBMove(Buffer, StartIndex, decryptedBuffer, 0, Size);
			}
			
			MemoryStream decrStream = new MemoryStream();
 			try 
 			{				
				decrStream.Write(decryptedBuffer, 0, decryptedBuffer != null ? (Int32)decryptedBuffer.Length : 0);
				decrStream.Position = 0;
				TElSignedCMSMessage cms = new TElSignedCMSMessage();
				try
				{
					// SigningCertificates is handed to the signed message for opening.
					// FIssuedCertificates and FIssuerCRLs are cleared and then refilled from each
					// signature's certificate values and from the message's CRLs.
					cms.CertStorage = FSigningCertificates;
					cms.Open(decrStream, null, 0, 0);
					FIssuedCertificates.Clear();
					bool signOK = true;

					Int32 sigCount = cms.SignatureCount - 1;
					i = 0;
					if (i <= sigCount)
					{
						sigCount++;
						do
						{
							cms[i].CertificateValues.ExportTo(FIssuedCertificates);
							// A handler that sets signOK to false stops loading with an exception;
							// certificates from earlier signatures have already been exported by
							// then.
							if (FOnSignature != null)
							{
								FOnSignature(this, cms[i], ref signOK);
								if (!signOK)
									throw new EElCertificateRequestError("Signature rejected");
							}
							i++;
						} while (i != sigCount);
					}

					FIssuerCRLs.Clear();
					cms.CRLs.ExportTo(FIssuerCRLs);
					// The signed content replaces decryptedBuffer and is the data the inner PKI
					// response is parsed from.
					Utils.SetLength(ref decryptedBuffer, (Int32)cms.Content.Size);
					cms.Content.Read(ref decryptedBuffer, 0, decryptedBuffer != null ? (Int32)decryptedBuffer.Length : 0, 0);
				}
				finally 
				{ 
					Object locCms = cms;
					Utils.FreeAndNil(ref locCms);
				}
			}
			finally
			{
				Object locStream = decrStream;
				Utils.FreeAndNil(ref locStream);
			}

			FPKIResponse.LoadFromBuffer(decryptedBuffer, 0, decryptedBuffer != null ? (Int32)decryptedBuffer.Length : 0);

			Int32 ctrlCount = FPKIResponse.ControlSequence.Count - 1;
			i = 0;
			if (i <= ctrlCount)
			{
				ctrlCount++;
				do
				{
					TElTaggedAttribute ctrl = FPKIResponse.ControlSequence[i] as TElTaggedAttribute;
					// Each tagged control becomes a typed TElControlAttribute through the
					// metaclass factory, is filled from the tagged form and is appended to
					// FControlAttributes.
					TElControlAttribute controlAttr = TElControlAttribute.MetaClass.Instance.CreateInstance(ctrl);
					controlAttr.LoadFromTagged(ctrl);
					FControlAttributes.Add(controlAttr);
					i++;
				} while (i != ctrlCount);
			}
			Utils.ReleaseArray(ref decryptedBuffer);
		}

		public void LoadFromStream(Stream Strm)
		{
			byte[] buffer = null;
			// The buffer is sized to the stream's full Length, and one Read call fills it before
			// parsing starts at index 0.
			Utils.SetLength(ref buffer, (Int32)Strm.Length);
			Strm.Read(buffer, 0, buffer != null ? (Int32)buffer.Length : 0);
			LoadFromBuffer(buffer, 0, buffer != null ? (Int32)buffer.Length : 0);
			Utils.ReleaseArray(ref buffer);
		}

		public void SaveToStream(Stream Strm)
		{
			var h = this;

			byte[] buffer = null;
			Utils.SetLength(ref buffer, 0);
			// The first SaveToBuffer call with size 0 returns false and reports the needed length;
			// the second call fills the resized buffer, which is then written to Strm.
			Int32 recLen = buffer != null ? (Int32)buffer.Length : 0;
			h.SaveToBuffer(ref buffer, 0, ref recLen);
			Utils.SetLength(ref buffer, recLen);
			h.SaveToBuffer(ref buffer, 0, ref recLen);
			Utils.SetLength(ref buffer, recLen);
			Strm.Write(buffer, 0, buffer != null ? (Int32)buffer.Length : 0);
			Utils.ReleaseArray(ref buffer);
		}

		public void SaveToFile(String FileName)
		{
			// FileMode.Create replaces an existing file's contents.
			FileStream strm = new FileStream(FileName, FileMode.Create);
			try {SaveToStream(strm);}
			finally {Object locStrm = strm; Utils.FreeAndNil(ref locStrm);}
		}

		public void LoadFromFile(String FileName)
		{
			FileStream strm = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			try {LoadFromStream(strm);}
			finally {Object locStrm = strm; Utils.FreeAndNil(ref locStrm);}
		}

		public Int32 AddControlAttribute(TElControlAttribute Attr)
		{
			byte[] buffer = null;
			Utils.SetLength(ref buffer, 0);
			Int32 recLen = 0;
			// Same two-pass probe: the first call learns the encoded length, the second fills the
			// buffer that becomes the attribute value.
			Attr.SaveToBuffer(ref buffer, 0, ref recLen);		
			Utils.SetLength(ref buffer, recLen);
			Attr.SaveToBuffer(ref buffer, 0, ref recLen);	
			Utils.SetLength(ref buffer, recLen);

			TElTaggedAttribute ctrl = new TElTaggedAttribute();
			Int32 i = FPKIResponse.ControlSequence.Add(ctrl);
			// Body part ids are position plus one: the first control gets id 1, a control added at
			// index 2 gets id 3.
			ctrl.BodyPartId = (UInt32)(i + 1);
			ctrl.AttrType = Attr.OID;
			ctrl.AttrValues.Add(new TElAttributeValue(buffer));

			// A separate typed object is built from the tagged form instead of storing Attr
			// itself, so the caller keeps ownership of Attr.
			TElControlAttribute controlAttr = TElControlAttribute.MetaClass.Instance.CreateInstance(ctrl);
			controlAttr.LoadFromTagged(ctrl);
			FControlAttributes.Add(controlAttr);
			return i;
		}

		public void RemoveControlAttribute(Int32 Index)
		{
			if (Index < 0 || Index >= FPKIResponse.ControlSequence.Count)
				throw new ArgumentOutOfRangeException("Index out of range");

			// The tagged entry and the parsed object at the same index are both removed and freed.
			// Ids of the remaining entries are not renumbered.
			TElTaggedAttribute attr = FPKIResponse.ControlSequence[Index] as TElTaggedAttribute;
			FPKIResponse.ControlSequence.RemoveAt(Index);
			Object locAttr = attr;
			Utils.FreeAndNil(ref locAttr);

			TElControlAttribute attr1 = FControlAttributes[Index] as TElControlAttribute;
			FControlAttributes.RemoveAt(Index);
			Object locAttr1 = attr1;
			Utils.FreeAndNil(ref locAttr1);
		}

		public Int32 AddCMS(byte[] CMS, byte[] ContentType)
		{
			TElTaggedContentInfo ctrl = new TElTaggedContentInfo();
			Int32 i = FPKIResponse.CMSSequence.Add(ctrl);
			// ContentType and CMS bytes are stored as given; the id is position plus one, as for
			// controls.
			ctrl.BodyPartId = (UInt32)(i + 1);
			ctrl.ContentInfo.ContentType = ContentType;
			ctrl.ContentInfo.Content = CMS;	
			return i;
		}

		public void RemoveCMS(Int32 Index)
		{
			if (Index < 0 || Index >= FPKIResponse.CMSSequence.Count)
				throw new ArgumentOutOfRangeException("Index out of range");

			TElTaggedContentInfo attr = FPKIResponse.CMSSequence[Index] as TElTaggedContentInfo;
			FPKIResponse.CMSSequence.RemoveAt(Index);
			Object locAttr = attr;
			Utils.FreeAndNil(ref locAttr);
		}

		public Int32 AddOtherMsg(byte[] Msg, byte[] ContentType)
		{
			TElOtherMsg ctrl = new TElOtherMsg();
			Int32 i = FPKIResponse.OtherMsgSequence.Add(ctrl);
			ctrl.BodyPartId = (UInt32)(i + 1);
			ctrl.MsgType = ContentType;
			ctrl.MsgValue = Msg;	
			return i;
		}

		public void RemoveOtherMsg(Int32 Index)
		{
			if (Index < 0 || Index >= FPKIResponse.OtherMsgSequence.Count)
				throw new ArgumentOutOfRangeException("Index out of range");

			TElOtherMsg attr = FPKIResponse.OtherMsgSequence[Index] as TElOtherMsg;
			FPKIResponse.OtherMsgSequence.RemoveAt(Index);
			Object locAttr = attr;
			Utils.FreeAndNil(ref locAttr);
		}
		
		/// <summary>
		/// Returns the body part id of the first stored entry whose bytes match Part, or -1 when
		/// nothing matches or Part is of another type. Control attributes are compared by
		/// re-encoding each stored tagged control through its typed class; a full PKI request is
		/// compared with each CMS entry's raw content; other messages are compared by MsgValue
		/// bytes.
		/// </summary>
		public Int32 GetBodyPartID(Object Part)
		{
			Int32 res = -1;

			byte[] part1 = Utils.EmptyArray();
			byte[] part2 = Utils.EmptyArray();
			if (Part is TElControlAttribute)
			{
				TElControlAttribute attr = Part as TElControlAttribute;
				Utils.SetLength(ref part1, 0);
				Int32 locres = 0;
				attr.SaveToBuffer(ref part1, 0, ref locres);
				Utils.SetLength(ref part1, locres);
				attr.SaveToBuffer(ref part1, 0, ref locres);
				Utils.SetLength(ref part1, locres);

				Int32 count = FPKIResponse.ControlSequence.Count - 1;
				Int32 i = 0;
				if (i <= count)
				{
					count++;
					do
					{
						// Entries for which the factory returns null are skipped; every temporary
						// instance is freed in the finally block, including the one that matched.
						TElControlAttribute cls = TElControlAttribute.MetaClass.Instance.CreateInstance(FPKIResponse.ControlSequence[(Int32)i] as TElTaggedAttribute);
						if (cls != null)
						{
							try {
								cls.LoadFromTagged(FPKIResponse.ControlSequence[i] as TElTaggedAttribute);
								Utils.SetLength(ref part2, 0);
								locres = 0;
								cls.SaveToBuffer(ref part2, 0, ref locres);
								Utils.SetLength(ref part2, locres);
								cls.SaveToBuffer(ref part2, 0, ref locres);
								Utils.SetLength(ref part2, locres);
								if (Utils.CompareMem(part1, part2))
								{
									res = (Int32)(FPKIResponse.ControlSequence[i] as TElTaggedAttribute).BodyPartId;
									return  res;
								}
							}
							finally
							{
								Object locCls = cls;
								Utils.FreeAndNil(ref locCls);
							}
						}
						i++;
					} while (i != count);
				}
			}
			else if (Part is TElFullPKIRequest)
			{
				TElFullPKIRequest req = Part as TElFullPKIRequest;
				Utils.SetLength(ref part1, 0);
				Int32 locres = 0;
				// The request is encoded in full, with the two-pass probe, so it can be compared
				// byte for byte with stored CMS content.
				req.SaveToBuffer(ref part1, 0, ref locres);
				Utils.SetLength(ref part1, locres);
				req.SaveToBuffer(ref part1, 0, ref locres);
				Utils.SetLength(ref part1, locres);

				Int32 count = FPKIResponse.CMSSequence.Count - 1;
				Int32 i = 0;
				if (i <= count)
				{
					count++;
					do
					{
						TElTaggedContentInfo cls = FPKIResponse.CMSSequence[i] as TElTaggedContentInfo;
						if (cls != null)
						{
							part2 = cls.ContentInfo.Content;
							if (Utils.CompareMem(part1, part2))
							{
								res = (Int32)(FPKIResponse.CMSSequence[i] as TElTaggedContentInfo).BodyPartId;
								return res;
							}
						}
						i++;
					} while (i != count);
				}
			}
			else if (Part is TElOtherMsg)
			{
				TElOtherMsg msg = Part as TElOtherMsg;
				part1 = msg.MsgValue;
					
				Int32 count = FPKIResponse.OtherMsgSequence.Count - 1;
				Int32 i = 0;
				if (i <= count)
				{
					count++;
					do
					{
						msg = FPKIResponse.OtherMsgSequence[i] as TElOtherMsg;
						if (msg != null)
						{
							part2 = msg.MsgValue;
							if (Utils.CompareMem(part1, part2))
							{
								res = (Int32)(FPKIResponse.OtherMsgSequence[i] as TElOtherMsg).BodyPartId;
								return res;
							}
						}
						i++;
					} while (i != count);
				}
			}

			Utils.ReleaseArray(ref part1);
			Utils.ReleaseArray(ref part2);

			return res;
		}

		[System.Runtime.CompilerServices.IndexerName("ControlAttributes")]
		public TElControlAttribute this[Int32 Index]
		{
			get
			{
				return GetControlAttribute(Index);
			}
		}
 
		public TElContentInfo get_CMSs(Int32 Index)
		{
			return GetCMS(Index);
		}

		public TElOtherMsg get_OtherMessages(Int32 Index)
		{
			return GetOtherMessage(Index);
		}
 
		public Int32 ControlAttributeCount
		{
			get
			{
				return GetControlAttributeCount();
			}
		}
 
		public Int32 CMSCount
		{
			get
			{
				return GetCMSCount();
			}
		}

		public Int32 OtherMessageCount
		{
			get
			{
				return GetOtherMessageCount();
			}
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
 
		public TElCustomCertStorage IssuedCertificates
		{
			get
			{
				return FIssuedCertificates;
			}
		}
 
		public TElMemoryCRLStorage IssuerCRLs
		{
			get
			{
				return FIssuerCRLs;
			}
		}

		public event TSBFullPKISignatureEvent OnSignature
		{
			add { FOnSignature = (FOnSignature + value) as TSBFullPKISignatureEvent; }
			remove { FOnSignature = (FOnSignature - value) as TSBFullPKISignatureEvent; }
		}

	}}
