/*
 * Defines a Mac character set on TPlASCII that overrides only its aliases, category and
 * description. The static constructor passes the MetaClass singleton to RegisterCharset. The
 * nested MetaClass builds instances through @new overloads matching the three constructors.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace csMacHebrew
{
	[ComVisible(true)]
	public class TPlMacHebrew : TPlASCII
	{
		static TPlMacHebrew()
		{
			// Executes once, before the first instance or static member access, so registration
			// waits until this type is first used. Reading MetaClass.Instance runs MetaClass's
			// static constructor beforehand, so a set singleton is registered.
			SBChSConvBase.__Global.RegisterCharset(TPlMacHebrew.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			// Comma-separated alias names returned as one string.
			return "x-mac-hebrew,10005,machebrew";
		}

		public override string GetCategory()
		{
			return "Hebrew";
		}

		public override string GetDescription()
		{
			return "Hebrew (Mac)";
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlMacHebrew()
		{
		}

		public TPlMacHebrew(int Shift) : base(Shift)
		{
		}

		public TPlMacHebrew(bool NoInit) : base(NoInit)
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
					return typeof(TPlMacHebrew);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TPlMacHebrew();
			}

			public override object @new(int Shift)
			{
				return new TPlMacHebrew(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlMacHebrew(NoInit);
			}
		}
	}
}
