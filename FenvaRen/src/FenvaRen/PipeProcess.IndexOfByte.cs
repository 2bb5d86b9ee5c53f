namespace FenvaRen
{
    public abstract partial class PipeProcess
    {
        /// <summary>
        /// Index of the first byteToFind in start[offset .. offset+count), or -1.
        /// </summary>
        static unsafe int IndexOfByte(byte* start, byte byteToFind, int offset, int count)
        {
            byte* p = start + offset;
            byte* end = p + count;
            for (; p < end; p++)
            {
                if (*p == byteToFind)
                    return (int)(p - start);
            }
            return -1;
        }
    }
}
