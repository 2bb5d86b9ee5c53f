/*
 * Describes the Windows-1258 charset to a charset registry. The static constructor registers the
 * singleton MetaClass the first time the type is used. That MetaClass creates TPlCP1258 instances
 * through three @new overloads, each mapping to the constructor with the same parameters.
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


namespace csCP1258
{
	[ComVisible(true)]
	public class TPlCP1258 : SBChSConvBase.TPlASCII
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
				fInstance = new csCP1258.TPlCP1258.MetaClass();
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
					return typeof(TPlCP1258);
				}
			}

			public override object @new()
			{
				return new TPlCP1258();
			}

			public override object @new(int Shift)
			{
				return new TPlCP1258(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlCP1258(NoInit);
			}
		}


		static TPlCP1258()
		{
			// Runs once, on the first access to TPlCP1258, so this registration happens only at
			// that point rather than at program start.
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}
		/// <summary>
		/// One comma-separated string holds every alias, with no spaces between names.
		/// </summary>
		protected internal override string GetAliases()
		{
			string result;
			result = "windows-1258,x-cp1258,cp1258,1258";
			return result;
		}

		public override string GetCategory()
		{
			string result;
			result = "South-West Asian";
			return result;
		}

		public override string GetDescription()
		{
			string result;
			result = "Vietnamese (Windows-1258)";
			return result;
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlCP1258() : base()
		{
		}

		public TPlCP1258(int Shift) : base(Shift)
		{
		}

		public TPlCP1258(bool NoInit) : base(NoInit)
		{
		}
	}
}
