using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections;
using SBUtils;
using SBCryptoProv;
using SBStrUtils;
using SBSharedResource;
using SBStringList;
using SBSHA2;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBSHA2.__Global;

namespace SBCryptoProv {
	/// <summary>
	/// Holds the registered providers and the default provider. Every access is guarded by a
	/// read/write lock, and lookups fall back from the default provider to the other enabled ones.
	/// </summary>
	[ToolboxItem(false)]
	[ComVisible(true)]
	public class TElCustomCryptoProviderManager : TSBComponentBase {
		protected ArrayList FProviders;
		protected TElSharedResource FLock;
		protected TElCustomCryptoProvider FDefaultProvider;

		#region Internal methods
		/// <summary>
		/// Every read of the provider list or default goes through the shared lock so it cannot
		/// observe a registration or removal half done.
		/// </summary>
		protected TElCustomCryptoProvider GetDefaultCryptoProvider() {
			FLock.WaitToRead();
			try {
				return FDefaultProvider;
			} finally {
				FLock.Done();
			}
		}

		protected TElCustomCryptoProvider GetCryptoProvider(int Index) {
			FLock.WaitToRead();
			try {
				return FProviders[Index] as TElCustomCryptoProvider;
			} finally {
				FLock.Done();
			}
		}

		protected int GetCount() {
			FLock.WaitToRead();
			try {
				return FProviders.Count;
			} finally {
				FLock.Done();
			}
		}
		#endregion

		/// <summary>
		/// Init runs last, after the list and lock exist, so an override may register providers
		/// there.
		/// </summary>
		public TElCustomCryptoProviderManager()
			: base()  {
			FProviders = new ArrayList();
			FLock = new TElSharedResource();
			FDefaultProvider = null;
			Init();
		}

		/// <summary>
		/// Deinit runs before the lock and list are freed, so overrides may still unregister
		/// providers. base.Destroy comes last.
		/// </summary>
		public override void Destroy() {
			Deinit();
			object obj = FLock;
			FreeAndNil(ref obj);
			FLock = (TElSharedResource)obj;
			obj = FProviders;
			FreeAndNil(ref obj);
			FProviders = (ArrayList)obj;
			base.Destroy();
		}

		public virtual void Init() {
		}

		public virtual void Deinit() {
		}

		/// <summary>
		/// Registering sets the provider's back-reference to this manager. The first provider ever
		/// registered becomes the default, so the default is only null while no provider has been
		/// registered. Returns the list index of the new entry. Registering the same provider twice
		/// adds a second entry.
		/// </summary>
		public int RegisterCryptoProvider(TElCustomCryptoProvider Prov) {
			FLock.WaitToWrite();
			try {
				Prov.CryptoProviderManager = this;
				int result = FProviders.Add(Prov);
				if (FDefaultProvider == null)
					FDefaultProvider = Prov;
				return result;
			} finally {
				FLock.Done();
			}
		}

		/// <summary>
		/// The default provider can never be removed this way; change the default first. A provider
		/// that is not in the list is ignored without error.
		/// </summary>
		public void UnregisterCryptoProvider(TElCustomCryptoProvider Prov) {
			FLock.WaitToWrite();
			try {
				// This reads DefaultCryptoProvider, which takes the read lock while the write lock
				// taken above is still held on this thread.
				if (Prov == DefaultCryptoProvider)
					throw new EElCryptoProviderManagerError(88087, "Cannot unregister the default cryptographic provider");
				int index = FProviders.IndexOf(Prov);

				//if index < 0, provider wasn't registered
				if (index >= 0) {
					// The back-reference is cleared before removal so the provider no longer
					// points to a manager that does not list it.
					Prov.FCryptoProviderManager = null;
					FProviders.RemoveAt(index);
				}
			} finally {
				FLock.Done();
			}
		}

		/// <summary>
		/// Unlike the overload taking a provider, this one does not check for the default. Index
		/// must be in range, or ArrayList throws.
		/// </summary>
		public void UnregisterCryptoProvider(int Index) {
			FLock.WaitToWrite();
			try {
				(FProviders[Index] as TElCustomCryptoProvider).FCryptoProviderManager = null;
				FProviders.RemoveAt(Index);
			} finally {
				FLock.Done();
			}
		}

		/// <summary>
		/// Makes Prov the default, registering it first if it is not yet in the list.
		/// </summary>
		public void SetDefaultCryptoProvider(TElCustomCryptoProvider Prov) {
			FLock.WaitToWrite();
			try {
				int index = FProviders.IndexOf(Prov);

				//if index < 0 then provider wasn't registered
				if (index < 0)
					RegisterCryptoProvider(Prov);
				FDefaultProvider = Prov;
			} finally {
				FLock.Done();
			}
		}

		/// <summary>
		/// Index must be in range, or ArrayList throws.
		/// </summary>
		public void SetDefaultCryptoProvider(int Index) {
			FLock.WaitToWrite();
			try {
				FDefaultProvider = FProviders[Index] as TElCustomCryptoProvider;
			} finally {
				FLock.Done();
			}
		}

		/// <summary>
		/// Makes the default the first registered provider whose metaclass equals Value. If none is
		/// registered, one is obtained through the metaclass and registered.
		/// </summary>
		public void SetDefaultCryptoProviderType(TElCustomCryptoProvider.MetaClass Value) {
			// This comparison needs a default provider to exist, so it assumes at least one
			// provider has been registered.
			if (FDefaultProvider.GetMetaClass() == Value)
				return;

			FLock.WaitToWrite();
			try {
				bool found = false;
				for (int i = 0; i < FProviders.Count; i++) {
					if ((FProviders[i] as TElCustomCryptoProvider).GetMetaClass() == Value) {
						FDefaultProvider = FProviders[i] as TElCustomCryptoProvider; found = true; break;
					}
				}

				if (!found) {
					// The new instance is only a means to reach GetDefaultInstance. It is freed in
					// the finally block whether or not that call succeeds, and the returned
					// instance is what gets registered.
					TElCustomCryptoProvider prov = Value.@new() as TElCustomCryptoProvider;
					TElCustomCryptoProvider prov2;
					try {
						prov2 = prov.GetDefaultInstance();
					} finally {
						object obj = prov;
						FreeAndNil(ref obj);
						prov = (TElCustomCryptoProvider)obj;
					}
					// This nested register runs under the write lock held by this method. If the
					// list was empty, it also sets the default before the next line overwrites it
					// with the same provider.
					int index = RegisterCryptoProvider(prov2);
					FDefaultProvider = FProviders[index] as TElCustomCryptoProvider;
				}
			} finally {
				FLock.Done();
			}
		}

		/// <summary>
		/// Returns the default provider if it supports the operation. Otherwise returns the first
		/// enabled provider in registration order that does. Raises an error, instead of returning
		/// null, if none qualifies.
		/// </summary>
		public TElCustomCryptoProvider GetSuitableProvider(int Operation, int Algorithm, int Mode,
			TElCustomCryptoKey Key, TElCPParameters Params) {
			TElCustomCryptoProvider result = null;
			FLock.WaitToRead();
			try {
				// The default provider is tried without checking Enabled; only the fallback scan
				// filters on Enabled. The default may be tested a second time inside the loop.
				if (FDefaultProvider.IsOperationSupported(Operation, Algorithm, Mode, Key, Params))
					result = FDefaultProvider;
				else {
					for (int i = 0; i < FProviders.Count; i++) {
						if (((FProviders[i] as TElCustomCryptoProvider).Enabled) && (
							(FProviders[i] as TElCustomCryptoProvider).IsOperationSupported(Operation, Algorithm, Mode, Key, Params))) {
							result = FProviders[i] as TElCustomCryptoProvider;
							break;
						}
					}
				}
			} finally {
				FLock.Done();
			}
			// The error is raised after the lock is released, so a failing lookup does not leave
			// the lock held.
			if (result == null)
				__Global.RaiseNoSuitableProvError(Operation, Algorithm, Mode);
			return result;
		}

		/// <summary>
		/// Same search order as the overload taking an algorithm constant, with the algorithm given
		/// as an OID and parameters. The error text uses the OID and parameters converted to
		/// strings.
		/// </summary>
		public TElCustomCryptoProvider GetSuitableProvider(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode,
			TElCustomCryptoKey Key, TElCPParameters Params) {
			TElCustomCryptoProvider result = null;
			FLock.WaitToRead();
			try {
				if (FDefaultProvider.IsOperationSupported(Operation, AlgOID, AlgParams, Mode, Key, Params))
					result = FDefaultProvider;
				else {
					for (int i = 0; i < FProviders.Count; i++) {
						if (((FProviders[i] as TElCustomCryptoProvider).Enabled) && (
							(FProviders[i] as TElCustomCryptoProvider).IsOperationSupported(Operation, AlgOID, AlgParams, Mode, Key, Params))) {
							result = FProviders[i] as TElCustomCryptoProvider;
							break;
						}
					}
				}
			} finally {
				FLock.Done();
			}
			if (result == null)
				__Global.RaiseNoSuitableProvError(Operation, OIDToStr(AlgOID), BinaryToString(AlgParams), Mode);
			return result;
		}

		/// <summary>
		/// Looks up a provider by algorithm support alone. The error passes 0 as the operation
		/// because there is none.
		/// </summary>
		public TElCustomCryptoProvider GetSuitableProvider(int Algorithm, int Mode) {
			TElCustomCryptoProvider result = null;
			FLock.WaitToRead();
			try {
				if (FDefaultProvider.IsAlgorithmSupported(Algorithm, Mode))
					result = FDefaultProvider;
				else {
					for (int i = 0; i < FProviders.Count; i++) {
						if (((FProviders[i] as TElCustomCryptoProvider).Enabled) && (
							(FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(Algorithm, Mode))) {
							result = FProviders[i] as TElCustomCryptoProvider;
							break;
						}
					}
				}
			} finally {
				FLock.Done();
			}
			if (result == null)
				__Global.RaiseNoSuitableProvError(0, Algorithm, Mode);
			return result;
		}

		/// <summary>
		/// OID form of the algorithm-only lookup, with 0 passed as the operation in the error.
		/// </summary>
		public TElCustomCryptoProvider GetSuitableProvider(byte[] AlgOID, byte[] AlgParams, int Mode) {
			TElCustomCryptoProvider result = null;
			FLock.WaitToRead();
			try {
				if (FDefaultProvider.IsAlgorithmSupported(AlgOID, AlgParams, Mode))
					result = FDefaultProvider;
				else {
					for (int i = 0; i < FProviders.Count; i++) {
						if (((FProviders[i] as TElCustomCryptoProvider).Enabled) && (
							(FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(AlgOID, AlgParams, Mode))) {
							result = FProviders[i] as TElCustomCryptoProvider;
							break;
						}
					}
				}
			} finally {
				FLock.Done();
			}
			if (result == null)
				__Global.RaiseNoSuitableProvError(0, OIDToStr(AlgOID), BinaryToString(AlgParams), Mode);
			return result;
		}

		/// <summary>
		/// Reports whether any enabled provider supports the operation. Unlike GetSuitableProvider,
		/// it does not give the default priority and never raises when nothing matches; it returns
		/// false.
		/// </summary>
		public bool IsOperationSupported(int Operation, int Algorithm, int Mode, TElCustomCryptoKey Key,
			TElCPParameters Params) {
			bool result = false;
			FLock.WaitToRead();
			try {
				for (int i = 0; i < FProviders.Count; i++) {
					if (((FProviders[i] as TElCustomCryptoProvider).Enabled) && (
						(FProviders[i] as TElCustomCryptoProvider).IsOperationSupported(Operation, Algorithm, Mode, Key, Params))) {
						result = true;
						break;
					}
				}
			} finally {
				FLock.Done();
			}
			return result;
		}

		/// <summary>
		/// OID form of the check above; returns false rather than raising when nothing matches.
		/// </summary>
		public bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode,
			TElCustomCryptoKey Key, TElCPParameters Params) {
			bool result = false;
			FLock.WaitToRead();
			try {
				for (int i = 0; i < FProviders.Count; i++) {
					if (((FProviders[i] as TElCustomCryptoProvider).Enabled) && (
						(FProviders[i] as TElCustomCryptoProvider).IsOperationSupported(Operation, AlgOID, AlgParams, Mode, Key, Params))) {
						result = true;
						break;
					}
				}
			} finally {
				FLock.Done();
			}
			return result;
		}

		/// <summary>
		/// True if any enabled provider supports the algorithm in the given mode.
		/// </summary>
		public bool IsAlgorithmSupported(int Algorithm, int Mode) {
			bool result = false;
			FLock.WaitToRead();
			try {
				for (int i = 0; i < FProviders.Count; i++) {
					if (((FProviders[i] as TElCustomCryptoProvider).Enabled) && (
						(FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(Algorithm, Mode))) {
						result = true;
						break;
					}
				}
			} finally {
				FLock.Done();
			}
			return result;
		}

		/// <summary>
		/// OID form of the check above.
		/// </summary>
		public bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode) {
			bool result = false;
			FLock.WaitToRead();
			try {
				for (int i = 0; i < FProviders.Count; i++) {
					if (((FProviders[i] as TElCustomCryptoProvider).Enabled) && (
						(FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(AlgOID, AlgParams, Mode))) {
						result = true;
						break;
					}
				}
			} finally {
				FLock.Done();
			}
			return result;
		}

		/// <summary>
		/// Base rule allows every provider; descendants may override it to restrict which providers
		/// are acceptable.
		/// </summary>
		public virtual bool IsProviderAllowed(TElCustomCryptoProvider Prov) {
			return true;
		}

		/// <summary>
		/// The property comes from the first enabled provider, in registration order, that supports
		/// the algorithm. Returns an empty array when no provider does, so callers cannot tell
		/// "unsupported" from an empty property value.
		/// </summary>
		public byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID) {
			byte[] result = EmptyArray();
			FLock.WaitToRead();
			try {
				for (int i = 0; i < FProviders.Count; i++) {
					if (((FProviders[i] as TElCustomCryptoProvider).Enabled) && (
						(FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(Algorithm, Mode))) {
						result = (FProviders[i] as TElCustomCryptoProvider).GetAlgorithmProperty(Algorithm, Mode, PropID);
						break;
					}
				}
			} finally {
				FLock.Done();
			}
			return result;
		}

		/// <summary>
		/// OID form of the lookup above, with the same empty-array result when nothing matches.
		/// </summary>
		public byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID) {
			byte[] result = EmptyArray();
			FLock.WaitToRead();
			try {
				for (int i = 0; i < FProviders.Count; i++) {
					if (((FProviders[i] as TElCustomCryptoProvider).Enabled) && (
						(FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(AlgOID, AlgParams, Mode))) {
						result = (FProviders[i] as TElCustomCryptoProvider).GetAlgorithmProperty(AlgOID, AlgParams, Mode, PropID);
						break;
					}
				}
			} finally {
				FLock.Done();
			}
			return result;
		}

		/// <summary>
		/// Support is tested with mode 0, and the class comes from the first enabled provider that
		/// passes. Returns 0 when none does.
		/// </summary>
		public int GetAlgorithmClass(int Algorithm) {
			int result = 0;
			FLock.WaitToRead();
			try {
				for (int i = 0; i < FProviders.Count; i++) {
					if (((FProviders[i] as TElCustomCryptoProvider).Enabled) && (
						(FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(Algorithm, 0))) {
						result = (FProviders[i] as TElCustomCryptoProvider).GetAlgorithmClass(Algorithm);
						break;
					}
				}
			} finally {
				FLock.Done();
			}
			return result;
		}

		/// <summary>
		/// OID form of the lookup above; returns 0 when no enabled provider supports the algorithm.
		/// </summary>
		public int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams) {
			int result = 0;
			FLock.WaitToRead();
			try {
				for (int i = 0; i < FProviders.Count; i++) {
					if (((FProviders[i] as TElCustomCryptoProvider).Enabled) && (
						(FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(AlgOID, AlgParams, 0))) {
						result = (FProviders[i] as TElCustomCryptoProvider).GetAlgorithmClass(AlgOID, AlgParams);
						break;
					}
				}
			} finally {
				FLock.Done();
			}
			return result;
		}

		/// <summary>
		/// Exposed to COM and other languages under the name CryptoProviders; access is read-only
		/// and index-checked by ArrayList.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CryptoProviders")]
		public TElCustomCryptoProvider this[int Index] {
			get {
				return GetCryptoProvider(Index);
			}
		}

		public int Count {
			get {
				return GetCount();
			}
		}

		public TElCustomCryptoProvider DefaultCryptoProvider {
			get {
				return GetDefaultCryptoProvider();
			}
		}
	}

	[ComVisible(true)]
	public abstract class TElCustomCryptoKeyContainer : TSBDisposableBase {
		protected internal TElCustomCryptoProvider FCryptoProvider;
		protected internal byte[] FOwnerUniqueID;

		#region Internal methods
		/// <summary>
		/// Gets the value of IsPersistent property
		/// </summary>
		/// <returns></returns>
		protected internal abstract bool GetIsPersistent();
		/// <summary>
		/// Gets the value of IsReadOnly property
		/// </summary>
		/// <returns></returns>
		protected internal abstract bool GetIsReadOnly();
		/// <summary>
		/// Gets the value of AccessMode property
		/// </summary>
		/// <returns></returns>
		protected internal abstract TSBKeyContainerAccessMode GetAccessMode();
		/// <summary>
		/// Gets the value of ID property
		/// </summary>
		/// <returns></returns>
		protected internal abstract string GetID();

		/// <summary>
		/// Creates new key container
		/// </summary>
		/// <param name="Persistent"></param>
		/// <param name="ID"></param>
		/// <param name="AccessMode"></param>
		/// <param name="Params"></param>
		protected internal abstract void CreateNew(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode,
			TElCPParameters Params = null);

		/// <summary>
		/// Opens existing key container
		/// </summary>
		/// <param name="ID"></param>
		/// <param name="AccessMode"></param>
		/// <param name="ReadOnly"></param>
		/// <param name="Params"></param>
		protected internal abstract void Open(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly,
			TElCPParameters Params = null);
		/// <summary>
		/// Closes this key container
		/// </summary>
		/// <param name="Params"></param>
		protected internal abstract void Close(TElCPParameters Params = null);
		/// <summary>
		/// Removes this key container
		/// </summary>
		/// <param name="Params"></param>
		protected internal abstract void Delete(TElCPParameters Params = null);
		#endregion

		/// <summary>
		/// The ID is copied rather than shared, so later changes to the provider's array do not
		/// alter the container's record of its owner. CryptoProvider must not be null.
		/// </summary>
		public TElCustomCryptoKeyContainer(TElCustomCryptoProvider CryptoProvider) {
			FCryptoProvider = CryptoProvider;
			FOwnerUniqueID = CloneArray(CryptoProvider.FUniqueID);
		}

		/// <summary>
		/// Checks whether this container supports specific access mode
		/// </summary>
		/// <param name="Mode"></param>
		/// <returns></returns>
		public abstract bool SupportsAccessMode(TSBKeyContainerAccessMode Mode);

		#region Keys handling

		public bool IsPersistent {
			get {
				return GetIsPersistent();
			}
		}

		public bool IsReadOnly {
			get {
				return GetIsReadOnly();
			}
		}

		public TSBKeyContainerAccessMode AccessMode {
			get {
				return GetAccessMode();
			}
		}

		public string ID {
			get {
				return GetID();
			}
		}

		/// <summary>
		/// Gets asymmetric key
		/// </summary>
		/// <param name="Handle"></param>
		/// <param name="Params"></param>
		/// <returns></returns>
		public abstract TElCustomCryptoKey AcquireKey(string Handle, TElCPParameters Params = null);

		/// <summary>
		/// Releases asymmetric key
		/// </summary>
		/// <param name="Key"></param>
		public abstract void ReleaseKey(ref TElCustomCryptoKey Key);

		/// <summary>
		/// Adds asymmetric key
		/// </summary>
		/// <param name="Key"></param>
		/// <param name="Params"></param>
		public abstract string AddKey(TElCustomCryptoKey Key, TElCPParameters Params = null);

		/// <summary>
		/// Adds asymmetric key pair
		/// </summary>
		/// <param name="PubKey"></param>
		/// <param name="PrivKey"></param>
		/// <param name="Params"></param>
		public abstract void AddKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey,
			ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params = null);

		/// <summary>
		/// Removes asymmetric key by the key handle
		/// </summary>
		/// <param name="Handle"></param>
		/// <param name="Params"></param>
		public abstract void RemoveKey(string Handle, TElCPParameters Params = null);

		/// <summary>
		/// Removes asymmetric key by the key object
		/// </summary>
		/// <param name="Key"></param>
		/// <param name="Params"></param>
		public abstract void RemoveKey(TElCustomCryptoKey Key, TElCPParameters Params = null);

		/// <summary>
		/// Generates new asymmetric key and adds it to this container
		/// </summary>
		/// <param name="Algorithm"></param>
		/// <param name="Bits"></param>
		/// <param name="Params"></param>
		public abstract string GenerateKey(int Algorithm, int Bits, TElCPParameters Params = null);

		/// <summary>
		/// Generates new asymmetric key pair and adds it to this container
		/// </summary>
		/// <param name="Algorithm"></param>
		/// <param name="Bits"></param>
		/// <param name="Params"></param>
		public abstract void GenerateKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle,
			TElCPParameters Params = null);

		/// <summary>
		/// Lists asymmetric keys contained in this container. PubKeys contains string handles only.
		/// </summary>
		/// <param name="HandleList"></param>
		/// <param name="AssociatedWithHandle"></param>
		/// <param name="Params"></param>
		public abstract int ListKeys(TElStringList HandleList, string AssociatedWithHandle,
			TElCPParameters Params = null);

		/// <summary>
		/// Lists asymmetric keys in specified range. PubKeys contains string handles only.
		/// </summary>
		/// <param name="HandleList"></param>
		/// <param name="AssociatedWithHandle"></param>
		/// <param name="StartIndex"></param>
		/// <param name="MaxCount"></param>
		/// <param name="Params"></param>
		public abstract int ListKeys(TElStringList HandleList, string AssociatedWithHandle, int StartIndex,
			int MaxCount, TElCPParameters Params = null);

		/// <summary>
		/// Clears (erases) all asymmetric keys in this container
		/// </summary>
		public abstract void ClearKeys();
		#endregion

		#region Arbitrary objects handling

		/// <summary>
		/// Gets arbitrary object
		/// </summary>
		/// <param name="Handle"></param>
		/// <param name="Params"></param>
		/// <returns></returns>
		public abstract TElCustomCryptoObject AcquireObject(string Handle,
			TElCPParameters Params = null);

		/// <summary>
		/// Releases arbitrary object
		/// </summary>
		/// <param name="Obj"></param>
		public abstract void ReleaseObject(ref TElCustomCryptoObject Obj);

		/// <summary>
		/// Adds arbitrary object
		/// </summary>
		/// <param name="Obj"></param>
		/// <param name="Params"></param>
		public abstract string AddObject(TElCustomCryptoObject Obj,
			TElCPParameters Params = null);

		/// <summary>
		/// Adds empty arbitrary object
		/// </summary>
		/// <param name="Obj"></param>
		/// <param name="Params"></param>
		public abstract string AddObject(byte[] ObjectType, TElCPParameters Params = null);

		/// <summary>
		/// Adds arbitrary object using the memory block as its content
		/// </summary>
		/// <param name="Obj"></param>
		/// <param name="Data"></param>
		/// <param name="StartIndex"></param>
		/// <param name="Size"></param>
		/// <param name="Params"></param>
		public abstract string AddObject(byte[] ObjectType, byte[] Data, int StartIndex, int Size,
			TElCPParameters Params = null);

		/// <summary>
		/// Creates arbitrary object from the stream and adds it to this container
		/// </summary>
		/// <param name="Obj"></param>
		/// <param name="Stream"></param>
		/// <param name="Count"></param>
		/// <param name="Params"></param>
		public abstract string AddObject(byte[] ObjectType, System.IO.Stream Stream, long Count,
			TElCPParameters Params = null);

		/// <summary>
		/// Removes arbitrary object
		/// </summary>
		/// <param name="handle"></param>
		/// <param name="Params"></param>
		public abstract void RemoveObject(string Handle,
			TElCPParameters Params = null);

		/// <summary>
		/// Removes arbitrary object
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="Params"></param>
		public abstract void RemoveObject(TElCustomCryptoObject Obj,
			TElCPParameters Params = null);

		/// <summary>
		/// Lists arbitrary objects contained in this container. Objs contains string handles only.
		/// </summary>
		/// <param name="ObjectType"></param>
		/// <param name="Params"></param>
		/// <returns></returns>
		public abstract int ListObjects(TElStringList HandleList, byte[] ObjectType,
			string AssociatedWithHandle, TElCPParameters Params = null);

		/// <summary>
		/// Lists arbitrary objects in specified range. Objs contains string handles only.
		/// </summary>
		/// <param name="ObjectType"></param>
		/// <param name="StartIndex"></param>
		/// <param name="MaxCount"></param>
		/// <param name="Params"></param>
		/// <returns></returns>
		public abstract int ListObjects(TElStringList HandleList, byte[] ObjectType,
			string AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = null);

		/// <summary>
		/// Clears (erases) all arbitrary objects in this container
		/// </summary>
		public abstract void ClearObjects();
		#endregion

		/// <summary>
		/// Clones current key container
		/// </summary>
		/// <param name="Params"></param>
		/// <returns></returns>
		public abstract TElCustomCryptoKeyContainer Clone(TElCPParameters Params = null);

		/// <summary>
		/// Locks container allowing no other modifications of its content.
		/// Use it with 'Commit' to perform a set of operations atomically.
		/// </summary>
		public abstract void Lock();

		/// <summary>
		/// Unlocks container
		/// </summary>
		public abstract void Unlock();

		/// <summary>
		/// Update, Commit and Persistentiate are left entirely to descendants; this base sets no
		/// order between them.
		/// </summary>
		public abstract void Update(TElCPParameters Params = null);

		public abstract void Commit(TElCPParameters Params = null);

		public abstract void Persistentiate(TElCPParameters Params = null);

		#region Container properties and attributes

		public TElCustomCryptoProvider CryptoProvider {
			get {
				return FCryptoProvider;
			}
		}

		/// <summary>
		/// Gets the value of container property with ID given
		/// </summary>
		/// <param name="PropID"></param>
		/// <returns></returns>
		public abstract byte[] GetContainerProp(byte[] PropID, byte[] Default = null);
		/// <summary>
		/// Sets the value of container property with specified ID
		/// </summary>
		/// <param name="PropID"></param>
		/// <returns></returns>
		public abstract void SetContainerProp(byte[] PropID, byte[] Value);

		/// <summary>
		/// Gets the value of container attribute with ID given
		/// </summary>
		/// <param name="AttrID"></param>
		/// <param name="Protected"></param>
		/// <returns></returns>
		public abstract byte[] GetContainerAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null);
		/// <summary>
		/// Sets the value of container attribute with specified ID
		/// </summary>
		/// <param name="AttrID"></param>
		/// <param name="AttrValue"></param>
		/// <param name="Protected"></param>
		public abstract void SetContainerAttribute(byte[] AttrID, byte[] AttrValue, bool Protected);
		#endregion

		public class MetaClass {
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass() {}

			public static MetaClass Instance {
				get {
					return fInstance;
				}
			}

			public virtual Type ActualType {
				get {
					return typeof(TElCustomCryptoKeyContainer);
				}
			}

			/// <summary>
			/// Creates a new instance of actual type of the current object
			/// </summary>
			/// <param name="CryptoProvider"></param>
			public virtual object @new(TElCustomCryptoProvider CryptoProvider) {
				// should never be called - abstract class
				throw new Exception("abstract method");
			}
		}

		/// <summary>
		/// Descendants override this to return their own metaclass, so type comparisons reach the
		/// concrete class.
		/// </summary>
		public virtual MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}           
	}

	[ComVisible(true)]
	public abstract class TElCustomCryptoKey : TSBDisposableBase {
		protected internal byte[] FOwnerUniqueID;
		protected TElCustomCryptoProvider FCryptoProvider;

		#region Internal methods
		protected abstract bool GetIsPublic();
		protected abstract bool GetIsSecret();
		protected abstract bool GetIsExportable();
		protected abstract bool GetIsPersistent();
		protected abstract bool GetIsValid();
		protected abstract int GetBits();
		protected abstract int GetAlgorithm();
		protected abstract TElCustomCryptoKeyContainer GetKeyContainer();
		protected abstract int GetMode();
		protected abstract void SetMode(int Value);
		protected abstract byte[] GetIV();
		protected abstract void SetIV(byte[] Value);
		protected abstract byte[] GetValue();
		protected abstract void SetValue(byte[] Value);

		protected abstract string GetKeyHandle();
		#endregion

		/// <summary>
		/// The ID is copied for the same reason as in the container. CryptoProvider must not be
		/// null.
		/// </summary>
		public TElCustomCryptoKey(TElCustomCryptoProvider CryptoProvider) {
			FCryptoProvider = CryptoProvider;
			FOwnerUniqueID = CloneArray(CryptoProvider.FUniqueID);
		}

		public abstract void Reset();

		/// <summary>
		/// Generates new key with the length specified
		/// </summary>
		/// <param name="Bits">Length of generated key in bits</param>
		/// <param name="ProgressFunc">Callback routine that gets called</param>
		/// <param name="ProgressData"></param>
		public abstract void Generate(int Bits, TElCPParameters Params = null,
			TSBProgressFunc ProgressFunc = null, object ProgressData = null);

		/// <summary>
		/// Imports public key BLOB from a memory block
		/// </summary>
		/// <param name="Buffer"></param>
		/// <param name="StartIndex"></param>
		/// <param name="Size"></param>
		/// <param name="Params"></param>
		public abstract void ImportPublic(byte[] Buffer, int StartIndex, int Size,
			TElCPParameters Params = null);

		/// <summary>
		/// Imports secret key BLOB from a memory block
		/// </summary>
		/// <param name="Buffer"></param>
		/// <param name="StartIndex"></param>
		/// <param name="Size"></param>
		/// <param name="Params"></param>
		public abstract void ImportSecret(byte[] Buffer, int StartIndex, int Size,
			TElCPParameters Params = null);

		public abstract void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size,
			TElCPParameters Params = null);

		public abstract void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size,
			TElCPParameters Params = null);

		public abstract TElCustomCryptoKey Clone(TElCPParameters Params = null);

		public abstract TElCustomCryptoKey ClonePublic(TElCPParameters Params = null);

		public abstract void ClearPublic();

		public abstract void ClearSecret();

		///<summary>
		/// This method will get the asynchronous operation state.
		/// If no asynchronous operation is in progress, then it returns true
		/// In background mode this method should return true when state is really completed.
		/// Asynchronous mode is allowed only in encryption stages. Cancel state while using Hash key will cause unpredictable behaviour.
		/// Its can be used when we need to dermine when any background operation is finished,
		/// e.g. while using asynchronous smart card or hardware keys mode.
		///</summary>
		public abstract bool AsyncOperationFinished();


		#region Key properties and attributes
		/// <summary>
		/// Checks whether the key contains public parameters
		/// </summary>
		public bool IsPublic {
			get {
				return GetIsPublic();
			}
		}
		/// <summary>
		/// Checks whether the key contains secret parameters
		/// </summary>
		/// <returns></returns>
		public bool IsSecret {
			get {
				return GetIsSecret();
			}
		}
		/// <summary>
		/// Checks whether the key content is exportable
		/// </summary>
		/// <returns></returns>
		public bool IsExportable {
			get {
				return GetIsExportable();
			}
		}
		/// <summary>
		/// Checks whether the key has been loaded into the persistent memory
		/// </summary>
		/// <returns></returns>
		public bool IsPersistent {
			get {
				return GetIsPersistent();
			}
		}
		/// <summary>
		/// Checks whether the key is valid and has been properly generated
		/// </summary>
		/// <returns></returns>
		public bool IsValid {
			get {
				return GetIsValid();
			}
		}
		/// <summary>
		/// Returns the bit length of the key
		/// </summary>
		/// <returns></returns>
		public int Bits {
			get {
				return GetBits();
			}
		}
		/// <summary>
		/// Returns the algorithm that has been used with this key
		/// </summary>
		/// <returns></returns>
		public int Algorithm {
			get {
				return GetAlgorithm();
			}
		}

		public byte[] Value {
			get {
				return GetValue();
			}
			set {
				SetValue(value);
			}
		}

		public byte[] IV {
			get {
				return GetIV();
			}
			set {
				SetIV(value);
			}
		}

		public int Mode {
			get {
				return GetMode();
			}
			set {
				SetMode(value);
			}
		}

		public TElCustomCryptoProvider CryptoProvider {
			get {
				return FCryptoProvider;
			}
		}

		public TElCustomCryptoKeyContainer KeyContainer {
			get {
				return GetKeyContainer();
			}
		}

		public string KeyHandle {
			get {
				return GetKeyHandle();
			}
		}

		/// <summary>
		/// Sets the value of container property with specified ID
		/// </summary>
		/// <param name="PropID"></param>
		/// <param name="Value"></param>
		public abstract void SetKeyProp(byte[] PropID, byte[] Value);
		/// <summary>
		/// Sets the value of key property with specified ID
		/// </summary>
		/// <param name="PropID"></param>
		/// <param name="Value"></param>
		public virtual void SetKeyObjectProp(byte[] PropID, object Value) {
			// Base keys accept no object-valued properties; descendants that have any must
			// override this.
			throw new EElCryptoProviderError(88069, "Invalid key property");
		}

		/// <summary>
		/// Gets the value of container property with ID given
		/// </summary>
		/// <param name="PropID"></param>
		/// <param name="Default"></param>
		/// <returns></returns>
		public abstract byte[] GetKeyProp(byte[] PropID, byte[] Default = null);
		/// <summary>
		/// Gets the value of key property with ID given
		/// </summary>
		/// <param name="PropID"></param>
		/// <param name="Default"></param>
		/// <returns></returns>
		public virtual object GetKeyObjectProp(byte[] PropID, object Default = null) {
			// Base keys expose no object-valued properties, and the Default argument is never
			// returned here.
			throw new EElCryptoProviderError(88069, "Invalid key property");
		}

		/// <summary>
		/// Sets the value of container attribute with specified ID
		/// </summary>
		/// <param name="AttrID"></param>
		/// <param name="AttrValue"></param>
		/// <param name="Protected"></param>
		public abstract void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool Protected);
		/// <summary>
		/// Gets the value of container attribute with ID given
		/// </summary>
		/// <param name="AttrID"></param>
		/// <param name="Protected"></param>
		/// <returns></returns>
		public abstract byte[] GetKeyAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null);
		#endregion

		#region Miscellaneous
		/// <summary>
		/// Changes algorithm in the key
		/// </summary>
		/// <param name="Algorithm"></param>
		public abstract void ChangeAlgorithm(int Algorithm);

		/// <summary>
		/// Prepares key for encryption/decryption
		/// </summary>
		/// <param name="MultiUse"></param>
		public abstract void PrepareForEncryption(bool MultiUse = false);

		/// <summary>
		/// Prepares key for signature operations (Sign/Verify)
		/// </summary>
		/// <param name="MultiUse"></param>
		public abstract void PrepareForSigning(bool MultiUse = false);

		/// <summary>
		/// Cancels preparation for cryptographic operation. Must always be called after
		/// encryption or signing routines set.
		/// </summary>
		public abstract void CancelPreparation();

		/// <summary>
		/// Makes current key a persistent one
		/// </summary>
		/// <param name="Params"></param>
		public abstract void Persistentiate(TElCPParameters Params = null);

		public abstract void Update(TElCPParameters Params = null);

		public abstract void Commit(TElCPParameters Params = null);
		#endregion

		/// <summary>
		/// Comparators
		/// </summary>
		/// <param name="Key"></param>
		/// <param name="PublicOnly"></param>
		/// <param name="Params"></param>
		/// <returns></returns>
		public virtual bool Equals(TElCustomCryptoKey Key, bool PublicOnly,
			TElCPParameters Params = null) {
			// Comparison is unsupported unless a descendant overrides it; the base always throws
			// instead of returning false.
			throw new EElCryptoProviderError(88067, "Unsupported operation");
		}

		public virtual bool Matches(TElCustomCryptoKey Key,
			TElCPParameters Params = null) {
			throw new EElCryptoProviderError(88067, "Unsupported operation");
		}

		#region Exporting public keys

		/// <summary>
		/// Treats a null array as length 0, so a missing key or IV is exported as an empty field.
		/// </summary>
		private static int LengthOf(byte[] Data) {
			return Data != null ? Data.Length : 0;
		}

		/// <summary>
		/// Writes the public part of a key in a fixed layout. The layout is 2 bytes of algorithm, 2
		/// bytes of key length, the key, 2 bytes of IV length, the IV, then a 32-byte SHA-256
		/// digest of everything before it. All 2-byte fields are big-endian. Example: a 16-byte key
		/// and an 8-byte IV need 2+2+16+2+8+32 = 62 bytes, and the digest covers the first 30. A
		/// null Key or IV counts as length 0.
		/// </summary>
		protected void InternalExportPublic(int Algorithm, byte[] Key, byte[] IV, ref byte[] Buffer, int StartIndex, ref int Size) {
			// A Size smaller than the layout needs is an error, except for 0. Size 0 is a size
			// query: it returns the required length in Size and writes nothing, so Buffer may be
			// null in that call.
			if (Size < 2 + 2 + LengthOf(Key) + 2 + LengthOf(IV) + 32) {
				if (Size == 0) {
					Size = 2 + 2 + LengthOf(Key) + 2 + LengthOf(IV) + 32;
					return;
				} else {
					throw new EElCryptoProviderError(88080, "Buffer too small");
				}
			}
			// On success Size is set to the exact number of bytes written, even if the caller
			// passed a larger buffer. StartIndex + Size must fit inside Buffer.
			Size = 2 + 2 + LengthOf(Key) + 2 + LengthOf(IV) + 32;
			int len = LengthOf(Key);
			int vlen = LengthOf(IV);
			// Only the low 16 bits of Algorithm are stored, so algorithm values above 65535 cannot
			// be told apart after export.
			Buffer[StartIndex + 0] = (byte)((Algorithm >>  8) & 255);
			Buffer[StartIndex + 1] = (byte)((Algorithm      ) & 255);
			// Only the low 16 bits of each length are stored. A key or IV of 65536 bytes or more
			// would be written in full but described with a wrapped length.
			Buffer[StartIndex + 2] = (byte)((len     >>  8) & 255);
			Buffer[StartIndex + 3] = (byte)((len          ) & 255);
			SBMove(Key, 0, Buffer, StartIndex + 4, len);
			Buffer[StartIndex + 4 + len] = (byte)((vlen >> 8) & 255);
			Buffer[StartIndex + 5 + len] = (byte)((vlen     ) & 255);
			SBMove(IV,  0, Buffer, StartIndex + 6 + len, vlen);
			// The digest is taken over the Size - 32 header and data bytes already placed in
			// Buffer. It must come after both SBMove calls, or it would cover stale bytes.
			byte[] tmp = DigestToByteArray256(HashSHA256(Buffer, StartIndex, (uint)(Size - 32)));
			SBMove(tmp, 0, Buffer, StartIndex + 6 + len + vlen, 32);
			tmp = null;
		}

		#endregion
		/// <summary>
		/// Same pattern as the container metaclass: a shared instance, overridden by descendants
		/// for creation by type.
		/// </summary>
		public class MetaClass {
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass() {}

			public static MetaClass Instance {
				get {
					return fInstance;
				}
			}

			public virtual Type ActualType {
				get {
					return typeof(TElCustomCryptoKey);
				}
			}

			/// <summary>
			/// Creates a new instance of actual type of the current object
			/// </summary>
			/// <param name="CryptoProvider"></param>
			public virtual object @new(TElCustomCryptoProvider CryptoProvider) {
				// should never be called - abstract class
				throw new Exception("abstract method");
			}
		}

		/// <summary>
		/// Descendants override this to return their own metaclass.
		/// </summary>
		public virtual MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}       
	}
}
