// Replacement for the lost TElBuiltInDSACryptoKey of SBCryptoProvBuiltInPKI: the built-in
// provider's DSA key, written after the Elgamal key beside it. It holds P, Q, G, Y and X; both the
// secret and the public blob are SBDSA's SEQUENCE { 0, P, Q, G, Y, X } (X is 0 in a public one).
// The signing precomputation token is used by TElBuiltInDSAPublicKeyCrypto.
using System;
using SBMath;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using static SBUtils.__Global;
using static SBCryptoProv.__Global;
using static SBCryptoProvUtils.__Global;

namespace SBCryptoProvBuiltInPKI
{
	internal class TElBuiltInDSACryptoKey : TElBuiltInCryptoKey
	{
		internal byte[] FP;
		internal byte[] FQ;
		internal byte[] FG;
		internal byte[] FY;
		internal byte[] FX;
		internal bool FPublicKey;
		internal bool FSecretKey;
		internal byte[] FHashAlgorithm;
		internal bool FStrictKeyValidation;
		internal SBPKIAsync.TElPublicKeyComputationToken FToken;
		internal bool FReleaseToken;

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
		/// <summary>
		/// The domain parameters and the parts present are checked by SBDSA.IsValidKey, strictly
		/// when strict validation is on.
		/// </summary>
		protected override bool GetIsValid()
		{
			if (!FPublicKey && !FSecretKey)
				return false;
			return SBDSA.__Global.IsValidKey(FP, FQ, FG, FY, FX, FSecretKey, FStrictKeyValidation);
		}
		protected override int GetAlgorithm()
		{
			return 29698;
		}
		/// <summary>
		/// The key size is the bit length of the prime P.
		/// </summary>
		protected override int GetBits()
		{
			return SBCryptoProvBuiltInPKI.__Global.GetBitLength(FP);
		}
		protected override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return null;
		}

		public TElBuiltInDSACryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			Reset();
		}

		public override void Destroy()
		{
			CancelPreparation();
			ReleaseArrays(ref FP, ref FQ, ref FG, ref FY, ref FX);
			base.Destroy();
		}

		public override void Reset()
		{
			base.Reset();
			FP = EmptyArray();
			FQ = EmptyArray();
			FG = EmptyArray();
			FY = EmptyArray();
			FX = EmptyArray();
			FPublicKey = false;
			FSecretKey = false;
			FHashAlgorithm = EmptyArray();
			FStrictKeyValidation = false;
		}

		private void UpdateKeyStatus()
		{
			bool Domain = (Length(FP) > 0) && (Length(FQ) > 0) && (Length(FG) > 0);
			FPublicKey = Domain && (Length(FY) > 0);
			FSecretKey = Domain && (Length(FX) > 0);
		}

		/// <summary>
		/// Params are applied first; the subgroup size comes from the QBITS property (160 bits when
		/// not given).
		/// </summary>
		public override void Generate(int Bits, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int QBits = 160;
			if (Params != null)
			{
				for (int i = 0; i < Params.Count; i++)
				{
					if (CompareContent(Params.get_OIDs(i), SB_KEYPROP_DSA_QBITS))
						QBits = GetIntegerPropFromBuffer(Params[i], 160);
					else
						SetKeyProp(Params.get_OIDs(i), Params[i]);
				}
			}
			if ((FCryptoProvider != null) && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
				throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
			// A QBits of 0 (the key material passes it through when the caller gave none) takes
			// the FIPS 186 pairing: 160 bits up to a 1024-bit P, 256 above.
			if (QBits == 0)
				QBits = (Bits <= 1024) ? 160 : 256;
			if ((Bits & 63) != 0 || (QBits & 7) != 0 || QBits < 160 || QBits >= Bits)
				throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
			SBDSA.__Global.GenerateKeyParams(Bits, QBits, out FP, out FQ, out FG, out FY, out FX);
			UpdateKeyStatus();
		}

		private void Decode(byte[] Buffer, int StartIndex, int Size, bool Secret)
		{
			byte[] Blob = CloneArray(Buffer, StartIndex, Size);
			byte[] P = null, Q = null, G = null, Y = null, X = null;
			int PSize = 0, QSize = 0, GSize = 0, YSize = 0, XSize = 0;
			SBDSA.__Global.DecodePrivateKey(Blob, P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize, ref X, ref XSize);
			P = new byte[PSize];
			SetLength(ref Q, QSize);
			SetLength(ref G, GSize);
			SetLength(ref Y, YSize);
			SetLength(ref X, XSize);
			if ((PSize == 0) || !SBDSA.__Global.DecodePrivateKey(Blob, P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize, ref X, ref XSize))
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			FP = CloneArray(P, 0, PSize);
			FQ = CloneArray(Q, 0, QSize);
			FG = CloneArray(G, 0, GSize);
			FY = CloneArray(Y, 0, YSize);
			if (Secret)
				FX = SBCryptoProvBuiltInPKI.__Global.TrimParam(CloneArray(X, 0, XSize));
			UpdateKeyStatus();
		}

		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			Decode(Buffer, StartIndex, Size, false);
		}

		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			Decode(Buffer, StartIndex, Size, true);
		}

		private void Encode(byte[] X, ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] Blob = null;
			int BlobSize = 0;
			SBDSA.__Global.EncodePrivateKey(FP, FQ, FG, FY, X, ref Blob, ref BlobSize);
			SetLength(ref Blob, BlobSize);
			SBDSA.__Global.EncodePrivateKey(FP, FQ, FG, FY, X, ref Blob, ref BlobSize);
			SetLength(ref Blob, BlobSize);
			// Size zero asks for the length only; any other Size must be large enough.
			if (Size == 0)
				Size = BlobSize;
			else
			{
				if (Size < BlobSize)
					throw new EElCryptoKeyError(88080, "Buffer too small");
				Size = BlobSize;
				SBMove(Blob, 0, Buffer, StartIndex, Size);
			}
			ReleaseArray(ref Blob);
		}

		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			Encode(GetByteArrayFromByte(0), ref Buffer, StartIndex, ref Size);
		}

		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (!FSecretKey)
			{
				Size = 0;
				return;
			}
			Encode(FX, ref Buffer, StartIndex, ref Size);
		}

		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElBuiltInDSACryptoKey Key = new TElBuiltInDSACryptoKey(FCryptoProvider);
			Key.FP = CloneArray(FP);
			Key.FQ = CloneArray(FQ);
			Key.FG = CloneArray(FG);
			Key.FY = CloneArray(FY);
			Key.FX = CloneArray(FX);
			Key.FHashAlgorithm = CloneArray(FHashAlgorithm);
			Key.FStrictKeyValidation = FStrictKeyValidation;
			Key.UpdateKeyStatus();
			return Key;
		}

		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElBuiltInDSACryptoKey Key = (TElBuiltInDSACryptoKey)Clone(Params);
			Key.ClearSecret();
			return Key;
		}

		/// <summary>
		/// The public part includes the domain parameters, so clearing it empties the whole key.
		/// </summary>
		public override void ClearPublic()
		{
			Reset();
		}

		public override void ClearSecret()
		{
			FX = EmptyArray();
			UpdateKeyStatus();
		}

		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			if (CompareContent(PropID, SB_KEYPROP_DSA_P))
				return CloneArray(FP);
			else if (CompareContent(PropID, SB_KEYPROP_DSA_Q))
				return CloneArray(FQ);
			else if (CompareContent(PropID, SB_KEYPROP_DSA_G))
				return CloneArray(FG);
			else if (CompareContent(PropID, SB_KEYPROP_DSA_Y))
				return CloneArray(FY);
			else if (CompareContent(PropID, SB_KEYPROP_DSA_X))
				return CloneArray(FX);
			else if (CompareContent(PropID, SB_KEYPROP_DSA_QBITS))
				return GetBufferFromInteger(SBCryptoProvBuiltInPKI.__Global.GetBitLength(FQ));
			else if (CompareContent(PropID, SB_KEYPROP_DSA_STRICT_VALIDATION))
				return GetBufferFromBool(FStrictKeyValidation);
			else if (CompareContent(PropID, SB_KEYPROP_HASH_ALGORITHM))
				return Length(FHashAlgorithm) > 0 ? CloneArray(FHashAlgorithm) : Default;
			else
				return base.GetKeyProp(PropID, Default);
		}

		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (CompareContent(PropID, SB_KEYPROP_DSA_P))
				FP = CloneArray(Value);
			else if (CompareContent(PropID, SB_KEYPROP_DSA_Q))
				FQ = CloneArray(Value);
			else if (CompareContent(PropID, SB_KEYPROP_DSA_G))
				FG = CloneArray(Value);
			else if (CompareContent(PropID, SB_KEYPROP_DSA_Y))
				FY = CloneArray(Value);
			else if (CompareContent(PropID, SB_KEYPROP_DSA_X))
				FX = CloneArray(Value);
			else if (CompareContent(PropID, SB_KEYPROP_DSA_STRICT_VALIDATION))
				FStrictKeyValidation = GetBoolFromBuffer(Value, false);
			else if (CompareContent(PropID, SB_KEYPROP_HASH_ALGORITHM))
				FHashAlgorithm = CloneArray(Value);
			else
			{
				base.SetKeyProp(PropID, Value);
				return;
			}
			UpdateKeyStatus();
		}

		/// <summary>
		/// Starts the per-signature precomputation (the random K and G^K) on the global
		/// calculator; with MultiUse false the token goes after one signature.
		/// </summary>
		public override void PrepareForSigning(bool MultiUse = false)
		{
			if (FToken != null)
				throw new EElBuiltInCryptoProviderError(88096, "Key is already prepared");
			TLInt P, Q, G;
			SBMath.__Global.LCreate(out P);
			SBMath.__Global.LCreate(out Q);
			SBMath.__Global.LCreate(out G);
			try
			{
				PointerToLInt(ref P, FP, 0, Length(FP));
				PointerToLInt(ref Q, FQ, 0, Length(FQ));
				PointerToLInt(ref G, FG, 0, Length(FG));
				FToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginDSASigning(P, Q, G);
				FReleaseToken = !MultiUse;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref P);
				SBMath.__Global.LDestroy(ref Q);
				SBMath.__Global.LDestroy(ref G);
			}
		}

		public override void CancelPreparation()
		{
			if (FToken != null)
			{
				try
				{
					FToken.Cancel();
				}
				finally
				{
					object o = FToken; FreeAndNil(ref o); FToken = (SBPKIAsync.TElPublicKeyComputationToken)o;
				}
			}
		}

		public override bool AsyncOperationFinished()
		{
			return (FToken != null) && FToken.Finished;
		}

		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			if (!Matches(Source, Params))
				return false;
			bool Result = CompareContent(FY, Source.GetKeyProp(SB_KEYPROP_DSA_Y, EmptyArray()));
			if (Result && !PublicOnly)
				Result = CompareContent(FX, Source.GetKeyProp(SB_KEYPROP_DSA_X, EmptyArray()));
			return Result;
		}

		/// <summary>
		/// Same algorithm and domain parameters P, Q and G.
		/// </summary>
		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
		{
			return (Algorithm == Source.Algorithm)
				&& CompareContent(FP, Source.GetKeyProp(SB_KEYPROP_DSA_P, EmptyArray()))
				&& CompareContent(FQ, Source.GetKeyProp(SB_KEYPROP_DSA_Q, EmptyArray()))
				&& CompareContent(FG, Source.GetKeyProp(SB_KEYPROP_DSA_G, EmptyArray()));
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElBuiltInDSACryptoKey.MetaClass.fInstance;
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
					return typeof(TElBuiltInDSACryptoKey);
				}
			}
			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInDSACryptoKey(CryptoProvider);
			}
		}
	}
}
