/*
 * Defines a Mac character set on TPlASCII that only supplies its aliases, category and
 * description. The static constructor registers the MetaClass singleton with RegisterCharset. The
 * nested MetaClass creates instances through @new overloads that mirror the three constructors.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace csMacGaelic
{
	[ComVisible(true)]
	public class TPlMacGaelic : TPlASCII
	{
		static TPlMacGaelic()
		{
			// Runs once, before the first instance is created or a static member is used, so
			// registration happens only once this type is touched. MetaClass.Instance triggers
			// MetaClass's static constructor first, so fInstance is already assigned when it is
			// registered.
			SBChSConvBase.__Global.RegisterCharset(TPlMacGaelic.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			// Comma-separated alias names held in one string.
			return "x-mac-gaelic,macgaelic";
		}

		public override string GetCategory()
		{
			return "North European";
		}

		public override string GetDescription()
		{
			return "Gaelic (Mac)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlMacGaelic()
		{
		}

		public TPlMacGaelic(int Shift) : base(Shift)
		{
		}

		public TPlMacGaelic(bool NoInit) : base(NoInit)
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
					return typeof(TPlMacGaelic);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlMacGaelic();
			}

			public override object @new(int Shift)
			{
				return new TPlMacGaelic(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlMacGaelic(NoInit);
			}
		}
	}
}
