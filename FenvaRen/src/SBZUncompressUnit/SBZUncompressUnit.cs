using System.Runtime.InteropServices;
using SBUtils;

namespace SBZUncompressUnit
{
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
	
	[ComVisible(true)]
	public struct code
	{
		public byte op;
		public byte bits;
		public uint val;
		public code(byte aOP, byte aBits, uint aVal)
		{
			op = aOP;
			bits = aBits;
			val = aVal;
		}
	}
	
	[ComVisible(true)]
	public class inflate_state_s
	{
		// inflate modes 
		internal inflate_mode mode;
		// true if processing last block 
		internal int last;
		// bit 0 true for zlib, bit 1 true for gzip
		internal int wrap;
		/// <summary>
		/// Nonzero once a preset dictionary has been supplied.
		/// </summary>
		internal int havedict;
		// protected copy of check value
		internal uint check;
		// protected copy of output count
		internal uint total;
		// log2(window size)  (8..15, defaults to 15)
		internal uint wbits;
		// window size or zero if not using window
		internal uint wsize;
		// valid bytes in the window: 0..wsize
		internal uint whave;
		// write index in window
		internal uint Write;
		// input bit buffer
		internal uint hold;
		// number of bits in "in"
		internal uint bits;
		/// <summary>
		/// Length and distance of the match currently being copied; extra is the count of extra
		/// bits still to read.
		/// </summary>
		internal uint Length;
		internal uint offset;
		internal uint extra;
		// sliding window
		internal byte[] window;
		// starting table for length/literal codes
		internal code[] lencode;
		// starting table for distance codes
		internal code[] distcode;
		/// <summary>
		/// Start index of the distance table inside the shared codes array.
		/// </summary>
		internal uint distcodeoffset;
		// index bits for lencode
		internal uint lenbits;
		/// <summary>
		/// Index bits for distcode.
		/// </summary>
		internal uint distbits;
		/// <summary>
		/// Counts of code length codes, length codes and distance codes in the block header; have
		/// counts how many lengths have been read so far.
		/// </summary>
		internal uint ncode;
		internal uint nlen;
		internal uint ndist;
		internal uint have;
		// next available space in codes
		internal int next;
		/// <summary>
		/// Code lengths being collected, and scratch space for table building.
		/// </summary>
		internal uint[] lens;
		internal uint[] work;
		// space for code tables
		internal code[] codes;
	}
}
