using System;
using System.IO;

namespace SBChSConvBase
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElNativeStreamHelper
    {
        protected static long GetSize(Stream Stream)
        {
            return Stream.Length;
        }

        protected static void SetSize(Stream Stream, long NewSize)
        {
            Stream.SetLength(NewSize);
        }

        /// <summary>
        /// Returns Count: Stream.Write writes all the bytes or throws, so Position is not read and a
        /// non-seekable stream works too.
        /// </summary>
        public static int WriteEx(System.IO.Stream Stream, byte[] Buffer, int Offset, int Count)
        {
            Stream.Write(Buffer, Offset, Count);
            return Count;
        }

        public static void WriteBuffer(Stream Stream, byte[] Buffer, int Offset, int Count)
        {
            // Count of 0 or less skips the write and never fails.
            if ((Count > 0) && (WriteEx(Stream, Buffer, Offset, Count) != Count))
                throw new Exception("Stream write error");
        }

        public static void ReadBuffer(System.IO.Stream Stream, byte[] Buffer, int Offset, int Count)
        {
            // Read is repeated until Count bytes arrive; reaching the end of the stream before
            // that is treated as an error.
            while (Count > 0)
            {
                int Read = Stream.Read(Buffer, Offset, Count);
                if (Read <= 0)
                    throw new Exception("Stream read error");
                Offset += Read;
                Count -= Read;
            }
        }

        public static void ReadBuffer(System.IO.Stream Stream, byte[] Buffer, int Count)
        {
            ReadBuffer(Stream, Buffer, 0, Count);
        }
    }
}
