/*
 * Wraps a PKCS#7 message holding signed data and keeps a list of signature objects in step with
 * its signers. After a load, AfterLoad rejects any other content type, wraps each signer as a
 * signature object and copies the content type and version into fields. Before a save, BeforeSave
 * rebuilds the signer list from those objects, picks the version and, when needed, rewrites the
 * content parts. The message's certificate, CRL and OCSP stores are reached through getters that
 * return null when absent, and the extract methods walk each signature, its countersignatures and
 * its timestamps recursively to gather validation data into storage the caller supplies. A small
 * table that maps hash algorithms to hash values closes the file.
 */
using System;
using System.Collections;
using System.IO;

using SBUtils;
using SBConstants;
using SBPKCS7;
using SBCustomCertStorage;
using SBCRLStorage;
using SBOCSPStorage;
using SBX509;
using SBCRL;
using SBCMSUtils;
using SBASN1;
using SBASN1Tree;

using System.Runtime.InteropServices;

#pragma warning disable 219
namespace SBCMS
{


	[SBTypes.PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElSignedCMSMessage : TElCMSMessage
	{
		/// <summary>
		/// Content type OID written into the signed data on save; it starts as the PKCS#7 data OID
		/// and is cloned from the message in AfterLoad and SwitchBaseMessage.
		/// </summary>
		protected internal byte[] FContentType;

		/// <summary>
		/// Signature wrappers, one per signer; the list owns them, so RemoveSignature and
		/// ClearSignatures free each entry before dropping it.
		/// </summary>
		protected internal ArrayList FSignatures;

		protected internal TElCustomCertStorage FCertStorage;

		protected internal TElCMSContentHash FContentHash;

		/// <summary>
		/// Zero lets BeforeSave pick the version itself; any other value is written to the signed
		/// data unchanged.
		/// </summary>
		protected internal int FContentVersion;

		/// <summary>
		/// When true, BeforeSave rewrites the content parts even for a loaded multipart message
		/// that would otherwise keep its cached content.
		/// </summary>
		protected internal bool FSerializeContentOnUpdate;

		protected internal MemoryStream FTempMemoryStream;

		protected internal override void AfterLoad()
		{
			// Anything other than signed data fails here, before any signature wrapper is built.
			if (FMessage.ContentType != TSBPKCS7ContentType.ctSignedData)
			{
				throw new EElCMSError(9254, "No signed data found");
			}
			SetupSignatureRefs();
			// Content set before the load is kept; otherwise the content is taken from the signed
			// data.
			if (FContent == null)
			{
				FContent = new TElCMSContent(FMessage.SignedData);
			}
			// Content of size 0 marks the message as detached.
			FDetached = (FContent.Size == 0);
			FContentType = SBUtils.__Global.CloneArray(FMessage.SignedData.ContentType);
			FContentVersion = FMessage.SignedData.Version;
		}
			
		protected internal override void BeforeSave()
		{
			FMessage.ContentType = TSBPKCS7ContentType.ctSignedData;
			// Signers are rebuilt from scratch out of the signature list, so a signer in the
			// PKCS#7 object with no matching wrapper is dropped.
			while (FMessage.SignedData.SignerCount > 0)
			{
				FMessage.SignedData.RemoveSigner(0);
			}
			bool emptyIdentifiers = false;
			int tmp0 = SignatureCount - 1;
			int i = 0;
			int newIndex;
			if (i <= tmp0)
			{
				do {
					// Each signature updates its own signer data first, and only then is that data
					// copied into a freshly added signer slot, so the saved signer matches the
					// wrapper's current state.
					this[i].BeforeSave();
					newIndex = FMessage.SignedData.AddSigner();
					FMessage.SignedData[newIndex].Assign(this[i].FPKCS7Signer);
					// A single signer identified by anything other than issuer and serial number
					// is enough to force version 3 below.
					if (FMessage.SignedData[newIndex].Issuer.IssuerType != SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
						emptyIdentifiers = true;
				i++;
				} while (i != tmp0+1);
			}
					
			// An explicit ContentVersion wins; otherwise the version is 3 when a signer uses
			// another identifier or the content type is not PKCS#7 data, else 1. Example:
			// ContentVersion 0 with two issuer-and-serial signers and the data content type gives
			// 1; change the content type and it becomes 3.
			if (FContentVersion != 0)
				FMessage.SignedData.Version = FContentVersion;
							
			else if (emptyIdentifiers || !SBUtils.__Global.CompareContent(FContentType, SBPKCS7.__Global.SB_OID_PKCS7_DATA))
				FMessage.SignedData.Version = 3;

			else
				FMessage.SignedData.Version = 1;

			FMessage.SignedData.ContentType = FContentType;
						
			// Parts are rebuilt for a new message, for a message that is not multipart, or when
			// SerializeContentOnUpdate is set; a loaded multipart message otherwise keeps its
			// cached content as is.
			if (FNew || !FMessage.SignedData.IsMultipart || FSerializeContentOnUpdate)
			{
				FMessage.SignedData.PreserveCachedContent = false;
				FMessage.SignedData.ClearContentParts();
				// A detached message is left with the cleared, empty parts list.
				if (!Detached)
				{
					int tmp1 = Content.GetSourceCount() - 1;
					i = 0;
					if (i <= tmp1)
					{
						do {
							newIndex = FMessage.SignedData.AddContentPart();
							// Each content source is cloned into its own part, so the part count
							// equals Content.GetSourceCount().
							Content.GetSource(i).Clone(FMessage.SignedData.get_ContentParts(newIndex));
						i++;
						} while (i != tmp1+1);
					}
				}
			}
			else
				FMessage.SignedData.PreserveCachedContent = true;
		}

		protected internal override void Reset()
		{
			// The null check lets Reset run when the list is absent, as it is after Destroy
			// releases it.
			if (FSignatures != null)
				ClearSignatures();

			base.Reset();
			// Puts the underlying message back into a signed-data state with version 0 and the
			// data content type.
			FMessage.ContentType = TSBPKCS7ContentType.ctSignedData;
			FMessage.SignedData.Version = 0;
			FMessage.SignedData.ContentType = (byte[])SBPKCS7.__Global.SB_OID_PKCS7_DATA;
		}

		/// <summary>
		/// Wraps each existing signer in a new signature object and appends it; the list is not
		/// cleared first, so a call on a non-empty list keeps the earlier wrappers alongside the
		/// new ones.
		/// </summary>
		protected internal virtual void SetupSignatureRefs()
		{
			int tmp0 = FMessage.SignedData.SignerCount - 1;
			for (int i = 0; i <= tmp0; i++)
			{
				var signer = FMessage.SignedData[i];
				var Sig = new TElCMSSignature(this, signer);
				FSignatures.Add(Sig);
			}
		}
		
		protected internal bool GetUseImplicitContent()
		{
			return FMessage != null ? FMessage.UseImplicitContent : false;
		}

		protected internal void SetUseImplicitContent(bool Value)
		{
			if(FMessage != null)
				FMessage.UseImplicitContent = Value;
		}

		/// <summary>
		/// Returns null rather than throwing when the message, its signed data or the store is
		/// missing; the extract methods test for that null.
		/// </summary>
		protected internal virtual TElCustomCertStorage GetCertificates()
		{
			TElCustomCertStorage result = null;
			if(FMessage != null && FMessage.SignedData != null && FMessage.SignedData.Certificates != null)
				result = FMessage.SignedData.Certificates;
			return result;
		}

		protected internal virtual TElMemoryCRLStorage GetCRLs()
		{
			TElMemoryCRLStorage result = null;
			if(FMessage != null && FMessage.SignedData != null && FMessage.SignedData.CRLs != null)
				result = FMessage.SignedData.CRLs;
			return result;
		}

		protected internal virtual TElOCSPResponseStorage GetOCSPResponses()
		{
			TElOCSPResponseStorage result = null;
			if(FMessage != null && FMessage.SignedData != null && FMessage.SignedData.OCSPs != null)
				result = FMessage.SignedData.OCSPs;
			return result;
		}

		protected internal int GetSignatureCount()
		{
			return FSignatures.Count;
		}

		protected internal void SetCertStorage(TElCustomCertStorage Value)
		{
			if (FCertStorage != Value)
				FCertStorage = Value;
		}
		
		/// <summary>
		/// Each call frees the stream handed out before and returns a new empty one, so a stream
		/// from an earlier call must not be used after the next call.
		/// </summary>
		protected internal MemoryStream GetTempMemoryStream()
		{
			if (FTempMemoryStream != null)
			{
				object StreamObj = FTempMemoryStream;
				SBUtils.__Global.FreeAndNil(ref StreamObj);
				FTempMemoryStream = (MemoryStream)StreamObj;
			}
			FTempMemoryStream = new MemoryStream();
			return FTempMemoryStream;
		}

		/// <summary>
		/// Re-points every signature wrapper, by position, at the matching signer of NewMsg, then
		/// frees the old message. The content type and version are captured from the current
		/// message before FMessage is replaced.
		/// </summary>
		protected internal void SwitchBaseMessage(TElPKCS7Message NewMsg)
		{
			if (NewMsg.ContentType != TSBPKCS7ContentType.ctSignedData)
			{
				throw new EElCMSError(9251, "No signed data found");
			}
			// Because wrappers are matched by index, a differing signer count is rejected before
			// anything changes.
			if (NewMsg.SignedData.SignerCount != SignatureCount)
			{
				throw new EElCMSError(9289, "Bad template");
			}
			TElPKCS7Message Msg = FMessage;
			int tmp0 = SignatureCount - 1;
			int i = 0;
			if (i <= tmp0)
			{
				do {
					this[i].UpdateOwner(this, NewMsg.SignedData[i]);
				i++;
				} while (i != tmp0+1);
			}
			FContentType = SBUtils.__Global.CloneArray(FMessage.SignedData.ContentType);
			FContentVersion = FMessage.SignedData.Version;
			FMessage = NewMsg;
			object MsgObj = Msg;
			// The old message is freed only after every wrapper points into NewMsg.
			SBUtils.__Global.FreeAndNil(ref MsgObj);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TElCMSSignature GetSignature(int Index)
		{
			// An out-of-range Index throws from the ArrayList.
			return FSignatures[Index] as TElCMSSignature;
		}

		public TElSignedCMSMessage() : base()
		{
			FSignatures = new ArrayList();
			FDetached = false;
			FContentType = (byte[])SBPKCS7.__Global.SB_OID_PKCS7_DATA;
			FContentVersion = 0;
			FContentHash = new TElCMSContentHash();
			FSerializeContentOnUpdate = false;
			FTempMemoryStream = null;
		}

		/// <summary>
		/// Signatures are freed before the list that holds them; the cert storage reference is
		/// dropped without being freed.
		/// </summary>
		public override void Destroy()
		{
			ClearSignatures();
			object FieldObj = FSignatures;
			SBUtils.__Global.FreeAndNil(ref FieldObj);
			FSignatures = (ArrayList)FieldObj;
			FieldObj = FContentHash;
			SBUtils.__Global.FreeAndNil(ref FieldObj);
			FContentHash = (TElCMSContentHash)FieldObj;
			SBUtils.__Global.ReleaseArray(ref FContentType);
			this.FCertStorage = null;
			base.Destroy();
		}

		public int AddSignature()
		{
			// The new wrapper has no PKCS#7 signer behind it; BeforeSave adds one for it on save.
			// The returned value is its index.
			var Sig = new TElCMSSignature(this);
			return FSignatures.Add(Sig);
		}

		public void RemoveSignature(int Index)
		{
			(FSignatures[Index] as TElCMSSignature).Free();
			FSignatures.RemoveAt(Index);
		}

		public void ClearSignatures()
		{
			int tmp0 = FSignatures.Count - 1;
			int i = 0;
			if (i <= tmp0)
			{
				do {
					(FSignatures[i] as TElCMSSignature).Free();
				i++;
				} while (i != tmp0+1);
			}
			FSignatures.Clear();
		}

		
		/// <summary>
		/// Copies the message-level certificates, then walks every signature tree. Storage is
		/// passed on without a null check, so it must not be null.
		/// </summary>
		public void ExtractAllCertificates(TElCustomCertStorage Storage)
		{
			if (Certificates != null)
				Certificates.ExportTo(Storage);
			int tmp0 = SignatureCount - 1;
			int i = 0;
			if (i <= tmp0)
			{
				do {
					RecursiveExtractCertificates(this[i], Storage);
				i++;
				} while (i != tmp0+1);
			}
		}
		
		/// <summary>
		/// A null target skips that kind of element, so a caller can ask for certificates, CRLs or
		/// OCSP responses alone.
		/// </summary>
		public void ExtractAllValidationElements(TElCustomCertStorage Storage, TElMemoryCRLStorage Crls, ArrayList Ocsps)
		{
			if (Storage != null && Certificates != null)
				Certificates.ExportTo(Storage);
			if (Crls != null && CRLs != null)
				CRLs.ExportTo(Crls);
			if (Ocsps != null && OCSPResponses != null)
			{
				int tmp0 = OCSPResponses.Count - 1;
				int i = 0;
				if (i <= tmp0)
				{
					do {
						Ocsps.Add(OCSPResponses[i]);
					i++;
					} while (i != tmp0+1);
				}
			}
			int tmp1 = SignatureCount - 1;
			int j = 0;
			if (j <= tmp1)
			{
				do {
					RecursiveExtractValidationElements(this[j], Storage, Crls, Ocsps);
				j++;
				} while (j != tmp1+1);
			}
		}
		
		public byte[] ContentType
		{
			get { return FContentType; }
			set { FContentType = value; }
		}

		public int ContentVersion
		{
			get { return FContentVersion; }
			set { FContentVersion = value; }
		}

		public TElCustomCertStorage Certificates
		{
			get { return GetCertificates(); }
		}

		public TElMemoryCRLStorage CRLs
		{
			get { return GetCRLs(); }
		}

		public TElOCSPResponseStorage OCSPResponses
		{
			get { return GetOCSPResponses(); }
		}

		
		[System.Runtime.CompilerServices.IndexerName("Signatures")]
		public TElCMSSignature this[int Index]
		{
			get { return GetSignature(Index); }
		}

		public int SignatureCount
		{
			get { return GetSignatureCount(); }
		}

		public bool UseImplicitContent 
		{
			get { return GetUseImplicitContent(); }
			set { SetUseImplicitContent(value); }
		}

		public bool SerializeContentOnUpdate
		{
			get { return FSerializeContentOnUpdate; }
			set { FSerializeContentOnUpdate = value; }
		}

		public TElCustomCertStorage CertStorage
		{ 
			get { return FCertStorage ; }
			set { SetCertStorage(value); }
		}

		/// <summary>
		/// Depth-first walk: the signature's own certificate values, each countersignature
		/// recursively, then certificates in signature, validation and content timestamps, and
		/// finally certificates carried inside its OCSP responses. The recursion stops at
		/// signatures with no countersignatures or timestamps.
		/// </summary>
		private void RecursiveExtractCertificates(TElCMSSignature Sig, TElCustomCertStorage Storage)
		{
			Sig.CertificateValues.ExportTo(Storage);
			int tmp0 = Sig.CountersignatureCount - 1;
			int i = 0;
			if (i <= tmp0)
			{
				do {
					RecursiveExtractCertificates(Sig[i], Storage);
				i++;
				} while (i != tmp0+1);
			}
			int tmp1 = Sig.TimestampCount - 1;
			i = 0;
			if (i <= tmp1)
			{
				do {
					ExtractTstCertificates(Sig.get_Timestamps(i), Storage);
				i++;
				} while (i != tmp1+1);
			}
			int tmp2 = Sig.ValidationTimestampCount - 1;
			i = 0;
			if (i <= tmp2)
			{
				do {
					ExtractTstCertificates(Sig.get_ValidationTimestamps(i), Storage);
				i++;
				} while (i != tmp2+1);
			}
			int tmp3 = Sig.ContentTimestampCount - 1;
			i = 0;
			if (i <= tmp3)
			{
				do {
					ExtractTstCertificates(Sig.get_ContentTimestamps(i), Storage);
				i++;
				} while (i != tmp3+1);
			}
			int tmp4 = Sig.RevocationValues.OCSPResponseCount - 1;
			i = 0;
			if (i <= tmp4)
			{
				do {
					Sig.RevocationValues.get_OCSPResponses(i).Certificates.ExportTo(Storage);
				i++;
				} while (i != tmp4+1);
			}
		}

		/// <summary>
		/// A timestamp carries its own signatures, which are walked through
		/// RecursiveExtractCertificates, so the two methods recurse into each other.
		/// </summary>
		private void ExtractTstCertificates(TElCMSTimestamp Tsp, TElCustomCertStorage Storage)
		{
			Tsp.FCertificates.ExportTo(Storage);
			int tmp0 = Tsp.SignatureCount - 1;
			int i = 0;
			if (i <= tmp0)
			{
				do {
					RecursiveExtractCertificates(Tsp[i], Storage);
				i++;
				} while (i != tmp0+1);
			}
		}

		/// <summary>
		/// Walks countersignatures, signature timestamps and validation timestamps as
		/// RecursiveExtractCertificates does; CRLs and OCSP responses are collected only when the
		/// signature's revocation values are marked as included.
		/// </summary>
		private void RecursiveExtractValidationElements(TElCMSSignature Sig, TElCustomCertStorage Storage, TElMemoryCRLStorage Crls, ArrayList Ocsps)
		{
			if (Storage != null)
				Sig.CertificateValues.ExportTo(Storage);
			int tmp0 = Sig.CountersignatureCount - 1;
			int i = 0;
			if (i <= tmp0)
			{
				do {
					RecursiveExtractValidationElements(Sig[i], Storage, Crls, Ocsps);
				i++;
				} while (i != tmp0+1);
			}
			int tmp1 = Sig.TimestampCount - 1;
			i = 0;
			if (i <= tmp1)
			{
				do {
					ExtractTstValidationElements(Sig.get_Timestamps(i), Storage, Crls, Ocsps);
				i++;
				} while (i != tmp1+1);
			}
			int tmp2 = Sig.ValidationTimestampCount - 1;
			i = 0;
			if (i <= tmp2)
			{
				do {
					ExtractTstValidationElements(Sig.get_ValidationTimestamps(i), Storage, Crls, Ocsps);
				i++;
				} while (i != tmp2+1);
			}
			if (Sig.RevocationValues.Included)
			{
				if (Crls != null)
				{
					int tmp3 = Sig.RevocationValues.CRLCount - 1;
					i = 0;
					if (i <= tmp3)
					{
						do {
							Crls.Add(Sig.RevocationValues[i]);
						i++;
						} while (i != tmp3+1);
					}
				}
				if (Ocsps != null)
				{
					int tmp4 = Sig.RevocationValues.OCSPResponseCount - 1;
					i = 0;
					if (i <= tmp4)
					{
						do {
							Ocsps.Add(Sig.RevocationValues.get_OCSPResponses(i));
						i++;
						} while (i != tmp4+1);
					}
				}
			}
		}

		/// <summary>
		/// Takes the timestamp's own certificates, CRLs and OCSP responses, then recurses into the
		/// timestamp's signatures.
		/// </summary>
		private void ExtractTstValidationElements(TElCMSTimestamp Tsp, TElCustomCertStorage Storage, TElMemoryCRLStorage Crls, ArrayList Ocsps)
		{
			if (Storage != null)
				Tsp.FCertificates.ExportTo(Storage);
			if (Crls != null)
				Tsp.FCRLs.ExportTo(Crls);
			if (Ocsps != null)
			{
				int tmp0 = Tsp.FOCSPResponses.Count - 1;
				int i = 0;
				if (i <= tmp0)
				{
					do {
						Ocsps.Add(Tsp.FOCSPResponses[i]);
					i++;
					} while (i != tmp0+1);
				}
			}
			int tmp1 = Tsp.SignatureCount - 1;
			int j = 0;
			if (j <= tmp1)
			{
				do {
					RecursiveExtractValidationElements(Tsp[j], Storage, Crls, Ocsps);
				j++;
				} while (j != tmp1+1);
			}
		}
		
	}
	
	/// <summary>
	/// Maps hash algorithm ids to hash values with two parallel arrays of equal length: index i of
	/// FHashAlgorithms pairs with index i of FHashValues.
	/// </summary>
	[ComVisible(true)]
	public class TElCMSContentHash : TSBDisposableBase
	{
		private int[] FHashAlgorithms;

		private byte[][] FHashValues;

		public TElCMSContentHash() : base()
		{
			Clear();
		}

		public override void Destroy()
		{
			FHashAlgorithms = null;
			int tmp0 = FHashValues != null ? FHashValues.Length : 0;
			for (int i = 0; i <= tmp0 - 1; i++)
				FHashValues[i] = null;
			FHashValues = null;
			base.Destroy();
		}

		public void Clear()
		{
			SBUtils.__Global.SetLength(ref FHashAlgorithms, 0);
			SBUtils.__Global.SetLength(ref FHashValues, 0);
		}

		public byte[] GetHash(int Alg)
		{
			// A missing algorithm yields an empty array rather than null; a found one returns the
			// stored array itself, not a copy.
			byte[] result = SBUtils.__Global.EmptyArray();
			int tmp0 = FHashAlgorithms != null ? FHashAlgorithms.Length : 0;
			int i = 0;
			if (i <= tmp0 - 1)
			{
				do {
					if (FHashAlgorithms[i] == Alg)
					{
						result = FHashValues[i];
						break;
					}
				i++;
				} while (i != tmp0);
			}
			return result;
		}

		/// <summary>
		/// An algorithm already present has its value replaced; a new one grows both arrays by one
		/// and is appended. Example: with entries for two algorithms, adding a third grows the
		/// length from 2 to 3 and stores it at index 2. The value is cloned, so later changes to
		/// the caller's array don't reach the table.
		/// </summary>
		public void SetHash(int Alg, byte[] Value)
		{
			int tmp0 = FHashAlgorithms != null ? FHashAlgorithms.Length : 0;
			int i = 0;
			if (i <= tmp0 - 1)
			{
				do {
					if (FHashAlgorithms[i] == Alg)
					{
						FHashValues[i] = SBUtils.__Global.CloneArray(Value);
						return;
					}
				i++;
				} while (i != tmp0);
			}
			int OldLen = FHashAlgorithms != null ? FHashAlgorithms.Length : 0;
			SBUtils.__Global.SetLength(ref FHashAlgorithms, OldLen + 1);
			SBUtils.__Global.SetLength(ref FHashValues, OldLen + 1);
			FHashAlgorithms[OldLen] = Alg;
			FHashValues[OldLen] = SBUtils.__Global.CloneArray(Value);
		}
	}
}
