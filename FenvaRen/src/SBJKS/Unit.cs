/*
 * Defines numeric JKS error codes, small date and time helpers, and a routine that writes an
 * integer as big-endian bytes. Unit derives from __Global and adds nothing, so the same static
 * members can be reached through either name. EElJKSError is an exception type whose constructors
 * all forward unchanged to ESecureBlackboxError.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using SBUtils;

namespace SBJKS
{
	[ComVisible(true)]
	public partial class __Global
    {
		#region Error message codes
		/// <summary>
		/// Distinct codes 1 to 9, one for each kind of JKS failure.
		/// </summary>
		public const int E_JKS_FORMAT_ERROR = 1;
		public const int E_JKS_READ_ERROR = 2;
		public const int E_JKS_WRITE_ERROR = 3;
		public const int E_JKS_VERSION_ERROR = 4;
		public const int E_JKS_KEY_FORMAT_ERROR = 5;
		public const int E_JKS_UNKNOWN_CERT = 6;
		public const int E_JKS_CHECKSUM = 7;
		public const int E_JKS_SIGNATURE = 8;
		public const int E_JKS_NO_SPACE = 9;
		#endregion

        /// <summary>
        /// A negative Delta moves the date backward, and a result outside the DateTime range makes
        /// AddDays throw ArgumentOutOfRangeException.
        /// </summary>
        internal static DateTime IncDay(DateTime ADate, int Delta)
        {
            return ADate.AddDays(Delta);
        }

        internal static DateTime IncMilliSecond(DateTime ATime, int Delta)
        {
            return ATime.AddMilliseconds(Delta);
        }

		/// <summary>
		/// TimeSpan.Days counts whole days truncated toward zero, so a difference of -2.5 days
		/// gives -2, which becomes 2; the argument order therefore does not affect the result.
		/// </summary>
		internal static int DaysBetween(DateTime ADate1, DateTime ADate2)
		{
			int Days = ADate1.Subtract(ADate2).Days;
			if (Days < 0)
			{
				Days = -Days;
			}
			return Days;
		}

		/// <summary>
		/// DateTime.Millisecond is only the 0 to 999 part of the current second, so 10:00:05.250
		/// gives 250.
		/// </summary>
		internal static int MilliSecondOfTheDay(DateTime ADate)
		{
			return ADate.Millisecond;
		}

        /// <summary>
        /// Fills Buffer[0] to Buffer[Len-1] from the last byte backward, shifting Data right 8 bits
        /// each step. With Data 0x01020304 and Len 4 the buffer gets 01 02 03 04. With Len 2 it
        /// gets 03 04, because the high bytes are dropped. With Len above 4 the leading bytes are
        /// zero. Buffer must hold at least Len bytes, and a Len of 0 or less writes nothing.
        /// </summary>
        internal static void Int2BEData(uint Data, ref byte[] Buffer, int Len)
        {
            for (int i = Len; i >= 1; i--)
            {
                Buffer[i - 1] = (byte)(Data & 0xFF);
                Data >>= 8;
            }
        }
    }

    [ComVisible(true)]
	public class Unit : __Global
    {
    }

	/// <summary>
	/// Every constructor passes its arguments straight to the matching ESecureBlackboxError
	/// constructor, so storing the code and formatting the message happen in the base class.
	/// </summary>
	[ComVisible(true)]
	public class EElJKSError : ESecureBlackboxError
    {
        public EElJKSError(string AMessage) : base(AMessage)
        {
        }

        public EElJKSError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// The overloads with ASupplErrorCode carry a second code alongside the main AErrorCode.
        /// </summary>
        public EElJKSError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElJKSError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElJKSError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElJKSError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElJKSError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElJKSError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElJKSError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElJKSError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElJKSError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElJKSError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElJKSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElJKSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElJKSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElJKSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElJKSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElJKSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElJKSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
