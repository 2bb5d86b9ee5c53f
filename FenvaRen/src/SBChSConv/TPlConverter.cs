/*
 * Converts data between two charsets one code point at a time. The source charset decodes bytes
 * from the input stream through fInBuffer into a UCS value. The destination charset encodes that
 * value into fOutBuffer, which is flushed to the output stream after each character. The
 * byte-array and string methods wrap their data in pooled in-memory streams, run the stream
 * Convert, and release the pool streams in finally blocks. The IsConvert methods add option bit 4
 * so that an illegal character raises EPlConvError, and they report that as false. fLineStates
 * records which line marker was written last, so each marker is emitted once per line.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using SBUtils;
using SBChSConvBase;

namespace SBChSConv {
  [ComVisible(true)]
  public class TPlConverter : TSBDisposableBase {
    /// <summary>
    /// Input bytes read by fSrc are staged here. Clear(true) after each character discards the
    /// bytes that character consumed.
    /// </summary>
    private IPlConvBuffer fInBuffer;
    /// <summary>
    /// Output of fDst builds up here and is flushed to the destination stream after every
    /// character.
    /// </summary>
    private IPlConvBuffer fOutBuffer;
    /// <summary>
    /// Holds lsStarted or lsFinished once a line marker has been written. It starts empty, so the
    /// first non-newline character triggers WriteLineBegin.
    /// </summary>
    private TElSet fLineStates;
    private IPlCharset fSrc;
    private IPlCharset fDst;
    protected String GetDstName() 
    {
      return fDst.GetName();
    }
    protected String GetSrcName() 
    {
      return fSrc.GetName();
    }
    /// <summary>
    /// A fresh charset is built from the name and bound to the existing output buffer before it
    /// replaces fDst. The source side works the same way with fInBuffer.
    /// </summary>
    protected void SetDstName(String Value) 
    {
      IPlCharset PlCharset = __Global.CreateCharset(Value);
      PlCharset.SetBuffer(fOutBuffer);
      fDst = PlCharset;
    }
    protected void SetSrcName(String Value) 
    {
      IPlCharset PlCharset = __Global.CreateCharset(Value);
      PlCharset.SetBuffer(fInBuffer);
      fSrc = PlCharset;
    }
    public TPlConverter() : this(__Global.CreateCharset(__Global.GetSystemDefaultCharsetName()), __Global.CreateCharset(__Global.GetSystemDefaultCharsetName()))
    {
    }
    public TPlConverter(IPlCharset SrcCharset, IPlCharset DstCharset) 
    {
      fInBuffer = new TPlConvBuffer();
      fOutBuffer = new TPlConvBuffer();
      fSrc = SrcCharset;
      fSrc.SetBuffer(fInBuffer);
      fDst = DstCharset;
      fDst.SetBuffer(fOutBuffer);
      fLineStates = (TElSet)new object[0];
    }
    public override void Destroy() 
    {
      base.Destroy();
    }
    public void Convert(byte[] Source, out byte[] Dest, Int16 Options) 
    {
      TPlConverter self = this;
      Dest = null;
      // A null or empty source yields an empty array, not null.
      if (( Source == null ? 0 : Source.Length ) == 0)
      {
        SBUtils.__Global.SetLength(ref Dest, 0);
        return;
      }
      // Only the same object on both sides takes this byte-for-byte copy. Two separate instances
      // of one charset still run through the full conversion.
      if ((object)fSrc == (object)fDst)
      {
        SBUtils.__Global.SetLength(ref Dest, ( Source == null ? 0 : Source.Length ));
        Array.Copy(Source, 0, Dest, 0, ( Source == null ? 0 : Source.Length ));
        return;
      }
      TPlAnsiStringStream Stream = (TPlAnsiStringStream)__Global.GetAnsiStringStreamPool().AcquireStream();
      Stream.Data = Source;
      TPlAnsiStringStream Stream2 = (TPlAnsiStringStream)__Global.GetAnsiStringStreamPool().AcquireStream();
      Stream2.Clear();
      try {
        self.Convert(Stream, Stream2, Options, 0);
        Dest = Stream2.Data;
        // Both pooled streams are emptied before release, so they do not keep this data when they
        // are reused.
        Stream.Clear();
        Stream2.Clear();
      }
      finally {
        __Global.GetAnsiStringStreamPool().ReleaseStream(Stream2);
        __Global.GetAnsiStringStreamPool().ReleaseStream(Stream);
      }
    }
    public void Convert(System.IO.Stream Source, System.IO.Stream Dest, Int16 Options, int MaxChars = 0) 
    {
      // Nothing is written, not even a file header, when no bytes remain after the current
      // Position.
      if (Source == null || Dest == null || Source.Length == 0 || Source.Length - Source.Position == 0)
      {
        return;
      }
      // Zero means no limit, i.e. int.MaxValue characters.
      if (MaxChars == 0)
        MaxChars =  0x7fffffff;
      int N = 0;
      // Bit 1 keeps the charsets' state from the previous call and only restarts the input buffer.
      // Otherwise both charsets are reset, which for example returns a UTF-32 source to
      // little-endian until a byte order mark says otherwise.
      if ((Options & 1) != 0)
      {
        fInBuffer.Restart();
      }
      else
      {
        fSrc.Reset();
        fDst.Reset();
      }
      // The header is written when bit 8 is set. Without bit 8 it is written only when Dest is a
      // FileStream still at position 0.
      if ((Options & 8) == 0 ? Dest is System.IO.FileStream && Dest.Position == 0 : true)
      {
        fDst.WriteFileHeader();
      }
      // Bit 16 opens the first line up front and marks it started, so the loop does not open it
      // again.
      if ((Options & 16) != 0)
      {
        fDst.WriteLineBegin();
        fLineStates = (TElSet)new TPlConverterLineState[] { TPlConverterLineState.lsStarted };
      }
      while(true)
      {
        UInt32 Char;
        if (fSrc.ConvertToUCS(Source, out Char) == 0 && Char == ((UInt32)0xfffd)) //no data or source-end
        {
          bool ReadOk = false;
          fInBuffer.GetByte(Source, ref ReadOk);
          if (!ReadOk)
            break; //exit
          if ((Options & 4) != 0)
          {
             if (Char == 0xfffd)
              throw new EPlConvError(false, fSrc, "Illegal character");
            else
              throw new EPlConvError(true, fDst, "Illegal character");
          }
          if ((Options & 2) == 0)
          {
            fDst.WriteDefaultChar();
            fInBuffer.Clear(true);
            fOutBuffer.Flush(Dest);
            ++N;
            if (N >= MaxChars)
              break; //exit
            continue; //next iteration
          }
        }
        // The first CR or LF after text writes one line end, so CR LF gives a single WriteLineEnd.
        // The next other character writes a line begin. The newline itself is still converted
        // below.
        if (Char == '\r' || Char == '\n')
        {
          if (!TElSet.op_In(TPlConverterLineState.lsFinished, fLineStates))
          {
            fDst.WriteLineEnd();
            fLineStates = (TElSet)new TPlConverterLineState[] { TPlConverterLineState.lsFinished };
          }
        }
        else
        {
          if (!TElSet.op_In(TPlConverterLineState.lsStarted, fLineStates))
          {
            fDst.WriteLineBegin();
            fLineStates = (TElSet)new TPlConverterLineState[] { TPlConverterLineState.lsStarted };
          }
        }
        int Res;
        // 0xFFFD marks an illegal source character. 0xFFFF, which the UTF-32 decoder returns for a
        // byte order mark, converts to nothing.
        if (Char == 0xfffd)
          Res = -1;
        else if (Char == 0xffff)
          Res = 0;
        else
          Res = fDst.ConvertFromUCS(Char);
        // A negative result can also come from the destination, e.g. UTF-16 given a value above
        // 0x10FFFF. Bit 4 then throws an encoding error, and bit 2 clear writes the default
        // character instead.
        if (Res < 0)
        {
          if ((Options & 4) != 0)
          {
            if (Char == 0xfffd)
              throw new EPlConvError(false, fSrc, "Illegal character");
            else
              throw new EPlConvError(true, fDst, "Illegal character");
          }
          if ((Options & 2) == 0)
            fDst.WriteDefaultChar();
        }
        // Flushing per character means MaxChars stops on a character boundary. It also means a
        // stream target already holds everything converted before an exception.
        fInBuffer.Clear(true);
        fOutBuffer.Flush(Dest);
        ++N;
        if (N >= MaxChars)
          break; //exit
      }
      // Bit 32 closes the last line and flushes that marker, because the loop's last flush came
      // before it.
      if ((Options & 32) != 0)
      {
        fDst.WriteLineEnd();
        fLineStates = (TElSet)new TPlConverterLineState[] { TPlConverterLineState.lsFinished };
        fOutBuffer.Flush(Dest);
      }
    }
    public Boolean IsConvert(byte[] Source, out byte[] Dest, Int16 Options) 
    {
      TPlConverter self = this;
      try {
        // Only EPlConvError becomes false, with Dest null; other exceptions propagate.
        self.Convert(Source, out Dest, (Int16)(Options | 4));
        return true;
      }
      catch (EPlConvError)
      {
        Dest = null;
        return false;
      }
    }
    /// <summary>
    /// On false, Dest may already hold the characters converted before the failure.
    /// </summary>
    public Boolean IsConvert(System.IO.Stream Source, System.IO.Stream Dest, Int16 Options, int MaxChars = 0) 
    {
      TPlConverter self = this;
      try {
        self.Convert(Source, Dest, (Int16)(Options | 4), MaxChars);
        return true;
      }
      catch (EPlConvError)
      {
        return false;
      }
    }
    /// <summary>
    /// fSrc is used unchanged to decode the wide-string stream, so it has to match how that stream
    /// stores the string. fDst then produces the bytes.
    /// </summary>
    public void ConvertFromUnicode(String Source, out byte[] Dest, Int16 Options) 
    {
      TPlConverter self = this;
      TPlWideStringStream Stream = (TPlWideStringStream)__Global.GetWideStringStreamPool().AcquireStream();
      Stream.Data = Source;
      TPlAnsiStringStream Stream2 = (TPlAnsiStringStream)__Global.GetAnsiStringStreamPool().AcquireStream();
      Stream2.Clear();
      try {
        self.Convert(Stream, Stream2, Options, 0);
        Dest = Stream2.Data;
        Stream.Clear();
        Stream2.Clear();
      }
      finally {
        __Global.GetAnsiStringStreamPool().ReleaseStream(Stream2);
        __Global.GetWideStringStreamPool().ReleaseStream(Stream);
      }
    }
    /// <summary>
    /// The same pattern in reverse: fSrc decodes the bytes, and fDst writes into a wide-string
    /// stream whose Data becomes Dest.
    /// </summary>
    public void ConvertToUnicode(byte[] Source, out String Dest, Int16 Options) 
    {
      TPlConverter self = this;
      TPlAnsiStringStream Stream = (TPlAnsiStringStream)__Global.GetAnsiStringStreamPool().AcquireStream();
      Stream.Data = Source;
      TPlWideStringStream Stream2 = (TPlWideStringStream)__Global.GetWideStringStreamPool().AcquireStream();
      Stream2.Clear();
      try {
        self.Convert(Stream, Stream2, Options, 0);
        Dest = Stream2.Data;
        Stream.Clear();
        Stream2.Clear();
      }
      finally {
        __Global.GetAnsiStringStreamPool().ReleaseStream(Stream);
        __Global.GetWideStringStreamPool().ReleaseStream(Stream2);
      }
    }
    /// <summary>
    /// Every exception is caught, and DefaultExceptionHandler decides whether it is rethrown. If it
    /// is not, Dest becomes an empty array and the result is false.
    /// </summary>
    public Boolean IsConvertFromUnicode(String Source, out byte[] Dest, Int16 Options) 
    {
      TPlConverter self = this;
      Dest = null;
      try {
        self.ConvertFromUnicode(Source, out Dest, (Int16)(Options | 4));
        return true;
      }
      catch (Exception e)
      {
        if ( SBUtils.__Global.DefaultExceptionHandler(e) )
          throw;
        SBUtils.__Global.SetLength(ref Dest, 0);
        return false;
      }
    }
    /// <summary>
    /// Handles failure like IsConvertFromUnicode, but sets Dest to an empty string.
    /// </summary>
    public Boolean IsConvertToUnicode(byte[] Source, out String Dest, Int16 Options) 
    {
      TPlConverter self = this;
      try {
        self.ConvertToUnicode(Source, out Dest, (Int16)(Options | 4));
        return true;
      }
      catch (Exception e)
      {
        if ( SBUtils.__Global.DefaultExceptionHandler(e) )
          throw;
        Dest = "";
        return false;
      }
    }
    public IPlCharset DstCharset 
    {
      get
      {
        return fDst;
      }
    }
    public String DstCharsetName 
    {
      get
      {
        return GetDstName();
      }
      set
      {
        SetDstName(value);
      }
    }
    public IPlCharset SrcCharset 
    {
      get
      {
        return fSrc;
      }
    }
    public String SrcCharsetName 
    {
      get
      {
        return GetSrcName();
      }
      set
      {
        SetSrcName(value);
      }
    }
  }
}
