/*
 * Holds Base32 coding state: a byte buffer with its used size and an alphabet flag.
 */
using System.Runtime.InteropServices;

namespace SBEncoding
{
  [ComVisible(true)]
  public struct TSBBase32Context
  {
    /// <summary>
    /// Tail is an array, so copies of this struct share one buffer. In a default instance Tail is
    /// null.
    /// </summary>
    public byte[] Tail;
    public int TailSize;
    public bool UseExtAlphabet;
  }
}
