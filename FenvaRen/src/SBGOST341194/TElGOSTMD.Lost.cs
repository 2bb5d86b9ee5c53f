// Lost parts of SBGOST341194, written anew: the 16-bit word reader and the hash finalization of
// GOST R 34.11-94 (RFC 5831: the zero-padded last block, then the bit length and the checksum
// blocks go through the compression function).
using System;

namespace SBGOST341194
{
	public partial class __Global
	{
		internal static UInt16 Get_Short(byte[] Arr, int Start_Idx)
		{
			return (UInt16)(Arr[Start_Idx] | (Arr[Start_Idx + 1] << 8));
		}
	}

	public partial class TElGOSTMD
	{
		public void Final(out byte[] Digest)
		{
			if (fTailLen > 0)
			{
				byte[] Last = new byte[32];
				Array.Copy(fTail, 0, Last, 0, fTailLen);
				Process_Block(Last, 0);
				__Global.Sum_Blocks(ref fSum, Last, 0);
				fTotalLen += fTailLen;
				fTailLen = 0;
			}
			byte[] Length = new byte[32];
			ulong Bits = (ulong)fTotalLen << 3;
			for (int i = 0; i < 8; i++)
				Length[i] = (byte)(Bits >> (8 * i));
			Process_Block(Length, 0);
			Process_Block(fSum, 0);
			Digest = new byte[32];
			Array.Copy(fH, 0, Digest, 0, 32);
		}
	}
}
