/*
 * Provides the shared base for virtual file system adapters. Subclasses supply the
 * storage-specific work through the abstract members, while this class keeps the path rules, a
 * registry of open handles, and generic algorithms built on those members. FileOpen checks
 * IsAccessible and existence, delegates to DoOpenFile, and records each non-null handle in
 * FOpenedFiles under FFileListLocker. FileClose unregisters the handle and then calls DoCloseFile,
 * and Destroy closes whatever is still registered. JoinPaths normalises paths, and AdjustPath
 * applies it with BasePath as a locked prefix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;

using SBUtils;
using SBTypes;
using System.IO;
using SBStringList;
using SBExprEval;
using SBSharedResource;

namespace SBCustomFSAdapter
{
	[ToolboxItem(false)]
	[PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public abstract class TElCustomFileSystemAdapter : TSBControlBase
	{
		/// <summary>
		/// These are the return codes used by the methods below. ERROR_OK is zero, and the other
		/// codes are handed back to callers unchanged.
		/// </summary>
		private const int ERROR_OK = 0;
		private const int ERROR_ADAPTER_INACTIVE = 104536;
		private const int ERROR_ENTRY_NOT_FOUND = 103426;
		private const int ERROR_DIRECTORY_NOT_FOUND = 103427;
		private const int ERROR_INVALID_MASK = 103511;
		private const int ERROR_INTERNAL = 104448;
		/// <summary>
		/// These are open-mode bits. FileOpen tests OPEN_MODE_CREATE_NEW as a bit mask, so it can
		/// be combined with other bits in OpenMode.
		/// </summary>
		private const uint OPEN_MODE_READ = 1;
		private const uint OPEN_MODE_CREATE_NEW = 4;
		/// <summary>
		/// FileSetTimes passes this InfoFlags value to SetEntryInformation along with an Info
		/// object that holds the three timestamps.
		/// </summary>
		private const int ENTRY_INFO_TIMES = 14;

		protected string FBasePath;
		protected bool FCaseSensitive;
		/// <summary>
		/// Holds the handles returned by DoOpenFile that have not been released. FileOpen adds
		/// entries and ReleaseHandle removes them, both while holding FFileListLocker for writing.
		/// </summary>
		protected ArrayList FOpenedFiles;
		protected TElSharedResource FFileListLocker;
		/// <summary>
		/// FPathSeparator is the primary separator and the only one JoinPaths writes when
		/// rebuilding paths. FPathSeparator2 is also accepted on input, and the value 0 disables it
		/// in every check.
		/// </summary>
		protected char FPathSeparator;
		protected char FPathSeparator2;
		protected string FOpenFileFailureMessage;
		/// <summary>
		/// Enables the drive-letter form in IsAbsolutePath. The constructor leaves it set to true.
		/// </summary>
		protected bool FIsWindows;

		protected internal string OpenFileFailureMessage
		{
			get
			{
				return FOpenFileFailureMessage;
			}
		}

		/// <summary>
		/// NameMatchesMask uses this setting. The setter goes through the virtual SetCaseSensitive,
		/// so an override sees every assignment.
		/// </summary>
		public bool CaseSensitive
		{
			get
			{
				return FCaseSensitive;
			}
			set
			{
				SetCaseSensitive(value);
			}
		}
		/// <summary>
		/// The setter strips one trailing separator via SetBasePath. AdjustPath joins this value in
		/// front of the paths it receives.
		/// </summary>
		public string BasePath
		{
			get
			{
				return FBasePath;
			}
			set
			{
				TElCustomFileSystemAdapter Self = this;
				Self.SetBasePath(value);
			}
		}
		public char PathSeparator
		{
			get
			{
				return FPathSeparator;
			}
			set
			{
				FPathSeparator = value;
			}
		}
		public char PathSeparator2
		{
			get
			{
				return FPathSeparator2;
			}
			set
			{
				FPathSeparator2 = value;
			}
		}

		/// <summary>
		/// This is the subclass hook that opens Path. FileOpen treats a non-null FileHandle as
		/// success whatever code is returned; when the handle is null, FileOpen returns this code.
		/// </summary>
		protected abstract int DoOpenFile(string Path, uint OpenMode, TSBFileShareMode ShareMode, ref object FileHandle);
		protected abstract void DoCloseFile(object FileHandle);

		/// <summary>
		/// This overload is for callers that do not need to know which separator was found.
		/// </summary>
		protected virtual void SplitPath(string Path, ref string DirName, ref string FileName)
		{
			char PathSeparator = '\0';
			SplitPath(Path, ref DirName, ref FileName, ref PathSeparator);
		}

		/// <summary>
		/// Scans backward for the last FPathSeparator or FPathSeparator2 and splits around it:
		/// "a/b/c.txt" finds '/' at index 3, giving DirName "a/b" and FileName "c.txt". With no
		/// separator, or when the only one is at index 0 as in "/x", DirName is "" and FileName is
		/// the whole Path. In the "/x" case PathSeparator is still set to '/'. When nothing is
		/// found, PathSeparator keeps the caller's value.
		/// </summary>
		protected virtual void SplitPath(string Path, ref string DirName, ref string FileName, ref char PathSeparator)
		{
			int i = 0;

			for (int _i = (Path != null ? Path.Length : 0) - 1; _i >= 0; _i--)
			{
				if ((Path[_i] == FPathSeparator) || FPathSeparator2 != 0 && Path[_i] == FPathSeparator2)
				{
					i = _i;
					PathSeparator = Path[_i];
					break;
				}
			}

			if (i == 0)
			{
				DirName = "";
				FileName = Path;
			}
			else
			{
				DirName = SBStrUtils.__Global.StringSubstring(Path, 0, i - 0);
				FileName = SBStrUtils.__Global.StringSubstring(Path, i + 1);
			}
		}

		/// <summary>
		/// A path is absolute when it starts with a separator or, with FIsWindows set, when its
		/// first three characters are a letter, a colon and a separator. "c:/tmp" uppercases to
		/// "C:/" and qualifies, "C:" alone is too short, and an empty path returns false.
		/// </summary>
		protected virtual bool IsAbsolutePath(string Path)
		{
			if ((Path != null ? Path.Length : 0) == 0)
			{
				return false;
			}
			bool Result = true;
			if ((Path[0] == FPathSeparator) || FPathSeparator2 != 0 && Path[0] == FPathSeparator2)
			{
				return Result;
			}
			string S = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringSubstring(Path, 0, 3));
			if ((FIsWindows && (S != null ? S.Length : 0) == 3) && ((S[0] >= 65 && S[0] <= 90) && S[1] == ':') && ((S[2] == FPathSeparator) || FPathSeparator2 != 0 && S[2] == FPathSeparator2))
			{
				return Result;
			}
			return false;
		}

		/// <summary>
		/// Delegates to FilenameMatchesMask using the current CaseSensitive setting.
		/// </summary>
		public virtual bool NameMatchesMask(String Path, String Mask)
		{
			TElCustomFileSystemAdapter Self = this;
			return SBStrUtils.__Global.FilenameMatchesMask(Path, Mask, Self.CaseSensitive);
		}

		/// <summary>
		/// Removes FileHandle from the registry without closing it. It does nothing when the
		/// adapter is inaccessible, the handle is null, or the handle is not registered.
		/// </summary>
		protected virtual void ReleaseHandle(object FileHandle)
		{
			if (!IsAccessible())
			{
				return ;
			}
			if (FileHandle == null)
			{
				return ;
			}
			FFileListLocker.WaitToWrite();
			try
			{
				int i = FOpenedFiles.IndexOf(FileHandle);
				
				if (i >= 0)
				{
					FOpenedFiles.RemoveAt(i);
				}
			}
			finally
			{
				FFileListLocker.Done();
			}
		}

        /// <summary>
        /// JoinPaths calls this twice on the same list and counts the entries present after the
        /// first call as the base part.
        /// </summary>
        private  void TokenizePath(TElStringTokenizer Tokenizer, string Path, TElStringList List)
        {
            Tokenizer.SourceString = Path;
            Tokenizer.GetAll(List);
        }

        /// <summary>
        /// Returns the index of the first "." or ".." token and sets Kind to 0 or 1 to match. Both
        /// the result and Kind are -1 when neither token occurs.
        /// </summary>
        private  int FindDotEntry(TElStringList List, out int Kind)
        {
            int result = -1;
            Kind = -1;
            for (int i = 0, _end_ = List.Count - 1; i <= _end_; i++)
            {
                if (List[i] == ".")
                {
                    Kind = 0;
                    result = i;
                    return result;
                }
                else
                {
                    if (List[i] == "..")
                    {
                        Kind = 1;
                        result = i;
                        return result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true for a two-character token made of a letter and a colon, such as "c:".
        /// </summary>
        private  bool IsDriveName(string S)
        {
            return (((S != null ? S.Length : 0) == 2) && char.ToUpper(S[0]) >= 65 && char.ToUpper(S[0]) <= 90) && S[1] == ':';
        }

        /// <summary>
        /// Returns true when S starts with two backslashes and has at least one more character.
        /// </summary>
        private  bool IsUncPath(string S)
        {
            return ((S != null ? S.Length : 0) > 2) && S[0] == '\\' && S[1] == '\\';
        }

		/// <summary>
		/// Normalises Base plus Relative: it tokenises both on the separators, drops empty tokens,
		/// resolves "." and "..", and rejoins the result with FPathSeparator.
		/// </summary>
		protected string JoinPaths(string Base, string Relative, bool Lock)
		{
			TElCustomFileSystemAdapter Self = this; string Result = "";
			TElStringList List = new TElStringList();
			try
			{
				TElStringTokenizer Tokenizer;
				
				Tokenizer = new TElStringTokenizer();
				try
				{
					if (FPathSeparator2 != 0)
						Tokenizer.Delimiters = new string(FPathSeparator, 1) + new string(FPathSeparator2, 1);
                    else
                        Tokenizer.Delimiters = new string(FPathSeparator, 1);
                    Tokenizer.ReturnEmptyTokens = false;
					Tokenizer.TrimQuotes = false;
					Tokenizer.TrimSpaces = false;
					Self.TokenizePath(Tokenizer, Base, List);
					// With Lock set, entries at indexes below Locked (Base's tokens) are not
					// removed by a following "..". Without Lock, Locked is 0 and any preceding
					// entry can be removed.
					int Locked = List.Count;
					Self.TokenizePath(Tokenizer, Relative, List);
					if (!Lock)
					{
						Locked = 0;
					}
					int Kind, Dot;
					// Each pass removes the first dot token. For "..", the pass also removes the
					// preceding entry unless that entry is a drive name or lies below Locked. Base
					// "C:\data" with Relative "..\x" gives [C:, data, .., x]. With Lock, "data"
					// stays because index 1 < 2, yielding "C:\data\x"; without Lock the result is
					// "C:\x".
					do
					{
						Dot = Self.FindDotEntry(List, out Kind);
						if (Dot >= 0)
						{
							List.RemoveAt(Dot);
							if ((Kind == 1) && (Dot - 1 >= 0) && (!Self.IsDriveName(List[Dot - 1])) && (Dot - 1 >= Locked))
							{
								List.RemoveAt(Dot - 1);
							}
						}
					}
					while (Dot >= 0);
					// Tokenising strips the leading double backslash of a UNC path, so this step
					// restores it. Otherwise a leading separator is added unless the first entry
					// is a drive, and an empty list yields just the separator.
					if ((Self.IsUncPath(Base)) || Self.IsUncPath(Relative))
					{
						Result = "\\\\";
					}
					else
					{
						if ((List.Count == 0) || (!Self.IsDriveName(List[0])))
						{
							Result = new string(FPathSeparator, 1);
						}
					}
					for (int i = 0, _end_ = List.Count - 1; i <= _end_; i++)
					{
						if (i < List.Count - 1)
							Result = Result + List[i] + new string(FPathSeparator, 1);
                        else
                            Result = Result + List[i];
                    }
					// A bare drive such as "C:" gets a trailing separator so that it becomes
					// "C:\".
					if (Self.IsDriveName(Result))
						Result = Result + new string(FPathSeparator, 1);
                }
				finally
				{
					object tempObject;
					tempObject = Tokenizer;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					Tokenizer = (TElStringTokenizer)tempObject;
				}
			}
			finally
			{
				object tempObject2;
				tempObject2 = List;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				List = (TElStringList)tempObject2;
			}
			return Result;
		}

		/// <summary>
		/// Resolves Path against BasePath and locks the base only when it is non-empty. With an
		/// empty base a leading ".." is simply dropped: "../x" becomes "\x".
		/// </summary>
		protected virtual string AdjustPath(string Path)
		{
			TElCustomFileSystemAdapter Self = this; TElCustomFileSystemAdapter Adapter = this;
			return Adapter.JoinPaths(Self.BasePath, Path, (Self.BasePath != null ? Self.BasePath.Length : 0) > 0);
		}

		/// <summary>
		/// Stores Value with at most one trailing separator removed, so "C:\data\" becomes
		/// "C:\data", "\" becomes "" and "a//" keeps one slash. Null and empty values both store
		/// "".
		/// </summary>
		protected void SetBasePath(string Value)
		{
			if ((Value != null ? Value.Length : 0) == 0)
			{
				FBasePath = "";
			}
			else
			{
				if ((Value[(Value != null ? Value.Length : 0) - 1 + 0] == FPathSeparator) || FPathSeparator2 != 0 && Value[(Value != null ? Value.Length : 0) - 1 + 0] == FPathSeparator2)
				{
					TElCustomFileSystemAdapter Self = this;
					Self.FBasePath = SBStrUtils.__Global.StringSubstring(Value, 0, (Value != null ? Value.Length : 0) - 1);
				}
				else
				{
					FBasePath = Value;
				}
			}
		}

		protected virtual void SetCaseSensitive(bool Value)
		{
			FCaseSensitive = Value;
		}

		protected abstract bool CollectDirectoryEntries(string Path, string SubPath, string RegexValue, TElStringList MaskList, bool Recursive, ArrayList List);
		public abstract TElCustomFileSystemAdapter Clone();
		public abstract int GetFileStream(string Path, uint OpenMode, TSBFileShareMode ShareMode, ref Stream FileStream);

		/// <summary>
		/// Defaults to Windows-style paths, with backslash as the primary separator and forward
		/// slash also accepted.
		/// </summary>
		public TElCustomFileSystemAdapter()
		{
			TElCustomFileSystemAdapter Self = this;
			FIsWindows = false;
			FIsWindows = true;
			Self.PathSeparator = '\\';
			Self.PathSeparator2 = '/';
			FBasePath = "";
			FOpenedFiles = new ArrayList();
			FFileListLocker = new TElSharedResource();
		}

		/// <summary>
		/// Closes every registered file before freeing the handle list and its lock, because
		/// CloseAllFiles reads FOpenedFiles.
		/// </summary>
		public override void Destroy()
		{
			TElCustomFileSystemAdapter Self = this;
			Self.CloseAllFiles();
			object tempObject;
			tempObject = FOpenedFiles;
			SBUtils.__Global.FreeAndNil(ref tempObject);
            FOpenedFiles = (ArrayList)tempObject;
            tempObject = FFileListLocker;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FFileListLocker = (TElSharedResource)tempObject;
			base.Destroy();
		}

		/// <summary>
		/// Returns ERROR_ADAPTER_INACTIVE when the adapter is inaccessible. Returns
		/// ERROR_ENTRY_NOT_FOUND when the file is absent and OPEN_MODE_CREATE_NEW is not set.
		/// Otherwise DoOpenFile decides, and a non-null handle is registered and reported as
		/// ERROR_OK.
		/// </summary>
		public int FileOpen(String Path, uint OpenMode, TSBFileShareMode ShareMode, ref object FileHandle)
		{
		    if (!IsAccessible())
		    {
		        return ERROR_ADAPTER_INACTIVE;
		    }
		    if (((OpenMode & OPEN_MODE_CREATE_NEW) == OPEN_MODE_CREATE_NEW) || FileExists(Path))
			{
				FileHandle = null;
				int Result = DoOpenFile(Path, OpenMode, ShareMode, ref FileHandle);
				if (FileHandle != null)
				{
					FFileListLocker.WaitToWrite();
					try
					{
						FOpenedFiles.Add(FileHandle);
					}
					finally
					{
						FFileListLocker.Done();
					}
					Result = ERROR_OK;
				}
				return Result;
			}
			else
			{
				return ERROR_ENTRY_NOT_FOUND;
			}
		}

		/// <summary>
		/// Unregisters the handle before calling DoCloseFile. DoCloseFile runs even when the handle
		/// was not registered.
		/// </summary>
		public void FileClose(object FileHandle)
		{
			ReleaseHandle(FileHandle);
			DoCloseFile(FileHandle);
		}
		/// <summary>
		/// Closes the newest handle first. If FileClose left the count unchanged, for example
		/// because IsAccessible returned false and ReleaseHandle skipped the removal, the entry is
		/// dropped here so the loop still makes progress.
		/// </summary>
		public void CloseAllFiles()
		{
			TElCustomFileSystemAdapter Self = this;
			while (FOpenedFiles.Count > 0)
			{
				int Count = FOpenedFiles.Count;
				Self.FileClose(FOpenedFiles[Count -1]);
				if (FOpenedFiles.Count == Count)
				{
					FOpenedFiles.RemoveAt(Count - 1);
				}
			}
		}
		public abstract bool FileExists(String Path);
		public abstract bool DirectoryExists(String Path);
		public abstract int FileRead(object FileHandle, byte[] Buffer, int Index, int Size, ref int ErrorCode);
		public abstract int FileWrite(object FileHandle, byte[] Buffer, int Index, int Size, ref int ErrorCode);
		public abstract long FileGetSize(object FileHandle);
		public abstract void FileSetSize(object FileHandle, long NewSize);
		/// <summary>
		/// Copies the timestamps out only when GetEntryInformation returns ERROR_OK; on any other
		/// code the ref arguments keep their incoming values. The base GetEntryInformation returns
		/// ERROR_OK without filling Info, so in that case the copied values are the default
		/// DateTime values of a fresh TElVFSEntryInformation.
		/// </summary>
		public virtual int FileGetTimes(String Path, ref DateTime CreationTime, ref DateTime ModificationTime, ref DateTime LastAccessTime)
		{
			TElVFSEntryInformation Info = new TElVFSEntryInformation();
			int errCode;
			try
			{
				errCode = GetEntryInformation(Path, Info);
				if (errCode == ERROR_OK)
				{
					CreationTime = Info.DateCreated;
					ModificationTime = Info.DateModified;
					LastAccessTime = Info.DateAccessed;
				}
			}
			finally
			{
				object tempObject2;
				tempObject2 = Info;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				Info = (TElVFSEntryInformation)tempObject2;
			}
			return errCode;
		}
        /// <summary>
        /// Packs the timestamps into a temporary Info and returns SetEntryInformation's code. The
        /// base SetEntryInformation ignores it and returns ERROR_OK.
        /// </summary>
        public virtual int FileSetTimes(String Path, DateTime CreationTime, DateTime ModificationTime, DateTime LastAccessTime)
		{
			TElVFSEntryInformation Info = new TElVFSEntryInformation();
			try
			{
				Info.DateCreated = CreationTime;
				Info.DateModified = ModificationTime;
				Info.DateAccessed = LastAccessTime;
				return SetEntryInformation(Path, Info, ENTRY_INFO_TIMES);
			}
			finally
			{
				object tempObject2;
				tempObject2 = Info;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				Info = (TElVFSEntryInformation)tempObject2;
			}
		}

        /// <summary>
        /// Copies in 1 MiB chunks until FileRead returns 0 or a write comes up short: a 2.5 MiB
        /// source takes reads of 1 MiB, 1 MiB, 0.5 MiB and then 0. The try/finally nesting closes
        /// whichever handles were opened, destination before source, on every exit including the
        /// early returns.
        /// </summary>
        public virtual int FileCopy(String FromName, String ToName)
        {
            TElCustomFileSystemAdapter Self = this;
            object S = null;
            object D = null;
            byte[] Buf = null;
            int ErrCode = 0;
            int result;
            result = Self.FileOpen(FromName, OPEN_MODE_READ, TSBFileShareMode.ssmDenyWrite, ref S);
            if (result != ERROR_OK)
            {
                return result;
            }
            try
            {
                result = Self.FileOpen(ToName, OPEN_MODE_CREATE_NEW, TSBFileShareMode.ssmDenyWrite, ref D);
                if (result != ERROR_OK)
                {
                    return result;
                }
                try
                {
                    int BufSize;
                    int i;
                    bool s;
                    BufSize = 1048576;
                    SBUtils.__Global.SetLength(ref Buf, BufSize);
                    do
                    {
                        i = this.FileRead(S, Buf, 0, BufSize, ref ErrCode);
                        // A read error returns at once, and the finally blocks still release the
                        // buffer and close both files.
                        if (ErrCode != ERROR_OK)
                        {
                            result = ErrCode;
                            return result;
                        }
                        if (i > 0)
                        {
                            s = this.FileWrite(D, Buf, 0, i, ref ErrCode) < i;
                        }
                        else
                        {
                            s = false;
                        }
                    }
                    while (!(i == 0 || s));
                    // A write error code takes precedence over a short write, and a short write
                    // with no error code is reported as ERROR_INTERNAL.
                    if (ErrCode != ERROR_OK)
                    {
                        result = ErrCode;
                    }
                    else
                    {
                        if (s)
                        {
                            result = ERROR_INTERNAL;
                        }
                        else
                        {
                            result = ERROR_OK;
                        }
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseArray(ref Buf);
                    Self.FileClose(D);
                }
            }
            finally
            {
                Self.FileClose(S);
            }
            return result;
        }

        public abstract long FileGetPosition(object FileHandle);

        public abstract long FileSeek(object FileHandle, long Position, TSBFileSeekOrigin Origin);

        public abstract int FileDelete(string Path);

        public abstract int FileMove(string FromName, string ToName);

        /// <summary>
        /// Checks run in this order: adapter inaccessible, empty Mask, missing directory. Mask
        /// selects the filter. Text after "expr:" becomes an expression applied after collection.
        /// Text after "regex:" is passed to CollectDirectoryEntries as RegexValue. Anything else is
        /// split on '|' into MaskList, so "*.txt|*.log" gives two masks.
        /// </summary>
        public virtual int EnumDirectoryEntries(String Path, String Mask, bool Recursive, out TElVFSEntryInformationList EntryInfos)
        {
            TElStringList MaskList = null;
            string RegexValue = null;
            string ExprValue = null;
            int Result;
            EntryInfos = null;
            if (!IsAccessible())
            {
                Result = ERROR_ADAPTER_INACTIVE;
                return Result;
            }
            if ((Mask != null ? Mask.Length : 0) == 0)
            {
                Result = ERROR_INVALID_MASK;
                return Result;
            }
            TElBuiltinExpressionEvaluator EvFilter = null;
            if (DirectoryExists(Path))
            {
                string AbsolutePath = AdjustPath(Path);
                EntryInfos = new TElVFSEntryInformationList();
                if (SBStrUtils.__Global.StringStartsWith(Mask, "expr:", true))
                {
                    ExprValue = SBStrUtils.__Global.StringSubstring(Mask, 5, (Mask != null ? Mask.Length : 0) - 5);
                    EvFilter = new TElBuiltinExpressionEvaluator();
                    EvFilter.Expression = ExprValue;
                }
                else if (SBStrUtils.__Global.StringStartsWith(Mask, "regex:", true))
                {
                    RegexValue = SBStrUtils.__Global.StringSubstring(Mask, 6, (Mask != null ? Mask.Length : 0) - 6);
                    MaskList = null;
                }
                else
                {
                    RegexValue = "";
                    TElStringTokenizer Tokenizer = new TElStringTokenizer();
                    Tokenizer.Delimiters = "|";
                    Tokenizer.SourceString = Mask;
                    MaskList = Tokenizer.GetAll();
                }
                // CollectDirectoryEntries fills the list's FList directly. For an expr: mask, both
                // RegexValue and MaskList are null here.
                if (CollectDirectoryEntries(AbsolutePath, "", RegexValue, MaskList, Recursive, EntryInfos.FList))
                {
                    if (EvFilter != null)
                    {
                        int i;
                        TElVFSEntryInformation el;
                        bool v;
                        // i advances only when an entry is kept, because Remove shifts later
                        // entries down and does not free the removed one. Each entry gets a fresh
                        // set of variables, with its creation and modification times converted
                        // from local time to UTC.
                        for (i = 0; i < EntryInfos.Count; )
                        {
                            el = EntryInfos.GetItem(i);
                            EvFilter.Variables.Clear();
                            EvFilter.Variables.Add("CurrentTime", SBUtils.__Global.UTCNow());
                            EvFilter.Variables.Add("FileName", el.Name);
                            EvFilter.Variables.Add("FileSize", el.Size);
                            EvFilter.Variables.Add("FileCTime", SBUtils.__Global.LocalTimeToUTCTime(el.DateCreated));
                            EvFilter.Variables.Add("FileMTime", SBUtils.__Global.LocalTimeToUTCTime(el.DateModified));
                            // The expression result is cast directly to bool, so a result that is
                            // not a boxed bool throws at this cast.
                            v = (bool)EvFilter.ResultValue;
                            if (v)
                            {
                                i++;
                            }
                            else
                            {
                                EntryInfos.Remove(i);
                            }
                        }
                    }
                    Result = ERROR_OK;
                }
                else
                {
                    Result = ERROR_ENTRY_NOT_FOUND;
                }
                if (MaskList != null)
                {
                    object tempObject7;
                    tempObject7 = MaskList;
                    SBUtils.__Global.FreeAndNil(ref tempObject7);
                    MaskList = (TElStringList)tempObject7;
                }
                // On failure, the list created above is freed through FreeAndNil before returning.
                if ((Result != ERROR_OK) && EntryInfos != null)
                {
                    object tempObject8;
                    tempObject8 = EntryInfos;
                    SBUtils.__Global.FreeAndNil(ref tempObject8);
                    EntryInfos = (TElVFSEntryInformationList)tempObject8;
                }
            }
            else
            {
                Result = ERROR_DIRECTORY_NOT_FOUND;
            }
            object tempObject;
            tempObject = EvFilter;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            EvFilter = (TElBuiltinExpressionEvaluator)tempObject;
            SBUtils.__Global.ReleaseString(ref ExprValue);
            SBUtils.__Global.ReleaseString(ref RegexValue);
            return Result;
        }

        public abstract int WriteFileTag(String Path, String TagName, String TagValue);

        public abstract int ReadFileTag(String Path, String TagName, ref String TagValue);

        public abstract int DeleteFileTag(String Path, String TagName);

        /// <summary>
        /// The base version reports ERROR_OK without touching EntryInfo, so FileGetTimes gets real
        /// values only from an override.
        /// </summary>
        public virtual int GetEntryInformation(String Path, TElVFSEntryInformation EntryInfo)
        {
            return ERROR_OK;
        }

        /// <summary>
        /// The base version ignores its arguments and reports ERROR_OK.
        /// </summary>
        public virtual int SetEntryInformation(String Path, TElVFSEntryInformation EntryInfo, int InfoFlags)
        {
            return ERROR_OK;
        }

        public abstract int DirectoryMake(String Path);

        public abstract int DirectoryRemove(String Path);

        public abstract string GetFullPath(string FileName);

        /// <summary>
        /// FileOpen, ReleaseHandle and EnumDirectoryEntries check this gate, and the base adapter
        /// always reports true.
        /// </summary>
        public virtual bool IsAccessible()
        {
            return true;
        }

        /// <summary>
        /// Returns the part before the last separator. A path whose only separator is leading, such
        /// as "/x", yields that separator, and a path with no separator yields "".
        /// </summary>
        public virtual string GetDirectoryName(string Path)
        {
            string DirName;
            string FileName;
            char PathSep;
            DirName = null;
            FileName = null;
            PathSep = '\0';
            SplitPath(Path, ref DirName, ref FileName, ref PathSep);
            if ((DirName != null ? DirName.Length : 0) == 0 && PathSep != '\0')
            {
                return new string(PathSep, 1);
            }
            else
            {
                return DirName;
            }
        }
    }
}
