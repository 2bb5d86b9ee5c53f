/*
 * Declares two exception types for the ASN.1 code. Each one only forwards its constructor
 * arguments to the matching ESecureBlackboxError constructor and adds no state or behavior of its
 * own. The two are siblings: both derive directly from ESecureBlackboxError and neither derives
 * from the other. A catch for EElASN1Error therefore does not catch EElASN1ReadError, and code
 * that must handle both has to catch the common base. Integer codes such as the ERROR_ASN1_*
 * values in the same namespace's __Global class (0x201 to 0x20D) fit the AErrorCode parameter.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;

namespace SBASN1 {



  /// <summary>
  /// General ASN.1 error. Every constructor is a one-line pass-through, so message, code and
  /// inner-exception handling are all decided by the base class.
  /// </summary>
  [ComVisible(true)]
 
public class EElASN1Error : ESecureBlackboxError {
   
   /// <summary>
   /// Message-only form. No error code is passed here, so whatever code the exception carries comes
   /// from the base constructor.
   /// </summary>
   public EElASN1Error (String AMessage) : base(AMessage) {}
   public EElASN1Error (int AErrorCode, String AMessage) : base(AErrorCode, AMessage) {}
   /// <summary>
   /// ASupplErrorCode is carried next to AErrorCode as a second integer; this type neither reads
   /// nor combines the two.
   /// </summary>
   public EElASN1Error (int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
   /// <summary>
   /// Passes the causing exception on to the base together with the code and message.
   /// </summary>
   public EElASN1Error (int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
   public EElASN1Error (int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
   /// <summary>
   /// From here on, the overloads differ only in how many String or int values follow
   /// AMessageFormat and in what order. Each set is handed to the base in the same order, so a new
   /// shape compiles only if the base has a constructor that accepts that argument list.
   /// </summary>
   public EElASN1Error (int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1) {}
   public EElASN1Error (int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
   public EElASN1Error (int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
   public EElASN1Error (int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
   public EElASN1Error (int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
   public EElASN1Error (int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
   public EElASN1Error (int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
   public EElASN1Error (int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
   public EElASN1Error (int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
   /// <summary>
   /// Same pattern as above, with ASupplErrorCode placed ahead of the format string.
   /// </summary>
   public EElASN1Error (int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
   public EElASN1Error (int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
   public EElASN1Error (int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
   public EElASN1Error (int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
   public EElASN1Error (int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}






}


/// <summary>
/// Read-side ASN.1 error whose constructor set mirrors EElASN1Error's, each forwarded unchanged to
/// ESecureBlackboxError. Because it is not a subclass of EElASN1Error, handlers must name it or the
/// base to catch it.
/// </summary>
[ComVisible(true)]
 
public class EElASN1ReadError : ESecureBlackboxError {

  public EElASN1ReadError (string AMessage) : base(AMessage) {}
  public EElASN1ReadError (int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
  public EElASN1ReadError (int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
  /// <summary>
  /// The InnerException argument goes to the base along with the code and message; nothing here
  /// inspects it.
  /// </summary>
  public EElASN1ReadError (int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
  public EElASN1ReadError (int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
  public EElASN1ReadError (int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
  public EElASN1ReadError (int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
  public EElASN1ReadError (int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
  public EElASN1ReadError (int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
  public EElASN1ReadError (int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
  public EElASN1ReadError (int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
  public EElASN1ReadError (int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
  public EElASN1ReadError (int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
  public EElASN1ReadError (int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
  public EElASN1ReadError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
  public EElASN1ReadError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
  public EElASN1ReadError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
  public EElASN1ReadError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
  public EElASN1ReadError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}



}
} // namespace SBASN1
