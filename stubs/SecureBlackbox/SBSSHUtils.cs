// Replacement for the lost readers of the crypto library's SBSSHUtils unit: SSH wire strings (a 32-bit
// big-endian length, then the bytes) read at Index within the first Size bytes of P.
namespace SBSSHUtils
{
	public partial class __Global
	{
		public static byte[] WriteString(string S, bool AddZero = false)
		{
			return WriteString(SBUtils.__Global.BytesOfString(S), AddZero);
		}

		public static byte[] ReadBuffer(byte[] P, int Index, int Size)
		{
			if ((P == null) || (Index < 0) || (Index + 4 > Size) || (Index + 4 > P.Length))
				throw new System.IndexOutOfRangeException(SInvalidSize);
			int Len = (int)SBUtils.__Global.GetDWordBEFromByteArray(P, Index);
			if ((Len < 0) || (Index + 4 + Len > Size) || (Index + 4 + Len > P.Length))
				throw new System.IndexOutOfRangeException(SInvalidSize);
			return SBUtils.__Global.CloneArray(P, Index + 4, Len);
		}

		public static string ReadString(byte[] P, int Index, int Size)
		{
			return SBUtils.__Global.StringOfBytes(ReadBuffer(P, Index, Size));
		}
	}
}
