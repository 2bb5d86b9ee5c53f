// Replacement for the lost members of the crypto library's SBDynStruct.TElDynStruct (written from its callers):
// the little-endian integer readers that mirror WriteInt/WriteInt64, and the release of the pinned buffer.
using System;
using System.Runtime.InteropServices;

namespace SBDynStruct
{
	public partial class TElDynStruct
	{
		protected internal int ReadInt()
		{
			byte[] arr = ReadBuf(GetReadLen(4));
			int result = arr[0] | (arr[1] << 8) | (arr[2] << 16) | (arr[3] << 24);
			SBUtils.__Global.ReleaseArray(ref arr);
			return result;
		}

		protected internal long ReadInt64()
		{
			byte[] arr = ReadBuf(GetReadLen(8));
			long result = 0;
			for (int i = 7; i >= 0; i--)
				result = (result << 8) | arr[i];
			SBUtils.__Global.ReleaseArray(ref arr);
			return result;
		}

		/// <summary>Unpins the buffer GetPointer pinned, if any.</summary>
		protected internal void FreeNativeObjects()
		{
			if (FHandle.IsAllocated)
				FHandle.Free();
			FPtr = IntPtr.Zero;
		}
	}
}
