/*
 * Runs one public-key computation on a separate thread for an owning token. Execute picks the job
 * from the owner's FTokenType, and the chosen method reads its inputs from, and writes its results
 * into, the owner's fields: key numbers, Elgamal and DSA intermediates and the key blob. FElgG and
 * FElgY belong to the thread and are only read by the jobs. A job sets FFinished only after it
 * completes, while one that returns early or throws leaves it false. Cancellation works through
 * ProgressHandler, which each LMModPower, LGenPrime and key-generation call receives as its
 * progress callback.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using SBPublicKeyCrypto;
using SBConstants;
using SBMath;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBRandom;
using SBRSA;
using SBSHA;
using SBDSA;
using SBPKIAsync;
using SBPEM;
using SBStrUtils;

namespace SBPKIAsync {
internal class TElPublicKeyComputationThread : SBThreading.TElThread, System.IDisposable, SBUtils.IElDisposalTarget {

	/// <summary>
	/// This is the token whose type selects the job and whose fields carry the inputs and receive
	/// the results. It is null when the thread is built through the bool constructor.
	/// </summary>
	internal TElPublicKeyComputationToken FOwner;
	internal SBMath.TLInt FElgG;
	internal SBMath.TLInt FElgY;
	
	/// <summary>
	/// Requested size in bits; the jobs convert it to digits (&gt;&gt; 5) or to bytes (&gt;&gt; 3).
	/// </summary>
	internal int FBits;
	/// <summary>
	/// Set true only as the last step of a successful job; Execute does not read it.
	/// </summary>
	internal bool FFinished;

	internal SBUtils.TElDisposalHelper FDisposalHelper;

  internal void ElgamalEncrypt() {
    SBMath.TLInt k;
    SBMath.__Global.LCreate(out k);
    SBMath.TLInt pMinusOne;
    SBMath.__Global.LCreate(out pMinusOne);
    SBMath.TLInt gcdCoeff;
    SBMath.__Global.LCreate(out gcdCoeff);
    SBMath.TLInt one;
    SBMath.__Global.LCreate(out one);
    try {
      bool coprime;
      do {
        // k gets as many digits as p, and each right shift halves it until it is not greater than
        // p.
        SBMath.__Global.LGenerate(ref k, FOwner.FElgP.Length);
        while (SBMath.__Global.LGreater(k, FOwner.FElgP)) {
          SBMath.__Global.LShr(ref k);
        }
        // Forcing the lowest bit makes k odd, which removes even candidates before the gcd test.
        k.Digits[0] = k.Digits[0] | 1u;
        SBMath.__Global.LSub(FOwner.FElgP, one, ref pMinusOne);
        // FElgT1 receives the gcd here only as scratch; it is overwritten with y^k mod p once a
        // suitable k is found.
        SBMath.__Global.LGCD(k, pMinusOne, ref FOwner.FElgT1, ref gcdCoeff);
        // Coprime means the gcd is a single digit equal to 1. Otherwise another k is drawn, and
        // there is no limit on attempts.
        coprime = FOwner.FElgT1.Length == 1 && FOwner.FElgT1.Digits[0] == 1u;
      } while (!coprime);
      try {
        SBMath.__Global.LMModPower(FElgG, k, FOwner.FElgP, ref FOwner.FElgA, new SBMath.TSBMathProgressFunc(ProgressHandler), null, true);
        SBMath.__Global.LMModPower(FElgY, k, FOwner.FElgP, ref FOwner.FElgT1, new SBMath.TSBMathProgressFunc(ProgressHandler), null, true);
      } catch (System.Exception ex) {
        if (SBUtils.__Global.DefaultExceptionHandler(ex)) {
          throw;
        }
        return;
      }
      FFinished = true;
    } finally {
      SBMath.__Global.LDestroy(ref k);
      SBMath.__Global.LDestroy(ref pMinusOne);
      SBMath.__Global.LDestroy(ref gcdCoeff);
      SBMath.__Global.LDestroy(ref one);
    }
  }

  internal void ElgamalSign() {
    SBMath.TLInt k;
    SBMath.__Global.LCreate(out k);
    SBMath.TLInt gcd;
    SBMath.__Global.LCreate(out gcd);
    SBMath.TLInt one;
    SBMath.__Global.LCreate(out one);
    try {
      // FElgT2 is computed once before the loop because it does not depend on k.
      SBMath.__Global.LSub(FOwner.FElgP, one, ref FOwner.FElgT2);
      bool coprime;
      do {
        SBMath.__Global.LGenerate(ref k, FOwner.FElgP.Length);
        while (SBMath.__Global.LGreater(k, FOwner.FElgP)) {
          SBMath.__Global.LShr(ref k);
        }
        k.Digits[0] = k.Digits[0] | 1u;
        // The second output of LGCD is kept in the owner's FElgKInv. It is rewritten on each
        // attempt, so only the value from the accepted k remains.
        SBMath.__Global.LGCD(k, FOwner.FElgT2, ref gcd, ref FOwner.FElgKInv);
        coprime = gcd.Length == 1 && gcd.Digits[0] == 1u;
      } while (!coprime);
      try {
        // Unlike the encrypt job, only g^k mod p is computed here, and the thread itself is passed
        // as the progress data.
        SBMath.__Global.LMModPower(FElgG, k, FOwner.FElgP, ref FOwner.FElgA, new SBMath.TSBMathProgressFunc(ProgressHandler), this, true);
      } catch (System.Exception ex) {
        if (SBUtils.__Global.DefaultExceptionHandler(ex)) {
          throw;
        }
        return;
      }
      FFinished = true;
    } finally {
      SBMath.__Global.LDestroy(ref k);
      SBMath.__Global.LDestroy(ref gcd);
      SBMath.__Global.LDestroy(ref one);
    }
  }

  internal void PrimeGeneration() {
    try {
      // FBits >> 5 turns bits into 32-bit digits, so 1024 bits gives 32 digits; bits beyond a
      // multiple of 32 are dropped.
      SBMath.__Global.LGenPrime(FOwner.FPrime, FBits >> 5, false, new SBMath.TSBMathProgressFunc(ProgressHandler), null, true);
    } catch (System.Exception ex) {
      if (SBUtils.__Global.DefaultExceptionHandler(ex)) {
        throw;
      }
      return;
    }
    FFinished = true;
  }

  internal void DSASign() {
    // A fresh random FDSAK is drawn on each run.
    SBRandom.__Global.SBRndGenerateLInt(FOwner.FDSAK, 18);
    try {
      // Uses the thread's FElgG as the base and FDSAP as the modulus, storing the result in
      // FDSAT1.
      SBMath.__Global.LMModPower(FElgG, FOwner.FDSAK, FOwner.FDSAP, ref FOwner.FDSAT1, new SBMath.TSBMathProgressFunc(ProgressHandler), null, true);
    } catch (System.Exception ex) {
      if (SBUtils.__Global.DefaultExceptionHandler(ex)) {
        throw;
      }
      return;
    }
    // FDSAR = FDSAT1 mod FDSAQ, computed only if the exponentiation did not throw.
    SBMath.__Global.LModEx(FOwner.FDSAT1, FOwner.FDSAQ, ref FOwner.FDSAR);
    FFinished = true;
  }

  internal void RSAGeneration() {
    byte[] modulus = null;
    byte[] privExp = null;
    byte[] pubExp = null;
    byte[] keyBlob = null;
    byte[] prime1 = null;
    byte[] prime2 = null;
    byte[] exp1 = null;
    byte[] exp2 = null;
    byte[] coeff = null;
    try {
      // Buffers are sized from the byte length plus slack. For 1024 bits, byteLen is 128, the
      // modulus and exponent buffers get 132 bytes, and the blob gets 128*4 + 65 + 5 + 64 = 646
      // bytes.
      int byteLen = FBits >> 3;
      int modulusSize = byteLen + 4;
      int privExpSize = modulusSize;
      int pubExpSize = modulusSize;
      int blobSize = byteLen * 4 + ((byteLen >> 1) + 1) + 5 + 64;
      SBUtils.__Global.SetLength(ref modulus, modulusSize);
      SBUtils.__Global.SetLength(ref privExp, privExpSize);
      SBUtils.__Global.SetLength(ref pubExp, pubExpSize);
      SBUtils.__Global.SetLength(ref keyBlob, blobSize);
      // Generate reports the actual lengths back through the size arguments. A false result
      // becomes an exception that Execute's handler receives.
      if (!SBRSA.__Global.Generate(FBits, ref modulus, ref modulusSize, ref pubExp, ref pubExpSize, ref privExp, ref privExpSize, ref keyBlob, ref blobSize, new SBMath.TSBMathProgressFunc(ProgressHandler), (object)this)) {
        throw new EElPublicKeyAsyncCalculatorError("RSA generation failed");
      }
      int prime1Size = byteLen;
      int prime2Size = byteLen;
      int exp1Size = byteLen;
      int exp2Size = byteLen;
      int coeffSize = byteLen;
      // The sizes are reset to full capacity because Generate shrank them to the lengths it wrote.
      // blobSize is not reset, so keyBlob is resized to the length Generate reported.
      modulusSize = byteLen + 4;
      privExpSize = modulusSize;
      pubExpSize = modulusSize;
      SBUtils.__Global.SetLength(ref prime1, prime1Size);
      SBUtils.__Global.SetLength(ref prime2, prime2Size);
      SBUtils.__Global.SetLength(ref exp1, exp1Size);
      SBUtils.__Global.SetLength(ref exp2, exp2Size);
      SBUtils.__Global.SetLength(ref coeff, coeffSize);
      SBUtils.__Global.SetLength(ref keyBlob, blobSize);
      SBUtils.__Global.SetLength(ref modulus, modulusSize);
      SBUtils.__Global.SetLength(ref pubExp, pubExpSize);
      SBUtils.__Global.SetLength(ref privExp, privExpSize);
      // Decoding the blob recovers the primes, exponents and coefficient, which are not among
      // Generate's outputs. Each goes into a byteLen buffer.
      if (!SBRSA.__Global.DecodePrivateKey(keyBlob, ref modulus, ref modulusSize, ref pubExp, ref pubExpSize, ref privExp, ref privExpSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exp1, ref exp1Size, ref exp2, ref exp2Size, ref coeff, ref coeffSize)) {
        throw new EElPublicKeyAsyncCalculatorError("RSA private key decoding failed");
      }
      // Results reach the owner only after both calls succeed. The local buffers are released in
      // the finally block whether or not that happens.
      SBUtils.__Global.SetLength(ref FOwner.FKeyBlob, blobSize);
      SBUtils.__Global.SBMove(keyBlob, 0, FOwner.FKeyBlob, 0, blobSize);
      SBUtils.__Global.PointerToLInt(ref FOwner.FRSAM, modulus, modulusSize);
      SBUtils.__Global.PointerToLInt(ref FOwner.FRSAPrivExp, privExp, privExpSize);
      SBUtils.__Global.PointerToLInt(ref FOwner.FRSAPubExp, pubExp, pubExpSize);
      SBUtils.__Global.PointerToLInt(ref FOwner.FRSAPrime1, prime1, prime1Size);
      SBUtils.__Global.PointerToLInt(ref FOwner.FRSAPrime2, prime2, prime2Size);
      SBUtils.__Global.PointerToLInt(ref FOwner.FRSAExp1, exp1, exp1Size);
      SBUtils.__Global.PointerToLInt(ref FOwner.FRSAExp2, exp2, exp2Size);
      SBUtils.__Global.PointerToLInt(ref FOwner.FRSACoeff, coeff, coeffSize);
      FFinished = true;
    } finally {
      SBUtils.__Global.ReleaseArray(ref modulus);
      SBUtils.__Global.ReleaseArray(ref privExp);
      SBUtils.__Global.ReleaseArray(ref pubExp);
      SBUtils.__Global.ReleaseArray(ref keyBlob);
      SBUtils.__Global.ReleaseArray(ref prime1);
      SBUtils.__Global.ReleaseArray(ref prime2);
      SBUtils.__Global.ReleaseArray(ref exp1);
      SBUtils.__Global.ReleaseArray(ref exp2);
      SBUtils.__Global.ReleaseArray(ref coeff);
    }
  }

  internal void DSAGeneration() {
    byte[] p = null;
    byte[] q = null;
    byte[] g = null;
    byte[] y = null;
    byte[] x = null;
    byte[] keyBlob = null;
    try {
      // For 1024 bits, p, g, y and x get 132-byte buffers, q gets a fixed 20 bytes, and the blob
      // gets 132*4 + 85 = 613 bytes.
      int byteLen = FBits >> 3;
      int pSize = byteLen + 4;
      int qSize = 20;
      int gSize = pSize;
      int ySize = pSize;
      int xSize = pSize;
      int blobSize = pSize * 4 + 85;
      SBUtils.__Global.SetLength(ref p, pSize);
      SBUtils.__Global.SetLength(ref q, qSize);
      SBUtils.__Global.SetLength(ref g, gSize);
      SBUtils.__Global.SetLength(ref y, ySize);
      SBUtils.__Global.SetLength(ref x, xSize);
      SBUtils.__Global.SetLength(ref keyBlob, blobSize);
      if (!SBDSA.__Global.Generate(FBits, ref p, ref pSize, ref q, ref qSize, ref g, ref gSize, ref y, ref ySize, ref x, ref xSize, ref keyBlob, ref blobSize, new SBMath.TSBMathProgressFunc(ProgressHandler), (object)this)) {
        throw new EElPublicKeyAsyncCalculatorError("DSA generation failed");
      }
      // Converts each part into the owner's numbers using the lengths Generate reported, then
      // copies the blob.
      SBUtils.__Global.PointerToLInt(ref FOwner.FDSAP, p, pSize);
      SBUtils.__Global.PointerToLInt(ref FOwner.FDSAQ, q, qSize);
      SBUtils.__Global.PointerToLInt(ref FOwner.FDSAG, g, gSize);
      SBUtils.__Global.PointerToLInt(ref FOwner.FDSAX, x, xSize);
      SBUtils.__Global.PointerToLInt(ref FOwner.FDSAY, y, ySize);
      SBUtils.__Global.SetLength(ref FOwner.FKeyBlob, blobSize);
      SBUtils.__Global.SBMove(keyBlob, 0, FOwner.FKeyBlob, 0, blobSize);
      FFinished = true;
    } finally {
      SBUtils.__Global.ReleaseArray(ref p);
      SBUtils.__Global.ReleaseArray(ref q);
      SBUtils.__Global.ReleaseArray(ref g);
      SBUtils.__Global.ReleaseArray(ref y);
      SBUtils.__Global.ReleaseArray(ref x);
      SBUtils.__Global.ReleaseArray(ref keyBlob);
    }
  }

  internal void ElgamalGeneration() {
    // Generate writes directly into the owner's FElgP and FElgT1 to FElgT3; a false return becomes
    // an exception for Execute.
    if (!SBElgamal.__Global.Generate(FBits, FOwner.FElgP, FOwner.FElgT1, FOwner.FElgT2, FOwner.FElgT3, new SBMath.TSBMathProgressFunc(ProgressHandler), this)) {
      throw new EElPublicKeyAsyncCalculatorError("Elgamal generation failed");
    }
    FFinished = true;
  }

  /// <summary>
  /// Returning !Terminated lets a terminate request reach the long-running math through its
  /// progress callback; the Data argument is ignored.
  /// </summary>
  internal bool ProgressHandler(System.Object Data) {
    return !Terminated;
  }

  /// <summary>
  /// A token type with no case leaves the thread doing nothing but notifying the owner. Exceptions
  /// from any job go to DefaultExceptionHandler. If it asks for a rethrow, Execute exits before
  /// OnThreadTerminate; otherwise the owner is notified whether or not the job finished.
  /// </summary>
  protected override void Execute() {
    try {
      switch (FOwner.FTokenType) {
        case TSBPublicKeyComputationTokenType.ttElgamalEncrypt:
          ElgamalEncrypt();
          break;
        case TSBPublicKeyComputationTokenType.ttElgamalSign:
          ElgamalSign();
          break;
        case TSBPublicKeyComputationTokenType.ttPrimeGeneration:
          PrimeGeneration();
          break;
        case TSBPublicKeyComputationTokenType.ttDSASign:
          DSASign();
          break;
        case TSBPublicKeyComputationTokenType.ttDSAGeneration:
          DSAGeneration();
          break;
        case TSBPublicKeyComputationTokenType.ttRSAGeneration:
          RSAGeneration();
          break;
        case TSBPublicKeyComputationTokenType.ttElgamalGeneration:
          ElgamalGeneration();
          break;
      }
    } catch (System.Exception ex) {
      if (SBUtils.__Global.DefaultExceptionHandler(ex)) {
        throw;
      }
    }
    FOwner.OnThreadTerminate(this);
  }

  /// <summary>
  /// Passes true as the base constructor's CreateSuspended argument. Both constructors create FElgG
  /// and FElgY empty, and Destroy frees them.
  /// </summary>
  public TElPublicKeyComputationThread(SBPKIAsync.TElPublicKeyComputationToken Owner) : base(true) {
    FOwner = Owner;
    SBMath.__Global.LCreate(out FElgG);
    SBMath.__Global.LCreate(out FElgY);
    FFinished = false;
    FDisposalHelper = new SBUtils.TElDisposalHelper();
  }

  public TElPublicKeyComputationThread(bool CreateSuspended) : base(CreateSuspended) {
    FOwner = null;
    SBMath.__Global.LCreate(out FElgG);
    SBMath.__Global.LCreate(out FElgY);
    FFinished = false;
    FDisposalHelper = new SBUtils.TElDisposalHelper();
  }

  /// <summary>
  /// Frees only the two numbers this thread creates; the owner's numbers that the jobs wrote stay
  /// with the owner.
  /// </summary>
  public virtual void Destroy() {
    SBMath.__Global.LDestroy(ref FElgG);
    SBMath.__Global.LDestroy(ref FElgY);
  }

  /// <summary>
  /// Disposal goes through FDisposalHelper with this object as the target.
  /// </summary>
  public void Dispose() {
    FDisposalHelper.DisposeOfMe(this, true);
  }

  public override SBThreading.TElThread.MetaClass GetMetaClass() {
    return TElPublicKeyComputationThread.MetaClass.fInstance;
  }

  /// <summary>
  /// Class-level factory: one shared instance, created by the static constructor, reports this type
  /// and builds threads through either constructor.
  /// </summary>
  public class MetaClass : SBThreading.TElThread.MetaClass {
    internal static readonly TElPublicKeyComputationThread.MetaClass fInstance;

    public MetaClass() {
    }

    static MetaClass() {
      fInstance = new TElPublicKeyComputationThread.MetaClass();
    }

    public static TElPublicKeyComputationThread.MetaClass Instance {
      get { return fInstance; }
    }

    public override System.Type ActualType {
      get { return typeof(TElPublicKeyComputationThread); }
    }

    public object @new(TElPublicKeyComputationToken Owner) {
      return new TElPublicKeyComputationThread(Owner);
    }

    public override object @new(bool CreateSuspended) {
      return new TElPublicKeyComputationThread(CreateSuspended);
    }
  }
  
}

}
