/*
 * Signs and verifies GOST R 34.10-1994 signatures through a crypto provider context, treating the
 * input as a hash by default. SignInit and VerifyInit check the key material, build context
 * parameters that include the hash algorithm's OID, and ask for a provider that supports the
 * operation with algorithm code 29700; the context they get back is stored in FContext. The Update
 * and Final methods feed data to that context and append whatever the provider emits to FSpool.
 * SignFinal writes the spool to the output, and VerifyFinal turns the provider's result code into
 * a verification result. Both Final methods release FContext, so each run must start with an Init
 * call. The MetaClass singleton answers the support and name queries, and the static methods pass
 * those queries on to it.
 */
using System;
using System.Runtime.InteropServices;
using SBSharedResource;
using SBASN1Tree;
using SBASN1;
using SBConstants;
using SBRandom;
using SBTypes;
using SBAlgorithmIdentifier;
using SBCryptoProv;
using SBRSA;
using SBDSA;
using SBUtils;
using SBEncoding;
using SBCustomCrypto;

namespace SBPublicKeyCrypto
{
  //-- TElGOST94PublicKeyCrypto - component
  //-- TElGOST94PublicKeyCrypto.MetaClass - metaclass
  // Component intended for GOST94 operations (sign/verify).

  [PopulateAsyncMethods(true)] [System.Runtime.InteropServices.ComVisibleAttribute(true)] public partial class TElGOST94PublicKeyCrypto : TElPublicKeyCrypto

  {
    public class MetaClass : TElPublicKeyCrypto.MetaClass
    {
    internal static readonly TElGOST94PublicKeyCrypto.MetaClass fInstance;
    public MetaClass() : base()
    {
    }
    public static TElGOST94PublicKeyCrypto.MetaClass Instance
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
          return typeof(TElGOST94PublicKeyCrypto);
        }
      }

    static MetaClass()
      {
      fInstance = new TElGOST94PublicKeyCrypto.MetaClass();
      }



      //-- TElGOST94PublicKeyCrypto.MetaClass-related static methods --
      
    protected internal override bool IsAlgorithmSupported(int Alg)
      { return (Alg == 25) || (Alg == 29700) || (Alg == 23); }


    /// <summary>
    /// The OID is turned into an algorithm code and then checked against the same three codes the
    /// int overload accepts. An OID is supported only if it maps to one of them.
    /// </summary>
    protected internal override bool IsAlgorithmSupported(byte[] OID)
      {
        var result1 = IsAlgorithmSupported(SBConstants.__Global.GetAlgorithmByOID(OID, false));

      return result1;}


    protected internal override string GetName()
      { return "GOST R 34.10-1994"; }


    protected internal override string GetDescription()
      { return "Implements GOST 34.10-94 digital signature operations."; }


      //-- Delegating methods --
      
    public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
      { return ((TElGOST94PublicKeyCrypto)(new TElGOST94PublicKeyCrypto(OID, CryptoProvider))); }


    public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
      { return ((TElGOST94PublicKeyCrypto)(new TElGOST94PublicKeyCrypto(Alg, CryptoProvider))); }


    public override object @new(TElCustomCryptoProvider CryptoProvider)
      { return ((TElGOST94PublicKeyCrypto)(new TElGOST94PublicKeyCrypto(CryptoProvider))); }


    public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
      { return ((TElGOST94PublicKeyCrypto)(new TElGOST94PublicKeyCrypto(OID, Manager, CryptoProvider))); }


    public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
      { return ((TElGOST94PublicKeyCrypto)(new TElGOST94PublicKeyCrypto(Alg, Manager, CryptoProvider))); }


    public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
      { return ((TElGOST94PublicKeyCrypto)(new TElGOST94PublicKeyCrypto(Manager, CryptoProvider))); }


    public override object @new()
      { return ((TElGOST94PublicKeyCrypto)(new TElGOST94PublicKeyCrypto())); }

}



    
  
  /// <summary>
  /// Collects the provider's output across the Update and Final calls. It is emptied at each Init,
  /// and at SignFinal its whole content becomes the signature output.
  /// </summary>
  protected internal byte[] FSpool;
  /// <summary>
  /// The base properties come first, then the OID of FHashAlg. Both Init methods use this, so the
  /// provider is chosen and the context is built with the hash algorithm in place.
  /// </summary>
  protected internal override void AdjustContextProps(TElCPParameters Params) {

    base.AdjustContextProps(Params);
    Params.Add(((Byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM), SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlg), 0);
  }

  /// <summary>
  /// Needs key material. Detached picks pkoSignDetached or pkoSign for the provider lookup, and the
  /// same flag is passed on to the provider's SignInit. Params is freed in the finally block
  /// whether or not the lookup or SignInit throws.
  /// </summary>
  protected internal override void SignInit(bool Detached) {

    TSBPublicKeyOperation Op;

    if (FKeyMaterial == null) {
      throw new EElPublicKeyCryptoError("Bad key material");
    }
    SBUtils.__Global.SetLength(ref FSpool, 0);

    TElCPParameters Params = new TElCPParameters();
    try {
      AdjustContextProps(Params);
      if (Detached) {
        Op = TSBPublicKeyOperation.pkoSignDetached;
      }
      else {
        Op = TSBPublicKeyOperation.pkoSign;
      }
      FContext = GetSuitableCryptoProvider(Op, 29700, Params).SignInit(29700, FKeyMaterial.FCryptoKey, Detached, Params, null, null);
    }
    finally
    {
      object ParamsObj = Params;
      SBUtils.__Global.FreeAndNil(ref ParamsObj);
    }
  }

  /// <summary>
  /// Two-pass append. The first call passes a null buffer, and the code uses it only to read the
  /// output size into l. FSpool then grows by l, the second call writes at offset L and sets l to
  /// the count it wrote, and the last SetLength trims the spool to that count. Example: with a
  /// 10-byte spool, a reported size of 8 and 5 bytes written, the spool goes 10 → 18 → 15.
  /// </summary>
  protected internal override void SignUpdate(byte[]  Buffer, int Index, int Size) {

    Int32 l, L;
    TElCustomCryptoProvider prov;
    byte[] Dummy;

    prov = FContext.CryptoProvider;

    Dummy = null;

    l = 0;
    prov.SignUpdate(FContext, Buffer, Index, Size, ref Dummy, 0, ref l, null,
      null, null);

    L = (FSpool != null) ? (int)(((System.Array)(FSpool)).Length) : (int)(0);

    SBUtils.__Global.SetLength(ref FSpool, L + l);

    prov.SignUpdate(FContext, Buffer, Index, Size, ref FSpool, L, ref l, null,
      null, null);

    SBUtils.__Global.SetLength(ref FSpool, L + l);
  }

  /// <summary>
  /// Uses the same two-pass append for the final bytes, writes the whole spool to the output, then
  /// releases FContext; another SignInit is needed before further signing.
  /// </summary>
  protected internal override void SignFinal() {

    Int32 l, L;
    TElCustomCryptoProvider prov;
    byte[] Dummy;

    prov = FContext.CryptoProvider;

    Dummy = null;

    l = 0;
    prov.SignFinal(FContext, ref Dummy, 0, ref l, null, null, null);

    L = (FSpool != null) ? (int)(((System.Array)(FSpool)).Length) : (int)(0);

    SBUtils.__Global.SetLength(ref FSpool, L + l);

    prov.SignFinal(FContext, ref FSpool, L, ref l, null, null, null);

    SBUtils.__Global.SetLength(ref FSpool, L + l);

    WriteToOutput(FSpool, 0, (FSpool != null) ? (int)(((System.Array)(FSpool)).Length) : (int)(0));
    
    FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
  }

  /// <summary>
  /// The key material must exist and must have its public part. The signature is handed to the
  /// provider here, so later updates pass only the signed data.
  /// </summary>
  protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index,
    int SigSize) {

    TSBPublicKeyOperation Op;

    if (FKeyMaterial == null) {
      throw new EElPublicKeyCryptoError("Bad key material");
    }
    if (!FKeyMaterial.PublicKey) {
      throw new EElPublicKeyCryptoError("Bad key material");
    }

    SBUtils.__Global.SetLength(ref FSpool, 0);

    TElCPParameters Params = new TElCPParameters();
    try {
      AdjustContextProps(Params);
      if (Detached) {
        Op = TSBPublicKeyOperation.pkoVerifyDetached;
      }
      else {
        Op = TSBPublicKeyOperation.pkoVerify;
      }
      FContext = GetSuitableCryptoProvider(Op, 29700, Params).VerifyInit(29700, FKeyMaterial.FCryptoKey, Signature, Index, SigSize, Params, null, null);
    }
    finally
    {
      object ParamsObj = Params;
      SBUtils.__Global.FreeAndNil(ref ParamsObj);
    }
  }

  protected internal override void VerifyUpdate(byte[]  Buffer, int Index, int Size) {

    Int32 l, L;
    TElCustomCryptoProvider prov;
    byte[] Dummy;

    prov = FContext.CryptoProvider;

    Dummy = null;

    l = 0;
    prov.VerifyUpdate(FContext, Buffer, Index, Size, ref Dummy, 0, ref l, null, null, null);

    L = (FSpool != null) ? (int)(((System.Array)(FSpool)).Length) : (int)(0);

    SBUtils.__Global.SetLength(ref FSpool, L + l);

    prov.VerifyUpdate(FContext, Buffer, Index, Size, ref FSpool, L, ref l, null, null, null);

    SBUtils.__Global.SetLength(ref FSpool, L + l);
  }

  /// <summary>
  /// Result codes: 0 means success, 1 an invalid signature, 2 key not found, and any other value
  /// failure. The context is released once the result is mapped; the bytes collected in FSpool are
  /// not returned.
  /// </summary>
  protected internal override TSBPublicKeyVerificationResult VerifyFinal() {

    Int32 l, L;
    TElCustomCryptoProvider prov;
    byte[] Dummy;
    int Res;
    TSBPublicKeyVerificationResult RetVal;

    prov = FContext.CryptoProvider;

    Dummy = null;

    l = 0;
    prov.VerifyFinal(FContext, ref Dummy, 0, ref l, null, null, null);

    L = (FSpool != null) ? (int)(((System.Array)(FSpool)).Length) : (int)(0);

    SBUtils.__Global.SetLength(ref FSpool, L + l);

    Res = prov.VerifyFinal(FContext, ref FSpool, L, ref l, null, null,
      null);

    SBUtils.__Global.SetLength(ref FSpool, L + l);
    switch (Res)
    {
      case 0: RetVal = TSBPublicKeyVerificationResult.pkvrSuccess; break;
      case 1: RetVal = TSBPublicKeyVerificationResult.pkvrInvalidSignature; break;
      case 2: RetVal = TSBPublicKeyVerificationResult.pkvrKeyNotFound; break;
      default: RetVal = TSBPublicKeyVerificationResult.pkvrFailure; break;
    }

    FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);

    return RetVal;
  }

  /// <summary>
  /// These static methods go to the metaclass singleton, so queries made through the class and
  /// through an instance get the same answers.
  /// </summary>
  protected internal static bool IsAlgorithmSupported(int Alg) {
    return TElGOST94PublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
  }

  protected internal static bool IsAlgorithmSupported(byte[] OID) {
    return TElGOST94PublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
  }

  protected internal static string GetName() {
    return TElGOST94PublicKeyCrypto.MetaClass.fInstance.GetName();
  }

  protected internal static string GetDescription() {
    return TElGOST94PublicKeyCrypto.MetaClass.fInstance.GetDescription();
  }

  /// <summary>
  /// Defaults: the input is treated as a hash, both encodings are binary, and the hash algorithm
  /// code is 28940.
  /// </summary>
  protected internal void Reset() {

    FInputIsHash = true;
    FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
    FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
    FHashAlg = 28940;
  }

  protected internal override bool GetSupportsEncryption() {
    return false;
  }

  /// <summary>
  /// Upper bound of the output: a GOST R 34.10-94 signature is s and r at the byte length of
  /// Q (256 bits), 64 bytes; twice the key's byte length is allowed for larger parameter sets.
  /// </summary>
  protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation) {
    // A detached signature gets the larger of 64 and twice the key's byte length. For 1024 bits
    // that is (1031 >> 3) = 128, doubled to 256; for 256 bits it is 32 doubled to 64. Verification
    // produces no output, and any other operation, including pkoSign, throws.
    if (FKeyMaterial == null)
      throw new EElPublicKeyCryptoError("Bad key material");
    switch (Operation) {
      case TSBPublicKeyOperation.pkoSignDetached:
        return System.Math.Max(64, ((FKeyMaterial.Bits + 7) >> 3) << 1);
      case TSBPublicKeyOperation.pkoVerify:
      case TSBPublicKeyOperation.pkoVerifyDetached:
        return 0;
      default:
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }
  }

  protected internal override bool GetSupportsSigning() {
    return true;
  }

  /// <summary>
  /// The call does nothing while an operation is running (FBusy). Otherwise only
  /// TElGOST94KeyMaterial is accepted.
  /// </summary>
  protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material) {

    if (FBusy) {
      return;
    }
    if (!(Material is TElGOST94KeyMaterial)) {
      throw new EElPublicKeyCryptoError("Invalid key material type");
    }
    FKeyMaterial = Material;
  }

  // Component intended for GOST94 operations (sign/verify).

  public TElGOST94PublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) : base(CryptoProvider)
  {
    // The algorithm is checked before FHashAlg is set, so an unsupported OID or code leaves the
    // constructor with an exception.
    if (!GetMetaClass().IsAlgorithmSupported(OID))
    {
      throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
    }

    FHashAlg = 28940;
  }

  public TElGOST94PublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) : base(CryptoProvider)
  {
    if (!GetMetaClass().IsAlgorithmSupported(Alg))
    {
      throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
    }

    FHashAlg = 28940;
  }

  /// <summary>
  /// Uses the default provider of the global default manager.
  /// </summary>
  public TElGOST94PublicKeyCrypto() : this((SBCryptoProv.TElCustomCryptoProvider)null)
  {
  }

  /// <summary>
  /// Defaults to algorithm code 23, one of the three codes the metaclass accepts.
  /// </summary>
  public TElGOST94PublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) : this(23, CryptoProvider)
  {
  }

  public TElGOST94PublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
  {
    if (!GetMetaClass().IsAlgorithmSupported(OID))
    {
      throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
    }

    FHashAlg = 28940;
  }

  public TElGOST94PublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
  {
    if (!GetMetaClass().IsAlgorithmSupported(Alg))
    {
      throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
    }

    FHashAlg = 28940;
  }

  /// <summary>
  /// Forwards only CryptoProvider to the provider-only constructor, so the object ends up with
  /// algorithm code 23.
  /// </summary>
  public TElGOST94PublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(CryptoProvider)
  {
  }

  public override void Destroy() {
    base.Destroy();

  }

  /// <summary>
  /// Returns the shared singleton that the static query methods also use.
  /// </summary>
  public override TElPublicKeyCrypto.MetaClass GetMetaClass()
    {
      return (TElGOST94PublicKeyCrypto.MetaClass)MetaClass.fInstance;
    }
  }
}
