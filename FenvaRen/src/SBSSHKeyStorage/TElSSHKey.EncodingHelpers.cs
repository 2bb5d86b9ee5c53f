/*
 * Serialises and parses the key material of a TElSSHKey. On the parse side, DecryptBlobAES
 * decrypts a region of a blob in place, and ReadPrivateKeyParams reads length-prefixed private
 * values that it joins with public values already held in fields to produce FKeyBlob. On the
 * output side, small encoders build length-prefixed buffers, SplitBase64Lines wraps Base64 text,
 * FormatPublicKeyLine writes a decimal text line from the RSA public fields and FComment, and
 * UpdateHeaders keeps FHeaders in step with FSubject and FComment. BuildSSH1PrivateKeyBlob turns
 * FKeyBlob into a private-key buffer with check bytes, optionally encrypted under a
 * passphrase-derived key.
 */
using System;
using SBTypes;
using SBUtils;
using SBStringList;
using SBStrUtils;
using SBSSHUtils;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBEncoding;
using SBHashFunction;
using SBCryptoProv;
using SBRandom;
using SBMath;

namespace SBSSHKeyStorage
{
    using SBUtils = global::SBUtils.__Global;
    using SBStrUtils = global::SBStrUtils.__Global;
    using SBSSHUtils = global::SBSSHUtils.__Global;
    using SBEncoding = global::SBEncoding.__Global;
    using SBMath = global::SBMath.__Global;
    using SBRandom = global::SBRandom.__Global;

    public partial class TElSSHKey : TSBDisposableBase
    {

        /// <summary>
        /// Decrypts Size bytes of Blob starting at Index, in place. Returns false without touching
        /// Blob when Size is not whole 16-byte blocks; for example, Size 40 leaves a remainder of
        /// 8.
        /// </summary>
        private bool DecryptBlobAES(byte[] Blob, int Index, int Size, byte[] KeyStr)
        {
            bool result;
            byte[] TS = null;
            TElSymmetricCrypto AES;
            TElSymmetricKeyMaterial Keys;
            int Len;
            result = false;
            if ((Size % 16) > 0)
            {
                return result;
            }
            AES = new TElAESSymmetricCrypto(28679, TSBSymmetricCryptoMode.cmCBC, (TElCustomCryptoProvider)null);
            // Padding is off and the IV is all zeros, so each call decrypts exactly the given
            // blocks, independent of any earlier call.
            AES.Padding = TSBSymmetricCipherPadding.cpNone;
            Keys = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
            try
            {
                Keys.Key = KeyStr;
                Keys.IV = SBUtils.ZeroArray(16);
                AES.KeyMaterial = Keys;
                Len = Size;
                // The ciphertext is first copied to TS because the output is written back over the
                // same Blob region it came from.
                SBUtils.SetLength(ref TS, Size);
                SBUtils.SBMove(Blob, Index, TS, 0, Size);
                AES.Decrypt(TS, 0, Size, ref Blob, Index, ref Len);
                SBUtils.ReleaseArray(ref TS);
                result = true;
            }
            finally
            {
                {
                    object v = AES;
                    SBUtils.FreeAndNil(ref v);
                    AES = (TElSymmetricCrypto) v;
                }
                {
                    object v = Keys;
                    SBUtils.FreeAndNil(ref v);
                    Keys = (TElSymmetricKeyMaterial) v;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads private values from Blob and builds FKeyBlob from them together with public values
        /// that must already be in the fields. Returns false for any other FAlgorithm value, an
        /// empty built blob, or a swallowed exception.
        /// </summary>
        private bool ReadPrivateKeyParams(byte[] Blob, int Index, int Size)
        {
            bool result;
            byte[] P = default(byte[]);
            byte[] Q = default(byte[]);
            byte[] QInv = default(byte[]);
            System.Exception E = default(System.Exception);
            result = false;
            if (FAlgorithm == 0)
            {
                try
                {
                    FRSAPrivateExponent = SBSSHUtils.ReadBuffer(Blob, Index, Size);
                    // Each value is a 4-byte length followed by its bytes, so the next value
                    // starts 4 + length further on. A 128-byte exponent moves Index by 132.
                    Index += 4 + ((FRSAPrivateExponent != null) ? ((System.Array)FRSAPrivateExponent).Length : 0);
                    P = SBSSHUtils.ReadBuffer(Blob, Index, Size);
                    Index += 4 + ((P != null) ? ((System.Array)P).Length : 0);
                    Q = SBSSHUtils.ReadBuffer(Blob, Index, Size);
                    Index += 4 + ((Q != null) ? ((System.Array)Q).Length : 0);
                    QInv = SBSSHUtils.ReadBuffer(Blob, Index, Size);
                    TrimParams();
                    try
                    {
                        // Modulus and public exponent come from fields set earlier, so this method
                        // must run after the public part has been read. P, Q and QInv are
                        // temporaries released in the finally block below.
                        FKeyBlob = __Global.BuildPKCSRSABlob(FRSAPublicModulus, FRSAPublicExponent, FRSAPrivateExponent, P, Q, QInv, false);
                        if (((FKeyBlob != null) ? ((System.Array)FKeyBlob).Length : 0) > 0)
                        {
                            result = true;
                        }
                    }
                    finally
                    {
                        SBUtils.ReleaseArray(ref P);
                        SBUtils.ReleaseArray(ref Q);
                        SBUtils.ReleaseArray(ref QInv);
                    }
                }
                catch (System.Exception Ex)
                {
                    // The exception is rethrown only when DefaultExceptionHandler returns true;
                    // otherwise it is swallowed and result stays false.
                    E = Ex;
                    if (SBUtils.DefaultExceptionHandler(E))
                    {
                        throw;
                    }
                }
            }
            else if (FAlgorithm == 1)
            {
                try
                {
                    // Only the private value X is read here; P, Q, G and Y must already be in
                    // their fields when BuildPKCSDSSBlob runs.
                    FDSSX = SBSSHUtils.ReadBuffer(Blob, Index, Size);
                    TrimParams();
                    FKeyBlob = __Global.BuildPKCSDSSBlob(FDSSP, FDSSQ, FDSSG, FDSSY, FDSSX);
                    if (((FKeyBlob != null) ? ((System.Array)FKeyBlob).Length : 0) > 0)
                    {
                        result = true;
                    }
                }
                catch (System.Exception Ex)
                {
                    E = Ex;
                    if (SBUtils.DefaultExceptionHandler(E))
                    {
                        throw;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Prefixes a 4-byte length to Buf, first adding a leading zero byte whenever Buf[0] is
        /// non-zero. For example, {80 01} becomes length 3 followed by {00 80 01}, while {00 80}
        /// stays as 2 bytes after its length.
        /// </summary>
        private byte[] EncodeMPInt(byte[] Buf)
        {
            byte[] result;
            byte[] sBuf = default(byte[]);
            byte[] hdr = default(byte[]);
            result = null;
            if (Buf[0] != 0)
            {
                SBUtils.SetLength(ref result, ((Buf != null) ? ((System.Array)Buf).Length : 0) + 1);
                result[0] = 0;
                SBUtils.SBMove(Buf, 0, result, 1, (Buf != null) ? ((System.Array)Buf).Length : 0);
            }
            else
            {
                result = SBStrUtils.SBCopy(Buf);
            }
            hdr = SBUtils.GetBytes32((uint)(((result != null) ? ((System.Array)result).Length : 0)));
            sBuf = SBUtils.SBConcatArrays(hdr, result);
            SBUtils.ReleaseArrays(ref hdr, ref result);
            return sBuf;
        }

        /// <summary>
        /// Builds a 4-byte length header followed by the bytes; a null Buf gives a length of 0.
        /// </summary>
        private byte[] EncodeString(byte[] Buf)
        {
            byte[] result;
            byte[] hdr = default(byte[]);
            hdr = SBUtils.GetBytes32((uint)(((Buf != null) ? ((System.Array)Buf).Length : 0)));
            result = SBUtils.SBConcatArrays(hdr, Buf);
            SBUtils.ReleaseArray(ref hdr);
            return result;
        }

        /// <summary>
        /// Writes one length header for the three buffers combined, followed by their bytes. For
        /// example, lengths 3, 0 and 5 give a header of 8 and then 8 bytes.
        /// </summary>
        private byte[] EncodeConcatString(byte[] B1, byte[] B2, byte[] B3)
        {
            byte[] result;
            byte[] sHdr = default(byte[]);
            byte[] t = default(byte[]);
            sHdr = SBUtils.GetBytes32((uint)(((B1 != null) ? ((System.Array)B1).Length : 0) + ((B2 != null) ? ((System.Array)B2).Length : 0) + 
            ((B3 != null) ? ((System.Array)B3).Length : 0)));
            t = SBUtils.SBConcatArrays(B1, B2, B3);
            result = SBUtils.SBConcatArrays(sHdr, t);
            SBUtils.ReleaseArrays(ref sHdr, ref t);
            return result;
        }

        /// <summary>
        /// Encodes S as UTF-8 and length-prefixes it. The length counts UTF-8 bytes, not
        /// characters.
        /// </summary>
        private byte[] EncodeUTF8String(string S)
        {
            byte[] result;
            byte[] buf = default(byte[]);
            buf = SBStrUtils.StrToUTF8(S);
            result = EncodeString(buf);
            SBUtils.ReleaseArray(ref buf);
            return result;
        }

        /// <summary>
        /// Replaces Res with a new concatenated array and releases the old one, so callers must not
        /// keep using the previous Res reference.
        /// </summary>
        private void AppendBuffer(ref byte[] Res, byte[] Buf)
        {
            byte[] t = Res;
            Res = SBUtils.SBConcatArrays(t, Buf);
            SBUtils.ReleaseArray(ref t);
        }

        private void AppendBuffers(ref byte[] Res, byte[] Buf1, byte[] Buf2)
        {
            byte[] t = Res;
            Res = SBUtils.SBConcatArrays(t, Buf1, Buf2);
            SBUtils.ReleaseArray(ref t);
        }

        /// <summary>
        /// Base64-encodes Buf and inserts a line feed after every 70 characters. It then makes sure
        /// the text ends in one; 100 characters give a line of 70 and a line of 30, each ending in
        /// "\n".
        /// </summary>
        private string SplitBase64Lines(byte[] Buf)
        {
            string result;
            int i;
            string s = default(string);
            int T;
            result = SBStrUtils.EmptyString;
            s = SBEncoding.Base64EncodeArray(Buf, false);
            T = ((s != null) ? s.Length : 0);
            i = 1;
            // Walks i from 1 to the text length inclusive: T is raised by one, and the loop stops
            // when i reaches it.
            if (i <= T)
            {
                T++;
                do
                {
                    result = result + new string(s[i - 1], 1);
                    if (((i % 70) == 0))
                    {
                        result = result + "\n";
                    }
                    i += 1;
                } while (!(i == T));
            }
            // When the length is an exact multiple of 70, the loop already ended the text with
            // "\n", so no second one is added.
            if (result[((result != null) ? result.Length : 0) - 1] != '\n')
            {
                result = result + "\n";
            }
            return result;
        }

        /// <summary>
        /// Writes the ASCII line "&lt;modulus bits&gt; &lt;exponent&gt; &lt;modulus&gt;
        /// &lt;comment&gt;\n" in decimal into Buffer. Size is in/out: if the line needs more than
        /// Size bytes, Size is set to the needed length and 3335 is returned with nothing copied.
        /// On success it returns 0; an exception that is not rethrown gives 3334.
        /// </summary>
        private int FormatPublicKeyLine(ref int Size, byte[] Buffer)
        {
            int result;
            byte[] _X = null;
            byte[] _Y = null;
            TLInt Sx = default(TLInt);
            TLInt Sy = default(TLInt);
            TLInt Tx = default(TLInt);
            TLInt Ty = default(TLInt);
            int I;
            int Bits;
            int L;
            int L_Temp;
            try
            {
                SBMath.LCreate(out Sx);
                SBMath.LCreate(out Sy);
                SBMath.LCreate(out Tx);
                SBMath.LCreate(out Ty);
                try
                {
                    SBUtils.PointerToLInt(ref Sx, FRSAPublicExponent, ((FRSAPublicExponent != null) ? ((System.Array)FRSAPublicExponent).Length : 0));
                    SBUtils.PointerToLInt(ref Sy, FRSAPublicModulus, ((FRSAPublicModulus != null) ? ((System.Array)FRSAPublicModulus).Length : 0));
                    Bits = (int) SBMath.LBitCount(Sy);
                    SBUtils.SetLength(ref _X, 8);
                    SBUtils.SetLength(ref _Y, 8);
                    I = 0;
                    while (Bits > 0)
                    {
                        _X[I] = (byte)((Bits % 10) + '0');
                        Bits = (int) (Bits / 10);
                        I += 1;
                    }
                    L = I;
                    // The space follows the digits. The reversal then fills _Y[0..3] with "1024",
                    // and L += 2 moves L to 5, just past the space.
                    _Y[L] = 32;
                    L -= 1;
                    for (I = 0; I <= L; I++)
                    {
                        _Y[I] = _X[L + 1 - 1 - I];
                    }
                    L += 2;
                    Bits = (int) SBMath.LBitCount(Sx);
                    // (Bits + 2) / 3 digit slots are enough, because each decimal digit holds more
                    // than 3 bits. A 17-bit exponent such as 65537 gets 6 slots and uses 5.
                    SBUtils.SetLength(ref _X, ((Bits + 2) / 3));
                    SBUtils.SetLength(ref _Y, ((Bits + 2) / 3) + L + 1);
                    I = 0;
                    while (!SBMath.LNull(Sx))
                    {
                        // Divides by 10, keeps the remainder digit from Ty and continues with the
                        // quotient until the value reaches zero.
                        SBMath.LDivSh(Sx, 10, Tx, Ty);
                        _X[I] = (byte)((Ty.Digits[0]) + '0');
                        SBMath.LCopy(ref Sx, Tx);
                        I += 1;
                    }
                    L_Temp = I;
                    for (I = 0; I <= L_Temp - 1; I++)
                    {
                        _Y[L + I] = _X[L_Temp - 1 - I];
                    }
                    _Y[(L + L_Temp) + 1 - 1] = 32;
                    // After "1024 " and "65537 ", L moves from 5 to 11, the start of the modulus
                    // digits.
                    L += L_Temp + 1;
                    Bits = (int) SBMath.LBitCount(Sy);
                    SBUtils.SetLength(ref _X, ((Bits + 2) / 3));
                    SBUtils.SetLength(ref _Y, ((Bits + 2) / 3) + L);
                    I = 0;
                    while (!SBMath.LNull(Sy))
                    {
                        SBMath.LDivSh(Sy, 10, Tx, Ty);
                        _X[I] = (byte)((Ty.Digits[0]) + '0');
                        SBMath.LCopy(ref Sy, Tx);
                        I += 1;
                    }
                    L_Temp = I;
                    for (I = 0; I <= L_Temp - 1; I++)
                    {
                        _Y[L + I] = _X[L_Temp - 1 - I];
                    }
                    _Y[(L + L_Temp) + 1 - 1] = 32;
                    L += L_Temp + 1;
                    _X = SBUtils.CloneArray(FComment);
                    // The comment bytes are copied as they are, followed by a single line feed
                    // (10).
                    L_Temp = ((_X != null) ? ((System.Array)_X).Length : 0) + 1;
                    SBUtils.SetLength(ref _Y, L + L_Temp);
                    SBUtils.SBMove(_X, 0, _Y, L, L_Temp - 1);
                    _Y[(L + L_Temp) - 1] = 10;
                    // The required length is only known after the whole line is built, so a short
                    // Buffer is reported after the work is done.
                    if (L + L_Temp > Size)
                    {
                        Size = L + L_Temp;
                        result = 3335;
                        return result;
                    }
                    Size = L + L_Temp;
                    SBUtils.SBMove(_Y, 0, Buffer, 0, Size);
                    result = 0;
                    return result;
                }
                finally
                {
                    SBMath.LDestroy(ref Sx);
                    SBMath.LDestroy(ref Sy);
                    SBMath.LDestroy(ref Tx);
                    SBMath.LDestroy(ref Ty);
                    SBUtils.ReleaseArray(ref _Y);
                    SBUtils.ReleaseArray(ref _X);
                }
            }
            catch (System.Exception E)
            {
                // Exceptions are rethrown only when DefaultExceptionHandler asks for it; otherwise
                // they become the 3334 result.
                if (SBUtils.DefaultExceptionHandler(E))
                {
                    throw;
                }
                else
                {
                    result = 3334;
                    return result;
                }
            }
        }

        /// <summary>
        /// Rewrites each "Subject: " or "Comment: " line in FHeaders whose text differs from the
        /// UTF-8 bytes in FSubject or FComment. If no such line exists and the field is non-empty,
        /// it appends one. Every matching line is rewritten, including duplicates.
        /// </summary>
        private void UpdateHeaders()
        {
            byte[] Buf = default(byte[]);
            bool HaveSubject = false;
            bool HaveComment = false;
            int i;
            int T;
            // With no headers T is -1, so the loop body is skipped and only the appends below can
            // run.
            T = FHeaders.Count - 1;
            i = 0;
            if (i <= T)
            {
                T++;
                do
                {
                    if (SBStrUtils.StringStartsWith(FHeaders[i], "Subject: "))
                    {
                        // Both prefixes are 9 characters of ASCII, so dropping 9 UTF-8 bytes
                        // leaves the header's value for comparison.
                        SBUtils.SetLength(ref Buf, (SBStrUtils.StrToUTF8(FHeaders[i]) != null ? ((System.Array)SBStrUtils.StrToUTF8(FHeaders[i])).Length : 0) - 9);
                        SBUtils.SBMove(SBStrUtils.StrToUTF8(FHeaders[i]), 9, Buf, 0, (Buf != null) ? ((System.Array)Buf).Length : 0);
                        if ((Buf != null ? ((System.Array)Buf).Length : 0) != (FSubject != null ? ((System.Array)FSubject).Length : 0) ||
                        !SBUtils.CompareMem(Buf, 0, FSubject, 0, (Buf != null) ? ((System.Array)Buf).Length : 0))
                        {
                            FHeaders[i] = "Subject: " + SBStrUtils.UTF8ToStr(FSubject);
                        }
                        HaveSubject = true;
                    }
                    else if (SBStrUtils.StringStartsWith(FHeaders[i], "Comment: "))
                    {
                        SBUtils.SetLength(ref Buf, (SBStrUtils.StrToUTF8(FHeaders[i]) != null ? ((System.Array)SBStrUtils.StrToUTF8(FHeaders[i])).Length : 0) - 9);
                        SBUtils.SBMove(SBStrUtils.StrToUTF8(FHeaders[i]), 9, Buf, 0, (Buf != null) ? ((System.Array)Buf).Length : 0);
                        if ((Buf != null ? ((System.Array)Buf).Length : 0) != (FComment != null ? ((System.Array)FComment).Length : 0) ||
                        !SBUtils.CompareMem(Buf, 0, FComment, 0, (Buf != null) ? ((System.Array)Buf).Length : 0))
                        {
                            FHeaders[i] = "Comment: " + SBStrUtils.UTF8ToStr(FComment);
                        }
                        HaveComment = true;
                    }
                    i += 1;
                } while (!(i == T));
            }
            // An empty or null FSubject adds no header, but an existing Subject line is still
            // rewritten above to "Subject: " with an empty value.
            if (!HaveSubject && ((FSubject != null ? ((System.Array)FSubject).Length : 0) > 0))
            {
                FHeaders.Add("Subject: " + SBStrUtils.UTF8ToStr(FSubject));
            }
            if (!HaveComment && ((FComment != null ? ((System.Array)FComment).Length : 0) > 0))
            {
                FHeaders.Add("Comment: " + SBStrUtils.UTF8ToStr(FComment));
            }
            SBUtils.ReleaseArray(ref Buf);
        }

        /// <summary>
        /// Encrypts the whole of Blob in place, in CBC mode with an all-zero 8-byte IV. Padding is
        /// off and nothing here pads or checks the length.
        /// </summary>
        private void Encrypt3DES(byte[] Key, ref byte[] Blob)
        {
            TElSymmetricCrypto E3D;
            TElSymmetricKeyMaterial Keys;
            int Len;
            E3D = new TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode.cmCBC, (TElCustomCryptoProvider)null);
            E3D.Padding = TSBSymmetricCipherPadding.cpNone;
            Keys = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
            try
            {
                Keys.Key = Key;
                Keys.IV = SBUtils.ZeroArray(8);
                E3D.KeyMaterial = Keys;
                Len = (Blob != null) ? ((System.Array)Blob).Length : 0;
                E3D.Encrypt(Blob, 0, Len, ref Blob, 0, ref Len);
            }
            finally
            {
                {
                    object v = E3D;
                    SBUtils.FreeAndNil(ref v);
                    E3D = (TElSymmetricCrypto) v;
                }
                {
                    object v = Keys;
                    SBUtils.FreeAndNil(ref v);
                    Keys = (TElSymmetricKeyMaterial) v;
                }
            }
        }

        /// <summary>
        /// Builds a private-key buffer from FKeyBlob: 4 check bytes, then d, QInv, Q and P, each as
        /// a 2-byte bit count and minimal big-endian bytes, zero-extended to a multiple of 8. A
        /// non-empty passphrase encrypts it. Returns an empty array if decoding fails.
        /// </summary>
        private byte[] BuildSSH1PrivateKeyBlob(string Passphrase)
        {
            byte[] Result = default(byte[]);
            byte[] Modulus = null;
            byte[] PublicExponent = null;
            byte[] PrivateExponent = null;
            byte[] P = null;
            byte[] Q = null;
            byte[] QInv = null;
            byte[] DP = null;
            byte[] DQ = null;
            byte[] NoPadKey = null;
            byte[] Hash = null;
            byte[] IV = null;
            SBUtils.SetLength(ref Result, 0);
            int ModulusSize = 0;
            int PublicExponentSize = 0;
            int PrivateExponentSize = 0;
            int PSize = 0;
            int QSize = 0;
            int DPSize = 0;
            int DQSize = 0;
            int QInvSize = 0;
            try
            {
                TElRSAKeyMaterial rsa = new TElRSAKeyMaterial();
                try
                {
                    // The first call passes unsized buffers to learn each component's size. The
                    // second call, after allocation, fills them.
                    rsa.DecodePrivateKey(FKeyBlob, 0, (FKeyBlob != null) ? ((System.Array)FKeyBlob).Length : 0, ref Modulus, 0, ref ModulusSize, ref PublicExponent, 0, ref PublicExponentSize, ref PrivateExponent, 0, ref PrivateExponentSize, ref P, 0, ref PSize, ref Q, 0, ref QSize, ref DP, 0, ref DPSize, ref DQ, 0, ref DQSize, ref QInv, 0, ref QInvSize);
                    // Any missing component returns the empty Result; the finally blocks still
                    // free rsa and release the arrays.
                    if (ModulusSize <= 0 || PublicExponentSize <= 0 || PrivateExponentSize <= 0 || PSize <= 0 || QSize <= 0 || DPSize <= 0 || DQSize <= 0 || QInvSize <= 0)
                    {
                        return Result;
                    }
                    SBUtils.SetLength(ref Modulus, ModulusSize);
                    SBUtils.SetLength(ref PublicExponent, PublicExponentSize);
                    SBUtils.SetLength(ref PrivateExponent, PrivateExponentSize);
                    SBUtils.SetLength(ref P, PSize);
                    SBUtils.SetLength(ref Q, QSize);
                    SBUtils.SetLength(ref QInv, QInvSize);
                    SBUtils.SetLength(ref DP, DPSize);
                    SBUtils.SetLength(ref DQ, DQSize);
                    if (!rsa.DecodePrivateKey(FKeyBlob, 0, (FKeyBlob != null) ? ((System.Array)FKeyBlob).Length : 0, ref Modulus, 0, ref ModulusSize, ref PublicExponent, 0, ref PublicExponentSize, ref PrivateExponent, 0, ref PrivateExponentSize, ref P, 0, ref PSize, ref Q, 0, ref QSize, ref DP, 0, ref DPSize, ref DQ, 0, ref DQSize, ref QInv, 0, ref QInvSize))
                    {
                        return Result;
                    }
                }
                finally
                {
                    {
                        object v = rsa;
                        SBUtils.FreeAndNil(ref v);
                        rsa = (TElRSAKeyMaterial) v;
                    }
                }
                // Room for the 4 check bytes plus a 2-byte header per value at its full stored
                // size. Stripping leading zeros only shrinks values, so the buffer is always large
                // enough.
                SBUtils.SetLength(ref NoPadKey, 4 + PrivateExponentSize + 2 + PSize + 2 + QSize + 2 + QInvSize + 2);
                int Padding = 0;
                uint Rnd = 0;
                // Two random bytes are written twice, so bytes 0–1 equal bytes 2–3. A reader can
                // compare them after decrypting.
                Rnd = SBRandom.SBRndGenerate(65535);
                NoPadKey[0] = (byte)((Rnd >> 8) & 255);
                NoPadKey[1] = (byte)(Rnd & 255);
                NoPadKey[2] = (byte)((Rnd >> 8) & 255);
                NoPadKey[3] = (byte)(Rnd & 255);
                int _d = 4;
                long KeyBitCount = 0;
                KeyBitCount = BitCount(PrivateExponent);
                // Padding counts leading bytes beyond what the bit count needs. A 1024-bit d
                // stored in 129 bytes gives (1024+7)>>3 = 128, so Padding is 1; the header is 04
                // 00 and 128 bytes are copied from offset 1.
                Padding = PrivateExponentSize - ((int)((KeyBitCount + 7) >> 3));
                NoPadKey[_d + 0] = (byte)((int)(KeyBitCount >> 8));
                NoPadKey[_d + 1] = (byte)((int)(KeyBitCount & 255));
                SBUtils.SBMove(PrivateExponent, Padding, NoPadKey, _d + 2, PrivateExponentSize - Padding);
                _d += 2 + PrivateExponentSize - Padding;
                KeyBitCount = BitCount(QInv);
                Padding = QInvSize - ((int)((KeyBitCount + 7) >> 3));
                NoPadKey[_d + 0] = (byte)((int)(KeyBitCount >> 8));
                NoPadKey[_d + 1] = (byte)((int)(KeyBitCount & 255));
                SBUtils.SBMove(QInv, Padding, NoPadKey, _d + 2, QInvSize - Padding);
                _d += 2 + QInvSize - Padding;
                KeyBitCount = BitCount(Q);
                Padding = QSize - ((int)((KeyBitCount + 7) >> 3));
                NoPadKey[_d + 0] = (byte)((int)(KeyBitCount >> 8));
                NoPadKey[_d + 1] = (byte)((int)(KeyBitCount & 255));
                SBUtils.SBMove(Q, Padding, NoPadKey, _d + 2, QSize - Padding);
                _d += 2 + QSize - Padding;
                KeyBitCount = BitCount(P);
                Padding = PSize - ((int)((KeyBitCount + 7) >> 3));
                NoPadKey[_d + 0] = (byte)((int)(KeyBitCount >> 8));
                NoPadKey[_d + 1] = (byte)((int)(KeyBitCount & 255));
                SBUtils.SBMove(P, Padding, NoPadKey, _d + 2, PSize - Padding);
                _d += 2 + PSize - Padding;
                int Total = _d;
                // Rounds the total up to the 8-byte block size; for example, 300 becomes 304.
                if ((Total % 8) > 0)
                {
                    Total += 8 - (Total % 8);
                    SBUtils.SetLength(ref NoPadKey, Total);
                }
                SBUtils.SetLength(ref Hash, 0);
                if (((Passphrase != null) ? Passphrase.Length : 0) > 0)
                {
                    // The passphrase bytes are hashed once, and the code then reads the first 16
                    // bytes of the digest as two 8-byte keys.
                    TElHashFunction MD5 = new TElHashFunction(28930, (TElCustomCryptoProvider)null);
                    Hash = SBUtils.BytesOfString(Passphrase);
                    MD5.Update(Hash);
                    Hash = MD5.Finish();
                    {
                        object v = MD5;
                        SBUtils.FreeAndNil(ref v);
                        MD5 = (TElHashFunction) v;
                    }
                    SBUtils.SetLength(ref IV, 8);
                    SBUtils.FillChar(IV, 8, 0, 0);
                    TElSymmetricCrypto des = new TElSymmetricCrypto(28674, TSBSymmetricCryptoMode.cmCBC, (TElCustomCryptoProvider)null);
                    des.Padding = TSBSymmetricCipherPadding.cpNone;
                    TElSymmetricKeyMaterial kmat = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
                    kmat.IV = IV;
                    // Key bytes 0–7 drive the first and last steps and bytes 8–15 the middle one:
                    // encrypt, decrypt, encrypt, each in CBC mode over all Total bytes.
                    SBUtils.SBMove(Hash, 0, IV, 0, 8);
                    kmat.Key = IV;
                    try
                    {
                        SBUtils.SetLength(ref Result, Total);
                        des.KeyMaterial = kmat;
                        _d = Total;
                        des.Encrypt(NoPadKey, 0, Total, ref Result, 0, ref _d);
                        SBUtils.SBMove(Hash, 8, IV, 0, 8);
                        des.KeyMaterial.Key = IV;
                        _d = Total;
                        des.Decrypt(Result, 0, Total, ref NoPadKey, 0, ref _d);
                        SBUtils.SBMove(Hash, 0, IV, 0, 8);
                        des.KeyMaterial.Key = IV;
                        _d = Total;
                        des.Encrypt(NoPadKey, 0, Total, ref Result, 0, ref _d);
                    }
                    finally
                    {
                        {
                            object v = des;
                            SBUtils.FreeAndNil(ref v);
                            des = (TElSymmetricCrypto) v;
                        }
                        {
                            object v = kmat;
                            SBUtils.FreeAndNil(ref v);
                            kmat = (TElSymmetricKeyMaterial) v;
                        }
                    }
                }
                else
                {
                    // With no passphrase the check-byte and value layout is returned unencrypted.
                    Result = NoPadKey;
                }
            }
            finally
            {
                SBUtils.ReleaseArrays(ref Modulus, ref PublicExponent, ref PrivateExponent, ref P, ref Q, ref QInv, ref DP, ref DQ);
                SBUtils.ReleaseArrays(ref NoPadKey, ref Hash, ref IV);
            }
            return Result;
        }
    }
}
