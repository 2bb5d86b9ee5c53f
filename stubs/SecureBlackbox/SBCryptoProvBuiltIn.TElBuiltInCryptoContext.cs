// Replacement for the lost TElBuiltInCryptoContext of the SBCryptoProvBuiltIn unit: the context
// object the built-in provider hands out from EncryptInit/DecryptInit/SignInit/VerifyInit/
// HashInit. It wraps one built-in engine (symmetric cipher, public-key crypto or hash function),
// chosen by the algorithm class, passes the context properties on to it, and keeps the spool the
// provider fills for public-key encryption. The provider itself drives the engine (see
// builtin_provider.pas.cs / builtin_provider.inc.cs).
using System;
using System.Runtime.InteropServices;
using SBCryptoProv;
using SBCryptoProvBuiltInSym;
using SBCryptoProvBuiltInPKI;
using SBCryptoProvBuiltInHash;

namespace SBCryptoProvBuiltIn
{
	[ComVisible(true)]
	public class TElBuiltInCryptoContext : TElCustomCryptoContext
	{
		internal int FAlgorithm;
		internal int FMode;
		internal TElCustomCryptoKey FKey;
		internal TSBBuiltInCryptoContextType FContextType;
		internal TSBBuiltInCryptoContextOperation FOperation;
		internal byte[] FSpool;
		internal TElBuiltInSymmetricCrypto FSymCrypto;
		internal TElBuiltInPublicKeyCrypto FPKICrypto;
		internal TElBuiltInHashFunction FHashFunction;

		public TElBuiltInCryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key, TElBuiltInCryptoProvider Prov, TElCPParameters Params)
		{
			FProvider = Prov;
			FAlgorithm = Algorithm;
			FMode = Mode;
			FKey = Key;
			Init(Params);
		}

		public TElBuiltInCryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElBuiltInCryptoProvider Prov, TElCPParameters Params)
			: this(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode, Key, Prov, Params)
		{
		}

		/// <summary>
		/// The context mode codes are TElSymmetricCrypto's (1 ECB, 2 CBC, 3 CFB8, 4 CTR, 6 CCM,
		/// 7 GCM, 8 ChaCha20-Poly1305); the built-in engines number their modes differently.
		/// </summary>
		internal static TSBBuiltInSymmetricCryptoMode ModeToBuiltIn(int Mode)
		{
			switch (Mode)
			{
				case 1: return TSBBuiltInSymmetricCryptoMode.cmECB;
				case 2: return TSBBuiltInSymmetricCryptoMode.cmCBC;
				case 3: return TSBBuiltInSymmetricCryptoMode.cmCFB8;
				case 4: return TSBBuiltInSymmetricCryptoMode.cmCTR;
				case 6: return TSBBuiltInSymmetricCryptoMode.cmCCM;
				case 7: return TSBBuiltInSymmetricCryptoMode.cmGCM;
				case 8: return TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305;
				default: return TSBBuiltInSymmetricCryptoMode.cmDefault;
			}
		}

		internal static TElBuiltInPublicKeyCrypto.MetaClass[] PublicKeyClasses()
		{
			return new TElBuiltInPublicKeyCrypto.MetaClass[] {
				TElBuiltInRSAPublicKeyCrypto.MetaClass.Instance, TElBuiltInDSAPublicKeyCrypto.MetaClass.Instance,
				TElBuiltInElgamalPublicKeyCrypto.MetaClass.Instance, TElBuiltInGOST94PublicKeyCrypto.MetaClass.Instance,
				TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance, TElBuiltInDHPublicKeyCrypto.MetaClass.Instance,
				TElBuiltInECDHPublicKeyCrypto.MetaClass.Instance, TElBuiltInGOST2001PublicKeyCrypto.MetaClass.Instance,
				TElBuiltInEdDSAPublicKeyCrypto.MetaClass.Instance };
		}

		internal static TElBuiltInPublicKeyCrypto.MetaClass MetaClassByPKAlgorithm(int Algorithm)
		{
			switch (Algorithm)
			{
				case SBConstants.__Global.SB_ALGORITHM_PK_RSA: return TElBuiltInRSAPublicKeyCrypto.MetaClass.Instance;
				case SBConstants.__Global.SB_ALGORITHM_PK_DSA: return TElBuiltInDSAPublicKeyCrypto.MetaClass.Instance;
				case SBConstants.__Global.SB_ALGORITHM_PK_ELGAMAL: return TElBuiltInElgamalPublicKeyCrypto.MetaClass.Instance;
				case SBConstants.__Global.SB_ALGORITHM_PK_GOST_R3410_1994: return TElBuiltInGOST94PublicKeyCrypto.MetaClass.Instance;
				case SBConstants.__Global.SB_ALGORITHM_PK_EC:
				case SBConstants.__Global.SB_ALGORITHM_PK_ECDSA: return TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance;
				case SBConstants.__Global.SB_ALGORITHM_PK_DH: return TElBuiltInDHPublicKeyCrypto.MetaClass.Instance;
				case SBConstants.__Global.SB_ALGORITHM_PK_ECDH: return TElBuiltInECDHPublicKeyCrypto.MetaClass.Instance;
				case SBConstants.__Global.SB_ALGORITHM_PK_GOST_R3410_2001: return TElBuiltInGOST2001PublicKeyCrypto.MetaClass.Instance;
				case SBConstants.__Global.SB_ALGORITHM_PK_EDDSA: return TElBuiltInEdDSAPublicKeyCrypto.MetaClass.Instance;
				default: return null;
			}
		}

		/// <summary>
		/// Creates the engine for the algorithm class, hands it the key, then applies Params in
		/// index order (a later duplicate wins).
		/// </summary>
		protected internal void Init(TElCPParameters Params)
		{
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
			{
				FContextType = TSBBuiltInCryptoContextType.ctSymmetric;
				TElBuiltInSymmetricCryptoFactory Factory = (FProvider as TElBuiltInCryptoProvider).CreateSymmetricCryptoFactory() as TElBuiltInSymmetricCryptoFactory;
				try
				{
					FSymCrypto = Factory.CreateInstance(FAlgorithm, ModeToBuiltIn(FMode));
				}
				finally
				{
					object __tmpObj = Factory;
					SBUtils.__Global.FreeAndNil(ref __tmpObj);
				}
				if (FSymCrypto == null)
					throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", FAlgorithm);
				FSymCrypto.KeyMaterial = FKey;
			}
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
			{
				FContextType = TSBBuiltInCryptoContextType.ctPublicKey;
				// The provider-level algorithm ids (SB_ALGORITHM_PK_*) select the engine class
				// and its default form; the classes' own IsAlgorithmSupported(int) speak in
				// certificate algorithm ids, which are tried after.
				TElBuiltInPublicKeyCrypto.MetaClass ByPKId = MetaClassByPKAlgorithm(FAlgorithm);
				if (ByPKId != null)
					FPKICrypto = (TElBuiltInPublicKeyCrypto)ByPKId.@new();
				else
				{
					foreach (TElBuiltInPublicKeyCrypto.MetaClass Cls in PublicKeyClasses())
					{
						if (Cls.IsAlgorithmSupported(FAlgorithm))
						{
							FPKICrypto = (TElBuiltInPublicKeyCrypto)Cls.@new(FAlgorithm);
							break;
						}
					}
				}
				if (FPKICrypto == null)
					throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", FAlgorithm);
				FPKICrypto.KeyMaterial = FKey;
			}
			else if (SBConstants.__Global.IsHashAlgorithm(FAlgorithm) || SBConstants.__Global.IsMACAlgorithm(FAlgorithm))
			{
				FContextType = TSBBuiltInCryptoContextType.ctHash;
				FHashFunction = new TElBuiltInHashFunction(FAlgorithm, Params, FKey);
			}
			else
				throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", FAlgorithm);
			FOperation = TSBBuiltInCryptoContextOperation.ccoUndefined;
			if ((Params != null) && (FContextType != TSBBuiltInCryptoContextType.ctHash))
			{
				for (int i = 0; i <= Params.Count - 1; i++)
					SetContextProp(Params.get_OIDs(i), Params[i]);
			}
		}

		public override void Destroy()
		{
			object __tmpObj = FSymCrypto;
			SBUtils.__Global.FreeAndNil(ref __tmpObj);
			FSymCrypto = null;
			__tmpObj = FPKICrypto;
			SBUtils.__Global.FreeAndNil(ref __tmpObj);
			FPKICrypto = null;
			__tmpObj = FHashFunction;
			SBUtils.__Global.FreeAndNil(ref __tmpObj);
			FHashFunction = null;
			SBUtils.__Global.ReleaseArray(ref FSpool);
			base.Destroy();
		}

		protected internal override int GetAlgorithm()
		{
			return FAlgorithm;
		}

		protected internal override int GetAlgorithmClass()
		{
			return FProvider.GetAlgorithmClass(FAlgorithm);
		}

		protected internal override int GetKeySize()
		{
			if (FContextType == TSBBuiltInCryptoContextType.ctSymmetric)
				return FSymCrypto.KeySize;
			else if (FKey != null)
				return FKey.Bits;
			else
				return 0;
		}

		protected internal override void SetKeySize(int Value)
		{
			throw new EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}

		protected internal override int GetBlockSize()
		{
			if (FContextType == TSBBuiltInCryptoContextType.ctSymmetric)
				return FSymCrypto.BlockSize;
			else
				return 0;
		}

		protected internal override void SetBlockSize(int Value)
		{
			throw new EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}

		protected internal override int GetDigestSize()
		{
			if (FContextType == TSBBuiltInCryptoContextType.ctHash)
				return TElBuiltInHashFunction.GetDigestSizeBits(FAlgorithm);
			else
				return 0;
		}

		protected internal override void SetDigestSize(int Value)
		{
			throw new EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}

		protected internal override int GetMode()
		{
			return FMode;
		}

		protected internal override void SetMode(int Value)
		{
			throw new EElBuiltInCryptoProviderError(88091, "Cannot change read-only property");
		}

		/// <summary>
		/// Padding codes 0 none, 1 PKCS#5, 2 ANSI X.923 are the built-in engine's own numbers.
		/// </summary>
		protected internal override int GetPadding()
		{
			if (FContextType == TSBBuiltInCryptoContextType.ctSymmetric)
				return (int)FSymCrypto.Padding;
			else
				return 0;
		}

		protected internal override void SetPadding(int Value)
		{
			if (FContextType == TSBBuiltInCryptoContextType.ctSymmetric)
				FSymCrypto.Padding = (TSBBuiltInSymmetricCipherPadding)Value;
			else
				throw new EElBuiltInCryptoProviderError(88074, "Not a symmetric cipher context");
		}

		public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
		{
			if (FContextType == TSBBuiltInCryptoContextType.ctHash)
				return FHashFunction.GetHashFunctionProp(PropID, Default);
			if (FContextType == TSBBuiltInCryptoContextType.ctSymmetric)
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
					return SBCryptoProvUtils.__Global.GetBufferFromInteger(GetPadding());
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))
					return SBCryptoProvUtils.__Global.GetBufferFromBool(FSymCrypto.CTRLittleEndian);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
					return SBUtils.__Global.CloneArray(FSymCrypto.Nonce);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
					return SBCryptoProvUtils.__Global.GetBufferFromInteger(FSymCrypto.TagSize);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
					return SBCryptoProvUtils.__Global.GetBufferFromBool(FSymCrypto.AssociatedData);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE))
					return SBCryptoProvUtils.__Global.GetBufferFromInteger((int)FSymCrypto.PayloadSize);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE))
					return SBCryptoProvUtils.__Global.GetBufferFromInteger((int)FSymCrypto.AssociatedDataSize);
				return Default;
			}
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
				return SBCryptoProvUtils.__Global.GetBufferFromBool(FPKICrypto.InputIsHash);
			if (FPKICrypto is TElBuiltInRSAPublicKeyCrypto)
			{
				TElBuiltInRSAPublicKeyCrypto RSA = (TElBuiltInRSAPublicKeyCrypto)FPKICrypto;
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
					return SBConstants.__Global.GetOIDByHashAlgorithm(RSA.HashAlgorithm);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
					return SBCryptoProvUtils.__Global.GetBufferFromBool(RSA.UseAlgorithmPrefix);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
					return SBUtils.__Global.CloneArray(RSA.HashFuncOID);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
					return SBCryptoProvUtils.__Global.GetBufferFromInteger(RSA.SaltSize);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
					return SBConstants.__Global.GetOIDByAlgorithm(RSA.MGFAlgorithm);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
					return SBCryptoProvUtils.__Global.GetBufferFromInteger(RSA.TrailerField);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
				{
					if (RSA.CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
						return SBCryptoProv.__Global.SB_ALGSCHEME_OAEP;
					else if (RSA.CryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
						return SBCryptoProv.__Global.SB_ALGSCHEME_PSS;
					else
						return SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1;
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
			{
				if (FPKICrypto is TElBuiltInECDSAPublicKeyCrypto)
					return SBConstants.__Global.GetOIDByHashAlgorithm(((TElBuiltInECDSAPublicKeyCrypto)FPKICrypto).HashAlgorithm);
				else if (FPKICrypto is TElBuiltInElgamalPublicKeyCrypto)
					return SBConstants.__Global.GetOIDByHashAlgorithm(((TElBuiltInElgamalPublicKeyCrypto)FPKICrypto).HashAlgorithm);
				else if (FPKICrypto is TElBuiltInGOST94PublicKeyCrypto)
					return SBConstants.__Global.GetOIDByHashAlgorithm(((TElBuiltInGOST94PublicKeyCrypto)FPKICrypto).HashAlgorithm);
				else if (FPKICrypto is TElBuiltInGOST2001PublicKeyCrypto)
					return SBConstants.__Global.GetOIDByHashAlgorithm(((TElBuiltInGOST2001PublicKeyCrypto)FPKICrypto).HashAlgorithm);
			}
			else if ((FPKICrypto is TElBuiltInECDSAPublicKeyCrypto) && SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
				return SBCryptoProvUtils.__Global.GetBufferFromBool(((TElBuiltInECDSAPublicKeyCrypto)FPKICrypto).PlainECDSA);
			else if (FPKICrypto is TElBuiltInEdDSAPublicKeyCrypto)
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_HASHED_EDDSA))
					return SBCryptoProvUtils.__Global.GetBufferFromBool(((TElBuiltInEdDSAPublicKeyCrypto)FPKICrypto).HashEdDSA);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT))
					return SBUtils.__Global.CloneArray(((TElBuiltInEdDSAPublicKeyCrypto)FPKICrypto).ContextData);
			}
			else if (FPKICrypto is TElBuiltInGOST2001PublicKeyCrypto)
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM))
					return SBUtils.__Global.CloneArray(((TElBuiltInGOST2001PublicKeyCrypto)FPKICrypto).UKM);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC))
					return SBUtils.__Global.CloneArray(((TElBuiltInGOST2001PublicKeyCrypto)FPKICrypto).CEKMAC);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY))
					return SBUtils.__Global.CloneArray(((TElBuiltInGOST2001PublicKeyCrypto)FPKICrypto).EphemeralKey);
			}
			return Default;
		}

		/// <summary>
		/// Hash algorithms travel as OIDs, sizes as integers, switches as booleans. Properties the
		/// engine has no use for are ignored.
		/// </summary>
		public override void SetContextProp(byte[] PropID, byte[] Value)
		{
			if (FContextType == TSBBuiltInCryptoContextType.ctHash)
			{
				FHashFunction.SetHashFunctionProp(PropID, Value);
				return;
			}
			if (FContextType == TSBBuiltInCryptoContextType.ctSymmetric)
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
					SetPadding(SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0));
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN))
					FSymCrypto.CTRLittleEndian = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
					FSymCrypto.Nonce = Value;
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
					FSymCrypto.TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
					FSymCrypto.AssociatedData = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE))
					FSymCrypto.PayloadSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE))
					FSymCrypto.AssociatedDataSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
				return;
			}
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
				FPKICrypto.InputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else if (FPKICrypto is TElBuiltInRSAPublicKeyCrypto)
			{
				TElBuiltInRSAPublicKeyCrypto RSA = (TElBuiltInRSAPublicKeyCrypto)FPKICrypto;
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
				{
					// The SSL3 pseudo-OID selects the SSL3 signature format rather than a hash.
					if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_SSL3))
						RSA.CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3;
					else
						RSA.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
				}
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
					RSA.UseAlgorithmPrefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
					RSA.HashFuncOID = Value;
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
					RSA.SaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
					RSA.MGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
					RSA.TrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
				{
					if (SBUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1))
						RSA.CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
					else if (SBUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_OAEP))
						RSA.CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
					else if (SBUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_PSS))
						RSA.CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
					else
						throw new EElBuiltInCryptoProviderError(88083, "Unsupported property value ({0})", SBUtils.__Global.BinaryToString(Value));
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
			{
				int HashAlg = SBConstants.__Global.GetAlgorithmByOID(Value, false);
				if (FPKICrypto is TElBuiltInECDSAPublicKeyCrypto)
					((TElBuiltInECDSAPublicKeyCrypto)FPKICrypto).HashAlgorithm = HashAlg;
				else if (FPKICrypto is TElBuiltInElgamalPublicKeyCrypto)
					((TElBuiltInElgamalPublicKeyCrypto)FPKICrypto).HashAlgorithm = HashAlg;
				else if (FPKICrypto is TElBuiltInGOST94PublicKeyCrypto)
					((TElBuiltInGOST94PublicKeyCrypto)FPKICrypto).HashAlgorithm = HashAlg;
				else if (FPKICrypto is TElBuiltInGOST2001PublicKeyCrypto)
					((TElBuiltInGOST2001PublicKeyCrypto)FPKICrypto).HashAlgorithm = HashAlg;
			}
			else if ((FPKICrypto is TElBuiltInECDSAPublicKeyCrypto) && SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
				((TElBuiltInECDSAPublicKeyCrypto)FPKICrypto).PlainECDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else if (FPKICrypto is TElBuiltInEdDSAPublicKeyCrypto)
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_HASHED_EDDSA))
					((TElBuiltInEdDSAPublicKeyCrypto)FPKICrypto).HashEdDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT))
					((TElBuiltInEdDSAPublicKeyCrypto)FPKICrypto).ContextData = Value;
			}
			else if (FPKICrypto is TElBuiltInGOST2001PublicKeyCrypto)
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM))
					((TElBuiltInGOST2001PublicKeyCrypto)FPKICrypto).UKM = Value;
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC))
					((TElBuiltInGOST2001PublicKeyCrypto)FPKICrypto).CEKMAC = Value;
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY))
					((TElBuiltInGOST2001PublicKeyCrypto)FPKICrypto).EphemeralKey = Value;
			}
		}

		/// <summary>
		/// Only a hash context can be cloned: the copy carries the digest state so far.
		/// </summary>
		public override TElCustomCryptoContext Clone(TElCPParameters Params = null)
		{
			if (FContextType != TSBBuiltInCryptoContextType.ctHash)
				throw new EElBuiltInCryptoProviderError(88093, "Cannot clone a context");
			TElBuiltInCryptoContext Result = (TElBuiltInCryptoContext)MemberwiseClone();
			Result.FHashFunction = FHashFunction.Clone();
			Result.FSpool = null;
			return Result;
		}

		public override long EstimateOutputSize(long InSize)
		{
			if (FContextType == TSBBuiltInCryptoContextType.ctSymmetric)
				return InSize + FSymCrypto.BlockSize;
			else if (FContextType == TSBBuiltInCryptoContextType.ctHash)
				return TElBuiltInHashFunction.GetDigestSizeBits(FAlgorithm) >> 3;
			switch (FOperation)
			{
				case TSBBuiltInCryptoContextOperation.ccoDecrypt:
					return FPKICrypto.EstimateOutputSize(InSize, TSBBuiltInPublicKeyOperation.pkoDecrypt);
				case TSBBuiltInCryptoContextOperation.ccoSign:
					return FPKICrypto.EstimateOutputSize(InSize, TSBBuiltInPublicKeyOperation.pkoSign);
				case TSBBuiltInCryptoContextOperation.ccoSignDetached:
					return FPKICrypto.EstimateOutputSize(InSize, TSBBuiltInPublicKeyOperation.pkoSignDetached);
				case TSBBuiltInCryptoContextOperation.ccoVerify:
					return FPKICrypto.EstimateOutputSize(InSize, TSBBuiltInPublicKeyOperation.pkoVerify);
				case TSBBuiltInCryptoContextOperation.ccoVerifyDetached:
					return FPKICrypto.EstimateOutputSize(InSize, TSBBuiltInPublicKeyOperation.pkoVerifyDetached);
				default:
					return FPKICrypto.EstimateOutputSize(InSize, TSBBuiltInPublicKeyOperation.pkoEncrypt);
			}
		}
	}
}
