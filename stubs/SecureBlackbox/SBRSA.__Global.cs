// Replacement for the lost part of the SBRSA unit functions (the rest is in src/SBRSA/__Global.cs):
// PKCS#1 v1.5 decryption (which also opens a signature block with the public exponent), signing
// with a private key blob, OAEP encryption and decryption and the PSS encoding, signing primitive
// and verification of RFC 8017. Key blobs are PKCS#1 RSAPrivateKey, read by DecodePrivateKey.
using System;
using SBCryptoProv;
using SBHashFunction;
using SBMath;

namespace SBRSA
{
  public partial class __Global
  {
    /// <summary>
    /// Input^Exponent mod Modulus, as big-endian bytes left-padded to the length of the modulus
    /// without its leading zeros. With AntiTimingParams the input is blinded as in Sign.
    /// </summary>
    private static byte[] RSAExponentiate(byte[] Input, int InStart, int InSize, byte[] Modulus, byte[] Exponent, TElRSAAntiTimingParams AntiTimingParams)
    {
      SBMath.TLInt Source, E, N, R, C, V, Temp;
      SBMath.__Global.LCreate(out Source);
      SBMath.__Global.LCreate(out E);
      SBMath.__Global.LCreate(out N);
      SBMath.__Global.LCreate(out R);
      SBMath.__Global.LCreate(out C);
      SBMath.__Global.LCreate(out V);
      SBMath.__Global.LCreate(out Temp);
      try
      {
        SBUtils.__Global.PointerToLInt(ref Source, Input, InStart, InSize);
        SBUtils.__Global.PointerToLInt(ref E, Exponent, Exponent != null ? Exponent.Length : 0);
        SBUtils.__Global.PointerToLInt(ref N, Modulus, Modulus != null ? Modulus.Length : 0);
        if (AntiTimingParams != null)
        {
          AntiTimingParams.GetNextBlindingPair(C, V);
          SBMath.__Global.LMult(Source, C, ref Temp);
          SBMath.__Global.LModEx(Temp, N, ref Source);
        }
        SBMath.__Global.LMModPower(Source, E, N, ref R, null, null, false);
        if (AntiTimingParams != null)
        {
          SBMath.__Global.LMult(R, V, ref Temp);
          SBMath.__Global.LModEx(Temp, N, ref R);
        }
        int Size = R.Length * 4;
        byte[] Buffer = new byte[Size];
        SBUtils.__Global.LIntToPointer(R, ref Buffer, ref Size);
        int K = SignificantLength(Modulus);
        byte[] Result = new byte[K];
        int Skip = 0;
        while ((Size - Skip > K) && (Buffer[Skip] == 0))
          Skip++;
        SBUtils.__Global.SBMove(Buffer, Skip, Result, K - (Size - Skip), Size - Skip);
        return Result;
      }
      finally
      {
        SBMath.__Global.LDestroy(ref Source);
        SBMath.__Global.LDestroy(ref E);
        SBMath.__Global.LDestroy(ref N);
        SBMath.__Global.LDestroy(ref R);
        SBMath.__Global.LDestroy(ref C);
        SBMath.__Global.LDestroy(ref V);
        SBMath.__Global.LDestroy(ref Temp);
      }
    }

    private static int SignificantLength(byte[] Value)
    {
      int Len = Value != null ? Value.Length : 0;
      int Index = 0;
      while ((Index < Len) && (Value[Index] == 0))
        Index++;
      return Len - Index;
    }

    private static byte[] HashOf(int HashAlgorithm, byte[] Buffer, int Start, int Count)
    {
      TElHashFunction HashFunction = new TElHashFunction(HashAlgorithm, (TElCustomCryptoProvider) null);
      try
      {
        HashFunction.Update(Buffer, Start, Count);
        return HashFunction.Finish();
      }
      finally
      {
        object obj = HashFunction;
        SBUtils.__Global.FreeAndNil(ref obj);
      }
    }

    /// <summary>
    /// Reads N, E and D from a private key blob; false when it does not decode.
    /// </summary>
    private static bool DecodeKeyBlob(byte[] Blob, ref byte[] Modulus, ref byte[] PublicExponent, ref byte[] PrivateExponent)
    {
      int MSize = 0, ESize = 0, DSize = 0;
      DecodePrivateKey(Blob, ref Modulus, ref MSize, ref PublicExponent, ref ESize, ref PrivateExponent, ref DSize);
      if ((MSize <= 0) || (DSize <= 0))
        return false;
      Modulus = new byte[MSize];
      PublicExponent = new byte[ESize];
      PrivateExponent = new byte[DSize];
      if (!DecodePrivateKey(Blob, ref Modulus, ref MSize, ref PublicExponent, ref ESize, ref PrivateExponent, ref DSize))
        return false;
      SBUtils.__Global.SetLength(ref Modulus, MSize);
      SBUtils.__Global.SetLength(ref PublicExponent, ESize);
      SBUtils.__Global.SetLength(ref PrivateExponent, DSize);
      return true;
    }

    public static bool Sign(byte[] Hash, byte[] PrivateKeyBlob, ref byte[] Signature, ref int SignatureSize, TElRSAAntiTimingParams AntiTimingParams)
    {
      byte[] M = null, E = null, D = null;
      if (!DecodeKeyBlob(PrivateKeyBlob, ref M, ref E, ref D))
      {
        SignatureSize = 0;
        return false;
      }
      return Sign(Hash, M, D, ref Signature, ref SignatureSize, AntiTimingParams);
    }

    /// <summary>
    /// Raw RSA with the given exponent, then removal of the PKCS#1 v1.5 block (type 1 or 2). An
    /// OutSize below the modulus length gets the length needed and false.
    /// </summary>
    public static bool Decrypt(byte[] InBuffer, byte[] PublicModulus, byte[] Exponent, ref byte[] OutBuffer, ref int OutSize, TElRSAAntiTimingParams AntiTimingParams)
    {
      SBUtils.__Global.IntCheckA();
      int K = SignificantLength(PublicModulus);
      if (OutSize < K)
      {
        OutSize = K;
        return false;
      }
      int InSize = InBuffer != null ? InBuffer.Length : 0;
      if ((K == 0) || (InSize > (PublicModulus != null ? PublicModulus.Length : 0)))
      {
        OutSize = 0;
        return false;
      }
      byte[] Block = RSAExponentiate(InBuffer, 0, InSize, PublicModulus, Exponent, AntiTimingParams);
      if ((Block[0] != 0) || ((Block[1] != 1) && (Block[1] != 2)))
      {
        OutSize = 0;
        return false;
      }
      int Index = 2;
      while ((Index < K) && (Block[Index] != 0))
        Index++;
      if (Index >= K)
      {
        OutSize = 0;
        return false;
      }
      Index++;
      OutSize = K - Index;
      SBUtils.__Global.SBMove(Block, Index, OutBuffer, 0, OutSize);
      return true;
    }

    public static bool Decrypt(byte[] InBuffer, byte[] PrivateKeyBlob, ref byte[] OutBuffer, ref int OutSize, TElRSAAntiTimingParams AntiTimingParams)
    {
      byte[] M = null, E = null, D = null;
      if (!DecodeKeyBlob(PrivateKeyBlob, ref M, ref E, ref D))
      {
        OutSize = 0;
        return false;
      }
      return Decrypt(InBuffer, M, D, ref OutBuffer, ref OutSize, AntiTimingParams);
    }

    /// <summary>
    /// RSAES-OAEP-ENCRYPT with MGF1 over HashAlgorithm. An OutSize below the modulus length gets
    /// the length needed and false.
    /// </summary>
    public static bool EncryptOAEP(byte[] InBuffer, int InStartIndex, int InSize, byte[] PublicModulus, int PublicModulusStartIndex, int PublicModulusSize,
      byte[] PublicExponent, int PublicExponentStartIndex, int PublicExponentSize, byte[] Label, int LabelStartIndex, int LabelSize,
      int HashAlgorithm, byte[] OutBuffer, int OutStartIndex, ref int OutSize)
    {
      byte[] N = SBUtils.__Global.CloneArray(PublicModulus, PublicModulusStartIndex, PublicModulusSize);
      byte[] E = SBUtils.__Global.CloneArray(PublicExponent, PublicExponentStartIndex, PublicExponentSize);
      int K = SignificantLength(N);
      if (OutSize < K)
      {
        OutSize = K;
        return false;
      }
      byte[] LHash = HashOf(HashAlgorithm, Label, LabelStartIndex, LabelSize);
      int HLen = LHash.Length;
      if (InSize > K - 2 * HLen - 2)
      {
        OutSize = 0;
        return false;
      }
      byte[] DB = new byte[K - HLen - 1];
      SBUtils.__Global.SBMove(LHash, 0, DB, 0, HLen);
      DB[DB.Length - InSize - 1] = 1;
      SBUtils.__Global.SBMove(InBuffer, InStartIndex, DB, DB.Length - InSize, InSize);
      byte[] Seed = new byte[HLen];
      SBRandom.__Global.SBRndGenerate(Seed, 0, HLen);
      byte[] DBMask = MGF1(Seed, 0, HLen, DB.Length, HashAlgorithm);
      for (int i = 0; i < DB.Length; i++)
        DB[i] ^= DBMask[i];
      byte[] SeedMask = MGF1(DB, 0, DB.Length, HLen, HashAlgorithm);
      byte[] EM = new byte[K];
      for (int i = 0; i < HLen; i++)
        EM[1 + i] = (byte) (Seed[i] ^ SeedMask[i]);
      SBUtils.__Global.SBMove(DB, 0, EM, 1 + HLen, DB.Length);
      byte[] C = RSAExponentiate(EM, 0, K, N, E, null);
      SBUtils.__Global.SBMove(C, 0, OutBuffer, OutStartIndex, K);
      OutSize = K;
      return true;
    }

    /// <summary>
    /// RSAES-OAEP-DECRYPT with the key from a private key blob; false when the block does not
    /// check out.
    /// </summary>
    public static bool DecryptOAEP(byte[] InBuffer, int InStartIndex, int InSize, byte[] KeyBlob, int KeyBlobStartIndex, int KeyBlobSize,
      byte[] Label, int LabelStartIndex, int LabelSize, int HashAlgorithm, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize,
      TElRSAAntiTimingParams AntiTimingParams)
    {
      byte[] M = null, E = null, D = null;
      if (!DecodeKeyBlob(SBUtils.__Global.CloneArray(KeyBlob, KeyBlobStartIndex, KeyBlobSize), ref M, ref E, ref D))
      {
        OutSize = 0;
        return false;
      }
      int K = SignificantLength(M);
      if (OutSize < K)
      {
        OutSize = K;
        return false;
      }
      byte[] LHash = HashOf(HashAlgorithm, Label, LabelStartIndex, LabelSize);
      int HLen = LHash.Length;
      if ((InSize > M.Length) || (K < 2 * HLen + 2))
      {
        OutSize = 0;
        return false;
      }
      byte[] EM = RSAExponentiate(InBuffer, InStartIndex, InSize, M, D, AntiTimingParams);
      byte[] MaskedDB = SBUtils.__Global.CloneArray(EM, 1 + HLen, K - HLen - 1);
      byte[] SeedMask = MGF1(MaskedDB, 0, MaskedDB.Length, HLen, HashAlgorithm);
      byte[] Seed = new byte[HLen];
      for (int i = 0; i < HLen; i++)
        Seed[i] = (byte) (EM[1 + i] ^ SeedMask[i]);
      byte[] DBMask = MGF1(Seed, 0, HLen, MaskedDB.Length, HashAlgorithm);
      for (int i = 0; i < MaskedDB.Length; i++)
        MaskedDB[i] ^= DBMask[i];
      int Index = HLen;
      while ((Index < MaskedDB.Length) && (MaskedDB[Index] == 0))
        Index++;
      if ((EM[0] != 0) || !SBUtils.__Global.CompareMem(MaskedDB, 0, LHash, 0, HLen) || (Index >= MaskedDB.Length) || (MaskedDB[Index] != 1))
      {
        OutSize = 0;
        return false;
      }
      Index++;
      OutSize = MaskedDB.Length - Index;
      SBUtils.__Global.SBMove(MaskedDB, Index, OutBuffer, OutStartIndex, OutSize);
      return true;
    }

    /// <summary>
    /// EMSA-PSS-ENCODE of a ready hash into a block of (EMBits + 7) / 8 bytes with a random salt.
    /// </summary>
    internal static bool EncodePSS(byte[] HashValue, int HashValueStart, int HashValueSize, int HashAlgorithm, int SaltSize, int EMBits,
      ref byte[] EncodedMessage, int EncodedMessageStart, ref int EncodedMessageSize)
    {
      int EMLen = (EMBits + 7) >> 3;
      int HLen = HashValueSize;
      if ((EMLen < HLen + SaltSize + 2) || (EncodedMessageSize < EMLen))
        return false;
      byte[] MPrime = new byte[8 + HLen + SaltSize];
      SBUtils.__Global.SBMove(HashValue, HashValueStart, MPrime, 8, HLen);
      if (SaltSize > 0)
        SBRandom.__Global.SBRndGenerate(MPrime, 8 + HLen, SaltSize);
      byte[] H = HashOf(HashAlgorithm, MPrime, 0, MPrime.Length);
      byte[] DB = new byte[EMLen - H.Length - 1];
      DB[DB.Length - SaltSize - 1] = 1;
      SBUtils.__Global.SBMove(MPrime, 8 + HLen, DB, DB.Length - SaltSize, SaltSize);
      byte[] DBMask = MGF1(H, 0, H.Length, DB.Length, HashAlgorithm);
      for (int i = 0; i < DB.Length; i++)
        DB[i] ^= DBMask[i];
      DB[0] &= (byte) (0xFF >> (8 * EMLen - EMBits));
      SBUtils.__Global.SBMove(DB, 0, EncodedMessage, EncodedMessageStart, DB.Length);
      SBUtils.__Global.SBMove(H, 0, EncodedMessage, EncodedMessageStart + DB.Length, H.Length);
      EncodedMessage[EncodedMessageStart + EMLen - 1] = 0xBC;
      EncodedMessageSize = EMLen;
      return true;
    }

    /// <summary>
    /// RSASP1 on an encoded message: the signature, as long as the modulus, goes to Signature at
    /// SignatureStart.
    /// </summary>
    internal static bool SignRSASP1(byte[] EncodedMessage, int EncodedMessageSize, byte[] PublicModulus, int PublicModulusSize,
      byte[] PublicExponent, int PublicExponentSize, byte[] PrivateExponent, int PrivateExponentSize,
      ref byte[] Signature, int SignatureStart, ref int SignatureSize, TElRSAAntiTimingParams AntiTimingParams)
    {
      int K = SignificantLength(PublicModulus);
      if (SignatureSize < K)
      {
        SignatureSize = K;
        return false;
      }
      byte[] S = RSAExponentiate(EncodedMessage, 0, EncodedMessageSize, PublicModulus, PrivateExponent, AntiTimingParams);
      SBUtils.__Global.SBMove(S, 0, Signature, SignatureStart, K);
      SignatureSize = K;
      return true;
    }

    /// <summary>
    /// EMSA-PSS-VERIFY of HashValue against Signature with the public key.
    /// </summary>
    public static bool VerifyPSS(byte[] HashValue, int HashValueStart, int HashValueSize, int HashAlgorithm, int SaltSize,
      byte[] PublicModulus, int PublicModulusStart, int PublicModulusSize, byte[] PublicExponent, int PublicExponentStart, int PublicExponentSize,
      byte[] Signature, int SignatureStart, int SignatureSize)
    {
      byte[] N = SBUtils.__Global.CloneArray(PublicModulus, PublicModulusStart, PublicModulusSize);
      byte[] E = SBUtils.__Global.CloneArray(PublicExponent, PublicExponentStart, PublicExponentSize);
      SBMath.TLInt Mod;
      SBMath.__Global.LCreate(out Mod);
      SBUtils.__Global.PointerToLInt(ref Mod, N, N.Length);
      int EMBits = SBMath.__Global.LBitCount(Mod) - 1;
      SBMath.__Global.LDestroy(ref Mod);
      int EMLen = (EMBits + 7) >> 3;
      int HLen = HashValueSize;
      if ((EMBits <= 0) || (SignatureSize > N.Length) || (EMLen < HLen + SaltSize + 2))
        return false;
      byte[] Block = RSAExponentiate(Signature, SignatureStart, SignatureSize, N, E, null);
      if ((Block.Length > EMLen) && (Block[0] != 0))
        return false;
      byte[] EM = SBUtils.__Global.CloneArray(Block, Block.Length - EMLen, EMLen);
      if (EM[EMLen - 1] != 0xBC)
        return false;
      byte[] DB = SBUtils.__Global.CloneArray(EM, 0, EMLen - HLen - 1);
      byte[] H = SBUtils.__Global.CloneArray(EM, EMLen - HLen - 1, HLen);
      if ((DB[0] & (byte) ~(0xFF >> (8 * EMLen - EMBits))) != 0)
        return false;
      byte[] DBMask = MGF1(H, 0, HLen, DB.Length, HashAlgorithm);
      for (int i = 0; i < DB.Length; i++)
        DB[i] ^= DBMask[i];
      DB[0] &= (byte) (0xFF >> (8 * EMLen - EMBits));
      for (int i = 0; i < DB.Length - SaltSize - 1; i++)
        if (DB[i] != 0)
          return false;
      if (DB[DB.Length - SaltSize - 1] != 1)
        return false;
      byte[] MPrime = new byte[8 + HLen + SaltSize];
      SBUtils.__Global.SBMove(HashValue, HashValueStart, MPrime, 8, HLen);
      SBUtils.__Global.SBMove(DB, DB.Length - SaltSize, MPrime, 8 + HLen, SaltSize);
      return SBUtils.__Global.CompareMem(HashOf(HashAlgorithm, MPrime, 0, MPrime.Length), 0, H, 0, HLen);
    }
  }
}
