/*
 * Supplies the shared pieces of the OTP classes: EElOTPError, raised for bad counters and
 * unsupported algorithms, and TElOTPClass, the component base that holds the key secret and
 * password length for the OTP clients. EElOTPError forwards each constructor overload unchanged to
 * ESecureBlackboxError, so error codes, format strings and parameters behave exactly as in that
 * base. TElOTPClass keeps its fields protected so subclasses read and write them directly. Its
 * virtual key accessors let a subclass change how the key is stored or returned.
 */
using System;
using System.Runtime.InteropServices;

using SBTypes;
using SBConstants;
using SBSharedResource;
using SBUtils;
using SBStrUtils;
using SBEncoding;
using SBRandom;


namespace SBOTPCommon
{
	/// <summary>
	/// Implements the OTP-specific exceptions.
	/// </summary>
	[ComVisible(true)]
	public class EElOTPError : SBUtils.ESecureBlackboxError
	{
		/// <summary>
		/// The overloads differ only in which combination of codes and int or string parameters
		/// they pass on; none of them adds state or logic.
		/// </summary>
		public EElOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElOTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElOTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElOTPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElOTPError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElOTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElOTPError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElOTPError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElOTPError(int AErrorCode, string AMessageFormat, int Param1) : 
				base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElOTPError(int AErrorCode, string AMessageFormat, string Param1) : 
				base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElOTPError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
				base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElOTPError(int AErrorCode, string AMessage, System.Exception InnerException) : 
				base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElOTPError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
				base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElOTPError(int AErrorCode, string AMessage) : 
				base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// The password generators use this message-only form.
		/// </summary>
		public EElOTPError(string AMessage) : 
				base(AMessage)
		{
		}
	}


	
	/// <summary>
	/// Implements a base class for OTP-client and OTP-server.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	[ComVisible(true)]
	public class TElOTPClass : TSBComponentBase
	{
		/// <summary>
		/// Key bytes used by the client subclasses. Their constructors and SetKeySecret set it, and
		/// TElOTPClient.Destroy releases it.
		/// </summary>
		protected byte[] FKeySecret;

		/// <summary>
		/// Requested password length. Subclasses read and write it directly, and nothing here
		/// validates it.
		/// </summary>
		protected int FPasswordLen;

		/// <summary>
		/// Returns the held array itself, so a caller that modifies it changes the stored key.
		/// </summary>
		protected virtual byte[] GetKeySecret() 
		{
			return FKeySecret;
		}
		
		protected virtual void SetKeySecret(byte[] Value) 
		{
			FKeySecret = SBUtils.__Global.CloneArray(Value);
		}

		
		/// <summary>
		/// The Owner argument is ignored, and only the parameterless TSBComponentBase constructor
		/// runs.
		/// </summary>
		public TElOTPClass(SBUtils.TSBComponentBase Owner)
		{
		}

		public TElOTPClass() : this(null)
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
