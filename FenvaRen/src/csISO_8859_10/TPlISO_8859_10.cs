/*
 * Describes the Nordic ISO-8859-10 charset to the shared charset registry and builds converter
 * objects for it. The class inherits all conversion behaviour from TPlASCII and contributes only
 * metadata: seven aliases, a category and a description. Its static constructor registers the
 * MetaClass singleton, and that descriptor's @new overloads create TPlISO_8859_10 objects with the
 * same argument forms as the public constructors.
 */
using System;

namespace csISO_8859_10
{
	#region csISO_8859_10
	// Codepage Nordic. Also known as iso-8859-10, l6, latin6, csIsoLatin6, iso-ir-157 aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlISO_8859_10 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// Created once by the MetaClass static constructor. Instance and GetMetaClass return
			/// this same object.
			/// </summary>
			internal static readonly TPlISO_8859_10.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlISO_8859_10.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlISO_8859_10); }
            }

			static MetaClass()
			{
				fInstance = new TPlISO_8859_10.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlISO_8859_10();
            }

            /// <summary>
            /// Shift is passed unchanged to TPlISO_8859_10(Int32), which forwards it to the base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlISO_8859_10(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlISO_8859_10(NoInit);
            }
		}

		/// <summary>
		/// Accessing Instance runs the MetaClass static constructor first, so the registered
		/// descriptor is never null. This runs once, before the first TPlISO_8859_10 is created or
		/// a static member is used.
		/// </summary>
		static TPlISO_8859_10()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_10.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Seven comma-separated names with no spaces. One entry includes a year after a colon, for
        /// example "iso_8859-10:1992".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "iso-8859-10,iso_8859-10:1992,iso_8859-10,latin6,l6,csISOLatin6,iso-ir-157";
	    }

	    public override string GetCategory()
	    {
            return "Central European";
	    }

		public override string GetDescription()
		{
			return "Nordic (ISO-8859-10)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlISO_8859_10()
	    {
	    }

        public TPlISO_8859_10(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlISO_8859_10(bool NoInit)
            : base(NoInit)
        {
	    }
    }
	#endregion csISO_8859_10

}
