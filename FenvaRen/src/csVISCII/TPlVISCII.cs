/*
 * Registers a VISCII charset built on TPlTableCharset. It adds only aliases, category and
 * description, and inherits every table-driven method. The static constructor registers the
 * MetaClass singleton on first use of TPlVISCII. That singleton's @new overloads then create
 * instances for the registry.
 */
using System;
using SBChSConvBase;
using csVISCII;
namespace csVISCII
{
	[System.Runtime.InteropServices.ComVisible( true )]public class TPlVISCII : SBChSConvBase.TPlTableCharset
	{
		
		
		static TPlVISCII(){
			SBChSConvBase.__Global.RegisterCharset( TPlVISCII.MetaClass.Instance );
		}
		protected internal override string GetAliases()
		{
			// Comma-separated alias names. One of them contains a dot and a hyphen and is kept as
			// written.
			return "viscii,csVISCII,viscii1.1-1";
		}
		public override string GetCategory()
		{
			return "South-West Asian";
		}
		public override string GetDescription()
		{
			return "Vietnamese (VISCII)";
		}
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlVISCII.MetaClass.fInstance;
		}
		public TPlVISCII() : base()
		{
		}
		public TPlVISCII(int Shift) : base(Shift)
		{
		}
		public TPlVISCII(bool NoInit) : base(NoInit)
		{
		}
		/// <summary>
		/// Hides TPlTableCharset.MetaClass with new, so each charset type keeps its own singleton
		/// instead of sharing the base one.
		/// </summary>
		public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			internal static readonly TPlVISCII.MetaClass fInstance;
			public MetaClass()
			{
			}
			public static TPlVISCII.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			public override Type ActualType
			{
				get
				{
					return typeof(TPlVISCII);
				}
			}
			static MetaClass()
			{
				fInstance = new TPlVISCII.MetaClass();
			}
			public override Object @new()
			{
				return new TPlVISCII();
			}
			public override Object @new(int Shift)
			{
				return new TPlVISCII(Shift);
			}
			public override Object @new(bool NoInit)
			{
				return new TPlVISCII(NoInit);
			}
		}
	}//class TPlVISCII
}
