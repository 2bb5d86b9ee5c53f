/*
 * Defines three DOM error types that add no state or behaviour of their own and differ from
 * EElXMLError only in their type, so a handler can catch each one separately. Each constructor
 * passes its arguments through unchanged to the EElXMLError constructor with the same parameter
 * list, so how the message, codes and parameters are combined is decided there. The three classes
 * carry identical overload sets, so a throw site can switch from one type to another without
 * changing its arguments.
 */
using System;
using SBXMLDefs;

namespace SBXMLCore
{
	/// <summary>
	/// DOM exception: EXMLDOMInvalidModification.
	/// </summary>
	/// <remarks>
	///  The exception is raised when an attempt is made to modify the type of the node being 
	///  worked with. 
	/// </remarks>
	[System.Runtime.InteropServices.ComVisible(true)]
    
    
	public class EXMLDOMInvalidModification : EElXMLError
    {
		/// <summary>
		/// This first group takes ASupplErrorCode right after AErrorCode and accepts at most two
		/// format parameters, so a call that needs a supplementary code together with three or more
		/// parameters has no matching overload in this class.
		/// </summary>
		public
        EXMLDOMInvalidModification(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			string Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMInvalidModification(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			int Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMInvalidModification(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			int Param1, int Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		/// <summary>
		/// Only int or string single parameters are offered, and overload resolution picks by
		/// static type, so a value of any other type must be converted before the call or it will
		/// not bind to any constructor here.
		/// </summary>
		public
        EXMLDOMInvalidModification(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			int Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public
        EXMLDOMInvalidModification(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			string Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		/// <summary>
		/// Without a supplementary code up to four parameters are accepted, but only in the orders
		/// listed: the three-parameter forms are (int, int, int) and (string, int, int), so a call
		/// shaped (int, int, string) matches nothing and must be reordered or converted.
		/// </summary>
		public
        EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat,
			int Param1, int Param2, int Param3, int Param4): base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		public
        EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat,
			int Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public
        EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat,
			string Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public
        EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat,
			string Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat,
			int Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat,
			int Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat,
			string Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat,
			int Param1): base(AErrorCode, AMessageFormat, Param1) {}

		public
        EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat,
			string Param1): base(AErrorCode, AMessageFormat, Param1) {}
        
        /// <summary>
        /// The bool is forwarded as AInsertErrorCodeToMessage; nothing here inspects it, so its
        /// effect on the final message depends entirely on EElXMLError.
        /// </summary>
        public 
		EXMLDOMInvalidModification(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage): base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		/// <summary>
		/// The inner exception is handed to the base rather than dropped, which keeps the original
		/// failure attached when a lower-level error is rethrown as this DOM type.
		/// </summary>
		public 
		EXMLDOMInvalidModification(int AErrorCode, string AMessage, Exception InnerException): base(AErrorCode, AMessage, InnerException) {}

		/// <summary>
		/// Argument order decides which overload binds: (725, 3, "msg") lands here and treats 3 as
		/// a supplementary code, whereas (725, "msg", 3) binds to the (code, format, int)
		/// constructor above and treats 3 as a format parameter.
		/// </summary>
		public
		EXMLDOMInvalidModification(int AErrorCode, int ASupplErrorCode, string AMessage): base(AErrorCode, ASupplErrorCode, AMessage) {}

		public 
		EXMLDOMInvalidModification(int AErrorCode, string AMessage): base(AErrorCode, AMessage) {}

		/// <summary>
		/// No error code is supplied on this path, so whatever code the instance reports comes from
		/// how EElXMLError handles the message-only case.
		/// </summary>
		public
		EXMLDOMInvalidModification(string AMessage): base(AMessage) {}
	}

	/// <summary>
	/// DOM exception: EXMLDOMNamespace.
	/// </summary>
	/// <remarks>
	///  The exception is raised if a namespace error occured. 
	/// </remarks>
	[System.Runtime.InteropServices.ComVisible(true)]
    
    
	public class EXMLDOMNamespace : EElXMLError
    {
		/// <summary>
		/// Same overload set and forwarding as the invalid-modification type; only the thrown type
		/// differs, which is what lets a catch block single out namespace errors.
		/// </summary>
		public
        EXMLDOMNamespace(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			string Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMNamespace(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			int Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMNamespace(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			int Param1, int Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMNamespace(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			int Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public
        EXMLDOMNamespace(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			string Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		/// <summary>
		/// The four-parameter form exists only with all ints, so a namespace message that needs a
		/// string among four values has to use fewer parameters or build the text first.
		/// </summary>
		public
        EXMLDOMNamespace(int AErrorCode, string AMessageFormat,
			int Param1, int Param2, int Param3, int Param4): base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		public
        EXMLDOMNamespace(int AErrorCode, string AMessageFormat,
			int Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public
        EXMLDOMNamespace(int AErrorCode, string AMessageFormat,
			string Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public
        EXMLDOMNamespace(int AErrorCode, string AMessageFormat,
			string Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMNamespace(int AErrorCode, string AMessageFormat,
			int Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMNamespace(int AErrorCode, string AMessageFormat,
			int Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMNamespace(int AErrorCode, string AMessageFormat,
			string Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMNamespace(int AErrorCode, string AMessageFormat,
			int Param1): base(AErrorCode, AMessageFormat, Param1) {}

		public
        EXMLDOMNamespace(int AErrorCode, string AMessageFormat,
			string Param1): base(AErrorCode, AMessageFormat, Param1) {}
        
        /// <summary>
        /// As with the other types, the bool is not evaluated here and reaches the base untouched.
        /// </summary>
        public 
		EXMLDOMNamespace(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage): base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		public 
		EXMLDOMNamespace(int AErrorCode, string AMessage, Exception InnerException): base(AErrorCode, AMessage, InnerException) {}

		/// <summary>
		/// A call like (1, 2, "x") resolves here because 2 cannot convert to string, so it is never
		/// mistaken for the (code, format, int) overload.
		/// </summary>
		public
		EXMLDOMNamespace(int AErrorCode, int ASupplErrorCode, string AMessage): base(AErrorCode, ASupplErrorCode, AMessage) {}

		public 
		EXMLDOMNamespace(int AErrorCode, string AMessage): base(AErrorCode, AMessage) {}

		public
		EXMLDOMNamespace(string AMessage): base(AMessage) {}
	}
	
	/// <summary>
	/// DOM exception: EXMLDOMInvalidAccess.
	/// </summary>
	/// <remarks>
	///  The exception is raised when an attempt is made to call a method not supported 
	///  by element. 
	/// </remarks>
	[System.Runtime.InteropServices.ComVisible(true)]
    
    
	public class EXMLDOMInvalidAccess : EElXMLError
    {
		/// <summary>
		/// Mirrors the other two types overload for overload, so changing which DOM error a throw
		/// site raises needs only a different class name.
		/// </summary>
		public
        EXMLDOMInvalidAccess(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			string Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMInvalidAccess(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			int Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMInvalidAccess(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			int Param1, int Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMInvalidAccess(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			int Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public
        EXMLDOMInvalidAccess(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			string Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		/// <summary>
		/// All-int four-parameter form, forwarded to the base without any range or null checks on
		/// the values.
		/// </summary>
		public
        EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat,
			int Param1, int Param2, int Param3, int Param4): base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		public
        EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat,
			int Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public
        EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat,
			string Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public
        EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat,
			string Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat,
			int Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat,
			int Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat,
			string Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public
        EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat,
			int Param1): base(AErrorCode, AMessageFormat, Param1) {}

		public
        EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat,
			string Param1): base(AErrorCode, AMessageFormat, Param1) {}
        
        /// <summary>
        /// Forwards the flag as-is; no checks on the code or message happen in this class.
        /// </summary>
        public 
		EXMLDOMInvalidAccess(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage): base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		public 
		EXMLDOMInvalidAccess(int AErrorCode, string AMessage, Exception InnerException): base(AErrorCode, AMessage, InnerException) {}

		public
		EXMLDOMInvalidAccess(int AErrorCode, int ASupplErrorCode, string AMessage): base(AErrorCode, ASupplErrorCode, AMessage) {}

		public 
		EXMLDOMInvalidAccess(int AErrorCode, string AMessage): base(AErrorCode, AMessage) {}

		/// <summary>
		/// The message-only form is the simplest way to raise this type when no numeric code
		/// applies; a null message is passed on unchanged, so its handling rests with the base.
		/// </summary>
		public
		EXMLDOMInvalidAccess(string AMessage): base(AMessage) {}
	}
}
