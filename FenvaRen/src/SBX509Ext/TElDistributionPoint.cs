/*
 * Holds one CRL distribution point: two general-name collections, the point's name and its CRL
 * issuer, plus a reason-flags integer and an Included value. The constructor gives both values
 * nonzero defaults. The collections are created once and freed in Destroy; Name and CRLIssuer
 * return those same objects and have no setters, so callers fill them in place.
 */
using SBUtils;

namespace SBX509Ext
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDistributionPoint : TSBDisposableBase
	{
		protected internal TElGeneralNames FName;
		protected internal TElGeneralNames FCRLIssuer;
		protected internal int FReasonFlags;
		protected internal short FIncluded;

		public TElDistributionPoint() : base()
		{
			FName = new TElGeneralNames();
			FCRLIssuer = new TElGeneralNames();
			FReasonFlags = 0x77F;
			FIncluded = 0x7;
		}
		
		public override void Destroy()
		{
            {object _d = FName; SBUtils.__Global.FreeAndNil(ref _d); FName = null;}
            {object _d = FCRLIssuer; SBUtils.__Global.FreeAndNil(ref _d); FCRLIssuer = null;}
            // Base cleanup runs last, after both owned collections have been released and their
            // fields nulled.
            base.Destroy();
		}

		public TElGeneralNames Name
		{
			get
			{
				return FName;
			}
		}

		public int ReasonFlags
		{
			get
			{
				return FReasonFlags;
			}
			set
			{
				FReasonFlags = value;
			}
		}

		public TElGeneralNames CRLIssuer
		{
			get
			{
				return FCRLIssuer;
			}
		}

		public short Included
		{
			get
			{
				return FIncluded;
			}
			set
			{
				FIncluded = value;
			}
		}
	}
}
