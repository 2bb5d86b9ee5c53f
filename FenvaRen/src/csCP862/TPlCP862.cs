/*
 * Describes the Hebrew DOS charset to the shared charset registry and builds converter objects for
 * it. Conversion logic is inherited unchanged from TPlASCII, because this class only overrides the
 * alias, category and description strings. The static constructor registers the singleton
 * MetaClass, and the registry can then create instances through its three @new overloads.
 */
using System;

namespace csCP862
{
	// CodePage Hebrew (DOS). Also known as cp862, ibm862 aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlCP862 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// The singleton descriptor, set once by the MetaClass static constructor and shared by
			/// Instance and GetMetaClass.
			/// </summary>
			internal static readonly TPlCP862.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlCP862.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlCP862); }
            }

			static MetaClass()
			{
				fInstance = new TPlCP862.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlCP862();
            }

            /// <summary>
            /// Shift goes straight to the TPlCP862(Int32) constructor, which passes it on to the
            /// base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlCP862(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlCP862(NoInit);
            }
		}

		/// <summary>
		/// Touching MetaClass.Instance triggers that class's static constructor first, so fInstance
		/// is set before RegisterCharset sees it. This runs once, before the first TPlCP862 is
		/// created or a static member is used.
		/// </summary>
		static TPlCP862()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP862.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Five comma-separated names with no spaces, for example "dos-862" or "862".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "dos-862,ibm862,cp862,862,csPC862LatinHebrew";
	    }

	    public override string GetCategory()
	    {
            return "Hebrew";
	    }

		public override string GetDescription()
		{
			return "Hebrew (IBM-862)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlCP862()
	    {
	    }

        public TPlCP862(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlCP862(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csCP862
