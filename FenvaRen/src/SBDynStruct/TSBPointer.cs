/*
 * Holds one process-wide IntPtr in a single static Value field.
 */
using System;
using SBUtils;
using System.Security.Cryptography;
using word = System.UInt16;
using SBTypes;

namespace SBDynStruct 
{
	internal static class TSBPointer
	{
		public static IntPtr Value;
	}
}
