/*
 * Provides the processing units that ZIP entry data passes through. There are Deflate/Deflate64,
 * LZMA and BZip2 compressors and decompressors, a traditional zip encryptor, a decryptor that
 * holds password and header state, and a base for strong encryption that maps algorithm
 * identifiers to symmetric ciphers. Each unit follows the lifecycle inherited from
 * TElZipProcessingUnit: InitializeProcessing builds a codec or key context, ProcessBlock runs once
 * per chunk of data, and FinalizeProcessing flushes and releases that context before base
 * finalization. Results leave through DoOutputData, and the codec units accumulate the CRC-32 of
 * the uncompressed bytes through UpdateCRC32. The Deflate, BZip2 and encryption units read their
 * settings in InitializeProcessing, so those settings must be assigned before it runs.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBPKCS12;
using SBStrUtils;
using SBCRC;

namespace SBArcZip
{
    /// <summary>
    /// Inflates raw Deflate or Deflate64 data pushed to it block by block. Decoded bytes come back
    /// through DecomprOutput, so the CRC is taken over the decompressed output rather than over the
    /// compressed input.
    /// </summary>
    [ComVisible(true)]
    public class TElZipDeflateDecompressingUnit : TElZipProcessingUnit
    {

        /// <summary>
        /// Decoder state carried across ProcessBlock calls; it is created in InitializeProcessing
        /// and released in FinalizeProcessing.
        /// </summary>
        protected SBZlib.TZlibContext FZLibCtx;
        /// <summary>
        /// Read only in InitializeProcessing, so changing it mid-run has no effect until the next
        /// initialization.
        /// </summary>
        protected bool FDeflate64;

        /// <summary>
        /// Output callback handed to DecompressEx; it updates the CRC and forwards the first Size
        /// bytes of Buffer, and always returns true.
        /// </summary>
        protected bool DecomprOutput(byte[] Buffer, int Size, Object Param)
        {
            UpdateCRC32(Buffer, 0, Size);
            DoOutputData(Buffer, 0, Size);
            return true;
        }

        public TElZipDeflateDecompressingUnit()
        {
            FDeflate64 = false;
        }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            // The flag picks between two separate initializers for the shared context, so a run
            // decodes as either Deflate or Deflate64, never both.
            if (FDeflate64)
            {
                SBZlib.__Global.InitializeDecompressionEx64(ref FZLibCtx, false);
            }
            else
            {
                SBZlib.__Global.InitializeDecompressionEx(ref FZLibCtx, false);
            }
        }

        public override void ProcessBlock(byte[] Buffer, int Index,
            ref int Size)
        {
            byte[] tmpBuf = null;

            // Empty blocks leave the decoder untouched.
            if (Size > 0)
            {
                // DecompressEx takes no start offset, so a block that begins past index 0 is first
                // copied into its own array; for example, Index 10 and Size 100 copy
                // Buffer[10..109].
                if (Index > 0)
                {
                    tmpBuf = SBStrUtils.__Global.Copy(Buffer, Index, Size);
                    SBZlib.__Global.DecompressEx(ref FZLibCtx, tmpBuf, 
                        (uint)Size,
                        new SBZlib.TSBZLibOutputFunc(DecomprOutput), null);
                    // The temporary copy is released once the decoder has consumed it.
                    SBUtils.__Global.ReleaseArray(ref tmpBuf);
                }
                else
                {
                    SBZlib.__Global.DecompressEx(ref FZLibCtx, Buffer, (uint)Size,
                        new SBZlib.TSBZLibOutputFunc(DecomprOutput), null);
                }
            }
        }

        /// <summary>
        /// Only the decoder state is released here; unlike the compressor, nothing is emitted at
        /// finalization.
        /// </summary>
        public override void FinalizeProcessing()
        {
            SBZlib.__Global.FinalizeDecompressionEx(ref FZLibCtx);
            base.FinalizeProcessing();
        }

        public bool Deflate64
        {
            get
            {
                return FDeflate64;
            }

            set
            {
                FDeflate64 = value;
            }
        }
    }

    /// <summary>
    /// Deflates incoming blocks with a zlib context. The CRC is taken over the uncompressed input,
    /// compressed bytes are emitted after each block, and whatever zlib still holds is flushed in
    /// FinalizeProcessing.
    /// </summary>
    [ComVisible(true)]
    public class TElZipDeflateCompressingUnit: TElZipProcessingUnit
    {

        protected SBZlib.TZlibContext FZLibCtx;
        /// <summary>
        /// Level handed to zlib at initialization; the constructor sets it to 6.
        /// </summary>
        protected uint FCompressionLevel;
        protected bool FDeflate64;

        public TElZipDeflateCompressingUnit()
        {
            FCompressionLevel = 6;
            FDeflate64 = false;
        }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            // The two modes differ only in the window-bits argument: 15 for standard Deflate (a 32
            // KB window) and 16 for Deflate64.
            if (!FDeflate64)
            {
                SBZlib.__Global.InitializeCompressionEx(ref FZLibCtx,
                    (int)FCompressionLevel, 15);
            }
            else
            {
                SBZlib.__Global.InitializeCompressionEx(ref FZLibCtx,
                    (int)FCompressionLevel, 16);
            }
        }

        public override void ProcessBlock(byte[] Buffer, int Index,
            ref int Size)
        {
            byte[] OutBuffer = null;

            uint OutputSize;

            if (Size > 0)
            {
                // The CRC covers the plain input, taken before compression.
                UpdateCRC32(Buffer, Index, Size);

                // The output buffer is the input size plus 33,280 bytes of headroom; for example,
                // Size 1000 gives 34,280 bytes. CompressEx then sets OutputSize to the number of
                // bytes it actually wrote.
                OutputSize = (uint)(Size + 32768 + 512);
                SBUtils.__Global.SetLength(ref OutBuffer, (int)OutputSize);

                // CompressEx takes no start offset either, so an offset block is copied to a fresh
                // array first.
                if (Index > 0)
                {
                    byte[] tmpBuf = null;

                    tmpBuf = SBStrUtils.__Global.Copy(Buffer, Index, Size);
                    SBZlib.__Global.CompressEx(ref FZLibCtx, tmpBuf, (uint)Size, ref OutBuffer,
                        ref OutputSize, false);
                    SBUtils.__Global.ReleaseArray(ref tmpBuf);
                }
                else
                {
                    SBZlib.__Global.CompressEx(ref FZLibCtx, Buffer, (uint)Size, ref OutBuffer,
                        ref OutputSize, false);
                }

                // Only the OutputSize bytes that were produced are passed on, not the whole
                // allocated buffer.
                DoOutputData(OutBuffer, 0, (int)OutputSize);
                SBUtils.__Global.ReleaseArray(ref OutBuffer);
            }
        }

        public override void FinalizeProcessing()
        {
            byte[] OutBuffer = null;
            uint OutputSize;

            // Finalization flushes the compressor's remaining data into a 64 KB buffer, and
            // OutputSize comes back as the count written.
            OutputSize = 65536;
            SBUtils.__Global.SetLength(ref OutBuffer, (int)OutputSize);
            
            SBZlib.__Global.FinalizeCompressionEx(ref FZLibCtx, ref OutBuffer, ref OutputSize);
            DoOutputData(OutBuffer, 0, (int)OutputSize);
            SBUtils.__Global.ReleaseArray(ref OutBuffer);

            // The flushed bytes are emitted before base finalization runs.
            base.FinalizeProcessing();
        }

        /// <summary>
        /// Takes effect at the next InitializeProcessing, because that is where it is passed to
        /// zlib.
        /// </summary>
        public uint CompressionLevel
        {
            get
            {
                return FCompressionLevel;
            }

            set
            {
                FCompressionLevel = value;
            }
        }

        public bool Deflate64
        {
            get
            {
                return FDeflate64;
            }

            set
            {
                FDeflate64 = value;
            }
        }

    }

    /// <summary>
    /// Decodes LZMA data. The decoder is initialized with the entry's file size from
    /// ProcessingEntry, so the entry must be assigned before InitializeProcessing.
    /// </summary>
    [ComVisible(true)]
    public class TElZipLzmaDecompressingUnit : TElZipProcessingUnit
    {
        protected SBLzma.TLzmaContext FLzmaCtx;
        
        /// <summary>
        /// Receives decoded bytes from the LZMA decoder; it updates the CRC and forwards the first
        /// Size bytes of Buffer.
        /// </summary>
        protected void DecomprOutput(byte[] Buffer, int index, int Size)
        {
            UpdateCRC32(Buffer, 0, Size);
            DoOutputData(Buffer, 0, Size);
        }

        public TElZipLzmaDecompressingUnit()
        {
        }

        public override void InitializeProcessing()
        {
            TElZipLzmaDecompressingUnit ElZipLzmaDecompressingUnit = this;
            base.InitializeProcessing();
            // The entry's file size is handed to the decoder together with the fresh context.
            SBLzma.__Global.InitializeDecompression(ref FLzmaCtx,
                ElZipLzmaDecompressingUnit.ProcessingEntry.GetFileSize());
        }

        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            if (Size > 0)
            {
                // Each non-empty block goes to the decoder, which calls DecomprOutput as output
                // becomes available.
                SBLzma.__Global.Decompress(ref FLzmaCtx, Buffer, (uint)Size, 
                    new SBLzma.TSBLzmaOutputFunc(DecomprOutput));
            }
        }

        public override void FinalizeProcessing()
        {
            SBLzma.__Global.FinalizeDecompression(ref FLzmaCtx);
            base.FinalizeProcessing();
        }
    }

    /// <summary>
    /// Compresses with LZMA in pull mode. Instead of consuming the block given to ProcessBlock, it
    /// rewinds InputStream and lets the encoder read through DoInputData, which also feeds the CRC.
    /// Output goes through the delegate held in DoOutput.
    /// </summary>
    [ComVisible(true)]
    public class TElZipLzmaCompressingUnit : TElZipProcessingUnit
    {
        protected SBLzma.TLzmaContext FLzmaCtx;
        protected System.IO.Stream FInputStream;
        /// <summary>
        /// Delegates exposed to the encoder; the constructor points input at DoInputData and output
        /// at the base DoOutputData.
        /// </summary>
        protected TSBLzmaOnProgressFunc DoProgressFunc;
        protected SBLzma.TSBLzmaInputFunc DoInputFunc;
        protected SBLzma.TSBLzmaOutputFunc DoOutputFunc;
        protected uint FCompressionLevel;

        public TElZipLzmaCompressingUnit()
        {
            TElZipLzmaCompressingUnit ElZipLzmaCompressingUnit = this;
            ElZipLzmaCompressingUnit.DoInput = new SBLzma.TSBLzmaInputFunc(DoInputData);
            ElZipLzmaCompressingUnit.DoOutput = new SBLzma.TSBLzmaOutputFunc(DoOutputData);

            // The default level for this unit is 5.
            FCompressionLevel = 5;
        }

        /// <summary>
        /// Only the reference to the stream is dropped; the stream itself is not closed here.
        /// </summary>
        public override void Destroy()
        {
            FInputStream = null;
            base.Destroy();
        }

        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            TElZipLzmaCompressingUnit ElZipLzmaCompressingUnit = this;
            if (Size > 0)
            {
                // The whole input is read from the start of the stream in one Compress call, so
                // InputStream must be set and seekable, or assigning Position throws.
                ElZipLzmaCompressingUnit.InputStream.Position = 0;
                SBLzma.__Global.Compress(ref FLzmaCtx);
                // Size is overwritten with the entry's file size, so the caller sees the full
                // entry length as consumed whatever block size it passed; for example, a 1 MB
                // entry reports 1,048,576.
                Size = (int)ElZipLzmaCompressingUnit.ProcessingEntry.GetFileSize();
            }
        }

        public override void FinalizeProcessing()
        {
            SBLzma.__Global.FinalizeCompression(ref FLzmaCtx);
            base.FinalizeProcessing();
        }

        /// <summary>
        /// Pull callback for the encoder. It reads up to Size bytes into Buffer at index and
        /// updates the CRC with the count actually read. It returns 0 when no stream is set or the
        /// stream is exhausted.
        /// </summary>
        public int DoInputData(byte[] Buffer, int index, int Size)
        {
            TElZipLzmaCompressingUnit ElZipLzmaCompressingUnit = this;
            int result = 0;
            if (ElZipLzmaCompressingUnit.InputStream != null)
            {
                result = ElZipLzmaCompressingUnit.InputStream.Read(Buffer, index, Size);
                UpdateCRC32(Buffer, index, result);
            }
            return result;
        }

        public uint CompressionLevel
        {
            get
            {
                return FCompressionLevel;
            }

            set
            {
                FCompressionLevel = value;
            }
        }

        /// <summary>
        /// Must be assigned before ProcessBlock, which repositions and reads it.
        /// </summary>
        public System.IO.Stream InputStream
        {
            get
            {
                return FInputStream;
            }

            set
            {
                FInputStream = value;
            }
        }

        public TSBLzmaOnProgressFunc DoProgress
        {
            get
            {
                return DoProgressFunc;
            }

            set
            {
                DoProgressFunc = value;
            }
        }

        public SBLzma.TSBLzmaInputFunc DoInput
        {
            get
            {
                return DoInputFunc;
            }

            set
            {
                DoInputFunc = value;
            }
        }

        public SBLzma.TSBLzmaOutputFunc DoOutput
        {
            get
            {
                return DoOutputFunc;
            }

            set
            {
                DoOutputFunc = value;
            }
        }
    }

    /// <summary>
    /// Decompresses BZip2 data. Decoded bytes flow through DecomprOutput, which updates the CRC and
    /// forwards them, honouring their start index.
    /// </summary>
    [ComVisible(true)]
    public class TElZipBZip2DecompressingUnit : TElZipProcessingUnit
    {
        protected SBBzip2.TBzip2Context FBZip2Ctx;
        protected uint FCompressionLevel;

        protected bool DecomprOutput(byte[] Buffer, int StartIndex, int Size,
			Object Param)
        {
            UpdateCRC32(Buffer, StartIndex, Size);
            DoOutputData(Buffer, StartIndex, Size);
            return true;
        }

        public TElZipBZip2DecompressingUnit()
        {
        }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            SBBzip2.__Global.InitializeDecompression(ref FBZip2Ctx, (uint)0, false);
        }

        public override void ProcessBlock(byte[] Buffer, int Index,
            ref int Size)
        {
            if (Size > 0)
            {
                // The library accepts a start index, so unlike the Deflate unit the block is
                // passed in place without copying.
                SBBzip2.__Global.Decompress(ref FBZip2Ctx, Buffer, Index, (uint)Size,
                    new SBBzip2.TSBBzip2OutputFunc(DecomprOutput), null);
            }
        }

        public override void FinalizeProcessing()
        {
            // Finalization can still deliver decoded bytes, so the same output callback is
            // supplied here as well.
            SBBzip2.__Global.FinalizeDecompression(ref FBZip2Ctx,
                new SBBzip2.TSBBzip2OutputFunc(DecomprOutput), null);
            base.FinalizeProcessing();
        }
    }

    /// <summary>
    /// Compresses with BZip2. The CRC is computed on the input in ProcessBlock, while ComprOutput
    /// only forwards compressed bytes.
    /// </summary>
    [ComVisible(true)]
    public class TElZipBZip2CompressingUnit : TElZipProcessingUnit
    {
        protected SBBzip2.TBzip2Context FBZip2Ctx;
        protected uint FCompressionLevel;

        protected bool ComprOutput(byte[] Buffer, int StartIndex, int Size, Object Param)
        {
            DoOutputData(Buffer, StartIndex, Size);
            return true;
        }

        public TElZipBZip2CompressingUnit()
        {
            // The constructor sets the default level to 9, which is passed to the library at
            // initialization.
            FCompressionLevel = 9;
        }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            SBBzip2.__Global.InitializeCompression(ref FBZip2Ctx, (int)FCompressionLevel,
                (uint)0, 30);
        }
        
        public override void ProcessBlock(byte[] Buffer, int Index, 
            ref int Size)
        {
            if (Size > 0)
            {
                // The CRC is taken over the input at its real offset before the data is
                // compressed.
                UpdateCRC32(Buffer, Index, Size);
                SBBzip2.__Global.Compress(ref FBZip2Ctx, Buffer, Index, (uint)Size,
                    new SBBzip2.TSBBzip2OutputFunc(ComprOutput), null);
            }
        }

        public override void FinalizeProcessing()
        {
            // Flushes the remaining compressed data through the same callback before base
            // finalization.
            SBBzip2.__Global.FinalizeCompression(ref FBZip2Ctx,
                new SBBzip2.TSBBzip2OutputFunc(ComprOutput), null);
            base.FinalizeProcessing();
        }

        public uint CompressionLevel
        {
            get
            {
                return FCompressionLevel;
            }

            set
            {
                FCompressionLevel = value;
            }
        }
    }

    /// <summary>
    /// Applies traditional zip encryption. Keys are derived from Password in InitializeProcessing,
    /// a 12-byte encrypted header is emitted once before any entry data, and each block is then
    /// encrypted in order with the same running key state.
    /// </summary>
    [ComVisible(true)]
    public class TElZipOldStyleEncryptingUnit : TElZipProcessingUnit
    {
        protected SBZipUtils.TSBZIPEncryptionContext FCtx;
        protected string FPassword;
        /// <summary>
        /// Tracks whether the header for the current run has gone out; it is reset in
        /// InitializeProcessing.
        /// </summary>
        protected bool FHeaderWritten;
        protected TSBZipPasswordNeededEvent FOnPasswordNeeded;

        public TElZipOldStyleEncryptingUnit()
        {
            FPassword = "";
            FHeaderWritten = false;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FPassword);
            base.Destroy();
        }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            // A FIPS-compliant provider manager makes this scheme unavailable, so initialization
            // throws before any key state is built.
            if (FCryptoProviderManager != null &&
				FCryptoProviderManager is SBCryptoProvManager.TElFIPSCompliantCryptoProviderManager)
            {
                throw new SBZipUtils.EElZipError(124956,
                    "Old-style encryption is not available in FIPS mode");
            }
            
            SBZipUtils.__Global.ZipInitializeEncryption(ref FCtx);
            // The password bytes seed the keys; a null byte array is treated as zero length.
            byte[] tmpStr = SBUtils.__Global.BytesOfString(FPassword);
            SBZipUtils.__Global.ZipUpdateKeys(ref FCtx, tmpStr, 0, ((tmpStr != null) ? tmpStr.Length : 0));
            SBUtils.__Global.ReleaseArray(ref tmpStr, true);
            // Re-initialization starts a new entry, which needs its own header.
            FHeaderWritten = false;
        }

        public override void ProcessBlock(byte[] Buffer, int Index,
            ref int Size)
        {
            TElZipOldStyleEncryptingUnit ElZipOldStyleEncryptingUnit = this;
            byte[] Header = null;
            byte[] OutBuffer = null;

            // The header must precede the first data bytes, so it is written on the first call
            // even when that call carries no data.
            if (!FHeaderWritten)
            {
                SBUtils.__Global.SetLength(ref Header, 12);
                SBUtils.__Global.SetLength(ref OutBuffer, 12);

                SBRandom.__Global.SBRndGenerate(Header, 0, 12);
                // Traditional zip encryption stores a 12-byte random header whose last bytes are
                // checked on decryption. For entries that need version 2.0 or later, only byte 11
                // carries the high byte of the CRC. For older entries, bytes 10 and 11 carry the
                // top two CRC bytes (for CRC 0xAABBCCDD, Header[10]=0xBB and Header[11]=0xAA). So
                // the CRC must already be set on the entry before the first block arrives.
                if (ElZipOldStyleEncryptingUnit.ProcessingEntry.VersionToExtract >= 20)
                	Header[11] = (byte)(ElZipOldStyleEncryptingUnit.ProcessingEntry.CRC32 >> 24);
                else
                {
                	Header[10] = (byte)((ElZipOldStyleEncryptingUnit.ProcessingEntry.CRC32 >> 16) & 0xff);
                	Header[11] = (byte)(ElZipOldStyleEncryptingUnit.ProcessingEntry.CRC32 >> 24);
                }

                // Encrypting the header advances the key state, so the data encrypted afterwards
                // depends on it; header and data cannot be reordered.
                SBZipUtils.__Global.ZipEncrypt(ref FCtx, Header, 0, 12, ref OutBuffer, 0);
                DoOutputData(OutBuffer, 0, 12);
                FHeaderWritten = true;
                SBUtils.__Global.ReleaseArray(ref Header);
                SBUtils.__Global.ReleaseArray(ref OutBuffer);
            }

            if (Size > 0)
            {
                // Ciphertext goes to a fresh buffer starting at offset 0, read from Buffer
                // starting at Index, and exactly Size bytes are emitted.
                SBUtils.__Global.SetLength(ref OutBuffer, Size);
                SBZipUtils.__Global.ZipEncrypt(ref FCtx, Buffer, Index, Size, ref OutBuffer, 0);
                DoOutputData(OutBuffer, 0, Size);
                SBUtils.__Global.ReleaseArray(ref OutBuffer);
            }
        }

        public override void FinalizeProcessing()
        {
            byte[] Buffer = null;

            // An entry that never received a block still needs its header, so an empty call to
            // ProcessBlock writes it with no data.
            if (!FHeaderWritten)
            {
                int Size = 0;
                SBUtils.__Global.SetLength(ref Buffer, 0);
                ProcessBlock(Buffer, 0, ref Size);
            }
            base.FinalizeProcessing();
        }

        public string Password
        {
            get
            {
                return FPassword;
            }

            set
            {
                FPassword = value;
            }
        }

        public TSBZipPasswordNeededEvent OnPasswordNeeded
        {
            get
            {
                return FOnPasswordNeeded;
            }

            set
            {
                FOnPasswordNeeded = value;
            }
        }
    }

    /// <summary>
    /// Holds the state for traditional zip decryption: the password, a buffer for header bytes, a
    /// flag for whether the header has been read, and a switch for skipping the password check.
    /// InitializeProcessing rejects FIPS mode and clears the header state for each run.
    /// </summary>
    [ComVisible(true)]
    public class TElZipOldStyleDecryptingUnit : TElZipProcessingUnit
    {
        protected SBZipUtils.TSBZIPEncryptionContext FCtx;
        protected string FPassword;
        protected byte[] FHeaderData;
        protected bool FHeaderRead;
        protected bool FIgnorePasswordCheck;
        protected TSBZipPasswordNeededEvent FOnPasswordNeeded;

        /// <summary>
        /// A non-empty Password takes precedence and the event is not raised. With neither a
        /// Password nor a handler, an empty passphrase is returned with Cancel set. A supplied
        /// password is returned with Cancel cleared.
        /// </summary>
        protected void DoPasswordNeeded(Object Param, ref string Passphrase, ref bool Cancel)
        {
            string tmpStr = FPassword;
            if ((tmpStr != null ? tmpStr.Length : 0) > 0)
            {
                Passphrase = FPassword;
                Cancel = false;
            }
			else if (FOnPasswordNeeded != null)
				FOnPasswordNeeded(this, Param, ref Passphrase, ref Cancel);
			else
			{
				Passphrase = "";
                Cancel = true;
			}
        }

        public TElZipOldStyleDecryptingUnit()
        {
            FIgnorePasswordCheck = false;
            FPassword = "";
            FHeaderRead = false;
            // Starts with an empty header buffer so the first run has nothing left over.
            FHeaderData = SBUtils.__Global.EmptyArray();
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FHeaderData);
            SBUtils.__Global.ReleaseString(ref FPassword);

            base.Destroy();
        }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            if (FCryptoProviderManager != null && FCryptoProviderManager is SBCryptoProvManager.TElFIPSCompliantCryptoProviderManager)
            {
                throw new SBZipUtils.EElZipError(124956,
                    "Old-style encryption is not available in FIPS mode");
            }
            // The header buffer and flag are cleared so each entry reads its own header.
            SBUtils.__Global.SetLength(ref FHeaderData, 0);
            FHeaderRead = false;
        }

        public override void FinalizeProcessing()
        {
            base.FinalizeProcessing();
        }

        public string Password
        {
            get
            {
                return FPassword;
            }

            set
            {
                FPassword = value;
            }
        }


        /// <summary>
        /// Read-only view of whether the header has been consumed in the current run.
        /// </summary>
        public bool HeaderRead
        {
            get
            {
                return FHeaderRead;
            }
        }

        public bool IgnorePasswordCheck
        {
            get
            {
                return FIgnorePasswordCheck;
            }

            set
            {
                FIgnorePasswordCheck = value;
            }
        }

        public TSBZipPasswordNeededEvent OnPasswordNeeded
        {
            get
            {
                return FOnPasswordNeeded;
            }

            set
            {
                FOnPasswordNeeded = value;
            }
        }

    }

	[ComVisible(true)]
	public partial class TElZipStrongEncryptionBaseUnit : TElZipProcessingUnit
	{
		/// <summary>
		/// Password used by DoPasswordNeeded; when it is empty, the handler or cancellation
		/// decides.
		/// </summary>
		protected string FPassword;
        protected TSBZipPasswordNeededEvent FOnPasswordNeeded;

        /// <summary>
        /// Maps an algorithm identifier to a cipher created by a factory that uses this unit's
        /// provider manager. Seven identifiers select CBC mode, three use the factory default mode,
        /// and any other identifier yields null, so callers must check the result. The factory is
        /// freed in finally even if creation throws; the returned cipher is not freed here.
        /// </summary>
        protected SBSymmetricCrypto.TElSymmetricCrypto ZipCipherInstance(uint Algorithm)
        {
            SBSymmetricCrypto.TElSymmetricCryptoFactory CipherFactory;

            CipherFactory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			CipherFactory.CryptoProviderManager = FCryptoProviderManager;
            SBSymmetricCrypto.TElSymmetricCrypto Result;
            try
            {
                switch (Algorithm)
                {
                    case 26113:
						Result = CipherFactory.CreateInstance(
							28674,
							SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
                        break;

                    case 26114:
                        Result = CipherFactory.CreateInstance(
                            28676,
                            SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
                        break;

                    case 26115:
                        Result = CipherFactory.CreateInstance(
                            28675,
                            SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
                        break;

                    case 26126:
                        Result = CipherFactory.CreateInstance(
                            28677,
                            SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
                        break;

                    case 26127:
                        Result = CipherFactory.CreateInstance(
                            28678,
                            SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
                        break;

                    case 26128:
                        Result = CipherFactory.CreateInstance(
                            28679,
                            SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
                        break;

                    // This identifier resolves to the same factory identifier and mode as 26114.
                    case 26370:
                        Result = CipherFactory.CreateInstance(
                            28676,
                            SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
                        break;

                    case 26400:
                        Result = CipherFactory.CreateInstance(
                            28688,
                            SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
                        break;

                    case 26401:
                        Result = CipherFactory.CreateInstance(
                            28689,
                            SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
                        break;

                    case 26625:
                        Result = CipherFactory.CreateInstance(
                            28673,
                            SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
                        break;

                    default:
                        Result = null;
                        break;
                }
            }
			finally
			{
				// The factory is passed as an object because FreeAndNil takes an object by
				// reference.
				object FactoryObj = CipherFactory;
				SBUtils.__Global.FreeAndNil(ref FactoryObj);
			}
            return Result;
        }


        /// <summary>
        /// Resolves a passphrase with the same precedence as the decrypting unit. When the handler
        /// runs, it receives this unit as sender, and Cancel comes back as the handler leaves it.
        /// </summary>
        protected void DoPasswordNeeded(Object Param, ref string Passphrase, ref bool Cancel)
        {
            string tmpStr = FPassword;
            if ((tmpStr != null ? tmpStr.Length : 0) > 0)
            {
                Passphrase = FPassword;
                Cancel = false;
            }
            else if (FOnPasswordNeeded != null)
                FOnPasswordNeeded(this, Param, ref Passphrase, ref Cancel);
            else
            {
                Passphrase = "";
                Cancel = true;
            }
        }

        /// <summary>
        /// The stored password is released before base destruction.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FPassword);
            base.Destroy();
        }

        public TSBZipPasswordNeededEvent OnPasswordNeeded
		{
			get
			{
				return FOnPasswordNeeded;
			}

			set
			{
				FOnPasswordNeeded = value;
			}
		}
    }

}
