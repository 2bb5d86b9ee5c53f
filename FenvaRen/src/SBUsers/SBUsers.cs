/*
 * Keeps a list of users, each with a name and a password digest. The list is guarded by a shared
 * reader/writer resource and is saved to or loaded from a password-encrypted file. On save, a
 * random 5-byte IV and the password are hashed into a 16-byte key, and each user's serialized
 * record is encrypted in list order with one running RC4 context. Load repeats the same steps, so
 * records are decrypted in exactly the order they were written. Users are created on load through
 * the OnCreateNewUser handler. A user may be edited only after LockUser takes it out of the list,
 * and UnlockUser puts it back.
 */
#pragma warning disable RCS1036 // Remove unnecessary blank line.
#pragma warning disable IDE1005 // Delegate invocation can be simplified
using System;
using System.Linq;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;
using System.IO;
using SBRC4;
using SBRandom;
using SBUtils;
using SBSharedResource;
using SBStreams;
using SBConstants;
using SBTypes;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBStreams.__Global;
using static SBRandom.__Global;
using static SBSHA.__Global;
using static SBMD.__Global;
#pragma warning restore RCS1036 // Remove unnecessary blank line.

namespace SBUsers
{
	[ComVisible(true)]
	public class __Global
	{
		public const string SUserExists = @"User already exists";
		public const string SCannotCreateNewUser = @"Can not create new user. Use OnCreateNewUser to create proper user class";
		public const string SCanNotLoadUsers = @"Can not load users data. FilePassword not set";
		public const string SInvalidUserFile = @"Invalid users file";
		public const string SCanNotSaveUsers = @"Can not save users data. FilePassword not set";
		public const string rsCannotCreateFile = @"Cannot create file ""%s""";
		public const string rsCannotOpenFile = @"Cannot open file ""%s""";
		public const string SCannotEditUser = @"Lock user with TElUsers.LockUser before editing";
        public const string SInvalidUserClass = @"Invalid user class";
    }

	[ComVisible(true)]
	public class Unit : __Global
	{
	}
}

#region Classes
namespace SBUsers
{
	[System.ComponentModel.ToolboxItem(true)]
	[ComVisible(true)]
	public partial class TElUsers : TSBComponentBase
	{
		/// <summary>
		/// Reader/writer guard for FList. Reads take WaitToRead, changes take WaitToWrite, and each
		/// must be paired with Done in a finally.
		/// </summary>
		protected internal TElSharedResource FAccess;
		protected internal bool FAutoSave;
		protected internal ArrayList FList; // of TElCustomUser
		protected internal string FFileName;
		protected internal string FFilePassword;
		protected internal TSBOnCreateNewUserEvent FOnCreateNewUser;
		/// <summary>
		/// Reused 4-byte scratch buffer for StreamWriteInt, so writing many integers does not
		/// allocate each time.
		/// </summary>
		protected internal byte[] FIntBuffer;
		/// <summary>
		/// Index is not range-checked here; ArrayList throws for an index outside 0..Count-1.
		/// </summary>
		protected internal TElCustomUser GetUser(int Index)
		{
			FAccess.WaitToRead();
			try
			{
				return FList[Index] as TElCustomUser;
			}
			finally
			{
				FAccess.Done();
			}
		}

		protected internal int GetCount()
		{
			FAccess.WaitToRead();
			try
			{
				return FList.Count;
			}
			finally
			{
				FAccess.Done();
			}
		}

		/// <summary>
		/// The key is the SHA-1 digest of the UTF-8 password followed by the nonce, cut to its
		/// first 16 bytes. For example, a 20-byte digest d0..d19 gives the key d0..d15. The same
		/// password with a different IV gives a different key, which is why the IV is stored in the
		/// file.
		/// </summary>
		protected internal byte[] DeriveKey(string Password, byte[] Nonce)
		{
			TMessageDigest160 dg = HashSHA1(SBConcatArrays(StrToUTF8(Password), Nonce));
			byte[] s1 = null;
			SetLength(ref s1, 16);
			byte[] d = DigestToByteArray160(dg);
			SBMove(d, 0, s1, 0, (s1 != null ? s1.Length : 0));
			return s1;
		}

		/// <summary>
		/// The output buffer only grows and never shrinks, so one cache serves every record. With a
		/// 1024-byte cache and a 1500-byte record, it becomes 1500 bytes. Bytes past Size may hold
		/// leftovers from an earlier record, and callers write out only Size bytes.
		/// </summary>
		protected internal void EncryptBlob(ref TRC4Context Context, byte[] Buffer, ref byte[] EncBuffer, int Size)
		{
			if ((EncBuffer != null ? EncBuffer.Length : 0) < Size)
				SetLength(ref EncBuffer, Size);
			SBRC4.__Global.Encrypt(ref Context, Buffer, ref EncBuffer, (uint)Size);
		}

		protected internal void DecryptBlob(ref TRC4Context Context, byte[] Buffer, ref byte[] EncBuffer, int Size)
		{
			if ((EncBuffer != null ? EncBuffer.Length : 0) < Size)
				SetLength(ref EncBuffer, Size);
			SBRC4.__Global.Decrypt(ref Context, Buffer, ref EncBuffer, (uint)Size);
		}

		/// <summary>
		/// Invoking a multicast delegate returns the last handler's result, so with several
		/// OnCreateNewUser handlers only the last one's user is used. With no handler, users cannot
		/// be created and loading stops with an error.
		/// </summary>
		protected internal virtual TElCustomUser DoCreateNewUser()
		{
			TElCustomUser result;
			if (FOnCreateNewUser != null)
				result = FOnCreateNewUser() ;
			else
				throw new EElUserStorageError(@"Can not create new user. Use OnCreateNewUser to create proper user class");
			return result;
		}

		/// <summary>
		/// Writes Value as 4 little-endian bytes, so 0x01020304 becomes 04 03 02 01. The shift is
		/// done on an unsigned value so that the top byte of a negative number is not
		/// sign-extended.
		/// </summary>
		protected internal void StreamWriteInt(Stream Stream, int Value)
		{
			if ((FIntBuffer != null ? FIntBuffer.Length : 0) != 4)
				SetLength(ref FIntBuffer, 4);
			FIntBuffer[0] = (byte)((Value) & (0x000000FF));
			FIntBuffer[1] = (byte)(((uint)(Value & unchecked((int)(0x0000FF00)))) >> 8);
			FIntBuffer[2] = (byte)(((uint)(Value & unchecked((int)(0x00FF0000)))) >> 16);
			FIntBuffer[3] = (byte)(((uint)(Value & unchecked((int)(0xFF000000)))) >> 24);
			StreamWrite(Stream, FIntBuffer);
		}

		/// <summary>
		/// Load() and Save() use the default file name until FileName is set.
		/// </summary>
		public TElUsers(TSBComponentBase AOwner) : base()
		{
			FAccess = new TElSharedResource();
			FList = new ArrayList();
			FFileName = @"Users.dat";
		}

		/// <summary>
		/// Clear runs first because it frees each user and needs FAccess; the lock object is freed
		/// last.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			object list = FList;
			FreeAndNil(ref list);
			FList = (ArrayList)list;
			object access = FAccess;
			FreeAndNil(ref access);
			FAccess = (TElSharedResource)access;
			base.Destroy();
		}

		/// <summary>
		/// Duplicate names are rejected through FindUser before the write lock is taken. Setting
		/// FOwner marks the user as stored, which makes CheckLocked refuse edits until LockUser
		/// clears it.
		/// </summary>
		public void AddUser(TElCustomUser User)
		{
			if (FindUser(User.Name) != null)
				throw new EElUserStorageError(@"User already exists");
			User.FOwner = this;
			FAccess.WaitToWrite();
			try
			{
				FList.Add(User);
			}
			finally
			{
				FAccess.Done();
			}

		}

		public void Clear()
		{
			FAccess.WaitToWrite();
			try
			{
				// Loop pattern used throughout: i starts at Count-1 and is bumped to Count, and
				// stop1 runs from 0 to Count-1. An empty list skips the body.
				int i = FList.Count - 1;
				int stop1 = 0;
				if (stop1 <= i)
				{
					i++;
					do
					{
						(FList[stop1] as TElCustomUser).Free();
						stop1++;
					}
					while (stop1 != i);
				}
				// Each stored user has been freed by the loop above, not just removed, before the
				// list is emptied.
				FList.Clear();
			}
			finally
			{
				FAccess.Done();
			}

		}

		/// <summary>
		/// Only the first user whose name matches is freed and removed. The break also keeps the
		/// loop from reading past the shortened list.
		/// </summary>
		public void DeleteUser(string UserName)
		{
			FAccess.WaitToWrite();
			try
			{
				int i = FList.Count - 1;
				int stop1 = 0;
				if (stop1 <= i)
				{
					i++;
					do
					{
						if (StringEquals((FList[stop1] as TElCustomUser).Name, UserName, true))
						{
							(FList[stop1] as TElCustomUser).Free();
							FList.RemoveAt(stop1);
							break;
						}
						stop1++;
					}
					while (stop1 != i);
				}
			}
			finally
			{
				FAccess.Done();
			}

		}

		/// <summary>
		/// Scans in list order and returns the first match, or null when no name matches.
		/// </summary>
		public TElCustomUser FindUser(string UserName)
		{
			TElCustomUser result = null;
			FAccess.WaitToRead();
			try
			{
				int i = FList.Count - 1;
				int stop1 = 0;
				if (stop1 <= i)
				{
					i++;
					do
					{
						if (StringEquals((FList[stop1] as TElCustomUser).Name, UserName, true))
						{
							result = FList[stop1] as TElCustomUser;
							break;
						}
						stop1++;
					}
					while (stop1 != i);
				}
			}
			finally
			{
				FAccess.Done();
			}
			return result;
		}

		/// <summary>
		/// An unknown user gives false rather than an exception. Unlock runs in finally, so the
		/// read hold taken by Lock is always released.
		/// </summary>
		public bool IsValidPassword(string AUserName, string APassword)
		{
			Lock();
			try
			{
				TElCustomUser user = FindUser(AUserName);
				return user != null && user.IsValidPassword(APassword);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>
		/// Lock and Unlock must be called in pairs, since each maps directly to one WaitToRead or
		/// Done on FAccess.
		/// </summary>
		public void Lock()
		{
			FAccess.WaitToRead();
		}

		public void Unlock()
		{
			FAccess.Done();
		}

		/// <summary>
		/// Takes the user out of the list and clears its owner, which is what lets SetPassword pass
		/// CheckLocked. The caller then holds the user until UnlockUser.
		/// </summary>
		public void LockUser(TElCustomUser User)
		{
			FAccess.WaitToWrite();
			try
			{
				FList.Remove(User);
				User.FOwner = null;
			}
			finally
			{
				FAccess.Done();
			}
		}

		/// <summary>
		/// Re-adding goes through AddUser, so it throws if a user with the same name was added in
		/// the meantime.
		/// </summary>
		public void UnlockUser(TElCustomUser User)
		{
			AddUser(User);
		}

		public void Load()
		{
			Load(FileName, FilePassword);
		}

		/// <summary>
		/// A missing file is not an error: the method returns and the current list is left
		/// unchanged.
		/// </summary>
		public void Load(string AFileName, string APassword)
		{
			if (!System.IO.File.Exists(AFileName))
				return;
			FileStream Stream = new FileStream(AFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				LoadFromStream(Stream, APassword);
			}
			finally
			{
				object streamObject = Stream;
				FreeAndNil(ref streamObject);
				Stream = (FileStream)streamObject;
			}
		}

		public void Save()
		{
			Save(FileName, FilePassword);
		}

		/// <summary>
		/// FileMode.Create truncates an existing file before SaveToStream writes the new content.
		/// </summary>
		public void Save(string AFileName, string APassword)
		{
			FileStream Stream = new FileStream(AFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
			try
			{
				SaveToStream(Stream, APassword);
			}
			finally
			{
				object streamObject = Stream;
				FreeAndNil(ref streamObject);
				Stream = (FileStream)streamObject;
			}
		}

		public void LoadFromStream(Stream Stream)
		{
			LoadFromStream(Stream, FilePassword);
		}

		/// <summary>
		/// The password and the magic number are checked before the write lock is taken. After
		/// that, the existing list is cleared and rebuilt from the records in the stream.
		/// </summary>
		public void LoadFromStream(Stream Stream, string APassword)
		{
			byte[] buf = null, enccache = null, IV = null;
			TRC4Context ctx = new TRC4Context();
			string Password = APassword;
			if ((Password != null ? Password.Length : 0) == 0)
				throw new EElUserStorageError(@"Can not load users data. FilePassword not set");
			if (StreamReadInt(Stream) != 131330305)
				throw new EElUserStorageError(@"Invalid users file");
			FAccess.WaitToWrite();
			try
			{
				Clear();
				SetLength(ref buf, 1024);
				SetLength(ref IV, 5);
				StreamRead(Stream, ref IV, 0, 5);
				// The IV read here must be the one written on save; otherwise the derived key
				// differs and every record decrypts to wrong bytes.
				SBRC4.__Global.Initialize(ref ctx, DeriveKey(APassword, IV));
				int n = StreamReadInt(Stream);
				int i = n - 1;
				int stop1 = 0;
				if (stop1 <= i)
				{
					i++;
					// All records share one RC4 context whose state advances with every byte. Each
					// record must therefore be decrypted in the order it was written, and skipping
					// one would throw off every later record.
					do
					{
						int sz = StreamReadInt(Stream);
						// buf only grows to the largest record seen so far, and just the first sz
						// bytes belong to this record.
						if ((buf != null ? buf.Length : 0) < sz)
							SetLength(ref buf, sz);
						StreamRead(Stream, ref buf, 0, sz);
						// The user object comes from OnCreateNewUser, so the handler decides the
						// concrete class and thus how SetData parses the decrypted bytes.
						TElCustomUser user = DoCreateNewUser();
						DecryptBlob(ref ctx, buf, ref enccache, sz);
						user.SetData(enccache, sz);
						FList.Add(user);
						stop1++;
					}
					while (stop1 != i);
				}
			}
			finally
			{
				FAccess.Done();
			}

		}

		public void SaveToStream(Stream Stream)
		{
			SaveToStream(Stream, FilePassword);
		}

		/// <summary>
		/// Layout: a magic int, a 5-byte random IV, the user count, then for each user its byte
		/// size and its encrypted record. A fresh IV on each save means the same data encrypts
		/// differently every time.
		/// </summary>
		public void SaveToStream(Stream Stream, string APassword)
		{
			byte[] buf = null, enccache = null, IV = null;
			TRC4Context ctx = new TRC4Context();
			string Password = APassword;
			if ((Password != null ? Password.Length : 0) == 0)
				throw new EElUserStorageError(@"Can not save users data. FilePassword not set");
			SetLength(ref IV, 5);
			SBRndGenerate(IV, 0, 5);
			SBRC4.__Global.Initialize(ref ctx, DeriveKey(APassword, IV));
			FAccess.WaitToRead();
			try
			{
				StreamWriteInt(Stream, 131330305);
				StreamWrite(Stream, IV);
				StreamWriteInt(Stream, FList.Count);
				SetLength(ref buf, 1024);
				SetLength(ref enccache, 1024);
				int sz = 0;
				int i = FList.Count - 1;
				int stop1 = 0;
				if (stop1 <= i)
				{
					i++;
					do
					{
						(FList[stop1] as TElCustomUser).GetData(ref buf, ref sz);
						// When buf is too small, GetData only reports the needed size, so buf is
						// grown, the record is written on a second call and buf is trimmed to the
						// exact size. For example, with a 1500-byte record the first call sets sz
						// to 1500, buf becomes 1500 bytes, and the second call fills it.
						if (sz > (buf != null ? buf.Length : 0))
						{
							SetLength(ref buf, sz);
							(FList[stop1] as TElCustomUser).GetData(ref buf, ref sz);
							SetLength(ref buf, sz);
						}
						// The size is written unencrypted before the record, so load knows how
						// many bytes to read.
						StreamWriteInt(Stream, sz);
						EncryptBlob(ref ctx, buf, ref enccache, sz);
						StreamWrite(Stream, enccache, 0, sz);
						stop1++;
					}
					while (stop1 != i);
				}
			}
			finally
			{
				FAccess.Done();
			}

		}

		[System.Runtime.CompilerServices.IndexerName("Users")]
		public TElCustomUser this[int Index]
		{
			get
			{
				return GetUser(Index);
			}
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		public string FileName
		{
			get
			{
				return FFileName;
			}
			set
			{
				FFileName = value;
			}
		}

		public string FilePassword
		{
			get
			{
				return FFilePassword;
			}
			set
			{
				FFilePassword = value;
			}
		}

		/// <summary>
		/// Handlers are combined into FOnCreateNewUser; DoCreateNewUser explains which result is
		/// used when there are several.
		/// </summary>
		public event TSBOnCreateNewUserEvent OnCreateNewUser
		{
			add
			{
				FOnCreateNewUser = (TSBOnCreateNewUserEvent)Delegate.Combine(FOnCreateNewUser, value) as TSBOnCreateNewUserEvent;
			}
			remove
			{
				FOnCreateNewUser = (TSBOnCreateNewUserEvent)Delegate.Remove(FOnCreateNewUser, value) as TSBOnCreateNewUserEvent;
			}
		}
	}
}
#endregion

#region Classes
namespace SBUsers
{
	/// <summary>
	/// Storage error type; every constructor passes its arguments unchanged to
	/// ESecureBlackboxError.
	/// </summary>
	[ComVisible(true)]
	public class EElUserStorageError : ESecureBlackboxError
	{
		public EElUserStorageError(string AMessage)
			: base(AMessage)
		{
		}

		public EElUserStorageError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		public EElUserStorageError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElUserStorageError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElUserStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElUserStorageError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElUserStorageError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElUserStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUserStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUserStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUserStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUserStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElUserStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElUserStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElUserStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElUserStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElUserStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUserStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUserStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	/// <summary>
	/// Holds a name and a password digest and serializes them as two length-prefixed UTF-8 strings.
	/// Editing is allowed only while no TElUsers owns the user.
	/// </summary>
	[ComVisible(true)]
	public class TElCustomUser : TSBDisposableBase
	{
		protected internal string FName;
		/// <summary>
		/// Set while the user sits in a TElUsers list; a non-null value makes SetPassword throw.
		/// </summary>
		protected internal TElUsers FOwner;
		protected internal string FPassword;
		protected internal object FUserData;
		/// <summary>
		/// Size of a length-prefixed field: 4 bytes of length plus the data.
		/// </summary>
		protected internal int EstimateBufferSize(byte[] Data)
		{
			return 4 + (Data != null ? Data.Length : 0);
		}

		/// <summary>
		/// For example, "bob" needs 4 + 3 = 7 bytes.
		/// </summary>
		protected internal int EstimateStringSize(string Str)
		{
			return 4 + (StrToUTF8(Str) != null ? StrToUTF8(Str).Length : 0);
		}

		/// <summary>
		/// The caller must have sized Buffer already; nothing here grows it.
		/// </summary>
		protected internal void WriteBuf(ref byte[] Buffer, ref int Offset, byte[] Data)
		{
			WriteInt(ref Buffer, ref Offset, (Data != null ? Data.Length : 0));
			SBMove(Data, 0, Buffer, Offset, (Data != null ? Data.Length : 0));
			Offset += (Data != null ? Data.Length : 0);
		}

		/// <summary>
		/// Writes the value as 4 little-endian bytes and moves Offset past them.
		/// </summary>
		protected internal void WriteInt(ref byte[] Buffer, ref int Offset, int Value)
		{
			GetByteArrayFromDWordLE((uint)Value, Buffer, Offset);
			Offset += 4;
		}

		protected internal void WriteStr(ref byte[] Buffer, ref int Offset, string Str)
		{
			WriteBuf(ref Buffer, ref Offset, StrToUTF8(Str));
		}

		/// <summary>
		/// For example, the bytes 03 00 00 00 62 6F 62 at Offset 0 give a 3-byte result and leave
		/// Offset at 7.
		/// </summary>
		protected internal byte[] ReadBuf(byte[] Buffer, ref int Offset)
		{
			int sz = ReadInt(Buffer, ref Offset);
			byte[] result = null;
			SetLength(ref result, sz);
			SBMove(Buffer, Offset, result, 0, sz);
			Offset += sz;
			return result;
		}

		protected internal int ReadInt(byte[] Buffer, ref int Offset)
		{
			int result = (int)GetDWordLEFromByteArray(Buffer, Offset);
			Offset += 4;
			return result;
		}

		protected internal string ReadStr(byte[] Buffer, ref int Offset)
		{
			return UTF8ToStr(ReadBuf(Buffer, ref Offset));
		}

		/// <summary>
		/// Stores a digest of the new password rather than the text, and only after CheckLocked
		/// passes.
		/// </summary>
		protected internal void SetPassword(string Value)
		{
			CheckLocked();
			FPassword = ConvertPassword(Value);
		}

		/// <summary>
		/// Empty input maps to an empty string rather than to a digest. A user with no password
		/// therefore matches only an empty attempt.
		/// </summary>
		protected internal string ConvertPassword(string Value)
		{
			string result;
			if (StringIsEmpty(Value))
				result = "";
			else
				result = DigestToStr128(HashMD5(StrToUTF8(Value)), true);
			return result;
		}

		protected internal void CheckLocked()
		{
			if (FOwner != null)
				throw new EElUserStorageError(@"Lock user with TElUsers.LockUser before editing");
		}

		public TElCustomUser(string UserName) : base()
		{
			FName = UserName;
		}

		/// <summary>
		/// Size is set to the number of bytes needed, and the fields are written only when Buffer
		/// is large enough. Otherwise the caller must grow Buffer and call again. For the name
		/// "bob" and an empty password, Size is 7 + 4 = 11.
		/// </summary>
		public virtual void GetData(ref byte[] Buffer, ref int Size)
		{
			Size = EstimateStringSize(FName) + EstimateStringSize(FPassword);
			if (Size <= (Buffer != null ? Buffer.Length : 0))
			{
				int Offset = 0;
				WriteStr(ref Buffer, ref Offset, FName);
				WriteStr(ref Buffer, ref Offset, FPassword);
				Size = Offset;
			}
		}

		/// <summary>
		/// Size is not consulted here, because each string carries its own length prefix. The
		/// fields must be read in the order GetData wrote them.
		/// </summary>
		public virtual void SetData(byte[] Value, int Size)
		{
			int Offset = 0;
			FName = ReadStr(Value, ref Offset);
			FPassword = ReadStr(Value, ref Offset);
		}

		/// <summary>
		/// The attempt is digested the same way as the stored password, so only digests are
		/// compared.
		/// </summary>
		public bool IsValidPassword(string APassword)
		{
			return StringEquals(ConvertPassword(APassword), Password);
		}

		public string Name
		{
			get
			{
				return FName;
			}
		}

		public string Password
		{
			get
			{
				return FPassword;
			}
			set
			{
				SetPassword(value);
			}
		}

		public object UserData
		{
			get
			{
				return FUserData;
			}
			set
			{
				FUserData = value;
			}
		}
		/// <summary>
		/// Class reference for TElCustomUser. A single shared MetaClass instance is built by the
		/// static constructor, and ActualType and new are virtual so a derived metaclass can report
		/// and create its own user type.
		/// </summary>
		public virtual MetaClass GetMetaClass() { return MetaClass.fInstance; }
		public class MetaClass
		{
			static internal readonly MetaClass fInstance;
			public MetaClass()
			{
			}
			public static MetaClass Instance { get { return fInstance; } }
			public virtual Type ActualType { get { return typeof(TElCustomUser); } }
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			public virtual object @new(string UserName)
			{
				return new TElCustomUser(UserName);
			}
		}
	}
}
#endregion

#pragma warning restore
