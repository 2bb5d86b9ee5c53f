using System;
using System.Runtime.InteropServices;

namespace SBZlib 
{
// ************************* Pure structures and enums **************************

  /// <summary>
  /// Callback type.
  /// </summary>
  [ComVisible(true)]
  public delegate bool TSBZLibOutputFunc (
              byte[] Buffer, 
              int Size, 
              object Param);

  [ComVisible(true)]
  public struct TZlibContext
  {
    /// <summary>
    /// The context wraps exactly one stream record.
    /// </summary>
    public SBZCommonUnit.TZStreamRec strm;
  }
} // namespace SBZlib
