/*
 * Configures a PIV card context for signing or cipher work. SetContextProp stores the hash
 * algorithm, the input-is-hash flag, the hash function OID, the algorithm-prefix flag and the
 * scheme, and GetContextProp reads them back. Before a detached sign or verify of unhashed data,
 * PrepareOperation opens a hash context from a provider that the provider's manager selects.
 * Padding reads as 0 and can't be changed, and the output size estimate depends only on the key
 * size.
 */
using System.Runtime.InteropServices;
using System.Security;
using SBCryptoProvCard;
using SBCryptoProv;
using SBSymmetricCrypto;
using SBConstants;
using SBUtils;

namespace SBCryptoProvCardPIV
{
	[ComVisibleAttribute(true)]
	public class TElPIVCardCryptoContext : TElSmartCardCryptoContext
	{
		[SecuritySafeCritical]
		protected internal override void PrepareOperation()
		{
			// Only detached sign or verify with raw input needs hashing here; when FInputIsHash is
			// true the caller's data is used as is and FHashContext is left untouched.
			if ((FOperation == TSBSmartCardCryptoContextOperation.sccoSignDetached || FOperation == TSBSmartCardCryptoContextOperation.sccoVerifyDetached) && (!FInputIsHash))
			{
				// FProvider must be a TElPIVCardCryptoProvider or the cast throws; the manager
				// then picks a provider able to handle FHashAlgorithm.
				TElCustomCryptoProvider prov = ((TElPIVCardCryptoProvider)FProvider).ReturnCryptoProviderManager().GetSuitableProvider(7,
					FHashAlgorithm, 0, null, null);

				FHashContext = prov.HashInit(FHashAlgorithm, null, null);
			}
		}


		[SecuritySafeCritical]
		protected internal override int GetPadding()
		{
			return 0;
		}


		[SecuritySafeCritical]
		protected internal override void SetPadding(int Value)
		{
			throw new EElSmartCardCryptoProviderError("Unsupported feature");
		}


		[SecuritySafeCritical]
		public override long EstimateOutputSize(long InSize)
		{
			// InSize is ignored, so a 2048-bit key gives 2048 / 8 + 1 = 257 bytes whatever the
			// input length.
			return GetKeySize() / 8 + 1;
		}


		public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result;
			// Each branch matches PropID by content, so an unknown ID falls through and the
			// caller's Default comes back unchanged.
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FUseAlgorithmPrefix);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
				result = SBConstants.__Global.GetOIDByAlgorithm(FHashAlgorithm);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
				result = SBUtils.__Global.CloneArray(FHashFuncOID);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				// OAEP is checked first, so if both flags were set the scheme reads as OAEP; with
				// neither flag set it reads as PKCS1.
				if (FUseOAEP)
					result = SBCryptoProv.__Global.SB_ALGSCHEME_OAEP;
				else if (FUsePSS)
					result = SBCryptoProv.__Global.SB_ALGSCHEME_PSS;
				else
					result = SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1;
			}
			else
				result = Default;
			return result;
		}


		[SecuritySafeCritical]
		public override void SetContextProp(byte[] PropID, byte[] Value)
		{
			// An unrecognized PropID is ignored without error, and FHashFuncOID is stored as a
			// copy so the caller may reuse its buffer.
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
				// Each accepted scheme sets both flags, which keeps OAEP and PSS from being on
				// together; any other value throws 88083 with the value shown in the message.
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
					throw new EElSmartCardCryptoProviderError(88083, "Unsupported property value ({0})", SBUtils.__Global.BinaryToString(Value));
			}
		}

		[SecuritySafeCritical]
		public TElPIVCardCryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key, TSBSmartCardCryptoContextOperation Operation, TElCustomCryptoProvider Prov,
			TElCPParameters Params) : base(Algorithm, Mode, Key, Operation, Prov, Params)
		{
		}


		[SecuritySafeCritical]
		public TElPIVCardCryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TSBSmartCardCryptoContextOperation Operation,
			TElCustomCryptoProvider Prov, TElCPParameters Params) : base(AlgOID, AlgParams, Mode, Key, Operation, Prov, Params)
		{
		}
	}
}
