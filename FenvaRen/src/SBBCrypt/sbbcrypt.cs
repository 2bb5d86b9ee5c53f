/*
 * Hashes and verifies passwords in the "$2a$" text form. A password is UTF-8 encoded with a NUL
 * appended and run with a 16-byte salt and a cost value through EncryptRaw's Blowfish-based setup
 * and encryption. The result is written as "$2a$", a two-digit cost, "$", 22 salt characters and
 * 31 hash characters. CheckPassword parses such a string, or the shorter "$2$" form, recomputes
 * the hash with the stored salt and cost, and compares the two texts. __Global supplies the
 * unpadded Base64 variant used in both directions, and rejected inputs are reported with
 * EElBCryptException. EncryptRaw32 is a separate fixed-size routine that writes 32 bytes into a
 * caller's buffer.
 */
namespace SBBCrypt
{
    using System;
    using SBUtils;
    using SBBlowfish;
    using SBRandom;
    using SBStrUtils;
    using SBConstants;
    using System.Runtime.InteropServices;


    /// <summary>
    /// Adds no members of its own; because it derives from __Global, the static encoding routines
    /// can also be reached through Unit.
    /// </summary>
    [ComVisible(true)]
    public class Unit : __Global
    {


    }

    /// <summary>
    /// Unit-level routines of SBBCrypt: the bcrypt flavour of Base64 used in "$2a$" strings.
    /// Its alphabet is "./A-Za-z0-9" and it writes no padding, so 16 salt bytes give 22
    /// characters and 23 hash bytes give 31.
    /// </summary>
    [ComVisible(true)]
    public class __Global
    {
        /// <summary>
        /// A character's position in this string is its 6-bit value: '.' is 0, '/' is 1, 'A' is 2
        /// and '9' is 63, which is 64 entries in all.
        /// </summary>
        private const string BCryptBase64Alphabet = "./ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// Encodes each group of 3 bytes as 4 characters, high bits first; a trailing 1 or 2 bytes
        /// give 2 or 3 characters, with no padding. Null or empty data gives an empty string. The
        /// capacity (Len * 4 + 2) / 3 is exactly the output length, e.g. 16 bytes give 66 / 3 = 22
        /// characters.
        /// </summary>
        public static string Base64Encode(byte[] Data)
        {
            int Len = (Data != null) ? Data.Length : 0;
            System.Text.StringBuilder Result = new System.Text.StringBuilder((Len * 4 + 2) / 3);
            int I = 0;
            while (I < Len)
            {
                int C1 = Data[I++];
                // First character of the group: the top six bits of the first byte. Its low two
                // bits are kept in C1, shifted up by four, to start the next character.
                Result.Append(BCryptBase64Alphabet[(C1 >> 2) & 0x3f]);
                C1 = (C1 & 0x03) << 4;
                // Only one byte in this last group: its two low bits alone make the final
                // character, so 1 trailing byte yields 2 characters.
                if (I >= Len)
                {
                    Result.Append(BCryptBase64Alphabet[C1 & 0x3f]);
                    break;
                }
                int C2 = Data[I++];
                // Second character: the first byte's two low bits followed by the second byte's
                // top four bits.
                C1 |= (C2 >> 4) & 0x0f;
                Result.Append(BCryptBase64Alphabet[C1 & 0x3f]);
                C1 = (C2 & 0x0f) << 2;
                // Two bytes in this last group: the second byte's low four bits, shifted up by
                // two, end the output as a third character.
                if (I >= Len)
                {
                    Result.Append(BCryptBase64Alphabet[C1 & 0x3f]);
                    break;
                }
                C2 = Data[I++];
                // Third character: the second byte's low four bits followed by the third byte's
                // top two bits; the fourth character is the third byte's low six bits.
                C1 |= (C2 >> 6) & 0x03;
                Result.Append(BCryptBase64Alphabet[C1 & 0x3f]);
                Result.Append(BCryptBase64Alphabet[C2 & 0x3f]);
            }
            return Result.ToString();
        }

        /// <summary>
        /// Maps a character to its 6-bit value by its position in the alphabet. Any other character
        /// throws, so a corrupt salt makes CheckPassword throw rather than return false.
        /// </summary>
        private static int DecodeChar(char C)
        {
            int Result = BCryptBase64Alphabet.IndexOf(C);
            if (Result < 0)
                throw new EElBCryptException("Invalid encrypted password");
            return Result;
        }

        /// <summary>
        /// Decodes bcrypt Base64 text; a 22-character salt gives 16 bytes (the bits left over in
        /// the last character are dropped). A character outside the alphabet throws
        /// EElBCryptException.
        /// </summary>
        public static byte[] Base64Decode(string S)
        {
            int Len = (S != null) ? S.Length : 0;
            System.IO.MemoryStream Result = new System.IO.MemoryStream(Len * 3 / 4);
            int I = 0;
            // Runs while at least two characters remain, because one byte needs two characters. A
            // single leftover character is ignored, and a null or one-character string gives an
            // empty array.
            while (I < Len - 1)
            {
                int C1 = DecodeChar(S[I++]);
                int C2 = DecodeChar(S[I++]);
                // First byte: all six bits of C1 followed by the top two bits of C2.
                Result.WriteByte((byte)((C1 << 2) | ((C2 & 0x30) >> 4)));
                if (I >= Len)
                    break;
                int C3 = DecodeChar(S[I++]);
                // Second byte: C2's low four bits followed by C3's top four bits.
                Result.WriteByte((byte)(((C2 & 0x0f) << 4) | ((C3 & 0x3c) >> 2)));
                if (I >= Len)
                    break;
                int C4 = DecodeChar(S[I++]);
                // Third byte: C3's low two bits followed by all six bits of C4.
                Result.WriteByte((byte)(((C3 & 0x03) << 6) | C4));
            }
            return Result.ToArray();
        }
    }
    
    [ComVisible(true)]
    public partial class TElBCrypt
    {

        /// <summary>
        /// Produces 24 raw bytes. It requires Rounds between 4 and 31, a salt of exactly 16 bytes
        /// and a non-empty password, where null counts as empty. It then keys the Blowfish context
        /// with EksInitialize and encrypts six fixed 32-bit words as three 64-bit blocks. Callers
        /// building the text form drop the last byte and keep 23.
        /// </summary>
        public static byte[] EncryptRaw(int Rounds, byte[] Password, byte[] Salt)
        {
            TSBBlowfishContext Context = new TSBBlowfishContext();
            uint[] V = null;
            
            SBUtils.__Global.IntCheckA();
            
            if ((Rounds < 4) || (Rounds > 31))
            {
                throw new EElBCryptException("Invalid rounds number");
            }

            if (((Salt != null) ? Salt.Length : 0) != 16)
            {

                throw new EElBCryptException("Invalid salt size");
            }

            if (((Password != null) ? Password.Length : 0) == 0)
            {

                throw new EElBCryptException("Invalid password length");
            }


            SBBlowfish.__Global.EksInitialize(ref Context, Rounds, Salt, Password);
            // The six starting words are fixed constants, and hashing and checking both pass
            // through this method, so the same words are used on both sides.
            SBUtils.__Global.SetLength(ref V, 6);
            V[0] = 1332899944;
            V[1] = 1700884034;
            V[2] = 1701343084;
            V[3] = 1684370003;
            V[4] = 1668446532;
            V[5] = 1869963892;
            {
                // Runs 64 times: stop___1 is raised from 63 to 64, and the do-while ends when Z
                // reaches it. Each pass encrypts all three blocks in place with the same context,
                // so each block goes through 64 chained encryptions.
                int stop___1 = 63;
                int Z = 0;
                if (Z <= stop___1)
                {
                    stop___1++;
                    do
                    {
                        SBBlowfish.__Global.EncryptBlock(ref Context, ref V[0], ref V[1]);
                        SBBlowfish.__Global.EncryptBlock(ref Context, ref V[2], ref V[3]);
                        SBBlowfish.__Global.EncryptBlock(ref Context, ref V[4], ref V[5]);
                        Z++;
                    } while (Z != stop___1);
                }
            }

            byte[] Result = null;
            SBUtils.__Global.SetLength(ref Result, 24);
            {
                int stop___2 = 24 - 1;
                int Z = 0;
                if (Z <= stop___2)
                {
                    stop___2++;
                    do
                    {
                        // Each word is written most significant byte first. For Z = 5, V[1] is
                        // shifted right by (3 - 1) * 8 = 16, so Result[5] is the second-highest
                        // byte of V[1].
                        Result[Z] = (byte)(V[Z >> 2] >> ((3 - (Z & 3)) * 8));
                        Z++;
                    } while (Z != stop___2);
                }
            }

            return Result;
        }

        /// <summary>
        /// Unlike EncryptRaw, it checks none of its inputs and takes no rounds value. It always
        /// writes 32 bytes into Output, which the caller must allocate with at least 32 elements.
        /// </summary>
        public static void EncryptRaw32(byte[] Password, byte[] Salt, ref byte[] Output)
        {
            TSBBlowfishContext Context = new TSBBlowfishContext();
            uint[] V = null;

            // After EksInitializeEx mixes in both inputs, the loop runs 64 times, each pass
            // applying the salt and then the password to the same context through
            // EksInitializeEx0.
            SBBlowfish.__Global.EksInitializeEx(ref Context, Salt, Password);
            {
                int stop___1 = 63;
                int Z = 0;
                if (Z <= stop___1)
                {
                    stop___1++;
                    do
                    {
                        SBBlowfish.__Global.EksInitializeEx0(ref Context, Salt);
                        SBBlowfish.__Global.EksInitializeEx0(ref Context, Password);
                        Z++;
                    } while (Z != stop___1);
                }
            }

            // Eight fixed words are encrypted as four 64-bit blocks, 64 times over, with the
            // context built above.
            SBUtils.__Global.SetLength(ref V, 8);
            V[0] = 1333295459;
            V[1] = 1752330093;
            V[2] = 1635019107;
            V[3] = 1114402679;
            V[4] = 1718186856;
            V[5] = 1400332660;
            V[6] = 1148808801;
            V[7] = 1835627621;
            {
                int stop___2 = 63;
                int Z = 0;
                if (Z <= stop___2)
                {
                    stop___2++;
                    do
                    {
                        SBBlowfish.__Global.EncryptBlock(ref Context, ref V[0], ref V[1]);
                        SBBlowfish.__Global.EncryptBlock(ref Context, ref V[2], ref V[3]);
                        SBBlowfish.__Global.EncryptBlock(ref Context, ref V[4], ref V[5]);
                        SBBlowfish.__Global.EncryptBlock(ref Context, ref V[6], ref V[7]);
                        Z++;
                    } while (Z != stop___2);
                }
            }

            {
                int stop___3 = 7;
                int Z = 0;
                if (Z <= stop___3)
                {
                    stop___3++;
                    do
                    {
                        // Words are stored least significant byte first, the reverse of
                        // EncryptRaw. V[Z] fills Output[4Z] to Output[4Z+3]; e.g. V[2] fills bytes
                        // 8 to 11, with its low byte at 8.
                        Output[(4 * Z) + 3] = (byte)((V[Z] >> 24) & 0xFF);
                        Output[(4 * Z) + 2] = (byte)((V[Z] >> 16) & 0xFF);
                        Output[(4 * Z) + 1] = (byte)((V[Z] >> 8) & 0xFF);
                        Output[(4 * Z) + 0] = (byte)(V[Z] & 0xFF);
                        Z++;
                    } while (Z != stop___3);
                }
            }
        }

        /// <summary>
        /// Returns a new 16-byte array filled by SBRndGenerate, the only salt size EncryptRaw
        /// accepts.
        /// </summary>
        public static byte[] GenerateSalt()
        {
            byte[] Result = null;
            SBUtils.__Global.SetLength(ref Result, 16);
            SBRandom.__Global.SBRndGenerate(ref Result, 16);
            return Result;
        }

        /// <summary>
        /// Uses a new random salt and 10 rounds, so two calls with the same password give different
        /// strings. Verify with CheckPassword rather than by comparing outputs.
        /// </summary>
        public static string EncryptPassword(string Password)
        {
            return EncryptPassword(Password, GenerateSalt(), 10);
        }

        /// <summary>
        /// Uses 10 rounds with the caller's salt, which must be 16 bytes or EncryptRaw throws.
        /// </summary>
        public static string EncryptPassword(string Password, byte[] Salt)
        {
            return EncryptPassword(Password, Salt, 10);
        }

        /// <summary>
        /// A Rounds value outside 4 to 31, a salt that is not 16 bytes, or any other EncryptRaw
        /// check failure throws before any text is built.
        /// </summary>
        public static string EncryptPassword(string Password, byte[] Salt, int Rounds)
        {
            byte[] T = null;
            string R = null;

            try
            {

                // A NUL character is appended before UTF-8 encoding, so it becomes part of the
                // key. CheckPassword appends it only for "$2a$" strings.
                T = SBStrUtils.__Global.StrToUTF8(Password + '\0');
                T = EncryptRaw(Rounds, T, Salt);
                // Drops the last of EncryptRaw's 24 bytes, because 23 bytes encode to exactly 31
                // characters.
                SBUtils.__Global.SetLength(ref T, ((T != null) ? T.Length : 0) - 1);
                R = SBStrUtils.__Global.IntToStr(Rounds);
                // The cost is zero-padded to two digits, since CheckPassword reads exactly two
                // characters: 5 becomes "05", while 10 stays "10".
                if (((R != null) ? R.Length : 0) < 2)
                    R = '0' + R;

                // The result is 4 + 2 + 1 + 22 + 31 = 60 characters, e.g. "$2a$10$" followed by
                // the salt text and then the hash text, with no separator between them.
                return "$2a$" + R + '$' + __Global.Base64Encode(Salt) + __Global.Base64Encode(T);
            }
            finally
            {
                // Runs on both the return path and the exception path, so the key bytes and the
                // cost string are released either way.
                SBUtils.__Global.ReleaseArray(ref T);
                SBUtils.__Global.ReleaseString(ref R);
            }
        }


        /// <summary>
        /// Returns true only if recomputing the hash from Password with the stored salt and cost
        /// gives the same 31 characters. A malformed string throws EElBCryptException instead of
        /// returning false, and so does a cost outside 4 to 31.
        /// </summary>
        public static bool CheckPassword(string Password, string EncryptedPassword)
        {
            bool Result = false;
            int I;
            bool J;
            string S = null;
            int Z;
            byte[] FSalt = null;
            byte[] C = null;
            string encPwd = null;


            try
            {
                // At least 27 characters ensure that indexes up to I + 2 (at most 6) exist before
                // the exact length test below; null counts as length 0.
                if (((EncryptedPassword != null) ? EncryptedPassword.Length : 0) < 27)
                {
                    throw new EElBCryptException("Invalid encrypted password");
                }

                if ((EncryptedPassword[0] != '$') || (EncryptedPassword[1] != '2'))
                {
                    throw new EElBCryptException("Invalid encrypted password");
                }


                if (EncryptedPassword[2] == '$')
                {
                    I = 3;
                    J = false;

                }
                else if (EncryptedPassword[2] == 'a')
                {
                    if (EncryptedPassword[3] != '$')
                        throw new EElBCryptException("Invalid encrypted password");
                    I = 4;
                    J = true;
                }
                else
                {
                    throw new EElBCryptException("Invalid encrypted password");
                }


                // The two cost characters must be followed by '$'.
                if (EncryptedPassword[I + 2] != '$')
                {
                    throw new EElBCryptException("Invalid encrypted password");
                }


                S = (new string(EncryptedPassword[I], 1)) + (new string(EncryptedPassword[I + 1], 1));
                Z = SBStrUtils.__Global.StrToInt(S);
                // The total length must be I + 56, since two cost digits, '$', 22 salt characters
                // and 31 hash characters follow the prefix. "$2a$" strings are therefore 60 long
                // and "$2$" strings 59.
                if (((EncryptedPassword != null) ? EncryptedPassword.Length : 0) != (I + 55 + 1))
                {
                    throw new EElBCryptException("Invalid encrypted password");
                }

                // For "$2a$10$...", I = 4: the salt is read from index 7, and the hash from index
                // 29 up to the end at 60.
                S = SBStrUtils.__Global.StringSubstring(EncryptedPassword, I + 3, 22);
                FSalt = __Global.Base64Decode(S);
                S = SBStrUtils.__Global.StringSubstring(EncryptedPassword, I + 25, 31);
                // Only "$2a$" strings include the NUL in the key, which matches what
                // EncryptPassword produces.
                if (J)
                    C = SBStrUtils.__Global.StrToUTF8(Password + '\0');
                else
                    C = SBStrUtils.__Global.StrToUTF8(Password);

                // Repeats EncryptPassword's steps (24 raw bytes, last one dropped, then encoded),
                // so the comparison is between two 31-character texts.
                C = EncryptRaw(Z, C, FSalt);
                SBUtils.__Global.SetLength(ref C, ((C != null) ? C.Length : 0) - 1);
                encPwd = __Global.Base64Encode(C);
                Result = SBStrUtils.__Global.StringEquals(encPwd, S);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref FSalt);
                SBUtils.__Global.ReleaseArray(ref C);
                SBUtils.__Global.ReleaseString(ref S);
                SBUtils.__Global.ReleaseString(ref encPwd);
            }

            return Result;
        }


    }

    /// <summary>
    /// Raised by the input checks in this unit. Each constructor only forwards its arguments to the
    /// matching ESecureBlackboxError constructor.
    /// </summary>
    [ComVisible(true)]
    public class EElBCryptException : ESecureBlackboxError
    {

        public EElBCryptException(string AMessage) : base(AMessage)
        {
        }

        public EElBCryptException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElBCryptException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElBCryptException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElBCryptException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElBCryptException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElBCryptException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElBCryptException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBCryptException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBCryptException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBCryptException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBCryptException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElBCryptException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElBCryptException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElBCryptException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElBCryptException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElBCryptException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBCryptException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBCryptException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

}
