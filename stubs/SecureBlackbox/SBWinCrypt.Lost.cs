// Replacement for the Windows CryptoAPI declarations lost from SBWinCrypt: the structures the
// code marshals (blob, certificate/CRL/CTL records, provider and OID-function records, the
// certificate view dialog parameters), the store enumeration callbacks, the delegate types of the
// cryptui/ncrypt exports resolved at run time, and the resolver itself. These are Windows'
// crypt32/advapi32/ncrypt/cryptui interfaces; where those libraries do not exist the first call
// fails (DllNotFoundException from kernel32, or a zero export address, which the wrappers report).
using System;
using System.Runtime.InteropServices;

namespace SBWinCrypt
{
[StructLayout(LayoutKind.Sequential)]
public struct CRYPTOAPI_BLOB
{
	public uint cbData;
	public IntPtr pbData;
}

[StructLayout(LayoutKind.Sequential)]
public struct CRYPT_ALGORITHM_IDENTIFIER
{
	public IntPtr pszObjId;
	public CRYPTOAPI_BLOB Parameters;
}

[StructLayout(LayoutKind.Sequential)]
public struct CRYPT_BIT_BLOB
{
	public uint cbData;
	public IntPtr pbData;
	public uint cUnusedBits;
}

[StructLayout(LayoutKind.Sequential)]
public struct CERT_PUBLIC_KEY_INFO
{
	public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
	public CRYPT_BIT_BLOB PublicKey;
}

[StructLayout(LayoutKind.Sequential)]
public struct CERT_EXTENSION
{
	public IntPtr pszObjId;
	public int fCritical;
	public CRYPTOAPI_BLOB Value;
}

[StructLayout(LayoutKind.Sequential)]
public class CERT_CONTEXT
{
	public uint dwCertEncodingType;
	public IntPtr pbCertEncoded;
	public uint cbCertEncoded;
	public IntPtr pCertInfo;
	public IntPtr hCertStore;
}

[StructLayout(LayoutKind.Sequential)]
public struct CRL_ENTRY
{
	public CRYPTOAPI_BLOB SerialNumber;
	public _FILETIME RevocationDate;
	public uint cExtension;
	public IntPtr rgExtension;
}

[StructLayout(LayoutKind.Sequential)]
public struct CRL_INFO
{
	public uint dwVersion;
	public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
	public CRYPTOAPI_BLOB Issuer;
	public _FILETIME ThisUpdate;
	public _FILETIME NextUpdate;
	public uint cCRLEntry;
	public IntPtr rgCRLEntry;
	public uint cExtension;
	public IntPtr rgExtension;
}

[StructLayout(LayoutKind.Sequential)]
public struct CRL_CONTEXT
{
	public uint dwCertEncodingType;
	public IntPtr pbCrlEncoded;
	public uint cbCrlEncoded;
	public IntPtr pCrlInfo;
	public IntPtr hCertStore;
}

[StructLayout(LayoutKind.Sequential)]
public struct CTL_INFO
{
	public uint dwVersion;
	public uint cUsageIdentifier;
	public IntPtr rgpszUsageIdentifier;
	public CRYPTOAPI_BLOB ListIdentifier;
	public CRYPTOAPI_BLOB SequenceNumber;
	public _FILETIME ThisUpdate;
	public _FILETIME NextUpdate;
	public CRYPT_ALGORITHM_IDENTIFIER SubjectAlgorithm;
	public uint cCTLEntry;
	public IntPtr rgCTLEntry;
	public uint cExtension;
	public IntPtr rgExtension;
}

[StructLayout(LayoutKind.Sequential)]
public struct _CRYPT_ATTRIBUTE
{
	public IntPtr pszObjId;
	public uint cValue;
	public IntPtr rgValue;
}

[StructLayout(LayoutKind.Sequential)]
public struct _CRYPT_KEY_PROV_INFO
{
	[MarshalAs(UnmanagedType.LPWStr)] public string pwszContainerName;
	[MarshalAs(UnmanagedType.LPWStr)] public string pwszProvName;
	public uint dwProvType;
	public uint dwFlags;
	public uint cProvParam;
	public IntPtr rgProvParam;
	public uint dwKeySpec;
}

[StructLayout(LayoutKind.Sequential)]
public struct _CRYPT_SIGN_MESSAGE_PARA
{
	public uint cbSize;
	public uint dwMsgEncodingType;
	public IntPtr pSigningCert;
	public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
	public IntPtr pvHashAuxInfo;
	public uint cMsgCert;
	public IntPtr rgpMsgCert;
	public uint cMsgCrl;
	public IntPtr rgpMsgCrl;
	public uint cAuthAttr;
	public IntPtr rgAuthAttr;
	public uint cUnauthAttr;
	public IntPtr rgUnauthAttr;
	public uint dwFlags;
	public uint dwInnerContentType;
}

[StructLayout(LayoutKind.Sequential)]
public struct _CRYPT_DECRYPT_MESSAGE_PARA
{
	public uint cbSize;
	public uint dwMsgAndCertEncodingType;
	public uint cCertStore;
	public IntPtr rghCertStore;
}

[StructLayout(LayoutKind.Sequential)]
public struct _PROV_ENUMALGS
{
	public uint aiAlgid;
	public uint dwBitLen;
	public uint dwNameLen;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)] public byte[] szName;
}

[StructLayout(LayoutKind.Sequential)]
public struct _CRYPT_OID_FUNC_ENTRY
{
	public IntPtr pszOID;
	public IntPtr pvFuncAddr;
}

[StructLayout(LayoutKind.Sequential)]
public struct _CERT_STORE_PROV_INFO
{
	public uint cbSize;
	public uint cStoreProvFunc;
	public IntPtr rgpvStoreProvFunc;
	public IntPtr hStoreProv;
	public uint dwStoreProvFlags;
	public IntPtr hStoreProvFuncAddr2;
}

[StructLayout(LayoutKind.Sequential)]
public struct CERT_STORE_PROV_FIND_INFO
{
	public uint cbSize;
	public uint dwMsgAndCertEncodingType;
	public uint dwFindFlags;
	public uint dwFindType;
	public IntPtr pvFindPara;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public class CRYPTUI_VIEWCERTIFICATE_STRUCT
{
	public uint dwSize;
	public IntPtr hwndParent;
	public int dwFlags;
	public string szTitle;
	public IntPtr pCertContext;
	public IntPtr rgszPurposes;
	public int cPurposes;
	public IntPtr Union;
	public int fpCryptProviderDataTrustedUsage;
	public int idxSigner;
	public int idxCert;
	public int fCounterSigner;
	public int idxCounterSigner;
	public int cStores;
	public IntPtr rghStores;
	public int cPropSheetPages;
	public IntPtr rgPropSheetPages;
	public int nStartPage;
}

[UnmanagedFunctionPointer(CallingConvention.Winapi)]
public delegate uint PFN_CERT_ENUM_SYSTEM_STORE(IntPtr pvSystemStore, uint dwFlags, IntPtr pStoreInfo, IntPtr pvReserved, IntPtr pvArg);

[UnmanagedFunctionPointer(CallingConvention.Winapi)]
public delegate uint PFN_CERT_ENUM_PHYSICAL_STORE(IntPtr pvSystemStore, uint dwFlags, IntPtr pwszStoreName, IntPtr pStoreInfo, IntPtr pvReserved, IntPtr pvArg);

internal delegate uint TSBCryptUIDlgViewCertificate(IntPtr pCertViewInfo, ref uint pfPropertiesChanged);
internal delegate IntPtr TSBCryptUIDlgSelectCertificate(IntPtr pcsc);
internal delegate uint TSBCryptUIWizImport(uint dwFlags, IntPtr hwndParent, IntPtr pwszWizardTitle, IntPtr pImportSrc, IntPtr hDestCertStore);
internal delegate uint TSBNCryptCreatePersistedKey(IntPtr hProvider, ref IntPtr phKey, [MarshalAs(UnmanagedType.LPWStr)] string pszAlgId, [MarshalAs(UnmanagedType.LPWStr)] string pszKeyName, uint dwLegacyKeySpec, uint dwFlags);
internal delegate uint TSBNCryptDecrypt(IntPtr hKey, IntPtr pbInput, uint cbInput, IntPtr pPaddingInfo, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags);
internal delegate uint TSBNCryptDeleteKey(IntPtr hKey, uint dwFlags);
internal delegate uint TSBNCryptDeriveKey(IntPtr hSharedSecret, [MarshalAs(UnmanagedType.LPWStr)] string pwszKDF, IntPtr pParameterList, IntPtr pbDerivedKey, uint cbDerivedKey, ref uint pcbResult, uint dwFlags);
internal delegate uint TSBNCryptEncrypt(IntPtr hKey, IntPtr pbInput, uint cbInput, IntPtr pPaddingInfo, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags);
internal delegate uint TSBNCryptEnumAlgorithms(IntPtr hProvider, uint dwAlgOperations, ref uint pdwAlgCount, IntPtr ppAlgList, uint dwFlags);
internal delegate uint TSBNCryptEnumKeys(IntPtr hProvider, [MarshalAs(UnmanagedType.LPWStr)] string pszScope, IntPtr ppKeyName, IntPtr ppEnumState, uint dwFlags);
internal delegate uint TSBNCryptEnumStorageProviders(ref uint pdwProviderCount, IntPtr ppProviderList, uint dwFlags);
internal delegate uint TSBNCryptExportKey(IntPtr hKey, IntPtr hExportKey, [MarshalAs(UnmanagedType.LPWStr)] string pszBlobType, IntPtr pParameterList, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags);
internal delegate uint TSBNCryptFinalizeKey(IntPtr hKey, uint dwFlags);
internal delegate uint TSBNCryptFreeBuffer(IntPtr pvInput);
internal delegate uint TSBNCryptFreeObject(IntPtr hObject);
internal delegate uint TSBNCryptGetProperty(IntPtr hObject, [MarshalAs(UnmanagedType.LPWStr)] string pszProperty, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags);
internal delegate uint TSBNCryptImportKey(IntPtr hProvider, IntPtr hImportKey, [MarshalAs(UnmanagedType.LPWStr)] string pszBlobType, IntPtr pParameterList, ref IntPtr phKey, IntPtr pbData, uint cbData, uint dwFlags);
internal delegate uint TSBNCryptIsAlgSupported(IntPtr hProvider, [MarshalAs(UnmanagedType.LPWStr)] string pszAlgId, uint dwFlags);
internal delegate uint TSBNCryptIsKeyHandle(IntPtr hKey);
internal delegate uint TSBNCryptKeyDerivation(IntPtr hProvider, IntPtr hKey, [MarshalAs(UnmanagedType.LPWStr)] string pswzDerivedKeyAlg, uint cbDerivedKeyLength, IntPtr pParameterList, ref IntPtr phDerivedKey, uint dwFlags);
internal delegate uint TSBNCryptNotifyChangeKey(IntPtr hProvider, IntPtr phEvent, uint dwFlags);
internal delegate uint TSBNCryptOpenKey(IntPtr hProvider, ref IntPtr phKey, [MarshalAs(UnmanagedType.LPWStr)] string pszKeyName, uint dwLegacyKeySpec, uint dwFlags);

public partial class __Global
{
	/// <summary>
	/// Resolves Name in Module into Address the first time; a missing module or export leaves it
	/// IntPtr.Zero, which each wrapper reports as failure.
	/// </summary>
	[System.Security.SecurityCritical]
	internal static void GetProcedureAddress(ref IntPtr Address, string Module, string Name)
	{
		if (Address != IntPtr.Zero)
			return;
		IntPtr Handle = GetModuleHandle(Module);
		if (Handle == IntPtr.Zero)
			Handle = LoadLibrary(Module);
		if (Handle != IntPtr.Zero)
			Address = GetProcAddress(Handle, Name);
	}
}
}
