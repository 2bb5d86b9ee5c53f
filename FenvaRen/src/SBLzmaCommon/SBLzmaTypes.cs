/*
 * Static holder classes, each with one public static field of a stream, progress, allocator,
 * match-finder, thread or sync type, or an int result code. Because the fields are static, each
 * holder is one slot shared by all code in the application domain rather than per object.
 * Reference fields start as null and the int codes as 0 until something assigns them.
 */
using System;

namespace SBLzmaCommon
{
    internal static class SRes
    {
        /// <summary>
        /// Starts at 0; any code that writes it overwrites the value seen by every reader.
        /// </summary>
        public static int ResultCode;
    }

	/// <summary>
	/// Type used to describe worker function call result.
	/// </summary>
    internal static class WRes
    {
        /// <summary>
        /// Same shared-slot rule as ResultCode: one value for the whole application domain.
        /// </summary>
        public static int WinCode;
    }

    internal static class PISeqInStream
    {
        public static ISeqInStream InStream;
    }

    internal static class PISeqOutStream
    {
        public static ISeqOutStream OutStream;
    }

    internal static class PISeekInStream
    {
        public static ISeekInStream Stream;
    }

    internal static class PICompressProgress
    {
        public static ICompressProgress Progress;
    }

    internal static class PISzAlloc
    {
        public static ISzAlloc Allocator;
    }

    internal static class PTElMatchFinder
    {
        public static TElMatchFinder Finder;
    }

    internal static class PIMatchFinder
    {
        public static IMatchFinder Finder;
    }

    internal static class PElLZFindThread
    {
        public static TElLZFindThread FindThread;
    }

    internal static class PTElMtSync
    {
        public static TElMtSync Sync;
    }

    /// <summary>
    /// Reads see whichever finder was assigned last.
    /// </summary>
    internal static class MtMatchFinderHolder
    {
        public static TElMatchFinderMt Finder;
    }
}
