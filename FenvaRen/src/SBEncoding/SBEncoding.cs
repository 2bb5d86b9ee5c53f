/*
 * Declares a Base64 coding state struct and the exception types raised for Base32 and URL-decoding
 * failures. Neither exception class adds logic: every constructor hands its arguments unchanged to
 * the matching SBUtils.ESecureBlackboxError constructor, so message formatting and error-code
 * handling live in that base. The struct only carries fields and allocates its three byte buffers
 * on demand.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace SBEncoding
{
	[ComVisible(true)]
	public class Unit : __Global
	{
	} /* class Unit */

	/// <summary>
	/// Being a struct, a copy gets its own field values, but it still points at the same Tail, EOL
	/// and OutBuf arrays as the original.
	/// </summary>
	[ComVisible(true)]
	public struct TSBBase64Context
	{
		/// <summary>
		/// Tail holds 4 bytes after Initialize; TailBytes is kept separately and Initialize does
		/// not change it.
		/// </summary>
		public byte[] Tail;
		public int TailBytes;
		public int LineWritten;
		public int LineSize;
		public bool TrailingEol;
		public bool PutFirstEol;
		public bool LiberalMode;
		/// <summary>
		/// Initialize sizes EOL to 4 bytes without regard to EOLSize, which stays whatever the
		/// caller set.
		/// </summary>
		public byte[] EOL;
		public int EOLSize;
		public byte[] OutBuf;
		public int EQUCount;
		public bool UseUrlAlphabet;
		/// <summary>
		/// Allocates only the buffers that are still null, so a second call keeps the existing
		/// arrays and their contents, and a caller may preset a larger EOL, OutBuf or Tail first.
		/// Call it on the stored variable, not on a copy returned by a property, or the allocations
		/// land on the copy.
		/// </summary>
		public void Initialize()
		{
			if (EOL == null)
				EOL = new byte[4];
			if (OutBuf == null)
				OutBuf = new byte[4];
			if (Tail == null)
				Tail = new byte[4];
		}
	} /* TSBBase64Context */

	/*
	* Base32 encoding
	*/
	[ComVisible(true)]
	public class EElBase32Error : SBUtils.ESecureBlackboxError
	{
		/// <summary>
		/// Message-only overload; no error code reaches the base.
		/// </summary>
		public EElBase32Error(string AMessage)
			: base(AMessage) {
		}
		public EElBase32Error(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage) {
		}
		/// <summary>
		/// ASupplErrorCode is passed to the base as a second code after AErrorCode.
		/// </summary>
		public EElBase32Error(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage) {
		}
		/// <summary>
		/// Keeps InnerException attached so the underlying failure stays visible to handlers.
		/// </summary>
		public EElBase32Error(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException) {
		}
		public EElBase32Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
		}

		/// <summary>
		/// From here the overloads take a format string plus one to four string or Int32
		/// parameters, in the order given, and pass them on without formatting them here.
		/// </summary>
		public EElBase32Error(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1) {
		}
		public EElBase32Error(int AErrorCode, string AMessageFormat, Int32 Param1)
			: base(AErrorCode, AMessageFormat, Param1) {
		}
		public EElBase32Error(int AErrorCode, string AMessageFormat, string Param1, Int32 Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElBase32Error(int AErrorCode, string AMessageFormat, Int32 Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElBase32Error(int AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElBase32Error(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElBase32Error(int AErrorCode, string AMessageFormat, string Param1, Int32 Param2, Int32 Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}
		public EElBase32Error(int AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}
		public EElBase32Error(int AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
		}

		/// <summary>
		/// These overloads combine ASupplErrorCode with a format string and one or two parameters.
		/// </summary>
		public EElBase32Error(int AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}
		public EElBase32Error(int AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}
		public EElBase32Error(int AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElBase32Error(int AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElBase32Error(int AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

	} /* class EElBase32Error */

	/*
	* URLDecode Error
	*/
	[ComVisible(true)]
	public class EElURLDecodeError : SBUtils.ESecureBlackboxError
	{
		/// <summary>
		/// Mirrors the Base32 error overloads one for one, so either type can be raised with the
		/// same argument shapes.
		/// </summary>
		public EElURLDecodeError(string AMessage)
			: base(AMessage) {
		}
		public EElURLDecodeError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage) {
		}
		public EElURLDecodeError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage) {
		}
		/// <summary>
		/// Only this overload and its Base32 twin accept an inner exception.
		/// </summary>
		public EElURLDecodeError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException) {
		}
		public EElURLDecodeError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
		}

		/// <summary>
		/// As in the Base32 type, the format and Param values go to the base exactly as given.
		/// </summary>
		public EElURLDecodeError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1) {
		}
		public EElURLDecodeError(int AErrorCode, string AMessageFormat, Int32 Param1)
			: base(AErrorCode, AMessageFormat, Param1) {
		}
		public EElURLDecodeError(int AErrorCode, string AMessageFormat, string Param1, Int32 Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElURLDecodeError(int AErrorCode, string AMessageFormat, Int32 Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElURLDecodeError(int AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElURLDecodeError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElURLDecodeError(int AErrorCode, string AMessageFormat, string Param1, Int32 Param2, Int32 Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}
		public EElURLDecodeError(int AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}
		public EElURLDecodeError(int AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
		}

		/// <summary>
		/// Overloads with ASupplErrorCode take at most two format parameters.
		/// </summary>
		public EElURLDecodeError(int AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}
		public EElURLDecodeError(int AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}
		public EElURLDecodeError(int AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElURLDecodeError(int AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElURLDecodeError(int AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

	} /* class EElURLDecodeError */

} /* namespace SBEncoding */
