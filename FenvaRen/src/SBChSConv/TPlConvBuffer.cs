/*
 * Buffers bytes for charset conversion in one growable array, with a cursor (fPosition) and a fill
 * count (fSize). Reading goes through GetByte. It serves buffered bytes first and pulls single
 * bytes from the stream once the cursor reaches the buffered data. Bytes already read can
 * therefore be handed back with ReturnByte or ReturnBytes, or read again after Restart.
 * CheckString builds on this to test for a byte sequence and rewinds if it does not match. Put,
 * PutByte and PutWordLE write at the cursor, and Flush sends the bytes before the cursor to a
 * stream and empties the buffer.
 */
using SBUtils;
using SBChSConvBase;
using System.IO;

namespace SBChSConv {
[System.Runtime.InteropServices.ComVisible(true)]
public partial class TPlConvBuffer : SBChSConvBase.IPlConvBuffer
{
  /// <summary>
  /// Backing store, grown in steps of 8 bytes, so its length can exceed fSize.
  /// </summary>
  private byte[] fData;
  /// <summary>
  /// Cursor: bytes before it are consumed or written, and bytes from it up to fSize are buffered
  /// but not yet read.
  /// </summary>
  private int fPosition;
  private int fSize;
  
  /// <summary>
  /// With LeaveUnprocessedData, unread bytes slide to the front. For example, fSize 10 and
  /// fPosition 4 move 6 bytes to index 0, leaving fSize 6 and fPosition 0. Otherwise everything is
  /// discarded.
  /// </summary>
  protected void Clear(bool LeaveUnprocessedData = false)
  {
    if ((fSize != fPosition) && LeaveUnprocessedData)
    {
      SBUtils.__Global.SBMove(fData, fPosition, fData, 0, fSize - fPosition);
      fSize -= fPosition;
      fPosition = 0;
    }
    else
    {
      fSize = 0;
      fPosition = 0;
    }
  }
  
  void SBChSConvBase.IPlConvBuffer.Clear(bool LeaveUnprocessedData)
  {
    Clear(LeaveUnprocessedData);
  }
  
  protected void Restart()
  {
    fPosition = 0;
  }
  
  void SBChSConvBase.IPlConvBuffer.Restart()
  {
    Restart();
  }
  
  protected void SetDataLen(int Value)
  {
    SBUtils.__Global.SetLength(ref fData, Value);
  }
  
  /// <summary>
  /// Reads from the stream until StrLen bytes past the starting cursor are buffered, then compares
  /// each byte with Str[i] + Shift. For example, Str {0x41} with Shift 1 matches the byte 0x42. On
  /// a match the cursor moves past the sequence; on a mismatch, end of stream, or a null or empty
  /// Str it returns false and restores the cursor.
  /// </summary>
  public bool CheckString(System.IO.Stream Stream, byte[] Str, int Shift = 0)
  {
    int PosBackup = fPosition;
    int StrLen, i0;
    i0 = 0;
    StrLen = (Str != null) ? (Str.Length - i0) : 0;
    bool Result = StrLen > 0;
    // The loop fills until fSize reaches StrLen, counted from PosBackup.
    while (Result && (fSize < PosBackup + StrLen))
      GetByte(Stream, ref Result);
    if (Result)
      for (int i = 0; Result && (i <= StrLen - 1); i++)
        Result = fData[i + PosBackup] == Str[i + i0] + Shift;
    if (Result)
      fPosition = PosBackup + StrLen;
    else
      fPosition = PosBackup;
    return Result;
  }
  
  public byte GetByte(System.IO.Stream Stream, ref bool Exists)
  {
    byte Result;
    // Unread buffered bytes are served before the stream is touched, so bytes given back with
    // ReturnByte come out again here.
    if ((fSize > 0) && (fPosition < fSize))
    {
      Exists = true;
      if (((fData != null) ? fData.Length : 0) < fSize)
        Exists = true;
      Result = fData[fPosition];
      fPosition++;
    }
    else
    {
      // The buffer is exhausted, so one byte is read from the stream, stored at the cursor and
      // counted in fSize. Capacity rounds up to a multiple of 8, e.g. fSize 9 gives 16.
      int B = Stream.ReadByte();
      if (B >= 0)
      {
        Exists = true;
        Result = (byte)B;
        fSize++;
        if (((fData != null) ? fData.Length : 0) < fSize)
          SetDataLen((fSize + 7) & (~ 7));
        fData[fPosition] = Result;
        fPosition++;
      }
      else
      {
        // At end of stream the buffer is left unchanged and 0 is returned.
        Exists = false;
        Result = 0;
      }
    }
    return Result;
  }
  
  public void ReturnByte()
  {
    fPosition--;
  }
  
  public void ReturnByte(byte Value)
  {
    fPosition--;
    fData[fPosition] = Value;
  }
  
  /// <summary>
  /// Steps the cursor back, stopping at 0 if Count exceeds the bytes consumed.
  /// </summary>
  public void ReturnBytes(int Count)
  {
    fPosition -= Count;
    if (fPosition < 0)
      fPosition = 0;
  }
  
  public void Flush(System.IO.Stream Stream)
  {
    if (fSize == 0)
      return;
    // Only bytes before the cursor are written, and anything between the cursor and fSize is
    // dropped by the reset below.
    SBChSConvBase.TElNativeStreamHelper.WriteBuffer(Stream, fData, 0, fPosition);
    fPosition = 0;
    fSize = 0;
  }
  
  public void Put(byte[] Data, int Offset, int Count)
  {
    fSize += Count;
    if (((fData != null) ? fData.Length : 0) < fSize)
      SetDataLen((fSize + 7) & (~ 7));
    SBUtils.__Global.SBMove(Data, Offset, fData, fPosition, Count);
    fPosition += Count;
  }
  
  public void PutByte(byte Value)
  {
    fSize++;
    if (((fData != null) ? fData.Length : 0) < fSize)
      SetDataLen((fSize + 7) & (~ 7));
    fData[fPosition] = Value;
    fPosition++;
  }
  
  /// <summary>
  /// Writes low byte first: 0x1234 stores 0x34 then 0x12.
  /// </summary>
  public void PutWordLE(ushort Value)
  {
    fSize += 2;
    if (((fData != null) ? fData.Length : 0) < fSize)
      SetDataLen((fSize + 7) & (~ 7));
    fData[fPosition] = (byte)(Value & 0xff);
    fData[fPosition + 1] = (byte)((Value >> 8) & 0xff);
    fPosition += 2;
  }
  
  /// <summary>
  /// Undoes the last single-byte write and returns the byte that was removed.
  /// </summary>
  public byte RevokeByte()
  {
    fSize--;
    fPosition--;
    return fData[fPosition];
  }
  
  public TPlConvBuffer() : base()
  {
  }
}

} // SBChSConv namespace
