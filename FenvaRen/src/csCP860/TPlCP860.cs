/*
 * Describes the Portuguese DOS charset to the shared charset registry and builds converter objects
 * for it. The class itself adds no conversion code; that comes from TPlASCII, and this class
 * contributes only aliases, a category and a description. Registration happens in the static
 * constructor through the MetaClass singleton, whose @new overloads mirror the three public
 * constructors.
 */
using System;

namespace csCP860
{
	// CodePage Portuguese (DOS). Also known as cp860, ibm860 aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlCP860 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// Created exactly once in the MetaClass static constructor. Instance and GetMetaClass
			/// both return this same object.
			/// </summary>
			internal static readonly TPlCP860.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlCP860.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlCP860); }
            }

			static MetaClass()
			{
				fInstance = new TPlCP860.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlCP860();
            }

            /// <summary>
            /// Shift is forwarded untouched to the TPlCP860(Int32) constructor and from there to
            /// the base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlCP860(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlCP860(NoInit);
            }
		}

		/// <summary>
		/// Instance is read here, which forces the MetaClass static constructor to run first, so
		/// RegisterCharset receives an initialised descriptor. The call happens once per
		/// application domain.
		/// </summary>
		static TPlCP860()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP860.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Five comma-separated names with no spaces, such as "cp860" or "csIBM860".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "ibm860,ibm-860,cp860,860,csIBM860";
	    }

	    public override string GetCategory()
	    {
            return "South European";
	    }

		public override string GetDescription()
		{
			return "DOS Portuguese (IBM-860)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlCP860()
	    {
	    }

        public TPlCP860(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlCP860(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csCP860
