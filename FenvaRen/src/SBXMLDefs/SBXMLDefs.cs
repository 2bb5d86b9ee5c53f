/*
 * Defines a family of XML error exception types rooted in EElXMLError, which derives from
 * SBUtils.ESecureBlackboxError. Every constructor has an empty body and passes its arguments
 * straight to a base constructor, so the base type does all message building and error-code
 * storage. Six classes derive directly from EElXMLError. EElXMLAdESError and EElXMLTransformError
 * derive from EElXMLSecurityError, so a handler catching EElXMLSecurityError also receives those
 * two. Each type carries ComVisible(true), which exposes it to COM clients, and Unit is a separate
 * empty class derived from __Global.
 */
using System;
using System.Runtime.InteropServices;

namespace SBXMLDefs
{
	/// <summary>
	/// Declares no members beyond a parameterless constructor, so everything an instance offers is
	/// inherited from __Global.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{
		/// <summary>
		/// The empty body means construction only runs the implicit parameterless __Global base
		/// constructor, which must therefore be accessible.
		/// </summary>
		public Unit()
		{
		}
	}

	/// <summary>
	/// Root of the XML error hierarchy; it adds no fields or behaviour, only 19 forwarding
	/// constructors. C# does not inherit constructors, so each subclass below repeats the full set,
	/// and a throw site may use any of these argument shapes on any subclass.
	/// </summary>
	[ComVisible(true)]
	public class EElXMLError : SBUtils.ESecureBlackboxError
	{
		/// <summary>
		/// When the second argument is an int, that slot holds a supplementary error code; when it
		/// is a String, it is the message format. For example, new EElXMLError(10, 3, "fmt", "a",
		/// "b") binds here with ASupplErrorCode = 3, while new EElXMLError(10, "fmt", "a", "b")
		/// binds to the (int, String, String, String) overload and passes no supplementary code.
		/// </summary>
		public EElXMLError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// The order of the arguments decides which value is which: new EElXMLError(1, 2, "fmt", 7,
		/// 8) passes 2 as the supplementary code, then 7 as Param1 and 8 as Param2, unchanged to
		/// the base.
		/// </summary>
		public EElXMLError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Compare this with the (int, String, int) overload further down. new EElXMLError(1, 2,
		/// "fmt", 5) keeps 2 as the supplementary code, but leaving out the 2 makes the call bind
		/// there with no supplementary code.
		/// </summary>
		public EElXMLError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// This is the longest parameter list, with four ints and no supplementary code. No
		/// overload combines a supplementary code with more than two parameters, so a call that
		/// needs both matches nothing and does not compile.
		/// </summary>
		public EElXMLError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElXMLError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		/// This is the only three-parameter form that starts with a String. A call such as (int,
		/// String, int, String, int) matches no overload, because no implicit conversion exists
		/// between int and String.
		/// </summary>
		public EElXMLError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// The static type of the third argument picks the overload. (1, "fmt", 5) binds here and
		/// (1, "fmt", "x") binds to the next overload. (1, 2, "text") binds to the (int, int,
		/// String) overload below, where "text" is a finished message rather than a format.
		/// </summary>
		public EElXMLError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Its first two parameter types match the format overloads, so the third argument's type
		/// picks the meaning: a bool here, an Exception in the next overload. A bare null third
		/// argument, as in new EElXMLError(1, "m", null), is ambiguous between the String and
		/// Exception overloads and does not compile. A cast such as (Exception)null selects one of
		/// them.
		/// </summary>
		public EElXMLError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// This is the only overload that takes an inner exception, and every subclass repeats it,
		/// so a causing exception can be attached at any level of the hierarchy.
		/// </summary>
		public EElXMLError(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// A call shaped (int, int, String) treats the String as the finished message, not as a
		/// format, and also sets the supplementary code.
		/// </summary>
		public EElXMLError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Takes an error code and a message with no format parameters; (1, "m") binds here rather
		/// than to any format overload.
		/// </summary>
		public EElXMLError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Passes no error code, so any code value is left to the base constructor.
		/// </summary>
		public EElXMLError(String AMessage) : base(AMessage)
		{
		}
	}

	/// <summary>
	/// Derives directly from EElXMLError, so a catch of EElXMLError also receives it. A catch
	/// clause for this type must come before one for EElXMLError, or the compiler rejects it as
	/// unreachable.
	/// </summary>
	[ComVisible(true)]
	public class EElXMLEncodingError : EElXMLError
	{
		/// <summary>
		/// Each constructor here forwards to the EElXMLError overload with the same parameter list,
		/// which then calls ESecureBlackboxError, so the arguments pass through two levels
		/// unchanged.
		/// </summary>
		public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLEncodingError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElXMLEncodingError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLEncodingError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLEncodingError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncodingError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncodingError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncodingError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncodingError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLEncodingError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// The bool is forwarded untouched; what it changes in the message is decided in the base
		/// type, not here.
		/// </summary>
		public EElXMLEncodingError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// A causing exception passed here travels through EElXMLError to the root constructor,
		/// while the thrown type still marks the failure as this subclass.
		/// </summary>
		public EElXMLEncodingError(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElXMLEncodingError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Message-only form; as in the root, no error code is passed.
		/// </summary>
		public EElXMLEncodingError(String AMessage) : base(AMessage)
		{
		}
	}

	/// <summary>
	/// A sibling of the encoding and encryption errors under EElXMLError. None of these siblings
	/// derives from another, so a handler for one does not receive the others.
	/// </summary>
	[ComVisible(true)]
	public class EElXMLDecryptionError : EElXMLError
	{
		/// <summary>
		/// This forwards with the same argument shape as the matching root overload. Changing this
		/// list without changing the base would leave the base call with no overload to bind to.
		/// </summary>
		public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// Lets a decryption failure carry the exception that caused it while still being catchable
		/// as EElXMLDecryptionError.
		/// </summary>
		public EElXMLDecryptionError(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElXMLDecryptionError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElXMLDecryptionError(String AMessage) : base(AMessage)
		{
		}
	}


	/// <summary>
	/// Another direct child of EElXMLError with the same 19 forwarding constructors. An overload
	/// added to EElXMLError is not available here until this class repeats it.
	/// </summary>
	[ComVisible(true)]
	public class EElXMLEncryptionError : EElXMLError
	{
		/// <summary>
		/// With a supplementary code, the String-String variant binds only when both parameters are
		/// strings; (1, 2, "fmt", 3, "b") binds to the next overload instead.
		/// </summary>
		public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// Wraps an underlying failure; it reaches the root through EElXMLError in the same way as
		/// the other subclasses' inner-exception overloads.
		/// </summary>
		public EElXMLEncryptionError(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElXMLEncryptionError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElXMLEncryptionError(String AMessage) : base(AMessage)
		{
		}
	}

	/// <summary>
	/// A direct child of EElXMLError whose overloads match the root's one for one, so a throw site
	/// written against EElXMLError can switch to this type by changing only the class name.
	/// </summary>
	[ComVisible(true)]
	public class EElXMLEncryptedDataStructureError : EElXMLError
	{
		public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// As at every level, (1, "fmt", 5) binds here while (1, 5, "text") binds to the
		/// supplementary-code overload below, with a different meaning.
		/// </summary>
		public EElXMLEncryptedDataStructureError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElXMLEncryptedDataStructureError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Message-only form, delegating like every other constructor in the class.
		/// </summary>
		public EElXMLEncryptedDataStructureError(String AMessage) : base(AMessage)
		{
		}
	}

	/// <summary>
	/// An intermediate type: EElXMLAdESError and EElXMLTransformError derive from it. Catching
	/// EElXMLSecurityError also receives those two, and their catch clauses must come before any
	/// clause for this class.
	/// </summary>
	[ComVisible(true)]
	public class EElXMLSecurityError : EElXMLError
	{
		/// <summary>
		/// This base call targets EElXMLError. Removing or changing an overload in this class
		/// breaks the matching constructor in both subclasses, because their base calls bind here.
		/// </summary>
		public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLSecurityError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElXMLSecurityError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLSecurityError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLSecurityError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLSecurityError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLSecurityError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLSecurityError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLSecurityError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLSecurityError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLSecurityError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// Both subclasses forward their inner-exception overloads to this one, so it must stay in
		/// step with EElXMLError's.
		/// </summary>
		public EElXMLSecurityError(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElXMLSecurityError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElXMLSecurityError(String AMessage) : base(AMessage)
		{
		}
	}

    /// <summary>
    /// Two levels below EElXMLError, so a throw of this type is caught by handlers for
    /// EElXMLAdESError, EElXMLSecurityError, EElXMLError or SBUtils.ESecureBlackboxError.
    /// </summary>
    [ComVisible(true)]
    public class EElXMLAdESError : EElXMLSecurityError
    {
	    /// <summary>
	    /// Forwards to EElXMLSecurityError, which forwards to EElXMLError and then to
	    /// ESecureBlackboxError, so the arguments cross three constructor calls without change.
	    /// </summary>
	    public EElXMLAdESError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	    {
	    }

	    /// <summary>
	    /// A causing exception given here passes through all three base levels unchanged.
	    /// </summary>
	    public EElXMLAdESError(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	    {
	    }

	    public EElXMLAdESError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage)
	    {
	    }

	    public EElXMLAdESError(String AMessage) : base(AMessage)
	    {
	    }
    }

	/// <summary>
	/// A direct child of EElXMLError, not of EElXMLSecurityError, so handlers for the security
	/// branch do not receive it.
	/// </summary>
	[ComVisible(true)]
	public class EElXMLPathError : EElXMLError
	{
		/// <summary>
		/// Same forwarding pattern as the other direct children: one call up to the EElXMLError
		/// overload with identical parameters.
		/// </summary>
		public EElXMLPathError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLPathError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLPathError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLPathError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLPathError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLPathError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElXMLPathError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLPathError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLPathError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLPathError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLPathError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLPathError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLPathError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLPathError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLPathError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElXMLPathError(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElXMLPathError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElXMLPathError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Message-only form for path errors, passing no error code.
		/// </summary>
		public EElXMLPathError(String AMessage) : base(AMessage)
		{
		}
	}

	/// <summary>
	/// Derives from EElXMLSecurityError alongside EElXMLAdESError. The two are siblings, so
	/// catching one does not catch the other.
	/// </summary>
	[ComVisible(true)]
	public class EElXMLTransformError : EElXMLSecurityError
	{
		/// <summary>
		/// Follows the same forwarding chain as EElXMLAdESError, through EElXMLSecurityError and
		/// EElXMLError to the root.
		/// </summary>
		public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLTransformError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElXMLTransformError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLTransformError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElXMLTransformError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLTransformError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLTransformError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLTransformError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElXMLTransformError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLTransformError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElXMLTransformError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// Attaches a causing exception while keeping the transform type, so a handler can tell
		/// this failure apart from other security errors.
		/// </summary>
		public EElXMLTransformError(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElXMLTransformError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// As in every class here, the body is empty, and only the type name sets this error apart
		/// from its parent.
		/// </summary>
		public EElXMLTransformError(String AMessage) : base(AMessage)
		{
		}
	}

}
