/*
 * Drives a pooled TElASN1Parser over either a byte range or a stream and turns its callbacks into
 * OnTagBegin, OnTagEnd and OnTagData events. ProcessBuffer and ProcessStream attach the read, skip
 * and data handlers that suit their source, push a virtual root onto FStack, run the parse and
 * then close any tags still open. OpenChildTag and CloseCurrentTag keep FStack as the chain of
 * open tags, so each event sees the tag it belongs to and its parents. FCurrOffset counts bytes
 * consumed and becomes the result, and in single-tag mode reads and skips stop once the outer tag
 * has closed.
 */
using SBASN1;
using SBASN1Tree;
using SBUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;


namespace SBASN1Tree
{
	[ComVisible(true)]
	public partial class TElASN1StreamProcessor : TSBDisposableBase
	{
		protected Stream FInputStream;

		/// <summary>
		/// Bytes the stream handlers may still consume, or -1 when ProcessStream was given no
		/// positive limit.
		/// </summary>
		protected long FInputStreamCount;

		protected bool FOnePassMode;

		protected byte[] FBuffer;

		/// <summary>
		/// Start of the data: the buffer's StartIndex, or the stream position at entry when not in
		/// one-pass mode; ReturnStreamData seeks relative to it.
		/// </summary>
		protected long FInputOffset;

		protected long FBufferLength;

		/// <summary>
		/// Bytes consumed since the current parse began; it is the buffer read position relative to
		/// FInputOffset and the value ProcessBuffer and ProcessStream return.
		/// </summary>
		protected long FCurrOffset;

		protected byte[] FTmpBuffer;

		protected bool FSingleLoad;

		/// <summary>
		/// Set by CloseCurrentTag in single-tag mode once only the virtual root is left; while it
		/// holds and FSizeLeft is not positive, the read and skip handlers report no data so the
		/// parser stops.
		/// </summary>
		protected bool FDataProcessed;

		protected long FSizeLeft;

		protected int FLastHeaderLen;

		protected bool FLastHeaderUndefLen;

		protected long FMaxStreamPos;

		protected int FMaxSimpleTagLength;

		/// <summary>
		/// Open tags as TElASN1TagInfo objects from the shared pool; index 0 is the virtual root,
		/// the last entry is the innermost open tag.
		/// </summary>
		protected ArrayList FStack;

		protected TSBASN1StreamProcessorTagBeginEvent FOnTagBegin;

		protected TSBASN1StreamProcessorTagEndEvent FOnTagEnd;

		protected TSBASN1StreamProcessorTagDataEvent FOnTagData;

		/// <summary>
		/// Serves parser reads from FBuffer, copying from FInputOffset + FCurrOffset and never past
		/// FBufferLength.
		/// </summary>
		protected void HandleASN1Read(object Sender, byte[] Buffer, ref int Size)
		{
			if (FSingleLoad && FDataProcessed && FSizeLeft <= 0L)
			{
				Size = 0;
				return;
			}

			if (Size < FBufferLength - FCurrOffset)
			{
				SBUtils.__Global.SBMove(FBuffer, (int)(FInputOffset + FCurrOffset), Buffer, 0, Size);
				FCurrOffset += Size;
			}
			else
			{
				// Clamp to what is left: with FBufferLength 100, FCurrOffset 90 and a request of
				// 20, Size becomes 10 and FCurrOffset reaches 100; at the end Size becomes 0.
				Size = (int)(FBufferLength - FCurrOffset);
				SBUtils.__Global.SBMove(FBuffer, (int)(FInputOffset + FCurrOffset), Buffer, 0, Size);
				FCurrOffset += Size;
			}

			if (FSingleLoad && FDataProcessed && FSizeLeft > 0L)
			{
				FSizeLeft -= Size;
			}
		}

		/// <summary>
		/// Stream counterpart of HandleASN1Read: the request is capped by FInputStreamCount unless
		/// it is -1, and Size is set to what Stream.Read actually returned.
		/// </summary>
		protected void HandleASN1ReadStream(object Sender, byte[] Buffer, ref int Size)
		{
			if (FSingleLoad && FDataProcessed && FSizeLeft <= 0L)
			{
				Size = 0;
				return;
			}

			if (FInputStreamCount >= 0L)
			{
				Size = (int)SBUtils.__Global.Min(FInputStreamCount, (long)Size);
			}

			Size = FInputStream.Read(Buffer, 0, Size);
			FCurrOffset += Size;

			if (FInputStreamCount >= 0L)
			{
				FInputStreamCount -= Size;
			}

			if (FSingleLoad && FDataProcessed && FSizeLeft > 0L)
			{
				FSizeLeft -= Size;
			}
		}

		/// <summary>
		/// Only records the header length and undefined-length flag of the latest header in fields;
		/// nothing here acts on them.
		/// </summary>
		protected void HandleASN1TagHeader(object Sender, byte TagID, long TagLen, int HeaderLen, bool UndefLen)
		{
			FLastHeaderLen = HeaderLen;
			FLastHeaderUndefLen = UndefLen;
		}

		/// <summary>
		/// Forwards content the parser delivers in stream mode to OnTagData, tagged with the
		/// innermost open tag; the handler can set SkipRest.
		/// </summary>
		protected void HandleASN1Data(object Sender, object UserData, byte[] Buffer, int StartIndex, int Count, ref bool SkipRest)
		{
			if (FOnTagData != null)
			{
				TElASN1TagInfo LInfo;
				if (FStack.Count > 0)
				{
					LInfo = FStack[FStack.Count - 1] as TElASN1TagInfo;
				}
				else
				{
					LInfo = null;
				}

				FOnTagData(this, LInfo, Buffer, StartIndex, Count, ref SkipRest);
			}
		}

		/// <summary>
		/// Advances over buffered data without copying; Count is cut to what remains, so a skip
		/// beyond the end consumes only the rest.
		/// </summary>
		protected void HandleASN1Skip(object Sender, ref long Count)
		{
			if (FSingleLoad && FDataProcessed && FSizeLeft <= 0L)
			{
				Count = 0;
				return;
			}

			Count = SBUtils.__Global.Min(FBufferLength - FCurrOffset, Count);
			FCurrOffset += Count;

			if (FSingleLoad && FDataProcessed && FSizeLeft > 0L)
			{
				FSizeLeft -= Count;
			}
		}

		/// <summary>
		/// Skips in the stream: in one-pass mode by reading and discarding, otherwise by moving
		/// Position.
		/// </summary>
		protected void HandleASN1SkipStream(object Sender, ref long Count)
		{
			if (FSingleLoad && FDataProcessed && FSizeLeft <= 0L)
			{
				Count = 0;
				return;
			}

			if (FInputStreamCount >= 0L)
			{
				Count = SBUtils.__Global.Min(Count, FInputStreamCount);
			}

			if (Count > 0L)
			{
				if (FOnePassMode)
				{
					/* save memory by reading by portions */
					AllocateTmpBufferIfNeeded();

					long LCount = Count;
					while (LCount > 0)
					{
						// Chunks are at most the temporary buffer size; for a 40000-byte skip with
						// 16384 bytes of buffer the reads ask for 16384, 16384 and 7232.
						long l1 = SBUtils.__Global.Min(LCount, (long)(FTmpBuffer != null ? FTmpBuffer.Length : 0));
						// Read may return fewer bytes than asked; the loop repeats until the whole
						// skip is consumed or the stream ends.
						l1 = FInputStream.Read(FTmpBuffer, 0, (int)l1);
						// End of stream: Count drops by what was not skipped, so a 40000-byte skip
						// whose stream ends after 20000 bytes reports 20000.
						if (l1 <= 0)
						{
							Count -= LCount;
							break;
						}
						LCount -= l1;
						FCurrOffset += l1;

						if (FInputStreamCount >= 0L)
						{
							FInputStreamCount -= l1;
						}
					}
				}
				else
				{
					// Moving Position needs a seekable stream; this path is only taken when
					// one-pass mode is off.
					FInputStream.Position += Count;
					FCurrOffset += Count;

					if (FInputStreamCount >= 0L)
					{
						FInputStreamCount -= Count;
					}
				}
			}

			if (FSingleLoad && FDataProcessed && FSizeLeft > 0L)
			{
				FSizeLeft -= Count;
			}
		}

		/// <summary>
		/// In buffer mode the parser is told not to deliver tag content.
		/// </summary>
		protected void HandleASN1DataAvailableBuffer(object Sender, byte TagID, long DataLen, ref bool ReturnData, ref object UserData)
		{
			ReturnData = false;
		}

		/// <summary>
		/// In stream mode content is requested, so it arrives through HandleASN1Data.
		/// </summary>
		protected void HandleASN1DataAvailableStream(object Sender, byte TagID, long DataLen, ref bool ReturnData, ref object UserData)
		{
			UserData = this;
			ReturnData = true;
		}

		protected void HandleASN1DataCompleted(object Sender, object UserData)
		{
		}

		/// <summary>
		/// Allocates 16384 bytes on first use; the buffer is kept across calls and freed in
		/// Destroy.
		/// </summary>
		protected void AllocateTmpBufferIfNeeded()
		{
			if ((FTmpBuffer != null ? FTmpBuffer.Length : 0) == 0)
			{
				SBUtils.__Global.SetLength(ref FTmpBuffer, 16384);
			}
		}

		/// <summary>
		/// Re-reads Count bytes of a tag's content, starting at Offset relative to FInputOffset,
		/// and passes them to OnTagData in chunks until Count is used up, the stream ends or the
		/// handler sets skip. It returns at once without a handler or when Count is 0.
		/// </summary>
		protected void ReturnStreamData(TElASN1TagInfo TagInfo, long Offset, long Count)
		{
		    if (FOnTagData == null)
			return;

			if (Count == 0L)
				return;

			// One-pass streams cannot be moved back, so re-reading is refused with error 519.
			if (FOnePassMode)
				throw new EElASN1Error(519, "Cannot return data asynchronously in one-pass mode");

			long LPos = FInputStream.Position;
			try
			{
				FInputStream.Position = FInputOffset + Offset;
				AllocateTmpBufferIfNeeded();

				while (Count > 0)
				{
					int LWorkLen = (int)SBUtils.__Global.Min(Count, (long)(FTmpBuffer != null ? FTmpBuffer.Length : 0));

					LWorkLen = FInputStream.Read(FTmpBuffer, 0, LWorkLen);
					if (LWorkLen <= 0)
						break;

					bool LSkip = false;
					if (LWorkLen > 0)
					{
						FOnTagData(this, TagInfo, FTmpBuffer, 0, LWorkLen, ref LSkip);
					}

					if (LSkip)
						break;

					Count -= LWorkLen;
				}
			}
			finally
			{
				// The parser continues from where it was, so the original position is restored
				// even if a handler throws.
				FInputStream.Position = LPos;
			}
		}

		/// <summary>
		/// Takes a tag info from the pool, fills it and pushes it onto FStack.
		/// </summary>
		protected void OpenChildTag(int Tag, bool Constrained, long Offset, long Size, 
			bool UndefSize, int HeaderSize)
		{
			TElASN1TagInfo LInfo = __Global.ASN1TagInfoFactory().GetTagInfo();

			LInfo.FTagID = Tag;
			LInfo.FConstrained = Constrained;
			LInfo.FOffset = Offset;
			LInfo.FUndefSize = UndefSize;
			LInfo.FHeaderSize = HeaderSize;
			if (UndefSize)
			{
				LInfo.FSize = 0L;
				LInfo.FContentSize = 0L;
			}
			else
			{
				LInfo.FSize = Size;
				LInfo.FContentSize = Size - HeaderSize;
			}
			LInfo.FContentSize = Size - HeaderSize;
			// Depth is the stack size before the push: with only the virtual root on the stack a
			// top-level tag gets depth 1.
			LInfo.FDepth = FStack.Count;
			LInfo.FData = null;

			int index = 0;
			bool skip = false;
			if (FStack.Count == 0)
			{
				LInfo.FParent = null;
			}
			else
			{
				LInfo.FParent = FStack[FStack.Count - 1] as TElASN1TagInfo;
				// A child of a skipped tag is skipped too, and gets no OnTagBegin.
				skip = LInfo.FParent.FSkipContent;

				// Index counts siblings: the parent's counter is read, then incremented, so the
				// first child gets 0 and the next 1.
				index = LInfo.FParent.FNextChildIndex;
				LInfo.FParent.FNextChildIndex = LInfo.FParent.FNextChildIndex + 1;
			}

			LInfo.FIndex = index;
			FStack.Add(LInfo);

			// OnTagBegin may set skip, which is stored on the tag and inherited by its children.
			if (!skip && (FOnTagBegin != null))
			{
				FOnTagBegin(this, LInfo, ref skip);
			}

			LInfo.FSkipContent = skip;
		}

		/// <summary>
		/// Pops the innermost tag, returns it to the pool and raises OnTagEnd unless its parent is
		/// skipped, so OnTagEnd pairs with OnTagBegin; a tag that skipped itself still gets
		/// OnTagEnd. An empty stack throws error 513.
		/// </summary>
		protected void CloseCurrentTag()
		{
			if (FStack.Count > 0)
			{
				TElASN1TagInfo LInfo = FStack[FStack.Count - 1] as TElASN1TagInfo;

				if ((LInfo.FParent == null || !LInfo.FParent.FSkipContent) && FOnTagEnd != null)
				{
					FOnTagEnd(this, LInfo);
				}

				FStack.RemoveAt(FStack.Count - 1);

				__Global.ASN1TagInfoFactory().ReleaseTagInfo(ref LInfo);

				// In single-tag mode, getting back to just the virtual root means the first tag is
				// complete, which makes the read and skip handlers report no more data.
				if (FStack.Count <= 1 && FSingleLoad)
				{
					FDataProcessed = true;
					FSizeLeft = 0L;
				}
			}
			else
			{
				throw new EElASN1Error(513, "Inconsistent ASN.1 structure");
			}
		}

		public TElASN1StreamProcessor()
			: base()
		{
			FStack = new ArrayList();
			
			FTmpBuffer = null;
		}

		public override void Destroy()
		{
			if (FStack != null)
				FStack.Clear();
			
			Reset();
			// FreeAndNil takes an object by reference, so the field goes through a local of that
			// type and is copied back.
			object tempFStack = FStack;
			SBUtils.__Global.FreeAndNil(ref tempFStack);
			FStack = (ArrayList)tempFStack;
			SBUtils.__Global.ReleaseArray(ref FTmpBuffer);

			base.Destroy();
		}

		/// <summary>
		/// Returns every stacked tag info, virtual root included, to the pool, empties the stack
		/// and leaves one-pass mode.
		/// </summary>
		public void Reset()
		{
			int LTo = FStack.Count - 1;
			for (int i = 0; i <= LTo; i++)
			{
				TElASN1TagInfo LInfo = FStack[i] as TElASN1TagInfo;
				__Global.ASN1TagInfoFactory().ReleaseTagInfo(ref LInfo);
			}

			FStack.Clear();
			FOnePassMode = false;
		}

		public int ProcessBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			return ProcessBuffer(Buffer, StartIndex, Count, false);
		}

		/// <summary>
		/// Parses Count bytes starting at StartIndex and returns the bytes consumed, or -1 when
		/// parsing fails and DefaultExceptionHandler does not rethrow. With SingleTag, input after
		/// the first complete tag is left unread.
		/// </summary>
		public int ProcessBuffer(byte[] Buffer, int StartIndex, int Count, bool SingleTag)
		{
			FSingleLoad = SingleTag;
			TElASN1Parser LParser = SBASN1.__Global.ASN1ParserFactory().GetASN1Parser();

			int ret = 0;
			try
			{
				FInputStream = null;

				/* create and add virtual root element*/
				TElASN1TagInfo LInfo = __Global.ASN1TagInfoFactory().GetTagInfo();
				try
				{
					LInfo.FVirtualRoot = true;

					// The virtual root gives top-level tags a parent, so OpenChildTag can number
					// them and CloseCurrentTag can tell when the first one closed.
					FStack.Add(LInfo);

					LParser.OnRead += this.HandleASN1Read;
					LParser.OnTag += this.HandleASN1Tag;
					LParser.OnTagHeader += this.HandleASN1TagHeader;
					LParser.OnSkip += this.HandleASN1Skip;
					LParser.OnDataAvailable += this.HandleASN1DataAvailableBuffer;

					LParser.RaiseOnEOC = true;
					LParser.MaxSimpleTagLength = 0;

					FBuffer = Buffer;
					FInputOffset = StartIndex;
					FBufferLength = Count;
					FOnePassMode = false;

					// The parser may not claim more data than the buffer range holds.
					LParser.MaxDataLength = FBufferLength;

					LParser.AsyncDataMode = true;

					LParser.SingleLoad = FSingleLoad;

					FCurrOffset = 0L;
					ret = -1;
					try
					{
						LParser.Parse();
						ret = (int)FCurrOffset;
					}
					catch (Exception E)
					{
						if (SBUtils.__Global.DefaultExceptionHandler(E))
							throw;

						ret = -1;
					}

					// Only after a successful parse are still open tags closed, each raising
					// OnTagEnd; the virtual root at index 0 is left for the finally block.
					if (ret >= 0)
					{
						/* close all unclosed tags */
						while (FStack.Count > 1)
						{
							CloseCurrentTag();
						}
					}

					FBuffer = null;
				}
				finally
				{
					FStack.Clear();
					__Global.ASN1TagInfoFactory().ReleaseTagInfo(ref LInfo);
				}
			}
			finally
			{
				// The parser goes back to a shared pool, so every handler is detached before it is
				// released.
				LParser.OnRead -= this.HandleASN1Read;
				LParser.OnTag -= this.HandleASN1Tag;
				LParser.OnTagHeader -= this.HandleASN1TagHeader;
				LParser.OnSkip -= this.HandleASN1Skip;
				LParser.OnDataAvailable -= this.HandleASN1DataAvailableBuffer;

				SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref LParser);
			}

			return ret;
		}

		public long ProcessStream(Stream Stream, long Count, bool OnePass)
		{
			return ProcessStream(Stream, Count, OnePass, false);
		}

		/// <summary>
		/// Parses up to Count bytes of Stream, or to its end when Count is 0 or negative, and
		/// returns the bytes consumed or -1 as ProcessBuffer does. OnePass forbids seeking: skips
		/// read and discard, and ReturnStreamData is refused.
		/// </summary>
		public long ProcessStream(Stream Stream, long Count, bool OnePass, bool SingleTag)
		{
			FSingleLoad = SingleTag;
			TElASN1Parser LParser = SBASN1.__Global.ASN1ParserFactory().GetASN1Parser();

			long ret = 0;
			try
			{
				/* create and add virtual root element*/
				TElASN1TagInfo LInfo = __Global.ASN1TagInfoFactory().GetTagInfo();
				try
				{
					LInfo.FVirtualRoot = true;
					FStack.Add(LInfo);

					LParser.OnRead += this.HandleASN1ReadStream;
					LParser.OnTag += this.HandleASN1Tag;
					LParser.OnTagHeader += this.HandleASN1TagHeader;
					LParser.OnSkip += this.HandleASN1SkipStream;
					LParser.OnDataAvailable += this.HandleASN1DataAvailableStream;
					LParser.OnData += this.HandleASN1Data;
					LParser.OnDataCompleted += this.HandleASN1DataCompleted;

					LParser.RaiseOnEOC = true;
					LParser.MaxSimpleTagLength = 0;

					FInputStream = Stream;
					if (Count > 0L)
					{
						FInputStreamCount = Count;
					}
					else
					{
						FInputStreamCount = -1L;
					}
					FOnePassMode = OnePass;
					FBuffer = null;

					if (FInputStreamCount != -1L)
					{
						LParser.MaxDataLength = FInputStreamCount;
					}
					else
					{
						LParser.MaxDataLength = long.MaxValue;
					}

					LParser.AsyncDataMode = true;

					LParser.SingleLoad = FSingleLoad;

					if (!OnePass)
					{
						// The start position is remembered only when seeking is allowed, for
						// ReturnStreamData.
						FInputOffset = Stream.Position;
					}

					FCurrOffset = 0L;
					ret = -1L;
					try
					{
						LParser.Parse();
						ret = FCurrOffset;
					}
					catch (Exception E)
					{
						if (SBUtils.__Global.DefaultExceptionHandler(E))
							throw;

						ret = -1L;
					}

					if (ret >= 0)
					{
						/* close all unclosed tags */
						while (FStack.Count > 1)
						{
							CloseCurrentTag();
						}
					}

					FInputStream = null;
				}
				finally
				{
					FStack.Clear();
					__Global.ASN1TagInfoFactory().ReleaseTagInfo(ref LInfo);
				}
			}
			finally
			{
				LParser.OnRead -= this.HandleASN1ReadStream;
				LParser.OnTag -= this.HandleASN1Tag;
				LParser.OnTagHeader -= this.HandleASN1TagHeader;
				LParser.OnSkip -= this.HandleASN1SkipStream;
				LParser.OnDataAvailable -= this.HandleASN1DataAvailableStream;
				LParser.OnData -= this.HandleASN1Data;
				LParser.OnDataCompleted -= this.HandleASN1DataCompleted;

				SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref LParser);
			}

			return ret;
		}

		/// <summary>
		/// Delegate.Combine lets several handlers subscribe; each event field is null when none is
		/// attached, and the callers check for that.
		/// </summary>
		public event TSBASN1StreamProcessorTagBeginEvent OnTagBegin
		{
			add
			{
				FOnTagBegin = Delegate.Combine(FOnTagBegin, value) as TSBASN1StreamProcessorTagBeginEvent;
			}
			remove
			{
				FOnTagBegin = Delegate.Remove(FOnTagBegin, value) as TSBASN1StreamProcessorTagBeginEvent;
			}
		}

		public event TSBASN1StreamProcessorTagEndEvent OnTagEnd
		{
			add
			{
				FOnTagEnd = Delegate.Combine(FOnTagEnd, value) as TSBASN1StreamProcessorTagEndEvent;
			}
			remove
			{
				FOnTagEnd = Delegate.Remove(FOnTagEnd, value) as TSBASN1StreamProcessorTagEndEvent;
			}
		}

		public event TSBASN1StreamProcessorTagDataEvent OnTagData
		{
			add
			{
				FOnTagData = Delegate.Combine(FOnTagData, value) as TSBASN1StreamProcessorTagDataEvent;
			}
			remove
			{
				FOnTagData = Delegate.Remove(FOnTagData, value) as TSBASN1StreamProcessorTagDataEvent;
			}
		}
	}
}
