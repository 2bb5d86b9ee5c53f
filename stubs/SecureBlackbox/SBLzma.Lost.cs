// Lost parts of the LZMA units (SBLzma, SBLzmaCommon, SBLzmaEnc, SBLzmaDec): the context record,
// the callback types, the allocator, and the encoder and decoder functions the ZIP LZMA method calls.
// The coding itself is handed on to SharpCompress's LZMA encoder and decoder (raw LZMA streams, the
// properties written by LzmaEnc_WriteProperties); the push-style decoder runs SharpCompress's pull-style
// one on a worker thread fed through a pipe.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace SBLzmaCommon
{
	public delegate int TRead(object p, byte[] buf, uint bufPos, ref uint size);
	public delegate uint TWrite(object p, byte[] data, uint size);
	public delegate int TProgress(object p, ulong inSize, ulong outSize);
	public delegate int TSeek(object p, ref long pos, int origin);
	public delegate object TAlloc(object p, int size);
	public delegate void TFree(object p, object address);
	public delegate void THREAD_FUNC_TYPE(object Param);
	public delegate void TMf_Init_Func(object p);
	public delegate uint TMf_GetNumAvailableBytes_Func(object p);
	public delegate int TMf_GetPointerToCurrentPos_Func(object p);
	public delegate uint TMf_GetMatches_Func(object p, uint[] distances);
	public delegate void TMf_Skip_Func(object p, uint num);
	public delegate void TMf_Mix_Matches_Func(object p, uint matchMinPos, uint[] distances);
	public delegate void TMf_GetHeads_Func(object p, uint pos, uint numHeads);

	[ComVisible(true)]
	public class __Global
	{
		/// <summary>The default allocator: managed byte arrays.</summary>
		public static readonly ISzAlloc g_Alloc = new ISzAlloc
		{
			Alloc = delegate(object p, int size) { return new byte[size]; },
			Free = delegate(object p, object address) { }
		};
	}
}

namespace SBLzma
{
	public delegate int TSBLzmaInputFunc(byte[] Buffer, int Index, int Count);
	public delegate void TSBLzmaOutputFunc(byte[] Buffer, int Index, int Count);
	public delegate void TSBLzmaProgressFunc(ulong Processed, ulong Total, ref bool Cancel);

	[ComVisible(true)]
	public struct TLzmaContext
	{
		public SBLzmaCommon.ISzAlloc alloc;
		public int level;
		internal TElFileSeqInStream inStream;
		internal TElFileOutStream outStream;
		internal TElFileCompressProgress progress;
		public byte[] header;
		public uint headerSize;
		internal object enc;
		internal SBLzmaEnc.TElLzmaEncProps props;
		internal SBLzmaDec.TElLzmaDec state;
		public ulong unpackedSize;
		public bool thereIsSize;
		public bool decodeInitialized;
		public byte[] OutBuffer;
	}
}

namespace SBLzmaEnc
{
	internal partial class TElLzmaEnc
	{
		internal TElLzmaEncProps props;
	}

	[ComVisible(true)]
	public class __Global
	{
		/// <summary>Writes the encoder's output through an ISeqOutStream.</summary>
		class SeqOutStream : Stream
		{
			readonly SBLzmaCommon.ISeqOutStream FOut;
			public ulong Written;
			public bool Failed;
			public SeqOutStream(SBLzmaCommon.ISeqOutStream Out) { FOut = Out; }
			public override void Write(byte[] buffer, int offset, int count)
			{
				byte[] Data = offset == 0 ? buffer : SBUtils.__Global.CloneArray(buffer, offset, count);
				if (FOut.Write(FOut, Data, (uint)count) != (uint)count)
					Failed = true;
				Written += (ulong)count;
			}
			public override bool CanRead { get { return false; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return true; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
		}

		internal static object LzmaEnc_Create(SBLzmaCommon.ISzAlloc alloc)
		{
			TElLzmaEnc Result = new TElLzmaEnc();
			Result.props = new TElLzmaEncProps();
			LzmaEncProps_Init(Result.props);
			return Result;
		}

		internal static void LzmaEnc_Destroy(object p, SBLzmaCommon.ISzAlloc alloc, SBLzmaCommon.ISzAlloc allocBig)
		{
		}

		/// <summary>Level 5 defaults: the dictionary, fast bytes and literal/position bits are chosen in SetProps.</summary>
		internal static void LzmaEncProps_Init(TElLzmaEncProps p)
		{
			p.level = 5;
			p.dictSize = 0;
			p.reduceSize = ulong.MaxValue;
			p.lc = -1;
			p.lp = -1;
			p.pb = -1;
			p.algo = -1;
			p.fb = -1;
			p.btMode = -1;
			p.numHashBytes = -1;
			p.mc = 0;
			p.writeEndMark = false;
			p.numThreads = -1;
		}

		internal static int LzmaEnc_SetProps(object p, TElLzmaEncProps props)
		{
			TElLzmaEncProps P = new TElLzmaEncProps(props);
			int Level = P.level < 0 ? 5 : Math.Min(P.level, 9);
			if (P.dictSize == 0)
				P.dictSize = Level <= 5 ? (1u << (Level * 2 + 14)) : (Level == 6 ? (1u << 25) : (1u << 26));
			if (P.fb < 0)
				P.fb = Level < 7 ? 32 : 64;
			// The coder used keeps lc 3, lp 0, pb 2.
			P.lc = 3;
			P.lp = 0;
			P.pb = 2;
			(p as TElLzmaEnc).props = P;
			return 0;
		}

		/// <summary>The five property bytes: (pb * 5 + lp) * 9 + lc, then the dictionary size little-endian.</summary>
		internal static int LzmaEnc_WriteProperties(object p, byte[] props, ref uint size)
		{
			if (size < 5)
				return 5;
			TElLzmaEncProps P = (p as TElLzmaEnc).props;
			props[0] = (byte)((P.pb * 5 + P.lp) * 9 + P.lc);
			for (int i = 0; i < 4; i++)
				props[1 + i] = (byte)(P.dictSize >> (8 * i));
			size = 5;
			return 0;
		}

		/// <summary>Encodes everything inStream gives into outStream; 0, 9 (write error) or 10 (cancelled by progress).</summary>
		internal static int LzmaEnc_Encode(object p, SBLzmaCommon.ISeqOutStream outStream, SBLzmaCommon.ISeqInStream inStream, SBLzmaCommon.ICompressProgress progress, SBLzmaCommon.ISzAlloc alloc, SBLzmaCommon.ISzAlloc allocBig)
		{
			TElLzmaEncProps P = (p as TElLzmaEnc).props;
			SeqOutStream Out = new SeqOutStream(outStream);
			byte[] Buf = new byte[65536];
			ulong InTotal = 0;
			using (SharpCompress.Compressors.LZMA.LzmaStream Lzma = new SharpCompress.Compressors.LZMA.LzmaStream(
				new SharpCompress.Compressors.LZMA.LzmaEncoderProperties(P.writeEndMark, (int)P.dictSize, P.fb), false, Out))
			{
				while (true)
				{
					uint Size = (uint)Buf.Length;
					int Res = inStream.Read(inStream, Buf, 0, ref Size);
					if (Res != 0)
						return Res;
					if (Size == 0)
						break;
					Lzma.Write(Buf, 0, (int)Size);
					InTotal += Size;
					if (Out.Failed)
						return 9;
					if (progress != null && progress.Progress(progress, InTotal, Out.Written) != 0)
						return 10;
				}
			}
			return Out.Failed ? 9 : 0;
		}
	}
}

namespace SBLzmaDec
{
	[ComVisible(true)]
	public enum TSBLzmaFinishMode { LZMA_FINISH_ANY, LZMA_FINISH_END }

	[ComVisible(true)]
	public enum TSBLzmaStatus { LZMA_STATUS_NOT_SPECIFIED, LZMA_STATUS_FINISHED_WITH_MARK, LZMA_STATUS_NOT_FINISHED, LZMA_STATUS_NEEDS_MORE_INPUT, LZMA_STATUS_MAYBE_FINISHED_WITHOUT_MARK }

	/// <summary>
	/// A decoder fed in chunks: input goes into a pipe that a worker thread's decoder reads; what it
	/// decodes waits in Output until DecodeToBuf hands it out.
	/// </summary>
	[ComVisible(true)]
	public class TElLzmaDec
	{
		internal byte[] Props;
		internal readonly Queue<byte[]> Pipe = new Queue<byte[]>();
		internal byte[] PipeHead;
		internal int PipeHeadPos;
		internal bool WorkerWaiting;
		internal bool Closed;
		internal bool Done;
		internal Exception Error;
		internal readonly MemoryStream Output = new MemoryStream();
		internal int OutputPos;
		internal uint Unreported;
		internal Thread Worker;

		internal int PipeRead(byte[] buffer, int offset, int count)
		{
			lock (this)
			{
				while ((PipeHead == null || PipeHeadPos >= PipeHead.Length) && Pipe.Count == 0 && !Closed)
				{
					FlushDecoded();
					WorkerWaiting = true;
					Monitor.PulseAll(this);
					Monitor.Wait(this);
				}
				WorkerWaiting = false;
				if (PipeHead == null || PipeHeadPos >= PipeHead.Length)
				{
					if (Pipe.Count == 0)
						return 0;
					PipeHead = Pipe.Dequeue();
					PipeHeadPos = 0;
				}
				int N = Math.Min(count, PipeHead.Length - PipeHeadPos);
				Array.Copy(PipeHead, PipeHeadPos, buffer, offset, N);
				PipeHeadPos += N;
				return N;
			}
		}

		internal byte[] Decoded = new byte[4096];
		internal int DecodedLen;

		/// <summary>Moves what the worker decoded into Output (under the lock).</summary>
		internal void FlushDecoded()
		{
			Output.Write(Decoded, 0, DecodedLen);
			DecodedLen = 0;
		}

		internal bool PipeEmpty()
		{
			return (PipeHead == null || PipeHeadPos >= PipeHead.Length) && Pipe.Count == 0;
		}

		class PipeStream : Stream
		{
			readonly TElLzmaDec D;
			public PipeStream(TElLzmaDec Dec) { D = Dec; }
			public override int Read(byte[] buffer, int offset, int count) { return D.PipeRead(buffer, offset, count); }
			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		}

		internal void Run()
		{
			try
			{
				using (SharpCompress.Compressors.LZMA.LzmaStream Lzma = new SharpCompress.Compressors.LZMA.LzmaStream(Props, new PipeStream(this)))
				{
					// The decoder's Read returns only when its count is filled, so it is asked one
					// byte at a time: what is decoded reaches Output before the worker waits for input.
					byte[] One = new byte[1];
					while (Lzma.Read(One, 0, 1) > 0)
					{
						Decoded[DecodedLen++] = One[0];
						if (DecodedLen == Decoded.Length)
							lock (this)
								FlushDecoded();
					}
				}
			}
			catch (Exception E)
			{
				lock (this)
					Error = E;
			}
			lock (this)
			{
				FlushDecoded();
				Done = true;
				Monitor.PulseAll(this);
			}
		}
	}

	[ComVisible(true)]
	public class __Global
	{
		internal static void LzmaDec_Construct(TElLzmaDec p)
		{
		}

		/// <summary>Takes the 5 property bytes (lc/lp/pb and the dictionary size).</summary>
		internal static int LzmaDec_Allocate(TElLzmaDec p, byte[] props, int propsSize, SBLzmaCommon.ISzAlloc alloc)
		{
			if (propsSize < 5 || props == null || props.Length < 5 || props[0] >= 9 * 5 * 5)
				return 4;
			p.Props = SBUtils.__Global.CloneArray(props, 0, 5);
			return 0;
		}

		internal static void LzmaDec_Init(TElLzmaDec p)
		{
			p.Worker = new Thread(p.Run);
			p.Worker.IsBackground = true;
			p.Worker.Start();
		}

		/// <summary>
		/// Feeds the input (once per chunk) and hands out up to outSize decoded bytes; the chunk is
		/// reported as consumed when nothing of it is left to hand out. 0 on success, 1 on a data error.
		/// </summary>
		internal static int LzmaDec_DecodeToBuf(TElLzmaDec p, byte[] dest, uint destPos, ref uint destLen, byte[] src, uint srcPos, ref uint srcLen, TSBLzmaFinishMode finishMode, ref TSBLzmaStatus status)
		{
			lock (p)
			{
				if (p.Unreported == 0 && srcLen > 0 && !p.Done)
				{
					p.Pipe.Enqueue(SBUtils.__Global.CloneArray(src, (int)srcPos, (int)srcLen));
					p.Unreported = srcLen;
					Monitor.PulseAll(p);
					while (!p.Done && !(p.WorkerWaiting && p.PipeEmpty()))
						Monitor.Wait(p);
				}
				else if (p.Unreported == 0)
					p.Unreported = srcLen;
				int Pending = (int)p.Output.Length - p.OutputPos;
				int N = (int)Math.Min((uint)Pending, destLen);
				if (N > 0)
					Array.Copy(p.Output.GetBuffer(), p.OutputPos, dest, destPos, N);
				p.OutputPos += N;
				if (p.OutputPos == p.Output.Length)
				{
					p.Output.SetLength(0);
					p.OutputPos = 0;
					srcLen = p.Unreported;
					p.Unreported = 0;
				}
				else
					srcLen = 0;
				destLen = (uint)N;
				status = p.Done && p.Output.Length == 0 ? TSBLzmaStatus.LZMA_STATUS_FINISHED_WITH_MARK : TSBLzmaStatus.LZMA_STATUS_NOT_FINISHED;
				return p.Error != null && p.Output.Length == 0 ? 1 : 0;
			}
		}

		internal static void LzmaDec_Free(TElLzmaDec p, SBLzmaCommon.ISzAlloc alloc)
		{
			if (p == null)
				return;
			lock (p)
			{
				p.Closed = true;
				Monitor.PulseAll(p);
			}
		}
	}
}
