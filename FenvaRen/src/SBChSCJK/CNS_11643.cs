/*
 * Combines eight CNS 11643 plane charsets into one encoding in which each character is a one-byte
 * plane prefix followed by the chosen plane's own bytes. ConvertFromUCS picks the first plane that
 * accepts the code point and writes its prefix. ConvertToUCS and ConvertBufferToUCS read the
 * prefix, map it back to a plane index and hand the remaining bytes to that plane. This class has
 * no static constructor calling RegisterCharset, and TPlEUC_TW reaches it through its MetaClass.
 */
using System;

using SBConstants;
using SBUtils;
using SBChSConvBase;

namespace SBChSCJK
{

[System.Runtime.InteropServices.ComVisible(true)]
public class TPlCNS_11643 : TPlMixedCharset
{
/// <summary>
/// The order here must match the prefix mapping in the conversion methods: positions 0 to 6 pair
/// with prefixes 0xA1 to 0xA7, and position 7 (the F plane) pairs with 0xAF.
/// </summary>
private static readonly TPlCharset.MetaClass[] CharsetArr = new TPlCharset.MetaClass[] { 
  csCNS_11643_1.TPlCNS_11643_1.MetaClass.Instance, csCNS_11643_2.TPlCNS_11643_2.MetaClass.Instance, csCNS_11643_3.TPlCNS_11643_3.MetaClass.Instance,
  csCNS_11643_4.TPlCNS_11643_4.MetaClass.Instance, csCNS_11643_5.TPlCNS_11643_5.MetaClass.Instance, csCNS_11643_6.TPlCNS_11643_6.MetaClass.Instance,
  csCNS_11643_7.TPlCNS_11643_7.MetaClass.Instance, csCNS_11643_F.TPlCNS_11643_F.MetaClass.Instance };

protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
{
  return CharsetArr[Index];
}

protected internal override int GetCharsetsCount()
{
  return 8;
}

protected internal override int GetCharsetShift(int Index)
{
  // Every plane gets the same shift of 0x80, whatever Index is.
  return 0x80;
}

public override int ConvertFromUCS(uint Char)
{
  var Dest = new byte[1];
  int ByteCount = 0;
  int CharCount = 0;
  // Planes are tried in order, so a code point accepted by several planes is always written with
  // the earliest one.
  for (ByteCount = 0; ByteCount < FCount; ByteCount ++)
  {
    if (FCharsets[ByteCount].CanConvert(Char))
    {
      // Worked example: a match at index 2 writes 0xA1+2 = 0xA3. Index 7 skips the arithmetic,
      // which would give 0xA8, and writes 0xAF instead.
      if (ByteCount < 7)
      {
        Dest[0] = (byte)(0xA1+ByteCount);
      }
      else
      {
        Dest[0] = 0xAF;
      }
      Buffer.Put(Dest, 0, 1);
      // The prefix byte is put before the plane encodes its own bytes, and the value returned is
      // whatever count the plane reports. If no plane accepts Char, nothing is written and 0 is
      // returned.
      CharCount = FCharsets[ByteCount].ConvertFromUCS(Char);
      break;
    }
  }
  return CharCount;
}

public override int ConvertToUCS(System.IO.Stream Stream, out uint Char)
{
  bool FullCheck = false;
  byte srcNextChar = Buffer.GetByte(Stream, ref FullCheck);
  int ResultCount;

  // Only the prefixes 0xA1..0xA7 and 0xAF start a character. Any other byte is handed back through
  // Buffer.ReturnByte and reported as U+FFFD with a count of 0.
  if (srcNextChar >= 0xA1 && srcNextChar <= 0xA7 || srcNextChar == 0xAF)
  {
    srcNextChar -= 0xA1;
    // 0xAF minus 0xA1 is 14, which is clamped to 7 so the F plane is chosen. 0xA1..0xA7 give
    // indices 0..6 directly.
    if (srcNextChar > 8 - 1) srcNextChar = 8 - 1;
    ResultCount = FCharsets[srcNextChar].ConvertToUCS(Stream, out Char);
    // When the plane decodes nothing, the prefix byte is handed back as well, so a result of 0
    // leaves the byte unconsumed.
    if (ResultCount == 0)
      Buffer.ReturnByte();
  }
  else
  {
    Buffer.ReturnByte();
    ResultCount = 0;
    Char = 0xFFFD;
  }
  return ResultCount;
}

/// <summary>
/// Buffer form of the same decoding. It reads the prefix at Offset, decodes the plane from Offset+1
/// with Count-1 bytes, and adds one to a nonzero result so the prefix is counted. A Count of 0 or
/// an unknown prefix yields 0 and U+FFFD.
/// </summary>
public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
{
  int Result;
  if (Count > 0)
  {
    byte srcNextChar = Buffer[Offset];

    if (srcNextChar >= 0xA1 && srcNextChar <= 0xA7 || srcNextChar == 0xAF)
    {
      srcNextChar -= 0xA1;
      if (srcNextChar > 8 - 1) srcNextChar = 8 - 1;
      Result = FCharsets[srcNextChar].ConvertBufferToUCS(Buffer, Offset + 1, Count - 1, IsLastChunk, out Char);
      if (Result > 0) Result ++;
    }
    else
    {
      Result = 0;
      Char = 0xFFFD;
    }
  }
  else
  {
    Result = 0;
    Char = 0xFFFD;
  }
  return Result;
}

public class MetaClass : TPlMixedCharset.MetaClass
{
  public new static MetaClass Instance
  {
    get
    {
      return fInstance;
    }
  }

  internal static readonly MetaClass fInstance;

  static MetaClass()
  {
    fInstance = new MetaClass();
  }

  public override Type ActualType
  {
    get
    {
      return typeof(TPlCNS_11643);
    }
  }

  public override object @new()
  {
    return new TPlCNS_11643();
  }

  public override object @new(int Shift)
  {
    return new TPlCNS_11643(Shift);
  }

  public override object @new(bool NoInit)
  {
    return new TPlCNS_11643(NoInit);
  }
}

public override TPlCharset.MetaClass GetMetaClass()
{
  return MetaClass.fInstance;
}

public TPlCNS_11643()
{
}

public TPlCNS_11643(int Shift) : base(Shift)
{
}

public TPlCNS_11643(bool NoInit) : base(NoInit)
{
}
}

}
