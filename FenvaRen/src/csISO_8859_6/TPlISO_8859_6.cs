/*
 * Describes the Arabic ISO-8859-6 charset to the shared charset registry and builds converter
 * objects for it. All conversion behaviour is inherited from TPlASCII; this class supplies only
 * its aliases, category and description. Its static constructor registers the MetaClass singleton,
 * and that descriptor's @new overloads create TPlISO_8859_6 objects through the matching
 * constructors.
 */
using System;

namespace csISO_8859_6
{
	// CodePage Arabic. Also known as arabic, ecma-114 aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlISO_8859_6 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// The singleton descriptor, assigned once by the MetaClass static constructor and
			/// returned by Instance and GetMetaClass.
			/// </summary>
			internal static readonly TPlISO_8859_6.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlISO_8859_6.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlISO_8859_6); }
            }

			static MetaClass()
			{
				fInstance = new TPlISO_8859_6.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlISO_8859_6();
            }

            /// <summary>
            /// Shift is forwarded unchanged to TPlISO_8859_6(Int32) and on to the base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlISO_8859_6(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlISO_8859_6(NoInit);
            }
		}

		/// <summary>
		/// Accessing MetaClass.Instance runs that class's static constructor first, so the value
		/// registered is never null. This runs once, before the first TPlISO_8859_6 is created or a
		/// static member is used.
		/// </summary>
		static TPlISO_8859_6()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_6.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Eight comma-separated names with no spaces, for example "arabic", "ECMA-114" and
        /// "28596".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "iso-8859-6,arabic,csISOLatinArabic,ECMA-114,ISO_8859-6,ISO_8859-6:1987,iso-ir-127,28596";
	    }

	    public override string GetCategory()
	    {
            return "Arabic";
	    }

		public override string GetDescription()
		{
			return "Arabic (ISO-8859-6)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlISO_8859_6()
	    {
	    }

        public TPlISO_8859_6(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlISO_8859_6(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csISO_8859_6
