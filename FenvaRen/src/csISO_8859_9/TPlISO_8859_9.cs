/*
 * Describes the ISO-8859-9 charset to a charset registry. The static constructor registers the
 * singleton MetaClass the first time the type is used. That MetaClass creates TPlISO_8859_9
 * instances through three @new overloads, each mapping to the constructor with the same
 * parameters.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBHMAC;
using SBRandom;
using SBSHA;
using SBSHA2;
using SBSHA3;
using SBDES;
using SBBlowfish;
using SBCAST128;
using SBStrUtils;
using SBAES;
using SBRC2;
using SBIDEA;
using SBRC4;
using SBWhirlpool;


namespace csISO_8859_9
{
	[ComVisible(true)]
	public class TPlISO_8859_9 : SBChSConvBase.TPlASCII
	{
		[ComVisible(true)]
		public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// The one shared instance, set in the static constructor before Instance or
			/// GetMetaClass can return it.
			/// </summary>
			internal static readonly MetaClass fInstance;
			static MetaClass()
			{
				fInstance = new csISO_8859_9.TPlISO_8859_9.MetaClass();
			}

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

			public virtual Type ActualType
			{
				get
				{
					return typeof(TPlISO_8859_9);
				}
			}

			public override object @new()
			{
				return new TPlISO_8859_9();
			}

			public override object @new(int Shift)
			{
				return new TPlISO_8859_9(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlISO_8859_9(NoInit);
			}
		}


		static TPlISO_8859_9()
		{
			// Runs once, on the first access to TPlISO_8859_9, so this registration happens only
			// at that point rather than at program start.
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}
		/// <summary>
		/// One comma-separated string holds every alias, with no spaces between names; colons and
		/// underscores belong to the names themselves.
		/// </summary>
		protected internal override string GetAliases()
		{
			string result;
			result = "iso-8859-9,ISO_8859-9,ISO_8859-9:1989,iso-ir-148,28599";
			return result;
		}

		public override string GetCategory()
		{
			string result;
			result = "South European";
			return result;
		}

		public override string GetDescription()
		{
			string result;
			result = "Turkish (ISO-8859-9)";
			return result;
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlISO_8859_9() : base()
		{
		}

		public TPlISO_8859_9(int Shift) : base(Shift)
		{
		}

		public TPlISO_8859_9(bool NoInit) : base(NoInit)
		{
		}
	}
}
