/*
 * Loads a PE executable from a stream or file and reads its Authenticode signature block into a
 * list of TElAuthenticodeSignature objects. It then writes a copy of the file with signatures
 * added, replaced or removed. Open runs ReadStream, which checks the headers, stores the header,
 * checksum and security-directory offsets in fields, and parses the signature block. It then makes
 * one pass over the file that feeds the image checksums and one hash for each distinct digest
 * algorithm. Every later call depends on those fields and on FSignatures, so Open must come first.
 * Save then picks one of four write paths, and Close or Destroy releases all state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using SBTypes;
using SBUtils;
using SBMessages;
using SBSHA;
using SBHashFunction;
using SBStreams;
using SBRandom;
using SBX509;
using SBPublicKeyCrypto;
using SBRSA;
using SBPKCS7;
using SBPKCS7Utils;
using SBASN1Tree;
using SBASN1;
using SBRC4;
using SBConstants;
using SBCryptoProv;

namespace SBAuthenticode
{
	/// <summary>
	/// Component that owns the loaded stream, the signature list and the cached file digests.
	/// FSignatures[0] is the primary signature and any later entries are nested signatures.
	/// </summary>
	[ToolboxItem(true)]
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElAuthenticodeManager : TSBControlBase
	{
		/// <summary>
		/// Checksum computed over the whole file at open time, skipping the stored checksum field.
		/// </summary>
		protected internal UInt32 FActualChecksum;
	
		/// <summary>
		/// Running checksum over every byte except the checksum field, the 8-byte security
		/// directory entry and the signature block. SaveUnsignedFile finishes it to produce a
		/// checksum for an unsigned image.
		/// </summary>
		protected internal TElAuthenticodeChecksum FBaseChecksum;
	
		/// <summary>
		/// Chunk buffer shared by the copy and hash passes. It is sized to FBufferSize at the start
		/// of each pass and released in that pass's finally block.
		/// </summary>
		protected internal Byte[] FBuffer;
	
		protected internal Int32 FBufferSize;
	
		/// <summary>
		/// Zero bytes that are appended when a file gets its first signature, so the signature
		/// block starts on a 16-byte boundary.
		/// </summary>
		protected internal Byte[] FPadding;
	
		/// <summary>
		/// Either 0 or 16. It is added to the security-directory offset when the optional header
		/// has the 64-bit layout.
		/// </summary>
		protected internal UInt32 FPEDelta64Bit;

		/// <summary>
		/// Offset of the "PE\0\0" stamp. A value of 0 means no file is loaded, which is what
		/// CheckLoaded tests.
		/// </summary>
		protected internal UInt32 FPEHeaderOffset;

		/// <summary>
		/// File offset of the signature block, or 0 when the file is unsigned.
		/// </summary>
		protected internal UInt32 FPESignatureOffset;

		protected internal UInt32 FPESignatureSize;
	
		/// <summary>
		/// True when a signature exists but does not end exactly at end of file. Editing it would
		/// then drop the trailing bytes, so edits are refused.
		/// </summary>
		protected internal Boolean FReadOnly;
	
		protected internal ArrayList FSignatures; // of TElAuthenticodeSignature
	
		protected internal UInt32 FSpecifiedChecksum;

		protected internal Stream FStream;

		protected internal Boolean FStreamOwned;

		/// <summary>
		/// Cached file digests indexed by the digest algorithm enum value. An empty entry means the
		/// digest has not been computed.
		/// </summary>
		protected internal Byte[][] FDigests = new byte[11][];

		protected internal SBUtils.TSBProgressEvent FOnProgress;
	
		/// <summary>
		/// Serializes every signature after the first as a standalone blob, then saves the first
		/// signature with that list as its nested signatures. FSignatures must not be empty; Save
		/// only calls this through SaveSignedFile when Count &gt; 0.
		/// </summary>
		protected internal Byte[] AssembleSignatures(Stream OriginalStream)
		{
			Byte[] Result = default(Byte[]);
			TElAuthenticodeSignature TheSignature = null;
			TElByteArrayList NestedSignatures = null;
			try
			{
				TheSignature = FSignatures[(Int32)(0)] as TElAuthenticodeSignature;
				if (FSignatures.Count > 1)
				{
					NestedSignatures = new SBUtils.TElByteArrayList();
					Int32 LastIndex = (FSignatures.Count - 1);
					Int32 i = (Int32)(1);
					// Runs i over 1..Count-1. The guard skips the loop when there is only one
					// signature, and LastIndex is bumped so the do-while stops after the last
					// index.
					if (i <= LastIndex)
					{
						checked { LastIndex++; }
						do
						{
							TElAuthenticodeSignature TheNestedSignature = FSignatures[i] as TElAuthenticodeSignature;
							Byte[] TempBuf = TheNestedSignature.Save(null, (Boolean)(false));
							NestedSignatures.Add(TempBuf);
							SBUtils.__Global.ReleaseArray(ref TempBuf);
							i = (Int32)checked(i+1);
						}
						while (i != LastIndex);
					}
				}
				Result = TheSignature.Save(NestedSignatures, (Boolean)(true));
			}
			finally
			{
				object temp_obj=NestedSignatures;
				SBUtils.__Global.FreeAndNil(ref temp_obj);
				NestedSignatures=(TElByteArrayList)temp_obj;
			}
			return Result;
		}
	
		/// <summary>
		/// Feeds the same byte range to up to two checksums and to each non-null hash. A null
		/// checksum or hash array is simply skipped, which lets callers pick which accumulators see
		/// a region.
		/// </summary>
		protected internal void CalcBuffer(Byte[] Buffer, Int32 Offset, Int32 Size, TElAuthenticodeChecksum Checksum1, TElAuthenticodeChecksum Checksum2, TElHashFunction[] Hashes)
		{
			if (Checksum1 != null)
			{
				Checksum1.Update(Buffer, Offset, Size);
			}
			if (Checksum2 != null)
			{
				Checksum2.Update(Buffer, Offset, Size);
			}
			Int32 HashCount = (Hashes!=null ? ((Array)Hashes).Length : 0);
			if (HashCount > 0)
			{
				Int32 LastIndex = (HashCount - 1);
				Int32 i = (Int32)(0);
				if (i <= LastIndex)
				{
					checked { LastIndex++; }
					do
					{
						if (Hashes[(Int32)(i)] != null)
						{
							Hashes[(Int32)(i)].Update(Buffer, Offset, Size);
						}
						i = (Int32)checked(i+1);
					}
					while (i != LastIndex);
				}
			}
		}
	
		protected internal void CalcBuffer(Byte[] Buffer, TElAuthenticodeChecksum Checksum1, TElAuthenticodeChecksum Checksum2, TElHashFunction[] Hashes)
		{
			// A null buffer gives a size of 0, so nothing is updated.
			CalcBuffer(Buffer, (Int32)(0), (Int32)(Buffer!=null ? ((Array)Buffer).Length : 0), Checksum1, Checksum2, Hashes);
		}
	
		/// <summary>
		/// Only unsigned files get padding. For example, a size of 1000 gives 1000 &amp; 15 = 8, so
		/// 8 zero bytes are added and a new signature would start at 1008.
		/// </summary>
		protected internal void CalcPadding()
		{
			if (FPESignatureOffset == 0)
			{
				UInt32 TempSize = (UInt32)((UInt32)SBStreams.__Global.StreamSize(FStream));
				if ((TempSize & 15) == 0)
				{
					SBUtils.__Global.SetLength(ref(FPadding), (Int32)(0));
				}
				else
				{
					SBUtils.__Global.SetLength(ref(FPadding), (Int32)(16 - (TempSize & 15)));
					SBUtils.__Global.FillChar(FPadding, 0, (Byte)(FPadding!=null ? ((Array)FPadding).Length : 0), 0);
				}
			}
		}
	
		/// <summary>
		/// Reads from the current position up to ToPosition in buffer-sized chunks and feeds each
		/// chunk to the given accumulators. With a 102400-byte buffer and 250000 bytes to read, the
		/// chunks are 102400, 102400 and 45200. FBuffer must already be sized by the caller.
		/// </summary>
		protected internal void CalcPart(Stream Stream, Int64 ToPosition, Int64 Total, TElAuthenticodeChecksum Checksum1, TElAuthenticodeChecksum Checksum2, TElHashFunction[] Hashes)
		{
			Int32 RestToRead = unchecked((Int32)(ToPosition - SBStreams.__Global.StreamPosition(Stream)));
			while (RestToRead > 0)
			{
				Int32 ToRead = (Int32)SBUtils.__Global.Min((Int64)(RestToRead), (Int64)(FBuffer!=null ? ((Array)FBuffer).Length : 0));
				SBStreams.__Global.StreamRead(Stream, ref(FBuffer), 0, ToRead);
				CalcBuffer(FBuffer, 0, ToRead, Checksum1, Checksum2, Hashes);
				RestToRead -= ToRead;
				// Progress is reported as an absolute stream position.
				DoProgress(ToPosition - RestToRead, Total);
			}
		}
	
		/// <summary>
		/// Builds one hash object for each distinct digest algorithm used by the loaded signatures.
		/// It hashes the file and the full-image checksum in one pass, then stores the digests in
		/// FDigests.
		/// </summary>
		protected internal void CalcStream(Stream Stream)
		{
			Int32[] Algorithms = new Int32[11];
			Int32 AlgorithmCount = (Int32)(0);
			TElHashFunction[] Hashes = default(TElHashFunction[]);
			if (FSignatures.Count == 0)
			{
				Hashes = new SBHashFunction.TElHashFunction[0];
			}
			else
			{
				// Algorithms maps an enum value to a slot in Hashes, or -1 if no signature uses
				// it. For example, signatures using SHA1, SHA256 and SHA1 give SHA1 → 0, SHA256 →
				// 1 and AlgorithmCount 2, so SHA1 is hashed once.
				for (TSBAuthenticodeDigestAlgorithm Algorithm=TSBAuthenticodeDigestAlgorithm.acdUnknown;Algorithm<=TSBAuthenticodeDigestAlgorithm.acdSHA3_512;++Algorithm)
				{
					Algorithms[(Int32)(Algorithm)] = -1;
				}
				Int32 LastIndex = (FSignatures.Count - 1);
				Int32 i = 0;
				if (i <= LastIndex)
				{
					checked { LastIndex++; }
					do
					{
						if (Algorithms[(Int32)((FSignatures[(Int32)(i)] as TElAuthenticodeSignature).FileDigestAlgorithm)] < 0)
						{
							Algorithms[(Int32)((FSignatures[(Int32)(i)] as TElAuthenticodeSignature).FileDigestAlgorithm)] = AlgorithmCount;
							AlgorithmCount = (Int32)checked(AlgorithmCount+1);
						}
						i = (Int32)checked(i+1);
					}
					while (i != LastIndex);
				}
				Hashes = new TElHashFunction[AlgorithmCount];
			}
			TElAuthenticodeChecksum Checksum = new TElAuthenticodeChecksum();
			try
			{
				if ((Hashes!=null ? ((Array)Hashes).Length : 0) > 0)
				{
					for (TSBAuthenticodeDigestAlgorithm Algorithm=TSBAuthenticodeDigestAlgorithm.acdUnknown;Algorithm<=TSBAuthenticodeDigestAlgorithm.acdSHA3_512;++Algorithm)
					{
						if (Algorithms[(Int32)(Algorithm)] >= 0)
						{
							Hashes[Algorithms[(Int32)(Algorithm)]] = new SBHashFunction.TElHashFunction(__Global.GetDigestAlgorithm(Algorithm), (TElCustomCryptoProvider)null);
						}
					}
				}
				// Passing true also updates FBaseChecksum. Open is the only path that does this,
				// and Clear resets it before each open.
				CalcStream(Stream, Checksum, (Boolean)(true), Hashes);
				// The checksum is finished with the full file length.
				FActualChecksum = Checksum.Finish((UInt32)((UInt32)SBStreams.__Global.StreamSize(Stream)));
				FinishHashes(Hashes);
			}
			finally
			{
				Int32 HashCount = (Hashes!=null ? ((Array)Hashes).Length : 0);
				Int32 LastIndex = (HashCount - 1);
				Int32 i = (Int32)(0);
				if (i <= LastIndex)
				{
					checked { LastIndex++; }
					do
					{
						object temp_obj=Hashes[(Int32)(i)];
						SBUtils.__Global.FreeAndNil(ref temp_obj);
						Hashes[(Int32)(i)]=(TElHashFunction)temp_obj;
						i = (Int32)checked(i+1);
					}
					while (i != LastIndex);
				}
				object temp_obj2=Checksum;
				SBUtils.__Global.FreeAndNil(ref temp_obj2);
				Checksum=(TElAuthenticodeChecksum)temp_obj2;
			}
		}
	
        /// <summary>
        /// Walks the file region by region, in file order. The checksum field is never fed to
        /// anything, and the 8-byte security entry goes only to Checksum. Bytes from the signature
        /// offset to the end also go only to Checksum. All other bytes go to Checksum, the base
        /// checksum and the hashes. HashesDummy is an empty array used to keep regions out of the
        /// hashes.
        /// </summary>
        protected internal void CalcStream(Stream Stream, TElAuthenticodeChecksum Checksum, Boolean CalcBaseChecksum, TElHashFunction[] Hashes)
		{
			SBUtils.__Global.SetLength(ref(FBuffer), (Int32)(FBufferSize));
			try
			{
				TElAuthenticodeChecksum TheBaseChecksum = default(TElAuthenticodeChecksum);
				if (CalcBaseChecksum)
				{
					TheBaseChecksum = FBaseChecksum;
				}
				else
				{
					TheBaseChecksum = null;
				}
				TElHashFunction[] HashesDummy = new SBHashFunction.TElHashFunction[0];

				// preparing
				SBStreams.__Global.StreamRewind(Stream);
				Int64 StreamLen = (Int64)(SBStreams.__Global.StreamSize(Stream));
				DoProgress((Int64)(0), (Int64)(StreamLen));

				// PE-ExE header till Checksum field
				CalcPart(Stream, (Int64)((Int64)(FPEHeaderOffset) + 88), (Int64)(StreamLen), (TElAuthenticodeChecksum)(Checksum), (TElAuthenticodeChecksum)(TheBaseChecksum), (TElHashFunction[])(Hashes));
				// Skips the 4-byte stored checksum so the checksum value does not depend on
				// itself.
				SBStreams.__Global.StreamSkip(Stream, (Int64)(4));

				// PE-ExE header from Checksum field till Security field of Data Directories
				CalcPart(Stream, (Int64)(FPEHeaderOffset + FPEDelta64Bit + 152), (Int64)(StreamLen), (TElAuthenticodeChecksum)(Checksum), (TElAuthenticodeChecksum)(TheBaseChecksum), (TElHashFunction[])(Hashes));
				// The 8-byte security directory entry holds the signature offset and size, which
				// change when signing. That is why it is left out of the hashes and the base
				// checksum.
				CalcPart(Stream, (Int64)((Int64)((UInt64)((UInt64)((UInt64)FPEHeaderOffset + FPEDelta64Bit) + 152)) + 8), (Int64)(StreamLen), (TElAuthenticodeChecksum)(Checksum), (TElAuthenticodeChecksum)(null), (TElHashFunction[])(HashesDummy));

				// everything after the security field
				if (FPESignatureOffset == 0)
				{
					CalcPart(Stream, (Int64)(SBStreams.__Global.StreamSize(Stream)), (Int64)(StreamLen), (TElAuthenticodeChecksum)(Checksum), (TElAuthenticodeChecksum)(TheBaseChecksum), (TElHashFunction[])(Hashes));
					// The padding is hashed but not fed to either checksum.
					if ((FPadding!=null ? ((Array)FPadding).Length : 0) != 0)
					{
						CalcBuffer(FPadding, null, null, Hashes);
					}
				}
				else
				{
					CalcPart(Stream, (Int64)(FPESignatureOffset), (Int64)(StreamLen), (TElAuthenticodeChecksum)(Checksum), (TElAuthenticodeChecksum)(TheBaseChecksum), (TElHashFunction[])(Hashes));
					// The existing signature block, up to end of file, feeds only the full-image
					// checksum.
					CalcPart(Stream, (Int64)(SBStreams.__Global.StreamSize(Stream)), (Int64)(StreamLen), (TElAuthenticodeChecksum)(Checksum), (TElAuthenticodeChecksum)(null), (TElHashFunction[])(HashesDummy));
				}
			}
			finally
			{
				// The buffer lives only for the duration of the pass, even when it is cancelled or
				// fails.
				SBUtils.__Global.ReleaseArray(ref(FBuffer));
			}
		}
	
		protected internal void CheckLoaded()
		{
			if ((FStream == null) || (FPEHeaderOffset == 0))
			{
				// Thrown when Open has not succeeded, because FPEHeaderOffset stays 0 until
				// ReadStream reads it.
				throw new EElAuthenticodeError(9224, "No PE file open");
			}
		}
	
		protected internal void CheckReadOnly()
		{
			if (FReadOnly)
			{
				throw new EElAuthenticodeError(9225, "Authenticode block is not at the file end so, it's not safe to remove it");
			}
		}
	
		/// <summary>
		/// Resets the manager to its unloaded state. A stream opened by file name is freed here,
		/// while a caller's stream is only dropped. FReadOnly goes back to true until the next
		/// ReadStream.
		/// </summary>
		protected internal void Clear()
		{
			ClearSignatures();
			ClearDigests();
			FActualChecksum = (UInt32)(0);
			FBaseChecksum.Clear();
			SBUtils.__Global.ReleaseArray(ref(FBuffer));
			SBUtils.__Global.ReleaseArray(ref(FPadding));
			FPEDelta64Bit = (UInt32)(0);
			FPEHeaderOffset = (UInt32)(0);
			FPESignatureOffset = (UInt32)(0);
			FPESignatureSize = (UInt32)(0);
			FReadOnly = (Boolean)(true);
			FSpecifiedChecksum = (UInt32)(0);
			if (FStreamOwned)
			{
				object temp_obj3=FStream;
				SBUtils.__Global.FreeAndNil(ref temp_obj3);
				FStream=(Stream)temp_obj3;
			}
			else
			{
				FStream = null;
			}
		}

		protected internal void ClearDigests()
		{
			for (TSBAuthenticodeDigestAlgorithm Algorithm=TSBAuthenticodeDigestAlgorithm.acdUnknown;Algorithm<=TSBAuthenticodeDigestAlgorithm.acdSHA3_512;++Algorithm)
			{
				SBUtils.__Global.ReleaseArray(ref(FDigests[(Int32)(Algorithm)]));
			}
		}

		protected internal void ClearSignatures()
		{
			Int32 LastIndex = (FSignatures.Count - 1);
			Int32 i = (Int32)(0);
			if (i <= LastIndex)
			{
				checked { LastIndex++; }
				do
				{
					TElAuthenticodeSignature TempSignature = FSignatures[(Int32)(i)] as TElAuthenticodeSignature;
					// The slot is set to null before the object is freed, so the list never holds
					// a freed signature while the loop runs.
					FSignatures[(Int32)(i)] = null;
					object temp_obj=TempSignature;
					SBUtils.__Global.FreeAndNil(ref temp_obj);
					TempSignature=(TElAuthenticodeSignature)temp_obj;
					i = (Int32)checked(i+1);
				}
				while (i != LastIndex);
			}
			FSignatures.Clear();
		}
	
		/// <summary>
		/// Copies FromStream from its current position up to EndPosition into ToStream, in
		/// FBuffer-sized chunks, optionally feeding a checksum. The caller must size FBuffer first
		/// and position FromStream correctly.
		/// </summary>
		protected internal void CopyStreamPart(Stream FromStream, Stream ToStream, Int64 EndPosition, Int64 Total, TElAuthenticodeChecksum Checksum)
		{
			Int32 RestToRead = unchecked((Int32)(EndPosition - SBStreams.__Global.StreamPosition(FromStream)));
			while (RestToRead > 0)
			{
				Int32 ToRead = (Int32)SBUtils.__Global.Min((Int64)(RestToRead), (Int64)(FBuffer!=null ? ((Array)FBuffer).Length : 0));
				SBStreams.__Global.StreamRead(FromStream, ref(FBuffer), 0, ToRead);
				if (Checksum != null)
				{
					Checksum.Update(FBuffer, 0, ToRead);
				}
				SBStreams.__Global.StreamWrite(ToStream, FBuffer, 0, ToRead);
				RestToRead -= ToRead;
				DoProgress(EndPosition - RestToRead, Total);
			}
		}
	
		/// <summary>
		/// The handler receives (sender, Total, Current, cancel flag). Setting the flag aborts the
		/// current open or save by throwing error 9218. This also applies to the pass inside Open.
		/// </summary>
		protected internal void DoProgress(Int64 Current, Int64 Total)
		{
			Boolean Dummy = false;
			if (FOnProgress != null)
			{
				FOnProgress(this, Total, Current, ref(Dummy));
				if (Dummy)
				{
					throw new EElAuthenticodeError(9218, "Operation cancelled");
				}
			}
		}
	
		/// <summary>
		/// Finishes each non-null hash and stores the result in FDigests under the algorithm
		/// reported by the hash object. Any previously cached digest for that algorithm is
		/// replaced.
		/// </summary>
		protected internal void FinishHashes(TElHashFunction[] Hashes)
		{
			Int32 HashCount = (Hashes!=null ? ((Array)Hashes).Length : 0);
			if (HashCount == 0)
			{
				return;
			}
			Int32 LastIndex = (HashCount - 1);
			Int32 i = (Int32)(0);
			if (i <= LastIndex)
			{
				checked { LastIndex++; }
				do
				{
					if (Hashes[(Int32)(i)] != null)
					{
						TSBAuthenticodeDigestAlgorithm TempDigestType = __Global.GetAuthenticodeDigestAlgorithm(Hashes[(Int32)(i)].Algorithm);
						SBUtils.__Global.ReleaseArray(ref(FDigests[(Int32)(TempDigestType)]));
						FDigests[(Int32)(TempDigestType)] = Hashes[(Int32)(i)].Finish();
					}
					i = (Int32)checked(i+1);
				}
				while (i != LastIndex);
			}
		}
	
		/// <summary>
		/// Returns the cached digest when Open already computed it for a signature's algorithm.
		/// Otherwise it runs a hash-only pass over FStream with no checksums and stores the result.
		/// acdUnknown is rejected because it has no hash function.
		/// </summary>
		protected internal Byte[] GetDigest(TSBAuthenticodeDigestAlgorithm DigestAlgorithm)
		{
			if (DigestAlgorithm == TSBAuthenticodeDigestAlgorithm.acdUnknown)
			{
				throw new EElAuthenticodeError(9217, "Invalid algorithm or unsupported algorithm");
			}
			if ((FDigests[(Int32)(DigestAlgorithm)]!=null ? ((Array)FDigests[(Int32)(DigestAlgorithm)]).Length : 0) == 0)
			{
				TElHashFunction[] TempHashes = new SBHashFunction.TElHashFunction[]{new SBHashFunction.TElHashFunction(__Global.GetDigestAlgorithm(DigestAlgorithm), (TElCustomCryptoProvider)null)};
				try
				{
					// Passing false keeps this extra pass from adding bytes to FBaseChecksum a
					// second time.
					CalcStream(FStream, null, (Boolean)(false), TempHashes);
					FDigests[(Int32)(DigestAlgorithm)] = TempHashes[(Int32)(0)].Finish();
				}
				finally
				{
					object temp_obj=TempHashes[(Int32)(0)];
					SBUtils.__Global.FreeAndNil(ref temp_obj);
					TempHashes[(Int32)(0)]=(TElHashFunction)temp_obj;
				}
			}
			return SBUtils.__Global.CloneArray(FDigests[(Int32)(DigestAlgorithm)]);
		}
	
		protected internal TElAuthenticodeSignature GetSignature(Int32 Index)
		{
			return FSignatures[(Int32)(Index)] as TElAuthenticodeSignature;
		}
	
		protected internal Int32 GetSignatureCount()
		{
			return (Int32)(FSignatures.Count);
		}
	
        /// <summary>
        /// Turns each nested-signature blob into its own TElAuthenticodeSignature and appends it to
        /// FSignatures, after the primary.
        /// </summary>
        protected internal void LoadNestedAuthenticode(TElByteArrayList Storage)
		{
			if (Storage.Count == 0)
			{
				return;
			}
			Int32 LastIndex = (Storage.Count - 1);
			Int32 i = (Int32)(0);
			if (i <= LastIndex)
			{
				checked { LastIndex++; }
				do
				{
					MemoryStream MS = new MemoryStream();
					try
					{
						SBStreams.__Global.StreamWrite(MS, Storage[(Int32)(i)], (Int32)(0), (Int32)((Storage[(Int32)(i)]!=null ? ((Array)Storage[(Int32)(i)]).Length : 0)));
						SBStreams.__Global.StreamRewind(MS);
						TElAuthenticodeSignature TheSignature = new TElAuthenticodeSignature(this);
						try
						{
							FSignatures.Add(TheSignature);
							TheSignature.Load(MS, (Boolean)(false));
							// After a successful Load, MS is set to null, so the outer catch does
							// not free it.
							MS = null;
						}
						catch (Exception LoadError)
						{
							object temp_obj=TheSignature;
							SBUtils.__Global.FreeAndNil(ref temp_obj);
							TheSignature=(TElAuthenticodeSignature)temp_obj;
							// A load error is rethrown only when DefaultExceptionHandler returns
							// true. Otherwise the loop goes on to the next blob.
							if (SBUtils.__Global.DefaultExceptionHandler(LoadError))
							{
								throw;
							}
						}
					}
					catch (System.Exception)
					{
						object temp_obj2=MS;
						SBUtils.__Global.FreeAndNil(ref temp_obj2);
						MS=(MemoryStream)temp_obj2;
						throw;
					}
					i = (Int32)checked(i+1);
				}
				while (i != LastIndex);
			}
		}
	
		/// <summary>
		/// Moves a signature by reference. A signature not in the list is ignored, and NewIndex is
		/// clamped to 0..Count-1 before the index overload runs.
		/// </summary>
		protected internal void MoveSignature(TElAuthenticodeSignature Signature, Int32 NewIndex)
		{
			Int32 TheSignature = (Int32)(FSignatures.IndexOf((Object)(Signature)));
			if (TheSignature < 0)
			{
				return;
			}
			if (NewIndex < 0)
			{
				NewIndex = (Int32)(0);
			}
			else
			{
				if (NewIndex >= FSignatures.Count)
				{
					NewIndex = (Int32)(FSignatures.Count - 1);
				}
			}
			MoveSignature((Int32)(TheSignature), (Int32)(NewIndex));
		}
	
		/// <summary>
		/// Removes the entry first and then inserts it, so NewIndex refers to the shortened list.
		/// For example, [A,B,C] moved from 0 to 2 becomes [B,C] and then [B,C,A]. Out-of-range
		/// indexes are not clamped here.
		/// </summary>
		public void MoveSignature(Int32 CurrentIndex, Int32 NewIndex)
		{
			if (CurrentIndex == NewIndex)
			{
				return;
			}
			CheckReadOnly();
			TElAuthenticodeSignature Buffer = this[(Int32)(CurrentIndex)];
			FSignatures.RemoveAt((Int32)(CurrentIndex));
			FSignatures.Insert((Int32)(NewIndex), (Object)(Buffer));
		}

		/// <summary>
		/// The block layout is a 4-byte length equal to the whole block size, a 4-byte magic value,
		/// and then the encoded signature. Blocks of 8 bytes or fewer have no signature data and
		/// are rejected.
		/// </summary>
		protected internal void ParseAuthenticode(Byte[] Buffer)
		{
			if ((Buffer!=null ? ((Array)Buffer).Length : 0) <= 8)
			{
				throw new EElAuthenticodeError(9223, "Signature section is too small, so it must be corrupted");
			}
			UInt32 SignatureLength = (UInt32)(__Global.BytesToUInt32(Buffer, (Int32)(0)));
			if ((SignatureLength != (Buffer!=null ? ((Array)Buffer).Length : 0)))
			{
				throw new EElAuthenticodeError(9223, "Actual signature size differs from the size stored in the signature");
			}
			if (__Global.BytesToUInt32(Buffer, (Int32)(4)) != 131584)
			{
				throw new EElAuthenticodeError(9223, "There is no \"magic\" number, the signature must be corrupted");
			}
			MemoryStream MS = new MemoryStream();
			try
			{
				// Only the bytes after the 8-byte header are passed to the signature loader.
				SBStreams.__Global.StreamWrite(MS, Buffer, (Int32)(8), (Int32)(SignatureLength - 8));
				SBStreams.__Global.StreamRewind(MS);
				TElAuthenticodeSignature TheSignature = new TElAuthenticodeSignature(this);
				try
				{
					TheSignature.Load(MS, (Boolean)(true));
					MS = null;
					// The primary signature is added first, so it always sits at index 0.
					FSignatures.Add(TheSignature);
				}
				catch (Exception)
				{
					object temp_obj=TheSignature;
					SBUtils.__Global.FreeAndNil(ref temp_obj);
					TheSignature=(TElAuthenticodeSignature)temp_obj;
					throw;
				}

				// Nested-signature attributes are moved out of the primary message into
				// FSignatures. The index is not advanced after a removal, because the next
				// attribute shifts into slot i.
				TElPKCS7Attributes unsignedAttrs = TheSignature.FMessage[(Int32)(0)].CustomUnsignedAttributes;
				Int32 i = 0;
				while (i < unsignedAttrs.Count)
				{
					if (SBUtils.__Global.CompareContent(unsignedAttrs[i], SBConstants.__Global.SB_OID_SPC_NESTED_SIGNATURE))
					{
						LoadNestedAuthenticode(unsignedAttrs.get_Values(i));
						unsignedAttrs.Remove(i);
					}
					else
					{
						++i;
					}
				}
			}
			finally
			{
				object temp_obj2=MS;
				SBUtils.__Global.FreeAndNil(ref temp_obj2);
				MS=(MemoryStream)temp_obj2;
			}
		}
	
		/// <summary>
		/// Validates the DOS and PE headers, records the offsets, and loads the signature block if
		/// there is one. It then computes padding, checksums and digests. It returns true only when
		/// the file has a signature, and throws on any malformed header.
		/// </summary>
		protected internal Boolean ReadStream(Stream Stream)
		{
			Byte[] Buffer = null;
			SBUtils.__Global.CheckLicenseKey(5);
			// Throws EElLicenseError when the package check fails.
			if (!((SBUtils.__Global.SwSPackageIncluded(1))))
			{
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				__Global.TickCounter();
			}
			Boolean Result = false;
			if (SBStreams.__Global.StreamSize(Stream) < 64)
			{
				throw new EElAuthenticodeError(9219, "File size is too small, so it is not a correct EXE-file");
			}
			SBUtils.__Global.SetLength(ref(Buffer), (Int32)(4));
			SBStreams.__Global.StreamRead(Stream, ref(Buffer), (Int32)(0), (Int32)(2));
			if ((Buffer[(Int32)(0)] != 77) || (Buffer[(Int32)(1)] != 90))
			{
				throw new EElAuthenticodeError(9220, "The file seems not to be a valid EXE-file as it doesn't contain a correct MZ stamp");
			}
			// Offset 60 of the DOS header holds the position of the PE header.
			SBStreams.__Global.StreamSetPosition(Stream, (Int64)(60));
			SBStreams.__Global.StreamRead(Stream, ref(Buffer), (Int32)(0), (Int32)(4));
			FPEHeaderOffset = (UInt32)(__Global.BytesToUInt32(Buffer, (Int32)(0)));
			// Requires at least 160 bytes from the PE header onward, which covers the checksum
			// field read at +88.
			if ((UInt64)(FPEHeaderOffset) + 160 > (UInt64)SBStreams.__Global.StreamSize(Stream))
			{
				throw new EElAuthenticodeError(9221, "PE header offset {0} is greater then file size {1}", checked((Int32)((UInt64)((UInt64)(FPEHeaderOffset) + 160))), (Int32)(SBStreams.__Global.StreamSize(Stream)));
			}

			SBStreams.__Global.StreamSetPosition(Stream, (Int64)(FPEHeaderOffset));
			SBStreams.__Global.StreamRead(Stream, ref(Buffer), (Int32)(0), (Int32)(4));
			if ((Buffer[(Int32)(0)] != 80) || (Buffer[(Int32)(1)] != 69) || (Buffer[(Int32)(2)] != 0) || (Buffer[(Int32)(3)] != 0))
			{
				throw new EElAuthenticodeError(9221, "The file seems not to be a valid PE-file as it doesn't contain a correct PE stamp");
			}
			if (SBStreams.__Global.StreamPosition(Stream) + 20 >= SBStreams.__Global.StreamSize(Stream))
			{
				throw new EElAuthenticodeError(9219, "File size is too small, so it is not a correct EXE-file");
			}
			// Position is now just after the 4-byte stamp, so the 2 bytes read here sit at PE
			// header + 24.
			SBStreams.__Global.StreamSetPosition(Stream, (Int64)((Int64)((UInt64)(SBStreams.__Global.StreamPosition(Stream)) + 20)));
			SBStreams.__Global.StreamRead(Stream, ref(Buffer), (Int32)(0), (Int32)(2));
			if ((Buffer[(Int32)(0)] == 11) && (Buffer[(Int32)(1)] == 2))
			{
				// Bytes 11,2 select the 64-bit layout, which moves the security directory 16 bytes
				// further.
				FPEDelta64Bit = (UInt32)(16);
			}
			SBStreams.__Global.StreamSetPosition(Stream, (Int64)((Int64)((UInt64)((UInt64)(FPEHeaderOffset) + 88))));
			SBStreams.__Global.StreamRead(Stream, ref(Buffer), (Int32)(0), (Int32)(4));
			FSpecifiedChecksum = (UInt32)(__Global.BytesToUInt32(Buffer, (Int32)(0)));
			SBStreams.__Global.StreamSetPosition(Stream, (Int64)((Int64)((UInt64)((UInt64)(FPEHeaderOffset + FPEDelta64Bit) + 152))));
			SBStreams.__Global.StreamRead(Stream, ref(Buffer), (Int32)(0), (Int32)(4));
			FPESignatureOffset = (UInt32)(__Global.BytesToUInt32(Buffer, (Int32)(0)));
			SBStreams.__Global.StreamRead(Stream, ref(Buffer), (Int32)(0), (Int32)(4));
			FPESignatureSize = (UInt32)(__Global.BytesToUInt32(Buffer, (Int32)(0)));
			// An unsigned file may carry a stale size, so it is forced to 0. For a signed file,
			// the size must be nonzero and the block must fit inside the stream.
			if (FPESignatureOffset == 0)
			{
				FPESignatureSize = (UInt32)(0);
			}
			else
			{
				if ((FPESignatureSize == 0) || ((UInt64)(FPESignatureOffset) + (UInt64)(FPESignatureSize) > (UInt64)SBStreams.__Global.StreamSize(Stream)))
				{
					throw new EElAuthenticodeError(9223, "Signature parameters are invalid");
				}
			}
			if (FPESignatureOffset != 0)
			{
				SBStreams.__Global.StreamSetPosition(Stream, (Int64)(FPESignatureOffset));
				SBUtils.__Global.SetLength(ref(Buffer), (Int32)(FPESignatureSize));
				SBStreams.__Global.StreamRead(Stream, ref(Buffer), (Int32)(0), (Int32)((Int32)(FPESignatureSize)));
				ParseAuthenticode(Buffer);
				Result = (Boolean)(true);
			}
			SBUtils.__Global.ReleaseArray(ref(Buffer));
			// An unsigned file is never read-only. A signed file is read-only when its block does
			// not end exactly at end of file. For example, offset 5000 with size 1200 in a
			// 6400-byte file is writable.
			FReadOnly = (Boolean)(Result && ((Int64)(FPESignatureOffset) + (Int64)(FPESignatureSize) != SBStreams.__Global.StreamSize(Stream)));
			CalcPadding();
			CalcStream(Stream);
			return Result;
		}
	
		/// <summary>
		/// Removes the signature from the list and frees it. There is no read-only check here; the
		/// index overload does that.
		/// </summary>
		protected internal void RemoveSignature(SBAuthenticode.TElAuthenticodeSignature Signature)
		{
			FSignatures.Remove((Object)(Signature));
			object temp_obj=Signature;
			SBUtils.__Global.FreeAndNil(ref temp_obj);
			Signature=(TElAuthenticodeSignature)temp_obj;
		}
	
		public void RemoveSignature(Int32 Index)
		{
			CheckReadOnly();
			RemoveSignature(this[(Int32)(Index)]);
		}

		/// <summary>
		/// Writes the image with a new signature block. With NewAuthenticode the block goes after
		/// the file and its padding; otherwise it replaces the old block at its existing offset.
		/// NewStream must be seekable, because the checksum is written last by seeking back.
		/// </summary>
		protected internal void SaveSignedFile(Stream OriginalStream, Stream NewStream, Boolean NewAuthenticode)
		{
			Byte[] RawSignature = AssembleSignatures(OriginalStream);
			UInt32 SigOffset = default(UInt32);
			if (NewAuthenticode)
			{
				// Example: a 1000-byte file with 8 padding bytes gives SigOffset 1008.
				SigOffset = (UInt32)(UInt32)((UInt32)SBStreams.__Global.StreamSize(OriginalStream) + (FPadding!=null ? ((Array)FPadding).Length : 0));
			}
			else
			{
				SigOffset = (UInt32)(FPESignatureOffset);
			}
			// The 8 extra bytes are the length and magic header written before the raw signature.
			UInt32 SigLen = (UInt32)(checked((UInt32)((Int32)((Int32)(unchecked((Int32)((RawSignature!=null ? ((Array)RawSignature).Length : 0)))) + 8))));
			SBUtils.__Global.SetLength(ref(FBuffer), (Int32)(FBufferSize));
			TElAuthenticodeChecksum Checksum = new TElAuthenticodeChecksum();
			try
			{
				SBStreams.__Global.StreamRewind(OriginalStream);
				Int64 Total = (Int64)(checked((Int64)((UInt64)((UInt64)((UInt64)SigOffset) + SigLen))));
				DoProgress((Int64)(0), (Int64)(Total));
				
				CopyStreamPart(OriginalStream, NewStream, (Int64)(FPEHeaderOffset + 88), (Int64)(Total), Checksum);
				SBStreams.__Global.StreamSkip(OriginalStream, (Int64)(4));

				// A zero placeholder is written for the checksum and kept out of the running
				// checksum. The real value is patched in at the end.
				Byte[] TempBytes = __Global.UInt32ToBytes((UInt32)(0));
				SBStreams.__Global.StreamWrite(NewStream, TempBytes);
				SBUtils.__Global.ReleaseArray(ref(TempBytes));

				CopyStreamPart(OriginalStream, NewStream, (Int64)((Int64)((UInt64)((UInt64)(FPEHeaderOffset) + FPEDelta64Bit) + 152)), (Int64)(Total), Checksum);
				// The old 8-byte security entry is skipped and replaced with the new offset and
				// length, which are included in the checksum.
				SBStreams.__Global.StreamSkip(OriginalStream, (Int64)(8));
				TempBytes = __Global.UInt32ToBytes((UInt32)(SigOffset));
				SBStreams.__Global.StreamWrite(NewStream, TempBytes);
				Checksum.Update(TempBytes);
				SBUtils.__Global.ReleaseArray(ref(TempBytes));
				
				TempBytes = __Global.UInt32ToBytes((UInt32)(SigLen));
				SBStreams.__Global.StreamWrite(NewStream, TempBytes);
				Checksum.Update(TempBytes);
				SBUtils.__Global.ReleaseArray(ref(TempBytes));
				
				if (NewAuthenticode)
				{
					CopyStreamPart(OriginalStream, NewStream, (Int64)(SBStreams.__Global.StreamSize(OriginalStream)), (Int64)(Total), Checksum);
					if ((FPadding!=null ? ((Array)FPadding).Length : 0) != 0)
					{
						SBStreams.__Global.StreamWrite(NewStream, FPadding);
						Checksum.Update(FPadding);
					}
				}
				else
				{
					// In replace mode, copying stops at the old block. The old signature is
					// dropped, which is only complete because Save refuses read-only files.
					CopyStreamPart(OriginalStream, NewStream, (Int64)(SigOffset), (Int64)(Total), Checksum);
				}

				TempBytes = __Global.UInt32ToBytes((UInt32)(SigLen));
				SBStreams.__Global.StreamWrite(NewStream, TempBytes);
				Checksum.Update(TempBytes);
				SBUtils.__Global.ReleaseArray(ref(TempBytes));
				TempBytes = __Global.UInt32ToBytes((UInt32)(131584));
				SBStreams.__Global.StreamWrite(NewStream, TempBytes);
				Checksum.Update(TempBytes);
				SBUtils.__Global.ReleaseArray(ref(TempBytes));

				DoProgress((Int64)((UInt64)(SigOffset + 8)), (Int64)(Total));
				SBStreams.__Global.StreamWrite(NewStream, RawSignature);
				Checksum.Update(RawSignature);

				DoProgress((Int64)((UInt64)((UInt64)(SigOffset) + SigLen)), (Int64)(Total));
				// The checksum is finished with the new file length, Total, and written over the
				// placeholder.
				SBStreams.__Global.StreamSetPosition(NewStream, (Int64)((Int64)((UInt64)((UInt64)(FPEHeaderOffset) + 88))));
				UInt32 NewChecksum = (UInt32)(Checksum.Finish((UInt32)(Total)));
				TempBytes = __Global.UInt32ToBytes((UInt32)(NewChecksum));
				SBStreams.__Global.StreamWrite(NewStream, TempBytes);
				SBUtils.__Global.ReleaseArray(ref(TempBytes));
			}
			finally
			{
				object temp_obj=Checksum;
				SBUtils.__Global.FreeAndNil(ref temp_obj);
				Checksum=(TElAuthenticodeChecksum)temp_obj;
				SBUtils.__Global.ReleaseArray(ref(FBuffer));
				SBUtils.__Global.ReleaseArray(ref(RawSignature));
			}
		}
	
		/// <summary>
		/// Writes an image without adding a signature. When RemoveAuthenticode is false, the file
		/// is copied unchanged, except that the checksum field is patched if it differs from the
		/// computed base checksum. When it is true, output stops at the old signature offset, the
		/// security entry is zeroed, and the base checksum is finished with the shortened length.
		/// </summary>
		protected internal void SaveUnsignedFile(Stream OriginalStream, Stream NewStream, Boolean RemoveAuthenticode)
		{
			SBStreams.__Global.StreamRewind(OriginalStream);
			SBUtils.__Global.SetLength(ref(FBuffer), (Int32)(FBufferSize));
			try
			{
				if (!RemoveAuthenticode)
				{
					Int64 Total = (Int64)(SBStreams.__Global.StreamSize(OriginalStream));
					DoProgress((Int64)(0), (Int64)(Total));
					UInt32 BaseChecksum = (UInt32)(FBaseChecksum.Finish((UInt32)(SBStreams.__Global.StreamSize(OriginalStream))));
					// No patching is needed when the stored checksum already matches, so the whole
					// file is copied in one piece.
					if (BaseChecksum == FSpecifiedChecksum)
					{
						CopyStreamPart(OriginalStream, NewStream, (Int64)(SBStreams.__Global.StreamSize(OriginalStream)), (Int64)(Total), (TElAuthenticodeChecksum)(null));
					}
					else
					{
						CopyStreamPart(OriginalStream, NewStream, (Int64)(FPEHeaderOffset + 88), (Int64)(Total), (TElAuthenticodeChecksum)(null));
						Byte[] Temp = __Global.UInt32ToBytes((UInt32)(BaseChecksum));
						SBStreams.__Global.StreamWrite(NewStream, Temp);
						SBUtils.__Global.ReleaseArray(ref(Temp));
						SBStreams.__Global.StreamSkip(OriginalStream, (Int64)(4));
						CopyStreamPart(OriginalStream, NewStream, (Int64)(SBStreams.__Global.StreamSize(OriginalStream)), (Int64)(Total), (TElAuthenticodeChecksum)(null));
					}
				}
				else
				{
					Int64 Total = (Int64)((UInt64)(FPESignatureOffset));
					DoProgress((Int64)(0), (Int64)(Total));
					// The new file ends at the signature offset, so that becomes the length used
					// for the checksum.
					UInt32 NewChecksum = (UInt32)(FBaseChecksum.Finish((UInt32)(FPESignatureOffset)));
					CopyStreamPart(OriginalStream, NewStream, (Int64)(FPEHeaderOffset + 88), (Int64)(Total), (TElAuthenticodeChecksum)(null));
					Byte[] Temp = __Global.UInt32ToBytes((UInt32)(NewChecksum));
					SBStreams.__Global.StreamWrite(NewStream, Temp);
					SBUtils.__Global.ReleaseArray(ref(Temp));
					SBStreams.__Global.StreamSkip(OriginalStream, (Int64)(4));
					CopyStreamPart(OriginalStream, NewStream, (Int64)((Int64)((UInt64)((UInt64)(FPEHeaderOffset) + FPEDelta64Bit) + 152)), (Int64)(Total), (TElAuthenticodeChecksum)(null));
					Temp = __Global.UInt32ToBytes((UInt32)(0));
					SBStreams.__Global.StreamWrite(NewStream, Temp);
					// Written twice to zero both the signature offset and the signature size.
					SBStreams.__Global.StreamWrite(NewStream, Temp);
					SBUtils.__Global.ReleaseArray(ref(Temp));
					SBStreams.__Global.StreamSkip(OriginalStream, (Int64)(8));
					CopyStreamPart(OriginalStream, NewStream, (Int64)(FPESignatureOffset), (Int64)(Total), (TElAuthenticodeChecksum)(null));
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref(FBuffer));
			}
		}
	
		public TElAuthenticodeManager()
		{
			FActualChecksum = (UInt32)(0);
			FBaseChecksum = new TElAuthenticodeChecksum();
			SBUtils.__Global.SetLength(ref(FBuffer), (Int32)(0));
			// Default chunk size for copy and hash passes, in bytes.
			FBufferSize = (Int32)(102400);
			SBUtils.__Global.SetLength(ref(FPadding), (Int32)(0));
			FPEDelta64Bit = (UInt32)(0);
			FPEHeaderOffset = (UInt32)(0);
			FPESignatureOffset = (UInt32)(0);
			FPESignatureSize = (UInt32)(0);
			FReadOnly = (Boolean)(true);
			FSignatures = new ArrayList();
			FSpecifiedChecksum = (UInt32)(0);
			FStream = null;
			FStreamOwned = (Boolean)(false);
		}
	
		/// <summary>
		/// Clear frees any owned stream and all signatures before the list and the base checksum
		/// are freed.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			object temp_obj=FSignatures;
			SBUtils.__Global.FreeAndNil(ref temp_obj);
			FSignatures=(ArrayList)temp_obj;
			object temp_obj2=FBaseChecksum;
			SBUtils.__Global.FreeAndNil(ref temp_obj2);
			FBaseChecksum=(TElAuthenticodeChecksum)temp_obj2;
			base.Destroy();
		}
	
		/// <summary>
		/// Validates the arguments, then initializes and computes a new signature that is given
		/// this manager. It is appended to the end of the list only when both steps succeed; on
		/// failure the signature is freed and the error is rethrown.
		/// </summary>
		public TElAuthenticodeSignature AddSignature(TSBAuthenticodeDigestAlgorithm DigestAlgorithm, TElX509Certificate SigningCertificate, TSBAuthenticodeStatementType StatementType, String Description, String URL, Boolean IncludeSigningTime)
		{
			CheckLoaded();
			CheckReadOnly();
			if (DigestAlgorithm == TSBAuthenticodeDigestAlgorithm.acdUnknown)
			{
				throw new EElAuthenticodeError(9217, "Invalid algorithm or unsupported algorithm");
			}
			if (StatementType == TSBAuthenticodeStatementType.acsUnknown)
			{
				throw new EElAuthenticodeError(9217, "Statement type cannot have \"unknown\" value");
			}
			if (SigningCertificate == null)
			{
				throw new EElAuthenticodeError(9217, "Signing certificate cannot be null/nil");
			}
			if (!SigningCertificate.PrivateKeyExists)
			{
				throw new EElAuthenticodeError(9217, "The signing certificate must have its private key available");
			}
			TElAuthenticodeSignature Signature = new TElAuthenticodeSignature(this);
			try
			{
				Signature.Init(DigestAlgorithm, SigningCertificate, StatementType, Description, URL, IncludeSigningTime);
				Signature.CalcSignature();
			}
			catch (Exception)
			{
				object temp_obj=Signature;
				SBUtils.__Global.FreeAndNil(ref temp_obj);
				Signature=(TElAuthenticodeSignature)temp_obj;
				throw;
			}
			FSignatures.Add(Signature);
			return Signature;
		}
	
		/// <summary>
		/// Frees every signature. A following Save then strips or omits the signature block.
		/// </summary>
		public void RemoveSignatures()
		{
			ClearSignatures();
		}
	
		/// <summary>
		/// Uses the caller's stream without taking ownership, so Close leaves it open. It rewinds
		/// first because ReadStream reads the MZ stamp at the current position.
		/// </summary>
		public virtual Boolean Open(Stream Stream)
		{
			Close();
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			if (SBStreams.__Global.StreamPosition(Stream) != 0)
			{
				SBStreams.__Global.StreamRewind(Stream);
			}
			FStream = Stream;
			FStreamOwned = (Boolean)(false);
			return ReadStream(Stream);
		}
	
		/// <summary>
		/// Opens the file read-only with shared reads and takes ownership, so Clear closes it.
		/// </summary>
		public virtual Boolean Open(String FileName)
		{
			Close();
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			FStream = (Stream)(new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read));
			FStreamOwned = (Boolean)(true);
			return ReadStream(FStream);
		}
	
		/// <summary>
		/// Chooses the write path. An unsigned file either gets copied or gets a new block
		/// appended. A signed file must not be read-only, and its block is either removed or
		/// rewritten in place. The source is always the stream given to Open.
		/// </summary>
		public void Save(Stream NewStream)
		{
			CheckLoaded();
			if (FPESignatureOffset == 0)
			{
				if (FSignatures.Count == 0)
				{
					SaveUnsignedFile(FStream, NewStream, (Boolean)(false));
				}
				else
				{
					SaveSignedFile(FStream, NewStream, (Boolean)(true));
				}
			}
			else
			{
				CheckReadOnly();
				if (FSignatures.Count == 0)
				{
					SaveUnsignedFile(FStream, NewStream, (Boolean)(true));
				}
				else
				{
					SaveSignedFile(FStream, NewStream, (Boolean)(false));
				}
			}
		}
	
		public void Save(String NewFileName)
		{
			CheckLoaded();
			// Create truncates an existing target, so it should not be the file currently open in
			// this manager.
			FileStream NewStream = new FileStream(NewFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
			try
			{
				Save((Stream)(NewStream));
			}
			finally
			{
				object temp_obj=NewStream;
				SBUtils.__Global.FreeAndNil(ref temp_obj);
				NewStream=(FileStream)temp_obj;
			}
		}
	
		public void Close()
		{
			Clear();
		}
		
		/// <summary>
		/// Checksum computed at open, to compare with SpecifiedChecksum, the value stored in the
		/// header.
		/// </summary>
		[Browsable(false)]
		public UInt32 ActualChecksum
		{
			get
			{
				return FActualChecksum;
			}
		}
		
		/// <summary>
		/// True when edits are refused because the signature block is not at the end of the file.
		/// </summary>
		[Browsable(false)]
		public Boolean ReadOnly
		{
			get
			{
				return FReadOnly;
			}
		}
		
		[Browsable(false)]
		public Int32 SignatureCount
		{
			get
			{
				return (Int32)(GetSignatureCount());
			}
		}
		
		[Browsable(false)]
		[IndexerName("Signatures")]
		public TElAuthenticodeSignature this[Int32 Index]
		{
			get
			{
				return GetSignature((Int32)(Index));
			}
		}
		
		[Browsable(false)]
		public UInt32 SpecifiedChecksum
		{
			get
			{
				return FSpecifiedChecksum;
			}
		}
		
		/// <summary>
		/// Takes effect at the start of the next pass, because each pass resizes FBuffer from this
		/// value.
		/// </summary>
		[DefaultValue(102400)]
		public Int32 BufferSize
		{
			get
			{
				return FBufferSize;
			}
			set
			{
				FBufferSize = value;
			}
		}
		
		/// <summary>
		/// Handlers are combined with earlier ones; DoProgress calls them during both open and save
		/// passes.
		/// </summary>
		public event SBUtils.TSBProgressEvent OnProgress
		{
			add
			{
				FOnProgress = ((SBUtils.TSBProgressEvent)(global::System.Delegate.Combine(FOnProgress, value)));
			}
			remove
			{
				FOnProgress = ((SBUtils.TSBProgressEvent)(global::System.Delegate.Remove(FOnProgress, value)));
			}
		}
	}
}
