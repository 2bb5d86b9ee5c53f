/*
 * Exposes the SBPKCS8 __Global constants and RaisePKCS8Error through a class named Unit that adds
 * no members of its own.
 */
namespace SBPKCS8 {
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Design;
using SBPublicKeyCrypto;
using SBConstants;
using SBMath;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBRandom;
using SBRSA;
using SBSHA;
using SBDSA;
using SBPKCS8;

	[ComVisible(true)]
  public class Unit : SBPKCS8.__Global {
}
}
