/*
 * Describes ISO-2022-JP-2 to the TPlCustomISO_2022Charset base as eight subcharsets, each forming
 * its own group with its own escape sequence. The charset registers itself in the global charset
 * list when the type is initialized. It extends the ISO-2022-JP-1 layout with GB_2312 and
 * KS_X_1001. The arrays aeo, aep and aeq are parallel by index and must each hold 8 entries.
 */
using System;
using SBChSConvBase;
using SBConstants;
using SBStrUtils;
namespace SBChSCJK
{
	/// <summary>
	/// <p>The TPlISO_2022_JP_2 class represents 
	/// the ISO-2022-JP-2 encoding.</p>
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPlISO_2022_JP_2 : TPlCustomISO_2022Charset
	{
		private static readonly TPlCharset.MetaClass[] aeo;
		private static readonly int[] aep;
		private static readonly TByteArrayConst[] aeq;
		
		static TPlISO_2022_JP_2()
		{
			// Indexes 0 to 5 follow the ISO-2022-JP-1 order; 6 is GB_2312 and 7 is KS_X_1001.
			aeo = new TPlCharset.MetaClass[]{TPlASCII.MetaClass.Instance, csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance, csJIS_0212.TPlJIS_0212.MetaClass.Instance, csGB_2312.TPlGB_2312.MetaClass.Instance, csKS_X_1001.TPlKS_X_1001.MetaClass.Instance};
			// Only index 1 is shifted, by -128; the other seven are used unshifted.
			aep = new int[]{0, -128, 0, 0, 0, 0, 0, 0};
			// Entry i is the escape sequence for charset i; ESC $ A and ESC $ ( C select the two
			// added tables.
			aeq = new TByteArrayConst[]{(TByteArrayConst) "\x001B(B", (TByteArrayConst) "\x001B(I", (TByteArrayConst) "\x001B(J", (TByteArrayConst) "\x001B$B", (TByteArrayConst) "\x001B$@", (TByteArrayConst) "\x001B$(D", (TByteArrayConst) "\x001B$A", (TByteArrayConst) "\x001B$(C"};
			SBChSConvBase.__Global.RegisterCharset(TPlISO_2022_JP_2.MetaClass.Instance);
		}
		
		/// <summary>
		/// Index is used as is; a value outside 0 to 7 throws IndexOutOfRangeException.
		/// </summary>
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			return aeo[Index];
		}
		
		protected internal override int GetCharsetShift(int Index)
		{
			return aep[Index];
		}
		
		protected internal override int GetCharsetsCount()
		{
			return 8;
		}
		
		/// <summary>
		/// Group equals charset index, so each of the eight groups holds one charset.
		/// </summary>
		protected internal override int GetCharsetGroup(int Index)
		{
			return Index;
		}
		
		protected internal override int GetGroupsCount()
		{
			return 8;
		}
		
		/// <summary>
		/// GroupIndex must be 0 to 7, since it indexes aeq without checks.
		/// </summary>
		protected internal override byte[] GetGroupShiftString(int GroupIndex)
		{
			return (byte[]) aeq[GroupIndex];
		}
		
		protected internal override string GetAliases()
		{
			// Comma-separated alias names.
			return "iso-2022-jp-2,csISO2022JP_2";
		}
		
		/// <summary>
		/// Gets the name of the category this charset belongs to.
		/// </summary>
		public override string GetCategory()
		{
			return "Japanese";
		}
		
		/// <summary>
		/// Gets the description of this charset. 
		/// </summary>
		public override string GetDescription()
		{
			return "Japanese (ISO-2022-JP-2)";
		}
		
		/// <summary>
		/// Gets <see cref="TPlCharset.MetaClass"/> of this charset.
		/// </summary>
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlISO_2022_JP_2.MetaClass.fInstance;
		}

		public TPlISO_2022_JP_2()
		{
		}
		
		public TPlISO_2022_JP_2(bool NoInit) : base(NoInit)
		{
		}
		
		/// <param name="Shift">Character bit shift to be used in 
		/// character arithmetic. For example, set 
		/// Shift to 0x80 means converting characters to/from 0x80-0xFF.</param>
		/// <seealso cref="TPlCharset.Shift"/>
		public TPlISO_2022_JP_2(int Shift) : base(Shift)
		{
		}
		
		public new class MetaClass : TPlCustomISO_2022Charset.MetaClass
		{
			/// <summary>
			/// Singleton built once by the static constructor; Instance and GetMetaClass both
			/// return it.
			/// </summary>
			internal static readonly TPlISO_2022_JP_2.MetaClass fInstance;
			
			public MetaClass()
			{
			}
			
			public static TPlISO_2022_JP_2.MetaClass Instance { get { return fInstance; } }
			
			public override Type ActualType { get { return typeof(TPlISO_2022_JP_2); } }

			static MetaClass()
			{
				fInstance = new TPlISO_2022_JP_2.MetaClass();
			}

			public override object @new()
			{
				return new TPlISO_2022_JP_2();
			}

			public override object @new(bool NoInit)
			{
				return new TPlISO_2022_JP_2(NoInit);
			}

			public override object @new(int Shift)
			{
				return new TPlISO_2022_JP_2(Shift);
			}
		}
	}
}
