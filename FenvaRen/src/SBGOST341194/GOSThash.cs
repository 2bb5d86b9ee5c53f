/*
 * Shared helpers for the GOST hash in TElGOSTMD over 32-byte blocks: lazily built round constants
 * in C, addition with carry, XOR, and little-endian storing of 16-bit words. C stays unset until
 * Init_C runs, so the hash constructor calls Init_C before Process_Block reads C.
 */
using System;

namespace SBGOST341194
{
  [global::System.Runtime.InteropServices.ComVisible(true)]
	public partial class __Global
	{
		public const int c_GOST_DigestSize = 32;
		internal const int c_GOST_DigestSize_1 = 31;
		public static readonly byte[] C3 = new byte[] {
			0x00, 0xFF, 0x00, 
			0xFF, 0x00, 0xFF, 0x00, 0xFF, 0xFF, 0x00,
			0xFF, 0x00, 0xFF, 0x00, 0xFF, 0x00, 0x00,
			0xFF, 0xFF, 0x00, 0xFF, 0x00, 0x00, 0xFF,
			0xFF, 0x00, 0x00, 0x00, 0xFF, 0xFF, 0x00, 
			0xFF
		};
		internal static byte[][] C = new byte[3][];

		internal static void Init_C()
		{
			// The null check on C[0] makes repeat calls no-ops; C[0] and C[2] become zero blocks
			// and C[1] becomes a copy of C3.
			if (C[0] == null)
			{
				TElGOSTMD.MetaClass.Instance.SetLength_BA(ref C[0], c_GOST_DigestSize);
				TElGOSTMD.MetaClass.Instance.SetLength_BA(ref C[1], c_GOST_DigestSize);
				TElGOSTMD.MetaClass.Instance.SetLength_BA(ref C[2], c_GOST_DigestSize);
				TElGOSTMD.MetaClass.Instance.FillArray(ref C[0], 0);
				TElGOSTMD.MetaClass.Instance.FillArray(ref C[2], 0);
				for (int i = 0; i <= c_GOST_DigestSize_1; i++)
					C[1][i] = C3[i];
			}
		}

		/// <summary>
		/// Adds two 32-byte little-endian numbers, so byte 0 is least significant. For example,
		/// 0xFF plus 0x01 gives 0x00 with carry 1 into the next byte. The carry out of the last
		/// byte is dropped, so the sum wraps modulo 2^256.
		/// </summary>
		internal static void Sum_Blocks(ref byte[] Res, byte[] toAdd, int StartIdx)
		{
			int C = 0;
			for (int i = 0; i <= c_GOST_DigestSize_1; i++)
			{
				int A = Res[i] + toAdd[StartIdx + i] + C;
				Res[i] = (byte)(A & 0xFF);
				C = (A >> 8);
			}
		}

		internal static void XOR_Blocks(ref byte[] Res, byte[] V1, byte[] V2)
		{
			for (int i = 0; i <= c_GOST_DigestSize_1; i++)
				Res[i] = (byte)(V1[i] ^ V2[i]);
		}

		internal static void Save_Short(ref byte[] Arr, int Start_Idx, UInt16 V)
		{
			Arr[Start_Idx] = (byte)(V & 0xFF);
			Arr[Start_Idx + 1] = (byte)((V >> 8) & 0xFF);
		}
	};

  [global::System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}
}
