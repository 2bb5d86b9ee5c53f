/*
 * Holds the ASN.1 unit's shared constants and a set of static DER writers that each return a
 * freshly built byte array. Every writer produces the same layout: one tag byte, the length prefix
 * from WriteSize, then the content. WritePrimitive is the common path: the integer, OID, string,
 * time and explicit writers prepare content and pass it through it. The sequence, set and [0]
 * writers concatenate already-encoded children behind one header, while the bit string, octet
 * string, visible string, boolean and NULL writers build the layout inline. Temporary buffers go
 * to ReleaseArray once their bytes have been copied into the result. The parser factory is a
 * lazily created singleton guarded by the global lock.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using SBUtils;
using SBStrUtils;
using Global = SBUtils.__Global;

namespace SBASN1 {
[ComVisible(true)]
 
public partial class __Global
{
 
  /// <summary>
  /// Universal-class tag numbers as they appear in the single tag byte; for example, WriteOID emits
  /// 06 and WriteNULL emits 05.
  /// </summary>
  public const int asn1Boolean = 1;
  public const int asn1Integer = 2;
  public const int asn1BitStr = 3;
  public const int asn1OctetStr = 4;
  public const int asn1NULL = 5;
  public const int asn1Object = 6;

  public const int asn1Real = 9;
  public const int asn1Enumerated = 10;
  public const int asn1UTF8String = 12;
  public const int asn1Sequence = 16;
  public const int asn1Set = 17;
  public const int asn1NumericStr = 18;
  public const int asn1PrintableStr = 19;
  /// <summary>
  /// asn1T61String and asn1TeletexStr are two names for the same tag number 20.
  /// </summary>
  public const int asn1T61String = 20;
  public const int asn1TeletexStr = 20;
  public const int asn1IA5String = 22;
  public const int asn1UTCTime = 23;
  public const int asn1GeneralizedTime = 24;
  public const int asn1VisibleStr = 26;
  public const int asn1GeneralStr = 27;

  /// <summary>
  /// Context-specific tag indices. Constructed [0] is written below as the literal 160 (0xA0), not
  /// through asn1A0.
  /// </summary>
  public const int asn1A0 = 0;
  public const int asn1A1 = 1;
  public const int asn1A2 = 2;
  public const int asn1A3 = 3;
  public const int asn1A4 = 4;
  public const int asn1A5 = 5;
  public const int asn1A6 = 6;
  public const int asn1A7 = 7;
  public const int asn1A8 = 8;

  /// <summary>
  /// Tag class selectors used as TagType; 0 is universal, the only class IsUniType accepts.
  /// </summary>
  public const int asn1tUniversal = 0;
  public const int asn1tApplication = 1;
  public const int asn1tSpecific = 2;
  public const int asn1tPrivate = 3;
  public const int asn1tEOC = 4;

  public const int SB_MAX_ASN1_DEPTH = 1000;
  public const int SB_DEF_ASN1_DATA_BLOCK_SIZE = 65536;

  /// <summary>
  /// Base for the ASN.1 error codes. Each code below is this base plus a distinct offset, giving
  /// 0x201 through 0x20D.
  /// </summary>
  public const int ERROR_FACILITY_ASN1 = 0x200;

  public const int ERROR_ASN1_INVALID_STRUCTURE = ERROR_FACILITY_ASN1 + 1;
  public const int ERROR_ASN1_INVALID_LENGTH_VALUE = ERROR_FACILITY_ASN1 + 2;
  public const int ERROR_ASN1_TAG_DEPTH_OVER_LIMIT = ERROR_FACILITY_ASN1 + 3;
  public const int ERROR_ASN1_INVALID_STREAM_DATA = ERROR_FACILITY_ASN1 + 4;
  public const int ERROR_ASN1_UNEXPECTED_STREAM_END = ERROR_FACILITY_ASN1 + 5;
  public const int ERROR_ASN1_BUFFER_LENGTH_OVER_LIMIT = ERROR_FACILITY_ASN1 + 6;
  public const int ERROR_ASN1_INTERNAL_ERROR = ERROR_FACILITY_ASN1 + 7;
  public const int ERROR_ASN1_OBJECT_NOT_FOUND_IN_POOL = ERROR_FACILITY_ASN1 + 8;
  public const int ERROR_ASN1_STACK_EMPTY = ERROR_FACILITY_ASN1 + 9;
  public const int ERROR_ASN1_UNKNOWN_PATH = ERROR_FACILITY_ASN1 + 10;
  public const int ERROR_ASN1_TERMINATED = ERROR_FACILITY_ASN1 + 11;
  public const int ERROR_ASN1_UNSUPPORTED_PATH_FORMAT = ERROR_FACILITY_ASN1 + 12;
  public const int ERROR_ASN1_TAG_READONLY = ERROR_FACILITY_ASN1 + 13;

  public const string SMaxDepthExceeded = "Maximal ASN.1 tag depth exceeded";
  public const string SObjectNotFoundInPool = "Object not found in the pool";

  public static bool asn1RevertTagBytes = true;
  public static bool asn1RevertReadInts = true;
  /// <summary>
  /// Output delegate called by WriteRevertBytes. It starts null, so it must be assigned before that
  /// method runs or the call throws NullReferenceException.
  /// </summary>
  public static asn1tWriteFunc asn1WriteFunc;

  internal const int asn1MaxTagSize = 100;
  /// <summary>
  /// Backing field for ASN1ParserFactory; it is read without the lock on the fast path.
  /// </summary>
  internal static TElASN1ParserFactory G_ASN1ParserFactory = null;
  /// <summary>
  /// Returns the last two decimal digits of Value, zero-padded: 7 gives "07" and 123 gives "23".
  /// </summary>
  private static string FormatTwoDigits(ushort Value)
  {
    return (Value / 10 % 10).ToString() + (Value % 10).ToString();
  }

  public static void asn1ParseStream(byte[] Stream, asn1tCallBackFunc CallBack)
  {
  }

  public static void asn1AddTypeEqu(short TagType1, byte[] Tag1, int TagSize1,
    short TagType2, byte[] Tag2, int TagSize2)
  {
  }

  /// <summary>
  /// Single-byte overload. It wraps Tag2 in a one-element array and passes tag type 0 (universal)
  /// and size 1 to the general form.
  /// </summary>
  public static void asn1AddTypeEqu(short TagType1, byte[] Tag1, int TagSize1,
      byte Tag2)
  {
    asn1AddTypeEqu(TagType1, Tag1, TagSize1, 0, new byte[]{Tag2},
      1);
  }

  /// <summary>
  /// Tag 48 is 0x30, constructed SEQUENCE, so the list items must already be complete encodings.
  /// </summary>
  public static byte[] WriteListSequence(TElByteArrayList Strings)
  {
    return WritePrimitiveListSeq(48, Strings);
  }

  public static byte[] WriteArraySequence(byte[][] Values)
  {
    return WritePrimitiveArraySeq(48, Values);
  }

  /// <summary>
  /// Makes two passes over the list. The first sums the content lengths so the result is allocated
  /// once; the second copies each item after the header. Null items count as zero bytes. Example:
  /// items of 3 and 4 bytes with tag 0x30 give 30 07 followed by the seven bytes, nine bytes in
  /// all.
  /// </summary>
  public static byte[] WritePrimitiveListSeq(byte Tag, TElByteArrayList Strings)
  {
    int i = 0;
    for (int i_ = 0; i_ < Strings.Count; i_++)
    {
      i = i + (Strings[i_]?.Length ?? 0);
    }
    byte[] sz = default, r = default;
    int ri;
    try
    {
      // The header is built inside try so the length prefix is released even if allocation throws.
      // Afterwards, ri points just past the header.
      sz = WriteSize((uint)i);
      Global.SetLength(ref r, 1 + (sz?.Length ?? 0) + i);
      r[0] = Tag;
      Global.SBMove(sz, 0, r, 1, sz?.Length ?? 0);
      ri = 1 + (sz?.Length ?? 0);
    }
    finally
    {
      Global.ReleaseArray(ref sz);
    }
    for (int i_ = 0; i_ < Strings.Count; i_++)
    {
      // sz is reused here to hold the current item; it no longer refers to the released prefix.
      sz = Strings[i_];
      Global.SBMove(sz, 0, r, ri, sz?.Length ?? 0);
      ri += sz?.Length ?? 0;
    }
    return r;
  }

  /// <summary>
  /// Same layout as WritePrimitiveListSeq, but for a plain array. A null or empty array yields just
  /// the tag and a zero length, for example 30 00.
  /// </summary>
  public static byte[] WritePrimitiveArraySeq(byte Tag, byte[][] Strings)
  {
    int i = 0;
    for (int i_ = 0; i_ < (Strings?.Length ?? 0); i_++)
    {
      i = i + (Strings[i_]?.Length ?? 0);
    }
    byte[] sz = default, r = default;
    int ri;
    try
    {
      sz = WriteSize((uint)i);
      Global.SetLength(ref r, 1 + (sz?.Length ?? 0) + i);
      r[0] = Tag;
      Global.SBMove(sz, 0, r, 1, sz?.Length ?? 0);
      ri = 1 + (sz?.Length ?? 0);
    }
    finally
    {
      Global.ReleaseArray(ref sz);
    }
    for (int i_ = 0; i_ < (Strings?.Length ?? 0); i_++)
    {
      sz = Strings[i_];
      Global.SBMove(sz, 0, r, ri, sz?.Length ?? 0);
      ri += sz?.Length ?? 0;
    }
    return r;
  }

  /// <summary>
  /// Tag 49 is 0x31, constructed SET; the items are concatenated in the order given.
  /// </summary>
  public static byte[] WriteSet(TElByteArrayList Strings)
  {
    return WritePrimitiveListSeq(49, Strings);
  }

  public static byte[] WriteSet(byte[][] Strings)
  {
    return WritePrimitiveArraySeq(49, Strings);
  }

  /// <summary>
  /// Tag 160 is 0xA0, context-specific constructed [0].
  /// </summary>
  public static byte[] WriteA0(TElByteArrayList Strings)
  {
    return WritePrimitiveListSeq(160, Strings);
  }

  public static byte[] WriteA0(byte[][] Strings)
  {
    return WritePrimitiveArraySeq(160, Strings);
  }

  /// <summary>
  /// Wraps one complete encoding in an explicit [0] header; for example, 05 00 becomes A0 02 05 00.
  /// </summary>
  public static byte[] WriteExplicit(byte[] Data)
  {
    return WritePrimitive(160, Data);
  }

  /// <summary>
  /// Treats Data as an unsigned big-endian magnitude. Leading zero bytes are dropped, and an empty
  /// or all-zero input becomes the single byte 00. A 00 is put back in front when the first kept
  /// byte has its high bit set, so the value still reads as positive. Examples: 00 00 80 01 gives
  /// content 00 80 01, and 00 7F gives 7F.
  /// </summary>
  public static byte[] WriteInteger(byte[] Data, byte TagID = 2)
  {
    byte[] Ptr = default;
    int i = 0;
    while (!(i >= (Data?.Length ?? 0)) && Data[i] == 0)
    {
      ++i;
    }
    if (i >= (Data?.Length ?? 0))
    {
      Global.SetLength(ref Ptr, 1);
      Ptr[0] = 0;
    }
    else if (Data[i] >= 128)
    {
      Global.SetLength(ref Ptr, (Data?.Length ?? 0) - i + 1);
      Ptr[0] = 0;
      Global.SBMove(Data, i, Ptr, 1, (Data?.Length ?? 0) - i);
    }
    else
    {
      Global.SetLength(ref Ptr, (Data?.Length ?? 0) - i);
      Global.SBMove(Data, i, Ptr, 0, (Data?.Length ?? 0) - i);
    }
    // WritePrimitive copies Ptr into a new array, so Ptr can be released afterwards.
    byte[] Result = WritePrimitive(TagID, Ptr);
    Global.ReleaseArray(ref Ptr);
    return Result;
  }

  /// <summary>
  /// Zero is handled separately because the loop below would write no bytes for it; it becomes 02
  /// 01 00.
  /// </summary>
  public static byte[] WriteInteger(int Number, byte TagID = 2)
  {
    byte[] Data = default;
    if (Number == 0)
    {
      Data = WriteInteger(Global.GetBytes8((byte)0), TagID);
    }
    else
    {
      // Bytes are filled from the end of a four-byte buffer, and the unsigned shift makes the loop
      // stop after at most four steps. Example: 300 writes 01 2C into the last two slots and i
      // ends at 1. The clone then takes those two bytes, and the result is 02 02 01 2C.
      Global.SetLength(ref Data, 4);
      Global.FillChar(Data, Data?.Length ?? 0, (byte)0, 0);
      int i = (Data?.Length ?? 0) - 1;
      while (Number != 0)
      {
        Data[i] = (byte)(Number & 0xFF);
        Number = (int)((uint)Number >> 8);
        --i;
      }
      byte[] Str = Global.CloneArray(Data, i + 1, (Data?.Length ?? 0) - i - 1);
      Data = WriteInteger(Str, TagID);
      Global.ReleaseArray(ref Str);
    }
    return Data;
  }

  public static byte[] WriteOID(byte[] Data)
  {
    return WritePrimitive(6, Data);
  }

  public static byte[] WritePrintableString(string Data)
  {
    return WriteStringPrimitive((byte)asn1PrintableStr, Data);
  }

  public static byte[] WritePrintableString(byte[] Data)
  {
    return WritePrimitive(asn1PrintableStr, Data);
  }

  /// <summary>
  /// The string is converted to UTF-8 first, so the length prefix counts bytes rather than
  /// characters; é, for instance, takes two bytes.
  /// </summary>
  public static byte[] WriteUTF8String(string Data)
  {
    byte[] Str;
    Str = SBStrUtils.__Global.StrToUTF8(Data);
    byte[] result = WriteStringPrimitive((byte)asn1UTF8String, Str);
    Global.ReleaseArray(ref Str);
    return result;
  }

  public static byte[] WriteUTF8String(byte[] Data)
  {
    return WritePrimitive(asn1UTF8String, Data);
  }

  public static byte[] WriteIA5String(string Data)
  {
    return WriteStringPrimitive((byte)asn1IA5String, Data);
  }

  public static byte[] WriteIA5String(byte[] Data)
  {
    return WriteStringPrimitive((byte)asn1IA5String, Data);
  }

  public static byte[] WriteUTCTime(string Data)
  {
    return WriteStringPrimitive((byte)asn1UTCTime, Data);
  }

  /// <summary>
  /// Builds YYYYMMDDHHMMSSZ in ASCII from T's fields exactly as they stand; no time-zone conversion
  /// happens before the Z. For four-digit years that is fifteen content bytes, tagged 24 (0x18).
  /// </summary>
  public static byte[] WriteGeneralizedTime(DateTime T)
  {
    StringBuilder Str;
    byte[] Data = default;
    try
    {
      Str = new StringBuilder();
      // Years below 1000 are zero-padded to four digits (999 becomes 0999); larger years are
      // written with all their digits.
      if (T.Year < SB_MAX_ASN1_DEPTH)
      {
        Str.Append($"{T.Year:D4}");
      }
      else
      {
        Str.Append(T.Year.ToString());
      }

      Str.Append(FormatTwoDigits((ushort)T.Month));
      Str.Append(FormatTwoDigits((ushort)T.Day));
      Str.Append(FormatTwoDigits((ushort)T.Hour));
      Str.Append(FormatTwoDigits((ushort)T.Minute));
      Str.Append(FormatTwoDigits((ushort)T.Second));
      Str.Append('Z');

      Data = System.Text.Encoding.ASCII.GetBytes(Str.ToString());
      // Returning inside try still runs the finally block, which releases Data only after
      // WritePrimitive has copied it.
      return WritePrimitive(asn1GeneralizedTime, Data);
    }
    finally
    {
      Global.ReleaseArray(ref Data);
      Str = null;
    }
  }

  /// <summary>
  /// DER length prefix. Below 128 it is one byte (100 gives 64). Up to 255 it is 0x81 plus one byte
  /// (200 gives 81 C8). Up to 65535 it is 0x82 plus two big-endian bytes (300 gives 82 01 2C);
  /// larger sizes take 0x83 or 0x84 plus three or four bytes.
  /// </summary>
  public static byte[] WriteSize(uint Size)
  {
    byte[] WriteSize = default;
    if (Size < 128)
    {
      Global.SetLength(ref WriteSize, 1);
      WriteSize[0] = (byte)Size;
    }
    else if (Size >= 128 && Size < 256)
    {
      Global.SetLength(ref WriteSize, 2);
      WriteSize[0] = 0x81;
      WriteSize[1] = (byte)Size;
    }
    else if (Size < 0x10000)
    {
      Global.SetLength(ref WriteSize, 3);
      WriteSize[0] = 0x82;
      WriteSize[1] = (byte)(Size >> 8);
      WriteSize[2] = (byte)(Size & 0xFF);
    }
    else
    {
      // Handles sizes of 0x10000 and above. n is the number of bytes after the 0x8n marker, and
      // the loop fills positions n down to 1 starting from the low byte. Example: 0x123456 gives
      // 83 12 34 56.
      int n = Size < 0x1000000 ? 3 : 4;
      Global.SetLength(ref WriteSize, n + 1);
      WriteSize[0] = (byte)(0x80 + n);
      for (int k = n; k > 0; k--)
      {
        WriteSize[k] = (byte)(Size & 0xFF);
        Size = Size >> 8;
      }
    }
    return WriteSize;
  }

  /// <summary>
  /// A bit string's content starts with an unused-bits count, fixed here at 0, so the length is
  /// Data's length plus one. Example: two data bytes give 03 03 00 followed by those bytes.
  /// </summary>
  public static byte[] WriteBitString(byte[] Data)
  {
    byte[] sz = WriteSize((uint)((Data?.Length ?? 0) + 1));
    byte[] r = default;
    Global.SetLength(ref r, 1 + (sz?.Length ?? 0) + 1 + (Data?.Length ?? 0));
    r[0] = 3;
    Global.SBMove(sz, 0, r, 1, sz?.Length ?? 0);
    Global.SBMove(Data, 0, r, 1 + (sz?.Length ?? 0) + 1, Data?.Length ?? 0);
    r[1 + (sz?.Length ?? 0)] = 0;
    Global.ReleaseArray(ref sz);
    return r;
  }

  /// <summary>
  /// The length is the character count of Data, and that many bytes of BytesOfString's result are
  /// copied after the 04 header.
  /// </summary>
  public static byte[] WriteOctetString(string Data)
  {
    byte[] Str = Global.EmptyArray();
    byte[] sz = WriteSize((uint)(Data?.Length ?? 0));
    byte[] r = default;
    Global.SetLength(ref r, 1 + (sz?.Length ?? 0) + (Data?.Length ?? 0));
    r[0] = 4;
    Global.SBMove(sz, 0, r, 1, sz?.Length ?? 0);
    Str = Global.BytesOfString(Data);
    Global.SBMove(Str, 0, r, 1 + (sz?.Length ?? 0), Data?.Length ?? 0);
    Global.ReleaseArray(ref sz);
    Global.ReleaseArray(ref Str);
    return r;
  }

  public static byte[] WriteOctetString(byte[] Data)
  {
    byte[] sz = WriteSize((uint)(Data?.Length ?? 0));
    byte[] r = default;
    Global.SetLength(ref r, 1 + (sz?.Length ?? 0) + (Data?.Length ?? 0));
    r[0] = 4;
    Global.SBMove(sz, 0, r, 1, sz?.Length ?? 0);
    Global.SBMove(Data, 0, r, 1 + (sz?.Length ?? 0), Data?.Length ?? 0);
    Global.ReleaseArray(ref sz);
    return r;
  }

  /// <summary>
  /// Same layout as the string form of WriteOctetString, but with tag 26.
  /// </summary>
  public static byte[] WriteVisibleString(string Data)
  {
    byte[] sz = default, r = default, str = default;
    try
    {
      sz = WriteSize((uint)(Data?.Length ?? 0));
      Global.SetLength(ref r, 1 + (sz?.Length ?? 0) + (Data?.Length ?? 0));
      r[0] = asn1VisibleStr;
      Global.SBMove(sz, 0, r, 1, sz?.Length ?? 0);
      str = Global.BytesOfString(Data);
      Global.SBMove(str, 0, r, 1 + (sz?.Length ?? 0), Data?.Length ?? 0);
    }
    finally
    {
      Global.ReleaseArray(ref sz);
      Global.ReleaseArray(ref str);
    }
    return r;
  }

  /// <summary>
  /// Fixed three-byte encodings: 01 01 FF for true and 01 01 00 for false.
  /// </summary>
  public static byte[] WriteBoolean(bool Data)
  {
    byte[] Str = default;
    Global.SetLength(ref Str, 3);
    Str[0] = 1;
    Str[1] = 1;
    if (Data)
    {
      Str[2] = 0xFF;
    }
    else
    {
      Str[2] = 0;
    }
    return Str;
  }

  /// <summary>
  /// Always returns the two bytes 05 00.
  /// </summary>
  public static byte[] WriteNULL()
  {
    byte[] Str = default;
    Global.SetLength(ref Str, 2);
    Str[0] = 5;
    Str[1] = 0;
    return Str;
  }

  /// <summary>
  /// Core writer: the tag byte, the WriteSize prefix, then a copy of Data. A null Data gives the
  /// tag followed by 00. Example: tag 4 with three bytes gives 04 03 and then the bytes.
  /// </summary>
  public static byte[] WritePrimitive(byte Tag, byte[] Data)
  {
    byte[] sz = WriteSize((uint)(Data?.Length ?? 0));
    byte[] r = default;
    Global.SetLength(ref r, 1 + (sz?.Length ?? 0) + (Data?.Length ?? 0));
    r[0] = Tag;
    Global.SBMove(sz, 0, r, 1, sz?.Length ?? 0);
    Global.SBMove(Data, 0, r, 1 + (sz?.Length ?? 0), Data?.Length ?? 0);
    Global.ReleaseArray(ref sz);
    return r;
  }

  /// <summary>
  /// Converts the string through BytesOfString and releases that temporary once it has been copied
  /// into the result.
  /// </summary>
  public static byte[] WriteStringPrimitive(byte Tag, string Data)
  {
    byte[] Ptr;
    Ptr = Global.BytesOfString(Data);
    byte[] result = WritePrimitive(Tag, Ptr);
    Global.ReleaseArray(ref Ptr);
    return result;
  }

  public static byte[] WriteStringPrimitive(byte Tag, byte[] Data)
  {
    return WritePrimitive(Tag, Data);
  }

  /// <summary>
  /// Double-checked lazy creation. The unlocked test skips the lock once the factory exists. The
  /// second test inside the lock stops two threads that both saw null from each creating and
  /// registering a factory.
  /// </summary>
  public static TElASN1ParserFactory ASN1ParserFactory()
  {
    if (G_ASN1ParserFactory == null)
    {
      Global.AcquireGlobalLock();
      try
      {
        if (G_ASN1ParserFactory == null)
        {
          G_ASN1ParserFactory = new TElASN1ParserFactory();
          Global.RegisterGlobalObject(G_ASN1ParserFactory);
        }
      }
      finally
      {
        Global.ReleaseGlobalLock();
      }
    }
    return G_ASN1ParserFactory;
  }

  /// <summary>
  /// Two types match only when tag class, tag size and the compared tag bytes all agree; the first
  /// mismatch returns false.
  /// </summary>
  internal static bool CompareTypes(short TagType1, byte[] Tag1, int TagSize1,  short TagType2, byte[] Tag2, int TagSize2)
  {
    bool Result = false;
    if (TagType1 != TagType2 || TagSize1 != TagSize2)
      return Result;
    for (int i = 1; i <= TagSize1; i++)
    {
      if (Tag1[i] != Tag2[i])
        return Result;
    }
    Result = true;
    return Result;
  }

  /// <summary>
  /// TagSize is the number of bytes Tag's value needs, so the result is true only for a universal
  /// tag (type 0) that fits in one byte and equals Uni. Example: 0x30 against 0x30 with type 0 is
  /// true, while 0x130 has size 2 and gives false.
  /// </summary>
  internal static bool IsUniType(short TagType, uint Tag, byte Uni)
  {
    int TagSize;
    if (Tag <= 0xFF)
      TagSize = 1;
    else if (Tag <= 0xFFFF)
      TagSize = 2;
    else if (Tag <= 0xFFFFFF)
      TagSize = 3;
    else
      TagSize = 4;
    return TagType == 0 && TagSize == 1 && Tag == Uni;
  }

  /// <summary>
  /// Counts significant bits by shifting right until the value reaches zero. 5 (binary 101) gives
  /// 3; 0 and negative inputs give 0 because the loop requires Bits &gt; 0.
  /// </summary>
  internal static int noOfBits(int Bits)
  {
    int Result = 0;
    while (Bits > 0)
    {
      Bits = (int)((uint)Bits >> 1);
      Result++;
    }
    return Result;
  }

  /// <summary>
  /// Calls asn1WriteFunc once per count from Size down to 1, passing Size - 1 as the last argument
  /// each time. A Size of 0 or less makes no calls.
  /// </summary>
  internal static void WriteRevertBytes(byte[] Stream, byte[] Data, int Size)
  {
    while (Size > 0)
    {
      asn1WriteFunc(Stream, Data, 1, Size - 1);

      Size--;
    }
  }

}





/// <summary>
/// Empty subclass that makes every __Global member reachable under the name Unit.
/// </summary>
[ComVisible(true)]
 
public class Unit: __Global
{

}







} // namespace SBASN1
