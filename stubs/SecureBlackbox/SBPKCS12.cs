// Replacement for the missing PKCS #12 message of the crypto library's SBPKCS12 unit (TElPKCS12Message, its error
// class and the integer decoder the unit uses). The PFX container itself is read and written by BouncyCastle's
// Pkcs12Store; certificates and keys pass between it and the library as DER certificates and plain PKCS #8 keys.
using System;
using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using SBCustomCertStorage;
using SBUtils;
using SBX509;

namespace SBPKCS12
{
	public class EElPKCS12Error : ESecureBlackboxError
	{
		public EElPKCS12Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage, false)
		{
		}

		public EElPKCS12Error(int AErrorCode, string AMessage, int AValue) : base(AErrorCode, AMessage.Replace("%d", AValue.ToString()), false)
		{
		}
	}

	public partial class __Global
	{
		/// <summary>Big-endian two's complement INTEGER content to int (the inverse of IntToBuf).</summary>
		internal static int BufToInt(byte[] Buffer)
		{
			int Result = 0;
			int Len = (Buffer != null) ? Buffer.Length : 0;
			for (int i = 0; i < Len; i++)
				Result = (Result << 8) | Buffer[i];
			return Result;
		}
	}

	public class TElPKCS12Message : TSBDisposableBase
	{
		protected TElMemoryCertStorage FCertificates;
		protected string FPassword = "";
		protected int FIterations = 2048;
		protected int FKeyEncryptionAlgorithm = SBConstants.__Global.SB_ALGORITHM_PBE_SHA1_3DES;
		protected int FCertEncryptionAlgorithm = SBConstants.__Global.SB_ALGORITHM_PBE_SHA1_RC2_40;
		protected SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;

		public TElPKCS12Message() : base()
		{
			FCertificates = new TElMemoryCertStorage(null);
		}

		public override void Destroy()
		{
			object Obj = FCertificates;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCertificates = null;
			base.Destroy();
		}

		/// <summary>
		/// Reads a PFX: every certificate of it goes to Certificates, each private key with the certificate it
		/// belongs to. Returns 0, SB_PKCS12_ERROR_INVALID_PASSWORD when the integrity check fails with this
		/// password, or SB_PKCS12_ERROR_INVALID_DATA when the data is no PFX.
		/// </summary>
		public int LoadFromBuffer(byte[] Buffer)
		{
			SBUtils.__Global.CheckLicenseKey();
			FCertificates.Clear();
			Pkcs12Store Store = new Pkcs12StoreBuilder().Build();
			try
			{
				Store.Load(new MemoryStream(Buffer ?? SBUtils.__Global.EmptyArray()), (FPassword ?? "").ToCharArray());
			}
			catch (Exception E)
			{
				return (E.Message.IndexOf("password", StringComparison.OrdinalIgnoreCase) >= 0) ? __Global.SB_PKCS12_ERROR_INVALID_PASSWORD : __Global.SB_PKCS12_ERROR_INVALID_DATA;
			}
			System.Collections.Generic.List<byte[]> Added = new System.Collections.Generic.List<byte[]>();
			foreach (string Alias in Store.Aliases)
			{
				if (!Store.IsKeyEntry(Alias))
					continue;
				X509CertificateEntry[] Chain = Store.GetCertificateChain(Alias);
				if ((Chain == null) || (Chain.Length == 0))
					continue;
				byte[] Key = PrivateKeyInfoFactory.CreatePrivateKeyInfo(Store.GetKey(Alias).Key).GetDerEncoded();
				for (int i = 0; i < Chain.Length; i++)
					AddCertificate(Chain[i].Certificate.GetEncoded(), (i == 0) ? Key : null, Added);
			}
			foreach (string Alias in Store.Aliases)
			{
				if (Store.IsCertificateEntry(Alias))
					AddCertificate(Store.GetCertificate(Alias).Certificate.GetEncoded(), null, Added);
			}
			if (FCertificates.Count == 0)
				return __Global.SB_PKCS12_ERROR_NO_CERTIFICATES;
			return 0;
		}

		private void AddCertificate(byte[] Der, byte[] Key, System.Collections.Generic.List<byte[]> Added)
		{
			foreach (byte[] Seen in Added)
			{
				if (SBUtils.__Global.CompareContent(Seen, Der))
					return;
			}
			Added.Add(Der);
			TElX509Certificate Cert = new TElX509Certificate(null);
			Cert.CryptoProviderManager = FCryptoProviderManager;
			Cert.LoadFromBuffer(Der, 0, Der.Length);
			if (Key != null)
				Cert.LoadKeyFromBufferPKCS8(Key, 0, Key.Length, "");
			FCertificates.Add(Cert, true);
			object Obj = Cert;
			SBUtils.__Global.FreeAndNil(ref Obj);
		}

		/// <summary>
		/// Writes Certificates as a PFX protected by Password, each certificate that holds a private key as a key
		/// entry. When Size is smaller than the result, Size gets its length and SB_PKCS12_ERROR_BUFFER_TOO_SMALL
		/// is returned.
		/// </summary>
		public int SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			SBUtils.__Global.CheckLicenseKey();
			Pkcs12StoreBuilder Builder = new Pkcs12StoreBuilder();
			byte[] KeyOID = SBConstants.__Global.GetOIDByPBEAlgorithm(FKeyEncryptionAlgorithm);
			byte[] CertOID = SBConstants.__Global.GetOIDByPBEAlgorithm(FCertEncryptionAlgorithm);
			if ((KeyOID != null) && (KeyOID.Length > 0))
				Builder.SetKeyAlgorithm(new DerObjectIdentifier(SBStrUtils.__Global.OIDToStr(KeyOID)));
			if ((CertOID != null) && (CertOID.Length > 0))
				Builder.SetCertAlgorithm(new DerObjectIdentifier(SBStrUtils.__Global.OIDToStr(CertOID)));
			Pkcs12Store Store = Builder.Build();
			Org.BouncyCastle.X509.X509CertificateParser Parser = new Org.BouncyCastle.X509.X509CertificateParser();
			for (int i = 0; i < FCertificates.Count; i++)
			{
				TElX509Certificate Cert = FCertificates[i];
				byte[] Der = Cert.CertificateBinary;
				X509CertificateEntry Entry = new X509CertificateEntry(Parser.ReadCertificate(Der));
				string Alias = "cert" + (i + 1).ToString();
				if (Cert.PrivateKeyExists)
				{
					byte[] Key;
					int Err = Cert.SaveKeyToBufferPKCS8(out Key, "");
					if (Err != 0)
						return Err;
					Store.SetKeyEntry(Alias, new AsymmetricKeyEntry(PrivateKeyFactory.CreateKey(Key)), new X509CertificateEntry[] { Entry });
				}
				else
					Store.SetCertificateEntry(Alias, Entry);
			}
			MemoryStream Output = new MemoryStream();
			Store.Save(Output, (FPassword ?? "").ToCharArray(), new SecureRandom());
			byte[] Result = Output.ToArray();
			if ((Buffer == null) || (Size < Result.Length) || (Buffer.Length < Result.Length))
			{
				Size = Result.Length;
				return __Global.SB_PKCS12_ERROR_BUFFER_TOO_SMALL;
			}
			SBUtils.__Global.SBMove(Result, 0, Buffer, 0, Result.Length);
			Size = Result.Length;
			return 0;
		}

		public TElMemoryCertStorage Certificates
		{
			get { return FCertificates; }
		}

		public string Password
		{
			get { return FPassword; }
			set { FPassword = value; }
		}

		/// <summary>Kept for the callers; the PFX writer uses its own iteration count.</summary>
		public int Iterations
		{
			get { return FIterations; }
			set { FIterations = value; }
		}

		public int KeyEncryptionAlgorithm
		{
			get { return FKeyEncryptionAlgorithm; }
			set { FKeyEncryptionAlgorithm = value; }
		}

		public int CertEncryptionAlgorithm
		{
			get { return FCertEncryptionAlgorithm; }
			set { FCertEncryptionAlgorithm = value; }
		}

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get { return FCryptoProviderManager; }
			set { FCryptoProviderManager = value; }
		}
	}
}
