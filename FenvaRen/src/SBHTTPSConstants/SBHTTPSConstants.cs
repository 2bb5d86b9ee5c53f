/*
 * Holds constants for an HTTP layer: numeric request-method IDs, method and version strings,
 * date-name tables and two message templates. The numeric IDs and the string tables are aligned,
 * so the name for method code c is HTTPCommandStrings[c - 1].
 */
namespace SBHTTPSConstants {
    using System;
    using SBConstants;

    [System.Runtime.InteropServices.ComVisible(true)]
    public class __Global
    {
        /// <summary>
        /// 0 lies outside the FIRST..LAST range (1..8) and has no entry in HTTPCommandStrings.
        /// </summary>
        public const int SB_HTTP_REQUEST_CUSTOM = 0x0;
        public const int SB_HTTP_REQUEST_FIRST = 0x1;
        public const int SB_HTTP_REQUEST_GET = 0x1;
        public const int SB_HTTP_REQUEST_POST = 0x2;
        public const int SB_HTTP_REQUEST_HEAD = 0x3;
        public const int SB_HTTP_REQUEST_OPTIONS = 0x4;
        public const int SB_HTTP_REQUEST_DELETE = 0x5;
        public const int SB_HTTP_REQUEST_TRACE = 0x6;
        public const int SB_HTTP_REQUEST_PUT = 0x7;
        public const int SB_HTTP_REQUEST_CONNECT = 0x8;
        /// <summary>
        /// LAST equals CONNECT, so a valid standard code c satisfies FIRST &lt;= c &lt;= LAST.
        /// </summary>
        public const int SB_HTTP_REQUEST_LAST = 0x8;
        public const string SInvalidDateTime = "Invalid date/time parameter";
        /// <summary>
        /// Format template with one {0} placeholder for the offending index.
        /// </summary>
        public const string sfIndexOutOfBounds = "Index out of bounds ({0}).";
        public static readonly string[] HTTPVersionStrings = {"HTTP/1.0", "HTTP/1.1"};
        /// <summary>
        /// Ordered by request code minus one: GET (1) is at index 0 and CONNECT (8) is at index 7.
        /// </summary>
        public static readonly string[] HTTPCommandStrings = {"GET", "POST", "HEAD", "OPTIONS", "DELETE", "TRACE", "PUT", "CONNECT"};

        /// <summary>
        /// Both day tables start with Monday at index 0.
        /// </summary>
        public static readonly string[] WkDays = {"Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun"};

        public static readonly string[] WeekDays = {"Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday"};

        /// <summary>
        /// Index 0 is January, so a 1-based month number needs minus one.
        /// </summary>
        public static readonly string[] Months = {"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};

        public static readonly SBConstants.TByteArrayConst HTTP10ByteArray = "HTTP/1.0";

        public static readonly SBConstants.TByteArrayConst HTTP11ByteArray = "HTTP/1.1";

    }

    /// <summary>
    /// Exposes the same static members under the name Unit by inheriting __Global.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Unit : __Global {
    }
}
