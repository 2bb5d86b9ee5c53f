/*
 * Holds content bytes either in a memory array or as a region of a stream that starts at an offset
 * and has a set size. Size and Read use the stream when one is set, otherwise the array.
 */
using System;

using SBConstants;
using SBUtils;
using SBCustomCertStorage;
using SBASN1Tree;
using SBX509;
using SBPKCS7Utils;
using SBPKCS12;
using SBRDN;
using SBSharedResource;
using SBPKCS10;
using SBHashFunction;
using SBRandom;
using SBPublicKeyCrypto;

using System.IO;

namespace SBPKCS7
{
	/// <summary>
	/// @exclude
	/// This internal class represents an octet string to be encrypted.
	/// </summary>
	internal class TElPKCS7ContentPart : SBUtils.TSBDisposableBase
	{
		private Stream FStream;
		
		private int FOffset;
		
		private int FSize;
		
		private byte[] FContent;
		
		private int GetSize()
		{
			int Result = 0;
			if (FStream == null) {
				Result = (FContent == null) ? 0 : FContent.Length;
			}
			else
				Result = FSize;

			
			return Result;
		}
		
	
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FContent);
			base.Destroy();
		}

		
		public int Read(ref byte[] Buffer, int StartIndex, int Count, int StartOffset = 0)
		{
			int Result = 0;

			if (FStream == null) {
				// Limits the count to the bytes left after StartOffset. For example, 10 bytes,
				// StartOffset 4 and Count 8 read 6 bytes.
				Result = (int)SBUtils.__Global.Min((long)Count, (long)(((FContent == null) ? 0 : FContent.Length) - StartOffset));
				SBUtils.__Global.SBMove(FContent, StartOffset, Buffer, StartIndex, Result);
			} else 
			{
				int P = (int)FStream.Position;
				try {
					// StartOffset is relative to the region's offset. The caller's stream position
					// is saved and then restored in finally, even if Read throws.
					FStream.Position = StartOffset + FOffset;
					Result = FStream.Read(Buffer, StartIndex, Count);
				} finally {
					FStream.Position = P;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Contains the content size in bytes.
		/// </summary>
		public int Size
		{
			get { return GetSize(); }
		}

		public TElPKCS7ContentPart()
		{
			//nothing to do here
		}
	}
}
