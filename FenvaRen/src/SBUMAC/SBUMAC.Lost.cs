// Lost parts of SBUMAC, written anew after RFC 4418 (UMAC): word readers, the 64-bit polynomial
// step, NH over a whole block and NH finalization, the PDF context and UHASH key setup.
using System.Numerics;

namespace SBUMAC
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public struct TPDFContext
	{
		internal byte[] Cache;
		internal byte[] Nonce;
		internal uint[] PRF_Key;
	}

	public partial class __Global
	{
		/// <summary>Little-endian word number Idx of Buf.</summary>
		internal static uint Get_UINT32(byte[] Buf, int Idx)
		{
			return Get_UINT32(Buf, 0, Idx);
		}

		/// <summary>Little-endian word number Idx, counted from byte Offset.</summary>
		internal static uint Get_UINT32(byte[] Buf, int Offset, int Idx)
		{
			int i = Offset + Idx * sizeof_UINT32;
			return (uint)(Buf[i] | (Buf[i + 1] << 8) | (Buf[i + 2] << 16) | (Buf[i + 3] << 24));
		}

		internal static ulong Get_UINT64(byte[] Buf, int Idx)
		{
			return ((ulong)Get_UINT32(Buf, 0, Idx * 2 + 1) << 32) | Get_UINT32(Buf, 0, Idx * 2);
		}

		internal static ulong SwapUInt64(ulong V)
		{
			return ((ulong)SBUtils.__Global.SwapUInt32((uint)V) << 32) | SBUtils.__Global.SwapUInt32((uint)(V >> 32));
		}

		static readonly BigInteger P64 = new BigInteger(p64);

		/// <summary>One step of the polynomial hash: (Cur * Key + Data) mod p64.</summary>
		internal static ulong Poly64(ulong Cur, ulong Key, ulong Data)
		{
			return (ulong)((new BigInteger(Cur) * Key + Data) % P64);
		}

		/// <summary>
		/// NH of one block that is already padded (Padded_Len bytes from StartIndex); Result gets
		/// one 64-bit value per stream, the hash of Unpadded_Len bytes.
		/// </summary>
		internal static void NH(ref TNHContext HC, byte[] Buf, uint StartIndex, uint Padded_Len, uint Unpadded_Len, ref byte[] Result, int UMAC_OutputLen)
		{
			int Streams = UMAC_OutputLen >> 2;
			ulong[] State = new ulong[Streams];
			for (int i = 0; i < Streams; i++)
				State[i] = (ulong)Unpadded_Len << 3;
			NH_Aux(HC.NH_Key, 0, Buf, StartIndex, ref State, Padded_Len, UMAC_OutputLen);
			for (int i = 0; i < Streams; i++)
				Save_UINT64(ref Result, i, State[i]);
		}

		/// <summary>
		/// Hashes what is left in the buffer (zero-padded to L1_PAD_BOUNDARY), writes the NH
		/// result per stream and resets the context.
		/// </summary>
		internal static void NH_Final(ref TNHContext HC, ref byte[] Result, int UMAC_OutputLen)
		{
			if (HC.Next_Data_Empty != 0)
			{
				int NH_Len = (HC.Next_Data_Empty + (L1_PAD_BOUNDARY - 1)) & ~(L1_PAD_BOUNDARY - 1);
				for (int i = HC.Next_Data_Empty; i < NH_Len; i++)
					HC.Data[i] = 0;
				NH_Transform(ref HC, HC.Data, 0, (uint)NH_Len, (uint)UMAC_OutputLen);
				HC.Bytes_Hashed += HC.Next_Data_Empty;
			}
			else if (HC.Bytes_Hashed == 0)
			{
				for (int i = 0; i < L1_PAD_BOUNDARY; i++)
					HC.Data[i] = 0;
				NH_Transform(ref HC, HC.Data, 0, L1_PAD_BOUNDARY, (uint)UMAC_OutputLen);
			}
			ulong NBits = (ulong)HC.Bytes_Hashed << 3;
			for (int i = 0; i < (UMAC_OutputLen >> 2); i++)
				Save_UINT64(ref Result, i, HC.State[i] + NBits);
			NH_Reset(ref HC);
		}
	}

	public partial class TElUMAC
	{
		/// <summary>Derives the NH, polynomial and inner-product keys from the AES key.</summary>
		protected internal void UHASH_Init(uint[] PRF_Key)
		{
			__Global.NH_Init(ref fHash.Hash, PRF_Key);
			byte[] Buf = new byte[(8 * fStreams + 4) * 8];
			__Global.KDF(ref Buf, PRF_Key, 2, Buf.Length);
			for (int i = 0; i < fStreams; i++)
			{
				ulong K = 0;
				for (int j = 0; j < 8; j++)
					K = (K << 8) | Buf[24 * i + j];
				fHash.Poly_Key_8[i] = K & 0x01FFFFFF01FFFFFFUL;
				fHash.Poly_Accum[i] = 1;
			}
			__Global.KDF(ref Buf, PRF_Key, 3, Buf.Length);
			for (int i = 0; i < fStreams; i++)
				for (int k = 0; k < 4; k++)
				{
					ulong K = 0;
					for (int j = 0; j < 8; j++)
						K = (K << 8) | Buf[(8 * i + 4 + k) * 8 + j];
					fHash.IP_Keys[4 * i + k] = K % __Global.p36;
				}
			__Global.KDF(ref fHash.IP_Trans, PRF_Key, 4, fStreams * 4);
			__Global.Endian_Convert_if_LE_4(ref fHash.IP_Trans, 0, fStreams);
		}
	}
}
