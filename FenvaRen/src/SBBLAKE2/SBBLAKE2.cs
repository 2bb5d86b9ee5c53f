/*
 * Holds hashing state for BLAKE2s and BLAKE2b: the s struct uses 32-bit words and a 64-byte
 * Buffer, the b struct 64-bit words and a 128-byte Buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace SBBLAKE2
{
	using SBUtils;

	[ComVisible(true)]
	public class Unit : __Global
	{
	} /* class Unit */

	[ComVisible(true)]
	public struct TBlake2SContext
	{
		public byte[] Buffer;
		public uint[] H;
		public uint[] T;
		public int HashLength;
		public int BlockLen;
		public int BufSize;
		/// <summary>
		/// Arrays are null in a default struct until this runs; HashLength, BlockLen and BufSize
		/// are left as they are.
		/// </summary>
		public void Initialize()
		{
			SBUtils.__Global.SetLength(ref Buffer, 64);
			H = new uint[8];
			T = new uint[2];
		}
	} /* TBlake2SContext */

	[ComVisible(true)]
	public struct TBlake2BContext
	{
		public byte[] Buffer;
		public UInt64[] H;
		public UInt64[] T;
		public int HashLength;
		public int BlockLen;
		public int BufSize;
		public void Initialize()
		{
			SBUtils.__Global.SetLength(ref Buffer, 128);
			H = new UInt64[8];
			T = new UInt64[2];
		}
	} /* TBlake2BContext */
	
}
