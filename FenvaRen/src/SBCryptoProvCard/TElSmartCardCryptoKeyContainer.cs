/*
 * Provides the shared base for a smart-card key container: it tracks whether the container is open
 * and read-only, and routes generic key and object requests to abstract card-specific methods that
 * subclasses supply. Nearly every operation first calls CheckOpened, so Open must succeed before
 * keys or objects are added, generated, listed or removed, and Close returns the container to the
 * unopened state. Keys are split by algorithm family into symmetric or public-key paths, while
 * objects are read into a byte array and dispatched by type to certificate or data creators.
 * Removal and release go through the owning crypto provider, and listing delegates to
 * ConditionallyListObjects with a filter that separates keys from other objects. Container
 * properties, persistence hooks and cloning are no-ops or raise errors.
 */
using SBConstants;
using SBCryptoProv;
using SBSharedResource;
using SBStringList;
using SBUtils;
using System.IO;
using System.Runtime.InteropServices;
using System;

namespace SBCryptoProvCard
{
	[ComVisible(true)]
	public abstract class TElSmartCardCryptoKeyContainer : TElCustomCryptoKeyContainer
	{
		public class MetaClass : TElCustomCryptoKeyContainer.MetaClass
		{
			internal static readonly MetaClass fInstance = new SBCryptoProvCard.TElSmartCardCryptoKeyContainer.MetaClass();
			
			public static MetaClass Instance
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
					return typeof(TElSmartCardCryptoKeyContainer);
				}
			}
			
			public MetaClass()
			{
			}

			
			public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				throw new System.Exception("abstract method");
			}
		}
		
		/// <summary>
		/// Set by Open and cleared by Close; CheckOpened throws while it is false.
		/// </summary>
		protected internal bool FOpened;
		
		/// <summary>
		/// Captured from the ReadOnly argument of Open and reported through GetIsReadOnly.
		/// </summary>
		protected internal bool FReadOnly;
		
		/// <summary>
		/// Reader/writer lock created in the constructor and freed in Destroy; Lock takes it for
		/// writing and Unlock releases it, so the two calls must be paired.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FLock;
		
		public TElSmartCardCryptoKeyContainer(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FOpened = false;
			FReadOnly = false;
			FLock = new SBSharedResource.TElSharedResource();
		}
		
		public override void Destroy()
		{
			// FreeAndNil takes an object reference, so the field goes through a temporary and is
			// assigned back, leaving FLock null before the base teardown runs.
			object TempObj2 = FLock; SBUtils.__Global.FreeAndNil(ref TempObj2); FLock = (SBSharedResource.TElSharedResource)TempObj2;
			base.Destroy();
		}
		
		/// <summary>
		/// Subclasses fill HandleList with handles of card objects that pass ConditionFunc; the int
		/// they return is passed straight back by ListKeys and ListObjects.
		/// </summary>
		protected internal abstract int ConditionallyListObjects(SBStringList.TElStringList HandleList, byte[] ObjectType, System.String AssociatedWithHandle, int StartIndex, int MaxCount, TSBSmartCardConditionalListFunc ConditionFunc, SBCryptoProv.TElCPParameters Params = null);

		public override void ReleaseKey(ref SBCryptoProv.TElCustomCryptoKey Key)
		{
			CheckOpened();
			// Only a smart-card key whose FKeyContainer points at this instance is accepted; the
			// link is cleared before the provider releases the key, so the key no longer refers to
			// this container afterwards.
			if ((Key is TElSmartCardCryptoKey) && ((Key as TElSmartCardCryptoKey).FKeyContainer == this))
			{
				((Key as TElSmartCardCryptoKey)).FKeyContainer = null;
				FCryptoProvider.ReleaseKey(ref Key);
			}
			else
			{
				throw new EElSmartCardCryptoProviderError((int) 88118, "Key does not originate from this key container object");
			}
		}
		
		public override string AddKey(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null)
		{
			CheckOpened();
			// Symmetric algorithms are checked first, then public-key ones; an algorithm in
			// neither family raises "Wrong key type".
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Key.Algorithm))
			{
				return AddSymmetricKey(Key, Params);
			}
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(Key.Algorithm))
			{
				return AddPublicKey(Key, Params);
			}
			else
			{
				throw new EElSmartCardCryptoProviderError((int) 88103, "Wrong key type");
			}
		}
		
		/// <summary>
		/// This filter is handed to ConditionallyListObjects by ListKeys, and
		/// NonKeyObjectConditionFunc below by ListObjects.
		/// </summary>
		protected internal abstract bool KeyObjectConditionFunc(object Sender, object Obj, byte[] ObjType, object AssociatedWithObj, object Data, SBCryptoProv.TElCPParameters Pars);

		protected internal abstract bool NonKeyObjectConditionFunc(object Sender, object Obj, byte[] ObjType, object AssociatedWithObj, object Data, SBCryptoProv.TElCPParameters Pars);
		
		protected internal abstract string AddSymmetricKey(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params);

		protected internal abstract void AddPublicKeyPair(SBCryptoProv.TElCustomCryptoKey PubKey, SBCryptoProv.TElCustomCryptoKey PrivKey, ref System.String PubKeyHandle, ref System.String PrivKeyHandle, SBCryptoProv.TElCPParameters Params);
		
		protected internal abstract string AddPublicKey(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params);
		
		protected internal abstract string GenerateSymmetricKey(int Algorithm, int Bits, SBCryptoProv.TElCPParameters Params);
		
		protected internal abstract void GeneratePublicKeyPair(int Algorithm, int Bits, ref System.String PubKeyHandle, ref System.String PrivKeyHandle, SBCryptoProv.TElCPParameters Params);
		
		public override void AddKeyPair(SBCryptoProv.TElCustomCryptoKey PubKey, SBCryptoProv.TElCustomCryptoKey PrivKey, ref System.String PubKeyHandle, ref System.String PrivKeyHandle, SBCryptoProv.TElCPParameters Params = null)
		{
			CheckOpened();
			// No algorithm check is made here, unlike GenerateKeyPair; handling of the pair is
			// left entirely to the subclass.
			AddPublicKeyPair(PubKey, PrivKey, ref PubKeyHandle, ref PrivKeyHandle, Params);
		}
		
		public override string GenerateKey(int Algorithm, int Bits, SBCryptoProv.TElCPParameters Params = null)
		{
			CheckOpened();
			
			// Only symmetric algorithms can be generated as a single key; public-key algorithms
			// must go through GenerateKeyPair and fail here.
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				return GenerateSymmetricKey(Algorithm, Bits, Params);
			}
			else
			{
				throw new EElSmartCardCryptoProviderError((int) 88103, "Wrong key type");
			}
		}
		
		public override void GenerateKeyPair(int Algorithm, int Bits, ref System.String PubKeyHandle, ref System.String PrivKeyHandle, SBCryptoProv.TElCPParameters Params = null)
		{
			CheckOpened();
			if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
			{
				GeneratePublicKeyPair(Algorithm, Bits, ref PubKeyHandle, ref PrivKeyHandle, Params);
			}
			else
			{
				throw new EElSmartCardCryptoProviderError((int) 88103, "Wrong key type");
			}
		}
		
		public override void RemoveKey(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null)
		{
			CheckOpened();
			// Deletion is done by the provider; Params is not forwarded.
			FCryptoProvider.DeleteKey(ref Key);
		}
		
		public override void RemoveKey(System.String Handle, SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey ObjectToFree;
			CheckOpened();
			// The handle is first resolved to a key object through AcquireKey because the provider
			// deletes by object rather than by handle.
			ObjectToFree = AcquireKey(Handle, null);
			try
			{
				FCryptoProvider.DeleteKey(ref ObjectToFree);
			}
			finally {}
		}
		
		public override int ListKeys(SBStringList.TElStringList HandleList, System.String AssociatedWithHandle, SBCryptoProv.TElCPParameters Params = null)
		{
			// StartIndex 0 with MaxCount -1 asks for the whole listing.
			return ListKeys(HandleList, AssociatedWithHandle, 0, -1, Params);
		}
		
		public override int ListKeys(SBStringList.TElStringList HandleList, System.String AssociatedWithHandle, int StartIndex, int MaxCount, SBCryptoProv.TElCPParameters Params = null)
		{
			// An empty object-type array is passed, leaving the choice of which objects count as
			// keys to KeyObjectConditionFunc.
			return ConditionallyListObjects(HandleList, SBUtils.__Global.EmptyArray(), AssociatedWithHandle, StartIndex, MaxCount, new TSBSmartCardConditionalListFunc(KeyObjectConditionFunc), Params);
		}
		
		public override void ClearKeys()
		{
			SBStringList.TElStringList Handles;
			int i;
			SBCryptoProv.TElCustomCryptoKey TempKey;
			
			CheckOpened();
			Handles = new SBStringList.TElStringList();
			try
			{
				ListKeys(Handles, "", null);
				for (i = 0; i <= Handles.Count - 1; i++)
				{
					// Each handle gets its own try block, so a failure to acquire or remove one
					// key is swallowed and the loop moves on to the next handle.
					try
					{
						TempKey = AcquireKey(Handles[i], null);
						try
						{
							if (TempKey != null)
							{
								RemoveKey(TempKey, null);
							}
						}
						finally {}
					}
					catch (System.Exception)
					{
					}
				}
			}
			finally
			{
				// The temporary handle list is freed whether or not listing or removal throws.
				object TempObj2 = Handles; SBUtils.__Global.FreeAndNil(ref TempObj2); Handles = (SBStringList.TElStringList)TempObj2;
			}
		}
		
		public override void ReleaseObject(ref SBCryptoProv.TElCustomCryptoObject Obj)
		{
			CheckOpened();
			// Same ownership rule as ReleaseKey: the object must have been acquired from this
			// container, and its container link is cleared before the provider releases it.
			if ((Obj is TElSmartCardCryptoObject) && ((Obj as TElSmartCardCryptoObject).KeyContainer == this))
			{
				((Obj as TElSmartCardCryptoObject)).SetKeyContainer(null);
				FCryptoProvider.ReleaseObject(ref Obj);
			}
			else
			{
				throw new EElSmartCardCryptoProviderError((int) 88121, "Object was not acquired from this container");
			}
		}
		
		public override string AddObject(SBCryptoProv.TElCustomCryptoObject Obj, SBCryptoProv.TElCPParameters Params = null)
		{
			System.IO.MemoryStream TempStream;
			
			CheckOpened();
			TempStream = new System.IO.MemoryStream();
			try
			{
				// The object serializes itself into memory; the stream is rewound so the stream
				// overload reads from the start, and its full length is passed as the count.
				Obj.GetData(TempStream);
				TempStream.Position = 0;
				return AddObject(Obj.ObjectType, TempStream, TempStream.Length, Params);
			}
			finally
			{
				object TempObj2 = TempStream; SBUtils.__Global.FreeAndNil(ref TempObj2); TempStream = (System.IO.MemoryStream)TempObj2;
			}
		}
		
		public override string AddObject(byte[] ObjectType, SBCryptoProv.TElCPParameters Params = null)
		{
			CheckOpened();
			// Adds an object of the given type with no content, through the byte-array overload
			// with StartIndex 0 and Size 0.
			return AddObject(ObjectType, SBUtils.__Global.EmptyArray(), 0, 0, Params);
		}
		
		/// <summary>
		/// Both creators reject the request by default; subclasses that can store certificates or
		/// data objects override them.
		/// </summary>
		protected internal virtual string CreateCertificateObject(byte[] Data, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params)
		{
			throw new EElSmartCardCryptoProviderError((int) 88067, "Unsupported operation");
		}
		
		protected internal virtual string CreateDataObject(byte[] Data, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params)
		{
			throw new EElSmartCardCryptoProviderError((int) 88067, "Unsupported operation");
		}
		
		public override string AddObject(byte[] ObjectType, byte[] Data, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			CheckOpened();
			
			// Type identifiers are compared by content, not by reference; anything that is neither
			// a certificate nor data falls through to "Unsupported object type".
			if (SBUtils.__Global.CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
			{
				return CreateCertificateObject(Data, StartIndex, Size, Params);
			}
			else
			{
				if (SBUtils.__Global.CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
				{
					return CreateDataObject(Data, StartIndex, Size, Params);
				}
			}
			
			throw new EElSmartCardCryptoProviderError((int) 88123, "Unsupported object type");
		}
		
		public override string AddObject(byte[] ObjectType, System.IO.Stream Stream, long Count, SBCryptoProv.TElCPParameters Params = null)
		{
			byte[] Data = null;
			
			// A negative Count means read from the current position to the end; otherwise Count is
			// capped by the bytes remaining. Example: Length 100, Position 30, Count 200 gives 70.
			if (Count < 0)
			{
				Count = Stream.Length - Stream.Position;
			}
			else
			{
				Count = SBUtils.__Global.Min(Stream.Length - Stream.Position, Count);
			}
			
			// The long count is cast to int to size the buffer.
			SBUtils.__Global.SetLength(ref Data, (int)Count);
			try
			{
				// This overload does not call CheckOpened itself; the byte-array overload it
				// forwards to does.
				Stream.Read(Data, 0, (Data != null) ? Data.Length : 0);
				return AddObject(ObjectType, Data, 0, (Data != null) ? Data.Length : 0, Params);
			}
			finally
			{
				// The buffer is released in finally, after the add has returned or thrown.
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}
		
		public override void RemoveObject(System.String Handle, SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoObject ObjectToFree;
			CheckOpened();
			// As with keys, the handle is turned into an object before the provider can delete it.
			ObjectToFree = AcquireObject(Handle, null);
			try
			{
				FCryptoProvider.DeleteObject(ref ObjectToFree);
			}
			finally {}
		}
		
		public override void RemoveObject(SBCryptoProv.TElCustomCryptoObject Obj, SBCryptoProv.TElCPParameters Params = null)
		{
			CheckOpened();
			FCryptoProvider.DeleteObject(ref Obj);
		}
		
		public override int ListObjects(SBStringList.TElStringList HandleList, byte[] ObjectType, System.String AssociatedWithHandle, SBCryptoProv.TElCPParameters Params = null)
		{
			return ListObjects(HandleList, ObjectType, AssociatedWithHandle, 0, -1, Params);
		}
		
		public override int ListObjects(SBStringList.TElStringList HandleList, byte[] ObjectType, System.String AssociatedWithHandle, int StartIndex, int MaxCount, SBCryptoProv.TElCPParameters Params = null)
		{
			return ConditionallyListObjects(HandleList, ObjectType, AssociatedWithHandle, StartIndex, MaxCount, new TSBSmartCardConditionalListFunc(NonKeyObjectConditionFunc), Params);
		}
		
		public override void ClearObjects()
		{
			SBStringList.TElStringList Handles;
			int i;
			SBCryptoProv.TElCustomCryptoObject TempObj;
			
			CheckOpened();
			Handles = new SBStringList.TElStringList();
			try
			{
				// Lists every non-key object with an empty type array, then removes them one by
				// one, ignoring failures on individual handles as ClearKeys does.
				ListObjects(Handles, SBUtils.__Global.EmptyArray(), "", null);
				for (i = 0; i <= Handles.Count - 1; i++)
				{
					try
					{
						TempObj = AcquireObject(Handles[i], null);
						try
						{
							if (TempObj != null)
							{
				                RemoveObject(TempObj, null);
							}
						}
						finally {}
					}
					catch (System.Exception)
					{
					}
				}
			}
			finally
			{
				object TempObj2 = Handles; SBUtils.__Global.FreeAndNil(ref TempObj2); Handles = (SBStringList.TElStringList)TempObj2;
			}
		}
		
		public override SBCryptoProv.TElCustomCryptoKeyContainer Clone(SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElSmartCardCryptoProviderError((int) 88122, "Cannot clone this container");
		}
		
		/// <summary>
		/// Lock and Unlock both require the container to be open, so closing between them makes
		/// Unlock throw and leaves the write lock held.
		/// </summary>
		public override void Lock()
		{
			CheckOpened();
			FLock.WaitToWrite();
		}
		
		public override void Unlock()
		{
			CheckOpened();
			FLock.Done();
		}
		
		/// <summary>
		/// Update, Commit and Persistentiate return without effect and, unlike most members, do not
		/// require the container to be open.
		/// </summary>
		public override void Update(SBCryptoProv.TElCPParameters Params = null)
		{
			// Do nothing
		}
		
		public override void Commit(SBCryptoProv.TElCPParameters Params = null)
		{
			// Do nothing
		}
		
		public override void Persistentiate(SBCryptoProv.TElCPParameters Params = null)
		{
			// Do nothing
		}
		
		/// <summary>
		/// Properties are not stored: the caller's default comes back unchanged and
		/// SetContainerProp discards values.
		/// </summary>
		public override byte[] GetContainerProp(byte[] PropID, byte[] Default = null)
		{
			return Default;
		}
		
		public override void SetContainerProp(byte[] PropID, byte[] Value)
		{
			// Do nothing
		}
		
		public override byte[] GetContainerAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			// Protected is always reported false alongside the caller's default.
			Protected = false;
			return Default;
		}
		
		public override void SetContainerAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			// Do nothing
		}
		
		public override SBCryptoProv.TElCustomCryptoKeyContainer.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		protected internal override bool GetIsPersistent()
		{
			return true;
		}
		
		protected internal override bool GetIsReadOnly()
		{
			return FReadOnly;
		}
		
		protected internal override SBCryptoProv.TSBKeyContainerAccessMode GetAccessMode()
		{
			return SBCryptoProv.TSBKeyContainerAccessMode.kcamInstant;
		}
		
		/// <summary>
		/// Containers cannot be created or deleted through this class; CreateNew and Delete both
		/// throw.
		/// </summary>
		protected internal override void CreateNew(bool Persistent, System.String ID, SBCryptoProv.TSBKeyContainerAccessMode AccessMode, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElSmartCardCryptoProviderError((int) 88066, "Feature not available");
		}
		
		protected internal override void Open(System.String ID, SBCryptoProv.TSBKeyContainerAccessMode AccessMode, bool ReadOnly, SBCryptoProv.TElCPParameters Params = null)
		{
			// Only a null or zero-length ID is accepted; any named ID fails as not found.
			if (ID != null && ID.Length != 0)
			{
				throw new EElSmartCardCryptoProviderError((int) 88114, "Key container not found");
			}
			
			// Default and Instant are accepted, matching SupportsAccessMode; any other mode throws
			// before FOpened is set, so a failed Open leaves the state unchanged.
			switch (AccessMode)
			{
				case TSBKeyContainerAccessMode.kcamDefault: case TSBKeyContainerAccessMode.kcamInstant: 
					break;
				
				default: 
					throw new EElSmartCardCryptoProviderError((int) 88115, "Unsupported key container access mode");
			}
			
			FOpened = true;
			FReadOnly = ReadOnly;
		}
		
		protected internal override void Close(SBCryptoProv.TElCPParameters Params = null)
		{
			// Closing an already closed container throws, so a second Close fails.
			CheckOpened();
			FOpened = false;
		}
		
		protected internal override void Delete(SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElSmartCardCryptoProviderError((int) 88066, "Feature not available");
		}
		
		public override bool SupportsAccessMode(SBCryptoProv.TSBKeyContainerAccessMode Mode)
		{
			switch (Mode)
			{
				case TSBKeyContainerAccessMode.kcamDefault: case TSBKeyContainerAccessMode.kcamInstant: 
					return true;
				
				default: 
					return false;
			}
		}
		
		/// <summary>
		/// Guard called at the top of most public operations; it throws while FOpened is false.
		/// </summary>
		protected internal void CheckOpened()
		{
			if (!FOpened)
			{
				throw new EElSmartCardCryptoProviderError((int) 88116, "Container not opened");
			}
		}
	}
}
