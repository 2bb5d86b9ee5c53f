using System;
using SBUtils;
using SBConstants;
using SBAlgorithmIdentifier;
using SBPublicKeyCrypto;
using SBCustomCrypto;
using SBCryptoProv;
using SBMath;
using SBPEM;

namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElRSAKeyMaterial : TElPublicKeyMaterial
	{
		/// <summary>
		/// Algorithm, result-code and PEM/PKCS#8 status values used by this class; they must match
		/// the values returned by the library calls compared against them.
		/// </summary>
		private const int SB_ALGORITHM_PK_RSA = 29697;
		private const int SB_ALGORITHM_DGST_SHA1 = 28929;
		private const int SB_ALGORITHM_CNT_3DES = 28675;
		private const int SB_ALGORITHM_MGF1 = 513;
		private const int PSS_TRAILER_FIELD_BC = 1;
		private const int PK_ALGORITHM_RSA = 0;
		private const int PK_ALGORITHM_RSAPSS = 11;
		private const int PK_ALGORITHM_RSAOAEP = 12;
		private const int PEM_DECODE_RESULT_OK = 0;
		private const int PEM_DECODE_RESULT_INVALID_PASSPHRASE = 7426;
		private const int PKCS8_RESULT_OK = 0;
		private const int PKCS8_RESULT_INVALID_PASSWORD = 8964;

		protected internal TSBRSAKeyFormat FKeyFormat;
		protected internal string FPassphrase;
		protected internal bool FPEMEncode;

		/// <summary>
		/// Restores the format defaults (PKCS#1, raw store, no PEM). It leaves the key and
		/// passphrase as they are. Load methods call it first, so the formats from a previous load
		/// never carry over.
		/// </summary>
		protected internal void Reset()
		{
			FPEMEncode = false;
			FKeyFormat = TSBRSAKeyFormat.rsaPKCS1;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
		}

		/// <summary>
		/// If a background worker is running, its progress callback is passed on to key generation;
		/// otherwise generation runs without progress reporting.
		/// </summary>
		protected internal override void InternalGenerate(int Bits)
		{
			SBUtils.TSBProgressFunc PF;
			if (FWorkingThread != null)
				PF = (FWorkingThread as TElPublicKeyMaterialWorkingThread).ProgressHandler;
			else
				PF = null;
			FCryptoKey.Generate(Bits, null, PF, null);
		}

		protected internal byte[] GetM()
		{
			return FCryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
		}

		protected internal byte[] GetE()
		{
			return FCryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
		}

		protected internal byte[] GetD()
		{
			return FCryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null);
		}

		protected override bool GetValid()
		{
			return FCryptoKey.IsValid;
		}

		protected override int GetBits()
		{
			return FCryptoKey.Bits;
		}

		/// <summary>
		/// While a background operation is running (FBusy), this setter and the ones below silently
		/// ignore writes.
		/// </summary>
		protected internal void SetPassphrase(string Value)
		{
			if (FBusy)
				return;

			FPassphrase = Value;
		}

		protected internal void SetPEMEncode(bool Value)
		{
			if (FBusy)
				return;

			FPEMEncode = Value;
		}

		protected internal void SetStrLabel(string Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_STRLABEL, SBUtils.__Global.BytesOfString(Value));
		}

		protected internal void SetSaltSize(int Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE,
				SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal void SetMGFAlgorithm(int Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM,
				SBConstants.__Global.GetOIDByAlgorithm(Value));
		}

		protected internal void SetTrailerField(int Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD,
				SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal void SetHashAlgorithm(int Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM,
				SBConstants.__Global.GetOIDByHashAlgorithm(Value));
		}

		protected internal void SetRawPublicKey(bool Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY,
				SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}

		protected internal string GetStrLabel()
		{
			return SBUtils.__Global.StringOfBytes(FCryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_STRLABEL, null));
		}

		protected internal int GetSaltSize()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE, null), 0);
		}

		protected internal int GetMGFAlgorithm()
		{
			return SBConstants.__Global.GetAlgorithmByOID(
				FCryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null), false);
		}

		protected internal int GetTrailerField()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(
				FCryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD, null), 0);
		}

		protected internal int GetHashAlgorithm()
		{
			return SBConstants.__Global.GetHashAlgorithmByOID(
				FCryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, null));
		}

		protected internal bool GetRawPublicKey()
		{
			return SBCryptoProvUtils.__Global.GetBoolFromBuffer(
				FCryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY, null), false);
		}

		/// <summary>
		/// Uses the default provider of the global default manager.
		/// </summary>
		public TElRSAKeyMaterial() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// The three constructors set the same defaults. Those given a provider create an empty RSA
		/// key; the key-wrapping constructor adopts the key and, when Prov is null, uses the key's
		/// own provider.
		/// </summary>
		public TElRSAKeyMaterial(SBCryptoProv.TElCustomCryptoProvider Prov) : base(Prov)
		{
			Reset();
			FCryptoKey = FProvider.CreateKey(SB_ALGORITHM_PK_RSA, 0, (SBCryptoProv.TElCPParameters)null);
			FPassphrase = "";
			FKeyFormat = TSBRSAKeyFormat.rsaPKCS1;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
		}

		public TElRSAKeyMaterial(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(Manager, Prov)
		{
			Reset();
			FCryptoKey = FProvider.CreateKey(SB_ALGORITHM_PK_RSA, 0, (SBCryptoProv.TElCPParameters)null);
			FPassphrase = "";
			FKeyFormat = TSBRSAKeyFormat.rsaPKCS1;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
		}

		public TElRSAKeyMaterial(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
			Reset();
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FCryptoKey = Key;
			FProvider = Prov;
			FPassphrase = "";
			FKeyFormat = TSBRSAKeyFormat.rsaPKCS1;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Copies settings and replaces this key with a clone made by the source key's own
		/// provider, then takes over the source's provider. The current key is released through the
		/// old provider first, so the release happens before FProvider changes.
		/// </summary>
		public override void Assign(SBCustomCrypto.TElKeyMaterial Source)
		{
			if (!(Source is TElRSAKeyMaterial))
				throw new EElPublicKeyCryptoError("Invalid key material type");

			FPassphrase = (Source as TElRSAKeyMaterial).FPassphrase;
			FPEMEncode = (Source as TElRSAKeyMaterial).FPEMEncode;
			FKeyFormat = (Source as TElRSAKeyMaterial).FKeyFormat;
			FStoreFormat = (Source as TElRSAKeyMaterial).FStoreFormat;

			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = (Source as TElRSAKeyMaterial).FCryptoKey.CryptoProvider.CloneKey
					((Source as TElRSAKeyMaterial).FCryptoKey);
			FProvider = (Source as TElRSAKeyMaterial).FProvider;
			FProviderManager = (Source as TElRSAKeyMaterial).FProviderManager;
		}

		/// <summary>
		/// Maps the identifier's class to KeyFormat and copies its scheme settings into the key
		/// properties. PSS and OAEP also set MGFAlgorithm; an unknown identifier type throws.
		/// </summary>
		public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElRSAAlgorithmIdentifier)
				KeyFormat = TSBRSAKeyFormat.rsaPKCS1;
			else if (AlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier)
			{
				KeyFormat = TSBRSAKeyFormat.rsaPSS;
				HashAlgorithm = (AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).HashAlgorithm;
				MGFAlgorithm = (AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).MGF;
				SaltSize = (AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).SaltSize;
				TrailerField = (AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).TrailerField;
			}
			else if (AlgorithmIdentifier is TElRSAOAEPAlgorithmIdentifier)
			{
				KeyFormat = TSBRSAKeyFormat.rsaOAEP;
				HashAlgorithm = (AlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier).HashAlgorithm;
				MGFAlgorithm = (AlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier).MGF;
				StrLabel = (AlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier).StrLabel;
			}
			else throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		/// <summary>
		/// In both the PSS and OAEP branches the MGF hash is written from HashAlgorithm, because no
		/// separate MGF hash is stored on the key.
		/// </summary>
		public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElRSAAlgorithmIdentifier)
			{
				// nothing to do
			}
			else if (AlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier)
			{
				(AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).HashAlgorithm = HashAlgorithm;
				(AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).MGF = MGFAlgorithm;
				(AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).MGFHashAlgorithm = HashAlgorithm;
				(AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).SaltSize = SaltSize;
				(AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).TrailerField = TrailerField; 
			}
			else if (AlgorithmIdentifier is TElRSAOAEPAlgorithmIdentifier)
			{
				(AlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier).HashAlgorithm = HashAlgorithm;
				(AlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier).MGF = MGFAlgorithm;
				(AlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier).MGFHashAlgorithm = HashAlgorithm;
				(AlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier).StrLabel = StrLabel;
			}
			else throw new EElPublicKeyCryptoError("Invalid key parameters");
		}


		/// <summary>
		/// Accepts PEM, decoded with Passphrase, or raw bytes. The raw form goes to ImportPublic as
		/// is, so its format is whatever the provider accepts.
		/// </summary>
		public override void LoadPublic(byte[] Buffer, int Start, int Size)
		{
			Reset();

			byte[] Bts = null;
			string Header = null;

			int SizeOut;
			if (IsPEM(Buffer, Start, Size))
			{
				// PEM encoded
				byte[] Data = null;
				SBUtils.__Global.SetLength(ref Data, Size);
				SBUtils.__Global.SBMove(Buffer, Start, Data, 0, Size);

				SizeOut = 0;
				// The first decode call only measures the output; the second fills the buffer
				// sized to SizeOut. Only the second result is checked.
				SBPEM.__Global.Decode(Data, ref Bts, Passphrase, ref SizeOut, ref Header);
				SBUtils.__Global.SetLength(ref Bts, SizeOut);
				int Res = SBPEM.__Global.Decode(Data, ref Bts, Passphrase, ref SizeOut, ref Header);
				SBUtils.__Global.ReleaseArray(ref Data);
				if (Res != PEM_DECODE_RESULT_OK)
					throw new EElPublicKeyCryptoError("Invalid PEM data");
			}
			else
			{
				// raw data
				SBUtils.__Global.SetLength(ref Bts, Size);
				SBUtils.__Global.SBMove(Buffer, Start, Bts, 0, Size);
				SizeOut = Size;
			}

			FCryptoKey.ImportPublic(Bts, 0, SizeOut, null);
		}

		/// <summary>
		/// Builds a SubjectPublicKeyInfo-style blob with the rsaEncryption OID from a separate
		/// modulus and exponent, using two passes (measure, then fill), and loads it through the
		/// buffer overload. That overload calls Reset, so the format settings go back to their
		/// defaults.
		/// </summary>
		public void LoadPublic(byte[] Modulus, int ModulusStartIndex, int ModulusSize, byte[] Exponent, 
			int ExponentStartIndex, int ExponentSize)
		{
			byte[] Blob = null;
			int BlobSize = 0;
			SBRSA.__Global.EncodePublicKey(SBUtils.__Global.CloneArray(Modulus, ModulusStartIndex, ModulusSize),
				SBUtils.__Global.CloneArray(Exponent, ExponentStartIndex, ExponentSize), (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION, 
				ref Blob, ref BlobSize, false);
			SBUtils.__Global.SetLength(ref Blob, BlobSize);
			SBRSA.__Global.EncodePublicKey(SBUtils.__Global.CloneArray(Modulus, ModulusStartIndex, ModulusSize), 
				SBUtils.__Global.CloneArray(Exponent, ExponentStartIndex, ExponentSize), (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION, 
				ref Blob, ref BlobSize, false);
			LoadPublic(Blob, 0, BlobSize);
			SBUtils.__Global.ReleaseArray(ref Blob);
		}

		/// <summary>
		/// Private key load order: PEM is unwrapped first, then PKCS#8 is tried with Passphrase. If
		/// that succeeds, the inner key and its PSS/OAEP parameters are used. Otherwise, unless the
		/// password is wrong, the bytes are imported as a raw key.
		/// </summary>
		public override void LoadSecret(byte[] Buffer, int Start, int Size)
		{
			Reset();
			FKeyFormat = TSBRSAKeyFormat.rsaPKCS1;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;

			byte[] Bts = null;
			byte[] Data = null;
			string Header = null;

			int SizeOut;
			if (IsPEM(Buffer, Start, Size))
			{
				// PEM encoded
				SBUtils.__Global.SetLength(ref Data, Size);
				SBUtils.__Global.SBMove(Buffer, Start, Data, 0, Size);

				SizeOut = 0;
				SBPEM.__Global.Decode(Data, ref Bts, Passphrase, ref SizeOut, ref Header);
				SBUtils.__Global.SetLength(ref Bts, SizeOut);
				int Res = SBPEM.__Global.Decode(Data, ref Bts, Passphrase, ref SizeOut, ref Header);
				// The decoded PEM input is released with its second argument set to true, unlike
				// LoadPublic.
				SBUtils.__Global.ReleaseArray(ref Data, true);
				switch (Res)
				{
					case PEM_DECODE_RESULT_OK:
						break;
					case PEM_DECODE_RESULT_INVALID_PASSPHRASE:
						throw new EElPublicKeyCryptoError("Invalid passphrase");
					default:
						throw new EElPublicKeyCryptoError("Invalid PEM data");
				}
			}
			else
			{
				// raw data
				SBUtils.__Global.SetLength(ref Bts, Size);
				SBUtils.__Global.SBMove(Buffer, Start, Bts, 0, Size);
				SizeOut = Size;
			}

			SBPKCS8.TElPKCS8PrivateKey KI = new SBPKCS8.TElPKCS8PrivateKey();
			try
			{
				int Res = KI.LoadFromBuffer(Bts, 0, SizeOut, Passphrase);
				if (Res == PKCS8_RESULT_OK)
				{
					int Algorithm = SBConstants.__Global.GetPKAlgorithmByOID(KI.KeyAlgorithm);
					if ((Algorithm != PK_ALGORITHM_RSA) && (Algorithm != PK_ALGORITHM_RSAPSS) &&
						(Algorithm != PK_ALGORITHM_RSAOAEP))
						throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
					// The PKCS#8 payload replaces Bts so that ImportSecret sees only the inner RSA
					// key and not the wrapper.
					SizeOut = KI.KeyMaterial != null ? KI.KeyMaterial.Length : 0;
					SBUtils.__Global.SetLength(ref Bts, SizeOut);
					SBUtils.__Global.SBMove(KI.KeyMaterial, 0, Bts, 0, SizeOut);

					FCryptoKey.ImportSecret(Bts, 0, SizeOut, null);

					if (Algorithm == PK_ALGORITHM_RSAPSS)
					{
						// The parameter read result is ignored: on malformed parameters the preset
						// defaults (SHA-1, salt 20) are applied, not an error.
						int HA = 0, SS = 0, MGF = 0, MGFHA = 0, TF = 0;
						((TElRSAKeyMaterial.MetaClass)GetMetaClass()).ReadPSSParams(
								KI.KeyAlgorithmParams, 0, 
								KI.KeyAlgorithmParams != null ? KI.KeyAlgorithmParams.Length : 0, ref HA, ref SS,
								ref MGF, ref MGFHA, ref TF);
						SaltSize = SS;
						HashAlgorithm = HA;
						FKeyFormat = TSBRSAKeyFormat.rsaPSS;
					}
					else if (Algorithm == PK_ALGORITHM_RSAOAEP)
					{
						int HA = 0, MGFHA = 0;
						string Lbl = null;
						((TElRSAKeyMaterial.MetaClass)GetMetaClass()).ReadOAEPParams(
								KI.KeyAlgorithmParams, 0, KI.KeyAlgorithmParams != null ? KI.KeyAlgorithmParams.Length : 0,
								ref HA, ref MGFHA, ref Lbl);
						StrLabel = Lbl;
						HashAlgorithm = HA;
						FKeyFormat = TSBRSAKeyFormat.rsaOAEP;
					}
	
					// Marking the store format as PKCS#8 makes SaveSecret wrap the key again in
					// the same form.
					FStoreFormat = TSBKeyStoreFormat.ksfPKCS8;

					return;
				}
				else if (Res == PKCS8_RESULT_INVALID_PASSWORD)
					throw new EElPublicKeyCryptoError("Invalid passphrase");
			}
			finally
			{
				object TempKI = KI;
				SBUtils.__Global.FreeAndNil(ref TempKI);
				KI = (SBPKCS8.TElPKCS8PrivateKey)TempKI;
			}

			// This is reached when PKCS#8 parsing fails for any reason other than a bad password;
			// the bytes are then imported as a raw key.
			FCryptoKey.ImportSecret(Bts, 0, SizeOut, null);
		}

		/// <summary>
		/// Size is in and out: 0 asks for the needed length, a smaller nonzero value throws, and
		/// otherwise the data is copied to Buffer at Start and Size is set to the written length.
		/// </summary>
		public override void SavePublic(ref byte[] Buffer, int Start, ref int Size)
		{
			byte[] Bts = null, FoundBuffer = null;
			int FoundSize = 0;

			FCryptoKey.ExportPublic(ref Bts, 0, ref FoundSize, null);
			SBUtils.__Global.SetLength(ref FoundBuffer, FoundSize);
			FCryptoKey.ExportPublic(ref FoundBuffer, 0, ref FoundSize, null);
			SBUtils.__Global.SetLength(ref FoundBuffer, FoundSize);

			if (PEMEncode)
			{
				FoundSize = 0;
				SBPEM.__Global.Encode(FoundBuffer, ref Bts, ref FoundSize, "PUBLIC KEY", false, "");
				// PEM output length is measured first with FoundSize = 0; the real encode runs
				// only if the caller's Size can hold it.
				if (FoundSize <= Size)
				{
					SBUtils.__Global.SetLength(ref Bts, Size);
					if (!SBPEM.__Global.Encode(FoundBuffer, ref Bts, ref Size, "PUBLIC KEY", false, ""))
						throw new EElPublicKeyCryptoError("PEM write error");
					SBUtils.__Global.SBMove(Bts, 0, Buffer, Start, Size);
					SBUtils.__Global.ReleaseArray(ref Bts);
				}
				else if (Size == 0)
					Size = FoundSize;
				else
					throw new EElPublicKeyCryptoError("Output buffer is too small");
			}
			else
			{
				if (Size == 0)
					Size = FoundBuffer != null ? FoundBuffer.Length : 0;
				else if (Size < (FoundBuffer != null ? FoundBuffer.Length : 0))
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				else
				{
					Size = FoundBuffer != null ? FoundBuffer.Length : 0;
					SBUtils.__Global.SBMove(FoundBuffer, 0, Buffer, Start, Size);
				}
			}
		}

		/// <summary>
		/// The same Size protocol as SavePublic. With the PKCS#8 store format the key is rewrapped
		/// with 3DES and the algorithm OID/params of KeyFormat; the PSS params always use MGF1 and
		/// trailer 1. A non-empty Passphrase encrypts the PEM.
		/// </summary>
		public override void SaveSecret(ref byte[] Buffer, int Start, ref int Size)
		{
			byte[] Bts = null, FoundBuffer = null;
			int FoundSize = 0;

			FCryptoKey.ExportSecret(ref Bts, 0, ref FoundSize, null);
			SBUtils.__Global.SetLength(ref FoundBuffer, FoundSize);
			FCryptoKey.ExportSecret(ref FoundBuffer, 0, ref FoundSize, null);
			SBUtils.__Global.SetLength(ref FoundBuffer, FoundSize);
			if (FStoreFormat == TSBKeyStoreFormat.ksfPKCS8)
			{
				SBPKCS8.TElPKCS8PrivateKey KI = new SBPKCS8.TElPKCS8PrivateKey();
				KI.UseNewFeatures = true;
				KI.SymmetricAlgorithm = SB_ALGORITHM_CNT_3DES;
				KI.KeyMaterial = FoundBuffer;
				if (FKeyFormat == TSBRSAKeyFormat.rsaOAEP)
				{
					KI.KeyAlgorithm = (byte[])SBConstants.__Global.SB_OID_RSAOAEP;
					KI.KeyAlgorithmParams = ((TElRSAKeyMaterial.MetaClass)GetMetaClass()).WriteOAEPParams(
							this.HashAlgorithm, this.HashAlgorithm, this.StrLabel);
				}
				else if (FKeyFormat == TSBRSAKeyFormat.rsaPSS)
				{
					KI.KeyAlgorithm = (byte[])SBConstants.__Global.SB_OID_RSAPSS;
					KI.KeyAlgorithmParams = ((TElRSAKeyMaterial.MetaClass)GetMetaClass()).WritePSSParams(
							this.HashAlgorithm, this.SaltSize, SB_ALGORITHM_MGF1, PSS_TRAILER_FIELD_BC);
				}
				else
				{
					KI.KeyAlgorithm = (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION;
					KI.KeyAlgorithmParams = SBASN1.__Global.WriteNULL();
				}
				FoundSize = 0;
				// Buffer reuse: FoundBuffer, which already holds the exported key and is also
				// KI.KeyMaterial, is passed as the output of the measuring call before it is
				// resized.
				KI.SaveToBuffer(FoundBuffer, 0, ref FoundSize, Passphrase, false);
				SBUtils.__Global.SetLength(ref FoundBuffer, FoundSize);
				KI.SaveToBuffer(FoundBuffer, 0, ref FoundSize, Passphrase, false);
				SBUtils.__Global.SetLength(ref FoundBuffer, FoundSize);
			}
			if (PEMEncode)
			{
				FoundSize = 0;
				bool NeedEncode = false;
				if ((Passphrase != null ? Passphrase.Length : 0) > 0)
					NeedEncode = true;
				SBPEM.__Global.Encode(FoundBuffer, ref Bts, ref FoundSize, "RSA PRIVATE KEY", NeedEncode, Passphrase);
				if (FoundSize <= Size)
				{
					SBUtils.__Global.SetLength(ref Bts, Size);
					if (!SBPEM.__Global.Encode(FoundBuffer, ref Bts, ref Size, "RSA PRIVATE KEY", NeedEncode, Passphrase))
						throw new EElPublicKeyCryptoError("PEM write error");
					SBUtils.__Global.SBMove(Bts, 0, Buffer, Start, Size);
					SBUtils.__Global.ReleaseArray(ref Bts);
				}
				else if (Size == 0)
					Size = FoundSize;
				else
					throw new EElPublicKeyCryptoError("Output buffer is too small");
			}
			else
			{
				if (Size == 0)
					Size = FoundBuffer != null ? FoundBuffer.Length : 0;
				else if (Size < (FoundBuffer != null ? FoundBuffer.Length : 0))
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				else
				{
					Size = FoundBuffer != null ? FoundBuffer.Length : 0;
					SBUtils.__Global.SBMove(FoundBuffer, 0, Buffer, Start, Size);
				}
			}
		}

		/// <summary>
		/// XML fields are read by position (0 Modulus, 1 Exponent, 2 D, 3 P, 4 Q, 5 DP, 6 DQ, 7
		/// InverseQ). Modulus and exponent are required. The richest complete form decides the
		/// import: CRT fields, then P/Q with the other values computed, then D only, then public
		/// only.
		/// </summary>
		public override void LoadFromXML(string Str)
		{
			Clear();
			byte[][] Info = __Global.ParseXmlString(Str, "RSAKeyValue", __Global.xmlRSAParamNames);

			if ((Info == null) || (Info.Length != 8) || (Info[0] == null) || (Info[0].Length == 0) ||
				(Info[1] == null) || (Info[1].Length == 0))
				throw new EElPublicKeyCryptoError("Invalid XML string");

			byte[] FoundBuffer = null;
			int FoundSize = 0;
			if ((Info[5] != null && Info[5].Length > 0) || (Info[6] != null && Info[6].Length > 0) ||
				(Info[7] != null && Info[7].Length > 0))
			{
				// secret key
				SBRSA.__Global.EncodePrivateKey(Info[0], Info[1], Info[2], Info[3], Info[4], Info[5], Info[6], Info[7],
					ref FoundBuffer, ref FoundSize);
				SBUtils.__Global.SetLength(ref FoundBuffer, FoundSize);
				if (!SBRSA.__Global.EncodePrivateKey(Info[0], Info[1], Info[2], Info[3], Info[4], Info[5], Info[6], Info[7],
					                         ref FoundBuffer, ref FoundSize))
					throw new EElPublicKeyCryptoError("Invalid secret key");
				FCryptoKey.ImportSecret(FoundBuffer, 0, FoundSize, null);
			}
			else if ((Info[3] != null && Info[3].Length > 0) || (Info[4] != null && Info[4].Length > 0))
			{
				// When only P and/or Q are present, the overload below computes D if needed plus
				// the CRT values. D may be null here, giving size 0, which triggers that
				// computation.
				EncodePrivateKey(Info[0], 0, Info[0].Length, Info[1], 0, Info[1].Length, 
					Info[2], 0, Info[2] != null ? Info[2].Length : 0,
					Info[3], 0, Info[3] != null ? Info[3].Length : 0, Info[4], 0, Info[4] != null ? Info[4].Length : 0,
					ref FoundBuffer, 0, ref FoundSize);
				SBUtils.__Global.SetLength(ref FoundBuffer, FoundSize);
				if (!EncodePrivateKey(Info[0], 0, Info[0].Length, Info[1], 0, Info[1].Length, 
					Info[2], 0, Info[2] != null ? Info[2].Length : 0,
					Info[3], 0, Info[3] != null ? Info[3].Length : 0, Info[4], 0, Info[4] != null ? Info[4].Length : 0,
					ref FoundBuffer, 0, ref FoundSize))
					throw new EElPublicKeyCryptoError("Invalid secret key");
				FCryptoKey.ImportSecret(FoundBuffer, 0, FoundSize, null);
			}
			else if (Info[2] != null && Info[2].Length > 0)
			{
				SBRSA.__Global.EncodePrivateKey(Info[0], Info[1], Info[2], 
					ref FoundBuffer, ref FoundSize);
				SBUtils.__Global.SetLength(ref FoundBuffer, FoundSize);
				if (!SBRSA.__Global.EncodePrivateKey(Info[0], Info[1], Info[2],
					ref FoundBuffer, ref FoundSize))
					throw new EElPublicKeyCryptoError("Invalid secret key");
				FCryptoKey.ImportSecret(FoundBuffer, 0, FoundSize, null);
			}
			else
			{
				// public key
				SBRSA.__Global.EncodePublicKey(Info[0], Info[1], (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION, 
					ref FoundBuffer, ref FoundSize, false);
				SBUtils.__Global.SetLength(ref FoundBuffer, FoundSize);
				if (!SBRSA.__Global.EncodePublicKey(Info[0], Info[1], (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION, 
					                        ref FoundBuffer, ref FoundSize, false))
					throw new EElPublicKeyCryptoError("Invalid public key");
				FCryptoKey.ImportPublic(FoundBuffer, 0, FoundSize, null);
			}

			SBUtils.__Global.ReleaseArray(ref FoundBuffer);
		}

		/// <summary>
		/// Returns the .NET RSAKeyValue XML form in Base64. With a secret key and
		/// IncludePrivateKey, all CRT fields are written when the blob decodes, or only N/E/D
		/// otherwise. Without a key an empty string is returned.
		/// </summary>
		public override string SaveToXML(bool IncludePrivateKey = false)
		{
			string result;

			byte[] N = null;
			byte[] E = null;
			byte[] D = null;
			byte[] P = null;
			byte[] Q = null;
			byte[] DP = null;
			byte[] DQ = null;
			byte[] C = null;
			byte[] FoundBuffer = null;
			try
			{
				result = "";
				if (IncludePrivateKey && SecretKey)
				{
					int FoundSize = 0;
					FCryptoKey.ExportSecret(ref FoundBuffer, 0, ref FoundSize, null);
					SBUtils.__Global.SetLength(ref FoundBuffer, FoundSize);
					FCryptoKey.ExportSecret(ref FoundBuffer, 0, ref FoundSize, null);
					SBUtils.__Global.SetLength(ref FoundBuffer, FoundSize);
					if (FoundSize <= 0)
						throw new EElPublicKeyCryptoError("Invalid secret key");
					int NSize = 0, ESize = 0, DSize = 0, PSize = 0, QSize = 0, DPSize = 0, DQSize = 0, CSize = 0;
					SBRSA.__Global.DecodePrivateKey(FoundBuffer, ref N, ref NSize, ref E, ref ESize, ref D, ref DSize,
						ref P, ref PSize, ref Q, ref QSize, ref DP, ref DPSize, ref DQ, ref DQSize, ref C, ref CSize);
					SBUtils.__Global.SetLength(ref N, NSize);
					SBUtils.__Global.SetLength(ref E, ESize);
					SBUtils.__Global.SetLength(ref D, DSize);
					SBUtils.__Global.SetLength(ref P, PSize);
					SBUtils.__Global.SetLength(ref Q, QSize);
					SBUtils.__Global.SetLength(ref DP, DPSize);
					SBUtils.__Global.SetLength(ref DQ, DQSize);
					SBUtils.__Global.SetLength(ref C, CSize);

					if (SBRSA.__Global.DecodePrivateKey(FoundBuffer, ref N, ref NSize, ref E, ref ESize, ref D, ref DSize,
						ref P, ref PSize, ref Q, ref QSize, ref DP, ref DPSize, ref DQ, ref DQSize, ref C, ref CSize))
					{
						SBUtils.__Global.SetLength(ref N, NSize);
						SBUtils.__Global.SetLength(ref E, ESize);
						SBUtils.__Global.SetLength(ref D, DSize);
						SBUtils.__Global.SetLength(ref P, PSize);
						SBUtils.__Global.SetLength(ref Q, QSize);
						SBUtils.__Global.SetLength(ref DP, DPSize);
						SBUtils.__Global.SetLength(ref DQ, DQSize);
						SBUtils.__Global.SetLength(ref C, CSize);
						result = string.Format("<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent><D>{2}</D><P>{3}</P><Q>{4}</Q><DP>{5}</DP><DQ>{6}</DQ><InverseQ>{7}</InverseQ></RSAKeyValue>",
							__Global.ConvertToBase64String(N), __Global.ConvertToBase64String(E),
							__Global.ConvertToBase64String(D), __Global.ConvertToBase64String(P),
							__Global.ConvertToBase64String(Q), __Global.ConvertToBase64String(DP),
							__Global.ConvertToBase64String(DQ), __Global.ConvertToBase64String(C));
					}
					else
					{
						result = string.Format("<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent><D>{2}</D></RSAKeyValue>",
							__Global.ConvertToBase64String(PublicModulus), __Global.ConvertToBase64String(PublicExponent),
							__Global.ConvertToBase64String(PrivateExponent));
					}
				}
				else if (PublicKey)
				{
					result = string.Format("<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent></RSAKeyValue>",
						__Global.ConvertToBase64String(PublicModulus), __Global.ConvertToBase64String(PublicExponent));
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref N, ref E, ref D, ref P, ref Q, ref DP, ref DQ, ref C, ref FoundBuffer);
			}
			return result;
		}

		public bool EncodePublicKey(byte[] PublicModulus, byte[] PublicExponent, 
			byte[] AlgID, ref byte[] OutBuffer, ref int OutSize, bool InnerValuesOnly = false)
		{
			return SBRSA.__Global.EncodePublicKey(PublicModulus, PublicExponent, AlgID, ref OutBuffer, ref OutSize, InnerValuesOnly);
		}

		public bool EncodePrivateKey(byte[] PublicModulus, byte[] PublicExponent, byte[] 
			PrivateExponent, ref byte[] OutBuffer, ref int OutSize)
		{
			return SBRSA.__Global.EncodePrivateKey(PublicModulus, PublicExponent, PrivateExponent, ref OutBuffer, ref OutSize);
		}

		/// <summary>
		/// Copies each slice and encodes a full PKCS#1 private key. OutSize must already hold the
		/// capacity: the temporary blob is sized from it, and the result is copied into OutBuffer
		/// at OutIndex.
		/// </summary>
		public bool EncodePrivateKey(byte[] N, int NIndex, int NSize, byte[] E, int EIndex, 
			int ESize, byte[] D, int DIndex, int DSize, byte[] P, int PIndex, int PSize, byte[] Q, 
			int QIndex, int QSize, byte[] DP, int DPIndex, int DPSize, byte[] DQ, int DQIndex, int DQSize,
			byte[] QInv, int QInvIndex, int QInvSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			byte[] Blob = null;
			byte[] Nb, Eb, Db, Pb, Qb, DPb, DQb, QInvb;
			Nb = default(byte[]);
			Eb = default(byte[]); 
			Db = default(byte[]); 
			Pb = default(byte[]); 
			Qb = default(byte[]); 
			DPb = default(byte[]); 
			DQb = default(byte[]);
			QInvb = default(byte[]);
			try
			{
				Nb = SBStrUtils.__Global.Copy(N, NIndex, NSize);
				Eb = SBStrUtils.__Global.Copy(E, EIndex, ESize);
				Db = SBStrUtils.__Global.Copy(D, DIndex, DSize);
				Pb = SBStrUtils.__Global.Copy(P, PIndex, PSize);
				Qb = SBStrUtils.__Global.Copy(Q, QIndex, QSize);
				DPb = SBStrUtils.__Global.Copy(DP, DPIndex, DPSize);
				DQb = SBStrUtils.__Global.Copy(DQ, DQIndex, DQSize);
				QInvb = SBStrUtils.__Global.Copy(QInv, QInvIndex, QInvSize);
				SBUtils.__Global.SetLength(ref Blob, OutSize);
				if (SBRSA.__Global.EncodePrivateKey(Nb, Eb, Db, Pb, Qb, DPb, DQb, QInvb, ref Blob, ref OutSize))
				{
					SBUtils.__Global.SBMove(Blob, 0, OutBuffer, OutIndex, OutSize);
					return true;
				}
				else
					return false;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Nb, ref Eb, ref Db, ref Pb, ref Qb, ref DPb, ref DQb, ref QInvb, ref Blob);
			}
		}

		/// <summary>
		/// Derives the missing CRT values from P and Q. When DSize is 0, D comes from the GCD
		/// routine applied to E and (p-1)(q-1); for example, p=5, q=11, e=3 gives phi=40 and d=27.
		/// </summary>
		public bool EncodePrivateKey(byte[] N, int NIndex, int NSize, byte[] E, int EIndex, int ESize,
			byte[] D, int DIndex, int DSize, byte[] P, int PIndex, int PSize, byte[] Q, int QIndex,
			int QSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			byte[] p = null;
			byte[] q = null;
			byte[] dp = null;
			byte[] dq = null;

			TLInt BigP;
			SBMath.__Global.LCreate(out BigP);
			TLInt BigQ;
			SBMath.__Global.LCreate(out BigQ);
			TLInt DP;
			SBMath.__Global.LCreate(out DP);
			TLInt DQ;
			SBMath.__Global.LCreate(out DQ);
			TLInt BigD;
			SBMath.__Global.LCreate(out BigD);
			TLInt BigGCD;
			SBMath.__Global.LCreate(out BigGCD);
			TLInt PHI;
			SBMath.__Global.LCreate(out PHI);

			try
			{
				SBUtils.__Global.PointerToLInt(ref BigP, P, PIndex, PSize);
				SBUtils.__Global.PointerToLInt(ref BigQ, Q, QIndex, QSize);
				if (DSize == 0)
				{
					// must calc D
					SBMath.__Global.LCopy(ref DP, BigP);
					SBMath.__Global.LCopy(ref DQ, BigQ);
					SBMath.__Global.LDec(ref DP);
					SBMath.__Global.LDec(ref DQ);
					SBMath.__Global.LMult(DP, DQ, ref PHI);
					SBUtils.__Global.PointerToLInt(ref DP, E, EIndex, ESize);
					SBMath.__Global.LGCD(DP, PHI, ref DQ, ref BigD);
				}
				else
					SBUtils.__Global.PointerToLInt(ref BigD, D, DIndex, DSize);
				// This GCD call leaves the CRT coefficient in BigGCD (its cofactor output), the
				// same ordering as the InverseQ field, with PHI reused as scratch.
				SBMath.__Global.LGCD(BigQ, BigP, ref PHI, ref BigGCD);
				SBMath.__Global.LDec(ref BigP);
				SBMath.__Global.LDec(ref BigQ);
				SBMath.__Global.LModEx(BigD, BigP, ref DP);
				SBMath.__Global.LModEx(BigD, BigQ, ref DQ);
				// Limb counts times 4 give byte sizes, because TLInt stores 32-bit words.
				int PSize1 = DP.Length * 4, QSize1 = DQ.Length * 4, GCDSize = BigGCD.Length * 4, DSize1 = BigD.Length * 4;
				SBUtils.__Global.SetLength(ref p, PSize1);
				SBUtils.__Global.SetLength(ref q, QSize1);
				SBUtils.__Global.SetLength(ref dp, GCDSize);
				SBUtils.__Global.SetLength(ref dq, DSize1);
				SBUtils.__Global.LIntToPointer(DP, ref p, ref PSize1);
				SBUtils.__Global.LIntToPointer(DQ, ref q, ref QSize1);
				SBUtils.__Global.LIntToPointer(BigGCD, ref dp, ref GCDSize);
				SBUtils.__Global.LIntToPointer(BigD, ref dq, ref DSize1);

				// Argument mapping: dq holds D, p holds D mod (P-1), q holds D mod, and dp
				// holds the coefficient. The buffer names do not match their contents.
				return EncodePrivateKey(N, NIndex, NSize, E, EIndex, ESize, dq, 0, DSize1, P, PIndex, PSize, Q, QIndex, QSize, p, 0,
					PSize1, q, 0, QSize1, dp, 0, GCDSize, ref OutBuffer, OutIndex, ref OutSize);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref BigP);
				SBMath.__Global.LDestroy(ref BigQ);
				SBMath.__Global.LDestroy(ref DP);
				SBMath.__Global.LDestroy(ref DQ);
				SBMath.__Global.LDestroy(ref BigD);
				SBMath.__Global.LDestroy(ref BigGCD);
				SBMath.__Global.LDestroy(ref PHI);
				SBUtils.__Global.ReleaseArrays(ref p, ref q, ref dp, ref dq);
			}
		}

		/// <summary>
		/// NSize, ESize and DSize are in and out: they give the capacity of the temporary buffers
		/// and return the decoded lengths, which are copied to the caller's arrays at the given
		/// indexes.
		/// </summary>
		public bool DecodePrivateKey(byte[] Blob, int BlobIndex, int BlobSize, 
			ref byte[] N, int NIndex, ref int NSize, ref byte[] E, int EIndex, ref int ESize, ref byte[] D, 
			int DIndex, ref int DSize)
		{
			byte[] N1 = null;
			byte[] E1 = null;
			byte[] D1 = null;
			byte[] bt = default(byte[]);
			
			try
			{
				bt = SBStrUtils.__Global.Copy(Blob, BlobIndex, BlobSize);
				SBUtils.__Global.SetLength(ref N1, NSize);
				SBUtils.__Global.SetLength(ref E1, ESize);
				SBUtils.__Global.SetLength(ref D1, DSize);

				if (SBRSA.__Global.DecodePrivateKey(bt, ref N1, ref NSize, ref E1, ref ESize, ref D1, ref DSize))
				{
					SBUtils.__Global.SBMove(N1, 0, N, NIndex, NSize);
					SBUtils.__Global.SBMove(E1, 0, E, EIndex, ESize);
					SBUtils.__Global.SBMove(D1, 0, D, DIndex, DSize);
					return true;
				}
				else
					return false;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref N1, ref E1, ref D1, ref bt);
			}
		}

		public bool DecodePrivateKey(byte[] Blob, int BlobIndex, int BlobSize, 
			ref byte[] N, int NIndex, ref int NSize, ref byte[] E, int EIndex, ref int ESize, ref byte[] D, int DIndex, 
			ref int DSize, ref byte[] P, int PIndex, ref int PSize, ref byte[] Q, int QIndex, ref int QSize, 
			ref byte[] DP, int DPIndex, ref int DPSize, ref byte[] DQ, int DQIndex, ref int DQSize, 
			ref byte[] QInv, int QInvIndex, ref int QInvSize)
		{
			byte[] N1 = null;
			byte[] E1 = null;
			byte[] D1 = null;
			byte[] P1 = null;
			byte[] Q1 = null;
			byte[] DP1 = null;
			byte[] DQ1 = null;
			byte[] QInv1 = null;
			byte[] Blob1 = default(byte[]);
			
			try
			{
				Blob1 = SBStrUtils.__Global.Copy(Blob, BlobIndex, BlobSize);
				SBUtils.__Global.SetLength(ref N1, NSize);
				SBUtils.__Global.SetLength(ref E1, ESize);
				SBUtils.__Global.SetLength(ref D1, DSize);
				SBUtils.__Global.SetLength(ref P1, PSize);
				SBUtils.__Global.SetLength(ref Q1, QSize);
				SBUtils.__Global.SetLength(ref DP1, DPSize);
				SBUtils.__Global.SetLength(ref DQ1, DQSize);
				SBUtils.__Global.SetLength(ref QInv1, QInvSize);
				if (SBRSA.__Global.DecodePrivateKey(Blob1, ref N1, ref NSize, ref E1, ref ESize, ref D1, ref DSize,
					                    ref P1, ref PSize, ref Q1, ref QSize, ref DP1, ref DPSize, ref DQ1, ref DQSize,
					                    ref QInv1, ref QInvSize))
				{
					SBUtils.__Global.SBMove(N1, 0, N, NIndex, NSize);
					SBUtils.__Global.SBMove(E1, 0, E, EIndex, ESize);
					SBUtils.__Global.SBMove(D1, 0, D, DIndex, DSize);
					SBUtils.__Global.SBMove(P1, 0, P, PIndex, PSize);
					SBUtils.__Global.SBMove(Q1, 0, Q, QIndex, QSize);
					SBUtils.__Global.SBMove(DP1, 0, DP, DPIndex, DPSize);
					SBUtils.__Global.SBMove(DQ1, 0, DQ, DQIndex, DQSize);
					SBUtils.__Global.SBMove(QInv1, 0, QInv, QInvIndex, QInvSize);
					return true;
				}
				else
					return false;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref N1, ref E1, ref D1, ref P1, ref Q1, ref DP1, ref DQ1, ref QInv1, ref Blob1);
			}
		}


		public static byte[] WritePSSParams(int HashAlgorithm, int SaltSize, int MGFAlgorithm, int TrailerField)
		{
			return TElRSAKeyMaterial.MetaClass.fInstance.WritePSSParams(HashAlgorithm, SaltSize, MGFAlgorithm, TrailerField);
		}

		public static bool ReadPSSParams(byte[] InBuffer, int InBufferStart, int InBufferSize, ref int HashAlgorithm, ref int SaltSize,
			ref int MGF, ref int MGFHashAlgorithm, ref int TrailerField)
		{
			return TElRSAKeyMaterial.MetaClass.fInstance.ReadPSSParams(InBuffer, InBufferStart, InBufferSize,
					ref HashAlgorithm, ref SaltSize, ref MGF, ref MGFHashAlgorithm, ref TrailerField);
		}

		public static byte[] WriteOAEPParams(int HashAlgorithm, int MGFHashAlgorithm, string StrLabel)
		{
			return TElRSAKeyMaterial.MetaClass.fInstance.WriteOAEPParams(HashAlgorithm, MGFHashAlgorithm, StrLabel);
		}

		public static bool ReadOAEPParams(byte[] InBuffer, int InBufferStart, int InBufferSize, ref int HashAlgorithm, ref int MGFHashAlgorithm, ref string StrLabel)
		{
			return TElRSAKeyMaterial.MetaClass.fInstance.ReadOAEPParams(InBuffer, InBufferStart, InBufferSize, ref HashAlgorithm, ref MGFHashAlgorithm, ref StrLabel);
		}

		public override SBCustomCrypto.TElKeyMaterial Clone()
		{
			SBCustomCrypto.TElKeyMaterial result = new TElRSAKeyMaterial(FProvider);
			result.Assign(this);
			return result;
		}

		/// <summary>
		/// Keys that are both secret are compared in full by the provider unless PublicOnly is set.
		/// Otherwise the MGF algorithm, key format, modulus and exponent must all match. A
		/// public/non-public mismatch is always unequal.
		/// </summary>
		public override bool Equals(SBCustomCrypto.TElKeyMaterial Source, bool PublicOnly)
		{
			byte[] sM = null;
			byte[] m = null;
			SBUtils.__Global.SetLength(ref sM, 0);
			SBUtils.__Global.SetLength(ref m, 0);

			bool result = false;
			if (!(Source is TElRSAKeyMaterial))
				return result;

			if (CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
				return result;
			
			if ((CryptoKey.IsSecret && Source.CryptoKey.IsSecret) && !PublicOnly)
			{
				result = CryptoKey.Equals(Source.CryptoKey, false, null);
				return result;
			}

			result = true;

			result = result && (this.GetMGFAlgorithm() == (Source as TElRSAKeyMaterial).GetMGFAlgorithm()) &&
				((int)KeyFormat == (int)(Source as TElRSAKeyMaterial).KeyFormat);

			sM = (Source as TElRSAKeyMaterial).GetM();
			m = this.GetM();
			result = result && (((sM != null) ? sM.Length : 0) == ((m != null) ? m.Length : 0)) &&
				(SBUtils.__Global.CompareMem(m, 0, sM, 0, (m != null) ? m.Length : 0));

			sM = (Source as TElRSAKeyMaterial).GetE();
			m = this.GetE();
			result = result && (((sM != null) ? sM.Length : 0) == ((m != null) ? m.Length : 0)) &&
				(SBUtils.__Global.CompareMem(m, 0, sM, 0, (m != null) ? m.Length : 0));

			SBUtils.__Global.ReleaseArrays(ref sM, ref m);
			return result;
		}

		public override bool Matches(SBCustomCrypto.TElKeyMaterial Source)
		{
			bool result;
			if (Source is TElRSAKeyMaterial)
				result = CryptoKey.Matches(Source.CryptoKey, null);
			else
				result = false;
			return result;
		}

		public override void ClearSecret()
		{
			FCryptoKey.ClearSecret();
		}

		public override void ClearPublic()
		{
			FCryptoKey.ClearPublic();
		}

		public bool PEMEncode
		{
			set
			{
				SetPEMEncode(value);
			}
			get
			{
				return FPEMEncode;
			}
		}
		
		public string StrLabel
		{
			set
			{
				SetStrLabel(value);
			}
			get
			{
				return GetStrLabel();
			}
		}

		public int SaltSize
		{
			set
			{
				SetSaltSize(value);
			}
			get
			{
				return GetSaltSize();
			}
		}

		public int MGFAlgorithm
		{
			set
			{
				SetMGFAlgorithm(value);
			}
			get
			{
				return GetMGFAlgorithm();
			}
		}

		public int TrailerField
		{
			set
			{
				SetTrailerField(value); 
			}
			get
			{
				return GetTrailerField();
			}
		}

		public int HashAlgorithm
		{
			set
			{
				SetHashAlgorithm(value); 
			}
			get
			{
				return GetHashAlgorithm();
			}
		}

		public bool RawPublicKey
		{
			set
			{
				SetRawPublicKey(value); 
			}
			get
			{
				return GetRawPublicKey();
			}
		}

		// read-only
		public byte[] PublicModulus
		{
			get
			{
				return GetM();
			}
		}
		
		public byte[] PublicExponent
		{
			get
			{
				return GetE();
			}
		}
		
		public byte[] PrivateExponent
		{
			get
			{
				return GetD();
			}
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElRSAKeyMaterial.MetaClass.fInstance;
		}
	}
}
