/*
 * Models the stored U2F keys of a user and serializes a user to bytes and back. TElU2FUserKey
 * holds one key's handle, public key, counter, version and transports. TElU2FUserKeys keeps a list
 * of such keys that it owns and frees, and TElU2FUser pairs a name, password and challenge with
 * one such list. When an owning TElU2FUsers is set, reads and writes take its FAccess lock with
 * WaitToRead or WaitToWrite and release it with Done in a finally block; with no owner, no locking
 * happens. GetData and SetData write and read the same field order, so they must change together.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBSharedResource;
using SBUtils;
using SBConstants;
using SBUsers;

namespace SBU2FCommon
{
	[ComVisible(true)]
	public class TElU2FUserKey : TSBDisposableBase
	{
		protected internal byte[] FKeyHandle;

		protected internal byte[] FPublicKey;

		protected internal string FVersion;

		protected internal uint FCounter;

		protected internal short FTransports;

		public TElU2FUserKey()
		{
			FKeyHandle = SBUtils.__Global.EmptyArray();
			FPublicKey = SBUtils.__Global.EmptyArray();
			FCounter = 0;
			// A new key defaults to version "U2F_V2", counter 0 and no transports.
			FVersion = "U2F_V2";
			FTransports = 0;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FKeyHandle);
			SBUtils.__Global.ReleaseArray(ref FPublicKey);
			SBUtils.__Global.ReleaseString(ref FVersion);
			base.Destroy();
		}
		
		public byte[] KeyHandle
		{
			get { return FKeyHandle; }
			set { FKeyHandle = value; }
		}
		
		public byte[] PublicKey
		{
			get { return FPublicKey; }
			set { FPublicKey = value; }
		}
		
		public uint Counter
		{
			get { return FCounter; }
			set { FCounter = value; }
		}
		
		public string Version
		{
			get { return FVersion; }
			set { FVersion = value; }
		}
		
		public short Transports
		{
			get { return FTransports; }
			set { FTransports = value; }
		}
	}

	[ComVisible(true)]
	public class TElU2FUserKeys : TSBDisposableBase
	{
		/// <summary>
		/// The list owns its keys: Clear frees every key it holds, so a caller must not free a key
		/// it got from this list.
		/// </summary>
		protected internal ArrayList FKeys;
		protected internal TElU2FUsers FOwner;

		/// <summary>
		/// The index is not range-checked here. An out-of-range value raises the ArrayList
		/// exception after the finally block has released the lock.
		/// </summary>
		protected internal TElU2FUserKey GetKey(int index)
		{
			if (FOwner != null)
				FOwner.FAccess.WaitToRead();
			try
			{
				return FKeys[index] as TElU2FUserKey;
			}
			finally
			{
				if (FOwner != null)
					FOwner.FAccess.Done();
			}
		}
		
		protected internal int GetCount()
		{
			return FKeys.Count;
		}

		public TElU2FUserKeys(TElU2FUsers Owner)
		{
			FOwner = Owner;
			FKeys = new ArrayList();
		}

		public override void Destroy()
		{
			TElU2FUserKeys Self = this;
			Self.Clear();
			object Keys = FKeys;
			SBUtils.__Global.FreeAndNil(ref Keys);
			FKeys = (ArrayList)Keys;
			FOwner = null;
			base.Destroy();
		}

		/// <summary>
		/// Frees each key and then empties the list, all under the write lock when an owner is set.
		/// </summary>
		public void Clear()
		{
			if (FOwner != null)
				FOwner.FAccess.WaitToWrite();
			try
			{
				for (int i = 0; i <= FKeys.Count-1; i++)
				{
					object Key = FKeys[i] as TElU2FUserKey;
					SBUtils.__Global.FreeAndNil(ref Key);
				}
				FKeys.Clear();
			}
			finally
			{
				if (FOwner != null)
					FOwner.FAccess.Done();
			}
		}

		public TElU2FUserKey Add()
		{
			TElU2FUserKey Result = new TElU2FUserKey();
			if (FOwner != null)
				FOwner.FAccess.WaitToWrite();
			try
			{
				FKeys.Add(Result);
			}
			finally
			{
				if (FOwner != null)
					FOwner.FAccess.Done();
			}

			return Result;
		}

		/// <summary>
		/// Shorthand for the overload below, filling in version "U2F_V2".
		/// </summary>
		public TElU2FUserKey Add(byte[] KeyHandle, byte[] PublicKey, int Counter)
		{
			TElU2FUserKeys Self = this;
			return Self.Add(KeyHandle, PublicKey, Counter, "U2F_V2");
		}

		/// <summary>
		/// Appends the key first and then fills it in under the same write lock. Non-empty arrays
		/// are cloned, so the caller may reuse its buffers, while null or empty ones leave the
		/// empty defaults in place. Counter is cast to uint, so -1 is stored as 4294967295.
		/// </summary>
		public TElU2FUserKey Add(byte[] KeyHandle, byte[] PublicKey, int Counter, string Version)
		{
			TElU2FUserKey Result = new TElU2FUserKey();
			
			if (FOwner != null)
				FOwner.FAccess.WaitToWrite();
			try
			{
				FKeys.Add(Result);
				if ( (KeyHandle != null) && (KeyHandle.Length > 0) )
					Result.KeyHandle = SBUtils.__Global.CloneArray(KeyHandle);
				if ( (PublicKey != null) && (PublicKey.Length > 0) )
					Result.PublicKey = SBUtils.__Global.CloneArray(PublicKey);
				Result.Counter = (uint)Counter;
				Result.Version = Version;
			}
			finally
			{
				if (FOwner != null)
					FOwner.FAccess.Done();
			}

			return Result;
		}

		/// <summary>
		/// Returns the first key that matches every non-empty argument, and a null or empty
		/// argument matches any key. Example: Lookup(null, pk) returns the first key whose
		/// PublicKey equals pk, and Lookup(null, null) returns the first key, or null when the list
		/// is empty.
		/// </summary>
		public TElU2FUserKey Lookup(byte[] KeyHandle, byte[] PublicKey)
		{
			TElU2FUserKey Result = null;
			if (FOwner != null)
				FOwner.FAccess.WaitToRead();
			try
			{
				for (int i = 0; i <= FKeys.Count-1; i++)
				{
					TElU2FUserKey Key = FKeys[i] as TElU2FUserKey;
					bool Equal = true;
					
					// Because of the else-if, the public key is compared only when the handle
					// matched or was not given.
					if ( (KeyHandle != null) && (KeyHandle.Length > 0) && (SBUtils.__Global.CompareArrays(KeyHandle, Key.KeyHandle) != 0) )
						Equal = false;
					else if ( (PublicKey != null) && (PublicKey.Length > 0) && (SBUtils.__Global.CompareArrays(PublicKey, Key.PublicKey) != 0) )
						Equal = false;

					if (Equal)
					{
						Result = Key;
						break;
					}
				}
			}
			finally
			{
				if (FOwner != null)
					FOwner.FAccess.Done();
			}

			return Result;
		}

		[IndexerName("Keys")]
		public TElU2FUserKey this[int Index]
		{
			get
			{
				TElU2FUserKeys Self = this;
				return Self.GetKey(Index);
			}
		}
		
		public int Count
		{
			get
			{
				TElU2FUserKeys Self = this;
				return Self.GetCount();
			}
		}
	}

	[ComVisible(true)]
	public class TElU2FUser : TElCustomUser
	{
		protected internal TElU2FUsers FOwner;

		protected internal TElU2FUserKeys FUserKeys;
		protected internal string FChallenge;
		
		public TElU2FUser(string UserName) : base(UserName)
		{
			FChallenge = "";
			FUserKeys = new TElU2FUserKeys(FOwner);
		}

		public override void Destroy()
		{
			object UserKeys = FUserKeys;
			SBUtils.__Global.FreeAndNil(ref UserKeys);
			FUserKeys = (TElU2FUserKeys)UserKeys;
			SBUtils.__Global.ReleaseString(ref FChallenge);
			FOwner = null;
			base.Destroy();
		}

		/// <summary>
		/// Two-pass call. Size is always set to the required length, but bytes are written only
		/// when Buffer is at least Size long. Callers pass a short or null buffer first,
		/// then retry with one of at least that size.
		/// </summary>
		public override void GetData(ref byte[] Buffer, ref int Size)
		{
			if (FOwner != null)
				FOwner.FAccess.WaitToRead();
			try
			{
				// Each key adds 8 bytes for the Counter and Transports ints, 4 each like the 4
				// reserved below for the key count, plus the sizes of its handle, public key and
				// version.
				int _EstimatedBufferSize = 0;
				for (int i = 0; i <= FUserKeys.Count-1; i++)
				{
					TElU2FUserKey UserKey = FUserKeys[i];
					
					_EstimatedBufferSize += 8 + EstimateBufferSize(UserKey.KeyHandle) +
						EstimateBufferSize(UserKey.PublicKey) + EstimateStringSize(UserKey.Version); 
				}
				

				Size = EstimateStringSize(FName) + 
					EstimateStringSize(FPassword) + EstimateStringSize(FChallenge) + 4/* Keys.Count */ +
					_EstimatedBufferSize;
				// Bytes are written only when the buffer is large enough; otherwise only Size is
				// reported back.
				if (Size <= ((Buffer != null) ? Buffer.Length : 0))
				{
					int i = 0;
					WriteStr(ref Buffer, ref i, FName);
					WriteStr(ref Buffer, ref i, FPassword);
					WriteStr(ref Buffer, ref i, FChallenge);
					WriteInt(ref Buffer, ref i, FUserKeys.Count);
					for (int j = 0; j <= FUserKeys.Count-1; j++)
					{
						TElU2FUserKey UserKey = FUserKeys[j];
						WriteBuf(ref Buffer, ref i, UserKey.KeyHandle);
						WriteBuf(ref Buffer, ref i, UserKey.PublicKey);
						WriteInt(ref Buffer, ref i, (int)UserKey.Counter);
						WriteStr(ref Buffer, ref i, UserKey.Version);
						// Transports is cast to byte before writing, so only its low 8 bits are
						// stored, and SetData reads it back through the same cast.
						WriteInt(ref Buffer, ref i, (byte)UserKey.Transports);
					}
				}
			}
			finally
			{
				if (FOwner != null)
					FOwner.FAccess.Done();
			}
		}

		/// <summary>
		/// Reads the layout that GetData writes: name, password, challenge and key count, then for
		/// each key its handle, public key, counter, version and transports.
		/// </summary>
		public override void SetData(byte[] Value, int Size)
		{
			if (FOwner != null)
				FOwner.FAccess.WaitToWrite();
			try
			{
				int Index = 0;
				FName = ReadStr(Value, ref Index);
				FPassword = ReadStr(Value, ref Index);
				FChallenge = ReadStr(Value, ref Index);
				int Count = ReadInt(Value, ref Index);
				// Stops at Size or once the list holds Count keys. The list is not cleared first,
				// so keys already in it count toward that total.
				while ( (Index < Size) && (FUserKeys.Count < Count) )
				{
					TElU2FUserKey UserKey = FUserKeys.Add();
					UserKey.KeyHandle = ReadBuf(Value, ref Index);
					UserKey.PublicKey = ReadBuf(Value, ref Index);
					UserKey.Counter = (uint)ReadInt(Value, ref Index);
					UserKey.Version = ReadStr(Value, ref Index);
					UserKey.Transports = (byte)ReadInt(Value, ref Index);
				}
			}
			finally
			{
				if (FOwner != null)
					FOwner.FAccess.Done();
			}
		}

		/// <summary>
		/// Static entry point that forwards to the MetaClass singleton.
		/// </summary>
		public static new void AddUser(TElUsers Users, string UserName, string Password)
		{
			TElU2FUser.MetaClass.fInstance.AddUser(Users, UserName, Password);
		}

		public string Challenge
		{
			get { return FChallenge; }
			set { FChallenge = value; }
		}

		public TElU2FUserKeys Keys
		{
			get { return FUserKeys; }
		}

		public class MetaClass : TElCustomUser.MetaClass
		{
			/// <summary>
			/// Singleton created once by the static constructor and returned both by Instance and
			/// by GetMetaClass.
			/// </summary>
			internal static readonly TElU2FUser.MetaClass fInstance;

			public MetaClass() : base()
			{
			}
			
			public new static TElU2FUser.MetaClass Instance
			{
				get { return TElU2FUser.MetaClass.fInstance; }
			}

			public override System.Type ActualType
			{
				get { return typeof(TElU2FUser); }
			}

			static MetaClass()
			{
				fInstance = new TElU2FUser.MetaClass();
			}

			public override Object @new(string UserName)
			{
				return new TElU2FUser(UserName);
			}

			/// <summary>
			/// Sets the new user's owner to Users, whose cast to TElU2FUsers throws
			/// InvalidCastException for any other TElUsers type. It then sets the password before
			/// passing the user to Users.AddUser.
			/// </summary>
			public virtual void AddUser(TElUsers Users, string UserName, string Password)
			{
				TElU2FUser U = new TElU2FUser(UserName);
				U.FOwner = (TElU2FUsers)Users;
				U.SetPassword(Password);
				Users.AddUser(U);
			}
		}

		public override TElCustomUser.MetaClass GetMetaClass() { return TElU2FUser.MetaClass.fInstance; }
	}

} /* namespace SBU2FCommon */
