/*
 * Defines the GBK/GB2312 mixed charset from three subcharsets: ASCII, the GBK data table and
 * GB_2312. Each is paired by index with a byte shift. The charset registers itself with the global
 * charset registry when the type is first initialized. The TPlMixedCharset base queries the class,
 * shift and count overrides, and MetaClass is the singleton factory that builds instances through
 * the same three constructors.
 */
using System;
using SBChSConvBase;
using SBStrUtils;
namespace SBChSCJK
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPlGBK : TPlMixedCharset
	{
		/// <summary>
		/// Parallel to aes: entry i is the subcharset whose shift is aes[i], and both arrays must
		/// hold exactly GetCharsetsCount() entries.
		/// </summary>
		private static readonly TPlCharset.MetaClass[] aer;
		private static readonly int[] aes;
		
		static TPlGBK()
		{
			aer = new TPlCharset.MetaClass[]{TPlASCII.MetaClass.Instance, csGBK.TPlGBKData.MetaClass.Instance, csGB_2312.TPlGB_2312.MetaClass.Instance};
			// Only GB_2312 is shifted, by 128 (0x80); ASCII and the GBK table are used unshifted.
			aes = new int[]{0, 0, 128};
			SBChSConvBase.__Global.RegisterCharset(TPlGBK.MetaClass.Instance);
		}
		
		/// <summary>
		/// Index is used as is; a value outside 0 to 2 throws IndexOutOfRangeException.
		/// </summary>
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			return aer[Index];
		}
		
		protected internal override int GetCharsetsCount()
		{
			return 3;
		}
		
		protected internal override int GetCharsetShift(int Index)
		{
			return aes[Index];
		}
		
		protected internal override string GetAliases()
		{
			return "gbk,gb2312,chinese,cn-gb,csgb2312,csgb231280,csiso58,gb231280,gb_2312-80,gb2312-80,iso-ir-58,csISO58GB231280,CP936,936,MS936,windows-936";
		}
		
		public override string GetCategory()
		{
			return "Chinese";
		}
		
		public override string GetDescription()
		{
			return "Chinese Simplified (GBK/GB2312)";
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlGBK.MetaClass.fInstance;
		}

		public TPlGBK()
		{
		}
		
		/// <param name="Shift">Character bit shift to be used in 
		/// character arithmetic. For example, set 
		/// Shift to 0x80 means converting characters to/from 0x80-0xFF.</param>
		/// <seealso cref="TPlCharset.Shift"/>
		public TPlGBK(int Shift) : base(Shift)
		{
		}
		
		public TPlGBK(bool NoInit) : base(NoInit)
		{
		}

		public new class MetaClass : TPlMixedCharset.MetaClass
		{
			internal static readonly TPlGBK.MetaClass fInstance;
			
			public MetaClass()
			{
			}
			
			public static TPlGBK.MetaClass Instance { get { return fInstance; } }
			
			public override Type ActualType { get { return typeof(TPlGBK); } }

			static MetaClass()
			{
				fInstance = new TPlGBK.MetaClass();
			}

			public override object @new()
			{
				return new TPlGBK();
			}

			public override object @new(int Shift)
			{
				return new TPlGBK(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlGBK(NoInit);
			}
		}
	}
}
