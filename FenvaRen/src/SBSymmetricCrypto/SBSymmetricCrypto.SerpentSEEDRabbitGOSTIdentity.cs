/*
 * Defines five cipher classes on TElSymmetricCrypto (Serpent, SEED, Rabbit, GOST 28147 and
 * Identity) that differ mainly in the fixed algorithm ID their default constructors hand to the
 * base. Each class pairs with a nested MetaClass singleton, returned by GetMetaClass, whose @new
 * overloads mirror the constructors so code holding only a class reference can create instances.
 * The GOST class also keeps a parameter set, S-box bytes and a key-meshing flag. Its setters copy
 * these and push them straight into a live provider context, and InitializeEncryption and
 * InitializeDecryption pack them into a parameter list each time a fresh context is requested.
 */
using System;

namespace SBSymmetricCrypto
{
	/// <summary>
	/// Adds no state of its own. Every constructor forwards to TElSymmetricCrypto, and the class
	/// only fixes the default algorithm ID 28693 and supplies its own MetaClass.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElSerpentSymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// C# prefers a parameterless constructor over overloads whose parameters are all optional,
		/// so new TElSerpentSymmetricCrypto() lands here with 28693, cmDefault and no provider.
		/// </summary>
		public TElSerpentSymmetricCrypto()
			: base(28693, TSBSymmetricCryptoMode.cmDefault, null)
		{
		}
		/// <summary>
		/// The caller's AlgID reaches the base unchanged; nothing here enforces 28693, which is
		/// only the default.
		/// </summary>
		public TElSerpentSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgID, Mode, CryptoProvider)
		{
		}
		/// <summary>
		/// Selects the algorithm by OID bytes instead of a numeric ID, forwarding them with the
		/// mode and provider as given.
		/// </summary>
		public TElSerpentSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgOID, Mode, CryptoProvider)
		{
		}
		/// <summary>
		/// The base constructor runs before this body. The assignment therefore overwrites whatever
		/// ID the base left, and any base constructor code that reads FAlgID sees the earlier
		/// value.
		/// </summary>
		public TElSerpentSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(Mode, CryptoProvider)
		{
			FAlgID = 28693;
		}
		/// <summary>
		/// The manager overloads add a provider manager and forward all four arguments unchanged.
		/// </summary>
		public TElSerpentSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(AlgID, Mode, Manager, CryptoProvider)
		{
		}
		public TElSerpentSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}
		/// <summary>
		/// Forwards only Mode, Manager and CryptoProvider. No assignment follows, so FAlgID is
		/// whatever the base sets.
		/// </summary>
		public TElSerpentSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(Mode, Manager, CryptoProvider)
		{
		}
		/// <summary>
		/// Lets code holding a TElSymmetricCrypto reference obtain the concrete MetaClass and
		/// create further instances of this same type.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElSerpentSymmetricCrypto.MetaClass.Instance;
		}
		public class MetaClass : TElSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Built once when the MetaClass type is initialised. Instance returns this same object
			/// on every call, so all Serpent instances share one MetaClass.
			/// </summary>
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass() : base()
			{
			}

			public static MetaClass Instance { get { return fInstance; } }
			/// <summary>
			/// Reports the concrete type this MetaClass produces, so callers can compare or look up
			/// types without creating an instance.
			/// </summary>
			public override Type ActualType { get { return typeof(TElSerpentSymmetricCrypto); } }
			public override object @new()
			{
				return new TElSerpentSymmetricCrypto();
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSerpentSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSerpentSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSerpentSymmetricCrypto(Mode, CryptoProvider);
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSerpentSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSerpentSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSerpentSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	/// <summary>
	/// Same layout as the Serpent class, with 28704 as the default algorithm ID.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElSEEDSymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Reached by new TElSEEDSymmetricCrypto() with no arguments, ahead of the all-optional
		/// overloads.
		/// </summary>
		public TElSEEDSymmetricCrypto()
			: base(28704, TSBSymmetricCryptoMode.cmDefault, null)
		{
		}
		public TElSEEDSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgID, Mode, CryptoProvider)
		{
		}
		public TElSEEDSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgOID, Mode, CryptoProvider)
		{
		}
		public TElSEEDSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(Mode, CryptoProvider)
		{
			// Runs after base(Mode, CryptoProvider) returns, replacing the ID the base left with
			// 28704.
			FAlgID = 28704;
		}
		public TElSEEDSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(AlgID, Mode, Manager, CryptoProvider)
		{
		}
		public TElSEEDSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}
		/// <summary>
		/// Forwards without an ID. No FAlgID assignment follows, so the base value stands.
		/// </summary>
		public TElSEEDSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(Mode, Manager, CryptoProvider)
		{
		}
		/// <summary>
		/// Returns the shared SEED MetaClass singleton rather than a new object.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElSEEDSymmetricCrypto.MetaClass.Instance;
		}
		public class MetaClass : TElSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// One instance per process, created during type initialisation and returned by
			/// Instance.
			/// </summary>
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass() : base()
			{
			}

			public static MetaClass Instance { get { return fInstance; } }
			public override Type ActualType { get { return typeof(TElSEEDSymmetricCrypto); } }
			/// <summary>
			/// Resolves to the parameterless constructor, giving 28704 and cmDefault.
			/// </summary>
			public override object @new()
			{
				return new TElSEEDSymmetricCrypto();
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSEEDSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSEEDSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSEEDSymmetricCrypto(Mode, CryptoProvider);
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSEEDSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSEEDSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSEEDSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	/// <summary>
	/// Same layout as the Serpent class, with 28705 as the default algorithm ID.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElRabbitSymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Chosen for argument-free construction, passing 28705, cmDefault and a null provider.
		/// </summary>
		public TElRabbitSymmetricCrypto()
			: base(28705, TSBSymmetricCryptoMode.cmDefault, null)
		{
		}
		public TElRabbitSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgID, Mode, CryptoProvider)
		{
		}
		public TElRabbitSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgOID, Mode, CryptoProvider)
		{
		}
		public TElRabbitSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(Mode, CryptoProvider)
		{
			// Overrides whatever ID the base constructor left, since this body runs after it.
			FAlgID = 28705;
		}
		public TElRabbitSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(AlgID, Mode, Manager, CryptoProvider)
		{
		}
		public TElRabbitSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}
		/// <summary>
		/// Leaves FAlgID to the base; only the Mode-and-provider overload above assigns 28705
		/// itself.
		/// </summary>
		public TElRabbitSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(Mode, Manager, CryptoProvider)
		{
		}
		/// <summary>
		/// Returns the shared Rabbit MetaClass singleton.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElRabbitSymmetricCrypto.MetaClass.Instance;
		}
		public class MetaClass : TElSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Created once and shared by all Rabbit instances through Instance.
			/// </summary>
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass() : base()
			{
			}

			public static MetaClass Instance { get { return fInstance; } }
			public override Type ActualType { get { return typeof(TElRabbitSymmetricCrypto); } }
			public override object @new()
			{
				return new TElRabbitSymmetricCrypto();
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRabbitSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRabbitSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRabbitSymmetricCrypto(Mode, CryptoProvider);
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRabbitSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRabbitSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRabbitSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	/// <summary>
	/// Unlike the other classes here, it holds extra cipher settings and rebuilds its provider
	/// context with them in the Initialize methods.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElGOST28147SymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Parameter-set bytes. While empty, neither the setter nor the Initialize methods pass
		/// them to the provider.
		/// </summary>
		private byte[] FParamSet;
		/// <summary>
		/// S-box bytes, sent under the PARAMETERS property key. Empty means not sent.
		/// </summary>
		private byte[] FSBoxes;
		/// <summary>
		/// Unlike the two arrays, this flag is always passed to a new context, even when false.
		/// </summary>
		private bool FUseKeyMeshing;
		/// <summary>
		/// Returns a copy, so changing the returned array cannot alter the stored value or what is
		/// later sent to the provider.
		/// </summary>
		private byte[] GetParamSet()
		{
			return SBUtils.__Global.CloneArray(FParamSet);
		}

		/// <summary>
		/// Stores a copy first, then updates a live context at once. With no context, the value
		/// waits for the next Initialize call. A null or empty value is stored but not pushed, so
		/// an existing context keeps its previous parameter set.
		/// </summary>
		private void SetParamSet(byte[] Value)
		{
			FParamSet = SBUtils.__Global.CloneArray(Value);
			if (FContext != null && ((FParamSet != null) ? FParamSet.Length : 0) > 0)
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, FParamSet);
		}

		private byte[] GetSBoxes()
		{
			return SBUtils.__Global.CloneArray(FSBoxes);
		}

		/// <summary>
		/// Same copy-then-push rules as SetParamSet, but under the PARAMETERS key.
		/// </summary>
		private void SetSBoxes(byte[] Value)
		{
			FSBoxes = SBUtils.__Global.CloneArray(Value);
			if (FContext != null && ((FSBoxes != null) ? FSBoxes.Length : 0) > 0)
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS, FSBoxes);
		}

		private bool GetUseKeyMeshing()
		{
			return FUseKeyMeshing;
		}

		/// <summary>
		/// Pushed to any live context whatever its value, encoded as a byte buffer by
		/// GetBufferFromBool.
		/// </summary>
		private void SetUseKeyMeshing(bool Value)
		{
			FUseKeyMeshing = Value;
			if (FContext != null)
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, SBCryptoProvUtils.__Global.GetBufferFromBool(FUseKeyMeshing));
		}

		/// <summary>
		/// After the base reset, sets both arrays to empty and the flag to false, so the Initialize
		/// methods add only the key-meshing entry until a setter fills an array.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			FParamSet = SBUtils.__Global.EmptyArray();
			FSBoxes = SBUtils.__Global.EmptyArray();
			FUseKeyMeshing = false;
		}

		/// <summary>
		/// Skips all work once FDisposed is set. The arrays are dropped only when Disposing is
		/// true, and the finally makes base.Dispose run even if clearing them throws.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (!FDisposed)
			{
				try
				{
					if (Disposing)
					{
						FParamSet = null;
						FSBoxes = null;
					}
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}
		/// <summary>
		/// Argument-free GOST instance with ID 28707, cmDefault and no provider.
		/// </summary>
		public TElGOST28147SymmetricCrypto()
			: base(28707, TSBSymmetricCryptoMode.cmDefault, null)
		{
		}
		public TElGOST28147SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgID, Mode, CryptoProvider)
		{
		}
		public TElGOST28147SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgOID, Mode, CryptoProvider)
		{
		}
		public TElGOST28147SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(Mode, CryptoProvider)
		{
			// Runs after the base constructor, so 28707 replaces whatever ID the base left.
			FAlgID = 28707;
		}
		public TElGOST28147SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(AlgID, Mode, Manager, CryptoProvider)
		{
		}
		public TElGOST28147SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}
		public TElGOST28147SymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(Mode, Manager, CryptoProvider)
		{
		}
		/// <summary>
		/// Builds a new encryption context from scratch. The old context goes back to its own
		/// provider, a parameter list is filled from the GOST fields, and the chosen provider is
		/// asked for a new context. The release happens before the key check, so it takes place
		/// even when the call then throws.
		/// </summary>
		public override void InitializeEncryption()
		{
			if (FContext != null && FContext.CryptoProvider != null)
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			if (FKeyMaterial == null)
				throw new EElSymmetricCryptoError("Key material is not set");
			// Only non-empty arrays are added. For example, with SBoxes set and ParamSet left
			// empty, the list holds two entries: PARAMETERS and key meshing.
			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			if (((FParamSet != null) ? FParamSet.Length : 0) > 0)
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, FParamSet);
			if (((FSBoxes != null) ? FSBoxes.Length : 0) > 0)
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS, FSBoxes);
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, SBCryptoProvUtils.__Global.GetBufferFromBool(FUseKeyMeshing));
			try
			{
				// A null or empty FAlgOID selects the numeric path. FAlgOID = null gives length 0,
				// so EncryptInit gets FAlgID. Any OID bytes take precedence over the ID, and on
				// that path an empty array is sent as the algorithm parameters.
				if (((FAlgOID != null) ? FAlgOID.Length : 0) == 0)
					FContext = GetSuitableCryptoProvider().EncryptInit(FAlgID, __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, Params, null, null);
				else
					FContext = GetSuitableCryptoProvider().EncryptInit(FAlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, Params, null, null);
				// Set inside the try, so padding is applied only when EncryptInit returned without
				// throwing.
				FContext.Padding = __Global.ConvertSymmetricCipherPadding(FPadding);
			}
			finally
			{
				// FreeAndNil takes a ref argument typed object, and C# needs a ref argument of
				// exactly that type. Hence the object local and the cast back. Being in finally,
				// the list is freed whether or not the provider call succeeded.
				object ParamsObj = Params;
				SBUtils.__Global.FreeAndNil(ref ParamsObj);
				Params = (SBCryptoProv.TElCPParameters)ParamsObj;
			}
		}

		/// <summary>
		/// Same release-first order, key check and parameter list as InitializeEncryption, but it
		/// asks the provider for a decryption context.
		/// </summary>
		public override void InitializeDecryption()
		{
			if (FContext != null && FContext.CryptoProvider != null)
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			if (FKeyMaterial == null)
				throw new EElSymmetricCryptoError("Key material is not set");
			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			if (((FParamSet != null) ? FParamSet.Length : 0) > 0)
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, FParamSet);
			if (((FSBoxes != null) ? FSBoxes.Length : 0) > 0)
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS, FSBoxes);
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, SBCryptoProvUtils.__Global.GetBufferFromBool(FUseKeyMeshing));
			try
			{
				// Same choice as for encryption: OID bytes win when present, otherwise FAlgID is
				// used.
				if (((FAlgOID != null) ? FAlgOID.Length : 0) == 0)
					FContext = GetSuitableCryptoProvider().DecryptInit(FAlgID, __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, Params, null, null);
				else
					FContext = GetSuitableCryptoProvider().DecryptInit(FAlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, Params, null, null);
			}
			finally
			{
				// Frees the parameter list through an object-typed local, as FreeAndNil's ref
				// parameter requires.
				object ParamsObj = Params;
				SBUtils.__Global.FreeAndNil(ref ParamsObj);
				Params = (SBCryptoProv.TElCPParameters)ParamsObj;
			}
			// Here padding is set after the finally, once Params is already freed. If DecryptInit
			// throws, this line is skipped.
			FContext.Padding = __Global.ConvertSymmetricCipherPadding(FPadding);
		}

		/// <summary>
		/// Assigning any of these three properties on an initialised object also changes the live
		/// context, through the setters above.
		/// </summary>
		public byte[] ParamSet { get { return GetParamSet(); } set { SetParamSet(value); } }
		public byte[] SBoxes { get { return GetSBoxes(); } set { SetSBoxes(value); } }
		public bool UseKeyMeshing { get { return GetUseKeyMeshing(); } set { SetUseKeyMeshing(value); } }
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElGOST28147SymmetricCrypto.MetaClass.Instance;
		}
		public class MetaClass : TElSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Single shared instance, created during type initialisation.
			/// </summary>
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass() : base()
			{
			}

			public static MetaClass Instance { get { return fInstance; } }
			public override Type ActualType { get { return typeof(TElGOST28147SymmetricCrypto); } }
			/// <summary>
			/// Resolves to the parameterless constructor, giving 28707 and cmDefault.
			/// </summary>
			public override object @new()
			{
				return new TElGOST28147SymmetricCrypto();
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(Mode, CryptoProvider);
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	/// <summary>
	/// Pass-through cipher. The default-style constructors always use algorithm ID 28682, whatever
	/// AlgID or AlgOID is passed.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElIdentitySymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Gives 28682 with cmDefault and no provider when no arguments are passed.
		/// </summary>
		public TElIdentitySymmetricCrypto()
			: base(28682, TSBSymmetricCryptoMode.cmDefault, null)
		{

		}
		/// <summary>
		/// AlgID is not used. The base always receives 28682 and the given provider.
		/// </summary>
		public TElIdentitySymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(28682, Mode, CryptoProvider)
		{
		}
		/// <summary>
		/// The OID bytes are not forwarded either; the base only receives 28682, the mode and the
		/// provider.
		/// </summary>
		public TElIdentitySymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(28682, Mode, CryptoProvider)
		{
		}
		/// <summary>
		/// Passes 28682 straight into the base call instead of assigning FAlgID afterwards, as the
		/// other classes in this file do.
		/// </summary>
		public TElIdentitySymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(28682, Mode, CryptoProvider)
		{
		}
		/// <summary>
		/// The manager overloads forward AlgID or AlgOID unchanged, so they can produce an instance
		/// with an ID other than 28682.
		/// </summary>
		public TElIdentitySymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(AlgID, Mode, Manager, CryptoProvider)
		{
		}
		public TElIdentitySymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}
		/// <summary>
		/// Forwards no ID, so FAlgID is whatever the base sets.
		/// </summary>
		public TElIdentitySymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(Mode, Manager, CryptoProvider)
		{
		}
		/// <summary>
		/// Returns the shared Identity MetaClass singleton.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElIdentitySymmetricCrypto.MetaClass.Instance;
		}
		public class MetaClass : TElSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Created once and shared through Instance.
			/// </summary>
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass() : base()
			{
			}

			public static MetaClass Instance { get { return fInstance; } }
			public override Type ActualType { get { return typeof(TElIdentitySymmetricCrypto); } }
			public override object @new()
			{
				return new TElIdentitySymmetricCrypto();
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElIdentitySymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElIdentitySymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElIdentitySymmetricCrypto(Mode, CryptoProvider);
			}

			/// <summary>
			/// Reaches the manager constructor, so the AlgID given here reaches the base unchanged.
			/// </summary>
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElIdentitySymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElIdentitySymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElIdentitySymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}
}
