/*
 * Registers a NeXTSTEP charset that inherits its whole conversion logic from TPlASCII and adds
 * aliases, category and description. The static constructor performs registration once, on first
 * use of TPlNextStep. The MetaClass singleton is what gets registered, and its @new overloads
 * construct TPlNextStep objects.
 */
using System;
using SBChSConvBase;
using csNextStep;
namespace csNextStep
{
	[System.Runtime.InteropServices.ComVisible( true )]public class TPlNextStep : SBChSConvBase.TPlASCII
	{
		
		
		static TPlNextStep(){
			SBChSConvBase.__Global.RegisterCharset( TPlNextStep.MetaClass.Instance );
		}
		protected internal override string GetAliases()
		{
			// Three comma-separated alias names with no numeric entry.
			return "nextstep,x-nextstep,next";
		}
		public override string GetCategory()
		{
			return "Western European";
		}
		public override string GetDescription()
		{
			return "NeXTSTEP";
		}
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlNextStep.MetaClass.fInstance;
		}
		public TPlNextStep() : base()
		{
		}
		public TPlNextStep(int Shift) : base(Shift)
		{
		}
		public TPlNextStep(bool NoInit) : base(NoInit)
		{
		}
		/// <summary>
		/// Shadows TPlASCII.MetaClass with new. Instance, fInstance and GetMetaClass all refer to
		/// one object created by the static constructor.
		/// </summary>
		public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			internal static readonly TPlNextStep.MetaClass fInstance;
			public MetaClass()
			{
			}
			public static TPlNextStep.MetaClass Instance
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
					return typeof(TPlNextStep);
				}
			}
			static MetaClass()
			{
				fInstance = new TPlNextStep.MetaClass();
			}
			public override Object @new()
			{
				return new TPlNextStep();
			}
			public override Object @new(int Shift)
			{
				return new TPlNextStep(Shift);
			}
			public override Object @new(bool NoInit)
			{
				return new TPlNextStep(NoInit);
			}
		}
	}//class TPlNextStep
}
