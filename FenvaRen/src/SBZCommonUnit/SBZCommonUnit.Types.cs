using System;
using System.Runtime.InteropServices;

namespace SBZCommonUnit 
{
// ************************* Pure structures and enums **************************

  /// <summary>
  /// Callback type.
  /// </summary>
  internal delegate void voidpf();

  /// <summary>
  /// Callback type.
  /// </summary>
  [ComVisible(true)]
  public delegate byte[] TAlloc (byte[] AppData, int Items, int Size);

  /// <summary>
  /// Callback type.
  /// </summary>
  [ComVisible(true)]
  public delegate void TFree (byte[] AppData, byte[] Block);

  /// <summary>
  /// A pair mapping an old offset to a new one; both are plain ints, not native pointers.
  /// </summary>
  [ComVisible(true)]
  public struct ptr_table_s
  {
	  public int org_ptr;
	  public int new_ptr;
  }

  [ComVisible(true)]
  public struct static_tree_desc_s
  {
    /// <summary>
    /// Either array may be null, as the field comments note, so readers must check before indexing;
    /// extra_base offsets into extra_bits.
    /// </summary>
    public ct_data_s[] static_tree;  /* static tree or NULL */
    public int[] extra_bits;      /* extra bits for each code or NULL */
    public int extra_base;          /* base index for extra_bits */
    public int elems;               /* max number of elements in the tree */
    public int max_length;          /* max bit length for the codes */
  }

  [ComVisible(true)]
  public struct tree_desc_s 
  {
    public ct_data_s[] dyn_tree;           /* the dynamic tree */
    /// <summary>
    /// max_code marks the highest used index of dyn_tree, so scans can stop there.
    /// </summary>
    public int max_code;            /* largest code with non zero frequency */
    public static_tree_desc_s stat_desc;  /* the corresponding static tree */
  }
} // namespace SBZCommonUnit
