/*
 * Describes the logical Hebrew ISO-8859-8-i charset to the shared charset registry and builds
 * converter objects for it, reusing everything from TPlISO_8859_8. Only the metadata differs:
 * three aliases, a description, and a descriptor that reports TPlISO_8859_8i. Its static
 * constructor registers its own MetaClass singleton, so this charset gets a separate registry
 * entry alongside the visual variant.
 */
using System;

namespace csISO_8859_8i
{
	// CodePage Hebrew (Logical). Also known as logical aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlISO_8859_8i :
        csISO_8859_8.TPlISO_8859_8
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public new class MetaClass : 
            csISO_8859_8.TPlISO_8859_8.MetaClass
		{
			/// <summary>
			/// Created once in this MetaClass's static constructor. It is a separate object from
			/// the parent class's fInstance.
			/// </summary>
			internal static readonly TPlISO_8859_8i.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlISO_8859_8i.MetaClass Instance	
			{
				get { return fInstance; }
			}

            /// <summary>
            /// Overrides the parent descriptor's virtual ActualType, so code that holds the
            /// descriptor as TPlISO_8859_8.MetaClass still gets typeof(TPlISO_8859_8i).
            /// </summary>
            public override System.Type ActualType
            {
                get { return typeof(TPlISO_8859_8i); }
            }

			static MetaClass()
			{
				fInstance = new TPlISO_8859_8i.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlISO_8859_8i();
            }

            public override System.Object @new(int Shift)
            {
                return new TPlISO_8859_8i(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlISO_8859_8i(NoInit);
            }
		}

		/// <summary>
		/// Reading Instance runs this MetaClass's static constructor first, so a non-null
		/// descriptor is registered. The parent class's own static constructor registers the visual
		/// charset separately.
		/// </summary>
		static TPlISO_8859_8i()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_8i.MetaClass.Instance);
		}
		#endregion Class Registration

        protected internal override string GetAliases()
	    {
            // Only three comma-separated names with no spaces: "iso-8859-8-i", "logical" and
            // "38598".
            return "iso-8859-8-i,logical,38598";
	    }

	    public override string GetCategory()
	    {
            return "Hebrew";
	    }

		public override string GetDescription()
		{
			return "Hebrew-Logical (ISO-8859-8-i)";
		}

		/// <summary>
		/// Keeps the parent's return type so it can override it. The object returned is still the
		/// TPlISO_8859_8i descriptor, because the nested MetaClass derives from the parent's.
		/// </summary>
		public override csISO_8859_8.TPlISO_8859_8.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlISO_8859_8i()
	    {
	    }

        public TPlISO_8859_8i(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlISO_8859_8i(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csISO_8859_8i
