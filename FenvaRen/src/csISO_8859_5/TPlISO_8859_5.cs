/*
 * Describes the Cyrillic ISO-8859-5 charset to the shared charset registry and builds converter
 * objects for it. No conversion code lives here; it is inherited from TPlASCII, and this class
 * overrides only the alias, category and description strings. The static constructor registers the
 * MetaClass singleton, and the registry can then create TPlISO_8859_5 objects through its three
 * @new overloads.
 */
using System;

namespace csISO_8859_5
{
	// CodePage Cyrillic. Also known as iso-8859-5, l5, latin5 aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlISO_8859_5 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// Created once in the MetaClass static constructor. Instance and GetMetaClass return
			/// this same object.
			/// </summary>
			internal static readonly TPlISO_8859_5.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlISO_8859_5.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlISO_8859_5); }
            }

			static MetaClass()
			{
				fInstance = new TPlISO_8859_5.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlISO_8859_5();
            }

            /// <summary>
            /// Shift goes unchanged to the TPlISO_8859_5(Int32) constructor, which passes it to the
            /// base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlISO_8859_5(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlISO_8859_5(NoInit);
            }
		}

		/// <summary>
		/// Using Instance here triggers the MetaClass static constructor first, so fInstance is
		/// filled before RegisterCharset runs. This happens once, before TPlISO_8859_5 is first
		/// used.
		/// </summary>
		static TPlISO_8859_5()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_5.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Ten comma-separated names with no spaces, for example "cyrillic", "iso-ir-144" and
        /// "28595".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "iso-8859-5,csISOLatin5,csISOLatinCyrillic,cyrillic,ISO_8859-5,ISO_8859-5:1988,iso-ir-144,l5,latin5,28595";
	    }

	    public override string GetCategory()
	    {
            return "Cyrillic";
	    }

		public override string GetDescription()
		{
			return "Cyrillic (ISO-8859-5)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlISO_8859_5()
	    {
	    }

        public TPlISO_8859_5(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlISO_8859_5(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csISO_8859_5
