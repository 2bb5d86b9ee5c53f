/*
 * Describes the visual Hebrew ISO-8859-8 charset to the shared charset registry and builds
 * converter objects for it. The class inherits conversion behaviour from TPlASCII and also serves
 * as the base class for TPlISO_8859_8i. Its static constructor registers the MetaClass singleton,
 * whose @new overloads create TPlISO_8859_8 objects. ActualType and GetMetaClass are virtual, so
 * the derived class overrides both.
 */
using System;

namespace csISO_8859_8
{
	// CodePage Hebrew (Visual). Also known as hebrew aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlISO_8859_8 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// Set once by the MetaClass static constructor and returned by Instance and
			/// GetMetaClass.
			/// </summary>
			internal static readonly TPlISO_8859_8.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlISO_8859_8.MetaClass Instance	
			{
				get { return fInstance; }
			}

            /// <summary>
            /// Declared virtual, so the descriptor nested in TPlISO_8859_8i can override it to
            /// report its own type.
            /// </summary>
            public virtual System.Type ActualType
            {
                get { return typeof(TPlISO_8859_8); }
            }

			static MetaClass()
			{
				fInstance = new TPlISO_8859_8.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlISO_8859_8();
            }

            public override System.Object @new(int Shift)
            {
                return new TPlISO_8859_8(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlISO_8859_8(NoInit);
            }
		}

		/// <summary>
		/// Reading MetaClass.Instance runs its static constructor first, so the registered
		/// descriptor is never null. This runs once, before the first TPlISO_8859_8 is created or a
		/// static member is used.
		/// </summary>
		static TPlISO_8859_8()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_8.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Eight comma-separated names with no spaces, including "visual" and "28598".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "iso-8859-8,csISOLatinHebrew,hebrew,ISO_8859-8,ISO_8859-8:1988,iso-ir-138,visual,28598";
	    }

	    public override string GetCategory()
	    {
            return "Hebrew";
	    }

		public override string GetDescription()
		{
			return "Hebrew-Visual (ISO-8859-8)";
		}

		/// <summary>
		/// Declared virtual. TPlISO_8859_8i overrides it to return its own descriptor through this
		/// base MetaClass type.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlISO_8859_8()
	    {
	    }

        public TPlISO_8859_8(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlISO_8859_8(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csISO_8859_8
