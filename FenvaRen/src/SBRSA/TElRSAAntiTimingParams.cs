/*
 * Supplies RSA blinding pairs derived from a modulus and an exponent given to Init. The first
 * request generates a random value coprime to the modulus and raises the companion value from the
 * GCD step to the exponent modulo the modulus. Each request then hands out the current pair and
 * squares both values modulo the modulus for the next one. Requests are serialized through a
 * shared-resource lock, and Reset returns the object to the uninitialized state.
 */
namespace SBRSA
{
	using SBUtils;
	using SBMath;
	using System.Runtime.InteropServices;

    [ComVisible(true)]
	public class 
		Unit : __Global
	{
	}
	[ComVisible(true)]
	public class TElRSAAntiTimingParams : TSBDisposableBase
	{
		/// <summary>
		/// FVI and FVF hold the pair handed out next; they are meaningful only while FPrepared is
		/// true.
		/// </summary>
		protected internal TLInt FVI;
		protected internal TLInt FVF;
		protected internal byte[] FRSAE;
		protected internal byte[] FRSAM;
		protected internal bool FInitialized;
		protected internal bool FPrepared;

		// SBSharedResource.TElSharedResource
		protected internal SBSharedResource.TElSharedResource FSharedResource;

		/// <summary>
		/// Loops until a random FVF has a GCD equal to One with N. Each candidate is generated with
		/// N.Length - 1 as its length, one less than the modulus.
		/// </summary>
		protected internal  void PrepareBlindingPair()
		{
			TLInt N;
			SBMath.__Global.LCreate(out N);
			TLInt E;
			SBMath.__Global.LCreate(out E);
			TLInt GCD;
			SBMath.__Global.LCreate(out GCD);
			TLInt R;
			SBMath.__Global.LCreate(out R);
			TLInt One;
			SBMath.__Global.LCreate(out One);
			try
			{
				SBUtils.__Global.PointerToLInt(ref N, FRSAM);
				SBUtils.__Global.PointerToLInt(ref E, FRSAE);
				while (true)
				{
					SBMath.__Global.LGenerate(ref FVF, N.Length - 1);
					SBMath.__Global.LGCD(FVF, N, ref GCD, ref R);
					if (SBMath.__Global.LEqual(GCD, One))	// if gcd(VF, N) = 1 
						break;
				}
       			// R, filled by LGCD together with the GCD, raised to E modulo N becomes FVI.
       			SBMath.__Global.LMModPower(R, E, N, ref FVI, null, null, false);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref N);
				SBMath.__Global.LDestroy(ref E);
				SBMath.__Global.LDestroy(ref GCD);
				SBMath.__Global.LDestroy(ref R);
				SBMath.__Global.LDestroy(ref One);
			}
			FPrepared = true;
		}

        /// <summary>
        /// Squares both values modulo N, so the next call gets a new pair without a new search. For
        /// example, with N = 33, VI = 7 becomes 49 mod 33 = 16.
        /// </summary>
        protected internal  void UpdateBlindingPair()
		{
			TLInt N;
			SBMath.__Global.LCreate(out N);
			TLInt TempValue;
			SBMath.__Global.LCreate(out TempValue);
			try
			{
				SBUtils.__Global.PointerToLInt(ref N, FRSAM);
				SBMath.__Global.LMult(FVI, FVI, ref TempValue);
				SBMath.__Global.LModEx(TempValue, N, ref FVI);
				SBMath.__Global.LMult(FVF, FVF, ref TempValue);
				SBMath.__Global.LModEx(TempValue, N, ref FVF);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref N);
				SBMath.__Global.LDestroy(ref TempValue);
			}
		}
		
		
		public TElRSAAntiTimingParams() : base()
		{
			SBMath.__Global.LCreate(out FVI);
			SBMath.__Global.LCreate(out FVF);
			SBUtils.__Global.SetLength(ref FRSAE, 0);
			SBUtils.__Global.SetLength(ref FRSAM, 0);
			FInitialized = false;
			FPrepared = false;
			FSharedResource = new SBSharedResource.TElSharedResource();
		}

		public override void  Destroy()
		{
			SBMath.__Global.LDestroy(ref FVI);
			SBMath.__Global.LDestroy(ref FVF);
			object obj = FSharedResource;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSharedResource = (SBSharedResource.TElSharedResource) (obj);
			SBUtils.__Global.ReleaseArrays(ref FRSAE, ref FRSAM);
			base.Destroy();
		}

        /// <summary>
        /// The inputs are copied, so later changes by the caller do not reach the stored key
        /// values. FPrepared is cleared, so a new pair is prepared for the new key values.
        /// </summary>
        public  void Init(byte[] RSAM, byte[] RSAE)
		{
			FRSAM = SBUtils.__Global.CloneArray(RSAM);
			FRSAE = SBUtils.__Global.CloneArray(RSAE);
			FPrepared = false;
			FInitialized = true;
		}

        /// <summary>
        /// After Reset, GetNextBlindingPair throws until Init is called again.
        /// </summary>
        public  void Reset()
		{
			FPrepared = false;
			FInitialized = false;
			SBMath.__Global.LZero(ref FVI);
			SBMath.__Global.LZero(ref FVF);
			SBUtils.__Global.SetLength(ref FRSAE, 0);
			SBUtils.__Global.SetLength(ref FRSAM, 0);
		}
		
		/// <summary>
		/// Throws when Init has not been called. Preparing, copying and advancing all happen under
		/// the write lock, so concurrent callers never receive the same pair.
		/// </summary>
		public  void  GetNextBlindingPair(TLInt VI, TLInt VF)
		{
			TElRSAAntiTimingParams _this = this;
			if (!FInitialized)
				throw new ESecureBlackboxError(514, "Anti timing attack parameters are not initialized");
			FSharedResource.WaitToWrite();
			try
			{
				if (!FPrepared)
					_this.PrepareBlindingPair();
				SBMath.__Global.LCopy(ref VI, FVI);
				SBMath.__Global.LCopy(ref VF, FVF);
				_this.UpdateBlindingPair();
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		public bool Initialized
		{
			get
			{
				return FInitialized;
			}
		}
	}
}
