/*
 * Defines eight exception types for XML DOM errors, each a direct subclass of
 * SBXMLDefs.EElXMLError, plus an empty COM-visible Unit class derived from __Global. None of the
 * exception classes declares a field, property or method. Every constructor passes its arguments,
 * in the same order and unchanged, to the base constructor with the matching parameter list, so
 * error codes, message text and inner exceptions are all handled by the base type. The classes
 * differ only in their type, which lets a catch clause tell one kind of DOM failure from another,
 * while a catch of EElXMLError still takes all eight.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Net.Sockets;
using SBXMLDefs;
using SBUtils;
using SBSHA;
using SBSHA3;

namespace SBXMLCore
{
/// <summary>
/// Derives from __Global and adds no members of its own, so everything it exposes comes from that
/// base; the ComVisible attribute makes the type visible to COM interop.
/// </summary>
[ComVisible(true)]
public class Unit : __Global {}

/// <summary>
/// Raised as its own type so callers can catch this case apart from the other seven EElXMLError
/// subclasses in this namespace. It carries no state beyond what the base constructor stores, so
/// any change to how codes or messages are kept belongs in EElXMLError, not here.
/// </summary>
[ComVisible(true)]
public class EXMLDOMIndexSize : SBXMLDefs.EElXMLError
{
    /// <summary>
    /// The first five overloads take both a main and a supplemental error code ahead of the format
    /// string. C# picks among them by the static types of the trailing arguments: new
    /// EXMLDOMIndexSize(3, 7, "fmt", 2, "x") binds to the int, string overload below, not to this
    /// string, string one, because an int has no implicit conversion to string.
    /// </summary>
    public EXMLDOMIndexSize(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMIndexSize(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMIndexSize(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    /// <summary>
    /// With one trailing value, the supplemental-code overloads split on int versus string Param1.
    /// A call such as (3, 7, "fmt", 5) resolves here, while (3, 7, "fmt", "5") goes to the next
    /// overload. Deleting either one makes calls of that shape fail to compile rather than quietly
    /// rebinding, since neither type converts to the other implicitly.
    /// </summary>
    public EXMLDOMIndexSize(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMIndexSize(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    /// <summary>
    /// From here down, the overloads drop the supplemental code, so the second argument is the
    /// format string. This one accepts four int parameters, the most any overload takes; a call
    /// with four strings, or with any mix not listed, has no matching constructor.
    /// </summary>
    public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3, Param4) {}

    public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    /// <summary>
    /// A bool third argument selects this overload. The flag goes straight to the base constructor,
    /// which alone decides how it affects the message.
    /// </summary>
    public EXMLDOMIndexSize(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(
	    AErrorCode, AMessage,  AInsertErrorCodeToMessage) {}

    /// <summary>
    /// Hands a lower-level exception to the base as InnerException. A bare null literal in third
    /// position matches both this overload and the (int, string, string) format overload, so the
    /// call is ambiguous and will not compile; casting null to string or System.Exception picks
    /// one.
    /// </summary>
    public EXMLDOMIndexSize(int AErrorCode, string AMessage, System.Exception InnerException) : base(
	    AErrorCode, AMessage,  InnerException) {}

    /// <summary>
    /// Three-argument calls are told apart by position. (5, 9, "msg") has an int second argument
    /// and lands here, passing 9 as the supplemental code, while (5, "msg", 9) lands on the format
    /// overload with 9 as Param1. Swapping the last two arguments therefore changes which base
    /// constructor runs, not just the values.
    /// </summary>
    public EXMLDOMIndexSize(int AErrorCode, int ASupplErrorCode, string AMessage) : base(
	    AErrorCode, ASupplErrorCode, AMessage) {}

    public EXMLDOMIndexSize(int AErrorCode, string AMessage) : base(
	    AErrorCode, AMessage) {}

    /// <summary>
    /// The only overload with no error code; whatever code the exception then holds is left
    /// entirely to the base constructor.
    /// </summary>
    public EXMLDOMIndexSize(string AMessage) : base(AMessage) {}
}

/// <summary>
/// Has the same nineteen constructors as EXMLDOMIndexSize, with the same base calls; only the type
/// differs, so code that throws a hierarchy error must construct this class explicitly for a
/// matching catch to see it.
/// </summary>
[ComVisible(true)]
public class EXMLDOMHierarchyRequest : SBXMLDefs.EElXMLError
{
    public EXMLDOMHierarchyRequest(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMHierarchyRequest(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMHierarchyRequest(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMHierarchyRequest(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMHierarchyRequest(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    /// <summary>
    /// The int-only overloads (four and three parameters here, two and one further down) let
    /// numeric values be passed without the caller converting them to strings; the base receives
    /// them as ints.
    /// </summary>
    public EXMLDOMHierarchyRequest(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3, Param4) {}

    public EXMLDOMHierarchyRequest(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    /// <summary>
    /// A string first parameter followed by two ints. There is no string, string, int or int,
    /// string, int shape, so a call like (1, "fmt", "a", "b", 2) has no matching overload in this
    /// class.
    /// </summary>
    public EXMLDOMHierarchyRequest(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    /// <summary>
    /// The two-parameter overloads cover all four combinations of int and string, so any such pair
    /// binds exactly one constructor: (1, "fmt", 4, "p") goes to int, string and (1, "fmt", "p", 4)
    /// goes to string, int.
    /// </summary>
    public EXMLDOMHierarchyRequest(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMHierarchyRequest(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMHierarchyRequest(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMHierarchyRequest(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMHierarchyRequest(int AErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMHierarchyRequest(int AErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMHierarchyRequest(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(
	    AErrorCode, AMessage,  AInsertErrorCodeToMessage) {}

    public EXMLDOMHierarchyRequest(int AErrorCode, string AMessage, System.Exception InnerException) : base(
	    AErrorCode, AMessage,  InnerException) {}

    public EXMLDOMHierarchyRequest(int AErrorCode, int ASupplErrorCode, string AMessage) : base(
	    AErrorCode, ASupplErrorCode, AMessage) {}

    public EXMLDOMHierarchyRequest(int AErrorCode, string AMessage) : base(
	    AErrorCode, AMessage) {}

    public EXMLDOMHierarchyRequest(string AMessage) : base(AMessage) {}
}

/// <summary>
/// A separate subclass with no members of its own. C# rejects a catch of this type placed after a
/// catch of EElXMLError in the same try statement, so handlers for this specific case must come
/// first.
/// </summary>
[ComVisible(true)]
public class EXMLDOMWrongDocument : SBXMLDefs.EElXMLError
{
    /// <summary>
    /// As in the classes above, each constructor body is empty and all work happens in the base
    /// call chosen by the parameter list. Adding logic to one overload would leave the other
    /// eighteen without it.
    /// </summary>
    public EXMLDOMWrongDocument(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMWrongDocument(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMWrongDocument(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMWrongDocument(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMWrongDocument(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMWrongDocument(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3, Param4) {}

    public EXMLDOMWrongDocument(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    public EXMLDOMWrongDocument(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    public EXMLDOMWrongDocument(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMWrongDocument(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMWrongDocument(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMWrongDocument(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMWrongDocument(int AErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMWrongDocument(int AErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMWrongDocument(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(
	    AErrorCode, AMessage,  AInsertErrorCodeToMessage) {}

    public EXMLDOMWrongDocument(int AErrorCode, string AMessage, System.Exception InnerException) : base(
	    AErrorCode, AMessage,  InnerException) {}

    public EXMLDOMWrongDocument(int AErrorCode, int ASupplErrorCode, string AMessage) : base(
	    AErrorCode, ASupplErrorCode, AMessage) {}

    public EXMLDOMWrongDocument(int AErrorCode, string AMessage) : base(
	    AErrorCode, AMessage) {}

    public EXMLDOMWrongDocument(string AMessage) : base(AMessage) {}
}

/// <summary>
/// Has no members beyond the forwarding constructors. Because the type adds no data, any detail
/// about the failure has to travel in the message parameters or the error codes.
/// </summary>
[ComVisible(true)]
public class EXMLDOMNotFound : SBXMLDefs.EElXMLError
{
    public EXMLDOMNotFound(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMNotFound(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMNotFound(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMNotFound(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMNotFound(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMNotFound(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3, Param4) {}

    public EXMLDOMNotFound(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    public EXMLDOMNotFound(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    public EXMLDOMNotFound(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMNotFound(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMNotFound(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMNotFound(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMNotFound(int AErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMNotFound(int AErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    /// <summary>
    /// Takes the same (int, string, bool) shape as in the other classes. Passing an int literal as
    /// the third argument would bind the (int, string, int) format overload instead, so the flag
    /// must be a real bool.
    /// </summary>
    public EXMLDOMNotFound(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(
	    AErrorCode, AMessage,  AInsertErrorCodeToMessage) {}

    public EXMLDOMNotFound(int AErrorCode, string AMessage, System.Exception InnerException) : base(
	    AErrorCode, AMessage,  InnerException) {}

    public EXMLDOMNotFound(int AErrorCode, int ASupplErrorCode, string AMessage) : base(
	    AErrorCode, ASupplErrorCode, AMessage) {}

    public EXMLDOMNotFound(int AErrorCode, string AMessage) : base(
	    AErrorCode, AMessage) {}

    public EXMLDOMNotFound(string AMessage) : base(AMessage) {}
}

/// <summary>
/// Built the same way as its sibling classes. Because all eight share one base and identical
/// constructor lists, switching a throw site from one type to another needs only the type name
/// changed, with the arguments kept as they are.
/// </summary>
[ComVisible(true)]
public class EXMLDOMNotSupported : SBXMLDefs.EElXMLError
{
    public EXMLDOMNotSupported(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMNotSupported(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMNotSupported(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMNotSupported(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMNotSupported(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMNotSupported(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3, Param4) {}

    public EXMLDOMNotSupported(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    public EXMLDOMNotSupported(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    public EXMLDOMNotSupported(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMNotSupported(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMNotSupported(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMNotSupported(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMNotSupported(int AErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMNotSupported(int AErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMNotSupported(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(
	    AErrorCode, AMessage,  AInsertErrorCodeToMessage) {}

    /// <summary>
    /// No overload takes both an inner exception and format parameters, so a wrapped failure needs
    /// its message text built before this call.
    /// </summary>
    public EXMLDOMNotSupported(int AErrorCode, string AMessage, System.Exception InnerException) : base(
	    AErrorCode, AMessage,  InnerException) {}

    public EXMLDOMNotSupported(int AErrorCode, int ASupplErrorCode, string AMessage) : base(
	    AErrorCode, ASupplErrorCode, AMessage) {}

    public EXMLDOMNotSupported(int AErrorCode, string AMessage) : base(
	    AErrorCode, AMessage) {}

    public EXMLDOMNotSupported(string AMessage) : base(AMessage) {}
}

/// <summary>
/// Another subclass with no members of its own. Like its siblings it is ComVisible, but it has no
/// public parameterless constructor, so COM clients cannot create it directly; they can only
/// receive instances made in managed code.
/// </summary>
[ComVisible(true)]
public class EXMLDOMInUseAttribute : SBXMLDefs.EElXMLError
{
    public EXMLDOMInUseAttribute(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMInUseAttribute(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMInUseAttribute(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMInUseAttribute(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMInUseAttribute(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3, Param4) {}

    public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMInUseAttribute(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(
	    AErrorCode, AMessage,  AInsertErrorCodeToMessage) {}

    public EXMLDOMInUseAttribute(int AErrorCode, string AMessage, System.Exception InnerException) : base(
	    AErrorCode, AMessage,  InnerException) {}

    public EXMLDOMInUseAttribute(int AErrorCode, int ASupplErrorCode, string AMessage) : base(
	    AErrorCode, ASupplErrorCode, AMessage) {}

    public EXMLDOMInUseAttribute(int AErrorCode, string AMessage) : base(
	    AErrorCode, AMessage) {}

    public EXMLDOMInUseAttribute(string AMessage) : base(AMessage) {}
}

/// <summary>
/// Its constructors mirror the rest of the namespace one for one. The lists are kept aligned so
/// that every DOM error type can be raised with the same argument shapes, and a new overload should
/// be added to all eight.
/// </summary>
[ComVisible(true)]
public class EXMLDOMInvalidState : SBXMLDefs.EElXMLError
{
    public EXMLDOMInvalidState(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMInvalidState(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMInvalidState(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMInvalidState(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMInvalidState(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3, Param4) {}

    public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMInvalidState(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(
	    AErrorCode, AMessage,  AInsertErrorCodeToMessage) {}

    public EXMLDOMInvalidState(int AErrorCode, string AMessage, System.Exception InnerException) : base(
	    AErrorCode, AMessage,  InnerException) {}

    /// <summary>
    /// The int second argument marks ASupplErrorCode here too, so (2, 0, "msg") still binds this
    /// overload with a zero supplemental code rather than falling back to the two-argument
    /// overload.
    /// </summary>
    public EXMLDOMInvalidState(int AErrorCode, int ASupplErrorCode, string AMessage) : base(
	    AErrorCode, ASupplErrorCode, AMessage) {}

    public EXMLDOMInvalidState(int AErrorCode, string AMessage) : base(
	    AErrorCode, AMessage) {}

    public EXMLDOMInvalidState(string AMessage) : base(AMessage) {}
}

/// <summary>
/// The last of the eight subclasses, built exactly like the others, so a throw site signals this
/// case purely by choosing this type.
/// </summary>
[ComVisible(true)]
public class EXMLDOMSyntax : SBXMLDefs.EElXMLError
{
    public EXMLDOMSyntax(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMSyntax(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMSyntax(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMSyntax(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMSyntax(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, ASupplErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3, Param4) {}

    public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2, Param3) {}

    public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(
	    AErrorCode, AMessageFormat,  Param1, Param2) {}

    public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, int Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, string Param1) : base(
	    AErrorCode, AMessageFormat,  Param1) {}

    public EXMLDOMSyntax(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(
	    AErrorCode, AMessage,  AInsertErrorCodeToMessage) {}

    public EXMLDOMSyntax(int AErrorCode, string AMessage, System.Exception InnerException) : base(
	    AErrorCode, AMessage,  InnerException) {}

    public EXMLDOMSyntax(int AErrorCode, int ASupplErrorCode, string AMessage) : base(
	    AErrorCode, ASupplErrorCode, AMessage) {}

    /// <summary>
    /// The plain two-argument form, taking only an error code and message text. It is the shape to
    /// use when there are no parameters and no supplemental code, since (int, string) matches no
    /// other overload in this class.
    /// </summary>
    public EXMLDOMSyntax(int AErrorCode, string AMessage) : base(
	    AErrorCode, AMessage) {}

    /// <summary>
    /// The message-only overload, and the only one without an error code, so it is the sole match
    /// for a call with a single string.
    /// </summary>
    public EXMLDOMSyntax(string AMessage) : base(AMessage) {}
}

}
