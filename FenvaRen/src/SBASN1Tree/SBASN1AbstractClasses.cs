/*
 * Supplies and writes the content of primitive ASN.1 tags, and records where parsed tags lie.
 * TElASN1DataSource hides where content bytes live: a private buffer, a window of a stream (or a
 * stream read to its end when its size is unknown), a slice of a root tag's buffer, or a virtual
 * range whose bytes a handler fills on demand. TElASN1SimpleTag owns one data source. Its
 * SaveToStream pulls bytes from that source with Read in chunks and wraps them in a definite,
 * indefinite, back-patched or fragmented header. TElASN1TagInfo holds a parsed tag's position,
 * sizes and parent link and formats them as text, and the two exception classes only forward their
 * arguments to EElASN1Error.
 */
using System;
using System.IO;
using SBUtils;
using SBMath;
using SBConstants;
using SBStrUtils;
using SBASN1;

namespace SBASN1Tree
{
	#region Utility classes

	/// <exclude/>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElASN1DataSource : TSBDisposableBase
	{
	    protected Stream FContentStream;

	    /// <summary>
	    /// Start of the content within FContentStream for the stream kind, or within the root tag's
	    /// FBuffer for the reference kind; 0 when the stream size is unknown.
	    /// </summary>
	    protected long FContentOffset;

	    /// <summary>
	    /// Content length for the stream, virtual and reference kinds; the buffer kind takes its
	    /// size from FContent instead, and an unknown-size stream leaves this at 0.
	    /// </summary>
	    protected long FContentSize;

	    protected byte[] FContent;

	    /// <summary>
	    /// Tag whose FBuffer the reference kind reads from, FContentSize bytes starting at
	    /// FContentOffset.
	    /// </summary>
	    protected TElASN1ConstrainedTag FContentRefRootTag;

	    /// <summary>
	    /// When true the stream is read sequentially from its current position until it returns no
	    /// data, and any offset passed to Read is ignored.
	    /// </summary>
	    protected bool FUnknownSize;

	    /// <summary>
	    /// Selects which of the fields above GetSize, Read, ToBuffer and Clone use.
	    /// </summary>
	    protected TSBASN1DataSourceType FSourceType;

	    /// <summary>
	    /// Handler that fills virtual content; Read and ToBuffer pass it the wanted offset, the
	    /// target buffer and a count, and it reports the bytes written through its last argument.
	    /// </summary>
	    protected TSBASN1VirtualDataNeededEvent FOnVirtualDataNeeded;

	    /// <summary>
	    /// When set, virtual content yields no bytes even if a handler is attached, and the owning
	    /// tag's SaveToStream skips its content loop.
	    /// </summary>
	    protected bool FSkipVirtualData;

	    /// <summary>
	    /// Content length by kind: the array length (0 for null) for a buffer, FContentSize for
	    /// stream, virtual and reference kinds, and 0 for any other kind, so an unknown-size stream
	    /// reports 0.
	    /// </summary>
	    protected long GetSize()
	    {
		    long result;
		    if (FSourceType == TSBASN1DataSourceType.dstBuffer)
			    result = FContent == null ? 0 : FContent.Length;
		    else if (FSourceType == TSBASN1DataSourceType.dstStream)
			    result = FContentSize;
		    else if (FSourceType == TSBASN1DataSourceType.dstVirtual)
			    result = FContentSize;
		    else if (FSourceType == TSBASN1DataSourceType.dstReference)
			    result = FContentSize;
		    else
			    result = 0;
		    return result;
	    }

        public override void Destroy()
	    {
		    SBUtils.__Global.ReleaseArray(ref FContent);
		    // The content array is released, but the stream is only dereferenced, not closed, so
		    // the caller keeps ownership of it.
		    FContentStream = null;
		    base.Destroy();
	    }
	    
	    /// <summary>
	    /// Buffer kind holding the result of CloneArray, whereas InitNoCopy keeps the caller's
	    /// array itself, so later changes to that array show through.
	    /// </summary>
	    public void Init(byte[] Value)
	    {
		    FUnknownSize = false;
		    FSourceType = TSBASN1DataSourceType.dstBuffer;
		    FContent = SBUtils.__Global.CloneArray(Value);
		    FSkipVirtualData = false;
	    }
	    
	    /// <summary>
	    /// Stream window of Size bytes from Offset; a Size of 0 means up to the stream end, so a
	    /// 100-byte stream with Offset 10 gives 90 bytes. Reads set Position, so the stream must be
	    /// seekable.
	    /// </summary>
	    public void Init(Stream Stream, long Offset, long Size)
	    {
		    FUnknownSize = false;
		    FSourceType = TSBASN1DataSourceType.dstStream;
		    FContentStream = Stream;
		    FContentOffset = Offset;
		    if (Size == 0)
			    Size = Stream.Length - Offset;
		    FContentSize = Size;
		    FSkipVirtualData = false;
	    }
	    
	    /// <summary>
	    /// With a known size the window runs from the current position to the end, e.g. position 20
	    /// in a 100-byte stream gives offset 20 and size 80. With an unknown size nothing is
	    /// measured, and the data is read sequentially.
	    /// </summary>
	    public void Init(Stream Stream, bool UnknownSize)
	    {
		    FSourceType = TSBASN1DataSourceType.dstStream;
		    FContentStream = Stream;
		    FUnknownSize = UnknownSize;
		    FSkipVirtualData = false;
		    if (!UnknownSize)
		    {
			    FContentOffset = Stream.Position;
			    FContentSize = Stream.Length - FContentOffset;
		    }
		    else
		    {
			    FContentOffset = 0;
			    FContentSize = 0;
		    }
	    }
	    
	    /// <summary>
	    /// Resizes FContent to Size and copies Size bytes of Buffer starting at StartIndex into it.
	    /// </summary>
	    public void Init(byte[] Buffer, int StartIndex, int Size)
	    {
		    FUnknownSize = false;
		    FSourceType = TSBASN1DataSourceType.dstBuffer;
		    SBUtils.__Global.SetLength(ref FContent, Size);
		    SBUtils.__Global.SBMove(Buffer, StartIndex, FContent, 0, FContent == null ? 0 : FContent.Length);
		    FSkipVirtualData = false;
	    }
	    
	    /// <summary>
	    /// Reference kind: a slice of RootTag's buffer, checked against that buffer's length only
	    /// when read. FUnknownSize and FSkipVirtualData keep their earlier values.
	    /// </summary>
	    public void Init(TElASN1ConstrainedTag RootTag, long Offset, long Length)
	    {
		    FSourceType = TSBASN1DataSourceType.dstReference;
		    FContentRefRootTag = RootTag;
		    FContentOffset = Offset;
		    FContentSize = Length;
	    }
	    
	    public void InitNoCopy(byte[] Value)
	    {
		    FUnknownSize = false;
		    FSourceType = TSBASN1DataSourceType.dstBuffer;
		    FContent = Value;
		    FSkipVirtualData = false;
	    }
	    
	    /// <summary>
	    /// Virtual kind: only the size is stored; the bytes come from OnVirtualDataNeeded when
	    /// read.
	    /// </summary>
	    public void InitVirtual(long Size)
	    {
		    FUnknownSize = false;
		    FSourceType = TSBASN1DataSourceType.dstVirtual;
		    FSkipVirtualData = false;
		    FContentSize = Size;
	    }
	    
	    /// <summary>
	    /// Copies up to Size bytes, starting at content offset Offset, into Buffer at StartIndex
	    /// and returns the count copied; a return of 0 ends SaveToStream's read loops.
	    /// </summary>
	    public int Read(byte[] Buffer, int StartIndex, int Size, long Offset)
	    {
		    int result;
		    if (FSourceType == TSBASN1DataSourceType.dstBuffer)
		    {
			    // E.g. a 10-byte buffer read at Offset 4 with Size 8 copies min(6, 8) = 6 bytes.
			    result = (int)SBUtils.__Global.Min((FContent == null ? 0 : FContent.Length) - Offset, Size);
			    SBUtils.__Global.SBMove(FContent, (int) Offset, Buffer, StartIndex, result);
		    }
		    else if (FSourceType == TSBASN1DataSourceType.dstStream)
		    {
			    if (!FUnknownSize)
			    {
					// Clamps the count to the rest of the window and seeks to FContentOffset +
					// Offset before every read; the stream may still return fewer bytes than
					// asked.
					result = (int)SBUtils.__Global.Min(FContentSize - Offset, Size);
					FContentStream.Position = FContentOffset + Offset;
					result = FContentStream.Read(Buffer, StartIndex, result);
			    }
			    else
			    {
					// Offset is ignored: bytes come from wherever the stream currently stands, so
					// callers must read in order.
					result = Size;
					result = FContentStream.Read(Buffer, StartIndex, result);
			    }
		    }
		    else if (FSourceType == TSBASN1DataSourceType.dstVirtual)
		    {
			    if (!FSkipVirtualData && FOnVirtualDataNeeded != null)
			    {
				    result = 0;
				    // The handler sets result to the number of bytes it wrote; with no handler, or
				    // with SkipVirtualData set, the read reports 0.
				    FOnVirtualDataNeeded(this, Offset, Buffer, StartIndex, Size, ref result);
			    }
			    else
			    {
				    result = 0;
			    }
		    }
		    else if (FSourceType == TSBASN1DataSourceType.dstReference)
		    {
			    // Both checks raise error 519: one when there is no root tag, the other when the
			    // slice would run past the end of the root buffer.
			    if (FContentRefRootTag == null)
				    throw new EElASN1Error(519, "Internal error");
			    if ((FContentOffset + FContentSize) > (FContentRefRootTag.FBuffer == null ? 0 : FContentRefRootTag.FBuffer.Length))
				    throw new EElASN1Error(519, "Internal error");
			    result = (int)SBUtils.__Global.Min((FContentSize - Offset), Size);
			    SBUtils.__Global.SBMove(FContentRefRootTag.FBuffer, (int) (FContentOffset + Offset), Buffer, StartIndex, result);
		    }
		    else
			    result = 0;
		    return result;
	    }
	    
	    /// <summary>
	    /// Copies the kind, the flags and the fields that kind uses into Dest. Buffer content goes
	    /// through CloneArray, while the stream, root tag and handler are shared by reference, so a
	    /// cloned stream source moves the same stream position.
	    /// </summary>
	    public void Clone(TElASN1DataSource Dest)
	    {
		    Dest.FSourceType = FSourceType;
		    Dest.FUnknownSize = FUnknownSize;
		    Dest.FSkipVirtualData = FSkipVirtualData;
		    switch (FSourceType)
		    {
			    case TSBASN1DataSourceType.dstBuffer :
				    Dest.FContent = SBUtils.__Global.CloneArray(FContent);
				    break;
			    case TSBASN1DataSourceType.dstVirtual :
				    Dest.FContentSize = FContentSize;
				    Dest.FOnVirtualDataNeeded = FOnVirtualDataNeeded;
				    break;
			    case TSBASN1DataSourceType.dstStream :
				    Dest.FContentStream = FContentStream;
				    Dest.FContentOffset = FContentOffset;
				    Dest.FContentSize = FContentSize;
				    break;
			    case TSBASN1DataSourceType.dstReference :
				    Dest.FContentRefRootTag = FContentRefRootTag;
				    Dest.FContentOffset = FContentOffset;
				    Dest.FContentSize = FContentSize;
				    break;
		    }
	    }
	    
	    /// <summary>
	    /// Turns Dest into a virtual source of the same size, copying no data and no handler, so it
	    /// reads 0 bytes until a handler is attached. A virtual source matches no case and leaves
	    /// Dest's previous FContentSize, and an unknown-size stream gives 0.
	    /// </summary>
	    public void CloneVirtual(TElASN1DataSource Dest)
	    {
		    Dest.FSourceType = TSBASN1DataSourceType.dstVirtual;
		    Dest.FUnknownSize = FUnknownSize;
		    Dest.FSkipVirtualData = FSkipVirtualData;
		    switch (FSourceType)
		    {
			    case TSBASN1DataSourceType.dstBuffer :
				    Dest.FContentSize = (FContent == null ? 0 : FContent.Length);
				    break;
			    case TSBASN1DataSourceType.dstStream :
				    Dest.FContentSize = FContentSize;
				    break;
			    case TSBASN1DataSourceType.dstReference :
				    Dest.FContentSize = FContentSize;
				    break;
		    }
	    }
	    
	    /// <summary>
	    /// Materialises the whole content as one array, by kind.
	    /// </summary>
	    public byte[] ToBuffer()
	    {
            byte[] readBuf = null; 
            byte[] result = null;
		    if (FSourceType == TSBASN1DataSourceType.dstBuffer)
			    result = SBUtils.__Global.CloneArray(FContent);
		    else if (FSourceType == TSBASN1DataSourceType.dstStream)
		    {
			    if (!FUnknownSize)
			    {
				    // A single Read is issued and the array is trimmed to the count it returned,
				    // so a stream that returns fewer bytes yields shorter content.
				    SBUtils.__Global.SetLength(ref result, (int)FContentSize);
				    FContentStream.Position = FContentOffset;
				    var bytesRead = FContentStream.Read(result, 0, result == null ? 0 : result.Length);
                    SBUtils.__Global.SetLength(ref result, bytesRead);
			    }
			    else
			    {
					// Unknown size: reads 32 KiB chunks from the current position and appends each
					// one until Read returns 0.
					SBUtils.__Global.SetLength(ref result, 0);
					SBUtils.__Global.SetLength(ref readBuf, 32768);
					try
					{
						while (true)
						{
							var n1 = result == null ? 0 : result.Length;
							var readBytesCount = FContentStream.Read(readBuf, 0, 32768);
							if (readBytesCount > 0)
							{
								SBUtils.__Global.SetLength(ref result, n1 + readBytesCount);
								SBUtils.__Global.SBMove(readBuf, 0, result, n1, readBytesCount);
							}
							if (readBytesCount == 0) 
								break;
						}
					}
					finally
					{
						SBUtils.__Global.ReleaseArray(ref readBuf);
					}
			    }
		    }
		    else if (FSourceType == TSBASN1DataSourceType.dstVirtual)
		    {
			    if (!FSkipVirtualData && FOnVirtualDataNeeded != null)
			    {
				    // The handler is asked for the whole range from offset 0; its reported count
				    // is not used, and the array keeps FContentSize bytes.
				    SBUtils.__Global.SetLength(ref result, (int)FContentSize);
				    int written = 0;
				    FOnVirtualDataNeeded(this, 0, result, 0, result == null ? 0 : result.Length, ref written);
				    SBUtils.__Global.SetLength(ref result, (int)FContentSize);
			    }
			    else
			    {
				    // Skipped or unhandled virtual content gives an empty array, not one of the
				    // declared size.
				    result = SBUtils.__Global.CloneArray(SBUtils.__Global.EmptyArray());
			    }
		    }
		    else if (FSourceType == TSBASN1DataSourceType.dstReference)
		    {
			    // Same checks as in Read: the slice must lie within the root tag's buffer,
			    // otherwise error 519.
			    if (FContentRefRootTag == null)
				    throw new EElASN1Error(519, "Internal error");
			    if ((FContentOffset + FContentSize) > (FContentRefRootTag.FBuffer == null ? 0 : FContentRefRootTag.FBuffer.Length))
				    throw new EElASN1Error(519, "Internal error");
			    SBUtils.__Global.SetLength(ref result, (int)FContentSize);
                SBUtils.__Global.SBMove(FContentRefRootTag.FBuffer, (int)FContentOffset, result, 0, result == null ? 0 : result.Length);
		    }
		    else
		    {
			    result = SBUtils.__Global.CloneArray(SBUtils.__Global.EmptyArray());
		    }
		    return result;
	    }

	    public long Size
	    {
		    get
		    {
			    return GetSize();
		    }
	    }
	    
	    public bool UnknownSize
	    {
		    get
		    {
			    return FUnknownSize;
		    }
	    }
	    
	    public bool SkipVirtualData
	    {
		    get
		    {
			    return FSkipVirtualData;
		    }
		    set
		    {
			    FSkipVirtualData = value;
		    }
	    }
	    
	    public TSBASN1DataSourceType SourceType
	    {
		    get
		    {
			    return FSourceType;
		    }
	    }
	    
	    public event TSBASN1VirtualDataNeededEvent OnVirtualDataNeeded
	    {
		    add
		    {
			    FOnVirtualDataNeeded = (TSBASN1VirtualDataNeededEvent)Delegate.Combine(FOnVirtualDataNeeded, value);
		    }
		    remove
		    {
			    FOnVirtualDataNeeded = (TSBASN1VirtualDataNeededEvent)Delegate.Remove(FOnVirtualDataNeeded, value);
		    }
	    }
	}
	
	/// <exclude/>
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElASN1SimpleTag : TElASN1CustomTag
	{
	    /// <summary>
	    /// Created in the constructor and freed in Destroy; all content reads and writes go through
	    /// it.
	    /// </summary>
	    protected internal TElASN1DataSource FDataSource;

	    /// <summary>
	    /// Positive values make SaveToStream split the content into chunks of this size, each with
	    /// its own header; 0 or less writes a single body.
	    /// </summary>
	    protected internal int FFragmentSize;

	    /// <summary>
	    /// Raised just before the content bytes are written, with FOnContentWriteEnd raised right
	    /// after, on both SaveToStream paths, even when virtual content is skipped.
	    /// </summary>
	    protected internal TNotifyEvent FOnContentWriteBegin;

	    protected internal TNotifyEvent FOnContentWriteEnd;

        /// <summary>
        /// Writes the tag, 0x80 (indefinite length), the content and two zero end-of-contents bytes
        /// at StartIndex. If Size is too small it sets Size to the bytes needed and returns false,
        /// e.g. 5 content bytes need 4 + 5 = 9; on success Size becomes the count written.
        /// </summary>
        protected internal bool SaveToBufferUndefSize(ref byte[] Buffer, int StartIndex, ref int Size)
	    {
		    byte[] AData = null;
		    int DataSize;
		    bool result;
		    // For an unknown size the content must be materialised first to learn its length;
		    // otherwise the source size is used and the content is fetched only once it is known
		    // to fit.
		    if (UnknownSize())
		    {
			    AData = GetContent();
			    DataSize = AData == null ? 0 : AData.Length;
		    }
		    else
			    DataSize = (int)FDataSource.Size;
		    try
		    {
			    if ((4 + DataSize) > Size)
			    {
				    Size = 4 + DataSize;
				    result = false;
			    }
			    else
			    {
				    if (!UnknownSize())
					    AData = GetContent();
				    Buffer[StartIndex] = FTagId;
				    Buffer[StartIndex + 1] = 0x80;
				    int n1 = (int)SBUtils.__Global.Min(DataSize, AData == null ? 0 : AData.Length);
				    SBUtils.__Global.SBMove(AData, 0, Buffer, StartIndex + 2, n1);
				    Buffer[StartIndex + 2 + DataSize] = 0;
				    Buffer[StartIndex + 3 + DataSize] = 0;
				    result = true;
				    Size = n1 + 4;
			    }
		    }
		    finally
		    {
		        SBUtils.__Global.ReleaseArray(ref AData);
		    }
		    return result;
	    }

        /// <summary>
        /// Simple tags report themselves as primitive.
        /// </summary>
        protected override bool GetConstrained()
        {
            return false;
        }

	    /// <summary>
	    /// Calls CheckNotReadOnly, then replaces the source with a buffer source for the new value.
	    /// </summary>
	    protected internal void SetContent(byte[] Value)
	    {
		    CheckNotReadOnly();
		    FDataSource.Init(Value);
	    }

	    /// <summary>
	    /// Each call runs ToBuffer, so stream, reference and virtual sources are read again on
	    /// every access.
	    /// </summary>
	    protected internal byte[] GetContent()
	    {
		    return FDataSource.ToBuffer();
	    }

	    protected internal override bool UnknownSize()
	    {
		    return FDataSource.UnknownSize;
	    }

	    /// <summary>
	    /// Header plus content length from the source size. With no header it is the content only;
	    /// indefinite form adds 4 (tag, 0x80, two zero bytes); otherwise it is one tag byte, the
	    /// length bytes and the content. Up to 127 takes one length byte, longer lengths one plus
	    /// one per significant byte, so 200 gives 1 + 2 + 200 = 203 and 300 gives 1 + 3 + 300 =
	    /// 304.
	    /// </summary>
	    protected internal override long GetEncodedLen()
	    {
		    long ALen = FDataSource.Size;
		    long result;
		    long ALenLen;
		    if (!FWriteHeader)
			    result = ALen;
		    else
		    {
			    if (FUndefSize)
				    result = ALen + 4;
			    else
			    {
				    if (ALen <= 127)
					    ALenLen = 1;
				    else
				    {
					    ALenLen = 1;
					    long Src = ALen;
					    while (Src > 0)
					    {
						    Src >>= 8;
						    ALenLen++;
					    }
				    }
				    result = 1 + ALenLen + ALen;
			    }
		    }
		    return result;
	    }

        public TElASN1SimpleTag() : base()
	    {
		    FFragmentSize = 0;
		    FDataSource = new TElASN1DataSource();
	    }

        /// <summary>
        /// FreeAndNil takes an object reference, so the field goes through a temporary and is
        /// assigned back afterwards.
        /// </summary>
        public override void Destroy()
	    {
		    object tmp = FDataSource;
		    SBUtils.__Global.FreeAndNil(ref tmp);
		    FDataSource = (TElASN1DataSource)tmp;
		    base.Destroy();
	    }

	    public static TElASN1SimpleTag CreateInstance()
	    {
		    return new TElASN1SimpleTag();
	    }

	    public override bool LoadFromBuffer(byte[] Buffer, bool ReadOnly)
	    {
		    return false;
	    }

	    public override bool LoadFromStream(Stream Stream, bool ReadOnly, long Count = 0)
	    {
		    return false;
	    }

	    /// <summary>
	    /// Writes the header and content. An unknown size or a positive FragmentSize takes the
	    /// chunked path and returns early; otherwise the declared size is written up front.
	    /// </summary>
	    public override void SaveToStream(Stream Stream)
	    {
		    byte[] AHeader = null;
		    byte[] ABuffer = null;
		    try
		    {
			    if (UnknownSize() || (FragmentSize > 0))
			    {
				    long AStartPos = Stream.Position;
				    long ADataSize = 0;
				    // Without fragments (hence unknown size) a six-byte header is written: the
				    // tag, 0x84 and a four-byte length slot that is patched once the total is
				    // known.
				    if (FFragmentSize <= 0)
				    {
					    SBUtils.__Global.SetLength(ref ABuffer, 0x8000);
					    SBUtils.__Global.SetLength(ref AHeader, 6);
					    AHeader[0] = TagId;
					    AHeader[1] = 0x84;
					    Stream.Write(AHeader, 0, AHeader == null ? 0 : AHeader.Length);
				    }
				    else
				    {
					    SBUtils.__Global.SetLength(ref ABuffer, FFragmentSize);
					    // Constructed tag id (bit 0x20): the tag with 0x80 opens an indefinite
					    // wrapper that the fragments sit inside.
					    if ((FTagId & 0x20) != 0)
					    {
						    SBUtils.__Global.SetLength(ref AHeader, 2);
						    AHeader[0] = FTagId;
						    AHeader[1] = 0x80;
						    Stream.Write(AHeader, 0, AHeader == null ? 0 : AHeader.Length);
					    }
				    }
				    if (FOnContentWriteBegin != null)
					    FOnContentWriteBegin(this);
				    long n;
				    // Reads until the source returns 0. The count read so far is passed as the
				    // offset, so sources that honour the offset move forward as well as sources
				    // that read sequentially, such as a stream of unknown size.
				    do
				    {
					    n = FDataSource.Read(ABuffer, 0, (ABuffer == null ? 0 : ABuffer.Length), ADataSize);
					    ADataSize += n;
					    if (n > 0)
					    {
						    if (FFragmentSize > 0)
						    {
							    // Each fragment is primitive: bit 0x20 is cleared only while
							    // ComposeHeader builds the fragment header, then restored for
							    // later fragments and the end marker. For a 10000-byte buffer
							    // source with FragmentSize 4096 the fragments hold 4096, 4096 and
							    // 1808 bytes.
							    if ((FTagId & 0x20) != 0)
							    {
								    FTagId &= 0xDF;
								    AHeader = ComposeHeader(n);
								    FTagId |= 0x20;
							    }
							    else
								    AHeader = ComposeHeader(n);
							    Stream.Write(AHeader, 0, AHeader == null ? 0 : AHeader.Length);
						    }
						    Stream.Write(ABuffer, 0, (int)n);
					    }
				    } while (n != 0);
				    if (FOnContentWriteEnd != null)
					    FOnContentWriteEnd(this);
				    if (FFragmentSize <= 0)
				    {
					    // Seeks back and writes the real total as 32 bits into bytes 2 to 5 of the
					    // header, then returns to just past the content; the stream must be
					    // seekable, and the total must fit in 32 bits.
					    Stream.Seek(AStartPos, SeekOrigin.Begin);
					    SBUtils.__Global.GetBytes32((uint)ADataSize, ref AHeader, 2);
					    Stream.Write(AHeader, 0, AHeader == null ? 0 : AHeader.Length);
					    Stream.Seek(AStartPos + 6 + ADataSize, SeekOrigin.Begin);
				    }
				    else if ((FTagId & 0x20) != 0)
				    {
					    SBUtils.__Global.SetLength(ref AHeader, 2);
					    AHeader[0] = 0;
					    AHeader[1] = 0;
					    Stream.Write(AHeader, 0, AHeader == null ? 0 : AHeader.Length);
				    }
				    return;
			    }
			    else
			    {
				    // Known size: the header is either the tag with 0x80 for indefinite form or
				    // ComposeHeader(DataSize), and it is omitted when FWriteHeader is false.
				    long DataSize = FDataSource.Size;
				    if (FWriteHeader)
				    {
					    if (FUndefSize)
					    {
						    SBUtils.__Global.SetLength(ref AHeader, 2);
						    AHeader[0] = TagId;
						    AHeader[1] = 0x80;
					    }
					    else
						    AHeader = ComposeHeader(DataSize);
					    Stream.Write(AHeader, 0, AHeader == null ? 0 : AHeader.Length);
				    }
				    if (FOnContentWriteBegin != null)
					    FOnContentWriteBegin(this);
				    // Skipped virtual content writes no body, even though the header above
				    // declared its size.
				    if ((FDataSource.SourceType != TSBASN1DataSourceType.dstVirtual) || !FDataSource.SkipVirtualData)
				    {
					    long APos = 0;
					    long ReadCount;
					    SBUtils.__Global.SetLength(ref ABuffer, 0x8000);
					    // Reads in chunks of at most 32 KiB at increasing offsets until the
					    // declared size has been written or the source returns no more data.
					    while (APos < DataSize)
					    {
						    ReadCount = FDataSource.Read(ABuffer, 0, (int)SBUtils.__Global.Min(0x8000, (DataSize - APos)), APos);
						    if (ReadCount <= 0)
							    break;
						    Stream.Write(ABuffer, 0, (int)ReadCount);
						    APos += ReadCount;
					    }
				    }
				    if (FOnContentWriteEnd != null)
					    FOnContentWriteEnd(this);
				    // Indefinite form ends with two zero end-of-contents bytes.
				    if (FWriteHeader && FUndefSize)
				    {
					    SBUtils.__Global.SetLength(ref AHeader, 2);
					    AHeader[0] = 0;
					    AHeader[1] = 0;
					    Stream.Write(AHeader, 0, 2);
				    }
			    }
		    }
		    finally
		    {
			    SBUtils.__Global.ReleaseArray(ref AHeader);
			    SBUtils.__Global.ReleaseArray(ref ABuffer);
		    }
	    }

	    public byte[] Content
	    {
		    get
		    {
			    return GetContent();
		    }
		    set
		    {
			    SetContent(value);
		    }
	    }
	    
	    public TElASN1DataSource DataSource
	    {
		    get
		    {
			    return FDataSource;
		    }
	    }
	    
	    public int FragmentSize
	    {
		    get
		    {
			    return FFragmentSize;
		    }
		    set
		    {
			    FFragmentSize = value;
		    }
	    }
	    
	    public event TNotifyEvent OnContentWriteBegin
	    {
		    add
		    {
			    FOnContentWriteBegin = (TNotifyEvent)Delegate.Combine(FOnContentWriteBegin, value);
		    }
		    remove
		    {
			    FOnContentWriteBegin = (TNotifyEvent)Delegate.Remove(FOnContentWriteBegin, value);
		    }
	    }
	    
	    public event TNotifyEvent OnContentWriteEnd
	    {
		    add
		    {
			    FOnContentWriteEnd = (TNotifyEvent)Delegate.Combine(FOnContentWriteEnd, value);
		    }
		    remove
		    {
			    FOnContentWriteEnd = (TNotifyEvent)Delegate.Remove(FOnContentWriteEnd, value);
		    }
	    }
	}
	#endregion


    #region Exceptions

    /// <exclude/>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElASN1RestrictionViolationError : EElASN1Error
	{
        /// <summary>
        /// Each constructor passes its arguments unchanged to the matching EElASN1Error
        /// constructor; the class adds no state, so it differs from the base only in its type,
        /// which catch clauses can test.
        /// </summary>
        public EElASN1RestrictionViolationError(string AMessage) : base(AMessage) { }
        public EElASN1RestrictionViolationError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElASN1RestrictionViolationError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        public EElASN1RestrictionViolationError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        public EElASN1RestrictionViolationError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
        public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
        public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
        public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
        public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
        public EElASN1RestrictionViolationError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
        public EElASN1RestrictionViolationError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
        public EElASN1RestrictionViolationError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
        public EElASN1RestrictionViolationError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
        public EElASN1RestrictionViolationError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

	/// <exclude/>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElASN1PathError : EElASN1Error
	{
        /// <summary>
        /// Like the restriction error above, every constructor only forwards to EElASN1Error and
        /// adds nothing but a distinct type.
        /// </summary>
        public EElASN1PathError(string AMessage) : base(AMessage) { }
        public EElASN1PathError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElASN1PathError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        public EElASN1PathError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        public EElASN1PathError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElASN1PathError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
        public EElASN1PathError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
        public EElASN1PathError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElASN1PathError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElASN1PathError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElASN1PathError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElASN1PathError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
        public EElASN1PathError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
        public EElASN1PathError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
        public EElASN1PathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
        public EElASN1PathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
        public EElASN1PathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
        public EElASN1PathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
        public EElASN1PathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
	#endregion

	/// <exclude/>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElASN1TagInfo : TSBDisposableBase
    {
	    protected internal int FTagID;

	    protected internal bool FConstrained;

	    protected internal long FOffset;

	    protected internal long FSize;

	    /// <summary>
	    /// When set, SaveToString prints "inf" in place of FSize.
	    /// </summary>
	    protected internal bool FUndefSize;

	    /// <summary>
	    /// Bytes of tag and length that precede the content; added to FOffset it gives
	    /// ContentOffset.
	    /// </summary>
	    protected internal int FHeaderSize;

	    protected internal long FContentSize;

	    protected internal TElASN1TagInfo FParent;

	    protected internal int FDepth;

	    protected internal int FIndex;

	    /// <summary>
	    /// Caller-defined object exposed through Data; Reset drops it.
	    /// </summary>
	    protected internal object FData;                

	    /// <summary>
	    /// Reset does not touch this flag; only the constructor sets it to false.
	    /// </summary>
	    protected internal bool FBusy;

	    protected internal bool FSkipContent;

	    /// <summary>
	    /// Marks the synthetic root; SaveToString prints "&lt;ROOT&gt;" for it.
	    /// </summary>
	    protected internal bool FVirtualRoot;

	    protected internal int FNextChildIndex;

	    /// <summary>
	    /// E.g. a tag at offset 10 with a 2-byte header has its content at 12.
	    /// </summary>
	    protected internal long GetContentOffset()
	    {
		    return FOffset + FHeaderSize;
	    }

        public TElASN1TagInfo() : base()
		{
			Reset();
			FBusy = false;
		}

        /// <summary>
        /// Reset here clears the parent and data references as the object is destroyed.
        /// </summary>
        public override void Destroy()
		{
			Reset();
			base.Destroy();
		}

		public void Reset()
		{
			FTagID = 0;
			FConstrained = false;
			FOffset = 0;
			FSize = 0;
			FHeaderSize = 0;
			FContentSize = 0;
			FUndefSize = false;
			FParent = null;
			FDepth = 0;
			FIndex = 0;
			FData = null;
			FSkipContent = false;
			FVirtualRoot = false;
			FNextChildIndex = 0;
		}

		/// <summary>
		/// Formats the tag as its display name, the constrained flag, offset, size or "inf", depth
		/// and index, separated by commas.
		/// </summary>
		public string SaveToString()
		{
			string ASize;
			string result;
			if (!FVirtualRoot)
			{
				if (FUndefSize)
					ASize = "inf";
				else
					ASize = SBStrUtils.__Global.IntToStr(FSize);
				result = __Global.GetTagDisplayName(FTagID) + "," + SBUtils.__Global.SBBoolToStr(FConstrained) + "," + SBStrUtils.__Global.IntToStr(FOffset) + "," + ASize + "," + SBStrUtils.__Global.IntToStr(FDepth) + "," + SBStrUtils.__Global.IntToStr(FIndex);
			}
			else
				result = "<ROOT>";
			return result;
		}

		/// <summary>
		/// Walks up through Parent, prepending each level, with a colon before every level that has
		/// a parent. For a root R with child C, starting at C gives ":C", then R is prepended to
		/// give "R:C", where R prints "&lt;ROOT&gt;" if it is a virtual root.
		/// </summary>
		public string SaveToStringFullPath()
		{
			string AFullPath = "";
			TElASN1TagInfo ATestTagInfo = this;
			while (ATestTagInfo != null)
			{
				AFullPath = ATestTagInfo.SaveToString() + AFullPath;
				if (ATestTagInfo.Parent != null)
					AFullPath = ":" + AFullPath;
				ATestTagInfo = ATestTagInfo.Parent;
			}
			return AFullPath;
		}

        public int TagID
	    {
		    get
			{
				return FTagID;
			}
	    }
	    
	    public bool Constrained
	    {
		    get
			{
				return FConstrained;
			}
	    }
	    
	    public long Offset
	    {
		    get
			{
				return FOffset;
			}
	    }
	    
	    public long Size
	    {
		    get
			{
				return FSize;
			}
	    }
	    
	    public bool UndefSize
	    {
		    get
			{
				return FUndefSize;
			}
	    }
	    
	    public int HeaderSize
	    {
		    get
			{
				return FHeaderSize;
			}
	    }
	    
	    public long ContentOffset
	    {
		    get
		    {
				return GetContentOffset();
			}
	    }
	    
	    public long ContentSize
	    {
		    get
			{
				return FContentSize;
			}
	    }
	    
	    public TElASN1TagInfo Parent
	    {
		    get
			{
				return FParent;
			}
	    }
	    
	    public int Depth
	    {
		    get
			{
				return FDepth;
			}
	    }
	    
	    public int Index
	    {
		    get
			{
				return FIndex;
			}
	    }
	    
	    public Object Data
	    {
		    get
			{
				return FData;
			}
		    set
			{
				FData = value;
			}
	    }
	}
}
