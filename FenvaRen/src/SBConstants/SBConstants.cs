/*
 * Wraps a byte array in a value type that converts implicitly to and from strings, single bytes,
 * chars and byte arrays, and joins any of these with +. Characters become bytes one per char: the
 * string constructor uses ASCII encoding, while the implicit string conversion and the char paths
 * cast each char to byte. The byte[] constructor and conversions pass arrays through CloneArray,
 * and + always allocates a new Data array.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace SBConstants
{
  [ComVisible(true)]
  public class Unit : __Global
  {
  }

  /// <summary>
  /// Default instances have a null Data; only the + operator between two TByteArrayConst values and
  /// the byte[] conversion check for that.
  /// </summary>
  [ComVisible(true)]
  public struct TByteArrayConst
  {
    public byte[] Data;

    private byte get_Byte(int index)
    {
      return Data[index];
    }
    private void set_Byte(int index, byte value)
    {
      Data[index] = value;
    }

    private byte get_AnsiChar(int index)
    {
      return Data[index];
    }
    private void set_AnsiChar(int index, byte value)
    {
      Data[index] = value;
    }

    private char get_Char(int index)
    {
      return (char)Data[index];
    }
    private void set_Char(int index, char value)
    {
      Data[index] = (byte)value;
    }

    /// <summary>
    /// Encoding.ASCII turns each char above 127 into '?', unlike the implicit string conversion,
    /// which casts each char to byte.
    /// </summary>
    public TByteArrayConst(string AData)
    {
      Data = Encoding.ASCII.GetBytes(AData);
    }

    public TByteArrayConst(byte[] AData)
    {
      Data = SBUtils.__Global.CloneArray(AData);
    }

    public TByteArrayConst(int ALength)
    {
      Data = new byte[ALength];
    }

    public int Length() { return Data.Length; }

    public static implicit operator TByteArrayConst(string Value)
    {
      TByteArrayConst Result;
      if (Value != null)
      {
        // Fills the array from the last index down to 0. For "ab" the counter starts at 1 and
        // LCount becomes -1, so indexes 1 and 0 are written and the loop stops at -1. For "" the
        // counter is -1, the guard fails and a zero-length array is returned.
        int LResultLength = (int)(Value.Length);
        Result.Data = new byte[LResultLength];
        int LCount = 0;
        LResultLength--;
        if (LResultLength >= LCount)
        {
          LCount--;
          do
          {
            Result.Data[LResultLength] = (byte)Value[LResultLength];
            LResultLength--;
          }
          while (LResultLength != LCount);
        }
      }
      else Result.Data = SBUtils.__Global.EmptyArray();
      return Result;
    }

    public static implicit operator TByteArrayConst(byte Value)
    {
      TByteArrayConst Result;
      Result.Data = new byte[1];
      Result.Data[0] = Value;
      return Result;
    }

    public static implicit operator TByteArrayConst(char Value)
    {
      TByteArrayConst Result;
      Result.Data = new byte[1];
      Result.Data[0] = (byte)Value;
      return Result;
    }

    public static implicit operator byte[] (TByteArrayConst Value)
    {
      byte[] Result;
      if (Value.Data != null) Result = SBUtils.__Global.CloneArray(Value.Data);
      else Result = SBUtils.__Global.EmptyArray();
      return Result;
    }

    /// <summary>
    /// Each byte is turned into a char by ByteArrayToCharArray, so the result has one char per
    /// byte.
    /// </summary>
    public static implicit operator string(TByteArrayConst Value)
    {
      char[] LResult = SBUtils.__Global.ByteArrayToCharArray(Value.Data);
      return new string(LResult);
    }

    public static implicit operator TByteArrayConst(byte[] Value)
    {
      TByteArrayConst Result;
      Result.Data = SBUtils.__Global.CloneArray(Value);
      return Result;
    }

    public static TByteArrayConst operator +(TByteArrayConst Left, TByteArrayConst Right)
    {
      TByteArrayConst Result;
      Result.Data = SBUtils.__Global.EmptyArray();

      // A null Data counts as length zero, so default instances concatenate like empty ones.
      int LLeftLength = Left.Data is null ? 0 : Left.Data.Length;
      int LRightLength = Right.Data is null ? 0 : Right.Data.Length;
      if (LRightLength > 0 || LLeftLength > 0)
      {
        // For lengths 3 and 2 the result has 5 bytes, with Right copied in starting at offset 3.
        SBUtils.__Global.SetLength(ref Result.Data, LLeftLength + LRightLength);
        if (LLeftLength > 0)
          Buffer.BlockCopy(Left.Data, 0, Result.Data, 0, LLeftLength);
        if (LRightLength > 0)
          Buffer.BlockCopy(Right.Data, 0, Result.Data, LLeftLength, LRightLength);
      }
      return Result;
    }

    public static TByteArrayConst operator +(TByteArrayConst Left, string Right)
    {
      return Left + ((TByteArrayConst)Right);
    }

    public static TByteArrayConst operator +(string Left, TByteArrayConst Right)
    {
      return ((TByteArrayConst)Left) + Right;
    }

    public static TByteArrayConst operator +(TByteArrayConst Left, char Right)
    {
      // Length() reads Data.Length directly, so Left must have a non-null Data here.
      int LLength = Left.Length();
      TByteArrayConst Result;
      Result.Data = new byte[LLength + 1];
      Buffer.BlockCopy(Left.Data, 0, Result.Data, 0, LLength);
      Result.Data[LLength] = (byte)Right;
      return Result;
    }

    public static TByteArrayConst operator +(TByteArrayConst Left, byte[] Right)
    {
      return Left + ((TByteArrayConst)Right);
    }

    public static TByteArrayConst operator +(byte[] Left, TByteArrayConst Right)
    {
      return ((TByteArrayConst)Left) + Right;
    }

    /// <summary>
    /// Reads widen a byte to a char; writes cast the char to byte.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Chars")]
    public char this[int index]
    {
      get { return get_Char(index); }
      set { set_Char(index, value); }
    }

    /// <summary>
    /// Exposes the raw bytes under accessor-style names, next to the Chars indexer.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public byte get_Bytes(int index)
    {
      return get_Byte(index);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void set_Bytes(int index, byte value)
    {
      set_Byte(index, value);
    }
  }
}
