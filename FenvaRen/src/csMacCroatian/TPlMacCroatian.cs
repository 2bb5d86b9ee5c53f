/*
 * Defines a Mac character set on top of TPlASCII, changing only its aliases, category and
 * description. The static constructor hands the MetaClass singleton to RegisterCharset. The nested
 * MetaClass constructs instances through @new overloads that mirror the three constructors.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace csMacCroatian
{
	[ComVisible(true)]
	public class TPlMacCroatian : TPlASCII
	{
		static TPlMacCroatian()
		{
			// Runs a single time, before the first instance or static access, so registration
			// depends on this type being touched. Reading MetaClass.Instance runs MetaClass's
			// static constructor beforehand, so fInstance is already set when it is registered.
			SBChSConvBase.__Global.RegisterCharset(TPlMacCroatian.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			// Comma-separated list of alias names in one string.
			return "x-mac-croatian,10082,maccroatian";
		}

		public override string GetCategory()
		{
			return "Central European";
		}

		public override string GetDescription()
		{
			return "Croatian (Mac)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlMacCroatian()
		{
		}

		public TPlMacCroatian(int Shift) : base(Shift)
		{
		}

		public TPlMacCroatian(bool NoInit) : base(NoInit)
		{
		}

		public class MetaClass : TPlASCII.MetaClass
		{
			internal static readonly MetaClass fInstance;

			public MetaClass()
			{
			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public virtual System.Type ActualType
			{
				get
				{
					return typeof(TPlMacCroatian);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlMacCroatian();
			}

			public override object @new(int Shift)
			{
				return new TPlMacCroatian(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlMacCroatian(NoInit);
			}
		}
	}
}
