/*
 * Registers a Mac Roman charset that takes all conversion behaviour from TPlASCII and adds only
 * its aliases, category and description. Registration runs in the static constructor the first
 * time TPlMacRoman itself is touched, for example by creating an instance. Reading only
 * TPlMacRoman.MetaClass.Instance does not trigger it, because the nested class is a separate type.
 */
using System;
using SBChSConvBase;
using csMacRoman;
namespace csMacRoman
{
	[System.Runtime.InteropServices.ComVisible( true )]public class TPlMacRoman : SBChSConvBase.TPlASCII
	{
		
		
		static TPlMacRoman(){
			SBChSConvBase.__Global.RegisterCharset( TPlMacRoman.MetaClass.Instance );
		}
		protected internal override string GetAliases()
		{
			// One comma-separated string of alias names, one of which is numeric.
			return "macintosh,x-mac-roman,csMacintosh,mac,macroman,applemac,10000";
		}
		public override string GetCategory()
		{
			return "Western European";
		}
		public override string GetDescription()
		{
			return "Roman (Mac)";
		}
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlMacRoman.MetaClass.fInstance;
		}
		public TPlMacRoman() : base()
		{
		}
		public TPlMacRoman(int Shift) : base(Shift)
		{
		}
		public TPlMacRoman(bool NoInit) : base(NoInit)
		{
		}
		/// <summary>
		/// Hides TPlASCII.MetaClass with new, so GetMetaClass returns this type's fInstance rather
		/// than the base one.
		/// </summary>
		public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			internal static readonly TPlMacRoman.MetaClass fInstance;
			public MetaClass()
			{
			}
			public static TPlMacRoman.MetaClass Instance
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
					return typeof(TPlMacRoman);
				}
			}
			static MetaClass()
			{
				fInstance = new TPlMacRoman.MetaClass();
			}
			public override Object @new()
			{
				return new TPlMacRoman();
			}
			public override Object @new(int Shift)
			{
				return new TPlMacRoman(Shift);
			}
			public override Object @new(bool NoInit)
			{
				return new TPlMacRoman(NoInit);
			}
		}
	}//class TPlMacRoman
}
