/*
 * Holds an ElGamal key for the built-in crypto provider as four byte arrays (P, G, public Y,
 * private X) plus two flags that say whether the public and secret parts are complete. Material
 * enters through Generate, the Import methods or SetKeyProp, and each path recomputes the flags
 * from which arrays are non-empty. The Export methods encode the arrays and also report the needed
 * buffer size. The Prepare methods hand P, G and (for encryption) Y to the global async calculator
 * and keep the returned token until it is cancelled. The nested MetaClass is a singleton factory
 * that builds keys of this type for a given provider.
 */
using System;

#pragma warning disable
using System.Drawing;
using System.Security;
using SBMath;
using SBCryptoProv;
using SBASN1;
using SBPEM;
using SBAlgorithmIdentifier;
using SBCryptoProvBuiltIn;
using SBElgamal;
using SBPKCS8;
using SBUtils;
using static SBMath.__Global;
using static SBCryptoProv.__Global;
using static SBElgamal.__Global;
using static SBUtils.__Global;
using static SBCryptoProvBuiltInPKI.__Global;
namespace SBCryptoProvBuiltInPKI
{
	internal class TElBuiltInElgamalCryptoKey : TElBuiltInCryptoKey
	{
		/// <summary>
		/// Big-integer parameters as byte arrays: P and G are the group, Y the public value, X the
		/// private exponent; each is empty after Reset.
		/// </summary>
		internal byte[] FP;
		internal byte[] FG;
		internal byte[] FY;
		internal byte[] FX;
		/// <summary>
		/// Completeness flags; UpdateKeyStatus derives them from P, G, Y (public) and P, G, X
		/// (secret), so Y is not needed for the secret flag.
		/// </summary>
		internal bool FPublicKey;
		internal bool FSecretKey;
		/// <summary>
		/// Pending async computation started by a Prepare method; while it is non-null, a second
		/// Prepare call throws.
		/// </summary>
		internal SBPKIAsync.TElPublicKeyComputationToken FToken;
		/// <summary>
		/// Set to the inverse of the MultiUse argument given to the Prepare call that made the
		/// token.
		/// </summary>
		internal bool FReleaseToken;
		/// <summary>
		/// Runs after Generate, because the arrays there are sized from the word counts rather than
		/// from the values; X is handled only when a secret part exists.
		/// </summary>
		internal void TrimParams()
		{
			TrimParam(FP);
			TrimParam(FG);
			TrimParam(FY);
			if (FSecretKey)
			{
				TrimParam(FX);
			}
		}
		protected override bool GetIsPublic()
		{
			bool Result = false;
			Result = FPublicKey;
			return Result;
		}
		protected override bool GetIsSecret()
		{
			bool Result = false;
			Result = FSecretKey;
			return Result;
		}
		protected override bool GetIsExportable()
		{
			bool Result = false;
			Result = true;
			return Result;
		}
		protected override bool GetIsPersistent()
		{
			bool Result = false;
			Result = false;
			return Result;
		}
		protected override bool GetIsValid()
		{
			bool Result = false;
			Result = true;
			return Result;
		}
		protected override int GetAlgorithm()
		{
			int Result = 0;
			Result = 29699;
			return Result;
		}
		/// <summary>
		/// Keys of this class are never stored in a container.
		/// </summary>
		/// <summary>
		/// The key size is the bit length of the prime P.
		/// </summary>
		protected override int GetBits()
		{
			return SBCryptoProvBuiltInPKI.__Global.GetBitLength(FP);
		}

		/// <summary>
		/// Keys of this type have no container, so this always yields null.
		/// </summary>
		protected override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			TElCustomCryptoKeyContainer Result = default(TElCustomCryptoKeyContainer);
			Result = null;
			return Result;
		}
		
		public TElBuiltInElgamalCryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			// Starts every new key with empty arrays and both flags false.
			Reset();
		}
		public override void Destroy()
		{
			ReleaseArray(ref FG);
			ReleaseArray(ref FY);
			ReleaseArray(ref FX);
			base.Destroy();
		}
		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			// A MaxPublicKeySize of zero disables the limit; with a limit of 4096, a request for
			// 8192 bits throws before any work is done.
			if ((FCryptoProvider != null) && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
			{
				throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
			}
			// Platform generation needs a built-in provider with UsePlatformKeyGeneration on, and
			// either external support or RollbackToBuiltInKeyGeneration off; with rollback on and
			// no external support, the built-in SBElgamal generator is used instead.
			bool UsePlatformKeyGeneration = FCryptoProvider != null && FCryptoProvider is TElBuiltInCryptoProvider
				&& ((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration
				&& (ExternalGenerationSupported() || !((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration);
			TLInt P = default(TLInt);
			TLInt G = default(TLInt);
			TLInt Y = default(TLInt);
			TLInt X = default(TLInt);
			LCreate(out P);
			LCreate(out G);
			LCreate(out Y);
			LCreate(out X);
			try
			{
				bool generationResult;
				if (UsePlatformKeyGeneration)
				{
					generationResult = ExternalGenerate(Bits, P, G, X, Y, null, null);
				}
				else
				{
					generationResult = SBElgamal.__Global.Generate(Bits, P, G, X, Y, null, null);
				}
				if (!generationResult)
				{
					throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
				}
				// Each unit of a TLInt's Length gets four bytes here, so a Length of 32 gives a
				// 128-byte buffer before trimming.
				SetLength(ref FP, P.Length * 4);
				SetLength(ref FG, G.Length * 4);
				SetLength(ref FX, X.Length * 4);
				SetLength(ref FY, Y.Length * 4);
				LIntToPointer(P, ref FP);
				LIntToPointer(G, ref FG);
				LIntToPointer(Y, ref FY);
				LIntToPointer(X, ref FX);
				// Generation always yields both halves, so both flags are set directly rather than
				// through UpdateKeyStatus.
				FSecretKey = true;
				FPublicKey = true;

				TrimParams();
			}
			finally
			{
				// The temporaries are destroyed in finally, so they are released even when
				// generation throws.
				LDestroy(ref P);
				LDestroy(ref G);
				LDestroy(ref Y);
				LDestroy(ref X);
			}
		}
		public override void Reset()
		{
			base.Reset();
			SetLength(ref FP, 0);
			SetLength(ref FG, 0);
			SetLength(ref FY, 0);
			SetLength(ref FX, 0);
			FPublicKey = false;
			FSecretKey = false;
		}
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			int fCnt = 0;
			int gCnt = 0;
			int pCnt = 0;
			byte[] f = null;
			byte[] g = null;
			byte[] y = null;
			// The first DecodePublicKey call only fills in the counts; the buffers are then sized
			// from them and the decode is repeated. The counters are used as they stand: pCnt
			// sizes f (P), fCnt sizes g (G) and gCnt sizes y (Y).
			DecodePublicKey(CloneArray(Buffer, StartIndex, Size), ref f, ref pCnt, ref g, ref fCnt, ref y, ref gCnt);
			SetLength(ref f, pCnt);
			SetLength(ref g, fCnt);
			SetLength(ref y, gCnt);
			bool success = DecodePublicKey(CloneArray(Buffer, StartIndex, Size), ref f, ref pCnt, ref g, ref fCnt, ref y, ref gCnt);
			if (!success)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			}
			FP = CloneArray(f, 0, pCnt);
			FG = CloneArray(g, 0, fCnt);
			FY = CloneArray(y, 0, gCnt);
			FPublicKey = (FP != null && FP.Length > 0) && FG != null && FG.Length > 0 && FY != null && FY.Length > 0;
			// X is not touched by this import, so the secret flag comes from whatever X the key
			// already holds.
			FSecretKey = (FP != null && FP.Length > 0) && (FG != null && FG.Length > 0) && (FX != null && FX.Length > 0);
		}
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			int fCnt = 0;
			int gCnt = 0;
			int pCnt = 0;
			byte[] f = null;
			byte[] g = null;
			byte[] x = null;
			// Same two-pass pattern as ImportPublic, with the third output holding X; Y is left as
			// it was, so the public flag depends on an earlier Y.
			DecodePrivateKey(CloneArray(Buffer, StartIndex, Size), ref f, ref pCnt, ref g, ref fCnt, ref x, ref gCnt);
			SetLength(ref f, pCnt);
			SetLength(ref g, fCnt);
			SetLength(ref x, gCnt);
			bool success = DecodePrivateKey(CloneArray(Buffer, StartIndex, Size), ref f, ref pCnt, ref g, ref fCnt, ref x, ref gCnt);
			if (!success)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			}
			FP = CloneArray(f, 0, pCnt);
			FG = CloneArray(g, 0, fCnt);
			FX = CloneArray(x, 0, gCnt);
			FPublicKey = (FP != null && FP.Length > 0) && FG != null && FG.Length > 0 && FY != null && FY.Length > 0;
			FSecretKey = (FP != null && FP.Length > 0) && (FG != null && FG.Length > 0) && (FX != null && FX.Length > 0);
		}
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			int yCnt = 0;
			byte[] y = EmptyArray();
			// The first EncodePublicKey call reports the encoded length in yCnt, and the second
			// fills the buffer once it has that size.
			EncodePublicKey(FP, FG, FY, ref y, ref yCnt);
			SetLength(ref y, yCnt);
			EncodePublicKey(FP, FG, FY, ref y, ref yCnt);
			SetLength(ref y, yCnt);
			// A Size of zero is a size query and nothing is copied. Otherwise Size must be at
			// least the encoded length: for a 300-byte encoding, 256 throws, while 512 copies 300
			// bytes and sets Size to 300.
			if (Size == 0)
			{
				Size = y != null ? y.Length : 0;
			}
			else
			{
				if (Size < (y != null ? y.Length : 0))
				{
					throw new EElCryptoKeyError(88080, "Buffer too small");
				}
				Size = y != null ? y.Length : 0;
				SBMove(y, 0, Buffer, StartIndex, Size);
			}
			ReleaseArray(ref y);
		}
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			int pCnt = 0;
			byte[] p = EmptyArray();
			// Same query-then-fill pattern as ExportPublic, but over P, G and X.
			EncodePrivateKey(FP, FG, FX, ref p, ref pCnt);
			SetLength(ref p, pCnt);
			EncodePrivateKey(FP, FG, FX, ref p, ref pCnt);
			SetLength(ref p, pCnt);
			if (Size == 0)
			{
				Size = p != null ? p.Length : 0;
			}
			else
			{
				if (Size < (p != null ? p.Length : 0))
				{
					throw new EElCryptoKeyError(88080, "Buffer too small");
				}
				Size = p != null ? p.Length : 0;
				SBMove(p, 0, Buffer, StartIndex, Size);
			}
			ReleaseArray(ref p);
		}
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElCustomCryptoKey Result = default(TElCustomCryptoKey);
			// The new key is bound to the same provider; the arrays are set through CloneArray and
			// both flags are carried over unchanged.
			TElBuiltInElgamalCryptoKey key = new TElBuiltInElgamalCryptoKey(FCryptoProvider);
			key.FP = CloneArray(FP);
			key.FG = CloneArray(FG);
			key.FY = CloneArray(FY);
			key.FX = CloneArray(FX);
			key.FSecretKey = FSecretKey;
			key.FPublicKey = FPublicKey;
			Result = key;
			return Result;
		}
		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElCustomCryptoKey Result = default(TElCustomCryptoKey);
			// The full clone is built first, then its X is emptied and its secret flag cleared;
			// the public flag stays as it was on the source.
			Result = Clone(Params);
			TElBuiltInElgamalCryptoKey ek = Result as TElBuiltInElgamalCryptoKey;
			ek.FX = EmptyArray();
			ek.FSecretKey = false;
			return Result;
		}
		public override void ClearPublic()
		{
			// Reset empties every array, so clearing the public part also drops X and both flags.
			Reset();
		}
		public override void ClearSecret()
		{
			// Leaves P, G and Y in place, so the key stays public if it was.
			FX = EmptyArray();
			FSecretKey = false;
		}
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			byte[] Result = default(byte[]);
			// Unknown property IDs fall through to the base class, which is given the caller's
			// Default.
			if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_P))
			{
				Result = CloneArray(FP);
			}
			else if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_G))
			{
				Result = CloneArray(FG);
			}
			else if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_X))
			{
				Result = CloneArray(FX);
			}
			else if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_Y))
			{
				Result = CloneArray(FY);
			}
			else
			{
				Result = base.GetKeyProp(PropID, Default);
			}
			return Result;
		}
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_P))
			{
				FP = CloneArray(Value);
				// Each accepted property recomputes the flags, so P, G and Y can be set in any
				// order, and the key turns public only once all three are non-empty.
				UpdateKeyStatus();
			}
			else if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_G))
			{
				FG = CloneArray(Value);
				UpdateKeyStatus();
			}
			else if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_X))
			{
				FX = CloneArray(Value);
				UpdateKeyStatus();
			}
			else if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_Y))
			{
				FY = CloneArray(Value);
				UpdateKeyStatus();
			}
			else
			{
				base.SetKeyProp(PropID, Value);
			}
		}
		public override void PrepareForEncryption(bool MultiUse = false)
		{
			// Only one preparation can be pending; CancelPreparation must run before preparing
			// again.
			if (FToken != null)
			{
				throw new EElBuiltInCryptoProviderError(88096, "Key is already prepared");
			}
			// Bits comes from GetBits, the bit length of P, and is checked against the same limit
			// that Generate uses.
			if ((FCryptoProvider != null) && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
			{
				throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
			}
			TLInt P = default(TLInt);
			TLInt G = default(TLInt);
			TLInt Y = default(TLInt);
			LCreate(out P);
			LCreate(out G);
			LCreate(out Y);
			try
			{
				PointerToLInt(ref P, FP, 0, FP != null ? FP.Length : 0);
				PointerToLInt(ref G, FG, 0, FG != null ? FG.Length : 0);
				PointerToLInt(ref Y, FY, 0, FY != null ? FY.Length : 0);
				// Encryption needs the full public key (P, G, Y), while signing below starts from
				// the group (P, G) alone.
				FToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginElgamalEncryption(P, G, Y);
				FReleaseToken = !MultiUse;
			}
			finally
			{
				LDestroy(ref P);
				LDestroy(ref G);
				LDestroy(ref Y);
			}
		}
		public override void PrepareForSigning(bool MultiUse = false)
		{
			if (FToken != null)
			{
				throw new EElBuiltInCryptoProviderError(88096, "Key is already prepared");
			}
			if ((FCryptoProvider != null) && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
			{
				throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
			}
			TLInt P = default(TLInt);
			TLInt G = default(TLInt);
			LCreate(out P);
			LCreate(out G);
			try
			{
				PointerToLInt(ref P, FP, 0, FP != null ? FP.Length : 0);
				PointerToLInt(ref G, FG, 0, FG != null ? FG.Length : 0);
				// Unlike encryption, only the group parameters are passed here; X is not given to
				// the calculator.
				FToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginElgamalSigning(P, G);
				FReleaseToken = !MultiUse;
			}
			finally
			{
				LDestroy(ref P);
				LDestroy(ref G);
			}
		}
		public override void CancelPreparation()
		{
			if (FToken != null)
			{
				try
				{
					// The token is freed in finally, so FToken ends up null even if Cancel throws,
					// and a later Prepare call is not blocked.
					FToken.Cancel();
				}
				finally
				{
					// FreeAndNil takes an object reference, so the token goes through a local and
					// is then cast back to clear the field.
					object o = FToken; FreeAndNil(ref o); FToken = (SBPKIAsync.TElPublicKeyComputationToken)o;
				}
			}
		}
		public override bool AsyncOperationFinished()
		{
			bool Result = false;
			// With no pending preparation, this reports false rather than throwing.
			if (FToken != null)
			{
				Result = FToken.Finished;
			}
			else
			{
				Result = false;
			}
			return Result;
		}
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			bool Result = false;
			byte[] t = default(byte[]);
			try
			{
				Result = false;
				// Keys of a different algorithm are unequal at once; the finally block still runs
				// on this early return.
				if (Algorithm != Source.Algorithm)
				{
					return Result;
				}
				Result = true;
				t = Source.GetKeyProp(SB_KEYPROP_ELGAMAL_P);
				// Like the other fields, P must match in both length and content.
				Result = Result && (FP != null ? FP.Length : 0) == (t != null ? t.Length : 0) && CompareMem(FP, 0, t, 0, FP != null ? FP.Length : 0);
				t = Source.GetKeyProp(SB_KEYPROP_ELGAMAL_G);
				Result = Result && (FG != null ? FG.Length : 0) == (t != null ? t.Length : 0) && CompareMem(FG, 0, t, 0, FG != null ? FG.Length : 0);
				// X is compared only when PublicOnly is not set.
				t = Source.GetKeyProp(SB_KEYPROP_ELGAMAL_X);
				Result = Result && (PublicOnly || ((FX != null ? FX.Length : 0) == (t != null ? t.Length : 0) && CompareMem(FX, 0, t, 0, FX != null ? FX.Length : 0)));
				t = Source.GetKeyProp(SB_KEYPROP_ELGAMAL_Y);
				// Y is always compared, even when PublicOnly is set.
				Result = Result && (FY != null ? FY.Length : 0) == (t != null ? t.Length : 0) && CompareMem(FY, 0, t, 0, FY != null ? FY.Length : 0);
			}
			finally
			{
				ReleaseArray(ref t);
			}
			return Result;
		}
		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
		{
			bool Result = false;
			byte[] t = default(byte[]);
			try
			{
				// Matches compares only the group parameters P and G, so two keys with different Y
				// and X still match when they share a group.
				Result = false;
				if (Algorithm != Source.Algorithm)
				{
					return Result;
				}
				Result = true;
				t = Source.GetKeyProp(SB_KEYPROP_ELGAMAL_P);
				Result = Result && (FP != null ? FP.Length : 0) == (t != null ? t.Length : 0) && CompareMem(FP, 0, t, 0, FP != null ? FP.Length : 0);
				t = Source.GetKeyProp(SB_KEYPROP_ELGAMAL_G);
				Result = Result && (FG != null ? FG.Length : 0) == (t != null ? t.Length : 0) && CompareMem(FG, 0, t, 0, FG != null ? FG.Length : 0);
			}
			finally
			{
				ReleaseArray(ref t);
			}
			return Result;
		}
		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElBuiltInElgamalCryptoKey.MetaClass.fInstance;
		}
		private void UpdateKeyStatus()
		{
			// Any of the three arrays being null or empty clears the public flag; the same holds
			// for P, G and X with the secret flag.
			FPublicKey = (FP != null && FP.Length > 0) && FG != null && FG.Length > 0 && FY != null && FY.Length > 0;
			FSecretKey = (FP != null && FP.Length > 0) && (FG != null && FG.Length > 0) && (FX != null && FX.Length > 0);
		}
		public class MetaClass : TElBuiltInCryptoKey.MetaClass
		{
			/// <summary>
			/// Created once by the static constructor; Instance and GetMetaClass both return this
			/// single object.
			/// </summary>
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
					return typeof(TElBuiltInElgamalCryptoKey);
				}
			}
			/// <summary>
			/// Lets generic provider code create a key of this type, bound to the given provider,
			/// without naming the class.
			/// </summary>
			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				object Result = default(object);
				Result = new TElBuiltInElgamalCryptoKey(CryptoProvider);
				return Result;
			}
		}
	}
}
