/*
 * Declares one partial, COM-visible static surface over the platform crypto libraries: numeric and
 * string constants, direct P/Invoke imports for crypt32 and advapi32, and run-time-bound wrappers
 * for cryptui and ncrypt entry points. The constants are built by shifting and OR-ing small ids
 * into bit fields, and are then passed as the flag, type, find-type, algorithm and provider
 * arguments of the imports. Each run-time-bound wrapper first passes its own static IntPtr field
 * by ref to GetProcedureAddress with a library and export name. It returns a fixed fallback value
 * when that field is still zero. Otherwise it turns the address into a delegate with
 * Marshal.GetDelegateForFunctionPointer and calls it. The only shared mutable state is those
 * static pointer fields; RegOpenKeyEx is the one hand-written wrapper over a private import.
 */
using System;

namespace SBWinCrypt
{
  using System;
  using System.Runtime.InteropServices;

  #region Classes

  /// <summary>
  ///		Glogbal Class with constans and methods
  /// </summary>
  [ComVisible(true)]
  public partial class __Global
  {
  	
  	#region Constants

  	/// <summary>
  	///		Constant adds the encoded certificate to the store unless a matching certificate already exists in the store
  	/// </summary>
  	public const int CERT_STORE_ADD_NEW = 1;

  	/// <summary>
  	///		Constant adds the encoded certificate to the store, replacing an existing matching certificate
  	/// </summary>
  	public const int CERT_STORE_ADD_REPLACE_EXISTING = 3;

  	/// <summary>
  	///		Constant adds the encoded certificate to the store without performing a check for an identical certificate already in the store. This value can cause duplicate certificates to be in the same store. Valid only for a certificate context
  	/// </summary>
  	public const int CERT_STORE_ADD_ALWAYS = 4;

  	/// <summary>
  	///		Opens the store for read only access
  	/// </summary>
  	public const int CERT_STORE_READONLY_FLAG = 0x8000;

  	/// <summary>
  	/// Defines a type of certificate encoding
  	/// </summary>
  	public const int CRYPT_ASN_ENCODING = 0x00000001;

  	/// <summary>
  	/// Defines a type of certificate encoding
  	/// </summary>
  	public const int CRYPT_NDR_ENCODING = 0x00000002;

  	/// <summary>
  	/// Error
  	/// </summary>
  	public const uint CRYPT_E_UNKNOWN_ALGO = (uint)0x80091002L;

  	/// <summary>
  	/// Error
  	/// </summary>
  	public const uint CRYPT_E_EXISTS = (uint)0x80092005L;

  	/// <summary>
  	/// Defines a type of certificate encoding
  	/// </summary>
  	public const int X509_ASN_ENCODING = 0x00000001;

  	/// <summary>
  	/// Defines a type of certificate encoding
  	/// </summary>
  	public const int X509_NDR_ENCODING = 0x00000002;

  	/// <summary>
  	/// Defines a type of certificate encoding
  	/// </summary>
  	public const int PKCS_7_ASN_ENCODING = 0x00010000;

  	/// <summary>
  	/// Defines a type of certificate encoding
  	/// </summary>
  	public const int PKCS_7_NDR_ENCODING = 0x00020000;


  	/// <summary>
  	/// CERT_INFO_* values 1 to 11 select one certificate field. The find types below OR them into
  	/// the low bits, so a find type carries both a comparison kind and the field it applies to.
  	/// </summary>
  	public const int CERT_INFO_VERSION_FLAG = 1;

  	public const int CERT_INFO_SERIAL_NUMBER_FLAG = 2;

  	public const int CERT_INFO_SIGNATURE_ALGORITHM_FLAG = 3;

  	public const int CERT_INFO_ISSUER_FLAG = 4;

  	public const int CERT_INFO_NOT_BEFORE_FLAG = 5;

  	public const int CERT_INFO_NOT_AFTER_FLAG = 6;

  	public const int CERT_INFO_SUBJECT_FLAG = 7;

  	public const int CERT_INFO_SUBJECT_PUBLIC_KEY_INFO_FLAG = 8;

  	public const int CERT_INFO_ISSUER_UNIQUE_ID_FLAG = 9;

  	public const int CERT_INFO_SUBJECT_UNIQUE_ID_FLAG = 10;

  	public const int CERT_INFO_EXTENSION_FLAG = 11;


  	//
  	// Argument values for the dwCertFindType parameter.
  	//
  	public const int CERT_COMPARE_SHIFT = 16;

  	/// <summary>
  	/// CERT_COMPARE_* values are comparison kinds. They never go to a call directly here; each one
  	/// is shifted left by CERT_COMPARE_SHIFT (16) to form a CERT_FIND_* value, for example 1
  	/// becomes 0x10000.
  	/// </summary>
  	public const int CERT_COMPARE_ANY = 0;

  	public const int CERT_COMPARE_SHA1_HASH = 1;

  	public const int CERT_COMPARE_NAME = 2;

  	public const int CERT_COMPARE_ATTR = 3;

  	public const int CERT_COMPARE_MD5_HASH = 4;

  	public const int CERT_COMPARE_PROPERTY = 5;

  	public const int CERT_COMPARE_PUBLIC_KEY = 6;

  	/// <summary>
  	/// CERT_COMPARE_HASH is an alias and equals CERT_COMPARE_SHA1_HASH (1), so the SHA-1 and
  	/// generic hash compare kinds cannot be told apart by value.
  	/// </summary>
  	public const int CERT_COMPARE_HASH = CERT_COMPARE_SHA1_HASH;

  	public const int CERT_COMPARE_NAME_STR_A = 7;

  	public const int CERT_COMPARE_NAME_STR_W = 8;

  	public const int CERT_COMPARE_KEY_SPEC = 9;

  	public const int CERT_COMPARE_ENHKEY_USAGE = 10;
  	/// <summary>
  	/// CERT_COMPARE_CTL_USAGE is an alias of the enhanced key usage kind (10), so both names
  	/// produce the same find type after shifting.
  	/// </summary>
  	public const int CERT_COMPARE_CTL_USAGE = CERT_COMPARE_ENHKEY_USAGE;


  	/// <summary>
  	/// CERT_FIND_ANY is 0: no comparison kind and no field bits, so it matches every certificate,
  	/// which makes it usable as a plain walk over a store.
  	/// </summary>
  	public const int CERT_FIND_ANY = 0;

  	/// <summary>
  	/// Worked value: 1 &lt;&lt; 16 = 0x10000. No CERT_INFO field bits are ORed in, because a hash
  	/// compare covers the whole certificate and not one field.
  	/// </summary>
  	public const int CERT_FIND_SHA1_HASH = (CERT_COMPARE_SHA1_HASH << CERT_COMPARE_SHIFT);

  	/// <summary>
  	/// Worked value: 4 &lt;&lt; 16 = 0x40000. CERT_FIND_HASH below aliases the SHA-1 form, not this
  	/// one.
  	/// </summary>
  	public const int CERT_FIND_MD5_HASH = (CERT_COMPARE_MD5_HASH << CERT_COMPARE_SHIFT);

  	public const int CERT_FIND_HASH = CERT_FIND_SHA1_HASH;

  	/// <summary>
  	/// Worked values: 5 &lt;&lt; 16 = 0x50000 for the property find, and 6 &lt;&lt; 16 = 0x60000
  	/// for the public key find on the next constant.
  	/// </summary>
  	public const int CERT_FIND_PROPERTY = (CERT_COMPARE_PROPERTY << CERT_COMPARE_SHIFT);

  	public const int CERT_FIND_PUBLIC_KEY = (CERT_COMPARE_PUBLIC_KEY << CERT_COMPARE_SHIFT);

  	/// <summary>
  	/// Shift binds tighter than |, so this is (2 &lt;&lt; 16) | 7 = 0x20007. The issuer form uses
  	/// field 4 and gives 0x20004; only the low field bits differ between the two.
  	/// </summary>
  	public const int CERT_FIND_SUBJECT_NAME = (CERT_COMPARE_NAME << CERT_COMPARE_SHIFT | CERT_INFO_SUBJECT_FLAG);

  	/// <summary>
  	/// Worked value: (3 &lt;&lt; 16) | 7 = 0x30007. The issuer attribute form gives (3 &lt;&lt; 16)
  	/// | 4 = 0x30004.
  	/// </summary>
  	public const int CERT_FIND_SUBJECT_ATTR = (CERT_COMPARE_ATTR << CERT_COMPARE_SHIFT | CERT_INFO_SUBJECT_FLAG);

  	public const int CERT_FIND_ISSUER_NAME = (CERT_COMPARE_NAME << CERT_COMPARE_SHIFT | CERT_INFO_ISSUER_FLAG);

  	public const int CERT_FIND_ISSUER_ATTR = (CERT_COMPARE_ATTR << CERT_COMPARE_SHIFT | CERT_INFO_ISSUER_FLAG);

  	/// <summary>
  	/// The string finds use compare kinds 7 and 8. The subject A form is (7 &lt;&lt; 16) | 7 =
  	/// 0x70007, and the W form is (8 &lt;&lt; 16) | 7 = 0x80007.
  	/// </summary>
  	public const int CERT_FIND_SUBJECT_STR_A = (CERT_COMPARE_NAME_STR_A << CERT_COMPARE_SHIFT | CERT_INFO_SUBJECT_FLAG);

  	public const int CERT_FIND_SUBJECT_STR_W = (CERT_COMPARE_NAME_STR_W << CERT_COMPARE_SHIFT | CERT_INFO_SUBJECT_FLAG);

  	/// <summary>
  	/// The unsuffixed subject string find is the W (wide-character) value 0x80007. A caller passing
  	/// it must point pvFindPara at a UTF-16 string, not an ANSI one.
  	/// </summary>
  	public const int CERT_FIND_SUBJECT_STR = CERT_FIND_SUBJECT_STR_W;

  	public const int CERT_FIND_ISSUER_STR_A = (CERT_COMPARE_NAME_STR_A << CERT_COMPARE_SHIFT | CERT_INFO_ISSUER_FLAG);

  	/// <summary>
  	/// Worked value: (8 &lt;&lt; 16) | 4 = 0x80004. The unsuffixed CERT_FIND_ISSUER_STR on the next
  	/// constant also resolves to this wide form.
  	/// </summary>
  	public const int CERT_FIND_ISSUER_STR_W = (CERT_COMPARE_NAME_STR_W << CERT_COMPARE_SHIFT | CERT_INFO_ISSUER_FLAG);

  	public const int CERT_FIND_ISSUER_STR = CERT_FIND_ISSUER_STR_W;

  	/// <summary>
  	/// Worked value: 9 &lt;&lt; 16 = 0x90000. No field bits are ORed in, as with the other
  	/// whole-certificate finds.
  	/// </summary>
  	public const int CERT_FIND_KEY_SPEC = (CERT_COMPARE_KEY_SPEC << CERT_COMPARE_SHIFT);

  	/// <summary>
  	/// Worked value: 10 &lt;&lt; 16 = 0xA0000. CERT_FIND_CTL_USAGE aliases it, so both names select
  	/// the same find.
  	/// </summary>
  	public const int CERT_FIND_ENHKEY_USAGE = (CERT_COMPARE_ENHKEY_USAGE << CERT_COMPARE_SHIFT);
  	public const int CERT_FIND_CTL_USAGE = CERT_FIND_ENHKEY_USAGE;


  	//
  	// Macros to get/set the System Store Location
  	//
  	public const int CERT_SYSTEM_STORE_LOCATION_MASK = 0x00FF0000;

  	/// <summary>
  	/// The location id sits in bits 16 to 23, which is what mask 0x00FF0000 and shift 16 describe.
  	/// The id is read back as (dwFlags &amp; MASK) &gt;&gt; SHIFT; for example, 0x2C000 gives 2.
  	/// </summary>
  	public const int CERT_SYSTEM_STORE_LOCATION_SHIFT = 16;


  	//
  	// System Store Locations (CERT_SYSTEM_STORE_RELOCATE_FLAG)
  	//
  	// NOTE, END of new SYSTEM STORE LOCATIONS
  	//
  	// NOTE: The old style of specifying the System Store Location was to
  	// SET the appropriate value into the high WORD of the dwFlags.
  	//
  	// EXAMPLE: dwFlags = CERT_SYSTEM_STORE_CURRENT_SERVICE;
  	//
  	public const int CERT_SYSTEM_STORE_CURRENT_USER_ID = 1;

  	/// <summary>
  	/// These *_ID values are only the small location numbers. The CERT_SYSTEM_STORE_* flags that
  	/// follow shift each one by 16, so LOCAL_MACHINE_ID 2 becomes 0x20000.
  	/// </summary>
  	public const int CERT_SYSTEM_STORE_LOCAL_MACHINE_ID = 2;

  	public const int CERT_SYSTEM_STORE_CURRENT_SERVICE_ID = 4;

  	public const int CERT_SYSTEM_STORE_SERVICES_ID = 5;

  	public const int CERT_SYSTEM_STORE_USERS_ID = 6;

  	public const int CERT_SYSTEM_STORE_CURRENT_USER_GROUP_POLICY_ID = 7;

  	public const int CERT_SYSTEM_STORE_LOCAL_MACHINE_GROUP_POLICY_ID = 8;

  	public const int CERT_SYSTEM_STORE_LOCAL_MACHINE_ENTERPRISE_ID = 9;

  	// CurrentUser store
  	public const int CERT_SYSTEM_STORE_CURRENT_USER = CERT_SYSTEM_STORE_CURRENT_USER_ID << CERT_SYSTEM_STORE_LOCATION_SHIFT;

  	// LocalMachine store
  	public const int CERT_SYSTEM_STORE_LOCAL_MACHINE = CERT_SYSTEM_STORE_LOCAL_MACHINE_ID << CERT_SYSTEM_STORE_LOCATION_SHIFT;

  	// CurrentService store - Only available on Windows XP or later
  	public const int CERT_SYSTEM_STORE_CURRENT_SERVICE = CERT_SYSTEM_STORE_CURRENT_SERVICE_ID << CERT_SYSTEM_STORE_LOCATION_SHIFT;

  	// Services store
  	public const int CERT_SYSTEM_STORE_SERVICES = CERT_SYSTEM_STORE_SERVICES_ID << CERT_SYSTEM_STORE_LOCATION_SHIFT;

  	// Users store
  	public const int CERT_SYSTEM_STORE_USERS = CERT_SYSTEM_STORE_USERS_ID << CERT_SYSTEM_STORE_LOCATION_SHIFT;

  	// CurrentUserGroupPolicy store
  	public const int CERT_SYSTEM_STORE_CURRENT_USER_GROUP_POLICY = CERT_SYSTEM_STORE_CURRENT_USER_GROUP_POLICY_ID << CERT_SYSTEM_STORE_LOCATION_SHIFT;

  	// LocalMachineEnterprise store.
  	//
  	// NOTE: The LocalMachineEnterprise store is a read-only store that are physically
  	// stored in the registry and are replicated via Active Directory.
  	public const int CERT_SYSTEM_STORE_LOCAL_MACHINE_ENTERPRISE = CERT_SYSTEM_STORE_LOCAL_MACHINE_ENTERPRISE_ID << CERT_SYSTEM_STORE_LOCATION_SHIFT;

  	// LocalMachineGroupPolicy store
  	public const int CERT_SYSTEM_STORE_LOCAL_MACHINE_GROUP_POLICY = CERT_SYSTEM_STORE_LOCAL_MACHINE_GROUP_POLICY_ID << CERT_SYSTEM_STORE_LOCATION_SHIFT;


  	// OpenStore dwFlags
  	public const int CERT_STORE_OPEN_EXISTING_FLAG = 0x00004000;

  	/// <summary>
  	/// Open flags, the read-only flag and the shifted location occupy separate bits and are ORed
  	/// together. For example, LOCAL_MACHINE 0x20000 | READONLY 0x8000 | OPEN_EXISTING 0x4000 =
  	/// 0x2C000.
  	/// </summary>
  	public const int CERT_STORE_CREATE_NEW_FLAG = 0x00002000;

  	// DeleteStore flags
  	public const int CERT_STORE_DELETE_FLAG = 0x00000010;


  	/// <summary>
  	/// Named store providers are passed as the first argument of CertOpenStore, which marshals it
  	/// as an ANSI string. The integer provider ids further down need CertOpenStore2 instead.
  	/// </summary>
  	public const string sz_CERT_STORE_PROV_PHYSICAL = "Physical";

  	public const string sz_CERT_STORE_PROV_LDAP_W = "Ldap";

  	/// <summary>
  	/// The LDAP name is an alias of the _W string, so both names pass the identical text.
  	/// </summary>
  	public const string sz_CERT_STORE_PROV_LDAP = sz_CERT_STORE_PROV_LDAP_W;

  	public const string sz_CERT_STORE_PROV_REG = "Reg";

  	public const string sz_CERT_STORE_PROV_SYSTEM = "System";

  	public const string sz_CERT_STORE_PROV_MEMORY = "Memory";

  	/// <summary>
  	/// This function-set name is for the pszFuncName parameters of the OID function imports below,
  	/// which marshal it as an ANSI string.
  	/// </summary>
  	public const string CRYPT_OID_OPEN_STORE_PROV_FUNC = "CertDllOpenStoreProv";


  	/// <summary>
  	/// This is the integer form of the physical store provider. Integer providers are passed as a
  	/// pointer-sized value through CertOpenStore2, for example new IntPtr(14).
  	/// </summary>
  	public const int CERT_STORE_PROV_PHYSICAL = 14;


  	/// <summary>
  	/// Property ids are for the dwPropId parameter of CertGetCertificateContextProperty and
  	/// CertSetCertificateContextProperty. The meaning of pvData depends on the id chosen.
  	/// </summary>
  	public const int CERT_KEY_PROV_INFO_PROP_ID = 2;

  	public const int CERT_KEY_CONTEXT_PROP_ID = 5;

  	public const int CERT_KEY_SPEC_PROP_ID = 6;

  	public const int CERT_FRIENDLY_NAME_PROP_ID = 11;

  	public const int CERT_NCRYPT_KEY_HANDLE_TRANSFER_PROP_ID = 99;




  	/// <summary>
  	/// Key spec values are for CryptGetUserKey dwKeySpec and for CryptSignHash; AT_SIGNATURE (2)
  	/// selects the signing key pair of the container.
  	/// </summary>
  	public const int AT_KEYEXCHANGE = 1;

  	public const int AT_SIGNATURE = 2;

  	/// <summary>
  	/// Blob type values are for the dwBlobType parameter of CryptExportKey; CryptImportKey reads
  	/// the type from the blob itself.
  	/// </summary>
  	public const int PUBLICKEYBLOB = 6;

  	public const int PRIVATEKEYBLOB = 7;

  	public const int PLAINTEXTKEYBLOB = 8;

  	/// <summary>
  	/// CRYPT_SILENT is 64 (0x40). The message-level silent flag reuses that exact bit, so both
  	/// names set the same flag.
  	/// </summary>
  	public const int CRYPT_SILENT = 64;

  	public const int CRYPT_MESSAGE_SILENT_KEYSET_FLAG = CRYPT_SILENT;



  	/// <summary>
  	/// A dotted-decimal OID string, used as text wherever an algorithm OID is expected.
  	/// </summary>
  	public const string szOID_RSA_MD5 = "1.2.840.113549.2.5";

  	public const int CRYPT_MODE_CBC = 1;

  	public const int CRYPT_MODE_ECB = 2;

  	public const int CRYPT_MODE_OFB = 3;

  	public const int CRYPT_MODE_CFB = 4;

  	public const int CRYPT_MODE_CTS = 5;


  	//
  	// Algorithm Classes (GET_ALG_CLASS)
  	//
  	public const int ALG_CLASS_HASH = (4 << 13);

  	/// <summary>
  	/// The algorithm class sits at bit 13 and up. Worked values: key exchange is 5 &lt;&lt; 13 =
  	/// 0xA000, and the hash class (4 &lt;&lt; 13) is 0x8000.
  	/// </summary>
  	public const int ALG_CLASS_KEY_EXCHANGE = (5 << 13);

  	/// <summary>
  	/// Worked values: signature is 1 &lt;&lt; 13 = 0x2000, and message encrypt on the next constant
  	/// is 2 &lt;&lt; 13 = 0x4000.
  	/// </summary>
  	public const int ALG_CLASS_SIGNATURE = (1 << 13);

  	public const int ALG_CLASS_MSG_ENCRYPT = (2 << 13);


  	//
  	// Algorithm types (GET_ALG_TYPE)
  	//
  	public const int ALG_TYPE_ANY = (0);

  	/// <summary>
  	/// The algorithm type sits at bit 9 and up, below the class. Worked values: DH is 5 &lt;&lt; 9
  	/// = 0xA00, DSS is 0x200, RSA is 0x400 and the secure channel type is 0xC00.
  	/// </summary>
  	public const int ALG_TYPE_DH = (5 << 9);

  	public const int ALG_TYPE_DSS = (1 << 9);

  	public const int ALG_TYPE_RSA = (2 << 9);

  	public const int ALG_TYPE_SECURECHANNEL = (6 << 9);

  	/// <summary>
  	/// Worked value: 7 &lt;&lt; 9 = 0xE00, the largest type value used in this file.
  	/// </summary>
  	public const int ALG_TYPE_GR3410 = (7 << 9);



  	//
  	// Generic sub-ids
  	//
  	public const int ALG_SID_SSL3SHAMD5 = 8;

  	/// <summary>
  	/// Sub-ids fill the bits below bit 9 and are reused across classes. The same number only means
  	/// a specific algorithm once it is combined with a class and a type.
  	/// </summary>
  	public const int ALG_SID_SHA1 = 4;

  	public const int ALG_SID_MD2 = 1;

  	public const int ALG_SID_MD4 = 2;

  	public const int ALG_SID_MD5 = 3;

  	public const int ALG_SID_MAC = 5;

  	//
  	// Secure Channel algorithms
  	//
  	public const int CALG_SSL3_SHAMD5 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_SSL3SHAMD5);

  	//
  	// Hash algorithms
  	//
  	public const int CALG_SHA1 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_SHA1);

  	/// <summary>
  	/// Worked value: 0x8000 | 0 | 5 = 0x8005. Every hash id in this group is 0x8000 plus its
  	/// sub-id.
  	/// </summary>
  	public const int CALG_MAC = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_MAC);

  	public const int CALG_MD2 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_MD2);

  	public const int CALG_MD4 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_MD4);

  	/// <summary>
  	/// Worked values: MD5 is 0x8000 | 3 = 0x8003; SHA1 is 0x8004, MD2 is 0x8001 and MD4 is 0x8002.
  	/// </summary>
  	public const int CALG_MD5 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_MD5);

  	/// <summary>
  	/// Sub-id 14 appears both as ALG_SID_AES_128 and as ALG_SID_SHA_512. The full ids still differ:
  	/// CALG_AES_128 is 0x660E, while CALG_SHA_512 is 0x800E.
  	/// </summary>
  	public const int ALG_SID_AES = 17;

  	public const int ALG_SID_AES_128 = 14;

  	public const int ALG_SID_AES_192 = 15;

  	public const int ALG_SID_AES_256 = 16;

  	public const int ALG_SID_SHA_256 = 12;

  	public const int ALG_SID_SHA_384 = 13;

  	public const int ALG_SID_SHA_512 = 14;

  	public const int ALG_SID_DH_EPHEM = 2;

  	public const int ALG_SID_DSS_ANY = 0;

  	public const int ALG_SID_RSA_ANY = 0;

  	/// <summary>
  	/// ALG_SID_SHA aliases ALG_SID_SHA1 (4), so CALG_SHA and CALG_SHA1 end up equal.
  	/// </summary>
  	public const int ALG_SID_SHA = ALG_SID_SHA1;

  	public const int ALG_SID_ANY = 0;

  	public const int ALG_SID_3DES_112 = 9;

  	public const int ALG_SID_DESX = 4;

  	public const int ALG_SID_SEAL = 2;

  	public const int ALG_SID_DH_SANDF = 1;

  	public const int ALG_SID_AGREED_KEY_ANY = 3;

  	public const int ALG_SID_KEA = 4;

  	public const int ALG_SID_SKIPJACK = 10;

  	public const int ALG_SID_TEK = 11;

  	public const int ALG_SID_CYLINK_MEK = 12;

  	public const int ALG_SID_SSL3_MASTER = 1;

  	public const int ALG_SID_SCHANNEL_MASTER_HASH = 2;

  	public const int ALG_SID_SCHANNEL_MAC_KEY = 3;

  	public const int ALG_SID_SCHANNEL_ENC_KEY = 7;

  	public const int ALG_SID_PCT1_MASTER = 4;

  	public const int ALG_SID_SSL2_MASTER = 5;

  	public const int ALG_SID_TLS1_MASTER = 6;

  	public const int ALG_SID_RC5 = 13;

  	public const int ALG_SID_HMAC = 9;

  	public const int ALG_SID_TLS1PRF = 10;

  	public const int ALG_SID_HASH_REPLACE_OWF = 11;

  	/// <summary>
  	/// Sub-id 30 is shared by three names. The class and type keep the results apart: CALG_GR3411
  	/// is 0x801E, CALG_GR3410 is 0x2E1E and CALG_G28147 is 0x661E.
  	/// </summary>
  	public const int ALG_SID_GR3411 = 30;

  	public const int ALG_SID_GR3410 = 30;

  	public const int ALG_SID_GR3410EL = 35;

  	public const int ALG_SID_G28147 = 30;

  	public const int ALG_SID_PRODIVERS = 38;

  	public const int ALG_SID_PRO_EXP = 31;

  	//
  	// Algorithm identifier definitions
  	//
  	public const short CALG_3DES = (short)((3 << 13) | (3 << 9) | 3);

  	/// <summary>
  	/// Block cipher ids use a literal class 3 &lt;&lt; 13 (0x6000) and type 3 &lt;&lt; 9 (0x600).
  	/// Worked values: CALG_AES is 0x6600 | 17 = 0x6611, and CALG_AES_256 is 0x6610.
  	/// </summary>
  	public const int CALG_AES = ((3 << 13) | (3 << 9) | ALG_SID_AES);

  	public const int CALG_AES_128 = ((3 << 13) | (3 << 9) | ALG_SID_AES_128);

  	public const int CALG_AES_192 = ((3 << 13) | (3 << 9) | ALG_SID_AES_192);

  	public const int CALG_AES_256 = ((3 << 13) | (3 << 9) | ALG_SID_AES_256);

  	/// <summary>
  	/// Worked values: CALG_SHA_256 is 0x800C, CALG_SHA_384 is 0x800D and CALG_SHA_512 is 0x800E.
  	/// </summary>
  	public const int CALG_SHA_256 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_SHA_256);

  	public const int CALG_SHA_384 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_SHA_384);

  	public const int CALG_SHA_512 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_SHA_512);

  	/// <summary>
  	/// Worked value: 0xA000 | 0xA00 | 2 = 0xAA02.
  	/// </summary>
  	public const int CALG_DH_EPHEM = (ALG_CLASS_KEY_EXCHANGE | ALG_TYPE_DH | ALG_SID_DH_EPHEM);

  	/// <summary>
  	/// Worked value: 0x2000 | 0x200 | 0 = 0x2200. A sub-id of 0 leaves only the class and type
  	/// bits.
  	/// </summary>
  	public const int CALG_DSS_SIGN = (ALG_CLASS_SIGNATURE | ALG_TYPE_DSS | ALG_SID_DSS_ANY);

  	/// <summary>
  	/// RSA key exchange is 0xA000 | 0x400 = 0xA400, and RSA signature is 0x2000 | 0x400 = 0x2400.
  	/// The two share type and sub-id, and only the class separates them.
  	/// </summary>
  	public const int CALG_RSA_KEYX = (ALG_CLASS_KEY_EXCHANGE | ALG_TYPE_RSA | ALG_SID_RSA_ANY);

  	public const int CALG_RSA_SIGN = (ALG_CLASS_SIGNATURE | ALG_TYPE_RSA | ALG_SID_RSA_ANY);

  	/// <summary>
  	/// CALG_SHA evaluates to 0x8004, the same value as CALG_SHA1.
  	/// </summary>
  	public const int CALG_SHA = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_SHA);

  	/// <summary>
  	/// Worked value: 0x2000 | 0 | 0 = 0x2000, the bare signature class.
  	/// </summary>
  	public const int CALG_NO_SIGN = (ALG_CLASS_SIGNATURE | ALG_TYPE_ANY | ALG_SID_ANY);

  	public const int CALG_3DES_112 = ((3 << 13) | (3 << 9) | ALG_SID_3DES_112);

  	public const int CALG_DESX = ((3 << 13) | (3 << 9) | ALG_SID_DESX);

  	/// <summary>
  	/// This id uses type 4 &lt;&lt; 9 (0x800) instead of 0x600: 0x6000 | 0x800 | 2 = 0x6802.
  	/// </summary>
  	public const int CALG_SEAL = ((3 << 13) | (4 << 9) | ALG_SID_SEAL);

  	public const int CALG_DH_SF = (ALG_CLASS_KEY_EXCHANGE | ALG_TYPE_DH | ALG_SID_DH_SANDF);

  	public const int CALG_AGREEDKEY_ANY = (ALG_CLASS_KEY_EXCHANGE | ALG_TYPE_DH | ALG_SID_AGREED_KEY_ANY);

  	public const int CALG_KEA_KEYX = (ALG_CLASS_KEY_EXCHANGE | ALG_TYPE_DH | ALG_SID_KEA);

  	/// <summary>
  	/// The MD5 sub-id is reused here in the key-exchange class: 0xA000 | 0 | 3 = 0xA003. That value
  	/// is distinct from CALG_MD5 (0x8003).
  	/// </summary>
  	public const int CALG_HUGHES_MD5 = (ALG_CLASS_KEY_EXCHANGE | ALG_TYPE_ANY | ALG_SID_MD5);

  	public const int CALG_SKIPJACK = ((3 << 13) | (3 << 9) | ALG_SID_SKIPJACK);

  	public const int CALG_TEK = ((3 << 13) | (3 << 9) | ALG_SID_TEK);

  	public const int CALG_CYLINK_MEK = ((3 << 13) | (3 << 9) | ALG_SID_CYLINK_MEK);

  	/// <summary>
  	/// Secure channel ids combine 0x4000 and 0xC00. Worked values: SSL3 master is 0x4C01 and TLS1
  	/// master is 0x4C06.
  	/// </summary>
  	public const int CALG_SSL3_MASTER = (ALG_CLASS_MSG_ENCRYPT | ALG_TYPE_SECURECHANNEL | ALG_SID_SSL3_MASTER);

  	public const int CALG_SCHANNEL_MASTER_HASH = (ALG_CLASS_MSG_ENCRYPT | ALG_TYPE_SECURECHANNEL | ALG_SID_SCHANNEL_MASTER_HASH);

  	public const int CALG_SCHANNEL_MAC_KEY = (ALG_CLASS_MSG_ENCRYPT | ALG_TYPE_SECURECHANNEL | ALG_SID_SCHANNEL_MAC_KEY);

  	public const int CALG_SCHANNEL_ENC_KEY = (ALG_CLASS_MSG_ENCRYPT | ALG_TYPE_SECURECHANNEL | ALG_SID_SCHANNEL_ENC_KEY);

  	public const int CALG_PCT1_MASTER = (ALG_CLASS_MSG_ENCRYPT | ALG_TYPE_SECURECHANNEL | ALG_SID_PCT1_MASTER);

  	public const int CALG_SSL2_MASTER = (ALG_CLASS_MSG_ENCRYPT | ALG_TYPE_SECURECHANNEL | ALG_SID_SSL2_MASTER);

  	public const int CALG_TLS1_MASTER = (ALG_CLASS_MSG_ENCRYPT | ALG_TYPE_SECURECHANNEL | ALG_SID_TLS1_MASTER);

  	public const int CALG_RC5 = ((3 << 13) | (3 << 9) | ALG_SID_RC5);

  	/// <summary>
  	/// Worked values: HMAC is 0x8009, TLS1PRF is 0x800A and HASH_REPLACE_OWF is 0x800B.
  	/// </summary>
  	public const int CALG_HMAC = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_HMAC);

  	public const int CALG_TLS1PRF = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_TLS1PRF);

  	public const int CALG_HASH_REPLACE_OWF = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_HASH_REPLACE_OWF);

  	/// <summary>
  	/// These two ids use literal sub-ids rather than named ALG_SID constants. ECDH is 0xA000 |
  	/// 0xA00 | 5 = 0xAA05, and ECDSA on the next constant is 0x2000 | 0x200 | 3 = 0x2203.
  	/// </summary>
  	public const int CALG_ECDH = (ALG_CLASS_KEY_EXCHANGE | ALG_TYPE_DH | 5);

  	public const int CALG_ECDSA = (ALG_CLASS_SIGNATURE | ALG_TYPE_DSS | 3);

  	public const int CALG_GR3411 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_GR3411);
  	/// <summary>
  	/// The signature class plus type 7 gives 0x2E00 as a base. Adding sub-ids 30 and 35 gives
  	/// 0x2E1E and 0x2E23.
  	/// </summary>
  	public const int CALG_GR3410 = (ALG_CLASS_SIGNATURE | ALG_TYPE_GR3410 | ALG_SID_GR3410);
  	public const int CALG_GR3410EL = (ALG_CLASS_SIGNATURE | ALG_TYPE_GR3410 | ALG_SID_GR3410EL);
  	public const int CALG_G28147 = ((3 << 13) | (3 << 9) | ALG_SID_G28147);
  	/// <summary>
  	/// These use the block cipher base 0x6600. Worked values: 0x6600 | 38 = 0x6626, and 0x6600 | 31
  	/// = 0x661F.
  	/// </summary>
  	public const int CALG_PRO_DIVERS = ((3 << 13) | (3 << 9) | ALG_SID_PRODIVERS);
  	public const int CALG_PRO_EXPORT = ((3 << 13) | (3 << 9) | ALG_SID_PRO_EXP);


  	//
  	// CryptGetHashParam
  	//
  	public const int HP_HASHSIZE = 0x0004;

  	/// <summary>
  	/// Parameter ids are for the dwParam argument of CryptGetHashParam and CryptSetHashParam.
  	/// HP_HASHSIZE and HP_HASHVAL are read values; HP_HMAC_INFO is set before hashing data.
  	/// </summary>
  	public const int HP_HASHVAL = 0x0002;

  	public const int HP_HMAC_INFO = 0x0005;

  	//
  	// CryptGetKeyParam
  	//
  	public const int KP_KEYLEN = 9;

  	/// <summary>
  	/// Parameter ids are for the dwParam argument of CryptGetKeyParam and CryptSetKeyParam. The
  	/// output layout of pbData depends on which id is passed.
  	/// </summary>
  	public const int KP_ALGID = 7;

  	public const int KP_BLOCKLEN = 8;

  	public const int KP_PERMISSIONS = 6;

  	public const int KP_CERTIFICATE = 26;

  	//
  	// Error Constants
  	//
  	public const uint CRYPT_E_UNEXPECTED_MSG_TYPE = (uint)0x8009200AL;

  	/// <summary>
  	/// These codes are above int.MaxValue (0x7FFFFFFF), so they are uint. The L suffix makes the
  	/// literal a long, and the (uint) cast narrows it without loss.
  	/// </summary>
  	public const uint _NTE_BAD_ALGID = (uint)0x80090008L;

  	public const uint CRYPT_E_NO_DECRYPT_CERT = (uint)0x8009200CL;

  	public const int CRYPT_IPSEC_HMAC_KEY = 0x00000100;

  	/// <summary>
  	/// A hex literal above int range already has type uint in C#, so these two need no cast to
  	/// match the uint error codes above.
  	/// </summary>
  	public const uint NTE_BAD_SIGNATURE = 0x80090006;

  	public const uint NTE_INVALID_HANDLE = 0x80090026;


  	//
  	// Flags for CryptGetProvParam
  	//
  	public const int PP_ENUMALGS = 1;

  	/// <summary>
  	/// Containers are listed by calling CryptGetProvParam with PP_ENUMCONTAINERS, once with
  	/// CRYPT_FIRST and then repeatedly with CRYPT_NEXT until the call returns 0.
  	/// </summary>
  	public const int PP_ENUMCONTAINERS = 2;

  	public const int PP_KEYEXCHANGE_PIN = 32;

  	public const int PP_SIGNATURE_PIN = 33;

  	// CryptGetProvParam dwFlags
  	public const int CRYPT_FIRST = 1;

  	public const int CRYPT_NEXT = 2;

  	/// <summary>
  	/// Key generation flags are single bits that can be ORed: EXPORTABLE | USER_PROTECTED = 3. The
  	/// value 0x10 also names CRYPT_DELETEKEYSET and CERT_STORE_DELETE_FLAG; its meaning depends on
  	/// which call receives it.
  	/// </summary>
  	public const int CRYPT_EXPORTABLE = 1;

  	public const int CRYPT_USER_PROTECTED = 2;

  	public const int CRYPT_NO_SALT = 0x10;

  	/// <summary>
  	/// 0xF0000000 does not fit in an int, hence uint. It matches the uint dwFlags of
  	/// CryptAcquireContext; OR-ing it with CRYPT_MACHINE_KEYSET gives 0xF0000020.
  	/// </summary>
  	public const uint CRYPT_VERIFYCONTEXT = 0xF0000000;

  	/// <summary>
  	/// Provider type numbers are for the dwProvType parameter of CryptAcquireContext. PROV_RSA and
  	/// PROV_RSA_FULL are both 1, so they select the same type.
  	/// </summary>
  	public const int PROV_RSA = 1;

  	public const int PROV_DSS = 3;

  	public const int PROV_SSL = 6;

  	public const int PROV_RSA_SCHANNEL = 12;

  	public const int PROV_RSA_SIG = 2;

  	public const int PROV_DSS_DH = 13;

  	public const int PROV_DH_SCHANNEL = 18;

  	public const int PROV_RSA_AES = 24;

  	public const int PROV_RSA_FULL = 1;

  	public const int PROV_EC_ECDSA_SIG = 14;

  	public const int PROV_EC_ECNRA_SIG = 15;

  	public const int PROV_EC_ECDSA_FULL = 16;

  	public const int PROV_EC_ECNRA_FULL = 17;

  	public const int PROV_GOST_94_DH = 71;

  	public const int PROV_GOST_2001_DH = 75;

  	/// <summary>
  	/// CryptAcquireContext dwFlags bits: NEWKEYSET is 0x8, DELETEKEYSET is 0x10 and MACHINE_KEYSET
  	/// is 0x20, which moves the container lookup to the machine key set.
  	/// </summary>
  	public const int CRYPT_NEWKEYSET = 0x00000008;

  	public const int CRYPT_MACHINE_KEYSET = 0x00000020;

  	public const int CRYPT_DELETEKEYSET = 0x00000010;


  	/// <summary>
  	/// This property id is for CertGetCertificateContextProperty and
  	/// CertSetCertificateContextProperty, alongside the other *_PROP_ID values.
  	/// </summary>
  	public const int CERT_KEY_PROV_HANDLE_PROP_ID = 1;

  	/// <summary>
  	/// Integer store provider ids are passed through CertOpenStore2, whose provider parameter is an
  	/// IntPtr. FILENAME equals FILENAME_W (8), and SYSTEM equals SYSTEM_W (10), so those forms
  	/// expect wide-string pvPara.
  	/// </summary>
  	public const int CERT_STORE_PROV_MSG = 1;

  	public const int CERT_STORE_PROV_MEMORY = 2;

  	public const int CERT_STORE_PROV_FILE = 3;

  	public const int CERT_STORE_PROV_REG = 4;

  	public const int CERT_STORE_PROV_PKCS7 = 5;

  	public const int CERT_STORE_PROV_SERIALIZED = 6;

  	public const int CERT_STORE_PROV_FILENAME_A = 7;

  	public const int CERT_STORE_PROV_FILENAME_W = 8;

  	public const int CERT_STORE_PROV_FILENAME = 8;

  	public const int CERT_STORE_PROV_SYSTEM_A = 9;

  	public const int CERT_STORE_PROV_SYSTEM_W = 10;

  	public const int CERT_STORE_PROV_SYSTEM = 10;

  	public const int CERT_STORE_PROV_LDAP_W = 16;

  	public const int CERT_STORE_PROV_LDAP = CERT_STORE_PROV_LDAP_W;

  	/// <summary>
  	/// Small selector values (1 and 2) that pick a machine-wide or a per-user default.
  	/// </summary>
  	public const int CRYPT_MACHINE_DEFAULT = 1;

  	public const int CRYPT_USER_DEFAULT = 2;

  	/// <summary>
  	/// PP_NAME (4) is for the dwParam argument of CryptGetProvParam; it reads back the provider
  	/// name through the usual size-then-data pattern.
  	/// </summary>
  	public const int PP_NAME = 4;

  	/// <summary>
  	/// The predefined root keys are uint because RegOpenKeyEx here takes a uint Key. For example,
  	/// HKEY_LOCAL_MACHINE (0x80000002) is passed straight in as Key.
  	/// </summary>
  	public const uint HKEY_CLASSES_ROOT = (0x80000000);

  	public const uint HKEY_CURRENT_USER = (0x80000001);

  	public const uint HKEY_LOCAL_MACHINE = (0x80000002);

  	public const uint HKEY_USERS = (0x80000003);

  	public const uint HKEY_PERFORMANCE_DATA = (0x80000004);

  	public const uint HKEY_CURRENT_CONFIG = (0x80000005);

  	public const uint HKEY_DYN_DATA = (0x80000006);

  	/// <summary>
  	/// KEY_READ goes in samDesired, and ERROR_SUCCESS (0) is what RegOpenKeyEx returns when the key
  	/// opened.
  	/// </summary>
  	public const int KEY_READ = 0x20019;

  	public const int ERROR_SUCCESS = 0;

  	/// <summary>
  	/// Provider names go in the pszProvider argument of CryptAcquireContext. Each string must match
  	/// an installed provider name exactly for the acquire to find it.
  	/// </summary>
  	public const string MS_DEF_PROV = "Microsoft Base Cryptographic Provider v1.0";

  	public const string MS_ENHANCED_PROV = "Microsoft Enhanced Cryptographic Provider v1.0";

  	public const string MS_ENH_DSS_DH_PROV = "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider";

  	public const string MS_DEF_RSA_SIG_PROV = "Microsoft RSA Signature Cryptographic Provider";

  	public const string MS_DEF_RSA_SCHANNEL_PROV = "Microsoft RSA SChannel Cryptographic Provider";

  	public const string MS_ENHANCED_RSA_SCHANNEL_PROV = "Microsoft Enhanced RSA SChannel Cryptographic Provider";

  	public const string MS_DEF_DSS_PROV = "Microsoft Base DSS Cryptographic Provider";

  	public const string MS_DEF_DSS_DH_PROV = "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider";

  	public const string MS_ENH_RSA_AES_PROV = "Microsoft Enhanced RSA and AES Cryptographic Provider";

  	public const string MS_ENH_RSA_AES_PROV_XP = "Microsoft Enhanced RSA and AES Cryptographic Provider (Prototype)";

  	public const string MS_SCARD_PROV = "Microsoft Base Smart Card Crypto Provider";

  	public const string MS_STRONG_PROV = "Microsoft Strong Cryptographic Provider";

  	public const string MS_DEF_DH_SCHANNEL_PROV = "Microsoft DH SChannel Cryptographic Provider";


  	/// <summary>
  	/// More exact provider name strings for pszProvider, used the same way as the names above.
  	/// </summary>
  	public const string CP_GR3410_94_PROV = "Crypto-Pro GOST R 34.10-94 Cryptographic Service Provider";

  	public const string CP_GR3410_2001_PROV = "Crypto-Pro GOST R 34.10-2001 Cryptographic Service Provider";

  	//
  	// Algorithm names
  	//
  	public const string BCRYPT_SHA1_ALGORITHM = "SHA1";

  	/// <summary>
  	/// Algorithm identifier strings for the string-typed NCrypt parameters such as pszAlgId.
  	/// </summary>
  	public const string BCRYPT_SHA256_ALGORITHM = "SHA256";

  	public const string BCRYPT_SHA384_ALGORITHM = "SHA384";

  	public const string BCRYPT_SHA512_ALGORITHM = "SHA512";

  	public const string BCRYPT_MD2_ALGORITHM = "MD2";

  	public const string BCRYPT_MD5_ALGORITHM = "MD5";

  	//
  	// Standard BCrypt ECC BLOB types
  	//
  	public const int BCRYPT_ECDSA_PUBLIC_P256_MAGIC = 0x31534345;

  	/// <summary>
  	/// Key blob magic values, one per curve size in the names, kept as int and used as given.
  	/// BCRYPT_ECCPUBLIC_BLOB is the matching blob type string for the NCrypt import and export
  	/// calls.
  	/// </summary>
  	public const int BCRYPT_ECDSA_PUBLIC_P384_MAGIC = 0x33534345;

  	public const int BCRYPT_ECDSA_PUBLIC_P521_MAGIC = 0x35534345;

  	public const string BCRYPT_ECCPUBLIC_BLOB = "ECCPUBLICBLOB";

  	//
  	// NCryptEncrypt Padding Schemes
  	//
  	public const int BCRYPT_PAD_NONE = 1;

  	/// <summary>
  	/// The padding flags are distinct single bits (1, 2, 4, 8), so one can be tested with &amp;.
  	/// They go in the dwFlags of the NCrypt encrypt, decrypt and sign calls.
  	/// </summary>
  	public const int BCRYPT_PAD_PKCS1 = 2;

  	public const int BCRYPT_PAD_OAEP = 4;

  	public const int BCRYPT_PAD_PSS = 8;

  	//
  	// Key property flags
  	//
  	public const int NCRYPT_PAD_PKCS1_FLAG = 0x00000002;

  	/// <summary>
  	/// These flags share values with others: NCRYPT_PAD_PKCS1_FLAG and NCRYPT_ALLOW_SIGNING_FLAG
  	/// are both 2, so the call that receives the value decides its meaning.
  	/// </summary>
  	public const int NCRYPT_ALLOW_DECRYPT_FLAG = 0x00000001;

  	public const int NCRYPT_ALLOW_SIGNING_FLAG = 0x00000002;


  	/// <summary>
  	/// DLL names must be compile-time constants to appear in DllImport attributes. CRYPTUI and
  	/// NCRYPT are also the library argument of each GetProcedureAddress call below.
  	/// </summary>
  	internal const string CRYPT32 = "crypt32.dll";

  	internal const string OLE32 = "ole32.dll";

  	internal const string ADVAPI32 = "advapi32.dll";

  	internal const string KERNEL32 = "kernel32.dll";

  	internal const string NCRYPT = "ncrypt.dll";

  	internal const string CRYPTUI = "cryptui.dll";



  	#endregion

  	#region Global override methods

  	/// <summary>
  	///		Adding CryptoAPI with unmanaged libraries calling
  	/// </summary>
  	#region CAPI crypt32.dll

  	[DllImport(CRYPT32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern IntPtr CertOpenSystemStore(IntPtr hProv, [MarshalAs(UnmanagedType.LPTStr)] string szSubsystemProtocol);

  	/// <summary>
  	/// For certificate find and enumerate, pass IntPtr.Zero as pPrevCertContext first, then each
  	/// returned context, and stop at IntPtr.Zero. A typical encoding type is X509_ASN_ENCODING |
  	/// PKCS_7_ASN_ENCODING = 0x10001.
  	/// </summary>
  	[DllImport(CRYPT32, CharSet = CharSet.Auto, SetLastError=true)]
  	public static extern IntPtr CertFindCertificateInStore(IntPtr hCertStore, uint dwCertEncodingType, uint dwFindFlags, uint dwFindType, IntPtr pvFindPara, IntPtr pPrevCertContext);

  	/// <summary>
  	/// The uint returns of these imports carry a Win32 BOOL, where 0 means failure. Because
  	/// SetLastError is true, Marshal.GetLastWin32Error gives the cause straight after the call.
  	/// </summary>
  	[DllImport(CRYPT32, CharSet = CharSet.Auto, SetLastError=true)]
  	public static extern uint CertCloseStore(IntPtr hCertStore, uint dwFlags);

  	/// <summary>
  	/// The callback delegate only has to stay reachable for the length of this call, since
  	/// enumeration runs inside it. pvArg is handed through to each callback unchanged.
  	/// </summary>
  	[DllImport(CRYPT32, CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CertEnumSystemStore(uint dwFlags, IntPtr pvSystemStoreLocationPara, IntPtr pvArg, PFN_CERT_ENUM_SYSTEM_STORE pfnEnum);

  	/// <summary>
  	/// Because ppCertContext is passed by ref, the native side always has somewhere to write. A
  	/// successful add therefore hands back a context that must later be released with
  	/// CertFreeCertificateContext.
  	/// </summary>
  	[DllImport(CRYPT32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CertAddEncodedCertificateToStore(IntPtr hCertStore, uint dwCertEncodingType, IntPtr pbCertEncoded, uint cbCertEncoded, uint dwAddDisposition, ref IntPtr ppCertContext);

  	[DllImport(CRYPT32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CertFreeCertificateContext(IntPtr pCertContext);

  	/// <summary>
  	/// This takes a context pointer rather than a store handle, because the store is reached
  	/// through the context itself.
  	/// </summary>
  	[DllImport(CRYPT32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CertDeleteCertificateFromStore(IntPtr pCertContext);

  	/// <summary>
  	/// During enumeration the previous context passed in is released by the call. A caller that
  	/// keeps one across iterations should first take a copy with CertDuplicateCertificateContext.
  	/// </summary>
  	[DllImport(CRYPT32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern IntPtr CertEnumCertificatesInStore(IntPtr hCertStore, IntPtr pPrevCertContext);

  	/// <summary>
  	/// Each duplicate raises the reference count, so each duplicate needs its own
  	/// CertFreeCertificateContext.
  	/// </summary>
  	[DllImport(CRYPT32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern IntPtr CertDuplicateCertificateContext(IntPtr pCertContext);

  	[DllImport(CRYPT32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CertEnumPhysicalStore(IntPtr pvSystemStore, uint dwFlags, IntPtr pvArg, PFN_CERT_ENUM_PHYSICAL_STORE pfnEnum);

    /// <summary>
    /// This overload marshals the provider as an ANSI string for the named providers such as
    /// "System". pvPara stays an IntPtr, so the caller marshals any store name into unmanaged
    /// memory.
    /// </summary>
    [DllImport(CRYPT32, CharSet = CharSet.Auto, SetLastError = true)]
    public static extern IntPtr CertOpenStore([MarshalAs(UnmanagedType.LPStr)] string lpszStoreProvider, uint dwMsgAndCertEncodingType, IntPtr hCryptProv, uint dwFlags, IntPtr pvPara);

    /// <summary>
    /// Same export, but the provider is an IntPtr so integer ids can be passed, e.g. new
    /// IntPtr(CERT_STORE_PROV_SYSTEM) = 10. For that id, pvPara points to a UTF-16 store name.
    /// </summary>
    [DllImport(CRYPT32, EntryPoint = "CertOpenStore", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern IntPtr CertOpenStore2(IntPtr lpszStoreProvider, uint dwMsgAndCertEncodingType, IntPtr hCryptProv, uint dwFlags, IntPtr pvPara);
  	
  	/// <summary>
  	/// Size-then-data pattern: call with pvData IntPtr.Zero to get the length in pcbData, allocate
  	/// that many bytes, then call again with the buffer.
  	/// </summary>
  	[DllImport(CRYPT32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CertGetCertificateContextProperty(IntPtr pCertContext, uint dwPropId, IntPtr pvData, ref uint pcbData);

  	[DllImport(CRYPT32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CertSetCertificateContextProperty(IntPtr pCertContext, uint dwPropId, uint dwFlags, IntPtr pvData);

  	/// <summary>
  	/// On success hProv receives the provider handle, which must later go to CryptReleaseContext.
  	/// dwFlags is uint so CRYPT_VERIFYCONTEXT can be passed without a cast.
  	/// </summary>
  	[DllImport(ADVAPI32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CryptAcquireContext(ref IntPtr hProv, [MarshalAs(UnmanagedType.LPTStr)] string pszContainer, [MarshalAs(UnmanagedType.LPTStr)] string pszProvider, uint dwProvType, uint dwFlags);

  	/// <summary>
  	/// Each CryptContextAddRef on a handle needs one extra CryptReleaseContext before the handle is
  	/// really closed.
  	/// </summary>
  	[DllImport(ADVAPI32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CryptContextAddRef(IntPtr hProv, IntPtr pdwReserved, uint dwFlags);

  	/// <summary>
  	/// dwKeySpec takes AT_KEYEXCHANGE or AT_SIGNATURE. The key handle returned in phUserKey is
  	/// released with CryptDestroyKey.
  	/// </summary>
  	[DllImport(ADVAPI32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CryptGetUserKey(IntPtr hProv, uint dwKeySpec, ref IntPtr phUserKey);

  	[DllImport(ADVAPI32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CryptDestroyKey(IntPtr hKey);

  	[DllImport(ADVAPI32, CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CryptReleaseContext(IntPtr hProv, uint dwFlags);

  	/// <summary>
  	/// Called with pbData IntPtr.Zero, it returns the blob length in pdwDataLen. The second call
  	/// fills a buffer of that length.
  	/// </summary>
  	[DllImport(ADVAPI32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CryptExportKey(IntPtr hKey, IntPtr hExpKey, uint dwBlobType, uint dwFlags, IntPtr pbData, ref uint pdwDataLen);

  	[DllImport(ADVAPI32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CryptImportKey(IntPtr hProv, IntPtr pbData, uint dwDataLen, IntPtr hPubKey, uint dwFlags, ref IntPtr phKey);

  	/// <summary>
  	/// The arrays of data pointers and lengths are IntPtr here, so the caller builds them in
  	/// unmanaged memory: cToBeSigned pointers in one array and the same number of lengths in the
  	/// other.
  	/// </summary>
  	[DllImport(CRYPT32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CryptSignMessage(IntPtr pSignPara, uint fDetachedSignature, uint cToBeSigned, IntPtr rgpbToBeSigned, IntPtr rgcbToBeSigned, IntPtr pbSignedBlob, ref uint pcbSignedBlob);

  	/// <summary>
  	/// Hash lifecycle: CryptCreateHash, then one or more CryptHashData calls, then
  	/// CryptGetHashParam with HP_HASHVAL or CryptSignHash, then CryptDestroyHash. Once the value
  	/// has been read, no more data can be added.
  	/// </summary>
  	[DllImport(ADVAPI32, CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CryptCreateHash(IntPtr hProv, uint AlgId, IntPtr hKey, uint dwFlags, ref IntPtr phHash);

  	[DllImport(ADVAPI32, CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CryptSetHashParam(IntPtr hHash, uint dwParam, IntPtr pbData, uint dwFlags);

  	[DllImport(ADVAPI32, CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CryptGetHashParam(IntPtr hHash, uint dwParam, IntPtr pbData, ref uint pdwDataLen, uint dwFlags);

  	/// <summary>
  	/// The signature length follows the size-then-data pattern: pbSignature IntPtr.Zero first, then
  	/// a buffer of pdwSigLen bytes.
  	/// </summary>
  	[DllImport(ADVAPI32, CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CryptSignHash(IntPtr hHash, uint dwKeySpec, [MarshalAs(UnmanagedType.LPTStr)] string sDescription, uint dwFlags, IntPtr pbSignature, ref uint pdwSigLen);

  	[DllImport(ADVAPI32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CryptDestroyHash(IntPtr hHash);

  	[DllImport(ADVAPI32, CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CryptHashData(IntPtr hHash, IntPtr pbData, uint dwDataLen, uint dwFlags);

  	/// <summary>
  	/// sDescription is an IntPtr, so no string marshalling happens; IntPtr.Zero passes a null
  	/// description.
  	/// </summary>
  	[DllImport(ADVAPI32, EntryPoint = "CryptVerifySignatureA", CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CryptVerifySignature(IntPtr hHash, IntPtr pbSignature, uint dwSigLen, IntPtr hPubKey, IntPtr sDescription, uint dwFlags);

  	/// <summary>
  	/// The result is a pointer to a wide string, read with Marshal.PtrToStringUni, or IntPtr.Zero
  	/// when no localized name is found.
  	/// </summary>
  	[DllImport(CRYPT32, CharSet = CharSet.Unicode, SetLastError = true)]
  	public static extern IntPtr CryptFindLocalizedName([MarshalAs(UnmanagedType.LPWStr)] string pwszCryptName);
    
    [DllImport(CRYPT32, CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CryptDecryptMessage(IntPtr pDecryptPara, IntPtr pbEncryptedBlob, uint cbEncryptedBlob, IntPtr pbDecrypted, ref uint pcbDecrypted, IntPtr ppXchgCert);

  	/// <summary>
  	/// Decryption works in place: pdwDataLen goes in as the ciphertext length and comes back as the
  	/// plaintext length. Final is nonzero for the last block.
  	/// </summary>
  	[DllImport(ADVAPI32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CryptDecrypt(IntPtr hKey, IntPtr hHash, uint Final, uint dwFlags, IntPtr pbData, ref uint pdwDataLen);

  	/// <summary>
  	/// dwBufLen is the buffer capacity, while pdwDataLen returns the output length. With a 16-byte
  	/// block and Final set, 20 input bytes pad to 32, so the buffer needs at least 32.
  	/// </summary>
  	[DllImport(ADVAPI32, CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CryptEncrypt(IntPtr hKey, IntPtr hHash, uint Final, uint dwFlags, IntPtr pbData, ref uint pdwDataLen, uint dwBufLen);

  	[DllImport(ADVAPI32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CryptDuplicateKey(IntPtr hKey, IntPtr pdwReserved, uint dwFlags, ref IntPtr phKey);

  	/// <summary>
  	/// The returned context is created from the encoded bytes and must be released with
  	/// CertFreeCertificateContext. IntPtr.Zero means the bytes could not be decoded.
  	/// </summary>
  	[DllImport(CRYPT32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern IntPtr CertCreateCertificateContext(uint dwCertEncodingType, IntPtr pbCertEncoded, uint cbCertEncoded);

  	/// <summary>
  	/// Enumerating parameters such as PP_ENUMALGS and PP_ENUMCONTAINERS uses CRYPT_FIRST, then
  	/// CRYPT_NEXT, together with the size-then-data pattern on pwdDataLen.
  	/// </summary>
  	[DllImport(ADVAPI32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CryptGetProvParam(IntPtr hProv, uint dwParam, IntPtr pbData, ref uint pwdDataLen, uint dwFlags);

    [DllImport(ADVAPI32, CharSet = CharSet.Auto, SetLastError = true)]
    public static extern uint CryptGetKeyParam(IntPtr hKey, uint dwParam, IntPtr pbData, ref uint pdwDataLen, uint dwFlags);
  	
  	/// <summary>
  	/// hBaseData is a hash handle from CryptCreateHash, and the derived key depends on everything
  	/// hashed into it.
  	/// </summary>
  	[DllImport(ADVAPI32, CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CryptDeriveKey(IntPtr hProv, uint Algid, IntPtr hBaseData, uint dwFlags, ref IntPtr phKey);

  	/// <summary>
  	/// The upper 16 bits of dwFlags carry the key length. For example, (2048 &lt;&lt; 16) |
  	/// CRYPT_EXPORTABLE = 0x08000001.
  	/// </summary>
  	[DllImport(ADVAPI32, CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CryptGenKey(IntPtr hProv, uint Algid, uint dwFlags, ref IntPtr phKey);

  	/// <summary>
  	/// The function and OID names are marshalled as ANSI strings, while the DLL path is marshalled
  	/// as a wide string.
  	/// </summary>
  	[DllImport(CRYPT32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CryptRegisterOIDFunction(uint dwEncodingType, [MarshalAs(UnmanagedType.LPStr)] string pszFuncName, [MarshalAs(UnmanagedType.LPStr)] string pszOID, [MarshalAs(UnmanagedType.LPWStr)] string pwszDll, [MarshalAs(UnmanagedType.LPStr)] string pszOverrideFuncName);

  	[DllImport(CRYPT32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CryptUnregisterOIDFunction(uint dwEncodingType, [MarshalAs(UnmanagedType.LPStr)] string pszFuncName, [MarshalAs(UnmanagedType.LPStr)] string pszOID);

  	[DllImport(CRYPT32, CharSet = CharSet.Auto,SetLastError=true)]
  	public static extern uint CryptInstallOIDFunctionAddress(IntPtr hModule, uint dwEncodingType, [MarshalAs(UnmanagedType.LPStr)] string pszFuncName, uint cFuncEntry, _CRYPT_OID_FUNC_ENTRY rgFuncEntry, uint dwFlags);

  	/// <summary>
  	/// Returns the Win32 error code directly, not a BOOL, so success is compared with ERROR_SUCCESS
  	/// (0). The handle comes back as a uint that RegCloseKey accepts as is.
  	/// </summary>
  	[System.Security.SecuritySafeCritical]
  	public static int RegOpenKeyEx(uint Key, [MarshalAs(UnmanagedType.LPStr)] string szSubkey, uint Reserved, uint samDesired, ref uint phkResult)
  	{
  		// Starting at zero means a call that writes no handle leaves phkResult at 0.
  		IntPtr handle = IntPtr.Zero;
  		int res = RegOpenKeyExNative(Key, szSubkey, Reserved, samDesired, ref handle);
  		// unchecked keeps the low 32 bits of the 64-bit handle value instead of throwing in a
  		// checked context; for example, a handle of 0x1A4 becomes 0x1A4u.
  		phkResult = unchecked((uint)handle.ToInt64());
  		return res;
  	}

  	/// <summary>
  	/// With CharSet.Ansi and no ExactSpelling, the runtime also probes the name with an A suffix,
  	/// so the ANSI entry point is used.
  	/// </summary>
  	[DllImport(ADVAPI32, EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Ansi, SetLastError = true)]
  	private static extern int RegOpenKeyExNative(uint Key, [MarshalAs(UnmanagedType.LPStr)] string szSubkey, uint Reserved, uint samDesired, ref IntPtr phkResult);
  	
  	/// <summary>
  	/// Key is the same uint produced by RegOpenKeyEx; the return value is a Win32 error code.
  	/// </summary>
  	[DllImport(ADVAPI32, CharSet = CharSet.Ansi, SetLastError = true)]
  	public static extern int RegCloseKey(uint Key);

  	/// <summary>
  	/// These two set a provider or key parameter; pbData must point to the layout that the chosen
  	/// dwParam expects.
  	/// </summary>
  	[DllImport(ADVAPI32, CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CryptSetProvParam(IntPtr hProv, uint dwParam, IntPtr pbData, uint dwFlags);

  	[DllImport(ADVAPI32, CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CryptSetKeyParam(IntPtr hKey, uint dwParam, IntPtr pbData, uint dwFlags);

  	/// <summary>
  	/// pbBuffer must hold at least dwLen bytes, since the call fills exactly that many.
  	/// </summary>
  	[DllImport(ADVAPI32, CharSet = CharSet.Auto, SetLastError = true)]
  	public static extern uint CryptGenRandom(IntPtr hProv, uint dwLen, IntPtr pbBuffer);
  	
  	#endregion

  	#region External CE functions

  	/// <summary>
  	/// These return IntPtr.Zero on failure, and SetLastError lets the cause be read afterwards.
  	/// GetProcAddress is marshalled as ANSI because export names are ANSI.
  	/// </summary>
  	[DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
  	internal static extern IntPtr LoadLibrary(string lpLibFileName);
  	
  	[DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
  	internal static extern IntPtr GetModuleHandle(string lpModuleName);
  	
  	[DllImport("Kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
  	internal static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

  	#endregion

  	#region Global static methods

  	/// <summary>
  	///		Method returns a new GUID identifier
  	/// </summary>
  	public static Guid CoCreateGuid()
  	{
  		Guid guid;
  		
  		// The GUID comes from Guid.NewGuid in managed code; no native call is made.
  		guid = Guid.NewGuid();
  		
  		return guid;
  	}

  	/// <summary>
  	///		CryptoUI Wizard
  	/// </summary>
  	[System.Security.SecuritySafeCritical]
  	public static uint CryptUIDlgViewCertificate(IntPtr pCertViewInfo, ref uint pfPropertiesChanged)
  	{
  		// If the export cannot be resolved the wrapper returns 0, the same value as a failed
  		// native call, so the two cases look alike to the caller.
  		GetProcedureAddress(ref _CryptUIDlgViewCertificate, CRYPTUI, "CryptUIDlgViewCertificateW");
  		if (_CryptUIDlgViewCertificate == IntPtr.Zero)
  		return 0;
  		// A delegate of the matching TSB type is built from the address on every call, and its
  		// signature decides how the arguments are marshalled.
  		return ((TSBCryptUIDlgViewCertificate)Marshal.GetDelegateForFunctionPointer(_CryptUIDlgViewCertificate,typeof(TSBCryptUIDlgViewCertificate)))(pCertViewInfo, ref pfPropertiesChanged);
  	}

  	/// <summary>
  	///		Dialog Box for Selecting a Certificate
  	/// </summary>
  	[System.Security.SecuritySafeCritical]
  	public static IntPtr CryptUIDlgSelectCertificate(IntPtr pcsc)
  	{
  		// IntPtr.Zero is returned both when the export is missing and when no certificate comes
  		// back.
  		GetProcedureAddress(ref _CryptUIDlgSelectCertificate, CRYPTUI, "CryptUIDlgSelectCertificateW");
  		if (_CryptUIDlgSelectCertificate == IntPtr.Zero)
  		return IntPtr.Zero;
  		return ((TSBCryptUIDlgSelectCertificate)Marshal.GetDelegateForFunctionPointer(_CryptUIDlgSelectCertificate,typeof(TSBCryptUIDlgSelectCertificate)))(pcsc);
  	}
  	
  	/// <summary>
  	///		Function Imports a certificate or a certificate revocation list file
  	/// </summary>
  	[System.Security.SecuritySafeCritical]
  	public static uint CryptUIWizImport(uint dwFlags, IntPtr hwndParent, IntPtr pwszWizardTitle, IntPtr pImportSrc, IntPtr hDestCertStore)
  	{
  		// This export name has no W suffix, unlike the two dialog wrappers above.
  		GetProcedureAddress(ref _CryptUIWizImport, CRYPTUI, "CryptUIWizImport");
  		if (_CryptUIWizImport == IntPtr.Zero)
  		return 0;
  		return ((TSBCryptUIWizImport)Marshal.GetDelegateForFunctionPointer(_CryptUIWizImport,typeof(TSBCryptUIWizImport)))(dwFlags, hwndParent, pwszWizardTitle, pImportSrc, hDestCertStore);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptCreatePersistedKey(IntPtr hProvider, ref IntPtr phKey, [MarshalAs(UnmanagedType.LPWStr)] string pszAlgId, [MarshalAs(UnmanagedType.LPWStr)] string pszKeyName, uint dwLegacyKeySpec, uint dwFlags)
  	{
  		// NCrypt wrappers return 0xFFFFFFFF, from unchecked((uint)(-1)), when the export is
  		// missing. That value differs from the status 0 these functions return on success.
  		GetProcedureAddress(ref _NCryptCreatePersistedKey, NCRYPT, "NCryptCreatePersistedKey");
  		if (_NCryptCreatePersistedKey == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptCreatePersistedKey)Marshal.GetDelegateForFunctionPointer(_NCryptCreatePersistedKey,typeof(TSBNCryptCreatePersistedKey)))(hProvider, ref phKey, pszAlgId, pszKeyName, dwLegacyKeySpec, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptDecrypt(IntPtr hKey, IntPtr pbInput, uint cbInput, IntPtr pPaddingInfo, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags)
  	{
  		// Called with pbOutput IntPtr.Zero, it reports the needed size in pcbResult; the second
  		// call fills a buffer of cbOutput bytes.
  		GetProcedureAddress(ref _NCryptDecrypt, NCRYPT, "NCryptDecrypt");
  		if (_NCryptDecrypt == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptDecrypt)Marshal.GetDelegateForFunctionPointer(_NCryptDecrypt,typeof(TSBNCryptDecrypt)))(hKey, pbInput, cbInput, pPaddingInfo, pbOutput, cbOutput, ref pcbResult, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptDeleteKey(IntPtr hKey, uint dwFlags)
  	{
  		// A missing export gives 0xFFFFFFFF; otherwise the native status for hKey is returned
  		// unchanged.
  		GetProcedureAddress(ref _NCryptDeleteKey, NCRYPT, "NCryptDeleteKey");
  		if (_NCryptDeleteKey == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptDeleteKey)Marshal.GetDelegateForFunctionPointer(_NCryptDeleteKey,typeof(TSBNCryptDeleteKey)))(hKey, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptDeriveKey(IntPtr hSharedSecret, [MarshalAs(UnmanagedType.LPWStr)] string pwszKDF, IntPtr pParameterList, IntPtr pbDerivedKey, uint cbDerivedKey, ref uint pcbResult, uint dwFlags)
  	{
  		// The derived key bytes follow the size-then-data pattern through pbDerivedKey,
  		// cbDerivedKey and pcbResult.
  		GetProcedureAddress(ref _NCryptDeriveKey, NCRYPT, "NCryptDeriveKey");
  		if (_NCryptDeriveKey == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptDeriveKey)Marshal.GetDelegateForFunctionPointer(_NCryptDeriveKey,typeof(TSBNCryptDeriveKey)))(hSharedSecret, pwszKDF, pParameterList, pbDerivedKey, cbDerivedKey, ref pcbResult, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptEncrypt(IntPtr hKey, IntPtr pbInput, uint cbInput, IntPtr pPaddingInfo, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags)
  	{
  		// Uses the same output sizing as NCryptDecrypt; the dwFlags padding bits choose the
  		// matching pPaddingInfo structure.
  		GetProcedureAddress(ref _NCryptEncrypt, NCRYPT, "NCryptEncrypt");
  		if (_NCryptEncrypt == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptEncrypt)Marshal.GetDelegateForFunctionPointer(_NCryptEncrypt,typeof(TSBNCryptEncrypt)))(hKey, pbInput, cbInput, pPaddingInfo, pbOutput, cbOutput, ref pcbResult, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptEnumAlgorithms(IntPtr hProvider, uint dwAlgOperations, ref uint pdwAlgCount, IntPtr ppAlgList, uint dwFlags)
  	{
  		// ppAlgList receives a buffer allocated by the native side, to be released with
  		// NCryptFreeBuffer.
  		GetProcedureAddress(ref _NCryptEnumAlgorithms, NCRYPT, "NCryptEnumAlgorithms");
  		if (_NCryptEnumAlgorithms == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptEnumAlgorithms)Marshal.GetDelegateForFunctionPointer(_NCryptEnumAlgorithms,typeof(TSBNCryptEnumAlgorithms)))(hProvider, dwAlgOperations, ref pdwAlgCount, ppAlgList, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptEnumKeys(IntPtr hProvider, [MarshalAs(UnmanagedType.LPWStr)] string pszScope, IntPtr ppKeyName, IntPtr ppEnumState, uint dwFlags)
  	{
  		// ppEnumState carries the position between calls; it and each returned key name buffer go
  		// to NCryptFreeBuffer when done.
  		GetProcedureAddress(ref _NCryptEnumKeys, NCRYPT, "NCryptEnumKeys");
  		if (_NCryptEnumKeys == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptEnumKeys)Marshal.GetDelegateForFunctionPointer(_NCryptEnumKeys,typeof(TSBNCryptEnumKeys)))(hProvider, pszScope, ppKeyName, ppEnumState, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptEnumStorageProviders(ref uint pdwProviderCount, IntPtr ppProviderList, uint dwFlags)
  	{
  		// The provider list buffer returned through ppProviderList is also released with
  		// NCryptFreeBuffer.
  		GetProcedureAddress(ref _NCryptEnumStorageProviders, NCRYPT, "NCryptEnumStorageProviders");
  		if (_NCryptEnumStorageProviders == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptEnumStorageProviders)Marshal.GetDelegateForFunctionPointer(_NCryptEnumStorageProviders,typeof(TSBNCryptEnumStorageProviders)))(ref pdwProviderCount, ppProviderList, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptExportKey(IntPtr hKey, IntPtr hExportKey, [MarshalAs(UnmanagedType.LPWStr)] string pszBlobType, IntPtr pParameterList, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags)
  	{
  		// pszBlobType names the output format, e.g. BCRYPT_ECCPUBLIC_BLOB; sizing follows
  		// pcbResult as in the other output calls.
  		GetProcedureAddress(ref _NCryptExportKey, NCRYPT, "NCryptExportKey");
  		if (_NCryptExportKey == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptExportKey)Marshal.GetDelegateForFunctionPointer(_NCryptExportKey,typeof(TSBNCryptExportKey)))(hKey, hExportKey, pszBlobType, pParameterList, pbOutput, cbOutput, ref pcbResult, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptFinalizeKey(IntPtr hKey, uint dwFlags)
  	{
  		// A key made by NCryptCreatePersistedKey is set up through NCryptSetProperty first and
  		// then finalized here before use.
  		GetProcedureAddress(ref _NCryptFinalizeKey, NCRYPT, "NCryptFinalizeKey");
  		if (_NCryptFinalizeKey == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptFinalizeKey)Marshal.GetDelegateForFunctionPointer(_NCryptFinalizeKey,typeof(TSBNCryptFinalizeKey)))(hKey, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptFreeBuffer(IntPtr pvInput)
  	{
  		// This frees buffers that the enumeration calls allocate, not handles; handles go to
  		// NCryptFreeObject.
  		GetProcedureAddress(ref _NCryptFreeBuffer, NCRYPT, "NCryptFreeBuffer");
  		if (_NCryptFreeBuffer == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptFreeBuffer)Marshal.GetDelegateForFunctionPointer(_NCryptFreeBuffer,typeof(TSBNCryptFreeBuffer)))(pvInput);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptFreeObject(IntPtr hObject)
  	{
  		// This releases provider, key and secret handles returned by the open, create, import and
  		// agreement wrappers.
  		GetProcedureAddress(ref _NCryptFreeObject, NCRYPT, "NCryptFreeObject");
  		if (_NCryptFreeObject == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptFreeObject)Marshal.GetDelegateForFunctionPointer(_NCryptFreeObject,typeof(TSBNCryptFreeObject)))(hObject);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptGetProperty(IntPtr hObject, [MarshalAs(UnmanagedType.LPWStr)] string pszProperty, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags)
  	{
  		// Property output follows the size-then-data pattern with pbOutput, cbOutput and
  		// pcbResult.
  		GetProcedureAddress(ref _NCryptGetProperty, NCRYPT, "NCryptGetProperty");
  		if (_NCryptGetProperty == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptGetProperty)Marshal.GetDelegateForFunctionPointer(_NCryptGetProperty,typeof(TSBNCryptGetProperty)))(hObject, pszProperty, pbOutput, cbOutput, ref pcbResult, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptImportKey(IntPtr hProvider, IntPtr hImportKey, [MarshalAs(UnmanagedType.LPWStr)] string pszBlobType, IntPtr pParameterList, ref IntPtr phKey, IntPtr pbData, uint cbData, uint dwFlags)
  	{
  		// On success phKey receives a new key handle that the caller releases with
  		// NCryptFreeObject.
  		GetProcedureAddress(ref _NCryptImportKey, NCRYPT, "NCryptImportKey");
  		if (_NCryptImportKey == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptImportKey)Marshal.GetDelegateForFunctionPointer(_NCryptImportKey,typeof(TSBNCryptImportKey)))(hProvider, hImportKey, pszBlobType, pParameterList, ref phKey, pbData, cbData, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptIsAlgSupported(IntPtr hProvider, [MarshalAs(UnmanagedType.LPWStr)] string pszAlgId, uint dwFlags)
  	{
  		// The native status is returned as is, so 0 means supported and 0xFFFFFFFF means the
  		// export is missing.
  		GetProcedureAddress(ref _NCryptIsAlgSupported, NCRYPT, "NCryptIsAlgSupported");
  		if (_NCryptIsAlgSupported == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptIsAlgSupported)Marshal.GetDelegateForFunctionPointer(_NCryptIsAlgSupported,typeof(TSBNCryptIsAlgSupported)))(hProvider, pszAlgId, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptIsKeyHandle(IntPtr hKey)
  	{
  		// Unlike the other NCrypt wrappers, this returns 0 when unresolved, so a missing export
  		// reads the same as "not a key handle".
  		GetProcedureAddress(ref _NCryptIsKeyHandle, NCRYPT, "NCryptIsKeyHandle");
  		if (_NCryptIsKeyHandle == IntPtr.Zero)
  		return 0;
  		return ((TSBNCryptIsKeyHandle)Marshal.GetDelegateForFunctionPointer(_NCryptIsKeyHandle,typeof(TSBNCryptIsKeyHandle)))(hKey);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptKeyDerivation(IntPtr hProvider, IntPtr hKey, [MarshalAs(UnmanagedType.LPWStr)] string pswzDerivedKeyAlg, uint cbDerivedKeyLength, IntPtr pParameterList, ref IntPtr phDerivedKey, uint dwFlags)
  	{
  		// phDerivedKey receives the new key handle.
  		GetProcedureAddress(ref _NCryptKeyDerivation, NCRYPT, "NCryptKeyDerivation");
  		if (_NCryptKeyDerivation == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptKeyDerivation)Marshal.GetDelegateForFunctionPointer(_NCryptKeyDerivation,typeof(TSBNCryptKeyDerivation)))(hProvider, hKey, pswzDerivedKeyAlg, cbDerivedKeyLength, pParameterList, ref phDerivedKey, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptNotifyChangeKey(IntPtr hProvider, IntPtr phEvent, uint dwFlags)
  	{
  		// phEvent is passed as a raw pointer.
  		GetProcedureAddress(ref _NCryptNotifyChangeKey, NCRYPT, "NCryptNotifyChangeKey");
  		if (_NCryptNotifyChangeKey == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptNotifyChangeKey)Marshal.GetDelegateForFunctionPointer(_NCryptNotifyChangeKey,typeof(TSBNCryptNotifyChangeKey)))(hProvider, phEvent, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptOpenKey(IntPtr hProvider, ref IntPtr phKey, [MarshalAs(UnmanagedType.LPWStr)] string pszKeyName, uint dwLegacyKeySpec, uint dwFlags)
  	{
  		// The string form marshals pszKeyName as a wide string through the TSBNCryptOpenKey
  		// delegate type.
  		GetProcedureAddress(ref _NCryptOpenKey, NCRYPT, "NCryptOpenKey");
  		if (_NCryptOpenKey == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptOpenKey)Marshal.GetDelegateForFunctionPointer(_NCryptOpenKey,typeof(TSBNCryptOpenKey)))(hProvider, ref phKey, pszKeyName, dwLegacyKeySpec, dwFlags);
  	}

    [System.Security.SecuritySafeCritical]
    public static uint NCryptOpenKey(IntPtr hProvider, ref IntPtr phKey, IntPtr pszKeyName, uint dwLegacyKeySpec, uint dwFlags)
    {
      // The pointer overload shares the _NCryptOpenKey field with the string overload, but it
      // calls through TSBNCryptOpenKey2 so the caller can pass pszKeyName as a raw pointer.
      GetProcedureAddress(ref _NCryptOpenKey, NCRYPT, "NCryptOpenKey");
      if (_NCryptOpenKey == IntPtr.Zero)
      return unchecked((uint)(-1));
      return ((TSBNCryptOpenKey2)Marshal.GetDelegateForFunctionPointer(_NCryptOpenKey, typeof(TSBNCryptOpenKey2)))(hProvider, ref phKey, pszKeyName, dwLegacyKeySpec, dwFlags);
    }
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptOpenStorageProvider(ref IntPtr phProvider, [MarshalAs(UnmanagedType.LPWStr)] string pszProviderName, uint dwFlags)
  	{
  		// This string overload and the IntPtr overload below both use _NCryptOpenStorageProvider,
  		// so they call the same resolved address.
  		GetProcedureAddress(ref _NCryptOpenStorageProvider, NCRYPT, "NCryptOpenStorageProvider");
  		if (_NCryptOpenStorageProvider == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptOpenStorageProvider)Marshal.GetDelegateForFunctionPointer(_NCryptOpenStorageProvider,typeof(TSBNCryptOpenStorageProvider)))(ref phProvider, pszProviderName, dwFlags);
  	}

    [System.Security.SecuritySafeCritical]
    public static uint NCryptOpenStorageProvider(ref IntPtr phProvider, IntPtr pszProviderName, uint dwFlags)
    {
      // Uses TSBNCryptOpenStorageProvider2 so the provider name can be a raw pointer, including
      // IntPtr.Zero.
      GetProcedureAddress(ref _NCryptOpenStorageProvider, NCRYPT, "NCryptOpenStorageProvider");
      if (_NCryptOpenStorageProvider == IntPtr.Zero)
      return unchecked((uint)(-1));
      return ((TSBNCryptOpenStorageProvider2)Marshal.GetDelegateForFunctionPointer(_NCryptOpenStorageProvider, typeof(TSBNCryptOpenStorageProvider2)))(ref phProvider, pszProviderName, dwFlags);
    }
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptSecretAgreement(IntPtr hPrivKey, IntPtr hPubKey, ref IntPtr phSecret, uint dwFlags)
  	{
  		// phSecret receives a secret handle that NCryptDeriveKey consumes and NCryptFreeObject
  		// later releases.
  		GetProcedureAddress(ref _NCryptSecretAgreement, NCRYPT, "NCryptSecretAgreement");
  		if (_NCryptSecretAgreement == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptSecretAgreement)Marshal.GetDelegateForFunctionPointer(_NCryptSecretAgreement,typeof(TSBNCryptSecretAgreement)))(hPrivKey, hPubKey, ref phSecret, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptSetProperty(IntPtr hObject, [MarshalAs(UnmanagedType.LPWStr)] string pszProperty, IntPtr pbInput, uint cbInput, uint dwFlags)
  	{
  		// Once finalized, a key keeps the properties set here.
  		GetProcedureAddress(ref _NCryptSetProperty, NCRYPT, "NCryptSetProperty");
  		if (_NCryptSetProperty == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptSetProperty)Marshal.GetDelegateForFunctionPointer(_NCryptSetProperty,typeof(TSBNCryptSetProperty)))(hObject, pszProperty, pbInput, cbInput, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptSignHash(IntPtr hKey, IntPtr pPaddingInfo, IntPtr pbHashValue, uint cbHashValue, IntPtr pbSignature, uint cbSignature, IntPtr pcbResult, uint dwFlags)
  	{
  		// pcbResult is an IntPtr here, unlike the ref uint used elsewhere, so the caller supplies
  		// a pointer to four writable bytes.
  		GetProcedureAddress(ref _NCryptSignHash, NCRYPT, "NCryptSignHash");
  		if (_NCryptSignHash == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptSignHash)Marshal.GetDelegateForFunctionPointer(_NCryptSignHash,typeof(TSBNCryptSignHash)))(hKey, pPaddingInfo, pbHashValue, cbHashValue, pbSignature, cbSignature, pcbResult, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptTranslateHandle(ref IntPtr phProvider, ref IntPtr phKey, IntPtr hLegacyProv, IntPtr hLegacyKey, uint dwLegacyKeySpec, uint dwFlags)
  	{
  		// Both provider and key handles come back by ref from the legacy hLegacyProv and
  		// hLegacyKey pair.
  		GetProcedureAddress(ref _NCryptTranslateHandle, NCRYPT, "NCryptTranslateHandle");
  		if (_NCryptTranslateHandle == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptTranslateHandle)Marshal.GetDelegateForFunctionPointer(_NCryptTranslateHandle,typeof(TSBNCryptTranslateHandle)))(ref phProvider, ref phKey, hLegacyProv, hLegacyKey, dwLegacyKeySpec, dwFlags);
  	}
  	
  	[System.Security.SecuritySafeCritical]
  	public static uint NCryptVerifySignature(IntPtr hKey, IntPtr pPaddingInfo, IntPtr pbHashValue, uint cbHashValue, IntPtr pbSignature, uint cbSignature, uint dwFlags)
  	{
  		// There is no output buffer; the returned status alone gives the verification result.
  		GetProcedureAddress(ref _NCryptVerifySignature, NCRYPT, "NCryptVerifySignature");
  		if (_NCryptVerifySignature == IntPtr.Zero)
  		return unchecked((uint)(-1));
  		return ((TSBNCryptVerifySignature)Marshal.GetDelegateForFunctionPointer(_NCryptVerifySignature,typeof(TSBNCryptVerifySignature)))(hKey, pPaddingInfo, pbHashValue, cbHashValue, pbSignature, cbSignature, dwFlags);
  	}
  	
  	#endregion
  	
  	#region Global pointers

  	/// <summary>
  	/// These hold the resolved export addresses and are zero until GetProcedureAddress sets them.
  	/// Each wrapper passes its own field by ref and then tests it, and the overloads of
  	/// NCryptOpenKey and of NCryptOpenStorageProvider each share one field.
  	/// </summary>
  	internal static IntPtr
  	_CryptUIDlgViewCertificate,
  	_CryptUIDlgSelectCertificate,
  	_CryptUIWizImport,
  	_NCryptCreatePersistedKey,
  	_NCryptDecrypt,
  	_NCryptDeleteKey,
  	_NCryptDeriveKey,
  	_NCryptEncrypt,
  	_NCryptEnumAlgorithms,
  	_NCryptEnumKeys,
  	_NCryptEnumStorageProviders,
  	_NCryptExportKey,
  	_NCryptFinalizeKey,
  	_NCryptFreeBuffer,
  	_NCryptFreeObject,
  	_NCryptGetProperty,
  	_NCryptImportKey,
  	_NCryptIsAlgSupported,
  	_NCryptIsKeyHandle,
  	_NCryptNotifyChangeKey,
  	_NCryptOpenKey,
  	_NCryptOpenStorageProvider,
  	_NCryptSecretAgreement,
  	_NCryptSetProperty,
  	_NCryptSignHash,
  	_NCryptTranslateHandle,
  	_NCryptVerifySignature,
  	_NCryptKeyDerivation;
  	
  	#endregion
  	#endregion
  }
  #endregion
}
