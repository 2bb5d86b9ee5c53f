/*
 * Supplies a table-based charset type together with a MetaClass descriptor that builds its
 * instances. Unlike the ASCII-derived charsets, this class has no static constructor and no alias
 * or description members, so nothing here registers it. Objects are created either directly or
 * through the descriptor's three @new overloads.
 */
using System;

namespace csHKSCS
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TPlHKSCSData : SBChSConvBase.TPlTableCharset
    {
		#region Class Registration
		/// <summary>
		/// Declared with new, so this MetaClass hides the nested MetaClass inherited from
		/// TPlTableCharset while still deriving from it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
        public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			/// <summary>
			/// Set once by the static constructor below and returned by both Instance and
			/// GetMetaClass.
			/// </summary>
			internal static readonly TPlHKSCSData.MetaClass fInstance;

			// Parameterless constructor
			public MetaClass() 
			    : base()
			{
			}

			public static TPlHKSCSData.MetaClass Instance	
			{
				get { return fInstance; }
			}

            /// <summary>
            /// Overrides the virtual ActualType declared on TPlTableCharset.MetaClass, so code that
            /// holds the base descriptor type still gets typeof(TPlHKSCSData).
            /// </summary>
            public override System.Type ActualType
            {
                get { return typeof(TPlHKSCSData); }
            }

			static MetaClass()
			{
				fInstance = new TPlHKSCSData.MetaClass();
			}

            public override System.Object @new()
            {
                return new TPlHKSCSData();
            }

            public override System.Object @new(int Shift)
            {
                return new TPlHKSCSData(Shift);
            }

            public override System.Object @new(bool NoInit)
            {
                return new TPlHKSCSData(NoInit);
            }
		}
		#endregion Class Registration

		/// <summary>
		/// Declared with the base MetaClass return type so it can override TPlCharset's
		/// GetMetaClass. The object returned is still the TPlHKSCSData descriptor.
		/// </summary>
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlHKSCSData.MetaClass.fInstance;
		}

		// Constructors
	    public TPlHKSCSData()
	    {
	    }

        public TPlHKSCSData(Int32 Shift)
            : base(Shift)
		{
		}

	    public TPlHKSCSData(bool NoInit)
            : base(NoInit)
        {
	    }

    }
} // namespace csHKSCS
