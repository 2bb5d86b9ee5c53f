/*
 * Defines the exception types raised for hash function failures and a key object for message
 * authentication codes that holds a raw key byte array and a nonce. The exception classes only
 * forward each constructor overload to their base provider error, with the unsupported-error class
 * deriving from the general hash error. The key reports itself as public, exportable, valid and
 * non-persistent, so its bytes move through the public import, export and clear paths while the
 * secret paths do nothing. A nested metaclass singleton lets the provider create instances for a
 * given provider without naming the type directly.
 */
using System;
using System.Runtime.InteropServices;

using System.Security.Cryptography.X509Certificates;

using SBConstants;
using SBSharedResource;

using SBASN1;
using SBASN1Tree;




using SBUtils;






#pragma warning disable 1591

namespace SBCryptoProvBuiltInHash
{
	/// <summary>
	/// Base error for hash function failures; every constructor passes its code, supplementary
	/// code, message format and parameters unchanged to the provider error base.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElHashFunctionError : SBCryptoProv.EElCryptoProviderError
	{
		public EElHashFunctionError(string AMessage) : base(AMessage) { }

		public EElHashFunctionError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }

		public EElHashFunctionError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }

		public EElHashFunctionError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}

	/// <summary>
	/// Raised for hash operations that are not supported; since it derives from the hash function
	/// error, handlers catching that base also catch this one.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElHashFunctionUnsupportedError : EElHashFunctionError
	{
		public EElHashFunctionUnsupportedError(string AMessage) : base(AMessage) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}

	/// <summary>
	/// Holds MAC key material in FValue and an optional nonce in FNonce, with the nonce exposed
	/// through the IV accessors.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElBuiltInMACKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
	{
		/// <summary>
		/// Raw key bytes; their length sets the reported bit size and is what public export writes
		/// out.
		/// </summary>
		protected internal byte [] FValue;
		/// <summary>
		/// Nonce read and written through the IV accessors, and compared and cloned alongside the
		/// key value.
		/// </summary>
		protected internal byte [] FNonce;
		/// <summary>
		/// Reported as public and not secret, so the key bytes go through the public import, export
		/// and clear routines.
		/// </summary>
		protected override bool GetIsPublic()
		{
			return true;
		}
		protected override bool GetIsSecret()
		{
			return false;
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
			return true;
		}
		/// <summary>
		/// No algorithm or mode is tracked: the algorithm is always 0 and SetMode ignores its
		/// value.
		/// </summary>
		protected override int GetAlgorithm()
		{
			return 0;
		}
		protected override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return null;
		}
		protected override int GetMode()
		{
			return 0;
		}
		protected override void SetMode(int Value)
		{
		}
		/// <summary>
		/// The key length in bits is that of the raw key bytes.
		/// </summary>
		protected override int GetBits()
		{
			// For a 16-byte value this gives 16 << 3 = 128; a null value gives 0.
			return (FValue != null ? FValue.Length : 0) << 3;
		}

		protected override byte [] GetIV()
		{
			// Returns the stored nonce array itself, so a caller writing into it changes the key's
			// nonce.
			return FNonce;
		}

		protected override void SetIV(byte [] Value)
		{
			// Stores the result of CloneArray on the caller's array, as SetValue does for the key
			// bytes.
			FNonce = SBUtils.__Global.CloneArray(Value);
		}

		protected override byte [] GetValue()
		{
			return FValue;
		}

		protected override void SetValue(byte [] Value)
		{
			FValue = SBUtils.__Global.CloneArray(Value);
		}

		public override void Destroy()
		{
			// Both arrays are released before the base teardown runs.
			SBUtils.__Global.ReleaseArray(ref FValue);
			SBUtils.__Global.ReleaseArray(ref FNonce);
			base.Destroy();
		}

		public override void Reset()
		{
			base.Reset();
			// Only the key value is emptied; the nonce survives a reset, so Equals still compares
			// it afterwards.
			SBUtils.__Global.SetLength(ref FValue, 0);
		}

		public override void Generate(int Bits, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			// Bits are rounded up to whole bytes: 128 gives (127 >> 3) + 1 = 16 bytes, 129 gives
			// 17, and 0 gives (-1 >> 3) + 1 = 0.
			SBUtils.__Global.SetLength(ref FValue, (Bits - 1 >> 3) + 1);
			// Fills every byte of the resized value from the random generator, replacing any
			// earlier key.
			SBRandom.__Global.SBRndGenerate(FValue, 0, ((FValue != null) ? FValue.Length : 0));
		}
		public override void ImportPublic(byte [] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			// The key becomes exactly Size bytes copied from Buffer starting at StartIndex.
			SBUtils.__Global.SetLength(ref FValue, Size);
			SBUtils.__Global.SBMove(Buffer, StartIndex, FValue, 0, Size);
		}
		/// <summary>
		/// Does nothing: the key reports no secret part, and its bytes come in through
		/// ImportPublic.
		/// </summary>
		public override void ImportSecret(byte [] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
		{
		}
		public override void ExportPublic(ref byte [] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			// A zero Size or null Buffer is a length query: Size is set to the key length and
			// nothing is copied.
			if (((Size == 0) || (Buffer == null)))
			{
				Size = ((FValue != null) ? FValue.Length : 0);
			}
			else
			{
				// With room for the key, Size is lowered to the actual key length before copying,
				// e.g. a 64-byte buffer and a 32-byte key return Size 32 with the bytes written at
				// StartIndex.
				if (Size >= ((FValue != null) ? FValue.Length : 0))
				{
					Size = ((FValue != null) ? FValue.Length : 0);
					SBUtils.__Global.SBMove(FValue, 0, Buffer, StartIndex, Size);
				}
				else
				{
					// A buffer smaller than the key raises error 88080 and leaves Size as passed
					// in.
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
				}
			}
		}

		public override void ExportSecret(ref byte [] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			// Secret export always reports zero bytes.
			Size = 0;
		}
		public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters Params = null)
		{
			// Cloning is limited to the built-in provider; any other provider raises error 88084.
			if (!(FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88084, "Unsupported crypto provider");
			}
			// The new key receives the key value through its Value property and the nonce directly
			// through FNonce.
			SBCryptoProv.TElCustomCryptoKey Result = new TElBuiltInMACKey(FCryptoProvider);
			((Result as TElBuiltInMACKey)).Value = SBUtils.__Global.CloneArray(FValue);
			((Result as TElBuiltInMACKey)).FNonce = SBUtils.__Global.CloneArray(FNonce);
			return Result;
		}


		public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters Params = null)
		{
			// A public clone is the same as a full clone, since all key material is treated as
			// public.
			return Clone(Params);
		}

		public override void ClearPublic()
		{
			// Clearing the public part is a Reset, which empties the value but keeps the nonce.
			Reset();
		}

		public override void ClearSecret()
		{
		}
		public override byte [] GetKeyProp(byte [] PropID, byte [] Default = null)
		{
			return base.GetKeyProp(PropID, Default);
		}
		public override void SetKeyProp(byte [] PropID, byte [] Value)
		{

			base.SetKeyProp(PropID, Value);
		}
		public override void ChangeAlgorithm(int Algorithm)
		{
		}

		/// <summary>
		/// Keys are equal when the algorithms match and both the value and the nonce have equal
		/// lengths and equal bytes, with a null array counted as length zero.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey Source, bool PublicOnly, SBCryptoProv.TElCPParameters Params = null)
		{
			byte [] V = null;
			bool Result;
			try
			{
				Result = false;
				if ((Algorithm == Source.Algorithm))
				{
					SBUtils.__Global.SetLength(ref V, 0);
					Result = true;
					V = (Source as TElBuiltInMACKey).Value;
					if (((Result && ((FValue != null) ? FValue.Length : 0) == ((V != null) ? V.Length : 0)) && SBUtils.__Global.CompareMem(FValue, 0, V, 0, ((FValue != null) ? FValue.Length : 0))))
						Result = true;
					else
						Result = false;
					// The nonce check only yields true when the value check left Result true, so a
					// value mismatch decides the outcome.
					V = (Source as TElBuiltInMACKey).FNonce;
					if (((Result && ((FNonce != null) ? FNonce.Length : 0) == ((V != null) ? V.Length : 0)) && SBUtils.__Global.CompareMem(FNonce, 0, V, 0, ((FNonce != null) ? FNonce.Length : 0))))
						Result = true;
					else
						Result = false;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref V);
			}
			return Result;
		}
		public override bool Matches(SBCryptoProv.TElCustomCryptoKey Source, SBCryptoProv.TElCPParameters Params = null)
		{
			// Matching is the full equality test with PublicOnly set to false.
			return Equals(Source, false, Params);
		}
		public TElBuiltInMACKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{	
		}

		public class MetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{
			internal static readonly TElBuiltInMACKey.MetaClass fInstance;
			
			public MetaClass() 
			{
			}

			public static TElBuiltInMACKey.MetaClass Instance
			{
				get { return fInstance; }
			}
			
			public override System.Type ActualType
			{
				get { return typeof(TElBuiltInMACKey); }
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}	
			
			public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInMACKey(CryptoProvider);
			}
		}

		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			// Every instance returns the same shared metaclass singleton.
			return TElBuiltInMACKey.MetaClass.Instance;
		}
	}
}
