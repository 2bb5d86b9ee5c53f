/*
 * Maps Authenticode digest algorithm values to numeric identifiers, OIDs and names, and back
 * again, and holds error codes and message texts about PE files, signatures and timestamps. The
 * identifier lookup indexes DigestAlgorithmIds by the enum's integer value.
 * GetAuthenticodeDigestAlgorithm(int) is the reverse switch, so the table and the switch must
 * change together. GetAuthenticodeDigestAlgorithmName runs the table lookup first and then a name
 * lookup. Smaller helpers hash a buffer, encode a uint as four bytes, pick a statement-type OID
 * and copy certificates from one storage to another.
 */
namespace SBAuthenticode {
[System.Runtime.InteropServices.ComVisible(true)]
public static partial class __Global
{
  /// <summary>
  /// Each ac* constant equals the acd* member of the same algorithm, so the two spellings compare
  /// equal and hit the same switch cases.
  /// </summary>
  public const SBAuthenticode.TSBAuthenticodeDigestAlgorithm acMD5 = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdMD5; /* returns TSBAuthenticodeDigestAlgorithm */
  public const SBAuthenticode.TSBAuthenticodeDigestAlgorithm acSHA1 = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA1; /* returns TSBAuthenticodeDigestAlgorithm */
  public const SBAuthenticode.TSBAuthenticodeDigestAlgorithm acSHA224 = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA224; /* returns TSBAuthenticodeDigestAlgorithm */
  public const SBAuthenticode.TSBAuthenticodeDigestAlgorithm acSHA256 = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA256; /* returns TSBAuthenticodeDigestAlgorithm */
  public const SBAuthenticode.TSBAuthenticodeDigestAlgorithm acSHA384 = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA384; /* returns TSBAuthenticodeDigestAlgorithm */
  public const SBAuthenticode.TSBAuthenticodeDigestAlgorithm acSHA512 = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA512; /* returns TSBAuthenticodeDigestAlgorithm */
  public const SBAuthenticode.TSBAuthenticodeDigestAlgorithm acSHA3_224 = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_224; /* returns TSBAuthenticodeDigestAlgorithm */
  public const SBAuthenticode.TSBAuthenticodeDigestAlgorithm acSHA3_256 = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_256; /* returns TSBAuthenticodeDigestAlgorithm */
  public const SBAuthenticode.TSBAuthenticodeDigestAlgorithm acSHA3_384 = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_384; /* returns TSBAuthenticodeDigestAlgorithm */
  public const SBAuthenticode.TSBAuthenticodeDigestAlgorithm acSHA3_512 = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_512; /* returns TSBAuthenticodeDigestAlgorithm */
  /// <summary>
  /// acPrivate equals acsIndividual, so a switch on the statement type handles it under the
  /// acsIndividual case, as GetStatementTypeOID does.
  /// </summary>
  public const SBAuthenticode.TSBAuthenticodeStatementType acPrivate = SBAuthenticode.TSBAuthenticodeStatementType.acsIndividual; /* returns TSBAuthenticodeStatementType */
  public const SBAuthenticode.TSBAuthenticodeStatementType acCommercial = SBAuthenticode.TSBAuthenticodeStatementType.acsCommercial; /* returns TSBAuthenticodeStatementType */
  public const int SB_AUTHENTICODE_ERROR_BASE = 9216; /* returns Integer */
  /// <summary>
  /// Each specific code is the base plus an offset, from 9217 (base + 1) for an invalid argument to
  /// 9230 (base + 14) for an unsupported signature.
  /// </summary>
  public const int SB_AUTHENTICODE_ERROR_INVALID_ARGUMENT = 9217; /* returns Integer */
  public const int SB_AUTHENTICODE_ERROR_CANCELLED = 9218; /* returns Integer */
  public const int SB_AUTHENTICODE_ERROR_FILE_TOO_SMALL = 9219; /* returns Integer */
  public const int SB_AUTHENTICODE_ERROR_INVALID_EXECUTABLE = 9220; /* returns Integer */
  public const int SB_AUTHENTICODE_ERROR_INVALID_PE_FORMAT = 9221; /* returns Integer */
  public const int SB_AUTHENTICODE_ERROR_NO_SIGNATURES = 9222; /* returns Integer */
  public const int SB_AUTHENTICODE_ERROR_SIGNATURE_CORRUPTED = 9223; /* returns Integer */
  public const int SB_AUTHENTICODE_ERROR_FILE_NOT_OPEN = 9224; /* returns Integer */
  public const int SB_AUTHENTICODE_ERROR_SIGNATURE_NOT_LAST = 9225; /* returns Integer */
  public const int SB_AUTHENTICODE_ERROR_SIGNATURE_TIMESTAMPED = 9226; /* returns Integer */
  public const int SB_AUTHENTICODE_ERROR_CANNOT_TIMESTAMP = 9227; /* returns Integer */
  public const int SB_AUTHENTICODE_ERROR_INVALID_TIMESTAMP = 9228; /* returns Integer */
  public const int SB_AUTHENTICODE_ERROR_NO_PENDING_TIMESTAMP = 9229; /* returns Integer */
  public const int SB_AUTHENTICODE_ERROR_SIGNATURE_NOT_SUPPORTED = 9230; /* returns Integer */
  /// <summary>
  /// Only SAuthenticodeInvalidHeaderOffset among these texts has format placeholders; the rest are
  /// used as fixed text.
  /// </summary>
  internal const string SAuthenticodeStreamTooSmall = "File size is too small, so it is not a correct EXE-file"; /* returns String */
  internal const string SAuthenticodeInvalidEXE = "The file seems not to be a valid EXE-file as it doesn\'t contain a correct MZ stamp"; /* returns String */
  internal const string SAuthenticodeInvalidPE = "The file seems not to be a valid PE-file as it doesn\'t contain a correct PE stamp"; /* returns String */
  internal const string SAuthenticodeInvalidSignatureParameters = "Signature parameters are invalid"; /* returns String */
  internal const string SAuthenticodeSignatureTooSmall = "Signature section is too small, so it must be corrupted"; /* returns String */
  internal const string SAuthenticodeInvalidSignatureSize = "Actual signature size differs from the size stored in the signature"; /* returns String */
  internal const string SAuthenticodeMagicNumberNotFound = "There is no \"magic\" number, the signature must be corrupted"; /* returns String */
  internal const string SAuthenticodeInvalidContentType = "Invalid authenticode content type"; /* returns String */
  internal const string SAuthenticodeInvalidSignedData = "Invalid authenticode signed data"; /* returns String */
  internal const string SAuthenticodeInvalidStructure = "Invalid authenticode signed data structure"; /* returns String */
  internal const string SAuthenticodeInvalidPEImageDataOID = "Invalid PE image data OID"; /* returns String */
  internal const string SAuthenticodeInvalidPEImageDataStructure = "Invalid PE image data structure"; /* returns String */
  internal const string SAuthenticodeInvalidPEImageDataFlags = "PE image data flags are not supported"; /* returns String */
  internal const string SAuthenticodeInvalidPEImageDataStamp = "Invalid PE image stamp"; /* returns String */
  internal const string SAuthenticodeInvalidDigest = "Cannot get signed digest"; /* returns String */
  internal const string SAuthenticodeNoSignatures = "No authenticode signature"; /* returns String */
  internal const string SAuthenticodeInvalidAlgorithm = "Invalid algorithm or unsupported algorithm"; /* returns String */
  internal const string SAuthenticodeFileNotOpen = "No PE file open"; /* returns String */
  internal const string SAuthenticodeSignatureNotLast = "Authenticode block is not at the file end so, it\'s not safe to remove it"; /* returns String */
  internal const string SAuthenticodeSignatureTimestamped = "Cannot change a timestamped signature, remove the timestamp first"; /* returns String */
  internal const string SAuthenticodeUnknownStatement = "Statement type cannot have \"unknown\" value"; /* returns String */
  internal const string SAuthenticodeNoPrivateKey = "The signing certificate must have its private key available"; /* returns String */
  internal const string SAuthenticodeNilSigningCertificate = "Signing certificate cannot be null/nil"; /* returns String */
  internal const string SAuthenticodeCancelled = "Operation cancelled"; /* returns String */
  internal const string SAuthenticodeInvalidArgument = "Invalid argument value"; /* returns String */
  internal const string SAuthenticodeCannotTimestamp = "Failed to generate a timestamp request"; /* returns String */
  internal const string SAuthenticodeInvalidTimestampResponse = "Invalid response from timestamp server"; /* returns String */
  internal const string SAuthenticodeNoPendingTimestamp = "No pending timestamp; call StartTimestamp method first"; /* returns String */
  /// <summary>
  /// Placeholder {0} is the PE header offset and {1} is the file size, so whoever formats it must
  /// pass them in that order.
  /// </summary>
  internal const string SAuthenticodeInvalidHeaderOffset = "PE header offset {0} is greater then file size {1}"; /* returns String */
  internal const int AuthenticodeTagMark = 13398; /* returns Integer */
  /// <summary>
  /// Indexed by the enum's integer value. From index 1 on, the entries are, in order, the
  /// identifiers that GetAuthenticodeDigestAlgorithm(int) maps back to MD5, SHA1, SHA224, SHA256,
  /// SHA384, SHA512 and the four SHA3 sizes. 65535 at index 0 has no case there and maps back to
  /// acdUnknown.
  /// </summary>
  private static readonly int[] DigestAlgorithmIds = new int[] { 65535, 28930, 28929, 28935, 28932, 28933, 28934, 28943, 28946, 28944, 28945 };  /* TSBAuthenticodeDigestAlgorithm */
#pragma warning disable 1591, 1572, 1571

  /// <summary>
  /// Casts the enum to int and uses it as the index, so an integer value outside 0..10 throws
  /// IndexOutOfRangeException, since the array has 11 entries.
  /// </summary>
  public static int GetDigestAlgorithm(SBAuthenticode.TSBAuthenticodeDigestAlgorithm Algorithm) {
    return DigestAlgorithmIds[(int)Algorithm];
  }

  /// <summary>
  /// Returns the SBConstants OID for the algorithm without passing it through CloneArray, unlike
  /// GetStatementTypeOID. Any value without a case here gives EmptyArray().
  /// </summary>
  public static byte[] GetDigestAlgorithmOID(SBAuthenticode.TSBAuthenticodeDigestAlgorithm Algorithm) {
    SBAuthenticode.TSBAuthenticodeDigestAlgorithm a = Algorithm;
    byte[] b;
    switch (a) {
      case SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdMD5 : b = (byte[])(SBConstants.__Global.SB_OID_MD5); break;
      case SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA1 : b = (byte[])(SBConstants.__Global.SB_OID_SHA1); break;
      case SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA224 : b = (byte[])(SBConstants.__Global.SB_OID_SHA224); break;
      case SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA256 : b = (byte[])(SBConstants.__Global.SB_OID_SHA256); break;
      case SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA384 : b = (byte[])(SBConstants.__Global.SB_OID_SHA384); break;
      case SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA512 : b = (byte[])(SBConstants.__Global.SB_OID_SHA512); break;
      case SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_224 : b = (byte[])(SBConstants.__Global.SB_OID_SHA3_224); break;
      case SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_256 : b = (byte[])(SBConstants.__Global.SB_OID_SHA3_256); break;
      case SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_384 : b = (byte[])(SBConstants.__Global.SB_OID_SHA3_384); break;
      case SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_512 : b = (byte[])(SBConstants.__Global.SB_OID_SHA3_512); break;
      default : b = SBUtils.__Global.EmptyArray(); break;
    }
    return b;
  }

  /// <summary>
  /// Reverses DigestAlgorithmIds. For example, 28932 gives acdSHA256, while 65535 or any unlisted
  /// identifier gives acdUnknown.
  /// </summary>
  public static SBAuthenticode.TSBAuthenticodeDigestAlgorithm GetAuthenticodeDigestAlgorithm(int Algorithm) {
    int a = Algorithm;
    SBAuthenticode.TSBAuthenticodeDigestAlgorithm b; 
    switch (a) {
      case 28929 : b = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA1; break;
      case 28930 : b = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdMD5; break;
      case 28935 : b = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA224; break;
      case 28932 : b = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA256; break;
      case 28933 : b = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA384; break;
      case 28934 : b = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA512; break;
      case 28943 : b = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_224; break;
      case 28946 : b = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_256; break;
      case 28944 : b = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_384; break;
      case 28945 : b = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_512; break;
      default : b = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdUnknown; break;
    }
    return b;
  }

  /// <summary>
  /// Compares the OID by content against each known digest OID in turn and returns the first match;
  /// if none matches, the result is acdUnknown.
  /// </summary>
  public static SBAuthenticode.TSBAuthenticodeDigestAlgorithm GetAuthenticodeDigestAlgorithm(byte[] OID) {
    SBAuthenticode.TSBAuthenticodeDigestAlgorithm result;
    if (SBUtils.__Global.CompareContent(OID, (byte[])SBConstants.__Global.SB_OID_MD5)) {
      result = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdMD5;
    }
    else if (SBUtils.__Global.CompareContent(OID, (byte[])SBConstants.__Global.SB_OID_SHA1)) {
      result = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA1;
    }
    else if (SBUtils.__Global.CompareContent(OID, (byte[])SBConstants.__Global.SB_OID_SHA224)) {
      result = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA224;
    }
    else if (SBUtils.__Global.CompareContent(OID, (byte[])SBConstants.__Global.SB_OID_SHA256)) {
      result = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA256;
    }
    else if (SBUtils.__Global.CompareContent(OID, (byte[])SBConstants.__Global.SB_OID_SHA384)) {
      result = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA384;
    }
    else if (SBUtils.__Global.CompareContent(OID, (byte[])SBConstants.__Global.SB_OID_SHA512)) {
      result = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA512;
    }
    else if (SBUtils.__Global.CompareContent(OID, (byte[])SBConstants.__Global.SB_OID_SHA3_224)) {
      result = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_224;
    }
    else if (SBUtils.__Global.CompareContent(OID, (byte[])SBConstants.__Global.SB_OID_SHA3_256)) {
      result = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_256;
    }
    else if (SBUtils.__Global.CompareContent(OID, (byte[])SBConstants.__Global.SB_OID_SHA3_384)) {
      result = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_384;
    }
    else if (SBUtils.__Global.CompareContent(OID, (byte[])SBConstants.__Global.SB_OID_SHA3_512)) {
      result = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdSHA3_512;
    }
    else {
      result = SBAuthenticode.TSBAuthenticodeDigestAlgorithm.acdUnknown;
    }
    return result;
  }

  /// <summary>
  /// Two lookups: enum to identifier through GetDigestAlgorithm, then identifier to name through
  /// GetAlgorithmNameByAlgorithm. An out-of-range enum throws in the first step, before any name
  /// lookup.
  /// </summary>
  public static string GetAuthenticodeDigestAlgorithmName(SBAuthenticode.TSBAuthenticodeDigestAlgorithm Algorithm) {
    int a = 0;
    a = (int)(SBAuthenticode.__Global.GetDigestAlgorithm(Algorithm));
    return (string)(SBConstants.__Global.GetAlgorithmNameByAlgorithm(a));
  }

#pragma warning restore 1591, 1572, 1571
  /// <summary>
  /// Same text as the ASCII stamp below, with a zero character before each character, so both byte
  /// forms of the stamp are available.
  /// </summary>
  internal static readonly SBConstants.TByteArrayConst SB_AUTHENTICODE_PE_IMAGE_DATA_UNICODE_STAMP = (SBConstants.TByteArrayConst)"\0<\0<\0<\0O\0b\0s\0o\0l\0e\0t\0e\0>\0>\0>";
  internal static readonly SBConstants.TByteArrayConst SB_AUTHENTICODE_PE_IMAGE_DATA_ASCII_STAMP = (SBConstants.TByteArrayConst)"<<<Obsolete>>>";
  internal static readonly SBConstants.TByteArrayConst SB_OID_TIMESTAMP_REQUEST = (SBConstants.TByteArrayConst)"";
  internal static long G_TickCounter = 0;
  /// <summary>
  /// Adds one to G_TickCounter on each call; the counter starts at zero and nothing here resets it.
  /// </summary>
  internal static void TickCounter() {
    G_TickCounter++;
  }

  /// <summary>
  /// Writes the value least significant byte first: 0x01020304 becomes the bytes 04 03 02 01.
  /// </summary>
  internal static byte[] UInt32ToBytes(uint Value) {
    byte[] result = default(byte[]);
    SBUtils.__Global.SetLength(ref result, (int)4);
    result[0] = (byte)(Value & 255u);
    result[1] = (byte)(Value >> 8 & 255u);
    result[2] = (byte)(Value >> 16 & 255u);
    result[3] = (byte)(Value >> 24 & 255u);
    return result;
  }

  /// <summary>
  /// Builds a hash object for the given identifier with no crypto provider, feeds it the whole
  /// buffer and returns the digest. A null or empty buffer skips Update, so the digest of empty
  /// input comes back.
  /// </summary>
  internal static byte[] HashBuffer(int Algorithm, byte[] Buffer) {
    SBHashFunction.TElHashFunction hashObj = null;
    try {
      hashObj = new SBHashFunction.TElHashFunction((int)(Algorithm), (SBCryptoProv.TElCustomCryptoProvider)null);
      byte[] a = Buffer;
      int b;
      if (Buffer != null) {
        b = ((System.Array)a).Length;
      }
      else {
        b = 0;
      }
      int aSize = b;
      if (aSize != 0) {
        hashObj.Update(Buffer, 0, aSize);
      }
      // The return value is evaluated before the finally block runs, so the digest is already
      // taken when the hash object is freed.
      return (byte[])(hashObj.Finish());
    } finally {
      // FreeAndNil needs a ref object, so the reference goes through o and back. This runs even
      // when construction, Update or Finish throws.
      object o = hashObj;
      SBUtils.__Global.FreeAndNil(ref o);
      hashObj = (SBHashFunction.TElHashFunction)o;
    }
  }

  /// <summary>
  /// Unlike GetDigestAlgorithmOID, the result passes through CloneArray. Any statement type other
  /// than individual or commercial gives EmptyArray().
  /// </summary>
  internal static byte[] GetStatementTypeOID(SBAuthenticode.TSBAuthenticodeStatementType StatementType) {
    SBAuthenticode.TSBAuthenticodeStatementType a = StatementType;
    byte[] b;
    switch (a) {
      case SBAuthenticode.TSBAuthenticodeStatementType.acsIndividual : b = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_SPC_INDIVIDUAL_SP_KEY_PURPOSE); break;
      case SBAuthenticode.TSBAuthenticodeStatementType.acsCommercial : b = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_SPC_COMMERCIAL_SP_KEY_PURPOSE); break;
      default : b = SBUtils.__Global.EmptyArray(); break;
    }
    return b;
  }

  /// <summary>
  /// Adds each certificate of FromStorage to ToStorage in index order, passing true as Add's second
  /// argument. If either storage is null, it returns with nothing copied.
  /// </summary>
  internal static void CopyCertificates(SBCustomCertStorage.TElCustomCertStorage FromStorage, SBCustomCertStorage.TElCustomCertStorage ToStorage) {
    if (FromStorage == null || ToStorage == null) {
      return;
    }
    // Count is read once. With Count 3, i becomes 2 and then 3, and j runs 0, 1, 2. With Count 0,
    // i is -1 and the loop body never runs.
    int i = (int)(FromStorage.Count - 1);
    int j = 0;
    if (j <= i) {
      i++;
      do {
        // The item is cast to TElX509Certificate, so an entry of any other type throws
        // InvalidCastException and stops the copy partway.
        SBX509.TElX509Certificate c = (SBX509.TElX509Certificate)(FromStorage[j]);
        ToStorage.Add(c, true);
      } while (++j != i);
    }
  }
}
}
