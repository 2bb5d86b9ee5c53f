/*
 * Describes the Greek ISO-8859-7 charset to the shared charset registry and builds converter
 * objects for it. Conversion behaviour comes entirely from TPlASCII, and this class overrides only
 * the alias, category and description strings. The static constructor registers the MetaClass
 * singleton, which creates TPlISO_8859_7 objects through @new overloads that match the three
 * public constructors.
 */
using System;

namespace csISO_8859_7
{
	// CodePage Greek. Also known as greek, greek8, ecma-118, elot_928 aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlISO_8859_7 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// Created once by the MetaClass static constructor and shared through Instance and
			/// GetMetaClass.
			/// </summary>
			internal static readonly TPlISO_8859_7.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlISO_8859_7.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlISO_8859_7); }
            }

			static MetaClass()
			{
				fInstance = new TPlISO_8859_7.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlISO_8859_7();
            }

            /// <summary>
            /// Shift is passed unchanged to the TPlISO_8859_7(Int32) constructor, which forwards it
            /// to the base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlISO_8859_7(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlISO_8859_7(NoInit);
            }
		}

		/// <summary>
		/// Reading Instance makes the MetaClass static constructor run first, so RegisterCharset
		/// gets an initialised descriptor. Registration happens once, before the first use of
		/// TPlISO_8859_7.
		/// </summary>
		static TPlISO_8859_7()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_7.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Ten comma-separated names with no spaces, for example "greek", "ELOT_928" and "28597".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "iso-8859-7,csISOLatinGreek,ECMA-118,ELOT_928,greek,greek8,ISO_8859-7,ISO_8859-7:1987,iso-ir-126,28597";
	    }

	    public override string GetCategory()
	    {
            return "South European";
	    }

		public override string GetDescription()
		{
			return "Greek (ISO-8859-7)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlISO_8859_7()
	    {
	    }

        public TPlISO_8859_7(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlISO_8859_7(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csISO_8859_7
