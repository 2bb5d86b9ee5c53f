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
        /// Returns the number of bytes by which Position moved, not Count, so a non-seekable stream
        /// will fail here.
        /// </summary>
        public static int WriteEx(System.IO.Stream Stream, byte[] Buffer, int Offset, int Count)
        {
            long P;

            P = Stream.Position;
            Stream.Write(Buffer, Offset, Count);
            return (int)(Stream.Position - P);
        }

        public static void WriteBuffer(Stream Stream, byte[] Buffer, int Offset, int Count)
        {
            // Count of 0 or less skips the write and never fails.
            if ((Count > 0) && (WriteEx(Stream, Buffer, Offset, Count) != Count))
                throw new Exception("Stream write error");
        }

        public static void ReadBuffer(System.IO.Stream Stream, byte[] Buffer, int Offset, int Count)
        {
            // A single Read call that returns fewer bytes than asked is treated as an error, even
            // if the stream has more data to come.
            if ((Count > 0) && (Stream.Read(Buffer, Offset, Count) != Count))
                throw new Exception("Stream read error");
        }

        public static void ReadBuffer(System.IO.Stream Stream, byte[] Buffer, int Count)
        {
            ReadBuffer(Stream, Buffer, 0, Count);
        }
    }
}
