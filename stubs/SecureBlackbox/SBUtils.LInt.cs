// Replacement for the big-integer conversions of the crypto library's SBUtils unit: big-endian bytes to and
// from SBMath.TLInt (Digits[0] is the least significant 32-bit word, Length the words in use).
using System;

namespace SBUtils
{
	public partial class __Global
	{
		public static void PointerToLInt(ref SBMath.TLInt A, byte[] Buffer)
		{
			PointerToLInt(ref A, Buffer, 0, Length(Buffer));
		}

		public static void PointerToLInt(ref SBMath.TLInt A, byte[] Buffer, int Size)
		{
			PointerToLInt(ref A, Buffer, 0, Size);
		}

		public static void PointerToLInt(ref SBMath.TLInt A, byte[] Buffer, int StartIndex, int Size)
		{
			if (A == null)
				A = new SBMath.TLInt();
			Array.Clear(A.Digits, 0, A.Digits.Length);
			for (int i = 0; i < Size; i++)
			{
				int Pos = Size - 1 - i;
				A.Digits[i >> 2] |= (uint)Buffer[StartIndex + Pos] << ((i & 3) * 8);
			}
			int Len = (Size + 3) >> 2;
			while (Len > 1 && A.Digits[Len - 1] == 0)
				Len--;
			A.Length = Math.Max(Len, 1);
			A.Sign = false;
		}

		/// <summary>All Length words of A, big-endian; Buffer grows when too small, Size gets the bytes written.</summary>
		public static void LIntToPointer(SBMath.TLInt A, ref byte[] Buffer)
		{
			int Size = Length(Buffer);
			LIntToPointer(A, ref Buffer, 0, ref Size);
			if (Length(Buffer) != Size)
				SetLength(ref Buffer, Size);
		}

		public static void LIntToPointer(SBMath.TLInt A, ref byte[] Buffer, ref int Size)
		{
			LIntToPointer(A, ref Buffer, 0, ref Size);
		}

		public static void LIntToPointer(SBMath.TLInt A, ref byte[] Buffer, int StartIndex, ref int Size)
		{
			WriteLInt(A, ref Buffer, StartIndex, ref Size, A.Length * 4);
		}

		/// <summary>As LIntToPointer without the leading zero bytes.</summary>
		public static void LIntToPointerTrunc(SBMath.TLInt A, ref byte[] Buffer, ref int Size)
		{
			int Bytes = A.Length * 4;
			while (Bytes > 1 && (A.Digits[(Bytes - 1) >> 2] >> (((Bytes - 1) & 3) * 8) & 0xFF) == 0)
				Bytes--;
			WriteLInt(A, ref Buffer, 0, ref Size, Bytes);
		}

		private static void WriteLInt(SBMath.TLInt A, ref byte[] Buffer, int StartIndex, ref int Size, int Bytes)
		{
			if (Length(Buffer) < StartIndex + Bytes)
				SetLength(ref Buffer, StartIndex + Bytes);
			for (int i = 0; i < Bytes; i++)
				Buffer[StartIndex + Bytes - 1 - i] = (byte)(A.Digits[i >> 2] >> ((i & 3) * 8));
			Size = Bytes;
		}
	}
}
