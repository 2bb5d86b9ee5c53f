/*
 * Wraps a key container from a crypto provider as a store of keys and data objects that can be
 * created or opened, changed, committed and closed. The provider is the one set on the component,
 * or else the default manager's provider. While a container is open, FContainer is set; that
 * blocks provider changes and lets the checked public calls run. Each stored key is mirrored by a
 * per-key context in FContexts, and each added data object by a context in FObjectContexts. The
 * integer indexes returned by the Add, Create and Find methods are positions in these lists, and
 * Close frees every context before releasing the container.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Net.Mail;
using Microsoft.Win32;
using System.Web.Services;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Web;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Web.UI.WebControls;

namespace SBUniversalKeyStorage
{
	/// <summary>
	/// Component over one key container at a time. Keys and objects are reached by list index, so
	/// removing an entry shifts the indexes of every later entry down by one.
	/// </summary>
	[ ComVisible(true) ]
	public class TElUniversalKeyStorage : SBUtils.TSBComponentBase
	{
	    /// <summary>
	    /// Provider chosen by the caller; when null, GetWorkingCryptoProvider falls back to the
	    /// default provider manager.
	    /// </summary>
	    protected internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;
		/// <summary>
		/// Currently open container, or null when closed; CheckStorageOpened and
		/// CheckStorageNotOpened gate calls on this field.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoKeyContainer FContainer;
		/// <summary>
		/// Contexts for keys currently present in the container, in the order RefreshContent and
		/// the Add/Create methods appended them.
		/// </summary>
		protected internal System.Collections.ArrayList FContexts;
		protected internal System.Collections.ArrayList FObjectContexts;
		/// <summary>
		/// Contexts whose keys disappeared from the container during a refresh; they are
		/// invalidated but kept until InternalClose frees them.
		/// </summary>
		protected internal System.Collections.ArrayList FOrphanage;
		/// <summary>
		/// Curve value forced into key generation when it lies in the range
		/// SetupOptionalGenerateParameters accepts; the constructor sets -1, which falls outside
		/// that range.
		/// </summary>
		protected internal int FDefaultECCurve;
		/// <summary>
		/// Key sizes matched against the Bits argument of key generation; ado and adp are parallel
		/// arrays of 26 entries each.
		/// </summary>
		private static readonly int[] ado = new int[]{
			112, 113, 128, 131, 160, 163, 176, 191, 192, 193, 208, 224, 233, 239, 256, 272, 283, 304, 359, 368, 384, 409, 431, 
			512, 521, 571};
		
		/// <summary>
		/// Value added as the curve property when the Bits argument equals the ado entry at the
		/// same index.
		/// </summary>
		private static readonly int[] adp = new int[]{
			25089, 25104, 25091, 25106, 25093, 25108, 25130, 25131, 25096, 25111, 25136, 25098, 25113, 25115, 25100, 25142, 25116, 
			25143, 25144, 25145, 25102, 25118, 25146, 25165, 25103, 25120};
		
		/// <summary>
		/// Class-level helper reached through a single shared instance; it creates storages and
		/// lists the storage IDs a provider offers.
		/// </summary>
		public class MetaClass
		{
			internal static readonly TElUniversalKeyStorage.MetaClass fInstance;
			public MetaClass()
			{
			}
			public static TElUniversalKeyStorage.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			public virtual Type ActualType
			{
				get
				{
					{
						return typeof(TElUniversalKeyStorage);
					}

				}
			}
			/// <summary>
			/// Builds the shared instance once, before Instance or fInstance is first read.
			/// </summary>
			static MetaClass()
			{
				fInstance = new TElUniversalKeyStorage.MetaClass();
			}
			/// <summary>
			/// Fills IDList with the container IDs the given provider reports and returns the
			/// provider's own result code.
			/// </summary>
			public virtual int ListStorages(SBCryptoProv.TElCustomCryptoProvider CryptoProvider, SBStringList.TElStringList IDList)
			{
				int Result = 0;
				Result = CryptoProvider.ListKeyContainers(IDList, (SBCryptoProv.TElCPParameters)null);
				return Result;
			}
			public virtual System.Object @new()
			{
				System.Object Result = null;
				Result = new TElUniversalKeyStorage();
				return Result;
			}
		}

		public virtual MetaClass GetMetaClass()
		{
			return TElUniversalKeyStorage.MetaClass.fInstance;
		}
		/// <summary>
		/// Provider changes are refused while a container is open, because the open container came
		/// from the old provider and InternalClose releases it through the working provider.
		/// </summary>
		protected internal void SetCryptoProvider(SBCryptoProv.TElCustomCryptoProvider Value)
		{
			if (FContainer != null)
			{
				throw new EElUniversalKeyStorageError("Cannot change the cryptoprovider for an opened storage");
			}
			FCryptoProvider = Value;
		}

		protected internal void CheckStorageOpened()
		{
			if (FContainer == null)
			{
				throw new EElUniversalKeyStorageError("Storage is not opened");
			}
		}

		protected internal void CheckStorageNotOpened()
		{
			if (FContainer != null)
			{
				throw new EElUniversalKeyStorageError("Storage is already open");
			}
		}

		/// <summary>
		/// Prefers the component's own provider and otherwise uses the default manager's provider;
		/// it throws if neither is available, so callers never receive null.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoProvider GetWorkingCryptoProvider()
		{
			SBCryptoProv.TElCustomCryptoProvider Result = null;
			if (FCryptoProvider != null)
			{
				Result = FCryptoProvider;
			}
			else
			{
				Result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;
			}
			if (Result == null)
			{
				throw new EElUniversalKeyStorageError("Cryptoprovider not found");
			}
			return Result;
		}

		/// <summary>
		/// Creates the container and then runs RefreshContent, so FContexts lists the container's
		/// existing keys. An empty ID is passed through as given.
		/// </summary>
		protected internal virtual void InternalCreate(bool Persistent, string ID)
		{
			SBCryptoProv.TElCustomCryptoProvider Prov = null;
			Prov = this.GetWorkingCryptoProvider();
			FContainer = Prov.CreateKeyContainer(Persistent, ID, SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault, null);
			this.RefreshContent();
		}

		/// <summary>
		/// Opens an existing container, then builds contexts for every key it lists.
		/// </summary>
		protected internal virtual void InternalOpen(string ID)
		{
			SBCryptoProv.TElCustomCryptoProvider Prov = null;
			Prov = this.GetWorkingCryptoProvider();
			FContainer = Prov.OpenKeyContainer(ID, SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault, false, null);
			this.RefreshContent();
		}

		/// <summary>
		/// Three nested finally blocks fix the teardown order: free the contexts, release the
		/// container, and clear FContainer. FContainer becomes null even if freeing or releasing
		/// throws, and even if no provider can be found.
		/// </summary>
		protected internal virtual void InternalClose()
		{
			try
			{
				SBCryptoProv.TElCustomCryptoProvider Prov = this.GetWorkingCryptoProvider();
				try
				{
					try
					{
						{
							// Frees each live key context; the lists are cleared only afterwards,
							// in the finally block.
							var last = FContexts.Count - 1;
							var i = 0;
							if (i <= last)
								do
								{
									(FContexts[i] as TElUniversalKeyStorageContext).Free();
									i++;
								} while (i <= last);
						}
						{
							// Orphaned contexts belong to this storage as well and are freed here,
							// not when they are orphaned.
							var last = FOrphanage.Count - 1;
							var i = 0;
							if (i <= last)
								do
								{
									(FOrphanage[i] as TElUniversalKeyStorageContext).Free();
									i++;
								} while (i <= last);
						}
					}
					finally
					{
						FContexts.Clear();
						FOrphanage.Clear();
					}
				}
				finally
				{
					// Released through the working provider, which is why SetCryptoProvider blocks
					// provider changes while the container is open.
					Prov.ReleaseKeyContainer(ref FContainer);
				}
			}
			finally
			{
				FContainer = null;
			}
		}

		/// <summary>
		/// Brings FContexts in line with the keys the container lists now. Example: contexts for A
		/// and B and a listing of B and C give the following result. A is invalidated and moved to
		/// FOrphanage. B is kept and removed from the pending list. C gets a new context, so
		/// FContexts ends as B, C.
		/// </summary>
		protected internal virtual void RefreshContent()
		{
			SBStringList.TElStringList NewKeyIDs = new SBStringList.TElStringList();
			try
			{
				FContainer.ListKeys(NewKeyIDs, "", (SBCryptoProv.TElCPParameters)null);
				var i = 0;
				while (true)
				{
					// The index advances only when a context is kept, because RemoveAt shifts the
					// next context into position i.
					if (i >= FContexts.Count)
					{
						break;
					}

					var Ctx = FContexts[i] as TElUniversalKeyStorageContext;
					var Index = 0;
					Index = NewKeyIDs.IndexOf(Ctx.KeyID);
					// Key no longer listed: its context is kept alive in the orphanage rather than
					// freed, since callers may still hold it.
					if (Index < 0)
					{
						Ctx.Invalidate();
						FOrphanage.Add(Ctx);
						FContexts.RemoveAt(i);
					}
					else
					{
						// Removing a matched ID leaves NewKeyIDs holding only keys that have no
						// context yet.
						NewKeyIDs.RemoveAt(Index);
						i++;
					}

				}
				{
					// Each remaining ID is a key new to this storage and is appended in listing
					// order.
					var last = NewKeyIDs.Count - 1;
					i = 0;
					if (i <= last)
						do
						{
							var Ctx = new TElUniversalKeyStorageContext(FContainer, NewKeyIDs[i]);
							FContexts.Add(Ctx);
							i++;
						} while (i <= last);
				}
			}
			finally
			{
				object __TempObject1 = NewKeyIDs;
				SBUtils.__Global.FreeAndNil(ref __TempObject1);
				NewKeyIDs = (SBStringList.TElStringList)__TempObject1;
			}
		}

		protected internal SBCustomCrypto.TElKeyMaterial GetKey(int Index)
		{
			SBCustomCrypto.TElKeyMaterial Result = null;
			Result = (FContexts[Index] as TElUniversalKeyStorageContext).KeyMaterial;
			return Result;
		}

		protected internal byte[] GetKeyKeyID(int Index)
		{
			byte[] Result = new byte[0];
			Result = (FContexts[Index] as TElUniversalKeyStorageContext).KeyKeyID;
			return Result;
		}

		protected internal int GetKeyCount()
		{
			int Result = 0;
			Result = FContexts.Count;
			return Result;
		}

		protected internal string GetKeyID(int Index)
		{
			string Result = "";
			Result = (FContexts[Index] as TElUniversalKeyStorageContext).KeyID;
			return Result;
		}

		protected internal virtual string GetID()
		{
			string Result = "";
			Result = FContainer.ID;
			return Result;
		}

		protected internal byte[] GetObject(int Index)
		{
			byte[] Result = new byte[0];
			Result = (FObjectContexts[Index] as TElUniversalObjectStorageContext).ObjectValue;
			return Result;
		}

		protected internal int GetObjectCount()
		{
			int Result = 0;
			Result = FObjectContexts.Count;
			return Result;
		}

		/// <summary>
		/// Adds a curve property to Pars only when Algorithm equals the single code tested here;
		/// for any other algorithm Pars is left untouched.
		/// </summary>
		protected internal void SetupOptionalGenerateParameters(int Algorithm, int Bits, SBCryptoProv.TElCPParameters Pars)
		{
			if (Algorithm == 29701)
			{
				// An in-range DefaultECCurve takes precedence over the size table. Otherwise, for
				// example with the default -1, Bits picks the curve: Bits 256 matches ado[14], so
				// adp[14] is added.
				if (FDefaultECCurve < 25088 || FDefaultECCurve > 25168)
				{
					var last = 25;
					var i = 0;
					if (i <= last)
						do
						{
							// The first match wins, and a Bits value absent from ado adds nothing,
							// leaving the choice to the container.
							if (Bits == ado[i])
							{
								Pars.Add(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, SBCryptoProvUtils.__Global.GetBufferFromInteger(adp[i]), 0);
								break;
							}

							i++;
						} while (i <= last);
				}
				else
				{
					Pars.Add(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, SBCryptoProvUtils.__Global.GetBufferFromInteger(FDefaultECCurve), 0);
				}

			}
		}
		/// <summary>
		/// Static shortcut to the shared MetaClass instance's ListStorages, so a provider's
		/// containers can be listed without creating a storage.
		/// </summary>
		public static int ListStorages(SBCryptoProv.TElCustomCryptoProvider CryptoProvider, SBStringList.TElStringList IDList)
		{
			return TElUniversalKeyStorage.MetaClass.fInstance.ListStorages(CryptoProvider, IDList);
		}

		public TElUniversalKeyStorage() : base()
		{
			FContainer = null;
			FContexts = new ArrayList();
			FObjectContexts = new ArrayList();
			FOrphanage = new ArrayList();
			FDefaultECCurve = -1;
		}

		/// <summary>
		/// Closes an open container first, so its contexts are freed and it is released before the
		/// lists themselves are freed; base.Destroy runs even if that fails.
		/// </summary>
		public override void Destroy()
		{
			try
			{
				if (FContainer != null)
				{
					Close();
				}

				object __TempObject5 = FContexts;
				SBUtils.__Global.FreeAndNil(ref __TempObject5);
				FContexts = (ArrayList)__TempObject5;
				object __TempObject6 = FObjectContexts;
				SBUtils.__Global.FreeAndNil(ref __TempObject6);
				FObjectContexts = (ArrayList)__TempObject6;
				object __TempObject7 = FOrphanage;
				SBUtils.__Global.FreeAndNil(ref __TempObject7);
				FOrphanage = (ArrayList)__TempObject7;
			}
			finally
			{
				base.Destroy();
			}
		}

		/// <summary>
		/// An empty ID is passed to the provider, which decides what identifier the new container
		/// gets.
		/// </summary>
		public void CreateNew(bool Persistent)
		{
			CheckStorageNotOpened();
			InternalCreate(Persistent, "");
		}

		public void CreateNew(bool Persistent, string StorageID)
		{
			CheckStorageNotOpened();
			InternalCreate(Persistent, StorageID);
		}

		public void Open()
		{
			CheckStorageNotOpened();
			InternalOpen("");
		}

		public void Open(string StorageID)
		{
			CheckStorageNotOpened();
			InternalOpen(StorageID);
		}

		public void Close()
		{
			CheckStorageOpened();
			InternalClose();
		}

		/// <summary>
		/// Asks the container to commit pending changes; what this does depends on the container's
		/// access mode (see IsTransactional).
		/// </summary>
		public void Commit()
		{
			CheckStorageOpened();
			FContainer.Commit(null);
		}

		/// <summary>
		/// Reloads the container's own state. It does not rebuild FContexts; only RefreshContent
		/// does that, and it runs on open and create.
		/// </summary>
		public void Refresh()
		{
			CheckStorageOpened();
			FContainer.Update(null);
		}

		/// <summary>
		/// True only when the container was opened in transactional access mode.
		/// </summary>
		public bool IsTransactional()
		{
			CheckStorageOpened();
			return FContainer.AccessMode == SBCryptoProv.TSBKeyContainerAccessMode.kcamTransactional;
		}

		public int AddKey(SBCustomCrypto.TElKeyMaterial Key)
		{
			return AddKey(Key, true);
		}

		public int AddKey(SBCustomCrypto.TElKeyMaterial Key, bool CopyPrivateKey)
		{
			return AddKey(Key, CopyPrivateKey, SBUtils.__Global.EmptyArray());
		}

		/// <summary>
		/// Stores existing key material and returns the FContexts index of the last context added,
		/// or -1 if the container returned no IDs. A non-empty KeyID is passed as the key's ID
		/// property.
		/// </summary>
		public int AddKey(SBCustomCrypto.TElKeyMaterial Key, bool CopyPrivateKey, byte[] KeyID)
		{
			CheckStorageOpened();
			int Result = -1;
			string NewKeyID = "";
			string NewKeyPublicPartID = "";
			SBCryptoProv.TElCPParameters Pars = new SBCryptoProv.TElCPParameters();
			try
			{
				if ((KeyID != null ? KeyID.Length : 0) > 0)
				{
					Pars.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, KeyID, 0);
				}

				// Symmetric keys take this branch, as do public keys without a secret part or
				// added with CopyPrivateKey false, so only the public part is stored.
				if ((Key is SBPublicKeyCrypto.TElPublicKeyMaterial && (CopyPrivateKey ? !(Key as SBPublicKeyCrypto.TElPublicKeyMaterial).SecretKey : true)) || Key is SBSymmetricCrypto.TElSymmetricKeyMaterial)
				{
					NewKeyID = FContainer.AddKey(Key.CryptoKey, Pars);
				}
				else if (Key is SBPublicKeyCrypto.TElPublicKeyMaterial && CopyPrivateKey)
				{
					// A public key with a secret part and CopyPrivateKey set is stored as a pair,
					// and the container may report separate IDs for the private and public
					// entries.
					FContainer.AddKeyPair(null, Key.CryptoKey, ref NewKeyID, ref NewKeyPublicPartID, Pars);
				}
				else
				{
					// Reached only when Key is neither public-key nor symmetric material.
					throw new EElUniversalKeyStorageError(151554, "Unsupported key type");
				}

				// An empty returned ID adds no context, so the result can stay -1 without an
				// exception.
				if ((NewKeyID != null ? NewKeyID.Length : 0) > 0)
				{
					var Ctx = new TElUniversalKeyStorageContext(FContainer, NewKeyID);
					Result = FContexts.Add(Ctx);
				}

				// A separate public-part ID gets its own context and becomes the returned index.
				// When it equals NewKeyID, it is skipped so the same key is not listed twice.
				if ((NewKeyPublicPartID != null ? NewKeyPublicPartID.Length : 0) > 0 && !SBStrUtils.__Global.StringEquals(NewKeyID, NewKeyPublicPartID))
				{
					var Ctx = new TElUniversalKeyStorageContext(FContainer, NewKeyPublicPartID);
					Result = FContexts.Add(Ctx);
				}

			}
			finally
			{
				object __TempObject8 = Pars;
				SBUtils.__Global.FreeAndNil(ref __TempObject8);
				Pars = (SBCryptoProv.TElCPParameters)__TempObject8;
			}

			return Result;
		}

		public int CreateKey(int Algorithm, int Bits)
		{
			return CreateKey(Algorithm, Bits, SBUtils.__Global.EmptyArray());
		}

		/// <summary>
		/// Generates a key inside the container, using the same ID property and context bookkeeping
		/// as AddKey.
		/// </summary>
		public int CreateKey(int Algorithm, int Bits, byte[] KeyID)
		{
			CheckStorageOpened();
			int Result = -1;
			string NewKeyID = "";
			string NewKeyPublicPartID = "";
			SBCryptoProv.TElCPParameters Pars = new SBCryptoProv.TElCPParameters();
			try
			{
				if ((KeyID != null ? KeyID.Length : 0) > 0)
				{
					Pars.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, KeyID, 0);
				}

				// Optional curve selection must be placed in Pars before generation reads it.
				SetupOptionalGenerateParameters(Algorithm, Bits, Pars);
				// The algorithm code alone decides between single-key and key-pair generation;
				// codes in neither class are rejected.
				if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
				{
					NewKeyID = FContainer.GenerateKey(Algorithm, Bits, Pars);
				}
				else if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
				{
					FContainer.GenerateKeyPair(Algorithm, Bits, ref NewKeyID, ref NewKeyPublicPartID, Pars);
				}
				else
				{
					throw new EElUniversalKeyStorageError(151554, "Unsupported key type");
				}

				if ((NewKeyID != null ? NewKeyID.Length : 0) > 0)
				{
					var Ctx = new TElUniversalKeyStorageContext(FContainer, NewKeyID);
					Result = FContexts.Add(Ctx);
				}

				if ((NewKeyPublicPartID != null ? NewKeyPublicPartID.Length : 0) > 0 && !SBStrUtils.__Global.StringEquals(NewKeyID, NewKeyPublicPartID))
				{
					var Ctx = new TElUniversalKeyStorageContext(FContainer, NewKeyPublicPartID);
					Result = FContexts.Add(Ctx);
				}

			}
			finally
			{
				object __TempObject9 = Pars;
				SBUtils.__Global.FreeAndNil(ref __TempObject9);
				Pars = (SBCryptoProv.TElCPParameters)__TempObject9;
			}

			return Result;
		}

		/// <summary>
		/// Deletes the key from the container through its loaded key material when the context
		/// holds one, and by ID otherwise. The context is then freed, and it is taken out of
		/// FContexts even if freeing throws.
		/// </summary>
		public void RemoveKey(int Index)
		{
			if ((FContexts[Index] as TElUniversalKeyStorageContext).FKeyMaterial != null)
			{
				FContainer.RemoveKey((FContexts[Index] as TElUniversalKeyStorageContext).FKeyMaterial.CryptoKey, (SBCryptoProv.TElCPParameters)null);
			}
			else
			{
				FContainer.RemoveKey((FContexts[Index] as TElUniversalKeyStorageContext).FKeyID, (SBCryptoProv.TElCPParameters)null);
			}

			try
			{
				(FContexts[Index] as TElUniversalKeyStorageContext).Free();
			}
			finally
			{
				FContexts.RemoveAt(Index);
			}
		}

		/// <summary>
		/// Always removes index 0, since each removal shifts the remaining contexts down; it stops
		/// when the list is empty.
		/// </summary>
		public void ClearKeys()
		{
			while (true)
			{
				if (FContexts.Count <= 0)
				{
					break;
				}
				RemoveKey(0);
			}
		}

		/// <summary>
		/// Asks the container for the keys carrying the given ID property, then returns the first
		/// context index at or after StartFrom whose key ID is in that listing, or -1 if none is.
		/// </summary>
		public int FindKey(byte[] KeyID, int StartFrom)
		{
			int Result = 0;
			Result = -1;
			SBStringList.TElStringList KeyList = new SBStringList.TElStringList();
			try
			{
				var Pars = new SBCryptoProv.TElCPParameters();
				try
				{
					// The ID is added even when empty, so filtering rests entirely on the
					// container's ListKeys handling of this property.
					Pars.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, KeyID, 0);
					FContainer.ListKeys(KeyList, "", Pars);
					var lastKey = KeyCount - 1;
					// A StartFrom beyond the last index skips the loop and returns -1.
					var i = StartFrom;
					if (i <= lastKey)
						do
						{
							var lastListed = KeyList.Count - 1;
							var j = 0;
							if (j <= lastListed)
								do
								{
									if (SBStrUtils.__Global.StringEquals((FContexts[i] as TElUniversalKeyStorageContext).FKeyID, KeyList[j]))
									{
										Result = i;
										break;
									}

									j++;
								} while (j <= lastListed);
							// The inner break leaves only the listing loop; this check ends the
							// scan over contexts once a match is set.
							if (Result >= 0)
							{
								break;
							}

							i++;
						} while (i <= lastKey);
				}
				finally
				{
					object __TempObject10 = Pars;
					SBUtils.__Global.FreeAndNil(ref __TempObject10);
					Pars = (SBCryptoProv.TElCPParameters)__TempObject10;
				}

			}
			finally
			{
				object __TempObject11 = KeyList;
				SBUtils.__Global.FreeAndNil(ref __TempObject11);
				KeyList = (SBStringList.TElStringList)__TempObject11;
			}

			return Result;
		}

		public int FindKey(byte[] KeyID)
		{
			return FindKey(KeyID, 0);
		}

		/// <summary>
		/// Linear scan from StartFrom that compares each key's attribute value byte by byte with
		/// AttrValue. A missing attribute yields the empty default, so an empty AttrValue can match
		/// keys that lack the attribute.
		/// </summary>
		public int FindKeyByAttribute(byte[] AttrID, byte[] AttrValue, int StartFrom = 0)
		{
			bool Tmp = false;
			int Result = 0;
			Result = -1;
			var lastKey = KeyCount - 1;
			var i = StartFrom;
			if (i <= lastKey)
				do
				{
					if (SBUtils.__Global.CompareContent((FContexts[i] as TElUniversalKeyStorageContext).GetAttribute(AttrID, ref Tmp, SBUtils.__Global.EmptyArray()), AttrValue))
					{
						Result = i;
						break;
					}

					i++;
				} while (i <= lastKey);
			return Result;
		}

		public int AddObject(byte[] ObjectValue)
		{
			return AddObject(ObjectValue, SBUtils.__Global.EmptyArray());
		}

		/// <summary>
		/// Stores ObjectValue as a data object, with a null value passed as length 0, and returns
		/// its FObjectContexts index. An empty returned object ID raises an error rather than
		/// returning -1.
		/// </summary>
		public int AddObject(byte[] ObjectValue, byte[] KeyID)
		{
			int Result = 0;
			Result = -1;
			SBCryptoProv.TElCPParameters Pars = new SBCryptoProv.TElCPParameters();
			try
			{
				if ((KeyID != null ? KeyID.Length : 0) > 0)
				{
					Pars.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, KeyID, 0);
				}

				var ObjectID = FContainer.AddObject(SBCryptoProv.__Global.SB_OBJTYPE_DATA, ObjectValue, 0, ObjectValue != null ? ObjectValue.Length : 0, Pars);
				if ((ObjectID != null ? ObjectID.Length : 0) > 0)
				{
					var Ctx = new TElUniversalObjectStorageContext(this, FContainer, ObjectID);
					Result = FObjectContexts.Add(Ctx);
				}
				else
				{
					throw new EElUniversalKeyStorageError(151556, "Failed to add object");
				}

			}
			finally
			{
				object __TempObject12 = Pars;
				SBUtils.__Global.FreeAndNil(ref __TempObject12);
				Pars = (SBCryptoProv.TElCPParameters)__TempObject12;
			}

			return Result;
		}

		/// <summary>
		/// Deletes the object from the container by its ID, frees its context, and removes it from
		/// the list even if freeing throws.
		/// </summary>
		public void RemoveObject(int Index)
		{
			FContainer.RemoveObject((FObjectContexts[Index] as TElUniversalObjectStorageContext).FObjectID, (SBCryptoProv.TElCPParameters)null);
			try
			{
				(FObjectContexts[Index] as TElUniversalObjectStorageContext).Free();
			}
			finally
			{
				FObjectContexts.RemoveAt(Index);
			}
		}

		public void ClearObjects()
		{
			while (true)
			{
				if (FObjectContexts.Count <= 0)
				{
					break;
				}
				RemoveObject(0);
			}
		}

		/// <summary>
		/// Same listing-and-match scan as FindKey, over data objects listed under the given ID
		/// property.
		/// </summary>
		public int FindObject(byte[] KeyID, int StartFrom)
		{
			int Result = 0;
			Result = -1;
			SBStringList.TElStringList ObjList = new SBStringList.TElStringList();
			try
			{
				var Pars = new SBCryptoProv.TElCPParameters();
				try
				{
					Pars.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, KeyID, 0);
					FContainer.ListObjects(ObjList, SBCryptoProv.__Global.SB_OBJTYPE_DATA, "", Pars);
					var lastObject = ObjectCount - 1;
					var i = StartFrom;
					if (i <= lastObject)
						do
						{
							var lastListed = ObjList.Count - 1;
							var j = 0;
							if (j <= lastListed)
								do
								{
									if (SBStrUtils.__Global.StringEquals((FObjectContexts[i] as TElUniversalObjectStorageContext).FObjectID, ObjList[j]))
									{
										Result = i;
										break;
									}

									j++;
								} while (j <= lastListed);
							if (Result >= 0)
							{
								break;
							}

							i++;
						} while (i <= lastObject);
				}
				finally
				{
					object __TempObject13 = Pars;
					SBUtils.__Global.FreeAndNil(ref __TempObject13);
					Pars = (SBCryptoProv.TElCPParameters)__TempObject13;
				}

			}
			finally
			{
				object __TempObject14 = ObjList;
				SBUtils.__Global.FreeAndNil(ref __TempObject14);
				ObjList = (SBStringList.TElStringList)__TempObject14;
			}

			return Result;
		}

		public int FindObject(byte[] KeyID)
		{
			return FindObject(KeyID, 0);
		}

		/// <summary>
		/// Object counterpart of FindKeyByAttribute, with the same empty-default matching.
		/// </summary>
		public int FindObjectByAttribute(byte[] AttrID, byte[] AttrValue, int StartFrom = 0)
		{
			bool Tmp = false;
			int Result = 0;
			Result = -1;
			var lastObject = ObjectCount - 1;
			var i = StartFrom;
			if (i <= lastObject)
				do
				{
					if (SBUtils.__Global.CompareContent((FObjectContexts[i] as TElUniversalObjectStorageContext).GetAttribute(AttrID, ref Tmp, SBUtils.__Global.EmptyArray()), AttrValue))
					{
						Result = i;
						break;
					}

					i++;
				} while (i <= lastObject);
			return Result;
		}

		/// <summary>
		/// Index is a position in FContexts. Protected is set by the context for the attribute
		/// read, and Default is passed on for the attribute-missing case.
		/// </summary>
		public byte[] GetKeyAttribute(int Index, byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			byte[] Result = new byte[0];
			Result = (FContexts[Index] as TElUniversalKeyStorageContext).GetAttribute(AttrID, ref Protected, Default);
			return Result;
		}

		public void SetKeyAttribute(int Index, byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			(FContexts[Index] as TElUniversalKeyStorageContext).SetAttribute(AttrID, AttrValue, Protected);
		}

		public byte[] GetObjectAttribute(int Index, byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			byte[] Result = new byte[0];
			Result = (FObjectContexts[Index] as TElUniversalObjectStorageContext).GetAttribute(AttrID, ref Protected, Default);
			return Result;
		}

		public void SetObjectAttribute(int Index, byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			(FObjectContexts[Index] as TElUniversalObjectStorageContext).SetAttribute(AttrID, AttrValue, Protected);
		}

	    /// <summary>
	    /// Read-only indexer exposed under the name Keys, returning the context's key material at
	    /// that list position.
	    /// </summary>
	    [IndexerName("Keys")]
		public SBCustomCrypto.TElKeyMaterial this[int Index]
		{
			get
			{
				return GetKey(Index);
			}
		}

		public int KeyCount
		{
			get
			{
				return GetKeyCount();
			}
		}

	    /// <summary>
	    /// Per-index accessor for the ID bytes each key context reports.
	    /// </summary>
	    public byte[] get_KeyIDs(int Index)
		{
			return GetKeyKeyID(Index);
		}

		public byte[] get_Objects(int Index)
		{
			return GetObject(Index);
		}

		public int ObjectCount
		{
			get
			{
				return GetObjectCount();
			}
		}

		public string ID
		{
			get
			{
				return GetID();
			}
		}

		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				return FCryptoProvider;
			}
			set
			{
				SetCryptoProvider(value);
			}
		}

		/// <summary>
		/// Read at each key generation. Setting it never checks the range; values outside the range
		/// SetupOptionalGenerateParameters accepts simply fall back to the Bits table.
		/// </summary>
		public int DefaultECCurve
		{
			get
			{
				return FDefaultECCurve;
			}
			set
			{
				FDefaultECCurve = value;
			}
		}
	}

    /// <summary>
    /// Error type raised by the storage. Every constructor forwards its arguments unchanged to the
    /// matching base constructor.
    /// </summary>
    [ComVisible(true)]
    public class EElUniversalKeyStorageError : SBUtils.ESecureBlackboxError
    {
        public EElUniversalKeyStorageError(string AMessage) : base(AMessage)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
