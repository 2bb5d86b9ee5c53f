/*
 * Registers a Mac Thai charset that adds only naming data to TPlASCII, from which it inherits
 * every conversion method. Registration happens in the static constructor on the first use of
 * TPlMacThai. The registered MetaClass singleton builds new instances through @new, forwarding to
 * the matching constructor.
 */
using System;
using SBChSConvBase;
using csMacThai;
namespace csMacThai
{
	[System.Runtime.InteropServices.ComVisible( true )]public class TPlMacThai : SBChSConvBase.TPlASCII
	{
		
		
		static TPlMacThai(){
			SBChSConvBase.__Global.RegisterCharset( TPlMacThai.MetaClass.Instance );
		}
		protected internal override string GetAliases()
		{
			// Comma-separated alias list. The numeric entry is kept as text like the others.
			return "x-mac-thai,10021,macthai";
		}
		public override string GetCategory()
		{
			return "South-West Asian";
		}
		public override string GetDescription()
		{
			return "Thai (Mac)";
		}
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlMacThai.MetaClass.fInstance;
		}
		public TPlMacThai() : base()
		{
		}
		public TPlMacThai(int Shift) : base(Shift)
		{
		}
		public TPlMacThai(bool NoInit) : base(NoInit)
		{
		}
		/// <summary>
		/// A new MetaClass rather than an override, so TPlMacThai.MetaClass.Instance and
		/// TPlASCII.MetaClass.Instance are different objects.
		/// </summary>
		public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			internal static readonly TPlMacThai.MetaClass fInstance;
			public MetaClass()
			{
			}
			public static TPlMacThai.MetaClass Instance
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
					return typeof(TPlMacThai);
				}
			}
			static MetaClass()
			{
				fInstance = new TPlMacThai.MetaClass();
			}
			public override Object @new()
			{
				return new TPlMacThai();
			}
			public override Object @new(int Shift)
			{
				return new TPlMacThai(Shift);
			}
			public override Object @new(bool NoInit)
			{
				return new TPlMacThai(NoInit);
			}
		}
	}//class TPlMacThai
}
