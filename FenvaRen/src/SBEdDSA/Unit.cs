/*
 * Declares an empty, COM-visible Unit class deriving from __Global.
 */
namespace SBEdDSA {
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global {
		public Unit() {
		}
	}
}
