/*
 * Holds an ordered list of child ASN.1 tags for a constructed tag and converts it between bytes
 * and objects. Loading hands a parser from the SBASN1 factory a set of event handlers. The read
 * and skip handlers feed the parser bytes from a private copy of the input (FBuffer), from a slice
 * of the root tag's buffer, or straight from a Stream, and all of them advance the shared cursor
 * FCurrBufferIndex. The single-load variants also use FSingleLoad, FDataProcessed and FSizeLeft so
 * the handlers can report the end of input early. Saving walks the children in list order and
 * writes either a definite-length header or the 0x80 indefinite form closed by two zero bytes.
 * Each load resets the single-load flags and the cursor before Parse, and detaches its handlers in
 * a finally block before the parser is released.
 */
using System;
using System.Runtime.InteropServices;

namespace SBASN1Tree
{
  [ComVisible(true)]
  public partial class TElASN1ConstrainedTag : TElASN1CustomTag
  {
    /// <summary>
    /// Child tags in encoding order. This tag owns them and frees them in ClearList, RemoveField
    /// and Destroy.
    /// </summary>
    protected internal System.Collections.ArrayList FList;
    /// <summary>
    /// Stack of constrained tags, created on the first StackAddEntry. StackClear empties it without
    /// freeing the entries.
    /// </summary>
    protected internal System.Collections.ArrayList FStack;
    /// <summary>
    /// Private copy of the input bytes for buffer loads, from which the read and skip handlers
    /// serve the parser. It is kept after parsing only in read-only mode.
    /// </summary>
    protected internal byte[] FBuffer;
    /// <summary>
    /// Shared read cursor. It is an index into FBuffer for buffer loads, an offset past
    /// FRootBufferOffset for root-buffer loads, and an absolute stream position for stream loads.
    /// </summary>
    protected internal long FCurrBufferIndex;
    /// <summary>
    /// True during the LoadFrom...Single calls. Together with FDataProcessed and FSizeLeft it lets
    /// the handlers return zero bytes once a single tag's data is used up.
    /// </summary>
    protected internal bool FSingleLoad;
    protected internal bool FDataProcessed;
    /// <summary>
    /// Bytes still allowed after FDataProcessed is set in a single load. Each read or skip
    /// subtracts what it delivered.
    /// </summary>
    protected internal long FSizeLeft;
    /// <summary>
    /// Header length and indefinite-length flag of the last header the parser reported.
    /// </summary>
    protected internal int FLastHeaderLen;
    protected internal bool FLastUndefLen;
    protected internal System.IO.Stream FInputStream;
    /// <summary>
    /// Stream position past which HandleASN1ReadStream and HandleASN1SkipStream will not go.
    /// </summary>
    protected internal long FMaxStreamPos;
    protected internal int FMaxSimpleTagLength;
    protected internal TSBASN1StreamAccess FStreamAccess;
    /// <summary>
    /// Start of this tag's bytes within the root tag's FBuffer, used by root-buffer reads.
    /// </summary>
    protected internal long FRootBufferOffset;
    /// <summary>
    /// Chooses which buffer bounds HandleASN1Skip: this tag's FBuffer when true, the root's when
    /// false. It is copied from the global setting at construction and on each buffer load.
    /// </summary>
    protected internal bool FCopyBuffers;
    // ------------------------------------------------------
    protected internal void ClearList()
    {
      // Each child is removed from the list before it is freed, so the list never holds a freed
      // entry. An empty list exits at once.
      while (FList.Count > 0)
      {
        TElASN1CustomTag FTag = FList[0] as TElASN1CustomTag;
        FList.RemoveAt(0);
        object TempObj = FTag;
        SBUtils.__Global.FreeAndNil(ref TempObj);
        FTag = (TElASN1CustomTag) TempObj;
      }
    }
	
    // get the number of elements in the list
    protected internal int GetCount()
    {
      return FList.Count;
    }
	
    /// <summary>
    /// Writes this tag in indefinite-length form: the tag byte, 0x80, the children, then two zero
    /// end-of-contents bytes. When Size is too small it returns false with Size set to the bytes
    /// needed and writes nothing. Example: children of 3 and 5 bytes need 8 + 4 = 12.
    /// </summary>
    protected internal bool SaveToBufferUndefSize(ref byte[] Buffer, int StartIndex, ref int Size)
    {
      byte[] TempBuffer = null;
      try
      {
		  
		  int FullSize = 0;
		  int I, I__1;
		  int TempSize;
		  
		  // First pass: each child saves into a null buffer with zero size, and the sizes written
		  // back into TempSize are summed as the content length.
		  I__1 = FList.Count - 1;
		  I = 0;
		  if (I <= I__1)
		  {
			  I__1++;
			  do 
			  {
				  TempSize = 0;
				  (FList[I] as TElASN1CustomTag).SaveToBuffer(ref TempBuffer, 0, ref TempSize);
				  
				  FullSize += TempSize;

				  I++;
			  } while (I != I__1);
		  }

		  // The four extra bytes are the two header bytes plus the two closing zero bytes.
		  if (FullSize + 4 > Size)
		  {
			  Size = FullSize + 4;
			  return false;
		  }
		  else
		  {
			  Size = FullSize + 4;

			  // Append header
			  Buffer[StartIndex] = FTagId;
			  Buffer[StartIndex + 1] = Convert.ToByte(128);
			  // TempSize now counts the bytes written so far, starting after the two header bytes.
			  TempSize = 2;
			  
			  I__1 = FList.Count - 1;
			  I = 0;
			  if (I <= I__1)
			  {
				  I__1++;
				  do 
				  {
					  // Each child gets the space left in the reserved total and reports how many
					  // bytes it wrote, which moves the write position forward.
					  FullSize = Size - TempSize;
					  (FList[I] as TElASN1CustomTag).SaveToBuffer(ref Buffer, StartIndex + TempSize, ref FullSize);
					  TempSize += FullSize;

					  I++;
				  } while (I != I__1);
			  }

			  Buffer[StartIndex + TempSize] = 0;
			  Buffer[StartIndex + TempSize + 1] = 0;

			  // The final size also counts the two closing zero bytes.
			  Size = TempSize + 2;

			  return true;
		  }
      }
	  finally
	  {
		  SBUtils.__Global.ReleaseArray(ref TempBuffer);
	  }

    }
	
    /// <summary>
    /// Parses this tag's contents straight from the root tag's buffer, starting at Offset, without
    /// copying them. It returns false when the parser fails and the default exception handler does
    /// not rethrow. A Size over the global limit throws error 518 before anything is touched.
    /// </summary>
    protected internal bool LoadFromRootBuffer(long Offset, long Size)
    {
      SBASN1.TElASN1Parser FParser;

      if (Size > SBASN1Tree.__Global.G_MaxASN1BufferLength)
        throw new EElASN1RestrictionViolationError(518, "Max ASN.1 buffer length exceeded");

      FSingleLoad = false;
      FDataProcessed = false;
      
      FParser = (SBASN1.__Global.ASN1ParserFactory().GetASN1Parser());
      try
      {
        // No stream is involved here; HandleASN1ReadFromRoot serves the bytes from FRootTag's
        // FBuffer.
        FInputStream = null;
        FParser.OnRead += new SBASN1.TSBASN1ReadEvent(HandleASN1ReadFromRoot);
        FParser.OnTag += new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
        FParser.OnTagHeader += new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
        FParser.OnSkip += new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);
        FParser.RaiseOnEOC = true;
        FParser.MaxSimpleTagLength = FMaxSimpleTagLength;
        FParser.MaxDataLength = Size;
        FParser.AsyncDataMode = FReadOnly;

        // The cursor starts at zero relative to FRootBufferOffset, so the first read comes from
        // the root buffer at Offset.
        FCurrBufferIndex = 0;
        FRootBufferOffset = Offset;
		
		bool result = true;
		try
		{
			FParser.Parse();
		}
		catch (Exception E)
		{
			// DefaultExceptionHandler decides whether the error propagates. Otherwise the load
			// reports false.
			if (SBUtils.__Global.DefaultExceptionHandler(E))
				throw;
			result = false;
		}

        return result;
      }
      finally
      {
        // release resources
        FParser.OnRead -= new SBASN1.TSBASN1ReadEvent(HandleASN1ReadFromRoot);
        FParser.OnTag -= new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
        FParser.OnTagHeader -= new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
        FParser.OnSkip -= new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);
        // All four handlers are detached before this line. Removing a new delegate for the same
        // method and target detaches the one added earlier, so the parser handed back to the
        // factory holds no reference to this tag.
        SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref FParser);
      }
    }

    /// <summary>
    /// Always true for this class, which marks it as a constructed tag.
    /// </summary>
    protected override bool GetConstrained()
    {
      return true;
    }

    /// <summary>
    /// Reads the single byte at Offset and restores the stream position afterwards, even when the
    /// read fails. A read that returns zero bytes at that position throws error 517.
    /// </summary>
    protected internal byte GetByteFromStream(System.IO.Stream Stream, long Offset)
    {
      byte[] Temp = null;
      byte result;

      long SavePos = Stream.Position;
      try
      {
        Stream.Position = Offset;

        SBUtils.__Global.SetLength(ref Temp, 1);
        long Count = Stream.Read(Temp, 0, 1);
        if (Count == 0)
          throw new SBASN1.EElASN1Error(517, "End of stream reached");

        result = Temp[0];
      }
      finally
      {
        Stream.Position = SavePos;
        SBUtils.__Global.ReleaseArray(ref Temp);
      }
      return result;
    }
	
    /// <summary>
    /// True as soon as any child reports an unknown size; an empty list gives false. SaveToStream
    /// relies on this to force the indefinite-length form.
    /// </summary>
    protected internal override bool UnknownSize()
    {
		int i__end = Count - 1;
		int i = 0;
		if (i <= i__end)
		{
			i__end++;
			do 
			{
				if (GetField(i).UnknownSize())
                {
					bool result = true;
					return result;
                }
				i++;
			} while (i != i__end);
		}
		return false;
    }
	
    /// <summary>
    /// Appends a new empty child, simple or constrained, without the read-only check that AddField
    /// makes. It returns the index that ArrayList.Add gives the new child.
    /// </summary>
    protected internal int InternalAddField(bool Constrained)
    {
      TElASN1CustomTag FTag;

      if (!Constrained)
        FTag = TElASN1SimpleTag.CreateInstance();
      else
        FTag = CreateInstance();

      return FList.Add(FTag);
    }
	
    /// <summary>
    /// Parser read handler for buffer loads. It copies up to Size bytes from FBuffer at the cursor
    /// and lowers Size to the amount copied. Example: a 10-byte FBuffer, cursor 6 and a request of
    /// 16 give Size 4 and cursor 10; at the end of FBuffer the result is 0.
    /// </summary>
    protected internal void HandleASN1Read(object Sender, byte[] Buffer, ref int Size)
    {
      // Once a single load has flagged its data as processed and FSizeLeft is spent, the parser
      // gets zero bytes, which ends its input.
      if (FSingleLoad && FDataProcessed && (FSizeLeft <= 0))
      {
        Size = 0;
        return;
      }
      
      long Offset;
      if (((long) Size) < (((FBuffer != null) ? FBuffer.Length : 0) - FCurrBufferIndex))
      {
        // Incoming buffer is smaller, than the remaining part of the tag
        // data. Read requested part
        SBUtils.__Global.SBMove(FBuffer, (int) FCurrBufferIndex, Buffer, 0, Size);
        FCurrBufferIndex += ((long) Size);
      }
      else
      {
        // Incoming buffer is larger, than the remaining part of the tag data
        // Read the buffer fully and correct the size
        Offset = (((FBuffer != null) ? FBuffer.Length : 0) - FCurrBufferIndex);
        Size = (int) Offset;
        SBUtils.__Global.SBMove(FBuffer, (int) FCurrBufferIndex, Buffer, 0, Size);
        FCurrBufferIndex += Size;
      }

      // Delivered bytes count against FSizeLeft only in a single load after the data flag is set.
      if (FSingleLoad && FDataProcessed && (FSizeLeft > 0))
      {
        FSizeLeft = FSizeLeft - Size;
      }
    }
		
    /// <summary>
    /// Read handler for LoadFromRootBuffer. It copies from the root tag's FBuffer at
    /// FRootBufferOffset plus the cursor, capped at this tag's content length, FTagSize minus
    /// FTagHeaderSize. Example: FTagSize 20, header 2, cursor 15 and a request of 8 give Size 3.
    /// </summary>
    protected internal void HandleASN1ReadFromRoot(object Sender, byte[] Buffer, ref int Size)
    {
      if (FSingleLoad && FDataProcessed && (FSizeLeft <= 0)) {
        Size = 0;
        return;
      }
	  
	  // The bytes live in the root's FBuffer, so a root that is not a constrained tag stops the
	  // load with error 519.
	  if (!(FRootTag is TElASN1ConstrainedTag))
		  throw new SBASN1.EElASN1Error(519, "Internal error");
	  
	  int Count = (int) (FTagSize - FTagHeaderSize - FCurrBufferIndex);
	  
      if (Size > Count)
        Size = Count;

      SBUtils.__Global.SBMove(TElASN1CustomTag.AsConstrainedTag(FRootTag).FBuffer, (int) (FRootBufferOffset + FCurrBufferIndex), Buffer, 0, Size);
      FCurrBufferIndex = FCurrBufferIndex + Size;
	  
      if (FSingleLoad && FDataProcessed && (FSizeLeft > 0))
        FSizeLeft = FSizeLeft - Size;
    }
	
    /// <summary>
    /// Read handler for stream loads. It seeks to the cursor before each read, which keeps the
    /// parser in step even if something else moved the stream position between calls.
    /// </summary>
    protected internal void HandleASN1ReadStream(object Sender, byte[] Buffer, ref int Size)
    {
      if (FSingleLoad && FDataProcessed && (FSizeLeft <= 0))
      {
        Size = 0;
        return;
      }

      // Just read necessary fragment from stream directly
      FInputStream.Position = FCurrBufferIndex;
      // The request is capped at FMaxStreamPos. Example: cursor 140, limit 150 and a request of 32
      // ask the stream for 10 bytes.
      Size = (int) SBUtils.__Global.Min(FMaxStreamPos - FCurrBufferIndex, Size);
      // Size becomes what Read returned, which may be fewer bytes than were asked for.
      Size = FInputStream.Read(Buffer, 0, Size);

      // update buffer index
      FCurrBufferIndex += Size;

      if (FSingleLoad && FDataProcessed && (FSizeLeft > 0))
      {
        FSizeLeft -= Size;
      }
    }
	
    /// <summary>
    /// Records only the last header's length and indefinite-length flag; the cursor is left alone.
    /// </summary>
    protected internal void HandleASN1TagHeader(object Sender, byte TagID, long TagLen, int HeaderLen, bool UndefLen)
    {
      FLastHeaderLen = HeaderLen;
      FLastUndefLen = UndefLen;
    }
	
    /// <summary>
    /// Skip handler for buffer loads. It moves the cursor forward by Count, capped at the bytes
    /// that remain.
    /// </summary>
    protected internal void HandleASN1Skip(object Sender, ref long Count)
    {
      if (FSingleLoad && FDataProcessed && (FSizeLeft <= 0)) {
        Count = 0;
        return;
      }
      
      // Without copied buffers the limit is the root buffer's length minus FRootBufferOffset and
      // the cursor. With copied buffers it is this tag's FBuffer length minus the cursor. Example
      // with copying: FBuffer of 10, cursor 4 and a skip of 9 give Count 6.
      if (!FCopyBuffers) {
        Count = (long) SBUtils.__Global.Min((((TElASN1CustomTag.AsConstrainedTag(FRootTag).FBuffer != null) ? TElASN1CustomTag.AsConstrainedTag(FRootTag).FBuffer.Length : 0) - FCurrBufferIndex - FRootBufferOffset), Count);
	  }
	  else
	  {
        Count = (long) SBUtils.__Global.Min(((FBuffer != null) ? FBuffer.Length : 0) - FCurrBufferIndex, Count);
      }

      FCurrBufferIndex = FCurrBufferIndex + Count;
	  
      if (FSingleLoad && FDataProcessed && (FSizeLeft > 0))
      {
        FSizeLeft = FSizeLeft - Count;
      }
    }
	
    /// <summary>
    /// Skip handler for stream loads. It caps Count at FMaxStreamPos, then seeks the stream past
    /// the skipped bytes so the stream and the cursor agree. Example: cursor 100, limit 120 and a
    /// skip of 50 give Count 20 and position 120.
    /// </summary>
    protected internal void HandleASN1SkipStream(object Sender, ref long Count)
    {
      if (FSingleLoad && FDataProcessed && (FSizeLeft <= 0))
      {
        Count = 0;
        return;
      }

      Count = SBUtils.__Global.Min(FMaxStreamPos - FCurrBufferIndex, Count);
      FInputStream.Position = FCurrBufferIndex + Count;
      FCurrBufferIndex += Count;

      if (FSingleLoad && FDataProcessed && (FSizeLeft > 0))
      {
        FSizeLeft -= Count;
      }
    }

    //-------------
	
    protected internal bool StackIsNotEmpty()
    {
      // A stack that was never created counts as empty; both checks treat a null list and zero
      // entries alike.
      return (FStack != null) && FStack.Count > 0;
    }

    protected internal bool StackIsEmpty()
    {
      return (FStack == null) ? true : FStack.Count == 0;
    }

    /// <summary>
    /// Pops the most recently added entry. An empty or missing stack throws error 521, as the two
    /// getters below also do.
    /// </summary>
    protected internal void StackRemoveLastEntry()
    {
      if ((FStack == null) || (FStack.Count == 0))
      {
        throw new SBASN1.EElASN1Error(521, "Undefined length tag stack is empty");
      }
      FStack.RemoveAt(FStack.Count - 1);
    }
	
    /// <summary>
    /// Returns the bottom entry, the earliest one added.
    /// </summary>
    protected internal TElASN1ConstrainedTag StackGetFirstEntry()
    {
      if ((FStack == null) || (FStack.Count == 0))
      {
        throw new SBASN1.EElASN1Error(521, "Undefined length tag stack is empty");
      }
      return (FStack[0] as TElASN1ConstrainedTag);
    }
	
    /// <summary>
    /// Returns the top entry, the latest one added.
    /// </summary>
    protected internal TElASN1ConstrainedTag StackGetLastEntry()
    {
      if ((FStack == null) || (FStack.Count == 0))
      {
        throw new SBASN1.EElASN1Error(521, "Undefined length tag stack is empty");
      }
      return (FStack[FStack.Count - 1] as TElASN1ConstrainedTag);
    }
	
    /// <summary>
    /// Creates the list on first use and returns the new entry's index.
    /// </summary>
    protected internal int StackAddEntry(TElASN1ConstrainedTag Tag)
    {
      if (FStack == null)
        FStack = new System.Collections.ArrayList();
      return FStack.Add(Tag);
    }
	
    /// <summary>
    /// Only empties the stack; the tags in it are not freed.
    /// </summary>
    protected internal void StackClear()
    {
      if (FStack != null) FStack.Clear();
    } // Stack routines end

    //-------------
	
    protected internal override long GetEncodedLen()
    {
	long Result;
		
      // The total encoded size is the sum of the children's encoded sizes plus the header this tag
      // would write.
      long TempSize = 0;
      
      int I, I__1;
      I__1 = FList.Count - 1;
      I = 0;
      if (I <= I__1)
      {
        I__1++;
        do
        {
          TempSize += (FList[I] as TElASN1CustomTag).GetEncodedLen();
          I++;
        }
        while (I != I__1);
      }

      // Without a header only the content counts. The indefinite form adds two header bytes and
      // two closing zero bytes.
      if (!FWriteHeader)
      {
        Result = TempSize;  
      }
      else if (FUndefSize)
      {
        Result = TempSize + 4;
      } else
      {
        long SizeLen;
        // Up to 127 bytes, the short form uses one length byte. Above that, one byte 0x80+n is
        // followed by n length bytes. Example: 300 content bytes shift to 1 and then 0, so SizeLen
        // is 3 and the result is 300 + 3 + 1 = 304; 100 bytes give 102.
        if (TempSize > 127)
        {
          long Temp = TempSize;
          SizeLen = 1;
          while (Temp > 0)
          {
            Temp >>= 8;
            SizeLen++;
          }
        }
        else
        {
          SizeLen = 1;
        }
        Result = TempSize + SizeLen + 1;
      }
		return Result;
    }

    /// <summary>
    /// A new tag starts empty, with no root and with the global copy-buffers setting.
    /// </summary>
    public TElASN1ConstrainedTag() : base()
    {
      FList = (System.Collections.ArrayList) new System.Collections.ArrayList();
      FStreamAccess = TSBASN1StreamAccess.saStoreStream;
      FRootTag = null;
      FRootBufferOffset = 0;
      FCopyBuffers = SBASN1Tree.__Global.G_ASN1CopyBuffers;
    }

    /// <summary>
    /// Frees every child, then the child list and the stack list, and releases FBuffer. The input
    /// stream is only dropped, not closed.
    /// </summary>
    public override void Destroy()
    {
	int i__end = FList.Count - 1;
	int i = 0;
	TElASN1CustomTag tempVar;
    object tempObj;
	if (i <= i__end)
	{
	i__end++;
	do 
	{
		tempVar = FList[i] as TElASN1CustomTag;
		tempObj = tempVar;
      SBUtils.__Global.FreeAndNil(ref tempObj);
		tempVar = (TElASN1CustomTag) tempObj;
		i++;
	} while (i != i__end);
	}
    tempObj = FList;
    SBUtils.__Global.FreeAndNil(ref tempObj);
    FList = (System.Collections.ArrayList) tempObj;
    tempObj = FStack;
    SBUtils.__Global.FreeAndNil(ref tempObj);
    FStack = (System.Collections.ArrayList) tempObj;
    SBUtils.__Global.ReleaseArray(ref FBuffer);
    FInputStream = null;
    base.Destroy();
    }
	
    public static TElASN1ConstrainedTag CreateInstance()
    {
      return (new TElASN1ConstrainedTag());
    } // "static" method end

    /// <summary>
    /// Parses the whole of Buffer into this tag as the root. The input is first copied into
    /// FBuffer, so later changes to the caller's array do not reach the parse. It returns false
    /// when parsing fails and the default exception handler does not rethrow, and a null buffer
    /// parses zero bytes.
    /// </summary>
    public override bool LoadFromBuffer(byte[] Buffer, bool ReadOnly)
    {
		SBASN1.TElASN1Parser FParser;
        if ((Buffer != null ? Buffer.Length : 0) > SBASN1Tree.__Global.G_MaxASN1BufferLength)
            throw new EElASN1RestrictionViolationError(518, "Max ASN.1 buffer length exceeded");

      FSingleLoad = false;
      FDataProcessed = false;

      FReadOnly = ReadOnly;
      // The copy setting is read again from the global on every load.
      FCopyBuffers = SBASN1Tree.__Global.G_ASN1CopyBuffers;
      // This tag becomes the root whose FBuffer is used by root-buffer reads and skips.
      FRootTag = this;
      FParser = (SBASN1.__Global.ASN1ParserFactory().GetASN1Parser());
      try
      {
        FInputStream = null;
        FParser.OnRead += new SBASN1.TSBASN1ReadEvent(HandleASN1Read);
        FParser.OnTag += new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
        FParser.OnTagHeader += new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
        FParser.OnSkip += new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);
        FParser.RaiseOnEOC = true;
        FParser.MaxSimpleTagLength = FMaxSimpleTagLength;

        // reserve the buffer
        SBUtils.__Global.SetLength(ref FBuffer, (Buffer != null) ? Buffer.Length : 0);
        SBUtils.__Global.SBMove(Buffer, 0, FBuffer, 0, (FBuffer != null) ? FBuffer.Length : 0);

        // The parser may ask for no more than the copied length.
        FParser.MaxDataLength = (FBuffer != null) ? FBuffer.Length : 0;
        FParser.AsyncDataMode = ReadOnly;
		
        FCurrBufferIndex = 0;
		
		bool result = true;
		try
		{
			FParser.Parse();
		}
		catch (Exception E)
		{
			if (SBUtils.__Global.DefaultExceptionHandler(E))
				throw;
			result = false;
		}

        if (!FReadOnly) // release loaded buffer
        {
          SBUtils.__Global.ReleaseArray(ref FBuffer);
        }

        return result;
      }
      finally
      {
        // release resources
        FParser.OnRead -= new SBASN1.TSBASN1ReadEvent(HandleASN1Read);
        FParser.OnTag -= new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
        FParser.OnTagHeader -= new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
        FParser.OnSkip -= new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);
        SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref FParser);
      }
    }

    /// <summary>
    /// Works like the whole-buffer load but copies only Count bytes from StartIndex; the length
    /// limit is checked against Count.
    /// </summary>
    public override bool LoadFromBuffer(byte[] Buffer, int StartIndex, int Count, bool ReadOnly)
    {
      SBASN1.TElASN1Parser FParser;
        if (Count > SBASN1Tree.__Global.G_MaxASN1BufferLength)
            throw new EElASN1RestrictionViolationError(518, "Max ASN.1 buffer length exceeded");

      FSingleLoad = false;
      FDataProcessed = false;

      FReadOnly = ReadOnly;
      FCopyBuffers = SBASN1Tree.__Global.G_ASN1CopyBuffers;
      FRootTag = this;
      FParser = (SBASN1.__Global.ASN1ParserFactory().GetASN1Parser());
      try
      {
        FInputStream = null;
        FParser.OnRead += new SBASN1.TSBASN1ReadEvent(HandleASN1Read);
        FParser.OnTag += new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
        FParser.OnTagHeader += new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
        FParser.OnSkip += new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);
        FParser.RaiseOnEOC = true;

        FParser.MaxSimpleTagLength = FMaxSimpleTagLength;
        SBUtils.__Global.SetLength(ref FBuffer, Count);
        SBUtils.__Global.SBMove(Buffer, StartIndex, FBuffer, 0, Count);
        FParser.MaxDataLength = Count;
        FParser.AsyncDataMode = ReadOnly;
        FCurrBufferIndex = 0;
		
		bool result = true;
		try
		{
			FParser.Parse();
		}
		catch (Exception E)
		{
			if (SBUtils.__Global.DefaultExceptionHandler(E))
				throw;
			result = false;
		}

        // If read-only, do not release the buffer
        if (!FReadOnly)
        {
          SBUtils.__Global.ReleaseArray(ref FBuffer);
        }

        return result;
      }
      finally
      {
        // release resources
        FParser.OnRead -= new SBASN1.TSBASN1ReadEvent(HandleASN1Read);
        FParser.OnTag -= new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
        FParser.OnTagHeader -= new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
        FParser.OnSkip -= new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);
        SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref FParser);
      }
    }

    // Loads the tag and returns the number of bytes consumed
    public int LoadFromBufferSingle(byte[] Buffer, bool ReadOnly)
    {
      SBASN1.TElASN1Parser FParser;
      int result = -1;
      if ((Buffer != null ? Buffer.Length : 0) > SBASN1Tree.__Global.G_MaxASN1BufferLength)
          throw new EElASN1RestrictionViolationError(518, "Max ASN.1 buffer length exceeded");

      // Single-load mode lets the handlers stop feeding input once the tag's data is used up, and
      // the cursor then shows how far parsing went.
      FSingleLoad = true;
      FDataProcessed = false;

      FReadOnly = ReadOnly;
      FCopyBuffers = SBASN1Tree.__Global.G_ASN1CopyBuffers;
      FRootTag = this;
      FInputStream = null;

      FParser = (SBASN1.__Global.ASN1ParserFactory().GetASN1Parser());
      try
      {
        FParser.OnRead += new SBASN1.TSBASN1ReadEvent(HandleASN1Read);
        FParser.OnTag += new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
        FParser.OnTagHeader += new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
        FParser.OnSkip += new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);
        FParser.RaiseOnEOC = true;

        FParser.MaxSimpleTagLength = FMaxSimpleTagLength;
        SBUtils.__Global.SetLength(ref FBuffer, (Buffer != null) ? Buffer.Length : 0);
        SBUtils.__Global.SBMove(Buffer, 0, FBuffer, 0, (FBuffer != null) ? FBuffer.Length : 0);
        FParser.MaxDataLength = (FBuffer != null) ? FBuffer.Length : 0;
        FParser.AsyncDataMode = ReadOnly;
        FCurrBufferIndex = 0;
        try
        {
          FParser.Parse();
          // After a successful parse the cursor equals the number of bytes taken from the start of
          // Buffer. A handled failure gives -1.
          result = (int) FCurrBufferIndex;
        }
		catch(Exception E)
		{
			if (SBUtils.__Global.DefaultExceptionHandler(E))
				throw;
			result = -1;
		}

        // If read-only, do not release the buffer
        if (!FReadOnly)
        {
          SBUtils.__Global.ReleaseArray(ref FBuffer);
        }
        return result;
      }
      finally
      {
        // release resources
        FParser.OnRead -= new SBASN1.TSBASN1ReadEvent(HandleASN1Read);
        FParser.OnTag -= new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
        FParser.OnTagHeader -= new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
        FParser.OnSkip -= new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);
        SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref FParser);
      }
    }
	
    /// <summary>
    /// Copies the slice into a temporary array and loads from that, so the returned count is
    /// relative to StartIndex. The temporary array is released before returning.
    /// </summary>
    public int LoadFromBufferSingle(byte[] Buffer, int StartIndex, int Count, bool ReadOnly)
    {
      TElASN1ConstrainedTag ct = this;
      int result;
      byte[] TempBuffer = null;
        if (Count > SBASN1Tree.__Global.G_MaxASN1BufferLength)
            throw new EElASN1RestrictionViolationError(518, "Max ASN.1 buffer length exceeded");

      try
      {
        SBUtils.__Global.SetLength(ref TempBuffer, Count);
        SBUtils.__Global.SBMove(Buffer, StartIndex, TempBuffer, 0, Count);
        result = ct.LoadFromBufferSingle(TempBuffer, ReadOnly);
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref TempBuffer);
      }
      return result;
    }
	
    /// <summary>
    /// Shortcut for a load that is not read-only, so FBuffer is released after the parse.
    /// </summary>
    public int LoadFromBufferSingle(byte[] Buffer)
    {
      TElASN1ConstrainedTag ct = this;
      int result;
      result = ct.LoadFromBufferSingle(Buffer, false);
      return result;
    }
	
    /// <summary>
    /// Shortcut for a slice load that is not read-only.
    /// </summary>
    public int LoadFromBufferSingle(byte[] Buffer, int StartIndex, int Count)
    {
      TElASN1ConstrainedTag ct = this;
      int result;
      result = ct.LoadFromBufferSingle(Buffer, StartIndex, Count, false);
      return result;
    }
	
    /// <summary>
    /// Concatenates the content bytes of all children into Buffer, in list order. It returns false
    /// with Size unchanged as soon as a child is constrained. Otherwise Size becomes the total
    /// length, and bytes are copied only when that total fits the Size passed in. Example: contents
    /// of 2 and 3 bytes with Size 4 give false and Size 5. Buffer is not resized, so it must
    /// already hold the total.
    /// </summary>
    public bool SaveContentToBuffer(ref byte[] Buffer, ref int Size)
    {
      TElASN1ConstrainedTag ct = this;
      int Count = 0;
      bool result = false;
      int I, I__1;
      int J;
      I__1 = ct.Count - 1;
      I = 0;
      if (I <= I__1)
      {
        I__1 = I__1 + 1;
        do
        {
          if (ct.GetField(I).IsConstrained)
            return result;
          // A child with null content adds nothing.
          Count += ((TElASN1CustomTag.AsSimpleTag(ct.GetField(I)).Content != null) ? TElASN1CustomTag.AsSimpleTag(ct.GetField(I)).Content.Length : 0);
          I = I + 1;
        }
        while (I != I__1);
      }
      if (Count <= Size)
      {
        // J is the write position, advanced by each child's content length.
        J = 0;
        I__1 = ct.Count - 1;
        I = 0;
        if (I <= I__1)
        {
          I__1 = I__1 + 1;
          do
          {
            int TempSize = ((TElASN1CustomTag.AsSimpleTag(ct.GetField(I)).Content != null) ? TElASN1CustomTag.AsSimpleTag(ct.GetField(I)).Content.Length : 0);
            SBUtils.__Global.SBMove(TElASN1CustomTag.AsSimpleTag(ct.GetField(I)).Content, 0, Buffer, J, TempSize);
            J = J + TempSize;
            I = I + 1;
          }
          while (I != I__1);
        }
        result = true;
      }

      Size = Count;
      return result;
    }
	
    /// <summary>
    /// Parses from Stream starting at its current position. A Count of zero means up to the
    /// stream's Length; otherwise at most Count bytes are read. Example: position 100 and Count 50
    /// set FMaxStreamPos to 150 and the parser's limit to 50.
    /// </summary>
    public override bool LoadFromStream(System.IO.Stream Stream, bool ReadOnly, long Count = 0)
    {
      SBASN1.TElASN1Parser FParser;

      FSingleLoad = false;
      FDataProcessed = false;

      FReadOnly = ReadOnly;
      FParser = (SBASN1.__Global.ASN1ParserFactory().GetASN1Parser());
      try
      {
        // The stream handlers read and seek this stream directly, and no copy is made.
        FInputStream = Stream;
        FParser.OnRead += new SBASN1.TSBASN1ReadEvent(HandleASN1ReadStream);
        FParser.OnTag += new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
        FParser.OnTagHeader += new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
        FParser.OnSkip += new SBASN1.TSBASN1SkipEvent(HandleASN1SkipStream);
        FParser.RaiseOnEOC = true;

        FParser.MaxSimpleTagLength = FMaxSimpleTagLength;

        FParser.AsyncDataMode = ReadOnly;
        // Emulate EC_WANT_READ and so on
        FCurrBufferIndex = FInputStream.Position;

        // calculate max stream position and read length
        if (Count == 0)
        {
          // FMaxStreamPos is an absolute stream position, like the cursor.
          FMaxStreamPos = FInputStream.Length;
          FParser.MaxDataLength = FMaxStreamPos;
        }
        else
        {
          FMaxStreamPos = FCurrBufferIndex + Count;
          FParser.MaxDataLength = Count;
        }
        // Parse the data
		bool result = true;
		try
		{
			FParser.Parse();
		}
		catch (Exception E)
		{
			if (SBUtils.__Global.DefaultExceptionHandler(E))
				throw;
			result = false;
		}
		return result;
      }
      finally
      {
        // release resources
        FParser.OnRead -= new SBASN1.TSBASN1ReadEvent(HandleASN1ReadStream);
        FParser.OnTag -= new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
        FParser.OnTagHeader -= new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
        FParser.OnSkip -= new SBASN1.TSBASN1SkipEvent(HandleASN1SkipStream);
        SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref FParser);
      }
    }
	
    /// <summary>
    /// Stream load in single-load mode, so the handlers can stop feeding input once the tag's data
    /// is used up. Limits work as in LoadFromStream, and the result is true or false rather than a
    /// byte count.
    /// </summary>
    public bool LoadFromStreamSingle(System.IO.Stream Stream, bool ReadOnly, long Count = 0)
    {
      SBASN1.TElASN1Parser FParser;

      FSingleLoad = true;
      FDataProcessed = false;

      FReadOnly = ReadOnly;

      FParser = (SBASN1.__Global.ASN1ParserFactory().GetASN1Parser());
      try
      {
        FInputStream = Stream;
        FParser.OnRead += new SBASN1.TSBASN1ReadEvent(HandleASN1ReadStream);
        FParser.OnTag += new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
        FParser.OnTagHeader += new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
        FParser.OnSkip += new SBASN1.TSBASN1SkipEvent(HandleASN1SkipStream);
        FParser.RaiseOnEOC = true;

        FParser.MaxSimpleTagLength = FMaxSimpleTagLength;

        FParser.AsyncDataMode = ReadOnly;
        // Emulate EC_WANT_READ and so on
        FCurrBufferIndex = FInputStream.Position;

        // calculate max stream position and read length
        if (Count == 0)
        {
          FMaxStreamPos = FInputStream.Length;
          FParser.MaxDataLength = FMaxStreamPos;
        }
        else
        {
          FMaxStreamPos = FCurrBufferIndex + Count;
          FParser.MaxDataLength = Count;
        }
        // Parse the data
		bool result = true;
		try
		{
			FParser.Parse();
		}
		catch (Exception E)
		{
			if (SBUtils.__Global.DefaultExceptionHandler(E))
				throw;
			result = false;
		}
		return result;
      }
      finally
      {
        // release resources
        FParser.OnRead -= new SBASN1.TSBASN1ReadEvent(HandleASN1ReadStream);
        FParser.OnTag -= new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
        FParser.OnTagHeader -= new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
        FParser.OnSkip -= new SBASN1.TSBASN1SkipEvent(HandleASN1SkipStream);
        SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref FParser);
      }
    }
	
    /// <summary>
    /// Shortcut for a single stream load that is not read-only.
    /// </summary>
    public bool LoadFromStreamSingle(System.IO.Stream Stream, long Count = 0)
    {
      TElASN1ConstrainedTag ct = this;
      bool result;
      result = ct.LoadFromStreamSingle(Stream, false, Count);
      return result;
    }
	
    /// <summary>
    /// Writes the header, then each child in list order, then two zero end-of-contents bytes when
    /// the indefinite form is used.
    /// </summary>
    public override void SaveToStream(System.IO.Stream Stream)
    {
      TElASN1ConstrainedTag ct = this;
      byte[] TempBuffer = null;
	  long TempLen;

      try
      {
        int I, I__1;
        bool TempUndefSize = FUndefSize;
        // When every child knows its size, the header carries the sum of their encoded lengths. If
        // any child does not, the indefinite form is used whatever FUndefSize says.
        if (!ct.UnknownSize())
        {
          TempLen = 0;
          I__1 = FList.Count - 1;
          I = 0;
          if (I <= I__1)
          {
            I__1 = I__1 + 1;
            do
            {
              TempLen = TempLen + (FList[I] as TElASN1CustomTag).GetEncodedLen();
              I = I + 1;
            }
            while (I != I__1);
          }
        }
        else
        {
          TempUndefSize = true;
          TempLen = 0;
        }

        if (FWriteHeader)
        {
          // Indefinite form: the tag byte followed by 0x80 in place of a length.
          if (TempUndefSize)
          {
            SBUtils.__Global.SetLength(ref TempBuffer, 2);
            TempBuffer[0] = ct.TagId;
            TempBuffer[1] = Convert.ToByte(128);
          }
          else
            TempBuffer = ct.ComposeHeader(TempLen);
          Stream.Write(TempBuffer, 0, (TempBuffer != null) ? TempBuffer.Length : 0);
        }
		
        I__1 = FList.Count - 1;
        I = 0;
        if (I <= I__1)
        {
          I__1 = I__1 + 1;
          do
          {
            (FList[I] as TElASN1CustomTag).SaveToStream(Stream);
            I = I + 1;
          }
          while (I != I__1);
        }

        // The closing zeros are written only when an indefinite-form header was written.
        if (FWriteHeader && TempUndefSize)
        {
          SBUtils.__Global.SetLength(ref TempBuffer, 2);
          TempBuffer[0] = Convert.ToByte(0);
          TempBuffer[1] = Convert.ToByte(0);
          Stream.Write(TempBuffer, 0, 2);
        }
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref TempBuffer);
      }
    }
	
    /// <summary>
    /// Calls CheckNotReadOnly first, then appends an empty child and returns its index.
    /// </summary>
    public int AddField(bool Constrained)
    {
      TElASN1ConstrainedTag ct = this;
      int result;
      ct.CheckNotReadOnly();
      result = ct.InternalAddField(Constrained);
      return result;
    } // AddField
	
    // Appends an unconstrained field and sets its Id and Value
    public int AddSimpleField(int TagID, byte[] Value)
    {
      TElASN1ConstrainedTag ct = this;
      int Index;
      int result;
      // The unchecked cast keeps only the low byte of TagID, so 0x130 is stored as 0x30. Value is
      // assigned as given.
      Index = ct.AddField(false);
      TElASN1CustomTag.AsSimpleTag(ct.GetField(Index)).TagId = unchecked((byte) TagID);
      TElASN1CustomTag.AsSimpleTag(ct.GetField(Index)).Content = Value;
      result = Index;
      return result;
    }

    /// <summary>
    /// Works like the overload above, but Content receives the part of Value starting at StartIndex
    /// for Count bytes, taken through CloneArray.
    /// </summary>
    public int AddSimpleField(int TagID, byte[] Value, int StartIndex, int Count)
    {
      TElASN1ConstrainedTag ct = this;
      int Index;
      int result;
      Index = ct.AddField(false);
      TElASN1CustomTag.AsSimpleTag(ct.GetField(Index)).TagId = unchecked((byte) TagID);
      TElASN1CustomTag.AsSimpleTag(ct.GetField(Index)).Content = SBUtils.__Global.CloneArray(Value, StartIndex, Count);
      result = Index;
      return result;
    }
	
    /// <summary>
    /// Frees the child at Index and returns true. An index out of range leaves the list alone and
    /// returns false. The read-only check comes first, whatever the index.
    /// </summary>
    public bool RemoveField(int Index)
    {
      TElASN1ConstrainedTag ct = this;
      TElASN1CustomTag Temp;
	  object tempObj;
      bool result;

      ct.CheckNotReadOnly();
      if ((Index < FList.Count) && (Index >= 0))
      {
        Temp = FList[Index] as TElASN1CustomTag;
        FList.RemoveAt(Index);
		tempObj = Temp;
		SBUtils.__Global.FreeAndNil(ref tempObj);
		Temp = (TElASN1CustomTag) tempObj;
        result = true;
      }
      else
      {
        result = false;
      }
      return result;
    }
	
    /// <summary>
    /// Out-of-range indexes give null instead of an exception, and the indexer below behaves the
    /// same way.
    /// </summary>
    public TElASN1CustomTag GetField(int Index)
    {
      TElASN1CustomTag result;
      if ((Index < FList.Count) && (Index >= 0))
        result = FList[Index] as TElASN1CustomTag;
      else
        result = null;
      return result;
    }
	
    /// <summary>
    /// Frees all children and empties the stack without freeing the tags in it.
    /// </summary>
    public void Clear()
    {
      TElASN1ConstrainedTag ct = this;
      ct.ClearList();
      ct.StackClear();
    }
	
    /// <summary>
    /// Builds a text dump: this tag's line, then one line per simple child and, recursively, a
    /// block per constrained child. Each line ends in CR LF.
    /// </summary>
    public string SaveToString(TSBASN1DisplayFormat DisplayFormat)
    {
      TElASN1ConstrainedTag ct = this;
      string Temp;
      string result;
      Temp = ct.InternalToString(DisplayFormat) + "\r\n";
      int I, I__1;
      I__1 = ct.Count - 1;
      I = 0;
      if (I <= I__1)
      {
        I__1 = I__1 + 1;
        do
        {
          if (ct.GetField(I) is TElASN1ConstrainedTag)
            Temp = Temp + TElASN1CustomTag.AsConstrainedTag(ct.GetField(I)).SaveToString(DisplayFormat);
          else
            Temp = Temp + ct.GetField(I).InternalToString(DisplayFormat) + "\r\n";
          I = I + 1;
        }
        while (I != I__1);
      }
      result = Temp;
      return result;
    }
	
    public int Count
    {
      get
      {
        TElASN1ConstrainedTag ct = this;
        int result;
        result = ct.GetCount();
        return result;
      }
    }

    public TElASN1CustomTag this[int Index]
    {
      get
      {
        return GetField(Index);
      }
    }
    /// <summary>
    /// The value is handed to the parser at the start of each load, so a change applies from the
    /// next load on.
    /// </summary>
    public int MaxSimpleTagLength
    {
      get
      {
        return FMaxSimpleTagLength;
      }

      set
      {
        FMaxSimpleTagLength = value;
      }
    }
	
    public TSBASN1StreamAccess StreamAccess
    {
      get
      {
        return FStreamAccess;
      }

      set
      {
        FStreamAccess = value;
      }
    }
  }
}
