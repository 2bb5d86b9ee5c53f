/*
 * Defines an exception type for silent connection termination and two internal helpers for
 * ordering cipher entries by priority. The exception adds no fields or logic. Every constructor
 * forwards its arguments unchanged to the matching ESecureBlackboxError constructor, so it formats
 * codes and messages exactly as its base does. TElSSHCipherSortHelper pairs a list index with a
 * priority. TSSHCipherSortFuncClass compares two such pairs so that a sort using it puts the
 * highest priority first while each entry keeps its original index.
 */
using System;
using Microsoft.Win32;
using System.Collections;
using System.Runtime.InteropServices;
using System.Collections.Generic;



using SBConstants;
using SBStrUtils;
using SBUtils;
using SBX509;
using SBCryptoProv;
using SBHashFunction;
using SBRSA;
using SBWinCertStorage;
using SBDSA;
using SBECDSA;
using SBStringList;
using SBMessages;
using SBCustomCertStorage;
using SBPGPKeys;
using SBSSHKeyStorage;
using SBSSHCommon;
//exception class for silent connection termination

namespace SBSSHCommon
{
	/// <summary>
	/// The only difference from the base is the type itself, which a catch clause can match
	/// separately from other ESecureBlackboxError exceptions.
	/// </summary>
	[ComVisible(true)]
	public class EElSSHSilentException : ESecureBlackboxError
	{
		/// <summary>
		/// The overloads differ only in which mix of int and string format parameters they accept,
		/// and each passes them straight to the base.
		/// </summary>
		public EElSSHSilentException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{

		}

		public EElSSHSilentException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{

		}

		public EElSSHSilentException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{

		}

		public EElSSHSilentException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{

		}

		public EElSSHSilentException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{

		}

		public EElSSHSilentException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{

		}

		public EElSSHSilentException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{

		}

		public EElSSHSilentException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{

		}

		public EElSSHSilentException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{

		}

		public EElSSHSilentException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{

		}

		public EElSSHSilentException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{

		}

		public EElSSHSilentException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{

		}

		public EElSSHSilentException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{

		}

		public EElSSHSilentException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{

		}

		public EElSSHSilentException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{

		}

		/// <summary>
		/// The given exception is passed to the base as the inner exception, so the original
		/// failure stays reachable from this one.
		/// </summary>
		public EElSSHSilentException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{

		}

		public EElSSHSilentException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{

		}

		public EElSSHSilentException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{

		}

		public EElSSHSilentException(string AMessage) : base(AMessage)
		{

		}
	}

	internal class TElSSHCipherSortHelper
	{
		/// <summary>
		/// The index is carried through the sort untouched, so after reordering each entry still
		/// knows where it came from.
		/// </summary>
		protected internal int FIndex;

		/// <summary>
		/// This is the sort key; larger values mean earlier placement.
		/// </summary>
		protected internal int FPriority;

		public TElSSHCipherSortHelper(int Index, int Priority)
		{
			FIndex = Index;
			FPriority = Priority;
		}
	}

	internal class TSSHCipherSortFuncClass : IComparer
	{
		/// <summary>
		/// Subtracting X from Y gives a descending order. For X priority 5 and Y priority 2 the
		/// result is 2 - 5 = -3, so X sorts first. Equal priorities give 0. The casts use "as", so
		/// an argument of any other type becomes null and the field access throws
		/// NullReferenceException.
		/// </summary>
		public int Compare(object X, object Y)
		{
			return (Y as TElSSHCipherSortHelper).FPriority - (X as TElSSHCipherSortHelper).FPriority;
		}
	}
}
