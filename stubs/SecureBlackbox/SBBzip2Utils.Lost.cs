// Lost parts of SBBzip2Utils: element access of the two 'virtual' views laid over a word array
// (TSBByteonUInt32Array, TSBUInt16onUInt32Array), the port's stand-ins for C's (UChar*)arr and
// (UInt16*)arr casts. Both views count Offset in bytes of the base array (BZ2_blockSort puts the
// quadrant view at the even byte index nblock + 34, BZ2_compressBlock puts zbits at byte nblock),
// and both pack little-endian: byte b lives in word b >> 2 at bits 8 * (b & 3), so the 16-bit
// element k lives at byte Offset + 2 * k, in one word. The byte view written as the block and the
// word view read as eclass by the fallback sorter therefore see the same storage, and mtfv entries
// written by generateMTFValues never reach words of ptr it has still to read.
using System;

namespace SBBzip2Utils
{
    public partial class TSBByteonUInt32Array
    {
        public byte GetData(int Index)
        {
            long Pos = Offset + Index;
            uint Word = Base_Array.GetData((int)(Pos >> 2));
            return (byte)(Word >> (int)((Pos & 3) << 3));
        }

        public void SetData(byte Data, int Index)
        {
            long Pos = Offset + Index;
            int WordIndex = (int)(Pos >> 2);
            int Shift = (int)((Pos & 3) << 3);
            uint Word = Base_Array.GetData(WordIndex);
            Word = (Word & ~(0xFFu << Shift)) | ((uint)Data << Shift);
            Base_Array.SetData(Word, WordIndex);
        }
    }

    public partial class TSBUInt16onUInt32Array
    {
        public UInt16 GetData(int Index)
        {
            long Pos = Offset + 2L * Index;
            uint Word = Base_Array.GetData((int)(Pos >> 2));
            return (UInt16)(Word >> (int)((Pos & 3) << 3));
        }

        public void SetData(UInt16 Data, int Index)
        {
            long Pos = Offset + 2L * Index;
            int WordIndex = (int)(Pos >> 2);
            int Shift = (int)((Pos & 3) << 3);
            uint Word = Base_Array.GetData(WordIndex);
            Word = (Word & ~(0xFFFFu << Shift)) | ((uint)Data << Shift);
            Base_Array.SetData(Word, WordIndex);
        }
    }
}
