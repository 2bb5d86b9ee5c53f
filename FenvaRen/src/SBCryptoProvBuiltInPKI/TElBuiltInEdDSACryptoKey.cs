/*
 * Holds an EdDSA key as two raw byte arrays, where 32 bytes means Ed25519 and 57 bytes means
 * Ed448, and reports its state to the crypto provider framework. Key material gets in through
 * Generate or SetKeyProp and gets out through GetKeyProp, Clone and ClonePublic; the import and
 * export overrides always throw. GetIsValid checks lengths and, when strict validation is on,
 * derives the public key from the secret key and compares it with the stored one. Equals and
 * Matches read the other key's parts through its GetKeyProp, so any key that answers the EdDSA
 * property ids can be compared.
 */
using System;
using System.Net.Sockets;

using SBUtils;
using SBConstants;
using SBTypes;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBEdDSA;
#pragma warning disable 1591
namespace SBCryptoProvBuiltInPKI
{
  internal class TElBuiltInEdDSACryptoKey : TElBuiltInCryptoKey
  {
    /// <summary>
    /// Raw public key: 32 bytes for Ed25519, 57 for Ed448, and length zero when absent. Reset,
    /// Clear and Generate set it to zero length rather than null.
    /// </summary>
    internal byte[] FPublicKeyBlob;
    internal byte[] FSecretKeyBlob;
    /// <summary>
    /// When true, GetIsValid derives the public key from the secret key and requires an exact
    /// match. It is false after construction, changed through the strict-validation key property,
    /// and copied by Clone.
    /// </summary>
    internal bool FStrictKeyValidation;

    protected override bool GetIsPublic()
    {
      // Only lengths 32 and 57 count, so a blob of any other length stored through SetKeyProp
      // leaves the key non-public.
      return ((FPublicKeyBlob != null) && ((FPublicKeyBlob.Length == 32) || (FPublicKeyBlob.Length == 57)));
    }

    protected override bool GetIsSecret()
    {
      return ((FSecretKeyBlob != null) && ((FSecretKeyBlob.Length == 32) || (FSecretKeyBlob.Length == 57)));
    }

    protected override bool GetIsExportable()
    {
      return true;
    }

    protected override bool GetIsPersistent()
    {
      return false;
    }

    /// <summary>
    /// An absent part counts as valid, so a key with both parts empty reports true. A present part
    /// must be 32 or 57 bytes long, and when both are present their lengths must match. For
    /// example, a 32-byte public key with a 57-byte secret key gives false.
    /// </summary>
    protected override bool GetIsValid()
    {
      byte[] derivedPublicKey = null;

      bool isValid = true;

      if ((FPublicKeyBlob != null) && (FPublicKeyBlob.Length > 0))
      {
        isValid = isValid && ((FPublicKeyBlob.Length == 32) || (FPublicKeyBlob.Length == 57));
      }

      if ((FSecretKeyBlob != null) && (FSecretKeyBlob.Length > 0))
      {
        isValid = isValid && ((FSecretKeyBlob.Length == 32) || (FSecretKeyBlob.Length == 57));

        if ((FPublicKeyBlob != null) && (FPublicKeyBlob.Length > 0))
        {
          isValid = isValid && (FSecretKeyBlob.Length == FPublicKeyBlob.Length);
        }
      }
      // The costly derivation runs only when both parts are present and every length check above
      // has passed.
      if (isValid && FStrictKeyValidation && (FPublicKeyBlob != null) && (FPublicKeyBlob.Length > 0) && (FSecretKeyBlob != null) && (FSecretKeyBlob.Length > 0))
      {
        // The earlier checks made both lengths equal, so the public key's length alone selects the
        // curve for both parts.
        if (FPublicKeyBlob.Length == 32)
        {
          derivedPublicKey = new byte[32];
          SBEdDSA.__Global.Ed25519_DerivePublicFromPrivateKey(FSecretKeyBlob, derivedPublicKey);
          isValid = SBUtils.__Global.CompareMem(FPublicKeyBlob, derivedPublicKey);
        }
        else
        if (FPublicKeyBlob.Length == 57)
        {
          derivedPublicKey = new byte[57];
          SBEdDSA.__Global.Ed448_DerivePublicFromPrivateKey(FSecretKeyBlob, derivedPublicKey);
          isValid = SBUtils.__Global.CompareMem(FPublicKeyBlob, derivedPublicKey);
        }
        else
          isValid = false;
      }
      return isValid;
    }

    protected override int GetAlgorithm()
    {
      return 29707;
    }

    protected override TElCustomCryptoKeyContainer GetKeyContainer()
    {
      return null;
    }

    /// <summary>
    /// The sizes Generate takes: 456 for the 57-byte Ed448 parts, 256 for Ed25519 (and for a key
    /// with no material yet).
    /// </summary>
    protected override int GetBits()
    {
      // For example, a 57-byte secret key with an empty public key still gives 456, because either
      // part can decide.
      if ((SBUtils.__Global.Length(FPublicKeyBlob) == 57) || (SBUtils.__Global.Length(FSecretKeyBlob) == 57))
        return 456;
      else
        return 256;
    }

    public TElBuiltInEdDSACryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
    {
      // The flag is set before Reset, and Reset leaves it as it is, so only the key blobs are
      // cleared here.
      FStrictKeyValidation = false;
      Reset();
    }

    public override void Destroy()
    {
      SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob);
      SBUtils.__Global.ReleaseArray(ref FSecretKeyBlob);
      base.Destroy();
    }

     public override void  Reset()
    {
      // Only the key material is emptied; FStrictKeyValidation keeps its value across Reset.
      base.Reset();

      SBUtils.__Global.SetLength(ref FPublicKeyBlob,0);
      SBUtils.__Global.SetLength(ref FSecretKeyBlob,0);
    }

    public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)  
    {
      // Parameters are applied through SetKeyProp before generation, so they can set the strict
      // flag. Any public or secret key passed this way is cleared just below.
      if (Params != null)
      {
        int i = 0;
        while (i < Params.Count)
        {
          SetKeyProp(Params.get_OIDs(i), Params[i]);
          i++;
        }
      }

      // Clearing before the size check means that an unsupported Bits value leaves the key empty
      // when the exception is raised.
      SBUtils.__Global.SetLength(ref FPublicKeyBlob, 0);
      SBUtils.__Global.SetLength(ref FSecretKeyBlob, 0);
      bool useOSGenerate = ((FCryptoProvider is TElBuiltInCryptoProvider) && ((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration) &&
                                  (SBECDSA.__Global.ExternalGenerationSupported() || !((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration);
      // Bits chooses the curve: 256 gives 32-byte Ed25519 parts and 456 gives 57-byte Ed448 parts.
      // These are the values GetBits reports back.
      if (Bits == 256)
      {
        SBUtils.__Global.SetLength(ref FPublicKeyBlob, 32);
        SBUtils.__Global.SetLength(ref FSecretKeyBlob, 32);
        SBEdDSA.__Global.Ed25519_GenerateKeys(FPublicKeyBlob, FSecretKeyBlob);
      }
      else if (Bits == 456)
      {
        SBUtils.__Global.SetLength(ref FPublicKeyBlob, 57);
        SBUtils.__Global.SetLength(ref FSecretKeyBlob, 57);
        SBEdDSA.__Global.Ed448_GenerateKeys(FPublicKeyBlob, FSecretKeyBlob);
      }
      else throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
    }

     /// <summary>
     /// Raw material moves through the EDDSA public and secret key properties, because this
     /// override and the three export and import overrides below it always throw.
     /// </summary>
     public override void  ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)  
    {
      throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation"); 
    }

     public override void  ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)  
    {
      throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation"); 
    }

     public override void  ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)  
    {
      throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation"); 
    }

     public override void  ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)  
    {
      throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation"); 
    }

     public override TElCustomCryptoKey Clone(TElCPParameters Params = null)  
    {
      // The new key starts out reset by its constructor, and then it takes this key's flag and
      // both blobs. Params is not used.
      TElBuiltInEdDSACryptoKey result = new TElBuiltInEdDSACryptoKey(FCryptoProvider);

      result.FStrictKeyValidation = FStrictKeyValidation;
      result.FPublicKeyBlob = SBUtils.__Global.CloneArray(FPublicKeyBlob);
      result.FSecretKeyBlob = SBUtils.__Global.CloneArray(FSecretKeyBlob);
      return result;
    }

     public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)  
    {
      // Params is passed on to Clone, which ignores it. The secret key is then replaced with an
      // empty array, so the copy is public-only and skips the strict check in GetIsValid.
      TElCustomCryptoKey result = Clone(Params);
      (result as TElBuiltInEdDSACryptoKey).FSecretKeyBlob = SBUtils.__Global.EmptyArray();

      return result;
    }

     public override void  ClearPublic()  
    {
      SBUtils.__Global.SetLength(ref FPublicKeyBlob, 0);
    }

     public override void  ClearSecret()  
    {
      SBUtils.__Global.SetLength(ref FSecretKeyBlob, 0);
    }

     public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)  
    {
      // A non-empty Default is the fallback for an absent public or secret key; otherwise the
      // fallback is an empty array. Ids not known here go to the base class with the original
      // Default.
      byte [] Result = Default != null && Default.Length > 0 ? SBUtils.__Global.CloneArray(Default) : SBUtils.__Global.EmptyArray();
     if(SBUtils.__Global.CompareContent(PropID , SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION))
      Result = SBCryptoProvUtils.__Global.GetBufferFromBool(FStrictKeyValidation);
      else if (SBUtils.__Global.CompareContent(PropID , SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY))
      {
		if(FPublicKeyBlob != null && FPublicKeyBlob.Length > 0 ) 
		Result = SBUtils.__Global.CloneArray(FPublicKeyBlob); 

      }
      else if (SBUtils.__Global.CompareContent(PropID , SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY))
      {
		if(FSecretKeyBlob != null && FSecretKeyBlob.Length > 0 ) 
		Result = SBUtils.__Global.CloneArray(FSecretKeyBlob); 

      }
      else
      Result = base.GetKeyProp(PropID, Default);
      return Result;
    }

     /// <summary>
     /// Values are stored with no length check. A bad size only shows up later, through
     /// GetIsPublic, GetIsSecret or GetIsValid.
     /// </summary>
     public override void  SetKeyProp(byte[] PropID, byte[] Value)  
    {
      if (SBUtils.__Global.CompareContent(PropID , SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION))
        FStrictKeyValidation = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
      else if (SBUtils.__Global.CompareContent(PropID , SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY))
        FPublicKeyBlob = SBUtils.__Global.CloneArray(Value);
      else if (SBUtils.__Global.CompareContent(PropID , SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY))
        FSecretKeyBlob = SBUtils.__Global.CloneArray(Value);
      else
        base.SetKeyProp(PropID, Value);
    }

     public override bool AsyncOperationFinished()  
    {
      // Every operation completes at once, so there is never pending asynchronous work.
      return false;
    }

     public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)  
    {
      byte [] SourcePublicKey = null;
      try
      {
        bool Result = false;

        // Keys of different algorithm ids are never equal, and the method returns before it
        // fetches any property.
        if (this.Algorithm != Source.Algorithm) return Result;

        SourcePublicKey = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY);

        // A null blob counts as length zero on both sides, and the contents are compared only
        // after the lengths agree.
        Result = (FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) == (SourcePublicKey != null ? SourcePublicKey.Length : 0) && 
          SBUtils.__Global.CompareMem(FPublicKeyBlob, 0,SourcePublicKey,0, FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0);;

        // The same local is reused to hold Source's secret key. Unless PublicOnly is set, Equals
        // requires both public and secret parts to match.
        if (!PublicOnly)
        {
          SourcePublicKey = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY);
          Result = Result && (FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0) == (SourcePublicKey != null ? SourcePublicKey.Length : 0) && 
            SBUtils.__Global.CompareMem(FSecretKeyBlob, 0,SourcePublicKey,0, FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0);
        }

        return Result;
      }
      finally
      {
        // This runs on every exit, including the early algorithm-mismatch return, where the local
        // is still null.
        SBUtils.__Global.ReleaseArray(ref SourcePublicKey);
      }
    }

     /// <summary>
     /// Compares only the public keys, with the same algorithm check and length rule as Equals. The
     /// secret parts are ignored.
     /// </summary>
     public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)  
    {
      byte [] SourcePublicKey = null;
      try
      {
        bool Result = false;

        if (this.Algorithm != Source.Algorithm) return Result;

        SourcePublicKey = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY);

        Result = (FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) == (SourcePublicKey != null ? SourcePublicKey.Length : 0) && 
          SBUtils.__Global.CompareMem(FPublicKeyBlob, 0,SourcePublicKey,0, FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0);;
        return Result;
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref SourcePublicKey);
      }
    }

    new public class MetaClass : TElBuiltInCryptoKey.MetaClass
    {
      internal readonly static TElBuiltInEdDSACryptoKey.MetaClass fInstance;

      public MetaClass()
      {
      }
      public static TElBuiltInEdDSACryptoKey.MetaClass Instance
      {
        get
        {
          return fInstance;
        }
      }

      public  override Type ActualType
      {
        get
        {
          return typeof(TElBuiltInEdDSACryptoKey);
        }
      }

      static MetaClass()
      {
       fInstance = new TElBuiltInEdDSACryptoKey.MetaClass();

      }

      public  override object @new(TElCustomCryptoProvider CryptoProvider)
      {
        return new TElBuiltInEdDSACryptoKey(CryptoProvider);
      }

    }

    public override  TElCustomCryptoKey.MetaClass GetMetaClass()
    {
      return TElBuiltInEdDSACryptoKey.MetaClass.fInstance;  
    }
  }
}
#pragma warning restore 1591
