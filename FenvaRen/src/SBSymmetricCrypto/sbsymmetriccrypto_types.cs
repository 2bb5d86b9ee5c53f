/*
 * Defines six concrete symmetric cipher classes on TElSymmetricCrypto. Each one supplies a fixed
 * default algorithm identifier and passes every constructor through to a matching base
 * constructor. Each class also nests a MetaClass with one shared instance, returned by
 * GetMetaClass, that works as a factory: ActualType reports the concrete type, and each @new
 * overload builds an object through the matching constructor. Code that holds only a base-class
 * reference can therefore create more objects of the same concrete kind. Only the RC4 class adds
 * state of its own: a keystream skip count that Init resets to zero. One of its constructors also
 * forces cmDefault mode.
 */
using System;

namespace SBSymmetricCrypto
{
	/// <summary>
	/// Ties the base cipher machinery to the default identifier 28691. The parameterless and
	/// mode-only constructors install it, while the AlgID and AlgOID overloads pass the caller's
	/// value through unchanged.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElCAST128SymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// The cast gives the null a static type, so overload resolution binds it to the provider
		/// parameter. A plain new TElCAST128SymmetricCrypto() call lands here, not on the
		/// all-optional mode constructor, because C# prefers the candidate that needs no default
		/// arguments filled in.
		/// </summary>
		public TElCAST128SymmetricCrypto() : 
				base(28691, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// Accepts any numeric identifier; nothing in this constructor compares it with the class's
		/// default 28691.
		/// </summary>
		public TElCAST128SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(AlgID, Mode, CryptoProvider)
		{
		}

		/// <summary>
		/// Selects the algorithm by object identifier bytes instead of a numeric ID, handing the
		/// array to the matching base constructor.
		/// </summary>
		public TElCAST128SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(AlgOID, Mode, CryptoProvider)
		{
		}

		/// <summary>
		/// The base overload called here takes no algorithm ID, so the ID is written in the body
		/// instead.
		/// </summary>
		public TElCAST128SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(Mode, CryptoProvider)
		{
			// Runs after the base constructor body has finished, as C# always runs the base
			// constructor first, so base-constructor logic sees FAlgID before this value lands.
			FAlgID = 28691;
		}

		/// <summary>
		/// Manager variant: Mode and CryptoProvider have no defaults here, so callers must supply
		/// all four arguments.
		/// </summary>
		public TElCAST128SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(AlgID, Mode, Manager, CryptoProvider)
		{
		}

		public TElCAST128SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Unlike the two-argument mode constructor, this body assigns no algorithm ID, leaving
		/// FAlgID as the base constructor set it.
		/// </summary>
		public TElCAST128SymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Virtual hook that returns this class's shared MetaClass, so a caller holding a
		/// TElSymmetricCrypto reference gets the factory for TElCAST128SymmetricCrypto rather than
		/// the base one.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElCAST128SymmetricCrypto.MetaClass.fInstance;
		}

		/// <summary>
		/// The new modifier hides the inherited MetaClass name inside this class. The type still
		/// derives from the base metaclass, so it can be returned wherever that is expected.
		/// </summary>
		public new class MetaClass : TElSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// The one shared factory instance, assigned by the static constructor and read by
			/// Instance and GetMetaClass.
			/// </summary>
			internal static readonly MetaClass fInstance;

            /// <summary>
            /// Public, so further MetaClass objects can be built; this class itself only hands out
            /// fInstance.
            /// </summary>
            public MetaClass()
            {
                
            }

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}

			}

			/// <summary>
			/// Reports the concrete type this factory builds, so callers can inspect it without
			/// creating an instance.
			/// </summary>
			public override Type ActualType
			{
				get
				{
					return typeof(TElCAST128SymmetricCrypto);
				}

			}

			/// <summary>
			/// The runtime runs this once, before the first access to a static member, so fInstance
			/// is non-null whenever Instance or GetMetaClass reads it.
			/// </summary>
			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TElCAST128SymmetricCrypto();
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElCAST128SymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElCAST128SymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			/// <summary>
			/// Routes through the mode-only constructor, which is the path that writes 28691 into
			/// FAlgID when no identifier is given.
			/// </summary>
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElCAST128SymmetricCrypto(Mode, CryptoProvider);
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElCAST128SymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElCAST128SymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElCAST128SymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}


	/// <summary>
	/// Same shape as TElCAST128SymmetricCrypto, with default identifier 28676 installed by the
	/// parameterless and mode-only constructors.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElRC2SymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Called with no arguments, C# picks this constructor over the all-optional mode one, so
		/// the ID reaches the base through its int overload.
		/// </summary>
		public TElRC2SymmetricCrypto() : 
				base(28676, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		public TElRC2SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(AlgID, Mode, CryptoProvider)
		{
		}

		public TElRC2SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(AlgOID, Mode, CryptoProvider)
		{
		}

		public TElRC2SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(Mode, CryptoProvider)
		{
			// Written after base(Mode, CryptoProvider) returns, because that base overload
			// receives no identifier.
			FAlgID = 28676;
		}

		public TElRC2SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(AlgID, Mode, Manager, CryptoProvider)
		{
		}

		public TElRC2SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Assigns no identifier in its body, so FAlgID keeps whatever the base constructor left
		/// there.
		/// </summary>
		public TElRC2SymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Returns the RC2 factory singleton, letting base-typed code recreate this concrete class.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElRC2SymmetricCrypto.MetaClass.fInstance;
		}

		/// <summary>
		/// Hides the inherited nested type name while still deriving from it, so GetMetaClass can
		/// return it as the base metaclass.
		/// </summary>
		public new class MetaClass : TElSymmetricCrypto.MetaClass
		{
			internal static readonly MetaClass fInstance;

            public MetaClass()
            {
                
            }

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}

			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElRC2SymmetricCrypto);
				}

			}

			/// <summary>
			/// Type initialisation runs once per runtime, so every caller of Instance shares the
			/// same object.
			/// </summary>
			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TElRC2SymmetricCrypto();
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC2SymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC2SymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			/// <summary>
			/// Goes through the mode-only constructor, so the result carries 28676 unless the base
			/// changes FAlgID later.
			/// </summary>
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC2SymmetricCrypto(Mode, CryptoProvider);
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC2SymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC2SymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC2SymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}


	/// <summary>
	/// Adds one piece of state to the base cipher: an integer skip count held in
	/// FSkipKeystreamBytes and exposed through SkipKeystreamBytes. Its default identifier is 28673.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElRC4SymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Zero after Init; the setter stores any int, including negatives, with no range check.
		/// </summary>
		private int FSkipKeystreamBytes;

		private int GetSkipKeystreamBytes()
		{
			return FSkipKeystreamBytes;
		}

		private void SetSkipKeystreamBytes(int Value)
		{
			FSkipKeystreamBytes = Value;
		}

		/// <summary>
		/// Calls base.Init before zeroing the count, so whenever Init runs, any skip value set
		/// earlier is dropped along with the base state.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			FSkipKeystreamBytes = 0;
		}

		/// <summary>
		/// The parameterless route passes cmDefault to the base and leaves FMode as the base
		/// constructor stored it.
		/// </summary>
		public TElRC4SymmetricCrypto() : 
				base(28673, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		public TElRC4SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(AlgID, Mode, CryptoProvider)
		{
		}

		public TElRC4SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(AlgOID, Mode, CryptoProvider)
		{
		}

		/// <summary>
		/// Unlike the other classes, this constructor also overwrites FMode after the base stored
		/// it. Through this path the Mode argument has no lasting effect: new
		/// TElRC4SymmetricCrypto(someMode) still ends with cmDefault.
		/// </summary>
		public TElRC4SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(Mode, CryptoProvider)
		{
			// Assigned in the body because the base overload used here receives no identifier.
			FAlgID = 28673;
			FMode = TSBSymmetricCryptoMode.cmDefault;
		}

		/// <summary>
		/// The four-argument constructors keep the caller's Mode, since none of them resets FMode.
		/// </summary>
		public TElRC4SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(AlgID, Mode, Manager, CryptoProvider)
		{
		}

		public TElRC4SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}

		public TElRC4SymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Both initialisers only defer to the base; they add no RC4-specific step and leave
		/// FSkipKeystreamBytes as it is.
		/// </summary>
		public override void InitializeEncryption()
		{
			base.InitializeEncryption();
		}

		public override void InitializeDecryption()
		{
			base.InitializeDecryption();
		}

		/// <summary>
		/// Goes through the private getter and setter. The local b is just this, so both accessors
		/// act on the current object.
		/// </summary>
		public int SkipKeystreamBytes
		{
			get
			{
				{
                    TElRC4SymmetricCrypto b = this;
					return b.GetSkipKeystreamBytes();
				}

			}

			set
			{
				{
                    TElRC4SymmetricCrypto b = this;
					b.SetSkipKeystreamBytes(value);
				}
			}
		}

		/// <summary>
		/// Returns the RC4 factory singleton, which builds objects that carry the skip-count field.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElRC4SymmetricCrypto.MetaClass.fInstance;
		}

		public new class MetaClass : TElSymmetricCrypto.MetaClass
		{
			internal static readonly MetaClass fInstance;

            public MetaClass()
            {
                
            }

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}

			}

			/// <summary>
			/// Lets callers learn that this factory produces TElRC4SymmetricCrypto without
			/// constructing one.
			/// </summary>
			public override Type ActualType
			{
				get
				{
					return typeof(TElRC4SymmetricCrypto);
				}

			}

			/// <summary>
			/// Creates the shared RC4 factory exactly once, before first use of any static member.
			/// </summary>
			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TElRC4SymmetricCrypto();
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC4SymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC4SymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			/// <summary>
			/// Uses the mode-only constructor, so the object it returns is in cmDefault mode
			/// whatever Mode is passed.
			/// </summary>
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC4SymmetricCrypto(Mode, CryptoProvider);
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC4SymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC4SymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC4SymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}


	/// <summary>
	/// Same pattern as the other classes, with default identifier 28674 installed by the
	/// parameterless and mode-only constructors.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDESSymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Matches a bare new call ahead of the all-optional constructor, because it needs no
		/// default arguments filled in.
		/// </summary>
		public TElDESSymmetricCrypto() : 
				base(28674, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		public TElDESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(AlgID, Mode, CryptoProvider)
		{
		}

		public TElDESSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(AlgOID, Mode, CryptoProvider)
		{
		}

		public TElDESSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(Mode, CryptoProvider)
		{
			// The base overload took no ID, so the default is written once the base constructor
			// has finished.
			FAlgID = 28674;
		}

		public TElDESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(AlgID, Mode, Manager, CryptoProvider)
		{
		}

		public TElDESSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}

		public TElDESSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Returns the DES factory singleton, so base-typed code can create further instances of
		/// this class.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElDESSymmetricCrypto.MetaClass.fInstance;
		}

		public new class MetaClass : TElSymmetricCrypto.MetaClass
		{
			internal static readonly MetaClass fInstance;

            public MetaClass()
            {
                
            }

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}

			}

			/// <summary>
			/// Reports TElDESSymmetricCrypto as the type this factory produces.
			/// </summary>
			public override Type ActualType
			{
				get
				{
					return typeof(TElDESSymmetricCrypto);
				}

			}

			/// <summary>
			/// Runs once before the first static access, guaranteeing fInstance is set when
			/// GetMetaClass reads it.
			/// </summary>
			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TElDESSymmetricCrypto();
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDESSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDESSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			/// <summary>
			/// Goes through the mode-only constructor, the overload that supplies 28674 when the
			/// caller gives no identifier.
			/// </summary>
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDESSymmetricCrypto(Mode, CryptoProvider);
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDESSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDESSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDESSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}


	/// <summary>
	/// Same pattern with default identifier 28675, installed by the parameterless and mode-only
	/// constructors.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TEl3DESSymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// The explicit cast fixes the null's type for overload resolution, and a bare new call
		/// binds to this constructor.
		/// </summary>
		public TEl3DESSymmetricCrypto() : 
				base(28675, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		public TEl3DESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(AlgID, Mode, CryptoProvider)
		{
		}

		public TEl3DESSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(AlgOID, Mode, CryptoProvider)
		{
		}

		public TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(Mode, CryptoProvider)
		{
			// Set after the base constructor returns, since base(Mode, CryptoProvider) is given no
			// identifier.
			FAlgID = 28675;
		}

		public TEl3DESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(AlgID, Mode, Manager, CryptoProvider)
		{
		}

		public TEl3DESSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}

		public TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Returns the shared factory for this class rather than the base one.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TEl3DESSymmetricCrypto.MetaClass.fInstance;
		}

		public new class MetaClass : TElSymmetricCrypto.MetaClass
		{
			internal static readonly MetaClass fInstance;

            public MetaClass()
            {
                
            }

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}

			}

			public override Type ActualType
			{
				get
				{
					return typeof(TEl3DESSymmetricCrypto);
				}

			}

			/// <summary>
			/// Runs once per runtime, so all callers share the same factory object.
			/// </summary>
			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TEl3DESSymmetricCrypto();
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TEl3DESSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TEl3DESSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			/// <summary>
			/// Uses the mode-only constructor, so the new object carries 28675 as its identifier.
			/// </summary>
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TEl3DESSymmetricCrypto(Mode, CryptoProvider);
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TEl3DESSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TEl3DESSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TEl3DESSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}


	/// <summary>
	/// Same pattern with default identifier 28690, installed by the parameterless and mode-only
	/// constructors.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElCamelliaSymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// A bare new call resolves here, not to the all-optional constructor, so the base receives
		/// 28690 and a null provider.
		/// </summary>
		public TElCamelliaSymmetricCrypto() : 
				base(28690, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		public TElCamelliaSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(AlgID, Mode, CryptoProvider)
		{
		}

		public TElCamelliaSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(AlgOID, Mode, CryptoProvider)
		{
		}

		public TElCamelliaSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) :
				base(Mode, CryptoProvider)
		{
			// Written in the body because the base overload used by this constructor takes no
			// identifier.
			FAlgID = 28690;
		}

		public TElCamelliaSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(AlgID, Mode, Manager, CryptoProvider)
		{
		}

		public TElCamelliaSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}

		public TElCamelliaSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) :
				base(Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Returns the factory singleton so base-typed code can build more
		/// TElCamelliaSymmetricCrypto objects.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElCamelliaSymmetricCrypto.MetaClass.fInstance;
		}

		public new class MetaClass : TElSymmetricCrypto.MetaClass
		{
			internal static readonly MetaClass fInstance;

            public MetaClass()
            {
                
            }

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}

			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElCamelliaSymmetricCrypto);
				}

			}

			/// <summary>
			/// Runs once before the first static access, so fInstance is set before GetMetaClass
			/// can return it.
			/// </summary>
			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TElCamelliaSymmetricCrypto();
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElCamelliaSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElCamelliaSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			/// <summary>
			/// Routes through the mode-only constructor, which fills in 28690 when no identifier is
			/// passed.
			/// </summary>
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElCamelliaSymmetricCrypto(Mode, CryptoProvider);
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElCamelliaSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElCamelliaSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			/// <summary>
			/// Goes through the manager constructor, whose body assigns no identifier, so FAlgID
			/// stays as the base set it.
			/// </summary>
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElCamelliaSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}
}
