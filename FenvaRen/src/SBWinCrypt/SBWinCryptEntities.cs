/*
 * Declares COM-visible value records that mirror Windows native structures (GUID, FILETIME, system
 * store info), plus internal delegate types whose signatures match CNG NCrypt key-storage
 * functions. In those delegates, handles, buffers and result counters are passed as IntPtr, status
 * comes back as UInt32, and parameters typed as string are marshalled as null-terminated UTF-16
 * (LPWStr).
 */
using System;
using System.Runtime.InteropServices;

namespace SBWinCrypt {
// *******************************************************************************
[ComVisible(true)]
public struct _GUID 
{
   /// <summary>
   /// The first three fields hold the leading 4-, 2- and 2-byte groups of the identifier.
   /// </summary>
   public UInt32 Data1; 
   public UInt16 Data2; 
   public UInt16 Data3; 
   /// <summary>
   /// The trailing bytes are held as an array reference, not inline, and nothing here fixes or
   /// checks its length.
   /// </summary>
   public byte[] Data4;
}

// *******************************************************************************
[ComVisible(true)]
public struct _FILETIME 
{
   /// <summary>
   /// The two halves make one unsigned 64-bit value, combined as ((ulong)dwHighDateTime &lt;&lt;
   /// 32) | dwLowDateTime. For example, high = 1 and low = 0 give 4294967296.
   /// </summary>
   public UInt32 dwLowDateTime; 
   /// <summary>
   /// A carry out of the low half belongs here, so both fields must be updated together.
   /// </summary>
   public UInt32 dwHighDateTime; 
}

// *******************************************************************************
[ComVisible(true)]
public struct _CERT_SYSTEM_STORE_INFO 
{
  /// <summary>
  /// This is the only member. By the Win32 cbSize convention it carries the record's byte size,
  /// which is 4 here for this single UInt32.
  /// </summary>
  public UInt32 cbSize;
}

// *******************************************************************************
// CryptoAPI NG (Suite B) wrapper delegates, for Vista/W2k8 and up

/// <summary>
/// Callback type.
/// </summary>
internal delegate UInt32 TSBNCryptOpenKey2 (
            IntPtr hProvider,
            ref IntPtr phKey, 
            IntPtr pszKeyName, 
            UInt32 dwLegacyKeySpec,
            UInt32 dwFlags);

/// <summary>
/// Callback type.
/// </summary>
internal delegate UInt32 TSBNCryptOpenStorageProvider (
            ref IntPtr phProvider, 
            [MarshalAs (UnmanagedType.LPWStr)]
            string pszProviderName, 
            UInt32 dwFlags);

/// <summary>
/// Callback type.
/// </summary>
internal delegate UInt32 TSBNCryptOpenStorageProvider2 (
            ref IntPtr phProvider, 
            IntPtr pszProviderName, 
            UInt32 dwFlags);

/// <summary>
/// Callback type.
/// </summary>
internal delegate UInt32 TSBNCryptSecretAgreement (
            IntPtr hPrivKey, 
            IntPtr hPubKey,              
            ref IntPtr phSecret, 
            UInt32 dwFlags);

/// <summary>
/// Callback type.
/// </summary>
internal delegate UInt32 TSBNCryptSetProperty (
            IntPtr hObject, 
            [MarshalAs (UnmanagedType.LPWStr)]
            string pszProperty, 
            IntPtr pbInput, 
            UInt32 cbInput, 
            UInt32 dwFlags);

/// <summary>
/// Callback type.
/// </summary>
internal delegate UInt32 TSBNCryptSignHash (
            IntPtr hKey, 
            IntPtr pPaddingInfo, 
            IntPtr pbHashValue, 
            UInt32 cbHashValue, 
            IntPtr pbSignature, 
            UInt32 cbSignature, 
            IntPtr pcbResult, 
            UInt32 dwFlags);

/// <summary>
/// Callback type.
/// </summary>
internal delegate UInt32 TSBNCryptTranslateHandle (
            ref IntPtr phProvider, 
            ref IntPtr phKey, 
            IntPtr hLegacyProv, 
            IntPtr hLegacyKey, 
            UInt32 dwLegacyKeySpec,
            UInt32 dwFlags);

/// <summary>
/// Callback type.
/// </summary>
internal delegate UInt32 TSBNCryptVerifySignature (
            IntPtr hKey,
            IntPtr pPaddingInfo,
            IntPtr pbHashValue,
            UInt32 cbHashValue,
            IntPtr pbSignature,
            UInt32 cbSignature,
            UInt32 dwFlags);
}
