/*
 * Defines a tree of PGP stream exception types rooted at EElPGPStreamException, which itself
 * derives from EElPGPException. Decryption, encryption, dearmoring, compression and decompression
 * failures each get a direct subclass of the stream exception. Integrity violations sit under
 * decryption errors, and invalid CRC errors sit under dearmoring errors. Every class declares the
 * same nineteen constructor shapes, and each one passes its arguments unchanged, in order, to its
 * direct parent, so any message formatting or code storage is done by EElPGPException or above.
 * Throwing code picks a class by the stage that failed, and catching code picks how broad a branch
 * it handles by the class it catches.
 */
using System.Runtime.InteropServices;

namespace SBPGPExceptions
{
    /// <summary>
    /// Root of the stream branch: a catch for this class also catches all seven classes below it,
    /// because each derives from it directly or through the decryption or dearmoring class.
    /// ComVisibleAttribute is not inherited by derived types, which is why every subclass repeats
    /// it to be visible to COM as well.
    /// </summary>
    [ComVisible(true)]
    public class EElPGPStreamException : EElPGPException
    {
        /// <summary>
        /// C# constructors are not inherited, so every signature the parent offers has to be
        /// declared again here before it can be called on this type. Deleting one breaks any caller
        /// that builds this exact class with that argument list, and also every subclass
        /// constructor that forwards to it. This shape carries an error code, a supplementary code,
        /// a format and two string parameters.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
                                     string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Overload resolution goes by the static type of each argument. For example, new
        /// EElPGPStreamException(1, 2, fmt, 5, "x") binds here, while writing "5" as a string moves
        /// the same call to the two-string form above. A null Param1 can only reach a string form,
        /// since int does not accept null.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
                                     string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// A call such as (10, 3, fmt, 4, 8) binds here, because every argument after the format is
        /// an int. With a supplementary code, at most two format parameters can be passed. Three or
        /// more values after the format match none of the supplementary-code shapes, and would only
        /// bind after dropping the supplementary code.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// The one-parameter supplementary shapes exist only for int and string. A long has no
        /// implicit conversion to either, so a long argument has to be converted at the call site.
        /// A byte or short widens to int and lands here.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// String mirror of the int form above. A null string is handed on as it is, and how it
        /// then shows in the message is up to EElPGPException. A call (1, 2, "a", "b") binds here,
        /// not to the two-string form without a supplementary code, because its second argument is
        /// an int.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// From here on the shapes have no supplementary code, so the second argument is the format
        /// string. The four-parameter shape exists only with all ints, for example (7, fmt, 1, 2,
        /// 3, 4).
        /// </summary>
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
                                     int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        /// <summary>
        /// Five arguments typed (int, string, int, int, int) land here. If the first parameter is a
        /// string instead, the call lands on the next shape. A mix such as (7, fmt, 1, "a", 3)
        /// matches neither and does not compile.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        /// <summary>
        /// Among the three-parameter shapes, only the first parameter may be a string. The
        /// remaining two must be ints.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        /// <summary>
        /// The two-parameter shapes cover all four string and int pairings, so any pair of those
        /// types resolves to exactly one of this constructor and the three after it.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// A call (1, 2, 3, 4) matches no constructor. It fails this shape, whose second argument
        /// must be a string, and also the supplementary one-integer shape, whose third argument
        /// must be a string.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// This shape differs from the int-then-string shape only in parameter order. Because both
        /// orders are declared, swapping two arguments at a call site silently moves the call to
        /// the other overload instead of failing to compile, and the format then receives its
        /// values in the new order.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// A call (5, fmt, 9) binds here rather than to the bool or Exception shapes, since an int
        /// converts to neither bool nor System.Exception.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// A three-argument call whose last value is a string lands here, so its second string is
        /// treated as a format. A bare null as the third argument fits both this shape and the
        /// Exception shape, and neither is better, so the compiler reports the call as ambiguous.
        /// Casting the null to string or to System.Exception picks one.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Here the second argument is a whole message rather than a format. The flag is passed up
        /// untouched, and whatever it changes in the message is decided by EElPGPException.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// The only shape that carries a cause. The inner exception is passed up unchanged at each
        /// level, so the way it is exposed to handlers depends entirely on EElPGPException.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, string AMessage, System.Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

        /// <summary>
        /// Three arguments typed (int, int, string) bind here, while (int, string, int) binds to
        /// the one-integer format shape. The position of the string therefore decides whether it is
        /// read as a plain message or as a format.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// A code plus a plain message. An (int, string) pair matches no other constructor in this
        /// class.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// The only shape without an error code, so whatever code such an exception reports comes
        /// from EElPGPException. No class in this file has a parameterless constructor, so COM
        /// clients cannot create these types themselves and only see instances handed to them.
        /// </summary>
        public EElPGPStreamException(string AMessage)
            : base(AMessage)
        {
        }
    }

    /// <summary>
    /// Decryption branch: a catch for this class also catches EElPGPIntegrityViolationException. In
    /// the same try statement, a handler that treats integrity failures separately must come first.
    /// If it comes after this one, the C# compiler rejects it as unreachable.
    /// </summary>
    [ComVisible(true)]
    public class EElPGPDecryptionStreamException : EElPGPStreamException
    {
        /// <summary>
        /// Forwards to the matching EElPGPStreamException constructor. Each level forwards only to
        /// its direct parent, so every signature has to exist at every level between a class and
        /// EElPGPStreamException for the chain to compile.
        /// </summary>
        public EElPGPDecryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                               string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDecryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                               int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDecryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                               int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDecryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                               int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPDecryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                               string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// The four-int form forwards to the same four-int form in the stream class. There is no
        /// shape with a supplementary code and four parameters at any level.
        /// </summary>
        public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2,
                                               int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2,
                                               int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2,
                                               int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// The flag travels up two levels unchanged, through this class and the stream class,
        /// before EElPGPException acts on it.
        /// </summary>
        public EElPGPDecryptionStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// The cause passed here is the same object that reaches EElPGPException. Neither this
        /// class nor the stream class wraps or replaces it.
        /// </summary>
        public EElPGPDecryptionStreamException(int AErrorCode, string AMessage, System.Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElPGPDecryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElPGPDecryptionStreamException(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// A message-only decryption error. Since no code is passed, one from EElPGPException
        /// applies, and handlers that branch on codes receive whatever default that class sets.
        /// </summary>
        public EElPGPDecryptionStreamException(string AMessage)
            : base(AMessage)
        {
        }
    }


    /// <summary>
    /// Most specific decryption error, with no subclasses in this file. A catch for this class sees
    /// none of the other decryption errors, which still reach a handler for
    /// EElPGPDecryptionStreamException.
    /// </summary>
    [ComVisible(true)]
    public class EElPGPIntegrityViolationException : EElPGPDecryptionStreamException
    {
        /// <summary>
        /// Reaches EElPGPException through two forwarding layers, decryption and then stream, with
        /// the arguments in the same order at each step.
        /// </summary>
        public EElPGPIntegrityViolationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                                 string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                                 int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                                 int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                                 int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                                 string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, int Param1, int Param2,
                                                 int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, int Param1, int Param2,
                                                 int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, string Param1, int Param2,
                                                 int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Same message-plus-flag shape as its parents. The bool parameter keeps an int argument
        /// from binding here, since C# has no int-to-bool conversion.
        /// </summary>
        public EElPGPIntegrityViolationException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// A wrapped cause passes through three constructors before EElPGPException sees it. None
        /// of them inspects or changes it.
        /// </summary>
        public EElPGPIntegrityViolationException(int AErrorCode, string AMessage, System.Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElPGPIntegrityViolationException(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Message-only form. With no code given, handlers that tell integrity failures apart by
        /// code see whatever EElPGPException sets.
        /// </summary>
        public EElPGPIntegrityViolationException(string AMessage)
            : base(AMessage)
        {
        }
    }

    /// <summary>
    /// Sibling of the decryption branch. A catch for EElPGPDecryptionStreamException does not catch
    /// it, while a catch for EElPGPStreamException or any ancestor does.
    /// </summary>
    [ComVisible(true)]
    public class EElPGPEncryptionStreamException : EElPGPStreamException
    {
        /// <summary>
        /// One forwarding layer to the stream class. The shapes match those of the decryption class
        /// exactly, so a throw site can switch between the two classes without changing its
        /// arguments.
        /// </summary>
        public EElPGPEncryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                               string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                               int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                               int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                               string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// As in every class here, the only four-parameter shape takes all ints, for example (3,
        /// fmt, 1, 2, 3, 4).
        /// </summary>
        public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2,
                                               int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2,
                                               int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2,
                                               int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// The flag is not read at this level or at the stream level. Only EElPGPException gives it
        /// meaning.
        /// </summary>
        public EElPGPEncryptionStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, string AMessage, System.Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElPGPEncryptionStreamException(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Message-only encryption error. It is still caught by any handler for
        /// EElPGPStreamException.
        /// </summary>
        public EElPGPEncryptionStreamException(string AMessage)
            : base(AMessage)
        {
        }
    }

    /// <summary>
    /// Dearmoring branch and parent of EElPGPInvalidCRCException. A catch for this class also
    /// catches CRC failures, so a CRC-specific handler must come before it in the same try
    /// statement.
    /// </summary>
    [ComVisible(true)]
    public class EElPGPDearmoringStreamException : EElPGPStreamException
    {
        /// <summary>
        /// Forwards straight to the stream class. The summary comment on the CRC subclass applies
        /// only to that subclass, not to this one.
        /// </summary>
        public EElPGPDearmoringStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
                                               string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
                                               string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
                                               int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
                                               int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2,
                                               int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2,
                                               int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Message-plus-flag shape. Reading the second argument as a format happens in no shape
        /// that also has a bool or Exception.
        /// </summary>
        public EElPGPDearmoringStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// The cause is passed through unchanged, like every argument in every constructor in this
        /// file.
        /// </summary>
        public EElPGPDearmoringStreamException(int AErrorCode, string AMessage, System.Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElPGPDearmoringStreamException(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        public EElPGPDearmoringStreamException(string AMessage)
            : base(AMessage)
        {
        }
    }

    /// <summary>
    /// Сумата за контрол е невалидна
    /// </summary>
    [ComVisible(true)]
    public class EElPGPInvalidCRCException : EElPGPDearmoringStreamException
    {
        /// <summary>
        /// Leaf of the dearmoring branch, two forwarding layers above the stream class. Code that
        /// wants to treat a bad checksum apart from other dearmoring failures catches this class
        /// before EElPGPDearmoringStreamException, and every constructor here passes its arguments
        /// up unchanged through that parent.
        /// </summary>
        public EElPGPInvalidCRCException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
                                         string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
                                         string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
                                         int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Four ints follow the format here, for example (4, fmt, 1, 2, 3, 4), forwarded through
        /// the dearmoring and stream constructors of the same shape.
        /// </summary>
        public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
                                         int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// The flag and message pass through the dearmoring and stream levels before
        /// EElPGPException uses them.
        /// </summary>
        public EElPGPInvalidCRCException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, string AMessage, System.Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElPGPInvalidCRCException(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Message-only CRC error, caught by handlers for this class, for the dearmoring class, or
        /// for the stream class.
        /// </summary>
        public EElPGPInvalidCRCException(string AMessage)
            : base(AMessage)
        {
        }
    }

    /// <summary>
    /// Компресцията е невъзможна.
    /// </summary>
    [ComVisible(true)]
    public class EElPGPCompressionStreamException : EElPGPStreamException
    {
        /// <summary>
        /// Compression and decompression failures are separate siblings under the stream class, so
        /// catching one does not catch the other. Only EElPGPStreamException or an ancestor covers
        /// both. Each constructor here forwards directly to the stream class with its arguments in
        /// the same order.
        /// </summary>
        public EElPGPCompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                                string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
                                                string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
                                                int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                                string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2,
                                                int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2,
                                                int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2,
                                                int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// The bool form. An int third argument cannot bind here and goes to the one-integer format
        /// shape instead.
        /// </summary>
        public EElPGPCompressionStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, string AMessage, System.Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElPGPCompressionStreamException(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Message-only compression error with no code argument.
        /// </summary>
        public EElPGPCompressionStreamException(string AMessage)
            : base(AMessage)
        {
        }
    }

    /// <summary>
    /// Декомпресцията е невъзможна.
    /// </summary>
    [ComVisible(true)]
    public class EElPGPDecompressionStreamException : EElPGPStreamException
    {
        /// <summary>
        /// Decompression counterpart of the compression class, with the same nineteen shapes, each
        /// forwarding directly to the stream class. The classes are not linked by inheritance, so a
        /// handler has to name both or catch EElPGPStreamException.
        /// </summary>
        public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                                  string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                                  int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                                  int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
                                                  string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2,
                                                  int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2,
                                                  int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2,
                                                  int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// Passes the cause up one level unchanged. A bare null here is ambiguous with the
        /// string-format shape, so callers cast it.
        /// </summary>
        public EElPGPDecompressionStreamException(int AErrorCode, string AMessage, System.Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElPGPDecompressionStreamException(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Last of the nineteen shapes repeated in every class. A new constructor added to
        /// EElPGPStreamException is reachable on a subclass only once the same signature is
        /// declared in that subclass and in each class between them.
        /// </summary>
        public EElPGPDecompressionStreamException(string AMessage)
            : base(AMessage)
        {
        }
    }
}
