// Replacement for the lost TElBuiltInRSACryptoKey of SBCryptoProvBuiltInPKI: the built-in
// provider's RSA key, written after the Elgamal key beside it. It holds the modulus, the
// exponents and (when known) the CRT values; the secret part travels as a PKCS#1 RSAPrivateKey
// blob and the public part as a SubjectPublicKeyInfo (SBRSA encodes and decodes both). Key
// properties carry the scheme (KEYFORMAT) and the OAEP/PSS parameters the RSA crypto reads.
using System;
using SBMath;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using static SBUtils.__Global;
using static SBCryptoProv.__Global;
using static SBCryptoProvUtils.__Global;

namespace SBCryptoProvBuiltInPKI
{
	internal class TElBuiltInRSACryptoKey : TElBuiltInCryptoKey
	{
		internal byte[] FM;
		internal byte[] FE;
		internal byte[] FD;
		internal byte[] FPrime1;
		internal byte[] FPrime2;
		internal byte[] FExp1;
		internal byte[] FExp2;
		internal byte[] FCoef;
		internal bool FPublicKey;
		internal bool FSecretKey;
		internal byte[] FKeyFormat;
		internal byte[] FHashAlgorithm;
		internal byte[] FMGFAlgorithm;
		internal byte[] FStrLabel;
		internal int FSaltSize;
		internal int FTrailerField;
		internal bool FRawKey;
		internal SBRSA.TElRSAAntiTimingParams FAntiTimingParams;

		protected override bool GetIsPublic()
		{
			return FPublicKey;
		}
		protected override bool GetIsSecret()
		{
			return FSecretKey;
		}
		protected override bool GetIsExportable()
		{
			return true;
		}
		protected override bool GetIsPersistent()
		{
			return false;
		}
		protected override bool GetIsValid()
		{
			return FPublicKey || FSecretKey;
		}
		protected override int GetAlgorithm()
		{
			return 29697;
		}
		/// <summary>
		/// The key size is the bit length of the modulus.
		/// </summary>
		protected override int GetBits()
		{
			return SBCryptoProvBuiltInPKI.__Global.GetBitLength(FM);
		}
		/// <summary>
		/// Keys of this class are never stored in a container.
		/// </summary>
		protected override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return null;
		}

		public TElBuiltInRSACryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FAntiTimingParams = new SBRSA.TElRSAAntiTimingParams();
			Reset();
		}

		public override void Destroy()
		{
			ReleaseArrays(ref FM, ref FE, ref FD, ref FPrime1, ref FPrime2);
			ReleaseArrays(ref FExp1, ref FExp2, ref FCoef);
			object o = FAntiTimingParams;
			FreeAndNil(ref o);
			FAntiTimingParams = null;
			base.Destroy();
		}

		/// <summary>
		/// Empties the key and returns the scheme settings to PKCS#1 with trailer field 1.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			FM = EmptyArray();
			FE = EmptyArray();
			FD = EmptyArray();
			ClearCRT();
			FPublicKey = false;
			FSecretKey = false;
			FKeyFormat = EmptyArray();
			FHashAlgorithm = EmptyArray();
			// PSS and OAEP default to MGF1 (over the signature's own hash).
			FMGFAlgorithm = CloneArray((byte[])SBConstants.__Global.SB_OID_MGF1);
			FStrLabel = EmptyArray();
			FSaltSize = 0;
			FTrailerField = 1;
			FRawKey = false;
			if (FAntiTimingParams != null)
				FAntiTimingParams.Reset();
		}

		private void ClearCRT()
		{
			FPrime1 = EmptyArray();
			FPrime2 = EmptyArray();
			FExp1 = EmptyArray();
			FExp2 = EmptyArray();
			FCoef = EmptyArray();
		}

		/// <summary>
		/// Public needs the modulus and public exponent, secret the modulus and private exponent.
		/// The blinding values follow a changed secret key.
		/// </summary>
		private void UpdateKeyStatus()
		{
			FPublicKey = (Length(FM) > 0) && (Length(FE) > 0);
			FSecretKey = (Length(FM) > 0) && (Length(FD) > 0);
			if (FSecretKey && FPublicKey)
				FAntiTimingParams.Init(FM, FE);
			else
				FAntiTimingParams.Reset();
		}

		/// <summary>
		/// Makes a Bits-long key with public exponent 65537 and its CRT values.
		/// </summary>
		public override void Generate(int Bits, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if ((FCryptoProvider != null) && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
				throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
			TLInt M, E, D, P, Q, U, T, One;
			SBMath.__Global.LCreate(out M);
			SBMath.__Global.LCreate(out E);
			SBMath.__Global.LCreate(out D);
			SBMath.__Global.LCreate(out P);
			SBMath.__Global.LCreate(out Q);
			SBMath.__Global.LCreate(out U);
			SBMath.__Global.LCreate(out T);
			SBMath.__Global.LCreate(out One);
			try
			{
				if (!SBRSA.__Global.Generate(Bits, M, E, D, P, Q, U))
					throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
				byte[] Dp = null, Dq = null;
				FM = LIntToBytes(M);
				FE = LIntToBytes(E);
				FD = LIntToBytes(D);
				FPrime1 = LIntToBytes(P);
				FPrime2 = LIntToBytes(Q);
				// The PKCS#1 coefficient is Prime2^-1 mod Prime1.
				SBMath.__Global.LGCD(Q, P, ref T, ref U);
				FCoef = LIntToBytes(U);
				SBMath.__Global.LInit(ref One, "1");
				SBMath.__Global.LSub(P, One, ref T);
				SBMath.__Global.LMod(D, T, ref U);
				Dp = LIntToBytes(U);
				SBMath.__Global.LSub(Q, One, ref T);
				SBMath.__Global.LMod(D, T, ref U);
				Dq = LIntToBytes(U);
				FExp1 = Dp;
				FExp2 = Dq;
				UpdateKeyStatus();
			}
			finally
			{
				SBMath.__Global.LDestroy(ref M);
				SBMath.__Global.LDestroy(ref E);
				SBMath.__Global.LDestroy(ref D);
				SBMath.__Global.LDestroy(ref P);
				SBMath.__Global.LDestroy(ref Q);
				SBMath.__Global.LDestroy(ref U);
				SBMath.__Global.LDestroy(ref T);
				SBMath.__Global.LDestroy(ref One);
			}
		}

		private static byte[] LIntToBytes(TLInt V)
		{
			int Size = V.Length * 4;
			byte[] Result = new byte[Size];
			LIntToPointer(V, ref Result, ref Size);
			SetLength(ref Result, Size);
			return SBCryptoProvBuiltInPKI.__Global.TrimParam(Result);
		}

		/// <summary>
		/// A SubjectPublicKeyInfo, or a bare RSAPublicKey. The secret part already held stays.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			byte[] M, E;
			if (!DecodePublic(CloneArray(Buffer, StartIndex, Size), out M, out E))
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			FM = M;
			FE = E;
			UpdateKeyStatus();
		}

		/// <summary>
		/// The modulus and public exponent (leading zeros trimmed) of a SubjectPublicKeyInfo or a
		/// bare RSAPublicKey; false when Blob is neither.
		/// </summary>
		internal static bool DecodePublic(byte[] Blob, out byte[] M, out byte[] E)
		{
			byte[] AlgID = null;
			int MSize = 0, ESize = 0;
			bool Inner = false;
			M = null;
			E = null;
			SBRSA.__Global.DecodePublicKey(Blob, ref M, ref MSize, ref E, ref ESize, ref AlgID, false);
			if (MSize == 0)
			{
				Inner = true;
				SBRSA.__Global.DecodePublicKey(Blob, ref M, ref MSize, ref E, ref ESize, ref AlgID, true);
			}
			SetLength(ref M, MSize);
			SetLength(ref E, ESize);
			if ((MSize == 0) || !SBRSA.__Global.DecodePublicKey(Blob, ref M, ref MSize, ref E, ref ESize, ref AlgID, Inner))
				return false;
			M = SBCryptoProvBuiltInPKI.__Global.TrimParam(CloneArray(M, 0, MSize));
			E = SBCryptoProvBuiltInPKI.__Global.TrimParam(CloneArray(E, 0, ESize));
			return true;
		}

		/// <summary>
		/// A PKCS#1 RSAPrivateKey; it sets the public part as well.
		/// </summary>
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			byte[] Blob = CloneArray(Buffer, StartIndex, Size);
			byte[] M = null, E = null, D = null, P = null, Q = null, E1 = null, E2 = null, U = null;
			int MSize = 0, ESize = 0, DSize = 0, PSize = 0, QSize = 0, E1Size = 0, E2Size = 0, USize = 0;
			SBRSA.__Global.DecodePrivateKey(Blob, ref M, ref MSize, ref E, ref ESize, ref D, ref DSize, ref P, ref PSize, ref Q, ref QSize,
				ref E1, ref E1Size, ref E2, ref E2Size, ref U, ref USize);
			SetLength(ref M, MSize);
			SetLength(ref E, ESize);
			SetLength(ref D, DSize);
			SetLength(ref P, PSize);
			SetLength(ref Q, QSize);
			SetLength(ref E1, E1Size);
			SetLength(ref E2, E2Size);
			SetLength(ref U, USize);
			if (SBRSA.__Global.DecodePrivateKey(Blob, ref M, ref MSize, ref E, ref ESize, ref D, ref DSize, ref P, ref PSize, ref Q, ref QSize,
				ref E1, ref E1Size, ref E2, ref E2Size, ref U, ref USize))
			{
				FPrime1 = SBCryptoProvBuiltInPKI.__Global.TrimParam(CloneArray(P, 0, PSize));
				FPrime2 = SBCryptoProvBuiltInPKI.__Global.TrimParam(CloneArray(Q, 0, QSize));
				FExp1 = SBCryptoProvBuiltInPKI.__Global.TrimParam(CloneArray(E1, 0, E1Size));
				FExp2 = SBCryptoProvBuiltInPKI.__Global.TrimParam(CloneArray(E2, 0, E2Size));
				FCoef = SBCryptoProvBuiltInPKI.__Global.TrimParam(CloneArray(U, 0, USize));
			}
			else
			{
				// a key without the CRT values
				MSize = 0; ESize = 0; DSize = 0;
				SBRSA.__Global.DecodePrivateKey(Blob, ref M, ref MSize, ref E, ref ESize, ref D, ref DSize);
				SetLength(ref M, MSize);
				SetLength(ref E, ESize);
				SetLength(ref D, DSize);
				if ((MSize == 0) || !SBRSA.__Global.DecodePrivateKey(Blob, ref M, ref MSize, ref E, ref ESize, ref D, ref DSize))
					throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
				ClearCRT();
			}
			FM = SBCryptoProvBuiltInPKI.__Global.TrimParam(CloneArray(M, 0, MSize));
			FE = SBCryptoProvBuiltInPKI.__Global.TrimParam(CloneArray(E, 0, ESize));
			FD = SBCryptoProvBuiltInPKI.__Global.TrimParam(CloneArray(D, 0, DSize));
			UpdateKeyStatus();
		}

		/// <summary>
		/// Size zero asks for the length only; any other Size must be large enough or the call
		/// throws, as for the other built-in keys.
		/// </summary>
		private static void WriteOut(byte[] Data, ref byte[] Buffer, int StartIndex, ref int Size)
		{
			int Len = Data != null ? Data.Length : 0;
			if (Size == 0)
				Size = Len;
			else
			{
				if (Size < Len)
					throw new EElCryptoKeyError(88080, "Buffer too small");
				Size = Len;
				SBMove(Data, 0, Buffer, StartIndex, Size);
			}
		}

		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			byte[] Blob = null;
			int BlobSize = 0;
			SBRSA.__Global.EncodePublicKey(FM, FE, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref Blob, ref BlobSize, false);
			SetLength(ref Blob, BlobSize);
			SBRSA.__Global.EncodePublicKey(FM, FE, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref Blob, ref BlobSize, false);
			SetLength(ref Blob, BlobSize);
			WriteOut(Blob, ref Buffer, StartIndex, ref Size);
			ReleaseArray(ref Blob);
		}

		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			byte[] Blob = null;
			int BlobSize = 0;
			if (!FSecretKey)
			{
				Size = 0;
				return;
			}
			bool CRT = Length(FPrime1) > 0 && Length(FPrime2) > 0 && Length(FExp1) > 0 && Length(FExp2) > 0 && Length(FCoef) > 0;
			for (int Pass = 0; Pass < 2; Pass++)
			{
				if (CRT)
					SBRSA.__Global.EncodePrivateKey(FM, FE, FD, FPrime1, FPrime2, FExp1, FExp2, FCoef, ref Blob, ref BlobSize);
				else
					SBRSA.__Global.EncodePrivateKey(FM, FE, FD, ref Blob, ref BlobSize);
				SetLength(ref Blob, BlobSize);
			}
			WriteOut(Blob, ref Buffer, StartIndex, ref Size);
			ReleaseArray(ref Blob);
		}

		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElBuiltInRSACryptoKey Key = new TElBuiltInRSACryptoKey(FCryptoProvider);
			Key.FM = CloneArray(FM);
			Key.FE = CloneArray(FE);
			Key.FD = CloneArray(FD);
			Key.FPrime1 = CloneArray(FPrime1);
			Key.FPrime2 = CloneArray(FPrime2);
			Key.FExp1 = CloneArray(FExp1);
			Key.FExp2 = CloneArray(FExp2);
			Key.FCoef = CloneArray(FCoef);
			Key.FKeyFormat = CloneArray(FKeyFormat);
			Key.FHashAlgorithm = CloneArray(FHashAlgorithm);
			Key.FMGFAlgorithm = CloneArray(FMGFAlgorithm);
			Key.FStrLabel = CloneArray(FStrLabel);
			Key.FSaltSize = FSaltSize;
			Key.FTrailerField = FTrailerField;
			Key.FRawKey = FRawKey;
			Key.UpdateKeyStatus();
			return Key;
		}

		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElBuiltInRSACryptoKey Key = (TElBuiltInRSACryptoKey)Clone(Params);
			Key.ClearSecret();
			return Key;
		}

		/// <summary>
		/// Without the modulus nothing of the key is usable, so the whole key is emptied.
		/// </summary>
		public override void ClearPublic()
		{
			Reset();
		}

		public override void ClearSecret()
		{
			FD = EmptyArray();
			ClearCRT();
			UpdateKeyStatus();
		}

		/// <summary>
		/// Unset scheme parameters give Default; the trailer field is always reported.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			if (CompareContent(PropID, SB_KEYPROP_RSA_M))
				return CloneArray(FM);
			else if (CompareContent(PropID, SB_KEYPROP_RSA_E))
				return CloneArray(FE);
			else if (CompareContent(PropID, SB_KEYPROP_RSA_D))
				return CloneArray(FD);
			else if (CompareContent(PropID, SB_KEYPROP_KEYFORMAT))
				return Length(FKeyFormat) > 0 ? CloneArray(FKeyFormat) : Default;
			else if (CompareContent(PropID, SB_KEYPROP_HASH_ALGORITHM))
				return Length(FHashAlgorithm) > 0 ? CloneArray(FHashAlgorithm) : Default;
			else if (CompareContent(PropID, SB_KEYPROP_MGF_ALGORITHM))
				return Length(FMGFAlgorithm) > 0 ? CloneArray(FMGFAlgorithm) : Default;
			else if (CompareContent(PropID, SB_KEYPROP_STRLABEL))
				return Length(FStrLabel) > 0 ? CloneArray(FStrLabel) : Default;
			else if (CompareContent(PropID, SB_KEYPROP_SALT_SIZE))
				return FSaltSize > 0 ? GetBufferFromInteger(FSaltSize) : Default;
			else if (CompareContent(PropID, SB_KEYPROP_TRAILER_FIELD))
				return GetBufferFromInteger(FTrailerField);
			else if (CompareContent(PropID, SB_KEYPROP_RSA_RAWKEY))
				return GetBufferFromBool(FRawKey);
			else
				return base.GetKeyProp(PropID, Default);
		}

		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (CompareContent(PropID, SB_KEYPROP_RSA_M))
			{
				FM = SBCryptoProvBuiltInPKI.__Global.TrimParam(CloneArray(Value));
				UpdateKeyStatus();
			}
			else if (CompareContent(PropID, SB_KEYPROP_RSA_E))
			{
				FE = SBCryptoProvBuiltInPKI.__Global.TrimParam(CloneArray(Value));
				UpdateKeyStatus();
			}
			else if (CompareContent(PropID, SB_KEYPROP_RSA_D))
			{
				FD = SBCryptoProvBuiltInPKI.__Global.TrimParam(CloneArray(Value));
				ClearCRT();
				UpdateKeyStatus();
			}
			else if (CompareContent(PropID, SB_KEYPROP_KEYFORMAT))
				FKeyFormat = CloneArray(Value);
			else if (CompareContent(PropID, SB_KEYPROP_HASH_ALGORITHM))
				FHashAlgorithm = CloneArray(Value);
			else if (CompareContent(PropID, SB_KEYPROP_MGF_ALGORITHM))
				FMGFAlgorithm = CloneArray(Value);
			else if (CompareContent(PropID, SB_KEYPROP_STRLABEL))
				FStrLabel = CloneArray(Value);
			else if (CompareContent(PropID, SB_KEYPROP_SALT_SIZE))
				FSaltSize = GetIntegerPropFromBuffer(Value, 0);
			else if (CompareContent(PropID, SB_KEYPROP_TRAILER_FIELD))
				FTrailerField = GetIntegerPropFromBuffer(Value, 1);
			else if (CompareContent(PropID, SB_KEYPROP_RSA_RAWKEY))
				FRawKey = GetBoolFromBuffer(Value, false);
			else
				base.SetKeyProp(PropID, Value);
		}

		/// <summary>
		/// Same algorithm, modulus and public exponent; unless PublicOnly, the private exponent too.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			if (Algorithm != Source.Algorithm)
				return false;
			bool Result = CompareContent(FM, Source.GetKeyProp(SB_KEYPROP_RSA_M, EmptyArray()))
				&& CompareContent(FE, Source.GetKeyProp(SB_KEYPROP_RSA_E, EmptyArray()));
			if (Result && !PublicOnly)
				Result = CompareContent(FD, Source.GetKeyProp(SB_KEYPROP_RSA_D, EmptyArray()));
			return Result;
		}

		/// <summary>
		/// RSA has no domain parameters, so any RSA key matches.
		/// </summary>
		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
		{
			return Algorithm == Source.Algorithm;
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElBuiltInRSACryptoKey.MetaClass.fInstance;
		}

		public class MetaClass : TElBuiltInCryptoKey.MetaClass
		{
			internal static readonly MetaClass fInstance;
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			public override Type ActualType
			{
				get
				{
					return typeof(TElBuiltInRSACryptoKey);
				}
			}
			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInRSACryptoKey(CryptoProvider);
			}
		}
	}
}
