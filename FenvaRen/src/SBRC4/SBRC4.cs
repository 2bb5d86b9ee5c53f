/*
 * Implements the RC4 stream cipher over a TRC4Context that carries the 256-byte state permutation
 * and two keystream indices between calls. Initialize runs key scheduling through ExpandKey,
 * copies the permutation into the context and resets both indices; it must run before any Encrypt
 * or Decrypt. Each Encrypt or Decrypt call advances that shared state and XORs input bytes with
 * the next keystream bytes, so both are the same operation. Data split across several calls gives
 * the same output as one call. Unit exposes these static members through inheritance.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Xml.Serialization;

namespace SBRC4
{
	[ComVisibleAttribute(true)]
	public class __Global
	{
		/// <summary>
		/// Keeps the context's table when it already has 256 bytes, otherwise allocates one, then
		/// overwrites it with the scheduled permutation; a null, empty or over-32-byte key makes
		/// ExpandKey throw after that allocation.
		/// </summary>
		public static void Initialize(ref TRC4Context Context, byte[] Key)
		{
			byte[] table = Context.TK;
			int tableLength;
			if (table != null) {
				tableLength = table.Length;
			}
			else {
				tableLength = 0;
			}
			if (tableLength != 256) {
				Context.TK = new byte[256];
			}
			byte[] expandedKey;
			ExpandKey(Key, out expandedKey);
			// Zeroed indices start the keystream at its first byte.
			Context.L = 0;
			Context.K = 0;
			SBUtils.__Global.SBMove(expandedKey, 0, Context.TK, 0, 256);
		}
		
		/// <summary>
		/// Replaces OutBuf with a new array whenever its length differs from Size, so a caller's
		/// buffer is written in place only on an exact match; Buf must hold at least Size bytes.
		/// </summary>
		public static bool Encrypt(ref TRC4Context Context, byte[] Buf, ref byte[] OutBuf, uint Size)
		{
			bool result;
			byte[] outBuffer = OutBuf;
			int outLength;
			if (outBuffer != null) {
				outLength = outBuffer.Length;
			}
			else {
				outLength = 0;
			}
			if (outLength != (int)Size || (outLength < 0)) {
				OutBuf = new byte[Size];
			}
			// Indices come from the context so this call continues the stream where the last one
			// stopped; as bytes they wrap modulo 256, so i at 255 becomes 0.
			byte i = Context.K;
			byte j = Context.L;
			int last = (int)Size - 1;
			int index = 0;
			// Size 0 skips the loop and stores the indices back unchanged; otherwise last becomes
			// Size so the do-while stops after index Size-1.
			if (index <= last) {
				last++;
				do {
					i++;
					// One keystream step: j += TK[i], swap TK[i] and TK[j], then XOR the input
					// with TK[(TK[i]+TK[j]) mod 256]; swap holds the old TK[i], now at TK[j], so
					// its byte sum is that index.
					byte swap = Context.TK[i];
					j += swap;
					Context.TK[i] = Context.TK[j];
					Context.TK[j] = swap;
					swap += Context.TK[i];
					OutBuf[index] = (byte)(Buf[index] ^ Context.TK[swap]);
					index++;
				} while (index != last);
			}
			// Storing the indices back keeps the next call aligned; the permutation was already
			// updated in place.
			Context.L = j;
			Context.K = i;
			result = true;
			return result;
		}
		
		/// <summary>
		/// When OutSize is below InSize it puts the required size in OutSize and returns false
		/// without touching the state, e.g. OutSize 10 with InSize 16 returns false and OutSize 16;
		/// otherwise OutBuf is used as given and OutSize becomes InSize.
		/// </summary>
		public static bool Encrypt(ref TRC4Context Context, byte[] Buf, uint InSize, ref byte[] OutBuf, ref uint OutSize)
		{
			bool result;
			if (OutSize < InSize) {
				OutSize = InSize;
				result = false;
				return result;
			}
			byte i = Context.K;
			byte j = Context.L;
			int last = (int)InSize - 1;
			int index = 0;
			if (index <= last) {
				last++;
				do {
					i++;
					byte swap = Context.TK[i];
					j += swap;
					Context.TK[i] = Context.TK[j];
					Context.TK[j] = swap;
					swap += Context.TK[i];
					OutBuf[index] = (byte)(Buf[index] ^ Context.TK[swap]);
					index++;
				} while (index != last);
			}
			Context.L = j;
			Context.K = i;
			OutSize = InSize;
			result = true;
			return result;
		}
		
		/// <summary>
		/// Same steps as Encrypt, since XOR with the same keystream undoes itself; the context
		/// needs the same key and the same number of bytes already processed as at encryption.
		/// </summary>
		public static bool Decrypt(ref TRC4Context Context, byte[] Buf, ref byte[] OutBuf, uint Size)
		{
			bool result;
			byte[] outBuffer = OutBuf;
			int outLength;
			if (outBuffer != null) {
				outLength = outBuffer.Length;
			}
			else {
				outLength = 0;
			}
			if (outLength != (int)Size || (outLength < 0)) {
				OutBuf = new byte[Size];
			}
			byte i = Context.K;
			byte j = Context.L;
			int last = (int)Size - 1;
			int index = 0;
			if (index <= last) {
				last++;
				do {
					i++;
					byte swap = Context.TK[i];
					j += swap;
					Context.TK[i] = Context.TK[j];
					Context.TK[j] = swap;
					swap += Context.TK[i];
					OutBuf[index] = (byte)(Buf[index] ^ Context.TK[swap]);
					index++;
				} while (index != last);
			}
			Context.L = j;
			Context.K = i;
			result = true;
			return result;
		}
		
		/// <summary>
		/// Same contract as the size-checked Encrypt overload.
		/// </summary>
		public static bool Decrypt(ref TRC4Context Context, byte[] Buf, uint InSize, ref byte[] OutBuf, ref uint OutSize)
		{
			bool result;
			if (OutSize < InSize) {
				OutSize = InSize;
				result = false;
				return result;
			}
			byte i = Context.K;
			byte j = Context.L;
			int last = (int)InSize - 1;
			int index = 0;
			if (index <= last) {
				last++;
				do {
					i++;
					byte swap = Context.TK[i];
					j += swap;
					Context.TK[i] = Context.TK[j];
					Context.TK[j] = swap;
					swap += Context.TK[i];
					OutBuf[index] = (byte)(Buf[index] ^ Context.TK[swap]);
					index++;
				} while (index != last);
			}
			Context.L = j;
			Context.K = i;
			OutSize = InSize;
			result = true;
			return result;
		}
		
		/// <summary>
		/// Returns true and leaves the context untouched; its table is released through
		/// TRC4Context.Release.
		/// </summary>
		public static bool NFinalize(ref TRC4Context Context)
		{
			bool result = true;
			return result;
		}
		// Expansão da chave em um valor de 256 bytes
		// Não é possível usar uma chave de tamanho maior que 32 bytes
		// Usa um vetor de 256 bytes
		
		internal static void ExpandKey(byte[] Key, out byte[] ExpandedKey)
		{
			// ExpandedKey starts as the identity 0..255 and keyBytes repeats the key cyclically;
			// one pass of swaps then mixes the key into the permutation.
			int keyLength, i;
			byte[] keyBytes = new byte[256];
			try {
				byte[] keyArray = Key;
				int length;
				if (Key != null) {
					length = keyArray.Length;
				}
				else {
					length = 0;
				}
				keyLength = length;
				// The zero-length check also keeps the modulo below from dividing by zero.
				if (keyLength > 0 ? keyLength > 32 : true) {
					throw (new SBUtils.EElEncryptionError("Invalid key size"));
				}
				ExpandedKey = new byte[256];
				i = 0;
				// Unrolled by eight; 256 is a multiple of eight, so i ends at exactly 256. A
				// 5-byte key gives keyBytes[7] = Key[2], since 7 mod 5 is 2.
				do {
					ExpandedKey[i] = (byte)i;
					keyBytes[i] = Key[i % keyLength];
					ExpandedKey[i + 1] = (byte)(i + 1);
					keyBytes[i + 1] = Key[(i + 1) % keyLength];
					ExpandedKey[i + 2] = (byte)(i + 2);
					keyBytes[i + 2] = Key[(i + 2) % keyLength];
					ExpandedKey[i + 3] = (byte)(i + 3);
					keyBytes[i + 3] = Key[(i + 3) % keyLength];
					ExpandedKey[i + 4] = (byte)(i + 4);
					keyBytes[i + 4] = Key[(i + 4) % keyLength];
					ExpandedKey[i + 5] = (byte)(i + 5);
					keyBytes[i + 5] = Key[(i + 5) % keyLength];
					ExpandedKey[i + 6] = (byte)(i + 6);
					keyBytes[i + 6] = Key[(i + 6) % keyLength];
					ExpandedKey[i + 7] = (byte)(i + 7);
					keyBytes[i + 7] = Key[(i + 7) % keyLength];
					i += 8;
				} while (i <= 255);
			}
			catch (Exception ) {
				throw;
			}
			i = 0;
			int j = 0;
			do {
				// j adds the current permutation byte and key byte, then truncates to a byte, e.g.
				// 200 + 100 + 30 = 330 becomes 74, so it always indexes within 0..255.
				j = j + ExpandedKey[i] + keyBytes[i];
				j = (byte)j;
				// Swapping rather than overwriting keeps ExpandedKey a permutation of 0..255.
				byte swap = ExpandedKey[i];
				ExpandedKey[i] = ExpandedKey[j];
				ExpandedKey[j] = swap;
				j = j + ExpandedKey[i + 1] + keyBytes[i + 1];
				j = (byte)j;
				swap = ExpandedKey[i + 1];
				ExpandedKey[i + 1] = ExpandedKey[j];
				ExpandedKey[j] = swap;
				j = j + ExpandedKey[i + 2] + keyBytes[i + 2];
				j = (byte)j;
				swap = ExpandedKey[i + 2];
				ExpandedKey[i + 2] = ExpandedKey[j];
				ExpandedKey[j] = swap;
				j = j + ExpandedKey[i + 3] + keyBytes[i + 3];
				j = (byte)j;
				swap = ExpandedKey[i + 3];
				ExpandedKey[i + 3] = ExpandedKey[j];
				ExpandedKey[j] = swap;
				j = j + ExpandedKey[i + 4] + keyBytes[i + 4];
				j = (byte)j;
				swap = ExpandedKey[i + 4];
				ExpandedKey[i + 4] = ExpandedKey[j];
				ExpandedKey[j] = swap;
				j = j + ExpandedKey[i + 5] + keyBytes[i + 5];
				j = (byte)j;
				swap = ExpandedKey[i + 5];
				ExpandedKey[i + 5] = ExpandedKey[j];
				ExpandedKey[j] = swap;
				j = j + ExpandedKey[i + 6] + keyBytes[i + 6];
				j = (byte)j;
				swap = ExpandedKey[i + 6];
				ExpandedKey[i + 6] = ExpandedKey[j];
				ExpandedKey[j] = swap;
				j = j + ExpandedKey[i + 7] + keyBytes[i + 7];
				j = (byte)j;
				swap = ExpandedKey[i + 7];
				ExpandedKey[i + 7] = ExpandedKey[j];
				ExpandedKey[j] = swap;
				i += 8;
			} while (i <= 255);
		}
	}
	/// <summary>
	/// Exposes the RC4 functions under the Unit name.
	/// </summary>
	[ComVisibleAttribute(true)]
	public class Unit : __Global
	{
	}
	/// <summary>
	/// Being a struct, it is passed by ref so index and table updates reach the caller.
	/// </summary>
	[ComVisibleAttribute(true)]
	public struct TRC4Context
	{
		/// <summary>
		/// Holds j from the cipher loop.
		/// </summary>
		public byte L;
		/// <summary>
		/// Holds i, incremented before each byte.
		/// </summary>
		public byte K;
		/// <summary>
		/// Permutation changed in place by every Encrypt and Decrypt call.
		/// </summary>
		public byte[] TK;
		public void Initialize()
		{
			L = 0;
			K = 0;
			TK = new byte[256];
		}
		/// <summary>
		/// Leaves L and K unchanged.
		/// </summary>
		public void Release()
		{
			SBUtils.__Global.ReleaseArray(ref TK);
		}
	}
}
