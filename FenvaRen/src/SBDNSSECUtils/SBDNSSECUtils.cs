/*
 * Converts between the DNSSEC library enums and DNS wire-format numbers, and serializes domain
 * names, IP addresses and character strings into DNS wire format. Resource types, response codes
 * and operation codes each have a pair of mappers. The enum-to-number direction throws
 * EElDNSSECError for values it does not list, while the number-to-enum direction falls back to an
 * "unknown" member, so decoding accepts foreign codes and encoding rejects them. The buffer
 * writers share a ref Index cursor that each call advances past what it wrote, so consecutive
 * calls place fields end to end. The domain-name helpers compare, count and slice dotted names
 * label by label, starting from the rightmost label.
 */
namespace SBDNSSECUtils {
    using System;
    using System.IO;
    using System.Text;
    using SBDNSSECTypes;
    using SBStrUtils;
    using SBUtils;

    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class __Global
    {
        /// <summary>
        /// Maps enum members to the standard DNS RR TYPE numbers (A = 1, AAAA = 28, RRSIG = 46,
        /// DNSKEY = 48, and so on); dnsUnknownResource is not listed, so passing it throws 42802.
        /// </summary>
        public static ushort ResourceTypeToCode(TSBDNSResourceType AType) {
            ushort result = 0;
            switch (AType) {
                case TSBDNSResourceType.dnsIPv4Address:
                    result = 1;
                    break;
                case TSBDNSResourceType.dnsNameServer:
                    result = 2;
                    break;
                case TSBDNSResourceType.dnsCanonicalName:
                    result = 5;
                    break;
                case TSBDNSResourceType.dnsStartOfAuthority:
                    result = 6;
                    break;
                case TSBDNSResourceType.dnsWellKnownService:
                    result = 11;
                    break;
                case TSBDNSResourceType.dnsDomainNamePointer:
                    result = 12;
                    break;
                case TSBDNSResourceType.dnsHostInfo:
                    result = 13;
                    break;
                case TSBDNSResourceType.dnsMailInfo:
                    result = 14;
                    break;
                case TSBDNSResourceType.dnsMailExchange:
                    result = 15;
                    break;
                case TSBDNSResourceType.dnsTextStrings:
                    result = 16;
                    break;
                case TSBDNSResourceType.dnsIPv6Address:
                    result = 28;
                    break;
                case TSBDNSResourceType.dnsServiceLocation:
                    result = 33;
                    break;
                case TSBDNSResourceType.dnsExtensions:
                    result = 41;
                    break;
                case TSBDNSResourceType.dnsDelegationSigner:
                    result = 43;
                    break;
                case TSBDNSResourceType.dnsSignature:
                    result = 46;
                    break;
                case TSBDNSResourceType.dnsNextSecure:
                    result = 47;
                    break;
                case TSBDNSResourceType.dnsPublicKey:
                    result = 48;
                    break;
                case TSBDNSResourceType.dnsNextSecure3:
                    result = 50;
                    break;
                case TSBDNSResourceType.dnsNextSecure3Param:
                    result = 51;
                    break;
                case TSBDNSResourceType.dnsAll:
                    result = 255;
                    break;
                default: 
                    throw new EElDNSSECError(42802, "Invalid resource type");
            }
            return result;
        }

        /// <summary>
        /// Inverse of ResourceTypeToCode for the listed numbers; any other code, e.g. 99, becomes
        /// dnsUnknownResource instead of throwing, so unfamiliar records can still be parsed.
        /// </summary>
        public static TSBDNSResourceType ResourceCodeToType(ushort ACode) {
            TSBDNSResourceType result = default(TSBDNSResourceType);
            switch (ACode) {
                case 1:
                    result = TSBDNSResourceType.dnsIPv4Address;
                    break;
                case 2:
                    result = TSBDNSResourceType.dnsNameServer;
                    break;
                case 5:
                    result = TSBDNSResourceType.dnsCanonicalName;
                    break;
                case 6:
                    result = TSBDNSResourceType.dnsStartOfAuthority;
                    break;
                case 11:
                    result = TSBDNSResourceType.dnsWellKnownService;
                    break;
                case 12:
                    result = TSBDNSResourceType.dnsDomainNamePointer;
                    break;
                case 13:
                    result = TSBDNSResourceType.dnsHostInfo;
                    break;
                case 14:
                    result = TSBDNSResourceType.dnsMailInfo;
                    break;
                case 15:
                    result = TSBDNSResourceType.dnsMailExchange;
                    break;
                case 16:
                    result = TSBDNSResourceType.dnsTextStrings;
                    break;
                case 28:
                    result = TSBDNSResourceType.dnsIPv6Address;
                    break;
                case 33:
                    result = TSBDNSResourceType.dnsServiceLocation;
                    break;
                case 41:
                    result = TSBDNSResourceType.dnsExtensions;
                    break;
                case 43:
                    result = TSBDNSResourceType.dnsDelegationSigner;
                    break;
                case 46:
                    result = TSBDNSResourceType.dnsSignature;
                    break;
                case 47:
                    result = TSBDNSResourceType.dnsNextSecure;
                    break;
                case 48:
                    result = TSBDNSResourceType.dnsPublicKey;
                    break;
                case 50:
                    result = TSBDNSResourceType.dnsNextSecure3;
                    break;
                case 51:
                    result = TSBDNSResourceType.dnsNextSecure3Param;
                    break;
                case 255:
                    result = TSBDNSResourceType.dnsAll;
                    break;
                default: 
                    result = TSBDNSResourceType.dnsUnknownResource;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Formats 16 bytes as eight colon-separated groups; each 16-bit value from SwapUInt16 is
        /// printed with "X", so 0x0DB8 appears as DB8, with no leading zeros and no "::"
        /// compression.
        /// </summary>
        public static string IPv6ToString(byte[] Buffer) {
            string result = String.Empty;
            StringBuilder s = null;

            s = new StringBuilder();
            try {
                int i = 0;
                // Steps i = 0, 2, ..., 14, which reads exactly 16 bytes from offset 0; a shorter
                // Buffer makes the read fail.
                do {
                    ushort val = SBUtils.__Global.SwapUInt16(Buffer, (uint)i);
                    if (i > 0) {
                        s.Append(':');
                    }
                    s.Append(val.ToString("X"));

                    i += 2;
                } while (!(i == 16));
            } finally {
                result = s.ToString();
                s = null;
            }
            return result;
        }

        public static void WriteDomainName(string Name, Stream Stream) {
            byte[] arr = SBUtils.__Global.BytesOfString(Name);
            try {
                byte i = (byte)0;
                int l = 0;
                int ii = (arr != null ? arr.Length : 0) - 1;
                int k = 0;
                if (k <= ii) {
                    ii++;
                    // Counts bytes of the current label in i; at each dot it emits that label and
                    // starts the next one after the dot.
                    do {
                        if (arr[k] != '.') {
                            i++;
                        } else {
                            WriteLabel(Stream, i, arr, l);
                            i = (byte)0;
                            l = k + 1;
                        }

                        k++;
                    } while (!(k == ii));
                }

                // Emits the last label when the name does not end in a dot; with "example.com."
                // the trailing dot already flushed "com", so i is 0 here and only the terminator
                // follows.
                if (i > 0) {
                    WriteLabel(Stream, i, arr, l);
                    i = (byte)0;
                }

                // i is 0 on every path here, so this writes only the single zero terminator byte;
                // an empty Name produces just this byte.
                WriteLabel(Stream, i, arr, l);
            } finally {
                SBUtils.__Global.ReleaseArray(ref arr);
            }
        }

        /// <summary>
        /// Same label encoding as the Stream overload, but written into Buffer at Index through
        /// PutLabel; Buffer must already have room for the name's byte length plus two.
        /// </summary>
        public static void WriteDomainName(string Name, ref byte[] Buffer, ref int Index) {
            byte[] arr = SBUtils.__Global.BytesOfString(Name);
            byte i = (byte)0;
            int l = 0;
            int ii = (arr != null ? arr.Length : 0) - 1;
            int k = 0;
            if (k <= ii) {
                ii++;
                do {
                    if (arr[k] != '.') {
                        i++;
                    } else {
                        PutLabel(Buffer, ref Index, i, arr, l);
                        i = (byte)0;
                        l = k + 1;
                    }

                    k++;
                } while (!(k == ii));
            }

            if (i > 0) {
                PutLabel(Buffer, ref Index, i, arr, l);
                i = (byte)0;
            }

            PutLabel(Buffer, ref Index, i, arr, l);
            SBUtils.__Global.ReleaseArray(ref arr);
        }

        public static void WriteIPv4Address(string Address, ref byte[] Buffer, ref int Index) {
            string[] arr = SBStrUtils.__Global.StringSplit(Address, '.', true);
            // Anything other than exactly four parts, such as "10.1.1" or "1.2.3.4.5", is rejected
            // with 42816 before any byte is written.
            if ((arr != null ? arr.Length : 0) != 4) {
                SBUtils.__Global.ReleaseArray(ref arr);
                throw new EElDNSSECError(42816, "Invalid IPv4 address: {0}", Address);
            }

            int l = 3;
            int i = 0;
            if (i <= l) {
                l++;
                do {
                    try {
                        // Convert.ToByte parses decimal and throws for values above 255 or for
                        // non-numeric text, so "256" ends in the 42816 error below.
                        Buffer[Index] = Convert.ToByte(arr[i]);
                        Index = Index + 1;
                    } catch (Exception ex) {
                        // Exceptions that DefaultExceptionHandler claims are rethrown unchanged;
                        // every other failure, including an index past the end of Buffer, becomes
                        // 42816. Bytes written before the failure stay in Buffer.
                        if (SBUtils.__Global.DefaultExceptionHandler(ex)) {
                            throw;
                        }
                        SBUtils.__Global.ReleaseArray(ref arr);
                        throw new EElDNSSECError(42816, "Invalid IPv4 address: {0}", Address);
                    }

                    i++;
                } while (!(i == l));
            }
        }

        /// <summary>
        /// Writes eight hex groups as 16 bytes through SwapUInt16, which receives the ref Index
        /// cursor.
        /// </summary>
        public static void WriteIPv6Address(string Address, ref byte[] Buffer, ref int Index) {
            string[] arr = SBStrUtils.__Global.StringSplit(Address, ':', true);
            // Requires all eight groups spelled out; "::" shorthand such as "2001:db8::1" does not
            // split into eight parts and is rejected with 42817.
            if ((arr != null ? arr.Length : 0) != 8) {
                SBUtils.__Global.ReleaseArray(ref arr);
                throw new EElDNSSECError(42817, "Invalid IPv6 address or unsupported format: {0}", Address);
            }

            int l = 7;
            int i = 0;
            if (i <= l) {
                l++;
                do {
                    try {
                        // Each group is parsed as hex into a ushort, so "DB8" and "0db8" give the
                        // same value and a group wider than four hex digits fails.
                        SBUtils.__Global.SwapUInt16(ushort.Parse(arr[i], System.Globalization.NumberStyles.HexNumber), ref Buffer, ref Index);
                    } catch (Exception ex) {
                        if (SBUtils.__Global.DefaultExceptionHandler(ex)) {
                            throw;
                        }
                        SBUtils.__Global.ReleaseArray(ref arr);
                        throw new EElDNSSECError(42817, "Invalid IPv6 address or unsupported format: {0}", Address);
                    }

                    i++;
                } while (!(i == l));
            }
        }

        /// <summary>
        /// Writes a DNS character-string: one length byte followed by the string's bytes; an empty
        /// string writes only a 0 byte.
        /// </summary>
        public static void WriteString(string Str, ref byte[] Buffer, ref int Index) {
            byte[] arr = SBUtils.__Global.BytesOfString(Str);
            int l = (arr != null ? arr.Length : 0);
            Buffer[Index] = (byte)l;
            Index = Index + 1;
            if (l > 0) {
                SBUtils.__Global.SBMove(arr, 0, Buffer, Index, l);
                Index = Index + l;
            }

            SBUtils.__Global.ReleaseArray(ref arr);
        }

        /// <summary>
        /// Response codes above 15 are extended RCODEs; both dnsInvalidVersion and
        /// dnsSignatureFailure map to 16, so this direction loses the difference between them.
        /// </summary>
        public static ushort ResponseCodeToRCode(TSBDNSResponseCode ACode) {
            ushort result = 0;
            switch (ACode) {
                case TSBDNSResponseCode.dnsNoError:
                    result = 0;
                    break;
                case TSBDNSResponseCode.dnsInvalidRequest:
                    result = 1;
                    break;
                case TSBDNSResponseCode.dnsServerError:
                    result = 2;
                    break;
                case TSBDNSResponseCode.dnsNameError:
                    result = 3;
                    break;
                case TSBDNSResponseCode.dnsNotImplemented:
                    result = 4;
                    break;
                case TSBDNSResponseCode.dnsQueryRefused:
                    result = 5;
                    break;
                case TSBDNSResponseCode.dnsNameExists:
                    result = 6;
                    break;
                case TSBDNSResponseCode.dnsRRSetExists:
                    result = 7;
                    break;
                case TSBDNSResponseCode.dnsRRSetNotExists:
                    result = 8;
                    break;
                case TSBDNSResponseCode.dnsNotAuthoritative:
                    result = 9;
                    break;
                case TSBDNSResponseCode.dnsNotInZone:
                    result = 10;
                    break;
                case TSBDNSResponseCode.dnsInvalidVersion:
                case TSBDNSResponseCode.dnsSignatureFailure:
                    result = 16;
                    break;
                case TSBDNSResponseCode.dnsKeyNotRecognized:
                    result = 17;
                    break;
                case TSBDNSResponseCode.dnsSignatureTimeout:
                    result = 18;
                    break;
                case TSBDNSResponseCode.dnsInvalidKeyMode:
                    result = 19;
                    break;
                case TSBDNSResponseCode.dnsDuplicateKeyName:
                    result = 20;
                    break;
                case TSBDNSResponseCode.dnsAlgorithmNotSupported:
                    result = 21;
                    break;
                case TSBDNSResponseCode.dnsBadTruncation:
                    result = 22;
                    break;
                default: 
                    throw new EElDNSSECError(42804, "Invalid response code");
            }
            return result;
        }

        /// <summary>
        /// Code 16 is ambiguous on the wire; UsedInExtensions (true by default) yields
        /// dnsInvalidVersion, while false yields dnsSignatureFailure.
        /// </summary>
        public static TSBDNSResponseCode RCodeToResponseCode(ushort ACode, bool UsedInExtensions = true) {
            TSBDNSResponseCode result = default(TSBDNSResponseCode);
            switch (ACode) {
                case 0:
                    result = TSBDNSResponseCode.dnsNoError;
                    break;
                case 1:
                    result = TSBDNSResponseCode.dnsInvalidRequest;
                    break;
                case 2:
                    result = TSBDNSResponseCode.dnsServerError;
                    break;
                case 3:
                    result = TSBDNSResponseCode.dnsNameError;
                    break;
                case 4:
                    result = TSBDNSResponseCode.dnsNotImplemented;
                    break;
                case 5:
                    result = TSBDNSResponseCode.dnsQueryRefused;
                    break;
                case 6:
                    result = TSBDNSResponseCode.dnsNameExists;
                    break;
                case 7:
                    result = TSBDNSResponseCode.dnsRRSetExists;
                    break;
                case 8:
                    result = TSBDNSResponseCode.dnsRRSetNotExists;
                    break;
                case 9:
                    result = TSBDNSResponseCode.dnsNotAuthoritative;
                    break;
                case 10:
                    result = TSBDNSResponseCode.dnsNotInZone;
                    break;
                case 16:
                    if (UsedInExtensions) {
                        result = TSBDNSResponseCode.dnsInvalidVersion;
                    } else {
                        result = TSBDNSResponseCode.dnsSignatureFailure;
                    }
                    break;
                case 17:
                    result = TSBDNSResponseCode.dnsKeyNotRecognized;
                    break;
                case 18:
                    result = TSBDNSResponseCode.dnsSignatureTimeout;
                    break;
                case 19:
                    result = TSBDNSResponseCode.dnsInvalidKeyMode;
                    break;
                case 20:
                    result = TSBDNSResponseCode.dnsDuplicateKeyName;
                    break;
                case 21:
                    result = TSBDNSResponseCode.dnsAlgorithmNotSupported;
                    break;
                case 22:
                    result = TSBDNSResponseCode.dnsBadTruncation;
                    break;
                default: 
                    // 3841..4095 (0xF01..0xFFF) is the private-use RCODE range; note that
                    // ResponseCodeToRCode has no case for dnsPrivate and throws for it.
                    if (ACode >= 3841 && ACode <= 4095) {
                        result = TSBDNSResponseCode.dnsPrivate;
                    } else {
                        result = TSBDNSResponseCode.dnsUnknownResponse;
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Opcode 3 has no enum member; dnsUnknownOperation is also absent here, so it throws 42803
        /// rather than round-tripping.
        /// </summary>
        public static byte OperationCodeToOpCode(TSBDNSOperationCode ACode) {
            byte result = 0;
            switch (ACode) {
                case TSBDNSOperationCode.dnsStandardQuery:
                    result = 0;
                    break;
                case TSBDNSOperationCode.dnsInverseQuery:
                    result = 1;
                    break;
                case TSBDNSOperationCode.dnsStatusRequest:
                    result = 2;
                    break;
                case TSBDNSOperationCode.dnsNotification:
                    result = 4;
                    break;
                case TSBDNSOperationCode.dnsUpdate:
                    result = 5;
                    break;
                default: 
                    throw new EElDNSSECError(42803, "Invalid operation code");
            }
            return result;
        }

        /// <summary>
        /// Opcode 3 and any value above 5 become dnsUnknownOperation.
        /// </summary>
        public static TSBDNSOperationCode OpCodeToOperationCode(byte ACode) {
            TSBDNSOperationCode result = default(TSBDNSOperationCode);
            switch (ACode) {
                case 0:
                    result = TSBDNSOperationCode.dnsStandardQuery;
                    break;
                case 1:
                    result = TSBDNSOperationCode.dnsInverseQuery;
                    break;
                case 2:
                    result = TSBDNSOperationCode.dnsStatusRequest;
                    break;
                case 4:
                    result = TSBDNSOperationCode.dnsNotification;
                    break;
                case 5:
                    result = TSBDNSOperationCode.dnsUpdate;
                    break;
                default: 
                    result = TSBDNSOperationCode.dnsUnknownOperation;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Throws 42800 when Offset is not a valid index, e.g. Offset 12 on a 12-byte buffer; a
        /// null Buffer counts as length 0, so every offset fails.
        /// </summary>
        public static void CheckBufferBounds(byte[] Buffer, ushort Offset) {
            if (Offset >= (Buffer != null ? Buffer.Length : 0)) {
                throw new EElDNSSECError(42800, "Out of buffer. Offset: {0}. Buffer size: {1}", (int)Offset, (Buffer != null ? Buffer.Length : 0));
            }
        }

        /// <summary>
        /// True when Domain is a label-aligned suffix of Subdomain, compared case-insensitively; a
        /// name counts as a subdomain of itself (offset 0).
        /// </summary>
        public static bool IsSubdomain(string Subdomain, string Domain) {
            // With an empty Domain, a name without dots is accepted at once; a dotted name goes on
            // to the suffix test and passes only if it ends in '.'.
            bool result = SBStrUtils.__Global.StringIsEmpty(Domain) && (SBStrUtils.__Global.StringIndexOf(Subdomain, '.') < 0);
            if (result) {
                return result;
            }

            int o = (Subdomain != null ? Subdomain.Length : 0);
            int n = (Domain != null ? Domain.Length : 0);
            int offset = o - n;
            result = offset >= 0;
            if (!result) {
                return result;
            }

            result = String.Compare(Domain, 0, Subdomain, offset, Domain != null ? Domain.Length : 0, true) == 0;
            if (!result) {
                return result;
            }

            if (offset > 0) {
                result = Subdomain[offset - 1] == '.';
            }

            return result;
        }

        /// <summary>
        /// Returns the number of dots plus one, minus one for a leading '*', e.g. "*.example.com"
        /// gives 3 - 1 = 2; an empty or null name gives 0, and a trailing dot adds one.
        /// </summary>
        public static int LabelCount(string Domain) {
            int result = 0;
            if (((Domain != null) ? Domain.Length : 0) == 0) {
                return result;
            }

            int i = -1;
            do {
                // IndexOf returns -1 after the last dot, and that final pass still increments
                // result, which accounts for the label after the last dot.
                i = Domain.IndexOf(".", i + 1);
                result++;
            } while (!(i < 0));

            if (Domain[0] == '*') {
                result--;
            }

            return result;
        }

        public static string ExtractLabels(string Domain, int Count) {
            string result = String.Empty;
            // A Count of 0 or an empty name yields an empty string.
            if ((((Domain != null) ? Domain.Length : 0) == 0) || (Count == 0)) {
                result = String.Empty;
                return result;
            }

            var i = ((Domain != null) ? Domain.Length : 0) - 1;

            while (i >= 0) {
                if (Domain[i] == '.') {
                    Count--;
                    if (Count == 0) {
                        result = SBStrUtils.__Global.StringSubstring(Domain, i + 1);
                        return result;
                    }
                }

                i--;
            }

            // Reached when the name has fewer dots than Count, so asking for more labels than
            // exist returns the whole name.
            return Domain;
        }

        /// <summary>
        /// Orders names by comparing labels from the right, ignoring case, so the first differing
        /// label from the top decides; names that only differ in letter case are equal.
        /// </summary>
        public static int CompareDomainNames(string Name1, string Name2) {
            int result = 0;
            if (SBStrUtils.__Global.SameText(Name1, Name2)) {
                result = 0;
                return result;
            }

            int i = ((Name1 != null) ? Name1.Length : 0) - 1;
            int ii = ((Name2 != null) ? Name2.Length : 0) - 1;
            // An empty Name1 sorts first and an empty Name2 sorts last, unless SameText above has
            // already reported them equal.
            if (i < 0) {
                result = -1;
                return result;
            }

            if (ii < 0) {
                result = 1;
                return result;
            }

            string s1 = null;
            string s2 = null;
            // Each pass takes the next label from the right of both names; the loop stops on the
            // first difference or when either name runs out of labels.
            do {
                s1 = ReadLastLabel(Name1, ref i);
                s2 = ReadLastLabel(Name2, ref ii);
                result = string.Compare(s1, s2, true);
            } while (!((result != 0) || (i < 0) || (ii < 0)));

            SBUtils.__Global.ReleaseString(ref s1);
            SBUtils.__Global.ReleaseString(ref s2);
            // All compared labels matched, so the name with labels left over is deeper and sorts
            // after: "a.example.com" against "example.com" gives 1.
            if (result == 0) {
                if ((i < 0) && (ii >= 0)) {
                    result = -1;
                } else {
                    if ((ii < 0) && (i >= 0)) {
                        result = 1;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes one wire label to the stream: the length byte, then B bytes of Buffer from Start;
        /// a zero length writes only the byte, which ends the name.
        /// </summary>
        private static void WriteLabel(Stream Stream, byte B, byte[] Buffer, int Start) {
            Stream.WriteByte(B);
            if (B > 0) {
                Stream.Write(Buffer, Start, (int)B);
            }
        }

        /// <summary>
        /// Buffer counterpart of WriteLabel; it writes the length byte and B bytes of Data at
        /// Index, then moves Index past them.
        /// </summary>
        private static void PutLabel(byte[] Buffer, ref int Index, byte B, byte[] Data, int Start) {
            Buffer[Index] = B;
            Index = Index + 1;
            if (B > 0) {
                SBUtils.__Global.SBMove(Data, Start, Buffer, Index, (int)B);
                Index = Index + B;
            }
        }

        private static string ReadLastLabel(string Name, ref int Index) {
            int i = Index;

            while (i >= 0 && Name[i] != '.') {
                i--;
            }

            string result;
            // No dot before Index: the label runs from the start of the name, and a negative Index
            // means the name is exhausted, so an empty label is returned.
            if (i < 0) {
                if (Index < 0) {
                    result = String.Empty;
                } else {
                    result = SBStrUtils.__Global.StringSubstring(Name, 0, Index + 1);
                }
            } else {
                result = SBStrUtils.__Global.StringSubstring(Name, i + 1, Index - i);
            }

            // Setting Index to i - 1 skips the dot; when no dot was found i is -1, so Index
            // becomes -2 and callers see it as negative.
            Index = i - 1;
            return result;
        }
    }


    /// <summary>
    /// Exposes the same static members under the name Unit by inheriting __Global.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Unit : __Global {
    }

    /// <summary>
    /// Library exception for DNSSEC failures; each constructor forwards its arguments unchanged to
    /// the matching ESecureBlackboxError constructor. The error codes used in this file are 42800,
    /// 42802, 42803, 42804, 42816, 42817 and 42833.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class EElDNSSECError : ESecureBlackboxError {
        public EElDNSSECError(string AMessage) : 
                base(AMessage) {
        }

        public EElDNSSECError(int AErrorCode, string AMessage) : 
                base(AErrorCode, AMessage) {
        }

        public EElDNSSECError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
                base(AErrorCode, ASupplErrorCode, AMessage) {
        }
        public EElDNSSECError(int AErrorCode, string AMessage, Exception InnerException) : 
                base(AErrorCode, AMessage, InnerException) {
        }
        public EElDNSSECError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
                base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
        }
        public EElDNSSECError(int AErrorCode, string AMessageFormat, string Param1) : 
                base(AErrorCode, AMessageFormat, Param1) {
        }
        public EElDNSSECError(int AErrorCode, string AMessageFormat, int Param1) : 
                base(AErrorCode, AMessageFormat, Param1) {
        }
        public EElDNSSECError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2) {
        }
        public EElDNSSECError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2) {
        }
        public EElDNSSECError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2) {
        }
        public EElDNSSECError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2) {
        }
        public EElDNSSECError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
        }
        public EElDNSSECError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
        }
        public EElDNSSECError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
        }
        public EElDNSSECError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
        }
        public EElDNSSECError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
        }
        public EElDNSSECError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }
        public EElDNSSECError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }
        public EElDNSSECError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class EElDNSSECTimeoutError : EElDNSSECError {
        /// <summary>
        /// Always carries error code 42833 and a fixed message, so it takes no arguments.
        /// </summary>
        public EElDNSSECTimeoutError() : 
                base(42833, "Timeout occured while resolving a host name") {
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class EElDNSSECSecurityFailureError : EElDNSSECError {
        /// <summary>
        /// Backing value for Status; it is protected, and nothing shown here assigns it.
        /// </summary>
        protected byte FStatus;

        public byte Status { get { return this.FStatus; } }
        /// <summary>
        /// Eight entries indexed by status value; only positions 0, 1, 3 and 7 have names, and the
        /// other positions hold empty strings.
        /// </summary>
        private static readonly string[] StatusNames = {"INSECURE", "INDETERMINATE", String.Empty, "BOGUS", String.Empty, String.Empty, String.Empty, "SECURE"};
    }

}
