/*
 * Declares, as static members of a partial class, the entry points of the native library named by
 * PKCS11Drv, together with PKCS#11 constants, message strings and helpers used around those calls.
 * Every import except LoadExternalModule takes the long handle that LoadExternalModule returns
 * through its ref ExtHandle argument. Under PKCS#11, C_Initialize must succeed on that handle
 * before the other C_ functions are used, C_Finalize ends their use, and UnloadExternalModule
 * closes the handle. Imports report status as uint codes; PKCS11CheckError turns a nonzero code
 * into an exception, and for the proxy's unhandled-exception code it first fetches detail through
 * GetLastPKCS11ErrorInfo and DecodeErrorInfo. Shared static state consists of the module list, a
 * lazily created algorithm converter, and a notification delegate with its GCHandle.
 */
using System;

using System.Runtime.InteropServices;
using System.Security;

using SBUtils;
using SBStrUtils;
using SBConstants;
using SBPKCS11Common;

namespace SBPKCS11Base {
#pragma warning disable
	[ComVisible(true)]
	public partial class __Global {

		/// <summary>
		/// ModuleName crosses as a null-terminated UTF-16 string because the MarshalAs LPWStr
		/// attribute overrides CharSet.Ansi for that parameter. On return, ExtHandle holds the
		/// handle to pass as the first argument of every other import here. pPars and cbPars carry
		/// an unmanaged parameter block and its size in bytes. The uint result is a status code
		/// that callers can hand to PKCS11CheckError.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "LoadExternalModule", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern uint LoadExternalModule([MarshalAs(UnmanagedType.LPWStr)] string ModuleName, ref long ExtHandle, IntPtr pPars, uint cbPars);
        /// <summary>
        /// Returns no status, so a failed unload cannot be checked through PKCS11CheckError.
        /// </summary>
        [DllImport(PKCS11Drv, EntryPoint = "UnloadExternalModule", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UnloadExternalModule(long ExtHandle);
        [DllImport(PKCS11Drv, EntryPoint = "Reinitialize", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint Reinitialize(long ExtHandle);
		/// <summary>
		/// Sized by a two-call pattern in GetLastPKCS11ErrorInformationSC. A first call with a zero
		/// buffer pointer and cbSize 0 is expected to answer 336 (named CKR_BUFFER_TOO_SMALL by
		/// GetPKCS11ErrorNameByCode) with cbSize set to the needed length. A second call then fills
		/// a pinned buffer of that length.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "GetLastPKCS11ErrorInfo", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint GetLastPKCS11ErrorInfo(long ExtHandle, IntPtr pBuffer, ref int cbSize);
		/// <summary>
		/// Two overloads bind the same C_Initialize entry point. This one marshals a managed
		/// TPKCS11InitializeArgs by reference. The IntPtr overload below passes a raw pointer,
		/// including IntPtr.Zero, which PKCS#11 accepts as meaning no initialization arguments.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_Initialize", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_Initialize(long ExtHandle, ref TPKCS11InitializeArgs pArgs);
		[DllImport(PKCS11Drv, EntryPoint = "C_Initialize", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_Initialize(long ExtHandle, IntPtr pArgs);
		/// <summary>
		/// PKCS#11 requires the reserved argument to be null, so it is given as 0.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_Finalize", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_Finalize(long ExtHandle, uint pReserved);
		[DllImport(PKCS11Drv, EntryPoint = "C_GetInfo", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GetInfo(long ExtHandle, ref TPKCS11Info pInfo);
		/// <summary>
		/// Same pairing as C_Initialize: the IntPtr form takes caller-allocated unmanaged memory
		/// for the info structure instead of a managed struct.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_GetInfo", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GetInfo(long ExtHandle, IntPtr pInfo);
		/// <summary>
		/// tokenPresent is a one-byte PKCS#11 boolean; nonzero limits the list to slots holding a
		/// token. As PKCS#11 defines, passing IntPtr.Zero for pSlotList only reports the count in
		/// pulCount, and a second call with a buffer of that many slot IDs fills it. pulCount is
		/// the buffer capacity on input and the number written on output.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_GetSlotList", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GetSlotList(long ExtHandle, byte tokenPresent, IntPtr pSlotList, ref uint pulCount);
		[DllImport(PKCS11Drv, EntryPoint = "C_GetSlotInfo", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GetSlotInfo(long ExtHandle, uint slotID, IntPtr pInfo);
		[DllImport(PKCS11Drv, EntryPoint = "C_GetTokenInfo", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GetTokenInfo(long ExtHandle, uint slotID, IntPtr pInfo);
		/// <summary>
		/// The IntPtr overload lets a caller pass IntPtr.Zero for NotifyProc when no notifications
		/// are wanted. SessionHandle receives the new session handle, which the session-level
		/// imports take as hSession.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_OpenSession", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_OpenSession(long ExtHandle, uint slotID, uint flags, IntPtr CallbackData, IntPtr NotifyProc, ref uint SessionHandle);
		/// <summary>
		/// Here the delegate is marshalled to a native function pointer. The runtime does not keep
		/// the delegate alive on behalf of native code, so it must stay referenced, for example in
		/// a static field like PKCS11NotifyCallbackEvent, for as long as the module may call it.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_OpenSession", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_OpenSession(long ExtHandle, uint slotID, uint flags, IntPtr CallbackData, TPKCS11NotifyCallback NotifyProc, ref uint SessionHandle);
		[DllImport(PKCS11Drv, EntryPoint = "C_GetSessionInfo", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GetSessionInfo(long ExtHandle, uint hSession, IntPtr pInfo);
		[DllImport(PKCS11Drv, EntryPoint = "C_CloseSession", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_CloseSession(long ExtHandle, uint hSession);
		/// <summary>
		/// The PIN is marshalled as a null-terminated ANSI copy, and ulPinLen is passed separately
		/// as the PIN length without the terminator. For non-ASCII characters, that byte count can
		/// differ from the string's length. userType takes values equal to utSecurityOfficer or
		/// utUser below.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_Login", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_Login(long ExtHandle, uint hSession, int userType, [MarshalAs(UnmanagedType.LPStr)] string pPin, uint ulPinLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_Logout", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_Logout(long ExtHandle, uint hSession);
		/// <summary>
		/// Object searches follow the PKCS#11 order. C_FindObjectsInit sets up the search with
		/// ulCount template entries, C_FindObjects is then called repeatedly until it returns no
		/// more handles, and C_FindObjectsFinal ends the search. A new search on the same session
		/// cannot start before the final call.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_FindObjectsInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_FindObjectsInit(long ExtHandle, uint hSession, IntPtr pAttributes, uint ulCount);
		/// <summary>
		/// This overload passes the address of a single uint, so it fits ulMaxObjectCount of 1
		/// unless the reference is to the first element of a uint array, which the marshaller pins
		/// and passes directly.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_FindObjects", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_FindObjects(long ExtHandle, uint hSession, ref uint phObject, uint ulMaxObjectCount, ref uint pulObjectCount);
		[DllImport(PKCS11Drv, EntryPoint = "C_FindObjects", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_FindObjects(long ExtHandle, uint hSession, IntPtr phObject, uint ulMaxObjectCount, ref uint pulObjectCount);
		[DllImport(PKCS11Drv, EntryPoint = "C_FindObjectsFinal", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_FindObjectsFinal(long ExtHandle, uint hSession);
		/// <summary>
		/// Under PKCS#11, calling with each attribute's value pointer set to null returns the
		/// needed lengths in ulValueLen. Buffers of those sizes are then supplied and the call is
		/// repeated. ulCount is the number of template entries.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_GetAttributeValue", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GetAttributeValue(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount);
		[DllImport(PKCS11Drv, EntryPoint = "C_GetAttributeValue", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GetAttributeValue(long ExtHandle, uint hSession, uint hObject, ref TPKCS11Attribute pTemplate, uint ulCount);
		[DllImport(PKCS11Drv, EntryPoint = "C_DestroyObject", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DestroyObject(long ExtHandle, uint hSession, uint hObject);
		[DllImport(PKCS11Drv, EntryPoint = "C_CreateObject", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_CreateObject(long ExtHandle, uint hSession, IntPtr pTemplate, uint ulCount, ref uint hObject);
		[DllImport(PKCS11Drv, EntryPoint = "C_CreateObject", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_CreateObject(long ExtHandle, uint hSession, ref TPKCS11Attribute pTemplate, uint ulCount, ref uint hObject);
		/// <summary>
		/// Sign, Decrypt, Encrypt, Digest, Verify and the recover operations each need their Init
		/// call on the session first. The ref SB_CK_MECHANISM overloads marshal a managed mechanism
		/// structure, while the IntPtr overloads take one already laid out in unmanaged memory.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_SignInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_SignInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_SignInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_SignInit(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hKey);
		/// <summary>
		/// pulSignatureLen is the capacity on input and the length on output. Under PKCS#11, a call
		/// with pSignature set to IntPtr.Zero only reports the required length and leaves the
		/// operation active, so the usual sequence is a length query followed by the real call.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_Sign", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_Sign(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature, ref uint pulSignatureLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_DecryptInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DecryptInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_DecryptInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DecryptInit(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hKey);
		/// <summary>
		/// The length argument comes in two forms. This IntPtr form lets the pointer itself be
		/// IntPtr.Zero or unmanaged memory, while the ref uint form below passes the address of a
		/// managed variable used as capacity in and length out.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_Decrypt", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_Decrypt(long ExtHandle, uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, IntPtr pulDataLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_Decrypt", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_Decrypt(long ExtHandle, uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, ref uint pulDataLen);
		/// <summary>
		/// pSlot receives the slot whose state changed. The reserved argument is an int, which
		/// PKCS#11 requires to be null, that is 0.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_WaitForSlotEvent", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_WaitForSlotEvent(long ExtHandle, uint flags, ref uint pSlot, int pReserved);
		/// <summary>
		/// Uses the same count-then-fill pattern as C_GetSlotList, with pMechanismList receiving
		/// mechanism type values.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_GetMechanismList", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GetMechanismList(long ExtHandle, uint slotID, IntPtr pMechanismList, ref uint pulCount);
		[DllImport(PKCS11Drv, EntryPoint = "C_GetMechanismInfo", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GetMechanismInfo(long ExtHandle, uint slotID, uint mechanism_type, IntPtr pInfo);
		/// <summary>
		/// pPin and pLabel are raw pointers. Under PKCS#11 the label is a 32-byte field padded with
		/// blanks rather than a terminated string, the kind of padding GetPKCS11String strips.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_InitToken", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_InitToken(long ExtHandle, uint slotID, IntPtr pPin, uint ulPinLen, IntPtr pLabel);
		[DllImport(PKCS11Drv, EntryPoint = "C_InitPIN", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_InitPIN(long ExtHandle, uint hSession, [MarshalAs(UnmanagedType.LPStr)] string pPin, uint ulPinLen);
		/// <summary>
		/// Both PINs are marshalled as ANSI copies, each with its byte length passed beside it.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_SetPIN", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_SetPIN(long ExtHandle, uint hSession, [MarshalAs(UnmanagedType.LPStr)] string pOldPin, uint ulOldLen, [MarshalAs(UnmanagedType.LPStr)] string pNewPin, uint ulNewLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_CloseAllSessions", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_CloseAllSessions(long ExtHandle, uint slotID);
		/// <summary>
		/// ref byte passes the address of a single byte. It serves as a buffer only when it refers
		/// to the first element of a byte array whose capacity is given in pulOperationStateLen.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_GetOperationState", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GetOperationState(long ExtHandle, uint hSession, ref byte pOperationState, ref uint pulOperationStateLen);
		/// <summary>
		/// Under PKCS#11, hEncryptionKey and hAuthenticationKey are 0 when no key is needed to
		/// resume the saved state.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_SetOperationState", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_SetOperationState(long ExtHandle, uint hSession, IntPtr pOperationState, uint ulOperationStateLen, uint hEncryptionKey, uint hAuthenticationKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_CopyObject", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_CopyObject(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount, ref uint phNewObject);
		[DllImport(PKCS11Drv, EntryPoint = "C_CopyObject", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_CopyObject(long ExtHandle, uint hSession, uint hObject, ref TPKCS11Attribute pTemplate, uint ulCount, ref uint phNewObject);
		[DllImport(PKCS11Drv, EntryPoint = "C_GetObjectSize", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GetObjectSize(long ExtHandle, uint hSession, uint hObject, ref uint pulSize);
		[DllImport(PKCS11Drv, EntryPoint = "C_SetAttributeValue", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_SetAttributeValue(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount);
		[DllImport(PKCS11Drv, EntryPoint = "C_SetAttributeValue", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_SetAttributeValue(long ExtHandle, uint hSession, uint hObject, ref TPKCS11Attribute pTemplate, uint ulCount);
		/// <summary>
		/// Multi-part encryption runs C_EncryptInit once, C_EncryptUpdate for each chunk, and
		/// C_EncryptFinal to flush what remains. Under PKCS#11, an error other than a buffer-size
		/// answer ends the active operation, so a fresh Init is needed after one.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_EncryptInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_EncryptInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_EncryptInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_EncryptInit(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_Encrypt", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_Encrypt(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pEncryptedData, ref uint pulEncryptedDataLen);
		/// <summary>
		/// An update can emit less or more output than its input, depending on what the module
		/// buffers between calls. pulEncryptedPartLen must therefore be set to the buffer capacity
		/// before each call and read back after it.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_EncryptUpdate", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_EncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, IntPtr pEncryptedPart, ref uint pulEncryptedPartLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_EncryptFinal", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_EncryptFinal(long ExtHandle, uint hSession, IntPtr pLastEncryptedPart, ref uint pulLastEncryptedPartLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_DecryptUpdate", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DecryptUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, IntPtr pPart, ref uint pulPartLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_DecryptFinal", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DecryptFinal(long ExtHandle, uint hSession, IntPtr pLastPart, ref uint pulLastPartLen);
		/// <summary>
		/// C_DigestInit takes no key. C_DigestKey feeds a secret key's value into a digest already
		/// started, alongside C_DigestUpdate chunks, before C_DigestFinal.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_DigestInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DigestInit(long ExtHandle, uint hSession, IntPtr pMechanism);
		[DllImport(PKCS11Drv, EntryPoint = "C_DigestInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DigestInit(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism);
		[DllImport(PKCS11Drv, EntryPoint = "C_Digest", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_Digest(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pDigest, ref uint pulDigestLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_DigestUpdate", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DigestUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_DigestKey", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DigestKey(long ExtHandle, uint hSession, uint hKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_DigestFinal", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DigestFinal(long ExtHandle, uint hSession, IntPtr pDigest, ref uint pulDigestLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_SignUpdate", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_SignUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_SignFinal", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_SignFinal(long ExtHandle, uint hSession, IntPtr pSignature, ref uint pulSignatureLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_SignRecoverInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_SignRecoverInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_SignRecoverInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_SignRecoverInit(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hKey);
		/// <summary>
		/// As with C_GetOperationState, ref byte works as an output buffer only when it is the
		/// first element of a byte array sized from pulSignatureLen.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_SignRecover", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_SignRecover(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, ref byte pSignature, ref uint pulSignatureLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_VerifyInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_VerifyInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_VerifyInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_VerifyInit(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hKey);
		/// <summary>
		/// A verification result comes back only as the status code: 0 means a match, 192 is named
		/// CKR_SIGNATURE_INVALID and 193 CKR_SIGNATURE_LEN_RANGE by GetPKCS11ErrorNameByCode.
		/// Passing the result to PKCS11CheckError therefore turns a failed check into an exception.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_Verify", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_Verify(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature, uint ulSignatureLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_VerifyUpdate", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_VerifyUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_VerifyFinal", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_VerifyFinal(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_VerifyRecoverInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_VerifyRecoverInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_VerifyRecoverInit", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_VerifyRecoverInit(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_VerifyRecover", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_VerifyRecover(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen, ref byte pData, ref uint pulDataLen);
		/// <summary>
		/// The dual-function updates write their output through ref byte, the address of the first
		/// byte of a caller array whose capacity is given in the length argument.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_DigestEncryptUpdate", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DigestEncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, ref byte pEncryptedPart, ref uint pulEncryptedPartLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_DecryptDigestUpdate", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DecryptDigestUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, ref byte pPart, ref uint pulPartLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_SignEncryptUpdate", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_SignEncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, ref byte pEncryptedPart, ref uint pulEncryptedPartLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_DecryptVerifyUpdate", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DecryptVerifyUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, ref byte pPart, ref uint pulPartLen);
		/// <summary>
		/// phKey receives the handle of the generated key, usable as hKey in the Init calls above.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_GenerateKey", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GenerateKey(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pTemplate, uint ulCount, ref uint phKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_GenerateKey", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GenerateKey(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, ref TPKCS11Attribute pTemplate, uint ulCount, ref uint phKey);
		/// <summary>
		/// The public and private templates carry separate counts, and the two resulting handles
		/// come back through the last two arguments.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_GenerateKeyPair", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GenerateKeyPair(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pPublicKeyTemplate, uint ulPublicKeyAttributeCount, IntPtr pPrivateKeyTemplate, uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_GenerateKeyPair", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GenerateKeyPair(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, ref TPKCS11Attribute pPublicKeyTemplate, uint ulPublicKeyAttributeCount, ref TPKCS11Attribute pPrivateKeyTemplate, uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey);
		/// <summary>
		/// pulWrappedKeyLen is the capacity on input and the length on output for the wrapped key
		/// written through pWrappedKey.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_WrapKey", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_WrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hWrappingKey, uint hKey, ref byte pWrappedKey, ref uint pulWrappedKeyLen);
		[DllImport(PKCS11Drv, EntryPoint = "C_WrapKey", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_WrapKey(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hWrappingKey, uint hKey, ref byte pWrappedKey, ref uint pulWrappedKeyLen);
		/// <summary>
		/// pWrappedKey is input only, so both overloads take it as an IntPtr. phKey receives the
		/// unwrapped key's handle.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_UnwrapKey", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_UnwrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, IntPtr pTemplate, uint ulAttributeCount, ref uint phKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_UnwrapKey", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_UnwrapKey(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, ref TPKCS11Attribute pTemplate, uint ulAttributeCount, ref uint phKey);
		/// <summary>
		/// hBaseKey is the key the mechanism derives from, and the new key's handle arrives in
		/// phKey.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_DeriveKey", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DeriveKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hBaseKey, IntPtr pTemplate, uint ulAttributeCount, ref uint phKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_DeriveKey", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_DeriveKey(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hBaseKey, ref TPKCS11Attribute pTemplate, uint ulAttributeCount, ref uint phKey);
		[DllImport(PKCS11Drv, EntryPoint = "C_SeedRandom", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_SeedRandom(long ExtHandle, uint hSession, IntPtr pSeed, uint ulSeedLen);
		/// <summary>
		/// pRandomData must point to at least ulRandomLen writable bytes.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_GenerateRandom", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GenerateRandom(long ExtHandle, uint hSession, IntPtr pRandomData, uint ulRandomLen);
		/// <summary>
		/// PKCS#11 keeps these two as legacy calls that are expected to return
		/// CKR_FUNCTION_NOT_PARALLEL, which GetPKCS11ErrorNameByCode lists as 81.
		/// </summary>
		[DllImport(PKCS11Drv, EntryPoint = "C_GetFunctionStatus", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_GetFunctionStatus(long ExtHandle, uint hSession);
		[DllImport(PKCS11Drv, EntryPoint = "C_CancelFunction", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint C_CancelFunction(long ExtHandle, uint hSession);

		/// <summary>
		/// Static slot for a delegate of the type the delegate overload of C_OpenSession accepts. A
		/// static reference keeps the delegate reachable while native code may call it.
		/// </summary>
		internal static TPKCS11NotifyCallback PKCS11NotifyCallbackEvent;

		/// <summary>
		/// A default GCHandle is not allocated, and Free on an unallocated handle throws
		/// InvalidOperationException, so IsAllocated must be checked before freeing this one.
		/// </summary>
		internal static GCHandle PKCS11NotifyCallbackEventPin;

		// Auxiliary objects and routines


		internal const string PKCS11Drv = "SecureBlackbox_PKCS11Proxy";

		/// <summary>
		/// A single shared list, created when the class is first initialized and returned by
		/// GetPKCS11ModuleList. Because it is a public non-readonly field it can be replaced, and
		/// the getter then returns the replacement.
		/// </summary>
		public static TElPKCS11ModuleList ModuleList = new TElPKCS11ModuleList();

		/// <summary>
		/// These public byte-string identifiers are looked up by DecodeErrorInfo in the decoded
		/// error record to read the method name, error text and error class name. The cast converts
		/// each string literal into a TByteArrayConst.
		/// </summary>
		public static TByteArrayConst SB_OID_PKCS11_LASTERRORMTD = (TByteArrayConst)"lastpkcs11drverrormtd@eldos.com";

		public static TByteArrayConst SB_OID_PKCS11_LASTERRORSTR = (TByteArrayConst)"lastpkcs11drverror@eldos.com";

		public static TByteArrayConst SB_OID_PKCS11_LASTERRORCLASS = (TByteArrayConst)"lastpkcs11drverrorcls@eldos.com";

		/// <summary>
		/// Internal readonly identifiers, built once at class initialization in the same way as the
		/// error identifiers above.
		/// </summary>
		internal static readonly TByteArrayConst SB_LOADEXTMODULEPAR_NSS_PARAMS = (TByteArrayConst)"nss-params@eldos.com";
		internal static readonly TByteArrayConst SB_LOADEXTMODULEPAR_NO_IMPLICIT_SLOTINFOUPDATES = (TByteArrayConst)"no-implicit-slotinfoupdates@eldos.com";
		internal static readonly TByteArrayConst SB_LOADEXTMODULEPAR_USE_SYSTEM_PROC_ADDRESSES = (TByteArrayConst)"use-system-proc-addresses@eldos.com";
		internal static readonly TByteArrayConst SB_LOADEXTMODULEPAR_ALIGNMENT = (TByteArrayConst)"alignment@eldos.com";
		internal static readonly TByteArrayConst SB_LOADEXTMODULEPAR_PTR_SIZE = (TByteArrayConst)"pointer-size@eldos.com";
		internal static readonly TByteArrayConst SB_LOADEXTMODULEPAR_LONGINT_SIZE = (TByteArrayConst)"longint-size@eldos.com";

		// PKCS#11 notification
		public const uint nfNone = 0;
		public const uint nfSurrender = 1;
		// PKCS#11 user type
		public const uint utSecurityOfficer = 0;
		/// <summary>
		/// utSecurityOfficer 0 and utUser 1 have the same values as the PKCS#11 user types CKU_SO
		/// and CKU_USER that C_Login takes.
		/// </summary>
		public const uint utUser = 1;
		// PKCS#11 key types
		public const uint ktRSA = 0;
		/// <summary>
		/// ktRSA through ktEC have the same values as PKCS#11's CKK_RSA (0), CKK_DSA (1), CKK_DH
		/// (2) and CKK_EC (3).
		/// </summary>
		public const uint ktDSA = 1;
		public const uint ktDH = 2;
		public const uint ktEC = 3;
		// PKCS#11 session state
		public const uint stROPublicSession = 0;
		/// <summary>
		/// The session states 0 to 4 have the same values as the PKCS#11 states
		/// CKS_RO_PUBLIC_SESSION through CKS_RW_SO_FUNCTIONS.
		/// </summary>
		public const uint stROUserFunctions = 1;
		public const uint stRWPublicSession = 2;
		public const uint stRWUserFunctions = 3;
		public const uint stRWSOFunctions = 4;

		/// <summary>
		/// Token property indices form the inclusive range SB_TOKEN_PROP_FIRST to
		/// SB_TOKEN_PROP_LAST, 0 to 5, which covers six properties. FIRST shares 0 with
		/// TOKEN_ATTR_UNSUPPORTED and LAST shares 5 with the final property, so a loop from FIRST
		/// to LAST visits each property once. Adding a property means raising LAST as well.
		/// </summary>
		public const int SB_TOKEN_PROP_FIRST = 0;
		public const int SB_TOKEN_PROP_TOKEN_ATTR_UNSUPPORTED = 0;
		public const int SB_TOKEN_PROP_REQUIRES_KEYS_TO_BE_ADDED_PRIOR_TO_CERTS = 1;
		public const int SB_TOKEN_PROP_REQUIRES_SENSITIVE_FLAG_FOR_PRIVATE_KEY = 2;
		public const int SB_TOKEN_PROP_REQUIRES_EXTRACTABLE_FLAG_FOR_PRIVATE_KEY = 3;
		public const int SB_TOKEN_PROP_SUPPORTS_MODIFIABLE_FLAG_FOR_OBJECTS = 4;
		public const int SB_TOKEN_PROP_REQUIRES_PUBLIC_KEYS_TO_BE_ADDED_PRIOR_TO_PRIVATE_KEYS = 5;
		public const int SB_TOKEN_PROP_LAST = 5;

		// Storage options
		public const short pcsoAutoRefreshSlotInfo = 1;
		/// <summary>
		/// The storage option flags are distinct powers of two from 1 to 512, so several combine
		/// with bitwise OR into one short and are tested with AND. For example,
		/// pcsoAutoRefreshSlotInfo | pcsoUniqueIDs = 1 | 8 = 9.
		/// </summary>
		public const short pcsoCreatePublicKeyObjects = 2;
		public const short pcsoOnDemandMode = 4;
		public const short pcsoUniqueIDs = 8;
		public const short pcsoNoSessionLevelNotifications = 16;
		public const short pcsoWeakenedKeySearchCriteria = 32;
		public const short pcsoNoImplicitSlotInfoUpdates = 64;
		public const short pcsoInitTemplateForFind = 128;
		public const short pcsoUseSystemProcAddresses = 256;
		public const short pcsoAutoDetectStructAlignment = 512;

		// Messages
		public const string SPKCS11ProviderNotOpened = "PKCS#11 storage is not opened";
		public const string SNoPKCS11ProviderSpecified = "No PKCS#11 provider DLL has been specified";
		public const string SPKCS11ProviderNoFunctions = "PKCS#11 provider DLL doesn't export all required functions";
		public const string SPKCS11ProviderNotFound = "PKCS#11 provider DLL could not be found or loaded";
		public const string SPKCS11ProviderError = "PKCS#11 provider DLL function returned fatal error";
		public const string SIndexOutOfBounds = "Index out of bounds";
		public const string SPKCS11Error = "PKCS#11 error";
		public const string SInvalidAttributeValue = "Invalid object attribute value";
		/// <summary>
		/// SPKCS11FunctionError has one placeholder. SPKCS11FunctionErrorStr below has two, which
		/// PKCS11CheckError fills with the error name first and the function name second.
		/// </summary>
		public const string SPKCS11FunctionError = "PKCS#11 error in function #{0}";
		public const string SPKCS11FunctionErrorStr = "PKCS#11 error {0} in function {1}";
		/// <summary>
		/// Filled by PKCS11CheckError through String.Format with the method name, error text and
		/// error class name from the proxy's error record, in that order.
		/// </summary>
		public const string SPKCS11ProxyUnhandledExceptionStr = "Unhandled exception in function {0} (message: {1}, exception type: {2})";
		/// <summary>
		/// In both messages, {0} receives the certificate's algorithm.
		/// </summary>
		public const string SAlgorithmDoesNotSupportEncryption = "Certificate algorithm ({0}) does not support encryption";
		public const string SAlgorithmDoesNotSupportSigning = "Certificate algorithm ({0}) does not support signing";
		public const string SInternalError = "Internal error";
		public const string SNotPKCS11Certificate = "Not a PKCS#11 certificate";
		public const string SObjectDoesNotBelongToSession = "Object does not belong to any PKCS #11 session";
		public const string SUnsupportedObjectType = "Unsupported object type";
		public const string SBufferTooSmall = "Buffer is too small";
		public const string SObjectNotFound = "Object not found";
		public const string SNumberOfSlotsChanged = "Number of available slots changed";
		public const string SNotInOnDemandMode = "The session is running in non on-demand mode";
		public const string SOnlyOneSessionAllowedInOnDemandMode = "Only one session is allowed in on-demand mode";
		public const string SAlreadyLoggedIn = "Already logged in";
		public const string SNotLoggedIn = "Not logged in";
		public const string SReadOnlySessionsOnlyAllowedInOnDemandMode = "Read-only sessions are only allowed in on-demand mode";
		public const string SUpdateFailedObjectsChanged = "Update failed (one or more objects have been modified outside the application)";
		public const string SNotImplemented = "Not implemented";
		public const string SPKCS11AutoDetectFailed = "PKCS#11 structures alignment autodetection failed";

		internal static TElPKCS11AlgorithmConverter GlobalPKCS11AlgorithmConverter;

		/// <summary>
		/// Creates the shared converter on the first call and registers it through
		/// RegisterGlobalObject; later calls return the same instance. Reading
		/// GlobalPKCS11AlgorithmConverter directly before any call yields null.
		/// </summary>
		public static TElPKCS11AlgorithmConverter PKCS11AlgorithmConverter() {
			if (GlobalPKCS11AlgorithmConverter == null) {
				GlobalPKCS11AlgorithmConverter = new TElPKCS11AlgorithmConverter();
				SBUtils.__Global.RegisterGlobalObject(GlobalPKCS11AlgorithmConverter);
			}
			return GlobalPKCS11AlgorithmConverter;
		}

		/// <summary>
		/// These are consecutive values rather than powers of two, so they cannot be ORed without
		/// overlap: 1 | 2 = 3, which equals SB_PROCACCESS_FLG_GETPROCADDRESS.
		/// </summary>
		public const int SB_PROCACCESS_FLG_AUTO = 0;
		public const int SB_PROCACCESS_FLG_AUTO_RELAXED = 1;
		public const int SB_PROCACCESS_FLG_GETFUNCTIONLIST = 2;
		public const int SB_PROCACCESS_FLG_GETPROCADDRESS = 3;

		/// <summary>
		/// Turns a fixed-length field into a string by scanning back from MaxLength over trailing
		/// blanks (32) and zero bytes, then UTF-8 decoding what remains. For example, the bytes
		/// 'A','B',32,32,0 with MaxLength 5 stop at i = 2 and give "AB". Only trailing padding is
		/// removed, and bytes past MaxLength are ignored. MaxLength must not exceed Buffer.Length.
		/// An all-padding field, or MaxLength 0, takes the SetLength branch instead of decoding.
		/// </summary>
		public static string GetPKCS11String(byte[] Buffer, int MaxLength) {
			
			int i;
			i = MaxLength;
			// Testing i >= 1 first keeps Buffer[i - 1] from reading index -1 once every byte has
			// been trimmed.
			while ((i >= 1) && ((Buffer[i - 1] == 32) || (Buffer[i - 1] == 0))) {
				i--;
			}
			
			byte[] A;
			string R=default(string);
			if (i > 0) {
				A = SBUtils.__Global.CloneArray(Buffer, 0, i);
				R = SBStrUtils.__Global.UTF8ToStr(A);
			}
			else SBUtils.__Global.SetLength(ref R, 0);
			return R;
		}

		public const int SB_PKCS11_ON_DEMAND_SESSION_HANDLE_START = 0xF000001;

		/// <summary>
		/// Returns normally only for ResultCode 0. Code 0x80000001, which GetPKCS11ErrorNameByCode
		/// names as the proxy's unhandled-exception code, first asks the module for the proxy's
		/// error record. If that record decodes, the method throws with the method name, message
		/// and class name from it. Any other nonzero code throws with its PKCS#11 name and the
		/// function's name; for example, 160 gives CKR_PIN_INCORRECT as the error name.
		/// </summary>
		public static void PKCS11CheckError(long HLib, int FunctionCode, uint ResultCode) {
			if (ResultCode == 0x80000001u) {
				string MethodName = "";
				string Error = "";
				string ErrorClassName = "";
				
				// When the error record cannot be fetched or decoded, nothing is thrown here.
				// Control reaches the generic check below, whose name lookup yields
				// CKR_SBPKCS11PROXY_UNHANDLED_EXCEPTION.
				if (GetLastPKCS11ErrorInformation(HLib, ref MethodName, ref Error, ref ErrorClassName)) {
					throw new EElPKCS11Error((int)ResultCode, String.Format(SPKCS11ProxyUnhandledExceptionStr, 
						new object[] { MethodName, Error, ErrorClassName }), false);
				}
			}
			// ResultCode is cast to int for the exception, so 0x80000001 becomes -2147483647 in
			// the default unchecked context.
			if (((uint)ResultCode != 0)) {
				throw new EElPKCS11Error((int)ResultCode, SPKCS11FunctionErrorStr, 
					GetPKCS11ErrorNameByCode(ResultCode), GetPKCS11FunctionNameByCode(FunctionCode));
			}
		}

		/// <summary>
		/// Maps a status code to its PKCS#11 constant name by testing each known value in turn. The
		/// order of the tests does not matter because the values are distinct. Codes missing from
		/// the chain, such as 4 or 11, fall to the final branch.
		/// </summary>
		public static string GetPKCS11ErrorNameByCode(uint Code) {
			uint _Switch2;
			_Switch2 = (uint)Code;
			if (_Switch2 == 0) {
				return "CKR_OK";
			}
			else if (_Switch2 == 1) {
				return "CKR_CANCEL";
			}
			else if (_Switch2 == 2) {
				return "CKR_HOST_MEMORY";
			}
			else if (_Switch2 == 3) {
				return "CKR_SLOT_ID_INVALID";
			}
			else if (_Switch2 == 5) {
				return "CKR_GENERAL_ERROR";
			}
			else if (_Switch2 == 6) {
				return "CKR_FUNCTION_FAILED";
			}
			else if (_Switch2 == 7) {
				return "CKR_ARGUMENTS_BAD";
			}
			else if (_Switch2 == 8) {
				return "CKR_NO_EVENT";
			}
			else if (_Switch2 == 9) {
				return "CKR_NEED_TO_CREATE_THREADS";
			}
			else if (_Switch2 == 10) {
				return "CKR_CANT_LOCK";
			}
			else if (_Switch2 == 16) {
				return "CKR_ATTRIBUTE_READ_ONLY";
			}
			else if (_Switch2 == 17) {
				return "CKR_ATTRIBUTE_SENSITIVE";
			}
			else if (_Switch2 == 18) {
				return "CKR_ATTRIBUTE_TYPE_INVALID";
			}
			else if (_Switch2 == 19) {
				return "CKR_ATTRIBUTE_VALUE_INVALID";
			}
			else if (_Switch2 == 48) {
				return "CKR_DEVICE_ERROR";
			}
			else if (_Switch2 == 49) {
				return "CKR_DEVICE_MEMORY";
			}
			else if (_Switch2 == 50) {
				return "CKR_DEVICE_REMOVED";
			}
			else if (_Switch2 == 98) {
				return "CKR_KEY_SIZE_RANGE";
			}
			else if (_Switch2 == 99) {
				return "CKR_KEY_TYPE_INCONSISTENT";
			}
			else if (_Switch2 == 100) {
				return "CKR_KEY_NOT_NEEDED";
			}
			else if (_Switch2 == 101) {
				return "CKR_KEY_CHANGED";
			}
			else if (_Switch2 == 102) {
				return "CKR_KEY_NEEDED";
			}
			else if (_Switch2 == 103) {
				return "CKR_KEY_INDIGESTIBLE";
			}
			else if (_Switch2 == 104) {
				return "CKR_KEY_FUNCTION_NOT_PERMITTED";
			}
			else if (_Switch2 == 105) {
				return "CKR_KEY_NOT_WRAPPABLE";
			}
			else if (_Switch2 == 106) {
				return "CKR_KEY_UNEXTRACTABLE";
			}
			else if (_Switch2 == 160) {
				return "CKR_PIN_INCORRECT";
			}
			else if (_Switch2 == 161) {
				return "CKR_PIN_INVALID";
			}
			else if (_Switch2 == 162) {
				return "CKR_PIN_LEN_RANGE";
			}
			else if (_Switch2 == 163) {
				return "CKR_PIN_EXPIRED";
			}
			else if (_Switch2 == 164) {
				return "CKR_PIN_LOCKED";
			}
			else if (_Switch2 == 176) {
				return "CKR_SESSION_CLOSED";
			}
			else if (_Switch2 == 177) {
				return "CKR_SESSION_COUNT";
			}
			else if (_Switch2 == 179) {
				return "CKR_SESSION_HANDLE_INVALID";
			}
			else if (_Switch2 == 180) {
				return "CKR_SESSION_PARALLEL_NOT_SUPPORTED";
			}
			else if (_Switch2 == 181) {
				return "CKR_SESSION_READ_ONLY";
			}
			else if (_Switch2 == 182) {
				return "CKR_SESSION_EXISTS";
			}
			else if (_Switch2 == 183) {
				return "CKR_SESSION_READ_ONLY_EXISTS";
			}
			else if (_Switch2 == 184) {
				return "CKR_SESSION_READ_WRITE_SO_EXISTS";
			}
			else if (_Switch2 == 224) {
				return "CKR_TOKEN_NOT_PRESENT";
			}
			else if (_Switch2 == 225) {
				return "CKR_TOKEN_NOT_RECOGNIZED";
			}
			else if (_Switch2 == 226) {
				return "CKR_TOKEN_WRITE_PROTECTED";
			}
			else if (_Switch2 == 240) {
				return "CKR_UNWRAPPING_KEY_HANDLE_INVALID";
			}
			else if (_Switch2 == 241) {
				return "CKR_UNWRAPPING_KEY_SIZE_RANGE";
			}
			else if (_Switch2 == 242) {
				return "CKR_UNWRAPPING_KEY_TYPE_INCONSISTENT";
			}
			else if (_Switch2 == 256) {
				return "CKR_USER_ALREADY_LOGGED_IN";
			}
			else if (_Switch2 == 257) {
				return "CKR_USER_NOT_LOGGED_IN";
			}
			else if (_Switch2 == 258) {
				return "CKR_USER_PIN_NOT_INITIALIZED";
			}
			else if (_Switch2 == 259) {
				return "CKR_USER_TYPE_INVALID";
			}
			else if (_Switch2 == 260) {
				return "CKR_USER_ANOTHER_ALREADY_LOGGED_IN";
			}
			else if (_Switch2 == 261) {
				return "CKR_USER_TOO_MANY_TYPES";
			}
			else if (_Switch2 == 274) {
				return "CKR_WRAPPED_KEY_LEN_RANGE";
			}
			else if (_Switch2 == 275) {
				return "CKR_WRAPPING_KEY_HANDLE_INVALID";
			}
			else if (_Switch2 == 276) {
				return "CKR_WRAPPING_KEY_SIZE_RANGE";
			}
			else if (_Switch2 == 277) {
				return "CKR_WRAPPING_KEY_TYPE_INCONSISTENT";
			}
			else if (_Switch2 == 32) {
				return "CKR_DATA_INVALID";
			}
			else if (_Switch2 == 33) {
				return "CKR_DATA_LEN_RANGE";
			}
			else if (_Switch2 == 64) {
				return "CKR_ENCRYPTED_DATA_INVALID";
			}
			else if (_Switch2 == 65) {
				return "CKR_ENCRYPTED_DATA_LEN_RANGE";
			}
			else if (_Switch2 == 80) {
				return "CKR_FUNCTION_CANCELED";
			}
			else if (_Switch2 == 81) {
				return "CKR_FUNCTION_NOT_PARALLEL";
			}
			else if (_Switch2 == 84) {
				return "CKR_FUNCTION_NOT_SUPPORTED";
			}
			else if (_Switch2 == 96) {
				return "CKR_KEY_HANDLE_INVALID";
			}
			else if (_Switch2 == 112) {
				return "CKR_MECHANISM_INVALID";
			}
			else if (_Switch2 == 113) {
				return "CKR_MECHANISM_PARAM_INVALID";
			}
			else if (_Switch2 == 130) {
				return "CKR_OBJECT_HANDLE_INVALID";
			}
			else if (_Switch2 == 144) {
				return "CKR_OPERATION_ACTIVE";
			}
			else if (_Switch2 == 145) {
				return "CKR_OPERATION_NOT_INITIALIZED";
			}
			else if (_Switch2 == 192) {
				return "CKR_SIGNATURE_INVALID";
			}
			else if (_Switch2 == 193) {
				return "CKR_SIGNATURE_LEN_RANGE";
			}
			else if (_Switch2 == 208) {
				return "CKR_TEMPLATE_INCOMPLETE";
			}
			else if (_Switch2 == 209) {
				return "CKR_TEMPLATE_INCONSISTENT";
			}
			else if (_Switch2 == 272) {
				return "CKR_WRAPPED_KEY_INVALID";
			}
			else if (_Switch2 == 288) {
				return "CKR_RANDOM_SEED_NOT_SUPPORTED";
			}
			else if (_Switch2 == 289) {
				return "CKR_RANDOM_NO_RNG";
			}
			else if (_Switch2 == 336) {
				return "CKR_BUFFER_TOO_SMALL";
			}
			else if (_Switch2 == 352) {
				return "CKR_SAVED_STATE_INVALID";
			}
			else if (_Switch2 == 368) {
				return "CKR_INFORMATION_SENSITIVE";
			}
			else if (_Switch2 == 384) {
				return "CKR_STATE_UNSAVEABLE";
			}
			else if (_Switch2 == 400) {
				return "CKR_CRYPTOKI_NOT_INITIALIZED";
			}
			else if (_Switch2 == 401) {
				return "CKR_CRYPTOKI_ALREADY_INITIALIZED";
			}
			else if (_Switch2 == 416) {
				return "CKR_MUTEX_BAD";
			}
			else if (_Switch2 == 417) {
				return "CKR_MUTEX_NOT_LOCKED";
			}
			else if (_Switch2 == 0x80000001u) {
				return "CKR_SBPKCS11PROXY_UNHANDLED_EXCEPTION";
			}
			else {
				// An unknown code becomes "#" followed by its value; for example, 4 gives "#4".
				return "#" + SBStrUtils.__Global.IntToStr(Code);
			}
		}

		/// <summary>
		/// Codes 0 to 67 inclusive index the PKCS11_FuncNames table. Anything else, such as -1 or
		/// 68, yields "UNKNOWN" rather than an index error.
		/// </summary>
		internal static string GetPKCS11FunctionNameByCode(int Code) {
			string R;
			if ((Code >= 0) && (Code <= 67)) {
				R = SBPKCS11Common.__Global.PKCS11_FuncNames[Code];
			}
			else R = "UNKNOWN";
			return R;
		}

		/// <summary>
		/// Appends one attribute. The array grows by one through SetLength, and the new last
		/// element is built with the module's alignment, pointer size and long-integer size, then
		/// given its type, value pointer and value length. A null array counts as length 0, so
		/// three calls starting from null fill indices 0, 1 and 2 in call order. pValue is stored
		/// as given, so the memory it points to must stay valid until the template has been passed
		/// to the module.
		/// </summary>
		public static void PKCS11AddAttribute(ref TPKCS11Attribute[] Attributes, uint _type, 
			System.IntPtr pValue, uint ulValueLen, int Alignment, int PointerSize, int LongIntSize) {
			TPKCS11Attribute[] OldAttributes=Attributes;
			int Count=(OldAttributes==null)?0:OldAttributes.Length;
			// SetLength works on an object reference, so the array goes through Tmp, and the cast
			// back picks up the array that SetLength produced.
			object Tmp=Attributes;
			SBUtils.__Global.SetLength(ref Tmp, Count + 1);
			Attributes = (TPKCS11Attribute[])Tmp;
			Attributes[Count] = new TPKCS11Attribute(Alignment, PointerSize, LongIntSize);
			Attributes[Count]._type = _type;
			Attributes[Count].pValue = pValue;
			Attributes[Count].ulValueLen = ulValueLen;
		}

		/// <summary>
		/// Fetches the proxy's last error record with two native calls. Only a second result of 0
		/// leads to decoding, and the method then returns whatever DecodeErrorInfo returns. Every
		/// other path returns false.
		/// </summary>
		[SecurityCritical]
		internal static bool GetLastPKCS11ErrorInformationSC(long HLib, ref string MethodName, ref string ErrorStr, ref string ErrorClassName) {
			uint Res=0;
			byte[] Buf=null;
			bool R=false;
			int Size=0;
			Res = GetLastPKCS11ErrorInfo(HLib, (System.IntPtr)0 , ref Size);
			// The first call passes a zero pointer and Size 0, and must answer 336, named
			// CKR_BUFFER_TOO_SMALL, with Size set to the record length. Any other answer,
			// including 0, returns false without a second call.
			if (Res == 336) {
				SBUtils.__Global.SetLength(ref Buf, Size);
				// Pinning stops the garbage collector from moving Buf while native code holds its
				// address.
				GCHandle BufHandle = GCHandle.Alloc(Buf, GCHandleType.Pinned);
				try {
					// Size is passed again as the capacity, and DecodeErrorInfo then reads the
					// number of bytes the native call leaves in it.
					Res = GetLastPKCS11ErrorInfo(HLib, BufHandle.AddrOfPinnedObject(), ref Size);
					if (Res == 0) {
						R = DecodeErrorInfo(Buf, 0, Size, ref MethodName, ref ErrorStr, ref ErrorClassName);
					}
				}
				finally {
					// Freed in finally so the pin is released even when the native call or
					// DecodeErrorInfo throws.
					BufHandle.Free();
				}
			}
			return R;
		}

		/// <summary>
		/// Marked SecuritySafeCritical so that security-transparent callers can reach the
		/// SecurityCritical method above under the transparency model. It only forwards the call
		/// and its result.
		/// </summary>
		[SecuritySafeCritical]
		internal static bool GetLastPKCS11ErrorInformation(long HLib, ref string MethodName, ref string ErrorStr, ref string ErrorClassName) {
			return GetLastPKCS11ErrorInformationSC(HLib, ref MethodName, ref ErrorStr, ref ErrorClassName); 
		}

		internal static uint GetNextInternalSessionHandle() {
			return 1;
		}

		/// <summary>
		/// Parses an ASN.1 buffer holding the proxy's error record. The outputs are reset to empty
		/// strings first, so they stay empty if parsing fails. The buffer must hold exactly one
		/// top-level element with tag 0x30, the ASN.1 SEQUENCE tag. That element is loaded as a
		/// relative distinguished name, and the first values under the three
		/// SB_OID_PKCS11_LASTERROR identifiers become the method name, error text and class name,
		/// each UTF-8 decoded. Returns true only when that whole path completes.
		/// </summary>
		public static bool DecodeErrorInfo(byte[] Buffer, int StartIndex, int Size, ref string MethodName, 
			ref string ErrorStr, ref string ErrorClassName) {
			
			SBASN1Tree.TElASN1ConstrainedTag SC=null;
			SBRDN.TElRelativeDistinguishedName C=null;
			object Tmp;
			bool R=false;
			MethodName = "";
			ErrorStr = "";
			ErrorClassName = "";
			SC = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try {
				if (SC.LoadFromBuffer(Buffer, StartIndex, Size)) {
					// A count other than 1, or a first element of another type, leaves R false
					// without throwing.
					if ((SC.Count == 1)&&(SC.GetField(0).CheckType(0x30, true))) {
						C = new SBRDN.TElRelativeDistinguishedName();
						try {
							C.LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SC.GetField(0)),false);
							MethodName = SBStrUtils.__Global.UTF8ToStr(C.GetFirstValueByOID((byte[])SB_OID_PKCS11_LASTERRORMTD));
							ErrorStr = SBStrUtils.__Global.UTF8ToStr(C.GetFirstValueByOID((byte[])SB_OID_PKCS11_LASTERRORSTR));
							ErrorClassName = SBStrUtils.__Global.UTF8ToStr(C.GetFirstValueByOID((byte[])SB_OID_PKCS11_LASTERRORCLASS));
							R = true;
						}
						finally {
							// FreeAndNil takes an object reference, so C goes through Tmp and is
							// assigned back. This finally runs even if LoadFromTag or a lookup
							// throws.
							Tmp = C;
							SBUtils.__Global.FreeAndNil(ref Tmp);
							C = (SBRDN.TElRelativeDistinguishedName)Tmp;
						}
					}
				}
				// Returning inside try still runs the finally below, so SC is freed on every path.
				return R;
			}
			finally {
				Tmp = SC;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				SC = (SBASN1Tree.TElASN1ConstrainedTag)Tmp;
			}
			
		}

		/// <summary>
		/// Returns whatever ModuleList currently holds, which is the same instance on each call
		/// unless the field is reassigned.
		/// </summary>
		public static TElPKCS11ModuleList GetPKCS11ModuleList() {
			return ModuleList;
		}

	}
}
