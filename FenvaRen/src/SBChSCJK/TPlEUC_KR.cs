/*
 * Describes EUC-KR as a mixed charset of two parts, found by index: ASCII at index 0 with shift 0
 * and KS_X_1001 at index 1 with shift 128. The static constructor fills both tables and then
 * registers the MetaClass singleton. Through that singleton, instances are made by @new overloads
 * that forward to the matching constructor.
 */
using System;
using SBChSConvBase;
using csKS_X_1001;
namespace SBChSCJK
{
	[System.Runtime.InteropServices.ComVisible( true )]public class TPlEUC_KR : TPlCustomEUCCharset
	{
		
		
		private static readonly SBChSConvBase.TPlCharset.MetaClass[] EUCKRCharsets;
		private static readonly int[] EUCKRShifts;

		static TPlEUC_KR(){
			EUCKRCharsets = new SBChSConvBase.TPlCharset.MetaClass[]{(SBChSConvBase.TPlCharset.MetaClass)SBChSConvBase.TPlASCII.MetaClass.Instance, (SBChSConvBase.TPlCharset.MetaClass)csKS_X_1001.TPlKS_X_1001.MetaClass.Instance};
			// Paired by index with EUCKRCharsets. Both arrays must keep the length that
			// GetCharsetsCount reports.
			EUCKRShifts = new int[]{0, 128};
			// Reading MetaClass.Instance here runs the nested type's static constructor first, so
			// the value registered is never null.
			SBChSConvBase.__Global.RegisterCharset( TPlEUC_KR.MetaClass.Instance );
		}
		protected internal override SBChSConvBase.TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			return EUCKRCharsets[Index];
		}
		protected internal override int GetCharsetsCount()
		{
			// Hard-coded to match the two table entries; an Index of 2 or more makes
			// GetCharsetClass and GetCharsetShift throw IndexOutOfRangeException.
			return 2;
		}
		protected internal override int GetCharsetShift(int Index)
		{
			return EUCKRShifts[Index];
		}
		protected internal override string GetAliases()
		{
			return "euc-kr,euc_kr,euckr,csEUCKR,51949";
		}
		public override string GetCategory()
		{
			return "Korean";
		}
		public override string GetDescription()
		{
			return "Korean (EUC)";
		}
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlEUC_KR.MetaClass.fInstance;
		}
		public TPlEUC_KR() : base()
		{
		}
		public TPlEUC_KR(bool NoInit) : base(NoInit)
		{
		}
		public TPlEUC_KR(int Shift) : base(Shift)
		{
		}
		/// <summary>
		/// Hides the base MetaClass with new. Instance and GetMetaClass both return fInstance, so
		/// every TPlEUC_KR shares this one object.
		/// </summary>
		public new class MetaClass : TPlCustomEUCCharset.MetaClass
		{
			internal static readonly TPlEUC_KR.MetaClass fInstance;
			public MetaClass()
			{
			}
			public static TPlEUC_KR.MetaClass Instance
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
					return typeof(TPlEUC_KR);
				}
			}
			static MetaClass()
			{
				fInstance = new TPlEUC_KR.MetaClass();
			}
			public override Object @new()
			{
				return new TPlEUC_KR();
			}
			public override Object @new(bool NoInit)
			{
				return new TPlEUC_KR(NoInit);
			}
			public override Object @new(int Shift)
			{
				return new TPlEUC_KR(Shift);
			}
		}
	}//class TPlEUC_KR
}
