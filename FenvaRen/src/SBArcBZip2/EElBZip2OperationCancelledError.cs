using SBUtils;

namespace SBArcBZip2
{
	/// <summary>
	///  EElBZip2OperationCancelledError class
	/// </summary>
	internal class EElBZip2OperationCancelledError : EElBZip2Error
	{
		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElBZip2OperationCancelledError class
		/// </summary>
		public EElBZip2OperationCancelledError(string AMessage) : base(AMessage)
		{
		}
	}
}
