/*
 * Wraps another stream with a single 64 KiB block that serves either as a read cache or as a
 * write-back area, but never both at once. The logical position (fPosition) is kept apart from the
 * inner stream's position. Seek from Begin or Current only moves that logical position, and Read,
 * Write and Flush set the inner position before they use it. Writes append to the block while they
 * stay contiguous, and the block is flushed when it fills or the position jumps. Reads first flush
 * any pending writes, then serve bytes from the cached block or refill it. Until an inner stream
 * is assigned through Stream, all I/O does nothing.
 */
using System.IO;
using System.Runtime.InteropServices;
using SBUtils;

namespace SBXMLCharsets {
  [ComVisible(true)]
  public class TElXMLBufferingStream : Stream {

    /// <summary>
    /// Inner stream. While it is null, Read, Write, Seek and SetLength do nothing, and Length is 0.
    /// </summary>
    protected internal System.IO.Stream fStream;
    /// <summary>
    /// Position seen by callers. The inner stream's own position is only set from it when bytes
    /// move.
    /// </summary>
    protected internal long fPosition;

    /// <summary>
    /// Shared block for cached reads and pending writes. Only the first 65536 of its 65537 bytes
    /// are filled.
    /// </summary>
    protected byte[] fBuffer;
    /// <summary>
    /// Stream position of fBuffer[0], whether the block holds cached reads or pending writes.
    /// </summary>
    protected long fBufferOffset;
    /// <summary>
    /// Count of valid cached bytes, where 0 means no read cache. Every Write and SetLength clears
    /// it.
    /// </summary>
    protected internal long fReadLen;
    /// <summary>
    /// Bytes waiting in fBuffer that have not yet been written to the inner stream.
    /// </summary>
    protected long fWriteLen;

    /// <summary>
    /// At end only when the position is past the cached block and at or past Length, which includes
    /// pending writes.
    /// </summary>
    protected bool GetEOF() {
      bool result = false;

      if (fPosition >= (fBufferOffset + fReadLen))
        result = fPosition >= Length;
      else
        result = false;

      return result;
    }

    protected override void Dispose(bool Disposing) {
      Destroy();
      base.Dispose(Disposing);
    }

    public TElXMLBufferingStream() {
      SBUtils.__Global.SetLength(ref fBuffer, 65537);

      fStream = null;
      fPosition = 0;
      fBufferOffset = 0;
      fReadLen = 0;
      fWriteLen = 0;
    }

    /// <summary>
    /// Flushes pending writes and releases the block. The inner stream is detached but not closed.
    /// </summary>
    public virtual void Destroy() {
      Flush();
      SBUtils.__Global.ReleaseArray(ref fBuffer);
      fStream = null;
    }

    public override void Flush() {
      if ( (fWriteLen <= 0) || (fStream == null) )
        return;

      // The pending bytes belong at fBufferOffset, which can differ from where the inner stream
      // currently stands.
      fStream.Position = fBufferOffset;
      fStream.Write(fBuffer, 0, (int)fWriteLen);
      fWriteLen = 0;
    }

    /// <summary>
    /// Only flushes. The inner stream stays open and attached.
    /// </summary>
    public override void Close() {
      Flush();
    }

    public override bool CanRead {
      get {
        return fStream != null;
      }
    }

    public override bool CanSeek {
      get {
        return (fStream != null) && fStream.CanSeek;
      }
    }

    public override bool CanWrite {
      get {
        return fStream != null;
      }
    }

    public override long Length {
      get {
        // Unflushed writes that reach past the inner stream's end count toward the length.
        if (fStream != null)
          return System.Math.Max(fStream.Length, fBufferOffset + fWriteLen);
        else
          return 0;
      }
    }

    public override long Position {
      get {
        return fPosition;
      }
      set {
        Seek(value, System.IO.SeekOrigin.Begin);
      }
    }

    public override void SetLength(long Value) {      
      if (fStream == null)
        return;

      // Pending writes go out first and the read cache is dropped, so no cached bytes outlive the
      // truncation.
      Flush();
      fReadLen = 0;

      if (fStream.Position > Value)
        fStream.Position = Value;

      fStream.SetLength(Value);
    }

    public override void Write(byte[] buffer, int Offset, int Count) {
      int fWritten;

      if (fStream == null)
        return;

      // This write may overwrite bytes that are cached, so the read cache is discarded.
      fReadLen = 0;

      // Flushes a full block, or one that this write would not continue. With 10 bytes pending at
      // offset 100, a write at position 110 appends, while a write at 50 flushes first.
      if ((fWriteLen > 0) && ((fWriteLen == 65536) || (fPosition != (fBufferOffset + fWriteLen))))
        Flush();

      if (fWriteLen > 0) {
        if (fWriteLen + Count <= 65536) {
          if (Count > 1)
            SBUtils.__Global.SBMove(buffer, Offset, fBuffer, (int)fWriteLen, Count);
          else
            fBuffer[(int)fWriteLen] = buffer[Offset];
          fWriteLen += Count;
          fPosition += Count;
          return;
        }
        else {
          // Tops the block up to 65536 bytes and flushes it. fWritten records how far into the
          // caller's buffer that reached, so the rest is taken from Offset + fWritten.
          fWritten = (int)(65536 - fWriteLen);
          SBUtils.__Global.SBMove(buffer, Offset, fBuffer, (int)fWriteLen, fWritten);
          fWriteLen += fWritten;
          fPosition += fWritten;
          Count -= fWritten;
          Flush();
        }
      } else {
        fWritten = 0;
      }

      // A remainder of more than 65536 bytes bypasses the block. A smaller one starts a new
      // pending block at the current position.
      if (Count > 65536) {
        fStream.Position = fPosition;
        fStream.Write(buffer, Offset + fWritten, Count);
        fPosition = fStream.Position;
      } else {
        fBufferOffset = fPosition;
        SBUtils.__Global.SBMove(buffer, Offset + fWritten, fBuffer, (int)fWriteLen, Count);
        fWriteLen = Count;
        fPosition = fPosition + Count;
      }
    }

    public override int Read(byte[] buffer, int Offset, int Count) {
      int result;
      int fReaded;
      int fBufferReaded;
      long fRelative;

      if ( (fStream == null) || (Count <= 0) ) {
        result = 0;
        return result;
      }

      // Pending writes must reach the inner stream first, because the refill below reuses fBuffer.
      if (fWriteLen > 0)
        Flush();

      fRelative = fPosition - fBufferOffset;

      // Serves from the cache when the position lies inside it. With offset 1000, 500 bytes
      // cached, position 1200 and Count 100, it copies cache bytes 200 to 299.
      if ( (fRelative >= 0) && (fRelative < fReadLen) ) {
        if (fReadLen - fRelative >= Count) {
          if (Count > 1)
            SBUtils.__Global.SBMove(fBuffer, (int)fRelative, buffer, Offset, Count);
          else
            buffer[Offset] = fBuffer[(int)fRelative];
          fPosition += Count;
          result = Count;
          return result;
        } else {
          fBufferReaded = (int)(fReadLen - fRelative);
          SBUtils.__Global.SBMove(fBuffer, (int)fRelative, buffer, Offset, fBufferReaded);
          fPosition += fBufferReaded;
          result = fBufferReaded;
          Count -= fBufferReaded;
        }
      } else {
        fBufferReaded = 0;
        result = 0;
      }


      // A remainder of 65536 bytes or more is read directly. A smaller one refills the cache once
      // from the position and copies what fits, so the result can be less than Count.
      if (Count >= 65536) {
        fStream.Position = fPosition;
        result += fStream.Read(buffer, Offset + fBufferReaded, Count);
        fPosition = fStream.Position;
      } else {
        fBufferOffset = fPosition;
        fStream.Position = fPosition;
        fReadLen = fStream.Read(fBuffer, 0, 65536);

        if (fReadLen >= Count)
          fReaded = Count;
        else
          fReaded = (int)fReadLen;
        SBUtils.__Global.SBMove(fBuffer, 0, buffer, Offset + fBufferReaded, fReaded);
        fPosition = fPosition + fReaded;
        result = result + fReaded;
      }

      return result;
    }

    public override long Seek(long Offset, System.IO.SeekOrigin Origin) {
      long result;

      if (fStream == null) {
        result = 0;
        return result;
      }

      if ( ((int)Origin == (int)System.IO.SeekOrigin.Current) && (Offset == 0) ) {
        result = fPosition;
        return result;
      }

      // Seeking from Begin or Current only moves the logical position. The inner stream is
      // repositioned lazily by the next Read, Write or Flush. The End origin is resolved by the
      // inner stream itself, once the pending bytes have reached it.
      if ((int)Origin == (int)System.IO.SeekOrigin.Begin)  {
        fPosition = Offset;
        result = Offset;
      } else if ((int)Origin == (int)System.IO.SeekOrigin.Current) {
        fPosition = fPosition + Offset;
        result = fPosition;
      } else {
        Flush();
        result = fStream.Seek(Offset, Origin);
        fPosition = result;
      }

      return result;
    }

    public System.IO.Stream Stream {
      get {
        return fStream;
      }
      set {
        fStream = value;
      }
    }

    public bool EndOfFile { get { return GetEOF(); } }
  }
}
