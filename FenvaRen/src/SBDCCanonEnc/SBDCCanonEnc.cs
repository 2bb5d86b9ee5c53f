/*
 * Serializes a tree of TElDCNode objects into a length-prefixed binary form and parses it back.
 * Every string and every block is written as a 4-byte big-endian length followed by its bytes. A
 * node is the wrapped concatenation of its name, value, parameter block and child block.
 * Parameters and children are each sorted as encoded byte arrays before being joined, so the same
 * content added in a different order yields the same bytes. Decoding walks the same layout
 * recursively and checks every declared length against the bytes still allowed for the enclosing
 * block.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SBUtils;
using SBSRP;
using SBX509;
using SBConstants;
using SBHashFunction;
using SBDC;
using SBRandom;
using SBASN1Tree;
using SBDCEnc;
using SBCMS;
using SBASN1;
using SBWinCertStorage;
using SBDCCanonEnc;

namespace SBDCCanonEnc
{
    [ComVisible(true)]
    public class __Global
    {
        internal const string SInvalidFormat = "Invalid format";
        internal static TElDCEncoding G_DCCanonEncoding = null;

        /// <summary>
        /// Creates the shared encoder on the first call and registers it through
        /// RegisterGlobalObject; later calls return that same instance.
        /// </summary>
        public static TElDCEncoding DCCanonEncoding()
		{
			if (G_DCCanonEncoding == null)
			{
				G_DCCanonEncoding = new TElDCCanonEncoding();
				SBUtils.__Global.RegisterGlobalObject(G_DCCanonEncoding);
			}
			return G_DCCanonEncoding;
		}

    }

    [ComVisible(true)]
    public class Unit : __Global
    {

    }

    [ComVisible(true)]
    public class TElDCCanonEncoding  : TElDCEncoding
	{
		/// <summary>
		/// Produces a 4-byte big-endian byte count followed by the UTF-8 bytes, and a null
		/// conversion result is written as length 0. Example: "ab" becomes 00 00 00 02 61 62.
		/// </summary>
		protected byte[] EncodeString(string S)
		{
			byte[] buf = SBStrUtils.__Global.StrToUTF8(S);
			return SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromDWordBE((uint) (buf != null ? buf.Length : 0)), buf);
		}
		
		protected byte[] EncodeArray(byte[] Arr)
		{
			return SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromDWordBE((uint) (Arr != null ? Arr.Length : 0)), Arr);
		}
		
		protected byte[] EncodeNode(TElDCNode Node)
		{
			TElByteArrayList tempList = new TElByteArrayList();
			try
			{
				byte[] paramsr = SBUtils.__Global.EmptyArray();
				int tempInt_i = 0;
				int tempForEndVar1 = (Node.Params.Count - 1);
				if (tempInt_i <= tempForEndVar1)
				{
					tempForEndVar1++;
					do 
					{
						tempList.Add(EncodeString(Node.Params[tempInt_i]));
						tempInt_i++;
					}
					while(tempInt_i != tempForEndVar1);
				}
				// Sorting the encoded parameters fixes their order in the output regardless of how
				// they were added, which is what makes the encoding canonical.
				tempList.Sort();
				tempInt_i = 0;
				int tempForEndVar2 = (tempList.Count - 1);
				if (tempInt_i <= tempForEndVar2)
				{
					tempForEndVar2++;
					do 
					{
						paramsr = SBUtils.__Global.SBConcatArrays(paramsr, tempList[tempInt_i]);
						tempInt_i++;
					}
					while(tempInt_i != tempForEndVar2);
				}
				// The joined parameter encodings get one more length prefix so the decoder can
				// tell where the parameter block ends.
				paramsr = EncodeArray(paramsr);
				tempList.Clear();
				byte[] nodes = SBUtils.__Global.EmptyArray();
				tempInt_i = 0;
				int tempForEndVar3 = (Node.NodeCount - 1);
				if (tempInt_i <= tempForEndVar3)
				{
					tempForEndVar3++;
					do 
					{
						// Children are encoded recursively and then sorted like the parameters.
						// The decoder adds them back in this sorted order, so insertion order of
						// children is not kept across a round trip.
						tempList.Add(EncodeNode(Node[tempInt_i]));
						tempInt_i++;
					}
					while(tempInt_i != tempForEndVar3);
				}
				tempList.Sort();
				tempInt_i = 0;
				int tempForEndVar4 = (tempList.Count - 1);
				if (tempInt_i <= tempForEndVar4)
				{
					tempForEndVar4++;
					do 
					{
						nodes = SBUtils.__Global.SBConcatArrays(nodes, tempList[tempInt_i]);
						tempInt_i++;
					}
					while(tempInt_i != tempForEndVar4);
				}
				nodes = EncodeArray(nodes);
				byte[] result = SBUtils.__Global.SBConcatArrays(EncodeString(Node.Name), EncodeString(Node.Value), paramsr);
				// Final layout is length(name, value, params, nodes). Example: name "a", empty
				// value, no params and no children give 5+4+4+4 = 17 inner bytes, so the node is
				// 00 00 00 11 followed by those 17 bytes, 21 in total.
				result = EncodeArray(SBUtils.__Global.SBConcatArrays(result, nodes));
				return result;
			}
			finally
			{
				object tempObject_tempList = tempList;
				SBUtils.__Global.FreeAndNil(ref tempObject_tempList);
				tempList = (TElByteArrayList) tempObject_tempList;
			}
		}
		
		/// <summary>
		/// Reads one node into Node without consuming more than Count bytes, and reports the bytes
		/// consumed, outer prefix included, in Processed so the caller can charge them to its own
		/// budget. Parameters and children are appended to whatever Node already holds; nothing is
		/// cleared first.
		/// </summary>
		protected void  DecodeNode(TElDCNode Node, System.IO.Stream Stream, int Count, ref uint Processed)
		{
			uint read = 0;
			Processed = 0;
			uint toRead = ReadUInt32FromStream(Stream, Count);
			if (toRead > (uint) (Count - 4))
				throw new EElDCEncodingError(__Global.SInvalidFormat);
			Processed += 4;
			Node.Name = ReadStringFromStream(Stream, (int) toRead, ref read);
			toRead -= read;
			Processed += read;
			Node.Value = ReadStringFromStream(Stream, (int) toRead, ref read);
			toRead -= read;
			Processed += read;
			// pCnt starts as the byte length of the parameter block, and each string read
			// subtracts what it consumed until the block is used up.
			uint pCnt = ReadUInt32FromStream(Stream, (int) toRead);
			toRead -= 4;
			if (pCnt > toRead)
				throw new EElDCEncodingError(__Global.SInvalidFormat);
			Processed += 4;
			while (pCnt > 0)
			{
				string p = ReadStringFromStream(Stream, (int) pCnt, ref read);
				Node.Params.Add(p);
				pCnt -= read;
				toRead -= read;
				Processed += read;
			}
			// The same variable is reused for the length of the child block, which must fit into
			// what remains of the node after this 4-byte prefix.
			pCnt = ReadUInt32FromStream(Stream, (int) toRead);
			if (pCnt > toRead - 4)
				throw new EElDCEncodingError(__Global.SInvalidFormat);
			Processed += 4;
			while (pCnt > 0)
			{
				int cindx = Node.AddNode();
				TElDCNode cn = Node[cindx];
				DecodeNode(cn, Stream, (int) pCnt, ref read);
				// A child that consumed nothing, or more than the remaining block, would leave the
				// loop stuck or out of step, so both cases are rejected.
				if (read == 0 || read > pCnt)
					throw new EElDCEncodingError(__Global.SInvalidFormat);
				pCnt -= read;
				Processed += read;
			}
		}
		
		/// <summary>
		/// Reads a length-prefixed UTF-8 string and sets Read to prefix plus payload size. The
		/// toRead &lt; 0 test catches declared lengths of 2^31 or more, which turn negative when
		/// cast to int.
		/// </summary>
		protected string ReadStringFromStream(System.IO.Stream Stream, int MaxCount, ref uint Read)
		{
            TElDCCanonEncoding dc = this;
			byte[] buf = null;
			Read = 0;
			int toRead = (int) dc.ReadUInt32FromStream(Stream, MaxCount);
			MaxCount -= 4;
			Read += 4;
			if ((toRead < 0) || (toRead > MaxCount))
				throw new EElDCEncodingError(__Global.SInvalidFormat);
			SBUtils.__Global.SetLength(ref buf, toRead);
            // A short read at the end of the stream counts as malformed input rather than yielding
            // a partial string.
            if (Stream.Read(buf, 0, buf != null ? buf.Length : 0) != toRead)
				throw new EElDCEncodingError(__Global.SInvalidFormat);
			Read += (uint) toRead;
			return SBStrUtils.__Global.UTF8ToStr(buf);
		}
		
		/// <summary>
		/// Requires at least 4 bytes of remaining budget and exactly 4 bytes from the stream;
		/// otherwise it throws EElDCEncodingError.
		/// </summary>
		protected uint ReadUInt32FromStream(System.IO.Stream Stream, int MaxCount)
		{
			byte[] tempArr = null;
			if (MaxCount < 4)
				throw new EElDCEncodingError(__Global.SInvalidFormat);
			SBUtils.__Global.SetLength(ref tempArr, 4);
			if (Stream.Read(tempArr, 0, tempArr != null ? tempArr.Length : 0) != 4)
				throw new EElDCEncodingError(__Global.SInvalidFormat);
            return SBUtils.__Global.GetDWordBEFromByteArray(tempArr, 0);
		}

		#region Methods Implementation

		
		public override void  Encode(TElDCNode Root, System.IO.Stream Stream)
		{
            TElDCCanonEncoding dc = this;
            byte[] t = dc.EncodeNode(Root);
            Stream.Write(t, 0, t != null ? t.Length : 0);
		}
		
		public override void  Decode(TElDCNode Root, System.IO.Stream Stream, int Count)
		{
            TElDCCanonEncoding dc = this;
			int PCnt = Count;
			uint processed = 0;

            // A non-positive Count means decode up to the end of the stream, which needs a stream
            // that supports Length and Position.
            if (Count <= 0)
                PCnt = (int)(Stream.Length - Stream.Position);
            dc.DecodeNode(Root, Stream, PCnt, ref processed);
		}
		
		public override string GetName()
		{
			return "Canonical";
		}
		
		public override string GetDescription()
		{
			return "Canonical DC encoding";
		}

		#endregion
	}
}
