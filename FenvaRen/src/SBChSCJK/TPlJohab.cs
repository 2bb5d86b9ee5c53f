/*
 * Describes Johab as a mixed charset of three parts, in table order: Johab non-Hangul, Johab
 * Hangul and ISO_8859_1. All three use shift 0. The static constructor fills the table and
 * registers the MetaClass singleton, whose @new overloads mirror the three constructors.
 */
using System;
using SBChSConvBase;
using SBChSCJK;
namespace SBChSCJK
{
	[System.Runtime.InteropServices.ComVisible(true)]public class TPlJohab : SBChSConvBase.TPlMixedCharset
	{
		private static readonly SBChSConvBase.TPlCharset.MetaClass[] JohabCharsets;
		static TPlJohab()
		{
			// This order is what the base class sees through GetCharsetClass. GetCharsetsCount
			// must stay at 3 to match it.
			JohabCharsets = new SBChSConvBase.TPlCharset.MetaClass[]{(SBChSConvBase.TPlCharset.MetaClass)TPlJohabNonHangul.MetaClass.Instance, (SBChSConvBase.TPlCharset.MetaClass)TPlJohabHangul.MetaClass.Instance, (SBChSConvBase.TPlCharset.MetaClass)SBChSConvBase.TPlISO_8859_1.MetaClass.Instance};
			SBChSConvBase.__Global.RegisterCharset(TPlJohab.MetaClass.Instance);
		}

		protected internal override SBChSConvBase.TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			return JohabCharsets[Index];
		}
		protected internal override int GetCharsetsCount()
		{
			return 3;
		}
		protected internal override int GetCharsetShift(int Index)
		{
			// Returns 0 for any Index without a bounds check. GetCharsetClass, by contrast, throws
			// for an Index outside 0..2.
			return 0;
		}
		protected internal override string GetAliases()
		{
			return "Johab,cp1361,1361";
		}
		public override string GetCategory()
		{
			return "Korean";
		}
		public override string GetDescription()
		{
			return "Korean (Johab)";
		}
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlJohab.MetaClass.fInstance;
		}
		public TPlJohab() : base()
		{
		}
		public TPlJohab(int Shift) : base(Shift)
		{
		}
		public TPlJohab(bool NoInit) : base(NoInit)
		{
		}
		public new class MetaClass : SBChSConvBase.TPlMixedCharset.MetaClass
		{
			internal static readonly TPlJohab.MetaClass fInstance;
			public MetaClass()
			{
			}
			public static TPlJohab.MetaClass Instance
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
					return typeof(TPlJohab);
				}
			}
			static MetaClass()
			{
				fInstance = new TPlJohab.MetaClass();
			}
			public override Object @new()
			{
				return new TPlJohab();
			}
			public override Object @new(int Shift)
			{
				return new TPlJohab(Shift);
			}
			public override Object @new(bool NoInit)
			{
				return new TPlJohab(NoInit);
			}
		}
	}//class TPlJohab
}
