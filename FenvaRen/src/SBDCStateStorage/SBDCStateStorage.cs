/*
 * Keeps pre-signed data for DC transactions in files through a file system adapter, either the one
 * the caller assigns or the storage's own disk adapter. CreateStreamForPreSignedData opens a
 * randomly named temporary file under StorageRoot and records it. The caller writes to it, then
 * either calls ClosePreSignedStream, which frees the stream and renames the file to the
 * transaction ID plus ".pre", or calls DiscardPreSignedStream, which frees and deletes it.
 * OpenPreSignedStream and DeletePreSignedStream later act on that renamed file. Each
 * TElFileDCStateStorage operation runs under the FCS write lock, which guards the shared
 * FStreamInfos list.
 */
using SBCustomFSAdapter;
using SBDiskFSAdapter;
using SBSharedResource;
using System;
using SBUtils;
namespace SBDCStateStorage
{
	/// <summary>
	/// Every constructor forwards its arguments unchanged to ESecureBlackboxError.
	/// </summary>
	internal class EElDCStateStorageError : SBUtils.ESecureBlackboxError
	{
		public EElDCStateStorageError(string AMessage) : base(AMessage)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		public EElDCStateStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		public EElDCStateStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDCStateStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	/// <summary>
	/// Pairs an open temporary stream with its file path, so Close and Discard can find the file
	/// from the stream object alone.
	/// </summary>
	internal class TElFileDCStateStorageStreamInfo : SBUtils.TSBDisposableBase
	{
		protected internal string FPath;
		protected internal System.IO.Stream FStream;
		
		public TElFileDCStateStorageStreamInfo(string Path, System.IO.Stream Stream) : base()
		{
			FPath = Path;
			FStream = Stream;
		}
	}
	[System.Runtime.InteropServices.ComVisible(true)]public class TElCustomDCStateStorage : SBUtils.TSBComponentBase
	{
		public TElCustomDCStateStorage() : base()
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Each base method throws EElDCStateStorageError with code 131137, so a derived class
		/// overrides whichever operations it supports.
		/// </summary>
		public virtual System.IO.Stream CreateStreamForPreSignedData()
		{
			throw new EElDCStateStorageError(131137, "Feature is not implemented");
		}

		public virtual void  ClosePreSignedStream(System.IO.Stream Stream, string TransactionID)
		{
			throw new EElDCStateStorageError(131137, "Feature is not implemented");
		}

		public virtual void  DiscardPreSignedStream(System.IO.Stream Stream)
		{
			throw new EElDCStateStorageError(131137, "Feature is not implemented");
		}

		public virtual System.IO.Stream OpenPreSignedStream(string TransactionID)
		{
			throw new EElDCStateStorageError(131137, "Feature is not implemented");
		}

		public virtual void  DeletePreSignedStream(string TransactionID)
		{
			throw new EElDCStateStorageError(131137, "Feature is not implemented");
		}
	}
	[System.Runtime.InteropServices.ComVisible(true)]public class TElFileDCStateStorage : TElCustomDCStateStorage
	{
		/// <summary>
		/// FDefaultFSAdapter is created in the constructor and freed in Destroy, while
		/// FFileSystemAdapter is caller-assigned and is not freed here.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FDefaultFSAdapter;
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FFileSystemAdapter;
		protected internal string FStorageRoot;
		/// <summary>
		/// FStreamInfos holds TElFileDCStateStorageStreamInfo entries for temporary streams not yet
		/// closed or discarded.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FCS;
		protected internal System.Collections.ArrayList FStreamInfos;
		
		/// <summary>
		/// Stores only the reference; null makes CurrentFSAdapter fall back to the default disk
		/// adapter.
		/// </summary>
		protected internal void  SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}
		
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter Result;
			if (FFileSystemAdapter == null)
			{
				Result = FDefaultFSAdapter;
			}
			else
			{
				Result = FFileSystemAdapter;
			}
			return Result;
		}
		
		/// <summary>
		/// Rejects IDs containing either separator, so the ".pre" file stays directly under
		/// StorageRoot. With '/' as a separator, "a/b" throws and "ab" gives the root plus
		/// "ab.pre". A null or empty ID passes and yields a file named just ".pre".
		/// </summary>
		private static void CheckTransactionID(SBCustomFSAdapter.TElCustomFileSystemAdapter FS, string TransactionID)
		{
			if (!string.IsNullOrEmpty(TransactionID) && ((TransactionID.IndexOf(FS.PathSeparator) >= 0) || (TransactionID.IndexOf(FS.PathSeparator2) >= 0)))
			{
				throw new EElDCStateStorageError("Invalid transaction identifier");
			}
		}
		
		/// <summary>
		/// Builds the name as "temp_", then the tick count truncated to int as 8 hex digits, then
		/// the BinaryToString form of 12 random bytes.
		/// </summary>
		protected internal string GenerateTempName()
		{
			string Result;
			byte[] RandomBytes = null;
			SBUtils.Unit.SetLength(ref RandomBytes, 12);
			SBRandom.Unit.SBRndGenerate(RandomBytes, 0, (RandomBytes != null) ? RandomBytes.Length : 0);
			Result = "temp_" + SBUtils.__Global.IntToHex((int) SBUtils.Unit.GetTickCount(), 8) + SBUtils.__Global.BinaryToString(RandomBytes);
			return Result;
		}
		
		public TElFileDCStateStorage() : base()
		{
			FFileSystemAdapter = null;
			FDefaultFSAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			FStorageRoot = "";
			FCS = new SBSharedResource.TElSharedResource();
			FStreamInfos = new System.Collections.ArrayList();
		}
		
		public override void  Destroy()
		{
			// Frees the records of streams still pending; this loop does not call the adapter to
			// delete their files.
			int LastIndex = FStreamInfos.Count - 1;
			for (int i = 0; i <= LastIndex; i++)
			{
				((TElFileDCStateStorageStreamInfo) FStreamInfos[i]).Free();
			}
			FStreamInfos.Clear();
			// The lock and the default adapter are released after the stream records, and the
			// caller-assigned adapter is left alone.
			object TempObj = FCS;
			FCS = null;
			SBUtils.Unit.FreeAndNil(ref TempObj);
			FCS = (SBSharedResource.TElSharedResource) TempObj;
			TempObj = FDefaultFSAdapter;
			FDefaultFSAdapter = null;
			SBUtils.Unit.FreeAndNil(ref TempObj);
			FDefaultFSAdapter = (SBCustomFSAdapter.TElCustomFileSystemAdapter) TempObj;
			base.Destroy();
		}
		
		public override System.IO.Stream CreateStreamForPreSignedData()
		{
			System.IO.Stream Result;
			string Path;
			System.IO.Stream TempStream = null;
			System.IO.Stream TempStream2;
			SBCustomFSAdapter.TElCustomFileSystemAdapter FS;
			FCS.WaitToWrite();
			try
			{
				FS = CurrentFSAdapter();
				try
				{
					Path = FStorageRoot;
					// Appends PathSeparator unless the root already ends with either separator.
					if (!SBStrUtils.__Global.StringEndsWith(Path, new string(FS.PathSeparator, 1)) && !SBStrUtils.__Global.StringEndsWith(Path, new string(FS.PathSeparator2, 1)))
					{
						Path += FS.PathSeparator;
					}
					string Dir = Path;
					// Tries up to 25 random names and stops at the first that does not exist. If
					// the last try, at i == 0, also exists, it throws error 131138.
					for (int i = 24;i >= 0; --i)
					{
						Path = Dir + GenerateTempName();
						if (!FS.FileExists(Path))
						{
							break;
						}
						if (i == 0)
						{
							throw new EElDCStateStorageError(131138, "Could not pick a random name for temporary file");
						}
					}
					// Opens the file exclusively; a nonzero adapter result becomes error 131139,
					// with the code in the message.
					int ErrCode = FS.GetFileStream(Path, 4u, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref TempStream);
					if (ErrCode != 0)
					{
						throw new EElDCStateStorageError(131139, string.Format("Could not create a temporary stream: {0}", ErrCode));
					}
				}
				finally
				{
				}
				TempStream2 = TempStream;
				// The record is added only after the open succeeds, so a failed creation leaves
				// nothing tracked.
				FStreamInfos.Add(new TElFileDCStateStorageStreamInfo(Path, TempStream2));
				Result = TempStream2;
			}
			finally
			{
				FCS.Done();
			}
			return Result;
		}
		
		public override void  ClosePreSignedStream(System.IO.Stream Stream, string TransactionID)
		{
			TElFileDCStateStorageStreamInfo Info;
			string FileName;
			int StreamIndex;
			SBCustomFSAdapter.TElCustomFileSystemAdapter FS;
			FCS.WaitToWrite();
			try
			{
				// Finds the record by reference equality with the stream. A stream not created
				// here, or already closed or discarded, gives error 131140.
				StreamIndex = - 1;
				int LastIndex = FStreamInfos.Count - 1;
				for (int i = 0; i <= LastIndex; i++)
				{
					if (((TElFileDCStateStorageStreamInfo) FStreamInfos[i]).FStream == Stream)
					{
						StreamIndex = i;
						break;
					}
				}
				if (StreamIndex >= 0)
				{
					Info = FStreamInfos[StreamIndex] as TElFileDCStateStorageStreamInfo;
					try
					{
						// The record is removed and the stream freed before the ID is checked and
						// the file renamed. So when a later step throws, the stream is no longer
						// tracked and the file stays at its temporary path.
						FStreamInfos.RemoveAt(StreamIndex);
						object TempObj = Stream;
						Stream = null;
						SBUtils.Unit.FreeAndNil(ref TempObj);
						Stream = (System.IO.Stream) TempObj;
						FS = CurrentFSAdapter();
						CheckTransactionID(FS, TransactionID);
						FileName = FStorageRoot;
						if (!SBStrUtils.__Global.StringEndsWith(FileName, new string(FS.PathSeparator, 1)) && !SBStrUtils.__Global.StringEndsWith(FileName, new string(FS.PathSeparator2, 1)))
						{
							FileName += FS.PathSeparator;
						}
						FileName = FileName + TransactionID + ".pre";
						// Refuses to overwrite an existing ".pre" file (131142); a failed rename
						// gives 131141.
						if (FS.FileExists(FileName))
						{
							throw new EElDCStateStorageError(131142, "File already exists");
						}
						int ErrCode = FS.FileMove(Info.FPath, FileName);
						if (ErrCode != 0)
						{
							throw new EElDCStateStorageError(131141, string.Format("Failed to rename file: {0}", ErrCode));
						}
					}
					finally
					{
						// The record is freed on both success and failure once it has been found.
						object TempObj = Info;
						Info = null;
						SBUtils.Unit.FreeAndNil(ref TempObj);
						Info = (TElFileDCStateStorageStreamInfo) TempObj;
					}
				}
				else
				{
					throw new EElDCStateStorageError(131140, "Bad temporary stream object");
				}
			}
			finally
			{
				FCS.Done();
			}
		}
		
		public override void  DiscardPreSignedStream(System.IO.Stream Stream)
		{
			TElFileDCStateStorageStreamInfo Info;
			int StreamIndex;
			SBCustomFSAdapter.TElCustomFileSystemAdapter FS;
			FCS.WaitToWrite();
			try
			{
				StreamIndex = - 1;
				int LastIndex = FStreamInfos.Count - 1;
				for (int i = 0; i <= LastIndex; i++)
				{
					if (((TElFileDCStateStorageStreamInfo) FStreamInfos[i]).FStream == Stream)
					{
						StreamIndex = i;
						break;
					}
				}
				// Same lookup as in ClosePreSignedStream, but the temporary file is deleted, and a
				// delete failure gives error 131143.
				if (StreamIndex >= 0)
				{
					Info = FStreamInfos[StreamIndex] as TElFileDCStateStorageStreamInfo;
					try
					{
						FStreamInfos.RemoveAt(StreamIndex);
						object TempObj = Stream;
						Stream = null;
						SBUtils.Unit.FreeAndNil(ref TempObj);
						Stream = (System.IO.Stream) TempObj;
						FS = CurrentFSAdapter();
						int ErrCode = FS.FileDelete(Info.FPath);
						if (ErrCode != 0)
						{
							throw new EElDCStateStorageError(131143, string.Format("Failed to delete file: {0}", ErrCode));
						}
					}
					finally
					{
						object TempObj = Info;
						Info = null;
						SBUtils.Unit.FreeAndNil(ref TempObj);
						Info = (TElFileDCStateStorageStreamInfo) TempObj;
					}
				}
				else
				{
					throw new EElDCStateStorageError(131140, "Bad temporary stream object");
				}
			}
			finally
			{
				FCS.Done();
			}
		}
		
		/// <summary>
		/// Validates the ID, requires the ".pre" file to exist (131144), and opens it exclusively,
		/// with 131145 on failure. The returned stream is not recorded in FStreamInfos, so Close
		/// and Discard reject it and the caller must free it.
		/// </summary>
		public override System.IO.Stream OpenPreSignedStream(string TransactionID)
		{
			System.IO.Stream Result;
			string FileName;
			System.IO.Stream TempStream;
			SBCustomFSAdapter.TElCustomFileSystemAdapter FS;
			Result = null;
			// Takes the write lock even though it only reads, so it is serialized with every other
			// operation.
			FCS.WaitToWrite();
			try
			{
				FS = CurrentFSAdapter();
				try
				{
					CheckTransactionID(FS, TransactionID);
					FileName = FStorageRoot;
					if (!SBStrUtils.__Global.StringEndsWith(FileName, new string(FS.PathSeparator, 1)) && !SBStrUtils.__Global.StringEndsWith(FileName, new string(FS.PathSeparator2, 1)))
					{
						FileName += FS.PathSeparator;
					}
					FileName = FileName + TransactionID + ".pre";
					if (!FS.FileExists(FileName))
					{
						throw new EElDCStateStorageError(131144, "File not found");
					}
					TempStream = null;
					int ErrCode = FS.GetFileStream(FileName, 1u, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref TempStream);
					if (ErrCode != 0)
					{
						throw new EElDCStateStorageError(131145, string.Format("Could not open state file: {0}", ErrCode));
					}
				}
				finally
				{
				}
				Result = TempStream;
			}
			finally
			{
				FCS.Done();
			}
			return Result;
		}
		
		/// <summary>
		/// Builds the same path as OpenPreSignedStream; a missing file gives 131144 and a failed
		/// delete gives 131143.
		/// </summary>
		public override void  DeletePreSignedStream(string TransactionID)
		{
			string FileName;
			SBCustomFSAdapter.TElCustomFileSystemAdapter FS;
			FCS.WaitToWrite();
			try
			{
				FS = CurrentFSAdapter();
				CheckTransactionID(FS, TransactionID);
				FileName = FStorageRoot;
				if (!SBStrUtils.__Global.StringEndsWith(FileName, new string(FS.PathSeparator, 1)) && !SBStrUtils.__Global.StringEndsWith(FileName, new string(FS.PathSeparator2, 1)))
				{
					FileName += FS.PathSeparator;
				}
				FileName = FileName + TransactionID + ".pre";
				if (!FS.FileExists(FileName))
				{
					throw new EElDCStateStorageError(131144, "File not found");
				}
				int ErrCode = FS.FileDelete(FileName);
				if (ErrCode != 0)
				{
					throw new EElDCStateStorageError(131143, string.Format("Failed to delete file: {0}", ErrCode));
				}
			}
			finally
			{
				FCS.Done();
			}
		}
		
		public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				// Returns only the assigned adapter, so it reads null while the default disk
				// adapter is in use.
				return FFileSystemAdapter;
			}
			set
			{
				SetFileSystemAdapter(value);
			}
		}
		
		public string StorageRoot
		{
			get
			{
				return FStorageRoot;
			}
			// The root is stored as given; each operation appends a separator when the path is
			// built.
			set
			{
				FStorageRoot = value;
			}
		}
	}
}
