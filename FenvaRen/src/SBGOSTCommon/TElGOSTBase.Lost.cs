// Lost members of TElGOSTBase, written anew: the little-endian word reader (the reverse of
// UInt_To_Buf) and the round table entry (two 4-bit S-box outputs placed at Shift and rotated left
// by 11, as the GOST 28147-89 round function does).
namespace SBGOSTCommon
{
    public partial class TElGOSTBase
    {
        public partial class MetaClass
        {
            protected internal virtual uint Buf_to_UInt(byte[] InBuf, int In_StartIdx)
            {
                return (uint)(InBuf[In_StartIdx] | (InBuf[In_StartIdx + 1] << 8) | (InBuf[In_StartIdx + 2] << 16) | (InBuf[In_StartIdx + 3] << 24));
            }
        }

        protected internal uint akr(byte Hi, byte Lo, int Shift, ref uint TMP)
        {
            TMP = (uint)((Hi << 4) | Lo) << Shift;
            return (TMP << 11) | (TMP >> 21);
        }
    }
}
