/*
 * Registers a Mac Romanian charset whose conversion comes entirely from TPlASCII. It overrides
 * only the aliases, category and description. Its static constructor registers MetaClass.Instance
 * once per application domain, on the first use of TPlMacRomanian. The MetaClass singleton then
 * creates instances through three @new overloads, one per constructor.
 */
using System;
using SBChSConvBase;
using csMacRomanian;
namespace csMacRomanian
{
	[System.Runtime.InteropServices.ComVisible( true )]public class TPlMacRomanian : SBChSConvBase.TPlASCII
	{
		
		
		static TPlMacRomanian(){
			SBChSConvBase.__Global.RegisterCharset( TPlMacRomanian.MetaClass.Instance );
		}
		protected internal override string GetAliases()
		{
			// Aliases are given as a single comma-separated string, and one entry is numeric.
			return "x-mac-romanian,10010,macromania";
		}
		public override string GetCategory()
		{
			return "South European";
		}
		public override string GetDescription()
		{
			return "Romanian (Mac)";
		}
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlMacRomanian.MetaClass.fInstance;
		}
		public TPlMacRomanian() : base()
		{
		}
		public TPlMacRomanian(int Shift) : base(Shift)
		{
		}
		public TPlMacRomanian(bool NoInit) : base(NoInit)
		{
		}
		/// <summary>
		/// The nested static constructor sets fInstance, so Instance already holds a value when the
		/// outer static constructor reads it.
		/// </summary>
		public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			internal static readonly TPlMacRomanian.MetaClass fInstance;
			public MetaClass()
			{
			}
			public static TPlMacRomanian.MetaClass Instance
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
					return typeof(TPlMacRomanian);
				}
			}
			static MetaClass()
			{
				fInstance = new TPlMacRomanian.MetaClass();
			}
			public override Object @new()
			{
				return new TPlMacRomanian();
			}
			public override Object @new(int Shift)
			{
				return new TPlMacRomanian(Shift);
			}
			public override Object @new(bool NoInit)
			{
				return new TPlMacRomanian(NoInit);
			}
		}
	}//class TPlMacRomanian
}
