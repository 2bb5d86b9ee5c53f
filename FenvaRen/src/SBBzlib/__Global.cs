/*
 * Implements the bzip2 stream interface: compression setup, the run/flush/finish driver, teardown,
 * the decoder's final run-length decoding of a block into output bytes, and one-shot buffer
 * wrappers. BZ2_bzCompressInit creates an EState and links it both ways with the bz_stream.
 * BZ2_bzCompress then drives handle_compress, which alternates between two steps. One feeds input
 * bytes through the run-length stage into the block (copy_input_until_stop, ADD_CHAR_TO_BLOCK).
 * The other drains compressed bytes to the caller (copy_output_until_stop). Calls must go init,
 * compress calls, then end; every call checks the state's back-reference to its stream.
 * Decompression init and end manage a DState in the same way, and the two unRLE methods turn a
 * decoded block into output bytes.
 */
using SBBzip2BaseTypes;
using SBBzip2Common;
using SBBzip2Types;
using SBBzip2Utils;
using SBUtils;
using System.Runtime.InteropServices;


namespace SBBzlib
{
[ComVisible(true)]
public partial class __Global
{

public static void AssertH(bool Condition, int Err_Code)
{
  if (!(Condition)) {
    return;
  }
}

public static void AssertD(bool Condition, string Err_Text)
{
  if (!(Condition)) {
    return;
  }
}

/// <summary>
/// Index n holds the name for result code -n. The methods below return -2 for bad parameters, -3
/// for failed allocation, -7 for input that ends early, -8 for a full output buffer and -9 for a
/// failed configuration check; 0 maps to "OK". Indices 10 to 15 are placeholders.
/// </summary>
public static readonly string[] bzerrorstrings = new string[]{
  "OK",
  "SEQUENCE_ERROR",
  "PARAM_ERROR",
  "MEM_ERROR",
  "DATA_ERROR",
  "DATA_ERROR_MAGIC",
  "IO_ERROR",
  "UNEXPECTED_EOF",
  "OUTBUFF_FULL",
  "CONFIG_ERROR",
  "???",
  "???",
  "???",
  "???",
  "???",
  "???"};

/// <summary>
/// Finds the largest nb in 0..255 with cftab[nb] &lt;= indx by halving the range [nb, na) until its
/// ends are adjacent. It needs cftab to be non-decreasing and cftab[0] &lt;= indx. Example:
/// cftab[65] = 0 and cftab[66] = 3 with indx = 2 give 65.
/// </summary>
public static int BZ2_indexIntoF(int indx, ref int[] cftab)
{
  int ___result = 0;
  int nb = 0;
  int na = 256;
  do {
    // The sum is at most 512, so the cast cannot overflow and the shift halves it; mid stays
    // strictly between nb and na.
    int mid = (((int)((uint)(nb + na)))) >> 1;
    if (indx >= cftab[mid]) {
      nb = mid;
    }
    else {
      na = mid;
    }
  } while (!(na - nb == 1));
  ___result = nb;
  return ___result;
}

/*---------------------------------------------------*/
public static int BZ2_bzCompressInit(bz_stream strm, int blockSize100k, int verbosity, int workFactor)
{
  // Validates the arguments, allocates an EState with its work arrays and links it both ways with
  // strm. It then zeroes the split 64-bit byte counters and opens the first block. Returns 0, -2
  // for bad arguments, -3 for allocation failure, or -9 if bz_config_ok fails.
  int ___result = 0;
  EState s = null;
  int n = 0;
  int i = 0;

  if (!(bz_config_ok())) {
    ___result = -9;
    return ___result;
  }

  // Accepted ranges: blockSize100k 1..9, in units of 100000 bytes, and workFactor 0..250.
  if (((((strm == null) || (blockSize100k < 1)) || (blockSize100k > 9)) || (workFactor < 0)) || (workFactor > 250)) {
    ___result = -2;
    return ___result;
  }

  // Zero selects the default work factor of 30.
  if (workFactor == 0) {
    workFactor = 30;
  }

  s = new EState();
  if (s == null) {
    ___result = -3;
    return ___result;
  }

  s.strm = strm;
  s.arr1 = null;
  s.arr2 = null;
  s.ftab = null;
  s.zbits = null;
  // Example: blockSize100k = 9 gives n = 900000, so arr1 holds 900000 and arr2 holds 900034 32-bit
  // words.
  n = (100000 * blockSize100k);
  s.arr2 = new TSBUInt32Array((n + 34));
  s.arr1 = new TSBUInt32Array(n);
  s.ftab = new TSBUInt32Array(65537);
  // zbits and the block view set further down are both byte views over arr2, so the input block
  // and the compressed output share one buffer; mtfv and ptr likewise view arr1.
  s.zbits = new TSBByteonUInt32Array(s.arr2, "s.arr2");
  if ((((s.arr1 == null) || (s.arr2 == null)) || (s.ftab == null)) || (s.zbits == null)) {
    if (s.arr1 != null) {
      s.arr1.Free();
    }

    if (s.arr2 != null) {
      s.arr2.Free();
    }

    if (s.ftab != null) {
      s.ftab.Free();
    }

    if (s.zbits != null) {
      s.zbits.Free();
    }

    ___result = -3;
    return ___result;
  }

  // Seven slots, 0..6, per table kind; each gets 258 entries in the next loop.
  for (i = 0; i <= 6; i++) {
    s.len[i] = null;
    s.code[i] = null;
    s.rfreq[i] = null;
  }

  for (i = 0; i <= 6; i++) {
    s.len[i] = new TSBByteArray(258);
    s.code[i] = new TSBInt32Array(258);
    s.rfreq[i] = new TSBInt32Array(258);
    if (((s.len[i] == null) || (s.code[i] == null)) || (s.rfreq[i] == null)) {
      if (s.arr1 != null) {
        s.arr1.Free();
      }

      if (s.arr2 != null) {
        s.arr2.Free();
      }

      if (s.ftab != null) {
        s.ftab.Free();
      }

      ___result = -3;
      return ___result;
    }
  }

  // State 2 is the input-taking state and mode 2 the running mode that BZ2_bzCompress dispatches
  // on. blockNo starts at 0, and prepare_new_block below raises it to 1 for the first block.
  s.blockNo = 0;
  s.state = 2;
  s.mode = 2;
  s.combinedCRC = 0;
  s.blockSize100k = blockSize100k;
  // Filling stops 19 bytes short of capacity. nblock is checked only before each input byte, so
  // the run-length writes that follow the last check must still fit. Example: blockSize100k = 9
  // gives nblockMAX = 899981.
  s.nblockMAX = (100000 * blockSize100k) - 19;
  s.verbosity = verbosity;
  s.workFactor = workFactor;
  s.block = new TSBByteonUInt32Array(s.arr2, "s.arr2");
  s.mtfv = new TSBUInt16onUInt32Array(s.arr1, "s.arr1");
  s.ptr = new TSBUInt32ArrayPointer(s.arr1, "s.arr1");
  strm.state_e = s;
  strm.total_in_lo32 = 0;
  strm.total_in_hi32 = 0;
  strm.total_out_lo32 = 0;
  strm.total_out_hi32 = 0;
  // init_RL clears the pending run and prepare_new_block resets the counters of the empty block;
  // both happen before any input arrives.
  init_RL(s);
  prepare_new_block(s);
  return ___result;
}

/*---------------------------------------------------*/
internal static bool bz_config_ok()
{
  // Always true here, so the -9 branches in the init methods are not taken.
  bool ___result = false;
  ___result = true;
  return ___result;
}

/*---------------------------------------------------*/
internal static void prepare_new_block(EState s)
{
  int i = 0;
  s.nblock = 0;
  s.numZ = 0;
  s.state_out_pos = 0;
  // The block CRC starts from all ones, the usual CRC-32 preset; inUse records which byte values
  // occur in this block.
  s.blockCRC = (uint)(0xFFFFFFFF);
  for (i = 0; i <= 255; i++) {
    s.inUse[i] = false;
  }

  s.blockNo = s.blockNo + 1;
}

/*---------------------------------------------------*/
internal static void init_RL(EState s)
{
  // 256 lies outside the byte range 0..255 and marks "no pending run"; isempty_RL, flush_RL and
  // ADD_CHAR_TO_BLOCK test for it.
  s.state_in_ch = 256;
  s.state_in_len = 0;
}

/*---------------------------------------------------*/
internal static bool isempty_RL(EState s)
{
  bool ___result = false;
  // True when no run is pending: either the sentinel 256 is set or the length is zero.
  ___result = !(((s.state_in_ch < 256) && (s.state_in_len > 0)));
  return ___result;
}

/*---------------------------------------------------*/
internal static void add_pair_to_block(EState s)
{
  // Appends the pending run of state_in_len copies of state_in_ch. Runs of 1 to 3 are written
  // literally; longer runs become four copies plus a count byte holding the length minus 4.
  // Example: ten 'x' bytes give x x x x followed by the byte 6. ADD_CHAR_TO_BLOCK caps a run at
  // 255, so the count byte is at most 251.
  var ch = (byte)s.state_in_ch;
  int i = 0;
  var reps = (int)s.state_in_len - 1;

  // The CRC covers the original bytes, not the encoded ones, so it is updated reps + 1 =
  // state_in_len times.
  for (i = 0; i <= reps; i++) {
    BZ_UPDATE_CRC(ref s.blockCRC, ch);
  }

  s.inUse[s.state_in_ch] = true;
  switch (s.state_in_len) {
    case 1 :
      s.block.SetData(ch, s.nblock);
      s.nblock = s.nblock + 1;
      break;
    case 2 :
      s.block.SetData(ch, s.nblock);
      s.nblock = s.nblock + 1;
      s.block.SetData(ch, s.nblock);
      s.nblock = s.nblock + 1;
      break;
    case 3 :
      s.block.SetData(ch, s.nblock);
      s.nblock = s.nblock + 1;
      s.block.SetData(ch, s.nblock);
      s.nblock = s.nblock + 1;
      s.block.SetData(ch, s.nblock);
      s.nblock = s.nblock + 1;
      break;
    default:
      // The count byte is itself a symbol of the block, so its value is marked in inUse too.
      s.inUse[s.state_in_len - 4] = true;
      s.block.SetData(ch, s.nblock);
      s.nblock = s.nblock + 1;
      s.block.SetData(ch, s.nblock);
      s.nblock = s.nblock + 1;
      s.block.SetData(ch, s.nblock);
      s.nblock = s.nblock + 1;
      s.block.SetData(ch, s.nblock);
      s.nblock = s.nblock + 1;
      s.block.SetData((byte)(s.state_in_len - 4), s.nblock);
      s.nblock = s.nblock + 1;
      break;
  }
}

/*---------------------------------------------------*/
internal static void flush_RL(EState s)
{
  // Writes the pending run, if any, and then clears it. It is called before a flushed or final
  // block is compressed, so no buffered byte is left behind.
  if (s.state_in_ch < 256) {
    add_pair_to_block(s);
  }

  init_RL(s);
}

/*---------------------------------------------------*/
internal static void ADD_CHAR_TO_BLOCK(EState zs, byte zchh0)
{
  // Adds one input byte to the run being collected. A different byte after a run of 1 writes the
  // old byte at once, and the new byte becomes a one-byte run. A different byte after a longer
  // run, or any byte when the run is at 255, writes the run through add_pair_to_block and starts a
  // new one. A repeat only lengthens the run. Example "aab": a starts a run, the second a makes it
  // 2, and b writes "aa" and starts a run of b.
  var zchh = (uint)zchh0;

  // Fast path with the same effect as add_pair_to_block for a run of one; state_in_len stays 1.
  if ((zchh != zs.state_in_ch) && (zs.state_in_len == 1)) {
    var zchOld = (byte)zs.state_in_ch;
    BZ_UPDATE_CRC(ref zs.blockCRC, zchOld);
    zs.inUse[zs.state_in_ch] = true;
    zs.block.SetData(zchOld, zs.nblock);
    zs.nblock = zs.nblock + 1;
    zs.state_in_ch = zchh;
  }
  else if ((zchh != zs.state_in_ch) || (zs.state_in_len == 255)) {

    // Skips the write when only the 256 sentinel is pending, as on the very first byte.
    if (zs.state_in_ch < 256) {
      add_pair_to_block(zs);
    }

    zs.state_in_ch = zchh;
    zs.state_in_len = 1;
  }
  else {
    zs.state_in_len = zs.state_in_len + 1;
  }
}

/*---------------------------------------------------*/
internal static bool copy_input_until_stop(EState s)
{
  // Moves bytes from strm.next_in into the run-length stage until the block reaches nblockMAX or
  // the input runs out. Returns true if at least one byte was taken.
  bool ___result = false;
  int ch = 0;

  ___result = false;
  if (s.mode == 2) {
    for (;;) {
      if (s.nblock >= s.nblockMAX) {
        break;
      }

      if (s.strm.avail_in == 0) {
        break;
      }

      ___result = true;
      ch = s.strm.next_in.GetAtPtr();
      s.strm.next_in.IncOffset(1);
      s.strm.avail_in = s.strm.avail_in - 1;
      // total_in is a 64-bit count split into two halves; when the low half wraps to 0, the high
      // half takes the carry.
      s.strm.total_in_lo32 = s.strm.total_in_lo32 + 1;
      if (s.strm.total_in_lo32 == 0) {
        s.strm.total_in_hi32 = s.strm.total_in_hi32 + 1;
      }

      ADD_CHAR_TO_BLOCK(s, (byte)ch);
    }

  }
  else {
    // In flush or finish mode the loop also stops once avail_in_expect reaches 0. Only the bytes
    // present when the flush or finish began go into this block.
    for (;;) {
      if (s.nblock >= s.nblockMAX) {
        break;
      }

      if (s.strm.avail_in == 0) {
        break;
      }

      if (s.avail_in_expect == 0) {
        break;
      }

      ___result = true;
      ch = s.strm.next_in.GetAtPtr();
      s.strm.next_in.IncOffset(1);
      s.strm.avail_in = s.strm.avail_in - 1;
      s.strm.total_in_lo32 = s.strm.total_in_lo32 + 1;
      if (s.strm.total_in_lo32 == 0) {
        s.strm.total_in_hi32 = s.strm.total_in_hi32 + 1;
      }

      s.avail_in_expect = s.avail_in_expect - 1;
      ADD_CHAR_TO_BLOCK(s, (byte)ch);
    }

  }

  return ___result;
}

/*---------------------------------------------------*/
internal static bool copy_output_until_stop(EState s)
{
  // Copies compressed bytes zbits[state_out_pos..numZ) into strm.next_out while space remains,
  // updating the split 64-bit output count. Returns true if any byte was copied.
  bool ___result = false;

  ___result = false;
  for (;;) {
    if (s.strm.avail_out == 0) {
      break;
    }

    if (s.state_out_pos >= s.numZ) {
      break;
    }

    ___result = true;
    s.strm.next_out.SetAtPtr((long)(s.zbits.GetData(s.state_out_pos)));
    s.state_out_pos = s.state_out_pos + 1;
    s.strm.avail_out = s.strm.avail_out - 1;
    s.strm.next_out.IncOffset(1);
    s.strm.total_out_lo32 = s.strm.total_out_lo32 + 1;
    if (s.strm.total_out_lo32 == 0) {
      s.strm.total_out_hi32 = s.strm.total_out_hi32 + 1;
    }
  }

  return ___result;
}

/*---------------------------------------------------*/
internal static bool handle_compress(bz_stream strm)
{
  // Alternates two states until no more can be done. State 1 drains compressed output, and only
  // when it is fully drained does it prepare a new block and enter state 2. State 2 gathers input
  // and compresses a block when it is full, or, in flush or finish mode, when all expected input
  // has been taken; then it returns to state 1. Returns true if any byte moved in or out.
  bool ___result = false;
  bool progress_in = false;
  bool progress_out = false;
  EState s = null;


  progress_in = false;
  progress_out = false;
  s = strm.state_e;
  for (;;) {
    if (s.state == 1) {
      if (copy_output_until_stop(s)) {
        progress_out = true;
      }

      // Output remains but the caller's buffer is full: stop so the caller can supply more room.
      if (s.state_out_pos < s.numZ) {
        break;
      }

      // Finishing, with all input taken and no run pending: the final block has been fully
      // written, so no new block is started.
      if ((s.mode == 4) && (s.avail_in_expect == 0)) {
        if (isempty_RL(s)) {
          break;
        }
      }

      prepare_new_block(s);
      s.state = 2;
      // A flush ends after the flushed block's output is drained, leaving a fresh empty block for
      // later input.
      if ((s.mode == 3) && (s.avail_in_expect == 0)) {
        if (isempty_RL(s)) {
          break;
        }
      }
    }

    if (s.state == 2) {
      if (copy_input_until_stop(s)) {
        progress_in = true;
      }

      // The pending run must be written before the block is compressed. The second argument marks
      // the final block in finish mode.
      if (((s.mode != 2) && (s.avail_in_expect == 0))) {
        flush_RL(s);
        SBBzip2Common.__Global.BZ2_compressBlock(s, s.mode == 4);
        s.state = 1;
      }
      else if (s.nblock >= s.nblockMAX) {
        SBBzip2Common.__Global.BZ2_compressBlock(s, false);
        s.state = 1;
      }
      else if (s.strm.avail_in == 0) {
        break;
      }
    }
  }

  ___result = progress_in || progress_out;
  return ___result;
}

/*---------------------------------------------------*/
public static int BZ2_bzCompress(bz_stream strm, int action)
{
  // Drives compression by action: 0 runs, 1 flushes, 2 finishes. The first flush or finish call
  // records avail_in in avail_in_expect and switches mode. Later calls must repeat the same action
  // with avail_in unchanged, or -1 is returned. Results: 1 for a run that made progress (else -2);
  // 2 while a flush is pending, then 1; 3 while finishing is pending, then 4. After that, mode 1
  // makes every call return -1.
  int ___result = 0;
  bool progress = false;
  EState s = null;


  if (strm == null) {
    ___result = -2;
    return ___result;
  }

  s = strm.state_e;
  if (s == null) {
    ___result = -2;
    return ___result;
  }

  // The state must belong to this very stream, or -2 is returned.
  if (s.strm != strm) {
    ___result = -2;
    return ___result;
  }

  for (;;) {
    switch (s.mode) {
      case 1 :
        ___result = -1;
        return ___result;
      case 2 :
        if (action == 0) {
          progress = handle_compress(strm);
          ___result = SBBzip2Utils.__Global.IfThenInt(progress, 1, -2);
          return ___result;
        }
        else if (action == 1) {
          s.avail_in_expect = (uint)strm.avail_in;
          s.mode = 3;
        }
        else if (action == 2) {
          s.avail_in_expect = (uint)strm.avail_in;
          s.mode = 4;
        }
        else {
          ___result = -2;
          return ___result;
        }

        // Re-enters the switch so the new mode is handled within this same call.
        continue;
      case 3 :
        if (action != 1) {
          ___result = -1;
          return ___result;
        }

        // The caller may not add or remove input between flush or finish calls.
        if ((int)s.avail_in_expect != s.strm.avail_in) {
          ___result = -1;
          return ___result;
        }

        handle_compress(strm);
        // Work is left (expected input, a pending run or unsent output), so the caller must call
        // again with more output room.
        if (((s.avail_in_expect > 0) || (!isempty_RL(s))) || (s.state_out_pos < s.numZ)) {
          ___result = 2;
          return ___result;
        }

        s.mode = 2;
        ___result = 1;
        return ___result;
      case 4 :
        if (action != 2) {
          ___result = -1;
          return ___result;
        }

        if ((int)s.avail_in_expect != s.strm.avail_in) {
          ___result = -1;
          return ___result;
        }

        progress = handle_compress(strm);
        // A finish call that moves no byte in or out returns -1.
        if (!(progress)) {
          ___result = -1;
          return ___result;
        }

        if (((s.avail_in_expect > 0) || (!isempty_RL(s))) || (s.state_out_pos < s.numZ)) {
          ___result = 3;
          return ___result;
        }

        s.mode = 1;
        ___result = 4;
        return ___result;
      default:
        return ___result;
    }
  }
}

/*---------------------------------------------------*/
public static int BZ2_bzCompressEnd(bz_stream strm)
{
  // Checks that strm owns its EState, frees its arrays and views, then clears strm.state_e so
  // later compress calls on this stream return -2.
  int ___result = 0;
  EState s = null;
  int i = 0;

  if (strm == null) {
    ___result = -2;
    return ___result;
  }

  s = strm.state_e;
  if (s == null) {
    ___result = -2;
    return ___result;
  }

  if (s.strm != strm) {
    ___result = -2;
    return ___result;
  }

  if (s.arr1 != null) {
    s.arr1.Free();
  }

  if (s.arr2 != null) {
    s.arr2.Free();
  }

  if (s.ftab != null) {
    s.ftab.Free();
  }

  if (s.zbits != null) {
    s.zbits.Free();
  }

  for (i = 0; i <= 6; i++) {
    if (s.len[i] != null) {
      s.len[i].Free();
    }

    if (s.code[i] != null) {
      s.code[i].Free();
    }

    if (s.rfreq[i] != null) {
      s.rfreq[i].Free();
    }
  }

  if (s.block != null) {
    s.block.Free();
  }

  if (s.mtfv != null) {
    s.mtfv.Free();
  }

  if (s.ptr != null) {
    s.ptr.Free();
  }

  strm.state_e = null;
  return ___result;
}

/*---------------------------------------------------*/
internal static bool unRLE_obuf_to_output_FAST(DState s)
{
  // Produces output bytes from the decoded block by following tt: each entry's low 8 bits are a
  // byte and its upper 24 bits the next position. On the way it decodes runs: after four equal
  // bytes, the next symbol is a count of further copies. Returns true when the data is
  // inconsistent (a position out of range, or nblock_used past save_nblock + 1). Returns false
  // when output is full or the block is done; state_out_ch and state_out_len carry an unfinished
  // run across calls.
  bool ___result = false;
  int k1 = 0;
  byte uc = 0, uc1 = 0;
  uint c_calculatedBlockCRC = 0;
  byte c_state_out_ch = 0;
  int c_state_out_len = 0;
  int c_nblock_used = 0;
  int c_k0 = 0;
  TSBUInt32ArrayPointer c_tt = null;
  uint c_tPos = 0;
  TSBByteArrayPointer c_next_out = null;
  uint c_avail_out_INIT = 0;
  uint c_avail_out = 0;
  uint NO_LOOP_AGAIN = 0;
  bool leave_output_loop = false;
  int save_nblock_PLUS_1 = 0;
  uint totalOutBlock1 = 0;


  // In randomised blocks, each fetched symbol is XORed with 1 wherever BZ2_rNumsFillUp0 leaves
  // rNToGo at 1. This branch never falls through; it loops until it returns.
  if (s.blockRandomised) {
    for (;;) {
      for (;;) {

        // First emits the rest of any pending run.
        if (s.strm.avail_out == 0) {
          ___result = false;

          return ___result;
        }

        if (s.state_out_len == 0) {
          break;
        }

        s.strm.next_out.SetAtPtr((long)s.state_out_ch);
        BZ_UPDATE_CRC(ref s.calculatedBlockCRC, s.state_out_ch);
        s.state_out_len = s.state_out_len - 1;
        s.strm.next_out.IncOffset(1);
        s.strm.avail_out = s.strm.avail_out - 1;
        s.strm.total_out_lo32 = s.strm.total_out_lo32 + 1;
        if (s.strm.total_out_lo32 == 0) {
          s.strm.total_out_hi32 = s.strm.total_out_hi32 + 1;
        }
      }


      // nblock_used equal to save_nblock + 1 means every symbol of the block has been consumed.
      if (s.nblock_used == (s.save_nblock + 1)) {
        ___result = false;

        return ___result;
      }


      if (s.nblock_used > (s.save_nblock + 1)) {
        ___result = true;

        return ___result;
      }

      // Collects a run: matching symbols raise state_out_len to 2 and then 3, and a fourth match
      // makes the next symbol a count.
      s.state_out_len = 1;
      s.state_out_ch = (byte)s.k0;
      if (BZ2_indexIntoF_0(ref uc, s)) {
        ___result = true;

        return ___result;
      }

      BZ2_rNumsFillUp0(s);
      uc = (byte)(uc ^ SBBzip2Utils.__Global.IfThenInt(s.rNToGo == 1, 1, 0));
      s.nblock_used = s.nblock_used + 1;
      if (s.nblock_used == (s.save_nblock + 1)) {
        continue;
      }

      uc1 = uc;
      k1 = s.k0;
      if (uc1 != k1) {
        s.k0 = uc;
      }
      else {
        s.state_out_len = 2;
        if (BZ2_indexIntoF_0(ref uc, s)) {
          ___result = true;

          return ___result;
        }

        BZ2_rNumsFillUp0(s);
        uc = (byte)(uc ^ SBBzip2Utils.__Global.IfThenInt(s.rNToGo == 1, 1, 0));
        s.nblock_used = s.nblock_used + 1;
        if (s.nblock_used == (s.save_nblock + 1)) {
          continue;
        }

        uc1 = uc;
        k1 = s.k0;
        if (uc1 != k1) {
          s.k0 = uc;
        }
        else {
          s.state_out_len = 3;
          if (BZ2_indexIntoF_0(ref uc, s)) {
            ___result = true;

            return ___result;
          }

          BZ2_rNumsFillUp0(s);
          uc = (byte)(uc ^ SBBzip2Utils.__Global.IfThenInt(s.rNToGo == 1, 1, 0));
          s.nblock_used = s.nblock_used + 1;
          if (s.nblock_used == (s.save_nblock + 1)) {
            continue;
          }

          uc1 = uc;
          k1 = s.k0;
          if (uc1 != k1) {
            s.k0 = uc;
          }
          else {
            if (BZ2_indexIntoF_0(ref uc, s)) {
              ___result = true;

              return ___result;
            }

            BZ2_rNumsFillUp0(s);
            uc = (byte)(uc ^ SBBzip2Utils.__Global.IfThenInt(s.rNToGo == 1, 1, 0));
            s.nblock_used = s.nblock_used + 1;
            // Four equal bytes plus the count: a count of 6 gives state_out_len 10.
            s.state_out_len = uc + 4;
            // The symbol after the count becomes k0, the first byte of the next run.
            if (BZ2_indexIntoF_1(ref s.k0, s)) {
              ___result = true;

              return ___result;
            }

            BZ2_rNumsFillUp0(s);
            s.k0 = s.k0 ^ SBBzip2Utils.__Global.IfThenInt(s.rNToGo == 1, 1, 0);
            s.nblock_used = s.nblock_used + 1;
          }
        }
      }
    }

  }

  // This path works on local copies of the decoder state and the output pointer and writes them
  // back after the loop.
  c_calculatedBlockCRC = s.calculatedBlockCRC;
  c_state_out_ch = s.state_out_ch;
  c_state_out_len = s.state_out_len;
  c_nblock_used = s.nblock_used;
  c_k0 = s.k0;
  c_tt = new TSBUInt32ArrayPointer(s.tt, "s.tt");
  c_tPos = s.tPos;
  c_next_out = new TSBByteArrayPointer(s.strm.next_out.Base_Array, "s.strm.next_out.Base_Array");
  c_next_out.SetOffset(s.strm.next_out.Offset);
  c_avail_out_INIT = (uint)s.strm.avail_out;
  c_avail_out = c_avail_out_INIT;
  save_nblock_PLUS_1 = s.save_nblock + 1;
  NO_LOOP_AGAIN = 1;
  for (; NO_LOOP_AGAIN == 1;) {
    // Emits a pending run, all copies but the last in the inner loop and then the last. If space
    // runs out just before the last copy, state_out_len stays 1 so the next call writes it.
    if (c_state_out_len > 0) {
      for (; true;) {
        if (c_avail_out == 0) {
          NO_LOOP_AGAIN = 0;
          break;
        }

        if (c_state_out_len == 1) {
          break;
        }

        c_next_out.SetAtPtr((long)c_state_out_ch);
        BZ_UPDATE_CRC(ref c_calculatedBlockCRC, c_state_out_ch);
        c_state_out_len = c_state_out_len - 1;
        c_next_out.IncOffset(1);
        c_avail_out = c_avail_out - 1;
      }

      if (NO_LOOP_AGAIN == 0) {
        break;
      }

      if (c_avail_out == 0) {
        c_state_out_len = 1;

        break;
      }
      else {
        c_next_out.SetAtPtr((long)c_state_out_ch);
        BZ_UPDATE_CRC(ref c_calculatedBlockCRC, c_state_out_ch);
        c_next_out.IncOffset(1);
        c_avail_out = c_avail_out - 1;
      }
    }

    if (c_nblock_used > save_nblock_PLUS_1) {
      ___result = true;

      return ___result;
    }

    if (c_nblock_used == save_nblock_PLUS_1) {
      c_state_out_len = 0;

      break;
    }

    c_state_out_ch = (byte)c_k0;
    if (BZ2_indexIntoF_2(ref uc, s, ref c_tPos, c_tt)) {
      ___result = true;

      return ___result;
    }

    c_nblock_used = c_nblock_used + 1;
    leave_output_loop = false;
    // Fast path for runs of length one: while each new symbol differs from the current byte, the
    // current byte is written and the new one becomes current. The loop leaves when two symbols
    // match (to count the run), when output fills, or when the block ends.
    for (;;) {
      uc1 = uc;
      k1 = c_k0;
      // At the block end, the final byte is still written even if it matches.
      if ((uc1 == k1) && (c_nblock_used != save_nblock_PLUS_1)) {
        break;
      }

      c_k0 = uc;
      if (c_avail_out == 0) {
        // The current byte is owed as a one-byte run on the next call.
        c_state_out_len = 1;
        leave_output_loop = true;
        break;
      }

      c_next_out.SetAtPtr((long)c_state_out_ch);
      BZ_UPDATE_CRC(ref c_calculatedBlockCRC, c_state_out_ch);
      c_next_out.IncOffset(1);
      c_avail_out = c_avail_out - 1;
      if (c_nblock_used > save_nblock_PLUS_1) {
        ___result = true;

        return ___result;
      }

      if (c_nblock_used == save_nblock_PLUS_1) {
        c_state_out_len = 0;
        leave_output_loop = true;
        break;
      }

      c_state_out_ch = (byte)c_k0;
      if (BZ2_indexIntoF_2(ref uc, s, ref c_tPos, c_tt)) {
        ___result = true;

        return ___result;
      }

      c_nblock_used = c_nblock_used + 1;
    }

    if (leave_output_loop) {
      break;
    }

    // Two equal symbols seen; the steps below extend the run to 3 and then read a count, as in the
    // randomised branch.
    c_state_out_len = 2;
    if (BZ2_indexIntoF_2(ref uc, s, ref c_tPos, c_tt)) {
      ___result = true;

      return ___result;
    }

    c_nblock_used = c_nblock_used + 1;
    if (c_nblock_used == save_nblock_PLUS_1) {
      // The block ended mid-run: looping back writes the run collected so far and then stops at
      // the end check.
      continue;
    }

    uc1 = uc;
    k1 = c_k0;
    if (uc1 != k1) {
      c_k0 = uc;
    }
    else {
      c_state_out_len = 3;

      if (BZ2_indexIntoF_2(ref uc, s, ref c_tPos, c_tt)) {
        ___result = true;

        return ___result;
      }

      c_nblock_used = c_nblock_used + 1;
      if (c_nblock_used == save_nblock_PLUS_1) {
        continue;
      }

      uc1 = uc;
      k1 = c_k0;
      if (uc1 != k1) {
        c_k0 = uc;
      }
      else {
        if (BZ2_indexIntoF_2(ref uc, s, ref c_tPos, c_tt)) {
          ___result = true;

          return ___result;
        }

        c_nblock_used = c_nblock_used + 1;
        c_state_out_len = uc + 4;

        if (BZ2_indexIntoF_3(ref c_k0, s, ref c_tPos, c_tt)) {
          ___result = true;

          return ___result;
        }

        c_nblock_used = c_nblock_used + 1;
      }
    }
  }

  // total_out gets all bytes written by this call in one addition. The high half takes a carry
  // when the sum falls below the old low half.
  totalOutBlock1 = (uint)(s.strm.total_out_lo32);
  s.strm.total_out_lo32 = s.strm.total_out_lo32 + ((int)((c_avail_out_INIT - c_avail_out) & 0xFFFFFFFF));
  if (s.strm.total_out_lo32 < (int)totalOutBlock1) {
    s.strm.total_out_hi32 = s.strm.total_out_hi32 + 1;
  }

  // Writes the local state back so the next call resumes where this one stopped.
  s.calculatedBlockCRC = c_calculatedBlockCRC;
  s.state_out_ch = c_state_out_ch;
  s.state_out_len = c_state_out_len;
  s.nblock_used = c_nblock_used;
  s.k0 = c_k0;
  s.tPos = c_tPos;
  s.strm.next_out.SetOffset(c_next_out.Offset);
  s.strm.avail_out = (int)c_avail_out;
  {
    // Releases the two local pointer objects made for this path.
    object o=null;
    if (c_tt !=null) {o=c_tt; SBUtils.__Global.FreeAndNil(ref o); c_tt = (TSBUInt32ArrayPointer) o;}
    if (c_next_out !=null) {o=c_next_out; SBUtils.__Global.FreeAndNil(ref o); c_next_out = (TSBByteArrayPointer) o;}
  }
  return ___result;
}

/*---------------------------------------------------*/
private static bool BZ2_indexIntoF_0(ref byte ccc, DState s)
{
  // Reads tt at tPos, returns its low byte in ccc and moves tPos to the entry's upper 24 bits.
  // Returns true without reading when tPos is at or past the block capacity of 100000 ×
  // blockSize100k.
  bool ___result = false;

  if (s.tPos >= 100000 * s.blockSize100k) {
    ___result = true;

    return ___result;
  }
  else {
    s.tPos = s.tt.GetData((int)s.tPos);
    ccc = (byte)(s.tPos & 0xFF);
    s.tPos = s.tPos >> 8;
  }

  return ___result;
}

/*---------------------------------------------------*/
private static bool BZ2_indexIntoF_1(ref int ccc, DState s)
{
  // Same as BZ2_indexIntoF_0, but returns the byte as an int so it can be stored straight into k0.
  bool ___result = false;

  if (s.tPos >= 100000 * s.blockSize100k) {
    ___result = true;

    return ___result;
  }
  else {
    s.tPos = s.tt.GetData((int)s.tPos);
    ccc = (int)(s.tPos & 0xFF);
    s.tPos = s.tPos >> 8;
  }

  return ___result;
}

/*---------------------------------------------------*/
private static bool BZ2_indexIntoF_2(ref byte ccc, DState s, ref uint c_tPos, TSBUInt32ArrayPointer c_tt)
{
  // Version for the local copies of the fast path: reads c_tt at c_tPos, returns the low byte in
  // ccc and moves c_tPos to the upper 24 bits.
  bool ___result = false;

  if (s.tPos >= 100000 * s.blockSize100k) {
    ___result = true;

    return ___result;
  }
  else {
    c_tPos = c_tt.GetData((int)c_tPos);
    ccc = (byte)(c_tPos & 0xFF);
    c_tPos = c_tPos >> 8;
  }

  return ___result;
}

/*---------------------------------------------------*/
private static bool BZ2_indexIntoF_3(ref int ccc, DState s, ref uint c_tPos, TSBUInt32ArrayPointer c_tt)
{
  // As BZ2_indexIntoF_2, with the byte returned as an int for c_k0.
  bool ___result = false;

  if (s.tPos >= 100000 * s.blockSize100k) {
    ___result = true;

    return ___result;
  }
  else {
    c_tPos = c_tt.GetData((int)c_tPos);
    ccc = (int)(c_tPos & 0xFF);
    c_tPos = c_tPos >> 8;
  }

  return ___result;
}

/*---------------------------------------------------*/
private static void BZ2_rNumsFillUp0(DState s)
{

  // Counts rNToGo down; at zero it reloads from BZ2_rNums at rTPos, which cycles through 512
  // entries. Callers XOR the symbol with 1 when the count then equals 1.
  if (s.rNToGo == 0) {
    s.rNToGo = SBBzip2BaseTypes.__Global.BZ2_rNums[s.rTPos];
    s.rTPos = s.rTPos + 1;
    if (s.rTPos == 512) {
      s.rTPos = 0;
    }
  }

  s.rNToGo = s.rNToGo - 1;
}

/*---------------------------------------------------*/
internal static bool unRLE_obuf_to_output_SMALL(DState s)
{
  // Same decoding and return rules as the fast version, but it works directly on the fields of s.
  // Each symbol comes through BZ2_indexIntoF_4, with BZ2_indexIntoF_5 for the byte after a count;
  // a true result from either ends decoding with true.
  bool ___result = false;
  int k1 = 0;
  byte uc = 0, uc1 = 0;

  if (s.blockRandomised) {
    for (;;) {
      for (;;) {

        if (s.strm.avail_out == 0) {
          ___result = false;

          return ___result;
        }

        if (s.state_out_len == 0) {
          break;
        }

        s.strm.next_out.SetAtPtr((long)s.state_out_ch);
        BZ_UPDATE_CRC(ref s.calculatedBlockCRC, s.state_out_ch);
        s.state_out_len = s.state_out_len - 1;
        s.strm.next_out.IncOffset(1);
        s.strm.avail_out = s.strm.avail_out - 1;
        s.strm.total_out_lo32 = s.strm.total_out_lo32 + 1;
        if (s.strm.total_out_lo32 == 0) {
          s.strm.total_out_hi32 = s.strm.total_out_hi32 + 1;
        }
      }


      if (s.nblock_used == (s.save_nblock + 1)) {
        ___result = false;

        return ___result;
      }


      if (s.nblock_used > (s.save_nblock + 1)) {
        ___result = true;

        return ___result;
      }

      s.state_out_ch = (byte)s.k0;
      s.state_out_len = 1;
      if (BZ2_indexIntoF_4(ref uc, s)) {
        ___result = true;

        return ___result;
      }

      BZ2_rNumsFillUp4(s);
      uc = (byte)(uc ^ SBBzip2Utils.__Global.IfThenInt(s.rNToGo == 1, 1, 0));
      s.nblock_used = s.nblock_used + 1;
      if (s.nblock_used == (s.save_nblock + 1)) {
        continue;
      }

      uc1 = uc;
      k1 = s.k0;
      if (uc1 != k1) {
        s.k0 = uc;
      }
      else {
        s.state_out_len = 2;
        if (BZ2_indexIntoF_4(ref uc, s)) {
          ___result = true;

          return ___result;
        }

        BZ2_rNumsFillUp4(s);
        uc = (byte)(uc ^ SBBzip2Utils.__Global.IfThenInt(s.rNToGo == 1, 1, 0));
        s.nblock_used = s.nblock_used + 1;
        if (s.nblock_used == (s.save_nblock + 1)) {
          continue;
        }

        uc1 = uc;
        k1 = s.k0;
        if (uc1 != k1) {
          s.k0 = uc;
        }
        else {
          s.state_out_len = 3;
          if (BZ2_indexIntoF_4(ref uc, s)) {
            ___result = true;

            return ___result;
          }

          BZ2_rNumsFillUp4(s);
          uc = (byte)(uc ^ SBBzip2Utils.__Global.IfThenInt(s.rNToGo == 1, 1, 0));
          s.nblock_used = s.nblock_used + 1;
          if (s.nblock_used == (s.save_nblock + 1)) {
            continue;
          }

          uc1 = uc;
          k1 = s.k0;
          if (uc1 != k1) {
            s.k0 = uc;
          }
          else {
            if (BZ2_indexIntoF_4(ref uc, s)) {
              ___result = true;

              return ___result;
            }

            BZ2_rNumsFillUp4(s);
            uc = (byte)(uc ^ SBBzip2Utils.__Global.IfThenInt(s.rNToGo == 1, 1, 0));
            s.nblock_used = s.nblock_used + 1;
            s.state_out_len = uc + 4;
            if (BZ2_indexIntoF_5(ref s.k0, s)) {
              ___result = true;

              return ___result;
            }

            BZ2_rNumsFillUp4(s);
            s.k0 = s.k0 ^ SBBzip2Utils.__Global.IfThenInt(s.rNToGo == 1, 1, 0);
            s.nblock_used = s.nblock_used + 1;
          }
        }
      }
    }

  }

  // Non-randomised path: same run handling without the XOR step; output totals are updated one
  // byte at a time.
  for (;;) {
    for (;;) {

      if (s.strm.avail_out == 0) {
        ___result = false;

        return ___result;
      }

      if (s.state_out_len == 0) {
        break;
      }

      s.strm.next_out.SetAtPtr((long)s.state_out_ch);
      BZ_UPDATE_CRC(ref s.calculatedBlockCRC, s.state_out_ch);
      s.state_out_len = s.state_out_len - 1;
      s.strm.next_out.IncOffset(1);
      s.strm.avail_out = s.strm.avail_out - 1;
      s.strm.total_out_lo32 = s.strm.total_out_lo32 + 1;
      if (s.strm.total_out_lo32 == 0) {
        s.strm.total_out_hi32 = s.strm.total_out_hi32 + 1;
      }
    }


    if (s.nblock_used == (s.save_nblock + 1)) {
      ___result = false;

      return ___result;
    }


    if (s.nblock_used > (s.save_nblock + 1)) {
      ___result = true;

      return ___result;
    }

    s.state_out_ch = (byte)s.k0;
    s.state_out_len = 1;
    if (BZ2_indexIntoF_4(ref uc, s)) {
      ___result = true;

      return ___result;
    }

    s.nblock_used = s.nblock_used + 1;
    if (s.nblock_used == (s.save_nblock + 1)) {
      continue;
    }

    uc1 = uc;
    k1 = s.k0;
    if (uc1 != k1) {
      s.k0 = uc;
    }
    else {
      s.state_out_len = 2;
      if (BZ2_indexIntoF_4(ref uc, s)) {
        ___result = true;

        return ___result;
      }

      s.nblock_used = s.nblock_used + 1;
      if (s.nblock_used == (s.save_nblock + 1)) {
        continue;
      }

      uc1 = uc;
      k1 = s.k0;
      if (uc1 != k1) {
        s.k0 = uc;
      }
      else {
        s.state_out_len = 3;
        if (BZ2_indexIntoF_4(ref uc, s)) {
          ___result = true;

          return ___result;
        }

        s.nblock_used = s.nblock_used + 1;
        if (s.nblock_used == (s.save_nblock + 1)) {
          continue;
        }

        uc1 = uc;
        k1 = s.k0;
        if (uc1 != k1) {
          s.k0 = uc;
        }
        else {
          if (BZ2_indexIntoF_4(ref uc, s)) {
            ___result = true;

            return ___result;
          }

          s.nblock_used = s.nblock_used + 1;
          s.state_out_len = uc + 4;
          if (BZ2_indexIntoF_5(ref s.k0, s)) {
            ___result = true;

            return ___result;
          }

          s.nblock_used = s.nblock_used + 1;
        }
      }
    }
  }
}

/*---------------------------------------------------*/
private static void BZ2_rNumsFillUp4(DState s)
{

  // Same countdown as BZ2_rNumsFillUp0, used by the small decoder.
  if (s.rNToGo == 0) {
    s.rNToGo = SBBzip2BaseTypes.__Global.BZ2_rNums[s.rTPos];
    s.rTPos = s.rTPos + 1;
    if (s.rTPos == 512) {
      s.rTPos = 0;
    }
  }

  s.rNToGo = s.rNToGo - 1;
}

/*---------------------------------------------------*/
public static int BZ2_bzDecompressInit(bz_stream strm, int verbosity, bool small)
{
  // Validates strm and verbosity (0..4) and attaches a new DState in both directions. It empties
  // the bit buffer, zeroes the counters and CRC, and allocates seven sets of 258-entry tables;
  // ll4, ll16 and tt stay null here. Returns 0, -2, -3 or -9.
  int ___result = 0;
  DState s = null;
  int i = 0;


  if (!(bz_config_ok())) {
    ___result = -9;
    return ___result;
  }

  if (strm == null) {
    ___result = -2;
    return ___result;
  }

  if ((verbosity < 0) || (verbosity > 4)) {
    ___result = -2;
    return ___result;
  }

  s = new DState();
  if (s == null) {
    ___result = -3;
    return ___result;
  }

  s.strm = strm;
  strm.state_d = s;
  // 10 is the decoder's starting state.
  s.state = 10;
  s.bsLive = 0;
  s.bsBuff = 0;
  s.calculatedCombinedCRC = 0;
  strm.total_in_lo32 = 0;
  strm.total_in_hi32 = 0;
  strm.total_out_lo32 = 0;
  strm.total_out_hi32 = 0;
  s.smallDecompress = small;
  s.ll4 = null;
  s.ll16 = null;
  s.tt = null;
  s.currBlockNo = 0;
  s.verbosity = verbosity;
  for (i = 0; i <= 6; i++) {
    s.len[i] = null;
    s.limit[i] = null;
    s.@base[i] = null;
    s.perm[i] = null;
  }

  for (i = 0; i <= 6; i++) {
    s.len[i] = new TSBByteArray(258);
    s.limit[i] = new TSBInt32Array(258);
    s.@base[i] = new TSBInt32Array(258);
    s.perm[i] = new TSBInt32Array(258);
    // On failure only slot i is freed here; the result is -3.
    if ((((s.len[i] == null) || (s.limit[i] == null)) || (s.@base[i] == null)) || (s.perm[i] == null)) {
      if (s.len[i] != null) {
        s.len[i].Free();
      }

      if (s.limit[i] != null) {
        s.limit[i].Free();
      }

      if (s.@base[i] != null) {
        s.@base[i].Free();
      }

      if (s.perm[i] != null) {
        s.perm[i].Free();
      }

      ___result = -3;
      return ___result;
    }
  }

  return ___result;
}

/*---------------------------------------------------*/
public static int BZ2_bzDecompressEnd(bz_stream strm)
{
  // Checks that strm owns its DState, frees whatever tables were allocated, then clears
  // strm.state_d so a repeated end call returns -2.
  int ___result = 0;
  DState s = null;
  int i = 0;

  if (strm == null) {
    ___result = -2;
    return ___result;
  }

  s = strm.state_d;
  if (s == null) {
    ___result = -2;
    return ___result;
  }

  if (s.strm != strm) {
    ___result = -2;
    return ___result;
  }

  if (s.tt != null) {
    s.tt.Free();
  }

  if (s.ll16 != null) {
    s.ll16.Free();
  }

  if (s.ll4 != null) {
    s.ll4.Free();
  }

  for (i = 0; i <= 6; i++) {
    if (s.len[i] != null) {
      s.len[i].Free();
    }

    if (s.@base[i] != null) {
      s.@base[i].Free();
    }

    if (s.limit[i] != null) {
      s.limit[i].Free();
    }

    if (s.perm[i] != null) {
      s.perm[i].Free();
    }
  }

  strm.state_d = null;
  return ___result;
}

/*---------------------------------------------------*/
public static int BZ2_bzBuffToBuffCompress(TSBByteArray dest, ref uint destLen, TSBByteArray source, uint sourceLen, int blockSize100k, int verbosity, int workFactor)
{
  // One-shot compression of sourceLen bytes into dest: builds a stream, issues a single finish
  // call, and ends the stream on every path after init. On success destLen becomes the number of
  // bytes written and 0 is returned.
  int ___result = 0;
  bz_stream strm = null;
  int ret = 0;


  if ((((((dest == null) || (source == null)) || (blockSize100k < 1)) || (blockSize100k > 9)) || (verbosity < 0)) || (verbosity > 4)) {
    ___result = -2;
    return ___result;
  }

  if ((workFactor < 0) || (workFactor > 250)) {
    ___result = -2;
    return ___result;
  }

  if (workFactor == 0) {
    workFactor = 30;
  }

  strm = new bz_stream();
  ret = BZ2_bzCompressInit(strm, blockSize100k, verbosity, workFactor);
  if (ret != 0) {
    ___result = ret;
    return ___result;
  }

  strm.next_in = new TSBByteArrayPointer(source, "source");
  strm.next_out = new TSBByteArrayPointer(dest, "dest");
  strm.avail_in = (int)sourceLen;
  strm.avail_out = (int)destLen;
  ret = BZ2_bzCompress(strm, 2);
  // 3 means finishing could not complete in one call because dest had too little room; this is
  // reported as -8.
  if (ret == 3) {
    BZ2_bzCompressEnd(strm);
    ___result = -8;
    return ___result;
  }

  if (ret != 4) {
    BZ2_bzCompressEnd(strm);
    ___result = ret;
    return ___result;
  }

  // Example: destLen 1000 with 700 bytes of space left gives destLen 300.
  destLen = destLen - (uint)strm.avail_out;
  ret = BZ2_bzCompressEnd(strm);
  return ___result;
}

/*---------------------------------------------------*/
public static int BZ2_bzBuffToBuffDecompress(TSBByteArray dest, ref uint destLen, TSBByteArray source, uint sourceLen, bool small, int verbosity)
{
  // One-shot decompression: init, one BZ2_bzDecompress call over the whole source, then end. Only
  // a result of 4 counts as success, and destLen then becomes the number of bytes written.
  int ___result = 0;
  bz_stream strm = null;
  int ret = 0;

  if (((dest == null) || (source == null)) || (verbosity < 0)) {
    ___result = -2;
    return ___result;
  }
  else {
    if (verbosity > 4) {
      ___result = -2;
      return ___result;
    }
  }

  strm = new bz_stream();
  ret = BZ2_bzDecompressInit(strm, verbosity, small);
  if (ret != 0) {
    ___result = ret;
    return ___result;
  }

  strm.next_in = new TSBByteArrayPointer(source, "source");
  strm.next_out = new TSBByteArrayPointer(dest, "dest");
  strm.avail_in = (int)sourceLen;
  strm.avail_out = (int)destLen;
  ret = BZ2_bzDecompress(strm);
  // A result of 0 is treated as a stream that has not ended. With output room left the input ran
  // short (-7); otherwise dest was too small (-8). avail_out is read after the end call, which
  // only clears strm.state_d.
  if (ret == 0) {
    BZ2_bzDecompressEnd(strm);
    if (strm.avail_out > 0) {
      ___result = -7;
    }
    else {
      ___result = -8;
    }
    return ___result;
  }

  if (ret != 4) {
    BZ2_bzDecompressEnd(strm);
    ___result = ret;
    return ___result;
  }

  destLen = destLen - (uint)strm.avail_out;
  ret = BZ2_bzDecompressEnd(strm);
  return ___result;
}

} ////////////////////// __Global class

} // end of SBBzlib namespace
