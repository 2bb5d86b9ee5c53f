/*
 * Defines a Mac character set derived from TPlASCII that supplies only its aliases, category and
 * description. The static constructor registers the MetaClass singleton through RegisterCharset.
 * The nested MetaClass builds instances through @new overloads matching the three constructors,
 * and ActualType reports this class.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace csMacCentralEuropean
{
	[ComVisible(true)]
	public class TPlMacCentralEuropean : TPlASCII
	{
		static TPlMacCentralEuropean()
		{
			// The language runs this once, before the first instance or static member is used, so
			// the charset is registered only after this type is first touched. Reading Instance
			// triggers MetaClass's own static constructor first, so a set singleton is passed.
			SBChSConvBase.__Global.RegisterCharset(TPlMacCentralEuropean.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			// All aliases are packed into one comma-separated string.
			return "x-mac-ce,mac-ce,x-mac-centeuro,cmac,macce,maccentraleurope,10029,x-mac-latin2";
		}

		public override string GetCategory()
		{
			return "Central European";
		}

		public override string GetDescription()
		{
			return "Central European (Mac)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlMacCentralEuropean()
		{
		}

		public TPlMacCentralEuropean(int Shift) : base(Shift)
		{
		}

		public TPlMacCentralEuropean(bool NoInit) : base(NoInit)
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

			public override System.Type ActualType
			{
				get
				{
					return typeof(TPlMacCentralEuropean);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlMacCentralEuropean();
			}

			public override object @new(int Shift)
			{
				return new TPlMacCentralEuropean(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlMacCentralEuropean(NoInit);
			}
		}
	}
}
