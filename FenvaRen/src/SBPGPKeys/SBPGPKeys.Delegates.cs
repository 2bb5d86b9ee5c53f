/*
 * Declares the COM-visible PGP key callbacks: one raised before signing, and one that returns a
 * password through its ref Res.
 */
using System.Runtime.InteropServices;

namespace SBPGPKeys
{
	[ComVisible(true)]
	public delegate void TSBPGPBeforeSignEvent(object Sender, TElPGPSignature Signature, object Subject);
	[ComVisible(true)]
	public delegate void TSBPGPPasswordEvent(object Sender, object UserData, ref string Res);
}
