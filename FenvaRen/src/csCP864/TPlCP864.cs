/*
 * Describes the Arabic DOS charset to the shared charset registry and builds converter objects for
 * it. Every conversion member comes from TPlASCII, since this class overrides only its alias list,
 * category and description. The static constructor registers the MetaClass singleton with
 * RegisterCharset, and that descriptor's @new overloads create TPlCP864 objects through the
 * matching constructors.
 */
using System;

namespace csCP864
{
	// CodePage CodePage 864 (DOS Arabic). Also known as cp864, ibm864 aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlCP864 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// The one descriptor object, assigned by the MetaClass static constructor and read
			/// back through Instance and GetMetaClass.
			/// </summary>
			internal static readonly TPlCP864.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlCP864.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlCP864); }
            }

			static MetaClass()
			{
				fInstance = new TPlCP864.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlCP864();
            }

            /// <summary>
            /// Shift is passed unchanged to TPlCP864(Int32), which sends it on to the base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlCP864(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlCP864(NoInit);
            }
		}

		/// <summary>
		/// Accessing MetaClass.Instance first runs that class's static constructor, so the
		/// descriptor handed to RegisterCharset is never null. Registration happens once, before
		/// the first TPlCP864 is created.
		/// </summary>
		static TPlCP864()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP864.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Five comma-separated names with no spaces, for example "dos-864" or "864".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "dos-864,ibm864,csIBM864,cp864,864";
	    }

	    public override string GetCategory()
	    {
            return "Arabic";
	    }

		public override string GetDescription()
		{
			return "DOS Arabic (IBM-864)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlCP864()
	    {
	    }

        public TPlCP864(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlCP864(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csCP864
