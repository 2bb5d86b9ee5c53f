/*
 * Declares a table-based charset that has no aliases, category, description or static registration
 * of its own. Everything but GetMetaClass comes from TPlTableCharset. Here it can be reached only
 * through TPlShiftJISData.MetaClass.Instance, its @new overloads or its constructors.
 */
using System;
using SBChSConvBase;
using csShiftJIS;
namespace csShiftJIS
{
	[System.Runtime.InteropServices.ComVisible( true )]public class TPlShiftJISData : SBChSConvBase.TPlTableCharset
	{
		
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlShiftJISData.MetaClass.fInstance;
		}
		public TPlShiftJISData() : base()
		{
		}
		public TPlShiftJISData(int Shift) : base(Shift)
		{
		}
		public TPlShiftJISData(bool NoInit) : base(NoInit)
		{
		}
		public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			internal static readonly TPlShiftJISData.MetaClass fInstance;
			public MetaClass()
			{
			}
			public static TPlShiftJISData.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			public override Type ActualType
			{
				get
				{
					return typeof(TPlShiftJISData);
				}
			}
			static MetaClass()
			{
				fInstance = new TPlShiftJISData.MetaClass();
			}
			public override Object @new()
			{
				return new TPlShiftJISData();
			}
			public override Object @new(int Shift)
			{
				return new TPlShiftJISData(Shift);
			}
			public override Object @new(bool NoInit)
			{
				return new TPlShiftJISData(NoInit);
			}
		}
	}//class TPlShiftJISData
}
