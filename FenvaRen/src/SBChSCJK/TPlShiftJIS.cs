using System;
using SBChSConvBase;
using SBStrUtils;
using SBUtils;
namespace SBChSCJK
{
	/// <summary>
	/// <p>The TPlShiftJIS class represents 
	/// the Shift_JIS   encoding.</p>
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPlShiftJIS : TPlMixedCharset
	{
		private static readonly TPlCharset.MetaClass[] aeg;
		
		static TPlShiftJIS()
		{
			// Charsets are tried in this order, and the index into this array is the Index passed
			// to GetCharsetClass. Keep it in step with GetCharsetsCount.
			aeg = new TPlCharset.MetaClass[]{csShiftJIS.TPlShiftJISData.MetaClass.Instance, TPlShiftJISCode.MetaClass.Instance, TPlISO_8859_1.MetaClass.Instance};
			// Registration runs from the static constructor, so the charset becomes known the
			// first time this type is touched.
			SBChSConvBase.__Global.RegisterCharset(TPlShiftJIS.MetaClass.Instance);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			return aeg[Index];
		}
		
		protected internal override int GetCharsetsCount()
		{
			// Must equal the length of aeg. A larger value makes GetCharsetClass index past the
			// array.
			return 3;
		}
		
		protected internal override int GetCharsetShift(int Index)
		{
			// Every sub-charset uses its bytes as they are, with no shift.
			return 0;
		}
		
		protected internal override string GetAliases()
		{
			// A single comma-separated list with no spaces, including the numeric code page names.
			return "shift_jis,csShiftJIS,csWindows31J,ms_Kanji,shift-jis,x-ms-cp932,x-sjis,cp932,932";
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
			return "Japanese (Shift-JIS)";
		}
		
		/// <summary>
		/// Gets <see cref="TPlCharset.MetaClass"/> of this charset.
		/// </summary>
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlShiftJIS.MetaClass.fInstance;
		}

		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="TPlShiftJIS"/> class.
		/// </summary>
		public TPlShiftJIS()
		{
		}
		
		/// <param name="Shift">Character bit shift to be used in 
		/// character arithmetic. For example, set 
		/// Shift to 0x80 means converting characters to/from 0x80-0xFF.</param>
		/// <seealso cref="TPlCharset.Shift"/>
		public TPlShiftJIS(int Shift) : base(Shift)
		{
		}
		
		public TPlShiftJIS(bool NoInit) : base(NoInit)
		{
		}
		
		public new class MetaClass : TPlMixedCharset.MetaClass
		{
			internal static readonly TPlShiftJIS.MetaClass fInstance;
			
			public MetaClass()
			{
			}
			
			public static TPlShiftJIS.MetaClass Instance { get { return fInstance; } }
			
			public override Type ActualType { get { return typeof(TPlShiftJIS); } }

			static MetaClass()
			{
				// The single shared instance that Instance and GetMetaClass return.
				fInstance = new TPlShiftJIS.MetaClass();
			}

			public override object @new()
			{
				return new TPlShiftJIS();
			}

			public override object @new(int Shift)
			{
				return new TPlShiftJIS(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlShiftJIS(NoInit);
			}
		}
	}
}
