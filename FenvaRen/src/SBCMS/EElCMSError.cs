namespace SBCMS
{
	/// <summary>
	/// Error class specific for the CMS component
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElCMSError : SBUtils.ESecureBlackboxError
	{
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="ASupplErrorCode">Supplementary error code</param>
		/// <param name="AMessage">Error message</param>
		public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="ASupplErrorCode">Supplementary error code</param>
		/// <param name="AMessageFormat">Format specification of the error message</param>
		/// <param name="Param1">Parameter to be substituted in the formatted error message</param>
		/// <param name="Param2">Parameter to be substituted in the formatted error message</param>
		public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="ASupplErrorCode">Supplementary error code</param>
		/// <param name="AMessageFormat">Format specification of the error message</param>
		/// <param name="Param1">Parameter to be substituted in the formatted error message</param>
		/// <param name="Param2">Parameter to be substituted in the formatted error message</param>
		public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="ASupplErrorCode">Supplementary error code</param>
		/// <param name="AMessageFormat">Format specification of the error message</param>
		/// <param name="Param1">Parameter to be substituted in the formatted error message</param>
		/// <param name="Param2">Parameter to be substituted in the formatted error message</param>
		public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="ASupplErrorCode">Supplementary error code</param>
		/// <param name="AMessageFormat">Format specification of the error message</param>
		/// <param name="Param1">Parameter to be substituted in the formatted error message</param>
		public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="ASupplErrorCode">Supplementary error code</param>
		/// <param name="AMessageFormat">Format specification of the error message</param>
		/// <param name="Param1">Parameter to be substituted in the formatted error message</param>
		public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="AMessageFormat">Format specification of the error message</param>
		/// <param name="Param1">Parameter to be substituted in the formatted error message</param>
		/// <param name="Param2">Parameter to be substituted in the formatted error message</param>
		/// <param name="Param3">Parameter to be substituted in the formatted error message</param>
		/// <param name="Param4">Parameter to be substituted in the formatted error message</param>
		public EElCMSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="AMessageFormat">Format specification of the error message</param>
		/// <param name="Param1">Parameter to be substituted in the formatted error message</param>
		/// <param name="Param2">Parameter to be substituted in the formatted error message</param>
		/// <param name="Param3">Parameter to be substituted in the formatted error message</param>
		public EElCMSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="AMessageFormat">Format specification of the error message</param>
		/// <param name="Param1">Parameter to be substituted in the formatted error message</param>
		/// <param name="Param2">Parameter to be substituted in the formatted error message</param>
		/// <param name="Param3">Parameter to be substituted in the formatted error message</param>
		public EElCMSError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="AMessageFormat">Format specification of the error message</param>
		/// <param name="Param1">Parameter to be substituted in the formatted error message</param>
		/// <param name="Param2">Parameter to be substituted in the formatted error message</param>
		public EElCMSError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="AMessageFormat">Format specification of the error message</param>
		/// <param name="Param1">Parameter to be substituted in the formatted error message</param>
		/// <param name="Param2">Parameter to be substituted in the formatted error message</param>
		public EElCMSError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="AMessageFormat">Format specification of the error message</param>
		/// <param name="Param1">Parameter to be substituted in the formatted error message</param>
		/// <param name="Param2">Parameter to be substituted in the formatted error message</param>
		public EElCMSError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="AMessageFormat">Format specification of the error message</param>
		/// <param name="Param1">Parameter to be substituted in the formatted error message</param>
		/// <param name="Param2">Parameter to be substituted in the formatted error message</param>
		public EElCMSError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="AMessageFormat">Format specification of the error message</param>
		/// <param name="Param1">Parameter to be substituted in the formatted error message</param>
		public EElCMSError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="AMessageFormat">Format specification of the error message</param>
		/// <param name="Param1">Parameter to be substituted in the formatted error message</param>
		public EElCMSError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="AMessage">Error message</param>
		public EElCMSError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		/// <param name="AMessage">Error message</param>
		/// <param name="InnerException">Inner exception</param>
		public EElCMSError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AErrorCode">A CMS <see cref="EElCMSError">error code</see></param>
		public EElCMSError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
	
		/// <summary>
		/// Creates a new instance of <see cref="EElCMSError"/>.
		/// </summary>
		/// <param name="AMessage">Error message</param>
		public EElCMSError(string AMessage) : base(AMessage)
		{
		}
	}
}
