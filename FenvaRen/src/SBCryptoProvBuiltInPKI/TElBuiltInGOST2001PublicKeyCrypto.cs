/*
 * Implements GOST 34.10-2001 elliptic-curve signing and verification, plus wrapping and unwrapping
 * of a 32-byte key, on top of the built-in public-key crypto base class. Each operation runs as
 * Init, then Update, then Final. Init checks the key and clears FSpool. Update either appends
 * bytes to FSpool or feeds an internal hash object. Final reads the curve values from the key
 * material and calls the SBGOST341001 or SBGOST2814789 routines. Encryption and decryption share
 * DeriveKEK, which combines the UKM, the ephemeral key and the key's D value. The nested MetaClass
 * singleton answers support and naming queries and builds instances.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
namespace SBCryptoProvBuiltInPKI
{
  [ComVisible(true)]
  public class TElBuiltInGOST2001PublicKeyCrypto : TElBuiltInPublicKeyCrypto
  {
    /// <summary>
    /// Collects Update input: the 32-byte key to wrap or unwrap, or a precomputed hash when
    /// FInputIsHash is set for signing and verifying.
    /// </summary>
    private byte[] FSpool;
    /// <summary>
    /// Exists only between SignInit or VerifyInit and the matching Final, and only when the input
    /// is not already a hash; the Final methods free it and set it to null.
    /// </summary>
    private SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;
    /// <summary>
    /// Copy of the signature taken in VerifyInit, so the caller's buffer may change afterwards.
    /// </summary>
    private byte[] FSignature;
    /// <summary>
    /// Algorithm code used to build FHashFunction in SignInit and VerifyInit; the constructors and
    /// Reset set it to 28940.
    /// </summary>
    private int FHashAlgorithm;
    /// <summary>
    /// User keying material. DeriveKEK requires exactly 8 bytes, and EncryptFinal fills it with
    /// random bytes when it is empty.
    /// </summary>
    private byte[] FUKM;
    /// <summary>
    /// Ephemeral point as 64 bytes: X in bytes 0-31, then Y in bytes 32-63. DeriveKEK rejects any
    /// other length.
    /// </summary>
    private byte[] FEphemeralKey;
    /// <summary>
    /// Four-byte MAC over the wrapped key. EncryptFinal produces it, and DecryptFinal requires it
    /// before unwrapping.
    /// </summary>
    private byte[] FCEKMAC;
    protected override bool GetSupportsEncryption()
    {
      return true;
    }

    protected override bool GetSupportsSigning()
    {
      return true;
    }

    protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
    {
      // Rejects any other key class, because later code casts to this type to read
      // FDigestParamSet.
      if (!(Material is TElBuiltInGOST34102001CryptoKey)) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material"); }
      FKeyMaterial = Material;
    }

    protected internal static bool IsAlgorithmSupported(int Alg)
    {
      return TElBuiltInGOST2001PublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
    }

    protected internal static bool IsAlgorithmSupported(byte[] OID)
    {
      return TElBuiltInGOST2001PublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
    }

    protected internal static string GetName()
    {
      return TElBuiltInGOST2001PublicKeyCrypto.MetaClass.fInstance.GetName();
    }

    protected internal static string GetDescription()
    {
      return TElBuiltInGOST2001PublicKeyCrypto.MetaClass.fInstance.GetDescription();
    }

    protected override void WriteToOutput(byte[] Buffer, int Index, int Size)
    {
      base.WriteToOutput(Buffer, Index, Size);
    }

    /// <summary>
    /// After the base reset, input is treated as a precomputed hash again and the hash algorithm
    /// returns to its default, so any earlier HashAlgorithm setting is lost.
    /// </summary>
    protected override void Reset()
    {
      base.Reset();
      FInputIsHash = true;
      FHashAlgorithm = 28940;
    }

    /// <summary>
    /// Derives the key-encryption key. DeriveKey returns two values, XA and YA. They are joined as
    /// YA followed by XA, the whole buffer is byte-reversed, and the result is hashed with
    /// algorithm 28940 using the key's digest parameter set. For example, with 32-byte outputs the
    /// hash input is 64 bytes, with YA first in bytes 0-31 before the reversal. Both EncryptFinal
    /// and DecryptFinal call this, so the same UKM, ephemeral key and key material must be set on
    /// both sides.
    /// </summary>
    protected byte[] DeriveKEK()
    {
      byte[] Result = null;
      byte[] XB = null;
      byte[] YB = null;
      byte[] XA = null;
      byte[] YA = null;
      // Checks this before any work, so a missing UKM or ephemeral key fails with 88077 and no
      // partial state.
      if ((FUKM == null ? 0 : FUKM.Length) != 8 || 
        (FEphemeralKey == null ? 0 : FEphemeralKey.Length) != 64) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value"); }
      byte[] UKM = null;
      byte[] N = null;
      byte[] P = null;
      byte[] D = null;
      byte[] A = null;
      byte[] B = null;
      byte[] X = null;
      byte[] Y = null;
      try
      {
        SBUtils.__Global.SetLength(ref XB, 32);
        SBUtils.__Global.SetLength(ref YB, 32);
        // Splits the ephemeral point into its two 32-byte coordinates and reverses each one, then
        // reverses the UKM, before handing them to DeriveKey.
        SBUtils.__Global.SBMove(FEphemeralKey, 0, XB, 0, 32);
        SBUtils.__Global.SBMove(FEphemeralKey, 32, YB, 0, 32);
        XB = SBUtils.__Global.ChangeByteOrder(XB);
        YB = SBUtils.__Global.ChangeByteOrder(YB);
        UKM = SBUtils.__Global.ChangeByteOrder(FUKM);
        N = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
        P = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
        D = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
        A = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
        B = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
        X = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
        Y = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
        int FieldType
          = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
        // Both output buffers are sized from the length of N. DeriveKey then reports the lengths
        // it actually wrote through the ref arguments.
        int nKEKLen = (N == null ? 0 : N.Length);
        int nMACLen = (N == null ? 0 : N.Length);
        SBUtils.__Global.SetLength(ref XA, nKEKLen);
        SBUtils.__Global.SetLength(ref YA, nMACLen);
        if (!SBGOST341001.__Global.DeriveKey(UKM, D, XB, YB, A, B, X, Y, N, P, FieldType, ref XA, ref nKEKLen, ref YA, ref nMACLen))
        {
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("KEK derivation failed");
        }
        // First trims each buffer to its reported length. YA is then grown so that XA can be
        // copied in right after YA's first nMACLen bytes.
        SBUtils.__Global.SetLength(ref XA, nKEKLen);
        SBUtils.__Global.SetLength(ref YA, nMACLen);
        SBUtils.__Global.SetLength(ref YA, nKEKLen + nMACLen);
        SBUtils.__Global.SBMove(XA, 0, YA, nMACLen, nKEKLen);
        YA = SBUtils.__Global.ChangeByteOrder(YA);
        SBCryptoProvBuiltInHash.TElBuiltInHashFunction Hash
          = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(28940, null, null);
        try
        {
          // Uses the key's digest parameter set, so the same key material always yields the same
          // KEK for a given UKM and ephemeral key.
          Hash.SetHashFunctionProp(
            SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET, 
            FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null));
          Hash.Update(YA, 0, (YA == null ? 0 : YA.Length));
          Result = Hash.Finish();
        }
        finally
        {
          // Frees the hash object even when Update or Finish throws.
          object HashObj = Hash;
          SBUtils.__Global.FreeAndNil(ref HashObj);
        }
        return Result;
      }
      finally
      {
        // Releases every working array, including the curve values read from the key, on both
        // success and failure.
        SBUtils.__Global.ReleaseArray(ref A);
        SBUtils.__Global.ReleaseArray(ref B);
        SBUtils.__Global.ReleaseArray(ref P);
        SBUtils.__Global.ReleaseArray(ref N);
        SBUtils.__Global.ReleaseArray(ref X);
        SBUtils.__Global.ReleaseArray(ref Y);
        SBUtils.__Global.ReleaseArray(ref D);
        SBUtils.__Global.ReleaseArray(ref Result);
        SBUtils.__Global.ReleaseArray(ref UKM);
        SBUtils.__Global.ReleaseArray(ref XA);
        SBUtils.__Global.ReleaseArray(ref XB);
        SBUtils.__Global.ReleaseArray(ref YA);
        SBUtils.__Global.ReleaseArray(ref YB);
      }
    }

    /// <summary>
    /// The setters clone their input, so later changes to the caller's array do not affect this
    /// object. The property getters return the stored array itself.
    /// </summary>
    protected void SetUKM(byte[] V)
    {
      FUKM = SBUtils.__Global.CloneArray(V);
    }

    protected void SetCEKMAC(byte[] V)
    {
      FCEKMAC = SBUtils.__Global.CloneArray(V);
    }

    protected void SetEphemeralKey(byte[] V)
    {
      FEphemeralKey = SBUtils.__Global.CloneArray(V);
    }

    public TElBuiltInGOST2001PublicKeyCrypto(byte[] OID)
    {
      // Validates the OID through the metaclass before setting the default hash algorithm.
      if (!GetMetaClass().IsAlgorithmSupported(OID)) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID)); }
      FHashAlgorithm = 28940;
    }

    public TElBuiltInGOST2001PublicKeyCrypto(int Alg) : base()
    {
      if (!GetMetaClass().IsAlgorithmSupported(Alg)) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg); }
      FHashAlgorithm = 28940;
    }

    /// <summary>
    /// The default constructor uses 29706, the only integer the MetaClass accepts.
    /// </summary>
    public TElBuiltInGOST2001PublicKeyCrypto() : this(29706)
    {
    }

    /// <summary>
    /// Releases the buffers and any hash object left over from an unfinished sign or verify, then
    /// lets the base class clean up.
    /// </summary>
    public override void Destroy()
    {
      SBUtils.__Global.ReleaseArray(ref FSpool);
      SBUtils.__Global.ReleaseArray(ref FSignature);
      if (FHashFunction != null)
      {
        object HashObj = FHashFunction;
        SBUtils.__Global.FreeAndNil(ref HashObj);
        FHashFunction = null;
      }
      base.Destroy();
    }

    /// <summary>
    /// Wrapping needs a secret key, because DeriveKEK reads D.
    /// </summary>
    public override void EncryptInit()
    {
      if (FKeyMaterial == null) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material"); }
      if (!FKeyMaterial.IsSecret) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material"); }
      SBUtils.__Global.SetLength(ref FSpool, 0);
    }

    /// <summary>
    /// Appends each chunk by growing FSpool. The chunks only add up; EncryptFinal checks the total
    /// length.
    /// </summary>
    public override void EncryptUpdate(byte[] Buffer, int Index, int Size)
    {
      int Start = (FSpool == null ? 0 : FSpool.Length);
      SBUtils.__Global.SetLength(ref FSpool, Start + Size);
      SBUtils.__Global.SBMove(Buffer, Index, FSpool, Start, Size);
    }

    /// <summary>
    /// Wraps the 32 bytes collected in FSpool under the derived KEK and writes the 32-byte result.
    /// The 4-byte MAC is kept in FCEKMAC for the caller to read.
    /// </summary>
    public override void EncryptFinal()
    {
      byte[] CEK = null;
      byte[] IV = null;
      byte[] CEKMAC = null;
      // Any input total other than 32 bytes fails here, before a UKM is generated.
      if ((FSpool == null ? 0 : FSpool.Length) != 32) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value"); }
      try
      {
        // An empty UKM is replaced by 8 random bytes and kept in FUKM. The caller must read it
        // through the UKM property to decrypt later.
        if ((FUKM == null ? 0 : FUKM.Length) == 0)
        {
          SBUtils.__Global.SetLength(ref FUKM, 8);
          SBRandom.__Global.SBRndGenerate(ref FUKM, 8);
        }
        CEK = DeriveKEK();
        // Despite the names, IV receives the 32-byte wrapped key and CEKMAC receives the 4-byte
        // MAC. KeyWrapCryptoPro updates both lengths.
        int OutputSize = 32;
        int IVSize = 4;
        SBUtils.__Global.SetLength(ref IV, OutputSize);
        SBUtils.__Global.SetLength(ref CEKMAC, IVSize);
        if (!SBGOST2814789.__Global.KeyWrapCryptoPro(FUKM, FSpool, CEK, ref IV, ref OutputSize, ref CEKMAC, ref IVSize))
        {
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Encryption failed");
        }
        FCEKMAC = CEKMAC;
        WriteToOutput(IV, 0, OutputSize);
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref CEK);
        SBUtils.__Global.ReleaseArray(ref IV);
        SBUtils.__Global.ReleaseArray(ref CEKMAC);
      }
    }

    /// <summary>
    /// Unwrapping needs the same secret key, UKM and ephemeral key that were used when wrapping.
    /// </summary>
    public override void DecryptInit()
    {
      if (FKeyMaterial == null) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material"); }
      if (!FKeyMaterial.IsSecret) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material"); }
      SBUtils.__Global.SetLength(ref FSpool, 0);
    }

    public override void DecryptUpdate(byte[] Buffer, int Index, int Size)
    {
      int Start = (FSpool == null ? 0 : FSpool.Length);
      SBUtils.__Global.SetLength(ref FSpool, Start + Size);
      SBUtils.__Global.SBMove(Buffer, Index, FSpool, Start, Size);
    }

    /// <summary>
    /// Unwraps a 32-byte wrapped key using the derived KEK. The MAC in FCEKMAC must be set to 4
    /// bytes beforehand, otherwise this fails with 88077.
    /// </summary>
    public override void DecryptFinal()
    {
      byte[] CEK = null;
      byte[] CEnc = null;
      if ((FCEKMAC == null ? 0 : FCEKMAC.Length) != 4
        || (FSpool == null ? 0 : FSpool.Length) != 32) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value"); }
      try
      {
        CEK = DeriveKEK();
        SBUtils.__Global.SetLength(ref CEnc, 32);
        int OutputSize = 32;
        // KeyUnwrapCryptoPro checks FCEKMAC against the unwrapped result; when it returns false,
        // no output is written and an error is raised.
        if (!SBGOST2814789.__Global.KeyUnwrapCryptoPro(FUKM, FSpool, CEK, FCEKMAC, ref CEnc, ref OutputSize))
        {
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Decryption failed");
        }
        WriteToOutput(CEnc, 0, OutputSize);
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref CEK);
        SBUtils.__Global.ReleaseArray(ref CEnc);
      }
    }

    /// <summary>
    /// When the input is raw data rather than a hash, builds a hash object with FHashAlgorithm and
    /// the key's digest parameter set. The parameter object is freed once the hash has been built.
    /// </summary>
    public override void SignInit(bool Detached)
    {
      if (FKeyMaterial == null) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material"); }
      if (!FKeyMaterial.IsSecret) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material"); }
      SBUtils.__Global.SetLength(ref FSpool, 0);
      if (!FInputIsHash)
      {
        SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
        try
        {
          Params.Add(
            SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET, 
            (FKeyMaterial as TElBuiltInGOST34102001CryptoKey).FDigestParamSet, 0);
          FHashFunction
            = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(FHashAlgorithm, Params, null);
        }
        finally
        {
          object ParamsObj = Params;
          SBUtils.__Global.FreeAndNil(ref ParamsObj);
        }
      }
    }

    /// <summary>
    /// In hash-input mode the bytes are collected unchanged as the hash value. Otherwise they go to
    /// the hash object that SignInit created.
    /// </summary>
    public override void SignUpdate(byte[] Buffer, int Index, int Size)
    {
      if (FInputIsHash)
      {
        int Start = (FSpool == null ? 0 : FSpool.Length);
        SBUtils.__Global.SetLength(ref FSpool, Start + Size);
        SBUtils.__Global.SBMove(Buffer, Index, FSpool, Start, Size);
      }
      else
      {
        FHashFunction.Update(Buffer, Index, Size);
      }
    }

    /// <summary>
    /// Computes the signature only once, guarded by FFinished; later calls only copy the stored
    /// output. A null Buffer asks for the needed size through Size. A non-null Buffer smaller than
    /// the output raises 88080.
    /// </summary>
    public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
    {
      byte[] HashVal = null;
      byte[] MacVal = null;
      byte[] X = null;
      byte[] Y = null;
      byte[] N = null;
      byte[] P = null;
      byte[] A = null;
      byte[] B = null;
      byte[] D = null;
      byte[] RBuf = null;
      byte[] SBuf = null;
      try
      {
        if (!FFinished)
        {
          if (FInputIsHash)
          {
            SBUtils.__Global.SetLength(ref HashVal, FSpool == null ? 0 : FSpool.Length);
            SBUtils.__Global.SBMove(FSpool, 0, HashVal, 0, HashVal == null ? 0 : HashVal.Length);
          }
          else
          {
            HashVal = FHashFunction.Finish();
            object HashObj = FHashFunction;
            SBUtils.__Global.FreeAndNil(ref HashObj);
            FHashFunction = null;
          }
          // The hash is byte-reversed before signing, the same way VerifyFinal prepares its hash.
          HashVal = SBUtils.__Global.ChangeByteOrder(HashVal);
          N = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
          P = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
          D = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
          A = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
          B = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
          X = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
          Y = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
          int FieldType =
            SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(
              FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
          // Every curve value plus D must be non-empty; otherwise signing stops with 88070.
          if ((N == null ? 0 : N.Length) == 0
            || (D == null ? 0 : D.Length) == 0
            || (A == null ? 0 : A.Length) == 0
            || (B == null ? 0 : B.Length) == 0
            || (X == null ? 0 : X.Length) == 0
            || (Y == null ? 0 : Y.Length) == 0
            || (P == null ? 0 : P.Length) == 0) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material"); }
          // Sign is called twice: first with empty buffers to learn the lengths of R and S, then
          // again after the buffers have been sized.
          int RLen = 0;
          int SLen = 0;
          SBGOST341001.__Global.Sign(HashVal, D, A, B, X, Y, N, P, FieldType, ref RBuf, ref RLen, ref SBuf, ref SLen);
          if (RLen == 0 || SLen == 0) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed"); }
          SBUtils.__Global.SetLength(ref RBuf, RLen);
          SBUtils.__Global.SetLength(ref SBuf, SLen);
          if (!SBGOST341001.__Global.Sign(HashVal, D, A, B, X, Y, N, P, FieldType, ref RBuf, ref RLen, ref SBuf, ref SLen))
          {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
          }
          if (RLen == 0 || SLen == 0) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed"); }
          // Builds a 64-byte signature with S right-aligned in bytes 0-31 and R right-aligned in
          // bytes 32-63, padded with zeros. For example, a 31-byte S is placed at offset 1,
          // leaving byte 0 at zero.
          int SigLen = 64;
          SBUtils.__Global.SetLength(ref MacVal, SigLen);
          SBUtils.__Global.FillChar(MacVal, 0, 64, 0);
          SBUtils.__Global.SBMove(SBuf, 0, MacVal, 32 - SLen, SLen);
          SBUtils.__Global.SBMove(RBuf, 0, MacVal, 64 - RLen, RLen);
          WriteToOutput(MacVal, 0, SigLen);
          FFinished = true;
        }
        // When output goes to a stream, WriteToOutput has already sent the signature, and no
        // buffer copy is made.
        if (!FOutputIsStream)
        {
          if (Buffer == null) Size = (FOutput == null ? 0 : FOutput.Length);
          else if (Size < (FOutput == null ? 0 : FOutput.Length)) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
          else
          {
            Size = (FOutput == null ? 0 : FOutput.Length);
            SBUtils.__Global.SBMove(FOutput, 0, Buffer, StartIndex, Size);
          }
        }
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref HashVal);
        SBUtils.__Global.ReleaseArray(ref MacVal);
        SBUtils.__Global.ReleaseArray(ref X);
        SBUtils.__Global.ReleaseArray(ref Y);
        SBUtils.__Global.ReleaseArray(ref N);
        SBUtils.__Global.ReleaseArray(ref P);
        SBUtils.__Global.ReleaseArray(ref A);
        SBUtils.__Global.ReleaseArray(ref B);
        SBUtils.__Global.ReleaseArray(ref D);
        SBUtils.__Global.ReleaseArray(ref RBuf);
        SBUtils.__Global.ReleaseArray(ref SBuf);
      }
    }

    /// <summary>
    /// Verification only needs a public key. The signature is copied now, and the data or hash
    /// follows through VerifyUpdate.
    /// </summary>
    public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
    {
      if (FKeyMaterial == null) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material"); }
      if (!FKeyMaterial.IsPublic) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material"); }
      SBUtils.__Global.SetLength(ref FSpool, 0);
      SBUtils.__Global.SetLength(ref FSignature, SigSize);
      SBUtils.__Global.SBMove(Signature, Index, FSignature, 0, SigSize);
      if (!FInputIsHash)
      {
        SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
        try
        {
          Params.Add(
            SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET, 
            (FKeyMaterial as TElBuiltInGOST34102001CryptoKey).FDigestParamSet, 0);
          FHashFunction 
            = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(FHashAlgorithm, Params, null);
        }
        finally
        {
          object ParamsObj = Params;
          SBUtils.__Global.FreeAndNil(ref ParamsObj);
        }
      }
    }

    public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
    {
      if (FInputIsHash)
      {
        int Start = (FSpool == null ? 0 : FSpool.Length);
        SBUtils.__Global.SetLength(ref FSpool, Start + Size);
        SBUtils.__Global.SBMove(Buffer, Index, FSpool, Start, Size);
      }
      else
      {
        FHashFunction.Update(Buffer, Index, Size);
      }
    }

    /// <summary>
    /// Returns 0 when the signature is valid and 1 otherwise. Any hash object is finished and freed
    /// before the length check, so a wrong-length signature still releases it.
    /// </summary>
    public override int VerifyFinal()
    {
      byte[] N = null;
      byte[] P = null;
      byte[] A = null;
      byte[] B = null;
      byte[] X = null;
      byte[] Y = null;
      byte[] QX = null;
      byte[] QY = null;
      byte[] DHash = null;
      byte[] RBuf = null;
      byte[] SBuf = null;
      try
      {
        if (!FInputIsHash)
        {
          DHash = FHashFunction.Finish();
          object HashObj = FHashFunction;
          SBUtils.__Global.FreeAndNil(ref HashObj);
          FHashFunction = null;
        }
        else
        {
          SBUtils.__Global.SetLength(ref DHash, FSpool == null ? 0 : FSpool.Length);
          SBUtils.__Global.SBMove(FSpool, 0, DHash, 0, FSpool == null ? 0 : FSpool.Length);
        }
        // Only 64-byte signatures are checked; any other length fails without touching the key.
        if ((FSignature == null ? 0 : FSignature.Length) != 64) { return 1; }
        DHash = SBUtils.__Global.ChangeByteOrder(DHash);
        int RLen = 32;
        int SLen = 32;
        SBUtils.__Global.SetLength(ref RBuf, RLen);
        SBUtils.__Global.SetLength(ref SBuf, SLen);
        // Splits the signature using the layout SignFinal writes: S in the first 32 bytes and R in
        // the last 32.
        SBUtils.__Global.SBMove(FSignature, 0, SBuf, 0, 32);
        SBUtils.__Global.SBMove(FSignature, 32, RBuf, 0, 32);
        N = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
        P = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
        A = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
        B = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
        X = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
        Y = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
        QX = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
        QY = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
        int FieldType =
          SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(
            FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
        // Missing public point or curve values raise 88070 instead of returning a verification
        // failure.
        if ((QX == null ? 0 : QX.Length) == 0
          || (QY == null ? 0 : QY.Length) == 0
          || (N == null ? 0 : N.Length) == 0
          || (A == null ? 0 : A.Length) == 0
          || (B == null ? 0 : B.Length) == 0
          || (X == null ? 0 : X.Length) == 0
          || (Y == null ? 0 : Y.Length) == 0
          || (P == null ? 0 : P.Length) == 0) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material"); }
        if (SBGOST341001.__Global.Verify(DHash, QX, QY, RBuf, SBuf, A, B, X, Y, N, P, FieldType))
          return 0;
        return 1;
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref RBuf);
        SBUtils.__Global.ReleaseArray(ref SBuf);
        SBUtils.__Global.ReleaseArray(ref DHash);
        SBUtils.__Global.ReleaseArray(ref N);
        SBUtils.__Global.ReleaseArray(ref P);
        SBUtils.__Global.ReleaseArray(ref A);
        SBUtils.__Global.ReleaseArray(ref B);
        SBUtils.__Global.ReleaseArray(ref X);
        SBUtils.__Global.ReleaseArray(ref Y);
        SBUtils.__Global.ReleaseArray(ref QX);
        SBUtils.__Global.ReleaseArray(ref QY);
      }
    }

    /// <summary>
    /// Returns fixed sizes: 0 for verify, 64 for a detached signature and 32 for encrypt or
    /// decrypt. Any other operation, including non-detached signing, raises 88067.
    /// </summary>
    public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
    {
      if (!(KeyMaterial is TElBuiltInGOST34102001CryptoKey)) { throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material"); }
      long Result;
      switch (Operation)
      {
        case TSBBuiltInPublicKeyOperation.pkoVerify:
          Result = 0L;
          break;
        case TSBBuiltInPublicKeyOperation.pkoSignDetached:
          Result = 64L;
          break;
        case TSBBuiltInPublicKeyOperation.pkoEncrypt:
          Result = 32L;
          break;
        case TSBBuiltInPublicKeyOperation.pkoDecrypt:
          Result = 32L;
          break;
        default:
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
      }
      return Result;
    }

    /// <summary>
    /// Applies only to hash objects created by a later SignInit or VerifyInit, and Reset restores
    /// the default.
    /// </summary>
    public int HashAlgorithm
    {
      get { return FHashAlgorithm; }

      set { FHashAlgorithm = value; }
    }

    public byte[] UKM
    {
      get { return FUKM; }

      set { SetUKM(value); }
    }

    public byte[] CEKMAC
    {
      get { return FCEKMAC; }

      set { SetCEKMAC(value); }
    }

    public byte[] EphemeralKey
    {
      get { return FEphemeralKey; }

      set { SetEphemeralKey(value); }
    }

    public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
    {
      return TElBuiltInGOST2001PublicKeyCrypto.MetaClass.fInstance;
    }

    /// <summary>
    /// Single shared instance that reports support, name and description for this class and acts as
    /// its factory.
    /// </summary>
    public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
    {
      internal static readonly TElBuiltInGOST2001PublicKeyCrypto.MetaClass fInstance = new TElBuiltInGOST2001PublicKeyCrypto.MetaClass();

      public MetaClass()
      {
      }

      public new static TElBuiltInGOST2001PublicKeyCrypto.MetaClass Instance
      {
        get
        {
          return fInstance;
        }
      }

      public override Type ActualType
      {
        get { return typeof(TElBuiltInGOST2001PublicKeyCrypto); }
      }

      /// <summary>
      /// Only the integer code 29706 is reported as supported.
      /// </summary>
      protected internal override bool IsAlgorithmSupported(int Alg)
      {
        return Alg == 29706;
      }

      protected internal override bool IsAlgorithmSupported(byte[] OID)
      {
        return false;
      }

      protected internal override string GetName()
      {
        return "GOST3410_2001";
      }

      protected internal override string GetDescription()
      {
        return "Implements GOST 34.10-2001 signing and key derivation functions";
      }

      /// <summary>
      /// Each factory goes through the matching constructor, so the constructor's algorithm check
      /// still applies.
      /// </summary>
      public override object @new(byte[] OID)
      {
        return new TElBuiltInGOST2001PublicKeyCrypto(OID);
      }

      public override object @new(int Alg)
      {
        return new TElBuiltInGOST2001PublicKeyCrypto(Alg);
      }

      public override object @new()
      {
        return new TElBuiltInGOST2001PublicKeyCrypto();
      }
    };
  }
}
