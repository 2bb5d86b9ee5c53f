/*
 * Defines a character set on TPlTableCharset with no conversion code of its own; each constructor
 * forwards Shift or NoInit to the base. A nested MetaClass singleton, created by its static
 * constructor and returned from GetMetaClass, builds instances through @new overloads matching
 * those constructors.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace csJIS_0212
{
	[ComVisible(true)]
	public class TPlJIS_0212 : TPlTableCharset
	{
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlJIS_0212()
		{
		}

		public TPlJIS_0212(int Shift) : base(Shift)
		{
		}

		public TPlJIS_0212(bool NoInit) : base(NoInit)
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
					return typeof(TPlJIS_0212);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlJIS_0212();
			}

			public override object @new(int Shift)
			{
				return new TPlJIS_0212(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlJIS_0212(NoInit);
			}
		}
	}
}
