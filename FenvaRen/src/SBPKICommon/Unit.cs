/*
 * Makes the SBPKICommon __Global constants reachable through a class named Unit that has no
 * members of its own.
 */
namespace SBPKICommon {
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Design;
using SBConstants;
using SBMath;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBRandom;
using SBSHA;
using SBPKICommon;

	[ComVisible(true)]
  public class Unit : SBPKICommon.__Global {
}
}
