/*
 * Implements ECDH as a public-key "cipher" in which Encrypt with a public key emits the key's
 * public point Q, while Decrypt with a secret key multiplies an incoming point by the private
 * scalar and emits the resulting x-coordinate as the shared secret. Input from the Update calls is
 * appended to FSpool, which the Init methods and Reset empty and DecryptFinal consumes. Callers
 * must run Init, then any number of Updates, then Final. The nested MetaClass singleton answers
 * the static name, description and algorithm queries and creates instances.
 */
using System;

using System.Runtime.InteropServices;

namespace SBCryptoProvBuiltInPKI
{
  [ComVisible(true)]
  public class TElBuiltInECDHPublicKeyCrypto : TElBuiltInPublicKeyCrypto
  {
    /// <summary>
    /// Holds the input passed to EncryptUpdate or DecryptUpdate since the last Init; a null spool
    /// is treated as empty everywhere.
    /// </summary>
    protected internal byte[] FSpool;

    protected override bool GetSupportsEncryption()
    {
      return true;
    }

    protected override bool GetSupportsSigning()
    {
      return false;
    }

    protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
    {
      // Any other algorithm code is rejected with an exception, leaving the previous FKeyMaterial
      // in place.
      if (Material.Algorithm != 0x7405)
      {
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(0x15806, "Bad key material");
      }
      FKeyMaterial = Material;
    }

    /// <summary>
    /// These static members hide the base ones and forward to the MetaClass singleton, so
    /// class-level queries work without an instance.
    /// </summary>
    protected internal static new bool IsAlgorithmSupported(int Alg)
    {
      return TElBuiltInECDHPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
    }

    protected internal static new bool IsAlgorithmSupported(byte[] OID)
    {
      return TElBuiltInECDHPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
    }

    protected internal static new string GetName()
    {
      return TElBuiltInECDHPublicKeyCrypto.MetaClass.fInstance.GetName();
    }

    protected internal static new string GetDescription()
    {
      return TElBuiltInECDHPublicKeyCrypto.MetaClass.fInstance.GetDescription();
    }

    /// <summary>
    /// Only forwards to the base; both Final methods deliver their results through this call.
    /// </summary>
    protected override void WriteToOutput(byte[] Buffer, int Index, int Size)
    {
      base.WriteToOutput(Buffer, Index, Size);
    }

    protected override void Reset()
    {
      base.Reset();
      // The spool is emptied after the base reset so no stale input reaches a later Final.
      SBUtils.__Global.SetLength(ref this.FSpool, 0);
    }

    /// <summary>
    /// All three constructors ignore their arguments; the MetaClass factory methods call them.
    /// </summary>
    public TElBuiltInECDHPublicKeyCrypto(byte[] OID)
    {
      
    }

    public TElBuiltInECDHPublicKeyCrypto(int Alg)
    {
      
    }

    public TElBuiltInECDHPublicKeyCrypto()
    {
      
    }

    public override void Destroy()
    {
      SBUtils.__Global.ReleaseArray(ref this.FSpool);
      base.Destroy();
    }

    /// <summary>
    /// Encryption needs key material that reports IsPublic; a null or non-public key throws the
    /// same error.
    /// </summary>
    public override void EncryptInit()
    {
      if (this.FKeyMaterial == null)
      {
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(0x15806, "Bad key material");
      }
      if (!this.FKeyMaterial.IsPublic)
      {
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(0x15806, "Bad key material");
      }
      // Starting each operation with an empty spool keeps input from an earlier run out of this
      // one.
      SBUtils.__Global.SetLength(ref this.FSpool, 0);
    }

    public override void EncryptUpdate(byte[] Buffer, int Index, int Size)
    {
      byte[] spool = this.FSpool;
      int oldLength = (spool == null) ? 0 : spool.Length;
      // Grows the spool by Size and copies the new bytes at the old end; for example, a 10-byte
      // spool plus Size 5 becomes 15 bytes with the new data at offset 10.
      SBUtils.__Global.SetLength(ref this.FSpool, oldLength + Size);
      SBUtils.__Global.SBMove(Buffer, Index, this.FSpool, oldLength, Size);
    }

    public override void EncryptFinal()
    {
      // EncryptFinal does not read the spool; its whole output is the Q property of the key.
      byte[] publicPoint = this.FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
      int publicPointLength = (publicPoint == null) ? 0 : publicPoint.Length;
      if (publicPointLength == 0)
      {
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(0x15806, "Invalid public key");
      }
      // The local copy of Q is released once it has been written out.
      this.WriteToOutput(publicPoint, 0, publicPointLength);
      SBUtils.__Global.ReleaseArray(ref publicPoint);
    }

    public override void DecryptInit()
    {
      if (this.FKeyMaterial == null)
      {
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(0x15806, "Bad key material");
      }
      // Decryption needs key material that reports IsSecret, because the private scalar D is read
      // in DecryptFinal.
      if (!this.FKeyMaterial.IsSecret)
      {
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(0x15806, "Bad key material");
      }
      SBUtils.__Global.SetLength(ref this.FSpool, 0);
    }

    /// <summary>
    /// Appends to the spool exactly as EncryptUpdate does.
    /// </summary>
    public override void DecryptUpdate(byte[] Buffer, int Index, int Size)
    {
      byte[] spool = this.FSpool;
      int oldLength = (spool == null) ? 0 : spool.Length;
      SBUtils.__Global.SetLength(ref this.FSpool, oldLength + Size);
      SBUtils.__Global.SBMove(Buffer, Index, this.FSpool, oldLength, Size);
    }

    public override void DecryptFinal()
    {
      byte[] output = null;
      byte[] x = null;
      byte[] y = null;
      int spoolLength = (this.FSpool == null) ? 0 : this.FSpool.Length;
      // An empty spool throws before any array or big integer is allocated.
      if (spoolLength < 1)
      {
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid input block size");
      }

      int xl, yl;
      byte[] n = null, d = null, p = null, a = null, b = null;
      try
      {
        xl = 0;
        yl = 0;

        // The result of this first call, made while x and y are still empty, is ignored; the call
        // serves only to fill xl and yl so the arrays can be sized.
        SBECCommon.__Global.BufferToPoint(this.FSpool, (this.FKeyMaterial as TElBuiltInECCryptoKey).FDomainParameters, 
          ref x, ref xl, ref y, ref yl);

        SBUtils.__Global.SetLength(ref x, xl);
        SBUtils.__Global.SetLength(ref y, yl);

        // The second call decodes the spooled bytes into the sized x and y; a false result throws.
        if (!SBECCommon.__Global.BufferToPoint(this.FSpool, (this.FKeyMaterial as TElBuiltInECCryptoKey).FDomainParameters, 
          ref x, ref xl, ref y, ref yl))
        {
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Decryption failed");
        }

        // The curve parameters and private scalar come from the key as byte buffers and are
        // converted to big integers below.
        n = this.FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
        d = this.FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
        p = this.FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
        a = this.FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
        b = this.FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
        int field_int = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
        int field_t = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, null), 0);
                                         
        // Each big integer is created before the inner try, so its finally can destroy all of them
        // whether the math succeeds or throws.
        SBMath.TLInt X, Y, P, A, B, D, N, x_r, y_r;
        SBMath.__Global.LCreate(out X);
        SBMath.__Global.LCreate(out Y);
        SBMath.__Global.LCreate(out P);
        SBMath.__Global.LCreate(out A);
        SBMath.__Global.LCreate(out B);
        SBMath.__Global.LCreate(out D);
        SBMath.__Global.LCreate(out N);
        SBMath.__Global.LCreate(out x_r);
        SBMath.__Global.LCreate(out y_r);

        try
        {
          SBUtils.__Global.PointerToLInt(ref X, x, (x == null) ? 0 : x.Length);
          SBUtils.__Global.PointerToLInt(ref Y, y, (y == null) ? 0 : y.Length);
          SBUtils.__Global.PointerToLInt(ref N, n, (n == null) ? 0 : n.Length);
          SBUtils.__Global.PointerToLInt(ref D, d, (d == null) ? 0 : d.Length);
          SBUtils.__Global.PointerToLInt(ref P, p, (p == null) ? 0 : p.Length);
          SBUtils.__Global.PointerToLInt(ref A, a, (a == null) ? 0 : a.Length);
          SBUtils.__Global.PointerToLInt(ref B, b, (b == null) ? 0 : b.Length);
          // Field type 0x6001 uses the ECPFp routines and 0x6002 the ECPF2mP routines. In both
          // branches the point must pass the on-curve check before it is multiplied by D.
          if (field_t == 0x6001)
          {
            if (!SBECMath.__Global.ECPFpPointOnCurve(X, Y, A, B, P, field_int))
            {
              throw new SBECMath.EElECError("Decryption failed");
            }
            SBECMath.__Global.ECPFpExpJA(X, Y, P, A, D, ref x_r, ref y_r, field_int);
          }
          else
          {
            if (field_t == 0x6002)
            {
              if (!SBECMath.__Global.ECPF2mPPointOnCurve(X, Y, A, B, P, field_int))
              {
                throw new SBECMath.EElECError("Decryption failed");
              }
              SBECMath.__Global.ECPF2mPExpLDA(X, Y, A, B, P, D, ref x_r, ref y_r, field_int);
            }
            else
            {
              // Any other field type throws.
              throw new SBECMath.EElECError("Decryption failed");
            }
          }

          // The buffer is sized at four bytes per unit of x_r.Length, and LIntToPointer updates xl
          // to the byte count it writes; only the x-coordinate x_r is output.
          xl = x_r.Length * 4;
          SBUtils.__Global.SetLength(ref output, xl);
          SBUtils.__Global.LIntToPointer(x_r, ref output, ref xl);

          yl = (this.FKeyMaterial as TElBuiltInECCryptoKey).FDomainParameters.FieldBits;
          // Rounds FieldBits up to whole bytes, so 521 bits give (521+7)>>3 = 66 bytes and 256
          // bits give 32.
          yl = (yl + 7) >> 3;

          // Writes the last yl of the xl bytes, so the secret is exactly as long as one field
          // element.
          this.WriteToOutput(output, xl - yl, yl);
        }
        finally
        {
          // Big integers are destroyed here even if the curve check or the multiplication threw.
          SBMath.__Global.LDestroy(ref X);
          SBMath.__Global.LDestroy(ref Y);
          SBMath.__Global.LDestroy(ref A);
          SBMath.__Global.LDestroy(ref B);
          SBMath.__Global.LDestroy(ref P);
          SBMath.__Global.LDestroy(ref D);
          SBMath.__Global.LDestroy(ref N);
          SBMath.__Global.LDestroy(ref x_r);
          SBMath.__Global.LDestroy(ref y_r);
        }
      }
      finally
      {
        // The outer finally releases every byte buffer, including those fetched after the inner
        // try began.
        SBUtils.__Global.ReleaseArray(ref output);
        SBUtils.__Global.ReleaseArray(ref x);
        SBUtils.__Global.ReleaseArray(ref y);
        SBUtils.__Global.ReleaseArray(ref a);
        SBUtils.__Global.ReleaseArray(ref b);
        SBUtils.__Global.ReleaseArray(ref d);
        SBUtils.__Global.ReleaseArray(ref p);
        SBUtils.__Global.ReleaseArray(ref n);
      }
    }

    /// <summary>
    /// Upper bound of the output for ECDH: the public point out of Encrypt, the shared secret out of Decrypt.
    /// </summary>
    public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
    {
        if (KeyMaterial == null)
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
        // Key size in bytes plus one spare; for 256 bits this is 32 + 1 = 33, so Encrypt estimates
        // 67 bytes and Decrypt 33.
        long Len = ((KeyMaterial.Bits + 7) >> 3) + 1;
        switch (Operation)
        {
            case TSBBuiltInPublicKeyOperation.pkoEncrypt:
                // The uncompressed public point.
                return (Len << 1) + 1;
            case TSBBuiltInPublicKeyOperation.pkoDecrypt:
                // The shared secret, a field element.
                return Len;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Returns the shared singleton rather than a new MetaClass.
    /// </summary>
    public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
    {
      return TElBuiltInECDHPublicKeyCrypto.MetaClass.fInstance ;
    }

    /// <summary>
    /// Class-level descriptor with factory methods, created once by its static constructor.
    /// </summary>
    public class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
    {
      public MetaClass()
      {
      }

      public static new MetaClass Instance
      {
        get
        {
          return MetaClass.fInstance;
        }
      }

      public override Type ActualType
      {
        get
        {
          return typeof(TElBuiltInECDHPublicKeyCrypto);
        }
      }

      /// <summary>
      /// The singleton is built before fInstance is first read, so Instance and the static forwards
      /// above never see null.
      /// </summary>
      static MetaClass()
      {
        MetaClass.fInstance = new MetaClass();
      }

      static internal readonly MetaClass fInstance;

      protected internal override bool IsAlgorithmSupported(int Alg)
      {
        // The only accepted algorithm code; every other value returns false.
        return Alg == 0x7409;
      }

      protected internal override bool IsAlgorithmSupported(byte[] OID)
      {
        // No OID is accepted.
        return false;
      }

      protected internal override string GetName()
      {
        return "ECDH";
      }

      protected internal override string GetDescription()
      {
        return "Implements ECDH key exchange algorithm";
      }

      /// <summary>
      /// Each factory overload passes its argument to the matching constructor, which ignores it.
      /// </summary>
      public override object @new(byte[] OID)
      {
        return new TElBuiltInECDHPublicKeyCrypto(OID);
      }

      public override object @new(int Alg)
      {
        return new TElBuiltInECDHPublicKeyCrypto(Alg);
      }

      public override object @new()
      {
        return new TElBuiltInECDHPublicKeyCrypto();
      }

    }
  }
}
