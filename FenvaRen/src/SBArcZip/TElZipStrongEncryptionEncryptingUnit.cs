/*
 * Encrypts a data stream for a ZIP entry using a password-protected random file key. On the first
 * block, GenerateKeyData builds a random IV and key, and encrypts the random material under a
 * password-derived key. SendHeaders then writes a header carrying the IV, the algorithm settings
 * and that encrypted material, followed by one encrypted check block. Later blocks pass through
 * the shared FFileCrypto cipher, and FinalizeProcessing flushes its padded tail and frees it.
 * InitializeProcessing clears the cipher and the headers-sent flag, so each run gets fresh key
 * data.
 */
using System;
using System.Runtime.InteropServices;

namespace SBArcZip
{
  [ComVisible(true)]
  public class TElZipStrongEncryptionEncryptingUnit : TElZipStrongEncryptionBaseUnit
  {
    protected uint FEncryptionAlgorithm;
    protected uint FEncryptionKeySize;
    protected byte[] FRandomData;
    protected byte[] FIV;
    protected bool FUseTripleDES;
    protected SBSymmetricCrypto.TElSymmetricCrypto FFileCrypto;
    protected SBSymmetricCrypto.TElSymmetricKeyMaterial FFileKey;
    protected bool FHeadersSent;
    /// <summary>
    /// Builds the per-entry key material that SendHeaders and ProcessBlock rely on, and leaves
    /// FFileCrypto ready for encryption. The file key is derived from the IV followed by 128 random
    /// bytes. For a 16-byte IV, RawKey is 144 bytes.
    /// </summary>
    protected void GenerateKeyData()
    {
      byte[] X = null;
      byte[] RawKey = null;
      int BlockSize = SBZipUtils.__Global.ZipCipherIVSize((int)FEncryptionAlgorithm);

      SBUtils.__Global.SetLength(ref FIV, BlockSize);
      SBRandom.__Global.SBRndGenerate(FIV, 0, BlockSize);

      SBUtils.__Global.SetLength(ref X, 128);
      SBRandom.__Global.SBRndGenerate(X, 0, X == null ? 0 : X.Length);

      SBUtils.__Global.SetLength(ref RawKey, BlockSize + (X == null ? 0 : X.Length));
      SBUtils.__Global.SBMove(FIV, 0, RawKey, 0, BlockSize);
      SBUtils.__Global.SBMove(X, 0, RawKey, BlockSize, X == null ? 0 : X.Length);

      // k is the file data key. Only the password-encrypted form of X in FRandomData is written
      // out, never k or X directly.
      byte[] k = DeriveKey(RawKey, (int)FEncryptionKeySize);
      byte[] M = null, pkey = null;
      try
      {
        M = SBUtils.__Global.BytesOfString(FPassword);
        SBSymmetricCrypto.TElSymmetricCrypto C;
        // With FUseTripleDES, the password key is derived at 192 bits and used with a fixed cipher
        // id. Otherwise it uses the same algorithm and key size as the file data.
        if (FUseTripleDES)
        {
          pkey = DeriveKey(M, 192);
          C = ZipCipherInstance(0x6603u);
        }
        else 
        {
          pkey = DeriveKey(M, (int)FEncryptionKeySize);
          C = ZipCipherInstance(FEncryptionAlgorithm);
        }

        SBUtils.__Global.ReleaseArray(ref M, true);

        if (C == null)
          throw new SBZipUtils.EElZipError(124944, "Invalid encryption algorithm");

        SBSymmetricCrypto.TElSymmetricKeyMaterial KM = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
        KM.Key = pkey;
        // The password cipher's IV must match its own block size. FIV is copied into a zeroed
        // buffer: if the block is shorter than FIV, only its leading bytes are used, and if
        // longer, the rest stays zero.
        SBUtils.__Global.SetLength(ref RawKey, C.BlockSize);
        SBUtils.__Global.FillChar(RawKey, RawKey == null ? 0 : RawKey.Length, (byte)0, 0);

        int L = FIV == null ? 0 : FIV.Length;
        if (L > (RawKey == null ? 0 : RawKey.Length))
          L = RawKey == null ? 0 : RawKey.Length;

        SBUtils.__Global.SBMove(FIV, 0, RawKey, 0, L);
        KM.IV = RawKey;
        try
        {
          int i = 0;
          C.KeyMaterial = KM;
          C.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
          // The first Encrypt call only fills i. FRandomData is then sized to i and the call
          // repeated to write the encrypted X, whose padded length comes out as i.
          C.Encrypt(X, 0, X == null ? 0 : X.Length, ref FRandomData, 0, ref i);
          SBUtils.__Global.SetLength(ref FRandomData, i);
          C.Encrypt(X, 0, X == null ? 0 : X.Length, ref FRandomData, 0, ref i);
        }
        finally
        {
          // Freeing C and KM does not touch pkey, which the finally block below releases.
          object obj = C;
          SBUtils.__Global.FreeAndNil(ref obj);
          C = (SBSymmetricCrypto.TElSymmetricCrypto)obj;
          obj = KM;
          SBUtils.__Global.FreeAndNil(ref obj);
          KM = (SBSymmetricCrypto.TElSymmetricKeyMaterial)obj;
        }

        FFileCrypto = ZipCipherInstance(FEncryptionAlgorithm);
        if (FFileCrypto == null)
          throw new SBZipUtils.EElZipError(124944, "Invalid encryption algorithm");
        
        FFileKey = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
        FFileKey.Key = k;
        FFileKey.IV = FIV;
        FFileCrypto.KeyMaterial = FFileKey;
        FFileCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
        FFileCrypto.InitializeEncryption();
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref pkey);
        SBUtils.__Global.ReleaseArray(ref X);
        SBUtils.__Global.ReleaseArray(ref k);
        SBUtils.__Global.ReleaseArray(ref RawKey);
      }
    }

    /// <summary>
    /// Emits the unencrypted header and then one encrypted 16-byte check block, using the FIV,
    /// FRandomData and FFileCrypto left by GenerateKeyData. It must run after that method and
    /// before any file data is encrypted.
    /// </summary>
    protected void SendHeaders()
    {
      byte[] Header = null;
      byte[] XHeader = null;
      int I = 0;
      SBUtils.__Global.SetLength(ref Header, 2);
      SBZipUtils.__Global.UINT16ToBuffer(ref Header, I, FIV == null ? 0 : (uint)FIV.Length);
      I = I + 2;
      if (FIV != null && FIV.Length > 0)
      {
        SBUtils.__Global.SetLength(ref Header, I + FIV.Length);
        SBUtils.__Global.SBMove(FIV, 0, Header, I, FIV.Length);
        I = I + FIV.Length;
      }

      // Reserves 14 bytes: a 4-byte size field filled in at the end, then five 2-byte fields (the
      // constant 3, algorithm, key size, flags, random-data length).
      SBUtils.__Global.SetLength(ref Header, I + 14);
      I = I + 4; 
      SBZipUtils.__Global.UINT16ToBuffer(ref Header, I, 3);
      I = I + 2; 
      SBZipUtils.__Global.UINT16ToBuffer(ref Header, I, FEncryptionAlgorithm);
      I = I + 2; 
      SBZipUtils.__Global.UINT16ToBuffer(ref Header, I, FEncryptionKeySize);
      I = I + 2; 
      uint Flags = 1;
      if (FUseTripleDES)
        Flags = Flags | 0x4000u;

      SBZipUtils.__Global.UINT16ToBuffer(ref Header, I, Flags);
      I = I + 2; 
      SBZipUtils.__Global.UINT16ToBuffer(ref Header, I, FRandomData == null ? 0 : (uint)FRandomData.Length);
      I = I + 2; 
      SBUtils.__Global.SetLength(ref Header, I + (FRandomData == null ? 0 : FRandomData.Length));
      SBUtils.__Global.SBMove(FRandomData, 0, Header, I, FRandomData == null ? 0 : FRandomData.Length);
      I = I + (FRandomData == null ? 0 : FRandomData.Length);
      SBUtils.__Global.SetLength(ref Header, I + 4);
      SBZipUtils.__Global.UINT32ToBuffer(ref Header, I, 0);
      I = I + 4; 
      int RSize = 16;
      SBUtils.__Global.SetLength(ref Header, I + 2);
      SBZipUtils.__Global.UINT16ToBuffer(ref Header, I, (uint)RSize);
      I = I + 2;
      // Backfills the size field right after the IV. It counts every byte after that field,
      // including the encrypted check block. Example: 16-byte IV and 144 bytes of random data give
      // I = 38 + 144 = 182, so the size is 182 - 6 - 16 + 16 = 176.
      SBZipUtils.__Global.UINT32ToBuffer(ref Header, 2 + (FIV == null ? 0 : FIV.Length), (uint)(((I - 6) - (FIV == null ? 0 : FIV.Length)) + RSize));

      DoOutputData(Header, 0, I);

      SBUtils.__Global.SetLength(ref XHeader, RSize);
      // Twelve random bytes followed by their CRC-32 in the last 4 bytes.
      SBRandom.__Global.SBRndGenerate(XHeader, 0, RSize - 4);
      uint CRC = SBCRC.__Global.CRC32(XHeader, 0, RSize - 4, uint.MaxValue) ^ uint.MaxValue;
      SBZipUtils.__Global.UINT32ToBuffer(ref XHeader, RSize - 4, CRC);
      int OutL = 0;
      // The check block goes through the same cipher stream as the file data, so it must be
      // encrypted before any ProcessBlock data.
      FFileCrypto.EncryptUpdate(XHeader, 0, RSize, ref Header, 0, ref OutL);
      if (OutL > 0)
      {
        SBUtils.__Global.SetLength(ref Header, OutL);
        FFileCrypto.EncryptUpdate(XHeader, 0, RSize, ref Header, 0, ref OutL);
        DoOutputData(Header, 0, OutL);
      }

      SBUtils.__Global.ReleaseArrays(ref Header, ref XHeader);
    }


    public TElZipStrongEncryptionEncryptingUnit()
    {
      FEncryptionAlgorithm = 0x660Eu;
      FEncryptionKeySize = 128;
      FUseTripleDES = true;
      FHeadersSent = false;
      FFileCrypto = null;
      FFileKey = null;
    }

    /// <summary>
    /// An unfinished run is finalized first so its padded tail is still output. FRandomData and FIV
    /// are released with the same flag that GenerateKeyData passes for the password bytes.
    /// </summary>
    public override void Destroy()
    {
      if (FProcessingInProgress)
        FinalizeProcessing();
      
      if (FFileCrypto != null)
      {
        object cryptoObj = FFileCrypto;
        SBUtils.__Global.FreeAndNil(ref cryptoObj);
        FFileCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)cryptoObj;
      }

      if (FFileKey != null)
      {
        object keyObj = FFileKey;
        SBUtils.__Global.FreeAndNil(ref keyObj);
        FFileKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)keyObj;
      }

      SBUtils.__Global.ReleaseArray(ref FRandomData, true);
      SBUtils.__Global.ReleaseArray(ref FIV, true);
 
      base.Destroy();
    }

    /// <summary>
    /// Dropping the old cipher and resetting FHeadersSent makes the next ProcessBlock generate a
    /// new IV and key and resend headers.
    /// </summary>
    public override void InitializeProcessing()
    {
      base.InitializeProcessing();
      FHeadersSent = false;
      if (FFileCrypto != null)
      {
        object cryptoObj = FFileCrypto;
        SBUtils.__Global.FreeAndNil(ref cryptoObj);
        FFileCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)cryptoObj;
      }

      if (FFileKey != null)
      {
        object keyObj = FFileKey;
        SBUtils.__Global.FreeAndNil(ref keyObj);
        FFileKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)keyObj;
      }
    }

    /// <summary>
    /// Key generation is deferred to the first call, so the algorithm, key size, password and
    /// FUseTripleDES settings must be in place before it. Size is passed by reference but never
    /// changed here.
    /// </summary>
    public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
    {
      byte[] OutB = null;
      if (!FHeadersSent)
      {
        GenerateKeyData();
        SendHeaders();
        FHeadersSent = true;
      }

      if(Size > 0)
      {
        int OutSize = 0;
        // The first EncryptUpdate only fills OutSize, and the output buffer is sized to it before
        // the repeated call writes the ciphertext. Input held back by the cipher produces no
        // output until a later call or finalization.
        FFileCrypto.EncryptUpdate(Buffer, Index, Size, ref OutB, 0, ref OutSize);
        if(OutSize > 0)
        {
          SBUtils.__Global.SetLength(ref OutB, OutSize);
          FFileCrypto.EncryptUpdate(Buffer, Index, Size, ref OutB, 0, ref OutSize);
          DoOutputData(OutB, 0, OutSize);
          SBUtils.__Global.ReleaseArray(ref OutB);
        }
      }
    }

    /// <summary>
    /// An entry with no data still gets headers and the encrypted check block, via an empty
    /// ProcessBlock call.
    /// </summary>
    public override void FinalizeProcessing()
    {
      byte[] B = null;
      int OutS;

      if(!FHeadersSent)
      {
        OutS = 0;
        SBUtils.__Global.SetLength(ref B, 0);
        ProcessBlock(B, 0, ref OutS);
      }

      if (FFileCrypto != null)
      {
        OutS = 0;
        // Flushes the cipher's final padded block, then frees the cipher and key so a later
        // Destroy or InitializeProcessing finds nothing to free.
        FFileCrypto.FinalizeEncryption(ref B, 0, ref OutS);
        if(OutS > 0)
        {
          SBUtils.__Global.SetLength(ref B, OutS);
          FFileCrypto.FinalizeEncryption(ref B, 0, ref OutS);
          DoOutputData(B, 0, OutS);
          SBUtils.__Global.ReleaseArray(ref B);          
        }

        object cryptoObj = FFileCrypto;
        SBUtils.__Global.FreeAndNil(ref cryptoObj);
        FFileCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)cryptoObj;
        object keyObj = FFileKey;
        SBUtils.__Global.FreeAndNil(ref keyObj);
        FFileKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)keyObj;
      }

      base.FinalizeProcessing();
    }

    /// <summary>
    /// Changes take effect only at the next key generation, that is, the first block after
    /// InitializeProcessing.
    /// </summary>
    public uint EncryptionAlgorithm
    {
      get { return FEncryptionAlgorithm; }
      set { FEncryptionAlgorithm = value; }
    }

    public uint EncryptionKeySize
    {
      get { return FEncryptionKeySize; }
      set { FEncryptionKeySize = value; }
    }

    /// <summary>
    /// The password is converted to bytes and key-derived inside GenerateKeyData, and is not
    /// written to the output.
    /// </summary>
    public string Password
    {
      get { return FPassword; }
      set { FPassword = value; }
    }

    /// <summary>
    /// On by default. Sets the 0x4000 bit in the header flags and switches the password cipher to
    /// the fixed 192-bit setup.
    /// </summary>
    public bool UseTripleDES
    {
      get { return FUseTripleDES; }
      set { FUseTripleDES = value; }
    }
  }
}
