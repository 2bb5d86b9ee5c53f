/*
 * Declares COM-visible callbacks for deleting, reading and writing a named tag on a file path.
 * Each reports its outcome through a ref ResultCode that the handler sets.
 */
using System.Runtime.InteropServices;
using System.IO;


using SBUtils;

using SBUtils = SBUtils;


namespace SBDiskFSAdapter
{
  [ComVisible(true)]
  public delegate void TElVFSDeleteFileTagEvent(object Sender, string Path, string TagName, ref int ResultCode);

  /// <summary>
  /// TagValue is passed by ref, so the read result comes back through the argument rather than a
  /// return value.
  /// </summary>
  [ComVisible(true)]
  public delegate void TElVFSReadFileTagEvent(object Sender, string Path, string TagName, ref string TagValue, 
    ref int ResultCode);

  [ComVisible(true)]
  public delegate void TElVFSWriteFileTagEvent(object Sender, string Path, string TagName, string TagValue, 
    ref int ResultCode);
}
