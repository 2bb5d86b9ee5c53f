/*
 * Declares an empty, COM-visible Unit class deriving from SBElgamal.__Global.
 */
using SBRandom;
using SBUtils;
using SBMath;


namespace SBElgamal
{
    [System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : SBElgamal.__Global
	{
	}
}
