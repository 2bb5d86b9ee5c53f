/*
 * Keeps a running 16-bit sum across calls, with FCurrent holding the total and FBuffer a pending
 * value. Finish folds the two together and adds the data length to give the final result, while
 * Clear resets the state and Clone copies it.
 */
using System;
using System.Runtime.InteropServices;

using System.Security.Cryptography;

namespace SBAuthenticode
{
  [ComVisible(true)]
  public partial class TElAuthenticodeChecksum
  {
    private ushort FBuffer;
    private bool FBufferUsed;
    private uint FCurrent;

    public TElAuthenticodeChecksum()
    {
      Clear();
    } /* TElAuthenticodeChecksum.Create */

    public void Clear()
    {
      FBuffer = 0;
      FBufferUsed = false;
      FCurrent = 0;
     } /* TElAuthenticodeChecksum.Clear */

    public TElAuthenticodeChecksum Clone()
    {
       TElAuthenticodeChecksum Result = new TElAuthenticodeChecksum();
      Result.FBuffer = FBuffer;
      Result.FBufferUsed = FBufferUsed;
      Result.FCurrent = FCurrent;
      return Result;
    } /* TElAuthenticodeChecksum.Clone */

    public uint Finish(uint DataSize)
    {
      uint Result;

      Result = FCurrent;
        if (FBuffer != 0)
        {
          Result += FBuffer;
          // Folds any carry above bit 15 back into the low half: 0xFFFF plus 0x0002 gives 0x10001,
          // which folds to 0x1 + 0x0001 = 0x0002.
          if ((Result & unchecked((uint) 0xFFFF0000)) > 0)
            Result = ((Result & unchecked((uint)4294901760)) >> 16) + (Result & unchecked((uint)0xFFFF));
        }
      Result += DataSize;
      return Result;
    } /* TElAuthenticodeChecksum.Finish */

    public void Update(byte[] Buffer)
    {
       // A null array is passed on with zero length.
       this.Update(Buffer, 0, Buffer != null ? Buffer.Length : 0);
    } /* TElAuthenticodeChecksum.Update */
  } /* TElAuthenticodeChecksum */
}
