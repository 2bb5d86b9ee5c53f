/*
 * Provides in-memory seekable streams over a byte array, plus pools that recycle them.
 * TPlCustomStringStream keeps its data in fData, with a cursor fPosition and a logical length
 * fSize. Writing or seeking past fSize grows the length through internalSetSize. The Ansi and Wide
 * subclasses override it to resize fData before the base updates fSize, and they also expose the
 * content as an Ansi byte string or a string. The pools hand out streams from a free list under a
 * shared-resource lock, create new ones through an overridable factory when the list is empty, and
 * clear each stream as it is returned.
 */
using System;
using SBUtils;
using System.IO;

namespace SBChSConv {





[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCustomStringStream : System.IO.Stream
{
  internal byte[] fData;
  internal int fPosition;
  internal int fSize;
  
  /// <summary>
  /// Base version only adjusts fSize and pulls the cursor back inside it. Negative sizes become 0,
  /// and resizing the storage is left to overrides.
  /// </summary>
  protected virtual void internalSetSize(long NewSize)
  {
    if (NewSize < 0)
      NewSize = 0;
    fSize = (int)NewSize;
    if (fPosition > fSize)
      fPosition = fSize;
  }
  
  /// <summary>
  /// Grows the stream when the write runs past the end. For example, position 3, size 5 and Count 4
  /// give size 7, bytes copied to 3..6, and position 7.
  /// </summary>
  public override void Write(byte[] Buffer, int Offset, int Count)
  {
    if (Count <= 0)
      return;
    long NewPos = fPosition + Count;
    if (NewPos > fSize)
      internalSetSize(NewPos);
    SBUtils.__Global.SBMove(Buffer, Offset, fData, fPosition, Count);
    fPosition = (int)NewPos;
  }
  
  public override int Read(byte[] Buffer, int Offset, int Count)
  {
    int Result;
    // Nothing is read for a non-positive Count or when either the buffer or the storage is empty.
    if ((Count <= 0) || (((Buffer != null) ? Buffer.Length : 0) == 0) || (((fData != null) ? fData.Length : 0) == 0))
    {
      Result = 0;
      return Result;
    }
    long Pos = fPosition;
    // Bytes left before the end, capped at Count. For example, size 10, position 7 and Count 5
    // read 3 bytes.
    Result = (int)(fSize - Pos);
    if (Result == 0)
      return Result;
    if (Result > Count)
      Result = Count;
    SBUtils.__Global.SBMove(fData, (int)Pos, Buffer, Offset, Result);
    fPosition += Result;
    return Result;
  }
  
  public void Clear()
  {
    // Drops the storage as well as the length, so a pooled stream keeps no data between uses.
    SBUtils.__Global.SetLength(ref fData, 0);
    fSize = 0;
    fPosition = 0;
  }
  
  public TPlCustomStringStream() : base()
  {
    Clear();
  }

  /// <summary>
  /// Close and Flush do nothing, so the data stays readable after Close.
  /// </summary>
  public override void Close()
  {
  }
  
  public override void Flush()
  {
  }
  
  public override bool CanRead
  {
    get
    {
      return true;
    }
  }
  
  public override bool CanSeek
  {
    get
    {
      return true;
    }
  }
  
  public override bool CanWrite
  {
    get
    {
      return true;
    }
  }
  
  public override long Length
  {
    get
    {
      return fSize;
    }
  }
  
  public override long Position
  {
    get { return fPosition; }
    // Routed through Seek, so assigning a position past the end grows the stream.
    set { Seek(value, System.IO.SeekOrigin.Begin); }
  }

  public override long Seek(long Offset, System.IO.SeekOrigin Origin)
  {
    switch (Origin)
    {
      case System.IO.SeekOrigin.Begin:
        fPosition = (int)Offset;
        break;
      case System.IO.SeekOrigin.Current:
        fPosition += (int)Offset;
        break;
      default:
        // Any other origin counts from the end. For example, size 4 and Offset 2 give position 6.
        fPosition = (int)(fSize + Offset);
        break;
    }
    // Seeking past the end extends the length to the new position.
    if (fPosition > fSize)
      internalSetSize(fPosition);
    return fPosition;
  }
  
  public override void SetLength(long Value)
  {
    internalSetSize(Value);
  }
}

[System.Runtime.InteropServices.ComVisible(true)]
public class TPlAnsiStringStream : TPlCustomStringStream
{
  protected byte[] GetData()
  {
    // Converts the whole storage. The overridden internalSetSize keeps the array length equal to
    // fSize.
    return SBUtils.__Global.AnsiStringOfBytes(fData);
  }
  
  /// <summary>
  /// Replaces the content and rewinds, with the length taken from the converted bytes.
  /// </summary>
  protected void SetData(byte[] Value)
  {
    fData = SBUtils.__Global.BytesOfAnsiString(Value);
    fPosition = 0;
    fSize = SBUtils.__Global.GetLength(fData);
  }
  
  protected override void internalSetSize(long NewSize)
  {
    if (NewSize < 0)
      NewSize = 0;
    // Resizes storage first, so the base update of fSize and the cursor matches the array length.
    SBUtils.__Global.SetLength(ref fData, (int)NewSize);
    base.internalSetSize(NewSize);
  }
  
  public byte[] Data
  {
    get { return GetData(); }
    set { SetData(value); }
  }
  
  public TPlAnsiStringStream() : base()
  {
  }
}

[System.Runtime.InteropServices.ComVisible(true)]
public partial class TPlWideStringStream : TPlCustomStringStream
{
  protected string GetData()
  {
    // Converts the storage bytes back into a string.
    return SBUtils.__Global.WideStringOf(fData);
  }
  
  /// <summary>
  /// Replaces the content with the string's bytes and rewinds to the start.
  /// </summary>
  protected void SetData(string Value)
  {
    fData = SBUtils.__Global.WideBytesOf(Value);
    fPosition = 0;
    fSize = SBUtils.__Global.GetLength(fData);
  }
  
  protected override void internalSetSize(long NewSize)
  {
    if (NewSize < 0)
      NewSize = 0;
    // Keeps the array length equal to the new size, as in the Ansi stream.
    SBUtils.__Global.SetLength(ref fData, (int)NewSize);
    base.internalSetSize(NewSize);
  }
  
  public string Data
  {
    get { return GetData(); }
    set { SetData(value); }
  }
  
  public TPlWideStringStream() : base()
  {
  }
}

[System.Runtime.InteropServices.ComVisible(true)]
public abstract class TPlByteArrayStream : System.IO.Stream
{
  protected TPlByteArrayStream() : base()
  {
  }
}

internal class TPlCustomStringStreamPool : SBUtils.TSBDisposableBase
{
  /// <summary>
  /// Lock guarding both lists; every method that touches them takes it for writing.
  /// </summary>
  protected SBSharedResource.TElSharedResource FCS;
  /// <summary>
  /// Idle streams available for reuse; the most recently released one is handed out first.
  /// </summary>
  protected System.Collections.ArrayList FFreeStreams;
  /// <summary>
  /// Streams currently handed out, used to recognise valid releases.
  /// </summary>
  protected System.Collections.ArrayList FOccupiedStreams;
  
  protected TPlCustomStringStream InternalAcquireStream()
  {
    TPlCustomStringStream Result;
    FCS.WaitToWrite();
    try
    {
      if (FFreeStreams.Count > 0)
      {
        // Takes the last free stream and moves it to the occupied list.
        Result = FFreeStreams[FFreeStreams.Count - 1] as TPlCustomStringStream;
        FFreeStreams.RemoveAt(FFreeStreams.Count - 1);
        FOccupiedStreams.Add(Result);
      }
      else
      {
        // No idle stream, so a new one comes from the subclass factory.
        Result = CreateUnderlyingStream();
        FOccupiedStreams.Add(Result);
      }
    }
    finally
    {
      FCS.Done();
    }
    return Result;
  }
  
  protected void InternalReleaseStream(TPlCustomStringStream Stream)
  {
    FCS.WaitToWrite();
    try
    {
      // Only streams handed out by this pool are taken back. An unknown stream, or one released
      // twice, is ignored because IndexOf finds nothing.
      int Index = FOccupiedStreams.IndexOf(Stream);
      if (Index >= 0)
      {
        Stream.Clear();
        FOccupiedStreams.RemoveAt(Index);
        FFreeStreams.Add(Stream);
      }
    }
    finally
    {
      FCS.Done();
    }
  }
  
  /// <summary>
  /// Overridden by the typed pools so the casts in their AcquireStream succeed.
  /// </summary>
  protected virtual TPlCustomStringStream CreateUnderlyingStream()
  {
    return new TPlCustomStringStream();
  }
  
  public TPlCustomStringStreamPool() : base()
  {
    FCS = new SBSharedResource.TElSharedResource();
    FFreeStreams = new System.Collections.ArrayList();
    FOccupiedStreams = new System.Collections.ArrayList();
  }
  
  public override void Destroy()
  {
    // Disposes idle and handed-out streams alike under the lock, then frees both lists and finally
    // the lock itself.
    FCS.WaitToWrite();
    try
    {
      for (int i = 0; i <= FFreeStreams.Count - 1; i++)
        (FFreeStreams[i] as TPlCustomStringStream).Dispose();
      for (int i = 0; i <= FOccupiedStreams.Count - 1; i++)
        (FOccupiedStreams[i] as TPlCustomStringStream).Dispose();
    }
    finally
    {
      FCS.Done();
    }
    object TempObj = FFreeStreams;
    SBUtils.__Global.FreeAndNil(ref TempObj);
    FFreeStreams = (System.Collections.ArrayList)TempObj;
    TempObj = FOccupiedStreams;
    SBUtils.__Global.FreeAndNil(ref TempObj);
    FOccupiedStreams = (System.Collections.ArrayList)TempObj;
    TempObj = FCS;
    SBUtils.__Global.FreeAndNil(ref TempObj);
    FCS = (SBSharedResource.TElSharedResource)TempObj;
  }
}

internal class TPlAnsiStringStreamPool : TPlCustomStringStreamPool
{
  protected override TPlCustomStringStream CreateUnderlyingStream()
  {
    return new TPlAnsiStringStream();
  }
  
  public TPlAnsiStringStream AcquireStream()
  {
    return InternalAcquireStream() as TPlAnsiStringStream;
  }
  
  public void ReleaseStream(TPlAnsiStringStream Stream)
  {
    InternalReleaseStream(Stream);
  }
  
  public TPlAnsiStringStreamPool() : base()
  {
  }
}

internal class TPlWideStringStreamPool : TPlCustomStringStreamPool
{
  protected override TPlCustomStringStream CreateUnderlyingStream()
  {
    return new TPlWideStringStream();
  }
  
  public TPlWideStringStream AcquireStream()
  {
    return InternalAcquireStream() as TPlWideStringStream;
  }
  
  public void ReleaseStream(TPlWideStringStream Stream)
  {
    InternalReleaseStream(Stream);
  }
  
  public TPlWideStringStreamPool() : base()
  {
  }
}

} // SBChSConv namespace
