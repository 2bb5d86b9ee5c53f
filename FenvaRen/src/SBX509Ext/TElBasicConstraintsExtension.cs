using SBUtils;
using SBRDN;
using SBX509;
using SBASN1Tree;
using SBConstants;

namespace SBX509Ext
{
    /// <summary>
    /// Represents X.509 Basic Constraints extension.
    /// </summary>
	[System.Runtime.InteropServices.ComVisible(true)] 
	public class TElBasicConstraintsExtension : TElCustomExtension
	{
		protected internal bool FCA;
		protected internal int FPathLenConstraint;
		
        /// <summary>
        /// Resets to a non-CA certificate with path length 0.
        /// </summary>
        protected internal override void Clear()
        {
    	    FCA = false;
		    FPathLenConstraint = 0;
	    }

	    protected internal override byte[] GetOID()
	    {
		    return __Global.SB_CERT_OID_BASIC_CONSTRAINTS;
	    }
	
	    /// <summary>
	    /// Left empty so the OID stays fixed at the Basic Constraints OID.
	    /// </summary>
	    protected internal override void SetOID(byte[] Value)
	    {
	    }

	    /// <summary>
        /// Accesses CA flag. 
	    /// </summary>
	    /// <remarks>Read this property to get CA flag. Write this property to set CA flag.</remarks>
	    public bool CA
        {
		    get { return FCA; }
		    set { FCA = value; }
	    }
	    /// <summary>
        /// Accesses path length constraint. 
	    /// </summary>
	    /// <remarks>Read this property to get path length constraint. Write this property to set path length constraint.</remarks>
	    public int PathLenConstraint
        {
		    get { return FPathLenConstraint; }
		    // Stored as given, with no range check; negative values are accepted.
		    set { FPathLenConstraint = value; }
	    }
	}
}
