using SBUtils;

namespace SBArcBZip2
{
	/// <summary>
	/// Represents base class for error exceptions, generated in this assembly
	/// </summary>
	internal class EElBZip2Error : ESecureBlackboxError
	{
		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElBZip2Error class
		/// </summary>
		public EElBZip2Error(string AMessage) : base(AMessage)
		{
		}
	}
}
