// Replacement for the lost parts of SBCryptoProvWin32, the crypto provider over Windows' CryptoAPI
// (advapi32/crypt32 through SBWinCrypt): its unit functions and constants, error class, options,
// the provider and algorithm records of the installed CSPs, and the members lost from
// TElWin32CryptoKey, TElWin32CryptoContext and TElWin32CryptoProvider (symmetric encryption,
// hashing, RSA/DSA signing, verification and decryption with CSP keys). The provider only works
// where CryptoAPI exists; elsewhere its first native call fails.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security;
using SBCryptoProv;
using SBConstants;
using SBUtils;

namespace SBCryptoProvWin32
{
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// Upper bound used for a signature or decryption result when the size is not asked of the
		/// CSP (enough for a 16384-bit key).
		/// </summary>
		public const int SB_MAX_OPRESULT_SIZE = 2048;
		internal static readonly TByteArrayConst SB_ALGSCHEME_PKCS1 = (TByteArrayConst)"pkcs#1";
		internal static readonly TByteArrayConst SB_ALGSCHEME_PKCS5 = (TByteArrayConst)"pkcs#5";
		internal static readonly TByteArrayConst SB_ALGSCHEME_OAEP = (TByteArrayConst)"oaep";
		internal static readonly TByteArrayConst SB_ALGSCHEME_PSS = (TByteArrayConst)"pss";
		/// <summary>
		/// CryptoAPI ALG_ID values as little-endian bytes, as they appear in key blob headers.
		/// </summary>
		internal static readonly byte[] CALG_RC2_ID = { 0x02, 0x66, 0x00, 0x00 };
		internal static readonly byte[] CALG_RC4_ID = { 0x01, 0x68, 0x00, 0x00 };
		internal static readonly byte[] CALG_DES_ID = { 0x01, 0x66, 0x00, 0x00 };
		internal static readonly byte[] CALG_3DES_ID = { 0x03, 0x66, 0x00, 0x00 };
		internal static readonly byte[] CALG_AES_128_ID = { 0x0E, 0x66, 0x00, 0x00 };
		internal static readonly byte[] CALG_AES_192_ID = { 0x0F, 0x66, 0x00, 0x00 };
		internal static readonly byte[] CALG_AES_256_ID = { 0x10, 0x66, 0x00, 0x00 };
		internal static readonly byte[] CALG_RSA_KEYX_ID = { 0x00, 0xA4, 0x00, 0x00 };

		internal static TElCustomCryptoProvider Win32CryptoProv = null;

		/// <summary>
		/// The shared Win32 provider, created on first use and registered as a global object.
		/// </summary>
		public static TElCustomCryptoProvider Win32CryptoProvider()
		{
			if (Win32CryptoProv == null)
			{
				Win32CryptoProv = new TElWin32CryptoProvider();
				SBUtils.__Global.RegisterGlobalObject(Win32CryptoProv);
			}
			return Win32CryptoProv;
		}

		/// <summary>
		/// Drops leading zero bytes (keeps at least one byte).
		/// </summary>
		internal static byte[] TrimParam(byte[] Par)
		{
			int Len = Par != null ? Par.Length : 0;
			int Index = 0;
			while ((Index < Len - 1) && (Par[Index] == 0))
				Index++;
			return SBUtils.__Global.CloneArray(Par, Index, Len - Index);
		}

		internal static bool IsECAlgorithm(int Algorithm)
		{
			return (Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_EC) || (Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_ECDSA)
				|| (Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_ECDH);
		}

		/// <summary>
		/// CryptoAPI algorithm identifier of a library algorithm code; 0 when CryptoAPI has none.
		/// </summary>
		internal static uint GetWin32AlgID(int Algorithm)
		{
			switch (Algorithm)
			{
				case 28673: return 0x6801; // RC4
				case 28674: return 0x6601; // DES
				case 28675: return 0x6603; // 3DES
				case 28676: return 0x6602; // RC2
				case 28677: return 0x660E; // AES-128
				case 28678: return 0x660F; // AES-192
				case 28679: return 0x6610; // AES-256
				case 28929: return 0x8004; // SHA-1
				case 28930: return 0x8003; // MD5
				case 28931: return 0x8001; // MD2
				case 28932: return 0x800C; // SHA-256
				case 28933: return 0x800D; // SHA-384
				case 28934: return 0x800E; // SHA-512
				case 28936: return 0x8002; // MD4
				case 29697: return 0xA400; // RSA key exchange
				case 29698: return 0x2200; // DSS signature
				default: return 0;
			}
		}
	}

	[ComVisible(true)]
	public class EElWin32CryptoProviderError : EElCryptoProviderError
	{
		public EElWin32CryptoProviderError(string AMessage) : base(AMessage) { }
		public EElWin32CryptoProviderError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElWin32CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
	}

	[ComVisible(true)]
	public class TElWin32CryptoProviderOptions : TElCustomCryptoProviderOptions
	{
		internal bool FFIPSMode;
		internal bool FUseForPublicKeyOperations;
		internal bool FUseForSymmetricKeyOperations;
		internal bool FUseForHashingOperations;
		internal bool FUseForNonPrivateOperations;
		internal bool FCacheKeyContexts;
		internal bool FUseEnhancedCSP;
		internal bool FAutoSelectEnhancedCSP;
		internal bool FForceEnhancedCSPForLongKeys;

		/// <summary>
		/// By default the provider takes private-key operations only: symmetric, hashing and
		/// public-key-only work stays with the other providers.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			FFIPSMode = false;
			FUseForPublicKeyOperations = true;
			FUseForSymmetricKeyOperations = false;
			FUseForHashingOperations = false;
			FUseForNonPrivateOperations = false;
			FCacheKeyContexts = false;
			FUseEnhancedCSP = true;
			FAutoSelectEnhancedCSP = true;
			FForceEnhancedCSPForLongKeys = false;
		}

		public override void Assign(TElCustomCryptoProviderOptions Options)
		{
			base.Assign(Options);
			TElWin32CryptoProviderOptions Source = Options as TElWin32CryptoProviderOptions;
			if (Source != null)
			{
				FFIPSMode = Source.FFIPSMode;
				FUseForPublicKeyOperations = Source.FUseForPublicKeyOperations;
				FUseForSymmetricKeyOperations = Source.FUseForSymmetricKeyOperations;
				FUseForHashingOperations = Source.FUseForHashingOperations;
				FUseForNonPrivateOperations = Source.FUseForNonPrivateOperations;
				FCacheKeyContexts = Source.FCacheKeyContexts;
				FUseEnhancedCSP = Source.FUseEnhancedCSP;
				FAutoSelectEnhancedCSP = Source.FAutoSelectEnhancedCSP;
				FForceEnhancedCSPForLongKeys = Source.FForceEnhancedCSPForLongKeys;
			}
		}

		public bool FIPSMode { get { return FFIPSMode; } set { FFIPSMode = value; } }
		public bool UseForPublicKeyOperations { get { return FUseForPublicKeyOperations; } set { FUseForPublicKeyOperations = value; } }
		public bool UseForSymmetricKeyOperations { get { return FUseForSymmetricKeyOperations; } set { FUseForSymmetricKeyOperations = value; } }
		public bool UseForHashingOperations { get { return FUseForHashingOperations; } set { FUseForHashingOperations = value; } }
		public bool UseForNonPrivateOperations { get { return FUseForNonPrivateOperations; } set { FUseForNonPrivateOperations = value; } }
		public bool CacheKeyContexts { get { return FCacheKeyContexts; } set { FCacheKeyContexts = value; } }
		public bool UseEnhancedCSP { get { return FUseEnhancedCSP; } set { FUseEnhancedCSP = value; } }
		public bool AutoSelectEnhancedCSP { get { return FAutoSelectEnhancedCSP; } set { FAutoSelectEnhancedCSP = value; } }
		public bool ForceEnhancedCSPForLongKeys { get { return FForceEnhancedCSPForLongKeys; } set { FForceEnhancedCSPForLongKeys = value; } }
	}

	/// <summary>
	/// One algorithm a CSP reported (PP_ENUMALGS).
	/// </summary>
	[ComVisible(true)]
	public class TElWin32AlgorithmInfo
	{
		internal int FAlgorithm;
		internal uint FWin32Algorithm;
		internal int FBits;
		internal int FDefaultKeySize;
		internal int FDefaultBlockSize;
		internal bool FFIPSCompliant;
	}

	/// <summary>
	/// A CSP (or the CNG key storage provider) and the algorithms it reported.
	/// </summary>
	[ComVisible(true)]
	public class TElWin32ProviderInfo : IDisposable
	{
		private const uint CRYPT_FIRST = 1;
		private const uint CRYPT_NEXT = 2;
		internal string FProviderName;
		internal int FProviderType;
		internal bool FFIPSCompliant;
		internal bool FCNGProviderInfo;
		internal ArrayList FSupportedAlgorithms;
		internal IntPtr FProvHandle;

		public TElWin32ProviderInfo()
		{
			FSupportedAlgorithms = new ArrayList();
			FProviderName = "";
		}

		/// <summary>
		/// Opens the CSP with a verification context and reads its algorithm list; false when the
		/// CSP cannot be opened.
		/// </summary>
		[SecurityCritical]
		internal bool Init(string ProviderName, int ProviderType, bool FIPSCompliant)
		{
			FProviderName = ProviderName;
			FProviderType = ProviderType;
			FFIPSCompliant = FIPSCompliant;
			if (SBWinCrypt.__Global.CryptAcquireContext(ref FProvHandle, null, ProviderName, (uint)ProviderType, SBWinCrypt.__Global.CRYPT_VERIFYCONTEXT) == 0)
				return false;
			int Size = Marshal.SizeOf(typeof(SBWinCrypt._PROV_ENUMALGS));
			IntPtr Buf = Marshal.AllocHGlobal(Size);
			try
			{
				uint Flags = CRYPT_FIRST;
				uint Len = (uint)Size;
				while (SBWinCrypt.__Global.CryptGetProvParam(FProvHandle, SBWinCrypt.__Global.PP_ENUMALGS, Buf, ref Len, Flags) != 0)
				{
					SBWinCrypt._PROV_ENUMALGS Alg = (SBWinCrypt._PROV_ENUMALGS)Marshal.PtrToStructure(Buf, typeof(SBWinCrypt._PROV_ENUMALGS));
					AddAlgorithm(Alg.aiAlgid, (int)Alg.dwBitLen);
					Flags = CRYPT_NEXT;
					Len = (uint)Size;
				}
			}
			finally
			{
				Marshal.FreeHGlobal(Buf);
			}
			return true;
		}

		/// <summary>
		/// The CNG key storage provider, for RSA and ECDSA keys; false where ncrypt is absent.
		/// </summary>
		[SecurityCritical]
		internal bool InitCNG(bool PublicKeyOnly, bool FIPSCompliant)
		{
			FProviderName = "Microsoft Software Key Storage Provider";
			FFIPSCompliant = FIPSCompliant;
			if (SBWinCrypt.__Global.NCryptOpenStorageProvider(ref FProvHandle, FProviderName, 0) != 0)
				return false;
			AddAlgorithm(0xA400, 2048);
			AddAlgorithm(0x2203, 256);
			if (!PublicKeyOnly)
				AddAlgorithm(0x8004, 160);
			return true;
		}

		private void AddAlgorithm(uint Win32Alg, int Bits)
		{
			int Alg = 0;
			for (int Candidate = 28673; (Alg == 0) && (Candidate <= 29707); Candidate++)
				if (__Global.GetWin32AlgID(Candidate) == Win32Alg)
					Alg = Candidate;
			if (Win32Alg == 0x2400)
				Alg = 29697; // RSA signature keys
			if (Win32Alg == 0x2203)
				Alg = 29702; // ECDSA (CNG)
			if (Alg == 0)
				return;
			TElWin32AlgorithmInfo Info = new TElWin32AlgorithmInfo();
			Info.FAlgorithm = Alg;
			Info.FWin32Algorithm = Win32Alg;
			Info.FBits = Bits;
			Info.FDefaultKeySize = SBConstants.__Global.IsSymmetricKeyAlgorithm(Alg) ? Bits >> 3 : Bits;
			Info.FDefaultBlockSize = ((Alg >= 28677) && (Alg <= 28679)) ? 16 : (((Alg == 28673) ? 1 : 8));
			Info.FFIPSCompliant = FFIPSCompliant && (Alg != 28673) && (Alg != 28674) && (Alg != 28676) && (Alg != 28930) && (Alg != 28931);
			FSupportedAlgorithms.Add(Info);
		}

		/// <summary>
		/// The record of Algorithm, or null. Mode, operation and key size do not narrow the choice;
		/// in FIPS mode only compliant records count.
		/// </summary>
		internal TElWin32AlgorithmInfo GetAlgorithmInfo(int Algorithm, int Mode, int Operation, bool FIPSMode, int KeySize)
		{
			for (int i = 0; i < FSupportedAlgorithms.Count; i++)
			{
				TElWin32AlgorithmInfo Info = (TElWin32AlgorithmInfo)FSupportedAlgorithms[i];
				if ((Info.FAlgorithm == Algorithm) && (!FIPSMode || Info.FFIPSCompliant))
					return Info;
			}
			return null;
		}

		internal bool IsAlgorithmSupported(int Algorithm, int Mode, int Operation, bool FIPSMode)
		{
			return GetAlgorithmInfo(Algorithm, Mode, Operation, FIPSMode, 0) != null;
		}

		[SecurityCritical]
		internal void SecurityCriticalDispose()
		{
			if (FProvHandle != IntPtr.Zero)
			{
				if (FCNGProviderInfo)
					SBWinCrypt.__Global.NCryptFreeObject(FProvHandle);
				else
					SBWinCrypt.__Global.CryptReleaseContext(FProvHandle, 0);
				FProvHandle = IntPtr.Zero;
			}
		}

		public void Dispose()
		{
			FSupportedAlgorithms.Clear();
		}
	}

	public partial class TElWin32CryptoProvider
	{
		/// <summary>
		/// The CSPs the provider looks for, each with whether it is FIPS 140 validated.
		/// </summary>
		private static readonly object[][] KnownProviders = {
			new object[] { SBWinCrypt.__Global.MS_ENHANCED_PROV, 1, true },
			new object[] { SBWinCrypt.__Global.MS_DEF_PROV, 1, false },
			new object[] { "Microsoft Enhanced RSA and AES Cryptographic Provider", 24, true },
			new object[] { "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider", 13, true },
		};

		/// <summary>
		/// Rebuilds the list of usable CSPs: each known one that opens, then the CNG key storage
		/// provider.
		/// </summary>
		[SecuritySafeCritical]
		protected internal void RefreshProviderInfos()
		{
			ClearProviderInfos();
			for (int i = 0; i < KnownProviders.Length; i++)
			{
				TElWin32ProviderInfo Info = new TElWin32ProviderInfo();
				if (Info.Init((string)KnownProviders[i][0], (int)KnownProviders[i][1], (bool)KnownProviders[i][2]))
					FProviderInfos.Add(Info);
				else
					Info.Dispose();
			}
			AddCNGProviderInfo(true);
		}

		private TElWin32CryptoContext NewContext(int Algorithm, int Mode, TElCustomCryptoKey Key, TSBWin32CryptoContextOperation Operation, TElCPParameters Params)
		{
			TElWin32CryptoContext Result = new TElWin32CryptoContext(Algorithm, Mode, Key, Operation, this, Params);
			if (FOptions.StoreKeys)
			{
				FLock.WaitToWrite();
				try
				{
					FContexts.Add(Result);
				}
				finally
				{
					FLock.Done();
				}
			}
			return Result;
		}

		[SecuritySafeCritical]
		public override TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			if (!IsOperationSupported(1, Algorithm, Mode, Key, Params))
				throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
			return NewContext(Algorithm, Mode, Key, TSBWin32CryptoContextOperation.ccoEncrypt, Params);
		}

		[SecuritySafeCritical]
		public override TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			if (!IsOperationSupported(2, Algorithm, Mode, Key, Params))
				throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
			return NewContext(Algorithm, Mode, Key, TSBWin32CryptoContextOperation.ccoDecrypt, Params);
		}

		[SecuritySafeCritical]
		public override TElCustomCryptoContext DecryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			return DecryptInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode, Key, Params, ProgressFunc, ProgressData);
		}

		[SecuritySafeCritical]
		public override TElCustomCryptoContext VerifyInit(int Algorithm, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			if (!IsOperationSupported(6, Algorithm, 0, Key, Params))
				throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
			TElWin32CryptoContext Result = NewContext(Algorithm, 0, Key, TSBWin32CryptoContextOperation.ccoSignDetached, Params);
			Result.FSignature = SBUtils.__Global.CloneArray(SigBuffer, SigStartIndex, SigSize);
			return Result;
		}

		[SecuritySafeCritical]
		public override TElCustomCryptoContext HashInit(int Algorithm, TElCustomCryptoKey Key, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			if (!IsOperationSupported(7, Algorithm, 0, Key, Params))
				throw new EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			return NewContext(Algorithm, 0, Key, TSBWin32CryptoContextOperation.ccoHash, Params);
		}

		private static TElWin32CryptoContext CheckContext(TElCustomCryptoContext Context)
		{
			if (!(Context is TElWin32CryptoContext))
				throw new EElWin32CryptoProviderError(88074, "Invalid context");
			return (TElWin32CryptoContext)Context;
		}

		/// <summary>
		/// Symmetric contexts run CryptEncrypt on whole blocks and keep the rest for the final
		/// call; public-key contexts collect the input. A null OutBuffer asks for the size.
		/// </summary>
		[SecuritySafeCritical]
		public override void EncryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			CheckContext(Context).Update(InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize, true);
		}

		[SecuritySafeCritical]
		public override void DecryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			CheckContext(Context).Update(InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize, false);
		}

		[SecuritySafeCritical]
		public override void EncryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			CheckContext(Context).Final(ref Buffer, StartIndex, ref Size, true);
		}

		[SecuritySafeCritical]
		public override void DecryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElWin32CryptoContext WinCtx = CheckContext(Context);
			if ((WinCtx.FContextType == TSBWin32CryptoContextType.cctPKICrypto) && WinCtx.FUseOAEP)
			{
				if (Buffer == null)
				{
					Size = __Global.SB_MAX_OPRESULT_SIZE;
					return;
				}
				if (!DecryptPKIOAEP(WinCtx, WinCtx.FSpool, 0, SBUtils.__Global.Length(WinCtx.FSpool), ref Buffer, StartIndex, ref Size))
					throw new EElWin32CryptoProviderError(88067, "Decryption failed");
				return;
			}
			WinCtx.Final(ref Buffer, StartIndex, ref Size, false);
		}

		[SecuritySafeCritical]
		public override void HashUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElWin32CryptoContext WinCtx = CheckContext(Context);
			if (WinCtx.FContextType != TSBWin32CryptoContextType.cctHash)
				throw new EElWin32CryptoProviderError(88074, "Invalid context");
			if (Size == 0)
				return;
			GCHandle Pin = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
			try
			{
				if (SBWinCrypt.__Global.CryptHashData(WinCtx.FHashHandle, Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex), (uint)Size, 0) == 0)
					throw new EElWin32CryptoProviderError(88094, "Primitive operation failed");
			}
			finally
			{
				Pin.Free();
			}
		}

		[SecuritySafeCritical]
		public override byte[] HashFinal(TElCustomCryptoContext Context, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElWin32CryptoContext WinCtx = CheckContext(Context);
			if (WinCtx.FContextType != TSBWin32CryptoContextType.cctHash)
				throw new EElWin32CryptoProviderError(88074, "Invalid context");
			return TElWin32CryptoContext.GetHashValue(WinCtx.FHashHandle);
		}

		/// <summary>
		/// Decrypts EncKey with the RSA key and returns the result as a symmetric key of the
		/// KeyAlgOID algorithm in this provider.
		/// </summary>
		[SecuritySafeCritical]
		public override TElCustomCryptoKey DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams, TElCustomCryptoKey Key,
			byte[] KeyAlgOID, byte[] KeyAlgParams, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElCustomCryptoContext Ctx = DecryptInit(EncKeyAlgOID, EncKeyAlgParams, 0, Key, Params, ProgressFunc, ProgressData);
			try
			{
				byte[] Buf = new byte[__Global.SB_MAX_OPRESULT_SIZE];
				int Size = Buf.Length;
				int Total = 0;
				DecryptUpdate(Ctx, EncKey, EncKeyStartIndex, EncKeySize, ref Buf, 0, ref Size);
				Size = Buf.Length;
				DecryptFinal(Ctx, ref Buf, 0, ref Size);
				Total = Size;
				TElCustomCryptoKey Result = CreateKey(KeyAlgOID, KeyAlgParams, Params);
				Result.Value = SBUtils.__Global.CloneArray(Buf, 0, Total);
				return Result;
			}
			finally
			{
				ReleaseCryptoContext(ref Ctx);
			}
		}

		/// <summary>
		/// Signs a hash with the context's key: RSA PSS through the built-in code, otherwise a
		/// CryptoAPI hash object holding the value and CryptSignHash.
		/// </summary>
		[SecurityCritical]
		internal bool SignPKI(TElWin32CryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			if (Context.FUsePSS)
				return SignPKIPSS(Context, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize);
			TElWin32CryptoKey Key = (TElWin32CryptoKey)Context.FKey;
			int HashAlg = Context.FHashAlgorithm;
			byte[] HashValue = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
			if (Context.FInputIsHash && Context.FUseAlgorithmPrefix)
				HashValue = TryDecodeASN1EncodedHash(HashValue, ref HashAlg);
			IntPtr Prov = Key.AcquireKeyProvider();
			IntPtr Hash = TElWin32CryptoContext.CreateHashWithValue(Prov, HashAlg, HashValue);
			try
			{
				return TrySignHash(Context, Hash, Key.FLastKeySpec, ref OutBuffer, OutStartIndex, ref OutSize);
			}
			finally
			{
				SBWinCrypt.__Global.CryptDestroyHash(Hash);
			}
		}

		/// <summary>
		/// 0 when Signature is valid for Hash under the context's public key, 1 when not.
		/// </summary>
		[SecurityCritical]
		internal int VerifyPKI(TElWin32CryptoContext Context, byte[] Hash, byte[] Signature)
		{
			TElWin32CryptoKey Key = (TElWin32CryptoKey)Context.FKey;
			IntPtr Prov = Key.AcquireKeyProvider();
			IntPtr PubKey = Key.ImportPublicKeyHandle(Prov);
			IntPtr HashHandle = TElWin32CryptoContext.CreateHashWithValue(Prov, Context.FHashAlgorithm, Hash);
			byte[] Sig = (byte[])Signature.Clone();
			Array.Reverse(Sig);
			GCHandle Pin = GCHandle.Alloc(Sig, GCHandleType.Pinned);
			try
			{
				return SBWinCrypt.__Global.CryptVerifySignature(HashHandle, Pin.AddrOfPinnedObject(), (uint)Sig.Length, PubKey, IntPtr.Zero, 0) != 0 ? 0 : 1;
			}
			finally
			{
				Pin.Free();
				SBWinCrypt.__Global.CryptDestroyHash(HashHandle);
				SBWinCrypt.__Global.CryptDestroyKey(PubKey);
			}
		}
	}

	internal partial class TElWin32CryptoContext
	{
		private const uint HP_HASHVAL = 2;
		private const uint KP_IV = 1;
		private const uint CRYPT_OAEP = 0x40;

		public TElWin32CryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key, TSBWin32CryptoContextOperation Operation, TElWin32CryptoProvider Prov, TElCPParameters Params)
		{
			FProvider = Prov;
			FAlgorithm = Algorithm;
			FKey = Key;
			FOperation = Operation;
			FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
			Init(Params);
		}

		public TElWin32CryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TSBWin32CryptoContextOperation Operation, TElWin32CryptoProvider Prov, TElCPParameters Params)
			: this(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode, Key, Operation, Prov, Params)
		{
		}

		[SecuritySafeCritical]
		protected internal override int GetBlockSize()
		{
			if (FContextType != TSBWin32CryptoContextType.cctSymCrypto)
				return 0;
			return ((FAlgorithm >= 28677) && (FAlgorithm <= 28679)) ? 16 : ((FAlgorithm == 28673) ? 1 : 8);
		}

		/// <summary>
		/// Creates the CryptoAPI objects of the operation: a hash object, a session key from the
		/// symmetric key value, or, for signing without a ready hash, the hash context that
		/// collects the data.
		/// </summary>
		[SecurityCritical]
		protected internal void PrepareOperation()
		{
			TElWin32CryptoKey Key = FKey as TElWin32CryptoKey;
			if (FContextType == TSBWin32CryptoContextType.cctHash)
			{
				FProvHandle = AcquireVerifyContext();
				if (SBWinCrypt.__Global.CryptCreateHash(FProvHandle, __Global.GetWin32AlgID(FAlgorithm), IntPtr.Zero, 0, ref FHashHandle) == 0)
					throw new EElWin32CryptoProviderError(88094, "Primitive operation failed");
			}
			else if (FContextType == TSBWin32CryptoContextType.cctSymCrypto)
			{
				FProvHandle = AcquireVerifyContext();
				FKeyHandle = Key.ImportSessionKey(FProvHandle);
			}
			else if ((FOperation == TSBWin32CryptoContextOperation.ccoSignDetached) && !FInputIsHash)
				FHashContext = FProvider.CryptoProviderManager.GetSuitableProvider(7, FHashAlgorithm, 0, null, null).HashInit(FHashAlgorithm, null, null, null, null);
		}

		private static IntPtr AcquireVerifyContext()
		{
			IntPtr Prov = IntPtr.Zero;
			if (SBWinCrypt.__Global.CryptAcquireContext(ref Prov, null, null, (uint)SBWinCrypt.__Global.PROV_RSA_AES, SBWinCrypt.__Global.CRYPT_VERIFYCONTEXT) == 0)
				throw new EElWin32CryptoProviderError(88094, "Primitive operation failed");
			return Prov;
		}

		internal static IntPtr CreateHashWithValue(IntPtr Prov, int HashAlgorithm, byte[] HashValue)
		{
			IntPtr Hash = IntPtr.Zero;
			if (SBWinCrypt.__Global.CryptCreateHash(Prov, __Global.GetWin32AlgID(HashAlgorithm), IntPtr.Zero, 0, ref Hash) == 0)
				throw new EElWin32CryptoProviderError(88094, "Primitive operation failed");
			GCHandle Pin = GCHandle.Alloc(HashValue, GCHandleType.Pinned);
			try
			{
				if (SBWinCrypt.__Global.CryptSetHashParam(Hash, HP_HASHVAL, Pin.AddrOfPinnedObject(), 0) == 0)
					throw new EElWin32CryptoProviderError(88094, "Primitive operation failed");
			}
			finally
			{
				Pin.Free();
			}
			return Hash;
		}

		internal static byte[] GetHashValue(IntPtr Hash)
		{
			uint Len = 0;
			SBWinCrypt.__Global.CryptGetHashParam(Hash, HP_HASHVAL, IntPtr.Zero, ref Len, 0);
			byte[] Result = new byte[Len];
			GCHandle Pin = GCHandle.Alloc(Result, GCHandleType.Pinned);
			try
			{
				if (SBWinCrypt.__Global.CryptGetHashParam(Hash, HP_HASHVAL, Pin.AddrOfPinnedObject(), ref Len, 0) == 0)
					throw new EElWin32CryptoProviderError(88094, "Primitive operation failed");
			}
			finally
			{
				Pin.Free();
			}
			return SBUtils.__Global.CloneArray(Result, 0, (int)Len);
		}

		/// <summary>
		/// Runs CryptEncrypt/CryptDecrypt over Data in place (Data must have room for a padding
		/// block); returns the result length.
		/// </summary>
		private int RunCipher(byte[] Data, int Len, bool Final, bool Encrypt, IntPtr KeyHandle, uint Flags)
		{
			GCHandle Pin = GCHandle.Alloc(Data, GCHandleType.Pinned);
			try
			{
				uint Size = (uint)Len;
				uint Res = Encrypt
					? SBWinCrypt.__Global.CryptEncrypt(KeyHandle, IntPtr.Zero, Final ? 1u : 0u, Flags, Pin.AddrOfPinnedObject(), ref Size, (uint)Data.Length)
					: SBWinCrypt.__Global.CryptDecrypt(KeyHandle, IntPtr.Zero, Final ? 1u : 0u, Flags, Pin.AddrOfPinnedObject(), ref Size);
				if (Res == 0)
					throw new EElWin32CryptoProviderError(Encrypt ? 88094 : 88067, Encrypt ? "Primitive operation failed" : "Decryption failed");
				return (int)Size;
			}
			finally
			{
				Pin.Free();
			}
		}

		internal void Update(byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, bool Encrypt)
		{
			int Held = SBUtils.__Global.Length(FSpool);
			int Block = GetBlockSize();
			int Ready = (FContextType == TSBWin32CryptoContextType.cctSymCrypto) ? (Held + InSize) / Block * Block : 0;
			// a decryption keeps its last block back for the final call, which removes the padding
			if (!Encrypt && (Ready == Held + InSize) && (Ready > 0) && (Block > 1))
				Ready -= Block;
			if (OutBuffer == null)
			{
				OutSize = Math.Max(Ready, 1);
				return;
			}
			SBUtils.__Global.SetLength(ref FSpool, Held + InSize);
			SBUtils.__Global.SBMove(InBuffer, InStartIndex, FSpool, Held, InSize);
			if (Ready > 0)
			{
				if (OutSize < Ready)
					throw new EElWin32CryptoProviderError(88080, "Buffer too small");
				byte[] Data = SBUtils.__Global.CloneArray(FSpool, 0, Ready);
				RunCipher(Data, Ready, false, Encrypt, FKeyHandle, 0);
				SBUtils.__Global.SBMove(Data, 0, OutBuffer, OutStartIndex, Ready);
				FSpool = SBUtils.__Global.CloneArray(FSpool, Ready, SBUtils.__Global.Length(FSpool) - Ready);
			}
			OutSize = Ready;
		}

		/// <summary>
		/// The last symmetric block (CryptoAPI adds or removes the PKCS#5 padding), or the whole
		/// public-key operation on the collected input.
		/// </summary>
		internal void Final(ref byte[] Buffer, int StartIndex, ref int Size, bool Encrypt)
		{
			int Held = SBUtils.__Global.Length(FSpool);
			int Needed = (FContextType == TSBWin32CryptoContextType.cctSymCrypto) ? Held + GetBlockSize() : __Global.SB_MAX_OPRESULT_SIZE;
			if (Buffer == null)
			{
				Size = Needed;
				return;
			}
			byte[] Data;
			int Len;
			if (FContextType == TSBWin32CryptoContextType.cctSymCrypto)
			{
				Data = new byte[Needed];
				SBUtils.__Global.SBMove(FSpool, 0, Data, 0, Held);
				Len = RunCipher(Data, Held, true, Encrypt, FKeyHandle, 0);
			}
			else
			{
				TElWin32CryptoKey Key = (TElWin32CryptoKey)FKey;
				IntPtr Prov = Key.AcquireKeyProvider();
				IntPtr KeyHandle = Encrypt ? Key.ImportPublicKeyHandle(Prov) : Key.GetPrivateKeyHandle(Prov);
				try
				{
					Data = new byte[Math.Max(Needed, Held)];
					SBUtils.__Global.SBMove(FSpool, 0, Data, 0, Held);
					// CryptoAPI keeps RSA data little-endian
					if (!Encrypt)
						Array.Reverse(Data, 0, Held);
					Len = RunCipher(Data, Held, true, Encrypt, KeyHandle, FUseOAEP ? CRYPT_OAEP : 0);
					if (Encrypt)
						Array.Reverse(Data, 0, Len);
				}
				finally
				{
					SBWinCrypt.__Global.CryptDestroyKey(KeyHandle);
				}
			}
			if (Size < Len)
				throw new EElWin32CryptoProviderError(88080, "Buffer too small");
			SBUtils.__Global.SBMove(Data, 0, Buffer, StartIndex, Len);
			Size = Len;
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		[SecurityCritical]
		protected internal void SecurityCriticalDispose()
		{
			if (FSecCriticalDisposed)
				return;
			FSecCriticalDisposed = true;
			if (FHashHandle != IntPtr.Zero)
				SBWinCrypt.__Global.CryptDestroyHash(FHashHandle);
			if (FKeyHandle != IntPtr.Zero)
				SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
			if (FProvHandle != IntPtr.Zero)
				SBWinCrypt.__Global.CryptReleaseContext(FProvHandle, 0);
			FHashHandle = IntPtr.Zero;
			FKeyHandle = IntPtr.Zero;
			FProvHandle = IntPtr.Zero;
			if ((FHashContext != null) && (FHashContext.CryptoProvider != null))
				FHashContext.CryptoProvider.ReleaseCryptoContext(ref FHashContext);
		}
	}

	internal partial class TElWin32CryptoKey
	{
		private const uint AT_KEYEXCHANGE = 1;
		private const uint AT_SIGNATURE = 2;
		private const uint PRIVATEKEYBLOB = 7;
		private const uint PLAINTEXTKEYBLOB = 8;
		private const uint CRYPT_EXPORTABLE = 1;

		public TElWin32CryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FProvType = PROV_RSA_FULL;
			FProvName = "";
			FContName = "";
			FUserProvName = "";
			FUserContName = "";
			FLastKeySpec = AT_KEYEXCHANGE;
			FECDomainParameters = new SBECCommon.TElECDomainParameters();
			Reset();
		}

		[SecuritySafeCritical]
		protected override bool GetIsPublic()
		{
			return (SBUtils.__Global.Length(FRSAM) > 0) || (SBUtils.__Global.Length(FDSAY) > 0) || (SBUtils.__Global.Length(FECQ) > 0)
				|| (SBUtils.__Global.Length(FPublicKeyBlob) > 0) || (FCertContext != IntPtr.Zero) || SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm);
		}

		/// <summary>
		/// Secret when the private blob is held, when a container or certificate stands behind the
		/// key, or for a symmetric key with a value.
		/// </summary>
		[SecuritySafeCritical]
		protected override bool GetIsSecret()
		{
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
				return SBUtils.__Global.Length(FValue) > 0;
			return (SBUtils.__Global.Length(FPrivateKeyBlob) > 0) || (FContName.Length > 0) || (FCertContext != IntPtr.Zero);
		}

		[SecuritySafeCritical]
		protected override int GetBits()
		{
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
				return SBUtils.__Global.Length(FValue) << 3;
			if (FAlgorithm == SB_ALGORITHM_PK_DSA)
				return SBUtils.__Global.Length(__Global.TrimParam(FDSAP)) << 3;
			if (__Global.IsECAlgorithm(FAlgorithm))
				return FECDomainParameters.SubgroupBits;
			byte[] M = __Global.TrimParam(FRSAM);
			int Bits = SBUtils.__Global.Length(M) << 3;
			for (int b = 0x80; (Bits > 0) && (b > 0) && ((M[0] & b) == 0); b >>= 1)
				Bits--;
			return Bits;
		}

		[SecuritySafeCritical]
		protected override void SetIV(byte[] Value)
		{
			FIV = SBUtils.__Global.CloneArray(Value);
		}

		[SecuritySafeCritical]
		public override void Reset()
		{
			if (FHandle != IntPtr.Zero)
				SBWinCrypt.__Global.CryptDestroyKey(FHandle);
			if (FReleaseProv && (FProv != IntPtr.Zero))
				SBWinCrypt.__Global.CryptReleaseContext(FProv, 0);
			FHandle = IntPtr.Zero;
			FProv = IntPtr.Zero;
			FReleaseProv = false;
			FCertContext = IntPtr.Zero;
			FPrivateKeyBlob = SBUtils.__Global.EmptyArray();
			FPublicKeyBlob = SBUtils.__Global.EmptyArray();
			FRSAM = SBUtils.__Global.EmptyArray();
			FRSAE = SBUtils.__Global.EmptyArray();
			FDSAP = SBUtils.__Global.EmptyArray();
			FDSAQ = SBUtils.__Global.EmptyArray();
			FDSAG = SBUtils.__Global.EmptyArray();
			FDSAY = SBUtils.__Global.EmptyArray();
			FECQ = SBUtils.__Global.EmptyArray();
			FECD = SBUtils.__Global.EmptyArray();
			FValue = SBUtils.__Global.EmptyArray();
			FIV = SBUtils.__Global.EmptyArray();
			FImportedPrivateKey = false;
			FGeneratedPrivateKey = false;
		}

		[SecuritySafeCritical]
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
			{
				FValue = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
				return;
			}
			FPublicKeyBlob = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
			FRawPublicKey = false;
			RefreshPublicKeyValues();
		}

		/// <summary>
		/// A PKCS#1 RSA private key (the public values are read from it as well).
		/// </summary>
		[SecuritySafeCritical]
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
			{
				FValue = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
				return;
			}
			if (FAlgorithm != SB_ALGORITHM_PK_RSA)
				throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_UNSUPPORTED_KEY_MATERIAL, "Unsupported key format");
			byte[] Blob = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
			byte[] M = null, E = null, D = null;
			int MSize = 0, ESize = 0, DSize = 0;
			SBRSA.__Global.DecodePrivateKey(Blob, ref M, ref MSize, ref E, ref ESize, ref D, ref DSize);
			M = new byte[MSize];
			E = new byte[ESize];
			D = new byte[DSize];
			if ((MSize == 0) || !SBRSA.__Global.DecodePrivateKey(Blob, ref M, ref MSize, ref E, ref ESize, ref D, ref DSize))
				throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_INVALID_KEY_MATERIAL, "Invalid key material");
			FPrivateKeyBlob = Blob;
			FRSAM = __Global.TrimParam(SBUtils.__Global.CloneArray(M, 0, MSize));
			FRSAE = __Global.TrimParam(SBUtils.__Global.CloneArray(E, 0, ESize));
			FImportedPrivateKey = true;
		}

		[SecuritySafeCritical]
		public override void ClearSecret()
		{
			FPrivateKeyBlob = SBUtils.__Global.EmptyArray();
			FValue = SBUtils.__Global.EmptyArray();
			FECD = SBUtils.__Global.EmptyArray();
		}

		[SecuritySafeCritical]
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElWin32CryptoKey Result = new TElWin32CryptoKey(FCryptoProvider);
			Result.FAlgorithm = FAlgorithm;
			Result.FPrivateKeyBlob = SBUtils.__Global.CloneArray(FPrivateKeyBlob);
			Result.FPublicKeyBlob = SBUtils.__Global.CloneArray(FPublicKeyBlob);
			Result.FRawPublicKey = FRawPublicKey;
			Result.FRSAM = SBUtils.__Global.CloneArray(FRSAM);
			Result.FRSAE = SBUtils.__Global.CloneArray(FRSAE);
			Result.FDSAP = SBUtils.__Global.CloneArray(FDSAP);
			Result.FDSAQ = SBUtils.__Global.CloneArray(FDSAQ);
			Result.FDSAG = SBUtils.__Global.CloneArray(FDSAG);
			Result.FDSAY = SBUtils.__Global.CloneArray(FDSAY);
			Result.FValue = SBUtils.__Global.CloneArray(FValue);
			Result.FIV = SBUtils.__Global.CloneArray(FIV);
			Result.FProvType = FProvType;
			Result.FProvName = FProvName;
			Result.FContName = FContName;
			Result.FCertContext = FCertContext;
			Result.FLastKeySpec = FLastKeySpec;
			return Result;
		}

		[SecuritySafeCritical]
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CONTAINERNAME))
				return SBStrUtils.__Global.StrToUTF8(FContName);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_PROVIDERNAME))
				return SBStrUtils.__Global.StrToUTF8(FProvName);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT))
				return SBCryptoProvUtils.__Global.GetBufferFromPointer(FCertContext);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
				return SBUtils.__Global.CloneArray(FRSAM);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
				return SBUtils.__Global.CloneArray(FRSAE);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_P))
				return SBUtils.__Global.CloneArray(FDSAP);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_Q))
				return SBUtils.__Global.CloneArray(FDSAQ);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_G))
				return SBUtils.__Global.CloneArray(FDSAG);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_Y))
				return SBUtils.__Global.CloneArray(FDSAY);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
				return SBUtils.__Global.CloneArray(FECQ);
			return Default;
		}

		[SecuritySafeCritical]
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CONTAINERNAME))
				FContName = SBStrUtils.__Global.UTF8ToStr(Value);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_PROVIDERNAME))
				FProvName = SBStrUtils.__Global.UTF8ToStr(Value);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT))
				FCertContext = SBCryptoProvUtils.__Global.GetPointerFromBuffer(Value);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_KEYEXCHANGEPIN))
				FKeyExchangePIN = SBUtils.__Global.CloneArray(Value);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_SIGNATUREPIN))
				FSignaturePIN = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// The CSP context behind the key: the named container, or a verification context for a
		/// key held only as a blob.
		/// </summary>
		[SecurityCritical]
		internal IntPtr AcquireKeyProvider()
		{
			if (FProv != IntPtr.Zero)
				return FProv;
			uint Flags = FContName.Length > 0 ? 0 : SBWinCrypt.__Global.CRYPT_VERIFYCONTEXT;
			if (SBWinCrypt.__Global.CryptAcquireContext(ref FProv, FContName.Length > 0 ? FContName : null, FProvName.Length > 0 ? FProvName : null, (uint)FProvType, Flags) == 0)
				throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_INVALID_KEY_MATERIAL, "Invalid key material");
			FReleaseProv = true;
			SetProvPINs(FProv);
			return FProv;
		}

		/// <summary>
		/// The private key: the container's key pair, or the imported private blob.
		/// </summary>
		[SecurityCritical]
		internal IntPtr GetPrivateKeyHandle(IntPtr Prov)
		{
			IntPtr Key = IntPtr.Zero;
			if (FContName.Length > 0)
			{
				if (SBWinCrypt.__Global.CryptGetUserKey(Prov, FLastKeySpec, ref Key) == 0)
					throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_INVALID_KEY_MATERIAL, "Invalid key material");
				return Key;
			}
			byte[] MSBlob = null;
			int MSSize = 0;
			SBMSKeyBlob.__Global.WriteMSKeyBlob(FPrivateKeyBlob, ref MSBlob, ref MSSize, (byte)SBMSKeyBlob.__Global.SB_KEY_BLOB_RSA);
			MSBlob = new byte[MSSize];
			if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(FPrivateKeyBlob, ref MSBlob, ref MSSize, (byte)SBMSKeyBlob.__Global.SB_KEY_BLOB_RSA))
				throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_INVALID_KEY_MATERIAL, "Invalid key material");
			return ImportBlob(Prov, MSBlob, MSSize, CRYPT_EXPORTABLE);
		}

		/// <summary>
		/// A handle of the public RSA key: a PUBLICKEYBLOB (header, RSAPUBKEY, little-endian
		/// modulus) made from the modulus and exponent.
		/// </summary>
		[SecurityCritical]
		internal IntPtr ImportPublicKeyHandle(IntPtr Prov)
		{
			byte[] M = __Global.TrimParam(FRSAM);
			byte[] E = __Global.TrimParam(FRSAE);
			int Len = SBUtils.__Global.Length(M);
			byte[] Blob = new byte[20 + Len];
			Blob[0] = 6; // PUBLICKEYBLOB
			Blob[1] = 2;
			Blob[5] = 0xA4; // CALG_RSA_KEYX
			uint PubExp = 0;
			for (int i = 0; i < SBUtils.__Global.Length(E); i++)
				PubExp = (PubExp << 8) | E[i];
			int Size = 12;
			SBMSKeyBlob.__Global.WriteRSAPUBKEY(6, (uint)(Len << 3), PubExp, ref Blob, 8, ref Size);
			for (int i = 0; i < Len; i++)
				Blob[20 + i] = M[Len - 1 - i];
			return ImportBlob(Prov, Blob, Blob.Length, 0);
		}

		/// <summary>
		/// A session key from the symmetric value (PLAINTEXTKEYBLOB), with its IV set.
		/// </summary>
		[SecurityCritical]
		internal IntPtr ImportSessionKey(IntPtr Prov)
		{
			int Len = SBUtils.__Global.Length(FValue);
			byte[] Blob = new byte[12 + Len];
			Blob[0] = (byte)PLAINTEXTKEYBLOB;
			Blob[1] = 2; // CUR_BLOB_VERSION
			uint AlgID = __Global.GetWin32AlgID(FAlgorithm);
			Blob[4] = (byte)AlgID;
			Blob[5] = (byte)(AlgID >> 8);
			Blob[8] = (byte)Len;
			Blob[9] = (byte)(Len >> 8);
			SBUtils.__Global.SBMove(FValue, 0, Blob, 12, Len);
			IntPtr Key = ImportBlob(Prov, Blob, Blob.Length, 0);
			if (SBUtils.__Global.Length(FIV) > 0)
			{
				GCHandle Pin = GCHandle.Alloc(FIV, GCHandleType.Pinned);
				try
				{
					SBWinCrypt.__Global.CryptSetKeyParam(Key, 1, Pin.AddrOfPinnedObject(), 0);
				}
				finally
				{
					Pin.Free();
				}
			}
			return Key;
		}

		private static IntPtr ImportBlob(IntPtr Prov, byte[] Blob, int Size, uint Flags)
		{
			IntPtr Key = IntPtr.Zero;
			GCHandle Pin = GCHandle.Alloc(Blob, GCHandleType.Pinned);
			try
			{
				if (SBWinCrypt.__Global.CryptImportKey(Prov, Pin.AddrOfPinnedObject(), (uint)Size, IntPtr.Zero, Flags, ref Key) == 0)
					throw new EElWin32CryptoProviderError(SB_CRYPTOPROVIDER_ERROR_INVALID_KEY_MATERIAL, "Invalid key material");
			}
			finally
			{
				Pin.Free();
			}
			return Key;
		}

		/// <summary>
		/// Exports the container's private key (PRIVATEKEYBLOB) into FPrivateKeyBlob as PKCS#1;
		/// with CheckOnly it only tells whether the key can be exported.
		/// </summary>
		[SecuritySafeCritical]
		internal bool LoadPrivateKeyFromWin32(bool CheckOnly)
		{
			if (FContName.Length == 0)
				return SBUtils.__Global.Length(FPrivateKeyBlob) > 0;
			IntPtr Prov = AcquireKeyProvider();
			IntPtr Key = IntPtr.Zero;
			if (SBWinCrypt.__Global.CryptGetUserKey(Prov, FLastKeySpec, ref Key) == 0)
				return false;
			try
			{
				uint Len = 0;
				if (SBWinCrypt.__Global.CryptExportKey(Key, IntPtr.Zero, PRIVATEKEYBLOB, 0, IntPtr.Zero, ref Len) == 0)
					return false;
				if (CheckOnly)
					return true;
				byte[] MSBlob = new byte[Len];
				GCHandle Pin = GCHandle.Alloc(MSBlob, GCHandleType.Pinned);
				try
				{
					if (SBWinCrypt.__Global.CryptExportKey(Key, IntPtr.Zero, PRIVATEKEYBLOB, 0, Pin.AddrOfPinnedObject(), ref Len) == 0)
						return false;
				}
				finally
				{
					Pin.Free();
				}
				byte[] Blob = null;
				int Size = 0;
				int BlobType;
				SBMSKeyBlob.__Global.ParseMSKeyBlob(MSBlob, ref Blob, ref Size, out BlobType);
				Blob = new byte[Size];
				if (SBMSKeyBlob.__Global.ParseMSKeyBlob(MSBlob, ref Blob, ref Size, out BlobType) != 0)
					return false;
				FPrivateKeyBlob = SBUtils.__Global.CloneArray(Blob, 0, Size);
				return true;
			}
			finally
			{
				SBWinCrypt.__Global.CryptDestroyKey(Key);
			}
		}

		/// <summary>
		/// A new exportable RSA key pair in the container named by the key (a new random name
		/// when none is set).
		/// </summary>
		[SecuritySafeCritical]
		internal void GenerateRSAKeyPair(int Bits, TElCPParameters Params)
		{
			Reset();
			if (FContName.Length == 0)
			{
				FContName = Guid.NewGuid().ToString();
				FReleaseContainer = true;
			}
			if (SBWinCrypt.__Global.CryptAcquireContext(ref FProv, FContName, FProvName.Length > 0 ? FProvName : null, (uint)FProvType, 8) == 0) // CRYPT_NEWKEYSET
				throw new EElWin32CryptoProviderError(88095, "Key generation failed");
			FReleaseProv = true;
			if (SBWinCrypt.__Global.CryptGenKey(FProv, AT_KEYEXCHANGE, ((uint)Bits << 16) | CRYPT_EXPORTABLE, ref FHandle) == 0)
				throw new EElWin32CryptoProviderError(88095, "Key generation failed");
			FLastKeySpec = AT_KEYEXCHANGE;
			FGeneratedPrivateKey = true;
			uint Len = 0;
			SBWinCrypt.__Global.CryptExportKey(FHandle, IntPtr.Zero, 6, 0, IntPtr.Zero, ref Len); // PUBLICKEYBLOB
			byte[] MSBlob = new byte[Len];
			GCHandle Pin = GCHandle.Alloc(MSBlob, GCHandleType.Pinned);
			try
			{
				if (SBWinCrypt.__Global.CryptExportKey(FHandle, IntPtr.Zero, 6, 0, Pin.AddrOfPinnedObject(), ref Len) == 0)
					throw new EElWin32CryptoProviderError(88095, "Key generation failed");
			}
			finally
			{
				Pin.Free();
			}
			// PUBLICKEYBLOB: 8-byte header, RSAPUBKEY (magic, bit length, exponent), modulus little-endian
			int ModLen = Bits >> 3;
			FRSAE = __Global.TrimParam(new byte[] { MSBlob[19], MSBlob[18], MSBlob[17], MSBlob[16] });
			FRSAM = new byte[ModLen];
			for (int i = 0; i < ModLen; i++)
				FRSAM[i] = MSBlob[20 + ModLen - 1 - i];
		}
	}
}
