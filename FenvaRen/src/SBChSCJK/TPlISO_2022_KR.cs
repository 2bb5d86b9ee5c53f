/*
 * Describes ISO-2022-KR as two charsets, ISO_8859_1 and KS_X_1001, each forming its own shift
 * group. For a given index the base class can ask for the charset class, its designation bytes
 * and, through GetCharsetGroup, the group whose shift byte selects it. The static constructor
 * builds all three tables and registers the MetaClass singleton, whose @new overloads create
 * instances.
 */
using System;
using SBChSConvBase;
using csKS_X_1001;
namespace SBChSCJK
{
	[System.Runtime.InteropServices.ComVisible(true)]public class TPlISO_2022_KR : TPlCustomISO_2022Charset
	{
		private static readonly SBChSConvBase.TPlCharset.MetaClass[] ISO_2022_KRCharsets;
		private static readonly SBConstants.TByteArrayConst[] ISO_2022_KRDesignations;
		private static readonly SBConstants.TByteArrayConst[] ISO_2022_KRShifts;
		static TPlISO_2022_KR()
		{
			ISO_2022_KRCharsets = new SBChSConvBase.TPlCharset.MetaClass[]{(SBChSConvBase.TPlCharset.MetaClass)SBChSConvBase.TPlISO_8859_1.MetaClass.Instance, (SBChSConvBase.TPlCharset.MetaClass)csKS_X_1001.TPlKS_X_1001.MetaClass.Instance};
			// Index 0 has an empty designation. Index 1 gets an escape sequence that starts with
			// byte 0x1B.
			ISO_2022_KRDesignations = new SBConstants.TByteArrayConst[]{(SBConstants.TByteArrayConst)"", (SBConstants.TByteArrayConst)"\x1B$)C"};
			// Indexed by group rather than by charset. Group 0 uses 0x0F (shift in) and group 1
			// uses 0x0E (shift out).
			ISO_2022_KRShifts = new SBConstants.TByteArrayConst[]{(SBConstants.TByteArrayConst)'\x0F', (SBConstants.TByteArrayConst)'\x0E'};
			SBChSConvBase.__Global.RegisterCharset(TPlISO_2022_KR.MetaClass.Instance);
		}

		protected internal override SBChSConvBase.TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			return ISO_2022_KRCharsets[Index];
		}
		protected internal override int GetCharsetsCount()
		{
			return 2;
		}
		protected internal override byte[] GetCharsetDesignationString(int Index)
		{
			return (byte[])ISO_2022_KRDesignations[Index];
		}
		protected internal override int GetCharsetGroup(int Index)
		{
			// Each charset is its own group. For example, Index 1 (KS_X_1001) maps to group 1 and
			// so to the 0x0E shift byte.
			return Index;
		}
		protected internal override int GetGroupsCount()
		{
			// Must equal the length of ISO_2022_KRShifts, since GetGroupShiftString indexes that
			// array without a check.
			return 2;
		}
		protected internal override byte[] GetGroupShiftString(int GroupIndex)
		{
			return (byte[])ISO_2022_KRShifts[GroupIndex];
		}
		protected internal override string GetAliases()
		{
			return "iso-2022-kr,iso-2022_kr,iso_2022_kr,csISO2022KR,50225";
		}
		public override string GetCategory()
		{
			return "Korean";
		}
		public override string GetDescription()
		{
			return "Korean (ISO-2022-KR)";
		}
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlISO_2022_KR.MetaClass.fInstance;
		}
		public TPlISO_2022_KR() : base()
		{
		}
		public TPlISO_2022_KR(bool NoInit) : base(NoInit)
		{
		}
		public TPlISO_2022_KR(int Shift) : base(Shift)
		{
		}
		public new class MetaClass : TPlCustomISO_2022Charset.MetaClass
		{
			internal static readonly TPlISO_2022_KR.MetaClass fInstance;
			public MetaClass()
			{
			}
			public static TPlISO_2022_KR.MetaClass Instance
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
					return typeof(TPlISO_2022_KR);
				}
			}
			static MetaClass()
			{
				fInstance = new TPlISO_2022_KR.MetaClass();
			}
			public override Object @new()
			{
				return new TPlISO_2022_KR();
			}
			public override Object @new(bool NoInit)
			{
				return new TPlISO_2022_KR(NoInit);
			}
			public override Object @new(int Shift)
			{
				return new TPlISO_2022_KR(Shift);
			}
		}
	}//class TPlISO_2022_KR
}
