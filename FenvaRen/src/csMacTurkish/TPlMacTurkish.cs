/*
 * Registers a Mac Turkish charset built on TPlASCII. It supplies only aliases, category and
 * description, and inherits all other behaviour. The static constructor registers the MetaClass
 * singleton the first time TPlMacTurkish is used. Each @new overload of that singleton calls the
 * constructor with the same parameter list.
 */
using System;
using SBChSConvBase;
using csMacTurkish;
namespace csMacTurkish
{
	[System.Runtime.InteropServices.ComVisible( true )]public class TPlMacTurkish : SBChSConvBase.TPlASCII
	{
		
		
		static TPlMacTurkish(){
			SBChSConvBase.__Global.RegisterCharset( TPlMacTurkish.MetaClass.Instance );
		}
		protected internal override string GetAliases()
		{
			// Alias names in one comma-separated string, one of them numeric.
			return "x-mac-turkish,10081,macturkish";
		}
		public override string GetCategory()
		{
			return "South European";
		}
		public override string GetDescription()
		{
			return "Turkish (Mac)";
		}
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlMacTurkish.MetaClass.fInstance;
		}
		public TPlMacTurkish() : base()
		{
		}
		public TPlMacTurkish(int Shift) : base(Shift)
		{
		}
		public TPlMacTurkish(bool NoInit) : base(NoInit)
		{
		}
		public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			internal static readonly TPlMacTurkish.MetaClass fInstance;
			public MetaClass()
			{
			}
			public static TPlMacTurkish.MetaClass Instance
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
					return typeof(TPlMacTurkish);
				}
			}
			static MetaClass()
			{
				fInstance = new TPlMacTurkish.MetaClass();
			}
			public override Object @new()
			{
				return new TPlMacTurkish();
			}
			public override Object @new(int Shift)
			{
				return new TPlMacTurkish(Shift);
			}
			public override Object @new(bool NoInit)
			{
				return new TPlMacTurkish(NoInit);
			}
		}
	}//class TPlMacTurkish
}
