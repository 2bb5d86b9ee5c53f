/*
 * Provides two static holders, one object value and one object array, each shared process-wide and
 * null until assigned.
 */
using System;
using SBStrUtils;
using SBUtils;
using SBTypes;
using dword = System.UInt32;
using integer = System.Int32;
using word = System.UInt16;

namespace SBExprEval
{
	internal static class TElVarType
	{
		public static object Value;
	}
	internal static class TElVarTypeArray
	{
		public static object[] Value;
	}
}
