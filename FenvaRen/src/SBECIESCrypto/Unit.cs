/*
 * Empty COM-visible subclass that makes the __Global constants reachable as Unit members.
 */
using System.Runtime.InteropServices;

using SBECIESCrypto;

namespace SBECIESCrypto
{
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
}
