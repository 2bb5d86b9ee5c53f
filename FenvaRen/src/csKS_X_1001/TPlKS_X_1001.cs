/*
 * Declares a table-driven character set derived from TPlTableCharset; its constructors only
 * forward Shift or NoInit to the base class. The nested MetaClass holds a single instance, set in
 * its static constructor and returned by GetMetaClass. Its three @new overloads call the matching
 * constructors.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace csKS_X_1001
{
	[ComVisible(true)]
	public class TPlKS_X_1001 : TPlTableCharset
	{
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlKS_X_1001()
		{
		}

		public TPlKS_X_1001(int Shift) : base(Shift)
		{
		}

		public TPlKS_X_1001(bool NoInit) : base(NoInit)
		{
		}

		public class MetaClass : TPlTableCharset.MetaClass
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
					return typeof(TPlKS_X_1001);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlKS_X_1001();
			}

			public override object @new(int Shift)
			{
				return new TPlKS_X_1001(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlKS_X_1001(NoInit);
			}
		}
	}
}
