/*
 * Declares two COM-visible exception types that add no fields or logic of their own. Every
 * constructor passes its arguments, in the same order, to the base constructor with the same
 * parameter list, so storing codes and building messages happen entirely in the base types. The
 * two types offer matching constructor sets, so a throw site can switch between them by changing
 * only the type name. One extends EElCryptoProviderError and the other ESecureBlackboxError, and
 * neither derives from the other, so a catch clause for one of these two types never catches the
 * other.
 */
using SBUtils;
using SBCryptoProv;
using System;
using System.IO.Compression;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;

namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// ComVisible(true) exposes this type to COM clients. Because it derives from
	/// EElCryptoProviderError, a catch for that base also catches it.
	/// </summary>
	[ComVisible(true)]
	public class EElBuiltInCryptoProviderError : EElCryptoProviderError
	{
		/// <summary>
		/// Message-only form: no error code is passed, so whatever the base assigns in that case
		/// applies.
		/// </summary>
		public EElBuiltInCryptoProviderError(string AMessage) : base(AMessage)
		{
		}

		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// The second int is a supplementary code, not a format argument. Argument position alone
		/// decides whether the compiler binds a call here or to a format overload.
		/// </summary>
		public EElBuiltInCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
				base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessage, Exception InnerException) : 
				base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// A Boolean third argument selects this overload. The flag is forwarded untouched, and any
		/// insertion of the code into the text is left to the base.
		/// </summary>
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessage, Boolean AInsertErrorCodeToMessage) : 
				base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// Overloads from here on are chosen by the static types of the arguments. For example, (5,
		/// fmt, "x") binds here, while (5, fmt, 7) binds to the int version below. An argument
		/// typed as object matches neither, so the call does not compile.
		/// </summary>
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
  
		/// <summary>
		/// Parameter order matters as well as type: (5, fmt, "a", 2) binds here, but (5, fmt, 2,
		/// "a") binds to the next overload.
		/// </summary>
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{    
		}

		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{    
		}
    
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{    
		}
    
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{    
		}

		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{    
		}

		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{    
		}
    
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{    
		}
		
		/// <summary>
		/// Two leading ints before the string select the supplementary-code family. For example,
		/// (1, 2, fmt, "a") lands here with 2 as the supplementary code, while (1, fmt, "a", "b")
		/// lands on the version without one.
		/// </summary>
		public EElBuiltInCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{    
		}

		public EElBuiltInCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{    
		}
    
		public EElBuiltInCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{    
		}
    
		public EElBuiltInCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{    
		}

		/// <summary>
		/// This is the widest supplementary-code form. Shapes not declared here, such as a
		/// supplementary code followed by three parameters, have no overload.
		/// </summary>
		public EElBuiltInCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{    
		}
	}
	
	/// <summary>
	/// Key container file error, with the same COM visibility. Its base is ESecureBlackboxError, so
	/// a handler written only for EElBuiltInCryptoProviderError does not catch it.
	/// </summary>
	[ComVisible(true)]
	public class EElBuiltInCryptoKeyContainerFileError : ESecureBlackboxError
	{
		/// <summary>
		/// From here the constructors mirror the provider error's, in the same order and with the
		/// same straight forwarding to the base.
		/// </summary>
		public EElBuiltInCryptoKeyContainerFileError(string AMessage) : base(AMessage)
		{
		}

		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
				base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessage, Exception InnerException) : 
				base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// As in the provider error, the Boolean flag is handed on unchanged.
		/// </summary>
		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessage, Boolean AInsertErrorCodeToMessage) : 
				base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
  
		/// <summary>
		/// A string then an int binds here, and an int then a string binds to the next overload.
		/// </summary>
		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{    
		}

		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{    
		}
    
		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{    
		}
    
		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{    
		}

		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{    
		}

		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{    
		}
    
		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{    
		}
		
		/// <summary>
		/// The same positional rule applies: a second int argument is read as the supplementary
		/// code, not as a format parameter.
		/// </summary>
		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{    
		}

		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{    
		}
    
		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{    
		}
    
		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{    
		}

		/// <summary>
		/// This last overload takes two string parameters after a supplementary code. It mirrors
		/// the provider error's final constructor, so both types accept the same set of argument
		/// shapes.
		/// </summary>
		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{    
		}
	}
}
