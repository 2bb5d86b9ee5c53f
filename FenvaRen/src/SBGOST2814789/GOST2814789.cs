/*
 * Provides a GOST 28147-89 style block cipher, TElGOST, with ECB, OFB, CFB and CBC modes and a
 * MAC, plus 32-byte key wrap and unwrap built on it. Each static helper creates a TElGOST, sets
 * key, IV and mode, processes a whole buffer in one call, and frees the cipher in a finally block.
 * Inside TElGOST, Reset loads the working register fWork_IV from the IV. Encrypt_Block and
 * Decrypt_Block pass the data through the base Convert_Data with the per-block routine that Mode
 * selects. The MAC path XORs each 8-byte block into that same register. The stream methods read 16
 * KiB chunks and feed them to the same block entry points.
 */
using System;
using System.IO;
using SBUtils;
namespace SBGOST2814789 {

[System.Runtime.InteropServices.ComVisible(true)]
public partial class __Global {
	// GOST2814789
	public const int GOSTMode_ECB = 0;
	public const int GOSTMode_OFB = 1;
	public const int GOSTMode_CFB = 2;
	public const int GOSTMode_CBC = 3;
	// GOST2814789IMIT
	internal const int c_GOST_BlockSize_1 = 7;
	// GOST2814789Wrap
	internal const int C1 = 0x01010104, C2 = 0x01010101;
	
    /// <summary>
    /// Wraps a 32-byte key: it returns a 4-byte MAC of the plaintext CEK, keyed by KEK with UKM as
    /// IV, and the CEK encrypted under KEK in ECB mode.
    /// </summary>
    public static bool KeyWrap28147(byte[] UKM, byte[] CEK, byte[] KEK, ref byte[] WCEK, ref int WCEKSize, ref byte[] CEK_MAC, ref int CEKMACSize) 
	{
		bool result;
		byte[] MAC = null;
		byte[] Work = null;
		
		SBUtils.__Global.SetLength(ref MAC, 0);
		SBUtils.__Global.SetLength(ref Work, 0);
		
		// Wrong input lengths report zero sizes. Null inputs count as length 0, so they fail here
		// too.
		if (((UKM == null) ? 0 : UKM.Length) != 8 || ((CEK == null) ? 0 : CEK.Length) != 32 || ((KEK == null) ? 0 : KEK.Length) != 32) 
		{
			WCEKSize = 0;CEKMACSize = 0;
			result = false;
			return result;
		}
		
		// On entry the two sizes give the room the caller has. If they are too small, the call
		// returns false with the required 32 and 4 set, so a caller can size its buffers and call
		// again.
		if (WCEKSize < 32 || CEKMACSize < 4) 
		{
			WCEKSize = 32;CEKMACSize = 4;
			result = false;
			return result;
		}
		
		// The MAC covers the plaintext key, so unwrap can check it only after decrypting.
		MAC = gost28147IMIT(UKM, KEK, CEK);
		Work = EncryptECB(KEK, CEK);
		
		// Only the first 4 bytes of the MAC are kept, which matches the 32-bit length that
		// gost28147IMIT requests.
		SBUtils.__Global.SBMove(MAC, 0, CEK_MAC, 0, 4);
		SBUtils.__Global.SBMove(Work, 0, WCEK, 0, 32);
		WCEKSize = 32;
		CEKMACSize = 4;
		
		result = true;
		return result;
	}
	
    /// <summary>
    /// Reverses KeyWrap28147. It decrypts WCEK in ECB mode under KEK, recomputes the MAC over the
    /// result with UKM as IV, and writes CEK only if that MAC equals CEK_MAC.
    /// </summary>
    public static bool KeyUnwrap28147(byte[] UKM, byte[] WCEK, byte[] KEK, byte[] CEK_MAC, ref byte[] CEK, ref int CEKSize) 
	{
		bool result;
		byte[] MAC = null;
		byte[] Work = null;
		
		SBUtils.__Global.SetLength(ref MAC, 0);
		SBUtils.__Global.SetLength(ref Work, 0);
		
		if (((UKM == null) ? 0 : UKM.Length) != 8 || ((WCEK == null) ? 0 : WCEK.Length) != 32 || ((CEK_MAC == null) ? 0 : CEK_MAC.Length) != 4) 
		{
			result = false;
			CEKSize = 0;
			return result;
		}
		
		// Too small an output gives false with CEKSize set to the 32 bytes needed.
		if (CEKSize < 32) 
		{
			result = false;
			CEKSize = 32;
			return result;
		}
		
		Work = DecryptECB(KEK, WCEK);
		MAC = gost28147IMIT(UKM, KEK, Work);
		
		// The key is copied out only when the MACs match. On a mismatch, CEK is left untouched and
		// CEKSize is 0.
		if (!SBUtils.__Global.CompareMem(MAC, CEK_MAC)) 
		{
			result = false;
			CEKSize = 0;
			return result;
		}
		
		SBUtils.__Global.SBMove(Work, 0, CEK, 0, 32);
		CEKSize = 32;
		
		result = true;
		return result;
	}
	
    /// <summary>
    /// Same steps as KeyWrap28147, but both the MAC and the encryption use a key diversified from
    /// KEK with UKM, not KEK itself.
    /// </summary>
    public static bool KeyWrapCryptoPro(byte[] UKM, byte[] CEK, byte[] KEK, ref byte[] WCEK, ref int WCEKSize, ref byte[] CEK_MAC, ref int CEKMACSize) 
	{
		bool result;
		byte[] MAC = null;
		byte[] Work = null;
		byte[] KEK_Diver = null;
		
		SBUtils.__Global.SetLength(ref MAC, 0);
		SBUtils.__Global.SetLength(ref Work, 0);
		SBUtils.__Global.SetLength(ref KEK_Diver, 0);
		
		if (((UKM == null) ? 0 : UKM.Length) != 8 || ((CEK == null) ? 0 : CEK.Length) != 32 || ((KEK == null) ? 0 : KEK.Length) != 32) 
		{
			WCEKSize = 0;CEKMACSize = 0;
			result = false;
			return result;
		}
		
		if (WCEKSize < 32 || CEKMACSize < 4) 
		{
			WCEKSize = 32;CEKMACSize = 4;
			result = false;
			return result;
		}
		
		// The diversified-key buffer is set to 32 bytes, and its size is passed by reference with
		// the value 32 before the diversify call.
		SBUtils.__Global.SetLength(ref KEK_Diver, 32);
		int WCEKSize_l = 32;
		if (!KeyDiversifyCryptoPro(UKM, KEK, ref KEK_Diver, ref WCEKSize_l)) 
		{
			WCEKSize = 0;CEKMACSize = 0;
			result = false;
			return result;
		}

		// UKM serves twice: it diversifies the key and it is the IV of the MAC.
		MAC = gost28147IMIT(UKM, KEK_Diver, CEK);
		Work = EncryptECB(KEK_Diver, CEK);
		
		SBUtils.__Global.SBMove(MAC, 0, CEK_MAC, 0, 4);
		SBUtils.__Global.SBMove(Work, 0, WCEK, 0, 32);
		WCEKSize = 32;
		CEKMACSize = 4;
		
		result = true;
		return result;
	}
	
	/// <summary>
	/// Reverses KeyWrapCryptoPro with the same diversified key. A failed diversification or a MAC
	/// mismatch gives false and CEKSize 0.
	/// </summary>
	public static bool KeyUnwrapCryptoPro(byte[] UKM, byte[] WCEK, byte[] KEK, byte[] CEK_MAC, ref byte[] CEK, ref int CEKSize) 
	{
		bool result;
		byte[] MAC = null;
		byte[] Work = null;
		byte[] KEK_Diver = null;
		
		SBUtils.__Global.SetLength(ref MAC, 0);
		SBUtils.__Global.SetLength(ref Work, 0);
		SBUtils.__Global.SetLength(ref KEK_Diver, 0);
		
		if (((UKM == null) ? 0 : UKM.Length) != 8 || ((WCEK == null) ? 0 : WCEK.Length) != 32 || ((CEK_MAC == null) ? 0 : CEK_MAC.Length) != 4) 
		{
			result = false;
			CEKSize = 0;
			return result;
		}
		
		if (CEKSize < 32) 
		{
			result = false;
			CEKSize = 32;
			return result;
		}
		
		SBUtils.__Global.SetLength(ref KEK_Diver, 32);
		int WCEKSize_l = 32;
		if (!KeyDiversifyCryptoPro(UKM, KEK, ref KEK_Diver, ref WCEKSize_l)) 
		{
			CEKSize = 0;
			result = false;
			return result;
		}
		
		Work = DecryptECB(KEK_Diver, WCEK);
		MAC = gost28147IMIT(UKM, KEK_Diver, Work);
		
		if (!SBUtils.__Global.CompareMem(MAC, CEK_MAC)) 
		{
			result = false;
			CEKSize = 0;
			return result;
		}
		
		SBUtils.__Global.SBMove(Work, 0, CEK, 0, 32);
		CEKSize = 32;
		
		result = true;
		return result;
	}
	
	/// <summary>
	/// Computes a 4-byte MAC of all of D under key K, with IV as the starting register. The
	/// register is loaded by Reset, so IV must be set before it is called.
	/// </summary>
	public static byte[] gost28147IMIT(byte[] IV, byte[] K, byte[] D) {
		byte[] result = SBUtils.__Global.EmptyArray();
		TElGOST IMIT_Cipher = new TElGOST();
		try {
			IMIT_Cipher.Key = K;
			IMIT_Cipher.IV = IV;
			IMIT_Cipher.Reset();
			IMIT_Cipher.MAC_Block(D, 0, (D == null) ? 0 : D.Length);
			SBUtils.__Global.SetLength(ref result, 4);
			// A 32-bit request gives M = 4 and R = 0 in MAC_Finalize, so the result is the first 4
			// bytes of the register.
			IMIT_Cipher.MAC_Finalize(32, out result);
		}
		finally {

			// FreeAndNil takes its argument by reference as object, so the cipher goes through an
			// object temporary and is cast back.
			object tempVarIMIT_Cipher = IMIT_Cipher;
			SBUtils.__Global.FreeAndNil(ref tempVarIMIT_Cipher);

			IMIT_Cipher = (TElGOST)tempVarIMIT_Cipher;
		}
		return result;
	}
	
	internal static byte[] EncryptECB(byte[] K, byte[] D) {
		byte[] result = SBUtils.__Global.EmptyArray();
		// ECB works only on whole 8-byte blocks, so a length that is not a multiple of 8 returns
		// the empty array. For example, 32 gives 32 & 7 = 0 and is encrypted, while 30 gives 6 and
		// is refused.
		if (((D == null) ? 0 : D.Length & 0x7) != 0) 
			return result;
		TElGOST Cipher = new TElGOST();
		try {
			Cipher.Key = K;
			Cipher.Mode = GOSTMode_ECB;
			SBUtils.__Global.SetLength(ref result, (D == null) ? 0 : D.Length);
			Cipher.EncryptBuf(D, ref result);
		}
		finally {

			object tempVarCipher = Cipher;
			SBUtils.__Global.FreeAndNil(ref tempVarCipher);

			Cipher = (TElGOST)tempVarCipher;
		}
		return result;
	}
	
	internal static byte[] DecryptECB(byte[] K, byte[] E) {
		byte[] result = SBUtils.__Global.EmptyArray();
		if (((E == null) ? 0 : E.Length & 0x7) != 0)
			return result;
		TElGOST Cipher = new TElGOST();
		try {
			Cipher.Key = K;
			Cipher.Mode = GOSTMode_ECB; 
			SBUtils.__Global.SetLength(ref result, (E == null) ? 0 : E.Length);
			Cipher.DecryptBuf(E, ref result);
		}
		finally {

			object tempVarCipher = Cipher;
			SBUtils.__Global.FreeAndNil(ref tempVarCipher);

			Cipher = (TElGOST)tempVarCipher;
		}
		return result;
	}
	
	/// <summary>
	/// Unlike the ECB helpers, the CFB helpers do not check the length here.
	/// </summary>
	internal static byte[] EncryptCFB(byte[] IV, byte[] K, byte[] D) {
		byte[] result = SBUtils.__Global.EmptyArray();
		TElGOST Cipher = new TElGOST();
		try {
			Cipher.Key = K;
			Cipher.IV = IV;
			Cipher.Mode = GOSTMode_CFB;
			SBUtils.__Global.SetLength(ref result, (D == null) ? 0 : D.Length);
			Cipher.EncryptBuf(D, ref result);
		}
		finally {

			object tempVarCipher = Cipher;
			SBUtils.__Global.FreeAndNil(ref tempVarCipher);

			Cipher = (TElGOST)tempVarCipher;
		}
		return result;
	}
	
	internal static byte[] DecryptCFB(byte[] IV, byte[] K, byte[] E) {
		byte[] result = SBUtils.__Global.EmptyArray();
		TElGOST Cipher = new TElGOST();
		try {
			Cipher.Key = K;
			Cipher.IV = IV;
			Cipher.Mode = GOSTMode_CFB;
			SBUtils.__Global.SetLength(ref result, (E == null) ? 0 : E.Length);
			Cipher.DecryptBuf(E, ref result);
		}
		finally {

			object tempVarCipher = Cipher;
			SBUtils.__Global.FreeAndNil(ref tempVarCipher);

			Cipher = (TElGOST)tempVarCipher;
		}
		return result;
	}
	
}

[System.Runtime.InteropServices.ComVisible(true)]
public class Unit : __Global {
}

[System.Runtime.InteropServices.ComVisible(true)]
public class TElGOST : SBGOSTCommon.TElGOSTBase 
{
	/// <summary>
	/// Holds one of the GOSTMode values. It picks both the block routine and the setup that Reset
	/// does.
	/// </summary>
	protected internal int fMode;
	/// <summary>
	/// The IV as configured. Reset copies it into fWork_IV, and the OFB setup encrypts it.
	/// </summary>
	protected internal byte[] fIV;
	/// <summary>
	/// Running 8-byte register: the feedback value in CFB, the chaining value in CBC, the encrypted
	/// counter in OFB, and the MAC accumulator.
	/// </summary>
	protected internal byte[] fWork_IV;
	/// <summary>
	/// 8-byte scratch block that holds the keystream in CFB and OFB, and the intermediate block in
	/// CBC.
	/// </summary>
	protected internal byte[] fGamma;
	protected internal byte[] fMAC;

	/// <summary>
	/// The two 32-bit halves of the OFB counter. Reset seeds them from the encrypted IV.
	/// </summary>
	protected internal uint fN3;
	protected internal uint fN4;

	protected internal void SetIV(byte[] V) 
	{
		GetMetaClass().Copy_BA(V, ref fIV, 8);
	}
	
	protected internal byte[] GetIV() 
	{
		// Returns the stored array itself, so changes made by the caller reach fIV.
		return fIV;
	}

	/// <summary>
	/// ECB has no state: each 8-byte block is encrypted or decrypted on its own.
	/// </summary>
	protected internal void ECB_Block(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx, bool IsEncrypt) 
	{
		if (IsEncrypt)
			int_Encrypt(InBuf, In_StartIdx, ref OutBuf, Out_StartIdx);
		else
			int_Decrypt(InBuf, In_StartIdx, ref OutBuf, Out_StartIdx);
	}

	protected internal void CFB_Block(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx, bool IsEncrypt) 
	{
		// The keystream is the encryption of the previous ciphertext block, or of the IV for the
		// first block. For this reason, CFB uses int_Encrypt in both directions.
		int_Encrypt(fWork_IV, 0, ref fGamma, 0);
		int C = 7;
		for (int i = 0; i <= C; i++) 
		{
			byte LastIV;
			if (IsEncrypt) 
			{
				// When encrypting, the output byte is the ciphertext and becomes the next register
				// byte.
				LastIV = unchecked((byte)(InBuf[In_StartIdx + i] ^ fGamma[i]));
				fWork_IV[i] = LastIV;
				OutBuf[Out_StartIdx + i] = LastIV;
			}
			else 
			{
				// When decrypting, the input byte is the ciphertext, so it is stored in the
				// register before the XOR.
				LastIV = InBuf[In_StartIdx + i];
				fWork_IV[i] = LastIV;
				OutBuf[Out_StartIdx + i] = unchecked((byte)(LastIV ^ fGamma[i]));
			}
		}
	}

	protected internal void OFB_Block(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx, bool IsEncrypt) 
	{
		// OFB counter step: N3 gains C2 modulo 2^32 and N4 gains C1 with an end-around carry. When
		// the unsigned sum wraps it comes out below the constant, so one is added back, which
		// makes the step addition modulo 2^32-1 for N4.
		fN3 = fN3 + (uint)__Global.C2;
		fN4 = fN4 + (uint)__Global.C1;
		// For example, fN4 = 0xFEFEFEFC plus 0x01010104 wraps to 0. That is below C1, so fN4
		// becomes 1.
		if (fN4 < (uint)__Global.C1)
			fN4++;
		GetMetaClass().UInt_To_Buf(fN3, ref fWork_IV, 0);
		GetMetaClass().UInt_To_Buf(fN4, ref fWork_IV, 4);
		// The counter, not the previous output, is encrypted, so each block gets fresh keystream.
		int_Encrypt(fWork_IV, 0, ref fGamma, 0);
		int C = 7;
		// OFB ignores IsEncrypt, because XORing with the same keystream both encrypts and
		// decrypts.
		for (int i = 0; i <= C; i++)
			OutBuf[Out_StartIdx + i] = unchecked((byte)(fGamma[i] ^ InBuf[In_StartIdx + i]));
	}

	/// <summary>
	/// CBC works on one 8-byte block per call and carries the last ciphertext block in fWork_IV.
	/// </summary>
	protected internal void CBC_Block(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx, bool IsEncrypt) 
	{
		int C;
		if (IsEncrypt) 
		{
			C = 7;
			for (int i = 0; i <= C; i++)
				fGamma[i] = unchecked((byte)(fWork_IV[i] ^ InBuf[In_StartIdx + i]));
			// The new ciphertext is written straight into fWork_IV, so it is both the output and
			// the next chaining value.
			int_Encrypt(fGamma, 0, ref fWork_IV, 0);
			C = 7;
			for (int i = 0; i <= C; i++)
				OutBuf[Out_StartIdx + i] = fWork_IV[i];
		}
		else 
		{
			int_Decrypt(InBuf, In_StartIdx, ref fGamma, 0);
			C = 7;
			for (int i = 0; i <= C; i++) 
			{
				// Each fWork_IV byte is used for the XOR before it is replaced by the input
				// ciphertext byte, so the next block chains on the current ciphertext.
				OutBuf[Out_StartIdx + i] = unchecked((byte)(fGamma[i] ^ fWork_IV[i]));
				fWork_IV[i] = InBuf[In_StartIdx + i];
			}
		}
	}
	
	/// <summary>
	/// Maps the numeric mode to its block routine. Any value outside 0 to 3 gives null.
	/// </summary>
	protected internal SBGOSTCommon.TElBlockConvert_proc Get_Block_Convertor(int Mode) 
	{
		SBGOSTCommon.TElBlockConvert_proc result = null;
		int tempVar = Mode;
		switch (tempVar) 
		{
			case 0:
				result = ECB_Block;
				break;
			case 1:
				result = OFB_Block;
				break;
			case 2:
				result = CFB_Block;
				break;
			case 3:
				result = CBC_Block;
				break;
		}
		return result;
	}

	/// <summary>
	/// Takes one 8-byte block into the MAC: it XORs the block into fWork_IV, then runs 16 rounds,
	/// subkeys 0 to 7 twice, and stores both halves back in the register.
	/// </summary>
	protected internal void MAC_Block_proc(byte[] InBuf, int In_StartIdx) 
	{
		int C = 7;
		for (int i = 0; i <= C; i++)
			fWork_IV[i] = unchecked((byte)(fWork_IV[i] ^ InBuf[In_StartIdx + i]));
		uint N1 = GetMetaClass().Buf_to_UInt(fWork_IV, 0);
		uint N2 = GetMetaClass().Buf_to_UInt(fWork_IV, 4);

		{Round_N2(0, ref N2, N1);Round_N1(1, ref N1, N2);Round_N2(2, ref N2, N1);Round_N1(3, ref N1, N2);Round_N2(4, ref N2, N1);Round_N1(5, ref N1, N2);Round_N2(6, ref N2, N1);Round_N1(7, ref N1, N2);}
		{Round_N2(0, ref N2, N1);Round_N1(1, ref N1, N2);Round_N2(2, ref N2, N1);Round_N1(3, ref N1, N2);Round_N2(4, ref N2, N1);Round_N1(5, ref N1, N2);Round_N2(6, ref N2, N1);Round_N1(7, ref N1, N2);}

		GetMetaClass().UInt_To_Buf(N1, ref fWork_IV, 0);
		GetMetaClass().UInt_To_Buf(N2, ref fWork_IV, 4);
	}

	/// <summary>
	/// Shares its reading loop with MAC_Stream. After Reset it converts up to Count bytes from
	/// Source to Dest, and a Count of 0 means the whole Source.Length.
	/// </summary>
	protected internal void ConvertStream(Stream Source, uint Count, Stream Dest, bool IsEncrypt) 
	{
		byte[] Buffer = null;
		byte[] Work = null;
		Reset();
		if (Count == 0) 
			Count = (uint)Source.Length;
		int M;
		// Chunks hold at most 0x4000 (16384) bytes, so a smaller Count sizes the buffers exactly.
		if (Count > 0x4000)
			M = 0x4000;
		else
			M = (int)Count;
		GetMetaClass().SetLength_BA(ref Buffer, M);
		GetMetaClass().SetLength_BA(ref Work, M);
		int Recvd = 0;
		int Got;
		while (true) 
		{
			if (Recvd >= Count)
				break;
			int Rd = SBStreams.__Global.StreamRead(Source, ref Buffer, 0, M);
			if (Rd == 0)
				break;
			if (IsEncrypt)
				Encrypt_Block(Buffer, 0, Rd, ref Work, out Got, 0);
			else
				Decrypt_Block(Buffer, 0, Rd, ref Work, out Got, 0);
			Dest.Write(Work, 0, Got);
			Recvd = Recvd + Rd;
			// Shrinks the last read so it never goes past Count. For Count 40000, the reads are
			// 16384, 16384 and then 7232 once Recvd is 32768.
			if (Recvd + 0x4000 > Count)
				M = (int)(Count - Recvd);
		}
		// The finalize calls report zero bytes, so this last write adds nothing.
		if (IsEncrypt)
			Encrypt_Finalize(ref Work, out Got, 0);
		else
			Decrypt_Finalize(ref Work, out Got, 0);
		Dest.Write(Work, 0, Got);
	}
	
	protected internal static uint GetBlockSize() 
	{
		return MetaClass.fInstance.GetBlockSize();
	}
	
	public static int BlockSize() 
	{
		return MetaClass.fInstance.BlockSize();
	}
	
	public static int KeySize() 
	{
		return MetaClass.fInstance.KeySize();
	}
	
    public TElGOST()
	: base() {
	}

    /// <summary>
    /// Only this constructor sets ECB mode and allocates the 8-byte fMAC. The parameterless one
    /// keeps default field values, and an fMode of 0 already selects ECB.
    /// </summary>
    public TElGOST(byte[,] SubstBlock)
	: base(SubstBlock) {
		fMode = __Global.GOSTMode_ECB;
		GetMetaClass().SetLength_BA(ref fMAC, 8);
	}

    public override void Destroy() 
	{
		// The mode arrays are released before the base class tears down its own state.
		SBUtils.__Global.ReleaseArrays(ref fIV, ref fWork_IV, ref fGamma, ref fMAC);
		base.Destroy();
	}

    public override void Reset() 
	{
		base.Reset();
		// Reset restarts all chaining from the IV, so state does not carry over from one run to
		// the next.
		GetMetaClass().SetLength_BA(ref fGamma, 8);
		GetMetaClass().Copy_BA(IV, ref fWork_IV, 8);
		switch (Mode) 
		{
			case 0:
				break;
				
			case 1:
				// OFB encrypts the IV once, and the two halves of the result become the starting
				// counter halves N3 and N4.
				int_Encrypt(fIV, 0, ref fWork_IV, 0);
				fN3 = GetMetaClass().Buf_to_UInt(fWork_IV, 0);
				fN4 = GetMetaClass().Buf_to_UInt(fWork_IV, 4);
				break;
				
			case 2:
				break;
				
			case 3:
				break;
		}
	}

    public override void Clone(SBGOSTCommon.TElGOSTBase Source) 
	{
		base.Clone(Source);
		// A source that is not a TElGOST gives only the base state, and the mode fields stay as
		// they were.
		if (!(Source is TElGOST))
			return;

		TElGOST TmpSource = Source as TElGOST;

		fMode = TmpSource.fMode;
		fIV = SBUtils.__Global.CloneArray(TmpSource.fIV);
		fWork_IV = SBUtils.__Global.CloneArray(TmpSource.fWork_IV);
		fGamma = SBUtils.__Global.CloneArray(TmpSource.fGamma);
		fMAC = SBUtils.__Global.CloneArray(TmpSource.fMAC);
		fN3 = TmpSource.fN3;
		fN4 = TmpSource.fN4;
	}

    public void Encrypt_Block(byte[] InBuf, int In_StartIdx, int In_Len, ref byte[] OutBuf, out int Out_Len, int Out_StartIdx) 
	{
		// The routine is looked up again on each call, so a change to Mode takes effect on the
		// next block call.
		Convert_Data(InBuf, In_StartIdx, In_Len, ref OutBuf, out Out_Len, Out_StartIdx, 
			true, Get_Block_Convertor(Mode));
	}

    public void Decrypt_Block(byte[] InBuf, int In_StartIdx, int In_Len, ref byte[] OutBuf, out int Out_Len, int Out_StartIdx) 
	{
		Convert_Data(InBuf, In_StartIdx, In_Len, ref OutBuf, out Out_Len, Out_StartIdx, 
			false, Get_Block_Convertor(Mode));
	}

    /// <summary>
    /// No mode here pads or buffers a tail, so finalizing writes nothing.
    /// </summary>
    public void Encrypt_Finalize(ref byte[] OutBuf, out int Out_Len, int Out_StartIdx) 
	{
		{
			Out_Len = 0;
		}
	}

    public void Decrypt_Finalize(ref byte[] OutBuf, out int Out_Len, int Out_StartIdx) 
	{
		{
			Out_Len = 0;
		}
	} 

    public void EncryptBuf(byte[] InBuf, int In_StartIdx, int In_Len, ref byte[] OutBuf, out int Out_Len, int Out_StartIdx) 
	{
		{
			// Every EncryptBuf call resets first, so each buffer is encrypted independently from
			// the IV.
			Reset();
			int Fin_Len;
			Encrypt_Block(InBuf, In_StartIdx, In_Len, ref OutBuf, out Out_Len, Out_StartIdx);
			Encrypt_Finalize(ref OutBuf, out Fin_Len, Out_StartIdx + Out_Len);
			Out_Len = Out_Len + Fin_Len;
		}
	}
	
	public void EncryptBuf(byte[] InBuf, ref byte[] OutBuf) 
	{
		int Out_Len;
		{
			// A null InBuf is passed on with length 0.
			EncryptBuf(InBuf, 0, (InBuf == null) ? 0 : InBuf.Length, ref OutBuf, out Out_Len, 0);
		}
	}

    public void DecryptBuf(byte[] InBuf, int In_StartIdx, int In_Len, ref byte[] OutBuf, out int Out_Len, int Out_StartIdx) 
	{
		{
			Reset();
			int Fin_Len;
			Decrypt_Block(InBuf, In_StartIdx, In_Len, ref OutBuf, out Out_Len, Out_StartIdx);
			Decrypt_Finalize(ref OutBuf, out Fin_Len, Out_StartIdx + Out_Len);
			Out_Len = Out_Len + Fin_Len;
		}
	}
	
	public void DecryptBuf(byte[] InBuf, ref byte[] OutBuf) 
	{
		int Out_Len;
		{
			DecryptBuf(InBuf, 0, (InBuf == null) ? 0 : InBuf.Length, ref OutBuf, out Out_Len, 0);
		}
	}

    public void EncryptStream(Stream Source, uint Count, Stream Dest) 
	{
		{
			ConvertStream(Source, Count, Dest, true);
		}
	}

    public void DecryptStream(Stream Source, uint Count, Stream Dest) 
	{
		{
			ConvertStream(Source, Count, Dest, false);
		}
	}
	
	/// <summary>
	/// Process_Data passes 8-byte blocks to MAC_Block_proc, and bytes that do not fill a block are
	/// held in fTail.
	/// </summary>
	public void MAC_Block(byte[] InBuf, int In_StartIdx, int In_Len) 
	{
		Process_Data(InBuf, In_StartIdx, In_Len, MAC_Block_proc);
	}

    public void MAC_Finalize(int Qnt_Bits, out byte[] MAC) 
	{
		{
			int C;
			// A pending partial block is zero-padded. The zero bytes after fTailLen go back
			// through MAC_Block so that the tail is processed as one full block.
			if (fTailLen > 0) 
			{
				C = 7;
				for (int i = fTailLen; i <= C; i++)
					fTail[i] = 0;
				MAC_Block(fTail, fTailLen, 8 - fTailLen);
			}
			// Qnt_Bits is cut to whole bytes, up to at most 8, and R keeps the leftover bits. For
			// example, 12 gives M = 1 and R = 4, so one byte is returned with its low four bits
			// cleared.
			int M = Qnt_Bits >> 3;
			int R;
			if (M >= 8) 
			{
				M = 8;
				R = 0;
			}
			else
				R = Qnt_Bits & 7;
			MAC = null;
			GetMetaClass().SetLength_BA(ref MAC, M);
			C = M - 1;
			for (int i = 0; i <= C; i++)
				MAC[i] = fWork_IV[i];
			if (R > 0) 
			{
				R = 8 - R;
				// Shifting right and then left by 8 - R keeps the high R bits of the last byte and
				// clears the rest.
				MAC[M - 1] = unchecked((byte)(MAC[M - 1] >> R << R));
			}
		}
	}

    /// <summary>
    /// Resets, runs up to Count bytes of Source through MAC_Block in 16 KiB reads, and finalizes to
    /// Qnt_Bits bits. A Count of 0 means the whole stream.
    /// </summary>
    public void MAC_Stream(Stream Source, uint Count, int Qnt_Bits, out byte[] MAC) 
	{
		byte[] Buffer = null;
		{
			Reset();
			if (Count == 0)
				Count = (uint)Source.Length;
			uint M;
			if (Count > 0x4000)
				M = 0x4000;
			else
				M = Count;
			GetMetaClass().SetLength_BA(ref Buffer, (int)M);
			uint Recvd = 0;
			while (true) 
			{
				if (Recvd >= Count)
					break;
				int Rd = SBStreams.__Global.StreamRead(Source, ref Buffer, 0, (int)M);
				if (Rd == 0)
					break;
				MAC_Block(Buffer, 0, Rd);
				Recvd = Recvd + (uint)Rd;
				if (Recvd + 0x4000 > Count)
					M = Count - Recvd;
			}
			MAC_Finalize(Qnt_Bits, out MAC);
		}
	}
	
	public byte[] Key 
	{
		get 
		{
			return GetKey();
		}
		set 
		{
			SetKey(value);
		}
	}
	
	public byte[] IV 
	{
		get 
		{
			return GetIV();
		}
		set 
		{
			SetIV(value);
		}
	}

	/// <summary>
	/// The setter does no checking. A value outside 0 to 3 gives a null block routine and no mode
	/// setup in Reset.
	/// </summary>
	public int Mode 
	{
		get 
		{
			return fMode;
		}
        set 
		{
			fMode = value;
		}
    }

    public override SBGOSTCommon.TElGOSTBase.MetaClass GetMetaClass() 
	{
		return MetaClass.fInstance;
	}

	/// <summary>
	/// One Feistel half-round: adds subkey Idx to the other half, applies F, and XORs the result
	/// into N1. Round_N2 is the same with the halves swapped.
	/// </summary>
	private void Round_N1(int Idx, ref uint N1, uint N2) 
	{
		N1 = N1 ^ F(N2 + fKey[Idx]);
	}

	private void Round_N2(int Idx, ref uint N2, uint N1) 
	{
		N2 = N2 ^ F(N1 + fKey[Idx]);
	}	

    public class MetaClass : SBGOSTCommon.TElGOSTBase.MetaClass 
	{
        /// <summary>
        /// A single shared instance created by the static constructor. The static TElGOST size
        /// methods and GetMetaClass use it.
        /// </summary>
        internal static readonly MetaClass fInstance;
		
		static MetaClass()
		{
            fInstance = new MetaClass();
		}

        public static MetaClass Instance 
		{
            get 
			{ 
				return fInstance; 
			}
        }

        public override Type ActualType 
		{
            get 
			{
				return typeof(TElGOST);
			}
        }
		
        /// <summary>
        /// The block size is 8 bytes and the key size is 32 bytes, which match the 8-byte loops and
        /// the key-wrap length checks.
        /// </summary>
        protected internal override uint GetBlockSize() 
		{
			return 8;
		}
		
        public virtual int BlockSize() 
		{
			return 8;
		}
		
        public virtual int KeySize() 
		{
			return 32;
		}
		
		public object @new() 
		{
			return new TElGOST();
		}

        public object @new(byte[,] SubstBlock) 
		{
			return new TElGOST(SubstBlock);
		}
    }
}
}
