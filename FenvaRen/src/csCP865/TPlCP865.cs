/*
 * Describes the Nordic DOS charset to the shared charset registry and builds converter objects for
 * it. The class inherits all of its conversion behaviour from TPlASCII and overrides only its
 * alias, category and description strings. Its static constructor passes the MetaClass singleton
 * to RegisterCharset, and that MetaClass creates TPlCP865 objects through three @new overloads
 * matching the constructors.
 */
using System;

namespace csCP865
{
	// CodePage Nordic (DOS). Also known as cp865, ibm865 aliases
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlCP865 : SBChSConvBase.TPlASCII
    {
		#region Class Registration
        // Registers the charset
		[System.Runtime.CompilerServices.SpecialName]
        public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// Created once by the MetaClass static constructor. Instance and GetMetaClass both
			/// hand out this same object.
			/// </summary>
			internal static readonly TPlCP865.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlCP865.MetaClass Instance	
			{
				get { return fInstance; }
			}

            public virtual System.Type ActualType
            {
                get { return typeof(TPlCP865); }
            }

			static MetaClass()
			{
				fInstance = new TPlCP865.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlCP865();
            }

            /// <summary>
            /// Shift is forwarded untouched to the TPlCP865(Int32) constructor and on to the base.
            /// </summary>
            public override System.Object @new(int Shift)
            {
                return new TPlCP865(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlCP865(NoInit);
            }
		}

		/// <summary>
		/// Using Instance here forces the MetaClass static constructor to run first, so fInstance
		/// is set before registration. This runs once, before the first TPlCP865 is created or one
		/// of its static members is used.
		/// </summary>
		static TPlCP865()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP865.MetaClass.Instance);
		}
		#endregion Class Registration

        /// <summary>
        /// Five comma-separated names with no spaces, for example "csIBM865" or "865".
        /// </summary>
        protected internal override string GetAliases()
	    {
            return "dos-865,ibm865,csIBM865,cp865,865";
	    }

	    public override string GetCategory()
	    {
            return "North European";
	    }

		public override string GetDescription()
		{
			return "DOS Nordic (IBM-865)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		// Constructors
	    public TPlCP865()
	    {
	    }

        public TPlCP865(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlCP865(bool NoInit)
            : base(NoInit)
        {
	    }
    }
} // namespace csCP865
