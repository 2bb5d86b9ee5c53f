using SBUtils;
using SBZipUtils;

namespace SBArcZip
{
	/// <summary>
	///  EElZipInvalidPasswordError class
	/// </summary>
	internal class EElZipInvalidPasswordError : EElZipError
	{
		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		///  Initializes a new instance of EElZipInvalidPasswordError class
		/// </summary>
		public EElZipInvalidPasswordError(string AMessage) : base(AMessage)
		{
		}
	}
}
