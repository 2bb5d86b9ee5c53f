/*
 * Declares eight PGP exception types that add no fields or behaviour of their own. Each one only
 * forwards every constructor argument unchanged to the base constructor with the same parameter
 * list. EElPGPInvalidPGPKeyringPacketSequence extends EElPGPInvalidPGPPacketSequence, the two
 * signature subpacket types extend EElPGPInvalidSignatureException, and the other five extend
 * EElPGPException directly, so a handler for a base type also catches the types derived from it.
 * All eight share the same nineteen constructor overloads. A thrower can give an error code, an
 * optional supplementary code, a message or format string, and up to four typed parameters. There
 * is no shared state and no call order to keep.
 */
using System;
using System.Runtime.InteropServices;

namespace SBPGPExceptions
{
  ///<summary>
  /// This class represents the exception that is thrown
  ///           when a packet order within PGP keyring has been
  ///           broken or packets are missing.
  ///</summary>
  [ComVisible(true)]
  public class EElPGPInvalidPGPKeyringPacketSequence : EElPGPInvalidPGPPacketSequence
  {
    /// <summary>
    /// The first five overloads take a supplementary error code as the second int and pass it to
    /// the base as ASupplErrorCode. They allow at most two format parameters, and a string Param1
    /// followed by an int Param2 is not among them.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// Overloads bind by static argument types. (code, suppl, fmt, 7, "k") lands here, while (code,
    /// suppl, fmt, "k", 7) matches no constructor of this class and does not compile.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// Both parameters are ints. This class converts nothing, so the base receives the raw values.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// The single-parameter forms of the supplementary family differ only in the type of Param1, so
    /// (code, suppl, fmt, 3) binds here.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    /// <summary>
    /// A null literal as Param1 binds here, because the int overload cannot accept null.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    /// <summary>
    /// From here on the second argument is the format string and there is no supplementary code.
    /// This is the only overload that takes four parameters, and all four must be ints.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    /// <summary>
    /// The three-parameter forms accept three ints, or a string followed by two ints. A string in
    /// the second or third position has no matching overload.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    /// <summary>
    /// For example, (code, fmt, "name", 2, 3) binds here, with the string first.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    /// <summary>
    /// The four two-parameter overloads cover every pairing of int and string, so any mix of the
    /// two types binds without a cast.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// Two ints, as in (code, fmt, 4, 16), select this overload over the mixed variants.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// Int first and string second. With the two types swapped, the following overload is chosen
    /// instead.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// String first and int second. Param1 reaches the base still typed as a string.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, string Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// With a single int, (code, fmt, 5) resolves here and (code, fmt, "x") resolves to the next
    /// overload.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    /// <summary>
    /// A null literal as the third argument is ambiguous between this overload and the Exception
    /// overload below, because neither string nor Exception converts to the other. Callers must
    /// cast null to the type they intend.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    /// <summary>
    /// Takes a plain message instead of a format, plus AInsertErrorCodeToMessage. How the flag is
    /// applied is left entirely to the base constructor.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
      : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// InnerException is handed to the base together with the code and message. This class keeps no
    /// reference to it of its own.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessage, Exception InnerException)
      : base(AErrorCode, AMessage, InnerException)
    {
    }

    /// <summary>
    /// This is the only three-argument overload with an int in second place, so (code, 0, msg)
    /// always lands here and never on a format overload.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessage)
      : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    /// <summary>
    /// Error code plus message, with no format parameters and no supplementary code.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessage)
      : base(AErrorCode, AMessage)
    {
    }

    /// <summary>
    /// Message-only form. This overload supplies no error code to the base.
    /// </summary>
    public EElPGPInvalidPGPKeyringPacketSequence(string AMessage)
      : base(AMessage)
    {
    }
  }

  ///<summary>
  /// This class represents the exception that is thrown whenever signature is invalid.
  ///</summary>
  [ComVisible(true)]
  public class EElPGPInvalidSignatureException : EElPGPException
  {
    /// <summary>
    /// EElPGPInvalidSignatureSubpacketException and EElPGPInvalidSignatureSubpacketsException call
    /// these constructors with the same parameter lists. Removing or retyping any overload here
    /// breaks the matching constructor in both derived classes.
    /// </summary>
    public EElPGPInvalidSignatureException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// Supplementary code and two int parameters. Both subpacket types forward to this exact
    /// parameter list.
    /// </summary>
    public EElPGPInvalidSignatureException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    /// <summary>
    /// (code, suppl, fmt, "text") lands here, while the int variant above takes a number instead.
    /// </summary>
    public EElPGPInvalidSignatureException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    /// <summary>
    /// Four-int format overload forwarded to EElPGPException. The derived subpacket types reach it
    /// only through this constructor.
    /// </summary>
    public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    /// <summary>
    /// A catch for EElPGPInvalidSignatureException also catches both subpacket types, whichever of
    /// these overloads built them.
    /// </summary>
    public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// Integer-pair form. Each subpacket type forwards its own (int, string, int, int) constructor
    /// here.
    /// </summary>
    public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    /// <summary>
    /// One string parameter. As in the keyring type, a null literal in this position conflicts with
    /// the Exception overload, so a cast is needed.
    /// </summary>
    public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidSignatureException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
      : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// The derived subpacket types reach the inner-exception constructor of EElPGPException only
    /// through this overload.
    /// </summary>
    public EElPGPInvalidSignatureException(int AErrorCode, string AMessage, Exception InnerException)
      : base(AErrorCode, AMessage, InnerException)
    {
    }

    /// <summary>
    /// Two ints followed by a message, with no format parameters in this form.
    /// </summary>
    public EElPGPInvalidSignatureException(int AErrorCode, int ASupplErrorCode, string AMessage)
      : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    public EElPGPInvalidSignatureException(int AErrorCode, string AMessage)
      : base(AErrorCode, AMessage)
    {
    }

    /// <summary>
    /// Message-only overload. Both derived types forward their own message-only constructor here.
    /// </summary>
    public EElPGPInvalidSignatureException(string AMessage)
      : base(AMessage)
    {
    }
  }

  ///<summary>
  /// This class represents the exception that is thrown whenever signature subpacket is
  ///           invalid.
  ///</summary>
  [ComVisible(true)]
  public class EElPGPInvalidSignatureSubpacketException : EElPGPInvalidSignatureException
  {
    /// <summary>
    /// Every overload calls the EElPGPInvalidSignatureException constructor with the same parameter
    /// list, and that constructor calls EElPGPException in turn. The arguments therefore pass
    /// through two forwarding layers unchanged.
    /// </summary>
    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// The supplementary code and two ints pass through to the matching overload in the parent.
    /// </summary>
    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    /// <summary>
    /// As in the parent, only the format family without a supplementary code allows four int
    /// parameters.
    /// </summary>
    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    /// <summary>
    /// Two strings travel through both forwarding layers without change.
    /// </summary>
    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// (code, fmt, 12) resolves here by the same overload rules as in the parent class.
    /// </summary>
    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
      : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// The inner exception goes first to EElPGPInvalidSignatureException, not directly to
    /// EElPGPException.
    /// </summary>
    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessage, Exception InnerException)
      : base(AErrorCode, AMessage, InnerException)
    {
    }

    /// <summary>
    /// The supplementary code travels through the parent unchanged, together with the message.
    /// </summary>
    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, int ASupplErrorCode, string AMessage)
      : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessage)
      : base(AErrorCode, AMessage)
    {
    }

    /// <summary>
    /// The string-only form passes through the string-only constructor of the parent.
    /// </summary>
    public EElPGPInvalidSignatureSubpacketException(string AMessage)
      : base(AMessage)
    {
    }
  }

  ///<summary>
  /// This class represents the exception that is thrown whenever signature subpackets is
  ///           invalid.
  ///</summary>
  [ComVisible(true)]
  public class EElPGPInvalidSignatureSubpacketsException : EElPGPInvalidSignatureException
  {
    /// <summary>
    /// Sibling of the singular subpacket type, since both derive from
    /// EElPGPInvalidSignatureException. A catch for one does not catch the other, while a catch for
    /// the parent catches both.
    /// </summary>
    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// A single int parameter with a supplementary code, handed to the matching constructor of the
    /// parent.
    /// </summary>
    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    /// <summary>
    /// Four ints forwarded through the same two-level chain as the sibling type, ending at
    /// EElPGPException.
    /// </summary>
    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
      : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// The inner exception passes through EElPGPInvalidSignatureException before it reaches
    /// EElPGPException.
    /// </summary>
    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessage, Exception InnerException)
      : base(AErrorCode, AMessage, InnerException)
    {
    }

    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, int ASupplErrorCode, string AMessage)
      : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessage)
      : base(AErrorCode, AMessage)
    {
    }

    /// <summary>
    /// The message-only overload is chained through the parent like every other overload in this
    /// class.
    /// </summary>
    public EElPGPInvalidSignatureSubpacketsException(string AMessage)
      : base(AMessage)
    {
    }
  }

  ///<summary>
  /// This class represents the exception that is thrown whenever used algorithm
  ///           or function is not supported.
  ///</summary>
  [ComVisible(true)]
  public class EElPGPUnsupportedAlgorithmException : EElPGPException
  {
    /// <summary>
    /// Derives from EElPGPException directly and shares no branch with the signature types, so
    /// handlers written for those types do not see it. Its overloads match theirs one for one.
    /// </summary>
    public EElPGPUnsupportedAlgorithmException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPUnsupportedAlgorithmException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// The supplementary code and two ints are handed straight to EElPGPException.
    /// </summary>
    public EElPGPUnsupportedAlgorithmException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPUnsupportedAlgorithmException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPUnsupportedAlgorithmException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    /// <summary>
    /// Two string parameters go to the matching overload in EElPGPException.
    /// </summary>
    public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    /// <summary>
    /// A literal true or false as the third argument selects this overload. An int in that position
    /// selects the single-int format overload instead.
    /// </summary>
    public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
      : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// A variable typed as Exception in the third position binds here, because no other overload
    /// takes an Exception.
    /// </summary>
    public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessage, Exception InnerException)
      : base(AErrorCode, AMessage, InnerException)
    {
    }

    public EElPGPUnsupportedAlgorithmException(int AErrorCode, int ASupplErrorCode, string AMessage)
      : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessage)
      : base(AErrorCode, AMessage)
    {
    }

    /// <summary>
    /// Message-only constructor, forwarded directly to EElPGPException.
    /// </summary>
    public EElPGPUnsupportedAlgorithmException(string AMessage)
      : base(AMessage)
    {
    }
  }

  /// <summary>
  /// Direct subclass of EElPGPException with the same nineteen forwarding constructors and no other
  /// members. ComVisible(true) exposes the type to COM, but without a parameterless constructor COM
  /// clients cannot create it themselves and only see instances handed to them from .NET.
  /// </summary>
  [ComVisible(true)]
  public class EElPGPNotImplementedException : EElPGPException
  {
    public EElPGPNotImplementedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    /// <summary>
    /// Four-int format overload. There is no overload here for a fifth parameter or for a string
    /// among four parameters.
    /// </summary>
    public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
      : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// The inner exception reaches EElPGPException in one step, as it does for the other direct
    /// subclasses.
    /// </summary>
    public EElPGPNotImplementedException(int AErrorCode, string AMessage, Exception InnerException)
      : base(AErrorCode, AMessage, InnerException)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, int ASupplErrorCode, string AMessage)
      : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    public EElPGPNotImplementedException(int AErrorCode, string AMessage)
      : base(AErrorCode, AMessage)
    {
    }

    /// <summary>
    /// Message-only constructor, the last of this class.
    /// </summary>
    public EElPGPNotImplementedException(string AMessage)
      : base(AMessage)
    {
    }
  }

  ///<summary>
  /// This class represents the exception that is thrown whenever some of the provided parameters
  /// is invalid.
  ///</summary>
  [ComVisible(true)]
  public class EElPGPInvalidArgException : EElPGPException
  {
    /// <summary>
    /// Direct subclass of EElPGPException with the shared overloads and no extra state.
    /// </summary>
    public EElPGPInvalidArgException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    /// <summary>
    /// Two strings, as in (code, fmt, "a", "b"), bind here. No overload accepts three strings.
    /// </summary>
    public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
      : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// The inner exception is forwarded with the code and message in one step.
    /// </summary>
    public EElPGPInvalidArgException(int AErrorCode, string AMessage, Exception InnerException)
      : base(AErrorCode, AMessage, InnerException)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, int ASupplErrorCode, string AMessage)
      : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    public EElPGPInvalidArgException(int AErrorCode, string AMessage)
      : base(AErrorCode, AMessage)
    {
    }

    public EElPGPInvalidArgException(string AMessage)
      : base(AMessage)
    {
    }
  }

  ///<summary>
  /// This class represents the exception that is thrown whenever some problems were encountered during
  ///           calculation of symmetric encryptin or decryption.
  ///</summary>
  [ComVisible(true)]
  public class EElPGPSymmetricCipherException : EElPGPException
  {
    /// <summary>
    /// The last direct subclass of EElPGPException. Constructors are not inherited in C#, so an
    /// overload added to EElPGPException is reachable through this type only if a matching
    /// forwarder is added here by hand.
    /// </summary>
    public EElPGPSymmetricCipherException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPSymmetricCipherException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// Supplementary code and two int parameters, handed straight to the base.
    /// </summary>
    public EElPGPSymmetricCipherException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPSymmetricCipherException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPSymmetricCipherException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    /// <summary>
    /// Four ints without a supplementary code. The supplementary family stops at two parameters.
    /// </summary>
    public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPSymmetricCipherException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
      : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// Passes InnerException to the base together with the code and message.
    /// </summary>
    public EElPGPSymmetricCipherException(int AErrorCode, string AMessage, Exception InnerException)
      : base(AErrorCode, AMessage, InnerException)
    {
    }

    public EElPGPSymmetricCipherException(int AErrorCode, int ASupplErrorCode, string AMessage)
      : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    public EElPGPSymmetricCipherException(int AErrorCode, string AMessage)
      : base(AErrorCode, AMessage)
    {
    }

    /// <summary>
    /// Message-only form, the last overload of the set.
    /// </summary>
    public EElPGPSymmetricCipherException(string AMessage)
      : base(AMessage)
    {
    }
  }
}
