/*
 * Defines a Mac character set derived from TPlASCII that overrides only its aliases, category and
 * description. The static constructor registers the MetaClass singleton through RegisterCharset.
 * The nested MetaClass creates instances through @new overloads that correspond to the three
 * constructors.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace csMacIcelandic
{
	[ComVisible(true)]
	public class TPlMacIcelandic : TPlASCII
	{
		static TPlMacIcelandic()
		{
			// Runs once, before any instance is built or any static member is read, so the charset
			// is registered only after this type is first touched. Accessing MetaClass.Instance
			// runs MetaClass's static constructor first, so fInstance is already assigned.
			SBChSConvBase.__Global.RegisterCharset(TPlMacIcelandic.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			// All alias names are returned as one comma-separated string.
			return "x-mac-icelandic,10079,maciceland";
		}

		public override string GetCategory()
		{
			return "Central European";
		}

		public override string GetDescription()
		{
			return "Icelandic (Mac)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlMacIcelandic()
		{
		}

		public TPlMacIcelandic(int Shift) : base(Shift)
		{
		}

		public TPlMacIcelandic(bool NoInit) : base(NoInit)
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
					return typeof(TPlMacIcelandic);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlMacIcelandic();
			}

			public override object @new(int Shift)
			{
				return new TPlMacIcelandic(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlMacIcelandic(NoInit);
			}
		}
	}
}
