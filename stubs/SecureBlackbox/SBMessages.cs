// Replacement for the lost classes of the crypto library's SBMessages unit: the PKCS #7 message signer and verifier
// that TElSMIMEMessageSigner, TElSMIMEMessageVerifier, the TSP client and server and TElX509CertificateEx build on,
// the faked issuer and the recipient-ID event of TElMessageDecryptor. The SignedData itself is produced and checked
// by BouncyCastle's CMS classes; certificates and keys pass as DER certificates and PKCS #8 keys, attributes through
// the library's own TElPKCS7Attributes coding (SBPKCS7Utils SaveAttributes/ProcessAttributes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Collections;
using SBASN1Tree;
using SBCustomCertStorage;
using SBPKCS7Utils;
using SBX509;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;
using BcAttributeTable = Org.BouncyCastle.Asn1.Cms.AttributeTable;

namespace SBMessages
{
	public delegate void TSBCertIDsEvent(object Sender, ArrayList CertIDs);

	/// <summary>A recipient identifier rebuilt from a message, not taken from a certificate.</summary>
	public class TElPKCS7FakedIssuer : TElPKCS7Issuer
	{
	}

	/// <summary>Shared conversions between the library's certificates and attributes and BouncyCastle's.</summary>
	internal static class TElMessageCMS
	{
		internal const int ErrorBufferTooSmall = 8196;
		internal const int ErrorNoSignedData = 8198;
		internal const int ErrorSigningFailed = 8199;
		internal const int ErrorUnsupportedAlgorithm = 8200;
		internal const int ErrorNoSigner = 8201;
		internal const int ErrorVerificationFailed = 8202;

		internal static BcCertificate ToBc(TElX509Certificate Cert)
		{
			return new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(Cert.CertificateBinary);
		}

		internal static TElX509Certificate FromBc(BcCertificate Cert)
		{
			byte[] Der = Cert.GetEncoded();
			TElX509Certificate Result = new TElX509Certificate(null);
			Result.LoadFromBuffer(Der, 0, Der.Length);
			return Result;
		}

		internal static string DigestOID(int HashAlgorithm)
		{
			return SBStrUtils.__Global.OIDToStr(SBConstants.__Global.GetOIDByHashAlgorithm(HashAlgorithm));
		}

		internal static BcAttributeTable ToBc(TElPKCS7Attributes Attributes)
		{
			if (Attributes.Count == 0)
				return null;
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				SBPKCS7Utils.__Global.SaveAttributes(Tag, Attributes);
				byte[] Buffer = null;
				int Size = 0;
				Tag.SaveToBuffer(ref Buffer, ref Size);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				Tag.SaveToBuffer(ref Buffer, ref Size);
				return new BcAttributeTable(Asn1Set.GetInstance(Asn1Object.FromByteArray(Buffer)));
			}
			finally
			{
				object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		internal static void FromBc(Asn1Set Set, TElPKCS7Attributes Attributes)
		{
			Attributes.Count = 0;
			if (Set == null)
				return;
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Tag.LoadFromBuffer(Set.GetEncoded(Asn1Encodable.Der)) && (Tag.Count > 0))
					SBPKCS7Utils.__Global.ProcessAttributes(Tag.GetField(0), Attributes);
			}
			finally
			{
				object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		internal static TElPKCS7Issuer ToIssuer(SignerID ID)
		{
			TElPKCS7Issuer Result = new TElPKCS7Issuer();
			if (ID.SubjectKeyIdentifier != null)
			{
				Result.IssuerType = TSBPKCS7IssuerType.itSubjectKeyIdentifier;
				Result.SubjectKeyIdentifier = Asn1OctetString.GetInstance(ID.SubjectKeyIdentifier).GetOctets();
			}
			else
			{
				Result.IssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
				byte[] Name = ID.Issuer.GetEncoded(Asn1Encodable.Der);
				Result.Issuer.LoadFromBuffer(Name, 0, Name.Length);
				Result.SerialNumber = ID.SerialNumber.ToByteArray();
			}
			return Result;
		}

		internal static int CopyOut(byte[] Data, ref byte[] OutBuffer, ref int OutSize)
		{
			int Len = (Data != null) ? Data.Length : 0;
			if ((OutBuffer == null) || (OutSize < Len) || (OutBuffer.Length < Len))
			{
				OutSize = Len;
				return ErrorBufferTooSmall;
			}
			SBUtils.__Global.SBMove(Data, 0, OutBuffer, 0, Len);
			OutSize = Len;
			return 0;
		}
	}

	/// <summary>
	/// Signs data as PKCS #7 SignedData with every certificate of CertStorage that holds a private key.
	/// </summary>
	[ComVisible(true)]
	public class TElMessageSigner : TElMessageProcessor
	{
		protected TElCustomCertStorage FCertStorage;
		protected int FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
		protected short FSigningOptions;
		protected DateTime FSigningTime = SBUtils.__Global.EmptyDateTime();
		protected bool FIncludeCertificates = true;
		protected bool FUseUndefSize = true;
		protected byte[] FContentType;
		protected TElPKCS7Attributes FAuthenticatedAttributes = new TElPKCS7Attributes();

		public TElMessageSigner() : this(null)
		{
		}

		public TElMessageSigner(Component AOwner) : base(AOwner)
		{
		}

		public override void Destroy()
		{
			object Obj = FAuthenticatedAttributes;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FAuthenticatedAttributes = null;
			base.Destroy();
		}

		/// <summary>
		/// Signs InBuffer. Returns 0, 8196 with OutSize set when OutBuffer is too small, 8201 when no certificate
		/// with a private key is at hand, or 8199 when signing fails.
		/// </summary>
		public virtual int Sign(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool Detached = false)
		{
			SBUtils.__Global.CheckLicenseKey(7);
			CmsSignedDataGenerator Generator = new CmsSignedDataGenerator();
			List<BcCertificate> Certs = new List<BcCertificate>();
			int Signers = 0;
			for (int i = 0; (FCertStorage != null) && (i < FCertStorage.Count); i++)
			{
				TElX509Certificate Cert = FCertStorage[i];
				BcCertificate BcCert = TElMessageCMS.ToBc(Cert);
				Certs.Add(BcCert);
				if (!Cert.PrivateKeyExists)
					continue;
				byte[] Key;
				if (Cert.SaveKeyToBufferPKCS8(out Key, "") != 0)
					return TElMessageCMS.ErrorSigningFailed;
				Generator.AddSigner(PrivateKeyFactory.CreateKey(Key), BcCert, TElMessageCMS.DigestOID(FHashAlgorithm), SignedAttributes(), null);
				Signers++;
			}
			if (Signers == 0)
				return TElMessageCMS.ErrorNoSigner;
			if (FIncludeCertificates)
				Generator.AddCertificates(CollectionUtilities.CreateStore(Certs));
			string ContentType = ((FContentType != null) && (FContentType.Length > 0)) ? SBStrUtils.__Global.OIDToStr(FContentType) : Org.BouncyCastle.Asn1.Cms.CmsObjectIdentifiers.Data.Id;
			CmsSignedData Signed = Generator.Generate(ContentType, new CmsProcessableByteArray(InBuffer ?? SBUtils.__Global.EmptyArray()), !Detached);
			byte[] Result = FUseUndefSize ? Signed.GetEncoded() : Signed.GetEncoded(Asn1Encodable.Der);
			return TElMessageCMS.CopyOut(Result, ref OutBuffer, ref OutSize);
		}

		/// <summary>Signs InCount bytes of InStream (all that is left when 0) and writes the message to OutStream.</summary>
		public virtual int Sign(Stream InStream, Stream OutStream, bool Detached = false, long InCount = 0)
		{
			if (InCount == 0)
				InCount = InStream.Length - InStream.Position;
			byte[] InBuffer = new byte[InCount];
			InStream.Read(InBuffer, 0, (int)InCount);
			byte[] OutBuffer = null;
			int OutSize = 0;
			int Result = Sign(InBuffer, ref OutBuffer, ref OutSize, Detached);
			if (Result == TElMessageCMS.ErrorBufferTooSmall)
			{
				OutBuffer = new byte[OutSize];
				Result = Sign(InBuffer, ref OutBuffer, ref OutSize, Detached);
			}
			if (Result == 0)
				OutStream.Write(OutBuffer, 0, OutSize);
			return Result;
		}

		private BcAttributeTable SignedAttributes()
		{
			BcAttributeTable Table = TElMessageCMS.ToBc(FAuthenticatedAttributes);
			if (!SBUtils.__Global.IsEmptyDateTime(FSigningTime) && ((Table == null) || (Table[Org.BouncyCastle.Asn1.Cms.CmsAttributes.SigningTime] == null)))
			{
				Org.BouncyCastle.Asn1.Cms.Attribute Time = new Org.BouncyCastle.Asn1.Cms.Attribute(Org.BouncyCastle.Asn1.Cms.CmsAttributes.SigningTime, new DerSet(new Org.BouncyCastle.Asn1.Cms.Time(FSigningTime)));
				Table = (Table == null) ? new BcAttributeTable(new DerSet(Time)) : Table.Add(Org.BouncyCastle.Asn1.Cms.CmsAttributes.SigningTime, new Org.BouncyCastle.Asn1.Cms.Time(FSigningTime));
			}
			return Table;
		}

		public TElCustomCertStorage CertStorage
		{
			get { return FCertStorage; }
			set { FCertStorage = value; }
		}

		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}

		/// <summary>
		/// Sign never reads SigningOptions in this stub; the value is only stored and returned. In
		/// the library's signer these options change what goes into the signed message.
		/// </summary>
		public short SigningOptions
		{
			get { return FSigningOptions; }
			set { FSigningOptions = value; }
		}

		public DateTime SigningTime
		{
			get { return FSigningTime; }
			set { FSigningTime = value; }
		}

		public bool IncludeCertificates
		{
			get { return FIncludeCertificates; }
			set { FIncludeCertificates = value; }
		}

		public bool UseUndefSize
		{
			get { return FUseUndefSize; }
			set { FUseUndefSize = value; }
		}

		public byte[] ContentType
		{
			get { return SBUtils.__Global.CloneArray(FContentType); }
			set { FContentType = SBUtils.__Global.CloneArray(value); }
		}

		public TElPKCS7Attributes AuthenticatedAttributes
		{
			get { return FAuthenticatedAttributes; }
		}
	}

	/// <summary>
	/// Checks PKCS #7 SignedData: each signature against its certificate, found in the message or in CertStorage.
	/// The message's certificates end in Certificates, the signed attributes of the last signer in Attributes.
	/// </summary>
	[ComVisible(true)]
	public class TElMessageVerifier : TElMessageProcessor
	{
		protected TElCustomCertStorage FCertStorage;
		protected TElMemoryCertStorage FCertificates = new TElMemoryCertStorage(null);
		protected TElPKCS7Attributes FAttributes = new TElPKCS7Attributes();
		protected int FHashAlgorithm;
		protected List<TElPKCS7Issuer> FCertIDs = new List<TElPKCS7Issuer>();
		protected DateTime FSigningTime = SBUtils.__Global.EmptyDateTime();

		public TElMessageVerifier() : this(null)
		{
		}

		public TElMessageVerifier(Component AOwner) : base(AOwner)
		{
		}

		public override void Destroy()
		{
			ClearCertIDs();
			object Obj = FCertificates;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Obj = FAttributes;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCertificates = null;
			FAttributes = null;
			base.Destroy();
		}

		/// <summary>Whether the SignedData in Signature carries no content of its own.</summary>
		public static bool IsSignatureDetached(byte[] Signature)
		{
			try
			{
				return new CmsSignedData(Signature).SignedContent == null;
			}
			catch (CmsException)
			{
				return false;
			}
		}

		/// <summary>
		/// Verifies the message in InBuffer and puts its content into OutBuffer. Returns 0, 8196 with OutSize set
		/// when OutBuffer is too small, 8198 when InBuffer is no SignedData, or 8202 when a signature fails.
		/// </summary>
		public virtual int Verify(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			SBUtils.__Global.CheckLicenseKey(8);
			CmsSignedData Signed;
			try
			{
				Signed = new CmsSignedData(InBuffer);
			}
			catch (Exception E)
			{
				if (!(E is CmsException) && !(E is ArgumentException) && !(E is IOException))
					throw;
				return TElMessageCMS.ErrorNoSignedData;
			}
			int Result = Check(Signed);
			if (Result != 0)
				return Result;
			MemoryStream Content = new MemoryStream();
			if (Signed.SignedContent != null)
				Signed.SignedContent.Write(Content);
			return TElMessageCMS.CopyOut(Content.ToArray(), ref OutBuffer, ref OutSize);
		}

		/// <summary>Verifies the detached Signature over Buffer; the codes are Verify's.</summary>
		public virtual int VerifyDetached(byte[] Buffer, byte[] Signature)
		{
			SBUtils.__Global.CheckLicenseKey(8);
			CmsSignedData Signed;
			try
			{
				Signed = new CmsSignedData(new CmsProcessableByteArray(Buffer ?? SBUtils.__Global.EmptyArray()), Signature);
			}
			catch (Exception E)
			{
				if (!(E is CmsException) && !(E is ArgumentException) && !(E is IOException))
					throw;
				return TElMessageCMS.ErrorNoSignedData;
			}
			return Check(Signed);
		}

		private int Check(CmsSignedData Signed)
		{
			FCertificates.Clear();
			FAttributes.Count = 0;
			IStore<BcCertificate> Store = Signed.GetCertificates();
			foreach (BcCertificate Cert in Store.EnumerateMatches(null))
				FCertificates.Add(TElMessageCMS.FromBc(Cert), true);
			ICollection<SignerInformation> Signers = Signed.GetSignerInfos().GetSigners();
			ClearCertIDs();
			if (Signers.Count == 0)
				return TElMessageCMS.ErrorNoSigner;
			foreach (SignerInformation Signer in Signers)
			{
				FCertIDs.Add(TElMessageCMS.ToIssuer(Signer.SignerID));
				BcCertificate Cert = null;
				foreach (BcCertificate Found in Store.EnumerateMatches(Signer.SignerID))
					Cert = Found;
				for (int i = 0; (Cert == null) && (FCertStorage != null) && (i < FCertStorage.Count); i++)
				{
					BcCertificate Candidate = TElMessageCMS.ToBc(FCertStorage[i]);
					if (Signer.SignerID.Match(Candidate))
						Cert = Candidate;
				}
				if (Cert == null)
					return TElMessageCMS.ErrorNoSigner;
				if (!Signer.Verify(Cert))
					return TElMessageCMS.ErrorVerificationFailed;
				FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(SBStrUtils.__Global.StrToOID(Signer.DigestAlgOid));
				TElMessageCMS.FromBc(Signer.ToSignerInfo().AuthenticatedAttributes, FAttributes);
			}
			return 0;
		}

		public TElCustomCertStorage CertStorage
		{
			get { return FCertStorage; }
			set { FCertStorage = value; }
		}

		public TElMemoryCertStorage Certificates
		{
			get { return FCertificates; }
		}

		public TElPKCS7Attributes Attributes
		{
			get { return FAttributes; }
		}

		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
		}

		private void ClearCertIDs()
		{
			foreach (TElPKCS7Issuer ID in FCertIDs)
				ID.Free();
			FCertIDs.Clear();
		}

		/// <summary>The signer identifiers of the last message verified.</summary>
		public TElPKCS7Issuer this[int Index]
		{
			get { return FCertIDs[Index]; }
		}

		public int CertIDCount
		{
			get { return FCertIDs.Count; }
		}

		/// <summary>
		/// Check never sets FSigningTime, so in this stub SigningTime always stays the empty date.
		/// The library's verifier reports the signing time taken from the verified signature.
		/// </summary>
		public DateTime SigningTime
		{
			get { return FSigningTime; }
		}
	}
}
