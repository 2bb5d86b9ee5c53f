/*
 * Implements a symmetric cipher engine in which the actual block or stream transform comes from
 * overridable methods, while this code supplies key and IV checks, dispatch across ECB, CBC, CTR,
 * CFB8, GCM and CCM, padding, and buffering of partial blocks. A caller assigns KeyMaterial, then
 * InitializeEncryption or InitializeDecryption copies the IV into FVector, expands the key and
 * picks a handler delegate for the mode and block size. EncryptUpdate and DecryptUpdate push data
 * through that delegate, carrying partial blocks in FTail (and, in padded decryption, the latest
 * decrypted block in FPadBytes) between calls, and a finishing call emits what remains. The
 * one-shot Encrypt and Decrypt overloads run that whole sequence over arrays or streams and report
 * progress through OnProgress, which can cancel. A nested MetaClass singleton answers class-level
 * questions such as whether the cipher is a stream cipher.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using SBUtils;
using SBEncoding;
using SBStrUtils;
using SBSymmetricCrypto;
using SBCryptoProv;
using SBTwofish;
using SBBlowfish;
using SBAES;
using SBCustomCrypto;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvBuiltInSym
{
  [ComVisible(true)]
  public partial class TElBuiltInSymmetricCrypto : TSBDisposableBase
  {
    /// <summary>
    /// Source of the key bytes and the IV; the IV bytes are copied into FVector on each
    /// initialization, so counter and chaining updates work on FVector and not on the material's
    /// own IV array.
    /// </summary>
    protected internal TElCustomCryptoKey FKeyMaterial;
    /// <summary>
    /// For block ciphers the constructor turns cmDefault into cmCBC, so cmDefault stays only on
    /// stream ciphers unless a derived class sets it.
    /// </summary>
    protected internal TSBBuiltInSymmetricCryptoMode FMode;
    /// <summary>
    /// True while the caller is feeding associated (authenticated-only) data in GCM or CCM;
    /// EncryptUpdate then reports no output for the data it consumes.
    /// </summary>
    protected internal bool FAssociatedData;
    protected internal byte[] FNonce;
    /// <summary>
    /// Holds the GCM counter words IV0..IV3 and the running ASize and PSize byte counts that the
    /// Update methods add to.
    /// </summary>
    protected internal TSBGCMContext FGCMCtx;
    protected internal byte[] FGCMH;
    /// <summary>
    /// Running CCM authentication value: each block is XORed into it and the result is encrypted
    /// back into it, chaining one block into the next.
    /// </summary>
    protected internal byte[] FAEADY;
    protected internal byte[] FAEADCtr0;
    /// <summary>
    /// CCM byte counts for associated data and payload, accumulated by EncryptUpdate and
    /// DecryptUpdate only on calls that do real work, not on size queries.
    /// </summary>
    protected internal long FAEADASize;
    protected internal long FAEADPSize;
    protected internal long FAssociatedDataSize;
    protected internal long FPayloadSize;
    /// <summary>
    /// Starts equal to FBlockSize at construction, which is 1 for stream ciphers and 0 for block
    /// ciphers at that moment.
    /// </summary>
    protected internal int FTagSize;
    /// <summary>
    /// coNone until an Initialize method runs; SetAssociatedData reads it to decide whether
    /// buffered associated data goes through the encrypt or the decrypt handler.
    /// </summary>
    protected internal TSBBuiltInSymmetricCryptoOperation FOperation;
    /// <summary>
    /// Selects how counters advance in CTR: false treats the block as one big-endian number over
    /// its bytes, true increments the first 32-bit word and carries into the next words.
    /// </summary>
    protected internal bool FCTRLittleEndian;
    /// <summary>
    /// Handler chosen by InternalEncryptInit for the current mode and block size; EncryptUpdate and
    /// SetAssociatedData call it only with whole blocks, except CTR and CFB8 which take any length.
    /// </summary>
    protected internal TSBSymmetricCryptoProcessingFunction FInternalEncryptFunction;
    protected internal TSBSymmetricCryptoProcessingFunction FInternalDecryptFunction;
    /// <summary>
    /// Zero means no key length has been fixed yet; once positive, SetKeyMaterial rejects keys of
    /// any other length.
    /// </summary>
    protected internal int FKeySize;
    /// <summary>
    /// Zero for block ciphers until key material with an IV sets it; 1 for stream ciphers. Every
    /// block-size division in the Update methods depends on it being set before data arrives.
    /// </summary>
    protected internal int FBlockSize;
    protected internal TSBBuiltInSymmetricCipherPadding FPadding;
    /// <summary>
    /// Working IV or counter block, sized to the IV; CTR writes the advanced counter back here
    /// after every call so the next call continues the keystream.
    /// </summary>
    protected internal byte[] FVector;
    /// <summary>
    /// CTR only: how many keystream bytes in FTail are still unused, counted from the end of the
    /// block; equal to FBlockSize when none remain.
    /// </summary>
    protected internal int FBytesLeft;
    /// <summary>
    /// In ECB, CBC, GCM and CCM it buffers input bytes that don't yet fill a block; in CTR it holds
    /// the last keystream block. Its length is always below FBlockSize in ECB and CBC after an
    /// Update call.
    /// </summary>
    protected internal byte[] FTail;
    /// <summary>
    /// Padded ECB/CBC decryption keeps the most recent decrypted block here instead of emitting it,
    /// because only the final block carries padding and which block is final is unknown until the
    /// stream ends.
    /// </summary>
    protected internal byte[] FPadBytes;
    protected internal byte[] FOID;
    protected internal TSBProgressEvent FOnProgress;
    /// <summary>
    /// Returns false when a handler asks to cancel. With several handlers combined, each sees the
    /// Cancel value left by the previous one, because a multicast call passes the same ref variable
    /// to all of them.
    /// </summary>
    protected bool DoProgress(long Total, long Current)
    {
      bool Cancel = false;
      if (FOnProgress != null)
        FOnProgress(this, Total, Current, ref Cancel);
      return !Cancel;
    }

    /// <summary>
    /// Validates key material against what is already known about the cipher and then adopts its IV
    /// length as the block size and its key length as the key size. A null Material fails on the
    /// first member access.
    /// </summary>
    protected virtual void SetKeyMaterial(TElCustomCryptoKey Material)
    {
      // A previously fixed key size must match exactly; an empty or null Value counts as length 0
      // and fails this test whenever FKeySize is positive.
      if (this.FKeySize > 0 && (Material.Value == null ? 0 : ((System.Array) Material.Value).Length) != this.FKeySize)
        throw new EElSymmetricCryptoError(88070, "Invalid key material");
      if (!this.IsStreamCipher)
      {
        // With a known block size the IV must be empty or exactly one block; for example with
        // FBlockSize 16 an 8-byte IV throws 88099, while a 16-byte or missing IV passes. When
        // FBlockSize is still 0 this test is skipped.
        if (this.FBlockSize > 0 && !((Material.IV == null ? 0 : ((System.Array) Material.IV).Length) == this.FBlockSize || (Material.IV == null ? 0 : ((System.Array) Material.IV).Length) == 0))
          throw new EElSymmetricCryptoError(88099, "Required IV not set in key material");
        // An empty IV is accepted only in cmDefault, ECB, GCM and CCM; CBC, CTR and CFB8 need an
        // IV to seed FVector.
        if ((Material.IV == null ? 0 : ((System.Array) Material.IV).Length) == 0 && !(this.FMode == TSBBuiltInSymmetricCryptoMode.cmDefault || this.FMode == TSBBuiltInSymmetricCryptoMode.cmECB || (this.FMode == TSBBuiltInSymmetricCryptoMode.cmGCM || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCCM)))
          throw new EElSymmetricCryptoError(88099, "Required IV not set in key material");
      }
      this.FKeyMaterial = Material;
      // A non-empty IV defines the block size, so with the constructor's FBlockSize of 0 a key
      // carrying a 16-byte IV switches the instance to 16-byte blocks.
      if (!this.IsStreamCipher && (Material.IV == null ? 0 : ((System.Array) Material.IV).Length) > 0)
        this.FBlockSize = Material.IV == null ? 0 : ((System.Array) Material.IV).Length;
      // An empty key leaves FKeySize unchanged instead of fixing it at zero.
      if ((Material.Value == null ? 0 : ((System.Array) Material.Value).Length) <= 0)
        return;
      this.FKeySize = Material.Value == null ? 0 : ((System.Array) Material.Value).Length;
    }

    /// <summary>
    /// Only GCM and CCM accept this property. The one transition that does work is true to false,
    /// which flushes buffered associated data; asking for true while it is false throws 88077, and
    /// setting the current value again does nothing.
    /// </summary>
    protected void SetAssociatedData(bool Value)
    {
      if (this.FMode != TSBBuiltInSymmetricCryptoMode.cmCCM && this.FMode != TSBBuiltInSymmetricCryptoMode.cmGCM)
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
      if (this.FAssociatedData && !Value)
      {
        // Associated data that didn't fill a whole block is still in FTail and must go through the
        // handler before payload processing begins.
        if ((this.FTail == null ? 0 : ((System.Array) this.FTail).Length) > 0)
        {
          if (this.FOperation == TSBBuiltInSymmetricCryptoOperation.coEncryption)
          {
            // Zero-fills the partial block to one full block; for example 5 buffered bytes with
            // 16-byte blocks gain 11 zero bytes before the handler sees them.
            int length = (this.FTail == null ? 0 : ((System.Array) this.FTail).Length);
            SBUtils.__Global.SetLength(ref this.FTail, this.FBlockSize);
            int i2 = this.FBlockSize - 1;
            for (int Index = length; Index <= i2; Index++)
              this.FTail[Index] = (byte) 0;
            // The handler runs in place on FTail and the result is then dropped by truncating
            // FTail; in associated-data mode the GCM handlers and the CCM decrypt handler only
            // update authentication state and write no output.
            this.FInternalEncryptFunction(this.FTail, 0, ref this.FTail, 0, this.FBlockSize);
            SBUtils.__Global.SetLength(ref this.FTail, 0);
          }
          else if (this.FOperation == TSBBuiltInSymmetricCryptoOperation.coDecryption)
          {
            int oldLen = (this.FTail == null ? 0 : ((System.Array) this.FTail).Length);
            // Rounds the buffered length up to whole blocks, because DecryptUpdate in GCM and CCM
            // buffers everything; for example 20 bytes with 16-byte blocks gives (20 + 15) / 16 *
            // 16 = 32.
            int size_block = ((this.FTail == null ? 0 : ((System.Array) this.FTail).Length) + this.FBlockSize - 1) / this.FBlockSize * this.FBlockSize;
            SBUtils.__Global.SetLength(ref this.FTail, size_block);
            int i = size_block - 1;
            for (int Index = oldLen; Index <= i; Index++)
              this.FTail[Index] = (byte) 0;
            this.FInternalDecryptFunction(this.FTail, 0, ref this.FTail, 0, size_block);
            SBUtils.__Global.SetLength(ref this.FTail, 0);
          }
        }
        // Clearing the flag after the flush makes later Update calls treat input as payload.
        this.FAssociatedData = false;
      }
      else
      {
        if (this.FAssociatedData || !Value)
          return;
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value");
      }
    }

    /// <summary>
    /// Builds the final block from Size leftover bytes; Size must be smaller than one block or
    /// 88080 is thrown. cpNone returns just those bytes, possibly an empty array, while the padded
    /// modes always return exactly one full block.
    /// </summary>
    protected byte[] AddPadding(byte[] Block, int BlockIndex, int Size)
    {
      if (Size >= this.FBlockSize)
        throw new EElSymmetricCryptoError(88080, "Buffer too small");
      byte[] Result = (byte[]) null;
      if (this.FPadding == TSBBuiltInSymmetricCipherPadding.cpNone)
      {
        SBUtils.__Global.SetLength(ref Result, Size);
        if (Size > 0)
          SBUtils.__Global.SBMove(Block, BlockIndex, Result, 0, Size);
      }
      else if (this.FPadding == TSBBuiltInSymmetricCipherPadding.cpPKCS5)
      {
        // PKCS#5 fills every pad byte with the pad length; with 16-byte blocks and Size 5, bytes
        // 5..15 all become 11. Because Size is below FBlockSize, at least one pad byte is always
        // written.
        SBUtils.__Global.SetLength(ref Result, this.FBlockSize);
        SBUtils.__Global.SBMove(Block, BlockIndex, Result, 0, Size);
        int i = this.FBlockSize - 1;
        for (int Index = Size; Index <= i; Index++)
          Result[Index] = (byte) (this.FBlockSize - Size);
      }
      else
      {
        if (this.FPadding != TSBBuiltInSymmetricCipherPadding.cpANSIX923)
          throw new EElSymmetricCryptoError(88076, "Unrecognized padding mode");
        // ANSI X9.23 zero-fills the pad area and then writes the pad length into the last byte of the block.
        SBUtils.__Global.SetLength(ref Result, this.FBlockSize);
        SBUtils.__Global.SBMove(Block, BlockIndex, Result, 0, Size);
        // With 8-byte blocks and Size 3, bytes 3..6 are zeroed here and byte 7 receives 5.
        int i = this.FBlockSize - 2;
        for (int Index = Size; Index <= i; Index++)
          Result[Index] = (byte) 0;
        Result[this.FBlockSize - 1] = (byte) (this.FBlockSize - Size);
      }
      return Result;
    }

    /// <summary>
    /// Upper bound on output for a complete one-shot operation, used by Encrypt and Decrypt to size
    /// or check the caller's buffer. Stream ciphers, CTR and CFB8 map input to output byte for
    /// byte.
    /// </summary>
    protected int EstimatedOutputSize(int InputSize, bool Encrypt)
    {
      if (this.IsStreamCipher || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCTR || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8)
        return InputSize;
      if (Encrypt)
      {
        // Padding always adds at least one byte, so aligned input gains a whole block: with
        // 16-byte blocks 32 bytes estimate to 48 and 20 bytes to 20 + 16 - 4 = 32.
        if (this.FPadding == TSBBuiltInSymmetricCipherPadding.cpPKCS5)
          return InputSize + this.FBlockSize - InputSize % this.FBlockSize;
        if (this.FPadding == TSBBuiltInSymmetricCipherPadding.cpANSIX923)
          return InputSize + this.FBlockSize - InputSize % this.FBlockSize;
        if (this.FPadding == TSBBuiltInSymmetricCipherPadding.cpNone)
          return InputSize;
        throw new EElSymmetricCryptoError(88076, "Unrecognized padding mode");
      }
      // For decryption the input length is returned for every padding, since padding is removed
      // only after decrypting; the real output can be shorter.
      if (this.FPadding == TSBBuiltInSymmetricCipherPadding.cpPKCS5)
        return InputSize;
      if (this.FPadding == TSBBuiltInSymmetricCipherPadding.cpANSIX923)
        return InputSize;
      if (this.FPadding == TSBBuiltInSymmetricCipherPadding.cpNone)
        return InputSize;
      throw new EElSymmetricCryptoError(88076, "Unrecognized padding mode");
    }

    protected void SetNonce(byte[] V)
    {
      this.FNonce = SBUtils.__Global.CloneArray(V);
    }

    /// <summary>
    /// Writes each 32-bit word least significant byte first, B0 into bytes 0..3 and B1 into 4..7;
    /// Buf must already hold at least 8 bytes.
    /// </summary>
    protected void UIntsToBlock8(uint B0, uint B1, byte[] Buf)
    {
      Buf[0] = (byte) ((uint) B0 & (uint) byte.MaxValue);
      Buf[1] = (byte) ((uint) (B0 >> 8) & (uint) byte.MaxValue);
      Buf[2] = (byte) ((uint) (B0 >> 16) & (uint) byte.MaxValue);
      Buf[3] = (byte) ((uint) (B0 >> 24) & (uint) byte.MaxValue);
      Buf[4] = (byte) ((uint) B1 & (uint) byte.MaxValue);
      Buf[5] = (byte) ((uint) (B1 >> 8) & (uint) byte.MaxValue);
      Buf[6] = (byte) ((uint) (B1 >> 16) & (uint) byte.MaxValue);
      Buf[7] = (byte) ((uint) (B1 >> 24) & (uint) byte.MaxValue);
    }

    /// <summary>
    /// Same byte order as UIntsToBlock8, spread over four words into bytes 0..15 of a buffer of at
    /// least 16 bytes.
    /// </summary>
    protected void UIntsToBlock16(uint B0, uint B1, uint B2, uint B3, byte[] Buf)
    {
      Buf[0] = (byte) ((uint) B0 & (uint) byte.MaxValue);
      Buf[1] = (byte) ((uint) (B0 >> 8) & (uint) byte.MaxValue);
      Buf[2] = (byte) ((uint) (B0 >> 16) & (uint) byte.MaxValue);
      Buf[3] = (byte) ((uint) (B0 >> 24) & (uint) byte.MaxValue);
      Buf[4] = (byte) ((uint) B1 & (uint) byte.MaxValue);
      Buf[5] = (byte) ((uint) (B1 >> 8) & (uint) byte.MaxValue);
      Buf[6] = (byte) ((uint) (B1 >> 16) & (uint) byte.MaxValue);
      Buf[7] = (byte) ((uint) (B1 >> 24) & (uint) byte.MaxValue);
      Buf[8] = (byte) ((uint) B2 & (uint) byte.MaxValue);
      Buf[9] = (byte) ((uint) (B2 >> 8) & (uint) byte.MaxValue);
      Buf[10] = (byte) ((uint) (B2 >> 16) & (uint) byte.MaxValue);
      Buf[11] = (byte) ((uint) (B2 >> 24) & (uint) byte.MaxValue);
      Buf[12] = (byte) ((uint) B3 & (uint) byte.MaxValue);
      Buf[13] = (byte) ((uint) (B3 >> 8) & (uint) byte.MaxValue);
      Buf[14] = (byte) ((uint) (B3 >> 16) & (uint) byte.MaxValue);
      Buf[15] = (byte) ((uint) (B3 >> 24) & (uint) byte.MaxValue);
    }

    /// <summary>
    /// Advances an 8-byte counter held as two words. In big-endian mode the words are laid out as
    /// bytes, the last byte is incremented with carry toward byte 0, and the result is parsed back
    /// with BlockToUInts8; in little-endian mode C0 is incremented and overflow carries into C1.
    /// </summary>
    protected void IncrementCounter8(ref uint C0, ref uint C1)
    {
      if (!this.FCTRLittleEndian)
      {
        byte[] buf = (byte[]) null;
        SBUtils.__Global.SetLength(ref buf, 8);
        this.UIntsToBlock8(C0, C1, buf);
        // Each 255 byte becomes 0 and the carry moves left; the first byte below 255 is
        // incremented and the loop stops. A block of all 255 bytes leaves the loop as all zeros.
        for (int i = 7; i >= 0; --i)
        {
          if ((int) buf[i] == (int) byte.MaxValue)
          {
            buf[i] = (byte) 0;
          }
          else
          {
            ++buf[i];
            break;
          }
        }
        this.BlockToUInts8(buf, ref C0, ref C1);
        SBUtils.__Global.ReleaseArray(ref buf);
      }
      else
      {
        // C0 at its maximum rolls to 0 and C1 is incremented instead.
        if (C0 < uint.MaxValue)
        {
          C0 = (uint) C0 + 1U;
        }
        else
        {
          C0 = 0U;
          C1 = (uint) C1 + 1U;
        }
      }
    }

    /// <summary>
    /// 16-byte version of IncrementCounter8: big-endian mode carries byte by byte from byte 15
    /// toward byte 0, and little-endian mode carries from C0 up through C3.
    /// </summary>
    protected void IncrementCounter16(ref uint C0, ref uint C1, ref uint C2, ref uint C3)
    {
      if (!this.FCTRLittleEndian)
      {
        byte[] buf = (byte[]) null;
        SBUtils.__Global.SetLength(ref buf, 16);
        this.UIntsToBlock16(C0, C1, C2, C3, buf);
        for (int i = 15; i >= 0; --i)
        {
          if ((int) buf[i] == (int) byte.MaxValue)
          {
            buf[i] = (byte) 0;
          }
          else
          {
            ++buf[i];
            break;
          }
        }
        this.BlockToUints16(buf, ref C0, ref C1, ref C2, ref C3);
        SBUtils.__Global.ReleaseArray(ref buf);
      }
      else
      {
        // Each word that wraps to zero passes the carry to the next; the first word that stays
        // non-zero stops the chain.
        C0 = (uint) C0 + 1U;
        if (C0 != 0U)
          return;
        C1 = (uint) C1 + 1U;
        if (C1 != 0U)
          return;
        C2 = (uint) C2 + 1U;
        if (C2 != 0U)
          return;
        C3 = (uint) C3 + 1U;
      }
    }

    /// <summary>
    /// Block transforms on words; the bodies here are empty, so every mode routine in this class
    /// depends on an override to supply the cipher itself.
    /// </summary>
    protected virtual void EncryptBlock8(ref uint B0, ref uint B1)
    {
    }

    protected virtual void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
    {
    }

    protected virtual void DecryptBlock8(ref uint B0, ref uint B1)
    {
    }

    protected virtual void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
    {
    }

    /// <summary>
    /// Converts a block to words, runs the word-level encryption and writes the result to Dest,
    /// which must already be allocated. When BlockSize is neither 8 nor 16, Dest is left untouched.
    /// </summary>
    protected void EncryptBlockArr(byte[] Src, ref byte[] Dest)
    {
      uint B0 = 0U;
      uint B1 = 0U;
      uint B2 = 0U;
      uint B3 = 0U;
      if (this.BlockSize == 8)
      {
        this.BlockToUInts8(Src, ref B0, ref B1);
        this.EncryptBlock8(ref B0, ref B1);
        this.UIntsToBlock8(B0, B1, Dest);
      }
      else
      {
        if (this.BlockSize != 16)
          return;
        this.BlockToUints16(Src, ref B0, ref B1, ref B2, ref B3);
        this.EncryptBlock16(ref B0, ref B1, ref B2, ref B3);
        this.UIntsToBlock16(B0, B1, B2, B3, Dest);
      }
    }

    /// <summary>
    /// Inverse counterpart of EncryptBlockArr, with the same conditions on Dest and BlockSize.
    /// </summary>
    protected void DecryptBlockArr(byte[] Src, ref byte[] Dest)
    {
      uint B0 = 0U;
      uint B1 = 0U;
      uint B2 = 0U;
      uint B3 = 0U;
      if (this.BlockSize == 8)
      {
        this.BlockToUInts8(Src, ref B0, ref B1);
        this.DecryptBlock8(ref B0, ref B1);
        this.UIntsToBlock8(B0, B1, Dest);
      }
      else
      {
        if (this.BlockSize != 16)
          return;
        this.BlockToUints16(Src, ref B0, ref B1, ref B2, ref B3);
        this.DecryptBlock16(ref B0, ref B1, ref B2, ref B3);
        this.UIntsToBlock16(B0, B1, B2, B3, Dest);
      }
    }

    /// <summary>
    /// Binds FInternalEncryptFunction to the routine for the mode and block size; stream ciphers
    /// return before any binding. GCM and CCM also set up their authentication state here, which is
    /// why FOperation and FVector must already be set by InitializeEncryption. Any other
    /// combination except cmStream, such as GCM with 8-byte blocks, throws 88076.
    /// </summary>
    protected void InternalEncryptInit()
    {
      if (this.IsStreamCipher)
        return;
      if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmECB && this.FBlockSize == 8)
        this.FInternalEncryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalEncryptECB8);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmECB && this.FBlockSize == 16)
        this.FInternalEncryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalEncryptECB16);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCBC && this.FBlockSize == 8)
        this.FInternalEncryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalEncryptCBC8);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCBC && this.FBlockSize == 16)
        this.FInternalEncryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalEncryptCBC16);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCTR && this.FBlockSize == 8)
        this.FInternalEncryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalEncryptCTR8);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCTR && this.FBlockSize == 16)
        this.FInternalEncryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalEncryptCTR16);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8 && this.FBlockSize == 8)
        this.FInternalEncryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalEncryptCFB88);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8 && this.FBlockSize == 16)
        this.FInternalEncryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalEncryptCFB816);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmGCM && this.FBlockSize == 16)
      {
        // GCM is accepted only with 16-byte blocks.
        this.FInternalEncryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalEncryptGCM);
        this.InitializeGCM();
      }
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCCM)
      {
        // CCM is bound for any block size, although its routines work on four words at a time.
        this.FInternalEncryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalEncryptCCM);
        this.InitializeCCM();
      }
      else if (this.FMode != TSBBuiltInSymmetricCryptoMode.cmStream)
        throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
    }

    /// <summary>
    /// CTR with 8-byte blocks: each counter value is encrypted and XORed over the data, so
    /// encryption and decryption are the same operation. Keystream left from an earlier partial
    /// call is used first. Example with FBytesLeft 8 at start: a 5-byte call encrypts the counter
    /// into FTail, uses 5 bytes and leaves FBytesLeft 3; a following 10-byte call uses FTail[5..7],
    /// advances the counter, then encrypts it again for the last 7 bytes, leaving FBytesLeft 1.
    /// </summary>
    protected virtual void InternalEncryptCTR8(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      uint value1 = 0U;
      uint value2 = 0U;
      // CTR needs a full-block counter; InitializeEncryption and InitializeDecryption size FVector
      // from the key material's IV.
      if ((this.FVector == null ? 0 : ((System.Array) this.FVector).Length) != this.FBlockSize)
        throw new EElSymmetricCryptoError(88070, "Invalid key material");
      this.BlockToUInts8(this.FVector, ref value1, ref value2);
      // FBytesLeft below FBlockSize means FTail still has unused keystream, starting at offset
      // FBlockSize - FBytesLeft.
      if (this.FBytesLeft < this.FBlockSize)
      {
        int num1 = (int) SBUtils.__Global.Min((long) this.FBytesLeft, (long) Size);
        int num2 = num1 - 1;
        for (int index = 0; index <= num2; ++index)
          OutBuffer[OutIndex + index] = (byte) ((int) Buffer[InIndex + index] ^ (int) this.FTail[this.FBlockSize - this.FBytesLeft + index]);
        this.FBytesLeft -= num1;
        OutIndex += num1;
        InIndex += num1;
        Size -= num1;
        if (this.FBytesLeft == 0)
        {
          // Fast paths before the full increment. Little-endian just adds 1 to value1 below its
          // maximum. Big-endian adds 16777216, which changes only the top byte of value2;
          // UIntsToBlock8 writes that byte last, so it is the lowest byte of the big-endian
          // counter, and keeping value2 below 4278190080 ensures that byte is under 255 and no
          // carry is needed. Otherwise IncrementCounter8 does the full carry.
          if (this.FCTRLittleEndian && value1 < uint.MaxValue)
            ++value1;
          else if (!this.FCTRLittleEndian && value2 < 4278190080U)
            value2 += 16777216U;
          else
            this.IncrementCounter8(ref value1, ref value2);
          this.FBytesLeft = this.FBlockSize;
        }
      }
      // Whole blocks are processed straight from the counter without touching FTail.
      int num7 = Size / this.FBlockSize;
      int num8 = num7 - 1;
      for (int index = 0; index <= num8; ++index)
      {
        // The counter is copied because EncryptBlock8 overwrites its arguments; the output bytes
        // are taken from the words in the order UIntsToBlock8 uses.
        uint B0 = value1;
        uint B1 = value2;
        this.EncryptBlock8(ref B0, ref B1);
        OutBuffer[OutIndex] = (byte) ((int) B0 ^ (int) Buffer[InIndex]);
        OutBuffer[OutIndex + 1] = (byte) ((int) (B0 >> 8) ^ (int) Buffer[InIndex + 1]);
        OutBuffer[OutIndex + 2] = (byte) ((int) (B0 >> 16) ^ (int) Buffer[InIndex + 2]);
        OutBuffer[OutIndex + 3] = (byte) ((int) (B0 >> 24) ^ (int) Buffer[InIndex + 3]);
        OutBuffer[OutIndex + 4] = (byte) ((int) B1 ^ (int) Buffer[InIndex + 4]);
        OutBuffer[OutIndex + 5] = (byte) ((int) (B1 >> 8) ^ (int) Buffer[InIndex + 5]);
        OutBuffer[OutIndex + 6] = (byte) ((int) (B1 >> 16) ^ (int) Buffer[InIndex + 6]);
        OutBuffer[OutIndex + 7] = (byte) ((int) (B1 >> 24) ^ (int) Buffer[InIndex + 7]);
        InIndex += 8;
        OutIndex += 8;
        if (this.FCTRLittleEndian && value1 < uint.MaxValue)
          ++value1;
        else if (!this.FCTRLittleEndian && value2 < 4278190080U)
          value2 += 16777216U;
        else
          this.IncrementCounter8(ref value1, ref value2);
      }
      Size -= num7 * this.FBlockSize;
      // A final partial block keeps its keystream in FTail and does not advance the counter,
      // because the rest of that keystream belongs to the next call.
      if (Size > 0)
      {
        uint B0 = value1;
        uint B1 = value2;
        this.EncryptBlock8(ref B0, ref B1);
        SBUtils.__Global.SetLength(ref this.FTail, this.FBlockSize);
        this.UIntsToBlock8(B0, B1, this.FTail);
        int num1 = Size - 1;
        for (int index = 0; index <= num1; ++index)
          OutBuffer[OutIndex + index] = (byte) ((int) Buffer[InIndex + index] ^ (int) this.FTail[index]);
        this.FBytesLeft = this.FBlockSize - Size;
        if (this.FBytesLeft == 0)
        {
          if (this.FCTRLittleEndian && value1 < uint.MaxValue)
            ++value1;
          else if (!this.FCTRLittleEndian && value2 < 4278190080U)
            value2 += 16777216U;
          else
            this.IncrementCounter8(ref value1, ref value2);
          this.FBytesLeft = this.FBlockSize;
        }
      }
      // Saves the advanced counter so the next call resumes from it.
      this.UIntsToBlock8(value1, value2, this.FVector);
    }

    /// <summary>
    /// 16-byte CTR, the same flow as InternalEncryptCTR8 with four counter words; in big-endian
    /// mode the fast path adds 16777216 to B3, whose top byte is written as byte 15, the lowest
    /// byte of the counter.
    /// </summary>
    protected virtual void InternalEncryptCTR16(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      uint B0 = 0U;
      uint B1 = 0U;
      uint B2 = 0U;
      uint B3 = 0U;
      if ((this.FVector == null ? 0 : ((System.Array) this.FVector).Length) != this.FBlockSize)
        throw new EElSymmetricCryptoError(88070, "Invalid key material");
      this.BlockToUints16(this.FVector, ref B0, ref B1, ref B2, ref B3);
      if (this.FBytesLeft < this.FBlockSize)
      {
        int num1 = (int) SBUtils.__Global.Min((long) this.FBytesLeft, (long) Size);
        int num2 = num1 - 1;
        for (int index = 0; index <= num2; ++index)
          OutBuffer[OutIndex + index] = (byte) ((int) Buffer[InIndex + index] ^ (int) this.FTail[this.FBlockSize - this.FBytesLeft + index]);
        this.FBytesLeft -= num1;
        OutIndex += num1;
        InIndex += num1;
        Size -= num1;
        if (this.FBytesLeft == 0)
        {
          // Same increment rule as the 8-byte version: little-endian bumps B0, big-endian bumps
          // the top byte of B3 while it is below 255, and everything else goes through
          // IncrementCounter16.
          if (this.FCTRLittleEndian && B0 < uint.MaxValue)
          {
            B0 = (uint) B0 + 1U;
          }
          else
          {
            if (!this.FCTRLittleEndian && B3 < 4278190080U)
              B3 = (uint) B3 + 16777216U;
            else
              this.IncrementCounter16(ref B0, ref B1, ref B2, ref B3);
          }
          this.FBytesLeft = this.FBlockSize;
        }
      }
      // Full blocks go straight through the block function, four counter words at a time, without
      // using FTail.
      int num3 = Size / this.FBlockSize;
      int num4 = num3 - 1;
      for (int index = 0; index <= num4; ++index)
      {
        uint B0_1 = B0;
        uint B1_1 = B1;
        uint B2_1 = B2;
        uint B3_1 = B3;
        this.EncryptBlock16(ref B0_1, ref B1_1, ref B2_1, ref B3_1);
        OutBuffer[OutIndex] = (byte) ((int) B0_1 ^ (int) Buffer[InIndex]);
        OutBuffer[OutIndex + 1] = (byte) ((int) (B0_1 >> 8) ^ (int) Buffer[InIndex + 1]);
        OutBuffer[OutIndex + 2] = (byte) ((int) (B0_1 >> 16) ^ (int) Buffer[InIndex + 2]);
        OutBuffer[OutIndex + 3] = (byte) ((int) (B0_1 >> 24) ^ (int) Buffer[InIndex + 3]);
        OutBuffer[OutIndex + 4] = (byte) ((int) B1_1 ^ (int) Buffer[InIndex + 4]);
        OutBuffer[OutIndex + 5] = (byte) ((int) (B1_1 >> 8) ^ (int) Buffer[InIndex + 5]);
        OutBuffer[OutIndex + 6] = (byte) ((int) (B1_1 >> 16) ^ (int) Buffer[InIndex + 6]);
        OutBuffer[OutIndex + 7] = (byte) ((int) (B1_1 >> 24) ^ (int) Buffer[InIndex + 7]);
        OutBuffer[OutIndex + 8] = (byte) ((int) B2_1 ^ (int) Buffer[InIndex + 8]);
        OutBuffer[OutIndex + 9] = (byte) ((int) (B2_1 >> 8) ^ (int) Buffer[InIndex + 9]);
        OutBuffer[OutIndex + 10] = (byte) ((int) (B2_1 >> 16) ^ (int) Buffer[InIndex + 10]);
        OutBuffer[OutIndex + 11] = (byte) ((int) (B2_1 >> 24) ^ (int) Buffer[InIndex + 11]);
        OutBuffer[OutIndex + 12] = (byte) ((int) B3_1 ^ (int) Buffer[InIndex + 12]);
        OutBuffer[OutIndex + 13] = (byte) ((int) (B3_1 >> 8) ^ (int) Buffer[InIndex + 13]);
        OutBuffer[OutIndex + 14] = (byte) ((int) (B3_1 >> 16) ^ (int) Buffer[InIndex + 14]);
        OutBuffer[OutIndex + 15] = (byte) ((int) (B3_1 >> 24) ^ (int) Buffer[InIndex + 15]);
        InIndex += 16;
        OutIndex += 16;
        if (this.FCTRLittleEndian && B0 < uint.MaxValue)
          ++B0;
        else if (!this.FCTRLittleEndian && B3 < 4278190080U)
          B3 += 16777216U;
        else
          this.IncrementCounter16(ref B0, ref B1, ref B2, ref B3);
      }
      // The remaining Size is below one block; its keystream is kept in FTail for later calls and
      // the counter stays where it is.
      Size -= num3 * this.FBlockSize;
      if (Size > 0)
      {
        uint B0_1 = B0;
        uint B1_1 = B1;
        uint B2_1 = B2;
        uint B3_1 = B3;
        this.EncryptBlock16(ref B0_1, ref B1_1, ref B2_1, ref B3_1);
        SBUtils.__Global.SetLength(ref this.FTail, this.FBlockSize);
        this.UIntsToBlock16(B0_1, B1_1, B2_1, B3_1, this.FTail);
        int num1 = Size - 1;
        for (int index = 0; index <= num1; ++index)
          OutBuffer[OutIndex + index] = (byte) ((int) Buffer[InIndex + index] ^ (int) this.FTail[index]);
        this.FBytesLeft = this.FBlockSize - Size;
        if (this.FBytesLeft == 0)
        {
          if (this.FCTRLittleEndian && B0 < uint.MaxValue)
          {
            B0 = (uint) B0 + 1U;
          }
          else
          {
            if (!this.FCTRLittleEndian && B3 < 4278190080U)
              B3 = (uint) B3 + 16777216U;
            else
              this.IncrementCounter16(ref B0, ref B1, ref B2, ref B3);
          }
          this.FBytesLeft = this.FBlockSize;
        }
      }
      // The counter is stored back into FVector for the next call.
      this.UIntsToBlock16(B0, B1, B2, B3, this.FVector);
    }

    /// <summary>
    /// GCM over whole blocks only; Size / FBlockSize drops any trailing bytes, so callers must pass
    /// multiples of the block size and buffer the rest. For payload each block is encrypted with
    /// the counter and the ciphertext is hashed; for associated data the input is only hashed and
    /// nothing is written.
    /// </summary>
    protected virtual void InternalEncryptGCM(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      byte[] Buffer1 = (byte[]) null;
      int num1 = Size / this.FBlockSize;
      SBUtils.__Global.SetLength(ref Buffer1, this.FBlockSize);
      // The flag selects the branch, so it must match the kind of data being passed.
      if (!this.FAssociatedData)
      {
        int num2 = num1 - 1;
        for (int index1 = 0; index1 <= num2; ++index1)
        {
          uint B0 = this.FGCMCtx.IV0;
          uint B1 = this.FGCMCtx.IV1;
          uint B2 = this.FGCMCtx.IV2;
          uint B3 = this.FGCMCtx.IV3;
          this.EncryptBlock16(ref B0, ref B1, ref B2, ref B3);
          this.UIntsToBlock16(B0, B1, B2, B3, Buffer1);
          int num3 = this.FBlockSize - 1;
          for (int index2 = 0; index2 <= num3; ++index2)
            OutBuffer[OutIndex + index2] = (byte) ((int) Buffer1[index2] ^ (int) Buffer[InIndex + index2]);
          // The ciphertext is copied back into the scratch block because GCM authenticates
          // ciphertext, not plaintext.
          SBUtils.__Global.SBMove(OutBuffer, OutIndex, Buffer1, 0, this.FBlockSize);
          OutIndex += this.FBlockSize;
          InIndex += this.FBlockSize;
          // IV3 is byte-swapped, incremented and swapped back, so the increment applies to the
          // swapped form of the last counter word, and only that word advances.
          this.FGCMCtx.IV3 = SBUtils.__Global.SwapUInt32((uint) SBUtils.__Global.SwapUInt32(this.FGCMCtx.IV3) + 1U);
          this.GHASHUpdate(Buffer1);
        }
      }
      else
      {
        // Associated data contributes only to the hash, and OutIndex is not advanced because
        // nothing is written.
        int num2 = num1 - 1;
        for (int index = 0; index <= num2; ++index)
        {
          SBUtils.__Global.SBMove(Buffer, InIndex, Buffer1, 0, this.FBlockSize);
          this.GHASHUpdate(Buffer1);
          InIndex += this.FBlockSize;
        }
      }
      SBUtils.__Global.ReleaseArray(ref Buffer1);
    }

    /// <summary>
    /// Decryption counterpart of InternalEncryptInit. CTR binds the encrypt routines, because
    /// applying the same keystream again undoes it; CFB8, ECB, CBC, GCM and CCM bind their own
    /// decrypt routines. Stream ciphers return before any binding.
    /// </summary>
    protected void InternalDecryptInit()
    {
      if (this.IsStreamCipher)
        return;
      if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmECB && this.FBlockSize == 8)
        this.FInternalDecryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalDecryptECB8);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmECB && this.FBlockSize == 16)
        this.FInternalDecryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalDecryptECB16);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCBC && this.FBlockSize == 8)
        this.FInternalDecryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalDecryptCBC8);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCBC && this.FBlockSize == 16)
        this.FInternalDecryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalDecryptCBC16);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCTR && this.FBlockSize == 8)
        this.FInternalDecryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalEncryptCTR8);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCTR && this.FBlockSize == 16)
        this.FInternalDecryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalEncryptCTR16);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8 && this.FBlockSize == 8)
        this.FInternalDecryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalDecryptCFB88);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8 && this.FBlockSize == 16)
        this.FInternalDecryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalDecryptCFB816);
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmGCM && this.FBlockSize == 16)
      {
        // GCM requires 16-byte blocks here as well, and its state is set up again for each
        // decryption.
        this.FInternalDecryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalDecryptGCM);
        this.InitializeGCM();
      }
      else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCCM)
      {
        // CCM is bound for any block size and its state is set up here, after InitializeDecryption
        // has reloaded FVector.
        this.FInternalDecryptFunction = new TSBSymmetricCryptoProcessingFunction(this.InternalDecryptCCM);
        this.InitializeCCM();
      }
      else if (this.FMode != TSBBuiltInSymmetricCryptoMode.cmStream)
      {
        // Throws 88076 for any remaining mode, unless the mode is cmDefault on a stream cipher, in
        // which case no decrypt handler is left set.
        if (this.FMode != TSBBuiltInSymmetricCryptoMode.cmDefault || !this.IsStreamCipher)
          throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
        this.FInternalDecryptFunction = (TSBSymmetricCryptoProcessingFunction) null;
      }
    }

    /// <summary>
    /// GCM decryption over whole blocks: each ciphertext block is hashed first and then decrypted
    /// with the counter keystream; associated-data blocks are only hashed.
    /// </summary>
    protected virtual void InternalDecryptGCM(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      byte[] Buffer1 = (byte[]) null;
      int num1 = Size / this.FBlockSize;
      SBUtils.__Global.SetLength(ref Buffer1, this.FBlockSize);
      if (!this.FAssociatedData)
      {
        int num2 = num1 - 1;
        for (int index = 0; index <= num2; ++index)
        {
          // The hash is taken from the ciphertext before Buffer1 is reused for keystream, and
          // before output is written, which may share memory with the input.
          SBUtils.__Global.SBMove(Buffer, InIndex, Buffer1, 0, this.FBlockSize);
          this.GHASHUpdate(Buffer1);
          uint B0 = this.FGCMCtx.IV0;
          uint B1 = this.FGCMCtx.IV1;
          uint B2 = this.FGCMCtx.IV2;
          uint B3 = this.FGCMCtx.IV3;
          this.EncryptBlock16(ref B0, ref B1, ref B2, ref B3);
          this.UIntsToBlock16(B0, B1, B2, B3, Buffer1);
          int num3 = this.FBlockSize - 1;
          for (int index1 = 0; index1 <= num3; ++index1)
            OutBuffer[OutIndex + index1] = (byte) ((int) Buffer1[index1] ^ (int) Buffer[InIndex + index1]);
          OutIndex += this.FBlockSize;
          InIndex += this.FBlockSize;
          // Same counter step as encryption, applied through SwapUInt32 to IV3 only.
          this.FGCMCtx.IV3 = SBUtils.__Global.SwapUInt32((uint) SBUtils.__Global.SwapUInt32(this.FGCMCtx.IV3) + 1U);
        }
      }
      else
      {
        // Associated data only updates the hash, so nothing is written and OutIndex does not move.
        int num2 = num1 - 1;
        for (int index = 0; index <= num2; ++index)
        {
          SBUtils.__Global.SBMove(Buffer, InIndex, Buffer1, 0, this.FBlockSize);
          this.GHASHUpdate(Buffer1);
          InIndex += 16;
        }
      }
      SBUtils.__Global.ReleaseArray(ref Buffer1);
    }

    /// <summary>
    /// CCM decryption over whole blocks. For payload each block is XORed with the encrypted counter
    /// FVector to recover plaintext, the plaintext is chained into the FAEADY authentication value,
    /// and FVector is advanced with CCMInc24. For associated data only the FAEADY chaining runs.
    /// </summary>
    protected virtual void InternalDecryptCCM(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
    {
      byte[] numArray = (byte[]) null;
      uint B0 = 0U;
      uint B1 = 0U;
      uint B2 = 0U;
      uint B3 = 0U;
      int num = Size / this.FBlockSize;
      SBUtils.__Global.SetLength(ref numArray, this.FBlockSize);
      if (!this.FAssociatedData)
      {
        int num1 = num - 1;
        for (int index1 = 0; index1 <= num1; ++index1)
        {
          // The keystream comes from FVector, the current counter block; FVector itself is not
          // changed until CCMInc24 runs after the block.
          this.BlockToUints16(this.FVector, ref B0, ref B1, ref B2, ref B3);
          this.EncryptBlock16(ref B0, ref B1, ref B2, ref B3);
          this.UIntsToBlock16(B0, B1, B2, B3, numArray);
          int num2 = this.FBlockSize - 1;
          for (int index2 = 0; index2 <= num2; ++index2)
          {
            OutBuffer[OutIndex + index2] = (byte) ((int) numArray[index2] ^ (int) Buffer[InIndex + index2]);
            // The recovered plaintext, not the ciphertext, is XORed into FAEADY, so the
            // authentication value covers plaintext.
            numArray[index2] = (byte) ((int) OutBuffer[OutIndex + index2] ^ (int) this.FAEADY[index2]);
          }
          InIndex += this.FBlockSize;
          OutIndex += this.FBlockSize;
          // Encrypting the XORed block produces the new FAEADY; for example after two blocks P1
          // and P2, FAEADY = E(E(Y0 xor P1) xor P2).
          this.BlockToUints16(numArray, ref B0, ref B1, ref B2, ref B3);
          this.EncryptBlock16(ref B0, ref B1, ref B2, ref B3);
          this.UIntsToBlock16(B0, B1, B2, B3, this.FAEADY);
          // CCMInc24 takes FVector as both source and destination, so the counter is advanced in
          // place for the next block.
          __Global.CCMInc24(ref this.FVector, ref this.FVector);
        }
      }
      else
      {
        // Associated data is chained into FAEADY in the same way, with no keystream and no output.
        int num1 = num - 1;
        for (int index1 = 0; index1 <= num1; ++index1)
        {
          int num2 = this.FBlockSize - 1;
          for (int index2 = 0; index2 <= num2; ++index2)
            numArray[index2] = (byte) ((int) this.FAEADY[index2] ^ (int) Buffer[InIndex + index2]);
          this.BlockToUints16(numArray, ref B0, ref B1, ref B2, ref B3);
          InIndex += this.FBlockSize;
          this.EncryptBlock16(ref B0, ref B1, ref B2, ref B3);
          this.UIntsToBlock16(B0, B1, B2, B3, this.FAEADY);
        }
      }
      SBUtils.__Global.ReleaseArray(ref numArray);
    }

    /// <summary>
    /// Stream-cipher transforms, empty here; EncryptUpdate and DecryptUpdate call them for the
    /// whole input whenever IsStreamCipher is true.
    /// </summary>
    protected virtual void EncryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
    {
    }

    protected virtual void DecryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
    {
    }

    /// <summary>
    /// Key schedule hooks, empty here. InitializeDecryption uses ExpandKeyForDecryption only for
    /// ECB and CBC; other modes run the forward block function even when decrypting.
    /// </summary>
    protected virtual void ExpandKeyForEncryption()
    {
    }

    protected virtual void ExpandKeyForDecryption()
    {
    }

    /// <summary>
    /// These static helpers always ask the base MetaClass singleton, not a derived metaclass, so on
    /// this class they report no support and zero lengths.
    /// </summary>
    protected internal static bool IsAlgorithmSupported(int AlgID)
    {
      return TElBuiltInSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
    }

    protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
    {
      return TElBuiltInSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID, MacAlgID);
    }

    protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
    {
      return TElBuiltInSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
    }

    protected internal static bool StreamCipher()
    {
      return TElBuiltInSymmetricCrypto.MetaClass.fInstance.StreamCipher();
    }

    /// <summary>
    /// Unlike the static helpers, this goes through the virtual GetMetaClass, so a derived class
    /// can answer through its own metaclass.
    /// </summary>
    protected virtual bool GetIsStreamCipher()
    {
      return this.GetMetaClass().StreamCipher();
    }

    protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
    {
      TElBuiltInSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
    }

    protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
    {
      TElBuiltInSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
    }

    /// <summary>
    /// Both algorithm-identifier constructors throw 88081 with the identifier in the message, the
    /// OID form after converting it to text; instances of this class come only from the mode-only
    /// constructor.
    /// </summary>
    public TElBuiltInSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
    {
      throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
    }

    public TElBuiltInSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
    {
      throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
    }

    /// <summary>
    /// IsStreamCipher is read through a virtual call, which C# dispatches to the most derived
    /// override even while a constructor is running. Stream ciphers get block size 1 and cmDefault;
    /// block ciphers start with block size 0 and wait for key material with an IV.
    /// </summary>
    public TElBuiltInSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
    {
      if (this.IsStreamCipher)
      {
        this.FMode = TSBBuiltInSymmetricCryptoMode.cmDefault;
        this.FBlockSize = 1;
      }
      else
      {
        // cmDefault on a block cipher means CBC, so the mode checks elsewhere never see cmDefault
        // for block ciphers built here.
        if (Mode == TSBBuiltInSymmetricCryptoMode.cmDefault)
          Mode = TSBBuiltInSymmetricCryptoMode.cmCBC;
        this.FMode = Mode;
        this.FBlockSize = 0;
      }
      this.FAssociatedData = false;
      // The tag size copies the block size as it stands now, which is 0 for block ciphers because
      // no IV has been seen yet.
      this.FTagSize = this.FBlockSize;
      this.FKeyMaterial = (TElCustomCryptoKey) null;
      this.FOID = SBUtils.__Global.EmptyArray();
      this.FKeySize = 0;
      this.FCTRLittleEndian = false;
      this.FOperation = TSBBuiltInSymmetricCryptoOperation.coNone;
    }

    /// <summary>
    /// Releases the working buffers and drops the key reference before the base teardown; the key
    /// object itself is not released here.
    /// </summary>
    public override void Destroy()
    {
      SBUtils.__Global.ReleaseArray(ref this.FNonce);
      SBUtils.__Global.ReleaseArray(ref this.FGCMH);
      SBUtils.__Global.ReleaseArray(ref this.FAEADY);
      SBUtils.__Global.ReleaseArray(ref this.FAEADCtr0);
      SBUtils.__Global.ReleaseArray(ref this.FVector);
      SBUtils.__Global.ReleaseArray(ref this.FTail);
      SBUtils.__Global.ReleaseArray(ref this.FPadBytes);
      SBUtils.__Global.ReleaseArray(ref this.FOID);
      this.FKeyMaterial = (TElCustomCryptoKey) null;
      base.Destroy();
    }

    /// <summary>
    /// Order matters: the IV must be in FVector and FTail empty before key expansion and before
    /// InternalEncryptInit, which for GCM and CCM sets up state from them. Calling it again
    /// restarts the operation from the key material's IV.
    /// </summary>
    public virtual void InitializeEncryption()
    {
      // FVector takes the IV length, so with no IV it becomes empty, which the CTR handlers reject
      // with 88070.
      SBUtils.__Global.SetLength(ref this.FVector, this.FKeyMaterial.IV == null ? 0 : ((System.Array) this.FKeyMaterial.IV).Length);
      if ((this.FVector == null ? 0 : ((System.Array) this.FVector).Length) > 0)
        SBUtils.__Global.SBMove(this.FKeyMaterial.IV, 0, (byte[]) this.FVector, 0, (this.FVector == null ? 0 : ((System.Array) this.FVector).Length));
      SBUtils.__Global.SetLength(ref this.FTail, 0);
      // CTR and CFB8 start with no leftover keystream.
      if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCTR || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8)
        this.FBytesLeft = this.FBlockSize;
      this.ExpandKeyForEncryption();
      this.FOperation = TSBBuiltInSymmetricCryptoOperation.coEncryption;
      this.InternalEncryptInit();
    }

    /// <summary>
    /// Same reset as InitializeEncryption, and additionally clears the held-back padding block so a
    /// new decryption does not emit bytes from the previous one.
    /// </summary>
    public virtual void InitializeDecryption()
    {
      SBUtils.__Global.SetLength(ref this.FVector, this.FKeyMaterial.IV == null ? 0 : ((System.Array) this.FKeyMaterial.IV).Length);
      if ((this.FVector == null ? 0 : ((System.Array) this.FVector).Length) > 0)
        SBUtils.__Global.SBMove(this.FKeyMaterial.IV, 0, (byte[]) this.FVector, 0, (this.FVector == null ? 0 : ((System.Array) this.FVector).Length));
      if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCTR || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8)
        this.FBytesLeft = this.FBlockSize;
      SBUtils.__Global.SetLength(ref this.FTail, 0);
      SBUtils.__Global.SetLength(ref this.FPadBytes, 0);
      // Only ECB and CBC run the inverse block function; CTR, GCM and CCM call EncryptBlock even
      // when decrypting, so they need the encryption key schedule.
      if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmECB || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCBC)
        this.ExpandKeyForDecryption();
      else
        this.ExpandKeyForEncryption();
      this.FOperation = TSBBuiltInSymmetricCryptoOperation.coDecryption;
      this.InternalDecryptInit();
    }

    /// <summary>
    /// One-shot encryption into a caller buffer. When OutBuffer is null or OutSize is 0 it does no
    /// work and returns the required size in OutSize; otherwise it initializes, encrypts in 64 KiB
    /// pieces with progress after each, finishes, and sets OutSize to the total bytes written from
    /// OutIndex.
    /// </summary>
    public void Encrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
    {
      // Unpadded ECB or CBC can't encrypt input that isn't block-aligned, so this is rejected
      // before any work; other modes handle partial blocks themselves.
      if (!this.IsStreamCipher && InSize % this.FBlockSize != 0 && this.FPadding == TSBBuiltInSymmetricCipherPadding.cpNone && (this.FMode == TSBBuiltInSymmetricCryptoMode.cmECB || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCBC))
        throw new EElSymmetricCryptoError(88076, "Invalid symmetric cipher padding");
      int estimatedOutputSize = this.EstimatedOutputSize(InSize, true);
      if (OutBuffer == null || OutSize == 0)
      {
        // A zero estimate is reported as 1, so a size query never returns 0.
        if (estimatedOutputSize == 0)
          OutSize = 1;
        else
          OutSize = estimatedOutputSize;
      }
      else
      {
        if (OutSize < estimatedOutputSize)
          throw new EElSymmetricCryptoError(88080, "Buffer too small");
        // Initialization happens only after the capacity check, so a size query or a too-small
        // buffer leaves the previous state untouched.
        this.InitializeEncryption();
        int num1 = InIndex;
        int num2 = OutIndex;
        int InSize1 = InSize;
        while (InSize > 0)
        {
          int len = (int) SBUtils.__Global.Min(65536L, (long) InSize);
          // Each piece gets the capacity still left, and OutSize shrinks by what EncryptUpdate
          // wrote.
          int OutSize1 = OutSize;
          this.EncryptUpdate(InBuffer, num1, len, ref OutBuffer, num2, ref OutSize1);
          num1 += len;
          num2 += OutSize1;
          InSize -= len;
          OutSize = OutSize - OutSize1;
          // Cancelling from the progress handler throws 88101, leaving any partial output in the
          // buffer.
          if (!this.DoProgress((long) InSize1, (long) (InSize1 - InSize)))
            throw new EElSymmetricCryptoError(88101, "Operation interrupted by user");
        }
        // The finishing call writes after the last update output, with the remaining capacity, and
        // returns its own byte count in OutSize.
        this.FinalizeEncryption(ref OutBuffer, num2, ref OutSize);
        int num3 = num2 + OutSize;
        // For example 100 bytes with 16-byte blocks and PKCS#5: the update writes 96 bytes and
        // keeps 4 in FTail, and the finishing call writes the padded block; OutSize becomes the
        // end position minus OutIndex.
        OutSize = num3 - OutIndex;
      }
    }

    /// <summary>
    /// Encrypts the rest of InStream into OutStream in 16 KiB pieces, releasing both work buffers
    /// even when an exception is thrown. Progress is not reported here.
    /// </summary>
    public void Encrypt(Stream InStream, Stream OutStream)
    {
      byte[] InBuffer = (byte[]) null;
      byte[] OutBuffer = (byte[]) null;
      try
      {
        // The remaining length is converted to int, so streams are measured from their current
        // position.
        int length1 = (int) (InStream.Length - InStream.Position);
        if (!this.IsStreamCipher && length1 % this.FBlockSize != 0 && this.FPadding == TSBBuiltInSymmetricCipherPadding.cpNone && (this.FMode == TSBBuiltInSymmetricCryptoMode.cmECB || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCBC))
          throw new EElSymmetricCryptoError(88076, "Invalid symmetric cipher padding");
        SBUtils.__Global.SetLength(ref InBuffer, 16384);
        SBUtils.__Global.SetLength(ref OutBuffer, 16384);
        this.InitializeEncryption();
        while (length1 > 0)
        {
          // A read returning 0 ends the loop early, even if the measured length says more remains.
          int length2 = InStream.Read((byte[]) InBuffer, 0, (int) SBUtils.__Global.Min(16384L, (long) length1));
          if (length2 == 0) break;
          length1 -= length2;
          // Each update gets the full 16 KiB work buffer as capacity and starts writing at its
          // beginning.
          int OutSize = 16384;
          this.EncryptUpdate(InBuffer, 0, length2, ref OutBuffer, 0, ref OutSize);
          OutStream.Write((byte[]) OutBuffer, 0, OutSize);
        }
        // The final output is written only when the finishing call produced bytes.
        int OutSize1 = 16384;
        this.FinalizeEncryption(ref OutBuffer, 0, ref OutSize1);
        if (OutSize1 <= 0)
          return;
        OutStream.Write((byte[]) OutBuffer, 0, OutSize1);
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref InBuffer);
        SBUtils.__Global.ReleaseArray(ref OutBuffer);
      }
    }

    /// <summary>
    /// Encrypts one piece of a multi-call operation started with InitializeEncryption. It first
    /// works out how many bytes this call will emit; with OutBuffer null or OutSize 0 it only
    /// reports that number. Otherwise it updates the GCM or CCM size counters and either passes the
    /// data straight through (stream, CTR, CFB8) or joins it with FTail and processes whole blocks,
    /// keeping the remainder in FTail.
    /// </summary>
    public void EncryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
    {
      int num1;
      if (InSize == 0)
      {
        OutSize = 0;
      }
      else
      {
        // Stream ciphers, CFB8 and CTR emit exactly as many bytes as they receive.
        if (this.IsStreamCipher || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8 || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCTR)
          num1 = InSize;
        else if ((this.FMode == TSBBuiltInSymmetricCryptoMode.cmGCM || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCCM) && this.FAssociatedData)
        {
          // Associated data in GCM or CCM produces no output.
          num1 = 0;
        }
        else
        {
          // Block modes emit whole blocks of buffered plus new data; with 16-byte blocks, 10 bytes
          // in FTail and 40 new bytes give 50 - 2 = 48.
          int num2 = InSize;
          int num3 = (this.FTail == null ? 0 : ((System.Array) this.FTail).Length);
          int Size = num2 + num3;
          num1 = Size - Size % this.FBlockSize;
        }
        if (OutBuffer == null || OutSize == 0)
        {
          if (num1 == 0)
            OutSize = 1;
          else
            OutSize = num1;
        }
        else
        {
          if (OutSize < num1)
            throw new EElSymmetricCryptoError(88080, "Buffer too small");
          // Size counters grow only on calls that do real work, so a size query does not count the
          // same bytes twice.
          if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCCM)
          {
            if (this.FAssociatedData)
              this.FAEADASize += (long) InSize;
            else
              this.FAEADPSize += (long) InSize;
          }
          else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmGCM)
          {
            if (this.FAssociatedData)
              this.FGCMCtx.ASize += (ulong) InSize;
            else
              this.FGCMCtx.PSize += (ulong) InSize;
          }
          if (this.IsStreamCipher)
          {
            this.EncryptStreamBlock(InBuffer, InIndex, ref OutBuffer, OutIndex, InSize);
            OutSize = InSize;
          }
          else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8 || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCTR)
          {
            this.FInternalEncryptFunction(InBuffer, InIndex, ref OutBuffer, OutIndex, InSize);
            OutSize = InSize;
          }
          else
          {
            // Indices are held as unsigned values while advancing; they are cast back to int for
            // every copy and handler call.
            uint Index1 = (uint) InIndex;
            uint Index2 = (uint) OutIndex;
            int num2 = (this.FTail == null ? 0 : ((System.Array) this.FTail).Length);
            int num3;
            // Too little data for a block: everything is appended to FTail and nothing is emitted.
            if (InSize + num2 < this.FBlockSize)
            {
              SBUtils.__Global.SetLength(ref this.FTail, num2 + InSize);
              SBUtils.__Global.SBMove(InBuffer, (int) Index1, this.FTail, num2, InSize);
              num3 = 0;
            }
            else if (num2 > 0)
            {
              // Completes the buffered block from the new input and encrypts it first. Continuing
              // the example with 10 buffered and 40 new bytes: 6 bytes fill the block, (40 - 6) /
              // 16 = 2 more whole blocks follow, and the last 2 bytes become the new FTail.
              SBUtils.__Global.SetLength(ref this.FTail, this.FBlockSize);
              int num4 = this.FBlockSize - num2;
              SBUtils.__Global.SBMove(InBuffer, (int) Index1, this.FTail, num2, num4);
              this.FInternalEncryptFunction(this.FTail, 0, ref OutBuffer, (int) Index2, this.FBlockSize);
              Index1 += (uint) num4;
              Index2 += (uint) this.FBlockSize;
              // The new tail is taken from after the whole blocks, at Index1 + num3 * FBlockSize.
              num3 = (InSize - num4) / this.FBlockSize;
              SBUtils.__Global.SetLength(ref this.FTail, (InSize - num4) % this.FBlockSize);
              if ((this.FTail == null ? 0 : ((System.Array) this.FTail).Length) > 0)
                SBUtils.__Global.SBMove(InBuffer, (int) Index1 + num3 * this.FBlockSize, this.FTail, 0, (this.FTail == null ? 0 : ((System.Array) this.FTail).Length));
            }
            else
            {
              // num1 is 0 for associated data, so the block count is taken from InSize directly;
              // those blocks only feed authentication.
              num3 = this.FAssociatedData ? InSize / this.FBlockSize : num1 / this.FBlockSize;
              SBUtils.__Global.SetLength(ref this.FTail, InSize % this.FBlockSize);
              if ((this.FTail == null ? 0 : ((System.Array) this.FTail).Length) > 0)
                SBUtils.__Global.SBMove(InBuffer, (int) Index1 + num3 * this.FBlockSize, this.FTail, 0, (this.FTail == null ? 0 : ((System.Array) this.FTail).Length));
            }
            // Whole blocks are handled in one call to the handler, which carries chaining state
            // across them.
            if (num3 > 0)
              this.FInternalEncryptFunction(InBuffer, (int) Index1, ref OutBuffer, (int) Index2, num3 * this.FBlockSize);
            // Reports the byte count computed up front, which is 0 for associated data even when
            // blocks were processed.
            OutSize = num1;
          }
        }
      }
    }

    /// <summary>
    /// One-shot decryption: the same size-query protocol as Encrypt, then one DecryptUpdate over
    /// the whole input and the finishing call, with no chunking or progress. OutSize ends as the
    /// sum of both calls' output.
    /// </summary>
    public void Decrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
    {
      // ECB and CBC ciphertext must be block-aligned whatever the padding; other input fails with
      // 88100.
      if (!this.IsStreamCipher && InSize % this.FBlockSize != 0 && (this.FMode == TSBBuiltInSymmetricCryptoMode.cmECB || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCBC))
        throw new EElSymmetricCryptoError(88100, "Invalid input block size");
      int estimatedOutputSize = this.EstimatedOutputSize(InSize, false);
      if (OutBuffer == null || OutSize == 0)
      {
        if (estimatedOutputSize == 0)
          OutSize = 1;
        else
          OutSize = estimatedOutputSize;
      }
      else
      {
        if (OutSize < estimatedOutputSize)
          throw new EElSymmetricCryptoError(88080, "Buffer too small");
        // The decryption state is reset only after the capacity check succeeds.
        this.InitializeDecryption();
        int OutSize1 = OutSize;
        this.DecryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize1);
        OutSize = OutSize - OutSize1;
        // The finishing call starts right after the update output and gets the capacity that
        // remains.
        this.FinalizeDecryption(ref OutBuffer, OutIndex + OutSize1, ref OutSize);
        OutSize = OutSize + OutSize1;
      }
    }

    /// <summary>
    /// Decrypts up to InCount bytes, or the rest of InStream when InCount is 0, into OutStream in
    /// 16 KiB pieces, reporting progress before the loop, after each piece and after finishing; any
    /// report can cancel with 88101.
    /// </summary>
    public void Decrypt(Stream InStream, Stream OutStream, int InCount = 0)
    {
      byte[] InBuffer = (byte[]) null;
      byte[] OutBuffer = (byte[]) null;
      try
      {
        int length;
        // Both branches measure the length the same way; block ciphers additionally require ECB
        // and CBC input to be block-aligned.
        if (this.IsStreamCipher)
        {
          if (InCount == 0)
            length = (int) (InStream.Length - InStream.Position);
          else
            length = (int) SBUtils.__Global.Min((long) InCount, InStream.Length - InStream.Position);
        }
        else
        {
          if (InCount == 0)
            length = (int) (InStream.Length - InStream.Position);
          else
            length = (int) SBUtils.__Global.Min((long) InCount, InStream.Length - InStream.Position);
          // This check throws 88076, unlike the 88100 used by the array overload for the same
          // condition.
          if (length % this.FBlockSize != 0 && (this.FMode == TSBBuiltInSymmetricCryptoMode.cmECB || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCBC))
            throw new EElSymmetricCryptoError(88076, "Invalid symmetric cipher padding");
        }
        SBUtils.__Global.SetLength(ref InBuffer, 16384);
        SBUtils.__Global.SetLength(ref OutBuffer, 16384);
        int num = 0;
        this.InitializeDecryption();
        // length + num stays at the original byte count while the loop runs, since each read moves
        // bytes from length to num; for example 40000 bytes report totals of 40000 at 0, 16384,
        // 32768 and 40000.
        if (!this.DoProgress((long) (length + num), (long) num))
          throw new EElSymmetricCryptoError(88101, "Operation interrupted by user");
        while (length > 0)
        {
          int length1 = InStream.Read((byte[]) InBuffer, 0, (int) SBUtils.__Global.Min(16384L, (long) length));
          if (length1 == 0) break;
          length -= length1;
          int OutSize = 16384;
          this.DecryptUpdate(InBuffer, 0, length1, ref OutBuffer, 0, ref OutSize);
          OutStream.Write((byte[]) OutBuffer, 0, OutSize);
          num += length1;
          if (!this.DoProgress((long) (length + num), (long) num))
            throw new EElSymmetricCryptoError(88101, "Operation interrupted by user");
        }
        int OutSize1 = 16384;
        this.FinalizeDecryption(ref OutBuffer, 0, ref OutSize1);
        if (OutSize1 > 0)
          OutStream.Write((byte[]) OutBuffer, 0, OutSize1);
        // The last report uses the bytes actually read as both total and current.
        if (this.DoProgress((long) num, (long) num))
          return;
        throw new EElSymmetricCryptoError(88101, "Operation interrupted by user");
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref InBuffer);
        SBUtils.__Global.ReleaseArray(ref OutBuffer);
      }
    }

    /// <summary>
    /// Decrypts one piece of a multi-call operation. Stream ciphers, CTR and CFB8 pass data
    /// straight through. GCM and CCM only buffer the input in FTail for the finishing call. ECB and
    /// CBC process whole blocks, and with padding they hold the newest decrypted block in
    /// FPadBytes, releasing it when the next block arrives.
    /// </summary>
    public void DecryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
    {
      int num1;
      if (InSize == 0)
      {
        OutSize = 0;
      }
      else
      {
        // Stream ciphers, CFB8 and CTR produce output of the same length as their input.
        if (this.IsStreamCipher || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8 || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCTR)
          num1 = InSize;
        else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmGCM || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCCM)
        {
          // GCM and CCM report no output here; all of their ciphertext waits in FTail.
          num1 = 0;
        }
        else
        {
          // ECB and CBC estimate whole blocks of buffered plus new data; with padding the real
          // output can be one block less because of the held-back block.
          int num2 = InSize;
          int num3 = (this.FTail == null ? 0 : ((System.Array) this.FTail).Length);
          int Size = num2 + num3;
          num1 = Size - Size % this.FBlockSize;
        }
        if (OutBuffer == null || OutSize == 0)
        {
          if (num1 == 0)
            OutSize = 1;
          else
            OutSize = num1;
        }
        else
        {
          if (OutSize < num1)
            throw new EElSymmetricCryptoError(88080, "Buffer too small");
          // Size counters change only on real work, not on size queries.
          if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCCM)
          {
            if (this.FAssociatedData)
              this.FAEADASize += (long) InSize;
            else
              this.FAEADPSize += (long) InSize;
          }
          else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmGCM)
          {
            if (this.FAssociatedData)
              this.FGCMCtx.ASize += (ulong) InSize;
            else
              this.FGCMCtx.PSize += (ulong) InSize;
          }
          if (this.IsStreamCipher)
          {
            this.DecryptStreamBlock(InBuffer, InIndex, ref OutBuffer, OutIndex, InSize);
            OutSize = InSize;
          }
          else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8 || this.FMode == TSBBuiltInSymmetricCryptoMode.cmCTR)
          {
            this.FInternalDecryptFunction(InBuffer, InIndex, ref OutBuffer, OutIndex, InSize);
            OutSize = InSize;
          }
          else if (this.FMode == TSBBuiltInSymmetricCryptoMode.cmCCM || this.FMode == TSBBuiltInSymmetricCryptoMode.cmGCM)
          {
            // All input is appended to FTail whatever its length, so FTail grows with the whole
            // ciphertext until the operation is finished.
            int tailSize = this.FTail == null ? 0 : ((System.Array) this.FTail).Length;
            SBUtils.__Global.SetLength(ref this.FTail, tailSize + InSize);
            SBUtils.__Global.SBMove(InBuffer, InIndex, this.FTail, tailSize, InSize);
            OutSize = 0;
          }
          else
          {
            // Index counts bytes actually written to OutBuffer and becomes OutSize at the end.
            int tailSize = this.FTail == null ? 0 : ((System.Array) this.FTail).Length;
            int Index = 0;
            uint Index1 = (uint) InIndex;
            uint Index2 = (uint) OutIndex;
            int num2;
            // Input that doesn't complete a block is only buffered.
            if (InSize + tailSize < this.FBlockSize)
            {
              SBUtils.__Global.SetLength(ref this.FTail, tailSize + InSize);
              SBUtils.__Global.SBMove(InBuffer, (int) Index1, this.FTail, tailSize, InSize);
              num2 = 0;
            }
            else if (tailSize > 0)
            {
              // The buffered partial block is completed from the new input and decrypted first.
              SBUtils.__Global.SetLength(ref this.FTail, this.FBlockSize);
              int num4 = this.FBlockSize - tailSize;
              SBUtils.__Global.SBMove(InBuffer, (int) Index1, this.FTail, tailSize, num4);
              // With padding, the previously held block is emitted, since a newer block now
              // exists, and the completed block takes its place in FPadBytes.
              if (this.FPadding != TSBBuiltInSymmetricCipherPadding.cpNone)
              {
                if ((this.FPadBytes == null ? 0 : ((System.Array) this.FPadBytes).Length) > 0)
                {
                  SBUtils.__Global.SBMove(this.FPadBytes, 0, (byte[]) OutBuffer, (int) Index2, this.FBlockSize);
                  Index += this.FBlockSize;
                }
                else
                  SBUtils.__Global.SetLength(ref this.FPadBytes, this.FBlockSize);
                // The decrypt handler writes into FPadBytes instead of OutBuffer, so this block
                // stays hidden until more data arrives or the finishing call removes its padding.
                this.FInternalDecryptFunction(this.FTail, 0, ref this.FPadBytes, 0, this.FBlockSize);
              }
              else
              {
                this.FInternalDecryptFunction(this.FTail, 0, ref OutBuffer, (int) Index2, this.FBlockSize);
                Index += this.FBlockSize;
              }
              Index1 += (uint) num4;
              Index2 += (uint) Index;
              // Whole blocks and the new tail are counted from the input remaining after the bytes
              // used to fill the block.
              num2 = (InSize - num4) / this.FBlockSize;
              SBUtils.__Global.SetLength(ref this.FTail, (InSize - num4) % this.FBlockSize);
              if ((this.FTail == null ? 0 : ((System.Array) this.FTail).Length) > 0)
                SBUtils.__Global.SBMove(InBuffer, (int) Index1 + num2 * this.FBlockSize, this.FTail, 0, (this.FTail == null ? 0 : ((System.Array) this.FTail).Length));
            }
            else
            {
              // With no buffered bytes, the whole blocks start at InIndex and any remainder
              // becomes the new FTail.
              uint Index3 = (uint) InIndex;
              num2 = InSize / this.FBlockSize;
              SBUtils.__Global.SetLength(ref this.FTail, InSize % this.FBlockSize);
              if ((this.FTail == null ? 0 : ((System.Array) this.FTail).Length) > 0)
                SBUtils.__Global.SBMove(InBuffer, (int) Index3 + num2 * this.FBlockSize, this.FTail, 0, (this.FTail == null ? 0 : ((System.Array) this.FTail).Length));
            }
            if (num2 > 0)
            {
              // Padded path: emit the held block if one exists, decrypt all but the last new block
              // directly to output, then decrypt the last into FPadBytes. For example the first
              // 48-byte call with 16-byte blocks writes 32 bytes and holds 16; a following 32-byte
              // call writes the held 16 plus 16 more and holds the newest block.
              if (this.FPadding != TSBBuiltInSymmetricCipherPadding.cpNone)
              {
                if ((this.FPadBytes == null ? 0 : ((System.Array) this.FPadBytes).Length) > 0)
                {
                  SBUtils.__Global.SBMove(this.FPadBytes, 0, (byte[]) OutBuffer, (int) Index2, this.FBlockSize);
                  Index2 += (uint) this.FBlockSize;
                  Index += this.FBlockSize;
                }
                else
                  SBUtils.__Global.SetLength(ref this.FPadBytes, this.FBlockSize);
                // With a single new block nothing is written directly, and that block replaces the
                // held one.
                if (num2 > 1)
                {
                  this.FInternalDecryptFunction(InBuffer, (int) Index1, ref OutBuffer, (int) Index2, (num2 - 1) * this.FBlockSize);
                  Index1 += (uint) ((num2 - 1) * this.FBlockSize);
                  Index += (num2 - 1) * this.FBlockSize;
                }
                // Index1 has already moved past the blocks written out, so this decrypts the
                // newest block.
                this.FInternalDecryptFunction(InBuffer, (int) Index1, ref this.FPadBytes, 0, this.FBlockSize);
              }
              else
              {
                this.FInternalDecryptFunction(InBuffer, (int) Index1, ref OutBuffer, (int) Index2, num2 * this.FBlockSize);
                Index += num2 * this.FBlockSize;
              }
            }
            // OutSize is what was actually written, which can be less than the estimate because of
            // the held-back block.
            OutSize = Index;
          }
        }
      }
    }

    /// <summary>
    /// Overridable metaclass lookup; GetIsStreamCipher relies on it, so a derived class whose
    /// metaclass differs answers through its own.
    /// </summary>
    public virtual TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
    {
      return TElBuiltInSymmetricCrypto.MetaClass.fInstance;
    }

    /// <summary>
    /// Assigning runs SetKeyMaterial's validation and may fix the block and key sizes; it does not
    /// reinitialize an operation already started.
    /// </summary>
    public TElCustomCryptoKey KeyMaterial
    {
      get
      {
        return this.FKeyMaterial;
      }
      set
      {
        this.SetKeyMaterial(value);
      }
    }

    /// <summary>
    /// Setting goes through SetAssociatedData, which accepts only GCM and CCM and may flush
    /// buffered associated data through the handler.
    /// </summary>
    public bool AssociatedData
    {
      get
      {
        return this.FAssociatedData;
      }
      set
      {
        this.SetAssociatedData(value);
      }
    }

    public long AssociatedDataSize
    {
      get
      {
        return this.FAssociatedDataSize;
      }
      set
      {
        this.FAssociatedDataSize = value;
      }
    }

    public long PayloadSize
    {
      get
      {
        return this.FPayloadSize;
      }
      set
      {
        this.FPayloadSize = value;
      }
    }

    public byte[] Nonce
    {
      get
      {
        return this.FNonce;
      }
      set
      {
        this.SetNonce(value);
      }
    }

    /// <summary>
    /// Stored without validation; the constructor starts it at the block size known then.
    /// </summary>
    public int TagSize
    {
      get
      {
        return this.FTagSize;
      }
      set
      {
        this.FTagSize = value;
      }
    }

    public TSBBuiltInSymmetricCryptoMode Mode
    {
      get
      {
        return this.FMode;
      }
    }

    public int BlockSize
    {
      get
      {
        return this.FBlockSize;
      }
    }

    public int KeySize
    {
      get
      {
        return this.FKeySize;
      }
    }

    /// <summary>
    /// Stored without a range check; an unrecognized value surfaces as 88076 from
    /// EstimatedOutputSize or AddPadding.
    /// </summary>
    public TSBBuiltInSymmetricCipherPadding Padding
    {
      get
      {
        return this.FPadding;
      }
      set
      {
        this.FPadding = value;
      }
    }

    /// <summary>
    /// Read at every counter step, so it must be set before encryption or decryption starts in
    /// order to keep the keystream consistent.
    /// </summary>
    public bool CTRLittleEndian
    {
      get
      {
        return this.FCTRLittleEndian;
      }
      set
      {
        this.FCTRLittleEndian = value;
      }
    }

    /// <summary>
    /// Evaluated on every access through the virtual GetIsStreamCipher, including inside the
    /// constructor.
    /// </summary>
    public bool IsStreamCipher
    {
      get
      {
        return this.GetIsStreamCipher();
      }
    }

    /// <summary>
    /// Handlers are combined into one multicast delegate, so adding the same handler twice makes it
    /// run twice per report.
    /// </summary>
    public event TSBProgressEvent OnProgress
    {
      add
      {
        this.FOnProgress = (TSBProgressEvent) Delegate.Combine((Delegate) this.FOnProgress, (Delegate) value);
      }
      remove
      {
        this.FOnProgress = (TSBProgressEvent) Delegate.Remove((Delegate) this.FOnProgress, (Delegate) value);
      }
    }

    /// <summary>
    /// Class-level descriptor with one shared instance; the base answers report no supported
    /// algorithms, no stream cipher and zero default lengths, and the factory methods build
    /// TElBuiltInSymmetricCrypto through its constructors.
    /// </summary>
    public class MetaClass
    {
      /// <summary>
      /// Created once by the static constructor and shared by all instances and by the static
      /// helpers of the outer class.
      /// </summary>
      internal static readonly TElBuiltInSymmetricCrypto.MetaClass fInstance;

      public MetaClass()
      {
      }

      public static TElBuiltInSymmetricCrypto.MetaClass Instance
      {
        get
        {
          return fInstance;
        }
      }

      public virtual Type ActualType
      {
        get
        {
          return typeof (TElBuiltInSymmetricCrypto);
        }
      }

      static MetaClass()
      {
        fInstance = new TElBuiltInSymmetricCrypto.MetaClass();
      }

      /// <summary>
      /// All three support checks answer false here, whatever the identifier.
      /// </summary>
      protected internal virtual bool IsAlgorithmSupported(int AlgID)
      {
        return false;
      }

      protected internal virtual bool IsAlgorithmSupported(int AlgID, int MacAlgID)
      {
        return false;
      }

      protected internal virtual bool IsAlgorithmSupported(byte[] AlgOID)
      {
        return false;
      }

      protected internal virtual bool StreamCipher()
      {
        return false;
      }

      /// <summary>
      /// Both lookups report 0 for the key and block lengths, whatever the identifier.
      /// </summary>
      protected internal virtual void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
      {
        KeyLen = 0;
        BlockLen = 0;
      }

      protected internal virtual void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
      {
        KeyLen = 0;
        BlockLen = 0;
      }

      /// <summary>
      /// The identifier-based factories call the constructors that throw 88081, so only the
      /// mode-only factory returns an instance.
      /// </summary>
      public virtual object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
      {
        return (object) new TElBuiltInSymmetricCrypto(AlgID, Mode);
      }

      public virtual object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
      {
        return (object) new TElBuiltInSymmetricCrypto(AlgOID, Mode);
      }

      public virtual object @new(TSBBuiltInSymmetricCryptoMode Mode)
      {
        return (object) new TElBuiltInSymmetricCrypto(Mode);
      }
    }
  }
}
