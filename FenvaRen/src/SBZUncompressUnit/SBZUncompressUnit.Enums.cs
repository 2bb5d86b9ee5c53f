using System;
using System.Runtime.InteropServices;

namespace SBZUncompressUnit 
{

// ************************* Pure structures and enums **************************

  internal enum codetype
  {
    CODES,
    LENS,
    DISTS
  }

  [ComVisible(true)]
  public enum inflate_mode
  {
		/// <summary>
		/// The order is the state machine order; DONE, BAD and MEM are terminal until a reset, so
		/// new states must not be inserted between existing ones if values are stored.
		/// </summary>
		HEAD,       /* i: waiting for magic header */
		DICTID,     /* i: waiting for dictionary check value */
		DICT,       /* waiting for inflateSetDictionary() call */
        TYPEB,      /* i: waiting for type bits, including last-flag bit */
		TYPEDO,     /* i: same, but skip check to exit inflate on new block */
		STORED,     /* i: waiting for stored size (length and dist) */
		COPY,       /* i/o: waiting for input or output to copy stored block */
		TABLE,      /* i: waiting for dynamic block table lengths */
		LENLENS,    /* i: waiting for code length code lengths */
		CODELENS,   /* i: waiting for length/lit and distance code lengths */
		LEN,        /* i: waiting for length/lit code */
		LENEXT,     /* i: waiting for length extra bits */
		DIST,       /* i: waiting for distance code */
		DISTEXT,    /* i: waiting for distance extra bits */
		MATCH,      /* o: waiting for output space to copy string */
		LIT,        /* o: waiting for output space to write literal */
		CHECK,      /* i: waiting for 32-bit check value */
		DONE,       /* finished check, done - remain here until reset */
		BAD,        /* got a data error - remain here until reset */
        MEM,        /* got an inflate() memory error - remain here until reset */
        SYNC        /* looking for synchronization bytes to restart inflate() */
	}
} // namespace SBZUncompressUnit
