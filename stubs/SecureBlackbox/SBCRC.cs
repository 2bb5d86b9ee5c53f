// Replacement for the lost functions of the crypto library's SBCRC unit: the CRC-32 of ZIP/GZip
// (reflected polynomial 0xEDB88320).
using System.Runtime.InteropServices;

namespace SBCRC
{
	[ComVisible(true)]
	public class __Global
	{
		public static readonly uint[] CRC32Table = BuildTable();

		static uint[] BuildTable()
		{
			uint[] Table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint C = i;
				for (int k = 0; k < 8; k++)
					C = ((C & 1) != 0) ? 0xEDB88320 ^ (C >> 1) : C >> 1;
				Table[i] = C;
			}
			return Table;
		}

		/// <summary>
		/// Runs the CRC register over Size bytes from Index, starting from CRC; the caller sets the
		/// register to all ones first and inverts the final value.
		/// </summary>
		public static uint CRC32(byte[] Buffer, int Index, int Size, uint CRC)
		{
			for (int i = 0; i < Size; i++)
				CRC = CRC32Table[(CRC ^ Buffer[Index + i]) & 255] ^ (CRC >> 8);
			return CRC;
		}

		/// <summary>The complete CRC-32 of Size bytes from Index.</summary>
		public static uint CRC32(byte[] Buffer, int Index, int Size)
		{
			return CRC32(Buffer, Index, Size, 0xFFFFFFFF) ^ 0xFFFFFFFF;
		}
	}
}
