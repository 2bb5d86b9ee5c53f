/*
 * Holds the state and property handling of a Win32 provider crypto context. Init sorts the
 * algorithm into a public-key, symmetric, hash or undefined context, then applies any caller
 * parameters through SetContextProp. It then clears the hash context and calls PrepareOperation.
 * Properties are addressed by byte-array IDs compared by content: on set an unknown ID is ignored,
 * and on get it returns the caller's default. Key size, block size, mode and digest size can't be
 * changed here, and cloning is refused.
 */
using System;
using System.Security;
using SBUtils;
using SBConstants;
using SBCryptoProv;
using SBCryptoProvUtils;

namespace SBCryptoProvWin32
{
	internal partial class TElWin32CryptoContext : TElCustomCryptoContext
	{
		[SecuritySafeCritical]
		protected internal override int GetAlgorithm()
		{
			return FAlgorithm;
		}
		
		[SecuritySafeCritical]
		protected internal override int GetAlgorithmClass()
		{
			// Asks the owning provider to classify FAlgorithm instead of reading FContextType.
			return this.FProvider.GetAlgorithmClass(FAlgorithm);
		}
		
		[SecuritySafeCritical]
		protected internal override int GetKeySize()
		{
			// Reports the attached key's bit length, or 0 while no key is attached.
			int result;
			if (FKey != null)
			{
				result = FKey.Bits;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		
		[SecuritySafeCritical]
		protected internal override void SetKeySize(int Value)
		{
			// Key size follows from the key, so this setter always throws 88091, as do the block
			// size and mode setters.
			throw new EElWin32CryptoProviderError(88091, "Cannot modify read-only property");
		}
		
		[SecuritySafeCritical]
		protected internal override void SetBlockSize(int Value)
		{
			throw new EElWin32CryptoProviderError(88091, "Cannot modify read-only property");
		}
		
		[SecuritySafeCritical]
		protected internal override int GetDigestSize()
		{
			// Both digest size accessors throw 88066 in this class, hash contexts included.
			throw new EElWin32CryptoProviderError(88066, "Feature not available");
		}
		
		[SecuritySafeCritical]
		protected internal override void SetDigestSize(int Value)
		{
			throw new EElWin32CryptoProviderError(88066, "Feature not available");
		}
		
		[SecuritySafeCritical]
		protected internal override int GetMode()
		{
			// Always returns 0, and SetMode refuses any change.
			return 0;
		}
		
		[SecuritySafeCritical]
		protected internal override void SetMode(int Value)
		{
			throw new EElWin32CryptoProviderError(88091, "Cannot modify read-only property");
		}
		
		[SecuritySafeCritical]
		protected internal override int GetPadding()
		{
			return FPadding;
		}
		
		[SecuritySafeCritical]
		protected internal override void SetPadding(int Value)
		{
			// Padding is accepted only on a symmetric context, a type Init derives from the
			// algorithm; any other context type throws 88074.
			if (FContextType == TSBWin32CryptoContextType.cctSymCrypto)
			{
				FPadding = Value;
			}
			else
			{
				throw new EElWin32CryptoProviderError(88074, "Not a symmetric cipher context");
			}
		}
		
		[SecuritySafeCritical]
		protected internal void Init(TElCPParameters Params)
		{
			int I;
			
			// Public-key is tested first, then symmetric, then hash or MAC, so an algorithm
			// matching several tests takes the first match; one matching none becomes
			// cctUndefined.
			if (SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
			{
				FContextType = TSBWin32CryptoContextType.cctPKICrypto;
			}
			else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
			{
				FContextType = TSBWin32CryptoContextType.cctSymCrypto;
			}
			else if (SBConstants.__Global.IsHashAlgorithm(FAlgorithm) || SBConstants.__Global.IsMACAlgorithm(FAlgorithm))
			{
				FContextType = TSBWin32CryptoContextType.cctHash;
			}
			else
			{
				FContextType = TSBWin32CryptoContextType.cctUndefined;
			}
			
			// Parameters are applied only after the context type is known, because the padding
			// property is rejected outside symmetric contexts; a null Params skips this step.
			if (Params != null)
			{
				for (I = 0; I <= Params.Count - 1; I++)
				{
					SetContextProp(Params.get_OIDs(I), Params[I]);
				}
			}
			
			FHashContext = null;
			
			// Runs last, so it sees the context type and every property applied above.
			PrepareOperation();
		}
		
		/// <summary>
		/// Only the disposing path does work: the two flags keep SecurityCriticalDispose from
		/// running a second time, and base.Dispose runs in finally even if that call throws.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (Disposing)
			{
				try
				{
					if (!FDisposed && !FSecCriticalDisposed)
					{
						SecurityCriticalDispose();
					}
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}
		
		// public
		[SecuritySafeCritical]
		public override long EstimateOutputSize(long InSize)
		{
			// Ignores InSize and returns a fixed bound of SB_MAX_OPRESULT_SIZE plus 256 bytes.
			return __Global.SB_MAX_OPRESULT_SIZE + 256;
		}
		
		[SecuritySafeCritical]
		public override TElCustomCryptoContext Clone(TElCPParameters Params = null)
		{
			throw new EElWin32CryptoProviderError(88093, "Cannot clone a context");
		}
		
		[SecuritySafeCritical]
		public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result;
			
			// Each branch compares PropID by content, so any byte array with the same bytes
			// matches the constant.
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FUseAlgorithmPrefix);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
			{
				result = SBConstants.__Global.GetOIDByAlgorithm(FHashAlgorithm);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
			{
				result = SBUtils.__Global.CloneArray(FHashFuncOID);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				// OAEP is checked before PSS. SetContextProp never leaves both set, and with
				// neither set the scheme reads as PKCS1.
				if (FUseOAEP)
				{
					result = __Global.SB_ALGSCHEME_OAEP;
				}
				else if (FUsePSS)
				{
					result = __Global.SB_ALGSCHEME_PSS;
				}
				else
				{
					result = __Global.SB_ALGSCHEME_PKCS1;
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FPlainECDSA);
			}
			else
			{
				// Unknown IDs return the caller's Default, which is null when none is given. The
				// padding type is among them, because only SetContextProp handles it.
				result = Default;
			}
			return result;
		}
		
		[SecuritySafeCritical]
		public override void SetContextProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
			{
				// A null or empty value leaves the current hash algorithm unchanged instead of
				// resetting it.
				if (Value != null && Value.Length > 0)
				{
					FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
			{
				FInputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
			{
				FHashFuncOID = SBUtils.__Global.CloneArray(Value);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
			{
				FUseAlgorithmPrefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
			{
				// On a symmetric context, the PKCS5 scheme value sets Padding to 1, a null or
				// empty value sets 0, and any other value throws 88083 with the value as text. Any
				// other context type throws 88074 before the value is looked at.
				if (FContextType == TSBWin32CryptoContextType.cctSymCrypto)
				{
					if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PKCS5))
					{
						this.Padding = 1;
					}
					else if (Value == null || Value.Length == 0)
					{
						this.Padding = 0;
					}
					else
					{
						throw new EElWin32CryptoProviderError(88083, "Unsupported property value ({0})", SBUtils.__Global.BinaryToString(Value));
					}
				}
				else
				{
					throw new EElWin32CryptoProviderError(88074, "Not a symmetric cipher context");
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
			{
				FPlainECDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				// Each accepted scheme sets both flags, so at most one of FUsePSS and FUseOAEP is
				// true; an unknown value throws 88083 and leaves both flags as they were.
				if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PKCS1))
				{
					FUsePSS = false;
					FUseOAEP = false;
				}
				else if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_OAEP))
				{
					FUsePSS = false;
					FUseOAEP = true;
				}
				else if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PSS))
				{
					FUsePSS = true;
					FUseOAEP = false;
				}
				else
				{
					throw new EElWin32CryptoProviderError(88083, "Unsupported property value ({0})", SBUtils.__Global.BinaryToString(Value));
				}
			}
		}
	}
}

namespace SBCryptoProvWin32
{
	internal partial class TElWin32CryptoContext : TElCustomCryptoContext
	{
		/// <summary>
		/// Algorithm ID that GetAlgorithm returns and that Init sorts into FContextType.
		/// </summary>
		protected internal int FAlgorithm;
		protected internal TElCustomCryptoKey FKey;
		protected internal byte[] FSpool;
		protected internal byte[] FOtherSpool;
		protected internal byte[] FSignSource;
		/// <summary>
		/// Set by Init; SetPadding and the padding property check it.
		/// </summary>
		protected internal TSBWin32CryptoContextType FContextType;
		protected internal int FHashAlgorithm;
		protected internal bool FInputIsHash;
		protected internal byte[] FHashFuncOID;
		protected internal TElCustomCryptoContext FHashContext;
		protected internal TSBWin32CryptoContextOperation FOperation;
		/// <summary>
		/// SetContextProp never leaves FUseOAEP and FUsePSS both true; with neither set,
		/// GetContextProp reports PKCS1.
		/// </summary>
		protected internal bool FUseOAEP;
		protected internal bool FUsePSS;
		protected internal IntPtr FProvHandle;
		protected internal IntPtr FHashHandle;
		protected internal IntPtr FExtraHashHandle;
		protected internal IntPtr FKeyHandle;
		protected internal bool FOperationDone;
		protected internal int FOperationResult;
		protected internal byte[] FSignature;
		/// <summary>
		/// Set to 1 by the PKCS5 padding value and to 0 by an empty one.
		/// </summary>
		protected internal int FPadding;
		protected internal bool FUseAlgorithmPrefix;
		protected internal bool FPlainECDSA;
		/// <summary>
		/// Dispose checks this flag together with FDisposed to decide whether
		/// SecurityCriticalDispose still has to run.
		/// </summary>
		protected internal bool FSecCriticalDisposed;
	}
}
