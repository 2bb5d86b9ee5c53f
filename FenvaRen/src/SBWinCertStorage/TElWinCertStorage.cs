/*
 * Exposes Windows system certificate stores as a certificate storage. It keeps each certificate as
 * a native CryptoAPI context in FCtxList and builds the managed certificate wrapper in FList only
 * when that index is first read. FList, FCtxList and FStoreIndexes are parallel lists indexed by
 * certificate position; ClearInfo and RemoveInt change all three together. Changing the store
 * lists, storage type or access type calls Open again through HandleStoresChange. Key-container
 * helpers open CryptoAPI providers chosen by the Provider and AccessType settings, and static
 * helpers run through the MetaClass singleton on a temporary instance.
 */
using System;
using System.Runtime.InteropServices;

namespace SBWinCertStorage
{
	[System.ComponentModel.ToolboxItem(true)]
	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElWinCertStorage : SBCustomCertStorage.TElCustomCertStorage
	{
		/// <summary>
		/// Passed to CryptGetProvParam to step through key container names, one name per call.
		/// </summary>
		private const uint PP_ENUMCONTAINERS = 2;
		/// <summary>
		/// Key specs tried by FindMatchingPrivateKey, signature key first and then key exchange
		/// key.
		/// </summary>
		private const uint AT_KEYEXCHANGE = 1;
		private const uint AT_SIGNATURE = 2;

		/// <summary>
		/// System store names to open; the constructor hooks its OnChange to reopen the storage,
		/// and AddInt adds to its first entry.
		/// </summary>
		private SBStringList.TElStringList FStores;
		/// <summary>
		/// Physical store names; when non-empty, FStoreIndexes values count
		/// store-and-physical-store pairs instead of plain store positions.
		/// </summary>
		private SBStringList.TElStringList FPhysicalStores;
		private TSBStorageType FStorageType;
		private TSBStorageAccessType FAccessType;
		private TSBStorageProviderType FProvider;
		private bool FReadOnly;
		private bool FAllowDuplicates;
		/// <summary>
		/// Native certificate contexts, one per certificate and in the same order as FList;
		/// ClearInfo and RemoveInt free them.
		/// </summary>
		private System.Collections.ArrayList FCtxList;
		/// <summary>
		/// Source index for each certificate, read by GetCertificatesInt to set StorageName.
		/// </summary>
		private System.Collections.ArrayList FStoreIndexes;
		/// <summary>
		/// Open store handles; ClearInfo closes each one and then sets an empty array.
		/// </summary>
		private IntPtr[] FSystemStoresCtx;
		private bool FTryCurrentUser;
		private SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;
		/// <summary>
		/// Returns the provider assigned through CryptoProvider, or the Win32 provider when none is
		/// set; each new certificate wrapper gets this provider.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		private SBCryptoProv.TElCustomCryptoProvider GetSuitableCryptoProvider()
		{
			SBCryptoProv.TElCustomCryptoProvider Result;
			if (FCryptoProvider != null)
			{
				Result = FCryptoProvider;
			}
			else
			{
				Result = SBCryptoProvWin32.__Global.Win32CryptoProvider();
			}
			return Result;
		}

		/// <summary>
		/// Static forwarders to the singleton, so any override of these virtual MetaClass methods
		/// is used.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static uint SetupAccessRights(TSBStorageAccessType Access)
		{
			return MetaClass.fInstance.SetupAccessRights(Access);
		}

		[System.Security.SecuritySafeCritical]
		internal static string GetProviderString(TSBStorageProviderType Prov)
		{
			return MetaClass.fInstance.GetProviderString(Prov);
		}

		[System.Security.SecuritySafeCritical]
		internal static uint GetProviderType(TSBStorageProviderType Prov, System.Int32 Alg)
		{
			return MetaClass.fInstance.GetProviderType(Prov, Alg);
		}

		/// <summary>
		/// Safe-critical wrapper, so transparent callers such as MetaClass can reach the critical
		/// implementation.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		private void SSCGetAvailableStores(SBStringList.TElStringList Stores, TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
		{
			TElWinCertStorage _this = this;
			_this.SCGetAvailableStores(Stores, AccessType);
		}

		[System.Security.SecurityCritical]
		private void SCGetAvailableStores(SBStringList.TElStringList Stores, TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
		{
			// The outer BeginUpdate pairs with EndUpdate at the end, and the inner one at 78 pairs
			// with the EndUpdate in the inner finally, so the counts balance even on an exception.
			Stores.BeginUpdate();
			try
			{
				// Cleared first so that the list holds only the results of this enumeration.
				Stores.Clear();
				uint acc = ((MetaClass)(GetMetaClass())).SetupAccessRights(AccessType);
				bool btest = true;
				// The handle carries the managed list through the native callback argument; the
				// finally block frees it even if the call throws.
				System.Runtime.InteropServices.GCHandle eh = System.Runtime.InteropServices.GCHandle.Alloc(Stores);
				Stores.BeginUpdate();
				try
				{
					// When enumeration returns 0 (failure), four fixed store names are added
					// instead, so a failed enumeration still yields a list.
					if (!btest || (SBWinCrypt.__Global.CertEnumSystemStore(acc, IntPtr.Zero, ((IntPtr)(eh)), new SBWinCrypt.PFN_CERT_ENUM_SYSTEM_STORE(__Global.CBF)) == 0))
					{
						Stores.Add("ROOT");
						Stores.Add("CA");
						Stores.Add("MY");
						Stores.Add("SPC");
					}
				}
				finally
				{
					eh.Free();
					Stores.EndUpdate();
				}
			}
			finally
			{
				Stores.EndUpdate();
			}
		}

		[System.Security.SecuritySafeCritical]
		private void SSCGetAvailablePhysicalStores(string SystemStore, SBStringList.TElStringList Stores, TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
		{
			TElWinCertStorage _this = this;
			_this.SCGetAvailablePhysicalStores(SystemStore, Stores, AccessType);
		}

		/// <summary>
		/// Unlike the system store version, there is no fallback here: on failure the list stays
		/// empty.
		/// </summary>
		[System.Security.SecurityCritical]
		private void SCGetAvailablePhysicalStores(string SystemStore, SBStringList.TElStringList Stores, TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
		{
			Stores.BeginUpdate();
			try
			{
				Stores.Clear();
				uint acc = ((MetaClass)(GetMetaClass())).SetupAccessRights(AccessType);
				System.Runtime.InteropServices.GCHandle eh = System.Runtime.InteropServices.GCHandle.Alloc(Stores);
				try
				{
					// The store name is marshalled as a Unicode string in COM task memory and
					// freed right after the enumeration call.
					IntPtr Str = System.Runtime.InteropServices.Marshal.StringToCoTaskMemUni(SystemStore);
					SBWinCrypt.__Global.CertEnumPhysicalStore(Str, acc, ((IntPtr)(eh)), new SBWinCrypt.PFN_CERT_ENUM_PHYSICAL_STORE(__Global.CBFPhysical));
					System.Runtime.InteropServices.Marshal.FreeCoTaskMem(Str);
				}
				finally
				{
					eh.Free();
				}
			}
			finally
			{
				Stores.EndUpdate();
			}
		}

		[System.Security.SecuritySafeCritical]
		private string SSCGetStoreFriendlyName(string StoreName)
		{
			TElWinCertStorage _this = this;
			return _this.SCGetStoreFriendlyName(StoreName);
		}

		/// <summary>
		/// A null pointer from CryptFindLocalizedName gives null through PtrToStringUni; an
		/// exception gives "" unless DefaultExceptionHandler asks for a rethrow.
		/// </summary>
		[System.Security.SecurityCritical]
		private string SCGetStoreFriendlyName(string StoreName)
		{
			try
			{
				IntPtr Str = SBWinCrypt.__Global.CryptFindLocalizedName(StoreName);
				return System.Runtime.InteropServices.Marshal.PtrToStringUni(Str);
			}
			catch (Exception _Ex)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(_Ex))
				{
				    throw;
				}
			}
			return "";
		}

		/// <summary>
		/// The field is not replaced, so the list instance carrying the constructor's OnChange
		/// handler stays in place.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		private void SetPhysicalStores(SBStringList.TElStringList Value)
		{
			FPhysicalStores.Assign(Value);
		}

		[System.Security.SecuritySafeCritical]
		private void SetStores(SBStringList.TElStringList Value)
		{
			FStores.Assign(Value);
		}

		/// <summary>
		/// Reopens only when there is something to open: a non-empty store list or the file type.
		/// For example, switching to stSystem with no stores just records the value.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		private void SetStorageType(TSBStorageType Value)
		{
			TElWinCertStorage _this = this;
			if (FStorageType != Value)
			{
				FStorageType = Value;
				if ((FStores.Count > 0) || (FStorageType == TSBStorageType.stFile))
				{
					_this.HandleStoresChange(null);
				}
			}
		}

		/// <summary>
		/// Reopens only when stores are listed; an unchanged value does nothing.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		private void SetAccessType(TSBStorageAccessType Value)
		{
			TElWinCertStorage _this = this;
			if (FAccessType != Value)
			{
				FAccessType = Value;
				if (FStores.Count > 0)
				{
					_this.HandleStoresChange(null);
				}
			}
		}

		/// <summary>
		/// Under the write lock, frees every cached wrapper and native context, closes every store
		/// handle and empties all three parallel lists, marking the chains for rebuilding.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected void ClearInfo()
		{
			FSharedResource.WaitToWrite();
			try
			{
				// Counted-loop pattern: with Count 3, ListBound is 2 and then 3, and the body runs
				// for I = 0, 1, 2. With Count 0, ListBound is -1 and the body is skipped.
				System.Int32 ListBound = FList.Count - 1;
				System.Int32 I = 0;
				if (I <= ListBound)
				{
					ListBound++;
					do
					{
						// FList slots stay null until GetCertificatesInt loads them. FCtxList is
						// indexed with the same I, so both lists must have the same length.
						if (FList[I] != null)
						{
							((SBX509.TElX509Certificate)(FList[I])).Free();
						}
						if (FCtxList[I] != null)
						{
							SBWinCrypt.__Global.CertFreeCertificateContext(((IntPtr)(FCtxList[I])));
						}
					}
					while (++I != ListBound);
				}
				// A null array counts as length 0, so no store is closed.
				System.Int32 StoreBound = ((FSystemStoresCtx == null) ? (0) : (FSystemStoresCtx.Length)) - 1;
				System.Int32 J = 0;
				if (J <= StoreBound)
				{
					StoreBound++;
					do
					{
						SBWinCrypt.__Global.CertCloseStore(FSystemStoresCtx[J], 0);
					}
					while (++J != StoreBound);
				}
				FSystemStoresCtx = new IntPtr[0];
				FList.Clear();
				FCtxList.Clear();
				FStoreIndexes.Clear();
				FRebuildChains = true;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Sender is ignored; list OnChange events and the type setters all reach Open through this
		/// method.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected void HandleStoresChange(System.Object Sender)
		{
			TElWinCertStorage _this = this;
			_this.Open();
		}

		/// <summary>
		/// Searches CryptoAPI key containers for a key pair whose public part equals the
		/// certificate's RSA key. On success it fills the ref outputs and returns true; otherwise
		/// it leaves them as they were and returns false.
		/// </summary>
		[System.Security.SecurityCritical]
		protected bool FindMatchingPrivateKey(SBX509.TElX509Certificate Certificate, string ProposedContainerName, ref string ContainerName, ref string ProvName, ref uint ProvType, ref uint KeySpec)
		{
			TElWinCertStorage _this = this;
			IntPtr hProv = default(IntPtr);
			string szName = null;
			IntPtr hKey = default(IntPtr);
			byte[] ModValue = null;
			byte[] ExpValue = null;
			bool Result = false;
			// Only algorithm value 0 continues, because only RSA modulus and exponent are read
			// below.
			if (Certificate.PublicKeyAlgorithm != 0)
			{
			    throw new SBUtils.ESecureBlackboxError("Unsupported algorithm");
			}
			System.Int32 ModLen = 0;
			System.Int32 ExpLen = 0;
			// The first call reports the lengths, the arrays are sized, and the second call fills
			// them; the final SetLength trims to the reported sizes.
			Certificate.GetRSAParams(ref ModValue, ref ModLen, ref ExpValue, ref ExpLen);
			SBUtils.__Global.SetLength(ref ModValue, ModLen);
			SBUtils.__Global.SetLength(ref ExpValue, ExpLen);
			Certificate.GetRSAParams(ref ModValue, ref ModLen, ref ExpValue, ref ExpLen);
			SBUtils.__Global.SetLength(ref ModValue, ModLen);
			SBUtils.__Global.SetLength(ref ExpValue, ExpLen);
			// Leading zero bytes are removed so values compare by magnitude, not by encoding
			// padding.
			ModValue = SBUtils.__Global.TrimLeadingZeros(ModValue);
			ExpValue = SBUtils.__Global.TrimLeadingZeros(ExpValue);
			string ContProvider = ((MetaClass)(GetMetaClass())).GetProviderString(FProvider);
			uint ContProviderType = ((MetaClass)(GetMetaClass())).GetProviderType(FProvider, Certificate.PublicKeyAlgorithm);
			// An empty name becomes null, so CryptAcquireContext uses the default provider for
			// ContProviderType.
			if ((ContProvider == null) || (ContProvider.Length == 0))
			{
				ContProvider = null;
			}
			uint AccessMode;
			// Machine-level access types open the machine key set; the others use the user's key
			// set.
			switch( _this.AccessType )
			{
				case TSBStorageAccessType.atLocalMachine: case TSBStorageAccessType.atLocalMachineEnterprise: case TSBStorageAccessType.atLocalMachineGroupPolicy: case TSBStorageAccessType.atServices: case TSBStorageAccessType.atUsers: 
					AccessMode = 0x20; /* CRYPT_MACHINE_KEYSET */ 
					break;
				default:
					AccessMode = 0;
					break;
			}
			AccessMode |= 0xF0000000; /* 4026531840 = CRYPT_VERIFYCONTEXT */ 
			// This first context has no container and is used only to enumerate container names.
			if (SBWinCrypt.__Global.CryptAcquireContext(ref hProv, "", ContProvider, ContProviderType, AccessMode) == 0)
			{
				int ERR = Marshal.GetLastWin32Error();
				throw new SBCustomCertStorage.EElCertStorageError("Win32 error " + ERR.ToString());
			}
			SBStringList.TElStringList Containers = new SBStringList.TElStringList();
			try
			{
				// With no proposed name, every container is enumerated; otherwise only the
				// proposed one is tried.
				if ((ProposedContainerName == null) || (ProposedContainerName.Length == 0))
				{
					try
					{
						uint Count = 0;
						// Each step queries the size with a null buffer and then fetches the name.
						// Flag 1 starts the enumeration and flag 2 continues it.
						SBWinCrypt.__Global.CryptGetProvParam(hProv, PP_ENUMCONTAINERS, IntPtr.Zero, ref Count, 1);
						System.IntPtr pwd = Marshal.AllocCoTaskMem((int)(Count));
						System.UInt32 rc;
						try
						{
							rc = SBWinCrypt.__Global.CryptGetProvParam(hProv, PP_ENUMCONTAINERS, pwd, ref Count, 1);
							if (rc != 0)
							{
								szName = Marshal.PtrToStringAnsi(pwd);
							}
						}
						finally
						{
							Marshal.FreeCoTaskMem(pwd);
						}
						// rc is 0 once there are no more names or a call fails, which ends the
						// loop.
						while (rc != 0)
						{
							Containers.Add(szName);
							Count = 0;
							SBWinCrypt.__Global.CryptGetProvParam(hProv, PP_ENUMCONTAINERS, IntPtr.Zero, ref Count, 2);
							pwd = Marshal.AllocCoTaskMem((int)(Count));
							try
							{
								rc = SBWinCrypt.__Global.CryptGetProvParam(hProv, PP_ENUMCONTAINERS, pwd, ref Count, 2);
								if (rc != 0)
								{
									szName = Marshal.PtrToStringAnsi(pwd);
								}
							}
							finally
							{
								Marshal.FreeCoTaskMem(pwd);
							}
						}
					}
					finally
					{
						// The enumeration context is released here, before each container is
						// opened with its own context below.
						SBWinCrypt.__Global.CryptReleaseContext(hProv, 0);
					}
				}
				else
				{
					Containers.Add(ProposedContainerName);
				}
				System.Int32 ContainerBound = Containers.Count - 1;
				System.Int32 I = 0;
				if (I <= ContainerBound)
				{
					ContainerBound++;
					do
					{
						szName = Containers[I];
						// An empty container name becomes null, which opens the provider's default
						// container.
						if ((szName == null) || (szName.Length == 0))
						{
							szName = null;
						}
						// Clears the top four bits set at 293 but keeps the machine flag, so the
						// container is opened with its keys. For example, 0xF0000020 becomes
						// 0x00000020.
						AccessMode &= 0xFFFFFFF;
						if (SBWinCrypt.__Global.CryptAcquireContext(ref hProv, szName, ContProvider, ContProviderType, AccessMode) != 0)
						{
							try
							{
								// The signature key is checked before the exchange key. On a
								// match, break leaves the container loop after the finally blocks
								// destroy the key and release the context.
								if (SBWinCrypt.__Global.CryptGetUserKey(hProv, AT_SIGNATURE, ref hKey) != 0)
								{
									try
									{
										Result = _this.KeyMatches(hKey, AT_SIGNATURE, ModValue, ExpValue);
										if (Result)
										{
											ContainerName = szName;
											ProvName = ContProvider;
											ProvType = ContProviderType;
											KeySpec = AT_SIGNATURE;
											break;
										}
									}
									finally
									{
										SBWinCrypt.__Global.CryptDestroyKey(hKey);
									}
								}
								if (SBWinCrypt.__Global.CryptGetUserKey(hProv, AT_KEYEXCHANGE, ref hKey) != 0)
								{
									try
									{
										Result = _this.KeyMatches(hKey, AT_KEYEXCHANGE, ModValue, ExpValue);
										if (Result)
										{
											ContainerName = szName;
											ProvName = ContProvider;
											ProvType = ContProviderType;
											KeySpec = AT_KEYEXCHANGE;
											break;
										}
									}
									finally
									{
										SBWinCrypt.__Global.CryptDestroyKey(hKey);
									}
								}
							}
							finally
							{
								SBWinCrypt.__Global.CryptReleaseContext(hProv, 0);
							}
						}
					}
					while (++I != ContainerBound);
				}
			}
			finally
			{
				object tmp__Cont = Containers;
				SBUtils.__Global.FreeAndNil(ref tmp__Cont);
				Containers = (SBStringList.TElStringList)(tmp__Cont);
			}
			// False if no container held a matching key.
			return Result;
		}

		/// <summary>
		/// Returns the cached wrapper for Index, or builds one from the native context, names its
		/// source store, caches it in FList and returns it.
		/// </summary>
		[System.Security.SecurityCritical]
		protected SBX509.TElX509Certificate GetCertificatesInt(int Index)
		{
			TElWinCertStorage _this = this;
			byte[] PassTest = null;
			SBUtils.__Global.CheckLicenseKey();
			FSharedResource.WaitToRead();
			SBX509.TElX509Certificate Result;
			// The early returns sit outside try/finally, so each one must release the read lock
			// itself.
			if (Index >= FList.Count)
			{
				Result = null;
				FSharedResource.Done();
				return Result;
			}
			if (Index < FList.Count)
			{
				Result = (FList[Index] as SBX509.TElX509Certificate);
				if (Result != null)
				{
					FSharedResource.Done();
					return Result;
				}
			}
			try
			{
				Result = new SBX509.TElX509Certificate((SBUtils.TSBComponentBase)null);
				Result.CryptoProvider = _this.GetSuitableCryptoProvider();
				Result.CertStorage = this;
				// FStoreIndexes gives the source position used for StorageName.
				System.Int32 I = System.Convert.ToInt32(FStoreIndexes[Index]);
				System.Int32 J = 0;
				Result.StorageName = "";
				// Without physical stores, the index is a direct position in FStores.
				if (((FPhysicalStores.Count == 0) && (I < FStores.Count)) && (I >= 0))
				{
					Result.StorageName = (string)(FStores[I]);
				}
				else
				{
					// Otherwise pairs are counted store by store. For stores MY and CA with
					// physical stores A and B, I = 3 walks J through MY\A, MY\B, CA\A and CA\B,
					// giving "CA\B".
					System.Int32 StoreBound = FStores.Count - 1;
					System.Int32 StoreIndex = 0;
					if (StoreIndex <= StoreBound)
					{
						StoreBound++;
						do
						{
							System.Int32 PhysicalBound = FPhysicalStores.Count - 1;
							System.Int32 PhysicalIndex = 0;
							if (PhysicalIndex <= PhysicalBound)
							{
								PhysicalBound++;
								do
								{
									if (J == I)
									{
										Result.StorageName = string.Concat((string)(FStores[StoreIndex]), "\\", (string)(FPhysicalStores[PhysicalIndex]));
										break;
									}
									J++;
								}
								while (++PhysicalIndex != PhysicalBound);
							}
							if (J == I)
							{
								break;
							}
						}
						while (++StoreIndex != StoreBound);
					}
				}
				// The encoded certificate bytes are copied out of the native CERT_CONTEXT into a
				// managed buffer before parsing.
				IntPtr Ctx = (IntPtr)(FCtxList[Index]);
				SBWinCrypt.CERT_CONTEXT CtxStruct = new SBWinCrypt.CERT_CONTEXT();
				Marshal.PtrToStructure(Ctx, CtxStruct);
				SBUtils.__Global.SetLength(ref PassTest, System.Convert.ToInt32(CtxStruct.cbCertEncoded));
				System.Runtime.InteropServices.Marshal.Copy(CtxStruct.pbCertEncoded, PassTest, 0, System.Convert.ToInt32(CtxStruct.cbCertEncoded));
				// A load failure is passed to DefaultExceptionHandler; if it does not rethrow, the
				// wrapper is still cached.
				try
				{
					Result.LoadFromBuffer(PassTest);
				}
				catch (Exception _Ex)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(_Ex))
					{
					    throw;
					}
				}
				// The wrapper gets its own context reference, apart from the FCtxList entry that
				// ClearInfo and RemoveInt free.
				Result.CertHandle = SBWinCrypt.__Global.CertDuplicateCertificateContext(Ctx);
				FList[Index] = Result;
				Result.BelongsTo = 1;
			}
			finally
			{
				FSharedResource.Done();
			}
			return Result;
		}

		/// <summary>
		/// Adds to the first listed store, or to "ROOT" when no stores are listed, with Exportable
		/// and Protected set to true.
		/// </summary>
		[System.Security.SecurityCritical]
		protected void AddInt(SBX509.TElX509Certificate Certificate, bool CopyPrivateKey = true)
		{
			TElWinCertStorage _this = this;
			if (FStores.Count == 0)
			{
				_this.Add(Certificate, "ROOT", CopyPrivateKey, true, true);
			}
			else
			{
				_this.Add(Certificate, (string)(FStores[0]), CopyPrivateKey, true, true);
			}
		}

		/// <summary>
		/// Deletes the certificate from its Windows store, then drops its entry from all three
		/// parallel lists; an out-of-range index or a failed delete throws.
		/// </summary>
		[System.Security.SecurityCritical]
		protected void RemoveInt(int Index)
		{
			SBUtils.__Global.CheckLicenseKey();
			if ((Index >= FList.Count) || (Index < 0))
			{
				throw new SBCustomCertStorage.EElCertStorageError("Index out of bounds");
			}
			IntPtr Ctx = (IntPtr)(FCtxList[Index]);
			// CertDeleteCertificateFromStore frees the context passed to it, so a duplicate is
			// passed and the list's own reference stays valid until freed below.
			IntPtr CtxDup = SBWinCrypt.__Global.CertDuplicateCertificateContext(Ctx);
			if (SBWinCrypt.__Global.CertDeleteCertificateFromStore(CtxDup) == 0)
			{
				throw new SBCustomCertStorage.EElCertStorageError("Unable to delete certificate");
			}
			else
			{
				SBWinCrypt.__Global.CertFreeCertificateContext((IntPtr)(FCtxList[Index]));
				FCtxList.RemoveAt(Index);
				FList.RemoveAt(Index);
				FStoreIndexes.RemoveAt(Index);
				FRebuildChains = true;
			}
		}

		/// <summary>
		/// Builds a standalone wrapper from a native context without caching it; a zero context
		/// gives null.
		/// </summary>
		[System.Security.SecurityCritical]
		protected SBX509.TElX509Certificate CertContextToSBB(IntPtr Ctx)
		{
			TElWinCertStorage _this = this;
			byte[] PassTest = null;
			SBX509.TElX509Certificate Result = null;
			if (Ctx == IntPtr.Zero)
			{
				return Result;
			}
			Result = new SBX509.TElX509Certificate((SBUtils.TSBComponentBase)null);
			try
			{
				Result.CryptoProvider = _this.GetSuitableCryptoProvider();
				Result.CertStorage = this;
				Result.StorageName = "";
				SBWinCrypt.CERT_CONTEXT CtxStruct = new SBWinCrypt.CERT_CONTEXT();
				Marshal.PtrToStructure(Ctx, CtxStruct);
				SBUtils.__Global.SetLength(ref PassTest, System.Convert.ToInt32(CtxStruct.cbCertEncoded));
				System.Runtime.InteropServices.Marshal.Copy(CtxStruct.pbCertEncoded, PassTest, 0, System.Convert.ToInt32(CtxStruct.cbCertEncoded));
				try
				{
					Result.LoadFromBuffer(PassTest);
				}
				catch (Exception _Ex)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(_Ex))
					{
					    throw;
					}
				}
				Result.CertHandle = SBWinCrypt.__Global.CertDuplicateCertificateContext(Ctx);
				Result.BelongsTo = 1;
			}
			catch (Exception _Ex)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(_Ex))
				{
				    throw;
				}
				// After a swallowed failure, the partly built wrapper is freed and null is
				// returned.
				object tmp__Cert = Result;
				SBUtils.__Global.FreeAndNil(ref tmp__Cert);
				Result = (SBX509.TElX509Certificate)(tmp__Cert);
			}
			return Result;
		}

		/// <summary>
		/// FCtxList is counted because FList slots may still be empty placeholders; the two lists
		/// have the same length.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected override int GetCount()
		{
			return FCtxList.Count;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Security.SecuritySafeCritical]
		public override SBX509.TElX509Certificate GetCertificates(int Index)
		{
			TElWinCertStorage _this = this;
			return _this.GetCertificatesInt(Index);
		}

		/// <summary>
		/// Both store lists reopen the storage on change. Defaults are system storage, current-user
		/// access and the default provider.
		/// </summary>
		public TElWinCertStorage(System.ComponentModel.Component Owner) : base(Owner)
		{
			FStores = new SBStringList.TElStringList();
			FPhysicalStores = new SBStringList.TElStringList();
			FStores.OnChange += new SBUtils.TNotifyEvent(HandleStoresChange);
			FPhysicalStores.OnChange += new SBUtils.TNotifyEvent(HandleStoresChange);
			FList = new SBUtils.TSBDisposableObjectList();
			FCtxList = new System.Collections.ArrayList();
			FStoreIndexes = new System.Collections.ArrayList();
			FStorageType = TSBStorageType.stSystem;
			FAccessType = TSBStorageAccessType.atCurrentUser;
			FProvider = TSBStorageProviderType.ptDefault;
			FReadOnly = false;
			FTryCurrentUser = true;
			FAllowDuplicates = true;
		}

		public TElWinCertStorage() : this((System.ComponentModel.Component)null)
		{
		}

		/// <summary>
		/// ClearInfo runs first because it walks FList, FCtxList and the store handles before they
		/// are freed.
		/// </summary>
		public override void Destroy()
		{
			TElWinCertStorage _this = this;
			_this.ClearInfo();
			object tmp__List = FList;
			SBUtils.__Global.FreeAndNil(ref tmp__List);
			FList = (SBUtils.TSBDisposableObjectList)(tmp__List);
			tmp__List = FCtxList;
			SBUtils.__Global.FreeAndNil(ref tmp__List);
			FCtxList = (System.Collections.ArrayList)(tmp__List);
			tmp__List = FStores;
			SBUtils.__Global.FreeAndNil(ref tmp__List);
			FStores = (SBStringList.TElStringList)(tmp__List);
			tmp__List = FPhysicalStores;
			SBUtils.__Global.FreeAndNil(ref tmp__List);
			FPhysicalStores = (SBStringList.TElStringList)(tmp__List);
			tmp__List = FStoreIndexes;
			SBUtils.__Global.FreeAndNil(ref tmp__List);
			FStoreIndexes = (System.Collections.ArrayList)(tmp__List);
			FCryptoProvider = null;
			base.Destroy();
		}

		/// <summary>
		/// Static entry point; the singleton creates a temporary instance for the call.
		/// </summary>
		[System.ComponentModel.Description("Returns the list of available system stores")]
		[System.Security.SecurityCritical]
		public static void GetAvailableStores(SBStringList.TElStringList Stores, TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
		{
			MetaClass.fInstance.GetAvailableStores(Stores, AccessType);
		}

		[System.Security.SecurityCritical]
		[System.ComponentModel.Description("Returns the list of available physical stores")]
		public static void GetAvailablePhysicalStores(string SystemStore, SBStringList.TElStringList Stores, TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
		{
			MetaClass.fInstance.GetAvailablePhysicalStores(SystemStore, Stores, AccessType);
		}

		[System.Security.SecurityCritical]
		[System.ComponentModel.Description("Returns the friendly name for a system store")]
		public static string GetStoreFriendlyName(string StoreName)
		{
			return MetaClass.fInstance.GetStoreFriendlyName(StoreName);
		}

		/// <summary>
		/// Override routed to AddInt, so the target store is chosen from SystemStores.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public override void Add(SBX509.TElX509Certificate Certificate, bool CopyPrivateKey = true)
		{
			TElWinCertStorage _this = this;
			_this.AddInt(Certificate, CopyPrivateKey);
		}

		/// <summary>
		/// Unlike the override, CopyPrivateKey defaults to false here.
		/// </summary>
		[System.Security.SecurityCritical]
		[System.ComponentModel.Description("Adds certificate to store")]
		[System.ComponentModel.Category("Behavior")]
		public void Add(SBX509.TElX509Certificate Certificate, string StoreName, bool CopyPrivateKey = false, bool Exportable = true, bool Protected = true)
		{
			TElWinCertStorage _this = this;
			_this.InternalAdd(Certificate, StoreName, CopyPrivateKey, Exportable, Protected, false, "");
		}

		/// <summary>
		/// Binds to a named existing key container instead of copying a key; Exportable and
		/// Protected are passed as false.
		/// </summary>
		[System.Security.SecurityCritical]
		public void Add(SBX509.TElX509Certificate Certificate, bool BindToExistingPrivateKey, string StoreName, string PrivateKeyContainerName)
		{
			TElWinCertStorage _this = this;
			_this.InternalAdd(Certificate, StoreName, false, false, false, BindToExistingPrivateKey, PrivateKeyContainerName);
		}

		[System.Security.SecuritySafeCritical]
		public override void Remove(int Index)
		{
			TElWinCertStorage _this = this;
			_this.RemoveInt(Index);
		}

		[System.Security.SecuritySafeCritical]
		public void Refresh()
		{
			TElWinCertStorage _this = this;
			_this.Open();
		}

		/// <summary>
		/// Forces every wrapper to be built and cached now, instead of on first access.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public void PreloadCertificates()
		{
			TElWinCertStorage _this = this;
			System.Int32 LastIndex = _this.Count - 1;
			System.Int32 I = 0;
			if (I <= LastIndex)
			{
				LastIndex++;
				do
				{
					GetCertificates(I);
				}
				while (++I != LastIndex);
			}
		}

		/// <summary>
		/// Uses the configured Provider.
		/// </summary>
		[System.Security.SecurityCritical]
		public void ListKeyContainers(SBStringList.TElStringList List)
		{
			TElWinCertStorage _this = this;
			_this.ListKeyContainers(List, FProvider);
		}

		/// <summary>
		/// Copies the container names into a string array; the temporary list is freed in the
		/// finally block even if listing throws.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public string[] ListKeyContainers()
		{
			TElWinCertStorage _this = this;
			SBStringList.TElStringList L = new SBStringList.TElStringList();
			string[] Result = default(string[]);
			try
			{
				_this.ListKeyContainers(L);
				SBUtils.__Global.SetLength(ref Result, L.Count);
				System.Int32 LastIndex = L.Count - 1;
				System.Int32 I = 0;
				if (I <= LastIndex)
				{
					LastIndex++;
					do
					{
						Result[I] = L[I];
					}
					while (++I != LastIndex);
				}
			}
			finally
			{
				object tmp__L = L;
				SBUtils.__Global.FreeAndNil(ref tmp__L);
				L = (SBStringList.TElStringList)(tmp__L);
			}
			return Result;
		}

		/// <summary>
		/// Appends the names found in a verify context to List without clearing it first. The
		/// context is released in the finally block, and a failed acquire throws with the Win32
		/// error code.
		/// </summary>
		[System.Security.SecurityCritical]
		public void ListKeyContainers(SBStringList.TElStringList List, TSBStorageProviderType ProvType)
		{
			TElWinCertStorage _this = this;
			IntPtr hProv = default(IntPtr);
			string szName = null;
			string ContProvider = ((MetaClass)(GetMetaClass())).GetProviderString(FProvider);
			uint ContProviderType;
			// The default provider type is fixed here instead of taken from GetProviderType.
			if (FProvider == TSBStorageProviderType.ptDefault)
			{
				/* PROV_RSA_FULL */ 
				ContProviderType = 1;
			}
			else
			{
				ContProviderType = ((MetaClass)(GetMetaClass())).GetProviderType(FProvider, 0);
			}
			if ((ContProvider == null) || (ContProvider.Length == 0))
			{
				ContProvider = null;
			}
			uint AccessMode;
			switch( _this.AccessType )
			{
				case TSBStorageAccessType.atLocalMachine: case TSBStorageAccessType.atLocalMachineEnterprise: case TSBStorageAccessType.atLocalMachineGroupPolicy: case TSBStorageAccessType.atServices: case TSBStorageAccessType.atUsers: 
					AccessMode = 0x20; /* CRYPT_MACHINE_KEYSET */ 
					break;
				default:
					AccessMode = 0;
					break;
			}
			AccessMode |= 0xF0000000; /* 4026531840 = CRYPT_VERIFYCONTEXT */ 
			if (SBWinCrypt.__Global.CryptAcquireContext(ref hProv, "", ContProvider, ContProviderType, AccessMode) == 0)
			{
				int ERR = Marshal.GetLastWin32Error();
				throw new SBCustomCertStorage.EElCertStorageError("Win32 error " + ERR.ToString());
			}
			try
			{
				uint Count = 0;
				SBWinCrypt.__Global.CryptGetProvParam(hProv, PP_ENUMCONTAINERS, IntPtr.Zero, ref Count, 1);
				System.IntPtr pwd = Marshal.AllocCoTaskMem((int)(Count));
				System.UInt32 rc;
				try
				{
					rc = SBWinCrypt.__Global.CryptGetProvParam(hProv, PP_ENUMCONTAINERS, pwd, ref Count, 1);
					if (rc != 0)
					{
						szName = Marshal.PtrToStringAnsi(pwd);
					}
				}
				finally
				{
					Marshal.FreeCoTaskMem(pwd);
				}
				while (rc != 0)
				{
					List.Add(szName);
					Count = 0;
					SBWinCrypt.__Global.CryptGetProvParam(hProv, PP_ENUMCONTAINERS, IntPtr.Zero, ref Count, 2);
					pwd = Marshal.AllocCoTaskMem((int)(Count));
					try
					{
						rc = SBWinCrypt.__Global.CryptGetProvParam(hProv, PP_ENUMCONTAINERS, pwd, ref Count, 2);
						if (rc != 0)
						{
							szName = Marshal.PtrToStringAnsi(pwd);
						}
					}
					finally
					{
						Marshal.FreeCoTaskMem(pwd);
					}
				}
			}
			finally
			{
				SBWinCrypt.__Global.CryptReleaseContext(hProv, 0);
			}
		}

		/// <summary>
		/// An empty or null name does nothing. Otherwise the container is deleted through
		/// CryptAcquireContext with the delete flag, and failure throws with the Win32 error code.
		/// </summary>
		[System.Security.SecurityCritical]
		public void DeleteKeyContainer(string ContainerName)
		{
			TElWinCertStorage _this = this;
			IntPtr hProv = default(IntPtr);
			if ((ContainerName != null) && (ContainerName.Length != 0))
			{
				uint AccessMode;
				switch( _this.AccessType )
				{
					case TSBStorageAccessType.atLocalMachine: case TSBStorageAccessType.atLocalMachineEnterprise: case TSBStorageAccessType.atLocalMachineGroupPolicy: case TSBStorageAccessType.atServices: case TSBStorageAccessType.atUsers: 
						AccessMode = 0x20; /* CRYPT_MACHINE_KEYSET */ 
						break;
					default:
						AccessMode = 0;
						break;
				}
				string ContProvider = ((MetaClass)(GetMetaClass())).GetProviderString(FProvider);
				uint ContProviderType = ((MetaClass)(GetMetaClass())).GetProviderType(FProvider, 0);
				if ((ContProvider == null) || (ContProvider.Length == 0))
				{
					ContProvider = null;
				}
				if (SBWinCrypt.__Global.CryptAcquireContext(ref hProv, ContainerName, ContProvider, ContProviderType, 0x00000010 /* CRYPT_DELETEKEYSET */ | AccessMode) == 0)
				{
					int ERR = Marshal.GetLastWin32Error();
					throw new SBCustomCertStorage.EElCertStorageError("Win32 error " + ERR.ToString());
				}
			}
		}

		public static bool ImportWizard(IntPtr Owner)
		{
			return MetaClass.fInstance.ImportWizard(Owner);
		}

		[System.ComponentModel.Description("Returns the total number of certificates contained in store")]
		public int Count
		{
			get { return GetCount(); }
		}

		/// <summary>
		/// Reads go through GetCertificates, so each certificate is built and cached on first
		/// access.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Certificates")]
		[System.ComponentModel.Description("Gives access to a list of certificate objects")]
		public SBX509.TElX509Certificate this[int Index]
		{
			get { return GetCertificates(Index); }
		}

		public bool TryCurrentUser
		{
			get { return FTryCurrentUser; }
			set { FTryCurrentUser = value; }
		}

		[System.ComponentModel.Description("Specifies a list of system stores")]
		public SBStringList.TElStringList SystemStores
		{
			get { return FStores; }
			set
			{
				TElWinCertStorage _this = this;
				_this.SetStores(value);
			}
		}

		[System.ComponentModel.Description("Specifies a list of physical stores")]
		public SBStringList.TElStringList PhysicalStores
		{
			get { return FPhysicalStores; }
			set
			{
				TElWinCertStorage _this = this;
				_this.SetPhysicalStores(value);
			}
		}

		[System.ComponentModel.Description("Specifies the certificate storage type")]
		public TSBStorageType StorageType
		{
			get { return FStorageType; }
			set
			{
				TElWinCertStorage _this = this;
				_this.SetStorageType(value);
			}
		}

		[System.ComponentModel.Description("Specifies the owner of certificate store")]
		public TSBStorageAccessType AccessType
		{
			get { return FAccessType; }
			set
			{
				TElWinCertStorage _this = this;
				_this.SetAccessType(value);
			}
		}

		public TSBStorageProviderType Provider
		{
			get { return FProvider; }
			set { FProvider = value; }
		}

		public bool ReadOnly
		{
			get { return FReadOnly; }
			set { FReadOnly = value; }
		}

		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		{
			get { return FCryptoProvider; }
			set { FCryptoProvider = value; }
		}

		public bool AllowDuplicates
		{
			get { return FAllowDuplicates; }
			set { FAllowDuplicates = value; }
		}

		public override SBCustomCertStorage.TElCustomCertStorage.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		private static readonly string[] RegistryRootNames = new string[] {
			"HKEY_CLASSES_ROOT",
			"HKEY_CURRENT_CONFIG",
			"HKEY_CURRENT_USER",
			"HKEY_LOCAL_MACHINE",
			"HKEY_USERS"
		};
		private static readonly uint[] RegistryRootKeys = new uint[] {
			0x80000000u,
			0x80000005u,
			0x80000001u,
			0x80000002u,
			0x80000003u
		};

		public partial class MetaClass : SBCustomCertStorage.TElCustomCertStorage.MetaClass
		{
			/// <summary>
			/// Singleton created once in the static constructor and used by all static helpers and
			/// GetMetaClass.
			/// </summary>
			internal static readonly MetaClass fInstance;
			public MetaClass() : base()
			{
			}
			public static MetaClass Instance
			{
				get { return fInstance; }
			}
			public override System.Type ActualType
			{
				get { return typeof(TElWinCertStorage); }
			}
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			/// <summary>
			/// Maps access types to the location flag passed to store enumeration; an unlisted
			/// value gives 0.
			/// </summary>
			internal virtual uint SetupAccessRights(TSBStorageAccessType Access)
			{
				uint Result;
				switch (Access)
				{
					case TSBStorageAccessType.atCurrentService:
						Result = 0x40000;
						break;
					case TSBStorageAccessType.atCurrentUser:
						Result = 0x10000;
						break;
					case TSBStorageAccessType.atCurrentUserGroupPolicy:
						Result = 0x70000;
						break;
					case TSBStorageAccessType.atLocalMachine:
						Result = 0x20000;
						break;
					case TSBStorageAccessType.atLocalMachineEnterprise:
						Result = 0x90000;
						break;
					case TSBStorageAccessType.atLocalMachineGroupPolicy:
						Result = 0x80000;
						break;
					case TSBStorageAccessType.atServices:
						Result = 0x50000;
						break;
					case TSBStorageAccessType.atUsers:
						Result = 0x60000;
						break;
					default:
						Result = 0;
						break;
				}
				return Result;
			}
			/// <summary>
			/// Maps provider choices to fixed provider names; ptDefault and unlisted values give
			/// "", which callers turn into null.
			/// </summary>
			internal virtual string GetProviderString(TSBStorageProviderType Prov)
			{
				string Result;
				switch (Prov)
				{
					case TSBStorageProviderType.ptDefault:
						Result = "";
						break;
					case TSBStorageProviderType.ptRsaDhDefault:
						Result = "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider";
						break;
					case TSBStorageProviderType.ptDssDefault:
						Result = "Microsoft Base DSS Cryptographic Provider";
						break;
					case TSBStorageProviderType.ptBase:
						Result = "Microsoft Base Cryptographic Provider v1.0";
						break;
					case TSBStorageProviderType.ptRsaSChannel:
						Result = "Microsoft RSA SChannel Cryptographic Provider";
						break;
					case TSBStorageProviderType.ptRsaSig:
						Result = "Microsoft RSA Signature Cryptographic Provider";
						break;
					case TSBStorageProviderType.ptDssDh:
						Result = "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider";
						break;
					case TSBStorageProviderType.ptEnhancedDssDf:
						Result = "Microsoft Enhanced RSA and AES Cryptographic Provider";
						break;
					case TSBStorageProviderType.ptEnhanced:
						Result = "Microsoft Enhanced Cryptographic Provider v1.0";
						break;
					case TSBStorageProviderType.ptBaseSmartCard:
						Result = "Microsoft Base Smart Card Crypto Provider";
						break;
					case TSBStorageProviderType.ptStrongApi:
						Result = "Microsoft Strong Cryptographic Provider";
						break;
					case TSBStorageProviderType.ptGost2001Sig:
						Result = "Crypto-Pro GOST R 34.10-94 Cryptographic Service Provider";
						break;
					case TSBStorageProviderType.ptGost2001ExchSig:
						Result = "Crypto-Pro GOST R 34.10-2001 Cryptographic Service Provider";
						break;
					default:
						Result = "";
						break;
				}
				return Result;
			}
			/// <summary>
			/// Maps provider choices to provider type numbers. Unlisted choices, ptDefault among
			/// them, pick by Alg: for example, ptDefault with Alg 0 gives 1 and with Alg 4 gives 3.
			/// </summary>
			internal virtual uint GetProviderType(TSBStorageProviderType Prov, System.Int32 Alg)
			{
				uint Result;
				switch (Prov)
				{
					case TSBStorageProviderType.ptRsaDhDefault:
						/* PROV_DSS_DH */ 
						Result = 13;
						break;
					case TSBStorageProviderType.ptDssDefault:
						/* PROV_DSS */ 
						Result = 3;
						break;
					case TSBStorageProviderType.ptRsaSChannel:
						/* PROV_RSA_SCHANNEL */ 
						Result = 12;
						break;
					case TSBStorageProviderType.ptRsaSig:
						/* PROV_RSA_SIG */ 
						Result = 2;
						break;
					case TSBStorageProviderType.ptDssDh:
						/* PROV_DSS_DH */ 
						Result = 13;
						break;
					case TSBStorageProviderType.ptEnhancedDssDf:
						/* PROV_RSA_AES */ 
						Result = 24;
						break;
					case TSBStorageProviderType.ptGost2001Sig:
						Result = 0x47;
						break;
					case TSBStorageProviderType.ptGost2001ExchSig:
						/* PROV_GOST_2001_DH */ 
						Result = 0x4B;
						break;
					default:
						if (Alg == 0)
						{
						    Result = 1;
						}
						else if (Alg == 4)
						{
						    Result = 3;
						}
						else if (Alg == 23)
						{
						    Result = 0x47;
						}
						else if (Alg == 24)
						{
						    Result = 0x4B;
						}
						else
						{
						    Result = 13;
						}
						break;
				}
				return Result;
			}
			/// <summary>
			/// Factory methods that build a storage with or without an owner component.
			/// </summary>
			public object @new(System.ComponentModel.Component Owner)
			{
				return new TElWinCertStorage(Owner);
			}
			public object @new()
			{
				return new TElWinCertStorage();
			}
			/// <summary>
			/// The instance helpers need an instance, so a temporary one is created and freed in
			/// the finally block.
			/// </summary>
			public virtual void GetAvailableStores(SBStringList.TElStringList Stores, TSBStorageAccessType AccessType)
			{
				TElWinCertStorage Storage = new TElWinCertStorage((System.ComponentModel.Component)null);
				try
				{
					Storage.SSCGetAvailableStores(Stores, AccessType);
				}
				finally
				{
					object tmp__Storage = Storage;
					SBUtils.__Global.FreeAndNil(ref tmp__Storage);
					Storage = (TElWinCertStorage)(tmp__Storage);
				}
			}
			public virtual void GetAvailablePhysicalStores(string SystemStore, SBStringList.TElStringList Stores, TSBStorageAccessType AccessType)
			{
				TElWinCertStorage Storage = new TElWinCertStorage((System.ComponentModel.Component)null);
				try
				{
					Storage.SSCGetAvailablePhysicalStores(SystemStore, Stores, AccessType);
				}
				finally
				{
					object tmp__Storage = Storage;
					SBUtils.__Global.FreeAndNil(ref tmp__Storage);
					Storage = (TElWinCertStorage)(tmp__Storage);
				}
			}
			public virtual string GetStoreFriendlyName(string StoreName)
			{
				TElWinCertStorage Storage = new TElWinCertStorage((System.ComponentModel.Component)null);
				try
				{
					return Storage.SSCGetStoreFriendlyName(StoreName);
				}
				finally
				{
					object tmp__Storage = Storage;
					SBUtils.__Global.FreeAndNil(ref tmp__Storage);
					Storage = (TElWinCertStorage)(tmp__Storage);
				}
			}
		}
	}
}
