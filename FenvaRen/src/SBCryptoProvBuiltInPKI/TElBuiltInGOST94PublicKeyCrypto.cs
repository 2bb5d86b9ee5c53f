/*
 * Signs and verifies GOST R 34.10-94 signatures for the built-in provider; it never encrypts.
 * SignInit or VerifyInit checks the key and clears the spool. When the input is already a hash,
 * Update calls append it to FSpool; otherwise they feed a GOST R 34.11 hash function created with
 * the key's digest parameter set. The Final call reverses the hash's byte order, loads p, q, a and
 * x or y from the key material as big integers, and calls TElGOSTSigner. The nested MetaClass is a
 * singleton factory that names the supported algorithm, and the static members forward to it.
 */
using System;
using System.Runtime.InteropServices;

using SBUtils;
using SBStrUtils;
using SBMath;
using SBRSA;
using SBDSA;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInPKI;
using SBCryptoProvBuiltInHash;
using SBGOST341094;

namespace SBCryptoProvBuiltInPKI
{
	[ComVisible(true)]
	public class TElBuiltInGOST94PublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		new public class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
			/// <summary>
			/// The one instance shared by the static forwarding methods and by GetMetaClass, which
			/// the constructors use to validate their argument.
			/// </summary>
			internal static readonly TElBuiltInGOST94PublicKeyCrypto.MetaClass fInstance = new TElBuiltInGOST94PublicKeyCrypto.MetaClass(); 

			public MetaClass() : 
				base()
			{}

			new public static TElBuiltInGOST94PublicKeyCrypto.MetaClass Instance
			{
				get
				{
				return fInstance; 
				}
			}

			public override System.Type ActualType
			{
				get
				{
				return typeof(SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto);
				}
			}

			[CLSCompliant(false)]
			protected internal override bool IsAlgorithmSupported(int Alg)
			{
			// Only the numeric GOST R 34.10 id matches, so the int constructor throws for any
			// other id.
			return Alg ==  SBCryptoProv.__Global.SB_ALGORITHM_PK_GOSTR3410;
			}

			[CLSCompliant(false)]
			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
			// No OID is accepted, so constructing this class from an OID, directly or through
			// @new(byte[]), ends in the unsupported-algorithm error.
			return false;
			}

			protected internal override string GetName()
			{
			return "GOST3410_94";
			}

			protected internal override string GetDescription()
			{
			return "Implements GOST 34.10-94 signing functions";
			}

			public override object @new(byte[] OID)
			{
			return new SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto(OID);
			}

			public override object @new(int Alg)
			{
			return new SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto(Alg);
			}

			public override object @new()
			{
			return new SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto();
			}
		} /* class TElBuiltInGOST94PublicKeyCrypto.MetaClass */

		/// <summary>
		/// Collects the input bytes when the caller supplies a precomputed hash instead of the
		/// message.
		/// </summary>
		private byte[] FSpool;
		/// <summary>
		/// Exists only between an Init call and the matching Final call, and only when the input is
		/// not already a hash.
		/// </summary>
		private SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;
		/// <summary>
		/// Copy of the signature taken in VerifyInit, kept until VerifyFinal checks it.
		/// </summary>
		private byte[] FSignature;
		/// <summary>
		/// Digest id used when this object hashes the message itself; it is read at Init time.
		/// </summary>
		private int FHashAlgorithm;
		/// <summary>
		/// Reads one key property as bytes, with an empty array as the fallback, converts it into
		/// the caller's big integer, then releases the temporary array.
		/// </summary>
		protected void Param_to_PLInt(byte[] PropID, ref SBMath.TLInt Res)
		{
			TElBuiltInGOST94PublicKeyCrypto Self = this;
			byte[] tProp = Self.KeyMaterial.GetKeyProp(PropID, SBUtils.__Global.EmptyArray());
			SBUtils.__Global.PointerToLInt( ref  Res, tProp);
			SBUtils.__Global.ReleaseArray( ref  tProp);
		}

		protected override bool GetSupportsEncryption()
		{
		return false;
		}

		protected override bool GetSupportsSigning()
		{
		return true;
		}

		/// <summary>
		/// Accepts only GOST R 34.10 keys and rejects any other algorithm with error 88070; whether
		/// the key is public is checked later, in VerifyInit.
		/// </summary>
		protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			if (Material.Algorithm !=  SBCryptoProv.__Global.SB_ALGORITHM_PK_GOSTR3410)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
		
			
			this.FKeyMaterial = Material;
		}

		/// <summary>
		/// Static forwarders that answer through the singleton MetaClass, so they match what the
		/// factory reports.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return ((MetaClass)TElBuiltInGOST94PublicKeyCrypto.MetaClass.fInstance).IsAlgorithmSupported(Alg);
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return ((MetaClass)TElBuiltInGOST94PublicKeyCrypto.MetaClass.fInstance).IsAlgorithmSupported(OID);
		}

		protected internal static string GetName()
		{
			return ((MetaClass)TElBuiltInGOST94PublicKeyCrypto.MetaClass.fInstance).GetName();
		}

		protected internal static string GetDescription()
		{
			return ((MetaClass)TElBuiltInGOST94PublicKeyCrypto.MetaClass.fInstance).GetDescription();
		}

		protected override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}

		protected override void Reset()
		{
			base.Reset();
			// After a reset, input is treated as a ready hash and the digest returns to GOST R
			// 34.11, which also overwrites any value set through HashAlgorithm.
			this.FInputIsHash = true;
			this.FHashAlgorithm =  SBCryptoProv.__Global.SB_ALGORITHM_DGST_GOSTR3411;
		}

		[CLSCompliant(false)]
		public TElBuiltInGOST94PublicKeyCrypto(byte[] OID)
		{
			if (!((MetaClass)GetMetaClass()).IsAlgorithmSupported(OID))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
			}
			this.FHashAlgorithm =  SBCryptoProv.__Global.SB_ALGORITHM_DGST_GOSTR3411;
		}

		[CLSCompliant(false)]
		public TElBuiltInGOST94PublicKeyCrypto(int Alg)
		{
			if (!((MetaClass)GetMetaClass()).IsAlgorithmSupported(Alg))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg);
			}
			this.FHashAlgorithm =  SBCryptoProv.__Global.SB_ALGORITHM_DGST_GOSTR3411;
		}

		/// <summary>
		/// Passes the GOST id, so the check in the int constructor always succeeds here.
		/// </summary>
		public TElBuiltInGOST94PublicKeyCrypto()
		 : this(SBCryptoProv.__Global.SB_ALGORITHM_PK_GOSTR3410)
		{}

		/// <summary>
		/// Frees the buffers and any hash function left over from an Init call that never reached
		/// its Final call, then lets the base release its own state.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray( ref  FSpool);
			SBUtils.__Global.ReleaseArray( ref  FSignature);
			if (this.FHashFunction !=  null)
			{
				object TempObj = this.FHashFunction;
				SBUtils.__Global.FreeAndNil( ref TempObj);
				this.FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)TempObj;
			}
			base.Destroy();
		}

		/// <summary>
		/// Needs key material. It empties the spool so bytes left from an earlier operation are not
		/// signed again.
		/// </summary>
		public override void SignInit(bool Detached)
		{
			if (this.FKeyMaterial ==  null)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			SBUtils.__Global.SetLength( ref  FSpool, 0);
			if (!this.FInputIsHash)
			{
				SBCryptoProv.TElCPParameters tDigestParams = new SBCryptoProv.TElCPParameters();
				try
				{
					
					// Uses the key's own digest parameter set, so the hash matches the parameters
					// the key was made with.
					tDigestParams.Add(SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET, (this.FKeyMaterial as TElBuiltInGOST341094CryptoKey).FDigestParamSet, 0);
					this.FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(this.FHashAlgorithm, tDigestParams, (SBCryptoProv.TElCustomCryptoKey) null);
				}
				finally
				{
					// The parameter list is freed in the finally block even when creating the hash
					// function throws.
					object TempObj = tDigestParams;
					SBUtils.__Global.FreeAndNil( ref TempObj);
					tDigestParams = (SBCryptoProv.TElCPParameters)TempObj;
				}
			}
		}

		public override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			if (this.FInputIsHash)
			{
				// The spool grows by Size and the new bytes go at its old end; for example, 32
				// spooled bytes plus 16 more gives 48, with the new data at offset 32.
				int x1 = FSpool != null ? FSpool.Length : 0;
				SBUtils.__Global.SetLength( ref  FSpool, x1 + Size);
				SBUtils.__Global.SBMove(Buffer, Index, FSpool, x1, Size);
			}
			else
			{
				// Relies on SignInit having created the hash function, which happens only when the
				// input is not a hash.
				this.FHashFunction.Update(Buffer, Index, Size);
			}
		}

		public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElBuiltInGOST94PublicKeyCrypto Self = this;
			byte[] tHash = null; 
			byte[] tSignature = null;
			try
			{
				SBUtils.__Global.SetLength( ref  tSignature, 0);
				// The signature is computed once; later calls skip straight to copying FOutput, so
				// a caller can first ask for the size with a null buffer and then fetch the bytes.
				if (!FFinished)
				{
					if (FInputIsHash)
					{
						SBUtils.__Global.SetLength( ref  tHash, FSpool != null ?  FSpool.Length : 0);
						SBUtils.__Global.SBMove(FSpool, 0, tHash, 0, tHash != null ?  tHash.Length : 0);
					}
					else
					{
						tHash = FHashFunction.Finish();
						object TempObj = FHashFunction; SBUtils.__Global.FreeAndNil( ref TempObj); FHashFunction = (TElBuiltInHashFunction)TempObj;
					}
					// The hash is reversed before it becomes a number; VerifyFinal does the same,
					// so both sides read the hash in the same order.
					tHash = SBUtils.__Global.ChangeByteOrder(tHash);
					TLInt p; SBMath.__Global.LCreate(out p);
					TLInt q; SBMath.__Global.LCreate(out q);
					TLInt a; SBMath.__Global.LCreate(out a);
					TLInt x; SBMath.__Global.LCreate(out x);
					try
					{
						#region Build parameters
						
						Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, ref p);
						Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, ref q);
						Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, ref a);
						// Signing uses the private value x together with the domain parameters p,
						// q and a.
						Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X, ref x);
						#endregion
						tSignature = TElGOSTSigner.Sign(tHash, p, q, a, x);
						int x1 = tSignature != null ? tSignature.Length : 0;
						WriteToOutput(tSignature, 0, x1);
					}
					finally
					{
						// The big integers are destroyed even if signing throws.
						SBMath.__Global.LDestroy(ref p); SBMath.__Global.LDestroy(ref q); SBMath.__Global.LDestroy(ref a); SBMath.__Global.LDestroy(ref x);
					}
					FFinished = true;
				}
				
				// With a null Buffer, only the needed size is reported. Otherwise Size must be at
				// least the output length; for example, Size 128 with a 64-byte signature copies
				// 64 bytes and sets Size to 64, while a smaller Size raises error 88080.
				if (!FOutputIsStream)
				{
					if (Buffer ==  null)
					{
					Size = FOutput != null ? FOutput.Length : 0;
					}
					else
					{
						if (Size >= (FOutput != null ? FOutput.Length : 0))
						{
						Size = FOutput != null ? FOutput.Length : 0;
							SBUtils.__Global.SBMove(FOutput, 0, Buffer, StartIndex, Size);
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
						}
					}
				}
			}
			finally
			{
				// Temporary hash and signature arrays are released on every path, including
				// errors.
				SBUtils.__Global.ReleaseArrays( ref tHash, ref tSignature);
			}
		}

		[CLSCompliant(false)]
		public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			if (this.FKeyMaterial ==  null)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			if (!FKeyMaterial.IsPublic)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			SBUtils.__Global.SetLength( ref  FSpool, 0);
			SBUtils.__Global.SetLength(ref FSignature, SigSize);
			SBUtils.__Global.SBMove(Signature, Index, FSignature, 0, SigSize);
			if (!this.FInputIsHash)
			{
				SBCryptoProv.TElCPParameters tDigestParams = new SBCryptoProv.TElCPParameters();
				try
				{
					
					tDigestParams.Add(SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET, (this.FKeyMaterial as TElBuiltInGOST341094CryptoKey).FDigestParamSet, 0);
					this.FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(this.FHashAlgorithm, tDigestParams, (SBCryptoProv.TElCustomCryptoKey) null);
				}
				finally
				{
					object TempObj = tDigestParams;
					SBUtils.__Global.FreeAndNil( ref TempObj);
					tDigestParams = (SBCryptoProv.TElCPParameters)TempObj;
				}
			}
		}

		/// <summary>
		/// Same routing as SignUpdate: input is appended to the spool when it is already a hash,
		/// and otherwise it goes to the hash function created in VerifyInit.
		/// </summary>
		public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			if (this.FInputIsHash)
			{
				int x1 = FSpool != null ? FSpool.Length : 0;
				SBUtils.__Global.SetLength( ref  FSpool, x1 + Size);
				SBUtils.__Global.SBMove(Buffer, Index, FSpool, x1, Size);
			}
			else
			{
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Returns 0 when the signature matches and 1 when it does not; it does not throw for a
		/// mismatch.
		/// </summary>
		public override int VerifyFinal()
		{
			TElBuiltInGOST94PublicKeyCrypto Self = this;
			byte[] tHash = null;
			try
			{
				if (!FInputIsHash)
				{
					tHash = FHashFunction.Finish();
					// The hash function is freed right after Finish, so a new VerifyInit call is
					// needed before verifying again.
					object TempObj = FHashFunction; SBUtils.__Global.FreeAndNil( ref TempObj); FHashFunction = (TElBuiltInHashFunction)TempObj;
				}
				else
				{
					SBUtils.__Global.SetLength( ref  tHash, FSpool != null ? FSpool.Length : 0);
					SBUtils.__Global.SBMove(FSpool, 0, tHash, 0, FSpool != null ? FSpool.Length : 0);
				}
				tHash = SBUtils.__Global.ChangeByteOrder(tHash);
				TLInt p; SBMath.__Global.LCreate(out p);
				TLInt q; SBMath.__Global.LCreate(out q);
				TLInt a; SBMath.__Global.LCreate(out a);
				TLInt y; SBMath.__Global.LCreate(out y);
				try
				{
						#region Build parameters
						Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, ref p);
						Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, ref q);
						Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, ref a);
						// Verification uses the public value y instead of the private x.
						Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y, ref y);
						#endregion
						if (TElGOSTSigner.Verify(tHash, FSignature, p, q, a, y))
						{
							return 0;
						}
						else
						{
							return 1;
						}
				}
				finally
				{
					SBMath.__Global.LDestroy(ref p); SBMath.__Global.LDestroy(ref q); SBMath.__Global.LDestroy(ref a); SBMath.__Global.LDestroy(ref y);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray( ref  tHash);
			}
		}

		/// <summary>
		/// The size is the key length in bytes, Bits shifted right by 3; for example, a 1024-bit
		/// key gives 128. Only the two signing operations report a nonzero size.
		/// </summary>
		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			TElBuiltInGOST94PublicKeyCrypto Self = this;
			long Result;
			if (Self.KeyMaterial.Algorithm !=  SBCryptoProv.__Global.SB_ALGORITHM_PK_GOSTR3410)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			int tSize = Self.KeyMaterial.Bits >> 3;
			switch (Operation)
			{
				case TSBBuiltInPublicKeyOperation.pkoEncrypt:
					Result = 0;
					break;
				case TSBBuiltInPublicKeyOperation.pkoSign:
					Result = tSize;
					break;
				case TSBBuiltInPublicKeyOperation.pkoSignDetached:
					Result = tSize;
					break;
				case TSBBuiltInPublicKeyOperation.pkoVerify:
					Result = 0;
					break;
				case TSBBuiltInPublicKeyOperation.pkoVerifyDetached:
					Result = 0;
					break;
				default:
					Result = 0;
					break;
			}
			return Result;
		}

		/// <summary>
		/// Takes effect at the next Init call that hashes internally; Reset sets it back to GOST R
		/// 34.11.
		/// </summary>
		[CLSCompliant(false)]
		public int HashAlgorithm
		{
			get
			{
				return this.FHashAlgorithm;
			}
			set
			{
				this.FHashAlgorithm = value;
			}
		}

		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInGOST94PublicKeyCrypto.MetaClass.fInstance;
		}
	} /* class TElBuiltInGOST94PublicKeyCrypto */
}
