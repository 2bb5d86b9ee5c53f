/*
 * Lists the SSH key file formats, numbered 0 to 8.
 */
using System.Runtime.InteropServices;

namespace SBSSHKeyStorage
{
	[ComVisible(true)]
	public enum TSBSSHKeyFormat : int
	{
		kfOpenSSH = 0,
		kfOpenSSH2 = 1,
		kfIETF = 2,
		kfPuTTY = 3,
		kfX509 = 4,
		kfBinary = 5,
		kfSSH1 = 6,
		kfPGP = 7,
		kfPKCS8 = 8,
		/// <summary>
		/// An obsolete alias equal to kfOpenSSH, so both names give 0.
		/// </summary>
		[System.Obsolete("Use kfOpenSSH")]
		sbOpenSSHPublicKey = kfOpenSSH
	}
}
