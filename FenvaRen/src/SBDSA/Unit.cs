/*
 * Declares an empty COM-visible Unit class in SBDSA that derives from __Global.
 */
namespace SBDSA
{
using SBRandom;
using SBMath;
using SBSHA;
using SBUtils;


#pragma warning disable 1591

[System.Runtime.InteropServices.ComVisible(true)]
public class Unit : __Global {
}
}
