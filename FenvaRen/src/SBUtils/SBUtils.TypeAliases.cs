/*
 * Declares static holders for utility types: two untyped ArrayList slots, a TElSet of license
 * types, and an integer or TElIntegerArray for versions, editions and packages.
 */
using System;
using System.Collections;
using SBTypes;
using dword = System.UInt32;
using integer = System.Int32;
using word = System.UInt16;
using cardinal = System.UInt32;
using SBStringList;
using SBASN1;
using SBCryptoProv;
using SBConstants;
using SBX509;
namespace SBUtils
{
	internal static class TSBBoolean
	{
		public static bool Value;
	}
	internal static class TElList
	{
		public static System.Collections.ArrayList Value;
	}
	/// <summary>
	/// This is an ArrayList like TElList, so integers put in it are stored as object and must be
	/// cast back when read.
	/// </summary>
	internal static class TElIntegerList
	{
		public static System.Collections.ArrayList Value;
	}
	internal static class TSBLicenseTypes
	{
		public static TElSet Value;
	}
	internal static class TSBSwSVersion
	{
		public static integer Value;
	}
	internal static class TSBSwSVersions
	{
		public static TElIntegerArray Value;
	}
	internal static class TSBSwSEditions
	{
		public static TElIntegerArray Value;
	}
	internal static class TSBSwSPackages
	{
		public static TElIntegerArray Value;
	}
}
