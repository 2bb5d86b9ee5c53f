/*
 * Defines a Mac character set derived from TPlASCII that overrides only its aliases, category and
 * description. The static constructor registers the MetaClass singleton through RegisterCharset.
 * The nested MetaClass builds instances with @new overloads corresponding to the three
 * constructors.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace csMacCyrillic
{
	[ComVisible(true)]
	public class TPlMacCyrillic : TPlASCII
	{
		static TPlMacCyrillic()
		{
			// Executes once, before any instance or static member of this class is used, so the
			// charset is not registered until then. Accessing MetaClass.Instance first runs that
			// class's static constructor, so the registered singleton already exists.
			SBChSConvBase.__Global.RegisterCharset(TPlMacCyrillic.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			// One comma-separated string holding every alias, including several separate names.
			return "x-mac-cyrillic,10007,maccyrillic,maccyr,x-mac-ukraine,10017,macukraine,macukr";
		}

		public override string GetCategory()
		{
			return "Cyrillic";
		}

		public override string GetDescription()
		{
			return "Cyrillic (Mac)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlMacCyrillic()
		{
		}

		public TPlMacCyrillic(int Shift) : base(Shift)
		{
		}

		public TPlMacCyrillic(bool NoInit) : base(NoInit)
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
					return typeof(TPlMacCyrillic);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlMacCyrillic();
			}

			public override object @new(int Shift)
			{
				return new TPlMacCyrillic(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlMacCyrillic(NoInit);
			}
		}
	}
}
