/*
 * Describes the Romanian ISO-8859-16 charset to the shared charset registry and builds converter
 * objects for it. Conversion behaviour is inherited from TPlASCII, while this class supplies the
 * alias list, category and description. Its static constructor registers the MetaClass singleton,
 * and the registry can then create TPlISO_8859_16 objects through the descriptor's @new overloads,
 * which match the three constructors.
 */
using System;

namespace csISO_8859_16
{
	#region csISO_8859_16
	// Cp8859_16
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlISO_8859_16 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// The singleton descriptor, assigned once in the MetaClass static constructor and
			/// returned by Instance and GetMetaClass.
			/// </summary>
			internal static readonly TPlISO_8859_16.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlISO_8859_16.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlISO_8859_16); }
            }

			static MetaClass()
			{
				fInstance = new TPlISO_8859_16.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlISO_8859_16();
            }

            /// <summary>
            /// Shift is handed unchanged to the TPlISO_8859_16(Int32) constructor and on to the
            /// base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlISO_8859_16(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlISO_8859_16(NoInit);
            }
		}

		/// <summary>
		/// Reading Instance makes the MetaClass static constructor run first, so RegisterCharset
		/// sees an initialised object. The call happens once, before TPlISO_8859_16 is first used.
		/// </summary>
		static TPlISO_8859_16()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_16.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Six comma-separated names with no spaces, for example "latin10", "l10" and "iso-ir-226".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "iso-8859-16,iso_8859-16:2001,iso_8859-16,latin10,l10,iso-ir-226";
	    }

	    public override string GetCategory()
	    {
            return "South European";
	    }

		public override string GetDescription()
		{
			return "Romanian (ISO-8859-16)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlISO_8859_16()
	    {
	    }

        public TPlISO_8859_16(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlISO_8859_16(bool NoInit)
            : base(NoInit)
        {
	    }
    }
	#endregion csISO_8859_16

}
