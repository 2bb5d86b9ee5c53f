/*
 * Provides Win32 helpers for a disk file system adapter: a CreateFile import and a test for
 * UNC-style paths, which Unit inherits.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SBConstants;
using SBDiskFSAdapter;
using SBStrUtils;
using SBUtils;
using Unit = SBDiskFSAdapter;

namespace SBDiskFSAdapter
{
	[ComVisible(true)]
  public class __Global  
  {    
    /// <summary>
    /// SetLastError lets callers read the failure code through Marshal.GetLastWin32Error, and
    /// CharSet.Auto binds the Unicode entry point on current Windows.
    /// </summary>
    [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
    internal static extern IntPtr CreateFile(
      string FileName,
      uint DesiredAccess,
      uint ShareMode,
      IntPtr SecurityAttributes,
      uint CreationDisposition,
      uint FlagsAndAttributes,
      IntPtr TemplateFile);

    /// <summary>
    /// For example, "\\server\share" gives true, "\\.\C:" gives false, and "\\" alone gives false
    /// because its length is not above two.
    /// </summary>
    internal static bool IsUncPath(string Path)
    {  
      if (!(SBStrUtils.__Global.StringStartsWith(Path, "\\\\") || SBStrUtils.__Global.StringStartsWith(Path, "//")))
        return false;
        
      // \\.C: \\?C: and paths with a third slash are not treated as UNC paths
      return (((Path != null) ? Path.Length : 0) > 2) && (Path[2] != '.') && (Path[2] != '/') && (Path[2] != '?') && (Path[2] != '\\');
    }
  }

  [ComVisible(true)]
  public class Unit : __Global
  {
  }
}
