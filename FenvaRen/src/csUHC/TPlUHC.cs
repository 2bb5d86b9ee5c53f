/*
 * Declares a table-based charset that adds nothing to TPlTableCharset except its own MetaClass. It
 * defines no aliases and never calls RegisterCharset, so this code creates it only through the
 * MetaClass singleton or its constructors.
 */
using System;
using SBChSConvBase;
using csUHC;
namespace csUHC
{
	[System.Runtime.InteropServices.ComVisible( true )]public class TPlUHC : SBChSConvBase.TPlTableCharset
	{
		
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlUHC.MetaClass.fInstance;
		}
		public TPlUHC() : base()
		{
		}
		public TPlUHC(int Shift) : base(Shift)
		{
		}
		public TPlUHC(bool NoInit) : base(NoInit)
		{
		}
		public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			internal static readonly TPlUHC.MetaClass fInstance;
			public MetaClass()
			{
			}
			public static TPlUHC.MetaClass Instance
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
					return typeof(TPlUHC);
				}
			}
			static MetaClass()
			{
				fInstance = new TPlUHC.MetaClass();
			}
			public override Object @new()
			{
				return new TPlUHC();
			}
			public override Object @new(int Shift)
			{
				return new TPlUHC(Shift);
			}
			public override Object @new(bool NoInit)
			{
				return new TPlUHC(NoInit);
			}
		}
	}//class TPlUHC
}
