/*
 * Computes message digests and keyed digests through a pluggable crypto provider.
 * TElHMACKeyMaterial wraps a provider key whose Value and IV are exposed as Key and Nonce.
 * TElHashFunction picks a provider: the one given, one found through a provider manager, or one
 * from the default manager. It then opens a hash context with HashInit, feeds it with Update or
 * UpdateStream, and reads the result with Finish. Assigning Key or calling Reset releases the
 * context and opens a new one for the same algorithm. The static Hash helpers wrap the whole
 * create, update, finish and free sequence.
 */
namespace SBHashFunction
{
	using System;
	using System.Runtime.InteropServices;
	using SBUtils;
	using SBCustomCrypto;
	using SBCryptoProv;

    [ComVisible(true)]
	public class TElHMACKeyMaterial : TElKeyMaterial
	{
		/// <summary>
		/// The provider key that holds the secret and the nonce. Destroy releases it through the
		/// key's own provider, and this includes a key that a caller handed in.
		/// </summary>
		internal TElCustomCryptoKey FKey;
		/// <summary>
		/// Provider that the key-taking TElHashFunction constructors use for HashInit when they are
		/// given no provider of their own.
		/// </summary>
		internal TElCustomCryptoProvider FCryptoProvider;
		/// <summary>
		/// Stored only by the manager-taking constructors; nothing in this class reads it back.
		/// </summary>
		internal TElCustomCryptoProviderManager FCryptoProviderManager;

		internal byte[] GetKey()
		{
			return FKey.Value;
		}

		/// <summary>
		/// The Key and Nonce setters pass the value through CloneArray before storing it on FKey.
		/// The getters return FKey's arrays as they are.
		/// </summary>
		internal void SetKey(byte[] Value)
		{
			FKey.Value = SBUtils.__Global.CloneArray(Value);
		}

		internal byte[] GetNonce()
		{
			return FKey.IV;
		}

		internal void SetNonce(byte[] Value)
		{
			FKey.IV = SBUtils.__Global.CloneArray(Value);
		}

		internal TElCustomCryptoProvider GetCryptoProvider()
		{
			return FCryptoProvider;
		}

        /// <summary>
        /// Without a provider, asks the default manager for a suitable one, using the same fixed
        /// numbers that are then passed to CreateKey. The new key therefore comes from a provider
        /// chosen for that kind of key.
        /// </summary>
        public  TElHMACKeyMaterial(TElCustomCryptoProvider Prov = null) 
		{
			if (Prov == null)
				Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(11, 29448, 0, (TElCustomCryptoKey)null, (TElCPParameters)null);
			FKey = Prov.CreateKey(29448, 0, (TElCPParameters)null);
			FCryptoProvider = Prov;
			FDisposed = false;
		}

        /// <summary>
        /// Adopts an existing key. A null Prov falls back to the key's own provider, so Key must
        /// not be null here.
        /// </summary>
        public  TElHMACKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov = null) 
		{
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FKey = Key;
			FCryptoProvider = Prov;
			FDisposed = false;
		}

        /// <summary>
        /// Both arguments may be null: the default manager is used, and a provider is then looked
        /// up in it. Manager is stored as passed.
        /// </summary>
        public  TElHMACKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) 
		{
			if (Prov == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				Prov = Manager.GetSuitableProvider(11, 29448, 0, (TElCustomCryptoKey)null, (TElCPParameters)null);
			}
			FKey = Prov.CreateKey(29448, 0, (TElCPParameters)null);
			FCryptoProvider = Prov;
			FCryptoProviderManager = Manager;
			FDisposed = false;
		}

        /// <summary>
        /// Adopts Key like the two-argument form, so Key must not be null when Prov is null.
        /// </summary>
        public  TElHMACKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) 
		{
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FKey = Key;
			FCryptoProvider = Prov;
			FCryptoProviderManager = Manager;
			FDisposed = false;
		}

		/// <summary>
		/// Releases the key through FKey.CryptoProvider rather than FCryptoProvider, so the key
		/// goes back to the provider that holds it. After this, reading Key or Nonce dereferences
		/// null.
		/// </summary>
		public override void  Destroy()
		{
			base.Destroy();
			if (FKey != null)
				FKey.CryptoProvider.ReleaseKey(ref FKey);
			FKey = null;
			FCryptoProvider = null;
			FCryptoProviderManager = null;
		}

		public byte[] Key
		{
			get
			{
				TElHMACKeyMaterial _this = this;
				return _this.GetKey();
			}

			set
			{
				TElHMACKeyMaterial _this = this;
				_this.SetKey(value);
			}

		}

		public byte[] Nonce
		{
			get
			{
				TElHMACKeyMaterial _this = this;
				return _this.GetNonce();
			}

			set
			{
				TElHMACKeyMaterial _this = this;
				_this.SetNonce(value);
			}

		}

		public TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				TElHMACKeyMaterial _this = this;
				return _this.GetCryptoProvider();
			}
		}
	}
	[SBTypes.PopulateAsyncMethods(true)]
    [ComVisible(true)]
	public class TElHashFunction : TSBDisposableBase
	{
		private TElCustomCryptoProvider FCryptoProvider;

		/// <summary>
		/// Set only by the four-argument constructors; Clone passes it on to the copy.
		/// </summary>
		private TElCustomCryptoProviderManager FCryptoProviderManager;

		/// <summary>
		/// Hash state for the current computation. It is null after the manager-only constructor
		/// (and its one-argument wrapper) until Clone assigns one, and again after Destroy.
		/// </summary>
		private TElCustomCryptoContext FContext;

		/// <summary>
		/// The key material is borrowed, not owned: Destroy only drops the reference, so one
		/// TElHMACKeyMaterial can serve several hash functions.
		/// </summary>
		private TElHMACKeyMaterial FKey;

		private void  UpdateDigest(byte[] Buffer, int StartIndex, int Count)
		{
			FCryptoProvider.HashUpdate(FContext, Buffer, StartIndex, Count, null, null, null);
		}

		private int GetAlgorithm()
		{
			return FContext.Algorithm;
		}

		/// <summary>
		/// Changing the key restarts hashing. Reset discards the data already fed and reopens the
		/// context with the new key, or unkeyed when Value is null.
		/// </summary>
		private void  SetKey(TElHMACKeyMaterial Value)
		{
			TElHashFunction _this = this;
			FKey = Value;
			_this.Reset();
		}

		private TElHMACKeyMaterial GetKey()
		{
			return FKey;
		}

		private void  SetCryptoProvider(TElCustomCryptoProvider CryptoProvider)
		{
			FCryptoProvider = CryptoProvider;
		}

		private TElCustomCryptoProvider GetCryptoProvider()
		{
			return FCryptoProvider;
		}

		/// <summary>
		/// The SHAKE output length is a property stored on the context. Without a context the
		/// getter returns 0 and the setter does nothing.
		/// </summary>
		private int GetShakeOutputLength()
		{
			if (FContext != null)
				return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SHAKE_OUTPUT_LENGTH, null), 0);
			else
				return 0;
		}

		private void  SetShakeOutputLength(int Value)
		{
			if (FContext != null)
				FContext.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_SHAKE_OUTPUT_LENGTH, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

        /// <summary>
        /// Picks a suitable provider from the default manager when none is given, then opens an
        /// unkeyed hash context for Algorithm at once, so the object is ready for Update.
        /// </summary>
        public  TElHashFunction(int Algorithm, TElCustomCryptoProvider CryptoProvider = null)
		{
			if (CryptoProvider == null)
				FCryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(7, Algorithm, 0, (TElCustomCryptoKey)null, (TElCPParameters)null);
			else
				FCryptoProvider = CryptoProvider;
			FKey = null;
			FContext = FCryptoProvider.HashInit(Algorithm, (TElCustomCryptoKey)null, (TElCPParameters)null, (TSBProgressFunc)null, null);
			FDisposed = false;
		}

        /// <summary>
        /// Works like the integer form, but the algorithm is named by an OID. An empty array is
        /// passed as the extra algorithm argument to both the provider lookup and HashInit.
        /// </summary>
        public  TElHashFunction(byte[] OID, TElCustomCryptoProvider CryptoProvider = null)
		{
			if (CryptoProvider == null)
				FCryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(7, OID, SBUtils.__Global.EmptyArray(), 0, (TElCustomCryptoKey)null, (TElCPParameters)null);
			else
				FCryptoProvider = CryptoProvider;
			FKey = null;
			FContext = FCryptoProvider.HashInit(OID, SBUtils.__Global.EmptyArray(), (TElCustomCryptoKey)null, (TElCPParameters)null, (TSBProgressFunc)null, null);
			FDisposed = false;
		}

        /// <summary>
        /// Parameters reach only HashInit; the provider lookup is still done with null parameters.
        /// </summary>
        public  TElHashFunction(int Algorithm, TElCPParameters Parameters, TElCustomCryptoProvider CryptoProvider = null)
		{
			if (CryptoProvider == null)
				FCryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(7, Algorithm, 0, (TElCustomCryptoKey)null, (TElCPParameters)null);
			else
				FCryptoProvider = CryptoProvider;
			FKey = null;
			FContext = FCryptoProvider.HashInit(Algorithm, (TElCustomCryptoKey)null, Parameters, (TSBProgressFunc)null, null);
			FDisposed = false;
		}

        public  TElHashFunction(byte[] OID, TElCPParameters Parameters, TElCustomCryptoProvider CryptoProvider = null)
		{
			if (CryptoProvider == null)
				FCryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(7, OID, SBUtils.__Global.EmptyArray(), 0, (TElCustomCryptoKey)null, (TElCPParameters)null);
			else
				FCryptoProvider = CryptoProvider;
			FKey = null;
			FContext = FCryptoProvider.HashInit(OID, SBUtils.__Global.EmptyArray(), (TElCustomCryptoKey)null, Parameters, (TSBProgressFunc)null, null);
			FDisposed = false;
		}

        /// <summary>
        /// Builds an object with no hash context. It needs a context, such as the one Clone
        /// assigns, before Update or Finish.
        /// </summary>
        public  TElHashFunction(TElCustomCryptoProvider CryptoProvider = null) : this(
		    (TElCustomCryptoProviderManager)null, CryptoProvider)
		{
		}

        /// <summary>
        /// Uses the key material's provider and its inner key, so Key must not be null. The keyed
        /// context comes from HashInit with FKey.FKey.
        /// </summary>
        public  TElHashFunction(int Algorithm, TElHMACKeyMaterial Key)
		{
			FCryptoProvider = Key.CryptoProvider;
			FKey = Key;
			FContext = FCryptoProvider.HashInit(Algorithm, FKey.FKey, (TElCPParameters)null, (TSBProgressFunc)null, null);
			FDisposed = false;
		}

        public  TElHashFunction(byte[] OID, TElHMACKeyMaterial Key)
		{
			FCryptoProvider = Key.CryptoProvider;
			FKey = Key;
			FContext = FCryptoProvider.HashInit(OID, SBUtils.__Global.EmptyArray(), FKey.FKey, (TElCPParameters)null, (TSBProgressFunc)null, null);
			FDisposed = false;
		}

        /// <summary>
        /// A null CryptoProvider falls back directly to the default manager's
        /// DefaultCryptoProvider, not to a GetSuitableProvider lookup as in the unkeyed forms.
        /// </summary>
        public  TElHashFunction(int Algorithm, TElHMACKeyMaterial Key, TElCustomCryptoProvider CryptoProvider)
		{
			if (CryptoProvider == null)
				FCryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;
			else
				FCryptoProvider = CryptoProvider;
			FKey = Key;
			FContext = FCryptoProvider.HashInit(Algorithm, FKey.FKey, (TElCPParameters)null, (TSBProgressFunc)null, null);
			FDisposed = false;
		}

		public  TElHashFunction(byte[] OID, TElHMACKeyMaterial Key, TElCustomCryptoProvider CryptoProvider)
		{
			if (CryptoProvider == null)
				FCryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;
			else
				FCryptoProvider = CryptoProvider;
			FKey = Key;
			FContext = FCryptoProvider.HashInit(OID, SBUtils.__Global.EmptyArray(), FKey.FKey, (TElCPParameters)null, (TSBProgressFunc)null, null);
			FDisposed = false;
		}

        /// <summary>
        /// Chooses only a provider (the one given, else the manager's default) and leaves FContext
        /// null. Clone relies on this to attach a cloned context instead of a fresh one.
        /// </summary>
        public  TElHashFunction(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				FCryptoProvider = Manager.DefaultCryptoProvider;
			}
			else
				FCryptoProvider = CryptoProvider;
			FContext = null;
			FDisposed = false;
		}

        public  TElHashFunction(int Algorithm, TElCPParameters Parameters, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				FCryptoProvider = Manager.GetSuitableProvider(7, Algorithm, 0, (TElCustomCryptoKey)null, (TElCPParameters)null);
			}
			else
				FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			FKey = null;
			FContext = FCryptoProvider.HashInit(Algorithm, (TElCustomCryptoKey)null, Parameters, (TSBProgressFunc)null, null);
			FDisposed = false;
		}

        public  TElHashFunction(byte[] OID, TElCPParameters Parameters, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				FCryptoProvider = Manager.GetSuitableProvider(7, OID, SBUtils.__Global.EmptyArray(), 0, (TElCustomCryptoKey)null, (TElCPParameters)null);
			}
			else
				FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			FKey = null;
			FContext = FCryptoProvider.HashInit(OID, SBUtils.__Global.EmptyArray(), (TElCustomCryptoKey)null, Parameters, (TSBProgressFunc)null, null);
			FDisposed = false;
		}

        /// <summary>
        /// The key is passed to GetSuitableProvider, so the provider is looked up together with
        /// that key; Key must not be null.
        /// </summary>
        public  TElHashFunction(int Algorithm, TElHMACKeyMaterial Key, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				FCryptoProvider = Manager.GetSuitableProvider(7, Algorithm, 0, Key.FKey, (TElCPParameters)null);
			}
			else
				FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			FKey = Key;
			FContext = FCryptoProvider.HashInit(Algorithm, FKey.FKey, (TElCPParameters)null, (TSBProgressFunc)null, null);
			FDisposed = false;
		}

        public  TElHashFunction(byte[] OID, TElHMACKeyMaterial Key, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				FCryptoProvider = Manager.GetSuitableProvider(7, OID, SBUtils.__Global.EmptyArray(), 0, Key.FKey, (TElCPParameters)null);
			}
			else
				FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			FKey = Key;
			FContext = FCryptoProvider.HashInit(OID, SBUtils.__Global.EmptyArray(), FKey.FKey, (TElCPParameters)null, (TSBProgressFunc)null, null);
			FDisposed = false;
		}

		/// <summary>
		/// The context is released through its own provider, and only when one exists. The key
		/// material is not destroyed, because it is not owned here. base.Destroy runs last, after
		/// all references are cleared.
		/// </summary>
		public override void  Destroy()
		{
			if (FContext != null && FContext.CryptoProvider != null)
			{
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			}
			FCryptoProvider = null;
			FCryptoProviderManager = null;
			FContext = null;
			FKey = null;
			base.Destroy();
		}

        /// <summary>
        /// Restarts hashing by releasing the context and opening a new one for the same numeric
        /// algorithm, with the current key if there is one. Without a context this does nothing.
        /// </summary>
        public  void Reset()
		{
			int Algorithm = 0;
			if (FContext != null)
			{
				// Read before the release, because ReleaseCryptoContext takes FContext by
				// reference.
				Algorithm = FContext.Algorithm;
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
				if (FKey != null)
				{
					FContext = FCryptoProvider.HashInit(Algorithm, FKey.FKey, (TElCPParameters)null, (TSBProgressFunc)null, null);
				}
				else
				{
					FContext = FCryptoProvider.HashInit(Algorithm, (TElCustomCryptoKey)null, (TElCPParameters)null, (TSBProgressFunc)null, null);
				}
			}
		}

        public  void  Update(byte[] Buffer, int StartIndex, int Count)
		{
			TElHashFunction _this = this;
			_this.UpdateDigest(Buffer, StartIndex, Count);
		}

        /// <summary>
        /// A null Buffer is fed as a zero-length update instead of reading its Length.
        /// </summary>
        public  void  Update(byte[] Buffer)
		{
			FCryptoProvider.HashUpdate(FContext, Buffer, 0, (Buffer == null) ? 0 : ((Buffer).Length), null, null, null);
		}

		/// <summary>
		/// Hashes at most Count bytes from the current position. Count 0 means the rest of the
		/// stream, and larger values are capped at what remains, so the stream must support Length
		/// and Position.
		/// </summary>
		public  void  UpdateStream(System.IO.Stream Stream, long Count = 0)
		{
			TElHashFunction _this = this;
			// Reads go through a 32768-byte buffer. For example, 100000 remaining bytes are fed as
			// 32768, 32768, 32768 and 1696.
			byte[] Buffer = new byte[32768];
			if (Count == 0)
				Count = Stream.Length - Stream.Position;
			else
				Count = SBUtils.__Global.Min(Count, Stream.Length - Stream.Position);
			while (Count > 0)
			{
				int Read = Stream.Read(Buffer, 0, (int)(SBUtils.__Global.Min(Count, (long)((Buffer == null) ? 0 : ((Buffer).Length)))));
				// A stream that ends early stops the loop instead of spinning on zero-byte reads.
				if (Read == 0) break;
				_this.UpdateDigest(Buffer, 0, Read);
				Count = Count - Read;
			}
		}

		/// <summary>
		/// The digest covers every Update since construction or since the last Reset or Key
		/// assignment.
		/// </summary>
		public  byte[] Finish()
		{
			byte[] Result = FCryptoProvider.HashFinal(FContext, null, null, null);
			return SBUtils.__Global.CloneArray(Result);
		}

		/// <summary>
		/// The copy gets the same key material object and a clone of the current context. It is
		/// built through the manager constructor, so no fresh HashInit is done.
		/// </summary>
		public  TElHashFunction Clone()
		{
			TElHashFunction Result = new TElHashFunction(FCryptoProviderManager, FCryptoProvider);
			Result.FKey = FKey;
			Result.FContext = FContext.Clone(null);
			return Result;
		}

		public static bool IsAlgorithmSupported(int Algorithm, TElCustomCryptoProvider CryptoProvider = null) 
		{
			return SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(Algorithm, 0);
		}

		public static bool IsAlgorithmSupported(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) 
		{
			return SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(OID, SBUtils.__Global.EmptyArray(), 0);
		}

        public static bool IsAlgorithmSupported(int Algorithm, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) 
		{
			if (Manager == null)
				Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
			return Manager.IsAlgorithmSupported(Algorithm, 0);
		}

        public static bool IsAlgorithmSupported(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) 
		{
			if (Manager == null)
				Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
			return Manager.IsAlgorithmSupported(OID, SBUtils.__Global.EmptyArray(), 0);
		}

        /// <summary>
        /// Reads the digest size property that the provider reports for the algorithm, decoded as
        /// an integer from offset 0 of the returned buffer. A null provider is replaced by a
        /// suitable one from the default manager.
        /// </summary>
        public static int GetDigestSizeBits(int Algorithm, TElCustomCryptoProvider CryptoProvider = null) 
		{
			if (CryptoProvider == null)
				CryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(7, Algorithm, 0, (TElCustomCryptoKey)null, (TElCPParameters)null);
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(Algorithm, 0, (byte[])SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE), 0);
		}

        public static int GetDigestSizeBits(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) 
		{
			if (CryptoProvider == null)
				CryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(7, OID, SBUtils.__Global.EmptyArray(), 0, (TElCustomCryptoKey)null, (TElCPParameters)null);
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray(), 0, (byte[])SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE), 0);
		}

        public static int GetDigestSizeBits(int Algorithm, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) 
		{
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				CryptoProvider = Manager.GetSuitableProvider(7, Algorithm, 0, (TElCustomCryptoKey)null, (TElCPParameters)null);
			}
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(Algorithm, 0, (byte[])SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE), 0);
		}

        public static int GetDigestSizeBits(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) 
		{
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				CryptoProvider = Manager.GetSuitableProvider(7, OID, SBUtils.__Global.EmptyArray(), 0, (TElCustomCryptoKey)null, (TElCPParameters)null);
			}
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray(), 0, (byte[])SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE), 0);
		}

        /// <summary>
        /// One-shot digest. The temporary object is freed in finally, so it is released even when
        /// Update or Finish throws. FreeAndNil goes through an object variable because it takes an
        /// object by reference.
        /// </summary>
        public static byte[] Hash(int Algorithm, byte[] Buffer, int Offset, int Count)
		{
			TElHashFunction HF = new TElHashFunction(Algorithm, (TElCustomCryptoProvider)null);
			try
			{
				HF.Update(Buffer, Offset, Count);
				return HF.Finish();
			}
			finally
			{
				object obj = HF;
				SBUtils.__Global.FreeAndNil(ref obj);
				HF = (TElHashFunction) (obj);
			}
		}

        public static byte[] Hash(int Algorithm, byte[] Buffer)
		{
			// A null Buffer hashes zero bytes.
			return Hash(Algorithm, Buffer, 0, (Buffer == null) ? 0 : ((Buffer).Length));
		}

        /// <summary>
        /// Keyed one-shot digest. The key material stays with the caller, because the temporary
        /// hash function's Destroy does not destroy it.
        /// </summary>
        public static byte[] Hash(int Algorithm, TElHMACKeyMaterial Key, byte[] Buffer, int Offset, int Count)
		{
			TElHashFunction HF = new TElHashFunction(Algorithm, Key);
			try
			{
				HF.Update(Buffer, Offset, Count);
				return HF.Finish();
			}
			finally
			{
				object obj = HF;
				SBUtils.__Global.FreeAndNil(ref obj);
				HF = (TElHashFunction) (obj);
			}
		}

        public static byte[] Hash(int Algorithm, TElHMACKeyMaterial Key, byte[] Buffer)
		{
			return Hash(Algorithm, Key, Buffer, 0, (Buffer == null) ? 0 : ((Buffer).Length));
		}

		/// <summary>
		/// Read from the context, so this throws when no context exists.
		/// </summary>
		public int Algorithm
		{
			get
			{
				TElHashFunction _this = this;
				return _this.GetAlgorithm();
			}

		}

		public TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				TElHashFunction _this = this;
				return _this.GetCryptoProvider();
			}

			set
			{
				TElHashFunction _this = this;
				_this.SetCryptoProvider(value);
			}

		}

		/// <summary>
		/// Assigning Key restarts the computation; see SetKey.
		/// </summary>
		public TElHMACKeyMaterial Key
		{
			get
			{
				TElHashFunction _this = this;
				return _this.GetKey();
			}

			set
			{
				TElHashFunction _this = this;
				_this.SetKey(value);
			}

		}

		/// <summary>
		/// Stored on the context, so Reset or a Key assignment, which both replace the context,
		/// discards the value; set it after them.
		/// </summary>
		public int ShakeOutputLength
		{
			get
			{
				TElHashFunction _this = this;
				return _this.GetShakeOutputLength();
			}

			set
			{
				TElHashFunction _this = this;
				_this.SetShakeOutputLength(value);
			}

		}
	}
}
