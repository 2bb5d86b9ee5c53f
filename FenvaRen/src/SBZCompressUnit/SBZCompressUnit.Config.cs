using System;
using System.Runtime.InteropServices;

namespace SBZCompressUnit 
{

// ************************* Pure structures and enums **************************
 /* Values for max_lazy_match, good_match and max_chain_length, depending on
 * the desired pack level (0..9). The values given below have been tuned to
 * exclude worst case performance for pathological files. Better values may be
 * found for specific files.
 */
  [ComVisible(true)]
  public struct config_s 
  {
    /// <summary>
    /// These three lengths form the lazy-matching thresholds; max_chain bounds how many hash chain
    /// entries a search visits, and func picks the compression routine for the level.
    /// </summary>
    public ushort good_length; /* reduce lazy search above this match length */
    public ushort max_lazy;    /* do not perform lazy search above this match length */
    public ushort nice_length; /* quit search above this match length */
    public ushort max_chain;
    public compress_func func;
  }

  /// <summary>
  /// Callback type.
  /// </summary>
  [ComVisible(true)]
  public delegate byte compress_func(ref internal_state_s s, ref int flush);
} // namespace SBZCompressUnit
