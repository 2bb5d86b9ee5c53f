/*
 * Holds the working key material for Twofish: a 40-word expanded key, 4 S-box key words and four
 * 256-byte S-box tables, plus a key length field. The struct's array fields stay null until
 * Initialize allocates them, so it must be called before anything fills or reads the tables.
 * Because it is a struct holding array references, a copy still shares the same arrays as the
 * original.
 */
using System;
using System.Runtime.InteropServices;
using StkConstants = SBConstants;
using StkTypes = SBTypes;
using StkUtils = SBUtils;
namespace SBTwofish
{
	// ------------------------------------------------------------------------
	// ------------------------------------------------------------------------
	// ------------------------------------------------------------------------
	//                                                                        -
	//  TTwofishExpandedKey - Twofish Expanded Key structure                  -
	//                                                                        -
	// ------------------------------------------------------------------------
	// ------------------------------------------------------------------------
	// ------------------------------------------------------------------------
	
	[System.Runtime.InteropServices.ComVisible(true)]
	public struct TTwofishExpandedKey
	{
		public System.UInt32[] ExpandedKey;
		public System.UInt32[] SBoxKey;
		public System.Byte[] SBox0;
		public System.Byte[] SBox1;
		public System.Byte[] SBox2;
		public System.Byte[] SBox3;
		public System.Int32 KeyLen;
	
		/// <summary>
		/// Allocates fresh zeroed arrays on every call, replacing any earlier contents; KeyLen is
		/// not touched here.
		/// </summary>
		public void  Initialize()
		{
			this.ExpandedKey = new System.UInt32[40];
			this.SBoxKey = new System.UInt32[4];
			this.SBox0 = new System.Byte[256];
			this.SBox1 = new System.Byte[256];
			this.SBox2 = new System.Byte[256];
			this.SBox3 = new System.Byte[256];
		}
	}


	/// <summary>
	/// Derives from __Global so its members can be reached through the Unit name.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit:__Global
	{
	}
}
