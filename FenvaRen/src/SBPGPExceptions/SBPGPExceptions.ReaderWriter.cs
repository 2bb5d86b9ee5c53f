/*
 * Declares seven exception subclasses that differ only in name and base type, so a caller can
 * throw and catch each failure kind separately. Each class has the same nineteen constructors, and
 * none of them does work of its own: each hands its arguments, in the same order and unchanged, to
 * the base constructor with the matching parameter list. Building the message and keeping the
 * codes therefore happen in EElPGPException or EElPGPStreamException. Five classes derive from
 * EElPGPException and two from EElPGPStreamException. Overloads are told apart only by the count
 * and order of int and string arguments, so the argument types at a call site decide what each
 * position means.
 */
using System;
using SBPGPResourceStrings;
using System.Runtime.InteropServices;

namespace SBPGPExceptions
{
	#pragma warning disable 1591

	/// <summary>
	/// Derives straight from EElPGPException, not from EElPGPStreamException, so a catch clause for
	/// EElPGPStreamException does not receive it, while a handler for EElPGPException does.
	/// ComVisible(true) exposes the type to COM.
	/// </summary>
	[ComVisible(true)]
	public class EElPGPInternalException : EElPGPException
	{
		/// <summary>
		/// Two leading ints pick the overloads that carry a supplemental code: new
		/// EElPGPInternalException(3, 7, fmt, "a", "b") sends 3 as AErrorCode, 7 as ASupplErrorCode
		/// and "a", "b" as Param1 and Param2, in that order, to the base.
		/// </summary>
		public EElPGPInternalException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			String Param1, 
			String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInternalException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1, 
			String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInternalException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1, 
			int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// Swapping the first two arguments changes which number is a code: (1, 2, "f", 3) binds
		/// here with 2 as the supplemental code, while (1, "f", 2, 3) binds to the overload without
		/// one and passes 2 and 3 as Param1 and Param2.
		/// </summary>
		public EElPGPInternalException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInternalException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			String Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// This is the only overload with four parameters after the format, and all four are int,
		/// so a string in any of those four slots matches nothing and does not compile.
		/// </summary>
		public EElPGPInternalException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1,
			int Param2,
			int Param3, 
			int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPGPInternalException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1,
			int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		/// <summary>
		/// A string is accepted only in the first of the three parameter slots here; (1, "f", 2,
		/// "x", 3) fits no overload, so argument order must match a declared list exactly.
		/// </summary>
		public EElPGPInternalException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1,
			int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPInternalException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1, 
			String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInternalException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1, 
			int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInternalException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1, 
			String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInternalException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1, 
			int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// A char argument converts implicitly to int, so (1, "f", 'x') lands here rather than on
		/// the String Param1 overload, and the base receives the character's code as a number.
		/// </summary>
		public EElPGPInternalException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInternalException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// A bool third argument selects this overload: (5, "msg", true) lands here, while (5,
		/// "msg", 1) takes the int Param1 overload, because C# has no conversion between bool and
		/// int and the two never compete.
		/// </summary>
		public EElPGPInternalException(
			int AErrorCode, 
			String AMessage, 
			bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// A bare null third argument, as in (5, "msg", null), fits both this Exception overload
		/// and the String Param1 overload, and neither conversion is better, so the call does not
		/// compile until null is cast to one of the two types.
		/// </summary>
		public EElPGPInternalException(
			int AErrorCode, 
			String AMessage, 
			Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
			
		/// <summary>
		/// (1, 2, "msg") binds here and passes 2 as a supplemental code, whereas (1, "msg", 2)
		/// binds to the int Param1 overload and passes 2 as a parameter for the message text.
		/// </summary>
		public EElPGPInternalException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPGPInternalException(
			int AErrorCode, 
			String AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// This is the only overload without an error code, so any code the exception carries comes
		/// from EElPGPException's own single-string constructor.
		/// </summary>
		public EElPGPInternalException(String AMessage)
			: base(AMessage)
		{
		}
	}

	/// <summary>
	/// Shares the EElPGPException base and the constructor set of the internal exception, so only
	/// the type tells the two apart. A catch for EElPGPException placed before a catch for this
	/// type makes the later clause unreachable, and the compiler rejects that order.
	/// </summary>
	[ComVisible(true)]
	public class EElPGPInvalidOperationException : EElPGPException
	{
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			String Param1, 
			String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1, 
			String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// (1, 2, "f", 3, 4) resolves here; putting a string in the fourth position, as in (1, 2,
		/// "f", "x", 4), matches no overload with a supplemental code.
		/// </summary>
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1, 
			int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			String Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1,
			int Param2,
			int Param3, 
			int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPGPInvalidOperationException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1,
			int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		/// <summary>
		/// A long argument such as 5L has no implicit conversion to int, so it fits no int slot
		/// here or in the other overloads, and the caller must cast it.
		/// </summary>
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1,
			int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1, 
			String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1, 
			int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1, 
			String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1, 
			int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// An expression of type bool, not only a literal, routes here; a nullable bool? does not
		/// convert implicitly and would not bind.
		/// </summary>
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			String AMessage, 
			bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			String AMessage, 
			Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
			
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPGPInvalidOperationException(
			int AErrorCode, 
			String AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Reached by new EElPGPInvalidOperationException("text"), the only form that takes neither
		/// a code nor a parameter.
		/// </summary>
		public EElPGPInvalidOperationException(String AMessage)
			: base(AMessage)
		{
		}
	}

	/// <summary>
	/// Derives from EElPGPStreamException, as the signing-stream exception does, so one catch on
	/// the stream base handles both while each can still be caught on its own.
	/// </summary>
	[ComVisible(true)]
	public class EElPGPVerifyingStreamException : EElPGPStreamException
	{
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			String Param1, 
			String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1, 
			String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1, 
			int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// (10, 20, "f", 30) binds here; leaving out the supplemental code, as in (10, "f", 30),
		/// goes to the three-argument int Param1 overload instead.
		/// </summary>
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			String Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// Besides the four-parameter overload of every other class, this is the widest form: six
		/// arguments, all ints after the format string.
		/// </summary>
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1,
			int Param2,
			int Param3, 
			int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1,
			int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1,
			int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1, 
			String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1, 
			int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1, 
			String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1, 
			int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			String AMessage, 
			bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// The caught exception is forwarded as the third base argument unchanged; passing a
		/// variable of a type derived from Exception binds here as well, by implicit reference
		/// conversion.
		/// </summary>
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			String AMessage, 
			Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
			
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPGPVerifyingStreamException(
			int AErrorCode, 
			String AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Single-string form that forwards to EElPGPStreamException rather than to
		/// EElPGPException.
		/// </summary>
		public EElPGPVerifyingStreamException(String AMessage)
			: base(AMessage)
		{
		}
	}
	
	/// <summary>
	/// Adds no fields, properties or methods, so anything a handler reads from a caught instance is
	/// defined by EElPGPException.
	/// </summary>
	[ComVisible(true)]
	public class EElPGPReaderException : EElPGPException
	{
		public EElPGPReaderException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			String Param1, 
			String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPReaderException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1, 
			String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPReaderException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1, 
			int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPReaderException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// String Param1 with a supplemental code: (1, 2, "f", "a") lands here, and (1, 2, "f", 4)
		/// lands on the int Param1 sibling above.
		/// </summary>
		public EElPGPReaderException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			String Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPReaderException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1,
			int Param2,
			int Param3, 
			int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPGPReaderException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1,
			int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPReaderException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1,
			int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPReaderException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1, 
			String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPReaderException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1, 
			int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPReaderException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1, 
			String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// Order-sensitive pair: (1, "f", "a", 2) binds here, and (1, "f", 2, "a") binds to the
		/// int-then-String overload just above.
		/// </summary>
		public EElPGPReaderException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1, 
			int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPReaderException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPReaderException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPReaderException(
			int AErrorCode, 
			String AMessage, 
			bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElPGPReaderException(
			int AErrorCode, 
			String AMessage, 
			Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
			
		public EElPGPReaderException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPGPReaderException(
			int AErrorCode, 
			String AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		public EElPGPReaderException(String AMessage)
			: base(AMessage)
		{
		}
	}
	
	/// <summary>
	/// Same base and constructors as the reader exception; throwing this type instead lets a
	/// handler tell the two apart by type alone.
	/// </summary>
	[ComVisible(true)]
	public class EElPGPWriterException : EElPGPException
	{
		public EElPGPWriterException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			String Param1, 
			String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPWriterException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1, 
			String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPWriterException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1, 
			int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPWriterException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// (1, 2, "f", "a") reaches this overload; a null fourth argument also binds here, because
		/// no other overload with a supplemental code has a reference type in that slot.
		/// </summary>
		public EElPGPWriterException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			String Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPWriterException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1,
			int Param2,
			int Param3, 
			int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPGPWriterException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1,
			int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPWriterException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1,
			int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		/// <summary>
		/// Two string parameters after the format; a null in either slot still binds here when the
		/// other argument is a string, since the int overloads cannot take null.
		/// </summary>
		public EElPGPWriterException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1, 
			String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPWriterException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1, 
			int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPWriterException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1, 
			String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPWriterException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1, 
			int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPWriterException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPWriterException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPWriterException(
			int AErrorCode, 
			String AMessage, 
			bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElPGPWriterException(
			int AErrorCode, 
			String AMessage, 
			Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
			
		public EElPGPWriterException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// (1, "msg") binds here; (1, 2) without a string matches no overload and does not compile.
		/// </summary>
		public EElPGPWriterException(
			int AErrorCode, 
			String AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		public EElPGPWriterException(String AMessage)
			: base(AMessage)
		{
		}
	}
	
	/// <summary>
	/// The second EElPGPStreamException subclass, so a handler that must treat it apart from the
	/// verifying-stream exception needs to catch this type itself rather than the base.
	/// </summary>
	[ComVisible(true)]
	public class EElPGPSigningStreamException : EElPGPStreamException
	{
		public EElPGPSigningStreamException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			String Param1, 
			String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPSigningStreamException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1, 
			String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPSigningStreamException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1, 
			int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPSigningStreamException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPSigningStreamException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			String Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// (1, "f", 1, 2, 3, 4) binds here; dropping the last number goes to the three-int overload
		/// below, and dropping two goes to the two-int form.
		/// </summary>
		public EElPGPSigningStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1,
			int Param2,
			int Param3, 
			int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPGPSigningStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1,
			int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPSigningStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1,
			int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPSigningStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1, 
			String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPSigningStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1, 
			int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPSigningStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1, 
			String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPSigningStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1, 
			int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPSigningStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPSigningStreamException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPSigningStreamException(
			int AErrorCode, 
			String AMessage, 
			bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// Only this overload and its two-argument string sibling take no format parameters, so a
		/// caller wrapping another exception cannot also pass message parameters.
		/// </summary>
		public EElPGPSigningStreamException(
			int AErrorCode, 
			String AMessage, 
			Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
			
		public EElPGPSigningStreamException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPGPSigningStreamException(
			int AErrorCode, 
			String AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		public EElPGPSigningStreamException(String AMessage)
			: base(AMessage)
		{
		}
	}
	
	/// <summary>
	/// Last of the EElPGPException subclasses, with the same nineteen forwarding constructors as
	/// the others.
	/// </summary>
	[ComVisible(true)]
	public class EElPGPFileException : EElPGPException
	{
		public EElPGPFileException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			String Param1, 
			String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPFileException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1, 
			String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// Both parameters int with a supplemental code: (1, 2, "f", 3, 4) binds here, and (1, 2,
		/// "f", 3, "x") binds to the int-then-String sibling above.
		/// </summary>
		public EElPGPFileException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1, 
			int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPFileException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPFileException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessageFormat, 
			String Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPFileException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1,
			int Param2,
			int Param3, 
			int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPGPFileException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1,
			int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPFileException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1,
			int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPFileException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1, 
			String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPFileException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1, 
			int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPFileException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1, 
			String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPFileException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1, 
			int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPFileException(
			int AErrorCode, 
			String AMessageFormat, 
			int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// A string literal goes here and an int goes to the overload above; an argument typed
		/// object matches neither and needs a cast.
		/// </summary>
		public EElPGPFileException(
			int AErrorCode, 
			String AMessageFormat, 
			String Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPFileException(
			int AErrorCode, 
			String AMessage, 
			bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElPGPFileException(
			int AErrorCode, 
			String AMessage, 
			Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
			
		public EElPGPFileException(
			int AErrorCode, 
			int ASupplErrorCode, 
			String AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPGPFileException(
			int AErrorCode, 
			String AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Forwards the lone string to EElPGPException; nothing here checks it for null or empty.
		/// </summary>
		public EElPGPFileException(String AMessage)
			: base(AMessage)
		{
		}
	}
	
    #pragma warning restore 1591
}
