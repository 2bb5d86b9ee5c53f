/*
 * Declares static holder classes for handle and structure values, each exposing one process-wide
 * static Value field. The handle classes hold System.IntPtr, which starts as IntPtr.Zero and is 4
 * or 8 bytes wide depending on process bitness. Many classes share one declared type, such as
 * CRYPTOAPI_BLOB or _FILETIME. Each class still has its own field, so assigning one never updates
 * another.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using SBTypes;
using SBASN1;
using System.Runtime.CompilerServices;

namespace SBWinCrypt
{
    internal static class HMODULE
    {
        public static System.IntPtr Value;
    }

    internal static class FARPROC
    {
        public static System.IntPtr Value;
    }

    internal static class HANDLE
    {
        public static System.IntPtr Value;
    }

    internal static class HWND
    {
        public static System.IntPtr Value;
    }

    internal static class HCRYPTOIDFUNCADDR
    {
        public static System.IntPtr Value;
    }

    internal static class HCERTSTOREPROV
    {
        public static System.IntPtr Value;
    }

    /// <summary>
    /// The blob classes from here through CRYPT_ATTR_BLOB all hold a CRYPTOAPI_BLOB, each in its
    /// own independent field.
    /// </summary>
    internal static class CRYPT_INTEGER_BLOB
    {
        public static CRYPTOAPI_BLOB Value;
    }

    internal static class CRYPT_UINT_BLOB
    {
        public static CRYPTOAPI_BLOB Value;
    }

    internal static class CRYPT_OBJID_BLOB
    {
        public static CRYPTOAPI_BLOB Value;
    }

    internal static class CERT_NAME_BLOB
    {
        public static CRYPTOAPI_BLOB Value;
    }

    internal static class CERT_RDN_VALUE_BLOB
    {
        public static CRYPTOAPI_BLOB Value;
    }

    internal static class CERT_BLOB
    {
        public static CRYPTOAPI_BLOB Value;
    }

    internal static class CRL_BLOB
    {
        public static CRYPTOAPI_BLOB Value;
    }

    internal static class DATA_BLOB
    {
        public static CRYPTOAPI_BLOB Value;
    }

    internal static class CRYPT_DATA_BLOB
    {
        public static CRYPTOAPI_BLOB Value;
    }

    internal static class CRYPT_HASH_BLOB
    {
        public static CRYPTOAPI_BLOB Value;
    }

    internal static class CRYPT_DIGEST_BLOB
    {
        public static CRYPTOAPI_BLOB Value;
    }

    internal static class CRYPT_DER_BLOB
    {
        public static CRYPTOAPI_BLOB Value;
    }

    internal static class CRYPT_ATTR_BLOB
    {
        public static CRYPTOAPI_BLOB Value;
    }

    /// <summary>
    /// Despite the leading P, this class holds a CERT_PUBLIC_KEY_INFO directly, and the other
    /// P-prefixed classes below likewise hold their types directly.
    /// </summary>
    internal static class PCERT_PUBLIC_KEY_INFO
    {
        public static CERT_PUBLIC_KEY_INFO Value;
    }

    internal static class PCERT_EXTENSION
    {
        public static CERT_EXTENSION Value;
    }

    /// <summary>
    /// TFileTime and FILETIME both hold _FILETIME but are separate fields.
    /// </summary>
    internal static class TFileTime 
    {
        public static _FILETIME Value;
    }

    internal static class FILETIME 
    {
        public static _FILETIME Value;
    }

    internal static class HCERTSTORE
    {
        public static System.IntPtr Value;
    }

    internal static class HCRYPTPROV
    {
        public static System.IntPtr Value;
    }

    internal static class HCRYPTKEY
    {
        public static System.IntPtr Value;
    }

    internal static class HCRYPTHASH
    {
        public static System.IntPtr Value;
    }

    internal static class CERT_SYSTEM_STORE_INFO
    {
        public static _CERT_SYSTEM_STORE_INFO Value;
    }

    /// <summary>
    /// The field has the same type as CERT_SYSTEM_STORE_INFO.Value, yet it is a distinct field.
    /// </summary>
    internal static class TCertSystemStoreInfo
    {
        public static _CERT_SYSTEM_STORE_INFO Value;
    }

    internal static class CRYPT_KEY_PROV_INFO
    {
        public static _CRYPT_KEY_PROV_INFO Value;
    }

    internal static class CRYPT_ATTRIBUTE
    {
        public static _CRYPT_ATTRIBUTE Value;
    }

    internal static class PCRYPT_ATTRIBUTE
    {
        public static _CRYPT_ATTRIBUTE Value;
    }

    internal static class CRYPT_SIGN_MESSAGE_PARA
    {
        public static _CRYPT_SIGN_MESSAGE_PARA Value;
    }

    internal static class CRYPT_DECRYPT_MESSAGE_PARA
    {
        public static _CRYPT_DECRYPT_MESSAGE_PARA Value;
    }

    /// <summary>
    /// _ALG_ID and ALG_ID are both uint, zero until assigned, and independent of each other.
    /// </summary>
    internal static class _ALG_ID
    {
        public static uint Value;
    }

    internal static class ALG_ID
    {
        public static uint Value;
    }

    internal static class PROV_ENUMALGS
    {
        public static _PROV_ENUMALGS Value;
    }

    internal static class CRYPT_OID_FUNC_ENTRY
    {
        public static _CRYPT_OID_FUNC_ENTRY Value;
    }

    internal static class PCRYPT_OID_FUNC_ENTRY
    {
        public static _CRYPT_OID_FUNC_ENTRY Value;
    }

    internal static class CERT_STORE_PROV_INFO
    {
        public static _CERT_STORE_PROV_INFO Value;
    }

    internal static class PfnCertEnumSystemStore
    {
        public static PFN_CERT_ENUM_SYSTEM_STORE Value;
    }

    internal static class PCRL_ENTRY
    {
        public static CRL_ENTRY Value;
    }

    internal static class PCTL_INFO
    {
        public static CTL_INFO Value;
    }

    internal static class PCRL_INFO
    {
        public static CRL_INFO Value;
    }

    internal static class PCRL_CONTEXT
    {
        public static CRL_CONTEXT Value;
    }

    /// <summary>
    /// PCRL_CONTEXT and PCCRL_CONTEXT both hold CRL_CONTEXT in separate fields.
    /// </summary>
    internal static class PCCRL_CONTEXT
    {
        public static CRL_CONTEXT Value;
    }

    internal static class CCERT_STORE_PROV_FIND_INFO
    {
        public static CERT_STORE_PROV_FIND_INFO Value;
    }

    internal static class GUID
    {
        public static _GUID Value;
    }

    /// <summary>
    /// The field is declared uint rather than IntPtr, so it stays 32 bits wide even in a 64-bit
    /// process, unlike the other handle classes here.
    /// </summary>
    internal static class HKEY
    {
        public static uint Value;
    }

    /// <summary>
    /// Because the field is an IntPtr, it is 4 bytes in a 32-bit process and 8 bytes in a 64-bit
    /// one.
    /// </summary>
    internal static class ULONG_PTR
    {
        public static System.IntPtr Value;
    }

    /// <summary>
    /// The five NCRYPT handle classes are all IntPtr slots that start at IntPtr.Zero.
    /// </summary>
    internal static class NCRYPT_HANDLE
    {
        public static System.IntPtr Value;
    }

    internal static class NCRYPT_PROV_HANDLE
    {
        public static System.IntPtr Value;
    }

    internal static class NCRYPT_KEY_HANDLE
    {
        public static System.IntPtr Value;
    }

    internal static class NCRYPT_HASH_HANDLE
    {
        public static System.IntPtr Value;
    }

    internal static class NCRYPT_SECRET_HANDLE
    {
        public static System.IntPtr Value;
    }

    /// <summary>
    /// This is unsigned, while SBSSPI.SECURITY_STATUS is a signed int. For example, the bits
    /// 0x80000000 read as 2147483648 here but as -2147483648 there. Code importing both namespaces
    /// must qualify the name.
    /// </summary>
    internal static class SECURITY_STATUS
    {
        public static uint Value;
    }
}
