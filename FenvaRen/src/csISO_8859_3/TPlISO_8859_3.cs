/*
 * Describes the South European ISO-8859-3 charset to the shared charset registry and builds
 * converter objects for it. All conversion behaviour is inherited from TPlASCII; this class
 * overrides only the alias, category and description strings. The static constructor passes the
 * MetaClass singleton to RegisterCharset, and that descriptor creates TPlISO_8859_3 objects
 * through three @new overloads matching the constructors.
 */
using System;

namespace csISO_8859_3
{
	// CodePage South European. Also known as l3, latin3, iso-8859-3 aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlISO_8859_3 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// Assigned once in the MetaClass static constructor. Instance and GetMetaClass both
			/// return this same descriptor.
			/// </summary>
			internal static readonly TPlISO_8859_3.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlISO_8859_3.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlISO_8859_3); }
            }

			static MetaClass()
			{
				fInstance = new TPlISO_8859_3.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlISO_8859_3();
            }

            /// <summary>
            /// Shift is passed unchanged to the TPlISO_8859_3(Int32) constructor and from there to
            /// the base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlISO_8859_3(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlISO_8859_3(NoInit);
            }
		}

		/// <summary>
		/// Accessing Instance forces the MetaClass static constructor to run first, so the
		/// descriptor passed here is never null. Registration happens once per application domain.
		/// </summary>
		static TPlISO_8859_3()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_3.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Eight comma-separated names with no spaces, for example "latin3", "l3" and "28593".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "iso-8859-3,csISOLatin3,ISO_8859-3,ISO_8859-3:1988,iso-ir-109,l3,latin3,28593";
	    }

	    public override string GetCategory()
	    {
            return "South European";
	    }

		public override string GetDescription()
		{
			return "South European (ISO-8859-3)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlISO_8859_3()
	    {
	    }

        public TPlISO_8859_3(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlISO_8859_3(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csISO_8859_3
