/*
 * Shared constants for the XML charset code: a 64 KB buffer size, 4096- and 8192-byte block sizes,
 * and error message texts.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace SBXMLCharsets 
{
[ComVisible(true)]
public static class __Global
{
  /// <summary>
  /// Buffer size in bytes
  /// </summary>
  public const int BUFFER_SIZE = 64*1024; 
  /// <summary>
  /// {0} takes the position argument when formatted.
  /// </summary>
  internal const string SFXMLInvalidCharacterAtPosition = "Invalid character at position: {0}";
  internal const string SXMLUnexpectedEOF = "TElXMLCodec: unexpected end of file or invalid stream position";

  internal const int BLOCK_SIZE = 0x1000 /* 4096 */;
	internal const int BLOCK_SIZE2 = 0x2000 /* 8192 */;
}
}
