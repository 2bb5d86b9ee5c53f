// Lost readers of SBZipUtils (the ZIP unit's helpers): little-endian integers from a buffer, the
// counterparts of UINT16ToBuffer, UINT32ToBuffer and UINT64ToBuffer beside them.
namespace SBZipUtils
{
	public partial class __Global
	{
		public static uint BufferToUINT16(byte[] Buffer, int Index)
		{
			return (uint)(Buffer[Index] | (Buffer[Index + 1] << 8));
		}

		public static uint BufferToUINT32(byte[] Buffer, int Index)
		{
			return (uint)(Buffer[Index] | (Buffer[Index + 1] << 8) | (Buffer[Index + 2] << 16) | (Buffer[Index + 3] << 24));
		}

		public static ulong BufferToUINT64(byte[] Buffer, int Index)
		{
			return BufferToUINT32(Buffer, Index) | ((ulong)BufferToUINT32(Buffer, Index + 4) << 32);
		}
	}
}
