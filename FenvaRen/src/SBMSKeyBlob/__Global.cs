/*
 * Serializes private keys into key blobs: a header holding type, version and a key-kind word,
 * followed by a body produced by a per-algorithm writer. WriteMSKeyBlobEx picks the route from the
 * algorithm identifier's runtime type. It sends RSA and DSA keys through WriteMSKeyBlob, and
 * builds GOST blobs itself using WriteCPGOSTPrivateKey, which wraps the key and encodes it as
 * ASN.1. Callers pass OutSize as the capacity of OutBuffer. When that is too small, the methods
 * return false with OutSize set to the required size, so a second call with a larger buffer can
 * succeed. WriteRSAPUBKEY and EncodeRSAPublicKey are separate helpers for RSA public-key headers
 * and ASN.1 public keys.
 */
namespace SBMSKeyBlob
{
using SBConstants;
using SBASN1;
using SBASN1Tree;
using System;
using SBPEM;
using SBRandom;
using SBSHA;
using SBUtils;
using SBAlgorithmIdentifier;
using SBMath;
using SBRSA;
using SBStrUtils;
using SBDSA;
using System.Runtime.CompilerServices;
using SBGOST2814789;
using static SBUtils.__Global;
using static SBASN1.__Global;
using static SBConstants.__Global;
using static SBRandom.__Global;
using static SBGOST2814789.__Global;

#pragma warning disable 1591

[System.Runtime.InteropServices.ComVisible(true)]
public partial class __Global {
/// <summary>
/// These are error codes for this namespace; of them, only BUFFER_TOO_SMALL and INVALID_FORMAT are
/// returned by code here, both from WriteRSAPUBKEY.
/// </summary>
public const int SB_MSKEYBLOB_ERROR_UNSUPPORTED_BLOB_TYPE = 8449;
public const int SB_MSKEYBLOB_ERROR_INVALID_FORMAT = 8450;
public const int SB_MSKEYBLOB_ERROR_UNSUPPORTED_VERSION = 8451;
public const int SB_MSKEYBLOB_ERROR_BUFFER_TOO_SMALL = 8452;
public const int SB_MSKEYBLOB_ERROR_NO_PRIVATE_KEY = 8453;
public const int SB_MSKEYBLOB_ERROR_UNSUPPORTED_ALGORITHM = 8454;
/// <summary>
/// These are blob type values. PUBLICKEYBLOB and PRIVATEKEYBLOB select the magic in WriteRSAPUBKEY,
/// and PRIVATEKEYBLOB is the first header byte of a GOST blob.
/// </summary>
internal const int MS_SIMPLEKEYBLOB = 0x1;
internal const int MS_PUBLICKEYBLOB = 0x6;
internal const int MS_PRIVATEKEYBLOB = 0x7;
internal const int MS_PLAINTEXTKEYBLOB = 0x8;
internal const int MS_VERSION = 0x2;
/// <summary>
/// Besides being the version byte at offset 12 of a GOST blob, this value (32) is also the required
/// GOST key length and the size of each key buffer in WriteCPGOSTPrivateKey.
/// </summary>
internal const int MS_CP_VERSION = 0x20;
/// <summary>
/// These are BlobType selectors for WriteMSKeyBlob: 2 picks the DSS writer and 1 picks the RSA
/// writer.
/// </summary>
public const int SB_KEY_BLOB_RSA = 1;
public const int SB_KEY_BLOB_DSS = 2;
/// <summary>
/// Copied into KEK before a GOST private key is wrapped; it must hold at least MS_CP_VERSION bytes
/// because that many are copied.
/// </summary>
private static readonly byte[] DefaultKEK = {
0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    
private static readonly byte[] AlternateKEK = {
0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

/// <summary>
/// Writes an 8-byte header followed by an RSA or DSS private key body into OutBuffer, using OutSize
/// as capacity on input and bytes written on output. The required size comes from EstimateBlobSize.
/// An exception there goes to DefaultExceptionHandler and is either rethrown or turned into false
/// with OutSize 0. Example: with OutSize 100 and an estimate of 148, OutSize becomes 148 and false
/// is returned with OutBuffer untouched.
/// </summary>
public static bool WriteMSKeyBlob(byte[] Buffer, 
    ref byte[] OutBuffer, 
    ref int OutSize, 
    byte BlobType) { 
    int Size = 0;
    int TmpOutSize = 0;
    int TmpLength = 0;
    bool __WriteMSKeyBlob = false;
    
    try {
        Size = EstimateBlobSize(Buffer, BlobType);
    } catch (Exception E) {
        if (DefaultExceptionHandler(E))
            throw;
        
        OutSize = 0;
        __WriteMSKeyBlob = false;
        return __WriteMSKeyBlob;
    }
    
    if (Size > OutSize) {
        OutSize = Size;
        __WriteMSKeyBlob = false;
        return __WriteMSKeyBlob;
    }
    
    TmpOutSize = 0;
    // Header bytes 0 to 3 are the same for both key kinds. They are written before the body writer
    // is chosen, so OutBuffer is modified before success is known.
    OutBuffer[0] = 7;
    OutBuffer[1] = 2;
    OutBuffer[2] = 0;
    OutBuffer[3] = 0;
    // The key-kind word is chosen by BlobType and is zero for any other value; the constant
    // comparisons are always true and do not affect the choice.
    if ((2 >= 0) && (BlobType == 2))
        TmpLength = 2228224;
    else if ((1 >= 0) && (BlobType == 1))
        TmpLength = 10747904;
    else
        TmpLength = 0;
    
    // The word is stored big-endian in bytes 4 to 7, unlike the little-endian fields written by
    // WriteRSAPUBKEY.
    OutBuffer[4] = (byte) (TmpLength >> 24);
    OutBuffer[5] = (byte) ((TmpLength >> 16) & 0xFF);
    OutBuffer[6] = (byte) ((TmpLength >> 8) & 0xFF);
    OutBuffer[7] = (byte) (TmpLength & 0xFF);
    TmpOutSize += 8;
    // The word just written is tested again to choose the body writer, so a zero word from an
    // unknown BlobType yields -1 and a false result. Each writer starts at offset 8, and its
    // return value is taken as the body length.
    if ((2228224 >= 0) && (TmpLength == 2228224))
        TmpLength = WriteDSSPrivateKey(Buffer, ref OutBuffer, TmpOutSize);
    else if ((10747904 >= 0) && (TmpLength == 10747904))
        TmpLength = WriteRSAPrivateKey(Buffer, ref OutBuffer, TmpOutSize);
    else
        TmpLength = -1;
    
    if (TmpLength != -1) {
        // Example: a 400-byte body reports OutSize 408.
        OutSize = 8 + TmpLength;
        __WriteMSKeyBlob = true;
    } else
        __WriteMSKeyBlob = false;
    
    return __WriteMSKeyBlob;
}

/// <summary>
/// Chooses the blob format from the runtime type of Algorithm. GOST blobs are assembled in the
/// temporary Blob and copied to OutBuffer only on success. Blob is released in the finally block on
/// every path, including the early returns.
/// </summary>
public static bool WriteMSKeyBlobEx(byte[] Buffer, ref byte[] OutBuffer, ref int OutSize, TElAlgorithmIdentifier Algorithm) {
    byte[] Blob = null;
    bool __WriteMSKeyBlobEx = false;
    
    try {
        SetLength(ref Blob, 0);
        // MS_SIMPLEKEYBLOB is 1, the same value as SB_KEY_BLOB_RSA, so the RSA case reaches
        // WriteMSKeyBlob's RSA branch.
        if (Algorithm is TElRSAAlgorithmIdentifier)
            __WriteMSKeyBlobEx = WriteMSKeyBlob(Buffer, ref OutBuffer, ref OutSize, (byte) MS_SIMPLEKEYBLOB);
        else if (Algorithm is TElDSAAlgorithmIdentifier)
            __WriteMSKeyBlobEx = WriteMSKeyBlob(Buffer, ref OutBuffer, ref OutSize, (byte) SB_KEY_BLOB_DSS);
        else if (Algorithm is TElGOST3410AlgorithmIdentifier) {
            // A successful GOST blob is 114 bytes: a 16-byte header plus the 98-byte body that
            // WriteCPGOSTPrivateKey requires. A smaller capacity is answered with the required
            // size and false.
            if (OutSize < 114) {
                OutSize = 114;
                __WriteMSKeyBlobEx = false;
                return __WriteMSKeyBlobEx;
            }
            
            SetLength(ref Blob, 114);
            Blob[0] = (byte) (MS_PRIVATEKEYBLOB & 0xFF);
            Blob[1] = 2;
            Blob[2] = 0;
            Blob[3] = 0;
            int TmpLength;
			// The key-kind word depends on whether the OID is the 1994 or the 2001 GOST R 34.10
			// identifier. Any other OID gives zero, and the blob is still built with that zero
			// word.
			if (CompareContent(Algorithm.AlgorithmOID, SB_OID_GOST_R3410_1994))
                TmpLength = 0x1E2E0000;
            else if (CompareContent(Algorithm.AlgorithmOID, SB_OID_GOST_R3410_2001))
                TmpLength = 0x232E0000;
            else
                TmpLength = 0;

            Blob[4] = (byte) (TmpLength >> 24);
            Blob[5] = (byte) ((TmpLength >> 16) & 0xFF);
            Blob[6] = (byte) ((TmpLength >> 8) & 0xFF);
            Blob[7] = (byte) (TmpLength & 0xFF);
            // Bytes 8 to 11 take the four characters of the ASCII literal, followed by the version
            // byte and three zero bytes.
            Blob[8] = (byte) "MAG1"[0];
            Blob[9] = (byte) "MAG1"[1];
            Blob[10] = (byte) "MAG1"[2];
            Blob[11] = (byte) "MAG1"[3];
            Blob[12] = (byte) MS_CP_VERSION;
            Blob[13] = 0;
            Blob[14] = 0;
            Blob[15] = 0;
            // The body starts at offset 16. A return of 0 means the key was rejected or encoding
            // failed, and OutSize is then cleared.
            TmpLength = WriteCPGOSTPrivateKey(Buffer, ref Blob, 16, Algorithm);
            if (TmpLength > 0) {
                OutSize = TmpLength + 16;
                // Copies OutSize (114) bytes, which relies on OutBuffer being at least as large as
                // the capacity the caller passed.
                SBMove(Blob, 0, OutBuffer, 0, OutSize);
                __WriteMSKeyBlobEx = true;
            } else {
                __WriteMSKeyBlobEx = false;
                OutSize = 0;
            }
        } else {
            __WriteMSKeyBlobEx = false;
            OutSize = 0;
            return __WriteMSKeyBlobEx;
        }
    } finally {
        ReleaseArray(ref Blob);
    }
    
    return __WriteMSKeyBlobEx;
}

/// <summary>
/// Writes a 12-byte RSA public-key header at StartIndex: a magic chosen by BlobType, then BitLen
/// and PubExp, each as a little-endian 32-bit value. Size is the space available on input and 12 on
/// success; the result is 0 or an SB_MSKEYBLOB error code. Example: BitLen 2048 gives bytes 00 08
/// 00 00, and PubExp 65537 gives 01 00 01 00.
/// </summary>
internal static int WriteRSAPUBKEY(int BlobType, uint BitLen, uint PubExp, ref byte[] Buffer, int StartIndex, ref int Size) {
    uint TmpMagic = 0;
    int __WriteRSAPUBKEY = 0;
    int MinLen = 12;
    // When space is too short, 12 is reported in Size so the caller can retry.
    if (Size < MinLen) {
        Size = MinLen;
        __WriteRSAPUBKEY = SB_MSKEYBLOB_ERROR_BUFFER_TOO_SMALL;
        return __WriteRSAPUBKEY;
    }
    
    if (BlobType == MS_PUBLICKEYBLOB)
        TmpMagic = 826364754;
    else if (BlobType == MS_PRIVATEKEYBLOB)
        TmpMagic = 843141970;
    else {
        // Any other blob type returns INVALID_FORMAT, leaving Size and Buffer unchanged.
        __WriteRSAPUBKEY = SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
        return __WriteRSAPUBKEY;
    }
    
    Buffer[StartIndex] = (byte) (TmpMagic & 0xFF);
    Buffer[StartIndex+1] = (byte) ((TmpMagic >> 8) & 0xFF);
    Buffer[StartIndex+2] = (byte) ((TmpMagic >> 16) & 0xFF);
    Buffer[StartIndex+3] = (byte) ((TmpMagic >> 24) & 0xFF);
    Buffer[StartIndex+4] = (byte) (BitLen & 0xFF);
    Buffer[StartIndex+5] = (byte) ((BitLen >> 8) & 0xFF);
    Buffer[StartIndex+6] = (byte) ((BitLen >> 16) & 0xFF);
    Buffer[StartIndex+7] = (byte) ((BitLen >> 24) & 0xFF);
    Buffer[StartIndex+8] = (byte) (PubExp & 0xFF);
    Buffer[StartIndex+9] = (byte) ((PubExp >> 8) & 0xFF);
    Buffer[StartIndex+10] = (byte) ((PubExp >> 16) & 0xFF);
    Buffer[StartIndex+11] = (byte) ((PubExp >> 24) & 0xFF);
    Size = MinLen;
    return 0;
}

/// <summary>
/// Encodes the modulus and exponent as an ASN.1 SEQUENCE of two INTEGERs and returns the
/// SaveToBuffer result, passing OutBuffer and OutSize straight through. The nested finally blocks
/// free the Pair tree and release the scratch buffer even if encoding throws.
/// </summary>
internal static bool EncodeRSAPublicKey(byte[] Modulus, byte[] Exponent, ref byte[] OutBuffer, ref int OutSize) {
    byte[] buf = null;
    int ModulusLength;
    int ExponentLength;
    TElASN1ConstrainedTag Pair;
    TElASN1SimpleTag Tag;
    int ArrayOffset;
    bool __EncodeRSAPublicKey = false;
    
    try {
        if (Modulus == null)
            ModulusLength = 0;
        else
            ModulusLength = ((Array)(Modulus)).Length;
        
        if (Exponent == null)
            ExponentLength = 0;
        else
            ExponentLength = ((Array)(Exponent)).Length;
        
        Pair = TElASN1ConstrainedTag.CreateInstance();
        Pair.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
        Tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Pair.GetField(Pair.AddField(false)));
        Tag.TagId = SBASN1.__Global.SB_ASN1_INTEGER;
        // INTEGER content is two's complement, so a leading byte of 0x80 or more gets a zero byte
        // prepended to keep the value positive. Example: a 256-byte modulus starting with C3
        // becomes 257 bytes starting 00 C3.
        if (Modulus[0] < 0x80) {
            SetLength(ref buf, ModulusLength);
            ArrayOffset = 0;
        } else {
            SetLength(ref buf, ModulusLength + 1);
            buf[0] = 0;
            ArrayOffset = 1;
        }
        
        try {
            // Copies after the optional zero byte; buf.Length - ArrayOffset equals the input
            // length in both branches.
            SBMove(Modulus, 0, buf, ArrayOffset, ((Array)(buf)).Length - ArrayOffset);
            // Stored as a clone because buf is resized and reused for the exponent.
            Tag.Content = CloneArray(buf);
            Tag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Pair.GetField(Pair.AddField(false)));
            Tag.TagId = SBASN1.__Global.SB_ASN1_INTEGER;
            if (Exponent[0] < 0x80) {
                SetLength(ref buf, ExponentLength);
                ArrayOffset = 0;
            } else {
                SetLength(ref buf, ExponentLength + 1);
                buf[0] = 0;
                ArrayOffset = 1;
            }
            
            SBMove(Exponent, 0, buf, ArrayOffset, ((Array)(buf)).Length - ArrayOffset);
            Tag.Content = CloneArray(buf);
            __EncodeRSAPublicKey = Pair.SaveToBuffer(ref OutBuffer, ref OutSize);
        } finally {
            object TempObj = Pair;
            FreeAndNil(ref TempObj);
            Pair = (TElASN1ConstrainedTag) TempObj;
        }
    } finally {
        ReleaseArray(ref buf);
    }
    
    return __EncodeRSAPublicKey;
}

/// <summary>
/// Wraps a 32-byte GOST private key and writes the resulting 98-byte ASN.1 structure at Offset in
/// Dest. It returns 98 on success, and 0 when the key length is wrong, wrapping fails or the
/// encoding has any other size. All scratch arrays are released in the outer finally block,
/// including on early returns.
/// </summary>
internal static int WriteCPGOSTPrivateKey(byte[] Buffer, ref byte[] Dest, int Offset, TElAlgorithmIdentifier Algorithm) {
    int __WriteCPGOSTPrivateKey = 0;
    byte[] UKM = null;
    byte[] Check = null;
    byte[] Check2 = null;
    byte[] TempKey = null;
    byte[] KEK = null;
    byte[] KeyWrapped = null;
    byte[] KeyBlob = null;
    int BlobSize;
    TElASN1ConstrainedTag Pair;
    TElASN1ConstrainedTag Tag;
    
    // Rejects a null key or any length other than 32 before anything is allocated.
    if (Buffer == null || ((Array)(Buffer)).Length != MS_CP_VERSION) {
        __WriteCPGOSTPrivateKey = 0;
        return __WriteCPGOSTPrivateKey;
    }
    
    try {
        SetLength(ref UKM, 8);
        SetLength(ref Check, 4);
        SetLength(ref Check2, 4);
        SetLength(ref TempKey, MS_CP_VERSION);
        SetLength(ref KeyWrapped, MS_CP_VERSION);
        SetLength(ref KEK, MS_CP_VERSION);
        SetLength(ref KeyBlob, MS_CP_VERSION);
        // A new random 8-byte UKM is generated for each call; it is both an input to the wrap and
        // the first field of the encoded structure.
        SBRndGenerate(ref UKM, 8);
        SBMove(Buffer, 0, TempKey, 0, MS_CP_VERSION);
        SBMove(DefaultKEK, 0, KEK, 0, MS_CP_VERSION);
        BlobSize = MS_CP_VERSION;
        int TmpMACSize = 4;
        // KeyWrapCryptoPro fills KeyWrapped and a 4-byte MAC in Check2; if it returns false, this
        // method returns 0.
        if (!KeyWrapCryptoPro(UKM, TempKey, KEK, ref KeyWrapped, ref BlobSize, ref Check2, ref TmpMACSize)) {
            __WriteCPGOSTPrivateKey = 0;
            return __WriteCPGOSTPrivateKey;
        }
        
        // Check is the trailing outer OCTET STRING and is always four zero bytes, unlike the MAC
        // held in Check2.
        Check[0] = 0;
        Check[1] = 0;
        Check[2] = 0;
        Check[3] = 0;
        // Builds SEQUENCE { SEQUENCE { OCTET STRING UKM, SEQUENCE { OCTET STRING wrapped key,
        // OCTET STRING MAC }, [A0] { BIT STRING, [A0] algorithm identifier } }, OCTET STRING Check
        // }. The casts below rely on AddField(true) giving a constructed child and AddField(false)
        // a simple one.
        Pair = TElASN1ConstrainedTag.CreateInstance();
        Pair.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
        try {
            Pair.AddField(true);
            Pair.AddField(false);
            Tag = Pair.GetField(0) as TElASN1ConstrainedTag;
            Tag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
            Tag.AddField(false);
            Tag.AddField(true);
            Tag.AddField(true);
            (Tag.GetField(0) as TElASN1SimpleTag).TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
            (Tag.GetField(0) as TElASN1SimpleTag).Content = UKM;
            Tag = Tag.GetField(1) as TElASN1ConstrainedTag;
            Tag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
            Tag.AddField(false);
            (Tag.GetField(0) as TElASN1SimpleTag).TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
            (Tag.GetField(0) as TElASN1SimpleTag).Content = KeyWrapped;
            Tag.AddField(false);
            (Tag.GetField(1) as TElASN1SimpleTag).TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
            (Tag.GetField(1) as TElASN1SimpleTag).Content = Check2;
            // The third child of the inner SEQUENCE is retagged to the context-specific value
            // 0xA0.
            Tag = ((Pair.GetField(0) as TElASN1ConstrainedTag).GetField(2) as TElASN1ConstrainedTag);
            Tag.TagId = 0xA0;
            Tag.AddField(false);
            (Tag.GetField(0) as TElASN1SimpleTag).TagId = 0x03;
            (Tag.GetField(0) as TElASN1SimpleTag).Content = BytesOfString("\u0007\u0080");
            Tag.AddField(true);
            // Algorithm writes its own identifier into this child, and the tag is then overwritten
            // with 0xA0.
            Algorithm.SaveToTag(Tag.GetField(1) as TElASN1ConstrainedTag);
            Tag.GetField(1).TagId = 0xA0;
            // When the second element holds three fields, only the third is dropped; any other
            // shape is kept as saved.
            if ((Tag.GetField(1) as TElASN1ConstrainedTag).Count >= 2 && (((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag).Count == 3))
                ((Tag.GetField(1) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag).RemoveField(2);
            
            (Pair.GetField(1) as TElASN1SimpleTag).TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
            (Pair.GetField(1) as TElASN1SimpleTag).Content = Check;
            // SaveToBuffer is called twice, starting from BlobSize 0 and resizing KeyBlob to
            // BlobSize after each call, so the second call writes into a buffer of the size the
            // first set.
            BlobSize = 0;
            Pair.SaveToBuffer(ref KeyBlob, ref BlobSize);
            SetLength(ref KeyBlob, BlobSize);
            Pair.SaveToBuffer(ref KeyBlob, ref BlobSize);
            SetLength(ref KeyBlob, BlobSize);
        } finally {
            object TempObj = Pair;
            FreeAndNil(ref TempObj);
            Pair = (TElASN1ConstrainedTag) TempObj;
        }
        
        // Any encoded length other than 98 counts as failure, which keeps WriteMSKeyBlobEx's fixed
        // 114-byte layout consistent.
        if (BlobSize != 98) {
            __WriteCPGOSTPrivateKey = 0;
            return __WriteCPGOSTPrivateKey;
        }
        
        // Dest must have room for 98 bytes starting at Offset; this method does not check that.
        SBMove(KeyBlob, 0, Dest, Offset, BlobSize);
        __WriteCPGOSTPrivateKey = 98;
    } finally {
        ReleaseArray(ref UKM);
        ReleaseArray(ref Check);
        ReleaseArray(ref Check2);
        ReleaseArray(ref TempKey);
        ReleaseArray(ref KEK);
        ReleaseArray(ref KeyWrapped);
        ReleaseArray(ref KeyBlob);
    }
    
    return __WriteCPGOSTPrivateKey;
}
}
}
