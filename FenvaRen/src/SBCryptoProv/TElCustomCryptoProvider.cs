/*
 * Defines an abstract base for crypto providers that turns caller requests into calls on a small
 * set of abstract primitives. The one-shot Encrypt, Decrypt, Sign, Verify, VerifyDetached and Hash
 * methods each follow the same order: an Init call creates a context, Update and then Final run on
 * it, and ReleaseCryptoContext runs in a finally block. Each instance gets 16 random bytes at
 * construction, and OwnsObject matches keys, key containers and objects against them. A nested
 * MetaClass singleton sends the default-provider setting to SBCryptoProvDefault.
 */
using System;
namespace SBCryptoProv
{
	/// <summary>
	/// An empty subclass of __Global that adds no members.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}
	
	/// <summary>
	/// Adds nothing to TElRelativeDistinguishedName, so every Params argument below has that type's
	/// shape.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElCPParameters : SBRDN.TElRelativeDistinguishedName
	{
	}
	
	[System.ComponentModel.ToolboxItem(false)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public abstract class TElCustomCryptoProvider : SBUtils.TSBControlBase
	{
		/// <summary>
		/// Class-level handle for the provider type. One shared instance is built in the static
		/// constructor and reached through Instance, and the outer class's static SetAsDefault and
		/// DoSetAsDefault call through it.
		/// </summary>
		public class MetaClass
		{
			internal static readonly MetaClass fInstance;
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			/// <summary>
			/// The base metaclass reports the abstract provider type itself.
			/// </summary>
			public virtual Type ActualType
			{
				get
				{
					return typeof(TElCustomCryptoProvider);
				}
			}
			
			/// <summary>
			/// Hands the given metaclass to SBCryptoProvDefault as the default provider type.
			/// </summary>
			internal protected virtual void DoSetAsDefault(MetaClass Value)
			{
				SBCryptoProvDefault.__Global.SetDefaultCryptoProviderType(Value);
			}
			
			public virtual object @new()
			{
				throw (new Exception("abstract method"));
			}
			
			public virtual object @new(TElCustomCryptoProviderOptions Options)
			{
				throw (new Exception("abstract method"));
			}
			
			/// <summary>
			/// Registers the shared Instance singleton, not the receiver, through DoSetAsDefault.
			/// </summary>
			public virtual void SetAsDefault()
			{
				DoSetAsDefault(Instance);
			}
		}
		
		
		/// <summary>
		/// Plain field behind CryptoProviderManager; setting it stores the reference and does
		/// nothing else.
		/// </summary>
		internal protected TElCustomCryptoProviderManager FCryptoProviderManager;
		/// <summary>
		/// 16 random bytes filled in by both constructors; OwnsObject compares an object's
		/// FOwnerUniqueID with them to decide ownership.
		/// </summary>
		internal protected byte[] FUniqueID;
		/// <summary>
		/// Multicast delegates built by the OnCreateObject and OnDestroyObject accessors; null
		/// while no handler is attached.
		/// </summary>
		protected TSBCryptoProviderObjectEvent FOnCreateObject;
		protected TSBCryptoProviderObjectEvent FOnDestroyObject;
		protected SBMath.TSBMathProgressFunc FOnProgress;
		/// <summary>
		/// Owned by the provider: built by CreateOptions in the constructors and freed in Destroy.
		/// </summary>
		protected TElCustomCryptoProviderOptions FOptions;
		
		/// <summary>
		/// Both constructors set this to true; the property only stores and returns it.
		/// </summary>
		protected bool FEnabled;
		
		public TElCustomCryptoProviderOptions Options
		{
			get
			{
				return FOptions;
			}
		}
		
		public bool Enabled
		{
			get
			{
				return FEnabled;
			}
			set
			{
				FEnabled = value;
			}
		}
		
		public TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				FCryptoProviderManager = value;
			}
		}
		
		/// <summary>
		/// Raises OnCreateObject with this provider as sender; the null check makes it a no-op when
		/// no handler is attached.
		/// </summary>
		protected void DoCreateObject(object Obj)
		{
			if (FOnCreateObject != null)
				FOnCreateObject(this, Obj);
		}
		
		protected void DoDestroyObject(object Obj)
		{
			if (FOnDestroyObject != null)
				FOnDestroyObject(this, Obj);
		}
		
		/// <summary>
		/// Static entry point that forwards to the singleton metaclass's instance DoSetAsDefault.
		/// </summary>
		internal protected static void DoSetAsDefault(MetaClass Value)
		{
			TElCustomCryptoProvider.MetaClass.fInstance.DoSetAsDefault(Value);
		}
		
		/// <summary>
		/// Factory hook so a subclass can supply a derived options type. It is called from the base
		/// constructors, so an override runs before the subclass constructor body has run.
		/// </summary>
		protected virtual TElCustomCryptoProviderOptions CreateOptions()
		{
			return new TElCustomCryptoProviderOptions();
		}
		
		/// <summary>
		/// Order matters: options exist before Init runs, and the unique ID is sized and filled
		/// before Init, so an Init override can rely on both.
		/// </summary>
		public TElCustomCryptoProvider() : base()
		{
			FOptions = CreateOptions();
			FEnabled = true;
			
			// SetLength sizes the ID to 16 bytes, then SBRndGenerate fills the whole array; the
			// null test only guards the length expression.
			SBUtils.__Global.SetLength(ref FUniqueID, 16);
			SBRandom.__Global.SBRndGenerate(FUniqueID, 0, FUniqueID == null ? 0 : ((System.Array) FUniqueID).Length);
			Init();

			FDisposed = false;
		}
		
		/// <summary>
		/// Copies the caller's options into a freshly created instance with Assign instead of
		/// keeping the caller's object, so Destroy frees only the provider's own copy.
		/// CreateOptions must not return null, or Assign fails.
		/// </summary>
		public TElCustomCryptoProvider(TElCustomCryptoProviderOptions Options) : base()
		{
			FOptions = CreateOptions();
			FOptions.Assign(Options);
			FEnabled = true;
			
			SBUtils.__Global.SetLength(ref FUniqueID, 16);
			SBRandom.__Global.SBRndGenerate(FUniqueID, 0, FUniqueID == null ? 0 : ((System.Array) FUniqueID).Length);
			Init();
			
			FDisposed = false;
		}
		
		/// <summary>
		/// Deinit runs first, while options are still present, and then the options are freed
		/// before the base class is torn down.
		/// </summary>
		public override void  Destroy()
		{
			Deinit();
			
			// The options go through an object-typed temporary because a ref argument must match
			// the parameter type exactly; afterwards FOptions takes whatever value FreeAndNil
			// leaves in the temporary.
			object TempObject = FOptions;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			FOptions = (TElCustomCryptoProviderOptions) TempObject;

			base.Destroy();
		}
		
		/// <summary>
		/// Empty hook called at the end of both constructors; subclasses set up provider resources
		/// here.
		/// </summary>
		public virtual void  Init()
		{
		}
		
		/// <summary>
		/// Empty hook called first in Destroy to mirror Init.
		/// </summary>
		public virtual void  Deinit()
		{
		}
		
		/// <summary>
		/// Static shortcut that registers the base metaclass singleton as the default.
		/// </summary>
		public static void  SetAsDefault()
		{
			TElCustomCryptoProvider.MetaClass.fInstance.SetAsDefault();
		}
		
		/// <summary>
		/// The base class cannot produce an instance; a subclass must override this, and Clone, for
		/// them to work.
		/// </summary>
		public virtual TElCustomCryptoProvider GetDefaultInstance()
		{
			throw new EElCryptoProviderError(88086, "Failed to instantiate the type");
		}
		
		public virtual TElCustomCryptoProvider Clone()
		{
			throw new EElCryptoProviderError(88086, "Failed to instantiate the type");
		}
		
		/// <summary>
		/// Both IsAlgorithmSupported overloads and both IsOperationSupported overloads return false
		/// in the base, so a subclass that does not override them reports no support at all.
		/// </summary>
		public virtual bool IsAlgorithmSupported(int Algorithm, int Mode)
		{
			return false;
		}
		
		public virtual bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode)
		{
			return false;
		}
		
		public virtual bool IsOperationSupported(int Operation, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
		{
			return false;
		}
		
		public virtual bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
		{
			return false;
		}
		
		/// <summary>
		/// The base knows no algorithms; the error message includes the numeric algorithm, and the
		/// OID overload formats the OID with OIDToStr.
		/// </summary>
		public virtual byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
		{
			throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
		}
		
		public virtual byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
		{
			throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		}
		
		/// <summary>
		/// The base throws for every property ID, whatever Default is; the ID is shown in the
		/// message through BinaryToString.
		/// </summary>
		public virtual byte[] GetProviderProp(byte[] PropID, byte[] Default =  null)
		{
			throw new EElCryptoProviderError(88082, "Unsupported property ({0})", SBUtils.__Global.BinaryToString(PropID));
		}
		
		public virtual void  SetProviderProp(byte[] PropID, byte[] Value)
		{
			throw new EElCryptoProviderError(88082, "Unsupported property ({0})", SBUtils.__Global.BinaryToString(PropID));
		}
		
		/// <summary>
		/// OutSize is in/out. With a null OutBuffer it only receives an estimate. Otherwise it
		/// gives the free space on entry and the bytes written on return. Example: OutStartIndex
		/// 10, OutSize 64; Update writes 48, so Index becomes 58 and Final is offered 16; Final
		/// writes 8, and OutSize returns 8 + 48 = 56.
		/// </summary>
		public virtual void  Encrypt(int Algorithm, int Mode, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, 
            int OutStartIndex, ref int OutSize, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null)
		{
			TElCustomCryptoContext Context = EncryptInit(Algorithm, Mode, Key, Params, null, null);
			try
			{
				// Size query: nothing is encrypted and EstimateOutputSize(InSize) is returned
				// through OutSize, so callers can size the buffer and call again.
				if (OutBuffer == null)
					OutSize = (int) Context.EstimateOutputSize(InSize);
				else
				{
					int Index = OutStartIndex;
					// Update is offered the whole capacity; it must report back how much it
					// actually wrote, which moves the write position for Final.
					int UpdateSize = OutSize;
					EncryptUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, Index, ref UpdateSize, Params, null, null);
					Index += UpdateSize;
					OutSize -= UpdateSize;
					EncryptFinal(Context, ref OutBuffer, Index, ref OutSize, Params, null, null);
					// Final overwrote OutSize with its own count, so adding Update's count gives
					// the total written.
					OutSize += UpdateSize;
				}
			}
			finally
			{
				// The context is released even when Init succeeded but Update or Final threw.
				ReleaseCryptoContext(ref Context);
			}
		}
		
		/// <summary>
		/// Same flow as the numeric-algorithm overload, with the algorithm named by OID and
		/// parameters.
		/// </summary>
		public virtual void  Encrypt(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, 
            int OutStartIndex, ref int OutSize, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null)
		{
			TElCustomCryptoContext Context = EncryptInit(AlgOID, AlgParams, Mode, Key, Params, null, null);
			try
			{
				if (OutBuffer == null)
					OutSize = (int) Context.EstimateOutputSize(InSize);
				else
				{
					int Index = OutStartIndex;
					int UpdateSize = OutSize;
					EncryptUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, Index, ref UpdateSize, Params, null, null);
					Index += UpdateSize;
					OutSize -= UpdateSize;
					EncryptFinal(Context, ref OutBuffer, Index, ref OutSize, Params, null, null);
					OutSize += UpdateSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		/// <summary>
		/// Same size-query and Update/Final bookkeeping as Encrypt, using the Decrypt primitives.
		/// </summary>
		public virtual void  Decrypt(int Algorithm, int Mode, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, 
            int OutStartIndex, ref int OutSize, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null)
		{
			TElCustomCryptoContext Context = DecryptInit(Algorithm, Mode, Key, Params, null, null);
			try
			{
				if (OutBuffer == null)
					OutSize = (int) Context.EstimateOutputSize(InSize);
				else
				{
					int Index = OutStartIndex;
					int UpdateSize = OutSize;
					DecryptUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, Index, ref UpdateSize, Params, null, null);
					Index += UpdateSize;
					OutSize -= UpdateSize;
					DecryptFinal(Context, ref OutBuffer, Index, ref OutSize, Params, null, null);
					OutSize += UpdateSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		public virtual void  Decrypt(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, 
            int OutStartIndex, ref int OutSize, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null)
		{
			TElCustomCryptoContext Context = DecryptInit(AlgOID, AlgParams, Mode, Key, Params, null, null);
			try
			{
				if (OutBuffer == null)
					OutSize = (int) Context.EstimateOutputSize(InSize);
				else
				{
					int Index = OutStartIndex;
					int UpdateSize = OutSize;
					DecryptUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, Index, ref UpdateSize, Params, null, null);
					Index += UpdateSize;
					OutSize -= UpdateSize;
					DecryptFinal(Context, ref OutBuffer, Index, ref OutSize, Params, null, null);
					OutSize += UpdateSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		/// <summary>
		/// Detached reaches only SignInit; the Update/Final bookkeeping matches Encrypt, so OutSize
		/// returns the total signature output.
		/// </summary>
		public virtual void  Sign(int Algorithm, TElCustomCryptoKey Key, bool Detached, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, 
            int OutStartIndex, ref int OutSize, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null)
		{
			TElCustomCryptoContext Context = SignInit(Algorithm, Key, Detached, Params, null, null);
			try
			{
				if (OutBuffer == null)
					OutSize = (int) Context.EstimateOutputSize(InSize);
				else
				{
					int Index = OutStartIndex;
					int UpdateSize = OutSize;
					SignUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, Index, ref UpdateSize, Params, null, null);
					Index += UpdateSize;
					OutSize -= UpdateSize;
					SignFinal(Context, ref OutBuffer, Index, ref OutSize, Params, null, null);
					OutSize += UpdateSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		public virtual void  Sign(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, bool Detached, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, 
            int OutStartIndex, ref int OutSize, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null)
		{
			TElCustomCryptoContext Context = SignInit(AlgOID, AlgParams, Key, Detached, Params, null, null);
			try
			{
				if (OutBuffer == null)
					OutSize = (int) Context.EstimateOutputSize(InSize);
				else
				{
					int Index = OutStartIndex;
					int UpdateSize = OutSize;
					SignUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, Index, ref UpdateSize, Params, null, null);
					Index += UpdateSize;
					OutSize -= UpdateSize;
					SignFinal(Context, ref OutBuffer, Index, ref OutSize, Params, null, null);
					OutSize += UpdateSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		/// <summary>
		/// Returns the int produced by VerifyFinal. VerifyInit receives no separate signature
		/// buffer (null, 0, 0), unlike VerifyDetached, which passes SigBuffer there.
		/// </summary>
		public virtual int Verify(int Algorithm, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, 
            int OutStartIndex, ref int OutSize, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null)
		{
			TElCustomCryptoContext Context = VerifyInit(Algorithm, Key, null, 0, 0, Params, null, null);
			int Result;
			try
			{
				if (OutBuffer == null)
				{
					OutSize = (int) Context.EstimateOutputSize(InSize);
					// In size-query mode nothing is verified and the fixed value 3 is returned
					// alongside the estimate.
					Result = 3;
				}
				else
				{
					int Index = OutStartIndex;
					int UpdateSize = OutSize;
					VerifyUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, Index, ref UpdateSize, Params, null, null);
					Index += UpdateSize;
					OutSize -= UpdateSize;
					// The result is taken from VerifyFinal before its size is added to UpdateSize,
					// so OutSize still ends as the total written.
					Result = VerifyFinal(Context, ref OutBuffer, Index, ref OutSize, Params, null, null);
					OutSize += UpdateSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
			return Result;
		}
		
		public virtual int Verify(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, 
            int OutStartIndex, ref int OutSize, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null)
		{
			TElCustomCryptoContext Context = VerifyInit(AlgOID, AlgParams, Key, null, 0, 0, Params, null, null);
			int Result;
			try
			{
				if (OutBuffer == null)
				{
					OutSize = (int) Context.EstimateOutputSize(InSize);
					Result = 3;
				}
				else
				{
					int Index = OutStartIndex;
					int UpdateSize = OutSize;
					VerifyUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, Index, ref UpdateSize, Params, null, null);
					Index += UpdateSize;
					OutSize -= UpdateSize;
					Result = VerifyFinal(Context, ref OutBuffer, Index, ref OutSize, Params, null, null);
					OutSize += UpdateSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
			return Result;
		}
		
		/// <summary>
		/// The signature goes to VerifyInit and no output is collected: Update and Final get a null
		/// buffer at index 0 with size 0, and the result comes from VerifyFinal.
		/// </summary>
		public virtual int VerifyDetached(int Algorithm, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, byte[] SigBuffer, int SigStartIndex, 
            int SigSize, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null)
		{
			byte[] Buffer = null;
			TElCustomCryptoContext Context = VerifyInit(Algorithm, Key, SigBuffer, SigStartIndex, SigSize, Params, null, null);
			try
			{
				int Size = 0;
				VerifyUpdate(Context, InBuffer, InStartIndex, InSize, ref Buffer, 0, ref Size, Params, null, null);
				// Reset because VerifyUpdate may have changed Size through ref, and Final must
				// again be offered zero space.
				Size = 0;
				return VerifyFinal(Context, ref Buffer, 0, ref Size, Params, null, null);
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		public virtual int VerifyDetached(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, byte[] SigBuffer, 
            int SigStartIndex, int SigSize, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null)
		{
			byte[] Buffer = null;
			TElCustomCryptoContext Context = VerifyInit(AlgOID, AlgParams, Key, SigBuffer, SigStartIndex, SigSize, Params, null, null);
			try
			{
				int Size = 0;
				VerifyUpdate(Context, InBuffer, InStartIndex, InSize, ref Buffer, 0, ref Size, Params, null, null);
				Size = 0;
				return VerifyFinal(Context, ref Buffer, 0, ref Size, Params, null, null);
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		/// <summary>
		/// Runs the whole buffer through one HashUpdate; the HashFinal result is passed through
		/// CloneArray and returned before the finally block releases the context.
		/// </summary>
		public virtual byte[] Hash(int Algorithm, TElCustomCryptoKey Key, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params =  null, 
            SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null)
		{
			TElCustomCryptoContext Context = HashInit(Algorithm, Key, Params, null, null);
			try
			{
				HashUpdate(Context, Buffer, StartIndex, Size, Params, null, null);
				return SBUtils.__Global.CloneArray(HashFinal(Context, Params, null, null));
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		/// <summary>
		/// OID form of Hash with the same Init, Update, Final and release order.
		/// </summary>
		public virtual byte[] Hash(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params =  null, 
            SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null)
		{
			TElCustomCryptoContext Context = HashInit(AlgOID, AlgParams, Key, Params, null, null);
			try
			{
				HashUpdate(Context, Buffer, StartIndex, Size, Params, null, null);
				return SBUtils.__Global.CloneArray(HashFinal(Context, Params, null, null));
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		/// <summary>
		/// From here on the members are abstract primitives each provider implements; the one-shot
		/// helpers above are built only from them.
		/// </summary>
		public abstract int GetAlgorithmClass(int Algorithm);
		
		public abstract int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams);
		
		public abstract TElCustomCryptoKey CreateKey(int Algorithm, int Mode, TElCPParameters Params =  null);
		
		public abstract TElCustomCryptoKey CreateKey(byte[] AlgOID, byte[] AlgParams, TElCPParameters Params =  null);
		
		public abstract TElCustomCryptoKey CloneKey(TElCustomCryptoKey Key);
		
		/// <summary>
		/// Key, object and container release and delete calls take the reference by ref, so an
		/// implementation can change the caller's variable.
		/// </summary>
		public abstract void ReleaseKey(ref TElCustomCryptoKey Key);
		
		public abstract void DeleteKey(ref TElCustomCryptoKey Key);
		
		/// <summary>
		/// Turns an encrypted key blob, named by its own OID and parameters, into a key object
		/// using Key and the target algorithm identifiers.
		/// </summary>
		public abstract TElCustomCryptoKey DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams, TElCustomCryptoKey Key, 
            byte[] KeyAlgOID, byte[] KeyAlgParams, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		public abstract TElCustomCryptoObject CreateObject(TElCPParameters Params =  null);
		
		public abstract TElCustomCryptoObject CloneObject(TElCustomCryptoObject Obj);
		
		public abstract void ReleaseObject(ref TElCustomCryptoObject Obj);
		
		public abstract void DeleteObject(ref TElCustomCryptoObject Obj);

		public abstract TElCustomCryptoKeyContainer CreateKeyContainer(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null);

        public abstract TElCustomCryptoKeyContainer OpenKeyContainer(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null);

		public abstract void ReleaseKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer);

		public abstract void DeleteKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer);
		
		/// <summary>
		/// Fills IDList and returns an int; the second overload limits the listing with StartIndex
		/// and MaxCount.
		/// </summary>
		public abstract int ListKeyContainers(SBStringList.TElStringList IDList, TElCPParameters Params =  null);
		
		public abstract int ListKeyContainers(SBStringList.TElStringList IDList, int StartIndex, int MaxCount, TElCPParameters Params =  null);
		
		/// <summary>
		/// Each Init returns a context that must later go to ReleaseCryptoContext; the helpers
		/// above do this in finally blocks.
		/// </summary>
		public abstract TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params =  null, 
            SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		public abstract TElCustomCryptoContext EncryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params =  null, 
            SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		public abstract TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params =  null, 
            SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		public abstract TElCustomCryptoContext DecryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params =  null, 
            SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		public abstract TElCustomCryptoContext SignInit(int Algorithm, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params =  null, 
            SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		public abstract TElCustomCryptoContext SignInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params =  null, 
            SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		/// <summary>
		/// SigBuffer, SigStartIndex and SigSize carry a separate signature; the one-shot Verify
		/// passes null, 0 and 0 here.
		/// </summary>
		public abstract TElCustomCryptoContext VerifyInit(int Algorithm, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, 
            TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		public abstract TElCustomCryptoContext VerifyInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, 
            TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		/// <summary>
		/// The helpers rely on this contract: OutSize enters as the space available from
		/// OutStartIndex and leaves as the bytes written, and OutBuffer is passed by ref.
		/// </summary>
		public abstract void EncryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, 
            int OutStartIndex, ref int OutSize, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		public abstract void DecryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, 
            int OutStartIndex, ref int OutSize, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		public abstract void SignUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, 
            ref int OutSize, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		public abstract void VerifyUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, 
            ref int OutSize, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		/// <summary>
		/// Final calls follow the same Size in/out rule; VerifyFinal also returns the verification
		/// result.
		/// </summary>
		public abstract void EncryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params =  null, 
            SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		public abstract void DecryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params =  null, 
            SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		public abstract void SignFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params =  null, 
            SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		public abstract int VerifyFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params =  null, 
            SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		public abstract TElCustomCryptoContext HashInit(int Algorithm, TElCustomCryptoKey Key, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, 
            object ProgressData =  null);
		
		public abstract TElCustomCryptoContext HashInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, TElCPParameters Params =  null, 
            SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		/// <summary>
		/// Returns the digest as a new array; the Hash helpers pass it through CloneArray before
		/// releasing the context.
		/// </summary>
		public abstract byte[] HashFinal(TElCustomCryptoContext Context, TElCPParameters Params =  null, SBUtils.TSBProgressFunc ProgressFunc =  null, 
            object ProgressData =  null);
		
		public abstract void HashUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params =  null, 
            SBUtils.TSBProgressFunc ProgressFunc =  null, object ProgressData =  null);
		
		/// <summary>
		/// Takes the context by ref; the helpers call it exactly once per Init, in finally.
		/// </summary>
		public abstract void ReleaseCryptoContext(ref TElCustomCryptoContext Context);
		
		/// <summary>
		/// Random primitives: RandomInit takes base data and Params, RandomSeed adds data, and
		/// RandomGenerate either fills a buffer range or returns an int bounded by MaxValue.
		/// </summary>
		public abstract void RandomInit(byte[] BaseData, int BaseStartIndex, int BaseDataSize, TElCPParameters Params =  null);
		
		public abstract void RandomSeed(byte[] Data, int DataStartIndex, int DataSize);
		
		public abstract void RandomGenerate(ref byte[] Buffer, int StartIndex, int Size);
		
		public abstract int RandomGenerate(int MaxValue);
		
		/// <summary>
		/// Combine and Remove rebuild the delegate chain; removing the last handler leaves
		/// FOnCreateObject null, which DoCreateObject checks.
		/// </summary>
		public event TSBCryptoProviderObjectEvent OnCreateObject
		{
			add
			{
				FOnCreateObject = System.Delegate.Combine(FOnCreateObject, value) as TSBCryptoProviderObjectEvent;
			}
			
			remove
			{
				FOnCreateObject = System.Delegate.Remove(FOnCreateObject, value) as TSBCryptoProviderObjectEvent;
			}
		}
		
		/// <summary>
		/// Same accessor pattern for FOnDestroyObject, which DoDestroyObject raises.
		/// </summary>
		public event TSBCryptoProviderObjectEvent OnDestroyObject
		{
			add
			{
				FOnDestroyObject = System.Delegate.Combine(FOnDestroyObject, value) as TSBCryptoProviderObjectEvent;
			}
			
			remove
			{
				FOnDestroyObject = System.Delegate.Remove(FOnDestroyObject, value) as TSBCryptoProviderObjectEvent;
			}
		}
		
		/// <summary>
		/// True only for a key, key container or crypto object whose FOwnerUniqueID equals this
		/// provider's FUniqueID (CompareArrays returns 0); any other object yields false. Ownership
		/// depends on the 16 random bytes differing between providers.
		/// </summary>
		public virtual bool OwnsObject(object Obj)
		{
			return ((Obj is TElCustomCryptoKey) && SBUtils.__Global.CompareArrays((Obj as TElCustomCryptoKey).FOwnerUniqueID, FUniqueID) == 0) 
                || ((Obj is TElCustomCryptoKeyContainer) 
                && (SBUtils.__Global.CompareArrays((Obj as TElCustomCryptoKeyContainer).FOwnerUniqueID, FUniqueID) == 0))
                || ((Obj is TElCustomCryptoObject) && (SBUtils.__Global.CompareArrays((Obj as TElCustomCryptoObject).FOwnerUniqueID, FUniqueID) == 0));
		}

		/// <summary>
		/// Returns the base metaclass singleton; a subclass must override this to report its own
		/// metaclass.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return TElCustomCryptoProvider.MetaClass.fInstance;
		}
	}
}
