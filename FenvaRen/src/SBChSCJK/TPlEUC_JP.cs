using System;
using SBChSCJK;
using SBChSConvBase;
using SBStrUtils;
using SBUtils;
namespace SBChSCJK
{
	/// <summary>
	/// <p>The TPlEUC_JP class represents 
	/// the EUC-JP   encoding.</p>
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPlEUC_JP : TPlCustomEUCCharset
	{
		private static readonly TPlCharset.MetaClass[] aeh;
		private static readonly int[] aei;
		
		static TPlEUC_JP()
		{
			// Index 0 is plain ASCII; index 2 is the JIS_0201 table. Each slot's meaning comes
			// from its aei shift and the position the EUC base class gives it.
			aeh = new TPlCharset.MetaClass[]{TPlASCII.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance, csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0212.TPlJIS_0212.MetaClass.Instance};
			// Parallel to aeh: each entry is the shift for the charset at the same index.
			// Following the Shift parameter doc, 128 moves the 0x00-0x7F codes to 0x80-0xFF.
			aei = new int[]{0, 128, 0, 128};
			SBChSConvBase.__Global.RegisterCharset(TPlEUC_JP.MetaClass.Instance);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			return aeh[Index];
		}
		
		protected internal override int GetCharsetsCount()
		{
			// Must match the length of both aeh and aei.
			return 4;
		}
		
		protected internal override int GetCharsetShift(int Index)
		{
			return aei[Index];
		}
		
		protected internal override string GetAliases()
		{
			// A single comma-separated list with no spaces.
			return "euc-jp,csEUCPkdFmtJapanese,Extended_UNIX_Code_Packed_Format_for_Japanese,x-euc,x-euc-jp,51932";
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
			return "Japanese (EUC)";
		}
		
		/// <summary>
		/// Gets <see cref="TPlCharset.MetaClass"/> of this charset.
		/// </summary>
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlEUC_JP.MetaClass.fInstance;
		}

		public TPlEUC_JP()
		{
		}
		
		public TPlEUC_JP(bool NoInit) : base(NoInit)
		{
		}
		
		/// <param name="Shift">Character bit shift to be used in 
		/// character arithmetic. For example, set 
		/// Shift to 0x80 means converting characters to/from 0x80-0xFF.</param>
		/// <seealso cref="TPlCharset.Shift"/>
		public TPlEUC_JP(int Shift) : base(Shift)
		{
		}
		
		/// <summary>
		/// Factory used by the registry to create instances by metaclass. Each overload forwards to
		/// the matching constructor.
		/// </summary>
		public new class MetaClass : TPlCustomEUCCharset.MetaClass
		{
			internal static readonly TPlEUC_JP.MetaClass fInstance;
			
			public MetaClass()
			{
			}
			
			public static TPlEUC_JP.MetaClass Instance { get { return fInstance; } }
			
			public override Type ActualType { get { return typeof(TPlEUC_JP); } }

			static MetaClass()
			{
				fInstance = new TPlEUC_JP.MetaClass();
			}

			public override object @new()
			{
				return new TPlEUC_JP();
			}

			public override object @new(bool NoInit)
			{
				return new TPlEUC_JP(NoInit);
			}

			public override object @new(int Shift)
			{
				return new TPlEUC_JP(Shift);
			}
		}
	}
}
