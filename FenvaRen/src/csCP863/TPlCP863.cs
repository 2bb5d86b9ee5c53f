/*
 * Describes the Canadian French DOS charset to the shared charset registry and builds converter
 * objects for it. The class contains no conversion code of its own; it inherits that from TPlASCII
 * and overrides only the alias, category and description strings. Its static constructor registers
 * the MetaClass singleton, whose @new overloads create TPlCP863 objects with the same three
 * constructor forms.
 */
using System;

namespace csCP863
{
	// CodePage Canada French (DOS). Also known as cp863, ibm863 aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlCP863 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// Built once in the MetaClass static constructor. Instance and GetMetaClass return
			/// this same object.
			/// </summary>
			internal static readonly TPlCP863.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlCP863.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlCP863); }
            }

			static MetaClass()
			{
				fInstance = new TPlCP863.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlCP863();
            }

            /// <summary>
            /// Shift is handed unchanged to the TPlCP863(Int32) constructor, which forwards it to
            /// the base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlCP863(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlCP863(NoInit);
            }
		}

		/// <summary>
		/// Reading Instance makes the MetaClass static constructor run first, so RegisterCharset
		/// always gets the filled-in singleton. This runs once, before the first use of TPlCP863.
		/// </summary>
		static TPlCP863()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP863.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Five comma-separated names with no spaces, for example "cp863" or "863".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "dos-863,ibm863,csIBM863,cp863,863";
	    }

	    public override string GetCategory()
	    {
            return "United States";
	    }

		public override string GetDescription()
		{
			return "DOS Canada F (IBM-863)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlCP863()
	    {
	    }

        public TPlCP863(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlCP863(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csCP863
