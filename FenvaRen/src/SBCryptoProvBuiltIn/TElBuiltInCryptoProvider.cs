/*
 * Holds the provider's state and the helpers the overrides rely on: the tracking lists for keys,
 * objects, containers and contexts, two locks, the random generator, the file-system adapter pair
 * and the password events. Init builds the lists, generator and locks; Deinit first clears
 * containers, keys, objects and contexts and only then frees the lists, generator and locks.
 * InternalCreateKey maps an algorithm code to a concrete key class, and the Internal*Init helpers
 * prepare a context for its operation. MetaClass supplies the singleton used for default
 * registration and for construction.
 */
using System;
namespace SBCryptoProvBuiltIn
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElBuiltInCryptoProvider : SBCryptoProv.TElBlackboxCryptoProvider
	{
		#region Fields
		/// <summary>
		/// Keys created or cloned while StoreKeys is set; all four tracking lists are guarded by
		/// FLock.
		/// </summary>
		protected internal System.Collections.ArrayList FKeys;
		/// <summary>
		/// Objects from CreateObject and CloneObject while StoreKeys is set.
		/// </summary>
		protected internal System.Collections.ArrayList FObjects;
		/// <summary>
		/// Every container created or opened, whatever StoreKeys says.
		/// </summary>
		protected internal System.Collections.ArrayList FContainers;
		/// <summary>
		/// Contexts from the Init methods while StoreKeys is set.
		/// </summary>
		protected internal System.Collections.ArrayList FContexts;
		/// <summary>
		/// Generator used by RandomInit, RandomSeed and RandomGenerate, guarded by FRandomAccess
		/// rather than FLock; GenerateKeyID does not use it.
		/// </summary>
		protected internal SBRandom.TElRandom FRandom;
		protected internal SBSharedResource.TElSharedResource FRandomAccess;
		protected internal SBSharedResource.TElSharedResource FLock;
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FDefaultFSAdapter;
		/// <summary>
		/// Caller-set adapter; when it is null, CurrentFSAdapter falls back to FDefaultFSAdapter.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FFileSystemAdapter;
		protected internal TSBBuiltInCryptoProvProtectionPasswordNeededEvent FOnProtectionPasswordNeeded;
		protected internal TSBBuiltInCryptoProvUnprotectionPasswordNeededEvent FOnUnprotectionPasswordNeeded;
		protected internal TSBBuiltInCryptoProvUnprotectionPasswordInvalidEvent FOnUnprotectionPasswordInvalid;
		#endregion
		#region Methods
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter result;
			if (FFileSystemAdapter == null)
				result = FDefaultFSAdapter;
			else
				result = FFileSystemAdapter;
			return result;
		}

		protected internal void SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}

		/// <summary>
		/// Returns the adapter actually in effect, whereas the FileSystemAdapter property getter
		/// returns only FFileSystemAdapter and so can be null while the default is in use.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter GetFileSystemAdapter()
		{
			return (this as TElBuiltInCryptoProvider).CurrentFSAdapter();
		}

		/// <summary>
		/// Announces and frees every tracked key, then empties the list, all under FLock. Keys
		/// created while StoreKeys was off are not in the list and are not reached.
		/// </summary>
		protected internal void ClearKeys()
		{
			FLock.WaitToWrite();
			try
			{
				for (int i = 0; i <= FKeys.Count - 1; i++)
				{
					DoDestroyObject(FKeys[i]);
					(FKeys[i] as SBCryptoProv.TElCustomCryptoKey).Free();
				}
				FKeys.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}

		/// <summary>
		/// Same as ClearKeys for the tracked objects.
		/// </summary>
		protected internal void ClearObjects()
		{
			FLock.WaitToWrite();
			try
			{
				for (int i = 0; i <= FObjects.Count - 1; i++)
				{
					DoDestroyObject(FObjects[i]);
					(FObjects[i] as SBCryptoProv.TElCustomCryptoObject).Free();
				}
				FObjects.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}

		/// <summary>
		/// Containers are closed here rather than freed, unlike the keys, objects and contexts
		/// handled by the other clear methods.
		/// </summary>
		protected internal void ClearContainers()
		{
			FLock.WaitToWrite();
			try
			{
				for (int i = 0; i <= FContainers.Count - 1; i++)
				{
					DoDestroyObject(FContainers[i]);
					(FContainers[i] as TElBuiltInCryptoKeyContainer).Close(null);
				}
				FContainers.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}

		protected internal void ClearContexts()
		{
			FLock.WaitToWrite();
			try
			{
				for (int i = 0; i <= FContexts.Count - 1; i++)
				{
					DoDestroyObject(FContexts[i]);
					(FContexts[i] as SBCryptoProv.TElCustomCryptoContext).Free();
				}
				FContexts.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}

		/// <summary>
		/// When called with SB_ALGORITHM_UNKNOWN the algorithm is read from AlgOID, with false as
		/// the second argument where the other callers pass true. Fixed codes choose a public-key
		/// class, other symmetric codes build a TElBuiltInSymmetricCryptoKey and MAC codes a
		/// TElBuiltInMACKey; anything else raises 88081. Mode and each Params entry are then
		/// applied, the key is tracked when StoreKeys is set, and DoCreateObject is raised.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoKey InternalCreateKey(int Algorithm, int Mode, byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey result;
			if (Algorithm == (int)SBConstants.__Global.SB_ALGORITHM_UNKNOWN)
				Algorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
			if (Algorithm == 29697)
			{
				result = (SBCryptoProv.TElCustomCryptoKey)(new SBCryptoProvBuiltInPKI.TElBuiltInRSACryptoKey(this));
			}
			else if (Algorithm == 29698)
			{
				result = (SBCryptoProv.TElCustomCryptoKey)(new SBCryptoProvBuiltInPKI.TElBuiltInDSACryptoKey(this));
			}
			else if (Algorithm == 29699)
			{
				result = (SBCryptoProv.TElCustomCryptoKey)(new SBCryptoProvBuiltInPKI.TElBuiltInElgamalCryptoKey(this));
			}
			else if (Algorithm == 29703)
			{
				result = (SBCryptoProv.TElCustomCryptoKey)(new SBCryptoProvBuiltInPKI.TElBuiltInDHCryptoKey(this));
			}
			else if (Algorithm == 29701)
			{
				result = (SBCryptoProv.TElCustomCryptoKey)(new SBCryptoProvBuiltInPKI.TElBuiltInECCryptoKey(this));
			}
			else if (Algorithm == 29707)
			{
				result = (SBCryptoProv.TElCustomCryptoKey)(new SBCryptoProvBuiltInPKI.TElBuiltInEdDSACryptoKey(this));
			}
			else if (Algorithm == 29700)
			{
				result = (SBCryptoProv.TElCustomCryptoKey)(new SBCryptoProvBuiltInPKI.TElBuiltInGOST341094CryptoKey(this));
			}
			else if (Algorithm == 29706)
			{
				result = (SBCryptoProv.TElCustomCryptoKey)(new SBCryptoProvBuiltInPKI.TElBuiltInGOST34102001CryptoKey(this));
			}
			else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				byte[] OID;
				// A non-empty caller OID is cloned and kept; a null or empty one is replaced by
				// the OID registered for the code, which is always the case for CreateKey with an
				// integer algorithm, since it passes an empty OID.
				if ((AlgOID != null? AlgOID.Length : 0) > 0)
					OID = SBUtils.__Global.CloneArray(AlgOID);
				else
					OID = SBConstants.__Global.GetOIDByAlgorithm(Algorithm);
				result = (SBCryptoProv.TElCustomCryptoKey)(new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey((SBCryptoProv.TElCustomCryptoProvider)this, OID, AlgParams));
			}
			else if (SBConstants.__Global.IsMACAlgorithm(Algorithm))
			{
				result = (SBCryptoProv.TElCustomCryptoKey)(new SBCryptoProvBuiltInHash.TElBuiltInMACKey(this));
			}
			else
				throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			(result as TElBuiltInCryptoKey).Mode = Mode;
			if (Params != null)
			{
				for (int i = 0; i <= Params.Count - 1; i++)
				{
					result.SetKeyProp(Params.get_OIDs(i), Params[i]);
				}
			}
			if (FOptions.StoreKeys)
			{
				FLock.WaitToWrite();
				try
				{
					FKeys.Add(result);
				}
				finally
				{
					FLock.Done();
				}
			};
			DoCreateObject(result);
			return result;
		}

		/// <summary>
		/// Symmetric contexts initialise their cipher; public-key contexts only reset FSpool to
		/// empty, so EncryptUpdate appends from offset 0. Any other context type, such as a hash
		/// context, raises 88073, and FOperation is set only after that check passes.
		/// </summary>
		protected internal void InternalEncryptInit(SBCryptoProv.TElCustomCryptoContext Context)
		{
			if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctSymmetric)
			{
				(Context as TElBuiltInCryptoContext).FSymCrypto.InitializeEncryption();
			}
			else if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctPublicKey)
			{
				SBUtils.__Global.SetLength(ref (Context as TElBuiltInCryptoContext).FSpool, 0);
			}
			else
				throw new EElBuiltInCryptoProviderError(88073, "Invalid algorithm");
			(Context as TElBuiltInCryptoContext).FOperation = TSBBuiltInCryptoContextOperation.ccoEncrypt;
		}

		/// <summary>
		/// Decrypt counterpart of InternalEncryptInit, with the same spool reset and the same 88073
		/// for other context types.
		/// </summary>
		protected internal void InternalDecryptInit(SBCryptoProv.TElCustomCryptoContext Context)
		{
			if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctSymmetric)
			{
				(Context as TElBuiltInCryptoContext).FSymCrypto.InitializeDecryption();
			}
			else if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctPublicKey)
			{
				SBUtils.__Global.SetLength(ref (Context as TElBuiltInCryptoContext).FSpool, 0);
			}
			else
				throw new EElBuiltInCryptoProviderError(88073, "Invalid algorithm");
			(Context as TElBuiltInCryptoContext).FOperation = TSBBuiltInCryptoContextOperation.ccoDecrypt;
		}

		/// <summary>
		/// Only public-key contexts can sign; FOperation records whether the signature is detached.
		/// </summary>
		protected internal void InternalSignInit(SBCryptoProv.TElCustomCryptoContext Context, bool Detached)
		{
			if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctPublicKey)
			{
				(Context as TElBuiltInCryptoContext).FPKICrypto.SignInit(Detached);
			}
			else
				throw new EElBuiltInCryptoProviderError(88073, "Invalid algorithm");
			if (Detached)
				(Context as TElBuiltInCryptoContext).FOperation = TSBBuiltInCryptoContextOperation.ccoSignDetached;
			else
				(Context as TElBuiltInCryptoContext).FOperation = TSBBuiltInCryptoContextOperation.ccoSign;
		}

		/// <summary>
		/// A SigSize of 0 marks a verification without a supplied signature, and it is passed
		/// to VerifyInit as false. Any other size uses the given buffer slice and is recorded as
		/// ccoVerifyDetached.
		/// </summary>
		protected internal void InternalVerifyInit(SBCryptoProv.TElCustomCryptoContext Context, byte[] SigBuffer, int SigStartIndex, int SigSize)
		{
			if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctPublicKey)
			{
				(Context as TElBuiltInCryptoContext).FPKICrypto.VerifyInit(SigSize != 0, SigBuffer, SigStartIndex, SigSize);
			}
			else
				throw new EElBuiltInCryptoProviderError(88073, "Invalid algorithm");
			if (SigSize == 0)
				(Context as TElBuiltInCryptoContext).FOperation = TSBBuiltInCryptoContextOperation.ccoVerify;
			else
				(Context as TElBuiltInCryptoContext).FOperation = TSBBuiltInCryptoContextOperation.ccoVerifyDetached;
		}

		/// <summary>
		/// Builds a 48-byte seed from the tick count and the current time as an OLE date: the
		/// 4-byte tick value sits at offsets 0, 12, 24 and 36 and the 8-byte date at 4, 16, 28 and
		/// 40, filling four 12-byte groups exactly. BitConverter lays both out in machine byte
		/// order.
		/// </summary>
		protected internal void RandomSeedTime()
		{
			byte[] arr = new byte[48];
			byte[] sub = null;
			try
			{
				uint t = SBUtils.__Global.GetTickCount();
				System.DateTime dt = System.DateTime.Now;
				double dt1 = dt.ToOADate();

				sub = BitConverter.GetBytes(t);
				SBUtils.__Global.SBMove(sub, 0, arr, 0, sizeof(uint));
				SBUtils.__Global.SBMove(sub, 0, arr, 12, sizeof(uint));
				SBUtils.__Global.SBMove(sub, 0, arr, 24, sizeof(uint));
				SBUtils.__Global.SBMove(sub, 0, arr, 36, sizeof(uint));

				sub = BitConverter.GetBytes(dt1);
				SBUtils.__Global.SBMove(sub, 0, arr, 4, sizeof(double));
				SBUtils.__Global.SBMove(sub, 0, arr, 16, sizeof(double));
				SBUtils.__Global.SBMove(sub, 0, arr, 28, sizeof(double));
				SBUtils.__Global.SBMove(sub, 0, arr, 40, sizeof(double));

				RandomSeed(arr, 0, arr != null? arr.Length : 0);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref arr, ref sub);
			}
		}

		/// <summary>
		/// Virtual so a subclass can supply another factory; IsAlgorithmSupported and
		/// GetAlgorithmProperty cast its result to TElBuiltInSymmetricCryptoFactory and free it
		/// after each use.
		/// </summary>
		protected internal virtual object CreateSymmetricCryptoFactory()
		{
			return new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory();
		}

		/// <summary>
		/// Draws 8 bytes from the global SBRndGenerate, not from FRandom, turns them into a string
		/// with BinaryToString and returns that string's UTF-8 encoding; the raw bytes are released
		/// in finally after the return value is computed.
		/// </summary>
		protected internal byte[] GenerateKeyID()
		{
			byte[] arr = null;
			SBUtils.__Global.SetLength(ref arr, 8);
			try
			{
				SBRandom.__Global.SBRndGenerate(arr, 0, arr != null? arr.Length : 0);
				string chars = SBUtils.__Global.BinaryToString(arr);
				return SBStrUtils.__Global.StrToUTF8(chars);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref arr);
			}
		}

		protected override SBCryptoProv.TElCustomCryptoProviderOptions CreateOptions()
		{
			return (new TElBuiltInCryptoProviderOptions());
		}

		/// <summary>
		/// Must run before any other member is used, since every list, both locks and the generator
		/// are created here.
		/// </summary>
		public override void Init()
		{
			FKeys = new System.Collections.ArrayList();
			FObjects = new System.Collections.ArrayList();
			FContainers = new System.Collections.ArrayList();
			FContexts = new System.Collections.ArrayList();
			FRandom = new SBRandom.TElRandom();
			FRandomAccess = new SBSharedResource.TElSharedResource();
			FLock = new SBSharedResource.TElSharedResource();
		}

		/// <summary>
		/// Containers, keys, objects and contexts are cleared first, while FLock still exists,
		/// because each clear method takes it; the lists, generator and locks are freed only
		/// afterwards.
		/// </summary>
		public override void Deinit()
		{
			ClearContainers();
			ClearKeys();
			ClearObjects();
			ClearContexts();
			object __tmpObj = FKeys;
			SBUtils.__Global.FreeAndNil(ref __tmpObj);
			FKeys = (System.Collections.ArrayList)__tmpObj;
			__tmpObj = FObjects;
			SBUtils.__Global.FreeAndNil(ref __tmpObj);
			FObjects = (System.Collections.ArrayList)__tmpObj;
			__tmpObj = FContainers;
			SBUtils.__Global.FreeAndNil(ref __tmpObj);
			FContainers = (System.Collections.ArrayList)__tmpObj;
			__tmpObj = FContexts;
			SBUtils.__Global.FreeAndNil(ref __tmpObj);
			FContexts = (System.Collections.ArrayList)__tmpObj;
			__tmpObj = FRandom;
			SBUtils.__Global.FreeAndNil(ref __tmpObj);
			FRandom = (SBRandom.TElRandom)__tmpObj;
			__tmpObj = FRandomAccess;
			SBUtils.__Global.FreeAndNil(ref __tmpObj);
			FRandomAccess = (SBSharedResource.TElSharedResource)__tmpObj;
			__tmpObj = FLock;
			SBUtils.__Global.FreeAndNil(ref __tmpObj);
			FLock = (SBSharedResource.TElSharedResource)__tmpObj;
		}
		#endregion
		#region Properties
		/// <summary>
		/// The getter reads the raw field and can return null; CurrentFSAdapter gives the adapter
		/// containers actually receive.
		/// </summary>
		public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				return FFileSystemAdapter;
			}
			set
			{
				(this as TElBuiltInCryptoProvider).SetFileSystemAdapter(value);
			}
		}
		#endregion
		#region Events
		/// <summary>
		/// Handlers are chained on the backing field with Delegate.Combine; removing a handler that
		/// was never added leaves the field unchanged.
		/// </summary>
		public event TSBBuiltInCryptoProvProtectionPasswordNeededEvent OnProtectionPasswordNeeded
		{
			add
			{
				FOnProtectionPasswordNeeded = (TSBBuiltInCryptoProvProtectionPasswordNeededEvent)System.Delegate.Combine(FOnProtectionPasswordNeeded, value);
			}
			remove
			{
				FOnProtectionPasswordNeeded = (TSBBuiltInCryptoProvProtectionPasswordNeededEvent)System.Delegate.Remove(FOnProtectionPasswordNeeded, value);
			}
		}

		public event TSBBuiltInCryptoProvUnprotectionPasswordNeededEvent OnUnprotectionPasswordNeeded
		{
			add
			{
				FOnUnprotectionPasswordNeeded = (TSBBuiltInCryptoProvUnprotectionPasswordNeededEvent)System.Delegate.Combine(FOnUnprotectionPasswordNeeded, value);
			}
			remove
			{
				FOnUnprotectionPasswordNeeded = (TSBBuiltInCryptoProvUnprotectionPasswordNeededEvent)System.Delegate.Remove(FOnUnprotectionPasswordNeeded, value);
			}
		}

		public event TSBBuiltInCryptoProvUnprotectionPasswordInvalidEvent OnUnprotectionPasswordInvalid
		{
			add
			{
				FOnUnprotectionPasswordInvalid = (TSBBuiltInCryptoProvUnprotectionPasswordInvalidEvent)System.Delegate.Combine(FOnUnprotectionPasswordInvalid, value);
			}
			remove
			{
				FOnUnprotectionPasswordInvalid = (TSBBuiltInCryptoProvUnprotectionPasswordInvalidEvent)System.Delegate.Remove(FOnUnprotectionPasswordInvalid, value);
			}
		}
		#endregion
	}

	public partial class TElBuiltInCryptoProvider
	{
		public TElBuiltInCryptoProvider() {}
		public TElBuiltInCryptoProvider(SBCryptoProv.TElCustomCryptoProviderOptions Options) : base(Options) {}
		public class MetaClass : SBCryptoProv.TElBlackboxCryptoProvider.MetaClass
		{
			internal static new readonly MetaClass fInstance;
			public MetaClass() { }
			public new static MetaClass Instance => fInstance;
			public virtual System.Type ActualType => typeof(TElBuiltInCryptoProvider);
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			public override void SetAsDefault()
			{
				DoSetAsDefault(Instance);
			}
			public override object @new()
			{
				return new TElBuiltInCryptoProvider();
			}
			public override object @new(SBCryptoProv.TElCustomCryptoProviderOptions Options)
			{
				return new TElBuiltInCryptoProvider(Options);
			}
		}
	}
}
