/*
 * Describes the Central European ISO-8859-2 charset to the shared charset registry and builds
 * converter objects for it. The class has no conversion members of its own; those come from
 * TPlASCII, and this class contributes only its aliases, category and description. The static
 * constructor registers the MetaClass singleton, and the registry uses that descriptor's @new
 * overloads to create TPlISO_8859_2 objects.
 */
using System;

namespace csISO_8859_2
{
	// CodePage Central European. Also known as latin2, l2, iso-8859-2 aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlISO_8859_2 : SBChSConvBase.TPlASCII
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
			internal static readonly TPlISO_8859_2.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlISO_8859_2.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlISO_8859_2); }
            }

			static MetaClass()
			{
				fInstance = new TPlISO_8859_2.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlISO_8859_2();
            }

            /// <summary>
            /// Shift is forwarded untouched to TPlISO_8859_2(Int32), which passes it to the base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlISO_8859_2(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlISO_8859_2(NoInit);
            }
		}

		/// <summary>
		/// Touching MetaClass.Instance runs that class's static constructor first, so fInstance is
		/// set before registration. This runs once, before the first TPlISO_8859_2 is created or a
		/// static member is used.
		/// </summary>
		static TPlISO_8859_2()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_2.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Nine comma-separated names with no spaces, mixing standard labels with a bare number,
        /// for example "latin2", "iso-ir-101" and "28592".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "iso-8859-2,csISOLatin2,iso_8859-2,iso_8859-2:1987,iso8859-2,iso-ir-101,l2,latin2,28592";
	    }

	    public override string GetCategory()
	    {
            return "Central European";
	    }

		public override string GetDescription()
		{
			return "Central European (ISO-8859-2)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlISO_8859_2()
	    {
	    }

        public TPlISO_8859_2(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlISO_8859_2(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csISO_8859_2
