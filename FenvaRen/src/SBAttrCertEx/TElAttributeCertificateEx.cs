/*
 * Builds and signs an attribute certificate and writes it out as ASN.1. Setting SigningCert checks
 * the certificate and copies it. It also points the issuer name at the signer's issuer and picks a
 * signature algorithm from the key type and PreferredHashAlgorithm, storing it both in the outer
 * signature field and inside the certificate info. SaveToFile and SaveToStream go through
 * SaveToTag, which encodes the certificate info, signs that encoding in CreateSignature, then
 * appends the algorithm and the signature value. PreferredHashAlgorithm is read only when
 * SigningCert is set, so it has to be assigned first.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SBAttrCertEx
{
    #region TElAttributeCertificateEx
	[SBTypes.PopulateAsyncMethods(true)]
	[ToolboxItem(true)]
	[ComVisible(true)]
	public class TElAttributeCertificateEx : SBAttrCert.TElAttributeCertificate
	{
		/// <summary>
		/// Copy of the signing certificate owned by this object; it is replaced in SetSigningCert
		/// and freed in Destroy. It is null until SigningCert is set, and while it is,
		/// CreateSignature throws 37633.
		/// </summary>
		protected internal SBX509.TElX509Certificate FSignCert;
		/// <summary>
		/// Read only inside SetSigningCert. The starting value 28929 matches no case for key
		/// algorithms 0 and 21, so those fall to their defaults; for key algorithm 4 it maps to 5.
		/// </summary>
		protected internal int FPreferredHashAlg;

		/// <summary>
		/// Returns the detached signature over Tag's encoding, using the algorithm stored in
		/// FCertInfo.Signature and the key material of FSignCert.
		/// </summary>
		protected internal byte[] CreateSignature(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			byte[] Result = null;
			int L = 0;
			SBPublicKeyCrypto.TElPublicKeyCryptoFactory Factory = null;
			SBPublicKeyCrypto.TElPublicKeyCrypto PublicKeyCrypto = null;
			object Ref = null;
			
			SBUtils.__Global.CheckLicenseKey();
			if (FSignCert == null)
				throw new SBAttrCert.EElAttrCertificateError(37633, "No signing certificate specified");

			L = 0;
			// The tag is saved twice. After the first call the buffer is sized from L, the second
			// call writes into it, and L trims the array again.
			Tag.SaveToBuffer(ref Result, 0, ref L);
			SBUtils.__Global.SetLength(ref Result, L);
			Tag.SaveToBuffer(ref Result, 0, ref L);
			SBUtils.__Global.SetLength(ref Result, L);

			// The factory is needed only to create the crypto instance, and the finally block
			// frees it even if CreateInstance throws.
			Factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory(this.FCryptoProviderManager, this.FCryptoProvider);
			try
			{
				PublicKeyCrypto = Factory.CreateInstance(FCertInfo.Signature.Algorithm);
			}
			finally
			{
				Ref = Factory;
				SBUtils.__Global.FreeAndNil(ref Ref);
			}
			byte[] SignatureValue = null;
			try
			{
				// Parameters come from FCertInfo.Signature, the copy that is encoded into the
				// signed data. InputIsHash set to false hands over the raw encoding rather than a
				// digest.
				PublicKeyCrypto.LoadParameters(FCertInfo.Signature);
				PublicKeyCrypto.InputIsHash = false;
				PublicKeyCrypto.KeyMaterial = FSignCert.KeyMaterial;

				L = 0;
				// Same two-pass sizing as the encoding: SignatureValue is sized from L after the
				// first call, and the second call fills it.
				PublicKeyCrypto.SignDetached(Result, 0, (Result != null ? Result.Length : 0), ref SignatureValue, 0, ref L);
				SBUtils.__Global.SetLength(ref SignatureValue, L);
				PublicKeyCrypto.SignDetached(Result, 0, (Result != null ? Result.Length : 0), ref SignatureValue, 0, ref L);
				SBUtils.__Global.SetLength(ref SignatureValue, L);
			}
			finally
			{
				// Frees the crypto object and the temporary encoding whether or not signing
				// succeeded, so SignatureValue is the only buffer that leaves this method.
				Ref = PublicKeyCrypto;
				SBUtils.__Global.FreeAndNil(ref Ref);
				SBUtils.__Global.ReleaseArray(ref Result);
			}

			return SignatureValue;
		}

		/// <summary>
		/// Writes the whole certificate into Tag as an ASN.1 SEQUENCE (tag 48) of three fields, in
		/// this order: the certificate info, the signature algorithm, and the signature as a BIT
		/// STRING (tag 3). The signature is recomputed on every save and kept in FSignatureValue.
		/// </summary>
		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1ConstrainedTag AttrCertInfoTag = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1SimpleTag SignValue = default(SBASN1Tree.TElASN1SimpleTag);
			
			SBUtils.__Global.CheckLicenseKey();
			Tag.TagId = 48;

			AttrCertInfoTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
			FCertInfo.SaveToTag(AttrCertInfoTag);
			// This must follow FCertInfo.SaveToTag, because the signature is taken over the
			// encoding of that child tag.
			FSignatureValue = this.CreateSignature(AttrCertInfoTag);

			AttrCertInfoTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
			FSignatureAlg.SaveToTag(AttrCertInfoTag);

			SignValue = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
			SignValue.TagId = 3;
			SignValue.Content = SBAttrCert.__Global.ACWriteBitString(FSignatureValue);
		}

		/// <summary>
		/// Frees any earlier algorithm objects and stores two separate clones of Alg: one as the
		/// outer signature algorithm and one in FCertInfo.Signature. Alg itself is not kept.
		/// </summary>
		protected internal void SetSignatureAlg(SBAlgorithmIdentifier.TElAlgorithmIdentifier Alg)
		{
			if (FSignatureAlg != null)
			{
				object OldAlg = FSignatureAlg;
				SBUtils.__Global.FreeAndNil(ref OldAlg);
				FSignatureAlg = OldAlg as SBAlgorithmIdentifier.TElAlgorithmIdentifier;
			}
			FSignatureAlg = Alg.Clone();

			if (FCertInfo.Signature != null)
			{
				object OldSignature = FCertInfo.Signature;
				SBUtils.__Global.FreeAndNil(ref OldSignature);
			}
			FCertInfo.Signature = Alg.Clone();
		}

		/// <summary>
		/// Rejects a null certificate (37633) or one without a private key (37634). It then
		/// replaces FSignCert with a clone of Cert and rewrites the issuer and signature algorithm
		/// to match it.
		/// </summary>
		protected internal void SetSigningCert(SBX509.TElX509Certificate Cert)
		{
			int I = 0;
			int Alg = 0;
			SBAlgorithmIdentifier.TElAlgorithmIdentifier SigAlg = null;
			if (Cert == null)
				throw new SBAttrCert.EElAttrCertificateError(37633, "No signing certificate specified");

			if (!Cert.PrivateKeyExists)
				throw new SBAttrCert.EElAttrCertificateError(37634, "Signing certificate does not contain private key");

			if (FSignCert != null)
			{
				object OldCert = FSignCert;
				SBUtils.__Global.FreeAndNil(ref OldCert);
				FSignCert = OldCert as SBX509.TElX509Certificate;
			}

			// FSignCert is a separate object filled by Cert.Clone rather than the caller's
			// instance, which is why Destroy may free it.
			FSignCert = new SBX509.TElX509Certificate((SBUtils.TSBComponentBase)null);
			Cert.Clone(FSignCert, true);

			// The issuer becomes exactly one directory-name entry, the signer certificate's issuer
			// RDN. Any earlier issuer names are cleared.
			FCertInfo.Issuer.IssuerName.Clear();
			I = FCertInfo.Issuer.IssuerName.Add();
			FCertInfo.Issuer.IssuerName[I].DirectoryName.Assign(FSignCert.IssuerRDN);
			FCertInfo.Issuer.IssuerName[I].NameType = SBX509Ext.TSBGeneralName.gnDirectoryName;

			// The algorithm code comes from the key algorithm and FPreferredHashAlg. For key
			// algorithm 0, preference 28932 gives 8 and an unlisted value gives 3. Key algorithm
			// 21 defaults to 15. Key algorithms 11, 23 and 24 ignore the preference, and any other
			// key algorithm throws 37635.
			if (FSignCert.PublicKeyAlgorithm == 0)
			{
				switch (FPreferredHashAlg)
				{
					case 28930:
						Alg = 2;
						break;
					case 28931:
						Alg = 1;
						break;
					case 28932:
						Alg = 8;
						break;
					case 28933:
						Alg = 9;
						break;
					case 28934:
						Alg = 10;
						break;
					case 28935:
						Alg = 7;
						break;
					case 28937:
						Alg = 13;
						break;
					case 28943:
						Alg = 48;
						break;
					case 28946:
						Alg = 49;
						break;
					case 28944:
						Alg = 50;
						break;
					case 28945:
						Alg = 51;
						break;
					case 28947:
						Alg = 62;
						break;
					case 28948:
						Alg = 63;
						break;
					case 28949:
						Alg = 64;
						break;
					case 28950:
						Alg = 65;
						break;
					case 28951:
						Alg = 66;
						break;
					case 28952:
						Alg = 67;
						break;
					case 28953:
						Alg = 68;
						break;
					case 28954:
						Alg = 69;
						break;
					default:
						Alg = 3;
						break;
				}
			}
			else if (FSignCert.PublicKeyAlgorithm == 11)
				Alg = 11;
			else if (FSignCert.PublicKeyAlgorithm == 4)
			{
				// Key algorithm 4 uses an if chain in place of a switch; 28929 and unlisted values
				// both give 5.
				if (FPreferredHashAlg == 28929)
					Alg = 5;
				else if (FPreferredHashAlg == 28935)
					Alg = 34;
				else if (FPreferredHashAlg == 28932)
					Alg = 35;
				else if (FPreferredHashAlg == 28943)
					Alg = 60;
				else if (FPreferredHashAlg == 28946)
					Alg = 61;
				else if (FPreferredHashAlg == 28949)
					Alg = 86;
				else if (FPreferredHashAlg == 28950)
					Alg = 87;
				else
					Alg = 5;
			}
			else if (FSignCert.PublicKeyAlgorithm == 21)
			{
				switch (FPreferredHashAlg)
				{
					case 28935:
						Alg = 17;
						break;
					case 28932:
						Alg = 18;
						break;
					case 28933:
						Alg = 19;
						break;
					case 28934:
						Alg = 20;
						break;
					case 28937:
						Alg = 32;
						break;
					case 28943:
						Alg = 56;
						break;
					case 28946:
						Alg = 57;
						break;
					case 28944:
						Alg = 58;
						break;
					case 28945:
						Alg = 59;
						break;
					case 28947:
						Alg = 78;
						break;
					case 28948:
						Alg = 79;
						break;
					case 28949:
						Alg = 80;
						break;
					case 28950:
						Alg = 81;
						break;
					case 28951:
						Alg = 82;
						break;
					case 28952:
						Alg = 83;
						break;
					case 28953:
						Alg = 84;
						break;
					case 28954:
						Alg = 85;
						break;
					default:
						Alg = 15;
						break;
				}
			}
			else if (FSignCert.PublicKeyAlgorithm == 23)
				Alg = 25;
			else if (FSignCert.PublicKeyAlgorithm == 24)
				Alg = 26;
			else
				throw new SBAttrCert.EElAttrCertificateError(37635, 
					"Unsupported signing certificate type (Public Key Algorithm is %d)", FSignCert.PublicKeyAlgorithm);

			SigAlg = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(Alg);
			this.SetSignatureAlg(SigAlg);
			// When both the chosen algorithm and the certificate's key identifier are RSA-PSS
			// types, the certificate's identifier is assigned over both fields. This way they
			// carry its parameters rather than those made by CreateByAlgorithm.
			if (FSignatureAlg is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier && FSignCert.PublicKeyAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
			{
				FSignatureAlg.Assign(FSignCert.PublicKeyAlgorithmIdentifier);
				FCertInfo.Signature.Assign(FSignCert.PublicKeyAlgorithmIdentifier);
			}
		}

		/// <summary>
		/// Starts with no signing certificate and preference 28929. SigningCert must be set before
		/// any save.
		/// </summary>
		public TElAttributeCertificateEx() : base()
		{
			FPreferredHashAlg = 28929;
			FSignCert = null;
		}

		/// <summary>
		/// Frees the owned certificate copy before the base class tears down the rest.
		/// </summary>
		public override void Destroy()
		{
			object OldCert = FSignCert;
			SBUtils.__Global.FreeAndNil(ref OldCert);
			FSignCert = OldCert as SBX509.TElX509Certificate;
			base.Destroy();
		}

		/// <summary>
		/// Builds a new ASN.1 tree on each call, so every save signs afresh. The tree is freed even
		/// when signing or writing throws.
		/// </summary>
		public void SaveToStream(System.IO.Stream Strm)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				SaveToTag(Tag);
				Tag.SaveToStream(Strm);
			}
			finally
			{
				object Ref = Tag;
				SBUtils.__Global.FreeAndNil(ref Ref);
			}
		}

		public void SaveToFile(string Filename)
		{
			// FileMode.Create replaces a file that already exists at Filename.
			System.IO.FileStream F = new System.IO.FileStream(Filename, System.IO.FileMode.Create);
			try
			{
				SaveToStream(F);
			}
			finally
			{
				F.Close();
				object Ref = F;
				SBUtils.__Global.FreeAndNil(ref Ref);
			}
		}
		/// <summary>
		/// The getter returns the internal copy, not the object that was assigned. The setter goes
		/// through SetSigningCert, so null throws and the certificate cannot be cleared this way.
		/// </summary>
		public SBX509.TElX509Certificate SigningCert
		{
			get
			{
				return FSignCert;
			}
			set
			{
				SetSigningCert(value);
			}
		}
		/// <summary>
		/// A plain store that changes no algorithm already chosen; it only counts if set before
		/// SigningCert.
		/// </summary>
		public int PreferredHashAlgorithm
		{
			get
			{
				return FPreferredHashAlg;
			}
			set
			{
				FPreferredHashAlg = value;
			}
		}
	}
    #endregion

}
