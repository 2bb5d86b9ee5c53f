/*
 * Implements the core of a cipher with a 64-bit block and a 256-bit key, using the 32-round
 * structure of GOST 28147-89. An 8×16 substitution block is expanded into four 256-entry word
 * tables. Each round adds a key word to one 32-bit half, looks up that sum's four bytes in the
 * tables and XORs the combined result into the other half. EncryptBlock and DecryptBlock work on
 * two words directly; int_Encrypt, int_Decrypt and Process_Block move eight bytes between buffers
 * and words. Convert_Data and Process_Data stream input of any length through a per-block
 * delegate, carrying an incomplete block in fTail between calls. fTail is allocated only by Reset,
 * so Reset or Init must run before streaming.
 */
using System;
using System.Runtime.InteropServices;

using SBUtils;

namespace SBGOSTCommon
{
    [ComVisible(true)]
    public partial class TElGOSTBase : SBUtils.TSBDisposableBase
    {
        public partial class MetaClass
        {
            /// <summary>
            /// Single shared instance, created by the static constructor. Both the static wrappers
            /// of the outer class and the base GetMetaClass route their helper calls through it.
            /// </summary>
            internal static readonly SBGOSTCommon.TElGOSTBase.MetaClass fInstance;
            public MetaClass()
            {}

            /// <summary>
            /// Reports the concrete cipher type this metaclass describes. Subclasses override it
            /// along with GetBlockSize.
            /// </summary>
            public virtual System.Type ActualType
            {
                get
                {
                    return typeof(TElGOSTBase);
                }
            }

            static MetaClass()
            {
                fInstance = new SBGOSTCommon.TElGOSTBase.MetaClass();
            }

            public static MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            /// <summary>
            /// Resizes Arr only when its current length (0 for null) differs from Size. A null
            /// array gets a fresh zeroed array; an existing one is passed to SBUtils SetLength.
            /// </summary>
            protected internal virtual void SetLength_BA(ref byte[] Arr, int Size)
            {
                if ((Arr == null ? 0 : Arr.Length) != Size)
                {
                    if (Arr == null)
                    {
                        Arr = new byte[Size];
                    }
                    else
                    {
                        SBUtils.__Global.SetLength(ref Arr, Size);
                    }
                }
            }

            /// <summary>
            /// Produces Dst with exactly DstSize bytes: Src is truncated or zero-padded to that
            /// size. For example, a 5-byte Src with DstSize 8 copies 5 bytes and zeroes the last 3.
            /// A null Src yields DstSize zero bytes.
            /// </summary>
            protected internal virtual void Copy_BA(byte[] Src, ref byte[] Dst, int DstSize)
            {
                this.SetLength_BA(ref Dst, DstSize);
                int Len = (Src == null ? 0 : Src.Length);
                if (Len > DstSize)
                {
                    Len = DstSize;
                }
                int stop__ = Len - 1;
                for (int i = 0; i <= stop__; ++i)
                {
                    Dst[i] = Src[i];
                }
                if (Len < DstSize)
                {
                    stop__ = DstSize - 1;
                    for (int i = Len; i <= stop__; ++i)
                    {
                        Dst[i] = 0;
                    }
                }
            }

            /// <summary>
            /// Writes V least significant byte first. For example, 0x11223344 becomes 44 33 22 11
            /// at Out_StartIdx through Out_StartIdx+3. The caller must provide four bytes of room.
            /// </summary>
            protected internal virtual void UInt_To_Buf(uint V, ref byte[] OutBuf, int Out_StartIdx)
            {
                OutBuf[Out_StartIdx + 0] = (byte)(V & 0xff);
                OutBuf[Out_StartIdx + 1] = (byte)((V >> 8) & 0xff);
                OutBuf[Out_StartIdx + 2] = (byte)((V >> 16) & 0xff);
                OutBuf[Out_StartIdx + 3] = (byte)((V >> 24) & 0xff);
            }

            /// <summary>
            /// Sets every byte to V. A null array is left untouched, because its loop bound becomes
            /// -1.
            /// </summary>
            protected internal virtual void FillArray(ref byte[] Arr, byte V)
            {
                int stop__ = (Arr == null ? 0 : Arr.Length) - 1;
                for (int i = 0; i <= stop__; ++i)
                {
                    Arr[i] = V;
                }
            }

            /// <summary>
            /// Copies Count bytes one at a time with no overlap handling. The only range checks are
            /// the runtime's array bounds checks.
            /// </summary>
            protected internal virtual void ArrayCopy(byte[] Src, int Src_Idx, ref byte[] Dst, int Dst_Idx, int Count)
            {
                int stop__ = Count - 1;
                for (int i = 0; i <= stop__; ++i)
                {
                    Dst[Dst_Idx + i] = Src[Src_Idx + i];
                }
            }

            /// <summary>
            /// The base block size is 0. Streaming code reads the size through GetMetaClass, so a
            /// subclass metaclass must override this for Check_Tail, Convert_Data and Process_Data
            /// to work.
            /// </summary>
            protected internal virtual uint GetBlockSize()
            {
                return 0;
            }

            /// <summary>
            /// Factory for a cipher with tables left unbuilt; see the parameterless constructor.
            /// </summary>
            public object @new()
            {
                return new SBGOSTCommon.TElGOSTBase();
            }

            /// <summary>
            /// Factory that builds the tables immediately from the given substitution block.
            /// </summary>
            public object @new(byte[,] SubstBlock)
            {
                return new SBGOSTCommon.TElGOSTBase(SubstBlock);
            }

            /// <summary>
            /// Parses a hex string into an 8×16 table of 4-bit values. Row r holds the 16 entries
            /// consumed by Init for that row.
            /// </summary>
            public virtual byte[,] MakeSubstBlock(string GostSubstBlockHex)
            {
                byte[,] Result = new byte[8, 16] ; 

                // The input is checked as 128 characters, which decode to the 64 bytes read below.
                if ((GostSubstBlockHex == null ? 0 : GostSubstBlockHex.Length) != 128)
                {
                    throw new SBUtils.EElBasicCryptoError("Invalid parameter length. 128 bytes is expected ");
                }
                int TmpLen = 64;
                byte[] Tmp = null;
                this.SetLength_BA(ref Tmp, TmpLen);
                SBUtils.__Global.StringToBinary(GostSubstBlockHex, ref Tmp, ref TmpLen);
                int I = 1;
                int J = 0;
                int stop__ = 63;
                for (int i = 0; i <= stop__; ++i)
                {
                    // The high nibble goes to the even row and the low nibble to the next row. For
                    // example, byte i=0 with value 0xAB sets [0,0]=0xA and [1,0]=0xB. Byte i=4
                    // then lands in column 1, rows 0 and 1.
                    Result[I - 1, J] =  (byte) (((uint)(Tmp[i]) >> 4) & 0xf) ; 
                    Result[I + 1 - 1, J] =  (byte) (Tmp[i] & 0xf) ; 
                    I = I + 2;
                    if (I > 8)
                    {
                        I = 1;
                        J++;
                    }
                }
                // The temporary decoded bytes are handed back to SBUtils once the table is built.
                SBUtils.__Global.ReleaseArray(ref Tmp) ; 
                return Result;
            }
        }

        /// <summary>
        /// The static wrappers below always call the base MetaClass instance, not any subclass's
        /// metaclass returned by GetMetaClass.
        /// </summary>
        protected internal static void SetLength_BA(ref byte[] Arr, int Size)
        {
            SBGOSTCommon.TElGOSTBase.MetaClass.fInstance.SetLength_BA(ref Arr, Size);
        }

        protected internal static void Copy_BA(byte[] Src, ref byte[] Dst, int DstSize)
        {
            SBGOSTCommon.TElGOSTBase.MetaClass.fInstance.Copy_BA(Src, ref Dst, DstSize);
        }

        protected internal static uint Buf_to_UInt(byte[] InBuf, int In_StartIdx)
        {
            return SBGOSTCommon.TElGOSTBase.MetaClass.fInstance.Buf_to_UInt(InBuf, In_StartIdx) ; 
        }

        protected internal static void UInt_To_Buf(uint V, ref byte[] OutBuf, int Out_StartIdx)
        {
            SBGOSTCommon.TElGOSTBase.MetaClass.fInstance.UInt_To_Buf(V, ref OutBuf, Out_StartIdx);
        }

        protected internal static void FillArray(ref byte[] Arr, byte V)
        {
            SBGOSTCommon.TElGOSTBase.MetaClass.fInstance.FillArray(ref Arr, V);
        }

        protected internal static void ArrayCopy(byte[] Src, int Src_Idx, ref byte[] Dst, int Dst_Idx, int Count)
        {
            SBGOSTCommon.TElGOSTBase.MetaClass.fInstance.ArrayCopy(Src, Src_Idx, ref Dst, Dst_Idx, Count);
        }

        /// <summary>
        /// Eight 32-bit key words, 256 bits in total. Rounds use them in the order 0..7 or 7..0.
        /// </summary>
        protected internal uint[] fKey;
        /// <summary>
        /// Four 256-entry lookup tables built by Init. Each one maps one byte of a 32-bit word, and
        /// F ORs the four results together.
        /// </summary>
        protected internal uint[] K87;
        protected internal uint[] K65;
        protected internal uint[] K43;
        protected internal uint[] K21;
        /// <summary>
        /// Buffer of one block size (allocated in Reset) holding input bytes that did not yet form
        /// a full block. fTailLen counts the valid bytes in it.
        /// </summary>
        protected internal byte[] fTail;
        protected internal int fTailLen;
        /// <summary>
        /// Round function. Each byte of V selects an entry from its own table, and the four entries
        /// are ORed. For example, V=0xAABBCCDD gives K87[0xAA] | K65[0xBB] | K43[0xCC] | K21[0xDD].
        /// </summary>
        protected internal uint F(uint V)
        {
            uint Result = K87[(int)(V >> 24) & 0xFF] | K65[(int)(V >> 16) & 0xFF] | K43[(int)(V >> 8) & 0xFF] | K21[(int)(V) & 0xFF];
            return Result;
        }

        /// <summary>
        /// Transforms one 8-byte block with the half-round helpers. It applies the same key
        /// sequence and final half swap as EncryptBlock or DecryptBlock, without unrolling.
        /// </summary>
        protected internal void Process_Block(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx,
            bool IsEncrypt)
        {
            uint N2 = 0;
            uint N1 = 0;
            SBUtils.__Global.IntCheckB();
            // The word at offset 0 becomes N2 and the word at offset 4 becomes N1. N1 is passed
            // first to the round helpers, so it is the half mixed with F(N2 + key 0).
            N2 = this.GetMetaClass().Buf_to_UInt(InBuf, In_StartIdx);
            N1 = this.GetMetaClass().Buf_to_UInt(InBuf, In_StartIdx + 4);
            // The encryption schedule is keys 0..7 three times, then 7..0. The decryption schedule
            // below (0..7 once, then 7..0 three times) is exactly that sequence reversed, which is
            // what undoes a Feistel network.
            if (IsEncrypt)
            {
                this.ForwardRounds(ref N1, ref N2);
                this.ForwardRounds(ref N1, ref N2);
                this.ForwardRounds(ref N1, ref N2);
                this.BackwardRounds(ref N1, ref N2);
            }
            else
            {
                this.ForwardRounds(ref N1, ref N2);
                this.BackwardRounds(ref N1, ref N2);
                this.BackwardRounds(ref N1, ref N2);
                this.BackwardRounds(ref N1, ref N2);
            }
            // N1 is written first, so the halves come out swapped relative to how they were read.
            // This matches B0 = RightN in EncryptBlock.
            this.GetMetaClass().UInt_To_Buf(N1, ref OutBuf, Out_StartIdx);
            this.GetMetaClass().UInt_To_Buf(N2, ref OutBuf, Out_StartIdx + 4);
        }

        /// <summary>
        /// Reads two words from InBuf, runs the unrolled EncryptBlock and writes the words back.
        /// OutBuf may be the same array as InBuf.
        /// </summary>
        protected internal void int_Encrypt(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx)
        {
            uint B0 = 0;
            uint B1 = 0;
            B0 = this.GetMetaClass().Buf_to_UInt(InBuf, In_StartIdx);
            B1 = this.GetMetaClass().Buf_to_UInt(InBuf, In_StartIdx + 4);
            this.EncryptBlock(ref B0, ref B1);
            this.GetMetaClass().UInt_To_Buf(B0, ref OutBuf, Out_StartIdx);
            this.GetMetaClass().UInt_To_Buf(B1, ref OutBuf, Out_StartIdx + 4);
        }

        /// <summary>
        /// Mirror of int_Encrypt using DecryptBlock.
        /// </summary>
        protected internal void int_Decrypt(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx)
        {
            uint B0 = 0;
            uint B1 = 0;
            B0 = this.GetMetaClass().Buf_to_UInt(InBuf, In_StartIdx);
            B1 = this.GetMetaClass().Buf_to_UInt(InBuf, In_StartIdx + 4);
            this.DecryptBlock(ref B0, ref B1);
            this.GetMetaClass().UInt_To_Buf(B0, ref OutBuf, Out_StartIdx);
            this.GetMetaClass().UInt_To_Buf(B1, ref OutBuf, Out_StartIdx + 4);
        }

        /// <summary>
        /// Fills all eight key words from consecutive 4-byte groups of V. V must hold at least 32
        /// bytes, which SetKey guarantees.
        /// </summary>
        protected internal void int_SetKey(byte[] V)
        {
            int t = 0;
            int stop__ = (fKey == null ? 0 : fKey.Length) - 1;
            for (int i = 0; i <= stop__; ++i)
            {
                fKey[i] = this.GetMetaClass().Buf_to_UInt(V, t);
                t += 4;
            }
        }

        /// <summary>
        /// Normalises any key length to 32 bytes before loading: shorter keys are zero-padded,
        /// longer keys are cut. A null V produces an all-zero buffer. The temporary buffer is
        /// released afterwards.
        /// </summary>
        protected internal void SetKey(byte[] V)
        {
            byte[] Key = null;
            // Copy_BA allocates Key, so the caller's array is never read past its own length.
            this.GetMetaClass().Copy_BA(V, ref Key, 32);
            this.int_SetKey(Key);
            SBUtils.__Global.ReleaseArray(ref Key, true) ; 
        }

        /// <summary>
        /// Returns the eight key words as 32 bytes, each word written low byte first by
        /// UInt_To_Buf.
        /// </summary>
        protected internal byte[] GetKey()
        {
            byte[] Result = null;
            this.GetMetaClass().SetLength_BA(ref Result, 32);
            int t = 0;
            int stop__ = (fKey == null ? 0 : fKey.Length) - 1;
            for (int i = 0; i <= stop__; ++i)
            {
                this.GetMetaClass().UInt_To_Buf(fKey[i], ref Result, t);
                t += 4;
            }
            return Result;
        }

        /// <summary>
        /// Moves input bytes into fTail when they cannot yet form a full block on their own, or
        /// when they complete a pending tail. It adjusts the caller's start index and length to
        /// match. It returns true when there is a full tail block or at least one full block left
        /// in the input.
        /// </summary>
        protected internal bool Check_Tail(byte[] InBuf, ref int In_StartIdx, ref int In_Len)
        {
            int BlockSize = 0;
            int Cnt = 0;
            if (In_Len > 0)
            {
                BlockSize = (int)this.GetMetaClass().GetBlockSize();
                // With a pending tail, only enough bytes to complete it are taken. For example,
                // with block size 8, fTailLen 5 and In_Len 10, Cnt is 3, the tail becomes full and
                // In_Len drops to 7.
                if (fTailLen > 0)
                {
                    if ((fTailLen + In_Len) < BlockSize)
                    {
                        Cnt = In_Len;
                    }
                    else
                    {
                        Cnt = BlockSize - fTailLen;
                    }
                }
                else if (In_Len < BlockSize)
                {
                    // With no pending tail and less than one block of input, everything is
                    // buffered. For example, 5 bytes with block size 8 go into fTail and the
                    // method returns false.
                    Cnt = In_Len;
                }
                else
                {
                    // With no pending tail and at least one full block, nothing is buffered; the
                    // caller processes the input directly.
                    Cnt = 0;
                }
                if (Cnt > 0)
                {
                    int stop__ = Cnt - 1;
                    for (int i = 0; i <= stop__; ++i)
                    {
                        fTail[fTailLen + i] = InBuf[In_StartIdx + i];
                    }
                    fTailLen += Cnt;
                    In_StartIdx = In_StartIdx + Cnt;
                    In_Len = In_Len - Cnt;
                }
                // Zero input returns false without touching the tail. Input that only partly fills
                // the tail also returns false, leaving the bytes buffered for the next call.
                return ((fTailLen == BlockSize) || (In_Len >= BlockSize));
            }
            return false;
        }

        /// <summary>
        /// Runs Cnv_proc on each complete block: first the pending tail, then blocks taken straight
        /// from InBuf. The remainder is kept in fTail. Out_Len reports the bytes written.
        /// </summary>
        protected internal void Convert_Data(byte[] InBuf, int In_StartIdx, int In_Len, ref byte[] OutBuf, out int Out_Len,
            int Out_StartIdx, bool Flag, TElBlockConvert_proc Cnv_proc)
        {
            int BlockSize = 0;
            int CurIdx = 0;
            Out_Len = 0;
            // Out_Len is already 0 here, so a missing delegate, or input only large enough to be
            // buffered, produces no output.
            if (! ((Cnv_proc != null) && Check_Tail(InBuf, ref In_StartIdx, ref In_Len)))
            {
                return;
            }
            SBUtils.__Global.IntCheckB();
            BlockSize = (int)this.GetMetaClass().GetBlockSize();
            // Counts whole blocks, including a full tail. For example, fTailLen 8 and In_Len 7
            // with block size 8 give (15/8)*8 = 8 output bytes.
            Out_Len = ((fTailLen + In_Len) / BlockSize) * BlockSize;
            // OutBuf is grown or shrunk to end exactly at Out_StartIdx + Out_Len, so any existing
            // bytes before Out_StartIdx stay in place.
            this.GetMetaClass().SetLength_BA(ref OutBuf, Out_StartIdx + Out_Len);
            // A tail that reaches this point is always a full block, because Check_Tail returned
            // true. It is converted first so the output stays in input order.
            if (fTailLen > 0)
            {
                Cnv_proc(this.fTail, 0, ref OutBuf, Out_StartIdx, Flag);
                Out_StartIdx = Out_StartIdx + BlockSize;
                fTailLen = 0;
            }
            CurIdx = 0;
             
            // CurIdx is relative to the possibly advanced Out_StartIdx. This keeps direct blocks
            // after the tail block.
            while (In_Len >= BlockSize)
            {
                Cnv_proc(InBuf, In_StartIdx, ref OutBuf, Out_StartIdx + CurIdx, Flag);
                CurIdx += BlockSize;
                In_StartIdx = In_StartIdx + BlockSize;
                In_Len -= BlockSize;
            }
            // Leftover bytes fewer than one block start a new tail. fTailLen was zeroed above, so
            // these bytes are stored from index 0.
            if (In_Len > 0)
            {
                fTailLen = In_Len;
                int stop__ = In_Len - 1;
                for (int i = 0; i <= stop__; ++i)
                {
                    fTail[i] = InBuf[In_StartIdx + i];
                }
            }
        }

        /// <summary>
        /// Same block and tail handling as Convert_Data, but Process_proc consumes each block in
        /// place and produces no output buffer.
        /// </summary>
        protected internal void Process_Data(byte[] InBuf, int In_StartIdx, int In_Len, TElBlockProcess_proc Process_proc)
        {
            int BlockSize = 0;
            int i = 0;
            int Last = 0;
            // Returns early when there is no delegate or when all the input was absorbed into an
            // incomplete tail.
            if (!((Process_proc != null) && this.Check_Tail(InBuf, ref In_StartIdx, ref In_Len)))
            {
                return;
            }
            BlockSize = (int)this.GetMetaClass().GetBlockSize();
            if (this.fTailLen > 0)
            {
                Process_proc(this.fTail, 0);
                this.fTailLen = 0;
            }
            // The number of whole blocks minus one. When In_Len is below one block size, the loop
            // runs zero times.
            Last = (In_Len / BlockSize) - 1;
            int stop__ = Last;

            for (i = 0; i <= stop__; ++i)
            {
                Process_proc(InBuf, In_StartIdx);
                In_StartIdx = In_StartIdx + BlockSize;
                In_Len -= BlockSize;
            }
            // Any remainder shorter than a block is kept for the next call. fTailLen was already
            // reset to 0 if the tail was processed.
            if (In_Len > 0)
            {
                fTailLen = In_Len;
                stop__ = In_Len - 1;
                for (i = 0; i <= stop__; ++i)
                {
                    fTail[i] = InBuf[In_StartIdx + i];
                }
            }
        }

        /// <summary>
        /// Returns the base metaclass's block size, which is 0. Instance code that needs a
        /// subclass's size uses GetMetaClass instead.
        /// </summary>
        protected internal static uint GetBlockSize()
        {
            return SBGOSTCommon.TElGOSTBase.MetaClass.fInstance.GetBlockSize() ; 
        }

        /// <summary>
        /// Allocates the key and table arrays without building tables. K87[0] and K87[1] are both
        /// left at 0, which is the condition Reset checks before loading its built-in substitution
        /// block.
        /// </summary>
        public TElGOSTBase() {
            SBUtils.__Global.SetLength(ref fKey, 8);
            SBUtils.__Global.SetLength(ref K87, 256);
            SBUtils.__Global.SetLength(ref K65, 256);
            SBUtils.__Global.SetLength(ref K43, 256);
            SBUtils.__Global.SetLength(ref K21, 256);
            this.K87[0] = 0;
            this.K87[1] = 0;
        }

        /// <summary>
        /// Allocates the arrays, then builds the tables from SubstBlock. Init also calls Reset, so
        /// the tail buffer is ready.
        /// </summary>
        public TElGOSTBase(byte[,] SubstBlock)
        {
            SBUtils.__Global.SetLength(ref fKey, 8);
            SBUtils.__Global.SetLength(ref K87, 256);
            SBUtils.__Global.SetLength(ref K65, 256);
            SBUtils.__Global.SetLength(ref K43, 256);
            SBUtils.__Global.SetLength(ref K21, 256);
            this.Init(SubstBlock);
        }

        /// <summary>
        /// Builds the four lookup tables. For each byte value i, the high nibble indexes the odd
        /// rows (7, 5, 3, 1) and the low nibble indexes the even rows (6, 4, 2, 0).
        /// </summary>
        public void Init(byte[,] SubstBlock)
        {
            uint TMP1 = 0;
            SBUtils.__Global.IntCheckA();

            int stop__ = 255;

            for (int i = 0; i <= stop__; ++i)
            {
                // For example, i = 0x3C gives I1 = 3 and I2 = 12, so K87[0x3C] is derived from
                // SubstBlock[7,3] and SubstBlock[6,12] with shift 24.
                int I1 = i >> 4;
                int I2 = i & 0xf;
                // The shift passed to akr matches the byte position F reads: 24 for the top byte
                // down to 0 for the lowest.
                K87[i] = this.akr(SubstBlock[7, I1], SubstBlock[6, I2], 24, ref TMP1);
                K65[i] = this.akr(SubstBlock[5, I1], SubstBlock[4, I2], 16, ref TMP1);
                K43[i] = this.akr(SubstBlock[3, I1], SubstBlock[2, I2], 8, ref TMP1);
                K21[i] = this.akr(SubstBlock[1, I1], SubstBlock[0, I2], 0, ref TMP1);
            }
            // Reset sizes fTail. If the new tables have equal first two entries of K87, Reset
            // replaces them with its built-in block.
            this.Reset();
        }

        /// <summary>
        /// Releases all key, table and tail arrays before the base class's cleanup.
        /// </summary>
        public override void Destroy()
        {
           SBUtils.__Global.ReleaseArray(ref fKey);
           SBUtils.__Global.ReleaseArray(ref  K87);
           SBUtils.__Global.ReleaseArray(ref  K65);
           SBUtils.__Global.ReleaseArray(ref  K43);
           SBUtils.__Global.ReleaseArray(ref  K21);
           SBUtils.__Global.ReleaseArray(ref  fTail);
            base.Destroy();
        }

        /// <summary>
        /// Drops any buffered partial block and sizes fTail to the block size reported by the
        /// current metaclass.
        /// </summary>
        public virtual void Reset()
        {
            this.fTailLen = 0;
            this.GetMetaClass().SetLength_BA(ref fTail, (int)this.GetMetaClass().GetBlockSize());
            // Equal first two entries of K87 are treated as "tables not built", as left by the
            // parameterless constructor. In that case the tables are built from a fixed hex
            // substitution block via MakeSubstBlock and Init.
            if (K87[0] == K87[1])
            {
                this.Init(this.GetMetaClass().MakeSubstBlock("93EEB31B67475ADA3E6A1D2F292C9C9588BD8170BA31D2AC1FD3F06E70890B08A5C0E78642F245C2E65B2943FCA43459CB0FC8F104787F37DD15AEBD519666E4"));
            }
        }

        /// <summary>
        /// Copies the key and tables element by element into this instance's existing arrays, so
        /// both objects must have equal array sizes. The tail buffer and its fill count are taken
        /// from Source.
        /// </summary>
        public virtual void Clone(SBGOSTCommon.TElGOSTBase Source)
        {
            int stop__ = (fKey == null ? 0 : fKey.Length) - 1;
            for (int i = 0; i <= stop__; ++i)
            {
                fKey[i] = Source.fKey[i];
            }
            stop__ = (K87 == null ? 0 : K87.Length) - 1;
            for (int i = 0; i <= stop__; ++i)
            {
                K87[i] = Source.K87[i];
                K65[i] = Source.K65[i];
                K43[i] = Source.K43[i];
                K21[i] = Source.K21[i];
            }
            // The tail is replaced rather than copied in place, so a tail of any size from Source
            // is accepted.
            fTail = SBUtils.__Global.CloneArray(Source.fTail);
            fTailLen = Source.fTailLen;
        }

        /// <summary>
        /// Unrolled 32-round encryption of the word pair (B0, B1). The first 24 rounds use keys
        /// 0..7 three times and the last 8 use keys 7..0, with a half swap on output.
        /// </summary>
        public void EncryptBlock(ref uint B0, ref uint B1)
        {
            SBUtils.__Global.IntCheckB() ; 
            // LeftN starts as B0 and RightN as B1. Each line pair updates one half from F of the
            // other half plus a key word, so the halves alternate.
            uint LeftN = B0;
            uint RightN = B1;
            uint TmpV = LeftN + fKey[0];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[1];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[2];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[3];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[4];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[5];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[6];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[7];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);

            // Second pass over keys 0..7.
            TmpV = LeftN + fKey[0];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[1];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[2];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[3];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[4];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[5];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[6];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[7];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);

            // Third pass over keys 0..7.
            TmpV = LeftN + fKey[0];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[1];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[2];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[3];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[4];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[5];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[6];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[7];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);

            // The final 8 rounds run in reverse key order. This makes the whole schedule the
            // reverse of the decryption schedule, so the same round code can decrypt.
            TmpV = LeftN + fKey[7];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[6];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[5];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[4];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[3];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[2];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[1];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[0];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            // The halves are stored swapped, so DecryptBlock can take this output directly.
            B0 = RightN;
            B1 = LeftN;
        }

        /// <summary>
        /// Inverse of EncryptBlock. It runs keys 0..7 once and then 7..0 three times, which is the
        /// encryption schedule reversed, and swaps the halves the same way.
        /// </summary>
        public void DecryptBlock(ref uint B0, ref uint B1)
        {
            SBUtils.__Global.IntCheckB() ; 
            uint LeftN = B0;
            uint RightN = B1;
            uint TmpV = LeftN + fKey[0];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[1];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[2];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[3];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[4];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[5];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[6];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[7];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);

            // First of three passes in reverse key order.
            TmpV = LeftN + fKey[7];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[6];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[5];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[4];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[3];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[2];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[1];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[0];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);

            // Second pass over keys 7..0.
            TmpV = LeftN + fKey[7];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[6];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[5];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[4];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[3];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[2];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[1];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[0];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);

            // Third pass over keys 7..0.
            TmpV = LeftN + fKey[7];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[6];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[5];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[4];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[3];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[2];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = LeftN + fKey[1];
            RightN = RightN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);
            TmpV = RightN + fKey[0];
            LeftN = LeftN ^ (K87[(int)(TmpV >> 24)& 0xff] | K65[(int)(TmpV >> 16)& 0xff] | K43[(int)(TmpV >> 8)& 0xff] | K21[(int)TmpV& 0xff]);

            // Halves are swapped on output, mirroring EncryptBlock, so the original B0 and B1 come
            // back in their original positions.
            B0 = RightN;
            B1 = LeftN;
        }

        /// <summary>
        /// Static entry point that always uses the base metaclass's parser.
        /// </summary>
        public static byte[,] MakeSubstBlock(String GostSubstBlockHex)
        {
            return SBGOSTCommon.TElGOSTBase.MetaClass.fInstance.MakeSubstBlock(GostSubstBlockHex) ; 
        }

        /// <summary>
        /// Virtual so that subclasses can supply a metaclass with their own block size and helpers.
        /// All instance streaming code uses this rather than fInstance.
        /// </summary>
        public virtual SBGOSTCommon.TElGOSTBase.MetaClass GetMetaClass()
        {
            return SBGOSTCommon.TElGOSTBase.MetaClass.fInstance ; 
        }

        /// <summary>
        /// One half-round: XORs N1 with F of the other half plus key word Idx. MixN2 does the same
        /// for N2.
        /// </summary>
        private void MixN1(int Idx, ref uint N1, uint N2)
        {
            N1 = N1 ^ F(N2 + fKey[Idx]);
        }

        private void MixN2(int Idx, ref uint N2, uint N1)
        {
            N2 = N2 ^ F(N1 + fKey[Idx]);
        }

        /// <summary>
        /// Eight half-rounds with keys 0..7. The first argument takes the even-indexed keys and the
        /// second takes the odd-indexed ones.
        /// </summary>
        private void ForwardRounds(ref uint N2, ref uint N1)
        {
            this.MixN2(0, ref N2, N1);
            this.MixN1(1, ref N1, N2);
            this.MixN2(2, ref N2, N1);
            this.MixN1(3, ref N1, N2);
            this.MixN2(4, ref N2, N1);
            this.MixN1(5, ref N1, N2);
            this.MixN2(6, ref N2, N1);
            this.MixN1(7, ref N1, N2);
        }

        /// <summary>
        /// Eight half-rounds with keys 7..0. The first argument takes keys 7, 5, 3 and 1.
        /// </summary>
        private void BackwardRounds(ref uint N2, ref uint N1)
        {
            this.MixN2(7, ref N2, N1);
            this.MixN1(6, ref N1, N2);
            this.MixN2(5, ref N2, N1);
            this.MixN1(4, ref N1, N2);
            this.MixN2(3, ref N2, N1);
            this.MixN1(2, ref N1, N2);
            this.MixN2(1, ref N2, N1);
            this.MixN1(0, ref N1, N2);
        }
    }
}
