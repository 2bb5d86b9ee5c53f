/*
 * Defines the value types that elliptic-curve arithmetic uses for the 25519 and 448 curves. Field
 * elements are fixed sets of integer limbs, and group elements combine several field elements in
 * the coordinate forms their field names give. Every field element and group element struct copies
 * all its limbs on assignment. The two helper structs, TSBBarrettPrime and
 * TSBScalarMultVarTimeControl448, are internal to this assembly.
 */
using System.Runtime.InteropServices;
using System.Runtime;

namespace SBEdMath
{
  /// <summary>
  /// PrimeLow is an array, so copying this struct shares one array between the copies, and a change
  /// through either copy is seen by both.
  /// </summary>
  struct TSBBarrettPrime
  {
    internal int WordsCount;
    internal uint PrimeShift;
    internal int LowWordsCount;
    internal uint[] PrimeLow;
  }

  /// <summary>
  /// There are ten 32-bit limbs, 320 bits of storage in total. A default instance has every limb at
  /// 0.
  /// </summary>
  [ComVisible(true)]
  public struct TSBFieldElement25519
  {
    public int V0;
    public int V1;
    public int V2;
    public int V3;
    public int V4;
    public int V5;
    public int V6;
    public int V7;
    public int V8;
    public int V9;
  }

  /// <summary>
  /// These are the same ten limbs widened to long, giving room for values that do not fit in an
  /// int.
  /// </summary>
  [ComVisible(true)]
  public struct TSBFieldElement25519_Ex
  {
    public long V0;
    public long V1;
    public long V2;
    public long V3;
    public long V4;
    public long V5;
    public long V6;
    public long V7;
    public long V8;
    public long V9;
  }

  /// <summary>
  /// There are sixteen uint limbs, 512 bits of storage for 448-bit field values.
  /// </summary>
  [ComVisible(true)]
  public struct TSBFieldElement448
  {
    public uint L0;
    public uint L1;
    public uint L2;
    public uint L3;
    public uint L4;
    public uint L5;
    public uint L6;
    public uint L7;
    public uint L8;
    public uint L9;
    public uint L10;
    public uint L11;
    public uint L12;
    public uint L13;
    public uint L14;
    public uint L15;
  }

  [ComVisible(true)]
  public struct TSBGroupElement25519_Cached
  {
    /// <summary>
    /// A struct holding other structs copies every nested limb on assignment. Passing it by value
    /// therefore moves 40 ints, not references.
    /// </summary>
    public TSBFieldElement25519 YplusX;
    public TSBFieldElement25519 YminusX;
    public TSBFieldElement25519 Z;
    public TSBFieldElement25519 T2d;
  }

  [ComVisible(true)]
  public struct TSBGroupElement25519_P1P1
  {
    public TSBFieldElement25519 X;
    public TSBFieldElement25519 Y;
    public TSBFieldElement25519 Z;
    public TSBFieldElement25519 T;
  }

  [ComVisible(true)]
  public struct TSBGroupElement25519_P2
  {
    public TSBFieldElement25519 X;
    public TSBFieldElement25519 Y;
    public TSBFieldElement25519 Z;
  }

  [ComVisible(true)]
  public struct TSBGroupElement25519_P3
  {
    public TSBFieldElement25519 X;
    public TSBFieldElement25519 Y;
    public TSBFieldElement25519 Z;
    public TSBFieldElement25519 T;
  }

  [ComVisible(true)]
  public struct TSBGroupElement25519_Precomp
  {
    public TSBFieldElement25519 YplusX;
    public TSBFieldElement25519 YminusX;
    public TSBFieldElement25519 xy2d;
  }

  /// <summary>
  /// The 448 group element fields are internal. Only code in this assembly can read or set
  /// coordinates, even though the struct itself is public.
  /// </summary>
  [ComVisible(true)]
  public struct TSBGroupElement448_Affine
  {
    internal TSBFieldElement448 X;
    internal TSBFieldElement448 Y;
  }

  [ComVisible(true)]
  public struct TSBGroupElement448_Extensible
  {
    internal TSBFieldElement448 X;
    internal TSBFieldElement448 Y;
    internal TSBFieldElement448 Z;
    internal TSBFieldElement448 T;
    internal TSBFieldElement448 U;
  }

  [ComVisible(true)]
  public struct TSBGroupElement448_TwistedAffine
  {
    internal TSBFieldElement448 X;
    internal TSBFieldElement448 Y;
  }

  [ComVisible(true)]
  public struct TSBGroupElement448_TwistedExtensible
  {
    internal TSBFieldElement448 X;
    internal TSBFieldElement448 Y;
    internal TSBFieldElement448 Z;
    internal TSBFieldElement448 T;
    internal TSBFieldElement448 U;
  }

  [ComVisible(true)]
  public struct TSBGroupElement448_TwistedNiels
  {
    internal TSBFieldElement448 A;
    internal TSBFieldElement448 B;
    internal TSBFieldElement448 C;
  }

  [ComVisible(true)]
  public struct TSBGroupElement448_TwistedProjectiveNiels
  {
    /// <summary>
    /// This struct nests the three-coordinate TwistedNiels form and adds a separate Z, so N and Z
    /// together describe one point.
    /// </summary>
    internal TSBGroupElement448_TwistedNiels N;
    internal TSBFieldElement448 Z;
  }

  struct TSBScalarMultVarTimeControl448
  {
    internal int Power;
    internal int AddEnd;
  }

}
