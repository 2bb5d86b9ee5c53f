/*
 * Describes the Baltic ISO-8859-4 charset to the shared charset registry and builds converter
 * objects for it. The class inherits its conversion behaviour from TPlASCII and contributes only
 * an alias list, a category and a description. Its static constructor registers the MetaClass
 * singleton, whose @new overloads create TPlISO_8859_4 objects through the corresponding public
 * constructors.
 */
using System;

namespace csISO_8859_4
{
	// CodePage Baltic. Also known as iso-8859-4, l4, latin4 aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlISO_8859_4 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// The one shared descriptor, set by the MetaClass static constructor and returned by
			/// Instance and GetMetaClass.
			/// </summary>
			internal static readonly TPlISO_8859_4.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlISO_8859_4.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlISO_8859_4); }
            }

			static MetaClass()
			{
				fInstance = new TPlISO_8859_4.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlISO_8859_4();
            }

            /// <summary>
            /// Shift is handed unchanged to TPlISO_8859_4(Int32), which forwards it to the base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlISO_8859_4(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlISO_8859_4(NoInit);
            }
		}

		/// <summary>
		/// Reading MetaClass.Instance runs its static constructor first, so RegisterCharset always
		/// receives the initialised singleton. This runs once, before the first TPlISO_8859_4 is
		/// created or a static member is used.
		/// </summary>
		static TPlISO_8859_4()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_4.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Eight comma-separated names with no spaces, for example "latin4", "iso-ir-110" and
        /// "28594".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "iso-8859-4,csISOLatin4,ISO_8859-4,ISO_8859-4:1988,iso-ir-110,l4,latin4,28594";
	    }

	    public override string GetCategory()
	    {
            return "Central European";
	    }

		public override string GetDescription()
		{
			return "Baltic (ISO-8859-4)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlISO_8859_4()
	    {
	    }

        public TPlISO_8859_4(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlISO_8859_4(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csISO_8859_4
