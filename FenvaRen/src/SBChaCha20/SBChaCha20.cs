/*
 * Implements the ChaCha20 stream cipher and a ChaCha20 plus Poly1305 authenticated encryption
 * scheme. ChaCha20Block builds the 16-word state from constants, key, counter and nonce, then
 * mixes it through InnerBlock to produce one 64-byte keystream block. ChaCha20Encrypt XORs the
 * message with blocks at successive counter values. The AEAD routines take the Poly1305 key from
 * the counter-0 block and encrypt from counter 1. They then authenticate a byte string built in
 * one of three layouts chosen by the mode. Decryption is the same XOR, and it only runs after the
 * tag check passes.
 */
using System.Runtime.CompilerServices;

namespace SBChaCha20
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class __Global
	{
		public const int TChaCha20KeySize = 32;

		public const int TChaCha20NonceSize = 12;

		public const int TChaCha20StateSize = 16;

		/// <summary>
		/// The four fixed words that fill state positions 0 to 3 before the key, counter and nonce.
		/// </summary>
		internal const int ChaCha = 1634760805;

		internal const int ChaCha1 = 857760878;

		internal const int ChaCha2 = 2036477234;

		internal const int ChaCha3 = 1797285236;

		/// <summary>
		/// The first four calls mix the columns of the 4x4 word grid (0,4,8,12 and so on), and the
		/// last four mix its diagonals. ChaCha20Block calls this ten times, which gives twenty
		/// rounds.
		/// </summary>
		public static void InnerBlock(ref uint[] State)
		{
			QuarterRound(0, 4, 8, 12, ref State);
			QuarterRound(1, 5, 9, 13, ref State);
			QuarterRound(2, 6, 10, 14, ref State);
			QuarterRound(3, 7, 11, 15, ref State);
			QuarterRound(0, 5, 10, 15, ref State);
			QuarterRound(1, 6, 11, 12, ref State);
			QuarterRound(2, 7, 8, 13, ref State);
			QuarterRound(3, 4, 9, 14, ref State);
        }
		/// <summary>
		/// Key and Nonce are not length-checked here; callers validate them to 32 and 12 bytes.
		/// </summary>
		public static byte[] ChaCha20Block(byte[] Key, byte[] Nonce, uint Counter)
		{
			 uint[] state = new uint[TChaCha20StateSize]; uint[] ChaChaState = new uint[TChaCha20StateSize];
			state[0] = ChaCha;
			state[1] = ChaCha1;
			state[2] = ChaCha2;
			state[3] = ChaCha3;
			state[4] = SBUtils.__Global.GetDWordLEFromByteArray(Key, 0);
			state[5] = SBUtils.__Global.GetDWordLEFromByteArray(Key, 4);
			state[6] = SBUtils.__Global.GetDWordLEFromByteArray(Key, 8);
			state[7] = SBUtils.__Global.GetDWordLEFromByteArray(Key, 12);
			// Word 8 comes from byte offset 16, which is the value of TChaCha20StateSize.
			state[8] = SBUtils.__Global.GetDWordLEFromByteArray(Key, TChaCha20StateSize);
			state[9] = SBUtils.__Global.GetDWordLEFromByteArray(Key, 20);
			state[10] = SBUtils.__Global.GetDWordLEFromByteArray(Key, 24);
			state[11] = SBUtils.__Global.GetDWordLEFromByteArray(Key, 28);
			// The block counter sits in word 12, between the key words and the three nonce words.
			state[12] = Counter;
			state[13] = SBUtils.__Global.GetDWordLEFromByteArray(Nonce, 0);
			state[14] = SBUtils.__Global.GetDWordLEFromByteArray(Nonce, 4);
			state[15] = SBUtils.__Global.GetDWordLEFromByteArray(Nonce, 8);
			{var _ = 15;int i = 0; if (i <= _) do
			{
				// The mixing works on a copy because the untouched input state is needed for the
				// final addition.
				ChaChaState[i] = state[i];
				i++;
			} while (i != _ + 1);}
			{var _ = 10;int i = 1; if (i <= _) do
			{
				InnerBlock(ref ChaChaState);
				i++;
			} while (i != _ + 1);}
			{var _ = 15;int i = 0; if (i <= _) do
			{
				// Adding the input state back makes the output irreversible. uint addition wraps
				// modulo 2^32 in C#'s default unchecked context.
				state[i] = state[i] + ChaChaState[i];
				i++;
			} while (i != _ + 1);}
			byte [] result = null;
			SBUtils.__Global.SetLength(ref result, 64);
			{var _ = 15;int i = 0; if (i <= _) do
			{
				// Each word is written little-endian, so word i fills bytes 4*i to 4*i+3 of the
				// 64-byte output.
				SBUtils.__Global.GetByteArrayFromDWordLE(state[i], result, i * 4);
				i++;
			} while (i != _ + 1);}
			return result;
		}
		
		public static byte[] ChaCha20Encrypt(byte[] Key, byte[] Nonce, uint Counter, byte[] Msg, int MsgSize)
		{
			byte[] Temp = null; int blockCnt; byte[] result = null;
			if ((Key != null ? Key.Length : 0) != TChaCha20KeySize)
			throw new SBUtils.EElBasicCryptoError("Wrong ChaCha20 key size");
			if ((Nonce != null ? Nonce.Length : 0) != TChaCha20NonceSize)
			throw new SBUtils.EElBasicCryptoError("Wrong ChaCha20 nonce size");
			// Example: MsgSize 150 gives blockCnt 2. The full blocks use Counter and Counter+1,
			// and the 22-byte tail uses Counter+2. With MsgSize under 64, the bound is -1 and the
			// loop body never runs.
			blockCnt = MsgSize / 64;
			SBUtils.__Global.SetLength(ref Temp, 64);
			SBUtils.__Global.SetLength(ref result, MsgSize);
			{var _ = blockCnt - 1;int k = 0; if (k <= _) do
			{
				// Counter+k is computed in uint and wraps past 0xFFFFFFFF instead of carrying into
				// the nonce.
				byte[] key_str = ChaCha20Block(Key, Nonce, (uint)((uint)Counter + (uint)k));
				SBUtils.__Global.SBMove(Msg, k * 64, Temp, 0, 64);
				for (int i = 0; i < 64; i++)
				{
					result[k * 64 + i] = (byte)(key_str[i] ^ Temp[i]);
				}
				k++;
			} while (k != _ + 1);}
			if (MsgSize % 64 != 0)
			{
				byte[] key_str = ChaCha20Block(Key, Nonce, (uint)((uint)Counter + (uint)blockCnt));
				// Only tailLen bytes of the last keystream block are used; the rest is discarded.
				int tailLen = MsgSize - blockCnt * 64; SBUtils.__Global.SetLength(ref Temp, tailLen); SBUtils.__Global.SBMove(Msg, blockCnt * 64, Temp, 0, tailLen);
				for (int i = 0; i < tailLen; i++)
				{
					result[blockCnt * 64 + i] = (byte)(key_str[i] ^ Temp[i]);
				}
			}
			// The result is always exactly MsgSize bytes; MsgSize 0 gives an empty array.
			return result;
        }
		public static byte[] ChaCha20Decrypt(byte[] Key, byte[] Nonce, uint Counter, byte[] Msg, int MsgSize)
		{
			// XOR with the same keystream undoes itself, so decryption reuses encryption
			// unchanged.
			return ChaCha20Encrypt(Key, Nonce, Counter, Msg, MsgSize);
		}
		
		public static byte[] Poly1305KeyGen(byte[] Key, byte[] Nonce)
		{
			if ((Key != null ? Key.Length : 0) != TChaCha20KeySize)
			throw new SBUtils.EElBasicCryptoError("Wrong ChaCha20 key size");
			if ((Nonce != null ? Nonce.Length : 0) != TChaCha20NonceSize)
			throw new SBUtils.EElBasicCryptoError("Wrong ChaCha20 nonce size");
			 // The one-time Poly1305 key is the first 32 bytes of the block at counter 0. That is
			 // why the AEAD routines encrypt starting at counter 1.
			 byte [] Temp = ChaCha20Block(Key, Nonce, 0); byte[] Result = null; SBUtils.__Global.SetLength(ref Result, TChaCha20KeySize);
			{var _ = 31;int i = 0; if (i <= _) do
			{
				Result[i] = Temp[i];
				i++;
			} while (i != _ + 1);}
			return Result;
		}
		public static byte[] AEADEncrypt(byte[] Key, byte[] Nonce, byte[] Msg, int MsgSize, byte[] AAD, SBPoly1305.TSBPoly1305Mode Mode, ref byte[] Tag)
		{
			byte[] AEADData = null; int padLen; byte[] result = null; 
			 // The message is encrypted first because every mode authenticates the ciphertext, not
			 // the plaintext.
			 byte [] PolyKey = Poly1305KeyGen(Key, Nonce); byte[] XoredBlock = ChaCha20Encrypt(Key, Nonce, 1, Msg, MsgSize); uint auth_len;
			int aadLen = AAD != null ? AAD.Length : 0;
			// OpenSSH mode authenticates just AAD followed by ciphertext, with no padding or
			// length fields.
			if (Mode == SBPoly1305.TSBPoly1305Mode.pmOpenSSH)
			{
				SBUtils.__Global.SetLength(ref AEADData, aadLen); SBUtils.__Global.SBMove(AAD, 0, AEADData, 0, aadLen);
				auth_len = (uint)AEADData.Length;
				SBUtils.__Global.SetLength(ref AEADData, (int)auth_len + XoredBlock.Length); SBUtils.__Global.SBMove(XoredBlock, 0, AEADData, (int)auth_len, XoredBlock.Length);
			}
			else if (Mode == SBPoly1305.TSBPoly1305Mode.pmSSL)
			{
				SBUtils.__Global.SetLength(ref AEADData, aadLen); SBUtils.__Global.SBMove(AAD, 0, AEADData, 0, aadLen);
				auth_len = (uint)AEADData.Length;
				// SSL mode writes the AAD length as 8 little-endian bytes straight after the AAD.
				// The ciphertext and its own 8-byte length follow.
				SBUtils.__Global.SetLength(ref AEADData, (int)auth_len + 8); SBUtils.__Global.GetByteArrayFromInt64LE(aadLen, AEADData, (int)auth_len);
				SBUtils.__Global.SetLength(ref AEADData, (int)auth_len + XoredBlock.Length + 8); SBUtils.__Global.SBMove(XoredBlock, 0, AEADData, (int)auth_len + 8, XoredBlock.Length);
                auth_len = (uint)AEADData.Length;
				SBUtils.__Global.SetLength(ref AEADData, (int)auth_len + 8); SBUtils.__Global.GetByteArrayFromInt64LE(XoredBlock.Length, AEADData, (int)auth_len);
			}
			else 
			{
				// The default layout pads AAD and ciphertext with zeros to 16-byte boundaries,
				// then appends both lengths as 8-byte little-endian values. Example: a 12-byte AAD
				// gets 4 pad bytes, and a 150-byte ciphertext gets 10. With the 16 length bytes
				// the total is 16 + 160 + 16 = 192.
				if (aadLen % TChaCha20StateSize != 0)
				{
					padLen = TChaCha20StateSize - aadLen % TChaCha20StateSize;
					SBUtils.__Global.SetLength(ref AEADData, aadLen + padLen); SBUtils.__Global.SBMove(AAD, 0, AEADData, 0, aadLen); SBUtils.__Global.FillByteArray(AEADData, aadLen, padLen, (byte)(0));
				}
				else
				{
					SBUtils.__Global.SetLength(ref AEADData, aadLen); SBUtils.__Global.SBMove(AAD, 0, AEADData, 0, aadLen);
				}
				auth_len = (uint)AEADData.Length;
				if (XoredBlock.Length % TChaCha20StateSize != 0)
				{
					padLen = TChaCha20StateSize - XoredBlock.Length % TChaCha20StateSize;
					SBUtils.__Global.SetLength(ref AEADData, (int)auth_len + XoredBlock.Length + padLen); SBUtils.__Global.SBMove(XoredBlock, 0, AEADData, (int)auth_len, XoredBlock.Length); SBUtils.__Global.FillByteArray(AEADData, (int)auth_len + XoredBlock.Length, padLen, (byte)(0));
				}
				else
				{
					SBUtils.__Global.SetLength(ref AEADData, (int)auth_len + XoredBlock.Length); SBUtils.__Global.SBMove(XoredBlock, 0, AEADData, (int)auth_len, XoredBlock.Length);
				}
				auth_len = (uint)AEADData.Length;
				SBUtils.__Global.SetLength(ref AEADData, (int)auth_len + 16); SBUtils.__Global.GetByteArrayFromInt64LE(aadLen, AEADData, (int)auth_len); SBUtils.__Global.GetByteArrayFromInt64LE(XoredBlock.Length, AEADData, (int)auth_len + 8);
			}
			SBUtils.__Global.SetLength(ref result, XoredBlock.Length); SBUtils.__Global.SBMove(XoredBlock, 0, result, 0, XoredBlock.Length);
			// The tag goes out through Tag, while the return value carries the ciphertext.
			Tag = SBPoly1305.__Global.GeneratePoly1305(PolyKey, AEADData);			
			return result;
		}		
		public static bool AEADDecrypt(byte[] Key, byte[] Nonce, byte[] EMsg, int EMsgSize, byte[] AAD, byte[] Tag, SBPoly1305.TSBPoly1305Mode Mode, ref byte[] DMsg)
		{
			// The authenticated data is rebuilt exactly as in AEADEncrypt, using EMsg and EMsgSize
			// in place of the fresh ciphertext, so that matching inputs yield the same tag.
			byte[] AEADData = null; byte[] OutTag = new byte[TChaCha20StateSize]; int padLen; uint auth_len;
			 byte [] PolyKey = Poly1305KeyGen(Key, Nonce);
			int aadLen = AAD != null ? AAD.Length : 0;
			if (Mode == SBPoly1305.TSBPoly1305Mode.pmOpenSSH)
			{
				SBUtils.__Global.SetLength(ref AEADData, aadLen); SBUtils.__Global.SBMove(AAD, 0, AEADData, 0, aadLen);
				auth_len = (uint)AEADData.Length;
				SBUtils.__Global.SetLength(ref AEADData, (int)auth_len + EMsgSize); SBUtils.__Global.SBMove(EMsg, 0, AEADData, (int)auth_len, EMsgSize);
			}
			else if (Mode == SBPoly1305.TSBPoly1305Mode.pmSSL)
			{
				SBUtils.__Global.SetLength(ref AEADData, aadLen); SBUtils.__Global.SBMove(AAD, 0, AEADData, 0, aadLen);
				auth_len = (uint)AEADData.Length;
				SBUtils.__Global.SetLength(ref AEADData, (int)auth_len + 8); SBUtils.__Global.GetByteArrayFromInt64LE(aadLen, AEADData, (int)auth_len);
				SBUtils.__Global.SetLength(ref AEADData, (int)auth_len + EMsgSize + 8); SBUtils.__Global.SBMove(EMsg, 0, AEADData, (int)auth_len + 8, EMsgSize);
				auth_len = (uint)AEADData.Length;
				SBUtils.__Global.SetLength(ref AEADData, (int)auth_len + 8); SBUtils.__Global.GetByteArrayFromInt64LE(EMsgSize, AEADData, (int)auth_len);
			}
			else 
			{
				if (aadLen % TChaCha20StateSize != 0)
				{
					padLen = TChaCha20StateSize - aadLen % TChaCha20StateSize;
					SBUtils.__Global.SetLength(ref AEADData, aadLen + padLen); SBUtils.__Global.SBMove(AAD, 0, AEADData, 0, aadLen); SBUtils.__Global.FillByteArray(AEADData, aadLen, padLen, (byte)(0));
				}
				else
				{
					SBUtils.__Global.SetLength(ref AEADData, aadLen); SBUtils.__Global.SBMove(AAD, 0, AEADData, 0, aadLen);
				}
				auth_len = (uint)AEADData.Length;
				if (EMsgSize % TChaCha20StateSize != 0)
				{
					padLen = TChaCha20StateSize - EMsgSize % TChaCha20StateSize;
					SBUtils.__Global.SetLength(ref AEADData, (int)auth_len + EMsgSize + padLen); SBUtils.__Global.SBMove(EMsg, 0, AEADData, (int)auth_len, EMsgSize); SBUtils.__Global.FillByteArray(AEADData, (int)auth_len + EMsgSize, padLen, (byte)(0));
				}
				else
				{
					SBUtils.__Global.SetLength(ref AEADData, (int)auth_len + EMsgSize); SBUtils.__Global.SBMove(EMsg, 0, AEADData, (int)auth_len, EMsgSize);
				}
				auth_len = (uint)AEADData.Length;
				SBUtils.__Global.SetLength(ref AEADData, (int)auth_len + 16); SBUtils.__Global.GetByteArrayFromInt64LE(aadLen, AEADData, (int)auth_len); SBUtils.__Global.GetByteArrayFromInt64LE(EMsgSize, AEADData, (int)auth_len + 8);
			}
			OutTag = SBPoly1305.__Global.GeneratePoly1305(PolyKey, AEADData);
			// All 16 bytes are compared even after a mismatch is found. Tag must hold at least 16
			// bytes, or indexing it throws IndexOutOfRangeException.
			bool result = true; {var _ = 15;int i = 0; if (i <= _) do
			{
				if (OutTag[i] != Tag[i])
				{
					result = false;
				}
				i++;
			} while (i != _ + 1);}
			if (result)
			{
				// Decryption happens only after authentication succeeds, so unverified plaintext
				// is never produced.
				DMsg = ChaCha20Decrypt(Key, Nonce, 1, EMsg, EMsgSize);
			}
			else
			{
				// On a tag mismatch DMsg is emptied and false is returned; no exception is raised.
				SBUtils.__Global.SetLength(ref DMsg, 0);
			}
			return result;
        }
	}

	/// <summary>
	/// Empty subclass that exposes the static members of __Global under the name Unit.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : SBChaCha20.__Global
	{
	}
}
