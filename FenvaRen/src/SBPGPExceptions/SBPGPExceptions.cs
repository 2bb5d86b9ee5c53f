/*
 * Defines a tree of PGP exception types rooted at EElPGPException, which derives from
 * ESecureBlackboxError, along with a small set of integer constants. Every constructor in every
 * class has an empty body and only passes its arguments, unchanged and in the same order, to the
 * base constructor of the same shape, so all construction logic lives in ESecureBlackboxError.
 * Each class repeats the same nineteen signatures because C# does not inherit constructors, and a
 * signature left out of one class cannot be used on that class or on any class below it. Packet
 * errors branch under EElPGPPacketException, key errors under EElPGPKeyException, and type-cast
 * errors sit directly under the root, so a catch clause picks its breadth by the type it names.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
namespace SBPGPExceptions
{
	/// <summary>
	/// The attribute exposes this public type to COM interop, and every type here carries it.
	/// Removing it from one type leaves that type's COM visibility to the assembly's default,
	/// without affecting the others.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// These are plain consecutive integers from 1 through 7. Because they are const, each
		/// value is copied into any calling assembly at compile time, so renumbering one only takes
		/// effect in callers once they are rebuilt.
		/// </summary>
		public const int SB_PGP_INTEX_1 = 1;
		public const int SB_PGP_INTEX_2 = 2;
		public const int SB_PGP_INTEX_3 = 3;
		public const int SB_PGP_INTEX_4 = 4;
		public const int SB_PGP_INTEX_5 = 5;
		public const int SB_PGP_INTEX_6 = 6;
		public const int SB_PGP_INTEX_7 = 7;
	}
	
	/// <summary>
	/// Unit adds no members of its own. It inherits from __Global so the same constants can also be
	/// reached as Unit.SB_PGP_INTEX_1 and so on, and both names yield identical values.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}
	
	/// <summary>
	/// Root of the PGP tree: catching it catches every other exception class in this file, since
	/// each derives from it directly or through EElPGPPacketException or EElPGPKeyException.
	/// Catching ESecureBlackboxError is wider still and also takes whatever else derives from that
	/// base.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElPGPException : ESecureBlackboxError
	{
		/// <summary>
		/// An int in the second position selects the group of overloads that carry ASupplErrorCode.
		/// For example, (10, 20, "fmt", "a", "b") binds here, with 20 as the supplementary code and
		/// the two strings as Param1 and Param2.
		/// </summary>
		public EElPGPException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// Differs from the two overloads above only in the static types of Param1 and Param2. The
		/// compiler chooses among them from the argument types, so passing an int variable where a
		/// string was meant lands on a different overload instead of failing.
		/// </summary>
		public EElPGPException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// With one format argument, the supplementary-code form accepts it as an int here or as a
		/// string in the next overload. No bool or exception variant also carries a supplementary
		/// code.
		/// </summary>
		public EElPGPException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// Four int arguments is the widest form in each class, and it has no supplementary-code
		/// counterpart. Mixed string and int variants exist only for up to three arguments, and
		/// with three they must start with a string.
		/// </summary>
		public EElPGPException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPGPException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		/// <summary>
		/// This is the only three-argument form that accepts a string. The string must come first,
		/// so a call such as (1, "fmt", 2, "x", 3) matches no overload and fails to compile.
		/// </summary>
		public EElPGPException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		/// <summary>
		/// Together with the next three overloads, this covers all four string and int combinations
		/// for two arguments without a supplementary code. For example, (3, "fmt", 4, "x") resolves
		/// to the int-then-string overload.
		/// </summary>
		public EElPGPException(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPException(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPException(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPException(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// This (int, string, int) form and the (int, int, string) form below both take three
		/// arguments, and the position of the string tells them apart. So (5, "fmt", 7) comes here
		/// with 7 as Param1, while (5, 7, "msg") goes to the supplementary-code form with 7 as
		/// ASupplErrorCode.
		/// </summary>
		public EElPGPException(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// A null literal as the third argument matches both this overload and the one taking
		/// System.Exception, so such a call is ambiguous and fails to compile. Writing (string)null
		/// selects this one.
		/// </summary>
		public EElPGPException(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// A bool in the third position selects this form. The flag reaches the base untouched, and
		/// what it changes about the message is decided there.
		/// </summary>
		public EElPGPException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// The causing exception is handed to the base together with the code and message. No
		/// overload in this class combines a cause with format arguments or a supplementary code,
		/// so a caller needing both must fold the details into AMessage.
		/// </summary>
		public EElPGPException(int AErrorCode, string AMessage, System.Exception InnerException) :
			base(AErrorCode, AMessage, InnerException)
		{
		}
		
		/// <summary>
		/// The supplementary-code form without format arguments: AMessage goes to the base as is.
		/// </summary>
		public EElPGPException(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPGPException(int AErrorCode, string AMessage) :
			base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// The only overload without any error code. Which code the resulting exception reports is
		/// left entirely to the base constructor.
		/// </summary>
		public EElPGPException(string AMessage) :
			base(AMessage)
		{
		}
	}
	
	/// <summary>
	/// Middle layer for packet errors. Catching EElPGPPacketException also catches
	/// EElPGPInvalidPacketException and EElPGPInvalidPacketTypeException, which both derive from
	/// it, while key and type-cast exceptions pass by.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElPGPPacketException : EElPGPException
	{
		/// <summary>
		/// Repeats the root's nineteen signatures one for one, each forwarding to the
		/// EElPGPException constructor of the same shape. Dropping one here would make the matching
		/// base call in both packet subclasses fail to compile.
		/// </summary>
		public EElPGPPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// As in the root, the four-int form lands on the base four-int constructor. Adding a fifth
		/// parameter in this class would need a new base overload to bind to.
		/// </summary>
		public EElPGPPacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// The cause passes upward with the code and message through EElPGPException, so it reaches
		/// the same base constructor as when the root is built directly.
		/// </summary>
		public EElPGPPacketException(int AErrorCode, string AMessage, System.Exception InnerException) :
			base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPGPPacketException(int AErrorCode, string AMessage) :
			base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// A message-only packet error; whatever code it reports comes from the base, not from this
		/// class.
		/// </summary>
		public EElPGPPacketException(string AMessage) :
			base(AMessage)
		{
		}
	}
	
	/// <summary>
	/// Leaf under EElPGPPacketException, so a handler for the packet base receives it too. A catch
	/// for this type must come before one for EElPGPPacketException, or the compiler rejects the
	/// later clause as unreachable.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElPGPInvalidPacketException : EElPGPPacketException
	{
		public EElPGPInvalidPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// Forwards to EElPGPPacketException, which forwards again to the root. Each level adds one
		/// empty constructor call, and the argument values are unchanged at every step.
		/// </summary>
		public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// Chains a cause to an invalid-packet error in the same way as every other class, with no
		/// format arguments beside it.
		/// </summary>
		public EElPGPInvalidPacketException(int AErrorCode, string AMessage, System.Exception InnerException) :
			base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPGPInvalidPacketException(int AErrorCode, string AMessage) :
			base(AErrorCode, AMessage)
		{
		}
		
		public EElPGPInvalidPacketException(string AMessage) :
			base(AMessage)
		{
		}
	}
	
	/// <summary>
	/// Sibling of EElPGPInvalidPacketException rather than a subtype of it, so catching one never
	/// catches the other. Both are reached through EElPGPPacketException.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElPGPInvalidPacketTypeException : EElPGPPacketException
	{
		public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		/// <summary>
		/// Here the leading string is Param1 and the two ints follow. Swapping their order at a
		/// call site would select no overload and fail to compile.
		/// </summary>
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessage, System.Exception InnerException) :
			base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessage) :
			base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Message-only form. The string is passed along unchanged through the packet base and the
		/// root.
		/// </summary>
		public EElPGPInvalidPacketTypeException(string AMessage) :
			base(AMessage)
		{
		}
	}
	
	/// <summary>
	/// Base of the key branch. EElPGPInvalidKeyException and EElPGPDecryptionFailedException both
	/// derive from it, so catching it also handles decryption failures.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElPGPKeyException : EElPGPException
	{
		/// <summary>
		/// Each of these overloads binds to the root constructor of the same shape, so removing one
		/// here also removes it from both key subclasses, whose matching base calls would stop
		/// compiling.
		/// </summary>
		public EElPGPKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// The bool flag passes through this key-level constructor unchanged, so a subclass gets
		/// the same message handling as the root.
		/// </summary>
		public EElPGPKeyException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// Wraps a cause as a key error, and both key subclasses reach this overload when they
		/// chain a cause.
		/// </summary>
		public EElPGPKeyException(int AErrorCode, string AMessage, System.Exception InnerException) :
			base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPGPKeyException(int AErrorCode, string AMessage) :
			base(AErrorCode, AMessage)
		{
		}
		
		public EElPGPKeyException(string AMessage) :
			base(AMessage)
		{
		}
	}
	
	/// <summary>
	/// Leaf of the key branch, a sibling of EElPGPDecryptionFailedException. A handler for
	/// EElPGPKeyException takes both, so a clause naming this type must precede it.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElPGPInvalidKeyException : EElPGPKeyException
	{
		public EElPGPInvalidKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// The four ints pass through EElPGPKeyException before reaching the root, with their order
		/// preserved.
		/// </summary>
		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// Chains a cause to an invalid-key error through the key base.
		/// </summary>
		public EElPGPInvalidKeyException(int AErrorCode, string AMessage, System.Exception InnerException) :
			base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPGPInvalidKeyException(int AErrorCode, string AMessage) :
			base(AErrorCode, AMessage)
		{
		}
		
		public EElPGPInvalidKeyException(string AMessage) :
			base(AMessage)
		{
		}
	}
	
	/// <summary>
	/// Derives straight from the root rather than from the packet or key branch. Only a catch for
	/// this class itself, for EElPGPException, or for a wider type receives it.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElPGPInvalidTypeCastException : EElPGPException
	{
		/// <summary>
		/// The same nineteen forwarding signatures as the root, each going directly to
		/// EElPGPException with no intermediate class.
		/// </summary>
		public EElPGPInvalidTypeCastException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// The cause reaches the root in a single step, because no branch class sits in between.
		/// </summary>
		public EElPGPInvalidTypeCastException(int AErrorCode, string AMessage, System.Exception InnerException) :
			base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPGPInvalidTypeCastException(int AErrorCode, string AMessage) :
			base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Message-only form, passed straight to the root constructor.
		/// </summary>
		public EElPGPInvalidTypeCastException(string AMessage) :
			base(AMessage)
		{
		}
	}
	
	/// <summary>
	/// Lives under the key branch rather than directly under the root, so a catch for
	/// EElPGPKeyException receives it. It and EElPGPInvalidKeyException are siblings, and neither
	/// catches the other.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElPGPDecryptionFailedException : EElPGPKeyException
	{
		/// <summary>
		/// Like the other leaves, every overload forwards to EElPGPKeyException, which in turn
		/// forwards to the root.
		/// </summary>
		public EElPGPDecryptionFailedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// A decryption failure with its underlying cause attached, passed up through the key base
		/// to the root.
		/// </summary>
		public EElPGPDecryptionFailedException(int AErrorCode, string AMessage, System.Exception InnerException) :
			base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPGPDecryptionFailedException(int AErrorCode, string AMessage) :
			base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Message-only decryption failure; the reported error code depends solely on the base
		/// constructor.
		/// </summary>
		public EElPGPDecryptionFailedException(string AMessage) :
			base(AMessage)
		{
		}
	}
}
