/*
 * Describes the Cyrillic DOS charset to the shared charset registry and builds converter objects
 * for it. All conversion behaviour is inherited from TPlASCII; this class overrides only the
 * alias, category and description strings. The static constructor registers the MetaClass
 * singleton, and the registry can then create instances through its @new overloads, which mirror
 * the three constructors.
 */
using System;

namespace csCP866
{
	// CodePage Cyrillic (DOS). Also known as cp866, ibm866 aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlCP866 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// Singleton descriptor, assigned once in the MetaClass static constructor and returned
			/// by both Instance and GetMetaClass.
			/// </summary>
			internal static readonly TPlCP866.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlCP866.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlCP866); }
            }

			static MetaClass()
			{
				fInstance = new TPlCP866.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlCP866();
            }

            /// <summary>
            /// Shift is passed unchanged to TPlCP866(Int32), which forwards it to the base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlCP866(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlCP866(NoInit);
            }
		}

		/// <summary>
		/// Reading MetaClass.Instance runs its static constructor first, so RegisterCharset
		/// receives an initialised object. This happens once, before the first use of TPlCP866.
		/// </summary>
		static TPlCP866()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP866.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Five comma-separated names with no spaces, for example "ibm866" or "866".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "dos-866,ibm866,csIBM866,cp866,866";
	    }

	    public override string GetCategory()
	    {
            return "Cyrillic";
	    }

		public override string GetDescription()
		{
			return "Cyrillic/Russian (IBM-866)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlCP866()
	    {
	    }

        public TPlCP866(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlCP866(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csCP866
