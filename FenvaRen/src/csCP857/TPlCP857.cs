/*
 * Describes the Turkish DOS charset to the shared charset registry and builds converter objects
 * for it. The class adds no conversion members, so it inherits all conversion behaviour from
 * TPlASCII and supplies only names and metadata. Its static constructor hands the singleton
 * MetaClass to RegisterCharset, and that MetaClass's @new overloads create fresh TPlCP857 objects.
 */
using System;

namespace csCP857
{
	// CodePage Turkish (DOS). Also known as cp857, ibm857 aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlCP857 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// The single shared descriptor. It is created once by the static constructor below and
			/// returned by both Instance and GetMetaClass.
			/// </summary>
			internal static readonly TPlCP857.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlCP857.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlCP857); }
            }

			static MetaClass()
			{
				fInstance = new TPlCP857.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlCP857();
            }

            /// <summary>
            /// Shift is passed unchanged to the matching constructor, which forwards it to the
            /// base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlCP857(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlCP857(NoInit);
            }
		}

		/// <summary>
		/// Reading MetaClass.Instance runs the MetaClass static constructor first, so the value
		/// registered is never null. This runs once, before the first TPlCP857 is created or one of
		/// its static members is used.
		/// </summary>
		static TPlCP857()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP857.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Five names, separated by commas with no spaces, for example "cp857" and "857".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "ibm857,ibm-857,cp857,857,csIBM857";
	    }

	    public override string GetCategory()
	    {
            return "South European";
	    }

		public override string GetDescription()
		{
			return "Turkish (IBM-857)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlCP857()
	    {
	    }

        public TPlCP857(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlCP857(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csCP857
