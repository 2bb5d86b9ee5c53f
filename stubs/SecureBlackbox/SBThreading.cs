// Replacement for the missing delegate of the crypto library's SBThreading unit.
namespace SBThreading
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public delegate void TThreadMethod();
}
