/*
 * Defines COM-visible enums for a file system adapter: seek origin, share mode and file type. Each
 * is numbered from 0 in declaration order, so its first member is its default.
 */
using System.Runtime.InteropServices;

using SBUtils;

using SBUtils = SBUtils;


namespace SBCustomFSAdapter
{
  [ComVisible(true)]
  public enum TSBFileSeekOrigin
  {
    sfsoBegin,
    sfsoCurrent,
    sfsoEnd
  }

  [ComVisible(true)]
  public enum TSBFileShareMode
  {
    ssmExclusive,
    ssmDenyRead,
    ssmDenyWrite,
    ssmNone
  }

  [ComVisible(true)]
  public enum TSBFileType
  {
    sftUnknown,
    sftFile,
    sftDirectory,
    sftSymLink
  }

}
