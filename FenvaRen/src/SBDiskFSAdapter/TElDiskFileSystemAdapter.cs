/*
 * Maps the file system adapter operations of TElCustomFileSystemAdapter onto the local disk
 * through System.IO, and returns numeric result codes instead of exceptions. Most path arguments
 * pass through AdjustPath, which joins them with BasePath or the current directory before any
 * System.IO call. Opened files are TElDiskFileStream objects handed out as untyped handles.
 * FileRead, FileWrite, FileSeek and the size methods act on a handle only when it is a FileStream.
 * Caught exceptions go to SBUtils.__Global.DefaultExceptionHandler, which decides whether to
 * rethrow; otherwise they become error codes. File tags are not stored by the adapter but
 * delegated to the three tag events.
 */
namespace SBDiskFSAdapter
{
	using System;
  using System.Web;
  using System.Runtime.InteropServices;
  using System.Drawing;
  using System.Collections;
  using System.ComponentModel;
  using System.Windows.Forms;
  using SBUtils;
  using SBStrUtils;
  using SBASN1Tree;
  using SBASN1;
  using SBRandom;
  using SBCustomFSAdapter;
  using SBTypes;

	/// <summary>
	/// Disk-backed adapter whose own state is only the three tag event delegates. Base path,
	/// separators and case sensitivity live in base class fields, which Clone copies.
	/// </summary>
	[ToolboxItem(true)]
	[ComVisible(true)]
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElDiskFileSystemAdapter : SBCustomFSAdapter.TElCustomFileSystemAdapter
	{
		/// <summary>
		/// Backing delegates for the OnWriteFileTag, OnReadFileTag and OnDeleteFileTag events. When
		/// one is null, the matching tag method returns 103474 without touching the disk.
		/// </summary>
		protected internal TElVFSWriteFileTagEvent  FOnWriteFileTag;
		protected internal TElVFSReadFileTagEvent  FOnReadFileTag;
		protected internal TElVFSDeleteFileTagEvent  FOnDeleteFileTag;

		/// <summary>
		/// Fills a TElVFSEntryInformation from a FileInfo or DirectoryInfo and leaves FullName for
		/// the caller to set. AccessMode and OwnerName are reset to 0 and empty, because no owner
		/// or access data is read here.
		/// </summary>
		protected internal void  CopyEntryInfo(System.IO.FileSystemInfo FSInfo, TElVFSEntryInformation EntryInfo)
		{
		    EntryInfo.Name = FSInfo.Name;
		    EntryInfo.Attributes = (int)(FSInfo.Attributes);
		    // An entry counts as a directory if it is a DirectoryInfo or its attributes equal
		    // exactly 0x10, the value of FileAttributes.Directory. A FileInfo whose attributes
		    // carry other flags as well stays a file.
		    if ((FSInfo is System.IO.DirectoryInfo) || ((int)FSInfo.Attributes == 0x10))
		      EntryInfo.FileType = TSBFileType.sftDirectory;
		    else 
		      EntryInfo.FileType = TSBFileType.sftFile;
		    EntryInfo.DateAccessed = FSInfo.LastAccessTimeUtc;
		    EntryInfo.DateCreated = FSInfo.CreationTimeUtc;
		    EntryInfo.DateModified = FSInfo.LastWriteTimeUtc;
		    EntryInfo.AccessMode = 0;
		    EntryInfo.OwnerName = "";

		    // Only FileInfo has a Length, so directories get a size of 0.
		    if (FSInfo is System.IO.FileInfo)
		    {
		      EntryInfo.Size = (FSInfo as System.IO.FileInfo).Length;
		    }
		    else 
		      EntryInfo.Size = 0;
		}

		/// <summary>
		/// Appends entries of the directory at Path to List and returns false if listing failed.
		/// SubPath is Path relative to the listing root, used only to build FullName, and is empty
		/// on the top call. With a non-empty RegexValue, one pass with mask "*.*" is made and names
		/// are filtered by the regex. Otherwise one pass is made per mask in MaskList, with no
		/// further filtering. Each mask's results are appended without checking for names already
		/// in List.
		/// </summary>
		protected override bool CollectDirectoryEntries(string Path, string SubPath, string RegexValue, SBStringList.TElStringList MaskList, bool Recursive, ArrayList List)
		{
            TElDiskFileSystemAdapter Self = this;
			bool Result = true;
			System.IO.DirectoryInfo[] Files;
			System.Text.RegularExpressions.Regex RegEx = null;
			System.IO.DirectoryInfo DInfo;
			string MaskStr = null;

			int MaskCount;
			int j;
            
		  // Regex mode forces MaskCount to 1, so the loop below runs once with the wildcard mask
		  // and MaskList is never read.
		  if (!(SBStrUtils.__Global.StringIsEmpty(RegexValue)))
		  {
		    RegEx = new System.Text.RegularExpressions.Regex(RegexValue);
		    MaskStr = "*.*";
            MaskCount = 1;
		  }
          else
		  {
            MaskCount = MaskList.Count;
		  }
		  DInfo = (new System.IO.DirectoryInfo(Path));
		  for(j = 0; j < MaskCount; j++)
		  {
		    if (SBStrUtils.__Global.StringIsEmpty(RegexValue))
		      MaskStr = MaskList[j];
		    try
		    {
				// GetFileSystemInfos returns matching files and subdirectories alike, so
				// directories appear in List alongside files.
				System.IO.FileSystemInfo[] fsinfos = DInfo.GetFileSystemInfos(MaskStr);
				var fsinfosLength = (fsinfos == null) ? 0 : fsinfos.Length;
				for(var i = 0; i < fsinfosLength; i++)
	            {
	                // The . and .. names are never added.
	                if ((SBStrUtils.__Global.StringIsEmpty(RegexValue) || RegEx.IsMatch(fsinfos[i].Name)) && 
                        !((fsinfos[i].Name == ".") || (fsinfos[i].Name == "..")))
	                {
	                  TElVFSEntryInformation EntryInfo = new TElVFSEntryInformation();
	                  Self.CopyEntryInfo(fsinfos[i], EntryInfo);
	                  List.Add(EntryInfo);
	                  // FullName is relative to the listing root. For SubPath "docs", name "a.txt"
	                  // and separator '/', it becomes "docs/a.txt"; at the top level it is just
	                  // "a.txt".
	                  if (!SBStrUtils.__Global.StringIsEmpty(SubPath))
	                    EntryInfo.FullName = SubPath + new string(Self.PathSeparator, 1) + EntryInfo.Name;
	                  else 
	                    EntryInfo.FullName = EntryInfo.Name;
	                }
				}

		      // Result is overwritten for every mask, so after the loop it reflects the last
		      // mask's outcome.
		      Result = true;
		    }
            catch (System.Exception E)
            {
                // DefaultExceptionHandler decides whether the exception propagates. When it
                // returns false, the failure is reported only as Result = false.
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
		      Result = false;
		    }
		  }


		  // Recursion descends into every subdirectory of Path regardless of the masks, so a
		  // subdirectory that matched no mask is still searched.
		  if (Recursive)
		  {
		    try
		    {
		    Files = DInfo.GetDirectories();
			var filesLength = (Files == null) ? 0 : Files.Length;
			for(var i = 0; i < filesLength; i++)
			{
		      if ((Files[i].Name != ".") && (Files[i].Name != ".."))
		      {
                string TmpPath;
                if (!SBStrUtils.__Global.StringIsEmpty(SubPath))
		          TmpPath = SubPath + new string(Self.PathSeparator, 1) + Files[i].Name;
		        else 
		          TmpPath = Files[i].Name;

		        // The nested call extends both the disk path and the relative SubPath by the
		        // directory name, and appends into the same List. Its return value is not used, so
		        // failures inside subdirectories leave Result unchanged.
		        CollectDirectoryEntries(Path + new string(Self.PathSeparator, 1) + Files[i].Name, TmpPath, 
                  RegexValue, MaskList, true, List);
		      }
			}
		    }
		    catch (System.Exception E)
		    {
		      if (SBUtils.__Global.DefaultExceptionHandler(E))
		        throw;
		      Result = false;
		    }
		  }

		  return Result;
		}

		/// <summary>
		/// Opens or creates a disk file and stores a TElDiskFileStream in FileHandle. It returns 0
		/// on success, or a numeric error code with FOpenFileFailureMessage set. OpenMode is a bit
		/// set, and the first matching test wins, in the order 16, 8, 4, then the combinations of 1
		/// and 2. If the managed open fails and the path is a UNC path, a second attempt is made
		/// through __Global.CreateFile with equivalent Win32 flags.
		/// </summary>
		protected override int  DoOpenFile(string Path, uint OpenMode, TSBFileShareMode ShareMode, ref object FileHandle)
		{
			int Result = 0;
			System.IO.FileMode CreateMode = default(System.IO.FileMode);
			System.IO.FileAccess AccessMode = default(System.IO.FileAccess);
			System.IO.FileShare ShareModeV = default(System.IO.FileShare);
			uint flagsv;
			uint shareModev;
			uint createModev;
			string PathAlt;
			// Cleared first so that a message left by an earlier failed open is not reported for
			// this call.
			FOpenFileFailureMessage = "";

			PathAlt = AdjustPath(Path);
			// Bit 16 opens or creates the file for writing. It is truncated after opening through
			// FileSetSize below, as OpenOrCreate alone keeps existing content.
			if ((OpenMode & 16) != 0)
			{
			    CreateMode = System.IO.FileMode.OpenOrCreate;
			    AccessMode = System.IO.FileAccess.Write;
			}
			else if ((OpenMode & 8) != 0)
			{
			    // Bit 8 uses FileMode.Append, which permits only write access and positions at the
			    // end of the file.
			    CreateMode = System.IO.FileMode.Append;
			    AccessMode = System.IO.FileAccess.Write;
			}
			else if ((OpenMode & 4) != 0)
			{
			    // Bit 4 uses FileMode.Create, which replaces any existing file with an empty one.
			    CreateMode = System.IO.FileMode.Create;
			    AccessMode = System.IO.FileAccess.Write;
			}
			else if (((OpenMode & 1) != 0) && ((OpenMode & 2) == 0))
			{
			    // Bit 1 alone opens an existing file for reading. A missing file ends in
			    // FileNotFoundException and code 103426.
			    CreateMode = System.IO.FileMode.Open;
			    AccessMode = System.IO.FileAccess.Read;
			}
			else if (((OpenMode & 1) == 0) && ((OpenMode & 2) != 0))
			{
			    // Bit 2 alone gives write access, creating the file if absent without truncating
			    // it.
			    CreateMode = System.IO.FileMode.OpenOrCreate;
			    AccessMode = System.IO.FileAccess.Write;
			}
			else if (((OpenMode & 1) != 0) && ((OpenMode & 2) != 0))
			{
			    // Bits 1 and 2 together give read-write access to an existing file only.
			    CreateMode = System.IO.FileMode.Open;
			    AccessMode = System.IO.FileAccess.ReadWrite;
			}

			
			// Maps share modes to what other openers may do: ssmDenyRead lets others write only,
			// and ssmDenyWrite lets others read only. A value outside the four cases leaves
			// FileShare.None, the default.
			switch (ShareMode)
			{
			    case TSBFileShareMode.ssmExclusive :
			      ShareModeV = System.IO.FileShare.None;
			      break;
			    case TSBFileShareMode.ssmDenyRead :
			      ShareModeV = System.IO.FileShare.Write;
			      break;
			    case TSBFileShareMode.ssmDenyWrite :
			      ShareModeV = System.IO.FileShare.Read;
			      break;
			    case TSBFileShareMode.ssmNone :
			      ShareModeV = System.IO.FileShare.ReadWrite;
			      break;
			}

            try
            {
                FileHandle = new TElDiskFileStream(PathAlt, CreateMode, AccessMode, ShareModeV);
                (FileHandle as TElDiskFileStream).FAdapter = this;
            }
            catch (System.ComponentModel.Win32Exception E)
            {
                // Win32 errors are offset by their native code. For example, native error 5 gives
                // 103424 + 5 = 103429.
                Result = 103424 + E.NativeErrorCode;
                FOpenFileFailureMessage = E.Message + ", Path: " + PathAlt;
            }
            catch (System.Security.SecurityException E)
            {
                Result = 103429;
                FOpenFileFailureMessage = E.Message + ", Path: " + PathAlt;
            }
            catch (System.IO.FileNotFoundException E)
            {
                Result = 103426;
                FOpenFileFailureMessage = E.Message + ", Path: " + PathAlt;
            }
            catch (System.IO.DirectoryNotFoundException E)
            {
                Result = 103427;
                FOpenFileFailureMessage = E.Message + ", Path: " + PathAlt;
            }
            catch (System.ArgumentException E)
            {
                // Invalid path arguments, overlong paths and unsupported path formats all share
                // code 103511.
                Result = 103511;
                FOpenFileFailureMessage = E.Message + ", Path: " + PathAlt;
            }
            catch (System.IO.PathTooLongException E)
            {
                Result = 103511;
                FOpenFileFailureMessage = E.Message + ", Path: " + PathAlt;
            }
            catch (System.NotSupportedException E)
            {
                Result = 103511;
                FOpenFileFailureMessage = E.Message + ", Path: " + PathAlt;
            }
            catch (System.Exception E)
            {
                // Any other exception that DefaultExceptionHandler does not rethrow gets code
                // 103429.
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                Result = 103429;
                FOpenFileFailureMessage = E.Message + ", Path: " + PathAlt;
            }

            // Truncation for bit 16 happens only after a successful managed open; the UNC fallback
            // gets it from TRUNCATE_EXISTING instead.
            if ((Result == 0) && ((OpenMode & 16) != 0))
            {
                FileSetSize(FileHandle, 0);
            }

			// For UNC paths the open is retried through a native handle, whatever the first
			// failure was. The Win32 flags mirror the OpenMode branches above. AccessMode is
			// recomputed so that the stream wrapper matches the handle.
			if ((Result != 0) && (__Global.IsUncPath(PathAlt)))
			{
			    if ((OpenMode & 16) != 0)
			    {
			      flagsv = 0x40000000; // GENERIC_WRITE
			      createModev = 5; // TRUNCATE_EXISTING
			      AccessMode = System.IO.FileAccess.Write;
			    }
			    else if ((OpenMode & 8) != 0)
			    {
			      flagsv = 0x40000000; // GENERIC_WRITE
			      createModev = 4; // OPEN_ALWAYS
			      AccessMode = System.IO.FileAccess.Write;
			    }
			    else if ((OpenMode & 4) != 0)
			    {
			      flagsv = 0x40000000; // GENERIC_WRITE
			      createModev = 2; // CREATE_ALWAYS
			      AccessMode = System.IO.FileAccess.Write;
			    }
			    else if (((OpenMode & 1) != 0) && ((OpenMode & 2) == 0))
			    {
			      flagsv = 0x80000000; // GENERIC_READ
			      createModev = 3; // OPEN_EXISTING
			      AccessMode = System.IO.FileAccess.Read;
			    }
			    else if (((OpenMode & 1) == 0) && ((OpenMode & 2) != 0))
			    {
			      flagsv = 0x40000000; // GENERIC_WRITE
			      createModev = 4; // OPEN_ALWAYS
			      AccessMode = System.IO.FileAccess.Write;
			    }
			    else if (((OpenMode & 1) != 0) && ((OpenMode & 2) != 0))
			    {
			      flagsv = 0xC0000000; // GENERIC_READ | GENERIC_WRITE
			      createModev = 3; // OPEN_EXISTING
			      AccessMode = System.IO.FileAccess.ReadWrite;
			    }
                else
                {
                    flagsv = 0;
                    createModev = 0;
                }

			    switch (ShareMode)
			    {
			        case TSBFileShareMode.ssmExclusive :
			          shareModev = 0;
			          break;
			        case TSBFileShareMode.ssmDenyRead :
			          shareModev = 2; // FILE_SHARE_WRITE
			          break;
			        case TSBFileShareMode.ssmDenyWrite :
			          shareModev = 1; // FILE_SHARE_READ
			          break;
			        case TSBFileShareMode.ssmNone :
			          shareModev = 3; // FILE_SHARE_READ | FILE_SHARE_WRITE
			          break;
                    default:
                        shareModev = 0;
                        break;
			    }

                try
                {
                   // A returned handle of -1 means failure. The error from
                   // Marshal.GetLastWin32Error is wrapped in a Win32Exception, so it gets the same
                   // 103424-plus-native-code treatment as the first attempt.
                   IntPtr H = __Global.CreateFile(PathAlt, flagsv, shareModev, 
					   IntPtr.Zero, createModev, 128 /* FILE_ATTRIBUTE_NORMAL */, IntPtr.Zero);
                   if ((Int32)H == -1)
                   {
                       int ec = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                       throw new System.ComponentModel.Win32Exception(ec);
                   }

                    // The stream is built over the native handle, and FAdapter is set as in the
                    // managed path.
                    FileHandle = new TElDiskFileStream(H, AccessMode);
                    (FileHandle as TElDiskFileStream).FAdapter = this;
                    // Result is reset to 0, discarding the code from the first attempt.
                    Result = 0;
                }
                catch (System.ComponentModel.Win32Exception E)
                {
                    Result = 103424 + E.NativeErrorCode;
                    FOpenFileFailureMessage = E.Message + ", Path: " + PathAlt;
                }
                catch (System.Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    Result = 103429;
                    FOpenFileFailureMessage = E.Message + ", Path: " + PathAlt;
                }

			    // With bit 8, the fallback opened with OPEN_ALWAYS, which starts at offset 0, so
			    // the position is moved to the end to act like FileMode.Append. This also runs
			    // when the fallback failed; FileSeek returns -1 without acting unless the handle
			    // is a FileStream.
			    if ((OpenMode & 8) != 0)
			      FileSeek(FileHandle, 0, TSBFileSeekOrigin.sfsoEnd);
			}

			return Result;
		}

		/// <summary>
		/// Closes the handle as a FileStream and ignores a null handle.
		/// </summary>
		protected override void  DoCloseFile(object FileHandle)
		{

		  if (FileHandle != null)
		  {
            (FileHandle as System.IO.FileStream).Close();
		  }
		}

		protected override void  ReleaseHandle(object FileHandle)
		{
		  base.ReleaseHandle(FileHandle);
		}

		/// <summary>
		/// Turns a caller path into a disk path. A relative path with no BasePath is resolved
		/// against the process current directory, or against "/" if that cannot be read; otherwise
		/// BasePath is the base. The last JoinPaths argument is true only when BasePath is
		/// non-empty. For example, BasePath "" and Path "a.txt" give the current directory as base,
		/// with false.
		/// </summary>
		protected override string  AdjustPath(string Path)
        {
			string AbsBase;
			if (string.IsNullOrEmpty(BasePath) && !IsAbsolutePath(Path))
			{
			    try
			    {
			        AbsBase = System.IO.Directory.GetCurrentDirectory();
			    }
			    catch (System.Exception)
			    {
			        AbsBase = "/";
			    }
			}
			else
			    AbsBase = BasePath;
            return JoinPaths(AbsBase, Path, (BasePath ?? string.Empty).Length > 0);
		}

		/// <summary>
		/// Creates a new adapter with the same base path, case sensitivity, separators and tag
		/// handlers. The handlers are added through the public events, and delegates are immutable,
		/// so later handler changes on one adapter do not affect the other.
		/// </summary>
		public override TElCustomFileSystemAdapter Clone()
		{
			TElCustomFileSystemAdapter Result = null;
			TElDiskFileSystemAdapter Result2 = (new TElDiskFileSystemAdapter());
			Result = Result2;
			Result2.BasePath = FBasePath;
			Result2.CaseSensitive = FCaseSensitive;
			Result2.PathSeparator = FPathSeparator;
			Result2.PathSeparator2 = FPathSeparator2;
			Result2.OnWriteFileTag += this.FOnWriteFileTag;
			Result2.OnReadFileTag += this.FOnReadFileTag;
			Result2.OnDeleteFileTag += this.FOnDeleteFileTag;
			return Result;
		}

		/// <summary>
		/// Opens through the base FileOpen and returns the handle as a Stream. On a failure code,
		/// or if no handle came back, FileStream is set to null and FileOpen's code is returned.
		/// </summary>
		public override int  GetFileStream(string Path, uint OpenMode, TSBFileShareMode ShareMode, ref System.IO.Stream FileStream)
		{
			int Result;
            object MyFileStream = null;
		  Result = FileOpen(Path, OpenMode, ShareMode, ref MyFileStream);
		  if ((Result == 0) && (MyFileStream != null))
		     FileStream = MyFileStream as TElDiskFileStream;
		  else 
 		     FileStream = null;
		  return Result;
		}

        /// <summary>
        /// Both existence checks adjust the path themselves, so callers must pass unadjusted paths
        /// to them.
        /// </summary>
        public override bool FileExists(string Path)
        {
            return System.IO.File.Exists(AdjustPath(Path));
        }

        public override bool DirectoryExists(string Path)
        {
            return System.IO.Directory.Exists(AdjustPath(Path));
        }

        /// <summary>
        /// Deletes one file. The existence check takes the raw Path, because FileExists adjusts it
        /// again. A missing file returns 103426 before any delete is tried.
        /// </summary>
        public override int FileDelete(string Path)
        {
            string PathAlt = AdjustPath(Path);
            int Result;

            if (!FileExists(Path))
            {
                Result = 103426;
                return Result;
            }

            try
            {
                System.IO.File.Delete(PathAlt);
                Result = 0;
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                Result = 103429;
            }
            return Result;
        }

        /// <summary>
        /// Moves a file between two adjusted paths. Argument, path-length and not-found failures
        /// map to 103427, and access failures to 103429. Other exceptions that the handler does not
        /// rethrow map to 104448.
        /// </summary>
        public override int FileMove(string FromName, string ToName)
        {
            try
            {
                System.IO.File.Move(AdjustPath(FromName), AdjustPath(ToName));
                return 0;
            }
            catch (System.ArgumentException)
            {
                return 103427;
            }
            catch (System.IO.PathTooLongException)
            {
                return 103427;
            }
            catch (System.IO.FileNotFoundException)
            {
                return 103427;
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                return 103427;
            }
            catch (System.Security.SecurityException)
            {
                return 103429;
            }
            catch (System.UnauthorizedAccessException)
            {
                return 103429;
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                return 104448;
            }
        }

        /// <summary>
        /// Removes a directory with Directory.Delete without the recursive flag. A non-empty
        /// directory raises an IOException that ends as 103429 unless the handler rethrows it. A
        /// missing directory returns 103427 first.
        /// </summary>
        public override int DirectoryRemove(string Path)
        {
            string PathAlt = AdjustPath(Path);
            int Result;

            if (!DirectoryExists(Path))
            {
                Result = 103427;
                return Result;
            }

            try
            {
                System.IO.Directory.Delete(PathAlt);
                Result = 0;
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                Result = 103429;
            }
            return Result;
        }

        /// <summary>
        /// Creates a directory and any missing parents, parent first, by recursion. For example,
        /// "a/b/c/" loses its trailing separator to become "a/b/c". If that does not exist,
        /// SplitPath yields "a/b" as SubPath, which is made first if absent, and then the directory
        /// itself is created. An existing directory returns 0 at once.
        /// </summary>
        public override int DirectoryMake(string Path)
        {
            int Result = default(int);
            string TempPath = null, TempAdjPath = null;
            string SubPath = null, FileName = null;
            // Empty or null paths return 103427, which also keeps the last-character index below
            // from going negative.
            if (string.IsNullOrEmpty(Path))
            {
                Result = 103427;
                return Result;
            }
            TempPath = Path;

            try
            {
                // Only one trailing separator is removed. PathSeparator2 is tested only when it is
                // non-zero, that is, when a second separator character is set.
                if ((TempPath[TempPath.Length - 1] == PathSeparator) || ((PathSeparator2 != 0) && (TempPath[TempPath.Length - 1] == PathSeparator2)))
                    TempPath = TempPath.Substring(0, TempPath.Length - 1);
                if (DirectoryExists(TempPath))
                {
                    Result = 0;
                    return Result;
                }

                try
                {
                    SplitPath(TempPath, ref SubPath, ref FileName);
                    // The recursive call's result code is not used. Directory.CreateDirectory
                    // below also creates any missing intermediate directories itself.
                    if (!DirectoryExists(SubPath))
                        DirectoryMake(SubPath);
                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref SubPath);
                    SBUtils.__Global.ReleaseString(ref FileName);
                }

                // The original Path, not the trimmed TempPath, is adjusted for creation.
                TempAdjPath = AdjustPath(Path);
                try
                {
                    // Result keeps its initial 0 when creation succeeds; only the catch blocks set
                    // an error.
                    System.IO.Directory.CreateDirectory(TempAdjPath);
                }
                catch (System.IO.DirectoryNotFoundException)
                {
                    Result = 103427;
                }
                catch (System.Security.SecurityException)
                {
                    Result = 103429;
                }
                catch (System.UnauthorizedAccessException)
                {
                    Result = 103429;
                }
                catch (System.Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    Result = 104448;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref TempAdjPath);
            }
            return Result;
        }

        /// <summary>
        /// Reads up to Size bytes into Buffer at Index and returns the count read. A return of 0
        /// with ErrorCode 0 means end of file. A return of 0 with ErrorCode 103454 means the handle
        /// was not a FileStream or the read threw.
        /// </summary>
        public override int FileRead(object FileHandle, byte[] Buffer, int Index, int Size, ref int ErrorCode)
        {
            ErrorCode = 0;

            try
            {
                if (FileHandle is System.IO.FileStream)
                    return (FileHandle as System.IO.FileStream).Read(Buffer, Index, Size);
                ErrorCode = 103454;
                return 0;
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                ErrorCode = 103454;
                return 0;
            }
        }

        /// <summary>
        /// Writes Size bytes from Buffer at Index. FileStream.Write either writes the whole range
        /// or throws, so success reports Size as written. A failure, or a handle that is not a
        /// FileStream, returns 0 with ErrorCode 103455.
        /// </summary>
        public override int FileWrite(object FileHandle, byte[] Buffer, int Index, int Size, ref int ErrorCode)
        {
            int Result;

            ErrorCode = 0;

            try
            {
                if (FileHandle is System.IO.FileStream)
                {
                    try
                    {
                        (FileHandle as System.IO.FileStream).Write(Buffer, Index, Size);
                        Result = Size;
                    }
                    catch (System.Exception E)
                    {
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                            throw;
                        ErrorCode = 103455;
                        Result = 0;
                    }
                }
                else
                {
                    ErrorCode = 103455;
                    Result = 0;
                }
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                ErrorCode = 103455;
                Result = 0;
            }

            return Result;
        }

        /// <summary>
        /// Moves the stream position and returns the new absolute position, or -1 for a handle that
        /// is not a FileStream or a failed seek. Any origin other than Current and End is treated
        /// as Begin.
        /// </summary>
        public override long FileSeek(object FileHandle, long Position, TSBFileSeekOrigin Origin)
        {
            try
            {
                if (FileHandle is System.IO.FileStream)
                {
                    System.IO.SeekOrigin seekOrigin;
                    switch (Origin)
                    {
                        case TSBFileSeekOrigin.sfsoCurrent:
                            seekOrigin = System.IO.SeekOrigin.Current;
                            break;
                        case TSBFileSeekOrigin.sfsoEnd:
                            seekOrigin = System.IO.SeekOrigin.End;
                            break;
                        default:
                            seekOrigin = System.IO.SeekOrigin.Begin;
                            break;
                    }
                    return (FileHandle as System.IO.FileStream).Seek(Position, seekOrigin);
                }
                else
                    return -1;
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                return -1;
            }
        }

        /// <summary>
        /// Sets the file length, and handles that are not a FileStream are ignored. The position is
        /// first pulled back to NewSize if it lies beyond it: position 500 with NewSize 0 gives
        /// position 0, then length 0. Errors reach the caller only if DefaultExceptionHandler
        /// rethrows them.
        /// </summary>
        public override void FileSetSize(object FileHandle, long NewSize)
        {
            try
            {
                if (FileHandle is System.IO.FileStream)
                {
                    if ((FileHandle as System.IO.FileStream).Position > NewSize)
                        (FileHandle as System.IO.FileStream).Position = NewSize;
                    (FileHandle as System.IO.FileStream).SetLength(NewSize);
                }
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
            }
        }

        /// <summary>
        /// Both getters return -1 for handles that are not a FileStream. Unlike the other handle
        /// methods they have no exception handling, so stream errors propagate to the caller.
        /// </summary>
        public override long FileGetSize(object FileHandle)
        {
            if (FileHandle is System.IO.FileStream)
                return (FileHandle as System.IO.FileStream).Length;
            else
                return -1;
        }

        public override long FileGetPosition(object FileHandle)
        {
            if (FileHandle is System.IO.FileStream)
                return (FileHandle as System.IO.FileStream).Position;
            else
                return -1;
        }

        /// <summary>
        /// Tag storage is left entirely to the event handler. The handler receives Result by
        /// reference, starting at 0, and may set an error code; with no handler the call returns
        /// 103474. The read and delete variants below follow the same pattern.
        /// </summary>
        public override int WriteFileTag(string Path, string TagName, string TagValue)
        {
            int Result = 0;
            
            if (FOnWriteFileTag != null)
            {
                FOnWriteFileTag(this, Path, TagName, TagValue, ref Result);
            }
            else
                Result = 103474;
            return Result;
        }

        public override int ReadFileTag(string Path, string TagName, ref string TagValue)
        {
            int Result = 0;

            if (FOnReadFileTag != null)
            {
                FOnReadFileTag(this, Path, TagName, ref TagValue, ref Result);
            }
            else
                Result = 103474;
            return Result;
        }

        public override int DeleteFileTag(string Path, string TagName)
        {
            int Result = 0;

            if (FOnDeleteFileTag != null)
            {
                FOnDeleteFileTag(this, Path, TagName, ref Result);
            }
            else
                Result = 103474;
            return Result;
        }

        /// <summary>
        /// Returns the three timestamps of Path in UTC, or 104536 when IsAccessible reports false.
        /// The System.IO getters return local times, which ToUniversalTime converts.
        /// </summary>
        public override int FileGetTimes(string Path, ref DateTime CreationTime, ref DateTime ModificationTime, ref DateTime LastAccessTime)
		{
            if (!IsAccessible())
            {
               return 104536;
            }
            string PathAlt = AdjustPath(Path);
            try
            {
                // The ref values are assigned in the order creation, access, modification, so a
                // failure partway leaves the earlier ones already set.
                CreationTime = System.IO.File.GetCreationTime(PathAlt).ToUniversalTime();
                LastAccessTime = System.IO.File.GetLastAccessTime(PathAlt).ToUniversalTime();
                ModificationTime = System.IO.File.GetLastWriteTime(PathAlt).ToUniversalTime();
                return 0;
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                return 103429;
            }
		}

        /// <summary>
        /// Fills EntryInfo for a file or a directory at Path, trying the file case first. Result
        /// starts at 103426 and is returned unchanged when neither exists. FullName is set to the
        /// bare name for files only; directories keep whatever FullName EntryInfo already had.
        /// </summary>
        public override int GetEntryInformation(string Path, TElVFSEntryInformation EntryInfo)
        {
            var Self = this;
            DateTime LastAccessTime = default(DateTime), ModificationTime = default(DateTime), CreationTime = default(DateTime);
            int Result = 103426;
            string PathAlt = AdjustPath(Path);

            if (System.IO.File.Exists(PathAlt))
            {
                try
                {
                    Self.CopyEntryInfo(new System.IO.FileInfo(PathAlt), EntryInfo);
                    EntryInfo.FullName = EntryInfo.Name;
                    Result = 0;
                }
                catch (System.Security.SecurityException)
                { Result = 103429; }
                catch (System.UnauthorizedAccessException)
                { Result = 103429; }
                catch (System.Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    Result = 104448;
                }
            }
            else if (System.IO.Directory.Exists(PathAlt))
            {
                try
                {
                    Self.CopyEntryInfo(new System.IO.DirectoryInfo(PathAlt), EntryInfo);

                    Result = 0;
                }
                catch (System.Security.SecurityException)
                { Result = 103429; }
                catch (System.UnauthorizedAccessException)
                { Result = 103429; }
                catch (System.Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    Result = 104448;
                }
            }

            // After success, the dates from CopyEntryInfo are replaced by those from FileGetTimes.
            // It is called with the unadjusted Path, as it adjusts the path itself. Its return
            // code is not checked, and the locals start as default(DateTime).
            if (Result == 0)
            {
                this.FileGetTimes(Path, ref CreationTime, ref ModificationTime, ref LastAccessTime);
                EntryInfo.DateAccessed = LastAccessTime;
                EntryInfo.DateCreated = CreationTime;
                EntryInfo.DateModified = ModificationTime;
            }
            return Result;
        }

        /// <summary>
        /// Applies parts of EntryInfo to Path as selected by InfoFlags: bit 1 for attributes, 2 for
        /// modification time, 4 for creation time and 8 for access time. With no bits set it
        /// returns 0 and changes nothing. When both attributes and times are requested, the
        /// timestamp step's code replaces the attribute step's code.
        /// </summary>
        public override int SetEntryInformation(string Path, TElVFSEntryInformation EntryInfo, int InfoFlags)
        {
            string PathAlt = AdjustPath(Path);
            int Result = 103474;
            System.IO.FileAttributes FileAttrib;

            if ((InfoFlags & 1) != 0)
            {
                FileAttrib = System.IO.FileAttributes.Normal;
                // Only the read-only, hidden, system and archive bits of EntryInfo.Attributes are
                // copied. Their values 1, 2, 4 and 32 equal the matching FileAttributes flags, and
                // other attributes are not carried over.
                if ((EntryInfo.Attributes & 1) != 0)
                    FileAttrib |= System.IO.FileAttributes.ReadOnly;
                if ((EntryInfo.Attributes & 2) != 0)
                    FileAttrib |= System.IO.FileAttributes.Hidden;
                if ((EntryInfo.Attributes & 4) != 0)
                    FileAttrib |= System.IO.FileAttributes.System;
                if ((EntryInfo.Attributes & 32) != 0)
                    FileAttrib |= System.IO.FileAttributes.Archive;

                try
                {
                    // The same call is made whether Path names a file or a directory.
                    System.IO.File.SetAttributes(PathAlt, FileAttrib);
                    Result = 0;
                }
                catch (System.IO.DirectoryNotFoundException)
                { Result = 103427; }
                catch (System.IO.FileNotFoundException)
                { Result = 103426; }
                catch (System.UnauthorizedAccessException)
                { Result = 103429; }
                catch (System.Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    Result = 104448;
                }
            }
            else
                Result = 0;
            if ((InfoFlags & (2 | 4 | 8)) != 0)
            {
                // Files are checked before directories, and a path that is neither returns 103427.
                // Each time is set only when its own bit is present, in the order modification,
                // access, creation.
                if (System.IO.File.Exists(AdjustPath(Path)))
                {
                    try
                    {
                        if ((InfoFlags & 2) != 0)
                            System.IO.File.SetLastWriteTimeUtc(PathAlt, EntryInfo.DateModified);
                        if ((InfoFlags & 8) != 0)
                            System.IO.File.SetLastAccessTimeUtc(PathAlt, EntryInfo.DateAccessed);
                        if ((InfoFlags & 4) != 0)
                            System.IO.File.SetCreationTimeUtc(PathAlt, EntryInfo.DateCreated);
                        Result = 0;
                    }
                    catch (System.IO.FileNotFoundException)
                    { Result = 103426; }
                    catch (System.UnauthorizedAccessException)
                    { Result = 103429; }
                    catch (System.Exception E)
                    {
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                            throw;
                        Result = 104448;
                    }
                }
                else if (System.IO.Directory.Exists(AdjustPath(Path)))
                {
                    try
                    {
                        if ((InfoFlags & 2) != 0)
                            System.IO.Directory.SetLastWriteTimeUtc(PathAlt, EntryInfo.DateModified);
                        if ((InfoFlags & 8) != 0)
                            System.IO.Directory.SetLastAccessTimeUtc(PathAlt, EntryInfo.DateAccessed);
                        if ((InfoFlags & 4) != 0)
                            System.IO.Directory.SetCreationTimeUtc(PathAlt, EntryInfo.DateCreated);
                        Result = 0;
                    }
                    catch (System.IO.DirectoryNotFoundException)
                    { Result = 103427; }
                    catch (System.UnauthorizedAccessException)
                    { Result = 103429; }
                    catch (System.Exception E)
                    {
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                            throw;
                        Result = 104448;
                    }
                }
                else
                    Result = 103427;
            }
            return Result;
        }

        /// <summary>
        /// Resolves FileName with System.IO.Path.GetFullPath against the process current directory.
        /// Unlike the other path methods, it does not apply BasePath through AdjustPath.
        /// </summary>
        public override string GetFullPath(string FileName)
        {
            return System.IO.Path.GetFullPath(FileName);
        }

        /// <summary>
        /// The event accessors read and write the FOn fields directly, which lets the tag methods
        /// test them for null and lets Clone copy them.
        /// </summary>
        public event TElVFSWriteFileTagEvent OnWriteFileTag
        {
            add { FOnWriteFileTag += value; }
            remove { FOnWriteFileTag -= value; } 
        }
        public event TElVFSReadFileTagEvent OnReadFileTag
        {
            add { FOnReadFileTag += value; }
            remove { FOnReadFileTag -= value; }
        }
        public event TElVFSDeleteFileTagEvent OnDeleteFileTag
        {
            add { FOnDeleteFileTag += value; }
            remove { FOnDeleteFileTag -= value; }
        }

	}
}
