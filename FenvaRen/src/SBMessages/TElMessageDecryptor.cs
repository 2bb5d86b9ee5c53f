/*
 * Decrypts PKCS#7 messages into a byte array or a stream. EnvelopedData and AuthEnvelopedData are
 * opened with a recipient certificate that has a private key in CertStorage; EncryptedData is
 * opened with a key the caller supplies. Each public Decrypt resets the per-message state and
 * parses the message. For enveloped messages it then copies the recipient IDs (raising OnCertIDs),
 * originator certificates, CRLs and attributes into fields that stay readable after the call. Next
 * it walks CertStorage with FindRecipientCertificate, trying DecryptKey and then
 * ImportEncryptedSymmetricKey on each match, and hands the recovered key to DecryptContent.
 * Results are integer codes, with 0 meaning success.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using SBUtils;
using SBPKCS7;
using SBCustomCertStorage;
using SBX509;
using SBConstants;
using SBPKCS7Utils;
using SBRandom;
using SBASN1;
using SBASN1Tree;
using System.Collections;
using System.IO;				

namespace SBMessages
{
	[SBTypes.PopulateAsyncMethods(true)]
	[ComVisible(true)]
	[ToolboxItem(true)]
	public partial class TElMessageDecryptor : TElMessageProcessor
	{
		/// <summary>
		/// Raised by ExtractRecipientIDs once FCertIDs holds every recipient of the current
		/// message, and before any certificate is looked up.
		/// </summary>
		private TSBCertIDsEvent FOnCertIDs;
		private SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		/// <summary>
		/// Exposed read-only through Algorithm; this class only gives it its starting value.
		/// </summary>
		private int FAlgorithm = 0xFFFF;
		private int FBitsInKey;
		/// <summary>
		/// Index into FCertStorage of the certificate that opened the last message; each Decrypt
		/// sets it to -1 at the start and assigns it only on success.
		/// </summary>
		private int FUsedCertificate;
		/// <summary>
		/// Owns its TElPKCS7Issuer items: ClearCertIDs frees each one before the list is cleared or
		/// refilled.
		/// </summary>
		private System.Collections.ArrayList FCertIDs = new System.Collections.ArrayList();
		/// <summary>
		/// Bit 0 makes the certificate-based array Decrypt parse input that has no outer
		/// ContentInfo, as EnvelopedData.
		/// </summary>
		private short FDecryptionOptions = 0;
		private SBCustomCertStorage.TElMemoryCertStorage FOriginatorCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
		private SBCRLStorage.TElMemoryCRLStorage FOriginatorCRLs = new SBCRLStorage.TElMemoryCRLStorage();
		private SBPKCS7Utils.TElPKCS7Attributes FAuthAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
		private SBPKCS7Utils.TElPKCS7Attributes FUnprotectedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
		
		/// <summary>
		/// The table index is the last byte of Id when Id has more than one byte, the only byte
		/// when it has exactly one, and 0 when Id is null or empty; for a 3-byte Id, entry Id[2] is
		/// returned.
		/// </summary>
		protected uint GetRC2KeyLengthByIdentifier(byte[] Id)
		{
			return Id != null && Id.Length > 1 ? __Global.RC2Identifiers2KeyLength[Id[Id.Length - 1]] : Id != null && Id.Length == 1 ? __Global.RC2Identifiers2KeyLength[Id[0]] : __Global.RC2Identifiers2KeyLength[0];
		}
		
		/// <summary>
		/// Frees every stored issuer before emptying the list, so refilling it never leaks the
		/// previous message's IDs.
		/// </summary>
		protected void ClearCertIDs()
		{
			int I;
			for (I = 0; I <= FCertIDs.Count - 1; I++)
			{
				(FCertIDs[I] as TElPKCS7Issuer).Free();
			}
			FCertIDs.Clear();
		}
		
		/// <summary>
		/// Outer loop over recipients, inner loop over storage from CertIndex up; the first
		/// certificate that has a private key and matches a recipient's issuer wins, and CertIndex
		/// is set to its index. Decrypt raises CertIndex past a certificate whose key fails, so the
		/// next call resumes after it. Example: with three certificates where only index 1 matches,
		/// a call from 0 returns index 1; after a failure the search starts at 2 and returns null.
		/// </summary>
		protected SBX509.TElX509Certificate FindRecipientCertificate(SBPKCS7.TElPKCS7Message Msg, ref SBPKCS7.TElPKCS7Recipient Recipient, ref int CertIndex)
		{
			SBX509.TElX509Certificate result = null;
			// Only one of the two blocks can run, because ContentType takes one value; any other
			// content type returns null.
			if (Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData)
			{
				for (int I = 0; I <= (Msg.EnvelopedData.RecipientCount - 1); I++)
				{
					for (int J = CertIndex; J <= (FCertStorage.Count - 1); J++)
					{
						if (FCertStorage[J].PrivateKeyExists && __Global.CertCorrespondsToIssuer(FCertStorage[J], Msg.EnvelopedData[I].Issuer))
						{
							result = FCertStorage[J];
							Recipient = Msg.EnvelopedData[I];
							CertIndex = J;
							return result;
						}
					}
				}
			}
			if (Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData)
			{
				for (int I = 0; I <= (Msg.AuthEnvelopedData.RecipientCount - 1); I++)
				{
					for (int J = CertIndex; J <= (FCertStorage.Count - 1); J++)
					{
						if (FCertStorage[J].PrivateKeyExists && __Global.CertCorrespondsToIssuer(FCertStorage[J], Msg.AuthEnvelopedData[I].Issuer))
						{
							result = FCertStorage[J];
							Recipient = Msg.AuthEnvelopedData[I];
							CertIndex = J;
							return result;
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Rebuilds FCertIDs from the recipients of Msg. The issuer name OIDs and values are cloned
		/// rather than referenced from Msg, which every Decrypt frees before returning.
		/// </summary>
		protected void ExtractRecipientIDs(SBPKCS7.TElPKCS7Message Msg)
		{
			ClearCertIDs();
			if (Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData)
			{
				for (int I = 0; I <= (Msg.EnvelopedData.RecipientCount - 1); I++)
				{
					TElPKCS7Issuer Issuer = new TElPKCS7FakedIssuer();
					Issuer.SerialNumber = Msg.EnvelopedData[I].Issuer.SerialNumber;
					// The name's Count is set first so the indexed setters in the loop below have
					// slots to write to.
					Issuer.Issuer.Count = Msg.EnvelopedData[I].Issuer.Issuer.Count;
					for (int J = 0; J <= (Msg.EnvelopedData[I].Issuer.Issuer.Count - 1); J++)
					{
						Issuer.Issuer.set_OIDs((J), SBUtils.__Global.CloneArray(Msg.EnvelopedData[I].Issuer.Issuer.get_OIDs(J)));
						Issuer.Issuer[J] = SBUtils.__Global.CloneArray(
							Msg.EnvelopedData[I].Issuer.Issuer[J]);
						Issuer.Issuer.set_Tags((J), Msg.EnvelopedData[I].Issuer.Issuer.get_Tags(J));
						Issuer.Issuer.set_Groups((J), Msg.EnvelopedData[I].Issuer.Issuer.get_Groups(J));
					}
					FCertIDs.Add(Issuer);
				}
			}
			if (Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData)
			{
				for (int I = 0; I <= (Msg.AuthEnvelopedData.RecipientCount - 1); I++)
				{
					TElPKCS7Issuer Issuer = new TElPKCS7FakedIssuer();
					Issuer.SerialNumber = Msg.AuthEnvelopedData[I].Issuer.SerialNumber;
					Issuer.Issuer.Count = Msg.AuthEnvelopedData[I].Issuer.Issuer.Count;
					for (int J = 0; J <= (Msg.AuthEnvelopedData[I].Issuer.Issuer.Count - 1); J++)
					{
						Issuer.Issuer.set_OIDs((J), SBUtils.__Global.CloneArray(Msg.AuthEnvelopedData[I].Issuer.Issuer.get_OIDs(J)));
						Issuer.Issuer[J] = SBUtils.__Global.CloneArray(
							Msg.AuthEnvelopedData[I].Issuer.Issuer[J]);
						Issuer.Issuer.set_Tags((J), Msg.AuthEnvelopedData[I].Issuer.Issuer.get_Tags(J));
						Issuer.Issuer.set_Groups((J), Msg.AuthEnvelopedData[I].Issuer.Issuer.get_Groups(J));
					}
					FCertIDs.Add(Issuer);
				}
			}
			// This fires before Decrypt checks FCertStorage for null, so a handler runs even when
			// no storage has been assigned yet.
			if (FOnCertIDs != null)
			{
				FOnCertIDs(this, FCertIDs);
			}
		}
		
		/// <summary>
		/// Appends to the originator stores and attribute lists; Decrypt empties them beforehand,
		/// so they hold only the current message's data. EnvelopedData fills only
		/// UnprotectedAttributes, while AuthEnvelopedData fills both attribute lists.
		/// </summary>
		protected void ExtractOtherInfo(SBPKCS7.TElPKCS7Message Msg)
		{
			if (Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData)
			{
				for (int I = 0; I <= (Msg.EnvelopedData.OriginatorCertificates.Count - 1); I++)
					FOriginatorCertificates.Add(Msg.EnvelopedData.OriginatorCertificates[I], true);
				for (int I = 0; I <= (Msg.EnvelopedData.OriginatorCRLs.Count - 1); I++)
					FOriginatorCRLs.Add(Msg.EnvelopedData.OriginatorCRLs[I]);
				Msg.EnvelopedData.UnprotectedAttributes.Copy(FUnprotectedAttributes);
			}
			if (Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData)
			{
				for (int I = 0; I <= (Msg.AuthEnvelopedData.OriginatorCertificates.Count - 1); I++)
					FOriginatorCertificates.Add(Msg.AuthEnvelopedData.OriginatorCertificates[I], true);
				for (int I = 0; I <= (Msg.AuthEnvelopedData.OriginatorCRLs.Count - 1); I++)
					FOriginatorCRLs.Add(Msg.AuthEnvelopedData.OriginatorCRLs[I]);
				Msg.AuthEnvelopedData.AuthenticatedAttributes.Copy(FAuthAttributes);
				Msg.AuthEnvelopedData.UnauthenticatedAttributes.Copy(FUnprotectedAttributes);
			}
		}
		
		/// <summary>
		/// Resets Cancel to false and then forwards the progress values to FOnProgress with this
		/// object as sender; with no handler set, the call never cancels.
		/// </summary>
		protected void DecryptProgressFunc(object Sender, long Total, long Current, ref bool Cancel)
		{
			Cancel = false;
			if (FOnProgress != null)
			{
				FOnProgress(this, Total, Current, ref Cancel);
			}
		}
		
		/// <summary>
		/// Accepts only algorithm parameters that parse as exactly one constructed element holding
		/// an OCTET STRING followed by an OBJECT IDENTIFIER. The first becomes IV and the second
		/// ParamSet. On any other shape it returns false and leaves both refs untouched.
		/// </summary>
		protected bool ExtractGOSTKeyParameters(SBPKCS7.TElPKCS7EncryptedContent Content, ref byte[] ParamSet, ref byte[] IV)
		{
			bool result = false;
			SBASN1Tree.TElASN1ConstrainedTag Params = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Params.LoadFromBuffer(Content.ContentEncryptionAlgorithmParams))
					return result;
				if (Params.Count != 1)
					return result;
				if (!Params.GetField(0).IsConstrained)
					return result;
				SBASN1Tree.TElASN1ConstrainedTag CP = (SBASN1Tree.TElASN1ConstrainedTag)Params.GetField(0);
				if (CP.Count != 2 || !CP.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_OCTETSTRING, false) || !CP.GetField(1).CheckType(SBASN1.__Global.SB_ASN1_OBJECT, false))
					return result;
				IV = ((SBASN1Tree.TElASN1SimpleTag)CP.GetField(0)).Content;
				ParamSet = ((SBASN1Tree.TElASN1SimpleTag)CP.GetField(1)).Content;
				result = true;
			}
			finally
			{
				// Params is freed on every path, including the early returns inside the try block.
				object _obj = Params;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Params = (SBASN1Tree.TElASN1ConstrainedTag)_obj;
			}
			return result;
		}
		
		/// <summary>
		/// Checks the nonce and MAC layout of an authenticated-encryption content and returns the
		/// nonce. The shape of the parameters depends on Algorithm; returns false as soon as either
		/// the parameters or Mac fail to fit.
		/// </summary>
		protected bool ExtractAEADKeyParameters(SBPKCS7.TElPKCS7EncryptedContent Content, int Algorithm, byte[] Mac, ref byte[] Nonce)
		{
			bool result = false;
			SBASN1Tree.TElASN1ConstrainedTag Params = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Params.LoadFromBuffer(Content.ContentEncryptionAlgorithmParams))
					return result;
				// For this algorithm the parameters are a single OCTET STRING. Nonce is assigned
				// before the MAC check, so it can be set even when the method returns false
				// because Mac is missing or not exactly 16 bytes long.
				if (Algorithm == 29953)
				{
					if (Params.Count != 1)
						return result;
					if (!Params.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_OCTETSTRING, false))
						return result;
					SBASN1Tree.TElASN1SimpleTag TopTag = (SBASN1Tree.TElASN1SimpleTag)Params.GetField(0);
					Nonce = TopTag.Content;
					if (Mac == null || Mac.Length != 16)
						return result;
				}
				else
				{
					// Otherwise the parameters are a SEQUENCE of an OCTET STRING nonce and an
					// INTEGER MAC length.
					if (Params.Count != 1)
						return result;
					if (!Params.GetField(0).IsConstrained)
						return result;
					SBASN1Tree.TElASN1ConstrainedTag TopTag = (SBASN1Tree.TElASN1ConstrainedTag)Params.GetField(0);
					if (TopTag.Count != 2 || !TopTag.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_OCTETSTRING, false) || !TopTag.GetField(1).CheckType(SBASN1.__Global.SB_ASN1_INTEGER, false))
						return result;
					Nonce = ((SBASN1Tree.TElASN1SimpleTag)TopTag.GetField(0)).Content;
					byte[] MacLenBytes = ((SBASN1Tree.TElASN1SimpleTag)TopTag.GetField(1)).Content;
					// The length INTEGER must fit in one content byte and equal Mac.Length, which
					// must lie in 12..16. A 12-byte Mac with integer content 12 passes; an 8-byte
					// Mac fails even when the integer also says 8.
					if (MacLenBytes == null || MacLenBytes.Length != 1)
						return result;
					byte MacLen = MacLenBytes[0];
					if (MacLen != (Mac != null ? Mac.Length : 0))
						return result;
					if (Mac == null || Mac.Length < 12 || Mac.Length > 16)
						return result;
				}
				result = true;
			}
			finally
			{
				object _obj = Params;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Params = (SBASN1Tree.TElASN1ConstrainedTag)_obj;
			}
			return result;
		}
		
		protected void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FCertStorage = Value;
		}
		
		protected int GetCertIDCount()
		{
			return FCertIDs.Count;
		}
		
		protected int GetUsedCertificate()
		{
			return FUsedCertificate;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SBPKCS7Utils.TElPKCS7Issuer GetCertIDs(int Index)
		{
			// Returns null for an index outside 0..CertIDCount-1 instead of throwing.
			return Index >= 0 && Index < FCertIDs.Count ? (FCertIDs[Index] as SBPKCS7Utils.TElPKCS7Issuer) : null;
		}
		
		public TElMessageDecryptor(System.ComponentModel.Component AOwner) : base()
		{
			FDisposed = false;
			FErrorInfo = "";
		}
		
		public TElMessageDecryptor() : this((System.ComponentModel.Component)null)
		{
		}
		
		/// <summary>
		/// Frees the owned lists and stores. FCertStorage is only dropped, not freed, since it is
		/// assigned from outside through CertStorage.
		/// </summary>
		public override void Destroy()
		{
			ClearCertIDs();
			object _obj = FCertIDs;
			SBUtils.__Global.FreeAndNil(ref _obj);
			FCertIDs = (System.Collections.ArrayList)_obj;
			_obj = FOriginatorCertificates;
			SBUtils.__Global.FreeAndNil(ref _obj);
			FOriginatorCertificates = (SBCustomCertStorage.TElMemoryCertStorage)_obj;
			_obj = FOriginatorCRLs;
			SBUtils.__Global.FreeAndNil(ref _obj);
			FOriginatorCRLs = (SBCRLStorage.TElMemoryCRLStorage)_obj;
			_obj = FAuthAttributes;
			SBUtils.__Global.FreeAndNil(ref _obj);
			FAuthAttributes = (SBPKCS7Utils.TElPKCS7Attributes)_obj;
			_obj = FUnprotectedAttributes;
			SBUtils.__Global.FreeAndNil(ref _obj);
			FUnprotectedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)_obj;
			FCertStorage = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Certificate-based decryption of EnvelopedData or AuthEnvelopedData into OutBuffer.
		/// OutSize is both the room the caller has and the size written. When the room is too
		/// small, OutSize is set to the size needed and 8196 is returned, so the caller can grow
		/// the buffer and call again. Returns 0 on success.
		/// </summary>
		public int Decrypt(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			byte[] KEK = null;
			SBUtils.__Global.CheckLicenseKey(4);if (SBUtils.__Global.GetTimeLen() != 1) {__Global.TickCounter();}SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			SBPKCS7.TElPKCS7Message Msg = new SBPKCS7.TElPKCS7Message();
			FUsedCertificate = -1;
			int CertIndex = -1;
			FErrorInfo = "";
			FOriginatorCertificates.Clear();
			FOriginatorCRLs.Clear();
			FAuthAttributes.Count = 0;
			FUnprotectedAttributes.Count = 0;
			SBPKCS7.TElPKCS7Recipient Recipient = null;
			SBSymmetricCrypto.TElSymmetricKeyMaterial DecryptionKeyMaterial = null;
			// Bit 0 of DecryptionOptions must be set on Msg before LoadFromBuffer, because it
			// changes how the buffer is parsed.
			if ((1 & (int)DecryptionOptions) == 1)
			{
				Msg.NoOuterContentInfo = true;
				Msg.ContentType = SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData;
			}
			int Result = Msg.LoadFromBuffer(InBuffer);
			if (Result != 0)
			{
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				// A load failure with code 7715 is reported as 8231; every other load failure
				// becomes 8198.
				if (Result == 7715)
					Result = 8231;
				else
					Result = 8198;
				return Result;
			}
			if ((Msg.ContentType != SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData) && (Msg.ContentType != SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData))
			{
				Result = 8193;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			byte[] AuthenticatedAttributes = SBUtils.__Global.EmptyArray();
			SBPKCS7.TElPKCS7EncryptedContent ec;
			byte[] Mac;
			// Only AuthEnvelopedData carries a MAC and authenticated attributes. For EnvelopedData
			// both stay empty arrays, so DecryptContent gets no extra data to check.
			if (Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData)
			{
				ec = Msg.AuthEnvelopedData.AuthEncryptedContent;
				Mac = Msg.AuthEnvelopedData.Mac;
				if (Msg.AuthEnvelopedData.AuthenticatedAttributes.Count > 0)
					AuthenticatedAttributes = Msg.AuthEnvelopedData.AuthenticatedAttributesPlain;
			}
			else
			{
				ec = Msg.EnvelopedData.EncryptedContent;
				Mac = SBUtils.__Global.EmptyArray();
			}
			// The first room check uses the whole input length. A second check inside the loop
			// uses the length of the encrypted content.
			if (OutSize < (InBuffer != null ? InBuffer.Length : 0))
			{
				OutSize = InBuffer != null ? InBuffer.Length : 0;
				Result = 8196;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			// Recipient IDs and originator data are extracted before the storage check, so they
			// stay available even when the call fails with 8194.
			ExtractRecipientIDs(Msg);
			ExtractOtherInfo(Msg);
            if (FCertStorage == null) {
                Result = 8194;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			CertIndex = 0;
			bool Decrypted = false;
			// DecryptKey is tried first and yields KEK; if it fails, ImportEncryptedSymmetricKey
			// yields key material instead. If both fail, the search moves one certificate on.
			// Example: two matching certificates that both fail end with CertIndex 2 = Count and
			// return 8195. If only certificate 0 matches and fails, the next search finds nothing
			// and returns 8194.
			for (;;)
			{
				SBX509.TElX509Certificate Cert = FindRecipientCertificate(Msg, ref Recipient, ref CertIndex);
				if (Cert == null)
				{
					Result = 8194;
					object _obj = Msg;
					SBUtils.__Global.FreeAndNil(ref _obj);
					Msg = (SBPKCS7.TElPKCS7Message)_obj;
					return Result;
				}
				if (OutSize < (ec.EncryptedContent != null ? ec.EncryptedContent.Length : 0))
				{
					OutSize = ec.EncryptedContent != null ? ec.EncryptedContent.Length : 0;
					Result = 8196;
					object _obj = Msg;
					SBUtils.__Global.FreeAndNil(ref _obj);
					Msg = (SBPKCS7.TElPKCS7Message)_obj;
					return Result;
				}
				if (!DecryptKey(Cert, Recipient, ref KEK))
				{
					bool imported = ImportEncryptedSymmetricKey(Cert, Recipient, ec, ref DecryptionKeyMaterial);
					if (!imported)
						CertIndex += 1;
					else
						Decrypted = true;
				}
				else
					Decrypted = true;
				if (Decrypted || CertIndex >= FCertStorage.Count)
					break;
			}
			if (!Decrypted)
			{
				Result = 8195;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			bool decrResult = DecryptContent(ec, AuthenticatedAttributes, KEK, DecryptionKeyMaterial, Mac, ref OutBuffer, ref OutSize, null);
			// The key material is freed whether or not content decryption succeeded.
			if (DecryptionKeyMaterial != null)
			{
				object _obj = DecryptionKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref _obj);
				DecryptionKeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)_obj;
			}
			if (!decrResult)
			{
				Result = 8197;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			
			{
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
			}
			
			// CertIndex still points at the certificate whose key worked, because the loop stops
			// without advancing it.
			FUsedCertificate = CertIndex;
			Result = 0;
			return Result;
		}
		
		/// <summary>
		/// Runs the array overload on a copy of InBuffer[InStartIndex..InStartIndex+InSize) and a
		/// temporary buffer of OutSize bytes. The result is copied to OutBuffer at OutStartIndex
		/// only on success. OutSize passes through by ref, so a required size reported with 8196
		/// reaches the caller.
		/// </summary>
		public int Decrypt(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			byte[] tmp = null;
			byte[] buf = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
			try
			{
				SBUtils.__Global.SetLength(ref tmp, OutSize);
				int Result = Decrypt(buf, ref tmp, ref OutSize);
				if (Result == 0)
				{
					SBUtils.__Global.SBMove(tmp, 0, OutBuffer, OutStartIndex, OutSize);
				}
				
				return Result;
			}
			finally
			{
				// Both temporary arrays are released on every path, including exceptions.
				SBUtils.__Global.ReleaseArrays(ref buf, ref tmp);
			}
		}
		
		/// <summary>
		/// Decrypts EncryptedData with a key the caller supplies; no certificate is involved, and
		/// FUsedCertificate stays -1. Return codes follow the certificate overload: 8193 for a
		/// wrong content type, 8196 for too little room and 8197 for a failed decryption.
		/// </summary>
		public int Decrypt(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key)
		{
			byte[] Key1 = null;
			SBUtils.__Global.CheckLicenseKey(7);if (SBUtils.__Global.GetTimeLen() != 1) {__Global.TickCounter();}int KeyLength = Key != null ? Key.Length : 0;SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			SBPKCS7.TElPKCS7Message Msg = new SBPKCS7.TElPKCS7Message();
			FUsedCertificate = -1;
			FErrorInfo = "";
			FOriginatorCertificates.Clear();
			FOriginatorCRLs.Clear();
			FAuthAttributes.Count = 0;
			FUnprotectedAttributes.Count = 0;
			int Result = Msg.LoadFromBuffer(InBuffer);
			if (Result != 0)
			{
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				if (Result == 7715)
					Result = 8231;
				else
					Result = 8198;
				return Result;
			}
			if (Msg.ContentType != SBPKCS7.TSBPKCS7ContentType.ctEncryptedData)
			{
				Result = 8193;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			if (OutSize < (InBuffer != null ? InBuffer.Length : 0))
			{
				OutSize = InBuffer != null ? InBuffer.Length : 0;
				Result = 8196;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			// Cleared so CertIDCount reads 0 for this message type, which has no recipients.
			ClearCertIDs();
			// Versions above 2 are rejected as a parse failure (8198), and only inner content of
			// the PKCS#7 data type is accepted (8193 otherwise).
			if (Msg.EncryptedData.Version > 2)
			{
				Result = 8198;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			if (!SBUtils.__Global.CompareContent(Msg.EncryptedData.EncryptedContent.ContentType, SBPKCS7.__Global.SB_OID_PKCS7_DATA))
			{
				Result = 8193;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			// The key is copied into a fresh array of the same length, so DecryptContent works on
			// a copy of the caller's Key.
			SBUtils.__Global.SetLength(ref Key1, KeyLength);
			SBUtils.__Global.SBMove(Key, 0, Key1, 0, Key1 != null ? Key1.Length : 0);
			
			bool decrResult = DecryptContent(Msg.EncryptedData.EncryptedContent, SBUtils.__Global.EmptyArray(), Key1, null, SBUtils.__Global.EmptyArray(), ref OutBuffer, ref OutSize, null);
			if (decrResult)
				Result = 0;
			else
				Result = 8197;
			{
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Offset form of the key-based overload; it handles the slice, the temporary buffer and
		/// OutSize the same way as the certificate-based offset form.
		/// </summary>
		public int Decrypt(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize, byte[] Key)
		{
			byte[] tmp = null;
			byte[] buf = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
			try
			{
				SBUtils.__Global.SetLength(ref tmp, OutSize);
				int Result = Decrypt(buf, ref tmp, ref OutSize, Key);
				if (Result == 0)
				{
					SBUtils.__Global.SBMove(tmp, 0, OutBuffer, OutStartIndex, OutSize);
				}
				
				return Result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref buf, ref tmp);
			}
		}
		
		/// <summary>
		/// Stream form of certificate-based decryption. It follows the array form's steps, but
		/// DecryptContent writes to OutStream. There is no output-room check here, and bit 0 of
		/// DecryptionOptions is not applied. InCount is cast to int before LoadFromStream.
		/// </summary>
		public int Decrypt(Stream InStream, Stream OutStream, long InCount = 0)
		{
			byte[] KEK = null;
			byte[] OutBuffer = null;
			int OutSize = 0;
			SBUtils.__Global.CheckLicenseKey(4);if (SBUtils.__Global.GetTimeLen() != 1) {__Global.TickCounter();}SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			SBPKCS7.TElPKCS7Message Msg = new SBPKCS7.TElPKCS7Message();
			FUsedCertificate = -1;
			int CertIndex = -1;
			SBPKCS7.TElPKCS7Recipient Recipient = null;
			SBSymmetricCrypto.TElSymmetricKeyMaterial DecryptionKeyMaterial = null;
			FErrorInfo = "";
			FOriginatorCertificates.Clear();
			FOriginatorCRLs.Clear();
			FAuthAttributes.Count = 0;
			FUnprotectedAttributes.Count = 0;
			// Every stream load failure is reported as 8198; the 7715 mapping of the array form is
			// not done here.
			int Result = Msg.LoadFromStream(InStream, (int)InCount);
			if (Result != 0)
			{
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				Result = 8198;
				return Result;
			}
			if ((Msg.ContentType != SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData) && (Msg.ContentType != SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData))
			{
				Result = 8193;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			byte[] AuthenticatedAttributes = SBUtils.__Global.EmptyArray();
			SBPKCS7.TElPKCS7EncryptedContent ec;
			byte[] Mac;
			if (Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData)
			{
				ec = Msg.AuthEnvelopedData.AuthEncryptedContent;
				Mac = Msg.AuthEnvelopedData.Mac;
				if (Msg.AuthEnvelopedData.AuthenticatedAttributes.Count > 0)
					AuthenticatedAttributes = Msg.AuthEnvelopedData.AuthenticatedAttributesPlain;
			}
			else
			{
				ec = Msg.EnvelopedData.EncryptedContent;
				Mac = SBUtils.__Global.EmptyArray();
			}
			ExtractRecipientIDs(Msg);
			ExtractOtherInfo(Msg);
            if (FCertStorage == null) {
                Result = 8194;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			CertIndex = 0;
			bool Decrypted = false;
			for (;;)
			{
				SBX509.TElX509Certificate Cert = FindRecipientCertificate(Msg, ref Recipient, ref CertIndex);
				if (Cert == null)
				{
					Result = 8194;
					object _obj = Msg;
					SBUtils.__Global.FreeAndNil(ref _obj);
					Msg = (SBPKCS7.TElPKCS7Message)_obj;
					return Result;
				}
				if (!DecryptKey(Cert, Recipient, ref KEK))
				{
					bool imported = ImportEncryptedSymmetricKey(Cert, Recipient, ec, ref DecryptionKeyMaterial);
					if (!imported)
						CertIndex += 1;
					else
						Decrypted = true;
				}
				else
					Decrypted = true;
				if (Decrypted || CertIndex >= FCertStorage.Count)
					break;
			}
			if (!Decrypted)
			{
				Result = 8195;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			bool decrResult = DecryptContent(ec, AuthenticatedAttributes, KEK, DecryptionKeyMaterial, Mac, ref OutBuffer, ref OutSize, OutStream);
			if (DecryptionKeyMaterial != null)
			{
				object _obj = DecryptionKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref _obj);
				DecryptionKeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)_obj;
			}
			if (!decrResult)
			{
				Result = 8197;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			
			{
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
			}
			
			FUsedCertificate = CertIndex;
			Result = 0;
			return Result;
		}
		
		/// <summary>
		/// Stream form of key-based decryption of EncryptedData. It runs the same version and inner
		/// content type checks as the array form, with DecryptContent writing to OutStream.
		/// </summary>
		public int Decrypt(Stream InStream, Stream OutStream, byte[] Key, long InCount = 0)
		{
			byte[] Key1 = null;
			byte[] OutBuffer = null;
			int OutSize = 0;
			SBUtils.__Global.CheckLicenseKey(3);if (SBUtils.__Global.GetTimeLen() != 1) {__Global.TickCounter();}int KeyLength = Key != null ? Key.Length : 0;SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			SBPKCS7.TElPKCS7Message Msg = new SBPKCS7.TElPKCS7Message();
			FUsedCertificate = -1;
			FErrorInfo = "";
			FOriginatorCertificates.Clear();
			FOriginatorCRLs.Clear();
			FAuthAttributes.Count = 0;
			FUnprotectedAttributes.Count = 0;
			int Result = Msg.LoadFromStream(InStream, (int)InCount);
			if (Result != 0)
			{
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				Result = 8198;
				return Result;
			}
			if (Msg.ContentType != SBPKCS7.TSBPKCS7ContentType.ctEncryptedData)
			{
				Result = 8193;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			ClearCertIDs();
			if (Msg.EncryptedData.Version > 2)
			{
				Result = 8198;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			if (!SBUtils.__Global.CompareContent(Msg.EncryptedData.EncryptedContent.ContentType, SBPKCS7.__Global.SB_OID_PKCS7_DATA))
			{
				Result = 8193;
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
				return Result;
			}
			SBUtils.__Global.SetLength(ref Key1, KeyLength);
			SBUtils.__Global.SBMove(Key, 0, Key1, 0, Key1 != null ? Key1.Length : 0);
			
			bool decrResult = DecryptContent(Msg.EncryptedData.EncryptedContent, SBUtils.__Global.EmptyArray(), Key1, null, SBUtils.__Global.EmptyArray(), ref OutBuffer, ref OutSize, OutStream);
			if (decrResult)
				Result = 0;
			else
				Result = 8197;
			{
				object _obj = Msg;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Msg = (SBPKCS7.TElPKCS7Message)_obj;
			}
			
			return Result;
		}
		
		/// <summary>
		/// True only when the buffer parses without error and its content type is EncryptedData,
		/// the kind the key-based overloads accept.
		/// </summary>
		public static bool IsConventionallyEncrypted(byte[] Buffer)
		{
			SBUtils.__Global.CheckLicenseKey();
			SBPKCS7.TElPKCS7Message Msg = new SBPKCS7.TElPKCS7Message();
			int Result = Msg.LoadFromBuffer(Buffer);
			bool result = Result == 0 && Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctEncryptedData;
			object _obj = Msg;
			SBUtils.__Global.FreeAndNil(ref _obj);
			Msg = (SBPKCS7.TElPKCS7Message)_obj;
			return result;
		}
		
		public int Algorithm
		{
			
			get { return FAlgorithm; }
		}
		
		public int BitsInKey
		{
			
			get { return FBitsInKey; }
		}
		
		/// <summary>
		/// Gives indexed access to the recipient IDs of the last enveloped message; an index out of
		/// range yields null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CertIDs")]
		public SBPKCS7Utils.TElPKCS7Issuer this[int Index]
		{
			get { return GetCertIDs(Index); }
		}
		
		public int CertIDCount
		{
			get { return GetCertIDCount(); }
		}
		
		/// <summary>
		/// Index into CertStorage of the certificate that opened the last message, or -1 if the
		/// last call failed or used a supplied key.
		/// </summary>
		public int UsedCertificate
		{
			get { return GetUsedCertificate(); }
		}
		
		public bool UseOAEP
		{
			
			get { return FUseOAEP; }
		}
		
		/// <summary>
		/// Refilled by each certificate-based Decrypt and emptied by each key-based one; the object
		/// stays owned by this instance.
		/// </summary>
		public SBCustomCertStorage.TElMemoryCertStorage OriginatorCertificates
		{
			
			get { return FOriginatorCertificates; }
		}
		
		public SBCRLStorage.TElMemoryCRLStorage OriginatorCRLs
		{
			
			get { return FOriginatorCRLs; }
		}
		
		public SBPKCS7Utils.TElPKCS7Attributes UnprotectedAttributes
		{
			
			get { return FUnprotectedAttributes; }
		}
		
		public SBPKCS7Utils.TElPKCS7Attributes AuthenticatedAttributes
		{
			
			get { return FAuthAttributes; }
		}
		
		/// <summary>
		/// Returns the same collection as UnprotectedAttributes. For AuthEnvelopedData it holds the
		/// unauthenticated attributes, and for EnvelopedData the unprotected ones.
		/// </summary>
		public SBPKCS7Utils.TElPKCS7Attributes UnauthenticatedAttributes
		{
			
			get { return FUnprotectedAttributes; }
		}
		
		/// <summary>
		/// Must be set before a certificate-based Decrypt, or that call returns 8194. This instance
		/// only references the storage and does not free it.
		/// </summary>
		public SBCustomCertStorage.TElCustomCertStorage CertStorage
		{
			get { return FCertStorage; }
			set { SetCertStorage(value); }
		}
		
		public short DecryptionOptions
		{
			get { return FDecryptionOptions; }
			set { FDecryptionOptions = value; }
		}
		
		/// <summary>
		/// Handlers are combined with Delegate.Combine, so each one added is called in turn when
		/// recipient IDs are extracted.
		/// </summary>
		public event TSBCertIDsEvent OnCertIDs
		{
			
			add { FOnCertIDs = (TSBCertIDsEvent)System.Delegate.Combine(FOnCertIDs, value); }
			
			remove { FOnCertIDs = (TSBCertIDsEvent)System.Delegate.Remove(FOnCertIDs, value);}
		}
	}
}
