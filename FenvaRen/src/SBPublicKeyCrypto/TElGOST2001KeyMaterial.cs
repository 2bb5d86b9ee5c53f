/*
 * Keeps GOST R 34.10-2001 key data inside a provider-side crypto key (FCryptoKey) and gives access
 * to it as the EC point Q, the secret D and three parameter-set values. Each of these values is
 * stored as a named key property on FCryptoKey, so the wrapper holds no copy of its own. Loading,
 * saving, clearing, comparing and generating all go to the key or to the provider that owns it.
 * Constructors either have the provider create a fresh key or adopt an existing one. The nested
 * MetaClass singleton lets code that holds only a class reference create instances.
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
using SBCustomCrypto;

namespace SBPublicKeyCrypto
{
  //-- TElGOST2001KeyMaterial - component
  //-- TElGOST2001KeyMaterial.MetaClass - metaclass
  // Implements GOST R 34.10-2001 key material container.

  [PopulateAsyncMethods(true)] [System.Runtime.InteropServices.ComVisibleAttribute(true)] public partial class TElGOST2001KeyMaterial : TElPublicKeyMaterial

  {
    /// <summary>
    /// Factory for this key type. Its single shared instance, fInstance, is created in the static
    /// constructor and is returned both by Instance and by GetMetaClass.
    /// </summary>
    public class MetaClass : TElPublicKeyMaterial.MetaClass
    {
    internal static readonly TElGOST2001KeyMaterial.MetaClass fInstance;
    public MetaClass() : base()
    {
    }
    public static TElGOST2001KeyMaterial.MetaClass Instance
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
          return typeof(TElGOST2001KeyMaterial);
        }
      }

    static MetaClass()
      {
      fInstance = new TElGOST2001KeyMaterial.MetaClass();
      }



      //-- Delegating methods --
      
    public override object @new(TElCustomCryptoProvider Prov)
      { return ((TElGOST2001KeyMaterial)(new TElGOST2001KeyMaterial(Prov))); }


    public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
      { return ((TElGOST2001KeyMaterial)(new TElGOST2001KeyMaterial(Manager, Prov))); }

      
    public object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
      { return ((TElGOST2001KeyMaterial)(new TElGOST2001KeyMaterial(Key, Prov))); }


    public override object @new()
      { return ((TElGOST2001KeyMaterial)(new TElGOST2001KeyMaterial())); }

}



    
  
  /// <summary>
  /// Called first in each constructor, before FCryptoKey is set, so a new object starts with the
  /// raw store format.
  /// </summary>
  protected internal void Reset() {

    FStoreFormat = TSBKeyStoreFormat.ksfRaw;
  }

  /// <summary>
  /// The progress handler is taken from the working thread only when generation runs on one;
  /// otherwise null is passed. Generate() calls this with Bits 0, which leaves the size to the key.
  /// </summary>
  protected internal override void InternalGenerate(int Bits) {

    TSBProgressFunc Proc;

    if (FWorkingThread != null)
    {
      Proc = ((TElPublicKeyMaterialWorkingThread)(FWorkingThread)).ProgressHandler;
    }
    else
    {
      Proc = null;
    }

    FCryptoKey.Generate(Bits, null, Proc, null);
  }

  protected override int GetBits() {
    return FCryptoKey.Bits;
  }

  protected override bool GetValid() {
    return FCryptoKey.IsValid;
  }

  /// <summary>
  /// A missing Q or D reads back as an empty array. The parameter-set getters below pass null as
  /// the default instead, so a missing parameter set reads back as null.
  /// </summary>
  protected internal byte[] GetQ() {
    return FCryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, SBUtils.__Global.EmptyArray());
  }

  protected internal void SetQ(byte[] Value) {

    FCryptoKey.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, Value);
  }

  protected internal byte[] GetD() {
    return FCryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, SBUtils.__Global.EmptyArray());
  }

  protected internal void SetD(byte[] Value) {

    FCryptoKey.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, Value);
  }

  /// <summary>
  /// ParamSet, DigestParamSet and EncryptionParamSet each map to their own GOST R 34.10 key
  /// property on FCryptoKey.
  /// </summary>
  protected internal byte[] GetParamSet() {
    return FCryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
  }

  protected internal void SetParamSet(byte[] Value) {

    FCryptoKey.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, Value);
  }

  protected internal byte[] GetDigestParamSet() {
    return FCryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
  }

  protected internal void SetDigestParamSet(byte[] Value) {

    FCryptoKey.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, Value);
  }

  protected internal byte[] GetEncryptionParamSet() {
    return FCryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
  }

  protected internal void SetEncryptionParamSet(byte[] Value) {

    FCryptoKey.SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, Value);
  }

  // Implements GOST R 34.10-2001 key material container.

  /// <summary>
  /// Uses the default provider of the global default manager.
  /// </summary>
  public TElGOST2001KeyMaterial() : this((SBCryptoProv.TElCustomCryptoProvider)null)
  {
  }

  public TElGOST2001KeyMaterial(TElCustomCryptoProvider Prov) : base(Prov)
  {
    Reset();
    // FProvider has been set by the base constructor. The provider builds the key from algorithm
    // code 29706.
    FCryptoKey = FProvider.CreateKey(29706, 0, null);
  }

  public TElGOST2001KeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov)
  {
    Reset();
    FCryptoKey = FProvider.CreateKey(29706, 0, null);
  }

  /// <summary>
  /// Adopts Key directly without cloning it, so the caller and this object share one key. When Prov
  /// is null the key's own provider is used, so FProvider owns the key; in that case Key must not
  /// be null.
  /// </summary>
  public TElGOST2001KeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
  {
    Reset();
    if (Prov == null)
    {
      Prov = Key.CryptoProvider;
    }
    FCryptoKey = Key;
    FProvider = Prov;
  }

  public override void Destroy() {
    base.Destroy();

  }

  /// <summary>
  /// Only another TElGOST2001KeyMaterial is accepted. The current key is released through
  /// FProvider, and the source key is then cloned by the source key's own provider, which need not
  /// be FProvider.
  /// </summary>
  public override void Assign(TElKeyMaterial Source) {

    if (!(Source is TElGOST2001KeyMaterial))
    {
      throw new EElPublicKeyCryptoError("Invalid key material type");
    }
    FProvider.ReleaseKey(ref FCryptoKey);
    FCryptoKey = (Source as TElGOST2001KeyMaterial).FCryptoKey.CryptoProvider.CloneKey((Source as TElGOST2001KeyMaterial).FCryptoKey);
  }

  public virtual void Generate() {
    InternalGenerate(0);
  }

  /// <summary>
  /// A combined GOST3411-with-GOST3410 identifier carries no key parameters, so it is accepted and
  /// the properties are left as they are. Any other identifier that is not GOST3410 throws.
  /// </summary>
  public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier) {

    if (AlgorithmIdentifier is TElGOST3411WithGOST3410AlgorithmIdentifier)
    {
      return;
    }
    if (!(AlgorithmIdentifier is TElGOST3410AlgorithmIdentifier))
    {
      throw new EElPublicKeyCryptoError("Invalid key parameters");
    }
    ParamSet = (AlgorithmIdentifier as TElGOST3410AlgorithmIdentifier).PublicKeyParamSet;
    DigestParamSet = (AlgorithmIdentifier as TElGOST3410AlgorithmIdentifier).DigestParamSet;
    EncryptionParamSet = (AlgorithmIdentifier as TElGOST3410AlgorithmIdentifier).EncryptionParamSet;
  }

  /// <summary>
  /// All three parameter sets are written, including null values read from absent properties.
  /// </summary>
  public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier) {

    if (!(AlgorithmIdentifier is TElGOST3410AlgorithmIdentifier))
    {
      throw new EElPublicKeyCryptoError("Invalid key parameters");
    }
    (AlgorithmIdentifier as TElGOST3410AlgorithmIdentifier).PublicKeyParamSet = ParamSet;
    (AlgorithmIdentifier as TElGOST3410AlgorithmIdentifier).DigestParamSet = DigestParamSet;
    (AlgorithmIdentifier as TElGOST3410AlgorithmIdentifier).EncryptionParamSet = EncryptionParamSet;
  }

  public override void LoadSecret(byte[] Buffer, int Index, int Size) {

    FCryptoKey.ImportSecret(Buffer, Index, Size, null);
  }

  public override void LoadPublic(byte[] Buffer, int Index, int Size) {

    FCryptoKey.ImportPublic(Buffer, Index, Size, null);
  }

  public override void SavePublic(ref byte[] Buffer, int Index, ref int Size) {

    FCryptoKey.ExportPublic(ref Buffer, Index, ref Size, null);
  }

  public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size) {

    FCryptoKey.ExportSecret(ref Buffer, Index, ref Size, null);
  }

  /// <summary>
  /// Creates an empty object on the same provider, then Assign clones this key into it, so the copy
  /// does not share FCryptoKey.
  /// </summary>
  public override TElKeyMaterial Clone() {

    TElKeyMaterial Result;

    Result = new TElGOST2001KeyMaterial(FProvider);
    Result.Assign(this);
    return Result;
  }

  /// <summary>
  /// Source may be any key material type. The key comparison decides, and PublicOnly limits it to
  /// the public parts.
  /// </summary>
  public override bool Equals(TElKeyMaterial Source, bool PublicOnly) {
    return FCryptoKey.Equals(Source.CryptoKey, PublicOnly, null);
  }

  /// <summary>
  /// Material of another type gives false without consulting the key.
  /// </summary>
  public override bool Matches(TElKeyMaterial Source) {

    bool RetVal;

    if (Source is TElGOST2001KeyMaterial)
    {
      RetVal = CryptoKey.Matches(Source.CryptoKey, null);
    }
    else
    {
      RetVal = false;
    }

    return RetVal;
  }

  public override void ClearSecret() {
    FCryptoKey.ClearSecret();
  }

  public override void ClearPublic() {
    FCryptoKey.ClearPublic();
  }

  public byte[] Q
    {
    get {
       return GetQ();
    }
    set {
       SetQ(value);
    }
  }

  public byte[] D
    {
    get {
       return GetD();
    }
    set {
       SetD(value);
    }
  }

  public byte[] ParamSet
    {
    get {
       return GetParamSet();
    }
    set {
       SetParamSet(value);
    }
  }

  public byte[] DigestParamSet
    {
    get {
       return GetDigestParamSet();
    }
    set {
       SetDigestParamSet(value);
    }
  }

  public byte[] EncryptionParamSet
    {
    get {
       return GetEncryptionParamSet();
    }
    set {
       SetEncryptionParamSet(value);
    }
  }

  /// <summary>
  /// Returns the shared singleton, typed as the base metaclass.
  /// </summary>
  public override TElPublicKeyMaterial.MetaClass GetMetaClass()
    {
      return (TElGOST2001KeyMaterial.MetaClass)MetaClass.fInstance;
    }
  }
}
