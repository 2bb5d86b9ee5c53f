// Replacement for the missing unit functions of the crypto library's SBStreams unit (written from their callers).
using System;
using System.IO;

namespace SBStreams
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		public static long StreamSize(Stream Stream)
		{
			return Stream.Length;
		}

		public static long StreamPosition(Stream Stream)
		{
			return Stream.Position;
		}

		public static void StreamSetPosition(Stream Stream, long Position)
		{
			Stream.Position = Position;
		}

		public static void SetStreamPosition(Stream Stream, long Position)
		{
			Stream.Position = Position;
		}

		public static void StreamRewind(Stream Stream)
		{
			Stream.Position = 0;
		}

		public static void StreamSkip(Stream Stream, long Count)
		{
			if (Stream.CanSeek)
				Stream.Seek(Count, SeekOrigin.Current);
			else
			{
				byte[] Buf = new byte[4096];
				while (Count > 0)
				{
					int n = Stream.Read(Buf, 0, (int)Math.Min(Buf.Length, Count));
					if (n <= 0)
						break;
					Count -= n;
				}
			}
		}

		public static void StreamWrite(Stream Stream, byte[] Buffer)
		{
			if (Buffer != null && Buffer.Length > 0)
				Stream.Write(Buffer, 0, Buffer.Length);
		}

		public static void StreamWrite(Stream Stream, byte[] Buffer, int StartIndex, int Count)
		{
			if (Count > 0)
				Stream.Write(Buffer, StartIndex, Count);
		}

		/// <summary>Reads exactly Count bytes into Buffer at StartIndex (fewer only at the end of the stream).</summary>
		public static int StreamRead(Stream Stream, ref byte[] Buffer, int StartIndex, int Count)
		{
			if (SBUtils.__Global.Length(Buffer) < StartIndex + Count)
				SBUtils.__Global.SetLength(ref Buffer, StartIndex + Count);
			int Total = 0;
			while (Total < Count)
			{
				int n = Stream.Read(Buffer, StartIndex + Total, Count - Total);
				if (n <= 0)
					break;
				Total += n;
			}
			return Total;
		}

		/// <summary>The rest of the stream from its position.</summary>
		public static byte[] StreamReadAll(Stream Stream)
		{
			MemoryStream Ms = new MemoryStream();
			Stream.CopyTo(Ms);
			return Ms.ToArray();
		}

		/// <summary>Copies Count bytes from Source's position to Dest.</summary>
		public static void CopyStream(Stream Source, Stream Dest, long Count)
		{
			byte[] Buf = new byte[65536];
			while (Count > 0)
			{
				int n = Source.Read(Buf, 0, (int)Math.Min(Buf.Length, Count));
				if (n <= 0)
					break;
				Dest.Write(Buf, 0, n);
				Count -= n;
			}
		}

		/// <summary>Copies Count bytes of Source from Offset to Dest; ClearDest empties Dest first (the copy replaces its content).</summary>
		public static void CopyStream(Stream Source, Stream Dest, int Offset, long Count, bool ClearDest)
		{
			Source.Position = Offset;
			if (ClearDest)
				Dest.SetLength(0);
			CopyStream(Source, Dest, Count);
		}
	}
}
