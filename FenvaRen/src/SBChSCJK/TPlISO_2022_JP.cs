using System;
using SBChSConvBase;
using SBConstants;
using SBStrUtils;
namespace SBChSCJK
{
	/// <summary>
	/// <p>The TPlISO_2022_JP class represents 
	/// the ISO-2022-JP   encoding.</p>
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPlISO_2022_JP : TPlCustomISO_2022Charset
	{
		private static readonly TPlCharset.MetaClass[] aej;
		private static readonly TByteArrayConst[] aek;
		
		static TPlISO_2022_JP()
		{
			// JIS_0208 appears twice so that each escape sequence in aek has its own slot. Either
			// slot decodes with the same table.
			aej = new TPlCharset.MetaClass[]{TPlASCII.MetaClass.Instance, csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance};
			// Parallel to aej. Entry i is the escape sequence written before switching to charset
			// i. Reordering one array without the other pairs charsets with the wrong escape.
			aek = new TByteArrayConst[]{(TByteArrayConst) "\x001B(B", (TByteArrayConst) "\x001B(J", (TByteArrayConst) "\x001B$B", (TByteArrayConst) "\x001B$@"};
			SBChSConvBase.__Global.RegisterCharset(TPlISO_2022_JP.MetaClass.Instance);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			return aej[Index];
		}
		
		protected internal override int GetCharsetsCount()
		{
			// Must equal the lengths of aej and aek.
			return 4;
		}
		
		protected internal override int GetCharsetGroup(int Index)
		{
			// One group per charset, so a group index is also a charset index into aek.
			return Index;
		}
		
		protected internal override int GetGroupsCount()
		{
			// Kept equal to GetCharsetsCount because every charset is its own group.
			return 4;
		}
		
		protected internal override byte[] GetGroupShiftString(int GroupIndex)
		{
			// Returns the shared array held in aek, so callers should not modify the bytes.
			return (byte[]) aek[GroupIndex];
		}
		
		protected internal override string GetAliases()
		{
			// The numeric code page names are all mapped onto this one implementation.
			return "iso-2022-jp,csISO2022JP,_iso-2022-jp$SIO,_iso-2022-jp$ESC,50221,50222,50220";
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
			return "Japanese (ISO-2022-JP)";
		}
		
		/// <summary>
		/// Gets <see cref="TPlCharset.MetaClass"/> of this charset.
		/// </summary>
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlISO_2022_JP.MetaClass.fInstance;
		}

		public TPlISO_2022_JP()
		{
		}
		
		public TPlISO_2022_JP(bool NoInit) : base(NoInit)
		{
		}
		
		/// <param name="Shift">Character bit shift to be used in 
		/// character arithmetic. For example, set 
		/// Shift to 0x80 means converting characters to/from 0x80-0xFF.</param>
		/// <seealso cref="TPlCharset.Shift"/>
		public TPlISO_2022_JP(int Shift) : base(Shift)
		{
		}
		
		/// <summary>
		/// Factory used by the registry. Each overload forwards to the matching constructor.
		/// </summary>
		public new class MetaClass : TPlCustomISO_2022Charset.MetaClass
		{
			internal static readonly TPlISO_2022_JP.MetaClass fInstance;
			
			public MetaClass()
			{
			}
			
			public static TPlISO_2022_JP.MetaClass Instance { get { return fInstance; } }
			
			public override Type ActualType { get { return typeof(TPlISO_2022_JP); } }

			static MetaClass()
			{
				fInstance = new TPlISO_2022_JP.MetaClass();
			}

			public override object @new()
			{
				return new TPlISO_2022_JP();
			}

			public override object @new(bool NoInit)
			{
				return new TPlISO_2022_JP(NoInit);
			}

			public override object @new(int Shift)
			{
				return new TPlISO_2022_JP(Shift);
			}
		}
	}
}
