/*
 * Defines an exception type derived from ESecureBlackboxError that adds no fields or logic of its
 * own. Each of its nineteen constructors passes its arguments, unchanged and in the same order, to
 * a base constructor with the same parameter list, so message formatting, error-code insertion and
 * inner-exception handling are all left to the base constructors. The overloads differ in whether
 * a supplementary error code comes second, in how many format parameters follow the message format
 * (up to four), and in whether each of those is an int or a string.
 */
namespace SBZIPSFXMaker
{
	using System;
	using System.Runtime.InteropServices;
	using SBUtils;
	
	/// <summary>
	/// Overloads are chosen at compile time by argument types, so the kinds of the trailing
	/// arguments decide which base constructor runs: (code, format, 5) binds to the int Param1
	/// overload, (code, format, "x") binds to the string one, and (code, text, true) selects the
	/// AInsertErrorCodeToMessage overload. A null literal as the third argument after code and text
	/// matches both the string Param1 overload and the Exception overload, so that call does not
	/// compile without a cast.
	/// </summary>
	[ComVisible(true)]
	public class EElZIPSFXMakerError : ESecureBlackboxError
	{
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		// === Constructor Declaration ===
		
		public EElZIPSFXMakerError(string AMessage) : base(AMessage)
		{
		}
		
	}
	
}
