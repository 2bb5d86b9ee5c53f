/*
 * Defines a table-based character set on TPlTableCharset that adds no conversion logic of its own;
 * its constructors pass Shift or NoInit straight to the base. The nested MetaClass keeps one
 * instance, built in its static constructor and returned by GetMetaClass. Its @new overloads
 * mirror the three constructors.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace csJIS_0208
{
	[ComVisible(true)]
	public class TPlJIS_0208 : TPlTableCharset
	{
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlJIS_0208()
		{
		}

		public TPlJIS_0208(int Shift) : base(Shift)
		{
		}

		public TPlJIS_0208(bool NoInit) : base(NoInit)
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
					return typeof(TPlJIS_0208);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlJIS_0208();
			}

			public override object @new(int Shift)
			{
				return new TPlJIS_0208(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlJIS_0208(NoInit);
			}
		}
	}
}
