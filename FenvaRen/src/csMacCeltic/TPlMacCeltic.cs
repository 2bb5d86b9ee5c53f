/*
 * Defines a Mac character set on top of TPlASCII that overrides only its aliases, category and
 * description. The static constructor registers the MetaClass singleton with RegisterCharset. The
 * nested MetaClass creates instances through @new overloads that match the three constructors.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace csMacCeltic
{
	[ComVisible(true)]
	public class TPlMacCeltic : TPlASCII
	{
		static TPlMacCeltic()
		{
			// Runs once, before the first instance or static member is used, so registration waits
			// until the type is first touched. Reading MetaClass.Instance first runs MetaClass's
			// static constructor, so the singleton passed here is already set.
			SBChSConvBase.__Global.RegisterCharset(TPlMacCeltic.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			// Comma-separated alias names, returned as one string.
			return "x-mac-celtic,macceltic";
		}

		public override string GetCategory()
		{
			return "Central European";
		}

		public override string GetDescription()
		{
			return "Celtic (Mac)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlMacCeltic()
		{
		}

		public TPlMacCeltic(int Shift) : base(Shift)
		{
		}

		public TPlMacCeltic(bool NoInit) : base(NoInit)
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
					return typeof(TPlMacCeltic);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlMacCeltic();
			}

			public override object @new(int Shift)
			{
				return new TPlMacCeltic(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlMacCeltic(NoInit);
			}
		}
	}
}
