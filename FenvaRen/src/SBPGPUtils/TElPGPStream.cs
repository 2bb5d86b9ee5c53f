/*
 * Defines a base for chained PGP data streams and a subclass that wraps data in an armored text
 * block: a Base64 body between BEGIN and END lines, with header lines and a CRC24 checksum line.
 * Process points input and output at the OnRead and OnWrite events, clears the buffers, links any
 * PassTo stream so that it reads from this stream's pass buffer, and then runs Initialize. In the
 * armoring stream, each DataAvailable call pulls one chunk through ProcessBlock, and the chunk
 * marked last triggers NFinalize and OnFinish. When PassTo is set, WriteToOutput queues bytes in
 * FPassToBuffer and keeps calling the downstream DataAvailable until that buffer is empty.
 * ProcessStream runs the whole cycle over .NET streams by swapping in its own handlers and looping
 * until FState is 255.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using SBUtils;
using SBPGPUtils;
using SBSharedResource;
using SBPGPConstants;



namespace SBPGPUtils
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}
}

namespace SBPGPStreams
{
	/// <summary>
	/// Base class for chainable PGP streams; subclasses override Initialize, ProcessBlock,
	/// NFinalize and DataAvailable, while this class routes input from events and output either to
	/// events or to a linked PassTo stream.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPStream : TSBDisposableBase
	{
		internal TSBInputFunc FInputFunc;
		internal TSBOutputFunc FOutputFunc;
		internal SBPGPEntities.TSBPGPReadEvent FOnRead;
		internal SBPGPEntities.TSBPGPWriteEvent FOnWrite;
		internal TNotifyEvent FOnFinish;
		internal SBPGPEntities.TSBPGPTemporaryStreamEvent FOnTemporaryStream;

		// User data
		internal Object FReadUserData;
		internal Object FWriteUserData;

		// Internal buffer
		internal byte[] FBuffer;
		/// <summary>
		/// Set to false by Process at the start of each run.
		/// </summary>
		internal bool FLastChunk;

		// Chainability
		internal TElPGPStream FPassTo;
		/// <summary>
		/// Holds bytes written by this stream that the PassTo stream has not yet read through
		/// OnPassToRead.
		/// </summary>
		internal byte[] FPassToBuffer;

		// Processing control
		internal int FState;
		/// <summary>
		/// Count of input bytes that ProcessStream may still read; OnSelfRead lowers it after each
		/// read.
		/// </summary>
		internal int FBytesLeft;

		internal bool FUseOldPackets;

		internal byte[] FTempBuffer;
		/// <summary>
		/// Allocated at 131072 bytes by the constructor and released in Destroy.
		/// </summary>
		internal uint FTempBufferSize;

		/// <summary>
		/// Reset to 0 by each Process call and exposed through ProcessedLength.
		/// </summary>
		internal Int64 FProcessedLength;

		internal bool FIgnoreDataPacketLengthTag;

		internal void WriteOutputToEvent(byte[] Buffer, int Index, int Size)
		{
			if (FOnWrite != null)
				FOnWrite(this, FWriteUserData, Buffer, Index, Size);
		}

		/// <summary>
		/// With no OnRead handler this reports 0 bytes and Last = true, so a consumer finalizes
		/// rather than waiting for more data.
		/// </summary>
		internal int ReadInputFromEvent(ref byte[] Buffer, int MaxSize, ref bool Last)
		{
			int Result;
			Result = 0;
			if (FOnRead != null)
				FOnRead(this, FReadUserData, ref Buffer, MaxSize, ref Result, ref Last);
			else
			{
				Result = 0;
				Last = true;
			}
			return Result;
		}

		/// <summary>
		/// Installed by Process as the downstream stream's read handler, so FPassToBuffer and
		/// FState here belong to the upstream stream. For example, with 100 queued bytes and
		/// MaxSize 64, it hands over 64 bytes, shifts the remaining 36 to the front and shrinks the
		/// buffer to 36.
		/// </summary>
		internal void OnPassToRead(object Sender, Object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			Written = (int)SBUtils.__Global.Min(FPassToBuffer == null ? 0 : FPassToBuffer.Length, MaxSize);
			SBUtils.__Global.SBMove(FPassToBuffer, 0, Buffer, 0, Written);
			SBUtils.__Global.SBMove(FPassToBuffer,Written, FPassToBuffer, 0, (FPassToBuffer == null ? 0 : FPassToBuffer.Length) - Written);
			SBUtils.__Global.SetLength(ref FPassToBuffer, (FPassToBuffer == null ? 0 : FPassToBuffer.Length) - Written);
			Last = false;

			// The downstream stream sees its input as ended only once this upstream stream has
			// reached state 255.
			Last = FState == 255;
		}

		/// <summary>
		/// UserData is the input stream passed through Process by ProcessStream. Reads never go
		/// past FBytesLeft, so a Count limit is respected.
		/// </summary>
		internal void OnSelfRead(object Sender, Object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			Stream FromStream;
			FromStream = UserData as Stream;
			Written = FromStream.Read(Buffer, 0, (int)SBUtils.__Global.Min(MaxSize, FBytesLeft));
			FBytesLeft -= Written;
			// Input counts as ended when the byte budget is used up, or when the stream position
			// has reached the stream size before the budget runs out.
			Last = FBytesLeft != 0 ? SBStreams.__Global.StreamPosition(FromStream) >= SBStreams.__Global.StreamSize(FromStream) : true;
		}

		internal void OnSelfWrite(object Sender, Object UserData, byte[] Buffer, int Index, int Size)
		{
			Stream ToStream;
			ToStream = UserData as Stream;
			ToStream.Write(Buffer, Index, Size);
		}

		/// <summary>
		/// ProcessStream installs this as OnFinish; setting 255 ends its DataAvailable loop.
		/// </summary>
		internal void OnSelfFinish(object Sender)
		{
			FState = 255;
		}

		/// <summary>
		/// With no OnTemporaryStream handler, the caller receives a null stream.
		/// </summary>
		internal void OnEntityTempStream(object Sender, ref Stream Stream, ref bool FreeOnExit)
		{
			if (FOnTemporaryStream != null)
				FOnTemporaryStream(this, ref Stream, ref FreeOnExit);
			else
				Stream = null;
		}


		protected virtual void Initialize()
		{
		}

		protected virtual void ProcessBlock(byte[] Buffer, int Index, int Size)
		{

		}

		protected virtual void NFinalize()
		{
		}

		protected int ReadFromInput(ref byte[] Buffer, int MaxSize, ref bool Last)
		{
			int Result;
			if (FInputFunc != null)
				Result = FInputFunc(ref Buffer, MaxSize, ref Last);
			else
				Result = 0;
			return Result;
		}

		/// <summary>
		/// When chained, data is queued and the downstream DataAvailable is called repeatedly until
		/// it has drained every queued byte. Only then does this call return, so writes pass
		/// through the chain synchronously.
		/// </summary>
		protected void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			TElPGPStream _self = this;

			if (_self.FPassTo != null)
			{
				_self.WriteToPassToBuffer(Buffer, Index, Size);
				while ((_self.FPassToBuffer == null ? 0 : _self.FPassToBuffer.Length) > 0)
				{
					_self.FPassTo.DataAvailable();
				}
			}
			else
				if (_self.FOutputFunc != null)
				_self.FOutputFunc(Buffer, Index, Size);
		}

		/// <summary>
		/// Appends to FBuffer: a 10-byte buffer given Size 5 grows to 15 bytes, and the new data
		/// lands at indexes 10 to 14.
		/// </summary>
		protected void WriteToInternalBuffer(byte[] Buffer, int Index, int Size)
		{
			SBUtils.__Global.SetLength(ref FBuffer, (FBuffer == null ? 0 : FBuffer.Length) + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FBuffer, (FBuffer == null ? 0 : FBuffer.Length) - Size, Size);
		}

		protected void WriteToPassToBuffer(byte[] Buffer, int Index, int Size)
		{
			SBUtils.__Global.SetLength(ref FPassToBuffer, (FPassToBuffer == null ? 0 : FPassToBuffer.Length) + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FPassToBuffer, (FPassToBuffer == null ? 0 : FPassToBuffer.Length) - Size, Size);
		}

		protected void SetPassTo(TElPGPStream Value)
		{
			FPassTo = Value;
		}

		public TElPGPStream()
			: base()
		{
			FOutputFunc = null;
			FUseOldPackets = false;
			SBUtils.__Global.SetLength(ref FTempBuffer, 131072);
			FTempBufferSize = 131072;
			FProcessedLength = 0;
			FIgnoreDataPacketLengthTag = false;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FBuffer);
			SBUtils.__Global.ReleaseArray(ref FPassToBuffer);
			SBUtils.__Global.ReleaseArray(ref FTempBuffer);
			FReadUserData = null;
			FWriteUserData = null;
			FPassTo = null;
			base.Destroy();
		}

		/// <summary>
		/// Empty in the base class; subclasses pull input and produce output here.
		/// </summary>
		public virtual void DataAvailable()
		{
		}

		/// <summary>
		/// The downstream stream is processed before this stream's Initialize runs. That order
		/// matters because Initialize may already write output, for example the armor header, into
		/// the chain.
		/// </summary>
		public void Process(Object AReadUserData, Object AWriteUserData)
		{
			TElPGPStream _self = this;
			FWriteUserData = AWriteUserData;
			FReadUserData = AReadUserData;

			FInputFunc = new TSBInputFunc(_self.ReadInputFromEvent);
			FOutputFunc = new TSBOutputFunc(_self.WriteOutputToEvent);

			SBUtils.__Global.SetLength(ref FBuffer, 0);
			SBUtils.__Global.SetLength(ref FPassToBuffer, 0);

			FProcessedLength = 0;

			FLastChunk = false;
			if (FPassTo != null)
			{
				// The downstream stream reads from this stream's FPassToBuffer instead of from its
				// own OnRead handlers.
				FPassTo.FOnRead = new SBPGPEntities.TSBPGPReadEvent(_self.OnPassToRead);
				FPassTo.Process(AReadUserData, AWriteUserData);
			}
			Initialize();
		}

		/// <summary>
		/// The caller's read, write and finish handlers are saved here and restored in the finally
		/// block. While this method runs, only the internal handlers are active.
		/// </summary>
		public void ProcessStream(Stream AInputStream, Stream AOutputStream, int Count = 0)
		{
			TElPGPStream _self = this;
			SBPGPEntities.TSBPGPReadEvent PrevReadHandler;
			SBPGPEntities.TSBPGPWriteEvent PrevWriteHandler;
			TNotifyEvent PrevFinishHandler;
			PrevReadHandler = FOnRead;
			PrevWriteHandler = FOnWrite;
			PrevFinishHandler = FOnFinish;
			FState = 0;
			// Count 0 means the rest of the stream. For example, a size of 1000 at position 200
			// gives 800; with Count 500 the budget is min(800, 500) = 500.
			if (Count == 0)
				FBytesLeft = (int)(SBStreams.__Global.StreamSize(AInputStream) - SBStreams.__Global.StreamPosition(AInputStream));
			else
				FBytesLeft = (int)SBUtils.__Global.Min(SBStreams.__Global.StreamSize(AInputStream) - SBStreams.__Global.StreamPosition(AInputStream), Count);

			FOnRead = new SBPGPEntities.TSBPGPReadEvent(_self.OnSelfRead);
			FOnWrite = new SBPGPEntities.TSBPGPWriteEvent(_self.OnSelfWrite);
			FOnFinish = new TNotifyEvent(_self.OnSelfFinish);
			_self.Process(AInputStream, AOutputStream);
			try
			{
				// Loops until OnSelfFinish, or the subclass itself, sets FState to 255.
				// DataAvailable must eventually reach the last chunk for this loop to end.
				while (FState != 255)
				{
					_self.DataAvailable();
				}

			}
			finally
			{
				FOnRead = PrevReadHandler;
				FOnWrite = PrevWriteHandler;
				FOnFinish = PrevFinishHandler;
			}
		}

		public TElPGPStream PassTo
		{
			get
			{
				return FPassTo;
			}
			set
			{
				TElPGPStream _self = this;
				_self.SetPassTo(value);
			}
		}
		public bool UseOldPackets
		{
			get
			{
				return FUseOldPackets;
			}
			set
			{
				FUseOldPackets = value;
			}
		}

		public Int64 ProcessedLength
		{
			get
			{
				return FProcessedLength;
			}
		}

		public bool IgnoreDataPacketLengthTag
		{
			get
			{
				return FIgnoreDataPacketLengthTag;
			}
			set
			{
				FIgnoreDataPacketLengthTag = value;
			}
		}
		/// <summary>
		/// Handlers are combined into a multicast delegate. By C# rules, each handler sees the ref
		/// values left by the previous one, and the final values are the ones returned.
		/// </summary>
		public event SBPGPEntities.TSBPGPReadEvent OnRead
		{
			add
			{
				FOnRead = Delegate.Combine(FOnRead, value) as SBPGPEntities.TSBPGPReadEvent;
			}
			remove
			{
				FOnRead = Delegate.Remove(FOnRead, value) as SBPGPEntities.TSBPGPReadEvent;
			}
		}

		public event SBPGPEntities.TSBPGPWriteEvent OnWrite
		{
			add
			{
				FOnWrite = Delegate.Combine(FOnWrite, value) as SBPGPEntities.TSBPGPWriteEvent;
			}
			remove
			{
				FOnWrite = Delegate.Remove(FOnWrite, value) as SBPGPEntities.TSBPGPWriteEvent;
			}
		}

		public event TNotifyEvent OnFinish
		{
			add
			{
				FOnFinish = Delegate.Combine(FOnFinish, value) as TNotifyEvent;
			}
			remove
			{
				FOnFinish = Delegate.Remove(FOnFinish, value) as TNotifyEvent;
			}
		}

		public event SBPGPEntities.TSBPGPTemporaryStreamEvent OnTemporaryStream
		{
			add
			{
				FOnTemporaryStream = Delegate.Combine(FOnTemporaryStream, value) as SBPGPEntities.TSBPGPTemporaryStreamEvent;
			}
			remove
			{
				FOnTemporaryStream = Delegate.Remove(FOnTemporaryStream, value) as SBPGPEntities.TSBPGPTemporaryStreamEvent;
			}
		}

		/// <summary>
		/// Returns the class-reference singleton; subclasses override this so that it matches the
		/// runtime type.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public class MetaClass
		{
			public MetaClass()
				: base()
			{
			}

			public static MetaClass Instance
			{
				get
				{
					return MetaClass.fInstance;
				}
			}

			public virtual Type ActualType
			{
				get
				{
					return typeof(TElPGPStream);
				}
			}

			internal static readonly MetaClass fInstance;

			static MetaClass()
			{
				MetaClass.fInstance = new MetaClass();
			}

			public Object @new()
			{
				return new TElPGPStream();
			}

		}

	}
}

namespace SBPGPStreams
{
	/// <summary>
	/// Produces armored output: a header block, a Base64 body with lines of FLineLength characters,
	/// a CRC24 line, and an END line that repeats Boundary.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPArmoringStream : TElPGPStream
	{
		protected SBEncoding.TSBBase64Context FContext;
		protected int FLineLength;
		protected string FHeader;
		protected byte[] FSpool;
		/// <summary>
		/// Running CRC24 over the raw, unencoded input. It is seeded in Initialize and emitted by
		/// NFinalize.
		/// </summary>
		protected uint FCRC;
		protected SBStringList.TElStringList FHeaders;

		/// <summary>
		/// Writes the whole text header before any data is processed, then resets the checksum and
		/// the Base64 encoder.
		/// </summary>
		protected override void Initialize()
		{
			TElPGPArmoringStream _self = this;
			byte[] Buffer = null;
			try
			{

				SBUtils.__Global.SetLength(ref FSpool, 0);
				// Rounds the line length up to a multiple of 4, so each line holds whole Base64
				// groups. For example, 70 becomes 72, while 0 stays 0.
				while ((FLineLength & 3) != 0)
				{
					FLineLength++;
				}
				_self.WriteToOutput(SBConstants.__Global.FiveDashesByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.FiveDashesByteArray));
				_self.WriteToOutput(SBPGPConstants.__Global.BEGIN_LINE, 0, SBUtils.__Global.ConstLength(SBPGPConstants.__Global.BEGIN_LINE));
				Buffer = SBStrUtils.__Global.StrToUTF8(FHeader);
				_self.WriteToOutput(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
				_self.WriteToOutput(SBConstants.__Global.FiveDashesByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.FiveDashesByteArray));
				_self.WriteToOutput(SBConstants.__Global.CRLFByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFByteArray));
				// When GetTimeLen does not return 1, a header line that reports GetRemainingDays
				// is appended to Headers before the headers are written.
				if (SBUtils.__Global.GetTimeLen() != 1)
				{
					FHeaders.Add(string.Format("Generator: SecureBlackbox. This is a TIME-LIMITED version that will expire in {0} days.", SBUtils.__Global.GetRemainingDays()));
				}
				int Tmp856 = (FHeaders.Count - 1);
				int I = 0;
				if (I <= Tmp856)
					do
					{
						Buffer = SBStrUtils.__Global.StrToUTF8(FHeaders[I]);
						_self.WriteToOutput(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
						_self.WriteToOutput(SBConstants.__Global.CRLFByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFByteArray));
						I++;
					}
					while (!(I > Tmp856));
				// An empty line separates the header lines from the Base64 body.
				_self.WriteToOutput(SBConstants.__Global.CRLFByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFByteArray));
				FState = 0;
				// Seeds the running CRC24 with its starting value.
				FCRC = 11994318;
				SBEncoding.__Global.B64InitializeEncoding(ref FContext, FLineLength, SBTypes.TSBEOLMarker.emCRLF, true);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}

		protected override void ProcessBlock(byte[] Buffer, int Index, int Size)
		{
			TElPGPArmoringStream _self = this;
			byte[] OutBuffer = null;
			try
			{
				// The checksum is updated over the raw input bytes before they are encoded.
				FCRC = SBPGPUtils.__Global.CRC24(Buffer, Index, Size, FCRC);
				int OutSize = 0;
				// The first call, given no room, leaves the needed size in OutSize. The buffer is
				// then sized to that value and the call is repeated, and a failure of the second
				// call raises an exception.
				SBEncoding.__Global.B64Encode(ref FContext, Buffer, Index, Size, ref OutBuffer, 0, ref OutSize);
				if (OutSize > 0)
				{
					SBUtils.__Global.SetLength(ref OutBuffer, OutSize);
					if (!SBEncoding.__Global.B64Encode(ref FContext, Buffer, Index, Size, ref OutBuffer, 0, ref OutSize))
						throw new SBPGPExceptions.EElPGPException("Internal exception {0}");
					_self.WriteToOutput(OutBuffer, 0, OutSize);
				}

			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref OutBuffer);
			}
		}

		protected override void NFinalize()
		{
			TElPGPArmoringStream _self = this;
			byte[] OutBuffer = null;
			byte[] Tail = null;
			try
			{
				// The 255 guard makes a repeated call do nothing, so the trailer is written only
				// once.
				if (FState != 255)
				{
					int OutSize = 0;
					// Flushes any partial Base64 group and line still held in the encoder, using
					// the same two-call sizing pattern as ProcessBlock.
					SBEncoding.__Global.B64FinalizeEncoding(ref FContext, ref OutBuffer, 0, ref OutSize);
					if (OutSize > 0)
					{
						SBUtils.__Global.SetLength(ref OutBuffer, OutSize);
						if (!SBEncoding.__Global.B64FinalizeEncoding(ref FContext, ref OutBuffer, 0, ref OutSize))
							throw new SBPGPExceptions.EElPGPException("Internal exception {0}");
						_self.WriteToOutput(OutBuffer, 0, OutSize);
					}
					SBUtils.__Global.SetLength(ref Tail, 3);
					// The CRC is split into three big-endian bytes: 0x123456 gives 0x12, 0x34,
					// 0x56.
					Tail[0] = (byte)((FCRC >> 16) & 255);
					Tail[1] = (byte)((FCRC >> 8) & 255);
					Tail[2] = (byte)(FCRC & 255);
					SBUtils.__Global.SetLength(ref OutBuffer, 4);
					OutSize = 4;
					// The encoder is reset with no line breaking, so the 3 checksum bytes encode
					// into exactly 4 characters on a single line.
					SBEncoding.__Global.B64InitializeEncoding(ref FContext, 0, SBTypes.TSBEOLMarker.emNone, false);
					if (!SBEncoding.__Global.B64Encode(ref FContext, Tail, 0, 3, ref OutBuffer, 0, ref OutSize))
						throw new SBPGPExceptions.EElPGPException("Internal exception {0}");
					// The checksum line is the EqualCharByteArray marker followed by the 4 encoded
					// characters and CRLF.
					_self.WriteToOutput(SBConstants.__Global.EqualCharByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.EqualCharByteArray));
					_self.WriteToOutput(OutBuffer, 0, 4);
					_self.WriteToOutput(SBConstants.__Global.CRLFByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFByteArray));
					_self.WriteToOutput(SBConstants.__Global.FiveDashesByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.FiveDashesByteArray));
					_self.WriteToOutput(SBPGPConstants.__Global.END_LINE, 0, SBUtils.__Global.ConstLength(SBPGPConstants.__Global.END_LINE));
					OutBuffer = SBStrUtils.__Global.StrToUTF8(FHeader);
					_self.WriteToOutput(OutBuffer, 0, OutBuffer == null ? 0 : OutBuffer.Length);
					_self.WriteToOutput(SBConstants.__Global.FiveDashesByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.FiveDashesByteArray));
					// Marks the stream as finished; DataAvailable and ProcessStream both stop on
					// this value.
					FState = 255;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref OutBuffer);
				SBUtils.__Global.ReleaseArray(ref Tail);
			}
		}

		public TElPGPArmoringStream()
			: base()
		{
			// The default of 64 is already a multiple of 4, so Initialize leaves it unchanged.
			FLineLength = 64;

			FHeaders = new SBStringList.TElStringList();
		}

		public override void Destroy()
		{
			object HeadersObject = FHeaders;
			SBUtils.__Global.FreeAndNil(ref HeadersObject);
			FHeaders = (SBStringList.TElStringList)HeadersObject;

			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseString(ref FHeader);
			base.Destroy();
		}

		/// <summary>
		/// Handles one input chunk of at most 65536 bytes per call, using a fresh buffer each time.
		/// Once the state is 255, further calls do nothing.
		/// </summary>
		public override void DataAvailable()
		{
			TElPGPArmoringStream _self = this;
			byte[] Buffer = null;
			if (FState != 255)
			{
				try
				{
					bool Last = false;
					SBUtils.__Global.SetLength(ref Buffer, 65536);
					int Written = _self.ReadFromInput(ref Buffer, 65536, ref Last);
					_self.ProcessBlock(Buffer, 0, Written);
					// Finalizing and firing OnFinish happen only after the last chunk itself has
					// been encoded.
					if (Last)
					{
						_self.NFinalize();
						if (FOnFinish != null)
							FOnFinish(this);
					}

				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Buffer);
				}

			}
		}
		public int LineLength
		{
			get
			{
				return FLineLength;
			}
			set
			{
				FLineLength = value;
			}
		}

		/// <summary>
		/// The label written after the BEGIN and END markers.
		/// </summary>
		public string Boundary
		{
			get
			{
				return FHeader;
			}
			set
			{
				FHeader = value;
			}
		}

		/// <summary>
		/// Lines written as-is between the header line and the blank line. Initialize can also
		/// append one entry to this list.
		/// </summary>
		public SBStringList.TElStringList Headers
		{
			get
			{
				return FHeaders;
			}
		}

		public override TElPGPStream.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public new class MetaClass : TElPGPStream.MetaClass
		{
			public MetaClass()
				: base()
			{
			}

			public static new MetaClass Instance
			{
				get
				{
					return MetaClass.fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElPGPArmoringStream);
				}
			}

			internal static new readonly MetaClass fInstance;

			static MetaClass()
			{
				MetaClass.fInstance = new MetaClass();
			}

			public new Object @new()
			{
				return new TElPGPArmoringStream();
			}

		}

	}
}
