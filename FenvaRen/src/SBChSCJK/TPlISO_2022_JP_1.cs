/*
 * Describes ISO-2022-JP-1 to the TPlCustomISO_2022Charset base as six subcharsets, each forming
 * its own group with its own escape sequence. The charset registers itself globally when the type
 * is initialized. The three static arrays are parallel by index (subcharset, byte shift, escape
 * sequence), and their length must match both counts, 6.
 */
using System;
using SBChSConvBase;
using SBConstants;
using SBStrUtils;
namespace SBChSCJK
{
	/// <summary>
	/// <p>The TPlISO_2022_JP_1 class represents 
	/// the ISO-2022-JP-1 encoding.</p>
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPlISO_2022_JP_1 : TPlCustomISO_2022Charset
	{
		private static readonly TPlCharset.MetaClass[] ael;
		private static readonly int[] aem;
		private static readonly TByteArrayConst[] aen;
		
		static TPlISO_2022_JP_1()
		{
			// JIS_0201 and JIS_0208 each appear twice; each pair differs only in shift and escape
			// sequence.
			ael = new TPlCharset.MetaClass[]{TPlASCII.MetaClass.Instance, csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance, csJIS_0212.TPlJIS_0212.MetaClass.Instance};
			// Only index 1, the JIS_0201 entry selected by ESC ( I, carries shift -128; all others
			// are unshifted.
			aem = new int[]{0, -128, 0, 0, 0, 0};
			aen = new TByteArrayConst[]{(TByteArrayConst) "\x001B(B", (TByteArrayConst) "\x001B(I", (TByteArrayConst) "\x001B(J", (TByteArrayConst) "\x001B$B", (TByteArrayConst) "\x001B$@", (TByteArrayConst) "\x001B$(D"};
			SBChSConvBase.__Global.RegisterCharset(TPlISO_2022_JP_1.MetaClass.Instance);
		}
		
		/// <summary>
		/// Index is used as is; a value outside 0 to 5 throws IndexOutOfRangeException.
		/// </summary>
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			return ael[Index];
		}
		
		protected internal override int GetCharsetShift(int Index)
		{
			return aem[Index];
		}
		
		protected internal override int GetCharsetsCount()
		{
			return 6;
		}
		
		/// <summary>
		/// Identity mapping: group i is charset i, so GetGroupsCount must equal GetCharsetsCount.
		/// </summary>
		protected internal override int GetCharsetGroup(int Index)
		{
			return Index;
		}
		
		protected internal override int GetGroupsCount()
		{
			return 6;
		}
		
		/// <summary>
		/// GroupIndex indexes aen directly, so valid values are 0 to 5.
		/// </summary>
		protected internal override byte[] GetGroupShiftString(int GroupIndex)
		{
			return (byte[]) aen[GroupIndex];
		}
		
		protected internal override string GetAliases()
		{
			// Comma-separated alias names with no spaces.
			return "iso-2022-jp-1,csISO2022JP_1";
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
			return "Japanese (ISO-2022-JP-1)";
		}
		
		/// <summary>
		/// Gets <see cref="TPlCharset.MetaClass"/> of this charset.
		/// </summary>
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlISO_2022_JP_1.MetaClass.fInstance;
		}

		public TPlISO_2022_JP_1()
		{
		}
		
		public TPlISO_2022_JP_1(bool NoInit) : base(NoInit)
		{
		}
		
		/// <param name="Shift">Character bit shift to be used in 
		/// character arithmetic. For example, set 
		/// Shift to 0x80 means converting characters to/from 0x80-0xFF.</param>
		/// <seealso cref="TPlCharset.Shift"/>
		public TPlISO_2022_JP_1(int Shift) : base(Shift)
		{
		}
		
		public new class MetaClass : TPlCustomISO_2022Charset.MetaClass
		{
			/// <summary>
			/// Singleton created by the static constructor and returned by both Instance and
			/// GetMetaClass.
			/// </summary>
			internal static readonly TPlISO_2022_JP_1.MetaClass fInstance;
			
			public MetaClass()
			{
			}
			
			public static TPlISO_2022_JP_1.MetaClass Instance { get { return fInstance; } }
			
			public override Type ActualType { get { return typeof(TPlISO_2022_JP_1); } }

			static MetaClass()
			{
				fInstance = new TPlISO_2022_JP_1.MetaClass();
			}

			public override object @new()
			{
				return new TPlISO_2022_JP_1();
			}

			public override object @new(bool NoInit)
			{
				return new TPlISO_2022_JP_1(NoInit);
			}

			public override object @new(int Shift)
			{
				return new TPlISO_2022_JP_1(Shift);
			}
		}
	}
}
