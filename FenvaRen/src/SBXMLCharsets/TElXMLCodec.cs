/*
 * Decodes a byte stream into UTF-16 chars one at a time, and encodes chars back into bytes,
 * through a replaceable charset object. The caller's stream is always wrapped in a
 * TElXMLBufferingStream, and the Stream property reaches the stream inside that wrapper. NextChar
 * reads from a decoded cache that NextBlock fills 4096 bytes at a time. Each char is stored at the
 * byte offset where it starts, next to the offset of the char after it, so sPos stays a byte
 * position. WriteChar turns each char into a code point and lets the charset encode it into the
 * wrapper. Detect and GetCodec pick a subclass from leading bytes or an encoding name, and
 * TElXMLStringCodec serves chars from a string instead.
 */
using System;
using System.Runtime.InteropServices;
using SBConstants;
using SBUtils;
using SBStrUtils;

namespace SBXMLCharsets {
  [ComVisible(true)]
  public class TElXMLCodec : TSBDisposableBase {

    /// <summary>
    /// Charset for the document's encoding. It stays null until SetCharsetName runs, which each
    /// stream subclass constructor does.
    /// </summary>
    protected SBChSConvBase.IPlCharset fCharset;

    /// <summary>
    /// UTF-16 charset with its own buffer and string stream. WriteChar uses it to turn a char into
    /// a code point.
    /// </summary>
    protected SBChSConvBase.IPlCharset fWideCharset;
    protected SBChSConvBase.IPlConvBuffer fConvBuffer;
    protected SBChSConvBase.IPlConvBuffer fWideConvBuffer;
    protected SBChSConv.TPlWideStringStream fWideStream;
    
    /// <summary>
    /// Decoded chars of the window that starts at byte fBufferOffset, indexed by byte offset inside
    /// that window. A char sits at the offset of its first byte, so in a multi-byte encoding most
    /// slots stay unused.
    /// </summary>
    protected char[] buh = new char[65537];
    /// <summary>
    /// For each slot, the byte position of the next char, or -1 when the slot holds no decoded
    /// char.
    /// </summary>
    protected long[] fBufferPositions = new long[65537];

    protected long fBufferOffset;
    /// <summary>
    /// Byte position of the char NextChar returns next. fCachedSize is the byte position after the
    /// last decoded char.
    /// </summary>
    protected long fCachedPosition;
    protected long fCachedSize;

    protected System.IO.Stream fStream;
    /// <summary>
    /// Whether this codec frees the inner stream, in Destroy or when another codec migrates into
    /// it.
    /// </summary>
    protected bool fMyStream;    
    protected bool FWriteBOM;
    /// <summary>
    /// High surrogate that WriteChar holds until the next char arrives. '\0' means none, and
    /// nothing writes a held surrogate out on its own.
    /// </summary>
    protected char fHighSurrogate;
    
    /// <summary>
    /// Decodes up to 4096 bytes starting at fCachedPosition into the window. When the block would
    /// cross the window's end, the window slides forward and keeps its last 8192 slots, or 4096 if
    /// the position is already just past the end. Otherwise it restarts at the position. For
    /// example, offset 0 and position 62000 give 62000 + 4096 &gt;= 65536, so the offset becomes
    /// 57344 and decoding writes from slot 4656.
    /// </summary>
    protected void NextBlock() {
      byte[] Bytes = null;
      long oldPos = fCachedPosition;

      int fRelative = (int)(oldPos - fBufferOffset);

      if ((fRelative < 0) || (fRelative + 4096 >= 65536)) {
        if ((fRelative + 4096 >= 65536) && (fRelative < 65536)) {
          fBufferOffset = fBufferOffset + 65536 - 8192;
          // The move arguments equal the slot counts times 2 for chars and times 8 for longs:
          // 57344 × 2 = 114688, 8192 × 2 = 16384, 57344 × 8 = 458752 and 8192 × 8 = 65536.
          SBUtils.__Global.SBMove(buh, 114688, buh, 0, 16384);
          SBUtils.__Global.SBMove(fBufferPositions, 458752, fBufferPositions, 0, 65536);
          fRelative = 8192;
        } else if ((fRelative >= 65536) && (fRelative < 69632)) {
          fBufferOffset = fBufferOffset + 65536 - 4096;
          SBUtils.__Global.SBMove(buh, 122880, buh, 0, 8192);
          SBUtils.__Global.SBMove(fBufferPositions, 491520, fBufferPositions, 0, 32768);
          fRelative = 4096;
        } else {
          fBufferOffset = oldPos;
          fRelative = 0;
        }
        // Slots from the kept part onward are marked empty, so NextChar never follows a stale
        // link.
        for (int i = fRelative; i <= 65535; i++) {
          fBufferPositions[i] = -1;
        }
      }

      // The read goes through the wrapper, which serves the bytes from its cache when they are
      // already there.
      fStream.Position = fCachedPosition;

      SBUtils.__Global.SetLength(ref Bytes, 4096);

      try {
        int BLen = fStream.Read(Bytes, 0, 4096);

        if (BLen <= 0)
          return;

        // Whether the wrapper has nothing past this read. This also decides below whether an
        // undecodable first char is an error.
        bool fEOF = ((TElXMLBufferingStream)fStream).EndOfFile;
        int i1 = 0, fWideCount;
        uint fChar;

        while (BLen > 0) {
          // Returns the count of bytes consumed, which advances oldPos, i1 and BLen, and gives the
          // code point in fChar.
          fWideCount = fCharset.ConvertBufferToUCS(Bytes, i1, BLen, fEOF, out fChar);

          // Throws only on the block's first char, when nothing was consumed, a replacement char
          // came back, and either no data follows or more than 16 bytes remain. Otherwise the loop
          // stops, and a later NextBlock starts again at that char.
          if ((fWideCount == 0) && (fChar == 65533) && (oldPos == fCachedPosition) && (fEOF || (BLen > 16))) {
            throw new SBXMLDefs.EElXMLEncodingError(725022, (int)(i1 + fCachedPosition), "Invalid character at position: {0}", (int)(i1 + fCachedPosition));
          }

          if (fWideCount <= 0)
            break;

          // Slot index of the char being stored, taken before oldPos moves past its bytes.
          fRelative = (int)(oldPos - fBufferOffset);

          oldPos = oldPos + fWideCount;
          i1 += fWideCount;
          BLen -= fWideCount;

          // 65535 means the bytes yielded no char. They are consumed, but no slot is filled.
          if (fChar != 65535) {
            // Code points above U+10FFFF are stored as '?'.
            if (fChar > 1114111)
              fChar = 63;
            
            // Stops once the slot reaches 65535, the last index, and leaves the rest for a later
            // block.
            if (fRelative > 65534) {
              break;
            } else if (fChar > 65535) {
              fChar = fChar - 65536;
              buh[fRelative] = (char)(((fChar >> 10) & 1023) | 55296);
              buh[fRelative + 1] = (char)((fChar & 1023) | 56320);
              fBufferPositions[fRelative] = fRelative + fBufferOffset + 1;
              fBufferPositions[fRelative + 1] = oldPos;
            } else {
              buh[fRelative] = (char)fChar;
              fBufferPositions[fRelative] = oldPos;
            }
          }
        }

        // Byte position after the last decoded char, which GetSEOF compares against.
        fCachedSize = oldPos;

        // At end of data with bytes left over, the wrapper is moved back to the first undecoded
        // byte.
        if ((BLen > 0) && fEOF)
          fStream.Position = oldPos;
      } finally {
        SBUtils.__Global.ReleaseArray(ref Bytes);
      }
    }

    protected virtual string GetCharsetName() {
      return fCharset.GetName();
    }
    /// <summary>
    /// Every charset is bound to the same fConvBuffer, the buffer WriteChar flushes to the wrapper.
    /// </summary>
    protected void SetCharsetName(string Value) {
      SBChSConvBase.IPlCharset aCharset;
      aCharset = SBChSConv.__Global.CreateCharset(Value);
      aCharset.SetBuffer(fConvBuffer);
      fCharset = aCharset;
    }

    protected virtual bool GetSEOF() {
      // True only when every decoded char has been consumed and the wrapper has nothing left.
      return (fCachedPosition >= fCachedSize) && ((TElXMLBufferingStream)fStream).EndOfFile;
    }

    protected virtual long GetSPos() {
      return fCachedPosition;
    }

    protected virtual void SetSPos(long aPos) {
      fCachedPosition = aPos;
    }

    protected virtual long GetSSize() {
      return fStream.Length;
    }
    protected virtual void SetSSize(long Value) {
      if (fStream.Position > Value)
        fStream.Position = Value;

      fStream.SetLength(Value);
    }

    /// <summary>
    /// Returns the caller's stream inside the wrapper, not the wrapper itself.
    /// </summary>
    protected System.IO.Stream GetStream() {
      return ((TElXMLBufferingStream)fStream).fStream;
    }
    /// <summary>
    /// The wrapper's position and the decode position are both taken from the new stream, and the
    /// bytes read and characters decoded from the old one are dropped. Setting null clears
    /// ownership, so Destroy will not free it.
    /// </summary>
    protected virtual void SetStream(System.IO.Stream aStream) {
      ((TElXMLBufferingStream)fStream).fStream = aStream;
      
      if (aStream != null) {
        ((TElXMLBufferingStream)fStream).fPosition = aStream.Position;
        ((TElXMLBufferingStream)fStream).fReadLen = 0;

        fCachedPosition = aStream.Position;
        fCachedSize = 0;
        for (int i = 0; i <= 65535; i++) {
          fBufferPositions[i] = -1;
        }
      }

      if (((TElXMLBufferingStream)fStream).fStream == null)
        fMyStream = false;
    }

    static TElXMLCodec() {
      // Runs the charset initialization once, before any codec calls CreateCharset.
      SBChSConvCharsets.__Global.Initialize();
    }

    public TElXMLCodec() : this((System.IO.Stream)null) {
    }
    /// <summary>
    /// Builds the wrapper and owns the given stream by default. fCharset stays null here, and each
    /// subclass constructor sets it after this runs.
    /// </summary>
    public TElXMLCodec(System.IO.Stream aStream) {
      fCharset = null;
      fConvBuffer = new SBChSConv.TPlConvBuffer();
      fWideCharset = new SBChSConv.TPlUTF16();
      fWideConvBuffer = new SBChSConv.TPlConvBuffer();
      fWideStream = new SBChSConv.TPlWideStringStream();
      fWideCharset.SetBuffer(fWideConvBuffer);
      fStream = new TElXMLBufferingStream();
      fMyStream = true;
      FWriteBOM = true;

      SetStream(aStream);

      // Marks every slot empty, including when no stream was given and SetStream skipped that
      // step.
      for (int i = 0; i <= 65535; i++) {
        fBufferPositions[i] = -1;
      }
    }

    /// <summary>
    /// Flushes pending bytes before freeing anything. The inner stream is freed only when owned,
    /// then the wrapper and the UTF-16 string stream are freed.
    /// </summary>
    public override void Destroy() {
      object TempObject;

      if (fStream != null) {
        ((TElXMLBufferingStream)fStream).Flush();
        if (fMyStream) {
          TempObject = ((TElXMLBufferingStream)fStream).fStream;
          SBUtils.__Global.FreeAndNil(ref TempObject);
          ((TElXMLBufferingStream)fStream).fStream = (System.IO.Stream)TempObject;
        }
        TempObject = fStream;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        fStream = (System.IO.Stream)TempObject;
      }
      TempObject = fWideStream;
      SBUtils.__Global.FreeAndNil(ref TempObject);
      fWideStream = (SBChSConv.TPlWideStringStream)TempObject;

      base.Destroy();
    }

    /// <summary>
    /// Hands the inner stream, the wrapper's position and ownership to Codec, which first frees any
    /// stream it owns; this codec is left without a stream. Decoded chars are not carried over.
    /// Codec keeps its own decode position unless that is 0, and takes this codec's cached size.
    /// </summary>
    public void MigrateTo(TElXMLCodec Codec) {
      if (Codec.fMyStream) {
        object TempObject = ((TElXMLBufferingStream)Codec.fStream).fStream;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        ((TElXMLBufferingStream)Codec.fStream).fStream = (System.IO.Stream)TempObject;
      }
      
      ((TElXMLBufferingStream)Codec.fStream).fStream = ((TElXMLBufferingStream)fStream).fStream;
      ((TElXMLBufferingStream)Codec.fStream).fPosition = ((TElXMLBufferingStream)fStream).fPosition;
      ((TElXMLBufferingStream)fStream).fStream = null;
      Codec.fMyStream = fMyStream;
      fMyStream = false;
      if (Codec.fCachedPosition == 0)
        Codec.fCachedPosition = fCachedPosition;
      Codec.fCachedSize = fCachedSize;
    }

    public void Flush() {
      if (fStream != null)
        ((TElXMLBufferingStream)fStream).Flush();
    }

    /// <summary>
    /// Looks up the slot at the current byte position, decodes a new block on a miss, and moves to
    /// the stored next position. It throws when no char starts there even after NextBlock, as at
    /// end of data.
    /// </summary>
    public virtual char NextChar() {
      int fRelative = (int)(fCachedPosition - fBufferOffset);

      if ( ( (fRelative < 0) || (fRelative >= 65536) || (fBufferPositions[fRelative] < 0) ) ) {
        NextBlock();

        fRelative = (int)(fCachedPosition - fBufferOffset);

        if ((fRelative < 0) || (fRelative >= 65536) || (fBufferPositions[fRelative] < 0))
          throw new SBXMLDefs.EElXMLEncodingError(725023, "TElXMLCodec: unexpected end of file or invalid stream position");
      }

      char result = buh[fRelative];
      fCachedPosition = fBufferPositions[fRelative];

      return result;
    }

    public virtual void WriteChar(char c) {
      // A high surrogate waits for the next char, so that a surrogate pair is converted as one
      // code point: 0xD83D then 0xDE00 give U+1F600. A lone surrogate still gives U+FFFD (or
      // the default character where the charset lacks it), as the UTF-16 text makes of it.
      if ((fHighSurrogate != '\0') && !char.IsLowSurrogate(c)) {
        fHighSurrogate = '\0';
        if (fCharset.ConvertFromUCS(65533) < 0)
          fCharset.WriteDefaultChar();
        fConvBuffer.Flush(fStream);
      }
      if (char.IsHighSurrogate(c)) {
        fHighSurrogate = c;
        return;
      }
      // A held high surrogate and this char are converted together as one two-char string.
      string s = (fHighSurrogate != '\0') ? new string(new char[] { fHighSurrogate, c }) : new string(c, 1);
      fHighSurrogate = '\0';
      try {
        fWideStream.Data = s;

        uint ch;
        // The char is converted to a code point through the UTF-16 charset. A result of 2, or 4
        // for a surrogate pair, means success. 65535 is the same "no character" value used in
        // decoding, and writes nothing. Any failure leads to a negative count and the default
        // character.
        int bCount = (fWideCharset.ConvertToUCS(fWideStream, out ch) > 0) ? ((65535 == ch) ? 0 : fCharset.ConvertFromUCS(ch))  : -1;
        if (bCount < 0) {
          // invalid char provided - write default character instead.
          fCharset.WriteDefaultChar();
        }
        // The UTF-16 buffer here and the string stream below are both cleared, so the next char
        // starts from an empty state.
        fWideConvBuffer.Clear(false);
        // Encoded bytes go to the wrapper, which passes them on to the inner stream on Flush or
        // when its block fills.
        fConvBuffer.Flush(fStream);
      
        fWideStream.Clear();
      } finally {
        SBUtils.__Global.ReleaseString(ref s);
      }
    }

    /// <summary>
    /// Resets the charset before writing the header (only when WriteBOM is set) and the line start,
    /// so each output begins from the charset's initial state.
    /// </summary>
    public virtual void WriteStartup() {
      fCharset.Reset();
      if (FWriteBOM)
        fCharset.WriteFileHeader();
      fCharset.WriteLineBegin();
    }

    public TElXMLCodec Detect(string DefaultEncoding = "") {
      // Passes the wrapper itself, so the codec returned reads through this codec's wrapper.
      return Detect(fStream, DefaultEncoding);
    }

    public static TElXMLCodec Detect(System.IO.Stream aStream, string DefaultEncoding = "") {
      // Always uses the base MetaClass singleton. The subclass MetaClass types inherit its Detect
      // and GetCodec.
      return TElXMLCodec.MetaClass.fInstance.Detect(aStream, DefaultEncoding);
    }

    public static TElXMLCodec GetCodec(string aEnc) {
      return TElXMLCodec.MetaClass.fInstance.GetCodec(aEnc);
    }

    public System.IO.Stream Stream { get { return GetStream(); } set { SetStream(value); } }
    public bool sEOF { get { return GetSEOF(); } }
    public long sPos { get { return GetSPos(); } set { SetSPos(value); } }
    public long sSize { get { return GetSSize(); } set { SetSSize(value); } }
    public string Name { get { return GetCharsetName(); } }

    public bool WriteBOM { get { return FWriteBOM; } set { FWriteBOM = value; } }

    public class MetaClass {
      public static MetaClass Instance { get { return fInstance; } }
      internal static readonly MetaClass fInstance = new MetaClass();
      public virtual Type ActualType { get { return (typeof(TElXMLCodec)); } }
      public object @new() { return new TElXMLCodec(); }
      public virtual object @new(System.IO.Stream aStream) { return new TElXMLCodec(aStream); }

      /// <summary>
      /// Peeks at up to four bytes, puts the position back, and picks a codec. A recognised mark is
      /// skipped by moving the stream past it, and fCachedPosition is taken from the final
      /// position, so decoding starts after the mark. In every branch the returned codec owns
      /// aStream.
      /// </summary>
      public virtual TElXMLCodec Detect(System.IO.Stream aStream, string DefaultEncoding) {
        TElXMLCodec result; 
        byte[] bom = null;
        SBUtils.__Global.SetLength(ref bom, 4);
        int curPos, numRead;
        try {
          curPos = (int)aStream.Position;
          numRead = aStream.Read(bom, 0, (bom == null) ? 0 : ((System.Array)bom).Length);
          aStream.Position = curPos;

          // FE FF here, or FF FE below, counts as a UTF-16 mark unless both of the following bytes
          // are zero.
          if ((numRead == 4) && (bom[0] == 254) && (bom[1] == 255) && ((bom[2] != 0) || (bom[3] != 0))) {
            result = new TElXMLUnicodeCodec(aStream);
            ((TElXMLUnicodeCodec)result).BigEndian = true;
            aStream.Position = curPos + 2;
          } else if ((numRead == 4) && (bom[0] == 255) && (bom[1] == 254) && ((bom[2] != 0) || (bom[3] != 0))) {
            result = new TElXMLUnicodeCodec(aStream);
            aStream.Position = curPos + 2;
          } else if ((numRead >= 3) && (bom[0] == 239) && (bom[1] == 187) && (bom[2] == 191)) {
            result = new TElXMLUTF8Codec(aStream);
            aStream.Position = curPos + 3;
          } else if ((numRead >= 2) && (bom[0] == 0) && (bom[1] == 60)) {
            result = new TElXMLUnicodeCodec(aStream);
            ((TElXMLUnicodeCodec)result).BigEndian = true;
          } else if ((numRead >= 2) && (bom[0] == 60) && (bom[1] == 0)) {
            result = new TElXMLUnicodeCodec(aStream);
          } else if ((numRead == 4) && (bom[0] == 43) && (bom[1] == 65) && (bom[2] == 68) && (bom[3] == 119)) {
            result = new TElXML8BitCodec("utf-7");
            result.fMyStream = true;
            result.SetStream(aStream);
          } else {
            // When nothing matches, a non-empty DefaultEncoding names the charset. Otherwise the
            // 8-bit codec uses the system default charset.
            if ((DefaultEncoding != null) && (DefaultEncoding.Length > 0)) {
              string CharsetName = SBStrUtils.__Global.StringToLowerInvariant(DefaultEncoding);
              if ((CharsetName == "utf-8") || (CharsetName == "utf8"))
                result = new TElXMLUTF8Codec(null);
              else
                result = new TElXML8BitCodec(CharsetName);
              // Constructing without a stream cleared fMyStream, so it is set again before aStream
              // is attached.
              result.fMyStream = true;
              result.SetStream(aStream);
            } else {
              result = new TElXML8BitCodec(aStream);
            }
          }
          result.fCachedPosition = aStream.Position;
        } finally {
          SBUtils.__Global.ReleaseArray(ref bom);
        }
        return result;
      }

      /// <summary>
      /// Maps a name, in any case, to a codec that has no stream and does not own one; the caller
      /// attaches the stream later. Unknown names go to the 8-bit codec, which creates the charset
      /// by that name.
      /// </summary>
      public virtual TElXMLCodec GetCodec(string aEnc) {
        TElXMLCodec result;
        aEnc = SBStrUtils.__Global.StringToLowerInvariant(aEnc);
        if ((aEnc == "utf-8") || (aEnc == "utf8"))
          result = new TElXMLUTF8Codec(null);
        else if ((aEnc == "utf-16") || (aEnc == "utf-16le") || (aEnc == "utf16") || (aEnc == "utf16le"))
          result = new TElXMLUnicodeCodec(null);
        else if ((aEnc == "utf-16be") || (aEnc == "utf16be")) {
          result = new TElXMLUnicodeCodec(null);
          ((TElXMLUnicodeCodec)result).BigEndian = true;
        } else {
          result = new TElXML8BitCodec(aEnc);
        }
        return result;
      }
    }

    public virtual MetaClass GetMetaClass() {
      return TElXMLCodec.MetaClass.fInstance;
    }
  }


  [ComVisible(true)]
  public partial class TElXML8BitCodec : TElXMLCodec {
    /// <summary>
    /// Uses the system default charset until Charset is set, which creates a new charset object
    /// each time.
    /// </summary>
    public TElXML8BitCodec(System.IO.Stream aStream) : base(aStream) {
      SetCharsetName(SBChSConv.__Global.GetSystemDefaultCharsetName());
    }
    public string Charset { get { return GetCharsetName(); } set { SetCharsetName(value); } }

	public new class MetaClass : TElXMLCodec.MetaClass {
      public static new MetaClass Instance { get { return fInstance; } }
      internal static readonly MetaClass fInstance = new MetaClass();
      public override Type ActualType { get { return (typeof(TElXML8BitCodec)); } }
      public object @new() { return new TElXML8BitCodec(); }
      public object @new(string aEncoding) { return new TElXML8BitCodec(aEncoding); }
      public override object @new(System.IO.Stream aStream) { return new TElXML8BitCodec(aStream); }
    }

    public override TElXMLCodec.MetaClass GetMetaClass() {
      return TElXML8BitCodec.MetaClass.fInstance;
    }

  }


  /// <summary>
  /// Reads and writes UTF-8 through the shared decoding and encoding path.
  /// </summary>
  [ComVisible(true)]
  public class TElXMLUTF8Codec : TElXMLCodec {
    public TElXMLUTF8Codec() : this((System.IO.Stream)null) {
    }
    public TElXMLUTF8Codec(System.IO.Stream aStream) : base(aStream) {
      SetCharsetName("utf-8");
    }

	public new class MetaClass : TElXMLCodec.MetaClass {
      public static new MetaClass Instance { get { return fInstance; } }
      internal static readonly MetaClass fInstance = new MetaClass();
      public override Type ActualType { get { return (typeof(TElXMLUTF8Codec)); } }
      public object @new() { return new TElXMLUTF8Codec(); }
      public override object @new(System.IO.Stream aStream) { return new TElXMLUTF8Codec(aStream); }
    }

    public override TElXMLCodec.MetaClass GetMetaClass() {
      return TElXMLUTF8Codec.MetaClass.fInstance;
    }
  }

  [ComVisible(true)]
  public class TElXMLUnicodeCodec : TElXMLCodec {
    protected bool fBE;
    /// <summary>
    /// Replaces the charset object only when the byte order actually changes.
    /// </summary>
    protected void SetBE(bool Value) {
      if (fBE == Value)
        return;

      fBE = Value;

      if (fBE)
        SetCharsetName("utf-16be");
      else
        SetCharsetName("utf-16");
    }

    public TElXMLUnicodeCodec() : this((System.IO.Stream)null) {
    }
    public TElXMLUnicodeCodec(System.IO.Stream aStream) : base(aStream) {
      fBE = false;
      SetCharsetName("utf-16");
    }
    public bool BigEndian { get { return fBE; } set { SetBE(value); } }

	public new class MetaClass : TElXMLCodec.MetaClass {
      public static new MetaClass Instance { get { return fInstance; } }
      internal static readonly MetaClass fInstance = new MetaClass();
      public override Type ActualType { get { return (typeof(TElXMLUnicodeCodec)); } }
      public object @new() { return new TElXMLUnicodeCodec(); }
      public override  object @new(System.IO.Stream aStream) { return new TElXMLUnicodeCodec(aStream); }
    }

    public override TElXMLCodec.MetaClass GetMetaClass() {
      return TElXMLUnicodeCodec.MetaClass.fInstance;
    }
  }

  /// <summary>
  /// Serves chars from an in-memory string set through Data, instead of decoding the stream. sPos,
  /// sSize and sEOF count chars in that array, not bytes.
  /// </summary>
  [ComVisible(true)]
  public class TElXMLStringCodec : TElXMLCodec {

    protected char[] fBuffer;
    protected int fSize;
    protected int fPosition;

    protected void SetData(string Value) {
      string TempStr = Value;
      // fSize follows the string's length, so Data returns null after null or empty input.
      fSize = (TempStr == null) ? 0 : TempStr.Length;
      fBuffer = (Value == null) ? new char[0] : Value.ToCharArray();
    }

    protected string GetData() {
      string result = null;
      if (fSize > 0)
        result = new string(fBuffer, 0, fSize);
      return result;
    }

    protected override string GetCharsetName() {
      return "UTF-16";
    }

    protected override bool GetSEOF() {
      return fPosition >= fSize;
    }

    protected override long GetSPos() {
      return fPosition;
    }
    protected override void SetSPos(long aPos) {
      fPosition = (int)aPos;
    }

    protected override long GetSSize() { 
      return fSize;
    }
    /// <summary>
    /// Changes how much of the array NextChar and Data use.
    /// </summary>
    protected override void SetSSize(long Value) {
      fSize = (int)Value;
    }

    public TElXMLStringCodec() : this((System.IO.Stream)null) {
    }

    public TElXMLStringCodec(System.IO.Stream aStream) : base(aStream) {
      fPosition = 0;
      fSize = 0;
      SBUtils.__Global.SetLength(ref fBuffer, 0);
    }

    public override void Destroy() {
      SBUtils.__Global.ReleaseArray(ref fBuffer);
      base.Destroy();
    }

    /// <summary>
    /// Returns the char at fPosition and advances by one. It throws once fPosition reaches fSize.
    /// </summary>
    public override char NextChar() {
      if (fPosition >= fSize)
          throw new SBXMLDefs.EElXMLEncodingError(725023, "TElXMLStringCodec: unexpected end of file");

      char result = fBuffer[fPosition];
      fPosition++;
      return result;
  }
    /// <summary>
    /// Writes no header at all.
    /// </summary>
    public override void WriteStartup() {
    }

    public string Data { get { return GetData(); } set { SetData(value); } }

	public new class MetaClass : TElXMLCodec.MetaClass {
      public static new MetaClass Instance { get { return fInstance; } }
      internal static readonly MetaClass fInstance = new MetaClass();
      public override Type ActualType { get { return (typeof(TElXMLStringCodec)); } }
      public object @new() { return new TElXMLStringCodec(); }
      public override object @new(System.IO.Stream aStream) { return new TElXMLStringCodec(aStream); }
    }

    public override TElXMLCodec.MetaClass GetMetaClass() {
      return TElXMLStringCodec.MetaClass.fInstance;
    }    
  }
}
