// Lost parts of SBBzlib (the bzip2 stream layer): the block CRC (BZ_UPDATE_CRC over the format's
// CRC-32 table, polynomial 0x04C11DB7 fed most significant bit first), the small-memory position
// steps BZ2_indexIntoF_4/5 used by unRLE_obuf_to_output_SMALL, and BZ2_bzDecompress, the driver that
// alternates between the bit-stream decoder (SBBzip2Common.__Global.BZ2_decompress) and the
// output stage (unRLE_obuf_to_output_FAST/SMALL), checking each block's CRC and the stream's
// combined CRC.
using SBBzip2Types;
using SBBzip2Utils;

namespace SBBzlib
{
public partial class __Global
{

/// <summary>
/// Entry i is the CRC register after shifting the byte i through it from the top.
/// </summary>
public static readonly uint[] BZ2_crc32Table = BZ2_makeCrc32Table();

private static uint[] BZ2_makeCrc32Table()
{
  uint[] Result = new uint[256];
  int i = 0;
  int k = 0;
  for (i = 0; i <= 255; i++) {
    uint c = (uint)i << 24;
    for (k = 0; k <= 7; k++) {
      if ((c & 0x80000000u) != 0) {
        c = (c << 1) ^ 0x04C11DB7u;
      }
      else {
        c = c << 1;
      }
    }
    Result[i] = c;
  }
  return Result;
}

/*---------------------------------------------------*/
/// <summary>
/// Feeds one byte into a running block CRC. The register starts at 0xFFFFFFFF and is inverted when
/// the block ends.
/// </summary>
internal static void BZ_UPDATE_CRC(ref uint crcVar, byte cha)
{
  crcVar = (crcVar << 8) ^ BZ2_crc32Table[(int)((crcVar >> 24) ^ cha)];
}

/*---------------------------------------------------*/
/// <summary>
/// Small-memory step: the byte at tPos is found by searching cftab, and the next position is read
/// back from ll16/ll4. True reports a position outside the block (corrupt data).
/// </summary>
private static bool BZ2_indexIntoF_4(ref byte ccc, DState s)
{
  bool Result = false;

  if (s.tPos >= 100000 * s.blockSize100k) {
    Result = true;

    return Result;
  }
  else {
    ccc = (byte)BZ2_indexIntoF((int)s.tPos, ref s.cftab);
    s.tPos = SBBzip2Common.__Global.getLL((int)s.tPos, s);
  }

  return Result;
}

/*---------------------------------------------------*/
private static bool BZ2_indexIntoF_5(ref int ccc, DState s)
{
  bool Result = false;

  if (s.tPos >= 100000 * s.blockSize100k) {
    Result = true;

    return Result;
  }
  else {
    ccc = BZ2_indexIntoF((int)s.tPos, ref s.cftab);
    s.tPos = SBBzip2Common.__Global.getLL((int)s.tPos, s);
  }

  return Result;
}

/*---------------------------------------------------*/
/// <summary>
/// Decodes as much as the input and output space allow. Returns 0 (BZ_OK) when more input or
/// output space is needed, 4 (BZ_STREAM_END) once the end-of-stream marker and a matching combined
/// CRC were read, and -4 (BZ_DATA_ERROR) on corrupt data or a CRC mismatch; after the end, further
/// calls give -1 (BZ_SEQUENCE_ERROR).
/// </summary>
public static int BZ2_bzDecompress(bz_stream strm)
{
  int Result = 0;
  bool corrupt = false;
  DState s = null;

  if (strm == null) {
    Result = -2;
    return Result;
  }

  s = strm.state_d;
  if (s == null) {
    Result = -2;
    return Result;
  }

  if (s.strm != strm) {
    Result = -2;
    return Result;
  }

  for (;;) {
    if (s.state == SBBzip2Types.__Global.BZ_X_IDLE) {
      Result = -1;
      return Result;
    }

    if (s.state == SBBzip2Types.__Global.BZ_X_OUTPUT) {
      if (s.smallDecompress) {
        corrupt = unRLE_obuf_to_output_SMALL(s);
      }
      else {
        corrupt = unRLE_obuf_to_output_FAST(s);
      }

      if (corrupt) {
        Result = -4;
        return Result;
      }

      // The block is finished when every position was used and no run is pending; then its CRC is
      // checked and folded into the combined CRC (rotated left by one first).
      if ((s.nblock_used == (s.save_nblock + 1)) && (s.state_out_len == 0)) {
        s.calculatedBlockCRC = ~s.calculatedBlockCRC;
        if (s.calculatedBlockCRC != s.storedBlockCRC) {
          Result = -4;
          return Result;
        }

        s.calculatedCombinedCRC = (s.calculatedCombinedCRC << 1) | (s.calculatedCombinedCRC >> 31);
        s.calculatedCombinedCRC = s.calculatedCombinedCRC ^ s.calculatedBlockCRC;
        s.state = SBBzip2Types.__Global.BZ_X_BLKHDR_1;
      }
      else {
        Result = 0;
        return Result;
      }
    }

    if (s.state >= SBBzip2Types.__Global.BZ_X_MAGIC_1) {
      int r = SBBzip2Common.__Global.BZ2_decompress(s);
      if (r == 4) {
        if (s.calculatedCombinedCRC != s.storedCombinedCRC) {
          Result = -4;
          return Result;
        }

        Result = r;
        return Result;
      }

      if (s.state != SBBzip2Types.__Global.BZ_X_OUTPUT) {
        Result = r;
        return Result;
      }
    }
  }
}

} ////////////////////// __Global class

} // end of SBBzlib namespace
