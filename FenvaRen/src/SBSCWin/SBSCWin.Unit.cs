using System.Runtime.InteropServices;
using System;
using SBStrUtils;

namespace SBSCWin {
 [ComVisible(true)]
  public class Unit:__Global {}

  //========================================================================   
 [ComVisible(true)]
 public partial class __Global
 {
 public const String SCCardManagerError = "Error opening SC manager";

 /// <summary>
 /// This status-word value sits in the same numeric space that SCGetErrorNameByCode switches on, so
 /// it must not equal any SCARD_ code.
 /// </summary>
 public const int SB_SC_OK = (int)0x9000           ;
 public const int SB_SC_REF_DATA_NOT_FOUND = 0x6a88;
 public const int SB_SC_AUTH_METHOD_BLOCKED   = 0x6983;
 public const int SB_SC_CONDITION_NOT_SATISFIED   = 0x6985;

 public const int SB_SC_MAX_PACKET_SIZE = 0xFF;

 public const int SCARD_READERSTATE_ATTR_ARRAYSIZE = 36;

 public const uint SCARD_AUTOALLOCATE = 0xffffffff;

 /// <summary>
 /// These scope values are passed as dwScope to SCardEstablishContext.
 /// </summary>
 public const int
     SCARD_SCOPE_USER     = 0, // Scope is user-space
     SCARD_SCOPE_TERMINAL = 1, // Scope is terminal-wide
     SCARD_SCOPE_SYSTEM   = 2; // Scope is system-wide

 public const int
     SCARD_STATE_UNAWARE     = 0x00000000,
     SCARD_STATE_IGNORE      = 0x00000001,
     SCARD_STATE_CHANGED     = 0x00000002,
     SCARD_STATE_UNKNOWN     = 0x00000004,
     SCARD_STATE_UNAVAILABLE = 0x00000008,
     SCARD_STATE_EMPTY       = 0x00000010,
     SCARD_STATE_PRESENT     = 0x00000020,
     SCARD_STATE_ATRMATCH    = 0x00000040,
     SCARD_STATE_EXCLUSIVE   = 0x00000080,
     SCARD_STATE_INUSE       = 0x00000100,
     SCARD_STATE_MUTE        = 0x00000200,
     SCARD_STATE_UNPOWERED   = 0x00000400;


 //------------
 // Return Codes
 //------------
 public const int SCARD_S_SUCCESS = 0; // No error was encountered


 public const uint
     // General errors
     SCARD_F_INTERNAL_ERROR       = 0x80100001, //! An internal consistency check failed
     SCARD_E_CANCELLED            = 0x80100002, //! The action was cancelled by an SCardCancel request
     SCARD_E_INVALID_HANDLE       = 0x80100003, //! The supplied handle was invalid
     SCARD_E_INVALID_PARAMETER    = 0x80100004, //! One or more of the supplied parameters could not be properly interpreted
     SCARD_E_INVALID_TARGET       = 0x80100005, //! Registry startup information is missing or invalid
     SCARD_E_NO_MEMORY            = 0x80100006, //! Not enough memory available to complete this command
     SCARD_F_WAITED_TOO_LONG      = 0x80100007, //! An internal consistency timer has expired
     SCARD_E_INSUFFICIENT_BUFFER  = 0x80100008, //! The data buffer to receive returned data is too small for the returned data
     SCARD_E_UNKNOWN_READER       = 0x80100009, //! The specified reader name is not recognized
     SCARD_E_TIMEOUT              = 0x8010000A, //! The user-specified timeout value has expired
     SCARD_E_SHARING_VIOLATION    = 0x8010000B, //! The smart card cannot be accessed because of other connections outstanding
     SCARD_E_NO_SMARTCARD         = 0x8010000C, //! The operation requires a Smart Card, but no Smart Card is currently in the device
     SCARD_E_UNKNOWN_CARD         = 0x8010000D, //! The specified smart card name is not recognized
     SCARD_E_CANT_DISPOSE         = 0x8010000E, //! The system could not dispose of the media in the requested manner
     SCARD_E_PROTO_MISMATCH       = 0x8010000F, //! The requested protocols are incompatible with the protocol currently in use with the smart card
     SCARD_E_NOT_READY            = 0x80100010, //! The reader or smart card is not ready to accept commands
     SCARD_E_INVALID_VALUE        = 0x80100011, //! One or more of the supplied parameters values could not be properly interpreted
     SCARD_E_SYSTEM_CANCELLED     = 0x80100012, //! The action was cancelled by the system, presumably to log off or shut down
     SCARD_F_COMM_ERROR           = 0x80100013, //! An internal communications error has been detected
     SCARD_F_UNKNOWN_ERROR        = 0x80100014, //! An internal error has been detected, but the source is unknown
     SCARD_E_INVALID_ATR          = 0x80100015, //! An ATR obtained from the registry is not a valid ATR string
     SCARD_E_NOT_TRANSACTED       = 0x80100016, //! An attempt was made to end a non-existent transaction
     SCARD_E_READER_UNAVAILABLE   = 0x80100017, //! The specified reader is not currently available for use
     SCARD_E_NO_SERVICE           = 0x8010001D, //! The Smart card resource manager is not running
     SCARD_E_NO_READERS_AVAILABLE = 0x8010002E, //! No smart card reader is available

     // Warnings
     SCARD_W_UNRESPONSIVE_CARD    = 0x80100066, //! The smart card is not responding to a reset
     SCARD_W_UNPOWERED_CARD       = 0x80100067, //! Power has been removed from the smart card, so that further communication is not possible
     SCARD_W_RESET_CARD           = 0x80100068, //! The smart card has been reset, so any shared state information is invalid
     SCARD_W_REMOVED_CARD         = 0x80100069; //! The smart card has been removed, so that further communication is not possible


 // -----------
 // Smart Cards -- http://msdn.microsoft.com/en-us/library/ms938068.aspx
 // -----------
 // SCARDSTATE_... #defines corresponding to SW constants
 public const int
     SC_ERROR_RECORD_NOT_FOUND        = 0x6A83, // SW 0x6A83, Record not found
     SC_ERROR_REFERENCE_DATA_NOT_FOUND = 0x6A88, // SW 0x6A88, Referenced data not found (Key not available)
     SC_ERROR_CONDITION_NOT_SATISFIED = 0x6985; // SW 0x6985, Condition of use not satisfied

 // ---------------------
 // SCardConnect() values
 // ---------------------
 public const int SCARD_SHARE_EXCLUSIVE = 0x0001; // Exclusive mode only
 public const int SCARD_SHARE_SHARED = 0x0002,    // Shared mode only
                  SCARD_SHARE_DIRECT = 0x0003;    // Raw mode only

 // ---------------------
 // SCardDisconnect() values
 // ---------------------
 public const int SCARD_LEAVE_CARD = 0x0000,   // Don't do anything special on close
                  SCARD_RESET_CARD = 0x0001,   // Reset the card on close
                  SCARD_UNPOWER_CARD = 0x0002, // Power down the card on close
                  SCARD_EJECT_CARD = 0x0003;   // Eject the card on close

 //------------
 // Tags
 //------------
 // The protocols are bit flags that may be combined for a parameter.  If 
// they are, then the card will be initialized with the first matching 
// protocol.
 public const int SCARD_PROTOCOL_UNDEFINED = 0x0000, // There is no active protocol.
                  SCARD_PROTOCOL_T0 = 0x0001,        // T0 is the active protocol.
                  SCARD_PROTOCOL_T1 = 0x0002,        // T1 is the active protocol.
                  SCARD_PROTOCOL_RAW = 0x0004;       // Raw is the active protocol.
 public const int MAXIMUM_ATTR_STRING_LENGTH = 32;
 public const int MAXIMUM_SMARTCARD_READERS = 10;

 public const int
     SCARD_CLASS_VENDOR_INFO      = 1, // Vendor information definitions
     SCARD_CLASS_COMMUNICATIONS   = 2, // Communication definitions
     SCARD_CLASS_PROTOCOL         = 3, // Protocol definitions
     SCARD_CLASS_POWER_MGMT       = 4, // Power Management definitions
     SCARD_CLASS_SECURITY         = 5, // Security Assurance definitions
     SCARD_CLASS_MECHANICAL       = 6, // Mechanical characteristic definitions
     SCARD_CLASS_VENDOR_DEFINED   = 7, // Vendor specific definitions
     SCARD_CLASS_IFD_PROTOCOL     = 8, // Interface Device Protocol options
     SCARD_CLASS_ICC_STATE        = 9, // ICC State specific definitions
     SCARD_CLASS_PERF             = 0x7ffe, // performace counters
     SCARD_CLASS_SYSTEM           = 0x7fff; // System-specific definitions


 /// <summary>
 /// Attribute ids put the class in the high 16 bits and the item in the low 16 bits. For example,
 /// (1 &lt;&lt; 16) | 0x0100 = 0x00010100.
 /// </summary>
 public const uint SCARD_ATTR_VENDOR_NAME = (SCARD_CLASS_VENDOR_INFO << 16) | 0x0100; // Vendor name.
 public const uint SCARD_ATTR_VENDOR_IFD_TYPE = (SCARD_CLASS_VENDOR_INFO << 16) |0x0101; // Vendor-supplied interface device type (model designation of reader).
 public const uint SCARD_ATTR_VENDOR_IFD_VERSION = (SCARD_CLASS_VENDOR_INFO << 16) |0x0102; // Vendor-supplied interface device version (DWORD in the form 0xMMmmbbbb where MM = major version, mm = minor version, and bbbb = build number).
 public const uint SCARD_ATTR_VENDOR_IFD_SERIAL_NO = (SCARD_CLASS_VENDOR_INFO << 16) |0x0103; // Vendor-supplied interface device serial number.

 //----------------------------------------------------------------------
 // Communications
 //----------------------------------------------------------------------
 public const uint SCARD_ATTR_CHANNEL_ID = (SCARD_CLASS_COMMUNICATIONS << 16) | 0x0110;// Communication channel ID.

 public const uint SCARD_ATTR_PROTOCOL_TYPES = (SCARD_CLASS_PROTOCOL << 16) | 0x0120;// Protocol types that are supported by the interface device.

 public const uint SCARD_ATTR_CURRENT_PROTOCOL_TYPE =(SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0201;// Current active protocol.
 public const uint SCARD_ATTR_CURRENT_CLK = (SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0202;// Current clock rate, in KHz.
 public const uint SCARD_ATTR_CURRENT_F = (SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0203;// Current clock rate conversion factor.
 public const uint SCARD_ATTR_CURRENT_D = (SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0204;// Current bit rate conversion factor.
 public const uint SCARD_ATTR_CURRENT_N = (SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0205;// Current guard time.
 public const uint SCARD_ATTR_CURRENT_W = (SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0206;// Current work waiting time.
 public const uint SCARD_ATTR_CURRENT_IFSC = (SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0207;// Current IFSC.
 public const uint SCARD_ATTR_CURRENT_IFSD = (SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0208;// Current IFSD.
 public const uint SCARD_ATTR_CURRENT_BWT = (SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0209;// Current block waiting time.
 public const uint SCARD_ATTR_CURRENT_CWT = (SCARD_CLASS_IFD_PROTOCOL << 16) | 0x020a;// Current character waiting time.
 public const uint SCARD_ATTR_CURRENT_EBC_ENCODING = (SCARD_CLASS_IFD_PROTOCOL << 16) | 0x020b;// Current error block control encoding.

 /// <summary>
 /// This follows SCARD_ATTR_CURRENT_EBC_ENCODING (0x020b) in the IFD protocol class as item 0x020c,
 /// so each attribute is queried separately.
 /// </summary>
 public const uint SCARD_ATTR_EXTENDED_BWT = (SCARD_CLASS_IFD_PROTOCOL << 16) | 0x020c; // Current extended block waiting time.
 //--------------------------------------------------------------

 // ICC State Attributes (SCARD_CLASS_ICC_STATE)
 public const uint SCARD_ATTR_ICC_TYPE_PER_ATR = (SCARD_CLASS_ICC_STATE << 16) | 0x0304; // ICC type (SCARD_ICC_TYPE_SYNC, SCARD_ICC_TYPE_MEMORY, etc.).

 // Typedefs
 public const String WINSCARD_DLL = "winscard.dll";

 /// <summary>
 /// rgReaderStates is passed by ref as a single struct, so with these bindings cReaders must be 1.
 /// </summary>
 [DllImport(WINSCARD_DLL, CharSet = CharSet.Auto, SetLastError = true)]
 public static extern int SCardGetStatusChange(IntPtr hContext,
 uint dwTimeout, ref SCARD_READERSTATE rgReaderStates, uint cReaders);

 [DllImport(WINSCARD_DLL, CharSet = CharSet.Auto, SetLastError = true)]
 public static extern int SCardTransmit(IntPtr hCard, IntPtr pioSendPci,
 byte[] pbSendBuffer, uint cbSendLength, IntPtr pioRecvPci, byte[] pbRecvBuffer,
 ref uint pcbRecvLength);

 /*
  * SCardControl 
  * 
  * @see http://msdn.microsoft.com/en-us/library/aa379473%28v=VS.85%29.aspx
 */
 [DllImport(WINSCARD_DLL, CharSet = CharSet.Auto, SetLastError = true)]
 public static extern uint SCardControl(IntPtr hCard, uint dwControlCode, IntPtr lpInBuffer, uint nInBufferSize, IntPtr lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned);

 [DllImport(WINSCARD_DLL, CharSet = CharSet.Auto, SetLastError = true)]
 public static extern int SCardEstablishContext(uint dwScope,
 IntPtr pvReserved1,
 IntPtr pvReserved2,
 out IntPtr phContext);

 [DllImport(WINSCARD_DLL, CharSet = CharSet.Auto, SetLastError = true)]
 public static extern int SCardReleaseContext(IntPtr hContext);

 /// <summary>
 /// The reader list arrives as bytes in mszReaders. pcchReaders is in/out: it holds the buffer size
 /// going in and the length needed coming out.
 /// </summary>
 [DllImport(WINSCARD_DLL, CharSet = CharSet.Auto, SetLastError = true)]
 public static extern int SCardListReaders(
         IntPtr hContext,
         IntPtr mszGroups,
         byte[] mszReaders,
         ref uint pcchReaders);

 /// <summary>
 /// The string marshaling means this can only be given a managed string, not a buffer that winscard
 /// allocated with SCARD_AUTOALLOCATE.
 /// </summary>
 [DllImport(WINSCARD_DLL, CharSet = CharSet.Auto, SetLastError = true)]
 public static extern int SCardFreeMemory(IntPtr hContext,
    [MarshalAs(UnmanagedType.LPWStr)] string pvMem);

 [DllImport(WINSCARD_DLL, CharSet = CharSet.Auto, SetLastError = true)]
 public static extern int SCardConnect(IntPtr hContext,
 [MarshalAs(UnmanagedType.LPWStr)] string szReader, uint dwShareMode,
 uint dwPreferredProtocols, ref IntPtr phCard, ref uint pdwActiveProtocol);

 [DllImport(WINSCARD_DLL, CharSet = CharSet.Auto, SetLastError = true)]
 public static extern int SCardReconnect(IntPtr hCard, uint dwShareMode,
    uint dwPreferredProtocols, uint dwInitialization, ref uint pdwActiveProtocol);

 [DllImport(WINSCARD_DLL, CharSet = CharSet.Auto, SetLastError = true)]
 public static extern int SCardDisconnect(IntPtr hCard, uint dwDisposition);

 [DllImport(WINSCARD_DLL, CharSet = CharSet.Auto, SetLastError = true)]
 public static extern int SCardGetAttrib(IntPtr hCard, uint dwAttrId, byte[] pbAttr, ref uint pcbAttrLen);

 //===============================================================================
// The following definitions were not in original header file. They implement typical patterns for
// working with PC/SC
//===============================================================================
 [System.Security.SecurityCritical]
 public static void SCReleaseContext(IntPtr Ctx)
 {
 // The release status is discarded, so failures here are silent.
 SCardReleaseContext(Ctx);
 }

 [System.Security.SecurityCritical]
 public static bool SCIsCardInserted(ref SCARD_READERSTATE Reader)
 {
 bool Result = true;
 // Only the PRESENT bit of dwEventState is tested; other bits such as INUSE or EXCLUSIVE do not
 // change the result. The value comes from the last SCardGetStatusChange written into Reader.
 uint dwEventState = (Reader.dwEventState & SCARD_STATE_PRESENT);
 int scope = SCARD_STATE_PRESENT;
 bool n = dwEventState != scope;
 if (n)
     Result = false;
 return Result;
 }

 [System.Security.SecurityCritical]
 public static uint SCCardConnect(IntPtr Ctx, ref SCARD_READERSTATE Reader, ref IntPtr /*DWORD * hCard*/hCardHandle) //SmartCard handle must be calculated first
 {
 uint dwPreferredProtocol = SCARD_PROTOCOL_UNDEFINED;

 // Shared mode lets other processes use the same card. Offering T1 | T0 lets the service choose
 // either protocol. The protocol actually chosen goes into a local and is dropped.
 uint ret = (uint)SCardConnect(Ctx, Reader.szReader, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T1 | SCARD_PROTOCOL_T0, ref hCardHandle, ref dwPreferredProtocol);

 uint scope = (uint)SCARD_S_SUCCESS;
 // Both branches return ret, so callers get the raw PC/SC status and must test it with SCSuccess.
 bool n = ret != scope;
 if (n)
 {
     return ret;
 }
 return ret;
 } // SCCardConnect

 [System.Security.SecurityCritical]
 public static uint SCCardConnect2(IntPtr Ctx, String Reader, ref IntPtr /*DWORD * hCard*/hCardHandle) //SmartCard handle must be calculated first
 {
 uint dwPreferredProtocol = SCARD_PROTOCOL_UNDEFINED;

 return (uint)SCardConnect(Ctx, Reader, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T1 | SCARD_PROTOCOL_T0, ref hCardHandle, ref dwPreferredProtocol);
 } // SCCardConnect2

 //Returns Card handle for drivers with built-in PC/SC support

 public static IntPtr SCCardGetCardHandle(String Reader) //SmartCard handle must be calculated first
 {
 IntPtr Context;
 Context = default(IntPtr);
 IntPtr Context_ = Context;
 IntPtr Result = IntPtr.Zero;

 // The handle from SCardConnect belongs to this context, so the context is kept open while the
 // handle is in use and released only when connecting fails. Result stays IntPtr.Zero when
 // establishing the context or connecting fails.
 if (SCSuccess(SCEstablishContext(ref Context_)))
 {
     if (!SCSuccess(SCCardConnect2(Context_, Reader, ref Result)))
     {
         Result = IntPtr.Zero;
         SCReleaseContext(Context_);
     }
 }

 return Result;
 } // SCCardGetCardHandle

 [System.Security.SecurityCritical]
 public static uint SCCardReconnect(IntPtr hCardHandle) //SmartCard handle must be calculated first
 {
 uint dwPreferredProtocol = SCARD_PROTOCOL_UNDEFINED;

 // SCARD_UNPOWER_CARD power-cycles the card while reconnecting, so the card loses any state set up
 // earlier in the session.
 return (uint)SCardReconnect(hCardHandle, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T1 | SCARD_PROTOCOL_T0, SCARD_UNPOWER_CARD, ref dwPreferredProtocol);
 } // SCCardReconnect

 //Disconnect from the card
 [System.Security.SecurityCritical]
 public static uint SCCardDisconnect(IntPtr hCardHandle)
 {
 // SCARD_LEAVE_CARD leaves the card powered and untouched, so its state is kept for the next
 // connection.
 return (uint)SCardDisconnect(hCardHandle, SCARD_LEAVE_CARD);
 } //SCCardDisconnect

 public static byte SCGetDataPos(byte[] Data, int index)
 {
 byte Result = 1;
 // Data[index] is masked with SCARD_STATE_EXCLUSIVE, which is 0x80, so this tests the top bit of
 // the byte. With the bit set the low nibble plus one is returned; for 0x83 the result is 4.
 // Otherwise the result is 1. The index is not range-checked, so an out-of-range index throws.
 if ((Data[index] & SCARD_STATE_EXCLUSIVE) == SCARD_STATE_EXCLUSIVE)
     Result = (byte)((Data[index] & 0x0f) + 1);
 return Result;
 } //SCGetDataPos

 public static bool SCSuccess(uint status)
 {
 // Only an exact zero counts as success. PC/SC warnings such as SCARD_W_RESET_CARD are reported as
 // failures.
 uint scope = (uint)SCARD_S_SUCCESS;
 bool n = status == scope;
 return n;
 } //SCSuccess

 // Helper function to get string representation of major error codes
 public static string SCGetErrorNameByCode(uint Code)
 {
 uint Code_ = Code;
 string Result;
 switch (Code_)
 {
     case SCARD_F_INTERNAL_ERROR: Result = "SCARD_F_INTERNAL_ERROR"; break;
     case SCARD_E_CANCELLED: Result = "SCARD_E_CANCELLED"; break;
     case SCARD_E_INVALID_HANDLE: Result = "SCARD_E_INVALID_HANDLE"; break;
     case SCARD_E_INVALID_PARAMETER: Result = "SCARD_E_INVALID_PARAMETER"; break;
     case SCARD_E_INVALID_TARGET: Result = "SCARD_E_INVALID_TARGET"; break;
     case SCARD_E_NO_MEMORY: Result = "SCARD_E_NO_MEMORY"; break;
     case SCARD_F_WAITED_TOO_LONG: Result = "SCARD_F_WAITED_TOO_LONG"; break;
     case SCARD_E_INSUFFICIENT_BUFFER: Result = "SCARD_E_INSUFFICIENT_BUFFER"; break;
     case SCARD_E_UNKNOWN_READER: Result = "SCARD_E_UNKNOWN_READER"; break;
     case SCARD_E_TIMEOUT: Result = "SCARD_E_TIMEOUT"; break;
     case SCARD_E_SHARING_VIOLATION: Result = "SCARD_E_SHARING_VIOLATION"; break;
     case SCARD_E_NO_SMARTCARD: Result = "SCARD_E_NO_SMARTCARD"; break;
     case SCARD_E_UNKNOWN_CARD: Result = "SCARD_E_UNKNOWN_CARD"; break;
     case SCARD_E_CANT_DISPOSE: Result = "SCARD_E_CANT_DISPOSE"; break;
     case SCARD_E_PROTO_MISMATCH: Result = "SCARD_E_PROTO_MISMATCH"; break;
     case SCARD_E_NOT_READY: Result = "SCARD_E_NOT_READY"; break;
     case SCARD_E_INVALID_VALUE: Result = "SCARD_E_INVALID_VALUE"; break;
     case SCARD_E_SYSTEM_CANCELLED: Result = "SCARD_E_SYSTEM_CANCELLED"; break;
     case SCARD_F_COMM_ERROR: Result = "SCARD_F_COMM_ERROR"; break;
     case SCARD_F_UNKNOWN_ERROR: Result = "SCARD_F_UNKNOWN_ERROR"; break;
     case SCARD_E_INVALID_ATR: Result = "SCARD_E_INVALID_ATR"; break;
     case SCARD_E_NOT_TRANSACTED: Result = "SCARD_E_NOT_TRANSACTED"; break;
     case SCARD_E_READER_UNAVAILABLE: Result = "SCARD_E_READER_UNAVAILABLE"; break;
     case SCARD_W_UNRESPONSIVE_CARD: Result = "SCARD_W_UNRESPONSIVE_CARD"; break;
     case SCARD_W_UNPOWERED_CARD: Result = "SCARD_W_UNPOWERED_CARD"; break;
     case SCARD_W_RESET_CARD: Result = "SCARD_W_RESET_CARD"; break;
     case SCARD_W_REMOVED_CARD: Result = "SCARD_W_REMOVED_CARD"; break;
     // SB_SC_OK and the other SB_SC_ values are card status words such as 0x9000, not PC/SC return
     // codes. They share this lookup because their numeric ranges do not overlap with the
     // 0x801000xx codes.
     case SB_SC_OK: Result = "SCARD_OK"; break;
     case SB_SC_REF_DATA_NOT_FOUND: Result = "REFERENCE_DATA_NOT_FOUND"; break; // This error means probably that specified Key not found
     case SB_SC_AUTH_METHOD_BLOCKED: Result = "AUTHENTICATION_METHOD_BLOCKED"; break; // This error means the key is blocked
     case SCARD_S_SUCCESS: Result = "SCARD_S_SUCCESS"; break;
     case SCARD_E_NO_SERVICE: Result = "SCARD_E_NO_SERVICE"; break;
     case SCARD_E_NO_READERS_AVAILABLE: Result = "SCARD_E_NO_READERS_AVAILABLE"; break;
     // Codes not listed here come back as "#" followed by the decimal value. For 0x8010001E this
     // gives "#2148532254".
     default: Result = "#" + SBStrUtils.__Global.IntToStr((long)Code_); break; /* Unknown errcode */
 }
 return Result;
 }

 /// <summary>
 /// cbPciLength is the byte size of the managed SCARD_IO_REQUEST layout; sizeof needs the unsafe
 /// context, and the struct must stay blittable for this to compile.
 /// </summary>
 public static unsafe SCARD_IO_REQUEST SCARD_PCI_T0 = new SCARD_IO_REQUEST() { dwProtocol = SCARD_PROTOCOL_T0, cbPciLength = (uint)sizeof(SCARD_IO_REQUEST) };
 public static unsafe SCARD_IO_REQUEST SCARD_PCI_T1 = new SCARD_IO_REQUEST() { dwProtocol = SCARD_PROTOCOL_T1, cbPciLength = (uint)sizeof(SCARD_IO_REQUEST) };
 public static unsafe SCARD_IO_REQUEST SCARD_PCI_RAW = new SCARD_IO_REQUEST() { dwProtocol = SCARD_PROTOCOL_RAW, cbPciLength = (uint)sizeof(SCARD_IO_REQUEST) };

 //----------------------

 // Waits for a card to be present in the reader
 internal static uint SCWaitForCardInsertion(IntPtr Ctx, ref SCARD_READERSTATE Reader, uint timeout)
 {
     // Works on a local copy so the caller's Reader is changed only once, after both waits, by the
     // write-back below.
     SCARD_READERSTATE state = Reader; // Work on a copy of the reader state
     // A current state of zero (SCARD_STATE_UNAWARE) makes the first SCardGetStatusChange return
     // the reader's present state at once instead of waiting for a change.
     state.dwCurrentState = 0;
     state.dwEventState = 0;
     uint status = (uint)SCardGetStatusChange(Ctx, timeout, ref state, 1);
     uint mask = state.dwEventState & SCARD_STATE_PRESENT;
     int scope = SCARD_STATE_PRESENT;
     bool n = (mask != scope);
     // If no card is present yet, the event state just read becomes the known current state, so
     // the second call blocks until the reader state differs from it or the timeout runs out.
     if (n)
     {
         state.dwCurrentState = state.dwEventState;
         // Only one further wait is made: a state change that is not a card arriving still returns
         // here, and the caller must check PRESENT again with SCIsCardInserted.
         status = (uint)SCardGetStatusChange(Ctx, timeout, ref state, 1);
     }
     // The caller receives the final event state, including when the status is a timeout or
     // another error code.
     Reader = state; // Write back
     return status;
 } // SCWaitForCardInsertion
}

} // namespace SBSCWin
