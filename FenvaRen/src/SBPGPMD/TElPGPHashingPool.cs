using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

using SBHashFunction;
using SBPGPUtils;
using SBPGPExceptions;
using SBUtils;
using SBConstants;

namespace SBPGPMD
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		///<summary>
		/// Returns the digest size in bytes for the PGP hash algorithm.
		///</summary>
		public static int MDGetDigestSize(int Algorithm)
		{
			// The digest size comes back in bits, so shifting by 3 gives bytes, e.g. 256 bits
			// gives 32.
			return TElHashFunction.GetDigestSizeBits(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(Algorithm), (SBCryptoProv.TElCustomCryptoProvider)null) >> 3;
		}

		///<summary>
		/// Creates the hash function for the PGP hash algorithm.
		///</summary>
		public static void MDInitialize(ref TElHashFunction HashFunction, int Algorithm)
		{
			HashFunction = new TElHashFunction(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(Algorithm), (SBCryptoProv.TElCustomCryptoProvider)null);
		}

		///<summary>
		/// Hashes the first Size bytes of Data with the PGP hash algorithm.
		///</summary>
		public static byte[] MDHash(int Algorithm, byte[] Data, int Size)
		{
			TElHashFunction HashFunction = null;
			MDInitialize(ref HashFunction, Algorithm);
			HashFunction.Update(Data, 0, Size);
			return MDFinalize(ref HashFunction);
		}

		///<summary>
		/// Returns the digest and frees the hash function.
		///</summary>
		public static byte[] MDFinalize(ref TElHashFunction HashFunction)
		{
			// Finish yields the digest before the function is freed; the ref parameter is then
			// nulled so the caller cannot reuse a freed object.
			byte[] Result = HashFunction.Finish();
			object Obj = HashFunction;
			SBUtils.__Global.FreeAndNil(ref Obj);
			HashFunction = null;
			return Result;
		}
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global {}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPHashingPool : TSBDisposableBase
    {
        private  ArrayList FHashFunctions;
        private  bool FDataIsText;
        private  bool FCompMode;
        private byte[] FSpool;

        private int GetCount()
        {
        	return FHashFunctions.Count;
        }

        /// <summary>
        /// Appends the chunk to the spool and hashes each complete line with its ending replaced by
        /// CR LF. Unless CompMode is set, trailing whitespace is trimmed from each line. Bytes that
        /// may still belong to an unfinished line stay in the spool for the next call.
        /// </summary>
        private void UpdateText(byte[] Buffer, int StartIndex, int Size)
        {
            int EOLLen = 0;
            int i = FSpool == null ? 0 : FSpool.Length;
            SBUtils.__Global.SetLength(ref FSpool, i + Size);
            SBUtils.__Global.SBMove(Buffer, StartIndex, FSpool, i, Size);

            // bla never tests the last spooled byte as a line ending, so an ending at the very end
            // waits for more data. This keeps a CR LF split across two chunks from counting as two
            // line endings.
            int pos = bla(FSpool, 0, Size + i, ref EOLLen);
            while (pos >= 0)
            {
               // Walk back from the byte before the ending; when the line is empty or all
               // whitespace, i drops below 0 and only CR LF is hashed.
               i = pos - 1;
                if (!FCompMode)
                    while (i >= 0 && SBPGPUtils.__Global.IsWhitespace(FSpool[i]))
                        i--;

                if (i >= 0)
                    this.InternalUpdate(FSpool, 0, i + 1);
                this.InternalUpdate((byte[])SBConstants.__Global.CRLFByteArray, 0, 2);
                // Drop the hashed line and its 1- or 2-byte ending, shifting the rest of the spool
                // to the front.
                SBUtils.__Global.SBMove(FSpool, pos + EOLLen, FSpool, 0, FSpool.Length - pos - EOLLen);
                SBUtils.__Global.SetLength(ref FSpool, FSpool.Length - pos - EOLLen);

                pos = bla(FSpool, 0, FSpool == null ? 0 : FSpool.Length, ref EOLLen);
            }

            // check the finish
            i = (FSpool == null ? 0 : FSpool.Length) - 1;
            // Without CompMode, i ends on the last non-whitespace byte, so trailing spaces are
            // held back in case the line continues in the next chunk.
            if (!FCompMode)
                while (i >= 0 && SBPGPUtils.__Global.IsWhitespace(FSpool[i]))
                    i--;
            else
            {
                i = FSpool == null ? 0 : FSpool.Length;
                if (i > 0 && SBPGPUtils.__Global.IsEOL(FSpool[i - 1]))
                    i--;
            }

            if (i > 0)
            {
                // Only the bytes before index i are hashed; the byte at i and everything after it
                // stay in the spool. For example, with "ab  " i is 1, so "a" is hashed and "b  "
                // is kept.
                this.InternalUpdate(FSpool, 0, i);
                SBUtils.__Global.SBMove(FSpool, i, FSpool, 0, FSpool.Length - i);
                SBUtils.__Global.SetLength(ref FSpool, FSpool.Length - i);
            }
        }

        /// <summary>
        /// Every hash function in the pool receives the same bytes in the same order.
        /// </summary>
        private void InternalUpdate(byte[] Buffer, int StartIndex, int Size)
        {
            for (int i = 0, stop_ = FHashFunctions.Count - 1; i <= stop_; i++)
                (FHashFunctions[i] as TElHashFunction).Update(Buffer, StartIndex, Size);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TElHashFunction GetHashFunction(int Index)
        {
        	if (Index >= 0 && Index < FHashFunctions.Count)
                return FHashFunctions[Index] as TElHashFunction;
            else
                throw new SBPGPExceptions.EElPGPInvalidArgException("Index out of bounds");
        }

        public TElPGPHashingPool()
        {
        	FHashFunctions = new ArrayList();
        	FDataIsText = false;
        	FCompMode = false;
            SBUtils.__Global.SetLength(ref FSpool, 0);
			
        }
		
		/// <summary>
		/// Frees each hash function before the list itself; Clear needs the list to still exist.
		/// </summary>
		public override void Destroy()
        {
            this.Clear();
            object HashFunctions = FHashFunctions;
            SBUtils.__Global.FreeAndNil(ref HashFunctions);
            FHashFunctions = null;
            base.Destroy();
        }
        
        ///<summary>
        /// Adds new hash function for the Algorithm.
        ///</summary>
        ///<param name="Algorithm">ID of the hash function.</param>
        ///<returns> If the specified hash function is supported - its index(which can be used with GetHashFunction method) is returned. Otherwise - -1 is returned.</returns>
        public int Add(int Algorithm, bool SkipIfExists = true)
        {
            // The pool is matched on the translated algorithm, not on the PGP code.
            int MD = 0;
            MD = SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(Algorithm);

            // When SkipIfExists is set, a duplicate algorithm returns the existing index and adds
            // nothing.
            if (SkipIfExists)
            {
                for (int i1 = 0, stop_ = FHashFunctions.Count - 1; i1 <= stop_; i1++)
                {
                    if ((FHashFunctions[i1] as TElHashFunction).Algorithm == MD)
                        return i1;
                }
            }

            TElHashFunction HashFunction = null;
            try
            {
                __Global.MDInitialize(ref HashFunction, Algorithm);
            }
            catch (System.Exception E)
            {
                // If the algorithm cannot be created, the default handler decides whether to
                // rethrow; otherwise the method returns -1 and the pool is left unchanged.
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                else
                    return -1;
            }

            return FHashFunctions.Add(HashFunction);
        }
        
        ///<summary>
        /// Clears the list of hash functions.
        ///</summary>
        public void Clear()
        {
            for (int i = 0, stop_ = FHashFunctions.Count - 1; i <= stop_; i++)
            {
                object HashFunction = FHashFunctions[i];
                SBUtils.__Global.FreeAndNil(ref HashFunction);
            }
            
            FHashFunctions.Clear();
            // Emptying the spool drops any partial text line, so the next text starts fresh.
            SBUtils.__Global.SetLength(ref FSpool, 0);
        }
        
        ///<summary>
        /// Removes specified from the hashing pool.
        ///</summary>
        ///<param name="Index">Index of the hash function.</param>
        public void Remove(int Index)
        {
            if ((Index >= 0) && (Index < FHashFunctions.Count))
            {
                // free memory
                object HashFunction = FHashFunctions[Index];
                SBUtils.__Global.FreeAndNil(ref HashFunction);
                FHashFunctions.RemoveAt(Index);
            }
            else
                throw new SBPGPExceptions.EElPGPInvalidArgException("Index out of bounds");
        }
        
        ///<summary>
        /// Resets the state of all hash functions. Called after hashing error occur.
        ///</summary>
        public void Reset()
        {
            for (int i = 0, stop_ = FHashFunctions.Count - 1; i <= stop_; i++)
                (FHashFunctions[i] as TElHashFunction).Reset();
            // The spool is emptied along with the hash state so leftover text is not hashed into
            // the next run.
            SBUtils.__Global.SetLength(ref FSpool, 0);
        }
        
        ///<summary>
        /// Finalizes hashing , no data is needed, just syncs line EOLs.
        ///</summary>
        public void NFinalize()
        {
            //flush what's remained in the spool
            if (this.FDataIsText && FSpool != null && FSpool.Length > 0)
            {
                // Without CompMode, trailing whitespace and line-ending bytes at the end of the
                // data are dropped.
                int i = FSpool.Length - 1;
                if (!FCompMode)
                    while (i >= 0 && (SBPGPUtils.__Global.IsWhitespace(FSpool[i]) || SBPGPUtils.__Global.IsEOL(FSpool[i])))
                        i--;

                if (i >= 0)
                    this.InternalUpdate(FSpool, 0, i + 1);

                // If the data ended with a line ending, exactly one CR LF is hashed, however many
                // endings were trimmed. In CompMode no CR LF is added here.
                if (!FCompMode && SBPGPUtils.__Global.IsEOL(FSpool[FSpool.Length - 1]))
                    this.InternalUpdate((byte[])SBConstants.__Global.CRLFByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFByteArray));
            }
        }
        
        ///<summary>
        /// Updates hash functions with chunk of data.
        ///</summary>
        ///<param name="Buffer">The array to be hased.</param>
        ///<param name="StartIndex">Index of the first byte of the Buffer containing the data to be hashed.</param>
        ///<param name="Size">Amount of bytes to be hashed.</param>
        public void Update(byte[] Buffer, int StartIndex, int Size)
        {
        	// Text mode routes through the spool; binary data goes to the hash functions
        	// unchanged.
        	if (this.FDataIsText)
                this.UpdateText(Buffer, StartIndex, Size);
            else
                this.InternalUpdate(Buffer, StartIndex, Size);
        }
        
        ///<summary>
        /// Updates hash functions with data from the stream.
        ///</summary>
        ///<param name="Count">Amount of bytes to be read and hashed. Specify 0 to read entire stream.</param>
        public void Update(Stream Stream, int Count = 0)
        {
            byte[] Buffer = null;
            SBUtils.__Global.SetLength(ref Buffer, 8192);

            // A Count of 0 means everything up to the stream's Length. Length must fit in an int
            // and be available from the stream.
            if (Count == 0)
            	Count = (int)Stream.Length;
            while (Count > 0)
            {
                int rd = Stream.Read(Buffer, 0, (int)Math.Min((long)8192, Count));
                // A read of zero bytes ends the loop early, so fewer than Count bytes may be
                // hashed without any error.
                if (rd <= 0)
                    break;
                this.Update(Buffer, 0, rd);
                Count -= rd;
            }

            SBUtils.__Global.ReleaseArray(ref Buffer);
        }
        
        ///<summary>
        /// Finds the index of the hash function for the associated PGP code.
        ///</summary>
        ///<param name="Algorithm">PGP code of the hash function (e.g. PGP_HTA_RIPEMD160).</param>
        ///<returns>Index of the hash function, or -1 if no such hash function found.</returns>
        public int GetContextByAlgorithm(int Algorithm)
        {
            // Returns the first match only; if duplicates were added with SkipIfExists off, later
            // ones are never found here.
            int Result = -1;

            int MD = SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(Algorithm);
            for (int i1 = 0, stop_ = FHashFunctions.Count - 1; i1 <= stop_; i1++)
            {
                if ((FHashFunctions[i1] as TElHashFunction).Algorithm == MD)
                {
                    Result = i1;
                    break;
                }
            }

            return Result;
        }

       /// <summary>
       /// Collection of hash functions.
       /// </summary>
        [IndexerName("HashFunctions")]
        public  TElHashFunction this[int Index]
        {
            get
            {
                return this.GetHashFunction(Index);
            }
        }

        /// <summary>
        /// Amount of hash functions in the pool.
        /// </summary>
        public  int Count
        {
            get
            {
                return this.GetCount();
            }
        }

        /// <summary>
        /// Data is text (relevant only for signing).
        /// </summary>
        public bool DataIsText
        {
            get
            {
                return FDataIsText;
            }
            set
            {
                // This can be changed between Update calls; bytes already in the spool are only
                // handled by text-mode paths.
                FDataIsText = value;
            }
        }

        /// <summary>
        /// The value defines how we process input data. If set to true we ignore newline symbols at the end of the data stream.
        /// </summary>
        public bool CompMode
        {
            get
            {
                return FCompMode;
            }
            set
            {
                FCompMode = value;
            }
        }

        /// <summary>
        /// Returns the index of the first CR or LF and sets EOLLen. CR LF and LF CR count as one
        /// 2-byte ending, but CR CR or LF LF count as two separate endings. Returns -1 when none is
        /// found before the last byte.
        /// </summary>
        private int bla(byte[] Buffer, int StartIndex, int Size, ref int EOLLen)
        {
            int res = -1;
            for (int i = 0, stop_ = Size - 2; i <= stop_; i++)
            {
                if (Buffer[i + StartIndex] == 13 /*Cr*/|| Buffer[i + StartIndex] == 10 /*Lf*/)
                {
                    EOLLen = 1;
                    // The byte after the ending is always in range because the loop stops at
                    // Size-2.
                    if (((Buffer[i + StartIndex + 1] == 13 /*Cr*/|| Buffer[i + StartIndex + 1] == 10 /*Lf*/)) && Buffer[i + StartIndex + 1] != Buffer[i + StartIndex])
                    	EOLLen = 2;
                    
                    res = i + StartIndex;
                    break;
                }
            }
            return res;
        }
    }
}
