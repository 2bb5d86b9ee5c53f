using SBUtils;
using SBRDN;
using SBASN1Tree;

namespace SBX509Ext
{
    /// <summary>
    /// Represents a name constraint.
    /// </summary>
	[System.Runtime.InteropServices.ComVisible(true)] 
	public class TElNameConstraint : TSBDisposableBase
	{
		/// <summary>
		/// Owned by this constraint and freed in Destroy; the property exposes it without a setter,
		/// so callers change it in place.
		/// </summary>
		protected internal TElGeneralName FBase;
		/// <summary>
		/// Minimum and Maximum are plain ints with no check that Minimum is not greater than
		/// Maximum.
		/// </summary>
		protected internal int FMinimum;
		protected internal int FMaximum;
	
	    public TElNameConstraint() : base()
	    {
		    FBase = new TElGeneralName();
	    }

	    /// <summary>
	    /// Frees the base name before the base class teardown runs.
	    /// </summary>
	    public override void Destroy()
	    {
		    object __tmpvar_FBase = FBase;
            SBUtils.__Global.FreeAndNil(ref __tmpvar_FBase);
            FBase = (TElGeneralName)__tmpvar_FBase;
		    base.Destroy();
	    }

	    /// <summary>
        /// Name subtree.
	    /// </summary>
	    public TElGeneralName Base
        {
		    get { return FBase; }
	    }
	    /// <summary>
        /// Accesses name constraint minimum value.
	    /// </summary>
	    public int Minimum
        {
		    get { return FMinimum; }
		    set { FMinimum = value; }
	    }

	    /// <summary>
	    /// Accesses name constraint maximum value.
	    /// </summary>
	    public int Maximum
        {
		    get { return FMaximum; }
		    set { FMaximum = value; }
	    }
	}
}
