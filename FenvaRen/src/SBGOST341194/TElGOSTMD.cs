using System;
using SBUtils;


namespace SBGOST341194
{
  /// <summary> 
  /// The GOST R 34.11 hash object.
  /// </summary>
  [global::System.Runtime.InteropServices.ComVisible(true)]
  public partial class TElGOSTMD : SBGOSTCommon.TElGOSTBase
	{
		/// <summary> 
		/// The hash value calculated.
		/// </summary>
		protected internal byte[] fH;

		/// <summary> 
		/// Temporary block used in hash computation.
		/// </summary>
		protected internal byte[] fS;

		/// <summary> 
		/// Temporary block used in hash computation.
		/// </summary>
		protected internal byte[] fM;

		/// <summary> 
		/// Temporary block used in hash computation.
		/// </summary>
		protected internal byte[] fU;

		/// <summary> 
		/// Temporary block used in hash computation.
		/// </summary>
		protected internal byte[] fV;

		/// <summary> 
		/// Temporary block used in hash computation.
		/// </summary>
		protected internal byte[] fW;

		/// <summary> 
		/// Temporary block used in hash computation.
		/// </summary>
		protected internal byte[] fTmp;

		/// <summary> 
		/// Temporary block used in hash computation.
		/// </summary>
		protected internal byte[] fSum;

		/// <summary> 
		/// Length of the data hashed so far (in bytes).
		/// </summary>
		protected internal Int64 fTotalLen;

		/// <summary>
		/// Returns the block size.
		/// </summary>
		/// <returns>the block size.</returns>
		protected internal static UInt32 GetBlockSize()
		{
			return MetaClass.fInstance.GetBlockSize();
		}

		/// <summary>
		/// Computes hash and updates the current context.
		/// </summary>
		/// <param name="InBuf">data</param>
		/// <param name="In_StartIdx"> start index</param>
		protected internal void Hash_Block(byte[] InBuf, int In_StartIdx)
		{
			// Process_Block must run first because it reads only fH and the block, while fSum and
			// fTotalLen record the same block afterwards.
			TElGOSTMD _self = this;
			// Calculate H_next
			_self.Process_Block(InBuf, In_StartIdx);
			// Compute sum of all processed blocks
			__Global.Sum_Blocks(ref _self.fSum, InBuf, In_StartIdx);
			// Compute total # of blocks processed so far
			_self.fTotalLen += 32;
		}

		/// <summary>
		/// Computes hash and updates the current context.
		/// </summary>
		/// <param name="InBuf">data</param>
		/// <param name="In_StartIdx">start index</param>
		protected internal void Process_Block(byte[] InBuf, int In_StartIdx)
		{
			TElGOSTMD _self = this;
			// Each call builds four keys from fH and the block and encrypts one 8-byte slice of fH
			// with each, filling fS at offsets 0, 8, 16 and 24.
			SBUtils.__Global.IntCheckB();
			// Step 1, calculate the keys
			GetMetaClass().ArrayCopy(InBuf, In_StartIdx, ref _self.fM, 0, 32);
			GetMetaClass().ArrayCopy(_self.fH, 0, ref _self.fU, 0, 32);
			GetMetaClass().ArrayCopy(_self.fM, 0, ref _self.fV, 0, 32);
			__Global.XOR_Blocks(ref _self.fW, _self.fU, _self.fV);
			_self.akn(ref _self.fTmp, _self.fW);
			_self.int_SetKey(_self.fTmp);
			// Key 1 uses fH XOR M with no mixing and no constant.
			_self.int_Encrypt(_self.fH, 0, ref _self.fS, 0);
			// Calculate S[2]
			int i = 8;
			for (int t = 2; t <= 4; t++)
			{
				_self.akm(ref _self.fTmp, _self.fU);
				// C[t-2] adds the round constant; only the second pass (t = 3) uses the nonzero
				// C[1].
				__Global.XOR_Blocks(ref _self.fU, _self.fTmp, __Global.C[t - 2]);
				_self.akm(ref _self.fTmp, _self.fV);
				// V is mixed twice per round, U only once.
				_self.akm(ref _self.fV, _self.fTmp);
				__Global.XOR_Blocks(ref _self.fW, _self.fU, _self.fV);
				_self.akn(ref _self.fTmp, _self.fW);
				// Setup the encryption buffer
				_self.int_SetKey(_self.fTmp);
				// Now encrypt
				_self.int_Encrypt(_self.fH, i, ref _self.fS, i);
				i += 8;
			}
			// Now the key stirring step
			for (int i_ = 1; i_ <= 12; i_++)
			{
				_self.ako(ref _self.fS);
			}
			// Produce the result
			__Global.XOR_Blocks(ref _self.fS, _self.fS, _self.fM);
			_self.ako(ref _self.fS);
			__Global.XOR_Blocks(ref _self.fS, _self.fS, _self.fH);
			for (int i_ = 1; i_ <= 61; i_++)
			{
				_self.ako(ref _self.fS);
			}
			// fH is overwritten only at the end, since the steps above still read the old value.
			GetMetaClass().ArrayCopy(_self.fS, 0, ref _self.fH, 0, 32);
		}

		/// <summary>
		/// Returns the digest size.
		/// </summary>
		/// <returns>the digest size.</returns>
		public static int DigestSize()
		{
			return MetaClass.fInstance.DigestSize();
		}

		/// <summary> 
		/// Initialises an instance of the hash object using the standard substitution block.
		/// </summary>
		public TElGOSTMD() :	this(MetaClass.Instance.MakeSubstBlock("A57477D14FFA66E354C7424A60ECB41982909D751D4FC90B3B122F547908A0AFD13E1A38C7B181C6E65605870325EBFE9C6DF86D2EABDE20BA893C92F8D353BC"))
		{
		}

		/// <summary> 
		/// Initialises an instance of the hash object.
		/// </summary>
		/// <param name="SubstBlock">Block substitution to use.</param>
		public TElGOSTMD(byte[,] SubstBlock) :
			base(SubstBlock)
		{
			// Sets up the shared round constants before any block can be processed.
			__Global.Init_C();
			GetMetaClass().SetLength_BA(ref fS, 32);
			GetMetaClass().SetLength_BA(ref fH, 32);
			GetMetaClass().SetLength_BA(ref fM, 32);
			GetMetaClass().SetLength_BA(ref fU, 32);
			GetMetaClass().SetLength_BA(ref fV, 32);
			GetMetaClass().SetLength_BA(ref fW, 32);
			GetMetaClass().SetLength_BA(ref fTmp, 32);
			GetMetaClass().SetLength_BA(ref fSum, 32);
			// fTail is declared in the base class; it is also given 32 bytes here.
			GetMetaClass().SetLength_BA(ref fTail, 32);
		}

		/// <summary> 
		/// Destroys the hash instance.
		/// </summary>
		public override void Destroy()
		{
			// Clean arrays
			SBUtils.__Global.ReleaseArrays(ref fH, ref fS, ref fM, ref fU, ref fV, ref fW, ref fTmp, ref fSum);
			base.Destroy();
		}

		/// <summary> 
		/// Clears the hash instance for the new hashing.
		/// </summary>
		public override void Reset()
		{
			// Call inherited
			base.Reset();
			// Clear buffers;
			GetMetaClass().FillArray(ref fH, 0);
			GetMetaClass().FillArray(ref fSum, 0);
			fTotalLen = 0;
		}

		/// <summary> 
		/// Assigns hash object state to the current hash instance.
		/// </summary>
		/// <param name="Source">The instance of the <see cref="TElGOSTMD"></see> to take the state from.</param>
		public override void Clone(SBGOSTCommon.TElGOSTBase Source)
		{
			// Call inherited
			base.Clone(Source);
			// Any other TElGOSTBase source copies only the base-class state.
			if (!(Source is TElGOSTMD))
				return;
			TElGOSTMD TSource = Source as TElGOSTMD;
			// Make deep copy of all data blocks
			fH = SBUtils.__Global.CloneArray(TSource.fH);
			fS = SBUtils.__Global.CloneArray(TSource.fS);
			fM = SBUtils.__Global.CloneArray(TSource.fM);
			fU = SBUtils.__Global.CloneArray(TSource.fU);
			fV = SBUtils.__Global.CloneArray(TSource.fV);
			fW = SBUtils.__Global.CloneArray(TSource.fW);
			fTmp = SBUtils.__Global.CloneArray(TSource.fTmp);
			fSum = SBUtils.__Global.CloneArray(TSource.fSum);
			fTotalLen = TSource.fTotalLen;
		}

		/// <summary> 
		/// Updates the hash object using input data.
		/// </summary>
		/// <param name="In_Buf">Data buffer.</param>
		/// <param name="StartIndex">Index in the buffer to start from.</param>
		/// <param name="Len"> Input data length.</param>
		public void Update(byte[] In_Buf, uint StartIndex, uint Len)
		{
			TElGOSTMD _self = this;
			_self.Process_Data(In_Buf, (int)StartIndex, (int)Len, Hash_Block);
		}

		/// <summary> 
		/// Calculates a hash over the data.
		/// </summary>
		/// <param name="In_Buf">Data buffer.</param>
		/// <param name="StartIndex">Index in the buffer to start from.</param>
		/// <param name="Len"> Input data length.</param>
		/// <param name="Digest">Where to store the result.</param>
		public void Calculate(byte[] In_Buf, uint StartIndex, uint Len, out byte[] Digest)
		{
			TElGOSTMD _self = this;
			Reset();
			_self.Update(In_Buf, StartIndex, Len);
			_self.Final(out Digest);
		}

		/// <summary> 
		/// Calculates a hash over the stream content.
		/// </summary>
		/// <param name="Source">Source stream.</param>
		/// <param name="Count">Number of bytes from the stream. If zero - use all bytes between the current position and the end of the stream.</param>
		/// <param name="Digest">Where to store the result.</param>
		public void Calculate(System.IO.Stream Source, uint Count, out byte[] Digest)
		{
			TElGOSTMD _self = this;
			// 16K of data per block
			byte[] Block = null;
			Reset();
			// Count 0 means all bytes from the current position to the end of the stream.
			long Total = Count;
			if (Count == 0)
				Total = Source.Length - Source.Position;
			uint ToBeRead;
			if (Total > 16384)
				ToBeRead = 16384;
			else
				ToBeRead = (uint)Total;
			_self.GetMetaClass().SetLength_BA(ref Block, (int)ToBeRead);
			long i = 0;
			while (true) {
				if (i >= Total)
					break;
				// Only the bytes actually returned by Read are hashed.
				int Got = Source.Read(Block, 0, (int)ToBeRead);
				if (Got <= 0)
					break;
				_self.Update(Block, 0, (uint)Got);
				i += Got;
				// Shrinks the last chunk. Example: for Count 20000, reads are 16384 and then 3616.
				if (i + 16384 > Total)
					ToBeRead = (uint)(Total - i);
			}
			_self.Final(out Digest);
			SBUtils.__Global.ReleaseArray(ref Block);
		}

		public override SBGOSTCommon.TElGOSTBase.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		/// <summary>
		/// Shifts the 32-byte value down by 8 bytes and puts the XOR of its first two 8-byte words
		/// into the top 8 bytes.
		/// </summary>
		private void akm(ref byte[] Res, byte[] V)
		{
			byte[] Tmp = new byte[8];
			for (int i = 0; i <= 7; i++)
				Tmp[i] = (byte)(V[i] ^ V[i + 8]);
			GetMetaClass().ArrayCopy(V, 8, ref Res, 0, 24);
			for (int i = 0; i <= 7; i++)
				Res[i + 24] = Tmp[i];
		}

		/// <summary>
		/// Reorders bytes so that byte i of each 8-byte quarter k goes to position 4*i + k, which
		/// forms the cipher key.
		/// </summary>
		private void akn(ref byte[] Res, byte[] V)
		{
			for (int i = 0; i <= 7; i++) {
				int TT = i * 4;
				Res[TT] = V[i];
				Res[TT + 1] = V[i + 8];
				Res[TT + 2] = V[i + 16];
				Res[TT + 3] = V[i + 24];
			}
		}

		/// <summary>
		/// One mixing step: the six 16-bit words at 0, 2, 4, 6, 24 and 30 are XORed, everything
		/// shifts down 2 bytes, and the result goes into the top word.
		/// </summary>
		private void ako(ref byte[] Arr)
		{
			UInt16 Tmp = (UInt16)(__Global.Get_Short(Arr, 0) ^ __Global.Get_Short(Arr, 2) ^ __Global.Get_Short(Arr, 4) ^ __Global.Get_Short(Arr, 6) ^ __Global.Get_Short(Arr, 24) ^ __Global.Get_Short(Arr, 30));
			GetMetaClass().ArrayCopy(Arr, 2, ref Arr, 0, 30);
			__Global.Save_Short(ref Arr, 30, Tmp);
		}

		/// <summary> 
		/// The GOST R 34.11 hash object class.
		/// </summary>
		public new class MetaClass : SBGOSTCommon.TElGOSTBase.MetaClass
		{
			internal static readonly TElGOSTMD.MetaClass fInstance = new TElGOSTMD.MetaClass();

			public MetaClass()
			{
			}

			public static TElGOSTMD.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElGOSTMD);
				}
			}

			protected internal override uint GetBlockSize()
			{
				return 32;
			}

			/// <summary>
			/// Returns the digest size.
			/// </summary>
			/// <returns>the digest size.</returns>
			public virtual int DigestSize()
			{
				return __Global.c_GOST_DigestSize;
			}

			public object @new()
			{
				return new TElGOSTMD();
			}

			public object @new(byte[,] SubstBlock)
			{
				return new TElGOSTMD(SubstBlock);
			}
		}
	}
}
