/*
 * Computes UMAC tags of 4, 8, 12 or 16 bytes. A 16-byte key is expanded with AES-128 to key both
 * UHASH and the PDF nonce mask. Input goes through NH in 1024-byte chunks. Up to 1024 bytes use NH
 * then IP_Short, and longer input adds the POLY stage and finishes with IP_Long. The tag is then
 * masked by PDF_gen_XOR with the nonce. Update and Final_ share buffered state in fHash, and
 * Msg_Len picks the short or long path. Calculate is a one-shot path that resets that state first.
 */
using System;
using SBUtils;

namespace SBUMAC
{
  [global::System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElUMAC : TSBDisposableBase
	{
		protected internal TUHASHContext fHash;
		protected internal TPDFContext fPDF;
		protected internal int fOutputLen;
		protected internal int fStreams;
		protected internal void Initialize_UMAC(byte[] Key, int TagLen)
		{
			TElUMAC _self = this;
			Byte[] TempKey = new Byte[16];
			SBUtils.__Global.IntCheckA();
			// Only the four tag lengths listed pass, and any other value throws before any state
			// is built.
			switch (TagLen) {
				case 4:
				case 8:
				case 12:
				case 16:
					break;
				default:
					throw new EElBasicCryptoError("Invalid UMAC tag size");
			}
			_self.fOutputLen = TagLen;
			// One hash stream per 4 tag bytes, so an 8-byte tag gives 2 streams. Init_Members
			// sizes every per-stream array from this, so it must be set before that call.
			_self.fStreams = _self.fOutputLen >> 2;
			_self.Init_Members();
			for (int i = 0; i <= 15; i++) {
				TempKey[i] = 0;
			}
			// Keys longer than 16 bytes are cut to 16. Shorter or null keys leave the rest of
			// TempKey zero.
			int LKey = (Key != null ? Key.Length : 0);
			if (LKey > 16) LKey = 16;
			for (int i = 0; i <= LKey - 1; i++) {
				TempKey[i] = Key[i];
			}
		 uint[] PKey;
			SBAES.__Global.ExpandKeyForEncryption128(TempKey, out PKey);
			__Global.PDF_Init(ref _self.fPDF, PKey);
			_self.UHASH_Init(PKey);
		}

		protected internal void Init_Members()
		{
			TElUMAC _self = this;
			TUHASHContext LhashValue = new TUHASHContext();
			_self.fHash = LhashValue;
			TElUMAC _self_ = this;
			TPDFContext VPDF = new TPDFContext();
			_self_.fPDF = VPDF;
			fHash.Poly_Key_8 = new UInt64[_self.fStreams];
			fHash.Poly_Accum = new UInt64[_self.fStreams];
			fHash.IP_Keys = new UInt64[_self.fStreams * 4];
			fHash.IP_Trans = new Byte[_self.fStreams * 4];
			// NH needs 16 more key bytes for each extra stream. With 4 streams this is 1024 + 48 =
			// 1072 bytes.
			fHash.Hash.NH_Key = new Byte[1024 + 16 * (_self.fStreams - 1)];
			fHash.Hash.Data = new Byte[64];
			fHash.Hash.State = new UInt64[_self.fStreams];
			fPDF.Cache = new Byte[16];
			fPDF.Nonce = new Byte[16];
			fHash.Msg_Len = (UInt32)0;
			fHash.Hash.Next_Data_Empty = 0;
			fHash.Hash.Bytes_Hashed = 0;
		}

		protected internal TElUMAC()
		{
		}

		public TElUMAC(byte[] Key, int TagLen)
		{
			TElUMAC _self = this;
			_self.Initialize_UMAC(Key, TagLen);
		}

		public TElUMAC(String Key, int TagLen)
		{
			byte[] TempKey = null;
			TElUMAC _self = this;
			// Only the first 16 characters are used, and each char is cast to a byte, keeping its
			// low 8 bits.
			int LKey = (Key != null ? Key.Length : 0);
			if (LKey > 16) LKey = 16;
			SBUtils.__Global.SetLength(ref TempKey, LKey);
			__Global.Clear_Array(ref TempKey);
			for (int i = 0; i <= LKey - 1; i++) {
				TempKey[i] = (Byte)Key[i];
			}
			try {
				_self.Initialize_UMAC(TempKey, TagLen);
			} finally {
				TempKey = null;
			}
		}

		public override void Destroy()
		{
			fHash.Release();
			base.Destroy();
		}

		/// <summary>
		/// Builds a new instance holding this one's tag length, PDF key, cache, nonce and all UHASH
		/// buffers and counters, so the copy can carry on the same message.
		/// </summary>
		public TElUMAC Clone()
		{
			TElUMAC _self = this;
			TElUMAC Result = new TElUMAC();
			Result.Init_Members();
			Result.fOutputLen = _self.fOutputLen;
			Result.fStreams = _self.fStreams;
			for (int i = 0; i <= 15; i++) {
				Result.fPDF.Cache[i] = _self.fPDF.Cache[i];
			}
			for (int i = 0; i <= 15; i++) {
				Result.fPDF.Nonce[i] = _self.fPDF.Nonce[i];
			}
			Result.fPDF.PRF_Key = new UInt32[_self.fPDF.PRF_Key != null ? _self.fPDF.PRF_Key.Length : 0];
			for (int i = 0; i <= (_self.fPDF.PRF_Key != null ? _self.fPDF.PRF_Key.Length : 0) - 1; i++) {
				Result.fPDF.PRF_Key[i] = _self.fPDF.PRF_Key[i];
			}
			Result.fHash.Msg_Len = _self.fHash.Msg_Len;
			Result.fHash.Hash.Next_Data_Empty = _self.fHash.Hash.Next_Data_Empty;
			Result.fHash.Hash.Bytes_Hashed = _self.fHash.Hash.Bytes_Hashed;
			__Global.Copy_Array(ref Result.fHash.Hash.NH_Key, _self.fHash.Hash.NH_Key);
			__Global.Copy_Array(ref Result.fHash.Hash.Data, _self.fHash.Hash.Data);
			__Global.Copy_Array(ref Result.fHash.Hash.State, _self.fHash.Hash.State);
			__Global.Copy_Array(ref Result.fHash.Poly_Key_8, _self.fHash.Poly_Key_8);
			__Global.Copy_Array(ref Result.fHash.Poly_Accum, _self.fHash.Poly_Accum);
			__Global.Copy_Array(ref Result.fHash.IP_Keys, _self.fHash.IP_Keys);
			__Global.Copy_Array(ref Result.fHash.IP_Trans, _self.fHash.IP_Trans);
			return Result;
		}

		public void Reset()
		{
			TElUMAC _self = this;
			__Global.NH_Reset(ref _self.fHash.Hash);
			_self.fHash.Msg_Len = 0;
			for (int i = 0; i <= (_self.fHash.Poly_Accum != null ? _self.fHash.Poly_Accum.Length : 0) - 1; i++) {
				// Poly accumulators restart at 1, not 0, and Msg_Len goes back to 0 so the next
				// message starts on the short path.
				_self.fHash.Poly_Accum[i] = 1;
			}
		}

		public void Update(byte[] In_Buf, UInt32 StartIndex, UInt32 Len)
		{
			TElUMAC _self = this;
			byte[] Tag = null;
			// Scratch output with 8 bytes per stream, which receives each NH result before
			// Poly_Hash folds it in.
			SBUtils.__Global.SetLength(ref Tag, _self.fStreams * 8);
			UInt32 Tmp = _self.fHash.Msg_Len + Len;
			// While the total stays within 1024 bytes, input is only buffered. Final_ can then
			// still take the short path.
			if (Tmp <= 1024)
			{
				// Blocks fit in buffer. Copy them and return.
				_self.akl(0, Len, In_Buf, StartIndex);
			}
			else
			{
				UInt32 DataProcessed = 0;
				// If there is data in the NH buffer, use some to fill it.
				UInt32 Used = _self.fHash.Msg_Len % 1024;
				// A modulo of 0 would read as empty here, but at exactly 1024 bytes the buffer
				// holds a full unhashed block. Used = 1024 gives Filler = 0, so that block is
				// flushed first.
				if (_self.fHash.Msg_Len == 1024)
					Used = 1024;
				if (Used + Len >= 1024) {
					// Process the filled buffer
					if (Used > 0) {
						UInt32 Filler = 1024 - Used;
						_self.akl(0, Filler, In_Buf, StartIndex);
						__Global.NH_Final(ref _self.fHash.Hash, ref Tag, _self.fOutputLen);
						__Global.Poly_Hash(ref _self.fHash, ref Tag, _self.fStreams);
						Len = Len - Filler;
						DataProcessed += Filler;
					}
					// Now process remaining full buffers.
					while (Len >= 1024) {
						// Whole 1024-byte chunks are hashed straight from In_Buf without
						// buffering. Msg_Len is advanced here because akl is not called.
						__Global.NH(ref _self.fHash.Hash, In_Buf, StartIndex + DataProcessed, 1024u, 1024u, ref Tag, _self.fOutputLen);
						__Global.Poly_Hash(ref _self.fHash, ref Tag, _self.fStreams);
						Len = Len - 1024;
						DataProcessed += 1024;
						_self.fHash.Msg_Len += 1024;
					}
				}
				// Load any remaining bytes into NH buffer.
				if (Len > 0) _self.akl(DataProcessed, Len, In_Buf, StartIndex);
			}
			SBUtils.__Global.ReleaseArray(ref Tag);
		}

		public void Final_(byte[] Nonce, out byte[] Tag)
		{
			TElUMAC _self = this;
			Byte[] TPoly = null;
			Tag = null;
			SBUtils.__Global.IntCheckA();
			SBUtils.__Global.SetLength(ref Tag, _self.fOutputLen);
			SBUtils.__Global.SetLength(ref TPoly, _self.fStreams * 8);
			// When Msg_Len is above 1024 and a multiple of 1024, no partial flush is done.
			// Otherwise the buffered tail is hashed into POLY before IP_Long.
			if (_self.fHash.Msg_Len > 1024) {
				if (_self.fHash.Msg_Len % 1024 != 0) {
					__Global.NH_Final(ref _self.fHash.Hash, ref TPoly, _self.fOutputLen);
					__Global.Poly_Hash(ref _self.fHash, ref TPoly, _self.fStreams);
				}
				// Overall message > 1024 bytes
				__Global.IP_Long(ref _self.fHash, ref Tag, _self.fStreams);
			} else {
				// Overall message <= 1024 bytes
				__Global.NH_Final(ref _self.fHash.Hash, ref TPoly, _self.fOutputLen);
				// Short messages skip POLY entirely, and IP_Short works on the NH output directly.
				__Global.IP_Short(ref _self.fHash, TPoly, ref Tag, _self.fOutputLen);
			}
			__Global.PDF_gen_XOR(ref _self.fPDF, Nonce, ref Tag, _self.fOutputLen);
			// Reset after the tag leaves the keys in place, so the same instance can MAC the next
			// message.
			_self.Reset();
			SBUtils.__Global.ReleaseArray(ref TPoly);
		}

		public void Calculate(Byte[] In_Buf, UInt32 StartIndex, UInt32 Len, Byte[] Nonce, out Byte[] Tag)
		{
			TElUMAC _self = this;
			Byte[] DataBuf = null;
			Byte[] Poly = null;
			Tag = null;
			SBUtils.__Global.IntCheckA();
			// Any data left from earlier Update calls is discarded.
			_self.Reset();
			SBUtils.__Global.SetLength(ref Tag, _self.fOutputLen);
			SBUtils.__Global.SetLength(ref DataBuf, 1024);
			SBUtils.__Global.SetLength(ref Poly, _self.fStreams * 8);
			if (Len <= 1024) {
				// This is the short path case, only need NH and IP
				UInt32 BlockLen;
				// Input is zero-padded up to a multiple of 32. For example, Len = 45 gives (45+31)
				// & ~31 = 64, so 19 zero bytes are added. Empty input still hashes one 32-byte
				// zero block, and NH also gets the real length Len.
				if (Len == 0)
					BlockLen = 32;
				else
					BlockLen = (Len + 31) & ~31u;
				int ZeroCount = (int)(BlockLen - Len);
				__Global.Copy_Array(ref DataBuf, 0, In_Buf, (int)StartIndex, (int)Len);
				// zero-pad NH data to 32-byte multiple
				__Global.Clear_Array(ref DataBuf, (int)Len, ZeroCount);
				__Global.NH(ref _self.fHash.Hash, DataBuf, 0, BlockLen, Len, ref Poly, _self.fOutputLen);
				__Global.IP_Short(ref _self.fHash, Poly, ref Tag, _self.fOutputLen);
			} else {
				// The long path case, need NH, POLY, and IP
				UInt32 DataProcessed = 0;
				// Full chunks are read straight from In_Buf. Only the final partial chunk is
				// copied into DataBuf and padded.
				while ( Len >= 1024 ) {
					__Global.NH(ref _self.fHash.Hash, In_Buf, StartIndex + DataProcessed, 1024u, 1024u, ref Poly, _self.fOutputLen);
					__Global.Poly_Hash(ref _self.fHash, ref Poly, _self.fStreams);
					Len = Len - 1024;
					DataProcessed += 1024;
				}
				if (Len > 0) {
					/* The final pad, reusing DataBuf as needed */
					UInt32 BlockLen = ((Len + 31) & ~31u);
					int ZeroCount = (int)(BlockLen - Len);
					__Global.Copy_Array(ref DataBuf, 0, In_Buf, (int)(StartIndex + DataProcessed), (int)Len);
					// zero-pad NH data to 32-byte multiple
					__Global.Clear_Array(ref DataBuf, (int)Len, ZeroCount);
					__Global.NH(ref _self.fHash.Hash, DataBuf, 0, BlockLen, Len, ref Poly, _self.fOutputLen);
					__Global.Poly_Hash(ref _self.fHash, ref Poly, _self.fStreams);
				}
				__Global.IP_Long(ref _self.fHash, ref Tag, _self.fStreams);
			}
			__Global.PDF_gen_XOR(ref _self.fPDF, Nonce, ref Tag, _self.fOutputLen);
			_self.Reset();
			SBUtils.__Global.ReleaseArrays(ref DataBuf, ref Poly);
		}

		/// <summary>
		/// Appends input to the NH buffer and counts it in Msg_Len, which Update and Final_ both
		/// use to choose a path.
		/// </summary>
		private void akl(UInt32 Offset, uint Len, byte[] In_Buf, uint StartIndex)
		{
			__Global.NH_Update(ref fHash.Hash, In_Buf, StartIndex + Offset, Len, (uint)fOutputLen);
			fHash.Msg_Len += Len;
		}
	}
}
