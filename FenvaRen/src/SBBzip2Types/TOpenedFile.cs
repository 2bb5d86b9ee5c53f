/*
 * Keeps one process-wide FileStream slot, which stays null until assigned.
 */
using SBTypes;

namespace SBBzip2Types
{
	#pragma warning disable 0219
	
	internal static class TOpenedFile
	{
		public static System.IO.FileStream Value;
	}
}
