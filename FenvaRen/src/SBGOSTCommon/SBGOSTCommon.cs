/*
 * Declares COM-visible callback types that process one block of bytes starting at a given index.
 */
using System.Runtime.InteropServices;

namespace SBGOSTCommon
{
  [ComVisible(true)]
  public delegate void TElBlockConvert_proc(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx, bool Flag);
  
  [ComVisible(true)]
  public delegate void TElBlockProcess_proc(byte[] InBuf, int StartIdx);
}
