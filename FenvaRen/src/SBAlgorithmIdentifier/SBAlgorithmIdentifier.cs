/*
 * Converts between the content bytes of ASN.1 simple tags and plain byte values, treating INTEGER
 * tags (tag id 2) specially. Reading drops one leading zero byte from INTEGER content, and writing
 * adds one when the value's top bit is set, so the DER two's-complement encoding stays
 * non-negative. Empty or null input gives an empty array in both directions.
 */
using System.Runtime.InteropServices;

using SBUtils;
using SBASN1Tree;
namespace SBAlgorithmIdentifier
{
[ComVisible(true)]
  public class __Global
  {
    internal const string SInvalidAlgorithmIdentifier = "Invalid algorithm identifier";
    internal const string SUnknownAlgorithmIdentifier = "Unknown algorithm identifier";
    internal const string SInvalidAlgorithmParameters = "Invalid algorithm identifier parameters";
    internal const string SUnsupportedAlgorithmParameters = "Unsupported algorithm parameters";
    internal const string SInvalidParameter = "Invalid parameter";

    internal static byte[] ReadASN1TagData(TElASN1SimpleTag Tag)
    {
      byte[] content = Tag.Content;
      int contentLength = content != null ? content.Length : 0;
      byte[] result = null;
      if (contentLength == 0)
      {
        result = SBUtils.__Global.EmptyArray();
        return result;
      }
      // Only one zero byte is removed: content {0x00, 0x80} reads as {0x80}, while {0x00, 0x00,
      // 0x01} reads as {0x00, 0x01}.
      if (Tag.TagId == 2 && Tag.Content[0] == 0)
      {
        byte[] source = Tag.Content;
        SBUtils.__Global.SetLength(ref result, (source != null ? source.Length : 0) - 1);
        int resultLength = result != null ? result.Length : 0;
        if (resultLength > 0)
        {
          SBUtils.__Global.SBMove(Tag.Content, 1, result, 0, result != null ? result.Length : 0);
        }
      }
      else
      {
        result = Tag.Content;
      }
      return result;
    }

    internal static void WriteASN1TagData(TElASN1SimpleTag Tag, byte[] Value)
    {
      byte[] buffer = null;
      int valueLength = Value != null ? Value.Length : 0;
      if (valueLength == 0)
      {
        Tag.Content = SBUtils.__Global.EmptyArray();
        return;
      }
      // Value {0x80} is stored as {0x00, 0x80}, while {0x7F} needs no prefix and is stored
      // unchanged below.
      if (Tag.TagId == 2 && Value[0] >= 128)
      {
        SBUtils.__Global.SetLength(ref buffer, valueLength + 1);
        buffer[0] = 0;
        SBUtils.__Global.SBMove(Value, 0, buffer, 1, valueLength);
        Tag.Content = buffer;
        SBUtils.__Global.ReleaseArray(ref buffer);
      }
      else
      {
        // Non-INTEGER tags keep their bytes exactly as given.
        Tag.Content = Value;
      }
    }
  }

[ComVisible(true)]
  public class Unit : __Global
  {
  }
}
