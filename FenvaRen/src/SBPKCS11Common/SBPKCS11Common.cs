/*
 * Each class holds one static Value field whose type stands for the PKCS#11 type in its name.
 * Numeric kinds become fixed-width .NET integers, raw pointers become IntPtr, and struct pointers
 * hold the struct type itself. Nothing here reads or writes these fields; each one keeps the
 * default of its type until assigned.
 */
namespace SBPKCS11Common
{
/// <summary>
/// SB_CK_RV, SB_CK_ULONG and the flag, slot, session, notification, state, attribute, key, object
/// and certificate classes below all use 32-bit uint, while SB_CK_LONG and SB_CK_USER_TYPE use
/// signed int.
/// </summary>
internal static class SB_CK_RV
{
  public static uint Value;
}
internal static class SB_CK_ULONG
{
  public static uint Value;
}
internal static class SB_CK_LONG
{
  public static int Value;
}
/// <summary>
/// The only ushort in this file.
/// </summary>
internal static class SB_CK_USHORT
{
  public static ushort Value;
}
internal static class SB_CK_FLAGS
{
  public static uint Value;
}
internal static class SB_CK_SLOT_ID
{
  public static uint Value;
}
/// <summary>
/// Both array forms, this one and SB_CK_OBJECT_HANDLE_ARRAY, are uint[], matching the uint element
/// types SB_CK_SLOT_ID and SB_CK_OBJECT_HANDLE.
/// </summary>
internal static class SB_CK_SLOT_ID_ARRAY
{
  public static uint[] Value;
}
internal static class SB_CK_SESSION_HANDLE
{
  public static uint Value;
}
/// <summary>
/// SB_CK_VOID_PTR, SB_CK_UTF8CHAR_PTR, SB_CK_VOID, SB_CK_BYTE_PTR and SB_CK_ULONG_PTR all hold
/// System.IntPtr, so their Value carries no element type.
/// </summary>
internal static class SB_CK_VOID_PTR
{
  public static System.IntPtr Value;
}
internal static class SB_CK_USER_TYPE
{
  public static int Value;
}
internal static class SB_CK_NOTIFICATION
{
  public static uint Value;
}
internal static class SB_CK_STATE
{
  public static uint Value;
}
internal static class SB_CK_ATTRIBUTE_TYPE
{
  public static uint Value;
}
internal static class SB_CK_KEY_TYPE
{
  public static uint Value;
}
internal static class SB_CK_UTF8CHAR_PTR
{
  public static System.IntPtr Value;
}
internal static class SB_CK_OBJECT_CLASS
{
  public static uint Value;
}
internal static class SB_CK_CERTIFICATE_TYPE
{
  public static uint Value;
}
internal static class SB_CK_OBJECT_HANDLE
{
  public static uint Value;
}
internal static class SB_CK_OBJECT_HANDLE_ARRAY
{
  public static uint[] Value;
}
/// <summary>
/// SB_CK_BYTE, SB_CK_CHAR, SB_CK_UTF8CHAR and SB_CK_BBOOL all share byte, so a boolean here is a
/// byte value rather than a .NET bool.
/// </summary>
internal static class SB_CK_BYTE
{
  public static byte Value; // Byte
}
internal static class SB_CK_CHAR
{
  public static byte Value; // Byte
}
internal static class SB_CK_UTF8CHAR
{
  public static byte Value; // Byte
}
internal static class SB_CK_BBOOL
{
  public static byte Value; // Byte
}
internal static class SB_CK_VOID
{
  public static System.IntPtr Value;
}
internal static class SB_CK_BYTE_PTR
{
  public static System.IntPtr Value;
}
internal static class SB_CK_ULONG_PTR
{
  public static System.IntPtr Value;
}
/// <summary>
/// From here on, the P-prefixed, plain and _PTR names for one struct all hold that struct type
/// directly rather than an IntPtr. For example, PPKCS11Info, SB_CK_INFO and SB_CK_INFO_PTR all hold
/// TPKCS11Info.
/// </summary>
internal static class PPKCS11InitializeArgs
{
  public static SBPKCS11Common.TPKCS11InitializeArgs Value;
}
internal static class SB_CK_C_INITIALIZE_ARGS_PTR
{
  public static SBPKCS11Common.TPKCS11InitializeArgs Value;
}
internal static class PPKCS11InitializeArgsNSS
{
  public static SBPKCS11Common.TPKCS11InitializeArgsNSS Value;
}
internal static class SB_CK_C_INITIALIZE_ARGS_NSS_PTR
{
  public static SBPKCS11Common.TPKCS11InitializeArgsNSS Value;
}
internal static class PPKCS11Info
{
  public static SBPKCS11Common.TPKCS11Info Value;
}
internal static class SB_CK_INFO
{
  public static SBPKCS11Common.TPKCS11Info Value;
}
internal static class SB_CK_INFO_PTR
{
  public static SBPKCS11Common.TPKCS11Info Value;
}
internal static class PPKCS11SlotInfo
{
  public static SBPKCS11Common.TPKCS11SlotInfo Value;
}
internal static class SB_CK_SLOT_INFO
{
  public static SBPKCS11Common.TPKCS11SlotInfo Value;
}
internal static class SB_CK_SLOT_INFO_PTR
{
  public static SBPKCS11Common.TPKCS11SlotInfo Value;
}
internal static class PPKCS11TokenInfo
{
  public static SBPKCS11Common.TPKCS11TokenInfo Value;
}
internal static class SB_CK_TOKEN_INFO
{
  public static SBPKCS11Common.TPKCS11TokenInfo Value;
}
internal static class SB_CK_TOKEN_INFO_PTR
{
  public static SBPKCS11Common.TPKCS11TokenInfo Value;
}
internal static class PPKCS11SessionInfo
{
  public static SBPKCS11Common.TPKCS11SessionInfo Value;
}
internal static class SB_CK_SESSION_INFO
{
  public static SBPKCS11Common.TPKCS11SessionInfo Value;
}
internal static class SB_CK_SESSION_INFO_PTR
{
  public static SBPKCS11Common.TPKCS11SessionInfo Value;
}
internal static class PPKCS11Attribute
{
  public static SBPKCS11Common.TPKCS11Attribute Value;
}
internal static class SB_CK_ATTRIBUTE
{
  public static SBPKCS11Common.TPKCS11Attribute Value;
}
internal static class SB_CK_ATTRIBUTE_PTR
{
  public static SBPKCS11Common.TPKCS11Attribute Value;
}
/// <summary>
/// Mechanism types are uint like the other CK numeric kinds, while SB_CK_MECHANISM_PTR below holds
/// an SB_CK_MECHANISM value directly.
/// </summary>
internal static class SB_CK_MECHANISM_TYPE
{
  public static uint Value;
}
internal static class SB_CK_MECHANISM_PTR
{
  public static SBPKCS11Common.SB_CK_MECHANISM Value;
}
internal static class PPKCS11MechanismInfo
{
  public static SBPKCS11Common.TPKCS11MechanismInfo Value;
}
internal static class SB_CK_MECHANISM_INFO
{
  public static SBPKCS11Common.TPKCS11MechanismInfo Value;
}
}
