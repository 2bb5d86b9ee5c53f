/*
 * Helper routines for SSH key files. They derive cipher keys from passphrases with two MD5 passes
 * (SSHCOMDeriveKey) or two counter-prefixed SHA-1 passes (PuTTYDeriveKey), compute an HMAC-SHA1
 * tag under a SHA-1-derived key, encode DSA private keys, scan line-oriented text byte by byte,
 * and write length-prefixed integers. Every routine is static and keeps no state between calls;
 * hash and key-material objects are created per call and freed in finally blocks along with
 * scratch buffers. GetLine only measures a line because its position arguments are passed by
 * value, while SkipEOL moves the caller's Index and Size by reference. Algorithm identifiers and
 * SSH key error codes are declared as constants on the same class, and Unit inherits all of it
 * unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SBStrUtils;
using SBUtils;
using SBConstants;
using SBHashFunction;
using SBRSA;
using SBTypes;
using SBBlowfish;
using SBAES;
using SBCryptoProv;
using SBDSA;
using SBECDSA;
using SBPublicKeyCrypto;
using SBX509;
using SBCustomCertStorage;
using SBRandom;
using SBPKCS10;
using SBPEM;
using SBASN1;
using SBASN1Tree;
using SBPKCS7;
using SBSSHKeyStorage;
using SBSSHConstants;
using SBCRL;
using SBCRLStorage;
using SBPKCS8;
namespace SBSSHKeyStorage
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class __Global
    {

        /// <summary>
        /// Builds a 24-byte key. Bytes 0–15 are MD5(passphrase), and bytes 16–23 are the first 8
        /// bytes of MD5(passphrase followed by those 16 bytes). A null passphrase is hashed as
        /// empty input.
        /// </summary>
        internal static byte[] SSHCOMDeriveKey(byte[] Passphrase)
        {
            SBHashFunction.TElHashFunction Hash = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null);
            byte[] Buf2 = null;
            try
            {
                byte[] Result;
                Hash.Update(Passphrase, 0, Passphrase != null ? Passphrase.Length : 0);
                Result = Hash.Finish();
                // Extends the 16-byte digest to 24 so the tail can be filled below; only the first
                // 16 bytes go into the second hash.
                SBUtils.__Global.SetLength(ref Result, 24);
                Hash.Reset();
                Hash.Update(Passphrase, 0, Passphrase != null ? Passphrase.Length : 0);
                // The second pass chains on the first digest, so bytes 16–23 depend on bytes 0–15.
                Hash.Update(Result, 0, 16);
                Buf2 = Hash.Finish();
                SBUtils.__Global.SetLength(ref Result, 24);
                // Only 8 of Buf2's 16 bytes are copied, which fills Result to exactly 24.
                SBUtils.__Global.SBMove(Buf2, 0, Result, 16, 8);
                return Result;
            }
            finally
            {
                object TempHashRes = Hash;
                SBUtils.__Global.FreeAndNil(ref TempHashRes);
                Hash = (SBHashFunction.TElHashFunction)(TempHashRes);
                SBUtils.__Global.ReleaseArray(ref Buf2);
            }
        }

        /// <summary>
        /// Encodes the DSA domain parameters P, Q and G, public value Y and private value X into a
        /// private-key blob. Any null component is passed with length 0.
        /// </summary>
        internal static byte[] BuildPKCSDSSBlob(byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] X)
        {
            SBPublicKeyCrypto.TElDSAKeyMaterial DSAKeyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial();
            try
            {
                int Size = 0;
                byte[] Result = default(byte[]);
                // Two-call pattern: the first call has no buffer and Size 0. Result is then sized
                // to whatever Size comes back, and the second call encodes into that buffer.
                DSAKeyMaterial.EncodePrivateKey(P, 0, P != null ? P.Length : 0, Q, 0, Q != null ? Q.Length : 0, G, 0, G != null ? G.Length : 0, Y, 0, Y != null ? Y.Length : 0, X, 0, X != null ? X.Length : 0, ref Result, 0, ref Size);
                SBUtils.__Global.SetLength(ref Result, Size);
                DSAKeyMaterial.EncodePrivateKey(P, 0, P != null ? P.Length : 0, Q, 0, Q != null ? Q.Length : 0, G, 0, G != null ? G.Length : 0, Y, 0, Y != null ? Y.Length : 0, X, 0, X != null ? X.Length : 0, ref Result, 0, ref Size);
                // Trims Result to the length reported by the second call.
                SBUtils.__Global.SetLength(ref Result, Size);
                return Result;
            }
            finally
            {
                object TempHashRes = DSAKeyMaterial;
                SBUtils.__Global.FreeAndNil(ref TempHashRes);
                DSAKeyMaterial = (SBPublicKeyCrypto.TElDSAKeyMaterial)(TempHashRes);
            }
        }

        /// <summary>
        /// Builds a 32-byte key from SHA-1 over a 4-byte big-endian counter followed by the
        /// passphrase bytes. Bytes 0–19 are SHA1(00 00 00 00 || pass), and bytes 20–31 are the
        /// first 12 bytes of SHA1(00 00 00 01 || pass).
        /// </summary>
        internal static byte[] PuTTYDeriveKey(string Passphrase)
        {
            byte[] ArraySize = null;
            SBHashFunction.TElHashFunction Hash = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
            byte[] ConvPassphrase = null;
            try
            {
                byte[] Result = default(byte[]);
                ConvPassphrase = SBUtils.__Global.BytesOfString(Passphrase);
                SBUtils.__Global.SetLength(ref ArraySize, 4);
                SBUtils.__Global.FillChar(ArraySize, 4, 0, 0);
                Hash.Update(ArraySize, 0, 4);
                Hash.Update(ConvPassphrase, 0, ConvPassphrase != null ? ConvPassphrase.Length : 0);
                Result = Hash.Finish();
                Hash.Reset();
                // Sets the counter to 1 in its last byte for the second block; the first three
                // bytes stay zero from the fill above.
                ArraySize[3] = 1;
                Hash.Update(ArraySize, 0, 4);
                Hash.Update(ConvPassphrase, 0, ConvPassphrase != null ? ConvPassphrase.Length : 0);
                // ArraySize is reused to hold the second 20-byte digest, since the counter is no
                // longer needed.
                ArraySize = Hash.Finish();
                // Grows the 20-byte first digest to 32 so that 12 bytes of the second digest fit
                // at offset 20.
                SBUtils.__Global.SetLength(ref Result, 32);
                SBUtils.__Global.SBMove(ArraySize, 0, Result, 20, 12);
                return Result;
            }
            finally
            {
                object TempHashRes = Hash;
                SBUtils.__Global.FreeAndNil(ref TempHashRes);
                Hash = (SBHashFunction.TElHashFunction)(TempHashRes);
                SBUtils.__Global.ReleaseArrays(ref ArraySize, ref ConvPassphrase);
            }
        }

        /// <summary>
        /// Computes HMAC-SHA1 over Data. The HMAC key is SHA1(PUTTYKEY_MAC_BEGIN || passphrase
        /// bytes), and the 20-byte tag is returned as a TMessageDigest160.
        /// </summary>
        internal static SBTypes.TMessageDigest160 PuTTYHMACSimple(string Passphrase, byte[] Data)
        {
            byte[] Key = null;
            byte[] PassKey = SBUtils.__Global.SBConcatArrays((byte[])SBSSHConstants.__Global.PUTTYKEY_MAC_BEGIN,
            SBUtils.__Global.BytesOfString(Passphrase));

            byte[] KeyHash = default(byte[]);
            SBHashFunction.TElHashFunction Hash = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
            try
            {
                Hash.Update(PassKey, 0, PassKey != null ? PassKey.Length : 0);
                KeyHash = Hash.Finish();
            }
            finally
            {
                object TempHash = Hash;
                SBUtils.__Global.FreeAndNil(ref TempHash);
                Hash = (SBHashFunction.TElHashFunction)(TempHash);
            }
            // The 20-byte key is shorter than the 64-byte SHA-1 block, so it is XORed with 0x36
            // and bytes 20–63 are set to 0x36. This equals zero-padding the key before the XOR.
            int KeyHashSize = KeyHash != null ? KeyHash.Length : 0;
            SBUtils.__Global.SetLength(ref Key, 64);
            for (int i = 0; i <= KeyHashSize - 1; i++)
                Key[i] = (byte)((int)(KeyHash[i]) ^ 0x36);
            SBUtils.__Global.FillChar(Key, 64 - KeyHashSize, 0x36, KeyHashSize);
            SBHashFunction.TElHashFunction Hash1 = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
            SBHashFunction.TElHashFunction Hash2 = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
            byte[] ResultInt = null;
            byte[] Result = null;
            SBTypes.TMessageDigest160 Digest = default(SBTypes.TMessageDigest160);
            try
            {
                // The inner hash absorbs the ipad block before Key is overwritten with the opad
                // block, so one buffer serves both.
                Hash1.Update(Key, 0, 64);
                for (int i = 0; i <= KeyHashSize - 1; i++)
                    Key[i] = (byte)((int)(KeyHash[i]) ^ 0x5C);
                SBUtils.__Global.FillChar(Key, 64 - KeyHashSize, 0x5C, KeyHashSize);
                Hash2.Update(Key, 0, 64);
                // Wipes the key block once both hashes have absorbed it.
                SBUtils.__Global.FillChar(Key, 64, 0, 0);
                Hash1.Update(Data, 0, Data != null ? Data.Length : 0);
                ResultInt = Hash1.Finish();
                // The outer hash takes the 20-byte inner digest after the opad block, which
                // completes the HMAC.
                Hash2.Update(ResultInt, 0, 20);
                Result = Hash2.Finish();
                SBUtils.__Global.BinaryToDigest(Result, ref Digest);
                return Digest;
            }
            finally
            {
                object TempHash = Hash1;
                SBUtils.__Global.FreeAndNil(ref TempHash);
                Hash1 = (SBHashFunction.TElHashFunction)(TempHash);
                TempHash = Hash2;
                SBUtils.__Global.FreeAndNil(ref TempHash);
                Hash2 = (SBHashFunction.TElHashFunction)(TempHash);
                SBUtils.__Global.ReleaseArrays(ref ResultInt, ref Result);
                SBUtils.__Global.ReleaseArrays(ref Key, ref PassKey);
            }
        }

        /// <summary>
        /// Advances Index past any run of CR (13) and LF (10) bytes, lowering Size in step. It
        /// stops at the first other byte or when Size reaches 0. Index must stay inside P while
        /// Size is positive.
        /// </summary>
        internal static void SkipEOL(byte[] P, ref int Index, ref int Size)
        {
            while ((Size > 0) && ((P[Index] == 13) || (P[Index] == 10)))
            {
                Index++;
                Size--;
            }
        }

        /// <summary>
        /// Returns the count of bytes before the next CR or LF, or before Size runs out, and sets
        /// ColonFound if a ':' (58) occurs among them. Index and Size are copies, so the caller's
        /// position is unchanged. For "Key: value" the result is 10 and ColonFound is true.
        /// </summary>
        internal static int GetLine(byte[] P, int Index, int Size, ref bool ColonFound)
        {
            int Result = 0;
            ColonFound = false;
            while ((Size > 0) && (P[Index] != 13) && (P[Index] != 10))
            {
                if (P[Index] == 58)
                    ColonFound = true;
                Index++;
                Size--;
                Result++;
            }
            return Result;
        }

        /// <summary>
        /// Returns S after its length, written as a 4-byte big-endian count. If S's first byte is
        /// 128 or more, a zero byte is inserted before S and counted in the length, so the value
        /// reads as non-negative. For example, {0x80, 0x01} gives 00 00 00 03 00 80 01, and {0x7F}
        /// gives 00 00 00 01 7F. Leading zeros already in S are kept.
        /// </summary>
        internal static byte[] WriteInt(byte[] S)
        {
            int len = (S != null ? S.Length : 0);
            bool signextend = false;
            if ((S != null ? S.Length : 0) != 0 && S[0] >= 128)
            {
                len++;
                signextend = true;
            }
            byte[] result = default(byte[]);
            SBUtils.__Global.SetLength(ref result, 4);
            result[0] = (byte)(len >> 24);
            result[1] = (byte)((len >> 16) & 0xFF);
            result[2] = (byte)((len >> 8) & 0xFF);
            result[3] = (byte)(len & 0xFF);
            if (signextend)
                result = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] {result, SBUtils.__Global.GetByteArrayFromByte((byte)0),
            S});
            else
                result = SBUtils.__Global.SBConcatArrays(result, S);
            return result;
        }

        public __Global()
        {
        }

        /// <summary>
        /// Key algorithm identifiers: the three concrete ones run from 0, and
        /// ALGORITHM_NOT_SPECIFIED lies well outside that range.
        /// </summary>
        public const int ALGORITHM_RSA = 0;
        public const int ALGORITHM_DSS = 0x1;
        public const int ALGORITHM_ECDSA = 0x2;

        public const int ALGORITHM_NOT_SPECIFIED = 0xFFFF;
        /// <summary>
        /// SSH key error codes fill the consecutive range 0xD01 to 0xD0B.
        /// </summary>
        public const int SB_ERROR_SSH_KEYS_INVALID_PUBLIC_KEY = 0xD01;
        public const int SB_ERROR_SSH_KEYS_INVALID_PRIVATE_KEY = 0xD02;
        public const int SB_ERROR_SSH_KEYS_FILE_READ_ERROR = 0xD03;
        public const int SB_ERROR_SSH_KEYS_FILE_WRITE_ERROR = 0xD04;
        public const int SB_ERROR_SSH_KEYS_UNSUPPORTED_ALGORITHM = 0xD05;
        public const int SB_ERROR_SSH_KEYS_INTERNAL_ERROR = 0xD06;
        public const int SB_ERROR_SSH_KEYS_BUFFER_TOO_SMALL = 0xD07;
        public const int SB_ERROR_SSH_KEYS_NO_PRIVATE_KEY = 0xD08;
        public const int SB_ERROR_SSH_KEYS_INVALID_PASSPHRASE = 0xD09;
        public const int SB_ERROR_SSH_KEYS_UNSUPPORTED_PEM_ALGORITHM = 0xD0A;
        public const int SB_ERROR_SSH_KEYS_UNSUPPORTED_CURVE = 0xD0B;

    }
    /// <summary>
    /// Adds nothing to __Global; it gives the same static helpers and constants a second
    /// COM-visible class name.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Unit : __Global
    {
        public Unit() : base()
        {
        }
    }
}
