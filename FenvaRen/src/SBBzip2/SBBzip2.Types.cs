/*
 * Holds a bz_stream in a context struct and declares an output callback taking a buffer slice and
 * a Param, returning bool.
 */
using System.Runtime.InteropServices;

namespace SBBzip2
{
    [ComVisible(true)]
    public struct TBzip2Context
    {
        public SBBzip2Types.bz_stream strm;
    }

    [ComVisible(true)]
    public delegate bool TSBBzip2OutputFunc(byte[] Buffer, int StartIndex, int Size, object Param);
}
