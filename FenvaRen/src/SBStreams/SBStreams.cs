/*
 * Holds four shared stream slots, each null until assigned. TElStream and TElNativeStream accept
 * any Stream, while the other two accept only a MemoryStream or a FileStream.
 */
using System.IO; 
using SBTypes;


namespace SBStreams
{
	#pragma warning disable 0219
	
	internal static class TElStream
	{
		public static System.IO.Stream Value;
	}

	internal static class TElMemoryStream
	{
		public static System.IO.MemoryStream Value;
	}

	internal static class TElNativeStream
	{
		public static System.IO.Stream Value;
	}

	internal static class TElFileStream
	{
		public static System.IO.FileStream Value;
	}
}
