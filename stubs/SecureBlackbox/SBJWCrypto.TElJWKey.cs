// Lost class of SBJWCrypto: TElJWKey, a JSON Web Key (RFC 7517/7518) as the signing, encryption and
// key-set classes use it: "oct" keys (k), RSA keys (n, e and the private d, p, q, dp, dq, qi) and EC keys
// (crv P-256/384/521, x, y, d); loaded from and saved to JSON through the unit's own JSON helpers, a
// password-protected compact form through its JWEncrypt/JWDecrypt, and handed to the public-key classes
// as key material.
using System;
using System.Runtime.InteropServices;
using SBJSON;
using SBPublicKeyCrypto;
using SBUtils;

namespace SBJWCrypto
{
	[ComVisible(true)]
	public class TElJWKey : TSBDisposableBase
	{
		protected TElJWCryptoBase FCrypto;
		protected TSBJWKeyType FKeyType;
		protected TSBJWKeyUse FKeyUse;
		protected string FKeyID;
		protected string FAlgorithm;
		protected byte[] FKeyValue;
		protected byte[] FN, FE, FD, FP, FQ, FDP, FDQ, FQI;
		protected int FCurve;
		protected byte[] FX, FY;

		public TElJWKey(TElJWCryptoBase Crypto) : base()
		{
			FCrypto = Crypto;
			FKeyType = TSBJWKeyType.jwkUnknown;
			FKeyUse = TSBJWKeyUse.jwuseUnknown;
			FKeyID = "";
			FAlgorithm = "";
		}

		protected SBCryptoProv.TElCustomCryptoProviderManager CPM()
		{
			return FCrypto == null ? null : FCrypto.GetCPM();
		}

		protected void Clear()
		{
			FKeyType = TSBJWKeyType.jwkUnknown;
			FKeyValue = FN = FE = FD = FP = FQ = FDP = FDQ = FQI = FX = FY = null;
			FCurve = 0;
		}

		protected static int IndexOf(string[] Values, string Value)
		{
			for (int i = 1; i < Values.Length; i++)
				if (SBStrUtils.__Global.StringEquals(Value, Values[i], true))
					return i;
			return 0;
		}

		/// <summary>Oct: the key's bit length; RSA: the modulus's; EC: the curve's.</summary>
		public int Bits
		{
			get
			{
				switch (FKeyType)
				{
					case TSBJWKeyType.jwkOctetSequence:
						return (FKeyValue == null ? 0 : FKeyValue.Length) * 8;
					case TSBJWKeyType.jwkRSA:
						return FN == null ? 0 : ModulusBits();
					case TSBJWKeyType.jwkEllipticCurve:
						return __Global.ECCurveBits[FCurve];
					default:
						return 0;
				}
			}
		}

		protected int ModulusBits()
		{
			int i = 0;
			while (i < FN.Length && FN[i] == 0)
				i++;
			if (i == FN.Length)
				return 0;
			int Bits = (FN.Length - i) * 8;
			for (byte b = FN[i]; (b & 0x80) == 0; b <<= 1)
				Bits--;
			return Bits;
		}

		public bool IsCompatible(TSBJWKeyUse KeyUse, TSBJWKeyType KeyType, int Bits)
		{
			if (KeyUse != TSBJWKeyUse.jwuseUnknown && FKeyUse != TSBJWKeyUse.jwuseUnknown && KeyUse != FKeyUse)
				return false;
			if (KeyType != TSBJWKeyType.jwkUnknown && KeyType != FKeyType)
				return false;
			return Bits <= 0 || Bits == this.Bits;
		}

		public void SetOctetSequence(byte[] Value, TSBJWKeyUse KeyUse)
		{
			Clear();
			FKeyType = TSBJWKeyType.jwkOctetSequence;
			FKeyUse = KeyUse;
			FKeyValue = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>A new random key of the type: oct of Bits bits, RSA of a Bits-bit modulus, EC on the Bits-bit NIST curve.</summary>
		public void Generate(TSBJWKeyType KeyType, int Bits)
		{
			Clear();
			switch (KeyType)
			{
				case TSBJWKeyType.jwkOctetSequence:
					FKeyValue = new byte[(Bits + 7) / 8];
					SBRandom.__Global.SBRndGenerate(FKeyValue, 0, FKeyValue.Length);
					break;
				case TSBJWKeyType.jwkRSA:
				{
					TElRSAKeyMaterial KM = new TElRSAKeyMaterial(CPM(), null);
					try
					{
						KM.Generate(Bits);
						LoadFromKeyMaterial(KM);
					}
					finally
					{
						object Ref = KM;
						SBUtils.__Global.FreeAndNil(ref Ref);
					}
					break;
				}
				case TSBJWKeyType.jwkEllipticCurve:
				{
					int Curve = Array.IndexOf(__Global.ECCurveBits, Bits);
					if (Curve <= 0)
						throw new EElJWCryptoError("Invalid key information");
					TElECKeyMaterial KM = new TElECKeyMaterial(CPM(), null);
					try
					{
						KM.Curve = CurveID(Curve);
						KM.Generate();
						FCurve = Curve;
						FX = KM.QX;
						FY = KM.QY;
						FD = KM.D;
					}
					finally
					{
						object Ref = KM;
						SBUtils.__Global.FreeAndNil(ref Ref);
					}
					break;
				}
				default:
					throw new EElJWCryptoError("Invalid key type");
			}
			FKeyType = KeyType;
		}

		protected static int CurveID(int Curve)
		{
			return Curve == 1 ? SBConstants.__Global.SB_EC_NIST_P256 : Curve == 2 ? SBConstants.__Global.SB_EC_NIST_P384 : SBConstants.__Global.SB_EC_NIST_P521;
		}

		protected void LoadFromKeyMaterial(TElRSAKeyMaterial KM)
		{
			byte[] Blob = null;
			int Size = 0;
			KM.SaveSecret(ref Blob, 0, ref Size);
			Blob = new byte[Size];
			KM.SaveSecret(ref Blob, 0, ref Size);
			int NS = 0, ES = 0, DS = 0, PS = 0, QS = 0, E1S = 0, E2S = 0, US = 0;
			SBRSA.__Global.DecodePrivateKey(Blob, ref FN, ref NS, ref FE, ref ES, ref FD, ref DS, ref FP, ref PS, ref FQ, ref QS, ref FDP, ref E1S, ref FDQ, ref E2S, ref FQI, ref US);
		}

		/// <summary>Puts the key into KM (an RSA or EC key material), the public part only when OnlyPublic.</summary>
		public void SaveToKeyMaterial(TElPublicKeyMaterial KM, bool OnlyPublic)
		{
			if (FKeyType == TSBJWKeyType.jwkRSA && KM is TElRSAKeyMaterial)
			{
				if (OnlyPublic || FD == null)
					(KM as TElRSAKeyMaterial).LoadPublic(FN, 0, FN.Length, FE, 0, FE.Length);
				else
				{
					byte[] Blob = null;
					int Size = 0;
					SBRSA.__Global.EncodePrivateKey(FN, FE, FD, FP, FQ, FDP, FDQ, FQI, ref Blob, ref Size);
					Blob = new byte[Size];
					if (!SBRSA.__Global.EncodePrivateKey(FN, FE, FD, FP, FQ, FDP, FDQ, FQI, ref Blob, ref Size))
						throw new EElJWCryptoError("Incomplete key information");
					KM.LoadSecret(Blob, 0, Size);
				}
			}
			else if (FKeyType == TSBJWKeyType.jwkEllipticCurve && KM is TElECKeyMaterial)
			{
				TElECKeyMaterial EC = KM as TElECKeyMaterial;
				EC.Curve = CurveID(FCurve);
				EC.ImportPublicKey(FX, 0, FX.Length, FY, 0, FY.Length);
				if (!OnlyPublic && FD != null)
					EC.D = FD;
			}
			else
				throw new EElJWCryptoError("Invalid key type");
		}

		public void LoadFromJSON(TElJsonObject JSON, TSBJWKeyUse KeyUse, TSBJWKeyType KeyType)
		{
			Clear();
			TSBJWKeyType Kty = __Global.ParseKeyType(__Global.GetJSONValue(JSON, "kty"));
			if (Kty == TSBJWKeyType.jwkUnknown || (KeyType != TSBJWKeyType.jwkUnknown && Kty != KeyType))
				throw new EElJWCryptoError("Invalid key type");
			TSBJWKeyUse Use = (TSBJWKeyUse)IndexOf(__Global.SKeyUseValues, __Global.GetJSONValueIfExists(JSON, "use", ""));
			if (KeyUse != TSBJWKeyUse.jwuseUnknown && Use != TSBJWKeyUse.jwuseUnknown && Use != KeyUse)
				throw new EElJWCryptoError("Invalid key information");
			FKeyUse = Use;
			FKeyID = __Global.GetJSONValueIfExists(JSON, "kid", "");
			FAlgorithm = __Global.GetJSONValueIfExists(JSON, "alg", "");
			switch (Kty)
			{
				case TSBJWKeyType.jwkOctetSequence:
					FKeyValue = __Global.GetJSONByteArrayUrl(JSON, "k", true);
					break;
				case TSBJWKeyType.jwkRSA:
					FN = __Global.GetJSONByteArrayUrlInt(JSON, "n", true);
					FE = __Global.GetJSONByteArrayUrlInt(JSON, "e", true);
					FD = __Global.GetJSONByteArrayUrlInt(JSON, "d", false);
					FP = __Global.GetJSONByteArrayUrlInt(JSON, "p", false);
					FQ = __Global.GetJSONByteArrayUrlInt(JSON, "q", false);
					FDP = __Global.GetJSONByteArrayUrlInt(JSON, "dp", false);
					FDQ = __Global.GetJSONByteArrayUrlInt(JSON, "dq", false);
					FQI = __Global.GetJSONByteArrayUrlInt(JSON, "qi", false);
					break;
				case TSBJWKeyType.jwkEllipticCurve:
					FCurve = IndexOf(__Global.SECCurveValues, __Global.GetJSONValue(JSON, "crv"));
					if (FCurve == 0)
						throw new EElJWCryptoError("Invalid key information");
					FX = __Global.GetJSONByteArrayUrl(JSON, "x", true);
					FY = __Global.GetJSONByteArrayUrl(JSON, "y", true);
					FD = __Global.GetJSONByteArrayUrl(JSON, "d", false);
					break;
			}
			FKeyType = Kty;
		}

		/// <summary>A JWK as JSON text, or its password-protected compact form (five dot-separated parts).</summary>
		public void LoadFromString(string Value, string Password, TSBJWKeyUse KeyUse, TSBJWKeyType KeyType)
		{
			TElJsonObject JSON;
			if (__Global.IsCompactSerialized(Value) == 5)
			{
				JSON = __Global.JWDecrypt(Value, Password, CPM());
				if (JSON == null)
					throw new EElJWCryptoError("Invalid key information");
			}
			else
				JSON = __Global.GetJSONObject(TElJsonEntity.Read(Value), true);
			try
			{
				LoadFromJSON(JSON, KeyUse, KeyType);
			}
			finally
			{
				object Ref = JSON;
				SBUtils.__Global.FreeAndNil(ref Ref);
			}
		}

		/// <summary>The key as a JSON object; Minimal leaves out kid, use and alg.</summary>
		public TElJsonObject SaveToJSON(bool OnlyPublic, bool Minimal)
		{
			TElJsonObject JSON = new TElJsonObject();
			__Global.SaveStringToJSON(JSON, "kty", __Global.SKeyTypeValues[(int)FKeyType]);
			if (!Minimal)
			{
				if (!SBStrUtils.__Global.StringIsEmpty(FKeyID))
					__Global.SaveStringToJSON(JSON, "kid", FKeyID);
				if (FKeyUse != TSBJWKeyUse.jwuseUnknown)
					__Global.SaveStringToJSON(JSON, "use", __Global.SKeyUseValues[(int)FKeyUse]);
				if (!SBStrUtils.__Global.StringIsEmpty(FAlgorithm))
					__Global.SaveStringToJSON(JSON, "alg", FAlgorithm);
			}
			switch (FKeyType)
			{
				case TSBJWKeyType.jwkOctetSequence:
					__Global.SaveByteArrayUrlToJSON(JSON, "k", FKeyValue);
					break;
				case TSBJWKeyType.jwkRSA:
					__Global.SaveByteArrayUrlIntToJSON(JSON, "n", FN);
					__Global.SaveByteArrayUrlIntToJSON(JSON, "e", FE);
					if (!OnlyPublic && FD != null)
					{
						__Global.SaveByteArrayUrlIntToJSON(JSON, "d", FD);
						__Global.SaveByteArrayUrlIntToJSON(JSON, "p", FP);
						__Global.SaveByteArrayUrlIntToJSON(JSON, "q", FQ);
						__Global.SaveByteArrayUrlIntToJSON(JSON, "dp", FDP);
						__Global.SaveByteArrayUrlIntToJSON(JSON, "dq", FDQ);
						__Global.SaveByteArrayUrlIntToJSON(JSON, "qi", FQI);
					}
					break;
				case TSBJWKeyType.jwkEllipticCurve:
					__Global.SaveStringToJSON(JSON, "crv", __Global.SECCurveValues[FCurve]);
					__Global.SaveByteArrayUrlToJSON(JSON, "x", FX);
					__Global.SaveByteArrayUrlToJSON(JSON, "y", FY);
					if (!OnlyPublic && FD != null)
						__Global.SaveByteArrayUrlToJSON(JSON, "d", FD);
					break;
			}
			return JSON;
		}

		public TSBJWSignAlgorithm GetSignAlgorithm()
		{
			return __Global.ParseSignAlgorithm(FAlgorithm);
		}

		public TSBJWKeyAlgorithm GetKeyAlgorithm()
		{
			return __Global.ParseKeyAlgorithm(FAlgorithm);
		}

		public TSBJWKeyType KeyType { get { return FKeyType; } }
		public TSBJWKeyUse KeyUse { get { return FKeyUse; } set { FKeyUse = value; } }
		public string KeyID { get { return FKeyID; } set { FKeyID = value; } }
		public string Algorithm { get { return FAlgorithm; } set { FAlgorithm = value; } }
		public byte[] KeyValue { get { return FKeyValue; } }
	}
}
