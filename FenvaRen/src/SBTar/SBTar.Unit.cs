/*
 * Provides the shared static pieces for TAR handling: fixed message texts, header sizes, and
 * routines that lay header fields out in byte arrays and read them back. FillItem must size an
 * entry's field arrays first, because the four header converters take each field's byte count from
 * its array length. The resulting layouts fill the 257-byte base record and the 88-byte extension
 * exactly. Separate helpers turn numbers into space-padded octal text, strip trailing zero bytes,
 * and split or build DateTime values. An internal exception type forwards all its constructors to
 * ESecureBlackboxError.
 */
using SBStrUtils;
using SBUtils;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SBTar
{
    [ComVisible(true)]
    public partial class __Global
    {
        /// <summary>
        /// Being const, these texts are copied into any assembly compiled against them, so changing
        /// one needs those users to be recompiled.
        /// </summary>
        public const string SErrorCreateTarFile = "TAR file can't be created";
        public const string SErrorCreateFile = "File can't be created";
        public const string SErrorOpenFile = "TAR file can't be open";
        public const string SErrorIndexFile = "Out of TAR library index";
        public const string SErrorRepos = "Out of TAR";
        public const string SErrorCorrupted = "Corrupted data";
        public const string SErrorRead = "Error while reading file";
        public const string SErrorWrite = "Error while writing file";
        public const string SErrorAttr = "Error while setting file attributes";
        /// <summary>
        /// Its eight characters match the length of the 8-byte Magic field that FillItem sizes.
        /// </summary>
        public const string TarMagic = "ustar   ";

        // { TAR Base Header Record Size }
        public const int BaseSize = 257;

        // { TAR UStar Header Record Size }
        public const int UStarSize = 88;
        internal const int TAR_BUFFER_SIZE = 10240;

        /// <summary>
        /// Only the time of day is taken; the date part of TD is dropped. Each value already fits
        /// its ushort (hour 0-23, millisecond 0-999), so the casts lose nothing.
        /// </summary>
        internal static void DecodeTime(DateTime TD, ref ushort H, ref ushort M, ref ushort S, ref ushort MS)
        {
            H = (ushort)(TD).Hour;
            M = (ushort)(TD).Minute;
            S = (ushort)(TD).Second;
            MS = (ushort)(TD).Millisecond;
        }

        /// <summary>
        /// The date is fixed at 1/1/1 and only the time is carried. DateTime throws
        /// ArgumentOutOfRangeException if H &gt; 23, M or S &gt; 59, or MS &gt; 999.
        /// </summary>
        internal static DateTime EncodeTime(ushort H, ushort M, ushort S, ushort MS)
        {
            return new DateTime(1, 1, 1, H, M, S, MS);
        }

        /// <summary>
        /// Returns midnight of the given day. Y must be 1 to 9999, and an impossible date such as
        /// month 13 or 30 February throws ArgumentOutOfRangeException.
        /// </summary>
        internal static DateTime EncodeDate(ushort Y, ushort M, ushort D)
        {
            return new DateTime(Y, M, D);
        }

        /// <summary>
        /// Builds octal digits from least significant up: each pass prepends Dec % 8 and shifts Dec
        /// right by 3, then the text is left-padded with spaces to Len. A result longer than Len is
        /// returned untrimmed. Example: Dec = 8 gives "0" then "10", and Len = 4 yields "  10". Dec
        /// = 0 skips the loop and yields Len spaces.
        /// </summary>
        internal static string Dec2Oct(long Dec, int Len)
        {
            string tempResult = "";
            while ((Dec != 0))
            {
                tempResult = SBStrUtils.__Global.IntToStr(Dec % 8) + tempResult;
                Dec = Dec >> 3;
            }

            while ((tempResult != null ? tempResult.Length : 0) < Len)
            {
                tempResult = " " + tempResult;
            }

            return tempResult;
        }

        /// <summary>
        /// Each field is read from its fixed offset in B, with its count taken from the field
        /// array's own length. A field not yet sized by FillItem is null, gets a count of 0 and
        /// receives nothing. Fully sized fields reach byte 256, so B needs at least 257 bytes.
        /// </summary>
        internal static void ByteToBaseHeader(byte[] B, ref TElBaseTarHeaderLow Base)
        {
            SBUtils.__Global.SBMove(B, 0, Base.Name, 0, Base.Name != null ? (Base.Name).Length : 0);
            SBUtils.__Global.SBMove(B, 100, Base.Mode, 0, Base.Mode != null ? (Base.Mode).Length : 0);
            SBUtils.__Global.SBMove(B, 108, Base.UID, 0, Base.UID != null ? (Base.UID).Length : 0);
            SBUtils.__Global.SBMove(B, 116, Base.GID, 0, Base.GID != null ? (Base.GID).Length : 0);
            SBUtils.__Global.SBMove(B, 124, Base.Size, 0, Base.Size != null ? (Base.Size).Length : 0);
            SBUtils.__Global.SBMove(B, 136, Base.MTime, 0, Base.MTime != null ? (Base.MTime).Length : 0);
            SBUtils.__Global.SBMove(B, 148, Base.CheckSum, 0, Base.CheckSum != null ? (Base.CheckSum).Length : 0);
            SBUtils.__Global.SBMove(B, 156, Base.Link, 0, Base.Link != null ? (Base.Link).Length : 0);
            SBUtils.__Global.SBMove(B, 157, Base.LinkName, 0, Base.LinkName != null ? (Base.LinkName).Length : 0);
        }

        /// <summary>
        /// Allocates BaseSize bytes and writes each field at the offset ByteToBaseHeader reads
        /// from. With FillItem's lengths the layout is: Name 0-99, Mode 100, UID 108, GID 116, Size
        /// 124, MTime 136, CheckSum 148, Link 156 and LinkName 157-256.
        /// </summary>
        internal static byte[] BaseHeaderToByte(TElBaseTarHeaderLow Base)
        {
            byte[] tempResult = default;
            SBUtils.__Global.SetLength(ref tempResult, BaseSize);
            SBUtils.__Global.SBMove(Base.Name, 0, tempResult, 0, Base.Name != null ? (Base.Name).Length : 0);
            SBUtils.__Global.SBMove(Base.Mode, 0, tempResult, 100, Base.Mode != null ? (Base.Mode).Length : 0);
            SBUtils.__Global.SBMove(Base.UID, 0, tempResult, 108, Base.UID != null ? (Base.UID).Length : 0);
            SBUtils.__Global.SBMove(Base.GID, 0, tempResult, 116, Base.GID != null ? (Base.GID).Length : 0);
            SBUtils.__Global.SBMove(Base.Size, 0, tempResult, 124, Base.Size != null ? (Base.Size).Length : 0);
            SBUtils.__Global.SBMove(Base.MTime, 0, tempResult, 136, Base.MTime != null ? (Base.MTime).Length : 0);
            SBUtils.__Global.SBMove(Base.CheckSum, 0, tempResult, 148, Base.CheckSum != null ? (Base.CheckSum).Length : 0);
            SBUtils.__Global.SBMove(Base.Link, 0, tempResult, 156, Base.Link != null ? (Base.Link).Length : 0);
            SBUtils.__Global.SBMove(Base.LinkName, 0, tempResult, 157, Base.LinkName != null ? (Base.LinkName).Length : 0);
            return tempResult;
        }

        /// <summary>
        /// Offsets here are relative to the start of the extension block, not the whole record:
        /// Magic 0 (8), UName 8 (32), GName 40 (32), DevMajor 72 (8) and DevMinor 80 (8).
        /// </summary>
        internal static void ByteToUStarHeader(byte[] B, ref TElUStarTarHeaderLow UStar)
        {
            SBUtils.__Global.SBMove(B, 0, UStar.Magic, 0, UStar.Magic != null ? (UStar.Magic).Length : 0);
            SBUtils.__Global.SBMove(B, 8, UStar.UName, 0, UStar.UName != null ? (UStar.UName).Length : 0);
            SBUtils.__Global.SBMove(B, 40, UStar.GName, 0, UStar.GName != null ? (UStar.GName).Length : 0);
            SBUtils.__Global.SBMove(B, 72, UStar.DevMajor, 0, UStar.DevMajor != null ? (UStar.DevMajor).Length : 0);
            SBUtils.__Global.SBMove(B, 80, UStar.DevMinor, 0, UStar.DevMinor != null ? (UStar.DevMinor).Length : 0);
        }

        /// <summary>
        /// Allocates UStarSize bytes. Since 8 + 32 + 32 + 8 + 8 = 88, FillItem-sized fields fill it
        /// exactly, in the layout ByteToUStarHeader reads.
        /// </summary>
        internal static byte[] UStarHeaderToByte(TElUStarTarHeaderLow UStar)
        {
            byte[] tempResult = default;
            SBUtils.__Global.SetLength(ref tempResult, UStarSize);
            SBUtils.__Global.SBMove(UStar.Magic, 0, tempResult, 0, UStar.Magic != null ? (UStar.Magic).Length : 0);
            SBUtils.__Global.SBMove(UStar.UName, 0, tempResult, 8, UStar.UName != null ? (UStar.UName).Length : 0);
            SBUtils.__Global.SBMove(UStar.GName, 0, tempResult, 40, UStar.GName != null ? (UStar.GName).Length : 0);
            SBUtils.__Global.SBMove(UStar.DevMajor, 0, tempResult, 72, UStar.DevMajor != null ? (UStar.DevMajor).Length : 0);
            SBUtils.__Global.SBMove(UStar.DevMinor, 0, tempResult, 80, UStar.DevMinor != null ? (UStar.DevMinor).Length : 0);
            return tempResult;
        }

        /// <summary>
        /// The base lengths sum to 257 and the UStar lengths to 88, matching BaseSize and
        /// UStarSize. Changing a length here shifts every later field, so the converters' offsets
        /// must change with it.
        /// </summary>
        internal static void FillItem(ref TElTarEntryLow Item)
        {
            SBUtils.__Global.SetLength(ref Item.Base.Name, 100);
            SBUtils.__Global.SetLength(ref Item.Base.Mode, 8);
            SBUtils.__Global.SetLength(ref Item.Base.UID, 8);
            SBUtils.__Global.SetLength(ref Item.Base.GID, 8);
            SBUtils.__Global.SetLength(ref Item.Base.Size, 12);
            SBUtils.__Global.SetLength(ref Item.Base.MTime, 12);
            SBUtils.__Global.SetLength(ref Item.Base.CheckSum, 8);
            SBUtils.__Global.SetLength(ref Item.Base.Link, 1);
            SBUtils.__Global.SetLength(ref Item.Base.LinkName, 100);
            SBUtils.__Global.SetLength(ref Item.UStar.Magic, 8);
            SBUtils.__Global.SetLength(ref Item.UStar.UName, 32);
            SBUtils.__Global.SetLength(ref Item.UStar.GName, 32);
            SBUtils.__Global.SetLength(ref Item.UStar.DevMajor, 8);
            SBUtils.__Global.SetLength(ref Item.UStar.DevMinor, 8);
        }

        /// <summary>
        /// Scans back from the end past zero bytes and copies the rest; zeros before the last
        /// non-zero byte stay. Example: {0x61, 0x62, 0, 0} yields a 2-byte copy. A null, empty or
        /// all-zero array leaves i at -1 and yields a 0-length result.
        /// </summary>
        internal static byte[] TruncArray(byte[] B)
        {
            int i = (B != null ? (B).Length : 0) - 1;
            while ((i >= 0) && (B[i] == 0))
                i--;
            byte[] tempResult = default;
            SBUtils.__Global.SetLength(ref tempResult, i + 1);
            SBUtils.__Global.SBMove(B, 0, tempResult, 0, i + 1);
            return tempResult;
        }
    }

    /// <summary>
    /// Adds nothing; deriving from __Global lets the constants and helpers above be reached through
    /// the name Unit as well.
    /// </summary>
    [ComVisible(true)]
    public class Unit : __Global
    {
    }

    /// <summary>
    /// Being internal, it can be named only inside this assembly; outside it can be caught only as
    /// ESecureBlackboxError. Every constructor forwards its arguments unchanged.
    /// </summary>
    internal class EElTarErrorLow : ESecureBlackboxError
    {
        public EElTarErrorLow(string AMessage) : base(AMessage)
        {
        }

        public EElTarErrorLow(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElTarErrorLow(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElTarErrorLow(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElTarErrorLow(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElTarErrorLow(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElTarErrorLow(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElTarErrorLow(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarErrorLow(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarErrorLow(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarErrorLow(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarErrorLow(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElTarErrorLow(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElTarErrorLow(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElTarErrorLow(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElTarErrorLow(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElTarErrorLow(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarErrorLow(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTarErrorLow(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
