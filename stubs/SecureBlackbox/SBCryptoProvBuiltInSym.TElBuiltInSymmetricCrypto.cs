// Replacement for the lost half of TElBuiltInSymmetricCrypto (SBCryptoProvBuiltInSym): the block
// word conversions, the ECB, CBC and CFB8 mode routines for 8- and 16-byte blocks, CCM encryption,
// GCM/CCM set-up and GHASH, and the finalisation steps (padding, AEAD tags). The cipher itself is
// the subclass's EncryptBlock8/16 and DecryptBlock8/16; the other half of the class (the update
// loops, CTR, GCM and CCM decryption) is in TElBuiltInSymmetricCrypto.cs.
using System;
using SBCryptoProv;

namespace SBCryptoProvBuiltInSym
{
  public partial class TElBuiltInSymmetricCrypto
  {
    /// <summary>
    /// Reads the block as little-endian words, the inverse of UIntsToBlock8.
    /// </summary>
    protected void BlockToUInts8(byte[] Buf, ref uint B0, ref uint B1)
    {
      B0 = (uint) (Buf[0] | (Buf[1] << 8) | (Buf[2] << 16) | (Buf[3] << 24));
      B1 = (uint) (Buf[4] | (Buf[5] << 8) | (Buf[6] << 16) | (Buf[7] << 24));
    }

    protected void BlockToUints16(byte[] Buf, ref uint B0, ref uint B1, ref uint B2, ref uint B3)
    {
      B0 = (uint) (Buf[0] | (Buf[1] << 8) | (Buf[2] << 16) | (Buf[3] << 24));
      B1 = (uint) (Buf[4] | (Buf[5] << 8) | (Buf[6] << 16) | (Buf[7] << 24));
      B2 = (uint) (Buf[8] | (Buf[9] << 8) | (Buf[10] << 16) | (Buf[11] << 24));
      B3 = (uint) (Buf[12] | (Buf[13] << 8) | (Buf[14] << 16) | (Buf[15] << 24));
    }

    /// <summary>
    /// ECB and CBC over whole blocks of either size. CBC chains through FVector, which holds the
    /// last ciphertext block between calls.
    /// </summary>
    private void ProcessBlocks(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size, bool Encrypt, bool Chained)
    {
      byte[] Block = new byte[this.FBlockSize];
      byte[] Next = new byte[this.FBlockSize];
      if (Chained && (this.FVector == null ? 0 : this.FVector.Length) != this.FBlockSize)
        throw new EElSymmetricCryptoError(88070, "Invalid key material");
      for (int Done = 0; Done + this.FBlockSize <= Size; Done += this.FBlockSize)
      {
        SBUtils.__Global.SBMove(Buffer, InIndex + Done, Block, 0, this.FBlockSize);
        if (Encrypt)
        {
          if (Chained)
            for (int i = 0; i < this.FBlockSize; i++)
              Block[i] ^= this.FVector[i];
          this.EncryptBlockArr(Block, ref Block);
          if (Chained)
            SBUtils.__Global.SBMove(Block, 0, this.FVector, 0, this.FBlockSize);
        }
        else
        {
          SBUtils.__Global.SBMove(Block, 0, Next, 0, this.FBlockSize);
          this.DecryptBlockArr(Block, ref Block);
          if (Chained)
          {
            for (int i = 0; i < this.FBlockSize; i++)
              Block[i] ^= this.FVector[i];
            SBUtils.__Global.SBMove(Next, 0, this.FVector, 0, this.FBlockSize);
          }
        }
        SBUtils.__Global.SBMove(Block, 0, OutBuffer, OutIndex + Done, this.FBlockSize);
      }
    }

    protected virtual void InternalEncryptECB8(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      this.ProcessBlocks(Buffer, InIndex, ref OutBuffer, OutIndex, Size, true, false);
    }

    protected virtual void InternalEncryptECB16(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      this.ProcessBlocks(Buffer, InIndex, ref OutBuffer, OutIndex, Size, true, false);
    }

    protected virtual void InternalDecryptECB8(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      this.ProcessBlocks(Buffer, InIndex, ref OutBuffer, OutIndex, Size, false, false);
    }

    protected virtual void InternalDecryptECB16(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      this.ProcessBlocks(Buffer, InIndex, ref OutBuffer, OutIndex, Size, false, false);
    }

    protected virtual void InternalEncryptCBC8(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      this.ProcessBlocks(Buffer, InIndex, ref OutBuffer, OutIndex, Size, true, true);
    }

    protected virtual void InternalEncryptCBC16(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      this.ProcessBlocks(Buffer, InIndex, ref OutBuffer, OutIndex, Size, true, true);
    }

    protected virtual void InternalDecryptCBC8(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      this.ProcessBlocks(Buffer, InIndex, ref OutBuffer, OutIndex, Size, false, true);
    }

    protected virtual void InternalDecryptCBC16(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      this.ProcessBlocks(Buffer, InIndex, ref OutBuffer, OutIndex, Size, false, true);
    }

    /// <summary>
    /// CFB with full-block feedback, as the mode's callers use it (PEM's DES-EDE3-CFB, OpenPGP,
    /// GOST key meshing every 128 blocks): each byte is XORed with the keystream block E(FVector)
    /// kept in FTail, and its ciphertext byte takes that position in FVector. FBytesLeft counts the
    /// unused keystream bytes, so calls of any size continue where the previous one stopped.
    /// </summary>
    private void ProcessCFB8(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size, bool Encrypt)
    {
      if ((this.FVector == null ? 0 : this.FVector.Length) != this.FBlockSize)
        throw new EElSymmetricCryptoError(88070, "Invalid key material");
      for (int i = 0; i < Size; i++)
      {
        if (this.FBytesLeft == this.FBlockSize)
        {
          SBUtils.__Global.SetLength(ref this.FTail, this.FBlockSize);
          this.EncryptBlockArr(this.FVector, ref this.FTail);
        }
        int Pos = this.FBlockSize - this.FBytesLeft;
        byte C = Encrypt ? (byte) (Buffer[InIndex + i] ^ this.FTail[Pos]) : Buffer[InIndex + i];
        OutBuffer[OutIndex + i] = (byte) (Buffer[InIndex + i] ^ this.FTail[Pos]);
        this.FVector[Pos] = C;
        this.FBytesLeft = this.FBytesLeft == 1 ? this.FBlockSize : this.FBytesLeft - 1;
      }
    }

    protected virtual void InternalEncryptCFB88(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      this.ProcessCFB8(Buffer, InIndex, ref OutBuffer, OutIndex, Size, true);
    }

    protected virtual void InternalEncryptCFB816(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      this.ProcessCFB8(Buffer, InIndex, ref OutBuffer, OutIndex, Size, true);
    }

    protected virtual void InternalDecryptCFB88(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      this.ProcessCFB8(Buffer, InIndex, ref OutBuffer, OutIndex, Size, false);
    }

    protected virtual void InternalDecryptCFB816(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      this.ProcessCFB8(Buffer, InIndex, ref OutBuffer, OutIndex, Size, false);
    }

    /// <summary>
    /// CCM encryption over whole 16-byte blocks: the plaintext is chained into the CBC-MAC in
    /// FAEADY, then XORed with E(FVector), whose 24-bit counter is advanced. Associated data only
    /// updates the MAC.
    /// </summary>
    protected virtual void InternalEncryptCCM(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      byte[] Block = new byte[this.FBlockSize];
      for (int Done = 0; Done + this.FBlockSize <= Size; Done += this.FBlockSize)
      {
        for (int i = 0; i < this.FBlockSize; i++)
          Block[i] = (byte) (this.FAEADY[i] ^ Buffer[InIndex + Done + i]);
        this.EncryptBlockArr(Block, ref this.FAEADY);
        if (!this.FAssociatedData)
        {
          this.EncryptBlockArr(this.FVector, ref Block);
          for (int i = 0; i < this.FBlockSize; i++)
            OutBuffer[OutIndex + Done + i] = (byte) (Block[i] ^ Buffer[InIndex + Done + i]);
          __Global.CCMInc24(ref this.FVector, ref this.FVector);
        }
      }
    }

    /// <summary>
    /// H = E(0), the pre-counter block J0 from the nonce (the IV when no nonce is set): a 12-byte
    /// nonce gets counter 1 appended, any other length is GHASHed. Data starts at counter 2. The
    /// associated-data phase begins.
    /// </summary>
    protected void InitializeGCM()
    {
      byte[] IVBytes = (this.FNonce == null ? 0 : this.FNonce.Length) > 0 ? this.FNonce : this.FVector;
      int IVLen = IVBytes == null ? 0 : IVBytes.Length;
      this.FGCMH = new byte[16];
      this.EncryptBlockArr(new byte[16], ref this.FGCMH);
      this.FGCMCtx.H0 = GetUInt64BE(this.FGCMH, 0);
      this.FGCMCtx.H1 = GetUInt64BE(this.FGCMH, 8);
      this.FGCMCtx.Y0 = 0;
      this.FGCMCtx.Y1 = 0;
      this.FAEADCtr0 = new byte[16];
      if (IVLen == 12)
      {
        SBUtils.__Global.SBMove(IVBytes, 0, this.FAEADCtr0, 0, 12);
        this.FAEADCtr0[15] = 1;
      }
      else
      {
        byte[] Block = new byte[16];
        for (int Done = 0; Done < IVLen; Done += 16)
        {
          Array.Clear(Block, 0, 16);
          SBUtils.__Global.SBMove(IVBytes, Done, Block, 0, Math.Min(16, IVLen - Done));
          this.GHASHUpdate(Block);
        }
        Array.Clear(Block, 0, 16);
        PutUInt64BE((ulong) IVLen * 8, Block, 8);
        this.GHASHUpdate(Block);
        PutUInt64BE(this.FGCMCtx.Y0, this.FAEADCtr0, 0);
        PutUInt64BE(this.FGCMCtx.Y1, this.FAEADCtr0, 8);
        this.FGCMCtx.Y0 = 0;
        this.FGCMCtx.Y1 = 0;
      }
      this.BlockToUints16(this.FAEADCtr0, ref this.FGCMCtx.IV0, ref this.FGCMCtx.IV1, ref this.FGCMCtx.IV2, ref this.FGCMCtx.IV3);
      this.FGCMCtx.IV3 = SBUtils.__Global.SwapUInt32(SBUtils.__Global.SwapUInt32(this.FGCMCtx.IV3) + 1U);
      this.FGCMCtx.ASize = 0;
      this.FGCMCtx.PSize = 0;
      this.FAssociatedData = true;
    }

    /// <summary>
    /// Y = (Y xor Block) * H in GF(2^128), bit by bit with the GCM reduction polynomial.
    /// </summary>
    protected void GHASHUpdate(byte[] Block)
    {
      ulong X0 = this.FGCMCtx.Y0 ^ GetUInt64BE(Block, 0);
      ulong X1 = this.FGCMCtx.Y1 ^ GetUInt64BE(Block, 8);
      ulong V0 = this.FGCMCtx.H0, V1 = this.FGCMCtx.H1, Z0 = 0, Z1 = 0;
      for (int i = 0; i < 128; i++)
      {
        ulong Bit = i < 64 ? (X0 >> (63 - i)) & 1 : (X1 >> (127 - i)) & 1;
        if (Bit != 0)
        {
          Z0 ^= V0;
          Z1 ^= V1;
        }
        bool Lsb = (V1 & 1) != 0;
        V1 = (V1 >> 1) | (V0 << 63);
        V0 >>= 1;
        if (Lsb)
          V0 ^= 0xE100000000000000UL;
      }
      this.FGCMCtx.Y0 = Z0;
      this.FGCMCtx.Y1 = Z1;
    }

    private static ulong GetUInt64BE(byte[] Buf, int Index)
    {
      ulong Result = 0;
      for (int i = 0; i < 8; i++)
        Result = (Result << 8) | Buf[Index + i];
      return Result;
    }

    private static void PutUInt64BE(ulong Value, byte[] Buf, int Index)
    {
      for (int i = 7; i >= 0; i--)
      {
        Buf[Index + i] = (byte) Value;
        Value >>= 8;
      }
    }

    /// <summary>
    /// CCM (NIST SP 800-38C) with the nonce of 7 to 13 bytes and the tag size set beforehand. The
    /// CBC-MAC starts with B0 (flags, nonce, payload length); the encoded associated-data length is
    /// put in front of the associated data through FTail. A decryption's PayloadSize includes the
    /// tag. FAEADCtr0 keeps A0 for the tag, FVector starts at A1.
    /// </summary>
    protected void InitializeCCM()
    {
      byte[] N = (this.FNonce == null ? 0 : this.FNonce.Length) > 0 ? this.FNonce : this.FVector;
      int NLen = N == null ? 0 : N.Length;
      if ((NLen < 7) || (NLen > 13) || (this.FBlockSize != 16))
        throw new EElSymmetricCryptoError(88070, "Invalid key material");
      int Q = 15 - NLen;
      long PLen = this.FPayloadSize;
      if (this.FOperation == TSBBuiltInSymmetricCryptoOperation.coDecryption)
        PLen -= this.FTagSize;
      byte[] B0 = new byte[16];
      B0[0] = (byte) ((this.FAssociatedDataSize > 0 ? 0x40 : 0) | (((this.FTagSize - 2) / 2) << 3) | (Q - 1));
      SBUtils.__Global.SBMove(N, 0, B0, 1, NLen);
      for (int i = 15; i > NLen; i--)
      {
        B0[i] = (byte) PLen;
        PLen >>= 8;
      }
      this.FAEADY = new byte[16];
      this.EncryptBlockArr(B0, ref this.FAEADY);
      this.FAEADCtr0 = new byte[16];
      this.FAEADCtr0[0] = (byte) (Q - 1);
      SBUtils.__Global.SBMove(N, 0, this.FAEADCtr0, 1, NLen);
      this.FVector = SBUtils.__Global.CloneArray(this.FAEADCtr0);
      __Global.CCMInc24(ref this.FVector, ref this.FVector);
      if (this.FAssociatedDataSize <= 0)
        this.FTail = SBUtils.__Global.EmptyArray();
      else if (this.FAssociatedDataSize < 0xFF00)
        this.FTail = new byte[] { (byte) (this.FAssociatedDataSize >> 8), (byte) this.FAssociatedDataSize };
      else
        this.FTail = new byte[] { 0xFF, 0xFE, (byte) (this.FAssociatedDataSize >> 24), (byte) (this.FAssociatedDataSize >> 16), (byte) (this.FAssociatedDataSize >> 8), (byte) this.FAssociatedDataSize };
      this.FAEADASize = 0;
      this.FAEADPSize = 0;
      this.FAssociatedData = true;
    }

    /// <summary>
    /// The GCM or CCM tag of everything processed so far, FTagSize bytes long.
    /// </summary>
    private byte[] ComputeAEADTag()
    {
      byte[] Tag = new byte[16];
      byte[] Mask = new byte[16];
      this.EncryptBlockArr(this.FAEADCtr0, ref Mask);
      if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmGCM)
      {
        byte[] Lengths = new byte[16];
        PutUInt64BE(this.FGCMCtx.ASize * 8, Lengths, 0);
        PutUInt64BE(this.FGCMCtx.PSize * 8, Lengths, 8);
        this.GHASHUpdate(Lengths);
        PutUInt64BE(this.FGCMCtx.Y0, Tag, 0);
        PutUInt64BE(this.FGCMCtx.Y1, Tag, 8);
      }
      else
        SBUtils.__Global.SBMove(this.FAEADY, 0, Tag, 0, 16);
      for (int i = 0; i < 16; i++)
        Tag[i] ^= Mask[i];
      return SBUtils.__Global.CloneArray(Tag, 0, Math.Min(this.FTagSize, 16));
    }

    /// <summary>
    /// Processes the last partial AEAD block of Size bytes from Data: a leftover of associated
    /// data only goes into the tag; payload is en- or decrypted with the next counter block and
    /// authenticated (GCM over the ciphertext, CCM over the plaintext).
    /// </summary>
    private void AEADLastBlock(byte[] Data, int Size, byte[] OutBuffer, int OutIndex, bool Encrypt)
    {
      if (Size == 0)
        return;
      byte[] Block = new byte[16];
      byte[] Key = new byte[16];
      if (this.FAssociatedData)
      {
        SBUtils.__Global.SBMove(Data, 0, Block, 0, Size);
        if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmGCM)
          this.GHASHUpdate(Block);
        else
        {
          for (int i = 0; i < 16; i++)
            Block[i] ^= this.FAEADY[i];
          this.EncryptBlockArr(Block, ref this.FAEADY);
        }
        return;
      }
      if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmGCM)
      {
        this.UIntsToBlock16(this.FGCMCtx.IV0, this.FGCMCtx.IV1, this.FGCMCtx.IV2, this.FGCMCtx.IV3, Block);
        this.EncryptBlockArr(Block, ref Key);
        Array.Clear(Block, 0, 16);
        for (int i = 0; i < Size; i++)
        {
          OutBuffer[OutIndex + i] = (byte) (Data[i] ^ Key[i]);
          Block[i] = Encrypt ? OutBuffer[OutIndex + i] : Data[i];
        }
        this.GHASHUpdate(Block);
      }
      else
      {
        this.EncryptBlockArr(this.FVector, ref Key);
        for (int i = 0; i < Size; i++)
        {
          OutBuffer[OutIndex + i] = (byte) (Data[i] ^ Key[i]);
          Block[i] = Encrypt ? Data[i] : OutBuffer[OutIndex + i];
        }
        for (int i = 0; i < 16; i++)
          Block[i] ^= this.FAEADY[i];
        this.EncryptBlockArr(Block, ref this.FAEADY);
      }
    }

    /// <summary>
    /// Writes what is still held: the padded last block for ECB and CBC (nothing without padding,
    /// where a partial block is an error), the last partial block and the tag for GCM and CCM. A
    /// null OutBuffer only reports the size needed.
    /// </summary>
    public virtual void FinalizeEncryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
    {
      int TailLen = this.FTail == null ? 0 : this.FTail.Length;
      int Needed;
      bool AEAD = (this.FMode == TSBBuiltInSymmetricCryptoMode.cmGCM) || (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCCM);
      if (this.IsStreamCipher || (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCTR) || (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8))
        Needed = 0;
      else if (AEAD)
        Needed = (this.FAssociatedData ? 0 : TailLen) + this.FTagSize;
      else if (this.FPadding == TSBBuiltInSymmetricCipherPadding.cpNone)
      {
        if (TailLen > 0)
          throw new EElSymmetricCryptoError(88076, "Invalid symmetric cipher padding");
        Needed = 0;
      }
      else
        Needed = this.FBlockSize;
      if (OutBuffer == null)
      {
        OutSize = Needed;
        return;
      }
      if (OutSize < Needed)
        throw new EElSymmetricCryptoError(88080, "Buffer too small");
      if (AEAD)
      {
        bool Payload = !this.FAssociatedData;
        this.AEADLastBlock(this.FTail, TailLen, OutBuffer, OutIndex, true);
        byte[] Tag = this.ComputeAEADTag();
        int Written = Payload ? TailLen : 0;
        SBUtils.__Global.SBMove(Tag, 0, OutBuffer, OutIndex + Written, Tag.Length);
        Needed = Written + Tag.Length;
      }
      else if (Needed > 0)
      {
        byte[] Last = this.AddPadding(this.FTail, 0, TailLen);
        this.FInternalEncryptFunction(Last, 0, ref OutBuffer, OutIndex, this.FBlockSize);
      }
      SBUtils.__Global.SetLength(ref this.FTail, 0);
      OutSize = Needed;
    }

    /// <summary>
    /// ECB/CBC: removes the padding from the block held back in FPadBytes. GCM/CCM: FTail holds
    /// the ciphertext followed by the tag; it is decrypted and the tag compared, a mismatch
    /// raising 88074.
    /// </summary>
    public virtual void FinalizeDecryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
    {
      int TailLen = this.FTail == null ? 0 : this.FTail.Length;
      bool AEAD = (this.FMode == TSBBuiltInSymmetricCryptoMode.cmGCM) || (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCCM);
      if (this.IsStreamCipher || (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCTR) || (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8))
      {
        OutSize = 0;
        return;
      }
      if (AEAD)
      {
        int DataLen = TailLen - this.FTagSize;
        if (DataLen < 0)
          throw new EElSymmetricCryptoError(88074, "Decryption failed");
        if (OutBuffer == null)
        {
          OutSize = DataLen;
          return;
        }
        if (OutSize < DataLen)
          throw new EElSymmetricCryptoError(88080, "Buffer too small");
        if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmGCM)
          this.FGCMCtx.PSize -= (ulong) this.FTagSize;
        int Whole = DataLen - DataLen % this.FBlockSize;
        if (Whole > 0)
          this.FInternalDecryptFunction(this.FTail, 0, ref OutBuffer, OutIndex, Whole);
        byte[] Last = SBUtils.__Global.CloneArray(this.FTail, Whole, DataLen - Whole);
        this.AEADLastBlock(Last, DataLen - Whole, OutBuffer, OutIndex + Whole, false);
        byte[] Tag = this.ComputeAEADTag();
        if (!SBUtils.__Global.CompareMem(Tag, 0, this.FTail, DataLen, Tag.Length))
          throw new EElSymmetricCryptoError(88074, "Decryption failed");
        SBUtils.__Global.SetLength(ref this.FTail, 0);
        OutSize = DataLen;
        return;
      }
      if (TailLen > 0)
        throw new EElSymmetricCryptoError(88100, "Invalid input block size");
      int Held = this.FPadBytes == null ? 0 : this.FPadBytes.Length;
      if (OutBuffer == null)
      {
        OutSize = Held;
        return;
      }
      int Len = Held;
      if ((Held > 0) && (this.FPadding != TSBBuiltInSymmetricCipherPadding.cpNone))
      {
        int PadLen = this.FPadBytes[Held - 1];
        if ((PadLen < 1) || (PadLen > Held))
          throw new EElSymmetricCryptoError(88067, "Decryption failed");
        Len = Held - PadLen;
      }
      if (OutSize < Len)
        throw new EElSymmetricCryptoError(88080, "Buffer too small");
      if (Len > 0)
        SBUtils.__Global.SBMove(this.FPadBytes, 0, OutBuffer, OutIndex, Len);
      SBUtils.__Global.SetLength(ref this.FPadBytes, 0);
      OutSize = Len;
    }
  }
}
