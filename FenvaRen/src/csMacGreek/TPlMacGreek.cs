/*
 * Defines a Mac character set derived from TPlASCII with overrides only for its aliases, category
 * and description. The static constructor registers the MetaClass singleton via RegisterCharset.
 * The nested MetaClass constructs instances through @new overloads matching the three
 * constructors.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace csMacGreek
{
	[ComVisible(true)]
	public class TPlMacGreek : TPlASCII
	{
		static TPlMacGreek()
		{
			// Runs once, before first use of an instance or static member, so the charset is
			// registered only after this type is first touched. Reading MetaClass.Instance runs
			// MetaClass's static constructor first, so the value passed is already set.
			SBChSConvBase.__Global.RegisterCharset(TPlMacGreek.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			// Aliases are given as a single comma-separated string.
			return "x-mac-greek,10006,macgreek";
		}

		public override string GetCategory()
		{
			return "South European";
		}

		public override string GetDescription()
		{
			return "Greek (Mac)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlMacGreek()
		{
		}

		public TPlMacGreek(int Shift) : base(Shift)
		{
		}

		public TPlMacGreek(bool NoInit) : base(NoInit)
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
					return typeof(TPlMacGreek);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlMacGreek();
			}

			public override object @new(int Shift)
			{
				return new TPlMacGreek(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlMacGreek(NoInit);
			}
		}
	}
}
