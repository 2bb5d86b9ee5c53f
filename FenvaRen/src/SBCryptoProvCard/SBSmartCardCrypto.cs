/*
 * Holds the shared state and property handling for smart-card crypto contexts, and defines the
 * exception type used to report their errors. Init sorts the algorithm into a context type, passes
 * each caller parameter through SetContextProp, clears the hash context and only then calls the
 * subclass's PrepareOperation, so the properties are in place before preparation. GetContextProp
 * and SetContextProp map property IDs onto the hash, prefix and padding-scheme fields. Destroy
 * releases the key (when the context owns it), the hash context and the pinned mechanism
 * parameter. Key size, block size, digest size, mode and cloning cannot be changed here: their
 * setters and Clone throw.
 */
using System;
using SBCryptoProv;
using System.Runtime.InteropServices;

namespace SBCryptoProvCard
{
	[ComVisible(true)]
	public abstract partial class TElSmartCardCryptoContext : TElCustomCryptoContext
	{ 
		protected internal int FAlgorithm = 0;
		protected internal TElCustomCryptoKey FKey = null;
		protected internal IntPtr FActualKeyHandle = IntPtr.Zero;
		protected internal bool FReleaseKeyHandle = false;
		/// <summary>
		/// When true, Destroy returns FKey to the key's own crypto provider for release; when false
		/// the key is left to whoever supplied it.
		/// </summary>
		protected internal bool FReleaseKeyObject = false;
		protected internal byte[] FSpool = null;
		protected internal byte[] FSignSource = null;
		protected internal TSBSmartCardCryptoContextType FContextType = 0;
		protected internal int FHashAlgorithm = 0;
		protected internal bool FInputIsHash = false;
		protected internal byte[] FHashFuncOID = null;  
		protected internal TElCustomCryptoContext FHashContext = null;
		protected internal TSBSmartCardCryptoContextOperation FOperation = 0;
		protected internal bool FUseAlgorithmPrefix = false;
		/// <summary>
		/// FUseOAEP and FUsePSS are set as a pair by SetContextProp, so that path never makes both
		/// true; both false means the PKCS#1 scheme.
		/// </summary>
		protected internal bool FUseOAEP = false;
		protected internal bool FUsePSS = false;
		protected internal int FMode = 0;
		protected internal byte[] FMechanismParameter = null;
		protected internal int FSpecSignMechanism = 0;
		protected internal byte[] FSignature = null;
		protected internal bool FOperationDone = false;
		protected internal int FOperationResult = 0;
		protected internal IntPtr FCardHandle = IntPtr.Zero;
		protected internal String FReaderName = null;
		protected internal bool FReleaseCardHandle = false;

		/// <summary>
		/// Keeps FMechanismParameter at a fixed address. SetMechanismParameter frees any earlier
		/// pin before taking a new one, and Destroy frees the last one.
		/// </summary>
		protected internal GCHandle FMechanismParameterPin;

		[System.Security.SecuritySafeCritical]
		protected internal abstract void PrepareOperation();

		/// <summary>
		/// The old pin is freed first so that repeated calls do not pile up pinned handles. The new
		/// pin targets the array returned by CloneArray, not the caller's Data.
		/// </summary>
		[System.Security.SecurityCritical]
		protected internal void SetMechanismParameter(byte[] Data)
		{
			if (FMechanismParameterPin.IsAllocated)
				FMechanismParameterPin.Free();
			FMechanismParameter = SBUtils.__Global.CloneArray(Data);
			FMechanismParameterPin = GCHandle.Alloc(FMechanismParameter, GCHandleType.Pinned);
		}

		[System.Security.SecuritySafeCritical]
		protected internal override int GetAlgorithm() { return FAlgorithm; }

		/// <summary>
		/// The algorithm class is not stored here; the owning provider works it out from FAlgorithm
		/// on each call.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal override int GetAlgorithmClass() { return FProvider.GetAlgorithmClass(FAlgorithm); }

		/// <summary>
		/// The size comes from the attached key's Bits, so it is 0 until a key is set.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal override int GetKeySize()
		{
			if (FKey != null)
				return FKey.Bits;
			else
				return 0;
		}

		/// <summary>
		/// The key size follows the key, so any attempt to set it throws error 88091.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal override void SetKeySize(int Value)
		{
			throw new EElSmartCardCryptoProviderError(88091,
				"Cannot modify read-only property");
		}

		/// <summary>
		/// Block and digest sizes have no meaning for this context, and both of their getters and
		/// setters throw error 88066.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal override int GetBlockSize()
		{
			throw new EElSmartCardCryptoProviderError(88066,
				"Unsupported feature");
		}

		[System.Security.SecuritySafeCritical]
		protected internal override void SetBlockSize(int Value)
		{
			throw new EElSmartCardCryptoProviderError(88066, 
				"Unsupported feature");
		}

		[System.Security.SecuritySafeCritical]
		protected internal override int GetDigestSize()
		{
			throw new EElSmartCardCryptoProviderError(88066,
				"Unsupported feature");
		}

		[System.Security.SecuritySafeCritical]
		protected internal override void SetDigestSize(int Value)
		{
			throw new EElSmartCardCryptoProviderError(88066,
				"Unsupported feature");
		}

		/// <summary>
		/// Mode always reads as 0, and the setter below rejects every value.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal override int GetMode()
		{
			return 0;
		}

		[System.Security.SecuritySafeCritical]
		protected internal override void SetMode(int Value)
		{
			// not supported
			throw new EElSmartCardCryptoProviderError("Cannot modify read-only property");
		}

		/// <summary>
		/// Order matters. The context type is fixed first, then each parameter is applied through
		/// SetContextProp, so the hash and scheme fields are set before the subclass's
		/// PrepareOperation runs. A null Params skips the loop. With Count 0, lastIndex is -1 and
		/// the body never runs.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void Init(TElCPParameters Params)
		{
			// The checks run in sequence and the first match wins; an algorithm that matches none
			// of the four leaves scctUndefined.
			if (SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
				FContextType = TSBSmartCardCryptoContextType.scctPKICrypto;
			else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
				FContextType = TSBSmartCardCryptoContextType.scctSymCrypto;
			else if (SBConstants.__Global.IsHashAlgorithm(FAlgorithm))
				FContextType = TSBSmartCardCryptoContextType.scctHash;
			else if (SBConstants.__Global.IsMACAlgorithm(FAlgorithm))
				FContextType = TSBSmartCardCryptoContextType.scctHMAC;
			else
				FContextType = TSBSmartCardCryptoContextType.scctUndefined;

			if (Params != null)
			{
				for (int i = 0, lastIndex = Params.Count - 1; i <= lastIndex; i++)
					SetContextProp(Params.get_OIDs(i), Params[i]);
			}

			FHashContext = null;

			PrepareOperation();
		}

		[System.Security.SecuritySafeCritical]
		protected internal int GetUsedHashFunction()
		{
			return FHashAlgorithm;
		}

		/// <summary>
		/// A non-empty FHashFuncOID wins and is returned as a CloneArray result. When it is null or
		/// has length 0, the length test yields 0 and the OID is derived from FHashAlgorithm
		/// instead.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal byte[] GetUsedHashFunctionOID()
		{
			if ((FHashFuncOID != null ? FHashFuncOID.Length : 0) > 0)
				return SBUtils.__Global.CloneArray(FHashFuncOID);
			else
				return SBConstants.__Global.GetOIDByHashAlgorithm(GetUsedHashFunction());
		}

		/// <summary>
		/// Each resource is released only if present: the key only when this context owns it,
		/// through the key's own provider, and the hash context only when it has a provider.
		/// base.Destroy runs last, after the pin is freed.
		/// </summary>
		public override void Destroy()
		{
			if (FReleaseKeyObject && FKey != null)
				FKey.CryptoProvider.ReleaseKey(ref FKey);

			if (FHashContext != null && FHashContext.CryptoProvider != null)
				FHashContext.CryptoProvider.ReleaseCryptoContext(ref FHashContext);

			if (FMechanismParameterPin.IsAllocated)
				FMechanismParameterPin.Free();

			base.Destroy();
		}

		[System.Security.SecuritySafeCritical]
		public override TElCustomCryptoContext Clone(TElCPParameters Params = null)
		{
			// Cloning is not supported; every call throws error 88093 whatever Params holds.
			throw new EElSmartCardCryptoProviderError(88093,
				"Cannot clone a context");
		}

		[System.Security.SecuritySafeCritical]
		public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
		{
			byte[] Result;

			// Property IDs are compared by content, not by reference. An unrecognised ID returns
			// Default as given, which may be null.
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
				Result = SBCryptoProvUtils.__Global.GetBufferFromBool(FUseAlgorithmPrefix);

			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
				Result = SBConstants.__Global.GetOIDByAlgorithm(FHashAlgorithm);

			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
				Result = SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash);

			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
				Result = SBUtils.__Global.CloneArray(FHashFuncOID);

			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				// OAEP is tested before PSS; when neither flag is set the context reports PKCS#1.
				if (FUseOAEP)
					Result = (byte[])SBCryptoProv.__Global.SB_ALGSCHEME_OAEP;
				else if (FUsePSS)
					Result = (byte[])SBCryptoProv.__Global.SB_ALGSCHEME_PSS;
				else
					Result = (byte[])SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1;
			}
			else
				Result = Default;

			return Result;
		}

		[System.Security.SecuritySafeCritical]
		public override void SetContextProp(byte[] PropID, byte[] Value)
		{
			// Unknown property IDs fall through every branch and are ignored without error. Only
			// an unknown value for the algorithm scheme throws.
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
				FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);

			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
				FInputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);

			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
				FHashFuncOID = SBUtils.__Global.CloneArray(Value);

			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
				FUseAlgorithmPrefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);

			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				// Each recognised scheme sets both flags, which keeps OAEP and PSS exclusive. Any
				// other value throws error 88083, with the value shown through BinaryToString.
				if (SBUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1))
				{
					FUseOAEP = false;
					FUsePSS = false;
				}
				else if (SBUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_OAEP))
				{
					FUseOAEP = true;
					FUsePSS = false;
				}
				else if (SBUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_PSS))
				{
					FUseOAEP = false;
					FUsePSS = true;
				}
				else
					throw new EElSmartCardCryptoProviderError(88083,
						"Unsupported property value ({0})", SBUtils.__Global.BinaryToString(Value));
			}
		}
	}

	/// <summary>
	/// Carries a numeric error code, an optional supplementary code and a formatted message. Every
	/// constructor passes its arguments unchanged to the matching EElCryptoProviderError
	/// constructor.
	/// </summary>
	[ComVisible(true)]
	public class EElSmartCardCryptoProviderError : EElCryptoProviderError
	{

		public EElSmartCardCryptoProviderError(
			int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) :
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElSmartCardCryptoProviderError(
			int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) :
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElSmartCardCryptoProviderError(
			int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) :
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElSmartCardCryptoProviderError(
			int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) :
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{}

		public EElSmartCardCryptoProviderError(
			int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) :
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{}

		public EElSmartCardCryptoProviderError(
			int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{}

		public EElSmartCardCryptoProviderError(
			int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) :
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{}

		public EElSmartCardCryptoProviderError(
			int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) :
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{}

		public EElSmartCardCryptoProviderError(
			int AErrorCode, String AMessageFormat, String Param1, String Param2) :
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElSmartCardCryptoProviderError(
			int AErrorCode, String AMessageFormat, int Param1, int Param2) :
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElSmartCardCryptoProviderError(
			int AErrorCode, String AMessageFormat, int Param1, String Param2) :
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElSmartCardCryptoProviderError(
			int AErrorCode, String AMessageFormat, String Param1, int Param2) :
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElSmartCardCryptoProviderError(
			int AErrorCode, String AMessageFormat, int Param1) :
				base(AErrorCode, AMessageFormat, Param1)
		{}

		public EElSmartCardCryptoProviderError(
			int AErrorCode, String AMessageFormat, String Param1) :
				base(AErrorCode, AMessageFormat, Param1)
		{}

		/// <summary>
		/// The flag is passed to the base constructor, which decides whether the error code appears
		/// in the message text.
		/// </summary>
		public EElSmartCardCryptoProviderError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{}

		public EElSmartCardCryptoProviderError(int AErrorCode, String AMessage, Exception InnerException) :
			base(AErrorCode, AMessage, InnerException)
		{}

		public EElSmartCardCryptoProviderError(int AErrorCode, int ASupplErrorCode, String AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage)
		{}

		public EElSmartCardCryptoProviderError(int AErrorCode, String AMessage) :
			base(AErrorCode, AMessage)
		{}

		/// <summary>
		/// The only constructor without an error code; it is used by SetMode.
		/// </summary>
		public EElSmartCardCryptoProviderError(string AMessage) :
			base(AMessage)
		{}
	}
}
